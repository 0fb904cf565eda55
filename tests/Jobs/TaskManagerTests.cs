/*
 * Tests the delinquency run task's condition page on Tasks.aspx: the defaults of a new task, the
 * bill type popup, Save storing the condition as XML, reopening a saved task, the process type
 * rules and saves refused by a failed check. Save reads the stored XML back from the task list on
 * a separate client, so assertions see what was persisted, not what the form holds. Refused saves
 * are checked by the absence of the saved message and by an unchanged task count.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Tests of the delinquency run task's condition page, through the task manager stand-in.</summary>
    [Collection("Site")]
    public class TaskManagerTests
    {
        private readonly SiteFixture m_Site;

        public TaskManagerTests(SiteFixture p_Site)
        {
            m_Site = p_Site;
        }

        private FormClient NewTask()
        {
            // "open=new" opens an empty task with the page's default values.
            FormClient l_Client = new FormClient(m_Site.BaseUrl);
            l_Client.Get("Tasks.aspx?open=new");
            return l_Client;
        }

        /// <summary>Saves the page's task and returns its stored XML.</summary>
        private string Save(FormClient p_Client, string p_sProcess, string p_sArea)
        {
            p_Client.Set("ddProcess", p_sProcess);
            // A null area leaves the box as it is, which matters when the process type has
            // disabled it, while an empty string clears it.
            if (p_sArea != null)
            {
                p_Client.Set("ebAccountArea", p_sArea);
            }
            p_Client.Click("btnSave");
            // The key comes from the "Task n saved." message; an empty key means the save was
            // refused.
            string l_sKey = Regex.Match(p_Client.Html, "Task (\\d+) saved\\.").Groups[1].Value;
            Assert.NotEqual("", l_sKey);
            FormClient l_List = new FormClient(m_Site.BaseUrl);
            l_List.Get("Tasks.aspx");
            // On the task list, the first <pre> after the task's own open link holds its XML;
            // Singleline lets ".*?" cross lines, and HtmlDecode turns the escaped text back into
            // tags callers can match.
            return WebUtility.HtmlDecode(Regex.Match(l_List.Html, "open=" + l_sKey + "\".*?<pre>(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value);
        }

        [Fact]
        public void NewTask_SaveStoresTheCondition_AndOpenShowsItAgain()
        {
            FormClient l_Client = NewTask();
            // A new task starts with a process from Full, Reset or Both, a commit interval of 5,
            // and address cycle and route hidden.
            Assert.DoesNotContain("toStringNotUsed", l_Client.Html);
            Assert.Matches("<option value=\"(Full|Reset|Both)\" selected", l_Client.Html);
            Assert.Equal("5", l_Client.Attr("ebCommitInterval", "value"));
            Assert.True(l_Client.IsHidden("ebAddressCycle") && l_Client.IsHidden("ebAddressRoute"));

            l_Client.Set("ebBillType", "WAT");
            l_Client.Click("ebBillType_popup");
            l_Client.Set("sel", "0");
            l_Client.Click("SearchSelectButton");
            Assert.Equal("WATER", l_Client.Attr("ebBillType", "value"));

            string l_sXml = Save(l_Client, "Full", "NORTH");
            // The bill type is stored by its number, not the WATER text shown in the box, and
            // filters left empty are stored as ****.
            Assert.Contains("<BillType>2</BillType>", l_sXml);
            Assert.Contains("<AccountArea>NORTH</AccountArea>", l_sXml);
            Assert.Contains("<AccountClass>****</AccountClass>", l_sXml);
            Assert.Contains("<Subgroup>****</Subgroup>", l_sXml);
            Assert.Contains("<MeterReadingRoute>1</MeterReadingRoute>", l_sXml);
            Assert.Contains("<RunBy>JSMITH</RunBy>", l_sXml);

            // Reopening by key must restore the process, bill type and area, while an empty
            // account class has no value attribute, so Attr returns null.
            string l_sKey = Regex.Match(l_Client.Html, "Task (\\d+) saved\\.").Groups[1].Value;
            l_Client.Get("Tasks.aspx?open=" + l_sKey);
            Assert.Contains("<option value=\"Full\" selected", l_Client.Html);
            Assert.Equal("WATER", l_Client.Attr("ebBillType", "value"));
            Assert.Equal("NORTH", l_Client.Attr("ebAccountArea", "value"));
            Assert.Null(l_Client.Attr("ebAccountClass", "value"));
        }

        [Fact]
        public void Save_FollowsTheProcessTypeRules_AndStopsAtAFailedCheckOrAnUnknownCode()
        {
            FormClient l_Client = NewTask();
            // UNUSED must be raised to disable the area box, and it then saves **** for the area.
            l_Client.Set("ddProcess", "UNUSED");
            l_Client.Raise(l_Client.Name("ddProcess"));
            Assert.True(l_Client.IsDisabled("ebAccountArea"));
            string l_sXml = Save(l_Client, "UNUSED", null);
            Assert.Contains("<AccountArea>****</AccountArea>", l_sXml);
            Assert.Contains("<MeterReadingRoute>1</MeterReadingRoute>", l_sXml);

            l_Client = NewTask();
            // Start hides the accounts box and saves AutoDecrementAccounts as false.
            l_Client.Set("ddProcess", "Start");
            l_Client.Raise(l_Client.Name("ddProcess"));
            Assert.True(l_Client.IsHidden("cbAccounts"));
            Assert.Contains("<AutoDecrementAccounts>false</AutoDecrementAccounts>", Save(l_Client, "Start", ""));

            FormClient l_List = new FormClient(m_Site.BaseUrl);
            l_List.Get("Tasks.aspx");
            // The task count is taken first so a refused save can be shown to add no task.
            int l_iTasks = Regex.Matches(l_List.Html, "open=\\d+\"").Count;
            l_Client = NewTask();
            // Text that is no whole number in the commit interval is refused before anything is
            // stored.
            l_Client.Set("ebCommitInterval", "abc");
            l_Client.Click("btnSave");
            Assert.Contains("Please enter a whole number.", l_Client.Html);
            Assert.DoesNotContain("saved.", l_Client.Html);
            l_List.Get("Tasks.aspx");
            Assert.Equal(l_iTasks, Regex.Matches(l_List.Html, "open=\\d+\"").Count);

            l_Client = NewTask();
            l_Client.Set("ddProcess", "Full");
            // An area code that does not exist fails its check and the task is not saved.
            l_Client.Set("ebAccountArea", "NOPE");
            l_Client.Click("btnSave");
            Assert.Contains("Invalid Account Area.", l_Client.Html);
            Assert.DoesNotContain("saved.", l_Client.Html);
        }
    }
}
