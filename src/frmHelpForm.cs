// SKELETON: to be written.
using System.Windows.Forms;

namespace AllaZa
{
    public class frmHelpForm : Form { public Form1 objMainForm; }
}
