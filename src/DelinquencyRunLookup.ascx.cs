using System;
using System.Web.UI;

namespace Welririx.Billing
{
    /// <summary>
    /// Lookup Creen To Delinquency Run
    /// </summary>
    public partial class DelinquencyRunLookup : UserControl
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
            // Wiring happens here rather than by AutoEventWireup, so this call is what hooks
            // Page_Load to the Load event of the lookup control.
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
