using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    /// <summary>Adding controls with the toolbox and selecting them, through the panel's own mouse, key and drop handlers.</summary>
    public class SurfaceAddSelectTests
    {
        private static void Raise_pm(Control c, string handler, EventArgs e)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        /// <summary>A mouse event at a point given in the band's body coordinates.</summary>
        private static void Mouse_pm(DesignerForm f, string what, string band, int x, int y)
        {
            Point body = f.Band(band).TranslatePoint;
            Raise_pm(f.Panel, "OnMouse" + what, new MouseEventArgs(MouseButtons.Left, what == "Move" ? 0 : 1, body.X + x, body.Y + y, 0));
        }

        private static void Drag_pm(DesignerForm f, string band, int x1, int y1, int x2, int y2, string endBand = null)
        {
            Mouse_pm(f, "Down", band, x1, y1);
            Mouse_pm(f, "Move", endBand ?? band, x2, y2);
            Mouse_pm(f, "Up", endBand ?? band, x2, y2);
        }

        private static void Click_pm(DesignerForm f, string band, int x, int y)
        {
            Drag_pm(f, band, x, y, x, y);
        }

        private static void Tool_pm(DesignerForm f, string name)
        {
            f.Toolbox.SelectedItem = f.Toolbox.Items.Cast<ToolboxItem>().First(t => t.DisplayName == name);
        }

        /// <summary>
        /// A key pressed or released on the keyboard, as Mono's X11 driver receives it: it passes through Mono's
        /// keyboard state (Control.ModifierKeys) and reaches the focused panel's WndProc.
        /// </summary>
        private static void Key_pm(Control c, bool down, Keys key)
        {
            Assembly swf = typeof(Control).Assembly;
            Type msgType = swf.GetType("System.Windows.Forms.MSG");
            object msg = Activator.CreateInstance(msgType);
            FieldInfo message = msgType.GetField("message", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            message.SetValue(msg, Enum.ToObject(message.FieldType, down ? 0x100 : 0x101));
            msgType.GetField("wParam", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(msg, (IntPtr)(int)key);
            Queue keys = new Queue();
            keys.Enqueue(msg);
            swf.GetType("System.Windows.Forms.XplatUI").GetMethod("SendInput", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { c.Handle, keys });
            Application.DoEvents();
        }

        private static void WithShift_pm(Control c, Action action)
        {
            Key_pm(c, true, Keys.ShiftKey);
            try
            {
                Assert.Equal(Keys.Shift, Control.ModifierKeys);
                action();
            }
            finally
            {
                Key_pm(c, false, Keys.ShiftKey);
            }
        }

        private static string[] Selected_pm(DesignerForm f)
        {
            return f.Designer.GetSelection.Cast<System.ComponentModel.IComponent>().Select(c => c.Site.Name).OrderBy(n => n).ToArray();
        }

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
                        Drag_pm(f, "Detail", x, y, x + 30, 20, "PageFooter");
                    }
                    else
                    {
                        Drag_pm(f, "Detail", x, y, x + 100, y + 30);
                    }
                    obtaDexControl added = crossSection ? f.Designer.Report.CrossSectionControls.Cast<obtaDexControl>().Last() : detail.Controls[detail.Controls.Count - 1];
                    Assert.Equal(tool.TypeName, added.GetType().FullName);
                    Assert.Same(added, f.Designer.GetSelection[0]);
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
                Assert.Equal(10, detail.Controls.Count);
                Assert.Equal(2, f.Designer.Report.CrossSectionControls.Count);
                Assert.Equal(10, f.Designer.ReportExplorer.Nodes[0].Nodes[1].Nodes.Count);
            }
        }

        [Fact]
        public void DroppingAToolboxItemOrADataField_AddsA72x24Control()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                Point body = f.Band("Detail").TranslatePoint;
                Func<object, int, int, DragDropEffects> drop = (data, x, y) =>
                {
                    Point s = f.Panel.PointToScreen(new Point(body.X + x, body.Y + y));
                    DragEventArgs e = new DragEventArgs(data as IDataObject ?? new DataObject(data), 0, s.X, s.Y, DragDropEffects.All, DragDropEffects.None);
                    Raise_pm(f.Panel, "OnDragOver", e);
                    Raise_pm(f.Panel, "OnDragDrop", e);
                    return e.Effect;
                };
                // The caller's toolbox selects the item it starts dragging.
                Tool_pm(f, "CheckBox");
                Assert.Equal(DragDropEffects.All, drop(f.Toolbox.SerializeToolboxItem((ToolboxItem)f.Toolbox.SelectedItem), 8, 10));
                Assert.Equal(DragDropEffects.All, drop("DataField.Amount", 100, 50));
                Assert.Equal(DragDropEffects.None, drop("DataField.A.B", 200, 50));

                Assert.Equal(2, detail.Controls.Count);
                Assert.IsType<obtaDexCheckBox>(detail.Controls[0]);
                Assert.Equal(new RectangleF(12, 12, 72, 24), detail.Controls[0].Bounds);
                obtaDexTextBox field = Assert.IsType<obtaDexTextBox>(detail.Controls[1]);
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
                Tool_pm(f, "Label");
                Drag_pm(f, "Detail", 8, 7, 108, 37);
                Assert.Equal(new RectangleF(12, 12, 96, 30), detail.Controls[0].Bounds);

                // A press and release without a move, or a drag with no width, adds nothing.
                Tool_pm(f, "Label");
                Click_pm(f, "Detail", 300, 60);
                Tool_pm(f, "Label");
                Drag_pm(f, "Detail", 300, 60, 300, 120);
                Assert.Equal(1, detail.Controls.Count);

                // Pulled up out of the body, the new control stops at the band's top.
                Tool_pm(f, "Label");
                Mouse_pm(f, "Down", "Detail", 430, 40);
                Mouse_pm(f, "Move", "Detail", 400, 0);
                Mouse_pm(f, "Move", "Detail", 390, -30);
                Mouse_pm(f, "Up", "Detail", 390, -30);
                Assert.Equal(new RectangleF(402, 0, 30, 42), detail.Controls[1].Bounds);

                // With the margin shown, a drag started left of the report's body starts at its left edge.
                f.Designer.Report.ShowMargin = true;
                Tool_pm(f, "Label");
                Drag_pm(f, "Detail", 8, 150, 128, 180);
                Assert.Equal(new RectangleF(0, 150, 120, 30), detail.Controls[2].Bounds);
            }
        }

        [Fact]
        public void ClickShiftClickAndRubberBand_SelectControls_AndTellTheCaller()
        {
            using (DesignerForm f = new DesignerForm())
            {
                int raised = 0;
                f.Designer.SelectionChanged += delegate { raised++; };
                foreach (Point p in new[] { new Point(8, 10), new Point(200, 10), new Point(8, 100) })
                {
                    Tool_pm(f, "Label");
                    Drag_pm(f, "Detail", p.X, p.Y, p.X + 100, p.Y + 30);
                }

                raised = 0;
                Click_pm(f, "Detail", 40, 20);
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
                Assert.True(raised > 0);

                WithShift_pm(f.Panel, () => Click_pm(f, "Detail", 40, 110));
                Assert.Equal(new[] { "Label1", "Label3" }, Selected_pm(f));
                Assert.Equal(2, f.Designer.SelectedControlCount);

                // A band from an empty spot across Label1 and Label2.
                Drag_pm(f, "Detail", 4, 60, 400, 20);
                Assert.Equal(new[] { "Label1", "Label2" }, Selected_pm(f));
                Assert.Equal(2, f.Designer.SelectedControlCount);
            }
        }

        [Fact]
        public void TabAndShiftTab_WalkTheBandsControls()
        {
            using (DesignerForm f = new DesignerForm())
            {
                foreach (int x in new[] { 8, 200 })
                {
                    Tool_pm(f, "Label");
                    Drag_pm(f, "Detail", x, 10, x + 100, 40);
                }
                Click_pm(f, "Detail", 400, 150);
                Assert.Equal(new[] { "Detail" }, Selected_pm(f));

                Key_pm(f.Panel, true, Keys.Tab);
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
                Key_pm(f.Panel, true, Keys.Tab);
                Assert.Equal(new[] { "Label2" }, Selected_pm(f));
                WithShift_pm(f.Panel, () => Key_pm(f.Panel, true, Keys.Tab));
                Assert.Equal(new[] { "Label1" }, Selected_pm(f));
                Assert.Equal(1, f.Designer.SelectedControlCount);
            }
        }

        [Fact]
        public void AControlPickedInTheExplorer_AndTheReportTab_AreSelected()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Tool_pm(f, "TextBox");
                Drag_pm(f, "PageHeader", 8, 6, 108, 30);
                Click_pm(f, "Detail", 400, 150);

                f.Designer.ReportExplorer.SelectedNode = f.Designer.ReportExplorer.Nodes[0].Nodes[0].Nodes[0];
                Assert.Equal(new[] { "TextBox1" }, Selected_pm(f));
                Assert.Equal(1, f.Designer.SelectedControlCount);

                // The small square at the top left.
                Raise_pm(f.Panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 8, 8, 0));
                Assert.Same(f.Designer.Report, f.Designer.GetSelection.Single());
                Assert.Equal(0, f.Designer.SelectedControlCount);
            }
        }
    }
}
