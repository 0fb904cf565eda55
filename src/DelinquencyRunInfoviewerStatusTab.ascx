<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.DelinquencyRunInfoviewerStatusTab" %>
<wx:GroupArea ID="gaStatus" runat="server" Title="Status" />
<wx:GroupArea ID="gaDetails" runat="server" Title="Details" />
<wx:GroupArea ID="gaExceptions" runat="server" Title="Exceptions" />
<wx:GroupArea ID="gaParameters" runat="server" Title="Parameters">
  <wx:TextTemplate ID="ttDelinquencyProcessType" runat="server" Format="Process: {0}" Binding="DELINQUENCYRun.DelinquencyProcessType" />
  <wx:EditBox ID="ebBillType" runat="server" Caption="Bill Type" Enabled="false" Binding="DELINQUENCYRun.BillType.BillType" />
  <wx:EditBox ID="ebAccountClass" runat="server" Caption="Account Class" Enabled="false" Binding="DELINQUENCYRun.AccountClass.Code" />
  <wx:EditBox ID="ebAccountArea" runat="server" Caption="Account Area" Enabled="false" Binding="DELINQUENCYRun.AccountArea.Code" />
  <wx:EditBox ID="ebAccountGroup" runat="server" Caption="Group" Enabled="false" Binding="DELINQUENCYRun.AccountGroup.Code" />
  <wx:EditBox ID="ebAccountSubGroup" runat="server" Caption="Subgroup" Enabled="false" Binding="DELINQUENCYRun.AccountSubGroup.Code" />
  <wx:EditBox ID="ebAccountBillingCycle" runat="server" Caption="Billing Cycle" Enabled="false" Binding="DELINQUENCYRun.AccountBillingCycle.Code" />
  <wx:EditBox ID="ebWaterMeterCycle" runat="server" Caption="Reading Cycle" Enabled="false" Binding="DELINQUENCYRun.WaterMeterReadingCycle.Code" />
  <wx:EditBox ID="ebWaterMeterAddressRoute" runat="server" Caption="Address Route" Enabled="false" Binding="DELINQUENCYRun.WaterMeterAddressRoute.RouteId" />
  <wx:CheckBox ID="chkAutoDecrementAndResolve" runat="server" Text="Decrement/Resolve" Enabled="false" Binding="DELINQUENCYRun.IsAutoDecAndResolve" />
</wx:GroupArea>
<wx:GroupArea ID="GroupArea1" runat="server" Title="Accounts">
  <wx:TextTemplate ID="ttNoOfEntryAccounts" runat="server" Format="Entered: {0}" Binding="DELINQUENCYRun.NumberOfEntryAccounts" />
  <wx:TextTemplate ID="ttNumberOfAdvancedAccounts" runat="server" Format="Advanced: {0}" Binding="DELINQUENCYRun.NumberOfAdvancedAccounts" />
  <wx:TextTemplate ID="ttNumberofException" runat="server" Format="Exceptions: {0}" Binding="DELINQUENCYRun.NumberOfExceptions" />
</wx:GroupArea>
<wx:GroupArea ID="gaAccountDuration" runat="server" Title="Phases">
  <wx:TextTemplate ID="ttDurationOfEntryRun" runat="server" Format="Entry run ended: {0}" Binding="DELINQUENCYRun.EndEntryRun" />
  <wx:TextTemplate ID="ttDurationOfAdvancementRun" runat="server" Format="Advancement run ended: {0}" Binding="DELINQUENCYRun.EndAdvancementRun" />
</wx:GroupArea>
<wx:GroupArea ID="GroupArea2" runat="server">
  <wx:UserControlContainer ID="uccPenaltyRunProgress" runat="server" />
</wx:GroupArea>
