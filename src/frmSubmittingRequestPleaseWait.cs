namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Shown by Form1 while the request or issue is sent.
    /// </summary>
    public class frmSubmittingRequestPleaseWait : Form
    {
        private Label lblPleaseWait;
        private IContainer components = null;

        public frmSubmittingRequestPleaseWait()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Form1 sends the mail on the UI thread right after Show(), so the window runs the message loop
        /// briefly to be mapped and painted before that.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            // The loop runs only when the window is being shown: five passes of about 20 ms delay
            // the caller by roughly 100 ms. Hiding returns at once.
            for (int iCount = 0; value && (iCount < 5); iCount++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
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
            this.lblPleaseWait = new Label();
            base.SuspendLayout();
            this.lblPleaseWait.Dock = DockStyle.Fill;
            this.lblPleaseWait.Location = new Point(0, 0);
            this.lblPleaseWait.Name = "lblPleaseWait";
            this.lblPleaseWait.Size = new Size(284, 65);
            this.lblPleaseWait.TabIndex = 0;
            this.lblPleaseWait.Text = "Submitting your request, please wait...";
            this.lblPleaseWait.TextAlign = ContentAlignment.MiddleCenter;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(284, 65);
            base.ControlBox = false;
            base.Controls.Add(this.lblPleaseWait);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "frmSubmittingRequestPleaseWait";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PrileDor Quick VoIP Tester - QVT";
            base.TopMost = true;
            base.ResumeLayout(false);
        }
    }
}
