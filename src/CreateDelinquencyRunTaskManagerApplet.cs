/*
 * Edits the condition of a scheduled delinquency-run task in a web applet, keeping one
 * DelinquencyTaskCondition in applet state under a single state key. SetDefaultValues builds a
 * fresh condition and stores it. The TaskConfig setter may replace it with a saved task's XML, and
 * InitialLoad fills the process list and copies the condition into the form. OnValidate and
 * GetCondition read the form back, check each code against its billing or meter component, write
 * "****" for fields left blank and save the condition again. Popup callbacks and change handlers
 * keep the bill type, route, cycle and control states in step.
 */
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.MeterManagement.Water;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Xml.Serialization;

namespace Welririx.Billing
{
    public partial class CreateDelinquencyRunTaskManagerApplet : ContainedVisualApplet, ICalendarBasedTaskApplet, ITaskApplet
    {
        /// <summary>
        /// Moniker of the child popup opened by OnClickBillTypePopup; OnBillTypePopupClose receives
        /// its grid when it closes.
        /// </summary>
        private const string m_BILLTYPEPOPUPAPPLETMoniker = "Welririx.Billing.TransactionLookupBillTypePopupApplet";
        /// <summary>
        /// Moniker of the child popup opened by OnClickRoutePopup; OnRoutePopupClose receives its
        /// grid when it closes.
        /// </summary>
        private const string m_ROUTEPOPUPAPPLETMoniker = "Welririx.Billing.BillRunRoutePopupApplet";
        private const string m_DELINQUENCYRUN = "DelinquencyRun";
        /// <summary>
        /// Monikers passed to NewComponent to create the lookup components that GetBillType,
        /// GetRouteId and the Validate methods load. Each must resolve to the interface the
        /// matching method casts to, or that method reports a NULLComponent error.
        /// </summary>
        private const string m_ACCOUNTAREAMoniker = "Welririx.Billing.Area";
        private const string m_ACCOUNTCLASSMoniker = "Welririx.Billing.Class";
        private const string m_ADDRESSROUTEMoniker = "Welririx.MeterManagement.Water.Route";
        private const string m_BILLINGCYCLEMoniker = "Welririx.Billing.Cycle";
        private const string m_ADDRESSCYCLEMoniker = "Welririx.MeterManagement.Water.ReadingCycle";
        private const string m_ACCOUNTGROUPMoniker = "Welririx.Billing.AccountGroup";
        private const string m_SUBGROUPMoniker = "Welririx.Billing.SubGroup";
        private const string m_BILLTYPESMoniker = "Welririx.Billing.BillTypeCollection";
        private const string m_BILLTYPEMoniker = "Welririx.Billing.BillType";
        private const string m_DELINQUENCYRUNMoniker = "Welririx.Billing.DelinquencyRun";
        /// <summary>
        /// Section name handed to GetBillingBatchManagerConfigInfo; the server settings read from
        /// it supply the default CommitInterval.
        /// </summary>
        private const string m_DELINQUENCYRUNTASKXMLNode = "CreateDelinquencyRunInputs";
        /// <summary>
        /// State key under which the working condition lives between requests. Every read goes
        /// through GetDelinquencyRunStateValue, which fails when nothing has been saved under it
        /// yet, and CleanUpStateSettings clears it.
        /// </summary>
        private const string m_SVDELINQUENCYRUNTASKCONDITION = "DelinquencyRunTaskCondition";
        /// <summary>
        /// Undecorated control ids; GetFormControlValue and the enable and attribute calls pass
        /// them through GetDecoratedName to reach the rendered control.
        /// </summary>
        private const string m_BILLTYPEEditBox = "ebBillType";
        private const string m_PROCESSDropDown = "ddProcess";
        private const string m_ACCOUNTCLASSEditBox = "ebAccountClass";
        private const string m_ACCOUNTAREAEditBox = "ebAccountArea";
        private const string m_GROUPEditBox = "ebGroup";
        private const string m_SUBGROUPEditBox = "ebSubgroup";
        private const string m_CYCLEEditBox = "ebBillingCycle";
        private const string m_COMMITINTERVALEditBox = "ebCommitInterval";
        private const string m_ADDRESSROUTEEditBox = "ebAddressRoute";
        private const string m_ADDRESSCYCLEEditBox = "ebAddressCycle";
        private const string m_AUTODECREMENTACCOUNTSCheckBox = "cbAccounts";
        /// <summary>
        /// Marker stored in a string field of the condition when its control was left blank, when
        /// the process is UNUSED, or when the meter licence is absent. SetControlValues skips
        /// fields holding it, so the marker never reaches the form.
        /// </summary>
        private const string m_SpecialCodeParameterNotUsed = "****";
        /// <summary>
        /// Page name used both as the applet's page through PageUrl and as TaskConfigPageName.
        /// </summary>
        private string m_DELINQUENCYRUNTASKCONDITIONAscx = "CreateDelinquencyRunTaskManager.ascx";
        /// <summary>
        /// Working copy of the condition. Most methods re-read it from state before use, so
        /// assigning it alone does not persist a change; SaveStateValue must also be called.
        /// </summary>
        private DelinquencyTaskCondition m_DelinquencyRunConfig = null;
        /// <summary>
        /// Codes handed to ShowErrorMessage when a typed code matches no record, one per validated
        /// field: bill type, billing cycle, account area, account class, address cycle, address
        /// route, account group and subgroup.
        /// </summary>
        public int m_iInvalidBillType = 100;
        public int m_iInvalidBillingCycle = 200;
        public int m_iInvalidAccountArea = 300;
        public int m_iInvalidAccountClass = 400;
        public int m_iInvalidAddressCycle = 500;
        public int m_iInvalidAddressRoute = 600;
        public int m_iInvalidAccountGroup = 700;
        public int m_iInvalidSubgroup = 800;

        /// <summary>
        /// Error numbers passed to new Result for this applet: 0 for a missing component or value,
        /// 1 for a control not found, 2 for a failed load.
        /// </summary>
        private struct AppletResultCodes
        {
            public const Int64 NULLComponent = 0;
            public const Int64 NOTFOUNDControl = 1;
            public const Int64 FAILEDLoad = 2;
        }

