// Stand-in for the product's search framework (Welririx.Search, Welririx.Search.Data,
// Welririx.Core.Data operatives): search screens over the components of the store.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Util;

namespace Welririx.Core.Data
{
    public enum ComparisonOperator
    {
        Equal,
        Like,
        GreaterThanOrEqual,
        LessThan
    }

    /// <summary>A condition on a member path of the searched component.</summary>
    public class IDOperativeByCommonID
    {
        public IDOperativeByCommonID(string p_sProductFamily, string p_sMemberPath, ComparisonOperator p_Operator, object p_Value)
        {
            ProductFamily = p_sProductFamily;
            MemberPath = p_sMemberPath;
            Operator = p_Operator;
            Value = p_Value;
        }

        public string ProductFamily { get; private set; }
        public string MemberPath { get; private set; }
        public ComparisonOperator Operator { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>Conditions that all must hold.</summary>
    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
    }
}

namespace Welririx.Search.Data
{
    /// <summary>
    /// Finds the components of a kind (table X, key XKey, loaded by LoadByKey) that meet every
    /// condition. Paths start with the class name ("DelinquencyRun.Description"); text matches
    /// by its start (Like), or with % as a wildcard; dates match by day.
    /// </summary>
    public static class SearchEngine
    {
        public static List<object> Search(string p_sMoniker, IEnumerable<IDOperativeByCommonID> p_Conditions)
        {
            List<object> l_Found = new List<object>();
            Type l_Type = ServerApplication.FindType(p_sMoniker);
            DataTable l_Table = l_Type == null ? null : DataStore.Table(l_Type.Name);
            if (l_Table == null)
            {
                return l_Found;
            }
            List<object> l_Keys;
            lock (DataStore.SyncRoot)
            {
                l_Keys = l_Table.Rows.Cast<DataRow>().Select(r => r[l_Type.Name + "Key"]).ToList();
            }
            MethodInfo l_Load = l_Type.GetMethod("LoadByKey", Type.EmptyTypes);
            List<IDOperativeByCommonID> l_Conditions = p_Conditions.ToList();
            foreach (object l_Key in l_Keys)
            {
                object l_Component = Activator.CreateInstance(l_Type);
                MemberPath.SetValue(l_Component, l_Type.Name + "Key", l_Key);
                Result l_Result = (Result)l_Load.Invoke(l_Component, null);
                if (l_Result.IsSuccess && !l_Result.IsNoDataFound && l_Conditions.All(c => Matches(l_Component, c)))
                {
                    l_Found.Add(l_Component);
                }
            }
            return l_Found;
        }

        private static bool Matches(object p_Component, IDOperativeByCommonID p_Condition)
        {
            object l_Actual = MemberPath.GetFieldValue(p_Component, p_Condition.MemberPath);
            string l_sActual = l_Actual as string;
            if (l_Actual == null || l_sActual != null)
            {
                string l_sWanted = Converter.CastToString(p_Condition.Value).Trim();
                l_sActual = (l_sActual ?? NullDefault.StringDefault).Trim();
                if (p_Condition.Operator == ComparisonOperator.Like)
                {
                    string l_sPattern = "^" + System.Text.RegularExpressions.Regex.Escape(l_sWanted).Replace("%", ".*");
                    return System.Text.RegularExpressions.Regex.IsMatch(l_sActual, l_sPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                int l_iOrder = string.Compare(l_sActual, l_sWanted, StringComparison.OrdinalIgnoreCase);
                return Compare(l_iOrder, p_Condition.Operator);
            }
            object l_Wanted;
            if (!MemberPath.TryConvert(p_Condition.Value, l_Actual.GetType(), out l_Wanted))
            {
                return false;
            }
            if (l_Actual is DateTime && p_Condition.Operator != ComparisonOperator.GreaterThanOrEqual && p_Condition.Operator != ComparisonOperator.LessThan)
            {
                return ((DateTime)l_Actual).Date == ((DateTime)l_Wanted).Date;
            }
            return Compare(((IComparable)l_Actual).CompareTo(l_Wanted), p_Condition.Operator);
        }

        private static bool Compare(int p_iOrder, ComparisonOperator p_Operator)
        {
            switch (p_Operator)
            {
                case ComparisonOperator.GreaterThanOrEqual:
                    return p_iOrder >= 0;
                case ComparisonOperator.LessThan:
                    return p_iOrder < 0;
                default:
                    return p_iOrder == 0;
            }
        }
    }
}

namespace Welririx.Search
{
    /// <summary>
    /// A search screen: its view holds a SearchGridLayout; Search fills the results grid with the
    /// components that meet the page's filters and any added conditions; Select returns the
    /// grid's state to the caller.
    /// </summary>
    public abstract class SearchApplet : VisualApplet
    {
        private bool m_bSearchOnLoad;

