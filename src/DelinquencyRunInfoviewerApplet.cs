using System;
using System.Web.UI;
using System.ComponentModel;
using System.Data;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Business;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Localization;
using Welririx.Core.ServerTasksScheduling;
using Welririx.UI.Web.Controls;
using Welririx.Billing.BillingCommon;

namespace Welririx.Billing
{
	//====================================================================================================
	/// <summary>
	/// An Applet that Displays a Delinquency Run
	/// </summary>
	//====================================================================================================
	public class DelinquencyRunInfoviewerApplet : InfoViewerApplet
	{
		/// <summary>ResultCodes used by Applet</summary>
		public struct AppletResultCodes
		{
			/// <summary>Component is Null</summary>
			public const long NULLComponent = 1;
			/// <summary>Exception during Import process</summary>
			public const long EXCEPTIONSystem = 3;
			/// <summary>control is not found</summary>
			public static long	NOTFOUNDControl		= 0;
			/// <summary>data not found ( table )</summary>
			public const long NOTFOUNDData = 4;
			/// <summary>Load function failed</summary>
			public const long FAILEDLoad = 5;
			/// <summary>Generic failure code</summary>
			public const long FAILGeneric = 6;
			/// <summary>Invalid Delinquency Run Key</summary>
			public static long	INVALIDDelinquencyRunKey = 2;
		} //end of struct AppletResultCodes

		#region member variables

		private const string m_DELINQUENCYRUN = "DELINQUENCYRun";
		private const string m_DELINQUENCYRUNMoniker = "Welririx.Billing.DelinquencyRun";
		private const string m_USEREXCEPTIONMoniker = "Welririx.Core.BatchProcessing.UserExceptionCollection";
		private const string m_ACCOUNTMoniker = "Welririx.Billing.Account"; 
		private const string m_DELINQUENCYRUNINFOVIEWERPage = "DelinquencyRunInfoviewer.aspx";
		private const string m_DELINQUENCYRUNSTATUSPage = "DelinquencyRunInfoviewerStatusTab.ascx";
		private const string m_DELINQUENCYRUNEXCEPTIONSPage = "DelinquencyRunInfoviewerExceptionTab.ascx";
		private const string m_DELINQUENCYRUNACCOUNTSPage = "DelinquencyRunInfoviewerAccountTab.ascx";
		private const string m_DELINQUENCYRUNLOGSPage = "DelinquencyRunInfoviewerLogTab.ascx";
		private const string m_SVCURRENTTAB = "CurrentTab";
		private const string m_STATUSTAB = "Status";
		private const string m_EXCEPTIONSTAB = "Exception";
		private const string m_ACCOUNTSTAB = "Accounts";
		private const string m_LOGSTAB = "Log";
		private const string m_DELINQUENCYTabPane = "tpDelinquencyRun";
		private const string m_EXCEPTIONSGrid = "grdException";
		private const string m_OVERALLRUNTIMELabel = "lblOverAllRunTime";
		private const string m_DELINQUENCYPROCESSTYPELabel = "lblDelinquencyProcessType";
		private const string m_DETAILSGroupArea = "gaDetails";
		private const string m_STATUSGroupArea = "gaStatus";
		private const string m_EXCEPTIONSGroupArea = "gaExceptions";
		private const string m_ADDRESSCYCLEEditBox = "ebWaterMeterCycle";
		private const string m_ADDRESSROUTEEditBox = "ebWaterMeterAddressRoute";
		private const string m_CONTROL_AutoDecrementAndResolve = "chkAutoDecrementAndResolve";
		private const string _SortAsc = " ORDER BY {0} ASC";
		private const string _SortDesc = " ORDER BY {0} DESC ";
		private const string _PROCESSMETHOD_ControlID = "rbProcessingMethod";
		

		private const string m_USEREXCEPTIONGRID = "grdException";
		private const string m_SYSTEMEXCEPTIONGRID = "grdSystemExceptions";
		private const string m_ACCOUNTSGRID = "grdAccounts";
		private const string m_BATCHLOGGRID = "grdBatchLog";
		private const int m_iHEIGHT = 650;
		private const int m_iWIDTH = 800;
		private const string m_CANCEL_ControlId = "btnCancel";

		#endregion //member variables

		#region methods

		/// <summary>
		/// Create a new DelinquencyRunInfoviewerApplet
		/// </summary>
		//=========================================================================================
		public DelinquencyRunInfoviewerApplet():base()
		{
			/// Nothing to do here this is just the contruction of the class
		} //end of DelinquencyRunInfoviewerApplet()
        
