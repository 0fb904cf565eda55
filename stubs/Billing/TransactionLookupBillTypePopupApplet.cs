// Stand-in for the Billing module's bill type popup: a search over the bill types, opened with
// the caller's box text as its filter; Select returns the grid's state, Close returns nothing.
using Welririx.Core;
using Welririx.Search;

namespace Welririx.Billing
{
    /// <summary>
    /// Bill type popup: lists the bill types whose name starts with the text it was opened with.
    /// </summary>
    public class TransactionLookupBillTypePopupApplet : SearchApplet
    {
        private const string m_FILTEREditBox = "SearchEdit_ebBillType";
        private string m_sBillType = NullDefault.StringDefault;

        protected override string PageUrl
        {
            get { return PagePath + "/BillTypePopup.ascx"; }
        }

        public Result InitView(string p_sBillType)
        {
            m_sBillType = p_sBillType ?? NullDefault.StringDefault;
            DefaultTitle = "Bill Types";
            return InitView(true, true, PageUrl);
        }

        protected override Result InitialLoad()
        {
            Result l_Result = SetControlValue(m_FILTEREditBox, m_sBillType);
            if (l_Result.IsSuccess)
            {
                l_Result += base.InitialLoad();
            }
            return l_Result;
        }
    }
}
