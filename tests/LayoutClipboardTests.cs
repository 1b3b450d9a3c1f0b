/*
 * Checks the designer's layout and clipboard round trips. Layouts are saved to a file, a stream or
 * the ReportFilePath, with or without a password, and loaded back. Copy, cut and paste work
 * through commands and context menus. Both Describe overloads flatten a report into text: margins,
 * width, adapter, sections and every control's kind-specific properties. A report described before
 * saving can then be compared with the one loaded afterwards. Controls added with Add go into both
 * the report's container and a section, so they are named and sited as they would be after a load.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    public class LayoutClipboardTests
    {
        /// <summary>The caller's message box: records what the designer shows.</summary>
        public class MessageBoxEx
        {
            public readonly List<string> Shown = new List<string>();

            public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Shown.Add(text);
                return DialogResult.OK;
            }
        }

        /// <summary>Puts c, named name, in the report's container and in the section (as a layout load does).</summary>
        private static void Add(DesignerForm f, string section, obtaDexControl c, string name)
        {
            // Adding the control to the container first gives it a site and the name. Adding it to
            // the section then places it on the band.
            f.Designer.Report.Site.Container.Add(c, name);
            f.Designer.Report.Sections[section].Controls.Add(c);
        }

        private static string Describe(obtaDexControl c)
        {
            // The shared part covers kind, name, bounds, data field, index and border. Every other
            // property compared after a load has to be appended below for its own control kind.
            string s = string.Format("{0} {1} {2},{3},{4},{5} {6} {7} {8} {9} {10}", c.GetType().Name, c.Name, c.Left, c.Top, c.Width, c.Height,
                c.DataField, c.Index, c.Border.LineStyle, c.Border.LineColor, c.Border.LineWeight);
            obtaDexTextControl_zm t = c as obtaDexTextControl_zm;
            if (t != null)
            {
                // The format arguments are out of order: the output reads text, font, font style,
                // alignment, fore color, back color.
                s += string.Format(" {0} {1} {5} {2} {3} {4}", t.Text, t.TextFont, t.TextAlign, t.ForeColor, t.BackColor, t.TextFont.Style);
            }
            if (c is obtaDexCheckBox) s += " " + ((obtaDexCheckBox)c).Checked;
            if (c is obtaDexLine) { obtaDexLine l = (obtaDexLine)c; s += string.Format(" {0},{1},{2},{3} {4} {5} {6}", l.X1, l.Y1, l.X2, l.Y2, l.LineColor, l.LineStyle, l.LineWeight); }
            if (c is obtaDexShape) { obtaDexShape h = (obtaDexShape)c; s += string.Format(" {0} {1} {2}", h.Shape, h.BackColor, h.LineStyle); }
            // Only the size and the pixel at (1, 1), which the test paints red, are compared.
            // Comparing these is enough to show that the image came back.
            if (c is obtaDexPicture) { Bitmap b = (Bitmap)((obtaDexPicture)c).Image; s += " " + b.Size + " " + b.GetPixel(1, 1).ToArgb(); }
            if (c is obtaDexRichText) s += " " + ((obtaDexRichText)c).RTF;
            if (c is obtaDexChart) s += " " + (((obtaDexChart)c).Chart != null);
            CrossSectionBox x = c as CrossSectionBox;
            if (x != null)
            {
                s += string.Format(" {0} {1} {2},{3},{4},{5} {6} {7}", x.StartSection.Name, x.EndSection.Name, x.StartPointX, x.StartPointY, x.EndPointX, x.EndPointY,
                    x.BackColor, x.LineStyle);
            }
            return s;
        }

        private static string Describe(obtaDexReport r)
        {
            // The cast requires the report to carry an ODBC adapter. The layout test sets one so
            // that its connection string and command text are included in the comparison.
            OdbcDataAdapter a = (OdbcDataAdapter)r.DataAdapter;
            return string.Join("\n", new[] { string.Format("{0} {1} {2} {3} {4} | {5} | {6}", r.Margins.Left, r.Margins.Right, r.Margins.Top, r.Margins.Bottom,
                    r.ReportWidth, a.SelectCommand.Connection.ConnectionString, a.SelectCommand.CommandText) }
                .Concat(r.Sections.Cast<Section>().Select(s => s.GetType().Name + " " + s.Name + " " + s.Height))
                .Concat(r.Sections.Cast<Section>().SelectMany(s => s.Controls.Cast<obtaDexControl>()).Select(Describe))
                .Concat(r.CrossSectionControls.Cast<obtaDexControl>().Select(Describe)));
        }

        [Fact]
        public void LayoutWithEveryControlKind_SavesAndLoadsBackEqual_AndLayoutChangedGetsReportLoad()
        {
            string path = Path.GetTempFileName();
            string saved;
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexReport r = f.Designer.Report;
                f.Panel.AddSection(SectionType.GroupHeader);
                Section group = r.Sections.GetItem(SectionType.GroupHeader), detail = r.Sections["Detail"];
                group.Height = 48;
                Bitmap bmp = new Bitmap(8, 6);
                bmp.SetPixel(1, 1, Color.Red);
                // One control of each kind is created, each with non-default values in the
                // properties that Describe reads. A property the layout dropped would therefore
                // show up as a difference.
                obtaDexControl[] all =
                {
                    new obtaDexLabel { Text = "Name", TextFont = new Font("Arial", 12f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight, ForeColor = Color.Navy },
                    new obtaDexTextBox { DataField = "Customer", BackColor = Color.Yellow },
                    new obtaDexCheckBox { Text = "Paid", Checked = true, DataField = "Paid" },
                    new obtaDexBarcode { DataField = "Code" },
                    new obtaDexLine { X1 = 10, Y1 = 40, X2 = 200, Y2 = 45, LineColor = Color.Red, LineStyle = LineStyle.Dash, LineWeight = 2 },
                    new obtaDexShape { Shape = ShapeStyle.Ellipse, BackColor = Color.Green, LineStyle = LineStyle.Dot },
                    new obtaDexPicture { Image = bmp },
                    new obtaDexRichText { RTF = @"{\rtf1 Rich}" },
                    new obtaDexSubReport(),
                    new obtaDexPageBreak(),
                    new obtaDexChart { Chart = new ChartEx() },
                };
                for (int i = 0; i < all.Length; i++)
                {
                    obtaDexControl c = all[i];
                    // Each name is derived from its kind, for example "obtaDexShapeA", so every
                    // control has its own name.
                    c.Name = c.GetType().Name + "A";
                    if (!(c is obtaDexLine))
                    {
                        // A line is placed by its end points instead of its bounds. Otherwise, for
                        // example, i = 3 gives Left 42, Top 9, Width 63 and Height 18, so no two
                        // controls share bounds.
                        c.Left = 6 + 12 * i; c.Top = 6 + i; c.Width = 60 + i; c.Height = 18;
                    }
                    c.Border.LineStyle = LineStyle.Solid; c.Border.LineColor = Color.Blue; c.Border.LineWeight = 1 + i;
                    (i % 2 == 0 ? detail : group).Controls.Add(c);
                }
                r.CrossSectionControls.Add(new CrossSectionBox { Name = "Box", StartSection = group, EndSection = r.Sections.GetItem(SectionType.GroupFooter),
                    StartPointX = 12, StartPointY = 6, EndPointX = 300, EndPointY = 20, BackColor = Color.Pink, LineStyle = LineStyle.DashDot });
                r.PageSetting.Margins.Left = 0.5f; r.PageSetting.Margins.Right = 0.75f; r.PageSetting.Margins.Top = 1.25f; r.PageSetting.Margins.Bottom = 2f;
                // The adapter is never opened here. It only has to carry its connection and
                // command text through the file.
                r.DataAdapter = new OdbcDataAdapter(new OdbcCommand("SELECT * FROM orders", new OdbcConnection("Driver={PostgreSQL};Server=db;Database=shop")));
                // The description is taken before saving, so it shows what the report held and not
                // what the file wrote.
                saved = Describe(r);
                f.Designer.SaveLayout(path);
            }
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                f.Designer.LayoutChanged += delegate(object s, LayoutChangedArgs e) { changes.Add(e.Type); };
                f.Designer.LoadLayout(path);
                // This comparison covers the report, every section and every control in one
                // string, so any lost or changed property fails it.
                Assert.Equal(saved, Describe(f.Designer.Report));
                Assert.Contains(LayoutChangedType.ReportLoad, changes);
                // Both the report's sections and the panel's band designers must come back: three
                // default sections plus the group header and footer.
                Assert.Equal(5, f.Panel.SectionDesigners.Count);
                Assert.Equal(5, f.Designer.ReportExplorer.Nodes[0].Nodes.Count);
            }
            File.Delete(path);
        }

        [Fact]
        public void Password_RoundTripsThroughStreams_AndAWrongOneThrowsToTheCaller()
        {
            using (DesignerForm f = new DesignerForm())
            {
                f.Designer.Report.Sections["Detail"].Controls.Add(new obtaDexLabel { Name = "Pay", Text = "Salary" });
                MemoryStream s = new MemoryStream();
                f.Designer.SaveLayout(s, "pw");
                // With a password the saved bytes must not contain the label's text in readable
                // UTF-8.
                Assert.DoesNotContain("Salary", Encoding.UTF8.GetString(s.ToArray()));
                // Rewinding is needed before every load of the same stream, because the save and
                // each earlier load leave it at the end.
                s.Position = 0;
                f.Designer.LoadLayout(s, "pw");
                Assert.Equal("Salary", ((obtaDexLabel)f.Designer.Report.Sections["Detail"].Controls["Pay"]).Text);
                Assert.Equal(3, f.Panel.SectionDesigners.Count);
                s.Position = 0;
                // A wrong password must reach the caller as an exception instead of being
                // swallowed by the designer.
                Assert.ThrowsAny<Exception>(() => f.Designer.LoadLayout(s, "wrong"));
            }
        }

        [Fact]
        public void ReopeningALayoutWhileItsCrossSectionBoxIsSelected_LeavesTheLoadedBoxToTheClick()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexReport r = f.Designer.Report;
                CrossSectionBox box = new CrossSectionBox { StartSection = r.Sections["PageHeader"], EndSection = r.Sections["Detail"],
                    StartPointX = 12, StartPointY = 6, EndPointX = 300, EndPointY = 20 };
                r.Site.Container.Add(box, "Box");
                r.CrossSectionControls.Add(box);
                MemoryStream s = new MemoryStream();
                f.Designer.SaveLayout(s);
                // The second pass loads over a layout that is already loaded, and its box is still
                // selected from the first pass's click.
                for (int i = 0; i < 2; i++)
                {
                    s.Position = 0;
                    f.Designer.LoadLayout(s);
                    Application.DoEvents();
                    f.Click("PageHeader", 10, 4); // the box's top left corner
                    // r was read before the loads, so this holds only if each load refills that
                    // same report object. The selected box must be the newly loaded one, not the
                    // one from the earlier load.
                    Assert.Same(r.CrossSectionControls[0], f.Designer.GetSelection[0]);
                }
            }
        }

        [Fact]
        public void ExecuteFileSave_WritesTheReportFilePath()
        {
            string path = Path.GetTempFileName();
            using (DesignerForm f = new DesignerForm())
            {
                f.Designer.ReportFilePath = path;
                f.Designer.Report.Sections["PageHeader"].Controls.Add(new obtaDexLabel { Name = "Title", Text = "Orders" });
                f.Designer.Execute(CommandType.FileSave);
                using (Stream s = File.OpenRead(path))
                {
                    f.Designer.LoadLayout(s);
                }
                Assert.Equal("Orders", ((obtaDexLabel)f.Designer.Report.Sections["PageHeader"].Controls["Title"]).Text);
            }
            File.Delete(path);
        }

        [Fact]
        public void LoadingAMissingFile_ShowsFileNotFoundThroughTheCallersMessageBox()
        {
            MessageBoxEx box = new MessageBoxEx();
            using (DesignerForm f = new DesignerForm(messageBox: box))
            {
                // The designer must report a missing file through the caller's message box with
                // exactly one message. It must also keep the report it had, with its three default
                // sections.
                f.Designer.LoadLayout(Path.Combine(Path.GetTempPath(), "no-such-layout.xml"));
                Assert.Equal(new[] { "File Not Found" }, box.Shown);
                Assert.Equal(3, f.Designer.Report.Sections.Count);
            }
        }

        [Serializable]
        private sealed class Foreign : ISerializable
        {
            /// <summary>
            /// This flag is set only by the deserializing constructor, so it shows whether a paste
            /// ever built this type.
            /// </summary>
            internal static bool Built;
            public Foreign() { }
            private Foreign(SerializationInfo info, StreamingContext context) { Built = true; }
            public void GetObjectData(SerializationInfo info, StreamingContext context) { }
        }

        [Fact]
        public void CopyThenPasteIntoAnotherBand_AddsAControlOfTheSameKindWithANewName()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexShape shape = new obtaDexShape { Left = 12, Top = 6, Width = 60, Height = 30, Shape = ShapeStyle.Ellipse };
                Add(f, "Detail", shape, "Oval");
                Clipboard.Clear();
                // A click 3 pixels inside the shape's top left corner, at (15, 9) in Detail's
                // body, selects it for the copy.
                f.Click("Detail", (int)shape.Left + 3, (int)shape.Top + 3);
                f.Designer.Execute(CommandType.Copy);
                Assert.True(f.Designer.ClipBoardStatus);

                // The click selects the PageFooter band at a free spot, and the paste then places
                // the copy there.
                f.Click("PageFooter", 200, 10);
                f.Designer.Execute(CommandType.Paste);
                obtaDexShape copy = (obtaDexShape)f.Designer.Report.Sections["PageFooter"].Controls.Cast<obtaDexControl>().Single();
                Assert.NotEqual("Oval", copy.Name);
                // The copy must be registered in the container under its new name, so that it does
                // not clash with "Oval".
                Assert.Same(copy, copy.Site.Container.Components[copy.Name]);
                Assert.Equal(ShapeStyle.Ellipse, copy.Shape);
                // A copy and paste must leave the original in place under its old name.
                Assert.Same(shape, f.Designer.Report.Sections["Detail"].Controls["Oval"]);

                // Another program's data under the same format: no type it names is built.
                MemoryStream foreign = new MemoryStream();
                new BinaryFormatter().Serialize(foreign, new Foreign());
                // Data in the designer's own clipboard format, but naming a type from outside the
                // report model.
                Clipboard.SetDataObject(new DataObject("OBTADEX_CONTROLCOMPONENTS", foreign));
                Assert.Throws<SerializationException>(() => f.Designer.Execute(CommandType.Paste));
                Assert.False(Foreign.Built);
            }
        }

        [Fact]
        public void CutFromTheControlMenu_RemovesTheOriginal_AndTheSectionMenuPastesIt()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexLabel label = new obtaDexLabel { Text = "Total", Left = 30, Top = 12, Width = 80, Height = 18 };
                Add(f, "Detail", label, "Caption");
                // A right click on the label selects it and sets the panel's context menu to the
                // control's items, including Cut.
                f.Click("Detail", (int)label.Left + 3, (int)label.Top + 3, MouseButtons.Right);
                Menu("Cut", f.Panel.ContextMenu).PerformClick();
                Assert.Empty(f.Designer.Report.Sections["Detail"].Controls);

                // A right click on an empty spot of PageHeader gives the section's menu, with
                // Paste.
                f.Click("PageHeader", 200, 10, MouseButtons.Right);
                Menu("Paste", f.Panel.ContextMenu).PerformClick();
                obtaDexLabel pasted = (obtaDexLabel)f.Designer.Report.Sections["PageHeader"].Controls.Cast<obtaDexControl>().Single();
                Assert.Equal("Total", pasted.Text);
            }
        }

        /// <summary>
        /// Single fails the test if no item, or more than one, has this text.
        /// </summary>
        private static MenuItem Menu(string text, ContextMenu menu)
        {
            return menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
        }
    }
}
