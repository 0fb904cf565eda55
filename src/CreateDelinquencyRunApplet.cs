/*
 * Drives the web page that creates a delinquency run and then follows it until it finishes. One
 * IDelinquencyRun component is created in SetDefaultValues and stored in CompList under the
 * "DelinquencyRun" key, and nearly every method looks it up there, reads it and changes it. The
 * Generate path validates the page, the address route and the bill type in that order, then saves
 * a batch schedule and, when run now is chosen, queues it. The page moves between a create view, a
 * progress user control refreshed on demand and a summary view. The CurrentPage state value
 * records which view is showing so that InitialLoad can rebuild it. Results are combined with +=
 * and most steps run only while the combined result IsSuccess.
 */
namespace Welririx.Billing
{
    using Welririx.Core;
    using Welririx.Core.BatchProcessing;
    using Welririx.Core.Business;
    using Welririx.Core.Extensions;
    using Welririx.MeterManagement.Water;
    using Welririx.Resources;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;
    using System;
    using System.Collections;

    /// <summary>
    /// Plugs into the VisualApplet lifecycle by overriding PageUrl, SetDefaultValues,
    /// CleanUpStateSettings, InitView and both InitialLoad overloads. The public Result-returning
    /// On... methods are the handlers for page events.
    /// </summary>
    public class CreateDelinquencyRunApplet : VisualApplet
    {
        #region Constants
        /// <summary>
        /// CompList key for the one delinquency run component. SetDefaultValues stores it, and the
        /// other methods retrieve it with GetByID and cast it to IDelinquencyRun.
        /// </summary>
        private const string m_DELINQUENCYRUN = "DelinquencyRun";
        /// <summary>
        /// Moniker passed to NewComponent to build the delinquency run component for the current
        /// user.
        /// </summary>
        private const string m_DELINQUENCY_Moniker = "Welririx.Billing.DelinquencyRun";
        private const string m_ROUTE_Moniker = "Welririx.MeterManagement.Water.Route";
        private const string m_TASKLOG_Moniker = "Welririx.Core.BatchProcessing.TaskLog";
        private const string m_BILLTYPEPOPUPAPPLET_Moniker = "Welririx.Billing.TransactionLookupBillTypePopupApplet";
        private const string m_BILLTYPECOLLECTION_Moniker = "Welririx.Billing.BillTypeCollection";
        private const string m_INFOVIEWERAPPLET_Moniker = "Welririx.Billing.DelinquencyRunInfoviewerApplet";
        private const string m_ROUTEPOPUPAPPLET_Moniker = "Welririx.Billing.BillRunRoutePopupApplet";
        /// <summary>
        /// Section name passed to GetBillingBatchManagerConfigInfo. CreateDelinquencyRun reads the
        /// CommitNumber, ServerKey and TaskName entries from the table it fills.
        /// </summary>
        private const string m_TASKNAME_XMLNode = "CreateDelinquencyRunInputs";
        /// <summary>
        /// Written into Schedule.Task.Moniker when the schedule is built. Its text is the same as
        /// m_DELINQUENCY_Moniker.
        /// </summary>
        private const string m_RUNMoniker = "Welririx.Billing.DelinquencyRun";
        /// <summary>
        /// The page paths below are appended to PagePath when a view is set. The same strings are
        /// also stored as the CurrentPage state value and compared again in InitialLoad.
        /// </summary>
        private const string m_DELINQUENCYRUN_Page = "/CreateDelinquencyRunPage.aspx";
        private const string m_DELINQUENCYRUNPROGRESS_UC = "/DelinquencyRunProgress.ascx";
        private const string m_DELINQUENCYSCHEDULE_UC = "/DelinquencySchedule.ascx";
        private const string m_SUMMARY_Page = "/DelinquencyRunSummary.aspx";


        /// <summary>
        /// State keys that carry values across requests. CalculateCompletedValues writes the
        /// completion and elapsed text, SetDelinquencyRunCompletionTime reads them for the summary
        /// labels, and CleanUpStateSettings clears all three.
        /// </summary>
        private const string m_COMPLETIONTIME_State = "CompletionTime";
        private const string m_ELAPSEDTIME_State = "ElapsedTime";
        private const string m_CURRENTPAGE_State = "CurrentPage";

        //Control IDs
        private const string m_STARTDATETIME_ControlId = "ebDelinquencyRunStartDateTime";
        /// <summary>
        /// Container ids for the progress and schedule user controls. SwapView loads the user
        /// control into them, and InitialLoad(string) matches the progress id by substring.
        /// </summary>
        private const string m_UCCPROGRESS_ControlId = "uccDelinquencyRunProgress";
        private const string m_UCCSCHEDULE_ControlId = "uccDelinquencyRunSchedule";
        /// <summary>
        /// Ids of the run parameter inputs. SetParameterControlsEnabled toggles them together, and
        /// the progress view disables all of them.
        /// </summary>
        private const string m_ACCOUNTCLASS_ControlId = "ebAccountClass";
        private const string m_ACCOUNTAREA_ControlId = "ebAccountArea";
        private const string m_PROCESSTYPE_ControlId = "ddbProcess";
        private const string m_BILLTYPE_ControlId = "ebBillType";
        private const string m_GROUP_ControlId = "ebGroup";
        private const string m_SUBGROUP_ControlId = "ebSubgroup";
        private const string m_ADDRESSCYCLE_ControlId = "ebAddressCycle";
        private const string m_ADDRESSROUTE_ControlId = "ebAddressRoute";
        private const string m_BILLINGCYCLE_ControlId = "ebBillingCycle";
        private const string m_CBACCOUNTS_ControlId = "cbAccounts";


        /// <summary>
        /// Labels on the progress user control. They are written through SetControlValueContaining,
        /// which locates the control by a partial id.
        /// </summary>
        private const string m_ACCOUNTSPERMINUTE_ControlId = "lblAPM";
        private const string m_ACCOUNTSPROCESSED_ControlId = "lblProcessedAccountsNo";
        private const string m_TOTALACCOUNTS_ControlId = "lblTotalAccount";
        private const string m_PERCENTPROGRESS_ControlId = "lblPercentageProgress";

        //Progress and summary controls
        private const string m_PERCENT_ControlId = "lblPercent";
        /// <summary>
        /// Summary labels filled from state, then the two navigation buttons and the processing
        /// method radio list. A radio value of 0 selects run now, and any other integer selects a
        /// timed start.
        /// </summary>
        private const string m_COMPLETEDTIME_ControlId = "lblCompletedTime";
        private const string m_ELAPSEDTIME_ControlId = "lblElapsedTime";
        private const string m_GENERATE_ControlId = "btnGenerate";
        private const string m_CANCEL_ControlId = "btnCancel";
        private const string _PROCESSMETHOD_ControlID = "rbProcessingMethod";
        private enum DelinquencyRunSchedule
        {
            Schedule = 1,
            Timeout = 2
        }

