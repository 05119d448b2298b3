/*
 * Creates the mask elements of the masking canvas (cubic Bezier polygons, ellipses and images),
 * selects them and switches their invert and visibility state. Each Add method builds the element,
 * sets its Tag to the guid, hooks Shape_MouseLeftButtonDown, places it on the canvas and creates
 * its drag thumbs. It then registers the element in m_uiDictionary under that guid and, for most
 * kinds, calls UpdateMask. m_uiDictionary and the shared m_anchorPoints list let the later methods
 * find an element or its anchors by guid alone. Because Dictionary.Add throws on a duplicate key,
 * every guid must be new; the element is already on the canvas by the time that throw would
 * happen.
 */
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorviZa.Model;
using LorviZa.Services;
using Canvas = System.Windows.Controls.Canvas;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.Contents;

public partial class ContentsMaskingAdjustPanel
{
    /// <summary>
    /// Adds a new four-corner polygon mask whose corner anchors are draggable thumbs; each edge
    /// starts with both handles on its own endpoints, so every edge is straight.
    /// </summary>
    public void AddPolygon(string guid, int zindex, CubicBezierPolygon.AddShapeUIType type, double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
    {
        // The width, height and location arguments are overwritten here: the size is 30% of the
        // output width at 16:9, centred. For example, at 1920x1080 this gives 576x324 placed at
        // (672, 378).
        width = _resolutionInfo.Width * 3d / 10d;
        height = width * 9d / 16d;
        locationLeft = (_resolutionInfo.Width - width) / 2d;
        locationTop = (_resolutionInfo.Height - height) / 2d;

        // 単一マスクリンク追加
        CubicBezierPolygon MaskPolygon = new CubicBezierPolygon
        {
            Stroke = m_BorderColorBrush,
            Fill = m_FillColorBrush,
            StrokeThickness = 0,
            PointCollection = new ObservableCollection<Point>()
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(0, height)
                },
            ContrlPointCollection = new ObservableCollection<Point>()
                {
                    new Point(0, 0),
                    new Point(width, 0),

                    new Point(width, 0),
                    new Point(width, height),

                    new Point(width, height),
                    new Point(0, height),

                    new Point(0, height),
                    new Point(0, 0)
                },
        };
        // Setting m_currentpolygon makes this new polygon the current polygon for the rest of the
        // panel.
        m_currentpolygon = MaskPolygon;
        m_currentpolygon.CustomAddShapUIType = type;
        // Only MaskPage polygons get the panel's opacity; polygons of every other type start fully
        // transparent.
        if (type == CubicBezierPolygon.AddShapeUIType.MaskPage)
        {
            m_currentpolygon.Opacity = _opacityValue;
        }
        else
        {
            m_currentpolygon.Opacity = 0;
        }

        // The guid in Tag is how Shape_MouseLeftButtonDown finds this element in m_uiDictionary,
        // so it must match the dictionary key.
        m_currentpolygon.Tag = guid;

        // ** MOUSE DOWN EVENT ** //
        // **
        m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
        // **

        m_currentpolygon.CanvasLeft = locationLeft;
        m_currentpolygon.CanvasTop = locationTop;
        // Half the size difference between the canvas and cameraImage, which is the offset of a
        // centred image. For example, a canvas 1000 high with an image 800 high gives 100.
        m_currentpolygon.TopDiff = (_canvas.ActualHeight - cameraImage.ActualHeight) / 2;
        m_currentpolygon.LeftDiff = (_canvas.ActualWidth - cameraImage.ActualWidth) / 2;

        // 表示アイテム追加
        m_Canvas.Children.Add(m_currentpolygon);
        

        // Z-INDEX SET
        Panel.SetZIndex(m_currentpolygon, zindex);

        // POSITION SET
        Canvas.SetLeft(m_currentpolygon, locationLeft);
        Canvas.SetTop(m_currentpolygon, locationTop);

        // Vertices are local to the polygon, so each anchor's canvas position is this origin plus
        // the vertex. At (672, 378), the vertex (576, 0) becomes anchor (1248, 378).
        double left = Canvas.GetLeft(m_currentpolygon);
        double top = Canvas.GetTop(m_currentpolygon);

        // ANCHORPOINT 생성
        foreach (var item in m_currentpolygon.PointCollection)
        {
            AnchorPoint anchorPoint = new AnchorPoint(left + item.X, top + item.Y, AnchorPointType.None, guid, zindex);
            m_anchorPoints.Add(anchorPoint);
        }
        // m_anchorPoints holds the anchors of every mask, so filtering by guid picks out only this
        // polygon's new anchors.
        var AnchorPointlist = m_anchorPoints.Where(x => x.Tag == guid).ToList();

        foreach (var item in AnchorPointlist)
        {
            // Every handler is attached before the thumb joins the canvas, and the thumb starts
            // hidden.
            Thumb thumb = item.Draw();
            thumb.Visibility = Visibility.Hidden;
            thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            AddContentMenu(thumb);
            thumb.MouseMove += Thumb_Polygon_OnMouseMove;

            thumb.DragDelta += Thumb_Polygon_DragDelta;
            thumb.DragStarted += Thumb_DragStarted;
            thumb.DragCompleted += Thumb_Polygon_DragCompleted;

            m_Canvas.Children.Add(thumb);
            ResetThumb(thumb);
        }

        // 표시 element 목록에 추가
        m_uiDictionary.Add(guid, m_currentpolygon);
        UpdateMask();
    }

