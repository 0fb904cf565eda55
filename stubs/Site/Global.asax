<%@ Application Language="C#" Inherits="Welririx.UI.Web.HostApplication" %>
<%-- Stand-in host shell: the site application, which starts the batch manager stand-in. --%>
