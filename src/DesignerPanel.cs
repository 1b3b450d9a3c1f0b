/*
 * Runs the design surface of a banded report. It keeps the report's sections and a parallel list
 * of DesignerSection views, stacks the views under a 22-pixel ruler, and paints rulers, sections,
 * selection feedback and cross-section boxes and lines. Mouse events reach the panel and are
 * offered to each view, which raises band, body, sizer and slider events back into the handlers
 * here; these add controls through AddControlUI, move or resize them through SelectionUI, or drag
 * section heights. The panel's own edits run inside designer-host transactions with
 * _IsVsInternal_pm cleared. Changes the host reports through OnComponentAdded, OnComponentRemoved
 * and OnComponentChanged are recorded and mostly applied when the host's transaction closes. The
 * code keeps sections in mirrored order: Detail at index (Count-1)/2, and each group header at i
 * with its footer at Count-1-i.
 */
using System;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.IO;

using DataReports;
using DataReports.Design.UserDesigner;

namespace DataReports.Design
{
    /// <summary>
    /// Owns the report being designed. It is the event sink for that report's DesignerSection
    /// views, for the designer host's component and transaction events, and for keyboard messages.
    /// </summary>
    internal class DesignerPanel : DesignerPanelBase
    {
        #region Member Variables
        // Declarations
        internal obtaDexReport Report;

        /// <summary>
        /// Section context menu. Its item positions (0 Insert, 1 Delete Section, 2 Reorder Group, 3
        /// separator, 4 Paste) are the indices ValidateContextMenu_pm enables and disables.
        /// </summary>
        private ContextMenu _sContextMenu_pm;
        /// <summary>
        /// Control context menu. Paste sits at position 4, as in the section menu, so
        /// ValidateContextMenu_pm can toggle it with one index for either menu; Bring to Front,
        /// Send to Back and Edit RTF sit at 7, 8 and 12.
        /// </summary>
        private ContextMenu _cContextMenu_pm;
        /// <summary>
        /// Holds Report.Sections as assigned in DoLoadLayout_pm. Position i here is kept matching
        /// position i of _DesignSections_pm, and every insert, removal or move below changes both
        /// lists together.
        /// </summary>
        private SectionCollection _Sections_pm;

        /// <summary>
        /// Draws the rubber band of a control being added and creates the control once the drag or
        /// drop ends.
        /// </summary>
        internal AddControlUIService AddControlUI;
        /// <summary>
        /// Tracks the selected section and controls, and performs move, resize, clipboard and
        /// z-order actions on them.
        /// </summary>
        internal SelectionUIService SelectionUI;

        /// <summary>
        /// One DesignerSection view per report section, in display order from top to bottom.
        /// </summary>
        private DesignerCollection _DesignSections_pm;

        /// <summary>
        /// Ruler tick spacing in pixels; DrawTopRuler_pm divides it by 2.54 in metric mode.
        /// </summary>
        private float _GridSize_pm;
        private int _VisibleWidth_pm;
        /// <summary>
        /// Set once a layout has been loaded. AfterResize does nothing before then, since there are
        /// no views to reposition.
        /// </summary>
        private bool _IsInitialize_pm;

        /// <summary>
        /// Small box in the top-left corner of the ruler; a click on it makes the Report itself the
        /// current selection.
        /// </summary>
        private Rectangle _ReportPropTab_pm;
        private Font _FntRuler_pm;
        private Font _FntBand_pm;

        /// <summary>
        /// Cached group headers in order from outermost to innermost, rebuilt by setGroupList_pm.
        /// </summary>
        private Section[] _GroupList_pm;
        /// <summary>
        /// Marks the cached group list as stale after group sections are added, removed or
        /// reordered; each reader rebuilds the list on demand while this is set.
        /// </summary>
        private bool _IsResetGroupList_pm;

        /// <summary>
        /// True while a marquee selection drag is running from an empty spot in a section body.
        /// </summary>
        private bool _IsSelRect_pm;
        private Rectangle _SelRect_pm;
        /// <summary>
        /// Anchor of the marquee, the panel point where the left button went down.
        /// </summary>
        private Point _SelPoint_pm;

        /// <summary>
        /// True while a sizer handle of the selected control is being dragged.
        /// </summary>
        private bool _IsMouseDownCSizer_pm;
        /// <summary>
        /// True while the selected control itself is being dragged.
        /// </summary>
        private bool _IsMouseDownControl_pm;

        /// <summary>
        /// True while a section height is being dragged; mouse moves then go to OnHsizeMouseMove_pm
        /// and the sizer bar is painted.
        /// </summary>
        private bool _IsMouseDownHSizer_pm;
        /// <summary>
        /// Last mouse Y, used to turn each move into a delta for the sizer bar.
        /// </summary>
        private int _eY_pm;
        /// <summary>
        /// The section whose height the current sizer drag changes.
        /// </summary>
        private DesignerSection _VHSizerSection_pm;
        /// <summary>
        /// Dark bar drawn while a section height is dragged. It starts at x 22, beside the side
        /// band, and is 2 pixels high; AfterResize sets its width to the panel width minus 22.
        /// </summary>
        private Rectangle _HsizerRect_pm;

        private int _eX_pm;

        private ImageList _ImageList_pm;
        private Color _selFill_pm;

        private frmRTFEditor _RTFEditor_pm;

        /// <summary>
        /// While true, host component events are queued and replayed into the panel. The panel's
        /// section add and remove operations clear it during their own transactions, so changes
        /// they have already made to the lists are not applied a second time.
        /// </summary>
        private bool _IsVsInternal_pm;
        /// <summary>
        /// Set and cleared by OnDesignerActivate and OnDesignerDeactivate; component add and remove
        /// events are ignored while it is false.
        /// </summary>
        internal bool IsActive;

        private ReportRootDesigner_zm _RD_pm;

        /// <summary>
        /// Sections the host reported as added during the current transaction;
        /// vsAddDesignerSection_pm reads its first two entries as a header/footer pair.
        /// </summary>
        private SectionCollection _SectionsAdded_pm;
        /// <summary>
        /// Sections the host reported as removed during the current transaction;
        /// vsRemoveDesignerSection_pm reads its first two entries as a pair.
        /// </summary>
        private SectionCollection _SectionsRemoved_pm;
        /// <summary>
        /// Controls the host reported as added, put back into their sections by vsAddControl_pm.
        /// </summary>
        private obtaDexControlCollection _ControlsAdded_pm;
        /// <summary>
        /// Pairs of a group header and its mirrored footer whose header Index changed, queued by
        /// OnComponentChanged for vsReOrderGroup_pm.
        /// </summary>
        private ArrayList _vsGroupList_pm;
        /// <summary>
        /// First view touched by control changes or removals in the current batch;
        /// UpdateDesignerSection_pm redraws it.
        /// </summary>
        private DesignerSection _vsDesignerSection_pm;

        /// <summary>
        /// Set when a control's Index changes, so the affected section's control list is re-sorted
        /// before it is redrawn.
        /// </summary>
        private bool _IsControlReIndexed_pm;

        /// <summary>
        /// Passed by reference to Helper.ShowMessageBox when a layout file is missing.
        /// </summary>
        internal object MessageBoxEx;

        /// <summary>
        /// View that received the last body mouse-down. While it is set, every mouse move goes
        /// straight to it, so a drag keeps its section even when the cursor crosses into another;
        /// mouse up clears it.
        /// </summary>
        private DesignerSection _LockedSection_pm;

        /// <summary>
        /// Filled by SectionDragOver_pm for the item being dragged, so SectionDragDrop_pm can tell
        /// a toolbox drag from a data-field drag without reading the data again. Both this field
        /// and dragDataField_pm are cleared after each drop.
        /// </summary>
        private ToolboxItem dragToolItem_pm;
        private string dragDataField_pm;

        internal event LayoutChangedHandler LayoutChanged;

        /// <summary>
        /// True between the host's transaction-opened and transaction-closed events. Control
        /// changes made outside a transaction are redrawn at once instead of waiting for the close.
        /// </summary>
        private bool _isDesignerTransactionOpened_pm = false;

        /// <summary>
        /// Message for a missing layout file; SetLocalization replaces it with localized text.
        /// </summary>
        private string File_Not_Found = "File Not Found";
        #endregion

        #region Constructors
        /// <summary>
        /// The add/remove queues are created before Initialize_pm builds the services. SetImage
        /// must still run before any layout is loaded: AddDesignerSection_pm takes an image from
        /// the list, and the context menus are built only there.
        /// </summary>
        internal DesignerPanel(ReportRootDesigner_zm rd)
        {
            _RD_pm = rd;

            // Starts in the state where host changes are mirrored into the panel.
            _IsVsInternal_pm = true;

            _SectionsAdded_pm = new SectionCollection();
            _SectionsRemoved_pm = new SectionCollection();
            _ControlsAdded_pm = new obtaDexControlCollection();
            _vsGroupList_pm = new ArrayList();

            Initialize_pm();
            InitializeComponent_pm();
        }
        #endregion

        #region Initiations
        /// <summary>
        /// Creates the helper services and the fixed geometry. The 22-pixel ruler height and
        /// side-band width used throughout are literals in the code rather than fields.
        /// </summary>
        private void Initialize_pm()
        {
            _sContextMenu_pm = new ContextMenu();
            _cContextMenu_pm = new ContextMenu();

            AddControlUI = new AddControlUIService(this, _RD_pm.Host);
            SelectionUI = new SelectionUIService(this, _RD_pm);

            _DesignSections_pm = new DesignerCollection();

            _GridSize_pm = 12f;
            _ReportPropTab_pm = new Rectangle(3, 3, 16, 16);
            _FntRuler_pm = new Font("Tahoma", 7f);
            _FntBand_pm = new Font("Arial", 8f);

            // Forces the first reader of the group list to build it.
            _IsResetGroupList_pm = true;

            _SelRect_pm = new Rectangle();
            _SelPoint_pm = new Point();

            _HsizerRect_pm = new Rectangle(22, 0, 0, 2);

            _selFill_pm = Color.FromArgb(181, 190, 214);
        }

        /// <summary>
        /// Hooks every mouse, drag, paint, scroll and resize event of the panel to the handlers
        /// below. Drag and drop only reaches SectionDragOver_pm because AllowDrop is set here.
        /// </summary>
        private void InitializeComponent_pm()
        {
            this.SuspendLayout();

            this.BackColor = SystemColors.AppWorkspace;
            this.AllowDrop = true;
            this.Name = "DesignerPanel";
            this.Size = new System.Drawing.Size(600, 600);
            this.Dock = DockStyle.Fill;
            this.Paint += new PaintEventHandler(DesignerPaint_pm);
            this.DoubleClick += new EventHandler(DesignerDoubleClick_pm);
            this.MouseDown += new MouseEventHandler(DesignerMouseDown_pm);
            this.MouseUp += new MouseEventHandler(DesignerMouseUp_pm);
            this.MouseMove += new MouseEventHandler(DesignerMouseMove_pm);
            this.DragOver += new DragEventHandler(SectionDragOver_pm);
            this.DragDrop += new DragEventHandler(SectionDragDrop_pm);
            this.HScrolled += new ScrollEventHandler(DesignerPanelHScrolled_pm);
            this.VScrolled += new ScrollEventHandler(DesignerPanelVScrolled_pm);
            this.Resize += new EventHandler(DesignerResize_pm);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Must run before any layout is loaded. It stores the image list used by each new
        /// DesignerSection and by the RTF editor, and it builds both context menus.
        /// </summary>
        internal void SetImage(ref ImageList Img_pm)
        {
            _ImageList_pm = Img_pm;

            CreateContextMenu_pm();
        }

        /// <summary>
        /// The item order here is a contract with ValidateContextMenu_pm, which enables and hides
        /// items by position. Adding, removing or moving an item means updating those indices too.
        /// </summary>
        private void CreateContextMenu_pm()
        {
            // 0
            _sContextMenu_pm.MenuItems.Add(new MenuItemEx("Insert", new EventHandler(ContextMenuClick_pm)));
            _sContextMenu_pm.MenuItems[0].MenuItems.Add(new MenuItemEx("Insert Report Header-Footer", new EventHandler(ContextMenuClick_pm)));
            _sContextMenu_pm.MenuItems[0].MenuItems.Add(new MenuItemEx("Insert Page Header-Footer", new EventHandler(ContextMenuClick_pm)));
            _sContextMenu_pm.MenuItems[0].MenuItems.Add(new MenuItemEx("Insert Group Header-Footer", new EventHandler(ContextMenuClick_pm)));

            // 1
            _sContextMenu_pm.MenuItems.Add(new MenuItemEx("Delete Section", new EventHandler(ContextMenuClick_pm)));
            // 2
            _sContextMenu_pm.MenuItems.Add(new MenuItemEx("Reorder Group", new EventHandler(ContextMenuClick_pm)));

            // Separator at position 3 of the section menu, which puts Paste at 4.
            _sContextMenu_pm.MenuItems.Add(new MenuItem("-"));

            // 4
            _sContextMenu_pm.MenuItems.Add(new MenuItemEx("Paste", new EventHandler(ContextMenuClick_pm)));

            // 0
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Insert", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems[0].MenuItems.Add(new MenuItemEx("Insert Report Header-Footer", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems[0].MenuItems.Add(new MenuItemEx("Insert Page Header-Footer", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems[0].MenuItems.Add(new MenuItemEx("Insert Group Header-Footer", new EventHandler(ContextMenuClick_pm)));

            // Separator at position 1 of the control menu, which puts Cut at 2, Copy at 3, Paste
            // at 4 and Delete at 5.
            _cContextMenu_pm.MenuItems.Add(new MenuItem("-"));

            // 2
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Cut", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Copy", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Paste", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Delete", new EventHandler(ContextMenuClick_pm)));

            // Separator at position 6, before the z-order items at 7 and 8.
            _cContextMenu_pm.MenuItems.Add(new MenuItem("-"));

            // 7
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Bring to Front", new EventHandler(ContextMenuClick_pm)));
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Send to Back", new EventHandler(ContextMenuClick_pm)));

            // Separator at position 9, before Format Border at 10.
            _cContextMenu_pm.MenuItems.Add(new MenuItem("-"));

            // 10
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Format Border", new EventHandler(ContextMenuClick_pm)));

            // Separator at position 11, shown or hidden together with Edit RTF according to
            // whether a rich text control is selected.
            _cContextMenu_pm.MenuItems.Add(new MenuItem("-"));

            // 12
            _cContextMenu_pm.MenuItems.Add(new MenuItemEx("Edit RTF", new EventHandler(ContextMenuClick_pm)));
        }

        /// <summary>
        /// Dispatches on the item's Tag string rather than its Text. SetLocalization only rewrites
        /// Text, so the labels below keep matching after the menus are translated.
        /// </summary>
        private void ContextMenuClick_pm(object sender_pm, EventArgs e)
        {
            // Extract the MenuItemEx object from the sender
            MenuItem bc_pm = (MenuItem)sender_pm;

            // Retrieve the string that contains the selected Action to perform
            if (bc_pm.Tag is string == false || (string)bc_pm.Tag == null)
            {
                // Items without a string Tag are ignored.
                return;
            }
            string action = (string)bc_pm.Tag;

            switch (action)
            {

                // Each insert command adds a header and its matching footer. AddSection returns
                // without change when the report or page pair already exists.
                case "Insert Report Header-Footer":
                    AddSection(SectionType.ReportHeader);
                    break;

                case "Insert Page Header-Footer":
                    AddSection(SectionType.PageHeader);
                    break;

                case "Insert Group Header-Footer":
                    AddSection(SectionType.GroupHeader);
                    break;

                // Removes the selected section together with its partner header or footer.
                case "Delete Section":
                    RemoveSection();
                    break;

                case "Reorder Group":
                    ReOrderGroup();
                    break;

                // Clipboard and z-order commands act on whatever SelectionUI currently holds as
                // selected.
                case "Cut":
                    SelectionUI.CutSelection();
                    break;

                case "Copy":
                    SelectionUI.CopySelection();
                    break;

                case "Paste":
                    SelectionUI.PasteSelection();
                    break;

                case "Delete":
                    SelectionUI.DeleteSelection();
                    break;

                case "Bring to Front":
                    SelectionUI.BringToFront();
                    break;

                case "Send to Back":
                    SelectionUI.SendToBack();
                    break;

                case "Format Border":
                    // The border dialog is created once and reused. It is prefilled from the
                    // selected control only when that control has a border.
                    IFormatBorderDialog providerForm_pm = FormatBorderForm;
                    if (SelectionUI.ControlSelected.Border != null)
                    {
                        providerForm_pm.Border = SelectionUI.ControlSelected.Border;

                    }
                    if (providerForm_pm.ShowDialogEx() == DialogResult.OK)
                    {
                        // The border is applied only after the dialog is confirmed.
                        SelectionUI.SetBorder(providerForm_pm.Border);
                    }
                    break;

                case "Edit RTF":
                    // The cast relies on the Edit RTF item being visible only while a rich text
                    // control was selected when the menu was validated.
                    InitializeRTF_pm( (obtaDexRichText) SelectionUI.ControlSelected, true);
                    break;
            }
        }

