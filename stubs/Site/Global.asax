<%@ Application Language="C#" Inherits="Welririx.UI.Web.HostApplication" %>