        /// <summary>
        /// Numeric codes attached to the error Results this applet creates, so callers can tell a
        /// null component, a missing control and a generic failure apart.
        /// </summary>
        private struct AppletResultCodes
        {
            public const long NULLComponent = 0;
            public const long NOTFOUNDControl = 1;
            public const long FAILGeneric = 2;
            public const long EXCEPTIONSystem = 3;
            public const long EXPIREDDateTime = 4;
            public const long EXCEPTIONDelinquencyRun = 5;
            public const long NOTFOUNDData = 6;
        }
        #endregion

        /// <summary>
        /// Create page URL, built from the applet's PagePath and the create page name.
        /// </summary>
        protected override System.String PageUrl
        {
            get
            {
                return PagePath + m_DELINQUENCYRUN_Page;
            }
        }

        /// <summary>
        /// Runs the base defaults first. It builds a fresh delinquency run component only when the
        /// base succeeded. If the base fails, nothing is added to CompList, and later lookups by
        /// m_DELINQUENCYRUN find no component.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result l_objResult = Result.Success;
            l_objResult += base.SetDefaultValues();

            if (l_objResult.IsSuccess)
            {
                // The as cast yields null when NewComponent returns something that is not an
                // IDelinquencyRun. That case is reported as NULLComponent instead of throwing.
                IDelinquencyRun l_objDelinquencyRun = NewComponent(m_DELINQUENCY_Moniker, CurrentUser) as IDelinquencyRun;
                if (l_objDelinquencyRun != null)
                {
                    CompList.Add(l_objDelinquencyRun, m_DELINQUENCYRUN);
                }
                else
                {
                    l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Delinquecy Run component is null in SetDefaultValues");
                }
            }
            return l_objResult;
        }

