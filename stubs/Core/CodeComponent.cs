// Stand-in for the product's code table components (Welririx.Core.Data): rows known by a Code.
using System.Data;

namespace Welririx.Core.Data
{
    /// <summary>
    /// A component known by its Code, with a Description.
    /// </summary>
    public interface ICodeComponent
    {
        string Code { get; set; }
        string Description { get; set; }

        Result LoadByKey();
        Result Clear();
    }

    /// <summary>
    /// A code component kept in a store table keyed by its Code column.
    /// </summary>
    public abstract class CodeComponent : ICodeComponent
    {
        private readonly string m_sTable;
        private string m_sCode;
        private string m_sDescription;

        protected CodeComponent(string p_sTable)
        {
            m_sTable = p_sTable;
            Clear();
        }

        public string Code
        {
            get { return m_sCode; }
            set { m_sCode = value; }
        }

        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        /// <summary>
        /// Loads the row of Code; no such row gives Result.NoDataFound and an empty description.
        /// </summary>
        public Result LoadByKey()
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataRow l_Row = DataStore.FindRow(m_sTable, "Code", m_sCode);
                if (l_Row == null)
                {
                    m_sDescription = NullDefault.StringDefault;
                    l_Result += Result.NoDataFound;
                }
                else
                {
                    m_sCode = Converter.CastToString(l_Row["Code"]);
                    m_sDescription = Converter.CastToString(l_Row["Description"]);
                }
            }
            return l_Result;
        }

        public Result Clear()
        {
            m_sCode = NullDefault.StringDefault;
            m_sDescription = NullDefault.StringDefault;
            return Result.Success;
        }
    }
}
