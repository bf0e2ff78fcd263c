// SKELETON: to be written.
using System.Windows.Forms;

namespace AllaZa
{
    public class ChildCallRecords : Form { public ListBox lbCallRecords = new ListBox(); }
}
