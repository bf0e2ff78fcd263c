// SKELETON: to be written.
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace AllaZa
{
    public class ChildResults : Form
    {
        public ListView lvChannels = new ListView(); public ListView lsvNetworkPoints = new ListView();
        public ListBox lbFinalCallResultTotals = new ListBox(); public ListBox lstRTPVOICEIntervals = new ListBox();
        public TextBox txtTips = new TextBox(); public Chart chart1 = new Chart(); public Chart chart2 = new Chart();
        public Label lblTCP = new Label(), lblCNA = new Label(), lblCA = new Label(), lblTCPCPM = new Label(), lblCNACPM = new Label(), lblCACPM = new Label();
        public int[] arrTotalCalls = new int[60], arrTotalCallsNotAnswered = new int[60], arrTotalCallsAnswered = new int[60], arrTotalCallsCPM = new int[60], arrTotalCallsNotAnsweredCPM = new int[60], arrTotalCallsAnsweredCPM = new int[60];
        public bool bHelpButtonPressed = false;
        public int[] FillArray(int[] arr, int iValue) { return arr; }
        public int[] FillArrayCPM(int[] arr, int iValue) { return arr; }
        public void GraphCallRecordsStatusInfo() { }
        public void GraphCallsPerMinute() { }
    }
}
