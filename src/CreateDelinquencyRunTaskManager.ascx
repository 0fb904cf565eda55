<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.CreateDelinquencyRunTaskManager" %>
<wx:GroupArea ID="gaTask" runat="server" Title="Delinquency Run">
  <wx:DropDownBox ID="ddProcess" runat="server" Caption="Process" SelectEvent="OnClickProcessType" />
  <wx:EditBox ID="ebBillType" runat="server" Caption="Bill Type" PopupEvent="OnClickBillTypePopup" />
  <wx:EditBox ID="ebAccountClass" runat="server" Caption="Account Class" />
  <wx:EditBox ID="ebAccountArea" runat="server" Caption="Account Area" />
  <wx:EditBox ID="ebGroup" runat="server" Caption="Group" />
  <wx:EditBox ID="ebSubgroup" runat="server" Caption="Subgroup" />
  <wx:EditBox ID="ebBillingCycle" runat="server" Caption="Billing Cycle" />
  <wx:EditBox ID="ebCommitInterval" runat="server" Caption="Commit Interval" DataType="Integer" />
  <wx:EditBox ID="ebAddressCycle" runat="server" Caption="Reading Cycle" ChangeEvent="OnChangeAddressCycle" />
  <wx:EditBox ID="ebAddressRoute" runat="server" Caption="Address Route" PopupEvent="OnClickRoutePopup" />
  <wx:CheckBox ID="cbAccounts" runat="server" Text="Auto Decrement and Resolve Accounts" />
</wx:GroupArea>