    /// <summary>
    /// Rebuilds a polygon from stored points and Bezier handles, with positions relative to
    /// (locationLeft, locationTop). The polygon starts transparent, and zindex is passed only to
    /// its anchor points.
    /// </summary>
    public void AddPolygon(string guid, int zindex, CubicBezierPolygon.AddShapeUIType type, ObservableCollection<IIAPoint> pointCollection, ObservableCollection<IIAPoint> contrlPointCollection, double locationLeft, double locationTop)
    {
        m_currentpolygon = new Controls.CubicBezierPolygon();
        m_currentpolygon.Stroke = m_BorderColorBrush;
        m_currentpolygon.Fill = m_FillColorBrush;
        m_currentpolygon.PointCollection = new ObservableCollection<Point>();
        foreach (var item in pointCollection)
        {
            m_currentpolygon.PointCollection.Add(new Point(item.X, item.Y));
        }
        foreach (var item in contrlPointCollection)
        {
            // Handles are stored two per anchor, in edge order: for the edge from anchor i to
            // anchor i+1, index 2i is the handle at anchor i and index 2i+1 is the handle at
            // anchor i+1.
            m_currentpolygon.ContrlPointCollection.Add(new Point(item.X, item.Y));
        }
        m_currentpolygon.CustomAddShapUIType = type;
        m_currentpolygon.Opacity = 0;

        m_currentpolygon.Tag = guid;

        // ** MOUSE DOWN EVENT ** //
        // **
        m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
        // **

        m_currentpolygon.TopDiff = (_canvas.ActualHeight - cameraImage.ActualHeight) / 2;
        m_currentpolygon.LeftDiff = (_canvas.ActualWidth - cameraImage.ActualWidth) / 2;

        // 표시 item 추가
        m_Canvas.Children.Add(m_currentpolygon);
        // POSITION SET
        Canvas.SetLeft(m_currentpolygon, locationLeft);
        Canvas.SetTop(m_currentpolygon, locationTop);

        double left = Canvas.GetLeft(m_currentpolygon);
        double top = Canvas.GetTop(m_currentpolygon);

        // ANCHORPOINT 생성
        foreach (var item in m_currentpolygon.PointCollection)
        {
            // The anchors take the passed location directly; it equals the Left and Top values
            // that were just set.
            AnchorPoint anchorPoint = new AnchorPoint(locationLeft + item.X, locationTop + item.Y, AnchorPointType.None, guid, zindex);
            m_anchorPoints.Add(anchorPoint);
        }
        var AnchorPointlist = m_anchorPoints.Where(c => c.Tag == guid).ToList();

        for (int i = 0; i < AnchorPointlist.Count; i++)
        {
            Thumb thumb = AnchorPointlist[i].Draw();
            thumb.Visibility = Visibility.Hidden;
            thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            AddContentMenu(thumb);
            thumb.MouseMove += Thumb_Polygon_OnMouseMove;

            thumb.DragDelta += Thumb_Polygon_DragDelta;
            thumb.DragStarted += Thumb_DragStarted;
            thumb.DragCompleted += Thumb_Polygon_DragCompleted;

            m_Canvas.Children.Add(thumb);
            ResetThumb(thumb);

            // An anchor is marked as Bezier when either of its two handles has left the anchor.
            // Anchor i uses handles 2i and 2i-1, and anchor 0 wraps to the last handle, 2n-1. For
            // example, with 4 anchors, anchor 0 checks handles 0 and 7, and anchor 2 checks
            // handles 4 and 3. The handle collection therefore needs at least twice as many
            // entries as there are anchors.
            if (i == 0)
            {
                if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[0] ||
                    m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[AnchorPointlist.Count * 2 - 1])
                {
                    AnchorPointlist[i].IsEnableBezier = true;
                }
            }
            else
            {
                if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[i * 2] ||
                    m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[i * 2 - 1])
                {
                    AnchorPointlist[i].IsEnableBezier = true;
                }
            }
        }

        // 표시 element 목록에 추가
        m_uiDictionary.Add(guid, m_currentpolygon);

        // This tests the panel's field m_AddShapeUIType, not the type argument, so the current
        // page decides whether UIElementMask is applied.
        if (m_AddShapeUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
        {
            UIElementMask(m_currentpolygon);            
        }
        // ResetScale runs once all elements are in place, and UpdateMask runs last.
        ResetScale();

        UpdateMask();
    }

    // ELLIPSE
    public void AddEllipse(string guid,int zindex, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
    {
        // The ellipse uses the same sizing rule as the new polygon, 30% of the output width at
        // 16:9 and centred, and ignores the passed size and location.
        width = _resolutionInfo.Width * 3d / 10d;
        height = width * 9d / 16d;
        locationLeft = (_resolutionInfo.Width - width) / 2d;
        locationTop = (_resolutionInfo.Height - height) / 2d;

        m_currentellipse = new Ellipse
        {
            Fill = m_FillColorBrush,
            Width = width,
            Height = height,
        };
        m_currentellipse.Opacity = _opacityValue;

        m_currentellipse.Tag = guid;

        // MOUSE DOWN EVENT
        m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;

        // ADD UI ELEMENT
        m_Canvas.Children.Add(m_currentellipse);

        // Z-INDEX SET
        Panel.SetZIndex(m_currentellipse, zindex);
        // POSITION SET
        Canvas.SetLeft(m_currentellipse, locationLeft);
        Canvas.SetTop(m_currentellipse, locationTop);

        double left = Canvas.GetLeft(m_currentellipse);
        double top = Canvas.GetTop(m_currentellipse);

        // AddEllipseThumb takes the element and its guid after the position is set, and it runs
        // before the ellipse is registered in the dictionary.
        AddEllipseThumb(m_currentellipse, guid, zindex);

        // 표시 element 목록에 추가
        m_uiDictionary.Add(guid, m_currentellipse);

        // 마스킹 업데이트 요청
        UpdateMask();

        // 도구 버튼 선택 해제
        toolBar.SelectTools = SelectTools.Selector;
    }

    // DEFAULT IMAGE
    public void AddDefaultImage(BitmapImage bitmapimage, string guid, int zindex, bool isEnable = true)
    {
        // A background image stretched to the full canvas size. It goes on _canvas rather than
        // m_Canvas, gets no thumbs and no position, and does not call UpdateMask.
        Image image = new Image();
        image.Stretch = Stretch.Fill;
        image.Source = bitmapimage;
        image.Height = _canvas.Height;
        image.Width = _canvas.Width;

        // MOUSE DOWN EVENT
        image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
        image.Tag = guid;
        // Kept in m_DefaultImage as well as in the dictionary; each call replaces the earlier
        // reference.
        m_DefaultImage = image;

        // ADD UI ELEMENT
        _canvas.Children.Add(image);

        // Z-INDEX SET
        Panel.SetZIndex(image, zindex);

        // A disabled default image is collapsed but stays registered, so its guid remains taken.
        if (!isEnable)
        {
            image.Visibility = Visibility.Collapsed;
        }

        // 표시 element 목록에 추가
        m_uiDictionary.Add(guid, image);
    }

    // IMAGE
    public void AddImage(BitmapImage bitmapimage, string guid, int zindex)
    {
        // Adds an image mask centred on the output, scaled into the output resolution and given
        // resize thumbs.
        Image image = new Image();
        image.Opacity = _opacityValue;
        image.Stretch = Stretch.Fill;
        image.Source = bitmapimage;

        // There are three sizing cases. An image under 8 px on either side becomes an 8x8 square.
        // One larger than the output on either side shrinks by the smaller of the two ratios,
        // which keeps its aspect ratio. Any other image keeps its pixel size. For example,
        // 3840x1080 into 1920x1080 gives ratios 0.5 and 1, so the result is 1920x540.
        if (bitmapimage.PixelHeight < 8 || bitmapimage.PixelWidth < 8)
        {
            image.Height = 8;
            image.Width = 8;
        }
        else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width)
        {
            double widthRatio = (double)_resolutionInfo.Width / bitmapimage.PixelWidth;
            double heightRatio = (double)_resolutionInfo.Height / bitmapimage.PixelHeight;
            if (widthRatio < heightRatio)
            {
                image.Width = _resolutionInfo.Width;
                image.Height = widthRatio * bitmapimage.PixelHeight;
            }
            else
            {
                image.Height = _resolutionInfo.Height;
                image.Width = heightRatio * bitmapimage.PixelWidth;
            }
        }
        else
        {
            image.Height = bitmapimage.PixelHeight;
            image.Width = bitmapimage.PixelWidth;
        }

        // MOUSE DOWN EVENT
        image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
        image.Tag = guid;

        // ADD UI ELEMENT
        m_Canvas.Children.Add(image);

        // Z-INDEX SET
        Panel.SetZIndex(image, zindex);

        // POSITION SET
        Canvas.SetLeft(image, (_resolutionInfo.Width - image.Width) / 2);
        Canvas.SetTop(image, (_resolutionInfo.Height - image.Height) / 2);

        AddImageThumb(image, guid);

        // 표시 element 목록에 추가
        m_uiDictionary.Add(guid, image);
        ResetScale();

        // 마스킹 업데이트 요청
        UpdateMask();

        // 도구 버튼 선택 해제
        toolBar.SelectTools = SelectTools.Selector;
    }
    
    /// <summary>
    /// Selects the clicked mask. The element captures the mouse, and the guid in its Tag is looked
    /// up in m_uiDictionary. A default KeyValuePair from FirstOrDefault means the guid is not
    /// registered.
    /// </summary>
    private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        m_currentSeletedUIelement = sender as FrameworkElement;
        if (m_currentSeletedUIelement != null)
        {
            m_currentSeletedUIelement.CaptureMouse();
            // Tag.ToString() needs a non-null Tag; every Add method in this class sets one.
            var selectValue = m_uiDictionary.FirstOrDefault(x => x.Key == m_currentSeletedUIelement.Tag.ToString());
            if (!selectValue.Equals(default(KeyValuePair<string, UIElement>)))
            {
                if (selectValue.Value is CubicBezierPolygon polygon)
                {
                    // Black-level polygons are selected here directly and skip the message; every
                    // other mask is announced by sending its guid with the
                    // ContentsMaskSelectedChange token.
                    if (polygon.CustomAddShapUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                    {
                        SetMaskSelected(selectValue.Key, true, false,1, false);
                        return;
                    }
                }

                string value = m_currentSeletedUIelement.Tag.ToString();
                if (value != null)
                {
                    // メッセージ送信
                    WeakReferenceMessenger.Default.Send(value, ViewModels.Messager.MessageToken.ContentsMaskSelectedChange);
                }
            }
        }
    }

    /// <summary>
    /// Switches a mask between normal, inverted and gradated rendering, then refreshes the mask. An
    /// unknown guid does nothing at all, not even UpdateMask.
    /// </summary>
    public void SetMaskInvert(string guid, bool isInvert,bool isGradation,double gradation)
    {
        if (m_uiDictionary.ContainsKey(guid))
        {
            var getUI = m_uiDictionary[guid];
            // Shapes change only their fill or blend. Any element that is not a Shape is treated
            // as an image.
            if (getUI is Shape)
            {
                var shape = getUI as Shape;
                if (isInvert)
                {
                    if (shape != null)
                    {
                        shape.Fill = m_InvertColorBrush;
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage($"shape is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                    }
                }
                else
                {
                    // A gradated shape that is neither a CubicBezierPolygon nor an Ellipse keeps
                    // its current fill.
                    if (isGradation)
                    {
                        if (getUI is CubicBezierPolygon)
                        {
                            PolygonBlend(((CubicBezierPolygon)getUI), gradation,true);
                        }
                        else if (getUI is Ellipse)
                        {
                            EllipseBlend((Ellipse)getUI, gradation,true);
                        }
                    }
                    else
                    {
                        if (shape != null)
                        {
                            shape.Fill = m_FillColorBrush;
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage($"shape is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                }
            }
            else
            {
                var image = getUI as Image;
                if (image != null)
                {
                    // The image branch does not look at isInvert, so each call passes the current
                    // source through InvertIMG and replaces it with the result.
                    image.Source = InvertIMG((BitmapSource)image.Source);
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"image is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            UpdateMask();
        }
    }

    /// <summary>
    /// Shows or hides one mask together with its anchor points. Passing isUpdateMask as false lets
    /// a caller change several masks and call UpdateMask once at the end.
    /// </summary>
    public void SetMaskEnable(string guid, bool isEnable,bool isUpdateMask=true)
    {
        if (m_uiDictionary.ContainsKey(guid))
        {
            var getUI = m_uiDictionary[guid];
            if (isEnable)
            {
                // Enabling also shows the shared selection border. The Bezier border is shown only
                // for elements that are neither ellipses nor images, meaning polygons.
                m_currentBorder.Visibility = Visibility.Visible;
                if (!(getUI is Ellipse) && !(getUI is Image))
                {
                    m_currentBezierBorder.Visibility = Visibility.Visible;
                }
                getUI.Visibility = Visibility.Visible;
            }
            else
            {
                // Disabling hides every piece of the shared selection UI: the Bezier lines, both
                // borders, the blend border and the blend point.
                SetBezierLineVisibility(false);
                m_currentBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_currentBezierBorder.Visibility = Visibility.Hidden;
                m_BlendPoint.IsVisibility = false;
                getUI.Visibility = Visibility.Hidden;
            }

            // Only anchors tagged with this guid change; anchors belonging to other masks keep
            // their visibility.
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
                UpdateMask();
            }
        }
    }
}
