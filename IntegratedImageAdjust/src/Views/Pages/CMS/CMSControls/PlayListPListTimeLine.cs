/*
 * Draws a zoomable, horizontally scrolling timeline on a WPF Canvas. OnRender paints a 48-pixel
 * ruler of ticks and hh:mm:ss labels, and each added playlist becomes a DrawSyncObject row with a
 * checkbox, thumbnail, error badge, caption and item control, placed by TimeToPix. InitizlizeData
 * and the cursorTemplete, scrollViewer and timeAxis fields must be set before Loaded, which clones
 * the cursor and builds the ticks. Checking a row adds its content to the selected list and sends
 * a messenger notification, and at most selectedCount rows can be selected. FitMediaScreen rezooms
 * so the longest playlist fills the viewport, and loop play adds copy bars after each row.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// The Canvas owns its children directly: rows, cursor and the fixed left column are added to
    /// Children and positioned with Canvas.SetLeft and SetTop. Ticks and labels are not child
    /// elements; OnRender draws them.
    /// </summary>
    public class PlayListPListTimeLine : Canvas
    {
        /// <summary>
        /// 开始值
        /// </summary>
        private double startValue;

        /// <summary>
        /// 结束值
        /// </summary>
        private double endValue = 36000;

        /// <summary>
        /// 时间轴最大值
        /// </summary>
        private double TimelineMaxValue = 36000;

        /// <summary>
        /// 横向边距
        /// </summary>
        private double margin = 124;
        /// <summary>
        /// 最小秒间距
        /// </summary>
        private double minTimePix = 6;
        /// <summary>
        /// 最大秒间距
        /// </summary>
        private double maxTimePix = 12;
        /// <summary>
        /// 秒间距
        /// </summary>
        private double timePix;
        /// <summary>
        /// 缩放比率
        /// </summary>        
        private double zoomRate = 1;

        /// <summary>
        /// Static, so it is shared by every instance of this timeline. AddPlayContent and
        /// RemoveDrawObject copy the row count into it, ClearPlayContent zeroes it and GetDrawCount
        /// reads it.
        /// </summary>
        private static int drawObjectsCount = 0;

        /// <summary>
        /// Default viewport width. InitizlizeData overwrites it with 1441, which with the 124-pixel
        /// margin on each side gives a zoom-1 coordinate width of 1193 pixels.
        /// </summary>
        private double startViewWidth = 873;

        /// <summary>
        /// Default viewport height. InitizlizeData replaces it with the scroll viewer's
        /// ActualHeight when one is set, and UpdateViewSize raises it; the fixed left content
        /// column takes this height minus the 48-pixel ruler.
        /// </summary>
        private double startViewHeight = 373;

        /// <summary>
        /// 初始画布宽度
        /// </summary>
        private double startCoodWidth;
        /// <summary>
        /// 坐标系宽度
        /// </summary>
        private double coodWidth;
        /// <summary>
        /// 时间节点数量
        /// </summary>        
        private double timePointCount;

        /// <summary>
        /// Tick count at zoom 1. InitizlizeData sets it to 70 and CalcTimePoint reassigns it, and
        /// ZoomView restores it whenever the factor is 1 or less; FindNearest also starts doubling
        /// from it.
        /// </summary>
        private double startTimePointCount;
        /// <summary>
        /// 单位秒
        /// </summary>
        private double unit;
        /// <summary>
        /// 画笔
        /// </summary>
        private Pen pen;
        /// <summary>
        /// 时间坐标点
        /// </summary>
        private List<TimePoint> timePoints = new List<TimePoint>();
        /// <summary>
        /// 区域几何全局变量，防止内存重新分配开销
        /// </summary>
        private StreamGeometry streamGeometry = new StreamGeometry();
        /// <summary>
        /// 区域几何全局变量，防止内存重新分配开销
        /// </summary>
        private Typeface typeface = new Typeface("Arial");

        /// <summary>
        /// 显示的数量
        /// </summary>
        private int selectedCount = 1;
        /// <summary>
        /// 最大播放数量
        /// </summary>
        private int maximum = 6;
        /// <summary>
        /// ScrollViewer控件
        /// </summary>
        public ScrollViewer scrollViewer;
        /// <summary>
        /// UI光标模板
        /// </summary>
        public FrameworkElement cursorTemplete;

        /// <summary>
        /// 时间轴参考控制器
        /// </summary>
        public PlaySyncTimeAxis timeAxis;

        /// <summary>
        /// 光标绘图对象
        /// </summary>
        private DrawSyncObject cursorDrawObject;

        /// <summary>
        /// 绘图对象
        /// </summary>
        private List<DrawSyncObject> drawObjects = new List<DrawSyncObject>();

        /// <summary>
        /// Loop-play copy bars, one per row group, kept apart from drawObjects so they are not
        /// counted, checked or sorted. ReCalcDrawObject rescales them with the rows, and
        /// ResetDrawObjPos moves each one to its group's row.
        /// </summary>
        private List<DrawSyncObject> copyDrawObjs = new List<DrawSyncObject>();

        /// <summary>
        /// 按下状态
        /// </summary>
        private bool isMouseDown = false;
        /// <summary>
        /// 鼠标按下的第一个点
        /// </summary>
        private Point sMousePoint;
        /// <summary>
        /// 当前选中的绘图对象
        /// </summary>
        private DrawSyncObject activeDrawObject = null;
        /// <summary>
        /// 时间轴画布背景Brush
        /// </summary>
        private SolidColorBrush timeBrush = new SolidColorBrush(Color.FromArgb(255, 32, 32, 32));
        /// <summary>
        /// 画布背景Brush
        /// </summary>
        private SolidColorBrush backBrush = new SolidColorBrush(Color.FromArgb(255, 77, 77, 77));
        /// <summary>
        /// 时间数字Brush
        /// </summary>
        private SolidColorBrush timeWordBrush = new SolidColorBrush(Color.FromArgb(229, 255, 255, 255));
        /// <summary>
        /// 拖动文本显示控件
        /// </summary>
        private TextBlock textBlockDrag;
        /// <summary>
        /// Caption at the top left of the ruler. It is retranslated on SettingUpdateLangText and
        /// pinned to the scroll offset by ScrollView.
        /// </summary>
        private TextBlock mark;
        /// <summary>
        /// Opaque 99 by 48 block on z-index 150 over the ruler's left end, so ticks and labels
        /// scrolled beneath the fixed column are covered.
        /// </summary>
        private Canvas fixedMaskContainer;
        /// <summary>
        /// Opaque 99-wide column below the ruler, behind the row checkboxes and thumbnails;
        /// ScrollView pins it to the scroll offset as well.
        /// </summary>
        private Canvas fixedContentContainer;
        /// <summary>
        /// 光线放下触发
        /// </summary>
        public Action<double> CursorDownEvent = null;
        /// <summary>
        /// 光线弹起触发
        /// </summary>
        public Action<double> CursorUpEvent = null;
        /// <summary>
        /// 光线移动触发
        /// </summary>
        public Action<double> CursorMoveEvent = null;
        /// <summary>
        /// Contents of the checked rows. CheckBox_Checked adds to it, and uncheck, replace, delete
        /// and clear remove from it; GetSelectPlaylist hands out this same list instance, so
        /// callers see later changes.
        /// </summary>
        private List<PlayListContents> playListContentCollection = new List<PlayListContents>();

        /// <summary>
        /// The messenger holds these subscriptions through weak references, so they do not by
        /// themselves keep this control alive. Each Register is preceded by Unregister for the same
        /// token, so registering the recipient again for that token does not throw.
        /// </summary>
        public PlayListPListTimeLine()
        {
            // Loaded builds the cursor and ticks, so the cursor template, scroll viewer and
            // InitizlizeData must all be in place before the control is first loaded.
            Loaded += PlayListEditor_Loaded;

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText,
                (o, m) =>
                {
                    // mark exists only after InitizlizeData, so a language change that arrives
                    // earlier is ignored.
                    if (mark != null)
                    {
                        mark.Text = LanguageUtils.GetLanguageText("CMS_P_PA_PV");
                    }
                });

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshReplaceLosedMedia);
            // Any refresh of replaced media elsewhere re-evaluates which rows show the lost-media
            // state.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshReplaceLosedMedia, (o, m) => RefreshPlaylistMediaError());

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.DeletGroupItem);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeletGroupItem, (o, m) =>
            {
                // The message body is the group id. A null body is ignored here, and a group that
                // has no row is ignored inside RemoveDrawObject.
                if (m != null)
                {
                    RemoveDrawObject(m);
                }
            });
        }

        /// <summary>
        /// Drops the row list and every child, including the cursor and the fixed column.
        /// copyDrawObjs and the selected list are left as they are.
        /// </summary>
        private void PlayListTimeLine_Unloaded(object sender, RoutedEventArgs e)
        {
            drawObjects.Clear();
            this.Children.Clear();
        }        

        /// <summary>
        /// Sets the geometry: with startViewWidth 1441 and margin 124, startCoodWidth is 1193 and
        /// timePix is 1193 / 70, about 17.04 pixels per tick. This must run before Loaded, because
        /// InitializeView and ZoomView use startCoodWidth and OnRender needs pen.
        /// </summary>
        public void InitizlizeData()
        {
            if (this.scrollViewer != null)
            {
                startViewWidth = scrollViewer.ActualWidth;
                startViewHeight = scrollViewer.ActualHeight;
            }
            startTimePointCount = 70;
            // This replaces any width read from the scroll viewer above, so only the height taken
            // from it carries through.
            startViewWidth = 1441;
            pen = new Pen(Brushes.White, 1);

            startCoodWidth = startViewWidth - margin * 2;
            coodWidth = startCoodWidth;
            timePix = coodWidth / startTimePointCount;

            // The fixed left column is two canvases: a 99 by 48 block over the ruler and a 99-wide
            // block starting at y 48. Both sit on z-index 150, so they cover ticks and bars that
            // scroll beneath them.
            this.fixedMaskContainer = new Canvas();
            this.fixedMaskContainer.Width = 99;
            this.fixedMaskContainer.Height = 48;
            this.fixedMaskContainer.Background = this.timeBrush;
            Canvas.SetLeft(this.fixedMaskContainer, 0);
            Canvas.SetTop(this.fixedMaskContainer, 0);
            Canvas.SetZIndex(this.fixedMaskContainer, 150);
            base.Children.Add(this.fixedMaskContainer);

            this.fixedContentContainer = new Canvas();
            this.fixedContentContainer.Width = 99;
            this.fixedContentContainer.Height = this.startViewHeight - 48;
            this.fixedContentContainer.Background = this.backBrush;
            Canvas.SetLeft(this.fixedContentContainer, 0);
            Canvas.SetTop(this.fixedContentContainer, 48);
            Canvas.SetZIndex(this.fixedContentContainer, 150);
            base.Children.Add(this.fixedContentContainer);

            // With left 5, top 18 and a margin of 10, the caption sits inside the 48-pixel ruler
            // band.
            this.mark = new TextBlock() { Text = LanguageUtils.GetLanguageText("CMS_P_PA_PV"), FontSize = 12, Foreground = Brushes.White, FontWeight = FontWeights.Regular, Margin = new Thickness(10, 1, 10, 1) };
            Canvas.SetLeft(this.mark, 5);
            Canvas.SetTop(this.mark, 18);
            Canvas.SetZIndex(this.mark, 150);
            base.Children.Add(this.mark);
        }

        /// <summary>
        /// Runs once, because the handler removes itself first; later Loaded events therefore do
        /// not clone a second cursor or rebuild the ticks.
        /// </summary>
        private void PlayListEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= PlayListEditor_Loaded;
            this.Width = startViewWidth;
            this.Height = this.startViewHeight;
            InitializeView();
        }

        /// <summary>
        /// 画布内容计算
        /// </summary>
        /// <returns></returns>
        private Rect CalcViewContent()
        {
            // Returns the horizontal band of canvas x worth drawing. Width minus the viewport
            // width approximates the scroll range, and multiplying it by the 0..1 fraction gives
            // roughly the current offset. The band starts 800 pixels left of that point and ends
            // at the viewport's right edge. Example: Width 2510, viewport 1200 and fraction 0.5
            // give X = 655 - 800 = -145 and width 2000, so x from -145 to 1855 is drawn. Without a
            // scroll viewer the rect is empty and OnRender draws no ticks or labels.
            var rect = new Rect();
            if (this.scrollViewer != null)
            {
                var v = this.GetScrollViewerHorizontalOffset01();
                rect.X = (this.Width - this.scrollViewer.ActualWidth) * v - 800;
                rect.Width = this.scrollViewer.ActualWidth + 800;
            }
            return rect;
        }

        /// <summary>
        /// 画布内容计算
        /// </summary>
        /// <returns></returns>
        private Rect CalcViewContentNoOffset()
        {
            // Same band without the 800-pixel lead, which is the visible viewport in canvas
            // coordinates. SetCursorTime uses it to test whether the cursor is on screen.
            var rect = new Rect();
            if (this.scrollViewer != null)
            {
                var v = this.GetScrollViewerHorizontalOffset01();
                rect.X = (this.Width - this.scrollViewer.ActualWidth) * v;
                rect.Width = this.scrollViewer.ActualWidth;
            }
            return rect;
        }

        private void CreateLRArrow()
        {
        }


        /// <summary>
        /// 视图初始化
        /// </summary>
        private void InitializeView()
        {
            // The cursor is a DrawSyncObject like the rows but kept out of drawObjects. It is
            // therefore never sorted, rescaled by ReCalcDrawObject or removed by ClearPlayContent;
            // OnRender moves it from its Time instead.
            this.cursorDrawObject = new DrawSyncObject();
            #region 复制组件并创建实例

            // A FrameworkElement can have only one logical parent, so the template is
            // round-tripped through XAML text to get an independent copy. Event handlers attached
            // to the template in code are not carried over by XamlWriter.Save.
            var xaml = XamlWriter.Save(this.cursorTemplete);
            this.cursorDrawObject.element = XamlReader.Parse(xaml) as FrameworkElement;
            this.cursorDrawObject.element.Visibility = Visibility.Visible;
            this.cursorDrawObject.element.Focusable = false;

            #endregion
            // The cursor's position comes from its own Time. The 260 height is provisional; it is
            // replaced below by the canvas height once the element is a child.
            this.cursorDrawObject.Point = new Point(this.TimeToPix(this.cursorDrawObject.Time), 5);
            this.cursorDrawObject.Size = new Size(10, 260);
            this.cursorDrawObject.MarginX = -6;
            //　因为CursorFrame是逻辑型子元素，需要把它加入XAML的元素集，否则无法看到界面部分
            base.Children.Add(this.cursorDrawObject.element);
            // z-index 161 keeps the cursor above the fixed column and the row controls, which sit
            // on 150.
            Panel.SetZIndex(this.cursorDrawObject.element, 161);
            //　光标Size根据视图内元素自动伸缩
            this.cursorDrawObject.Size = new Size(this.cursorDrawObject.Size.Width, this.Height);

            // Drag readout that shows the dragged object's time. It stays hidden until OnMouseMove
            // moves something other than the cursor.
            this.textBlockDrag = new TextBlock();
            this.textBlockDrag.Foreground = Brushes.White;
            this.textBlockDrag.Text = "00:00:00";
            Panel.SetZIndex(this.textBlockDrag, 15);
            base.Children.Add(this.textBlockDrag);
            this.textBlockDrag.Visibility = Visibility.Hidden;
            // Ticks are built for zoom 1, and ZoomView(1) then sets Width to coodWidth plus both
            // margins, which is 1441 here.
            CalcTimePoint();
            this.ZoomView(1);
        }

        /// <summary>
        /// 计算时间节点
        /// </summary>
        private void CalcTimePoint()
        {
            // Rebuilds the tick list for the current coodWidth and timePix. With 1193 and about
            // 17.04 this gives about 70 ticks, and unit = 36000 / 70, about 514 seconds. Each tick
            // sits at i * unit for every whole i up to the count, so both ends of the timeline get
            // a tick.
            this.timePoints.Clear();
            this.timePointCount = coodWidth / timePix;
            //　计算开始时间节点和设置宽度有关
            this.startTimePointCount = this.timePointCount;
            //　单位秒
            this.unit = (this.endValue - this.startValue) / this.timePointCount;
            //　存储时间数据102
            for (int i = 0; i <= this.timePointCount; i++)
            {
                this.timePoints.Add(new TimePoint(this.unit * i, i));
            }
        }

        /// <summary>
        /// 时间节点转线段坐标
        /// </summary>
        /// <param name="timePoint"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private Point[] TimePointToLine(TimePoint timePoint, int index)
        {
            //　其它节点Y坐标
            double y = 48 - 5;
            //　每10个为非常大节点
            if (index % 10 == 0)
            {
                // Every fifth index, which includes every tenth, gets a 10-pixel tick and the
                // others get 5 pixels. The line always runs upward from the ruler's bottom edge at
                // y 48.
                y = 48 - 10;
            }
            //　每5个为大节点
            else if (index % 5 == 0)
            {
                y = 48 - 10;
            }
            // x comes from TimeToPix, so ticks stretch with the zoom and include the 124-pixel
            // left margin.
            var x = this.TimeToPix(timePoint.Time);
            var points = new Point[2];
            points[0].X = x;
            points[0].Y = 48;
            points[1].X = x;
            points[1].Y = y;
            return points;
        }

        /// <summary>
        /// ScrollViewer视图坐标到视图坐标    
        /// </summary>
        /// <param name="pos">在视图滚动区域内的坐标点</param>
        /// <returns></returns>
        private Point ScrollViewerToViewPos(Point pos)
        {
            // Turns a point relative to the scroll viewer's visible area into canvas coordinates
            // by adding the horizontal scroll offset; Y is left untouched. At offset 0 the
            // canvas's own visual offset inside its parent is also subtracted, so a point 150
            // pixels into the viewport on a canvas placed 20 pixels in maps to 130. With no scroll
            // viewer X becomes 0.
            if (this.scrollViewer != null)
            {
                pos.X = this.scrollViewer.HorizontalOffset + pos.X;
                //　如果不滚动的话，需要剪去（panslider宽度+子元素Margin Left+panSlider Margin Left)
                //　如果在视图左侧，参考点为0
                if (this.scrollViewer.HorizontalOffset == 0)
                {
                    var panSliderOffset = VisualTreeHelper.GetOffset(this);
                    pos.X = pos.X - panSliderOffset.X;
                }
            }
            else
            {
                pos.X = 0;
            }
            return pos;
        }

        /// <summary>
        /// ScrollViewer视图坐标到视图坐标    
        /// </summary>
        /// <param name="x">在视图滚动区域内的坐标点</param>
        /// <returns></returns>
        private double ScrollViewerToViewPosX(double x)
        {
            // X-only form of the conversion above, without the offset-zero correction. With no
            // scroll viewer it returns 0.
            if (this.scrollViewer != null)
            {
                x = this.scrollViewer.HorizontalOffset + x;
            }
            else
            {
                x = 0;
            }
            return x;
        }


        /// <summary>
        ///  视图坐标转ScrollViewer视图坐标      
        /// </summary>
        /// <param name="pos">在视图内的坐标点</param>
        /// <returns></returns>
        private Point ViewToScrollViewerPos(Point pos)
        {
            // Subtracts the scroll offset, so canvas x 900 at offset 300 appears 600 pixels into
            // the viewport. It has no parent-offset term, X becomes 0 with no scroll viewer, and Y
            // is unchanged.
            if (this.scrollViewer != null)
            {
                //　当前点减去滚动条的滚动值就是滚动范围内的点
                pos.X = pos.X - this.scrollViewer.HorizontalOffset;
            }
            else
            {
                pos.X = 0;
            }
            return pos;
        }

        /// <summary>
        ///  视图坐标转ScrollViewer视图坐标      
        /// </summary>
        /// <param name="x">在视图内的坐标点</param>
        /// <returns></returns>
        private double ViewToScrollViewerPosX(double x)
        {
            // X-only form of the conversion above, with the same rules.
            if (this.scrollViewer != null)
            {
                x -= this.scrollViewer.HorizontalOffset;
            }
            else
            {
                x = 0;
            }
            return x;
        }

        /// <summary>
        /// 间距转像素
        /// </summary>
        /// <param name="duration">持续时间</param>
        /// <returns></returns>
        private double DurationToPixs(double duration)
        {
            // Scales a span of seconds to pixels at the current zoom, with no margin added; at
            // zoom 1 (coodWidth 1193) a 600-second span is about 19.88 pixels. Bar widths use
            // this, while bar starts use TimeToPix.
            return (duration / (this.endValue - this.startValue)) * this.coodWidth;
        }

        private double DurationToPixsN(double duration)
        {
            // Same scale fixed at zoom 1 through startCoodWidth, so FitMediaScreen can derive a
            // zoom factor that does not depend on the current zoom.
            return (duration / (this.endValue - this.startValue)) * this.startCoodWidth;
        }

        /// <summary>
        /// 像素转秒数
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        private double PixsToDuration(double distance)
        {
            // Inverse of DurationToPixs: converts pixels to seconds at the current zoom, with no
            // margin and no clamping.
            return (distance / this.coodWidth) * (this.endValue - this.startValue);
        }

        /// <summary>
        /// 时间转像素
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private double TimeToPix(double time)
        {
            // Absolute mapping used for every position: time 0 lands on the 124-pixel margin and
            // time 36000 on 124 + coodWidth. Example at zoom 1: 3600 seconds maps to 3600 / 36000
            // * 1193 + 124 = 243.3.
            double x = ((time / (this.endValue - this.startValue)) * this.coodWidth) + margin;
            return x;
        }

        /// <summary>
        /// 像素转时间
        /// </summary>
        /// <param name="pix"></param>
        /// <returns></returns>
        private double PixToTime(double pix)
        {
            // Inverse of TimeToPix, clamped to the timeline: pixels left of the margin give
            // startValue and pixels past the end give endValue. Example at zoom 1: 243.3 maps back
            // to 3600.
            pix = pix - margin;
            pix = (pix / this.coodWidth) * (this.endValue - this.startValue);
            if (pix < this.startValue)
            {
                pix = this.startValue;
            }
            if (pix >= this.endValue)
            {
                pix = this.endValue;
            }
            return pix;
        }

        /// <summary>
        /// 绘制更新事件
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            //　重绘调用
            base.OnRender(drawingContext);

            // Both backgrounds span the current Width, so they follow the zoom; the ruler band is
            // always 48 pixels high.
            drawingContext.DrawRectangle(this.timeBrush, null, new Rect(0, 0, this.Width, 48));
            drawingContext.DrawRectangle(this.backBrush, null, new Rect(0, 48, this.Width, this.Height - 48));
            //　计算画布内容区域
            var viewContent = this.CalcViewContent();

            //　清除备用绘制集合
            streamGeometry.Clear();
            //　使用几何重用绘制无数根白色短竖线
            using (var sgc = streamGeometry.Open())
            {

                // All visible ticks go into one reused StreamGeometry drawn with a single
                // DrawGeometry call, and each figure is an open, unclosed line. Only ticks whose x
                // lies strictly inside the band from CalcViewContent are added.
                for (int i = 0; i < this.timePoints.Count; i++)
                {
                    Point[] ps = this.TimePointToLine(this.timePoints[i], i);
                    //　超过视图范围外的线段不进行绘制
                    if (ps[0].X > viewContent.X && ps[0].X < (viewContent.X + viewContent.Width))
                    {
                        sgc.BeginFigure(ps[0], true, false);
                        sgc.LineTo(ps[1], true, true);
                    }

                }
            }
            //　绘制白色短竖线
            drawingContext.DrawGeometry(null, this.pen, streamGeometry);
            //　刷新光标索引时间属性
            if (this.cursorDrawObject != null)
            {
                // The cursor and rows follow the zoom here: their X and widths are recomputed from
                // Time and Duration on every render pass.
                this.cursorDrawObject.X = this.TimeToPix(this.cursorDrawObject.Time);
            }

            this.ReCalcDrawObject();
            // Labels go on every tenth tick; with 70 ticks of about 514 seconds that is roughly
            // one label every 5143 seconds. Each label starts 25 pixels left of its tick at y 20
            // and shows hours:minutes:seconds truncated to whole seconds.
            for (int i = 0; i < this.timePoints.Count; i++)
            {
                //　绘制时间文字
                if (i % 10 == 0)
                {
                    double x = this.TimeToPix(this.timePoints[i].Time);
                    //　超过视图范围外的文字不进行绘制
                    if (x > viewContent.X && x < (viewContent.X + viewContent.Width))
                    {
                        FormattedText ft = new FormattedText(SecondToHMS((int)(this.timePoints[i].Time)), LanguageUtils.CurrentCulture, FlowDirection.LeftToRight, this.typeface, 11, this.timeWordBrush, 1);
                        //　绘制文字
                        drawingContext.DrawText(ft, new Point(x - 25, 20));
                    }
                }
            }
        }

        /// <summary>
        /// 获取ScrollViewer横向偏移值0~1
        /// 计算方法：滚动偏移值除以滚动框架滚动范围
        /// </summary>
        /// <returns></returns>
        private double GetScrollViewerHorizontalOffset01()
        {
            // Fraction of the horizontal scroll range already scrolled; for example, offset 655
            // with extent 2510 and viewport 1200 gives 0.5. When the extent equals the viewport
            // and the offset is 0, the 0/0 result is NaN and becomes 0, and no scroll viewer also
            // gives 0.
            double result = 0;
            if (this.scrollViewer != null)
            {
                result = this.scrollViewer.HorizontalOffset / (this.scrollViewer.ExtentWidth - this.scrollViewer.ViewportWidth);
                if (double.IsNaN(result))
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取ScrollViewer纵向偏移值0~1
        /// 计算方法：滚动偏移值除以滚动框架滚动范围
        /// </summary>
        /// <returns></returns>
        private double GetScrollViewerVerticalOffset01()
        {
            // Vertical counterpart, with the same NaN rule.
            double result = 0;
            if (this.scrollViewer != null)
            {
                result = this.scrollViewer.VerticalOffset / (this.scrollViewer.ExtentHeight - this.scrollViewer.ViewportHeight);
                if (double.IsNaN(result))
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// 绘制对象放下
        /// </summary>
        private void PutDrawObject(bool isAdd = false)
        {
            // Resolves overlap after the active object is dropped, and returns at once when
            // nothing is active. It finds the first other object, in list order, whose whole span
            // lies inside the active object's span. That object moves to start where the active
            // one ends, and every object after it in the list shifts by the same distance, with
            // each new X converted back to Time. Example: with the active object at 200 and 100
            // wide, a contained object at 250 moves to 300, so cha is 50.
            DrawSyncObject no = null;

            //　如果当前绘图对象为空
            if (this.activeDrawObject == null)
            {
                return;
            }
            //　遍历绘图对象
            for (int i = 0; i < this.drawObjects.Count; i++)
            {
                var drawObject = this.drawObjects[i];
                //　如果Id不相同
                if (drawObject.id != this.activeDrawObject.id)
                {
                    //　如果当前绘图对象在右侧
                    if (drawObject.X >= this.activeDrawObject.X)
                    {
                        if (drawObject.X + drawObject.Size.Width <=
                            this.activeDrawObject.X + this.activeDrawObject.Size.Width)
                        {
                            no = drawObject;
                            break;
                        }
                    }
                }
            }

            // floo holds the found object's old X, and cha holds how far it moved.
            double floo = 0;
            double cha = 0;

            if (no != null)
            {
                DrawSyncObject dr = null;
                for (int j = 0; j < drawObjects.Count; j++)
                {

                    if (drawObjects[j].id != activeDrawObject.id)
                    {
                        // dr is set only once the found object is reached, so objects before it in
                        // the list stay put. The found object itself is not shifted here, because
                        // dr is still null when it is visited.
                        if ((dr != null))
                        {
                            drawObjects[j].X = drawObjects[j].X + cha;
                            drawObjects[j].Time = PixToTime(drawObjects[j].X);
                        }
                        if (no.id == drawObjects[j].id)
                        {
                            dr = drawObjects[j];
                            floo = drawObjects[j].X;
                            drawObjects[j].X = activeDrawObject.X + activeDrawObject.Size.Width;
                            drawObjects[j].Time = PixToTime(drawObjects[j].X);
                            cha = drawObjects[j].X - floo;
                        }
                    }
                }
            }


            // The list is sorted again afterwards with DrawSyncObjectComparer, because positions
            // have changed.
            this.drawObjects.Sort(new DrawSyncObjectComparer());


        }

        /// <summary>
        /// 绘图对象时间处重新计算
        /// </summary>
        private void ReCalcDrawObject()
        {
            // Rows and loop copies keep Time and Duration as their source values: X is
            // TimeToPix(Time) and width is DurationToPixs(Duration), while heights are kept.
            for (int i = 0; i < this.drawObjects.Count; i++)
            {
                this.drawObjects[i].X = this.TimeToPix(this.drawObjects[i].Time);
                this.drawObjects[i].Size = new Size(this.DurationToPixs(this.drawObjects[i].Duration), this.drawObjects[i].Size.Height);
            }

            for (int i = 0; i < this.copyDrawObjs.Count; i++)
            {
                this.copyDrawObjs[i].X = this.TimeToPix(this.copyDrawObjs[i].Time);
                this.copyDrawObjs[i].Size = new Size(this.DurationToPixs(this.copyDrawObjs[i].Duration), this.copyDrawObjs[i].Size.Height);
            }
        }

        /// <summary>
        /// 寻找最近的数值
        /// </summary>
        /// <returns></returns>
        private double FindNearest()
        {
            // Searches for a tick count whose spacing, coodWidth / count, lies between minTimePix
            // 6 and maxTimePix 12. The candidates are startTimePointCount doubled (140 for 70),
            // then 140.625, then doubling from there: 281.25, 562.5, 1125 and so on, 15 tries in
            // all. Example: zoom 4 gives coodWidth 4772; 140 and 140.625 give about 34, 281.25
            // about 17 and 562.5 about 8.5, so 562.5 is returned. If no candidate fits, the last
            // one is returned anyway.
            double final = this.startTimePointCount;
            for (int i = 0; i < 15; i++)
            {
                if (i == 1)
                {
                    final = 140.625;
                }
                else
                {
                    final *= 2;
                }
                double TimePix = this.coodWidth / final;
                if (TimePix >= this.minTimePix && TimePix <= this.maxTimePix)
                {
                    return final;
                }
            }
            return final;
        }

        /// <summary>
        /// Returns the factor last passed to ZoomView.
        /// </summary>
        public double GetZoomRate()
        {
            return zoomRate;
        }

        /// <summary>
        /// 检视缩放
        /// </summary>
        /// <param name="factor">缩放系数</param>
        private void ZoomView(double factor)
        {
            //　输出缩放比率
            this.zoomRate = factor;
            //　坐标系宽度
            this.coodWidth = this.startCoodWidth * this.zoomRate;
            //　总线宽度
            this.Width = this.coodWidth + this.margin * 2;
            //　计算时间点数量
            double TimePix = this.coodWidth / this.timePointCount;
            // Width becomes coodWidth plus both margins, so zoom 2 gives 2386 + 248 = 2634.
            // Spacing is tested against the tick count in use. Outside 6 to 12 pixels the ticks
            // are rebuilt from FindNearest with unit = 36000 / count; zoom 4 gives 562.5 ticks of
            // 64 seconds, built for i from 0 to 562. Inside that range the old ticks are kept and
            // only stretch, because their positions come from TimeToPix at render time.
            if (TimePix > this.maxTimePix)
            {
                this.timePoints.Clear();
                this.timePointCount = FindNearest();
                //　单位秒
                this.unit = (this.endValue - this.startValue) / this.timePointCount;
                //　存储时间数据102
                for (int i = 0; i <= this.timePointCount; i++)
                {
                    this.timePoints.Add(new TimePoint(this.unit * i, i));
                }
            }
            else if (TimePix < this.minTimePix)
            {
                this.timePoints.Clear();
                this.timePointCount = FindNearest();
                //　单位秒
                this.unit = (this.endValue - this.startValue) / this.timePointCount;
                //　存储时间数据
                for (int i = 0; i <= this.timePointCount; i++)
                {
                    this.timePoints.Add(new TimePoint(this.unit * i, i));
                }
            }

            // At a factor of 1 or below, the ruler always goes back to startTimePointCount ticks,
            // which overrides the search above. At zoom 1 the search would pick 140 ticks, about
            // 8.5 pixels apart, but 70 are used. At 0.25 the spacing drops to about 4.3 pixels.
            if (factor <= 1)
            {
                this.timePoints.Clear();
                this.timePointCount = this.startTimePointCount;
                //　单位秒
                this.unit = (this.endValue - this.startValue) / this.timePointCount;
                //　存储时间数据
                for (int i = 0; i <= this.timePointCount; i++)
                {
                    this.timePoints.Add(new TimePoint(this.unit * i, i));
                }
            }
        }

        /// <summary>
        /// 缩放到光标所在中心
        /// </summary>
        /// <param name="factor"></param>
        public void ZoomViewByPoint(double factor)
        {
            // Does nothing when there is no scroll viewer.
            if (this.scrollViewer == null)
            {
                return;
            }
            double t = 0;
            if (this.cursorDrawObject != null)
            {
                //　获取光标的时间值
                t = this.cursorDrawObject.Time;
            }
            // left is the cursor's x inside the viewport before zooming, and scrolling to its new
            // canvas x minus left keeps it at the same screen position. Example: cursor at 3600 s,
            // offset 0, zoom 1 to 2: left is 243.3 and the new x is 2386 * 0.1 + 124 = 362.6, so
            // the view scrolls to 119.3. Time 0 is used when there is no cursor.
            var left = this.TimeToPix(t) - this.scrollViewer.HorizontalOffset;
            //　更新缩放比
            this.ZoomView(factor);
            //　重新计算光标像素坐标
            var newLeft = this.TimeToPix(t);
            //　滚动差的距离保持偏移值
            this.scrollViewer.ScrollToHorizontalOffset(newLeft - left);

        }

        /// <summary>
        /// 画布内容清空
        /// </summary>
        public void ClearPlayContent()
        {
            // Resets to an empty timeline: the cursor goes to time 0, each row's five controls
            // leave Children, loop copies are removed, and the selected list and shared count are
            // emptied. This relies on the cursor created at Loaded. Unlike RemoveDrawObject, it
            // sends no messages for checked rows.
            this.activeDrawObject = null;
            this.cursorDrawObject.Time = 0;
            for (int i = 0; i < this.drawObjects.Count; i++)
            {
                base.Children.Remove(this.drawObjects[i].checkBox);
                base.Children.Remove(this.drawObjects[i].image);
                base.Children.Remove(this.drawObjects[i].errorGrid);
                base.Children.Remove(this.drawObjects[i].stackPanel);
                base.Children.Remove(this.drawObjects[i].element);
            }
            this.drawObjects.Clear();
            RemoveCopyDrawObject();
            playListContentCollection.Clear();
            drawObjectsCount = 0;
        }

        /// <summary>
        /// 刷新播放列表文件错误
        /// </summary>
        private void RefreshPlaylistMediaError()
        {
            // Matches every row against every entry of CmsDataManager.Default.PlayListList by
            // ContentsId. A lost entry disables and unchecks an enabled checkbox, which runs
            // CheckBox_Unchecked and sends CancelPlaylistPlaying, and shows the error badge. A
            // present entry hides the badge but does not re-enable the checkbox. The item control
            // is flagged lost when the entry is lost or when the row's playlist has no play items.
            CmsDataManager.Default.PlayListList.ForEach(item =>
            {
                drawObjects.ForEach(drawObject =>
                {
                    if (drawObject.playListContent.ContentsId == item.ContentsId)
                    {
                        if (drawObject.checkBox.IsEnabled && item.IsLosed)
                        {
                            drawObject.checkBox.IsEnabled = false;
                            drawObject.checkBox.IsChecked = false;
                        }
                        drawObject.errorGrid.Visibility = item.IsLosed ? Visibility.Visible : Visibility.Collapsed;
                        ((PlaySyncPlaylistItemControl)drawObject.element).IsLosed = drawObject.playListContent.PlayItemList.Count > 0 ? item.IsLosed : true;
                    }
                });
            });
        }

        /// <summary>
        /// 添加播放列表内容或替换播放列表内容
        /// </summary>
        /// <param name="itemControl"></param>
        public void AddPlayContentOrReplace(PlaySyncPlaylistItemControl itemControl)
        {
            // Keeps one row per group: a row whose groupId equals the control's ParentId is
            // reused, and otherwise a new row is added. Reusing it with the same ContentsId
            // changes nothing and returns before the refit and loop copy at the end.
            var drawObj = drawObjects.FirstOrDefault(d => d.groupId == itemControl.ParentId);
            if (drawObj != null)
            {
                if (drawObj.playListContent.ContentsId == itemControl.DataModel.ContentsId)
                {
                    return;
                }

                // The group's old loop copy is dropped first; when loop play is on, a fresh one is
                // generated at the end.
                RemoveCopyDrawObject(itemControl.ParentId);

                // contain records whether the new playlist has anything to play, and decides below
                // whether the checkbox can be enabled or stay checked.
                bool contain = itemControl.DataModel.PlayItemList.Count > 0;
                // A checked row's old content leaves the selected list here. If the row stays
                // checked, CheckBox_Checked adds the new content further down.
                if (drawObj.checkBox.IsChecked == true)
                {
                    playListContentCollection.Remove(drawObj.playListContent);
                }
                drawObj.playListContent = itemControl.DataModel;
                drawObj.groupId = itemControl.ParentId;

                // The old thumbnail is kept when none can be produced for the new playlist.
                var imageSource = MediaFileHelper.GetPlaylistThumbnail(itemControl.DataModel);
                if (imageSource != null)
                {
                    drawObj.image.Source = imageSource;
                }

                // The caption is rebuilt as in AddPlayContent: group name, then " / " and the
                // playlist name, then the duration in grey.
                drawObj.stackPanel.Children.Clear();

                var parentTextBlock = new TextBlock
                {
                    Text = itemControl.ParentName ?? "",
                    FontSize = 14,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = System.Windows.Media.Brushes.White
                };

                var listNameTextBlock = new TextBlock
                {
                    Text = " / " + itemControl.DataModel.ContentsName,
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 14,
                    FontWeight = FontWeights.Regular
                };

                var durationTextBlock = new TextBlock
                {
                    Text = $" {itemControl.Duration}",
                    Foreground = System.Windows.Media.Brushes.Gray,
                    FontSize = 14,
                    FontWeight = FontWeights.Regular
                };

                drawObj.stackPanel.Children.Add(parentTextBlock);
                drawObj.stackPanel.Children.Add(listNameTextBlock);
                drawObj.stackPanel.Children.Add(durationTextBlock);

                // The new item control replaces the old element as a child. The row keeps its Time
                // and Y, and its X and width are recomputed below.
                base.Children.Remove(drawObj.element);
                drawObj.element = itemControl;
                base.Children.Add(drawObj.element);

                var y = drawObj.Y;
                drawObj.Y = y;
                drawObj.X = this.TimeToPix(drawObj.Time);
                drawObj.Size = new Size(this.DurationToPixs(drawObj.Duration), drawObj.Size.Height);

                // With play items, the checkbox is restored from status: NORMAL is enabled and
                // clear, PLAY is enabled and checked, and FORBITDED is disabled and clear.
                // Clearing BUnchecked lets a later uncheck reset BChecked again.
                if (contain)
                {
                    drawObj.BUnchecked = false;
                    switch (drawObj.status)
                    {
                        case DrawSyncObject.NORMAL:
                            {
                                drawObj.checkBox.IsEnabled = true;
                                drawObj.checkBox.IsChecked = false;
                                break;

                            }
                        case DrawSyncObject.PLAY:
                            {
                                drawObj.checkBox.IsEnabled = true;
                                drawObj.checkBox.IsChecked = true;
                                break;

                            }
                        case DrawSyncObject.FORBITDED:
                            {
                                drawObj.checkBox.IsChecked = false;
                                drawObj.checkBox.IsEnabled = false;
                                break;
                            }
                    }
                }



                // BChecked marks a row that holds the selection. Such a row is flagged as a
                // replacement, and if its box is still checked, CheckBox_Checked is called
                // directly with synthetic args; that re-adds the content and sends
                // AddPlaylistPlaying with IsReplace set.
                if (drawObj.BChecked)
                {
                    drawObj.IsReplace = true;
                    if (drawObj.checkBox.IsChecked == true)
                    {
                        CheckBox_Checked(drawObj.checkBox, new RoutedEventArgs(CheckBoxTempEvent, drawObj.checkBox) { Handled = true });
                    }



                    // Without play items the row is unchecked, but BUnchecked makes
                    // CheckBox_Unchecked keep BChecked and status. The row therefore still counts
                    // toward selectedCount, and the other rows stay disabled.
                    if (!contain)
                    {
                        drawObj.BUnchecked = true;
                        drawObj.checkBox.IsChecked = false;
                    }
                    else
                    {
                        if (drawObj.checkBox.IsChecked != true)
                        {
                            drawObj.checkBox.IsChecked = true;
                        }
                    }

                    drawObj.checkBox.IsEnabled = contain;
                }
                else
                {
                    // A row that does not hold the selection loses its enabled state only when the
                    // new playlist is empty; a row that is already disabled stays disabled.
                    if (drawObj.checkBox.IsEnabled)
                    {
                        drawObj.checkBox.IsEnabled = contain;
                    }
                }
            }
            else
            {
                // New rows start at y 80 (32 * 2 + 16) with height 32.
                this.AddPlayContent(32 * 2 + 16, 32, itemControl);

                // The first row added also moves the cursor to time 0.
                if (drawObjects.Count == 1)
                {
                    SetCursorTime(0);
                }
            }
            // Every add or replace refits the zoom to the longest playlist and scrolls back to the
            // start.
            FitMediaScreen();
            if (timeAxis.isLoopPlay)
            {
                GenerateCopyDrawObj(itemControl.ParentId);
            }
        }

        /// <summary>
        /// Reads the static row count, which all instances share.
        /// </summary>
        public static int GetDrawCount()
        {
            return drawObjectsCount;
        }

        /// <summary>
        /// 画布添加内容
        /// </summary>
        /// <param name="y"></param>
        /// <param name="height"></param>
        /// <param name="element"></param>
        public void AddPlayContent(double y, double height, FrameworkElement element)
        {
            // element must be a PlaySyncPlaylistItemControl, or this cast throws.
            var itemControl = (PlaySyncPlaylistItemControl)element;
            //　创建绘图对象
            var drawObject = new DrawSyncObject();
            int count = drawObjects.Count; // 已有object
            // At most maximum (6) rows are allowed; adding a seventh shows a warning dialog and
            // adds nothing.
            if (count >= this.maximum)
            {
                new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MOG_Title"),
                         LanguageUtils.GetLanguageText("WM_CMS_MOG_Content"),
                         "", LanguageUtils.GetLanguageText("GL_Close"))
                { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();

                return;
            }

            // Row top is y + (height + 5) * count, so with y 80 and height 32 the rows sit at 80,
            // 117, 154 and so on, the same stacking ResetDrawObjPos uses.
            double yy = 0;
            if (count == 0)
            {
                yy = y;
            }
            else if (count >= 1)
            {
                yy = (y) + (height + 5) * count;
            }


            drawObject.playListContent = itemControl.DataModel;
            drawObject.Time = 0;
            drawObject.groupId = itemControl.ParentId;
            // 位置偏移
            drawObject.checkBox = new CheckBox() { Width = 24, Height = 24, IsEnabled = itemControl.DataModel.PlayItemList.Count > 0 };
            drawObject.checkBox.Focusable = false;
            Canvas.SetLeft(drawObject.checkBox, 14);
            Canvas.SetTop(drawObject.checkBox, yy);
            Panel.SetZIndex(drawObject.checkBox, 150);
            // The checkbox name carries the object's id after an underscore. The checkbox handlers
            // strip the first character and int.Parse the rest to find the row again.
            drawObject.checkBox.Name = $"_{drawObject.id}";
            drawObject.checkBox.Checked -= CheckBox_Unchecked;
            drawObject.checkBox.Checked += CheckBox_Checked;
            drawObject.checkBox.Unchecked -= CheckBox_Unchecked;
            drawObject.checkBox.Unchecked += CheckBox_Unchecked;
            base.Children.Add(drawObject.checkBox);

            // Left column layout: checkbox at x 14, a 54 by 32 thumbnail at 44 and the error badge
            // over the thumbnail at 59 and 6 down, all on z-index 150. ScrollView keeps these
            // three pinned while scrolling.
            drawObject.image = new Image
            {
                Source = MediaFileHelper.GetPlaylistThumbnail(itemControl.DataModel),
                Width = 54,
                Height = 32,
                Stretch = Stretch.Fill
            };

            Canvas.SetLeft(drawObject.image, 44);
            Canvas.SetTop(drawObject.image, yy);
            Panel.SetZIndex(drawObject.image, 150);
            base.Children.Add(drawObject.image);

            // The badge starts collapsed; RefreshPlaylistMediaError shows it when the playlist's
            // media is lost.
            drawObject.errorGrid = new Grid { Width = 20, Height = 20, Background = Application.Current.Resources["backgroudFifthColorBrush"] as SolidColorBrush, Visibility = Visibility.Collapsed };

            Wpf.Ui.Controls.SymbolIcon icon = new Wpf.Ui.Controls.SymbolIcon { Symbol = Wpf.Ui.Common.SymbolRegular.ErrorCircle24, Foreground = Application.Current.Resources["textWarningColorBrush"] as SolidColorBrush };
            drawObject.errorGrid.Children.Add(icon);
            Canvas.SetLeft(drawObject.errorGrid, 59);
            Canvas.SetTop(drawObject.errorGrid, yy + 6);
            Panel.SetZIndex(drawObject.errorGrid, 150);
            base.Children.Add(drawObject.errorGrid);

            drawObject.stackPanel = new StackPanel();
            drawObject.stackPanel.Orientation = Orientation.Horizontal;

            // Add TextBlocks to the StackPanel
            var parentTextBlock = new TextBlock
            {
                Text = itemControl.ParentName ?? "",
                FontSize = 14,
                FontWeight = FontWeights.SemiBold,
                Foreground = System.Windows.Media.Brushes.White
            };

            var listNameTextBlock = new TextBlock
            {
                Text = " / " + itemControl.DataModel.ContentsName,
                Foreground = System.Windows.Media.Brushes.White,
                FontSize = 14,
                FontWeight = FontWeights.Regular
            };

            var durationTextBlock = new TextBlock
            {
                Text = $" {itemControl.Duration}",
                Foreground = System.Windows.Media.Brushes.Gray,
                FontSize = 14,
                FontWeight = FontWeights.Regular
            };

            drawObject.stackPanel.Children.Add(parentTextBlock);
            drawObject.stackPanel.Children.Add(listNameTextBlock);
            drawObject.stackPanel.Children.Add(durationTextBlock);
            // The caption sits at x 130, 5 below the row top, on z-index 6, so the fixed column on
            // 150 covers it. ScrollView does not pin it, so it scrolls with the bars.
            Canvas.SetLeft(drawObject.stackPanel, 107 + 23);
            Canvas.SetTop(drawObject.stackPanel, yy + 5);
            Panel.SetZIndex(drawObject.stackPanel, 6);
            base.Children.Add(drawObject.stackPanel);


            //　绘图对象需要值填充
            drawObject.element = itemControl;
            //　这样元素模板的Xaml就可以显示到界面上了
            base.Children.Add(drawObject.element);
            //　绘图对象放下的Y坐标
            drawObject.Y = yy;
            //　绘图对象放下的X坐标
            drawObject.X = this.TimeToPix(drawObject.Time);
            // X comes from Time 0, which is the 124-pixel margin, and the width comes from
            // Duration at the current zoom.
            drawObject.Size = new Size(this.DurationToPixs(drawObject.Duration), height);
            //　添加到整体绘图对象集合
            this.drawObjects.Add(drawObject);
            drawObjects.Sort(new DrawSyncObjectComparer());

            // A row added while the selection is full starts disabled and FORBITDED. The selection
            // is full when the count of checked or BChecked rows reaches selectedCount, which is
            // 1.
            if (drawObjects.Count(d => d.checkBox.IsChecked == true || d.BChecked) >= selectedCount)
            {
                drawObject.checkBox.IsEnabled = false;
                drawObject.status = DrawSyncObject.FORBITDED;

            }

            // The canvas grows by one row pitch when the new row's top comes within 40 pixels plus
            // a row height of the bottom. At Height 373, for example, a row top above 301 adds 37
            // pixels, and the cursor is lengthened to match.
            if (yy > this.Height - (40 + height))
            {
                //　增加画布的高度
                this.Height = this.Height + height + 5;
                //　光标Size根据视图内元素自动伸缩
                this.cursorDrawObject.Size = new Size(this.cursorDrawObject.Size.Width, this.Height);
            }

            // The shared count is updated, then the zoom is refitted; AddPlayContentOrReplace
            // refits once more after this returns.
            drawObjectsCount = this.drawObjects.Count;
            FitMediaScreen();
        }

        /// <summary>
        /// 创建右键菜单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private ContextMenu CreateContextMenu(int id)
        {
            // Builds a one-item Delete menu for the row with this id. The item is named "_" plus
            // the id so the click handler can recover it.
            var contextMenu = new ContextMenu();

            // The header text is re-read on every open, so a language change is picked up.
            contextMenu.Opened += (object o, RoutedEventArgs e) =>
            {
                var k = (ContextMenu)o;
                ((Wpf.Ui.Controls.MenuItem)k.Items[0]).Header = LanguageUtils.GetLanguageText("CMS_PistPanelSmenu_Delete");
            };
            var mi = new Wpf.Ui.Controls.MenuItem
            {
                Header = LanguageUtils.GetLanguageText("CMS_PistPanelSmenu_Delete"),
                Name = $"_{id}"
            };
            var item = mi;
            item.Click += (object s, RoutedEventArgs e) =>
            {
                string name = ((Wpf.Ui.Controls.MenuItem)s).Name.Substring(1);
                var drawObj = drawObjects.FirstOrDefault(d => d.id == int.Parse(name));
                if (drawObj != null)
                {
                    // Only an unchecked row is deleted: its handlers are detached, its checkbox,
                    // thumbnail, caption and element are removed, and the rows are restacked. For
                    // a checked row the click returns without changing anything.
                    if (drawObj.checkBox.IsChecked != true)
                    {
                        drawObj.checkBox.Checked -= CheckBox_Checked;
                        drawObj.checkBox.Unchecked -= CheckBox_Unchecked;
                        base.Children.Remove(drawObj.checkBox);
                        base.Children.Remove(drawObj.image);
                        base.Children.Remove(drawObj.stackPanel);
                        base.Children.Remove(drawObj.element);
                        this.drawObjects.Remove(drawObj);

                        ResetDrawObjPos();
                    }
                    else
                    {
                        return;
                    }

                    // 判断是否需要显示滚动条
                    if (drawObjects.Count >= 2)
                    {
                        // Vertical scrolling is allowed from two rows up and disabled below that.
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

                    }
                    else
                    {
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

                    }
                }

            };

            contextMenu.Items.Add(item);
            return contextMenu;
        }

        /// <summary>
        /// 重置drawObject的坐标位置，和checkbox的Y坐标
        /// </summary>
        private void ResetDrawObjPos()
        {
            // Restacks rows in list order at 80 + 37 * i, moving each row's checkbox, thumbnail,
            // badge (6 down) and caption (5 down) and setting its Y. The local margin hides the
            // 124-pixel field here and holds the first row's top.
            var count = this.drawObjects.Count;

            double rowTop = 0;
            double height = 32;
            double margin = 32 * 2 + 16;
            for (int i = 0; i < count; i++)
            {
                if (i == 0)
                {
                    rowTop = margin;
                }
                else if (i >= 1)
                {
                    rowTop = margin + (height + 5) * i;
                }
                Canvas.SetTop(this.drawObjects[i].checkBox, rowTop);
                Canvas.SetTop(this.drawObjects[i].image, rowTop);
                Canvas.SetTop(this.drawObjects[i].errorGrid, rowTop + 6);
                Canvas.SetTop(this.drawObjects[i].stackPanel, rowTop + 5);
                this.drawObjects[i].Y = rowTop;
            }
            // Each loop copy then takes the Y of the row with its groupId, or keeps its own Y if
            // that group has no row.
            var copyCount = this.copyDrawObjs.Count;

            for (int i = 0; i < copyCount; i++)
            {
                var y = this.copyDrawObjs[i];
                var t = this.drawObjects.FirstOrDefault(o => o.groupId == y.groupId);
                this.copyDrawObjs[i].Y = t?.Y ?? y.Y;
            }

        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Finds the row from the id encoded in the checkbox name.
            var checkBox = (CheckBox)sender;
            string name = checkBox.Name.Substring(1);
            var drawObj = drawObjects.FirstOrDefault(d => d.id == int.Parse(name));
            if (drawObj != null)
            {
                //　默认状态
                if (!drawObj.BUnchecked)
                {
                    // BUnchecked is set when a replacement left the row with nothing to play. In
                    // that case BChecked and status are kept, so the row still holds the selection
                    // slot.
                    drawObj.BChecked = false;
                    drawObj.status = DrawSyncObject.NORMAL; ;
                }

                // The message is built from the item control's group and the row's playlist. The
                // content leaves the selected list and CancelPlaylistPlaying is sent, even when
                // BUnchecked is set.
                var determineData = new PlaySyncDataMessage()
                {
                    GroupName = ((PlaySyncPlaylistItemControl)drawObj.element).ParentName,
                    PlaylistId = drawObj.playListContent.ContentsId,
                    PlaylistName = drawObj.playListContent.ContentsName,
                    GroupId = ((PlaySyncPlaylistItemControl)drawObj.element).ParentId
                };

                playListContentCollection.Remove(drawObj.playListContent);
                WeakReferenceMessenger.Default.Send<PlaySyncDataMessage, string>(determineData, MessageToken.CancelPlaylistPlaying);
            }


            // Recomputes which other rows may be checked.
            CheckBoxSelectiveConstraint();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            string name = checkBox.Name.Substring(1);
            var drawObj = drawObjects.FirstOrDefault(d => d.id == int.Parse(name));
            if (drawObj != null)
            {
                // Marks the row as holding the selection. IsReplace, set by
                // AddPlayContentOrReplace, is forwarded in the message, the content joins the
                // selected list, and AddPlaylistPlaying is sent.
                drawObj.BChecked = true;
                drawObj.status = DrawSyncObject.PLAY;
                var determineData = new PlaySyncDataMessage()
                {
                    GroupName = ((PlaySyncPlaylistItemControl)drawObj.element).ParentName,
                    PlaylistId = drawObj.playListContent.ContentsId,
                    PlaylistName = drawObj.playListContent.ContentsName,
                    GroupId = ((PlaySyncPlaylistItemControl)drawObj.element).ParentId
                };

                if (drawObj.IsReplace)
                {
                    determineData.IsReplace = true;
                }

                playListContentCollection.Add(drawObj.playListContent);
                WeakReferenceMessenger.Default.Send<PlaySyncDataMessage, string>(determineData, MessageToken.AddPlaylistPlaying);
            }

            CheckBoxSelectiveConstraint();
        }

        private void CheckBoxSelectiveConstraint()
        {
            // A row counts as selected when its box is checked or BChecked is set. At
            // selectedCount (1) or more, every unchecked row is disabled and marked FORBITDED.
            // Below it, unchecked rows with play items are enabled and marked NORMAL, and empty
            // playlists keep their state.
            if (drawObjects.Count(d => d.checkBox.IsChecked == true || d.BChecked) >= selectedCount)
            {
                drawObjects.ForEach(o =>
                {
                    if (o.checkBox.IsChecked != true)
                    {
                        o.checkBox.IsEnabled = false;
                        o.status = DrawSyncObject.FORBITDED;
                    }
                });
                return;
            }
            drawObjects.ForEach(o =>
            {
                if (o.checkBox.IsChecked != true && o.playListContent.PlayItemList.Count > 0)
                {
                    o.checkBox.IsEnabled = true;
                    o.status = DrawSyncObject.NORMAL;
                }
            });
        }

        public void RemoveDrawObject(string groupId)
        {
            // Removes the row of the given group, if there is one.
            var drawObj = drawObjects.FirstOrDefault(d => d.groupId == groupId);
            if (drawObj != null)
            {
                // 删除播放中发送消息
                if (drawObj.checkBox.IsChecked == true)
                {
                    // Deleting the checked row frees the selection: its content leaves the list,
                    // every disabled row with play items is re-enabled, and CancelPlaylistPlaying
                    // is sent.
                    var determineData = new PlaySyncDataMessage()
                    {
                        GroupName = ((PlaySyncPlaylistItemControl)drawObj.element).ParentName,
                        PlaylistId = drawObj.playListContent.ContentsId,
                        PlaylistName = drawObj.playListContent.ContentsName,
                        GroupId = ((PlaySyncPlaylistItemControl)drawObj.element).ParentId
                    };

                    playListContentCollection.Remove(drawObj.playListContent);

                    drawObjects.ForEach(o =>
                    {
                        if (!o.checkBox.IsEnabled && o.playListContent.PlayItemList.Count > 0)
                        {
                            o.checkBox.IsEnabled = true;
                            o.status = DrawSyncObject.NORMAL;
                        }
                    });
                    WeakReferenceMessenger.Default.Send<PlaySyncDataMessage, string>(determineData, MessageToken.CancelPlaylistPlaying);
                }


                base.Children.Remove(drawObj.checkBox);
                base.Children.Remove(drawObj.image);
                base.Children.Remove(drawObj.errorGrid);
                base.Children.Remove(drawObj.stackPanel);
                base.Children.Remove(drawObj.element);

                // 删除循环播放的相关元素
                if (timeAxis.isLoopPlay)
                {
                    // Only while loop play is on, the group's copy controls are removed from
                    // Children and its entries from copyDrawObjs. Both loops walk backwards, so
                    // removals do not shift entries still to be visited.
                    for (int i = base.Children.Count - 1; i > 0; i--)
                    {
                        var element = base.Children[i];
                        if (element is PlaySyncTimelineCopyCtrl && ((PlaySyncTimelineCopyCtrl)element).GroupId == groupId)
                        {
                            base.Children.Remove(element);
                        }
                    }
                    for (int i = copyDrawObjs.Count - 1; i >= 0; i--)
                    {
                        var drawObject = copyDrawObjs[i];
                        if (drawObject.groupId == groupId)
                        {
                            copyDrawObjs.Remove(drawObject);
                        }
                    }
                }

                // Rows below move up through ResetDrawObjPos; the zoom is not refitted here.
                this.drawObjects.Remove(drawObj);
                drawObjectsCount = this.drawObjects.Count;

                ResetDrawObjPos();
            }
        }

        public void GenerateCopyDrawObj()
        {
            // Adds one loop copy per row, starting where the row ends and lasting TimelineMaxValue
            // minus the row's duration, so it ends at the row's Time plus 36000. Example: a
            // 600-second row at 0 gets a copy from 600 spanning 35400 seconds, which fills to the
            // end of the timeline. Existing copies are not removed first.
            if (drawObjects.Count > 0)
            {
                foreach (var item in drawObjects)
                {
                    var drawObject = new DrawSyncObject();
                    drawObject.groupId = item.groupId;

                    drawObject.element = new PlaySyncTimelineCopyCtrl();
                    ((PlaySyncTimelineCopyCtrl)drawObject.element).GroupId = item.groupId;

                    drawObject.Time = item.Time + item.Duration;
                    drawObject.Duration = TimelineMaxValue - item.Duration;
                    drawObject.Size = new Size(this.DurationToPixs(drawObject.Duration), item.Size.Height);
                    drawObject.X = this.TimeToPix(drawObject.Time);
                    drawObject.Y = item.Y;
                    base.Children.Add(drawObject.element);
                    copyDrawObjs.Add(drawObject);
                }
            }
        }

        public void GenerateCopyDrawObj(string groupId)
        {
            if (drawObjects.Count > 0)
            {
                // Same as above for a single group, and with no rows at all nothing happens. A
                // missing group throws an InvalidOperationException that is caught and logged, so
                // nothing is added and the caller sees no error.
                var drawObj = drawObjects.FirstOrDefault(o => o.groupId == groupId);
                var drawObject = new DrawSyncObject();
                try
                {
                    if (drawObj == null) throw new InvalidOperationException("PlayListPListTimeLine.cs GenerateCopyDrawObj drawObj is null");
                    drawObject.groupId = drawObj.groupId;
                    drawObject.element = new PlaySyncTimelineCopyCtrl();
                    ((PlaySyncTimelineCopyCtrl)drawObject.element).GroupId = drawObj.groupId;
                    drawObject.Time = drawObj.Time + drawObj.Duration;
                    drawObject.Duration = TimelineMaxValue - drawObj.Duration;
                    drawObject.Size = new Size(this.DurationToPixs(drawObject.Duration), drawObj.Size.Height);
                    drawObject.X = this.TimeToPix(drawObject.Time);
                    drawObject.Y = drawObj.Y;
                    base.Children.Add(drawObject.element);
                    copyDrawObjs.Add(drawObject);
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }
        }

        public void RemoveCopyDrawObject()
        {
            // Removes every loop copy element from Children and empties copyDrawObjs.
            if (copyDrawObjs.Count > 0)
            {
                foreach (DrawSyncObject obj in copyDrawObjs)
                {
                    base.Children.Remove(obj.element);
                }
                copyDrawObjs.Clear();
            }
        }

        public void RemoveCopyDrawObject(string groupId)
        {
            if (copyDrawObjs.Count > 0)
            {
                // Removes only the given group's copies, matching child controls by
                // PlaySyncTimelineCopyCtrl.GroupId and list entries by groupId, with both lists
                // walked backwards.
                for (int i = base.Children.Count - 1; i > 0; i--)
                {
                    var element = base.Children[i];
                    if (element is PlaySyncTimelineCopyCtrl && ((PlaySyncTimelineCopyCtrl)element).GroupId == groupId)
                    {
                        base.Children.Remove(element);
                    }
                }
                for (int i = copyDrawObjs.Count - 1; i >= 0; i--)
                {
                    var drawObject = copyDrawObjs[i];
                    if (drawObject.groupId == groupId)
                    {
                        copyDrawObjs.Remove(drawObject);
                    }
                }
            }
        }

        /// <summary>
        /// 将光标移动到窗口中心
        /// </summary>
        public void CursorToViewCenter()
        {

            // Uses the cursor created at Loaded.
            TimeToViewCenter(this.cursorDrawObject.Time);

        }

        public void TimeToViewCenter(double time)
        {
            // Scrolls so the time's pixel sits in the middle of the viewport, by asking for an
            // offset of that pixel minus half the viewport width.
            double left = this.TimeToPix(time);
            this.scrollViewer.ScrollToHorizontalOffset(left - (this.scrollViewer.ActualWidth * 0.5d));
        }

        /// <summary>
        /// 刷新可视化区域
        /// </summary>
        /// <param name="size"></param>
        public void UpdateViewSize(Size size)
        {
            // Only grows: a larger size raises both Height and startViewHeight, and a smaller one
            // is ignored. The cursor height then follows the canvas.
            if (this.Height < size.Height)
            {
                this.Height = size.Height;
                this.startViewHeight = size.Height;
            }
            //　光标Size根据视图内元素自动伸缩
            this.cursorDrawObject.Size = new Size(this.cursorDrawObject.Size.Width, this.Height);
            //　光标强制绘制，这句很重要，否则光标不会有最新的位置
            this.InvalidateVisual();
        }

        public void ScrollView()
        {
            // Re-renders so the ticks match the new visible band. The caption, fixed column,
            // checkboxes, thumbnails and badges then move to the scroll offset, so they stay at
            // the viewport's left edge.
            this.InvalidateVisual();

            var o = scrollViewer.HorizontalOffset;
            Canvas.SetLeft(mark, o);

            foreach (var item in drawObjects)
            {
                Canvas.SetLeft(item.checkBox, o + 14);
                Canvas.SetLeft(item.image, o + 44);
                Canvas.SetLeft(item.errorGrid, o + 59);
            }

            Canvas.SetLeft(this.fixedMaskContainer, o);
            Canvas.SetLeft(this.fixedContentContainer, o);
        }

        /// <summary>
        /// 小时转小时分秒
        /// </summary>
        /// <returns></returns>
        private static string HoursToHMS(double hours)
        {
            // Splits fractional hours, truncating at each step: 1.5 gives 01:30:00 and 0.75 gives
            // 00:45:00.
            int h = (int)hours;
            int m = (int)((hours - h) * 60);
            int s = (int)(((hours - h) * 60 - m) * 60);
            return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
        }

        private static string SecondToHMS(int totalSeconds)
        {
            // Integer division does the work; the float casts and Floor do not change the result.
            // Example: 3725 gives 01:02:05. Hours are not wrapped, so 36000 gives 10:00:00.
            int hours = (int)Math.Floor((float)(totalSeconds / 3600));
            int minutes = (int)Math.Floor((float)((totalSeconds % 3600) / 60));
            int seconds = (int)Math.Floor((float)(totalSeconds % 60));

            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        /// <summary>
        /// 鼠标弹起时间
        /// </summary>
        public void OnMouseUp()
        {
            // Ends any drag: hides the readout and fires CursorUpEvent with the cursor time if the
            // cursor was being dragged. It releases the capture taken in OnMouseDown and clears
            // the active object, so the next press starts fresh.
            isMouseDown = false;
            this.textBlockDrag.Visibility = Visibility.Hidden;

            if (this.activeDrawObject == this.cursorDrawObject)
            {
                if (this.CursorUpEvent != null)
                {
                    this.CursorUpEvent(this.cursorDrawObject.Time);
                }
            }
            if (this.activeDrawObject != null)
            {
                this.scrollViewer.ReleaseMouseCapture();
            }
            //　是否可以改变活动对象值为空，防止下次在操作其他绘制对象的时候还有上次的对象位置？
            this.activeDrawObject = null;

        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="point">鼠标在视图中的坐标</param>
        public void OnMouseMove(Point point)
        {

            // Acts only between OnMouseDown and OnMouseUp while an object is active, and
            // OnMouseDown only ever makes the cursor active.
            if (this.isMouseDown)
            {
                if (this.activeDrawObject != null)
                {
                    // point arrives relative to the scroll viewer and is converted the same way as
                    // at press time, so offset is the drag distance in canvas pixels.
                    point = this.ScrollViewerToViewPos(point);
                    var offset = point - this.sMousePoint;

                    var startValue = this.startValue;
                    var endValue = this.endValue;

                    // The new x is the object's SPoint.X plus the drag distance. A time at or
                    // beyond either end snaps x to that end's pixel, for example 124 for time 0.
                    var x = this.activeDrawObject.SPoint.X + offset.X;
                    var time = this.PixToTime(x);
                    var value = x;
                    if (time <= startValue)
                    {
                        value = this.TimeToPix(startValue);
                    }
                    else if (time >= endValue)
                    {
                        value = this.TimeToPix(endValue);
                    }

                    this.activeDrawObject.X = value;
                    //　坐标移动同时刷新时间
                    this.activeDrawObject.Time = this.PixToTime(this.activeDrawObject.X);
                    //　如果不是光标绘图对象
                    if (this.activeDrawObject != this.cursorDrawObject)
                    {
                        // Other objects show their time in the readout, which follows the mouse 13
                        // pixels above their row.
                        this.textBlockDrag.Text = SecondToHMS((int)this.activeDrawObject.Time);
                        this.textBlockDrag.Visibility = Visibility.Visible;
                        Canvas.SetLeft(this.textBlockDrag, point.X);
                        Canvas.SetTop(this.textBlockDrag, activeDrawObject.Y - 13);
                    }
                    else if (this.activeDrawObject == this.cursorDrawObject)
                    {
                        // Dragging the cursor pushes its time to timeAxis and to CursorMoveEvent
                        // on every move.
                        timeAxis.CurrentCursorTime = TimeSpan.FromSeconds(cursorDrawObject.Time);
                        if (this.CursorMoveEvent != null)
                        {
                            this.CursorMoveEvent(this.cursorDrawObject.Time);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="point"></param>
        public void OnMouseDown(Point point)
        {
            // Starts a possible drag by recording the press point in canvas coordinates. Only when
            // the point hits the cursor (IsHit with 20) does the cursor become active, the scroll
            // viewer capture the mouse and CursorDownEvent fire. A press elsewhere leaves nothing
            // active, so OnMouseMove does nothing.
            isMouseDown = true;
            this.activeDrawObject = null;
            point = this.ScrollViewerToViewPos(point);
            sMousePoint = point;
            //　如果选择坐标的点击碰撞区域内
            if (this.cursorDrawObject.IsHit(point, 20))
            {
                this.activeDrawObject = this.cursorDrawObject;
            }

            if (this.activeDrawObject != null)
            {
                this.scrollViewer.CaptureMouse();
            }
            if (this.activeDrawObject == this.cursorDrawObject)
            {
                if (this.CursorDownEvent != null)
                {
                    this.CursorDownEvent(this.cursorDrawObject.Time);
                }
            }
        }

        public List<PlayListContents> GetSelectPlaylist()
        {
            // Returns the live selected list, not a copy.
            return playListContentCollection;
        }

        public void SetCursorTime(double time)
        {
            // Moves the cursor to the given seconds without clamping and updates timeAxis. It
            // scrolls to centre the cursor only when its x falls outside the visible viewport from
            // CalcViewContentNoOffset. FmpHelper is also given the new time.
            var left = this.TimeToPix(time);
            this.cursorDrawObject.X = left;
            this.cursorDrawObject.Time = time;
            this.timeAxis.CurrentCursorTime = TimeSpan.FromSeconds(time);

            // 根据当前时间判断是否需要调整视图坐标到当前时间的位置
            Rect viewContent = CalcViewContentNoOffset();
            if (this.cursorDrawObject.X < viewContent.X || this.cursorDrawObject.X > viewContent.X + viewContent.Width)
            {
                CursorToViewCenter();
            }
            FmpHelper.SetCursorTime(time);
        }

        public void FitMediaScreen()
        {
            // Zooms so the longest row fills the viewport. Example: a longest row of 600 s is
            // 19.88 pixels at zoom 1, and a 1200-wide viewport minus 124 leaves 1076, so scale is
            // about 54.1 and that row then spans about 1076 pixels from the margin. 15 more pixels
            // are taken off when the vertical scroll bar is Auto. Scale is capped at 600, which
            // here applies to rows shorter than about 54 s.
            if (drawObjects.Count > 0)
            {
                double max = 0;
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    if (drawObjects[i].Duration > max)
                    {
                        max = drawObjects[i].Duration;
                    }
                }
                // With no rows, or only zero-length rows, the zoom stays unchanged.
                if (max > 0)
                {
                    var x = DurationToPixsN(max);
                    var width = scrollViewer.ActualWidth - margin;
                    if (this.scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
                    {
                        width = width - 15;
                    }
                    var scale = width / x;

                    if (scale > 600)
                    {
                        scale = 600;
                    }

                    ZoomView(scale);
                    // The scale is broadcast as text on UpdateTimeScaleDataSync, and the view then
                    // returns to the start.
                    WeakReferenceMessenger.Default.Send<string, string>(scale.ToString(), LorviZa.ViewModels.Messager.MessageToken.UpdateTimeScaleDataSync);
                    scrollViewer.ScrollToHorizontalOffset(0);
                }
            }
        }

        public List<DrawSyncObject> GetTimelineCollection()
        {
            // Returns the live row list.
            return drawObjects;
        }

        public double GetCursorTime()
        {
            // Reading the time also pushes it to FmpHelper.
            FmpHelper.SetCursorTime(cursorDrawObject.Time);
            return cursorDrawObject.Time;
        }

        /// <summary>
        /// Used here only to give AddPlayContentOrReplace a RoutedEvent for the synthetic args it
        /// passes to CheckBox_Checked.
        /// </summary>
        private static readonly RoutedEvent CheckBoxTempEvent = EventManager.RegisterRoutedEvent(
        "CheckBoxTemp",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(CheckBox));

    }


}
