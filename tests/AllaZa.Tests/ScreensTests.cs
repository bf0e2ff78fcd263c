using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AllaZa.Tests
{
    public class ScreensTests
    {
        /// <summary>A UI-thread timer that hands each open form of the wanted type to aAct once.</summary>
        private static System.Windows.Forms.Timer WhenOpen(string sTypeName, Action<Form> aAct)
        {
            System.Windows.Forms.Timer tmrWatch = new System.Windows.Forms.Timer();
            // The timer ticks on the UI thread, so it can answer forms even while a modal loop
            // runs there.
            tmrWatch.Interval = 200;
            tmrWatch.Tick += (sender, e) =>
            {
                // Tag marks a handled form, so each form instance reaches aAct only once.
                Form fForm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == sTypeName && f.Visible && f.Tag == null);
                if (fForm != null)
                {
                    fForm.Tag = "seen";
                    aAct(fForm);
                }
            };
            tmrWatch.Start();
            return tmrWatch;
        }

        /// <summary>
        /// Returns the first open form of that type, visible or not, or null.
        /// </summary>
        internal static Form OpenForm(string sTypeName)
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == sTypeName);
        }

        [Fact]
        public void CallRecordsListWhatUpdateCallRecordsWrites()
        {
            using (TestForm1 form = new TestForm1())
            {
                form.Show();
                ChildCallRecords pRecords = (ChildCallRecords)form.Field("pChildCallRecords");
                Assert.True(TestForm1.Pump(() => pRecords.Visible, 5000));
                Assert.Equal(DockStyle.Fill, pRecords.lbCallRecords.Dock);
                // A non-zero channel adds a "Channel[n]:" prefix; with 0 the text follows the date
                // as given, leading space included.
                form.UpdateCallRecords("Start Call [5551000]", 1, "01/02/2024 10:00:00", 102);
                form.UpdateCallRecords(" Call Connected Channel[1] (Incoming)", 0, "01/02/2024 10:00:05", 101);
                Assert.True(TestForm1.Pump(() => pRecords.lbCallRecords.Items.Count == 2, 3000));
                Assert.Equal("Date/Time[01/02/2024 10:00:00] Channel[1]:Start Call [5551000]", pRecords.lbCallRecords.Items[0]);
                Assert.Equal("Date/Time[01/02/2024 10:00:05] Call Connected Channel[1] (Incoming)", pRecords.lbCallRecords.Items[1]);
                form.Close();
            }
        }

        [Fact]
        public void RecordingsScreenListsNewestFirstAndOpensOneInThePlayer()
        {
            using (TestForm1 form = new TestForm1())
            {
                form.Show();
                TestForm1.Pump(() => false, 500);
                string sOld = TestForm1.AppDataPath("Recordings", "Temp_Rec[Old][1]Port[1].WAV");
                string sNew = TestForm1.AppDataPath("Recordings", "Temp_Rec[New][2]Port[1].WAV");
                File.WriteAllBytes(sOld, new byte[44]);
                File.WriteAllBytes(sNew, new byte[44]);
                // Dates 20 years back and 10 years ahead put these two last and first, whatever
                // other recordings are in the folder.
                File.SetLastWriteTime(sOld, DateTime.Now.AddYears(-20));
                File.SetLastWriteTime(sNew, DateTime.Now.AddYears(10));
                try
                {
                    form.Call("rbInboundCallRecordings_Click", null, EventArgs.Empty);
                    ChildCallRecordings pRecordings = (ChildCallRecordings)form.Field("pChildCallRecordings");
                    ListBox lbRecordings = (ListBox)pRecordings.Controls["lbRecordings"];
                    Assert.True(TestForm1.Pump(() => pRecordings.Visible, 3000));
                    Assert.Equal(Path.GetFileName(sNew), lbRecordings.Items[0]);
                    Assert.Equal(Path.GetFileName(sOld), lbRecordings.Items[lbRecordings.Items.Count - 1]);
                    lbRecordings.SelectedIndex = 0;
                    ((Button)pRecordings.Controls["bPlay"]).PerformClick();
                    MediaPlayer mpPlayer = null;
                    Assert.True(TestForm1.Pump(() => (mpPlayer = (MediaPlayer)OpenForm("MediaPlayer")) != null && mpPlayer.Visible, 3000));
                    Assert.Equal(sNew, mpPlayer.sFilePath);
                    Assert.Equal(sNew, ((AxWMPLib.AxWindowsMediaPlayer)mpPlayer.Controls["axWindowsMediaPlayer1"]).URL);
                    mpPlayer.Close();
                }
                finally
                {
                    File.Delete(sOld);
                    File.Delete(sNew);
                }
                form.Close();
            }
        }

        [Fact]
        public void HelpWindowAtStartStartsTheCallsAndWritesDoNotLaunchOnStartUp()
        {
            // The saved value is written back in finally, or "False" when there was none.
            object oSaved = Registry.CurrentUser.CreateSubKey("AllaZaer").GetValue("DoNotLaunchOnStartUp");
            try
            {
                using (System.Windows.Forms.Timer tmrWatch = WhenOpen("frmHelpForm", fHelp =>
                {
                    ((CheckBox)fHelp.Controls["chkDoNotLaunchOnStartUp"]).Checked = true;
                    ((Button)fHelp.Controls["bStartTestCalls"]).PerformClick();
                }))
                using (TestForm1 form = new TestForm1())
                {
                    // "False" makes the help window appear when the form opens.
                    form.sDoNotLaunchStartup = "False";
                    form.sSimChannels = "0";
                    form.Show();
                    RibbonButton rbStartCalls = (RibbonButton)form.Field("rbStartCalls");
                    // The disabled start button and the "Running" status show the help window's
                    // button started the calls.
                    Assert.True(TestForm1.Pump(() => !rbStartCalls.Enabled, 5000));
                    Assert.Equal("Running", ((RibbonTextBox)form.Field("rbStatus")).TextBoxText);
                    Assert.Equal("True", Registry.CurrentUser.OpenSubKey("AllaZaer").GetValue("DoNotLaunchOnStartUp"));
                    Assert.Null(OpenForm("frmHelpForm"));
                    form.Close();
                }
            }
            finally
            {
                Registry.CurrentUser.CreateSubKey("AllaZaer").SetValue("DoNotLaunchOnStartUp", oSaved ?? "False");
            }
        }

        [Fact]
        public void SubmitRequestMailsTheDescriptionWithTheLogsAndNothingWithoutAnAddress()
        {
            // The mail host's name is pointed at this machine (tests run as root).
            if (!File.ReadAllText("/etc/hosts").Contains("www.voip-tester.example"))
            {
                // Points the mail host's name at the loopback SMTP server below.
                File.AppendAllText("/etc/hosts", "127.0.0.1 www.voip-tester.example\n");
            }
            Directory.CreateDirectory(TestForm1.AppDataPath("SIPLogs"));
            string sLog = TestForm1.AppDataPath("SIPLogs", "ScreensTests.log");
            File.WriteAllText(sLog, "INVITE sip:5551000@127.0.0.2 SIP/2.0\r\n");
            // Takes loopback port 25. ReuseAddress lets the port be bound again soon after an
            // earlier run.
            TcpListener tlSmtp = new TcpListener(IPAddress.Loopback, 25);
            tlSmtp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            tlSmtp.Start();
            int iConnections = 0;
            StringBuilder sbData = new StringBuilder();
            Thread tServer = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient tcClient = tlSmtp.AcceptTcpClient())
                        using (StreamReader srIn = new StreamReader(tcClient.GetStream()))
                        using (StreamWriter swOut = new StreamWriter(tcClient.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                        {
                            iConnections++;
                            swOut.WriteLine("220 localhost");
                            bool bData = false;
                            // Reads lines until QUIT or the connection closes. In DATA mode each
                            // line is kept until a lone "." ends the message and is answered 250.
                            // Any other command gets 250, and DATA gets 354.
                            for (string sLine = srIn.ReadLine(); sLine != null && !sLine.StartsWith("QUIT"); sLine = srIn.ReadLine())
                            {
                                if (bData)
                                {
                                    sbData.AppendLine(sLine);
                                    bData = sLine != ".";
                                    swOut.Write(bData ? "" : "250 OK\r\n");
                                }
                                else
                                {
                                    bData = sLine.StartsWith("DATA");
                                    swOut.WriteLine(bData ? "354 Go on" : "250 OK");
                                }
                            }
                            swOut.WriteLine("221 Bye");
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
            // A background thread cannot keep the test process alive.
            tServer.IsBackground = true;
            tServer.Start();
            string sEmailAddress = "tester@example.org";
            int iErrorBoxes = 0;
            try
            {
                // The terms box is answered Yes, an error box OK, and the request form filled and submitted by a UI timer.
                using (System.Windows.Forms.Timer tmrTerms = WhenOpen("MessageBoxForm", fBox =>
                {
                    Button bAnswer = fBox.Controls.OfType<Button>().First(b => b.Text == "Yes" || b.Text == "OK");
                    // An OK button means an error box and a Yes button means the terms box.
                    iErrorBoxes += bAnswer.Text == "OK" ? 1 : 0;
                    bAnswer.PerformClick();
                }))
                using (System.Windows.Forms.Timer tmrRequest = WhenOpen("RequestIssueInfoForm", fRequest =>
                {
                    fRequest.Controls["txtEmailAddress"].Text = sEmailAddress;
                    fRequest.Controls["txtDescription"].Text = "Calls drop after ten seconds.";
                    ((Button)fRequest.Controls["bSubmit"]).PerformClick();
                }))
                using (TestForm1 form = new TestForm1())
                {
                    form.Show();
                    TestForm1.Pump(() => false, 500);
                    form.Call("rboSubmitRequest_Click", null, EventArgs.Empty);
                    // Checked right after the call, so the mail must already have been sent before
                    // the call returns.
                    Assert.Equal(1, iConnections);
                    string sMail = sbData.ToString();
                    Assert.Contains("Calls drop after ten seconds.", sMail);
                    Assert.Contains("ScreensTests.log", sMail);
                    // The log file must travel as a base64 attachment.
                    Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(sLog)), sMail);
                    Assert.Null(OpenForm("frmSubmittingRequestPleaseWait"));
                    // With no address nothing is sent; the sleep allows time for a stray
                    // connection to show up.
                    sEmailAddress = "";
                    form.Call("rboSubmitRequest_Click", null, EventArgs.Empty);
                    Thread.Sleep(500);
                    Assert.Equal(1, iConnections);
                    // A malformed address is reported and the please-wait window closed.
                    sEmailAddress = "not an address";
                    form.Call("rboSubmitRequest_Click", null, EventArgs.Empty);
                    // Only the malformed address raised an error box across the three submissions.
                    Assert.Equal(1, iErrorBoxes);
                    Assert.Null(OpenForm("frmSubmittingRequestPleaseWait"));
                    Assert.Equal(1, iConnections);
                    form.Close();
                }
            }
            finally
            {
                tlSmtp.Stop();
                File.Delete(sLog);
            }
        }

        [Fact]
        public void UpgradeClosesTheWindowAndStartsTheUpdater()
        {
            // dotnet test runs in the output folder, which holds ApplicationUpdate.exe as the program's does.
            using (TestForm1 form = new TestForm1())
            {
                form.Show();
                TestForm1.Pump(() => false, 500);
                form.Call("robUpgrade_Click", null, EventArgs.Empty);
                // Upgrading closes and disposes the form.
                Assert.True(form.IsDisposed);
            }
            int iPid = 0;
            Assert.True(TestForm1.Pump(() => (iPid = UpdaterPid()) != 0, 5000));
            System.Diagnostics.Process.GetProcessById(iPid).Kill();
        }

        /// <summary>
        /// Scans numeric /proc entries for a command line holding ApplicationUpdate.exe and returns
        /// 0 when none is found. A process can exit mid-read, so read errors skip that entry.
        /// </summary>
        private static int UpdaterPid()
        {
            foreach (string sProc in Directory.GetDirectories("/proc").Where(d => char.IsDigit(Path.GetFileName(d)[0])))
            {
                try
                {
                    if (File.ReadAllText(sProc + "/cmdline").Contains("ApplicationUpdate.exe"))
                    {
                        return int.Parse(Path.GetFileName(sProc));
                    }
                }
                catch (Exception)
                {
                }
            }
            return 0;
        }
    }
}
