/*
 * Design-time host for the end-user designer. It is the service container, the component container
 * and the change service at once: the constructor registers itself for those roles along with a
 * selection service and a copy-and-paste serializer. Initialize creates the root report and its
 * designer, which hooks the panel to this host's events. Components are sited with unique,
 * case-insensitive names, and entries whose site was cleared or moved elsewhere are pruned before
 * names are checked or the list is read. Transactions nest through a depth counter, and only the
 * outermost open and close raise events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using DataReports;

namespace DataReports.Design.UserDesigner
{
    /// <summary>
    /// The design-time host: the container of the report's components, the service provider of
    /// the designer, its transactions and its change notifications.
    /// </summary>
    internal class Host : IDesignerHost, IContainer, IServiceContainer, IComponentChangeService
    {
        private ServiceContainer _Services_pm;
        private List<IComponent> _Components_pm = new List<IComponent>();
        private IComponent _Root_pm;
        private ReportRootDesigner_zm _RootDesigner_pm;
        private int _TransactionDepth_pm;
        private string _TransactionDescription_pm;

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler LoadComplete;
        public event DesignerTransactionCloseEventHandler TransactionClosed;
        public event DesignerTransactionCloseEventHandler TransactionClosing;
        public event EventHandler TransactionOpened;
        public event EventHandler TransactionOpening;
        public event ComponentEventHandler ComponentAdded;
        public event ComponentEventHandler ComponentAdding;
        public event ComponentChangedEventHandler ComponentChanged;
        public event ComponentChangingEventHandler ComponentChanging;
        public event ComponentEventHandler ComponentRemoved;
        public event ComponentEventHandler ComponentRemoving;
        public event ComponentRenameEventHandler ComponentRename;

        public Host()
        {
            // The host answers IDesignerHost, IContainer and IComponentChangeService itself, so
            // GetService returns this same object for all three.
            _Services_pm = new ServiceContainer();
            _Services_pm.AddService(typeof(IDesignerHost), this);
            _Services_pm.AddService(typeof(IContainer), this);
            _Services_pm.AddService(typeof(IComponentChangeService), this);
            _Services_pm.AddService(typeof(ISelectionService), new SelectionService(this));
            _Services_pm.AddService(typeof(IDesignerSerializationService), new DesignerSerializationService());
        }

        /// <summary>Creates the root report and its designer, then activates the host.</summary>
        public void Initialize()
        {
            // The root is created and sited first, so its ComponentAdded fires before the root
            // designer subscribes the panel to that event.
            _Root_pm = CreateComponent(typeof(obtaDexReport), "Report");
            _RootDesigner_pm = new ReportRootDesigner_zm();
            // Initialize wires the panel to this host's events, so Activate must come after it for
            // the panel to receive the activation.
            _RootDesigner_pm.Initialize(_Root_pm);
            Activate();
        }

        internal DesignerPanel DesignPanel
        {
            get { return _RootDesigner_pm.Panel; }
        }

        /// <summary>
        /// Selects the report first: the load removes the old cross-section controls when the
        /// panel has no bands, and a selected one would then be deselected with a repaint.
        /// </summary>
        public void LoadReport(string fileName, string password)
        {
            SelectRoot_pm();
            // The ReportLoad notice is raised only after the layout has been read, so listeners
            // see the loaded report.
            DesignPanel.LoadLayout(fileName, this, password);
            DesignPanel.OnLayoutChanged(LayoutChangedType.ReportLoad);
        }

        public void LoadReport(Stream stream, string password)
        {
            SelectRoot_pm();
            DesignPanel.LoadLayout(ref stream, this, password);
            DesignPanel.OnLayoutChanged(LayoutChangedType.ReportLoad);
        }

        private void SelectRoot_pm()
        {
            ((ISelectionService)GetService(typeof(ISelectionService))).SetSelectedComponents(new object[] { _Root_pm });
        }

        #region IDesignerHost
        public IContainer Container
        {
            get { return this; }
        }

        public bool InTransaction
        {
            get { return _TransactionDepth_pm > 0; }
        }

        public bool Loading
        {
            // Always false, even while LoadReport runs.
            get { return false; }
        }

        public IComponent RootComponent
        {
            get { return _Root_pm; }
        }

        public string RootComponentClassName
        {
            get { return typeof(obtaDexReport).FullName; }
        }

        public string TransactionDescription
        {
            get { return _TransactionDescription_pm; }
        }

        public void Activate()
        {
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        public IComponent CreateComponent(Type componentClass)
        {
            return CreateComponent(componentClass, null);
        }

        public IComponent CreateComponent(Type componentClass, string name)
        {
            // Activator needs a public parameterless constructor. A null name makes Add generate
            // one.
            IComponent component = (IComponent)Activator.CreateInstance(componentClass);
            Add(component, name);
            return component;
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        public DesignerTransaction CreateTransaction(string description)
        {
            // Only the outermost open sets the description and raises Opening and Opened; nested
            // calls just deepen the count. Example: open A, open B, commit B, then cancel A raises
            // Opened once and later a single Closed with committed false.
            if (_TransactionDepth_pm++ == 0)
            {
                _TransactionDescription_pm = description;
                if (TransactionOpening != null)
                {
                    TransactionOpening(this, EventArgs.Empty);
                }
                if (TransactionOpened != null)
                {
                    TransactionOpened(this, EventArgs.Empty);
                }
            }
            // Each call returns its own transaction object, and each must be committed or
            // cancelled to bring the depth back down.
            return new HostTransaction(this, description);
        }

        private void EndTransaction_pm(bool committed)
        {
            // Only the close that brings the depth back to 0 raises events, and only that close's
            // commit flag is reported. The second argument marks it as the last close of the
            // transaction.
            if (--_TransactionDepth_pm == 0)
            {
                DesignerTransactionCloseEventArgs e = new DesignerTransactionCloseEventArgs(committed, true);
                if (TransactionClosing != null)
                {
                    TransactionClosing(this, e);
                }
                if (TransactionClosed != null)
                {
                    TransactionClosed(this, e);
                }
                _TransactionDescription_pm = null;
            }
        }

        public void DestroyComponent(IComponent component)
        {
            // Dispose runs even when the component was not in this container and Remove did
            // nothing.
            Remove(component);
            component.Dispose();
        }

        public IDesigner GetDesigner(IComponent component)
        {
            // Only the root has a designer here; every other component, and null, gets null.
            return component != null && component == _Root_pm ? _RootDesigner_pm : null;
        }

        public Type GetType(string typeName)
        {
            // Type.GetType resolves a bare name only in the calling assembly or the core library;
            // other types need an assembly-qualified name.
            return Type.GetType(typeName);
        }
        #endregion

        #region IContainer
        public ComponentCollection Components
        {
            get
            {
                // Pruned first so unsited components are not listed. The collection is built from
                // a new array, so later adds and removes do not change it.
                Prune_pm();
                return new ComponentCollection(_Components_pm.ToArray());
            }
        }

        public void Add(IComponent component)
        {
            Add(component, null);
        }

        /// <summary>
        /// Sites the component under the given name, or under a new unique one when none is given.
        /// </summary>
        public void Add(IComponent component, string name)
        {
            // Pruning first frees the names of components that were unsited from outside, so those
            // names can be reused.
            Prune_pm();
            if (name == null)
            {
                // The type name minus "obtaDex" gets the lowest free number from 1. For
                // obtaDexLabel with Label1 and Label2 taken, the result is Label3, and since the
                // check ignores case, an existing "label1" also counts as taken.
                string baseName = component.GetType().Name.Replace("obtaDex", "");
                int i = 1;
                while (Find_pm(baseName + i) != null)
                {
                    i++;
                }
                name = baseName + i;
            }
            else if (Find_pm(name) != null)
            {
                // Names are compared without case, so "label1" clashes with an existing "Label1".
                throw new ArgumentException("Duplicate component name: " + name);
            }
            if (ComponentAdding != null)
            {
                ComponentAdding(this, new ComponentEventArgs(component));
            }
            // The component is sited before it is listed and before ComponentAdded, so Added
            // handlers see its new name.
            component.Site = new Site(this, component, name);
            _Components_pm.Add(component);
            if (ComponentAdded != null)
            {
                ComponentAdded(this, new ComponentEventArgs(component));
            }
        }

        public void Remove(IComponent component)
        {
            // Null, or a component not in this container, is ignored without events.
            if (component == null || !_Components_pm.Contains(component))
            {
                return;
            }
            if (ComponentRemoving != null)
            {
                ComponentRemoving(this, new ComponentEventArgs(component));
            }
            _Components_pm.Remove(component);
            if (ComponentRemoved != null)
            {
                ComponentRemoved(this, new ComponentEventArgs(component));
            }
            // The site is cleared last, so Removing and Removed handlers can still read the
            // component's name.
            component.Site = null;
        }

        /// <summary>Drops components that were unsited from outside (the panel does so on reset).</summary>
        private void Prune_pm()
        {
            // Keeps only components whose site still points at this container. After this every
            // entry has a site, which Find_pm relies on.
            _Components_pm.RemoveAll(c => c.Site == null || c.Site.Container != this);
        }

        private IComponent Find_pm(string name)
        {
            foreach (IComponent c in _Components_pm)
            {
                // The third argument makes the comparison case-insensitive.
                if (string.Compare(c.Site.Name, name, true) == 0)
                {
                    return c;
                }
            }
            return null;
        }

        internal bool IsNameUsed(string name)
        {
            // Pruned first so a name held only by an unsited component counts as free, matching
            // what Add accepts.
            Prune_pm();
            return Find_pm(name) != null;
        }

        public void Dispose()
        {
        }
        #endregion

        #region IComponentChangeService
        public void OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (ComponentChanged != null)
            {
                ComponentChanged(this, new ComponentChangedEventArgs(component, member, oldValue, newValue));
            }
        }

        public void OnComponentChanging(object component, MemberDescriptor member)
        {
            if (ComponentChanging != null)
            {
                ComponentChanging(this, new ComponentChangingEventArgs(component, member));
            }
        }

        internal void OnComponentRename(IComponent component, string oldName, string newName)
        {
            if (ComponentRename != null)
            {
                ComponentRename(this, new ComponentRenameEventArgs(component, oldName, newName));
            }
        }
        #endregion

        #region IServiceContainer
        public void AddService(Type serviceType, object serviceInstance)
        {
            _Services_pm.AddService(serviceType, serviceInstance);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            _Services_pm.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            _Services_pm.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            _Services_pm.AddService(serviceType, callback, promote);
        }

        public void RemoveService(Type serviceType)
        {
            _Services_pm.RemoveService(serviceType);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            _Services_pm.RemoveService(serviceType, promote);
        }

        public object GetService(Type serviceType)
        {
            return _Services_pm.GetService(serviceType);
        }
        #endregion

        /// <summary>
        /// Ends one level of the host's depth count when committed or cancelled. The base
        /// DesignerTransaction calls OnCommit or OnCancel at most once, so each transaction lowers
        /// the depth once.
        /// </summary>
        private class HostTransaction : DesignerTransaction
        {
            private Host _Host_pm;

            internal HostTransaction(Host host, string description) : base(description)
            {
                _Host_pm = host;
            }

            protected override void OnCommit()
            {
                // Passes the commit to the host, which reports it only when this closes the
                // outermost transaction.
                _Host_pm.EndTransaction_pm(true);
            }

            protected override void OnCancel()
            {
                _Host_pm.EndTransaction_pm(false);
            }
        }
    }
}
