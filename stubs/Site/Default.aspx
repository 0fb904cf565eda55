<%@ Page Language="C#" Inherits="System.Web.UI.Page" %>
<%-- Stand-in host shell: the start page that opens the delinquency run screens. --%>
<!DOCTYPE html>
<html>
<head><title>Billing - Delinquency Runs</title><link rel="stylesheet" href="Host.css" /></head>
<body>
  <h1>Billing</h1>
  <ul id="startMenu">
    <li><a id="lnkCreate" href="Open.aspx?moniker=Welririx.Billing.CreateDelinquencyRunApplet">Create Delinquency Run</a></li>
    <li><a id="lnkLookup" href="Open.aspx?moniker=Welririx.Billing.DelinquencyRunLookupApplet">Delinquency Run Lookup</a></li>
    <li><a id="lnkTask" href="Tasks.aspx">Delinquency Run Task</a></li>
  </ul>
</body>
</html>
