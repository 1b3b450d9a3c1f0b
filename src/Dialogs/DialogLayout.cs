/*
 * Builds the common frame of the built-in dialogs. Setup turns a form into a fixed, centred dialog
 * with OK and Cancel pinned to its bottom-right corner. AddLabel and AddList place a label and a
 * drop-down on the same row as the field they describe. Callers call Setup first, then add their
 * own fields.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DataReports.Design
{
    /// <summary>What the dialogs share: a fixed dialog frame and the OK/Cancel buttons at its bottom right.</summary>
    internal static class DialogLayout_zm
    {
        internal static void Setup(Form form, string caption, int width, int height)
        {
            form.Text = caption;
            form.ClientSize = new Size(width, height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;

            // OK sits 170 pixels from the right edge and Cancel 85, both 75 wide and 35 up from
            // the bottom. For width 440 that puts OK at 270..345 and Cancel at 355..430, leaving
            // 10-pixel gaps.
            Button ok_pm = new Button();
            ok_pm.Text = "OK";
            // A DialogResult on the button closes a modal form with that result, so ShowDialog
            // returns OK or Cancel without any click handler.
            ok_pm.DialogResult = DialogResult.OK;
            ok_pm.SetBounds(width - 170, height - 35, 75, 25);
            ok_pm.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Button cancel_pm = new Button();
            cancel_pm.Text = "Cancel";
            cancel_pm.DialogResult = DialogResult.Cancel;
            cancel_pm.SetBounds(width - 85, height - 35, 75, 25);
            cancel_pm.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.Controls.Add(ok_pm);
            form.Controls.Add(cancel_pm);
            // Enter presses OK and Escape presses Cancel.
            form.AcceptButton = ok_pm;
            form.CancelButton = cancel_pm;
        }

        internal static Label AddLabel(Form form, string text, int left, int top)
        {
            Label label_pm = new Label();
            label_pm.Text = text;
            label_pm.AutoSize = true;
            // The label is shifted 3 pixels down so its text lines up with a 21-pixel field whose
            // top is on the same row.
            label_pm.Location = new Point(left, top + 3);
            form.Controls.Add(label_pm);
            return label_pm;
        }

        /// <summary>A drop-down list of the items, the first one selected.</summary>
        internal static ComboBox AddList(Form form, IEnumerable items, int left, int top, int width)
        {
            ComboBox list_pm = new ComboBox();
            // DropDownList accepts only listed items, so SelectedItem is always one of them or
            // null.
            list_pm.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object item_pm in items)
            {
                list_pm.Items.Add(item_pm);
            }
            // Preselects the first item so the dialog opens with a value. The items must not be
            // empty, because index 0 of an empty list throws.
            list_pm.SelectedIndex = 0;
            list_pm.SetBounds(left, top, width, 21);
            form.Controls.Add(list_pm);
            return list_pm;
        }
    }
}
