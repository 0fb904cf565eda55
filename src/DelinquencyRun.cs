/*
 * Keeps one delinquency run as a row of the DelinquencyRun table and processes it a slice at a
 * time. ScheduleDelinquencyRun saves the schedule, then writes a new row with the filters, the
 * process type and the commit number. Given that schedule, RunCommit finds the row by ScheduleKey,
 * reloads the fields through ReadRow, works through up to CommitNumber accounts, and writes the
 * counts, phase times and the phase/position cursor back through WriteRow. ProcessAccount judges
 * each account: it either changes the account and adds a history row through ChangeAccount, or
 * logs the account once as a system exception. Every DataStore table access in this class runs
 * inside a lock on DataStore.SyncRoot, taken by the public method that starts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Welririx.Billing.BillingCommon;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.ServerTasksScheduling;
using Welririx.MeterManagement.Water;

namespace Welririx.Billing
{
    /// <summary>
    /// A delinquency run, kept in the store's DelinquencyRun table, and the batch task that
    /// processes it: advancement (AdvanceOnly, Full) first, then entry (EntryOnly, Full), at most
    /// CommitNumber accounts per commit, with its place between commits saved on its row.
    /// </summary>
    public class DelinquencyRun : IDelinquencyRun, IBatchTask
    {
        private const string m_TABLE = "DelinquencyRun";
        private const string m_KEY = "DelinquencyRunKey";
        private const string m_SETTINGSFile = "BillingBatchManager.xml";

        private int m_iDelinquencyRunKey;
        private string m_sDescription;
        private DelinquencyProcessType m_ProcessType;
        private bool m_bIsAutoDecAndResolve;
        /// <summary>
        /// These components are created once and then cleared and reloaded in place by Clear and
        /// ReadRow. The objects handed out by the properties therefore stay the same for the
        /// object's lifetime.
        /// </summary>
        private readonly IBillType m_BillType = new BillType();
        private readonly IClass m_AccountClass = new Class();
        private readonly IArea m_AccountArea = new Area();
        private readonly IAccountGroup m_AccountGroup = new AccountGroup();
        private readonly ISubGroup m_AccountSubGroup = new SubGroup();
        private readonly ICycle m_AccountBillingCycle = new Cycle();
        private readonly IRoute m_WaterMeterAddressRoute = new Route();
        private readonly IReadingCycle m_WaterMeterReadingCycle = new ReadingCycle();
        private readonly IEmployee m_InitiatedBy = new Employee();
        private DateTime m_InitiatedDateTime;
        /// <summary>
        /// Clear and ReadRow each put a new BatchSchedule here. A reference taken from Schedule
        /// before a later load no longer reflects this run.
        /// </summary>
        private BatchSchedule m_Schedule;
        /// <summary>
        /// The largest number of accounts one RunCommit call processes. RunCommit treats a value
        /// below 1 as 1.
        /// </summary>
        private int m_iCommitNumber;
        private DateTime m_StartEntryRun;
        private DateTime m_EndEntryRun;
        private DateTime m_StartAdvancementRun;
        private DateTime m_EndAdvancementRun;
        private int m_iNumberOfEntryAccounts;
        private int m_iNumberOfAdvancedAccounts;
        private int m_iNumberOfExceptions;
        private int m_iTotalNumberOfAccounts;
        /// <summary>
        /// An index into the array that Phases returns. A value equal to that array's length means
        /// every phase is done.
        /// </summary>
        private int m_iCursorPhase;
        /// <summary>
        /// The index of the next account in the list built by AccountsInScope, which is ordered by
        /// AccountKey. It is saved on the row between commits and set back to 0 when a phase ends.
        /// </summary>
        private int m_iCursorPosition;
        /// <summary>
        /// True only after LoadByKey found the row and ReadRow returned a successful result. Clear
        /// and a missing row set it to false.
        /// </summary>
        private bool m_bIsLoaded;

        /// <summary>
        /// A new, empty run.
        /// </summary>
        public DelinquencyRun()
        {
            Clear();
        }

        #region Properties

        public int DelinquencyRunKey
        {
            get { return m_iDelinquencyRunKey; }
            set { m_iDelinquencyRunKey = value; }
        }

        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        public DelinquencyProcessType DelinquencyProcessType
        {
            get { return m_ProcessType; }
            set { m_ProcessType = value; }
        }

        /// <summary>Whether advancement resolves delinquent accounts with nothing past due.</summary>
        public bool IsAutoDecAndResolve
        {
            get { return m_bIsAutoDecAndResolve; }
            set { m_bIsAutoDecAndResolve = value; }
        }

        public IBillType BillType
        {
            get { return m_BillType; }
        }

        public IClass AccountClass
        {
            get { return m_AccountClass; }
        }

        public IArea AccountArea
        {
            get { return m_AccountArea; }
        }

        public IAccountGroup AccountGroup
        {
            get { return m_AccountGroup; }
        }

        public ISubGroup AccountSubGroup
        {
            get { return m_AccountSubGroup; }
        }

        public ICycle AccountBillingCycle
        {
            get { return m_AccountBillingCycle; }
        }

        public IRoute WaterMeterAddressRoute
        {
            get { return m_WaterMeterAddressRoute; }
        }

        public IReadingCycle WaterMeterReadingCycle
        {
            get { return m_WaterMeterReadingCycle; }
        }

        public IEmployee InitiatedBy
        {
            get { return m_InitiatedBy; }
        }

        public DateTime InitiatedDateTime
        {
            get { return m_InitiatedDateTime; }
            set { m_InitiatedDateTime = value; }
        }

        public BatchSchedule Schedule
        {
            get { return m_Schedule; }
        }

        public DateTime StartEntryRun
        {
            get { return m_StartEntryRun; }
        }

        public DateTime EndEntryRun
        {
            get { return m_EndEntryRun; }
        }

        public DateTime StartAdvancementRun
        {
            get { return m_StartAdvancementRun; }
        }

        public DateTime EndAdvancementRun
        {
            get { return m_EndAdvancementRun; }
        }

        public int NumberOfEntryAccounts
        {
            get { return m_iNumberOfEntryAccounts; }
        }

        /// <summary>Accounts advanced or resolved.</summary>
        public int NumberOfAdvancedAccounts
        {
            get { return m_iNumberOfAdvancedAccounts; }
        }

        public int NumberOfExceptions
        {
            get { return m_iNumberOfExceptions; }
        }

        /// <summary>Accounts in the run's scope.</summary>
        public int TotalNumberOfAccounts
        {
            get { return m_iTotalNumberOfAccounts; }
        }

        public bool IsLoaded
        {
            get { return m_bIsLoaded; }
        }

        /// <summary>Whether the batch manager is running the run now.</summary>
        public bool IsProcessing
        {
            // A run that HaltThisRun has moved to Halting reads as not processing here. So does
            // any status other than Running.
            get { return m_Schedule.TaskStatus == BatchTaskStatus.Running; }
        }

        #endregion

        #region Load and save

        /// <summary>
        /// Empties the run: key 1, process type Full, no filters, a new schedule.
        /// </summary>
        public Result Clear()
        {
            // Sets the key to 1, the value this class treats as unset for its other keys. The
            // results of the component Clear calls are combined, so a failing Clear shows in the
            // returned result.
            Result l_Result = Result.Success;
            m_iDelinquencyRunKey = 1;
            m_sDescription = NullDefault.StringDefault;
            m_ProcessType = DelinquencyProcessType.Full;
            m_bIsAutoDecAndResolve = NullDefault.BoolDefault;
            l_Result += m_BillType.Clear();
            l_Result += m_AccountClass.Clear();
            l_Result += m_AccountArea.Clear();
            l_Result += m_AccountGroup.Clear();
            l_Result += m_AccountSubGroup.Clear();
            l_Result += m_AccountBillingCycle.Clear();
            l_Result += m_WaterMeterAddressRoute.Clear();
            l_Result += m_WaterMeterReadingCycle.Clear();
            l_Result += m_InitiatedBy.Clear();
            m_InitiatedDateTime = NullDefault.DateTimeDefault;
            m_Schedule = new BatchSchedule();
            m_iCommitNumber = NullDefault.IntDefault;
            ResetProgress();
            m_bIsLoaded = false;
            return l_Result;
        }

        /// <summary>
        /// Loads the run of DelinquencyRunKey with its filters, its initiator and its schedule's
        /// current statuses; no such run gives Result.NoDataFound.
        /// </summary>
        public Result LoadByKey()
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                // Looks the run up by DelinquencyRunKey, which the caller sets through the
                // property beforehand. The lock keeps the row from changing while ReadRow copies
                // it.
                DataRow l_Row = DataStore.FindRow(m_TABLE, m_KEY, m_iDelinquencyRunKey);
                if (l_Row == null)
                {
                    m_bIsLoaded = false;
                    l_Result += Result.NoDataFound;
                }
                else
                {
                    l_Result += ReadRow(l_Row);
                    // IsLoaded follows the combined result. A failure loading a filter, the
                    // initiator or the schedule leaves the fields filled but IsLoaded false.
                    m_bIsLoaded = l_Result.IsSuccess;
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Saves the schedule and the run under a new key, initiated now, with the filters, the
        /// process type and the commit number.
        /// </summary>
        public Result ScheduleDelinquencyRun(int p_iCommitNumber)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                // The entry page copies only the route id into the run; the run keeps the route by key.
                if (m_WaterMeterAddressRoute.RouteKey <= 1 && (m_WaterMeterAddressRoute.RouteId ?? NullDefault.StringDefault).Trim() != NullDefault.StringDefault)
                {
                    // Runs only when no route key is set but a route id is. LoadByID then supplies
                    // the key that WriteRow stores. For example, RouteKey 1 with a non-blank id is
                    // looked up, while RouteKey 40 is kept as it is.
                    l_Result += Failures(m_WaterMeterAddressRoute.LoadByID());
                }
                if (l_Result.IsSuccess)
                {
                    // The schedule is saved before the run row is built, and WriteRow then stores
                    // the schedule's key as it stands after the save. RunCommit finds the run
                    // through that ScheduleKey column.
                    l_Result += m_Schedule.Save();
                }
                if (l_Result.IsSuccess)
                {
                    DataTable l_Table = DataStore.Table(m_TABLE);
                    DataRow l_Row = l_Table.NewRow();
                    // Any DelinquencyRunKey set before the call is replaced by the next key. The
                    // description, the filters and InitiatedBy are written as they stand on this
                    // object.
                    m_iDelinquencyRunKey = DataStore.NextKey(m_TABLE, m_KEY);
                    m_InitiatedDateTime = ServerApplication.GetDateNow();
                    m_iCommitNumber = p_iCommitNumber;
                    // Clears progress so that nothing from a run loaded earlier into this object
                    // is written to the new row.
                    ResetProgress();
                    WriteRow(l_Row);
                    // The row joins the table only after every field is written. Nothing is added
                    // when the route lookup or the schedule save failed.
                    l_Table.Rows.Add(l_Row);
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Puts each child element of the settings node into the table (name → text); a missing
        /// settings file or node is an error.
        /// </summary>
        public Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_hashInfo)
        {
            Result l_Result = Result.Success;
            // The settings file is looked for in ServerApplication.DataPath. A missing file is
            // reported with the same message as a missing node.
            string l_sFile = Path.Combine(ServerApplication.DataPath, m_SETTINGSFile);
            XmlElement l_Node = null;
            if (File.Exists(l_sFile))
            {
                XmlDocument l_Doc = new XmlDocument();
                l_Doc.Load(l_sFile);
                // p_sNode is an XPath expression evaluated from the document element, and only a
                // match that is an element counts. A plain name, for example, selects a child of
                // the root with that name.
                l_Node = l_Doc.DocumentElement.SelectSingleNode(p_sNode) as XmlElement;
            }
            if (l_Node == null)
            {
                l_Result += new Result(this, 1, ResultSeverity.Error, "The node " + p_sNode + " is not in " + l_sFile + ".");
            }
            else
            {
                if (p_hashInfo == null)
                {
                    // A null table is created here. An existing table is added to, and a setting
                    // with the same name overwrites its entry.
                    p_hashInfo = new Hashtable();
                }
                foreach (XmlElement l_Setting in l_Node.ChildNodes.OfType<XmlElement>())
                {
                    // Only element children are read, each as its trimmed InnerText. Any nested
                    // elements inside a child are flattened into that one text.
                    p_hashInfo[l_Setting.Name] = l_Setting.InnerText.Trim();
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Copies every column of the run row into the fields, clearing and reloading each related
        /// component so nothing from a previous load survives. Failures of the related loads are
        /// combined into the result, but the remaining fields are still read.
        /// </summary>
        private Result ReadRow(DataRow p_Row)
        {
            Result l_Result = Result.Success;
            m_iDelinquencyRunKey = Converter.CastToInt(p_Row[m_KEY]);
            m_sDescription = Converter.CastToString(p_Row["Description"]);
            m_ProcessType = (DelinquencyProcessType)Converter.CastToInt(p_Row["DelinquencyProcessType"]);
            m_bIsAutoDecAndResolve = IsTrue(p_Row["IsAutoDecAndResolve"]);
            l_Result += m_BillType.Clear();
            // A key of 1 or less, including 0 from an empty column, is stored as 1 and means no
            // bill-type filter; only a key above 1 is looked up. For example, 0 becomes 1 with no
            // load, while 7 loads bill type 7.
            m_BillType.BillTypeKey = Math.Max(1, Converter.CastToInt(p_Row["BillTypeKey"]));
            if (m_BillType.BillTypeKey > 1)
            {
                l_Result += Failures(m_BillType.LoadByKey());
            }
            l_Result += LoadCode(m_AccountClass, p_Row["AccountClass"]);
            l_Result += LoadCode(m_AccountArea, p_Row["AccountArea"]);
            l_Result += LoadCode(m_AccountGroup, p_Row["AccountGroup"]);
            l_Result += LoadCode(m_AccountSubGroup, p_Row["AccountSubGroup"]);
            l_Result += LoadCode(m_AccountBillingCycle, p_Row["AccountBillingCycle"]);
            l_Result += LoadCode(m_WaterMeterReadingCycle, p_Row["ReadingCycle"]);
            l_Result += m_WaterMeterAddressRoute.Clear();
            // The route follows the same rule as the bill type: a key of 1 or less means no route
            // filter and is not loaded.
            m_WaterMeterAddressRoute.RouteKey = Math.Max(1, Converter.CastToInt(p_Row["RouteKey"]));
            if (m_WaterMeterAddressRoute.RouteKey > 1)
            {
                l_Result += Failures(m_WaterMeterAddressRoute.LoadByKey());
            }
            l_Result += m_InitiatedBy.Clear();
            m_InitiatedBy.EmployeeID = Converter.CastToString(p_Row["InitiatedBy"]);
            // A blank initiator id is not looked up, but the id itself is kept either way.
            if (m_InitiatedBy.EmployeeID.Trim() != NullDefault.StringDefault)
            {
                l_Result += Failures(m_InitiatedBy.LoadByKey());
            }
            m_InitiatedDateTime = ToDate(p_Row["InitiatedDateTime"]);
            // Each read creates a new schedule object. Unlike the filters, the schedule is loaded
            // even when its key is 1 or less.
            m_Schedule = new BatchSchedule();
            m_Schedule.ScheduleKey = Converter.CastToInt(p_Row["ScheduleKey"]);
            l_Result += Failures(m_Schedule.LoadByKey());
            m_iCommitNumber = Converter.CastToInt(p_Row["CommitNumber"]);
            m_StartEntryRun = ToDate(p_Row["StartEntryRun"]);
            m_EndEntryRun = ToDate(p_Row["EndEntryRun"]);
            m_StartAdvancementRun = ToDate(p_Row["StartAdvancementRun"]);
            m_EndAdvancementRun = ToDate(p_Row["EndAdvancementRun"]);
            m_iNumberOfEntryAccounts = Converter.CastToInt(p_Row["NumberOfEntryAccounts"]);
            m_iNumberOfAdvancedAccounts = Converter.CastToInt(p_Row["NumberOfAdvancedAccounts"]);
            m_iNumberOfExceptions = Converter.CastToInt(p_Row["NumberOfExceptions"]);
            m_iTotalNumberOfAccounts = Converter.CastToInt(p_Row["TotalNumberOfAccounts"]);
            m_iCursorPhase = Converter.CastToInt(p_Row["CursorPhase"]);
            // The saved cursor is what lets RunCommit carry on where the previous commit stopped.
            m_iCursorPosition = Converter.CastToInt(p_Row["CursorPosition"]);
            return l_Result;
        }

        /// <summary>
        /// The counterpart of ReadRow, writing column for column. Null strings are stored as
        /// NullDefault.StringDefault, the route and bill type are stored by key, and the other
        /// filters by code.
        /// </summary>
        private void WriteRow(DataRow p_Row)
        {
            p_Row[m_KEY] = m_iDelinquencyRunKey;
            p_Row["Description"] = m_sDescription ?? NullDefault.StringDefault;
            p_Row["DelinquencyProcessType"] = (int)m_ProcessType;
            p_Row["IsAutoDecAndResolve"] = m_bIsAutoDecAndResolve;
            p_Row["BillTypeKey"] = m_BillType.BillTypeKey;
            p_Row["AccountClass"] = m_AccountClass.Code ?? NullDefault.StringDefault;
            p_Row["AccountArea"] = m_AccountArea.Code ?? NullDefault.StringDefault;
            p_Row["AccountGroup"] = m_AccountGroup.Code ?? NullDefault.StringDefault;
            p_Row["AccountSubGroup"] = m_AccountSubGroup.Code ?? NullDefault.StringDefault;
            p_Row["AccountBillingCycle"] = m_AccountBillingCycle.Code ?? NullDefault.StringDefault;
            p_Row["RouteKey"] = m_WaterMeterAddressRoute.RouteKey;
            p_Row["ReadingCycle"] = m_WaterMeterReadingCycle.Code ?? NullDefault.StringDefault;
            p_Row["InitiatedBy"] = m_InitiatedBy.EmployeeID ?? NullDefault.StringDefault;
            p_Row["InitiatedDateTime"] = m_InitiatedDateTime;
            p_Row["ScheduleKey"] = m_Schedule.ScheduleKey;
            p_Row["CommitNumber"] = m_iCommitNumber;
            p_Row["StartEntryRun"] = m_StartEntryRun;
            p_Row["EndEntryRun"] = m_EndEntryRun;
            p_Row["StartAdvancementRun"] = m_StartAdvancementRun;
            p_Row["EndAdvancementRun"] = m_EndAdvancementRun;
            p_Row["NumberOfEntryAccounts"] = m_iNumberOfEntryAccounts;
            p_Row["NumberOfAdvancedAccounts"] = m_iNumberOfAdvancedAccounts;
            p_Row["NumberOfExceptions"] = m_iNumberOfExceptions;
            p_Row["TotalNumberOfAccounts"] = m_iTotalNumberOfAccounts;
            p_Row["CursorPhase"] = m_iCursorPhase;
            p_Row["CursorPosition"] = m_iCursorPosition;
        }

        /// <summary>
        /// Puts the phase times, counters and cursor back to their defaults. Clear calls it, and so
        /// does ScheduleDelinquencyRun before writing the new row.
        /// </summary>
        private void ResetProgress()
        {
            m_StartEntryRun = NullDefault.DateTimeDefault;
            m_EndEntryRun = NullDefault.DateTimeDefault;
            m_StartAdvancementRun = NullDefault.DateTimeDefault;
            m_EndAdvancementRun = NullDefault.DateTimeDefault;
            m_iNumberOfEntryAccounts = NullDefault.IntDefault;
            m_iNumberOfAdvancedAccounts = NullDefault.IntDefault;
            m_iNumberOfExceptions = NullDefault.IntDefault;
            m_iTotalNumberOfAccounts = NullDefault.IntDefault;
            m_iCursorPhase = NullDefault.IntDefault;
            m_iCursorPosition = NullDefault.IntDefault;
        }

        /// <summary>
        /// Clears the component, sets its code from the column, and loads it only when the code is
        /// not blank. A blank code leaves the component cleared, which AccountsInScope reads as no
        /// filter.
        /// </summary>
        private static Result LoadCode(ICodeComponent p_Component, object p_Code)
        {
            Result l_Result = Result.Success;
            l_Result += p_Component.Clear();
            p_Component.Code = Converter.CastToString(p_Code);
            if (p_Component.Code.Trim() != NullDefault.StringDefault)
            {
                l_Result += Failures(p_Component.LoadByKey());
            }
            return l_Result;
        }

        /// <summary>The result's failures only: a related row not found does not make the run not found.</summary>
        private static Result Failures(Result p_Result)
        {
            return p_Result.IsSuccess ? Result.Success : p_Result;
        }

        private static DateTime ToDate(object p_Value)
        {
            // DBNull or any other value that is not a DateTime becomes
            // NullDefault.DateTimeDefault.
            return p_Value is DateTime ? (DateTime)p_Value : NullDefault.DateTimeDefault;
        }

        private static bool IsTrue(object p_Value)
        {
            // Only a boxed true counts; DBNull, null and any non-bool value give false.
            return p_Value is bool && (bool)p_Value;
        }

        #endregion

        #region Halting

        /// <summary>
        /// Halts the run: one not started yet is cancelled, a running one is asked to halt at its
        /// next commit, and a finished one is not valid (p_sResourceID names the string saying so).
        /// </summary>
        public Result HaltThisRun(ref string p_sResourceID, ref bool p_bValid)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                // Reloads the schedule first so the decision uses its current statuses, not the
                // ones read when the run was loaded.
                if (m_Schedule.ScheduleKey > 1)
                {
                    l_Result += m_Schedule.LoadByKey();
                }
                // A key of 1 or less and a schedule row that no longer exists both answer
                // DelinquencyRunNotScheduled. If the reload fails any other way, no branch runs:
                // p_bValid and p_sResourceID stay as passed in and the failure is returned.
                if (m_Schedule.ScheduleKey <= 1 || l_Result.IsNoDataFound)
                {
                    p_bValid = false;
                    p_sResourceID = "DelinquencyRunNotScheduled";
                }
                else if (l_Result.IsSuccess && m_Schedule.LastInvocationStatus != BatchTaskLastInvocationStatus.None)
                {
                    // Any last invocation status other than None means the task has already ended,
                    // including by an earlier cancel.
                    p_bValid = false;
                    p_sResourceID = "DelinquencyRunFinished";
                }
                else if (l_Result.IsSuccess)
                {
                    // Running and Halting both become Halting, so a second halt leaves the task
                    // Halting. Nothing here stops the commit already in progress.
                    if (m_Schedule.TaskStatus == BatchTaskStatus.Running || m_Schedule.TaskStatus == BatchTaskStatus.Halting)
                    {
                        m_Schedule.TaskStatus = BatchTaskStatus.Halting;
                    }
                    else
                    {
                        // Any other status means the task has not started. It is marked cancelled
                        // and stopped, and a log entry is written under the schedule's key.
                        m_Schedule.LastInvocationStatus = BatchTaskLastInvocationStatus.UserCanceled;
                        m_Schedule.TaskStatus = BatchTaskStatus.Stopped;
                        l_Result += new TaskLog().AddLog(m_Schedule.ScheduleKey, "Halted", "Cancelled before it started.");
                    }
                    // Both outcomes save the schedule. p_bValid is set to true even when the save
                    // or the log entry returned a failure.
                    l_Result += m_Schedule.Save();
                    p_bValid = true;
                }
            }
            return l_Result;
        }

        #endregion

        #region Processing

        /// <summary>
        /// Processes the next CommitNumber accounts of the run whose schedule this is, saves the
        /// counts, phase times and place, and says whether every phase is done.
        /// </summary>
        public Result RunCommit(BatchSchedule p_Schedule, ref bool p_bFinished)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                // The run is found through its schedule rather than DelinquencyRunKey. ReadRow
                // reloads every field, so the cursor and counts come from the row as last written.
                DataRow l_Row = DataStore.FindRow(m_TABLE, "ScheduleKey", p_Schedule.ScheduleKey);
                if (l_Row == null)
                {
                    l_Result += new Result(this, 2, ResultSeverity.Error, "No delinquency run has schedule " + p_Schedule.ScheduleKey + ".");
                }
                else
                {
                    l_Result += ReadRow(l_Row);
                }
                if (l_Result.IsSuccess)
                {
                    // The scope and the phases are rebuilt on every commit. The saved position
                    // indexes into this list ordered by AccountKey, and TotalNumberOfAccounts is
                    // recomputed from it each time.
                    List<DataRow> l_Accounts = AccountsInScope();
                    DelinquencyProcessType[] l_Phases = Phases();
                    int l_iProcessed = 0;
                    m_iTotalNumberOfAccounts = l_Accounts.Count;
                    // Stops on a failure, when every phase is done, or after Math.Max(1,
                    // CommitNumber) accounts. For example, with 5 accounts, CommitNumber 2 and a
                    // Full run, the commits take accounts 0-1, then 2-3, then account 4 (which
                    // ends advancement) together with entry account 0.
                    while (l_Result.IsSuccess && m_iCursorPhase < l_Phases.Length && l_iProcessed < Math.Max(1, m_iCommitNumber))
                    {
                        bool l_bAdvancement = l_Phases[m_iCursorPhase] == DelinquencyProcessType.Advancement;
                        // Position 0 marks the start of a phase, so the start time is taken when
                        // its first account is reached, even if the phase begins in a later
                        // commit.
                        if (m_iCursorPosition == 0)
                        {
                            SetPhaseTime(l_bAdvancement, true);
                        }
                        // With an empty scope no account is processed and the counter does not
                        // move. The phase then starts and ends at once, and the loop goes on to
                        // the next phase in the same commit.
                        if (m_iCursorPosition < l_Accounts.Count)
                        {
                            l_Result += ProcessAccount(l_Accounts[m_iCursorPosition], l_bAdvancement);
                            // The position moves past the account even when processing it returned
                            // a failure, and that position is the one written back.
                            m_iCursorPosition++;
                            l_iProcessed++;
                        }
                        if (m_iCursorPosition >= l_Accounts.Count)
                        {
                            // Reaching the end of the list stamps the phase's end time and moves
                            // the cursor to the next phase at position 0.
                            SetPhaseTime(l_bAdvancement, false);
                            m_iCursorPhase++;
                            m_iCursorPosition = 0;
                        }
                    }
                    // Progress is written back into the row found above, whether or not the loop
                    // stopped on a failure.
                    WriteRow(l_Row);
                    // p_bFinished is set only on this path. When the run or its row cannot be
                    // read, it keeps the caller's value.
                    p_bFinished = m_iCursorPhase >= l_Phases.Length;
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Maps the process type to its ordered phases, with advancement and entry named by the
        /// values 2 and 1; Full gives advancement, then entry. No_Process or any unlisted value
        /// gives no phases, so RunCommit finishes at once.
        /// </summary>
        private DelinquencyProcessType[] Phases()
        {
            switch (m_ProcessType)
            {
                case DelinquencyProcessType.Advancement:
                    return new[] { DelinquencyProcessType.Advancement };
                case DelinquencyProcessType.EntryOnly:
                    return new[] { DelinquencyProcessType.EntryOnly };
                case DelinquencyProcessType.Full:
                    return new[] { DelinquencyProcessType.Advancement, DelinquencyProcessType.EntryOnly };
                default:
                    return new DelinquencyProcessType[0];
            }
        }

        private void SetPhaseTime(bool p_bAdvancement, bool p_bStart)
        {
            // Stamps the server's current time into one of the four phase times, chosen by the two
            // flags. For example, false with true sets StartEntryRun.
            DateTime l_Now = ServerApplication.GetDateNow();
            if (p_bAdvancement && p_bStart)
            {
                m_StartAdvancementRun = l_Now;
            }
            else if (p_bAdvancement)
            {
                m_EndAdvancementRun = l_Now;
            }
            else if (p_bStart)
            {
                m_StartEntryRun = l_Now;
            }
            else
            {
                m_EndEntryRun = l_Now;
            }
        }

        /// <summary>
        /// The accounts that match every filter set on the run (an advance-only run has none), by key.
        /// </summary>
        private List<DataRow> AccountsInScope()
        {
            // Each filter without a value (a key of 1 or less, or a blank code) lets every account
            // through, and an AdvanceOnly run skips all filters. The account columns SubGroup and
            // BillingCycle are compared with the AccountSubGroup and AccountBillingCycle filters.
            return DataStore.Table("Account").Rows.Cast<DataRow>()
                .Where(a => m_ProcessType == DelinquencyProcessType.AdvanceOnly
                    || ((m_BillType.BillTypeKey <= 1 || Converter.CastToInt(a["BillTypeKey"]) == m_BillType.BillTypeKey)
                        && Matches(m_AccountClass.Code, a["AccountClass"])
                        && Matches(m_AccountArea.Code, a["AccountArea"])
                        && Matches(m_AccountGroup.Code, a["AccountGroup"])
                        && Matches(m_AccountSubGroup.Code, a["SubGroup"])
                        && Matches(m_AccountBillingCycle.Code, a["BillingCycle"])
                        && (m_WaterMeterAddressRoute.RouteKey <= 1 || Converter.CastToInt(a["RouteKey"]) == m_WaterMeterAddressRoute.RouteKey)
                        && Matches(m_WaterMeterReadingCycle.Code, a["ReadingCycle"])))
                .OrderBy(a => Converter.CastToInt(a["AccountKey"]))
                .ToList();
        }

        private static bool Matches(string p_sFilter, object p_Value)
        {
            // A null or blank filter matches anything. Otherwise both sides are trimmed and
            // compared case-insensitively, so a filter of " ab " matches "AB".
            string l_sFilter = (p_sFilter ?? NullDefault.StringDefault).Trim();
            return l_sFilter == NullDefault.StringDefault
                || string.Equals(l_sFilter, Converter.CastToString(p_Value).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applies the phase's rule to the account, or records it once as an exception of the run
        /// when its record names a bill type or bill that does not exist.
        /// </summary>
        private Result ProcessAccount(DataRow p_Account, bool p_bAdvancement)
        {
            Result l_Result = Result.Success;
            int l_iAccountKey = Converter.CastToInt(p_Account["AccountKey"]);
            string l_sProblem = NullDefault.StringDefault;
            // The bill type is checked before the bill, so an account missing both is logged for
            // its bill type only.
            if (DataStore.FindRow("BillType", "BillTypeKey", p_Account["BillTypeKey"]) == null)
            {
                l_sProblem = "Account " + l_iAccountKey + " names bill type " + Converter.CastToString(p_Account["BillTypeKey"]) + ", which does not exist.";
            }
            else if (DataStore.FindRow("Bill", "BillKey", p_Account["BillKey"]) == null)
            {
                l_sProblem = "Account " + l_iAccountKey + " names bill " + Converter.CastToString(p_Account["BillKey"]) + ", which does not exist.";
            }

            bool l_bDelinquent = IsTrue(p_Account["IsDelinquent"]);
            // Past due means an amount above 0; zero or a negative amount is not past due.
            bool l_bPastDue = Converter.CastToDouble(p_Account["PastDueAmount"]) > 0;
            if (l_sProblem != NullDefault.StringDefault)
            {
                // An account is logged at most once per run. In a Full run, the second phase
                // therefore neither adds a second exception for the same account nor counts it
                // again.
                if (!HasSystemException(l_iAccountKey))
                {
                    l_Result += ProcessLog.AddSystemException(m_iDelinquencyRunKey, UserExceptionProcessType.Delinquency, l_iAccountKey, l_sProblem);
                    m_iNumberOfExceptions++;
                }
            }
            else if (p_bAdvancement && l_bDelinquent && l_bPastDue)
            {
                // In advancement, a delinquent account with money past due moves up one stage; for
                // example, stage 2 becomes 3.
                l_Result += ChangeAccount(p_Account, true, Converter.CastToInt(p_Account["DelinquencyStage"]) + 1, "Advanced");
                m_iNumberOfAdvancedAccounts++;
            }
            else if (p_bAdvancement && l_bDelinquent && m_bIsAutoDecAndResolve)
            {
                // Reached only after the past-due branch, so it resolves a delinquent account with
                // nothing past due, back to stage 0. It applies only when IsAutoDecAndResolve is
                // set, and the account counts as advanced.
                l_Result += ChangeAccount(p_Account, false, 0, "Resolved");
                m_iNumberOfAdvancedAccounts++;
            }
            else if (!p_bAdvancement && !l_bDelinquent && l_bPastDue)
            {
                // Entry takes only accounts not yet delinquent that have money past due, starting
                // them at stage 1. Any other combination leaves the account unchanged and
                // uncounted.
                l_Result += ChangeAccount(p_Account, true, 1, "Entered");
                m_iNumberOfEntryAccounts++;
            }
            return l_Result;
        }

        private bool HasSystemException(int p_iAccountKey)
        {
            // Reads the run's whole system exception log and searches it for the account key, so
            // each problem account costs one log load.
            return ProcessLog.LoadSystemExceptions(m_iDelinquencyRunKey, UserExceptionProcessType.Delinquency)
                .Cast<DataRow>()
                .Any(r => Converter.CastToInt(r["AccountKey"]) == p_iAccountKey);
        }

        /// <summary>
        /// Sets the account's delinquency and stage and adds the run's history row for it.
        /// </summary>
        private Result ChangeAccount(DataRow p_Account, bool p_bDelinquent, int p_iStage, string p_sAction)
        {
            Result l_Result = Result.Success;
            // Edits the account row in place in the Account table that AccountsInScope reads. An
            // account advanced in a Full run's first phase is therefore already delinquent when
            // the entry phase sees it.
            p_Account["IsDelinquent"] = p_bDelinquent;
            p_Account["DelinquencyStage"] = p_iStage;
            DataTable l_Histories = DataStore.Table("DelinquencyHistory");
            DataRow l_History = l_Histories.NewRow();
            // Every change gets its own history row with the next key, recording the stage after
            // the change. The returned result is always Success.
            l_History["DelinquencyHistoryKey"] = DataStore.NextKey("DelinquencyHistory", "DelinquencyHistoryKey");
            l_History["DelinquencyRunKey"] = m_iDelinquencyRunKey;
            l_History["AccountKey"] = p_Account["AccountKey"];
            l_History["BillKey"] = p_Account["BillKey"];
            l_History["Action"] = p_sAction;
            l_History["Stage"] = p_iStage;
            l_History["HistoryDate"] = ServerApplication.GetDateNow();
            l_Histories.Rows.Add(l_History);
            return l_Result;
        }

        #endregion

        #region What the run wrote

        /// <summary>The run's user exceptions (table UserException); may be empty.</summary>
        public DataTable LoadUserExceptions()
        {
            lock (DataStore.SyncRoot)
            {
                DataTable l_Table = DataStore.Table("UserException");
                // Clone copies only the schema and ImportRow copies each matching row, so the
                // returned table is detached: editing it does not change the store.
                DataTable l_Exceptions = l_Table.Clone();
                // Rows are matched on ProcessKey alone against this run's key.
                foreach (DataRow l_Row in l_Table.Rows.Cast<DataRow>().Where(r => Converter.CastToInt(r["ProcessKey"]) == m_iDelinquencyRunKey))
                {
                    l_Exceptions.ImportRow(l_Row);
                }
                return l_Exceptions;
            }
        }

        /// <summary>The accounts the run could not process.</summary>
        public IBatchProcessingLogCollection LoadSystemExceptions()
        {
            // Reads through ProcessLog by run key and the Delinquency process type, the same query
            // HasSystemException uses to avoid duplicates.
            return ProcessLog.LoadSystemExceptions(m_iDelinquencyRunKey, UserExceptionProcessType.Delinquency);
        }

        /// <summary>Fills the collection with the run's histories (a new collection when null).</summary>
        public Result LoadDelinquencyHistories(ref IDelinquencyHistoryCollection p_objHistories)
        {
            Result l_Result = Result.Success;
            if (p_objHistories == null)
            {
                p_objHistories = new DelinquencyHistoryCollection();
            }
            // The run's key must be set first, for example by LoadByKey. A collection passed in is
            // reloaded through its own LoadByDelinquencyRun.
            l_Result += p_objHistories.LoadByDelinquencyRun(m_iDelinquencyRunKey);
            return l_Result;
        }

        /// <summary>The batch log of the run's schedule.</summary>
        public DataTable LoadBatchManagerLog()
        {
            // Uses the schedule held in memory, so the run must be loaded first; otherwise the key
            // of a cleared schedule is used.
            return TaskLog.Load(m_Schedule.ScheduleKey);
        }

        #endregion
    }
}
