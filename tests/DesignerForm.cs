using System;
using System.Drawing;
using System.Windows.Forms;
using DataReports.Design;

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

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
