using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using mdlenspdll;
using Xunit;

namespace AllaZa.Tests
{
    public class OutboundCallTests
    {
        /// <summary>
        /// Joins the call record lines with newlines so one Contains or Matches can search them
        /// all.
        /// </summary>
        internal static string Records(TestForm1 form)
        {
            return string.Join("\n", ((ChildCallRecords)form.Field("pChildCallRecords")).lbCallRecords.Items.Cast<object>());
        }

        internal static string Totals(TestForm1 form)
        {
            return string.Join("\n", ((ChildResults)form.Field("pChildResults")).lbFinalCallResultTotals.Items.Cast<object>());
        }

        /// <summary>
        /// Counts non-overlapping occurrences, e.g. "abab" and "ab" give (4 - 0) / 2 = 2. An empty
        /// sPart divides by zero.
        /// </summary>
        private static int Count(string sText, string sPart)
        {
            return (sText.Length - sText.Replace(sPart, "").Length) / sPart.Length;
        }

        /// <summary>
        /// Waits for the call records pane before starting, then waits up to 20 s for bUntil. After
        /// stopping, it pumps another 500 ms so late record and total updates land before the
        /// caller reads them.
        /// </summary>
        private static void StartAndStop(TestForm1 form, Func<bool> bUntil)
        {
            form.Show();
            Assert.True(TestForm1.Pump(() => ((ChildCallRecords)form.Field("pChildCallRecords")).Visible, 5000));
            form.Call("rbStartCalls_Click", null, EventArgs.Empty);
            Assert.True(TestForm1.Pump(bUntil, 20000));
            form.Call("rbStopDialing_Click", null, EventArgs.Empty);
            RibbonTextBox rbStatus = (RibbonTextBox)form.Field("rbStatus");
            Assert.True(TestForm1.Pump(() => rbStatus.TextBoxText == "Stopped", 15000));
            TestForm1.Pump(() => false, 500);
        }

        [Fact]
        public void StartPlacesCallsThatRingConnectAndEndWithTheTestersBye()
        {
            TestForm1.WritePrompt(1, 200);
            TestForm1.WritePrompt(2, 200);
            using (new Sipp("-sn uas"))
            using (TestForm1 form = new TestForm1())
            {
                // Two channels, so both numbers are dialled in one run.
                form.sSimChannels = "2";
                StartAndStop(form, () => Records(form).Contains("Call Complete [5551000]") && Records(form).Contains("Call Complete [5551001]"));
                string sRecords = Records(form);
                foreach (string sNumber in new string[] { "5551000", "5551001" })
                {
                    Assert.Contains("Start Call [" + sNumber + "]", sRecords);
                    Assert.Contains("Call Connected [" + sNumber + "]", sRecords);
                    Assert.Matches(@"Call Complete \[" + sNumber + @"\] Call Length\[[\d.]+\] Result\[SIP/2.0 200 OK\]", sRecords);
                }
                // Every started call must also have connected.
                Assert.Equal(Count(sRecords, "Start Call"), Count(sRecords, "Call Connected"));
                // The 200 OK total must equal the number of completed calls.
                Assert.Contains("SIP/2.0 200 OK - " + Count(sRecords, "Call Complete"), Totals(form));
                string sLog = string.Join("", Directory.GetFiles(TestForm1.AppDataPath("SIPLogs"), "*.log").Select(File.ReadAllText));
                Assert.Contains("INVITE sip:5551001@127.0.0.2 SIP/2.0", sLog);
                Assert.Contains("SIP/2.0 180 Ringing", sLog);
                Assert.Contains("BYE sip:", sLog);
                form.Close();
            }
        }

        [Fact]
        public void EventsBeforeTheWaitCountAndFailureResponsesEndTheCall()
        {
            MDLSIPStack oStack = new MDLSIPStack();
            oStack.sContactIPAddress = "127.0.0.1";
            // Drives the stack directly without the form. DestroySIPChannel in finally frees the
            // channel even when an assert fails.
            oStack.CreateSIPChannel(1, "", false);
            try
            {
                using (new Sipp("-sn uas"))
                {
                    oStack.SIPInvite("5551000", "127.0.0.2", "555000", "", "555000", false, 50001, 5060, true);
                    // The events arrive during this sleep, before any wait starts. The 1 ms waits
                    // below pass only if they were kept until asked for.
                    Thread.Sleep(1000);
                    Assert.Equal(oStack.EV_CALL_RINGING, oStack.WaitForEventFourNotifications(1, oStack.EV_CALL_RINGING, oStack.EV_CALL_DISCONNECTED, oStack.EV_CALL_CONNECTED, oStack.EV_NOT_FOUND));
                    Assert.Equal(oStack.EV_CALL_CONNECTED, oStack.WaitForEventNotifications(1, oStack.EV_CALL_CONNECTED, oStack.EV_CALL_DISCONNECTED));
                    Assert.Equal("127.0.0.2", oStack.sOnClientOKAudioIPAddress);
                    oStack.SIPBye("127.0.0.2", "555000", "", true, 5060);
                    Assert.Equal(oStack.EV_CALL_DISCONNECTED, oStack.WaitForEventNotification(5000, oStack.EV_CALL_DISCONNECTED, ""));
                    Assert.Equal("SIP/2.0 200 OK", oStack.sExtendedTermInfo);
                }
                using (new Sipp("-sf " + Sipp.Scenario("uas_401.xml")))
                {
                    // Against the 401 scenario, the invite with a password is expected to get
                    // through to connected.
                    oStack.SIPInvite("5551000", "127.0.0.2", "555000", "secret", "555000", false, 50001, 5060, true);
                    Assert.Equal(oStack.EV_CALL_CONNECTED, oStack.WaitForEventNotifications(5000, oStack.EV_CALL_CONNECTED, oStack.EV_CALL_DISCONNECTED));
                    oStack.SIPBye("127.0.0.2", "555000", "", true, 5060);
                    Assert.Equal(oStack.EV_CALL_DISCONNECTED, oStack.WaitForEventNotification(5000, oStack.EV_CALL_DISCONNECTED, ""));
                }
            }
            finally
            {
                oStack.DestroySIPChannel();
            }
            using (new Sipp("-sf " + Sipp.Scenario("uas_486.xml")))
            using (TestForm1 form = new TestForm1())
            {
                // The busy scenario must end the call with 486 and never report it connected.
                StartAndStop(form, () => Totals(form).Contains("SIP/2.0 486 Busy Here - "));
                Assert.Contains("Call Complete [5551000]", Records(form));
                Assert.Contains("Result[SIP/2.0 486 Busy Here]", Records(form));
                Assert.DoesNotContain("Call Connected", Records(form));
                form.Close();
            }
        }
    }
}
