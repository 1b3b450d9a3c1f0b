/*
 * Ties one component to the designer host: Container and GetService both hand back the host, and
 * DesignMode is always true. The site keeps the component's name. Renames go through
 * Host.IsNameUsed and then Host.OnComponentRename.
 */
using System;
using System.ComponentModel;

namespace DataReports.Design.UserDesigner
{
    /// <summary>Sites a component on the host: its name, and the host's services.</summary>
    internal class Site : ISite
    {
        private Host _Host_pm;
        private IComponent _Component_pm;
        private string _Name_pm;

        internal Site(Host host, IComponent component, string name)
        {
            _Host_pm = host;
            _Component_pm = component;
            _Name_pm = name;
        }

        public IComponent Component
        {
            get { return _Component_pm; }
        }

        public IContainer Container
        {
            get { return _Host_pm; }
        }

        public bool DesignMode
        {
            get { return true; }
        }

        /// <summary>Renaming checks that the name is free, then raises ComponentRename.</summary>
        public string Name
        {
            get { return _Name_pm; }
            set
            {
                // Setting the same name returns early and raises no rename.
                if (value == _Name_pm)
                {
                    return;
                }
                // A null or empty name is rejected. A change that differs only in letter case
                // skips IsNameUsed, so "label1" can become "Label1" without the host's name check.
                if (string.IsNullOrEmpty(value) || (string.Compare(value, _Name_pm, true) != 0 && _Host_pm.IsNameUsed(value)))
                {
                    throw new ArgumentException("The name '" + value + "' is empty or already in use.");
                }
                // The new name is stored before the host is told, so rename handlers already read
                // the new name through Site.Name.
                string oldName = _Name_pm;
                _Name_pm = value;
                _Host_pm.OnComponentRename(_Component_pm, oldName, value);
            }
        }

        public object GetService(Type serviceType)
        {
            return _Host_pm.GetService(serviceType);
        }
    }
}
