// Stand-in for the product's applet framework (Welririx.UI.Web): the applet base classes and the
// session's applet host. Applets live in the ASP.NET session; their views are pages (.aspx) or
// user controls (.ascx) shown in the host's frame page.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Security.ContextServices;
using Welririx.UI.Web.Controls;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web
{
    /// <summary>
    /// The applets of one session: the last one is shown; a child replaces its parent's view
    /// until it returns.
    /// </summary>
    public class AppletHost
    {
        private const string m_SESSIONKey = "Welririx.AppletHost";
        private readonly List<VisualApplet> m_Applets = new List<VisualApplet>();

        public static AppletHost Current
        {
            get
            {
                AppletHost l_Host = HttpContext.Current.Session[m_SESSIONKey] as AppletHost;
                if (l_Host == null)
                {
                    l_Host = new AppletHost();
                    HttpContext.Current.Session[m_SESSIONKey] = l_Host;
                }
                return l_Host;
            }
        }

        public VisualApplet Active
        {
            get { return m_Applets.LastOrDefault(); }
        }

        public bool Contains(VisualApplet p_Applet)
        {
            return m_Applets.Contains(p_Applet);
        }

        internal void Push(VisualApplet p_Applet)
        {
            p_Applet.Host = this;
            m_Applets.Add(p_Applet);
        }

        internal void Remove(VisualApplet p_Applet)
        {
            m_Applets.Remove(p_Applet);
        }

        /// <summary>
        /// A new host for the session, holding only the applet of the moniker (null when none).
        /// </summary>
        private static VisualApplet Start(string p_sMoniker)
        {
            AppletHost l_Host = new AppletHost();
            HttpContext.Current.Session[m_SESSIONKey] = l_Host;
            VisualApplet l_Applet = ServerApplication.NewComponent(p_sMoniker) as VisualApplet;
            if (l_Applet != null)
            {
                l_Host.Push(l_Applet);
            }
            return l_Applet;
        }

        /// <summary>
        /// Opens a task applet in place of every open one, with the task's saved settings.
        /// </summary>
        public static Result OpenTask(string p_sMoniker, int p_iTaskKey, string p_sConfig)
        {
            ContainedVisualApplet l_Applet = Start(p_sMoniker) as ContainedVisualApplet;
            if (l_Applet == null)
            {
                return new Result(null, 1, ResultSeverity.Error, "No task applet " + p_sMoniker + ".");
            }
            return l_Applet.InitViewEx(p_iTaskKey, p_sMoniker, p_sConfig, p_iTaskKey, null);
        }

        /// <summary>
        /// Opens an applet by moniker in place of every open one: SetDefaultValues, then InitView.
        /// </summary>
        public static Result Open(string p_sMoniker)
        {
            VisualApplet l_Applet = Start(p_sMoniker);
            if (l_Applet == null)
            {
                return new Result(null, 1, ResultSeverity.Error, "No applet " + p_sMoniker + ".");
            }
            Result l_Result = l_Applet.RunDefaults();
            if (l_Result.IsSuccess)
            {
                l_Result += l_Applet.InvokeInitView(new object[0]);
            }
            return l_Result;
        }
    }

    /// <summary>Where the event being handled came from.</summary>
    public class VContext
    {
        public string SourceID { get; set; }
    }

    /// <summary>
    /// Base of the applets: components (CompList), state, the view and its controls, child
    /// applets and message boxes.
    /// </summary>
    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        private readonly List<KeyValuePair<string, string>> m_Swaps = new List<KeyValuePair<string, string>>();
        private string m_sViewUrl;

        internal AppletHost Host;
        internal VisualApplet m_Parent;
        internal EventDelegate m_ReturnCallback;
        internal bool m_bInitialLoaded;
        internal int m_iViewVersion;
        internal readonly List<PageCommand> m_Commands = new List<PageCommand>();
        internal EventDelegate m_YesNoCallback;
        internal NameValueCollection m_SavedForm;
        internal string m_sSavedUrl;
        internal Tuple<EventDelegate, object[]> m_PendingReturn;

        protected VisualApplet()
        {
            CompList = new ComponentList();
            VContext = new VContext();
        }

        public ComponentList CompList { get; private set; }
        public VContext VContext { get; private set; }

        /// <summary>The page showing this applet's view in the current request.</summary>
        public Page Page { get; internal set; }

        /// <summary>The signed-in user.</summary>
        public UserContext CurrentUser
        {
            get { return UserContext.Current; }
        }

        protected virtual string PageUrl
        {
            get { return null; }
        }

        /// <summary>The site folder of the views ("~").</summary>
        protected string PagePath
        {
            get { return "~"; }
        }

        /// <summary>The page that shows the view: the view itself, or the frame for a user control.</summary>
        internal virtual string HostPageUrl
        {
            get
            {
                string l_sView = m_sViewUrl ?? "~/Default.aspx";
                return l_sView.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase) ? "~/Frame.aspx" : l_sView;
            }
        }

        internal virtual string Heading
        {
            get { return null; }
        }

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        public virtual Result InitView()
        {
            return SetViewPage(PageUrl);
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad(string p_UCCID)
        {
            return Result.Success;
        }

        internal Result RunDefaults()
        {
            return SetDefaultValues();
        }

        internal Result RunInitialLoad()
        {
            return InitialLoad();
        }

        internal virtual Result AfterInitialLoad()
        {
            return Result.Success;
        }

        /// <summary>Makes the page or user control the applet's view; it is shown next.</summary>
        protected Result SetViewPage(string p_sUrl)
        {
            m_sViewUrl = p_sUrl;
            m_bInitialLoaded = false;
            m_iViewVersion++;
            m_Swaps.Clear();
            return Result.Success;
        }

        /// <summary>
        /// Loads the user control into the container (again on later postbacks), then calls
        /// InitialLoad(uccId).
        /// </summary>
        protected Result SwapView(string p_sUccId, string p_sPath)
        {
            m_Swaps.RemoveAll(s => s.Key == p_sUccId);
            m_Swaps.Add(new KeyValuePair<string, string>(p_sUccId, p_sPath));
            if (Page != null && !LoadInto(Page.FindInView(p_sUccId), p_sPath))
            {
                return new Result(this, 1, ResultSeverity.Error, "Container " + p_sUccId + " not found in SwapView.");
            }
            return InitialLoad(p_sUccId);
        }

        /// <summary>
        /// Loads the user control into the tab of the pane, selects the tab (again on later
        /// postbacks).
        /// </summary>
        protected Result FillTab(string p_sPaneId, string p_sTabId, string p_sPath)
        {
            TabPane l_Pane = Page == null ? null : Page.FindInView(p_sPaneId) as TabPane;
            if (l_Pane == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Tab pane " + p_sPaneId + " not found in FillTab.");
            }
            m_Swaps.RemoveAll(s => s.Key.StartsWith(l_Pane.ID + "/", StringComparison.Ordinal));
            m_Swaps.Add(new KeyValuePair<string, string>(l_Pane.ID + "/" + p_sTabId, p_sPath));
            foreach (TabPage l_Tab in l_Pane.Tabs)
            {
                l_Tab.Controls.Clear();
            }
            l_Pane.SelectedTab = p_sTabId;
            return LoadInto(l_Pane.FindControl(p_sTabId), p_sPath) ? Result.Success
                : new Result(this, 1, ResultSeverity.Error, "Tab " + p_sTabId + " not found in FillTab.");
        }

        private bool LoadInto(Control p_Container, string p_sPath)
        {
            if (p_Container == null)
            {
                return false;
            }
            p_Container.Controls.Clear();
            Control l_View = Page.LoadControl(p_sPath);
            l_View.ID = p_Container.ID + "_uc";
            p_Container.Controls.Add(l_View);
            return true;
        }

        /// <summary>Rebuilds the view's loaded user controls for a request of its page.</summary>
        internal void RestoreView(Page p_Page)
        {
            if (m_sViewUrl != null && m_sViewUrl.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase))
            {
                LoadInto(p_Page.FindInView(Page.VIEW_PlaceHolder), m_sViewUrl);
            }
            foreach (KeyValuePair<string, string> l_Swap in m_Swaps.ToList())
            {
                string[] l_Ids = l_Swap.Key.Split('/');
                Control l_Container = p_Page.FindInView(l_Ids[0]);
                LoadInto(l_Ids.Length > 1 && l_Container != null ? l_Container.FindControl(l_Ids[1]) : l_Container, l_Swap.Value);
            }
        }

        #region State
        protected void SaveStateValue(string p_sKey, object p_Value)
        {
            m_State[p_sKey] = p_Value;
        }

        protected internal object GetStateValue(string p_sKey)
        {
            object l_Value;
            return m_State.TryGetValue(p_sKey, out l_Value) ? l_Value : null;
        }

        protected T GetStateValue<T>(string p_sKey)
        {
            object l_Value = GetStateValue(p_sKey);
            return l_Value is T ? (T)l_Value : default(T);
        }

        protected void ClearStateValue(string p_sKey)
        {
            m_State.Remove(p_sKey);
        }

        internal void SaveState(string p_sKey, object p_Value)
        {
            SaveStateValue(p_sKey, p_Value);
        }
        #endregion

        protected object NewComponent(string p_sMoniker, UserContext p_User)
        {
            return ServerApplication.NewComponent(p_sMoniker);
        }

        protected Result LoadLocalString(ref string p_sText, string p_sId)
        {
            return ServerApplication.Strings.LoadLocalString(ref p_sText, this, p_sId);
        }

        #region Controls
        protected Control FindControl(string p_sName)
        {
            return Page == null ? null : Page.FindInView(p_sName);
        }

        protected T FindControl<T>(string p_sName) where T : Control
        {
            return FindControl(p_sName) as T;
        }

        /// <summary>The id the page gives the control (its client id), or the id itself.</summary>
        protected string GetDecoratedName(string p_sId)
        {
            Control l_Control = FindControl(p_sId);
            return l_Control == null ? p_sId : l_Control.ClientID;
        }

        private static object ValueOf(Control p_Control)
        {
            Grid l_Grid = p_Control as Grid;
            if (l_Grid != null)
            {
                return l_Grid.State;
            }
            IValueControl l_Value = p_Control as IValueControl;
            return l_Value == null ? null : l_Value.Value;
        }

        protected object GetControlValue(string p_sName)
        {
            return ValueOf(FindControl(p_sName));
        }

        protected object GetControlValueContaining(string p_sName)
        {
            return Page == null ? null : ValueOf(Page.FindInViewContaining(p_sName));
        }

        protected T GetControlValContaining<T>(string p_sName)
        {
            object l_Value = GetControlValueContaining(p_sName);
            return l_Value is T ? (T)l_Value : default(T);
        }

        private Result SetValue(Control p_Control, string p_sName, object p_Value)
        {
            IValueControl l_Control = p_Control as IValueControl;
            if (l_Control == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Control " + p_sName + " not found.");
            }
            l_Control.Value = p_Value;
            return Result.Success;
        }

        protected Result SetControlValue(string p_sName, object p_Value)
        {
            return SetValue(FindControl(p_sName), p_sName, p_Value);
        }

        protected Result SetControlValueContaining(string p_sName, object p_Value)
        {
            return SetValue(Page == null ? null : Page.FindInViewContaining(p_sName), p_sName, p_Value);
        }

        protected Result SetControlAttribute(string p_sName, string p_sAttribute, object p_Value)
        {
            Control l_Control = FindControl(p_sName);
            if (l_Control == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Control " + p_sName + " not found.");
            }
            PageCommand.SetProperty(l_Control, p_sAttribute, p_Value);
            return Result.Success;
        }

        protected Result SetControlAttribute(string p_sName, string p_sServerAttribute, string p_sClientAttribute, object p_Value)
        {
            return SetControlAttribute(p_sName, p_sServerAttribute, p_Value);
        }

        protected Result EnableControl(string p_sName, bool p_bEnable)
        {
            return SetControlAttribute(p_sName, "Enabled", p_bEnable);
        }

        /// <summary>
        /// Checks each shown, enabled edit box against its declared type; each failing box shows
        /// its own message.
        /// </summary>
        protected internal bool ValidatePageControls()
        {
            bool l_bValid = true;
            if (Page != null)
            {
                foreach (EditBox l_EditBox in Page.AllControls(Page).OfType<EditBox>().Where(b => Page.IsEnabled(b)))
                {
                    l_bValid &= l_EditBox.ValidateValue();
                }
            }
            return l_bValid;
        }
        #endregion

        #region Messages
        protected Result OpenMessageBox(string p_sText, CmdShowMessageBox.MessageBoxType p_Type)
        {
            return Page.AddCommand(new CmdShowMessageBox(p_sText, CmdShowMessageBox.MessageBoxButton.OK));
        }

        /// <summary>A Yes/No question; the callback gets "Yes" or "No".</summary>
        protected Result OpenMessageBox(string p_sText, EventDelegate p_Callback, CmdShowMessageBox.MessageBoxButton p_Buttons)
        {
            m_YesNoCallback = p_Callback;
            return Page.AddCommand(new CmdShowMessageBox(p_sText, p_Buttons));
        }
        #endregion

        #region Child applets and events
        /// <summary>
        /// Opens a child applet by moniker: SetDefaultValues, then the InitView overload that
        /// takes the arguments. Its view replaces this one until it returns, then the callback
        /// runs with what it returned.
        /// </summary>
        protected Result CallChildApplet(string p_sMoniker, EventDelegate p_Callback, params object[] p_Args)
        {
            VisualApplet l_Child = ServerApplication.NewComponent(p_sMoniker) as VisualApplet;
            if (l_Child == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "No applet " + p_sMoniker + ".");
            }
            l_Child.m_Parent = this;
            l_Child.m_ReturnCallback = p_Callback;
            Host.Push(l_Child);
            Result l_Result = l_Child.SetDefaultValues();
            if (l_Result.IsSuccess)
            {
                l_Result += l_Child.InvokeInitView(p_Args ?? new object[0]);
            }
            if (!l_Result.IsSuccess)
            {
                Host.Remove(l_Child);
            }
            return l_Result;
        }

        internal Result ChildCall(string p_sMoniker, EventDelegate p_Callback, object p_Arg)
        {
            return CallChildApplet(p_sMoniker, p_Callback, p_Arg);
        }

        /// <summary>Closes this applet, returning the values to its parent's callback.</summary>
        protected Result ReturnToParent(params object[] p_Values)
        {
            Host.Remove(this);
            CleanUpStateSettings();
            if (m_Parent != null)
            {
                m_Parent.m_PendingReturn = new Tuple<EventDelegate, object[]>(m_ReturnCallback, p_Values);
            }
            return Result.Success;
        }

        /// <summary>Close: back to the caller with nothing, or to the start page.</summary>
        public Result CloseApplet()
        {
            return ReturnToParent();
        }

        internal Result InvokeInitView(object[] p_Args)
        {
            foreach (MethodInfo l_Method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "InitView"))
            {
                ParameterInfo[] l_Params = l_Method.GetParameters();
                if (l_Params.Length == p_Args.Length && l_Params.Select((p, i) => p_Args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(p_Args[i])).All(b => b))
                {
                    return (Result)l_Method.Invoke(this, p_Args);
                }
            }
            return new Result(this, 1, ResultSeverity.Error, GetType().Name + " has no InitView for these arguments.");
        }

        internal EventDelegate GetEventDelegate(string p_sMethod)
        {
            MethodInfo l_Method = GetType().GetMethod(p_sMethod, new[] { typeof(object[]) });
            return l_Method == null ? null : (EventDelegate)Delegate.CreateDelegate(typeof(EventDelegate), this, l_Method);
        }

        /// <summary>
        /// Raises a public method named in markup, on the applet or else on the host page;
        /// a params object[] method gets the event's arguments.
        /// </summary>
        internal Result InvokeAppletMethod(string p_sMethod, object[] p_Args)
        {
            foreach (object l_Target in new object[] { this, Page })
            {
                MethodInfo l_Method = l_Target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == p_sMethod).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (l_Method == null)
                {
                    continue;
                }
                ParameterInfo[] l_Params = l_Method.GetParameters();
                object[] l_Call = l_Params.Length == 0 ? new object[0]
                    : l_Params.Length == 1 && l_Params[0].ParameterType == typeof(object[]) ? new object[] { p_Args } : p_Args;
                try
                {
                    return l_Method.Invoke(l_Target, l_Call) as Result ?? Result.Success;
                }
                catch (TargetInvocationException l_Exception)
                {
                    HttpCompileException l_Compile = l_Exception.InnerException as HttpCompileException;
                    string l_sWhy = l_Compile != null && l_Compile.Results.Errors.Count > 0 ? l_Compile.Results.Errors[0].ToString() : l_Exception.InnerException.Message;
                    return new Result(this, -1, ResultSeverity.Error, p_sMethod + " failed: " + l_sWhy, l_Exception.InnerException);
                }
            }
            return new Result(this, 1, ResultSeverity.Error, "No method " + p_sMethod + ".");
        }
        #endregion
    }
}
