/*
 * Group order dialog: a list box shows the group header sections by their Name, and Up and Down
 * move the selected one by one place, keeping it selected. The caller assigns GroupList, shows the
 * dialog, then reads GroupList back as a new array in the order now shown.
 */
using System;
using System.Windows.Forms;

using DataReports;

namespace DataReports.Design
{
    /// <summary>The built-in group order dialog: the group headers by name, moved with Up and Down.</summary>
    public class frmGroupOrder : Form, IGroupOrderDialog
    {
        #region Member Variables
        private ListBox _Groups_pm;
        #endregion

        public frmGroupOrder()
        {
            DialogLayout_zm.Setup(this, "Group Order", 300, 250);

            _Groups_pm = new ListBox();
            // Each item is a Section object, and DisplayMember shows its Name property.
            _Groups_pm.DisplayMember = "Name";
            _Groups_pm.IntegralHeight = false;
            _Groups_pm.SetBounds(10, 10, 195, 190);

            Button up_pm = new Button();
            up_pm.Text = "Up";
            up_pm.SetBounds(215, 10, 75, 25);
            up_pm.Click += new EventHandler(OnUpClick_pm);

            Button down_pm = new Button();
            down_pm.Text = "Down";
            down_pm.SetBounds(215, 40, 75, 25);
            down_pm.Click += new EventHandler(OnDownClick_pm);

            Controls.AddRange(new Control[] { _Groups_pm, up_pm, down_pm });
        }

        #region IGroupOrderDialog
        /// <summary>Set: the group headers to order. Get: those sections in the order shown.</summary>
        public Section[] GroupList
        {
            get
            {
                Section[] list_pm = new Section[_Groups_pm.Items.Count];
                // Copies the items into a Section array. This works because the items were set
                // from a Section array.
                _Groups_pm.Items.CopyTo(list_pm, 0);
                return list_pm;
            }
            set
            {
                _Groups_pm.Items.Clear();
                _Groups_pm.Items.AddRange(value);
                // Selects the first header so Up and Down have something to move. The array must
                // hold at least one header, because index 0 of an empty list throws.
                _Groups_pm.SelectedIndex = 0;
            }
        }

        public DialogResult ShowDialogEx()
        {
            return ShowDialog();
        }
        #endregion

        #region Event Handlers
        private void OnUpClick_pm(object sender_pm, EventArgs e)
        {
            Move_pm(-1);
        }

        private void OnDownClick_pm(object sender_pm, EventArgs e)
        {
            Move_pm(1);
        }

        /// <summary>
        /// Removes the item and reinserts it at the target. With A, B, C and C selected, Up gives
        /// target 1 and the list A, C, B, with C still selected. Nothing happens when there is no
        /// selection or when the move would pass either end.
        /// </summary>
        private void Move_pm(int step_pm)
        {
            int index_pm = _Groups_pm.SelectedIndex;
            int target_pm = index_pm + step_pm;
            if (index_pm < 0 || target_pm < 0 || target_pm >= _Groups_pm.Items.Count)
            {
                return;
            }

            object item_pm = _Groups_pm.Items[index_pm];
            _Groups_pm.Items.RemoveAt(index_pm);
            _Groups_pm.Items.Insert(target_pm, item_pm);
            _Groups_pm.SelectedIndex = target_pm;
        }
        #endregion
    }
}
