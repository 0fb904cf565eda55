<%@ Page Language="C#" Inherits="Welririx.UI.Web.AppletLauncher" %>
<%-- Stand-in host shell: opens an applet by its moniker (Open.aspx?moniker=...) and shows its view. --%>
