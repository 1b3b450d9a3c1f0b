/*
 * Moves, sizes, aligns, spaces, reorders and deletes controls by mouse drags, arrow keys, Execute
 * commands and the context menu, and checks which LayoutChanged kinds each action raises. Watch
 * records the event kinds in order, so tests compare exact sequences. Three adds three labels
 * whose bounds equal Start and selects all three. Run restores those bounds before each command,
 * so every command starts from the same layout. The event counts show that Put's
 * property-descriptor writes raise no LayoutChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;
using C = DataReports.Design.CommandType;
using L = DataReports.Design.LayoutChangedType;

namespace DataReports.Tests
{
    /// <summary>
    /// Moving, sizing and arranging controls. The mouse goes through the panel's own mouse events; keys go through
    /// Mono's keyboard, so it sets Control.ModifierKeys and hands WM_KEYDOWN to the panel.
    /// </summary>
    public class SurfaceArrangeTests
    {
        /// <summary>
        /// The handler stays attached for the life of the form, so the list keeps growing. Tests
        /// that check only part of it use Take or Skip.
        /// </summary>
        private static List<L> Watch(DesignerForm f)
        {
            List<L> changes = new List<L>();
            f.Designer.LayoutChanged += (s, e) => changes.Add(e.Type);
            return changes;
        }

        /// <summary>
        /// Paints the whole panel into an off-screen bitmap through OnPaint and counts the pixels
        /// in r whose brightness is below 0.3. r is given in Detail band coordinates and is shifted
        /// by the band's TranslatePoint to panel pixels.
        /// </summary>
        private static int Dark(DesignerForm f, Rectangle r)
        {
            using (Bitmap bmp = new Bitmap(f.Panel.Width, f.Panel.Height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                f.Raise("OnPaint", new PaintEventArgs(g, new Rectangle(Point.Empty, bmp.Size)));
                r.Offset(f.Band("Detail").TranslatePoint);
                int n = 0;
                for (int x = r.Left; x < r.Right; x++)
                    for (int y = r.Top; y < r.Bottom; y++)
                        if (bmp.GetPixel(x, y).GetBrightness() < 0.3f) n++;
                return n;
            }
        }

        private static void Put(obtaDexControl c, RectangleF r)
        {
            PropertyDescriptorCollection pd = TypeDescriptor.GetProperties(c);
            // Left and Top are written before Width and Height, each through the control's
            // property descriptors.
            pd["Left"].SetValue(c, r.X); pd["Top"].SetValue(c, r.Y);
            pd["Width"].SetValue(c, r.Width); pd["Height"].SetValue(c, r.Height);
        }

        private static RectangleF R(float x, float y, float w, float h)
        {
            return new RectangleF(x, y, w, h);
        }

        /// <summary>
        /// These are the bounds Three's drags produce: (12, 12, 48, 30) gives a 36 by 18 label,
        /// (84, 42, 132, 66) gives 48 by 24, and (180, 90, 240, 120) gives 60 by 30.
        /// </summary>
        private static readonly RectangleF[] Start = { R(12, 12, 36, 18), R(84, 42, 48, 24), R(180, 90, 60, 30) };

        /// <summary>Three labels stepping down to the right; a clicked, c and then b Shift+clicked, so b is primary.</summary>
        private static obtaDexControl[] Three(DesignerForm f)
        {
            obtaDexControl[] l = { f.Add("Label", "Detail", 12, 12, 48, 30), f.Add("Label", "Detail", 84, 42, 132, 66),
                f.Add("Label", "Detail", 180, 90, 240, 120) };
            // The plain click makes a the only selection, and the two Shift+clicks then add c and
            // b.
            f.Click("Detail", 20, 20);
            f.Click("Detail", 190, 100, modifiers: Keys.Shift);
            f.Click("Detail", 90, 50, modifiers: Keys.Shift);
            return l;
        }

        private static Dictionary<C, RectangleF[]> Run(DesignerForm f, obtaDexControl[] l, params C[] commands)
        {
            // Results are keyed by command, so a command listed twice would keep only its last
            // run.
            Dictionary<C, RectangleF[]> result = new Dictionary<C, RectangleF[]>();
            foreach (C cmd in commands)
            {
                // Restoring Start first keeps each command's result independent of the commands
                // before it.
                for (int i = 0; i < 3; i++) Put(l[i], Start[i]);
                f.Designer.Execute(cmd);
                result[cmd] = l.Select(c => c.Bounds).ToArray();
            }
            return result;
        }

        /// <summary>
        /// A body drag of (8, 25) takes (60, 42) to 68 and 67, and both land at 66. The drag back
        /// by (-89, -79) stops at 0. In the handle loop, a 13-pixel drag moves the grabbed edges by
        /// 12 while the opposite edges stay put.
        /// </summary>
        [Fact]
        public void MouseDragSizerHandlesAndLineHandles_LandOnTheSixPixelGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<L> changes = Watch(f);
                obtaDexControl c = f.Add("Label", "Detail", 60, 42, 132, 72);
                // The drag ends over the control's own bottom handle; it must not lose the way so far.
                f.Drag("Detail", 90, 50, 98, 75);
                Assert.Equal(R(66, 66, 72, 30), c.Bounds);
                f.Drag("Detail", 90, 80, 1, 1);
                Assert.Equal(R(0, 0, 72, 30), c.Bounds);

                // Each of the eight handles dragged 13 pixels right and down moves its edges by 12.
                RectangleF[] sized = { R(72, 54, 60, 18), R(72, 42, 60, 30), R(72, 42, 60, 42), R(60, 42, 72, 42),
                    R(60, 42, 84, 42), R(60, 42, 84, 30), R(60, 54, 84, 18), R(60, 54, 72, 18) };
                // Each point sits three pixels outside a corner or an edge midpoint of (60, 42,
                // 72, 30). The order starts at the top-left and runs down the left side, along the
                // bottom and back up the right side.
                Point[] handle = { new Point(57, 39), new Point(57, 57), new Point(57, 75), new Point(96, 75),
                    new Point(135, 75), new Point(135, 57), new Point(135, 39), new Point(96, 39) };
                for (int i = 0; i < 8; i++)
                {
                    // Resetting before each handle makes every drag start from the same rectangle.
                    Put(c, R(60, 42, 72, 30));
                    f.Drag("Detail", handle[i].X, handle[i].Y, handle[i].X + 13, handle[i].Y + 13);
                    Assert.Equal(sized[i], c.Bounds);
                }

                obtaDexLine line = (obtaDexLine)f.Add("Line", "Detail", 180, 12, 240, 42);
                // The line's ends are dragged one at a time. The start (180, 12), moved by (10,
                // 20), lands at (186, 30); the end, moved to (253, 43), lands at (252, 42).
                f.Drag("Detail", 180, 12, 190, 32);
                f.Drag("Detail", 240, 42, 253, 43);
                Assert.Equal(new[] { 186f, 30f, 252f, 42f }, new[] { line.X1, line.Y1, line.X2, line.Y2 });
                // Only the first four events are checked: the add, the two body drags and the
                // first handle drag.
                Assert.Equal(new[] { L.ControlAdd, L.ControlMove, L.ControlMove, L.ControlSize }, changes.Take(4).ToArray());
            }
        }

        /// <summary>
        /// Plain arrows move the control by one pixel, and Ctrl moves it to the next grid line (61
        /// to 66, 43 to 48). Shift grows it by one pixel, and Ctrl+Shift sizes it to the next grid
        /// line (73 to 78, 31 to 36). Going left, Ctrl+Shift takes the width from 78 back to 72,
        /// and Ctrl takes the left edge from 66 to 60.
        /// </summary>
        [Fact]
        public void ArrowKeys_MoveByAPixel_ShiftSizes_CtrlStepsOnTheGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl c = f.Add("Label", "Detail", 60, 42, 132, 72);
                f.Click("Detail", 70, 50);
                f.Press(Keys.Right);
                f.Press(Keys.Down);
                Assert.Equal(R(61, 43, 72, 30), c.Bounds);
                f.Press(Keys.Right | Keys.Control);
                f.Press(Keys.Down | Keys.Control);
                Assert.Equal(R(66, 48, 72, 30), c.Bounds);
                f.Press(Keys.Right | Keys.Shift);
                f.Press(Keys.Down | Keys.Shift);
                Assert.Equal(R(66, 48, 73, 31), c.Bounds);
                f.Press(Keys.Right | Keys.Control | Keys.Shift);
                f.Press(Keys.Down | Keys.Control | Keys.Shift);
                Assert.Equal(R(66, 48, 78, 36), c.Bounds);
                f.Press(Keys.Left | Keys.Control | Keys.Shift);
                f.Press(Keys.Left | Keys.Control);
                Assert.Equal(R(60, 48, 72, 36), c.Bounds);
            }
        }

        /// <summary>
        /// The primary control b is at (84, 42, 48, 24). AlignCenter uses b's centre x of 108, so a
        /// (width 36) moves to 90 and c (width 60) moves to 78. AlignMiddle uses b's centre y of
        /// 54, so a (height 18) moves to 45 and c (height 30) moves to 39. b itself never moves,
        /// and each command raises one ControlMove.
        /// </summary>
        [Fact]
        public void AlignCommands_LineTheSelectionUpWithThePrimaryControl()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl[] l = Three(f);
                List<L> changes = Watch(f);
                Assert.Equal(3, f.Designer.SelectedControlCount);
                // Every selected control shows its handles: the third one's top-middle handle is framed.
                Assert.True(Dark(f, new Rectangle(207, 84, 7, 7)) >= 20);
                Dictionary<C, RectangleF[]> r = Run(f, l, C.AlignLeft, C.AlignCenter, C.AlignRight, C.AlignTop, C.AlignMiddle, C.AlignBottom);
                Assert.Equal(new[] { R(84, 12, 36, 18), Start[1], R(84, 90, 60, 30) }, r[C.AlignLeft]);
                Assert.Equal(new[] { R(90, 12, 36, 18), Start[1], R(78, 90, 60, 30) }, r[C.AlignCenter]);
                Assert.Equal(new[] { R(96, 12, 36, 18), Start[1], R(72, 90, 60, 30) }, r[C.AlignRight]);
                Assert.Equal(new[] { R(12, 42, 36, 18), Start[1], R(180, 42, 60, 30) }, r[C.AlignTop]);
                Assert.Equal(new[] { R(12, 45, 36, 18), Start[1], R(180, 39, 60, 30) }, r[C.AlignMiddle]);
                Assert.Equal(new[] { R(12, 48, 36, 18), Start[1], R(180, 36, 60, 30) }, r[C.AlignBottom]);
                Assert.Equal(Enumerable.Repeat(L.ControlMove, 6), changes);
            }
        }

        /// <summary>
        /// The Equal commands copy b's width of 48 and height of 24. The labels span x 12 to 240
        /// and y 12 to 120, so centring puts the group's left at half the report width minus 114
        /// and its top at half the Detail height minus 54.
        /// </summary>
        [Fact]
        public void EqualCenterAndGridCommands_SizeLikeThePrimary_CenterInTheReport_SnapToTheGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl[] l = Three(f);
                List<L> changes = Watch(f);
                Dictionary<C, RectangleF[]> r = Run(f, l, C.EqualWidth, C.EqualHeight, C.EqualSize, C.CenterHorizontally, C.CenterVertically);
                Assert.Equal(new[] { R(12, 12, 48, 18), Start[1], R(180, 90, 48, 30) }, r[C.EqualWidth]);
                Assert.Equal(new[] { R(12, 12, 36, 24), Start[1], R(180, 90, 60, 24) }, r[C.EqualHeight]);
                Assert.Equal(new[] { R(12, 12, 48, 24), Start[1], R(180, 90, 48, 24) }, r[C.EqualSize]);
                Assert.Equal(f.Designer.Report.ReportWidth / 2 - 114, r[C.CenterHorizontally][0].X);
                Assert.Equal(f.Designer.Report.Sections["Detail"].Height / 2 - 54, r[C.CenterVertically][0].Y);

                // Inflating by half a pixel turns a into (11.5, 11.5, 37, 19), which is off the
                // grid in both position and size.
                for (int i = 0; i < 3; i++) Put(l[i], RectangleF.Inflate(Start[i], 0.5f, 0.5f));
                f.Designer.Execute(C.AlignToGrid);
                // AlignToGrid brings the positions to 12, 84 and 180 and leaves the odd sizes
                // unchanged.
                Assert.Equal(new[] { R(12, 12, 37, 19), R(84, 42, 49, 25), R(180, 90, 61, 31) }, l.Select(c => c.Bounds));
                f.Designer.Execute(C.SizeToGrid);
                // SizeToGrid rounds each size up to the next multiple of 6, for example 37 to 42
                // and 19 to 24.
                Assert.Equal(new[] { R(12, 12, 42, 24), R(84, 42, 54, 30), R(180, 90, 66, 36) }, l.Select(c => c.Bounds));
                // The Equal commands each raise ControlSize; the two centring commands and
                // AlignToGrid each raise ControlMove; SizeToGrid raises ControlSize.
                Assert.Equal(new[] { L.ControlSize, L.ControlSize, L.ControlSize, L.ControlMove, L.ControlMove, L.ControlMove, L.ControlSize }, changes.ToArray());
            }
        }

        /// <summary>
        /// The horizontal gaps are 36 (a to b) and 48 (b to c). Equal spacing makes each gap 42, so
        /// b moves to 48 + 42 = 90. Increase and Decrease move a and c 12 away from or toward b.
        /// Remove butts them against b, at 84 - 36 = 48 and at 132. The vertical gaps are 12 and
        /// 24, so equal gaps of 18 put b at 48. Decrease and Remove both leave a at 24, because its
        /// gap of 12 closes either way.
        /// </summary>
        [Fact]
        public void SpaceCommands_SpreadAndCloseTheGapsAroundThePrimary()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl[] l = Three(f);
                List<L> changes = Watch(f);
                Dictionary<C, RectangleF[]> r = Run(f, l, C.SpaceEqualHorizontal, C.SpaceIncreaseHorizontal, C.SpaceDecreaseHorizontal,
                    C.SpaceRemoveHorizontal, C.SpaceEqualVertical, C.SpaceIncreaseVertical, C.SpaceDecreaseVertical, C.SpaceRemoveVertical);
                Assert.Equal(new[] { 12f, 90f, 180f }, r[C.SpaceEqualHorizontal].Select(b => b.X));
                Assert.Equal(new[] { 0f, 84f, 192f }, r[C.SpaceIncreaseHorizontal].Select(b => b.X));
                Assert.Equal(new[] { 24f, 84f, 168f }, r[C.SpaceDecreaseHorizontal].Select(b => b.X));
                Assert.Equal(new[] { 48f, 84f, 132f }, r[C.SpaceRemoveHorizontal].Select(b => b.X));
                Assert.Equal(new[] { 12f, 48f, 90f }, r[C.SpaceEqualVertical].Select(b => b.Y));
                Assert.Equal(new[] { 0f, 42f, 102f }, r[C.SpaceIncreaseVertical].Select(b => b.Y));
                Assert.Equal(new[] { 24f, 42f, 78f }, r[C.SpaceDecreaseVertical].Select(b => b.Y));
                Assert.Equal(new[] { 24f, 42f, 66f }, r[C.SpaceRemoveVertical].Select(b => b.Y));
                Assert.Equal(Enumerable.Repeat(L.ControlMove, 8), changes);
            }
        }

        [Fact]
        public void ZOrderAndDelete_FromExecuteAndFromTheControlContextMenu()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl[] l = Three(f);
                List<L> changes = Watch(f);
                // Each character is one label's Index, taken in a, b, c order.
                Func<string> order = () => string.Concat(l.Select(c => c.Index));
                f.Designer.Execute(C.BringToFront);
                Assert.Equal("021", order());
                f.Designer.Execute(C.SendToBack);
                Assert.Equal("102", order());

                // The right-click at (190, 100) lands on c, and the panel's context menu is read
                // after it.
                f.Click("Detail", 190, 100, MouseButtons.Right);
                Menu.MenuItemCollection menu = f.Panel.ContextMenu.MenuItems;
                menu[8].PerformClick(); // Send to Back
                Assert.Equal("210", order());
                menu[7].PerformClick(); // Bring to Front
                Assert.Equal("102", order());
                Assert.Equal(Enumerable.Repeat(L.ControlZOrder, 4), changes);

                // The empty click clears the selection, so the right-click at (20, 20) and the
                // menu's Delete act on a alone.
                f.Click("Detail", 300, 150);
                f.Click("Detail", 20, 20, MouseButtons.Right);
                menu[5].PerformClick(); // Delete
                f.Click("Detail", 300, 150);
                f.Click("Detail", 90, 50);
                f.Designer.Execute(C.Delete);
                Assert.Same(l[2], Assert.Single(f.Designer.Report.Sections["Detail"].Controls));
                // After the four z-order events come a ControlDelete for a, a ControlMove, and a
                // ControlDelete for b.
                Assert.Equal(new[] { L.ControlDelete, L.ControlMove, L.ControlDelete }, changes.Skip(4).ToArray());
            }
        }

        /// <summary>
        /// Only b is selected here. Every command whose name starts with Align, Equal, Space,
        /// BringTo or SendTo, except AlignToGrid, is run, and the test expects 19 of them. None may
        /// move a label or raise LayoutChanged.
        /// </summary>
        [Fact]
        public void AlignSpaceEqualAndZOrder_WithOneControlSelected_DoNothing()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl[] l = Three(f);
                f.Click("Detail", 300, 150);
                f.Click("Detail", 90, 50);
                List<L> changes = Watch(f);
                Assert.Equal(1, f.Designer.SelectedControlCount);
                Dictionary<C, RectangleF[]> r = Run(f, l, Enum.GetValues(typeof(C)).Cast<C>()
                    .Where(c => c != C.AlignToGrid && System.Text.RegularExpressions.Regex.IsMatch(c.ToString(), "^(Align|Equal|Space|BringTo|SendTo)")).ToArray());
                Assert.Equal(19, r.Count);
                Assert.All(r.Values, bounds => Assert.Equal(Start, bounds));
                Assert.Empty(changes);
            }
        }

        /// <summary>
        /// Before any click, SetSelectionFontStyle bolds only b, the control added last. After a is
        /// clicked and b is Shift+clicked, GetSelection lists b first. The font, colour and
        /// alignment setters raise no LayoutChanged; the only events are the two adds, one
        /// ControlMove and a single ControlDelete that covers both controls.
        /// </summary>
        [Fact]
        public void SetSelectionFontAndColours_ChangeTheSelection_AndTheCallerHearsOfIt()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<L> changes = Watch(f);
                int selectionChanged = 0;
                f.Designer.SelectionChanged += delegate { selectionChanged++; };
                obtaDexLabel a = (obtaDexLabel)f.Add("Label", "Detail", 12, 12, 60, 30);
                obtaDexTextBox b = (obtaDexTextBox)f.Add("TextBox", "Detail", 84, 42, 132, 66);
                // Returns both styles in a, b order.
                Func<FontStyle[]> styles = () => new[] { a.TextFont.Style, b.TextFont.Style };
                f.Designer.SetSelectionFontStyle(FontStyle.Bold);
                Assert.Equal(new[] { FontStyle.Regular, FontStyle.Bold }, styles());

                selectionChanged = 0;
                f.Click("Detail", 20, 20);
                f.Click("Detail", 90, 50, modifiers: Keys.Shift);
                Assert.True(selectionChanged >= 2);
                Assert.Equal(2, f.Designer.SelectedControlCount);
                Assert.Equal(new object[] { b, a }, f.Designer.GetSelection);

                // The first selected (the bold text box) decides: Bold is cleared from both, then set on both.
                f.Designer.SetSelectionFontStyle(FontStyle.Bold);
                Assert.Equal(new[] { FontStyle.Regular, FontStyle.Regular }, styles());
                f.Designer.SetSelectionFontStyle(FontStyle.Bold);
                Assert.Equal(new[] { FontStyle.Bold, FontStyle.Bold }, styles());

                f.Designer.SetSelectionFontName("Courier New");
                f.Designer.SetSelectionFontSize(14f);
                f.Designer.SetSelectionForeColor(Color.Red);
                f.Designer.SetSelectionBackColor(Color.Yellow);
                f.Designer.SetSelectionTextAlign(ContentAlignment.BottomRight);
                foreach (obtaDexControl c in new obtaDexControl[] { a, b })
                {
                    PropertyDescriptorCollection pd = TypeDescriptor.GetProperties(c);
                    Font font = (Font)pd["TextFont"].GetValue(c);
                    // The expected name comes from a Font built in the same way, so the test does
                    // not depend on which name that font resolves to on the machine.
                    Assert.Equal(new object[] { new Font("Courier New", 14f).Name, 14f, FontStyle.Bold, Color.Red, Color.Yellow, ContentAlignment.BottomRight },
                        new[] { font.Name, font.Size, font.Style, pd["ForeColor"].GetValue(c), pd["BackColor"].GetValue(c), pd["TextAlign"].GetValue(c) });
                }

                // Delete with both controls selected clears the selection and empties the section.
                f.Designer.Execute(C.Delete);
                Assert.Equal(0, f.Designer.SelectedControlCount);
                Assert.Empty(f.Designer.Report.Sections["Detail"].Controls);
                Assert.Equal(new[] { L.ControlAdd, L.ControlAdd, L.ControlMove, L.ControlDelete }, changes.ToArray());
            }
        }
    }
}
