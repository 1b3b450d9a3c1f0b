/*
 * Drives a DesignerForm through the panel's raised mouse, key and drag-drop events, then checks
 * what the designer's report, selection, toolbox and explorer hold afterwards. Each test builds
 * its own form in a using block, so nothing carries over between tests. Controls are placed in
 * band coordinates with the form's Add, Drag and Click helpers and are read back from the report's
 * sections. Selections are compared through Selected_pm, so the order in which controls were
 * picked does not matter.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    /// <summary>Adding controls with the toolbox and selecting them, through the panel's own mouse, key and drop handlers.</summary>
    public class SurfaceAddSelectTests
    {
        /// <summary>
        /// Sorting the site names makes the result independent of selection order. When the section
        /// itself is selected, its name, such as "Detail", appears here.
        /// </summary>
        private static string[] Selected_pm(DesignerForm f)
        {
            return f.Designer.GetSelection.Cast<System.ComponentModel.IComponent>().Select(c => c.Site.Name).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Walks every toolbox item except Chart and lays the drags out four to a row: item i
        /// starts at x = 10 + (i % 4) * 140 and y = 10 + (i / 4) * 45, so i = 5 starts at (150,
        /// 55). Cross-section tools are dragged from Detail into PageFooter rather than within
        /// Detail.
        /// </summary>
        [Fact]
        public void EachToolButTheChart_AddsItsControlByPressAndDrag_AndSelectsIt()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                int i = 0;
                foreach (ToolboxItem tool in f.Toolbox.Items.Cast<ToolboxItem>().Where(t => t.DisplayName != "Chart").ToArray())
                {
                    f.Toolbox.SelectedItem = tool;
                    int x = 10 + (i % 4) * 140, y = 10 + (i / 4) * 45;
                    bool crossSection = tool.DisplayName.StartsWith("CrossSection");
                    if (crossSection)
                    {
                        f.Drag("Detail", x, y, x + 30, 20, "PageFooter");
                    }
                    else
                    {
                        f.Drag("Detail", x, y, x + 100, y + 30);
                    }
                    // Cross-section controls are held in the report's own collection rather than
                    // in a section, so the newest one is taken from there; any other tool's
                    // control is the last one in Detail.
                    obtaDexControl added = crossSection ? f.Designer.Report.CrossSectionControls.Cast<obtaDexControl>().Last() : detail.Controls[detail.Controls.Count - 1];
                    Assert.Equal(tool.TypeName, added.GetType().FullName);
                    Assert.Same(added, f.Designer.GetSelection[0]);
                    // Placing a control clears the toolbox selection, which is why each pass sets
                    // it again.
                    Assert.Null(f.Toolbox.SelectedItem);
                    if (crossSection)
                    {
                        CrossSectionControl cs = (CrossSectionControl)added;
                        Assert.Same(detail, cs.StartSection);
                        Assert.Same(f.Designer.Report.Sections["PageFooter"], cs.EndSection);
                        Assert.Equal(20f, cs.EndPointY);
                    }
                    i++;
                }
                // Ten ordinary controls and two cross-section ones. The explorer node at
                // Nodes[0].Nodes[1] is expected to hold one child per Detail control.
                Assert.Equal(10, detail.Controls.Count);
                Assert.Equal(2, f.Designer.Report.CrossSectionControls.Count);
                Assert.Equal(10, f.Designer.ReportExplorer.Nodes[0].Nodes[1].Nodes.Count);
            }
        }

        /// <summary>
        /// OnDragOver and then OnDragDrop get the same event args, so the effect read back is the
        /// one both handlers left. A serialized toolbox item and a "DataField." string each add a
        /// 72 by 24 control at the snapped drop point: (8, 10) becomes (12, 12) and (100, 50)
        /// becomes (102, 54). A field name with a further dot is refused with None and adds
        /// nothing.
        /// </summary>
        [Fact]
        public void DroppingAToolboxItemOrADataField_AddsA72x24Control()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                Point body = f.Band("Detail").TranslatePoint;
                Func<object, int, int, DragDropEffects> drop = (data, x, y) =>
                {
                    // A band point is shifted by the Detail band's TranslatePoint and then
                    // converted to screen coordinates, which is what DragEventArgs carries.
                    Point s = f.Panel.PointToScreen(new Point(body.X + x, body.Y + y));
                    // A plain string is wrapped in a DataObject, while a serialized toolbox item
                    // that is already an IDataObject is passed through unchanged.
                    DragEventArgs e = new DragEventArgs(data as IDataObject ?? new DataObject(data), 0, s.X, s.Y, DragDropEffects.All, DragDropEffects.None);
                    f.Raise("OnDragOver", e);
                    f.Raise("OnDragDrop", e);
                    return e.Effect;
                };
                // The caller's toolbox selects the item it starts dragging.
                f.Tool("CheckBox");
                Assert.Equal(DragDropEffects.All, drop(f.Toolbox.SerializeToolboxItem((ToolboxItem)f.Toolbox.SelectedItem), 8, 10));
                Assert.Equal(DragDropEffects.All, drop("DataField.Amount", 100, 50));
                Assert.Equal(DragDropEffects.None, drop("DataField.A.B", 200, 50));

                Assert.Equal(2, detail.Controls.Count);
                Assert.IsType<obtaDexCheckBox>(detail.Controls[0]);
                Assert.Equal(new RectangleF(12, 12, 72, 24), detail.Controls[0].Bounds);
                obtaDexTextBox field = Assert.IsType<obtaDexTextBox>(detail.Controls[1]);
                // The text after "DataField." becomes the text box's DataField.
                Assert.Equal("Amount", field.DataField);
                Assert.Equal(new RectangleF(102, 54, 72, 24), field.Bounds);
                Assert.Same(field, f.Designer.GetSelection[0]);
            }
        }

        [Fact]
        public void AddingRules_SixPixelSnap_ZeroSizeAddsNothing_ClampedAtTheBandsLeftAndTop()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                // Both corners round up to the 6-pixel grid.
                f.Add("Label", "Detail", 8, 7, 108, 37);
                // Worked: (8, 7) rounds up to (12, 12) and (108, 37) rounds up to (108, 42), which
                // gives a 96 by 30 label.
                Assert.Equal(new RectangleF(12, 12, 96, 30), detail.Controls[0].Bounds);

                // A press and release without a move, or a drag with no width, adds nothing.
                f.Tool("Label");
                f.Click("Detail", 300, 60);
                f.Tool("Label");
                // Start and end share x = 300, so this drag has height but no width.
                f.Drag("Detail", 300, 60, 300, 120);
                Assert.Equal(1, detail.Controls.Count);

                // Pulled up out of the body, the new control stops at the band's top.
                f.Tool("Label");
                f.Mouse("Down", "Detail", 430, 40);
                f.Mouse("Move", "Detail", 400, 0);
                f.Mouse("Move", "Detail", 390, -30);
                f.Mouse("Up", "Detail", 390, -30);
                // The top is clamped to 0, and the bottom rounds up from the press at 40 to 42, so
                // the height is 42. The right edge, 432, is the press x of 430 rounded up.
                Assert.Equal(new RectangleF(402, 0, 30, 42), detail.Controls[1].Bounds);

                // With the margin shown, a drag started left of the report's body starts at its left edge.
                f.Designer.Report.ShowMargin = true;
                f.Add("Label", "Detail", 8, 150, 128, 180);
                // The drag starts at x 8, yet the left lands at 0 with a width of 120. The top and
                // bottom, 150 and 180, are already on the grid and stay.
                Assert.Equal(new RectangleF(0, 150, 120, 30), detail.Controls[2].Bounds);
            }
        }

        /// <summary>
        /// The labels are placed at (8, 10), (200, 10) and (8, 100) and are named Label1 to Label3
        /// in that order.
        /// </summary>
        [Fact]
        public void ClickShiftClickAndRubberBand_SelectControls_AndTellTheCaller()
        {
            using (DesignerForm f = new DesignerForm())
            {
                int raised = 0;
                f.Designer.SelectionChanged += delegate { raised++; };
                foreach (Point p in new[] { new Point(8, 10), new Point(200, 10), new Point(8, 100) })
                {
                    f.Add("Label", "Detail", p.X, p.Y, p.X + 100, p.Y + 30);
                }

                // Resetting the counter after the adds means only the clicks below are counted.
                raised = 0;
                f.Click("Detail", 40, 20);
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
                Assert.True(raised > 0);

                f.Click("Detail", 40, 110, modifiers: Keys.Shift);
                Assert.Equal(new[] { "Label1", "Label3" }, Selected_pm(f));
                Assert.Equal(2, f.Designer.SelectedControlCount);

                // A band from an empty spot across Label1 and Label2.
                f.Drag("Detail", 4, 60, 400, 20);
                // The band spans y 20 to 60, so it misses Label3 at y 100. A band without Shift
                // replaces the earlier selection.
                Assert.Equal(new[] { "Label1", "Label2" }, Selected_pm(f));
                Assert.Equal(2, f.Designer.SelectedControlCount);

                // Scrolled right, Label1's left end lies under the ruler: a click there is the ruler's, not Label1's.
                f.Click("Detail", 40, 110);
                // Narrowing the form brings up the panel's horizontal scroll bar. DoEvents lets
                // the resize be handled before the bar is looked up.
                f.Form.Width = 700;
                Application.DoEvents();
                HScrollBar bar = f.Panel.Controls.OfType<HScrollBar>().Single();
                bar.Value = 40;
                // Setting Value does not raise Scroll, so the protected OnScroll is invoked
                // through reflection to make the panel take the new offset.
                typeof(ScrollBar).GetMethod("OnScroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, 40) });
                // A null band means panel coordinates. At x 10 the click is on the ruler and
                // Label3 stays selected; at x 30 it hits Label1.
                f.Click(null, 10, f.Band("Detail").BodyTop + 20);
                Assert.Equal(new[] { "Label3" }, Selected_pm(f));
                f.Click(null, 30, f.Band("Detail").BodyTop + 20);
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
            }
        }

        /// <summary>
        /// An empty click at (400, 150) selects the Detail section itself. Tab then steps to Label1
        /// and Label2, and Shift+Tab steps back, with one control selected at each step.
        /// </summary>
        [Fact]
        public void TabAndShiftTab_WalkTheBandsControls()
        {
            using (DesignerForm f = new DesignerForm())
            {
                foreach (int x in new[] { 8, 200 })
                {
                    f.Add("Label", "Detail", x, 10, x + 100, 40);
                }
                f.Click("Detail", 400, 150);
                Assert.Equal(new[] { "Detail" }, Selected_pm(f));

                f.Press(Keys.Tab);
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
                f.Press(Keys.Tab);
                Assert.Equal(new[] { "Label2" }, Selected_pm(f));
                f.Press(Keys.Tab | Keys.Shift);
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
                Assert.Equal(1, f.Designer.SelectedControlCount);
            }
        }

        [Fact]
        public void AControlPickedInTheExplorer_AndTheReportTab_AreSelected()
        {
            using (DesignerForm f = new DesignerForm())
            {
                f.Add("TextBox", "PageHeader", 8, 6, 108, 30);
                f.Click("Detail", 400, 150);

                // Setting SelectedNode on this explorer path selects the text box added to
                // PageHeader on the surface as well.
                f.Designer.ReportExplorer.SelectedNode = f.Designer.ReportExplorer.Nodes[0].Nodes[0].Nodes[0];
                Assert.Equal(new[] { "TextBox1" }, Selected_pm(f));
                Assert.Equal(1, f.Designer.SelectedControlCount);

                // The small square at the top left.
                f.Mouse("Down", null, 8, 8);
                // Pressing there selects the report object itself, which counts as zero selected
                // controls.
                Assert.Same(f.Designer.Report, f.Designer.GetSelection.Single());
                Assert.Equal(0, f.Designer.SelectedControlCount);
            }
        }
    }
}
