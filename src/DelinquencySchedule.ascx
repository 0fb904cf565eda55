<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.DelinquencySchedule" %>
<wx:GroupArea ID="gaBillRunSchedule" runat="server" Title="Schedule">
  <wx:RadioList ID="rbProcessingMethod" runat="server" Caption="Processing Method" ChangeEvent="OnProcessingMethodChange">
    <wx:DropDownItem Text="Run now" Value="0" />
    <wx:DropDownItem Text="Run at the date entered" Value="1" />
  </wx:RadioList>
  <wx:EditBox ID="ebDelinquencyRunStartDateTime" runat="server" Caption="Start Date and Time" DataType="Date" Enabled="false" />
</wx:GroupArea>
