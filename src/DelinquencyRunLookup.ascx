<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.DelinquencyRunLookup" %>
<wx:GroupArea ID="gaLookup" runat="server" Title="Delinquency Run Lookup">
  <wx:SearchGridLayout ID="sglContainer" runat="server" SearchObject="Welririx.Billing.DelinquencyRun">
    <wx:EditBox ID="ebDelinquencyRun" runat="server" Caption="Delinquency Run" SearchField="DelinquencyRun.DelinquencyRunKey" PopupEvent="OnClickAssessmentRunPopup" />
    <wx:EditBox ID="ebDescription" runat="server" Caption="Description" SearchField="DelinquencyRun.Description" />
    <wx:DropDownBox ID="ddbAssessmentType" runat="server" Caption="Process" SearchField="DelinquencyRun.DelinquencyProcessType">
      <wx:DropDownItem Text="" Value="" />
      <wx:DropDownItem Text="EntryOnly" Value="EntryOnly" />
      <wx:DropDownItem Text="AdvanceOnly" Value="AdvanceOnly" />
      <wx:DropDownItem Text="Full" Value="Full" />
    </wx:DropDownBox>
    <wx:EditBox ID="ebBillType" runat="server" Caption="Bill Type" SearchField="DelinquencyRun.BillType.BillType" />
    <wx:EditBox ID="ebGroup" runat="server" Caption="Group" SearchField="DelinquencyRun.AccountGroup.Code" />
    <wx:EditBox ID="ebSubgroup" runat="server" Caption="Subgroup" SearchField="DelinquencyRun.AccountSubGroup.Code" />
    <wx:EditBox ID="ebWaterMeterCycle" runat="server" Caption="Reading Cycle" SearchField="DelinquencyRun.WaterMeterReadingCycle.Code" />
    <wx:EditBox ID="ebAddressRoute" runat="server" Caption="Address Route" SearchField="DelinquencyRun.WaterMeterAddressRoute.RouteId" PopupEvent="OnClickAddressRoutePopup" />
    <wx:EditBox ID="ebInitiatedBy" runat="server" Caption="Initiated By" SearchField="DelinquencyRun.InitiatedBy.Name" />
    <wx:EditBox ID="ebInitiatedOn" runat="server" Caption="Initiated On" DataType="Date" />
    <wx:EditBox ID="ebInitiatedTo" runat="server" Caption="Initiated To" DataType="Date" />
    <wx:EditBox ID="ebNumberofAccounts" runat="server" Caption="Number of Accounts" SearchField="DelinquencyRun.TotalNumberOfAccounts" />
    <wx:GroupArea ID="gaPenaltyRunResults" runat="server" Title="Delinquency Runs">
      <wx:Grid ID="gdPenaltyRunResults" runat="server" KeyField="DelinquencyRun.DelinquencyRunKey"
          InfoViewerMoniker="Welririx.Billing.DelinquencyRunInfoviewerApplet" InfoViewerCallback="ReturnToDelinquencyRunLookup">
        <wx:GridColumn ID="gcKey" runat="server" HeaderText="Run" DataField="DelinquencyRun.DelinquencyRunKey" />
        <wx:GridColumn ID="gcProcess" runat="server" HeaderText="Process" DataField="DelinquencyRun.DelinquencyProcessType" />
        <wx:GridColumn ID="gcBillType" runat="server" HeaderText="Bill Type" DataField="DelinquencyRun.BillType.BillType" />
        <wx:GridColumn ID="gcInitiatedOn" runat="server" HeaderText="Initiated On" DataField="DelinquencyRun.InitiatedDateTime" />
        <wx:GridColumn ID="gcInitiatedBy" runat="server" HeaderText="Initiated By" DataField="DelinquencyRun.InitiatedBy.Name" />
        <wx:GridColumn ID="gcAccounts" runat="server" HeaderText="Accounts" DataField="DelinquencyRun.TotalNumberOfAccounts" />
      </wx:Grid>
    </wx:GroupArea>
  </wx:SearchGridLayout>
</wx:GroupArea>
