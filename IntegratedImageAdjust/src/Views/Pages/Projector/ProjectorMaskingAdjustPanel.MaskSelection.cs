/*
 * Controls how single masks on the projector masking canvas look: inverted or gradient-filled,
 * shown or hidden, and which one is selected with its border and anchor points. Each public method
 * finds the mask by guid in m_uiDictionary, and the key "Line" gets its own branch that drives the
 * four line handles and the five line polygons. SetMaskInvert and SetMaskEnable can follow a
 * change with UpdateMask, using Bitmap for dictionary masks and Line for the line mask.
 * SetMaskEnable and SetMaskSelected record m_markerGuid and m_elementMarkerEnable and set
 * m_isSendMarker, and ShowMaskingMarker reads that marker state to build and send marker data.
 */
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorviZa.ViewModels.Projector;
using Wpf.Ui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using System.Windows.Threading;
using LorviZa.Common.CommonEnum;
using static LorviZa.Controller.ProjectManager;
using System.Linq;
using System.Windows.Media.Effects;
using LorviZa.ViewModels;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        // Invert the mask display status
        public void SetMaskInvert(string guid, bool isInvert, bool isGradation, double gradation, bool isUpdateMask = true)
        {
            // A guid found in the dictionary takes this branch even when it is "Line". A guid that
            // is neither in the dictionary nor "Line" falls through both branches, so nothing
            // changes and UpdateMask is not called.
            if (m_uiDictionary.ContainsKey(guid))
            {
                var ui = m_uiDictionary[guid];
                if (ui is Shape)
                {
                    var shape = ui as Shape;
                    if (shape != null)
                    {
                        // Inversion takes priority over gradation. An inverted shape gets
                        // m_InvertColorBrush, and the isGradation and gradation arguments are
                        // ignored.
                        if (isInvert)
                        {
                            shape.Fill = m_InvertColorBrush;
                        }
                        else
                        {
                            if (isGradation)
                            {
                                // With gradation on, only a CubicBezierPolygon or an Ellipse gets
                                // a blend. Any other Shape keeps the fill it already has.
                                if (ui is CubicBezierPolygon)
                                {
                                    PolygonBlend((CubicBezierPolygon)ui, gradation, true);
                                }
                                else if (ui is Ellipse)
                                {
                                    EllipseBlend((Ellipse)ui, gradation, true);
                                }
                            }
                            else
                            {
                                shape.Fill = m_FillColorBrush;
                            }
                        }
                    }
                    else
                    {
                        // Throwing and catching at once passes the formatted message to
                        // LogUtils.Error without stopping the method, so the isUpdateMask step
                        // below still runs.
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else
                {
                    // Every non-Shape element is handled as an Image. Its current source is cast
                    // to BitmapSource, which throws if the source is another ImageSource type, and
                    // the result of InvertIMG replaces it. A later call therefore starts from the
                    // already processed bitmap.
                    var image = ui as Image;
                    if (image != null)
                    {
                        image.Source = InvertIMG((BitmapSource)image.Source);

                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }

                // Passing false lets a caller make several changes and push the mask once;
                // SetAllMasksDisable relies on this.
                if (isUpdateMask)
                {
                    UpdateMask(MaskingUploadType.Bitmap);
                }
            }
            else if (guid.Equals("Line"))
            {
                // For the line mask, inversion swaps the filled area. Inverted, the four edge
                // polygons turn transparent and the center polygon takes m_FillColorBrush; not
                // inverted, it is the reverse. Gradation arguments are not used for "Line".
                if (isInvert)
                {
                    m_LineLeftPolygon.Fill = System.Windows.Media.Brushes.Transparent;
                    m_LineUpPolygon.Fill = System.Windows.Media.Brushes.Transparent;
                    m_LineRightPolygon.Fill = System.Windows.Media.Brushes.Transparent;
                    m_LineDownPolygon.Fill = System.Windows.Media.Brushes.Transparent;

                    m_centerPolygon.Fill = m_FillColorBrush;
                }
                else
                {
                    m_LineLeftPolygon.Fill = m_FillColorBrush;
                    m_LineUpPolygon.Fill = m_FillColorBrush;
                    m_LineRightPolygon.Fill = m_FillColorBrush;
                    m_LineDownPolygon.Fill = m_FillColorBrush;

                    m_centerPolygon.Fill = System.Windows.Media.Brushes.Transparent;
                }
                if (isUpdateMask)
                {
                    UpdateMask(MaskingUploadType.Line);
                }
            }
        }

        // Set the masking visibility status
        public void SetMaskEnable(string guid, bool isEnable, bool isUpdateMask = true)
        {
            // The borders and blend point changed here are single shared objects, not per-mask.
            // Enabling a mask shows them, and disabling any mask hides them even if they were
            // drawn around a different mask.
            if (m_uiDictionary.ContainsKey(guid))
            {
                var ui = m_uiDictionary[guid];
                if (isEnable)
                {
                    // Initializes the blend border for the Ctgr only
                    // Ele border displays when Element is selected
                    if (guid != "Default")
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }

                    // Initializes the Bezier line for Ctgr (except Ellipse) and Ele
                    if (ui is not Ellipse && ui is not Image)
                        m_currentBezierBorder.Visibility = Visibility.Visible;

                    // The bezier border is shown only for shapes that are neither an Ellipse nor
                    // an Image, which in this file means CubicBezierPolygon masks.
                    ui.Visibility = Visibility.Visible;
                }
                else
                {
                    // Disabling hides the bezier lines, both borders and the blend point before
                    // the mask itself is collapsed.
                    SetBezierLineVisibility(false);

                    m_currentBorder.Visibility = Visibility.Collapsed;
                    m_BlendBorder.Visibility = Visibility.Collapsed;
                    m_currentBezierBorder.Visibility = Visibility.Collapsed;
                    m_BlendPoint.IsVisibility = false;

                    ui.Visibility = Visibility.Collapsed;
                }

                // Only anchor points tagged with exactly this guid follow isEnable; anchor points
                // of other masks keep their state.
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

                if (isUpdateMask)
                {
                    UpdateMask(MaskingUploadType.Bitmap);
                }
            }
            else if (guid.Equals("Line"))
            {
                // For the line mask, anchor points whose tag contains "Line" follow isEnable, and
                // every other anchor point is hidden whichever way isEnable goes.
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

                // Enabling also sets IsEnabled on the four line handles, so they can take input
                // again after a disable.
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
                    // Hidden, rather than Collapsed, keeps the line parts in layout. IsEnabled
                    // false stops the handles from taking input while hidden.
                    m_LineDown.Visibility = Visibility.Hidden;
                    m_LineUp.Visibility = Visibility.Hidden;
                    m_LineRight.Visibility = Visibility.Hidden;
                    m_LineLeft.Visibility = Visibility.Hidden;
                    m_LineLeft.IsEnabled = false;
                    m_LineRight.IsEnabled = false;
                    m_LineUp.IsEnabled = false;
                    m_LineDown.IsEnabled = false;
                    m_LineDownPolygon.Visibility = Visibility.Hidden;
                    m_LineUpPolygon.Visibility = Visibility.Hidden;
                    m_LineRightPolygon.Visibility = Visibility.Hidden;
                    m_LineLeftPolygon.Visibility = Visibility.Hidden;
                    m_centerPolygon.Visibility = Visibility.Hidden;
                }
                if (isUpdateMask)
                {
                    UpdateMask(MaskingUploadType.Line);
                }
            }
            // Update Marker
            m_markerGuid = guid;
            // The marker state is recorded even for a guid that matched neither branch.
            // m_isSendMarker is only set here, never cleared in these methods.
            m_elementMarkerEnable = isEnable;
            m_isSendMarker = true;
        }

        //Set all Ctgr/Ele visibility status to Collapsed
        public void SetAllMasksDisable()
        {
            // Nothing is pushed because isUpdateMask is false. SetMaskEnable runs last for the
            // final dictionary key, or for "Line" when the dictionary is empty, so m_markerGuid
            // ends as that guid with m_elementMarkerEnable false.
            SetMaskEnable("Line", false, false);

            foreach (var key in m_uiDictionary.Keys)
                SetMaskEnable(key, false, false);
        }

        // Selects the UI element that has been created
        public void SetMaskSelected(string guid, bool isEnable, bool isGradation, double gradationValue, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                if (isEnable)
                {
                    // The gradient is reapplied only when the mask is being selected; a deselect
                    // leaves the fill as it is.
                    GradationBlend(guid, isGradation, gradationValue, isInvert, false);
                }

                var ui = m_uiDictionary[guid];

                // Selecting any mask except a bezier polygon switches the toolbar to the Selector
                // tool. A bezier polygon leaves the current tool active.
                if (ui is not CubicBezierPolygon)
                    toolBar.SelectTools = SelectTools.Selector;

                // Unlike SetMaskEnable, anchor points of all other masks are hidden here, so only
                // the selected mask's handles can show.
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

                // The mask's canvas position is the starting point for both borders. The rectangle
                // branch may offset it before it is applied to m_currentBorder at the end.
                double left = Canvas.GetLeft(ui);
                double top = Canvas.GetTop(ui);

                // Update border (the white line around the element)
                // Create blend border for Ctgr
                if (ui is Image) // Default / Rectangle
                {
                    var rectangle = ui as Image;
                    if (rectangle != null)
                    {
                        if (guid.Equals("Default"))
                        {
                            // Border does not exist in Default Ctgr
                            m_currentBorder.Visibility = Visibility.Collapsed;
                        }
                        else // Rectangle Ctgr
                        {
                            // Border sizes are divided by Scale so the stroke keeps the same
                            // on-screen width at any zoom. Example: m_borderThickness 2 and Scale
                            // 4 give 0.5. The border moves 0.5 left and up, and it is the image
                            // width plus 1, so its stroke sits just outside the image.
                            left -= m_borderThickness / m_ViewModel.Scale;
                            top -= m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Width = rectangle.Width + 2 * (m_borderThickness / m_ViewModel.Scale);
                            m_currentBorder.Height = rectangle.Height + 2 * (m_borderThickness / m_ViewModel.Scale);
                            m_currentBorder.Fill = System.Windows.Media.Brushes.Transparent;
                            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Stroke = m_BorderColorBrush;
                            m_currentBorder.Tag = guid;
                            if (isEnable)
                            {
                                m_currentBorder.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                m_currentBorder.Visibility = Visibility.Collapsed;
                            }
                            // A null dash array gives the rectangle border a solid line. This is
                            // needed because the ellipse branch leaves a dash pattern on the same
                            // shared border.
                            m_currentBorder.StrokeDashArray = null;
                            // Hit testing is turned off so clicks pass through the border to the
                            // mask and anchor points beneath it.
                            m_currentBorder.IsHitTestVisible = false;
                        }

                        // Update Bezier (Blend) border for Rect/Default Ctgr
                        m_currentBezierBorder.Visibility = Visibility.Collapsed;

                        SetPolygonUnselected(null);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else if (ui is Ellipse) // Ellipse Ctgr
                {
                    // The ellipse border takes the ellipse's own size and position with no
                    // thickness offset, so its stroke overlaps the ellipse edge.
                    var ellipse = (Ellipse)ui;

                    // Update normal border (White dashed)
                    m_currentBorder.Width = ellipse.Width;
                    // The bezier border is hidden for ellipses because only the plain border is
                    // used for them.
                    m_currentBorder.Height = ellipse.Height;

                    // Ellipse does not use bezier components
                    m_currentBezierBorder.Visibility = Visibility.Collapsed;

                    m_currentBorder.Fill = System.Windows.Media.Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    m_currentBorder.Stroke = m_BorderColorBrush;

                    m_currentBorder.Tag = guid;

                    if (isEnable)
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBorder.Visibility = Visibility.Collapsed;
                    }

                    // A single entry gives equal dash and gap lengths of 2 / Scale, in
                    // stroke-thickness units. Example: at Scale 2 this is 1, which keeps the dash
                    // length the same on screen as the zoom changes.
                    m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale }; // creates the dashed array
                    m_currentBorder.IsHitTestVisible = false;

                    SetPolygonUnselected(null);
                }
                else if (ui is CubicBezierPolygon) // Ele Ctgr
                {
                    // For a bezier polygon only the bezier border is used.
                    var bezierCurve = (CubicBezierPolygon)ui;

                    // Update Ele Bezier border (cyan border)
                    if (isEnable)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Collapsed;
                    }

                    m_currentBezierBorder.Tag = guid;
                    // The bezier border takes the polygon's point and control point collections,
                    // and Refresh(true) redraws it from them. Its stroke is 6 / Scale and its
                    // z-index is 998, the same as m_currentBorder.
                    m_currentBezierBorder.PointCollection = bezierCurve.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = bezierCurve.ContrlPointCollection;
                    m_currentBezierBorder.StrokeThickness = 6 / m_ViewModel.Scale;
                    m_currentBezierBorder.Fill = null;
                    m_currentBezierBorder.Refresh(true);
                    Panel.SetZIndex(m_currentBezierBorder, 998);
                    // The bezier border is placed at the polygon's own canvas position with no
                    // offset.
                    Canvas.SetLeft(m_currentBezierBorder, left);
                    Canvas.SetTop(m_currentBezierBorder, top);

                    // Ele does not use normal border
                    m_currentBorder.StrokeThickness = 0;
                    m_currentBorder.Visibility = Visibility.Hidden;

                    // Unlike the other branches, the selected polygon itself is passed to
                    // SetPolygonUnselected.
                    SetPolygonUnselected(bezierCurve);
                }

                // Bezier lines are hidden after any dictionary selection, whichever kind of mask
                // was picked.
                SetBezierLineVisibility(false);

                // Set Z-Index to display border over its own UI
                Panel.SetZIndex(m_currentBorder, 998);
                // These positions apply to every dictionary branch. For the image branch they
                // include the border-thickness offset computed above.
                Canvas.SetLeft(m_currentBorder, left);
                Canvas.SetTop(m_currentBorder, top);

                if (!guid.Equals("Default")) // Not Default/Rect Ctgr Mask
                {
                    // Update current Anchor Point and Border (Ele dashed and Ctgr's white solid line)
                    m_currentSeletedUIelement = ui as FrameworkElement;
                }
                else // Default (Rect-background) mask
                {
                    // Unselect the Anchor Point and Border (White solid line)
                    m_currentSeletedUIelement = null;
                }


            }
            else if (guid.Equals("Line"))
            {
                // Selecting the line mask always switches to the Selector tool. It then applies
                // the same anchor rule as SetMaskEnable: "Line" handles follow isEnable and all
                // others are hidden.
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

                // Update Border ( White normal line around the element)
                m_currentBorder.Visibility = Visibility.Collapsed;

                // Update Bezier (Blend) border for Line Ctgr
                m_currentBezierBorder.Visibility = Visibility.Collapsed;

                // Update Blend border for Line Ctgr
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;

                SetBezierLineVisibility(false);
                SetPolygonUnselected(null);

                // Unlike SetMaskEnable, selection leaves the center polygon and the handles'
                // IsEnabled unchanged. When deselecting, only the four edge polygons are hidden,
                // and the handles keep their visibility.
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
                    m_LineDownPolygon.Visibility = Visibility.Hidden;
                    m_LineUpPolygon.Visibility = Visibility.Hidden;
                    m_LineRightPolygon.Visibility = Visibility.Hidden;
                    m_LineLeftPolygon.Visibility = Visibility.Hidden;
                }

                // Line will always be Default Ctgr (Rect-Background) and has no Element (No-Ele) therefore unselect current element and border and Anchor points
                m_currentSeletedUIelement = null;
            }

            // Selection records the same marker state as SetMaskEnable, even for a guid that
            // matched neither branch.
            m_markerGuid = guid;
            m_elementMarkerEnable = isEnable;
            m_isSendMarker = true;
        }

        /// <summary>
        /// generate Marker data to send to Projector
        /// </summary>
        public void ShowMaskingMarker()
        {
            // The controller is looked up by this panel's _objectId. The early return happens only
            // when a controller and device exist and the model's MaskMarker is not 1. A missing
            // controller or device lets the method go on and send.
            ProjectorController objectInfo = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, _objectId) as ProjectorController;

            if (objectInfo != null && objectInfo.iiaPjDevice != null && objectInfo.iiaPjDevice.RmiaModelInfo.MaskMarker != 1)
            {
                return;
            }

            // When no guid has been recorded or _maskAdjustData is null, the list stays empty, but
            // it is still turned into marker data and sent.
            List<MarkerInfo> infos = new List<MarkerInfo>();
            if (!string.IsNullOrEmpty(m_markerGuid) && _maskAdjustData != null)
            {
                // The marker shows only when both the mask setting's Marker flag and the last
                // recorded enable state are true. Example: Marker true with a mask just disabled
                // gives false.
                bool markerShow = _maskAdjustData.MaskSetting.Marker && m_elementMarkerEnable;
                // Dispatcher.Invoke runs CreateMarkerInfo synchronously on the UI thread, or
                // inline if already on it. infos is therefore assigned before CreateMarkerData
                // runs, and the caller blocks until it finishes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    infos = CreateMarkerInfo(m_markerGuid, markerShow);
                });
            }

            var data = CreateMarkerData(infos);
            SendMarkerData(data);
        }
    }
}
