using System.Collections;
using Welririx.Core;

namespace Welririx.Billing
{
    /// <summary>
    /// The accounts a delinquency run changed, as DelinquencyHistory items.
    /// </summary>
    public interface IDelinquencyHistoryCollection : IEnumerable
    {
        int Count { get; }

        /// <summary>Loads the histories of the run; none gives Result.NoDataFound.</summary>
        Result LoadByDelinquencyRun(int p_iDelinquencyRunKey);
    }
}
