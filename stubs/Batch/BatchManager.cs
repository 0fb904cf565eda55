// Stand-in for the product's batch manager (Welririx.Core.BatchProcessing): a worker in the site's process
// that runs queued and due schedules, one commit per schedule per poll.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Threading;
using Welririx.Core.Data;
using Welririx.Core.ServerTasksScheduling;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// Hands schedules to the batch manager.
    /// </summary>
    public static class BatchManagerProxy
    {
        /// <summary>
        /// Queues the saved schedule to run now: the worker runs a waiting task once its start time
        /// has come, so only an unsaved schedule fails.
        /// </summary>
        public static Result EnqueueWelririxBatchTask(BatchSchedule p_Schedule)
        {
            Result l_Result = Result.Success;
            BatchSchedule l_Stored = new BatchSchedule { ScheduleKey = p_Schedule.ScheduleKey };
            l_Result += l_Stored.LoadByKey();
            if (l_Result.IsNoDataFound)
            {
                l_Result += new Result(typeof(BatchManagerProxy), 1, ResultSeverity.Error, "Schedule " + p_Schedule.ScheduleKey + " is not saved.");
            }
            return l_Result;
        }
    }

    /// <summary>
    /// The worker. Every BatchPollingSeconds (app setting, default 2) it takes the schedules that
    /// are running or halting, or active, waiting, never run and whose start time has come (a
    /// queued run starts now; a later one waits), one at a time: a halting one is halted; any
    /// other runs one commit of its task.
    /// </summary>
    public static class BatchManager
    {
        private static readonly object m_PollLock = new object();
        private static Timer m_Timer;

        /// <summary>
        /// Starts the polling timer once.
        /// </summary>
        public static void Start()
        {
            lock (m_PollLock)
            {
                if (m_Timer == null)
                {
                    int l_iSeconds = Converter.CastToInt(ConfigurationManager.AppSettings["BatchPollingSeconds"]);
                    if (l_iSeconds <= 0)
                    {
                        l_iSeconds = 2;
                    }
                    m_Timer = new Timer(OnTimer, null, l_iSeconds * 1000, l_iSeconds * 1000);
                }
            }
        }

        /// <summary>
        /// Gives every schedule that is due its next step; the failures of the tasks are in the
        /// Result as well as in their logs.
        /// </summary>
        public static Result Poll()
        {
            Result l_Result = Result.Success;
            lock (m_PollLock)
            {
                List<int> l_Keys = new List<int>();
                lock (DataStore.SyncRoot)
                {
                    foreach (DataRow l_Row in DataStore.Table("Schedule").Rows)
                    {
                        l_Keys.Add(Converter.CastToInt(l_Row["ScheduleKey"]));
                    }
                }
                foreach (int l_iKey in l_Keys)
                {
                    try
                    {
                        l_Result += RunSchedule(l_iKey);
                    }
                    catch (Exception l_Exception)
                    {
                        l_Result += new Result(typeof(BatchManager), 1, ResultSeverity.Error, l_Exception.Message, l_Exception);
                    }
                }
            }
            return l_Result;
        }

        private static void OnTimer(object p_State)
        {
            if (Monitor.TryEnter(m_PollLock))
            {
                try
                {
                    Poll();
                }
                catch (Exception)
                {
                    // The timer must outlive any failure; the next poll tries again.
                }
                finally
                {
                    Monitor.Exit(m_PollLock);
                }
            }
        }

        private static bool IsDue(BatchSchedule p_Schedule)
        {
            return p_Schedule.TaskStatus == BatchTaskStatus.Running
                || p_Schedule.TaskStatus == BatchTaskStatus.Halting
                || (p_Schedule.ScheduleStatus == BatchScheduleStatus.Active
                    && p_Schedule.TaskStatus == BatchTaskStatus.Scheduled
                    && p_Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.None
                    && p_Schedule.TimeSchedule.StartingDate <= ServerApplication.GetDateNow());
        }

        private static Result RunSchedule(int p_iScheduleKey)
        {
            Result l_Result = Result.Success;
            BatchSchedule l_Schedule = new BatchSchedule { ScheduleKey = p_iScheduleKey };
            bool l_bRun = false;
            lock (DataStore.SyncRoot)
            {
                l_Result += l_Schedule.LoadByKey();
                if (l_Result.IsSuccess && !l_Result.IsNoDataFound && IsDue(l_Schedule))
                {
                    if (l_Schedule.TaskStatus == BatchTaskStatus.Halting)
                    {
                        l_Schedule.LastInvocationStatus = BatchTaskLastInvocationStatus.Halted;
                        l_Schedule.TaskStatus = BatchTaskStatus.Stopped;
                        l_Result += l_Schedule.Save();
                        l_Result += new TaskLog().AddLog(p_iScheduleKey, "Halted", "Halted by the user.");
                    }
                    else
                    {
                        if (l_Schedule.TaskStatus != BatchTaskStatus.Running)
                        {
                            l_Result += new TaskLog().AddLog(p_iScheduleKey, "Started", l_Schedule.Task.TaskName);
                        }
                        l_Schedule.TaskStatus = BatchTaskStatus.Running;
                        l_Result += l_Schedule.Save();
                        l_bRun = l_Result.IsSuccess;
                    }
                }
            }
            if (l_bRun)
            {
                Result l_RunResult = Result.Success;
                bool l_bFinished = false;
                try
                {
                    IBatchTask l_Task = ServerApplication.NewComponent(l_Schedule.Task.Moniker) as IBatchTask;
                    if (l_Task == null)
                    {
                        l_RunResult += new Result(typeof(BatchManager), 2, ResultSeverity.Error, "No batch task has the moniker " + l_Schedule.Task.Moniker + ".");
                    }
                    else
                    {
                        l_RunResult += l_Task.RunCommit(l_Schedule, ref l_bFinished);
                    }
                }
                catch (Exception l_Exception)
                {
                    l_RunResult += new Result(typeof(BatchManager), 3, ResultSeverity.Error, l_Exception.Message, l_Exception);
                }
                l_Result += l_RunResult;
                l_Result += EndCommit(p_iScheduleKey, l_RunResult, l_bFinished);
            }
            return l_Result;
        }

        /// <summary>
        /// After a commit: a failure ends the run as Error, a finished run as Success; otherwise the
        /// run stays Running (or Halting, if a halt was asked for meanwhile).
        /// </summary>
        private static Result EndCommit(int p_iScheduleKey, Result p_RunResult, bool p_bFinished)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                BatchSchedule l_Schedule = new BatchSchedule { ScheduleKey = p_iScheduleKey };
                l_Result += l_Schedule.LoadByKey();
                if (l_Result.IsSuccess && (!p_RunResult.IsSuccess || p_bFinished))
                {
                    l_Schedule.LastInvocationStatus = p_RunResult.IsSuccess ? BatchTaskLastInvocationStatus.Success : BatchTaskLastInvocationStatus.Error;
                    l_Schedule.TaskStatus = BatchTaskStatus.Idle;
                    l_Result += l_Schedule.Save();
                    l_Result += new TaskLog().AddLog(p_iScheduleKey, p_RunResult.IsSuccess ? "Completed" : "Failed", p_RunResult.IsSuccess ? "Finished." : p_RunResult.ToString());
                }
            }
            return l_Result;
        }
    }
}
