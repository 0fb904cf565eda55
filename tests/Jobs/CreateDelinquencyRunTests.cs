/*
 * Drives the Create Delinquency Run entry page over HTTP with a FormClient on the shared site
 * fixture, and each test opens a fresh client so no form state carries over from another test. A
 * test sets posted values, raises postback events or clicks buttons, then asserts on the returned
 * HTML: which filters the process type and processing method disable or hide, how the bill type
 * popup fills its box, and which input Generate refuses. Tests in the "Site" collection share one
 * fixture, and xUnit runs them one after another rather than in parallel.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Job tests of the Create Delinquency Run page, through the served site.</summary>
    [Collection("Site")]
    public class CreateDelinquencyRunTests
    {
        /// <summary>
        /// The six filter boxes that AdvanceOnly disables and EntryOnly enables again; each name is
        /// passed as the assert message so a failure reports which box broke the rule.
        /// </summary>
        private static readonly string[] m_Filters = { "ebBillType", "ebAccountClass", "ebAccountArea", "ebGroup", "ebSubgroup", "ebBillingCycle" };
        private readonly SiteFixture m_Site;

        public CreateDelinquencyRunTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
        }

        private FormClient OpenEntryPage()
        {
            // A new client starts a new session, so it cannot see runs or form values left by an
            // earlier client.
            FormClient l_Client = new FormClient(m_Site.BaseUrl);
            l_Client.Get("Open.aspx?moniker=Welririx.Billing.CreateDelinquencyRunApplet");
            return l_Client;
        }

        [Fact]
        public void EntryPage_FollowsProcessTypeAndProcessingMethod()
        {
            FormClient l_Client = OpenEntryPage();
            // The default process is one of Full, Reset or Both, and the no-process value must not
            // be offered at all.
            Assert.DoesNotContain("No_Process", l_Client.Html);
            Assert.Matches("<option value=\"(Full|Reset|Both)\" selected", l_Client.Html);
            // With no run yet, Cancel is disabled, and the start time box is disabled while the
            // processing method is still run-now.
            Assert.True(l_Client.IsDisabled("btnCancel"));
            Assert.True(l_Client.IsHidden("ebAddressCycle") && l_Client.IsHidden("ebAddressRoute"));
            Assert.True(l_Client.IsDisabled("ebDelinquencyRunStartDateTime"));

            // Set only changes the posted value, and Raise posts it back as the control's change
            // event; without Raise the server never reapplies the enable and hide rules.
            l_Client.Set("ddbProcess", "AdvanceOnly");
            l_Client.Raise("ddbProcess");
            Assert.All(m_Filters, f => Assert.True(l_Client.IsDisabled(f), f));
            Assert.False(l_Client.IsHidden("cbAccounts"));

            l_Client.Set("ddbProcess", "EntryOnly");
            l_Client.Raise("ddbProcess");
            Assert.All(m_Filters, f => Assert.False(l_Client.IsDisabled(f), f));
            Assert.True(l_Client.IsHidden("cbAccounts"));

            // Radio buttons post back under their group name, which Name looks up. Method 1
            // enables the start time and method 0 disables it again.
            l_Client.Set("rbProcessingMethod", "1");
            l_Client.Raise(l_Client.Name("rbProcessingMethod"));
            Assert.False(l_Client.IsDisabled("ebDelinquencyRunStartDateTime"));
            l_Client.Set("rbProcessingMethod", "0");
            l_Client.Raise(l_Client.Name("rbProcessingMethod"));
            Assert.True(l_Client.IsDisabled("ebDelinquencyRunStartDateTime"));
        }
        [Fact]
        public void BillTypePopup_SelectFillsTheBox_AndGenerateSchedulesTheRun()
        {
            FormClient l_Client = OpenEntryPage();
            // The text typed before opening the popup filters its list, so WATER is listed and
            // SEWER is not.
            l_Client.Set("ebBillType", "WAT");
            l_Client.Click("ebBillType_popup");
            Assert.Contains("WATER", l_Client.Html);
            Assert.DoesNotContain("SEWER", l_Client.Html);
            // Choosing row 0 and Select writes that row's name back into the box.
            l_Client.Set("sel", "0");
            l_Client.Click("SearchSelectButton");
            Assert.Equal("WATER", l_Client.Attr("ebBillType", "value"));

            // After Generate the page turns into a progress view: the message carries the
            // scheduled date, the percentage label appears and Generate and the inputs lock.
            l_Client.Click("btnGenerate");
            Assert.Matches("successfully scheduled for \\d+/\\d+/\\d{4}", l_Client.Html);
            Assert.True(l_Client.IsDisabled("btnGenerate"));
            Assert.Contains("lblPercentageProgress", l_Client.Html);
            Assert.All(new[] { "ddbProcess", "ebBillType", "ebAccountArea", "cbAccounts", "ebDelinquencyRunStartDateTime" }, c => Assert.True(l_Client.IsDisabled(c), c));
        }

        [Fact]
        public void Generate_RefusesAnUnknownBillType_APastStartAndTextThatIsNoDate()
        {
            FormClient l_Client = OpenEntryPage();
            // A refused Generate leaves the button enabled so the user can correct the input and
            // try again.
            l_Client.Set("ebBillType", "NOSUCH");
            l_Client.Click("btnGenerate");
            Assert.Contains("Invalid Bill Type.", l_Client.Html);
            Assert.False(l_Client.IsDisabled("btnGenerate"));

            // The bill type is cleared so that the next refusal can only come from the start time,
            // and method 1 is raised first because the start box stays disabled until then.
            l_Client.Set("ebBillType", "");
            l_Client.Set("rbProcessingMethod", "1");
            l_Client.Raise(l_Client.Name("rbProcessingMethod"));
            l_Client.Set("ebDelinquencyRunStartDateTime", "1/1/2020 10:00 AM");
            l_Client.Click("btnGenerate");
            Assert.Contains("already past", l_Client.Html);
            Assert.False(l_Client.IsDisabled("btnGenerate"));

            // Neither month-first nor day-first order makes 31/31 a real date, so the date check
            // must refuse it.
            l_Client.Set("ebDelinquencyRunStartDateTime", "31/31/2026");
            l_Client.Click("btnGenerate");
            Assert.Contains("Please enter a valid date.", l_Client.Html);
            Assert.False(l_Client.IsDisabled("btnGenerate"));
        }
    }
}