        protected override string PageUrl
        {
            // Joins the applet's page path with the control page name; for example a PagePath of
            // "Billing" gives "Billing/CreateDelinquencyRunTaskManager.ascx".
            get { return PagePath + "/" + m_DELINQUENCYRUNTASKCONDITIONAscx; }
        }

        public string TaskConfig
        {
            get
            {
                // Serializes the condition held in state as XML text so the task can be stored.
                XmlSerializer mySerializer = new XmlSerializer(typeof(DelinquencyTaskCondition));
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                System.IO.StringWriter sw = new System.IO.StringWriter(sb);

                Result result = Result.Success;
                // This also overwrites the field with the state copy, or with null when state
                // holds none.
                result = GetDelinquencyRunStateValue(m_SVDELINQUENCYRUNTASKCONDITION,
                                                out m_DelinquencyRunConfig);

                // When state is empty or unreadable nothing is written, so the getter returns an
                // empty string rather than failing.
                if (result.IsSuccess && m_DelinquencyRunConfig != null)
                {
                    mySerializer.Serialize(sw, m_DelinquencyRunConfig);
                }

                return sb.ToString();
            }
            set
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(DelinquencyTaskCondition));
                System.IO.StringReader sr = null;

                // Only a non-empty string is deserialized. An empty one keeps whatever condition
                // the field already holds, such as the defaults built for a new task.
                if (value.Length > 0)
                {
                    sr = new System.IO.StringReader(value);
                    m_DelinquencyRunConfig = (DelinquencyTaskCondition)mySerializer.Deserialize(sr);
                }

