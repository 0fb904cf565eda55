// Stand-in for the signed-in user (Welririx.Security.ContextServices) and the product's licence
// server (Welririx.Core.AccessControl), which always refuses.
using System.Configuration;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// Stand-in for the licence server: it refuses every licence.
    /// </summary>
    public static class ServerLicense
    {
        public static bool IsPurchased(string p_sProduct)
        {
            return false;
        }
    }
}

namespace Welririx.Security.ContextServices
{
    /// <summary>
    /// The signed-in user: the employee named by the SignedInEmployee setting.
    /// </summary>
    public class UserContext
    {
        public static UserContext Current
        {
            get { return new UserContext(); }
        }

        public IEmployee Employee
        {
            get
            {
                Employee l_Employee = new Employee();
                l_Employee.EmployeeID = ConfigurationManager.AppSettings["SignedInEmployee"] ?? NullDefault.StringDefault;
                l_Employee.LoadByKey();
                return l_Employee;
            }
        }

        public bool HasPurchasedServerLicense(string p_sProduct)
        {
            return ServerLicense.IsPurchased(p_sProduct);
        }
    }
}
