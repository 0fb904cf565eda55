/*
 * Search applet for the delinquency run assessment popup, optionally narrowed to one delinquency
 * run. A caller passes a run key to InitView, which keeps it in applet state and starts the view
 * on this popup's page. On the first load, InitialLoad copies that key into the search edit box
 * and runs the search: an equality filter on the run key when one is stored, otherwise the default
 * search. CleanUpStateSettings removes the key along with the base state, so a later popup does
 * not reuse it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Util;
using Welririx.Search;
using Welririx.Search.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    public class DelinquencyRunAssessmentPopupApplet : SearchApplet
    {
        private const string m_BILLING_ProductFamily = "Billing";

        private const string m_SVDelinquencyRunKey = "DelinquencyRunKey";

        private const string m_DELINQUENCYSEARCHPage = "DelinquencyRunAssessmentPopup.ascx";

        // general edit box id strings
        private const string m_DELINQUENCYRUNKEYEditBox = "ebDelinquencyRunKey";

        /// <summary>
        /// Built from the base page path, e.g. a PagePath of "X" yields
        /// "X/DelinquencyRunAssessmentPopup.ascx"; InitView passes this URL on.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + "/" + m_DELINQUENCYSEARCHPage;
            }
        }

        /// <summary>
        /// The base state is cleared first, then the stored run key, which would otherwise filter
        /// the next search.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_SVDelinquencyRunKey);
        }

        /// <summary>
        /// Result values are combined with +=, so one failure in the base load or the search shows
        /// in the returned result.
        /// </summary>
        protected override Result InitialLoad()
        {
            // Perform the initial search
            Result result = Result.Success;
            result += base.InitialLoad();
            // The edit box and the search are only touched after the base load has succeeded.
            if (result.IsSuccess)
            {
                if (GetStateValue(m_SVDelinquencyRunKey) != null)
                {
                    // The search edit box is looked up by its ID with the "SearchEdit_" prefix,
                    // which gives "SearchEdit_ebDelinquencyRunKey".
                    EditBox ebDelinquencyRunKey =
                        FindControl("SearchEdit_" + m_DELINQUENCYRUNKEYEditBox) as EditBox;
                    ebDelinquencyRunKey.Text = Converter.CastToString(GetStateValue(m_SVDelinquencyRunKey));
                }

                // The search runs whether or not a key is stored; PerformInitialSearch picks the
                // filtered or the default search.
                result += PerformInitialSearch();
            }

            return result;
        }

        /// <summary>
        /// Initial view
        /// </summary>
        public Result InitView(int p_iDelinquencyRunKey)
        {
            Result result = Result.Success;

            // A key is only saved when it is greater than NullDefault.IntDefault; otherwise no key
            // is written here, and the search uses whatever run key is already in state, if any.
            if (p_iDelinquencyRunKey > NullDefault.IntDefault)
            {
                SaveStateValue(m_SVDelinquencyRunKey, p_iDelinquencyRunKey);
            }

            DefaultTitle = "Delinquency Run Popup";

            // Calls the base InitView overload with this popup's page URL.
            result += InitView(true, false, PageUrl);

            return result;
        }

        public Result PerformInitialSearch()
        {
            Result result = Result.Success;

            if (GetStateValue(m_SVDelinquencyRunKey) != null)
            {
                if (result.IsSuccess)
                {
                    DBOperativeCollection operatives = new DBOperativeCollection();

                    // With a stored key of 42, this adds the filter
                    // DelinquencyRun.DelinquencyRunKey = 42 in the Billing product family.
                    operatives.Add(
                        new IDOperativeByCommonID(
                            m_BILLING_ProductFamily,
                            "DelinquencyRun.DelinquencyRunKey",
                            ComparisonOperator.Equal,
                            Converter.CastToInt(GetStateValue(m_SVDelinquencyRunKey))));

                    result += PerformSearch(operatives, true);
                }
            }
            else
            {
                // Without a stored run key, the default search runs with no run filter.
                result += PerformSearch();
            }

            return result;
        }
    }
}
