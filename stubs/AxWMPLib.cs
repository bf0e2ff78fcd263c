// SKELETON (to be replaced): stand-in for the Windows Media Player ActiveX control.
using System.Windows.Forms;
using System.ComponentModel;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        public AxHost.State OcxState;
        public string URL = "";
        public void close() { }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
