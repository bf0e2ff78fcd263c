namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MediaPlayer : Form
    {
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        private IContainer components = null;
        /// <summary>
        /// Read only once, in MediaPlayer_Load, so set it before showing the form; later changes do
        /// not reload the player.
        /// </summary>
        public string sFilePath = "";

        public MediaPlayer()
        {
            this.InitializeComponent();
        }

        private void MediaPlayer_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Stops playback while the control still exists, before the form disposes it.
                this.axWindowsMediaPlayer1.close();
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Error, please email support@voiptester.example with this error [" + exception.ToString() + "]", "PrileDor Quick VoIP Tester - QVT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void MediaPlayer_Load(object sender, EventArgs e)
        {
            try
            {
                this.axWindowsMediaPlayer1.URL = this.sFilePath;
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Error PrileDor SIP/VoIP Tester [" + exception.ToString() + "]", "PrileDor Quick VoIP Tester - QVT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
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

        /// <summary>
        /// OcxState is set between BeginInit and EndInit so the ActiveX control starts with its
        /// saved state.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MediaPlayer));
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            ((ISupportInitialize) this.axWindowsMediaPlayer1).BeginInit();
            base.SuspendLayout();
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new Point(5, 8);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = (AxHost.State) resources.GetObject("axWindowsMediaPlayer1.OcxState");
            this.axWindowsMediaPlayer1.Size = new Size(197, 222);
            this.axWindowsMediaPlayer1.TabIndex = 4;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(208, 236);
            base.Controls.Add(this.axWindowsMediaPlayer1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MediaPlayer";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Play Recording";
            base.FormClosing += new FormClosingEventHandler(this.MediaPlayer_FormClosing);
            base.Load += new EventHandler(this.MediaPlayer_Load);
            ((ISupportInitialize) this.axWindowsMediaPlayer1).EndInit();
            base.ResumeLayout(false);
        }
    }
}
