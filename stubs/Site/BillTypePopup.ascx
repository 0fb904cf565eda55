<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%-- Stand-in view of the Billing module's bill type popup. --%>
<wx:SearchGridLayout ID="sglBillType" runat="server" SearchObject="Welririx.Billing.BillType">
  <wx:EditBox ID="ebBillType" runat="server" Caption="Bill Type" SearchField="BillType.BillType" />
  <wx:Grid ID="grdBillTypes" runat="server" Selectable="true" KeyField="BillType.BillTypeKey">
    <wx:GridColumn ID="BillType" runat="server" HeaderText="Bill Type" DataField="BillType.BillType" />
    <wx:GridColumn ID="BillTypeKey" runat="server" HeaderText="Key" DataField="BillType.BillTypeKey" />
    <wx:GridColumn ID="Status" runat="server" HeaderText="Status" DataField="BillType.Status" />
  </wx:Grid>
</wx:SearchGridLayout>
