<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.DelinquencyRunInfoviewerExceptionTab" %>
<wx:GroupArea ID="gaException" runat="server" Title="Delinquency Exceptions">
  <wx:Grid ID="grdSystemExceptions" runat="server" AllowSort="true">
    <wx:GridColumn ID="SystemExceptionKey" runat="server" HeaderText="Exception" />
    <wx:GridColumn ID="ExceptionDate" runat="server" HeaderText="Date" />
    <wx:GridColumn ID="Message" runat="server" HeaderText="Message" />
  </wx:Grid>
</wx:GroupArea>
<wx:GroupArea ID="gaExceptionDetail" runat="server" Title="User Exceptions">
  <wx:Grid ID="grdException" runat="server">
    <wx:GridColumn ID="USEREXCEPTIONKEY" runat="server" HeaderText="Exception" />
    <wx:GridColumn ID="ACCOUNTKEY" runat="server" HeaderText="Account" />
    <wx:GridColumn ID="PROCESSKEY" runat="server" HeaderText="Run" />
  </wx:Grid>
</wx:GroupArea>
