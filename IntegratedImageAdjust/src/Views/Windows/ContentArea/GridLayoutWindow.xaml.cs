/*
 * Shows a draggable crosshair on a canvas for each outline point of the view model's contents
 * outline object and reports where each one is moved. Once the window has loaded and the canvas
 * size is known, SetLayout turns each point's normalized center into a pixel square, and
 * DrawCursorSprite redraws every square. A left press picks the first crosshair whose test area
 * contains the pointer. While the button stays down, each mouse move shifts that crosshair by the
 * drag offset, stores its new normalized center back into the outline point, and sends it through
 * ContentAreaMsg.UpdateCursorCenterWpf. Cursor index i is built from outline point i, and the drag
 * writes back through that same index.
 */
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Windows.ContentArea
{
    /// <summary>
    /// GridLayoutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GridLayoutWindow : UiWindow, IDisposable
    {
        /// <summary>
        /// Public flag set to true by UiWindow_Closed; nothing here resets it.
        /// </summary>
        public bool IsClose = false;
        private GridLayoutWindowViewModel _vm;
        /// <summary>
        /// Side length, in canvas pixels, of the square each crosshair occupies.
        /// </summary>
        private double cursorSize = 15;
        /// <summary>
        /// Thickness in pixels of the horizontal and vertical bars drawn inside that square.
        /// </summary>
        private double cursorBold = 1.2;
        /// <summary>
        /// Canvas size captured on Loaded; used to scale normalized centers to pixels and back.
        /// </summary>
        private double width, height;
        private bool isMouseMove;
        private bool isMouseDown;
        /// <summary>
        /// Index in cursors of the crosshair being dragged, meaningful while isMouseDown is true.
        /// </summary>
        private int lIndex;
        private Point prevPoint;
        /// <summary>
        /// Pointer position at the press that started the drag.
        /// </summary>
        private Point sPoint;
        /// <summary>
        /// Top-left corner of the dragged square at the press; each move places the square at this
        /// corner plus the pointer's offset from sPoint.
        /// </summary>
        private Point sLPoint;
        private SolidColorBrush solidColor = new SolidColorBrush(Color.FromArgb(255, Convert.ToByte(0), Convert.ToByte(0), Convert.ToByte(200)));
        private SolidColorBrush solidColorSelect = new SolidColorBrush(Color.FromArgb(255, Convert.ToByte(255), Convert.ToByte(255), Convert.ToByte(0)));
        /// <summary>
        /// One entry per outline point, in the same order as the view model's list.
        /// </summary>
        private List<CursorSprite> cursors = new List<CursorSprite>();
        bool isMoveMsgBack = true;

        DispatcherTimer timer = new DispatcherTimer();
        public GridLayoutWindow()
        {
            // The view model becomes the DataContext before InitializeComponent, so bindings
            // resolve against it as soon as the XAML loads.
            _vm = new GridLayoutWindowViewModel();
            this.DataContext = _vm;
            InitializeComponent();
            this.Loaded += GridLayoutWindow_Loaded;

        }
        /// <summary>
        /// Repeats the drag step of canvas_MouseMove, but normalizes the square's top-left corner
        /// instead of its center and does not write the center back to the outline point.
        /// </summary>
        private void TimerTask_Tick(object? sender, EventArgs e)
        {
            if (isMouseDown)
            {

                Point position = Mouse.GetPosition(canvas);
                isMouseMove = prevPoint != position;
                prevPoint = position;

                
                isMoveMsgBack = false;
                isMouseMove = false;
                
                position.X = position.X - sPoint.X;
                position.Y = position.Y - sPoint.Y;
                cursors[lIndex].Rect.X = sLPoint.X + position.X;
                cursors[lIndex].Rect.Y = sLPoint.Y + position.Y;

                var msg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();

                IIAVector3 center = new IIAVector3(
                            (float)cursors[lIndex].Rect.X / (float)width
                        , (float)cursors[lIndex].Rect.Y / (float)height
                        , 0);

                msg.UpdateCursorCenterWpf(_vm.contentsOutlineObject.ObjId,
                                            lIndex,
                                            center);

                DrawCursorSprite();
            }
        }

        /// <summary>
        /// Hides the base Dispose; it deactivates the view model and detaches it from the window's
        /// bindings.
        /// </summary>
        public new void Dispose()
        {
            this._vm.IsActive = false;
            this.DataContext = null;

        }

        private void GridLayoutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth and ActualHeight only hold the laid-out size once the window has loaded;
            // if SetLayout ran while they were still 0, every square would start at (-7.5, -7.5).
            width = this.canvas.ActualWidth;
            height = this.canvas.ActualHeight;
            Initialize();

        }

        private void Initialize()
        {
            var outlinePoints = _vm.contentsOutlineObject.ContetnsOutlinePointList;

            SetLayout(outlinePoints);
        }

        /// <summary>
        /// Rebuilds the canvas from scratch: every child is removed, and each crosshair becomes two
        /// Path shapes.
        /// </summary>
        private void DrawCursorSprite()
        {
            canvas.Children.Clear();

            for (int i = 0; i < cursors.Count; i++)
            {
                Rect rectangleV = cursors[i].Rect;
                // For a square at (192.5, 67.5) with side 15 and thickness 1.2, the horizontal bar
                // is (192.5, 74.4, 15, 1.2), centered by (15 - 1.2) * 0.5 = 6.9.
                Rect rectangleH =
                    new Rect(
                        rectangleV.X,
                        rectangleV.Y + (rectangleV.Height - cursorBold) * 0.5,
                        rectangleV.Width,
                        cursorBold
                    );
                // rectangleV is a copy of the struct, so narrowing it to a vertical bar at X 199.4
                // leaves the stored cursor rectangle unchanged.
                rectangleV.X = rectangleV.X + ((rectangleV.Width - cursorBold) * 0.5);
                rectangleV.Width = cursorBold;
                RectangleGeometry shape1Geometry = new RectangleGeometry();
                shape1Geometry.Rect = rectangleH;
                RectangleGeometry shape2Geometry = new RectangleGeometry();
                shape2Geometry.Rect = rectangleV;
                System.Windows.Shapes.Path shape1AsWpfShape1 = new System.Windows.Shapes.Path();
                shape1AsWpfShape1.Fill = solidColor;
                shape1AsWpfShape1.Data = shape1Geometry;
                // The bars ignore hit testing, so they take no mouse input.
                shape1AsWpfShape1.IsHitTestVisible = false;
                System.Windows.Shapes.Path shape1AsWpfShape2 = new System.Windows.Shapes.Path();
                shape1AsWpfShape2.Fill = solidColor;
                shape1AsWpfShape2.Data = shape2Geometry;
                shape1AsWpfShape2.IsHitTestVisible = false;
                canvas.Children.Add(shape1AsWpfShape1);
                canvas.Children.Add(shape1AsWpfShape2);
            }

        }

        /// <summary>
        /// Replaces all crosshairs with one per outline point, centered on ConfigInfo.Center scaled
        /// by the canvas size; for example, center (0.5, 0.25) on a 400x300 canvas gives the square
        /// (192.5, 67.5, 15, 15). With a null list the crosshairs are cleared but the canvas is not
        /// redrawn, so the old shapes stay visible.
        /// </summary>
        public void SetLayout(List<ContentsOutlinePoint> outlinePoints)
        {
            cursors.Clear();
            if (outlinePoints != null)
            {
                for (int i = 0; i < outlinePoints!.Count; i++)
                {
                    CursorSprite cursorSprite = new CursorSprite();
                    cursorSprite.IsSelect = false;
                    cursorSprite.Rect =
                        new Rect(
                            outlinePoints[i].ConfigInfo.Center.X * width - (cursorSize * 0.5),
                            outlinePoints[i].ConfigInfo.Center.Y * height - (cursorSize * 0.5),
                            cursorSize, cursorSize
                        );
                    cursors.Add(cursorSprite);
                }

                DrawCursorSprite();
            }

        }

        /// <summary>
        /// Starts a drag on the first crosshair, in list order, whose test rectangle contains the
        /// press; a press anywhere else leaves isMouseDown as it was.
        /// </summary>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // マウスボタンを押した時の座標を取得
            sPoint = e.GetPosition(canvas);

            Rect rect;
            rect = new Rect();

            float margin = 8f;

            // 各CursorSpriteと判定を行う
            for (int i = 0; i < cursors.Count; i++)
            {
                // カーソルの判定の範囲を作る
                rect.X = cursors[i].Rect.X - margin;
                // The test rectangle starts 8 px left of and above the square but is only 8 px
                // wider and taller, so it ends at the square's right and bottom edges; for a
                // square at X 192.5 it spans 184.5 to 207.5.
                rect.Y = cursors[i].Rect.Y - margin;
                rect.Width = cursors[i].Rect.Width + margin;
                rect.Height = cursors[i].Rect.Height + margin;

                if (rect.Contains(sPoint))
                {
                    // Storing the start corner and the index lets each move be applied as an
                    // offset from the press.
                    sLPoint = cursors[i].Rect.Location;
                    lIndex = i;
                    isMouseDown = true;
                    return;
                }
            }
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = false;
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            {
                // Drops the drag whenever the left button is no longer pressed, even if no
                // button-up reached canvas_MouseLeftButtonUp.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    isMouseDown = false;
                }
                if (isMouseDown)
                {
                    Point position = Mouse.GetPosition(canvas);
                    isMouseMove = prevPoint != position;
                    prevPoint = position;

                    
                    isMoveMsgBack = false;
                    isMouseMove = false;
                    
                    // Example: press at (200, 75), start corner (192.5, 67.5) and pointer at (220,
                    // 95) move the square to (212.5, 87.5).
                    position.X = position.X - sPoint.X;
                    position.Y = position.Y - sPoint.Y;
                    cursors[lIndex].Rect.X = sLPoint.X + position.X;
                    cursors[lIndex].Rect.Y = sLPoint.Y + position.Y;


                    var msg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();

                    // The normalized center is the square's middle divided by the canvas size:
                    // (212.5 + 7.5) / 400 = 0.55 and (87.5 + 7.5) / 300 ≈ 0.317.
                    IIAVector3 center = new IIAVector3(
                                (float)(cursors[lIndex].Rect.X + (cursors[lIndex].Rect.Width * 0.5)) / (float)width
                            , (float)(cursors[lIndex].Rect.Y + (cursors[lIndex].Rect.Height * 0.5)) / (float)height
                            , 0);

                    // Writes through the same index the crosshair was built from in SetLayout,
                    // keeping the outline point in step with the drawn position.
                    _vm.contentsOutlineObject.ContetnsOutlinePointList[lIndex].ConfigInfo.Center = center;

                    msg.UpdateCursorCenterWpf(_vm.contentsOutlineObject.ObjId,
                                                lIndex,
                                                center);

                    // The shapes hold their own Rect values, so the canvas must be rebuilt to show
                    // the new position.
                    DrawCursorSprite();
                }
            }
        }
        private void UiWindow_Closed(object sender, EventArgs e)
        {
            IsClose = true;
        }
    }

    /// <summary>
    /// Rect is a public field of a mutable struct on a class, which is what allows the in-place
    /// assignment cursors[lIndex].Rect.X; if Rect were a property, that assignment would not
    /// compile.
    /// </summary>
    class CursorSprite
    {
        public Rect Rect;
        public bool IsSelect;
    }


}
