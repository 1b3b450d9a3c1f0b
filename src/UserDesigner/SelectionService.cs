/*
 * Tracks the designer host's selected components in one ArrayList and raises SelectionChanging
 * before and SelectionChanged after every SetSelectedComponents call, even one that changes
 * nothing. The constructor subscribes to the host's ComponentRemoved event, so a component the
 * host destroys leaves the selection through the same Remove path and its events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DataReports.Design.UserDesigner
{
    /// <summary>The host's selection: an ordered list whose first item is the primary selection.</summary>
    internal class SelectionService : ISelectionService
    {
        private ArrayList _Selected_pm = new ArrayList();

        public event EventHandler SelectionChanging;
        public event EventHandler SelectionChanged;

        internal SelectionService(Host host)
        {
            host.ComponentRemoved += new ComponentEventHandler(OnComponentRemoved_pm);
        }

        public object PrimarySelection
        {
            get { return _Selected_pm.Count > 0 ? _Selected_pm[0] : null; }
        }

        public int SelectionCount
        {
            get { return _Selected_pm.Count; }
        }

        public bool GetComponentSelected(object component)
        {
            return _Selected_pm.Contains(component);
        }

        public ICollection GetSelectedComponents()
        {
            // ToArray returns a new array, so callers can keep or enumerate it while the selection
            // changes.
            return _Selected_pm.ToArray();
        }

        public void SetSelectedComponents(ICollection components)
        {
            SetSelectedComponents(components, SelectionTypes.Replace);
        }

        /// <summary>
        /// Add, Remove and Toggle do as they say; Click makes the component primary, adding it
        /// when it is not selected; any other type replaces the selection.
        /// </summary>
        public void SetSelectedComponents(ICollection components, SelectionTypes selectionType)
        {
            if (SelectionChanging != null)
            {
                SelectionChanging(this, EventArgs.Empty);
            }
            if (components == null)
            {
                // A null collection counts as empty: with a replacing type this clears the
                // selection, and with any other type nothing changes.
                components = new object[0];
            }
            // A type that sets none of Add, Remove, Toggle or Click, such as Replace or MouseDown,
            // replaces the selection.
            bool replace = (selectionType & (SelectionTypes.Add | SelectionTypes.Remove | SelectionTypes.Toggle | SelectionTypes.Click)) == 0;
            if (replace)
            {
                _Selected_pm.Clear();
            }
            foreach (object c in components)
            {
                // Each component is taken out first, with a note of whether it was in, so it is
                // never listed twice and can be placed again at its new position.
                bool selected = _Selected_pm.Contains(c);
                _Selected_pm.Remove(c);
                if ((selectionType & SelectionTypes.Remove) != 0 || ((selectionType & SelectionTypes.Toggle) != 0 && selected))
                {
                    continue;
                }
                // When replacing, components are appended in the given order; otherwise each one
                // goes to the front, so the last one becomes primary. Example: [A, B] with Add {C,
                // D} gives [C, A, B], then [D, C, A, B].
                _Selected_pm.Insert(replace ? _Selected_pm.Count : 0, c);
            }
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void OnComponentRemoved_pm(object sender, ComponentEventArgs e)
        {
            if (_Selected_pm.Contains(e.Component))
            {
                // This goes through SetSelectedComponents, so selection listeners also see the
                // change events for the removed component.
                SetSelectedComponents(new object[] { e.Component }, SelectionTypes.Remove);
            }
        }
    }
}
