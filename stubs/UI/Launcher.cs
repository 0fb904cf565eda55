// Stand-in for the product's host shell (Welririx.UI.Web): the site's start, and the page that
// opens an applet by moniker from the start page.
using System;
using System.Web;
using Welririx.Core;
using Welririx.Core.BatchProcessing;

namespace Welririx.UI.Web
{
    /// <summary>The site: starts the batch manager stand-in's worker.</summary>
    public class HostApplication : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            BatchManager.Start();
        }
    }

    /// <summary>
    /// Open.aspx?moniker=X: opens applet X in place of the session's applets and shows its view.
    /// </summary>
    public class AppletLauncher : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Result l_Result = AppletHost.Open(Request.QueryString["moniker"] ?? NullDefault.StringDefault);
            if (l_Result.IsSuccess)
            {
                Response.Redirect(ResolveUrl(AppletHost.Current.Active.HostPageUrl), false);
                Context.ApplicationInstance.CompleteRequest();
            }
            else
            {
                Response.Write("<p class=\"wx-messages\">" + HttpUtility.HtmlEncode(l_Result.ToString()) + "</p><a href=\"Default.aspx\">Start</a>");
            }
        }
    }
}
