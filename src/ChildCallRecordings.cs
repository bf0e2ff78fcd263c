namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Inbound Call Recordings screen: lists the WAV files of AppData\PrileDor\Recordings, newest first,
    /// each time it is shown; a double-click or Play opens the chosen one in MediaPlayer.
    /// </summary>
    public class ChildCallRecordings : Form
    {
        private ListBox lbRecordings;
        private Button bPlay;
        private IContainer components = null;
        /// <summary>
        /// Recordings are looked for only in this fixed folder under the user's roaming AppData.
        /// </summary>
        private string sRecordingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PrileDor", "Recordings");

        public ChildCallRecordings()
        {
            this.InitializeComponent();
        }

        private void ChildCallRecordings_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // VisibleChanged also fires when the screen is hidden, and the list is rebuilt
                // only when it is shown.
                if (!base.Visible)
                {
                    return;
                }
                // Cleared first so that showing the screen again does not add each file a second
                // time.
                this.lbRecordings.Items.Clear();
                if (Directory.Exists(this.sRecordingsFolder))
                {
                    // The extension match ignores case, so ".WAV" files are listed too; a missing
                    // folder leaves the list empty.
                    foreach (FileInfo fiRecording in new DirectoryInfo(this.sRecordingsFolder).GetFiles().Where(fi => string.Equals(fi.Extension, ".wav", StringComparison.OrdinalIgnoreCase)).OrderByDescending(fi => fi.LastWriteTime))
                    {
                        this.lbRecordings.Items.Add(fiRecording.Name);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Error, please email support@voiptester.example with this error [" + exception.ToString() + "]", "PrileDor Quick VoIP Tester - QVT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void bPlay_Click(object sender, EventArgs e)
        {
            try
            {
                // A double-click on an empty list, or Play with nothing chosen, does nothing.
                if (this.lbRecordings.SelectedItem == null)
                {
                    return;
                }
                MediaPlayer mpPlayer = new MediaPlayer();
                // The list holds bare file names, so the folder is joined back on; sFilePath is
                // set before Show.
                mpPlayer.sFilePath = Path.Combine(this.sRecordingsFolder, this.lbRecordings.SelectedItem.ToString());
                mpPlayer.Show();
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Error, please email support@voiptester.example with this error [" + exception.ToString() + "]", "PrileDor Quick VoIP Tester - QVT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Fills Form1's MDI area whenever the screen is neither minimized nor maximized; this also undoes
        /// Mono's restore of a minimized MDI child at the size of its minimized bar.
        /// </summary>
        private void ChildCallRecordings_Resize(object sender, EventArgs e)
        {
            // Bounds are set only when they differ, because setting them raises Resize again.
            if ((base.WindowState == FormWindowState.Normal) && (base.Parent != null) && (base.Bounds != base.Parent.ClientRectangle))
            {
                base.Bounds = base.Parent.ClientRectangle;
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
            this.lbRecordings = new ListBox();
            this.bPlay = new Button();
            base.SuspendLayout();
            this.lbRecordings.Dock = DockStyle.Fill;
            this.lbRecordings.FormattingEnabled = true;
            this.lbRecordings.HorizontalScrollbar = true;
            this.lbRecordings.Location = new Point(0, 0);
            this.lbRecordings.Name = "lbRecordings";
            this.lbRecordings.Size = new Size(760, 393);
            this.lbRecordings.TabIndex = 0;
            this.lbRecordings.DoubleClick += new EventHandler(this.bPlay_Click);
            this.bPlay.Dock = DockStyle.Bottom;
            this.bPlay.Location = new Point(0, 393);
            this.bPlay.Name = "bPlay";
            this.bPlay.Size = new Size(760, 27);
            this.bPlay.TabIndex = 1;
            this.bPlay.Text = "Play Recording";
            this.bPlay.UseVisualStyleBackColor = true;
            this.bPlay.Click += new EventHandler(this.bPlay_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(760, 420);
            base.Controls.Add(this.lbRecordings);
            base.Controls.Add(this.bPlay);
            base.Name = "ChildCallRecordings";
            this.Text = "Inbound Call Recordings";
            base.VisibleChanged += new EventHandler(this.ChildCallRecordings_VisibleChanged);
            base.Load += new EventHandler(this.ChildCallRecordings_Resize);
            base.Resize += new EventHandler(this.ChildCallRecordings_Resize);
            base.ResumeLayout(false);
        }
    }
}
