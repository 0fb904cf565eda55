<%@ Page Language="C#" Inherits="Welririx.UI.Web.TaskListPage" %>
<%-- Stand-in task manager: the list of saved delinquency run tasks, with New and Open. --%>
