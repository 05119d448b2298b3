/*
 * Shows EllipsisText in a TextBlock, cutting characters off the end and adding two dots when its
 * measured width exceeds MaxWidthWithEllipsis. A change to either property, and every render-size
 * change, reruns UpdateText. UpdateText always starts again from the full EllipsisText, so
 * repeated runs never shorten the text further.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    public class EllipsisTextBlock : TextBlock
    {
        /// <summary>
        /// Width in device-independent pixels that the text may take before it is cut. The default
        /// is 100.
        /// </summary>
        public static readonly DependencyProperty MaxWidthWithEllipsisProperty =
            DependencyProperty.Register(nameof(MaxWidthWithEllipsis), typeof(double), typeof(EllipsisTextBlock), new PropertyMetadata(100.0, OnMaxWidthWithEllipsisChanged));

        /// <summary>
        /// The full source text. Text is derived from it, and the next update overwrites any value
        /// set on Text directly.
        /// </summary>
        public static readonly DependencyProperty EllipsisTextProperty =
            DependencyProperty.Register(nameof(EllipsisText), typeof(string), typeof(EllipsisTextBlock), new PropertyMetadata("", OnEllipsisTextChanged));

        public double MaxWidthWithEllipsis
        {
            get => (double)GetValue(MaxWidthWithEllipsisProperty);
            set => SetValue(MaxWidthWithEllipsisProperty, value);
        }

        public string EllipsisText
        {
            get => (string)GetValue(EllipsisTextProperty);
            set => SetValue(EllipsisTextProperty, value);
        }

        private static void OnMaxWidthWithEllipsisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EllipsisTextBlock ellipsisTextBlock)
            {
                ellipsisTextBlock.UpdateText();
            }
        }

        private static void OnEllipsisTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EllipsisTextBlock ellipsisTextBlock)
            {
                ellipsisTextBlock.UpdateText();
            }
        }

        private void EllipsisTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateText();
        }

        /// <summary>
        /// Refits the text each time the control's rendered size changes.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateText();
        }

        private void UpdateText()
        {
            // Text is reset from the full source so each pass trims from the start. A null or
            // empty source leaves Text empty and skips measuring.
            Text = EllipsisText?.ToString();
            if (string.IsNullOrEmpty(Text)) return;

            // Measured with the control's own font family, style, weight, stretch and size, so the
            // width matches what is drawn.
            FormattedText formattedText = new(
                Text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                FontSize,
                Foreground);

            double textWidth = formattedText.WidthIncludingTrailingWhitespace;

            if (textWidth > MaxWidthWithEllipsis)
            {
                // The trimming target is two pixels under the limit. With the default 100, the
                // loop trims until the text plus ".." measures at most 98.
                var ellipsisWidth = MaxWidthWithEllipsis - 2;

                // Each pass drops the last character and measures the remainder with the dots. The
                // Length > 0 check stops the loop when nothing is left, so if even ".." alone is
                // too wide, the result is just "..".
                while (textWidth > ellipsisWidth && Text.Length > 0)
                {
                    Text = Text.Substring(0, Text.Length - 1);
                    formattedText = new FormattedText(
                        Text + "..",
                        CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                        FontSize,
                        Foreground);
                    textWidth = formattedText.WidthIncludingTrailingWhitespace;
                }
                // The dots are appended once, after the loop, because the loop only measured them
                // and never stored them in Text.
                Text += "..";
            }
        }
    }
}
