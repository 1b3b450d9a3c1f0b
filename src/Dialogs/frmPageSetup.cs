/*
 * Page setup dialog: a drop-down of every PaperKind value, width and height boxes, Portrait and
 * Landscape radio buttons and four margin boxes, all in inches from 0 to 100 in steps of 0.1.
 * Assigning PageSetting loads the controls, clamping each number into range. Reading it builds a
 * new PageSettings from the controls, so the object passed in is not changed. The constructor
 * loads a default PageSettings so the getter always finds values.
 */
using System;
using PaperKind = System.Drawing.Printing.PaperKind;
using System.Windows.Forms;

using DataReports;

namespace DataReports.Design
{
    /// <summary>The built-in page setup dialog: paper kind and size, orientation and margins, in inches.</summary>
    public class frmPageSetup : Form, IPageSetupDialog
    {
        #region Member Variables
        private ComboBox _PaperKind_pm;
        private NumericUpDown _PaperWidth_pm;
        private NumericUpDown _PaperHeight_pm;
        private RadioButton _Portrait_pm;
        private RadioButton _Landscape_pm;
        private NumericUpDown _Left_pm;
        private NumericUpDown _Right_pm;
        private NumericUpDown _Top_pm;
        private NumericUpDown _Bottom_pm;
        #endregion

        public frmPageSetup()
        {
            DialogLayout_zm.Setup(this, "Page Setup", 360, 250);

            DialogLayout_zm.AddLabel(this, "Paper:", 10, 12);
            // Items are the boxed PaperKind values, so SelectedItem casts straight back.
            _PaperKind_pm = DialogLayout_zm.AddList(this, Enum.GetValues(typeof(PaperKind)), 70, 12, 280);

            DialogLayout_zm.AddLabel(this, "Width:", 10, 42);
            _PaperWidth_pm = NewInches_pm(70, 42);
            DialogLayout_zm.AddLabel(this, "Height:", 190, 42);
            _PaperHeight_pm = NewInches_pm(250, 42);

            DialogLayout_zm.AddLabel(this, "Orientation:", 10, 72);
            _Portrait_pm = new RadioButton();
            _Portrait_pm.Text = "Portrait";
            _Portrait_pm.SetBounds(90, 72, 100, 21);
            _Landscape_pm = new RadioButton();
            _Landscape_pm.Text = "Landscape";
            // Both radio buttons sit directly on the form, so checking one unchecks the other.
            _Landscape_pm.SetBounds(190, 72, 100, 21);

            // The group box is only a frame. The margin labels and boxes are added to the form,
            // not to the box, at coordinates inside it.
            GroupBox margins_pm = new GroupBox();
            margins_pm.Text = "Margins (inches)";
            margins_pm.SetBounds(10, 102, 340, 95);
            Controls.Add(margins_pm);

            DialogLayout_zm.AddLabel(this, "Left:", 20, 127);
            _Left_pm = NewInches_pm(70, 127);
            DialogLayout_zm.AddLabel(this, "Right:", 190, 127);
            _Right_pm = NewInches_pm(250, 127);
            DialogLayout_zm.AddLabel(this, "Top:", 20, 160);
            _Top_pm = NewInches_pm(70, 160);
            DialogLayout_zm.AddLabel(this, "Bottom:", 190, 160);
            _Bottom_pm = NewInches_pm(250, 160);

            Controls.AddRange(new Control[] { _Portrait_pm, _Landscape_pm });
            // Moved behind the other controls so the frame, which covers the same area, does not
            // hide the margin fields.
            margins_pm.SendToBack();

            PageSetting = new PageSettings();
        }

        #region IPageSetupDialog
        /// <summary>Get: a new PageSettings made from the controls. Set: loads the controls.</summary>
        public PageSettings PageSetting
        {
            get
            {
                PageSettings page_pm = new PageSettings();
                page_pm.PaperKind = (PaperKind)_PaperKind_pm.SelectedItem;
                page_pm.PaperWidth = (float)_PaperWidth_pm.Value;
                page_pm.PaperHeight = (float)_PaperHeight_pm.Value;
                // Landscape only when its button is checked. Otherwise, including when neither
                // button is checked, the result is Portrait.
                page_pm.Orientation = _Landscape_pm.Checked ? PageOrientation.Landscape : PageOrientation.Portrait;
                page_pm.Margins.Left = (float)_Left_pm.Value;
                page_pm.Margins.Right = (float)_Right_pm.Value;
                page_pm.Margins.Top = (float)_Top_pm.Value;
                page_pm.Margins.Bottom = (float)_Bottom_pm.Value;
                return page_pm;
            }
            set
            {
                _PaperKind_pm.SelectedItem = value.PaperKind;
                SetInches_pm(_PaperWidth_pm, value.PaperWidth);
                SetInches_pm(_PaperHeight_pm, value.PaperHeight);
                // When the orientation is neither Portrait nor Landscape, both buttons end up
                // unchecked, and reading the setting back then gives Portrait.
                _Portrait_pm.Checked = value.Orientation == PageOrientation.Portrait;
                _Landscape_pm.Checked = value.Orientation == PageOrientation.Landscape;
                SetInches_pm(_Left_pm, value.Margins.Left);
                SetInches_pm(_Right_pm, value.Margins.Right);
                SetInches_pm(_Top_pm, value.Margins.Top);
                SetInches_pm(_Bottom_pm, value.Margins.Bottom);
            }
        }

        public DialogResult ShowDialogEx()
        {
            return ShowDialog();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates an inch box at the given spot and adds it to the form itself. Minimum keeps the
        /// NumericUpDown default of 0.
        /// </summary>
        private NumericUpDown NewInches_pm(int left_pm, int top_pm)
        {
            NumericUpDown box_pm = new NumericUpDown();
            box_pm.DecimalPlaces = 2;
            box_pm.Increment = 0.1m;
            box_pm.Maximum = 100m;
            box_pm.SetBounds(left_pm, top_pm, 90, 21);
            Controls.Add(box_pm);
            return box_pm;
        }

        private static void SetInches_pm(NumericUpDown box_pm, float inches_pm)
        {
            // NumericUpDown throws on out-of-range values, so the inches are clamped first: 120
            // becomes 100 and -1 becomes 0.
            box_pm.Value = Math.Min(box_pm.Maximum, Math.Max(box_pm.Minimum, (decimal)inches_pm));
        }
        #endregion
    }
}
