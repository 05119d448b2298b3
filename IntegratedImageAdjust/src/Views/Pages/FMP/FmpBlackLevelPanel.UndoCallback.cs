/*
 * Replays undo and redo entries for the black-level editing canvas, and records which element is
 * selected. OnUndoCallback takes an UndoHistory, ignores entries owned by another panel, and
 * branches on the entry's concrete type. Depending on that type it moves polygons or images,
 * replays thumb drags, flips, adds or removes points, or toggles Bezier handles, and then puts
 * back the selection recorded in the entry. It shares state with the rest of the class:
 * m_uiDictionary maps a guid to a canvas element, and each entry in m_anchorPoints carries its
 * owning polygon's guid in Tag and its own id in Key. Several branches set m_currentAnchorPoint
 * before calling a click handler with null arguments.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;
using System.Windows.Controls.Primitives;
using LorviZa.Controls;
using System.Windows.Threading;
using System.Linq.Expressions;
using System.Timers;
/// <summary>
/// FmpBlackLevelPanel.xaml の相互作用ロジック
/// </summary>

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// Returns 0 on every path. The type tests run in a fixed order and only the first match
        /// acts, so a history type that matches none of them is accepted and changes nothing.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Histories recorded by another panel instance share the same callback route and are
            // dropped here untouched.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoFmpBlackLevelChangeMoveElementHistory)
            {
                var history = message as UndoFmpBlackLevelChangeMoveElementHistory;
                // If the cast gives null, the exception is thrown and caught at once, so it is
                // logged through LogUtils and the callback returns 0 without touching the canvas.
                try
                {
                    if (history == null)
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("history is null")); ;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // With DataType Redo the element is put back at OldPosition first and the recorded
                // selection is restored afterwards. The other branch does the same steps in
                // reverse order: selection first, then the move to NewPosition.
                if(history.DataType == HistoryType.Redo)
                {
                    // A history that only changed the selection has equal positions, so no
                    // geometry is changed and no refresh is sent.
                    if(history.OldPosition != history.NewPosition)
                    {
                        // The element may be missing from m_uiDictionary. The selection border and
                        // the anchors tagged with the guid are still moved in that case.
                        if (m_uiDictionary.ContainsKey(history.MovedElementGuid))
                        {
                            Canvas.SetLeft(m_uiDictionary[history.MovedElementGuid], history.OldPosition.X);
                            Canvas.SetTop(m_uiDictionary[history.MovedElementGuid], history.OldPosition.Y);
                        }
                        // The Bezier selection border is placed at the same corner as the element,
                        // so it stays over the element after the move.
                        Canvas.SetLeft(m_currentBezierBorder, history.OldPosition.X);
                        Canvas.SetTop(m_currentBezierBorder, history.OldPosition.Y);
                        // The anchors are shifted by the offset and not set to absolute positions.
                        // For example, Old (100,50) and New (130,70) give x = -30 and y = -20, and
                        // each anchor of that polygon moves back by that much.
                        var x = history.OldPosition.X - history.NewPosition.X;
                        var y = history.OldPosition.Y - history.NewPosition.Y;

                        var guidS = history.MovedElementGuid;

                        // Only anchors whose Tag equals the moved element's guid belong to it.
                        // ToList takes a snapshot before any anchor is changed.
                        foreach (var anchor in m_anchorPoints.Where(p => p.Tag == guidS).ToList())
                        {
                            anchor.X = anchor.X + x;
                            anchor.Y = anchor.Y + y;
                            anchor.Move();
                        }

                        // Once the anchors have moved, the polygon is asked by guid to rebuild its
                        // outline, and then the black level and the selection mask are recomputed
                        // from the new geometry.
                        WeakReferenceMessenger.Default.Send<string, string>(guidS, MessageToken.BlackLevelRefreshPolygon);
                        UpdateBlackLevel();
                        UpdateSeletecdMask();
                    }
                    // If the moved element was already the selected one, the selection made by the
                    // move is left as it is.
                    if(history.OldSelectedElementGuid != history.MovedElementGuid)
                    {
                        // Selecting a polygon or image is done only by sending its guid on the
                        // BlackLevelSelectedChange channel. No visual state is set directly here.
                        if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.Polygon || history.OldSelectedElementType == FmpBlackLevelSelectableElementType.Image)
                        {
                            var polygonGuid = history.OldSelectedElementGuid;
                            WeakReferenceMessenger.Default.Send<string, string>(polygonGuid, MessageToken.BlackLevelSelectedChange);
                        }
                        else if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.Point)
                        {
                            // The parent polygon is selected only when it is not the element just
                            // moved. After SelectShape, the canvas's SelectedElement is cleared so
                            // that the point, not the shape, becomes the active selection.
                            if (history.OldPointParentPolygonGuid != history.MovedElementGuid && m_uiDictionary.ContainsKey(history.OldPointParentPolygonGuid))
                            {
                                var polygon = m_uiDictionary[history.OldPointParentPolygonGuid];
                                SelectShape(polygon);
                                m_Canvas.SelectedElement = null;
                            }
                            // The point is found by its own Key. If no anchor has that key, the
                            // parent polygon stays selected and no thumb is selected.
                            var anchorPoint = m_anchorPoints.FirstOrDefault(p => p.Key == history.OldSelectedElementGuid);
                            if (anchorPoint != null)
                            {
                                SelectThumb(anchorPoint.Thumb);
                            }
                        }
                        else if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.BezierPoint1)
                        {
                            // Same parent-polygon step as for a point, done before the handle so
                            // the handle ends up inside that polygon's selection.
                            if (history.OldPointParentPolygonGuid != history.MovedElementGuid && m_uiDictionary.ContainsKey(history.OldPointParentPolygonGuid))
                            {
                                var polygon = m_uiDictionary[history.OldPointParentPolygonGuid];
                                SelectShape(polygon);
                                m_Canvas.SelectedElement = null;
                            }
                            // The anchor that owns the handle is selected first, and only when it
                            // is not the element that moved.
                            if (history.OldSelectedBezierPointParentGuid != history.MovedElementGuid)
                            {
                                var anchorPoint = m_anchorPoints.FirstOrDefault(p => p.Key == history.OldSelectedBezierPointParentGuid);
                                if (anchorPoint != null)
                                {
                                    SelectThumb(anchorPoint.Thumb);
                                }
                            }
                            // The shared m_BezierPoint1 handle is selected even if its parent
                            // anchor was not found.
                            SelectBezierThumb(m_BezierPoint1.Thumb);
                        }
                        else if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.BezierPoint2)
                        {
                            if (history.OldPointParentPolygonGuid != history.MovedElementGuid && m_uiDictionary.ContainsKey(history.OldPointParentPolygonGuid))
                            {
                                var polygon = m_uiDictionary[history.OldPointParentPolygonGuid];
                                SelectShape(polygon);
                                m_Canvas.SelectedElement = null;
                            }
                            if (history.OldSelectedBezierPointParentGuid != history.MovedElementGuid)
                            {
                                var anchorPoint = m_anchorPoints.FirstOrDefault(p => p.Key == history.OldSelectedBezierPointParentGuid);
                                if (anchorPoint != null)
                                {
                                    SelectThumb(anchorPoint.Thumb);
                                }
                            }
                            // Same as the BezierPoint1 case, but ends with the second shared
                            // handle.
                            SelectBezierThumb(m_BezierPoint2.Thumb);
                        }
                        else
                        {
                            // Any other recorded type, including Blank, clears everything. The
                            // "Blank" value goes out on the selection channel, every anchor and
                            // the Bezier lines are hidden, and the border is collapsed and loses
                            // its Tag.
                            WeakReferenceMessenger.Default.Send<string, string>("Blank", LorviZa.ViewModels.Messager.MessageToken.BlackLevelSelectedChange);
                            foreach (var anchor in m_anchorPoints)
                            {
                                anchor.IsVisibility = false;
                                SetBezierLineVisibility(false);
                            }
                            m_currentBezierBorder.Visibility = Visibility.Collapsed;
                            m_currentBezierBorder.Tag = null;
                            // The marker and the current element are replaced with new empty
                            // objects, not null, so later type checks such as in
                            // GetSelectedElementInformation fall through to Blank.
                            _currentSelectMarker = new CubicBezierPolygon();
                            m_currentSeletedUIelement = new FrameworkElement();

                        }
                    }

                }
                else
                {
                    if (history.OldSelectedElementGuid != history.MovedElementGuid)
                    {
                        // An empty guid or the "Blank" value means nothing was selected, and that
                        // leads to the same full clear as above.
                        if (!string.IsNullOrEmpty(history.MovedElementGuid)&& history.MovedElementGuid != "Blank")
                        {
                            var guidText = history.MovedElementGuid;
                            WeakReferenceMessenger.Default.Send<string, string>(guidText, MessageToken.BlackLevelSelectedChange);
                        }
                        else
                        {
                            WeakReferenceMessenger.Default.Send<string, string>("Blank", LorviZa.ViewModels.Messager.MessageToken.BlackLevelSelectedChange);
                            foreach (var anchor in m_anchorPoints)
                            {
                                anchor.IsVisibility = false;
                                SetBezierLineVisibility(false);
                            }
                            m_currentBezierBorder.Visibility = Visibility.Collapsed;
                            m_currentBezierBorder.Tag = null;
                            _currentSelectMarker = new CubicBezierPolygon();
                            m_currentSeletedUIelement = new FrameworkElement();
                        }
                    }
                    // Same move as the Redo branch, but toward NewPosition.
                    if (history.OldPosition != history.NewPosition)
                    {
                        if (m_uiDictionary.ContainsKey(history.MovedElementGuid))
                        {
                            Canvas.SetLeft(m_uiDictionary[history.MovedElementGuid], history.NewPosition.X);
                            Canvas.SetTop(m_uiDictionary[history.MovedElementGuid], history.NewPosition.Y);
                        }
                        Canvas.SetLeft(m_currentBezierBorder, history.NewPosition.X);
                        Canvas.SetTop(m_currentBezierBorder, history.NewPosition.Y);
                        // The offset is New minus Old. For example, Old (100,50) and New (130,70)
                        // give x = 30 and y = 20 for every anchor tagged with the guid.
                        var x = history.NewPosition.X - history.OldPosition.X;
                        var y = history.NewPosition.Y - history.OldPosition.Y;

                        var guidS = history.MovedElementGuid;

                        foreach (var anchor in m_anchorPoints.Where(p => p.Tag == guidS).ToList())
                        {
                            anchor.X = anchor.X + x;
                            anchor.Y = anchor.Y + y;
                            anchor.Move();
                        }

                        WeakReferenceMessenger.Default.Send<string, string>(guidS, MessageToken.BlackLevelRefreshPolygon);
                        UpdateBlackLevel();
                        UpdateSeletecdMask();
                    }
                }
            }
            else if (message is UndoFmpBlackLevelChangeMoveThumbHistory)
            {
                var history = message as UndoFmpBlackLevelChangeMoveThumbHistory;
                try
                {
                    if (history == null)
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("history is null")); ;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }
                // With DataType Redo the thumb drag is replayed back toward OldPosition, and then
                // the selection recorded before the drag is restored.
                if (history.DataType == HistoryType.Redo)
                {
                    if (history.OldPosition != history.NewPosition)
                    {
                        // The offset is Old minus New, so Old (10,10) and New (15,12) replay a
                        // drag of (-5,-2).
                        var y = history.OldPosition.Y - history.NewPosition.Y;
                        var x = history.OldPosition.X - history.NewPosition.X;
                        if (history.MovedThumbType == FmpBlackLevelSelectableElementType.Point)
                        {
                            var anchor = m_anchorPoints.FirstOrDefault(p => p.Key== history.MovedThumbGuid);
                            if (anchor != null)
                            {
                                // A point drag is replayed as a full start, delta and completion
                                // sequence with no mouse input. DragStarted gets null arguments,
                                // and the completion is marked as not canceled.
                                Thumb_DragStarted(anchor.Thumb, null);
                                Thumb_Polygon_DragDelta(anchor.Thumb, new DragDeltaEventArgs(x, y));
                                Thumb_DragCompleted(anchor.Thumb, new DragCompletedEventArgs(x, y, false));
                            }

                        }
                        else
                        {
                            // Any type other than Point or BezierPoint1 resolves to the second
                            // handle. Handle drags are replayed without a DragStarted call.
                            var thumb = history.MovedThumbType == FmpBlackLevelSelectableElementType.BezierPoint1 ? m_BezierPoint1 : m_BezierPoint2;
                            BezierThumb_DragDelta(thumb.Thumb, new DragDeltaEventArgs(x, y));
                            BezierThumb_DragCompleted(thumb.Thumb, new DragCompletedEventArgs(x, y, false));
                        }
                    }
                    // Selection is restored only when the previously selected element is not the
                    // dragged thumb.
                    if (history.OldSelectedElementGuid != history.MovedThumbGuid)
                    {
                        if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.Point)
                        {
                            var anchor = m_anchorPoints.FirstOrDefault(p => p.Key == history.OldSelectedElementGuid);
                            if (anchor != null)
                            {
                                SelectThumb(anchor.Thumb);
                            }

                        }
                        else if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.BezierPoint1)
                        {
                            if (history.OldSelectedBezierPointParentGuid != history.MovedThumbGuid)
                            {
                                // The handle's parent anchor is looked up by
                                // OldSelectedBezierPointParentGuid and selected before the handle,
                                // unless it is the thumb that was dragged.
                                var anchorPoint = m_anchorPoints.FirstOrDefault(p => p.Key == history.OldSelectedBezierPointParentGuid);
                                if (anchorPoint != null)
                                {
                                    SelectThumb(anchorPoint.Thumb);
                                }
                            }
                            SelectBezierThumb(m_BezierPoint1.Thumb);
                        }
                        else if (history.OldSelectedElementType == FmpBlackLevelSelectableElementType.BezierPoint2)
                        {
                            if (history.OldSelectedBezierPointParentGuid != history.MovedThumbGuid)
                            {
                                var anchorPoint = m_anchorPoints.FirstOrDefault(p => p.Key == history.OldSelectedBezierPointParentGuid);
                                if (anchorPoint != null)
                                {
                                    SelectThumb(anchorPoint.Thumb);
                                }
                            }
                            SelectBezierThumb(m_BezierPoint2.Thumb);
                        }
                        else
                        {
                            // If the recorded selection was not a point or a handle, every anchor
                            // is unmarked. Unlike the element-move case, nothing else is hidden or
                            // reset.
                            foreach (var anchor in m_anchorPoints)
                            {
                                anchor.IsSelected = false;
                            }
                        }
                    }

                }
                else
                {
                    // In the non-Redo branch the dragged thumb is selected first, so the replayed
                    // drag that follows acts on a selected thumb.
                    if (history.OldSelectedElementGuid != history.MovedThumbGuid)
                    {
                        if (history.MovedThumbType == FmpBlackLevelSelectableElementType.Point)
                        {
                            var anchor = m_anchorPoints.FirstOrDefault(p => p.Key == history.MovedThumbGuid);
                            if (anchor != null)
                            {
                                SelectThumb(anchor.Thumb);
                            }

                        }
                        else if (history.MovedThumbType == FmpBlackLevelSelectableElementType.BezierPoint1)
                        {
                            SelectBezierThumb(m_BezierPoint1.Thumb);
                        }
                        else if (history.MovedThumbType == FmpBlackLevelSelectableElementType.BezierPoint2)
                        {
                            SelectBezierThumb(m_BezierPoint2.Thumb);
                        }
                    }
                    // The offset is New minus Old. The same replay calls are used as in the Redo
                    // branch.
                    if (history.OldPosition != history.NewPosition)
                    {
                        var y = history.NewPosition.Y - history.OldPosition.Y;
                        var x = history.NewPosition.X - history.OldPosition.X;
                        if (history.MovedThumbType == FmpBlackLevelSelectableElementType.Point)
                        {
                            var anchor = m_anchorPoints.FirstOrDefault(p => p.Key == history.MovedThumbGuid);
                            if (anchor != null)
                            {
                                Thumb_DragStarted(anchor.Thumb, null);
                                Thumb_Polygon_DragDelta(anchor.Thumb, new DragDeltaEventArgs(x, y));
                                Thumb_DragCompleted(anchor.Thumb, new DragCompletedEventArgs(x, y, false));
                            }

                        }
                        else
                        {
                            var thumb = history.MovedThumbType == FmpBlackLevelSelectableElementType.BezierPoint1 ? m_BezierPoint1 : m_BezierPoint2;
                            BezierThumb_DragDelta(thumb.Thumb, new DragDeltaEventArgs(x, y));
                            BezierThumb_DragCompleted(thumb.Thumb, new DragCompletedEventArgs(x, y, false));
                        }
                    }

                }


            }
            else if (message is UndoFmpBLFlipH)
            {
                // Both directions call the same handler with null arguments, and DataType is not
                // read.
                FlipHorItem_Click(null, null);
            }
            else if (message is UndoFmpBLFlipV)
            {
                FlipVerItem_Click(null, null);
            }
            else if (message is UndoFmpBLAddPointFromBorder)
            {
                // A direct cast is used here, since the type test above has already matched.
                var history = (UndoFmpBLAddPointFromBorder)message;
                if (history.DataType == HistoryType.Redo)
                {
                    // Redo removes the point at the recorded index. The index must lie within
                    // m_anchorPoints.
                    m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPoints];
                    Thumb_Remove_Click(null, null);
                }
                else
                {
                    // The stored point is handed over through m_CurrentPolygonPoint before it is
                    // re-inserted into the polygon identified by ObjId.
                    m_CurrentPolygonPoint = history.AnchorPoint;
                    AddPointFromBorder(history.ObjId);
                }               
            }
            else if (message is UndoFmpBLAddPointFromPoint)
            {
                var history = (UndoFmpBLAddPointFromPoint)message;
                if (history.DataType == HistoryType.Redo)
                {
                    m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPoints];
                    Thumb_Remove_Click(null, null);
                }
                else
                {
                    // Re-adding goes through the anchor just before the recorded index, so
                    // IndexInAnchorPoints must be at least 1 here.
                    m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPoints - 1];
                    AddPointFromPoint(history.ObjId);
                }
                
            }
            else if (message is UndoFmpBLDeletePoint)
            {
                var history = (UndoFmpBLDeletePoint)message;
                if (history.DataType == HistoryType.Redo)
                {
                    // Redo hands the whole deletion record to UndoDeleteAnchorPoint, which puts
                    // the removed anchor back.
                    UndoDeleteAnchorPoint(history);
                    
                }
                else
                {
                    // The point at the recorded index is removed again by setting it as current
                    // and calling the remove handler.
                    m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPoints];
                    Thumb_Remove_Click(null, null);
                    
                }
            }
            else if (message is UndoFmpBLEnableBezier)
            {
                var history = (UndoFmpBLEnableBezier)message;
                // Both branches work on the anchor at IndexInAnchorPoints, so it is set as current
                // before the branch.
                m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPoints];
                if (history.DataType == HistoryType.Redo)
                {
                   Thumb_DisableBezier_Click(null, null);
                   
                    // After the handles are turned off, the current anchor switches to
                    // IndexInAnchorPointsOld, which is the anchor whose earlier handles may be
                    // restored below. Every anchor is deselected first.
                    m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPointsOld];
                    foreach (var anchor in m_anchorPoints)
                    {
                        anchor.IsSelected = false;
                    }
                    if (history.IsRestoreBezier)
                    {
                        m_currentAnchorPoint.IsSelected = history.IsSelectedOld;
                        m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                        m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                        // Handle 1 takes the right control point and handle 2 takes the left one.
                        // Each guide line runs from its handle to the current anchor's position.
                        m_BezierPoint1.X = history.ControlPointRight.X;
                        m_BezierPoint1.Y = history.ControlPointRight.Y;
                        m_BezierPoint2.X = history.ControlPointLeft.X;
                        m_BezierPoint2.Y = history.ControlPointLeft.Y;
                        m_BezierLine1.X1 = m_BezierPoint1.X;
                        m_BezierLine1.Y1 = m_BezierPoint1.Y;
                        m_BezierLine1.X2 = m_currentAnchorPoint.X;
                        m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

                        m_BezierLine2.X1 = m_BezierPoint2.X;
                        m_BezierLine2.Y1 = m_BezierPoint2.Y;
                        m_BezierLine2.X2 = m_currentAnchorPoint.X;
                        m_BezierLine2.Y2 = m_currentAnchorPoint.Y;
                        // The handles' earlier selection flags are restored, and then Move places
                        // them on the canvas before the guide lines are shown.
                        m_BezierPoint1.IsSelected = history.IsSelected1;
                        m_BezierPoint2.IsSelected = history.IsSelected2;
                        m_BezierPoint1.Move();
                        m_BezierPoint2.Move();
                        SetBezierLineVisibility(true);
                    }
                }
                else
                {
                    // If the anchor had been selected, it becomes the only selected anchor before
                    // Bezier is enabled on it.
                    if (history.IsSelected)
                    {
                        foreach (var anchor in m_anchorPoints)
                        {
                            anchor.IsSelected = false;
                        }
                        m_currentAnchorPoint.IsSelected = history.IsSelected;
                    }
                    Thumb_EnbaleBezier_Click(null, null);
                }
            }
            else if (message is UndoFmpBLDisableBezier)
            {
                var history = (UndoFmpBLDisableBezier)message;
                m_currentAnchorPoint = m_anchorPoints[history.IndexInAnchorPoints];
                if (history.DataType == HistoryType.Redo)
                {
                    // Redo passes the record to UndoDisableBezier. The other direction turns the
                    // handles off again through the disable handler.
                    UndoDisableBezier(history);
                }
                else
                {
                    Thumb_DisableBezier_Click(null, null);
                }
            }

            return 0;
        }

        /// <summary>
        /// Resets all _old* fields and then records the current selection's kind, guid, parent
        /// polygon and handle owner. If an output object is given, those four values are copied
        /// into it.
        /// </summary>
        public void GetSelectedElementInformation(FmpBlackLevelSelectedElementInformation? selectedElementInformation = null)
        {
            // This is stored before any check, so it is kept even when the method returns early
            // below.
            _oldSelectedUIElement = m_currentSeletedUIelement;
            _oldSelectedElementType = FmpBlackLevelSelectableElementType.Blank;
            _oldThumb = null;
            _oldThumbBezierParent = null;
            _oldPointParentPolygon = null;
            _oldSelectedElementGuid = null;
            _oldBezierPointParentGuid = null;
            _oldPointParentPolygonGuid = null;
            // For a polygon or image, the guid is read from its Tag. If the Tag is null the guid
            // stays null.
            if (m_currentSeletedUIelement is CubicBezierPolygon)
            {
                _oldSelectedElementType = FmpBlackLevelSelectableElementType.Polygon;
                _oldSelectedElementGuid = (m_currentSeletedUIelement as CubicBezierPolygon)?.Tag?.ToString();

            }
            else if (m_currentSeletedUIelement is Image)
            {
                _oldSelectedElementType = FmpBlackLevelSelectableElementType.Image;
                _oldSelectedElementGuid = (m_currentSeletedUIelement as Image)?.Tag?.ToString();

            }
            else if (m_currentSeletedUIelement is Thumb)
            {
                var thumb = m_currentSeletedUIelement as Thumb;
                // A selected thumb needs a current polygon. Without one the error is logged and
                // the method returns with the reset values, and the output object is not filled.
                try
                {
                    if (m_currentpolygon == null)
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("m_currentpolygon is null")); ;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }                    
                // The parent polygon's guid comes from m_currentpolygon's Tag, not from the thumb
                // itself.
                _oldThumb = thumb;
                _oldPointParentPolygon = m_currentpolygon;
                _oldPointParentPolygonGuid = m_currentpolygon.Tag?.ToString();
                // A selected handle keeps _oldSelectedElementGuid null and records the owning
                // anchor's Key as its parent instead.
                if (thumb == m_BezierPoint1.Thumb)
                {
                    _oldSelectedElementType = FmpBlackLevelSelectableElementType.BezierPoint1;
                    _oldThumbBezierParent = m_currentAnchorPoint.Thumb;
                    _oldBezierPointParentGuid = m_currentAnchorPoint.Key;
                }
                else if (thumb == m_BezierPoint2.Thumb)
                {
                    _oldSelectedElementType = FmpBlackLevelSelectableElementType.BezierPoint2;
                    _oldThumbBezierParent = m_currentAnchorPoint.Thumb;
                    _oldBezierPointParentGuid = m_currentAnchorPoint.Key;
                }
                else
                {
                    // Any other thumb counts as an anchor point, and its guid is the current
                    // anchor's Key.
                    _oldSelectedElementType = FmpBlackLevelSelectableElementType.Point;
                    _oldSelectedElementGuid = m_currentAnchorPoint.Key;
                }

            }

            if(selectedElementInformation!=null)
            {
                selectedElementInformation.SelectedElementType = _oldSelectedElementType;
                selectedElementInformation.SelectedElementGuid = _oldSelectedElementGuid;
                selectedElementInformation.BezierPointParentGuid= _oldBezierPointParentGuid;
                selectedElementInformation.PointParentPolygonGuid = _oldPointParentPolygonGuid;
            }
        }      

        /// <summary>
        /// Returns the Keys of the anchors tagged with the given polygon guid, in m_anchorPoints
        /// order. The list is empty when no anchor matches.
        /// </summary>
        public List<string> GetPolygonPointKeys(string guid)
        {
            return m_anchorPoints.Where(n => n.Tag == guid).Select(m => m.Key).ToList();            
        }
    }


}
