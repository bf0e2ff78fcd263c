using System.Windows.Forms;
using Xunit;

namespace AllaZa.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensResultsAndCallRecordsBehindTheTrialCheck()
        {
            using (TestForm1 form = new TestForm1())
            {
                form.Show();
                ChildResults pResults = (ChildResults)form.Field("pChildResults");
                ChildCallRecords pRecords = (ChildCallRecords)form.Field("pChildCallRecords");
                Assert.True(TestForm1.Pump(() => pResults.Visible && pRecords.Visible, 5000));
                Assert.Same(form, pResults.MdiParent);
                Assert.Same(form, pRecords.MdiParent);
                Ribbon ribbon = (Ribbon)form.Field("ribbon1");
                Assert.True(ribbon.Visible);
                Assert.Equal(4, ribbon.Tabs.Count);
                form.Close();
            }
        }
    }
}
