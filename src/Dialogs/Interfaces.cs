using System.Windows.Forms;

using DataReports;

namespace DataReports.Design
{
    /// <summary>The data source dialog: adapter kind ("oledb", "sql" or "odbc"), connection string and SQL text.</summary>
    public interface IDataSourceDialog
    {
        string AdapterType { get; set; }
        string ConnectionString { get; set; }
        string SqlCommandText { get; set; }
        DialogResult ShowDialogEx();
    }

    /// <summary>The Format Border dialog.</summary>
    public interface IFormatBorderDialog
    {
        Border Border { get; set; }
        DialogResult ShowDialogEx();
    }

    /// <summary>The group order dialog: the group headers, in the order chosen.</summary>
    public interface IGroupOrderDialog
    {
        Section[] GroupList { get; set; }
        DialogResult ShowDialogEx();
    }

    /// <summary>The rich text editor dialog.</summary>
    public interface IRTFEditorDialog
    {
        string RtfText { get; set; }
        DialogResult ShowDialogEx();
    }

    /// <summary>The page setup dialog.</summary>
    public interface IPageSetupDialog
    {
        PageSettings PageSetting { get; set; }
        DialogResult ShowDialogEx();
    }

    /// <summary>The output format dialog held by <see cref="UITypeEditorOutputFormat"/>.</summary>
    public interface IOutputFormatDialog
    {
    }

    /// <summary>The list editor dialog held by <see cref="UITypeEditorList"/>.</summary>
    public interface IListEditorDialog
    {
    }
}
