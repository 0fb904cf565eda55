<%@ Page Language="C#" Inherits="Welririx.UI.Web.TaskListPage" %>
