/*
 * Displays content in a zoomable scroll view whose scale is kept in the view model's Scale, set on
 * load from the project's camera UI info. Two buttons step Scale by 0.01 within 0.1 to 1. Slider
 * changes call AdjustViewScrollPosition, so the scroll offsets follow the new size. Shift plus the
 * mouse wheel scrolls sideways. Helpers convert a GDI+ bitmap for WPF and capture a camera image
 * into the project workspace.
 */
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.ViewModels.Contents;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DrawingColor = System.Drawing.Color;
using DrawingPoint = System.Drawing.Point;
using LorviZa.Utilities;
using System.Reflection.PortableExecutable;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Contents
{

    /// <summary>
    /// ProjectorContentsFreeShapeAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorContentsFreeShapeAdjustPanel : UiPage
    {
        #region メンバ変数
        public ProjectorContentsFreeShapeAdjustPanelViewModel m_ViewModel;

        private Resolution _resolutionInfo = new Resolution()
        {
            Width = 1920,
            Height = 1080
        };

        public bool isAllEnable = false;

        public System.Windows.Controls.Image m_DefaultImage;

        private bool m_IsInit = false;

        #endregion

        #region public method

        public ProjectorContentsFreeShapeAdjustPanel()
        {
            m_ViewModel = new ProjectorContentsFreeShapeAdjustPanelViewModel();
            DataContext = m_ViewModel;
            InitializeComponent();
        }
        #endregion

        #region private method

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Scale is read from ProjectManager each time the page loads.
            m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        }

        private System.Windows.Media.Imaging.BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // Encodes the bitmap to BMP in memory and decodes it back. OnLoad makes the image read
            // the whole stream during EndInit, so it stays usable after the stream is disposed.
            using (var memoryStream = new System.IO.MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                memoryStream.Position = 0;

                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Lowers Scale by 0.01 with a floor of 0.1. The 0.11 test stops a step from landing
            // below the floor: 0.105 snaps to 0.1 instead of becoming 0.095.
            if (m_ViewModel.Scale < 0.11)
            {
                m_ViewModel.Scale = 0.1;
            }
            else
            {
                m_ViewModel.Scale -= 0.01;
            }
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Raises Scale by 0.01 up to 1. From 0.985 it goes to 0.995, and any value at 0.99 or
            // above snaps to 1.
            if (m_ViewModel.Scale < 0.99)
            {
                m_ViewModel.Scale += 0.01;
            }
            else
            {
                m_ViewModel.Scale = 1;
            }
        }        

        /// <summary>
        /// Slider の値変更時の処理
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double bScale = e.OldValue;
            double nScale = e.NewValue;
            // Both scales must be positive, because AdjustViewScrollPosition divides by the old
            // one.
            if (bScale > 0 && nScale > 0)
            {
                AdjustViewScrollPosition(bScale, nScale);
            }
        }

        /// <summary>
        /// 拡縮後の スクロール位置を調整する。
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            if (beforeScale == afterScale) return;

            // The offsets stay 0 when the scaled content is no wider or taller than the viewport.
            double hOffset = 0, vOffset = 0;

            // gViewerBoxの余白. 
            double marginW0 = gridViewbox.Margin.Left + gridViewbox.Margin.Right;
            double marginH0 = gridViewbox.Margin.Top + gridViewbox.Margin.Bottom;
            // 水平方向のスクロール.
            double rw0 = mainsv.ExtentWidth - mainsv.ViewportWidth;
            double w0 = mainsv.ExtentWidth - marginW0;
            // New range: the content width without margins is scaled by the ratio, the margins are
            // added back and the viewport is subtracted. With extent 2000, viewport 1000, no
            // margins, offset 500 and scale 0.5 to 1: rw0 = 1000 and rw1 = 3000, so hOffset =
            // 1500, keeping the offset at half the range.
            double rw1 = w0 * afterScale / beforeScale + marginW0 - mainsv.ViewportWidth;
            // If there was no scroll range before, the view starts centred at half the new range.
            if (rw0 > 0 && rw1 > 0)
                // 中央を基準に拡大・縮小する場合
                hOffset = mainsv.HorizontalOffset * rw1 / rw0;
            else if (rw1 > 0)
                hOffset = rw1 * 0.5;

            // 垂直方向のスクロール
            double rh0 = mainsv.ExtentHeight - mainsv.ViewportHeight;
            double h0 = mainsv.ExtentHeight - marginH0;
            double rh1 = h0 * afterScale / beforeScale + marginH0 - mainsv.ViewportHeight;
            if (rh0 > 0 && rh1 > 0)
                vOffset = mainsv.VerticalOffset * rh1 / rh0;
            else if (rh1 > 0)
                vOffset = rh1 * 0.5;

            mainsv.ScrollToHorizontalOffset(hOffset);
            mainsv.ScrollToVerticalOffset(vOffset);
        }

        /// <summary>
        /// マウスホイールで横スクロール
        /// </summary>
        private void gridContainer_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // shiftキー押下で横にスクロール
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
            {
                // One wheel notch of Delta 120 moves 24 units; a positive Delta (wheel up) moves
                // left.
                double offset = e.Delta / 5.00;
                offset = mainsv.HorizontalOffset - offset;
                mainsv.ScrollToHorizontalOffset(offset);
                // The vertical offset is requested unchanged, so it stays where it was.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        private string cameraCapture(CameraController cameraController, string contentAreaId, int cameraIndex)
        {
            // Builds workspace\contentAreaId\testK\CamNNN with the index zero-padded to three
            // digits, so 7 gives Cam007. CreateDirectory does nothing if the folder already
            // exists.
            string captureDir = String.Format("{0}\\{1}\\testK\\Cam{2:D3}", ProjectManager.GetInstance().GetWorkspace(), contentAreaId, cameraIndex);
            Directory.CreateDirectory(captureDir);

            string capturePath = String.Format("{0}\\{1}", captureDir, "ContentsArea_Capture.png");
            // The capture is taken before the live view is stopped, and the path of the saved PNG
            // is returned.
            cameraController.Capture(capturePath);

            cameraController.StopCameraLive();
            return capturePath;
        }

        #endregion
    }
}
