/*
 * Redraws the shared drawingGroup as one black rectangle the size of the image in m_ViewModel.
 * When the mask is shown, the rectangle is translucent with alpha MaskAlphaChannel; otherwise it
 * is fully opaque.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentsMaskingAdjustPanel : UiPage
    {
        public void SetMask(bool IsShow)
        {
            // Open discards whatever the group held before, and the new drawing only takes effect
            // when Close is called at the end.
            DrawingContext drawingContextBlackMask = drawingGroup.Open();

            if (IsShow)
            {
                RectangleGeometry geometry = new RectangleGeometry(new Rect(0, 0, m_ViewModel.ImageWidth, m_ViewModel.ImageHeight));
                // The 10-wide pen is centred on the rectangle's edge, so about 5 units of stroke
                // fall outside the image; this clip cuts that outer half away.
                drawingContextBlackMask.PushClip(geometry);
                SolidColorBrush maskBrush = new SolidColorBrush(Color.FromArgb(MaskAlphaChannel, 0, 0, 0));
                Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(15, 0, 0, 0)), 10);
                var location = new Rect(new Point(0, 0), new Size(m_ViewModel.ImageWidth, m_ViewModel.ImageHeight));
                drawingContextBlackMask.DrawRectangle(maskBrush, pen, location);
            }
            else
            {
                RectangleGeometry geometry = new RectangleGeometry(new Rect(0, 0, m_ViewModel.ImageWidth, m_ViewModel.ImageHeight));
                drawingContextBlackMask.PushClip(geometry);
                // Alpha 255 hides the image completely instead of dimming it.
                SolidColorBrush maskBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(15, 0, 0, 0)), 10);
                var location = new Rect(new Point(0, 0), new Size(m_ViewModel.ImageWidth, m_ViewModel.ImageHeight));
                drawingContextBlackMask.DrawRectangle(maskBrush, pen, location);
            }
            drawingContextBlackMask.Close();
        }
    }
}