                // Stored even when nothing was deserialized, so after the setter runs the state
                // key holds whatever the field holds.
                SaveStateValue(m_SVDELINQUENCYRUNTASKCONDITION, m_DelinquencyRunConfig);
            }
        }

        public string TaskConfigPageName
        {
            get { return m_DELINQUENCYRUNTASKCONDITIONAscx; }
        }

        /// <summary>
        /// A task starts from a new condition with its initial values; TaskConfig then replaces
        /// it with the saved task's condition, if any.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            // The base defaults run first, and the condition is built only if they succeed. A base
            // failure therefore leaves no condition in state, and later reads report StateValue
            // NOT FOUND.
            result = result + base.SetDefaultValues();

            if (result.IsSuccess)
            {
                m_DelinquencyRunConfig = new DelinquencyTaskCondition();
                result = result + SetDelinquencyTaskConditionInitialValues();
            }

            return result;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // Drops the saved condition so a later task edit cannot pick up this one's values.
            ClearStateValue(m_SVDELINQUENCYRUNTASKCONDITION);
        }

        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig)
        {
            // Uses task key 1 when the caller gives none.
            return InitViewEx(p_Key, p_Id, p_sConfig, 1);
        }

        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey)
        {
            // Forwards with a null fifth argument to the overload that does the view setup.
            return InitViewEx(p_Key, p_Id, p_sConfig, taskKey, null);
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // The process list is filled before SetControlValues runs, because that method selects
            // the saved process in it and then reads the selection back.
            result = result + PopulateProcessType();

            // With no condition in the field, the form keeps its control defaults, with Reset
            // preselected by PopulateProcessType.
            if (result.IsSuccess && m_DelinquencyRunConfig != null)
            {
                result = result + SetControlValues();
            }

            return result;
        }

        public override Result OnValidate()
        {
            Result result = Result.Success;

            // Values are read back only when the page controls pass their own checks. Otherwise
            // this result stays Success and the condition in state is left unchanged.
            if (ValidatePageControls())
            {
                result = GetControlValues();
            }

            return result;
        }

        /// <summary>
        /// Close callback of the bill type popup: takes the first selected row of the returned
        /// grid, copies its BillType column into the edit box and moves focus there.
        /// </summary>
        public Result OnBillTypePopupClose(params object[] p_arrBillType)
        {
            Result result = Result.Success;

            // A null or empty argument list, or a grid with no selected row, changes nothing and
            // returns Success. Only a first argument that is not a GridState is reported as an
            // error.
            if (p_arrBillType != null && p_arrBillType.Length > 0)
            {
                GridState BillType = p_arrBillType[0] as GridState;

                if (BillType != null)
                {
                    if (BillType.SelectedRows.Count > 0)
                    {
                        // The cell is found by internal column id and converted to text. The box
                        // holds the code, and GetControlValues later resolves that code to a key.
                        result = SetControlValueContaining(m_BILLTYPEEditBox, Converter.CastToString(BillType.SelectedRows[0].Cells.GetByInternalColumnID("BillType").Value));

                        if (result.IsSuccess)
                        {
                            // Focus moves only after the value was written successfully.
                            result = result + Page.AddCommand(new CmdSetFocus(GetDecoratedName(m_BILLTYPEEditBox)));
                        }
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "GridState NOT FOUND in OnBillTypePopupClose.");
                }
            }

            return result;
        }

        /// <summary>
        /// Clears the address route whenever a non-blank cycle is read from the cycle box, so the
        /// route has to be chosen again for that cycle. A blank cycle keeps the route.
        /// </summary>
        public Result OnChangeAddressCycle()
        {
            Result result = Result.Success;
            string Cycle = NullDefault.StringDefault;
            result = result + GetFormControlValue(m_ADDRESSCYCLEEditBox, ref Cycle);

            if (result.IsSuccess && !Cycle.Trim().Equals(NullDefault.StringDefault))
            {
                result = SetControlValue(GetDecoratedName(m_ADDRESSROUTEEditBox), NullDefault.StringDefault);
            }

            return result;
        }

        /// <summary>
        /// Opens the bill type popup with the typed text as its argument; OnBillTypePopupClose
        /// receives the selection.
        /// </summary>
        public Result OnClickBillTypePopup()
        {
            Result result = Result.Success;
            string BillType = NullDefault.StringDefault;

            result = GetFormControlValue(m_BILLTYPEEditBox, ref BillType);
            if (result.IsSuccess)
            {
                result = result +
                         CallChildApplet(m_BILLTYPEPOPUPAPPLETMoniker, OnBillTypePopupClose, BillType);
            }

            return result;
        }

        /// <summary>
        /// Enables or disables the filter controls and shows or hides the auto-decrement checkbox
        /// for the chosen process. For example, Start enables the filters and hides the checkbox,
        /// UNUSED disables the filters and shows it, and Reset enables the filters and shows it.
        /// </summary>
        public Result OnClickProcessType(params object[] p_Items)
        {
            Result result = Result.Success;
            string sProcess = NullDefault.StringDefault;

            result = GetFormControlValue(m_PROCESSDropDown, ref sProcess);
            // The selected text is parsed as a DelinquencyProcessType name, so the dropdown values
            // must be enum names as PopulateProcessType adds them.
            DelinquencyProcessType ProcessType = (DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), sProcess);
            if (result.IsSuccess)
            {
                if (ProcessType != DelinquencyProcessType.UNUSED)
                {
                    result = result + SetParameterControlsEnabled(true);
                }
                else
                {
                    result = result + SetParameterControlsEnabled(false);
                }

                if (ProcessType != DelinquencyProcessType.Start)
                {
                    result = result + SetControlAttribute(GetDecoratedName(m_AUTODECREMENTACCOUNTSCheckBox), "visible", true);
                }
                else
                {
                    result = result + SetControlAttribute(GetDecoratedName(m_AUTODECREMENTACCOUNTSCheckBox), "visible", false);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the enabled state of all eight filter edit boxes together; the commit interval box
        /// and the checkbox are not touched.
        /// </summary>
        private Result SetParameterControlsEnabled(bool enable)
        {
            Result result = Result.Success;

            result = result + EnableControl(GetDecoratedName(m_BILLTYPEEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_ACCOUNTCLASSEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_ACCOUNTAREAEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_GROUPEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_SUBGROUPEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_ADDRESSCYCLEEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_ADDRESSROUTEEditBox), enable);
            result = result + EnableControl(GetDecoratedName(m_CYCLEEditBox), enable);

            return result;
        }

        /// <summary>
        /// Close callback of the route popup: copies the selected row's route id and its reading
        /// cycle code into their boxes, route first, then focuses the route box.
        /// </summary>
        public Result OnRoutePopupClose(params object[] p_arrAddressRoute)
        {
            Result result = Result.Success;

            if (p_arrAddressRoute != null && p_arrAddressRoute.Length > 0)
            {
                GridState AddressRoute = p_arrAddressRoute[0] as GridState;

                if (AddressRoute != null)
                {
                    if (AddressRoute.SelectedRows.Count > 0)
                    {
                        // The cycle is filled only after the route was set, so a failure here
                        // leaves the cycle box as it was.
                        result = SetControlValueContaining(m_ADDRESSROUTEEditBox, AddressRoute.SelectedRows[0].Cells["Route.RouteId"].Value);

                        if (result.IsSuccess)
                        {
                            result = result + SetControlValueContaining(m_ADDRESSCYCLEEditBox, AddressRoute.SelectedRows[0].Cells["Route.ReadingCycle.Code"].Value);

                            if (result.IsSuccess)
                            {
                                result = result + Page.AddCommand(new CmdSetFocus(GetDecoratedName(m_ADDRESSROUTEEditBox)));
                            }
                        }
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "GridState NOT FOUND in OnRoutePopupClose.");
                }
            }

            return result;
        }

        public Result OnClickRoutePopup()
        {
            Result result = Result.Success;

            // The route box value is fetched directly rather than through GetFormControlValue. A
            // null here is treated as the control being absent and reported as NOTFOUNDControl.
            Object RouteId = GetControlValueContaining(m_ADDRESSROUTEEditBox);

            if (RouteId != null)
            {
                string Cycle = NullDefault.StringDefault;
                result = GetFormControlValue(m_ADDRESSCYCLEEditBox, ref Cycle);

                // Passes the current route id and cycle code to the popup; OnRoutePopupClose
                // receives the selection.
                result = result + CallChildApplet(m_ROUTEPOPUPAPPLETMoniker, OnRoutePopupClose, Converter.CastToString(RouteId), Cycle);
            }
            else
            {
                result = new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control ebAddressRoute NOT FOUND in OnClickRoutePopup.");
            }

            return result;
        }

        /// <summary>
        /// Reports through p_bLicense whether the user has the Water Meter Management server
        /// licence. Without it, the address cycle and route boxes are hidden and p_bLicense keeps
        /// NullDefault.BoolDefault.
        /// </summary>
        private Result CheckWaterMeterLicense(out bool p_bLicense)
        {
            Result result = Result.Success;
            bool bLicense = NullDefault.BoolDefault;

            if (!CurrentUser.HasPurchasedServerLicense("Water Meter Management"))
            {
                result = result + Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ADDRESSCYCLEEditBox), "Visible", false));

                if (result.IsSuccess)
                {
                    result = result + Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ADDRESSROUTEEditBox), "Visible", false));
                }
            }
            else
            {
                bLicense = true;
            }

            p_bLicense = bLicense;

            return result;
        }

        /// <summary>
        /// Sets the meter fields to their not-used forms, route key 1 and the "****" marker,
        /// matching what an UNUSED process writes.
        /// </summary>
        private void ClearLicenseBasedValues()
        {
            m_DelinquencyRunConfig.MeterReadingRoute = 1;
            m_DelinquencyRunConfig.MeterReadingCycle = m_SpecialCodeParameterNotUsed;
        }

        /// <summary>
        /// Blanks both meter boxes, route first, stopping at the first failure. It is used together
        /// with ClearLicenseBasedValues when the licence is absent.
        /// </summary>
        private Result ClearLicenseBasedControlValues()
        {
            Result result = Result.Success;

            if (result.IsSuccess)
            {
                result = result + SetControlValueContaining(m_ADDRESSROUTEEditBox, NullDefault.StringDefault);
            }

            if (result.IsSuccess)
            {
                result = result + SetControlValueContaining(m_ADDRESSCYCLEEditBox, NullDefault.StringDefault);
            }

            return result;
        }

        /// <summary>
        /// Turns a stored bill type key back into its display code. Keys of 1 or less mean no bill
        /// type and yield NullDefault.StringDefault without a load. For example, key 1, the initial
        /// value, leaves the box untouched, while a larger key loads the record and returns its
        /// BillType.
        /// </summary>
        private Result GetBillType(int p_iBillTypeKey, out string p_sBillType)
        {
            Result result = Result.Success;
            string BillType = NullDefault.StringDefault;

            if (p_iBillTypeKey > 1)
            {
                // A component that is not an IBillType gives a NULLComponent error. A failed load
                // adds FAILEDLoad on top of the load's own result.
                IBillType BT = NewComponent(m_BILLTYPEMoniker, CurrentUser) as IBillType;
                if (BT != null)
                {
                    BT.BillTypeKey = p_iBillTypeKey;

                    result = result + BT.LoadByKey();
                    if (result.IsSuccess)
                    {
                        BillType = BT.BillType;
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "BillType LOAD FAILED in GetBillType.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillType is NULL in GetBillType.");
                }
            }

            p_sBillType = BillType;

            return result;
        }

        /// <summary>
        /// Reads the form into state, then hands out the state copy only when the combined result
        /// is a success. On every failure path condition stays null.
        /// </summary>
        public Result GetCondition(int scheduleKey, out object condition)
        {
            Result result = Result.Success;
            condition = null;

            result = GetControlValues();
            result = result + GetDelinquencyRunStateValue(m_SVDELINQUENCYRUNTASKCONDITION,
                                            out m_DelinquencyRunConfig);

            if (result.IsSuccess)
            {
                condition = m_DelinquencyRunConfig;
            }

            return result;
        }

        /// <summary>
        /// Reads every control into the condition in state in a fixed order, validating each code
        /// before storing it and skipping later reads once a step fails. The condition is saved
        /// back to state only when all steps succeed.
        /// </summary>
        private Result GetControlValues()
        {
            Result result = Result.Success;

            result = GetDelinquencyRunStateValue(m_SVDELINQUENCYRUNTASKCONDITION,
                                out m_DelinquencyRunConfig);

            // One scratch variable per type is reused for every control, so each value must be
            // copied into the condition before the next read overwrites it.
            string sControlValue = NullDefault.StringDefault;
            bool bControlValue = NullDefault.BoolDefault;
            int iControlValue = NullDefault.IntDefault;

            if (result.IsSuccess && m_DelinquencyRunConfig != null)
            {
                result = GetFormControlValue(m_PROCESSDropDown, ref sControlValue);
                if (result.IsSuccess)
                {
                    // Blank fields are stored as "****". For example, a blank Account Area is
                    // saved as "****" and is later skipped by SetControlValues.
                    m_DelinquencyRunConfig.Process = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                }

                // The branch below depends on the stored process. Any value other than UNUSED
                // reads and validates the filters, while UNUSED resets them to their not-used
                // forms.
                DelinquencyProcessType ProcessType = (DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), m_DelinquencyRunConfig.Process);
                if (ProcessType != DelinquencyProcessType.UNUSED)
                {
                    if (result.IsSuccess)
                    {
                        result = result + GetFormControlValue(m_BILLTYPEEditBox, ref sControlValue);
                        if (result.IsSuccess)
                        {
                            // The typed bill type is turned into its key here; a blank or
                            // unmatched entry gives key 1.
                            result = result + ValidateBillType(sControlValue, ref iControlValue);
                        }
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.BillType = iControlValue;
                            // Each block reads the next control's text at its end, so the
                            // following block can validate it before storing.
                            result = result + GetFormControlValue(m_ACCOUNTAREAEditBox, ref sControlValue);
                        }
                    }

                    if (result.IsSuccess)
                    {
                        result = result + ValidateAccountArea(sControlValue);
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.AccountArea = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                            result = result + GetFormControlValue(m_ACCOUNTCLASSEditBox, ref sControlValue);
                        }
                    }

                    if (result.IsSuccess)
                    {
                        result = result + ValidateAccountClass(sControlValue);
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.AccountClass = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                            result = result + GetFormControlValue(m_CYCLEEditBox, ref sControlValue);
                        }
                    }

                    if (result.IsSuccess)
                    {
                        result = result + ValidateBillingCycle(sControlValue);
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.BillingCycle = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                            // The commit interval is read through the int overload and stored
                            // without validation in the next block.
                            result = result + GetFormControlValue(m_COMMITINTERVALEditBox, ref iControlValue);

                        }
                    }

                    if (result.IsSuccess)
                    {
                        // CommitInterval takes the int read at the end of the previous block.
                        m_DelinquencyRunConfig.CommitInterval = iControlValue;
                        result = result + GetFormControlValue(m_GROUPEditBox, ref sControlValue);
                    }

                    if (result.IsSuccess)
                    {
                        result = result + ValidateAccountGroup(sControlValue);
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.Group = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                            result = result + GetFormControlValue(m_SUBGROUPEditBox, ref sControlValue);
                        }
                    }

                    if (result.IsSuccess)
                    {
                        result = result + ValidateSubGroup(sControlValue);
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.Subgroup = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                        }
                    }

                    if (result.IsSuccess)
                    {
                        // Without the meter licence, the meter fields are forced to their not-used
                        // forms and the hidden boxes are blanked, whatever they held.
                        if (!CurrentUser.HasPurchasedServerLicense("Water Meter Management"))
                        {
                            ClearLicenseBasedValues();
                            result = result + ClearLicenseBasedControlValues();
                        }
                        else
                        {
                            // With the licence, the cycle is checked before the route, and the
                            // route is read only if the cycle passed.
                            result = result + GetFormControlValue(m_ADDRESSCYCLEEditBox, ref sControlValue);
                            if (result.IsSuccess)
                            {
                                result = result + ValidateAddressCycle(sControlValue);
                                if (result.IsSuccess)
                                {
                                    m_DelinquencyRunConfig.MeterReadingCycle = sControlValue.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : sControlValue;
                                    result = result + GetFormControlValue(m_ADDRESSROUTEEditBox, ref sControlValue);
                                }
                            }

                            if (result.IsSuccess)
                            {
                                // The route id is converted to its key; a blank or unknown id
                                // stores key 1.
                                result = result + ValidateAddressRoute(sControlValue, ref iControlValue);
                                if (result.IsSuccess)
                                {
                                    m_DelinquencyRunConfig.MeterReadingRoute = iControlValue;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An UNUSED process ignores the filter boxes. BillType and CommitInterval keep
                    // whatever values they already had.
                    m_DelinquencyRunConfig.AccountArea = m_SpecialCodeParameterNotUsed;
                    m_DelinquencyRunConfig.AccountClass = m_SpecialCodeParameterNotUsed;
                    m_DelinquencyRunConfig.BillingCycle = m_SpecialCodeParameterNotUsed;
                    m_DelinquencyRunConfig.Group = m_SpecialCodeParameterNotUsed;
                    m_DelinquencyRunConfig.Subgroup = m_SpecialCodeParameterNotUsed;
                    m_DelinquencyRunConfig.MeterReadingCycle = m_SpecialCodeParameterNotUsed;
                    m_DelinquencyRunConfig.MeterReadingRoute = 1;
                }

                if (result.IsSuccess)
                {
                    // Start never auto-decrements: the flag is cleared in both the condition and
                    // the checkbox, which OnClickProcessType hides for Start.
                    if (ProcessType == DelinquencyProcessType.Start)
                    {
                        m_DelinquencyRunConfig.AutoDecrementAccounts = NullDefault.BoolDefault;
                        result = result + SetControlValueContaining(m_AUTODECREMENTACCOUNTSCheckBox, NullDefault.BoolDefault);
                    }
                    else
                    {
                        // Any other process takes the checkbox state as AutoDecrementAccounts.
                        result = result + GetFormControlValue(m_AUTODECREMENTACCOUNTSCheckBox, ref bControlValue);
                        if (result.IsSuccess)
                        {
                            m_DelinquencyRunConfig.AutoDecrementAccounts = bControlValue;
                        }
                    }
                }

                if (result.IsSuccess)
                {
                    // RunBy records the current user's employee id, or "****" when that id is
                    // blank after trimming.
                    m_DelinquencyRunConfig.RunBy = CurrentUser.Employee.EmployeeID.Trim().Equals(NullDefault.StringDefault) ? m_SpecialCodeParameterNotUsed : CurrentUser.Employee.EmployeeID;

                    // Saved only on full success, so a failed validation leaves the previous
                    // condition in state.
                    SaveStateValue(m_SVDELINQUENCYRUNTASKCONDITION,
                                    m_DelinquencyRunConfig);
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the condition from state under the given key. A missing entry gives null and a
        /// NULLComponent error, which the callers check before using the field.
        /// </summary>
        private Result GetDelinquencyRunStateValue(string p_sValueType,
                                                   out DelinquencyTaskCondition p_objStateValue)
        {
            Result result = Result.Success;
            DelinquencyTaskCondition StateValue = null;

            Object oStateValue = GetStateValue(p_sValueType);
            if (oStateValue != null)
            {
                // The cast relies on only a DelinquencyTaskCondition being saved under this key.
                StateValue = (DelinquencyTaskCondition)oStateValue;
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "StateValue NOT FOUND in GetDelinquencyRunStateValue.");
            }

            p_objStateValue = StateValue;

            return result;
        }

        /// <summary>
        /// Reads a control by its undecorated id and converts the value to int. A missing control
        /// gives NullDefault.IntDefault and a NOTFOUNDControl error, and the ref parameter is
        /// overwritten either way.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref int p_iControlValue)
        {
            Result result = Result.Success;
            int iControlValue = NullDefault.IntDefault;

            Object oControlValue = GetControlValue(GetDecoratedName(p_sControlID));
            if (oControlValue != null)
            {
                iControlValue = Converter.CastToInt(oControlValue);
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_iControlValue = iControlValue;

            return result;
        }

        /// <summary>
        /// Boolean variant: the control value is converted to text and then parsed as a boolean. A
        /// missing control gives NullDefault.BoolDefault.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref bool p_bControlValue)
        {
            Result result = Result.Success;
            bool bControlValue = NullDefault.BoolDefault;

            Object oControlValue = GetControlValue(GetDecoratedName(p_sControlID));
            if (oControlValue != null)
            {
                bControlValue = Converter.StringToBoolean(Converter.CastToString(oControlValue));
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_bControlValue = bControlValue;

            return result;
        }

        /// <summary>
        /// String variant used for every edit box and for the process dropdown.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref string p_sControlValue)
        {
            Result result = Result.Success;
            string sControlValue = NullDefault.StringDefault;

            Object oControlValue = GetControlValue(GetDecoratedName(p_sControlID));
            if (oControlValue != null)
            {
                sControlValue = Converter.CastToString(oControlValue);
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_sControlValue = sControlValue;

            return result;
        }

        /// <summary>
        /// Mirror of GetBillType for meter routes. Keys above 1 are loaded and their RouteId is
        /// returned, while 1 or less yields NullDefault.StringDefault, so no route is shown.
        /// </summary>
        private Result GetRouteId(int p_iRouteKey, out string p_sRouteId)
        {
            Result result = Result.Success;
            string RouteId = NullDefault.StringDefault;

            if (p_iRouteKey > 1)
            {
                IRoute AddressRoute = NewComponent(m_ADDRESSROUTEMoniker, CurrentUser) as IRoute;
                if (AddressRoute != null)
                {
                    AddressRoute.RouteKey = p_iRouteKey;

                    result = result + AddressRoute.LoadByKey();
                    if (result.IsSuccess)
                    {
                        RouteId = AddressRoute.RouteId;
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "AddressRoute LOAD FAILED in GetRouteId.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "AddressRoute is NULL in GetRouteId.");
                }
            }

            p_sRouteId = RouteId;

            return result;
        }

        /// <summary>
        /// Adds one item per DelinquencyProcessType name except toStringNotUsed, using the name as
        /// both value and text, and preselects Reset.
        /// </summary>
        private Result PopulateProcessType()
        {
            Result result = Result.Success;
            DropDownBox ProcessDropDown =
                FindControl(m_PROCESSDropDown) as DropDownBox;

            if (ProcessDropDown != null)
            {
                // For example, if the enum held Start, Reset, UNUSED and toStringNotUsed, the list
                // would show Start, Reset and UNUSED with Reset selected.
                string[] Items = Enum.GetNames(typeof(DelinquencyProcessType));
                foreach (string item in Items)
                {
                    // Each name is parsed back to its value for the comparison, so any name
                    // sharing toStringNotUsed's value is skipped too.
                    if ((DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), item)
                        != DelinquencyProcessType.toStringNotUsed)
                    {
                        ProcessDropDown.Items.Add(new DropDownItem(item, item, NullDefault.StringDefault));

                        if ((DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), item)
                            == DelinquencyProcessType.Reset)
                        {
                            ProcessDropDown.SelectedValue = item;
                        }
                    }
                }
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control ddProcess NOT FOUND in PopulateProcessType.");
            }

            return result;
        }

        /// <summary>
        /// Copies the condition from state into the form. Meter fields come first when licensed,
        /// then process and commit interval, then the enabled and visible states implied by the
        /// process, then bill type and the other codes. Any field that is blank or holds "****" is
        /// skipped.
        /// </summary>
        private Result SetControlValues()
        {
            Result result = Result.Success;

            result = GetDelinquencyRunStateValue(m_SVDELINQUENCYRUNTASKCONDITION,
                                                out m_DelinquencyRunConfig);

            if (result.IsSuccess && m_DelinquencyRunConfig != null)
            {
                bool bLicense;
                // This call also hides the meter boxes when the licence is missing, and in that
                // case their values are not filled in.
                result = result + CheckWaterMeterLicense(out bLicense);
                if (result.IsSuccess)
                {
                    if (bLicense)
                    {
                        string RouteId = NullDefault.StringDefault;
                        result = result + GetRouteId(m_DelinquencyRunConfig.MeterReadingRoute, out RouteId);
                        if (result.IsSuccess && !RouteId.Trim().Equals(NullDefault.StringDefault))
                        {
                            // The route id is set only when the stored key resolved to a non-blank
                            // id.
                            result = result + SetControlValue(m_ADDRESSROUTEEditBox, RouteId);
                        }
                        if (result.IsSuccess
                            && m_DelinquencyRunConfig.MeterReadingCycle != null
                            && !m_DelinquencyRunConfig.MeterReadingCycle.Trim().Equals(m_SpecialCodeParameterNotUsed)
                            && !m_DelinquencyRunConfig.MeterReadingCycle.Trim().Equals(NullDefault.StringDefault))
                        {
                            result = result + SetControlValue(m_ADDRESSCYCLEEditBox, m_DelinquencyRunConfig.MeterReadingCycle);
                        }
                    }
                }

                // The process is written to the dropdown only when it holds a real name, leaving
                // the preselected Reset otherwise.
                if (result.IsSuccess
                    && m_DelinquencyRunConfig.Process != null
                    && !m_DelinquencyRunConfig.Process.Trim().Equals(NullDefault.StringDefault)
                    && !m_DelinquencyRunConfig.Process.Trim().Equals(m_SpecialCodeParameterNotUsed))
                {
                    result = result + SetControlValue(m_PROCESSDropDown,
                                                        m_DelinquencyRunConfig.Process);
                }

                if (result.IsSuccess)
                {
                    // The commit interval is always written, including NullDefault.IntDefault when
                    // the server settings gave none.
                    result = result + SetControlValue(m_COMMITINTERVALEditBox,
                                                        m_DelinquencyRunConfig.CommitInterval);
                }

                if (result.IsSuccess)
                {
                    string sControlValue = NullDefault.StringDefault;
                    // The process is read back from the dropdown rather than from the condition,
                    // so an unset process falls back to the preselected Reset.
                    result = result + GetFormControlValue(m_PROCESSDropDown, ref sControlValue);

                    if (result.IsSuccess)
                    {
                        // Start hides the checkbox and enables the filters, Reset leaves the
                        // controls as they are, and any other process disables the filters. For
                        // example, a saved UNUSED process shows the filters disabled.
                        if ((DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), sControlValue) == DelinquencyProcessType.Start)
                        {
                            result = result + Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_AUTODECREMENTACCOUNTSCheckBox), "visible", false));
                            result = result + SetParameterControlsEnabled(true);
                        }
                        else
                        {
                            if ((DelinquencyProcessType)Enum.Parse(typeof(DelinquencyProcessType), sControlValue) != DelinquencyProcessType.Reset)
                            {
                                result = result + SetParameterControlsEnabled(false);
                            }

                            // The checkbox is set only when the saved flag differs from
                            // NullDefault.BoolDefault; the end of this method sets it again under
                            // the same test.
                            if (m_DelinquencyRunConfig.AutoDecrementAccounts != NullDefault.BoolDefault)
                            {
                                result = result + SetControlValue(m_AUTODECREMENTACCOUNTSCheckBox, m_DelinquencyRunConfig.AutoDecrementAccounts);
                            }
                        }
                    }
                }

                if (result.IsSuccess)
                {
                    string BillType = NullDefault.StringDefault;
                    // Bill type is stored as a key, so GetBillType turns it back into its code
                    // before display.
                    result = result + GetBillType(m_DelinquencyRunConfig.BillType, out BillType);
                    if (result.IsSuccess && !BillType.Trim().Equals(NullDefault.StringDefault))
                    {
                        result = result + SetControlValue(m_BILLTYPEEditBox, BillType);
                    }
                }

                if (result.IsSuccess
                    && m_DelinquencyRunConfig.AccountClass != null
                    && !m_DelinquencyRunConfig.AccountClass.Trim().Equals(m_SpecialCodeParameterNotUsed)
                    && !m_DelinquencyRunConfig.AccountClass.Trim().Equals(NullDefault.StringDefault))
                {
                    result = result + SetControlValue(m_ACCOUNTCLASSEditBox, m_DelinquencyRunConfig.AccountClass);
                }

                if (result.IsSuccess
                    && m_DelinquencyRunConfig.AccountArea != null
                    && !m_DelinquencyRunConfig.AccountArea.Trim().Equals(m_SpecialCodeParameterNotUsed)
                    && !m_DelinquencyRunConfig.AccountArea.Trim().Equals(NullDefault.StringDefault))
                {
                    result = result + SetControlValue(m_ACCOUNTAREAEditBox, m_DelinquencyRunConfig.AccountArea);
                }

                if (result.IsSuccess
                    && m_DelinquencyRunConfig.Group != null
                    && !m_DelinquencyRunConfig.Group.Trim().Equals(m_SpecialCodeParameterNotUsed)
                    && !m_DelinquencyRunConfig.Group.Trim().Equals(NullDefault.StringDefault))
                {
                    result = result + SetControlValue(m_GROUPEditBox, m_DelinquencyRunConfig.Group);
                }

                if (result.IsSuccess
                    && m_DelinquencyRunConfig.Subgroup != null
                    && !m_DelinquencyRunConfig.Subgroup.Trim().Equals(m_SpecialCodeParameterNotUsed)
                    && !m_DelinquencyRunConfig.Subgroup.Trim().Equals(NullDefault.StringDefault))
                {
                    result = result + SetControlValue(m_SUBGROUPEditBox, m_DelinquencyRunConfig.Subgroup);
                }

                if (result.IsSuccess
                    && m_DelinquencyRunConfig.BillingCycle != null
                    && !m_DelinquencyRunConfig.BillingCycle.Trim().Equals(m_SpecialCodeParameterNotUsed)
                    && !m_DelinquencyRunConfig.BillingCycle.Trim().Equals(NullDefault.StringDefault))
                {
                    result = result + SetControlValue(m_CYCLEEditBox, m_DelinquencyRunConfig.BillingCycle);
                }

                if (result.IsSuccess
                    && m_DelinquencyRunConfig.AutoDecrementAccounts != NullDefault.BoolDefault)
                {
                    result = result + SetControlValue(m_AUTODECREMENTACCOUNTSCheckBox, m_DelinquencyRunConfig.AutoDecrementAccounts);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the server's batch settings for this task section and copies CommitNumber into the
        /// condition's CommitInterval. An empty settings table leaves CommitInterval unchanged,
        /// while a non-empty table without CommitNumber is an error. The field must already hold a
        /// condition.
        /// </summary>
        private Result SetDelinquencyRunTaskServerDetail()
        {
            Result result = Result.Success;

            IDelinquencyRun DelinquencyRun = NewComponent(m_DELINQUENCYRUNMoniker, CurrentUser) as IDelinquencyRun;

            if (DelinquencyRun != null)
            {
                System.Collections.Hashtable DelinquencyRunTaskConfigInfo =
                    new System.Collections.Hashtable();

                result = result + DelinquencyRun.GetBillingBatchManagerConfigInfo(
                    m_DELINQUENCYRUNTASKXMLNode, ref DelinquencyRunTaskConfigInfo);

                if (DelinquencyRunTaskConfigInfo.Count > 0)
                {
                    Object oCommitNumber = DelinquencyRunTaskConfigInfo["CommitNumber"];
                    if (oCommitNumber != null)
                    {
                        m_DelinquencyRunConfig.CommitInterval = Converter.CastToInt(oCommitNumber);
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyInterval is NULL in GetDelinquencyRunTaskServerDetail.");
                    }
                }
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Task is NULL in GetDelinquencyRunTaskServerDetail.");
            }

            return result;
        }

        /// <summary>
        /// Fills every condition field with its starting value. Blanks come from the NullDefault
        /// values, key 1 is used for bill type, route and run key, and the status is "active".
        /// Server settings may then override CommitInterval before the condition is saved to state.
        /// </summary>
        private Result SetDelinquencyTaskConditionInitialValues()
        {
            Result result = Result.Success;

            if (m_DelinquencyRunConfig != null)
            {
                m_DelinquencyRunConfig.CommitInterval = NullDefault.IntDefault;
                m_DelinquencyRunConfig.Status = "active";
                m_DelinquencyRunConfig.RunBy = NullDefault.StringDefault;

                m_DelinquencyRunConfig.AccountsProcessed = NullDefault.DoubleDefault;
                // DelinquencyRunKey starts at 1, the same no-record key used for bill type and
                // route.
                m_DelinquencyRunConfig.DelinquencyRunKey = 1;
                m_DelinquencyRunConfig.Process = NullDefault.StringDefault;
                m_DelinquencyRunConfig.BillType = 1;
                m_DelinquencyRunConfig.AccountClass = NullDefault.StringDefault;
                m_DelinquencyRunConfig.AccountArea = NullDefault.StringDefault;
                m_DelinquencyRunConfig.Group = NullDefault.StringDefault;
                m_DelinquencyRunConfig.Subgroup = NullDefault.StringDefault;
                m_DelinquencyRunConfig.BillingCycle = NullDefault.StringDefault;
                m_DelinquencyRunConfig.MeterReadingRoute = 1;
                m_DelinquencyRunConfig.MeterReadingCycle = NullDefault.StringDefault;
                m_DelinquencyRunConfig.AutoDecrementAccounts = NullDefault.BoolDefault;

                result = SetDelinquencyRunTaskServerDetail();

                // The condition is saved even if the server lookup failed, so later reads still
                // find it in state.
                SaveStateValue(m_SVDELINQUENCYRUNTASKCONDITION,
                                m_DelinquencyRunConfig);
            }
            else
            {
                result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRunConfig is NULL in SetDelinquencyTaskConditionInitialValues.");
            }

            return result;
        }

        /// <summary>
        /// Turns a message id into a localized message when the string table exists, then returns
        /// an Information result carrying the given code and that text. If the lookup fails, the
        /// failure is returned instead. With no string table, the id itself is used as the text.
        /// </summary>
        private Result ShowErrorMessage(int p_iErrorCode, string p_sMessageId)
        {
            Result result = Result.Success;

            if (ServerApplication.Strings != null)
            {
                // p_sMessageId is passed by ref, so this call can replace it with the text used in
                // the result below.
                result = result + ServerApplication.Strings.LoadLocalString(ref p_sMessageId,
                    this, p_sMessageId);
            }
            if (result.IsSuccess)
            {
                result = new Result(p_iErrorCode, ResultSeverity.Information, p_sMessageId);
            }

            return result;
        }

        /// <summary>
        /// Checks a typed area code by loading it, and a blank code passes without a load. No match
        /// adds the InvalidAccountArea message with code 300, a load failure adds FAILEDLoad, and a
        /// component of the wrong type adds NULLComponent.
        /// </summary>
        private Result ValidateAccountArea(string p_sControlValue)
        {
            Result result = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IArea Area = NewComponent(m_ACCOUNTAREAMoniker, CurrentUser) as IArea;
                if (Area != null)
                {
                    Area.Code = p_sControlValue;

                    // The load result replaces the initial Success, so a found code returns
                    // exactly what LoadByKey returned.
                    result = Area.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // An unknown code shows up as a successful load with no data. It is
                        // reported through ShowErrorMessage rather than as a load failure.
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidAccountArea, "InvalidAccountArea");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "AccountArea LOAD FAILED in ValidateAccountArea.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "AccountArea is NULL in ValidateAccountArea.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as ValidateAccountArea for account classes, reporting code 400 when no
        /// class matches.
        /// </summary>
        private Result ValidateAccountClass(string p_sControlValue)
        {
            Result result = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IClass AccountClass = NewComponent(m_ACCOUNTCLASSMoniker, CurrentUser) as IClass;
                if (AccountClass != null)
                {
                    AccountClass.Code = p_sControlValue;

                    result = AccountClass.LoadByKey();
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidAccountClass, "InvalidAccountClass");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "AccountClass LOAD FAILED in ValidateAccountClass.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "AccountClass is NULL in ValidateAccountClass.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as ValidateAccountArea for account groups, reporting code 700 when no group
        /// matches.
        /// </summary>
        private Result ValidateAccountGroup(string p_sControlValue)
        {
            Result result = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IAccountGroup AccountGroup = NewComponent(m_ACCOUNTGROUPMoniker, CurrentUser) as IAccountGroup;
                if (AccountGroup != null)
                {
                    AccountGroup.Code = p_sControlValue;

                    result = AccountGroup.LoadByKey();
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidAccountGroup, "InvalidAccountGroup");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "AccountGroup LOAD FAILED in ValidateAccountGroup.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "AccountGroup is NULL in ValidateAccountGroup.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as ValidateAccountArea for meter reading cycles, reporting code 500 when no
        /// cycle matches.
        /// </summary>
        private Result ValidateAddressCycle(string p_sControlValue)
        {
            Result result = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IReadingCycle AddressCycle = NewComponent(m_ADDRESSCYCLEMoniker, CurrentUser) as IReadingCycle;
                if (AddressCycle != null)
                {
                    AddressCycle.Code = p_sControlValue;

                    result = AddressCycle.LoadByKey();
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidAddressCycle, "InvalidAddressCycle");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "AddressCycle LOAD FAILED in ValidateAddressCycle.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "AddressCycle is NULL in ValidateAddressCycle.");
                }
            }

            return result;
        }

        /// <summary>
        /// Works like the other validators but loads by route id and also returns the route's key.
        /// The key is 1 when the text is blank or unmatched or the load fails; for example, an
        /// unknown route id yields key 1 plus the InvalidAddressRoute message.
        /// </summary>
        private Result ValidateAddressRoute(string p_sControlValue, ref int p_iAddressRouteKey)
        {
            Result result = Result.Success;
            int iAddressRouteKey = 1;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IRoute AddressRoute = NewComponent(m_ADDRESSROUTEMoniker, CurrentUser) as IRoute;
                if (AddressRoute != null)
                {
                    AddressRoute.RouteId = p_sControlValue;

                    result = AddressRoute.LoadByID();
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidAddressRoute, "InvalidAddressRoute");
                        }
                        else
                        {
                            // The key comes from the loaded record, so GetControlValues stores a
                            // key rather than the typed id.
                            iAddressRouteKey = AddressRoute.RouteKey;
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "AddressRoute LOAD FAILED in ValidateAddressRoute.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "AddressRoute is NULL in ValidateAddressRoute.");
                }
            }

            p_iAddressRouteKey = iAddressRouteKey;

            return result;
        }

        /// <summary>
        /// Same pattern as ValidateAccountArea for billing cycles, reporting code 200 when no cycle
        /// matches.
        /// </summary>
        private Result ValidateBillingCycle(string p_sControlValue)
        {
            Result result = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                ICycle BillingCycle = NewComponent(m_BILLINGCYCLEMoniker, CurrentUser) as ICycle;
                if (BillingCycle != null)
                {
                    BillingCycle.Code = p_sControlValue;

                    result = BillingCycle.LoadByKey();
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidBillingCycle, "InvalidBillingCyle");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "BillingCyle LOAD FAILED in ValidateBillingCycle.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillingCycle is NULL in ValidateBillingCycle.");
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up bill types for the typed text and returns the key of the first entry. A blank,
        /// unmatched or failed lookup leaves key 1.
        /// </summary>
        private Result ValidateBillType(string p_sControlValue, ref int p_iBillTypeKey)
        {
            Result result = Result.Success;
            int iBillTypeKey = 1;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IBillTypeCollection BillTypes = NewComponent(m_BILLTYPESMoniker, CurrentUser) as IBillTypeCollection;
                if (BillTypes != null)
                {
                    // Only bill types with status ACTIVE are searched, so an inactive code is
                    // reported as InvalidBillType.
                    result = BillTypes.LoadBillTypes(p_sControlValue, "ACTIVE");
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidBillType, "InvalidBillType");
                        }
                        else
                        {
                            // If the collection holds more than one entry, only the first is used.
                            IBillType BillType = (IBillType)BillTypes[0];
                            if (BillType != null)
                            {
                                iBillTypeKey = BillType.BillTypeKey;
                            }
                            else
                            {
                                result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillType is NULL in ValidateBillType.");
                            }
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "BillTypes LOAD FAILED in ValidateBillType.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillTypes is NULL in ValidateBillType.");
                }
            }

            // Always assigned, so callers get 1 whenever no key was resolved.
            p_iBillTypeKey = iBillTypeKey;

            return result;
        }

        /// <summary>
        /// Same pattern as ValidateAccountArea for subgroups, reporting code 800 when no subgroup
        /// matches.
        /// </summary>
        private Result ValidateSubGroup(string p_sControlValue)
        {
            Result result = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                ISubGroup SubGroup = NewComponent(m_SUBGROUPMoniker, CurrentUser) as ISubGroup;
                if (SubGroup != null)
                {
                    SubGroup.Code = p_sControlValue;

                    result = SubGroup.LoadByKey();
                    if (result.IsSuccess)
                    {
                        if (result.IsNoDataFound)
                        {
                            result = result + ShowErrorMessage(m_iInvalidSubgroup, "InvalidSubgroup");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "Subgroup LOAD FAILED in ValidateSubgroup.");
                    }
                }
                else
                {
                    result = result + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Subgroup is NULL in ValidateSubgroup.");
                }
            }

            return result;
        }
    }
}
