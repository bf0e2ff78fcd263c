// Stand-in for AxWMPLib.AxWindowsMediaPlayer, the Windows Media Player ActiveX control that MediaPlayer
// hosts (Windows only). It shows the name of the file it was given in URL and plays nothing.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private Label lblFile = new Label();
        private string sURL = "";

        public AxWindowsMediaPlayer()
        {
            this.lblFile.Dock = DockStyle.Fill;
            this.lblFile.TextAlign = ContentAlignment.MiddleCenter;
            base.Controls.Add(this.lblFile);
        }

        /// <summary>Saved ActiveX state; MediaPlayer's resx has none, so it is null.</summary>
        public AxHost.State OcxState { get; set; }

        public string URL
        {
            get { return this.sURL; }
            set
            {
                this.sURL = value ?? "";
                this.lblFile.Text = this.sURL.Substring(this.sURL.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
            }
        }

        /// <summary>Closes the current media; nothing plays here, so there is nothing to stop.</summary>
        public void close()
        {
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
