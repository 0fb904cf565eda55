// Stand-in for the product's batch log (Welririx.Core.BatchProcessing): what the batch manager did with a schedule.
using System.Data;
using System.Linq;
using Welririx.Core.Data;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// Writes rows of the batch log.
    /// </summary>
    public interface ITaskLog
    {
        Result AddLog(int p_iScheduleKey, string p_sStatus, string p_sNote);
    }

    /// <summary>
    /// The batch log in the store's TaskLog table (TaskLogKey, ScheduleKey, LogDateTime, Status, Note).
    /// </summary>
    public class TaskLog : ITaskLog
    {
        private const string m_TABLE = "TaskLog";

        /// <summary>
        /// Adds a row for the schedule, dated now.
        /// </summary>
        public Result AddLog(int p_iScheduleKey, string p_sStatus, string p_sNote)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataTable l_Table = DataStore.Table(m_TABLE);
                DataRow l_Row = l_Table.NewRow();
                l_Row["TaskLogKey"] = DataStore.NextKey(m_TABLE, "TaskLogKey");
                l_Row["ScheduleKey"] = p_iScheduleKey;
                l_Row["LogDateTime"] = ServerApplication.GetDateNow();
                l_Row["Status"] = p_sStatus ?? NullDefault.StringDefault;
                l_Row["Note"] = p_sNote ?? NullDefault.StringDefault;
                l_Table.Rows.Add(l_Row);
            }
            return l_Result;
        }

        /// <summary>
        /// A copy of the schedule's log rows, oldest first.
        /// </summary>
        public static DataTable Load(int p_iScheduleKey)
        {
            lock (DataStore.SyncRoot)
            {
                DataTable l_Table = DataStore.Table(m_TABLE);
                DataTable l_Log = l_Table.Clone();
                foreach (DataRow l_Row in l_Table.Rows.Cast<DataRow>()
                    .Where(r => Converter.CastToInt(r["ScheduleKey"]) == p_iScheduleKey)
                    .OrderBy(r => Converter.CastToInt(r["TaskLogKey"])))
                {
                    l_Log.ImportRow(l_Row);
                }
                return l_Log;
            }
        }
    }
}
