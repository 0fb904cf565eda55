namespace Welririx.Billing
{
  public partial class DelinquencyRunProgress
  {
    protected Welririx.UI.Web.Controls.GroupArea gaDelinquencyRunProgress;
    protected Welririx.UI.Web.Controls.Label lblPercentageProgress;
    protected Welririx.UI.Web.Controls.Label lblAccountsProcessed;
    protected Welririx.UI.Web.Controls.Label lblTotalAccounts;
    protected Welririx.UI.Web.Controls.Label lblAverageAPM;
    protected Welririx.UI.Web.Controls.Label lblProcessedAccountsNo;
    protected Welririx.UI.Web.Controls.Button btnRefresh;
    protected Welririx.UI.Web.Controls.Label lblTotalAccount;
    protected Welririx.UI.Web.Controls.Label lblAPM;
    protected Welririx.UI.Web.Controls.Label lblProgress;
    protected Welririx.UI.Web.Controls.Label lblPercent;
    protected Welririx.UI.Web.Controls.Label lblOutOf;
  }
}
