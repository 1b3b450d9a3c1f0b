/*
 * Data source dialog with three fields: the adapter kind chosen from a fixed list, a single-line
 * connection string and a multi-line SQL text. Each interface property reads or writes its control
 * directly. Values set before ShowDialogEx therefore appear in the dialog, and the caller reads
 * the edited values after it returns.
 */
using System.Windows.Forms;

namespace DataReports.Design
{
    /// <summary>The built-in data source dialog: adapter kind, connection string and SQL text.</summary>
    public class frmDataSource : Form, IDataSourceDialog
    {
        #region Member Variables
        private ComboBox _AdapterType_pm;
        private TextBox _ConnectionString_pm;
        private TextBox _SqlCommandText_pm;
        #endregion

        public frmDataSource()
        {
            DialogLayout_zm.Setup(this, "Data Source", 440, 280);

            DialogLayout_zm.AddLabel(this, "Adapter:", 10, 12);
            // The list holds exactly these three names, which is what the AdapterType property
            // reads back.
            _AdapterType_pm = DialogLayout_zm.AddList(this, new string[] { "oledb", "sql", "odbc" }, 120, 12, 120);

            DialogLayout_zm.AddLabel(this, "Connection string:", 10, 42);
            _ConnectionString_pm = new TextBox();
            _ConnectionString_pm.SetBounds(120, 42, 310, 21);

            DialogLayout_zm.AddLabel(this, "SQL:", 10, 72);
            _SqlCommandText_pm = new TextBox();
            _SqlCommandText_pm.Multiline = true;
            // AcceptsReturn makes Enter start a new SQL line instead of pressing the form's OK
            // button.
            _SqlCommandText_pm.AcceptsReturn = true;
            _SqlCommandText_pm.ScrollBars = ScrollBars.Vertical;
            _SqlCommandText_pm.SetBounds(120, 72, 310, 160);

            Controls.AddRange(new Control[] { _ConnectionString_pm, _SqlCommandText_pm });
        }

        #region IDataSourceDialog
        /// <summary>"oledb", "sql" or "odbc".</summary>
        public string AdapterType
        {
            // The cast works because the list holds only strings. The result is one of the three
            // names, or null when nothing is selected.
            get { return (string)_AdapterType_pm.SelectedItem; }
            set { _AdapterType_pm.SelectedItem = value; }
        }

        public string ConnectionString
        {
            get { return _ConnectionString_pm.Text; }
            set { _ConnectionString_pm.Text = value; }
        }

        public string SqlCommandText
        {
            get { return _SqlCommandText_pm.Text; }
            set { _SqlCommandText_pm.Text = value; }
        }

        public DialogResult ShowDialogEx()
        {
            return ShowDialog();
        }
        #endregion
    }
}
