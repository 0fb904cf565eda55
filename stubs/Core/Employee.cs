// Stand-in for the product's employee component (Welririx.Core.Business): the signed-in user's employee.
using System.Data;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// An employee, known by its EmployeeID.
    /// </summary>
    public interface IEmployee
    {
        string EmployeeID { get; set; }
        string Name { get; set; }

        Result LoadByKey();
        Result Clear();
    }

    /// <summary>
    /// An employee kept in the store's Employee table (EmployeeID, Name).
    /// </summary>
    public class Employee : IEmployee
    {
        private string m_sEmployeeID;
        private string m_sName;

        public Employee()
        {
            Clear();
        }

        public string EmployeeID
        {
            get { return m_sEmployeeID; }
            set { m_sEmployeeID = value; }
        }

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        /// <summary>
        /// Loads the employee of EmployeeID; an unknown id gives Result.NoDataFound and an empty name.
        /// </summary>
        public Result LoadByKey()
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataRow l_Row = DataStore.FindRow("Employee", "EmployeeID", m_sEmployeeID);
                if (l_Row == null)
                {
                    m_sName = NullDefault.StringDefault;
                    l_Result += Result.NoDataFound;
                }
                else
                {
                    m_sEmployeeID = Converter.CastToString(l_Row["EmployeeID"]);
                    m_sName = Converter.CastToString(l_Row["Name"]);
                }
            }
            return l_Result;
        }

        public Result Clear()
        {
            m_sEmployeeID = NullDefault.StringDefault;
            m_sName = NullDefault.StringDefault;
            return Result.Success;
        }
    }
}
