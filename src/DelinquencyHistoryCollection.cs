/*
 * Reads the DelinquencyHistory rows written by one delinquency run into DelinquencyHistory objects
 * and lets callers enumerate them. The table is read under DataStore.SyncRoot so that it cannot
 * change while being read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    /// <summary>
    /// What a delinquency run did to one account: Action is "Entered", "Advanced" or "Resolved",
    /// Stage the account's stage afterwards.
    /// </summary>
    public class DelinquencyHistory
    {
        public int DelinquencyHistoryKey { get; set; }
        public int DelinquencyRunKey { get; set; }
        public int AccountKey { get; set; }
        public int BillKey { get; set; }
        public string Action { get; set; }
        public int Stage { get; set; }
        public DateTime HistoryDate { get; set; }
    }

    /// <summary>
    /// The histories of a delinquency run, from the store's DelinquencyHistory table.
    /// </summary>
    public class DelinquencyHistoryCollection : IDelinquencyHistoryCollection
    {
        /// <summary>
        /// Holds only the rows from the last load. LoadByDelinquencyRun empties it first, so a
        /// reload replaces the items rather than adding to them.
        /// </summary>
        private readonly List<DelinquencyHistory> m_Items = new List<DelinquencyHistory>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public Result LoadByDelinquencyRun(int p_iDelinquencyRunKey)
        {
            Result l_Result = Result.Success;
            m_Items.Clear();
            lock (DataStore.SyncRoot)
            {
                // Keeps the rows of the given run and sorts them by DelinquencyHistoryKey, so
                // enumeration follows the history keys: rows with keys 7, 3 and 5 come back as 3,
                // 5, 7.
                foreach (DataRow l_Row in DataStore.Table("DelinquencyHistory").Rows.Cast<DataRow>()
                    .Where(r => Converter.CastToInt(r["DelinquencyRunKey"]) == p_iDelinquencyRunKey)
                    .OrderBy(r => Converter.CastToInt(r["DelinquencyHistoryKey"])))
                {
                    // A HistoryDate that is not a DateTime, such as DBNull, becomes
                    // NullDefault.DateTimeDefault instead of failing the cast.
                    m_Items.Add(new DelinquencyHistory
                    {
                        DelinquencyHistoryKey = Converter.CastToInt(l_Row["DelinquencyHistoryKey"]),
                        DelinquencyRunKey = p_iDelinquencyRunKey,
                        AccountKey = Converter.CastToInt(l_Row["AccountKey"]),
                        BillKey = Converter.CastToInt(l_Row["BillKey"]),
                        Action = Converter.CastToString(l_Row["Action"]),
                        Stage = Converter.CastToInt(l_Row["Stage"]),
                        HistoryDate = l_Row["HistoryDate"] is DateTime ? (DateTime)l_Row["HistoryDate"] : NullDefault.DateTimeDefault
                    });
                }
            }
            // A run with no histories returns Success combined with NoDataFound and leaves the
            // collection empty.
            if (m_Items.Count == 0)
            {
                l_Result += Result.NoDataFound;
            }
            return l_Result;
        }

        /// <summary>
        /// Enumerates the same list, so items come out in key order as DelinquencyHistory objects
        /// typed as object.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}