        /// <summary>
        /// Clears the base state and then the three keys this applet owns. The next session
        /// therefore does not reopen the summary view or show old timing text.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_CURRENTPAGE_State);
            ClearStateValue(m_COMPLETIONTIME_State);
            ClearStateValue(m_ELAPSEDTIME_State);
        }

        #region IApplet Implementation

        /// <summary>
        /// Shows the create page. The CurrentPage marker is saved only after SetViewPage succeeds,
        /// so a failed switch leaves the previous marker in place.
        /// </summary>
        public override Result InitView()
        {
            Result l_Result = Result.Success;
            l_Result += SetViewPage(PageUrl);
            if (l_Result.IsSuccess)
            {
                SaveStateValue(m_CURRENTPAGE_State, m_DELINQUENCYRUN_Page);
            }
            return l_Result;
        }

        /// <summary>
        /// Rebuilds the view named by the CurrentPage state. The create page gets its schedule
        /// control, the process list, a disabled Cancel button and the license check. The summary
        /// page gets its labels filled from state.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result l_Result = Result.Success;
            l_Result += base.InitialLoad();

            if (l_Result.IsSuccess)
            {
                String l_strCurrentPage = Converter.CastToString(GetStateValue(m_CURRENTPAGE_State));
                if (l_strCurrentPage.Equals(m_DELINQUENCYRUN_Page))
                {
                    // The schedule container is swapped in only when the page actually holds it. A
                    // missing container is not an error here.
                    UserControlContainer uc = FindControl(m_UCCSCHEDULE_ControlId) as UserControlContainer;
                    if (uc != null)
                    {
                        l_Result += SwapView(m_UCCSCHEDULE_ControlId, PagePath + m_DELINQUENCYSCHEDULE_UC);
                    }
                    if (l_Result.IsSuccess)
                    {
                        l_Result += PopulateProcessType();
                    }
                    if (l_Result.IsSuccess)
                    {
                        // Cancel starts out disabled on the create page. RefreshDelinquencyRun
                        // enables it only while the run is neither finished nor in a warning
                        // state.
                        l_Result += DisableNavigationButton(m_CANCEL_ControlId, true);
                    }
                    if (l_Result.IsSuccess)
                    {
                        l_Result += CheckWaterMeterLicense();
                    }
                }
                else if (l_strCurrentPage.Equals(m_SUMMARY_Page))
                {
                    // On the summary page no component data is needed, because the elapsed and
                    // completion text was already saved in state by CalculateCompletedValues.
                    l_Result += SetDelinquencyRunCompletionTime();
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Called with a user control container id. When that id contains the progress container
        /// id, every run parameter input is disabled on the client. The values of a submitted run
        /// then stay fixed while progress is shown.
        /// </summary>
        protected override Result InitialLoad(System.String p_UCCID)
        {
            Result l_Result = Result.Success;

            // Matches by IndexOf, so any container id that includes the progress id qualifies. A
            // null id or any other id returns Success with no commands.
            if (p_UCCID != null && p_UCCID.IndexOf(m_UCCPROGRESS_ControlId) >= 0)
            {
                String[] l_arrControlIds =
				{
					m_PROCESSTYPE_ControlId,m_BILLTYPE_ControlId,m_ACCOUNTCLASS_ControlId,m_ACCOUNTAREA_ControlId,
                    m_GROUP_ControlId,m_SUBGROUP_ControlId,m_STARTDATETIME_ControlId,m_ADDRESSCYCLE_ControlId,
                    m_ADDRESSROUTE_ControlId,m_BILLINGCYCLE_ControlId, m_CBACCOUNTS_ControlId
				};

                foreach (String l_ControlId in l_arrControlIds)
                {
                    if (l_ControlId.Equals(m_BILLTYPE_ControlId))
                    {
                        // The bill type box also has ShowPopupWhenDisabled turned off, so its
                        // lookup popup is suppressed together with the disabled input.
                        l_Result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(l_ControlId), "ShowPopupWhenDisabled", false));
                    }

                    l_Result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(l_ControlId), "enabled", false));
                }
            }
            return l_Result;
        }

        #endregion

        #region Event Handlers
        /*************** Event Handlers ***************/

        /// <summary>
        /// Event handler for the Generate Button of the DelinquencyRun Applet.
        /// Validate all the page controls, the address route and the bill type, then
        /// create the delinquency run and show its progress.
        /// </summary>
        public Result OnClickGenerate()
        {
            // Each gate stops the chain quietly. A failed ValidatePageControls, or a validator
            // that sets the flag to false, returns Success, and the only feedback is the
            // validation message the validator queued.
            Result l_Result = Result.Success;
            if (ValidatePageControls())
            {
                // Starts at the default flag value. Each validator overwrites it through its out
                // parameter before the flag is tested.
                Boolean l_blnIsValidData = NullDefault.BoolDefault;

                // This is to check if the address route is valid.
                l_Result += ValidateAddressRoute(out l_blnIsValidData);
                if (l_Result.IsSuccess)
                {
                    if (l_blnIsValidData)
                    {
                        // This is to check if the bill type is valid.
                        l_Result += ValidateBillType(out l_blnIsValidData);
                        if (l_Result.IsSuccess)
                        {
                            if (l_blnIsValidData)
                            {
                                // Creating the run saves the schedule and may queue it. Generate
                                // is disabled only after this succeeds, so a failed creation
                                // leaves the button usable for another attempt.
                                l_Result += CreateDelinquencyRun();
                                if (l_Result.IsSuccess)
                                {
                                    l_Result += DisableNavigationButton(m_GENERATE_ControlId, true);
                                    if (l_Result.IsSuccess)
                                    {
                                        // Replaces the container content with the progress user
                                        // control. Its load disables the parameter inputs through
                                        // InitialLoad(string).
                                        l_Result += SwapView(m_UCCPROGRESS_ControlId, PagePath + m_DELINQUENCYRUNPROGRESS_UC);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Refresh the delinquency run progress information.
        /// </summary>
        public Result OnClickRefresh()
        {
            // Reloads the run and redraws either the progress figures or the summary, depending on
            // the batch status.
            Result l_Result = Result.Success;
            l_Result += RefreshDelinquencyRun();

            return l_Result;
        }

        /// <summary>
        /// Halt the delinquency run scheduled from this page.
        /// </summary>
        public Result OnClickCancel()
        {
            // Asks the component to halt its run. A refusal with a resource id is shown to the
            // user as a notice.
            Result l_Result = Result.Success;
            l_Result += HaltDelinquencyRun();

            return l_Result;
        }

        /// <summary>
        /// Set your applet back to Intial mode so you will be able to process another DelinquencyRun
        /// </summary>
        public Result OnClickAddAnotherDelinquencyRun()
        {
            Result l_Result = Result.Success;
            // Clears the component and returns to the create page, so the same component instance
            // is reused for the next run.
            l_Result += RenderCreateDelinquencyRun();

            return l_Result;
        }

        /// <summary>
        /// Bring up the DelinquencyRunInfoviewerApplet
        /// </summary>
        public Result OnClickDelinquencyRunInfoviewer()
        {
            Result l_Result = Result.Success;
            // Opens the info viewer applet with the run's DelinquencyRunKey as its argument. No
            // close callback is passed, so nothing is refreshed when the viewer closes.
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;

            if (l_objDelinquencyRun != null)
            {
                l_Result += CallChildApplet(m_INFOVIEWERAPPLET_Moniker, null, l_objDelinquencyRun.DelinquencyRunKey);
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in OnClickDelinquencyRunInfoviewer().");
            }
            return l_Result;
        }

        /// <summary>
        /// Enable or disable the parameter controls according to the selected process type.
        /// </summary>

        public Result OnProcessTypeSelect()
        {
            // Reads the process type already stored on the component. AdvanceOnly disables the
            // filter inputs, and EntryOnly hides the accounts checkbox. For example, Full leaves
            // the filters enabled and the checkbox visible, and AdvanceOnly disables the filters
            // while keeping the checkbox visible.
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun.DelinquencyProcessType != DelinquencyProcessType.AdvanceOnly)
            {
                l_Result += SetParameterControlsEnabled(true);
            }
            else
            {
                l_Result += SetParameterControlsEnabled(false);
            }
            if (l_objDelinquencyRun.DelinquencyProcessType != DelinquencyProcessType.EntryOnly)
            {
                l_Result += SetControlAttribute(m_CBACCOUNTS_ControlId, "visible", true);
            }
            else
            {
                l_Result += SetControlAttribute(m_CBACCOUNTS_ControlId, "visible", false);
            }
            return l_Result;
        }

        /// <summary>
        /// Enables or disables all eight filter inputs as a group; the process type and start date
        /// are not part of it. The eight results are combined, so any single failure marks the
        /// whole call as failed, but every control is still attempted.
        /// </summary>
        private Result SetParameterControlsEnabled(Boolean enable)
        {
            Result l_Result = Result.Success;

            l_Result += EnableControl(m_BILLTYPE_ControlId, enable);
            l_Result += EnableControl(m_ACCOUNTCLASS_ControlId, enable);
            l_Result += EnableControl(m_ACCOUNTAREA_ControlId, enable);
            l_Result += EnableControl(m_GROUP_ControlId, enable);
            l_Result += EnableControl(m_SUBGROUP_ControlId, enable);
            l_Result += EnableControl(m_ADDRESSCYCLE_ControlId, enable);
            l_Result += EnableControl(m_ADDRESSROUTE_ControlId, enable);
            l_Result += EnableControl(m_BILLINGCYCLE_ControlId, enable);

            return l_Result;
        }

        /// <summary>
        /// When a reading cycle code is present, the selected address route is cleared. The user
        /// must then pick a route again, and OnAddressRoutePopupClose keeps route and cycle
        /// consistent.
        /// </summary>
        public Result OnChangeAddressCycle()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;

            if (l_objDelinquencyRun != null)
            {
                // The code is trimmed before it is compared with NullDefault.StringDefault, so a
                // code made only of spaces counts as no cycle and the route is kept.
                if (!l_objDelinquencyRun.WaterMeterReadingCycle.Code.Trim().Equals(NullDefault.StringDefault))
                {
                    l_Result += l_objDelinquencyRun.WaterMeterAddressRoute.Clear();
                }
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Delinquency Run component is null in OnChangeAddressCycle().");
            }

            return l_Result;
        }

        /// <summary>
        /// Opens the route lookup popup with the current text of the address route box as its
        /// argument. OnAddressRoutePopupClose is registered to receive the selection.
        /// </summary>
        public Result OnClickAddressRoutePopup()
        {
            Result l_Result = Result.Success;
            Object l_AddressRouteId = GetControlValue(GetDecoratedName(m_ADDRESSROUTE_ControlId));
            if (l_AddressRouteId != null)
            {
                l_Result += CallChildApplet(m_ROUTEPOPUPAPPLET_Moniker, new EventDelegate(OnAddressRoutePopupClose), Converter.CastToString(l_AddressRouteId));
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in OnClickAddressRoutePopup().");
            }
            return l_Result;
        }

        /// <summary>
        /// Opens the bill type popup seeded with the current bill type text. A failed read of the
        /// control skips the popup and returns the NOTFOUNDControl result.
        /// </summary>
        public Result OnClickBillTypePopup()
        {
            Result l_Result = Result.Success;
            String l_BillType = NullDefault.StringDefault;
            l_Result += GetFormControlValue(m_BILLTYPE_ControlId, ref l_BillType);
            if (l_Result.IsSuccess)
            {
                l_Result += CallChildApplet(m_BILLTYPEPOPUPAPPLET_Moniker, new EventDelegate(OnBillTypePopupClose), l_BillType);
            }
            return l_Result;
        }

        /// <summary>
        /// Takes the first argument only when it is a GridState with at least one selected row. It
        /// loads the route by the Route.RouteKey cell of the first row, and then copies the route's
        /// reading cycle code onto the run. A popup closed with no selection changes nothing.
        /// </summary>
        public Result OnAddressRoutePopupClose(params Object[] p_SelectedRoute)
        {
            Result l_Result = Result.Success;
            if (p_SelectedRoute != null && p_SelectedRoute.Length > 0)
            {
                if (p_SelectedRoute[0] is GridState)
                {
                    GridState l_Route = p_SelectedRoute[0] as GridState;
                    if (l_Route.SelectedRows.Count > 0)
                    {
                        Int32 l_RouteKey = Converter.CastToInt(l_Route.SelectedRows[0].Cells["Route.RouteKey"].Value);
                        IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
                        if (l_objDelinquencyRun != null)
                        {
                            l_objDelinquencyRun.WaterMeterAddressRoute.RouteKey = l_RouteKey;
                            l_Result += l_objDelinquencyRun.WaterMeterAddressRoute.LoadByKey();
                            // The cycle is copied and focus is set only when the route was found.
                            // A result flagged IsNoDataFound leaves the cycle as it was.
                            if (l_Result.IsSuccess && !l_Result.IsNoDataFound)
                            {
                                l_objDelinquencyRun.WaterMeterReadingCycle.Code = l_objDelinquencyRun.WaterMeterAddressRoute.ReadingCycle.Code;
                                l_Result += Page.AddCommand(new CmdSetFocus(m_ADDRESSROUTE_ControlId));
                            }
                        }
                        else
                        {
                            l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in OnAddressRoutePopupClose();");
                        }
                    }
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Copies BillType and BillTypeKey from the first selected row, reading them by internal
        /// column id. An empty argument list or an empty selection returns Success and changes
        /// nothing.
        /// </summary>
        public Result OnBillTypePopupClose(params Object[] p_BillType)
        {
            Result l_Result = Result.Success;
            if (p_BillType != null && p_BillType.Length > 0)
            {
                GridState l_BillType = p_BillType[0] as GridState;
                if (l_BillType.SelectedRows.Count > 0)
                {
                    IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
                    if (l_objDelinquencyRun != null)
                    {
                        l_objDelinquencyRun.BillType.BillType = Converter.CastToString(l_BillType.SelectedRows[0].Cells.GetByInternalColumnID("BillType").Value);
                        l_objDelinquencyRun.BillType.BillTypeKey = Converter.CastToInt(l_BillType.SelectedRows[0].Cells.GetByInternalColumnID("BillTypeKey").Value);
                    }
                    else
                    {
                        l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in OnBillTypePopupClose().");
                    }
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Enables the start date box only for a timed start. int.Parse throws when the radio value
        /// is not integer text. The results of SetControlAttribute are not kept, so this handler
        /// always reports Success.
        /// </summary>
        public Result OnProcessingMethodChange()
        {
            if (int.Parse(GetControlValueContaining(_PROCESSMETHOD_ControlID).ToString()) == 0)
            {
                SetControlAttribute(GetDecoratedName(m_STARTDATETIME_ControlId), "Enabled", "enabled", "False");
            }
            else
            {
                SetControlAttribute(GetDecoratedName(m_STARTDATETIME_ControlId), "Enabled", "enabled", "True");
            }
            return Result.Success;
        }

        #endregion

        #region Local Method

        /// <summary>
        /// Reloads the run from storage and sorts it by Schedule.LastInvocationStatus. Error,
        /// ErrorWithWarning, Halted, TimedOut and Success go straight to the summary. The two
        /// warning statuses also disable Cancel first. Any other status means the run is still
        /// pending or active, so Cancel is enabled and progress is shown.
        /// </summary>
        private Result RefreshDelinquencyRun()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                l_Result += l_objDelinquencyRun.LoadByKey();
                if (l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Error ||
                    l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.ErrorWithWarning || 
                    l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Halted ||
                    l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.TimedOut ||
                    l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Success)
                {
                    l_Result += CalculateCompletedValues();
                }
                else if (l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.SuccessWithWarning ||
                    l_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.SuccessWithQAError)
                {
                    l_Result += ProcessError();
                }
                else
                {
                    // Cancel is enabled before the progress figures are drawn.
                    // ProcessScheduleStatus runs only if that command was queued successfully.
                    l_Result += DisableNavigationButton(m_CANCEL_ControlId, false);
                    if (l_Result.IsSuccess)
                    {
                        l_Result += ProcessScheduleStatus();
                    }
                }

            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in RefreshDelinquencyRun");
            }
            return l_Result;
        }

        /// <summary>
        /// Switches to the summary view and records it as the current page. It then turns the
        /// elapsed minutes into text and saves both strings in state for
        /// SetDelinquencyRunCompletionTime to show on the next load.
        /// </summary>
        private Result CalculateCompletedValues()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                l_Result += SetViewPage(PagePath + m_SUMMARY_Page);
                if (l_Result.IsSuccess)
                {
                    SaveStateValue(m_CURRENTPAGE_State, m_SUMMARY_Page);
                }
                Double l_minutesElapsed = 0;
                // This initial value is only a placeholder, because GetTotalTimeElapsed always
                // assigns both out parameters.
                DateTime l_completionTime = DateTime.Now;
                l_Result += GetTotalTimeElapsed(l_objDelinquencyRun, out l_completionTime, out l_minutesElapsed);
                if (l_Result.IsSuccess)
                {
                    // Hours are floored and the remaining minutes are rounded up. For example,
                    // 135.4 minutes gives Floor(2.26) = 2 hours and Ceiling(15.4) = 16 minutes,
                    // which produces "2 Hours and 16 Minutes".
                    Double hours = Math.Floor(l_minutesElapsed / 60);
                    Double minutes = Math.Ceiling(l_minutesElapsed % 60);
                    String totalTime = hours + " Hours and " + minutes + " Minutes";
                    SaveStateValue(m_ELAPSEDTIME_State, totalTime);
                    // The completion time is stored with DateTime.ToString, so its format follows
                    // the current culture of the request.
                    SaveStateValue(m_COMPLETIONTIME_State, l_completionTime.ToString());
                }
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in CalculateCompletedValues");
            }
            return l_Result;
        }

        /// <summary>
        /// Used for SuccessWithWarning and SuccessWithQAError. It disables Cancel and then shows
        /// the same summary as the other finished statuses.
        /// </summary>
        private Result ProcessError()
        {
            Result l_Result = Result.Success;

            l_Result += DisableNavigationButton(m_CANCEL_ControlId, true);
            l_Result += CalculateCompletedValues();

            return l_Result;
        }

        /// <summary>
        /// While the task is Running, the live rate and percentage are shown. Otherwise a status
        /// word replaces the percentage and both account counters are reset to
        /// NullDefault.IntDefault.
        /// </summary>
        private Result ProcessScheduleStatus()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                if (l_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Running)
                {
                    l_Result += CalculateRunningValues();
                }
                else
                {
                    String l_taskStatus = NullDefault.StringDefault;
                    // NotScheduled, Scheduled and Unknown all show " ...Scheduled.", and Canceling
                    // and Halting show "Halting...". Any other task status leaves the text at
                    // NullDefault.StringDefault.
                    if (l_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.NotScheduled ||
                        l_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Scheduled ||
                        l_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Unknown)
                    {
                        l_taskStatus = " ...Scheduled.";
                    }
                    else if (l_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Canceling || l_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Halting)
                    {
                        l_taskStatus = "Halting...";
                    }
                    l_Result += SetControlValueContaining(m_PERCENTPROGRESS_ControlId, l_taskStatus);
                    l_Result += SetControlValueContaining(m_ACCOUNTSPROCESSED_ControlId, NullDefault.IntDefault);
                    l_Result += SetControlValueContaining(m_TOTALACCOUNTS_ControlId, NullDefault.IntDefault);
                }
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in ProcessScheduleStatus");
            }
            return l_Result;
        }

        /// <summary>
        /// Computes live progress figures. The processed count and start time depend on the process
        /// type, and exceptions are added to the processed count. The rate is processed accounts
        /// per elapsed minute, and the percentage is processed over total, rounded up.
        /// </summary>
        private Result CalculateRunningValues()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                // Any process type other than AdvanceOnly, EntryOnly and Full leaves the count at
                // NullDefault.IntDefault and the start time at NullDefault.DateTimeDefault.
                Int32 l_totalAccounts = l_objDelinquencyRun.TotalNumberOfAccounts;
                Int32 l_accountsProcess = NullDefault.IntDefault;
                DateTime l_startTime = NullDefault.DateTimeDefault;

                if (l_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.AdvanceOnly)
                {
                    l_accountsProcess = l_objDelinquencyRun.NumberOfAdvancedAccounts;
                    l_startTime = l_objDelinquencyRun.StartAdvancementRun;
                }
                else if (l_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.EntryOnly)
                {
                    l_accountsProcess = l_objDelinquencyRun.NumberOfEntryAccounts;
                    l_startTime = l_objDelinquencyRun.StartEntryRun;
                }
                else if (l_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Full)
                {
                    l_accountsProcess = l_objDelinquencyRun.NumberOfAdvancedAccounts + l_objDelinquencyRun.NumberOfEntryAccounts;
                    // The earlier of the two phase start times that are set is used as the rate
                    // base, so the rate covers the accounts of both phases.
                    if (l_objDelinquencyRun.StartEntryRun == NullDefault.DateTimeDefault || (l_objDelinquencyRun.StartAdvancementRun != NullDefault.DateTimeDefault && DateTime.Compare(l_objDelinquencyRun.StartAdvancementRun, l_objDelinquencyRun.StartEntryRun) < 0))
                    {
                        // For example, with advancement starting at 10:00 and entry at 10:30,
                        // 10:00 is used. When the entry start is unset, the advancement start is
                        // used whatever it holds.
                        l_startTime = l_objDelinquencyRun.StartAdvancementRun;
                    }
                    else
                    {
                        l_startTime = l_objDelinquencyRun.StartEntryRun;
                    }
                }
                // Exception accounts count as processed, so they are included in the rate and the
                // percentage.
                l_accountsProcess += l_objDelinquencyRun.NumberOfExceptions;
                // The span starts at the TimeOfDay of NullDefault.DateTimeDefault and is replaced
                // by now minus the start only when the start is not later than now.
                TimeSpan l_timespan = NullDefault.DateTimeDefault.TimeOfDay;
                Double l_minutesElapsed = NullDefault.DoubleDefault;
                if (DateTime.Compare(DateTime.Now, l_startTime) != -1)
                {
                    l_timespan = DateTime.Now - l_startTime;
                }
                l_minutesElapsed = l_timespan.TotalMinutes;
                Double l_accountsPerMinute = NullDefault.DoubleDefault;
                // An int divided by a double is evaluated in floating point. For example, 300
                // accounts over 12.5 minutes gives 24, shown as "24.00" by the "N2" format.
                l_accountsPerMinute = l_accountsProcess / l_minutesElapsed;
                l_Result += SetControlValueContaining(m_ACCOUNTSPERMINUTE_ControlId, l_accountsPerMinute.ToString("N2"));
                l_Result += SetControlValueContaining(m_ACCOUNTSPROCESSED_ControlId, l_accountsProcess);
                l_Result += SetControlValueContaining(m_TOTALACCOUNTS_ControlId, l_totalAccounts);
                Double l_percentageProgress = NullDefault.DoubleDefault;
                // For example, 151 of 600 accounts gives 25.17, which Math.Ceiling turns into "26
                // %". A total equal to NullDefault.IntDefault shows 100, and any other total that
                // is not positive leaves the percentage at NullDefault.DoubleDefault.
                if (l_totalAccounts > 0)
                {
                    l_percentageProgress = Converter.CastToDouble(l_accountsProcess) / Converter.CastToDouble(l_totalAccounts) * 100;
                }
                else if (l_totalAccounts == NullDefault.IntDefault)
                {
                    l_percentageProgress = 100.0;
                }
                l_Result += SetControlValueContaining(m_PERCENTPROGRESS_ControlId, Math.Ceiling(l_percentageProgress) + " %");
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in ProcessScheduleStatus");
            }
            return l_Result;
        }

        /// <summary>
        /// Creates a TaskLog component and adds a log entry with the given schedule key, status and
        /// note. A null component becomes a NULLComponent error.
        /// </summary>
        private Result AddTaskLog(Int32 p_ScheduleKey, String p_Status, String p_Note)
        {
            Result l_Result = Result.Success;
            ITaskLog l_objLog = NewComponent(m_TASKLOG_Moniker, CurrentUser) as ITaskLog;
            if (l_objLog != null)
            {
                l_Result += l_objLog.AddLog(p_ScheduleKey, p_Status, p_Note);
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "TaskLog component is null in AddTaskLog().");
            }
            return l_Result;
        }

        /// <summary>
        /// Enable or disable specific navigation buttons
        /// </summary>
        private Result DisableNavigationButton(String p_BtnName, Boolean p_Disable)
        {
            Result l_Result = Result.Success;

            l_Result += Page.AddCommand(new CmdSetInternalButtonDisabled(p_BtnName, p_Disable));

            return l_Result;
        }

        /// <summary>
        /// Loads a localized string by resource id. When the control id equals
        /// NullDefault.StringDefault, the string is shown in a notice box. Otherwise it is attached
        /// to that control as a validation message. A failed load or display adds a FAILGeneric
        /// error.
        /// </summary>
        private Result DisplayMessage(String p_sMessageID, String p_sControlID)
        {
            Result l_Result = Result.Success;
            String l_strMessage = NullDefault.StringDefault;

            l_Result += ServerApplication.Strings.LoadLocalString(ref l_strMessage, this, p_sMessageID);
            if (l_Result.IsSuccess)
            {
                if (p_sControlID.Equals(NullDefault.StringDefault))
                {
                    l_Result += OpenMessageBox(l_strMessage, CmdShowMessageBox.MessageBoxType.Notice);
                }
                else
                {
                    l_Result += Page.AddCommand(new CmdSetValidationMsg(p_sControlID, l_strMessage));
                }
                if (!l_Result.IsSuccess)
                {
                    l_Result += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, "Display Message failed. in DisplayMessage().");
                }
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
            }
            return l_Result;
        }

        /// <summary>
        /// DateTime overload. It reads the control by its decorated name and converts the value
        /// with Convert.ToDateTime. A null value gives NOTFOUNDControl and leaves p_ControlValue
        /// unchanged. An InvalidCastException becomes an EXCEPTIONSystem result.
        /// </summary>
        private Result GetFormControlValue(String p_ControlID, ref DateTime p_ControlValue)
        {
            Result l_Result = Result.Success;

            try
            {
                Object l_objControlValue = GetControlValue(GetDecoratedName(p_ControlID));

                if (l_objControlValue != null)
                {
                    p_ControlValue = Convert.ToDateTime(l_objControlValue);
                }
                else
                {
                    l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_ControlID + " value is null in GetFormControlValue");
                }
            }
            catch (System.InvalidCastException ex)
            {
                l_Result += new Result(this, AppletResultCodes.EXCEPTIONSystem, ResultSeverity.Error, "Invalid Cast Exception", ex);
            }
            return l_Result;
        }

        /// <summary>
        /// String overload. Unlike the DateTime overload, it locates the control by partial id
        /// through GetControlValueContaining, and it returns NOTFOUNDControl when no value is
        /// found.
        /// </summary>
        private Result GetFormControlValue(String p_ControlID, ref String p_ControlValue)
        {
            Result l_Result = Result.Success;

            Object l_objControlValue = GetControlValueContaining(p_ControlID);

            if (l_objControlValue != null)
            {
                p_ControlValue = Converter.CastToString(l_objControlValue);
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_ControlID + " value is null in GetFormControlValue");
            }
            return l_Result;
        }

        /// <summary>
        /// Builds and saves the batch schedule. It reads the config table, sets the start by
        /// processing method and adjusts fields for the process type. It then fills in the server
        /// and task, saves the schedule with the commit number, queues it for run now and reports
        /// the start date. Each stage requires the previous ones to have succeeded.
        /// </summary>
        private Result CreateDelinquencyRun()
        {
            Result l_objResult = Result.Success;
            Hashtable l_hashXMLInfo = new Hashtable();
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                l_objResult += l_objDelinquencyRun.GetBillingBatchManagerConfigInfo(m_TASKNAME_XMLNode, ref l_hashXMLInfo);

                if (l_objResult.IsSuccess)
                {
                    // Run now (radio value 0) stamps the current time. A timed start reads and
                    // verifies the start date box instead.
                    if (int.Parse(GetControlValueContaining(_PROCESSMETHOD_ControlID).ToString()) == 0)
                    {
                        l_objResult += SetToRunNow();
                    }
                    else
                    {
                        l_objResult += SetDelinquencyRunTimeSchedule();
                    }
                    if (l_objResult.IsSuccess)
                    {
                        // CommitNumber from the config table is handed to ScheduleDelinquencyRun.
                        // Converter.CastToInt decides what a missing entry becomes.
                        Int32 l_iCommitNumber = Converter.CastToInt(l_hashXMLInfo["CommitNumber"]);
                        if (l_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.EntryOnly)
                        {
                            // Entry-only runs always have automatic decrease and resolve turned
                            // off, whatever the component held before.
                            l_objDelinquencyRun.IsAutoDecAndResolve = false;
                        }
                        else if (l_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.AdvanceOnly)
                        {
                            // Advance-only runs clear every filter, so values typed before the
                            // inputs were disabled are not saved with the run.
                            l_objResult += l_objDelinquencyRun.BillType.Clear();
                            l_objResult += l_objDelinquencyRun.AccountArea.Clear();
                            l_objResult += l_objDelinquencyRun.AccountBillingCycle.Clear();
                            l_objResult += l_objDelinquencyRun.AccountGroup.Clear();
                            l_objResult += l_objDelinquencyRun.AccountSubGroup.Clear();
                            l_objResult += l_objDelinquencyRun.WaterMeterAddressRoute.Clear();
                            l_objResult += l_objDelinquencyRun.WaterMeterReadingCycle.Clear();
                        }
                        // ServerKey and TaskName come from the batch manager config; the task type
                        // and moniker are fixed values set in code.
                        l_objDelinquencyRun.Schedule.Server.ServerKey = Converter.CastToInt(l_hashXMLInfo["ServerKey"]);
                        l_objDelinquencyRun.Schedule.Task.TaskName = Converter.CastToString(l_hashXMLInfo["TaskName"]);
                        l_objDelinquencyRun.Schedule.Task.TaskType = "1";
                        l_objDelinquencyRun.Schedule.Task.Moniker = m_RUNMoniker;
                        // The schedule is saved before it is queued. The queue call below runs
                        // only when this save succeeded and run now is selected.
                        l_objResult += l_objDelinquencyRun.ScheduleDelinquencyRun(l_iCommitNumber);

                        // The processing method is read from the control again here, rather than
                        // reusing the value checked at the top.
                        if (l_objResult.IsSuccess && int.Parse(GetControlValueContaining(_PROCESSMETHOD_ControlID).ToString()) == 0)
                        {
                            BatchManagerProxy.EnqueueWelririxBatchTask(l_objDelinquencyRun.Schedule);
                        }
                        if (l_objResult.IsSuccess)
                        {
                            //Display that you successfully scheduled a Delinquency Run
                            l_objResult += SetControlValueContaining(m_STARTDATETIME_ControlId, l_objDelinquencyRun.Schedule.TimeSchedule.StartingDate);
                            // The resource id is passed by ref and replaced with its localized
                            // text. The message then shows that text followed by the scheduled
                            // start date.
                            String l_resourceSchedule = "SUCCESSFULLScheduled";
                            l_objResult += LoadLocalString(ref l_resourceSchedule, l_resourceSchedule);
                            l_objResult += OpenMessageBox(l_resourceSchedule + l_objDelinquencyRun.Schedule.TimeSchedule.StartingDate.ToString(), CmdShowMessageBox.MessageBoxType.Notice);
                        }
                    }
                    else
                    {
                        // Raised when setting the start time failed. It is added on top of the
                        // error result returned by SetToRunNow or SetDelinquencyRunTimeSchedule.
                        l_objResult += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, "Error creating Delinquency Run Time Schedule in CreateDelinquencyRun");
                    }
                }
            }
            else
            {
                l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in CreateDelinquencyRun().");
            }
            return l_objResult;
        }

        /// <summary>
        /// Sets the schedule to start now and marks it as active.
        /// </summary>
        private Result SetToRunNow()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                // The run-now path takes the web server clock, marks the schedule active and
                // records InitiatedBy, as the timed path does.
                l_objDelinquencyRun.Schedule.TimeSchedule.StartingDate = DateTime.Now;
                l_objDelinquencyRun.Schedule.TimeSchedule.ScheduleType = TimeScheduleType.RunNow;
                l_objDelinquencyRun.InitiatedBy.EmployeeID = CurrentUser.Employee.EmployeeID;

                l_objDelinquencyRun.Schedule.ScheduleStatus = BatchScheduleStatus.Active;
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in SetToRunNow");
            }

            return l_Result;
        }

        /// <summary>
        /// Reads the start date box. A value equal to NullDefault.DateTimeDefault is replaced by
        /// ServerApplication.GetDateNow(). VerifyScheduleDate may rewrite the date through its ref
        /// parameter, and the result is stored with ScheduleType RunNow, no week of month and the
        /// current employee as initiator.
        /// </summary>
        private Result SetDelinquencyRunTimeSchedule()
        {
            Result l_Result = Result.Success;

            DateTime l_StartScheduleTime = NullDefault.DateTimeDefault;
            l_Result += GetFormControlValue(m_STARTDATETIME_ControlId, ref l_StartScheduleTime);

            if (l_Result.IsSuccess)
            {
                if (l_StartScheduleTime.Equals(NullDefault.DateTimeDefault))
                {
                    l_StartScheduleTime = ServerApplication.GetDateNow();
                }
                IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;

                // Verification runs before the component null check, so a rejected date returns
                // its error without touching the run.
                l_Result += l_StartScheduleTime.VerifyScheduleDate(ref l_StartScheduleTime);
                if (l_Result.IsSuccess)
                {
                    if (l_objDelinquencyRun != null)
                    {
                        l_objDelinquencyRun.Schedule.TimeSchedule.StartingDate = l_StartScheduleTime;
                        l_objDelinquencyRun.Schedule.TimeSchedule.ScheduleType = TimeScheduleType.RunNow;
                        l_objDelinquencyRun.Schedule.TimeSchedule.WeekOfMonth = Welririx.Resources.WeekOfMonth.None;
                        l_objDelinquencyRun.InitiatedBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                    }
                    else
                    {
                        l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in SetDelinquencyRunTimeSchedule().");
                    }
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Elapsed time runs from InitiatedDateTime to the later of the two phase end times, and
        /// that later end is returned as the completion time. For example, a start at 09:00 with
        /// ends at 09:40 and 10:15 gives 75 minutes and 10:15. An end earlier than the start keeps
        /// the default span.
        /// </summary>
        private Result GetTotalTimeElapsed(IDelinquencyRun p_objDelinquencyRun, out DateTime p_CompletionTime, out Double p_MinutesElapsed)
        {
            Result l_Result = Result.Success;
            DateTime l_startTime = p_objDelinquencyRun.InitiatedDateTime;
            DateTime l_endTime = (p_objDelinquencyRun.EndAdvancementRun > p_objDelinquencyRun.EndEntryRun) ? p_objDelinquencyRun.EndAdvancementRun : p_objDelinquencyRun.EndEntryRun;
            TimeSpan l_timespan = NullDefault.DateTimeDefault.TimeOfDay;
            if (DateTime.Compare(l_endTime, l_startTime) != -1)
            {
                l_timespan = l_endTime - l_startTime;
            }

            p_MinutesElapsed = l_timespan.TotalMinutes;
            p_CompletionTime = l_endTime;

            return l_Result;
        }

        /// <summary>
        /// Copies the elapsed and completion text saved in state into the summary labels. The
        /// completion label is filled only after the elapsed label was found.
        /// </summary>
        private Result SetDelinquencyRunCompletionTime()
        {
            Result l_Result = Result.Success;
            Label l_objElapsedTimeLabel = FindControl(m_ELAPSEDTIME_ControlId) as Label;

            if (l_objElapsedTimeLabel != null)
            {
                l_objElapsedTimeLabel.Text = Converter.CastToString(GetStateValue(m_ELAPSEDTIME_State));
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "lblElapsedTime was not found in SetDelinquencyRunCompletionTime()");
            }
            if (l_Result.IsSuccess)
            {
                Label l_objCompletionTimeLabel = FindControl(m_COMPLETEDTIME_ControlId) as Label;
                if (l_objCompletionTimeLabel != null)
                {
                    l_objCompletionTimeLabel.Text = Converter.CastToString(GetStateValue(m_COMPLETIONTIME_State));
                }
                else
                {
                    l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "lblCompletedTime was not found in SetDelinquencyRunCompletionTime().");
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Clears the run component for a new entry and then switches back to the create page. The
        /// page marker is saved only when both steps succeed.
        /// </summary>
        private Result RenderCreateDelinquencyRun()
        {
            Result l_Result = Result.Success;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                l_Result += l_objDelinquencyRun.Clear();
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in RenderCreatedelinquencyRun().");
            }
            if (l_Result.IsSuccess)
            {
                l_Result += SetViewPage(PageUrl);
            }
            if (l_Result.IsSuccess)
            {
                SaveStateValue(m_CURRENTPAGE_State, m_DELINQUENCYRUN_Page);
            }
            return l_Result;
        }

        /// <summary>
        /// Loads the run first if it is not loaded, then asks it to halt. HaltThisRun reports
        /// through ref parameters whether the halt was allowed and which resource id explains a
        /// refusal. That message is shown only when the halt was refused and the id is not blank.
        /// </summary>
        private Result HaltDelinquencyRun()
        {
            Result l_objResult = Result.Success;
            Boolean l_blnValid = true;
            String p_ResourceID = NullDefault.StringDefault;
            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (l_objDelinquencyRun != null)
            {
                if (!l_objDelinquencyRun.IsLoaded)
                {
                    l_objResult += l_objDelinquencyRun.LoadByKey();
                }
                l_objResult += l_objDelinquencyRun.HaltThisRun(ref p_ResourceID, ref l_blnValid);
                if (l_blnValid == false && !p_ResourceID.Trim().Equals(NullDefault.StringDefault))
                {
                    l_objResult += DisplayMessage(p_ResourceID, NullDefault.StringDefault);
                }
            }
            else
            {
                l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in HaltDelinquencyRun().");
            }
            return l_objResult;
        }

        /// <summary>
        /// Fills the process drop-down with every DelinquencyProcessType name except No_Process,
        /// and preselects Full. Item text and value are both the enum name.
        /// </summary>
        private Result PopulateProcessType()
        {
            Result l_Result = Result.Success;
            String[] l_enumValue = Enum.GetNames(typeof(DelinquencyProcessType));

            DropDownBox l_cbxProcessType = FindControl(m_PROCESSTYPE_ControlId) as DropDownBox;
            foreach (String l_processType in l_enumValue)
            {
                if (((DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), l_processType)) != DelinquencyProcessType.No_Process)
                {
                    l_cbxProcessType.Items.Add(new DropDownItem(l_processType, l_processType, NullDefault.StringDefault));
                }
                if (((DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), l_processType)) == DelinquencyProcessType.Full)
                {
                    l_cbxProcessType.SelectedItem = l_processType;
                }
            }

            return l_Result;
        }

        /// <summary>
        /// Without a purchased "Water Meter Management" server license, the address cycle and route
        /// boxes are hidden. The check itself always returns Success.
        /// </summary>
        private Result CheckWaterMeterLicense()
        {
            Result l_Result = Result.Success;
            if ((CurrentUser.HasPurchasedServerLicense("Water Meter Management")) == false)
            {
                EditBox l_ebAddressCycle = FindControl(m_ADDRESSCYCLE_ControlId) as EditBox;
                if (l_ebAddressCycle != null)
                {
                    l_ebAddressCycle.Visible = false;
                }
                EditBox l_ebAddressRoute = FindControl(m_ADDRESSROUTE_ControlId) as EditBox;
                if (l_ebAddressRoute != null)
                {
                    l_ebAddressRoute.Visible = false;
                }
            }
            return l_Result;
        }

        /// <summary>
        /// When both a route id and a cycle code are set, the route counts as valid only if its
        /// reading cycle code matches the run's cycle code. On a mismatch the flag is left as
        /// passed in. When either one is missing, RouteKey is set to 1 and the route counts as
        /// valid.
        /// </summary>
        private Result ValidateCycleAndRoute(IDelinquencyRun p_objDelinquencyRun, ref Boolean p_bIsValidRoute)
        {
            Result l_objResult = Result.Success;
            if (!p_objDelinquencyRun.WaterMeterAddressRoute.RouteId.Equals(NullDefault.StringDefault) && !p_objDelinquencyRun.WaterMeterReadingCycle.Code.Equals(NullDefault.StringDefault))
            {
                if (p_objDelinquencyRun.WaterMeterAddressRoute.ReadingCycle.Code.Equals(p_objDelinquencyRun.WaterMeterReadingCycle.Code))
                {
                    p_bIsValidRoute = true;
                }
            }
            else
            {
                p_objDelinquencyRun.WaterMeterAddressRoute.RouteKey = 1;
                p_bIsValidRoute = true;
            }
            return l_objResult;
        }

        /// <summary>
        /// A blank route box counts as valid. Otherwise a new Route component is loaded by the
        /// typed id. A failed load or no data queues "Invalid Address Route." and returns false. A
        /// found route copies its RouteId onto the run and returns true.
        /// </summary>
        private Result ValidateAddressRoute(out Boolean p_bValidAddressRoute)
        {
            Result l_objResult = Result.Success;
            Boolean l_blnValid = NullDefault.BoolDefault;
            if (!Converter.CastToString(GetControlValue(m_ADDRESSROUTE_ControlId)).Trim().Equals(NullDefault.StringDefault))
            {
                IRoute l_objNewRoute = NewComponent(m_ROUTE_Moniker, CurrentUser) as IRoute;
                if (l_objNewRoute != null)
                {
                    l_objNewRoute.RouteId = Converter.CastToString(GetControlValue(m_ADDRESSROUTE_ControlId));
                    l_objResult += l_objNewRoute.LoadByID();
                    if (l_objResult.IsSuccess)
                    {
                        if (l_objResult.IsNoDataFound)
                        {
                            l_objResult += Page.AddCommand(new CmdSetValidationMsg(m_ADDRESSROUTE_ControlId, "Invalid Address Route."));
                        }
                        else
                        {
                            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
                            if (l_objDelinquencyRun != null)
                            {
                                l_objDelinquencyRun.WaterMeterAddressRoute.RouteId = l_objNewRoute.RouteId;
                                l_blnValid = true;
                            }
                            else
                            {
                                l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in OnChangeAddressRoute().");
                            }
                        }
                    }
                    else
                    {
                        // A load failure keeps the failed result, so OnClickGenerate stops on
                        // IsSuccess and never looks at the flag.
                        l_objResult += Page.AddCommand(new CmdSetValidationMsg(m_ADDRESSROUTE_ControlId, "Invalid Address Route."));
                    }

                }
                else
                {
                    l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Route component is null in OnChangeAddressRoute().");
                }
            }
            else
            {
                // no address route is given, ok.
                l_blnValid = true;
            }
            p_bValidAddressRoute = l_blnValid;
            return l_objResult;
        }

        /// <summary>
        /// A blank bill type box counts as valid. Otherwise the active bill types matching the
        /// typed text are loaded. No data or a failed load queues "Invalid Bill Type.". When
        /// matches exist, the first entry's BillType and BillTypeKey are copied onto the run.
        /// </summary>
        private Result ValidateBillType(out Boolean p_bValidBillType)
        {
            Result l_objResult = Result.Success;
            Boolean l_blnValid = NullDefault.BoolDefault;
            if (!Converter.CastToString(GetControlValue(m_BILLTYPE_ControlId)).Trim().Equals(NullDefault.StringDefault))
            {
                IBillTypeCollection l_objNewBillType = NewComponent(m_BILLTYPECOLLECTION_Moniker, CurrentUser) as IBillTypeCollection;
                if (l_objNewBillType != null)
                {
                    l_objResult += l_objNewBillType.LoadBillTypes(Converter.CastToString(GetControlValue(m_BILLTYPE_ControlId)), "ACTIVE");
                    if (l_objResult.IsSuccess)
                    {
                        if (l_objResult.IsNoDataFound)
                        {
                            l_objResult += Page.AddCommand(new CmdSetValidationMsg(m_BILLTYPE_ControlId, "Invalid Bill Type."));
                        }
                        else
                        {
                            IDelinquencyRun l_objDelinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
                            if (l_objDelinquencyRun != null)
                            {
                                // Only the first loaded bill type is used. When the text matches
                                // several, index 0 of the collection decides which one the run
                                // gets.
                                IBillType l_objBillType = l_objNewBillType[0] as IBillType;
                                l_objDelinquencyRun.BillType.BillType = l_objBillType.BillType;
                                l_objDelinquencyRun.BillType.BillTypeKey = l_objBillType.BillTypeKey;
                                l_blnValid = true;
                            }
                            else
                            {
                                l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in ValidateBillType().");
                            }
                        }
                    }
                    else
                    {
                        l_objResult += Page.AddCommand(new CmdSetValidationMsg(m_BILLTYPE_ControlId, "Invalid Bill Type."));
                    }
                }
                else
                {
                    l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillType component is null in ValidateBillType().");
                }
            }
            else
            {
                // no bill type is given, ok.
                l_blnValid = true;
            }
            p_bValidBillType = l_blnValid;
            return l_objResult;
        }
        #endregion
    }
}
