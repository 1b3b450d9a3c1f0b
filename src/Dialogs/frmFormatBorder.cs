using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DataReports;

namespace DataReports.Design
{
    /// <summary>The built-in Format Border dialog: line style, colour and weight, with a preview.</summary>
    public class frmFormatBorder : Form, IFormatBorderDialog
    {
        #region Member Variables
        private ComboBox _LineStyle_pm;
        private Button _LineColor_pm;
        private NumericUpDown _LineWeight_pm;
        private Panel _Preview_pm;
        #endregion

        public frmFormatBorder()
        {
            DialogLayout_zm.Setup(this, "Format Border", 330, 190);

            DialogLayout_zm.AddLabel(this, "Style:", 10, 12);
            _LineStyle_pm = new ComboBox();
            _LineStyle_pm.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (LineStyle style_pm in Enum.GetValues(typeof(LineStyle)))
            {
                _LineStyle_pm.Items.Add(style_pm);
            }
            _LineStyle_pm.SetBounds(70, 12, 110, 21);
            _LineStyle_pm.SelectedIndexChanged += new EventHandler(OnChanged_pm);

            DialogLayout_zm.AddLabel(this, "Colour:", 10, 42);
            _LineColor_pm = new Button();
            _LineColor_pm.FlatStyle = FlatStyle.Flat;
            _LineColor_pm.SetBounds(70, 42, 110, 23);
            _LineColor_pm.Click += new EventHandler(OnColorClick_pm);

            DialogLayout_zm.AddLabel(this, "Weight:", 10, 72);
            _LineWeight_pm = new NumericUpDown();
            _LineWeight_pm.DecimalPlaces = 2;
            _LineWeight_pm.Increment = 0.25m;
            _LineWeight_pm.Minimum = 0.25m;
            _LineWeight_pm.Maximum = 20m;
            _LineWeight_pm.SetBounds(70, 72, 110, 21);
            _LineWeight_pm.ValueChanged += new EventHandler(OnChanged_pm);

            _Preview_pm = new Panel();
            _Preview_pm.BackColor = Color.White;
            _Preview_pm.BorderStyle = BorderStyle.Fixed3D;
            _Preview_pm.SetBounds(195, 12, 125, 105);
            _Preview_pm.Paint += new PaintEventHandler(OnPreviewPaint_pm);

            Controls.AddRange(new Control[] { _LineStyle_pm, _LineColor_pm, _LineWeight_pm, _Preview_pm });

            Border = new Border();
        }

        #region IFormatBorderDialog
        /// <summary>Get: a new Border made from the controls. Set: loads the controls.</summary>
        public Border Border
        {
            get
            {
                Border border_pm = new Border();
                border_pm.LineStyle = (LineStyle)_LineStyle_pm.SelectedItem;
                border_pm.LineColor = _LineColor_pm.BackColor;
                border_pm.LineWeight = (float)_LineWeight_pm.Value;
                return border_pm;
            }
            set
            {
                _LineStyle_pm.SelectedItem = value.LineStyle;
                _LineColor_pm.BackColor = value.LineColor;
                _LineWeight_pm.Value = Math.Min(_LineWeight_pm.Maximum, Math.Max(_LineWeight_pm.Minimum, (decimal)value.LineWeight));
                _Preview_pm.Invalidate();
            }
        }

        public DialogResult ShowDialogEx()
        {
            return ShowDialog();
        }
        #endregion

        #region Event Handlers
        private void OnChanged_pm(object sender_pm, EventArgs e)
        {
            _Preview_pm.Invalidate();
        }

        private void OnColorClick_pm(object sender_pm, EventArgs e)
        {
            using (ColorDialog dlg_pm = new ColorDialog())
            {
                dlg_pm.Color = _LineColor_pm.BackColor;
                if (dlg_pm.ShowDialog(this) == DialogResult.OK)
                {
                    _LineColor_pm.BackColor = dlg_pm.Color;
                    _Preview_pm.Invalidate();
                }
            }
        }

        private void OnPreviewPaint_pm(object sender_pm, PaintEventArgs e)
        {
            if (_LineStyle_pm.SelectedItem == null || (LineStyle)_LineStyle_pm.SelectedItem == LineStyle.Transparent)
            {
                return;
            }

            using (Pen pen_pm = new Pen(_LineColor_pm.BackColor, (float)_LineWeight_pm.Value))
            {
                switch ((LineStyle)_LineStyle_pm.SelectedItem)
                {
                    case LineStyle.Dash: pen_pm.DashStyle = DashStyle.Dash; break;
                    case LineStyle.Dot: pen_pm.DashStyle = DashStyle.Dot; break;
                    case LineStyle.DashDot: pen_pm.DashStyle = DashStyle.DashDot; break;
                    case LineStyle.DashDotDot: pen_pm.DashStyle = DashStyle.DashDotDot; break;
                }
                e.Graphics.DrawRectangle(pen_pm, 15, 15, _Preview_pm.ClientSize.Width - 30, _Preview_pm.ClientSize.Height - 30);
            }
        }
        #endregion
    }
}
