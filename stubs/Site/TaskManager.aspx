<%@ Page Language="C#" Inherits="Welririx.UI.Web.TaskManagerPage" %>
<%-- Stand-in task manager: the page that contains a task applet's settings page. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Task</title><link rel="stylesheet" href="Host.css" /></head>
<body>
  <p><a href="Tasks.aspx">Tasks</a></p>
  <form id="form1" runat="server">
    <h1>Delinquency Run Task</h1>
    <asp:PlaceHolder ID="phAppletView" runat="server" />
    <wx:NavigationBar ID="nbTask" runat="server">
      <wx:Button ID="btnSave" runat="server" Text="Save" AppletEvent="SaveTask" ValidatesPageControls="true" />
      <wx:Button ID="btnClose" runat="server" Text="Close" AppletEvent="CloseApplet" />
    </wx:NavigationBar>
  </form>
</body>
</html>
