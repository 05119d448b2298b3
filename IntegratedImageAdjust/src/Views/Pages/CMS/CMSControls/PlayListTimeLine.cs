/*
 * Draws and edits a horizontal playlist timeline on a WPF canvas. A fixed range of 0 to 36000
 * seconds maps onto a zoomable pixel width, and each play item's DrawObject is kept in step with
 * both. The host sets the templates, scroll viewer and time axis, calls InitizlizeData, and
 * forwards mouse and drag events; the Loaded handler then clones the templates into the playhead
 * cursor and the selection and hover handles. Time and Duration drive layout: OnRender and
 * ReCalcDrawObject turn them into X and width, and most edits end in RePutDrawObject, which packs
 * items end to end from zero and trims anything past the end. The mouse handlers, FoucsDrawObject
 * and two messenger handlers share the selection and property-page state.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.PlayList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// Z order on this canvas is cursor 100, shadow panel 80, drop tip 50, focused item 5 and other
    /// items 0. The playhead therefore stays above everything, and the shadow covers the items
    /// while it is shown.
    /// </summary>
    public class PlayListTimeLine : Canvas
    {
        /// <summary>
        /// Timeline range in seconds: tick labels format Time with SecondToHMS, and the cursor time
        /// goes through TimeSpan.FromSeconds. Every pixel conversion divides by endValue -
        /// startValue, PixToTime clamps to this range, and CutOutRangeDrawObject trims items to
        /// endValue.
        /// </summary>
        double startValue = 0;
        double endValue = 36000;
        /// <summary>
        /// Blank pixels on each side of the drawn range. TimeToPix adds this value once, and
        /// ZoomView sets Width to coodWidth plus twice this value.
        /// </summary>
        double margin = 30;
        /// <summary>
        /// startCoodWidth is the drawable width at zoom 1, and coodWidth is the current one:
        /// coodWidth = startCoodWidth × zoomRate. Every pixel-time conversion except
        /// DurationToPixsN uses coodWidth.
        /// </summary>
        double startCoodWidth, coodWidth;
        /// <summary>
        /// Allowed tick spacing in pixels. ZoomView rebuilds the ticks through FindNearest whenever
        /// the spacing leaves the 6 to 12 range. InitizlizeData recomputes timePix, so its initial
        /// value here is replaced.
        /// </summary>
        double minTimePix = 6, maxTimePix = 12, timePix = 14;
        /// <summary>
        /// timePointCount can be fractional, and the tick loops run i from 0 up to its floor. unit
        /// is the number of seconds between neighbouring ticks.
        /// </summary>
        double timePointCount, unit;
        /// <summary>
        /// Height of the ruler band at the top. Ticks rise from its bottom edge, labels sit inside
        /// it, and the shadow panel and hint text are placed below it.
        /// </summary>
        double timeAxisHeight = 48;
        double zoomRate = 1;
        List<TimePoint> timePoints = new List<TimePoint>();
        StreamGeometry streamGeometry = new StreamGeometry();
        Typeface typeface = new Typeface("Arial");
        /// <summary>
        /// Baseline tick count, restored by ZoomView whenever the zoom is at most 1. CalcTimePoint
        /// copies the current count into it, and FindNearest starts its search from it.
        /// </summary>
        double startTimePointCount = 70;
        double startViewWidth = 865;
        double startViewHeight = 368.48;
        /// <summary>
        /// Direction of the last pointer step (true when X decreased). TipsPutDrawObject reads it
        /// to decide which neighbours of the drop tip move and which way.
        /// </summary>
        bool moveIsLeft = false;
        /// <summary>
        /// Editing flag. While true, items and handles can be grabbed and hovered. ShowShadowSp
        /// clears it and HideShadowSp sets it again, and while it is false only the cursor can be
        /// dragged.
        /// </summary>
        bool isPauseStatus = true;
        /// <summary>
        /// Play items, sorted by DrawObjectComparer before each repack. During an external drag
        /// this list also holds tipsDrawObject, so repacking leaves room where the drop will land.
        /// </summary>
        List<DrawObject> drawObjects = new List<DrawObject>();
        /// <summary>
        /// The host must assign these fields before the Loaded event. InitializeView clones each
        /// template, and the Loaded handler reads the scroll viewer's viewport without a null
        /// check.
        /// </summary>
        public ScrollViewer scrollViewer;
        public FrameworkElement cursorTemplete;
        public FrameworkElement arrowTempleteR;
        public FrameworkElement arrowTempleteL;
        public FrameworkElement arrowHoverTempleteR;
        public FrameworkElement arrowHoverTempleteL;
        public FrameworkElement arrowLineTemplete;
        public FrameworkElement tipsElement;
        /// <summary>
        /// Receives the cursor time while dragging, is told when items are trimmed away, and is
        /// notified after property updates.
        /// </summary>
        public EditPlayTimeAxis timeAxis;
        /// <summary>
        /// Chrome objects: the cursor, the selection handles, the hover handles, the vertical guide
        /// line and the drop tip. Of these, only the tip ever enters drawObjects.
        /// </summary>
        DrawObject cursorDrawObject;
        DrawObject drawLDrawObject;
        DrawObject drawRDrawObject;
        DrawObject drawLHoverDrawObject;
        DrawObject drawRHoverDrawObject;
        DrawObject arrowLineDrawObject;
        DrawObject tipsDrawObject;

        bool isMouseDown = false;
        Point sMousePoint = new Point();
        /// <summary>
        /// activeDrawObject is whatever the current mouse gesture moves, which may be the cursor or
        /// a handle, and OnMouseUp clears it. selectedDrawObject is the item that owns the
        /// selection handles, and it persists between gestures.
        /// </summary>
        DrawObject activeDrawObject = null;
        DrawObject selectedDrawObject = null;
        /// <summary>
        /// True from OnDragEnter until OnDragLeave or AddPlayContentDrop. While it is true, hover
        /// highlighting in OnMouseMove is skipped.
        /// </summary>
        bool isDraging = false;
        /// <summary>
        /// Last pointer X, compared with the new X to set moveIsLeft. OnMouseUp sets it to a large
        /// sentinel value.
        /// </summary>
        double prevMouseX = 0;
        /// <summary>
        /// Per-item id, Time and Duration captured at each mouse down. CompareMediaIsChangeStatus
        /// compares the list against this snapshot.
        /// </summary>
        List<DrawObjectMessage> prevDrawObjectMessages = new List<DrawObjectMessage>();
        Pen pen;
        TextBlock hintText;
        /// <summary>
        /// Whether the empty-timeline hint is shown. UpdateViewSize recentres the hint only while
        /// this is true.
        /// </summary>
        bool isShowHintText = true;
        StackPanel shadowSp;
        /// <summary>
        /// Set at the end of the Loaded handler. The shadow and hint methods, SetCursorTime and
        /// FitMediaScreen return early before then, because the elements they touch are created in
        /// that handler.
        /// </summary>
        bool isInitialized = false;
        /// <summary>
        /// Host callbacks: item selection by click, and the cursor's time when it is grabbed,
        /// dragged and released.
        /// </summary>
        public Action<PlayItemControl, PlayItemInformation> SelectPlayItemChange;
        public Action<double> CursorDownEvent;
        public Action<double> CursorUpEvent;
        public Action<double> CursorMoveEvent;
        const string WORD_CMS_DROPYOURMEDIAHERE = "CMS_DropYourMediaHere";
        /// <summary>
        /// Opaque fill of the ruler band painted in OnRender. backBrush fills the area below the
        /// ruler.
        /// </summary>
        SolidColorBrush timeBrush = new SolidColorBrush(
                                           Color.FromArgb(
                                             byte.Parse("255"),
                                             byte.Parse("32"),
                                             byte.Parse("32"),
                                             byte.Parse("32")
                                            )
                                       );
        SolidColorBrush backBrush = new SolidColorBrush(
                                           Color.FromArgb(
                                             byte.Parse("255"),
                                             byte.Parse("26"),
                                             byte.Parse("26"),
                                             byte.Parse("26")
                                            )
                                       );

        /// <summary>
        /// Slightly translucent white used for the HH:MM:SS tick labels.
        /// </summary>
        SolidColorBrush timeWordBrush = new SolidColorBrush(
                                   Color.FromArgb(
                                     byte.Parse("229"),
                                     byte.Parse("255"),
                                     byte.Parse("255"),
                                     byte.Parse("255")
                                    )
                               );
        /// <summary>
        /// Attaches the one-shot Loaded handler and two messenger handlers. Each Register is
        /// preceded by an Unregister for the same message type and token, so this instance never
        /// holds two registrations for either message.
        /// </summary>
        public PlayListTimeLine()
        {
            Loaded += PlayListEditor_Loaded;

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            // Language change: re-reads the hint string. Before Loaded creates hintText the
            // message is ignored, and the Loaded handler reads the current language itself anyway.
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
             {
                if (hintText != null)
                {
                    hintText.Text = LanguageUtils.GetLanguageText(WORD_CMS_DROPYOURMEDIAHERE);
                };

            });

            WeakReferenceMessenger.Default.Unregister<PlayItemInformation, string>(this, MessageToken.UpdatePropertyPlayItemControl);
            // Property-page edits arrive as PlayItemInformation. The item is matched by
            // ContentsId, and only the first match is updated.
            WeakReferenceMessenger.Default.Register<object, PlayItemInformation, string>(this, MessageToken.UpdatePropertyPlayItemControl, (o, m) =>
            {
                DrawObject d = drawObjects.FirstOrDefault(t => t.playItemInformation.ContentsId == m.ContentsId);
                if (d != null)
                {
                    // Replaces the item's information and copies the new duration into both the
                    // control's view model and the DrawObject. X and width are then rebuilt at the
                    // current zoom before focusing, so the handles land on the new edges.
                    d.playItemInformation = m;
                    ((PlayItemControl)d.element).ViewModel.Duration = m.Duration;
                    d.Duration = m.Duration;
                    d.X = TimeToPix(d.Time);
                    d.Size = new Size(DurationToPixs(m.Duration), d.Size.Height);
                    FoucsDrawObject(d);
                    // Repacks everything from zero, so a longer or shorter duration pushes or
                    // pulls every following item. Passing false suppresses the
                    // UpdatePropertyPageMove message that would otherwise go back to the page.
                    PutDrawObject2(false);
                }
                // Runs whether or not any item matched the ContentsId.
                timeAxis.PlayItemInformationChange();

            });
        }

        /// <summary>
        /// Prepares the zoom-1 geometry and must be called before Loaded. Height is taken from the
        /// scroll viewer when one is set, but the width ends up as 1220. That gives startCoodWidth
        /// 1220 - 60 = 1160 and timePix 1160 / 70 ≈ 16.57 px, so CalcTimePoint later derives about
        /// 70 tick intervals.
        /// </summary>
        public void InitizlizeData()
        {
            if (scrollViewer != null)
            {
                startViewWidth = scrollViewer.ActualWidth;
                startViewHeight = scrollViewer.ActualHeight;
            }
            startTimePointCount = 70;
            startViewWidth = 1220;
            pen = new Pen(Brushes.White, 1);
            startCoodWidth = startViewWidth - margin * 2;
            coodWidth = startCoodWidth;
            timePix = coodWidth / startTimePointCount;
        }

        /// <summary>
        /// Runs once, because it detaches itself. It sizes the canvas, builds the chrome objects,
        /// and adds the hint text and shadow panel, both collapsed. isInitialized is set only after
        /// these elements exist, and FitMediaScreen then zooms to any items that were added before
        /// load.
        /// </summary>
        void PlayListEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= PlayListEditor_Loaded;

            Width = startViewWidth;
            Height = startViewHeight;

            InitializeView();

            hintText = new TextBlock
            {
                Text = LanguageUtils.GetLanguageText(WORD_CMS_DROPYOURMEDIAHERE),
                FontSize = 20,
                Foreground = new SolidColorBrush(
                                    Color.FromArgb(
                                      byte.Parse("229"),
                                      byte.Parse("255"),
                                      byte.Parse("255"),
                                      byte.Parse("255")
                                     )
                                  ),
                FontWeight = FontWeights.SemiBold,
                FontFamily = new FontFamily("Arial"),
                Width = 240,
                Height = 30,
            };
            // Centres the 240×30 hint in the viewport area below the ruler. For example, a
            // 1190×368 viewport gives left (1190 - 240) / 2 = 475 and top (368 - 30 - 48) / 2 + 48
            // = 193.
            SetLeft(hintText, ((scrollViewer.ViewportWidth - hintText.Width) / 2));
            SetTop(hintText, ((scrollViewer.ViewportHeight - hintText.Height - timeAxisHeight) / 2) + timeAxisHeight);
            Children.Add(hintText);
            _ = hintText.Visibility = Visibility.Collapsed;

            // Translucent panel covering everything under the ruler. ShowShadowSp reveals it while
            // editing is locked; at Z 80 it sits over the items but under the cursor.
            shadowSp = new StackPanel
            {
                Height = Height - timeAxisHeight,
                Width = Width,
                Opacity = 0.6
            };
            shadowSp.Background = new SolidColorBrush(
                                      Color.FromArgb(
                                        byte.Parse("77"),
                                        byte.Parse("0"),
                                        byte.Parse("0"),
                                        byte.Parse("0")
                                       )
                                  );

            SetLeft(shadowSp, 0);
            SetTop(shadowSp, timeAxisHeight);
            SetZIndex(shadowSp, 80);
            Children.Add(shadowSp);
            _ = shadowSp.Visibility = Visibility.Collapsed;



            isInitialized = true;
            FitMediaScreen();

        }

        /// <summary>
        /// Band of canvas X worth drawing: the visible part, estimated from the scroll ratio and
        /// widened by 200 px to the left. For example, Width 2380, viewer 1190 and ratio 0.5 give X
        /// 395 and width 1390. Without a scroll viewer the band is empty, so OnRender draws no
        /// ticks or labels.
        /// </summary>
        Rect CalcViewContent()
        {
            Rect result = new();
            if (scrollViewer != null)
            {
                double h = GetScrollViewerHorizontalOffset01();
                result.X = ((Width - scrollViewer.ActualWidth) * h) - 200;
                result.Width = scrollViewer.ActualWidth + 200;
            }
            return result;
        }

        /// <summary>
        /// Visible band without the 200 px widening. SetCursorTime uses it to decide whether the
        /// cursor is on screen.
        /// </summary>
        Rect CalcViewContentNoOffset()
        {
            Rect result = new();
            if (scrollViewer != null)
            {
                double h = GetScrollViewerHorizontalOffset01();
                result.X = (Width - scrollViewer.ActualWidth) * h;
                result.Width = scrollViewer.ActualWidth;
            }
            return result;
        }

        /// <summary>
        /// Builds the chrome objects. Each template is serialised with XamlWriter and parsed back,
        /// giving a fresh element tree that can be parented here while the template stays where it
        /// is. The handles, hover handles and guide line start hidden and parked at Y -100, above
        /// the canvas.
        /// </summary>
        void InitializeView()
        {

            cursorDrawObject = new DrawObject();
            string xamlContent = XamlWriter.Save(cursorTemplete);
            cursorDrawObject.element = XamlReader.Parse(xamlContent) as FrameworkElement;
            cursorDrawObject.element.Visibility = Visibility.Visible;
            cursorDrawObject.element.Focusable = false;
            // The cursor starts 5 px from the top, and its height is replaced by the canvas height
            // a few lines below.
            cursorDrawObject.Point = new Point(TimeToPix(cursorDrawObject.Time), 5);
            cursorDrawObject.Size = new Size(10, 260);
            cursorDrawObject.MarginX = -6;
            Children.Add(cursorDrawObject.element);
            SetZIndex(cursorDrawObject.element, 100);
            cursorDrawObject.Size = new Size(cursorDrawObject.Size.Width, Height);


            drawLDrawObject = new DrawObject();
            string xaml1 = XamlWriter.Save(arrowTempleteL);
            drawLDrawObject.element = XamlReader.Parse(xaml1) as FrameworkElement;
            drawLDrawObject.element.Focusable = false;
            drawLDrawObject.Point = new Point(TimeToPix(0), -100);
            drawLDrawObject.Size = new Size(24, 32);
            drawLDrawObject.MarginX = -24;
            drawLDrawObject.element.Visibility = Visibility.Hidden;
            Children.Add(drawLDrawObject.element);

            string xaml2 = XamlWriter.Save(arrowTempleteR);
            drawRDrawObject = new DrawObject();
            drawRDrawObject.element = XamlReader.Parse(xaml2) as FrameworkElement;
            drawRDrawObject.element.Focusable = false;
            drawRDrawObject.Point = new Point(TimeToPix(0), -100);
            drawRDrawObject.Size = new Size(24, 32);
            drawRDrawObject.MarginX = 0;
            drawRDrawObject.element.Visibility = Visibility.Hidden;
            Children.Add(drawRDrawObject.element);



            drawLHoverDrawObject = new DrawObject();
            string xaml3 = XamlWriter.Save(arrowHoverTempleteL);
            drawLHoverDrawObject.element = XamlReader.Parse(xaml3) as FrameworkElement;
            drawLHoverDrawObject.element.Focusable = false;
            drawLHoverDrawObject.Point = new Point(TimeToPix(0), -100);
            drawLHoverDrawObject.Size = new Size(24, 32);
            drawLHoverDrawObject.MarginX = -24;
            drawLHoverDrawObject.element.Visibility = Visibility.Hidden;
            Children.Add(drawLHoverDrawObject.element);

            string xaml4 = XamlWriter.Save(arrowHoverTempleteR);
            drawRHoverDrawObject = new DrawObject();
            drawRHoverDrawObject.element = XamlReader.Parse(xaml4) as FrameworkElement;
            drawRHoverDrawObject.element.Focusable = false;
            drawRHoverDrawObject.Point = new Point(TimeToPix(0), -100);
            drawRHoverDrawObject.Size = new Size(24, 32);
            drawRHoverDrawObject.MarginX = 0;
            drawRHoverDrawObject.element.Visibility = Visibility.Hidden;
            Children.Add(drawRHoverDrawObject.element);

            string xamlArrowLine = XamlWriter.Save(arrowLineTemplete);
            arrowLineDrawObject = new DrawObject();
            arrowLineDrawObject.element = XamlReader.Parse(xamlArrowLine) as FrameworkElement;
            arrowLineDrawObject.element.Focusable = false;
            arrowLineDrawObject.Point = new Point(TimeToPix(0), -100);
            arrowLineDrawObject.Size = new Size(1, 300);
            arrowLineDrawObject.MarginX = 0;
            arrowLineDrawObject.element.Visibility = Visibility.Hidden;
            Children.Add(arrowLineDrawObject.element);

            // Builds the zoom-1 ticks from the coodWidth and timePix set in InitizlizeData, then
            // resets the zoom rate to 1.
            CalcTimePoint();
            zoomRate = 1;

            tipsDrawObject = new DrawObject();
            // The drop tip is built in code rather than cloned from a template. OnDragOver sets
            // its position, width and duration.
            tipsElement = new Border
            {
                CornerRadius = new CornerRadius(3),
                BorderBrush = new SolidColorBrush(
                                Color.FromArgb(
                                  byte.Parse("255"),
                                  byte.Parse("0"),
                                  byte.Parse("183"),
                                  byte.Parse("241")
                                 )
                              ),
                BorderThickness = new Thickness(1),
                Background = new SolidColorBrush(
                                Color.FromArgb(
                                    byte.Parse("51"),
                                    byte.Parse("0"),
                                    byte.Parse("183"),
                                    byte.Parse("241")
                                )
                              )
            };
            tipsDrawObject.element = tipsElement;

            tipsDrawObject.element.Visibility = Visibility.Hidden;
            SetZIndex(tipsDrawObject.element, 50);
            tipsDrawObject.Point = new Point(TimeToPix(0), -100);
            tipsDrawObject.Size = new Size(10, 80);
            Children.Add(tipsDrawObject.element);


        }

        /// <summary>
        /// Rebuilds the tick list for the current coodWidth and timePix, and records the count as
        /// the new baseline. At zoom 1 that is about 70 intervals of 36000 / 70 ≈ 514.3 s, so about
        /// 71 ticks span 0 to 36000.
        /// </summary>
        void CalcTimePoint()
        {
            timePoints.Clear();
            timePointCount = coodWidth / timePix;
            startTimePointCount = timePointCount;
            unit = (endValue - startValue) / timePointCount;
            for (int i = 0; i <= timePointCount; i++)
            {
                timePoints.Add(new TimePoint(unit * i, i));
            }
        }

        /// <summary>
        /// Turns one tick into a vertical segment rising from the ruler's bottom edge at Y 48.
        /// Every index divisible by 5 (tens included) is 10 px tall, and the rest are 5 px. X is
        /// derived from the tick's time, so a zoom change moves the ticks without rebuilding them.
        /// </summary>
        Point[] TimePointToLine(TimePoint timePoint, int index)
        {
            double startY = timeAxisHeight;
            double endY = startY - 5;
            if (index % 10 == 0)
            {
                endY = startY - 10;
            }
            else if (index % 5 == 0)
            {
                endY = startY - 10;
            }

            double x = TimeToPix(timePoint.Time);
            Point[] pts = new Point[2];
            pts[0].X = x;
            pts[0].Y = startY;
            pts[1].X = x;
            pts[1].Y = endY;
            return pts;
        }

        /// <summary>
        /// Converts scroll viewer coordinates to canvas coordinates by adding the horizontal
        /// offset. At offset 0 it also subtracts the canvas's visual offset within its parent.
        /// Without a scroll viewer, X becomes 0.
        /// </summary>
        Point ScrollViewerToViewPos(Point pos)
        {
            if (scrollViewer != null)
            {
                pos.X = scrollViewer.HorizontalOffset + pos.X;
                if (scrollViewer.HorizontalOffset == 0)
                {
                    Vector offects = VisualTreeHelper.GetOffset(this);
                    pos.X = pos.X - offects.X;
                }
            }
            else
            {
                pos.X = 0;
            }
            return pos;
        }

        /// <summary>
        /// X-only version of ScrollViewerToViewPos, without the adjustment at offset 0.
        /// </summary>
        double ScrollViewerToViewPosX(double x)
        {
            if (scrollViewer != null)
            {
                x = scrollViewer.HorizontalOffset + x;
            }
            else
            {
                x = 0;
            }

            return x;
        }

        /// <summary>
        /// Inverse of ScrollViewerToViewPos: subtracts the horizontal offset, or sets X to 0 when
        /// there is no scroll viewer.
        /// </summary>
        Point ViewToScrollViewerPos(Point pos)
        {
            if (scrollViewer != null)
            {
                pos.X = pos.X - scrollViewer.HorizontalOffset;
            }
            else
            {
                pos.X = 0;
            }

            return pos;
        }

        /// <summary>
        /// X-only version of ViewToScrollViewerPos.
        /// </summary>
        double ViewToScrollViewerPosX(double x)
        {
            if (scrollViewer != null)
            {
                x = x - scrollViewer.HorizontalOffset;
            }
            else
            {
                x = 0;
            }

            return x;
        }

        /// <summary>
        /// Converts seconds to pixels at the current zoom, without the margin. At zoom 1, 3600 s
        /// becomes 3600 / 36000 × 1160 = 116 px.
        /// </summary>
        double DurationToPixs(double duration)
        {
            return (duration / (endValue - startValue)) * coodWidth;
        }

        /// <summary>
        /// Same conversion at zoom 1, whatever the current zoom. FitMediaScreen relies on this to
        /// compute an absolute zoom factor.
        /// </summary>
        double DurationToPixsN(double duration)
        {
            return (duration / (endValue - startValue)) * startCoodWidth;
        }

        /// <summary>
        /// Converts a pixel length to seconds at the current zoom, without the margin and without
        /// clamping.
        /// </summary>
        double PixsToDuration(double distance)
        {
            return (distance / coodWidth) * (endValue - startValue);
        }

        /// <summary>
        /// Absolute canvas X of a time. At zoom 2 (coodWidth 2320), 3600 s maps to 232 + 30 = 262.
        /// </summary>
        double TimeToPix(double time)
        {
            return ((time / (endValue - startValue)) * coodWidth) + margin;
        }

        /// <summary>
        /// Converts canvas X back to seconds and clamps the result to [startValue, endValue].
        /// Pointer positions in the margins therefore snap to 0 or 36000.
        /// </summary>
        double PixToTime(double pix)
        {
            pix -= margin;
            pix = (pix / coodWidth) * (endValue - startValue);
            if (pix < startValue)
            {
                pix = startValue;
            }

            if (pix >= endValue)
            {
                pix = endValue;
            }

            return pix;
        }





        /// <summary>
        /// Paints the ruler, background, ticks and labels. It also re-derives the X of the cursor,
        /// the selection handles and every item from their times, so a redraw after a zoom or
        /// resize puts everything on the new scale.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(timeBrush, null, new Rect(0, 0, Width, timeAxisHeight));
            drawingContext.DrawRectangle(backBrush, null, new Rect(0, timeAxisHeight, Width, Height - timeAxisHeight));
            Rect viewR = CalcViewContent();
            streamGeometry.Clear();
            using (StreamGeometryContext ctx = streamGeometry.Open())
            {
                for (int i = 0; i < timePoints.Count; i++)
                {
                    Point[] pts = TimePointToLine(timePoints[i], i);
                    // Only ticks strictly inside the visible band are added to the geometry.
                    if (pts[0].X > viewR.X && pts[0].X < viewR.X + viewR.Width)
                    {
                        ctx.BeginFigure(pts[0], true, false);
                        ctx.LineTo(pts[1], true, true);
                    }
                }
            }
            drawingContext.DrawGeometry(null, pen, streamGeometry);

            // The cursor and handles follow their stored Time rather than their previous X.
            if (cursorDrawObject != null)
            {
                cursorDrawObject.X = TimeToPix(cursorDrawObject.Time);
            }

            if (drawRDrawObject != null)
            {
                drawRDrawObject.X = TimeToPix(drawRDrawObject.Time);
            }

            if (drawLDrawObject != null)
            {
                drawLDrawObject.X = TimeToPix(drawLDrawObject.Time);
            }

            ReCalcDrawObject();

            // Every tenth tick gets an HH:MM:SS label, drawn 25 px left of the tick and 20 px
            // down. At zoom 1 that is every 5142.9 s; tick 10 reads 01:25:42.
            for (int i = 0; i < timePoints.Count; i++)
            {
                if (i % 10 == 0)
                {
                    double x = TimeToPix(timePoints[i].Time);
                    if (x > viewR.X && x < viewR.X + viewR.Width)
                    {
                        FormattedText t = new FormattedText(SecondToHMS((int)timePoints[i].Time),
                            LanguageUtils.CurrentCulture, FlowDirection.LeftToRight, typeface, 11, timeWordBrush, 1);
                        drawingContext.DrawText(t, new Point(x - 25, 20));
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal scroll position as a 0 to 1 ratio of the scrollable range. When the extent
        /// equals the viewport at offset 0, the division is 0/0, and the resulting NaN is mapped to
        /// 0.
        /// </summary>
        double GetScrollViewerHorizontalOffset01()
        {
            double ratio = 0;
            if (scrollViewer != null)
            {
                ratio = scrollViewer.HorizontalOffset / (scrollViewer.ExtentWidth - scrollViewer.ViewportWidth);
                if (double.IsNaN(ratio))
                {
                    ratio = 0;
                }
            }
            return ratio;
        }

        /// <summary>
        /// Makes an item the active and selected one, or clears the selection when given null. With
        /// an item, it hides the hover handles and puts the selection handles at the item's
        /// bottom-left and bottom-right corners with matching times. Both handles get the item as
        /// controlObj, so a handle drag resizes it.
        /// </summary>
        void FoucsDrawObject(DrawObject drawObject)
        {
            if (drawObject != null)
            {
                activeDrawObject = drawObject;
                selectedDrawObject = drawObject;

                drawLHoverDrawObject.element.Visibility = Visibility.Hidden;
                drawRHoverDrawObject.element.Visibility = Visibility.Hidden;
                SetZIndex(drawObject.element, 5);



                drawLDrawObject.X = drawObject.X;
                drawLDrawObject.Y = drawObject.Y + drawObject.Size.Height;
                drawLDrawObject.Time = PixToTime(drawLDrawObject.X);

                drawRDrawObject.X = drawObject.X + drawObject.Size.Width;
                drawRDrawObject.Y = drawObject.Y + drawObject.Size.Height;
                drawRDrawObject.Time = PixToTime(drawRDrawObject.X);
                drawRDrawObject.element.Visibility = Visibility.Visible;




                drawLDrawObject.controlObj = drawObject;
                drawRDrawObject.controlObj = drawObject;
                // Every element in drawObjects is cast to PlayItemControl and used directly. The
                // focused item is shown selected in the select colour; all others drop to Z 0 with
                // the default look.
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    if (drawObjects[i].id != drawObject.id)
                    {
                        SetZIndex(drawObjects[i].element, 0);
                        PlayItemControl pControl = drawObjects[i].element as PlayItemControl;
                        pControl.IsSelected = false;
                        pControl.IsShow = false;
                        pControl.CustomColor = CustomColorValue.Default;
                    }
                    else
                    {
                        PlayItemControl pControl = drawObjects[i].element as PlayItemControl;
                        pControl.IsSelected = true;
                        pControl.CustomColor = CustomColorValue.Select;
                        pControl.IsShow = true;
                    }
                }

            }
            else
            {
                // Null path: clears the selection, hides the selection handles, resets every
                // item's look and sends HidePropertyPage. activeDrawObject keeps its value on this
                // path.
                selectedDrawObject = null;
                drawLDrawObject.element.Visibility = Visibility.Hidden;
                drawRDrawObject.element.Visibility = Visibility.Hidden;
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    PlayItemControl pControl = drawObjects[i].element as PlayItemControl;
                    pControl.IsSelected = false;
                    pControl.IsShow = false;
                    pControl.CustomColor = CustomColorValue.Default;
                }
                WeakReferenceMessenger.Default.Send("ShowPropertyPage", MessageToken.HidePropertyPage);

            }


        }

        /// <summary>
        /// Resolves the active item's overlap with neighbours by pixel position. Depending on which
        /// neighbour region the active item's edges fall into, either the later items are shifted
        /// right, or the active item snaps to the neighbour's end and the next items are pushed.
        /// Afterwards the handles follow, the property page is refreshed, and the list is sorted
        /// and trimmed.
        /// </summary>
        void PutDrawObject(bool isAdd = false)
        {
            DrawObject nearDrawObject1 = null;
            DrawObject nearDrawObject2 = null;
            DrawObject nearDrawObject3 = null;
            bool leftInsert = true;
            if (activeDrawObject == null)
            {
                return;
            }

            // For each other item the checks run in this order: left edge in its left half, left
            // edge in its right half, the item lying inside the active span, right edge in its
            // left half, right edge in its right half. The first match anywhere ends the search,
            // so list order decides between candidates.
            for (int i = 0; i < drawObjects.Count; i++)
            {
                if (drawObjects[i].id != activeDrawObject.id)
                {
                    if (activeDrawObject.X >= drawObjects[i].X)
                    {
                        if (activeDrawObject.X <= drawObjects[i].X + drawObjects[i].Size.Width * 0.5)
                        {
                            nearDrawObject1 = drawObjects[i];
                            leftInsert = true;
                            break;
                        }
                    }

                    if (activeDrawObject.X >= drawObjects[i].X + drawObjects[i].Size.Width * 0.5)
                    {
                        if (activeDrawObject.X <= drawObjects[i].X + drawObjects[i].Size.Width)
                        {
                            nearDrawObject1 = drawObjects[i];
                            leftInsert = false;
                            break;
                        }
                    }

                    if (drawObjects[i].X >= activeDrawObject.X)
                    {
                        if (drawObjects[i].X + drawObjects[i].Size.Width <= activeDrawObject.X + activeDrawObject.Size.Width)
                        {
                            nearDrawObject3 = drawObjects[i];
                            break;
                        }
                    }

                    if (activeDrawObject.X + activeDrawObject.Size.Width >= drawObjects[i].X)
                    {
                        if (activeDrawObject.X + activeDrawObject.Size.Width <= drawObjects[i].X + drawObjects[i].Size.Width * 0.5)
                        {
                            nearDrawObject2 = drawObjects[i];
                            leftInsert = true;
                            break;
                        }
                    }

                    if (activeDrawObject.X + activeDrawObject.Size.Width >= drawObjects[i].X + drawObjects[i].Size.Width * 0.5)
                    {
                        if (activeDrawObject.X + activeDrawObject.Size.Width <= drawObjects[i].X + drawObjects[i].Size.Width)
                        {
                            nearDrawObject2 = drawObjects[i];
                            leftInsert = false;
                            break;
                        }
                    }
                }
            }


            double insertTime = 0;
            double moveDuration = 0;
            if (nearDrawObject1 != null)
            {
                if (leftInsert)
                {
                    // Insert before: every other item from the neighbour's X onwards moves right
                    // by the distance to the active item's right edge. For example, a neighbour at
                    // X 200 and an active item at X 210 with width 50 give a shift of 60 px.
                    insertTime = nearDrawObject1.X;
                    moveDuration = activeDrawObject.X + activeDrawObject.Size.Width - insertTime;
                    for (int i = 0; i < drawObjects.Count; i++)
                    {
                        if (drawObjects[i].id != activeDrawObject.id)
                        {
                            if (drawObjects[i].X >= insertTime)
                            {
                                drawObjects[i].X = drawObjects[i].X + moveDuration;
                                drawObjects[i].Time = PixToTime(drawObjects[i].X);
                            }
                        }
                    }
                }
                else
                {
                    // Place after: the active item snaps to the neighbour's end. The first item
                    // now starting under its span is pushed to the active item's end, and every
                    // later item in list order moves by that same distance.
                    activeDrawObject.X = nearDrawObject1.X + nearDrawObject1.Size.Width;
                    activeDrawObject.Time = PixToTime(activeDrawObject.X);
                    DrawObject nearDrawObject4 = null;
                    for (int i = 0; i < drawObjects.Count; i++)
                    {
                        if (drawObjects[i].id != activeDrawObject.id)
                        {
                            if (nearDrawObject4 != null)
                            {
                                drawObjects[i].X = drawObjects[i].X + moveDuration;
                                drawObjects[i].Time = PixToTime(drawObjects[i].X);
                            }

                            if (nearDrawObject4 == null)
                            {
                                if (drawObjects[i].X >= activeDrawObject.X)
                                {
                                    if (drawObjects[i].X <= activeDrawObject.X + activeDrawObject.Size.Width)
                                    {
                                        nearDrawObject4 = drawObjects[i];
                                        insertTime = drawObjects[i].X;
                                        drawObjects[i].X = activeDrawObject.X + activeDrawObject.Size.Width;
                                        drawObjects[i].Time = PixToTime(drawObjects[i].X);
                                        moveDuration = drawObjects[i].X - insertTime;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            else if (nearDrawObject2 != null)
            {
                if (leftInsert)
                {
                    insertTime = nearDrawObject2.X;
                    moveDuration = activeDrawObject.X + activeDrawObject.Size.Width - insertTime;
                    for (int i = 0; i < drawObjects.Count; i++)
                    {
                        if (drawObjects[i].id != activeDrawObject.id)
                        {
                            if (drawObjects[i].X >= insertTime)
                            {
                                drawObjects[i].X = drawObjects[i].X + moveDuration;
                                drawObjects[i].Time = PixToTime(drawObjects[i].X);
                            }
                        }
                    }
                }
                else
                {
                    activeDrawObject.X = nearDrawObject2.X + nearDrawObject2.Size.Width;
                    activeDrawObject.Time = PixToTime(activeDrawObject.X);
                    DrawObject nearDrawObject5 = null;
                    for (int i = 0; i < drawObjects.Count; i++)
                    {
                        if (drawObjects[i].id != activeDrawObject.id)
                        {
                            if (nearDrawObject5 != null)
                            {
                                drawObjects[i].X = drawObjects[i].X + moveDuration;
                                drawObjects[i].Time = PixToTime(drawObjects[i].X);
                            }

                            if (nearDrawObject5 == null)
                            {
                                if (drawObjects[i].X >= activeDrawObject.X)
                                {
                                    if (drawObjects[i].X <= activeDrawObject.X + activeDrawObject.Size.Width)
                                    {
                                        nearDrawObject5 = drawObjects[i];
                                        insertTime = drawObjects[i].X;
                                        drawObjects[i].X = activeDrawObject.X + activeDrawObject.Size.Width;
                                        drawObjects[i].Time = PixToTime(drawObjects[i].X);
                                        moveDuration = drawObjects[i].X - insertTime;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            else if (nearDrawObject3 != null)
            {
                // Contained neighbour: it is pushed to the active item's end, and items after it
                // in list order move by the same distance.
                DrawObject nearDrawObject6 = null;
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    if (drawObjects[i].id != activeDrawObject.id)
                    {
                        if (nearDrawObject6 != null)
                        {
                            drawObjects[i].X = drawObjects[i].X + moveDuration;
                            drawObjects[i].Time = PixToTime(drawObjects[i].X);
                        }

                        if (nearDrawObject3.id == drawObjects[i].id)
                        {
                            nearDrawObject6 = drawObjects[i];
                            insertTime = drawObjects[i].X;
                            drawObjects[i].X = activeDrawObject.X + activeDrawObject.Size.Width;
                            drawObjects[i].Time = PixToTime(drawObjects[i].X);
                            moveDuration = drawObjects[i].X - insertTime;
                        }


                    }
                }
            }


            if (drawLDrawObject != null)
            {
                drawLDrawObject.X = activeDrawObject.X;
                drawLDrawObject.Time = PixToTime(drawLDrawObject.X);
            }

            if (drawRDrawObject != null)
            {
                drawRDrawObject.X = activeDrawObject.X + activeDrawObject.Size.Width;
                drawRDrawObject.Time = PixToTime(drawRDrawObject.X);
            }

            if (activeDrawObject != null)
            {
                WeakReferenceMessenger.Default.Send(((PlayItemControl)activeDrawObject.element), MessageToken.UpdatePropertyPage);
            }

            // The list is sorted before the trim, so later code reads items in comparer order.
            drawObjects.Sort(new DrawObjectComparer());
            CutOutRangeDrawObject();

        }

        /// <summary>
        /// Commit step after most edits. RePutDrawObject repacks and trims; then, if an item is
        /// active, the property page optionally gets UpdatePropertyPageMove and the trim runs
        /// again.
        /// </summary>
        void PutDrawObject2(bool sendUpdatePropertyPage = true)
        {
            RePutDrawObject();

            if (activeDrawObject != null)
            {
                if (sendUpdatePropertyPage)
                {
                    WeakReferenceMessenger.Default.Send(((PlayItemControl)activeDrawObject.element), MessageToken.UpdatePropertyPageMove);
                }

                CutOutRangeDrawObject();

            }
        }

        /// <summary>
        /// Shifts items around the drop tip according to the drag direction, using each item's
        /// midpoint. Moving left, items whose midpoint is later than the tip's start move later by
        /// the tip's duration. Moving right, items whose midpoint is earlier than the tip's end
        /// move earlier by that duration. For example, moving left with a 50 s tip at 120 s, an
        /// item at 100 s lasting 100 s (midpoint 150) moves to 150 s.
        /// </summary>
        void TipsPutDrawObject()
        {
            if (moveIsLeft)
            {
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    if (drawObjects[i] != tipsDrawObject)
                    {
                        if (drawObjects[i].Time + drawObjects[i].Duration * 0.5 > tipsDrawObject.Time)
                        {
                            drawObjects[i].Time = drawObjects[i].Time + tipsDrawObject.Duration;
                            drawObjects[i].X = TimeToPix(drawObjects[i].Time);
                        }

                    }
                }
            }
            else
            {
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    if (drawObjects[i] != tipsDrawObject)
                    {
                        if (drawObjects[i].Time + drawObjects[i].Duration * 0.5 < tipsDrawObject.Time + tipsDrawObject.Duration)
                        {
                            drawObjects[i].Time = drawObjects[i].Time - tipsDrawObject.Duration;
                            drawObjects[i].X = TimeToPix(drawObjects[i].Time);
                        }

                    }
                }
            }

            // The repack overwrites every Time, so these shifts matter only through the order the
            // comparer derives from them. No trim is done while the tip is in the list.
            RePutDrawObject(false);

        }

        /// <summary>
        /// Lays items end to end from 0 in comparer order, overwriting every Time and X, so gaps
        /// and overlaps disappear. For example, durations 30, 45 and 20 give start times 0, 30 and
        /// 75. The selection handles follow the selected item, and isCut false skips the trim.
        /// </summary>
        void RePutDrawObject(bool isCut = true)
        {
            drawObjects.Sort(new DrawObjectComparer());
            double moveTime = 0;
            for (int i = 0; i < drawObjects.Count; i++)
            {
                drawObjects[i].Time = moveTime;
                drawObjects[i].X = TimeToPix(drawObjects[i].Time);
                moveTime = drawObjects[i].Time + drawObjects[i].Duration;
                UpdateActiveDrawObjectLR(drawObjects[i]);
            }
            if (isCut)
            {
                CutOutRangeDrawObject();
            }

        }

        /// <summary>
        /// Enforces the end of the timeline. Items starting at or after 36000 s are dropped, and
        /// items running past it are shortened to end there. Removed items are collected first and
        /// taken out after the scan, so the indexed loop is not disturbed.
        /// </summary>
        void CutOutRangeDrawObject()
        {
            List<DrawObject> removes = new();
            for (int i = 0; i < drawObjects.Count; i++)
            {
                if (drawObjects[i].Time >= endValue)
                {
                    removes.Add(drawObjects[i]);
                }

                // Trim example: Time 35900 with Duration 200 ends at 36100, so Duration becomes
                // 100 s, about 3.2 px wide at zoom 1. A resulting width of 0 or less removes the
                // item instead.
                if ((drawObjects[i].Time + drawObjects[i].Duration) >= endValue)
                {
                    double subD = (drawObjects[i].Time + drawObjects[i].Duration) - endValue;
                    drawObjects[i].Duration = drawObjects[i].Duration - subD;
                    double subS = DurationToPixs(drawObjects[i].Duration);
                    if (subS <= 0)
                    {
                        removes.Add(drawObjects[i]);
                    }
                    else
                    {
                        drawObjects[i].Size = new Size(subS, drawObjects[i].Size.Height);


                        // If the trimmed item is selected, the right handle moves to its new end.
                        if (drawObjects[i] == selectedDrawObject)
                        {
                            drawRDrawObject.X = drawObjects[i].X + drawObjects[i].Size.Width;
                            drawRDrawObject.Time = PixToTime(drawRDrawObject.X);
                        }
                    }
                }
            }

            // Each removed item leaves the list, the canvas and the time axis. If it was selected,
            // the selection is cleared and both handles are hidden.
            for (int i = 0; i < removes.Count; i++)
            {
                if (removes[i] == selectedDrawObject)
                {

                    selectedDrawObject = null;
                    drawRDrawObject.element.Visibility = Visibility.Hidden;
                    drawLDrawObject.element.Visibility = Visibility.Hidden;

                }
                drawObjects.Remove(removes[i]);
                Children.Remove(removes[i].element);
                timeAxis.RemoveChildren((PlayItemControl)removes[i].element);
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name. Nothing happens unless it is the
        /// selected item; in that case both handles move to its edges and the right handle is
        /// shown.
        /// </summary>
        void UpdateActiveDrawObjectLR(DrawObject activeDrawObject)
        {
            if (selectedDrawObject == activeDrawObject)
            {
                if (drawLDrawObject != null)
                {
                    drawLDrawObject.X = activeDrawObject.X;
                    drawLDrawObject.Time = PixToTime(drawLDrawObject.X);

                }

                if (drawRDrawObject != null)
                {
                    drawRDrawObject.X = activeDrawObject.X + activeDrawObject.Size.Width;
                    drawRDrawObject.Time = PixToTime(drawRDrawObject.X);
                    drawRDrawObject.element.Visibility = Visibility.Visible;
                }
            }
        }



        /// <summary>
        /// Recomputes every item's X and width from Time and Duration at the current coodWidth.
        /// OnRender calls this, so a zoom change rescales the items on the next redraw.
        /// </summary>
        void ReCalcDrawObject()
        {
            for (int i = 0; i < drawObjects.Count; i++)
            {
                drawObjects[i].X = TimeToPix(drawObjects[i].Time);
                drawObjects[i].Size = new Size(DurationToPixs(drawObjects[i].Duration), drawObjects[i].Size.Height);
            }
        }

        /// <summary>
        /// Searches for a tick count whose spacing, coodWidth / count, lies between 6 and 12 px.
        /// Candidates are the baseline doubled, then 140.625, then repeated doubling, for 15 tries.
        /// At zoom 2 (coodWidth 2320) that gives 140 → 16.6 px, 140.625 → 16.5 px, and 281.25 →
        /// 8.25 px, which is accepted. If nothing fits, the last candidate is returned.
        /// </summary>
        double FindNearest()
        {
            double value = startTimePointCount;
            for (int i = 0; i < 15; i++)
            {
                if (i == 1)
                {
                    value = 140.625;
                }
                else
                {
                    value = value * 2;
                }

                double nearestTimePix = coodWidth / value;
                if (nearestTimePix >= minTimePix && nearestTimePix <= maxTimePix)
                {
                    return value;
                }
            }
            return value;
        }

        /// <summary>
        /// Applies an absolute zoom factor by resizing coodWidth and Width and rebuilding the ticks
        /// when their spacing leaves 6 to 12 px. At factor 2, coodWidth becomes 2320 and Width
        /// 2380. The spacing 2320 / 70 ≈ 33 px is too wide, so FindNearest gives 281.25 ticks 128 s
        /// apart. Items rescale on the next render.
        /// </summary>
        void ZoomView(double factor)
        {
            zoomRate = factor;
            coodWidth = startCoodWidth * zoomRate;
            Width = coodWidth + margin * 2;
            // This local hides the field. Spacing is measured with the current tick count, before
            // any rebuild.
            double timePix = coodWidth / timePointCount;
            if (shadowSp != null)
            {
                shadowSp.Width = Width;
                SetLeft(shadowSp, 0);
            }
            if (timePix > maxTimePix)
            {
                timePoints.Clear();
                timePointCount = FindNearest();
                unit = (endValue - startValue) / timePointCount;
                for (int i = 0; i <= timePointCount; i++)
                {
                    timePoints.Add(new TimePoint(unit * i, i));
                }
            }
            else if (timePix < minTimePix)
            {
                timePoints.Clear();
                timePointCount = FindNearest();
                unit = (endValue - startValue) / timePointCount;
                for (int i = 0; i <= timePointCount; i++)
                {
                    timePoints.Add(new TimePoint(unit * i, i));
                }
            }
            // At zoom 1 or below, the baseline tick count is restored, even if a branch above has
            // just rebuilt the ticks.
            if (factor <= 1)
            {
                timePoints.Clear();
                timePointCount = startTimePointCount;
                unit = (endValue - startValue) / timePointCount;
                for (int i = 0; i <= timePointCount; i++)
                {
                    timePoints.Add(new TimePoint(unit * i, i));
                }
            }
        }

        /// <summary>
        /// Zooms while keeping the cursor at the same screen X. It records the cursor's on-screen
        /// X, zooms, then scrolls so the cursor lands there again. For example, a cursor at 3600 s
        /// sits at 146 px at zoom 1 and offset 0; at zoom 2 it is at canvas X 262, so the view
        /// scrolls to 116. Nothing happens when disabled or without a scroll viewer.
        /// </summary>
        public void ZoomViewByPoint(double factor)
        {
            if (!IsEnabled)
            {
                return;
            }

            if (scrollViewer == null)
            {
                return;
            }
            double t = 0;
            if (cursorDrawObject != null)
            {
                t = cursorDrawObject.Time;
            }
            double x1 = TimeToPix(t) - scrollViewer.HorizontalOffset;
            ZoomView(factor);
            double x2 = TimeToPix(t);
            scrollViewer.ScrollToHorizontalOffset(x2 - x1);
        }

        public double GetZoomRate()
        {
            return zoomRate;
        }

        /// <summary>
        /// Copies start and duration from the control's view model into its DrawObject. X and width
        /// follow on the next render through ReCalcDrawObject, and only the first matching entry is
        /// updated.
        /// </summary>
        public void UpdatePlayContent(PlayItemControl control)
        {
            for (int i = 0; i < drawObjects.Count; i++)
            {
                if (drawObjects[i].element == control)
                {
                    drawObjects[i].Time = control.ViewModel.PlayBackStaTime;
                    drawObjects[i].Duration = control.ViewModel.Duration;
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the selection handles and detaches them from their item. A later right-handle drag
        /// then sees a null controlObj and skips the resize branch.
        /// </summary>
        public void DisableLRDrawObject()
        {
            if (drawLDrawObject != null)
            {
                drawLDrawObject.element.Visibility = Visibility.Hidden;
                drawLDrawObject.controlObj = null;
            }
            if (drawRDrawObject != null)
            {
                drawRDrawObject.element.Visibility = Visibility.Hidden;
                drawRDrawObject.controlObj = null;
            }
        }

        /// <summary>
        /// Empties the timeline. It closes the property page, clears the active and selected items,
        /// rewinds the cursor to 0 and hides all handles. Each item's element is removed from the
        /// canvas before the list is cleared, while the chrome objects stay on the canvas.
        /// </summary>
        public void ClearPlayContent()
        {
            WeakReferenceMessenger.Default.Send("ShowPropertyPage", MessageToken.HidePropertyPage);
            activeDrawObject = null;
            selectedDrawObject = null;
            if (cursorDrawObject != null)
            {
                cursorDrawObject.Time = 0;
            }
            DisableLRDrawObject();
            if (drawObjects != null)
            {
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    PlayItemControl c = drawObjects[i].element as PlayItemControl;
                    if (c != null)
                    {
                        c.IsShow = false;
                    }
                    Children.Remove(drawObjects[i].element);
                }
                drawObjects.Clear();
            }

            if (drawLHoverDrawObject != null && drawLHoverDrawObject.element != null)
            {
                drawLHoverDrawObject.element.Visibility = Visibility.Hidden;
            }

            if (drawRHoverDrawObject != null && drawRHoverDrawObject.element != null)
            {
                drawRHoverDrawObject.element.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Public entry point for a full repack with a property-page move notification.
        /// </summary>
        public void UpdateTimeLine()
        {
            PutDrawObject2();

        }

        /// <summary>
        /// Adds an item at exactly the start time in its view model, without repacking or trimming,
        /// so it may overlap others until the next commit. MaxDuration comes from DefaultDuration.
        /// If the control is already flagged selected, it becomes the focused item and the property
        /// page is refreshed and shown.
        /// </summary>
        public void AddPlayContent(double y, double height, FrameworkElement element)
        {
            PlayItemControl pControl = (PlayItemControl)element;
            DrawObject drawObject = new DrawObject();

            drawObject.playItemInformation = pControl.ViewModel;
            drawObject.Time = drawObject.playItemInformation.PlayBackStaTime;
            drawObject.Duration = drawObject.playItemInformation.Duration;
            drawObject.MaxDuration = drawObject.playItemInformation.DefaultDuration;
            drawObject.element = element;
            Children.Add(drawObject.element);
            drawObject.Y = y;

            drawObject.X = TimeToPix(drawObject.Time);
            drawObject.Size = new Size(DurationToPixs(drawObject.Duration), height);
            drawObjects.Add(drawObject);

            if (pControl.IsSelected)
            {
                FoucsDrawObject(drawObject);

                WeakReferenceMessenger.Default.Send(((PlayItemControl)drawObject.element), MessageToken.UpdatePropertyPage);
                WeakReferenceMessenger.Default.Send("ShowPropertyPage", MessageToken.ShowPropertyPage);
            }

        }

        public void AddPlayContentAuto(double y, double height, FrameworkElement element, bool isEnd = true)
        {
            PlayItemControl pControl = (PlayItemControl)element;
            DrawObject drawObject = new DrawObject();

            drawObject.playItemInformation = pControl.ViewModel;
            drawObject.Time = drawObject.playItemInformation.PlayBackStaTime;
            drawObject.Duration = drawObject.playItemInformation.Duration;
            drawObject.element = element;
            drawObject.MaxDuration = drawObject.playItemInformation.DefaultDuration;
            Children.Add(drawObject.element);
            drawObject.Y = y;

            drawObject.X = TimeToPix(drawObject.Time);
            drawObject.Size = new Size(DurationToPixs(drawObject.Duration), height);

            // Appends after the current last item in comparer order. For example, a last item at
            // 120 s lasting 30 s puts the new one at 150 s, whatever its view model said.
            if (isEnd)
            {
                if (drawObjects.Count > 0)
                {
                    drawObjects.Sort(new DrawObjectComparer());
                    drawObject.Time = drawObjects[drawObjects.Count - 1].Time + drawObjects[drawObjects.Count - 1].Duration;
                    drawObject.X = TimeToPix(drawObject.Time);
                }

                drawObjects.Add(drawObject);
            }
            else
            {
                // Otherwise the item joins the list and a full repack places it by comparer order.
                drawObjects.Add(drawObject);
                PutDrawObject2();
            }

            if (pControl.IsSelected)
            {
                FoucsDrawObject(drawObject);

                WeakReferenceMessenger.Default.Send(((PlayItemControl)drawObject.element), MessageToken.UpdatePropertyPage);
                WeakReferenceMessenger.Default.Send("ShowPropertyPage", MessageToken.ShowPropertyPage);
            }


        }

        /// <summary>
        /// Completes an external drop where the tip was. The tip is taken out of the list first, so
        /// it no longer takes a slot. The new item starts at the tip's time, and a repack closes
        /// the remaining gaps. The first item dropped onto an empty timeline also triggers
        /// FitMediaScreen.
        /// </summary>
        public void AddPlayContentDrop(double y, double height, FrameworkElement element, bool isEnd = true)
        {

            _ = drawObjects.Remove(tipsDrawObject);

            PlayItemControl pControl = (PlayItemControl)element;
            DrawObject drawObject = new DrawObject();

            drawObject.playItemInformation = pControl.ViewModel;
            // The (long) casts truncate: a tip at 95.8 s gives a start of 95 s.
            drawObject.Time = (long)tipsDrawObject.Time;
            drawObject.Duration = drawObject.playItemInformation.Duration;
            drawObject.element = element;
            drawObject.MaxDuration = (long)drawObject.playItemInformation.DefaultDuration;
            Children.Add(drawObject.element);
            drawObjects.Add(drawObject);
            drawObject.Y = y;

            drawObject.X = TimeToPix(drawObject.Time);
            // The width is computed from the truncated duration, while Duration itself keeps any
            // fraction.
            drawObject.Size = new Size(DurationToPixs((long)drawObject.Duration), height);


            tipsDrawObject.element.Visibility = Visibility.Hidden;
            RePutDrawObject();

            if (drawObjects.Count == 1)
            {
                FitMediaScreen();
            }

            if (selectedDrawObject != null)
            {
                WeakReferenceMessenger.Default.Send(((PlayItemControl)selectedDrawObject.element), MessageToken.UpdatePropertyPage);
            }
            // Ends the drag state, so hover highlighting resumes.
            isDraging = false;



        }

        /// <summary>
        /// Expects the Loaded handler to have created the cursor.
        /// </summary>
        public void CursorToViewCenter()
        {
            TimeToViewCenter(cursorDrawObject.Time);
        }

        /// <summary>
        /// Scrolls so the time's X sits mid-viewport. For example, X 2000 in a 1190 px wide viewer
        /// scrolls to 1405.
        /// </summary>
        public void TimeToViewCenter(double time)
        {
            double x = TimeToPix(time);
            scrollViewer.ScrollToHorizontalOffset(x - scrollViewer.ActualWidth * 0.5);
        }

        /// <summary>
        /// Matches the canvas height to the view and keeps it as the new start height; the width
        /// stays zoom-driven. The hint is recentred only while shown, the cursor stretches to the
        /// new height, and a redraw is requested.
        /// </summary>
        public void UpdateViewSize(Size size)
        {
            if (isShowHintText)
            {
                SetLeft(hintText, ((size.Width - hintText.Width) / 2));
                SetTop(hintText, ((size.Height - hintText.Height - timeAxisHeight) / 2) + timeAxisHeight);
            }

            Height = startViewHeight = size.Height;
            cursorDrawObject.Size = new Size(cursorDrawObject.Size.Width, Height);
            InvalidateVisual();
        }

        /// <summary>
        /// Requests a redraw after scrolling, so OnRender recomputes the visible band and draws the
        /// ticks and labels now in view.
        /// </summary>
        public void ScrollView()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Unlocks editing: with isPauseStatus true, items and handles can again be grabbed and
        /// hovered.
        /// </summary>
        public void HideShadowSp()
        {
            if (!isInitialized)
            {
                return;
            }

            isPauseStatus = true;
            shadowSp.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Locks editing and shows the shadow. With isPauseStatus false, OnMouseDown accepts only
        /// the cursor and hover highlighting stops. Z 80 is reapplied each time the shadow is
        /// shown.
        /// </summary>
        public void ShowShadowSp()
        {
            if (!isInitialized)
            {
                return;
            }

            SetZIndex(shadowSp, 80);
            isPauseStatus = false;
            shadowSp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the empty-timeline hint and stops UpdateViewSize from repositioning it.
        /// </summary>
        public void HideHintText()
        {
            if (!isInitialized)
            {
                return;
            }

            hintText.Visibility = Visibility.Collapsed;
            isShowHintText = false;
        }

        /// <summary>
        /// Shows the hint; UpdateViewSize keeps it centred from then on.
        /// </summary>
        public void ShowHintText()
        {
            if (!isInitialized)
            {
                return;
            }

            hintText.Visibility = Visibility.Visible;
            isShowHintText = true;
        }

        /// <summary>
        /// Splits fractional hours into truncated parts. For example, 2.25 h gives 2 h, 15 min and
        /// 0 s, formatted as 02:15:00.
        /// </summary>
        static string HoursToHMS(double hours)
        {
            int totalHours = (int)hours;
            int totalMinutes = (int)((hours - totalHours) * 60);
            int totalSeconds = (int)(((hours - totalHours) * 60 - totalMinutes) * 60);

            return $"{totalHours:00}:{totalMinutes:00}:{totalSeconds:00}";
        }
        /// <summary>
        /// Uses integer arithmetic. For example, 3725 s gives 3725 / 3600 = 1 h, (3725 % 3600) / 60
        /// = 2 min and 3725 % 60 = 5 s, formatted as 01:02:05. The floor calls act on values that
        /// are already whole.
        /// </summary>
        static string SecondToHMS(int totalSeconds)
        {
            int totalHours = (int)(Math.Floor((float)(totalSeconds / 3600)));
            int totalMinutes = (int)(Math.Floor((float)((totalSeconds % 3600) / 60)));
            int totalSeconds2 = (int)(Math.Floor((float)((totalSeconds % 60))));

            return $"{totalHours:00}:{totalMinutes:00}:{totalSeconds2:00}";
        }

        /// <summary>
        /// Compares the items with the snapshot from the last mouse down, position by position. A
        /// count difference, a different id at the same index, or a Time or Duration shift above
        /// 0.9 s reports a change. Before any mouse down the snapshot is empty, so any item counts
        /// as a change.
        /// </summary>
        public bool CompareMediaIsChangeStatus()
        {
            bool isChange = false;
            if (drawObjects.Count != prevDrawObjectMessages.Count)
            {
                isChange = true;
            }
            else
            {
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    DrawObject d1 = drawObjects[i];
                    DrawObjectMessage d2 = prevDrawObjectMessages[i];
                    if (d1.id != d2.id)
                    {
                        isChange = true;
                        break;
                    }
                    if (Math.Abs(d1.Time - d2.Time) > 0.9)
                    {
                        isChange = true;
                        break;
                    }
                    if (Math.Abs(d1.Duration - d2.Duration) > 0.9)
                    {
                        isChange = true;
                        break;
                    }
                }

            }
            return isChange;
        }

        /// <summary>
        /// Ends a gesture. It commits item or handle edits, reports the cursor release, releases
        /// the mouse capture, hides the guide line and clears the active object.
        /// </summary>
        public void OnMouseUp()
        {

            if (!IsEnabled)
            {
                return;
            }
            isMouseDown = false;
            // A released item is committed through a full repack, so its drop position matters
            // only through the resulting order.
            if (activeDrawObject != null && activeDrawObject != cursorDrawObject && activeDrawObject != drawLDrawObject && activeDrawObject != drawRDrawObject)
            {
                PutDrawObject2();
            }
            else if (activeDrawObject == drawLDrawObject || activeDrawObject == drawRDrawObject)
            {
                // Both handles share one controlObj, so reading it from the left handle covers a
                // drag of either handle.
                activeDrawObject = drawLDrawObject.controlObj;
                PutDrawObject2();
            }

            if (activeDrawObject == cursorDrawObject)
            {
                if (CursorUpEvent != null) CursorUpEvent(cursorDrawObject.Time);
            }
            // Capture was taken on the scroll viewer in OnMouseDown only when something was
            // active.
            if (activeDrawObject != null)
            {
                scrollViewer.ReleaseMouseCapture();
            }

            arrowLineDrawObject.element.Visibility = Visibility.Hidden;
            activeDrawObject = null;

            // Large sentinel: the next OnDragOver at any X below 10000 counts as a movement and
            // reads as leftward.
            prevMouseX = 10000;
        }

        /// <summary>
        /// Has two modes. With the button down, it drags the active object. Otherwise, while
        /// editing is allowed and no external drag is in progress, it updates hover highlighting.
        /// </summary>
        public void OnMouseMove(Point point)
        {

            if (!IsEnabled)
            {
                return;
            }
            if (isMouseDown && activeDrawObject != null)
            {
                point = ScrollViewerToViewPos(point);
                moveIsLeft = point.X - prevMouseX < 0;
                prevMouseX = point.X;

                Point mp = (Point)(point - sMousePoint);
                double vstartValue = startValue;
                double vendValue = endValue;
                // The candidate X is the object's SPoint.X plus the pointer's offset since mouse
                // down. It is then limited to the pixel range of 0 to 36000 s.
                double adX = activeDrawObject.SPoint.X + mp.X;
                double adT = PixToTime(adX);
                double destX = adX;
                if (adT <= vstartValue)
                {
                    destX = TimeToPix(vstartValue);
                }
                else if (adT >= vendValue)
                {
                    destX = TimeToPix(vendValue);
                }
                // While editing, the left handle's X is pinned to its SPoint.X rather than
                // following the pointer.
                if (activeDrawObject == drawLDrawObject && isPauseStatus)
                {
                    destX = activeDrawObject.SPoint.X;
                }

                // Right-handle limits, measured from the left handle. Video items last at least 10
                // s and at most MaxDuration, which is set from DefaultDuration when the item is
                // added; the Featur type only has the 10 s minimum. At zoom 1, 10 s is about 0.32
                // px.
                if (activeDrawObject == drawRDrawObject && activeDrawObject.controlObj != null && isPauseStatus)
                {
                    if (activeDrawObject.controlObj.playItemInformation.ContentsType == ContentsTypes.Video)
                    {
                        if (destX <= drawLDrawObject.X + DurationToPixs(10))
                        {
                            destX = drawLDrawObject.X + DurationToPixs(10);
                        }
                        else if (destX >= drawLDrawObject.X + DurationToPixs(activeDrawObject.controlObj.MaxDuration))
                        {
                            destX = drawLDrawObject.X + DurationToPixs(activeDrawObject.controlObj.MaxDuration);
                        }
                    }
                    if (activeDrawObject.controlObj.playItemInformation.ContentsType == ContentsTypes.Featur)
                    {
                        if (destX <= drawLDrawObject.X + DurationToPixs(10))
                        {
                            destX = drawLDrawObject.X + DurationToPixs(10);
                        }
                    }

                    // Snaps the end to a whole second. The 1e-08 nudge keeps a value like
                    // 29.9999999995 from truncating to 29.
                    double destT = PixToTime(destX);
                    destT = destT + 1e-08;
                    destT = (long)destT;
                    destX = TimeToPix(destT);
                }

                activeDrawObject.X = destX;
                activeDrawObject.Time = PixToTime(activeDrawObject.X);

                // Dragging an item moves only the item and its handles, and the property page
                // follows live. Neighbours are not touched until OnMouseUp repacks.
                if (activeDrawObject != cursorDrawObject && activeDrawObject != drawLDrawObject && activeDrawObject != drawRDrawObject && isPauseStatus)
                {
                    if (drawLDrawObject != null)
                    {
                        drawLDrawObject.X = activeDrawObject.X;
                        drawLDrawObject.Time = activeDrawObject.Time;
                    }

                    if (drawRDrawObject != null)
                    {
                        drawRDrawObject.X = activeDrawObject.X + activeDrawObject.Size.Width;
                        drawRDrawObject.Time = activeDrawObject.Time + activeDrawObject.Duration;
                    }

                    WeakReferenceMessenger.Default.Send(((PlayItemControl)activeDrawObject.element), MessageToken.UpdatePropertyPageMove);
                    WeakReferenceMessenger.Default.Send("ShowPropertyPage", MessageToken.ShowPropertyPage);
                    return;
                }
                else if (activeDrawObject == drawLDrawObject && isPauseStatus)
                {
                    // The item takes the left handle's position, and its width and duration are
                    // recomputed from the gap to the right handle.
                    drawLDrawObject.controlObj.X = activeDrawObject.X;
                    drawLDrawObject.controlObj.Time = activeDrawObject.Time;
                    drawLDrawObject.controlObj.Size = new Size(drawRDrawObject.X - drawLDrawObject.X, drawLDrawObject.controlObj.Size.Height);
                    drawLDrawObject.controlObj.Duration = PixsToDuration(drawLDrawObject.controlObj.Size.Width);

                    return;
                }
                else if (activeDrawObject == drawRDrawObject && drawRDrawObject.controlObj != null && isPauseStatus)
                {
                    // Resizes the item from the left handle to the right handle, with the duration
                    // taken from the difference of the handle times. The guide line is drawn at
                    // the handle's X, from Y 5 down to the handle.
                    drawRDrawObject.controlObj.Size = new Size(drawRDrawObject.X - drawLDrawObject.X, drawRDrawObject.controlObj.Size.Height);
                    drawRDrawObject.controlObj.Duration = drawRDrawObject.Time - drawLDrawObject.Time + 2e-14;
                    arrowLineDrawObject.element.Visibility = Visibility.Visible;
                    arrowLineDrawObject.Y = 5;
                    arrowLineDrawObject.X = activeDrawObject.X;
                    arrowLineDrawObject.Size = new Size(arrowLineDrawObject.Size.Width, drawRDrawObject.Y - 5);
                    if (selectedDrawObject != null)
                    {
                        if (selectedDrawObject.playItemInformation != null)
                        {
                            WeakReferenceMessenger.Default.Send(((PlayItemControl)selectedDrawObject.element), MessageToken.UpdatePropertyPageMove);
                        }
                    }

                    WeakReferenceMessenger.Default.Send("ShowPropertyPage", MessageToken.ShowPropertyPage);
                    return;
                }

                else if (activeDrawObject == cursorDrawObject)
                {
                    // The time axis receives adT, which PixToTime has already clamped. The host
                    // callback receives the cursor's stored Time.
                    timeAxis.CurrentCursorTime = TimeSpan.FromSeconds(adT);
                    if (CursorMoveEvent != null) CursorMoveEvent(cursorDrawObject.Time);
                }

            }
            else
            {
                if (!isDraging && isPauseStatus)
                {
                    // Hover pass over the unselected items. A hit item shows the hover handles at
                    // its bottom corners, and missed items lose their highlight. When several
                    // items are hit, the hover handles end on the last one in list order.
                    point = ScrollViewerToViewPos(point);
                    bool isHit = false;
                    for (int i = 0; i < drawObjects.Count; i++)
                    {
                        PlayItemControl pControl = drawObjects[i].element as PlayItemControl;
                        try
                        {
                            if (pControl != null)
                            {
                                if (pControl.IsSelected)
                                {
                                    continue;
                                }

                                if (drawObjects[i].IsHit(point))
                                {
                                    pControl.IsShow = true;
                                    pControl.CustomColor = CustomColorValue.Default;
                                    drawLHoverDrawObject.X = drawObjects[i].X;
                                    drawLHoverDrawObject.Y = drawObjects[i].Y + drawObjects[i].Size.Height;
                                    drawLHoverDrawObject.Time = PixToTime(drawLHoverDrawObject.X);
                                    drawRHoverDrawObject.X = drawObjects[i].X + drawObjects[i].Size.Width;
                                    drawRHoverDrawObject.Y = drawObjects[i].Y + drawObjects[i].Size.Height;
                                    drawRHoverDrawObject.Time = PixToTime(drawRHoverDrawObject.X);

                                    drawRHoverDrawObject.element.Visibility = Visibility.Visible;
                                    isHit = true;

                                    continue;
                                }
                                else
                                {
                                    pControl.IsShow = false;
                                }
                            }
                            else
                            {
                                // An entry that is not a PlayItemControl is logged and skipped, so
                                // the pass continues.
                                throw new InvalidOperationException("PlayListTimeLine.cs OnMouseMove c is null");
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                    }

                    // With no hit, both hover handles are hidden.
                    if (!isHit)
                    {
                        drawLHoverDrawObject.element.Visibility = Visibility.Hidden;
                        drawRHoverDrawObject.element.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses what the gesture will move, in priority order: the cursor (IsHit with 20 as its
        /// second argument), then the left and right selection handles, then the first item under
        /// the pointer. Only the cursor check works while editing is locked.
        /// </summary>
        public void OnMouseDown(Point point)
        {
            if (!IsEnabled)
            {
                return;
            }

            isMouseDown = true;
            prevMouseX = point.X;
            activeDrawObject = null;

            point = ScrollViewerToViewPos(point);
            sMousePoint = point;

            if (prevDrawObjectMessages.Count > 0)
            {
                prevDrawObjectMessages.Clear();
            }

            if (cursorDrawObject.IsHit(point, 20))
            {
                activeDrawObject = cursorDrawObject;
            }
            else if (drawLDrawObject.IsHit(point) && isPauseStatus)
            {
                activeDrawObject = drawLDrawObject;
            }
            else if (drawRDrawObject.IsHit(point) && isPauseStatus)
            {
                activeDrawObject = drawRDrawObject;
            }
            else if (isPauseStatus)
            {
                for (int i = 0; i < drawObjects.Count; i++)
                {
                    if (drawObjects[i].IsHit(point))
                    {
                        activeDrawObject = drawObjects[i];
                        selectedDrawObject = drawObjects[i];
                        SelectPlayItemChange?.Invoke((PlayItemControl)drawObjects[i].element, drawObjects[i].playItemInformation);
                        break;
                    }
                }
                // This runs even when no item was hit; it then passes null, which clears the
                // selection and closes the property page.
                FoucsDrawObject(activeDrawObject);
            }

            // Capturing on the scroll viewer keeps move and up events arriving after the pointer
            // leaves it mid-drag. Focus is taken only while editing.
            if (activeDrawObject != null)
            {
                if(isPauseStatus && !scrollViewer.IsFocused)
                {
                    scrollViewer.Focus();
                }
                scrollViewer.CaptureMouse();
            }

            if (activeDrawObject == cursorDrawObject)
            {
                if (CursorDownEvent != null) CursorDownEvent(cursorDrawObject.Time);
            }

            // Snapshot for CompareMediaIsChangeStatus, taken in the current list order after any
            // selection change.
            for (int i = 0; i < drawObjects.Count; i++)
            {
                DrawObjectMessage d = new DrawObjectMessage();
                d.id = drawObjects[i].id;
                d.Time = drawObjects[i].Time;
                d.Duration = drawObjects[i].Duration;
                prevDrawObjectMessages.Add(d);
            }
        }

        /// <summary>
        /// Moves the drop tip under the pointer, but only after a move of more than 0.5 px. The tip
        /// takes the dragged duration as its width and Duration, then TipsPutDrawObject shifts
        /// neighbours and repacks without trimming.
        /// </summary>
        public void OnDragOver(Point point, double duration)
        {
            if (!IsEnabled)
            {
                return;
            }
            point = ScrollViewerToViewPos(point);
            moveIsLeft = point.X - prevMouseX < 0;
            if (Math.Abs(prevMouseX - point.X) > 0.5)
            {
                tipsDrawObject.X = point.X;
                tipsDrawObject.Y = 80;
                tipsDrawObject.Time = PixToTime(tipsDrawObject.Point.X);
                tipsDrawObject.Size = new Size(DurationToPixs(duration), 80);
                tipsDrawObject.Duration = duration;
                tipsDrawObject.MaxDuration = duration;
                TipsPutDrawObject();
            }
            prevMouseX = point.X;
        }

        /// <summary>
        /// Cancels an external drag: hides the tip, removes it from the list, and repacks to close
        /// the space it held.
        /// </summary>
        public void OnDragLeave()
        {
            if (!IsEnabled)
            {
                return;
            }
            tipsDrawObject.element.Visibility = Visibility.Hidden;
            _ = drawObjects.Remove(tipsDrawObject);
            RePutDrawObject();
            isDraging = false;
        }

        /// <summary>
        /// The tip joins drawObjects, so repacks reserve room for it until AddPlayContentDrop or
        /// OnDragLeave removes it.
        /// </summary>
        public void OnDragEnter()
        {
            if (!IsEnabled)
            {
                return;
            }
            isDraging = true;
            tipsDrawObject.element.Visibility = Visibility.Visible;
            drawObjects.Add(tipsDrawObject);
        }

        /// <summary>
        /// Moves the cursor programmatically and mirrors it to the time axis; the time is not
        /// clamped here. If the new X is outside the visible band, the view recentres on the
        /// cursor.
        /// </summary>
        public void SetCursorTime(double time)
        {
            if (!isInitialized)
            {
                return;
            }
            double x = TimeToPix(time);
            cursorDrawObject.X = x;
            cursorDrawObject.Time = time;
            timeAxis.CurrentCursorTime = TimeSpan.FromSeconds(time);

            Rect r = CalcViewContentNoOffset();
            if (cursorDrawObject.X < r.X || cursorDrawObject.X > r.X + r.Width)
            {
                CursorToViewCenter();
            }
        }

        public double GetCursorTime()
        {
            return cursorDrawObject.Time;
        }

        /// <summary>
        /// Returns the first item in list order whose span strictly contains the cursor time. For
        /// an item from 30 to 75 s, a cursor at exactly 30 or 75 matches nothing, while 30.5
        /// matches.
        /// </summary>
        public DrawObject GetCursorOverControl()
        {
            for (int i = 0; i < drawObjects.Count; i++)
            {
                if (cursorDrawObject.Time > drawObjects[i].Time && cursorDrawObject.Time < drawObjects[i].Time + drawObjects[i].Duration)
                {
                    return drawObjects[i];
                }
            }
            return null;
        }

        public DrawObject GetSelectedControl()
        {
            return selectedDrawObject;
        }

        /// <summary>
        /// Sets an item's start and duration and rebuilds its X and width at the current zoom. It
        /// refocuses only when the item is both selected and the handles' owner, so the handles
        /// move to its new edges.
        /// </summary>
        public void UpdateDrawObject(DrawObject drawObject, double startTime, double duration)
        {
            drawObject.Time = startTime;
            drawObject.Duration = duration;
            drawObject.X = TimeToPix(startTime);
            drawObject.Size = new Size(DurationToPixs(drawObject.Duration), drawObject.Size.Height);

            if (drawObject == selectedDrawObject && drawObject == drawLDrawObject.controlObj)
            {
                FoucsDrawObject(drawObject);
            }
        }

        /// <summary>
        /// Removes one item from the canvas and the list, clears the selection if it was selected,
        /// hides the handles and repacks. The repack starts from zero, so every later item shifts
        /// left by the removed duration.
        /// </summary>
        public void RemoveChildren(DrawObject drawObject)
        {

            Children.Remove(drawObject.element);
            _ = drawObjects.Remove(drawObject);
            if (selectedDrawObject == drawObject)
            {
                selectedDrawObject = null;
            }
            DisableLRDrawObject();
            PutDrawObject2();
        }

        /// <summary>
        /// Zooms so the items' span fits the viewer. The span runs from the first item's start to
        /// the last item's end in comparer order, measured in zoom-1 pixels. For example, 3600 s is
        /// 116 px, so a 1190 px viewer gives factor (1190 - 30) / 116 = 10. A zero span with a
        /// positive width gives an infinite factor, which the cap turns into 600.
        /// </summary>
        public void FitMediaScreen()
        {
            if (drawObjects.Count > 0 && isInitialized)
            {
                drawObjects.Sort(new DrawObjectComparer());
                double startTime = drawObjects[0].Time;
                double endTime = drawObjects[drawObjects.Count - 1].Time + drawObjects[drawObjects.Count - 1].Duration;
                double width = DurationToPixsN(endTime - startTime);
                double factor = (scrollViewer.ActualWidth - margin) / width;
                if (factor > 600)
                {
                    factor = 600;
                }
                ZoomView(factor);
                // Other views receive the factor as text through UpdateTimeScaleData.
                WeakReferenceMessenger.Default.Send(factor.ToString(), MessageToken.UpdateTimeScaleData);
                // Scrolls to a fixed 20 px offset.
                scrollViewer.ScrollToHorizontalOffset(20);

            }
        }
    }
}
