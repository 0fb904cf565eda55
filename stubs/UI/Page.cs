// Stand-in for the product's applet host page (Welririx.UI.Web.Controls.Page): it shows the
// session's active applet, raises the applet methods that markup names, binds controls to the
// applet's components, applies page commands and moves between views.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Util;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// Base of every page that shows an applet's view. A page holding a PlaceHolder with id
    /// phAppletView shows an .ascx view inside it (the host's frame page).
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        public const string VIEW_PlaceHolder = "phAppletView";
        private bool m_bLeaving;
        private int m_iViewVersion;

        internal readonly List<string> Messages = new List<string>();
        internal readonly List<Tuple<string, bool>> MessageBoxes = new List<Tuple<string, bool>>();

        /// <summary>Where the page goes when no applet is open.</summary>
        protected virtual string StartPageUrl
        {
            get { return "~/Default.aspx"; }
        }

        /// <summary>The applet whose view this page shows.</summary>
        public VisualApplet Applet { get; private set; }

        /// <summary>Queues a command, applied to the controls before the page renders.</summary>
        public Result AddCommand(PageCommand p_Command)
        {
            Applet.m_Commands.Add(p_Command);
            return Result.Success;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Applet = AppletHost.Current.Active;
            if (Applet == null)
            {
                Leave(ResolveUrl(StartPageUrl));
                return;
            }
            if (!string.Equals(Request.AppRelativeCurrentExecutionFilePath, Applet.HostPageUrl, StringComparison.OrdinalIgnoreCase))
            {
                Leave(ResolveUrl(Applet.HostPageUrl));
                return;
            }
            Applet.Page = this;
            m_iViewVersion = Applet.m_iViewVersion;
            Applet.RestoreView(this);
            ClientScript.RegisterHiddenField("__AEVENT", "");
            ClientScript.RegisterClientScriptBlock(typeof(Page), "wxRaise",
                "function wxRaise(v){document.getElementById('__AEVENT').value=v;document.forms[0].submit();}", true);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            if (m_bLeaving)
            {
                return;
            }
            if (IsPostBack)
            {
                BindPostedValues();
                Tuple<EventDelegate, object[]> l_Return = Applet.m_PendingReturn;
                if (l_Return == null && Request.Form["__AMSGBOX"] != null && Applet.m_YesNoCallback != null)
                {
                    EventDelegate l_Callback = Applet.m_YesNoCallback;
                    Applet.m_YesNoCallback = null;
                    Show(l_Callback(Request.Form["__AMSGBOX"]));
                }
                else if (l_Return == null)
                {
                    // A clicked button posts its value beside the hidden field that scripts fill.
                    string l_sEvent = (Request.Form.GetValues("__AEVENT") ?? new string[0]).LastOrDefault(v => !string.IsNullOrEmpty(v));
                    if (l_sEvent != null)
                    {
                        Dispatch(l_sEvent);
                    }
                }
            }
            if (Applet.m_PendingReturn != null && AppletHost.Current.Active == Applet)
            {
                Tuple<EventDelegate, object[]> l_Return = Applet.m_PendingReturn;
                Applet.m_PendingReturn = null;
                if (l_Return.Item1 != null)
                {
                    Show(l_Return.Item1(l_Return.Item2));
                }
            }
            if (!Applet.m_bInitialLoaded && AppletHost.Current.Active == Applet && m_iViewVersion == Applet.m_iViewVersion)
            {
                Applet.m_bInitialLoaded = true;
                Result l_Result = Applet.RunInitialLoad();
                Show(l_Result);
                if (l_Result.IsSuccess)
                {
                    Show(Applet.AfterInitialLoad());
                }
            }
            NavigateIfChanged();
        }

        /// <summary>Raises the event a posted control names: "UniqueID" or "UniqueID|kind".</summary>
        private void Dispatch(string p_sEvent)
        {
            string[] l_Parts = p_sEvent.Split(new[] { '|' }, 2);
            string l_sKind = l_Parts.Length > 1 ? l_Parts[1] : "";
            Control l_Control = FindControl(l_Parts[0]);
            Grid l_Grid = l_Control as Grid;
            if (l_Grid != null && l_sKind.StartsWith("sort:", StringComparison.Ordinal))
            {
                l_Grid.Sort(l_sKind.Substring(5));
                return;
            }
            IAppletEventSource l_Source = l_Control as IAppletEventSource;
            string l_sMethod = l_Source == null ? null : l_Source.GetEventMethod(l_sKind);
            if (string.IsNullOrEmpty(l_sMethod) || !IsEnabled(l_Control))
            {
                return;
            }
            if (l_Source.ValidatesPageControls && !Applet.ValidatePageControls())
            {
                return;
            }
            Applet.VContext.SourceID = l_Control is TabPage ? l_Control.Parent.ID : l_Control.ID;
            if (l_Grid != null)
            {
                object[] l_Args = l_Grid.GetEventArgs(l_sKind);
                Show(Applet.ChildCall(l_Grid.InfoViewerMoniker, Applet.GetEventDelegate(l_sMethod), l_Args.Length > 0 ? Converter.CastToInt(l_Args[0]) : 0));
                return;
            }
            Show(Applet.InvokeAppletMethod(l_sMethod, l_Source.GetEventArgs(l_sKind)));
        }

        /// <summary>Shows the messages of a Result that is not a success.</summary>
        internal void Show(Result p_Result)
        {
            if (p_Result != null && !p_Result.IsSuccess)
            {
                Messages.AddRange(p_Result.Messages.Select(m => m.ToString()));
            }
        }

        private void NavigateIfChanged()
        {
            AppletHost l_Host = AppletHost.Current;
            VisualApplet l_Active = l_Host.Active;
            if (l_Active == null)
            {
                Leave(ResolveUrl(StartPageUrl));
            }
            else if (l_Active != Applet)
            {
                if (l_Host.Contains(Applet) && IsPostBack)
                {
                    // A child replaces this view: keep what was posted, to post it back on return.
                    NameValueCollection l_Form = new NameValueCollection(Request.Form);
                    l_Form.Remove("__AEVENT");
                    l_Form.Remove("__AMSGBOX");
                    Applet.m_SavedForm = l_Form;
                    Applet.m_sSavedUrl = Request.RawUrl;
                }
                if (l_Active.m_SavedForm != null)
                {
                    AutoPost(l_Active.m_sSavedUrl, l_Active.m_SavedForm);
                    l_Active.m_SavedForm = null;
                }
                else
                {
                    Leave(ResolveUrl(l_Active.HostPageUrl));
                }
            }
            else if (m_iViewVersion != Applet.m_iViewVersion || !string.Equals(Request.AppRelativeCurrentExecutionFilePath, Applet.HostPageUrl, StringComparison.OrdinalIgnoreCase))
            {
                Leave(ResolveUrl(Applet.HostPageUrl));
            }
        }

        private void Leave(string p_sUrl)
        {
            m_bLeaving = true;
            Response.Redirect(p_sUrl, false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>A page that posts the saved fields back to the view they came from.</summary>
        private void AutoPost(string p_sUrl, NameValueCollection p_Form)
        {
            m_bLeaving = true;
            Response.Clear();
            Response.Write("<html><body onload=\"document.forms[0].submit()\"><form id=\"autopost\" method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(p_sUrl) + "\">");
            foreach (string l_sKey in p_Form.AllKeys.Where(k => k != null))
            {
                foreach (string l_sValue in p_Form.GetValues(l_sKey))
                {
                    Response.Write("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(l_sKey) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(l_sValue) + "\" />");
                }
            }
            Response.Write("<noscript><button type=\"submit\">Continue</button></noscript></form></body></html>");
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>Posted values of enabled, visible bound inputs go into their components.</summary>
        private void BindPostedValues()
        {
            foreach (IValueControl l_Control in AllControls(this).OfType<IValueControl>())
            {
                System.Web.UI.WebControls.WebControl l_Web = l_Control as System.Web.UI.WebControls.WebControl;
                bool l_bInput = l_Control is EditBox || l_Control is ItemListControl || l_Control is CheckBox;
                if (l_bInput && !string.IsNullOrEmpty(l_Control.Binding) && IsEnabled(l_Web) && IsShown(l_Web))
                {
                    object l_Component;
                    string l_sPath = SplitBinding(l_Control.Binding, out l_Component);
                    if (l_Component != null)
                    {
                        MemberPath.SetValue(l_Component, l_sPath, l_Control.Value);
                    }
                }
            }
        }

        /// <summary>Component values go back into their bound controls.</summary>
        private void PushBoundValues()
        {
            foreach (IValueControl l_Control in AllControls(this).OfType<IValueControl>().Where(c => !string.IsNullOrEmpty(c.Binding)))
            {
                object l_Component;
                string l_sPath = SplitBinding(l_Control.Binding, out l_Component);
                if (l_Component == null)
                {
                    continue;
                }
                object l_Value = MemberPath.GetValue(l_Component, l_sPath);
                DropDownBox l_DropDown = l_Control as DropDownBox;
                if (l_Value is Enum)
                {
                    object l_Selected;
                    if (l_DropDown != null && MemberPath.TryConvert(l_DropDown.SelectedValue, l_Value.GetType(), out l_Selected) && l_Selected.Equals(l_Value))
                    {
                        continue;
                    }
                    l_Value = l_Value.ToString();
                }
                l_Control.Value = l_Value;
            }
        }

        private string SplitBinding(string p_sBinding, out object p_Component)
        {
            int l_iDot = p_sBinding.IndexOf('.');
            p_Component = l_iDot < 0 ? null : Applet.CompList.GetByID(p_sBinding.Substring(0, l_iDot));
            return l_iDot < 0 ? p_sBinding : p_sBinding.Substring(l_iDot + 1);
        }

        /// <summary>False when the control or a container of it is disabled.</summary>
        internal static bool IsEnabled(Control p_Control)
        {
            for (Control l_Control = p_Control; l_Control != null; l_Control = l_Control.Parent)
            {
                System.Web.UI.WebControls.WebControl l_Web = l_Control as System.Web.UI.WebControls.WebControl;
                if (l_Web != null && !l_Web.Enabled)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsShown(Control p_Control)
        {
            for (Control l_Control = p_Control; l_Control != null; l_Control = l_Control.Parent)
            {
                if (!l_Control.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        internal static IEnumerable<Control> AllControls(Control p_Root)
        {
            foreach (Control l_Child in p_Root.Controls)
            {
                yield return l_Child;
                foreach (Control l_Descendant in AllControls(l_Child))
                {
                    yield return l_Descendant;
                }
            }
        }

        /// <summary>
        /// A control of the view by id, client id or unique id.
        /// </summary>
        public Control FindInView(string p_sName)
        {
            if (string.IsNullOrEmpty(p_sName))
            {
                return null;
            }
            List<Control> l_All = AllControls(this).ToList();
            return l_All.FirstOrDefault(c => c.ID == p_sName)
                ?? l_All.FirstOrDefault(c => c.ID != null && (c.ClientID == p_sName || c.UniqueID == p_sName));
        }

        /// <summary>
        /// The control whose id is the name, else ends with it, else contains it.
        /// </summary>
        public Control FindInViewContaining(string p_sName)
        {
            List<Control> l_All = AllControls(this).Where(c => c.ID != null).ToList();
            return FindInView(p_sName)
                ?? l_All.FirstOrDefault(c => c.ID.EndsWith(p_sName, StringComparison.Ordinal))
                ?? l_All.FirstOrDefault(c => c.ID.Contains(p_sName));
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!m_bLeaving)
            {
                PushBoundValues();
                List<PageCommand> l_Commands = Applet.m_Commands.ToList();
                Applet.m_Commands.Clear();
                foreach (PageCommand l_Command in l_Commands)
                {
                    l_Command.Apply(this);
                }
                if (Form != null)
                {
                    Form.SetRenderMethodDelegate(RenderForm);
                }
            }
            base.OnPreRender(e);
        }

        private void RenderForm(HtmlTextWriter p_Writer, Control p_Form)
        {
            if (!string.IsNullOrEmpty(Applet.Heading))
            {
                p_Writer.Write("<h1>" + HttpUtility.HtmlEncode(Applet.Heading) + "</h1>");
            }
            if (Messages.Count > 0)
            {
                p_Writer.Write("<ul class=\"wx-messages\" id=\"wxMessages\">");
                foreach (string l_sMessage in Messages)
                {
                    p_Writer.Write("<li>" + HttpUtility.HtmlEncode(l_sMessage) + "</li>");
                }
                p_Writer.Write("</ul>");
            }
            foreach (Tuple<string, bool> l_Box in MessageBoxes)
            {
                p_Writer.Write("<div class=\"wx-msgbox\" id=\"wxMessageBox\"><p>" + HttpUtility.HtmlEncode(l_Box.Item1) + "</p>"
                    + (l_Box.Item2 ? "<button type=\"submit\" name=\"__AMSGBOX\" value=\"Yes\">Yes</button> <button type=\"submit\" name=\"__AMSGBOX\" value=\"No\">No</button>" : "")
                    + "</div>");
            }
            foreach (Control l_Child in p_Form.Controls)
            {
                l_Child.RenderControl(p_Writer);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!m_bLeaving)
            {
                base.Render(p_Writer);
            }
        }
    }
}
