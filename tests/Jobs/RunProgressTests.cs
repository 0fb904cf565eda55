/*
 * Tests a run's progress page after Generate: refreshing shows progress and then the summary, Add
 * Another resets the entry page, and Cancel halts a scheduled run or a running one, or is refused
 * once the run has finished. Generate and RefreshToSummary are internal so the viewer and lookup
 * tests build their runs the same way. Each call of Generate uses its own client, so its run
 * belongs to that session.
 */
using System;
using System.Threading;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Job tests of a scheduled run's progress, summary and cancel, through the served site.</summary>
    [Collection("Site")]
    public class RunProgressTests
    {
        private readonly SiteFixture m_Site;

        public RunProgressTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
        }

        /// <summary>Opens the entry page and generates a run with the given method and start.</summary>
        internal static FormClient Generate(SiteFixture p_Site, string p_sProcess, string p_sBillType, string p_sStart)
        {
            // An empty bill type leaves that filter blank, "on" ticks the accounts box, and a null
            // start keeps the run-now method.
            FormClient l_Client = new FormClient(p_Site.BaseUrl);
            l_Client.Get("Open.aspx?moniker=Welririx.Billing.CreateDelinquencyRunApplet");
            l_Client.Set("ddbProcess", p_sProcess);
            l_Client.Set("ebBillType", p_sBillType);
            l_Client.Set("cbAccounts", "on");
            if (p_sStart != null)
            {
                // The method is raised before the start is set because the start box stays
                // disabled until the method 1 postback comes back.
                l_Client.Set("rbProcessingMethod", "1");
                l_Client.Raise(l_Client.Name("rbProcessingMethod"));
                l_Client.Set("ebDelinquencyRunStartDateTime", p_sStart);
            }
            l_Client.Click("btnGenerate");
            // Every caller gets a run that was accepted, or the test fails here rather than in a
            // later step.
            Assert.Contains("successfully scheduled", l_Client.Html);
            return l_Client;
        }

        /// <summary>Refreshes until the summary shows, returning the progress pages seen.</summary>
        internal static string RefreshToSummary(FormClient p_Client)
        {
            // Up to 120 refreshes 250 ms apart, about 30 s plus request time, stopping once the
            // URL is the summary; each page seen is appended so callers can assert on labels that
            // appear only mid-run. A client already on the summary gets an empty string back.
            string l_sSeen = "";
            for (int l_iTry = 0; l_iTry < 120 && !p_Client.Url.Contains("DelinquencyRunSummary.aspx"); l_iTry++)
            {
                p_Client.Click("btnRefresh");
                l_sSeen += p_Client.Html;
                Thread.Sleep(250);
            }
            Assert.Contains("DelinquencyRunSummary.aspx", p_Client.Url);
            return l_sSeen;
        }

        [Fact]
        public void RunNow_RefreshShowsProgressThenSummary_AndAddAnotherStartsOver()
        {
            FormClient l_Client = Generate(m_Site, "Full", "", null);
            string l_sSeen = RefreshToSummary(l_Client);
            // Progress and rate labels are checked in the pages seen on the way, and the run time
            // and completion date on the final summary.
            Assert.Matches("lblPercentageProgress\">\\d+ %", l_sSeen);
            Assert.Matches("lblAPM\">[\\d.,]+<", l_sSeen);
            Assert.Matches("\\d+ Hours and \\d+ Minutes", l_Client.Html);
            Assert.Matches("lblCompletedTime\">\\d+/\\d+/\\d{4}", l_Client.Html);

            // Add Another must give a fresh entry page: an empty bill type, a default process,
            // Generate enabled and no progress label.
            l_Client.Click("btnAddAnother");
            Assert.Contains("CreateDelinquencyRunPage.aspx", l_Client.Url);
            Assert.Equal("", l_Client.Attr("ebBillType", "value") ?? "");
            Assert.Matches("<option value=\"(Full|Reset|Both)\" selected", l_Client.Html);
            Assert.False(l_Client.IsDisabled("btnGenerate"));
            Assert.DoesNotContain("lblPercentageProgress", l_Client.Html);
        }

        [Fact]
        public void Cancel_HaltsARunScheduledAheadAndRefreshShowsTheSummary()
        {
            // Scheduled one hour ahead, the first refresh shows the Scheduled label with Cancel
            // enabled, and after Cancel one refresh goes straight to the summary.
            FormClient l_Client = Generate(m_Site, "Full", "", DateTime.Now.AddHours(1).ToString("M/d/yyyy h:mm tt"));
            l_Client.Click("btnRefresh");
            Assert.Contains("lblPercentageProgress\"> ...Scheduled.<", l_Client.Html);
            Assert.False(l_Client.IsDisabled("btnCancel"));
            l_Client.Click("btnCancel");
            l_Client.Click("btnRefresh");
            Assert.Contains("DelinquencyRunSummary.aspx", l_Client.Url);
        }
        [Fact]
        public void Cancel_HaltsARunningRun_AndOnAFinishedRunShowsWhyNot()
        {
            FormClient l_Client = Generate(m_Site, "Full", "", null);
            // The same 40-try, 100 ms poll makes the run running before Cancel.
            for (int l_iTry = 0; l_iTry < 40 && !System.Text.RegularExpressions.Regex.IsMatch(l_Client.Html, "lblPercentageProgress\">\\d+ %"); l_iTry++)
            {
                Thread.Sleep(100);
                l_Client.Click("btnRefresh");
            }
            l_Client.Click("btnCancel");
            l_Client.Click("btnRefresh");
            // Either result passes because the run may finish halting before the refresh returns.
            Assert.True(l_Client.Has("Halting...") || l_Client.Url.Contains("DelinquencyRunSummary.aspx"));
            RefreshToSummary(l_Client);

            l_Client = Generate(m_Site, "AdvanceOnly", "", null);
            l_Client.Click("btnRefresh");
            // The 12 s wait expects the AdvanceOnly run to be done, so Cancel reports that it
            // already finished; a slower run makes this step fail.
            Thread.Sleep(12000);
            l_Client.Click("btnCancel");
            Assert.Contains("already finished", l_Client.Html);
        }
    }
}
