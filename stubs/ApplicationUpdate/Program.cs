// Stand-in for ApplicationUpdate.exe, the maker's separate updater that Form1.robUpgrade_Click starts
// from the current folder: no update server exists here, so it says so and exits.
using System;
using System.Windows.Forms;

namespace ApplicationUpdate
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Console.WriteLine("No update server can be reached.");
            MessageBox.Show("No update server can be reached.", "PrileDor Quick VoIP Tester - QVT Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }
}
