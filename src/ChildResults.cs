namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;

    public class ChildResults : Form
    {
        private const int HISTORY_SECONDS = 60;
        private const int HISTORY_MINUTES = 60;
        private IContainer components = null;
        public ListView lvChannels;
        private ColumnHeader chChannel;
        private ColumnHeader chStatus;
        private ColumnHeader chOnTime;
        private ColumnHeader chDelayed;
        private ColumnHeader chBadSequence;
        private ColumnHeader chGood;
        public ListView lsvNetworkPoints;
        private ColumnHeader chNetworkPoint;
        private ColumnHeader chRoundTrip;
        public ListBox lbFinalCallResultTotals;
        public ListBox lstRTPVOICEIntervals;
        public TextBox txtTips;
        public Chart chart1;
        public Chart chart2;
        private Chart chart3;
        private Chart chart4;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        public Label lblTCP;
        public Label lblCA;
        public Label lblCNA;
        public Label lblTCPCPM;
        public Label lblCACPM;
        public Label lblCNACPM;
        private Button bHelp;
        /// <summary>
        /// Each array keeps the length of its history, because FillArray and FillArrayCPM always
        /// return arrays of that length.
        /// </summary>
        public int[] arrTotalCalls = new int[HISTORY_SECONDS];
        public int[] arrTotalCallsNotAnswered = new int[HISTORY_SECONDS];
        public int[] arrTotalCallsAnswered = new int[HISTORY_SECONDS];
        public int[] arrTotalCallsCPM = new int[HISTORY_MINUTES];
        public int[] arrTotalCallsNotAnsweredCPM = new int[HISTORY_MINUTES];
        public int[] arrTotalCallsAnsweredCPM = new int[HISTORY_MINUTES];
        public bool bHelpButtonPressed = false;

        public ChildResults()
        {
            this.InitializeComponent();
        }

        /// <summary>The last 60 seconds, oldest first, with iValue as the newest.</summary>
        public int[] FillArray(int[] arr, int iValue)
        {
            return AddNewest(arr, iValue, HISTORY_SECONDS);
        }

        /// <summary>The last 60 minutes, oldest first, with iValue as the newest.</summary>
        public int[] FillArrayCPM(int[] arr, int iValue)
        {
            return AddNewest(arr, iValue, HISTORY_MINUTES);
        }

        /// <summary>
        /// Returns a new array, so the caller must store the result. For a 60-long arr, 59 values
        /// are kept: arr[1..59] move to [0..58] and iValue goes to [59]. A 3-long arr lands at
        /// [56..58], with zeros before it. An empty arr leaves only iValue.
        /// </summary>
        private static int[] AddNewest(int[] arr, int iValue, int iLength)
        {
            int[] arrNew = new int[iLength];
            int iKeep = Math.Min(arr.Length, iLength - 1);
            Array.Copy(arr, arr.Length - iKeep, arrNew, iLength - 1 - iKeep, iKeep);
            arrNew[iLength - 1] = iValue;
            return arrNew;
        }

        public void GraphCallRecordsStatusInfo()
        {
            GraphCalls(this.chart3, this.arrTotalCalls, this.arrTotalCallsAnswered, this.arrTotalCallsNotAnswered);
        }

        public void GraphCallsPerMinute()
        {
            GraphCalls(this.chart4, this.arrTotalCallsCPM, this.arrTotalCallsAnsweredCPM, this.arrTotalCallsNotAnsweredCPM);
        }

        /// <summary>
        /// Series 0, 1 and 2 are Total, Answered and Not Answered, in the order InitializeComponent
        /// adds them. Each array index becomes an x position, so the oldest value is drawn on the
        /// left.
        /// </summary>
        private void GraphCalls(Chart chart, int[] arrTotal, int[] arrAnswered, int[] arrNotAnswered)
        {
            try
            {
                chart.Series[0].Points.DataBindY(arrTotal);
                chart.Series[1].Points.DataBindY(arrAnswered);
                chart.Series[2].Points.DataBindY(arrNotAnswered);
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Error, please email support@voiptester.example with this error [" + exception.ToString() + "]", "PrileDor Quick VoIP Tester - QVT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void bHelp_Click(object sender, EventArgs e)
        {
            // The flag is only set here and is never cleared in this class.
            this.bHelpButtonPressed = true;
        }

        /// <summary>
        /// Mono does not raise a shown MDI child above the other screens, as Windows does, and Call Records stays
        /// open behind it; so the others go to the back when the screen is shown again.
        /// </summary>
        private void ChildResults_VisibleChanged(object sender, EventArgs e)
        {
            // The Visible check skips hiding, and an MDI parent is needed before there are other
            // children to send back.
            if (base.Visible && (base.MdiParent != null))
            {
                foreach (Form fChild in base.MdiParent.MdiChildren)
                {
                    if (fChild != this)
                    {
                        fChild.SendToBack();
                    }
                }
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

        private static Series NewSeries(string sName, SeriesChartType sctType, Color cColor)
        {
            Series series = new Series();
            series.Name = sName;
            series.ChartType = sctType;
            series.Color = cColor;
            return series;
        }

        private static Label NewLabel(string sName, string sText, Point pLocation, Color cColor)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.ForeColor = cColor;
            label.Location = pLocation;
            label.Name = sName;
            label.Text = sText;
            return label;
        }

        private void InitializeComponent()
        {
            this.lvChannels = new ListView();
            this.chChannel = new ColumnHeader();
            this.chStatus = new ColumnHeader();
            this.chOnTime = new ColumnHeader();
            this.chDelayed = new ColumnHeader();
            this.chBadSequence = new ColumnHeader();
            this.chGood = new ColumnHeader();
            this.lsvNetworkPoints = new ListView();
            this.chNetworkPoint = new ColumnHeader();
            this.chRoundTrip = new ColumnHeader();
            this.lbFinalCallResultTotals = new ListBox();
            this.lstRTPVOICEIntervals = new ListBox();
            this.txtTips = new TextBox();
            this.chart1 = new Chart();
            this.chart2 = new Chart();
            this.chart3 = new Chart();
            this.chart4 = new Chart();
            this.bHelp = new Button();
            base.SuspendLayout();
            this.chChannel.Text = "Channel";
            this.chChannel.Width = 65;
            this.chStatus.Text = "Status";
            this.chStatus.Width = 130;
            this.chOnTime.Text = "On Time";
            this.chOnTime.Width = 60;
            this.chDelayed.Text = "Delayed";
            this.chDelayed.Width = 60;
            this.chBadSequence.Text = "Bad Sequence";
            this.chBadSequence.Width = 95;
            this.chGood.Text = "% Good";
            this.chGood.Width = 60;
            this.lvChannels.Columns.AddRange(new ColumnHeader[] { this.chChannel, this.chStatus, this.chOnTime, this.chDelayed, this.chBadSequence, this.chGood });
            this.lvChannels.FullRowSelect = true;
            this.lvChannels.GridLines = true;
            this.lvChannels.Location = new Point(5, 5);
            this.lvChannels.Name = "lvChannels";
            this.lvChannels.Size = new Size(485, 165);
            this.lvChannels.View = View.Details;
            this.chNetworkPoint.Text = "Network Point";
            this.chNetworkPoint.Width = 370;
            this.chRoundTrip.Text = "Round Trip ms";
            this.chRoundTrip.Width = 95;
            this.lsvNetworkPoints.Columns.AddRange(new ColumnHeader[] { this.chNetworkPoint, this.chRoundTrip });
            this.lsvNetworkPoints.GridLines = true;
            this.lsvNetworkPoints.Location = new Point(5, 175);
            this.lsvNetworkPoints.Name = "lsvNetworkPoints";
            this.lsvNetworkPoints.Size = new Size(485, 165);
            this.lsvNetworkPoints.View = View.Details;
            this.chart1.Location = new Point(495, 5);
            this.chart1.Name = "chart1";
            this.chart1.Series.Add(NewSeries("Default", SeriesChartType.Pie, Color.Empty));
            this.chart1.Size = new Size(270, 165);
            this.chart1.Text = "Call Results";
            this.label1 = NewLabel("label1", "Call Result Totals", new Point(770, 5), Color.Black);
            this.lbFinalCallResultTotals.Location = new Point(770, 22);
            this.lbFinalCallResultTotals.Name = "lbFinalCallResultTotals";
            this.lbFinalCallResultTotals.Size = new Size(225, 147);
            this.chart2.Location = new Point(495, 175);
            this.chart2.Name = "chart2";
            this.chart2.Series.Add(NewSeries("Default", SeriesChartType.Column, Color.Empty));
            this.chart2.Size = new Size(270, 165);
            this.chart2.Text = "RTP/Voice Packets";
            this.label2 = NewLabel("label2", "RTP/Voice Packets and MOS", new Point(770, 175), Color.Black);
            this.lstRTPVOICEIntervals.Location = new Point(770, 192);
            this.lstRTPVOICEIntervals.Name = "lstRTPVOICEIntervals";
            this.lstRTPVOICEIntervals.Size = new Size(225, 147);
            this.chart3.Location = new Point(5, 345);
            this.chart3.Name = "chart3";
            this.chart3.Series.Add(NewSeries("Total Calls", SeriesChartType.Line, Color.RoyalBlue));
            this.chart3.Series.Add(NewSeries("Calls Answered", SeriesChartType.Line, Color.SeaGreen));
            this.chart3.Series.Add(NewSeries("Calls Not Answered", SeriesChartType.Line, Color.Crimson));
            this.chart3.Size = new Size(385, 150);
            this.chart3.Text = "Calls Per Second (last 60 seconds)";
            this.chart4.Location = new Point(395, 345);
            this.chart4.Name = "chart4";
            this.chart4.Series.Add(NewSeries("Total Calls", SeriesChartType.Line, Color.RoyalBlue));
            this.chart4.Series.Add(NewSeries("Calls Answered", SeriesChartType.Line, Color.SeaGreen));
            this.chart4.Series.Add(NewSeries("Calls Not Answered", SeriesChartType.Line, Color.Crimson));
            this.chart4.Size = new Size(385, 150);
            this.chart4.Text = "Calls Per Minute (last 60 minutes)";
            this.label3 = NewLabel("label3", "Total:", new Point(5, 500), Color.RoyalBlue);
            this.lblTCP = NewLabel("lblTCP", "0", new Point(45, 500), Color.Black);
            this.label4 = NewLabel("label4", "Answered:", new Point(95, 500), Color.SeaGreen);
            this.lblCA = NewLabel("lblCA", "0", new Point(160, 500), Color.Black);
            this.label5 = NewLabel("label5", "Not Answered:", new Point(210, 500), Color.Crimson);
            this.lblCNA = NewLabel("lblCNA", "0", new Point(300, 500), Color.Black);
            this.label6 = NewLabel("label6", "Total:", new Point(395, 500), Color.RoyalBlue);
            this.lblTCPCPM = NewLabel("lblTCPCPM", "0", new Point(435, 500), Color.Black);
            this.label7 = NewLabel("label7", "Answered:", new Point(485, 500), Color.SeaGreen);
            this.lblCACPM = NewLabel("lblCACPM", "0", new Point(550, 500), Color.Black);
            this.label8 = NewLabel("label8", "Not Answered:", new Point(600, 500), Color.Crimson);
            this.lblCNACPM = NewLabel("lblCNACPM", "0", new Point(690, 500), Color.Black);
            this.txtTips.Location = new Point(785, 345);
            this.txtTips.Multiline = true;
            this.txtTips.Name = "txtTips";
            this.txtTips.ReadOnly = true;
            this.txtTips.Size = new Size(210, 120);
            this.txtTips.Text = "Tip: press Start Outbound Calls in the quick access bar to place test calls. The Settings tab sets the number to call, the address and the channels.";
            this.bHelp.Location = new Point(785, 470);
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new Size(210, 45);
            this.bHelp.Text = "Help";
            this.bHelp.Click += new EventHandler(this.bHelp_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(1000, 560);
            base.Controls.AddRange(new Control[] { this.lvChannels, this.lsvNetworkPoints, this.chart1, this.label1, this.lbFinalCallResultTotals, this.chart2, this.label2, this.lstRTPVOICEIntervals, this.chart3, this.chart4, this.label3, this.lblTCP, this.label4, this.lblCA, this.label5, this.lblCNA, this.label6, this.lblTCPCPM, this.label7, this.lblCACPM, this.label8, this.lblCNACPM, this.txtTips, this.bHelp });
            base.ControlBox = false;
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Name = "ChildResults";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "Results";
            base.VisibleChanged += new EventHandler(this.ChildResults_VisibleChanged);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
