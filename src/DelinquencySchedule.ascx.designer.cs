namespace Welririx.Billing
{
  public partial class DelinquencySchedule
  {
    protected Welririx.UI.Web.Controls.GroupArea gaBillRunSchedule;
    protected Welririx.UI.Web.Controls.EditBox ebDelinquencyRunStartDateTime;
  }
}
