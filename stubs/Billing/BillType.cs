// Stand-in for the Billing module's bill type components (Welririx.Billing), another module of the product.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    /// <summary>
    /// A bill type; key 1 means none.
    /// </summary>
    public interface IBillType
    {
        int BillTypeKey { get; set; }
        string BillType { get; set; }
        string Status { get; set; }

        Result LoadByKey();
        Result Clear();
    }

    /// <summary>
    /// The members of a bill type. They sit in a base class because C# does not let the class
    /// BillType declare a member named BillType, and member paths such as
    /// "DelinquencyRun.BillType.BillType" need it as a public property.
    /// </summary>
    public abstract class BillTypeMembers
    {
        public int BillTypeKey { get; set; }
        public string BillType { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// A bill type kept in the store's BillType table (BillTypeKey, BillType, Status).
    /// </summary>
    public class BillType : BillTypeMembers, IBillType
    {
        public BillType()
        {
            Clear();
        }

        /// <summary>
        /// Loads the bill type of BillTypeKey; no such row gives Result.NoDataFound.
        /// </summary>
        public Result LoadByKey()
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataRow l_Row = DataStore.FindRow("BillType", "BillTypeKey", BillTypeKey);
                if (l_Row == null)
                {
                    l_Result += Result.NoDataFound;
                }
                else
                {
                    Read(this, l_Row);
                }
            }
            return l_Result;
        }

        public Result Clear()
        {
            BillTypeKey = 1;
            BillType = NullDefault.StringDefault;
            Status = NullDefault.StringDefault;
            return Result.Success;
        }

        internal static void Read(IBillType p_BillType, DataRow p_Row)
        {
            p_BillType.BillTypeKey = Converter.CastToInt(p_Row["BillTypeKey"]);
            p_BillType.BillType = Converter.CastToString(p_Row["BillType"]);
            p_BillType.Status = Converter.CastToString(p_Row["Status"]);
        }
    }

    /// <summary>
    /// Bill types found by the start of their name.
    /// </summary>
    public interface IBillTypeCollection
    {
        int Count { get; }
        object this[int p_iIndex] { get; }

        Result LoadBillTypes(string p_sBillType, string p_sStatus);
    }

    /// <summary>
    /// Bill types of the store's BillType table.
    /// </summary>
    public class BillTypeCollection : IBillTypeCollection
    {
        private readonly List<IBillType> m_Items = new List<IBillType>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        /// <summary>The IBillType at the index.</summary>
        public object this[int p_iIndex]
        {
            get { return m_Items[p_iIndex]; }
        }

        /// <summary>
        /// Loads the bill types of the status whose name starts with the text (case-insensitive),
        /// ordered by name; none gives Result.NoDataFound.
        /// </summary>
        public Result LoadBillTypes(string p_sBillType, string p_sStatus)
        {
            Result l_Result = Result.Success;
            string l_sStart = (p_sBillType ?? NullDefault.StringDefault).Trim();
            m_Items.Clear();
            lock (DataStore.SyncRoot)
            {
                foreach (DataRow l_Row in DataStore.Table("BillType").Rows.Cast<DataRow>()
                    .Where(r => string.Equals(Converter.CastToString(r["Status"]).Trim(), (p_sStatus ?? NullDefault.StringDefault).Trim(), StringComparison.OrdinalIgnoreCase)
                        && Converter.CastToString(r["BillType"]).StartsWith(l_sStart, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(r => Converter.CastToString(r["BillType"]), StringComparer.OrdinalIgnoreCase))
                {
                    IBillType l_BillType = new BillType();
                    BillType.Read(l_BillType, l_Row);
                    m_Items.Add(l_BillType);
                }
            }
            if (m_Items.Count == 0)
            {
                l_Result += Result.NoDataFound;
            }
            return l_Result;
        }
    }
}
