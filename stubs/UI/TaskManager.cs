// Stand-in for the product's task manager (a host program that is not rebuilt): it lists the saved
// delinquency run tasks, opens the task applet with a task's saved XML, and saves what it returns.
using System;
using System.Data;
using System.Linq;
using System.Web;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// Tasks.aspx: the saved tasks with their settings; ?open=new or ?open=KEY opens the task applet.
    /// </summary>
    public class TaskListPage : System.Web.UI.Page
    {
        public const string TASKAPPLET_Moniker = "Welririx.Billing.CreateDelinquencyRunTaskManagerApplet";
        public const string TASK_Table = "TaskConfig";

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string l_sOpen = Request.QueryString["open"];
            if (l_sOpen != null)
            {
                DataRow l_Row = DataStore.FindRow(TASK_Table, "TaskConfigKey", l_sOpen);
                Result l_Result = AppletHost.OpenTask(TASKAPPLET_Moniker, l_Row == null ? 1 : Converter.CastToInt(l_Row["TaskConfigKey"]),
                    l_Row == null ? NullDefault.StringDefault : Converter.CastToString(l_Row["Config"]));
                if (l_Result.IsSuccess)
                {
                    Response.Redirect(ResolveUrl(ContainedVisualApplet.TASKMANAGER_Page), false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                Response.Write("<p class=\"wx-messages\">" + HttpUtility.HtmlEncode(l_Result.ToString()) + "</p>");
            }
            Response.Write("<html><head><title>Tasks</title><link rel=\"stylesheet\" href=\"Host.css\" /></head><body><p><a href=\"Default.aspx\">Start</a></p>"
                + "<h1>Delinquency Run Tasks</h1><p><a id=\"lnkNew\" href=\"Tasks.aspx?open=new\">New</a></p><table class=\"wx-grid\" id=\"grdTasks\"><tr><th>Task</th><th>Name</th><th>Settings</th></tr>");
            lock (DataStore.SyncRoot)
            {
                foreach (DataRow l_Row in DataStore.Table(TASK_Table).Rows)
                {
                    Response.Write("<tr><td><a id=\"lnkOpen" + l_Row["TaskConfigKey"] + "\" href=\"Tasks.aspx?open=" + l_Row["TaskConfigKey"] + "\">" + l_Row["TaskConfigKey"] + "</a></td><td>"
                        + HttpUtility.HtmlEncode(Converter.CastToString(l_Row["TaskName"])) + "</td><td><pre>" + HttpUtility.HtmlEncode(Converter.CastToString(l_Row["Config"])) + "</pre></td></tr>");
                }
            }
            Response.Write("</table></body></html>");
        }
    }

    /// <summary>
    /// TaskManager.aspx: shows the open task applet's page with Save and Close.
    /// </summary>
    public class TaskManagerPage : Welririx.UI.Web.Controls.Page
    {
        protected override string StartPageUrl
        {
            get { return "~/Tasks.aspx"; }
        }

        /// <summary>
        /// Save: its button runs the page's check first and skips Save when that fails; then
        /// OnValidate, GetCondition, and the TaskConfig XML is stored with the task.
        /// </summary>
        public Result SaveTask()
        {
            ContainedVisualApplet l_Applet = (ContainedVisualApplet)Applet;
            Result l_Result = l_Applet.OnValidate();
            object l_Condition = null;
            if (l_Result.IsSuccess)
            {
                l_Result += ((ICalendarBasedTaskApplet)l_Applet).GetCondition(l_Applet.TaskKey, out l_Condition);
            }
            if (l_Result.IsSuccess && l_Condition != null)
            {
                string l_sConfig = ((ITaskApplet)l_Applet).TaskConfig;
                lock (DataStore.SyncRoot)
                {
                    DataRow l_Row = DataStore.FindRow(TaskListPage.TASK_Table, "TaskConfigKey", l_Applet.TaskKey);
                    if (l_Row == null)
                    {
                        l_Applet.TaskKey = DataStore.NextKey(TaskListPage.TASK_Table, "TaskConfigKey");
                        l_Row = DataStore.Table(TaskListPage.TASK_Table).Rows.Add(l_Applet.TaskKey, "Delinquency Run");
                    }
                    l_Row["Config"] = l_sConfig;
                }
                l_Result += AddCommand(new CmdShowMessageBox("Task " + l_Applet.TaskKey + " saved.", CmdShowMessageBox.MessageBoxButton.OK));
            }
            return l_Result;
        }
    }
}
