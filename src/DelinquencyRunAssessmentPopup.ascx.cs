/*
 * Code-behind for a user control laid out around an assessment search grid: it declares the server
 * controls the markup exposes (a search grid layout, edit boxes and grid columns) and attaches an
 * empty load handler. OnInit wires that handler first and then hands over to the base class, so
 * the control adds no behavior of its own beyond its field declarations.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Util;
using Welririx.Search;
using Welririx.Search.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Billing
{
    public class DelinquencyRunAssessmentPopup : UserControl
    {
        /// <summary>
        /// When the markup inherits this class, ASP.NET binds these protected fields to the markup
        /// controls with matching IDs.
        /// </summary>
        protected Welririx.UI.Web.Controls.SearchGridLayout sglAssessment;
        protected Welririx.UI.Web.Controls.EditBox EditBox1;
        protected Welririx.UI.Web.Controls.EditBox EditBox2;
        protected Welririx.UI.Web.Controls.GridColumn gcRouteId;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyKey;
        protected Welririx.UI.Web.Controls.EditBox ebDescription;
        protected Welririx.UI.Web.Controls.Grid gdPenaltyAssessmentRun;
        protected Welririx.UI.Web.Controls.GridColumn gcDescription;

        /// <summary>
        /// Does nothing; it exists only to be subscribed in InitializeComponent.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {

        }

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached during Init, which precedes the Load phase, so Page_Load is
            // already subscribed when Load is raised.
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
