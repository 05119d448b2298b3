/*
 * Handles keyboard and mouse input for the edge-blending canvas. Ctrl+Z and Ctrl+Y run undo and
 * redo when the undo controls are visible, Shift+arrows scroll the main scroll viewer, plain
 * arrows nudge the selected anchor or Bezier point by one unit, and the plus and minus keys zoom.
 * Each nudge is turned through the view's FlipAngle into a DragDeltaEventArgs raised on the
 * point's Thumb, so it goes through the same handler as a mouse drag. On key release, a moved
 * anchor point is committed by rebuilding the adjustment data and sending codes through SendMode.
 * Mouse-down on the zoom canvas sets up panning or element dragging.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Controls;
using LorviZa.ViewModels.Projector;
using LorviZa.Utilities;
using LorviZa.Controls;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Undo is only reachable while UndoRedoVisibility is Visible; otherwise Ctrl+Z is
            // treated like any other key below.
            if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control && _viewModel.UndoRedoVisibility == Visibility.Visible)
            {
                // The flag is set before Undo runs and is not reset in this handler.
                isUndoOrRedo = true;
                UndoUtils.Undo();
                e.Handled = true;
            }
            else if (e.Key == Key.Y && Keyboard.Modifiers == ModifierKeys.Control && _viewModel.UndoRedoVisibility == Visibility.Visible)
            {
                isUndoOrRedo = true;
                UndoUtils.Redo();
                e.Handled = true;
            }
            //Shift
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                // Shift + arrow left key
                if (e.Key == Key.Left)
                {
                    // Asks WPF to re-evaluate command CanExecute states before the view scrolls by
                    // one line.
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                }
                // Shift + arrow right key
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                }
                // Shift + arrow up key
                if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                }
                // Shift + arrow down key 
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                }
            }
            // Arrow
            else if (_selectedAnchorPoint.IsSelected == true || _selectedBezierPoint.IsSelected == true)
            {
                double dragDeltaX = 0;
                double dragDeltaY = 0;
                // 1：left、2：up、3：right、4：down
                int arrowKey = -1;
                // ←
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
                {
                    // The screen arrow is mapped to a canvas direction through FlipAngle. For
                    // example, at 90 a Left press becomes 4 (down), so the point moves +1 in Y,
                    // which looks like a move to the left in the rotated view.
                    switch (_viewModel.FlipAngle)
                    {
                        // 0
                        case 0:
                            arrowKey = 1;
                            break;
                        // 90
                        case 90:
                            arrowKey = 4;
                            break;
                        // 180
                        case 180:
                            arrowKey = 3;
                            break;
                        // 270
                        case 270:
                            arrowKey = 2;
                            break;
                        default:
                            break;
                    }
                }
                // ↑
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        // 0
                        case 0:
                            arrowKey = 2;
                            break;
                        // 90
                        case 90:
                            arrowKey = 1;
                            break;
                        // 180
                        case 180:
                            arrowKey = 4;
                            break;
                        // 270
                        case 270:
                            arrowKey = 3;
                            break;
                        default:
                            break;
                    }
                }
                // →
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        // 0
                        case 0:
                            arrowKey = 3;
                            break;
                        // 90
                        case 90:
                            arrowKey = 2;
                            break;
                        // 180
                        case 180:
                            arrowKey = 1;
                            break;
                        // 270
                        case 270:
                            arrowKey = 4;
                            break;
                        default:
                            break;
                    }
                }
                // ↓
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        // 0
                        case 0:
                            arrowKey = 4;
                            break;
                        // 90
                        case 90:
                            arrowKey = 3;
                            break;
                        // 180
                        case 180:
                            arrowKey = 2;
                            break;
                        // 270
                        case 270:
                            arrowKey = 1;
                            break;
                        default:
                            break;
                    }
                }

                // An arrowKey of -1 comes from a non-arrow key or a FlipAngle other than 0, 90,
                // 180 or 270. It returns here, so while a point is selected the zoom keys below
                // and the final Handled are skipped.
                switch (arrowKey)
                {
                    case 1:
                        dragDeltaX = -1;
                        break;
                    case 2:
                        dragDeltaY = -1;
                        break;
                    case 3:
                        dragDeltaX = 1;
                        break;
                    case 4:
                        dragDeltaY = 1;
                        break;
                    default:
                        return;
                }

                // The one-unit delta is raised as a drag event on the point's Thumb, so the
                // Thumb's DragDelta handlers move the point exactly as a mouse drag would.
                DragDeltaEventArgs eventArgs = new DragDeltaEventArgs(dragDeltaX, dragDeltaY);

                // When both are selected, the anchor point takes priority.
                if (_selectedAnchorPoint.IsSelected == true)
                {
                    _selectedAnchorPoint.Thumb.RaiseEvent(eventArgs);
                }
                else if (_selectedBezierPoint.IsSelected == true)
                {
                    _selectedBezierPoint.Thumb.RaiseEvent(eventArgs);
                }
            }

            // + key
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                // The zoom-button handlers are called directly, with a placeholder sender and
                // empty routed args.
                gridZoomIn_Click(new object(), new RoutedEventArgs());
            }
            // - key
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
            }

            // Every key that reaches this point is marked handled, including ones nothing above
            // acted on, so it does not route further.
            e.Handled = true;
        }
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Commits run only for plain arrow releases; releasing while Shift is held was a
            // scroll and commits nothing.
            if (!e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (_selectedAnchorPoint.IsSelected == true || _selectedBezierPoint.IsSelected == true)
                {
                    if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
                    {
                        if (_selectedAnchorPoint.IsSelected == true)
                        {
                            // In Bezier mode, releasing an arrow on an anchor point commits
                            // nothing.
                            if (_bezierModeFlg)
                            {
                                return;
                            }
                            // The point's position is compared with _prePoint, so a release with
                            // no net movement sends nothing.
                            if (_selectedAnchorPoint.X != _prePoint.X || _selectedAnchorPoint.Y != _prePoint.Y)
                            {
                                // The individual data is rebuilt first and then written into the
                                // edge-blending adjustment data, before any codes are sent.
                                MakeIndividualData();
                                SetAdjustmentPointsValueForEbAdjustData();
                                UndoUtils.UnLock();
                                isMidChanged = false;
                                isPjEdgeBlendingPanelOnsiteOperat = false;

                                // Adjustment_Points tags send one code for each side whose change
                                // flag is set, on a background task. The flags are cleared inside
                                // that task, and the method returns before the sendCodesList loop.
                                if (_selectedAnchorPoint.Tag.Contains("Adjustment_Points"))
                                {
                                    Task.Run(() =>
                                    {
                                        if (_rightChange) SendMode.Invoke(25304);
                                        if (_lowerChange) SendMode.Invoke(25404);
                                        if (_leftChange) SendMode.Invoke(25104);
                                        if (_upChange) SendMode.Invoke(25204);

                                        _rightChange = false;
                                        _leftChange = false;
                                        _upChange = false;
                                        _lowerChange = false;
                                    });
                                    return;
                                }

                                // A point tagged with one side sends the code tied to the opposite
                                // side's flag: Left pairs with _rightChange, Upper with
                                // _lowerChange, and so on.
                                if (_selectedAnchorPoint.Tag.Contains("Left") && _rightChange) SendMode.Invoke(25304);
                                if (_selectedAnchorPoint.Tag.Contains("Upper") && _lowerChange) SendMode.Invoke(25404);
                                if (_selectedAnchorPoint.Tag.Contains("Right") && _leftChange) SendMode.Invoke(25104);
                                if (_selectedAnchorPoint.Tag.Contains("Lower") && _upChange) SendMode.Invoke(25204);
                                // When no side flag is set and undo is available,
                                // SetMidUndoOldData is called with false.
                                if (!_rightChange && !_lowerChange && !_leftChange && !_upChange && _viewModel.UndoRedoVisibility == Visibility.Visible) SetMidUndoOldData.Invoke(false);
                                // UndoUtils is locked before each send and unlocked once after the
                                // loop ends. With an empty list, only the unlock runs.
                                for (int i = 0; i < sendCodesList.Count; i++)
                                {
                                    UndoUtils.Lock();
                                    SendMode.Invoke(sendCodesList[i]);
                                }
                                UndoUtils.UnLock();

                                // All four side flags are cleared so the next release starts from
                                // a clean state.
                                _rightChange = false;
                                _leftChange = false;
                                _upChange = false;
                                _lowerChange = false;
                            }
                        }
                        else if (_selectedBezierPoint.IsSelected == true)
                        {
                            // A Bezier point refreshes its location only if it moved away from
                            // _prePoint.
                            if (_selectedBezierPoint.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y)
                            {
                                _selectedBezierPoint.UpdateLocation();
                            }
                        }
                    }
                }
            }
        }

        #region Actions

        private void ZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // A right press stores the pointer position mapped back through the inverse of the
                // canvas transform, giving the pan starting point in untransformed coordinates.
                _zoomCanvas.InitialMousePosition = _zoomCanvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                // Only direct children of the zoom canvas become the selected element; presses on
                // nested or other elements skip selection.
                if (_zoomCanvas.Children.Contains((UIElement)e.Source))
                {
                    _zoomCanvas.SelectedElement = (UIElement)e.Source;

                    Point pos = Mouse.GetPosition(this);
                    // The pointer is divided by the view-model scale to bring it into the same
                    // units as the element's Canvas.Left and Canvas.Top.
                    pos.X = pos.X / _viewModel.ScaleX;
                    pos.Y = pos.Y / _viewModel.ScaleY;

                    double elementLeft = Canvas.GetLeft(_zoomCanvas.SelectedElement);
                    double elementTop = Canvas.GetTop(_zoomCanvas.SelectedElement);

                    Point elementPos = new Point(elementLeft, elementTop);

                    // The grab offset is the element's corner minus the pointer. For example, an
                    // element at (100,50) with the scaled pointer at (120,60) gives (-20,-10),
                    // which keeps the element under the same spot of the cursor while dragging.
                    _zoomCanvas.DraggingDelta = elementPos - pos;

                    // Selecting a canvas child deselects any anchor or Bezier point and hides the
                    // Bezier lines, so arrow keys stop nudging points.
                    if (_selectedAnchorPoint.IsSelected == true)
                    {
                        _selectedAnchorPoint.IsSelected = false;
                        SetBezierLineVisibility(false);
                    }
                    if (_selectedBezierPoint.IsSelected == true)
                    {
                        _selectedBezierPoint.IsSelected = false;
                        SetBezierLineVisibility(false);
                    }
                }
                // Dragging is set on every left press, even when the press did not hit a canvas
                // child.
                _zoomCanvas.Dragging = true;
            }
        }

        #endregion
    }
}
