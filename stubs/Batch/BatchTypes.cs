// Stand-in for the product's batch processing contracts and statuses (Welririx.Core.BatchProcessing).
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.ServerTasksScheduling;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// Whether a schedule may run.
    /// </summary>
    public enum BatchScheduleStatus
    {
        Active,
        Inactive
    }

    /// <summary>
    /// What a scheduled task is doing now. A task waiting for its start is Scheduled to the create
    /// screen and Idle to the info viewer; the two names share one value.
    /// </summary>
    public enum BatchTaskStatus
    {
        Unknown,
        NotScheduled,
        Scheduled,
        Idle = Scheduled,
        Initializing,
        Running,
        Halting,
        Canceling = Halting,
        Stopped
    }

    /// <summary>
    /// How a task's last run ended. The create screen and the info viewer name some statuses
    /// differently; each pair of names shares one value.
    /// </summary>
    public enum BatchTaskLastInvocationStatus
    {
        None,
        Success,
        Completed = Success,
        Error,
        Failed = Error,
        Halted,
        UserCanceled = Halted,
        ErrorWithWarning,
        PartialFailed = ErrorWithWarning,
        TimedOut,
        SuccessWithWarning,
        SuccessWithQAError
    }

    /// <summary>
    /// A task the batch manager runs: each call processes the next commit's worth of work.
    /// </summary>
    public interface IBatchTask
    {
        /// <summary>Processes the next commit; p_bFinished says whether all work is done.</summary>
        Result RunCommit(BatchSchedule p_Schedule, ref bool p_bFinished);
    }

    /// <summary>
    /// Log rows of a batch process.
    /// </summary>
    public interface IBatchProcessingLogCollection : IEnumerable
    {
        int Count { get; }

        int GetTotalCount();
    }

    /// <summary>
    /// Log rows of a batch process, held as the rows read from the store.
    /// </summary>
    public class BatchProcessingLogCollection : IBatchProcessingLogCollection
    {
        private readonly List<DataRow> m_Rows;

        public BatchProcessingLogCollection(IEnumerable<DataRow> p_Rows)
        {
            m_Rows = new List<DataRow>(p_Rows);
        }

        public int Count
        {
            get { return m_Rows.Count; }
        }

        /// <summary>The number of rows in all pages; the stand-in has one page.</summary>
        public int GetTotalCount()
        {
            return m_Rows.Count;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Rows.GetEnumerator();
        }
    }
}
