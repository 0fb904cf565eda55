/*
 * Code-behind for an info viewer page showing a delinquency run: it declares the label, edit box,
 * group area, navigation bar, tab pane and tab page that the markup lays out. Its own code only
 * attaches an empty load handler in OnInit before handing over to the InfoViewerPage base.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Util;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    /// <summary>
    /// Fields are bound by ASP.NET to the markup controls with matching IDs when the markup
    /// inherits this class.
    /// </summary>
    public class DelinquencyRunInfoviewer : InfoViewerPage
    {
        protected Welririx.UI.Web.Controls.Label lblPenaltyRunKey;
        protected Welririx.UI.Web.Controls.EditBox ebDescription;
        protected Welririx.UI.Web.Controls.GroupArea gaBillRun;
        protected Welririx.UI.Web.Controls.NavigationBar nbBillRunInfoviewer;
        protected Welririx.UI.Web.Controls.TabPane tpDelinquencyRun;
        protected Welririx.UI.Web.Controls.Label lblRunText;
        protected Welririx.UI.Web.Controls.TabPage tabReversed;

        private void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit runs, and therefore before the Load phase
            // raises it.
            InitializeComponent();

            // Include all code besides InitializeComponent
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