        /// <summary>
        /// Runs just before a menu is assigned to the panel and sets each item from the current
        /// report and selection. IsSection_pm picks the section-menu or control-menu indices, and
        /// IsBand_pm marks a click on a section's band, where Paste is never offered.
        /// </summary>
        private void ValidateContextMenu_pm(DesignerSection sender_pm, ContextMenu m_pm, bool IsSection_pm, bool IsBand_pm)
        {
            // Only one report header/footer pair may exist, so its insert item is enabled only
            // while none is present; the page pair below follows the same rule. The group insert
            // item is never disabled here.
            if (_Sections_pm.GetItem(SectionType.ReportHeader) == null)
            {
                m_pm.MenuItems[0].MenuItems[0].Enabled = true;
            }
            else
            {
                m_pm.MenuItems[0].MenuItems[0].Enabled = false;
            }

            if (_Sections_pm.GetItem(SectionType.PageHeader) == null)
            {
                m_pm.MenuItems[0].MenuItems[1].Enabled = true;
            }
            else
            {
                m_pm.MenuItems[0].MenuItems[1].Enabled = false;
            }

            // section context menu
            if (IsSection_pm)
            {
                // Detail cannot be deleted; any other section can, and it takes its partner with
                // it.
                if (sender_pm.Section.Type == SectionType.Detail)
                {
                    m_pm.MenuItems[1].Enabled = false;
                }
                else
                {
                    m_pm.MenuItems[1].Enabled = true;
                }

                // Rebuild the cached group list if a group change marked it stale.
                if (_IsResetGroupList_pm)
                {
                    setGroupList_pm();
                }
                // Reordering needs at least two groups.
                if (_GroupList_pm.Length > 1)
                {
                    m_pm.MenuItems[2].Enabled = true;
                }
                else
                {
                    m_pm.MenuItems[2].Enabled = false;
                }

            }
            // control context menu
            else
            {
                // Bring to Front and Send to Back are enabled only when SelectionUI reports more
                // than one selected control.
                if (SelectionUI.ControlCount > 1)
                {
                    m_pm.MenuItems[7].Enabled = true;
                    m_pm.MenuItems[8].Enabled = true;
                }
                else
                {
                    m_pm.MenuItems[7].Enabled = false;
                    m_pm.MenuItems[8].Enabled = false;
                }

                // The separator at 11 and Edit RTF at 12 are shown only for a rich text control.
                if (SelectionUI.ControlSelected.Type == ControlType.RichText)
                {
                    m_pm.MenuItems[11].Visible = true;
                    m_pm.MenuItems[12].Visible = true;
                }
                else
                {
                    m_pm.MenuItems[11].Visible = false;
                    m_pm.MenuItems[12].Visible = false;
                }
            }
            // section, Header/Footer,Crosssection band
            if (! IsBand_pm) // is control of section
            {
                // Paste is enabled only when the clipboard holds data in the format named below.
                IDataObject iData_pm = Clipboard.GetDataObject();
                if (iData_pm != null && iData_pm.GetDataPresent("OBTADEX_CONTROLCOMPONENTS"))
                {
                    m_pm.MenuItems[4].Enabled = true;
                }
                else
                {
                    m_pm.MenuItems[4].Enabled = false;
                }
            }
            else
            {
                // Band clicks never offer Paste.
                m_pm.MenuItems[4].Enabled = false;
            }
        }
        #endregion

        #region Properties
        internal bool IsInitialized
        {
            get { return _IsInitialize_pm; }
        }

        /// <summary>
        /// Writes through the property descriptor instead of setting Report.ShowGrid directly, and
        /// only when the value differs. OnComponentChanged answers a ShowGrid change by redrawing
        /// the section bodies.
        /// </summary>
        internal bool IsShowGrid
        {
            get { return Report.ShowGrid; }
            set
            {
                if (Report.ShowGrid != value)
                {
                    TypeDescriptor.GetProperties(Report)["ShowGrid"].SetValue(Report, value);
                }
            }
        }

        internal DesignerCollection SectionDesigners
        {
            get { return _DesignSections_pm; }
        }

        #endregion

        #region Layout
        /// <summary>
        /// Resets the panel and the current Report. It then gives the report a default page header,
        /// detail and page footer with heights 36, 192 and 36 and a width of 576, and builds their
        /// views.
        /// </summary>
        internal void LoadNew()
        {
            ResetAll_pm();

            PageHeader sectionRPH_pm = new PageHeader("PageHeader");
            Detail sectionRPD_pm = new Detail("Detail");
            PageFooter sectionRPF_pm = new PageFooter("PageFooter");

            sectionRPH_pm.Height = 36f;
            sectionRPD_pm.Height = 192f;
            sectionRPF_pm.Height = 36f;

            Report.ReportWidth = 576;

            // Added in display order. With no report pair, Detail sits at index 1 = (3 - 1) / 2,
            // the middle position the later index arithmetic expects.
            Report.Sections.Add(sectionRPH_pm);
            Report.Sections.Add(sectionRPD_pm);
            Report.Sections.Add(sectionRPF_pm);

            DoLoadLayout_pm();
        }

        /// <summary>
        /// Tears down the previous views and the sections still held by the old Report before
        /// adopting the new report as it is.
        /// </summary>
        internal void SetReport(obtaDexReport report_pm)
        {
            ResetAll_pm();
            Report = report_pm;

            DoLoadLayout_pm();
        }

