// Stand-in for the product's specialised applet bases (Welririx.UI.Web): applets contained in
// the task manager, and info viewers with Previous/Next over their component's keys.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// An applet the task manager contains to edit a task's settings: its view is shown inside
    /// the task manager's page.
    /// </summary>
    public abstract class ContainedVisualApplet : VisualApplet
    {
        public const string TASKMANAGER_Page = "~/TaskManager.aspx";

        internal override string HostPageUrl
        {
            get { return TASKMANAGER_Page; }
        }

        /// <summary>
        /// Sets the defaults, hands the task's saved settings (XML, or "" for a new task) to
        /// TaskConfig and shows the page named by TaskConfigPageName.
        /// </summary>
        public virtual Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int p_iTaskKey, VisualApplet p_Parent)
        {
            TaskKey = p_iTaskKey;
            Result l_Result = SetDefaultValues();
            ITaskApplet l_Task = this as ITaskApplet;
            if (l_Result.IsSuccess && l_Task != null)
            {
                l_Task.TaskConfig = p_sConfig ?? NullDefault.StringDefault;
                l_Result += SetViewPage(PagePath + "/" + l_Task.TaskConfigPageName);
            }
            return l_Result;
        }

        /// <summary>The key of the task being edited; 1 for a new task.</summary>
        public int TaskKey { get; set; }

        /// <summary>Checks the page before the task manager saves the task.</summary>
        public virtual Result OnValidate()
        {
            return Result.Success;
        }
    }

    /// <summary>
    /// An applet that shows one component (registered by InitInfoViewer) with Previous/Next over
    /// the keys of its kind in order, and tabs filled by FillTab; the first tab is raised when the
    /// viewer opens.
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        private string m_sInfoComponentID;
        private int m_iInfoKey;

        /// <summary>Set when a result is to be shown in the open viewer window.</summary>
        public bool PerformToWindow { get; set; }

        protected Result InitInfoViewer(int p_iKey, string p_sComponentID)
        {
            m_iInfoKey = p_iKey;
            m_sInfoComponentID = p_sComponentID;
            return Result.Success;
        }

        /// <summary>Shows the viewer's page.</summary>
        protected Result OpenWindow(string p_sUrl, int p_iWidth, int p_iHeight)
        {
            return SetViewPage(p_sUrl);
        }

        public virtual Result InfoNextButtonClicked(object p_Key, bool p_bWindowClosed)
        {
            m_iInfoKey = Converter.CastToInt(p_Key);
            return Result.Success;
        }

        public virtual Result InfoPreviousButtonClicked(object p_Key, bool p_bWindowClosed)
        {
            m_iInfoKey = Converter.CastToInt(p_Key);
            return Result.Success;
        }

        /// <summary>The Next button: the following key, if any.</summary>
        public Result OnClickInfoNext()
        {
            int l_iNext = Keys().Where(k => k > m_iInfoKey).DefaultIfEmpty(0).Min();
            return l_iNext > 0 ? InfoNextButtonClicked(l_iNext, false) : Result.Success;
        }

        /// <summary>The Previous button: the preceding key, if any.</summary>
        public Result OnClickInfoPrevious()
        {
            int l_iPrevious = Keys().Where(k => k < m_iInfoKey).DefaultIfEmpty(0).Max();
            return l_iPrevious > 0 ? InfoPreviousButtonClicked(l_iPrevious, false) : Result.Success;
        }

        /// <summary>The keys of the component's kind: table X, key column XKey.</summary>
        private List<int> Keys()
        {
            object l_Component = CompList.GetByID(m_sInfoComponentID);
            string l_sName = l_Component == null ? null : l_Component.GetType().Name;
            DataTable l_Table = l_sName == null ? null : DataStore.Table(l_sName);
            if (l_Table == null)
            {
                return new List<int>();
            }
            lock (DataStore.SyncRoot)
            {
                return l_Table.Rows.Cast<DataRow>().Select(r => Converter.CastToInt(r[l_sName + "Key"])).OrderBy(k => k).ToList();
            }
        }

        /// <summary>Raises the first shown tab of the view's tab pane.</summary>
        internal override Result AfterInitialLoad()
        {
            TabPane l_Pane = Welririx.UI.Web.Controls.Page.AllControls(Page).OfType<TabPane>().FirstOrDefault();
            TabPage l_Tab = l_Pane == null ? null : l_Pane.Tabs.FirstOrDefault(t => t.Visible && !string.IsNullOrEmpty(t.ClickEvent));
            if (l_Tab == null)
            {
                return Result.Success;
            }
            VContext.SourceID = l_Pane.ID;
            return InvokeAppletMethod(l_Tab.ClickEvent, new object[] { l_Tab.ID });
        }
    }

    /// <summary>A page showing an info viewer applet.</summary>
    public class InfoViewerPage : Welririx.UI.Web.Controls.Page
    {
    }
}

namespace Welririx.Core.BatchProcessing
{
    /// <summary>An applet that edits a batch task's settings, kept as XML.</summary>
    public interface ITaskApplet
    {
        string TaskConfig { get; set; }
        string TaskConfigPageName { get; }
        Result OnValidate();
    }

    /// <summary>A task applet whose task runs on a calendar schedule.</summary>
    public interface ICalendarBasedTaskApplet
    {
        Result GetCondition(int scheduleKey, out object condition);
    }
}
