<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:Grid ID="grdBatchLog" runat="server" Title="Batch Log">
  <wx:GridColumn ID="LogDateTime" runat="server" HeaderText="Time" />
  <wx:GridColumn ID="Status" runat="server" HeaderText="Status" />
  <wx:GridColumn ID="Note" runat="server" HeaderText="Note" />
</wx:Grid>
