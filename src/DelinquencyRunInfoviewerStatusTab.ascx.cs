using System;
using System.Web.UI;

namespace Welririx.Billing
{
  /// <summary>
  /// Class provessing views for delinquency run
  /// </summary>
  public partial class DelinquencyRunInfoviewerStatusTab : UserControl
  {
    private void Page_Load(object sender, EventArgs e)
    {

    }

    protected override void OnInit(EventArgs e)
    {
      //
      // CODEGEN: This call is required by the ASP.NET Web Form Designer.
      //
      InitializeComponent();
      // The designer call must come first so Page_Load is wired to Load; without it the empty
      // handler is never attached and any code added there would not run.
      base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.Load += new System.EventHandler(this.Page_Load);
    }
  }
}
