using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;

namespace DataReports
{
    /// <summary>Page margins in inches.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Margins
    {
        public float Left { get; set; } = 1f;

        public float Right { get; set; } = 1f;

        public float Top { get; set; } = 1f;

        public float Bottom { get; set; } = 1f;
    }

    /// <summary>The printed page: paper kind or size (inches), orientation and margins.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PageSettings
    {
        public PaperKind PaperKind { get; set; } = PaperKind.Letter;

        public float PaperWidth { get; set; } = 8.5f;

        public float PaperHeight { get; set; } = 11f;

        public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;

        public Margins Margins { get; set; } = new Margins();
    }

    /// <summary>The frame drawn around a control.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Border
    {
        /// <summary>Transparent (the default) draws no frame.</summary>
        public LineStyle LineStyle { get; set; } = LineStyle.Transparent;

        public Color LineColor { get; set; } = Color.Black;

        public float LineWeight { get; set; } = 1f;
    }
}
