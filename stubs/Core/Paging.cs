// Stand-in for the product framework's paged data access (Welririx.Core.Data, Welririx.Core.Data.Paging).
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Welririx.Core.Data
{
    /// <summary>
    /// Direction of a sort.
    /// </summary>
    public enum OrderByDirection
    {
        Ascending,
        Descending
    }
}

namespace Welririx.Core.Data.Paging
{
    /// <summary>
    /// A column a grid is sorted on.
    /// </summary>
    public class SortField
    {
        public string Field { get; set; }
        public OrderByDirection Direction { get; set; }
    }

    /// <summary>
    /// Arguments of FreeFormPager.BeforePage.
    /// </summary>
    public class PagerEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Pages of a query's rows, sorted by the ORDER BY text its BeforePage handlers set.
    /// </summary>
    public class FreeFormPager
    {
        private readonly DataTable m_Data;

        public FreeFormPager(DataTable p_Data)
        {
            m_Data = p_Data;
        }

        public event EventHandler<PagerEventArgs> BeforePage;

        public SortField[] CurrentSort { get; set; }

        /// <summary>Sort text such as " ORDER BY Message ASC".</summary>
        public string OrderBy { get; set; }

        /// <summary>
        /// Raises BeforePage, then gives a copy of the rows sorted as OrderBy says; an empty
        /// OrderBy or an unknown column leaves the rows in their order.
        /// </summary>
        public DataTable GetPage()
        {
            EventHandler<PagerEventArgs> l_Handler = BeforePage;
            if (l_Handler != null)
            {
                l_Handler(this, new PagerEventArgs());
            }
            DataView l_View = new DataView(m_Data);
            Match l_Match = Regex.Match(OrderBy ?? NullDefault.StringDefault, @"ORDER\s+BY\s+(\w+)(\s+(ASC|DESC))?", RegexOptions.IgnoreCase);
            if (l_Match.Success && m_Data.Columns.Contains(l_Match.Groups[1].Value))
            {
                bool l_bDescending = l_Match.Groups[3].Value.Equals("DESC", StringComparison.OrdinalIgnoreCase);
                l_View.Sort = l_Match.Groups[1].Value + (l_bDescending ? " DESC" : " ASC");
            }
            return l_View.ToTable();
        }
    }
}
