/*
 * Draws a preview of a LayoutWidth by LayoutHeight grid of numbered, overlapping rectangles.
 * CalcLayout builds the grid in a fixed 1600 by 900 design space and keeps each unscaled rectangle
 * in a RectGeo. Resizing the canvas, SetLayout and SetBlending then scale those rectangles by
 * canvas width over 1600 and center each label in its scaled rectangle. The first size change
 * builds the grid, and the later calls reuse the ratio it sets.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaLayout.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaLayout : Page
    {
        public int LayoutWidth = 2;
        public int LayoutHeight = 1;

        public double BlendingH = 20;
        public double BlendingV = 20;

        double aspect;
        double margin = 60;
        double sghWidth = 1600;
        double sghHeight = 900;
        /// <summary>
        /// Canvas width divided by 1600. It stays -1 until the first size change, which
        /// canvas_SizeChanged takes to mean that no grid exists yet.
        /// </summary>
        double ratio = -1;
        double vw, vh;

        bool isMouseDown = false;

        /// <summary>
        /// Fill and outline are semi-transparent (alpha 0x64); the label color is opaque.
        /// </summary>
        private SolidColorBrush solidColorBrushBG = new SolidColorBrush(Color.FromArgb(0x64, 0x00, 0x00, 0x80));
        private SolidColorBrush solidColorBrushBorder = new SolidColorBrush(Color.FromArgb(0x64, 255, 255, 255));
        private SolidColorBrush solidColorBrushFont = new SolidColorBrush(Color.FromArgb(0xff, 255, 255, 255));

        List<RectGeo> rectGeos = new List<RectGeo>();

        RectangleGeometry myRectangleGeometry;

        Stopwatch swh = new Stopwatch();

        public ContentAreaLayout()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            aspect = sghWidth/sghHeight;
        }

        private void CalcLayout()
        {
            this.canvas.Children.Clear();
            rectGeos.Clear();

            double w = sghWidth - margin * 2;
            // With the defaults, w = 1600 - 120 = 1480 and h = 900 - 60 × 16/9 × 3 = 580, so each
            // cell is vw = 740 by vh = 580.
            double h = sghHeight - (margin * aspect * 3);

            vw = w / LayoutWidth;
            vh = h / LayoutHeight;

            double cx = sghWidth*0.5;
            double cy = sghHeight*0.5;

            // Neighbours step by the cell size minus the overlap, so the grid spans (vw -
            // BlendingH) × columns + BlendingH. With the defaults that is 720 × 2 + 20 = 1460,
            // giving sx = 800 - 730 = 70 and likewise sy = 450 - 290 = 160.
            double sx = cx - ((vw-BlendingH)*LayoutWidth+BlendingH)*0.5;
            double sy = cy - ((vh-BlendingV)*LayoutHeight+BlendingV)*0.5;
            // Cells are numbered from 1, row by row, left to right.
            int block = 1;
            for (int j = 0; j < LayoutHeight; j++) {
                for (int i = 0; i < LayoutWidth; i++) {

                    RectangleGeometry myRectangleGeometry = new RectangleGeometry();

                    myRectangleGeometry.Rect = new Rect(
                        sx + (vw-BlendingH)*i,
                        sy + (vh-BlendingV)*j,
                        vw,
                        vh);

                    Path myPath = new Path();
                    myPath.Fill = solidColorBrushBG;
                    myPath.Stroke = solidColorBrushBorder;
                    myPath.StrokeThickness = 1;
                    myPath.Data = myRectangleGeometry;

                    RectGeo rectGeo = new RectGeo();
                    rectGeo.geo = myRectangleGeometry;
                    // Keeps the unscaled design-space rectangle; later scaling writes only to
                    // geo.Rect.
                    rectGeo.rect = myRectangleGeometry.Rect;
                    rectGeos.Add(rectGeo);

                    TextBlock textBlock = new TextBlock();
                    textBlock.TextAlignment = TextAlignment.Center;
                    rectGeo.textBlock = textBlock;
                    textBlock.Text = block.ToString();
                    textBlock.Foreground = solidColorBrushFont;
                    textBlock.FontSize = 48;

                    this.canvas.Children.Add(myPath);
                    this.canvas.Children.Add(textBlock);
                    
                    // Fixed label size used to center the number; it is not measured from the
                    // rendered text.
                    rectGeo.fontWidth = 25.87;
                    rectGeo.fontHeight = 63.84;

                    block++;
                }
            }


        }


        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double h = e.NewSize.Width / aspect;

            this.canvas.Height = h;

            // A negative ratio means no layout exists yet, so the first size change builds it.
            // That first pass then positions the rects and labels like any later one.
            if (ratio < 0) {
                ratio = e.NewSize.Width / sghWidth;
                CalcLayout();
            }
            {
                ratio = e.NewSize.Width / sghWidth;

                for (int i = 0; i < rectGeos.Count; i++) {
                    // Rect is a struct, so this is a copy. Each resize scales from the stored
                    // design-space rect instead of compounding: at width 800 the ratio is 0.5, and
                    // the first default cell becomes x 35 and width 370.
                    Rect rect = rectGeos[i].rect;
                    rect.X = rect.X * ratio;
                    rect.Y = rect.Y * ratio;
                    rect.Width = rect.Width * ratio;
                    rect.Height = rect.Height * ratio;

                    rectGeos[i].geo.Rect = rect;

                    Canvas.SetLeft(rectGeos[i].textBlock, rect.X + (rect.Width * 0.5) - rectGeos[i].fontWidth*0.5);
                    Canvas.SetTop(rectGeos[i].textBlock, rect.Y + (rect.Height * 0.5) - rectGeos[i].fontHeight*0.5);
                }
            }
        }

        private void canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds with the new grid size and scales it by the ratio from the last size change.
        /// </summary>
        public void SetLayout(int width, int height)
        {
            LayoutWidth = width;
            LayoutHeight = height;
            CalcLayout();
            for (int i = 0; i < rectGeos.Count; i++) {
                Rect rect = rectGeos[i].rect;
                rect.X = rect.X * ratio;
                rect.Y = rect.Y * ratio;
                rect.Width = rect.Width * ratio;
                rect.Height = rect.Height * ratio;

                rectGeos[i].geo.Rect = rect;

                Canvas.SetLeft(rectGeos[i].textBlock, rect.X + (rect.Width * 0.5) - rectGeos[i].fontWidth*0.5);
                Canvas.SetTop(rectGeos[i].textBlock, rect.Y + (rect.Height * 0.5) - rectGeos[i].fontHeight*0.5);
            }
        }

        public void SetBlending(double x, double y, int unit)
        {
            // x and y are percentages of the current cell size: with vw = 740, x = 10 gives an
            // overlap of 74. vw and vh do not depend on the overlap, so repeated calls do not
            // compound.
            BlendingH = vw * x / 100d;
            BlendingV = vh * y / 100d;
            CalcLayout();
            for (int i = 0; i < rectGeos.Count; i++) {
                Rect rect = rectGeos[i].rect;
                rect.X = rect.X * ratio;
                rect.Y = rect.Y * ratio;
                rect.Width = rect.Width * ratio;
                rect.Height = rect.Height * ratio;

                rectGeos[i].geo.Rect = rect;

                Canvas.SetLeft(rectGeos[i].textBlock, rect.X + (rect.Width * 0.5) - rectGeos[i].fontWidth*0.5);
                Canvas.SetTop(rectGeos[i].textBlock, rect.Y + (rect.Height * 0.5) - rectGeos[i].fontHeight*0.5);
            }


        }

    }

    /// <summary>
    /// Links each drawn rectangle's geometry and label to its unscaled rect and the fixed label
    /// size used for centering.
    /// </summary>
    internal class RectGeo
    {
        public RectangleGeometry geo;
        public Rect rect;
        public TextBlock textBlock;
        public double fontWidth;
        public double fontHeight;
    }

}
