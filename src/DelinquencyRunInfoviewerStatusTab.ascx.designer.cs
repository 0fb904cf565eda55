namespace Welririx.Billing
{
  public partial class DelinquencyRunInfoviewerStatusTab
  {
    protected Welririx.UI.Web.Controls.GroupArea gaStatus;
    protected Welririx.UI.Web.Controls.TextTemplate ttNumberofException;
    protected Welririx.UI.Web.Controls.TextTemplate ttDurationOfAdvancementRun;
    protected Welririx.UI.Web.Controls.TextTemplate ttNumberOfAdvancedAccounts;
    protected Welririx.UI.Web.Controls.TextTemplate ttDurationOfEntryRun;
    protected Welririx.UI.Web.Controls.TextTemplate ttNoOfEntryAccounts;
    protected Welririx.UI.Web.Controls.TextTemplate ttDelinquencyProcessType;
    protected Welririx.UI.Web.Controls.GroupArea gaDetails;
    protected Welririx.UI.Web.Controls.EditBox ebBillType;
    protected Welririx.UI.Web.Controls.EditBox ebAccountClass;
    protected Welririx.UI.Web.Controls.EditBox ebAccountGroup;
    protected Welririx.UI.Web.Controls.EditBox ebAccountSubGroup;
    protected Welririx.UI.Web.Controls.EditBox ebWaterMeterCycle;
    protected Welririx.UI.Web.Controls.EditBox ebAccountArea;
    protected Welririx.UI.Web.Controls.EditBox ebAccountBillingCycle;
    protected Welririx.UI.Web.Controls.EditBox ebWaterMeterAddressRoute;
    protected Welririx.UI.Web.Controls.GroupArea gaParameters;
    protected Welririx.UI.Web.Controls.GroupArea GroupArea2;
    protected Welririx.UI.Web.Controls.UserControlContainer uccPenaltyRunProgress;
    protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
    protected Welririx.UI.Web.Controls.GroupArea gaAccountDuration;
  }
}
