using System;
using System.Web.UI;

namespace Welririx.Billing
{
  public partial  class DelinquencyRunInfoviewerExceptionTab : UserControl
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
      // InitializeComponent runs before base.OnInit so the Load handler is attached before the
      // Init phase completes; removing it leaves Page_Load never called.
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
