namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Speech.AudioFormat;
    using System.Speech.Synthesis;
    using System.Windows.Forms;
    using Microsoft.Win32;

    public class ChildSettings : Form
    {
        private const string APP_TITLE = "PrileDor Quick VoIP Tester - QVT";
        private IContainer components = null;
        private Label lblOriginatingCallerID;
        private Label lblStartPhoneNumber;
        private Label lblSimChannels;
        private Label lblInterCallDelay;
        private Label lblIPAddressDomain;
        private Label lblPhoneSystemIPDomain;
        private Label lblUsernameExtension;
        private Label lblPassword;
        private Label lblExternalIPAddress;
        private Label lblPCM;
        private Label lblSendDTMFText;
        private TextBox txtOriginatingCallerID;
        private TextBox txtStartPhoneNumber;
        private TextBox txtSimChannels;
        private TextBox txtInterCallDelay;
        private TextBox txtIPAddressDomain;
        private TextBox txtPhoneSystemIPDomain;
        private TextBox txtUsernameExtension;
        private TextBox txtPassword;
        private TextBox txtExternalIPAddress;
        private ComboBox cmbPCM;
        private TextBox txtSendDTMFText;
        private CheckBox chkRecord;
        private CheckBox chkIncrement;
        private CheckBox chkDisconnectAfterMessage;
        private CheckBox chkPlaceCallsWithRegisteredSIPClients;
        private CheckBox chkSendDTMFAfterMessage;
        private CheckBox chkTurnOffLogging;
        private Label lblTTSstring;
        private TextBox txtTTSstring;
        public Button bUpdateSettings;
        public Label lblButtonMessage;

        public ChildSettings()
        {
            InitializeComponent();
        }

        private void ChildSettings_Load(object sender, EventArgs e)
        {
            try
            {
                // The check boxes and text boxes are named by their registry value after a three-letter prefix.
                RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
                // Only check boxes and text boxes are read here. Their registry value name is the
                // control name less "chk" or "txt".
                foreach (Control cControl in Controls)
                {
                    if (cControl is CheckBox)
                    {
                        ((CheckBox)cControl).Checked = string.Compare(settingsKey.GetValue(cControl.Name.Substring(3), "").ToString(), "True") == 0;
                    }
                    else if (cControl is TextBox)
                    {
                        cControl.Text = settingsKey.GetValue(cControl.Name.Substring(3), "").ToString();
                    }
                }
                // The combo box is read on its own here, though it is saved by the loop under
                // "PCM". Any value but "PCMA" selects PCMU at index 0.
                cmbPCM.SelectedIndex = string.Compare(settingsKey.GetValue("PCM", "").ToString(), "PCMA") == 0 ? 1 : 0;
                settingsKey.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error loading settings [" + ex.ToString() + "]", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void bUpdateSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // Parsed before anything is written, so a non-numeric channel count throws into
                // the catch and leaves the registry unchanged.
                int iSimChannels = Convert.ToInt32(txtSimChannels.Text);
                RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer");
                foreach (Control cControl in Controls)
                {
                    if (cControl is CheckBox)
                    {
                        settingsKey.SetValue(cControl.Name.Substring(3), ((CheckBox)cControl).Checked.ToString());
                    }
                    else if (cControl is TextBox || cControl is ComboBox)
                    {
                        // The combo box is saved by the same prefix rule, as "PCM" with its shown
                        // text.
                        settingsKey.SetValue(cControl.Name.Substring(3), cControl.Text);
                    }
                }
                settingsKey.Close();
                // The screen must be an MDI child of Form1 for this cast and the assignments
                // below.
                Form1 mainForm = (Form1)MdiParent;
                mainForm.sOriginatingCallerID = txtOriginatingCallerID.Text;
                mainForm.sStartPhoneNumber = txtStartPhoneNumber.Text;
                mainForm.sSimChannels = txtSimChannels.Text;
                mainForm.sInterCallDelay = txtInterCallDelay.Text;
                mainForm.sIPAddressDomain = txtIPAddressDomain.Text;
                mainForm.sPhoneSystemIPDomain = txtPhoneSystemIPDomain.Text;
                mainForm.sUsernameExtension = txtUsernameExtension.Text;
                mainForm.sPassword = txtPassword.Text;
                mainForm.sExternalIPAddress = txtExternalIPAddress.Text;
                mainForm.sPCM = cmbPCM.Text;
                // Flags are passed as the "True"/"False" strings that are also stored in the
                // registry.
                mainForm.sRecordings = chkRecord.Checked.ToString();
                mainForm.sTTS = txtTTSstring.Text;
                mainForm.sIncrement = chkIncrement.Checked.ToString();
                mainForm.sDisconnectAfterMessage = chkDisconnectAfterMessage.Checked.ToString();
                mainForm.sPlaceCallsWithRegisteredClients = chkPlaceCallsWithRegisteredSIPClients.Checked.ToString();
                mainForm.sSendDTMFText = txtSendDTMFText.Text;
                mainForm.sPlayDTMFAfterMesssage = chkSendDTMFAfterMessage.Checked.ToString();
                mainForm.sTurnOffLogging = chkTurnOffLogging.Checked.ToString();
                mainForm.bTurnOffLogging = chkTurnOffLogging.Checked;
                string sPromptFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PrileDor\\Prompts\\GenTTSPrompt";
                // Disposing the synthesizer closes the wave file before it is copied below.
                using (SpeechSynthesizer ssSynthesizer = new SpeechSynthesizer())
                {
                    // PCMA gives A-law and PCMU gives μ-law, so the prompt matches the chosen
                    // G.711 codec.
                    EncodingFormat efFormat = string.Compare(cmbPCM.Text, "PCMA") == 0 ? EncodingFormat.ALaw : EncodingFormat.ULaw;
                    // 8000 samples a second at 8 bits, mono: 8000 × 1 byte = 8000 bytes a second,
                    // with 1-byte blocks.
                    ssSynthesizer.SetOutputToWaveFile(sPromptFolder + "1.wav", new SpeechAudioFormatInfo(efFormat, 8000, 8, 1, 8000, 1, null));
                    ssSynthesizer.Speak(txtTTSstring.Text);
                }
                // Channel 1 uses the spoken file, and each further channel gets its own copy,
                // overwriting any old one. With 3 channels, GenTTSPrompt2.wav and
                // GenTTSPrompt3.wav are written. A count of 0 or 1 makes no copies.
                for (int iChannel = 2; iChannel <= iSimChannels; iChannel++)
                {
                    File.Copy(sPromptFolder + "1.wav", sPromptFolder + iChannel.ToString() + ".wav", true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error updating settings [" + ex.ToString() + "]", APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblOriginatingCallerID = new Label();
            lblStartPhoneNumber = new Label();
            lblSimChannels = new Label();
            lblInterCallDelay = new Label();
            lblIPAddressDomain = new Label();
            lblPhoneSystemIPDomain = new Label();
            lblUsernameExtension = new Label();
            lblPassword = new Label();
            lblExternalIPAddress = new Label();
            lblPCM = new Label();
            lblSendDTMFText = new Label();
            txtOriginatingCallerID = new TextBox();
            txtStartPhoneNumber = new TextBox();
            txtSimChannels = new TextBox();
            txtInterCallDelay = new TextBox();
            txtIPAddressDomain = new TextBox();
            txtPhoneSystemIPDomain = new TextBox();
            txtUsernameExtension = new TextBox();
            txtPassword = new TextBox();
            txtExternalIPAddress = new TextBox();
            cmbPCM = new ComboBox();
            txtSendDTMFText = new TextBox();
            chkRecord = new CheckBox();
            chkIncrement = new CheckBox();
            chkDisconnectAfterMessage = new CheckBox();
            chkPlaceCallsWithRegisteredSIPClients = new CheckBox();
            chkSendDTMFAfterMessage = new CheckBox();
            chkTurnOffLogging = new CheckBox();
            lblTTSstring = new Label();
            txtTTSstring = new TextBox();
            bUpdateSettings = new Button();
            lblButtonMessage = new Label();
            SuspendLayout();
            lblOriginatingCallerID.AutoSize = true;
            lblOriginatingCallerID.Location = new Point(15, 21);
            lblOriginatingCallerID.Text = "Originating Caller ID:";
            txtOriginatingCallerID.Location = new Point(195, 18);
            txtOriginatingCallerID.Name = "txtOriginatingCallerID";
            txtOriginatingCallerID.Size = new Size(200, 20);
            lblStartPhoneNumber.AutoSize = true;
            lblStartPhoneNumber.Location = new Point(15, 51);
            lblStartPhoneNumber.Text = "Start Phone Number:";
            txtStartPhoneNumber.Location = new Point(195, 48);
            txtStartPhoneNumber.Name = "txtStartPhoneNumber";
            txtStartPhoneNumber.Size = new Size(200, 20);
            lblSimChannels.AutoSize = true;
            lblSimChannels.Location = new Point(15, 81);
            lblSimChannels.Text = "Simultaneous Channels:";
            txtSimChannels.Location = new Point(195, 78);
            txtSimChannels.Name = "txtSimChannels";
            txtSimChannels.Size = new Size(200, 20);
            lblInterCallDelay.AutoSize = true;
            lblInterCallDelay.Location = new Point(15, 111);
            lblInterCallDelay.Text = "Inter-Call Delay (ms):";
            txtInterCallDelay.Location = new Point(195, 108);
            txtInterCallDelay.Name = "txtInterCallDelay";
            txtInterCallDelay.Size = new Size(200, 20);
            lblIPAddressDomain.AutoSize = true;
            lblIPAddressDomain.Location = new Point(15, 141);
            lblIPAddressDomain.Text = "Destination IP Address/Domain:";
            txtIPAddressDomain.Location = new Point(195, 138);
            txtIPAddressDomain.Name = "txtIPAddressDomain";
            txtIPAddressDomain.Size = new Size(200, 20);
            lblPhoneSystemIPDomain.AutoSize = true;
            lblPhoneSystemIPDomain.Location = new Point(15, 171);
            lblPhoneSystemIPDomain.Text = "Phone System IP Address/Domain:";
            txtPhoneSystemIPDomain.Location = new Point(195, 168);
            txtPhoneSystemIPDomain.Name = "txtPhoneSystemIPDomain";
            txtPhoneSystemIPDomain.Size = new Size(200, 20);
            lblUsernameExtension.AutoSize = true;
            lblUsernameExtension.Location = new Point(15, 201);
            lblUsernameExtension.Text = "Username/Extension:";
            txtUsernameExtension.Location = new Point(195, 198);
            txtUsernameExtension.Name = "txtUsernameExtension";
            txtUsernameExtension.Size = new Size(200, 20);
            lblPassword.AutoSize = true;
            lblPassword.Location = new Point(15, 231);
            lblPassword.Text = "Password:";
            txtPassword.Location = new Point(195, 228);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(200, 20);
            lblExternalIPAddress.AutoSize = true;
            lblExternalIPAddress.Location = new Point(15, 261);
            lblExternalIPAddress.Text = "External (Contact) IP Address:";
            txtExternalIPAddress.Location = new Point(195, 258);
            txtExternalIPAddress.Name = "txtExternalIPAddress";
            txtExternalIPAddress.Size = new Size(200, 20);
            lblPCM.AutoSize = true;
            lblPCM.Location = new Point(15, 291);
            lblPCM.Text = "Audio Codec (G.711):";
            cmbPCM.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbPCM.Items.AddRange(new object[] { "PCMU", "PCMA" });
            cmbPCM.Location = new Point(195, 288);
            cmbPCM.Name = "cmbPCM";
            cmbPCM.Size = new Size(200, 21);
            lblSendDTMFText.AutoSize = true;
            lblSendDTMFText.Location = new Point(15, 321);
            lblSendDTMFText.Text = "DTMF Digits To Send:";
            txtSendDTMFText.Location = new Point(195, 318);
            txtSendDTMFText.Name = "txtSendDTMFText";
            txtSendDTMFText.Size = new Size(200, 20);
            chkRecord.AutoSize = true;
            chkRecord.Location = new Point(430, 20);
            chkRecord.Name = "chkRecord";
            chkRecord.Text = "Record Inbound Calls";
            chkIncrement.AutoSize = true;
            chkIncrement.Location = new Point(430, 46);
            chkIncrement.Name = "chkIncrement";
            chkIncrement.Text = "Increment Phone Number Per Channel";
            chkDisconnectAfterMessage.AutoSize = true;
            chkDisconnectAfterMessage.Location = new Point(430, 72);
            chkDisconnectAfterMessage.Name = "chkDisconnectAfterMessage";
            chkDisconnectAfterMessage.Text = "Disconnect After Message";
            chkPlaceCallsWithRegisteredSIPClients.AutoSize = true;
            chkPlaceCallsWithRegisteredSIPClients.Location = new Point(430, 98);
            chkPlaceCallsWithRegisteredSIPClients.Name = "chkPlaceCallsWithRegisteredSIPClients";
            chkPlaceCallsWithRegisteredSIPClients.Text = "Place Calls With Registered SIP Clients";
            chkSendDTMFAfterMessage.AutoSize = true;
            chkSendDTMFAfterMessage.Location = new Point(430, 124);
            chkSendDTMFAfterMessage.Name = "chkSendDTMFAfterMessage";
            chkSendDTMFAfterMessage.Text = "Send DTMF Digits After Message";
            chkTurnOffLogging.AutoSize = true;
            chkTurnOffLogging.Location = new Point(430, 150);
            chkTurnOffLogging.Name = "chkTurnOffLogging";
            chkTurnOffLogging.Text = "Turn Off SIP Logging";
            lblTTSstring.AutoSize = true;
            lblTTSstring.Location = new Point(427, 185);
            lblTTSstring.Text = "Text To Speech Prompt:";
            txtTTSstring.Location = new Point(430, 204);
            txtTTSstring.Multiline = true;
            txtTTSstring.Name = "txtTTSstring";
            txtTTSstring.ScrollBars = ScrollBars.Vertical;
            txtTTSstring.Size = new Size(320, 110);
            bUpdateSettings.Location = new Point(430, 330);
            bUpdateSettings.Name = "bUpdateSettings";
            bUpdateSettings.Size = new Size(150, 30);
            bUpdateSettings.Text = "Update Settings";
            bUpdateSettings.Click += new EventHandler(bUpdateSettings_Click);
            lblButtonMessage.AutoSize = true;
            lblButtonMessage.ForeColor = Color.Red;
            lblButtonMessage.Location = new Point(427, 370);
            lblButtonMessage.Name = "lblButtonMessage";
            lblButtonMessage.Text = "Settings can be updated only while the calls are stopped.";
            lblButtonMessage.Visible = false;
            Controls.AddRange(new Control[] { txtOriginatingCallerID, txtStartPhoneNumber, txtSimChannels,
                txtInterCallDelay, txtIPAddressDomain, txtPhoneSystemIPDomain, txtUsernameExtension,
                txtPassword, txtExternalIPAddress, cmbPCM, txtSendDTMFText, chkRecord, chkIncrement,
                chkDisconnectAfterMessage, chkPlaceCallsWithRegisteredSIPClients, chkSendDTMFAfterMessage,
                chkTurnOffLogging, txtTTSstring, bUpdateSettings, lblOriginatingCallerID, lblStartPhoneNumber,
                lblSimChannels, lblInterCallDelay, lblIPAddressDomain, lblPhoneSystemIPDomain,
                lblUsernameExtension, lblPassword, lblExternalIPAddress, lblPCM, lblSendDTMFText,
                lblTTSstring, lblButtonMessage });
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(770, 400);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ChildSettings";
            Text = "Settings";
            Load += new EventHandler(ChildSettings_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
