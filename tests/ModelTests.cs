/*
 * Tests the report model without a designer. It covers how section and control collections look
 * items up and order them, how a section paints its controls onto a bitmap, how the XML source and
 * the report's DataSourceChanged_zm event behave, and how Helper cuts an image strip into an
 * ImageList. Most tests build their objects by hand and assert on collection lookups or pixels.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace DataReports.Tests
{
    public class SectionCollectionTests
    {
        /// <summary>
        /// The sections are added in the order PageHeader 0, Group1 1, Group2 2, Detail 3 and
        /// PageFooter 4. Two sections share the GroupHeader type, so "first of that type" can be
        /// tested.
        /// </summary>
        private static SectionCollection Sections_pm()
        {
            obtaDexReport r = new obtaDexReport();
            r.Sections.Add(new PageHeader("PageHeader"));
            r.Sections.Add(new GroupHeader("Group1"));
            r.Sections.Add(new GroupHeader("Group2"));
            r.Sections.Add(new Detail("Detail"));
            r.Sections.Add(new PageFooter("PageFooter"));
            return r.Sections;
        }

        [Fact]
        public void IndexOfType_GivesTheFirstSectionOfThatType_OrMinusOne()
        {
            SectionCollection s = Sections_pm();
            // Two group headers sit at 1 and 2, and the first one, at 1, is expected. A type with
            // no section gives -1 instead of throwing.
            Assert.Equal(1, s.IndexOf(SectionType.GroupHeader));
            Assert.Equal(3, s.IndexOf(SectionType.Detail));
            Assert.Equal(-1, s.IndexOf(SectionType.ReportFooter));
        }

        [Fact]
        public void GetItem_GivesTheFirstSectionOfThatType_OrNull()
        {
            SectionCollection s = Sections_pm();
            Assert.Equal("Group1", s.GetItem(SectionType.GroupHeader).Name);
            Assert.Null(s.GetItem(SectionType.ReportHeader));
        }

        [Fact]
        public void NameIndexer_IgnoresCase_AndGivesNullForAnUnknownName()
        {
            SectionCollection s = Sections_pm();
            // Index 2 is Group2, so the lower-case name must find that same object.
            Assert.Same(s[2], s["group2"]);
            Assert.Null(s["Group3"]);
        }

        [Fact]
        public void IntIndexer_GivesNullPastTheEnd()
        {
            // A collection not attached to any report is enough to check the indexers.
            SectionCollection scratch = new SectionCollection();
            scratch.Add(new Detail("Detail"));
            Assert.NotNull(scratch[0]);
            // Index 1 is one past the only section, and it gives null instead of an exception.
            Assert.Null(scratch[1]);
        }
    }

    public class ControlCollectionTests
    {
        private static obtaDexLabel Label_pm(string name)
        {
            return new obtaDexLabel { Name = name };
        }

        [Fact]
        public void SortByIndex_ReordersByIndex_AndKeepsIndexEqualToPosition()
        {
            Detail d = new Detail("Detail");
            obtaDexLabel a = Label_pm("A"), b = Label_pm("B"), c = Label_pm("C");
            d.Controls.Add(a);
            d.Controls.Add(b);
            d.Controls.Add(c);
            // Bring A to the front, as the designer does: A takes the last index, the others move down.
            a.Index = 2;
            b.Index = 0;
            c.Index = 1;
            // After sorting, the order follows the Index values B 0, C 1, A 2. The indexes then
            // equal the positions.
            d.Controls.SortByIndex();
            Assert.Equal(new[] { "B", "C", "A" }, d.Controls.Select(x => x.Name));
            Assert.Equal(new[] { 0, 1, 2 }, d.Controls.Select(x => x.Index));
        }

        [Fact]
        public void IndexOfName_IgnoresCase_OrGivesMinusOne()
        {
            Detail d = new Detail("Detail");
            d.Controls.Add(Label_pm("First"));
            d.Controls.Add(Label_pm("Second"));
            Assert.Equal(1, d.Controls.IndexOf("second"));
            Assert.Equal(-1, d.Controls.IndexOf("Third"));
            // The string indexer gives null for an unknown name, as IndexOf gives -1.
            Assert.Null(d.Controls["Third"]);
        }

        [Fact]
        public void SectionControls_SetTheParent_WhileAScratchListLeavesControlsAlone()
        {
            Detail d = new Detail("Detail");
            obtaDexLabel a = Label_pm("A");
            a.Index = 5;
            // A collection that belongs to no section must not touch the control's Parent or
            // Index.
            obtaDexControlCollection scratch = new obtaDexControlCollection();
            scratch.Add(a);
            Assert.Null(a.Parent);
            Assert.Equal(5, a.Index);
            // Adding the control to a section's collection sets its Parent. It also renumbers its
            // Index from 5 to 0, its position as the section's first control.
            d.Controls.Add(a);
            Assert.Same(d, a.Parent);
            Assert.Equal(0, a.Index);
        }
    }

    public class SectionPaintTests
    {
        private static bool IsDark_pm(Color c)
        {
            // White has brightness 1 and black 0. With a 0.6 cut, the grey pixels at the edges of
            // drawn text and lines still count as dark.
            return c.GetBrightness() < 0.6f;
        }

        [Fact]
        public void OnPaint_DrawsTheLabelTextAndTheLineWhereTheyStand()
        {
            Detail d = new Detail("Detail");
            RectangleF labelRect = new RectangleF(10, 5, 80, 20);
            d.Controls.Add(new obtaDexLabel { Name = "L", Text = "WWWW", Location = labelRect.Location, Size = labelRect.Size });
            d.Controls.Add(new obtaDexLine { Name = "Ln", X1 = 20, Y1 = 40, X2 = 150, Y2 = 40 });

            using (Bitmap bmp = new Bitmap(200, 60))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    // The paint handler is called directly with a null sender, drawing onto the
                    // bitmap's graphics over a clip that covers the whole image.
                    d.OnPaint_zm(null, new PaintEventArgs(g, new Rectangle(0, 0, 200, 60)));
                }
                // The label's rectangle is widened by one pixel on each side to (9, 4, 82, 22),
                // which allows for antialiased edges.
                Rectangle text = Rectangle.Inflate(Rectangle.Round(labelRect), 1, 1);
                bool textDark = false;
                for (int x = 0; x < bmp.Width; x++)
                {
                    // Each column of the line has a dark pixel on row 40 or next to it.
                    if (x >= 21 && x <= 149)
                    {
                        // The columns checked are 21 to 149, which stay inside the line's ends at
                        // 20 and 150 so that line caps do not matter.
                        Assert.True(Enumerable.Range(39, 3).Any(y => IsDark_pm(bmp.GetPixel(x, y))), "line at x=" + x);
                    }
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        // The line's pixels may spread two pixels to each side, so this box is
                        // excused from the white check.
                        bool onLine = y >= 38 && y <= 42 && x >= 18 && x <= 152;
                        if (text.Contains(x, y))
                        {
                            textDark |= IsDark_pm(bmp.GetPixel(x, y));
                        }
                        else if (!onLine)
                        {
                            // Every pixel outside the text box and the line box must still be pure
                            // white. This shows that the section paints no background and nothing
                            // else.
                            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(x, y).ToArgb());
                        }
                    }
                }
                Assert.True(textDark);
            }
        }
    }

    public class DataSourceTests
    {
        [Fact]
        public void XmlDataSource_ListsTheDistinctChildElementAndAttributeNamesOfTheRecords()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<rows><row id='1'><name>a</name><qty>2</qty></row>" +
                        "<row id='2'><name>b</name><price>3</price></row><other><skip/></other></rows>");
            // The path selects only the two row elements, so the other element and its skip child
            // are never read.
            DataFieldSchemaList fields = new XmlDataSource(doc, "/rows/row").DataFieldSchemaList;
            // Names are listed in first-seen order with duplicates dropped. The first row gives
            // id, name and qty, and the second row adds only price.
            Assert.Equal(new[] { "id", "name", "qty", "price" },
                Enumerable.Range(0, fields.Count).Select(i => fields[i].DataFieldName));
        }

        [Fact]
        public void DataSourceChanged_IsRaisedOnAChange_NotOnTheSameValue()
        {
            obtaDexReport r = new obtaDexReport();
            int raised = 0;
            r.DataSourceChanged_zm += (s, e) => raised++;
            object source = new ExternalDataSource("A");
            r.DataSource = source;
            r.DataSource = source;
            Assert.Equal(1, raised);
            r.DataSource = null;
            Assert.Equal(2, raised);
        }
    }

    public class HelperTests
    {
        [Fact]
        public void LoadImageListStream_CutsTheStripIntoCells_WithTheGivenPixelTransparent()
        {
            // Data/strip.bmp: two 8x8 cells on magenta, a red square in the first, a blue one in the second.
            ImageList list = Helper.LoadImageListStream_zm(typeof(HelperTests).Assembly, "DataReports.Tests.strip.bmp",
                new Size(8, 8), new Point(0, 0));
            Assert.Equal(2, list.Images.Count);
            Assert.Equal(Color.Magenta.ToArgb(), list.TransparentColor.ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)list.Images[0]).GetPixel(3, 3).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)list.Images[1]).GetPixel(3, 3).ToArgb());
        }
    }
}
