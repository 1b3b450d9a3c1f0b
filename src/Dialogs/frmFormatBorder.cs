/*
 * Border dialog: a drop-down of every LineStyle value, a flat button whose background colour is
 * the line colour, and a weight box from 0.25 to 20 in steps of 0.25. Assigning Border loads the
 * controls. Reading it builds a fresh Border from them, so the object passed in is not changed by
 * the dialog.
 */
using System;
using System.Windows.Forms;

using DataReports;

namespace DataReports.Design
{
    /// <summary>The built-in Format Border dialog: line style, colour and weight.</summary>
    public class frmFormatBorder : Form, IFormatBorderDialog
    {
        #region Member Variables
        private ComboBox _LineStyle_pm;
        private Button _LineColor_pm;
        private NumericUpDown _LineWeight_pm;
        #endregion

        public frmFormatBorder()
        {
            DialogLayout_zm.Setup(this, "Format Border", 260, 140);

            DialogLayout_zm.AddLabel(this, "Style:", 10, 12);
            // Items are the boxed LineStyle values, so SelectedItem casts straight back to
            // LineStyle.
            _LineStyle_pm = DialogLayout_zm.AddList(this, Enum.GetValues(typeof(LineStyle)), 70, 12, 110);

            DialogLayout_zm.AddLabel(this, "Colour:", 10, 42);
            _LineColor_pm = new Button();
            _LineColor_pm.FlatStyle = FlatStyle.Flat;
            _LineColor_pm.SetBounds(70, 42, 110, 23);
            // The button's BackColor is the stored colour, and clicking it opens a colour picker.
            _LineColor_pm.Click += new EventHandler(OnColorClick_pm);

            DialogLayout_zm.AddLabel(this, "Weight:", 10, 72);
            _LineWeight_pm = new NumericUpDown();
            _LineWeight_pm.DecimalPlaces = 2;
            _LineWeight_pm.Increment = 0.25m;
            _LineWeight_pm.Minimum = 0.25m;
            _LineWeight_pm.Maximum = 20m;
            _LineWeight_pm.SetBounds(70, 72, 110, 21);

            Controls.AddRange(new Control[] { _LineColor_pm, _LineWeight_pm });

            // Loads a default Border so every control holds a value before the caller sets one.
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
                // NumericUpDown throws on a value outside Minimum..Maximum, so the weight is
                // clamped first: 0 becomes 0.25 and 30 becomes 20.
                _LineWeight_pm.Value = Math.Min(_LineWeight_pm.Maximum, Math.Max(_LineWeight_pm.Minimum, (decimal)value.LineWeight));
            }
        }

        public DialogResult ShowDialogEx()
        {
            return ShowDialog();
        }
        #endregion

        #region Event Handlers
        private void OnColorClick_pm(object sender_pm, EventArgs e)
        {
            using (ColorDialog dlg_pm = new ColorDialog())
            {
                // Starts the picker on the current colour and keeps that colour when the picker is
                // cancelled.
                dlg_pm.Color = _LineColor_pm.BackColor;
                if (dlg_pm.ShowDialog(this) == DialogResult.OK)
                {
                    _LineColor_pm.BackColor = dlg_pm.Color;
                }
            }
        }
        #endregion
    }
}
