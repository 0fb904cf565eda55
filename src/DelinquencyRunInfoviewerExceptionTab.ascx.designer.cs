namespace Welririx.Billing
{
  public partial class DelinquencyRunInfoviewerExceptionTab
  {
    protected Welririx.UI.Web.Controls.GroupArea gaExceptionDetail;
    protected Welririx.UI.Web.Controls.Grid grdException;
    protected Welririx.UI.Web.Controls.GridColumn USEREXCEPTIONKEY;
    protected Welririx.UI.Web.Controls.GridColumn ACCOUNTKEY;
    protected Welririx.UI.Web.Controls.GridColumn PROCESSKEY;
    protected Welririx.UI.Web.Controls.GroupArea gaException;
  }
}
