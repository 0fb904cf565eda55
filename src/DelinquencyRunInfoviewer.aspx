<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.DelinquencyRunInfoviewer" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Delinquency Run</title><link rel="stylesheet" href="Host.css" /></head>
<body>
  <p><a href="Default.aspx">Start</a></p>
  <form id="form1" runat="server">
    <wx:GroupArea ID="gaBillRun" runat="server" Title="Delinquency Run">
      <wx:Label ID="lblRunText" runat="server" Text="Delinquency Run " /><wx:Label ID="lblPenaltyRunKey" runat="server" Binding="DELINQUENCYRun.DelinquencyRunKey" />
      <wx:EditBox ID="ebDescription" runat="server" Caption="Description" Enabled="false" Binding="DELINQUENCYRun.Description" />
    </wx:GroupArea>
    <wx:NavigationBar ID="nbBillRunInfoviewer" runat="server">
      <wx:Button ID="btnPrevious" runat="server" Text="Previous" AppletEvent="OnClickInfoPrevious" />
      <wx:Button ID="btnNext" runat="server" Text="Next" AppletEvent="OnClickInfoNext" />
      <wx:Button ID="btnCancel" runat="server" Text="Cancel" AppletEvent="OnClickCancel" />
      <wx:Button ID="btnClose" runat="server" Text="Close" AppletEvent="CloseApplet" />
    </wx:NavigationBar>
    <wx:TabPane ID="tpDelinquencyRun" runat="server">
      <wx:TabPage ID="tabStatus" runat="server" Title="Status" ClickEvent="OnClickStatusTab" />
      <wx:TabPage ID="tabAccounts" runat="server" Title="Accounts" ClickEvent="OnClickAccountsTab" />
      <wx:TabPage ID="tabExceptions" runat="server" Title="Exceptions" ClickEvent="OnClickExceptionTab" />
      <wx:TabPage ID="tabLogs" runat="server" Title="Batch Log" ClickEvent="OnClickBatchLogTab" />
      <wx:TabPage ID="tabReversed" runat="server" Title="Reversed" Visible="false" />
    </wx:TabPane>
  </form>
</body>
</html>
