/*
 * Root designer of the report component. Initialize creates the design panel and subscribes it to
 * the host's transaction, activation and component-change events. It also routes selection changes
 * to the panel's selection UI, then gives the panel the image strip and the report and starts a
 * new layout. The view handed to the host is that same panel, whatever view technology is asked
 * for.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DataReports;

namespace DataReports.Design
{
    /// <summary>
    /// The report's root designer: makes the design panel, wires the host's events to it and
    /// shows it as its view.
    /// </summary>
    internal class ReportRootDesigner_zm : ComponentDesigner, IRootDesigner
    {
        private DesignerPanel _Panel_pm;

        internal IDesignerHost Host
        {
            // Services come through the component's site, so these properties return useful values
            // only after Initialize has given the designer a sited component.
            get { return (IDesignerHost)GetService(typeof(IDesignerHost)); }
        }

        internal IToolboxService ToolService
        {
            get { return (IToolboxService)GetService(typeof(IToolboxService)); }
        }

        internal ISelectionService SelectService
        {
            get { return (ISelectionService)GetService(typeof(ISelectionService)); }
        }

        internal obtaDexReport Report
        {
            // The cast throws if the designer was initialized with any other component type.
            get { return (obtaDexReport)Component; }
        }

        internal bool IsEndUserDesigner
        {
            // True only when the services come from this library's own Host, not from another
            // design environment.
            get { return Host is UserDesigner.Host; }
        }

        internal DesignerPanel Panel
        {
            get { return _Panel_pm; }
        }

        public override void Initialize(IComponent component)
        {
            // Must run first: it stores the component, and every service lookup below goes through
            // that component's site.
            base.Initialize(component);
            _Panel_pm = new DesignerPanel(this);

            IDesignerHost host = Host;
            host.TransactionOpened += new EventHandler(_Panel_pm.OnDesignerTransactionOpened);
            host.TransactionClosed += new DesignerTransactionCloseEventHandler(_Panel_pm.OnDesignerTransactionClosed);
            host.Activated += new EventHandler(_Panel_pm.OnDesignerActivate);
            host.Deactivated += new EventHandler(_Panel_pm.OnDesignerDeactivate);
            IComponentChangeService changes = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            // Adding, removing and changing components reach the panel only through these
            // handlers, so components added before this subscription are not reported to it.
            changes.ComponentAdded += new ComponentEventHandler(_Panel_pm.OnComponentAdded);
            changes.ComponentRemoved += new ComponentEventHandler(_Panel_pm.OnComponentRemoved);
            changes.ComponentChanged += new ComponentChangedEventHandler(_Panel_pm.OnComponentChanged);
            SelectService.SelectionChanged += new EventHandler(OnSelectionChanged_pm);

            // The images must be set before any section is built: a band reads image 10.
            ImageList images = Helper.LoadImageListStream_zm(GetType().Assembly, "DataReports.Design.Resources.ImagesDesigner.bmp", new Size(16, 16), new Point(0, 0));
            _Panel_pm.SetImage(ref images);
            _Panel_pm.Report = Report;
            _Panel_pm.LoadNew();
        }

        private void OnSelectionChanged_pm(object sender, EventArgs e)
        {
            // The primary selection decides what the selection UI shows: a control, a section, or
            // the report for anything else, including no selection.
            object primary = SelectService.PrimarySelection;
            if (primary is obtaDexControl)
            {
                _Panel_pm.SelectionUI.OnSelectControl((obtaDexControl)primary);
            }
            else if (primary is Section)
            {
                _Panel_pm.SelectionUI.OnSelectSection((Section)primary);
            }
            else
            {
                _Panel_pm.SelectionUI.OnSelectReport();
            }
        }

        public ViewTechnology[] SupportedTechnologies
        {
            get { return new ViewTechnology[] { ViewTechnology.Default }; }
        }

        public object GetView(ViewTechnology technology)
        {
            // Returns the one panel for every technology.
            return _Panel_pm;
        }
    }
}
