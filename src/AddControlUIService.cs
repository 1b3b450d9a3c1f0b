/*
 * Turns a mouse drag on the report designer surface into a new report control, created inside a
 * designer transaction. Callers set ControlType, StartSection and StartPoint, then set EndPoint,
 * which marks the drag as finished and works out the normalized left, top, width and height.
 * DrawSelection and InvalidUpdate use those bounds to draw and repaint the outline. DoAddControl
 * then creates the component through the IDesignerHost and places it either in the report's
 * cross-section list or in the start section's controls. Reset clears the drag state but keeps the
 * type and the sections.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using EnvDTE;
using System.Reflection;
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Windows.Forms.DataVisualization.Charting;

namespace DataReports.Design
{
	internal class AddControlUIService
	{
		private string _DataField_pm;
		private float _Left_pm;
		private float _Top_pm;
		private float _Width_pm;
		private float _Height_pm;
		private bool _IsAddControl_pm;
		private bool _IsDragging_pm;
		/// <summary>
		/// Set only by the EndPoint setter and cleared by Reset. DoAddControl and DrawSelection do
		/// nothing until it is true.
		/// </summary>
		private bool _IsValidFinish_pm;
		private PointF _StartPoint_pm;
		private PointF _EndPoint_pm;
		private DesignerSection _StartSection_pm;
		private DesignerSection _EndSection_pm;
		private ControlType _Type_pm;
		/// <summary>
		/// Outline rectangle from the previous Invalidate or InvalidUpdate, kept so the area the
		/// old outline covered is repainted along with the new one.
		/// </summary>
		private Rectangle _InvalidRect_pm;
		private DesignerPanel _designerpanel_pm;
		private IDesignerHost _host_pm;
		internal AddControlUIService(DesignerPanel designerpanel_pm, IDesignerHost host_pm)
		{
			_designerpanel_pm = designerpanel_pm;
			_host_pm = host_pm;
		}

		internal ControlType ControlType
		{
			get { return _Type_pm; }
			set { _Type_pm = value; }
		}

		internal bool IsAddControl
		{
			get { return _IsAddControl_pm; }
			set { _IsAddControl_pm = value; }
		}

		internal bool IsDragging
		{
			get { return _IsDragging_pm; }
			set { _IsDragging_pm = value; }
		}

		internal DesignerSection StartSection
		{
			get { return _StartSection_pm; }
			set { _StartSection_pm = value; }
		}

		internal DesignerSection EndSection
		{
			get { return _EndSection_pm; }
			set { _EndSection_pm = value; }
		}

		internal string DataField
		{
			get { return _DataField_pm; }
			set { _DataField_pm = value; }
		}

		internal PointF StartPoint
		{
			get { return _StartPoint_pm; }
			set { _StartPoint_pm = value; }
		}

		internal PointF EndPoint
		{
			get { return _EndPoint_pm; }
			// StartPoint must already be set, because only this setter recomputes the bounds.
			set 
			{ 
				_EndPoint_pm = value; 
				_IsValidFinish_pm = true;
				SetLocationSize_pm();
			}
		}

		/// <summary>
		/// c stays null when no control is made. IsVsInternal_pm becomes false once the transaction
		/// opens and true only after a commit.
		/// </summary>
		internal void DoAddControl(int ReportWidth_pm, string InputName_pm, out obtaDexControl c, ref bool IsVsInternal_pm)
		{
			c = null;
			if (!_IsValidFinish_pm) return;
			if (_Type_pm == ControlType.Line)
			{
				// A line needs two distinct endpoints. Page breaks need no size. Every other type
				// needs a nonzero width and height, so a purely horizontal drag (height 0) adds
				// nothing.
				if (_StartPoint_pm.Equals(_EndPoint_pm)) return;
			}
			else if (_Type_pm != ControlType.PageBreak)
			{
				if (_Width_pm == 0 | _Height_pm == 0) return;
			}
			obtaDexReport r = _designerpanel_pm.Report;
			// When margins are shown, X is shifted by Margins.Left times 96. For example, Left 0.5
			// gives an offset of 48, so a drag starting at X 100 yields Left 52.
			float offsetX = r.ShowMargin ? r.Margins.Left * 96 : 0;
			// If CreateControl_pm returns null, the return leaves this using block without Commit,
			// and disposing an uncommitted DesignerTransaction cancels it.
			using (DesignerTransaction transaction = _host_pm.CreateTransaction("Add-" + _Type_pm.ToString()))
			{
				IsVsInternal_pm = false;
				c = (obtaDexControl)CreateControl_pm();
				if (c == null) return;
				if (_Type_pm == ControlType.CrossSectionBox)
				{
					CrossSectionBox b = (CrossSectionBox)c;
					b.StartSection = _StartSection_pm.Section;
					b.StartPointX = _StartPoint_pm.X;
					b.StartPointY = _StartPoint_pm.Y;
					// Without an end section the box starts and ends in the same section. Copying
					// StartPointX to EndPointX keeps it vertical.
					b.EndSection = _EndSection_pm != null ? _EndSection_pm.Section : b.StartSection;
					b.EndPointX = b.StartPointX;
					b.EndPointY = _EndPoint_pm.Y;
					b.Width = _Width_pm;
					_designerpanel_pm.Report.CrossSectionControls.Add(b);
					transaction.Commit();
					IsVsInternal_pm = true;
				}
				else if (_Type_pm == ControlType.CrossSectionLine)
				{
					CrossSectionLine l = (CrossSectionLine)c;
					l.StartSection = _StartSection_pm.Section;
					l.StartPointX = _StartPoint_pm.X;
					l.StartPointY = _StartPoint_pm.Y;
					l.EndSection = _EndSection_pm != null ? _EndSection_pm.Section : l.StartSection;
					l.EndPointX = l.StartPointX;
					l.EndPointY = _EndPoint_pm.Y;
					_designerpanel_pm.Report.CrossSectionControls.Add(l);
					transaction.Commit();
					IsVsInternal_pm = true;
				}
				else
				{
					if (_Type_pm == ControlType.Line)
					{
						obtaDexLine l = (obtaDexLine)c;
						l.X1 = _StartPoint_pm.X - offsetX;
						l.Y1 = _StartPoint_pm.Y;
						l.X2 = _EndPoint_pm.X - offsetX;
						l.Y2 = _EndPoint_pm.Y;
					}
					else if (_Type_pm == ControlType.PageBreak)
					{
						c.Top = _Top_pm;
					}
					else
					{
						float newLeft = _Left_pm - offsetX;
						c.DataField = _DataField_pm;
						// A negative left, caused by dragging into the margin, is clamped to 0.
						c.Location = new PointF(newLeft < 0 ? 0 : newLeft, _Top_pm);
						c.Size = new SizeF(_Width_pm, _Height_pm);
						if (_Type_pm == ControlType.Chart)
						{
							obtaDexChart chart = (obtaDexChart)c;
							// Charts get a minimum size of 350 by 100, whatever was dragged.
							if (c.Width < 350) c.Width = 350;
							if (c.Height < 100) c.Height = 100;
							ChartEx chartEx = (ChartEx)_host_pm.CreateComponent(typeof(ChartEx));
							// Default area, series and legend are added only when the new ChartEx
							// has neither areas nor series.
							if (chartEx.ChartAreas.Count == 0 && chartEx.Series.Count == 0)
							{
								chartEx.ChartAreas.Add(new ChartArea());
								chartEx.Series.Add(new Series());
								chartEx.Legends.Add(new Legend());
							}
							chart.Chart = chartEx;
							chartEx.Parent = chart;
						}
					}
					// Non-cross-section controls always go into the start section, even when the
					// drag ended in another section.
					Section s = _StartSection_pm.Section;
					c.Parent = s;
					s.Controls.Add(c);
					ForceSectionUpdate(s);
					transaction.Commit();
					IsVsInternal_pm = true;
				}
			}
		}

		private void ForceSectionUpdate(Section s)
		{
			// Writes IsDirty back through its property descriptor instead of the plain setter, so
			// the write passes through the designer's property handling.
			TypeDescriptor.GetProperties(s)["IsDirty"].SetValue(s, s.IsDirty);
		}
		
		/// <summary>
		/// A type not mapped below yields null, which DoAddControl treats as no control.
		/// </summary>
		private IComponent CreateControl_pm()
		{
			if (_Type_pm == ControlType.Label)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexLabel));
            if (_Type_pm == ControlType.TextBox)
                return (IComponent)_host_pm.CreateComponent(typeof(obtaDexTextBox));
			if (_Type_pm == ControlType.Barcode)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexBarcode));
			if (_Type_pm == ControlType.Line)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexLine));
			if (_Type_pm == ControlType.Shape)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexShape));
			if (_Type_pm == ControlType.Picture)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexPicture));
			if (_Type_pm == ControlType.PageBreak)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexPageBreak));
            if (_Type_pm == ControlType.CheckBox)
                return (IComponent)_host_pm.CreateComponent(typeof(obtaDexCheckBox));
            if (_Type_pm == ControlType.RichText)
                return (IComponent)_host_pm.CreateComponent(typeof(obtaDexRichText));
			if (_Type_pm == ControlType.SubReport)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexSubReport));
			if (_Type_pm == ControlType.CrossSectionBox)
				return (IComponent)_host_pm.CreateComponent(typeof(CrossSectionBox));
			if (_Type_pm == ControlType.CrossSectionLine)
				return (IComponent)_host_pm.CreateComponent(typeof(CrossSectionLine));
			if (_Type_pm == ControlType.Chart)
				return (IComponent)_host_pm.CreateComponent(typeof(obtaDexChart));
			return null;
		}

		/// <summary>
		/// Normalizes the bounds for any drag direction: start (100,50) and end (40,80) give Left
		/// 40, Width 60, Top 50, Height 30.
		/// </summary>
		private void SetLocationSize_pm()
		{
			if (_StartPoint_pm.X > _EndPoint_pm.X)
			{
				_Left_pm = _EndPoint_pm.X;
				_Width_pm = _StartPoint_pm.X - _EndPoint_pm.X;
			}
			else
			{
				_Left_pm = _StartPoint_pm.X;
				_Width_pm = _EndPoint_pm.X - _StartPoint_pm.X;
			}
			if (_StartPoint_pm.Y > _EndPoint_pm.Y)
			{
				_Top_pm = _EndPoint_pm.Y;
				_Height_pm = StartPoint.Y - EndPoint.Y;
			}
			else
			{
				_Top_pm = _StartPoint_pm.Y;
				_Height_pm = _EndPoint_pm.Y - _StartPoint_pm.Y;
			}
		}

		internal void DrawSelection(Graphics g)
		{
			// Coordinates are truncated to int for the rectangle. A line is drawn as its real
			// segment rather than as a box.
			if (_IsValidFinish_pm)
			{
				if (_Type_pm == ControlType.Line)
				{
					g.DrawLine(SystemPens.WindowFrame, _StartPoint_pm, _EndPoint_pm);
				}
				else
				{
					using (Pen p = new Pen(Color.FromArgb(200, Color.Black), 2))
					{
						Rectangle r = new Rectangle((int)_Left_pm, (int)_Top_pm, (int)_Width_pm, (int)_Height_pm);
						g.DrawRectangle(p, r);
					}
				}
			}
		}

		internal void Reset()
		{
			_Width_pm = 0;
			_Height_pm = 0;
			_IsAddControl_pm = false;
			_IsDragging_pm = false;
			_IsValidFinish_pm = false;
			_StartPoint_pm = new PointF(0, 0);
			_EndPoint_pm = new PointF(0, 0);
			_DataField_pm = string.Empty;
		}

		internal void Invalidate()
		{
			// Needs StartSection to be set. TranslatePoint moves the section-relative bounds into
			// panel coordinates.
			_InvalidRect_pm = new Rectangle((int)(_Left_pm + _StartSection_pm.TranslatePoint.X),
				(int)(_Top_pm + _StartSection_pm.TranslatePoint.Y), (int)_Width_pm, (int)_Height_pm);
		}

		internal void InvalidUpdate()
		{
			Rectangle r = new Rectangle((int)(_Left_pm + _StartSection_pm.TranslatePoint.X),
				(int)(_Top_pm + _StartSection_pm.TranslatePoint.Y), (int)_Width_pm, (int)_Height_pm);
			// Uses the union of the old and new outlines so shrinking a drag also erases the area
			// left behind. The union is stored for the next call.
			r = Rectangle.Union(r, _InvalidRect_pm);
			_InvalidRect_pm = r;
			// Grows the rectangle by 12 pixels on each side so the 2-pixel pen and nearby pixels
			// are covered, then Update repaints at once.
			r.Inflate(12, 12);
			_designerpanel_pm.Invalidate(r);
			_designerpanel_pm.Update();
		}
	}

	internal class MenuItemEx : MenuItem
	{
		public MenuItemEx(string text, EventHandler onClick)
			: base(text, onClick)
		{
			// Stores the caption in Tag, so handlers can read the item's original text from it.
			this.Tag = text;
		}
	}
}
