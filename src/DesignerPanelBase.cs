/*
 * Provides a panel with docked horizontal and vertical scroll bars whose ranges follow the content
 * size in ScrollMinSize and the client area beside the bars. ScrollPosition turns the bar values
 * into the content's drawing origin, 22 pixels in from the top-left when unscrolled and moving
 * left and up as the bars advance. Resizing or assigning ScrollMinSize recomputes both ranges and
 * clamps the values; scroll events are passed on as HScrolled and VScrolled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataReports.Design
{
    /// <summary>
    /// A panel with its own scroll bars. The content starts at (22, 22) when not scrolled, and
    /// ScrollMinSize, the content size, sets the scroll ranges.
    /// </summary>
    internal class DesignerPanelBase : Panel
    {
        private const int Origin_pm = 22;

        private HScrollBar _HScroll_pm;
        private VScrollBar _VScroll_pm;
        private Size _ScrollMinSize_pm;

        internal event ScrollEventHandler HScrolled;
        internal event ScrollEventHandler VScrolled;

        internal DesignerPanelBase()
        {
            _HScroll_pm = new HScrollBar();
            _HScroll_pm.Dock = DockStyle.Bottom;
            _HScroll_pm.Scroll += new ScrollEventHandler(HScroll_pm);
            _VScroll_pm = new VScrollBar();
            _VScroll_pm.Dock = DockStyle.Right;
            _VScroll_pm.Scroll += new ScrollEventHandler(VScroll_pm);
            Controls.Add(_HScroll_pm);
            Controls.Add(_VScroll_pm);
            Resize += new EventHandler(ResizeBars_pm);
            ResizeBars_pm(this, EventArgs.Empty);
        }

        internal Point ScrollPosition
        {
            // For example, a horizontal value of 100 gives x = 22 - 100 = -78, so content starts
            // 78 pixels left of the panel's edge.
            get { return new Point(Origin_pm - _HScroll_pm.Value, Origin_pm - _VScroll_pm.Value); }
        }

        internal Size ScrollMinSize
        {
            get { return _ScrollMinSize_pm; }
            set
            {
                _ScrollMinSize_pm = value;
                ResizeBars_pm(this, EventArgs.Empty);
            }
        }

        /// <summary>Clamps the horizontal value to its range.</summary>
        internal void SetScrollX()
        {
            _HScroll_pm.Value = Clamp_pm(_HScroll_pm);
        }

        /// <summary>Clamps the vertical value to its range.</summary>
        internal void SetScrollY()
        {
            _VScroll_pm.Value = Clamp_pm(_VScroll_pm);
        }

        private static int Clamp_pm(ScrollBar bar)
        {
            // A scroll bar's reachable top value is Maximum - LargeChange + 1; with content 1000
            // and visible 400 the value is held to 0..601.
            return Math.Max(0, Math.Min(bar.Value, bar.Maximum - bar.LargeChange + 1));
        }

        private void ResizeBars_pm(object sender, EventArgs e)
        {
            // The bar sizes are subtracted even when a bar is hidden, and Max(1, ...) keeps the
            // visible extent positive on a tiny panel.
            int width = Math.Max(1, ClientSize.Width - _VScroll_pm.Width);
            int height = Math.Max(1, ClientSize.Height - _HScroll_pm.Height);
            SetRange_pm(_HScroll_pm, _ScrollMinSize_pm.Width, width);
            SetRange_pm(_VScroll_pm, _ScrollMinSize_pm.Height, height);
        }

        private static void SetRange_pm(ScrollBar bar, int content, int visible)
        {
            // Maximum is at least the visible extent, so LargeChange never exceeds the range;
            // Value is clamped after both are set so it fits the new range.
            bar.Maximum = Math.Max(content, visible);
            bar.LargeChange = visible;
            bar.SmallChange = 12;
            bar.Value = Clamp_pm(bar);
            // The bar shows only when content exceeds the visible area; content 300 in a 400-pixel
            // area hides it.
            bar.Visible = content > visible;
        }

        private void HScroll_pm(object sender, ScrollEventArgs e)
        {
            if (HScrolled != null)
            {
                HScrolled(this, e);
            }
        }

        private void VScroll_pm(object sender, ScrollEventArgs e)
        {
            if (VScrolled != null)
            {
                VScrolled(this, e);
            }
        }
    }
}
