<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.DelinquencyRunSummary" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Delinquency Run Summary</title><link rel="stylesheet" href="Host.css" /></head>
<body>
  <p><a href="Default.aspx">Start</a></p>
  <form id="form1" runat="server">
    <h1>Delinquency Run Summary</h1>
    <div><wx:Label ID="lblDelinquencyRun" runat="server" Text="Delinquency Run " /><wx:Label ID="lblDelinquencyRunKey" runat="server" Binding="DelinquencyRun.DelinquencyRunKey" /><wx:Label ID="lbladded" runat="server" Text=" has finished." /></div>
    <wx:TextTemplate ID="ttTotalTime" runat="server"><wx:Label ID="lblTotalTime" runat="server" Text="Elapsed time: " /><wx:Label ID="lblElapsedTime" runat="server" /></wx:TextTemplate>
    <wx:TextTemplate ID="ttCompletionTime" runat="server"><wx:Label ID="lblCompletiontime" runat="server" Text="Completed at: " /><wx:Label ID="lblCompletedTime" runat="server" /></wx:TextTemplate>
    <wx:Label ID="lblAddAnother" runat="server" Text="Add another delinquency run, or view this one." />
    <wx:NavigationBar ID="nbCreateDelinquencyRunSummary" runat="server">
      <wx:Button ID="btnAddAnother" runat="server" Text="Add Another" AppletEvent="OnClickAddAnotherDelinquencyRun" />
      <wx:Button ID="btnView" runat="server" Text="View" AppletEvent="OnClickDelinquencyRunInfoviewer" />
    </wx:NavigationBar>
  </form>
</body>
</html>
