namespace Welririx.Billing
{
  public partial class DelinquencyRunSummary
  {
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected Welririx.UI.Web.Controls.Label lbladded;
    protected Welririx.UI.Web.Controls.TextTemplate ttCompletionTime;
    protected Welririx.UI.Web.Controls.Label lblCompletiontime;
    protected Welririx.UI.Web.Controls.TextTemplate ttTotalTime;
    protected Welririx.UI.Web.Controls.Label lblTotalTime;
    protected Welririx.UI.Web.Controls.Label lblDelinquencyRun;
    protected Welririx.UI.Web.Controls.NavigationBar nbCreateDelinquencyRunSummary;
    protected Welririx.UI.Web.Controls.Label lblDelinquencyRunKey;
    protected Welririx.UI.Web.Controls.Label lblAddAnother;
    protected Welririx.UI.Web.Controls.Label lblElapsedTime;
    protected Welririx.UI.Web.Controls.Label lblCompletedTime;
  }
}
