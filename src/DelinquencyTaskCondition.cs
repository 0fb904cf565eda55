using System;

namespace Welririx.Billing
{
    /// <summary>
    /// The condition of a scheduled delinquency run task, as the task manager stores it (XML).
    /// A blank code filter is stored as "****"; bill type and route key 1 mean none.
    /// </summary>
    [Serializable]
    public class DelinquencyTaskCondition
    {
        /// <summary>Accounts processed per commit.</summary>
        public int CommitInterval { get; set; }

        public string Status { get; set; }

        /// <summary>EmployeeID of the employee who set the task up.</summary>
        public string RunBy { get; set; }

        public double AccountsProcessed { get; set; }

        public int DelinquencyRunKey { get; set; }

        /// <summary>A DelinquencyProcessType name.</summary>
        public string Process { get; set; }

        /// <summary>Bill type key.</summary>
        public int BillType { get; set; }

        public string AccountClass { get; set; }

        public string AccountArea { get; set; }

        public string Group { get; set; }

        public string Subgroup { get; set; }

        public string BillingCycle { get; set; }

        public string MeterReadingCycle { get; set; }

        /// <summary>Route key.</summary>
        public int MeterReadingRoute { get; set; }

        public bool AutoDecrementAccounts { get; set; }
    }
}
