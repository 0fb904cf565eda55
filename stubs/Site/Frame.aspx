<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- Stand-in host shell: the frame page that shows an applet's user-control view. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Billing</title><link rel="stylesheet" href="Host.css" /></head>
<body>
  <p><a href="Default.aspx">Start</a></p>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="phAppletView" runat="server" />
  </form>
</body>
</html>