        /// <summary>The heading of the search screen.</summary>
        public string DefaultTitle { get; set; }

        internal override string Heading
        {
            get { return DefaultTitle; }
        }

        public Result InitView(bool p_bIsPopup, string p_sPageUrl)
        {
            return InitView(p_bIsPopup, false, p_sPageUrl);
        }

        public Result InitView(bool p_bIsPopup, bool p_bSearchOnLoad, string p_sPageUrl)
        {
            m_bSearchOnLoad = p_bSearchOnLoad;
            return SetViewPage(p_sPageUrl);
        }

        protected override Result InitialLoad()
        {
            Result l_Result = base.InitialLoad();
            if (l_Result.IsSuccess && m_bSearchOnLoad)
            {
                l_Result += PerformSearch();
            }
            return l_Result;
        }

        private SearchGridLayout Layout
        {
            get { return Page == null ? null : Welririx.UI.Web.Controls.Page.AllControls(Page).OfType<SearchGridLayout>().FirstOrDefault(); }
        }

        /// <summary>Searches by the page's filters.</summary>
        public virtual Result PerformSearch()
        {
            return PerformSearch(null, false);
        }

        /// <summary>Searches by the page's filters and the added conditions.</summary>
        public Result PerformSearchAddingWhereOps(DBOperativeCollection p_Operatives)
        {
            return PerformSearch(p_Operatives, false);
        }

        /// <summary>
        /// Searches by the conditions, and by the page's filters unless p_bOperativesOnly.
        /// </summary>
        public Result PerformSearch(DBOperativeCollection p_Operatives, bool p_bOperativesOnly)
        {
            SearchGridLayout l_Layout = Layout;
            if (l_Layout == null || l_Layout.ResultGrid == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Search layout or its grid not found in PerformSearch().");
            }
            List<IDOperativeByCommonID> l_Conditions = new List<IDOperativeByCommonID>(p_Operatives ?? new DBOperativeCollection());
            if (!p_bOperativesOnly)
            {
                foreach (KeyValuePair<string, object> l_Filter in l_Layout.Filters)
                {
                    object l_Value = l_Filter.Value;
                    if (Converter.CastToString(l_Value).Trim().Length > 0 && !NullDefault.DateTimeDefault.Equals(l_Value))
                    {
                        l_Conditions.Add(new IDOperativeByCommonID(null, l_Filter.Key, l_Value is string ? ComparisonOperator.Like : ComparisonOperator.Equal, l_Value));
                    }
                }
            }
            return l_Layout.ResultGrid.AddData(SearchEngine.Search(l_Layout.SearchObject, l_Conditions));
        }

        /// <summary>Select: returns the results grid's state to the caller.</summary>
        public Result SelectAndReturn()
        {
            SearchGridLayout l_Layout = Layout;
            return ReturnToParent(l_Layout == null || l_Layout.ResultGrid == null ? new GridState() : l_Layout.ResultGrid.State);
        }
    }
}
