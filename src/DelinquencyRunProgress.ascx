<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.DelinquencyRunProgress" %>
<wx:GroupArea ID="gaDelinquencyRunProgress" runat="server" Title="Progress">
  <div><wx:Label ID="lblProgress" runat="server" Text="Progress: " /><wx:Label ID="lblPercentageProgress" runat="server" /><wx:Label ID="lblPercent" runat="server" /></div>
  <div><wx:Label ID="lblAccountsProcessed" runat="server" Text="Accounts processed: " /><wx:Label ID="lblProcessedAccountsNo" runat="server" />
    <wx:Label ID="lblOutOf" runat="server" Text=" out of " /><wx:Label ID="lblTotalAccounts" runat="server" Text="total accounts " /><wx:Label ID="lblTotalAccount" runat="server" /></div>
  <div><wx:Label ID="lblAverageAPM" runat="server" Text="Accounts per minute: " /><wx:Label ID="lblAPM" runat="server" /></div>
  <wx:Button ID="btnRefresh" runat="server" Text="Refresh" AppletEvent="OnClickRefresh" />
</wx:GroupArea>
