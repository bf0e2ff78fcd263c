using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AllaZa.Tests
{
    /// <summary>One TestForm1 with the primary SIP port on 127.0.0.1:5060 (opened once per process), run on its own UI thread.</summary>
    public class PrimaryPortForm : IDisposable
    {
        public TestForm1 form;
        private readonly Thread thUI;

        /// <summary>
        /// The form runs its own message loop on an STA thread, so tests reach it only through
        /// Invoke. The constructor waits up to 10 s for Shown, then for the call records pane.
        /// </summary>
        public PrimaryPortForm()
        {
            ManualResetEvent mreShown = new ManualResetEvent(false);
            thUI = new Thread(() =>
            {
                form = new TestForm1(true);
                form.Shown += (sender, e) => mreShown.Set();
                Application.Run(form);
            });
            thUI.SetApartmentState(ApartmentState.STA);
            thUI.Start();
            mreShown.WaitOne(10000);
            WaitFor(() => ((ChildCallRecords)form.Field("pChildCallRecords")).Visible, 5000);
        }

        /// <summary>
        /// Runs fAction on the form's UI thread and blocks until it returns.
        /// </summary>
        public T Do<T>(Func<T> fAction)
        {
            return (T)form.Invoke(fAction);
        }

        /// <summary>
        /// Polls every 100 ms on the UI thread. The last check after the loop makes a condition met
        /// right at the timeout count as true.
        /// </summary>
        public bool WaitFor(Func<bool> bDone, int iTimeoutMs)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(iTimeoutMs);
            while (!Do(bDone) && DateTime.Now < dtEnd)
            {
                Thread.Sleep(100);
            }
            return Do(bDone);
        }

        public bool IsRegistered(string sClient)
        {
            return Do(() => ((RibbonComboBox)form.Field("rcbRegisteredSIPClients")).DropDownItems.Cast<RibbonTextBox>().Any(rtbItem => rtbItem.TextBoxText == sClient));
        }

        public void Dispose()
        {
            // Close has to run on the UI thread. Closing ends Application.Run, and the join gives
            // the thread up to 5 s to exit.
            form.Invoke(new Action(form.Close));
            thUI.Join(5000);
        }
    }

    /// <summary>
    /// One form is shared by every test in this class. Each test puts back the settings it changes,
    /// and record counts carry over between tests.
    /// </summary>
    public class PrimarySIPPortTests : IClassFixture<PrimaryPortForm>
    {
        private readonly PrimaryPortForm pForm;

        public PrimarySIPPortTests(PrimaryPortForm pForm)
        {
            this.pForm = pForm;
        }

        private static bool Finished(Sipp sipp)
        {
            // True only when sipp exits within 10 s with code 0.
            return sipp.pProcess.WaitForExit(10000) && sipp.pProcess.ExitCode == 0;
        }

        [Fact]
        public void StartCallsTheRegisteredSIPClientsAtTheirViaPort()
        {
            // sipp registers from port 5070. Requests outside its scenario, such as the form's
            // INVITE, are answered by the built-in uas scenario.
            using (Sipp sipp = new Sipp("127.0.0.1:5060 -p 5070 -m 1 -oocsn uas -sf " + Sipp.Scenario("reg_unreg.xml")))
            {
                Assert.True(pForm.WaitFor(() => pForm.IsRegistered("1000@127.0.0.2"), 5000));
                pForm.form.sPlaceCallsWithRegisteredClients = "True";
                // Cleared so the assertion below can show the call did not write it.
                pForm.form.sIPAddressDomain = "";
                pForm.Do(() => pForm.form.Call("rbStartCalls_Click", null, EventArgs.Empty));
                Assert.True(pForm.WaitFor(() => OutboundCallTests.Records(pForm.form).Contains("Call Connected [1000]"), 10000));
                pForm.Do(() => pForm.form.Call("rbStopDialing_Click", null, EventArgs.Empty));
                Assert.True(pForm.WaitFor(() => OutboundCallTests.Records(pForm.form).Contains("Call Complete [1000]"), 10000));
                pForm.form.sPlaceCallsWithRegisteredClients = "False";
                // Each channel calls its client without writing the IPAddressDomain setting that all channels share.
                Assert.Equal("", pForm.form.sIPAddressDomain);
                // Put back for the other tests on the shared form.
                pForm.form.sIPAddressDomain = "127.0.0.2";
                Assert.Contains("Result[SIP/2.0 200 OK]", OutboundCallTests.Records(pForm.form));
                Assert.True(Finished(sipp));
                // Once sipp has finished, its unregister must have removed the client.
                Assert.False(pForm.IsRegistered("1000@127.0.0.2"));
            }
        }

        [Fact]
        public void InboundCallIsAnsweredAndEndedWithTheTestersBye()
        {
            for (int iChannel = 1; iChannel <= 3; iChannel++)
            {
                TestForm1.WritePrompt(iChannel, 300);
            }
            File.Copy(TestForm1.AppDataPath("Prompts", "GenTTSPrompt1.wav"), "caller.wav", true);
            // The caller's Contact with its port and without one: the tester's BYE reaches it either way.
            foreach (string sContactPort in new string[] { ":5060", "" })
            {
                // Counts the disconnects already recorded on the shared form, so the wait needs
                // one more than this.
                int iDisconnected = Regex.Matches(OutboundCallTests.Records(pForm.form), @"Call Disconnected Channel\[\d+\] \(Incoming\)").Count;
                using (Sipp sipp = new Sipp("127.0.0.1:5060 -s 2000 -mi 127.0.0.2 -m 1 -key contact_port \"" + sContactPort + "\" -sf " + Sipp.Scenario("uac_call.xml")))
                {
                    Assert.True(pForm.WaitFor(() => Regex.Matches(OutboundCallTests.Records(pForm.form), @"Call Disconnected Channel\[\d+\] \(Incoming\) \[<sip:1000@127.0.0.2>.*Result\[SIP/2.0 200 OK\]").Count > iDisconnected, 15000));
                    string sRecords = OutboundCallTests.Records(pForm.form);
                    Assert.Contains("(Incoming) - From:[<sip:1000@127.0.0.2>", sRecords);
                    Assert.Contains("To:[<sip:2000@127.0.0.1:5060>;tag=", sRecords);
                    Assert.True(Finished(sipp));
                }
            }
            // A call without media: its channel's RTP counts are read from its own stack while it lasts.
            using (Sipp sipp = new Sipp("127.0.0.1:5060 -s 2000 -m 1 -cid_str no-media-%u@%s -key caller 1000@127.0.0.2 -sf " + Sipp.Scenario("uac_call_no_media.xml")))
            {
                Assert.StartsWith("no-media-", pForm.form.arrCSIPChannel[ConnectedChannel("1000@127.0.0.2")].sObjectInstanceInboundUniquSIPCllerID);
                Assert.True(Finished(sipp));
            }
            // A caller URI with no host: the thread reports it and gives its channel back while the error is shown.
            Assert.True(pForm.WaitFor(() => (int)pForm.form.Field("iSIPTestTotalCalls") == 0, 5000));
            using (Sipp sipp = new Sipp("127.0.0.1:5060 -s 2000 -m 1 -key caller anonymous -sf " + Sipp.Scenario("uac_call_no_media.xml")))
            {
                int iChannel = ConnectedChannel("anonymous");
                Form fBox = null;
                Assert.True(pForm.WaitFor(() => (fBox = ScreensTests.OpenForm("MessageBoxForm")) != null, 5000));
                // Channel numbers in the records start at 1, while arrChannelIndexs is indexed
                // from 0.
                Assert.Equal(0, pForm.form.arrChannelIndexs[iChannel - 1]);
                Assert.Equal(0, pForm.form.Field("iSIPTestTotalCalls"));
                // The box belongs to the UI thread, so it is closed through Invoke.
                fBox.Invoke(new Action(fBox.Close));
                Assert.True(Finished(sipp));
            }
        }

        /// <summary>
        /// Waits up to 10 s for the incoming Connected record from sCaller and returns its channel
        /// number.
        /// </summary>
        private int ConnectedChannel(string sCaller)
        {
            Match mConnected = null;
            Assert.True(pForm.WaitFor(() => (mConnected = Regex.Match(OutboundCallTests.Records(pForm.form), @"Call Connected Channel\[(\d+)\] \(Incoming\) - From:\[<sip:" + sCaller + @">;tag=\d+n")).Success, 10000));
            return Convert.ToInt32(mConnected.Groups[1].Value);
        }

        [Fact]
        public void RegisteredSIPClientIsListedAndUnregisterRemovesIt()
        {
            using (Sipp sipp = new Sipp("127.0.0.1:5060 -p 5071 -m 1 -sf " + Sipp.Scenario("reg_unreg.xml")))
            {
                Assert.True(pForm.WaitFor(() => pForm.IsRegistered("1000@127.0.0.2"), 5000));
                Assert.True(pForm.WaitFor(() => !pForm.IsRegistered("1000@127.0.0.2"), 8000));
                Assert.True(Finished(sipp));
            }
        }

        [Fact]
        public void RegisteringWithThePhoneSystemSetsRegistrationStatus()
        {
            pForm.form.sPhoneSystemIPDomain = "127.0.0.2";
            pForm.form.sUsernameExtension = "2000";
            foreach (string sPassword in new string[] { "secret", "wrong" })
            {
                using (Sipp sipp = new Sipp("-m 1 -sf " + Sipp.Scenario("registrar_401.xml")))
                {
                    pForm.form.sPassword = sPassword;
                    // The registry is read right after, so this call must have finished
                    // registering when it returns.
                    pForm.Do(() => pForm.form.Call("RegesterWithSIPClientThread"));
                    using (RegistryKey rkSettings = Registry.CurrentUser.OpenSubKey("AllaZaer"))
                    {
                        Assert.Equal(sPassword == "secret" ? "Registered" : "Not Registered", rkSettings.GetValue("RegistrationStatus"));
                    }
                    Assert.True(Finished(sipp));
                }
            }
            // Put back so later tests on the shared form do not register.
            pForm.form.sPhoneSystemIPDomain = "";
            pForm.form.sPassword = "";
        }
    }
}
