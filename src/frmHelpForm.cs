namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// How to use the tester; starts the test calls through objMainForm and keeps itself from opening at
    /// start (DoNotLaunchOnStartUp under the registry key AllaZaer, read by Form1_Load).
    /// </summary>
    public class frmHelpForm : Form
    {
        /// <summary>
        /// Must be set before the form is shown, because Load, Start Test Calls and the check box
        /// all read or call through it.
        /// </summary>
        public Form1 objMainForm;
        private Label lblHelp;
        private Button bStartTestCalls;
        private CheckBox chkDoNotLaunchOnStartUp;
        private Button bClose;
        private IContainer components = null;

        public frmHelpForm()
        {
            this.InitializeComponent();
        }

        private void frmHelpForm_Load(object sender, EventArgs e)
        {
            // Only the exact string "True" checks the box. When it does, Checked changes,
            // CheckedChanged runs and the same value is written back to the registry.
            this.chkDoNotLaunchOnStartUp.Checked = string.Compare(this.objMainForm.sDoNotLaunchStartup, "True") == 0;
        }

        private void bStartTestCalls_Click(object sender, EventArgs e)
        {
            this.objMainForm.rbStartCalls_Click(sender, e);
            base.Close();
        }

        private void chkDoNotLaunchOnStartUp_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                string sValue = this.chkDoNotLaunchOnStartUp.Checked ? "True" : "False";
                // CreateSubKey opens the key under HKEY_CURRENT_USER and creates it on first use,
                // so no separate check is needed.
                using (RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey("AllaZaer"))
                {
                    settingsKey.SetValue("DoNotLaunchOnStartUp", sValue);
                }
                // The main form's copy changes only after the registry write succeeded, so the two
                // stay in step.
                this.objMainForm.sDoNotLaunchStartup = sValue;
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Error, please email support@voiptester.example with this error [" + exception.ToString() + "]", "PrileDor Quick VoIP Tester - QVT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblHelp = new Label();
            this.bStartTestCalls = new Button();
            this.chkDoNotLaunchOnStartUp = new CheckBox();
            this.bClose = new Button();
            base.SuspendLayout();
            this.lblHelp.Location = new Point(12, 9);
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new Size(464, 240);
            this.lblHelp.TabIndex = 0;
            this.lblHelp.Text = "How to use the Quick VoIP Tester:\r\n\r\n"
                + "1. Settings: open the Settings tab, enter the phone number to call, the IP address or domain of the phone system, the number of simultaneous channels, the prompt text and the other options, then click Update Settings.\r\n\r\n"
                + "2. Start and stop: click \"Start outbound calls\" (or the button below) to place the test calls; click \"Stop outbound calls\" to end them. Each channel finishes its call before it stops.\r\n\r\n"
                + "3. Results: the Call Results tab shows each channel's RTP quality, the call result totals, the calls per second and per minute and the network points.\r\n\r\n"
                + "4. Call Records: every call event with its date, time and channel.\r\n\r\n"
                + "5. Inbound Call Recordings: the recorded calls; double-click one to play it.";
            this.bStartTestCalls.Location = new Point(12, 258);
            this.bStartTestCalls.Name = "bStartTestCalls";
            this.bStartTestCalls.Size = new Size(135, 23);
            this.bStartTestCalls.TabIndex = 1;
            this.bStartTestCalls.Text = "Start Test Calls";
            this.bStartTestCalls.UseVisualStyleBackColor = true;
            this.bStartTestCalls.Click += new EventHandler(this.bStartTestCalls_Click);
            this.chkDoNotLaunchOnStartUp.AutoSize = true;
            this.chkDoNotLaunchOnStartUp.Location = new Point(160, 262);
            this.chkDoNotLaunchOnStartUp.Name = "chkDoNotLaunchOnStartUp";
            this.chkDoNotLaunchOnStartUp.Size = new Size(152, 17);
            this.chkDoNotLaunchOnStartUp.TabIndex = 2;
            this.chkDoNotLaunchOnStartUp.Text = "Do not show at start-up";
            this.chkDoNotLaunchOnStartUp.UseVisualStyleBackColor = true;
            this.chkDoNotLaunchOnStartUp.CheckedChanged += new EventHandler(this.chkDoNotLaunchOnStartUp_CheckedChanged);
            this.bClose.DialogResult = DialogResult.Cancel;
            this.bClose.Location = new Point(397, 258);
            this.bClose.Name = "bClose";
            this.bClose.Size = new Size(75, 23);
            this.bClose.TabIndex = 3;
            this.bClose.Text = "Close";
            this.bClose.UseVisualStyleBackColor = true;
            this.bClose.Click += new EventHandler(this.bClose_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.CancelButton = this.bClose;
            base.ClientSize = new Size(484, 293);
            base.Controls.Add(this.lblHelp);
            base.Controls.Add(this.bStartTestCalls);
            base.Controls.Add(this.chkDoNotLaunchOnStartUp);
            base.Controls.Add(this.bClose);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmHelpForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PrileDor Quick VoIP Tester - QVT - Help";
            base.Load += new EventHandler(this.frmHelpForm_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
