/*
 * A user control class whose only member is an empty Page_Load, and nothing in this class attaches
 * it to Load.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Welririx.UI.Web.Controls;
using Welririx.Security.ContextServices;

namespace Welririx.Billing
{
	public class CreateDelinquencyRunTaskManager : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
