<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.CreateDelinquencyRunPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Create Delinquency Run</title><link rel="stylesheet" href="Host.css" /></head>
<body>
  <p><a href="Default.aspx">Start</a></p>
  <form id="form1" runat="server">
    <h1>Create Delinquency Run</h1>
    <wx:GroupArea ID="gaDelinquencyRun" runat="server" Title="Delinquency Run">
      <wx:Label ID="lblParameters" runat="server" Text="Parameters" />
      <wx:DropDownBox ID="ddbProcess" runat="server" Caption="Process" SelectEvent="OnProcessTypeSelect" Binding="DelinquencyRun.DelinquencyProcessType" />
      <wx:EditBox ID="ebBillType" runat="server" Caption="Bill Type" PopupEvent="OnClickBillTypePopup" Binding="DelinquencyRun.BillType.BillType" />
      <wx:EditBox ID="ebAccountClass" runat="server" Caption="Account Class" Binding="DelinquencyRun.AccountClass.Code" />
      <wx:EditBox ID="ebAccountArea" runat="server" Caption="Account Area" Binding="DelinquencyRun.AccountArea.Code" />
      <wx:EditBox ID="ebGroup" runat="server" Caption="Group" Binding="DelinquencyRun.AccountGroup.Code" />
      <wx:EditBox ID="ebSubgroup" runat="server" Caption="Subgroup" Binding="DelinquencyRun.AccountSubGroup.Code" />
      <wx:EditBox ID="ebBillingCycle" runat="server" Caption="Billing Cycle" Binding="DelinquencyRun.AccountBillingCycle.Code" />
      <wx:EditBox ID="ebAddressCycle" runat="server" Caption="Reading Cycle" ChangeEvent="OnChangeAddressCycle" Binding="DelinquencyRun.WaterMeterReadingCycle.Code" />
      <wx:EditBox ID="ebAddressRoute" runat="server" Caption="Address Route" PopupEvent="OnClickAddressRoutePopup" Binding="DelinquencyRun.WaterMeterAddressRoute.RouteId" />
      <wx:CheckBox ID="cbAccounts" runat="server" Text="Auto Decrement and Resolve Accounts" Binding="DelinquencyRun.IsAutoDecAndResolve" />
    </wx:GroupArea>
    <wx:UserControlContainer ID="uccDelinquencyRunSchedule" runat="server" />
    <wx:UserControlContainer ID="uccDelinquencyRunProgress" runat="server" />
    <wx:NavigationBar ID="nbDelinquencyRun" runat="server">
      <wx:Button ID="btnGenerate" runat="server" Text="Generate" AppletEvent="OnClickGenerate" />
      <wx:Button ID="btnCancel" runat="server" Text="Cancel" AppletEvent="OnClickCancel" />
      <wx:Button ID="btnSpacer" runat="server" Text=" " />
      <wx:Button ID="btnClose" runat="server" Text="Close" AppletEvent="CloseApplet" />
    </wx:NavigationBar>
  </form>
</body>
</html>
