using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;


namespace Welririx.Billing
{
    /// <summary>
    /// Applet for the Delinquency Lookup Screen
    /// </summary>
    public class DelinquencyRunLookupApplet : SearchApplet
    {
        /// <summary>
        /// Result codes for methods in this applet
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Control Not Found
            /// </summary>
            public const long NOTFOUNDControl = 0;
        }

        // fields
        private const string m_ASSESSMENTSEARCHMoniker = "Welririx.Billing.DelinquencyRunAssessmentPopupApplet";
        /// <summary>
        /// Moniker of the child popup opened by OnClickAddressRoutePopup; its result is read back
        /// through the "Route.RouteId" cell.
        /// </summary>
        private const string m_ROUTESEARCHMoniker = "Welririx.Billing.PenaltyRoutePopupApplet";
        private const string sPRODUCTFAMILY = "Billing";
        private const string m_DELINQUENCYLOOKUPPage = "DelinquencyRunLookup.ascx";

        private const string m_DEFAULTNAVIGATIONBAR = "SearchDefaultNavBar";
        private const string m_ASSESSMENTRUNEditBox = "ebDelinquencyRun";
        private const string m_INITIATEDONEditBox = "ebInitiatedOn";
        private const string m_INITIATEDTOEditBox = "ebInitiatedTo";
        /// <summary>
        /// These names are matched by GetControlValueContaining and FindControl, so they must stay
        /// in step with the control IDs rendered on the page.
        /// </summary>
        private const string m_ADDRESSCYCLEEditBox = "SearchEdit_ebWaterMeterCycle";
        private const string m_ADDRESSROUTEEditBox = "SearchEdit_ebAddressRoute";

