<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.DelinquencyRunInfoviewerAccountTab" %>
<wx:GroupArea ID="GroupArea1" runat="server">
  <wx:Grid ID="grdAccounts" runat="server">
    <wx:GridColumn ID="gcAccountKey" runat="server" HeaderText="Account" DataField="AccountKey" />
    <wx:GridColumn ID="gcBillKey" runat="server" HeaderText="Bill" DataField="BillKey" />
    <wx:GridColumn ID="gridColumn1" runat="server" HeaderText="Action" DataField="Action" />
    <wx:GridColumn ID="gridColumn2" runat="server" HeaderText="Stage" DataField="Stage" />
    <wx:GridColumn ID="gridColumn3" runat="server" HeaderText="Date" DataField="HistoryDate" />
    <wx:GridColumn ID="gridColumn4" runat="server" HeaderText="History" DataField="DelinquencyHistoryKey" />
    <wx:GridColumn ID="gridColumn5" runat="server" HeaderText="Run" DataField="DelinquencyRunKey" />
    <wx:GridColumn ID="gridColumn6" runat="server" Visible="false" />
    <wx:GridColumn ID="gridColumn7" runat="server" Visible="false" />
  </wx:Grid>
</wx:GroupArea>
