/*
 * Handles the black-level mask canvas: selecting masks, keeping their z-order, removing them,
 * dragging them and zooming or flipping the view. The shared state is m_uiDictionary, which holds
 * canvas elements keyed by guid, and m_anchorPoints, whose Tag carries the owning guid. These work
 * with a single m_currentBezierBorder overlay and _currentSelectMarker, the polygon currently
 * treated as selected. Mouse handlers run as a sequence: MouseDown picks the element and records
 * PrePos, MouseMove shifts the polygon, its anchors and the overlay by a delta that depends on the
 * flip angle, and MouseUp finishes the move. Results leave through WeakReferenceMessenger tokens,
 * and after a geometry change the code calls UpdateBlackLevel before UpdateSeletecdMask.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;


namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlackLevelPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// Shows or hides selection for the mask stored under guid. Only anchor points tagged with
        /// guid stay visible, and only when isEnable is true; every other anchor is hidden. A
        /// CubicBezierPolygon hands its points, z-index and position to the shared overlay and
        /// becomes _currentSelectMarker. An unknown guid resets the marker and the selected element
        /// to fresh empty objects. In every case the messenger receives guid, or an empty string
        /// when disabling.
        /// </summary>
        public void SetMaskSelected(string guid, bool isEnable)
        {
            // Restores the stroke of the previously selected marker before switching. Dividing by
            // Scale keeps the on-screen width steady at any zoom: a thickness of 2 at Scale 4
            // gives 0.5 canvas units.
            _currentSelectMarker.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            if (m_uiDictionary.ContainsKey(guid))
            {
                var uiItem = m_uiDictionary[guid];
                // The z-index is read here so the overlay can be placed on the same layer as the
                // polygon it outlines.
                var zindex = Panel.GetZIndex(uiItem);
                foreach (var anchorPoint in m_anchorPoints)
                {
                    if (anchorPoint.Tag == guid)
                    {
                        if (isEnable)
                        {
                            anchorPoint.IsVisibility = true;
                        }
                        else
                        {
                            anchorPoint.IsVisibility = false;
                        }
                    }
                    else
                    {
                        anchorPoint.IsVisibility = false;
                    }
                }
                // The position is read before the type check so the overlay can be aligned with
                // the polygon's Canvas.Left and Canvas.Top.
                var left = Canvas.GetLeft(uiItem);
                var top = Canvas.GetTop(uiItem);
                if (uiItem is CubicBezierPolygon)
                {
                    var bezierPolygon = (CubicBezierPolygon)uiItem;
                    if (isEnable)
                    {
                        // The polygon's own stroke is zeroed while it is selected, so the visible
                        // outline comes from the overlay.
                        bezierPolygon.StrokeThickness = 0;
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                        m_currentBezierBorder.Tag = null;
                    }
                    m_currentBezierBorder.Tag = guid;
                    // The overlay takes the polygon's point and control-point collections so it
                    // draws the same shape.
                    m_currentBezierBorder.PointCollection = bezierPolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = bezierPolygon.ContrlPointCollection;
                    // The overlay thickness is scaled by 1/Scale in the same way as the border
                    // thickness above.
                    m_currentBezierBorder.StrokeThickness = m_bezierborderThickness / m_ViewModel.Scale;
                    m_currentBezierBorder.Fill = null;
                    // Refresh is called only after the points, thickness and fill are assigned, so
                    // it works from the new values.
                    m_currentBezierBorder.Refresh(true);
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                    Canvas.SetLeft(m_currentBezierBorder, left);
                    Canvas.SetTop(m_currentBezierBorder, top);

                    // Clears IsSelected on every anchor point in m_anchorPoints, whichever polygon
                    // it belongs to.
                    SetPolygonUnselected(bezierPolygon);
                    _currentSelectMarker = bezierPolygon;
                }
                else
                {
                    // For a non-polygon element, the old marker's stroke is restored and the
                    // overlay hidden. The marker then becomes an empty placeholder, so later
                    // PointCollection.Count checks see zero.
                    _currentSelectMarker.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_currentBezierBorder.Tag = null;
                    _currentSelectMarker = new CubicBezierPolygon();
                }
                // Bezier control lines are hidden whenever the guid is known, whether the mask is
                // being enabled or disabled.
                SetBezierLineVisibility(false);
                m_currentSeletedUIelement = (FrameworkElement)uiItem;
            }
            else
            {
                // Placeholders are used instead of null so other handlers can read members such as
                // PointCollection.Count without null checks.
                _currentSelectMarker = new CubicBezierPolygon();
                m_currentSeletedUIelement = new FrameworkElement();
            }
            // Listeners receive the guid on selection, and an empty string when selection is
            // turned off.
            if (isEnable)
            {
                WeakReferenceMessenger.Default.Send(guid, MessageToken.BlackLevelUpdateMarker);
            }
			else
			{
				WeakReferenceMessenger.Default.Send("", MessageToken.BlackLevelUpdateMarker);
			}
        }

        /// <summary>
        /// Iterates all anchor points; the polygon argument does not narrow the set.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (AnchorPoint ap in m_anchorPoints)
            {
                ap.IsSelected = false;
            }
        }

        /// <summary>
        /// Applies zindex to every element whose Tag string equals guid. It then applies it to the
        /// overlay if the overlay carries that guid, and finally to the matching anchor points
        /// through their Zindex property. This keeps a mask, its border and its handles on one
        /// layer.
        /// </summary>
        public void ResetZindex(string guid, int zindex)
        {
            foreach (KeyValuePair<string, UIElement> elem in m_uiDictionary)
            {
                if (elem.Value is FrameworkElement)
                {
                    FrameworkElement uiItem = elem.Value as FrameworkElement;

                    if (uiItem != null)
                    {
                        // Matching uses each element's own Tag rather than the dictionary key.
                        string tag = uiItem.Tag.ToString();
                        if ((tag != null) && (tag.Equals(guid)))
                        {
                            Panel.SetZIndex(uiItem, zindex);
                        }
                    }
                    else
                    {
                        // The exception is thrown and caught at once so LogUtils.Error records it
                        // with the location from DebugInfo; the loop then continues with the next
                        // element.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("uiitem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
            // The null-conditional is needed because the overlay's Tag is set to null whenever
            // nothing is selected.
            string tag2 = m_currentBezierBorder.Tag?.ToString();
            if ((tag2 != null) && (tag2.Equals(guid)))
            {
                Panel.SetZIndex(m_currentBezierBorder, zindex);
            }
            foreach (AnchorPoint ap in m_anchorPoints)
            {
                if (ap.Tag == guid)
                {
                    ap.Zindex = zindex;
                }
            }
        }

        /// <summary>
        /// Removes the mask's element from the canvas, then each anchor point tagged with guid,
        /// taking both its Thumb off the canvas and its entry out of the list. If guid is absent,
        /// nothing happens.
        /// </summary>
        public void RemoveUIElement(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                var uiItem = m_uiDictionary[guid];
                m_Canvas.Children.Remove(uiItem);

                // ToList takes a snapshot because m_anchorPoints is modified inside the loop;
                // enumerating the Where query directly while removing from the list would throw
                // InvalidOperationException.
                foreach (var removeAnchorPoint in m_anchorPoints.Where(w => w.Tag == guid).ToList())
                {
                    m_Canvas.Children.Remove(removeAnchorPoint.Thumb);
                    m_anchorPoints.Remove(removeAnchorPoint);
                }
                SetBezierLineVisibility(false);
                // The overlay is hidden only when the current marker has no control points, as
                // with the empty placeholder; otherwise it stays visible.
                if (_currentSelectMarker.ContrlPointCollection.Count == 0)
                {
                    m_currentBezierBorder.Visibility = Visibility.Collapsed;
                    m_currentBezierBorder.Tag = null;
                }
                // The dictionary entry is dropped after the canvas cleanup. The upload and marker
                // refresh then run on the reduced set.
                m_uiDictionary.Remove(guid);
                UpdateBlackLevel();
                UpdateSeletecdMask();
            }
        }

        /// <summary>
        /// Hooks the window's message procedure so HwndHook receives WM_MOUSEHWHEEL. If the
        /// black-level setting is enabled (Enable == 1), it also re-sends BlackLevelSelectedChange
        /// for every stored polygon flagged Selected. The early return skips only that restore
        /// step; the hook is still installed.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window? window = Window.GetWindow(this);
            if (window != null)
            {
                _hwndSource = PresentationSource.FromVisual(window) as HwndSource;

                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(HwndHook);

                }
            }

            if(_blAdjustData.BlSetting.Enable != 1)
            {
                return;
            }

            foreach (var x in _blAdjustData.PolygonDataList)
            {
                if(x.Selected == true)
                {
                    WeakReferenceMessenger.Default.Send(x.Guid, MessageToken.BlackLevelSelectedChange);
                }
            }
        }

        /// <summary>
        /// Pairs with the AddHook in UserControl_Loaded, so each load and unload cycle adds and
        /// then removes one hook.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hwndSource != null)
            {
                _hwndSource.RemoveHook(HwndHook);
            }
        }
        /// <summary>
        /// Handel WM_MOUSEHWHEEL event
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any other message returns zero with handled left unchanged, so it passes on to
            // normal processing.
            if (msg == WM_MOUSEHWHEEL)
            {
                // Handle horizontal scrolling
                int delta = (short)((wParam.ToInt64() >> 16) & 0xffff);
                // The delta is the signed high word of wParam. The short cast turns 0xFF88 into
                // -120, while 0x0078 stays 120.
                HandleHorizontalScroll(delta);
                // Setting handled and returning 1 marks the message as consumed so it is not
                // processed further.
                handled = true;
                return new IntPtr(1);

            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Handel hoizontal scroll of mouse
        /// </summary>
        private void HandleHorizontalScroll(int delta)
        {
            // BeginInvoke queues the scroll on the dispatcher instead of running it inside the
            // window hook.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Positive delta scrolls right. Example: one notch of 120 moves the offset on
                    // by 40 units, so the view pans a third of a notch's delta per tick.
                    double newOffset = this.mainsv.HorizontalOffset + (delta / 3d);

                    this.mainsv.ScrollToHorizontalOffset(newOffset);
                }
                catch (Exception)
                {
                }

            }));
        }

        /// <summary>
        /// The items are added in the order Reset, FlipVertical, FlipHorizontal;
        /// Canvas_ContextMenu_Opened relies on those indices 0, 1 and 2.
        /// </summary>
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            canvas.ContextMenu = new ContextMenu();
            var itemResetCanvas = new MenuItem { Header = m_ViewModel.MenuItem_Reset };
            itemResetCanvas.Click += ResetItem_Click;
            canvas.ContextMenu.Items.Add(itemResetCanvas);
            var itemFlipVer = new MenuItem { Header = m_ViewModel.MenuItem_FlipVertical };
            itemFlipVer.Click += FlipVerItem_Click;
            canvas.ContextMenu.Items.Add(itemFlipVer);
            var itemFlipHor = new MenuItem { Header = m_ViewModel.MenuItem_FlipHorizontal };
            itemFlipHor.Click += FlipHorItem_Click;
            canvas.ContextMenu.Items.Add(itemFlipHor);
            canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
        }

        /// <summary>
        /// Headers are refreshed from the language text each time the menu opens, so a language
        /// change after construction still shows up. Reordering the items in
        /// AddPanAndZoomCanvasContentMenu would mislabel them.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu? cm = sender as ContextMenu;
            if (cm != null)
            {
                ((MenuItem)cm.Items[0]).Header = LanguageUtils.GetLanguageText("GL_Reset");
                ((MenuItem)cm.Items[1]).Header = LanguageUtils.GetLanguageText("GL_FlipVertical");
                ((MenuItem)cm.Items[2]).Header = LanguageUtils.GetLanguageText("GL_FlipHorizontal");
            }
        }

        /// <summary>
        /// A screen-horizontal flip toggles FlipX at 0 and 180 degrees, and FlipY at 90 and 270,
        /// because a quarter turn swaps the axes. For example, at FlipAngle 90 FlipY goes from 1 to
        /// -1. Angles outside these four are treated like 0.
        /// </summary>
        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            switch (m_ViewModel.FlipAngle)
            {
                case 0:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX;
                    break;
                case 90:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY;
                    break;
                case 180:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX;
                    break;
                case 270:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY;
                    break;
                default:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX;
                    break;
            }
            // Both axes are repositioned from the current FlipX and FlipY, not just the one
            // toggled. With FlipX -1, container width 1000 and outside width 1100, Left becomes
            // 1000 - 1100 + 22 = -78; otherwise Left is -22.
            if (m_ViewModel.FlipX == -1)
            {
                Canvas.SetLeft(gridOutSideBorder, gridContainerBorder.Width - gridOutSideBorder.Width + 22);
            }
            else
            {
                Canvas.SetLeft(gridOutSideBorder, -22);
            }
            if (m_ViewModel.FlipY == -1)
            {
                Canvas.SetTop(gridOutSideBorder, gridContainerBorder.Height - gridOutSideBorder.Height + 22);
            }
            else
            {
                Canvas.SetTop(gridOutSideBorder, -22);
            }
            // Geometry changes are followed by the upload and then the marker refresh, in that
            // order, as in the other handlers.
            UpdateBlackLevel();
            UpdateSeletecdMask();

            // Add undo
            UndoUtils.Add(new UndoFmpBLFlipH
            {
                OwnerUIParts = this
            });
        }

        /// <summary>
        /// Mirrors FlipHorItem_Click with the axes exchanged: FlipY is toggled at 0 and 180
        /// degrees, and FlipX at 90 and 270.
        /// </summary>
        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            switch (m_ViewModel.FlipAngle)
            {
                case 0:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY;
                    break;
                case 90:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX;
                    break;
                case 180:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY;
                    break;
                case 270:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX;
                    break;
                default:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY;
                    break;
            }
            // Both offsets are recomputed with the same formula as the horizontal flip.
            if (m_ViewModel.FlipX == -1)
            {
                Canvas.SetLeft(gridOutSideBorder, gridContainerBorder.Width - gridOutSideBorder.Width + 22);
            }
            else
            {
                Canvas.SetLeft(gridOutSideBorder, -22);
            }
            if (m_ViewModel.FlipY == -1)
            {
                Canvas.SetTop(gridOutSideBorder, gridContainerBorder.Height - gridOutSideBorder.Height + 22);
            }
            else
            {
                Canvas.SetTop(gridOutSideBorder, -22);
            }
            UpdateBlackLevel();
            UpdateSeletecdMask();

            // Add undo
            UndoUtils.Add(new UndoFmpBLFlipV
            {
                OwnerUIParts = this
            });
        }

        /// <summary>
        /// A progress dialog blocks until IsUploadTaskExists is false, so the reset does not run
        /// while an upload task is still registered. The current selection is then captured into a
        /// reset undo record, which is sent through the messenger rather than UndoUtils.Add, and
        /// finally Reset runs.
        /// </summary>
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            // Wait to check background task finish or not
            ProgressBarWindow.ShowDialog(null, new Action(() =>
            {
                while (this.IsUploadTaskExists)
                {

                }
            }), "", "", false);

            // Add undo
            GetSelectedElementInformation(null);
            // The _old* fields read below are taken right after the
            // GetSelectedElementInformation(null) call above.
            UndoFmpBlackLevelBatchChangePolygonsHistory addedAction = new UndoFmpBlackLevelBatchChangePolygonsHistory();
            addedAction.OperationType = FmpBlackLevelBatchChangePolygonsOperationType.Reset;
            addedAction.OldSelectedElementType = _oldSelectedElementType;
            addedAction.OldSelectedElementGuid = _oldSelectedElementGuid;
            addedAction.OldSelectedBezierPointParentGuid = _oldBezierPointParentGuid;
            addedAction.PointParentPolygonGuid = _oldPointParentPolygonGuid;

            WeakReferenceMessenger.Default.Send<object, string>(addedAction, MessageToken.BlackLevelAddResetUndoHistory);
            // End undo
            Reset();
        }

        /// <summary>
        /// Removes every anchor thumb and every dictionary element from the canvas, then replaces
        /// both collections with new empty ones instead of clearing them while they are being
        /// enumerated.
        /// </summary>
        public void Reset()
        {
            foreach (var anchorPoint in m_anchorPoints)
            {
                m_Canvas.Children.Remove(anchorPoint.Thumb);
            }
            m_anchorPoints = new List<AnchorPoint>();
            foreach (var item in m_uiDictionary)
            {
                m_Canvas.Children.Remove(item.Value);
            }
            m_uiDictionary = new Dictionary<string, UIElement>();
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Tag = null;
            SetBezierLineVisibility(false);

            // UndoUtils.Lock and UnLock bracket the BlackLevelReset message, so whatever listeners
            // do in response runs inside that lock.
            UndoUtils.Lock();

            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.BlackLevelReset);
            UndoUtils.UnLock();

            // The empty state is uploaded last, after listeners have handled the reset message.
            UpdateBlackLevel();
        }

        /// <summary>
        /// Only broadcasts BlackLevelUpload with an empty payload; the upload work is left to the
        /// message's recipients.
        /// </summary>
        public void UpdateBlackLevel()
        {
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.BlackLevelUpload);
        }

        /// <summary>
        /// Re-sends the selected marker's Tag as a string under BlackLevelUpdateMarker. Nothing is
        /// sent when the marker or its Tag is null.
        /// </summary>
        private void UpdateSeletecdMask()
        {
            if (_currentSelectMarker != null)
            {
                var selectedMarkerGuid = _currentSelectMarker.Tag;
                if (selectedMarkerGuid != null)
                {
                    var tag = selectedMarkerGuid.ToString();
                    if (tag != null)
                    {
                        WeakReferenceMessenger.Default.Send(tag, MessageToken.BlackLevelUpdateMarker);
                    }
                }
            }
        }

        #region Mouse action

        /// <summary>
        /// A right press stores the pointer in untransformed canvas coordinates. A left press
        /// either selects the direct child under the pointer or, with a polygon selected and the
        /// click elsewhere, clears the selection. Either way a left press sets Dragging.
        /// </summary>
        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
			if (e.ChangedButton == MouseButton.Right)
            {
                // The inverse of MTransform undoes pan and zoom. Under a pure 2x scale, point
                // (200,100) maps to (100,50).
                var canvaspos = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
                m_Canvas.InitialMousePosition = canvaspos;
            }
            if (e.ChangedButton == MouseButton.Left)
            {

                // Contains checks only direct children of m_Canvas, so a click on nested content
                // falls to the else-if branch.
                if (m_Canvas.Children.Contains(e.Source as UIElement))
                {
                    m_Canvas.SelectedElement = (UIElement)e.Source;
                    Image? selectedImage = m_Canvas.SelectedElement as Image;
                    if (selectedImage != null)
                    {
                        // Clicking the image while a polygon holds points sends "Blank" to clear
                        // the selection. Otherwise an undo record carrying the image's Tag is
                        // added when the image differs from _oldSelectedUIElement.
                        if(_currentSelectMarker.PointCollection.Count != 0)
                        {
                            var selectGuid = "Blank";
                            WeakReferenceMessenger.Default.Send(selectGuid, MessageToken.BlackLevelSelectedChange);
                        }

                        // Je remember old position
                        else if (this._oldSelectedUIElement != selectedImage)
                        {
                            // Add undo
                            UndoUtils.Add(new UndoFmpBlackLevelChangeMoveElementHistory
                            {
                                OwnerUIParts = this,
                                OldSelectedElementType = _oldSelectedElementType,
                                OldSelectedElementGuid = _oldSelectedElementGuid,
                                OldSelectedBezierPointParentGuid = _oldBezierPointParentGuid,
                                OldPointParentPolygonGuid = _oldPointParentPolygonGuid,
                                MovedElementGuid = selectedImage.Tag?.ToString(),
                            });
                        }
                        foreach (var anchorPoint in m_anchorPoints)
                        {
                            anchorPoint.IsVisibility = false;
                        }
                    }
                    else
                    {
                        // For non-image children, the press point divided by ScaleX and ScaleY
                        // becomes the PrePos that MouseMove measures from. For example, (300,150)
                        // at scale 1.5 gives (200,100).
                        var pt = Mouse.GetPosition(this);
                        pt.X = pt.X / m_ViewModel.ScaleX;
                        pt.Y = pt.Y / m_ViewModel.ScaleY;
                        m_Canvas.PrePos = pt;
                    }

                    // Thumbs and lines keep the current marker, so dragging an anchor or control
                    // line does not drop the polygon's selection; any other element resets it.
                    if (m_Canvas.SelectedElement is CubicBezierPolygon)
                    {
                        _currentSelectMarker = (CubicBezierPolygon)m_Canvas.SelectedElement;
                    }
                    else if (m_Canvas.SelectedElement is Thumb || m_Canvas.SelectedElement is Line)
                    {
                        // Nothing do
                    }
                    else
                    {
                        _currentSelectMarker = new CubicBezierPolygon();
                    }
                }
				else if (_currentSelectMarker.PointCollection.Count > 0)
				{
					GetSelectedElementInformation(null);
					var blankGuid = "Blank";
					WeakReferenceMessenger.Default.Send(blankGuid, MessageToken.BlackLevelSelectedChange);
					foreach (var anchorPoint in m_anchorPoints)
					{
						anchorPoint.IsVisibility = false;
						SetBezierLineVisibility(false);
					}
					m_currentBezierBorder.Visibility = Visibility.Hidden;
					m_currentBezierBorder.Tag = null;
					_currentSelectMarker = new CubicBezierPolygon();
					m_currentSeletedUIelement = new FrameworkElement();

					// Je remember old position
					if (this._oldSelectedUIElement != m_currentSeletedUIelement)
					{
						// Add undo
						var undoItem = new UndoFmpBlackLevelChangeMoveElementHistory
						{
							OwnerUIParts = this,
							OldSelectedElementType = _oldSelectedElementType,
							OldSelectedElementGuid = _oldSelectedElementGuid,
							OldSelectedBezierPointParentGuid = _oldBezierPointParentGuid,
							OldPointParentPolygonGuid = _oldPointParentPolygonGuid,
							MovedElementGuid = blankGuid,
							OldPosition = this._oldPosition,
							NewPosition = new Point(),
						};
						UndoUtils.Add(undoItem);
					}
				}
				// Dragging is set for every left press, but MouseMove moves something only when
				// SelectedElement is a CubicBezierPolygon.
				m_Canvas.Dragging = true;
            }
        }

        /// <summary>
        /// Ends any drag. The upload and marker refresh run only if MouseMove actually set Moving,
        /// and are skipped when the selected element is an Image.
        /// </summary>
        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;
            if (m_Canvas.Moving)
            {
                if(m_currentSeletedUIelement is Image)
                {

                }
                else
                {
                    UpdateBlackLevel();
                    UpdateSeletecdMask();
                }
                m_Canvas.Moving = false;
            }
        }

        /// <summary>
        /// While dragging with the left button held, the pointer is scaled like PrePos and the
        /// polygon is shifted by the delta since the last event. Otherwise, the handler only
        /// reports whether the pointer lies at non-negative canvas coordinates.
        /// </summary>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                var mousepos = Mouse.GetPosition(this);
                mousepos.X = mousepos.X / m_ViewModel.ScaleX;
                mousepos.Y = mousepos.Y / m_ViewModel.ScaleY;

                if (m_Canvas.SelectedElement != null && // Since we are still using the same mouse events for selecting with the rubberband, lets make sure that we catch any issue that might come up
                    m_Canvas.SelectedElement is CubicBezierPolygon)
                {
                    var oldLeft = Canvas.GetLeft(m_Canvas.SelectedElement);
                    var oldTop = Canvas.GetTop(m_Canvas.SelectedElement);
                    double left = 0;
                    double top = 0;
                    // The screen delta is rotated into canvas axes. With a move of +10 in X and +4
                    // in Y at 90 degrees, left gains 4 and top loses 10. At 180 degrees both are
                    // negated, and at 270 left loses 4 while top gains 10. Unlisted angles behave
                    // like 0.
                    switch (m_ViewModel.FlipAngle)
                    {
                        case 0:
                            left = oldLeft + mousepos.X - m_Canvas.PrePos.X;
                            top = oldTop + mousepos.Y - m_Canvas.PrePos.Y;
                            break;
                        case 90:
                            left = oldLeft + mousepos.Y - m_Canvas.PrePos.Y;
                            top = oldTop - (mousepos.X - m_Canvas.PrePos.X);
                            break;
                        case 180:
                            left = oldLeft - (mousepos.X - m_Canvas.PrePos.X);
                            top = oldTop - (mousepos.Y - m_Canvas.PrePos.Y);
                            break;
                        case 270:
                            left = oldLeft - (mousepos.Y - m_Canvas.PrePos.Y);
                            top = oldTop + mousepos.X - m_Canvas.PrePos.X;
                            break;
                        default:
                            left = oldLeft + mousepos.X - m_Canvas.PrePos.X;
                            top = oldTop + mousepos.Y - m_Canvas.PrePos.Y;
                            break;
                    }                 
                    // Left and top are passed by ref before anything moves, so any change
                    // CheckIsOutSide makes applies equally to the polygon, its anchors and the
                    // overlay.
                    CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref left, ref top);
                    m_Canvas.Moving = true;
                    // The dictionary key is found by reference identity, since the element itself
                    // is the only link back to its guid.
                    var udElements = m_uiDictionary.Where(kvp => ReferenceEquals(kvp.Value, m_Canvas.SelectedElement)).ToList();
                    if (udElements.Count > 0)
                    {
                        var currentKey = udElements.FirstOrDefault().Key;
                        foreach (var removeAnchorPoint in m_anchorPoints.Where(w => w.Tag == currentKey).ToList())
                        {
                            // Each anchor gets the same offset as the polygon. With oldLeft 100
                            // and left 110, an anchor at X 130 moves to 140.
                            removeAnchorPoint.X = left + removeAnchorPoint.X - oldLeft;
                            removeAnchorPoint.Y = top + removeAnchorPoint.Y - oldTop;
                            removeAnchorPoint.Move();
                        }
                        if (m_Canvas.SelectedElement is CubicBezierPolygon)
                        {
                            Canvas.SetLeft(m_currentBezierBorder, left);
                            Canvas.SetTop(m_currentBezierBorder, top);
                        }
                        Canvas.SetLeft(m_Canvas.SelectedElement, left);
                        Canvas.SetTop(m_Canvas.SelectedElement, top);


                        // Update
                        var uiDictionarySelectedElementTag = ((FrameworkElement)m_Canvas.SelectedElement).Tag;
                        if (uiDictionarySelectedElementTag != null)
                        {
                            var tag = uiDictionarySelectedElementTag.ToString();
                            if (tag != null)
                            {
                                WeakReferenceMessenger.Default.Send(tag, MessageToken.BlackLevelRefreshPolygon);
                            }
                        }


                        if (m_currentSeletedUIelement is Image)
                        {

                        }
                        else
                        {
                            // The upload and marker refresh run on every move step, not only when
                            // the button is released.
                            UpdateBlackLevel();
                            UpdateSeletecdMask();
                        }
                    }
                }
                // PrePos is updated on every drag event, even when nothing moved, so the next
                // delta is measured from here.
                m_Canvas.PrePos = new Point(mousepos.X, mousepos.Y);
            }
            else
            {
                // Update mouse move coordinates
                m_MovX = Mouse.GetPosition(m_Canvas).X;
                // Coordinates are taken relative to m_Canvas. A negative X or Y sends an empty
                // string, and any other position sends "Enable".
                m_MovY = Mouse.GetPosition(m_Canvas).Y;
                if (m_MovX < 0 || m_MovY < 0)
                {
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.BlackLevelMouseMoveCoordinates);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send("Enable", MessageToken.BlackLevelMouseMoveCoordinates);
                }
            }
        }

        /// <summary>
        /// Zooms by ZoomFactor around the pointer. Zooming in is refused when Scale times the
        /// factor exceeds 2, and zooming out when Scale divided by it falls below 0.5. For example,
        /// factor 1.1 at Scale 1.9 gives 2.09, so zooming in is blocked.
        /// </summary>
        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            float zoomDelta = m_Canvas.ZoomFactor;
            if ((((m_Canvas.Scale * zoomDelta) > 2) && (e.Delta > 0))
                    || (((m_Canvas.Scale / zoomDelta) < 0.5) && (e.Delta < 0)))
            {
                return;
            }
            if (e.Delta < 0)
            {
                // Wheel-down uses the reciprocal, so one notch in and one notch out cancel
                // exactly.
                zoomDelta = 1 / zoomDelta;
            }
            var mousePos = e.GetPosition(m_Canvas);
            var matrix = m_Canvas.MTransform.Matrix;
            // ScaleAt scales about the pointer position, which keeps the content under the cursor
            // in place.
            matrix.ScaleAt(zoomDelta, zoomDelta, mousePos.X, mousePos.Y);
            m_Canvas.MTransform.Matrix = matrix;
            // Every child's Canvas.Left and Top are multiplied by zoomDelta, and each child gets
            // the shared MTransform as its RenderTransform. For example, Left 50 with a zoomDelta
            // of 1.25 becomes 62.5.
            foreach (UIElement element in m_Canvas.Children)
            {
                var oldLeft = Canvas.GetLeft(element);
                var oldTop = Canvas.GetTop(element);
                var left = oldLeft * zoomDelta;
                var top = oldTop * zoomDelta;
                Canvas.SetLeft(element, left);
                Canvas.SetTop(element, top);
                element.RenderTransform = m_Canvas.MTransform;
            }
        }

        #endregion

        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selection info is captured and the thumb's canvas position is stored in _oldPosition
            // before SelectThumb runs, so both reflect the state before the click.
            GetSelectedElementInformation(null);

            var thumb = (Thumb)sender;
            this._oldPosition.X = Canvas.GetLeft(thumb);
            this._oldPosition.Y = Canvas.GetTop(thumb);
            SelectThumb(thumb);
        }
    }
}
