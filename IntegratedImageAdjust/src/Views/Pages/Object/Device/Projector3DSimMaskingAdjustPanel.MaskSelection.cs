/*
 * Manages how the masking panel's mask shapes are shown, selected, re-stacked, removed and given
 * new images, and runs the canvas right-click menu and the start and end of a drag. Mask elements
 * live in m_uiDictionary under a guid key, and their anchor handles in m_anchorPoints carry the
 * same guid in Tag. One shared set of overlays (m_currentBorder, m_currentBezierBorder,
 * m_BlendBorder, m_BlendPoint) is moved onto whichever mask is selected. The key "Default" is
 * treated specially, and "Line" names the four guide lines rather than a dictionary entry. Most
 * changes end in UpdateMask, which only sends a MaskUpload message.
 */
using System;
using System.Linq;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using Shapes = System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Messaging;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Path = System.IO.Path;
using Cursors = System.Windows.Input.Cursors;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Application = System.Windows.Application;
using System.Windows.Controls;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using log4net;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimMaskingAdjustPanel
    {

        #region [1. SetMask 繪製mask]
        /// <summary>
        /// Shows or hides one mask and its anchor handles, or the guide-line set when guid is
        /// "Line", then sends a mask upload unless isUpdateMask is false. A guid that is neither a
        /// dictionary key nor "Line" changes nothing but still triggers the upload.
        /// </summary>
        public void SetMaskEnable(string guid, bool isEnable, bool isUpdateMask = true)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                var uiitem = m_uiDictionary[guid];
                if (isEnable)
                {
                    // The rectangular selection border is never turned on for "Default", which
                    // matches SetMaskSelected hiding it for that key.
                    if (guid != "Default")
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }
                    // Only shapes other than ellipses and images get the curve outline; ellipses
                    // and images rely on the rectangular border alone.
                    if (uiitem is not Shapes.Ellipse && uiitem is not Image)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    uiitem.Visibility = Visibility.Visible;
                }
                else
                {
                    // Disabling hides every shared selection overlay, not just ones tied to this
                    // guid, because one set of overlays serves whichever mask is selected.
                    SetBezierLineVisibility(false);
                    m_currentBorder.Visibility = Visibility.Hidden;
                    m_BlendBorder.Visibility = Visibility.Hidden;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_BlendPoint.IsVisibility = false;
                    uiitem.Visibility = Visibility.Hidden;
                }

                // Only handles tagged with this guid change here; handles of other masks keep
                // their current visibility.
                foreach (var item in m_anchorPoints)
                {
                    if (item.Tag == guid)
                    {
                        if (isEnable)
                        {
                            item.IsVisibility = true;
                        }
                        else
                        {
                            item.IsVisibility = false;
                        }
                    }

                }

            }
            else if (guid.Equals("Line"))
            {
                // "Line" is matched by substring, so every handle whose tag contains "Line"
                // follows isEnable, and all other handles are hidden in either case.
                foreach (var item in m_anchorPoints)
                {
                    if (item.Tag.Contains("Line"))
                    {
                        if (isEnable)
                        {
                            item.IsVisibility = true;
                        }
                        else
                        {
                            item.IsVisibility = false;
                        }
                    }
                    else
                    {
                        item.IsVisibility = false;
                    }
                }

                // The lines get IsEnabled as well as Visibility, so hidden lines are also
                // disabled; the center polygon is toggled here but not in SetMaskSelected.
                if (isEnable)
                {
                    m_LineLeft.Visibility = Visibility.Visible;
                    m_LineRight.Visibility = Visibility.Visible;
                    m_LineUp.Visibility = Visibility.Visible;
                    m_LineDown.Visibility = Visibility.Visible;
                    m_LineLeft.IsEnabled = true;
                    m_LineRight.IsEnabled = true;
                    m_LineUp.IsEnabled = true;
                    m_LineDown.IsEnabled = true;

                    m_LineDownPolygon.Visibility = Visibility.Visible;
                    m_LineUpPolygon.Visibility = Visibility.Visible;
                    m_LineRightPolygon.Visibility = Visibility.Visible;
                    m_LineLeftPolygon.Visibility = Visibility.Visible;
                    m_centerPolygon.Visibility = Visibility.Visible;
                }
                else
                {
                    m_LineDown.Visibility = Visibility.Collapsed;
                    m_LineUp.Visibility = Visibility.Collapsed;
                    m_LineRight.Visibility = Visibility.Collapsed;
                    m_LineLeft.Visibility = Visibility.Collapsed;
                    m_LineLeft.IsEnabled = false;
                    m_LineRight.IsEnabled = false;
                    m_LineUp.IsEnabled = false;
                    m_LineDown.IsEnabled = false;

                    m_LineDownPolygon.Visibility = Visibility.Collapsed;
                    m_LineUpPolygon.Visibility = Visibility.Collapsed;
                    m_LineRightPolygon.Visibility = Visibility.Collapsed;
                    m_LineLeftPolygon.Visibility = Visibility.Collapsed;
                    m_centerPolygon.Visibility = Visibility.Collapsed;
                }
            }
            // Callers that change several masks in a row can pass false and upload once at the
            // end.
            if (isUpdateMask)
            {
                UpdateMask();
            }
        }

        /// <summary>
        /// Moves the shared selection overlays onto one mask and shows only its handles, or selects
        /// the guide lines when guid is "Line". Nothing is uploaded here; callers such as
        /// ChangeImagePath call UpdateMask afterwards.
        /// </summary>
        public void SetMaskSelected(string guid, bool isEnable, bool isGradation, double gradationValue, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                if (isEnable)
                {
                    // Gradation is applied only when selecting; deselecting leaves the blend state
                    // as it is.
                    GradationBlend(guid, isGradation, gradationValue, isInvert, false);
                }

                var uiitem = m_uiDictionary[guid];

                // Images and ellipses switch the tool bar to Selector, so they can be dragged.
                // Bezier polygons keep the current tool, because PanAndZoomCanvas_MouseDown lets
                // them be dragged under any tool.
                bool isQuad = uiitem is not CubicBezierPolygon;
                if (isQuad)
                {
                    toolBar.SelectTools = SelectTools.Selector;
                }

                int zindex = Panel.GetZIndex(uiitem);

                // Unlike SetMaskEnable, every handle not tagged with this guid is hidden, so only
                // the selected mask's handles remain.
                foreach (var item in m_anchorPoints)
                {
                    if (item.Tag == guid)
                    {
                        if (isEnable)
                        {
                            item.IsVisibility = true;
                        }
                        else
                        {
                            item.IsVisibility = false;
                        }
                    }
                    else
                    {
                        item.IsVisibility = false;
                    }
                }


                // The element's canvas position is reused below to place the overlay borders.
                var left = Canvas.GetLeft(uiitem);
                var top = Canvas.GetTop(uiitem);

                if (uiitem is Image)
                {
                    var image = uiitem as Image;
                    if (image != null)
                    {
                        if (guid.Equals("Default"))
                        {
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // The border is pushed outward by one stroke width on each side so it
                            // does not cover the image. With m_borderThickness 2 and Scale 0.5 the
                            // stroke is 4 canvas units, so the border starts 4 units up and left
                            // and is 8 units wider and taller than the image. Dividing by Scale
                            // keeps the on-screen thickness the same at any zoom.
                            left -= (m_borderThickness / m_ViewModel.Scale);
                            top -= (m_borderThickness / m_ViewModel.Scale);
                            m_currentBorder.Width = image.Width + 2 * (m_borderThickness / m_ViewModel.Scale);
                            m_currentBorder.Height = image.Height + 2 * (m_borderThickness / m_ViewModel.Scale);
                            m_currentBorder.Fill = Brushes.Transparent;
                            m_currentBorder.StrokeThickness = (m_borderThickness / m_ViewModel.Scale);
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

                            // A null dash array gives images a solid border, unlike the dashed
                            // ellipse border below.
                            m_currentBorder.StrokeDashArray = null;
                            m_currentBorder.IsHitTestVisible = false;
                        }
                        m_currentBezierBorder.Visibility = Visibility.Hidden;

                        SetPolygonUnselected(null);
                    }
                    else
                    {
                        try
                        {
                            Utilities.DebugInfo.GetLocation();
                            throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("image is null"));

                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }

                }
                else if (uiitem is Shapes.Ellipse)
                {
                    Shapes.Ellipse ellipse = (Shapes.Ellipse)uiitem;
                    // The ellipse border matches the ellipse size with no outward offset. Its dash
                    // length of 2 / Scale keeps dashes the same length on screen as the zoom
                    // changes.
                    m_currentBorder.Width = ellipse.Width;
                    m_currentBorder.Height = ellipse.Height;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;

                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = (m_borderThickness / m_ViewModel.Scale);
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
                    m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale };
                    m_currentBorder.IsHitTestVisible = false;

                    SetPolygonUnselected(null);

                }
                else
                {
                    if (uiitem is CubicBezierPolygon)
                    {
                        CubicBezierPolygon cubicBezierPolygon = (CubicBezierPolygon)uiitem;

                        if (isEnable)
                        {
                            m_currentBezierBorder.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            m_currentBezierBorder.Visibility = Visibility.Hidden;
                        }
                        m_currentBezierBorder.Tag = guid;
                        // The outline reuses the polygon's own point and control-point
                        // collections, is redrawn with Refresh, and takes z-index 998 so it sits
                        // over masks stacked lower.
                        m_currentBezierBorder.PointCollection = cubicBezierPolygon.PointCollection;
                        m_currentBezierBorder.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                        m_currentBezierBorder.StrokeThickness = 6 / m_ViewModel.Scale;
                        m_currentBezierBorder.Fill = null;
                        m_currentBezierBorder.Refresh(true);
                        Panel.SetZIndex(m_currentBezierBorder, 998);
                        Canvas.SetLeft(m_currentBezierBorder, left);
                        Canvas.SetTop(m_currentBezierBorder, top);

                        // The rectangular border is zeroed and collapsed so only the curve outline
                        // marks a selected polygon, though it is still positioned below.
                        m_currentBorder.StrokeThickness = 0;
                        m_currentBorder.Visibility = Visibility.Collapsed;
                        SetPolygonUnselected(cubicBezierPolygon);

                    }

                }

                // After every branch, the bezier lines are hidden and the rectangular border is
                // placed at the element's position on z-index 998, even when it was just hidden.
                SetBezierLineVisibility(false);

                Panel.SetZIndex(m_currentBorder, 998);
                Canvas.SetLeft(m_currentBorder, left);
                Canvas.SetTop(m_currentBorder, top);

                // "Default" can be shown as selected but is never stored as the current element,
                // so PanAndZoomCanvas_LeftMouseUp does not upload on its behalf.
                if (!guid.Equals("Default"))
                {
                    m_currentSeletedUIelement = uiitem as FrameworkElement;
                }
                else
                {
                    m_currentSeletedUIelement = null;
                }
                return;
            }
            else if (guid.Equals("Line"))
            {
                // The guide lines are always dragged with the Selector tool, so it is forced here.
                toolBar.SelectTools = SelectTools.Selector;

                foreach (var item in m_anchorPoints)
                {
                    if (item.Tag.Contains("Line"))
                    {
                        if (isEnable)
                        {
                            item.IsVisibility = true;
                        }
                        else
                        {
                            item.IsVisibility = false;
                        }
                    }
                    else
                    {
                        item.IsVisibility = false;
                    }
                }

                m_currentBorder.Visibility = Visibility.Hidden;
                m_currentBezierBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_BlendPoint.IsVisibility = false;
                SetBezierLineVisibility(false);
                // SetPolygonUnselected collapses the four lines, so it must run before the
                // isEnable block that shows them again. When disabling, the lines stay collapsed
                // from this call and only their polygons are collapsed below.
                SetPolygonUnselected(null);
                if (isEnable)
                {
                    m_LineLeft.Visibility = Visibility.Visible;
                    m_LineRight.Visibility = Visibility.Visible;
                    m_LineUp.Visibility = Visibility.Visible;
                    m_LineDown.Visibility = Visibility.Visible;
                    m_LineDownPolygon.Visibility = Visibility.Visible;
                    m_LineUpPolygon.Visibility = Visibility.Visible;
                    m_LineRightPolygon.Visibility = Visibility.Visible;
                    m_LineLeftPolygon.Visibility = Visibility.Visible;
                }
                else
                {
                    m_LineDownPolygon.Visibility = Visibility.Collapsed;
                    m_LineUpPolygon.Visibility = Visibility.Collapsed;
                    m_LineRightPolygon.Visibility = Visibility.Collapsed;
                    m_LineLeftPolygon.Visibility = Visibility.Collapsed;
                }
                // No mask element stays selected while the lines are, so a later mouse-up does not
                // call UpdateSeletecdMask.
                m_currentSeletedUIelement = null;
            }

        }

        /// <summary>
        /// Clears the selected state of every anchor handle and collapses the four guide lines,
        /// whatever polygon is passed.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            m_LineLeft.Visibility = Visibility.Collapsed;
            m_LineRight.Visibility = Visibility.Collapsed;
            m_LineUp.Visibility = Visibility.Collapsed;
            m_LineDown.Visibility = Visibility.Collapsed;
        }
        #endregion


        /// <summary>
        /// Gives every mask element whose Tag text equals guid the z-index zindex.
        /// </summary>
        public void ResetZindex(string guid, int zindex)
        {
            foreach (var item in m_uiDictionary)
            {
                if (item.Value is FrameworkElement)
                {
                    var uiitem = item.Value as FrameworkElement;
                    if (uiitem != null)
                    {
                        // Matching is on the element's Tag, not on its dictionary key, so every
                        // entry tagged with this guid is re-stacked.
                        if (uiitem.Tag.ToString().Equals(guid))
                        {
                            Panel.SetZIndex(uiitem, zindex);
                        }
                    }
                    else
                    {
                        try
                        {
                            Utilities.DebugInfo.GetLocation();
                            throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("uiitem is null"));

                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Removes a mask, its anchor handles and the shared overlays from the canvas, drops its
        /// dictionary entry and sends an upload. An unknown guid, including "Line", does nothing.
        /// </summary>
        public void RemoveUIElement(string guid)
        {
            var guidValue = guid;
            if (m_uiDictionary.ContainsKey(guidValue))
            {
                var uiitem = m_uiDictionary[guidValue];
                m_Canvas.Children.Remove(uiitem);

                // ToList takes a snapshot so the loop can remove handles from m_anchorPoints while
                // it runs. Enumerating the live Where query during removal would fail.
                foreach (var item in m_anchorPoints.Where(x => x.Tag == guidValue).ToList())
                {
                    m_Canvas.Children.Remove(item.Thumb);
                    m_anchorPoints.Remove(item);
                }
                SetBezierLineVisibility(false);
                m_currentBezierBorder.Visibility = Visibility.Collapsed;
                m_currentBorder.Visibility = Visibility.Collapsed;
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;

                // The dictionary entry is removed only after the canvas cleanup, which still needs
                // the element looked up above.
                m_uiDictionary.Remove(guidValue);

                UpdateMask();
            }
        }

        /// <summary>
        /// Replaces an image mask's bitmap, optionally inverted, then reselects the mask and
        /// uploads. A non-image entry keeps its content but is still reselected and uploaded.
        /// </summary>
        public void ChangeImagePath(string guid, BitmapImage bitmapimage, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {

                var uiitem = m_uiDictionary[guid];
                if (uiitem is Image)
                {
                    var image = (Image)uiitem;
                    image.Source = bitmapimage;

                    if (isInvert)
                    {
                        // Inversion is applied to the new bitmap and replaces it as the source.
                        image.Source = InvertIMG((BitmapSource)image.Source);
                    }
                }

                // The mask is reselected with gradation off and a value of 0, so the selection
                // overlays fit the new image size.
                SetMaskSelected(guid, true, false, 0, isInvert);
                UpdateMask();
            }
        }

        #region [Canvas右鍵]

        /// <summary>
        /// Builds the canvas context menu. The item order (Reset, Flip Vertical, Flip Horizontal)
        /// must stay fixed, because Canvas_ContextMenu_Opened reaches the items by index 0, 1 and
        /// 2.
        /// </summary>
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            canvas.ContextMenu = new System.Windows.Controls.ContextMenu();

            System.Windows.Controls.MenuItem resetItem = new System.Windows.Controls.MenuItem();
            resetItem.Header = m_ViewModel.MenuItem_Reset;
            resetItem.Click += ResetItem_Click;

            canvas.ContextMenu.Items.Add(resetItem);



            System.Windows.Controls.MenuItem flipVerItem = new System.Windows.Controls.MenuItem();
            flipVerItem.Header = m_ViewModel.MenuItem_FlipVertical;
            flipVerItem.Click += FlipVerItem_Click;

            canvas.ContextMenu.Items.Add(flipVerItem);

            System.Windows.Controls.MenuItem flipHorItem = new System.Windows.Controls.MenuItem();
            flipHorItem.Header = m_ViewModel.MenuItem_FlipHorizontal;
            flipHorItem.Click += FlipHorItem_Click;

            canvas.ContextMenu.Items.Add(flipHorItem);


            // The menu is opened by this handler at a computed spot rather than where the pointer
            // is.
            canvas.MouseRightButtonDown += Canvas_MouseRightButtonDown; ;

            canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;

        }
        /// <summary>
        /// Opens the context menu at the click point relative to grid, moved inward so the whole
        /// menu stays inside grid.
        /// </summary>
        private void Canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from routing further up the element tree.
            e.Handled = true;
            var contextMenu = ((Canvas)sender).ContextMenu;
            if (contextMenu == null)
            {
                return;
            }

            // The position is taken relative to grid, because the menu is placed relative to grid
            // below.
            var temppos = e.GetPosition(grid);
            //スクリーンの大きさが必要なので取る
            contextMenu.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            double sw = contextMenu.DesiredSize.Width;
            double sh = contextMenu.DesiredSize.Height;

            //mouseを基準にメニューのポジションを調整
            double mouseX = temppos.X;
            double mouseY = temppos.Y;
            //contextMenu.Visibilityでポップアップの場所をきめているわけではないので
            //画面の端の方で右クリックした場合に画面外にメニューが出てしまう。
            //これを防ぐためにチェックする
            if (mouseX + sw > grid.ActualWidth)
                mouseX = grid.ActualWidth - sw;
            // With grid 800 wide, a menu 150 wide and a click at X 700, the menu would end at 850,
            // so X becomes 650. If the menu is wider than grid the result is negative and is
            // clamped to 0.
            mouseX = Math.Max(0, mouseX);

            if (mouseY + sh > grid.ActualHeight)
                mouseY = grid.ActualHeight - sh;
            mouseY = Math.Max(0, mouseY);
            //ここでmouse座標をメニューの起点にしてもう一度座標計算
            contextMenu.PlacementTarget = grid;
            // With relative placement the offsets are measured from grid's top-left corner, so the
            // clamped values apply as they are.
            contextMenu.Placement = PlacementMode.Relative;
            contextMenu.HorizontalOffset = mouseX;
            contextMenu.VerticalOffset = mouseY;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Sets the menu item headers from the current language text each time the menu opens, and
        /// enables the items only while the mask setting is enabled.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as System.Windows.Controls.ContextMenu;
            if (contextMenu != null)
            {
                (contextMenu.Items[0] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("GL_Reset");
                (contextMenu.Items[1] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("GL_FlipVertical");
                (contextMenu.Items[2] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("GL_FlipHorizontal");
                // When _maskAdjustData is null the headers are still refreshed, but the items keep
                // their earlier enabled state and an error is logged.
                if (_maskAdjustData != null)
                {
                    (contextMenu.Items[0] as System.Windows.Controls.MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                    (contextMenu.Items[1] as System.Windows.Controls.MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                    (contextMenu.Items[2] as System.Windows.Controls.MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("_maskAdjustData is null"));

                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

            }
        }

        /// <summary>
        /// Mirrors the view horizontally on screen, then moves the outer border to match the new
        /// flip signs and asks for a mask upload.
        /// </summary>
        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            // At 0° and 180° a horizontal flip on screen negates FlipX. At 90° and 270° the axes
            // are swapped by the rotation, so FlipY is negated. Any other angle falls back to
            // FlipX.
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

            // Both flip signs are checked, not only the one just changed. -1 puts the border at
            // container width minus border width plus 22, for example 1920 − 1000 + 22 = 942. Any
            // other value, including 1, puts it at -22.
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


            // The upload runs first, then a MaskUpdateMarker message tells listeners to refresh
            // the markers for the flipped view.
            UpdateMask();
            WeakReferenceMessenger.Default.Send("", MessageToken.MaskUpdateMarker);

        }
        /// <summary>
        /// Mirrors the view vertically on screen, the counterpart of FlipHorItem_Click with the
        /// axes swapped.
        /// </summary>
        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            // At 0° and 180° a vertical flip negates FlipY. At 90° and 270° it negates FlipX.
            // Unknown angles fall back to FlipY.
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

            // The border is positioned the same way as in FlipHorItem_Click, so both flip handlers
            // leave it in the same place for the same signs.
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


            UpdateMask();
            WeakReferenceMessenger.Default.Send("", MessageToken.MaskUpdateMarker);

        }
        /// <summary>
        /// Resets the masks and the guide lines, broadcasts the reset, uploads the mask, refreshes
        /// the markers and finally resets the zoom.
        /// </summary>
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            // The local reset steps run before any message is sent, so the reset, upload and
            // marker messages are all sent after the mask and line state has been reset here.
            ResetMask();
            InitLineMask(true);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskReset);

            UpdateMask();
            WeakReferenceMessenger.Default.Send("", MessageToken.MaskUpdateMarker);

            ResetScale();
        }
        #endregion


        #region [UpdateMask]
        /// <summary>
        /// Does no drawing itself; it sends an empty MaskUpload message on the default
        /// weak-reference messenger, and its registered recipients handle the rest.
        /// </summary>
        private void UpdateMask()
        {
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskUpload);
        }
        #endregion

        /// <summary>
        /// Starts a drag of a canvas child on left press, and records the right-press position in
        /// untransformed canvas coordinates.
        /// </summary>
        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // The inverse of the canvas transform turns the panel position back into canvas
                // content coordinates, removing the current pan and zoom.
                m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }

            // e.Source is the element that raised the press, such as a mask shape or the canvas
            // image.
            UIElement originalSource = (UIElement)e.Source; //選択した箇所 image1（キャンバス）

            if (e.ChangedButton == MouseButton.Left)
            {
                // Bezier polygons can be dragged under any tool. Other elements can be dragged
                // only with the Selector tool, and only when they are direct children of m_Canvas.
                if (toolBar.SelectTools == SelectTools.Selector||originalSource is CubicBezierPolygon)
                {
                    if (m_Canvas.Children.Contains(originalSource))
                    {
                        m_Canvas.SelectedElement = originalSource;
                        Point p = Mouse.GetPosition(this);
                        // Dividing by the view scale turns the panel position into unscaled units.
                        // At ScaleX 2 a pointer at X 400 is stored as 200.
                        p.X = p.X / m_ViewModel.ScaleX;
                        p.Y = p.Y / m_ViewModel.ScaleY;
                        m_Canvas.PrePos = p;
                        m_Canvas.Dragging = true;

                    }
                }
            }
        }
        /// <summary>
        /// Ends any drag, and uploads the mask only if the canvas reports that the element actually
        /// moved while a mask element was selected.
        /// </summary>
        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_Canvas.SelectedElement?.ReleaseMouseCapture();
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;

            // A plain click without movement leaves Moving false, so nothing is uploaded. The flag
            // is cleared after use, so the next drag starts fresh.
            if (m_Canvas.Moving)
            {

                if (m_currentSeletedUIelement != null)
                {
                    UpdateMask();
                    UpdateSeletecdMask(string.Empty);
                }
                m_Canvas.Moving = false;
            }
        }
    }

}
