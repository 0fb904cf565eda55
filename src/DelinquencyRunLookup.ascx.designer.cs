namespace Welririx.Billing
{
    public partial class DelinquencyRunLookup
    {
        protected Welririx.UI.Web.Controls.EditBox ebDelinquencyRun;
        protected Welririx.UI.Web.Controls.EditBox ebDescription;
        protected Welririx.UI.Web.Controls.EditBox ebBillType;
        protected Welririx.UI.Web.Controls.EditBox ebSubgroup;
        protected Welririx.UI.Web.Controls.EditBox ebInitiatedBy;
        protected Welririx.UI.Web.Controls.EditBox ebInitiatedOn;
        protected Welririx.UI.Web.Controls.EditBox ebInitiatedTo;
        protected Welririx.UI.Web.Controls.EditBox ebNumberofAccounts;
        protected Welririx.UI.Web.Controls.EditBox ebGroup;
        protected Welririx.UI.Web.Controls.EditBox ebWaterMeterCycle;
        protected Welririx.UI.Web.Controls.SearchGridLayout sglContainer;
        protected Welririx.UI.Web.Controls.DropDownBox ddbAssessmentType;
        protected Welririx.UI.Web.Controls.GroupArea gaLookup;
        protected Welririx.UI.Web.Controls.GroupArea gaPenaltyRunResults;
        protected Welririx.UI.Web.Controls.Grid gdPenaltyRunResults;
        protected Welririx.UI.Web.Controls.EditBox ebAddressRoute;
    }
}
