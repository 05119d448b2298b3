/*
 * Shows a color-matching capture image for one object on a ZoomCanvas framed by a margin, and
 * handles zooming and scrolling of that view. SetObjectId picks the image path and camera
 * resolution, then sizes the frame and canvas on the UI thread. The zoom buttons and slider change
 * the view model's Scale, and each path ends in ResetScale, which ties the border thickness to
 * Scale.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.AutoAdjust;

public partial class AutoAdjustColorMatchingPanel : UiPage
{
    /// <summary>
    /// The view model is assigned before InitializeComponent so XAML bindings resolve against it
    /// from the start.
    /// </summary>
    public AutoAdjustColorMatchingPanel()
    {
        DataContext = _viewModel;
        InitializeComponent();
        m_Canvas = _canvas;
    }

    private string _objectId = "";

    public ZoomCanvas m_Canvas;
    public AutoAdjustColorMatchingPanelViewModel _viewModel = new();
    private Resolution _resolutionInfo = new() {Width = 1920, Height = 1080};
    private readonly SolidColorBrush _invertColorBrush = Brushes.White;
    /// <summary>
    /// Set by the first Loaded event so later Loaded events do not reapply the background.
    /// </summary>
    private bool _isInit;

    public void SetObjectId(string objectId, string cameraId)
    {
        _objectId = objectId;
        var cameraObject = MasterDataManager.Default.GetObject(cameraId) as CameraObject;
        MasterDataManager.Default.GetObject(objectId);
        var colorTempPath = ProjectFileUtils.GetAutoAdjustColorTempDir(objectId);
        var imageFile = colorTempPath + @"\testK\Cam001";
        if (!Directory.Exists(imageFile))
        {
            Directory.CreateDirectory(imageFile);
        }

        imageFile += @"\color_matching_capture.png";

        // Invoke runs Go synchronously on the dispatcher thread, which owns the elements Go
        // resizes.
        Application.Current.Dispatcher.Invoke(Go);

        void Go()
        {
            // Clearing first makes the assignment a change even when the same path is set again.
            _viewModel.ImagePath = "";
            _viewModel.ImagePath = imageFile;
            // A missing camera is only logged, via a thrown and caught exception; the
            // null-conditional reads below then fall back to 1920x1080.
            if (cameraObject == null)
            {
                DebugInfo.GetLocation();
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                }
                catch (InvalidOperationException e)
                {
                    e.Error();
                }
            }

            _resolutionInfo.Width = cameraObject?.SettingInfo.ImageWidth ?? 1920;
            _resolutionInfo.Height = cameraObject?.SettingInfo.ImageHeight ?? 1080;
            _viewModel.ImageWidth = _resolutionInfo.Width;
            _viewModel.ImageHeight = _resolutionInfo.Height;

            double cropSize;
            // Reaching 1920 wide or 1080 tall picks the larger margin: 1920x1080 gives a 2720x1880
            // frame with a 400 margin, while 1280x720 gives 1680x1120 with 200.
            if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
            {
                cropSize = 400.0;
            }
            else
            {
                cropSize = 200.0;
            }

            gridViewbox.Width = _resolutionInfo.Width + cropSize * 2;
            gridViewbox.Height = _resolutionInfo.Height + cropSize * 2;
            gridContainer.Width = _resolutionInfo.Width + cropSize * 2;
            gridContainer.Height = _resolutionInfo.Height + cropSize * 2;
            gridContainerBorder.Width = _resolutionInfo.Width + cropSize * 2;
            gridContainerBorder.Height = _resolutionInfo.Height + cropSize * 2;
            _canvas.Width = _resolutionInfo.Width;
            _canvas.Height = _resolutionInfo.Height;
            _canvas.Margin = new(cropSize);
            _viewModel.ImageWidth = _canvas.Width;
            _viewModel.ImageHeight = _canvas.Height;
            _viewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
            ResetScale();
        }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (!_isInit)
        {
            m_Canvas.Background = _invertColorBrush;
            _isInit = true;
            ResetScale();
        }
    }

    private void gridZoomIn_Click(object sender, RoutedEventArgs e)
    {
        // Lowers Scale by 0.01 down to a floor of 0.1; a Scale such as 0.105 is below 0.11 and
        // snaps straight to 0.1.
        if (_viewModel.Scale >= 0.11)
        {
            _viewModel.Scale -= 0.01;
        }
        else
        {
            _viewModel.Scale = 0.1;
        }

        ResetScale();
    }

    private void gridZoomOut_Click(object sender, RoutedEventArgs e)
    {
        // Raises Scale by 0.01 up to a cap of 1; from 0.995 it goes straight to 1.
        if (_viewModel.Scale >= 0.99)
        {
            _viewModel.Scale = 1;
        }
        else
        {
            _viewModel.Scale += 0.01;
        }

        ResetScale();
    }

    private void AdjustViewScrollPosition(double beforeScale, double afterScale)
    {
        // Keeps the scroll position proportional to the scrollable range. Example: extent 3000,
        // viewport 1000, offset 1000, scale 0.5 to 1 gives old range 2000, new range 5000 and new
        // offset 1000*5000/2000=2500. Content that used to fit but no longer does is centered;
        // content that fits afterwards gets offset 0.
        if (beforeScale == afterScale) return;

        double offsetX = 0;
        double offsetY = 0;

        var offset_dX = mainsv.ExtentWidth - mainsv.ViewportWidth;
        var fit_dX = mainsv.ExtentWidth * afterScale / beforeScale - mainsv.ViewportWidth;
        if (offset_dX > 0 && fit_dX > 0)
        {
            offsetX = mainsv.HorizontalOffset * fit_dX / offset_dX;
        }
        else if (fit_dX > 0)
        {
            offsetX = fit_dX * 0.5;
        }

        var offset_dY = mainsv.ExtentHeight - mainsv.ViewportHeight;
        var fit_dY = mainsv.ExtentHeight * afterScale / beforeScale - mainsv.ViewportHeight;
        if (offset_dY > 0 && fit_dY > 0)
        {
            offsetY = mainsv.VerticalOffset * fit_dY / offset_dY;
        }
        else if (fit_dY > 0)
        {
            offsetY = fit_dY * 0.5;
        }

        mainsv.ScrollToHorizontalOffset(offsetX);
        mainsv.ScrollToVerticalOffset(offsetY);
    }

    private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        var beforeScale = e.OldValue;
        var afterScale = e.NewValue;
        AdjustViewScrollPosition(beforeScale, afterScale);
        ResetScale();
    }

    private void gridContainer_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Only Shift plus wheel is handled, as horizontal scrolling: a Delta of 120 moves 24 units
        // left, and the vertical offset is re-applied unchanged.
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            var offset = e.Delta / 5.0;
            offset = mainsv.HorizontalOffset - offset;
            mainsv.ScrollToHorizontalOffset(offset);
            mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
        }
    }

    public void ResetScale()
    {
        // Thickness is inverse to Scale, so Scale times thickness stays 2: Scale 0.5 gives 4,
        // Scale 1 gives 2.
        gridContainerBorder.BorderThickness = new Thickness(2.0 / _viewModel.Scale);
    }
}
