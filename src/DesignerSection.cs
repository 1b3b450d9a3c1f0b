/*
 * Lays out and draws one report section in the designer as stacked rectangles: a drag slider and a
 * band header strip on top, then a side ruler beside the body, with a thin horizontal sizer under
 * the body. The constructor derives every rectangle from the top, left, designer width, report
 * width and section height, then renders the ruler and body into two cached bitmaps through DoSide
 * and DoBody. OnPaint only copies those bitmaps and draws the band, so the bitmaps must be rebuilt
 * whenever the section's content or size changes. RaiseMouseEvents turns a point into one event
 * according to the rectangle that holds it, and the resize and scroll methods move or resize the
 * rectangles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using dbATReport = DataReports.obtaDexReport;

namespace DataReports.Design {
		//CLASE ENCARGADA DE CONTROLAR EL DISEÑO DEL REPORTE
	class DesignerSection : IDisposable {

		/// <summary>
		/// Slider hits are reported only when this index is above zero.
		/// </summary>
		private int _Index_pm;
		private Section _Section_pm;
		private dbATReport _report_pm;

		/// <summary>
		/// PaintBand_pm draws dark text only when this equals SystemColors.Control, and
		/// window-coloured text for any other colour.
		/// </summary>
		private Color _BandBackColor_pm;
		private Color _BodyBackColor_pm;

		private Rectangle _BandRect_pm;
		private Rectangle _SliderRect_pm;
		private Rectangle _RulerRect_pm;
		private Rectangle _BodyRect_pm;
		private Rectangle _HSizerRect_pm;

		/// <summary>
		/// Grid step in pixels. For centimetres it is divided by 2.54, so 12 becomes about 4.72.
		/// </summary>
		private int _GridSize_pm;

		private Font _FntRuler_pm;

		private Font _FntBand_pm;

		private Image _SideImg_pm;
		private Image _BodyImg_pm;

		//Cuando agrego una banda de grupo muestra un icono
		private Image _dbIcon_pm;

		public event MouseEventHandler MouseDownBand;
		public event MouseEventHandler MouseMoveBand;
		public event MouseEventHandler MouseMoveRuler;
		public event MouseEventHandler MouseOverHSizer;
		public event MouseEventHandler MouseDownHSizer;
		public event MouseEventHandler MouseOverSlider;
		public event MouseEventHandler MouseDownSlider;
		public event MouseEventHandler MouseMoveBody;
		public event MouseEventHandler MouseDownBody;
		public event MouseEventHandler DoubleClickBody;

		public DesignerSection(int top_pm, int left_pm, int designerwidth_pm,
							   ref dbATReport report_pm, ref Section section_pm, 
		                       ref Font fntRuler_pm, ref Font fntBand_pm, Image dbIcon_pm) {

			_BandBackColor_pm = SystemColors.Control;
			_BodyBackColor_pm = SystemColors.Window;

			_GridSize_pm = 12;
			_FntRuler_pm = fntRuler_pm;

			_FntBand_pm = fntBand_pm;

			_Section_pm = section_pm;
			_report_pm = report_pm;
			// Slider at x 4 (14 wide) and band from x 22, both 20 high at top_pm. The 22-pixel
			// ruler and the body start at the band bottom, and the 4-pixel sizer sits under the
			// body. For example, top 100 and height 80 put the body at y 120–200 and the sizer at
			// 200.
			_BandRect_pm = new Rectangle(22, top_pm, designerwidth_pm, 20);
			_SliderRect_pm = new Rectangle(4, top_pm, 14, 20);
			
			_BodyRect_pm = new Rectangle(left_pm, _BandRect_pm.Bottom, 
								 (int)(report_pm).ReportWidth,   
								 (int)_Section_pm.Height);

			_RulerRect_pm = new Rectangle(0, _BandRect_pm.Bottom, 22, (int)_Section_pm.Height);
			
			_HSizerRect_pm = new Rectangle(22, _BodyRect_pm.Bottom, _BodyRect_pm.Width, 4);

			// The side image is 20 taller than the ruler because DoSide draws the slider box in
			// its top 20 pixels and the ruler below it.
			SetSideImage_pm(_RulerRect_pm.Width, _RulerRect_pm.Height + 20);
			SetBodyImage_pm(_BodyRect_pm.Width, _BodyRect_pm.Height);

			//Cuando agrego una banda de grupo muestra un icono
			if (section_pm.Type == SectionType.GroupHeader) {
				_dbIcon_pm = dbIcon_pm;
			}
			DoSide();
			DoBody();

		}

		public string Name {
			get{return _Section_pm.Name;}
		}

		public int Index {
			get{ return _Index_pm;}
			set{ _Index_pm = value;}
		}

		public int BandWidth{
			set{ _BandRect_pm.Width = value;}
		}

		public int ReportWidth {
			set{ _BodyRect_pm.Width = value;}
		}

		public Color BandBackColor {
			set{ _BandBackColor_pm = value;}
		}

		public int Top{
			get{ return _BandRect_pm.Top;}			
		}

		public int Right {
			get{ return _BodyRect_pm.Right;}
		}

		public int Bottom {
			get{ return _BodyRect_pm.Bottom;}			
		}

		public Section Section {
			get{ return _Section_pm;}
		}

		/// <summary>
		/// Origin of the body. Subtracting it gives section-local coordinates, as PointToSection
		/// does.
		/// </summary>
		public Point TranslatePoint {
			get{ return _BodyRect_pm.Location;}
		}

		public int BodyTop{
			get{ return _BodyRect_pm.Y;}
		}

		public int HSizerTop{
			get{ return _HSizerRect_pm.Y;}
		}

		/// <summary>
		/// Always starts at x 22, even when scrolling moves the body left, so the body never paints
		/// over the ruler. With body X -50 and width 600, the clip spans x 22 to 550.
		/// </summary>
		public Rectangle ClipBody {
			get{
				return new Rectangle(22,_BodyRect_pm.Y,
				                     _BodyRect_pm.Right - 22,
				                      _BodyRect_pm.Height);
			}
		}

		public Rectangle BoundBand {
			get{
				return _BandRect_pm;
			}			
		}

		public Rectangle BoundSection {
			get{
				return new Rectangle(22,_BodyRect_pm.Y,
				                     _BodyRect_pm.Right-22, _BodyRect_pm.Height);
			}			
		}

		/// <summary>
		/// Covers the band plus the body, from x 0, and leaves out the sizer.
		/// </summary>
		public Rectangle Bound {
			get {
				return new Rectangle(0, _BandRect_pm.Y, 
				                     _BandRect_pm.Width, _BodyRect_pm.Height +
				                     _BandRect_pm.Height);
			}
		}

		/// <summary>
		/// The tests run in this order (slider, band, clipped body, ruler, sizer) and the first hit
		/// wins. The ruler raises MouseMoveRuler whatever the state. Body points hidden left of x
		/// 22 fall through to the ruler test.
		/// </summary>
		public bool RaiseMouseEvents(MouseEventArgs e, MouseState MouseState_pm) {

			Point pt_pm = new Point(e.X, e.Y);

			if (_Index_pm > 0 && _SliderRect_pm.Contains(pt_pm)) {

				if (MouseState_pm == MouseState.Move)
					MouseOverSlider(this, e);
				else if (MouseState_pm == MouseState.Down)
					MouseDownSlider(this, e);

				return true;
			} else if (_BandRect_pm.Contains(pt_pm)) {

				if (MouseState_pm == MouseState.Move)
					MouseMoveBand(this, e);
				else if (MouseState_pm == MouseState.Down)
					MouseDownBand(this, e);
				return true;

			} else if (ClipBody.Contains(pt_pm)) {

				if (MouseState_pm == MouseState.Down)
					MouseDownBody(this, e);
				else if (MouseState_pm == MouseState.Move)
					MouseMoveBody(this, e);
				else if (MouseState_pm == MouseState.DoubleClick)
					DoubleClickBody(this, e);

				return true;
			} else if (_RulerRect_pm.Contains(pt_pm)) {
				MouseMoveRuler(this, e);
				return true;
			} else if (_HSizerRect_pm.Contains(pt_pm)) {

				if (MouseState_pm == MouseState.Move)
					MouseOverHSizer(this, e);
				else if (MouseState_pm == MouseState.Down)
					MouseDownHSizer(this, e);

				return true;
			} else {
				return false;
			}

		}

		/// <summary>
		/// Unlike RaiseMouseEvents, this tests the unclipped body rectangle and raises only
		/// MouseMoveBody.
		/// </summary>
		public bool LockedMouseMoveEvent(MouseEventArgs e) {

			if (_BodyRect_pm.Contains(new Point(e.X, e.Y))) {
				MouseMoveBody(this, e);
				return true;
			} else {
				return false;
			}

		}

		#region Pintado de la seccion
		public void OnPaint(Graphics g) {
			PaintSideRuler_pm(g);
			PaintBand_pm(g);
			PaintBody_pm(g);
		}

		private void PaintSideRuler_pm(Graphics g) {

			// The intersected clip is replaced by the saved region after drawing so later painting
			// is not clipped, and the saved region is then disposed.
			Region savedClip_pm = g.Clip;
			Rectangle rect_pm = new Rectangle(0, _SliderRect_pm.Y, 
			                                  _RulerRect_pm.Width, 
			                                  _RulerRect_pm.Height + 20);

			g.SetClip(rect_pm, System.Drawing.Drawing2D.CombineMode.Intersect);

			g.DrawImage(_SideImg_pm, 0, _SliderRect_pm.Y);

			g.Clip = savedClip_pm;
			savedClip_pm.Dispose();

		}



		private void PaintBand_pm(Graphics g) {

			using (Brush brush_pm = new SolidBrush(_BandBackColor_pm)) {
				g.FillRectangle(brush_pm, 22, _BandRect_pm.Y, _BandRect_pm.Width, _BandRect_pm.Height);
			}

			g.DrawLine(SystemPens.GrayText, 22, _BandRect_pm.Y, _BandRect_pm.Right, _BandRect_pm.Y);

			Brush textBrush_pm;
			if (_BandBackColor_pm == SystemColors.Control) {
				textBrush_pm = SystemBrushes.ControlText;
			}
			else {
				textBrush_pm = SystemBrushes.Window;
			}

			if (_dbIcon_pm != null) {
				// The icon pushes the name 20 pixels right and 3 pixels lower.
				g.DrawImage(_dbIcon_pm, 22, _BandRect_pm.Y + 3);
				g.DrawString(_Section_pm.Name, _FntBand_pm, textBrush_pm, 22 + 20, _BandRect_pm.Y + 5);
			} else {
				g.DrawString(_Section_pm.Name, _FntBand_pm, textBrush_pm,
				             22, _BandRect_pm.Y + 2);
			}

		}

		private void PaintBody_pm(Graphics g) {

			Region savedClip_pm = g.Clip;
			g.SetClip(ClipBody, System.Drawing.Drawing2D.CombineMode.Intersect);

			g.DrawImage(_BodyImg_pm, _BodyRect_pm.X, _BodyRect_pm.Y);

			g.Clip = savedClip_pm;
			savedClip_pm.Dispose();

		}
		#endregion

		public void DoSide() {

		/*Borra y dibuja el contenido del SideImage:
			* - La regla de la izquierda
			* - El triangulo de arrastre
			* */
			Graphics g   = Graphics.FromImage(_SideImg_pm);
			// pa1 gives a light top-left edge and pa2 a gray bottom-right edge, making a raised
			// 14x20 box at x 4–17. The ruler column below it is then filled white.
			Point[] pa1  = { new Point(17, 0), new Point(4, 0), new Point(4, 20) };
			Point[] pa2  = { new Point(4, 19), new Point(17, 19), new Point(17, 0) };

			using (Pen pen_pm = new Pen(Color.OldLace))
				g.DrawLines(pen_pm, pa1);

			g.DrawLines(SystemPens.GrayText, pa2);
			g.FillRectangle(SystemBrushes.Window, 4, 20, 14, _RulerRect_pm.Height);

			int q = 1;

			int _SideX = 11;

			int GapUnit_pm = 0;
			// Each step counts one gap. Every 4th gap gets a tick of half-width x, and every 8th
			// gets the number q and resets the count. Inch rulers also get small ticks. With
			// inches the step is 12, so y 68 gets a tick and y 116 gets "1" (8×12 = 96 pixels per
			// number).
			float fGridSize_pm = _GridSize_pm / ((_report_pm.ReportUnits == 
			                                    ReportUnits.cm)? 2.54f : 1.0f);

			int x = (_report_pm.ReportUnits == ReportUnits.cm) ? 1 : 3;
			for (float i = fGridSize_pm + 20.0f; i <= _RulerRect_pm.Height + 20; i += fGridSize_pm) {
				GapUnit_pm++;

				if (GapUnit_pm == 4) {
					g.DrawLine(SystemPens.ControlText, _SideX - x, i, _SideX + x, i);

				} else if (GapUnit_pm == 8) {
					float fontHeight_pm = g.MeasureString(q.ToString(), _FntRuler_pm).Height;
					float fontWidth_pm = g.MeasureString(q.ToString(), _FntRuler_pm).Width;								
					// Dividing the text size by 2.2 roughly centres the number on the tick.
					g.DrawString(q.ToString(), _FntRuler_pm, Brushes.Black,
					             _SideX - (fontWidth_pm / 2.2f),
					             i - (fontHeight_pm / 2.2f));

					q++;
					GapUnit_pm = 0;
				} else if (_report_pm.ReportUnits == ReportUnits.Inch) {

					g.DrawLine(SystemPens.ControlText, _SideX - 1f, i, _SideX + 1f, i);
				}
			}
			g.Dispose();

        }

		public void DoBody(){

			Graphics g           = Graphics.FromImage(_BodyImg_pm);
			System.Drawing.Drawing2D.GraphicsState saveState;

			// Transparent sections are shown on white.
			if (_Section_pm.BackColor == Color.Transparent) {
				using (var fillBackBrush = new SolidBrush(Color.White)) {
					g.FillRectangle(fillBackBrush, 0, 0, _BodyRect_pm.Width, _BodyRect_pm.Height);
				}
			} else {
				using (var fillBackBrush = new SolidBrush(_Section_pm.BackColor)) {
					g.FillRectangle(fillBackBrush, 0, 0, _BodyRect_pm.Width, _BodyRect_pm.Height);
				}
			}
			if (_report_pm.ShowGrid) {
				DrawGrid_pm(g);
			}

			// Save and Restore keep the margin shift (left margin times 96) to the section's own
			// painting. The grid is drawn before it, without the shift.
			saveState = g.Save();
			if (_report_pm.ShowMargin) {
				g.TranslateTransform(_report_pm.Margins.Left * 96f, 0);
			}
			// The section draws its content into the body bitmap, clipped to the whole image.
			_Section_pm.OnPaint_zm(this, new PaintEventArgs(g, new Rectangle(0, 0,
			                                                                _BodyImg_pm.Width,
			                                                                _BodyImg_pm.Height)));						

			g.Restore(saveState);
			g.Dispose();
		}



		private void DrawGrid_pm(Graphics g) {
			//SE CALCULA LA GRILLA EN BASE A PUNTOS
			float fGridSize_pm = _GridSize_pm / ((_report_pm.ReportUnits ==
												ReportUnits.cm) ? 2.54f : 1.0f);
			
			float a = 1.0f / g.DpiX;
			// Rows are spaced half a grid step apart, and j counts rows from 1 to 16.
			float i = fGridSize_pm / 2f;
			int j = 1;
			
			using (Pen gridPen = new Pen(Color.Gray, a)) {
				for (float x = i; x <= _BodyRect_pm.Height; x += i) {

					//PASO CADA 16
					if (j == 16) {
						// Every 16th row gets a full line and the count restarts. For inches, rows
						// are 6 apart, so lines fall every 96 pixels.
						j = 1;
						g.DrawLine(SystemPens.ControlLight, 0, x, _BodyRect_pm.Width, x);

					} else {
						//PASO CADA 8
						if (_report_pm.ReportUnits == ReportUnits.cm) {
						
							//DIBUJO TODA LA HORIZONTAL
							if (j == 8) {
								// Centimetres also get a full line at row 8, about every 18.9
								// pixels.
								g.DrawLine(SystemPens.ControlLight, 0, x, _BodyRect_pm.Width, x);
							}
							
						} else {
							using (SolidBrush fillBackBrush = new SolidBrush(Color.Gray)) {
								// Inch rows that get no line are dotted with 1-pixel points every
								// half step.
								for (float y = i; y <= _BodyRect_pm.Width; y += i) {
									g.FillRectangle(fillBackBrush, y, x, 1, 1);
								}
							}
						}
						j++;
					}
				}							

				//VERTICAL
				i = fGridSize_pm * 4;
				j = 1;
				bool isdib_pm=false;
				// Columns are four grid steps apart and isdib_pm alternates. Centimetres draw
				// every column, inches every second one, so inch lines fall at 96, 192 and so on.
				for (float y = i; y <= _BodyRect_pm.Width; y += i) {
					if (isdib_pm) {
						isdib_pm = false;
						g.DrawLine(SystemPens.ControlLight, y, 0, y, _BodyRect_pm.Height);
					} else {
						isdib_pm = true;
						if (_report_pm.ReportUnits == ReportUnits.cm) {
							g.DrawLine(SystemPens.ControlLight, y, 0, y, _BodyRect_pm.Height);							

						}

					}
				}
			}	
		
		}

		public bool IsMouseOnSection(Point pt_pm) {
			return _BodyRect_pm.Contains(pt_pm);
		}

		public Point PointToSection(int x_pm, int y_pm) {
			// For example, point (150,130) with the body at (22,120) gives (128,10).
			return new Point(x_pm - _BodyRect_pm.X, y_pm - _BodyRect_pm.Y);
		}

		//FUNCIONES PARA REDIMENSIONAMIENTO DE LA SECCION
		public void OnDragHsizerRulerHeight(int bottom_pm) {
			//Metodo para cambiar el tamaño
			//de la altura de la banda de abajo hacia
			//arriba y viceversa.
			_RulerRect_pm.Height = bottom_pm - _RulerRect_pm.Top;
			// Only the ruler and its bitmap follow the drag. The body keeps its height until
			// OnChangedSectionHeight.
			SetSideImage_pm(_RulerRect_pm.Width, _RulerRect_pm.Height + 20);
			DoSide();
		}

		public int OnDragHSizerSliderTop(int top_pm) {
			//Metodo para cambiar el tamaño de la banda
			//de abajo hacia arriba.
			_SliderRect_pm.Y = top_pm;
			// Moves the slider and ruler but keeps the ruler's height, and returns its new bottom.
			// For example, top 200 and height 80 put the ruler at 220 and return 300. Nothing is
			// redrawn here.
			_RulerRect_pm.Y = _SliderRect_pm.Bottom;
			return _RulerRect_pm.Bottom;
		}

		public void OnChangedSectionHeight(bool IsShowGrid_pm) {
			//Metodo para cambiar el tamaño de la altura
			//de la seccion
			_BodyRect_pm.Height = (int)_Section_pm.Height;
			_RulerRect_pm.Height = _BodyRect_pm.Height;
			_HSizerRect_pm.Y = _BodyRect_pm.Bottom;

			SetBodyImage_pm(_BodyImg_pm.Width, _BodyRect_pm.Height);
			DoBody();

			SetSideImage_pm(_SideImg_pm.Width, _RulerRect_pm.Height + 20);
			DoSide();
		}

		public int OnChangedTop(int top_pm) {
			//Metodo para cambiar el grosor y tamaño de la banda
			//de arriba hacia abajo
			_SliderRect_pm.Y = top_pm;
			_BandRect_pm.Y = top_pm;
			_RulerRect_pm.Y = _BandRect_pm.Bottom;
			_BodyRect_pm.Y = _BandRect_pm.Bottom;
			_HSizerRect_pm.Y = _BodyRect_pm.Bottom;
			
			return _BodyRect_pm.Bottom;
		}

		public void OnChangedSectionWidth(int ReportWidth_pm, bool IsShowGrid_pm) {
			//Metodo para cambiar la anchura de la seccion
			_BodyRect_pm.Width = Math.Max(ReportWidth_pm, 1);
			_HSizerRect_pm.Width = _BodyRect_pm.Width;
			SetBodyImage_pm(_BodyRect_pm.Width, _BodyRect_pm.Height);
			DoBody();
		}

		public void OnHScroll(int xscroll_pm) {
			//Metodo para cambiar la posicion sobre el eje x
			//segun el scroll las bandas
			_BodyRect_pm.X = xscroll_pm;
			_HSizerRect_pm.X = xscroll_pm;
		}
		
		#region Funciones de imagenes
		private void SetBodyImage_pm(int width_pm, int height_pm) {
			Image old_pm = _BodyImg_pm;
			// Each side is at least 1 pixel, because Bitmap rejects zero sizes. The old image is
			// disposed only after the new one is assigned.
			_BodyImg_pm = new Bitmap(Math.Max(width_pm, 1), Math.Max(height_pm, 1));
			if (old_pm != null) {
				old_pm.Dispose();
			}
		}

		private void SetSideImage_pm(int width_pm, int height_pm) {
			Image old_pm = _SideImg_pm;
			_SideImg_pm = new Bitmap(Math.Max(width_pm, 1), Math.Max(height_pm, 1));
			if (old_pm != null) {
				old_pm.Dispose();
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Only the two bitmaps created here are released. The fonts and icon passed into the
		/// constructor are left alone.
		/// </summary>
		public void Dispose() {
			_BodyImg_pm.Dispose();
			_SideImg_pm.Dispose();
		}

		#endregion
	}
}
