using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DataReports
{
    /// <summary>The list the report's collections share: its items in order, their count and enumeration.</summary>
    public abstract class obtaDexList_zm<T> : IEnumerable<T> where T : obtaDexComponent_zm
    {
        internal readonly List<T> _List_pm = new List<T>();

        public int Count
        {
            get { return _List_pm.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _List_pm.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The index of the item of that name (ignoring case), or -1.</summary>
        internal int IndexOfName_zm(string name)
        {
            return _List_pm.FindIndex(x => string.Compare(x.Name, name, true) == 0);
        }
    }

    /// <summary>
    /// The sections of a report, in report order. Without an owner it is a plain list (the designer's
    /// scratch lists). The int indexer gives null outside the list.
    /// </summary>
    public class SectionCollection : obtaDexList_zm<Section>
    {
        private readonly obtaDexReport _Owner_pm;

        public SectionCollection()
        {
        }

        internal SectionCollection(obtaDexReport owner)
        {
            _Owner_pm = owner;
        }

        public Section this[int index]
        {
            get { return index >= 0 && index < _List_pm.Count ? _List_pm[index] : null; }
            set { _List_pm[index] = value; }
        }

        /// <summary>The section of that name (ignoring case), or null.</summary>
        public Section this[string name]
        {
            get { return this[IndexOfName_zm(name)]; }
        }

        public void Add(Section s)
        {
            Insert(_List_pm.Count, s);
        }

        /// <summary>An unsited section put into a sited report joins the report's container under its name.</summary>
        public void Insert(int index, Section s)
        {
            _List_pm.Insert(index, s);
            if (_Owner_pm != null && _Owner_pm.Site != null && s.Site == null)
            {
                _Owner_pm.Site.Container.Add(s, s.Name);
            }
        }

        public void RemoveAt(int index)
        {
            _List_pm.RemoveAt(index);
        }

        public void Clear()
        {
            _List_pm.Clear();
        }

        public int IndexOf(Section s)
        {
            return _List_pm.IndexOf(s);
        }

        /// <summary>The index of the first section of that type, or -1.</summary>
        public int IndexOf(SectionType type)
        {
            return _List_pm.FindIndex(s => s.Type == type);
        }

        /// <summary>The first section of that type, or null.</summary>
        public Section GetItem(SectionType type)
        {
            return _List_pm.Find(s => s.Type == type);
        }
    }

    /// <summary>
    /// The controls of a section, in drawing order. When owned by a section, adding sets a control's
    /// Parent (if none) and every change keeps each control's Index equal to its position. Without an
    /// owner it is a plain list (the designer's scratch list).
    /// </summary>
    public class obtaDexControlCollection : obtaDexList_zm<obtaDexControl>
    {
        private readonly Section _Owner_pm;

        public obtaDexControlCollection()
        {
        }

        internal obtaDexControlCollection(Section owner)
        {
            _Owner_pm = owner;
        }

        public obtaDexControl this[int index]
        {
            get { return _List_pm[index]; }
        }

        /// <summary>The control of that name (ignoring case), or null.</summary>
        public obtaDexControl this[string name]
        {
            get
            {
                int i = IndexOf(name);
                return i < 0 ? null : _List_pm[i];
            }
        }

        public void Add(obtaDexControl c)
        {
            Insert(_List_pm.Count, c);
        }

        public void Insert(int index, obtaDexControl c)
        {
            _List_pm.Insert(index, c);
            if (_Owner_pm != null && c.Parent == null)
            {
                c.Parent = _Owner_pm;
            }
            Renumber_pm();
        }

        public void Remove(obtaDexControl c)
        {
            _List_pm.Remove(c);
            Renumber_pm();
        }

        public void Clear()
        {
            _List_pm.Clear();
        }

        public int IndexOf(obtaDexControl c)
        {
            return _List_pm.IndexOf(c);
        }

        /// <summary>The index of the control of that name (ignoring case), or -1.</summary>
        public int IndexOf(string name)
        {
            return IndexOfName_zm(name);
        }

        /// <summary>Reorders the controls by their Index (stable for equal ones).</summary>
        public void SortByIndex()
        {
            List<obtaDexControl> sorted_pm = _List_pm.OrderBy(c => c.Index).ToList();
            _List_pm.Clear();
            _List_pm.AddRange(sorted_pm);
            Renumber_pm();
        }

        private void Renumber_pm()
        {
            if (_Owner_pm != null)
            {
                for (int i = 0; i < _List_pm.Count; i++)
                {
                    _List_pm[i].Index = i;
                }
            }
        }
    }

    /// <summary>The report's controls that span sections.</summary>
    public class CrossSectionControlCollection : obtaDexList_zm<CrossSectionControl>
    {
        public CrossSectionControl this[int index]
        {
            get { return _List_pm[index]; }
        }

        public void Add(CrossSectionControl c)
        {
            _List_pm.Add(c);
        }

        public void Remove(obtaDexControl c)
        {
            _List_pm.Remove(c as CrossSectionControl);
        }

        internal void Clear()
        {
            _List_pm.Clear();
        }
    }
}
