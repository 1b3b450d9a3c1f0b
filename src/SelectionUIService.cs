/*
 * Tracks and edits the set of selected report controls on a designer panel. Clicks, rubber-band
 * rectangles and the OnSelect entry points fill a SelectionCollection of SelectedControl wrappers;
 * each wrapper holds working copies of its control's bounds or line endpoints plus 6x6 sizer
 * buttons. The mouse handlers move or stretch only those working copies, in 6-pixel grid steps,
 * and write the net change to the controls' properties in one DesignerTransaction on mouse up.
 * Moving runs ComponentMouseDown, ComponentMouseMove, ComponentMouseUp; sizing runs the matching
 * SizerButtonMouse calls. State shared across calls is the active DesignerSection, the reference
 * control _SelControl_pm that anchors the align, spacing and z-order commands, and the
 * _DoOnSelect_pm guard that is lowered while this class pushes its own selection to the selection
 * service.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using dbATReport = DataReports.obtaDexReport;
using dbATControl = DataReports.obtaDexControl;
using dbATLine = DataReports.obtaDexLine;
using dbATChart = DataReports.obtaDexChart;

namespace DataReports.Design
{
    /// <summary>
    /// 控件选择类
    /// </summary>
    internal class SelectionUIService
    {
        /// <summary>
        /// Reference control. ControlSelected or the OnSelect handlers set it, and
        /// ComponentMouseDown looks it up. The align, equal-size, spacing and z-order commands use
        /// it as their anchor and return early while it is null.
        /// </summary>
        private dbATControl _SelControl_pm;
        private DesignerSection _DesignSection_pm;
        private Point _DestPoint_pm;
        /// <summary>
        /// Current selection, one SelectedControl per selected control. While _IsSortByIndex_pm is
        /// set, the Inserted handler keeps it ordered by control Index.
        /// </summary>
        private SelectionCollection _SelCollection_pm;
        /// <summary>
        /// When true, every insertion re-sorts the collection by Index. DoSelectBySelRect turns it
        /// off while it adds many controls in a row, so those stay in insertion order.
        /// </summary>
        private bool _IsSortByIndex_pm;
        private DesignerPanel _DesignerPanel_pm;
        private ReportRootDesigner_zm _ReportDesigner_pm;
        /// <summary>
        /// Last snapped pointer position during a move or size drag. Each mouse-move advances it
        /// only by the delta that was accepted, so a step cut short by a clamp is measured again
        /// from the old position on the next event.
        /// </summary>
        private Point _pMouse_pm = new Point();
        /// <summary>
        /// Snapped pointer position of the current mouse-move event. Subtracting _pMouse_pm from it
        /// gives the raw delta before clamping.
        /// </summary>
        private Point _cMouse_pm = new Point();
        /// <summary>
        /// Union of the selection's working rectangles when a move drag starts, or the hit
        /// control's own bounds after HitTestSizer_pm runs with its flag set. ComponentMouseUp
        /// compares it with _cDragLimit_pm to get the net move, and the sizer clamps read its
        /// edges.
        /// </summary>
        private Rectangle _oDragLimit_pm = new Rectangle();
        private Rectangle _pDragLimit_pm = new Rectangle();
        /// <summary>
        /// Moving copy of _oDragLimit_pm. Each accepted drag delta shifts it, and ValidateDrag_pm
        /// keeps its left and top at 0 or more.
        /// </summary>
        private Rectangle _cDragLimit_pm = new Rectangle();
        /// <summary>
        /// Sizer under the pointer, stored by the last SizerButtonMouseMove and read by
        /// SetSizerButtonCursor. It is null when the pointer is over no sizer.
        /// </summary>
        private SizerButton _SizerButton_pm;
        /// <summary>
        /// Guard for the selection handlers. It is set false around the calls that hand this
        /// class's own selection to the selection service, so OnSelectSection_pm and
        /// OnSelectControl skip their work if they are reached during those calls.
        /// </summary>
        private bool _DoOnSelect_pm;
        /// <summary>
        /// Every select entry point sets it and ResetSelection clears it. ResetSelection therefore
        /// clears back to report level at most once per selection change.
        /// </summary>
        private bool _Reset_pm;

        /// <summary>
        /// True from a left-button press on a control, made without Shift, until ComponentMouseUp.
        /// </summary>
        private bool _DragMove_pm;
        private Point _oDragPoint_pm;
        /// <summary>
        /// Shared drag point of a sizer drag. It starts at the corner or endpoint chosen by
        /// SetDragPoint_pm and is moved by the Del*_pm clamps; each SelectedControl adds its own
        /// DragOffset to it.
        /// </summary>
        private Point _cDragPoint_pm;
        /// <summary>
        /// Index of the pressed sizer: 1 to 8 for the box handles in the layout of
        /// SetcSizerLocation, 9 and 10 for the two ends of a line.
        /// </summary>
        private int _cSizerIndex_pm;
        /// <summary>
        /// True from a sizer press with the drag button until SizerButtonMouseUp.
        /// </summary>
        private bool _cSizerDragging_pm;
        /// <summary>
        /// Endpoints of the line whose sizer was last hit. HitTestSizer_pm fills them and
        /// SetDragPoint_pm reads them for indices 9 and 10.
        /// </summary>
        private Point[] _ResizeLine_pm = new Point[2];

        /// <summary>
        /// 构造函数
        /// </summary>
        internal SelectionUIService(DesignerPanel designerpanel_pm, ReportRootDesigner_zm reportdesigner_pm)
        {
            // The guard starts open and sorting by Index starts on. _Reset_pm starts true, so the
            // first ResetSelection call clears the selection.
            _DoOnSelect_pm = true;
            _Reset_pm = true;
            _IsSortByIndex_pm = true;

            _SizerButton_pm = null;
            _DesignerPanel_pm = designerpanel_pm;
            _ReportDesigner_pm = reportdesigner_pm;

            _SelCollection_pm = new SelectionCollection();
            // With this subscription, every Add or Insert on the collection re-sorts it by control
            // Index while _IsSortByIndex_pm is set.
            _SelCollection_pm.Inserted += new CollectionChange(SelCollectionInserted_pm);
        }

        /// <summary>
        /// 当前活动的设计区段
        /// </summary>
        internal DesignerSection DesignSection
        {
            get { return _DesignSection_pm; }
            set
            {
                // Switching to a section with a different Index drops the whole selection first.
                // That repaint uses the old section's ClipBody, because the field still holds the
                // old section at that point. When no section was active, the value is stored
                // without deselecting; a null value while a section is active fails on
                // value.Index.
                if (_DesignSection_pm != null)
                {
                    if (_DesignSection_pm.Index != value.Index)
                    {
                        DeSelectAllSelected(true);
                    }
                }
                _DesignSection_pm = value;
            }
        }

        /// <summary>
        /// 最后一次的选择控件
        /// </summary>
        internal dbATControl ControlSelected
        {
            get { return _SelControl_pm; }
            set { _SelControl_pm = value; }
        }
        /// <summary>
        /// 最后一次的选择区段
        /// </summary>
        internal Section SectionSelected
        {
            get
            {
                // Null whenever no section is active, for example after OnSelectReport or
                // ResetSelection.
                if (_DesignSection_pm != null) return _DesignSection_pm.Section;
                return null;
            }
        }

        internal int ControlCount
        {
            get { return _SelCollection_pm.Count; }
        }
        internal Point DestPoint
        {
            set { _DestPoint_pm = value; }
        }

        /// <summary>
        /// 组件鼠标按下功能
        /// </summary>
        internal void ComponentMouseDown(MouseEventArgs e)
        {
            // 在选择集合中是否存在
            SelectedControl c = GetSelectedControl_pm(_SelControl_pm);
            // GetSelectedControl_pm, called just above, reads _SelControl_pm.Name, so
            // ControlSelected must be set before this call. If the clicked control is already
            // selected, the whole selection is kept so the group can be dragged. Otherwise the
            // control is added with Shift, or replaces the selection without it.
            if (_SelCollection_pm.Count > 0)
            {
                // 不存在 如果是shift+click在当前范围增加
                // 否则全部删除,在当前范围增加
                if (c == null)
                {
                    // The check asks for Shift alone, so Shift together with Ctrl or Alt takes the
                    // replace branch. A null e, meaning a call not made from a mouse event, also
                    // replaces.
                    if (e != null && System.Windows.Forms.Control.ModifierKeys == Keys.Shift)
                    { // shift点击
                        c = AddSelected_pm(_SelControl_pm);
                    }
                    else
                    {
                        DeSelectAllSelected(true);
                        c = AddSelected_pm(_SelControl_pm);
                    }
                }
            }
            else
            {
                // With an empty selection, the clicked control becomes its only member.
                c = AddSelected_pm(_SelControl_pm);
            }

            // 设置选择集合的焦点状态
            OnFocusComponent_pm(c);

            // 更新选择服务
            _DoOnSelect_pm = false;
            // The guard is closed around this call. Selection-service notifications that reach
            // OnSelectControl or OnSelectSection_pm therefore do not clear the collection that was
            // just built.
            UpdateSelService_pm();
            // Reopen the guard. The refresh after SetDragLimit_pm passes true only for
            // cross-section boxes and lines, which are drawn outside a single section body; other
            // controls repaint only the active section's ClipBody.
            _DoOnSelect_pm = true;

            // 设置拖动极限
            SetDragLimit_pm();

            // 刷新
            Invalidate((c == null ? false : (c.Control.Type == ControlType.CrossSectionBox || c.Control.Type == ControlType.CrossSectionLine) ? true : false));

            // 判断是否开始拖动
            if (e != null && e.Button == MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys != Keys.Shift)
            {
                // Start of a move drag. The press point is snapped to the 6-pixel grid relative to
                // the section's TranslatePoint. Example: TranslatePoint.X 10 and e.X 27 give
                // floor(17/6) = 2, so _pMouse_pm.X becomes 10 + 12 = 22.
                _DragMove_pm = true;
                _pMouse_pm.X = _DesignSection_pm.TranslatePoint.X + (int)Math.Floor((double)(e.X - _DesignSection_pm.TranslatePoint.X) / 6) * 6;
                _pMouse_pm.Y = _DesignSection_pm.TranslatePoint.Y + (int)Math.Floor((double)(e.Y - _DesignSection_pm.TranslatePoint.Y) / 6) * 6;
            }
        }

        /// <summary>
        /// 组件鼠标移动
        /// </summary>
        internal void ComponentMouseMove(MouseEventArgs e)
        {
            // Acts only while a move drag is active and the left button is still down. Positions
            // are snapped as in ComponentMouseDown, so dx and dy are multiples of 6 until
            // ValidateDrag_pm cuts them at the left or top edge.
            if (_DragMove_pm && e.Button == MouseButtons.Left)
            {
                _cMouse_pm.Y = _DesignSection_pm.TranslatePoint.Y + (int)Math.Floor((double)(e.Y - _DesignSection_pm.TranslatePoint.Y) / 6) * 6;
                _cMouse_pm.X = _DesignSection_pm.TranslatePoint.X + (int)Math.Floor((double)(e.X - _DesignSection_pm.TranslatePoint.X) / 6) * 6;

                // Example: previous X 22 and current X 40 give dx 18, three grid steps. The
                // working rectangles and the drag limit then shift by the clamped amount.
                int dx = _cMouse_pm.X - _pMouse_pm.X;
                int dy = _cMouse_pm.Y - _pMouse_pm.Y;

                // 对象拖动
                ValidateDrag_pm(ref dx, ref dy);

                // LINE控件
                UpdateResizeRects_pm(dx, dy);

                // Only the accepted delta is added to the previous position and to the drag limit.
                // A clamped remainder is measured again on the next event instead of being lost.
                _pMouse_pm.X += dx;
                _pMouse_pm.Y += dy;
                _cDragLimit_pm.X += dx;
                _cDragLimit_pm.Y += dy;

                // Each step requests the refresh with true, which passes Rectangle.Empty instead
                // of the section ClipBody.
                Invalidate(true);
            }
        }

        /// <summary>
        /// 组件鼠标释放
        /// </summary>
        internal bool ComponentMouseUp()
        {
            // ChangeLocation sets all when a cross-section control was moved, and that widens the
            // final repaint.
            bool all = false;
            bool _doChange_pm = false;
            if (_DragMove_pm)
            {
                // 拖动选择框
                _DragMove_pm = false;
                // The net move is how far the drag-limit rectangle shifted since the press: X
                // going from 30 to 66 gives dx 36. An unchanged rectangle opens no transaction.
                // snapToGrid is false because the deltas come from positions that were already
                // snapped.
                if (_cDragLimit_pm != _oDragLimit_pm)
                {
                    ChangeLocation(_cDragLimit_pm.X - _oDragLimit_pm.X, _cDragLimit_pm.Y - _oDragLimit_pm.Y, false, out all);
                    _doChange_pm = true;
                }

                // LINE控件复位
                ResetResize_pm();

                // 刷新
                Invalidate(all);
                // The working copies were reset from the updated control bounds just above. The
                // panel is told about a move even when the pointer came back to its start point.
                _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
            }
            // True only when ChangeLocation was called for a changed position.
            return _doChange_pm;
        }

        /// <summary>
        /// 更新当前选择的控件装入选择集合
        /// </summary>
        private void OnFocusComponent_pm(SelectedControl selcontrol_pm)
        {
            bool _selected_pm;
            // Marks the sizers of every member whose name matches selcontrol_pm (ignoring case) as
            // selected and clears all the others, so DrawcSizerButton fills exactly those in aqua.
            // With an empty collection nothing is read, so a null argument fails only when members
            // exist.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                _selected_pm = (string.Compare(sc.Control.Name, selcontrol_pm.Control.Name, true) == 0 ? true : false);
                foreach (SizerButton sb in sc.SizerCollection)
                {
                    sb.IsSelected = _selected_pm;
                }
            }
        }

        /// <summary>
        /// 单选当前活动设计区段时调用
        /// </summary>
        internal void OnSelectSection()
        {
            // Does nothing while no section is active.
            if (_DesignSection_pm != null)
            {
                OnSelectSection_pm(_DesignSection_pm.Section, true);
            }
        }
        /// <summary>
        /// 选择指定的区段
        /// </summary>
        internal void OnSelectSection(Section section_pm)
        {
            OnSelectSection_pm(section_pm, true);
        }
        /// <summary>
        /// 选择指定的区段
        /// </summary>
        internal void OnSelectSection(string sectionName_pm)
        {
            // Unlike the other overloads, this one does not change the section or the collection
            // itself. It only hands the found Section to the selection service with Replace. An
            // unknown name does nothing.
            _Reset_pm = true;
            DesignerSection _selDesignSection_pm = _DesignerPanel_pm.SectionDesigners[sectionName_pm];
            if (_selDesignSection_pm != null)
            {
                Section _selSection_pm = _selDesignSection_pm.Section;
                UpdateSelService(new object[] { _selSection_pm }, SelectionTypes.Replace);
            }
        }
        /// <summary>
        /// 选择区段是否发送通知
        /// </summary>
        private void OnSelectSection_pm(Section section_pm, bool invalidate_pm)
        {
            _Reset_pm = true;
            // All work is skipped while the guard is closed, but _Reset_pm is set either way.
            if (_DoOnSelect_pm)
            {
                DesignerCollection sds = _DesignerPanel_pm.SectionDesigners;
                if (section_pm != null)
                {
                    // The field is assigned directly rather than through DesignSection, so the
                    // setter's deselect-and-repaint step does not run; the collection is cleared
                    // further down instead.
                    if (_DesignSection_pm == null || _DesignSection_pm.Section != section_pm)
                    {
                        _DesignSection_pm = sds[section_pm.Name];
                    }
                    foreach (DesignerSection ds in sds)
                    {
                        // Band highlighting compares names case-sensitively. The matching designer
                        // band gets SteelBlue and every other band the system control color.
                        if (string.Compare(ds.Name, section_pm.Name) == 0)
                        {
                            ds.BandBackColor = Color.SteelBlue;
                        }
                        else
                        {
                            ds.BandBackColor = SystemColors.Control;
                        }
                    }
                }
                else
                {
                    // A null section stands for the report itself: no active section, no reference
                    // control, and no highlighted band.
                    _DesignSection_pm = null;
                    _SelControl_pm = null;
                    foreach (DesignerSection ds in sds)
                    {
                        ds.BandBackColor = SystemColors.Control;
                    }
                }
                // Any section or report selection empties the control selection.
                _SelCollection_pm.Clear();
                // OnSelectControl passes false here because it repaints once itself after
                // rebuilding the selection.
                if (invalidate_pm)
                    _DesignerPanel_pm.InvalidateDesigner(Rectangle.Empty);
            }
        }

        /// <summary>
        /// 指定单个控件为激活控件
        /// </summary>
        internal void OnSelectControl(dbATControl control_pm)
        {
            _Reset_pm = true;
            // Ignored while the guard is closed or for a null control, but _Reset_pm is set
            // regardless.
            if (_DoOnSelect_pm && control_pm != null)
            {
                _SelControl_pm = control_pm;
                // A control whose parent is not a Section leaves the active section unchanged.
                if (control_pm.Parent is Section)
                {
                    DesignerSection _designSection_pm = _DesignerPanel_pm.SectionDesigners[((Section)control_pm.Parent).Name];
                    // The field is set first, so OnSelectSection_pm sees the matching section: it
                    // only recolors the bands and clears the collection, without repainting.
                    if (_DesignSection_pm != _designSection_pm)
                    {
                        _DesignSection_pm = _designSection_pm;
                        OnSelectSection_pm(_DesignSection_pm.Section, false);
                    }
                }
                // The selection is replaced by this single control, and its sizers are marked as
                // focused.
                _SelCollection_pm.Clear();
                OnFocusComponent_pm(AddSelected_pm(control_pm));
                _DesignerPanel_pm.InvalidateDesigner(Rectangle.Empty);
            }
        }
        /// <summary>
        /// 指定单个控件为激活控件
        /// </summary>
        internal void OnSelectControl(string sectionName_pm, string controlName_pm)
        {
            _Reset_pm = true;
            // A null name on either side does nothing. The lookups go through the report's
            // Sections and the section's Controls, and the found control is handed to the
            // selection service with Replace rather than selected here.
            if (_DoOnSelect_pm && sectionName_pm != null && controlName_pm != null)
            {
                Section _designSection_pm = ((dbATReport)_ReportDesigner_pm.Report).Sections[sectionName_pm];
                if (_designSection_pm != null)
                {
                    dbATControl _designControl_pm = _designSection_pm.Controls[controlName_pm];
                    if (_designControl_pm != null)
                    {
                        UpdateSelService(new object[] { _designControl_pm }, SelectionTypes.Replace);
                    }
                }
            }
        }

        /// <summary>
        /// 选择报表
        /// </summary>
        internal void OnSelectReport()
        {
            _Reset_pm = true;
            OnSelectSection_pm(null, true);
        }

        /// <summary>
        /// 重置
        /// </summary>
        internal void ResetSelection()
        {
            // One-shot reset: it clears to report level only if some select call has run since the
            // last reset.
            if (_Reset_pm)
            {
                OnSelectSection_pm(null, true);
                _Reset_pm = false;
            }
        }

        /// <summary>
        /// 大小按钮鼠标按下
        /// </summary>
        internal bool SizerButtonMouseDown(object sender_pm, MouseEventArgs e)
        {
            // Requires an active section; without one, no sizer is tested and false is returned.
            if (_DesignSection_pm == null) return false;

            // With its flag set, the hit test also copies the hit control's bounds into
            // _oDragLimit_pm, or a line's endpoints into _ResizeLine_pm. SetDragPoint_pm reads
            // these next.
            SizerButton _hitButton_pm = HitTestSizer_pm(new Point(e.X, e.Y), true);
            if (_hitButton_pm != null)
            {
                _cSizerIndex_pm = _hitButton_pm.Index;
                // Sizing starts only when this button bit is set. Otherwise a sizer hit still
                // returns true, but no drag begins.
                if (((int)e.Button & 0x00100000) > 0)
                {
                    _cSizerDragging_pm = true;
                    // Every selected control records its offset from the shared drag point, so all
                    // members follow the movement of the one pressed handle.
                    SetDragPoint_pm();
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        sc.SetDragOffset(_cSizerIndex_pm, _cDragPoint_pm);
                    }

                    // Snapped start position, computed the same way as in ComponentMouseDown.
                    _pMouse_pm.X = _DesignSection_pm.TranslatePoint.X + (int)Math.Floor((double)(e.X - _DesignSection_pm.TranslatePoint.X) / 6) * 6;
                    _pMouse_pm.Y = _DesignSection_pm.TranslatePoint.Y + (int)Math.Floor((double)(e.Y - _DesignSection_pm.TranslatePoint.Y) / 6) * 6;
                }
                // True tells the caller that a sizer was hit, whether or not a drag started.
                return true;
            }
            return false;
        }
        /// <summary>
        /// 大小按钮鼠标移动
        /// </summary>
        internal bool SizerButtonMouseMove(object sender_pm, MouseEventArgs e)
        {
            // Requires an active section.
            if (_DesignSection_pm == null) return false;

            // Hover test with the flag off, so the drag limits stay untouched. While the pointer
            // is over any sizer, the method returns true and no resizing happens for that event.
            _SizerButton_pm = HitTestSizer_pm(new Point(e.X, e.Y), false);
            if (_SizerButton_pm != null)
            {
                return true;
            }
            else
            {
                // Away from the sizers, a drag in progress turns the snapped pointer delta into a
                // new drag point for the pressed handle.
                if (_cSizerDragging_pm)
                {
                    _cMouse_pm.Y = _DesignSection_pm.TranslatePoint.Y + (int)Math.Floor((double)(e.Y - _DesignSection_pm.TranslatePoint.Y) / 6) * 6;
                    _cMouse_pm.X = _DesignSection_pm.TranslatePoint.X + (int)Math.Floor((double)(e.X - _DesignSection_pm.TranslatePoint.X) / 6) * 6;

                    int dx = _cMouse_pm.X - _pMouse_pm.X;
                    int dy = _cMouse_pm.Y - _pMouse_pm.Y;

                    // LINE控件的大小按钮
                    if (_cSizerIndex_pm == 1)
                    {
                        // Handle 1 (top-left) moves the left and top edges. The others follow
                        // SetcSizerLocation: 2 left middle, 3 bottom-left, 4 bottom middle, 5
                        // bottom-right, 6 right middle, 7 top-right, 8 top middle.
                        DelX1_pm(ref dx);
                        DelY1_pm(ref dy);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 2)
                    {
                        DelX1_pm(ref dx);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 3)
                    {
                        DelX1_pm(ref dx);
                        DelY2_pm(ref dy);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 4)
                    {
                        DelY2_pm(ref dy);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 5)
                    {
                        DelX2_pm(ref dx);
                        DelY2_pm(ref dy);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 6)
                    {
                        DelX2_pm(ref dx);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 7)
                    {
                        DelX2_pm(ref dx);
                        DelY1_pm(ref dy);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 8)
                    {
                        DelY1_pm(ref dy);
                        UpdateResize_pm();
                    }
                    else if (_cSizerIndex_pm == 9 | _cSizerIndex_pm == 10)
                    {
                        // Indices 9 and 10 are the two line endpoints; only a floor of 0 applies
                        // to them.
                        DelLine_pm(ref dx, ref dy);
                        UpdateResize_pm();
                    }

                    // The previous position advances by the possibly reduced delta, so a cancelled
                    // step is taken up again from the old position.
                    _pMouse_pm.X = _pMouse_pm.X + (int)dx;
                    _pMouse_pm.Y = _pMouse_pm.Y + (int)dy;

                    Invalidate(true);
                }
                return false;
            }
        }

        /// <summary>
        /// 大小按钮鼠标释放
        /// </summary>
        internal bool SizerButtonMouseUp()
        {
            // Ends a sizer drag; otherwise false is returned with no change.
            if (_cSizerDragging_pm)
            {
                _cSizerDragging_pm = false;

                if (_oDragPoint_pm != _cDragPoint_pm)
                {
                    // 调整大小
                    using (DesignerTransaction trans = _ReportDesigner_pm.Host.CreateTransaction("Resize-dbATControl"))
                    {
                        // All members commit their working rectangle or line through Resize in a
                        // single transaction, so the whole resize is one designer change.
                        foreach (SelectedControl sc in _SelCollection_pm)
                        {
                            sc.Resize();
                        }

                       	trans.Commit();
                    }

                    _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlSize);
                    Invalidate(true);
                    // True when a resize was committed.
                    return true;
                }
            }
            return false;
        }

        internal void SetSizerButtonCursor()
        {
            // With no sizer under the pointer, the panel cursor is left as it is.
            if (_SizerButton_pm != null)
            {
                _DesignerPanel_pm.Cursor = _SizerButton_pm.Cursor;
            }
        }

        private void DelLine_pm(ref int dx_pm, ref int dy_pm)
        {
            // Keeps a dragged line endpoint at x and y of 0 or more. A step that would cross 0 is
            // cut so it lands on 0, or becomes 0 when the point is already at or below 0. Example:
            // drag point X 4 with dx -6 becomes dx -4.
            int sum = _cDragPoint_pm.X + dx_pm;
            if (sum < 0)
            {
                if (_cDragPoint_pm.X > 0)
                {
                    dx_pm = (int)(0 - _cDragPoint_pm.X);
                }
                else
                {
                    dx_pm = 0;
                }
            }

            sum = _cDragPoint_pm.Y + dy_pm;
            if (sum < 0)
            {
                if (_cDragPoint_pm.Y > 0)
                {
                    dy_pm = (int)(0 - _cDragPoint_pm.Y);
                }
                else
                {
                    dy_pm = 0;
                }
            }
            // Both the clamped deltas and the drag point change, so the caller advances _pMouse_pm
            // by the same amount.
            _cDragPoint_pm.X += (int)dx_pm;
            _cDragPoint_pm.Y += (int)dy_pm;
        }

        private void DelX1_pm(ref int dx_pm)
        {
            // Left edge. It cannot go below 0, and a step past _oDragLimit_pm.Right - 6 is
            // cancelled only once the point is already beyond that value. The per-control DelX1_pm
            // later limits the final rectangle to a width of at least 6.
            int sum = _cDragPoint_pm.X + dx_pm;
            if (sum < 0)
            {
                if (_cDragPoint_pm.X > 0)
                {
                    dx_pm = (int)(0 - _cDragPoint_pm.X);
                }
                else
                {
                    dx_pm = 0;
                }
            }
            else if (sum > _oDragLimit_pm.Right - 6)
            {
                if (_cDragPoint_pm.X > _oDragLimit_pm.Right - 6)
                {
                    dx_pm = 0;
                }
            }
            _cDragPoint_pm.X += (int)dx_pm;
        }
        private void DelY1_pm(ref int dy_pm)
        {
            // Top edge. It is checked only against the bottom minus 6; the per-control DelY1_pm
            // supplies the floor at 0.
            if (_cDragPoint_pm.Y + dy_pm > _oDragLimit_pm.Bottom - 6)
            {
                if (_cDragPoint_pm.Y > _oDragLimit_pm.Bottom - 6)
                {
                    dy_pm = 0;
                }
            }
            _cDragPoint_pm.Y += (int)dy_pm;
        }
        private void DelX2_pm(ref int dx_pm)
        {
            // Right edge. It is checked only against the left plus 6, the minimum width.
            if (_cDragPoint_pm.X + dx_pm < _oDragLimit_pm.X + 6)
            {
                if (_cDragPoint_pm.X < _oDragLimit_pm.X + 6)
                {
                    dx_pm = 0;
                }
            }
            _cDragPoint_pm.X += (int)dx_pm;
        }
        private void DelY2_pm(ref int dy_pm)
        {
            // Bottom edge. It is checked only against the top plus 6, the minimum height.
            if (_cDragPoint_pm.Y + dy_pm < _oDragLimit_pm.Y + 6)
            {
                if (_cDragPoint_pm.Y < _oDragLimit_pm.Y + 6)
                {
                    dy_pm = 0;
                }
            }
            _cDragPoint_pm.Y += (int)dy_pm;
        }

        private void SetDragLimit_pm()
        {
            Rectangle rc;
            // Reads member 0 without a check, so at least one control must be selected. The union
            // covers every working rectangle, using the bounding box of the segment for lines.
            // Example: (10,10,20,20) and (50,5,10,10) give (10,5,50,25). The original, previous
            // and current drag limits all start at this union.
            SelectedControl sc = _SelCollection_pm[0];
            if (sc.Control.Type == ControlType.Line)
            {
                rc = GetLineBoundRect_pm(sc.ResizeLine);
            }
            else
            {
                rc = sc.ResizeRect;
            }
            for (int i = 1; i <= _SelCollection_pm.Count - 1; i++)
            {
                sc = _SelCollection_pm[i];
                if (sc.Control.Type == ControlType.Line)
                {
                    Rectangle tRect_pm = GetLineBoundRect_pm(sc.ResizeLine);
                    rc = Rectangle.Union(rc, tRect_pm);
                }
                else
                {
                    rc = Rectangle.Union(rc, sc.ResizeRect);
                }
            }
            _oDragLimit_pm = rc;
            _pDragLimit_pm = _oDragLimit_pm;
            _cDragLimit_pm = _oDragLimit_pm;
        }

        private Rectangle GetLineBoundRect_pm(Point[] pt_pm)
        {
            // The bounds of a path holding one segment are the rectangle spanned by its two ends,
            // so a horizontal line gives height 0. The using block disposes the path.
            using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
            {
                gp.AddLine(pt_pm[0], pt_pm[1]);
                return Rectangle.Round(gp.GetBounds());
            }
        }
        private void ResetResize_pm()
        {
            // Re-reads every member's bounds into both its working and its original copy.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                sc.ResetResize();
            }
        }
        /// <summary>
        /// Clamps only the left and top of the moving drag limit at 0; right and bottom have no
        /// limit. A step that would cross 0 is cut so it lands on 0. Example: _cDragLimit_pm.X 12
        /// with dx -18 becomes dx -12.
        /// </summary>
        private void ValidateDrag_pm(ref int dx_pm, ref int dy_pm)
        {
            // 左边界
            if (_cDragLimit_pm.X + dx_pm < 0)
            {
                if (_cDragLimit_pm.X > 0)
                {
                    dx_pm = (int)(0 - _cDragLimit_pm.X);
                }
                else
                {
                    dx_pm = 0;
                }
            }
            // 顶部
            if (_cDragLimit_pm.Y + dy_pm < 0)
            {
                if (_cDragLimit_pm.Y > 0)
                {
                    dy_pm = (int)(0 - _cDragLimit_pm.Y);
                }
                else
                {
                    dy_pm = 0;
                }
            }
        }
        private void UpdateResizeRects_pm(int dx_pm, int dy_pm)
        {
            // Shifts every member's working copy by the same delta.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                sc.UpdateResize(dx_pm, dy_pm);
            }
        }
        private void UpdateResize_pm()
        {
            // Passes the shared drag point and the handle index to each member, which derives its
            // own edge from its DragOffset.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                sc.UpdateResize(_cDragPoint_pm, _cSizerIndex_pm);
            }
        }
        private void SetDragPoint_pm()
        {
            // Picks the corner of _oDragLimit_pm that the pressed handle moves: top-left for 1, 2
            // and 8; bottom-left for 3 and 4; bottom-right for 5; top-right for 6 and 7. For 9 and
            // 10 it uses the captured line endpoint itself. Any other index keeps the previous
            // drag point.
            if (_cSizerIndex_pm == 1 | _cSizerIndex_pm == 2 | _cSizerIndex_pm == 8)
            {
                _cDragPoint_pm = new Point(_oDragLimit_pm.X, _oDragLimit_pm.Y);
            }
            else if (_cSizerIndex_pm == 3 | _cSizerIndex_pm == 4)
            {
                _cDragPoint_pm = new Point(_oDragLimit_pm.X, _oDragLimit_pm.Bottom);
            }
            else if (_cSizerIndex_pm == 5)
            {
                _cDragPoint_pm = new Point(_oDragLimit_pm.Right, _oDragLimit_pm.Bottom);
            }
            else if (_cSizerIndex_pm == 6 | _cSizerIndex_pm == 7)
            {
                _cDragPoint_pm = new Point(_oDragLimit_pm.Right, _oDragLimit_pm.Y);
            }
            else if (_cSizerIndex_pm == 9)
            {
                _cDragPoint_pm = new Point(_ResizeLine_pm[0].X, _ResizeLine_pm[0].Y);
            }
            else if (_cSizerIndex_pm == 10)
            {
                _cDragPoint_pm = new Point(_ResizeLine_pm[1].X, _ResizeLine_pm[1].Y);
            }
        }
        /// <summary>
        /// 选择块
        /// </summary>
        internal void DrawSelectionFrame(Graphics g)
        {
            dbATReport report_pm = _ReportDesigner_pm.Report;
            // When margins are shown, Margins.Left times 96, truncated to int, is added to X. For
            // Margins.Left 0.5 that is 48.
            int _iOffset_pm = (((dbATReport)report_pm).ShowMargin ? (int)(((dbATReport)report_pm).Margins.Left * 96) : 0);

            Rectangle scrc = new Rectangle();
            Rectangle scirc = new Rectangle();
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                // The Transform and Clip getters return new objects. They are assigned back and
                // disposed at the end of each pass, so every member starts from the same graphics
                // state.
                Matrix _orgMatrix_pm = g.Transform;
                Region _orgClip_pm = g.Clip;

                if (sc.Control.Type != ControlType.Line)
                {
                    if (sc.Control.Type == ControlType.CrossSectionBox)
                    {
                        CrossSectionBox box_pm = sc.Control as CrossSectionBox;
                        PointF transpoint_pm = PointF.Empty;
                        scrc = Rectangle.Round(_DesignerPanel_pm.GetCrossSectionBoxBound(box_pm, out transpoint_pm));
                        // 限制裁剪区
                        if (_DesignSection_pm != null)
                        {
                            // The body clip applies only when a cross-section control starts and
                            // ends in the same section. A control that spans sections is drawn
                            // without the clip, under a transform that replaces the current one.
                            if (box_pm.StartSection != null && box_pm.StartSection == box_pm.EndSection)
                            {
                                g.SetClip(_DesignSection_pm.ClipBody, CombineMode.Intersect);
                            }
                        }
                        // 平移
                        g.Transform = new Matrix(1, 0, 0, 1, transpoint_pm.X, transpoint_pm.Y);
                    }
                    else if (sc.Control.Type == ControlType.CrossSectionLine)
                    {
                        CrossSectionLine line_pm = sc.Control as CrossSectionLine;
                        PointF transpoint_pm = PointF.Empty;
                        scrc = Rectangle.Round(_DesignerPanel_pm.GetCrossSectionLineBound(line_pm, out transpoint_pm));
                        if (_DesignSection_pm != null)
                        {
                            // 限制裁剪区
                            // 如果是完整的交叉控件
                            if (line_pm.StartSection != null && line_pm.StartSection == line_pm.EndSection)
                            {
                                g.SetClip(_DesignSection_pm.ClipBody, CombineMode.Intersect);
                            }
                        }
                        // 平移
                        g.Transform = new Matrix(1, 0, 0, 1, transpoint_pm.X, transpoint_pm.Y);
                    }
                    else
                    {
                        // Ordinary controls are clipped to the section body and translated by the
                        // section offset, so their bounds are drawn in section coordinates.
                        scrc = Rectangle.Truncate(sc.Control.Bounds);
                        g.SetClip(_DesignSection_pm.ClipBody, CombineMode.Intersect);
                        g.TranslateTransform(_DesignSection_pm.TranslatePoint.X, (float)_DesignSection_pm.TranslatePoint.Y);
                    }

                    // 选择块的范围
                    scrc.X += _iOffset_pm;
                    // The inner rectangle grows by one pixel and the outer one by 6 pixels on
                    // every side, giving a 6-pixel frame. Example: control (10,10,40,20) with no
                    // margin gives inner (10,10,41,21) and outer (4,4,53,33).
                    scrc.Width += 1;
                    scrc.Height += 1;
                    scirc = scrc;
                    scirc.Inflate(6, 6);

                    // 画出选择块
                    ControlPaint.DrawSelectionFrame(g, false, scirc, scrc, SystemColors.Control);
                }
                else
                {
                    // 线条
                    g.SetClip(_DesignSection_pm.ClipBody, CombineMode.Intersect);
                    // Lines get no frame, only their two endpoint sizers, drawn in section
                    // coordinates.
                    g.TranslateTransform(_DesignSection_pm.TranslatePoint.X, (float)_DesignSection_pm.TranslatePoint.Y);
                }

                // 画出大小调整块
                sc.DrawcSizerButton(g);
                // Restore the state saved at the top of this pass before the next member.
                g.Transform = _orgMatrix_pm;
                _orgMatrix_pm.Dispose();
                g.Clip = _orgClip_pm;
                _orgClip_pm.Dispose();
            }
        }
        /// <summary>
        /// 拖动时的选择块
        /// </summary>
        internal void DrawMouseResizeRect(Graphics g)
        {
            // Draws only during a move or sizer drag. The whole graphics state is saved and
            // restored around the loop.
            if (_DragMove_pm | _cSizerDragging_pm)
            {
                dbATReport report_pm = _ReportDesigner_pm.Report;
                GraphicsState _state_pm = g.Save();

                // 如果是level定位, 则选择块要加入left的偏移
                if (((dbATReport)report_pm).ShowMargin)
                {
                    // Same margin offset as in DrawSelectionFrame, applied here as a translation.
                    g.TranslateTransform((float)(int)(((dbATReport)report_pm).Margins.Left * 96), 0);
                }

                using (Pen _redPen_pm = new Pen(Color.Black, 1))
                {
                    // The dashed outlines show where the working copies are, not the controls'
                    // stored bounds.
                    _redPen_pm.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        Matrix _orgMatrix_pm = g.Transform;
                        Region _orgClip_pm = g.Clip;
                        if (sc.Control.Type == ControlType.Line)
                        {
                            g.SetClip(_DesignSection_pm.ClipBody, CombineMode.Intersect);
                            g.TranslateTransform(_DesignSection_pm.TranslatePoint.X, (float)_DesignSection_pm.TranslatePoint.Y);
                            Point[] l = sc.ResizeLine;
                            // Lines show their working endpoints as a solid line instead of a
                            // rectangle.
                            g.DrawLine(SystemPens.WindowFrame, l[0], l[1]);
                        }
                        else if (sc.Control.Type == ControlType.CrossSectionBox || sc.Control.Type == ControlType.CrossSectionLine)
                        {
                            CrossSectionControl ccs_pm = sc.Control as CrossSectionControl;
                            // Cross-section controls replace the whole transform with their own
                            // translation, so the margin translation above does not apply to them.
                            // A cross-section line appears as a vertical segment along the left
                            // side of its working rectangle.
                            g.Transform = new Matrix(1, 0, 0, 1, sc.translatePoint_pm.X, sc.translatePoint_pm.Y);
                            if (sc.Control.Type == ControlType.CrossSectionLine)
                            {
                                Rectangle crc_pm = sc.ResizeRect;
                                g.DrawLine(_redPen_pm, crc_pm.X, crc_pm.Y, crc_pm.X, crc_pm.Bottom);
                            }
                            else
                            {
                                g.DrawRectangle(_redPen_pm, sc.ResizeRect);
                            }
                        }
                        else
                        {
                            g.SetClip(_DesignSection_pm.ClipBody, CombineMode.Intersect);
                            g.TranslateTransform(_DesignSection_pm.TranslatePoint.X, (float)_DesignSection_pm.TranslatePoint.Y);
                            g.DrawRectangle(_redPen_pm, sc.ResizeRect);
                        }
                        // Restore this member's saved transform and clip before the next one.
                        g.Transform = _orgMatrix_pm;
                        _orgMatrix_pm.Dispose();
                        g.Clip = _orgClip_pm;
                        _orgClip_pm.Dispose();
                    }
                }
                g.Restore(_state_pm);
            }
        }

        /// <summary>
        /// 改变位置
        /// </summary>
        internal void ChangeLocation(int dx_pm, int dy_pm, bool snapToGrid_pm, out bool all)
        {
            // A zero offset or an empty selection changes nothing and leaves all false. Otherwise
            // all members move in one transaction, and values are written through property
            // descriptors rather than assigned to the controls directly.
            all = false;
            if ((dx_pm == 0 && dy_pm == 0) || _SelCollection_pm.Count == 0) return;

            using (DesignerTransaction trans = _ReportDesigner_pm.Host.CreateTransaction("Change-dbATControl-Location"))
            {
                foreach (SelectedControl sc in _SelCollection_pm)
                {
                    // Bands take only the vertical delta on Top, with no snapping and no floor.
                    if (sc.Control.Type == ControlType.Band)
                    {
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(sc.Control);
                        properties["Top"].SetValue(sc.Control, sc.Location.Y + dy_pm);
                    }
                    else if (sc.Control.Type == ControlType.Line)
                    {
                        dbATLine l_pm = (dbATLine)sc.Control;
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(l_pm);
                        // Each endpoint coordinate is clamped at 0 on its own. Example: X1 3 and
                        // X2 40 with dx -6 give X1 0 and X2 34.
                        float _x1 = l_pm.X1 + dx_pm;
                        float _y1 = l_pm.Y1 + dy_pm;
                        float _x2 = l_pm.X2 + dx_pm;
                        float _y2 = l_pm.Y2 + dy_pm;
                        properties["X1"].SetValue(l_pm, _x1 > 0 ? _x1 : 0);
                        properties["Y1"].SetValue(l_pm, _y1 > 0 ? _y1 : 0);
                        properties["X2"].SetValue(l_pm, _x2 > 0 ? _x2 : 0);
                        properties["Y2"].SetValue(l_pm, _y2 > 0 ? _y2 : 0);
                    }
                    else if (sc.Control.Type == ControlType.CrossSectionBox || sc.Control.Type == ControlType.CrossSectionLine)
                    {
                        // 设计区域需要重绘
                        all = true;
                        float _startPointX_pm;
                        float _startPointY_pm;
                        float _endPointY_pm;
                        PropertyDescriptorCollection properties;
                        if (sc.Control.Type == ControlType.CrossSectionBox)
                        {
                            CrossSectionBox bound_pm = (CrossSectionBox)sc.Control;
                            _startPointX_pm = bound_pm.StartPointX;
                            _startPointY_pm = bound_pm.StartPointY;
                            _endPointY_pm = bound_pm.EndPointY;
                            properties = TypeDescriptor.GetProperties(bound_pm);
                        }
                        else
                        {
                            CrossSectionLine ccs_pm = (CrossSectionLine)sc.Control;
                            _startPointX_pm = ccs_pm.StartPointX;
                            _startPointY_pm = ccs_pm.StartPointY;
                            _endPointY_pm = ccs_pm.EndPointY;
                            properties = TypeDescriptor.GetProperties(ccs_pm);
                        }

                        // Start and end points move by the same delta, and EndPointX is set to the
                        // same value as StartPointX, so both ends share one X.
                        float newX_pm = _startPointX_pm + dx_pm;
                        float newY_pm = _startPointY_pm + dy_pm;
                        float newEY_pm = _endPointY_pm + dy_pm;

                        // 调整对齐信息
                        if (snapToGrid_pm)
                        {
                            // Snapping truncates toward zero: 17 becomes 12 and 23 becomes 18.
                            newX_pm = ((int)(newX_pm / 6)) * 6;
                            newY_pm = ((int)(newY_pm / 6)) * 6;
                            newEY_pm = ((int)(newEY_pm / 6)) * 6;
                        }

                        // 调整X起点
                        newX_pm = (newX_pm > 0 ? newX_pm : 0);
                        properties["StartPointX"].SetValue(sc.Control, newX_pm);
                        properties["StartPointY"].SetValue(sc.Control, (newY_pm > 0 ? newY_pm : 0));
                        properties["EndPointX"].SetValue(sc.Control, newX_pm);
                        properties["EndPointY"].SetValue(sc.Control, (newEY_pm > 0 ? newEY_pm : 0));
                    }
                    else
                    {
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(sc.Control);
                        // For ordinary controls, the new Left and Top are the wrapper's Location
                        // plus the delta, optionally snapped, then floored at 0.
                        float _left_pm = sc.Location.X + dx_pm;
                        float _top_pm = sc.Location.Y + dy_pm;

                        if (snapToGrid_pm)
                        {
                            _left_pm = ((int)(_left_pm / 6)) * 6;
                            _top_pm = ((int)(_top_pm / 6)) * 6;
                        }

                        properties["Left"].SetValue(sc.Control, _left_pm > 0 ? _left_pm : 0);
                        properties["Top"].SetValue(sc.Control, _top_pm > 0 ? _top_pm : 0);
                    }
                }

                trans.Commit();
            }
        }
        /// <summary>
        /// 改变大小
        /// </summary>
        internal void ResizeSelControl(int dw_pm, int dh_pm, bool snapToGrid_pm, out bool all)
        {
            all = false;
            // A zero change or an empty selection does nothing. Bands and cross-section lines are
            // skipped.
            if ((dw_pm == 0 && dh_pm == 0) || _SelCollection_pm.Count == 0) return;

            using (DesignerTransaction trans = _ReportDesigner_pm.Host.CreateTransaction("Change-dbATControl-Size"))
            {
                foreach (SelectedControl sc in _SelCollection_pm)
                {
                    if (sc.Control.Type == ControlType.Band) continue;

                    if (sc.Control.Type == ControlType.Line)
                    {
                        // Lines take only dw. The endpoint with the larger X moves, and the result
                        // is floored at the other end's X plus 6. Example: X1 10, X2 40, dw -40
                        // gives 0, which is below 16, so X2 becomes 16.
                        if (dw_pm == 0) continue;
                        dbATLine l = (dbATLine)sc.Control;
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(l);
                        string valueName_pm = string.Empty;
                        float newValue_pm = 0;
                        float compareValue_pm = 0;
                        if (l.X2 >= l.X1)
                        {
                            valueName_pm = "X2";
                            newValue_pm = l.X2 + dw_pm;
                            compareValue_pm = l.X1 + 6;
                        }
                        else
                        {
                            valueName_pm = "X1";
                            newValue_pm = l.X1 + dw_pm;
                            compareValue_pm = l.X2 + 6;
                        }
                        properties[valueName_pm].SetValue(l, (newValue_pm > 0 && newValue_pm > compareValue_pm ? newValue_pm : compareValue_pm));
                    }
                    else if (sc.Control.Type == ControlType.CrossSectionLine)
                    {
                        continue;
                    }
                    else
                    {
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(sc.Control);
                        float _width_pm = sc.Size.Width + dw_pm;
                        float _height_pm = sc.Size.Height + dh_pm;

                        // Snapping truncates toward zero, so a width of 40 with dw 5 becomes 45
                        // and then 42.
                        if (snapToGrid_pm)
                        {
                            _width_pm = ((int)(_width_pm / 6)) * 6;
                            _height_pm = ((int)(_height_pm / 6)) * 6;
                        }

                        // Only the requested dimension changes, floored at 6. A width change on a
                        // cross-section box sets all so the caller repaints widely.
                        if (dw_pm != 0)
                        {
                            if (sc.Control.Type == ControlType.CrossSectionBox)
                            {
                                all = true;
                            }
                            properties["Width"].SetValue(sc.Control, (_width_pm > 0 && _width_pm > 6 ? _width_pm : 6));
                        }
                        if (dh_pm != 0)
                        {
                            properties["Height"].SetValue(sc.Control, (_height_pm > 0 && _height_pm > 6 ? _height_pm : 6));
                        }
                    }
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        internal void ResetAll()
        {
            // For use after control bounds changed outside the drag handlers: each member's sizers
            // are moved to the new bounds and its working copies refreshed.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                sc.SetcSizerLocation();
                sc.ResetResize();
            }
       }
        /// <summary>
        /// 重绘当前区段
        /// </summary>
        internal void Invalidate(bool all)
        {
            // False repaints only the active section's body, so it needs an active section; true
            // passes Rectangle.Empty.
            _DesignerPanel_pm.InvalidateDesigner((all ? Rectangle.Empty : _DesignSection_pm.ClipBody));
        }

        /// <summary>
        /// 查找选择集合中符合名称要求的控件
        /// </summary>
        private SelectedControl GetSelectedControl_pm(dbATControl selcontrol_pm)
        {
            // Names are matched ignoring case; the first match wins and null means not selected.
            // selcontrol_pm must not be null while the collection has members.
            foreach (SelectedControl control in _SelCollection_pm)
            {
                if (string.Compare(control.Control.Name, selcontrol_pm.Name, true) == 0)
                {
                    return control;
                }
            }
            return null;
        }
        /// <summary>
        /// 追加选择集合控件
        /// </summary>
        private SelectedControl AddSelected_pm(dbATControl control_pm)
        {
            // The wrapper takes its bounds snapshot and builds its sizers at construction. Add
            // then raises Inserted, which re-sorts by Index while sorting is on. No duplicate
            // check is made here.
            SelectedControl sc = new SelectedControl(control_pm, _ReportDesigner_pm.Report, _DesignerPanel_pm);
            _SelCollection_pm.Add(sc);
            return sc;
        }
        /// <summary>
        /// 清楚所有的选择集合控件
        /// </summary>
        internal void DeSelectAllSelected(bool IsUpdate_pm)
        {
            // Clear raises no Removed event. Passing false skips the repaint and so also works
            // with no active section.
            _SelCollection_pm.Clear();
            if (IsUpdate_pm)
                Invalidate(false);
        }
        /// <summary>
        /// 清除单一控件(使用SelectedControl)
        /// </summary>
        internal void DeSelectSelected(SelectedControl sc_pm)
        {
            // sc_pm must be a member; see SelectionCollection.Remove.
            _SelCollection_pm.Remove(sc_pm);
        }
        /// <summary>
        /// 清除单一控件(使用dbATControl)
        /// </summary>
        internal void DeSelectSelected(dbATControl c_pm)
        {
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                // Compares by reference, not by name.
                if (sc.Control == c_pm)
                {
                    _SelCollection_pm.Remove(sc);
                    // The loop must stop right after Remove, because an ArrayList enumerator
                    // throws on its next step once the list has changed.
                    break;
                }
            }
        }

        /// <summary>
        /// 通过选择框得到选择集合
        /// </summary>
        internal void DoSelectBySelRect(Rectangle SelRect_pm)
        {
            dbATReport report_pm = _ReportDesigner_pm.Report;
            // Requires an active section. Section controls are tested against the rectangle
            // shifted into section coordinates, while cross-section controls are tested against
            // the original panel rectangle. Example: X 150, TranslatePoint.X 20 and a 48 margin
            // offset give 82.
            Rectangle _selRectOrg_pm = SelRect_pm;
            Section _selSection_pm = _DesignSection_pm.Section;
            SelRect_pm.X = SelRect_pm.X - _DesignSection_pm.TranslatePoint.X - (((dbATReport)report_pm).ShowMargin ? (int)(((dbATReport)report_pm).Margins.Left * 96) : 0);
            SelRect_pm.Y = SelRect_pm.Y - _DesignSection_pm.TranslatePoint.Y;

            // Sorting is switched off during the bulk additions. Hits are appended to whatever is
            // already selected, and the collection is not re-sorted after the flag comes back on.
            _IsSortByIndex_pm = false;
            // 查找区段内的控件
            foreach (dbATControl c in _selSection_pm.Controls)
            {
                if (SelRect_pm.IntersectsWith(Rectangle.Round(c.Bounds)))
                {
                    AddSelected_pm(c);
                }
            }

            // 查找穿越区段
            CrossSectionControlCollection ccsc = ((dbATReport)_ReportDesigner_pm.Report).CrossSectionControls;
            // Every cross-section control of the report is tested, whatever sections it spans.
            // Anything that is not a box is treated as a line.
            foreach (dbATControl c in ccsc)
            {
                Rectangle ccrc;
                PointF pf;
                if (c.Type == ControlType.CrossSectionBox)
                {
                    ccrc = Rectangle.Round(_DesignerPanel_pm.GetCrossSectionBoxBound((CrossSectionBox)c, out pf));
                }
                else
                {
                    ccrc = Rectangle.Round(_DesignerPanel_pm.GetCrossSectionLineBound((CrossSectionLine)c, out pf));
                }
                // Adding the returned translation turns the bound into panel coordinates, matching
                // _selRectOrg_pm.
                ccrc.X += (int)pf.X;
                ccrc.Y += (int)pf.Y;
                if (_selRectOrg_pm.IntersectsWith(ccrc))
                {
                    AddSelected_pm(c);
                }
            }

            _IsSortByIndex_pm = true;

            // 通知选择服务
            if (_SelCollection_pm.Count > 0)
            {
                // The first member becomes the reference control and gets the focused sizers.
                _SelControl_pm = _SelCollection_pm[0].Control;
                OnFocusComponent_pm(_SelCollection_pm[0]);

                // 设置拖动极限
                SetDragLimit_pm();

                object[] objs_pm = new object[_SelCollection_pm.Count];
                int i_pm = 0;
                foreach (SelectedControl sc_pm in _SelCollection_pm)
                {
                    objs_pm[i_pm] = sc_pm.Control;
                    i_pm++;
                }
                // The whole list replaces the service's selection while the guard is closed, so
                // OnSelect handlers reached by the call leave the collection as built here.
                _DoOnSelect_pm = false;
                UpdateSelService(objs_pm, SelectionTypes.Replace);
                _DoOnSelect_pm = true;
            }
        }

        /// <summary>
        /// 击中测试某点是否属于大小按钮
        /// </summary>
        private SizerButton HitTestSizer_pm(Point pt, bool flag_pm)
        {
            // Members are tested in collection order, and the first sizer containing the point
            // wins. The point is shifted into each member's coordinates by its translatePoint_pm.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                Point pt1 = new Point(pt.X - (int)sc.translatePoint_pm.X, pt.Y - (int)sc.translatePoint_pm.Y);
                foreach (object o_pm in sc.SizerCollection)
                {
                    SizerButton _sizerButton_pm = (SizerButton)o_pm;
                    if (_sizerButton_pm.GetBounds().Contains(pt1))
                    {
                        if (flag_pm)
                        {
                            // With the flag set, a hit also captures state for the coming drag: a
                            // line's endpoints, or the hit control's own rounded bounds as
                            // _oDragLimit_pm in place of the selection union. Cross-section
                            // controls also refresh translatePoint_pm.
                            if (sc.Control.Type == ControlType.Line)
                            {
                                dbATLine l = (dbATLine)sc.Control;
                                _ResizeLine_pm[0] = new Point((int)l.X1, (int)l.Y1);
                                _ResizeLine_pm[1] = new Point((int)l.X2, (int)l.Y2);
                            }
                            else if (sc.Control.Type == ControlType.CrossSectionBox)
                            {
                                PointF _trans_pm = PointF.Empty;
                                _oDragLimit_pm = Rectangle.Round(_DesignerPanel_pm.GetCrossSectionBoxBound((CrossSectionBox)sc.Control, out _trans_pm));
                                _cDragLimit_pm = _oDragLimit_pm;
                                sc.translatePoint_pm = _trans_pm;
                            }
                            else if (sc.Control.Type == ControlType.CrossSectionLine)
                            {
                                PointF _trans_pm = PointF.Empty;
                                _oDragLimit_pm = Rectangle.Round(_DesignerPanel_pm.GetCrossSectionLineBound((CrossSectionLine)sc.Control, out _trans_pm));
                                _cDragLimit_pm = _oDragLimit_pm;
                                sc.translatePoint_pm = _trans_pm;
                            }
                            else
                            {
                                _oDragLimit_pm = Rectangle.Round(sc.Control.Bounds);
                                _cDragLimit_pm = _oDragLimit_pm;
                            }
                        }
                        return _sizerButton_pm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 修改集合内对象的Border属性
        /// </summary>
        internal void SetBorder(Border border_pm)
        {
            // Writes the same Border value to each member through its property descriptor, then
            // rebuilds the active section's body.
            foreach (SelectedControl sc in _SelCollection_pm)
            {
                PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Border"];
                pd.SetValue(sc.Control, border_pm);
            }

            UpdateBody_pm();
        }
        /// <summary>
        /// 更新
        /// </summary>
        private void UpdateBody_pm()
        {
            // Needs an active section, since DoBody is called on it.
            _DesignSection_pm.DoBody();

            // 强制更新范围
            _DesignerPanel_pm.InvalidateDesigner(Rectangle.Empty);
        }

        /// <summary>
        /// 删除所有选择
        /// </summary>
        internal void DeleteSelection()
        {
            // Requires an active section.
            if (_DesignSection_pm == null) return;

            dbATControl c = null;
            // The selection service is pointed at the section before the controls are destroyed.
            // The guard is closed so that a notification reaching OnSelectSection_pm does not
            // clear the collection that the loop below still reads.
            _DoOnSelect_pm = false;
            UpdateSelService(new object[] { _DesignSection_pm.Section }, SelectionTypes.Replace);
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                using (DesignerTransaction trans = host.CreateTransaction("Delete-dbATControls"))
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        c = sc.Control;
                        host.DestroyComponent(c);
                        // A chart's separate Chart component, when present, is destroyed along
                        // with it.
                        if (c.Type == ControlType.Chart)
                        {
                            dbATChart chart = (dbATChart)c;
                            if (chart.Chart != null)
                                host.DestroyComponent(chart.Chart);
                        }
                    }
                    // Cleared inside the transaction, after every member was destroyed.
                    _SelCollection_pm.Clear();
                    trans.Commit();
                }
            }
            // The guard reopens even when no host is available.
            _DoOnSelect_pm = true;
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlDelete);
        }
        /// <summary>
        /// 复制所有选择
        /// </summary>
        internal void CopySelection()
        {
            // Nothing is copied without an active section or with an empty selection.
            if (_DesignSection_pm == null || _SelCollection_pm.Count == 0) return;
            
            ArrayList c_coll_pm = new ArrayList();

            foreach (SelectedControl sc in _SelCollection_pm)
            {
                c_coll_pm.Add(sc.Control);
            }

            // The designer serialization service produces the payload, and BinaryFormatter writes
            // it into a memory stream.
            IDesignerSerializationService sz_pm = (IDesignerSerializationService)_ReportDesigner_pm.Host.GetService(typeof(IDesignerSerializationService));
            if (sz_pm != null && c_coll_pm.Count > 0)
            {
                Cursor _orgCursor_pm = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    if (sz_pm != null)
                    {
                        object _serializationData_pm = sz_pm.Serialize(c_coll_pm);
                        Stream _streamData_pm = new MemoryStream();
                        BinaryFormatter _binFormatter_pm = new BinaryFormatter();
                        _binFormatter_pm.Serialize(_streamData_pm, _serializationData_pm);
                        // Rewound so the stream is read from its start.
                        _streamData_pm.Seek(0, SeekOrigin.Begin);
                        // Stored under the custom clipboard format that PasteSelection reads back.
                        IDataObject _dataObject_pm = new DataObject("OBTADEX_CONTROLCOMPONENTS", _streamData_pm);
                        Clipboard.SetDataObject(_dataObject_pm);
                    }
                }
                finally
                {
                    // The previous cursor comes back even when serialization throws.
                    Cursor.Current = _orgCursor_pm;
                }
            }
        }
        /// <summary>
        /// 剪切所有选择
        /// </summary>
        internal void CutSelection()
        {
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null && _SelCollection_pm.Count > 0)
            {
                // Copy and delete run inside one outer transaction; DeleteSelection opens its own
                // nested one. This needs a host and at least one member, and DeleteSelection still
                // returns early without an active section.
                using (DesignerTransaction trans = host.CreateTransaction("Cut-dbATControls"))
                {
                    CopySelection();
                    DeleteSelection();
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// 粘贴选择
        /// </summary>
        internal void PasteSelection()
        {
            // Requires an active section.
            if (_DesignSection_pm == null) return;

            IDesignerHost host = _ReportDesigner_pm.Host;
            // The transaction commits only when a stream in the custom format was found. On every
            // other path it is disposed without Commit, and if deserialization throws,
            // OnLayoutChanged is not reached.
            using (DesignerTransaction trans = host.CreateTransaction("Paste-dbATControls"))
            {
                IDesignerSerializationService sz_pm = (IDesignerSerializationService)_ReportDesigner_pm.Host.GetService(typeof(IDesignerSerializationService));
                if (sz_pm != null)
                {
                    // Clipboard contents.
                    IDataObject _dataObject_pm = Clipboard.GetDataObject();

                    if (_dataObject_pm != null)
                    {
                        object _oSerializedObject_pm = _dataObject_pm.GetData("OBTADEX_CONTROLCOMPONENTS");
                        // Data stored under the format that is not a Stream is ignored.
                        if (_oSerializedObject_pm is Stream)
                        {
                            Section _des_sel_Section_pm = _DesignSection_pm.Section;
                            BinaryFormatter _sf_pm = new BinaryFormatter();
                            _sf_pm.Binder = new ClipboardBinder();
                            ((Stream)_oSerializedObject_pm).Seek(0, SeekOrigin.Begin);
                            object _sd_pm = _sf_pm.Deserialize((Stream)_oSerializedObject_pm);
                            ICollection objs = sz_pm.Deserialize(_sd_pm);

                            // add it.
                            if (objs != null)
                            {
                                foreach (Object obj in objs)
                                {
                                    if (obj is dbATControl) 
                                    {
                                        // Each pasted control is re-parented to the active section
                                        // before it is added to the host container. Objects of
                                        // other types in the payload are skipped.
                                        TypeDescriptor.GetProperties(obj)["Parent"].SetValue(obj, _des_sel_Section_pm);
                                        host.Container.Add((IComponent)obj);
                                    }
                                }
                                // Runs once after all pasted controls were added.
                                ForceSectionUpdate(_des_sel_Section_pm);
                            }
                            trans.Commit();
                        }
                    }
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlAdd);
        }

        private void ForceSectionUpdate(Section s)
        {
            // Writes IsDirty back with its current value through the property descriptor, so the
            // section receives a property set without any change of value.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(s)["IsDirty"];
            pd.SetValue(s, s.IsDirty);
        }

        #region 对齐菜单
        /// <summary>
        /// 左对齐
        /// </summary>
        internal void AlignLeft()
        {
            // Needs two or more members and a reference control. The reference keeps its place,
            // and every other member except bands and lines takes its Left. Names are compared
            // case-sensitively here, unlike the case-insensitive lookups elsewhere.
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            float valueOrg_pm = _SelControl_pm.Left;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                // The manual Dispose in finally works like a using block: a DesignerTransaction
                // disposed before Commit is cancelled.
                DesignerTransaction trans = host.CreateTransaction("AlignLeft-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Left"];
                            // The reference Left is copied as it is, with no floor.
                            pd.SetValue(sc.Control, valueOrg_pm);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }

            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 中对齐
        /// </summary>
        internal void AlignCenter()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            // Each member's center is moved to the reference center. Example: reference Left 10,
            // Width 100 gives 60; a member at Left 200, Width 40 has center 220, so it shifts -160
            // to Left 40. Results below 0 become 0.
            float valueOrg_pm = _SelControl_pm.Left + _SelControl_pm.Width / 2;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("AlignCenter-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            float _switchvalue_pm = valueOrg_pm - (sc.Control.Left + sc.Control.Width / 2);
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Left"];
                            pd.SetValue(sc.Control, Math.Max(sc.Control.Left + _switchvalue_pm, 0));
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 右对齐
        /// </summary>
        internal void AlignRight()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            // Right edges are matched. Example: reference right edge 110; a member at Left 20,
            // Width 30 ends at 50, so it shifts 60 to Left 80. Results are floored at 0.
            float valueOrg_pm = _SelControl_pm.Left + _SelControl_pm.Width;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("AlignRight-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            float _switchvalue_pm = valueOrg_pm - (sc.Control.Left + sc.Control.Width);
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Left"];
                            pd.SetValue(sc.Control, Math.Max(sc.Control.Left + _switchvalue_pm, 0));
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 顶部对齐
        /// </summary>
        internal void AlignTop()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            // Vertical counterpart of AlignLeft: the reference Top is copied to every other member
            // that is not a band or line.
            float valueOrg_pm = _SelControl_pm.Top;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("AlignTop-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Top"];
                            pd.SetValue(sc.Control, valueOrg_pm);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 中间对齐
        /// </summary>
        internal void AlignMiddle()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            // Vertical centers are matched as in AlignCenter, floored at 0.
            float valueOrg_pm = _SelControl_pm.Top + _SelControl_pm.Height / 2;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("AlignMiddle-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            float _switchvalue_pm = valueOrg_pm - (sc.Control.Top + sc.Control.Height / 2);
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Top"];
                            pd.SetValue(sc.Control, Math.Max(sc.Control.Top + _switchvalue_pm, 0));
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 底部对齐
        /// </summary>
        internal void AlignBottom()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            // Bottom edges are matched as in AlignRight, using Top and Height, floored at 0.
            float valueOrg_pm = _SelControl_pm.Top + _SelControl_pm.Height;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("AlignBottom-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            float _switchvalue_pm = valueOrg_pm - (sc.Control.Top + sc.Control.Height);
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Top"];
                            pd.SetValue(sc.Control, Math.Max(sc.Control.Top + _switchvalue_pm, 0));
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 相同为宽度
        /// </summary>
        internal void EqualWidth()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            float _widthNow_pm;
            // A line or band as reference makes the command do nothing. Members that are bands or
            // lines are skipped, and no minimum width is applied.
            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            _widthNow_pm = _SelControl_pm.Width;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("EqualWidth-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Width"];
                            pd.SetValue(sc.Control, _widthNow_pm);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlSize);
        }
        /// <summary>
        /// 相同为高度
        /// </summary>
        internal void EqualHeight()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            float _heightNow_pm;
            // Same rules as EqualWidth, applied to Height.
            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            _heightNow_pm = _SelControl_pm.Height;

            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("EqualHeight-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(sc.Control)["Height"];
                            pd.SetValue(sc.Control, _heightNow_pm);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }

            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlSize);
        }
        /// <summary>
        /// 相同大小
        /// </summary>
        internal void EqualSize()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            SizeF _originalSize_pm;
            // Same rules as EqualWidth; both Width and Height are copied from the reference Size.
            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            _originalSize_pm = _SelControl_pm.Size;

            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("EqualSize-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;

                        if (string.Compare(_SelControl_pm.Name, sc.Control.Name) != 0)
                        {
                            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(sc.Control);
                            properties["Width"].SetValue(sc.Control, _originalSize_pm.Width);
                            properties["Height"].SetValue(sc.Control, _originalSize_pm.Height);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }

            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlSize);
        }
        #endregion

        #region 间距菜单
        /// <summary>
        /// 水平间隔(以控件实际宽度重新计算间距)
        /// </summary>
        internal void SpaceEqualHorizontal()
        {
            // Needs three or more members and no reference control.
            if (_SelCollection_pm.Count < 3) return;

            int i = 0;
            float _width_pm = 0;
            float _switch_left_pm = 0;
            RectangleF _innerpath_pm;
            ControlType _type_pm;
            using (System.Drawing.Drawing2D.GraphicsPath _pathbounds_pm = new System.Drawing.Drawing2D.GraphicsPath())
            {
                // Sorting by Left makes the leftmost eligible control the fixed starting point.
                _SelCollection_pm.SortByLeft();

                foreach (SelectedControl sc in _SelCollection_pm)
                {
                    _type_pm = sc.Control.Type;
                    if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                    _innerpath_pm = sc.Control.Bounds;
                    _pathbounds_pm.AddRectangle(_innerpath_pm);
                    _width_pm += _innerpath_pm.Width;
                    i++;
                }

                // Free space is the union's width minus the summed widths. Zero or less, as with
                // overlapping or touching controls, leaves everything in place.
                _width_pm = _pathbounds_pm.GetBounds().Width - _width_pm;
                if (_width_pm <= 0) return;

                // Example: Lefts 0, 50 and 200, each Width 20: the union is 220 wide, widths sum
                // to 60, and the gap is 160 / 2 = 80.
                _width_pm = _width_pm / (i - 1);
                i = 0;

                IDesignerHost host = _ReportDesigner_pm.Host;
                if (host != null)
                {
                    using (DesignerTransaction trans = host.CreateTransaction("SpaceEqualHorizontal-dbATControls"))
                    {
                        foreach (SelectedControl sc in _SelCollection_pm)
                        {
                            _type_pm = sc.Control.Type;
                            if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                            // The first eligible control stays put. Each next one is placed one
                            // gap after the previous right edge, read back after the write; the
                            // example gives Lefts 100 and 200.
                            if (i == 0)
                            {
                                _switch_left_pm = sc.Control.Left + sc.Control.Width;
                                i = 1;
                            }
                            else
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, _switch_left_pm + _width_pm);
                                _switch_left_pm = sc.Control.Left + sc.Control.Width;
                            }
                        }
                        trans.Commit();
                    }
                }
                // Index order is restored after the spacing pass.
                _SelCollection_pm.SortByIndex();
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 水平增加间距
        /// </summary>
        internal void SpaceIncreaseHorizontal()
        {
            if (_SelCollection_pm.Count < 3 | _SelControl_pm == null) return;

            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            int i = 0;
            // Sorted by Left, so the members before the reference are those further left.
            _SelCollection_pm.SortByLeft();

            ControlType _type_pm;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SpaceIncreaseHorizontal-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        // i counts every visited position, including skipped bands and lines, so
                        // after the break it is the position just after the reference. Members
                        // before the reference move 12 left, floored at 0. If the reference is not
                        // a member, i reaches Count and the second loop does nothing.
                        i++;
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        if (string.Compare(sc.Control.Name, _SelControl_pm.Name) == 0) break;
                        TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, Math.Max(sc.Control.Left - 12, 0));
                    }
                    // Members after the reference move 12 right, so the gap on each side of the
                    // reference grows by 12 while the reference stays.
                    for (int x = i; x < _SelCollection_pm.Count; x++)
                    {
                        SelectedControl sc = _SelCollection_pm[x];
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, sc.Control.Left + 12);
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 水平降低间距
        /// </summary>
        internal void SpaceDecreaseHorizontal()
        {
            if (_SelCollection_pm.Count < 3 | _SelControl_pm == null) return;

            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            int i = 0;
            _SelCollection_pm.SortByLeft();

            float _right_pm;
            ControlType _type_pm;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SpaceDecreaseHorizontal-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        i++;
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        _right_pm = sc.Control.Left + sc.Control.Width;
                        // Names are compared with ==, an exact match.
                        if (sc.Control.Name == _SelControl_pm.Name) break;

                        // A member ending before the reference's Left moves 12 right, or just far
                        // enough to touch it when the gap is under 12. Example: right edge 95,
                        // reference Left 100, so it moves 5. Members that overlap the reference
                        // stay.
                        if (_right_pm < _SelControl_pm.Left)
                        {
                            if (_right_pm + 12 > _SelControl_pm.Left)
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, sc.Control.Left + (_SelControl_pm.Left - _right_pm));
                            }
                            else
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, sc.Control.Left + 12);
                            }
                        }
                    }
                    _right_pm = _SelControl_pm.Left + _SelControl_pm.Width;
                    // Members starting after the reference's right edge move 12 left, or only to
                    // that edge when closer. Every distance is measured to the reference, not to a
                    // neighbor.
                    for (int x = i; x < _SelCollection_pm.Count; x++)
                    {
                        SelectedControl sc = _SelCollection_pm[x];
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        if (sc.Control.Left > _right_pm)
                        {
                            if (sc.Control.Left - 12 < _right_pm)
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, _right_pm);
                            }
                            else
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, sc.Control.Left - 12);
                            }
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 水平清除间距
        /// </summary>
        internal void SpaceRemoveHorizontal()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            // The reference must be a member. Its position is looked up again after sorting by
            // Left.
            int _index_pm = _SelCollection_pm.IndexOf(_SelControl_pm.Name);
            if (_index_pm == -1) return;

            _SelCollection_pm.SortByLeft();
            _index_pm = _SelCollection_pm.IndexOf(_SelControl_pm.Name);

            float _right_pm;
            ControlType _type_pm;
            SelectedControl sc_cur_pm, sc_prev_pm;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SpaceRemoveHorizontal-dbATControls");
                try
                {
                    // Walks leftward from the reference. Each member moves so its right edge meets
                    // the Left of its right-hand neighbor, which was already moved, packing the
                    // row against the reference. Overlaps stay as they are, and a skipped band or
                    // line keeps its place but still acts as the neighbor.
                    for (int i = _index_pm - 1; i >= 0; i--)
                    {
                        sc_cur_pm = _SelCollection_pm[i];
                        sc_prev_pm = _SelCollection_pm[i + 1];
                        _type_pm = sc_cur_pm.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        _right_pm = sc_cur_pm.Control.Left + sc_cur_pm.Control.Width;
                        if (_right_pm < sc_prev_pm.Control.Left)
                        {
                            TypeDescriptor.GetProperties(sc_cur_pm.Control)["Left"].SetValue(sc_cur_pm.Control, sc_cur_pm.Control.Left + (sc_prev_pm.Control.Left - _right_pm));
                        }
                    }
                    // Walks rightward; each member's Left is set to the previous member's right
                    // edge when a gap exists.
                    for (int i = _index_pm + 1; i < _SelCollection_pm.Count; i++)
                    {
                        sc_cur_pm = _SelCollection_pm[i];
                        sc_prev_pm = _SelCollection_pm[i - 1];
                        _type_pm = sc_cur_pm.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        _right_pm = sc_prev_pm.Control.Left + sc_prev_pm.Control.Width;
                        if (sc_cur_pm.Control.Left > _right_pm)
                        {
                            TypeDescriptor.GetProperties(sc_cur_pm.Control)["Left"].SetValue(sc_cur_pm.Control, _right_pm);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 垂直间隔(以控件实际宽度重新计算间距)
        /// </summary>
        internal void SpaceEqualVertical()
        {
            // Vertical counterpart of SpaceEqualHorizontal, using Top and Height with a sort by
            // Top.
            if (_SelCollection_pm.Count < 3) return;

            int i = 0;
            float _height_pm = 0;
            float _switch_top_pm = 0;
            RectangleF _innerpath_pm;
            ControlType _type_pm;
            using (System.Drawing.Drawing2D.GraphicsPath _pathbounds_pm = new System.Drawing.Drawing2D.GraphicsPath())
            {
                _SelCollection_pm.SortByTop();

                foreach (SelectedControl sc in _SelCollection_pm)
                {
                    _type_pm = sc.Control.Type;
                    if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                    _innerpath_pm = sc.Control.Bounds;
                    _pathbounds_pm.AddRectangle(_innerpath_pm);
                    _height_pm += _innerpath_pm.Height;
                    i++;
                }

                // Free height is the union height minus the summed heights; zero or less leaves
                // everything in place.
                _height_pm = _pathbounds_pm.GetBounds().Height - _height_pm;
                if (_height_pm <= 0) return;
                _height_pm = _height_pm / (i - 1);
                i = 0;

                IDesignerHost host = _ReportDesigner_pm.Host;
                if (host != null)
                {
                    using (DesignerTransaction trans = host.CreateTransaction("SpaceEqualVertical-dbATControls"))
                    {
                        foreach (SelectedControl sc in _SelCollection_pm)
                        {
                            _type_pm = sc.Control.Type;
                            if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                            if (i == 0)
                            {
                                _switch_top_pm = sc.Control.Top + sc.Control.Height;
                                i = 1;
                            }
                            else
                            {
                                // Each next member goes one gap below the previous bottom edge,
                                // read back after the write.
                                TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, _switch_top_pm + _height_pm);
                                _switch_top_pm = sc.Control.Top + sc.Control.Height;
                            }
                        }

                        trans.Commit();
                    }
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 垂直增加间距
        /// </summary>
        internal void SpaceIncreaseVertical()
        {
            if (_SelCollection_pm.Count < 3 | _SelControl_pm == null) return;

            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            int i = 0;
            // Vertical counterpart of SpaceIncreaseHorizontal: members above the reference move up
            // 12 (floored at 0), those below move down 12.
            _SelCollection_pm.SortByTop();

            ControlType _type_pm;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SpaceIncreaseVertical-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        i++; 
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        // Same position counting as the horizontal version: i ends just after the
                        // reference.
                        if (string.Compare(sc.Control.Name, _SelControl_pm.Name) == 0) break;

                        TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, Math.Max(sc.Control.Top - 12, 0));
                    }
                    for (int x = i; x < _SelCollection_pm.Count; x++)
                    {
                        SelectedControl sc = _SelCollection_pm[x];
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, sc.Control.Top + 12);
                    }

                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 垂直降低间距
        /// </summary>
        internal void SpaceDecreaseVertical()
        {
            if (_SelCollection_pm.Count < 3 | _SelControl_pm == null) return;

            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            int i = 0;
            _SelCollection_pm.SortByTop();

            float _bottom_pm;
            ControlType _type_pm;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SpaceDecreaseVertical-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        i++;
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        _bottom_pm = sc.Control.Top + sc.Control.Height;
                        if (sc.Control.Name == _SelControl_pm.Name) break;

                        // Members ending above the reference move down 12, or just enough to touch
                        // its Top.
                        if (_bottom_pm < _SelControl_pm.Top)
                        {
                            if (_bottom_pm + 12 > _SelControl_pm.Top)
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, sc.Control.Top + (_SelControl_pm.Top - _bottom_pm));
                            }
                            else
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, sc.Control.Top + 12);
                            }
                        }
                    }
                    _bottom_pm = _SelControl_pm.Top + _SelControl_pm.Height;
                    for (int x = i; x < _SelCollection_pm.Count; x++)
                    {
                        SelectedControl sc = _SelCollection_pm[x];
                        _type_pm = sc.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        // Members starting below the reference's bottom move up 12, or only to
                        // that bottom when closer.
                        if (sc.Control.Top > _bottom_pm)
                        {
                            if (sc.Control.Top - 12 < _bottom_pm)
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, _bottom_pm);
                            }
                            else
                            {
                                TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, sc.Control.Top - 12);
                            }
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 垂直清除间距
        /// </summary>
        internal void SpaceRemoveVertical()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            if (_SelControl_pm.Type == ControlType.Line | _SelControl_pm.Type == ControlType.Band) return;

            int _index_pm = _SelCollection_pm.IndexOf(_SelControl_pm.Name);
            if (_index_pm == -1) return;

            // Same rules as SpaceRemoveHorizontal, packing the column against the reference by
            // Top.
            _SelCollection_pm.SortByTop();
            _index_pm = _SelCollection_pm.IndexOf(_SelControl_pm.Name);

            float _bottom_pm;
            ControlType _type_pm;
            SelectedControl sc_cur_pm, sc_prev_pm;
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SpaceRemoveVertical-dbATControls");
                try
                {
                    // Upward walk: each member's bottom is moved to the Top of the member below
                    // it, which was already moved.
                    for (int i = _index_pm - 1; i >= 0; i--)
                    {
                        sc_cur_pm = _SelCollection_pm[i];
                        sc_prev_pm = _SelCollection_pm[i + 1];
                        _type_pm = sc_cur_pm.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        _bottom_pm = sc_cur_pm.Control.Top + sc_cur_pm.Control.Height;
                        if (_bottom_pm < sc_prev_pm.Control.Top)
                        {
                            TypeDescriptor.GetProperties(sc_cur_pm.Control)["Top"].SetValue(sc_cur_pm.Control, sc_cur_pm.Control.Top + (sc_prev_pm.Control.Top - _bottom_pm));
                        }
                    }
                    // Downward walk: each member's Top is set to the previous member's bottom when
                    // a gap exists.
                    for (int i = _index_pm + 1; i <= _SelCollection_pm.Count - 1; i++)
                    {
                        sc_cur_pm = _SelCollection_pm[i];
                        sc_prev_pm = _SelCollection_pm[i - 1];
                        _type_pm = sc_cur_pm.Control.Type;
                        if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                        _bottom_pm = sc_prev_pm.Control.Top + sc_prev_pm.Control.Height;
                        if (sc_cur_pm.Control.Top > _bottom_pm)
                        {
                            TypeDescriptor.GetProperties(sc_cur_pm.Control)["Top"].SetValue(sc_cur_pm.Control, _bottom_pm);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }

        /// <summary>
        /// 水平居中
        /// </summary>
        internal void CenterHorizontally(float ReportWidth_pm)
        {
            // The caller supplies the width to center within. Bands and lines neither count toward
            // the union nor move.
            if (_SelCollection_pm.Count == 0) return;

            ControlType _type_pm;
            RectangleF _bounds_pm;
            using (System.Drawing.Drawing2D.GraphicsPath _pathbounds_pm = new System.Drawing.Drawing2D.GraphicsPath())
            {
                foreach (SelectedControl sc in _SelCollection_pm)
                {
                    _type_pm = sc.Control.Type;
                    if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;
                    _bounds_pm = sc.Control.Bounds;
                    _pathbounds_pm.AddRectangle(_bounds_pm);
                }
                _bounds_pm = _pathbounds_pm.GetBounds();

                // Example: width 600 and union Left 50, Width 100 give a center of 100, so every
                // member shifts by 200.
                float _diff_pm = ReportWidth_pm / 2 - (_bounds_pm.Left + _bounds_pm.Width / 2);

                if (_diff_pm == 0) return;
                // The shift is reduced so the union's left edge stops at 0.
                if (_bounds_pm.Left + _diff_pm < 0)
                    _diff_pm = 0 - _bounds_pm.Left;

                IDesignerHost host = _ReportDesigner_pm.Host;
                if (host != null)
                {
                    using (DesignerTransaction trans = host.CreateTransaction("CenterHorizontally-dbATControls"))
                    {
                        foreach (SelectedControl sc in _SelCollection_pm)
                        {
                            _type_pm = sc.Control.Type;
                            if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                            TypeDescriptor.GetProperties(sc.Control)["Left"].SetValue(sc.Control, sc.Control.Left + _diff_pm);
                        }
                        trans.Commit();
                    }
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 垂直居中
        /// </summary>
        internal void CenterVertically()
        {
            if (_SelCollection_pm.Count == 0) return;

            ControlType _type_pm;
            RectangleF _bounds_pm;
            using (System.Drawing.Drawing2D.GraphicsPath _pathbounds_pm = new System.Drawing.Drawing2D.GraphicsPath())
            {
                foreach (SelectedControl sc in _SelCollection_pm)
                {
                    if (sc.Control.Type == ControlType.Band | sc.Control.Type == ControlType.Line) continue;
                    _bounds_pm = sc.Control.Bounds;
                    _pathbounds_pm.AddRectangle(_bounds_pm);
                }
                _bounds_pm = _pathbounds_pm.GetBounds();

                // Centers within the active section's Height, so an active section is required;
                // the union's Top is kept at 0 or more.
                float _diff_pm = _DesignSection_pm.Section.Height / 2 - (_bounds_pm.Top + _bounds_pm.Height / 2);
                if (_diff_pm == 0) return;
                if (_bounds_pm.Top + _diff_pm < 0)
                    _diff_pm = 0 - _bounds_pm.Top;

                IDesignerHost host = _ReportDesigner_pm.Host;
                if (host != null)
                {
                    DesignerTransaction trans = host.CreateTransaction("CenterVertically-dbATControls");
                    try
                    {
                        foreach (SelectedControl sc in _SelCollection_pm)
                        {
                            _type_pm = sc.Control.Type;
                            if (_type_pm == ControlType.Band | _type_pm == ControlType.Line) continue;

                            TypeDescriptor.GetProperties(sc.Control)["Top"].SetValue(sc.Control, sc.Control.Top + _diff_pm);
                        }
                        trans.Commit();
                    }
                    finally
                    {
                        if (trans != null)
                        {
                            ((IDisposable)trans).Dispose();
                        }
                    }
                }
            }
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
        }
        /// <summary>
        /// 对齐选择集合到网格(6x6)(左上角)
        /// </summary>
        internal void AlignToGrid()
        {
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("AlignToGrid-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        // Bands are skipped. Values are rounded up to the next multiple of 6: 13
                        // becomes 18 and 12 stays 12.
                        if (sc.Control.Type == ControlType.Band) continue;
                        PropertyDescriptorCollection properties;
                        if (sc.Control.Type == ControlType.Line)
                        {
                            dbATLine l = (dbATLine)sc.Control;
                            properties = TypeDescriptor.GetProperties(l);
                            // For lines only X1 and Y1 are rounded, so the second endpoint stays
                            // where it was.
                            properties["X1"].SetValue(l, Convert.ToSingle(Math.Ceiling(l.X1 / 6) * 6));
                            properties["Y1"].SetValue(l, Convert.ToSingle(Math.Ceiling(l.Y1 / 6) * 6));
                        }
                        else
                        {
                            properties = TypeDescriptor.GetProperties(sc.Control);
                            properties["Left"].SetValue(sc.Control, Convert.ToSingle(Math.Ceiling(sc.Control.Left / 6) * 6));
                            properties["Top"].SetValue(sc.Control, Convert.ToSingle(Math.Ceiling(sc.Control.Top / 6) * 6));
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
                _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlMove);
            }
        }
        /// <summary>
        /// 重置选择集合到网格(6x6)
        /// </summary>
        internal void SizeToGrid()
        {
            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SizeToGrid-dbATControls");
                try
                {
                    foreach (SelectedControl sc in _SelCollection_pm)
                    {
                        // Like AlignToGrid, but sizes and both line endpoints are rounded up as
                        // well.
                        if (sc.Control.Type == ControlType.Band) continue;
                        PropertyDescriptorCollection properties;
                        if (sc.Control.Type == ControlType.Line)
                        {
                            dbATLine l = (dbATLine)sc.Control;
                            properties = TypeDescriptor.GetProperties(l);
                            properties["X1"].SetValue(l, Convert.ToSingle(Math.Ceiling(l.X1 / 6) * 6));
                            properties["Y1"].SetValue(l, Convert.ToSingle(Math.Ceiling(l.Y1 / 6) * 6));
                            properties["X2"].SetValue(l, Convert.ToSingle(Math.Ceiling(l.X2 / 6) * 6));
                            properties["Y2"].SetValue(l, Convert.ToSingle(Math.Ceiling(l.Y2 / 6) * 6));
                        }
                        else
                        {
                            properties = TypeDescriptor.GetProperties(sc.Control);
                            properties["Top"].SetValue(sc.Control, Convert.ToSingle(Math.Ceiling(sc.Control.Top / 6) * 6));
                            properties["Left"].SetValue(sc.Control, Convert.ToSingle(Math.Ceiling(sc.Control.Left / 6) * 6));
                            // Example: Width 31 becomes 36.
                            properties["Width"].SetValue(sc.Control, Convert.ToSingle(Math.Ceiling(sc.Control.Width / 6) * 6));
                            properties["Height"].SetValue(sc.Control, Convert.ToSingle(Math.Ceiling(sc.Control.Height / 6) * 6));
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
                _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlSize);
            }
        }
        #endregion

        #region ZOrder菜单
        internal void BringToFront()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null)
                return;

            // Sorting by Index makes the last member the one highest in the z-order.
            _SelCollection_pm.SortByIndex();
            // Looks controls up by reference here, while SendToBack looks them up by name.
            int _curIndex_pm = _DesignSection_pm.Section.Controls.IndexOf(_SelControl_pm);
            int _maxIndex_pm = _DesignSection_pm.Section.Controls.IndexOf(_SelCollection_pm[_SelCollection_pm.Count - 1].Control);

            // Nothing to do when the reference is already at or above the highest selected
            // position.
            if (_curIndex_pm >= _maxIndex_pm) return;

            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("BringToFront-dbATControls");
                try
                {
                    // The reference takes the highest selected position. Each control found at the
                    // positions above its old one, up to that maximum, gets one less than its
                    // position. Example: current 2, max 5: the reference gets 5, and positions 3,
                    // 4 and 5 get 2, 3 and 4.
                    TypeDescriptor.GetProperties(_SelControl_pm)["Index"].SetValue(_SelControl_pm, _maxIndex_pm);
                    Section temp_section = _DesignSection_pm.Section;
                    for (int i = _curIndex_pm + 1; i <= _maxIndex_pm; i++)
                    {
                        dbATControl c = temp_section.Controls[i];
                        TypeDescriptor.GetProperties(c)["Index"].SetValue(c, i - 1);
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlZOrder);
        }
        internal void SendToBack()
        {
            if (_SelCollection_pm.Count < 2 | _SelControl_pm == null) return;

            _SelCollection_pm.SortByIndex();
            // Positions are found by control name within the active section.
            int _curIndex_pm = _DesignSection_pm.Section.Controls.IndexOf(_SelControl_pm.Name);
            int _minIndex_pm = _DesignSection_pm.Section.Controls.IndexOf(_SelCollection_pm[0].Control.Name);
            // Nothing to do when the reference is already at or below the lowest selected
            // position.
            if (_curIndex_pm <= _minIndex_pm) return;

            IDesignerHost host = _ReportDesigner_pm.Host;
            if (host != null)
            {
                DesignerTransaction trans = host.CreateTransaction("SendToBack-dbATControls");
                try
                {
                    // Example: current 5, min 2: the reference gets 2, and positions 2, 3 and 4
                    // get 3, 4 and 5.
                    TypeDescriptor.GetProperties(_SelControl_pm)["Index"].SetValue(_SelControl_pm, _minIndex_pm);
                    Section temp_section = _DesignSection_pm.Section;
                    for (int i = _minIndex_pm; i < _curIndex_pm; i++)
                    {
                        dbATControl c = temp_section.Controls[i];
                        TypeDescriptor.GetProperties(c)["Index"].SetValue(c, i + 1);
                    }
                    trans.Commit();
                }
                finally
                {
                    if (trans != null) ((IDisposable)trans).Dispose();
                }
            }
            _SelCollection_pm.SortByIndex();
            _DesignerPanel_pm.OnLayoutChanged(LayoutChangedType.ControlZOrder);
        }
        #endregion

        /// <summary>
        /// 选择集合插入事件
        /// </summary>
        private void SelCollectionInserted_pm(int index_pm, Object value_pm)
        {
            // Keeps the collection in control Index order after each insertion, unless
            // DoSelectBySelRect has switched sorting off.
            if (_IsSortByIndex_pm)
            {
                _SelCollection_pm.SortByIndex();
            }
        }
        /// <summary>
        /// 更新选择集合到选择服务
        /// </summary>
        private void UpdateSelService_pm()
        {
            // Only the reference control is handed over: Click when several members are selected,
            // Replace for one. Nothing happens without a reference control.
            if (_SelControl_pm != null)
            {
                SelectionTypes _selType_pm;
                if (_SelCollection_pm.Count > 1)
                {
                    _selType_pm = SelectionTypes.Click;
                }
                else
                {
                    _selType_pm = SelectionTypes.Replace;
                }
                _ReportDesigner_pm.SelectService.SetSelectedComponents(new object[] { _SelControl_pm }, _selType_pm);
            }
        }
        internal void UpdateSelService(ICollection ic_pm, SelectionTypes SelType_pm)
        {
            // Direct pass-through. Callers close the guard around it when the resulting
            // notifications must not rebuild the collection.
            _ReportDesigner_pm.SelectService.SetSelectedComponents(ic_pm, SelType_pm);
        }

        /// <summary>
        /// 选择控件
        /// </summary>
        internal class SelectedControl
        {
            /// <summary>
            /// Report whose margin setting shifts the sizer positions.
            /// </summary>
            private dbATReport _report_pm;
            private dbATControl _Control_pm;
            /// <summary>
            /// Offset used when hit-testing and drawing this member: the section's TranslatePoint,
            /// or the translation the panel returns for cross-section controls.
            /// </summary>
            internal PointF translatePoint_pm = PointF.Empty;

            /// <summary>
            /// Working rectangle that drags change. Resize compares it with _oResizeRect_pm to find
            /// the change to commit.
            /// </summary>
            internal Rectangle ResizeRect = new Rectangle();
            /// <summary>
            /// Snapshot taken by ResetResize, the base for deltas and minimum-size clamps.
            /// </summary>
            private Rectangle _oResizeRect_pm = new Rectangle();
            /// <summary>
            /// Distance from the shared drag point to the edge or endpoint this member moves, set
            /// at sizer press by SetDragOffset.
            /// </summary>
            internal Point DragOffset;
            /// <summary>
            /// Working and original line endpoints, used the same way as the two rectangles.
            /// </summary>
            private Point[] _ResizeLine_pm = new Point[2];
            private Point[] _oResizeLine_pm = new Point[2];
            /// <summary>
            /// Sizer buttons: eight for boxes, two for cross-section lines and lines, none for
            /// bands.
            /// </summary>
            private ArrayList _cSizerCollection_pm = new ArrayList();
            /// <summary>
            /// Cursor per handle: entries 0 to 7 belong to handles 1 to 8 in layout order, and the
            /// last one (Cross) to line endpoints.
            /// </summary>
            private Cursor[] _CursorsCollection_pm = new System.Windows.Forms.Cursor[] {Cursors.SizeNWSE, Cursors.SizeWE,
                                                                                        Cursors.SizeNESW, Cursors.SizeNS,
                                                                                        Cursors.SizeNWSE, Cursors.SizeWE,
                                                                                        Cursors.SizeNESW, Cursors.SizeNS,
																						Cursors.Cross};
            private DesignerPanel _designerPanel_pm;

            internal SelectedControl(dbATControl control_pm, dbATReport report, DesignerPanel designerPanel_pm)
            {
                _Control_pm = control_pm;
                _report_pm = report;
                _designerPanel_pm = designerPanel_pm;
                // ResetResize reads the active section through the panel's SelectionUI, so
                // translatePoint_pm follows whichever section is active at construction time.
                ResetResize();
                // Bands get no sizers, so a sizer hit test never finds them.
                if (_Control_pm.Type != ControlType.Band)
                {
                    if (_Control_pm.Type != ControlType.Line)
                    {
                        AddcSizerButton_pm();
                    }
                    else
                    {
                        AddLinecSizerButton_pm();
                    }
                }
            }
            internal ArrayList SizerCollection
            {
                get { return _cSizerCollection_pm; }
            }
            internal dbATControl Control
            {
                get { return _Control_pm; }
            }
            /// <summary>
            /// Control bounds rounded to whole pixels.
            /// </summary>
            internal Rectangle GetBounds { get { return Rectangle.Round(_Control_pm.Bounds); } }
            internal PointF Location { [System.Diagnostics.DebuggerStepThrough]get { return _Control_pm.Location; } set { _Control_pm.Location = value; } }
            internal SizeF Size { [System.Diagnostics.DebuggerStepThrough]get { return _Control_pm.Size; } set { _Control_pm.Size = value; } }
            internal Point[] ResizeLine
            {
                [System.Diagnostics.DebuggerStepThrough]get { return _ResizeLine_pm; }
                [System.Diagnostics.DebuggerStepThrough]set { _ResizeLine_pm = value; }
            }

            /// <summary>
            /// 重置大小调整块(当修改了当前控件大小时需调用)
            /// </summary>
            internal void ResetResize()
            {
                // 分割块的偏移点
                DesignerSection ds_pm = _designerPanel_pm.SelectionUI.DesignSection;
                // With no active section, translatePoint_pm keeps its previous value.
                if (ds_pm != null)
                {
                    translatePoint_pm = ds_pm.TranslatePoint;
                }

                if (_Control_pm.Type == ControlType.Line)
                {
                    dbATLine l = (dbATLine)_Control_pm;
                    // Endpoints are truncated to int. Point is a value type, so the working and
                    // original arrays hold independent copies.
                    Point pt1 = new Point((int)l.X1, (int)l.Y1);
                    Point pt2 = new Point((int)l.X2, (int)l.Y2);
                    _oResizeLine_pm[0] = pt1;
                    _oResizeLine_pm[1] = pt2;

                    _ResizeLine_pm[0] = pt1;
                    _ResizeLine_pm[1] = pt2;
                }
                else if (_Control_pm.Type == ControlType.CrossSectionLine)
                {
                    // Cross-section controls take both bound and translation from the panel,
                    // replacing the section offset set above.
                    translatePoint_pm = PointF.Empty;
                    _oResizeRect_pm = Rectangle.Round(_designerPanel_pm.GetCrossSectionLineBound((CrossSectionLine)_Control_pm, out translatePoint_pm));
                    ResizeRect = _oResizeRect_pm;
                }
                else if (_Control_pm.Type == ControlType.CrossSectionBox)
                {
                    translatePoint_pm = PointF.Empty;
                    _oResizeRect_pm = Rectangle.Round(_designerPanel_pm.GetCrossSectionBoxBound((CrossSectionBox)_Control_pm, out translatePoint_pm));
                    ResizeRect = _oResizeRect_pm;
                }
                else
                {
                    _oResizeRect_pm = Rectangle.Round(_Control_pm.Bounds);
                    ResizeRect = _oResizeRect_pm;
                }
            }
            /// <summary>
            /// 更新大小调整块的位置(拖动时大小块不能改变原属性的大小值)
            /// </summary>
            internal void UpdateResize(int dx_pm, int dy_pm)
            {
                // Used by move drags. Lines shift both ends with no floor; rectangles are floored
                // at 0 per member, so a member already at 0 stops while the others keep moving.
                if (_Control_pm.Type == ControlType.Line)
                {
                    Point _switchPoint1_pm = _ResizeLine_pm[0];
                    Point _switchPoint2_pm = _ResizeLine_pm[1];
                    _ResizeLine_pm.SetValue(new Point(_switchPoint1_pm.X + dx_pm, _switchPoint1_pm.Y + dy_pm), 0);
                    _ResizeLine_pm.SetValue(new Point(_switchPoint2_pm.X + dx_pm, _switchPoint2_pm.Y + dy_pm), 1);
                }
                else
                {
                    ResizeRect.X = Math.Max(ResizeRect.X + dx_pm, 0);
                    ResizeRect.Y = Math.Max(ResizeRect.Y + dy_pm, 0);
                }
            }
            internal void UpdateResize(Point DragPoint_pm, int Index_pm)
            {
                if (_Control_pm.Type == ControlType.Line)
                {
                    // A line endpoint goes to DragOffset plus the drag point, floored at 0.
                    // Handles 1 and 9 move the first endpoint; any other handle moves the second.
                    int _tx_pm = DragOffset.X + DragPoint_pm.X;
                    if (_tx_pm < 0) _tx_pm = 0;
                    int _ty_pm = DragOffset.Y + DragPoint_pm.Y;
                    if (_ty_pm < 0) _ty_pm = 0;

                    if (Index_pm == 1 | Index_pm == 9)
                    {
                        ResizeLine[0].X = _tx_pm;
                        ResizeLine[0].Y = _ty_pm;
                    }
                    else
                    {
                        ResizeLine[1].X = _tx_pm;
                        ResizeLine[1].Y = _ty_pm;
                    }
                }
                else
                {
                    // Rectangle handles. 9 is treated like 1 and 10 like 7.
                    if (Index_pm == 1 | Index_pm == 9)
                    {
                        DelX1_pm(DragPoint_pm.X);
                        DelY1_pm(DragPoint_pm.Y);
                    }
                    else if (Index_pm == 2)
                    {
                        DelX1_pm(DragPoint_pm.X);
                    }
                    else if (Index_pm == 3)
                    {
                        DelX1_pm(DragPoint_pm.X);
                        DelY2_pm(DragPoint_pm.Y);
                    }
                    else if (Index_pm == 4)
                    {
                        DelY2_pm(DragPoint_pm.Y);
                    }
                    else if (Index_pm == 5)
                    {
                        DelX2_pm(DragPoint_pm.X);
                        DelY2_pm(DragPoint_pm.Y);
                    }
                    else if (Index_pm == 6)
                    {
                        DelX2_pm(DragPoint_pm.X);
                    }
                    else if (Index_pm == 7 | Index_pm == 10)
                    {
                        DelX2_pm(DragPoint_pm.X);
                        DelY1_pm(DragPoint_pm.Y);
                    }
                    else if (Index_pm == 8)
                    {
                        DelY1_pm(DragPoint_pm.Y);
                    }
                }
            }
            private void DelX1_pm(int dpX_pm)
            {
                // The left edge follows the drag point, kept between 0 and the original right edge
                // minus 6, and the width is recomputed so the right edge stays. Example: original
                // X 30, Width 60 (right 90); tx 100 clamps to 84, giving Width 6.
                int _tx_pm = DragOffset.X + dpX_pm;
                if (_tx_pm < 0)
                {
                    _tx_pm = 0;
                }
                else if (_tx_pm > _oResizeRect_pm.Right - 6)
                {
                    _tx_pm = _oResizeRect_pm.Right - 6;
                }
                ResizeRect.X = _tx_pm;
                ResizeRect.Width = _oResizeRect_pm.Right - _tx_pm;
            }
            private void DelY1_pm(int dpY_pm)
            {
                // Same as DelX1_pm for the top edge, keeping the original bottom fixed.
                int _ty_pm = DragOffset.Y + dpY_pm;

                if (_ty_pm < 0)
                {
                    _ty_pm = 0;
                }
                else if (_ty_pm > _oResizeRect_pm.Bottom - 6)
                {
                    _ty_pm = _oResizeRect_pm.Bottom - 6;
                }
                ResizeRect.Y = _ty_pm;
                ResizeRect.Height = _oResizeRect_pm.Bottom - _ty_pm;
            }
            private void DelX2_pm(int dpX_pm)
            {
                // The right edge follows the drag point with the left edge fixed, and width is at
                // least 6. Example: original X 30 and tx 32 clamp to 36, giving Width 6.
                int _tx_pm = DragOffset.X + dpX_pm;
                if (_tx_pm < _oResizeRect_pm.X + 6)
                {
                    _tx_pm = _oResizeRect_pm.X + 6;
                }
                ResizeRect.Width = _tx_pm - _oResizeRect_pm.X;
            }
            private void DelY2_pm(int dpY_pm)
            {
                // Same as DelX2_pm for the bottom edge, keeping height at least 6.
                int _ty_pm = DragOffset.Y + dpY_pm;
                if (_ty_pm < _oResizeRect_pm.Top + 6)
                {
                    _ty_pm = _oResizeRect_pm.Top + 6;
                }
                ResizeRect.Height = _ty_pm - _oResizeRect_pm.Top;
            }
            /// <summary>
            /// 修改控件的大小点
            /// </summary>
            internal void Resize()
            {
                PropertyDescriptorCollection properties;
                if (_Control_pm.Type == ControlType.Line)
                {
                    // Each line coordinate is increased by working minus original, so fractional
                    // parts of the stored values are kept.
                    dbATLine l = (dbATLine)_Control_pm;
                    properties = TypeDescriptor.GetProperties(l);
                    properties["X1"].SetValue(l, l.X1 + (ResizeLine[0].X - _oResizeLine_pm[0].X));
                    properties["Y1"].SetValue(l, l.Y1 + (ResizeLine[0].Y - _oResizeLine_pm[0].Y));
                    properties["X2"].SetValue(l, l.X2 + (ResizeLine[1].X - _oResizeLine_pm[1].X));
                    properties["Y2"].SetValue(l, l.Y2 + (ResizeLine[1].Y - _oResizeLine_pm[1].Y));
                }
                else if (_Control_pm.Type == ControlType.CrossSectionBox || _Control_pm.Type == ControlType.CrossSectionLine)
                {
                    // 交叉部分的起始点随左边X的改变而改变
                    // 交叉部分的结束点随右边X和高度的改变而改变
                    float _startPointX_pm, _startPointY_pm, _endPointY_pm;
                    Section _ss_pm = null;
                    Section _es_pm = null;
                    if (_Control_pm.Type == ControlType.CrossSectionBox)
                    {
                        CrossSectionBox bound_pm = (CrossSectionBox)_Control_pm;
                        _ss_pm = bound_pm.StartSection;
                        _es_pm = bound_pm.EndSection;
                        _startPointX_pm = bound_pm.StartPointX;
                        _startPointY_pm = bound_pm.StartPointY;
                        _endPointY_pm = bound_pm.EndPointY;
                        properties = TypeDescriptor.GetProperties(bound_pm);
                        // 宽度改变
                        float _dwidth_pm = ResizeRect.Width - _oResizeRect_pm.Width;
                        if (_dwidth_pm != 0)
                        {
                            float _width_pm = (float)(bound_pm.Width + _dwidth_pm);
                            if (_width_pm > 6)
                            {
                                properties["Width"].SetValue(_Control_pm, _width_pm);
                            }
                        }
                    }
                    else
                    {
                        CrossSectionLine crossline_pm = (CrossSectionLine)_Control_pm;
                        _ss_pm = crossline_pm.StartSection;
                        _es_pm = crossline_pm.EndSection;
                        _startPointX_pm = crossline_pm.StartPointX;
                        _startPointY_pm = crossline_pm.StartPointY;
                        _endPointY_pm = crossline_pm.EndPointY;
                        properties = TypeDescriptor.GetProperties(crossline_pm);
                    }

                    // Deltas between the working rectangle and its snapshot drive every write
                    // below.
                    float _dx_pm = ResizeRect.X - _oResizeRect_pm.X;
                    float _dy_pm = ResizeRect.Y - _oResizeRect_pm.Y;
                    float _dheight_pm = ResizeRect.Height - _oResizeRect_pm.Height;

                    // 起点X改变
                    if (_dx_pm != 0)
                    {
                        // A new X goes to both start and end points; results of 0 or less skip the
                        // write.
                        float _newX_pm = (float)(_startPointX_pm + _dx_pm);
                        if (_newX_pm > 0)
                        {
                            properties["StartPointX"].SetValue(_Control_pm, _newX_pm);
                            properties["EndPointX"].SetValue(_Control_pm, _newX_pm);
                        }
                    }
                    // 起点Y改变
                    if (_dy_pm != 0)
                    {
                        // Only the start Y changes when the top edge moved.
                        float _newY_pm = (float)(_startPointY_pm + _dy_pm);
                        if (_newY_pm > 0)
                        {
                            properties["StartPointY"].SetValue(_Control_pm, _newY_pm);
                        }
                    }
                    // 高度改变
                    else if (_dheight_pm != 0)
                    {
                        // A height change counts only when the top did not move; a top handle
                        // changes Y and height together, and then only the start point is written.
                        float _newY_pm = (float)(_endPointY_pm + _dheight_pm);
                        PointF _newCenterPos_pm = PointF.Empty;
                        // The panel finds the section that now holds the end of the working
                        // rectangle. Entering a different section switches EndSection and uses the
                        // returned center Y. Otherwise EndPointY grows by the height delta, and
                        // values of 0 or less are not written.
                        Section _newes_pm = _designerPanel_pm.GetCrossSectionEndSection(_ss_pm, ResizeRect, out _newCenterPos_pm);
                        if (_newes_pm != null)
                        {
                            if (_newes_pm != _es_pm)
                            {
                                _newY_pm = _newCenterPos_pm.Y;

                                properties["EndSection"].SetValue(_Control_pm, _newes_pm);
                            }
                            else
                            {
                                _newY_pm = _endPointY_pm + _dheight_pm;
                            }
                        }
                        else
                        {
                            _newY_pm = _endPointY_pm + _dheight_pm;
                        }
                        if (_newY_pm > 0)
                        {
                            properties["EndPointY"].SetValue(_Control_pm, _newY_pm);
                        }
                    }
                }
                else
                {
                    if (_Control_pm.Type != ControlType.Band)
                    {
                        if (_Control_pm.Type != ControlType.Line)
                        {
                            // Ordinary controls move by the edge deltas and resize by the size
                            // deltas, with size floored at 6. Example: original (30,40,60,20) and
                            // working X 24, Width 66 give Left -6 and Width +6.
                            properties = TypeDescriptor.GetProperties(_Control_pm);
                            properties["Top"].SetValue(_Control_pm, Location.Y + (ResizeRect.Y - _oResizeRect_pm.Y));
                            properties["Left"].SetValue(_Control_pm, Location.X + (ResizeRect.X - _oResizeRect_pm.X));
                            properties["Width"].SetValue(_Control_pm, Math.Max(Size.Width + (ResizeRect.Width - _oResizeRect_pm.Width), 6));
                            properties["Height"].SetValue(_Control_pm, Math.Max(Size.Height + (ResizeRect.Height - _oResizeRect_pm.Height), 6));
                        }
                    }
                }
            }

            internal void SetDragOffset(int Index_pm, Point DragPoint_pm)
            {
                // Lines store the distance from the drag point to the endpoint being dragged.
                if (_Control_pm.Type == ControlType.Line)
                {
                    if (Index_pm == 1 | Index_pm == 9)
                    {
                        DragOffset = new Point(ResizeLine[0].X - DragPoint_pm.X, ResizeLine[0].Y - DragPoint_pm.Y);
                    }
                    else
                    {
                        DragOffset = new Point(ResizeLine[1].X - DragPoint_pm.X, ResizeLine[1].Y - DragPoint_pm.Y);
                    }
                }
                else
                {
                    // Rectangles store the distance to the corner the handle moves. With one
                    // shared drag point, every member moves that edge by the same amount. Example:
                    // ResizeRect.X 40 and drag point X 10 give offset 30; a drag point of 16 then
                    // puts the edge at 46.
                    if (Index_pm == 1 | Index_pm == 2 | Index_pm == 8 | Index_pm == 9)
                    {
                        DragOffset = new Point(ResizeRect.X - DragPoint_pm.X, ResizeRect.Y - DragPoint_pm.Y);
                    }
                    else if (Index_pm == 3 | Index_pm == 4)
                    {
                        DragOffset = new Point(ResizeRect.X - DragPoint_pm.X, ResizeRect.Bottom - DragPoint_pm.Y);
                    }
                    else if (Index_pm == 5)
                    {
                        DragOffset = new Point(ResizeRect.Right - DragPoint_pm.X, ResizeRect.Bottom - DragPoint_pm.Y);
                    }
                    else if (Index_pm == 6 | Index_pm == 7 | Index_pm == 10)
                    {
                        DragOffset = new Point(ResizeRect.Right - DragPoint_pm.X, ResizeRect.Y - DragPoint_pm.Y);
                    }
                }
            }
            private void AddcSizerButton_pm()
            {
                // Cross-section lines get only handles 4 (bottom middle) and 8 (top middle), both
                // with vertical cursors, so their sizers stretch them only vertically.
                if (_Control_pm.Type == ControlType.CrossSectionLine)
                {
                    _cSizerCollection_pm.Add(new SizerButton(4, _CursorsCollection_pm[3]));
                    _cSizerCollection_pm.Add(new SizerButton(8, _CursorsCollection_pm[7]));
                }
                else
                {
                    // Other controls get eight handles, numbered i + 1 and using cursor i.
                    for (int i = 0; i <= 7; i++)
                    {
                        SizerButton _sizerButton_pm = new SizerButton(i + 1, _CursorsCollection_pm[i]);
                        _cSizerCollection_pm.Add(_sizerButton_pm);
                    }
                }

                // 设置大小调整块的位置
                SetcSizerLocation();
            }
            private void AddLinecSizerButton_pm()
            {
                // Lines get handles 9 and 10 for their two ends, both with the Cross cursor.
                SizerButton _sizerButton_pm = new SizerButton(9, _CursorsCollection_pm[8]);
                _cSizerCollection_pm.Add(_sizerButton_pm);
                _sizerButton_pm = new SizerButton(10, _CursorsCollection_pm[8]);
                _cSizerCollection_pm.Add(_sizerButton_pm);
                SetcSizerLocation();
            }
            /// <summary>
            /// 设置大小调整块的坐标(requires by DrawSelectionFrame)
            /// </summary>
            internal void SetcSizerLocation()
            {
                // The margin offset applies only to box handles; line endpoints are placed without
                // it.
                int _offsetLeft_pm = (_report_pm.ShowMargin ? (int)(_report_pm.Margins.Left * 96) : 0);

                if (_Control_pm.Type != ControlType.Band)
                {
                    float _controlLeft_pm;
                    float _controlTop_pm;
                    int _controlWidth_pm;
                    int _controlHeight_pm;

                    if (_Control_pm.Type == ControlType.CrossSectionBox)
                    {
                        PointF _trans_pm = PointF.Empty;
                        RectangleF c_rcs_pm = _designerPanel_pm.GetCrossSectionBoxBound((CrossSectionBox)_Control_pm, out _trans_pm);
                        _controlLeft_pm = c_rcs_pm.Location.X;
                        _controlTop_pm = c_rcs_pm.Location.Y;
                        _controlWidth_pm = (int)c_rcs_pm.Width;
                        _controlHeight_pm = (int)c_rcs_pm.Height;
                    }
                    else if (_Control_pm.Type == ControlType.CrossSectionLine)
                    {
                        PointF _trans_pm = PointF.Empty;
                        RectangleF c_rcs_pm = _designerPanel_pm.GetCrossSectionLineBound((CrossSectionLine)_Control_pm, out _trans_pm);
                        _controlLeft_pm = c_rcs_pm.Location.X;
                        _controlTop_pm = c_rcs_pm.Location.Y;
                        _controlWidth_pm = (int)c_rcs_pm.Width;
                        _controlHeight_pm = (int)c_rcs_pm.Height;
                    }
                    else
                    {
                        _controlLeft_pm = _Control_pm.Location.X;
                        _controlTop_pm = _Control_pm.Location.Y;
                        _controlWidth_pm = (int)_Control_pm.Size.Width;
                        _controlHeight_pm = (int)_Control_pm.Size.Height;
                    }

                    // Example: control at (100,50), size 60x30, no margin: top 44, middle top 62,
                    // bottom 80, left 94, middle left 127, right 160. The 6-pixel handles sit just
                    // outside the edges, and the middle ones are centered by the -3.
                    int _top_pm = (int)_controlTop_pm - 6;
                    int _middleTop_pm = (int)_controlTop_pm + (_controlHeight_pm / 2 - 3);
                    int _bottom_pm = (int)_controlTop_pm + _controlHeight_pm;

                    int _left_pm = _offsetLeft_pm + (int)_controlLeft_pm - 6;
                    int _middleLeft_pm = _offsetLeft_pm + (int)_controlLeft_pm + (_controlWidth_pm / 2 - 3);
                    int _right_pm = _offsetLeft_pm + (int)_controlLeft_pm + _controlWidth_pm;

                    if (_Control_pm.Type == ControlType.Line)
                    {
                        // Line handles are centered on the endpoints, 3 pixels up and left of
                        // each.
                        dbATLine l = (dbATLine)_Control_pm;
                        ((SizerButton)_cSizerCollection_pm[0]).Location = new Point((int)l.X1 - 3, (int)l.Y1 - 3);
                        ((SizerButton)_cSizerCollection_pm[1]).Location = new Point((int)l.X2 - 3, (int)l.Y2 - 3);
                    }
                    else if (_Control_pm.Type == ControlType.CrossSectionLine)
                    {
                        ((SizerButton)_cSizerCollection_pm[0]).Location = new Point(_middleLeft_pm, _bottom_pm);
                        ((SizerButton)_cSizerCollection_pm[1]).Location = new Point(_middleLeft_pm, _top_pm);
                    }
                    else
                    {
                        ((SizerButton)_cSizerCollection_pm[0]).Location = new Point(_left_pm, _top_pm);
                        ((SizerButton)_cSizerCollection_pm[1]).Location = new Point(_left_pm, _middleTop_pm);
                        ((SizerButton)_cSizerCollection_pm[2]).Location = new Point(_left_pm, _bottom_pm);
                        ((SizerButton)_cSizerCollection_pm[3]).Location = new Point(_middleLeft_pm, _bottom_pm);
                        ((SizerButton)_cSizerCollection_pm[4]).Location = new Point(_right_pm, _bottom_pm);
                        ((SizerButton)_cSizerCollection_pm[5]).Location = new Point(_right_pm, _middleTop_pm);
                        ((SizerButton)_cSizerCollection_pm[6]).Location = new Point(_right_pm, _top_pm);
                        ((SizerButton)_cSizerCollection_pm[7]).Location = new Point(_middleLeft_pm, _top_pm);
                    }
                }
            }
            internal void DrawcSizerButton(Graphics g)
            {
                // Focused handles are filled aqua and others with the window color; both get a
                // window-frame border.
                using (System.Drawing.Brush _selectBrush = new SolidBrush(Color.Aqua))
                {
                    foreach (object o in _cSizerCollection_pm)
                    {
                        SizerButton _sizerButton_pm = (SizerButton)o;
                        Rectangle _bounds_pm = _sizerButton_pm.GetBounds();
                        if (_sizerButton_pm.IsSelected)
                        {
                            g.FillRectangle(_selectBrush, _bounds_pm);
                            g.DrawRectangle(SystemPens.WindowFrame, _bounds_pm);
                        }
                        else
                        {
                            g.FillRectangle(SystemBrushes.Window, _bounds_pm);
                            g.DrawRectangle(SystemPens.WindowFrame, _bounds_pm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CopySelection puts only a string on the clipboard, which the formatter reads without a binder;
        /// any type named in the clipboard data is refused, so no other object graph is built.
        /// </summary>
        private class ClipboardBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// The exception message is the requested type name; assemblyName is not read.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new System.Runtime.Serialization.SerializationException(typeName);
            }
        }

        /// <summary>
        /// 大小按钮
        /// </summary>
        private class SizerButton
        {
            private int _Index_pm;
            private bool _IsSelected_pm;
            private System.Windows.Forms.Cursor _Cursor_pm;
            private Point _Location_pm;
            private Size _Size_pm;
            internal SizerButton(int index_pm, System.Windows.Forms.Cursor cursor_pm)
            {
                _Index_pm = index_pm;
                _Cursor_pm = cursor_pm;
                // Every handle is a fixed 6x6 square. Its top-left stays at (0,0) until
                // SetcSizerLocation places it.
                _Size_pm = new Size(6, 6);
            }
            internal int Index
            {
                [System.Diagnostics.DebuggerStepThrough]get { return _Index_pm; }
            }
            internal System.Windows.Forms.Cursor Cursor
            {
                [System.Diagnostics.DebuggerStepThrough]get { return _Cursor_pm; }
            }
            internal Point Location
            {
                [System.Diagnostics.DebuggerStepThrough]set { _Location_pm = value; }
            }
            internal bool IsSelected
            {
                [System.Diagnostics.DebuggerStepThrough]get { return _IsSelected_pm; }
                [System.Diagnostics.DebuggerStepThrough]set { _IsSelected_pm = value; }
            }

            /// <summary>
            /// 返回大小调整块的范围(尺寸6x6)
            /// </summary>
            internal Rectangle GetBounds()
            {
                // Hit-test and drawing rectangle, built from the stored location and fixed size.
                return new Rectangle(_Location_pm, _Size_pm);
            }
        }

        /// <summary>
        /// 选择集合
        /// </summary>
        private class SelectionCollection : IEnumerable
        {
            /// <summary>
            /// ArrayList wrapper that raises Inserted after Add and Insert and Removed after
            /// RemoveAt and Remove.
            /// </summary>
            private ArrayList _al_pm;
            internal SelectionCollection()
            {
                _al_pm = new ArrayList();
            }

            /// <summary>
            /// Handlers receive the index at insertion time, which can differ from the final
            /// position once a handler re-sorts.
            /// </summary>
            internal event CollectionChange Inserted;
            internal event CollectionChange Removed;

            /// <summary>
            /// 查询给定索引处的项
            /// </summary>
            internal SelectedControl this[int index_pm]
            {
                [System.Diagnostics.DebuggerStepThrough]get
                {
                    return (SelectedControl)_al_pm[index_pm];
                }
            }
            /// <summary>
            /// 查询给定名称的处的项
            /// </summary>
            internal SelectedControl this[string name_pm]
            {
                // Name lookup ignores case; the first match is returned, or null.
                get
                {
                    SelectedControl _sc_pm;
                    foreach (object o_pm in _al_pm)
                    {
                        _sc_pm = (SelectedControl)o_pm;
                        if (string.Compare(_sc_pm.Control.Name, name_pm, true) == 0)
                        {
                            return _sc_pm;
                        }
                    }
                    return null;
                }
            }
            /// <summary>
            /// 总数
            /// </summary>
            internal int Count
            {
                [System.Diagnostics.DebuggerStepThrough]get { return _al_pm.Count; }
            }

            /// <summary>
            /// 查找给定对象的索引
            /// </summary>
            internal int IndexOf(SelectedControl value_pm)
            {
                return _al_pm.IndexOf(value_pm);
            }
            /// <summary>
            /// 查找给定名称对象的索引
            /// </summary>
            internal int IndexOf(string name_pm)
            {
                // Position of the first member whose control name matches ignoring case, or -1.
                int i = 0;
                foreach (object o_pm in _al_pm)
                {
                    if (string.Compare(((SelectedControl)o_pm).Control.Name, name_pm, true) == 0)
                    {
                        return i;
                    }
                    i++;
                }
                return -1;
            }

            /// <summary>
            /// 追加对象
            /// </summary>
            internal void Add(SelectedControl sc_pm)
            {
                // The new item's index is the old count, since it is appended.
                int i = _al_pm.Count;
                _al_pm.Add(sc_pm);
                if (Inserted != null)
                {
                    Inserted.Invoke(i, sc_pm);
                }
            }
            /// <summary>
            /// 插入
            /// </summary>
            internal void Insert(int index_pm, SelectedControl value_pm)
            {
                _al_pm.Insert(index_pm, value_pm);
                if (Inserted != null)
                {
                    Inserted.Invoke(index_pm, value_pm);
                }
            }
            /// <summary>
            /// 移除对象(通过索引)
            /// </summary>
            internal void RemoveAt(int index_pm)
            {
                SelectedControl _sc_pm = (SelectedControl)_al_pm[index_pm];
                _al_pm.RemoveAt(index_pm);
                if (Removed != null)
                {
                    Removed.Invoke(index_pm, _sc_pm);
                }
            }
            /// <summary>
            /// 移除对象(通过对象)
            /// </summary>
            internal void Remove(SelectedControl value_pm)
            {
                // value_pm must be present: for an absent item IndexOf gives -1 and RemoveAt
                // throws ArgumentOutOfRangeException.
                int i = _al_pm.IndexOf(value_pm);
                _al_pm.RemoveAt(i);
                if (Removed != null)
                {
                    Removed.Invoke(i, value_pm);
                }
            }
            /// <summary>
            /// 清除集合
            /// </summary>
            internal void Clear()
            {
                // No event is raised, so Removed handlers do not see a clear.
                _al_pm.Clear();
            }

            public IEnumerator GetEnumerator()
            {
                return _al_pm.GetEnumerator();
            }

            /// <summary>
            /// 集合按照索引排序
            /// </summary>
            internal void SortByIndex()
            {
                // ArrayList.Sort is not stable, so members with equal keys may swap places.
                _al_pm.Sort(new SortIndex());
            }
            /// <summary>
            /// 集合按照顶部排序
            /// </summary>
            internal void SortByTop()
            {
                _al_pm.Sort(new SortTop());
            }
            /// <summary>
            /// 集合按照左边排序
            /// </summary>
            internal void SortByLeft()
            {
                _al_pm.Sort(new SortLeft());
            }

            internal class SortTop : IComparer
            {
                public int Compare(object x_pm, object y_pm)
                {
                    // Ascending by Top; equal values compare as 0. SortLeft works the same on
                    // Left.
                    float Top1 = ((SelectedControl)x_pm).Control.Top;
                    float Top2 = ((SelectedControl)y_pm).Control.Top;
                    int i = 0;
                    if (Top1 > Top2)
                        i = 1;
                    if (Top1 < Top2)
                        i = -1;
                    return i;
                }
            }
            internal class SortLeft : IComparer
            {
                public int Compare(object x_pm, object y_pm)
                {
                    float Left1 = ((SelectedControl)x_pm).Control.Left;
                    float Left2 = ((SelectedControl)y_pm).Control.Left;
                    int i = 0;
                    if (Left1 > Left2)
                        i = 1;
                    if (Left1 < Left2)
                        i = -1;
                    return i;
                }
            }
            internal class SortIndex : IComparer
            {
                public int Compare(object x_pm, object y_pm)
                {
                    // Control Index is read into a float and compared ascending, equal values
                    // giving 0.
                    float Index1 = ((SelectedControl)x_pm).Control.Index;
                    float Index2 = ((SelectedControl)y_pm).Control.Index;
                    int i = 0;
                    if (Index1 > Index2)
                        i = 1;
                    if (Index1 < Index2)
                        i = -1;
                    return i;
                }
            }
        }
    }
}
