// SKELETON: to be written.
using System.Windows.Forms;

namespace AllaZa
{
    public class frmSubmittingRequestPleaseWait : Form { }
}
