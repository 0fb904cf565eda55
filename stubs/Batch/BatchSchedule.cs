// Stand-in for the product's task scheduling (Welririx.Core.ServerTasksScheduling): a batch task's schedule.
using System;
using System.Data;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.ServerTasksScheduling
{
    /// <summary>
    /// When a schedule runs.
    /// </summary>
    public class TimeSchedule
    {
        public DateTime StartingDate { get; set; }
        public TimeScheduleType ScheduleType { get; set; }
        public WeekOfMonth WeekOfMonth { get; set; }
    }

    /// <summary>
    /// The server a schedule runs on.
    /// </summary>
    public class ScheduleServer
    {
        public int ServerKey { get; set; }
    }

    /// <summary>
    /// The task a schedule runs; Moniker names the IBatchTask component.
    /// </summary>
    public class ScheduleTask
    {
        public string TaskName { get; set; }
        public string TaskType { get; set; }
        public string Moniker { get; set; }
    }

    /// <summary>
    /// A batch task's schedule and statuses, kept in the store's Schedule table; key 1 means none.
    /// A new schedule is Active, its task Idle and never run.
    /// </summary>
    public class BatchSchedule
    {
        private const string m_TABLE = "Schedule";

        public BatchSchedule()
        {
            Clear();
        }

        public int ScheduleKey { get; set; }
        public TimeSchedule TimeSchedule { get; private set; }
        public BatchScheduleStatus ScheduleStatus { get; set; }
        public ScheduleServer Server { get; private set; }
        public ScheduleTask Task { get; private set; }
        public BatchTaskStatus TaskStatus { get; set; }
        public BatchTaskLastInvocationStatus LastInvocationStatus { get; set; }

        /// <summary>
        /// Adds the schedule under a new key when its key is 1, else updates its row.
        /// </summary>
        public Result Save()
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataTable l_Table = DataStore.Table(m_TABLE);
                bool l_bNew = ScheduleKey <= 1;
                DataRow l_Row = l_bNew ? l_Table.NewRow() : DataStore.FindRow(m_TABLE, "ScheduleKey", ScheduleKey);
                if (l_bNew)
                {
                    ScheduleKey = DataStore.NextKey(m_TABLE, "ScheduleKey");
                }
                if (l_Row == null)
                {
                    l_Result += new Result(this, 1, ResultSeverity.Error, "Schedule " + ScheduleKey + " does not exist.");
                }
                else
                {
                    l_Row["ScheduleKey"] = ScheduleKey;
                    l_Row["StartingDate"] = TimeSchedule.StartingDate;
                    l_Row["ScheduleType"] = (int)TimeSchedule.ScheduleType;
                    l_Row["WeekOfMonth"] = (int)TimeSchedule.WeekOfMonth;
                    l_Row["ScheduleStatus"] = (int)ScheduleStatus;
                    l_Row["ServerKey"] = Server.ServerKey;
                    l_Row["TaskName"] = Task.TaskName ?? NullDefault.StringDefault;
                    l_Row["TaskType"] = Task.TaskType ?? NullDefault.StringDefault;
                    l_Row["Moniker"] = Task.Moniker ?? NullDefault.StringDefault;
                    l_Row["TaskStatus"] = (int)TaskStatus;
                    l_Row["LastInvocationStatus"] = (int)LastInvocationStatus;
                    if (l_bNew)
                    {
                        l_Table.Rows.Add(l_Row);
                    }
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Loads the schedule of ScheduleKey; no such row gives Result.NoDataFound.
        /// </summary>
        public Result LoadByKey()
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataRow l_Row = DataStore.FindRow(m_TABLE, "ScheduleKey", ScheduleKey);
                if (l_Row == null)
                {
                    l_Result += Result.NoDataFound;
                }
                else
                {
                    TimeSchedule.StartingDate = l_Row["StartingDate"] is DateTime ? (DateTime)l_Row["StartingDate"] : NullDefault.DateTimeDefault;
                    TimeSchedule.ScheduleType = (TimeScheduleType)Converter.CastToInt(l_Row["ScheduleType"]);
                    TimeSchedule.WeekOfMonth = (WeekOfMonth)Converter.CastToInt(l_Row["WeekOfMonth"]);
                    ScheduleStatus = (BatchScheduleStatus)Converter.CastToInt(l_Row["ScheduleStatus"]);
                    Server.ServerKey = Converter.CastToInt(l_Row["ServerKey"]);
                    Task.TaskName = Converter.CastToString(l_Row["TaskName"]);
                    Task.TaskType = Converter.CastToString(l_Row["TaskType"]);
                    Task.Moniker = Converter.CastToString(l_Row["Moniker"]);
                    TaskStatus = (BatchTaskStatus)Converter.CastToInt(l_Row["TaskStatus"]);
                    LastInvocationStatus = (BatchTaskLastInvocationStatus)Converter.CastToInt(l_Row["LastInvocationStatus"]);
                }
            }
            return l_Result;
        }

        public Result Clear()
        {
            ScheduleKey = 1;
            TimeSchedule = new TimeSchedule { StartingDate = NullDefault.DateTimeDefault, ScheduleType = TimeScheduleType.RunNow, WeekOfMonth = WeekOfMonth.None };
            ScheduleStatus = BatchScheduleStatus.Active;
            Server = new ScheduleServer();
            Task = new ScheduleTask { TaskName = NullDefault.StringDefault, TaskType = NullDefault.StringDefault, Moniker = NullDefault.StringDefault };
            TaskStatus = BatchTaskStatus.Idle;
            LastInvocationStatus = BatchTaskLastInvocationStatus.None;
            return Result.Success;
        }
    }
}
