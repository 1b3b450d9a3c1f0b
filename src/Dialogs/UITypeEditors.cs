using System.Drawing.Design;

namespace DataReports.Design
{
    /// <summary>Holds the caller's output format dialog.</summary>
    public class UITypeEditorOutputFormat : UITypeEditor
    {
        public static IOutputFormatDialog frmOutputFormat;
    }

    /// <summary>Holds the caller's list editor dialog.</summary>
    public class UITypeEditorList : UITypeEditor
    {
        public static IListEditorDialog frmListEditor;
    }
}
