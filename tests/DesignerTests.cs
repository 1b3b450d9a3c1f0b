/*
 * Checks the designer's state right after InitializeDesigner. It covers the three default
 * sections, both the report and the section designers, the explorer tree's names, and how
 * selection and a section's height reach the band designers on the panel. Each test works on a new
 * shown DesignerForm.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    public class DesignerStartTests
    {
        [Fact]
        public void InitializeDesigner_GivesANewReportWithPageHeaderDetailAndPageFooter()
        {
            using (DesignerForm f = new DesignerForm())
            {
                // The property name is used as the library spells it.
                Assert.True(f.Designer.IsIntialized);
                Assert.Equal(3, f.Designer.Report.Sections.Count);
                Assert.Equal(3, f.Panel.SectionDesigners.Count);
                TreeNode root = f.Designer.ReportExplorer.Nodes[0];
                Assert.Equal("MainReport", root.Text);
                Assert.Equal(new[] { "PageHeader", "Detail", "PageFooter" }, new[] { root.Nodes[0].Text, root.Nodes[1].Text, root.Nodes[2].Text });
            }
        }

        [Fact]
        public void SelectingASectionInTheExplorer_RaisesSelectionChanged_AndHighlightsItsBand()
        {
            using (DesignerForm f = new DesignerForm())
            {
                int raised = 0;
                f.Designer.SelectionChanged += delegate { raised++; };
                // Node 1 under the root is the Detail section in the default PageHeader, Detail,
                // PageFooter order.
                f.Designer.ReportExplorer.SelectedNode = f.Designer.ReportExplorer.Nodes[0].Nodes[1];
                Assert.True(raised > 0);
                Assert.Same(f.Designer.Report.Sections["Detail"], f.Designer.GetSelection[0]);
                // The band's highlight is only held in this private field, so it is read by
                // reflection. A selected band is SteelBlue, and the others keep
                // SystemColors.Control.
                FieldInfo band = typeof(DesignerSection).GetField("_BandBackColor_pm", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(Color.SteelBlue, band.GetValue(f.Band("Detail")));
                Assert.Equal(SystemColors.Control, band.GetValue(f.Band("PageHeader")));
            }
        }

        [Fact]
        public void ExecuteViewGrid_FlipsShowGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                bool before = f.Designer.Report.ShowGrid;
                f.Designer.Execute(CommandType.ViewGrid);
                Assert.Equal(!before, f.Designer.Report.ShowGrid);
            }
        }

        [Fact]
        public void SettingASectionHeightThroughItsDescriptor_MovesTheBandsBelow()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                int footerTop = f.Band("PageFooter").Top;
                // Going through the property descriptor runs the same path as a property grid
                // edit. The 60 added to Detail's height must push PageFooter's band down by
                // exactly 60.
                TypeDescriptor.GetProperties(detail)["Height"].SetValue(detail, detail.Height + 60f);
                Assert.Equal(footerTop + 60, f.Band("PageFooter").Top);
                // PageHeader lies above Detail, so its band must stay where it started.
                Assert.Equal(22, f.Band("PageHeader").Top);
            }
        }
    }
}
