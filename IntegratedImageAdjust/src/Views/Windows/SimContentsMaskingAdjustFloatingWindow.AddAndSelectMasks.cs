/*
 * Adds, selects, reorders and removes the mask elements of the masking floating window, and places
 * the window itself on screen. Each mask is a bezier polygon, an ellipse, a default image or an
 * uploaded image. Each is put on the canvas, tagged with its guid string and stored in
 * m_uiDictionary under that guid. Polygon anchor points go into the shared m_anchorPoints list
 * with the same guid as Tag, which is how later calls find a mask's handles. A single set of
 * selection decorations (m_currentBorder, m_currentBezierBorder, m_BlendBorder, m_BlendPoint) is
 * shared by all masks: SetMaskSelected moves it to a mask, ResetZindex restacks it, and
 * SetMaskEnable and RemoveUIElement hide it. Most changing calls end with UpdateMask, and the
 * window's size and position are kept in CommonGlobal and reused on later calls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using LorviZa.Model;
using LorviZa.Controls;
using LorviZa.ViewModels;
using LorviZa.Utilities;
using static LorviZa.Controls.BezierToolBar;
using System;
using System.Windows.Threading;
using System.Linq;
using LorviZa.Common;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Interaction logic for SimContentsMaskingAdjustFloatingWindow.xaml
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        #region [メソッド]

		#region [public]

		/// <summary>
		/// [AddPolygon]Polygon要素を追加
		/// </summary>
		/// <param name="guid">連番を渡します</param>
		/// <param name="zindex">重ね順を指定する欄</param>
		/// <param name="width">任意の横幅を渡します</param>
		/// <param name="height">任意の高さを渡します</param>
		/// <param name="locationLeft">[静的]:Xの座標「座標情報は別のロジックで管理しても可」</param>
		/// <param name="locationTop">[静的]:Yの座標</param>
		public void AddPolygon(string guid, int zindex, double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
        {
	        // The size and position are recomputed here from the resolution, replacing the passed
	        // values: width is 30% of the resolution width and height keeps a 16:9 ratio, e.g. a
	        // 1920 width gives 1920*3/10 = 576 by 576*9/16 = 324.
	        width = (_resolutionInfo.Width * 3 / 10);
	        height = width * 9 / 16;
	        // Centres the shape on the resolution area: for 1920x1080 and a 576x324 shape, left is
	        // (1920-576)/2 = 672 and top is (1080-324)/2 = 378.
	        locationLeft = (_resolutionInfo.Width - width) / 2;
	        locationTop = (_resolutionInfo.Height - height) / 2;

            // 初期描画のポリゴン左上基準
            m_currentpolygon = new CubicBezierPolygon
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
                PointCollection = new System.Collections.ObjectModel.ObservableCollection<Point>
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(0, height)
                },
                ContrlPointCollection = new System.Collections.ObjectModel.ObservableCollection<Point>
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(width, height),
                    new Point(0, height),
                    new Point(0, height),
                    new Point(0, 0)
                }
            };
			// The Tag carries the guid so that ResetZindex and the anchor point filters can match
			// this polygon by its guid string.
			m_currentpolygon.Opacity = _opacityValue;
			m_currentpolygon.Tag = guid;
			m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            // The polygon is added to the canvas before it is positioned; the Canvas.SetLeft and
            // SetTop calls below then move it.
            m_Canvas.Children.Add(m_currentpolygon);

            Panel.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);

            // Reads back the position just set, so that anchor points can be placed in canvas
            // coordinates rather than in the polygon's local coordinates.
            double verticeLocationCorrectionX = Canvas.GetLeft(m_currentpolygon);
            double verticeLocationCorrectionY = Canvas.GetTop(m_currentpolygon);

            // とりあえず全頂点座標をAnchorPointに落とし込みます
            foreach (Point intersection in m_currentpolygon.PointCollection)
            {
                // Each anchor is offset by the polygon's canvas position, e.g. the corner (576, 0)
                // with left 672 and top 378 becomes the canvas point (1248, 378).
                var vertice = new AnchorPoint(verticeLocationCorrectionX + intersection.X,
		                verticeLocationCorrectionY + intersection.Y, AnchorPointType.None,
		                guid,
		                zindex);
                // m_anchorPoints holds the anchors of every mask, so each anchor carries the guid
                // and zindex that later lookups and ResetZindex filter on.
                m_anchorPoints.Add(vertice);
            }

            // 操作可能な形にした上で、配置
            foreach (var vertice in m_anchorPoints.Where(x => x.Tag == guid).ToList())
            {
                // The thumb starts hidden; it becomes visible when SetMaskSelected or
                // SetMaskEnable sets IsVisibility on anchors tagged with this guid.
                Thumb thumb = vertice.Draw();
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                // The thumb is added to the same canvas as the polygon so that RemoveUIElement can
                // take both off m_Canvas.
                m_Canvas.Children.Add(thumb);
				ResetThumb(thumb);
            }

            // key: occルール、value：uiteｍ
            m_uiDictionary.Add(guid, m_currentpolygon);
            // UpdateMask runs last, after the polygon, its thumbs and its dictionary entry are all
            // in place.
            UpdateMask();
        }

		/// <summary>
		/// [AddEllipse]楕円要素を追加
		/// </summary>
		/// <param name="guid">連番を渡します</param>
		/// <param name="zindex">重ね順を指定する欄</param>
		/// <param name="width">任意の横幅を渡します</param>
		/// <param name="height">任意の高さを渡します</param>
		/// <param name="locationLeft">[静的]:Xの座標</param>
		/// <param name="locationTop">[静的]:Yの座標</param>
		public void AddEllipse(string guid, int zindex, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
	        // Same sizing rule as AddPolygon: 30% of the resolution width, 16:9 height, centred,
	        // replacing the passed values.
	        width = (_resolutionInfo.Width * 3 / 10);
	        height = width * 9 / 16;
	        locationLeft = (_resolutionInfo.Width - width) / 2;
	        locationTop = (_resolutionInfo.Height - height) / 2;

            // The ellipse is filled with the normal fill brush and has no stroke; selection
            // outlines come from the shared m_currentBorder.
            m_currentellipse = new Ellipse
            {
                Fill = m_FillColorBrush,
                Width = width,
                Height = height
            };
			m_currentellipse.Opacity = _opacityValue;
			// The guid Tag lets ResetZindex find this ellipse by string comparison.
			m_currentellipse.Tag = guid;
			m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            double locationX = Canvas.GetLeft(m_currentellipse);
            double locationY = Canvas.GetTop(m_currentellipse);
            // Handles for the ellipse are created by AddEllipseThumb rather than from a point list
            // as for polygons.
            AddEllipseThumb(m_currentellipse, guid, zindex);

            // key: occルール、value：uiteｍ
            m_uiDictionary.Add(guid, m_currentellipse);
            // UpdateMask is called before the toolbar switches back to the Selector tool, so the
            // new ellipse is part of the mask when the tool changes.
            UpdateMask();
            // 未エディット状態として遷移
            toolBar.SelectTools = SelectTools.Selector;
        }

		/// <summary>
		/// [AddDefaultImage]アップロード状態のない画像、起動デフォルト用要素を追加
		/// </summary>
		/// <param name="bitmapimage">画像パス</param>
		/// <param name="guid">連番を渡します</param>
		/// <param name="zindex">重ね順を指定する欄</param> 
		/// <param name="isEnable">可視</param>
		public void AddDefaultImage(BitmapImage bitmapimage, string guid, int zindex, bool isEnable = true)
        {
            // The default image is stretched over the whole canvas size. It gets no opacity, no
            // position, no thumbs and no UpdateMask call, unlike AddImage.
            Image image = new Image
            {
                Stretch = Stretch.Fill,
                Source = bitmapimage,
                Height = this._canvas.Height,
                Width = this._canvas.Width,
            };

            image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            image.Tag = guid;
            // m_DefaultImage keeps a direct reference to the default image in addition to its
            // m_uiDictionary entry.
            m_DefaultImage = image;
            _canvas.Children.Add(image);
            Panel.SetZIndex(image, zindex);

			// 表示有効かどうか
            if (!isEnable)
            {
	            // Collapsed rather than Hidden, so a disabled default image takes no layout space
	            // on the canvas.
	            image.Visibility = Visibility.Collapsed;
			}

            m_uiDictionary.Add(guid, image);
		}

		/// <summary>
		/// [AddImage]ユーザーがアップロードした画像を追加
		/// </summary>
		/// <param name="bitmapimage">画像パス</param>
		/// <param name="guid">連番を渡します</param>
		/// <param name="zindex">重ね順を指定する欄</param>
		public void AddImage(BitmapImage bitmapimage, string guid, int zindex)
        {
            // Uploaded images take the shared mask opacity and Stretch.Fill, so the image is drawn
            // at whatever Width and Height are chosen below.
            Image image = new Image();
            image.Opacity = _opacityValue;
            image.Stretch = Stretch.Fill;
            image.Source = bitmapimage;
			// ImageがIIMの解像度よりオーバーしないようにする
			if (bitmapimage.PixelHeight < 8
			    || bitmapimage.PixelWidth < 8)
            {
                // An image whose width or height is under 8 pixels is shown as an 8x8 square,
                // whatever its aspect ratio.
                image.Height = 8;
                image.Width = 8;
            }
			else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width)
            {
                // The smaller of the two ratios is used so that both sides fit while the aspect
                // ratio is kept. For a 1920x1080 area and a 3840x1000 image, widthRatio is 0.5 and
                // heightRatio is 1.08, so the image is shown at 1920x500.
                double widthRatio = _resolutionInfo.Width / (double)bitmapimage.PixelWidth;
                double heightRatio = _resolutionInfo.Height / (double)bitmapimage.PixelHeight;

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
                // An image that already fits is shown at its native pixel size.
                image.Height =  bitmapimage.PixelHeight;
                image.Width =  bitmapimage.PixelWidth;
            }
			
			image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
			image.Tag = guid;
            m_Canvas.Children.Add(image);
            Panel.SetZIndex(image, zindex);

            // 初期描画で要素全体が見えるようにする
            Canvas.SetLeft(image, (_resolutionInfo.Width - image.Width) / 2);
			// Centring uses the size chosen above: the 1920x500 example gets left (1920-1920)/2 =
			// 0 and top (1080-500)/2 = 290.
			Canvas.SetTop(image, (_resolutionInfo.Height - image.Height) / 2);
			// Image handles are added after the image is placed, so AddImageThumb can work from
			// the final position and size.
			AddImageThumb(image, guid);
            m_uiDictionary.Add(guid, image);
            // ResetScale runs before UpdateMask, after the image is in the dictionary.
            ResetScale();
            UpdateMask();
			// 未エディット状態として遷移
            toolBar.SelectTools = SelectTools.Selector;
        }

		/// <summary>
		/// [SetMaskInvert]指定したフォーカス図形が内外反転かどうかを判断
		/// </summary>
		/// <param name="guid">指定したGUID「外部はどうやって、この変数の指定を行うか」</param>
		/// <param name="isInvert">.</param>
		/// <param name="isGradation">グラデーション効果が入っているかどうか</param>
		/// <param name="gradation">効果範囲は外部から渡す</param>
		public void SetMaskInvert(string guid, bool isInvert, bool isGradation, double gradation)
        {
            // An unknown guid is a silent no-op; nothing is logged and UpdateMask is not called.
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement item = m_uiDictionary[guid];
                if (item is Shape)
                {
                    Shape shape = item as Shape;
                    try
                    {
                        // A null shape is logged and the method returns without calling
                        // UpdateMask.
                        if (shape == null)
                        {
						    DebugInfo.GetLocation();
						    throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
					    }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }
					if (isInvert)
                    {
                        // Inversion takes precedence: when isInvert is true, the gradation
                        // arguments are not used for shapes.
                        shape.Fill = m_InvertColorBrush;
                    }
                    else
                    {
                        if (isGradation)
                        {
                            // Only polygons and ellipses get a gradation blend; any other Shape
                            // with isGradation set keeps its current fill.
                            if ((item is CubicBezierPolygon))
                            {
                                PolygonBlend((CubicBezierPolygon)item, gradation, true);
                            }
                            else if ((item is Ellipse))
                            {
                                EllipseBlend((Ellipse)item, gradation, true);
                            }
                        }else {
                            shape.Fill = m_FillColorBrush;
                        }
                    }
                }
				else
				{
                    // Every non-Shape entry is treated as an Image; an entry that is neither is
                    // logged and the method returns.
                    Image image = item as Image;
                    try
                    {
                        if (image == null)
                        {
						    DebugInfo.GetLocation();
						    throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
					    }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }
					// For images isInvert and the gradation arguments are not consulted: the
					// current Source is passed through InvertIMG on each call.
					image.Source = InvertIMG(image.Source as BitmapSource);
                }

                UpdateMask();
            }
        }

		/// <summary>
		/// [SetMaskEnable]有効化=>可視＋描画・枠表示
		/// </summary>
		/// <param name="guid">指定したGUID「外部はどうやって、この変数の指定を行うか」</param>
		/// <param name="isEnable">isEnableがfalseの場合、メソッドはSetBezierLineVisibility(false)を実行して、m_currentBezierBorderとm_BlendBorderを非表示にし、item、m_currentBorder、m_BlendBorder、m_currentBezierBorder、m_BlendPointのvisibilityを設定します。渡す</param>
		/// <param name="isUpdateMask">.</param>
		public void SetMaskEnable(string guid, bool isEnable, bool isUpdateMask = true)
        {
            // An unknown guid does nothing, including no UpdateMask call.
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement item = m_uiDictionary[guid];
                if (isEnable)
                {
                    // ルール自身を有効化
                    m_currentBorder.Visibility = Visibility.Visible;
                    // The bezier outline is made visible for every item that is neither an ellipse
                    // nor an image, i.e. the polygon masks.
                    if(!(item is Ellipse || item is System.Windows.Controls.Image))
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    item.Visibility = Visibility.Visible;
                }
                else
                {
                    // 未エディットの場合
                    SetBezierLineVisibility(false);
                    m_currentBorder.Visibility = Visibility.Hidden;
                    m_BlendBorder.Visibility = Visibility.Hidden;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_BlendPoint.IsVisibility = false;
                    item.Visibility = Visibility.Hidden;
                }

				// アンカーポイントのサムネイル線表示、非表示。Blend,Handleは除外
				foreach(var point in m_anchorPoints){
                    // Only the anchors of this guid change, so handles of other masks keep their
                    // visibility.
                    if(point.Tag == guid){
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

                // Passing false lets a caller change several masks and refresh the mask once at
                // the end.
                if (isUpdateMask)
                {
                    UpdateMask();
                }
            }
        }

		/// <summary>
		/// [SetMaskSelected]指定したフォーカスとサムネイル枠線表示
		/// </summary>
		/// <param name="guid">指定したGUID「外部はどうやって、この変数の指定を行うか」</param>
		/// <param name="isEnable">有効化状態かどうか</param>
		/// <param name="isGradation">グラデーションをNullとして処理して良いの外部に記録。取得したInstanceに直接入力して値を渡す</param>
		/// <param name="gradationValue">.</param>
		/// <param name="isInvert">.</param>
		public void SetMaskSelected(string guid, bool isEnable, bool isGradation, double gradationValue, bool isInvert)
        {
            // An unknown guid leaves the selection and all decorations unchanged.
            if (m_uiDictionary.ContainsKey(guid))
            {
                if (isEnable)
                {
                    // グラデーション効果を設定
                    GradationBlend(guid, isGradation, gradationValue, isInvert, false);
                }

                UIElement item = m_uiDictionary[guid];
                // Any selected mask that is not a polygon switches the toolbar to the Selector
                // tool; a polygon keeps the current tool.
                if (!(item is CubicBezierPolygon))
                {
                    toolBar.SelectTools = SelectTools.Selector;
                }

                int zindex = Panel.GetZIndex(item);
                // Anchor visibility is set for every mask: only anchors of the selected guid can
                // be shown, and all other anchors are hidden, so one mask's handles are on screen
                // at a time.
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
                    }else{
                        point.IsVisibility = false;
                    }
                }
                double locationX = Canvas.GetLeft(item);
                double locationY = Canvas.GetTop(item);
                //外枠を動的に追加、変更
                if (item is System.Windows.Controls.Image) //for デフォルト、画像処理
                {
                    Image image = item as Image;
                    if (image != null)
                    {
                        // The guid "Default" is handled by name: the default image never gets a
                        // selection border.
                        if (guid.Equals("Default"))
                        {
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // The border is moved outward by one stroke width on each side so it
                            // surrounds the image instead of covering its edge. With
                            // m_borderThickness 2 and Scale 0.5 the offset is 4 and the border is
                            // 8 larger than the image in each direction.
                            locationX -= m_borderThickness / m_ViewModel.Scale;
                            locationY -= m_borderThickness / m_ViewModel.Scale;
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

                            m_currentBorder.StrokeDashArray = null;
                            // クリックが透過して奥にある図形が反応するように設定
                            m_currentBorder.IsHitTestVisible = false;
                        }

                        // Images never show the bezier outline, and SetPolygonUnselected is given
                        // null because no polygon is involved.
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                        SetPolygonUnselected(null);
                    }
                    else
                    {
						DebugInfo.GetLocation();
						LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("image is null")));
					}
                }
                else if (item is Ellipse)  //for 楕円
                {
                    Ellipse ellipse = (Ellipse)item;
                    // The ellipse border is the ellipse's own size with no outward offset, and it
                    // is drawn dashed, unlike the solid image border.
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
                    // The dash length is divided by Scale in the same way as the stroke, e.g.
                    // Scale 2 gives a dash of 1.
                    m_currentBorder.StrokeDashArray = new DoubleCollection() {  2 / m_ViewModel.Scale };
                    // クリックが透過して奥にある図形が反応するように設定
                    m_currentBorder.IsHitTestVisible = false;
                    SetPolygonUnselected(null);

                }
                else if (item is CubicBezierPolygon)  //for ポリゴン
                {
                    CubicBezierPolygon polygon = (CubicBezierPolygon)item;
                    if (isEnable)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                    }

                    m_currentBezierBorder.Tag = guid;
                    // The bezier outline takes the polygon's point and control point collections
                    // and is placed at the polygon's own canvas position and z-index, so it traces
                    // the selected polygon.
                    m_currentBezierBorder.PointCollection = polygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = polygon.ContrlPointCollection;
                    // Stroke width is 5 divided by Scale, e.g. 2.5 at Scale 2.
                    m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
                    m_currentBezierBorder.Fill = null;
                    // Refresh(true) is called after the points and stroke are set, so the outline
                    // is rebuilt with the new values.
                    m_currentBezierBorder.Refresh(true);
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                    Canvas.SetLeft(m_currentBezierBorder, locationX);
                    Canvas.SetTop(m_currentBezierBorder, locationY);
                    // For polygons the rectangular border is collapsed with zero stroke; the
                    // bezier outline takes its place.
                    m_currentBorder.StrokeThickness = 0;
                    m_currentBorder.Visibility = Visibility.Collapsed;
                    //ポリゴンは選択枠が独自に存在する＆BlendPointに対してアンカーの中心点に配置があるので
                    SetPolygonUnselected(polygon);
                }
                // These steps run for every mask type, so the rectangular border always ends up at
                // the selected item's z-index and position, even when hidden or collapsed.
                SetBezierLineVisibility(false);
                Panel.SetZIndex(m_currentBorder, zindex);
                Canvas.SetLeft(m_currentBorder, locationX);
                Canvas.SetTop(m_currentBorder, locationY);
                if (!guid.Equals("Default"))
                {
                    // The default image is never recorded as the selected element; selecting it
                    // clears m_currentSeletedUIelement.
                    m_currentSeletedUIelement = item as FrameworkElement;
                }
                else
                {
                    m_currentSeletedUIelement = null;
                }
            }
        }

		/// <summary>
		/// [ResetZindex]指定された要素のZインデックスを再設定
		/// </summary>
		/// <param name="guid">指定したGUID「外部はどうやって、この変数の指定を行うか」</param>
		/// <param name="zindex">重ね順を指定する欄</param>
		public void ResetZindex(string guid, int zindex)
        {
            // Items are matched by the string form of their Tag rather than by dictionary key, so
            // any entry whose Tag equals guid gets the new z-index.
            foreach (KeyValuePair<string, UIElement> pair in m_uiDictionary)
            {
                if (pair.Value is FrameworkElement)
                {
                    FrameworkElement uiitem = pair.Value as FrameworkElement;
                    //外枠を動的に追加、変更
                    if (uiitem != null)
                    {
                        if (uiitem.Tag != null)
                        {
                            string uiguid = uiitem.Tag.ToString();
                            if (uiguid != null && uiguid.Equals(guid))
                            {
                                Panel.SetZIndex(uiitem, zindex);
                            }
                        }
                    }
                    else
                    {
						DebugInfo.GetLocation();
						LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("uiitem is null")));
					}
                }
            }

            // Each shared decoration is restacked only when its Tag names this guid; a decoration
            // with no Tag yet is logged and skipped.
            string bezierBorderTag = m_currentBezierBorder.Tag?.ToString();
            if (bezierBorderTag != null)
            {
                if (bezierBorderTag.Equals(guid))
                {
                    Panel.SetZIndex(m_currentBezierBorder, zindex);
                }
            }
            else
            {
				DebugInfo.GetLocation();
				LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("bezierBorderTag is null")));
			}

            string currentBorderTag = m_currentBorder.Tag?.ToString();
            if (currentBorderTag != null)
            {
                if (currentBorderTag.Equals(guid))
                {
                    Panel.SetZIndex(m_currentBorder, zindex);
                }
            }
            else
            {
				DebugInfo.GetLocation();
				LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("currentBorderTag is null")));
			}

            string blendBorderTag = m_BlendBorder.Tag?.ToString();
            if (blendBorderTag != null)
            {
                if (blendBorderTag.Equals(guid))
                {
                    // The blend border is placed one level above the mask, e.g. zindex 5 gives 6,
                    // so it draws over the shape it belongs to.
                    Panel.SetZIndex(m_BlendBorder, zindex + 1);
                }
            }
            else
            {
				DebugInfo.GetLocation();
				LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("blendBorderTag is null")));
			}

            if (guid.Equals(m_BlendPoint.Key))
            {
                // The blend point also goes one level above the mask, matching the blend border.
                m_BlendPoint.Zindex = zindex + 1;
            }
            // Anchors of the guid take the same z-index as their mask.
            foreach (AnchorPoint polygonPoint in m_anchorPoints)
            {
                if (polygonPoint.Tag == guid)
                {
                    polygonPoint.Zindex = zindex;
                }
            }
        }

		/// <summary>
		/// [RemoveUIElement]指定の要素を除去
		/// </summary>
		/// <param name="guid">指定したGUID「外部はどうやって、この変数の指定を行うか」</param>
		public void RemoveUIElement(string guid)
        {
            // An unknown guid is ignored without logging.
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement item = m_uiDictionary[guid];
                m_Canvas.Children.Remove(item);
                // ToList copies the matching anchors first, so removing them from m_anchorPoints
                // does not change the collection being enumerated.
                foreach (AnchorPoint point in m_anchorPoints.Where(x => x.Tag == guid).ToList()){
                    m_Canvas.Children.Remove(point.Thumb);
                    m_anchorPoints.Remove(point);
                }
                // All shared decorations are collapsed, whichever mask they were attached to, so
                // none keeps outlining the removed element.
                SetBezierLineVisibility(false);
                m_currentBezierBorder.Visibility = Visibility.Collapsed;
                m_currentBorder.Visibility = Visibility.Collapsed;
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;
                // The dictionary entry is removed before UpdateMask, so the refresh runs after the
                // element, its anchors and its entry are gone.
                m_uiDictionary.Remove(guid);
                UpdateMask();
            }
        }

		/// <summary>
		/// [ChangeImagePath]差し替え画像
		/// </summary>
		/// <param name="guid">指定したGUID「外部はどうやって、この変数の指定を行うか」</param>
		/// <param name="bitmapimage">画像パス</param>
		/// <param name="isInvert">.</param>
		public void ChangeImagePath(string guid, BitmapImage bitmapimage, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement item = m_uiDictionary[guid];
                // Only Image entries get the new source; for other types the method still
                // reselects the mask and refreshes it.
                if (item is System.Windows.Controls.Image)
                {
                    System.Windows.Controls.Image image = (System.Windows.Controls.Image)item;
					image.Source = bitmapimage;
                    if (isInvert)
                    {
                        // The inversion is applied to the newly assigned bitmap, so the replaced
                        // image keeps the mask's inverted state.
                        image.Source = InvertIMG(image.Source as BitmapSource);
                    }
                }

                // The mask is reselected as enabled with no gradation, which redraws its border
                // around the new image.
                SetMaskSelected(guid, true, false, 0, isInvert);
                UpdateMask();
            }
        }

		/// <summary>
		/// [UpdateSubWinSizeAndPos]表示位置計算処理
		/// </summary>
		public void UpdateSubWinSizeAndPos()
		{
			// It is also possible to get the position at this timing.
			// but it will normal position,changed into the initial behavior
			this._mainWindow.UpdateLayout();

			// The size and location handlers are detached while the window is sized and moved
			// here, so these writes are not stored back into CommonGlobal as intermediate values.
			this.SizeChanged -= new SizeChangedEventHandler(Window_SizeChanged);
			this.LocationChanged -= new EventHandler(Window_LocationChanged);

			var dpi = VisualTreeHelper.GetDpi(this);

			//デフォルトポジション
			if (!CommonGlobal.isFirstOpenFloating)
			{
				// While isFirstOpenFloating is false, the window gets a fixed 700x500 size placed
				// against the main window, and the flag is then set to true so later calls restore
				// the saved values instead.
				CommonGlobal.windowWidth = this.Width = 700;
				CommonGlobal.windowHeight = this.Height = 500;
				(double mLeft, double mTop, double mWidth, double mHeight) = PopWindowHelper.GetMainWindowPos(this);

				// The window's bottom edge lines up with the main window's bottom: with mTop 0 and
				// mHeight 1000, Top is 1000 - 500 = 500.
				CommonGlobal.windowTop = this.Top = mTop + mHeight - this.Height;  // ヘッダーバーの高さ＋各要素の高さ
				// Subtracting 350, half of the 700 width, centres the window on mLeft + 455 +
				// (mWidth - 1036)/2. With mLeft 0 and mWidth 1920 that is 455 + 442 - 350 = 547.
				CommonGlobal.windowLeft = this.Left = mLeft + 455 + (mWidth - 455 - 575 - 6) / 2 - 350;  // 横中央
				CommonGlobal.isFirstOpenFloating = true;
			}
			//拡大縮小ポジション
			else
			{
				// Later calls restore the last stored position and size.
				this.Left = CommonGlobal.windowLeft;
				this.Top = CommonGlobal.windowTop;
				this.Height = CommonGlobal.windowHeight;
				this.Width = CommonGlobal.windowWidth;
			}

			// A second layout pass runs after the new size and position are set and before the
			// handlers are attached again.
			this._mainWindow.UpdateLayout();

			// Attaching the handlers again after the layout means that from here on only user
			// moves and resizes update CommonGlobal.
			this.SizeChanged += new SizeChangedEventHandler(Window_SizeChanged);
			this.LocationChanged += new EventHandler(Window_LocationChanged);

		}

		/// <summary>
		/// [Window_SizeChanged]ウィンドウのサイズが変更されたときの処理を行います
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Storing the current size here is what lets the next UpdateSubWinSizeAndPos call
			// restore it.
			CommonGlobal.windowHeight = this.Height;
			CommonGlobal.windowWidth = this.Width;
		}

		#endregion [public]

		#endregion [メソッド]

	}
}
