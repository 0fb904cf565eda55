/*
 * Builds a throwaway store for each test and drives the delinquency run against it. The
 * constructor fills a new temp folder with the App_Data XML files plus a generated Test.xml, then
 * points ServerApplication.DataPath and DataStore at that folder. Each test schedules a run
 * through the Schedule helper and then advances the batch worker by calling BatchManager.Poll.
 * After each poll, LoadByKey refreshes the run's schedule status, counters and timestamps.
 * Delinquent and Stage read the stored account rows, so each test checks both what the run reports
 * and what it wrote to the accounts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// The delinquency run's processing rules, run by the batch stand-in's worker over a small
    /// store. Accounts: 2 enters; 3 is delinquent with a past-due amount (advances); 4 is
    /// delinquent with nothing past due (resolves); 5 (SEWER) enters; 6 names bill type 99 and
    /// 7 names bill 99 (exceptions).
    /// </summary>
    [Collection("Store")]
    public class ProcessingTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for each test, so every test gets its own folder and a
        /// fresh copy of the store.
        /// </summary>
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "delinquency-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Order matters here: the folder has to hold every XML file, including Test.xml, before
        /// DataStore.Load reads it.
        /// </summary>
        public ProcessingTests()
        {
            Directory.CreateDirectory(m_sFolder);
            // The copied files supply whatever the store holds besides the test tables written
            // below. SrcAppData finds the folder by walking up from the test binaries.
            foreach (string l_sFile in Directory.GetFiles(SrcAppData(), "*.xml"))
            {
                File.Copy(l_sFile, Path.Combine(m_sFolder, Path.GetFileName(l_sFile)));
            }
            // Bill type 99 and bill 99 have no rows in BillType or Bill. Schedule, TaskLog and
            // SystemException get columns but no rows, so every schedule, log entry and exception
            // comes from the run under test.
            File.WriteAllText(Path.Combine(m_sFolder, "Test.xml"), "<Store>"
                + Table("BillType", "BillTypeKey:Int32 BillType:String Status:String",
                    "BillTypeKey='2' BillType='WATER' Status='ACTIVE'", "BillTypeKey='3' BillType='SEWER' Status='ACTIVE'")
                + Table("Bill", "BillKey:Int32", "BillKey='2'", "BillKey='3'", "BillKey='4'", "BillKey='5'", "BillKey='6'")
                + Table("Account", "AccountKey:Int32 BillTypeKey:Int32 BillKey:Int32 AccountClass:String AccountArea:String AccountGroup:String "
                    + "SubGroup:String BillingCycle:String RouteKey:Int32 ReadingCycle:String PastDueAmount:Double IsDelinquent:Boolean DelinquencyStage:Int32",
                    Account(2, 2, 2, 10, false, 0), Account(3, 2, 3, 5, true, 1), Account(4, 3, 4, 0, true, 2),
                    Account(5, 3, 5, 20, false, 0), Account(6, 99, 6, 10, false, 0), Account(7, 2, 99, 10, false, 0))
                + Table("Schedule", "ScheduleKey:Int32 StartingDate:DateTime ScheduleType:Int32 WeekOfMonth:Int32 ScheduleStatus:Int32 "
                    + "ServerKey:Int32 TaskName:String TaskType:String Moniker:String TaskStatus:Int32 LastInvocationStatus:Int32")
                + Table("TaskLog", "TaskLogKey:Int32 ScheduleKey:Int32 LogDateTime:DateTime Status:String Note:String")
                + Table("SystemException", "SystemExceptionKey:Int32 ProcessKey:Int32 ProcessType:Int32 AccountKey:Int32 ExceptionDate:DateTime Message:String")
                + "</Store>");
            ServerApplication.DataPath = m_sFolder;
            DataStore.Load(m_sFolder);
        }

        public void Dispose()
        {
            // The recursive delete removes the copied and generated files together with the
            // folder.
            Directory.Delete(m_sFolder, true);
        }

        /// <summary>
        /// Expected results traced from the fixture. Accounts 2 and 5 enter at stage 1, and account
        /// 3 goes from stage 1 to 2. Account 4 (stage 2, nothing past due) is resolved to stage 0
        /// only when the flag is on; otherwise it stays delinquent at stage 2. The advanced count
        /// is therefore 2 (accounts 3 and 4) with the flag and 1 without.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FullRunAdvancesOrResolvesThenEntersAndRecordsExceptionsOnce(bool p_bAutoDecAndResolve)
        {
            // Bill type key 1 and commit number 2. RunToEnd keeps polling until
            // LastInvocationStatus leaves None.
            DelinquencyRun l_Run = RunToEnd(Schedule(DelinquencyProcessType.Full, p_bAutoDecAndResolve, 1, 2, DateTime.Now));

            Assert.Equal(BatchTaskLastInvocationStatus.Success, l_Run.Schedule.LastInvocationStatus);
            // The batch log must hold exactly two rows, Started then Completed, in that order.
            Assert.Equal(new[] { "Started", "Completed" }, l_Run.LoadBatchManagerLog().Rows.Cast<DataRow>().Select(r => (string)r["Status"]));
            Assert.True(Delinquent(2) && Stage(2) == 1 && Delinquent(5) && Stage(5) == 1);
            Assert.Equal(2, Stage(3));
            Assert.Equal(!p_bAutoDecAndResolve, Delinquent(4));
            Assert.Equal(p_bAutoDecAndResolve ? 0 : 2, Stage(4));
            Assert.Equal(2, l_Run.NumberOfEntryAccounts);
            Assert.Equal(p_bAutoDecAndResolve ? 2 : 1, l_Run.NumberOfAdvancedAccounts);
            // All six accounts are counted, including the two that end in exceptions.
            Assert.Equal(6, l_Run.TotalNumberOfAccounts);

            // Both phases visit the broken accounts; each is one exception and is left as it was.
            Assert.Equal(2, l_Run.NumberOfExceptions);
            // The exception rows are compared in order, so account 6 must be recorded before
            // account 7.
            Assert.Equal(new[] { 6, 7 }, l_Run.LoadSystemExceptions().Cast<DataRow>().Select(r => (int)r["AccountKey"]));
            Assert.False(Delinquent(6) || Delinquent(7));

            IDelinquencyHistoryCollection l_Histories = null;
            Assert.True(l_Run.LoadDelinquencyHistories(ref l_Histories).IsSuccess);
            // Each history reads "AccountKey Action Stage" in creation order. Advancement entries
            // (3, then 4 when resolving) come before entry entries (2, then 5). With the flag off,
            // account 4 gets no history row.
            string[] l_Expected = p_bAutoDecAndResolve ? new[] { "3 Advanced 2", "4 Resolved 0", "2 Entered 1", "5 Entered 1" } : new[] { "3 Advanced 2", "2 Entered 1", "5 Entered 1" };
            Assert.Equal(l_Expected, l_Histories.Cast<DelinquencyHistory>().Select(h => h.AccountKey + " " + h.Action + " " + h.Stage));

            Assert.NotEqual(NullDefault.DateTimeDefault, l_Run.StartAdvancementRun);
            // The chain requires the advancement phase to finish before the entry phase starts.
            Assert.True(l_Run.StartAdvancementRun <= l_Run.EndAdvancementRun && l_Run.EndAdvancementRun <= l_Run.StartEntryRun && l_Run.StartEntryRun <= l_Run.EndEntryRun);
        }

        /// <summary>
        /// EntryOnly with bill type 2 counts only accounts 2, 3 and 7, giving a total of 3. Account
        /// 2 enters, SEWER account 5 stays out, account 3 keeps stage 1, and account 7's missing
        /// bill is the one exception. AdvanceOnly with the same filter still counts all six
        /// accounts and advances three: 2 (stage 1 to 2), 3 (stage 1 to 2) and 4 (resolved).
        /// </summary>
        [Fact]
        public void FiltersLimitTheAccountsExceptForAdvanceOnlyRuns()
        {
            DelinquencyRun l_Entry = RunToEnd(Schedule(DelinquencyProcessType.EntryOnly, false, 2, 5, DateTime.Now));
            Assert.Equal(3, l_Entry.TotalNumberOfAccounts);
            Assert.True(Delinquent(2));
            Assert.False(Delinquent(5));
            Assert.Equal(1, Stage(3));
            Assert.Equal(1, l_Entry.NumberOfEntryAccounts);
            Assert.Equal(1, l_Entry.NumberOfExceptions);

            DelinquencyRun l_Advance = RunToEnd(Schedule(DelinquencyProcessType.AdvanceOnly, true, 2, 5, DateTime.Now));
            Assert.Equal(6, l_Advance.TotalNumberOfAccounts);
            Assert.Equal(3, l_Advance.NumberOfAdvancedAccounts);
            Assert.Equal(2, Stage(2));
            Assert.Equal(2, Stage(3));
            Assert.False(Delinquent(4));
            Assert.False(Delinquent(5));
        }

        /// <summary>
        /// Commit number 1, so one poll starts the run and leaves it processing. The halt is
        /// accepted (l_bValid true), and two more polls must end the run as Halted and Stopped.
        /// Account 3 must still be at stage 1, and EndAdvancementRun must never have been set.
        /// </summary>
        [Fact]
        public void HaltTakesEffectAtTheNextCommit()
        {
            DelinquencyRun l_Run = Schedule(DelinquencyProcessType.Full, true, 1, 1, DateTime.Now);
            BatchManager.Poll();
            Assert.True(l_Run.LoadByKey().IsSuccess);
            Assert.True(l_Run.IsProcessing);

            // Both values are outputs of HaltThisRun. l_bValid says whether the halt was accepted,
            // and l_sResourceID is read as a message key when it was not.
            string l_sResourceID = NullDefault.StringDefault;
            bool l_bValid = false;
            Assert.True(l_Run.HaltThisRun(ref l_sResourceID, ref l_bValid).IsSuccess);
            Assert.True(l_bValid);
            BatchManager.Poll();
            BatchManager.Poll();
            Assert.True(l_Run.LoadByKey().IsSuccess);

            Assert.Equal(BatchTaskLastInvocationStatus.Halted, l_Run.Schedule.LastInvocationStatus);
            Assert.Equal(BatchTaskStatus.Stopped, l_Run.Schedule.TaskStatus);
            Assert.Equal(1, Stage(3));
            Assert.Equal(NullDefault.DateTimeDefault, l_Run.EndAdvancementRun);
        }

        /// <summary>
        /// A run starting an hour from now is not started by a poll, so its status stays None.
        /// Halting it must mark it UserCanceled and Stopped at once, and a later poll must leave
        /// account 3 alone. Halting a finished run still returns success, but with l_bValid false,
        /// a resource ID that resolves through ServerApplication.Strings, and the run's status
        /// unchanged.
        /// </summary>
        [Fact]
        public void HaltCancelsARunNotStartedAndRefusesAFinishedOne()
        {
            DelinquencyRun l_Later = Schedule(DelinquencyProcessType.Full, true, 1, 5, DateTime.Now.AddHours(1));
            BatchManager.Poll();
            Assert.True(l_Later.LoadByKey().IsSuccess);
            Assert.Equal(BatchTaskLastInvocationStatus.None, l_Later.Schedule.LastInvocationStatus);

            string l_sResourceID = NullDefault.StringDefault;
            bool l_bValid = false;
            Assert.True(l_Later.HaltThisRun(ref l_sResourceID, ref l_bValid).IsSuccess);
            Assert.True(l_bValid);
            Assert.Equal(BatchTaskLastInvocationStatus.UserCanceled, l_Later.Schedule.LastInvocationStatus);
            Assert.Equal(BatchTaskStatus.Stopped, l_Later.Schedule.TaskStatus);
            BatchManager.Poll();
            Assert.Equal(1, Stage(3));

            DelinquencyRun l_Done = RunToEnd(Schedule(DelinquencyProcessType.EntryOnly, false, 1, 5, DateTime.Now));
            Assert.True(l_Done.HaltThisRun(ref l_sResourceID, ref l_bValid).IsSuccess);
            Assert.False(l_bValid);
            string l_sText = NullDefault.StringDefault;
            Assert.True(ServerApplication.Strings.LoadLocalString(ref l_sText, this, l_sResourceID).IsSuccess);
            Assert.Equal(BatchTaskLastInvocationStatus.Success, l_Done.Schedule.LastInvocationStatus);
        }

        /// <summary>
        /// Sets the process type, the auto-resolve flag, the bill type key, the start date and the
        /// task moniker, then requires ScheduleDelinquencyRun with the given commit number to
        /// succeed.
        /// </summary>
        private static DelinquencyRun Schedule(DelinquencyProcessType p_Type, bool p_bAutoDecAndResolve, int p_iBillTypeKey, int p_iCommitNumber, DateTime p_Start)
        {
            DelinquencyRun l_Run = new DelinquencyRun();
            l_Run.DelinquencyProcessType = p_Type;
            l_Run.IsAutoDecAndResolve = p_bAutoDecAndResolve;
            l_Run.BillType.BillTypeKey = p_iBillTypeKey;
            l_Run.Schedule.TimeSchedule.StartingDate = p_Start;
            l_Run.Schedule.Task.Moniker = "Welririx.Billing.DelinquencyRun";
            Assert.True(l_Run.ScheduleDelinquencyRun(p_iCommitNumber).IsSuccess);
            return l_Run;
        }

        /// <summary>Polls the worker until the run has finished.</summary>
        private static DelinquencyRun RunToEnd(DelinquencyRun p_Run)
        {
            // At most 50 polls, with the run reloaded after each one. If the run never finishes,
            // it comes back still at None and the caller's assertions fail.
            for (int l_iPoll = 0; l_iPoll < 50 && p_Run.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.None; l_iPoll++)
            {
                Assert.True(BatchManager.Poll().IsSuccess);
                Assert.True(p_Run.LoadByKey().IsSuccess);
            }
            return p_Run;
        }

        private static bool Delinquent(int p_iAccountKey)
        {
            return (bool)DataStore.FindRow("Account", "AccountKey", p_iAccountKey)["IsDelinquent"];
        }

        private static int Stage(int p_iAccountKey)
        {
            return (int)DataStore.FindRow("Account", "AccountKey", p_iAccountKey)["DelinquencyStage"];
        }

        private static string Account(int p_iKey, int p_iBillTypeKey, int p_iBillKey, double p_dPastDue, bool p_bDelinquent, int p_iStage)
        {
            // Example: Account(3, 2, 3, 5, true, 1) gives "AccountKey='3' BillTypeKey='2'
            // BillKey='3' PastDueAmount='5' IsDelinquent='true' DelinquencyStage='1'". The bool is
            // lowercased because ToString gives "True". Columns not named here, such as
            // AccountClass, get no attribute.
            return string.Format("AccountKey='{0}' BillTypeKey='{1}' BillKey='{2}' PastDueAmount='{3}' IsDelinquent='{4}' DelinquencyStage='{5}'",
                p_iKey, p_iBillTypeKey, p_iBillKey, p_dPastDue, p_bDelinquent.ToString().ToLowerInvariant(), p_iStage);
        }

        /// <summary>A Store table: columns as "Name:Type ...", rows as attribute text.</summary>
        private static string Table(string p_sName, string p_sColumns, params string[] p_Rows)
        {
            // Example: Table("Bill", "BillKey:Int32", "BillKey='2'") gives "<Table
            // name='Bill'><Column name='BillKey' type='Int32'/><Row BillKey='2'/></Table>".
            // Columns are split on single spaces and then on ':', so a column spec without ':'
            // throws.
            return "<Table name='" + p_sName + "'>"
                + string.Concat(p_sColumns.Split(' ').Select(c => "<Column name='" + c.Split(':')[0] + "' type='" + c.Split(':')[1] + "'/>"))
                + string.Concat(p_Rows.Select(r => "<Row " + r + "/>"))
                + "</Table>";
        }

        /// <summary>The repository's src/App_Data, found above the test's folder.</summary>
        private static string SrcAppData()
        {
            // Climbs parent folders from the base directory. If no ancestor has src/App_Data,
            // Parent reaches null and the next FullName access throws.
            DirectoryInfo l_Folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(l_Folder.FullName, "src", "App_Data")))
            {
                l_Folder = l_Folder.Parent;
            }
            return Path.Combine(l_Folder.FullName, "src", "App_Data");
        }
    }
}
