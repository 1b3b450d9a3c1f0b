/*
 * Drives a DesignerForm through its band and control context menus, mouse drags and Execute
 * commands, then checks section order, band layout, rendered pixels, menu texts and script stubs.
 * The form's dialogs and message box are replaced by CallerDialog and MessageBoxRecorder, which go
 * into the DesignerForm constructor, so each test chooses what a dialog returns. Most tests follow
 * the same helper path: right-click to open a menu, click an item and drain the message loop, then
 * assert. Private bitmaps and a private double-click handler are reached through reflection.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    public class BandsDialogsTests
    {
        // The caller's dialogs: ShowDialogEx puts in the values the test chose and returns OK.
        private sealed class CallerDialog : IGroupOrderDialog, IPageSetupDialog, IFormatBorderDialog, IRTFEditorDialog
        {
            /// <summary>
            /// Set by each test; it can be swapped between dialog runs, as the reorder test does,
            /// because ShowDialogEx reads it on every call.
            /// </summary>
            internal Action<CallerDialog> Choose;
            public Section[] GroupList { get; set; }
            public PageSettings PageSetting { get; set; }
            public Border Border { get; set; }
            public string RtfText { get; set; }
            public DialogResult ShowDialogEx() { Choose(this); return DialogResult.OK; }
        }

        private sealed class MessageBoxRecorder
        {
            internal string Text;
            /// <summary>
            /// Keeps only the last text shown and answers OK, so callers go on as if the user had
            /// confirmed.
            /// </summary>
            public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { Text = text; return DialogResult.OK; }
        }

        // Right-click at (x, y) of the panel and the context menu item the panel then shows, by its text.
        private static MenuItem RightClick(DesignerForm f, int x, int y, string text)
        {
            f.Click(null, x, y, MouseButtons.Right);
            // Searches the top-level items and their direct submenu items, one level deep; First
            // throws when no item has the text, which fails the test.
            return f.Panel.ContextMenu.MenuItems.Cast<MenuItem>().SelectMany(m => new[] { m }.Concat(m.MenuItems.Cast<MenuItem>())).First(m => m.Text == text);
        }

        private static MenuItem BandMenu(DesignerForm f, string section, string text)
        {
            // The click lands 5 pixels below the band's top edge at x = 200, inside that band.
            return RightClick(f, 200, f.Band(section).Top + 5, text);
        }

        private static void Click(MenuItem item)
        {
            // Asserts the item is usable before clicking; DoEvents then runs queued messages such
            // as repaints before the caller checks.
            Assert.True(item.Enabled && item.Visible);
            item.PerformClick();
            Application.DoEvents();
        }

        // The sections in order: "PageHeader" as PH, "GroupFooter1" as GF1, "Detail" as D.
        private static string Names(DesignerForm f)
        {
            // Keeps only upper-case letters and digits of each name, so "GroupFooter1" becomes
            // "GF1" and "Detail" becomes "D".
            return string.Join(" ", f.Designer.Report.Sections.Select(s => new string(s.Name.Where(c => char.IsUpper(c) || char.IsDigit(c)).ToArray())));
        }

        // The bands are stacked from the top with no gap, in the report's order.
        private static void AssertStacked(DesignerForm f)
        {
            int top = f.Band(f.Designer.Report.Sections[0].Name).Top;
            for (int i = 0; i < f.Designer.Report.Sections.Count; i++)
            {
                DesignerSection d = f.Panel.SectionDesigners[i];
                // Band i must also show section i, so the designers' order follows the report's
                // order.
                Assert.Same(f.Designer.Report.Sections[i], d.Section);
                Assert.Equal(top, d.Top);
                // Each band must start where the one above it ends, beginning at the first band's
                // own Top.
                top = d.Bottom;
            }
        }

        // What the band shows: its body image (controls, grid) or its side image (the ruler).
        private static Bitmap Body(DesignerForm f, string section, string image = "_BodyImg_pm")
        {
            // Reads the band's private bitmap by field name; pass "_SideImg_pm" to get the ruler
            // instead of the body.
            return (Bitmap)typeof(DesignerSection).GetField(image, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f.Band(section));
        }

        private static void Set(object component, string property, object value)
        {
            // Sets the value through the component's PropertyDescriptor rather than the CLR
            // setter, then drains the message loop so the designer can repaint.
            TypeDescriptor.GetProperties(component)[property].SetValue(component, value);
            Application.DoEvents();
        }

        [Fact]
        public void BandMenu_InsertsAndDeletesPairs_SymmetricAroundDetail_ReportFooterBeforePageFooter()
        {
            using (DesignerForm f = new DesignerForm())
            {
                // A new report holds PH D PF, so Detail cannot be deleted and a page header-footer
                // already exists.
                Assert.False(BandMenu(f, "Detail", "Delete Section").Enabled);
                Assert.False(BandMenu(f, "Detail", "Insert Page Header-Footer").Enabled);
                // Each row gives the band to right-click, the menu item and the expected order.
                // Group headers go just above D and footers just below it, in mirror order. RH
                // goes first and RF just before PF. Deleting either half of a pair removes both:
                // deleting PageFooter drops PH as well.
                string[][] steps =
                {
                    new[] { "Detail", "Insert Group Header-Footer", "PH GH1 D GF1 PF" },
                    new[] { "Detail", "Insert Report Header-Footer", "RH PH GH1 D GF1 RF PF" },
                    new[] { "PageHeader", "Insert Group Header-Footer", "RH PH GH1 GH2 D GF2 GF1 RF PF" },
                    new[] { "PageFooter", "Delete Section", "RH GH1 GH2 D GF2 GF1 RF" },
                    new[] { "ReportHeader", "Delete Section", "GH1 GH2 D GF2 GF1" },
                    new[] { "GroupFooter1", "Insert Report Header-Footer", "RH GH1 GH2 D GF2 GF1 RF" },
                    new[] { "Detail", "Insert Page Header-Footer", "RH PH GH1 GH2 D GF2 GF1 RF PF" },
                    new[] { "GroupHeader1", "Delete Section", "RH PH GH2 D GF2 RF PF" },
                    new[] { "ReportFooter", "Delete Section", "PH GH2 D GF2 PF" },
                    new[] { "PageHeader", "Delete Section", "GH2 D GF2" },
                    new[] { "Detail", "Insert Page Header-Footer", "PH GH2 D GF2 PF" },
                    new[] { "GroupFooter2", "Delete Section", "PH D PF" },
                };
                foreach (string[] step in steps)
                {
                    Click(BandMenu(f, step[0], step[1]));
                    Assert.Equal(step[2], Names(f));
                    AssertStacked(f);
                }
                // Once PH/PF exist their insert item is disabled; the same holds for RH/RF after
                // the next insert.
                Assert.False(BandMenu(f, "Detail", "Insert Page Header-Footer").Enabled);
                Click(BandMenu(f, "Detail", "Insert Report Header-Footer"));
                Assert.False(BandMenu(f, "Detail", "Insert Report Header-Footer").Enabled);

                // The host's own adds and removes of a pair (an undo, say) keep the menu's order.
                IDesignerHost host = (IDesignerHost)f.Designer.Report.Site.GetService(typeof(IDesignerHost));
                // Runs the host calls inside a committed transaction, as an undo would.
                Action<Action> inHost = a => { using (DesignerTransaction t = host.CreateTransaction("Undo")) { a(); t.Commit(); } };
                Action<string, string> remove = (header, footer) => inHost(() => { host.DestroyComponent(f.Designer.Report.Sections[header]); host.DestroyComponent(f.Designer.Report.Sections[footer]); });
                Action<Type, Type> add = (header, footer) => inHost(() => { host.CreateComponent(header, header.Name); host.CreateComponent(footer, footer.Name); });
                // Removing RH/RF and creating them again through the host must put them back in
                // the same places the menu uses.
                remove("ReportHeader", "ReportFooter");
                Assert.Equal("PH D PF", Names(f));
                add(typeof(ReportHeader), typeof(ReportFooter));
                Assert.Equal("RH PH D RF PF", Names(f));
                remove("PageHeader", "PageFooter");
                Assert.Equal("RH D RF", Names(f));
                add(typeof(PageHeader), typeof(PageFooter));
                Assert.Equal("RH PH D RF PF", Names(f));
                AssertStacked(f);
                TreeNode root = f.Designer.ReportExplorer.Nodes[0];
                // The explorer's first root lists the section names in the report's order.
                Assert.Equal(f.Designer.Report.Sections.Select(s => s.Name), root.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void ReorderGroup_ThroughMenuAndExecute_MovesTheFootersInMirrorOrder()
        {
            // This dialog reverses the group list it receives.
            CallerDialog dialog = new CallerDialog { Choose = d => d.GroupList = Enumerable.Reverse(d.GroupList).ToArray() };
            using (DesignerForm f = new DesignerForm(groupOrder: dialog))
            {
                Click(BandMenu(f, "Detail", "Insert Group Header-Footer"));
                // With a single group there is nothing to reorder, so the item is disabled.
                Assert.False(BandMenu(f, "Detail", "Reorder Group").Enabled);
                Click(BandMenu(f, "Detail", "Insert Group Header-Footer"));
                Click(BandMenu(f, "Detail", "Insert Group Header-Footer"));
                SectionCollection s = f.Designer.Report.Sections;
                // After three inserts from Detail the order is PH GH1 GH2 GH3 D GF3 GF2 GF1 PF, so
                // g[i] is the footer that pairs with h[i].
                Section[] h = { s[1], s[2], s[3] }, g = { s[7], s[6], s[5] };
                Click(BandMenu(f, "Detail", "Reorder Group"));
                // Headers become GH3 GH2 GH1, and the footers follow in mirror order, GF1 GF2 GF3;
                // PH, D and PF keep slots 0, 4 and 8.
                Assert.Equal(new[] { s[0], h[2], h[1], h[0], s[4], g[0], g[1], g[2], s[8] }, s.ToArray());
                // The list received is GH3 GH2 GH1; picking items 1, 2, 0 gives GH2 GH1 GH3, so
                // the footers become GF3 GF1 GF2.
                dialog.Choose = d => d.GroupList = new[] { d.GroupList[1], d.GroupList[2], d.GroupList[0] };
                f.Designer.Execute(CommandType.ReOrderGroups);
                Assert.Equal(new[] { s[0], h[1], h[0], h[2], s[4], g[2], g[0], g[1], s[8] }, s.ToArray());
                AssertStacked(f);
            }
        }

        [Fact]
        public void DraggingASizerOrASlider_ChangesThatSectionsHeight_AndMovesTheBandsBelow()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                float height = detail.Height;
                // One pixel below Detail's bottom is the sizer between Detail and PageFooter;
                // dragging it down 30 grows Detail by 30.
                int y = f.Band("Detail").Bottom + 1;
                f.Drag(null, 200, y, 200, y + 30);
                Assert.Equal(height + 30, detail.Height);
                Assert.Equal(f.Band("Detail").Bottom, f.Band("PageFooter").Top);
                y = f.Band("PageFooter").Top + 5;
                // Dragging up 50 at x = 10 near PageFooter's top shrinks Detail again: height + 30
                // − 50 = height − 20.
                f.Drag(null, 10, y, 10, y - 50);
                Assert.Equal(height - 20, detail.Height);
                Assert.Equal(f.Band("Detail").Bottom, f.Band("PageFooter").Top);
            }
        }

        [Fact]
        public void PageSettings_SetsPageAndMargins_ReportPropertyEdits_RepaintGridMarginShiftAndRulers()
        {
            // The page-setup dialog answers with landscape orientation and a left margin of 0.5.
            CallerDialog dialog = new CallerDialog { Choose = d => d.PageSetting = new PageSettings { Orientation = PageOrientation.Landscape, Margins = new Margins { Left = 0.5f } } };
            using (DesignerForm f = new DesignerForm(pageSetup: dialog))
            {
                obtaDexReport report = f.Designer.Report;
                // With the grid off, unpainted body pixels are plain white, so pixel checks are
                // exact.
                Set(report, "ShowGrid", false);
                obtaDexShape shape = (obtaDexShape)f.Add("Shape", "Detail", 0, 0, 36, 36);
                Set(shape, "BackColor", Color.Red);
                // The shape spans 0–36, so (10, 10) is red and (60, 60) is white.
                Assert.Equal(Color.Red.ToArgb(), Body(f, "Detail").GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), Body(f, "Detail").GetPixel(60, 60).ToArgb());
                f.Designer.Execute(CommandType.PageSettings);
                Assert.Equal(PageOrientation.Landscape, report.PageSetting.Orientation);
                Assert.Equal(0.5f, report.Margins.Left);
                Set(report, "ShowMargin", true);
                // With the margin shown, the body is drawn 48 pixels further right, so red moves
                // from x = 10 to x = 58.
                Assert.NotEqual(Color.Red.ToArgb(), Body(f, "Detail").GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), Body(f, "Detail").GetPixel(58, 10).ToArgb());
                // Counts the non-white pixels among x = 100–119 on row 6 of PageHeader; zero means
                // no grid is drawn there.
                int Grid() => Enumerable.Range(100, 20).Count(x => Body(f, "PageHeader").GetPixel(x, 6).ToArgb() != Color.White.ToArgb());
                Set(report, "ShowGrid", true);
                Assert.NotEqual(0, Grid());
                // ViewGrid toggles the grid that ShowGrid just turned on, so it is off again.
                f.Designer.Execute(CommandType.ViewGrid);
                Assert.Equal(0, Grid());
                // Gives a fingerprint of the ruler: for each row from 20 to 119, the number of
                // dark pixels in the first 22 columns. Changing the units must change it.
                string Ruler() => string.Join(",", Enumerable.Range(20, 100).Select(yy => Enumerable.Range(0, 22).Count(xx => Body(f, "Detail", "_SideImg_pm").GetPixel(xx, yy).GetBrightness() < 0.5f)));
                string inches = Ruler();
                Set(report, "ReportUnits", ReportUnits.cm);
                Assert.NotEqual(inches, Ruler());
            }
        }

        [Fact]
        public void SectionPropertyEdits_RepaintTheBand_NameAndBackColor()
        {
            using (DesignerForm f = new DesignerForm())
            {
                Section detail = f.Designer.Report.Sections["Detail"];
                Set(detail, "BackColor", Color.Yellow);
                Assert.Equal(Color.Yellow.ToArgb(), Body(f, "Detail").GetPixel(300, 100).ToArgb());
                Set(detail, "Name", "Body");
                // After the rename the band is found under its new name and still shows the same
                // section.
                Assert.Same(detail, f.Band("Body").Section);
                // Node 1 under the root is the second section, after PageHeader.
                Assert.Equal("Body", f.Designer.ReportExplorer.Nodes[0].Nodes[1].Text);
            }
        }

        [Fact]
        public void FormatBorder_SetsTheBorderOfEverySelectedControl_AndItIsDrawn()
        {
            CallerDialog dialog = new CallerDialog { Choose = d => d.Border = new Border { LineStyle = LineStyle.Solid, LineColor = Color.Blue, LineWeight = 2f } };
            using (DesignerForm f = new DesignerForm(border: dialog))
            {
                Set(f.Designer.Report, "ShowGrid", false);
                obtaDexControl a = f.Add("Label", "Detail", 24, 24, 96, 48);
                obtaDexControl b = f.Add("Label", "Detail", 24, 96, 96, 120);
                int top = f.Band("Detail").BodyTop;
                // Dragging from lower right to upper left over empty space draws a rubber band
                // around both labels.
                f.Drag(null, 300, top + 180, 30, top + 6);
                Assert.Equal(2, f.Designer.SelectedControlCount);
                Click(RightClick(f, 50, top + 30, "Format Border"));
                foreach (obtaDexControl c in new[] { a, b })
                {
                    Assert.Equal(LineStyle.Solid, c.Border.LineStyle);
                    Assert.Equal(Color.Blue.ToArgb(), c.Border.LineColor.ToArgb());
                    // A pixel on the control's top edge, 30 to the right of its left edge, must
                    // show the blue border.
                    Assert.Equal(Color.Blue.ToArgb(), Body(f, "Detail").GetPixel((int)c.Bounds.Left + 30, (int)c.Bounds.Top).ToArgb());
                }
            }
        }

        [Fact]
        public void EditRtf_ThroughTheMenuAndADoubleClick_SetsRtf()
        {
            string rtf = @"{\rtf1\ansi Hello}";
            CallerDialog dialog = new CallerDialog { Choose = d => d.RtfText = rtf };
            using (DesignerForm f = new DesignerForm(rtf: dialog))
            {
                obtaDexRichText rich = (obtaDexRichText)f.Add("RichText", "Detail", 24, 24, 120, 72);
                int top = f.Band("Detail").BodyTop;
                Click(RightClick(f, 50, top + 30, "Edit RTF"));
                Assert.Equal(rtf, rich.RTF);
                // Choose captures the variable rtf, so the next dialog run sets this new text.
                rtf = @"{\rtf1\ansi Again}";
                // Calls the panel's private double-click handler directly, with the panel as
                // sender.
                typeof(DesignerPanel).GetMethod("DesignerDoubleClick_pm", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.Panel, new object[] { f.Panel, EventArgs.Empty });
                Assert.Equal(rtf, rich.RTF);
            }
        }

        [Fact]
        public void Localization_RenamesTheContextMenuItemsAndFileNotFound()
        {
            Languages languages = new Languages();
            // Keys q1 to q15 map to T1 to T15, so each shown text tells which key a menu item or
            // message uses.
            for (int i = 1; i <= 15; i++)
            {
                languages.Add("q" + i, "T" + i);
            }
            MessageBoxRecorder box = new MessageBoxRecorder();
            using (DesignerForm f = new DesignerForm(messageBox: box, languages: languages))
            {
                // Parent of the T1 item is the band menu, and T1 itself opens the three-item
                // submenu checked below.
                Menu band = BandMenu(f, "Detail", "T1").Parent;
                Assert.Equal(new[] { "T1", "T5", "T7", "-", "T10" }, band.MenuItems.Cast<MenuItem>().Select(m => m.Text));
                Assert.Equal(new[] { "T3", "T4", "T2" }, band.MenuItems[0].MenuItems.Cast<MenuItem>().Select(m => m.Text));
                Click(BandMenu(f, "Detail", "T2"));
                // Clicking T2 adds a pair of sections, taking the report from three to five.
                Assert.Equal(5, f.Designer.Report.Sections.Count);
                f.Add("Label", "Detail", 24, 24, 96, 48);
                Menu control = RightClick(f, 50, f.Band("Detail").BodyTop + 30, "T1").Parent;
                Assert.Equal(new[] { "T1", "-", "T8", "T9", "T10", "T11", "-", "T13", "T12", "-", "T6", "-", "T14" }, control.MenuItems.Cast<MenuItem>().Select(m => m.Text));
                // Loading a missing file shows the message stored under q15 instead of throwing.
                f.Designer.LoadLayout("/nonexistent/report.xml");
                Assert.Equal("T15", box.Text);
            }
        }

        [Fact]
        public void GetScript_GivesVbOrCSharpStubs_AndNullWhenAlreadyInTheScript()
        {
            string[][] events = { new[] { "Report", "Start", "End", "DataInitialize", "DataFetch", "NoData" }, new[] { "Label1", "Initialize", "OnPrint" } };
            foreach (string[] target in events)
            {
                foreach (string e in target.Skip(1))
                {
                    string vb = EndUserDesignerEx.GetScript(target[0], e, "VB", "");
                    string cs = EndUserDesignerEx.GetScript(target[0], e, "C#", "");
                    Assert.Equal("\nPublic Sub " + target[0] + "_" + e + "(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n", vb);
                    Assert.Equal("\npublic void " + target[0] + "_" + e + "(object Sender, System.EventArgs e)\n{\n\n}\n", cs);
                    // A stub whose text is already in the script, even with text around it, gives
                    // null for both VB and C#.
                    Assert.Null(EndUserDesignerEx.GetScript(target[0], e, "VB", "x" + vb));
                    Assert.Null(EndUserDesignerEx.GetScript(target[0], e, "C#", cs + "y"));
                }
            }
        }
    }
}
