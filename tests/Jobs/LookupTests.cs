/*
 * Tests the delinquency run lookup: searches by initiated dates, the run assessment popup on the
 * search box, and the info viewer opened from a result row, including Cancel on a scheduled run
 * and on a running one. Rows are recognised by postback values ending in "|row:n", and Keys reads
 * each row's run key in page order, so an index into its result is also the row number to raise.
 * Runs are created with RunProgressTests.Generate on separate clients.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Job tests of the lookup, the assessment popup and the viewer opened from it.</summary>
    [Collection("Site")]
    public class LookupTests
    {
        private readonly SiteFixture m_Site;

        public LookupTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
        }

        private FormClient OpenLookup()
        {
            // Each call opens the lookup applet in a new session, with no search done yet.
            FormClient l_Client = new FormClient(m_Site.BaseUrl);
            l_Client.Get("Open.aspx?moniker=Welririx.Billing.DelinquencyRunLookupApplet");
            return l_Client;
        }

        private static int[] Keys(FormClient p_Client)
        {
            // Reads the key cell of every result row in page order, so index i belongs to the row
            // raised as "|row:i".
            return Regex.Matches(p_Client.Html, "\\|row:\\d+\">(\\d+)<").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        private static void Search(FormClient p_Client, string p_sFrom, string p_sTo)
        {
            // An empty string leaves that bound of the date range open.
            p_Client.Set("ebInitiatedOn", p_sFrom);
            p_Client.Set("ebInitiatedTo", p_sTo);
            p_Client.Click("SearchSearchButton");
        }

        /// <summary>Opens the viewer of the newest run from the lookup.</summary>
        private FormClient ViewNewestRun()
        {
            // Searching with no criteria lists every run on the site.
            FormClient l_Client = OpenLookup();
            l_Client.Click("SearchSearchButton");
            int[] l_Keys = Keys(l_Client);
            // The row of the largest key is raised; for keys [3, 7, 5] Max is 7 at index 1, so the
            // value ending in "|row:1" is posted.
            l_Client.Raise(Regex.Match(l_Client.Html, "value=\"([^\"]*\\|row:" + Array.IndexOf(l_Keys, l_Keys.Max()) + ")\"").Groups[1].Value);
            Assert.Contains("DelinquencyRunInfoviewer.aspx", l_Client.Url);
            return l_Client;
        }

        [Fact]
        public void Lookup_SearchesByInitiatedDates_AndSearchesAgainAfterTheViewer()
        {
            // At least one run is created first so the unbounded search cannot come back empty.
            RunProgressTests.Generate(m_Site, "EntryOnly", "SEWER", null);
            FormClient l_Client = OpenLookup();
            Assert.True(l_Client.IsHidden("SearchSelectButton") && l_Client.IsHidden("SearchPrintButton"));
            Assert.True(l_Client.IsHidden("SearchEdit_ebWaterMeterCycle") && l_Client.IsHidden("SearchEdit_ebAddressRoute"));
            // Dates are written month first without leading zeros, the same form the page's own
            // dates take.
            string l_sToday = DateTime.Today.ToString("M/d/yyyy");
            string l_sTomorrow = DateTime.Today.AddDays(1).ToString("M/d/yyyy");
            Search(l_Client, "", "");
            int l_iAll = Keys(l_Client).Length;
            Assert.True(l_iAll > 0);
            // Taken together these expectations make the To date exclude its own day: From today
            // finds every run, To today and Today to Today find none, and To tomorrow finds every
            // run.
            Search(l_Client, l_sToday, "");
            Assert.Equal(l_iAll, Keys(l_Client).Length);
            Search(l_Client, l_sTomorrow, "");
            Assert.Empty(Keys(l_Client));
            Search(l_Client, "", l_sToday);
            Assert.Empty(Keys(l_Client));
            Search(l_Client, "", l_sTomorrow);
            Assert.Equal(l_iAll, Keys(l_Client).Length);
            Search(l_Client, l_sToday, l_sToday);
            Assert.Empty(Keys(l_Client));
            Search(l_Client, "31/31/2026", "");
            Assert.Contains("Please enter a valid date.", l_Client.Html);

            // With a viewer open from row 0, another client creates a run; on Close the lookup in
            // Frame.aspx must search again, so it lists one row more than the count taken after
            // the first Generate.
            Search(l_Client, "", "");
            l_Client.Raise(Regex.Match(l_Client.Html, "value=\"([^\"]*\\|row:0)\"").Groups[1].Value);
            Assert.Contains("DelinquencyRunInfoviewer.aspx", l_Client.Url);
            RunProgressTests.Generate(m_Site, "EntryOnly", "SEWER", null);
            l_Client.Click("btnClose");
            Assert.Contains("Frame.aspx", l_Client.Url);
            Assert.Equal(l_iAll + 1, Keys(l_Client).Length);
        }

        [Fact]
        public void AssessmentPopup_ListsTheRunInTheBox_AndSelectReturnsIt()
        {
            RunProgressTests.Generate(m_Site, "EntryOnly", "SEWER", null);
            FormClient l_Client = OpenLookup();
            l_Client.Click("SearchSearchButton");
            int[] l_Keys = Keys(l_Client);
            // The smallest key is used so the popup search is for a run that the listing has
            // already shown.
            int l_iKey = l_Keys.Min();

            // Text typed into the box before the popup is used as the run key and narrows the list
            // to exactly one selectable row, counted by names ending in "$sel".
            l_Client.Set("SearchEdit_ebDelinquencyRun", l_iKey.ToString());
            l_Client.Click("SearchEdit_ebDelinquencyRun_popup");
            Assert.Equal(l_iKey.ToString(), l_Client.Attr("SearchEdit_ebDelinquencyRunKey", "value"));
            Assert.Equal(1, Regex.Matches(l_Client.Html, "\\$sel\"").Count);
            l_Client.Set("sel", "0");
            l_Client.Click("SearchSelectButton");
            Assert.Equal(l_iKey.ToString(), l_Client.Attr("SearchEdit_ebDelinquencyRun", "value"));

            // With the box empty the popup lists every run, the same count as the lookup's rows,
            // provided no run was created between the two searches.
            l_Client.Set("SearchEdit_ebDelinquencyRun", "");
            l_Client.Click("SearchEdit_ebDelinquencyRun_popup");
            Assert.Equal(l_Keys.Length, Regex.Matches(l_Client.Html, "\\$sel\"").Count);
        }

        [Fact]
        public void Viewer_ShowsAScheduledRun_AndCancelAsksYesOrNoOnARunningRun()
        {
            // A start one hour ahead keeps the run scheduled, so the viewer says Scheduled on and
            // nothing is left to cancel.
            RunProgressTests.Generate(m_Site, "Full", "", DateTime.Now.AddHours(1).ToString("M/d/yyyy h:mm tt"));
            FormClient l_Viewer = ViewNewestRun();
            Assert.Contains("Scheduled on", l_Viewer.Html);
            Assert.True(l_Viewer.IsDisabled("btnCancel"));

            FormClient l_Run = RunProgressTests.Generate(m_Site, "Full", "", null);
            // Up to 40 refreshes 100 ms apart, about 4 s, until the progress label shows a number,
            // so the run is running when the viewer opens.
            for (int l_iTry = 0; l_iTry < 40 && !Regex.IsMatch(l_Run.Html, "lblPercentageProgress\">\\d+ %"); l_iTry++)
            {
                Thread.Sleep(100);
                l_Run.Click("btnRefresh");
            }
            // The run just started has the largest key, so the newest-run viewer opens it.
            l_Viewer = ViewNewestRun();
            Assert.False(l_Viewer.IsDisabled("btnCancel"));
            l_Viewer.Click("btnCancel");
            Assert.Contains("Are you sure you want to cancel", l_Viewer.Html);
            // The answer to the confirmation box is posted in the __AMSGBOX field: No leaves
            // Cancel enabled, and Yes cancels the run and disables it.
            l_Viewer.Submit("__AMSGBOX", "No");
            Assert.False(l_Viewer.IsDisabled("btnCancel"));
            l_Viewer.Click("btnCancel");
            l_Viewer.Submit("__AMSGBOX", "Yes");
            Assert.True(l_Viewer.IsDisabled("btnCancel"));
            // The test waits until the cancelled run reaches its summary before it ends.
            RunProgressTests.RefreshToSummary(l_Run);
        }
    }
}
