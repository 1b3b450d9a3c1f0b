using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DataReports;
using DataReports.Design;

namespace Example
{
    /// <summary>A host program: the designer with its explorer, field tree, property grid, toolbox and commands.</summary>
    internal class MainForm : Form
    {
        private EndUserDesignerEx _Designer_pm = new EndUserDesignerEx();

        internal MainForm(string layoutPath)
        {
            Text = "Report Designer";
            Size = new Size(1100, 760);
            Toolbox toolbox = new Toolbox();
            _Designer_pm.Dock = DockStyle.Fill;
            _Designer_pm.InitializeDesigner(toolbox, null, null, null, null, null, null, null, null, null);

            TabControl side = new TabControl();
            side.Dock = DockStyle.Fill;
            AddPage_pm(side, "Explorer", _Designer_pm.ReportExplorer);
            AddPage_pm(side, "Fields", _Designer_pm.DataFieldExplorer);
            SplitContainer right = new SplitContainer();
            right.Dock = DockStyle.Right;
            right.Width = 260;
            right.Orientation = Orientation.Horizontal;
            right.SplitterDistance = 300;
            right.Panel1.Controls.Add(side);
            right.Panel2.Controls.Add(_Designer_pm.PropertyGrid);
            toolbox.Dock = DockStyle.Left;
            toolbox.Width = 120;

            MainMenu menu = new MainMenu();
            MenuItem commands = menu.MenuItems.Add("Commands");
            foreach (CommandType cmd in Enum.GetValues(typeof(CommandType)))
            {
                CommandType c = cmd;
                commands.MenuItems.Add(c.ToString(), delegate { _Designer_pm.Execute(c); });
            }
            Menu = menu;

            Controls.Add(_Designer_pm);
            Controls.Add(toolbox);
            Controls.Add(right);
            if (layoutPath != null)
            {
                _Designer_pm.LoadLayout(layoutPath);
            }
        }

        private static void AddPage_pm(TabControl tabs, string text, Control content)
        {
            TabPage page = new TabPage(text);
            page.Controls.Add(content);
            tabs.TabPages.Add(page);
        }

        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }

    /// <summary>The program's toolbox: the designer's tools in the "DataReports" category.</summary>
    public class Toolbox : ListBox, IToolboxService
    {
        private const string Category_pm = "DataReports";

        public Toolbox()
        {
            AddTool_pm("Label", typeof(obtaDexLabel));
            AddTool_pm("TextBox", typeof(obtaDexTextBox));
            AddTool_pm("CheckBox", typeof(obtaDexCheckBox));
            AddTool_pm("Barcode", typeof(obtaDexBarcode));
            AddTool_pm("Picture", typeof(obtaDexPicture));
            AddTool_pm("Shape", typeof(obtaDexShape));
            AddTool_pm("Line", typeof(obtaDexLine));
            AddTool_pm("RichText", typeof(obtaDexRichText));
            AddTool_pm("SubReport", typeof(obtaDexSubReport));
            AddTool_pm("Chart", typeof(obtaDexChart));
            AddTool_pm("CrossSectionBox", typeof(CrossSectionBox));
            AddTool_pm("CrossSectionLine", typeof(CrossSectionLine));
            AddTool_pm("PageBreak", typeof(obtaDexPageBreak));
            DisplayMember = "DisplayName";
            MouseDown += new MouseEventHandler(ToolMouseDown_pm);
        }

        private void AddTool_pm(string name, Type type)
        {
            ToolboxItem item = new ToolboxItem(type);
            item.DisplayName = name;
            Items.Add(item);
        }

        private void ToolMouseDown_pm(object sender, MouseEventArgs e)
        {
            int index = IndexFromPoint(e.Location);
            if (index >= 0 && e.Clicks == 1)
            {
                SelectedIndex = index;
                DoDragDrop(SerializeToolboxItem((ToolboxItem)Items[index]), DragDropEffects.Copy);
            }
        }

        public CategoryNameCollection CategoryNames
        {
            get { return new CategoryNameCollection(new string[] { Category_pm }); }
        }

        public string SelectedCategory
        {
            get { return Category_pm; }
            set { }
        }

        public ToolboxItem GetSelectedToolboxItem()
        {
            return (ToolboxItem)SelectedItem;
        }

        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            return GetSelectedToolboxItem();
        }

        public void SelectedToolboxItemUsed()
        {
            SelectedIndex = -1;
        }

        public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
            SelectedItem = toolboxItem;
        }

        public bool SetCursor()
        {
            if (SelectedItem == null)
            {
                return false;
            }
            Cursor.Current = Cursors.Cross;
            return true;
        }

        public object SerializeToolboxItem(ToolboxItem toolboxItem)
        {
            return new DataObject(typeof(ToolboxItem).FullName, toolboxItem.DisplayName);
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject)
        {
            IDataObject data = serializedObject as IDataObject;
            string name = data != null ? data.GetData(typeof(ToolboxItem).FullName) as string : null;
            foreach (ToolboxItem item in Items)
            {
                if (item.DisplayName == name)
                {
                    return item;
                }
            }
            return null;
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            return DeserializeToolboxItem(serializedObject);
        }

        public bool IsToolboxItem(object serializedObject)
        {
            return DeserializeToolboxItem(serializedObject) != null;
        }

        public bool IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public ToolboxItemCollection GetToolboxItems()
        {
            ToolboxItem[] items = new ToolboxItem[Items.Count];
            Items.CopyTo(items, 0);
            return new ToolboxItemCollection(items);
        }

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
        {
            return GetToolboxItems();
        }

        public ToolboxItemCollection GetToolboxItems(string category)
        {
            return GetToolboxItems();
        }

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
        {
            return GetToolboxItems();
        }

        public bool IsSupported(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsSupported(object serializedObject, ICollection filterAttributes)
        {
            return IsToolboxItem(serializedObject);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem)
        {
            Items.Add(toolboxItem);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            Items.Add(toolboxItem);
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
        {
            Items.Add(toolboxItem);
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
            Items.Add(toolboxItem);
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
        }

        public void RemoveCreator(string format)
        {
        }

        public void RemoveCreator(string format, IDesignerHost host)
        {
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            Items.Remove(toolboxItem);
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
            Items.Remove(toolboxItem);
        }
    }
}
