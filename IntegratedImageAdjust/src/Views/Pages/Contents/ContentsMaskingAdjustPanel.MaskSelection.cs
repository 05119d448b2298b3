/*
 * Lets the user select, layer, remove and drag mask shapes on a zoomable canvas, and tells the
 * rest of the app when the mask must be uploaded again. Shapes are kept in m_uiDictionary by guid,
 * and their handles are in m_anchorPoints, each tagged with its shape's guid. One shared set of
 * overlays shows the selection: m_currentBorder for images and ellipses, m_currentBezierBorder for
 * polygons, and m_BlendBorder with m_BlendPoint. UserControl_Loaded must run first, because it
 * adds those overlays to the canvas and sets their Tags to string.Empty. Each change that alters
 * the mask ends in UpdateMask, which posts an upload message through the dispatcher.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using static LorviZa.Controls.CubicBezierPolygon;

namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentsMaskingAdjustPanel
    {
        #region 接口
        /// <summary>
        /// Does nothing for a guid that is not in m_uiDictionary. isEnable decides whether the
        /// outline and the shape's anchors are shown. The method ends by storing the element as
        /// m_currentSeletedUIelement, except for "Default", which is stored as null.
        /// </summary>
        public void SetMaskSelected(string guid, bool isEnable, bool isGradation, double gradationValue, bool isInvert)
        {
            if(m_uiDictionary.ContainsKey(guid))
            {
                if (isEnable)
                {
                    // Gradation blending is applied only to an enabled mask, and before the
                    // outline overlays are rebuilt below.
                    this.GradationBlend(guid, isGradation, gradationValue, isInvert, false);
                }
                UIElement uiItem = m_uiDictionary[guid];

                // For an image or ellipse, the toolbar is switched to Selector so that
                // PanAndZoomCanvas_MouseDown will start a drag on the next left click. Polygons
                // start a drag in any tool mode.
                if(uiItem is not CubicBezierPolygon)
                {
                    toolBar.SelectTools = SelectTools.Selector;
                }
                
                // The shape's own layer is read so the outline overlays can be placed at that same
                // ZIndex.
                int zindex = Panel.GetZIndex(uiItem);
                double left;
                double top;
                // Only anchors tagged with this guid can become visible, and only when isEnable is
                // true. Every other anchor is hidden, so at most one shape shows its handles.
                foreach (var Point in m_anchorPoints)
                {
                    if(Point.Tag == guid)
                    {
                        if(isEnable)
                        {
                            Point.IsVisibility = true;
                        }
                        else
                        {
                            Point.IsVisibility = false;
                        }
                    }
                    else
                    {
                        Point.IsVisibility = false;
                    }
                }
                // These are the shape's canvas coordinates. The outlines are placed here, after
                // the image branch below has offset them.
                left = Canvas.GetLeft(uiItem);
                top = Canvas.GetTop(uiItem);
                if (uiItem is Image)
                {
                    Image image = uiItem as Image;

                    if (image != null)
                    {
                        // The "Default" image never gets a border, and it is later left out of
                        // m_currentSeletedUIelement.
                        if (guid.Equals("Default"))
                        {
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            //设置左上角补偿
                            left -= m_borderThickness / m_ViewModel.Scale;
                            // Dividing by Scale keeps the on-screen stroke the same width at any
                            // zoom. With thickness 2 and Scale 0.5, the border moves 4 units up
                            // and left and grows by 8 in each direction. The stroke, which a WPF
                            // Rectangle draws inside its bounds, then rings the image exactly.
                            top -= m_borderThickness / m_ViewModel.Scale;
                            // 设置 m_currentBorder 的属性以跟踪 uiItem
                            m_currentBorder.Width = image.Width + 2 * m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Height = image.Height + 2 * m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Fill = Brushes.Transparent;
                            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Stroke = m_BorderColorBrush;
                            m_currentBorder.Tag = guid;
                            if (isEnable)
                            {
                                m_currentBorder.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                m_currentBorder.Visibility = Visibility.Hidden;
                            }
                            // Images get a solid outline; the ellipse branch below uses a dashed
                            // one.
                            m_currentBorder.StrokeDashArray = null;
                            m_currentBorder.IsHitTestVisible = false;
                        }
                        // The polygon outline is hidden and all anchor selection is cleared,
                        // because an image is now the selection.
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                        SetPolygonUnselected(null);
                    }
                    else
                    {
                        // The exception is thrown and caught at once only so that it is logged
                        // with location info. Selection then carries on as normal.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                        }
                        catch (InvalidOperationException exc)
                        {
                            LogUtils.Error(exc);
                        }
                    }
                }
                else if (uiItem is System.Windows.Shapes.Ellipse)
                {
                    // The ellipse border takes the ellipse's size at its own left/top with no
                    // offset. Its dash length of 2/Scale keeps the dashes the same on-screen
                    // length at any zoom.
                    System.Windows.Shapes.Ellipse ellipse = uiItem as System.Windows.Shapes.Ellipse;
                    m_currentBorder.Width = ellipse.Width;
                    m_currentBorder.Height = ellipse.Height;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    m_currentBorder.Stroke = m_BorderColorBrush;
                    m_currentBorder.Tag = guid;
                    if (isEnable)
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBorder.Visibility = Visibility.Hidden;
                    }
                    // 设置虚线的样式
                    m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / m_ViewModel.Scale };
                    m_currentBorder.IsHitTestVisible = false;
                    SetPolygonUnselected(null);
                }
                else if (uiItem is CubicBezierPolygon)
                {
                    // Polygons use the bezier outline in place of the rectangle border. The
                    // outline is given the polygon's point and control-point collections, a
                    // 5/Scale stroke and no fill, then placed at the polygon's position and layer.
                    CubicBezierPolygon cubicBezierPolygon = (CubicBezierPolygon)uiItem;
                    if (isEnable)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                    }
                    m_currentBezierBorder.Tag = guid;
                    m_currentBezierBorder.PointCollection = cubicBezierPolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                    m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
                    m_currentBezierBorder.Fill = null;
                    // The polygon's CanvasLeft/CanvasTop are synced from its attached Canvas
                    // position before the outline is refreshed.
                    cubicBezierPolygon.CanvasLeft = left;
                    cubicBezierPolygon.CanvasTop = top;
                    // Refresh runs after the point collections and stroke have been assigned, so
                    // it draws the new outline.
                    m_currentBezierBorder.Refresh(true);
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                    Canvas.SetLeft(m_currentBezierBorder, left);
                    Canvas.SetTop(m_currentBezierBorder, top);

                    // Zero thickness plus Collapsed keeps the rectangle border from showing or
                    // taking layout space while a polygon is selected.
                    m_currentBorder.StrokeThickness = 0;
                    m_currentBorder.Visibility = Visibility.Collapsed;
                    SetPolygonUnselected(cubicBezierPolygon);

                    // Only the black-level page applies the polygon as a mask here; the contents
                    // mask page does not.
                    if (m_AddShapeUIType == AddShapeUIType.BlackLevelPage)
                    {
                        UIElementMask(cubicBezierPolygon);
                    }
                }

                // The bezier control lines are hidden after each selection, whatever the shape
                // type.
                SetBezierLineVisibility(false);
                // The rectangle border is layered and placed even in the polygon case, where it is
                // collapsed, so its Tag, ZIndex and position always follow the last selection.
                Panel.SetZIndex(m_currentBorder,zindex);
                Canvas.SetLeft(m_currentBorder, left);
                Canvas.SetTop(m_currentBorder, top);
                // Keeping "Default" out of m_currentSeletedUIelement means that moving it does not
                // trigger UpdateMask in PanAndZoomCanvas_LeftMouseUp.
                if (!guid.Equals("Default"))
                {
                    m_currentSeletedUIelement = uiItem as FrameworkElement;
                }
                else
                {
                    m_currentSeletedUIelement = null;
                }
            }
        }

        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            // Clears IsSelected on every anchor point in m_anchorPoints.
            foreach (var point in m_anchorPoints)
            {
                point.IsSelected = false;
            }
        }

        /// <summary>
        /// 切图层时重置Zindex
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="zindex"></param>
        public void ResetZindex(string guid, int zindex)
        {
            // Elements are matched by their Tag string, not by the dictionary key. Each element
            // whose Tag equals guid takes the new layer.
            foreach (var item in m_uiDictionary)
            {
                if (item.Value is FrameworkElement)
                {
                    FrameworkElement uiitem = item.Value as FrameworkElement;

                    if (uiitem != null)
                    {
                        if (uiitem.Tag != null)
                        {
                            string itemTag = uiitem.Tag.ToString();

                            if (itemTag != null && itemTag.Equals(guid))
                            {
                                Panel.SetZIndex(uiitem, zindex);
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("uiitem is null"));
                        }
                        catch (InvalidOperationException exc)
                        {
                            LogUtils.Error(exc);
                        }
                    }
                }
            }        

            // The overlay Tags start as string.Empty in UserControl_Loaded and get a guid only
            // from SetMaskSelected. Until then they match no real guid and keep their layer.
            string bezierBorderTag = m_currentBezierBorder.Tag.ToString();

            if (bezierBorderTag != null)
            {
                if (bezierBorderTag.Equals(guid))
                {
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("bezierBorderTag is null"));
                }
                catch (InvalidOperationException exc)
                {
                    LogUtils.Error(exc);
                }
            }

            string currentBorderTag = m_currentBorder.Tag.ToString();

            if (currentBorderTag != null)
            {
                if (currentBorderTag.Equals(guid))
                {
                    Panel.SetZIndex(m_currentBorder, zindex);
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("currentBorderTag is null"));
                }
                catch (InvalidOperationException exc)
                {
                    LogUtils.Error(exc);
                }
            }

            string blendBorderTag = m_BlendBorder.Tag.ToString();

            if (blendBorderTag != null)
            {
                if (blendBorderTag.Equals(guid))
                {
                    // The blend border sits one layer above the shape so it draws over it. A
                    // zindex of 3 puts the blend border and blend point at 4.
                    Panel.SetZIndex(m_BlendBorder, zindex + 1);
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("blendBorderTag is null"));
                }
                catch (InvalidOperationException exc)
                {
                    LogUtils.Error(exc);
                }
            }

            // m_BlendPoint is matched through its Key, not a Tag, and gets the same +1 layer as
            // the blend border.
            if (guid.Equals(m_BlendPoint.Key))
            {
                m_BlendPoint.Zindex = zindex + 1;
            }

            foreach (var point in m_anchorPoints)
            {
                // Anchors take the shape's own layer, not the +1 used for the blend overlays.
                if (point.Tag == guid)
                {
                    point.Zindex = zindex;
                }
            }
        }

        /// <summary>
        /// Does nothing for an unknown guid. Otherwise it removes the element and its anchor thumbs
        /// from the canvas and hides all selection overlays, whichever shape was selected. It then
        /// drops the entry and asks for a mask upload.
        /// </summary>
        public void RemoveUIElement(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement removedItem = m_uiDictionary[guid];
                m_Canvas.Children.Remove(removedItem);
                // ToList takes a snapshot first, because removing from m_anchorPoints while the
                // lazy Where query is still enumerating it would throw InvalidOperationException.
                var pointsToRemove = m_anchorPoints.Where(itp => itp.Tag == guid).ToList(); // 使用 ToList 创建副本
                foreach (var point in pointsToRemove)
                {
                    m_Canvas.Children.Remove(point.Thumb);
                    m_anchorPoints.Remove(point);
                }
                SetBezierLineVisibility(false);
                m_currentBezierBorder.Visibility = Visibility.Collapsed;
                m_currentBorder.Visibility = Visibility.Collapsed;
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;
                m_uiDictionary.Remove(guid);
                UpdateMask();
            }
        }

        /// <summary>
        /// For an image, the new bitmap replaces the source, and when isInvert is set, the inverted
        /// copy from InvertIMG replaces it again. Non-image shapes keep their content. Either way
        /// the shape is then reselected as enabled with no gradation, and the mask is re-uploaded.
        /// </summary>
        public void ChangeImagePath(string guid, BitmapImage bitmapimage, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid)) 
            {
                UIElement removedItem = m_uiDictionary[guid];
                if (removedItem is Image)
                {
                    Image removedImage = (Image)removedItem;
                    removedImage.Source = bitmapimage;
                    if (isInvert)
                    {
                        removedImage.Source = InvertIMG((BitmapSource)(removedImage.Source));
                    }
                }
                SetMaskSelected(guid, true, false, 0, isInvert);
                UpdateMask();
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is re-added to the
        /// visual tree. m_IsInit limits the event wiring and overlay creation to the first time, so
        /// handlers are not attached twice.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_IsInit)
            {
                // Mouse down is listened for on _canvas, while mouse up and mouse move are
                // listened for on m_Canvas.
                this._canvas.MouseDown += new MouseButtonEventHandler(PanAndZoomCanvas_MouseDown);
                this.m_Canvas.MouseLeftButtonUp += new MouseButtonEventHandler(PanAndZoomCanvas_LeftMouseUp);
                this.m_Canvas.MouseMove += new MouseEventHandler(PanAndZoomCanvas_MouseMove);
                m_Canvas.Background = m_InvertColorBrush;
                if (m_ViewModel.HasContextMenu)
                {
                    this.AddPanAndZoomCanvasContentMenu(m_Canvas);
                }

                // The blend border never takes hits, so clicks pass through it to the shapes
                // underneath.
                m_BlendBorder.IsHitTestVisible = false;
                m_BlendBorder.Tag = string.Empty;
                m_BlendBorder.Fill = Brushes.Transparent;
                m_BlendBorder.StrokeThickness = m_borderThickness;
                m_BlendBorder.Stroke = m_BorderColorBrush;

                m_currentBorder.Tag = string.Empty;

                m_currentBezierBorder.Tag = string.Empty;
                m_currentBezierBorder.Stroke = m_BorderColorBrush;
                m_currentBezierBorder.StrokeThickness = m_borderThickness;
                m_currentBezierBorder.MouseLeftButtonDown += new MouseButtonEventHandler(BezierBorder_MouseLeftButtonDown);
                m_currentBezierBorder.MouseRightButtonDown += new MouseButtonEventHandler(BezierBorder_MouseRightButtonDown);
                m_currentBezierBorder.MouseMove += new MouseEventHandler(BezierBorder_MouseMove);
                m_currentBezierBorder.MouseUp += new MouseButtonEventHandler(BezierBorder_MouseUp);
                AddContentMenu(m_currentBezierBorder);
                // Children added later are drawn on top of earlier ones at equal ZIndex. So the
                // thumbs added below draw over the lines and the borders.
                m_Canvas.Children.Add(m_currentBezierBorder);
                m_Canvas.Children.Add(m_BlendBorder);
                m_Canvas.Children.Add(m_currentBorder);

                m_BlendPoint.Draw();
                m_BezierPoint1.Draw();
                m_BezierPoint2.Draw();

                m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(BezierThumb_PreviewMouseLeftButtonDown);
                m_BezierPoint1.Thumb.MouseMove += new MouseEventHandler(BezierThumb_MouseMove);
                m_BezierPoint1.Thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(BezierThumb_DragDelta);
                m_BezierPoint1.Thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(BezierThumb_DragCompleted);

                m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(BezierThumb_PreviewMouseLeftButtonDown);
                m_BezierPoint2.Thumb.MouseMove += new MouseEventHandler(BezierThumb_MouseMove);
                m_BezierPoint2.Thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(BezierThumb_DragDelta);
                m_BezierPoint2.Thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(BezierThumb_DragCompleted);

                // The blend point has its own down, drag and complete handlers, but shares
                // BezierThumb_MouseMove with the bezier control points.
                m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
                m_BlendPoint.Thumb.MouseMove += new MouseEventHandler(BezierThumb_MouseMove);
                m_BlendPoint.Thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(BlendThumb_DragDelta);
                m_BlendPoint.Thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(BlendThumb_DragCompleted);

                m_BezierLine1 = new Line {
                    StrokeThickness = m_borderThickness,
                    Stroke = m_BorderColorBrush,
                };
                m_BezierLine2 = new Line
                {
                    StrokeThickness = m_borderThickness,
                    Stroke = m_BorderColorBrush,
                };
                m_Canvas.Children.Add(m_BezierLine1);
                m_Canvas.Children.Add(m_BezierLine2);
                m_Canvas.Children.Add(m_BezierPoint1.Thumb);
                m_Canvas.Children.Add(m_BezierPoint2.Thumb);
                m_Canvas.Children.Add(m_BlendPoint.Thumb);

                // Every overlay starts hidden, and SetMaskSelected later reveals the ones it
                // needs. ResetScale runs last, once m_IsInit is set.
                m_BlendPoint.IsVisibility = false;
                m_currentBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;
                m_IsInit = true;
                this.ResetScale();
            }
            // Outside the one-time block, this runs on every Loaded, so on the contents mask page
            // the camera image's opacity mask is cleared each time the control loads.
            if (m_AddShapeUIType == AddShapeUIType.ContentsMaskAdjustPage)
            {
                cameraImage.OpacityMask = null;
            }
        }

        /// <summary>
        /// The items are added in the fixed order Reset, FlipVertical, FlipHorizontal.
        /// Canvas_ContextMenu_Opened relabels them by index 0 to 2, so this order must not change.
        /// </summary>
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            //增加右键的菜单事件
            canvas.ContextMenu = new ContextMenu();
            MenuItem resetItem = new MenuItem
            {
                Header = m_ViewModel.MenuItem_Reset
            };
            resetItem.Click += ResetItem_Click;
            canvas.ContextMenu.Items.Add(resetItem);

            MenuItem flipVertical = new MenuItem
            {
                Header = m_ViewModel.MenuItem_FlipVertical
            };
            flipVertical.Click += FlipVerItem_Click;
            canvas.ContextMenu.Items.Add(flipVertical);

            MenuItem flipHorizontal = new MenuItem
            {
                Header = m_ViewModel.MenuItem_FlipHorizontal
            };
            flipHorizontal.Click += FlipHorItem_Click;
            canvas.ContextMenu.Items.Add(flipHorizontal);

            canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
        }

        /// <summary>
        /// The headers are reread from the language texts each time the menu opens, so a language
        /// switch shows up without rebuilding the menu.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu contextMenu)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("GL_Reset");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("GL_FlipVertical");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("GL_FlipHorizontal");
            }
        }

        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            // Negating the value toggles the horizontal flip, so a second click restores it. The
            // mask is uploaded again because the flip changes it.
            m_ViewModel.FlipX = -m_ViewModel.FlipX;
            UpdateMask();
        }

        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.FlipY = -m_ViewModel.FlipY;
            UpdateMask();
        }

        /// <summary>
        /// Removes every anchor thumb and shape from the canvas and replaces both collections with
        /// new empty ones. The bezier and blend point thumbs stay on the canvas and are only
        /// hidden. Other listeners are notified through ContentsMaskReset before the mask upload is
        /// queued.
        /// </summary>
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (var point in m_anchorPoints)
            {
                m_Canvas.Children.Remove(point.Thumb);
            }

            m_anchorPoints = new List<AnchorPoint>();
            foreach (var item in m_uiDictionary)
            {
                m_Canvas.Children.Remove(item.Value);
            }
            m_uiDictionary = new Dictionary<string, UIElement>();         
            SetBezierLineVisibility(false);
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            m_currentSeletedUIelement = null;
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ContentsMaskReset);
            UpdateMask();
        }

        /// <summary>
        /// BeginInvoke queues the message on the UI dispatcher, so it is sent after the calling
        /// handler returns. The contents mask page sends ContentsMaskUpload; any other page type
        /// sends BlcakLevelMaskUpload.
        /// </summary>
        private void UpdateMask()
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (m_AddShapeUIType == AddShapeUIType.ContentsMaskAdjustPage)
                {
                    WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ContentsMaskUpload);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.BlcakLevelMaskUpload);
                }
            }));
        }

        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The middle button stores the press point in canvas coordinates, through the inverse
            // of the canvas transform, as the anchor for panning.
            if (e.ChangedButton == MouseButton.Middle)
            {
                this.m_Canvas.InitialMousePosition = this.m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }
            

            // e.Source is the element that raised the event, which can be a shape, a thumb or the
            // canvas itself.
            UIElement uiitem = (UIElement)e.Source;

            if (e.ChangedButton == MouseButton.Left)
            {
                // 检查是否是直接拖动imageControl，并且当前模式是Selector  
                if (toolBar.SelectTools == SelectTools.Selector || uiitem is CubicBezierPolygon)
                {
                    // 检查是否击中了当前画布上的子元素  
                    if (m_Canvas.Children.Contains(uiitem))
                    {
                        // The drag offset is the element's left/top minus the mouse point divided
                        // by ScaleX/ScaleY. A mouse at (200,100) with scale 2 gives (100,50), and
                        // an element at (80,40) gives a DraggingDelta of (-20,-10).
                        m_Canvas.SelectedElement = uiitem;   
                        Point currentPosition = Mouse.GetPosition(this);
                        currentPosition.X = currentPosition.X / m_ViewModel.ScaleX;
                        currentPosition.Y = currentPosition.Y / m_ViewModel.ScaleY;
                        double left = Canvas.GetLeft(this.m_Canvas.SelectedElement);
                        double top = Canvas.GetTop(this.m_Canvas.SelectedElement);
                        Point itemposi = new Point(left, top);
                        // Dragging is turned on below even when the hit element is not a direct
                        // child of the canvas. In that case SelectedElement and DraggingDelta keep
                        // whatever values they already had.
                        m_Canvas.DraggingDelta = itemposi - currentPosition;
                    }
                    // 开启拖动状态  
                    this.m_Canvas.Dragging = true;
                }
            }
        }

        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releases capture and ends the drag on any left button release.
            this.m_Canvas.SelectedElement?.ReleaseMouseCapture();
            this.m_Canvas.Dragging = false;
            this.m_Canvas.SelectedElement = null;
            // The mask is uploaded only when the Moving flag was raised during the drag and a
            // non-Default shape is selected. Moving is then cleared so the next release starts
            // fresh.
            if(this.m_Canvas.Moving)
            {
                if (m_currentSeletedUIelement != null)
                {
                    UpdateMask();
                }
                this.m_Canvas.Moving = false;
            }
        }
        #endregion
    }
}
