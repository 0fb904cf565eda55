/*
 * A Web Forms page class that declares protected fields for its controls: a group area, a label, a
 * dropdown, five edit boxes, a navigation bar, four buttons and two user control containers.
 * During initialization it attaches Page_Load to the Load event. Page_Load is empty, so the page
 * has no load-time logic of its own.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    public class CreateDelinquencyRunPage : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// Nothing in this class assigns these protected control fields, and no method here reads
        /// them.
        /// </summary>
        protected GroupArea gaDelinquencyRun;
        protected Welririx.UI.Web.Controls.Label lblParameters;
        protected Welririx.UI.Web.Controls.DropDownBox ddbProcess;
        protected Welririx.UI.Web.Controls.EditBox ebBillType;
        protected Welririx.UI.Web.Controls.EditBox ebAccountArea;
        protected Welririx.UI.Web.Controls.EditBox ebAccountClass;
        protected Welririx.UI.Web.Controls.EditBox ebGroup;
        protected Welririx.UI.Web.Controls.EditBox ebSubgroup;
        protected Welririx.UI.Web.Controls.NavigationBar nbDelinquencyRun;
        protected Welririx.UI.Web.Controls.Button btnGenerate;
        protected Welririx.UI.Web.Controls.Button btnCancel;

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The Load handler is attached before base.OnInit raises Init, so it is already in
            // place when the later Load phase runs.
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
        
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClose;
        protected UserControlContainer uccDelinquencyRunSchedule;
        protected UserControlContainer uccDelinquencyRunProgress;
        /// <summary>
        /// Empty, so loading runs only the base page's processing.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
