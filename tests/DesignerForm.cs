using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataReports.Design;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DataReports.Tests
{
    /// <summary>A shown form hosting the designer, its trees, its property grid and the example program's toolbox, as a caller sets them up.</summary>
    internal sealed class DesignerForm : IDisposable
    {
        internal readonly Form Form = new Form();
        internal readonly EndUserDesignerEx Designer = new EndUserDesignerEx();
        internal readonly Example.Toolbox Toolbox = new Example.Toolbox();

        internal DesignerForm(IDataSourceDialog dataSource = null, IFormatBorderDialog border = null, IGroupOrderDialog groupOrder = null,
            IRTFEditorDialog rtf = null, IPageSetupDialog pageSetup = null, object messageBox = null, Languages languages = null)
        {
            Form.Size = new Size(1000, 700);
            Designer.Dock = DockStyle.Fill;
            Designer.InitializeDesigner(Toolbox, dataSource, border, null, groupOrder, rtf, pageSetup, null, messageBox, languages);
            Form.Controls.Add(Designer);
            Panel side = new Panel();
            side.Dock = DockStyle.Right;
            side.Width = 250;
            Designer.DataFieldExplorer.Dock = DockStyle.Bottom;
            side.Controls.AddRange(new Control[] { Designer.ReportExplorer, Designer.DataFieldExplorer, Designer.PropertyGrid });
            Form.Controls.Add(side);
            Form.Controls.Add(Toolbox);
            Form.Show();
            Application.DoEvents();
        }

        internal DesignerPanel Panel
        {
            get { return Designer.Designer; }
        }

        internal DesignerSection Band(string name)
        {
            return Panel.SectionDesigners[name];
        }

        /// <summary>Calls one of the panel's protected Control handlers (OnMouseDown, OnDragDrop, OnPaint...) as the user's input would.</summary>
        internal void Raise(string handler, EventArgs e)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Panel, new object[] { e });
        }

        private Point Origin(string band)
        {
            return band == null ? Point.Empty : Band(band).TranslatePoint;
        }

        /// <summary>
        /// A mouse event ("Down", "Move" or "Up") at (x, y) in the band's body coordinates (DesignerSection.TranslatePoint);
        /// with no band, in the panel's.
        /// </summary>
        internal void Mouse(string what, string band, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Point at = Origin(band);
            Raise("OnMouse" + what, new MouseEventArgs(button, what == "Move" ? 0 : 1, at.X + x, at.Y + y, 0));
            Application.DoEvents();
        }

        /// <summary>Presses at (x1, y1) of the band, moves by the halfway point to (x2, y2) of endBand (or the band) and releases there.</summary>
        internal void Drag(string band, int x1, int y1, int x2, int y2, string endBand = null)
        {
            endBand = endBand ?? band;
            Point start = Origin(band), end = Origin(endBand);
            Mouse("Down", band, x1, y1);
            Mouse("Move", null, (start.X + x1 + end.X + x2) / 2, (start.Y + y1 + end.Y + y2) / 2);
            Mouse("Move", endBand, x2, y2);
            Mouse("Up", endBand, x2, y2);
        }

        /// <summary>Presses and releases the button at (x, y) of the band (see Mouse) while holding the modifiers (Keys.Shift, Keys.Control).</summary>
        internal void Click(string band, int x, int y, MouseButtons button = MouseButtons.Left, Keys modifiers = Keys.None)
        {
            Holding(modifiers, () =>
            {
                Mouse("Down", band, x, y, button);
                Mouse("Up", band, x, y, button);
            });
        }

        /// <summary>Picks the toolbox's tool by its display name, as the next press and drag on the panel adds.</summary>
        internal void Tool(string name)
        {
            Toolbox.SelectedItem = Toolbox.Items.Cast<ToolboxItem>().First(t => t.DisplayName == name);
        }

        /// <summary>Adds a control with the tool by a drag (see Drag) and returns it: the selection.</summary>
        internal obtaDexControl Add(string tool, string band, int x1, int y1, int x2, int y2, string endBand = null)
        {
            Tool(tool);
            Drag(band, x1, y1, x2, y2, endBand);
            return (obtaDexControl)Designer.GetSelection[0];
        }

        /// <summary>
        /// A key pressed or released on the keyboard, as Mono's X11 driver receives it: it passes through Mono's
        /// keyboard state (Control.ModifierKeys) and reaches the panel's WndProc.
        /// </summary>
        internal void Key(Keys key, bool down)
        {
            Assembly swf = typeof(Control).Assembly;
            Type msgType = swf.GetType("System.Windows.Forms.MSG");
            object msg = Activator.CreateInstance(msgType);
            FieldInfo message = msgType.GetField("message", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            message.SetValue(msg, Enum.ToObject(message.FieldType, down ? 0x100 : 0x101));
            msgType.GetField("wParam", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(msg, (IntPtr)(int)key);
            Queue keys = new Queue();
            keys.Enqueue(msg);
            swf.GetType("System.Windows.Forms.XplatUI").GetMethod("SendInput", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { Panel.Handle, keys });
            Application.DoEvents();
        }

        /// <summary>Presses and releases a key with its modifiers, as in KeyData: Keys.Right | Keys.Control | Keys.Shift.</summary>
        internal void Press(Keys keyData)
        {
            Holding(keyData & Keys.Modifiers, () =>
            {
                Key(keyData & Keys.KeyCode, true);
                Key(keyData & Keys.KeyCode, false);
            });
        }

        /// <summary>Holds the modifiers (Keys.Control, Keys.Shift) down, as Control.ModifierKeys tells, while the action runs.</summary>
        private void Holding(Keys modifiers, Action action)
        {
            Keys[] held = new[] { Keys.Control, Keys.Shift }.Where(m => (modifiers & m) != 0)
                .Select(m => m == Keys.Shift ? Keys.ShiftKey : Keys.ControlKey).ToArray();
            foreach (Keys k in held) Key(k, true);
            try
            {
                Assert.Equal(modifiers, Control.ModifierKeys);
                action();
            }
            finally
            {
                foreach (Keys k in held) Key(k, false);
            }
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