		/// <summary>
		/// Gets the PageUrl
		/// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/"+m_DELINQUENCYRUNINFOVIEWERPage;
            }
        } //end of PageUrl

		/// <summary>
		/// Set the default values of the components on this applet
		/// </summary>
		/// <returns>
		///		A Result object with the status of the performed actions
		/// </returns>
        //=========================================================================================
		protected override Result SetDefaultValues()
		{
			Result lastResult = Result.Success;
			lastResult += base.SetDefaultValues();
			if(lastResult.IsSuccess)
			{
				// Registers the run component under the ID that every GetByID call in this applet
				// uses. Without this registration those lookups return null.
				CompList.Add(m_DELINQUENCYRUNMoniker, m_DELINQUENCYRUN);
			} // end of if(lastResult.IsSuccess)

			return lastResult;
		} //end of SetDefaultValues()

		/// <summary>
		/// Cleans up remaining state settings
		/// </summary>
        //=========================================================================================
		protected override void CleanUpStateSettings()
		{
			// delete state settings on clean
			base.CleanUpStateSettings();
			// Clears the saved current tab so that a later viewer does not reuse the tab state
			// from this one.
			ClearStateValue(m_SVCURRENTTAB);
		}

		/// <summary>
		///  Displays the Delinquency Run InfoViewer.
		/// </summary>
		/// <param name="p_iDelinquencyRunKey">The Delinquency Run's key</param>
		/// <returns>Result object with status of the method, true if successful otherwise false</returns>
        //=========================================================================================
		public Result InitView(int p_iDelinquencyRunKey)
		{
			return InitView(p_iDelinquencyRunKey, true);
		}

		/// <summary>
		///  Displays the Delinquency Run InfoViewer with a specified DelinquencyRun key.
		/// </summary>
		/// <param name="p_iDelinquencyRunKey">The Delinquency Run's key</param>
		/// <param name="enableInfoViewer">To enable or disable the info viewer buttons</param>
		/// <returns>Result object with status of the method, true if successful otherwise false</returns>
        //=========================================================================================
		public Result InitView(int p_iDelinquencyRunKey, bool enableInfoViewer)
		{
			// iDelinquencyRunKey - will be the ValKey1, this is usually the <components>_ID column in the
			//							underlying table. Like for example "Delinquency_ID" would be the DelinquencyRunKey

			Result lastResult = Result.Success;

			if (enableInfoViewer)
			{
				// When enableInfoViewer is false the info viewer is not initialised. The run
				// component must then already be in CompList, or a NULLComponent error is
				// returned.
				lastResult += InitInfoViewer(p_iDelinquencyRunKey, m_DELINQUENCYRUN);
			}

			if(lastResult.IsSuccess)
			{
				IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
				if (delinquencyRun != null)
				{
					// Only keys greater than 1 open the window. A key of 0 or 1 is reported as
					// INVALIDDelinquencyRunKey and no window is opened.
					if(p_iDelinquencyRunKey > 1)
					{				
						if(lastResult.IsSuccess)
						{
							delinquencyRun.DelinquencyRunKey = p_iDelinquencyRunKey;
							// The key is stored on the component before the window opens, so that
							// InitialLoad can load this run with LoadByKey.
							lastResult += OpenWindow(PageUrl, m_iWIDTH, m_iHEIGHT);
						}
					} // end of if(iDelinquencyRunKey > 1)
					else
						lastResult += new Result(this, AppletResultCodes.INVALIDDelinquencyRunKey, ResultSeverity.Error, "Not a valid Delinquency Run Key in InitView().");
				} // end of if (delinquencyRun != null)
				else
					lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,"Delinquency Run component is null in InitView().");
			} // end of if(lastResult.IsSuccess)

			return lastResult;
		} //end of InitView()

		/// <summary>
		/// Initial up the applet for display
		/// </summary>
		/// <returns>A Result type with the status of the load</returns>
        //=========================================================================================
		protected override Result InitialLoad()
		{
			Result lastResult = Result.Success;

			lastResult += base.InitialLoad();

			if (lastResult.IsSuccess)
			{
				IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
				if (delinquencyRun != null)
				{
					// The run must load successfully before the Cancel state is decided, because
					// IsProcessing comes from the loaded data.
					lastResult += delinquencyRun.LoadByKey();

					// The Exceptions tab is shown only when the loaded run has exceptions.
					if (lastResult.IsSuccess)
						lastResult += CheckForExceptions(delinquencyRun);

					if (lastResult.IsSuccess)
					{
						// A run that is not processing cannot be cancelled, so the Cancel button
						// is disabled on first load.
						if (!delinquencyRun.IsProcessing)
						{
							lastResult += DisableNavigationButton(m_CANCEL_ControlId, true);
						}                        
					}
				} // end of if (delinquencyRun != null)
				else
					lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Delinquency Run Key is null in InitialLoad().");
			} // end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of InitialLoad()

		/// <summary>
		/// Initial up the applet for display
		/// </summary>
		/// <param name="id">Hidden Key</param>
		/// <returns>A Result type with the status of the load</returns>
        //=========================================================================================
		protected override Result InitialLoad(string id)
		{
			return base.InitialLoad(id);
		}

		/// <summary>
		/// This method decides whether there are any exceptions and sets the 'Exception' tab visible or invisible according to that.
		/// </summary>
		/// <param name="objDelinquencyRun">The Delinquency Run whose exceptions are to be checked.</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result CheckForExceptions(IDelinquencyRun objDelinquencyRun)
		{
			// lastResult
			Result	lastResult = Result.Success;

			// Get the Delinquency exception Table
			DataTable dtRunExceptions = objDelinquencyRun.LoadUserExceptions();

			// Get the Delinquency System Exception Table
			IBatchProcessingLogCollection delinquencySystemExceptionColl = objDelinquencyRun.LoadSystemExceptions();

			// if no exceptions are found, hide the Exception tab
			if (delinquencySystemExceptionColl.Count == 0 && (dtRunExceptions == null || dtRunExceptions.Rows.Count == 0))
				lastResult += Page.AddCommand(new CmdShowTab(m_DELINQUENCYTabPane, "tabExceptions", false));
			else
				lastResult +=  Page.AddCommand(new CmdShowTab(m_DELINQUENCYTabPane, "tabExceptions", true));

			return lastResult;
		} // end of CheckForExceptions(DelinquencyRun objDelinquencyRun)

		/// <summary>
		/// Called by the tool bar Next button; displays the next Delinquency Run
		/// </summary>
		/// <param name="p_objDelinquencyRunKey">The key of the clicked Delinquency Run</param>
		/// <param name="p_bWindowClosed">Whether the info viewer window is open or not</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public override Result InfoNextButtonClicked(object p_objDelinquencyRunKey, bool p_bWindowClosed)
		{
			// result
			Result	lastResult = Result.Success;
			Int32 iKey;

			if(p_objDelinquencyRunKey != null)
			{
				lastResult += base.InfoNextButtonClicked(p_objDelinquencyRunKey, p_bWindowClosed);
			}
			else
				lastResult += new Result(this, AppletResultCodes.INVALIDDelinquencyRunKey, ResultSeverity.Error, "Not a valid Delinquency Run Key in InfoNextButtonClicked().");

			if (lastResult.IsSuccess)
			{
				// Get the next Delinquency Run key
				iKey = Converter.CastToInt(p_objDelinquencyRunKey);

				// Check for valid Delinquency Run key
				if (iKey > 0)
				{
					// Display Delinquency Run information
					lastResult += DisplaySelectedDelinquencyRunInformation(iKey);

					// Marks the results to be applied to the open viewer window.
					PerformToWindow = true;
				} // end of if(iKey > 0)
			} // end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of InfoNextButtonClicked()

		/// <summary>
		/// Called by the tool bar Prev button; displays the previous Delinquency Run
		/// </summary>
		/// <param name="p_objDelinquencyRunKey">The key of the clicked Delinquency Run</param>
		/// <param name="p_bWindowClosed">Whether the info viewer window is open or not</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public override Result InfoPreviousButtonClicked(object p_objDelinquencyRunKey, bool p_bWindowClosed)
		{
			// result
			Result	lastResult = Result.Success;
			Int32		iKey;

			if(p_objDelinquencyRunKey != null)
				lastResult += base.InfoPreviousButtonClicked(p_objDelinquencyRunKey, p_bWindowClosed);
			else
				lastResult += new Result(this, AppletResultCodes.INVALIDDelinquencyRunKey, ResultSeverity.Error, "Not a valid Delinquency Run Key in InfoPreviousButtonClicked().");

			if (lastResult.IsSuccess)
			{
				// Get the previous Delinquency Run key
				iKey = Converter.CastToInt(p_objDelinquencyRunKey);

				// Check for valid Delinquency Run key
				if (iKey > 0)
				{
					// Display Delinquency Run information
					lastResult += DisplaySelectedDelinquencyRunInformation(iKey);

					PerformToWindow = true;
				} // end of if(iKey > 0)
			} // end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of InfoPreviousButtonClicked()

		/// <summary>
		/// This method does nothing; the tabs are already loaded.  This is here just in case
		/// it is ever needed to be called, it will no result in an exception
		/// </summary>
		/// <param name="p_objKeys">Parameter list</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result DummyTabFill(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;		
			return lastResult;
		} //end of DummyTabFill()

		/// <summary>
		/// Called when the Status tab is clicked
		/// </summary>
		/// <param name="p_objKeys">Click parameters</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result OnClickStatusTab(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// render the Status tab
			if(p_objKeys != null)
				lastResult += RenderStatusTab(p_objKeys);
			return lastResult;
		} //end of OnClickStatusTab()

		/// <summary>
		/// Called when the Exception tab is clicked
		/// </summary>
		/// <param name="p_objKeys">Click parameters</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result OnClickExceptionTab(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// render the Exception tab
			if(p_objKeys != null)
				lastResult += RenderExceptionTab(p_objKeys);
			
			return lastResult;
		} //end of OnClickExceptionTab()

		/// <summary>
		/// Called when the Accounts tab is clicked
		/// </summary>
		/// <param name="p_objKeys">Click parameters</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result OnClickAccountsTab(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// render the account tab
			if(p_objKeys != null)
				lastResult += RenderAccountsTab(p_objKeys);
			return lastResult;
		} //end of OnClickAccountsTab()

		/// <summary>
		/// Called when the Batch Log tab is clicked
		/// </summary>
		/// <param name="keys">Click parameters</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result OnClickBatchLogTab(params Object[] keys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// render the Batch Log tab
			if (keys != null)
				lastResult += RenderBatchLogTab(keys);
			
			return lastResult;
		} //end of OnClickBatchLogTab()

		/// <summary>
		/// Halts/cancels the delinquency run if cancel was clicked and yes was clicked on the conformation
		/// </summary>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result OnClickCancel()
		{
			// lastResult
			Result lastResult = Result.Success;

			// the cancel confirmation text
			string	sCancelConfirmation		= ServerApplication.Strings.LoadLocalString("CancelProcess", this);

			// open to confirm the cancel
			lastResult = OpenMessageBox(sCancelConfirmation, new EventDelegate(OnConfirmationCancel),
										CmdShowMessageBox.MessageBoxButton.YesNo);

			return lastResult;
		} //end of OnClickCancel()

		/// <summary>
		/// Processes the results of the cancel conformation box
		/// </summary>
		/// <param name="keys">values from the messagebox (yes or no)</param>
		/// <returns>Result object with status of the method, Success if successful</returns>
        //=========================================================================================
		public Result OnConfirmationCancel(params Object[] keys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// Only a first value of "Yes" from the Yes/No box halts the run. Any other answer, or
			// no values, does nothing.
			if (keys.Length > 0 && keys[0].ToString().Equals("Yes"))
			{
				lastResult += HaltDelinquencyRun();

				if (lastResult.IsSuccess)
				{
					// The Cancel button is disabled only after a successful halt, so it stays
					// available when the halt fails.
					lastResult += DisableNavigationButton(m_CANCEL_ControlId, true);
				}
			}

			return lastResult;
		} //end of OnConfirmationCancel()

		#region BindGrid
		/// <summary>
		/// Binds the Grid with specified data
		/// </summary>
		/// <param name="p_sGridName">Name of the dht grid</param>
		/// <param name="p_dtData">The Data</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result BindGrid(string p_sGridName, Object p_dtData)
		{
			// lastResult
			Result lastResult = Result.Success;
		
			Grid grid = FindControl(p_sGridName) as Grid;
			if (grid != null)
			{
				// Returns NOTFOUNDControl when no Grid with the given name exists, and the data is
				// then not bound.
				lastResult += grid.AddData(p_dtData);
			} // end of if (grid != null)
			else
				lastResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Grid control not found in BindGrid().");

			return lastResult;
		} //end of BindGrid()
		#endregion // Bind Grid

		#region Add Text Template
		/// <summary>
		/// Adds a Text Template in the Dynamic GUI
		/// </summary>
		/// <param name="dynamicGui">the DynamicGui class object</param>
		/// <param name="textTemplateId">The Id for the Text Template to be added</param>
		/// <param name="labelId">The Id of the label that has to be added along with that Text Template</param>
		/// <param name="labelText">The Label text</param>
		/// <param name="groupAreaId">The group area where the Text Template is to be added</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result AddDelinquencyTextTemplate(DynamicGUI dynamicGui, string textTemplateId, string labelId, 
												  string labelText, string groupAreaId)
		{			
			return AddDelinquencyTextTemplate(dynamicGui, textTemplateId, labelId, labelText, groupAreaId, NullDefault.StringDefault);
		} // end of AddDelinquencyTextTemplate(DynamicGUI dynamicGui, string textTemplateId, string labelId, 

		/// <summary>
		/// Adds a Text Template in the Dynamic GUI
		/// </summary>
		/// <param name="dynamicGui">the DynamicGui class object</param>
		/// <param name="textTemplateId">The Id for the Text Template to be added</param>
		/// <param name="labelId">The Id of the label that has to be added along with that Text Template</param>
		/// <param name="labelText">The Label text</param>
		/// <param name="groupAreaId">The group area where the Text Template is to be added</param>
		/// <param name="toolTip">The tool tip for the Text Template</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result AddDelinquencyTextTemplate(DynamicGUI dynamicGui, string textTemplateId, string labelId, 
												  string labelText, string groupAreaId, string toolTip)
		{
			// lastResult
			Result lastResult = Result.Success;

			// The label is added while the parent is the new template, so the label is nested
			// inside it. The parent is then reset to the group area so that the next template is
			// added beside this one, not inside it.
			lastResult += dynamicGui.AddTextTemplate(textTemplateId, "{0}", m_iHEIGHT, true);
			dynamicGui.SetParent(textTemplateId);
			lastResult += dynamicGui.AddLabel(labelId, labelText, NullDefault.StringDefault, true, DynamicGUI.ControlAlignment.Left, false, 330, toolTip);
			dynamicGui.SetParent(groupAreaId);

			return lastResult;
		} //end of AddDelinquencyTextTemplate()

		/// <summary>
		/// Adds a Text Template in the Dynamic GUI with a Label (in different columns)
		/// </summary>
		/// <param name="dynamicGui">the DynamicGui class object</param>
		/// <param name="isBullet">whether the Text Template should have a bullet or not</param>
		/// <param name="textTemplateId">The Id for the Text Template to be added</param>
		/// <param name="labelText">The label text</param>
		/// <param name="groupAreaId">The group area where the Text Template is to be added</param>
		/// <param name="toolTip">The tool tip for the Text Template</param>
		/// <param name="width">The width of the Text Template</param>
		/// <param name="column">The column to which this Text Template should be added</param>
		/// <param name="row">The row to which this Text Template should be added</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result AddTextTemplateWithLabel(DynamicGUI dynamicGui, bool isBullet, string textTemplateId, string labelText, string groupAreaId, string toolTip, int width, int column, int row)
		{
			Result lastResult = Result.Success;

			// The template is made 30 wider than its label; a width of 400 gives a template of
			// 430.
			lastResult += dynamicGui.AddTextTemplate(textTemplateId, "{0}", width + 30, isBullet, column, row);
			dynamicGui.SetParent(textTemplateId);
			// The label ID is the template ID with "lbl" in front, so each template ID must be
			// unique within the group area.
			lastResult += dynamicGui.AddLabel("lbl" + textTemplateId, labelText, string.Empty, true, DynamicGUI.ControlAlignment.Left, false, width, toolTip);
			dynamicGui.SetParent(groupAreaId);
			return lastResult;
		} //end of AddTextTemplateWithLabel()
		#endregion // Add Text Template

		#region RenderStatusGroupArea
		/// <summary>
		/// Render the Status GroupArea for given Delinquency Run
		/// </summary>
		/// <param name="p_objDelinquencyRun">The Delinquency Run which has to be displayed in Status group area</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderStatusGroupArea(IDelinquencyRun p_objDelinquencyRun)
		{
			// lastResult
			Result lastResult = Result.Success;
			DateTime dtStart;
			DateTime dtEnd;
			string startLabel;
							
			DynamicGUI dynaGUI = null;
			GroupArea ga = FindControl(m_STATUSGroupArea) as GroupArea;
			string toolTip = string.Empty;
			if (ga != null)
			{
				// The controls are cleared first, so re-rendering for another run does not add
				// duplicate templates.
				ga.Controls.Clear();
				dynaGUI = new DynamicGUI(ga);
			} // end of if (ga != null)

			//If we didn't find the dynamic GUI, return an error
			if (dynaGUI == null)
				return new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Delinquency Control is not found in RenderStatusGroupArea().");

			// Start and End Dates
			if (p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
			{
				// For a run of type Both, the start shown is the earlier of the advancement and
				// entry start times, and the end the later of their end times.
				dtStart = (p_objDelinquencyRun.StartAdvancementRun < p_objDelinquencyRun.StartEntryRun) ? p_objDelinquencyRun.StartAdvancementRun : p_objDelinquencyRun.StartEntryRun;
				dtEnd = (p_objDelinquencyRun.EndAdvancementRun > p_objDelinquencyRun.EndEntryRun) ? p_objDelinquencyRun.EndAdvancementRun : p_objDelinquencyRun.EndEntryRun;
			} // end of if (p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
			else
			{
				// For a single-type run, the start and end come from the Advancement fields when
				// the type is Advancement, and from the Entry fields otherwise.
				dtStart = (p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Advancement) ? p_objDelinquencyRun.StartAdvancementRun : p_objDelinquencyRun.StartEntryRun;
				dtEnd = (p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Advancement) ? p_objDelinquencyRun.EndAdvancementRun : p_objDelinquencyRun.EndEntryRun;
			}// end of else
							
			//start date
			startLabel = string.Format("Started on {0} at {1} {2}",
				(dtStart != NullDefault.DateTimeDefault) ? dtStart.ToShortDateString() : string.Empty,
				(dtStart != NullDefault.DateTimeDefault) ? dtStart.ToShortTimeString() : string.Empty,
				(p_objDelinquencyRun.InitiatedBy.Name.Trim() != string.Empty) ? "by " + p_objDelinquencyRun.InitiatedBy.Name : string.Empty);
			
			toolTip = "Start Date for the Delinquency Run";

			//Show schedule date instead of start date if it is scheduled but not yet started, not completed, not failed and not user cancelled
			if (p_objDelinquencyRun.Schedule.LastInvocationStatus != BatchTaskLastInvocationStatus.Completed 
				&& p_objDelinquencyRun.Schedule.LastInvocationStatus != BatchTaskLastInvocationStatus.Failed
				&& p_objDelinquencyRun.Schedule.LastInvocationStatus != BatchTaskLastInvocationStatus.UserCanceled
				&& p_objDelinquencyRun.Schedule.LastInvocationStatus != BatchTaskLastInvocationStatus.PartialFailed)

				if (p_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Stopped 
					|| p_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Running 
					|| p_objDelinquencyRun.Schedule.TaskStatus == BatchTaskStatus.Idle)

					if(p_objDelinquencyRun.Schedule.ScheduleKey != 1 && p_objDelinquencyRun.Schedule.TimeSchedule.StartingDate.CompareTo(ServerApplication.GetDateNow()) > 0) 
					{
						startLabel = string.Format("Scheduled on {0} at {1} {2}",
							p_objDelinquencyRun.Schedule.TimeSchedule.StartingDate.ToShortDateString(),
							p_objDelinquencyRun.Schedule.TimeSchedule.StartingDate.ToShortTimeString(),
							(p_objDelinquencyRun.InitiatedBy.Name.Trim() != string.Empty) ? "by " + p_objDelinquencyRun.InitiatedBy.Name : string.Empty);

						toolTip = "Schedule Date for the Delinquency Run";

					} // end of if (scheduled in the future)
			lastResult += AddTextTemplateWithLabel(dynaGUI, true, "ttStartDate", startLabel, m_STATUSGroupArea, toolTip, 400, 1, 0);
			
			//view duration of whole process
			int currentRow = 1;
			TimeSpan totalRunTime = new TimeSpan();
			TimeSpan phaseDuration;
			string completionLabel;
			string totalTimeLabel;

			//view entry run
			if (p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.DelinquencyCycleAssignment || p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
			{
				// The duration is the difference in ticks between end and start. For example, a
				// start of 10:00:00 and an end of 11:02:05 show as "1 hr 2 min 5 sec". Only the
				// Hours, Minutes and Seconds parts are printed, so whole days are not shown.
				phaseDuration = new TimeSpan(p_objDelinquencyRun.EndEntryRun.Ticks - p_objDelinquencyRun.StartEntryRun.Ticks);
				// The total adds up the entry and advancement durations. For a Both run of 30 min
				// plus 45 min it shows 1 hr 15 min 0 sec.
				totalRunTime = totalRunTime + phaseDuration;

				toolTip = "Entry Run was performed";

				//value of the entry run
				if (lastResult.IsSuccess)
					lastResult += AddTextTemplateWithLabel(dynaGUI, true, "ttEntryRun", "Entry Run", m_STATUSGroupArea, toolTip, 400, 1, currentRow);

				//duration of the entry run
				toolTip = "Duration of Entry Run";
				if (lastResult.IsSuccess)
					lastResult += AddTextTemplateWithLabel(dynaGUI, false, "ttEntryTime", string.Format("<b>Time Taken:</b> {0} hr {1} min {2} sec", phaseDuration.Hours, phaseDuration.Minutes, phaseDuration.Seconds), m_STATUSGroupArea, toolTip, 250, 2, currentRow);

				// Each block that is shown takes the next row. This keeps the completion line
				// below whichever run rows were added.
				currentRow++;
			}

			//view advancement run
			if (p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Advancement || p_objDelinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
			{
				phaseDuration = new TimeSpan(p_objDelinquencyRun.EndAdvancementRun.Ticks - p_objDelinquencyRun.StartAdvancementRun.Ticks);
				totalRunTime = totalRunTime + phaseDuration;

				toolTip = "Advancement Run was performed";

				//value of the advancement run
				if (lastResult.IsSuccess)
					lastResult += AddTextTemplateWithLabel(dynaGUI, true, "ttAdvancementRun", "Advancement Run", m_STATUSGroupArea, toolTip, 400, 1, currentRow);

				//duration of the advancement run
				toolTip = "Duration of Advancement Run";
				if (lastResult.IsSuccess)
					lastResult += AddTextTemplateWithLabel(dynaGUI, false, "ttAdvancementTime", string.Format("<b>Time Taken:</b> {0} hr {1} min {2} sec", phaseDuration.Hours, phaseDuration.Minutes, phaseDuration.Seconds), m_STATUSGroupArea, toolTip, 250, 2, currentRow);

				currentRow++;
			}
			
			//check if the batch Run has completed or failed or cancelled by the user, and that the task status is not 'initializing'
			if (p_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Completed 
				|| p_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.UserCanceled
				|| p_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Failed
				|| p_objDelinquencyRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.PartialFailed)

				if (p_objDelinquencyRun.Schedule.TaskStatus != BatchTaskStatus.Initializing)
				{
					//Indicate when batch Run has COMPLETED
					completionLabel = string.Format("Completed on {0} at {1}", 
						(dtEnd != NullDefault.DateTimeDefault) ? dtEnd.ToShortDateString() : string.Empty,
						(dtEnd != NullDefault.DateTimeDefault) ? dtEnd.ToShortTimeString() : string.Empty);

					// Total time taken for the whole cycle(s)
					totalTimeLabel = string.Format("<b>Total Run Time: </b>{0} hr {1} min {2} sec", totalRunTime.Hours, totalRunTime.Minutes, totalRunTime.Seconds);

					toolTip = "Completion Date of the Delinquency Run";
					if (lastResult.IsSuccess)
						lastResult += AddTextTemplateWithLabel(dynaGUI, true, "ttCompletionDate", completionLabel, m_STATUSGroupArea, toolTip, 400, 1, currentRow);

					toolTip = "Total duration of the Delinquency Run";
					if (lastResult.IsSuccess)
						lastResult += AddTextTemplateWithLabel(dynaGUI, false, "lblTotalTime", totalTimeLabel, m_STATUSGroupArea, string.Empty, 250, 2, currentRow);
				} //end of if (p_objDelinquencyRun.Schedule.TaskStatus != BatchTaskStatus.Initializing)
			return lastResult;
		} //end of RenderStatusGroupArea()
		#endregion // RenderStatusGroupArea

		#region RenderDetailsGroupArea
		///<summary> 
		/// Render the Details GroupArea for a given DelinquencyRun
		/// </summary>                           
		/// <param name="delinquencyRun">The Delinquency Run which has to be displayed in details group area</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderDetailsGroupArea(IDelinquencyRun delinquencyRun)
		{
			// lastResult
			Result lastResult = Result.Success;
			GroupArea ga = FindControl(m_DETAILSGroupArea) as GroupArea;
			string toolTip = string.Empty;
			if (ga != null)
			{
				ga.Controls.Clear();
				DynamicGUI dynaGUI = new DynamicGUI(ga);

				//number of Entry accounts
				if (delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.DelinquencyCycleAssignment || delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
				{
					// Pluralises with "s" for any count other than 1. For example, 1 gives "1
					// Account Entered" and 0 gives "0 Accounts Entered".
					string entry = String.Format("{0} Account{1} Entered", 
						delinquencyRun.NumberOfEntryAccounts,
						(delinquencyRun.NumberOfEntryAccounts != 1) ? "s" : "");

					toolTip = "Number of accounts entered into delinquency during the run";
					lastResult += AddDelinquencyTextTemplate(dynaGUI, "ttEntryAccount", "lblEntryAccount", entry, m_DETAILSGroupArea, toolTip);
				} // end of if (delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.DelinquencyCycleAssignment || delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)

				//number of accounts advanced
				if (delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Advancement || delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
				{
					string advanced = String.Format("{0} Account{1} Advanced", 
						delinquencyRun.NumberOfAdvancedAccounts,
						(delinquencyRun.NumberOfAdvancedAccounts != 1) ? "s" : "");

					toolTip = "Number of accounts advanced, decremented or resolved during the run";
					if (lastResult.IsSuccess)
						lastResult += AddDelinquencyTextTemplate(dynaGUI, "ttAdvanceAccount", "lblAdvanceAccount", advanced, m_DETAILSGroupArea, toolTip);
				} // end of if (delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Advancement || delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.Both)
			} // end of if (ga != null)
			else
				lastResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Delinquency Control is not found in RenderDetailsGroupArea().");

			return lastResult;
		} //end of RenderDetailsGroupArea()
		#endregion // RenderDetailsGroupArea

		#region RenderExceptionsGroupArea
		/// <summary>
		/// Render the Exceptions GroupArea for a given DelinquencyRun
		/// </summary>
		/// <param name="delinquencyRun">The delinquency run which has to be displayed in Exception tab</param>
		/// <returns>
		///		A Result object with the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderExceptionsGroupArea(IDelinquencyRun delinquencyRun)
		{
			Result lastResult = Result.Success;
			GroupArea ga = FindControl(m_EXCEPTIONSGroupArea) as GroupArea;
			IBatchProcessingLogCollection delinquencySystemExceptionColl = delinquencyRun.LoadSystemExceptions();
			int exceptionCount = delinquencySystemExceptionColl.GetTotalCount();
			string toolTip = string.Empty;
			if (ga != null)
			{
				// The group area is hidden when the run has no system exceptions, and is rebuilt
				// each time it is shown.
				if (exceptionCount > 0)
				{
					ga.Visible = true;
					ga.Controls.Clear();
					DynamicGUI dynaGUI = new DynamicGUI(ga);
			
					string exceptionsTitle = String.Format("{0} Delinquency Exception{1}", 
						exceptionCount,
						(exceptionCount != 1) ? "s" : "");

					toolTip = "Number of exceptions that occurred during the Delinquency Run.";
					lastResult += AddDelinquencyTextTemplate(dynaGUI, "ttNoOfExceptions", "lblExceptions", exceptionsTitle, m_EXCEPTIONSGrid, toolTip);
				} // end of if (exceptionCount > 0)
				else
					ga.Visible = false;
			} // end of if (ga != null)
			else
				lastResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Delinquency Control is not found in RenderExceptionsGroupArea().");

			return lastResult;
		} //end of RenderExceptionsGroupArea()
		#endregion //  RenderExceptionsGroupArea

		#region RenderStatusTab
		/// <summary>
		/// This method is called when the Status tab is clicked and then this renders the status group area.
		/// </summary>
		/// <param name="p_objKeys">Click parameters</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderStatusTab(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// save button state
			SaveStateValue(m_SVCURRENTTAB, m_STATUSTAB);

			// When a key is passed, the first key names the tab location to fill in the sending
			// control. Otherwise the default Status tab in the pane is used.
			if (p_objKeys.Length > NullDefault.IntDefault)
				// update the tab at the passed-in location
				lastResult += FillTab(VContext.SourceID, Converter.CastToString(p_objKeys[0]), PagePath + "/" + m_DELINQUENCYRUNSTATUSPage);
			else
				// update the default tab
				lastResult += FillTab(m_DELINQUENCYTabPane, "tabStatus", PagePath + "/" + m_DELINQUENCYRUNSTATUSPage);
			

			if (lastResult.IsSuccess)
			{
				IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
				if (delinquencyRun != null)
				{
					// render status group area
					lastResult += RenderStatusGroupArea(delinquencyRun);

					// render details group area
					if (lastResult.IsSuccess)
						lastResult += RenderDetailsGroupArea(delinquencyRun);

					// display the exceptions
					if (lastResult.IsSuccess)
						lastResult += RenderExceptionsGroupArea(delinquencyRun);

					//If it is an entry run, then dont display 'Decrement/Resolve' checkbox
					if (lastResult.IsSuccess && delinquencyRun.DelinquencyProcessType == DelinquencyProcessType.DelinquencyCycleAssignment)
					{
						// The Decrement/Resolve checkbox is hidden only for entry-only runs;
						// Advancement and Both runs keep it.
						CheckBox cbCheckBox = FindControl<CheckBox>(m_CONTROL_AutoDecrementAndResolve);
						if (cbCheckBox != null)
							cbCheckBox.Visible = false;
					}
				} // end of if (delinquencyRun != null)
				else
					lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Delinquency Run  component is null in RenderStatusTab().");
			} // end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of RenderStatusTab()
		#endregion // RenderStatusTab

		#region LoadAccountHistories
		/// <summary>
		/// Load all Accounts in a delinquency Histories collection
		/// </summary>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result LoadAccountHistories()
		{
			// lastResult
			Result lastResult = Result.Success;

			IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
			if (delinquencyRun != null)
			{
				//Declare a New delinquency History object and pass it out
				IDelinquencyHistoryCollection objDelinquencyHistoryColl = ServerApplication.NewComponent<IDelinquencyHistoryCollection>();

				// load delinquency histories
				lastResult += delinquencyRun.LoadDelinquencyHistories(ref objDelinquencyHistoryColl);

				// The grid is bound only when the histories load successfully, so a failed load
				// leaves the grid unbound.
				if(lastResult.IsSuccess)
					lastResult += BindGrid(m_ACCOUNTSGRID, objDelinquencyHistoryColl);
			} // end of if (delinquencyRun != null)
			else
				lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillRun component is Null in LoadBillsInBillRun");

			return lastResult;
		} //end of LoadAccountHistories()
		#endregion // LoadAccountHistories

		#region RenderAccountsTab
		/// <summary>
		/// This method is called when the Accounts tab is clicked and then this renders the accounts grid group area.
		/// </summary>
		/// <param name="p_objKeys">Click parameters</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderAccountsTab(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// save button state
			SaveStateValue(m_SVCURRENTTAB, m_ACCOUNTSTAB);
			
			if (p_objKeys.Length > 0)
				// update the tab at the passed-in location
				lastResult += FillTab(VContext.SourceID, Converter.CastToString(p_objKeys[0]), PagePath + "/" + m_DELINQUENCYRUNACCOUNTSPage);
			else
				// update the default tab
				lastResult += FillTab(m_DELINQUENCYTabPane, "tabAccounts", PagePath + "/" + m_DELINQUENCYRUNACCOUNTSPage);
			

			if (lastResult.IsSuccess)
			{
				// load accounts
				lastResult += LoadAccountHistories();
			} // end of if (lastResult.IsSuccess)

			if (lastResult.IsSuccess)
			{
				// set the title of the accounts grid
				SetGridTitle(m_ACCOUNTSGRID, " Accounts");
			} //end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of RenderAccountsTab()
		#endregion // RenderAccountsTab

		#region RenderExceptionTab
		/// <summary>
		/// This method is called when the Exception tab is clicked and then this renders the exceptions grid group area.
		/// </summary>
		/// <param name="p_objKeys">Click parameters</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderExceptionTab(params Object[] p_objKeys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// save button state
			SaveStateValue(m_SVCURRENTTAB, m_EXCEPTIONSTAB);
		
			if (p_objKeys.Length > 0)
				// update the tab at the passed-in location
				lastResult += FillTab(VContext.SourceID, Converter.CastToString(p_objKeys[0]), PagePath + "/" + m_DELINQUENCYRUNEXCEPTIONSPage);
			else
				// update the default tab
				lastResult += FillTab(m_DELINQUENCYTabPane, "tabExceptions", PagePath + "/" + m_DELINQUENCYRUNEXCEPTIONSPage);
			
			if (lastResult.IsSuccess)
			{
				// load exceptions
				lastResult += LoadBatchRunExceptions();
			} // end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of RenderExceptionTab()
		#endregion // RenderExceptionTab

		#region LoadBatchRunExceptions
		/// <summary>
		/// Load the system exceptions of the delinquency run in a grid
		/// </summary>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
        private Result LoadBatchRunExceptions()
        {
            // lastResult
            Result lastResult = Result.Success;

            // check to ensure the delinquency has been loaded
            IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
            if (delinquencyRun != null)
            {
                if (lastResult.IsSuccess)
                {
                    FreeFormPager pgr = ProcessLog.GetSystemExceptions(delinquencyRun.DelinquencyRunKey , UserExceptionProcessType.Delinquency);
                    // The handler runs before every page fetch, so the grid's current sort is
                    // applied to each page of system exceptions.
                    pgr.BeforePage += new EventHandler<PagerEventArgs>(this.OnBeforeGridPage);
                    lastResult += BindGrid(m_SYSTEMEXCEPTIONGRID, pgr);
                } // end of if (lastResult.IsSuccess)
            }// end of if(delinquencyRun != null)
            else
                lastResult += new Result(this, 2519980, ResultSeverity.Error, "Unable to allocate Delinquency object in LoadBillRunExceptions().");

            return lastResult;
        } //end of LoadBatchRunExceptions()

		/// <summary>
		/// Sets the pager's ORDER BY from the grid's current sort column and direction before a
		/// page of system exceptions is loaded.
		/// </summary>
		public void OnBeforeGridPage(object sender, PagerEventArgs e )
		{
            Result lastResult = Result.Success;
            try
            {
                GridState gsGridState = GetControlValContaining<GridState>(m_SYSTEMEXCEPTIONGRID);
                
                FreeFormPager ffPager = sender as FreeFormPager;
			
                if ( ffPager != null )
			    {
                    if (ffPager.CurrentSort != null && ffPager.CurrentSort.Length > 0)
                    {                        
                        string gridColumn = ffPager.CurrentSort[0].Field;
                        // The sort is applied only when the pager's first sort field matches a
                        // column ID in the grid state. Any other field leaves OrderBy unchanged.
                        foreach (GridColumn col in gsGridState.Columns)
                        {
                            if (gridColumn == col.ID)
                            {
                                if (ffPager.CurrentSort[0].Direction == Welririx.Core.Data.OrderByDirection.Ascending)
                                {
                                    ffPager.OrderBy = string.Format(_SortAsc, col.ID);
                                }
                                else
                                {
                                    ffPager.OrderBy = string.Format(_SortDesc, col.ID);
                                }
                                break;
                            }
                        }
                    }                           
			    }
            }
            catch (Exception ex)
            {
                lastResult = new Result(-1, ResultSeverity.Error, ex);
            }
            
            // This is an event handler and cannot return a Result, so any failure, including a
            // caught exception, is raised as a ResultException.
            if  (!lastResult.IsSuccess)
                throw new ResultException(lastResult);            
        }
		#endregion // LoadBatchRunExceptions

		#region RenderBatchLogTab
		/// <summary>
		/// This method is called when the Batch Log tab is clicked and then this renders the batch logs within a grid.
		/// </summary>
		/// <param name="keys">Click parameters</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result RenderBatchLogTab(params Object[] keys)
		{
			// lastResult
			Result lastResult = Result.Success;

			// save button state
			SaveStateValue(m_SVCURRENTTAB, m_LOGSTAB);
			
			if (keys.Length > 0)
				// update the tab at the passed-in location
				lastResult += FillTab(VContext.SourceID, Converter.CastToString(keys[0]), PagePath + "/" + m_DELINQUENCYRUNLOGSPage);
			else
				// update the default tab
				lastResult += FillTab(m_DELINQUENCYTabPane, "tabLogs", PagePath + "/" + m_DELINQUENCYRUNLOGSPage);
			
			if (lastResult.IsSuccess)
			{
				// load batch logs
				lastResult += LoadBatchLogs();
			} // end of if (lastResult.IsSuccess)

			return lastResult;
		} //end of RenderBatchLogTab()
		#endregion // RenderBatchLogTab

		#region LoadBatchLogs
		/// <summary>
		/// Bind the batch logs to the grid
		/// </summary>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result LoadBatchLogs()
		{
			// lastResult
			Result lastResult = Result.Success;

			// check to ensure the component exists before rendering
			IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
			if (delinquencyRun != null)
				// render the batch logs
				lastResult += BindGrid(m_BATCHLOGGRID, delinquencyRun.LoadBatchManagerLog());
			else
				lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object Delinquency Run in CompList in LoadBatchLogs().");

			return lastResult;
		} //end of LoadBatchLogs()
		#endregion // LoadBatchLogs

		#region DisplaySelectedDelinquencyRunInformation
		/// <summary>
		/// Called to clear any and all sections of the Info Viewer and set the new key ID, then tries to
		/// reload them by calling the correct section RenderX method.
		/// </summary>
		/// <param name="delinquencyRunKey">the key of the selected Delinquency Run</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result DisplaySelectedDelinquencyRunInformation(int delinquencyRunKey)
		{
			// lastResult
			Result lastResult = Result.Success;

			// Check to see if the Delinquency Run is available
			IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
			if (delinquencyRun != null)
			{
				// The key must be set before LoadByKey so that the component loads the newly
				// selected run.
				delinquencyRun.DelinquencyRunKey = delinquencyRunKey;

				// load the Delinquency Run
				lastResult += delinquencyRun.LoadByKey();

				// The Exceptions tab is shown only when the newly loaded run has exceptions.
				if (lastResult.IsSuccess)
					lastResult += CheckForExceptions(delinquencyRun);

				if (lastResult.IsSuccess)
				{
					// The current tab is saved by whichever Render*Tab ran last. If no tab has
					// been saved yet, no case matches and nothing is re-rendered for the new run.
					switch (GetStateValue<string>(m_SVCURRENTTAB))
					{
						// Status tab is set as the current tab
						case m_STATUSTAB:
							// Called without keys, so the default tab of the tab pane is filled
							// instead of the tab at the clicked location.
							lastResult += RenderStatusTab();
							break;

						// Account tab is set as the current tab
						case m_ACCOUNTSTAB:
							lastResult += RenderAccountsTab();
							break;

                        // Exception tab is set as the current tab
						case m_EXCEPTIONSTAB:
							lastResult += RenderExceptionTab();
							break;
						// Log tab is set as the current tab
						case m_LOGSTAB:
							lastResult += RenderBatchLogTab();
							break;	
					} // end of switch (GetStateValue(m_SVCURRENTTAB))
				} // end of if (lastResult.IsSuccess)
			} // end of if (delinquencyRun != null)
			else
				lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillRun component is null in DisplaySelectedBillRunInformation");

			return lastResult;
		} //end of DisplaySelectedDelinquencyRunInformation()
		#endregion // DisplaySelectedDelinquencyRunInformation

		/// <summary>
		/// Method to set the Grid Title
		/// </summary>
		/// <param name="p_strGridName">Name of the Grid</param>
		/// <param name="p_strTitle">Title</param>
        //=========================================================================================
		private void SetGridTitle(string p_strGridName, string p_strTitle)
		{
            Grid grid = FindControl(p_strGridName) as Grid;
            if (grid != null)
            {
                    grid.Title = p_strTitle;
            }// end of if (grid != null)
		}// end of SetGridTitle

		/// <summary>
		/// Disables or enables a button immediately.
		/// </summary>
		/// <param name="p_strBtnName">a string containing the name of the
		/// client button to affect</param>
		/// <param name="p_bDisable">true if it should be disabled; 
		/// false otherwise</param>
        //=========================================================================================
		private Result DisableNavigationButton(string p_strBtnName, bool p_bDisable)
		{
			Result lastResult = Result.Success;

			// add the command to disable or enable the button
			lastResult += Page.AddCommand(new CmdSetInternalButtonDisabled(p_strBtnName, p_bDisable));

			return lastResult;
		} //end of	DisableNavigationButton()

		/// <summary>
		/// Halts any running delinquency run
		/// </summary>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result HaltDelinquencyRun()
		{
			// lastResult
			Result lastResult = Result.Success;
			bool bHaltOk = true;
			string strMsg = NullDefault.StringDefault;

			// object to halt the current delinquency run
			IDelinquencyRun delinquencyRun = CompList.GetByID(m_DELINQUENCYRUN) as IDelinquencyRun;
			if (delinquencyRun != null)
			{
				// load the delinquency run
				if (!delinquencyRun.IsLoaded)
					lastResult += delinquencyRun.LoadByKey();

				// stop the current delinquency
				lastResult += delinquencyRun.HaltThisRun(ref strMsg, ref bHaltOk);

				// if there was an unexpected failure, or their exists a message to be displayed then
				// display it
				if ((bHaltOk == false) && (strMsg.Trim() != NullDefault.StringDefault))
					lastResult += DisplayMessage(strMsg, NullDefault.StringDefault);
				
			} // end of if (delinquencyRun != null)
			else
				lastResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "DelinquencyRun component is null in HaltDelinquencyRun().");

			return lastResult;
		} //end of HaltDelinquencyRun()

		/// <summary>
		/// Taks an error key, opens it as a resource message string and displays a messagebox with the message
		/// </summary>
		/// <param name="p_sMessageID">The Message Id</param>
		/// <param name="p_sControlID">The control Id</param>
		/// <returns>
		///		A Result object with the status os the performed actions
		/// </returns>
        //=========================================================================================
		private Result DisplayMessage(string p_sMessageID, string p_sControlID)
		{
			// lastResult
			Result lastResult = Result.Success;

			// message that will be displayed
			string strToShow = NullDefault.StringDefault;

			// get the message in resource file where they exist
			lastResult += ServerApplication.Strings.LoadLocalString(ref strToShow, this, p_sMessageID);

			// display the message when string is loaded
			if (lastResult.IsSuccess)
			{
				// An empty control ID shows the text in an OK message box. Any other ID shows it
				// as a validation message on that control.
				if (p_sControlID.Equals(NullDefault.StringDefault))
					lastResult += OpenMessageBox(strToShow, CmdShowMessageBox.MessageBoxType.OK);
				else
					lastResult += Page.AddCommand(new CmdSetValidationMsg(p_sControlID, strToShow));

				if (!lastResult.IsSuccess)
					lastResult += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, "Display Message failed. in DisplayMessage().");
			} // end of if (lastResult.IsSuccess)
			else
				lastResult += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");

			return lastResult;
		} //end of DisplayMessage()		

		#endregion // methods
		
	} //end of class DelinquencyRunInfoviewerApplet
} //end of namespace Welririx.Billing
