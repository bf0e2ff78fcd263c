using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AllaZa.Tests
{
    public class SettingsTests
    {
        /// <summary>Opens the Settings tab, sets the controls, presses Update Settings; the registry key is restored after.</summary>
        private static void UpdateSettings(Action<TestForm1, ChildSettings> aCheck, params string[] arrNameValues)
        {
            RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
            string[] arrNames = settingsKey.GetValueNames();
            object[] arrValues = arrNames.Select(sName => settingsKey.GetValue(sName)).ToArray();
            settingsKey.Close();
            // Written through a new key: Mono shares one handle per key, and an unclosed one elsewhere would keep these values.
            settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
            settingsKey.SetValue("SimChannels", "2");
            settingsKey.SetValue("InterCallDelay", "500");
            settingsKey.Close();
            try
            {
                using (TestForm1 form = new TestForm1())
                {
                    form.Show();
                    form.Call("rtSettings_ActiveChanged", null, EventArgs.Empty);
                    ChildSettings pSettings = (ChildSettings)form.Field("pChildSettings");
                    Assert.True(TestForm1.Pump(() => pSettings.Visible, 5000));
                    Assert.Equal("2", pSettings.Controls["txtSimChannels"].Text);
                    for (int iIndex = 0; iIndex < arrNameValues.Length; iIndex += 2)
                    {
                        Control cControl = pSettings.Controls[arrNameValues[iIndex]];
                        if (cControl is CheckBox)
                        {
                            ((CheckBox)cControl).Checked = arrNameValues[iIndex + 1] == "True";
                        }
                        else
                        {
                            cControl.Text = arrNameValues[iIndex + 1];
                        }
                    }
                    pSettings.bUpdateSettings.PerformClick();
                    aCheck(form, pSettings);
                    form.Close();
                }
            }
            finally
            {
                settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
                foreach (string sName in settingsKey.GetValueNames().Except(arrNames))
                {
                    settingsKey.DeleteValue(sName);
                }
                for (int iIndex = 0; iIndex < arrNames.Length; iIndex++)
                {
                    settingsKey.SetValue(arrNames[iIndex], arrValues[iIndex]);
                }
                settingsKey.Close();
            }
        }

        [Fact]
        public void UpdateSettingsStoresTheSettingsAndSpeaksThePrompts()
        {
            File.Delete(TestForm1.AppDataPath("Prompts", "GenTTSPrompt1.wav"));
            File.Delete(TestForm1.AppDataPath("Prompts", "GenTTSPrompt2.wav"));
            UpdateSettings((form, pSettings) =>
            {
                RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey("AllaZaer");
                Assert.Equal("5557000", settingsKey.GetValue("StartPhoneNumber"));
                Assert.Equal("PCMA", settingsKey.GetValue("PCM"));
                Assert.Equal("Hello from the tester.", settingsKey.GetValue("TTSstring"));
                Assert.Equal("True", settingsKey.GetValue("TurnOffLogging"));
                settingsKey.Close();
                Assert.Equal("5557000", form.sStartPhoneNumber);
                Assert.Equal("PCMA", form.sPCM);
                Assert.Equal("Hello from the tester.", form.sTTS);
                Assert.Equal("2", form.sSimChannels);
                Assert.True(form.bTurnOffLogging);
                Assert.True(File.Exists(TestForm1.AppDataPath("Prompts", "GenTTSPrompt1.wav")));
                Assert.True(File.Exists(TestForm1.AppDataPath("Prompts", "GenTTSPrompt2.wav")));
                ((RibbonButton)form.Field("rbStartCalls")).Enabled = false;
                form.Call("tmrSettingsUpdateButton_Tick", null, EventArgs.Empty);
                Assert.False(pSettings.bUpdateSettings.Enabled);
                Assert.True(pSettings.lblButtonMessage.Visible);
            }, "txtStartPhoneNumber", "5557000", "cmbPCM", "PCMA", "txtTTSstring", "Hello from the tester.", "chkTurnOffLogging", "True");
        }

        [Fact]
        public void PromptIsEightKilohertzMonoG711OfThePcmSettingAsLongAsTheText()
        {
            // 16 words: some 5 s of speech.
            string sText = "This is a test message, the message should sound clear with no unexpected sounds or delays.";
            foreach (string sPCM in new[] { "PCMU", "PCMA" })
            {
                UpdateSettings((form, pSettings) =>
                {
                    byte[] arrWave = File.ReadAllBytes(TestForm1.AppDataPath("Prompts", "GenTTSPrompt1.wav"));
                    Assert.Equal(sPCM == "PCMU" ? 7 : 6, BitConverter.ToInt16(arrWave, 20));
                    Assert.Equal(1, BitConverter.ToInt16(arrWave, 22));
                    Assert.Equal(8000, BitConverter.ToInt32(arrWave, 24));
                    Assert.Equal(8, BitConverter.ToInt16(arrWave, 34));
                    ProcessStartInfo psiInfo = new ProcessStartInfo("sox", TestForm1.AppDataPath("Prompts", "GenTTSPrompt1.wav") + " -n stat");
                    psiInfo.UseShellExecute = false;
                    psiInfo.RedirectStandardError = true;
                    Process pSox = Process.Start(psiInfo);
                    string[] arrStat = pSox.StandardError.ReadToEnd().Split('\n');
                    pSox.WaitForExit();
                    double dSeconds = double.Parse(arrStat.First(sLine => sLine.StartsWith("Length")).Split(':')[1]);
                    double dRms = double.Parse(arrStat.First(sLine => sLine.StartsWith("RMS     amplitude")).Split(':')[1]);
                    Assert.InRange(dSeconds, 4, 8);
                    Assert.True(dRms > 0.02, "RMS " + dRms);
                }, "cmbPCM", sPCM, "txtTTSstring", sText);
            }
        }
    }
}
