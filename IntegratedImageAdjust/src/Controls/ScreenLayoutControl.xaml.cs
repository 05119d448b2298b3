/*
 * Draws a rectangle outline as four thin Border lines on a canvas, with per-side visibility and a
 * line width that can stay constant under zoom. SetSize must come first: it clears the canvas,
 * sizes _border and creates the four Borders named topBorder, leftBorder, bottomBorder and
 * rightBorder. SetBorderColor finds those Borders by Name and paints each side gray or
 * transparent. ResetScale divides the base thickness of every Border on the canvas by a scale
 * factor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Controls
{
    /// <summary>
    /// ScreenLayoutControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ScreenLayoutControl : UserControl
    {
        /// <summary>
        /// Base line thickness in DIP; SetSize applies it unscaled and ResetScale divides it by the
        /// scale.
        /// </summary>
        private double borderThickness = 0.5;

        public ScreenLayoutControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 罫線のVisivility
        /// </summary>
        /// <param name="top"></param>
        /// <param name="left"></param>
        /// <param name="bottom"></param>
        /// <param name="right"></param>
        public void SetBorderColor(bool top, bool left, bool bottom, bool right)
        {
            // If a side is not found on the canvas, its brush is set on this detached Border
            // instead, so the call has no visible effect for that side.
            var topBorder = new Border();
            var leftBorder = new Border();
            var bottomBorder = new Border();
            var rightBorder = new Border();

            foreach (var item in _canvas.Children)
            {
                if (item is Border)
                {
                    // Matching relies on the Name values set in SetSize; any other Border on the
                    // canvas is ignored.
                    if (((Border)item).Name == "topBorder")
                    {
                        topBorder = (Border)item;
                    }
                    else if (((Border)item).Name == "leftBorder")
                    {
                        leftBorder = (Border)item;

                    }
                    else if (((Border)item).Name == "bottomBorder")
                    {
                        bottomBorder = (Border)item;

                    }
                    else if (((Border)item).Name == "rightBorder")
                    {
                        rightBorder = (Border)item;

                    }
                }
            }

            // Transparent hides a side while leaving the element and its thickness in place, so
            // the layout does not shift.
            if (top)
            {
                topBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                topBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            if (left)
            {
                leftBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                leftBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            if (bottom)
            {
                bottomBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                bottomBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            if (right)
            {
                rightBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                rightBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
        }
        /// <summary>
        /// スケール変更資にBorderの太さを変える
        /// </summary>
        /// <param name="scale"></param>
        public void ResetScale(double scale)
        {
            // Dividing by the scale keeps the rendered width fixed when the canvas is magnified:
            // scale 2 gives 0.25 DIP, drawn as 0.5 on screen.
            foreach (var item in _canvas.Children)
            {
                if (item is Border)
                {
                    ((Border)item).BorderThickness = new Thickness(borderThickness / scale);

                }
            }
        }

        public void SetSize(double width, double height)
        {
            _border.Width = width;
            _border.Height = height;
            // Clearing first stops repeated calls from stacking outlines, and it also discards
            // earlier SetBorderColor and ResetScale settings, since the new lines start gray at
            // base thickness.
            _canvas.Children.Clear();

            var topBorder = new Border();
            // With no child and no Height, the Border's height is its top plus bottom thickness,
            // so it draws as a 1 DIP horizontal line across the full width.
            topBorder.Width = width;
            topBorder.BorderThickness = new Thickness(borderThickness);
            topBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            Canvas.SetTop(topBorder, 0);
            topBorder.Name = "topBorder";
            _canvas.Children.Add(topBorder);
            var bottomBorder = new Border();
            bottomBorder.Width = width;
            bottomBorder.BorderThickness = new Thickness(borderThickness);
            bottomBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            // The bottom line's top edge sits at y = height, so it lies below the area from 0 to
            // height; the right line is placed at x = width the same way.
            Canvas.SetTop(bottomBorder, height);
            bottomBorder.Name = "bottomBorder";
            _canvas.Children.Add(bottomBorder);

            var leftBorder = new Border();
            leftBorder.Height = height;
            leftBorder.BorderThickness = new Thickness(borderThickness);
            leftBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            Canvas.SetLeft(leftBorder, 0);
            leftBorder.Name = "leftBorder";
            _canvas.Children.Add(leftBorder);

            var rightBorder = new Border();
            rightBorder.Height = height;
            rightBorder.BorderThickness = new Thickness(borderThickness);
            rightBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            Canvas.SetLeft(rightBorder, width);
            rightBorder.Name = "rightBorder";
            _canvas.Children.Add(rightBorder);
        }
    }
}
