/*
 * Checks that the designer's data field tree follows the report's data source. Sources are
 * assigned directly, chosen through the caller's dialog by the SetDataSource command or the
 * DataSettings verb, or saved and loaded with a layout; a listed field is also dragged onto a
 * band. Each test builds a shown DesignerForm, drives it, and reads the tree through Fields. The
 * nested Dialog, MessageBoxEx and CallerList types take the caller's side: they return fixed
 * answers and record what the designer shows. The adapter test reads real columns, so it needs the
 * database that Odbc names to be reachable.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DataReports.Design;
using Xunit;

namespace DataReports.Tests
{
    public class DataFieldTests
    {
        /// <summary>The seeded PostgreSQL table of .ci/run; DATAREPORTS_ODBC overrides it (same default there).</summary>
        static readonly string Odbc = Environment.GetEnvironmentVariable("DATAREPORTS_ODBC")
            ?? "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=reports;Uid=reports;Pwd=reports;Persist Security Info=True";

        /// <summary>The caller's dialog: shown with the report's current adapter, the user enters Kind, Conn and Sql.</summary>
        sealed class Dialog : IDataSourceDialog
        {
            public string Kind, Conn, Sql;
            public string AdapterType { get; set; }
            public string ConnectionString { get; set; }
            public string SqlCommandText { get; set; }
            /// <summary>
            /// The fields are copied into the properties only when the dialog is shown. A test can
            /// therefore change Kind, Conn and Sql between two Execute calls, and the next call
            /// picks up the new values. The result is always OK, so every run goes on as if the
            /// user had confirmed.
            /// </summary>
            public DialogResult ShowDialogEx()
            {
                AdapterType = Kind;
                ConnectionString = Conn;
                SqlCommandText = Sql;
                return DialogResult.OK;
            }
        }

        /// <summary>
        /// This type implements no interface and is handed to the designer as a plain object. Text
        /// holds only the last message shown and stays null until Show is called.
        /// </summary>
        sealed class MessageBoxEx
        {
            public string Text;
            public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Text = text;
                return DialogResult.OK;
            }
        }

        /// <summary>
        /// A list source whose schema the test fills by hand, so the tree should show exactly the
        /// names added to DataFieldSchemaList.
        /// </summary>
        sealed class CallerList : IListDataSource
        {
            public DataFieldSchemaList DataFieldSchemaList { get; } = new DataFieldSchemaList();
        }

        /// <summary>
        /// Builds an empty table whose columns carry only the given names, with the default string
        /// type and no rows. This is enough for any source that exposes its fields through its
        /// columns.
        /// </summary>
        static DataTable Table(params string[] columns)
        {
            DataTable t = new DataTable();
            foreach (string c in columns)
            {
                t.Columns.Add(c);
            }
            return t;
        }

        /// <summary>
        /// An empty tree gives an empty array rather than an index error, so an emptied tree
        /// compares equal to new string[0]. Otherwise it returns the texts of the first root node's
        /// children, in tree order.
        /// </summary>
        static string[] Fields(DesignerForm f)
        {
            TreeNodeCollection nodes = f.Designer.DataFieldExplorer.Nodes;
            return nodes.Count == 0 ? new string[0] : nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        [Fact]
        public void SettingEachKindOfDataSource_ListsItsFields_AndAnUnreadableOneEmptiesTheTree()
        {
            using (DesignerForm f = new DesignerForm())
            {
                DataSet ds = new DataSet();
                ds.Tables.Add(Table("ds1", "ds2"));
                ds.Tables.Add(Table("second"));
                CallerList list = new CallerList();
                list.DataFieldSchemaList.Add(new DataFieldSchema("li"));
                XmlDocument xml = new XmlDocument();
                xml.LoadXml("<r><rec id='1'><xm>a</xm></rec></r>");
                // The reader is closed before it is assigned, so it has no readable schema and the
                // tree is expected to empty.
                IDataReader closed = Table("cl").CreateDataReader();
                closed.Close();
                // The order matters. The closed reader follows a readable source, so the tree must
                // be cleared rather than left as it was. "again" then checks that the tree fills
                // again after being emptied, and the plain object ends the list as a source the
                // designer cannot read.
                var kinds = new (object Source, string[] Fields)[]
                {
                    (ds, new[] { "ds1", "ds2" }),
                    (Table("dt"), new[] { "dt" }),
                    (new DataView(Table("dv")), new[] { "dv" }),
                    (Table("rd1", "rd2").CreateDataReader(), new[] { "rd1", "rd2" }),
                    (list, new[] { "li" }),
                    (new XmlDataSource(xml, "//rec"), new[] { "id", "xm" }),
                    (new ExternalDataSource("ex1", "ex2"), new[] { "ex1", "ex2" }),
                    (closed, new string[0]),
                    (new ExternalDataSource("again"), new[] { "again" }),
                    (new object(), new string[0]),
                };
                // Each assignment replaces the previous source, so the tree must list only the
                // latest source's fields, in the listed order. For the XML source the attribute id
                // comes before the child xm.
                foreach (var k in kinds)
                {
                    f.Designer.Report.DataSource = k.Source;
                    Assert.Equal(k.Fields, Fields(f));
                }
            }
        }

        [Fact]
        public void SetDataSource_BuildsSqlThenOdbcAdapters_TheSeededTablesColumnsListed_AlsoAfterALoad()
        {
            // No SQL Server here: the Sql adapter is built and its unreachable server leaves the tree empty.
            Dialog dlg = new Dialog { Kind = "sql", Conn = "Server=127.0.0.1;Database=none;Connect Timeout=1", Sql = "SELECT 1" };
            // The stream lives outside the first form's using block so that the second form can
            // read what the first one saved.
            MemoryStream layout = new MemoryStream();
            using (DesignerForm f = new DesignerForm(dlg))
            {
                f.Designer.Execute(DataReports.Design.CommandType.SetDataSource);
                Assert.IsType<System.Data.SqlClient.SqlDataAdapter>(f.Designer.Report.DataAdapter);
                Assert.Empty(Fields(f));
                // The same dialog object is reused: the next Execute shows it again and picks up
                // these new values.
                dlg.Kind = "odbc";
                dlg.Conn = Odbc;
                dlg.Sql = "SELECT id, name, city FROM customers";
                f.Designer.Execute(DataReports.Design.CommandType.SetDataSource);
                OdbcDataAdapter adapter = Assert.IsType<OdbcDataAdapter>(f.Designer.Report.DataAdapter);
                Assert.Equal(dlg.Sql, adapter.SelectCommand.CommandText);
                Assert.Equal(new[] { "id", "name", "city" }, Fields(f));
                // The layout is saved while the adapter and its three columns are current, which
                // is what the second form must restore.
                f.Designer.SaveLayout(layout);
            }
            using (DesignerForm f = new DesignerForm())
            {
                // A new stream over the saved bytes starts at position 0, so the first stream does
                // not need to be rewound.
                f.Designer.LoadLayout(new MemoryStream(layout.ToArray()));
                // The second form was built without a dialog, so the columns can only come from
                // the adapter stored in the layout.
                Assert.Equal(new[] { "id", "name", "city" }, Fields(f));
            }
        }

        [Fact]
        public void DataSettingsVerb_WithABadConnectionString_ClearsAdapterAndSource_AndTellsTheCallersMessageBox()
        {
            MessageBoxEx box = new MessageBoxEx();
            Dialog dlg = new Dialog { Kind = "odbc", Conn = "not a connection string", Sql = "SELECT 1" };
            using (DesignerForm f = new DesignerForm(dlg, messageBox: box))
            {
                // An adapter and a source are set first, so the asserts below can show that the
                // failed verb cleared both of them.
                f.Designer.Report.DataAdapter = new System.Data.SqlClient.SqlDataAdapter();
                f.Designer.Report.DataSource = Table("old");
                IMenuCommandService menu = (IMenuCommandService)f.Designer.Report.Site.GetService(typeof(IMenuCommandService));
                // Single fails the test if the report's site offers no DataSettings verb or more
                // than one.
                menu.Verbs.Cast<DesignerVerb>().Single(v => v.Text == "DataSettings").Invoke();
                Assert.Null(f.Designer.Report.DataAdapter);
                Assert.Null(f.Designer.Report.DataSource);
                Assert.False(string.IsNullOrEmpty(box.Text));
                Assert.Empty(Fields(f));
            }
        }

        [Fact]
        public void DraggingAFieldOntoTheDetailBand_AddsATextBoxBoundToIt()
        {
            using (DesignerForm f = new DesignerForm())
            {
                f.Designer.Report.DataSource = new ExternalDataSource("name");
                Section detail = f.Designer.Report.Sections["Detail"];
                int before = detail.Controls.Count;
                DesignerSection band = f.Band("Detail");
                // The point is built in panel coordinates, 40 pixels into the band and 10 below
                // its body top. It is then turned into screen coordinates because DragEventArgs
                // carries screen X and Y.
                Point screen = f.Panel.PointToScreen(new Point(band.TranslatePoint.X + 40, band.BodyTop + 10));
                // The payload the field tree's ItemDrag gives DoDragDrop for the node "name".
                DataObject data = new DataObject("DataField." + f.Designer.DataFieldExplorer.Nodes[0].Nodes[0].Text);
                // The source allows every effect, and the effect starts as None. OnDragOver must
                // change it to All for the drop to be accepted.
                DragEventArgs e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
                f.Raise("OnDragOver", e);
                Assert.Equal(DragDropEffects.All, e.Effect);
                f.Raise("OnDragDrop", e);
                // The dropped control is appended to the section, so it is found at the old count.
                Assert.Equal(before + 1, detail.Controls.Count);
                obtaDexTextBox box = Assert.IsType<obtaDexTextBox>(detail.Controls[before]);
                Assert.Equal("name", box.DataField);
            }
        }
    }
}
