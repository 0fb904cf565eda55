/*
 * Creates delinquency runs with the RunProgressTests helpers, waits for each to finish, and opens
 * the info viewer from the run summary. One test checks the status lines, the Accounts, Logs and
 * Exceptions tabs, a column sort and Close; the other checks that an EntryOnly run hides the
 * exceptions tab and the auto-decrement check box, and that Previous and Next move between two
 * runs. Any change to Generate or RefreshToSummary changes what these tests start from.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Job tests of the delinquency run info viewer, through the served site.</summary>
    [Collection("Site")]
    public class InfoViewerTests
    {
        private readonly SiteFixture m_Site;

        public InfoViewerTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
        }

        private FormClient FinishedRunViewer(string p_sProcess, string p_sBillType)
        {
            // A null start runs the job now, and RefreshToSummary waits for the summary page so
            // the run has finished before View opens it.
            FormClient l_Client = RunProgressTests.Generate(m_Site, p_sProcess, p_sBillType, null);
            RunProgressTests.RefreshToSummary(l_Client);
            l_Client.Click("btnView");
            Assert.Contains("DelinquencyRunInfoviewer.aspx", l_Client.Url);
            return l_Client;
        }

        [Fact]
        public void View_ShowsStatusAccountsLogAndSortableExceptions()
        {
            FormClient l_Client = FinishedRunViewer("Full", "");
            Assert.Matches("lblPenaltyRunKey\">\\d+<", l_Client.Html);
            Assert.True(l_Client.IsDisabled("btnCancel"));
            Assert.Matches("Started on \\d+/\\d+/\\d{4} at .* by John Smith", l_Client.Html);
            Assert.Contains("Entry Run", l_Client.Html);
            Assert.Contains("Advancement Run", l_Client.Html);
            Assert.Matches("Completed on \\d+/\\d+/\\d{4}", l_Client.Html);
            Assert.Contains("Total Run Time", l_Client.Html);
            Assert.Matches("\\d+ Accounts? Entered", l_Client.Html);
            Assert.Matches("\\d+ Accounts? Advanced", l_Client.Html);
            // The closing "<" makes the label match only the singular text, so a count that comes
            // out plural fails.
            Assert.Contains("1 Delinquency Exception<", l_Client.Html);

            l_Client.Click("tabAccounts");
            Assert.Contains("<td>Advanced</td>", l_Client.Html);
            l_Client.Click("tabLogs");
            Assert.Contains("Completed", l_Client.Html);
            l_Client.Click("tabExceptions");
            Assert.Contains("names bill type 99", l_Client.Html);
            // The Message column's sort link is found by the postback value ending in
            // "|sort:Message" and raised; after sorting the same exception must still be listed
            // and no wxMessages block may appear.
            l_Client.Raise(Regex.Match(l_Client.Html, "value=\"([^\"]*\\|sort:Message)\"").Groups[1].Value);
            Assert.Contains("names bill type 99", l_Client.Html);
            Assert.DoesNotContain("wxMessages", l_Client.Html);

            // A viewer opened from the summary returns there on Close.
            l_Client.Click("btnClose");
            Assert.Contains("DelinquencyRunSummary.aspx", l_Client.Url);
        }

        [Fact]
        public void View_HidesExceptionsAndCheckBoxWhereTheRunHasNone_AndPreviousNextMove()
        {
            FormClient l_Client = FinishedRunViewer("EntryOnly", "WATER");
            Assert.True(l_Client.IsHidden("tabExceptions"));
            Assert.True(l_Client.IsHidden("chkAutoDecrementAndResolve"));
            Assert.DoesNotContain("Advancement Run", l_Client.Html);
            // The first run's key is kept so Previous can be checked against it after a second run
            // exists.
            string l_sEntryKey = Key(l_Client);

            // Close then Add Another gives a fresh entry page, and AdvanceOnly generates a second
            // run whose viewer shows an exceptions tab.
            l_Client.Click("btnClose");
            l_Client.Click("btnAddAnother");
            l_Client.Set("ddbProcess", "AdvanceOnly");
            l_Client.Click("btnGenerate");
            RunProgressTests.RefreshToSummary(l_Client);
            l_Client.Click("btnView");
            string l_sKey = Key(l_Client);
            Assert.False(l_Client.IsHidden("tabExceptions"));
            // Previous can only land on the EntryOnly run if no other run is created in between,
            // which the serial "Site" collection provides.
            l_Client.Click("btnPrevious");
            Assert.Equal(l_sEntryKey, Key(l_Client));
            Assert.Contains("Process: EntryOnly", l_Client.Html);
            Assert.True(l_Client.IsHidden("tabExceptions"));
            l_Client.Click("btnNext");
            Assert.Equal(l_sKey, Key(l_Client));
            Assert.Contains("Advancement Run", l_Client.Html);
            Assert.False(l_Client.IsHidden("tabExceptions"));
        }

        private static string Key(FormClient p_Client)
        {
            // A page without the key label yields an empty string, since a failed match has an
            // empty group.
            return Regex.Match(p_Client.Html, "lblPenaltyRunKey\">(\\d+)<").Groups[1].Value;
        }
    }
}
