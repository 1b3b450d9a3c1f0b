/*
 * Shared designer types: the command and layout-change enums with the event args that carry a
 * change kind, small internal enums for mouse state and cross-section corners, a record used while
 * group headers are reordered, and the ordered list of band designers that the panel keeps.
 * DesignerCollection lookups scan that list from the front and return the first match or null.
 * Insert and RemoveAt let the caller keep the list in band order by position.
 */
using System;
using System.Collections;
using DataReports;

namespace DataReports.Design
{
    /// <summary>The commands a host program runs through EndUserDesignerEx.Execute.</summary>
    public enum CommandType
    {
        FileNew, FileOpen, FileSave, FileSaveAs, Delete, Cut, Copy, Paste, ReOrderGroups, SetDataSource, PageSettings,
        ViewReportExplorer, ViewPropertyGrid, ViewGrid, AlignLeft, AlignCenter, AlignRight, AlignTop, AlignMiddle, AlignBottom,
        EqualWidth, EqualHeight, EqualSize, SpaceEqualHorizontal, SpaceIncreaseHorizontal, SpaceDecreaseHorizontal,
        SpaceRemoveHorizontal, SpaceEqualVertical, SpaceIncreaseVertical, SpaceDecreaseVertical, SpaceRemoveVertical,
        CenterHorizontally, CenterVertically, AlignToGrid, SizeToGrid, SendToBack, BringToFront, EditScript
    }

    public enum LayoutChangedType
    {
        ControlAdd, ControlDelete, ControlMove, ControlSize, ControlZOrder, SectionAdd, SectionDelete, GroupReOrder, ReportLoad
    }

    /// <summary>
    /// Read-only carrier of one LayoutChangedType. The kind is fixed when the args are built.
    /// </summary>
    public class LayoutChangedArgs : EventArgs
    {
        private LayoutChangedType _Type_pm;

        public LayoutChangedArgs(LayoutChangedType type)
        {
            _Type_pm = type;
        }

        public LayoutChangedType Type
        {
            get { return _Type_pm; }
        }
    }

    public delegate void LayoutChangedHandler(object sender, LayoutChangedArgs e);

    internal delegate void CollectionChange(int index, object value);

    internal enum MouseState
    {
        Move, Down, DoubleClick
    }

    internal enum CrossSectionVertex_zm
    {
        LeftTop, LeftBottom
    }

    /// <summary>A group header with its target index, or with its footer, while groups are reordered.</summary>
    internal class vsGroupIndex
    {
        private GroupHeader _GH_pm;
        private GroupFooter _GF_pm;
        private int _GHIndex_pm;

        /// <summary>
        /// Reorder form: the header and the position it should move to. The footer stays null.
        /// </summary>
        internal vsGroupIndex(int index, GroupHeader gh)
        {
            _GHIndex_pm = index;
            _GH_pm = gh;
        }

        /// <summary>
        /// Pairing form: a header with its footer. GHIndex stays 0.
        /// </summary>
        internal vsGroupIndex(GroupHeader gh, GroupFooter gf)
        {
            _GH_pm = gh;
            _GF_pm = gf;
        }

        internal GroupHeader GH
        {
            get { return _GH_pm; }
        }

        internal GroupFooter GF
        {
            get { return _GF_pm; }
        }

        internal int GHIndex
        {
            get { return _GHIndex_pm; }
        }
    }

    /// <summary>The panel's band designers, in band order.</summary>
    internal class DesignerCollection : IEnumerable
    {
        private ArrayList _Items_pm = new ArrayList();

        internal int Count
        {
            get { return _Items_pm.Count; }
        }

        /// <summary>
        /// Positional access goes through ArrayList, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal DesignerSection this[int index]
        {
            get { return (DesignerSection)_Items_pm[index]; }
        }

        internal DesignerSection this[string sectionName]
        {
            // Exact, case-sensitive name match. When two designers share a name, the earlier one
            // in band order wins.
            get { return Find_pm(d => d.Name == sectionName); }
        }

        /// <summary>The section's designer, or null when it has none.</summary>
        internal DesignerSection this[Section section]
        {
            get { return Find_pm(d => d.Section == section); }
        }

        /// <summary>
        /// Linear scan in list order that returns the first designer the predicate accepts, or null
        /// when none does or the list is empty.
        /// </summary>
        private DesignerSection Find_pm(Predicate<DesignerSection> match)
        {
            foreach (DesignerSection d in _Items_pm)
            {
                if (match(d))
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Positions are band positions, so inserting at 2 moves the designer that was at 2, and
        /// every later one, up by one.
        /// </summary>
        internal void Insert(int index, DesignerSection d)
        {
            _Items_pm.Insert(index, d);
        }

        internal void RemoveAt(int index)
        {
            _Items_pm.RemoveAt(index);
        }

        internal void Clear()
        {
            _Items_pm.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _Items_pm.GetEnumerator();
        }
    }
}
