// Stand-in for the Billing module's common process log (Welririx.Billing.BillingCommon), another module of the product.
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Billing.BillingCommon
{
    /// <summary>
    /// The billing processes whose exceptions the log keeps.
    /// </summary>
    public enum UserExceptionProcessType
    {
        Delinquency = 1
    }

    /// <summary>
    /// System exceptions of billing processes, in the store's SystemException table
    /// (SystemExceptionKey, ProcessKey, ProcessType, AccountKey, ExceptionDate, Message).
    /// </summary>
    public static class ProcessLog
    {
        private const string m_TABLE = "SystemException";

        /// <summary>A pager over the process's system exceptions.</summary>
        public static FreeFormPager GetSystemExceptions(int p_iProcessKey, UserExceptionProcessType p_Type)
        {
            return new FreeFormPager(Select(p_iProcessKey, p_Type));
        }

        /// <summary>The process's system exceptions as rows.</summary>
        public static IBatchProcessingLogCollection LoadSystemExceptions(int p_iProcessKey, UserExceptionProcessType p_Type)
        {
            return new BatchProcessingLogCollection(Select(p_iProcessKey, p_Type).Rows.Cast<DataRow>());
        }

        /// <summary>
        /// Records that the process could not handle the account, dated now.
        /// </summary>
        public static Result AddSystemException(int p_iProcessKey, UserExceptionProcessType p_Type, int p_iAccountKey, string p_sMessage)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataTable l_Table = DataStore.Table(m_TABLE);
                DataRow l_Row = l_Table.NewRow();
                l_Row["SystemExceptionKey"] = DataStore.NextKey(m_TABLE, "SystemExceptionKey");
                l_Row["ProcessKey"] = p_iProcessKey;
                l_Row["ProcessType"] = (int)p_Type;
                l_Row["AccountKey"] = p_iAccountKey;
                l_Row["ExceptionDate"] = ServerApplication.GetDateNow();
                l_Row["Message"] = p_sMessage ?? NullDefault.StringDefault;
                l_Table.Rows.Add(l_Row);
            }
            return l_Result;
        }

        private static DataTable Select(int p_iProcessKey, UserExceptionProcessType p_Type)
        {
            lock (DataStore.SyncRoot)
            {
                DataTable l_Table = DataStore.Table(m_TABLE);
                DataTable l_Rows = l_Table.Clone();
                foreach (DataRow l_Row in l_Table.Rows.Cast<DataRow>()
                    .Where(r => Converter.CastToInt(r["ProcessKey"]) == p_iProcessKey && Converter.CastToInt(r["ProcessType"]) == (int)p_Type)
                    .OrderBy(r => Converter.CastToInt(r["SystemExceptionKey"])))
                {
                    l_Rows.ImportRow(l_Row);
                }
                return l_Rows;
            }
        }
    }
}
