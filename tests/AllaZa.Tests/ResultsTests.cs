using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace AllaZa.Tests
{
    public class ResultsTests
    {
        [Fact]
        public void ResultsScreenHoldsTheCallTotalsAndTheirChartAfterACall()
        {
            using (TestForm1 form = new TestForm1())
            {
                form.Show();
                ChildResults pResults = (ChildResults)form.Field("pChildResults");
                Assert.True(TestForm1.Pump(() => pResults.Visible, 5000));
                // An empty term info is totalled as "No Response". Totals keep first-seen order:
                // "BYE - 2", then "No Response - 1".
                foreach (string sTermInfo in new string[] { "BYE", "", "BYE" })
                {
                    form.FillArrayCallTermInfo(sTermInfo);
                    form.UpdateCallTermGraph();
                    form.UpdateFinalCallStatusTotals();
                }
                // Waits until both the list and the chart hold two entries before reading them.
                Assert.True(TestForm1.Pump(() => pResults.lbFinalCallResultTotals.Items.Count == 2 && pResults.chart1.Series["Default"].Points.Count == 2, 3000));
                Assert.Equal(new object[] { "BYE - 2", "No Response - 1" }, pResults.lbFinalCallResultTotals.Items.Cast<object>());
                Assert.Equal(new string[] { "BYE", "No Response" }, pResults.chart1.Series["Default"].Points.Select(dpPoint => dpPoint.AxisLabel));
                Assert.Equal(new double[] { 2, 1 }, pResults.chart1.Series["Default"].Points.Select(dpPoint => dpPoint.YValues[0]));
                form.Close();
            }
        }

        [Fact]
        public void FillArrayKeepsSixtySecondsAndFillArrayCPMSixtyMinutesNewestLast()
        {
            using (ChildResults pResults = new ChildResults())
            {
                // Both arrays start as 60 zeros.
                Assert.Equal(new int[60], pResults.arrTotalCalls);
                Assert.Equal(new int[60], pResults.arrTotalCallsAnsweredCPM);
                int[] arrSeconds = pResults.arrTotalCalls;
                int[] arrMinutes = pResults.arrTotalCallsCPM;
                // 61 values into 60 slots: the oldest value 1 is pushed out and the newest ends
                // last, giving 2 to 61.
                for (int iValue = 1; iValue <= 61; iValue++)
                {
                    arrSeconds = pResults.FillArray(arrSeconds, iValue);
                    arrMinutes = pResults.FillArrayCPM(arrMinutes, iValue * 10);
                }
                Assert.Equal(Enumerable.Range(2, 60), arrSeconds);
                Assert.Equal(Enumerable.Range(2, 60).Select(iValue => iValue * 10), arrMinutes);
                // A fresh array filled once holds 59 zeros and then 5.
                Assert.Equal(new int[59].Concat(new int[] { 5 }), pResults.FillArray(pResults.arrTotalCallsNotAnswered, 5));
            }
        }
    }
}
