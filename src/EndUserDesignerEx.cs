/*
 * Wraps a report design surface in a user control. InitializeDesigner builds a designer host,
 * takes its root designer view and selection service, and creates a report explorer tree, a data
 * field tree and a property grid. Those three are exposed through properties rather than added to
 * this control. Selection changes feed the property grid and are re-raised as SelectionChanged,
 * while layout changes, renames and data source changes rebuild the two trees. Loading, saving,
 * editing, alignment and data source commands go through Execute or the public LoadLayout and
 * SaveLayout overloads. InitializeDesigner must run before any member that touches the host, the
 * selection service or Designer, since those fields stay null until then.
 */
namespace DataReports.Design
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Reflection;
	using System.Data;
	using System.Resources;

	/// <summary>
	/// Keeps this control out of the Visual Studio toolbox.
	/// </summary>
	[ToolboxItem(false)]
	public class EndUserDesignerEx : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Holds MainReport as its root, one child per section and one grandchild per control of
		/// that section; it is rebuilt from scratch by UpdateReportContent_pm.
		/// </summary>
		private System.Windows.Forms.TreeView _tvRepExplorer_pm;
		/// <summary>
		/// Lists the current data source's column names under a single DataField root; items
		/// dragged from it carry a DataField.-prefixed string.
		/// </summary>
		private System.Windows.Forms.TreeView _tvDataField_pm;
		private System.Windows.Forms.PropertyGrid _propGrid_pm;
		/// <summary>
		/// Icons from the resource stream keyed by section and control type names, so
		/// UpdateReportContent_pm can find them with IndexOfKey; indices 11, 12 and 13 are also
		/// used directly by number.
		/// </summary>
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Set only at the very end of InitializeDesigner, which makes any later call to it a
		/// no-op.
		/// </summary>
		private bool _isIntialize_pm = false;
		
		/// <summary>
		/// Raised after the property grid has been updated from the selection service, with this
		/// control as sender.
		/// </summary>
		public event System.EventHandler SelectionChanged;
		public event LayoutChangedHandler LayoutChanged;

		/// <summary>
		/// Passed as an opaque object to the design panel and to Helper.ShowMessageBox; this
		/// control never inspects it.
		/// </summary>
		private object _messageBoxEx = null;

		private System.Drawing.Rectangle _ToolBoxRect_pm;
		private System.Drawing.Font _Font_pm;
		/// <summary>
		/// Both this and the selection service below are obtained from the host in
		/// InitializeDesigner and are null before it.
		/// </summary>
		private IRootDesigner _RootDesigner_pm;
		private ISelectionService _SelectionService_pm;
		private DataReports.Design.UserDesigner.Host _Host_pm;
		private DataReports.Design.UserDesigner.MenuCommandService _MenuService_pm;
		private IGroupOrderDialog _frmGroupOrder;
		private System.Windows.Forms.ImageList _ImageList_pm;
		private System.Windows.Forms.ImageList _ImagesCaptionIDE_pm;
		/// <summary>
		/// Same object as the host's DesignPanel; Report and most Execute cases read through it.
		/// </summary>
		internal DesignerPanel Designer;
		/// <summary>
		/// The root designer's view, which is the only child control docked inside this control.
		/// </summary>
		internal System.Windows.Forms.Control _View;

		public EndUserDesignerEx()
		{
			InitializeComponent();
			// Only sets paint styles; the designer itself is created later, when
			// InitializeDesigner is called.
			Initialize_pm();
		}
		
		/// <summary>
		/// Disposes the container that owns imageList1; child controls in Controls are disposed by
		/// base.Dispose.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EndUserDesignerEx));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "Label");
			this.imageList1.Images.SetKeyName(1, "TextBox");
			this.imageList1.Images.SetKeyName(2, "CheckBox");
			this.imageList1.Images.SetKeyName(3, "Barcode");
			this.imageList1.Images.SetKeyName(4, "Chart");
			this.imageList1.Images.SetKeyName(5, "Picture");
			this.imageList1.Images.SetKeyName(6, "RichText");
			this.imageList1.Images.SetKeyName(7, "Line");
			this.imageList1.Images.SetKeyName(8, "Shape");
			this.imageList1.Images.SetKeyName(9, "PageBreak");
			this.imageList1.Images.SetKeyName(10, "SubReport");
			this.imageList1.Images.SetKeyName(11, "datatable");
			this.imageList1.Images.SetKeyName(12, "dbfield");
			this.imageList1.Images.SetKeyName(13, "reportmain");
			this.imageList1.Images.SetKeyName(14, "PageHeader");
			this.imageList1.Images.SetKeyName(15, "ReportHeader");
			this.imageList1.Images.SetKeyName(16, "GroupHeader");
			this.imageList1.Images.SetKeyName(17, "Detail");
			this.imageList1.Images.SetKeyName(18, "GroupFooter");
			this.imageList1.Images.SetKeyName(19, "ReportFooter");
			this.imageList1.Images.SetKeyName(20, "PageFooter");
			this.imageList1.Images.SetKeyName(21, "toolbox");
			this.imageList1.Images.SetKeyName(22, "Database");
			this.imageList1.Images.SetKeyName(23, "field1");
			this.imageList1.Images.SetKeyName(24, "field2");
			this.imageList1.Images.SetKeyName(25, "report");
			// 
			// EndUserDesignerEx
			// 
			this.Name = "EndUserDesignerEx";
			this.Size = new System.Drawing.Size(400, 400);
			this.Load += new System.EventHandler(this.DesignerLoad_pm);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies the current selection into a fresh array, or returns null rather than an empty
		/// array when nothing is selected; it fails with a null reference if read before
		/// InitializeDesigner.
		/// </summary>
		public object[] GetSelection
		{
			get
			{
				object[] objs = null;
				if( _SelectionService_pm.SelectionCount > 0 )
				{
					objs = new object[_SelectionService_pm.SelectionCount];
					_SelectionService_pm.GetSelectedComponents().CopyTo(objs, 0);
				}
				return objs;
			}
		}
		
		public int SelectedControlCount
		{
			get { return Designer.SelectionUI.ControlCount; }
		}
		
		/// <summary>
		/// True only when the clipboard holds data in the designer's own control-components format,
		/// which lets a host enable Paste; any other clipboard content gives false.
		/// </summary>
		public bool ClipBoardStatus
		{
			get
			{
				IDataObject data = Clipboard.GetDataObject();
				if( data != null && data.GetDataPresent("OBTADEX_CONTROLCOMPONENTS") )
				{
					return true;
				}
				else
					return false;
			}
		}
		
		/// <summary>
		/// Reads through Designer, so it is unavailable until InitializeDesigner has set that
		/// field.
		/// </summary>
		public obtaDexReport Report
		{
			get { return this.Designer.Report; }
		}
		
		public System.Windows.Forms.TreeView ReportExplorer
		{
			get { return _tvRepExplorer_pm; }
		}
		
		public System.Windows.Forms.TreeView DataFieldExplorer
		{
			get { return _tvDataField_pm; }
		}
		
		public System.Windows.Forms.PropertyGrid PropertyGrid
		{
			get { return _propGrid_pm; }
		}
		
		public bool IsIntialized
		{
			get { return _isIntialize_pm; }
		}
		
		/// <summary>
		/// Set by the load methods and the save dialogs or directly by callers; Execute's FileSave
		/// uses it to decide whether to show a dialog.
		/// </summary>
		private string _FilePath_pm = null;
		public string ReportFilePath
		{
			get { return _FilePath_pm;}
			set { _FilePath_pm = value; }
		}
		
		#region Private Methods
		/// <summary>
		/// Caches a toolbox rectangle and font and turns on double-buffered user painting; with
		/// ResizeRedraw, any size change repaints the whole control, which ResetCore_pm relies on.
		/// </summary>
		private void Initialize_pm()
		{
			_ToolBoxRect_pm = new System.Drawing.Rectangle(0, 3, 29, 324);
			_Font_pm = this.Font;


			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// Builds the designer once. It creates the host and menu service, registers the toolbox
		/// and menu services before calling the host's Initialize, and wires rename, selection and
		/// layout events. It then creates the child controls and stores the dialogs. A second call
		/// returns at once and ignores its arguments. The output-format and list-editor dialogs go
		/// into static fields, so they are shared by every instance of those editors.
		/// </summary>
		public void InitializeDesigner(System.Drawing.Design.IToolboxService toolbox, IDataSourceDialog frmSetDataSource, IFormatBorderDialog frmFormatBorder, IOutputFormatDialog frmOutputFormat, IGroupOrderDialog frmGroupOrder, IRTFEditorDialog frmRTFEditor, IPageSetupDialog frmPageSetup, IListEditorDialog frmListEditor, object messageBoxEx, Languages localization)
		{
			if( _isIntialize_pm )
				return;

			_Host_pm = new DataReports.Design.UserDesigner.Host();
			_MenuService_pm = new DataReports.Design.UserDesigner.MenuCommandService();

			IDesignerHost host = _Host_pm;
			host.AddService(typeof(System.Drawing.Design.IToolboxService), toolbox);
			host.AddService(typeof(IMenuCommandService), _MenuService_pm);

			_Host_pm.ComponentRename += new ComponentRenameEventHandler(OnComponentRenamed_pm);
			_Host_pm.Initialize();
			// Adds a DataSettings verb whose handler is the same SetDataSource_pm that
			// Execute(CommandType.SetDataSource) calls.
			_MenuService_pm.AddVerb(new DesignerVerb("DataSettings", new System.EventHandler(SetDataSource_pm)));

			_RootDesigner_pm = (IRootDesigner)_Host_pm.GetDesigner(_Host_pm.RootComponent);
			_SelectionService_pm = (ISelectionService)_Host_pm.GetService(typeof(ISelectionService));
			_SelectionService_pm.SelectionChanged += new System.EventHandler(OnSelectionChanged_pm);

			DesignerPanel panel = _Host_pm.DesignPanel;
			panel.LayoutChanged += new LayoutChangedHandler(OnLayoutChanged_pm);

			// Must follow the host setup above, because it reads _Host_pm.DesignPanel and the root
			// designer's view.
			CreateControls_pm();
			// Removing before adding keeps exactly one subscription to the report's
			// DataSourceChanged_zm; removing a handler that is not attached does nothing.
			RemoveReportHandler_pm();
			AddReportHandlers_pm();

			// Toolbox objects that expose a DesignView property receive the design panel through
			// reflection; others are left untouched.
			if( toolbox != null )
			{
				PropertyInfo designViewProp = toolbox.GetType().GetProperty("DesignView");
				if( designViewProp != null )
				{
					designViewProp.SetValue(toolbox, Designer, null);
				}
			}

			_frmSetDataSource = frmSetDataSource;
			_messageBoxEx = messageBoxEx;
			panel.FormatBorderForm = frmFormatBorder;
			panel.GroupOrderForm = frmGroupOrder;
			panel.RTFEditorForm = frmRTFEditor;
			panel.PageSetupForm = frmPageSetup;
			panel.MessageBoxEx = messageBoxEx;
			panel.SetLocalization(localization);
			UITypeEditorOutputFormat.frmOutputFormat = frmOutputFormat;
			UITypeEditorList.frmListEditor = frmListEditor;

			_isIntialize_pm = true;
		}
		
		#region Create Controls
		/// <summary>
		/// Loads two image strips from embedded resources, cut into 16x16 and 12x11 tiles. It docks
		/// the root designer's view as the only child, then builds the two trees and the property
		/// grid and fills the explorer from the current report.
		/// </summary>
		private void CreateControls_pm()
		{
			_ImageList_pm = Helper.LoadImageListStream_zm(Assembly.GetAssembly(typeof(ReportRootDesigner_zm)), "DataReports.Design.Resources.ImagesDesigner.bmp", new Size(16, 16), new Point(0, 0));
			_ImagesCaptionIDE_pm = Helper.LoadImageListStream_zm(Assembly.GetAssembly(typeof(ReportRootDesigner_zm)), "DataReports.Design.Resources.ImagesCaptionIDE.bmp", new Size(12, 11), new Point(0, 0));
		   	this.SuspendLayout();

			// Create Design Panel
			this.Designer = _Host_pm.DesignPanel;
			this._View = (Control)_RootDesigner_pm.GetView(ViewTechnology.Default);
			this._View.Dock = DockStyle.Fill;
			this.Controls.AddRange(new System.Windows.Forms.Control[]{_View});

			// Create Report Contents
			_tvRepExplorer_pm = new TreeView();
			_tvRepExplorer_pm.BorderStyle = BorderStyle.None;
			_tvRepExplorer_pm.ImageList = this.imageList1;
			_tvRepExplorer_pm.Size = new System.Drawing.Size(200, 152);
			_tvRepExplorer_pm.Dock = DockStyle.Fill;
			_tvRepExplorer_pm.AfterSelect += new TreeViewEventHandler(tvReportContentAfterSelect_pm);
			
			_tvDataField_pm = new TreeView();
			_tvDataField_pm.BorderStyle = BorderStyle.None;
			_tvDataField_pm.ImageList = imageList1;
			_tvDataField_pm.Size = new System.Drawing.Size(200, 152);
			_tvDataField_pm.Dock = DockStyle.Fill;
			_tvDataField_pm.ItemDrag += new ItemDragEventHandler(tvDataFieldItemDrag_pm);
			
			_propGrid_pm = new PropertyGrid();
			_propGrid_pm.Dock = DockStyle.Fill;
			// Siting the grid on the host lets it reach designer services such as the menu command
			// service; CommandsVisibleIfAvailable then shows verbs like DataSettings below the
			// grid.
			_propGrid_pm.Site = new DataReports.Design.UserDesigner.Site(_Host_pm, this._propGrid_pm, "PropertyGrid1");
			_propGrid_pm.CommandsVisibleIfAvailable = true;
			
			this.UpdateReportContent_pm();
		    this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// Backs Execute(FileOpen): asks for an .xml file and loads it into the host. On cancel the
		/// path becomes empty, not null, so a later FileSave finds no file and shows the save
		/// dialog. ResetCore_pm runs whether or not a file was loaded.
		/// </summary>
		private void LoadLayout_pm(string password_pm)
		{
			OpenFileDialog openDlg = new OpenFileDialog();
			
			openDlg.Filter = "Report files (*.xml)|*.xml";
			openDlg.FilterIndex = 0;
			openDlg.RestoreDirectory = true;
			
			if( openDlg.ShowDialog() == DialogResult.OK && openDlg.CheckPathExists && openDlg.FileName.Length > 0 )
			{
				this._FilePath_pm = openDlg.FileName;
				this._Host_pm.LoadReport(_FilePath_pm, password_pm);
				UpdateDataField();
				UpdateReportContent_pm();
			}
			else
			{
				this._FilePath_pm = String.Empty;
			}
			ResetCore_pm();
		}
		
		public void LoadLayout(string fileName)
		{
			LoadLayout(fileName, string.Empty);
		}
		/// <summary>
		/// Detaches the data-source handler before loading and reattaches it afterwards, so the
		/// handler ends up on whichever report the host holds after the load. The trees are
		/// refreshed before the size nudge.
		/// </summary>
		public void LoadLayout(string fileName, string password_pm)
		{
			this._FilePath_pm = fileName;
			RemoveReportHandler_pm();
			this._Host_pm.LoadReport(fileName, password_pm);
			UpdateDataField();
			UpdateReportContent_pm();
			ResetCore_pm();
			AddReportHandlers_pm();
		}
		
		public void LoadLayout(System.IO.Stream ms)
		{
			LoadLayout(ms, string.Empty);
		}
		/// <summary>
		/// Same sequence as the file overload, but ReportFilePath is left unchanged, so a later
		/// FileSave still targets the previous path, if any.
		/// </summary>
		public void LoadLayout(System.IO.Stream ms, string password_pm)
		{
			RemoveReportHandler_pm();
			this._Host_pm.LoadReport(ms, password_pm);
			UpdateDataField();
			UpdateReportContent_pm();
			ResetCore_pm();
			AddReportHandlers_pm();
		}
		
		/// <summary>
		/// Widens by one pixel and back, raising two resize passes so layout and the ResizeRedraw
		/// repaint run against the newly loaded report with no net size change.
		/// </summary>
		private void ResetCore_pm()
		{
			this.Width += 1;
			this.Width -= 1;
		}
		
		/// <summary>
		/// Backs FileSaveAs, and FileSave when no file exists yet; the path is stored and the
		/// report saved only if the user confirms, and nothing happens on cancel.
		/// </summary>
		private void SaveLayout_pm(string password_pm)
		{
			SaveFileDialog saveDlg = new SaveFileDialog();
			saveDlg.Filter = "Report files (*.xml)|*.xml";
			saveDlg.FilterIndex = 0;
			saveDlg.RestoreDirectory = true;
			
			if( saveDlg.ShowDialog() == DialogResult.OK && saveDlg.CheckPathExists && saveDlg.FileName.Length > 0 )
			{
				this._FilePath_pm = saveDlg.FileName;
				this.Report.SaveLayout(_FilePath_pm, password_pm);
			}
		}
		
		public void SaveLayout(string fileName)
		{
			this.SaveLayout(fileName, string.Empty);
		}
		public void SaveLayout(string fileName, string password)
		{
			this.Report.SaveLayout(fileName, password);
		}
		
		public void SaveLayout(System.IO.Stream stream)
		{
			this.SaveLayout(stream, string.Empty);
		}
		/// <summary>
		/// The stream is passed by ref to the report's SaveLayout, but only this method's parameter
		/// can be replaced that way; the caller's variable is never reassigned.
		/// </summary>
		public void SaveLayout(System.IO.Stream stream, string password)
		{
			this.Report.SaveLayout(ref stream, password);
		}
		
		/// <summary>
		/// Rebuilds the explorer from the host's root report. Icons come from matching each type's
		/// name against imageList1 keys: a section whose Type prints as GroupHeader gets index 16,
		/// and an unmatched name gives -1. Does nothing before the tree has been created.
		/// </summary>
		private void UpdateReportContent_pm()
		{
			if( this._tvRepExplorer_pm != null )
			{
				_tvRepExplorer_pm.BeginUpdate();
				_tvRepExplorer_pm.Nodes.Clear();
				_tvRepExplorer_pm.Nodes.Add(new TreeNode("MainReport", 13, 13));
				// Throws if the host's root component is not an obtaDexReport.
				obtaDexReport rep = (obtaDexReport)this._Host_pm.RootComponent;
				int imageIndex = -1;
				obtaDexControl ctrl;
				for(int i = 0; i < rep.Sections.Count; i++)
				{
					Section section = rep.Sections[i];
					imageIndex = imageList1.Images.IndexOfKey(section.Type.ToString());
					// Adding sections in index order keeps Nodes[0].Nodes[i] aligned with
					// Sections[i], which the inner loop depends on when it adds controls.
					this._tvRepExplorer_pm.Nodes[0].Nodes.Add(new TreeNode(section.Name, imageIndex, imageIndex));
					for(int j = 0; j < section.Controls.Count; j++)
					{
						ctrl = section.Controls[j];
						imageIndex = imageList1.Images.IndexOfKey(ctrl.Type.ToString());
						this._tvRepExplorer_pm.Nodes[0].Nodes[i].Nodes.Add(new TreeNode(ctrl.Name, imageIndex, imageIndex));
					}
				}
				this._tvRepExplorer_pm.Nodes[0].Expand();
				_tvRepExplorer_pm.EndUpdate();
			}
		}
		#endregion
		
		#region TreeView Event
		/// <summary>
		/// Maps a clicked node back to the designer by its depth. The root selects the whole
		/// report, a child of MainReport selects that section by name, and a deeper node selects a
		/// control by its section's name and its own name. The parent-name comparison ignores case.
		/// </summary>
		private void tvReportContentAfterSelect_pm(object sender_pm, TreeViewEventArgs e)
		{
			if( e.Node.Parent == null )
				Designer.SelectionUI.UpdateSelService(new object[]{this.Report}, SelectionTypes.Replace);
			else if( string.Compare(e.Node.Parent.Text, "MainReport", true) == 0 )
				Designer.SelectionUI.OnSelectSection(e.Node.Text);
			else
			{
				Designer.SelectionUI.OnSelectControl(e.Node.Parent.Text, e.Node.Text);
			}
		}
		#endregion
		
		private IDataSourceDialog _frmSetDataSource = null;
		/// <summary>
		/// Seeds the dialog with the current adapter's provider (oledb, sql or odbc), command text
		/// and connection string; with no adapter the dialog keeps its own values. On OK it reuses
		/// the existing adapter, command and connection when the provider matches, or builds new
		/// ones, then assigns the adapter back to the report. Any failure clears both adapter and
		/// data source and shows the message. The field tree is refreshed in every case, including
		/// cancel.
		/// </summary>
		private void SetDataSource_pm(object sender_pm, System.EventArgs e)
		{
			System.Data.OleDb.OleDbDataAdapter oleAdapter = null;
			System.Data.Odbc.OdbcDataAdapter odbcAdapter = null;
			System.Data.SqlClient.SqlDataAdapter sqlAdapter = null;
			
			// Falls back to the built-in frmDataSource when no dialog was supplied to
			// InitializeDesigner.
			IDataSourceDialog dlg = _frmSetDataSource == null ? new frmDataSource() : _frmSetDataSource;
			string adapterType;
			string connStr;
			string cmdText;
			
			// oledb is the starting value when there is no adapter or when the adapter is of
			// another type.
			adapterType = "oledb";
			cmdText = string.Empty;
			connStr = string.Empty;
			
			System.Data.Common.DataAdapter dataAdapter = this.Report.DataAdapter;
			if( dataAdapter != null )
			{
				if( dataAdapter is System.Data.OleDb.OleDbDataAdapter )
				{
					adapterType = "oledb";
					oleAdapter = (System.Data.OleDb.OleDbDataAdapter)dataAdapter;
					if( oleAdapter.SelectCommand != null )
					{
						cmdText = oleAdapter.SelectCommand.CommandText;
						if( oleAdapter.SelectCommand.Connection != null )
							connStr = oleAdapter.SelectCommand.Connection.ConnectionString;
					}
				}
				else if( dataAdapter is System.Data.SqlClient.SqlDataAdapter )
				{
					adapterType = "sql";
					sqlAdapter = (System.Data.SqlClient.SqlDataAdapter)dataAdapter;
					if( sqlAdapter.SelectCommand != null )
					{
						cmdText = sqlAdapter.SelectCommand.CommandText;
						if( sqlAdapter.SelectCommand.Connection != null )
							connStr = sqlAdapter.SelectCommand.Connection.ConnectionString;
					}
				}
				else if( dataAdapter is System.Data.Odbc.OdbcDataAdapter )
				{
					adapterType = "odbc";
					odbcAdapter = (System.Data.Odbc.OdbcDataAdapter)dataAdapter;
					if( odbcAdapter.SelectCommand != null )
					{
						cmdText = odbcAdapter.SelectCommand.CommandText;
						if( odbcAdapter.SelectCommand.Connection != null )
							connStr = odbcAdapter.SelectCommand.Connection.ConnectionString;
					}
				}
				dlg.AdapterType = adapterType;
				dlg.ConnectionString = connStr;
				dlg.SqlCommandText = cmdText;
			}		
			if( dlg.ShowDialogEx() == DialogResult.OK )
			{
				try
				{
					adapterType = dlg.AdapterType;
					connStr = dlg.ConnectionString;
					cmdText = dlg.SqlCommandText;
					// A provider name other than these three leaves the report's adapter as it
					// was.
					if( adapterType == "oledb" )
					{
						// Non-null only when the existing adapter was OLE DB; switching from sql
						// to oledb, for example, builds a fresh OleDbDataAdapter that replaces the
						// old one on the report.
						if( oleAdapter == null )
						{
							oleAdapter = new System.Data.OleDb.OleDbDataAdapter();
						}
						if( oleAdapter.SelectCommand == null )
						{
							oleAdapter.SelectCommand = new System.Data.OleDb.OleDbCommand(cmdText);
						}
						else
						{
							oleAdapter.SelectCommand.CommandText = cmdText;
						}
						if( oleAdapter.SelectCommand.Connection == null )
						{
							oleAdapter.SelectCommand.Connection = new System.Data.OleDb.OleDbConnection(connStr);
						}
						else
						{
							oleAdapter.SelectCommand.Connection.ConnectionString = connStr;
						}
						this.Report.DataAdapter = oleAdapter;
					}
					else if( adapterType == "sql" )
					{
						if( sqlAdapter == null )
						{
							sqlAdapter = new System.Data.SqlClient.SqlDataAdapter();
						}
						if( sqlAdapter.SelectCommand == null )
						{
							sqlAdapter.SelectCommand = new System.Data.SqlClient.SqlCommand(cmdText);
						}
						else
						{
							sqlAdapter.SelectCommand.CommandText = cmdText;
						}
						if( sqlAdapter.SelectCommand.Connection == null )
						{
							sqlAdapter.SelectCommand.Connection = new System.Data.SqlClient.SqlConnection(connStr);
						}
						else
						{
							sqlAdapter.SelectCommand.Connection.ConnectionString = connStr;
						}
						this.Report.DataAdapter = sqlAdapter;
					}
					else if( adapterType == "odbc" )
					{
						if( odbcAdapter == null )
						{
							odbcAdapter = new System.Data.Odbc.OdbcDataAdapter();
						}
						if( odbcAdapter.SelectCommand == null )
						{
							odbcAdapter.SelectCommand = new System.Data.Odbc.OdbcCommand(cmdText);
						}
						else
						{
							odbcAdapter.SelectCommand.CommandText = cmdText;
						}
						if( odbcAdapter.SelectCommand.Connection == null )
						{
							odbcAdapter.SelectCommand.Connection = new System.Data.Odbc.OdbcConnection(connStr);
						}
						else
						{
							odbcAdapter.SelectCommand.Connection.ConnectionString = connStr;
						}
						this.Report.DataAdapter = odbcAdapter;
					}
				}
				catch(Exception ex)
				{
					this.Report.DataAdapter = null;
					this.Report.DataSource = null;
					DataReports.Helper.ShowMessageBox(ref _messageBoxEx, ex.Message, "Data-Reports.NET - SetDataSource", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				finally
				{
					// Closes the connection of the first non-null adapter variable, checked in the
					// order OLE DB, SQL, ODBC; at most one connection is closed.
					if( oleAdapter != null )
					{
						if( oleAdapter.SelectCommand != null && oleAdapter.SelectCommand.Connection != null )
						{
							oleAdapter.SelectCommand.Connection.Close();
						}
					}
					else if( sqlAdapter != null )
					{
						if( sqlAdapter.SelectCommand != null && sqlAdapter.SelectCommand.Connection != null )
						{
							sqlAdapter.SelectCommand.Connection.Close();
						}
					}
					else if( odbcAdapter != null )
					{
						if( odbcAdapter.SelectCommand != null && odbcAdapter.SelectCommand.Connection != null )
						{
							odbcAdapter.SelectCommand.Connection.Close();
						}
					}
				}
			}
			UpdateDataField();
		}
		
		#region Update DataField
		
		/// <summary>
		/// A non-null DataSource takes priority over DataAdapter, and for a DataSet only its first
		/// table is listed. With only an adapter, FillSchema loads the mapped schema into a scratch
		/// DataSet, which needs a reachable database. Any exception, an unrecognised DataSource
		/// type, or no source at all clears the tree.
		/// </summary>
		public void UpdateDataField()
		{
			if( this.Report == null )
				return;
			
			obtaDexReport rep = this.Report;
			
			try
			{
				if( rep.DataSource != null )
				{
					if( rep.DataSource is DataSet )
					{
						DataSet ds = (DataSet)rep.DataSource;
						if( ds.Tables.Count > 0 )
						{
							UpdateDataField_pm(ds.Tables[0].Columns);
						}
					}
					else if( rep.DataSource is DataTable )
					{
						UpdateDataField_pm(((DataTable) rep.DataSource).Columns);
					}
					else if( rep.DataSource is DataView )
					{
						DataView dv = (DataView) rep.DataSource;
						UpdateDataField_pm(dv.Table.Columns);
					}
					else if( rep.DataSource is IDataReader )
					{
						UpdateDataField_pm((System.Data.IDataReader)rep.DataSource);
					}
					else if( rep.DataSource is IListDataSource )
					{
						UpdateDataField_pm(((IListDataSource)rep.DataSource).DataFieldSchemaList);
					}
					else if( rep.DataSource is XmlDataSource )
					{
						UpdateDataField_pm(((XmlDataSource)rep.DataSource).DataFieldSchemaList);
					}
					else if( rep.DataSource is ExternalDataSource )
					{
						UpdateDataField_pm(((ExternalDataSource)rep.DataSource).DataFieldSchemaList);
					}
					else
						this._tvDataField_pm.Nodes.Clear();
				}
				else if( rep.DataAdapter != null )
				{
					IDataAdapter adapter = rep.DataAdapter;
					DataSet ds = new DataSet();
					adapter.FillSchema(ds, SchemaType.Mapped);
					if( ds.Tables.Count > 0 )
					{
						UpdateDataField_pm(ds.Tables[0].Columns);
					}
				}
				else
					this._tvDataField_pm.Nodes.Clear();
			}
			catch
			{
				this._tvDataField_pm.Nodes.Clear();
			}
		}
		
		/// <summary>
		/// Replaces the tree with a DataField root (icon 11) holding one node per column (icon 12).
		/// A null or empty collection leaves the existing tree untouched rather than clearing it;
		/// the two overloads below follow the same rule.
		/// </summary>
		private void UpdateDataField_pm(DataColumnCollection columns)
		{
			if( columns != null && columns.Count > 0 )
			{
				_tvDataField_pm.BeginUpdate();
				_tvDataField_pm.Nodes.Clear();
				_tvDataField_pm.Nodes.Add(new TreeNode("DataField", 11, 11));
				foreach( DataColumn dc in columns )
				{
					this._tvDataField_pm.Nodes[0].Nodes.Add(new TreeNode(dc.ColumnName, 12, 12));
				}
				this._tvDataField_pm.Nodes[0].Expand();
				_tvDataField_pm.EndUpdate();
			}
		}
		
		private void UpdateDataField_pm(DataFieldSchemaList fieldlist)
		{
			if( fieldlist != null && fieldlist.Count > 0 )
			{
				int cnt = fieldlist.Count;
				_tvDataField_pm.BeginUpdate();
				_tvDataField_pm.Nodes.Clear();
				_tvDataField_pm.Nodes.Add(new TreeNode("DataField", 11, 11));
				for(int i = 0; i < cnt; i++)
				{
					this._tvDataField_pm.Nodes[0].Nodes.Add(new TreeNode(fieldlist[i].DataFieldName, 12, 12));
				}
				this._tvDataField_pm.Nodes[0].Expand();
				_tvDataField_pm.EndUpdate();
			}
		}
		
		/// <summary>
		/// Only reads field names through GetName, so no rows are consumed from the reader.
		/// </summary>
		private void UpdateDataField_pm(IDataReader reader)
		{
			if( reader != null && reader.FieldCount > 0 )
			{
				int cnt = reader.FieldCount;
				_tvDataField_pm.BeginUpdate();
				_tvDataField_pm.Nodes.Clear();
				_tvDataField_pm.Nodes.Add(new TreeNode("DataField", 11, 11));
				for(int i = 0; i < cnt; i++)
				{
					this._tvDataField_pm.Nodes[0].Nodes.Add(new TreeNode(reader.GetName(i), 12, 12));
				}
				this._tvDataField_pm.Nodes[0].Expand();
				_tvDataField_pm.EndUpdate();
			}
		}
		#endregion
		
		/// <summary>
		/// Drags the node's text with a DataField. prefix, so a column node named CustomerID yields
		/// the string DataField.CustomerID, and the root node yields DataField.DataField.
		/// </summary>
		private void tvDataFieldItemDrag_pm(object sender_pm, ItemDragEventArgs e)
		{
			_tvDataField_pm.DoDragDrop((object)("DataField." + ((TreeNode)e.Item).Text), DragDropEffects.All);
		}
		
		public void Execute(CommandType cmd)
		{
			Execute(cmd, String.Empty);
		}

		/// <summary>
		/// Dispatches a command; the password is used only by the open and save cases. FileNew,
		/// both View cases and EditScript do nothing here. The editing, alignment, spacing and
		/// ordering commands act on the current selection through Designer.SelectionUI.
		/// </summary>
		public void Execute(CommandType cmd, string password)
		{
			switch(cmd)
			{
				case CommandType.FileNew:
					break;
					
				case CommandType.FileOpen:
					LoadLayout_pm(password);
					break;
				case CommandType.FileSave:
					// A null or empty path, or a path whose file no longer exists, falls through
					// to the save dialog.
					if( System.IO.File.Exists(_FilePath_pm) )
					{
						Report.SaveLayout(_FilePath_pm, password);
					}
					else
					{
						SaveLayout_pm(password);
					}
					break;
				case CommandType.FileSaveAs:
					SaveLayout_pm(password);
					break;
					
				case CommandType.Delete:
					Designer.SelectionUI.DeleteSelection();
					break;
				case CommandType.Cut:
					Designer.SelectionUI.CutSelection();
					break;
				case CommandType.Copy:
					Designer.SelectionUI.CopySelection();
					break;
				case CommandType.Paste:
					Designer.SelectionUI.PasteSelection();
					break;
					
				case CommandType.ReOrderGroups:
					Designer.ReOrderGroup();
					break;
				case CommandType.SetDataSource:
					SetDataSource_pm(this, System.EventArgs.Empty);
					break;
				case CommandType.PageSettings:
					Designer.PageSetup(this, System.EventArgs.Empty);
					break;
					
				case CommandType.ViewReportExplorer:
					break;
				case CommandType.ViewPropertyGrid:
					break;
					
				case CommandType.ViewGrid:
					// Toggles the grid display on and off.
					if(Designer.IsShowGrid)
					{
						Designer.IsShowGrid = false;
					}
					else
					{
						Designer.IsShowGrid = true;
					}
					break;
					
				case CommandType.AlignLeft:
					this.Designer.SelectionUI.AlignLeft();
					break;
				case CommandType.AlignCenter:
					this.Designer.SelectionUI.AlignCenter();
					break;
				case CommandType.AlignRight:
					this.Designer.SelectionUI.AlignRight();
					break;
				case CommandType.AlignTop:
					this.Designer.SelectionUI.AlignTop();
					break;
				case CommandType.AlignMiddle:
					this.Designer.SelectionUI.AlignMiddle();
					break;
				case CommandType.AlignBottom:
					this.Designer.SelectionUI.AlignBottom();
					break;
				case CommandType.EqualWidth:
					this.Designer.SelectionUI.EqualWidth();
					break;
				case CommandType.EqualHeight:
					this.Designer.SelectionUI.EqualHeight();
					break;
				case CommandType.EqualSize:
					this.Designer.SelectionUI.EqualSize();
					break;
				case CommandType.SpaceEqualHorizontal:
					this.Designer.SelectionUI.SpaceEqualHorizontal();
					break;
				case CommandType.SpaceIncreaseHorizontal:
					this.Designer.SelectionUI.SpaceIncreaseHorizontal();
					break;
				case CommandType.SpaceDecreaseHorizontal:
					this.Designer.SelectionUI.SpaceDecreaseHorizontal();
					break;
				case CommandType.SpaceRemoveHorizontal:
					this.Designer.SelectionUI.SpaceRemoveHorizontal();
					break;
				case CommandType.SpaceEqualVertical:
					this.Designer.SelectionUI.SpaceEqualVertical();
					break;
				case CommandType.SpaceIncreaseVertical:
					this.Designer.SelectionUI.SpaceIncreaseVertical();
					break;
				case CommandType.SpaceDecreaseVertical:
					this.Designer.SelectionUI.SpaceDecreaseVertical();
					break;
				case CommandType.SpaceRemoveVertical:
					this.Designer.SelectionUI.SpaceRemoveVertical();
					break;
				case CommandType.CenterHorizontally:
					// Horizontal centring is given the report width as the span to centre within.
					this.Designer.SelectionUI.CenterHorizontally(Designer.Report.ReportWidth);
					break;
				case CommandType.CenterVertically:
					this.Designer.SelectionUI.CenterVertically();
					break;
				case CommandType.AlignToGrid:
					this.Designer.SelectionUI.AlignToGrid();
					break;
				case CommandType.SizeToGrid:
					this.Designer.SelectionUI.SizeToGrid();
					break;
				case CommandType.SendToBack:
					this.Designer.SelectionUI.SendToBack();
					break;
				case CommandType.BringToFront:
					this.Designer.SelectionUI.BringToFront();
					break;
					
				case CommandType.EditScript:
					break;
			}
		}
		
		private void DesignerLoad_pm(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Returns a stub handler when the script does not already contain the handler's name. It
		/// returns null when the name is present, the event is unknown, or targetName, eventName or
		/// script is null. Only lang equal to VB selects Visual Basic, and anything else gives C#.
		/// The Report target has fixed names such as Report_Start; any other target knows only
		/// Initialize and OnPrint, so target Detail with event OnPrint yields a C# method named
		/// Detail_OnPrint.
		/// </summary>
		public static string GetScript(string targetName, string eventName, string lang, string script)
		{
			if( targetName == null || eventName == null || script == null )
			{
				return null;
			}
			bool bVB = lang.Equals("VB") ? true : false;
			
			if(targetName.Equals("Report"))
			{
				switch(eventName)
				{
					case "Start":
						// The presence check is a regex search over the whole text, so the name
						// appearing anywhere, even inside a comment, counts as present.
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, "Report_Start") )
						{
							if( bVB )
								return vbReportStart_pm;
							else
								return csReportStart_pm;
						}
						break;
						
					case "End":
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, "Report_End") )
						{
							if( bVB )
								return vbReportEnd_pm;
							else
								return csReportEnd_pm;
						}
						break;

					case "DataInitialize":
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, "Report_DataInitialize") )
						{
							if( bVB )
								return vbReportDataInitialize_pm;
							else
								return csReportDataInitialize_pm;
						}
						break;

					case "DataFetch":
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, "Report_DataFetch") )
						{
							if( bVB )
								return vbReportFetchData_pm;
							else
								return csReportFetchData_pm;
						}
						break;

					case "NoData":
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, "Report_NoData") )
						{
							if( bVB )
								return vbReportNoData_pm;
							else
								return csReportNoData_pm;
						}
						break;
				}
			}
			else
			{
				switch(eventName)
				{
					case "Initialize":
					{
						string Initialize = targetName + "_Initialize";
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, Initialize) )
						{
							if( bVB )
								return "\nPublic Sub " + Initialize + "(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
							else
								return "\npublic void " + Initialize + "(object Sender, System.EventArgs e)\n{\n\n}\n";
						}
						break;
					}
					case "OnPrint":
					{
						string OnPrint = targetName + "_OnPrint";
						if( !System.Text.RegularExpressions.Regex.IsMatch(script, OnPrint) )
						{
							if( bVB )
								return "\nPublic Sub " + OnPrint + "(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
							else
								return "\npublic void " + OnPrint + "(object Sender, System.EventArgs e)\n{\n\n}\n";
						}
						break;
					}
				}
			}
			
			return null;
		}
		
		#region public string vb and c# script
		/// <summary>
		/// Each stub begins and ends with a newline and declares an empty handler that takes Sender
		/// and e.
		/// </summary>
		private static string vbReportStart_pm = 
				"\nPublic Sub Report_Start(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
		private static string csReportStart_pm = 
				"\npublic void Report_Start(object Sender, System.EventArgs e)\n{\n\n}\n";
		
		private static string vbReportEnd_pm = 
				"\nPublic Sub Report_End(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
		private static string csReportEnd_pm = 
				"\npublic void Report_End(object Sender, System.EventArgs e)\n{\n\n}\n";
				
		private static string vbReportDataInitialize_pm = 
				"\nPublic Sub Report_DataInitialize(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
		private static string csReportDataInitialize_pm = 
				"\npublic void Report_DataInitialize(object Sender, System.EventArgs e)\n{\n\n}\n";
				
		private static string vbReportFetchData_pm = 
				"\nPublic Sub Report_DataFetch(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
		private static string csReportFetchData_pm = 
				"\npublic void Report_DataFetch(object Sender, System.EventArgs e)\n{\n\n}\n";
				
		private static string vbReportNoData_pm = 
				"\nPublic Sub Report_NoData(ByVal Sender as Object, ByVal e as System.EventArgs)\n\nEnd Sub\n";
		private static string csReportNoData_pm = 
				"\npublic void Report_NoData(object Sender, System.EventArgs e)\n{\n\n}\n";
		#endregion
		
		#region Private Event Handler
		/// <summary>
		/// Hooks the current report's DataSourceChanged_zm so that a new data source refreshes the
		/// field tree; skipped when there is no report.
		/// </summary>
		private void AddReportHandlers_pm()
		{
			if( Report != null )
			{
				Report.DataSourceChanged_zm += new System.EventHandler(OnDataSourceChanged_pm);
			}
		}
		
		private void RemoveReportHandler_pm()
		{
			if( Report != null )
			{
				Report.DataSourceChanged_zm -= new System.EventHandler(OnDataSourceChanged_pm);
			}
		}
		
		/// <summary>
		/// Notifications with a null sender are ignored.
		/// </summary>
		private void OnDataSourceChanged_pm(object sender_pm, System.EventArgs e)
		{
			if( sender_pm != null )
			{
				UpdateDataField();
			}
		}
		/// <summary>
		/// Pushes every selected component into the property grid; an empty selection leaves the
		/// grid showing the previous objects. The public event fires in both cases.
		/// </summary>
		private void OnSelectionChanged_pm(object sender_pm, System.EventArgs e)
		{
			if( _SelectionService_pm.SelectionCount > 0 )
			{
				object[] objs = new object[_SelectionService_pm.SelectionCount];
				_SelectionService_pm.GetSelectedComponents().CopyTo(objs, 0);
				_propGrid_pm.SelectedObjects = objs;
			}
			if( SelectionChanged != null )
				SelectionChanged(this, System.EventArgs.Empty);
		}
		
		/// <summary>
		/// Any rename rebuilds the whole explorer, because its nodes carry section and control
		/// names as text.
		/// </summary>
		private void OnComponentRenamed_pm(object source_pm, ComponentRenameEventArgs e)
		{
			this.UpdateReportContent_pm();
		}
		/// <summary>
		/// Structural changes rebuild the explorer, and a report load also refreshes the data
		/// fields; other change types only pass through. Every change is re-raised with the
		/// original arguments and this control as sender.
		/// </summary>
		private void OnLayoutChanged_pm(object sender_pm, LayoutChangedArgs e)
		{
			if( e.Type == LayoutChangedType.ControlAdd || e.Type == LayoutChangedType.ControlDelete ||
				e.Type == LayoutChangedType.SectionAdd || e.Type == LayoutChangedType.SectionDelete ||
				e.Type == LayoutChangedType.GroupReOrder )
			{
				UpdateReportContent_pm();
			}
			else if( e.Type == LayoutChangedType.ReportLoad )
			{
				UpdateReportContent_pm();
				UpdateDataField();
			}
			
			if( this.LayoutChanged != null)
				LayoutChanged(this, e);
		}
		#endregion
		
	#region ProcessDialogKey
		/// <summary>
		/// Returns false without calling the base, so dialog keys such as Tab or the arrow keys are
		/// not handled here and are not passed up to the parent's ProcessDialogKey.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			return false;
		}
	#endregion
		#region Private Method
		
		public void SetSelectionFontName(string fontName)
		{
			// The size 8 and Regular style are ignored in the name case, which keeps each
			// control's own size, style and unit.
			SetSelControlFont_pm(fontName, 8, FontStyle.Regular, 0);
		}
		
		public void SetSelectionFontSize(float fontSize)
		{
			SetSelControlFont_pm(null, fontSize, FontStyle.Regular, 1);
		}
		
		public void SetSelectionFontStyle(FontStyle fontStyle)
		{
			SetSelControlFont_pm(null, 8, fontStyle, 2);
		}
		
		public void SetSelectionForeColor(Color forecolor)
		{
			SetSelControlColor_pm("ForeColor", forecolor);
		}
		
		public void SetSelectionBackColor(Color backcolor)
		{
			SetSelControlColor_pm("BackColor", backcolor);
		}

		/// <summary>
		/// Sets TextAlign through its property descriptor on each selected obtaDexControl; other
		/// selected components are skipped, and a control type without that property is left alone.
		/// </summary>
		public void SetSelectionTextAlign(ContentAlignment align)
		{
			int cnt = _SelectionService_pm.SelectionCount;
			if( cnt == 0 )
				return;
			
			object[] objs = new object[_SelectionService_pm.SelectionCount];
			_SelectionService_pm.GetSelectedComponents().CopyTo(objs, 0);
			object obj;
			for(int i = 0; i < objs.Length; i++)
			{
				obj = objs[i];
				if( !(obj is obtaDexControl) )
					continue;
				SetObjectProp_pm(obj, "TextAlign", align);
			}
		}

		/// <summary>
		/// Builds a new font for each selected text box, label or check box, changing only the part
		/// chosen by propType_pm: 0 is the name, 1 the size, 2 the style. Other controls, and those
		/// with a null TextFont, are skipped. Each new font is applied through its property
		/// descriptor.
		/// </summary>
		private void SetSelControlFont_pm(string fontName_pm, float fontSize_pm, FontStyle fontSyle_pm, int propType_pm)
		{
			int cnt = _SelectionService_pm.SelectionCount;
			if( cnt == 0 )
				return;
			
			object[] objs = new object[_SelectionService_pm.SelectionCount];
			_SelectionService_pm.GetSelectedComponents().CopyTo(objs, 0);
			object obj;
			System.Drawing.Font font;
			bool status = true;
			for(int i = 0; i < objs.Length; i++)
			{
				obj = objs[i];
				font = null;
				if( !(obj is obtaDexControl) )
					continue;
				if( obj is DataReports.obtaDexTextBox )
				{
					font = ((DataReports.obtaDexTextBox)obj).TextFont;
				}
				else if( obj is DataReports.obtaDexLabel )
				{
					font = ((DataReports.obtaDexLabel)obj).TextFont;
				}
				else if( obj is DataReports.obtaDexCheckBox )
				{
					font = ((DataReports.obtaDexCheckBox)obj).TextFont;
				}
				if( font == null )
					continue;
				System.Drawing.Font fontNew = null;
				switch(propType_pm)
				{
					case 0://font name
						fontNew = new Font(fontName_pm, font.Size, font.Style, font.Unit);
						break;
					case 1://font size
						fontNew = new Font(font.FontFamily, fontSize_pm, font.Style, font.Unit);
						break;
					case 2://font style
						// The style is toggled for the whole selection based on the first selected
						// object alone. If that object already has the style, status turns false
						// and the style is removed from all; otherwise it is added to all. With a
						// Bold first control and a Regular second one, toggling Bold leaves both
						// Regular. If the first object is not a text control, status stays true
						// and the style is added.
						if( i == 0 )
						{
							if( (font.Style & fontSyle_pm) > 0 )
								status = false;
						}
						fontNew = new Font(font, status ? (font.Style | fontSyle_pm) : (font.Style & ~fontSyle_pm));
						break;
				}
				if( fontNew != null )
				{
					SetObjectProp_pm(obj, "TextFont", fontNew);
				}
			}
		}
		
		private void SetSelControlColor_pm(string propName_pm, Color color_pm)
		{
			int cnt = _SelectionService_pm.SelectionCount;
			if( cnt == 0 )
				return;
			
			object[] objs = new object[_SelectionService_pm.SelectionCount];
			_SelectionService_pm.GetSelectedComponents().CopyTo(objs, 0);
			object obj;
			for(int i = 0; i < objs.Length; i++)
			{
				obj = objs[i];
				if( !(obj is obtaDexControl) )
					continue;
				SetObjectProp_pm(obj, propName_pm, color_pm);
			}
		}
		
		/// <summary>
		/// Looks the property up by name through TypeDescriptor and does nothing when the object
		/// has no property of that name.
		/// </summary>
		private static void SetObjectProp_pm(object o, string propName_pm, object propValue_pm)
		{
			System.ComponentModel.PropertyDescriptor prop = System.ComponentModel.TypeDescriptor.GetProperties(o)[propName_pm];
			if( prop != null )
			{
				prop.SetValue(o, propValue_pm);
			}
		}

		#endregion
	}
}
