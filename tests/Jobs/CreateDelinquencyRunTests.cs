using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Job tests of the Create Delinquency Run page, through the served site.</summary>
    [Collection("Site")]
    public class CreateDelinquencyRunTests
    {
        private static readonly string[] m_Filters = { "ebBillType", "ebAccountClass", "ebAccountArea", "ebGroup", "ebSubgroup", "ebBillingCycle" };
        private readonly SiteFixture m_Site;

        public CreateDelinquencyRunTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
        }

        private FormClient OpenEntryPage()
        {
            FormClient l_Client = new FormClient(m_Site.BaseUrl);
            l_Client.Get("Open.aspx?moniker=Welririx.Billing.CreateDelinquencyRunApplet");
            return l_Client;
        }

        [Fact]
        public void EntryPage_FollowsProcessTypeAndProcessingMethod()
        {
            FormClient l_Client = OpenEntryPage();
            Assert.DoesNotContain("No_Process", l_Client.Html);
            Assert.Matches("<option value=\"(Full|Reset|Both)\" selected", l_Client.Html);
            Assert.True(l_Client.IsDisabled("btnCancel"));
            Assert.True(l_Client.IsHidden("ebAddressCycle") && l_Client.IsHidden("ebAddressRoute"));
            Assert.True(l_Client.IsDisabled("ebDelinquencyRunStartDateTime"));

            l_Client.Set("ddbProcess", "AdvanceOnly");
            l_Client.Raise("ddbProcess");
            Assert.All(m_Filters, f => Assert.True(l_Client.IsDisabled(f), f));
            Assert.False(l_Client.IsHidden("cbAccounts"));

            l_Client.Set("ddbProcess", "EntryOnly");
            l_Client.Raise("ddbProcess");
            Assert.All(m_Filters, f => Assert.False(l_Client.IsDisabled(f), f));
            Assert.True(l_Client.IsHidden("cbAccounts"));

            l_Client.Set("rbProcessingMethod", "1");
            l_Client.Raise(l_Client.Name("rbProcessingMethod"));
            Assert.False(l_Client.IsDisabled("ebDelinquencyRunStartDateTime"));
            l_Client.Set("rbProcessingMethod", "0");
            l_Client.Raise(l_Client.Name("rbProcessingMethod"));
            Assert.True(l_Client.IsDisabled("ebDelinquencyRunStartDateTime"));
        }
    }
}
