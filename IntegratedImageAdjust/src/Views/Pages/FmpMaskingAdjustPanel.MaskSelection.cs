/*
 * Manages the mask shapes drawn on a pan-and-zoom canvas: turning them on and off, selecting them,
 * restacking them, removing them and swapping an image mask's bitmap. It also builds the canvas
 * context menu for flips and reset, and handles the start and end of mouse drags. Masks live in
 * m_uiDictionary under a guid key, and their anchor points in m_anchorPoints carry that guid as
 * Tag. The key "Line" instead stands for the four guide lines and their polygons. One set of
 * shared adorners (m_currentBorder, m_currentBezierBorder, m_BlendBorder, m_BlendPoint) is reused
 * for whichever mask is selected and is tagged with that mask's guid, which ResetZindex relies on.
 * Changes reach the rest of the program only through WeakReferenceMessenger messages, mainly the
 * MaskUpload sent by UpdateMask.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;
using Panel = System.Windows.Controls.Panel;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for FmpMaskingAdjustPanel.xaml
    /// </summary>
    public partial class FmpMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// マスキングの有効化/無効化
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="isEnable"></param>
        /// <param name="isUpdateMask"></param>
        public void SetMaskEnable(string guid, bool isEnable, bool isUpdateMask = true)
        {
            //mask
            if (m_uiDictionary.ContainsKey(guid))
            {
                var ui = m_uiDictionary[guid];
                // Enabling shows the shared selection border and the mask itself. The bezier
                // outline is also shown, except for ellipse and image masks, which are framed only
                // by the rectangular border.
                if (isEnable)
                {
                    m_currentBorder.Visibility = Visibility.Visible;
                    if (!(ui is Ellipse || ui is Image)) // gradation ellipse not use cubicbezierpolygon
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    ui.Visibility = Visibility.Visible;
                }
                else
                {
                    // Disabling hides every shared adorner, including the blend border and blend
                    // point, not only those tied to this mask, so nothing stays drawn around an
                    // invisible mask.
                    SetBezierLineVisibility(false);
                    m_currentBorder.Visibility = Visibility.Hidden;
                    m_BlendBorder.Visibility = Visibility.Hidden;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_BlendPoint.IsVisibility = false;
                    ui.Visibility = Visibility.Hidden;
                }

                // Only anchor points tagged with this guid follow isEnable; points of other masks
                // keep their current visibility.
                foreach (AnchorPoint point in m_anchorPoints)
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
            //line mask
            else if (guid.Equals("Line"))
            {
                // "Line" is not a key of m_uiDictionary; it stands for the guide line mask, whose
                // anchor points carry tags containing "Line". Points of all other masks are hidden
                // here, whichever way isEnable goes.
                foreach (AnchorPoint point in m_anchorPoints)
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
                // The four guide lines and their four polygons are switched together, so the guide
                // frame is shown or collapsed as one unit.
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

            // This runs even when guid matched neither branch. Passing false skips the MaskUpload
            // message and leaves the refresh to a later call.
            if (isUpdateMask)
            {
                UpdateMask();
            }
        }
        /// <summary>
        /// マスキングの選択
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="isEnable"></param>
        /// <param name="isGradation"></param>
        /// <param name="gradationValue"></param>
        /// <param name="isInvert"></param>
        public void SetMaskSelected(string guid, bool isEnable, bool isGradation, double gradationValue, bool isInvert)
        {
            // x and y start as the mask's canvas position and end as the position given to the
            // selection border. This method sends no MaskUpload itself, so callers follow it with
            // UpdateMask when the mask must be re-sent.
            double x;
            double y;
            //mask
            if (m_uiDictionary.ContainsKey(guid))
            {
                // Only a selection that turns the mask on applies the gradation blend settings;
                // deselecting leaves the blend as it was.
                if (isEnable)
                {
                    GradationBlend(guid, isGradation, gradationValue, isInvert, false);
                }

                var ui = m_uiDictionary[guid];

                // Selecting any mask other than a polygon switches the toolbar to the selector
                // tool; for polygons the active tool is kept.
                if (!(ui is CubicBezierPolygon))
                {
                    toolBar.SelectTools = SelectTools.Selector;
                }

                // The mask's Z index is read once and given to the border adorners below, so they
                // stack at the same level as the selected mask.
                var zindex = Panel.GetZIndex(ui);

                // Unlike SetMaskEnable, points of every other mask are hidden here, so only the
                // selected mask shows its anchors.
                foreach (AnchorPoint point in m_anchorPoints)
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

                x = Canvas.GetLeft(ui);
                y = Canvas.GetTop(ui);
                if (ui is Image)
                {
                    var borderImage = ui as Image;
                    if (borderImage != null)
                    {
                        //twin from image
                        if (guid.Equals("Default"))
                        {
                            // The mask keyed "Default" gets no border and, further down, is not
                            // recorded as the selected element.
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // The border is moved out by one stroke width on each side and made
                            // two strokes larger, so its stroke sits outside the image. Dividing
                            // by Scale keeps the on-screen width constant: thickness 3 at Scale 2
                            // gives a 1.5 stroke, so an image at left 100 that is 200 wide gets a
                            // border at 98.5 that is 203 wide.
                            x -= m_borderThickness / m_ViewModel.Scale;
                            y -= m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Width = borderImage.Width + 2 * m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Height = borderImage.Height + 2 * m_borderThickness / m_ViewModel.Scale;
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
                            // Image masks get a solid stroke, while the ellipse branch sets a
                            // dashed one. The dash array must therefore be cleared here when the
                            // shared border is reused.
                            m_currentBorder.StrokeDashArray = null;
                            // The border is not hit-testable, so mouse presses reach the elements
                            // beneath it.
                            m_currentBorder.IsHitTestVisible = false;
                        }
                        // Image masks never use the bezier outline, so it is hidden and any anchor
                        // point selection is cleared.
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                        SetPolygonUnselected(null);
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
                else if (ui is Ellipse)
                {
                    // Ellipse borders match the ellipse size exactly, with no outward offset,
                    // unlike image borders.
                    Ellipse undoEllipse = (Ellipse)ui;
                    m_currentBorder.Width = undoEllipse.Width;
                    m_currentBorder.Height = undoEllipse.Height;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    m_currentBorder.Stroke = m_BorderColorBrush; ;
                    m_currentBorder.Tag = guid;
                    if (isEnable)
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBorder.Visibility = Visibility.Hidden;
                    }
                    // The dash length is also divided by Scale so dashes keep their on-screen
                    // length when zoomed; at Scale 2 the value is 1.
                    m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale }; //虚線
                    m_currentBorder.IsHitTestVisible = false;

                    SetPolygonUnselected(null);
                }
                else if (ui is CubicBezierPolygon)
                {
                    // Polygon masks use the bezier outline instead of the rectangular border. It
                    // shares the polygon's point and control point collections, gets a 6/Scale
                    // stroke and no fill, and Refresh(true) redraws it before it is moved to the
                    // polygon's Z index and position.
                    CubicBezierPolygon cbezierPolygon = (CubicBezierPolygon)ui;
                    if (isEnable)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                    }
                    m_currentBezierBorder.Tag = guid;
                    m_currentBezierBorder.PointCollection = cbezierPolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = cbezierPolygon.ContrlPointCollection;
                    m_currentBezierBorder.StrokeThickness = 6 / m_ViewModel.Scale;
                    m_currentBezierBorder.Fill = null;
                    m_currentBezierBorder.Refresh(true);
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                    Canvas.SetLeft(m_currentBezierBorder, x);
                    Canvas.SetTop(m_currentBezierBorder, y);

                    // The rectangular border is collapsed with zero stroke. The position and Z
                    // index set on it below still run but have no visible effect.
                    m_currentBorder.StrokeThickness = 0;
                    m_currentBorder.Visibility = Visibility.Collapsed;
                    SetPolygonUnselected(cbezierPolygon);
                }

                // Every branch ends with the bezier lines hidden and the rectangular border placed
                // at the mask's Z index and computed position.
                SetBezierLineVisibility(false);
                Panel.SetZIndex(m_currentBorder, zindex);
                Canvas.SetLeft(m_currentBorder, x);
                Canvas.SetTop(m_currentBorder, y);
                // Because the "Default" mask is never recorded here, moving it does not trigger
                // the upload in PanAndZoomCanvas_LeftMouseUp.
                if (!guid.Equals("Default"))
                {
                    //border
                    m_currentSeletedUIelement = ui as FrameworkElement;
                }
                else
                {
                    m_currentSeletedUIelement = null;
                }
            }
            //line
            else if (guid.Equals("Line"))
            {
                // Selecting the guide line mask always switches to the selector tool and hides
                // every shared adorner of the shape masks.
                toolBar.SelectTools = SelectTools.Selector;
                foreach (AnchorPoint point in m_anchorPoints)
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

                // SetPolygonUnselected collapses the four guide lines, so it must run before they
                // are shown again below. On disable, only the polygons are left to collapse.
                SetBezierLineVisibility(false);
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

                // The guide line mask is never the selected element, so its drags do not trigger
                // the upload on mouse up.
                m_currentSeletedUIelement = null;
            }
        }
        /// <summary>
        /// Clears IsSelected on every anchor point of every mask and collapses the four guide
        /// lines, so no point stays highlighted after the selection moves elsewhere.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (AnchorPoint point in m_anchorPoints)
            {
                point.IsSelected = false;
            }
            m_LineLeft.Visibility = Visibility.Collapsed;
            m_LineRight.Visibility = Visibility.Collapsed;
            m_LineUp.Visibility = Visibility.Collapsed;
            m_LineDown.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Z オーダーの更新
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="zindex"></param>
        public void ResetZindex(string guid, int zindex)
        {
            // Masks are matched by the element's Tag, not by the dictionary key, so an element
            // whose Tag differs from guid keeps its Z index.
            foreach (KeyValuePair<string, UIElement> entry in m_uiDictionary)
            {
                if (entry.Value is FrameworkElement)
                {
                    //Mask
                    var frameworkElement = entry.Value as FrameworkElement;

                    if (frameworkElement != null)
                    {
                        if (frameworkElement.Tag != null)
                        {
                            string tag = frameworkElement.Tag.ToString();
                            if (tag != null && tag.Equals(guid))
                            {
                                Panel.SetZIndex(frameworkElement, zindex);
                                continue;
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
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
            // Each shared adorner is restacked only when its Tag shows that it currently belongs
            // to this mask.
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
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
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
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }

            // The blend border goes one level above the mask so it is drawn over it. The blend
            // point does the same, while the anchor points share the mask's own level.
            string blendBorderTag = m_BlendBorder.Tag.ToString();
            if (blendBorderTag != null)
            {
                if (blendBorderTag.Equals(guid))
                {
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
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }

            // m_BlendPoint is matched through its Key rather than a Tag.
            if (guid.Equals(m_BlendPoint.Key))
            {
                m_BlendPoint.Zindex = zindex + 1;
            }
            foreach (AnchorPoint point in m_anchorPoints)
            {
                if (point.Tag == guid)
                {
                    point.Zindex = zindex;
                }
            }
        }
        /// <summary>
        /// マスキングの削除
        /// </summary>
        /// <param name="guid"></param>
        public void RemoveUIElement(string guid)
        {
            // An unknown guid changes nothing and sends no mask update.
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement ui = m_uiDictionary[guid];
                m_Canvas.Children.Remove(ui);
                // Matching points are copied with ToList first, so m_anchorPoints is not changed
                // while the Where query is still enumerating it.
                var points = m_anchorPoints.Where(p => p.Tag == guid).ToList();
                foreach (var point in points)
                {

                    // Each point's Thumb leaves the canvas together with the point's entry in the
                    // list.
                    m_Canvas.Children.Remove(point.Thumb);
                    m_anchorPoints.Remove(point);
                }
                // All shared adorners are collapsed whether or not they were showing this mask,
                // since they may still frame the removed element.
                SetBezierLineVisibility(false);
                m_currentBezierBorder.Visibility = Visibility.Collapsed;
                m_currentBorder.Visibility = Visibility.Collapsed;
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;
                // The dictionary entry goes last, after its element and points have left the
                // canvas, and UpdateMask then sends the change out.
                m_uiDictionary.Remove(guid);
                UpdateMask();
            }
        }
        /// <summary>
        /// 描画パスの変更
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="bitmapimage"></param>
        /// <param name="isInvert"></param>
        public void ChangeImagePath(string guid, BitmapImage bitmapimage, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement ui = m_uiDictionary[guid];
                // Only image masks receive the new bitmap. With isInvert, the source is then
                // replaced by InvertIMG's result computed from that new bitmap.
                if (ui is Image)
                {
                    Image image = (Image)ui;
                    image.Source = bitmapimage;
                    if (isInvert)
                    {
                        image.Source = InvertIMG((BitmapSource)image.Source);
                    }
                }
                // Any known mask, image or not, is then reselected as enabled with gradation off
                // and a gradation value of 0. SetMaskSelected sends no upload, so UpdateMask
                // follows.
                SetMaskSelected(guid, true, false, 0, isInvert);
                UpdateMask();
            }
        }
        /// <summary>
        /// Items are added in a fixed order (reset, flip vertical, flip horizontal) that
        /// Canvas_ContextMenu_Opened reads back as indexes 0, 1 and 2. Reordering them here would
        /// give items the wrong headers.
        /// </summary>
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            canvas.ContextMenu = new ContextMenu();
            MenuItem menuItem1 = new MenuItem();
            menuItem1.Header = m_ViewModel.MenuItem_Reset;
            menuItem1.Click += ResetItem_Click;
            canvas.ContextMenu.Items.Add(menuItem1);
            MenuItem menuItem2 = new MenuItem();
            menuItem2.Header = m_ViewModel.MenuItem_FlipVertical;
            menuItem2.Click += FlipVerItem_Click;
            canvas.ContextMenu.Items.Add(menuItem2);
            MenuItem menuItem3 = new MenuItem();
            menuItem3.Header = m_ViewModel.MenuItem_FlipHorizontal;
            menuItem3.Click += FlipHorItem_Click;
            canvas.ContextMenu.Items.Add(menuItem3);
            canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened ;
        }

        /// <summary>
        /// Each time the menu opens, the headers are reloaded from the language text. All three
        /// items are enabled only while the mask setting is enabled.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var ctxMenu = sender as ContextMenu;
            if (ctxMenu != null)
            {
                (ctxMenu.Items[0] as MenuItem).Header = LanguageUtils.GetLanguageText("GL_Reset");
                (ctxMenu.Items[1] as MenuItem).Header = LanguageUtils.GetLanguageText("GL_FlipVertical");
                (ctxMenu.Items[2] as MenuItem).Header = LanguageUtils.GetLanguageText("GL_FlipHorizontal");
                (ctxMenu.Items[0] as MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                (ctxMenu.Items[1] as MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
                (ctxMenu.Items[2] as MenuItem).IsEnabled = _maskAdjustData.MaskSetting.Enable;
            }
        }

        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            // FlipAngle 90 or 270 toggles FlipY, while 0, 180 and any other value toggle FlipX, so
            // the axis swaps at quarter-turn angles.
            switch (m_ViewModel.FlipAngle)
            {
                case 0:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX; break;
                case 90:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY; break;
                case 180:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX; break;
                case 270:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY; break;
                default:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX; break;
            }
            // gridOutSideBorder is placed from the resulting flip signs. A flipped axis puts it at
            // the container size minus its own size plus 22, and an unflipped one at -22. A
            // container 800 wide and an outer border 900 wide give a left of -78 when FlipX is -1.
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

            // After the flip, the mask is re-sent and a MaskUpdateMarker message with an empty
            // payload follows.
            UpdateMask();
            WeakReferenceMessenger.Default.Send("", MessageToken.MaskUpdateMarker);
        }

        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of FlipHorItem_Click: angles 90 and 270 toggle FlipX and all others toggle
            // FlipY. The placement of gridOutSideBorder below is identical.
            switch (m_ViewModel.FlipAngle)
            {
                case 0:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY; break;
                case 90:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX; break;
                case 180:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY; break;
                case 270:
                    m_ViewModel.FlipX = -m_ViewModel.FlipX; break;
                default:
                    m_ViewModel.FlipY = -m_ViewModel.FlipY; break;
            }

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
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            // The masks and the guide line mask are reinitialised before MaskReset and the upload
            // are sent, and the scale is reapplied at its current value last.
            ResetMask();
            InitLineMask();
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskReset);
            UpdateMask();
            WeakReferenceMessenger.Default.Send("", MessageToken.MaskUpdateMarker);
            ResetScale(m_ViewModel.Scale);
        }
        /// <summary>
        /// Sends an empty MaskUpload message; the mask itself is rebuilt by whichever recipients
        /// are registered for that token.
        /// </summary>
        private void UpdateMask()
        {
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskUpload);
        }
        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                // The middle button records the press point mapped through the inverse of the
                // canvas transform, that is, in untransformed canvas coordinates.
                m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }
            UIElement source = (UIElement)e.Source;
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left press starts a drag only when the selector tool is active or the press
                // lands on a polygon, and only for elements that are direct children of m_Canvas.
                if (toolBar.SelectTools == SelectTools.Selector || source is CubicBezierPolygon)
                {
                    if (m_Canvas.Children.Contains(source))
                    {
                        m_Canvas.SelectedElement = source;
                        // PrePos is the page-relative mouse position divided by ScaleX and ScaleY;
                        // at ScaleX 2, a press at x 300 is stored as 150.
                        Point p = Mouse.GetPosition(this);
                        p.X = p.X / m_ViewModel.ScaleX;
                        p.Y = p.Y / m_ViewModel.ScaleY;
                        m_Canvas.PrePos = p;
                        m_Canvas.Dragging = true;
                    }
                }
            }
        }
        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse capture is released and the drag state is cleared on every left button up,
            // whether or not anything moved.
            m_Canvas.SelectedElement?.ReleaseMouseCapture();
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;
            // Only a drag that actually moved something while a mask is recorded as selected sends
            // the mask upload and calls UpdateSeletecdMask. Moving is then reset for the next
            // drag.
            if (m_Canvas.Moving)
            {
                if (m_currentSeletedUIelement != null)
                {
                    UpdateMask();
                    UpdateSeletecdMask("");
                }
                m_Canvas.Moving = false;
            }
        }
    }
}
