using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AllaZa.Tests
{
    /// <summary>
    /// Form1 started behind its trial check: OnLoad raises no Load, so Form1_Load (and its check) does
    /// not run; it makes the AppData folders and starts the media timer as Form1_Load does before the
    /// check, and then does what Form1_Load does after it. Settings are set on Form1's public fields.
    /// </summary>
    public class TestForm1 : Form1
    {
        private readonly bool bStartPrimarySIPPort;

        public TestForm1(bool bStartPrimarySIPPort = false)
        {
            this.bStartPrimarySIPPort = bStartPrimarySIPPort;
            sOriginatingCallerID = "555000";
            sStartPhoneNumber = "5551000";
            sSimChannels = "1";
            sInterCallDelay = "200";
            sIPAddressDomain = "127.0.0.2";
            sPhoneSystemIPDomain = "";
            sUsernameExtension = "";
            sPassword = "";
            sExternalIPAddress = "127.0.0.1";
            sPCM = "PCMU";
            sRecordings = "True";
            sTTS = "This is a test message.";
            sIncrement = "True";
            sDisconnectAfterMessage = "True";
            sPlaceCallsWithRegisteredClients = "False";
            sSendDTMFText = "";
            sPlayDTMFAfterMesssage = "False";
            sTurnOffLogging = "False";
            sRegistrationStatus = "Not Registered";
            sDoNotLaunchStartup = "True";
        }

        protected override void OnLoad(EventArgs e)
        {
            string sAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Directory.CreateDirectory(Path.Combine(sAppDataFolder, "PrileDor", "Prompts"));
            Directory.CreateDirectory(Path.Combine(sAppDataFolder, "PrileDor", "Recordings"));
            Directory.CreateDirectory(Path.Combine(sAppDataFolder, "PrileDor", "SIPMessages"));
            dynamic oOutbound = Field("oGlobalOutboundMDLSIPStackObject");
            oOutbound.StartPrimaryMediaTimer();
            dynamic oInbound = Field("oGlobalInboundMDLSIPStackObject");
            oInbound.sContactIPAddress = sExternalIPAddress;
            oInbound.sPCM_ULAW_ALAW = sPCM;
            if (bStartPrimarySIPPort)
            {
                oInbound.StartPrimarySIPPort();
                oInbound.cbhSIPClientRegInfo += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), this, "ChkSIPClientRegInfoCallBack");
                oInbound.cbhSIPIncomingCall += (mdlenspdll.CallBackSIPInboundCall)Delegate.CreateDelegate(typeof(mdlenspdll.CallBackSIPInboundCall), this, "ChkSIPConnectedCallBack");
            }
            Call("ChannelIndexManagement", 0, 203);
        }

        public object Field(string sName)
        {
            return typeof(Form1).GetField(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(this);
        }

        public object Call(string sName, params object[] arrArgs)
        {
            return typeof(Form1).GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(this, arrArgs);
        }

        /// <summary>Runs the message loop until bDone() or the time runs out; returns bDone().</summary>
        public static bool Pump(Func<bool> bDone, int iTimeoutMs)
        {
            Stopwatch swWatch = Stopwatch.StartNew();
            while (!bDone() && swWatch.ElapsedMilliseconds < iTimeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
            return bDone();
        }

        public static string AppDataPath(params string[] arrParts)
        {
            string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PrileDor");
            foreach (string sPart in arrParts)
            {
                sPath = Path.Combine(sPath, sPart);
            }
            return sPath;
        }

        /// <summary>
        /// Writes an 8 kHz mono G.711 mu-law WAV of iMs milliseconds as the channel's prompt: the samples go to a
        /// Temp_ file, which the stack's recording step turns into the WAV without that prefix.
        /// </summary>
        public static void WritePrompt(int iChannel, int iMs)
        {
            byte[] arrData = new byte[iMs * 8];
            for (int iIndex = 0; iIndex < arrData.Length; iIndex++)
            {
                arrData[iIndex] = (byte)(iIndex % 2 == 0 ? 0x20 : 0xA0);
            }
            mdlenspdll.MDLSIPStack oStack = new mdlenspdll.MDLSIPStack();
            Directory.CreateDirectory(AppDataPath("Prompts"));
            oStack.sRecFileName = AppDataPath("Prompts", "Temp_GenTTSPrompt" + iChannel + ".wav");
            File.WriteAllBytes(oStack.sRecFileName, arrData);
            oStack.CreateWAVEHeaderAndFinalRecording();
        }
    }

    /// <summary>A sipp peer on 127.0.0.2, ended when disposed.</summary>
    public class Sipp : IDisposable
    {
        public readonly Process pProcess;

        public Sipp(string sArguments)
        {
            ProcessStartInfo psiInfo = new ProcessStartInfo("sipp", "-nostdin -i 127.0.0.2 " + sArguments);
            psiInfo.UseShellExecute = false;
            psiInfo.RedirectStandardOutput = true;
            psiInfo.RedirectStandardError = true;
            pProcess = Process.Start(psiInfo);
            pProcess.OutputDataReceived += (sender, e) => { };
            pProcess.ErrorDataReceived += (sender, e) => { };
            pProcess.BeginOutputReadLine();
            pProcess.BeginErrorReadLine();
            Thread.Sleep(300);
        }

        public static string Scenario(string sName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scenarios", sName);
        }

        public void Dispose()
        {
            try
            {
                pProcess.Kill();
            }
            catch (Exception)
            {
            }
            pProcess.WaitForExit(2000);
        }
    }
}
