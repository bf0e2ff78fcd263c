using System.Drawing;
using System.Reflection;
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

        [Fact]
        public void ClickOnTheSettingsTabHeaderOpensTheSettingsScreen()
        {
            using (TestForm1 form = new TestForm1())
            {
                form.Show();
                TestForm1.Pump(() => false, 500);
                Ribbon ribbon = (Ribbon)form.Field("ribbon1");
                Assert.Equal("Settings", ribbon.Tabs[3].Text);
                // The headers are drawn from TabsMargin, left to right, each its text's width plus 16, 2 apart.
                int iX = ribbon.TabsMargin.Left;
                for (int iTab = 0; iTab < 3; iTab++)
                {
                    iX += TextRenderer.MeasureText(ribbon.Tabs[iTab].Text, ribbon.Font).Width + 18;
                }
                iX += TextRenderer.MeasureText("Settings", ribbon.Font).Width / 2 + 8;
                MethodInfo miClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                miClick.Invoke(ribbon, new object[] { new MouseEventArgs(MouseButtons.Left, 1, iX, ribbon.TabsMargin.Top + 10, 0) });
                ChildSettings pSettings = (ChildSettings)form.Field("pChildSettings");
                Assert.True(TestForm1.Pump(() => pSettings.Visible, 5000));
                Assert.Same(form, pSettings.MdiParent);
                form.Close();
            }
        }
    }
}
