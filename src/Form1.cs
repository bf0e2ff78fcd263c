/*
 * Drives a Windows Forms SIP call tester. Form1_Load reads settings from the current user's
 * registry key, starts the inbound SIP port with its callbacks and clears the channel slot table,
 * and all of this must happen before any call is placed. The start button launches one outbound
 * worker thread per simultaneous channel; each one loops placing a call, playing a prompt and
 * waiting for the hang-up until the stop flag is set, and every incoming call gets its own worker
 * thread through the inbound callback. Workers record results in shared counters, tally arrays and
 * the arrCSIPChannel table, keyed by a 1-based channel number from ChannelIndexManagement.
 * WinForms timers poll that shared state and push it into child windows, and the helpers that
 * touch controls from worker threads marshal through BeginInvoke and back off once the closing
 * flag is set.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using mdlenspdll;

namespace AllaZa
{
    /// <summary>
    /// Main window of the VoIP tester: places and answers test calls and shows their results.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Call-type codes for UpdateCallRecords: the inbound format leaves the channel to the
        /// caller's own text, the outbound format inserts "Channel[n]", and any other value adds
        /// nothing.
        /// </summary>
        private const int ST_INBOUND_CALL = 101;
        private const int ST_OUTBOUND_CALL = 102;
        /// <summary>
        /// Operation codes for ChannelIndexManagement: ASSIGN returns a new 1-based channel number,
        /// DELETE frees one and INIT clears the whole table.
        /// </summary>
        private const int ASSIGN_CHANNEL_INDEX = 201;
        private const int DELETE_CHANNEL_INDEX = 202;
        private const int INIT_CHANNEL_INDEX = 203;
        /// <summary>
        /// A 32-character ASCII payload, encoded into the echo buffer of every ping that
        /// GetTraceRoute sends.
        /// </summary>
        private const string PING_DATA = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
        /// <summary>
        /// Caption used by every message box this window shows.
        /// </summary>
        private const string APP_TITLE = "PrileDor Quick VoIP Tester - QVT";
        /// <summary>
        /// Inserted into the text that ShowSupportError displays.
        /// </summary>
        private const string SUPPORT_EMAIL = "support@voip-tester.example";
        /// <summary>
        /// Passed unchanged to every stack call that takes a key argument: registration, channel
        /// creation, RTP port start and prompt playback.
        /// </summary>
        private const string SIP_LICENSE_KEY = "YOUR_SIP_LICENSE_KEY";

        /// <summary>
        /// Controls and timers created in InitializeComponent; the ribbon parts whose names end in
        /// a number have no event handlers and only shape the layout.
        /// </summary>
        private Button bStartTestCalls;
        private RibbonTab ribbonTab1;
        private RibbonPanel ribbonPanel1;
        private RibbonPanel ribbonPanel2;
        private RibbonTab ribbonTab2;
        private RibbonButton ribbonButton1;
        private RibbonPanel ribbonPanel3;
        private RibbonButton ribbonButton2;
        private RibbonButton ribbonButton3;
        private RibbonButton ribbonButton4;
        private RibbonButton ribbonButton5;
        private Ribbon ribbon1;
        private RibbonButton rbStartCalls;
        private RibbonTab rtResults;
        private RibbonPanel ribbonPanel4;
        private RibbonButton bResults;
        private RibbonTab rtSettings;
        private RibbonPanel ribbonPanel5;
        private RibbonButton bSettings;
        private RibbonButton rbStopDialing;
        private RibbonTab rtCallRecords;
        private RibbonPanel ribbonPanel6;
        private RibbonButton bCallRecords;
        private RibbonOrbMenuItem rmResults;
        private RibbonOrbMenuItem rmCallRecords;
        private RibbonOrbMenuItem rmSettings;
        private RibbonPanel ribbonPanel7;
        private RibbonTextBox rtChannelCount;
        private RibbonPanel ribbonPanel8;
        private RibbonTextBox rbCallCounter;
        /// <summary>
        /// Intervals and enabled state are set in InitializeComponent; tmrGraphCalls stays off
        /// until Form1_Shown enables it, and tmrCPUcheck is never enabled.
        /// </summary>
        private System.Windows.Forms.Timer tmrCheckCalls;
        private System.Windows.Forms.Timer tmrGraphCalls;
        private RibbonPanel ribbonPanel9;
        private RibbonTextBox rbCPM;
        private RibbonPanel ribbonPanel10;
        private RibbonTextBox rbStatus;
        private System.Windows.Forms.Timer tmrGraphCallsCPM;
        private System.Windows.Forms.Timer tmrCheckRTPIntervals;
        private System.Windows.Forms.Timer tmrSettingsUpdateButton;
        private RibbonPanel ribbonPanel11;
        /// <summary>
        /// Rebuilt from arrRegisterSIPClients by ChkSIPClientRegInfoCallBack after every
        /// registration notice.
        /// </summary>
        private RibbonComboBox rcbRegisteredSIPClients;
        /// <summary>
        /// Hidden list that receives exception text through UpdateDebugListBox.
        /// </summary>
        private ListBox listBox1;
        /// <summary>
        /// Fed once a second by StartCPUMonitor, together with progressBar1.
        /// </summary>
        private TextBox txtCPUcheck;
        private System.Windows.Forms.Timer tmrCPUcheck;
        private RibbonTab rtInboundCallRecordings;
        private RibbonPanel bCallRecordings;
        private RibbonButton rbInboundCallRecordings;
        private RibbonOrbMenuItem rmChildInboundRecordings;
        private RibbonSeparator ribbonSeparator1;
        private ProgressBar progressBar1;
        private TextBox textBox1;
        private System.Windows.Forms.Timer tmrRegister;
        private System.Windows.Forms.Timer tmrShowCallDetails;
        private System.Windows.Forms.Timer tmrNetworkPoints;
        private RibbonOrbMenuItem robUpgrade;
        private RibbonButton ribbonButton6;
        private RibbonButton ribbonButton7;
        private RibbonButton ribbonButton8;
        private RibbonOrbMenuItem rboSubmitRequest;
        private TextBox textBox2;
        /// <summary>
        /// Drop-down-list style combo; ReturnLocalIPAddress adds the chosen address, and Form1_Load
        /// then sets Text to that same address, which selects the item.
        /// </summary>
        private ComboBox cmbMyIPAddress;
        private System.Windows.Forms.Timer tmrCheckHelpButton;

        /// <summary>
        /// Number of leading channel slots that tmrCheckRTPIntervals sums; with 2, only channels 1
        /// and 2 contribute to the RTP totals and the MOS, whatever the number of simultaneous
        /// channels.
        /// </summary>
        private int iLicensedChannels = 2;
        /// <summary>
        /// Set first in Form1_FormClosing; the UI helpers return early on it, and the CPU monitor
        /// loop and the traceroute loop stop on it.
        /// </summary>
        private bool bClosingSIPTesterApp = false;
        /// <summary>
        /// Step marker written by outbound threads before their LogMessage calls; it is one field
        /// shared by every thread, so a log entry carries the value most recently written by any
        /// thread.
        /// </summary>
        private int __LINE__ = 0;
        /// <summary>
        /// Child windows shown inside this MDI container; CloseAllOpenForms replaces the settings
        /// and recordings instances after closing them, while results and call records are only
        /// hidden so their contents survive.
        /// </summary>
        private ChildSettings pChildSettings = new ChildSettings();
        private ChildResults pChildResults = new ChildResults();
        private ChildCallRecords pChildCallRecords = new ChildCallRecords();
        private ChildCallRecordings pChildCallRecordings = new ChildCallRecordings();
        /// <summary>
        /// Settings text loaded from the registry in Form1_Load and read by the worker threads;
        /// each check compares against one exact spelling, so "true" in lower case fails both a
        /// "True" test and a "False" test.
        /// </summary>
        public string sOriginatingCallerID = "";
        public string sStartPhoneNumber = "";
        public string sSimChannels = "";
        public string sInterCallDelay = "";
        public string sIPAddressDomain = "";
        public string sPhoneSystemIPDomain = "";
        public string sUsernameExtension = "";
        public string sPassword = "";
        public string sPCM = "";
        public string sRecordings = "";
        public string sTTS = "";
        public string sIncrement = "";
        public string sDisconnectAfterMessage = "";
        public string sPlaceCallsWithRegisteredClients = "";
        public string sExternalIPAddress = "";
        public string sSendDTMFText = "";
        public string sPlayDTMFAfterMesssage = "";
        public string sTurnOffLogging = "";
        public string sRegistrationStatus = "";
        public string sDoNotLaunchStartup = "";
        /// <summary>
        /// Boolean form of sTurnOffLogging, set in Form1_Load and copied to each stack object;
        /// every LogMessage call also receives it.
        /// </summary>
        public bool bTurnOffLogging = false;
        /// <summary>
        /// When true, Form1_Shown opens the settings window over the other children.
        /// </summary>
        private bool bFirstRunYesSettings = false;
        /// <summary>
        /// Text that UpdateDebugListBox appends; the queued delegate reads the field when it runs
        /// on the UI thread, not when it is queued.
        /// </summary>
        private string sDebugData = "";
        /// <summary>
        /// Parallel tally of call end results: slot i holds a result text and slot i of the count
        /// array how often it occurred; used slots form a prefix ending at the first null, and at
        /// most 300 distinct texts are kept.
        /// </summary>
        private string[] arrCallTermString = new string[300];
        private int[] arrCallTermStringCount = new int[300];
        /// <summary>
        /// Chart source for chart2; tmrCheckRTPIntervals writes only indexes 0 to 2, the good,
        /// delayed and bad-sequence totals.
        /// </summary>
        private string[] arrRTPVoicePktIntervalChannelName = new string[10000];
        private int[] arrRTPVoicePktIntervalChannelValue = new int[10000];
        /// <summary>
        /// List source for lstRTPVOICEIntervals: indexes 0 to 2 mirror the chart, and 3 (MOS) and 4
        /// (percentage good) are added once good packets exist; UpdateRTPVoicePacketDetails stops
        /// at the first null name.
        /// </summary>
        private string[] arrRTPVoicePktIntervalChannelNameLst = new string[10000];
        private double[] arrRTPVoicePktIntervalChannelValueLst = new double[10000];
        /// <summary>
        /// Stack object per active call, indexed by the 1-based channel number from
        /// ChannelIndexManagement; index 0 is never assigned, and entries are not cleared when a
        /// channel is freed, so a reused number overwrites the old object.
        /// </summary>
        public MDLSIPStack[] arrCSIPChannel = new MDLSIPStack[10000];
        /// <summary>
        /// Registered clients: column 0 holds the "extension@host" text and column 1 the client's
        /// via port; a null or empty column 0 marks a free row.
        /// </summary>
        private string[,] arrRegisterSIPClients = new string[300, 2];
        /// <summary>
        /// Round-robin cursor into arrRegisterSIPClients, shared by all outbound threads so that
        /// consecutive calls go to different registered clients.
        /// </summary>
        private int iGlobalCheckREGSIPClientCount = 0;
        /// <summary>
        /// Channel slot table: slot i holds i+1 while channel i+1 is in use, and 0 while it is
        /// free.
        /// </summary>
        public int[] arrChannelIndexs = new int[10000];
        /// <summary>
        /// Read at the end of each outbound loop pass; once it is set, each outbound thread
        /// finishes its current call and inter-call delay and then exits.
        /// </summary>
        private bool bStopSIPTester = false;
        /// <summary>
        /// Calls completed since start, shown as Calls Complete.
        /// </summary>
        private int iSIPTestCallCounter = 0;
        /// <summary>
        /// Calls in progress: incremented when a call starts and decremented when it ends, shown as
        /// Connected Calls; that text in rtChannelCount also serves as a loop bound and as the "0
        /// means idle" test elsewhere.
        /// </summary>
        private int iSIPTestTotalCalls = 0;
        /// <summary>
        /// Counters without the CPM suffix feed tmrGraphCalls and those with it feed
        /// tmrGraphCallsCPM; each timer subtracts the value it read instead of zeroing, so
        /// increments that workers make in between carry over to the next tick.
        /// </summary>
        private int iSIPTestTotalCallsCount = 0;
        private int iSIPTestTotalCallsCountCPM = 0;
        private int iSIPTestCallsStarted = 0;
        private int iSIPTestCallsStartedCPM = 0;
        private int iSIPTestCallsNotAnswered = 0;
        private int iSIPTestCallsNotAnsweredCPM = 0;
        private int iSIPTestCallsAnswered = 0;
        private int iSIPTestCallsAnsweredCPM = 0;
        /// <summary>
        /// Primary inbound stack: owns the SIP port started in Form1_Load, raises the incoming-call
        /// and registration callbacks, and is the sender handed to each inbound thread.
        /// </summary>
        private MDLSIPStack oGlobalInboundMDLSIPStackObject = new MDLSIPStack();
        /// <summary>
        /// Outbound template stack: starts and stops the primary media timer, supplies the event
        /// code values that GetTermStatus compares with, and is passed to every outbound thread as
        /// its parameter.
        /// </summary>
        private MDLSIPStack oGlobalOutboundMDLSIPStackObject = new MDLSIPStack();
        private IContainer components = null;

        /// <summary>
        /// Copies the logging flag before any settings are read, so both stacks get false here;
        /// Form1_Load copies it again once the registry value is known.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            oGlobalInboundMDLSIPStackObject.bTurnOffLogging = bTurnOffLogging;
            oGlobalOutboundMDLSIPStackObject.bTurnOffLogging = bTurnOffLogging;
        }

        /// <summary>
        /// Reports an unexpected exception with its full text; most catch blocks in the class,
        /// including those on worker threads, end here.
        /// </summary>
        private void ShowSupportError(Exception ex)
        {
            MessageBox.Show(this, "Error, please email " + SUPPORT_EMAIL + " with this error [" + ex.ToString() + "]", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Builds the per-channel prompt path under the user's application data folder, e.g.
        /// channel 3 gives "...\Prompts\GenTTSPrompt3.wav"; both call threads hand it to
        /// PlayG711MediaFile, and nothing in this class writes the file.
        /// </summary>
        private string GetPromptFileName(int iChannel)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PrileDor\\Prompts\\GenTTSPrompt" + iChannel.ToString() + ".wav";
        }

        /// <summary>
        /// Formats the current local time in the default culture format, followed by " MS[" and the
        /// millisecond count; this is the Date/Time text of the call records.
        /// </summary>
        private static string GetTimeStampText()
        {
            return DateTime.Now.ToString() + " MS[" + DateTime.Now.Millisecond.ToString();
        }

        /// <summary>
        /// Replaces every character the platform rejects in a file name with an underscore, so that
        /// phone numbers and caller IDs can go into recording names; e.g. "sip:100" becomes
        /// "sip_100". Empty input returns an empty string, and null input throws on Length.
        /// </summary>
        private static string GetRecordingNameText(string sText)
        {
            char[] arrInvalidChars = Path.GetInvalidFileNameChars();
            StringBuilder sbName = new StringBuilder(sText.Length);
            foreach (char cChar in sText)
            {
                sbName.Append(Array.IndexOf(arrInvalidChars, cChar) >= 0 ? '_' : cChar);
            }
            return sbName.ToString();
        }

        /// <summary>
        /// Joins month, day, year, hour, minute and second with underscores and no zero padding, so
        /// the text fits in a file name; 9 o'clock gives "9" rather than "09".
        /// </summary>
        private static string GetRecordingTimeText()
        {
            return DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString();
        }

        /// <summary>
        /// Handler for the inbound stack's incoming-call event; it hands the call to a new thread
        /// at once, so the stack's event is not held while VoIPInBoundChannelThread plays and
        /// waits. If the thread fails to start, the error goes to the hidden debug list.
        /// </summary>
        private void ChkSIPConnectedCallBack(object sender, string sUniqueSIPEventID)
        {
            try
            {
                Thread inboundThread = new Thread(() => VoIPInBoundChannelThread(sender, sUniqueSIPEventID));
                inboundThread.Start();
            }
            catch (Exception ex)
            {
                sDebugData = ex.ToString();
                UpdateDebugListBox();
            }
        }

        /// <summary>
        /// Handler for registration and unregistration notices from the inbound stack. It marks the
        /// client as known, adds or removes its row in arrRegisterSIPClients, then rebuilds the
        /// drop-down from every non-null row, so the list mirrors the table after each notice.
        /// </summary>
        private void ChkSIPClientRegInfoCallBack(object sender, EventArgs e)
        {
            try
            {
                MDLSIPStack sipStack = (MDLSIPStack)sender;
                sipStack.bSIPClientIsInDB = true;
                // Clearing first and re-adding all occupied rows removes departed clients without
                // tracking which drop-down item was theirs.
                rcbRegisteredSIPClients.DropDownItems.Clear();
                if (sipStack.bRegisterOrUnregister)
                {
                    FillArraySIPRegistrations(sipStack.sClientExtAndIPAddress, sipStack.sViarPort);
                }
                else
                {
                    DeleteArraySIPRegistrations(sipStack.sClientExtAndIPAddress);
                }
                for (int iIndex = 0; iIndex < 300; iIndex++)
                {
                    if (arrRegisterSIPClients[iIndex, 0] != null)
                    {
                        RibbonTextBox clientItem = new RibbonTextBox();
                        clientItem.TextBoxText = arrRegisterSIPClients[iIndex, 0];
                        rcbRegisteredSIPClients.DropDownItems.Add(clientItem);
                    }
                }
            }
            catch (Exception ex)
            {
                sDebugData = ex.ToString();
                UpdateDebugListBox();
            }
        }

        /// <summary>
        /// Finds this machine's address: the first IPv4 address on a Wi-Fi or Ethernet interface
        /// that passes the filter below, which is also added to the combo box. When none qualifies
        /// or enumeration throws, it shows a message and returns "", which Form1_Load treats as a
        /// reason to close.
        /// </summary>
        public string ReturnLocalIPAddress()
        {
            try
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        foreach (UnicastIPAddressInformation addressInfo in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (addressInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                // && binds tighter than ||, so this reads (speed known and
                                // description without "Virtual") or (address containing
                                // "192.168"); a virtual adapter still qualifies when its address
                                // contains "192.168".
                                if (networkInterface.Speed != -1L && networkInterface.Description.IndexOf("Virtual") == -1 || addressInfo.Address.ToString().IndexOf("192.168") != -1)
                                {
                                    cmbMyIPAddress.Items.Add(addressInfo.Address.ToString());
                                    return addressInfo.Address.ToString();
                                }
                            }
                        }
                    }
                }
                MessageBox.Show(this, "No available network connections. Please enable a network connection and try again.", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return "";
            }
            catch (Exception)
            {
                MessageBox.Show(this, "No available network connections. Please enable a network connection and try again.", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return "";
            }
        }

        private void RegesterWithSIPClientThread()
        {
            try
            {
                if (string.Compare(sPhoneSystemIPDomain, "0.0.0.0") == 0 || string.Compare(sPhoneSystemIPDomain, "") == 0)
                {
                    return;
                }
                MDLSIPStack registerStack = new MDLSIPStack();
                // "Trying" is what other readers of the field see while the registration call is
                // pending.
                sRegistrationStatus = "Trying";
                Application.DoEvents();
                registerStack.sContactIPAddress = sExternalIPAddress;
                bool bRegistered = registerStack.RegisterExtensionWithPhoneSystem(sPhoneSystemIPDomain, sUsernameExtension, sPassword, sOriginatingCallerID, SIP_LICENSE_KEY);
                if (bRegistered)
                {
                    sRegistrationStatus = "Registered";
                }
                else
                {
                    sRegistrationStatus = "Not Registered";
                }
                // CreateSubKey opens the key when it already exists, so this write replaces only
                // RegistrationStatus and keeps the other settings.
                RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
                settingsKey.SetValue("RegistrationStatus", sRegistrationStatus);
                settingsKey.Close();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Returns the hardware address of the first interface that is up, as the separator-free
        /// hex digits PhysicalAddress.ToString produces. It returns "" when no interface is up, and
        /// "" after a message box when enumeration throws.
        /// </summary>
        private string GetMacAddress()
        {
            try
            {
                string sMacAddress = string.Empty;
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        sMacAddress += networkInterface.GetPhysicalAddress().ToString();
                        break;
                    }
                }
                return sMacAddress;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error[" + ex.ToString() + "].", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return "";
            }
        }

        /// <summary>
        /// Prepares the application in order: picks the local IP (closing when there is none),
        /// reports the hardware address to a web service, creates the data folders, seeds and loads
        /// the registry settings, applies the expiry and status checks, then starts the inbound SIP
        /// port, callbacks, channel table, CPU monitor and registration thread. iStep records how
        /// far loading got, so the error box in the catch names the stage (0, 2, 21, 24 or 25).
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            int iStep = 0;
            try
            {
                // The Close calls in this method can run before the window is shown, which is why
                // Form1_Shown checks IsDisposed.
                cmbMyIPAddress.Text = ReturnLocalIPAddress();
                if (string.Compare(cmbMyIPAddress.Text, "") == 0)
                {
                    Close();
                    return;
                }
                try
                {
                    // If this report fails, the error is shown as "IGNORE" and loading carries on,
                    // so a machine without internet access can still start.
                    string sMacAddress = GetMacAddress();
                    WebClient webClient = new WebClient();
                    webClient.DownloadString("http://www.voip-tester.example/RegisterSVT.aspx?MC=" + sMacAddress + "&V=2.38&CM=0");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "IGNORE - Error[" + ex.ToString() + "]", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                string sAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The prompts, recordings and SIP message folders must exist before channels build
                // file paths inside them; CreateDirectory also creates the missing parent folder.
                if (!Directory.Exists(sAppDataFolder + "\\PrileDor\\Prompts"))
                {
                    Directory.CreateDirectory(sAppDataFolder + "\\PrileDor\\Prompts");
                }
                if (!Directory.Exists(sAppDataFolder + "\\PrileDor\\Recordings"))
                {
                    Directory.CreateDirectory(sAppDataFolder + "\\PrileDor\\Recordings");
                }
                if (!Directory.Exists(sAppDataFolder + "\\PrileDor\\SIPMessages"))
                {
                    Directory.CreateDirectory(sAppDataFolder + "\\PrileDor\\SIPMessages");
                }
                // Started here and stopped in Form1_FormClosing.
                oGlobalOutboundMDLSIPStackObject.StartPrimaryMediaTimer();
                iStep = 2;
                RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
                // The defaults block writes 20 values. A key holding 9 or fewer values is treated
                // as a first run and every value is overwritten with its default, while a key with
                // 10 or more is left as it is.
                if (!(settingsKey.ValueCount > 9))
                {
                    iStep = 21;
                    settingsKey.SetValue("OriginatingCallerID", "555000");
                    settingsKey.SetValue("StartPhoneNumber", "5551000");
                    settingsKey.SetValue("SimChannels", "1");
                    settingsKey.SetValue("InterCallDelay", "1000");
                    settingsKey.SetValue("IPAddressDomain", "");
                    settingsKey.SetValue("PhoneSystemIPDomain", "");
                    settingsKey.SetValue("UsernameExtension", "");
                    settingsKey.SetValue("Password", "");
                    settingsKey.SetValue("ExternalIPAddress", ReturnLocalIPAddress());
                    settingsKey.SetValue("PCM", "PCMU");
                    settingsKey.SetValue("Record", "True");
                    settingsKey.SetValue("TTSstring", "This is a test message, the message should sound clear with no unexpected sounds or delays.");
                    settingsKey.SetValue("Increment", "True");
                    settingsKey.SetValue("DisconnectAfterMessage", "True");
                    settingsKey.SetValue("PlaceCallsWithRegisteredSIPClients", "False");
                    settingsKey.SetValue("SendDTMFText", "");
                    settingsKey.SetValue("SendDTMFAfterMessage", "False");
                    settingsKey.SetValue("TurnOffLogging", "False");
                    settingsKey.SetValue("RegistrationStatus", "Not Registered");
                    settingsKey.SetValue("DoNotLaunchOnStartUp", "False");
                    iStep = 24;
                }
                iStep = 25;
                // GetValue returns null for a missing name, so a key with more than 9 values that
                // lacks one of these names makes ToString throw, and the catch reports step 25.
                sOriginatingCallerID = settingsKey.GetValue("OriginatingCallerID").ToString();
                sStartPhoneNumber = settingsKey.GetValue("StartPhoneNumber").ToString();
                sSimChannels = settingsKey.GetValue("SimChannels").ToString();
                sInterCallDelay = settingsKey.GetValue("InterCallDelay").ToString();
                sIPAddressDomain = settingsKey.GetValue("IPAddressDomain").ToString();
                sPhoneSystemIPDomain = settingsKey.GetValue("PhoneSystemIPDomain").ToString();
                sUsernameExtension = settingsKey.GetValue("UsernameExtension").ToString();
                sPassword = settingsKey.GetValue("Password").ToString();
                sExternalIPAddress = settingsKey.GetValue("ExternalIPAddress").ToString();
                sPCM = settingsKey.GetValue("PCM").ToString();
                sRecordings = settingsKey.GetValue("Record").ToString();
                sTTS = settingsKey.GetValue("TTSstring").ToString();
                sIncrement = settingsKey.GetValue("Increment").ToString();
                sDisconnectAfterMessage = settingsKey.GetValue("DisconnectAfterMessage").ToString();
                sPlaceCallsWithRegisteredClients = settingsKey.GetValue("PlaceCallsWithRegisteredSIPClients").ToString();
                sSendDTMFText = settingsKey.GetValue("SendDTMFText").ToString();
                sPlayDTMFAfterMesssage = settingsKey.GetValue("SendDTMFAfterMessage").ToString();
                sTurnOffLogging = settingsKey.GetValue("TurnOffLogging").ToString();
                sRegistrationStatus = settingsKey.GetValue("RegistrationStatus").ToString();
                sDoNotLaunchStartup = settingsKey.GetValue("DoNotLaunchOnStartUp").ToString();
                // Only the exact text "True" turns logging off.
                if (string.Compare(sTurnOffLogging, "True") == 0)
                {
                    bTurnOffLogging = true;
                }
                else
                {
                    bTurnOffLogging = false;
                }
                oGlobalInboundMDLSIPStackObject.bTurnOffLogging = bTurnOffLogging;
                oGlobalOutboundMDLSIPStackObject.bTurnOffLogging = bTurnOffLogging;
                // A fixed expiry moment. Once the clock passes it, the status "Not Register" is
                // written, so later starts stop at the next check even if the clock is set back.
                DateTime dtExpiry = new DateTime(2017, 12, 1, 1, 0, 0);
                if (DateTime.Compare(DateTime.Now, dtExpiry) > 0)
                {
                    MessageBox.Show(this, "PrileDor Free/Trial Quick VoIP Tester (QVT) has expired, please contact sales@voip-tester.example to purchase a licensed version.", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    settingsKey.SetValue("RegistrationStatus", "Not Register");
                    Close();
                    return;
                }
                // "Not Register" differs from the "Not Registered" written by the defaults and by
                // RegesterWithSIPClientThread, so only the expiry path above trips this check.
                if (string.Compare(sRegistrationStatus, "Not Register") == 0)
                {
                    MessageBox.Show(this, "PrileDor Free/Trial Quick VoIP Tester (QVT) has expired, please contact sales@voip-tester.example to purchase a licensed version.", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    Close();
                    return;
                }
                settingsKey.Close();
                oGlobalInboundMDLSIPStackObject.sContactIPAddress = sExternalIPAddress;
                oGlobalInboundMDLSIPStackObject.sPCM_ULAW_ALAW = sPCM;
                oGlobalInboundMDLSIPStackObject.StartPrimarySIPPort();
                // From here on, each incoming call runs ChkSIPConnectedCallBack and each
                // registration notice runs ChkSIPClientRegInfoCallBack.
                oGlobalInboundMDLSIPStackObject.cbhSIPClientRegInfo += new EventHandler(ChkSIPClientRegInfoCallBack);
                oGlobalInboundMDLSIPStackObject.cbhSIPIncomingCall += new CallBackSIPInboundCall(ChkSIPConnectedCallBack);
                // Clears all 10000 channel slots before any worker can claim one.
                ChannelIndexManagement(0, INIT_CHANNEL_INDEX);
                // The CPU monitor runs on its own thread until the closing flag is set.
                Thread cpuMonitorThread = new Thread(new ParameterizedThreadStart(StartCPUMonitor));
                cpuMonitorThread.Start(sender);
                Thread registerThread = new Thread(new ThreadStart(RegesterWithSIPClientThread));
                registerThread.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error on loading PrileDor SIP/VoIP Tester [" + iStep.ToString() + "][" + ex.ToString() + "]", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called from the CPU monitor thread; BeginInvoke queues the change on the UI thread
        /// without waiting. Exceptions are ignored, so a call made while the window handle is
        /// missing or gone simply drops the update.
        /// </summary>
        private void UpdateCPUTextBox(string sCPUValue, Color cColor)
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                txtCPUcheck.BeginInvoke(new Action(() =>
                {
                    txtCPUcheck.ForeColor = cColor;
                    txtCPUcheck.Text = sCPUValue;
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the text box's BeginInvoke to reach the UI thread, which also owns the progress
        /// bar; the value is the rounded CPU percentage, which the bar's default 0 to 100 range
        /// covers.
        /// </summary>
        private void UpdateCPUProgressBar(string sCPUValue, Color cColor)
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                txtCPUcheck.BeginInvoke(new Action(() =>
                {
                    progressBar1.ForeColor = cColor;
                    progressBar1.Value = Convert.ToInt32(sCPUValue);
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Samples total processor time once a second on its own thread and shows it as text and as
        /// a bar, in red at 80 % or more; the loop ends after the pass in which it sees the closing
        /// flag.
        /// </summary>
        private void StartCPUMonitor(object senderOrig)
        {
            try
            {
                PerformanceCounter cpuCounter = new PerformanceCounter();
                cpuCounter.CategoryName = "Processor";
                cpuCounter.CounterName = "% Processor Time";
                cpuCounter.InstanceName = "_Total";
                do
                {
                    // For this rate counter the first NextValue call returns 0, so the first
                    // display is 0 %.
                    float fCpuValue = cpuCounter.NextValue();
                    int iCpuValue = Convert.ToInt32(fCpuValue);
                    // The threshold uses the unrounded value while the text shows the rounded one:
                    // 79.5 rounds to the even 80 but stays below 80, so "80 %" appears in black.
                    if (fCpuValue >= 80f)
                    {
                        UpdateCPUTextBox(" " + iCpuValue.ToString() + " %", Color.Red);
                        UpdateCPUProgressBar(iCpuValue.ToString(), Color.Red);
                    }
                    else
                    {
                        UpdateCPUTextBox(" " + iCpuValue.ToString() + " %", Color.Black);
                        UpdateCPUProgressBar(iCpuValue.ToString(), Color.Blue);
                    }
                    // The closing flag is checked after this one-second pause, so the loop notices
                    // the closing within about a second.
                    Thread.Sleep(1000);
                } while (!bClosingSIPTesterApp);
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// bStartTestCalls is hidden and its handler does nothing; calls start from rbStartCalls.
        /// </summary>
        private void bStartTestCalls_Click(object sender, EventArgs e)
        {
        }

        private void ribbon1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the MDI area before another child is shown; only the first matching branch runs,
        /// so at most one child is closed or hidden per call.
        /// </summary>
        private void CloseAllOpenForms()
        {
            try
            {
                if (pChildSettings.Visible)
                {
                    // A closed modeless form is disposed and cannot be shown again, so a fresh
                    // instance replaces it; settings and recordings therefore start anew each time
                    // they open.
                    pChildSettings.Close();
                    pChildSettings = new ChildSettings();
                }
                else if (pChildCallRecordings.Visible)
                {
                    pChildCallRecordings.Close();
                    pChildCallRecordings = new ChildCallRecordings();
                }
                else if (pChildResults.WindowState == FormWindowState.Normal)
                {
                    // Results and call records are hidden instead of closed so their existing
                    // contents survive; while hidden, the update helpers skip them because they
                    // test Visible.
                    pChildResults.Hide();
                }
                else if (pChildCallRecords.WindowState == FormWindowState.Normal)
                {
                    pChildCallRecords.Hide();
                }
                // Ten DoEvents passes let the close or hide be processed before the caller shows
                // the next child.
                for (int iCount = 0; iCount < 10; iCount++)
                {
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Opening the Call Results tab shows the results child; the call records and settings tab
        /// handlers below follow the same close-then-show pattern.
        /// </summary>
        private void rtResults_ActiveChanged(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildResults.MdiParent = this;
                pChildResults.Show();
                pChildResults.WindowState = FormWindowState.Normal;
            }
            catch (Exception)
            {
            }
        }

        private void rtCallRecords_ActiveChanged(object sender, EventArgs e)
        {
            try
            {
                CloseAllOpenForms();
                pChildCallRecords.MdiParent = this;
                pChildCallRecords.Show();
                pChildCallRecords.WindowState = FormWindowState.Normal;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        private void rtSettings_ActiveChanged(object sender, EventArgs e)
        {
            try
            {
                CloseAllOpenForms();
                pChildSettings.MdiParent = this;
                pChildSettings.Show();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Shows the two long-lived children, optionally the settings window, starts the per-second
        /// graph timer and shows the help dialog.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            // Form1_Load may already have closed the window because there was no network address
            // or because the expiry or status check failed.
            if (IsDisposed)
            {
                return;
            }
            try
            {
                pChildCallRecords.MdiParent = this;
                pChildCallRecords.Show();
                // Call records is shown minimized rather than hidden: a minimized child still
                // reports Visible, so UpdateCallRecords keeps adding lines to it.
                pChildCallRecords.WindowState = FormWindowState.Minimized;
                pChildResults.MdiParent = this;
                pChildResults.Show();
                pChildResults.WindowState = FormWindowState.Normal;
                if (bFirstRunYesSettings)
                {
                    CloseAllOpenForms();
                    pChildSettings.MdiParent = this;
                    pChildSettings.Show();
                }
                // Enabled here rather than in the designer, so the first graph tick finds the
                // results child already shown.
                tmrGraphCalls.Enabled = true;
                // The help dialog appears only when DoNotLaunchOnStartUp is exactly "False"; it is
                // modal, so this handler waits until it is closed.
                if (string.Compare(sDoNotLaunchStartup, "False") == 0)
                {
                    frmHelpForm helpForm = new frmHelpForm();
                    helpForm.objMainForm = this;
                    helpForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// MdiParent is not set here because Form1_Shown already made results a child of this
        /// window; the call records menu handler below relies on the same.
        /// </summary>
        private void rmResults_Click(object sender, EventArgs e)
        {
            try
            {
                CloseAllOpenForms();
                pChildResults.Show();
                pChildResults.WindowState = FormWindowState.Normal;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        private void rmCallRecords_Click(object sender, EventArgs e)
        {
            try
            {
                CloseAllOpenForms();
                pChildCallRecords.Show();
                pChildCallRecords.WindowState = FormWindowState.Normal;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        private void rmSettings_Click(object sender, EventArgs e)
        {
            try
            {
                CloseAllOpenForms();
                pChildSettings.MdiParent = this;
                pChildSettings.Show();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Appends one line to the call records list on the UI thread, but only while that child is
        /// visible; lines produced while it is hidden are lost. Inbound lines carry the channel
        /// inside sInfo, while outbound lines get it from iChannel.
        /// </summary>
        public void UpdateCallRecords(string sInfo, int iChannel, string sDateTime, int iTypeOfCall)
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildCallRecords.Visible)
                {
                    pChildCallRecords.lbCallRecords.BeginInvoke(new Action(() =>
                    {
                        if (iTypeOfCall == ST_INBOUND_CALL)
                        {
                            pChildCallRecords.lbCallRecords.Items.Add("Date/Time[" + sDateTime + "]" + sInfo);
                        }
                        else if (iTypeOfCall == ST_OUTBOUND_CALL)
                        {
                            pChildCallRecords.lbCallRecords.Items.Add("Date/Time[" + sDateTime + "] Channel[" + iChannel.ToString() + "]:" + sInfo);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the totals list from the tally arrays as "text - count" lines; the return
        /// inside the delegate ends the loop at the first empty slot.
        /// </summary>
        public void UpdateFinalCallStatusTotals()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.lbFinalCallResultTotals.BeginInvoke(new Action(() =>
                    {
                        pChildResults.lbFinalCallResultTotals.Items.Clear();
                        for (int iIndex = 0; iIndex < 300; iIndex++)
                        {
                            if (arrCallTermString[iIndex] == null)
                            {
                                return;
                            }
                            pChildResults.lbFinalCallResultTotals.Items.Add(arrCallTermString[iIndex] + " - " + arrCallTermStringCount[iIndex]);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Turns a stack event code into a display word by comparing it with the outbound
        /// template's event values in order. The first match wins, and a code matching none comes
        /// back as its decimal text, e.g. 999 gives "999". "ERROR" is returned only if reading the
        /// codes throws.
        /// </summary>
        public string GetTermStatus(int iEvent)
        {
            try
            {
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_DIALING)
                {
                    return "Dialing";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_BUSY_HERE)
                {
                    return "Busy";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_CONNECTED)
                {
                    return "Connected";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_DISCONNECTED)
                {
                    return "Disconnected";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_TRYING)
                {
                    return "Trying";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_RINGING)
                {
                    return "Ringing";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_PROGRESS)
                {
                    return "Progress";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_NOT_ANSWERED)
                {
                    return "Not Answered";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_MERGED_REQUEST)
                {
                    return "Merged Request";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_BUSY_HERE)
                {
                    return "Busy Here";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_CANCELLED)
                {
                    return "Cancelled";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_NOTIFY)
                {
                    return "Notify";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_ACCEPTED)
                {
                    return "Accepted";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_TRANSFERRED)
                {
                    return "Transferred";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_NOT_FOUND)
                {
                    return "Not Found";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_CALL_TIMEOUT)
                {
                    return "Timeout";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_WAIT_FOR_FINAL_RESPONSE)
                {
                    return "Wait For Response";
                }
                if (iEvent == oGlobalOutboundMDLSIPStackObject.EV_EMPTY_RESPONSE)
                {
                    return "Empty Response";
                }
                return iEvent.ToString();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
                return "ERROR";
            }
        }

        /// <summary>
        /// Empties the network points list on the UI thread while the results child is visible,
        /// ignoring errors; GetTraceRoute calls it before each trace.
        /// </summary>
        public void ClearNetworkPointsListView()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.lsvNetworkPoints.BeginInvoke(new Action(() =>
                    {
                        pChildResults.lsvNetworkPoints.Items.Clear();
                        Application.DoEvents();
                    }));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds a network point row: sField1 is the hop text and sField2 a round-trip time in ms.
        /// Above 140 the time is drawn white on red, so 141 is flagged and 140 is not. Text that is
        /// not a whole number makes Convert.ToInt32 throw inside the delegate, and the row is
        /// dropped silently; the status rows pass "0".
        /// </summary>
        public void UpdateNetworkPointsListView(string sField1, string sField2)
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            Font newFont = new Font("Arial", 10f, FontStyle.Regular);
            if (pChildResults.Visible)
            {
                try
                {
                    pChildResults.lsvNetworkPoints.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            ListViewItem lvitemNetworkPointsInfo = new ListViewItem(sField1, 0);
                            // Needed so the colours given to each sub-item below are used instead
                            // of the row's own style.
                            lvitemNetworkPointsInfo.UseItemStyleForSubItems = false;
                            int iRoundTripTime = Convert.ToInt32(sField2);
                            if (iRoundTripTime > 140)
                            {
                                lvitemNetworkPointsInfo.SubItems.Add(sField2, Color.White, Color.Red, newFont);
                            }
                            else
                            {
                                lvitemNetworkPointsInfo.SubItems.Add(sField2, Color.Black, Color.White, newFont);
                            }
                            pChildResults.lsvNetworkPoints.Items.Add(lvitemNetworkPointsInfo);
                            Application.DoEvents();
                        }
                        catch (Exception)
                        {
                        }
                    }));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Replaces the tips box text on the UI thread while results is visible; errors are ignored
        /// both when queuing and when running.
        /// </summary>
        public void UpdateDebugTextBox(string sDebugText)
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            if (pChildResults.Visible)
            {
                try
                {
                    pChildResults.txtTips.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            pChildResults.txtTips.Text = sDebugText;
                        }
                        catch (Exception)
                        {
                        }
                    }));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Traces the route to a host by pinging with TTL 1, 2 and so on up to 50, listing each
        /// responding address with its host name and round-trip time. It runs on a worker thread
        /// started by threadNetworkPoints and reaches the form only through its marshalled helpers.
        /// Any uncaught exception, such as a failed name lookup for the destination, ends the trace
        /// silently without a "Complete" row; both Ping objects are disposed in finally.
        /// </summary>
        private static void GetTraceRoute(string hostNameOrAddress, Form objForm)
        {
            Ping pingSender = new Ping();
            Ping hopPingSender = new Ping();
            PingReply reply = null;
            PingReply hopReply = null;
            int iTimeout = 1000;
            byte[] buffer = Encoding.ASCII.GetBytes(PING_DATA);
            Form1 mainForm = (Form1)objForm;
            string sLastAddress = "";
            try
            {
                if (string.Compare(hostNameOrAddress, "0.0.0.0") == 0)
                {
                    return;
                }
                mainForm.ClearNetworkPointsListView();
                mainForm.UpdateNetworkPointsListView("Checking Destination [" + hostNameOrAddress + "]", "0");
                IPHostEntry hostEntry;
                for (int iHop = 0; iHop < 50; iHop++)
                {
                    if (mainForm.bClosingSIPTesterApp)
                    {
                        break;
                    }
                    int iTtl = iHop + 1;
                    PingOptions options = new PingOptions(iTtl, true);
                    // Don't-fragment is set. A reply from the destination itself comes back as
                    // Success, and a router where the TTL ran out answers as TtlExpired.
                    reply = pingSender.Send(hostNameOrAddress, iTimeout, buffer, options);
                    if (reply.Status == IPStatus.Success)
                    {
                        // A repeated successful address means the destination was already listed
                        // at the previous TTL: a success from the target at TTL 8 adds its row,
                        // and the same success at TTL 9 stops the loop.
                        if (string.Compare(sLastAddress, reply.Address.ToString()) == 0)
                        {
                            break;
                        }
                        sLastAddress = reply.Address.ToString();
                        hostEntry = Dns.GetHostEntry(reply.Address.ToString());
                        mainForm.UpdateNetworkPointsListView(reply.Address.ToString() + " - " + hostEntry.HostName, reply.RoundtripTime.ToString());
                    }
                    else if (reply.Status == IPStatus.TtlExpired || reply.Status == IPStatus.TimedOut)
                    {
                        // TimedOut hops fall through without a row, so silent routers leave gaps
                        // but do not stop the trace.
                        if (reply.Status == IPStatus.TtlExpired)
                        {
                            if (string.Compare(sLastAddress, reply.Address.ToString()) == 0)
                            {
                                break;
                            }
                            PingOptions hopOptions = new PingOptions(iTtl, true);
                            // A TTL-expired reply carries the router's address but reports a
                            // round-trip time of 0, so the router is pinged directly and the time
                            // of that reply is shown; if the direct ping does not succeed, the hop
                            // is skipped.
                            hopReply = hopPingSender.Send(reply.Address.ToString(), iTimeout, buffer, hopOptions);
                            if (hopReply.Status == IPStatus.Success)
                            {
                                sLastAddress = hopReply.Address.ToString();
                                try
                                {
                                    // A router without reverse DNS makes GetHostEntry throw; the
                                    // row is then added with the bare address.
                                    hostEntry = Dns.GetHostEntry(hopReply.Address.ToString());
                                    mainForm.UpdateNetworkPointsListView(hopReply.Address.ToString() + " - " + hostEntry.HostName, hopReply.RoundtripTime.ToString());
                                }
                                catch (Exception)
                                {
                                    mainForm.UpdateNetworkPointsListView(hopReply.Address.ToString(), hopReply.RoundtripTime.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other status, such as unreachable, ends the trace with a "Failure"
                        // row.
                        mainForm.UpdateNetworkPointsListView("Failure", "0");
                        break;
                    }
                }
                mainForm.UpdateNetworkPointsListView("Complete", "0");
            }
            catch (Exception)
            {
            }
            finally
            {
                pingSender.Dispose();
                hopPingSender.Dispose();
            }
        }

        /// <summary>
        /// Picks the trace target: the phone system address when set, otherwise the IP address
        /// domain; with both empty nothing is traced. Errors are swallowed.
        /// </summary>
        private static void threadNetworkPoints(Form objForm)
        {
            try
            {
                Form1 mainForm = (Form1)objForm;
                if (string.Compare(mainForm.sPhoneSystemIPDomain, "") != 0)
                {
                    GetTraceRoute(mainForm.sPhoneSystemIPDomain, objForm);
                }
                else if (string.Compare(mainForm.sIPAddressDomain, "") != 0)
                {
                    GetTraceRoute(mainForm.sIPAddressDomain, objForm);
                }
            }
            catch (Exception)
            {
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Starts a new trace thread on every call, from rbStartCalls_Click and on each
        /// tmrNetworkPoints tick; an exception while starting it is ignored.
        /// </summary>
        public void UpdateNetworkPointsInformation()
        {
            try
            {
                Thread networkPointsThread = new Thread(() => threadNetworkPoints(this));
                networkPointsThread.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the status text of one channel row and resets its packet columns to 0, on the UI
        /// thread while results is visible. Rows are addressed by position iDisplayChannel - 1, and
        /// while the list has fewer rows than the channel number, a new row labelled with the
        /// number is appended instead.
        /// </summary>
        public void UpdateChannelSingleInformation(int iDisplayChannel, string sStatusInfoDisp)
        {
            Font newFontBold = new Font("Arial", 10f, FontStyle.Bold);
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.lvChannels.BeginInvoke(new Action(() =>
                    {
                        // With two rows, channel 3 appends a third row labelled 3, while channel 2
                        // rewrites the second row.
                        if (pChildResults.lvChannels.Items.Count < iDisplayChannel)
                        {
                            ListViewItem lvitemChannelInfo = new ListViewItem(Convert.ToString(iDisplayChannel), 0);
                            lvitemChannelInfo.SubItems.Add(sStatusInfoDisp, Color.Black, Color.White, newFontBold);
                            lvitemChannelInfo.SubItems.Add("0", Color.Black, Color.White, newFontBold);
                            lvitemChannelInfo.SubItems.Add("0", Color.Black, Color.White, newFontBold);
                            lvitemChannelInfo.SubItems.Add("0", Color.Black, Color.White, newFontBold);
                            lvitemChannelInfo.SubItems.Add("0 %", Color.Black, Color.White, newFontBold);
                            pChildResults.lvChannels.Items.Add(lvitemChannelInfo);
                        }
                        else
                        {
                            ListViewItem channelItem = pChildResults.lvChannels.Items[iDisplayChannel - 1];
                            channelItem.SubItems[1].Font = newFontBold;
                            channelItem.SubItems[1].Text = sStatusInfoDisp;
                            channelItem.SubItems[2].Text = "0";
                            channelItem.SubItems[3].Text = "0";
                            channelItem.SubItems[4].Text = "0";
                            channelItem.SubItems[5].Text = "0 %";
                        }
                        Application.DoEvents();
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Queues RefreshChannelListView on the UI thread while the results child is visible;
        /// called when calls start and every 1500 ms by tmrShowCallDetails.
        /// </summary>
        public void UpdateChannelInformation()
        {
            Font newFont = new Font("Arial", 10f, FontStyle.Regular);
            Font newFontBold = new Font("Arial", 10f, FontStyle.Bold);
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.lvChannels.BeginInvoke(new Action(() => RefreshChannelListView(newFont, newFontBold)));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Brings the channel list in line with the stack objects. The first pass appends rows for
        /// channels that have received any RTP packet, and the second rewrites only the status and
        /// counter cells whose text changed. Row i is matched to arrCSIPChannel[i + 1], that is,
        /// channel i + 1.
        /// </summary>
        private void RefreshChannelListView(Font newFont, Font newFontBold)
        {
            double dPercentageOfGoodPackets = 0d;
            double dRTPReceiveOntimePackets = 0d;
            double dRTPReceiveDelayedPackets = 0d;
            double dRTPPacketBadSequenceNumber = 0d;
            int iRow;
            // The bound is the Connected Calls text, so only as many channels are checked as there
            // are calls in progress.
            for (iRow = 0; iRow < Convert.ToInt32(rtChannelCount.TextBoxText); iRow++)
            {
                MDLSIPStack channel = arrCSIPChannel[iRow + 1];
                // A row is appended only while the list is shorter than that count and the channel
                // has at least one on-time, delayed or bad-sequence packet.
                if (pChildResults.lvChannels.Items.Count < Convert.ToInt32(rtChannelCount.TextBoxText) && channel.iRTPReceiveOntimePackets + channel.iRTPReceiveDelayedPackets + channel.iRTPPacketBadSequenceNumber >= 1)
                {
                    if (!(iRow < pChildResults.lvChannels.Items.Count))
                    {
                        ListViewItem lvitemChannelInfo = new ListViewItem(Convert.ToString(iRow + 1), 0);
                        lvitemChannelInfo.UseItemStyleForSubItems = false;
                        if (channel.iCallMessageResponse == channel.EV_CALL_CONNECTED)
                        {
                            lvitemChannelInfo.SubItems.Add(GetTermStatus(channel.iCallMessageResponse), Color.Black, Color.White, newFontBold);
                        }
                        else
                        {
                            lvitemChannelInfo.SubItems.Add(GetTermStatus(channel.iCallMessageResponse), Color.Black, Color.White, newFont);
                        }
                        lvitemChannelInfo.SubItems.Add(channel.iRTPReceiveOntimePackets.ToString(), Color.Black, Color.White, newFont);
                        lvitemChannelInfo.SubItems.Add(channel.iRTPReceiveDelayedPackets.ToString(), Color.Black, Color.White, newFont);
                        lvitemChannelInfo.SubItems.Add(channel.iRTPPacketBadSequenceNumber.ToString(), Color.Black, Color.White, newFont);
                        dRTPReceiveOntimePackets = channel.iRTPReceiveOntimePackets;
                        dRTPReceiveDelayedPackets = channel.iRTPReceiveDelayedPackets;
                        dRTPPacketBadSequenceNumber = channel.iRTPPacketBadSequenceNumber;
                        // The ratio is (bad sequence + delayed) / on-time × 100, and the cell
                        // shows 100 minus it: 200 on-time, 6 delayed and 4 bad give 5, shown as
                        // "95 %". With no on-time packets the ratio is taken as 100, which shows
                        // "0 %".
                        dPercentageOfGoodPackets = dRTPReceiveOntimePackets == 0d ? 100d : (dRTPPacketBadSequenceNumber + dRTPReceiveDelayedPackets) / dRTPReceiveOntimePackets * 100d;
                        lvitemChannelInfo.SubItems.Add(Math.Round(100d - dPercentageOfGoodPackets, 2).ToString() + " %", Color.Black, Color.White, newFont);
                        pChildResults.lvChannels.Items.Add(lvitemChannelInfo);
                        Application.DoEvents();
                    }
                }
            }
            // Each row is handled in its own try, so one failing row, for example one whose stack
            // object is null, does not stop the rest.
            for (iRow = 0; iRow < pChildResults.lvChannels.Items.Count; iRow++)
            {
                try
                {
                    ListViewItem channelItem = pChildResults.lvChannels.Items[iRow];
                    MDLSIPStack channel = arrCSIPChannel[iRow + 1];
                    // Rows with an empty status cell, or whose channel has no packets yet, are
                    // left as they are.
                    if (string.Compare(channelItem.SubItems[1].Text, "") != 0 && channel.iRTPReceiveOntimePackets + channel.iRTPReceiveDelayedPackets + channel.iRTPPacketBadSequenceNumber >= 1)
                    {
                        if (string.Compare(channelItem.SubItems[1].Text, GetTermStatus(channel.iCallMessageResponse)) != 0)
                        {
                            if (channel.iCallMessageResponse == channel.EV_CALL_CONNECTED)
                            {
                                channelItem.SubItems[1].Font = newFontBold;
                                channelItem.SubItems[1].Text = GetTermStatus(channel.iCallMessageResponse);
                            }
                            else
                            {
                                channelItem.SubItems[1].Font = newFont;
                                channelItem.SubItems[1].Text = GetTermStatus(channel.iCallMessageResponse);
                            }
                        }
                        if (string.Compare(channelItem.SubItems[2].Text, channel.iRTPReceiveOntimePackets.ToString()) != 0)
                        {
                            channelItem.SubItems[2].Text = channel.iRTPReceiveOntimePackets.ToString();
                        }
                        if (string.Compare(channelItem.SubItems[3].Text, channel.iRTPReceiveDelayedPackets.ToString()) != 0)
                        {
                            channelItem.SubItems[3].Text = channel.iRTPReceiveDelayedPackets.ToString();
                        }
                        if (string.Compare(channelItem.SubItems[4].Text, channel.iRTPPacketBadSequenceNumber.ToString()) != 0)
                        {
                            channelItem.SubItems[4].Text = channel.iRTPPacketBadSequenceNumber.ToString();
                        }
                        if (string.Compare(channelItem.SubItems[5].Text, dPercentageOfGoodPackets.ToString()) != 0)
                        {
                            dRTPReceiveOntimePackets = channel.iRTPReceiveOntimePackets;
                            dRTPReceiveDelayedPackets = channel.iRTPReceiveDelayedPackets;
                            dRTPPacketBadSequenceNumber = channel.iRTPPacketBadSequenceNumber;
                            dPercentageOfGoodPackets = dRTPReceiveOntimePackets == 0d ? 100d : (dRTPPacketBadSequenceNumber + dRTPReceiveDelayedPackets) / dRTPReceiveOntimePackets * 100d;
                            channelItem.SubItems[5].Text = Math.Round(100d - dPercentageOfGoodPackets, 2).ToString() + " %";
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Rewrites the packet detail list as "name value" lines from the list arrays on the UI
        /// thread; the return in the delegate stops at the first null name, so indexes 3 and 4
        /// appear only after they have been set once.
        /// </summary>
        public void UpdateRTPVoicePacketDetails()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.lstRTPVOICEIntervals.BeginInvoke(new Action(() =>
                    {
                        pChildResults.lstRTPVOICEIntervals.Items.Clear();
                        for (int iIndex = 0; iIndex < 10000; iIndex++)
                        {
                            if (arrRTPVoicePktIntervalChannelNameLst[iIndex] == null)
                            {
                                return;
                            }
                            pChildResults.lstRTPVOICEIntervals.Items.Add(arrRTPVoicePktIntervalChannelNameLst[iIndex] + " " + arrRTPVoicePktIntervalChannelValueLst[iIndex]);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Records a registered client. Empty text is ignored, and a name already present is left
        /// as it is, without updating its stored port; otherwise the client goes into the first
        /// free row. With all 300 rows taken, the client is dropped silently.
        /// </summary>
        public void FillArraySIPRegistrations(string sSIPRegInfo, string sClientViaPort)
        {
            try
            {
                if (string.Compare(sSIPRegInfo, "") == 0)
                {
                    return;
                }
                int iIndex;
                for (iIndex = 0; iIndex < 300; iIndex++)
                {
                    if (string.Compare(arrRegisterSIPClients[iIndex, 0], sSIPRegInfo) == 0)
                    {
                        return;
                    }
                }
                for (iIndex = 0; iIndex < 300; iIndex++)
                {
                    // A row freed by DeleteArraySIPRegistrations holds null, so both null and ""
                    // count as free.
                    if (string.Compare(arrRegisterSIPClients[iIndex, 0], "") == 0 || arrRegisterSIPClients[iIndex, 0] == null)
                    {
                        arrRegisterSIPClients[iIndex, 0] = sSIPRegInfo;
                        arrRegisterSIPClients[iIndex, 1] = sClientViaPort;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Frees the first row whose name matches by setting the name to null; the port column
        /// keeps its old value until the row is reused. Empty text and unknown names change
        /// nothing.
        /// </summary>
        public void DeleteArraySIPRegistrations(string sSIPRegInfo)
        {
            try
            {
                if (string.Compare(sSIPRegInfo, "") == 0)
                {
                    return;
                }
                for (int iIndex = 0; iIndex < 300; iIndex++)
                {
                    if (string.Compare(arrRegisterSIPClients[iIndex, 0], sSIPRegInfo) == 0)
                    {
                        arrRegisterSIPClients[iIndex, 0] = null;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Counts one call end result in the tally. Text containing "@" is cut to the part before
        /// its first space and prefixed with "SIP/2.0 ", so "486@host rest" becomes "SIP/2.0
        /// 486@host", and empty text counts as "No Response". A known text increments its count, a
        /// new one takes the first empty slot with count 1, and once 300 distinct texts exist,
        /// further new ones are dropped.
        /// </summary>
        public void FillArrayCallTermInfo(string sCallTermString)
        {
            try
            {
                if (sCallTermString.IndexOf("@") != -1)
                {
                    // Text with "@" but no space gives Substring a length of -1 and it throws, and
                    // null input throws at IndexOf; both end in ShowSupportError, and nothing is
                    // counted.
                    sCallTermString = "SIP/2.0 " + sCallTermString.Substring(0, sCallTermString.IndexOf(" "));
                }
                if (string.Compare(sCallTermString, "") == 0)
                {
                    sCallTermString = "No Response";
                }
                for (int iIndex = 0; iIndex < 300; iIndex++)
                {
                    // The scan stops at the first null, so matching happens only within the used
                    // prefix, which keeps each text in a single slot.
                    if (string.Compare(arrCallTermString[iIndex], sCallTermString) == 0)
                    {
                        arrCallTermStringCount[iIndex] = arrCallTermStringCount[iIndex] + 1;
                        break;
                    }
                    if (arrCallTermString[iIndex] == null)
                    {
                        arrCallTermString[iIndex] = sCallTermString;
                        arrCallTermStringCount[iIndex] = 1;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Empties the hidden debug list on the UI thread.
        /// </summary>
        public void ClearDebugListBox()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                listBox1.BeginInvoke(new Action(() =>
                {
                    listBox1.Items.Clear();
                }));
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Appends sDebugData to the hidden debug list; the lambda reads the field when it runs on
        /// the UI thread.
        /// </summary>
        public void UpdateDebugListBox()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                listBox1.BeginInvoke(new Action(() =>
                {
                    listBox1.Items.Add(sDebugData);
                }));
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Binds a single "Placing Calls" point of value 1 to the result chart, so it shows
        /// something before the first call has ended.
        /// </summary>
        public void UpdateCallTermGraphStartInfo()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.chart1.BeginInvoke(new Action(() =>
                    {
                        string[] arrLabels = new string[1];
                        int[] arrValues = new int[1];
                        arrLabels[0] = "Placing Calls";
                        arrValues[0] = 1;
                        pChildResults.chart1.Series["Default"].Points.DataBindXY(arrLabels, arrValues);
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Rebinds the result chart to the tally arrays, with texts as X values and counts as Y
        /// values, replacing the placeholder point.
        /// </summary>
        public void UpdateCallTermGraph()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.chart1.BeginInvoke(new Action(() =>
                    {
                        pChildResults.chart1.Series["Default"].Points.DataBindXY(arrCallTermString, arrCallTermStringCount);
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Rebinds the packet chart to the three totals written by tmrCheckRTPIntervals.
        /// </summary>
        public void UpdateRTPVoiceIntervalGraph()
        {
            if (bClosingSIPTesterApp)
            {
                return;
            }
            try
            {
                if (pChildResults.Visible)
                {
                    pChildResults.chart2.BeginInvoke(new Action(() =>
                    {
                        pChildResults.chart2.Series["Default"].Points.DataBindXY(arrRTPVoicePktIntervalChannelName, arrRTPVoicePktIntervalChannelValue);
                    }));
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Only raises the stop flag and swaps the buttons; outbound threads stop after their
        /// current call and delay, and inbound calls are not affected.
        /// </summary>
        private void rbStopDialing_Click(object sender, EventArgs e)
        {
            bStopSIPTester = true;
            rbStopDialing.Enabled = false;
            rbStartCalls.Enabled = true;
        }

        /// <summary>
        /// Starts one outbound thread per simultaneous channel, 50 ms apart, each handed the
        /// outbound template stack, then seeds the result chart, refreshes the channel rows and
        /// starts a trace. For example, "3" starts three threads and holds the UI thread for about
        /// 150 ms. A non-numeric channel setting throws and is reported after the buttons have
        /// already been switched.
        /// </summary>
        public void rbStartCalls_Click(object sender, EventArgs e)
        {
            try
            {
                rbStartCalls.Enabled = false;
                rbStopDialing.Enabled = true;
                bStopSIPTester = false;
                rbStatus.TextBoxText = "Running";
                for (int iChannel = 0; iChannel < Convert.ToInt32(sSimChannels); iChannel++)
                {
                    Thread outboundThread = new Thread(new ParameterizedThreadStart(VoIPOutBoundChannelThread));
                    outboundThread.Start(oGlobalOutboundMDLSIPStackObject);
                    Thread.Sleep(50);
                }
                UpdateCallTermGraphStartInfo();
                UpdateChannelInformation();
                UpdateNetworkPointsInformation();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Hands out, frees or resets channel numbers. ASSIGN returns slot + 1 for the first free
        /// slot, so with slots 0 and 1 busy the next caller gets 3. The method returns 0 when all
        /// 10000 slots are busy, and also for DELETE and INIT. DELETE clears slot number - 1, so
        /// passing 0 throws an index error that ends in ShowSupportError.
        /// </summary>
        public int ChannelIndexManagement(int iIndexToDelete, int iTypeOfManagment)
        {
            try
            {
                int iIndex;
                if (iTypeOfManagment == ASSIGN_CHANNEL_INDEX)
                {
                    for (iIndex = 0; iIndex < 10000; iIndex++)
                    {
                        // CompareExchange writes iIndex + 1 only if the slot still holds 0 and
                        // returns the previous value, so a result of 0 means this thread won the
                        // slot and two threads can never claim the same one.
                        if (Interlocked.CompareExchange(ref arrChannelIndexs[iIndex], iIndex + 1, 0) == 0)
                        {
                            return arrChannelIndexs[iIndex];
                        }
                    }
                }
                else if (iTypeOfManagment == DELETE_CHANNEL_INDEX)
                {
                    // Every caller in this class frees only the number it was given.
                    arrChannelIndexs[iIndexToDelete - 1] = 0;
                }
                else if (iTypeOfManagment == INIT_CHANNEL_INDEX)
                {
                    for (iIndex = 0; iIndex < 10000; iIndex++)
                    {
                        arrChannelIndexs[iIndex] = 0;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Handles one incoming call on its own thread. It reads the call details that the inbound
        /// stack stored under the unique call ID, takes a channel number and stack object, plays
        /// the prompt and DTMF to the caller's media address, optionally hangs up, waits for the
        /// disconnect, then records the result and frees the channel. The catch closes RTP, lowers
        /// the in-progress count and frees the channel only when a number was taken.
        /// </summary>
        public void VoIPInBoundChannelThread(object data, string sUniqueCallID)
        {
            int iChannel = 0;
            MDLSIPStack channelStack = new MDLSIPStack();
            try
            {
                MDLSIPStack inboundStack = (MDLSIPStack)data;
                channelStack.bTurnOffLogging = bTurnOffLogging;
                channelStack.pOriginalInstance = inboundStack;
                channelStack.bThisObjectInstanceIsInbound = true;
                channelStack.oMDLSIPStackObjectInstanceInbound = inboundStack;
                channelStack.sObjectInstanceInboundUniquSIPCllerID = sUniqueCallID;
                // Only the call ID and the GET code are passed; the returned index selects this
                // call's entry in arrstrIncomingCallInformation, which supplies every media and
                // address value read below.
                int iCallInfoIndex = inboundStack.SetGetDeleteUniqueSIPIncomingCallInformation(sUniqueCallID, inboundStack.GET_UNIQUE_SIP_CALLERID_INFO, null, null, null, null, null, null, null, null, null, null, null, null);
                string sMediaIPAddress = inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sSDPInfoFromInviteCIPAddressEquals;
                string sMediaPort = inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sSDPInfoFromInviteMAudioEquals;
                string sCallerIDNumber = inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sInboundCallFromCallerIDNumberOnly;
                string sFromInfo = inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sMyFromInfo;
                string sToInfo = inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sMyToInfo;
                // The negotiated audio port and the client SIP port are stored as text;
                // non-numeric text throws here, before a channel is taken, so the catch skips the
                // cleanup.
                int iInboundAudioPort = Convert.ToInt32(inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sNegotiatedInboundAudioPort);
                int iClientSIPPort = Convert.ToInt32(inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sClientsSIPPort);
                string sRegContact = inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sRegContact;
                iChannel = ChannelIndexManagement(0, ASSIGN_CHANNEL_INDEX);
                channelStack.iCurrentChannelNum = iChannel;
                // Storing the stack in arrCSIPChannel lets the channel list and the packet timer
                // read this call's RTP counters.
                arrCSIPChannel[iChannel] = channelStack;
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Incoming Call Received - [" + sFromInfo + "] Unique Call ID[" + sUniqueCallID + "]", bTurnOffLogging);
                // An inbound call counts as connected and answered at once, so the channel list
                // shows its status in bold.
                channelStack.iCallMessageResponse = channelStack.EV_CALL_CONNECTED;
                iSIPTestCallsStarted++;
                iSIPTestCallsStartedCPM++;
                iSIPTestTotalCalls++;
                iSIPTestTotalCallsCount++;
                iSIPTestTotalCallsCountCPM++;
                // Written directly here as well as by tmrCheckCalls each second.
                rtChannelCount.TextBoxText = iSIPTestTotalCalls.ToString();
                iSIPTestCallsAnswered++;
                iSIPTestCallsAnsweredCPM++;
                DateTime dtCallStartTimeInbound = DateTime.Now;
                UpdateCallRecords(" Call Connected Channel[" + iChannel + "] (Incoming) - From:[" + sFromInfo + "] To:[" + sToInfo + "]", 0, GetTimeStampText(), ST_INBOUND_CALL);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Incoming Call Connected - [" + sFromInfo + "] Unique Call ID[" + sUniqueCallID + "]", bTurnOffLogging);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Step 1 - Inbound Play Prompt", bTurnOffLogging);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Media IP Address: " + sMediaIPAddress, bTurnOffLogging);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Media Port: " + sMediaPort, bTurnOffLogging);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Inbound Audio Port: " + iInboundAudioPort, bTurnOffLogging);
                string sCallerNumber = sCallerIDNumber.Substring(sCallerIDNumber.IndexOf(":") + 1, sCallerIDNumber.IndexOf("@") - (sCallerIDNumber.IndexOf(":") + 1));
                // The recording name is "Temp_Rec[number][time]Port[channel].WAV" in the
                // recordings folder, set before any RTP resource is created.
                channelStack.sRecFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PrileDor\\Recordings\\Temp_Rec[" + GetRecordingNameText(sCallerNumber) + "][" + GetRecordingTimeText() + "]Port[" + iChannel.ToString() + "].WAV";
                channelStack.sPCM_ULAW_ALAW = sPCM;
                channelStack.sDestAudioPort = sMediaPort;
                channelStack.sOnClientOKAudioIPAddress = sMediaIPAddress;
                // Without a media address and port from the call's details there is nowhere to
                // send audio, so playback, hang-up and recording are skipped and the thread only
                // waits for the disconnect.
                if (string.Compare(sMediaIPAddress, "") != 0 && string.Compare(sMediaPort, "") != 0)
                {
                    channelStack.CreateRTPResource(iInboundAudioPort);
                    channelStack.StartRTPDTMFVRPort(iInboundAudioPort, SIP_LICENSE_KEY);
                    // sPlayDTMFAfterMesssage decides the order: "True" plays the prompt first and
                    // then sends each character of sSendDTMFText as a digit, and any other value
                    // sends the digits first. An empty DTMF text sends nothing.
                    if (string.Compare(sPlayDTMFAfterMesssage, "True") == 0)
                    {
                        channelStack.PlayG711MediaFile(GetPromptFileName(iChannel), iInboundAudioPort, sMediaIPAddress, Convert.ToInt32(sMediaPort), SIP_LICENSE_KEY);
                        foreach (char cDigit in sSendDTMFText)
                        {
                            channelStack.SendDTMFDigits(cDigit, channelStack.iTimerChannel, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort));
                        }
                    }
                    else
                    {
                        foreach (char cDigit in sSendDTMFText)
                        {
                            channelStack.SendDTMFDigits(cDigit, channelStack.iTimerChannel, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort));
                        }
                        channelStack.PlayG711MediaFile(GetPromptFileName(iChannel), iInboundAudioPort, sMediaIPAddress, Convert.ToInt32(sMediaPort), SIP_LICENSE_KEY);
                    }
                    // Two zero-filled 160-byte packets go out after the prompt, before the RTP
                    // port is stopped and closed.
                    byte[] silencePacket = new byte[160];
                    channelStack.SendRTPPacket(silencePacket, channelStack.iTimerChannel, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort));
                    channelStack.SendRTPPacket(silencePacket, channelStack.iTimerChannel, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort));
                    channelStack.StopRTPPort(iInboundAudioPort);
                    channelStack.CloseRTPPort();
                    if (string.Compare(sDisconnectAfterMessage, "True") == 0)
                    {
                        channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Step 1b - Inbound Play Prompt Complete", bTurnOffLogging);
                        // If no disconnect event for this call arrives within the 250 passed as
                        // the timeout, this side sends the BYE itself.
                        if (!channelStack.GetIncomingCallEventNotification(sUniqueCallID, 250, channelStack.EV_CALL_DISCONNECTED))
                        {
                            channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Step 1c - Inbound Play Prompt Complete CONTACT INFO[" + sRegContact + "]", bTurnOffLogging);
                            int iAtPosition = sRegContact.IndexOf("@");
                            inboundStack.SIPBye_Inbound(sUniqueCallID, sRegContact.Substring(iAtPosition + 1).Split(':', ';')[0]);
                        }
                    }
                    channelStack.CreateWAVEHeaderAndFinalRecording();
                }
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Step 2 - Inbound Play Prompt Complete", bTurnOffLogging);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Waiting for call to disconnect.", bTurnOffLogging);
                // Blocks until the stack reports the disconnect for this call ID or the 3600000
                // timeout passes; the result is not checked, so a timeout is recorded the same way
                // as a hang-up.
                inboundStack.WaitForIncomingCallDisconnectNotification(sUniqueCallID, 3600000);
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "Call disconnected.", bTurnOffLogging);
                channelStack.iCallMessageResponse = channelStack.EV_CALL_DISCONNECTED;
                Thread.Sleep(1000);
                iSIPTestCallCounter++;
                iSIPTestTotalCalls--;
                DateTime dtCallEndTimeInbound = DateTime.Now;
                // Call length is the elapsed seconds between the two timestamps, e.g. 12.5; the
                // termination text comes from the same call entry read at the start.
                UpdateCallRecords(" Call Disconnected Channel[" + iChannel + "] (Incoming) [" + sFromInfo + "] Call Length[" + dtCallEndTimeInbound.Subtract(dtCallStartTimeInbound).TotalSeconds + "] Result[" + inboundStack.arrstrIncomingCallInformation[iCallInfoIndex].sMyTerminationInfo + "]", 0, GetTimeStampText(), ST_INBOUND_CALL);
                // Every inbound call is tallied as "BYE", whatever its termination text says; the
                // detailed text goes only into the call record line.
                FillArrayCallTermInfo("BYE");
                UpdateCallTermGraph();
                UpdateFinalCallStatusTotals();
                channelStack.LogMessage(iChannel, __LINE__, inboundStack.LF_INFO, "-------------------------Incoming thread closed-----------------------.", bTurnOffLogging);
                // Freed last, after the result has been recorded, so the number cannot be reused
                // while this call still writes to arrCSIPChannel.
                ChannelIndexManagement(iChannel, DELETE_CHANNEL_INDEX);
            }
            catch (Exception ex)
            {
                if (iChannel != 0)
                {
                    channelStack.CloseRTPPort();
                    iSIPTestTotalCalls--;
                    ChannelIndexManagement(iChannel, DELETE_CHANNEL_INDEX);
                }
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Runs one outbound channel. It takes a channel number, builds the number to dial and a
        /// stack object, then loops: place a call, wait for ringing or an answer, play the prompt
        /// and DTMF, wait for the hang-up, record the result and pause, until bStopSIPTester is
        /// set. In registered-client mode the thread ends early once the client table is exhausted.
        /// The catch destroys the SIP channel and frees the number when they exist.
        /// </summary>
        public void VoIPOutBoundChannelThread(object sender)
        {
            int iChannel = 0;
            MDLSIPStack channelStack = null;
            try
            {
                MDLSIPStack outboundStack = (MDLSIPStack)sender;
                iChannel = ChannelIndexManagement(0, ASSIGN_CHANNEL_INDEX);
                long lCallerID = Convert.ToInt64(sOriginatingCallerID);
                // Each channel gets its own local RTP port, e.g. channel 2 uses 50002.
                int iAudioPort = 50000 + iChannel;
                DateTime dtCallStart = DateTime.Now;
                DateTime dtCallEnd = DateTime.Now;
                string sPhoneNumber = "";
                // 5060 is the standard SIP port; registered-client mode replaces it with the
                // client's via port.
                int iSIPPort = 5060;
                bool bFoundClient = false;
                bool bWrappedClientList = false;
                // Local copy, so registered-client mode can change the target per call without
                // touching the shared setting.
                string sIPAddressDomain = this.sIPAddressDomain;
                if (string.Compare(sIncrement, "True") == 0)
                {
                    // With increment on, each channel dials its own number: start "5551000" and
                    // channel 3 give "5551002". The number stays fixed for the life of the thread
                    // unless registered-client mode replaces it.
                    sPhoneNumber = (Convert.ToInt64(sStartPhoneNumber) + iChannel - 1L).ToString();
                }
                else
                {
                    sPhoneNumber = sStartPhoneNumber;
                }
                channelStack = new MDLSIPStack();
                channelStack.bTurnOffLogging = bTurnOffLogging;
                // Registered in arrCSIPChannel so the channel list and packet totals read this
                // call's RTP counters.
                arrCSIPChannel[iChannel] = channelStack;
                channelStack.pOriginalInstance = outboundStack.pOriginalInstance;
                channelStack.sContactIPAddress = sExternalIPAddress;
                channelStack.CreateSIPChannel(iChannel, SIP_LICENSE_KEY, false);
                channelStack.sPCM_ULAW_ALAW = sPCM;
                do
                {
                    dtCallStart = DateTime.Now;
                    // A new recording name is built for each call so successive calls on the
                    // channel write separate files; the time part changes once per second.
                    channelStack.sRecFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PrileDor\\Recordings\\Temp_Rec[" + GetRecordingNameText(sPhoneNumber) + "][" + GetRecordingTimeText() + "]Port[" + iChannel.ToString() + "].WAV";
                    UpdateCallRecords("Start Call [" + sPhoneNumber + "]", iChannel, GetTimeStampText(), ST_OUTBOUND_CALL);
                    // The channel row shows "Dialing" until the refresh timer replaces it with the
                    // stack's status.
                    UpdateChannelSingleInformation(iChannel, "Dialing");
                    if (string.Compare(sPlaceCallsWithRegisteredClients, "True") == 0)
                    {
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Place call with registered client index[" + iGlobalCheckREGSIPClientCount.ToString() + "].", bTurnOffLogging);
                        bFoundClient = false;
                        while (true)
                        {
                            for (int iClient = iGlobalCheckREGSIPClientCount; iClient < 300; iClient++)
                            {
                                if (arrRegisterSIPClients[iClient, 0] != null && string.Compare(arrRegisterSIPClients[iClient, 0], "") != 0)
                                {
                                    channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Found registered client [" + arrRegisterSIPClients[iClient, 0] + "] - Calling", bTurnOffLogging);
                                    sPhoneNumber = arrRegisterSIPClients[iClient, 0].Substring(0, arrRegisterSIPClients[iClient, 0].IndexOf("@"));
                                    sIPAddressDomain = arrRegisterSIPClients[iClient, 0].Replace(sPhoneNumber + "@", "");
                                    iSIPPort = Convert.ToInt32(arrRegisterSIPClients[iClient, 1]);
                                    channelStack.SIPInvite(sPhoneNumber, sIPAddressDomain, lCallerID.ToString(), sPassword, lCallerID.ToString(), false, iAudioPort, iSIPPort, true);
                                    iGlobalCheckREGSIPClientCount = iClient + 1;
                                    bFoundClient = true;
                                    bWrappedClientList = false;
                                    break;
                                }
                                // On a miss, the cursor ends at 299, the last row scanned.
                                iGlobalCheckREGSIPClientCount = iClient;
                            }
                            if (bFoundClient)
                            {
                                break;
                            }
                            // A second miss after wrapping means no client is registered: the
                            // thread frees its channel, destroys the SIP channel and exits without
                            // counting a call.
                            if (bWrappedClientList)
                            {
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "No more SIP clients - last index[" + iGlobalCheckREGSIPClientCount.ToString() + "].", bTurnOffLogging);
                                ChannelIndexManagement(iChannel, DELETE_CHANNEL_INDEX);
                                channelStack.DestroySIPChannel();
                                if (string.Compare(rtChannelCount.TextBoxText, "0") == 0)
                                {
                                    rbStatus.TextBoxText = "Stopped";
                                }
                                return;
                            }
                            // After a miss from this thread the cursor is 299 or 300, so the
                            // search normally restarts once from row 0.
                            if (iGlobalCheckREGSIPClientCount < 299)
                            {
                                break;
                            }
                            iGlobalCheckREGSIPClientCount = 0;
                            bWrappedClientList = true;
                        }
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Exit with index[" + iGlobalCheckREGSIPClientCount.ToString() + "].", bTurnOffLogging);
                    }
                    else
                    {
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Place call with destination.", bTurnOffLogging);
                        // Destination mode falls back to the phone system address when no IP
                        // address domain is set.
                        if (string.Compare(sIPAddressDomain, "") == 0)
                        {
                            sIPAddressDomain = sPhoneSystemIPDomain;
                        }
                        channelStack.SIPInvite(sPhoneNumber, sIPAddressDomain, lCallerID.ToString(), sPassword, lCallerID.ToString(), false, iAudioPort, iSIPPort, true);
                    }
                    // Counted once the INVITE call has returned, before the outcome is known.
                    iSIPTestCallsStarted++;
                    iSIPTestCallsStartedCPM++;
                    iSIPTestTotalCalls++;
                    iSIPTestTotalCallsCount++;
                    iSIPTestTotalCallsCountCPM++;
                    // Waits, with 30000 as the timeout, for ringing, disconnect, answer or
                    // not-found; the branches below handle each result, EV_NONE and anything else.
                    int iEvent = channelStack.WaitForEventFourNotifications(30000, channelStack.EV_CALL_RINGING, channelStack.EV_CALL_DISCONNECTED, channelStack.EV_CALL_CONNECTED, channelStack.EV_NOT_FOUND);
                    // The __LINE__ assignments tag the following LogMessage calls with a step
                    // number.
                    __LINE__ = 1;
                    if (iEvent == channelStack.EV_CALL_RINGING)
                    {
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 2", bTurnOffLogging);
                        __LINE__ = 2;
                        // After ringing, a second wait with 35000 decides between answer and
                        // disconnect; any other result is counted as not answered.
                        iEvent = channelStack.WaitForEventNotifications(35000, channelStack.EV_CALL_CONNECTED, channelStack.EV_CALL_DISCONNECTED);
                        if (iEvent == channelStack.EV_CALL_CONNECTED)
                        {
                            __LINE__ = 3;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 3", bTurnOffLogging);
                            UpdateCallRecords("Call Connected [" + sPhoneNumber + "]", iChannel, GetTimeStampText(), ST_OUTBOUND_CALL);
                            // Only this ringing-then-answered path counts a call as answered; an
                            // answer without ringing, further down, is counted in neither answered
                            // counter.
                            rtChannelCount.TextBoxText = iSIPTestTotalCalls.ToString();
                            iSIPTestCallsAnswered++;
                            iSIPTestCallsAnsweredCPM++;
                            try
                            {
                                __LINE__ = 4;
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 4 - Play Prompt", bTurnOffLogging);
                                // Media goes from local iAudioPort to the far-end address and port
                                // held in channelStack, which are read after the answer.
                                channelStack.CreateRTPResource(iAudioPort);
                                channelStack.StartRTPDTMFVRPort(iAudioPort, SIP_LICENSE_KEY);
                                if (string.Compare(sPlayDTMFAfterMesssage, "True") == 0)
                                {
                                    channelStack.PlayG711MediaFile(GetPromptFileName(iChannel), iAudioPort, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort), SIP_LICENSE_KEY);
                                    foreach (char cDigit in sSendDTMFText)
                                    {
                                        channelStack.SendDTMFDigits(cDigit, channelStack.iTimerChannel, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort));
                                    }
                                }
                                else
                                {
                                    foreach (char cDigit in sSendDTMFText)
                                    {
                                        channelStack.SendDTMFDigits(cDigit, channelStack.iTimerChannel, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort));
                                    }
                                    channelStack.PlayG711MediaFile(GetPromptFileName(iChannel), iAudioPort, channelStack.sOnClientOKAudioIPAddress, Convert.ToInt32(channelStack.sDestAudioPort), SIP_LICENSE_KEY);
                                }
                                channelStack.StopRTPPort(iAudioPort);
                                // The BYE is sent only when the setting is "True" and the stack
                                // still reports connected, so a far end that hung up during the
                                // prompt is not sent one.
                                if (string.Compare(sDisconnectAfterMessage, "True") == 0)
                                {
                                    if (channelStack.iCallMessageResponse == channelStack.EV_CALL_CONNECTED)
                                    {
                                        channelStack.SIPBye(sIPAddressDomain, lCallerID.ToString(), "", true, iSIPPort);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // RTP or prompt failures are logged, and the call still goes on to
                                // wait for the disconnect.
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_ERROR, "------Problem with RTP:" + ex.ToString(), bTurnOffLogging);
                            }
                            __LINE__ = 5;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 5", bTurnOffLogging);
                            // Given 3600000 and the tag "00001"; only a disconnect result closes
                            // the RTP port, and any other result is logged as a failed end.
                            if (channelStack.WaitForEventNotification(3600000, channelStack.EV_CALL_DISCONNECTED, "00001") == channelStack.EV_CALL_DISCONNECTED)
                            {
                                __LINE__ = 6;
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 6", bTurnOffLogging);
                                channelStack.CloseRTPPort();
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "****Call Ended****\r\n\r\n", bTurnOffLogging);
                            }
                            else
                            {
                                __LINE__ = 7;
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 7", bTurnOffLogging);
                                channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_ERROR, "Call Ended Failed !!!!\r\n\r\n", bTurnOffLogging);
                            }
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 8a", bTurnOffLogging);
                        }
                        else if (iEvent == channelStack.EV_CALL_DISCONNECTED)
                        {
                            __LINE__ = 8;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 9", bTurnOffLogging);
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_ERROR, "****Call Disconected****\r\n\r\n", bTurnOffLogging);
                            iSIPTestCallsNotAnswered++;
                        }
                        else
                        {
                            __LINE__ = 9;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 10", bTurnOffLogging);
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_ERROR, "****Call Did Not Answer****\r\n\r\n", bTurnOffLogging);
                            iSIPTestCallsNotAnswered++;
                            // After the second wait gave neither answer nor disconnect, one more
                            // wait of 5000 for not-answered is made, and its result is ignored.
                            channelStack.WaitForEventNotification(5000, channelStack.EV_CALL_NOT_ANSWERED, "00003");
                        }
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 11", bTurnOffLogging);
                    }
                    else if (iEvent == channelStack.EV_CALL_CONNECTED)
                    {
                        // Answered without a ringing event: no prompt is played, and the thread
                        // only logs and waits for the disconnect.
                        __LINE__ = 10;
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "-----------------------------", bTurnOffLogging);
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "**** Second Call CONNECTED ****", bTurnOffLogging);
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "-----------------------------\r\n\r\n", bTurnOffLogging);
                        try
                        {
                            __LINE__ = 11;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 4", bTurnOffLogging);
                        }
                        catch (Exception ex)
                        {
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_ERROR, "------Problem finding Audio IP Address:" + ex.ToString(), bTurnOffLogging);
                        }
                        __LINE__ = 12;
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 5", bTurnOffLogging);
                        if (channelStack.WaitForEventNotification(3600000, channelStack.EV_CALL_DISCONNECTED, "00004") == channelStack.EV_CALL_DISCONNECTED)
                        {
                            __LINE__ = 13;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 6", bTurnOffLogging);
                            channelStack.CloseRTPPort();
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "****Call Ended****\r\n\r\n", bTurnOffLogging);
                        }
                        else
                        {
                            __LINE__ = 14;
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 7", bTurnOffLogging);
                            channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_ERROR, "Call Ended Failed !!!!\r\n\r\n", bTurnOffLogging);
                        }
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 8b", bTurnOffLogging);
                    }
                    else if (iEvent == channelStack.EV_NONE)
                    {
                        // EV_NONE is counted as not answered and logged as no response.
                        __LINE__ = 15;
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 12", bTurnOffLogging);
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "**** NO RESPONSE !! ****\r\n\r\n", bTurnOffLogging);
                        iSIPTestCallsNotAnswered++;
                    }
                    else if (iEvent == channelStack.EV_NOT_FOUND)
                    {
                        __LINE__ = 15;
                        // Not-found gets an extra call record line before the common completion
                        // line.
                        UpdateCallRecords("Call Disconnected [" + sPhoneNumber + "]", iChannel, GetTimeStampText(), ST_OUTBOUND_CALL);
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "EV_NOT_FOUND", bTurnOffLogging);
                        iSIPTestCallsNotAnswered++;
                    }
                    else if (iEvent == channelStack.EV_CALL_DISCONNECTED)
                    {
                        __LINE__ = 16;
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Step 13", bTurnOffLogging);
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "****Call Disconected****\r\n\r\n", bTurnOffLogging);
                        iSIPTestCallsNotAnswered++;
                    }
                    else
                    {
                        __LINE__ = 17;
                        channelStack.LogMessage(iChannel, __LINE__, channelStack.LF_INFO, "Unexpected termination of call.", bTurnOffLogging);
                        iSIPTestCallsNotAnswered++;
                    }
                    __LINE__ = 18;
                    // Common completion for every outcome: the completed count goes up and the
                    // in-progress count down, then come a record line with the call length in
                    // seconds and sExtendedTermInfo, the Idle row status, the tally update and the
                    // finalised recording. A call started at 10.0 s and ended at 42.5 s shows a
                    // length of 32.5.
                    iSIPTestCallCounter++;
                    iSIPTestTotalCalls--;
                    dtCallEnd = DateTime.Now;
                    string sCallComplete = "Call Complete [" + sPhoneNumber + "] Call Length[" + dtCallEnd.Subtract(dtCallStart).TotalSeconds + "] Result[" + channelStack.sExtendedTermInfo + "]";
                    UpdateCallRecords(sCallComplete, iChannel, GetTimeStampText(), ST_OUTBOUND_CALL);
                    UpdateChannelSingleInformation(iChannel, "Idle");
                    FillArrayCallTermInfo(channelStack.sExtendedTermInfo);
                    UpdateCallTermGraph();
                    UpdateFinalCallStatusTotals();
                    channelStack.CreateWAVEHeaderAndFinalRecording();
                    // Inter-call delay per channel, 1000 by default; the stop flag is read only
                    // after it.
                    Thread.Sleep(Convert.ToInt32(sInterCallDelay));
                } while (!bStopSIPTester);
                // Normal exit after stop: free the number, destroy the SIP channel, and show
                // Stopped when no call is in progress.
                ChannelIndexManagement(iChannel, DELETE_CHANNEL_INDEX);
                channelStack.DestroySIPChannel();
                if (string.Compare(rtChannelCount.TextBoxText, "0") == 0)
                {
                    rbStatus.TextBoxText = "Stopped";
                }
            }
            catch (Exception ex)
            {
                // The SIP channel exists only once channelStack is set, and the number only when
                // iChannel is non-zero, so each cleanup runs only for what was actually created.
                if (channelStack != null)
                {
                    channelStack.DestroySIPChannel();
                }
                if (iChannel != 0)
                {
                    ChannelIndexManagement(iChannel, DELETE_CHANNEL_INDEX);
                }
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Every 1000 ms copies the completed and in-progress counts into the ribbon; other code
        /// compares the Connected Calls text with "0", so this tick keeps that test current.
        /// </summary>
        private void tmrCheckCalls_Tick(object sender, EventArgs e)
        {
            try
            {
                rbCallCounter.TextBoxText = iSIPTestCallCounter.ToString();
                rtChannelCount.TextBoxText = iSIPTestTotalCalls.ToString();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Every 1000 ms, once Form1_Shown has enabled it, feeds the per-second counts into the
        /// results graph. Values are read first and subtracted at the end rather than zeroed: with
        /// a snapshot of 4, a worker adding 1 makes 5, and subtracting 4 leaves 1 for the next
        /// tick.
        /// </summary>
        private void tmrGraphCalls_Tick(object sender, EventArgs e)
        {
            try
            {
                int iTotalCalls = iSIPTestTotalCallsCount;
                int iCallsAnswered = iSIPTestCallsAnswered;
                int iCallsNotAnswered = iSIPTestCallsNotAnswered;
                pChildResults.arrTotalCalls = pChildResults.FillArray(pChildResults.arrTotalCalls, iTotalCalls);
                pChildResults.lblTCP.Text = iTotalCalls.ToString();
                pChildResults.arrTotalCallsNotAnswered = pChildResults.FillArray(pChildResults.arrTotalCallsNotAnswered, iSIPTestCallsNotAnswered);
                pChildResults.lblCNA.Text = iSIPTestCallsNotAnswered.ToString();
                pChildResults.arrTotalCallsAnswered = pChildResults.FillArray(pChildResults.arrTotalCallsAnswered, iCallsAnswered);
                pChildResults.lblCA.Text = iCallsAnswered.ToString();
                pChildResults.GraphCallRecordsStatusInfo();
                iSIPTestTotalCallsCount -= iTotalCalls;
                iSIPTestCallsAnswered -= iCallsAnswered;
                iSIPTestCallsNotAnswered -= iCallsNotAnswered;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Every 60000 ms feeds the per-minute counts into the CPM graph and the Calls Per Minute
        /// box. Not answered is derived as started minus answered, so 12 started and 9 answered
        /// give 3; started and answered use the same snapshot-and-subtract scheme.
        /// </summary>
        private void tmrGraphCallsCPM_Tick(object sender, EventArgs e)
        {
            try
            {
                int iTotalCalls = iSIPTestTotalCallsCountCPM;
                int iCallsAnswered = iSIPTestCallsAnsweredCPM;
                pChildResults.arrTotalCallsCPM = pChildResults.FillArrayCPM(pChildResults.arrTotalCallsCPM, iTotalCalls);
                pChildResults.lblTCPCPM.Text = iTotalCalls.ToString();
                iSIPTestCallsNotAnsweredCPM = iTotalCalls - iCallsAnswered;
                pChildResults.arrTotalCallsNotAnsweredCPM = pChildResults.FillArrayCPM(pChildResults.arrTotalCallsNotAnsweredCPM, iSIPTestCallsNotAnsweredCPM);
                pChildResults.lblCNACPM.Text = iSIPTestCallsNotAnsweredCPM.ToString();
                pChildResults.arrTotalCallsAnsweredCPM = pChildResults.FillArrayCPM(pChildResults.arrTotalCallsAnsweredCPM, iCallsAnswered);
                pChildResults.lblCACPM.Text = iCallsAnswered.ToString();
                rbCPM.TextBoxText = iTotalCalls.ToString();
                pChildResults.GraphCallsPerMinute();
                iSIPTestTotalCallsCountCPM -= iTotalCalls;
                iSIPTestCallsAnsweredCPM -= iCallsAnswered;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Raises the closing flag first so the UI helpers stop queuing work onto controls about to
        /// be destroyed, then raises the stop flag, pumps messages, and stops the media timer
        /// started in Form1_Load. Worker threads are not waited for.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                bClosingSIPTesterApp = true;
                Application.DoEvents();
                bStopSIPTester = true;
                rbStopDialing.Enabled = false;
                rbStartCalls.Enabled = true;
                Application.DoEvents();
                oGlobalOutboundMDLSIPStackObject.StopPrimaryMediaTimer();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Every 2500 ms sums the packet counters over the first iLicensedChannels slots that are
        /// in use and have a stack object, stores the totals for the chart and the list, and adds
        /// the MOS and percentage good once at least one good packet exists. Nothing happens while
        /// Connected Calls reads "0".
        /// </summary>
        private void tmrCheckRTPIntervals_Tick(object sender, EventArgs e)
        {
            try
            {
                int iGoodPackets = 0;
                int iDelayedPackets = 0;
                int iBadSequencePackets = 0;
                if (string.Compare(rtChannelCount.TextBoxText, "0") == 0)
                {
                    return;
                }
                // Slot i belongs to channel i + 1, so with iLicensedChannels at 2 only channels 1
                // and 2 are summed.
                for (int iIndex = 0; iIndex < iLicensedChannels; iIndex++)
                {
                    if (arrChannelIndexs[iIndex] != 0 && arrCSIPChannel[iIndex + 1] != null)
                    {
                        iGoodPackets += arrCSIPChannel[iIndex + 1].iRTPReceiveOntimePackets;
                        iDelayedPackets += arrCSIPChannel[iIndex + 1].iRTPReceiveDelayedPackets;
                        iBadSequencePackets += arrCSIPChannel[iIndex + 1].iRTPPacketBadSequenceNumber;
                    }
                }
                arrRTPVoicePktIntervalChannelName[0] = "Good RTP/Voice Packets";
                arrRTPVoicePktIntervalChannelValue[0] = iGoodPackets;
                arrRTPVoicePktIntervalChannelName[1] = "Delayed RTP/Voice Packets";
                arrRTPVoicePktIntervalChannelValue[1] = iDelayedPackets;
                arrRTPVoicePktIntervalChannelName[2] = "Lost/Bad Sequence RTP/Voice Packets";
                arrRTPVoicePktIntervalChannelValue[2] = iBadSequencePackets;
                arrRTPVoicePktIntervalChannelNameLst[0] = "Good RTP/Voice Packets";
                arrRTPVoicePktIntervalChannelValueLst[0] = iGoodPackets;
                arrRTPVoicePktIntervalChannelNameLst[1] = "Delayed RTP/Voice Packets";
                arrRTPVoicePktIntervalChannelValueLst[1] = iDelayedPackets;
                arrRTPVoicePktIntervalChannelNameLst[2] = "Lost/Bad Sequence RTP/Voice Packets";
                arrRTPVoicePktIntervalChannelValueLst[2] = iBadSequencePackets;
                if (iGoodPackets >= 1)
                {
                    double dGoodPackets = iGoodPackets;
                    double dDelayedPackets = iDelayedPackets;
                    double dBadSequencePackets = iBadSequencePackets;
                    arrRTPVoicePktIntervalChannelNameLst[3] = "MOS (Mean Opinion Score/G.711 Max 4.1)";
                    // MOS = 4.1 × (100 − bad%) / 100, where bad% = (delayed + bad sequence) / good
                    // × 100: 100 good, 6 delayed and 4 bad give 10 %, so a MOS of 3.69 and a
                    // percentage of 90. Without good packets, indexes 3 and 4 keep their earlier
                    // values.
                    arrRTPVoicePktIntervalChannelValueLst[3] = Math.Round(4.1 * ((100d - (dDelayedPackets + dBadSequencePackets) / dGoodPackets * 100d) / 100d), 2);
                    arrRTPVoicePktIntervalChannelNameLst[4] = "Percentage Good RTP Packets";
                    arrRTPVoicePktIntervalChannelValueLst[4] = Math.Round(100d - (dDelayedPackets + dBadSequencePackets) / dGoodPackets * 100d, 0);
                }
                UpdateRTPVoiceIntervalGraph();
                UpdateRTPVoicePacketDetails();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Ribbon button counterparts of the tab handlers: each closes the current child, then
        /// shows the chosen one.
        /// </summary>
        private void bResults_Click(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildResults.MdiParent = this;
                pChildResults.Show();
                pChildResults.WindowState = FormWindowState.Normal;
            }
            catch (Exception)
            {
            }
        }

        private void bCallRecords_Click(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildCallRecords.MdiParent = this;
                pChildCallRecords.Show();
                pChildCallRecords.WindowState = FormWindowState.Normal;
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        private void bSettings_Click(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildSettings.MdiParent = this;
                pChildSettings.Show();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Every 1000 ms derives the running state: stopped only when Start is enabled and no call
        /// is in progress. It swaps "Running" and "Stopped" in the title and enables the settings
        /// Update button only when stopped, so the button stays disabled while calls run.
        /// </summary>
        private void tmrSettingsUpdateButton_Tick(object sender, EventArgs e)
        {
            try
            {
                if (rbStartCalls.Enabled && string.Compare(rtChannelCount.TextBoxText, "0") == 0)
                {
                    rbStatus.TextBoxText = "Stopped";
                    this.Text = this.Text.Replace("Running", "Stopped");
                    if (pChildSettings.Visible)
                    {
                        pChildSettings.bUpdateSettings.Enabled = true;
                        pChildSettings.lblButtonMessage.Visible = false;
                    }
                }
                else
                {
                    rbStatus.TextBoxText = "Running";
                    this.Text = this.Text.Replace("Stopped", "Running");
                    if (pChildSettings.Visible)
                    {
                        pChildSettings.bUpdateSettings.Enabled = false;
                        pChildSettings.lblButtonMessage.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// tmrCPUcheck is never enabled; the CPU display comes from StartCPUMonitor instead.
        /// </summary>
        private void tmrCPUcheck_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the inbound recordings child; the tab and orb menu handlers below do the same.
        /// </summary>
        private void rbInboundCallRecordings_Click(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildCallRecordings.MdiParent = this;
                pChildCallRecordings.Show();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        private void rtInboundCallRecordings_ActiveChanged(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildCallRecordings.MdiParent = this;
                pChildCallRecordings.Show();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        private void rmChildInboundRecordings_Click(object sender, EventArgs e)
        {
            CloseAllOpenForms();
            try
            {
                pChildCallRecordings.MdiParent = this;
                pChildCallRecordings.Show();
            }
            catch (Exception ex)
            {
                ShowSupportError(ex);
            }
        }

        /// <summary>
        /// Every 300000 ms repeats the registration on a new thread, so the UI thread is not held
        /// while it runs.
        /// </summary>
        private void tmrRegister_Tick(object sender, EventArgs e)
        {
            try
            {
                Thread registerThread = new Thread(new ThreadStart(RegesterWithSIPClientThread));
                registerThread.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every 1500 ms refreshes the channel rows, ignoring errors.
        /// </summary>
        private void tmrShowCallDetails_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateChannelInformation();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every 60000 ms starts a new route trace.
        /// </summary>
        private void tmrNetworkPoints_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateNetworkPointsInformation();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes this window first, which runs Form1_FormClosing, then starts
        /// ApplicationUpdate.exe from the process's current working directory; a missing file or a
        /// start error is ignored.
        /// </summary>
        private void robUpgrade_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
                string sCurrentDirectory = Directory.GetCurrentDirectory();
                Process.Start(sCurrentDirectory + "\\ApplicationUpdate.exe");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends a request or issue by email after the user agrees to the terms. A dialog collects
        /// a reply address and a description, both required; the message goes out through the
        /// configured SMTP host, with every .log file under the SIPLogs folder and its subfolders
        /// attached. Sending holds the UI thread while the wait form is open.
        /// </summary>
        private void rboSubmitRequest_Click(object sender, EventArgs e)
        {
            try
            {
                if (DialogResult.Yes == MessageBox.Show(this, "Please AGREE TO TERMS (By clicking on ‘Yes’) of using the Request/Issue submission feature, before using it. TERMS: There is NO direct support for our Free Beta Trial solutions/software. You are welcome to submit your Request/Issue and if we are able to address your Request/Issue, we will do so by email. But there is NO GUARENTEE that we will be able to address your Request/Issue. If this software is not able to function as desired, then the only option you have is to stop using this software and uninstall it from your computer.", APP_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1))
                {
                    RequestIssueInfoForm requestForm = new RequestIssueInfoForm();
                    requestForm.sEmailAddress = "";
                    requestForm.sDescription = "";
                    requestForm.ShowDialog();
                    if (string.Compare(requestForm.sEmailAddress, "") == 0 || string.Compare(requestForm.sDescription, "") == 0)
                    {
                        return;
                    }
                    frmSubmittingRequestPleaseWait pleaseWaitForm = new frmSubmittingRequestPleaseWait();
                    pleaseWaitForm.Show();
                    SmtpClient smtpClient = new SmtpClient();
                    // The SMTP password is read from the SMTPPassword application setting.
                    NetworkCredential credential = new NetworkCredential("QVT.support@voip-tester.example", ConfigurationManager.AppSettings["SMTPPassword"]);
                    MailMessage message = new MailMessage();
                    try
                    {
                        // An invalid reply address makes MailAddress throw, and a missing SIPLogs
                        // folder makes GetFiles throw; both close the wait form and show the
                        // error.
                        MailAddress fromAddress = new MailAddress(requestForm.sEmailAddress);
                        smtpClient.Host = "www.voip-tester.example";
                        smtpClient.UseDefaultCredentials = false;
                        smtpClient.Credentials = credential;
                        message.From = fromAddress;
                        message.Subject = "QVT Request or Issue";
                        message.Body = requestForm.sDescription;
                        message.To.Add("QVT.support@voip-tester.example");
                        string sLogFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PrileDor\\SIPLogs";
                        string[] arrLogFiles = Directory.GetFiles(sLogFolder, "*.log", SearchOption.AllDirectories);
                        foreach (string sLogFile in arrLogFiles)
                        {
                            message.Attachments.Add(new Attachment(sLogFile));
                        }
                        smtpClient.Send(message);
                        pleaseWaitForm.Close();
                    }
                    catch (Exception ex)
                    {
                        pleaseWaitForm.Close();
                        MessageBox.Show(this, "Could not send request/issue[" + ex.ToString() + "].", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        // Disposing the attachments releases the log file handles each Attachment
                        // opened.
                        message.Attachments.Dispose();
                        message.Dispose();
                        smtpClient.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Polls the results child's help flag every 1000 ms. The flag is cleared before the modal
        /// dialog opens because ticks keep arriving during ShowDialog, and a flag still set would
        /// open a second dialog.
        /// </summary>
        private void tmrCheckHelpButton_Tick(object sender, EventArgs e)
        {
            try
            {
                if (pChildResults.bHelpButtonPressed)
                {
                    pChildResults.bHelpButtonPressed = false;
                    frmHelpForm helpForm = new frmHelpForm();
                    helpForm.objMainForm = this;
                    helpForm.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disposes the designer container, which holds every timer created with it, before the
        /// base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: builds the ribbon tabs, panels, orb menu and quick access toolbar, the
        /// CPU and IP boxes, and the timers with their intervals. tmrGraphCalls and tmrCPUcheck
        /// start disabled while the other timers start enabled, and the window is made an MDI
        /// container so the child forms open inside it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            bStartTestCalls = new Button();
            ribbonTab1 = new RibbonTab();
            ribbonPanel1 = new RibbonPanel();
            ribbonButton1 = new RibbonButton();
            ribbonTab2 = new RibbonTab();
            ribbonPanel3 = new RibbonPanel();
            ribbonButton2 = new RibbonButton();
            rtResults = new RibbonTab();
            ribbonPanel4 = new RibbonPanel();
            bResults = new RibbonButton();
            ribbonPanel9 = new RibbonPanel();
            rbCPM = new RibbonTextBox();
            ribbonPanel7 = new RibbonPanel();
            rtChannelCount = new RibbonTextBox();
            ribbonPanel8 = new RibbonPanel();
            rbCallCounter = new RibbonTextBox();
            ribbonPanel10 = new RibbonPanel();
            rbStatus = new RibbonTextBox();
            ribbonPanel11 = new RibbonPanel();
            rcbRegisteredSIPClients = new RibbonComboBox();
            rtSettings = new RibbonTab();
            ribbonPanel5 = new RibbonPanel();
            bSettings = new RibbonButton();
            rtCallRecords = new RibbonTab();
            ribbonPanel6 = new RibbonPanel();
            bCallRecords = new RibbonButton();
            tmrCheckCalls = new System.Windows.Forms.Timer(components);
            tmrGraphCalls = new System.Windows.Forms.Timer(components);
            tmrGraphCallsCPM = new System.Windows.Forms.Timer(components);
            tmrCheckRTPIntervals = new System.Windows.Forms.Timer(components);
            tmrSettingsUpdateButton = new System.Windows.Forms.Timer(components);
            listBox1 = new ListBox();
            txtCPUcheck = new TextBox();
            tmrCPUcheck = new System.Windows.Forms.Timer(components);
            ribbon1 = new Ribbon();
            rmResults = new RibbonOrbMenuItem();
            rmCallRecords = new RibbonOrbMenuItem();
            rmChildInboundRecordings = new RibbonOrbMenuItem();
            rmSettings = new RibbonOrbMenuItem();
            ribbonSeparator1 = new RibbonSeparator();
            robUpgrade = new RibbonOrbMenuItem();
            rboSubmitRequest = new RibbonOrbMenuItem();
            rbStartCalls = new RibbonButton();
            rbStopDialing = new RibbonButton();
            ribbonButton6 = new RibbonButton();
            ribbonButton7 = new RibbonButton();
            ribbonButton8 = new RibbonButton();
            rtInboundCallRecordings = new RibbonTab();
            bCallRecordings = new RibbonPanel();
            rbInboundCallRecordings = new RibbonButton();
            ribbonButton3 = new RibbonButton();
            ribbonButton4 = new RibbonButton();
            ribbonButton5 = new RibbonButton();
            progressBar1 = new ProgressBar();
            textBox1 = new TextBox();
            tmrRegister = new System.Windows.Forms.Timer(components);
            tmrShowCallDetails = new System.Windows.Forms.Timer(components);
            tmrNetworkPoints = new System.Windows.Forms.Timer(components);
            textBox2 = new TextBox();
            cmbMyIPAddress = new ComboBox();
            tmrCheckHelpButton = new System.Windows.Forms.Timer(components);
            this.SuspendLayout();
            // 
            // bStartTestCalls
            // 
            bStartTestCalls.Location = new Point(5, 177);
            bStartTestCalls.Name = "bStartTestCalls";
            bStartTestCalls.Size = new Size(50, 23);
            bStartTestCalls.TabIndex = 0;
            bStartTestCalls.Text = "Start Test Calls";
            bStartTestCalls.UseVisualStyleBackColor = true;
            bStartTestCalls.Visible = false;
            bStartTestCalls.Click += new EventHandler(bStartTestCalls_Click);
            // 
            // ribbonTab1
            // 
            ribbonTab1.Panels.Add(ribbonPanel1);
            ribbonTab1.Text = "ribbonTab1";
            // 
            // ribbonPanel1
            // 
            ribbonPanel1.ButtonMoreEnabled = false;
            ribbonPanel1.ButtonMoreVisible = false;
            ribbonPanel1.Image = AllaZa.Properties.Resources.ATL_MTS;
            ribbonPanel1.Items.Add(ribbonButton1);
            ribbonPanel1.Text = "";
            // 
            // ribbonButton1
            // 
            ribbonButton1.Image = (Image)resources.GetObject("ribbonButton1.Image");
            ribbonButton1.MinimumSize = new Size(150, 0);
            ribbonButton1.SmallImage = (Image)resources.GetObject("ribbonButton1.SmallImage");
            ribbonButton1.Text = "BUTTON ONE";
            // 
            // ribbonTab2
            // 
            ribbonTab2.Panels.Add(ribbonPanel3);
            ribbonTab2.Text = "ribbonTab2";
            // 
            // ribbonPanel3
            // 
            ribbonPanel3.ButtonMoreEnabled = false;
            ribbonPanel3.ButtonMoreVisible = false;
            ribbonPanel3.Items.Add(ribbonButton2);
            ribbonPanel3.Text = "";
            // 
            // ribbonButton2
            // 
            ribbonButton2.Image = (Image)resources.GetObject("ribbonButton2.Image");
            ribbonButton2.SmallImage = (Image)resources.GetObject("ribbonButton2.SmallImage");
            ribbonButton2.Text = "ribbonButton2";
            // 
            // rtResults
            // 
            rtResults.Panels.Add(ribbonPanel4);
            rtResults.Panels.Add(ribbonPanel9);
            rtResults.Panels.Add(ribbonPanel7);
            rtResults.Panels.Add(ribbonPanel8);
            rtResults.Panels.Add(ribbonPanel10);
            rtResults.Panels.Add(ribbonPanel11);
            rtResults.Text = "Call Results";
            rtResults.ActiveChanged += new EventHandler(rtResults_ActiveChanged);
            // 
            // ribbonPanel4
            // 
            ribbonPanel4.ButtonMoreEnabled = false;
            ribbonPanel4.ButtonMoreVisible = false;
            ribbonPanel4.Items.Add(bResults);
            ribbonPanel4.Text = "Results";
            // 
            // bResults
            // 
            bResults.Image = (Image)resources.GetObject("bResults.Image");
            bResults.MinimumSize = new Size(100, 50);
            bResults.SmallImage = (Image)resources.GetObject("bResults.SmallImage");
            bResults.Text = "";
            bResults.Click += new EventHandler(bResults_Click);
            // 
            // ribbonPanel9
            // 
            ribbonPanel9.ButtonMoreEnabled = false;
            ribbonPanel9.ButtonMoreVisible = false;
            ribbonPanel9.Items.Add(rbCPM);
            ribbonPanel9.Text = "";
            // 
            // rbCPM
            // 
            rbCPM.Text = "Calls Per Minute";
            rbCPM.TextBoxText = "0";
            rbCPM.TextBoxWidth = 40;
            // 
            // ribbonPanel7
            // 
            ribbonPanel7.ButtonMoreEnabled = false;
            ribbonPanel7.ButtonMoreVisible = false;
            ribbonPanel7.Items.Add(rtChannelCount);
            ribbonPanel7.Text = "";
            // 
            // rtChannelCount
            // 
            rtChannelCount.Text = "Connected Calls:";
            rtChannelCount.TextBoxText = "0";
            rtChannelCount.TextBoxWidth = 40;
            // 
            // ribbonPanel8
            // 
            ribbonPanel8.ButtonMoreEnabled = false;
            ribbonPanel8.ButtonMoreVisible = false;
            ribbonPanel8.Items.Add(rbCallCounter);
            ribbonPanel8.Text = "";
            // 
            // rbCallCounter
            // 
            rbCallCounter.Text = "Calls Complete:";
            rbCallCounter.TextBoxText = "0";
            rbCallCounter.TextBoxWidth = 50;
            // 
            // ribbonPanel10
            // 
            ribbonPanel10.ButtonMoreEnabled = false;
            ribbonPanel10.ButtonMoreVisible = false;
            ribbonPanel10.Items.Add(rbStatus);
            ribbonPanel10.Text = "";
            // 
            // rbStatus
            // 
            rbStatus.Text = "Status:";
            rbStatus.TextBoxText = "Stopped";
            rbStatus.TextBoxWidth = 84;
            // 
            // ribbonPanel11
            // 
            ribbonPanel11.ButtonMoreEnabled = false;
            ribbonPanel11.ButtonMoreVisible = false;
            ribbonPanel11.Items.Add(rcbRegisteredSIPClients);
            ribbonPanel11.Text = "";
            // 
            // rcbRegisteredSIPClients
            // 
            rcbRegisteredSIPClients.Text = "Registered SIP Clients";
            rcbRegisteredSIPClients.TextBoxText = "";
            rcbRegisteredSIPClients.TextBoxWidth = 125;
            // 
            // rtSettings
            // 
            rtSettings.Panels.Add(ribbonPanel5);
            rtSettings.Text = "Settings";
            rtSettings.ActiveChanged += new EventHandler(rtSettings_ActiveChanged);
            // 
            // ribbonPanel5
            // 
            ribbonPanel5.ButtonMoreEnabled = false;
            ribbonPanel5.ButtonMoreVisible = false;
            ribbonPanel5.Items.Add(bSettings);
            ribbonPanel5.Text = "Settings";
            // 
            // bSettings
            // 
            bSettings.Image = (Image)resources.GetObject("bSettings.Image");
            bSettings.MinimumSize = new Size(100, 40);
            bSettings.SmallImage = (Image)resources.GetObject("bSettings.SmallImage");
            bSettings.Tag = "";
            bSettings.Text = "";
            bSettings.Click += new EventHandler(bSettings_Click);
            // 
            // rtCallRecords
            // 
            rtCallRecords.Panels.Add(ribbonPanel6);
            rtCallRecords.Text = "Call Records";
            rtCallRecords.ActiveChanged += new EventHandler(rtCallRecords_ActiveChanged);
            // 
            // ribbonPanel6
            // 
            ribbonPanel6.ButtonMoreEnabled = false;
            ribbonPanel6.ButtonMoreVisible = false;
            ribbonPanel6.Items.Add(bCallRecords);
            ribbonPanel6.Text = "Call Records";
            // 
            // bCallRecords
            // 
            bCallRecords.Image = (Image)resources.GetObject("bCallRecords.Image");
            bCallRecords.MinimumSize = new Size(100, 0);
            bCallRecords.SmallImage = (Image)resources.GetObject("bCallRecords.SmallImage");
            bCallRecords.Text = "";
            bCallRecords.Click += new EventHandler(bCallRecords_Click);
            // 
            // tmrCheckCalls
            // 
            tmrCheckCalls.Enabled = true;
            tmrCheckCalls.Interval = 1000;
            tmrCheckCalls.Tick += new EventHandler(tmrCheckCalls_Tick);
            // 
            // tmrGraphCalls
            // 
            tmrGraphCalls.Interval = 1000;
            tmrGraphCalls.Tick += new EventHandler(tmrGraphCalls_Tick);
            // 
            // tmrGraphCallsCPM
            // 
            tmrGraphCallsCPM.Enabled = true;
            tmrGraphCallsCPM.Interval = 60000;
            tmrGraphCallsCPM.Tick += new EventHandler(tmrGraphCallsCPM_Tick);
            // 
            // tmrCheckRTPIntervals
            // 
            tmrCheckRTPIntervals.Enabled = true;
            tmrCheckRTPIntervals.Interval = 2500;
            tmrCheckRTPIntervals.Tick += new EventHandler(tmrCheckRTPIntervals_Tick);
            // 
            // tmrSettingsUpdateButton
            // 
            tmrSettingsUpdateButton.Enabled = true;
            tmrSettingsUpdateButton.Interval = 1000;
            tmrSettingsUpdateButton.Tick += new EventHandler(tmrSettingsUpdateButton_Tick);
            // 
            // listBox1
            // 
            listBox1.FormattingEnabled = true;
            listBox1.Location = new Point(5, 128);
            listBox1.Name = "listBox1";
            listBox1.Size = new Size(119, 43);
            listBox1.TabIndex = 5;
            listBox1.Visible = false;
            // 
            // txtCPUcheck
            // 
            txtCPUcheck.BackColor = Color.White;
            txtCPUcheck.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            txtCPUcheck.Location = new Point(975, 2);
            txtCPUcheck.Name = "txtCPUcheck";
            txtCPUcheck.ReadOnly = true;
            txtCPUcheck.Size = new Size(39, 20);
            txtCPUcheck.TabIndex = 7;
            txtCPUcheck.TabStop = false;
            // 
            // tmrCPUcheck
            // 
            tmrCPUcheck.Interval = 1000;
            tmrCPUcheck.Tick += new EventHandler(tmrCPUcheck_Tick);
            // 
            // ribbon1
            // 
            ribbon1.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
            ribbon1.Location = new Point(0, 0);
            ribbon1.Minimized = false;
            ribbon1.Name = "ribbon1";
            ribbon1.OrbDropDown.BorderRoundness = 8;
            ribbon1.OrbDropDown.Location = new Point(0, 0);
            ribbon1.OrbDropDown.MenuItems.Add(rmResults);
            ribbon1.OrbDropDown.MenuItems.Add(rmCallRecords);
            ribbon1.OrbDropDown.MenuItems.Add(rmChildInboundRecordings);
            ribbon1.OrbDropDown.MenuItems.Add(rmSettings);
            ribbon1.OrbDropDown.MenuItems.Add(ribbonSeparator1);
            ribbon1.OrbDropDown.MenuItems.Add(robUpgrade);
            ribbon1.OrbDropDown.MenuItems.Add(rboSubmitRequest);
            ribbon1.OrbDropDown.Name = "";
            ribbon1.OrbDropDown.Size = new Size(527, 339);
            ribbon1.OrbDropDown.TabIndex = 0;
            ribbon1.OrbImage = AllaZa.Properties.Resources.orbimage21;
            ribbon1.QuickAcessToolbar.Items.Add(rbStartCalls);
            ribbon1.QuickAcessToolbar.Items.Add(rbStopDialing);
            ribbon1.QuickAcessToolbar.Items.Add(ribbonButton6);
            ribbon1.QuickAcessToolbar.Items.Add(ribbonButton7);
            ribbon1.QuickAcessToolbar.Items.Add(ribbonButton8);
            ribbon1.Size = new Size(1018, 126);
            ribbon1.TabIndex = 3;
            ribbon1.Tabs.Add(rtResults);
            ribbon1.Tabs.Add(rtCallRecords);
            ribbon1.Tabs.Add(rtInboundCallRecordings);
            ribbon1.Tabs.Add(rtSettings);
            ribbon1.TabsMargin = new Padding(12, 26, 20, 0);
            ribbon1.Text = "ribbon1";
            ribbon1.Click += new EventHandler(ribbon1_Click);
            // 
            // rmResults
            // 
            rmResults.DropDownArrowDirection = RibbonArrowDirection.Left;
            rmResults.Image = (Image)resources.GetObject("rmResults.Image");
            rmResults.SmallImage = (Image)resources.GetObject("rmResults.SmallImage");
            rmResults.Text = "Results";
            rmResults.Click += new EventHandler(rmResults_Click);
            // 
            // rmCallRecords
            // 
            rmCallRecords.DropDownArrowDirection = RibbonArrowDirection.Left;
            rmCallRecords.Image = (Image)resources.GetObject("rmCallRecords.Image");
            rmCallRecords.SmallImage = (Image)resources.GetObject("rmCallRecords.SmallImage");
            rmCallRecords.Text = "Call Records";
            rmCallRecords.Click += new EventHandler(rmCallRecords_Click);
            // 
            // rmChildInboundRecordings
            // 
            rmChildInboundRecordings.DropDownArrowDirection = RibbonArrowDirection.Left;
            rmChildInboundRecordings.Image = (Image)resources.GetObject("rmChildInboundRecordings.Image");
            rmChildInboundRecordings.SmallImage = (Image)resources.GetObject("rmChildInboundRecordings.SmallImage");
            rmChildInboundRecordings.Text = "Inbound Call Recording";
            rmChildInboundRecordings.Click += new EventHandler(rmChildInboundRecordings_Click);
            // 
            // rmSettings
            // 
            rmSettings.DropDownArrowDirection = RibbonArrowDirection.Left;
            rmSettings.Image = (Image)resources.GetObject("rmSettings.Image");
            rmSettings.SmallImage = (Image)resources.GetObject("rmSettings.SmallImage");
            rmSettings.Text = "Settings";
            rmSettings.Click += new EventHandler(rmSettings_Click);
            // 
            // robUpgrade
            // 
            robUpgrade.DropDownArrowDirection = RibbonArrowDirection.Left;
            robUpgrade.Image = (Image)resources.GetObject("robUpgrade.Image");
            robUpgrade.SmallImage = (Image)resources.GetObject("robUpgrade.SmallImage");
            robUpgrade.Text = "Upgrade";
            robUpgrade.Click += new EventHandler(robUpgrade_Click);
            // 
            // rboSubmitRequest
            // 
            rboSubmitRequest.DropDownArrowDirection = RibbonArrowDirection.Left;
            rboSubmitRequest.Image = (Image)resources.GetObject("rboSubmitRequest.Image");
            rboSubmitRequest.SmallImage = (Image)resources.GetObject("rboSubmitRequest.SmallImage");
            rboSubmitRequest.Text = "Submit Request or Issue";
            rboSubmitRequest.Click += new EventHandler(rboSubmitRequest_Click);
            // 
            // rbStartCalls
            // 
            rbStartCalls.Image = (Image)resources.GetObject("rbStartCalls.Image");
            rbStartCalls.MaxSizeMode = RibbonElementSizeMode.Compact;
            rbStartCalls.SmallImage = (Image)resources.GetObject("rbStartCalls.SmallImage");
            rbStartCalls.Text = "ribbonButton6";
            rbStartCalls.ToolTip = "Start outbound calls.";
            rbStartCalls.Click += new EventHandler(rbStartCalls_Click);
            // 
            // rbStopDialing
            // 
            rbStopDialing.Enabled = false;
            rbStopDialing.Image = (Image)resources.GetObject("rbStopDialing.Image");
            rbStopDialing.MaxSizeMode = RibbonElementSizeMode.Compact;
            rbStopDialing.SmallImage = (Image)resources.GetObject("rbStopDialing.SmallImage");
            rbStopDialing.Text = "ribbonButton9";
            rbStopDialing.ToolTip = "Stop outbound calls.";
            rbStopDialing.Click += new EventHandler(rbStopDialing_Click);
            // 
            // ribbonButton6
            // 
            ribbonButton6.Image = (Image)resources.GetObject("ribbonButton6.Image");
            ribbonButton6.MaxSizeMode = RibbonElementSizeMode.Compact;
            ribbonButton6.SmallImage = (Image)resources.GetObject("ribbonButton6.SmallImage");
            ribbonButton6.Text = "ribbonButton6";
            // 
            // ribbonButton7
            // 
            ribbonButton7.Image = (Image)resources.GetObject("ribbonButton7.Image");
            ribbonButton7.MaxSizeMode = RibbonElementSizeMode.Compact;
            ribbonButton7.SmallImage = (Image)resources.GetObject("ribbonButton7.SmallImage");
            ribbonButton7.Text = "ribbonButton7";
            // 
            // ribbonButton8
            // 
            ribbonButton8.Image = (Image)resources.GetObject("ribbonButton8.Image");
            ribbonButton8.MaxSizeMode = RibbonElementSizeMode.Compact;
            ribbonButton8.SmallImage = (Image)resources.GetObject("ribbonButton8.SmallImage");
            ribbonButton8.Text = "ribbonButton8";
            // 
            // rtInboundCallRecordings
            // 
            rtInboundCallRecordings.Panels.Add(bCallRecordings);
            rtInboundCallRecordings.Text = "Inbound Call Recordings";
            rtInboundCallRecordings.ActiveChanged += new EventHandler(rtInboundCallRecordings_ActiveChanged);
            // 
            // bCallRecordings
            // 
            bCallRecordings.ButtonMoreEnabled = false;
            bCallRecordings.ButtonMoreVisible = false;
            bCallRecordings.Items.Add(rbInboundCallRecordings);
            bCallRecordings.Text = "Call Recordings";
            // 
            // rbInboundCallRecordings
            // 
            rbInboundCallRecordings.Image = (Image)resources.GetObject("rbInboundCallRecordings.Image");
            rbInboundCallRecordings.MinimumSize = new Size(100, 40);
            rbInboundCallRecordings.SmallImage = (Image)resources.GetObject("rbInboundCallRecordings.SmallImage");
            rbInboundCallRecordings.Text = "";
            rbInboundCallRecordings.Click += new EventHandler(rbInboundCallRecordings_Click);
            // 
            // ribbonButton3
            // 
            ribbonButton3.Image = (Image)resources.GetObject("ribbonButton3.Image");
            ribbonButton3.MaxSizeMode = RibbonElementSizeMode.Compact;
            ribbonButton3.SmallImage = (Image)resources.GetObject("ribbonButton3.SmallImage");
            ribbonButton3.Text = "ribbonButton3";
            // 
            // ribbonButton4
            // 
            ribbonButton4.Image = (Image)resources.GetObject("ribbonButton4.Image");
            ribbonButton4.MaxSizeMode = RibbonElementSizeMode.Compact;
            ribbonButton4.SmallImage = (Image)resources.GetObject("ribbonButton4.SmallImage");
            ribbonButton4.Text = "ribbonButton4";
            // 
            // ribbonButton5
            // 
            ribbonButton5.Image = (Image)resources.GetObject("ribbonButton5.Image");
            ribbonButton5.MaxSizeMode = RibbonElementSizeMode.Compact;
            ribbonButton5.SmallImage = (Image)resources.GetObject("ribbonButton5.SmallImage");
            ribbonButton5.Text = "ribbonButton5";
            // 
            // progressBar1
            // 
            progressBar1.BackColor = Color.White;
            progressBar1.Location = new Point(783, 2);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(191, 19);
            progressBar1.TabIndex = 10;
            // 
            // textBox1
            // 
            textBox1.BackColor = Color.LightBlue;
            textBox1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            textBox1.Location = new Point(744, 2);
            textBox1.Name = "textBox1";
            textBox1.ReadOnly = true;
            textBox1.Size = new Size(38, 20);
            textBox1.TabIndex = 11;
            textBox1.Text = "CPU:";
            textBox1.TextAlign = HorizontalAlignment.Center;
            // 
            // tmrRegister
            // 
            tmrRegister.Enabled = true;
            tmrRegister.Interval = 300000;
            tmrRegister.Tick += new EventHandler(tmrRegister_Tick);
            // 
            // tmrShowCallDetails
            // 
            tmrShowCallDetails.Enabled = true;
            tmrShowCallDetails.Interval = 1500;
            tmrShowCallDetails.Tick += new EventHandler(tmrShowCallDetails_Tick);
            // 
            // tmrNetworkPoints
            // 
            tmrNetworkPoints.Enabled = true;
            tmrNetworkPoints.Interval = 60000;
            tmrNetworkPoints.Tick += new EventHandler(tmrNetworkPoints_Tick);
            // 
            // textBox2
            // 
            textBox2.BackColor = Color.LightBlue;
            textBox2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            textBox2.Location = new Point(544, 2);
            textBox2.Name = "textBox2";
            textBox2.ReadOnly = true;
            textBox2.Size = new Size(46, 20);
            textBox2.TabIndex = 14;
            textBox2.Text = "MY IP:";
            textBox2.TextAlign = HorizontalAlignment.Center;
            // 
            // cmbMyIPAddress
            // 
            cmbMyIPAddress.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMyIPAddress.FormattingEnabled = true;
            cmbMyIPAddress.Location = new Point(591, 1);
            cmbMyIPAddress.Name = "cmbMyIPAddress";
            cmbMyIPAddress.Size = new Size(148, 21);
            cmbMyIPAddress.TabIndex = 15;
            // 
            // tmrCheckHelpButton
            // 
            tmrCheckHelpButton.Enabled = true;
            tmrCheckHelpButton.Interval = 1000;
            tmrCheckHelpButton.Tick += new EventHandler(tmrCheckHelpButton_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ActiveCaptionText;
            this.ClientSize = new Size(1018, 743);
            this.Controls.Add(cmbMyIPAddress);
            this.Controls.Add(textBox2);
            this.Controls.Add(textBox1);
            this.Controls.Add(progressBar1);
            this.Controls.Add(txtCPUcheck);
            this.Controls.Add(listBox1);
            this.Controls.Add(ribbon1);
            this.Controls.Add(bStartTestCalls);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PrileDor Quick VoIP Tester (Stopped) - QVT - Version 2.60";
            this.FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            this.Load += new EventHandler(Form1_Load);
            this.Shown += new EventHandler(Form1_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