        /// <summary>
        /// A missing file leaves the current layout untouched and only shows the message. Otherwise
        /// the panel is reset before the report reads the file.
        /// </summary>
        internal void LoadLayout(string reportpath_pm, UserDesigner.Host host_pm, string password_pm)
        {
            if (File.Exists(reportpath_pm))
            {
                ResetAll_pm();

                Report.LoadLayout(reportpath_pm, host_pm, password_pm);

                DoLoadLayout_pm();
            }
            else
            {
                Helper.ShowMessageBox(ref MessageBoxEx, File_Not_Found, "Data-Reports.NET", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Same sequence as the file overload, reading from the stream passed by reference to
        /// Report.LoadLayout.
        /// </summary>
        internal void LoadLayout(ref System.IO.Stream ms_pm, UserDesigner.Host host_pm, string password_pm)
        {
            ResetAll_pm();

            Report.LoadLayout(ref ms_pm, host_pm, password_pm);

            DoLoadLayout_pm();
        }

        /// <summary>
        /// Builds one view per section. Top_pm starts at 22, just under the ruler, and each
        /// AddDesignerSection_pm call returns the new view's Bottom, which becomes the next view's
        /// top, so the views stack without gaps in list order.
        /// </summary>
        private void DoLoadLayout_pm()
        {
            int Top_pm = 22;
            int Index_pm = 0;

            _VisibleWidth_pm = this.Width;

            _Sections_pm = Report.Sections;
            int Count_pm = _Sections_pm.Count;

            // Place the report footer before the page footer
            if (Count_pm > 4)
            {
                Section Section1 = _Sections_pm[Count_pm - 2];
                Section Section2 = _Sections_pm[Count_pm - 1];
                if (Section1.Type == SectionType.PageFooter && Section2.Type == SectionType.ReportFooter)
                {
                    _Sections_pm[Count_pm - 2] = Section2;
                    _Sections_pm[Count_pm - 1] = Section1;
                }
            }

            // Section
            Section Section_pm = null;
            for (int i_pm = 0; i_pm < Count_pm; i_pm++)
            {
                Section_pm = _Sections_pm[i_pm];
                SetRTF_pm(Section_pm);
                // Views start at the current horizontal scroll offset, so they line up with a
                // panel that is already scrolled.
                Top_pm = AddDesignerSection_pm(Section_pm, Top_pm, ScrollPosition.X, Index_pm);
                Index_pm++;
            }

            AfterLoadLayout_pm();
        }

        /// <summary>
        /// Order matters here. The group list is built first; the panel is then marked initialized
        /// so AfterResize actually positions the views; finally the scroll extent is set and the
        /// Report itself becomes the selection.
        /// </summary>
        private void AfterLoadLayout_pm()
        {
            setGroupList_pm();

            _IsInitialize_pm = true;

            AfterResize();

            // Reset ScrollableControl ScrollableSize
            SetScrollMinSize_pm();

            // update Selection Service
            SelectionUI.UpdateSelService(new Object[] { this.Report }, SelectionTypes.Replace);
        }

        /// <summary>
        /// Clears the selection and disposes every view, then disposes each control and section of
        /// the current Report. The report properties return to defaults: JScript, an empty script,
        /// width 576, no data source or adapter, no page limit, fresh page settings and no fields.
        /// The Report object itself is kept.
        /// </summary>
        private void ResetAll_pm()
        {
            // de-select designer selected control or section
            SelectionUI.DeSelectAllSelected(false);

            // Dispose existing design panels
            foreach (DesignerSection item_pm in _DesignSections_pm)
            {
                item_pm.Dispose();
            }
            _DesignSections_pm.Clear();

            // Dispose existing reports
            if (Report != null)
            {
                foreach (Section item_pm in Report.Sections)
                {
                    foreach (obtaDexControl item2_pm in item_pm.Controls)
                    {
                        item2_pm.Site = null;
                        item2_pm.Dispose();
                    }
                    item_pm.Controls.Clear();

                    item_pm.Site = null;
                    item_pm.Dispose();
                }
                Report.Sections.Clear();

                Report.ScriptLanguage = ScriptLanguage.JScript;
                Report.Script = string.Empty;

                Report.ReportWidth = 576;

                Report.DataAdapter = null;
                Report.DataSource = null;
                Report.IsDirty = false;
                Report.MaxPages = 0;

                Report.PageSetting = new PageSettings();

                Report.Fields.Clear();
            }
        }

        /// <summary>
        /// Creates the view for one section at the given top and horizontal offset and wires its
        /// mouse events back to this panel. It inserts the view at Index_pm, so _DesignSections_pm
        /// stays parallel to _Sections_pm, and returns the view's Bottom as the top for the next
        /// view.
        /// </summary>
        private int AddDesignerSection_pm(Section s_pm, int top_pm, int left_pm, int Index_pm)
        {
            // Every view gets image 10 of the list set by SetImage.
            DesignerSection designSection_pm = new DesignerSection(top_pm, left_pm, this.Width, ref Report, ref s_pm, ref _FntRuler_pm, ref _FntBand_pm, _ImageList_pm.Images[10]);
            designSection_pm.Index = Index_pm;

            designSection_pm.MouseMoveRuler += new MouseEventHandler(MouseMoveRuler_pm);
            designSection_pm.MouseMoveBand += new MouseEventHandler(MouseMoveBand_pm);
            designSection_pm.MouseDownBand += new MouseEventHandler(MouseDownBand_pm);
            designSection_pm.MouseMoveBody += new MouseEventHandler(MouseMoveBody_pm);
            designSection_pm.MouseDownBody += new MouseEventHandler(MouseDownBody_pm);
            designSection_pm.MouseOverHSizer += new MouseEventHandler(MouseOverHSizer_pm);
            designSection_pm.MouseDownHSizer += new MouseEventHandler(MouseDownHSizer_pm);
            // Hovering over the slider shows the same vertical resize cursor as the height sizer;
            // a slider drag resizes the section above, as handled in MouseDownSlider_pm.
            designSection_pm.MouseOverSlider += new MouseEventHandler(MouseOverHSizer_pm);
            designSection_pm.MouseDownSlider += new MouseEventHandler(MouseDownSlider_pm);

            _DesignSections_pm.Insert(Index_pm, designSection_pm);

            return designSection_pm.Bottom;
        }
        #endregion

        #region Core Method
        /// <summary>
        /// Adds a header/footer pair of the given type at positions that keep the mirrored order,
        /// inside one host transaction, then renumbers and restacks the views from the header down.
        /// Other section types, and a report or page pair that already exists, return without
        /// change.
        /// </summary>
        internal void AddSection(SectionType sType_pm)
        {
            int Top_pm = 0, Index1_pm = 0, Index2_pm = 0;
            int coll_Count = _Sections_pm.Count;
            SectionType s2Type_pm;

            if (sType_pm == SectionType.GroupHeader)
            {
                _IsResetGroupList_pm = true;
                
                // The new group goes just inside the existing ones. The header takes Detail's
                // index (Count-1)/2, pushing Detail down by one, and the footer goes right after
                // Detail at Index1 + 2. Example: RH,PH,D,RF,PF (5) gives Index1 2 and Index2 4,
                // producing RH,PH,GH,D,GF,RF,PF.
                Index1_pm = ((coll_Count - 1) / 2);
                Index2_pm = Index1_pm + 2;
                s2Type_pm = SectionType.GroupFooter;
            }
            else if (sType_pm == SectionType.ReportHeader)
            {
                s2Type_pm = SectionType.ReportFooter;
                if (_Sections_pm.GetItem(SectionType.ReportHeader) == null)
                {
                    Index1_pm = 0;

                    // The footer index counts the header insert that happens first. Example:
                    // PH,D,PF (3) puts RF at 3, giving RH,PH,D,RF,PF, so the report footer sits
                    // inside the page footer. Without a page pair, D (1) puts RF at 2, the very
                    // end.
                    if (_Sections_pm.GetItem(SectionType.PageHeader) != null)
                    {
                        Index2_pm = coll_Count;
                    }
                    else
                    {
                        Index2_pm = coll_Count + 1;
                    }
                }
                else
                {
                    return;
                }
            }
            else if (sType_pm == SectionType.PageHeader)
            {
                s2Type_pm = SectionType.PageFooter;
                if (_Sections_pm.GetItem(SectionType.PageHeader) == null)
                {
                    // The page header goes after a report header if there is one; its footer is
                    // always appended at the end, coll_Count + 1 after the header insert. Example:
                    // RH,D,RF (3) becomes RH,PH,D,RF,PF.
                    if (_Sections_pm.GetItem(SectionType.ReportHeader) != null)
                    {
                        Index1_pm = 1;
                    }
                    else
                    {
                        Index1_pm = 0;
                    }
                    Index2_pm = coll_Count + 1;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Detail and footers are not added as pairs, so nothing happens for them.
                s2Type_pm = SectionType.Detail;
                return;
            }

            this.SuspendLayout();

            // Top of the view that currently holds the insert position, read before the insert so
            // the restacking starts where the new header will be.
            Top_pm = _DesignSections_pm[Index1_pm].Top;
            // After both inserts the last index is the original count + 1, which is the inclusive
            // bound of the loop below.
            coll_Count++;

            using (DesignerTransaction transaction_pm = _RD_pm.Host.CreateTransaction("Add-Section"))
            {
                // Cleared so the host's ComponentAdded events for the two new sections are not
                // queued and added a second time by vsAddDesignerSection_pm.
                _IsVsInternal_pm = false;

                // A top of 0 is a placeholder; the loop after the transaction gives each view its
                // real top.
                CreateSection_pm(sType_pm, Index1_pm, 0);
                CreateSection_pm(s2Type_pm, Index2_pm, 0);

                // Commit designer changes
                transaction_pm.Commit();

                _IsVsInternal_pm = true;
            }
            
            // Renumbers and restacks every view from the new header to the end, since all of them
            // moved down.
            for (int i_pm = Index1_pm; i_pm <= coll_Count; i_pm++)
            {
                DesignerSection designSection_pm = _DesignSections_pm[i_pm];
                designSection_pm.Index = i_pm;
                Top_pm = designSection_pm.OnChangedTop(Top_pm);
            }

            if (sType_pm == SectionType.GroupHeader)
            {
                setGroupList_pm();
            }
            // Reset ScrollableControl ScrollableSize
            SetScrollMinHeight_pm();

            this.Invalidate();
            this.ResumeLayout(true);

            OnLayoutChanged(LayoutChangedType.SectionAdd);
        }

        /// <summary>
        /// Creates the section through the designer host, so it is sited and named. It sets the
        /// default height (192 for Detail, 36 otherwise), inserts the section into the report's
        /// list and builds its view at the same index. Group sections get no explicit name, and a
        /// group header records its list position in Index.
        /// </summary>
        private int CreateSection_pm(SectionType sType_pm, int index_pm, int top_pm)
        {
            Section newSection_pm;
            int newHeight_pm = 36;
            if (sType_pm == SectionType.ReportHeader)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(ReportHeader), "ReportHeader");
            }
            else if (sType_pm == SectionType.PageHeader)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(PageHeader), "PageHeader");
            }
            else if (sType_pm == SectionType.GroupHeader)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(GroupHeader));
                ((GroupHeader)newSection_pm).Index = index_pm;
            }
            else if (sType_pm == SectionType.Detail)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(Detail), "Detail");
                newHeight_pm = 192;
            }
            else if (sType_pm == SectionType.GroupFooter)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(GroupFooter));
            }
            else if (sType_pm == SectionType.PageFooter)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(PageFooter), "PageFooter");
            }
            else if (sType_pm == SectionType.ReportFooter)
            {
                newSection_pm = (Section)_RD_pm.Host.CreateComponent(typeof(ReportFooter), "ReportFooter");
            }
            else
            {
                // Unknown types create nothing and leave both lists unchanged.
                newSection_pm = null;
                return 0;
            }
            newSection_pm.Height = newHeight_pm;
            _Sections_pm.Insert(index_pm, newSection_pm);
            ForceReportUpdate();

            return AddDesignerSection_pm(newSection_pm, top_pm, ScrollPosition.X, index_pm);
        }

        /// <summary>
        /// Writes IsDirty back to itself through its property descriptor. This reports a change of
        /// Report to the designer without altering any value.
        /// </summary>
        private void ForceReportUpdate()
        {
            TypeDescriptor.GetProperties(Report)["IsDirty"].SetValue(Report, Report.IsDirty);
        }

        /// <summary>
        /// Removes the selected section's pair from both lists, destroys both sections and their
        /// controls through the host in one transaction, and then restacks all views from the
        /// scroll position. Each index is computed for the list as it will be after the first
        /// removal.
        /// </summary>
        internal void RemoveSection()
        {
            int Index1_pm = 0, Index2_pm = 0;
            int Top_pm, coll_Height;
            int coll_Count = _Sections_pm.Count;
            Section firstSection, secondSection;

            if (SelectionUI.SectionSelected.Type == SectionType.GroupHeader)
            {
                // Index2 is the mirrored footer position minus one, for the shift caused by
                // removing the header first. Example: RH,PH,GH,D,GF,RF,PF (7) with GH at 2 gives
                // Index2 = 7 - 2 - 2 = 3, where GF sits once GH is gone.
                Index1_pm = _Sections_pm.IndexOf(SelectionUI.SectionSelected);
                Index2_pm = coll_Count - Index1_pm -2;
                _IsResetGroupList_pm = true;
            }
            else if (SelectionUI.SectionSelected.Type == SectionType.GroupFooter)
            {
                // Starting from the footer: GF at 4 in the same seven sections gives Index2 3 and
                // Index1 = 7 - 3 - 2 = 2, the same pair.
                Index2_pm = _Sections_pm.IndexOf(SelectionUI.SectionSelected) -1;
                Index1_pm = coll_Count - Index2_pm - 2;
                _IsResetGroupList_pm = true;
            }
            else if (SelectionUI.SectionSelected.Type == SectionType.ReportHeader | SelectionUI.SectionSelected.Type == SectionType.ReportFooter)
            {
                // The report header is always first; the footer's index is reduced by one for the
                // header removed ahead of it.
                Index1_pm = 0;
                Index2_pm = _Sections_pm.IndexOf(SectionType.ReportFooter) -1;
            }
            else if (SelectionUI.SectionSelected.Type == SectionType.PageHeader | SelectionUI.SectionSelected.Type == SectionType.PageFooter)
            {
                // Same pattern for the page pair, whose header follows a report header when one
                // exists.
                Index1_pm = _Sections_pm.IndexOf(SectionType.PageHeader);
                Index2_pm = _Sections_pm.IndexOf(SectionType.PageFooter) -1;
            }

            this.SuspendLayout();

            Top_pm = _DesignSections_pm[Index1_pm].Top;
            coll_Count -= 3;
            coll_Height = _DesignSections_pm[Index1_pm].Bound.Height;

            // Views and sections are taken out before the transaction, while the indices computed
            // above are still valid.
            _DesignSections_pm.RemoveAt(Index1_pm);
            firstSection = _Sections_pm[Index1_pm];
            _Sections_pm.RemoveAt(Index1_pm);

            coll_Height += _DesignSections_pm[Index2_pm].Bound.Height;
            _DesignSections_pm.RemoveAt(Index2_pm);
            secondSection = _Sections_pm[Index2_pm];
            _Sections_pm.RemoveAt(Index2_pm);

            using (DesignerTransaction transaction_pm = _RD_pm.Host.CreateTransaction("Delete-Section " + firstSection.Name + " / " + secondSection.Name))
            {
                // Cleared so the host's ComponentRemoved events are not queued for a second
                // removal by vsRemoveDesignerSection_pm.
                _IsVsInternal_pm = false;

                _RD_pm.Host.DestroyComponent(firstSection);
                foreach (obtaDexControl control_pm in firstSection.Controls)
                {
                    _RD_pm.Host.DestroyComponent(control_pm);
                }

                _RD_pm.Host.DestroyComponent(secondSection);
                foreach (obtaDexControl control_pm in secondSection.Controls)
                {
                    _RD_pm.Host.DestroyComponent(control_pm);
                }

                // Commit designer changes
                transaction_pm.Commit();
                _IsVsInternal_pm = true;
            }

            SetScrollMinHeight_pm();
            SetScrollY();

            int i_pm = 0;
            // Every view is renumbered and restacked from the scroll position, because the removal
            // can shift all sections below the first removed one.
            Top_pm = ScrollPosition.Y;
            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                designSection_pm.Index = i_pm;
                Top_pm = designSection_pm.OnChangedTop(Top_pm);
                i_pm++;
            }

            this.Invalidate();
            this.ResumeLayout(true);

            OnLayoutChanged(LayoutChangedType.SectionDelete);
        }

        /// <summary>
        /// Paint order is ruler, side band, sections with selection feedback, the height-sizer bar
        /// while a height is dragged, and finally the cross-section boxes and lines on top of
        /// everything below the ruler.
        /// </summary>
        private void DesignerPaint_pm(object sender_pm, PaintEventArgs e)
        {
            PaintTopRuler_pm(sender_pm, e);
            PaintSideBand_pm(sender_pm, e);
            PaintSection_pm(sender_pm, e);

            if (_IsMouseDownHSizer_pm)
            {
                PaintSizer_pm(_HsizerRect_pm, e);
            }

            // The original clip is saved and restored, so the cross-section clip (y 22 and below)
            // does not leak into later painting.
            Region clip = e.Graphics.Clip;

            Rectangle clipRect = new Rectangle(0, 22, this.Width, this.Height);
            e.Graphics.SetClip(clipRect);
            // Rendering also rebuilds the hit shapes that HitTestCSC_pm uses, so those are only as
            // current as the last paint.
            foreach (obtaDexControl csControl in Report.CrossSectionControls)
            {
                if (csControl.Type == ControlType.CrossSectionBox)
                    RenderCrossSectionBox((CrossSectionBox)csControl, e);
                else if (csControl.Type == ControlType.CrossSectionLine)
                    RenderCrossSectionLine((CrossSectionLine)csControl, e);
            }
            e.Graphics.Clip = clip;
            clip.Dispose();
        }

        /// <summary>
        /// Fills the 22-pixel strip and outlines the report property box. The ruler is clipped to
        /// the area right of x 22 and between the box's top and bottom edges, so its marks never
        /// overwrite the box.
        /// </summary>
        private void PaintTopRuler_pm(object sender_pm, PaintEventArgs e)
        {
            Graphics g_pm = e.Graphics;
            g_pm.FillRectangle(SystemBrushes.Control, 0, 0, this.Width, 22);
            g_pm.DrawRectangle(SystemPens.GrayText, _ReportPropTab_pm);

            Region oldRegion_pm = g_pm.Clip;
            e.Graphics.SetClip(new Rectangle(22, _ReportPropTab_pm.Top + 1, this.Width, _ReportPropTab_pm.Height - 2));

            this.DrawTopRuler_pm(g_pm);

            g_pm.Clip = oldRegion_pm;
            oldRegion_pm.Dispose();
        }

        private void PaintSideBand_pm(object sender_pm, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, 0, 22, 22, this.Height);
        }

        /// <summary>
        /// Clips to below the ruler and lets each view paint itself. It then draws one kind of
        /// feedback on top: the selection frame when controls are selected (plus a resize outline
        /// while dragging), else the rubber band of a control being added, else the marquee.
        /// </summary>
        private void PaintSection_pm(object sender_pm, PaintEventArgs e)
        {
            Graphics g_pm = e.Graphics;
            Region oldRegion_pm = g_pm.Clip;

            Rectangle clip_pm = new Rectangle(0, 22, this.Width, this.Height);
            g_pm.SetClip(clip_pm);

            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                designSection_pm.OnPaint(g_pm);
            }

            if (SelectionUI.ControlCount > 0)
            {
                // Saved and restored around SelectionUI's drawing so any clip or transform it sets
                // does not outlast it.
                Region oldRegion2_pm = g_pm.Clip;
                Matrix oldTransform_pm = e.Graphics.Transform;

                if ((_IsMouseDownControl_pm | _IsMouseDownCSizer_pm))
                {
                    SelectionUI.DrawMouseResizeRect(e.Graphics);
                }
                SelectionUI.DrawSelectionFrame(e.Graphics);

                g_pm.Transform = oldTransform_pm;
                oldTransform_pm.Dispose();
                g_pm.Clip = oldRegion2_pm;
                oldRegion2_pm.Dispose();

            }
            else if (AddControlUI.IsAddControl && AddControlUI.IsDragging)
            {
                Region oldRegion3_pm = g_pm.Clip;
                Matrix oldTransform_pm = e.Graphics.Transform;

                // cross-section controls may extend beyond their start section
                if (AddControlUI.ControlType != ControlType.CrossSectionBox &&
                    AddControlUI.ControlType != ControlType.CrossSectionLine)
                {
                    g_pm.SetClip(AddControlUI.StartSection.ClipBody, CombineMode.Intersect);
                }

                // The rubber band is drawn in the start section's coordinates, which are the
                // coordinates AddControlUI.StartPoint and EndPoint use.
                g_pm.TranslateTransform(AddControlUI.StartSection.TranslatePoint.X, AddControlUI.StartSection.TranslatePoint.Y);

                AddControlUI.DrawSelection(g_pm);

                g_pm.Transform = oldTransform_pm;
                oldTransform_pm.Dispose();
                g_pm.Clip = oldRegion3_pm;
                oldRegion3_pm.Dispose();
            }
            else if (_IsSelRect_pm)
            {
                using (Pen pen_pm = new Pen(Color.Black, 1f))
                {
                    // Draw the outline.
                    float[] dashValues = { 3, 2, 3, 2 };
                    pen_pm.DashPattern = dashValues;
                    e.Graphics.DrawRectangle(pen_pm, _SelRect_pm.X, _SelRect_pm.Y, _SelRect_pm.Width, _SelRect_pm.Height);
                }
            }

            e.Graphics.Clip = oldRegion_pm;
            oldRegion_pm.Dispose();
        }

        /// <summary>
        /// Draws the 2-pixel height-sizer bar in translucent black (alpha 150), clipped to the area
        /// right of the side band and below the ruler.
        /// </summary>
        private void PaintSizer_pm(Rectangle SizerRect_pm, PaintEventArgs e)
        {
            Graphics g_pm = e.Graphics;
            Region oldRegion_pm = g_pm.Clip;

            Rectangle clip_pm = new Rectangle(22, 22, this.Width, this.Height);
            g_pm.SetClip(clip_pm);

            using (SolidBrush sb = new SolidBrush(Color.FromArgb(150, Color.Black)))
            {
                g_pm.FillRectangle(sb, SizerRect_pm);
            }

            e.Graphics.Clip = oldRegion_pm;
            oldRegion_pm.Dispose();
        }

        /// <summary>
        /// Fills the ruler white up to the right edge of the first view and workspace gray beyond
        /// it. It then draws ticks spaced by the grid size, shifted by the horizontal scroll
        /// position; every 4th tick is longer, and every 8th gets a number instead of a tick and
        /// restarts the count.
        /// </summary>
        private void DrawTopRuler_pm(Graphics g)
        {
            int height = 11;
            float txtHeight, txtWidth = 0;
            float caretX = _DesignSections_pm[0].Right;
            int AutoPosX = ScrollPosition.X;
            g.FillRectangle(SystemBrushes.Window, 22f, 4f, caretX, 14f);
            g.FillRectangle(SystemBrushes.AppWorkspace, caretX, 4f, this.Width, 14f);

            caretX = 0f;
            // Inch mode uses 12 pixels per tick, so a number lands every 8 x 12 = 96 pixels.
            // Metric mode uses 12 / 2.54, about 4.72, so a number lands about every 37.8 pixels,
            // which is 96 / 2.54.
            float increment = (Report.ReportUnits == ReportUnits.Inch) ? _GridSize_pm : _GridSize_pm / 2.54f;

            // With the middle line at y 11, the longer tick spans y 8 to 14 in inch mode and 10 to
            // 12 in metric mode.
            int lineHeight = (Report.ReportUnits == ReportUnits.Inch) ? 3 : 1;
            int line = 1;
            int i = 0;
            // Starting one increment past ScrollPosition.X keeps the marks aligned with the
            // scrolled report.
            for (float x = increment + AutoPosX; x <= this.Width; x += increment)
            {
                i++;
                if (i == 4)
                {
                    g.DrawLine(SystemPens.WindowText, x, height - lineHeight, x, height + lineHeight);
                }
                else if (i == 8)
                {
                    txtHeight = g.MeasureString(line.ToString(), _FntRuler_pm).Height;
                    txtWidth = g.MeasureString(line.ToString(), _FntRuler_pm).Width;
                    // The number is centred near the tick position and the ruler's middle line
                    // using its measured size.
                    g.DrawString(Math.Abs(line).ToString(), _FntRuler_pm, SystemBrushes.ControlText, x - txtWidth / 2.2f, height - txtHeight / 2.2f);
                    line++;
                    i = 0;
                }
                else if (Report.ReportUnits == ReportUnits.Inch)
                {
                    g.DrawLine(SystemPens.WindowText, x, height - 1, x, height + 1);
                }
            }
        }

        /// <summary>
        /// An empty rectangle repaints the whole panel. Update then paints at once instead of
        /// waiting for the message loop.
        /// </summary>
        internal void InvalidateDesigner(Rectangle invalid_pm)
        {
            if (invalid_pm.IsEmpty)
            {
                this.Invalidate();
            }
            else
            {
                this.Invalidate(invalid_pm);
            }
            this.Update();
        }

        /// <summary>
        /// Takes focus so the key messages handled in WndProc reach this panel. The context menu is
        /// cleared first, so only a handler that recognizes the click assigns one for the right
        /// button.
        /// </summary>
        private void DesignerMouseDown_pm(object sender_pm, MouseEventArgs e)
        {
            this.Focus();

            Point mouseXY_pm = new Point(e.X, e.Y);

            this.ContextMenu = null;
            // A click on the property box selects the report; every other click goes to the views.
            if (_ReportPropTab_pm.Contains(mouseXY_pm))
            {
                this.Cursor = Cursors.Hand;
                SelectionUI.UpdateSelService(new Object[] { this.Report }, SelectionTypes.Replace);
            }
            else
            {
                RaiseMouseEvents_pm(e, MouseState.Down);
            }
        }

        /// <summary>
        /// Finishes whichever drag is in progress, checked in a fixed order: marquee, section
        /// height, control being added, control move, then sizer handle. Only the first matching
        /// case runs.
        /// </summary>
        private void DesignerMouseUp_pm(object sender_pm, MouseEventArgs e)
        {
            // Releases the view that captured mouse moves since the body mouse-down.
            _LockedSection_pm = null;

            if (_IsSelRect_pm)
            {
                DoSelectBySelRect_pm();
            }
            else if (_IsMouseDownHSizer_pm)
            {
                _IsMouseDownHSizer_pm = false;
                OnHsizeMouseUp_pm();
            }
            else if (AddControlUI.IsAddControl && AddControlUI.IsDragging)
            {
                // Cross-section controls get their end section from the release point before the
                // control is created.
                UpdateCrossSectionControl_pm(e);
                DoAddControl_pm();
            }
            else if (_IsMouseDownControl_pm)
            {
                _IsMouseDownControl_pm = false;
                SelectionUI.ComponentMouseUp();
            }
            else if (_IsMouseDownCSizer_pm)
            {
                _IsMouseDownCSizer_pm = false;
                SelectionUI.SizerButtonMouseUp();
            }
        }

        /// <summary>
        /// For a cross-section control being added, finds the view whose BoundSection contains the
        /// release Y and stores it as the end section, with the end point relative to that view.
        /// The loop does not stop at a match, so when two bounds share an edge the later view wins.
        /// </summary>
        private void UpdateCrossSectionControl_pm(MouseEventArgs e)
        {
            if (AddControlUI.ControlType != ControlType.CrossSectionBox && 
                AddControlUI.ControlType != ControlType.CrossSectionLine) return;

            DesignerSection curSection = AddControlUI.StartSection;

            bool bRet_pm = false;
            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                Rectangle sectionBound_pm = designSection_pm.BoundSection;
                if (e.Y >= sectionBound_pm.Y && e.Y <= sectionBound_pm.Bottom)
                {
                    AddControlUI.EndSection = designSection_pm;
                    AddControlUI.EndPoint = new Point(e.X - sectionBound_pm.X, e.Y - sectionBound_pm.Y);

                    bRet_pm = true;
                }
            }

            // When the release is below or outside every view, the end is clamped to the bottom of
            // the last view, keeping the release X.
            if (bRet_pm == false) // go out of designer panel
            {
                DesignerSection desSection = _DesignSections_pm[_DesignSections_pm.Count - 1];
                Rectangle sectionBound_pm = desSection.BoundSection;

                AddControlUI.EndSection = desSection;
                AddControlUI.EndPoint = new Point(e.X - sectionBound_pm.X, sectionBound_pm.Height);
            }
        }

        /// <summary>
        /// Leaves add mode and tells the toolbox its item was used before the control is created. A
        /// created control is drawn into its section body and selected. The add state is reset and
        /// ControlAdd is raised even when no control came back.
        /// </summary>
        private void DoAddControl_pm()
        {
            this.Cursor = Cursors.Default;
            AddControlUI.IsAddControl = false;
            _RD_pm.ToolService.SelectedToolboxItemUsed();

            obtaDexControl control;
            // _IsVsInternal_pm is passed by reference so DoAddControl can change it around its own
            // work.
            AddControlUI.DoAddControl((int)Report.ReportWidth, null, out control, ref _IsVsInternal_pm);

            if (control != null)
            {
                AddControlUI.StartSection.DoBody();

                SelectionUI.ControlSelected = control;
                SelectionUI.DesignSection = AddControlUI.StartSection;
                SelectionUI.UpdateSelService(new Object[] { control }, SelectionTypes.Replace);
            }

            AddControlUI.Reset();

            OnLayoutChanged(LayoutChangedType.ControlAdd);
        }

        /// <summary>
        /// Routes a move by state. A height drag moves the sizer bar; adding a cross-section
        /// control tracks the end point relative to the start section, even outside it; a locked
        /// view gets the move directly; otherwise the views are asked in turn, and the cursor falls
        /// back to the arrow when none handles the move.
        /// </summary>
        private void DesignerMouseMove_pm(object sender_pm, MouseEventArgs e)
        {
            Point mouseXY_pm = new Point(e.X, e.Y);

            if (_IsMouseDownHSizer_pm)
            {
                OnHsizeMouseMove_pm(e.X, e.Y);
            }
            else if (AddControlUI.IsAddControl && (AddControlUI.ControlType == ControlType.CrossSectionBox || AddControlUI.ControlType == ControlType.CrossSectionLine))
            {
                AddControlUI.Invalidate();

                DesignerSection desSection = AddControlUI.StartSection;
                if (desSection != null)
                {
                    // Coordinates are rounded up to the next multiple of 6, the grid step: an
                    // offset of 13 becomes 18, 12 stays 12, and -5 becomes 0.
                    AddControlUI.EndPoint = new PointF(
                        (float)(Math.Ceiling((e.X - desSection.TranslatePoint.X) / 6D) * 6),
                        (float)(Math.Ceiling((e.Y - desSection.TranslatePoint.Y) / 6D) * 6));
    
                    AddControlUI.InvalidUpdate();
                }
            }
            else if (_LockedSection_pm != null)
            {
                _LockedSection_pm.LockedMouseMoveEvent(e);
            }
            else
            {
                // If pointing at the report property tab, hand cursor
                if (_ReportPropTab_pm.Contains(mouseXY_pm))
                {
                    this.Cursor = Cursors.Hand;
                    return;
                }
                else
                {
                    if (!RaiseMouseEvents_pm(e, MouseState.Move))
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// A double-click opens the rich text editor only when a rich text control is selected.
        /// </summary>
        private void DesignerDoubleClick_pm(object sender_pm, EventArgs e)
        {
            if (SelectionUI.ControlSelected != null && SelectionUI.ControlSelected.Type == ControlType.RichText)
            {
                InitializeRTF_pm((obtaDexRichText)SelectionUI.ControlSelected, true);
            }
        }

        /// <summary>
        /// Offers the event to each view in order and stops at the first one that reports it
        /// handled; the result says whether any did.
        /// </summary>
        private bool RaiseMouseEvents_pm(MouseEventArgs e, MouseState state_pm)
        {
            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                if (designSection_pm.RaiseMouseEvents(e, state_pm))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Over the ruler part of a view the arrow cursor returns, unless a control move or sizer
        /// drag is running.
        /// </summary>
        private void MouseMoveRuler_pm(object sender_pm, MouseEventArgs e)
        {
            if (_IsMouseDownControl_pm == false & _IsMouseDownCSizer_pm == false)
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// On a band, the handle cursor shows when the pointer is over a sizer handle of the
        /// selection, and the arrow shows otherwise; both apply only while no control is being
        /// dragged.
        /// </summary>
        private void MouseMoveBand_pm(object sender_pm, MouseEventArgs e)
        {
            if (_IsMouseDownControl_pm == false)
            {
                if (SelectionUI.SizerButtonMouseMove(sender_pm, e))
                {
                    SelectionUI.SetSizerButtonCursor();
                }
                else if (_IsMouseDownCSizer_pm == false)
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// A left click without Shift on a sizer handle starts a resize. Any other band click
        /// selects the section and assigns the section menu with Paste disabled.
        /// </summary>
        private void MouseDownBand_pm(object sender_pm, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left &&
                Control.ModifierKeys != Keys.Shift &&
                SelectionUI.SizerButtonMouseDown(sender_pm, e))
            {
                _IsMouseDownCSizer_pm = true;
            }
            else
            {
                SetDesignSection((DesignerSection)sender_pm);
            }
        }

        /// <summary>
        /// Makes the view's section the current selection and its menu the panel's context menu.
        /// IsBand is passed as true, so Paste stays disabled.
        /// </summary>
        internal void SetDesignSection(DesignerSection ds)
        {
            SelectionUI.DesignSection = ds;
            SelectionUI.UpdateSelService(new Object[] { ds.Section }, SelectionTypes.Replace);
            ValidateContextMenu_pm(ds, _sContextMenu_pm, true, true);
            this.ContextMenu = _sContextMenu_pm;
        }

        /// <summary>
        /// With a DataReports tool selected, a move only updates the rubber band while dragging.
        /// Otherwise the first matching state wins: marquee with the left button held, sizer drag,
        /// hover over a sizer handle, control drag, hover over a control (move cursor), else the
        /// arrow.
        /// </summary>
        private void MouseMoveBody_pm(object sender_pm, MouseEventArgs e)
        {
            DesignerSection designSection_pm = (DesignerSection)sender_pm;
            if (QueryToolStatus_pm())
            {
                if (AddControlUI.IsAddControl && AddControlUI.IsDragging)
                {
                    AddControlUI.Invalidate();

                    AddControlUI.EndPoint = new PointF(
                        (float)(Math.Ceiling((e.X - designSection_pm.TranslatePoint.X) / 6D) * 6),
                        (float)(Math.Ceiling((e.Y - designSection_pm.TranslatePoint.Y) / 6D) * 6));

                    AddControlUI.InvalidUpdate();
                }
            }
            else
            {
                // Point in section coordinates, for the hit test against the section's own
                // controls; cross-section controls are tested with panel coordinates.
                Point pt_pm = designSection_pm.PointToSection(e.X, e.Y);

                if (_IsSelRect_pm && e.Button == MouseButtons.Left)
                {
                    SetSelRectF_pm(this, e);
                }
                else if (_IsMouseDownCSizer_pm)
                {
                    SelectionUI.SizerButtonMouseMove(sender_pm, e);
                }
                else if (SelectionUI.SizerButtonMouseMove(sender_pm, e) && ! _IsMouseDownControl_pm)
                {
                    SelectionUI.SetSizerButtonCursor();
                }
                else if (_IsMouseDownControl_pm)
                {
                    SelectionUI.ComponentMouseMove(e);
                }
                else if (HitTest_pm(pt_pm, designSection_pm.Section.Controls) != null || HitTestCSC_pm(e.X, e.Y) != null)
                {
                    this.Cursor = Cursors.SizeAll;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Handles a press in a section body in three steps. A left press without Shift on a sizer
        /// handle starts a resize. Otherwise the view is locked and made current, and the press
        /// either begins adding a control with the selected tool or selects a control or starts a
        /// marquee. Finally the matching context menu is prepared.
        /// </summary>
        private void MouseDownBody_pm(object sender_pm, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left &&
                Control.ModifierKeys != Keys.Shift &&
                SelectionUI.SizerButtonMouseDown(sender_pm, e))
            {
                _IsMouseDownCSizer_pm = true;
            }
            else
            {
                DesignerSection designSection_pm = (DesignerSection)sender_pm;
                DesignerSection oldDesignSection_pm = SelectionUI.DesignSection;

                // Locking routes later moves to this view until mouse up, even if the pointer
                // leaves it.
                _LockedSection_pm = designSection_pm;
                SelectionUI.DesignSection = designSection_pm;

                if (e.Button == MouseButtons.Left && QueryToolStatus_pm())
                {
                    // Sets the control type from the selected toolbox item before the drag starts.
                    UpdateToolService_pm();
                    AddControlUI.IsDragging = true;
                    AddControlUI.StartSection = designSection_pm;
                    AddControlUI.StartPoint = new PointF(
                        (float)(Math.Ceiling((e.X - designSection_pm.TranslatePoint.X) / 6D) * 6),
                        (float)(Math.Ceiling((e.Y - designSection_pm.TranslatePoint.Y) / 6D) * 6));

                    SelectionUI.UpdateSelService(new Object[] { designSection_pm.Section }, SelectionTypes.Replace);
                }
                else
                {
                    Point pt_pm = designSection_pm.PointToSection(e.X, e.Y);
                    // Cross-section controls are tested first, so they win over the section's own
                    // controls under the same point.
                    obtaDexControl cscontrol = HitTestCSC_pm(e.X, e.Y);
                    if (cscontrol != null)
                        SelectionUI.ControlSelected = cscontrol;
                    else
                        SelectionUI.ControlSelected = HitTest_pm(pt_pm, designSection_pm.Section.Controls);

                    // Rounded up to multiples of 6 like the start point of a new control.
                    SelectionUI.DestPoint = new Point(
                        (int)(Math.Ceiling((e.X - designSection_pm.TranslatePoint.X) / 6D) * 6), 
                        (int)(Math.Ceiling((e.Y - designSection_pm.TranslatePoint.Y) / 6D) * 6));

                    // Left Click
                    if (e.Button == MouseButtons.Left)
                    {
                        // The handle test is repeated after ControlSelected has been set from the
                        // hit test above.
                        if (Control.ModifierKeys != Keys.Shift &&
                            SelectionUI.SizerButtonMouseDown(sender_pm, e))
                        {
                            _IsMouseDownCSizer_pm = true;
                        }
                        else if (SelectionUI.ControlSelected != null)
                        {
                            // When the hit control is in a different section from the previous
                            // one, SelectionUI updates its section first.
                            if (oldDesignSection_pm != designSection_pm)
                            {
                                SelectionUI.OnSelectSection();
                            }

                            SelectionUI.ComponentMouseDown(e);

                            _IsMouseDownControl_pm = true;
                        }
                        else
                        {
                            // A left press on empty space starts a marquee anchored at the press
                            // point, in panel coordinates.
                            _IsSelRect_pm = true;
                            _SelPoint_pm.X = e.X;
                            _SelPoint_pm.Y = e.Y;

                            SelectionUI.UpdateSelService(new Object[] { designSection_pm.Section }, SelectionTypes.Replace);
                        }
                    }
                    // Right Click
                    else
                    {
                        // A right press keeps the hit control for the control menu, or selects the
                        // section when nothing was hit.
                        if (SelectionUI.ControlSelected != null)
                        {
                            SelectionUI.ComponentMouseDown(e);
                        }
                        else
                        {
                            SelectionUI.UpdateSelService(new Object[] { designSection_pm.Section }, SelectionTypes.Replace);
                        }
                    }

                    // The control menu is used whenever the press landed on a control. Otherwise
                    // the section menu is used with IsBand false, so Paste can be enabled.
                    if (SelectionUI.ControlSelected != null)
                    {
                        ValidateContextMenu_pm(designSection_pm, _cContextMenu_pm, false, false);
                        this.ContextMenu = _cContextMenu_pm;
                    }
                    else
                    {
                        ValidateContextMenu_pm(designSection_pm, _sContextMenu_pm, true, false);
                        this.ContextMenu = _sContextMenu_pm;
                    }
                }
            }
        }

        /// <summary>
        /// Puts AddControlUI into add mode and maps the selected toolbox item's DisplayName to a
        /// control type. An unknown name still sets add mode but leaves the previous ControlType in
        /// place.
        /// </summary>
        private void UpdateToolService_pm()
        {
            if (_RD_pm.ToolService.SelectedCategory == "DataReports")
            {
                ToolboxItem ti_pm = _RD_pm.ToolService.GetSelectedToolboxItem();
                if (ti_pm != null)
                {
                    AddControlUI.IsAddControl = true;
                    if (ti_pm.DisplayName == "Label")
                    {
                        AddControlUI.ControlType = ControlType.Label;
                    }
                    else if (ti_pm.DisplayName == "TextBox")
                    {
                        AddControlUI.ControlType = ControlType.TextBox;
                    }
                    else if (ti_pm.DisplayName == "Barcode")
                    {
                        AddControlUI.ControlType = ControlType.Barcode;
                    }
                    else if (ti_pm.DisplayName == "CheckBox")
                    {
                        AddControlUI.ControlType = ControlType.CheckBox;
                    }
                    else if (ti_pm.DisplayName == "Picture")
                    {
                        AddControlUI.ControlType = ControlType.Picture;
                    }
                    else if (ti_pm.DisplayName == "Shape")
                    {
                        AddControlUI.ControlType = ControlType.Shape;
                    }
                    else if (ti_pm.DisplayName == "Line")
                    {
                        AddControlUI.ControlType = ControlType.Line;
                    }
                    else if (ti_pm.DisplayName == "RichText")
                    {
                        AddControlUI.ControlType = ControlType.RichText;
                    }
                    else if (ti_pm.DisplayName == "SubReport")
                    {
                        AddControlUI.ControlType = ControlType.SubReport;
                    }
                    else if (ti_pm.DisplayName == "Chart")
                    {
                        AddControlUI.ControlType = ControlType.Chart;
                    }
                    else if (ti_pm.DisplayName == "CrossSectionBox")
                    {
                        AddControlUI.ControlType = ControlType.CrossSectionBox;
                    }
                    else if (ti_pm.DisplayName == "CrossSectionLine")
                    {
                        AddControlUI.ControlType = ControlType.CrossSectionLine;
                    }
                    else if (ti_pm.DisplayName == "PageBreak")
                    {
                        AddControlUI.ControlType = ControlType.PageBreak;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether a DataReports toolbox item is selected. As a side effect, it sets the
        /// tool's cursor when one is.
        /// </summary>
        private bool QueryToolStatus_pm()
        {
            if (_RD_pm.ToolService != null &&
                _RD_pm.ToolService.SelectedCategory == "DataReports" &&
                _RD_pm.ToolService.GetSelectedToolboxItem() != null)
            {
                _RD_pm.ToolService.SetCursor();
                return true;
            }
            return false;
        }

        private void MouseOverHSizer_pm(object sender_pm, MouseEventArgs e)
        {
            this.Cursor = Cursors.SizeNS;
        }

        /// <summary>
        /// Starts a height drag for the view whose sizer was pressed. It remembers the press Y,
        /// places the sizer bar at the view's HSizerTop, and selects the section if it is not
        /// already current.
        /// </summary>
        private void MouseDownHSizer_pm(object sender_pm, MouseEventArgs e)
        {
            DesignerSection controlSection_pm = (DesignerSection)sender_pm;

            _eY_pm = e.Y;
            _IsMouseDownHSizer_pm = true;
            _VHSizerSection_pm = controlSection_pm;

            _HsizerRect_pm.Y = _VHSizerSection_pm.HSizerTop;

            this.Cursor = Cursors.HSplit;

            if (SelectionUI.DesignSection != controlSection_pm)
            {
                SelectionUI.DesignSection = controlSection_pm;
                SelectionUI.UpdateSelService(new Object[] { controlSection_pm.Section }, SelectionTypes.Replace);
            }
        }

        /// <summary>
        /// A slider belongs to the top of a view, so the drag resizes the view above it (Index - 1)
        /// while the pressed view becomes the selected one.
        /// </summary>
        private void MouseDownSlider_pm(object sender_pm, MouseEventArgs e)
        {
            DesignerSection topSection_pm = (DesignerSection)sender_pm;

            _eY_pm = e.Y;
            _IsMouseDownHSizer_pm = true;
            _VHSizerSection_pm = _DesignSections_pm[topSection_pm.Index-1];

            _HsizerRect_pm.Y = _VHSizerSection_pm.HSizerTop;

            if (SelectionUI.DesignSection != topSection_pm)
            {
                SelectionUI.DesignSection = topSection_pm;
                SelectionUI.UpdateSelService(new Object[] { topSection_pm.Section }, SelectionTypes.Replace);
            }
        }

        /// <summary>
        /// Returns the control under pt_pm, searching from the end of the collection so later
        /// controls take precedence over earlier ones they overlap. Returns null when no shape
        /// contains the point.
        /// </summary>
        private obtaDexControl HitTest_pm(Point pt_pm, obtaDexControlCollection cColl_pm)
        {
            for (int i_pm = (cColl_pm.Count - 1); i_pm >= 0; i_pm--)
            {
                using (GraphicsPath gp_pm = new GraphicsPath())
                {
                    obtaDexControl item = cColl_pm[i_pm];
                    // A line has no area, so its hit shape is a thin band built from the endpoints
                    // offset by one pixel each way.
                    if (item.Type == ControlType.Line)
                    {
                        obtaDexLine line = (obtaDexLine)cColl_pm[i_pm];
                        gp_pm.StartFigure();
                        gp_pm.AddLine(line.X1 + 1, line.Y1 - 1, line.X2 + 1, line.Y2 - 1);
                        gp_pm.AddLine(line.X2 + 1, line.Y2 - 1, line.X2 - 1, line.Y2 + 1);
                        gp_pm.AddLine(line.X2 - 1, line.Y2 + 1, line.X1 - 1, line.Y1 + 1);
                        gp_pm.AddLine(line.X1 - 1, line.Y1 + 1, line.X1 + 1, line.Y1 + 1);
                        gp_pm.CloseFigure();
                    }
                    else
                    {
                        gp_pm.AddRectangle(item.Bounds);
                    }

                    // With margins shown, each shape is shifted right by the left margin times 96
                    // to match the drawn position. Example: a left margin of 0.5 shifts it by 48
                    // pixels.
                    if (Report.ShowMargin)
                    {
                        Matrix mx = new Matrix();
                        mx.Translate(Report.Margins.Left * 96, 0f);
                        gp_pm.Transform(mx);
                        mx.Dispose();
                    }

                    if (gp_pm.IsVisible(pt_pm))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the marquee from the anchor and the current point, so its width and height are
        /// never negative. Example: anchor (100, 80) and mouse (60, 120) give X 60, width 40, Y 80,
        /// height 40.
        /// </summary>
        private void SetSelRectF_pm(object sender_pm, MouseEventArgs e)
        {
            Rectangle oldRect_pm = _SelRect_pm;

            if (_SelPoint_pm.X > e.X)
            {
                _SelRect_pm.X = e.X;
                _SelRect_pm.Width = _SelPoint_pm.X - e.X;
            }
            else
            {
                _SelRect_pm.X = _SelPoint_pm.X;
                _SelRect_pm.Width = e.X - _SelPoint_pm.X;
            }

            if (_SelPoint_pm.Y > e.Y)
            {
                _SelRect_pm.Y = e.Y;
                _SelRect_pm.Height = _SelPoint_pm.Y - e.Y;
            }
            else
            {
                _SelRect_pm.Y = _SelPoint_pm.Y;
                _SelRect_pm.Height = e.Y - _SelPoint_pm.Y;
            }

            oldRect_pm = Rectangle.Union(oldRect_pm, _SelRect_pm);
            oldRect_pm.Inflate(12, 12);

            SelectionUI.Invalidate(false);
        }

        /// <summary>
        /// The flag is cleared before selecting so the next mouse-up does not run this again, and
        /// the rectangle is emptied so no marquee is painted afterwards.
        /// </summary>
        private void DoSelectBySelRect_pm()
        {
            _IsSelRect_pm = false;

            SelectionUI.DoSelectBySelRect(_SelRect_pm);

            _SelRect_pm = Rectangle.Empty;

            InvalidateDesigner(Rectangle.Empty);
        }

        private void DesignerPanelVScrolled_pm(object sender_pm, System.Windows.Forms.ScrollEventArgs e)
        {
            DoVScroll_pm();
        }

        /// <summary>
        /// Restacks every view from the vertical scroll position, each starting at the previous
        /// one's new bottom.
        /// </summary>
        private void DoVScroll_pm()
        {
            int Top_pm = ScrollPosition.Y;
            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                Top_pm = designSection_pm.OnChangedTop(Top_pm);
            }

            this.Invalidate();
        }

        private void DesignerPanelHScrolled_pm(object sender_pm, System.Windows.Forms.ScrollEventArgs e)
        {
            DoHScroll_pm();
        }

        /// <summary>
        /// A horizontal scroll only shifts each view sideways; no restacking is needed.
        /// </summary>
        private void DoHScroll_pm()
        {
            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                designSection_pm.OnHScroll(ScrollPosition.X);
            }

            this.Invalidate();
        }

        /// <summary>
        /// Content height for the scroll extent: each section adds its height plus 20. Example:
        /// heights 36, 192 and 36 give 264 + 60 = 324.
        /// </summary>
        private int GetHeightSections_pm()
        {
            int Height_pm = 0;
            foreach (Section s in _Sections_pm)
            {
                Height_pm += 20 + (int)s.Height;
            }

            return Height_pm;
        }

        /// <summary>
        /// Moves the sizer bar by the mouse delta, but never above the body top of the section
        /// being resized, which keeps the height at zero or more. Example: with BodyTop 100 and the
        /// bar at 150, a move to 140 puts the bar at 140, and a move to 90 clamps it at 100.
        /// </summary>
        private void OnHsizeMouseMove_pm(int x_pm, int y_pm)
        {
            int Min_pm = _VHSizerSection_pm.BodyTop;

            if (_HsizerRect_pm.Y + (y_pm - _eY_pm) >= Min_pm)
            {
                _HsizerRect_pm.Y += (y_pm - _eY_pm);
                _eY_pm = y_pm;
            }
            else
            {
                _HsizerRect_pm.Y = Min_pm;
                _eY_pm = Min_pm;
            }

            DoHsizeMouseMove_pm();

            this.Invalidate();
        }

        /// <summary>
        /// Live preview while dragging. The resized view takes the new ruler height and each view
        /// below is shifted to start where the previous one ends; nothing is written to the Section
        /// until mouse up.
        /// </summary>
        private void DoHsizeMouseMove_pm()
        {
            int index_pm = _VHSizerSection_pm.Index;
            int top_pm = _HsizerRect_pm.Top;

            _VHSizerSection_pm.OnDragHsizerRulerHeight(_HsizerRect_pm.Top);

            index_pm++;
            for (int i = index_pm; i < _DesignSections_pm.Count; i++)
            {
                top_pm = _DesignSections_pm[i].OnDragHSizerSliderTop(top_pm);
            }
        }

        /// <summary>
        /// Commits the dragged height, bar top minus body top, through the Height property
        /// descriptor inside a named transaction. Example: a bar at 180 over a body starting at 100
        /// stores 80. The layout is not updated here; OnComponentChanged answers a Height change by
        /// calling OnChangedSectionHeight_pm.
        /// </summary>
        private void OnHsizeMouseUp_pm()
        {
            Section section_pm = _VHSizerSection_pm.Section;

            using (DesignerTransaction transaction_pm = _RD_pm.Host.CreateTransaction("Change-SectionHeight-" + _VHSizerSection_pm.Name))
            {
                PropertyDescriptorCollection descriptorCol_pm = TypeDescriptor.GetProperties(section_pm);
                descriptorCol_pm["Height"].SetValue(section_pm, (float)(_HsizerRect_pm.Top - _VHSizerSection_pm.BodyTop));
                transaction_pm.Commit();
            }
        }

        /// <summary>
        /// Does nothing when the section has no view in this panel. Otherwise the view redraws for
        /// its new height, and the scroll extent and the positions of all views are recomputed.
        /// </summary>
        private void OnChangedSectionHeight_pm(Section s_pm)
        {
            DesignerSection d = _DesignSections_pm[s_pm];
            if (d != null)
            {
                _DesignSections_pm[d.Index].OnChangedSectionHeight(this.IsShowGrid);

                SetScrollMinHeight_pm();
                SetScrollY();

                DoVScroll_pm();
            }
        }

        /// <summary>
        /// Applies the report width to the scroll extent and to every view, then repaints at once.
        /// </summary>
        private void OnChangedReportWidth_pm()
        {
            int width_pm = Convert.ToInt32(Report.ReportWidth);
            SetScrollMinWidth_pm();
            SetScrollX();

            foreach (DesignerSection d_pm in _DesignSections_pm)
            {
                d_pm.OnChangedSectionWidth(width_pm, this.IsShowGrid);
                d_pm.OnHScroll(ScrollPosition.X);
            }

            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Collects the group headers among indices 0 to (Count-1)/2, the half that ends at Detail,
        /// in order from outermost to innermost. Example: RH,PH,GH0,GH1,D,GF1,GF0,RF,PF gives [GH0,
        /// GH1].
        /// </summary>
        private void setGroupList_pm()
        {
            Section s_pm;

            int GFindex_pm = ((_Sections_pm.Count - 1) / 2);

            ArrayList newG = new ArrayList();

            for (int i = 0; i <= GFindex_pm; i++)
            {
                s_pm = _Sections_pm[i];
                if (s_pm.Type == SectionType.GroupHeader)
                {
                    newG.Add(s_pm);
                }
            }

            if (newG.Count > 0)
            {
                _GroupList_pm = new Section[newG.Count];
                newG.CopyTo(0, _GroupList_pm, 0, newG.Count);
            }
            else
            {
                _GroupList_pm = new Section[0];
            }

            _IsResetGroupList_pm = false;
        }

        /// <summary>
        /// Shows the group order dialog only when at least two groups exist, and applies the order
        /// it returns after OK.
        /// </summary>
        internal void ReOrderGroup()
        {
            if (_IsResetGroupList_pm)
            {
                setGroupList_pm();
            }

            // ReOrder Group if exist
            if (_GroupList_pm.Length > 1)
            {
                IGroupOrderDialog providerForm_pm = GroupOrderForm;
                providerForm_pm.GroupList = _GroupList_pm;

                if (providerForm_pm.ShowDialogEx() == DialogResult.OK)
                {
                    DoReOrderGroup_pm(_GroupList_pm, providerForm_pm.GroupList);
                }
            }
        }

        /// <summary>
        /// Applies an order supplied by the caller. Unlike the parameterless overload, it does not
        /// rebuild _GroupList_pm, so it relies on the cached list being current.
        /// </summary>
        internal void ReOrderGroup(Section[] curGroupList_pm)
        {
            DoReOrderGroup_pm(_GroupList_pm, curGroupList_pm);
        }

        /// <summary>
        /// Moves each group header, in the new order, into consecutive slots starting at the
        /// outermost header's index, and moves its footer into the mirrored slot counted back from
        /// the outermost footer. It then writes the new header Index values in one transaction and
        /// restacks the views that moved.
        /// </summary>
        private void DoReOrderGroup_pm(Section[] prevGroupList_pm, Section[] curGroupList_pm)
        {
            int GFindex_pm = ((_Sections_pm.Count - 1) / 2);
            int secIndex1_pm = _Sections_pm.IndexOf(prevGroupList_pm[0]);
            // Index of the outermost footer. Example: with the outermost header at 2 and two
            // groups, 2 + 4 = 6.
            int secIndex2_pm = secIndex1_pm + (2 * prevGroupList_pm.Length);

            int Top_pm, secIndex_pm, desIndex_pm, srcIndex_pm;
            Section s_pm;
            ArrayList newHLIndex_pm = new ArrayList();

            this.SuspendLayout();

            Top_pm = _DesignSections_pm[secIndex1_pm].Top;

            for (int i = 0; i < curGroupList_pm.Length; i++)
            {
                secIndex_pm = secIndex1_pm + i;
                desIndex_pm = secIndex2_pm - i;

                // Get the index of curGroupList in Report.Sections
                srcIndex_pm = _Sections_pm.IndexOf(curGroupList_pm[i]);

                s_pm = _Sections_pm[srcIndex_pm];
                newHLIndex_pm.Add(new vsGroupIndex(secIndex_pm, (GroupHeader)s_pm));

                ReOrderList_pm(s_pm, srcIndex_pm, secIndex_pm);

                // The footer is found at the mirror of the header's position before the move,
                // reflected around Detail at GFindex. Example: RH,PH,GH0,GH1,D,GF1,GF0,RF,PF with
                // the new order [GH1, GH0]: GH1 moves from 3 to 2 and its footer at 4 + (4 - 3) =
                // 5 moves to 6; GH0 then stays at 3 and its footer stays at 5, leaving
                // GH1,GH0,D,GF0,GF1.
                srcIndex_pm = GFindex_pm + (GFindex_pm - srcIndex_pm);

                s_pm = _Sections_pm[srcIndex_pm];
                ReOrderList_pm(s_pm, srcIndex_pm, desIndex_pm);
            }
            using (DesignerTransaction transaction_pm = _RD_pm.Host.CreateTransaction("ReOrder-Group"))
            {
                // Cleared while the Index values are written, so OnComponentChanged does not queue
                // the pairs for vsReOrderGroup_pm; the lists are already in their new order.
                _IsVsInternal_pm = false;
                foreach (Object ob_pm in newHLIndex_pm)
                {
                    vsGroupIndex vsGHL_pm = (vsGroupIndex)ob_pm;
                    PropertyDescriptorCollection descriptorCol_pm = TypeDescriptor.GetProperties(vsGHL_pm.GH);
                    descriptorCol_pm["Index"].SetValue(vsGHL_pm.GH, (int)vsGHL_pm.GHIndex);
                }

                ForceReportUpdate();

                _IsVsInternal_pm = true;

                // Commit designer changes
                transaction_pm.Commit();
            }

            // Renumbers and restacks only the block from the outermost header to the outermost
            // footer, the views that could have moved.
            for (int i = secIndex1_pm; i <= secIndex2_pm; i++)
            {
                DesignerSection d = _DesignSections_pm[i];
                
                d.Index = i;
                Top_pm = d.OnChangedTop(Top_pm);
            }
            // Marks the cached list stale instead of rebuilding it; the next reader rebuilds it.
            _IsResetGroupList_pm = true;

            this.Invalidate();
            this.ResumeLayout(true);

            OnLayoutChanged(LayoutChangedType.GroupReOrder);
        }

        /// <summary>
        /// Moves one entry from targIndex_pm to destIndex_pm in both lists, keeping views and
        /// sections parallel.
        /// </summary>
        private void ReOrderList_pm(Section s, int targIndex_pm, int destIndex_pm)
        {
            DesignerSection ds_pm = _DesignSections_pm[targIndex_pm];

            _DesignSections_pm.RemoveAt(targIndex_pm);
            _DesignSections_pm.Insert(destIndex_pm, ds_pm);

            _Sections_pm.RemoveAt(targIndex_pm);
            _Sections_pm.Insert(destIndex_pm, s);
        }

        /// <summary>
        /// Accepts two kinds of drag: a toolbox item whose type name starts with DataReports, or,
        /// in the end-user designer, a string DataField.&lt;name&gt; with exactly one dot. The
        /// match is cached for SectionDragDrop_pm. Anything else is refused, including data that
        /// throws while it is read.
        /// </summary>
        private void SectionDragOver_pm(object sender_pm, DragEventArgs e)
        {
            IToolboxService its_pm = _RD_pm.ToolService;
            IDesignerHost ih_pm = _RD_pm.Host;

            dragToolItem_pm = null;
            dragDataField_pm = null;

            // toolbox item
            if (its_pm != null && ih_pm != null)
            {
                try
                {
                    dragToolItem_pm = its_pm.DeserializeToolboxItem(e.Data, _RD_pm.Host);
                    if (dragToolItem_pm != null && dragToolItem_pm.TypeName != null && dragToolItem_pm.TypeName.StartsWith("DataReports"))
                    {
                        e.Effect = DragDropEffects.All;
                        return;
                    }
                }
                catch
                {
                }
            }

            // data field
            if (_RD_pm.IsEndUserDesigner && e.Data != null)
            {
                try
                {
                    string str = (string)e.Data.GetData(System.Type.GetType("System.String"));
                    if (! Helper.IsNullString(str) && str.StartsWith("DataField."))
                    {
                        string[] tmp = str.Split('.');
                        // Example: DataField.Amount splits into two parts and caches Amount;
                        // DataField.a.b splits into three and is refused.
                        if (tmp.Length == 2)
                        {
                            dragDataField_pm = tmp[1];
                            e.Effect = DragDropEffects.All;
                            return;
                        }
                    }
                }
                catch
                {
                }
            }

            dragToolItem_pm = null;
            dragDataField_pm = null;
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// A drop creates a control in the section under the pointer, sized 72 by 24 from the
        /// snapped drop point. A toolbox drop takes its type from the toolbox's selected item
        /// through UpdateToolService_pm; a data-field drop creates a TextBox bound to the field.
        /// </summary>
        private void SectionDragDrop_pm(object sender_pm, DragEventArgs e)
        {
            Panel dgPanel_pm = (Panel)sender_pm;
            // Drag events carry screen coordinates, so they are converted to the panel's client
            // coordinates first.
            Point pt = dgPanel_pm.PointToClient(new Point(e.X, e.Y));

            DesignerSection designSection_pm = this.IsMouseOnsection_pm(pt);

            if (designSection_pm != null && (dragToolItem_pm != null || dragDataField_pm != null))
            {
                if (dragToolItem_pm != null)
                {
                    UpdateToolService_pm();
                    AddControlUI.DataField = string.Empty;
                }
                else
                {
                    AddControlUI.ControlType = ControlType.TextBox;
                    AddControlUI.DataField = dragDataField_pm;
                }

                // Example: a drop at (40, 50) over a view translated by (22, 30) gives start (18,
                // 24) and end (90, 48).
                AddControlUI.StartPoint = new PointF(
                    (float)(Math.Ceiling((pt.X - designSection_pm.TranslatePoint.X) / 6D) * 6),
                    (float)(Math.Ceiling((pt.Y - designSection_pm.TranslatePoint.Y) / 6D) * 6));

                AddControlUI.EndPoint = new PointF(
                    AddControlUI.StartPoint.X + 72f,
                    AddControlUI.StartPoint.Y + 24f);
                // Start and end are the same view, so the new control begins and ends in the drop
                // section.
                AddControlUI.StartSection = designSection_pm;
                AddControlUI.EndSection = designSection_pm;

                DoAddControl_pm();
            }

            dragToolItem_pm = null;
            dragDataField_pm = null;
        }

        /// <summary>
        /// Returns the first view that reports the point as on it, or null, in which case the drop
        /// is ignored.
        /// </summary>
        private DesignerSection IsMouseOnsection_pm(Point pt_pm)
        {
            foreach (DesignerSection designSection_pm in _DesignSections_pm)
            {
                if (designSection_pm.IsMouseOnSection(pt_pm))
                {
                    return designSection_pm;
                }
            }
            return null;
        }

        private void DesignerResize_pm(object sender_pm, EventArgs e)
        {
            AfterResize();
        }

        /// <summary>
        /// Runs only after a layout is loaded. It widens the sizer bar and every view's band to the
        /// new panel width and re-applies both scroll positions.
        /// </summary>
        internal void AfterResize()
        {
            if (_IsInitialize_pm)
            {
                this.SuspendLayout();
                _HsizerRect_pm.Width = this.Width - 22;
                _VisibleWidth_pm = this.Width;

                DoVScroll_pm();
                DoHScroll_pm();
    
                foreach (DesignerSection d in _DesignSections_pm)
                {
                    d.BandWidth = this.Width;
                }
                this.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Edits the report's page settings in the page setup dialog. After OK, it writes them
        /// through the property descriptor and then applies the resulting report width to the views
        /// directly.
        /// </summary>
        internal void PageSetup(object sender_pm, EventArgs e)
        {
            IPageSetupDialog providerForm_pm = PageSetupForm;
            providerForm_pm.PageSetting = Report.PageSetting;

            if (providerForm_pm.ShowDialogEx() == DialogResult.OK)
            {
                TypeDescriptor.GetProperties(Report)["PageSetting"].SetValue(Report, providerForm_pm.PageSetting);

                OnChangedReportWidth_pm();
            }
        }

        /// <summary>
        /// Raised with the Report as sender after section, group and control edits made in this
        /// panel.
        /// </summary>
        internal void OnLayoutChanged(LayoutChangedType e)
        {
            if (LayoutChanged != null)
            {
                LayoutChanged(Report, new LayoutChangedArgs(e));
            }
        }
        #endregion

        #region RTF
        private void SetRTF_pm(Section s_pm)
        {
            foreach (obtaDexControl control in s_pm.Controls)
            {
                if (control.Type == ControlType.RichText)
                {
                    InitializeRTF_pm((obtaDexRichText)control, false);
                }
            }
        }

        /// <summary>
        /// With flag_pm true, opens the RTF editor on the control's text and writes the result back
        /// through the RTF property descriptor after OK. Whether or not OK was pressed, it then
        /// redraws the current section's body and the selection.
        /// </summary>
        private void InitializeRTF_pm(obtaDexRichText Rtf_pm, bool flag_pm)
        {
            if (flag_pm)
            {
                IRTFEditorDialog rtfFrm_pm = RTFEditorForm;
                rtfFrm_pm.RtfText = Rtf_pm.RTF;
                if (rtfFrm_pm.ShowDialogEx() == DialogResult.OK)
                {
                    TypeDescriptor.GetProperties(Rtf_pm)["RTF"].SetValue(Rtf_pm, rtfFrm_pm.RtfText);
                }
            }

            if (flag_pm && SelectionUI.DesignSection != null)
            {
                SelectionUI.DesignSection.DoBody();

                SelectionUI.Invalidate(false);
            }
        }
        #endregion
        
        #region Visual Studio Events

        /// <summary>
        /// Replays a header/footer pair added by the host while _IsVsInternal_pm was set. The first
        /// two queued sections are ordered header first, placed with the same index rules as
        /// AddSection and given views; then the views from the header down are renumbered and
        /// restacked.
        /// </summary>
        private void vsAddDesignerSection_pm()
        {
            int Top_pm = 0, Index1_pm = 0, Index2_pm = 0;
            int coll_Count = _Sections_pm.Count;

            Section firstSection = _SectionsAdded_pm[0];
            Section secondSection = _SectionsAdded_pm[1];
            if (firstSection != null && secondSection != null)
            {
                // The host may report the footer first, so the pair is swapped to put the header
                // in firstSection.
                if (firstSection.Type == SectionType.ReportFooter |
                    firstSection.Type == SectionType.PageFooter |
                    firstSection.Type == SectionType.GroupFooter)
                {
                    firstSection = secondSection;
                    secondSection = _SectionsAdded_pm[0];
                }

                if (firstSection.Type == SectionType.PageHeader)
                {
                    if (_Sections_pm.GetItem(SectionType.PageHeader) == null)
                    {
                        if (_Sections_pm.GetItem(SectionType.ReportHeader) != null)
                        {
                            Index1_pm = 1;
                        }
                        else
                        {
                            Index1_pm = 0;
                        }
                        // The page footer goes last, as AddSection puts it.
                        Index2_pm = coll_Count + 1;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (firstSection.Type == SectionType.ReportHeader)
                {
                    if (_Sections_pm.GetItem(SectionType.ReportHeader) == null)
                    {
                        Index1_pm = 0;
                        // Same placement as AddSection: the report footer lands inside the page
                        // footer when a page pair exists, and at the end otherwise.
                        Index2_pm = _Sections_pm.GetItem(SectionType.PageHeader) != null ? coll_Count : coll_Count + 1;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (firstSection.Type == SectionType.GroupHeader)
                {
                    // Search Empty-Space
                    GroupHeader gh = (GroupHeader)firstSection;
                    // A header whose stored Index points at an existing group header goes back to
                    // that position, with its footer at the mirrored slot; the formula counts both
                    // inserts. Example: RH,PH,GH1,D,GF1,RF,PF (7) and a header with Index 2 give
                    // Index1 2 and Index2 = (3 - 2 + 1) * 2 + 2 = 6, leaving GH,GH1,D,GF1,GF in
                    // the middle.
                    if (gh.Index < _Sections_pm.Count && _Sections_pm[gh.Index].Type == SectionType.GroupHeader)
                    {
                        Index1_pm = gh.Index;
                        Index2_pm = ((coll_Count - 1) / 2 - Index1_pm + 1) * 2 + Index1_pm;
                    }
                    else // find empty space fail
                    {
                        // Otherwise the pair becomes the innermost group just around Detail, as in
                        // AddSection, and the header's Index is updated to match.
                        Index1_pm = ((coll_Count - 1) / 2);
                        gh.Index = Index1_pm;
                        Index2_pm = Index1_pm + 2;
                    }
                }

                this.SuspendLayout();

                // Insert section in right position
                _Sections_pm.Insert(Index1_pm, firstSection);
                _Sections_pm.Insert(Index2_pm, secondSection);

                // Read after the section inserts but before the view inserts, so it is still the
                // top of the view the new header displaces.
                Top_pm = _DesignSections_pm[Index1_pm].Top;
                coll_Count = _Sections_pm.Count;

                this.AddDesignerSection_pm(firstSection, 0, ScrollPosition.X, Index1_pm);
                this.AddDesignerSection_pm(secondSection, 0, ScrollPosition.X, Index2_pm);

                // coll_Count was refreshed after both inserts, so this exclusive bound reaches the
                // last view.
                for (int i_pm = Index1_pm; i_pm < coll_Count; i_pm++)
                {
                    DesignerSection d = _DesignSections_pm[i_pm];
                    d.Index = i_pm;
                    Top_pm = d.OnChangedTop(Top_pm);
                }

                if (firstSection.Type == SectionType.GroupHeader)
                {
                    setGroupList_pm();
                }
                // Reset ScrollableControl ScrollableSize
                this.SetScrollMinHeight_pm();

                this.Invalidate();
                this.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Replays a removal reported by the host. It takes the two queued sections, header first,
        /// removes them and their views with the same index rules as RemoveSection, and restacks
        /// all views. Only group, report and page headers are handled; any other first section
        /// returns.
        /// </summary>
        private void vsRemoveDesignerSection_pm()
        {
            int Index1_pm = 0, Index2_pm = 0, Top_pm, coll_Height;
            int coll_Count = _Sections_pm.Count;

            Section firstSection = _SectionsRemoved_pm[0];
            Section secondSection = _SectionsRemoved_pm[1];
            if (firstSection != null && secondSection != null)
            {
                if (firstSection.Type == SectionType.ReportFooter |
                    firstSection.Type == SectionType.PageFooter |
                    firstSection.Type == SectionType.GroupFooter)
                {
                    firstSection = secondSection;
                    secondSection = _SectionsRemoved_pm[0];
                }

                if (firstSection.Type == SectionType.GroupHeader)
                {
                    Index1_pm = _Sections_pm.IndexOf(firstSection);
                    // Same rule as RemoveSection: the mirrored footer index minus one, for the
                    // header removed first.
                    Index2_pm = coll_Count - Index1_pm - 2;
                    _IsResetGroupList_pm = true;
                }
                else if (firstSection.Type == SectionType.ReportHeader)
                {
                    Index1_pm = 0;
                    Index2_pm = _Sections_pm.IndexOf(SectionType.ReportFooter) - 1;
                }
                else if (firstSection.Type == SectionType.PageHeader)
                {
                    // The page footer is last, so after the header is removed it sits at Count -
                    // 2, whether or not a report header comes before the page header.
                    if (_Sections_pm.GetItem(SectionType.ReportHeader) != null)
                    {
                        Index1_pm = 1;
                        Index2_pm = coll_Count - 2;
                    }
                    else
                    {
                        Index1_pm = 0;
                        Index2_pm = coll_Count - 2;
                    }
                }
                else
                {
                    return;
                }

                this.SuspendLayout();

                Top_pm = _DesignSections_pm[Index1_pm].Top;
                coll_Count -= 3;
                coll_Height = _DesignSections_pm[Index1_pm].Bound.Height;

                _DesignSections_pm.RemoveAt(Index1_pm);
                _Sections_pm.RemoveAt(Index1_pm);

                coll_Height += _DesignSections_pm[Index2_pm].Bound.Height;
                _DesignSections_pm.RemoveAt(Index2_pm);
                _Sections_pm.RemoveAt(Index2_pm);

                this.SetScrollMinHeight_pm();
                this.SetScrollY();

                int i_pm = 0;
                Top_pm = ScrollPosition.Y;
                foreach (DesignerSection designSection_pm in _DesignSections_pm)
                {
                    designSection_pm.Index = i_pm;
                    Top_pm = designSection_pm.OnChangedTop(Top_pm);
                    i_pm++;
                }

                this.Invalidate();
                this.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Puts host-added controls back into their parent sections at their stored Index, or at
        /// the end when that Index is past the current count; controls already present are skipped.
        /// Only the section of the last control processed is redrawn.
        /// </summary>
        private void vsAddControl_pm()
        {
            Section controlSection = null;
            foreach (obtaDexControl control_pm in _ControlsAdded_pm)
            {
                if (control_pm != null)
                {
                    controlSection = (Section)control_pm.Parent;
                    if (controlSection.Controls.IndexOf(control_pm) == -1)
                    {
                        if (control_pm.Index < controlSection.Controls.Count)
                        {
                            controlSection.Controls.Insert(control_pm.Index, control_pm);
                        }
                        else
                        {
                            controlSection.Controls.Add(control_pm);
                        }
                    }
                }
            }

            if (controlSection != null)
            {
                DesignerSection d_pm = _DesignSections_pm[_Sections_pm.IndexOf(controlSection)];
                d_pm.DoBody();
                this.Invalidate(d_pm.BoundSection);
                this.Update();
            }
        }

        /// <summary>
        /// Replays group reorders recorded by OnComponentChanged. Each queued header moves to its
        /// new Index and its footer to the mirrored slot around Detail; then the block from the
        /// outermost header to the outermost footer is renumbered and restacked.
        /// </summary>
        private void vsReOrderGroup_pm()
        {
            if (_IsResetGroupList_pm)
            {
                setGroupList_pm();
            }

            int GFindex_pm = ((_Sections_pm.Count - 1) / 2);
            int secIndex1_pm = _Sections_pm.IndexOf(_GroupList_pm[0]);
            int secIndex2_pm = secIndex1_pm + (2 * _GroupList_pm.Length);
            this.SuspendLayout();

            int Top = _DesignSections_pm[secIndex1_pm].Top, desIndex_pm;
            int secIndex_pm;
            Section s_pm;
            vsGroupIndex vsGHL_pm;
            for (int i = 0; i < _vsGroupList_pm.Count; i++)
            {
                vsGHL_pm = (vsGroupIndex)_vsGroupList_pm[i];

                // Get the index of curGroupList in Report.Sections
                secIndex_pm = _Sections_pm.IndexOf(vsGHL_pm.GH);
                ReOrderList_pm(vsGHL_pm.GH, secIndex_pm, vsGHL_pm.GH.Index);

                secIndex_pm = _Sections_pm.IndexOf(vsGHL_pm.GF);
                // Example: with Detail at GFindex 4, a header moved to Index 2 sends its footer to
                // 4 + (4 - 2) = 6.
                desIndex_pm = GFindex_pm + (GFindex_pm - vsGHL_pm.GH.Index);
                ReOrderList_pm(vsGHL_pm.GF, secIndex_pm, desIndex_pm);
            }

            for (int i = secIndex1_pm; i <= secIndex2_pm; i++)
            {
                DesignerSection d = _DesignSections_pm[i];

                d.Index = i;
                Top = d.OnChangedTop(Top);
            }

            _IsResetGroupList_pm = true;

            this.Invalidate();
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Starts a fresh batch. Every queue and the pending view are cleared, so only changes
        /// inside this transaction are replayed when it closes.
        /// </summary>
        internal void OnDesignerTransactionOpened(object sender_pm, EventArgs e)
        {
            _isDesignerTransactionOpened_pm = true;

            _SectionsAdded_pm.Clear();
            _SectionsRemoved_pm.Clear();
            _ControlsAdded_pm.Clear();
            _vsGroupList_pm.Clear();

            _vsDesignerSection_pm = null;

            _IsControlReIndexed_pm = false;
        }

        /// <summary>
        /// Replays the batch only when it was committed while _IsVsInternal_pm is set, a flag the
        /// panel's add and remove operations clear during their own transactions. Exactly one kind
        /// is replayed, in this priority: added sections, removed sections, added controls, group
        /// reorders, and otherwise a redraw of the one pending view.
        /// </summary>
        internal void OnDesignerTransactionClosed(object sender_pm, DesignerTransactionCloseEventArgs e)
        {
            _isDesignerTransactionOpened_pm = false;

            if (_IsVsInternal_pm == true && e.TransactionCommitted == true)
            {
                if (_SectionsAdded_pm.Count > 0)
                {
                    this.vsAddDesignerSection_pm();
                }
                else if (_SectionsRemoved_pm.Count > 0)
                {
                    this.vsRemoveDesignerSection_pm();
                }
                else if (_ControlsAdded_pm.Count > 0)
                {
                    this.vsAddControl_pm();
                }
                else if (_vsGroupList_pm.Count > 0)
                {
                    this.vsReOrderGroup_pm();
                }
                else
                {
                    UpdateDesignerSection_pm();
                }
            }
        }

        /// <summary>
        /// Redraws the view recorded for the batch. It re-sorts the controls by Index when one was
        /// re-indexed, re-renders the body, resets the selection if this is the selected section,
        /// and repaints the view's bounds at once.
        /// </summary>
        private void UpdateDesignerSection_pm()
        {
            if (_vsDesignerSection_pm != null)
            {
                if (_IsControlReIndexed_pm)
                {
                    _vsDesignerSection_pm.Section.Controls.SortByIndex();
                }
                _vsDesignerSection_pm.DoBody();

                if (_vsDesignerSection_pm == SelectionUI.DesignSection)
                {
                    SelectionUI.ResetAll();
                }

                this.Invalidate(_vsDesignerSection_pm.Bound);
                this.Update();
            }
        }

        /// <summary>
        /// Queues sections and controls the host adds while this panel is active and not making its
        /// own changes; they are applied when the transaction closes.
        /// </summary>
        internal void OnComponentAdded(object source_pm, ComponentEventArgs e)
        {
            if (IsActive && _IsVsInternal_pm)
            {
                if (e.Component is Section)
                {
                    _SectionsAdded_pm.Add((Section)e.Component);
                }
                else if (e.Component is obtaDexControl)
                {
                    _ControlsAdded_pm.Add((obtaDexControl)e.Component);
                }
            }
        }

        /// <summary>
        /// Under the same conditions, sections are queued for the transaction close, but controls
        /// are taken out at once. Cross-section controls leave the report's cross-section list and
        /// the hit-shape table; other controls leave their parent section, whose view is remembered
        /// for the redraw.
        /// </summary>
        internal void OnComponentRemoved(object source_pm, ComponentEventArgs e)
        {
            if (IsActive && _IsVsInternal_pm && e.Component != null)
            {
                if (e.Component is Section)
                {
                    _SectionsRemoved_pm.Add((Section)e.Component);
                }
                else if (e.Component is CrossSectionControl)
                {
                    obtaDexControl csControl = (obtaDexControl)e.Component;
                    if (_hitTestPaths_pm.ContainsKey(csControl))
                        _hitTestPaths_pm.Remove(csControl);
                    Report.CrossSectionControls.Remove(csControl);
                    this.Invalidate();
                }
                else if (e.Component is obtaDexControl)
                {
                    obtaDexControl ds_pm = (obtaDexControl)e.Component;
                    if (ds_pm.Parent != null)
                    {
                        Section sec_pm = (Section)ds_pm.Parent;
                        sec_pm.Controls.Remove(ds_pm);
                        if (_vsDesignerSection_pm == null)
                        {
                            _vsDesignerSection_pm = _DesignSections_pm[sec_pm];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a single property change by member name: section Index, Height, Name and
        /// BackColor; any control or chart property; page setup members; and display options.
        /// Changes that name no member are ignored.
        /// </summary>
        internal void OnComponentChanged(object sender_pm, ComponentChangedEventArgs e)
        {
            if (e.Member != null)
            {
                string sName_pm = e.Member.Name;

                // Section
                if (e.Component is Section)
                {
                    if (sName_pm == "Index")
                    {
                        if (_IsVsInternal_pm)
                        {
                            if (e.Component is Section)
                            {
                                // A header's Index change is paired with the footer mirrored
                                // around Detail from its old index, and the pair is queued for
                                // vsReOrderGroup_pm. Example: nine sections put Detail at 4, so an
                                // old Index of 3 names the footer at 5.
                                int GFindex_pm = ((_Sections_pm.Count - 1) / 2);
                                int desIndex_pm = GFindex_pm + (GFindex_pm - (int)e.OldValue);

                                GroupFooter gf_pm = (GroupFooter)_Sections_pm[desIndex_pm];
                                _vsGroupList_pm.Add(new vsGroupIndex((GroupHeader)e.Component, gf_pm));
                            }
                        }
                    }
                    else if (sName_pm == "Height")
                    {
                        OnChangedSectionHeight_pm((Section)e.Component);
                    }
                    else if (sName_pm == "Name")
                    {
                        DesignerSection d = _DesignSections_pm[(Section)e.Component];
                        this.Invalidate(d.Bound);
                        this.Update();
                    }
                    else if (sName_pm == "BackColor")
                    {
                        DesignerSection d = _DesignSections_pm[(Section)e.Component];
                        if (d != null)
                        {
                            d.DoBody();
                            this.Invalidate(d.Bound);
                            this.Update();
                        }
                    }
                }
                // Control
                else if (e.Component is obtaDexControl)
                {
                    if (sName_pm == "Index")
                    {
                        _IsControlReIndexed_pm = true;
                    }
                    // The first section touched by a control change is remembered; if the control
                    // has no parent section, the selected section is used instead.
                    if (_vsDesignerSection_pm == null)
                    {
                        Section s_pm = ((obtaDexControl)e.Component).Parent as Section;
                        if (s_pm != null)
                        {
                            _vsDesignerSection_pm = _DesignSections_pm[s_pm];
                        }
                        else
                        {
                            _vsDesignerSection_pm = SelectionUI.DesignSection;
                        }
                    }

                    // Outside a transaction the redraw happens now; inside one it waits for
                    // OnDesignerTransactionClosed.
                    if (!_isDesignerTransactionOpened_pm)
                    {
                        UpdateDesignerSection_pm();
                    }
                }
                // Chart
                else if (e.Component is ChartEx)
                {
                    // Chart changes arrive on the chart's inner object, so the section is found
                    // through the owning chart's parent.
                    if (_vsDesignerSection_pm == null)
                    {
                        obtaDexChart chart = ((ChartEx)e.Component).Parent;
                        if (chart != null && chart.Parent != null)
                        {
                            _vsDesignerSection_pm = _DesignSections_pm[(Section)chart.Parent];
                        }
                    }

                    if (!_isDesignerTransactionOpened_pm)
                    {
                        UpdateDesignerSection_pm();
                    }
                }
                // Page Setup
                else if (e.Component is Margins && (sName_pm == "Left" || sName_pm == "Right") ||
                    sName_pm == "Orientation" || sName_pm == "PaperHeight" || sName_pm == "PaperWidth" || sName_pm == "PaperKind")
                {
                    // Because && binds tighter than ||, this branch matches Left or Right of a
                    // Margins object, or a member named Orientation, PaperHeight, PaperWidth or
                    // PaperKind on any component not handled above.
                    OnChangedReportWidth_pm();
                }
                else if (sName_pm == "ReportUnits" || sName_pm == "ShowMargin")
                {
                    // Units and margin display also affect each view's side part, so it is redrawn
                    // too; a ShowGrid change below redraws bodies only.
                    ReDrawAll_pm(true);
                }
                else if (sName_pm == "ShowGrid")
                {
                    ReDrawAll_pm(false);
                }
            }
        }

        internal void OnDesignerActivate(object sender_pm, EventArgs e)
        {
            IsActive = true;
        }

        internal void OnDesignerDeactivate(object sender_pm, EventArgs e)
        {
            IsActive = false;
        }

        /// <summary>
        /// Re-renders every view's body and, when asked, its side part, then repaints at once.
        /// </summary>
        private void ReDrawAll_pm(bool drawRuler)
        {
            foreach (DesignerSection d in _DesignSections_pm)
            {
                d.DoBody();
                if (drawRuler)
                {
                    d.DoSide();
                }
            }

            this.Invalidate();
            this.Update();
        }
        #endregion

        #region Scrollable
        /// <summary>
        /// The scroll extent is the content size plus a 70-pixel margin. Example: sections 36, 192
        /// and 36 with width 576 give 646 by 394.
        /// </summary>
        private void SetScrollMinSize_pm()
        {
            int sHeight = GetHeightSections_pm() + 70;
            int sWidth = (int)Report.ReportWidth + 70;
            ScrollMinSize = new Size(sWidth, sHeight);
        }

        private void SetScrollMinWidth_pm()
        {
            int sWidth = (int)Report.ReportWidth + 70;
            ScrollMinSize = new Size(sWidth, ScrollMinSize.Height);
        }

        private void SetScrollMinHeight_pm()
        {
            int sHeight = GetHeightSections_pm() + 70;
            ScrollMinSize = new Size(ScrollMinSize.Width, sHeight);
        }
        #endregion

        #region Windows Messages
        /// <summary>
        /// Windows key-down and key-up message numbers.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        /// <summary>
        /// On key-down, handles arrow keys, Tab and, in the end-user designer, clipboard and Delete
        /// keys, then passes every message to the base class, so nothing is swallowed. Modifiers
        /// choose the action: none moves by 1 pixel, Ctrl moves by 6 with grid snapping, Shift
        /// resizes by 1, Ctrl+Shift resizes by 6 with snapping. Other combinations, such as Alt,
        /// act like no modifier.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            bool loc = false;

            if (m.Msg == WM_KEYDOWN)
            {
                Keys key_pm = (Keys)m.WParam.ToInt32();

                bool isBigStep_pm = false;
                bool isLocChange_pm = false;
                bool isSizeChangeBs_pm = false;
                bool isSizeChange_pm = false;

                // isBigStep_pm marks Shift alone, which resizes by 1 pixel; isSizeChange_pm is set
                // for every recognized modifier, and false means a plain move.
                if (Control.ModifierKeys == Keys.Shift)
                {
                    isSizeChange_pm = true;
                    isBigStep_pm = true;
                    isLocChange_pm = false;
                    isSizeChangeBs_pm = false;
                }
                else if (Control.ModifierKeys == Keys.Control)
                {
                    isSizeChange_pm = true;
                    isBigStep_pm = false;
                    isLocChange_pm = true;
                    isSizeChangeBs_pm = false;
                }
                else if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                {
                    isSizeChange_pm = true;
                    isBigStep_pm = false;
                    isLocChange_pm = false;
                    isSizeChangeBs_pm = true;
                }

                if (key_pm == Keys.Up)
                {
                    // Up Key Change Location
                    if (isSizeChange_pm == false)
                    {
                        // loc comes back true when something changed, which triggers the repaint
                        // at the end.
                        SelectionUI.ChangeLocation(0, -1, false, out loc);
                    }
                    else if (isLocChange_pm)
                    {
                        // Ctrl Key moves in grid steps
                        SelectionUI.ChangeLocation(0, -6, true, out loc);
                    }
                    else if (isBigStep_pm)
                    {
                        // Shift Key resizes
                        SelectionUI.ResizeSelControl(0, -1, false, out loc);
                    }
                    else if (isSizeChangeBs_pm)
                    {
                        // Ctrl + Shift Key resizes in grid steps
                        SelectionUI.ResizeSelControl(0, -6, true, out loc);
                    }
                }
                else if (key_pm == Keys.Down)
                {
                    if (isSizeChange_pm == false)
                    {
                        SelectionUI.ChangeLocation(0, 1, false, out loc);
                    }
                    else if (isLocChange_pm)
                    {
                        SelectionUI.ChangeLocation(0, 6, true, out loc);
                    }
                    else if (isBigStep_pm)
                    {
                        SelectionUI.ResizeSelControl(0, 1, false, out loc);
                    }
                    else if (isSizeChangeBs_pm)
                    {
                        SelectionUI.ResizeSelControl(0, 6, true, out loc);
                    }
                }
                else if (key_pm == Keys.Left)
                {
                    if (isSizeChange_pm == false)
                    {
                        SelectionUI.ChangeLocation(-1, 0, false, out loc);
                    }
                    else if (isLocChange_pm)
                    {
                        SelectionUI.ChangeLocation(-6, 0, true, out loc);
                    }
                    else if (isBigStep_pm)
                    {
                        SelectionUI.ResizeSelControl(-1, 0, false, out loc);
                    }
                    else if (isSizeChangeBs_pm)
                    {
                        SelectionUI.ResizeSelControl(-6, 0, true, out loc);
                    }
                }
                else if (key_pm == Keys.Right)
                {
                    if (isSizeChange_pm == false)
                    {
                        SelectionUI.ChangeLocation(1, 0, false, out loc);
                    }
                    else if (isLocChange_pm)
                    {
                        SelectionUI.ChangeLocation(6, 0, true, out loc);
                    }
                    else if (isBigStep_pm)
                    {
                        SelectionUI.ResizeSelControl(1, 0, false, out loc);
                    }
                    else if (isSizeChangeBs_pm)
                    {
                        SelectionUI.ResizeSelControl(6, 0, true, out loc);
                    }
                }
                else if (key_pm == Keys.Tab)
                {
                    // Tab selects the next control and Shift+Tab the previous one; Ctrl+Tab and
                    // Ctrl+Shift+Tab do nothing.
                    if (isSizeChange_pm == false)
                    {
                        SelectNextControl_pm(true);
                    }
                    else if (isBigStep_pm)
                    {
                        SelectNextControl_pm(false);
                    }
                }
                else if (_RD_pm.IsEndUserDesigner)
                {
                    // Ctrl+C, Ctrl+X and Ctrl+V copy, cut and paste; Delete works only with
                    // neither Ctrl nor Shift held.
                    if (isLocChange_pm)
                    {
                        if (key_pm == Keys.C)
                        {
                            SelectionUI.CopySelection();
                        }
                        else if (key_pm == Keys.X)
                        {
                            SelectionUI.CutSelection();
                        }
                        else if (key_pm == Keys.V)
                        {
                            SelectionUI.PasteSelection();
                        }
                    }
                    else if (isSizeChange_pm == false)
                    {
                        if (key_pm == Keys.Delete)
                        {
                            SelectionUI.DeleteSelection();
                        }
                    }
                }
                // Invalidate only if change occurred
                if (loc == true)
                {
                    InvalidateDesigner(Rectangle.Empty);
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Steps through the selected section's controls in collection order. With no section
        /// selected, it selects the first view. Past either end, or in an empty section, it moves
        /// to the neighbouring section with no control selected, so the next Tab picks that
        /// section's first control and Shift+Tab its last. Example: with three controls and the
        /// third selected, Tab gives index 3, past the end, and moves on.
        /// </summary>
        private void SelectNextControl_pm(bool next_pm)
        {
            if (_Sections_pm.Count == 0)
            {
                return;
            }

            if (SelectionUI.SectionSelected == null)
            {
                SetDesignSection(_DesignSections_pm[0]);
                SelectionUI.ControlSelected = null;
                return;
            }

            int index_pm;
            Section s_pm = SelectionUI.SectionSelected;
            if (s_pm.Controls.Count == 0)
            {
                SelectNextSection_pm(next_pm);
                SelectionUI.ControlSelected = null;
                return;
            }

            if (SelectionUI.ControlSelected == null)
            {
                index_pm = (next_pm) ? 0 : s_pm.Controls.Count - 1;
            }
            else
            {
                index_pm = s_pm.Controls.IndexOf(SelectionUI.ControlSelected) + ((next_pm) ? 1 : -1);
            }

            if (index_pm >= s_pm.Controls.Count || index_pm < 0)
            {
                SelectNextSection_pm(next_pm);
                SelectionUI.ControlSelected = null;
                return;
            }

            SelectionUI.ControlSelected = s_pm.Controls[index_pm];
            SelectionUI.ComponentMouseDown(null);
        }

        /// <summary>
        /// Selects the section after or before the current one, wrapping from last to first and
        /// from first to last, and returns its view.
        /// </summary>
        private DesignerSection SelectNextSection_pm(bool next_pm)
        {
            if (_Sections_pm.Count == 0)
            {
                return null;
            }

            int index_pm = _Sections_pm.IndexOf(SelectionUI.SectionSelected) + ((next_pm) ? 1 : -1);

            if (index_pm >= _Sections_pm.Count)
            {
                index_pm = 0;
            }
            else if (index_pm < 0)
            {
                index_pm = _Sections_pm.Count - 1;
            }

            DesignerSection d_pm = _DesignSections_pm[index_pm];
            SetDesignSection(d_pm);

            return d_pm;
        }
        #endregion

        #region Form Relevant
        /// <summary>
        /// Each dialog property creates its default form on first use and keeps it for later calls.
        /// The setter lets another implementation of the dialog interface be used instead.
        /// </summary>
        internal IPageSetupDialog PageSetupForm
        {
            get
            {
                if (_frmPageSetup_pm == null)
                {
                    _frmPageSetup_pm = new frmPageSetup();
                }
                return _frmPageSetup_pm;
            }

            set { _frmPageSetup_pm = value; }
        }


        internal IFormatBorderDialog FormatBorderForm
        {
            get
            {
                if (_frmFormatBorder_pm == null)
                {
                    _frmFormatBorder_pm = new frmFormatBorder();
                }
                return _frmFormatBorder_pm;
            }

            set { _frmFormatBorder_pm = value; }
        }

        internal IGroupOrderDialog GroupOrderForm
        {
            get
            {
                if (_frmGroupOrder_pm == null)
                {
                    _frmGroupOrder_pm = new frmGroupOrder();
                }
                return _frmGroupOrder_pm;
            }

            set { _frmGroupOrder_pm = value; }
        }
            
        /// <summary>
        /// The default RTF editor receives the image list from SetImage when it is created.
        /// </summary>
        internal IRTFEditorDialog RTFEditorForm
        {
            get
            {
                if (_frmRTFEditor_pm == null)
                {
                    frmRTFEditor tmpForm = new frmRTFEditor();
                    tmpForm.SetImage(ref _ImageList_pm);
                    _frmRTFEditor_pm = tmpForm;
                }
                return _frmRTFEditor_pm;
            }

            set { _frmRTFEditor_pm = value; }
        }
        #endregion

        #region private member variables
        private IFormatBorderDialog _frmFormatBorder_pm;
        private IGroupOrderDialog _frmGroupOrder_pm;
        private IRTFEditorDialog _frmRTFEditor_pm;
        private IPageSetupDialog _frmPageSetup_pm;
        #endregion

        #region Localization
        /// <summary>
        /// Replaces the missing-file text and the menu labels with localized text looked up by
        /// resource key, falling back to the built-in label. Tags stay unchanged, so
        /// ContextMenuClick_pm keeps matching the built-in labels. A null localization leaves
        /// everything as it is.
        /// </summary>
        internal void SetLocalization(Languages localization)
        {
            if (localization == null)
            {
                return;
            }

            File_Not_Found = localization.GetResText("q15", "File Not Found");

            Menu.MenuItemCollection[] menus_pm = new Menu.MenuItemCollection[] { _sContextMenu_pm.MenuItems, _cContextMenu_pm.MenuItems };
            for (int i_pm = 0; i_pm < menus_pm.Length; i_pm++)
            {
                // Only the Insert item has sub-items to translate; the flag is reset after every
                // item.
                bool hasSubItems_pm = false;
                foreach (MenuItem item_pm in menus_pm[i_pm])
                {
                    if (item_pm.Tag is string == false)
                    {
                        continue;
                    }

                    string text_pm = (string)item_pm.Tag;
                    string key_pm = null;
                    switch (text_pm)
                    {
                        case "Insert":
                            key_pm = "q1";
                            hasSubItems_pm = true;
                            break;
                        case "Delete Section":
                            key_pm = "q5";
                            break;
                        case "Format Border":
                            key_pm = "q6";
                            break;
                        case "Reorder Group":
                            key_pm = "q7";
                            break;
                        case "Cut":
                            key_pm = "q8";
                            break;
                        case "Copy":
                            key_pm = "q9";
                            break;
                        case "Paste":
                            key_pm = "q10";
                            break;
                        case "Delete":
                            key_pm = "q11";
                            break;
                        case "Send to Back":
                            key_pm = "q12";
                            break;
                        case "Bring to Front":
                            key_pm = "q13";
                            break;
                        case "Edit RTF":
                            key_pm = "q14";
                            break;
                    }

                    if (!Helper.IsNullString(key_pm))
                    {
                        item_pm.Text = localization.GetResText(key_pm, text_pm);
                    }

                    if (hasSubItems_pm)
                    {
                        foreach (MenuItem subItem_pm in item_pm.MenuItems)
                        {
                            if (subItem_pm.Tag is string == false)
                            {
                                continue;
                            }

                            text_pm = (string)subItem_pm.Tag;
                            key_pm = null;
                            switch (text_pm)
                            {
                                case "Insert Group Header-Footer":
                                    key_pm = "q2";
                                    break;
                                case "Insert Report Header-Footer":
                                    key_pm = "q3";
                                    break;
                                case "Insert Page Header-Footer":
                                    key_pm = "q4";
                                    break;
                            }

                            if (!Helper.IsNullString(key_pm))
                            {
                                subItem_pm.Text = localization.GetResText(key_pm, text_pm);
                            }
                        }
                    }
                    hasSubItems_pm = false;
                }
            }
        }
        #endregion


        // Crosssection Objects Rendering
        #region Hit test support CrossSection Objects
        Dictionary<obtaDexControl, Object> _hitTestPaths_pm = new Dictionary<obtaDexControl, Object>();
        /// <summary>
        /// _hitTestPaths_pm holds the hit shapes of cross-section controls, rebuilt each time they
        /// are painted: a Region for a box inside one section, a GraphicsPath of one or more
        /// figures otherwise, or null when nothing was drawn. This method returns the first control
        /// whose shape contains the panel point, or null.
        /// </summary>
        private obtaDexControl HitTestCSC_pm(int x, int y)
        {
            foreach (obtaDexControl cscontrol in _hitTestPaths_pm.Keys)
            {
                Object path = _hitTestPaths_pm[cscontrol];
                if (path == null)
                    continue;
                else if (path is GraphicsPath)
                {
                    if (((GraphicsPath)path).IsVisible(x, y))
                        return cscontrol;
                }
                else if (path is Region)
                {
                    if (((Region)path).IsVisible(x, y))
                        return cscontrol;
                }
            }
            return null;
        }
        /// <summary>
        /// Called at the start of each cross-section render. It disposes the previous shape and
        /// leaves null, or adds the control with null the first time it is seen, so the render only
        /// needs to fill in or append.
        /// </summary>
        private void ResetHitTestPaths_pm(obtaDexControl c)
        {
            if (_hitTestPaths_pm.ContainsKey(c))
            {
                Object pathObj = _hitTestPaths_pm[c];
                if (pathObj is GraphicsPath)
                    (pathObj as GraphicsPath).Dispose();
                else if (pathObj is Region)
                    (pathObj as Region).Dispose();
                _hitTestPaths_pm[c] = null;
            }
            else
            {
                _hitTestPaths_pm.Add(c, null);
            }
        }
        /// <summary>
        /// Hit shape for a box inside one section. The XOR of the bound grown by 1.5 and shrunk by
        /// 1.5 leaves a 3-pixel frame, so only the outline is hit, not the inside. Example: bound
        /// (10, 10, 100, 50) gives outer (8.5, 8.5, 103, 53) and inner (11.5, 11.5, 97, 47).
        /// </summary>
        private void UpdateHitTestPath_pm(obtaDexControl c, RectangleF bound)
        {
            float line_width = 1.5f;
            RectangleF outer_bound = bound;
            RectangleF inner_bound = bound;
            outer_bound.Inflate(line_width, line_width);
            inner_bound.Inflate(-line_width, -line_width);

            Region path = new Region(outer_bound);
            path.Xor(inner_bound);

            _hitTestPaths_pm[c] = path;
        }
        /// <summary>
        /// Adds a 3-pixel-wide band around a three-sided outline given by four points: LeftTop is
        /// the upper part of a box that continues downward, and LeftBottom is the lower part. The
        /// figure runs out along one side of the strokes and back along the other, and it is
        /// appended to the existing path, so pieces from other sections stay hittable.
        /// </summary>
        private void UpdateHitTestPath_pm(obtaDexControl c, PointF[] pts, CrossSectionVertex_zm vertex_pm)
        {
            float line_width = 1.5f;
            if (vertex_pm == CrossSectionVertex_zm.LeftTop)
            {
                object pathObj = _hitTestPaths_pm[c];
                GraphicsPath path = null;
                if (pathObj != null && pathObj is GraphicsPath)
                {
                    path = pathObj as GraphicsPath;
                }
                else
                {
                    path = new GraphicsPath();
                    _hitTestPaths_pm[c] = path;
                }

                path.StartFigure();

                path.AddLine(pts[0].X - line_width, pts[0].Y, pts[1].X - line_width, pts[1].Y - line_width);
                path.AddLine(pts[1].X - line_width, pts[1].Y - line_width, pts[2].X + line_width, pts[2].Y - line_width);
                path.AddLine(pts[2].X + line_width, pts[2].Y - line_width, pts[3].X + line_width, pts[3].Y);
                path.AddLine(pts[3].X + line_width, pts[3].Y, pts[3].X - line_width, pts[3].Y);
                path.AddLine(pts[3].X - line_width, pts[3].Y, pts[2].X - line_width, pts[2].Y + line_width);
                path.AddLine(pts[2].X - line_width, pts[2].Y + line_width, pts[1].X + line_width, pts[1].Y + line_width);
                path.AddLine(pts[1].X + line_width, pts[1].Y + line_width, pts[0].X + line_width, pts[0].Y);
                path.AddLine(pts[0].X + line_width, pts[0].Y, pts[0].X - line_width, pts[0].Y);

                path.CloseFigure();
            }
            else if (vertex_pm == CrossSectionVertex_zm.LeftBottom)
            {
                object pathObj = _hitTestPaths_pm[c];
                GraphicsPath path = null;
                if (pathObj != null && pathObj is GraphicsPath)
                {
                    path = pathObj as GraphicsPath;
                }
                else
                {
                    path = new GraphicsPath();
                    _hitTestPaths_pm[c] = path;
                }

                path.StartFigure();

                path.AddLine(pts[0].X - line_width, pts[0].Y, pts[1].X - line_width, pts[1].Y + line_width);
                path.AddLine(pts[1].X - line_width, pts[1].Y + line_width, pts[2].X + line_width, pts[2].Y + line_width);
                path.AddLine(pts[2].X + line_width, pts[2].Y + line_width, pts[3].X + line_width, pts[3].Y);
                path.AddLine(pts[3].X + line_width, pts[3].Y, pts[3].X - line_width, pts[3].Y);
                path.AddLine(pts[3].X - line_width, pts[3].Y, pts[2].X - line_width, pts[2].Y - line_width);
                path.AddLine(pts[2].X - line_width, pts[2].Y - line_width, pts[1].X + line_width, pts[1].Y - line_width);
                path.AddLine(pts[1].X + line_width, pts[1].Y - line_width, pts[0].X + line_width, pts[0].Y);
                path.AddLine(pts[0].X + line_width, pts[0].Y, pts[0].X - line_width, pts[0].Y);

                path.CloseFigure();
            }
        }
        /// <summary>
        /// Appends a thin quadrilateral around one segment, offset 1.5 left and right in x. Every
        /// caller passes a vertical segment, so the result is a 3-pixel-wide strip.
        /// </summary>
        private void UpdateHitTestPath_pm(obtaDexControl c, float x1, float y1, float x2, float y2)
        {
            float line_width = 1.5f;

            object pathObj = _hitTestPaths_pm[c];
            GraphicsPath path = null;
            if (pathObj != null && pathObj is GraphicsPath)
            {
                path = pathObj as GraphicsPath;
            }
            else
            {
                path = new GraphicsPath();
                _hitTestPaths_pm[c] = path;
            }

            path.StartFigure();

            path.AddLine(x1 - line_width, y1, x2 - line_width, y2);
            path.AddLine(x2 - line_width, y2, x2 + line_width, y2);
            path.AddLine(x2 + line_width, y2, x1 + line_width, y1);
            path.AddLine(x1 + line_width, y1, x1 - line_width, y1);

            path.CloseFigure();
        }
        #endregion

        #region Drawing CrossSection Objects
        /// <summary>
        /// Computes a cross-section box's rectangle in the start section's coordinates: X and Y are
        /// the start point, width is the box width, and height reaches the end point in the end
        /// section. Example: start Y 10 in a view translated to Y 100 and end Y 20 in a view whose
        /// body starts at 300 give a height of 300 + 20 - 10 - 100 = 210. If no end view follows
        /// the start, height stays 0.
        /// </summary>
        internal RectangleF GetCrossSectionBoxBound(CrossSectionBox csb, out PointF tm_pm)
        {
            tm_pm = PointF.Empty;
            RectangleF rc_pm = new RectangleF(0, 0, csb.Width, 0);

            bool bStart = false;
            foreach (DesignerSection d_pm in _DesignSections_pm)
            {
                // From Start Section
                if (bStart == false)
                {
                    if (d_pm.Section == csb.StartSection)
                    {
                        tm_pm = d_pm.TranslatePoint;
                        Rectangle clipRect_pm = d_pm.ClipBody;
                        rc_pm.X = csb.StartPointX;
                        rc_pm.Y = csb.StartPointY;
                        bStart = true;
                    }
                }

                // To End Section
                if (bStart == true)
                {
                    if (d_pm.Section == csb.EndSection)
                    {
                        rc_pm.Height = d_pm.ClipBody.Top + csb.EndPointY - rc_pm.Y - tm_pm.Y;

                        break;
                    }
                }
            }

            return rc_pm;
        }

        /// <summary>
        /// Same as GetCrossSectionBoxBound, for a line with a fixed width of 3.
        /// </summary>
        internal RectangleF GetCrossSectionLineBound(CrossSectionLine csl, out PointF tm_pm)
        {
            tm_pm = PointF.Empty;
            RectangleF rc_pm = new RectangleF(0, 0, 3, 0);

            bool bStart = false;
            foreach (DesignerSection d_pm in _DesignSections_pm)
            {
                // From Start Section
                if (bStart == false)
                {
                    if (d_pm.Section == csl.StartSection)
                    {
                        tm_pm = d_pm.TranslatePoint;
                        Rectangle clipRect_pm = d_pm.ClipBody;
                        rc_pm.X = csl.StartPointX;
                        rc_pm.Y = csl.StartPointY;
                        bStart = true;
                    }
                }

                // To End Section
                if (bStart == true)
                {
                    if (d_pm.Section == csl.EndSection)
                    {
                        rc_pm.Height = d_pm.ClipBody.Top + csl.EndPointY - rc_pm.Y - tm_pm.Y;

                        break;
                    }
                }
            }

            return rc_pm;
        }

        /// <summary>
        /// Finds where a resized cross-section rectangle ends. Its Y, given relative to the start
        /// section, is moved into panel coordinates, and the first view from the start section
        /// onward whose BoundSection holds the rectangle's bottom is returned. The end point is
        /// relative to that view, with a negative Y clamped to 0. Returns null when the bottom lies
        /// in no such view.
        /// </summary>
        internal Section GetCrossSectionEndSection(Section startSection, Rectangle resizeRect_pm, out PointF endPoint_pm)
        {
            bool bStart = false;
            endPoint_pm = PointF.Empty;
            foreach (DesignerSection d_pm in _DesignSections_pm)
            {
                // From Start Section
                if (bStart == false)
                {
                    if (d_pm.Section == startSection)
                    {
                        // resizeRect_pm is a struct copy, so this change does not reach the
                        // caller's rectangle.
                        resizeRect_pm.Y = resizeRect_pm.Y + d_pm.TranslatePoint.Y;
                        bStart = true;
                    }
                    else
                    {
                        // Views above the start section are skipped.
                        continue;
                    }
                }

                // To End Section
                if (bStart == true)
                {
                    Rectangle rc_pm = d_pm.BoundSection;
                    if (resizeRect_pm.Bottom >= rc_pm.Y && resizeRect_pm.Bottom <= rc_pm.Bottom)
                    {
                        endPoint_pm.X = resizeRect_pm.X;
                        float height_pm = resizeRect_pm.Bottom - d_pm.TranslatePoint.Y;
                        endPoint_pm.Y = height_pm < 0 ? 0 : height_pm;

                        return d_pm.Section;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Paints a cross-section box across the views it spans and rebuilds its hit shape along
        /// the way. The start view draws the full rectangle when the box also ends there, and
        /// otherwise the top and both sides down to the body bottom. Each view in between draws
        /// both sides over its whole body at EndPointX, and the end view draws the sides and the
        /// bottom down to EndPointY.
        /// </summary>
        private void RenderCrossSectionBox(CrossSectionBox csb, PaintEventArgs e)
        {
            ResetHitTestPaths_pm(csb);

            Graphics g = e.Graphics;
            bool bStart = false;
            foreach (DesignerSection d_pm in _DesignSections_pm)
            {
                // From Start Section
                if (bStart == false)
                {
                    if (d_pm.Section == csb.StartSection)
                    {
                        Rectangle cp_pm = d_pm.ClipBody;
			            bool bLastRender = false;
                        if (d_pm.Section == csb.EndSection)
                        {
                            RectangleF rcControl_pm = new RectangleF(
                                cp_pm.Left + csb.StartPointX,
                                cp_pm.Top + csb.StartPointY,
                                csb.Width,
                                csb.EndPointY - csb.StartPointY);

                            // Nothing is drawn in the start view when the start point lies below
                            // its body.
                            if (cp_pm.Top + csb.StartPointY <= cp_pm.Bottom)
                            {
                                Region clip = g.Clip;
                                g.SetClip(cp_pm);
                                DataReports.obtaDexGraphics_zm.RenderShape_zm(ref g, rcControl_pm, ShapeStyle.Rectangle,
                                    csb.BackColor, csb.LineColor, csb.LineStyle, csb.LineWeight);

                                UpdateHitTestPath_pm(csb, rcControl_pm);

                                g.Clip = clip;
                                clip.Dispose();
                            }

			                bLastRender = true;
                        }
                        else
                        {
                            PointF[] pts_pm = new PointF[] {
                                new PointF(cp_pm.Left + csb.StartPointX,                         (float)cp_pm.Bottom),
                                new PointF(cp_pm.Left + csb.StartPointX,                         cp_pm.Top + csb.StartPointY),
                                new PointF(cp_pm.Left + csb.StartPointX + csb.Width, cp_pm.Top + csb.StartPointY),
                                new PointF(cp_pm.Left + csb.StartPointX + csb.Width, (float)cp_pm.Bottom)
                            };
                            if (cp_pm.Top + csb.StartPointY <= cp_pm.Bottom && pts_pm != null)
                            {
                                DataReports.obtaDexGraphics_zm.RenderLines_zm(ref g, pts_pm, csb.LineColor, csb.LineStyle, csb.LineWeight);

                                UpdateHitTestPath_pm(csb, pts_pm, CrossSectionVertex_zm.LeftTop);
                            }
                        }

                        // A box contained in one section stops here; otherwise the following views
                        // are handled as middle or end views.
                        if (bLastRender)
                            break;

                        bStart = true;
                    }
                }

                // To End Section
                else 
                {
                    if (d_pm.Section == csb.EndSection)
                    {
                        Rectangle cp_pm = d_pm.ClipBody;

                        Region clip = g.Clip;
                        g.SetClip(cp_pm);

                        PointF[] pts_pm = new PointF[] {
                            new PointF(cp_pm.Left + csb.EndPointX, cp_pm.Top),
                            new PointF(cp_pm.Left + csb.EndPointX, cp_pm.Top + csb.EndPointY),
                            new PointF(cp_pm.Left + csb.EndPointX + csb.Width, cp_pm.Top + csb.EndPointY),
                            new PointF(cp_pm.Left + csb.EndPointX + csb.Width, cp_pm.Top)
                        };

                        DataReports.obtaDexGraphics_zm.RenderLines_zm(ref g, pts_pm, csb.LineColor, csb.LineStyle, csb.LineWeight);

                        g.Clip = clip;
                        clip.Dispose();

                        UpdateHitTestPath_pm(csb, pts_pm, CrossSectionVertex_zm.LeftBottom);

                        break;
                    }

                    // Interim Section
                    else
                    {
                        // A middle view is crossed by the two side lines only, each over the
                        // view's whole body.
                        Rectangle cp_pm = d_pm.ClipBody;

                        float x1 = cp_pm.Left + csb.EndPointX,
                            y1 = cp_pm.Top,
                            x2 = cp_pm.Left + csb.EndPointX,
                            y2 = cp_pm.Bottom;
                        DataReports.obtaDexGraphics_zm.RenderLine_zm(ref g, x1, y1, x2, y2, csb.LineColor, csb.LineStyle, csb.LineWeight);
                        UpdateHitTestPath_pm(csb, x1, y1, x2, y2);

                        x1 = cp_pm.Left + csb.EndPointX + csb.Width;
                        y1 = cp_pm.Top;
                        x2 = cp_pm.Left + csb.EndPointX + csb.Width;
                        y2 = cp_pm.Bottom;
                        DataReports.obtaDexGraphics_zm.RenderLine_zm(ref g, x1, y1, x2, y2, csb.LineColor, csb.LineStyle, csb.LineWeight);
                        UpdateHitTestPath_pm(csb, x1, y1, x2, y2);
                    }
                }
            }
        }

        /// <summary>
        /// Paints a cross-section line as vertical pieces. The first runs from the start point to
        /// the start body's bottom, or to EndPointY when the line ends in the same section. A piece
        /// spans each view in between, and the last runs from the end body's top to EndPointY,
        /// capped at the body height. Example: an end body 40 high with EndPointY 55 ends the last
        /// piece at top + 40.
        /// </summary>
        private void RenderCrossSectionLine(CrossSectionLine csl, PaintEventArgs e)
        {
            ResetHitTestPaths_pm(csl);

            Graphics g = e.Graphics;
            bool bStart = false;
            foreach (DesignerSection d_pm in _DesignSections_pm)
            {
                // From Start Section
                if (bStart == false)
                {
                    if (d_pm.Section == csl.StartSection)
                    {
			            bool bLastRender = false;
                        Rectangle cp_pm = d_pm.ClipBody;

                        // Nothing is drawn in the start view when the start point lies below its
                        // body.
                        if (cp_pm.Top + csl.StartPointY <= cp_pm.Bottom)
                        {
			                float x1 = cp_pm.Left + csl.StartPointX, 
						                    y1 = cp_pm.Top + csl.StartPointY,
						                    x2 = cp_pm.Left + csl.StartPointX,
						                    y2 = cp_pm.Bottom;
                            if (d_pm.Section == csl.EndSection)
                            {
                                y2 = cp_pm.Top + csl.EndPointY;
                                bLastRender = true;
                            }
			
			                    DataReports.obtaDexGraphics_zm.RenderLine_zm(ref g, x1, y1, x2, y2, csl.LineColor, csl.LineStyle, csl.LineWeight);
			                    UpdateHitTestPath_pm(csl, x1, y1, x2, y2);
                        }

			            if (bLastRender)
				            break;

                        bStart = true;
                    }
                }

                // To End Section
                else 
                {
                    if (d_pm.Section == csl.EndSection)
                    {
			            float x1, y1, x2, y2;
                        Rectangle cp_pm = d_pm.ClipBody;
          
                        Region clip = g.Clip;
                        g.SetClip(cp_pm);

                        x1 = cp_pm.Left + csl.EndPointX;
			            y1 = cp_pm.Top;
			            x2 = cp_pm.Left + csl.EndPointX;
			            // The cap keeps the last piece inside the end section's body even when
			            // EndPointY exceeds its height.
			            y2 = cp_pm.Top + (csl.EndPointY > cp_pm.Height ? cp_pm.Height : csl.EndPointY);
			                DataReports.obtaDexGraphics_zm.RenderLine_zm(ref g, x1, y1, x2, y2, csl.LineColor, csl.LineStyle, csl.LineWeight);
			                UpdateHitTestPath_pm(csl, x1, y1, x2, y2);

                        g.Clip = clip;
                        clip.Dispose();

                        break;
                    }

                    // Interim Section
                    else
                    {
                        // A view in between is crossed by one line over its whole body at
                        // EndPointX.
                        Rectangle cp_pm = d_pm.ClipBody;
			            float x1 = cp_pm.Left + csl.EndPointX, 
						                y1 = cp_pm.Top,
						                x2 = cp_pm.Left + csl.EndPointX,
						                y2 = cp_pm.Bottom;

			                DataReports.obtaDexGraphics_zm.RenderLine_zm(ref g, x1, y1, x2, y2, csl.LineColor, csl.LineStyle, csl.LineWeight);
			                UpdateHitTestPath_pm(csl, x1, y1, x2, y2);
                    }
                }
            }
        }
        #endregion
    }
}
