/*
 * Gives report components a name that follows their designer site, and defines the report's bands
 * as sections that each own a control collection and paint it. obtaDexComponent_zm reads and
 * writes the name through the site while sited, and keeps it in a field otherwise; when the site
 * is removed, it copies the site's name into the field so the name survives. Section passes itself
 * to its control collection at construction. OnPaint_zm draws each control by ascending Index,
 * then frames it when its border is visible. The seven concrete sections differ mainly in the
 * SectionType they report and the constructors they offer.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DataReports
{
    /// <summary>A report component with a name: the site's name when sited, else a stored one.</summary>
    public abstract class obtaDexComponent_zm : Component
    {
        /// <summary>
        /// Used only while unsited; while a site is attached the site's name is the one in force
        /// and this field can be out of date until the Site setter copies it back.
        /// </summary>
        private string _Name_pm;

        /// <summary>The site's name when sited (setting it renames the site), else the stored name.</summary>
        public string Name
        {
            get { return Site != null ? Site.Name : _Name_pm; }
            set
            {
                if (Site != null)
                {
                    Site.Name = value;
                }
                else
                {
                    _Name_pm = value;
                }
            }
        }

        /// <summary>Keeps the site's name when the component is unsited.</summary>
        [Browsable(false)]
        public override ISite Site
        {
            get { return base.Site; }
            set
            {
                // The name is copied before base.Site is cleared, because afterwards the site is
                // gone and its name is lost; swapping one site for another copies nothing.
                if (value == null && base.Site != null)
                {
                    _Name_pm = base.Site.Name;
                }
                base.Site = value;
            }
        }
    }

    /// <summary>A band of the report holding controls.</summary>
    public abstract class Section : obtaDexComponent_zm
    {
        #region Constructors
        /// <summary>
        /// Chains to Section(null), so a section made this way starts with a null name.
        /// </summary>
        protected Section() : this(null)
        {
        }

        protected Section(string name)
        {
            // Site is still null during construction, so the Name setter stores the value in the
            // field.
            Name = name;
            Controls = new obtaDexControlCollection(this);
        }
        #endregion

        #region Properties
        public abstract SectionType Type { get; }

        public float Height { get; set; }

        public Color BackColor { get; set; } = Color.Transparent;

        [Browsable(false)]
        public bool IsDirty { get; set; }

        [Browsable(false)]
        public obtaDexControlCollection Controls { get; }
        #endregion

        /// <summary>
        /// Paints the controls in Index order, each at its bounds and then its border, into e.Graphics.
        /// </summary>
        public void OnPaint_zm(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // OrderBy is a stable sort, so controls with equal Index paint in collection order; a
            // higher Index paints later and so appears on top.
            foreach (obtaDexControl c in Controls.OrderBy(x => x.Index))
            {
                c.Draw_zm(g);
                Border b = c.Border;
                // A null border or a Transparent line style skips the frame; otherwise the frame
                // is drawn after the control, over its content.
                if (b != null && b.LineStyle != LineStyle.Transparent)
                {
                    // g goes by ref, so if RenderShape_zm assigns it, the later controls in this
                    // loop draw with the new reference.
                    obtaDexGraphics_zm.RenderShape_zm(ref g, c.Bounds, ShapeStyle.Rectangle, Color.Transparent, b.LineColor, b.LineStyle, b.LineWeight);
                }
            }
        }
    }

    /// <summary>
    /// Has only the implicit constructor, which runs Section() and leaves the name null;
    /// GroupFooter and ReportFooter work the same way.
    /// </summary>
    public class ReportHeader : Section
    {
        public override SectionType Type { get { return SectionType.ReportHeader; } }
    }

    public class PageHeader : Section
    {
        public PageHeader() { }
        public PageHeader(string name) : base(name) { }
        public override SectionType Type { get { return SectionType.PageHeader; } }
    }

    public class GroupHeader : Section
    {
        public GroupHeader() { }
        public GroupHeader(string name) : base(name) { }
        public override SectionType Type { get { return SectionType.GroupHeader; } }

        /// <summary>The header's position in the report's Sections.</summary>
        public int Index { get; set; }
    }

    public class Detail : Section
    {
        public Detail() { }
        public Detail(string name) : base(name) { }
        public override SectionType Type { get { return SectionType.Detail; } }
    }

    public class GroupFooter : Section
    {
        public override SectionType Type { get { return SectionType.GroupFooter; } }
    }

    public class PageFooter : Section
    {
        public PageFooter() { }
        public PageFooter(string name) : base(name) { }
        public override SectionType Type { get { return SectionType.PageFooter; } }
    }

    public class ReportFooter : Section
    {
        public override SectionType Type { get { return SectionType.ReportFooter; } }
    }
}
