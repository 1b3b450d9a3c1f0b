using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    /// <summary>
    /// Moving, sizing and arranging controls on the design surface. The mouse goes through the panel's own
    /// mouse events; keys are X key events sent to the form, so that Mono's keyboard sets Control.ModifierKeys
    /// and hands WM_KEYDOWN to the focused panel, as a real keyboard does.
    /// </summary>
    public class SurfaceArrangeTests
    {
        private const int XK_Shift = 0xffe1, XK_Control = 0xffe3, XK_Left = 0xff51, XK_Right = 0xff53, XK_Down = 0xff54;

        [StructLayout(LayoutKind.Sequential)]
        private struct XKeyEvent
        {
            public int type; public IntPtr serial; public int send_event; public IntPtr display, window, root, subwindow, time;
            public int x, y, x_root, y_root; public uint state, keycode; public int same_screen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)] public IntPtr[] pad;
        }
        [DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr d);
        [DllImport("libX11")] private static extern int XSync(IntPtr d, bool discard);
        [DllImport("libX11")] private static extern byte XKeysymToKeycode(IntPtr d, IntPtr keysym);
        [DllImport("libX11")] private static extern int XSendEvent(IntPtr d, IntPtr w, bool propagate, IntPtr mask, ref XKeyEvent e);

        private static void Key(DesignerForm f, int keysym, bool down)
        {
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            XKeyEvent e = new XKeyEvent { type = down ? 2 : 3, display = d, window = f.Form.Handle, keycode = XKeysymToKeycode(d, (IntPtr)keysym), same_screen = 1 };
            XSendEvent(d, f.Form.Handle, true, (IntPtr)(down ? 1 : 2), ref e);
            XSync(d, false);
            XCloseDisplay(d);
            for (int i = 0; i < 10; i++)
            {
                System.Threading.Thread.Sleep(5);
                Application.DoEvents();
            }
        }

        private static void Press(DesignerForm f, int keysym, bool ctrl = false, bool shift = false)
        {
            if (ctrl) Key(f, XK_Control, true);
            if (shift) Key(f, XK_Shift, true);
            Key(f, keysym, true);
            Key(f, keysym, false);
            if (shift) Key(f, XK_Shift, false);
            if (ctrl) Key(f, XK_Control, false);
        }

        private static void Mouse(DesignerForm f, string what, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Point p = f.Band("Detail").TranslatePoint;
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(f.Panel, new object[] { new MouseEventArgs(button, 1, p.X + x, p.Y + y, 0) });
        }

        private static void Drag(DesignerForm f, int x1, int y1, int x2, int y2)
        {
            Mouse(f, "Down", x1, y1);
            Mouse(f, "Move", (x1 + x2) / 2, (y1 + y2) / 2);
            Mouse(f, "Move", x2, y2);
            Mouse(f, "Up", x2, y2);
        }

        private static void Click(DesignerForm f, int x, int y, bool shift = false, MouseButtons button = MouseButtons.Left)
        {
            if (shift) Key(f, XK_Shift, true);
            Mouse(f, "Down", x, y, button);
            Mouse(f, "Up", x, y, button);
            if (shift) Key(f, XK_Shift, false);
        }

        /// <summary>Draws a control with the example's toolbox in the Detail band (section coordinates).</summary>
        private static obtaDexControl Add(DesignerForm f, string tool, int x1, int y1, int x2, int y2)
        {
            foreach (ToolboxItem item in f.Toolbox.Items)
            {
                if (item.DisplayName == tool) f.Toolbox.SelectedItem = item;
            }
            Drag(f, x1, y1, x2, y2);
            return (obtaDexControl)f.Designer.GetSelection[0];
        }

        private static void Put(obtaDexControl c, RectangleF r)
        {
            PropertyDescriptorCollection pd = TypeDescriptor.GetProperties(c);
            pd["Left"].SetValue(c, r.X);
            pd["Top"].SetValue(c, r.Y);
            pd["Width"].SetValue(c, r.Width);
            pd["Height"].SetValue(c, r.Height);
        }

        /// <summary>Three labels a, b, c stepping down to the right; a clicked, c and then b Shift+clicked, so b is primary.</summary>
        private static obtaDexControl[] Three(DesignerForm f, List<LayoutChangedType> changes)
        {
            obtaDexControl[] l = { Add(f, "Label", 12, 12, 48, 30), Add(f, "Label", 84, 42, 132, 66), Add(f, "Label", 180, 90, 240, 120) };
            Click(f, 20, 20);
            Click(f, 190, 100, true);
            Click(f, 90, 50, true);
            f.Designer.LayoutChanged += delegate(object s, LayoutChangedArgs e) { changes.Add(e.Type); };
            return l;
        }

        private static readonly RectangleF[] Start = { new RectangleF(12, 12, 36, 18), new RectangleF(84, 42, 48, 24), new RectangleF(180, 90, 60, 30) };

        /// <summary>Runs each command from the three labels' start and returns the bounds it leaves.</summary>
        private static Dictionary<CommandType, RectangleF[]> Run(DesignerForm f, obtaDexControl[] l, params CommandType[] commands)
        {
            Dictionary<CommandType, RectangleF[]> result = new Dictionary<CommandType, RectangleF[]>();
            foreach (CommandType cmd in commands)
            {
                for (int i = 0; i < 3; i++) Put(l[i], Start[i]);
                f.Designer.Execute(cmd);
                result[cmd] = new[] { l[0].Bounds, l[1].Bounds, l[2].Bounds };
            }
            return result;
        }

        private static RectangleF R(float x, float y, float w, float h)
        {
            return new RectangleF(x, y, w, h);
        }

        [Fact]
        public void MouseDragSizerHandlesAndLineHandles_LandOnTheSixPixelGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                f.Designer.LayoutChanged += delegate(object s, LayoutChangedArgs e) { changes.Add(e.Type); };
                obtaDexControl c = Add(f, "Label", 60, 42, 132, 72);
                Assert.Equal(R(60, 42, 72, 30), c.Bounds);

                // The drag passes over the control's own bottom handle on its way; it must not lose the way so far.
                Drag(f, 90, 50, 98, 75);
                Assert.Equal(R(66, 66, 72, 30), c.Bounds);
                Drag(f, 90, 80, 1, 1);
                Assert.Equal(R(0, 0, 72, 30), c.Bounds);

                // Each of the eight handles dragged 13 pixels right and down moves its edges by 12.
                RectangleF[] sized = { R(72, 54, 60, 18), R(72, 42, 60, 30), R(72, 42, 60, 42), R(60, 42, 72, 42),
                    R(60, 42, 84, 42), R(60, 42, 84, 30), R(60, 54, 84, 18), R(60, 54, 72, 18) };
                int[][] handle = { new[] { 57, 39 }, new[] { 57, 57 }, new[] { 57, 75 }, new[] { 96, 75 },
                    new[] { 135, 75 }, new[] { 135, 57 }, new[] { 135, 39 }, new[] { 96, 39 } };
                for (int i = 0; i < 8; i++)
                {
                    Put(c, R(60, 42, 72, 30));
                    Drag(f, handle[i][0], handle[i][1], handle[i][0] + 13, handle[i][1] + 13);
                    Assert.Equal(sized[i], c.Bounds);
                }

                obtaDexLine line = (obtaDexLine)Add(f, "Line", 180, 12, 240, 42);
                Drag(f, 180, 12, 190, 32);
                Drag(f, 240, 42, 253, 43);
                Assert.Equal(new[] { 186f, 30f, 252f, 42f }, new[] { line.X1, line.Y1, line.X2, line.Y2 });
                Assert.Equal(new[] { LayoutChangedType.ControlMove, LayoutChangedType.ControlSize }, new[] { changes[2], changes[3] });
            }
        }

        [Fact]
        public void ArrowKeys_MoveByAPixel_ShiftSizes_CtrlStepsOnTheGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                obtaDexControl c = Add(f, "Label", 60, 42, 132, 72);
                Click(f, 70, 50);
                Press(f, XK_Right);
                Press(f, XK_Down);
                Assert.Equal(R(61, 43, 72, 30), c.Bounds);
                Press(f, XK_Right, ctrl: true);
                Press(f, XK_Down, ctrl: true);
                Assert.Equal(R(66, 48, 72, 30), c.Bounds);
                Press(f, XK_Right, shift: true);
                Press(f, XK_Down, shift: true);
                Assert.Equal(R(66, 48, 73, 31), c.Bounds);
                Press(f, XK_Right, true, true);
                Press(f, XK_Down, true, true);
                Assert.Equal(R(66, 48, 78, 36), c.Bounds);
                Press(f, XK_Left, true, true);
                Press(f, XK_Left, ctrl: true);
                Assert.Equal(R(60, 48, 72, 36), c.Bounds);
            }
        }

        [Fact]
        public void AlignCommands_LineTheSelectionUpWithThePrimaryControl()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                obtaDexControl[] l = Three(f, changes);
                Assert.Equal(3, f.Designer.SelectedControlCount);
                Dictionary<CommandType, RectangleF[]> r = Run(f, l, CommandType.AlignLeft, CommandType.AlignCenter, CommandType.AlignRight,
                    CommandType.AlignTop, CommandType.AlignMiddle, CommandType.AlignBottom);
                Assert.Equal(new[] { R(84, 12, 36, 18), Start[1], R(84, 90, 60, 30) }, r[CommandType.AlignLeft]);
                Assert.Equal(new[] { R(90, 12, 36, 18), Start[1], R(78, 90, 60, 30) }, r[CommandType.AlignCenter]);
                Assert.Equal(new[] { R(96, 12, 36, 18), Start[1], R(72, 90, 60, 30) }, r[CommandType.AlignRight]);
                Assert.Equal(new[] { R(12, 42, 36, 18), Start[1], R(180, 42, 60, 30) }, r[CommandType.AlignTop]);
                Assert.Equal(new[] { R(12, 45, 36, 18), Start[1], R(180, 39, 60, 30) }, r[CommandType.AlignMiddle]);
                Assert.Equal(new[] { R(12, 48, 36, 18), Start[1], R(180, 36, 60, 30) }, r[CommandType.AlignBottom]);
                Assert.Equal(6, changes.FindAll(t => t == LayoutChangedType.ControlMove).Count);
            }
        }

        [Fact]
        public void EqualCommands_GiveTheSelectionThePrimarysSize()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                obtaDexControl[] l = Three(f, changes);
                Dictionary<CommandType, RectangleF[]> r = Run(f, l, CommandType.EqualWidth, CommandType.EqualHeight, CommandType.EqualSize);
                Assert.Equal(new[] { R(12, 12, 48, 18), Start[1], R(180, 90, 48, 30) }, r[CommandType.EqualWidth]);
                Assert.Equal(new[] { R(12, 12, 36, 24), Start[1], R(180, 90, 60, 24) }, r[CommandType.EqualHeight]);
                Assert.Equal(new[] { R(12, 12, 48, 24), Start[1], R(180, 90, 48, 24) }, r[CommandType.EqualSize]);
                Assert.Equal(new[] { LayoutChangedType.ControlSize, LayoutChangedType.ControlSize, LayoutChangedType.ControlSize }, changes.ToArray());
            }
        }

        [Fact]
        public void SpaceCommands_SpreadAndCloseTheGapsAroundThePrimary()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                obtaDexControl[] l = Three(f, changes);
                Dictionary<CommandType, RectangleF[]> r = Run(f, l, CommandType.SpaceEqualHorizontal, CommandType.SpaceIncreaseHorizontal,
                    CommandType.SpaceDecreaseHorizontal, CommandType.SpaceRemoveHorizontal, CommandType.SpaceEqualVertical,
                    CommandType.SpaceIncreaseVertical, CommandType.SpaceDecreaseVertical, CommandType.SpaceRemoveVertical);
                Func<CommandType, float[]> lefts = c => new[] { r[c][0].X, r[c][1].X, r[c][2].X };
                Func<CommandType, float[]> tops = c => new[] { r[c][0].Y, r[c][1].Y, r[c][2].Y };
                Assert.Equal(new[] { 12f, 90f, 180f }, lefts(CommandType.SpaceEqualHorizontal));
                Assert.Equal(new[] { 0f, 84f, 192f }, lefts(CommandType.SpaceIncreaseHorizontal));
                Assert.Equal(new[] { 24f, 84f, 168f }, lefts(CommandType.SpaceDecreaseHorizontal));
                Assert.Equal(new[] { 48f, 84f, 132f }, lefts(CommandType.SpaceRemoveHorizontal));
                Assert.Equal(new[] { 12f, 48f, 90f }, tops(CommandType.SpaceEqualVertical));
                Assert.Equal(new[] { 0f, 42f, 102f }, tops(CommandType.SpaceIncreaseVertical));
                Assert.Equal(new[] { 24f, 42f, 78f }, tops(CommandType.SpaceDecreaseVertical));
                Assert.Equal(new[] { 24f, 42f, 66f }, tops(CommandType.SpaceRemoveVertical));
                Assert.Equal(8, changes.FindAll(t => t == LayoutChangedType.ControlMove).Count);
            }
        }

        [Fact]
        public void CenterAndGridCommands_CenterInTheReportAndSnapToTheGrid()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                obtaDexControl[] l = Three(f, changes);
                float width = f.Designer.Report.ReportWidth, height = f.Designer.Report.Sections["Detail"].Height;
                Dictionary<CommandType, RectangleF[]> r = Run(f, l, CommandType.CenterHorizontally, CommandType.CenterVertically);
                Assert.Equal(width / 2 - 114, r[CommandType.CenterHorizontally][0].X);
                Assert.Equal(height / 2 - 54, r[CommandType.CenterVertically][0].Y);
                for (int i = 0; i < 3; i++) Put(l[i], RectangleF.Inflate(Start[i], 0.5f, 0.5f));
                f.Designer.Execute(CommandType.AlignToGrid);
                Assert.Equal(new[] { R(12, 12, 37, 19), R(84, 42, 49, 25), R(180, 90, 61, 31) }, new[] { l[0].Bounds, l[1].Bounds, l[2].Bounds });
                f.Designer.Execute(CommandType.SizeToGrid);
                Assert.Equal(new[] { R(12, 12, 42, 24), R(84, 42, 54, 30), R(180, 90, 66, 36) }, new[] { l[0].Bounds, l[1].Bounds, l[2].Bounds });
                Assert.Equal(LayoutChangedType.ControlSize, changes[3]);
            }
        }

        [Fact]
        public void ZOrderAndDelete_FromExecuteAndFromTheControlContextMenu()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                obtaDexControl[] l = Three(f, changes);
                Func<string> order = () => "" + l[0].Index + l[1].Index + l[2].Index;
                f.Designer.Execute(CommandType.BringToFront);
                Assert.Equal("021", order());
                f.Designer.Execute(CommandType.SendToBack);
                Assert.Equal("102", order());

                Click(f, 190, 100, button: MouseButtons.Right);
                Menu.MenuItemCollection menu = f.Panel.ContextMenu.MenuItems;
                Assert.Equal(3, f.Designer.SelectedControlCount);
                menu[8].PerformClick();
                Assert.Equal("210", order());
                menu[7].PerformClick();
                Assert.Equal("102", order());
                Assert.Equal(new[] { LayoutChangedType.ControlZOrder, LayoutChangedType.ControlZOrder, LayoutChangedType.ControlZOrder, LayoutChangedType.ControlZOrder }, changes.ToArray());

                Click(f, 300, 150);
                Click(f, 20, 20, button: MouseButtons.Right);
                menu[5].PerformClick();
                Assert.Equal(2, f.Designer.Report.Sections["Detail"].Controls.Count);
                Click(f, 300, 150);
                Click(f, 90, 50);
                f.Designer.Execute(CommandType.Delete);
                Assert.Equal(new[] { l[2] }, new List<obtaDexControl>(Cast(f.Designer.Report.Sections["Detail"].Controls)).ToArray());
                Assert.Equal(LayoutChangedType.ControlDelete, changes[changes.Count - 1]);
            }
        }

        private static IEnumerable<obtaDexControl> Cast(System.Collections.IEnumerable e)
        {
            foreach (obtaDexControl c in e) yield return c;
        }

        [Fact]
        public void AlignSpaceAndEqual_WithOneControlSelected_DoNothing()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                obtaDexControl[] l = Three(f, changes);
                Click(f, 300, 150);
                Click(f, 90, 50);
                changes.Clear();
                Assert.Equal(1, f.Designer.SelectedControlCount);
                foreach (KeyValuePair<CommandType, RectangleF[]> r in Run(f, l, CommandType.AlignLeft, CommandType.AlignCenter, CommandType.AlignRight,
                    CommandType.AlignTop, CommandType.AlignMiddle, CommandType.AlignBottom, CommandType.EqualWidth, CommandType.EqualHeight,
                    CommandType.EqualSize, CommandType.SpaceEqualHorizontal, CommandType.SpaceIncreaseHorizontal, CommandType.SpaceDecreaseHorizontal,
                    CommandType.SpaceRemoveHorizontal, CommandType.SpaceEqualVertical, CommandType.SpaceIncreaseVertical,
                    CommandType.SpaceDecreaseVertical, CommandType.SpaceRemoveVertical, CommandType.BringToFront, CommandType.SendToBack))
                {
                    Assert.Equal(Start, r.Value);
                }
                Assert.Empty(changes);
            }
        }

        [Fact]
        public void SetSelectionFontAndColours_ChangeTheSelection_AndTheCallerHearsOfIt()
        {
            using (DesignerForm f = new DesignerForm())
            {
                List<LayoutChangedType> changes = new List<LayoutChangedType>();
                int selectionChanged = 0;
                f.Designer.LayoutChanged += delegate(object s, LayoutChangedArgs e) { changes.Add(e.Type); };
                f.Designer.SelectionChanged += delegate { selectionChanged++; };
                obtaDexLabel a = (obtaDexLabel)Add(f, "Label", 12, 12, 60, 30);
                obtaDexTextBox b = (obtaDexTextBox)Add(f, "TextBox", 84, 42, 132, 66);
                Assert.Equal(new[] { LayoutChangedType.ControlAdd, LayoutChangedType.ControlAdd }, changes.ToArray());

                f.Designer.SetSelectionFontStyle(FontStyle.Bold);
                Assert.Equal(FontStyle.Bold, b.TextFont.Style);
                Assert.Equal(FontStyle.Regular, a.TextFont.Style);
                selectionChanged = 0;
                Click(f, 20, 20);
                Click(f, 90, 50, true);
                Assert.True(selectionChanged >= 2);
                Assert.Equal(2, f.Designer.SelectedControlCount);
                Assert.Equal(new object[] { b, a }, f.Designer.GetSelection);

                // The primary (first selected) text box is bold, so Bold clears it from both; pressed again it sets it on both.
                f.Designer.SetSelectionFontStyle(FontStyle.Bold);
                Assert.Equal(new[] { FontStyle.Regular, FontStyle.Regular }, new[] { a.TextFont.Style, b.TextFont.Style });
                f.Designer.SetSelectionFontStyle(FontStyle.Bold);
                Assert.Equal(new[] { FontStyle.Bold, FontStyle.Bold }, new[] { a.TextFont.Style, b.TextFont.Style });

                f.Designer.SetSelectionFontName("Courier New");
                f.Designer.SetSelectionFontSize(14f);
                f.Designer.SetSelectionForeColor(Color.Red);
                f.Designer.SetSelectionBackColor(Color.Yellow);
                f.Designer.SetSelectionTextAlign(ContentAlignment.BottomRight);
                string courier = new Font("Courier New", 14f).Name;
                Assert.Equal(new object[] { courier, 14f, FontStyle.Bold, Color.Red, Color.Yellow, ContentAlignment.BottomRight },
                    new object[] { a.TextFont.Name, a.TextFont.Size, a.TextFont.Style, a.ForeColor, a.BackColor, a.TextAlign });
                Assert.Equal(new object[] { courier, 14f, FontStyle.Bold, Color.Red, Color.Yellow, ContentAlignment.BottomRight },
                    new object[] { b.TextFont.Name, b.TextFont.Size, b.TextFont.Style, b.ForeColor, b.BackColor, b.TextAlign });

                f.Designer.Execute(CommandType.Delete);
                Assert.Equal(LayoutChangedType.ControlDelete, changes[changes.Count - 1]);
                Assert.Equal(0, f.Designer.SelectedControlCount);
                Assert.Empty(f.Designer.Report.Sections["Detail"].Controls);
            }
        }
    }
}
