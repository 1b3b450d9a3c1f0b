namespace DataReports
{
    /// <summary>The kind of a report control; the names are also the designer's image keys.</summary>
    public enum ControlType
    {
        Label, TextBox, CheckBox, Barcode, Chart, Picture, RichText, Line, Shape, PageBreak, SubReport,
        CrossSectionBox, CrossSectionLine, Band
    }

    /// <summary>The kind of a report section; the names are also the designer's image keys.</summary>
    public enum SectionType
    {
        ReportHeader, PageHeader, GroupHeader, Detail, GroupFooter, PageFooter, ReportFooter
    }

    /// <summary>The unit of the designer's rulers and grid.</summary>
    public enum ReportUnits
    {
        Inch, cm
    }

    /// <summary>The language of the report's script.</summary>
    public enum ScriptLanguage
    {
        JScript, VB, CSharp
    }

    /// <summary>The outline of a shape.</summary>
    public enum ShapeStyle
    {
        Rectangle, RoundRectangle, Ellipse
    }

    /// <summary>How a line or frame is stroked; the first five match System.Drawing.Drawing2D.DashStyle.</summary>
    public enum LineStyle
    {
        Solid, Dash, Dot, DashDot, DashDotDot, Transparent
    }

    /// <summary>The orientation of the printed page.</summary>
    public enum PageOrientation
    {
        Portrait, Landscape
    }
}
