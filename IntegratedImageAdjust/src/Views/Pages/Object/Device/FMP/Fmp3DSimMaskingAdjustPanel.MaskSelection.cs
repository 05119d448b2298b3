/*
 * Drives the selection and visibility overlays of the mask-editing canvas. Elements are looked up
 * by guid in m_uiDictionary. The shared overlays (m_currentBorder, m_currentBezierBorder,
 * m_BlendBorder, m_BlendPoint, and the four guide lines with their polygons) are resized,
 * retagged, restacked or hidden to follow whichever element is being shown or selected. Anchor
 * points in m_anchorPoints are tied to elements by their Tag string, so showing, layering and
 * removing an element each walk that list and act on the points whose Tag matches. The guid "Line"
 * stands for the guide-line set instead of a dictionary entry, and an image keyed "Default" gets
 * no selection border. Most changes end in UpdateMask, and the canvas context menu flips the view
 * through view-model fields read and written by name.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using System;
using System.Linq;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Shows or hides one mask element along with the shared overlays. A guid found in
        /// m_uiDictionary toggles that element and its own anchor points. "Line" toggles the guide
        /// lines and every anchor whose Tag contains "Line", and hides all other anchors. Any other
        /// guid changes no visuals but still reaches the optional UpdateMask call at the end.
        /// </summary>
        public void SetMaskEnable(string guid,bool isEnable,bool isUpdateMask = true)
        {

            if (m_uiDictionary.ContainsKey(guid))
            {
                var uiitem = m_uiDictionary[guid];
                if (isEnable)
                {

                    m_currentBorder.Visibility = Visibility.Visible;
                    // Ellipses and images are outlined by m_currentBorder alone; every other
                    // element type also gets the curve outline m_currentBezierBorder.
                    if (!(uiitem is Ellipse) && !(uiitem is Image))
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                   
                    uiitem.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hiding clears every shared overlay, including the blend border and blend
                    // point, whichever element they currently follow.
                    SetBezierLineVisibility(false);
                    m_currentBorder.Visibility = Visibility.Hidden;
                    m_BlendBorder.Visibility = Visibility.Hidden;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;

                    m_BlendPoint.IsVisibility = false;
                    uiitem.Visibility = Visibility.Hidden;
                }

                // Only anchors tagged with exactly this guid change here; anchors of other
                // elements keep their state, unlike in SetMaskSelected, which hides them.
                foreach (var point in m_anchorPoints)
                {
                    if (point.Tag == guid)
                    {
                        if (isEnable)
                        {
                            point.IsVisibility = true;
                        }
                        else
                        {
                            point.IsVisibility = false;
                        }
                    }
                }

            }
            else if (guid.Equals("Line"))
            {

                foreach (var point in m_anchorPoints)
                {
                    // This uses Contains rather than equality, so any anchor whose Tag includes
                    // "Line" counts as part of the guide set; every other anchor is hidden.
                    if (point.Tag.Contains("Line"))
                    {
                        if (isEnable)
                        {
                            point.IsVisibility = true;
                        }
                        else
                        {
                            point.IsVisibility = false;
                        }
                    }
                    else
                    {
                        point.IsVisibility = false;
                    }

                }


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
                    m_LineDown.Visibility = Visibility.Collapsed;
                    m_LineUp.Visibility = Visibility.Collapsed;
                    m_LineRight.Visibility = Visibility.Collapsed;
                    m_LineLeft.Visibility = Visibility.Collapsed;
                    m_LineDownPolygon.Visibility = Visibility.Collapsed;
                    m_LineUpPolygon.Visibility = Visibility.Collapsed;
                    m_LineRightPolygon.Visibility = Visibility.Collapsed;
                    m_LineLeftPolygon.Visibility = Visibility.Collapsed;
                }
            }

            // Passing false skips the mask rebuild and leaves it to a later UpdateMask call.
            if(isUpdateMask)
                UpdateMask();

        }

        /// <summary>
        /// Makes guid the selected element. Its anchors follow isEnable while all other anchors are
        /// hidden, the shared border is fitted around it by element type, and
        /// m_currentSeletedUIelement is updated. The gradation, inversion and value arguments are
        /// only used when isEnable is true, when they are handed to GradationBlend. Stroke sizes
        /// are divided by Scale, read by name from the view model; with m_borderThickness 4 and
        /// Scale 2 the stroke is 2 canvas units.
        /// </summary>
        public void SetMaskSelected(string guid,bool isEnable,bool isGradation,double gradationValue, bool isInvert)
        {
            double Scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");
            if (m_uiDictionary.ContainsKey(guid))
            {
                if (isEnable)
                {
                    GradationBlend(guid, isGradation, gradationValue, isInvert, false);
                }

                var uiitem = m_uiDictionary[guid];
                // A curve polygon keeps the current tool; any other element switches the toolbar
                // back to the selector.
                if (!(uiitem is CubicBezierPolygon))
                    toolBar.SelectTools = SelectTools.Selector;

                
                
                // The element's z-index is captured so the overlays can be stacked at the same
                // level further down.
                int zindex = Panel.GetZIndex(uiitem);

                foreach (var point in m_anchorPoints)
                {
                    if (point.Tag == guid)
                    {
                        if (isEnable)
                        {
                            point.IsVisibility = true;
                        }
                        else
                        {
                            point.IsVisibility = false;
                        }
                    }
                    else
                    {
                        point.IsVisibility = false;
                    }

                }

                double itemLeft = Canvas.GetLeft(uiitem);
                double itemTop = Canvas.GetTop(uiitem);

                if (uiitem is Image)
                {
                    var image = uiitem as Image;
                    if (image != null)
                    {
                        // The "Default" image gets no outline; its border is hidden, and further
                        // down no element is recorded as selected.
                        if (guid.Equals("Default"))
                        {
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // The border grows outward by one stroke width on every side. With
                            // m_borderThickness 4 and Scale 2, an image at (10,10) sized 100×50
                            // gets a border at (8,8) sized 104×54.
                            itemLeft = itemLeft - m_borderThickness / Scale;
                            itemTop = itemTop - m_borderThickness / Scale;
                            m_currentBorder.Width = image.Width + 2 * m_borderThickness / Scale;
                            m_currentBorder.Height = image.Height + 2 * m_borderThickness / Scale;
                            m_currentBorder.Fill = Brushes.Transparent;
                            m_currentBorder.StrokeThickness = m_borderThickness / Scale;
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
                            m_currentBorder.StrokeDashArray = null;
                            m_currentBorder.IsHitTestVisible = false;
                        }
                        m_currentBezierBorder.Visibility = Visibility.Hidden;

                        // Clears anchor selection and collapses the four guide lines whenever a
                        // non-curve element is selected.
                        SetPolygonUnselected(null);

                    }
                    else
                    {
                        DebugInfo.Alert("image is null");
                    }
                }
                else if (uiitem is Ellipse)
                {
                    // An ellipse is outlined at its own size with no position offset, using a
                    // dashed stroke whose dash length 2/Scale shrinks as Scale grows.
                    var path = (Ellipse)uiitem;
                    m_currentBorder.Width = path.Width;
                    m_currentBorder.Height = path.Height;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;

                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness / Scale;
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
                    m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / Scale };
                    m_currentBorder.IsHitTestVisible = false;
                    SetPolygonUnselected(null);
                }
                else if(uiitem is CubicBezierPolygon)
                {
                    // A curve polygon is outlined by m_currentBezierBorder. That outline copies
                    // the polygon's anchor and control points and is redrawn by Refresh before
                    // being placed at the polygon's layer and position. The rectangular border is
                    // collapsed with zero stroke.
                    var path = (CubicBezierPolygon)uiitem;
                    
                   
                    if (isEnable)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                    }
                    m_currentBezierBorder.Tag = guid;
                    m_currentBezierBorder.PointCollection = path.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = path.ContrlPointCollection;
                    m_currentBezierBorder.StrokeThickness = 6 / Scale;
                    
                    m_currentBezierBorder.Fill = null;
                    m_currentBezierBorder.Refresh(true);
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                    Canvas.SetLeft(m_currentBezierBorder, itemLeft);
                    Canvas.SetTop(m_currentBezierBorder, itemTop);

                    m_currentBorder.StrokeThickness = 0;
                    m_currentBorder.Visibility = Visibility.Collapsed;
                    SetPolygonUnselected(path);
                }

                // These steps run for every dictionary element, so m_currentBorder sits at the
                // element's layer and position even when it is hidden or collapsed.
                SetBezierLineVisibility(false);
                Panel.SetZIndex(m_currentBorder, zindex);
                Canvas.SetLeft(m_currentBorder, itemLeft);
                Canvas.SetTop( m_currentBorder, itemTop);

                // "Default" leaves no current selection. An element not derived from
                // FrameworkElement would also give null through the as cast.
                if (!guid.Equals("Default"))
                {
                    m_currentSeletedUIelement = uiitem as FrameworkElement;
                }
                else
                {
                    m_currentSeletedUIelement = null;
                }
            }
            else if (guid.Equals("Line"))
            {
                // Selecting the guide set always returns to the selector tool and hides every
                // per-element overlay before the lines are shown.
                toolBar.SelectTools = SelectTools.Selector;

                foreach (var point in m_anchorPoints)
                {
                    if (point.Tag.Contains("Line"))
                    {
                        if (isEnable)
                        {
                            point.IsVisibility = true;
                        }
                        else
                        {
                            point.IsVisibility = false;
                        }
                    }
                    else
                    {
                        point.IsVisibility = false;
                    }

                }

                m_currentBorder.Visibility = Visibility.Hidden;
                m_currentBezierBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;

                m_BlendPoint.IsVisibility = false;

                SetBezierLineVisibility(false);
                SetPolygonUnselected(null);

                // When disabling, only the polygons are collapsed here; the four lines were
                // already collapsed by SetPolygonUnselected just above.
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
                m_currentSeletedUIelement = null;
            }

        }

        /// <summary>
        /// Clears the IsSelected flag on every anchor point, whichever element it belongs to, and
        /// collapses the four guide lines while leaving their polygons as they are.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (var point in m_anchorPoints)
            {
                point.IsSelected = false;
            }


            m_LineLeft.Visibility = Visibility.Collapsed;
            m_LineRight.Visibility = Visibility.Collapsed;
            m_LineUp.Visibility = Visibility.Collapsed;
            m_LineDown.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Moves everything tied to guid to a new z-index: dictionary elements whose Tag text
        /// equals guid, each shared overlay tagged with guid, the blend point if its Key matches,
        /// and anchors with that Tag.
        /// </summary>
        public void ResetZindex(string guid,int zindex)
        {
            // Matching is by each element's Tag, not by the dictionary key, so an element whose
            // Tag differs from its key keeps its layer.
            foreach (KeyValuePair<string, UIElement> kvp in m_uiDictionary)
            {
                if (kvp.Value is FrameworkElement)
                {
                    var uiitem = kvp.Value as FrameworkElement;
                    if (uiitem != null)
                    {
                        var uiitemTag = uiitem.Tag.ToString();
                        if (uiitemTag != null && uiitemTag.Equals(guid))
                        {
                            Panel.SetZIndex(uiitem, zindex);
                        }
                    }
                    else
                    {
                        DebugInfo.Alert("uiitem is null");
                    }
                }
            }

            // Each shared overlay is compared by its own Tag, which holds the guid of the element
            // it was last fitted to.
            var bezierBorderTag = m_currentBezierBorder.Tag.ToString();
            if (bezierBorderTag != null)
            {
                if (bezierBorderTag.Equals(guid))
                {
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                }
                
            }
            else
            {
                DebugInfo.Alert("bezierBorderTag is null");
            }

            var currentBorderTag = m_currentBorder.Tag.ToString();
            if (currentBorderTag != null)
            {
                if (currentBorderTag.Equals(guid))
                {
                    Panel.SetZIndex(m_currentBorder, zindex);
                }

            }
            else
            {
                DebugInfo.Alert("currentBorderTag is null");
            }

            var blendBorderTag = m_BlendBorder.Tag.ToString();
            if (blendBorderTag != null)
            {
                if (blendBorderTag.Equals(guid))
                {
                    // The blend border and blend point go one layer above the element (zindex + 1)
                    // so they draw over it; the outline borders share the element's layer.
                    Panel.SetZIndex(m_BlendBorder, zindex + 1);
                }
                
            }
            else
            {
                DebugInfo.Alert("blendBorderTag is null");
            }

            if (guid.Equals(m_BlendPoint.Key))
            {
                m_BlendPoint.Zindex = zindex + 1;
            }

            foreach (var point1 in m_anchorPoints)
            {
                if (point1.Tag == guid)
                {
                    point1.Zindex = zindex;
                }
            }

        }
        /// <summary>
        /// Removes an element and its anchor thumbs from the canvas, hides every shared overlay,
        /// drops the dictionary entry and rebuilds the mask. An unknown guid is ignored and causes
        /// no rebuild.
        /// </summary>
        public void RemoveUIElement(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                var uiitem = m_uiDictionary[guid];
                m_Canvas.Children.Remove(uiitem);
                // ToList snapshots the matching points first, because m_anchorPoints is modified
                // inside the loop.
                foreach (var point in m_anchorPoints.Where(p => p.Tag == guid).ToList())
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
        /// Replaces an image element's bitmap, inverting it through InvertIMG when isInvert is set,
        /// then reselects the element with gradation off and rebuilds the mask. For a non-image
        /// guid the source is untouched, but the element is still reselected and the mask rebuilt.
        /// </summary>
        public void ChangeImagePath(string guid,BitmapImage bitmapimage, bool isInvert)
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
                        // The inverted copy replaces the source just assigned, so the element ends
                        // up showing only the inverted bitmap.
                        image.Source = InvertIMG((BitmapSource)image.Source);
                    }
                }
                SetMaskSelected(guid, true, false, 0d, isInvert);
                UpdateMask();
            }
        }

        /// <summary>
        /// Builds the canvas menu with Reset, Flip Vertical and Flip Horizontal in that order.
        /// Canvas_ContextMenu_Opened addresses them by index 0 to 2, so the two must stay in step.
        /// </summary>
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            canvas.ContextMenu = new ContextMenu();

            var oResetMenu = new MenuItem();
            // Initial headers come from view-model fields read by name; they are overwritten with
            // language text each time the menu opens.
            var resetHead = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Reset");
            oResetMenu.Header = resetHead;
            oResetMenu.Click += ResetItem_Click;
            canvas.ContextMenu.Items.Add(oResetMenu);

            var oFlipVerMenu = new MenuItem();
            var flipVerHead = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_FlipVertical");
            oFlipVerMenu.Header = flipVerHead;
            oFlipVerMenu.Click += FlipVerItem_Click;
            canvas.ContextMenu.Items.Add(oFlipVerMenu);

            var oFlipHorMenu = new MenuItem();
            var flipHorHead = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_FlipHorizontal");
            oFlipHorMenu.Header = flipHorHead;
            oFlipHorMenu.Click += FlipHorItem_Click;
            canvas.ContextMenu.Items.Add(oFlipHorMenu);

            // The right-button handler places and opens the menu itself, and the Opened handler
            // refreshes its headers and enabled state.
            canvas.MouseRightButtonDown += Canvas_MouseRightButtonDown;
            canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
        }

        /// <summary>
        /// Opens the canvas menu at the click point, measured relative to grid, and shifts it so
        /// the whole menu stays inside grid.
        /// </summary>
        private void Canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var contextMenu = ((Canvas)sender).ContextMenu;
            if (contextMenu == null) return;

            // 親要素からの相対位置を計算（canvasの位置が変わったりする場合に対応）
            var relativePosition = e.GetPosition(grid);

            // ContextMenuのサイズを測定
            contextMenu.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            // Measuring with unlimited space gives the menu's full natural size before it is
            // shown, which the clamping below relies on.
            var menuWidth = contextMenu.DesiredSize.Width;
            var menuHeight = contextMenu.DesiredSize.Height;

            // grid内に収まるように位置調整
            var x = relativePosition.X;
            var y = relativePosition.Y;

            // 右端チェック
            if (x + menuWidth > grid.ActualWidth)
            {
                // Example: grid 800 wide, menu 150 wide, click at x 700. Since 700 + 150 exceeds
                // 800, x becomes 650. A menu wider than the grid would go negative here and is
                // then clamped to 0, pinning it to the left edge.
                x = grid.ActualWidth - menuWidth;
            }
            x = Math.Max(0, x); // 左端チェック

            // 下端チェック
            if (y + menuHeight > grid.ActualHeight)
            {
                // The same clamp runs vertically. The bottom check comes before the top one, so a
                // menu taller than grid sticks to the top edge.
                y = grid.ActualHeight - menuHeight;
            }
            y = Math.Max(0, y); // 上端チェック

            // grid を基準に配置
            contextMenu.PlacementTarget = grid;
            // Relative placement makes the offsets below positions measured from grid's top-left
            // corner.
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;

            // grid内の位置を入力
            contextMenu.HorizontalOffset = x;
            contextMenu.VerticalOffset = y;
            
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Runs each time the menu opens. Headers are refreshed from the current language, and all
        /// three items are enabled only while the mask setting's Enable is true.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var cm = sender as ContextMenu;
            if(cm != null) {
                (cm.Items[0] as MenuItem).Header = Utilities.LanguageUtils.GetLanguageText("GL_Reset");
                (cm.Items[1] as MenuItem).Header = Utilities.LanguageUtils.GetLanguageText("GL_FlipVertical");
                (cm.Items[2] as MenuItem).Header = Utilities.LanguageUtils.GetLanguageText("GL_FlipHorizontal");
                (cm.Items[0] as MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                (cm.Items[1] as MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                (cm.Items[2] as MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
            }
        }

        /// <summary>
        /// Flips the view horizontally. FlipY is negated at 90 and 270 degrees, a quarter turn that
        /// swaps which axis runs across the screen. At 0, 180 or any other angle, FlipX is negated.
        /// </summary>
        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            var flipX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipX");
            var flipY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipY");
            var flipAngle = (int)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipAngle");
            switch (flipAngle)
            {
                case 0:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipX", -1 * flipX);
                    break;
                case 90:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipY", -1 * flipY);
                    break;
                case 180:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipX", -1 * flipX);
                    break;
                case 270:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipY", -1 * flipY);
                    break;
                default:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipX", -1 * flipX);
                    break;

            }
            // Both values are read back after the change so the positioning below reflects each
            // axis, including one flipped by another handler.
            flipX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipX");
            flipY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipY");

            // The outer border is anchored to the far edge when flipped and to -22 otherwise. With
            // container width 500 and outer width 400, a flipped X gives a left of 500 - 400 + 22
            // = 122. The exact comparison with -1 expects flip values held as plus or minus 1.
            if (flipX == -1)
            {
                Canvas.SetLeft(gridOutSideBorder, gridContainerBorder.Width - gridOutSideBorder.Width + 22);
            }
            else
            {
                Canvas.SetLeft(gridOutSideBorder, -22);
            }

            // The same placement applies vertically, using heights and FlipY.
            if (flipY == -1)
            {
                Canvas.SetTop(gridOutSideBorder, gridContainerBorder.Height - gridOutSideBorder.Height + 22);
            }
            else
            {
                Canvas.SetTop(gridOutSideBorder, -22);
            }
            // The mask is rebuilt, then an empty-string message on the MaskUpdateMarker token
            // reaches any WeakReferenceMessenger recipients registered for it.
            UpdateMask();
            WeakReferenceMessenger.Default.Send("", MessageToken.MaskUpdateMarker);
        }
    }
}
