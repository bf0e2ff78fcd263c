// SKELETON: to be written.
using System.Windows.Forms;

namespace AllaZa
{
    public class ChildSettings : Form { public Button bUpdateSettings = new Button(); public Label lblButtonMessage = new Label(); }
}