        //properties
        /// <summary>
        /// The url to the web page
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // PagePath is joined with a slash, so it must not already end in one.
                return PagePath + "/" + m_DELINQUENCYLOOKUPPage;

            }
        }

        /// <summary>
        /// Inits the view
        /// </summary>
        /// <returns>Result</returns>
        public override Result InitView()
        {
            Result result = Result.Success;
            // The false flag and PageUrl are passed through to the base view setup unchanged.
            result += base.InitView(false, PageUrl);
            return result;

        }


        /// <summary>
        /// Build the intial search screen
        /// Handle the Navigation Bar buttons
        /// Accordingly display the Water Meter Address Route Edit Box
        /// </summary>
        /// <returns>Result</returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result += base.InitialLoad();

            if (result.IsSuccess)
            {
                // Each step runs only while the result is still successful, so a missing
                // navigation bar also skips the license check and leaves the route boxes visible.
                result += SetNavBarButtonsOnLoad();
            }

            if (result.IsSuccess)
            {
                // Runs on first load only, so the route and cycle boxes stay hidden across
                // postbacks by view state, not by repeating this check.
                result += CheckWaterMeterLicense();
            }

            return result;
        }

        /// <summary>
        /// Peform the Search
        /// Handle the Self Defined Edit Boxes cuh as Initiated On, Initiated To, Water Meter Address Route
        /// </summary>
        /// <returns>Result</returns>
        public override Result PerformSearch()
        {
            Result result = Result.Success;

            DBOperativeCollection dbOps = new DBOperativeCollection();

            // Tracks whether any extra condition was added; when none was, the plain base search
            // runs instead of one with an empty operative list.
            bool bOpCreated = NullDefault.BoolDefault;

            object routeIdObj = GetControlValueContaining(m_ADDRESSROUTEEditBox);

            if (routeIdObj != null)
            {
                string routeIdStr = Converter.CastToString(routeIdObj);
                // A route value equal to the default string adds no filter; any other value is
                // matched with Like against the run's route id.
                if (routeIdStr != NullDefault.StringDefault)
                {
                    dbOps.Add(new IDOperativeByCommonID(sPRODUCTFAMILY, "DelinquencyRun.WaterMeterAddressRoute.RouteId", ComparisonOperator.Like, routeIdStr));
                    bOpCreated = true;
                }
            }

            //Added Initiated on Date for search.
            object objInitiatedDate = GetControlValueContaining(m_INITIATEDONEditBox);
            if (objInitiatedDate != null)
            {
                // Convert.ToDateTime throws on text that cannot be parsed as a date, so a bad
                // value fails the search instead of being ignored.
                DateTime initiatedDate = Convert.ToDateTime(objInitiatedDate);
                if (initiatedDate != NullDefault.DateTimeDefault)
                {
                    // The from date is inclusive and the to date below is exclusive, so from 1
                    // March to 2 March returns only runs started on 1 March.
                    dbOps.Add(new IDOperativeByCommonID(sPRODUCTFAMILY, "DelinquencyRun.InitiatedDateTime", ComparisonOperator.GreaterThanOrEqual, initiatedDate));
                    bOpCreated = true;
                }
            }

            //Added Initiated To date for search.
            object objInitiatedToDate = GetControlValueContaining(m_INITIATEDTOEditBox);
            if (objInitiatedToDate != null)
            {
                DateTime initiatedToDate = Convert.ToDateTime(objInitiatedToDate);
                if (initiatedToDate != NullDefault.DateTimeDefault)
                {
                    // If the to date is not after the from date, the two conditions together match
                    // no runs.
                    dbOps.Add(new IDOperativeByCommonID(sPRODUCTFAMILY, "DelinquencyRun.InitiatedDateTime", ComparisonOperator.LessThan, initiatedToDate));
                    bOpCreated = true;
                }
            }


            if (bOpCreated)
            {
                // All three conditions are added together, so they combine as AND with the filters
                // the base search already takes from the page.
                result += base.PerformSearchAddingWhereOps(dbOps);
            }
            else
            {
                result += base.PerformSearch();
            }

            return result;
        }

        /// <summary>
        /// Return to the Delinquency Run Lookup Screen
        /// </summary>
        /// <param name="obj">Array of objects</param>
        /// <returns>Result</returns>
        public Result ReturnToDelinquencyRunLookup(params object[] obj)
        {
            Result result = Result.Success;
            // Runs the search again with the current values, so the grid is refreshed when this
            // screen is returned to.
            result = PerformSearch();

            return result;
        }

        /// <summary>
        /// User clicks on the lookup button for the assessment run
        /// </summary>
        /// <returns>Result</returns>
        public Result OnClickAssessmentRunPopup()
        {
            Result result = Result.Success;

            object objAssessment = GetControlValueContaining(m_ASSESSMENTRUNEditBox);
            if (objAssessment != null)
            {
                // The edit box value is cast to int and passed as the popup's only argument.
                result += base.CallChildApplet(m_ASSESSMENTSEARCHMoniker, new EventDelegate(OnCloseAssessmentRunPopup), new object[] { Converter.CastToInt(objAssessment) });
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Unable to find control in OnClickAssessmentRunPopup().");
            }

            return result;
        }

        /// <summary>
        ///Called after a successful close of the Assessment Select popup (ApplicationSearchPopup applet)
        /// </summary>
        /// <param name="p_objAssessmentRun">returned from child applet call</param>
        /// <returns>Result</returns>
        public Result OnCloseAssessmentRunPopup(params object[] p_objAssessmentRun)
        {
            Result result = Result.Success;

            // An empty or null return, such as a closed popup, leaves the edit box unchanged and
            // returns success.
            if (p_objAssessmentRun != null && p_objAssessmentRun.Length > NullDefault.IntDefault)
            {
                GridState gridState = p_objAssessmentRun[0] as GridState;
                if (gridState != null)
                {
                    if (gridState.SelectedRows.Count > NullDefault.IntDefault)
                    {
                        // Only the selected key is copied back; a GridState with no selected rows
                        // changes nothing and reports no error.
                        result += SetControlValueContaining(m_ASSESSMENTRUNEditBox, gridState.SelectedKey);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Unable to find GridState in OnCloseAssessmentRunPopup().");
                }
            }
            return result;
        }

        /// <summary>
        /// User clicks on the lookup button for the address roiute
        /// </summary>
        /// <returns>Result</returns>
        public Result OnClickAddressRoutePopup()
        {
            Result result = Result.Success;

            object objAddressRoute = GetControlValueContaining(m_ADDRESSROUTEEditBox);
            if (objAddressRoute != null)
            {
                string routeId = Converter.CastToString(objAddressRoute);

                // The second argument is the default string, so the popup receives only the typed
                // route text.
                result += base.CallChildApplet(m_ROUTESEARCHMoniker, new EventDelegate(OnCloseAddressRoutePopup), new object[] { routeId, NullDefault.StringDefault });
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Unable to find control in OnClickRoutePopup().");
            }
            return result;
        }

        /// <summary>
        /// Called after a successful close of the Route Select popup (ApplicationSearchPopup applet)
        /// </summary>
        /// <param name="p_objAddressRoute">returned from child applet call</param>
        /// <returns>Result</returns>
        public Result OnCloseAddressRoutePopup(params object[] p_objAddressRoute)
        {
            Result result = Result.Success;

            if (p_objAddressRoute != null && p_objAddressRoute.Length > 0)
            {
                GridState gridState = p_objAddressRoute[0] as GridState;

                // Unlike the assessment popup, a missing GridState here is skipped with no error.
                if (gridState != null && gridState.SelectedRows.Count > 0)
                {
                    // The first selected row's "Route.RouteId" cell is written back, and the route
                    // filter in PerformSearch then matches it with Like.
                    result += SetControlValueContaining(m_ADDRESSROUTEEditBox, gridState.SelectedRows[0].Cells["Route.RouteId"].Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Setting the navigation bars
        /// </summary>
        /// <returns>Result</returns>
        private Result SetNavBarButtonsOnLoad()
        {
            Result result = Result.Success;
            NavigationBar navBar = FindControl(m_DEFAULTNAVIGATIONBAR) as NavigationBar;

            //Set to see if the search button was successfully hooked up.
            if (navBar != null)
            {
                // Set the navigation bar buttons
                foreach (Welririx.UI.Web.Controls.Button childButton in navBar.Controls)
                {
                    // Matching uses the ID ending, because the rendered IDs carry a container
                    // prefix; Select and Print are hidden on this screen.
                    if (childButton.ID.EndsWith("SearchSelectButton") || childButton.ID.EndsWith("SearchPrintButton"))
                    {
                        childButton.Visible = false;
                    }
                    if (childButton.ID.EndsWith("SearchSearchButton"))
                    {
                        // Only the Search button validates page controls, so invalid date entries
                        // stop the search before PerformSearch runs.
                        childButton.ValidatesPageControls = true;
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Navigation Bar not found in SetNavBarButtonsOnLoad().");
            }

            return result;
        }

        /// <summary>
        /// Shows or hides the Address Route Edit Boxes according to if the Water Meter module has been licensed or not.
        /// </summary>
        /// <returns>Result</returns>
        private Result CheckWaterMeterLicense()
        {
            Result result = Result.Success;
            // Both the cycle and route boxes are hidden when the license is missing; a box that is
            // not found is skipped without an error.
            if (!this.CurrentUser.HasPurchasedServerLicense("Water Meter Management"))
            {
                EditBox addressCycleEditBox = FindControl(m_ADDRESSCYCLEEditBox) as EditBox;
                if (addressCycleEditBox != null)
                {
                    addressCycleEditBox.Visible = false;
                }

                EditBox addressRouteEditBox = FindControl(m_ADDRESSROUTEEditBox) as EditBox;
                if (addressRouteEditBox != null)
                {
                    addressRouteEditBox.Visible = false;
                }
            }

            return result;
        }
    }
}
