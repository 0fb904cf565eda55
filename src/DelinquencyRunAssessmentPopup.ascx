<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.DelinquencyRunAssessmentPopup" %>
<wx:SearchGridLayout ID="sglAssessment" runat="server" SearchObject="Welririx.Billing.DelinquencyRun">
  <wx:EditBox ID="ebDelinquencyRunKey" runat="server" Caption="Delinquency Run" SearchField="DelinquencyRun.DelinquencyRunKey" />
  <wx:EditBox ID="ebDescription" runat="server" Caption="Description" SearchField="DelinquencyRun.Description" />
  <wx:EditBox ID="EditBox1" runat="server" Caption="Bill Type" SearchField="DelinquencyRun.BillType.BillType" />
  <wx:EditBox ID="EditBox2" runat="server" Caption="Initiated By" SearchField="DelinquencyRun.InitiatedBy.Name" />
  <wx:EditBox ID="ebPenaltyKey" runat="server" Caption="Number of Accounts" SearchField="DelinquencyRun.TotalNumberOfAccounts" />
  <wx:Grid ID="gdPenaltyAssessmentRun" runat="server" Selectable="true" KeyField="DelinquencyRun.DelinquencyRunKey">
    <wx:GridColumn ID="gcKey" runat="server" HeaderText="Run" DataField="DelinquencyRun.DelinquencyRunKey" />
    <wx:GridColumn ID="gcDescription" runat="server" HeaderText="Description" DataField="DelinquencyRun.Description" />
    <wx:GridColumn ID="gcProcess" runat="server" HeaderText="Process" DataField="DelinquencyRun.DelinquencyProcessType" />
    <wx:GridColumn ID="gcInitiatedOn" runat="server" HeaderText="Initiated On" DataField="DelinquencyRun.InitiatedDateTime" />
    <wx:GridColumn ID="gcRouteId" runat="server" HeaderText="Route" DataField="DelinquencyRun.WaterMeterAddressRoute.RouteId" />
  </wx:Grid>
</wx:SearchGridLayout>
