using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace DataReports
{
    /// <summary>The base of every report control: geometry in pixels within its section.</summary>
    public abstract class obtaDexControl : obtaDexComponent_zm
    {
        #region Member Variables
        internal static readonly Font _CaptionFont_pm = new Font("Arial", 8f);
        #endregion

        #region Properties
        public abstract ControlType Type { get; }

        [Browsable(false)]
        public Section Parent { get; set; }

        /// <summary>The drawing order within the section (its position in the section's Controls).</summary>
        public int Index { get; set; }

        public virtual float Left { get; set; }

        public virtual float Top { get; set; }

        public virtual float Width { get; set; }

        public virtual float Height { get; set; }

        [Browsable(false)]
        public PointF Location
        {
            get { return new PointF(Left, Top); }
            set
            {
                Left = value.X;
                Top = value.Y;
            }
        }

        [Browsable(false)]
        public SizeF Size
        {
            get { return new SizeF(Width, Height); }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        [Browsable(false)]
        public RectangleF Bounds
        {
            get { return new RectangleF(Left, Top, Width, Height); }
        }

        public string DataField { get; set; } = string.Empty;

        public Border Border { get; set; } = new Border();
        #endregion

        #region Drawing
        /// <summary>Draws the control at its bounds (the section draws the border after it).</summary>
        internal virtual void Draw_zm(Graphics g)
        {
        }

        /// <summary>The first of the texts that is not empty, else the control's name.</summary>
        internal string FirstText_zm(params string[] texts)
        {
            foreach (string t in texts)
            {
                if (!string.IsNullOrEmpty(t))
                {
                    return t;
                }
            }
            return Name;
        }

        /// <summary>A grey frame at the bounds with a caption in its top left corner.</summary>
        internal void DrawFrame_zm(Graphics g, string caption)
        {
            RectangleF r = Bounds;
            g.DrawRectangle(Pens.Gray, r.X, r.Y, r.Width, r.Height);
            DrawText_zm(g, caption, _CaptionFont_pm, Color.Gray, Color.Transparent, ContentAlignment.TopLeft, r);
        }

        internal static void DrawText_zm(Graphics g, string text, Font font, Color foreColor, Color backColor, ContentAlignment align, RectangleF rect)
        {
            if (backColor.A != 0)
            {
                using (SolidBrush back_pm = new SolidBrush(backColor))
                {
                    g.FillRectangle(back_pm, rect);
                }
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // ContentAlignment: bits 0-2 are the top row, 4-6 the middle row, 8-10 the bottom row;
            // the first bit of each row is left, the second center, the third right.
            int a = (int)align;
            using (StringFormat sf = new StringFormat())
            using (SolidBrush fore_pm = new SolidBrush(foreColor))
            {
                sf.Alignment = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
                sf.LineAlignment = a < 0x10 ? StringAlignment.Near : a < 0x100 ? StringAlignment.Center : StringAlignment.Far;
                g.DrawString(text, font, fore_pm, rect, sf);
            }
        }
        #endregion
    }

    /// <summary>The text properties shared by labels, text boxes and check boxes.</summary>
    public abstract class obtaDexTextControl_zm : obtaDexControl
    {
        public string Text { get; set; } = string.Empty;

        public Font TextFont { get; set; } = new Font("Arial", 10f);

        public ContentAlignment TextAlign { get; set; } = ContentAlignment.TopLeft;

        public Color ForeColor { get; set; } = Color.Black;

        public Color BackColor { get; set; } = Color.Transparent;

        /// <summary>The text shown in the designer: the DataField, else the Text (else the Name).</summary>
        internal virtual string DisplayText_zm
        {
            get { return FirstText_zm(DataField, Text); }
        }

        internal override void Draw_zm(Graphics g)
        {
            DrawText_zm(g, DisplayText_zm, TextFont, ForeColor, BackColor, TextAlign, Bounds);
        }
    }

    /// <summary>Shows its Text (its Name while that is empty).</summary>
    public class obtaDexLabel : obtaDexTextControl_zm
    {
        public override ControlType Type { get { return ControlType.Label; } }

        internal override string DisplayText_zm
        {
            get { return FirstText_zm(Text); }
        }
    }

    /// <summary>Shows its DataField (its Text or Name while that is empty).</summary>
    public class obtaDexTextBox : obtaDexTextControl_zm
    {
        public override ControlType Type { get { return ControlType.TextBox; } }
    }

    public class obtaDexCheckBox : obtaDexTextControl_zm
    {
        public override ControlType Type { get { return ControlType.CheckBox; } }

        public bool Checked { get; set; }

        /// <summary>A box at the left, middle, with a tick when Checked; the text to its right.</summary>
        internal override void Draw_zm(Graphics g)
        {
            RectangleF r = Bounds;
            float side = Math.Min(11f, r.Height);
            RectangleF box = new RectangleF(r.X + 1, r.Y + (r.Height - side) / 2, side, side);
            if (BackColor.A != 0)
            {
                using (SolidBrush back_pm = new SolidBrush(BackColor))
                {
                    g.FillRectangle(back_pm, r);
                }
            }
            using (Pen p = new Pen(ForeColor))
            {
                g.DrawRectangle(p, box.X, box.Y, box.Width, box.Height);
                if (Checked)
                {
                    g.DrawLines(p, new PointF[] {
                        new PointF(box.Left + side * 0.2f, box.Top + side * 0.5f),
                        new PointF(box.Left + side * 0.4f, box.Top + side * 0.75f),
                        new PointF(box.Left + side * 0.8f, box.Top + side * 0.25f) });
                }
            }
            RectangleF text = new RectangleF(box.Right + 3, r.Y, Math.Max(0, r.Right - box.Right - 3), r.Height);
            DrawText_zm(g, DisplayText_zm, TextFont, ForeColor, Color.Transparent, TextAlign, text);
        }
    }

    /// <summary>Shows its DataField in a frame.</summary>
    public class obtaDexBarcode : obtaDexControl
    {
        public override ControlType Type { get { return ControlType.Barcode; } }

        internal override void Draw_zm(Graphics g)
        {
            RectangleF r = Bounds;
            g.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
            DrawText_zm(g, FirstText_zm(DataField), _CaptionFont_pm, Color.Black, Color.Transparent, ContentAlignment.MiddleCenter, r);
        }
    }

    /// <summary>
    /// A line from (X1, Y1) to (X2, Y2) in section coordinates; Left/Top/Width/Height are the
    /// rectangle spanning both points, and setting them moves or stretches the points.
    /// </summary>
    public class obtaDexLine : obtaDexControl
    {
        public override ControlType Type { get { return ControlType.Line; } }

        public float X1 { get; set; }

        public float Y1 { get; set; }

        public float X2 { get; set; }

        public float Y2 { get; set; }

        public Color LineColor { get; set; } = Color.Black;

        public LineStyle LineStyle { get; set; } = LineStyle.Solid;

        public float LineWeight { get; set; } = 1f;

        /// <summary>Moves both points horizontally.</summary>
        public override float Left
        {
            get { return Math.Min(X1, X2); }
            set
            {
                float dx = value - Left;
                X1 += dx;
                X2 += dx;
            }
        }

        /// <summary>Moves both points vertically.</summary>
        public override float Top
        {
            get { return Math.Min(Y1, Y2); }
            set
            {
                float dy = value - Top;
                Y1 += dy;
                Y2 += dy;
            }
        }

        /// <summary>Moves the right-hand point.</summary>
        public override float Width
        {
            get { return Math.Abs(X2 - X1); }
            set
            {
                if (X2 >= X1)
                {
                    X2 = X1 + value;
                }
                else
                {
                    X1 = X2 + value;
                }
            }
        }

        /// <summary>Moves the lower point.</summary>
        public override float Height
        {
            get { return Math.Abs(Y2 - Y1); }
            set
            {
                if (Y2 >= Y1)
                {
                    Y2 = Y1 + value;
                }
                else
                {
                    Y1 = Y2 + value;
                }
            }
        }

        internal override void Draw_zm(Graphics g)
        {
            obtaDexGraphics_zm.RenderLine_zm(ref g, X1, Y1, X2, Y2, LineColor, LineStyle, LineWeight);
        }
    }

    public class obtaDexShape : obtaDexControl
    {
        public override ControlType Type { get { return ControlType.Shape; } }

        public ShapeStyle Shape { get; set; } = ShapeStyle.Rectangle;

        public Color BackColor { get; set; } = Color.Transparent;

        public Color LineColor { get; set; } = Color.Black;

        public LineStyle LineStyle { get; set; } = LineStyle.Solid;

        public float LineWeight { get; set; } = 1f;

        internal override void Draw_zm(Graphics g)
        {
            obtaDexGraphics_zm.RenderShape_zm(ref g, Bounds, Shape, BackColor, LineColor, LineStyle, LineWeight);
        }
    }

    public class obtaDexPicture : obtaDexControl
    {
        public override ControlType Type { get { return ControlType.Picture; } }

        public Image Image { get; set; }

        /// <summary>The image scaled to the bounds, or a frame when there is none.</summary>
        internal override void Draw_zm(Graphics g)
        {
            if (Image != null)
            {
                g.DrawImage(Image, Bounds);
            }
            else
            {
                DrawFrame_zm(g, Type.ToString());
            }
        }
    }

    /// <summary>A page break at its Top; it has a default size so that it can be seen and picked.</summary>
    public class obtaDexPageBreak : obtaDexControl
    {
        public obtaDexPageBreak()
        {
            Width = 96f;
            Height = 12f;
        }

        public override ControlType Type { get { return ControlType.PageBreak; } }

        internal override void Draw_zm(Graphics g)
        {
            DrawFrame_zm(g, Type.ToString());
        }
    }

    /// <summary>Rich text, shown as its plain text.</summary>
    public class obtaDexRichText : obtaDexControl
    {
        private static readonly Font _Font_pm = new Font("Arial", 10f);
        private string _RTF_pm = string.Empty;
        private string _PlainText_pm;

        public override ControlType Type { get { return ControlType.RichText; } }

        public string RTF
        {
            get { return _RTF_pm; }
            set
            {
                _RTF_pm = value;
                _PlainText_pm = null;
            }
        }

        internal override void Draw_zm(Graphics g)
        {
            if (_PlainText_pm == null)
            {
                _PlainText_pm = string.Empty;
                if (!string.IsNullOrEmpty(_RTF_pm))
                {
                    using (RichTextBox rtb_pm = new RichTextBox())
                    {
                        rtb_pm.Rtf = _RTF_pm;
                        _PlainText_pm = rtb_pm.Text;
                    }
                }
            }
            DrawText_zm(g, FirstText_zm(_PlainText_pm), _Font_pm, Color.Black, Color.Transparent, ContentAlignment.TopLeft, Bounds);
        }
    }

    public class obtaDexSubReport : obtaDexControl
    {
        public override ControlType Type { get { return ControlType.SubReport; } }

        internal override void Draw_zm(Graphics g)
        {
            DrawFrame_zm(g, Type.ToString());
        }
    }

    /// <summary>A chart control; its chart is a ChartEx component.</summary>
    public class obtaDexChart : obtaDexControl
    {
        public override ControlType Type { get { return ControlType.Chart; } }

        public ChartEx Chart { get; set; }

        /// <summary>The chart drawn at the bounds (Control.DrawToBitmap), or a frame without a chart.</summary>
        internal override void Draw_zm(Graphics g)
        {
            int w = (int)Math.Ceiling(Width);
            int h = (int)Math.Ceiling(Height);
            if (Chart == null || w <= 0 || h <= 0)
            {
                DrawFrame_zm(g, Type.ToString());
                return;
            }
            Chart.Size = new Size(w, h);
            using (Bitmap bmp = new Bitmap(w, h))
            {
                Chart.DrawToBitmap(bmp, new Rectangle(0, 0, w, h));
                g.DrawImage(bmp, Left, Top, w, h);
            }
        }
    }

    /// <summary>The chart of an obtaDexChart.</summary>
    public class ChartEx : Chart
    {
        /// <summary>The report control that holds this chart.</summary>
        [Browsable(false)]
        public new obtaDexChart Parent { get; set; }
    }

    /// <summary>
    /// A control that runs from a point in its start section to a point in its end section; the
    /// designer panel draws it across the sections.
    /// </summary>
    public abstract class CrossSectionControl : obtaDexControl
    {
        public Section StartSection { get; set; }

        public Section EndSection { get; set; }

        public float StartPointX { get; set; }

        public float StartPointY { get; set; }

        public float EndPointX { get; set; }

        public float EndPointY { get; set; }

        public Color LineColor { get; set; } = Color.Black;

        public LineStyle LineStyle { get; set; } = LineStyle.Solid;

        public float LineWeight { get; set; } = 1f;
    }

    public class CrossSectionBox : CrossSectionControl
    {
        public override ControlType Type { get { return ControlType.CrossSectionBox; } }

        public Color BackColor { get; set; } = Color.Transparent;
    }

    public class CrossSectionLine : CrossSectionControl
    {
        public override ControlType Type { get { return ControlType.CrossSectionLine; } }
    }
}
