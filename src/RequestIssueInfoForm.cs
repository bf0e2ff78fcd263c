// SKELETON: to be written.
using System.Windows.Forms;

namespace AllaZa
{
    public class RequestIssueInfoForm : Form { public string sEmailAddress = ""; public string sDescription = ""; }
}
