/*
 * Drives a camera transform page. It records undo history for rotation sliders and for 3D handle
 * drags in the same way: take a snapshot when the gesture starts, lock UndoUtils so intermediate
 * value changes are not recorded, then unlock and add one history entry when the gesture ends. Two
 * polling loops can move preview frames through a concurrent queue, one fetching frames from the
 * view model and one drawing them on the UI thread. Unloaded sets both stop flags and empties the
 * queue.
 */
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.Camera
{
    /// <summary>
    /// Camera3DTransformPage.xaml
    /// </summary>
    public partial class Camera3DTransformPage : BasePage, IDisposable
    {    
        private Camera3DTransformPageViewModel? _vm;
        /// <summary>
        /// Shared between the fetching loop and the drawing loop, which run on other threads, so it
        /// uses a concurrent queue instead of explicit locking.
        /// </summary>
        private ConcurrentQueue<byte[]> _frameQueue = new();
        /// <summary>
        /// Each loop checks its flag once per pass, so it exits after finishing its current pass
        /// and 200 ms sleep.
        /// </summary>
        private bool _isStopGetPreView = false;
        private bool _isStopSetPreView = false;

        public Camera3DTransformPage()
        {
            _vm = new Camera3DTransformPageViewModel();
            DataContext = _vm;
            this.InitializeComponent();
            // The view model calls these two delegates for UI undo and redo; both forward to the
            // base page's Sim methods.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;

            //滑块，以“响应鼠标按键”为记录开始起点，而不是以“触发回调”为记录开始起点
            this.SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
            // Pairs with PreviewMouseDown, so each press on a slider opens exactly one undo record
            // and the release closes it.
            this.SliderRotationX.PreviewMouseUp += SliderRotation_MouseUp;

            this.SliderRotationY.PreviewMouseDown += SliderRotation_MouseDown;
            this.SliderRotationY.PreviewMouseUp += SliderRotation_MouseUp;

            this.SliderRotationZ.PreviewMouseDown += SliderRotation_MouseDown;
            this.SliderRotationZ.PreviewMouseUp += SliderRotation_MouseUp;
        }

        private void SliderRotation_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // 解除对参数设置值变化的监视
            UndoUtils.UnLock();
            // Unlock comes first, so the entry added here is recorded while monitoring is active
            // again, and the whole drag becomes a single history step.
            _vm.AddTransformUndoHistory();
        }

        private void SliderRotation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //当滑块被拖动时，会由滑块触发RotationX_ValueChanged事件。事件中需要设置情报到model中。
            //此时应当记录情报。

            Slider slider = (Slider)sender;
            slider.Focus();

            // The snapshot is taken before the drag changes the value, so it holds the rotation as
            // it was before the drag; Lock then stops each intermediate value change from becoming
            // its own entry.
            _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
            UndoUtils.Lock();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }

        /// <summary>
        /// UI撤销操作 
        /// </summary>
        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }

        /// <summary>
        /// UI重做操作UnUIregisterUndoAction
        /// </summary>
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both loops see these flags on their next pass; clearing the queue drops frames that
            // were fetched but not yet drawn.
            _isStopGetPreView = true;
            _isStopSetPreView = true;
            _frameQueue.Clear();
        }
        private void GetPreViewImage()
        {
            // The loop also ends when the application-wide exit flag is set; null frames are
            // skipped, and a fetch is attempted about every 200 ms.
            while (!_isStopGetPreView && !Utilities.Utilities.IsExit)
            {               
                byte[]? frame = _vm.GetPreViewImage();
                if(frame != null)
                {
                    _frameQueue.Enqueue(frame);
                }
                Thread.Sleep(200);
            }
        }
        private void SetPreViewImage()
        {
            while (!_isStopSetPreView && !Utilities.Utilities.IsExit)
            {
                // At most one frame is drawn per 200 ms pass, matching the fetching rate.
                if (_frameQueue.TryDequeue(out var frame))
                {
                    if (frame != null)
                    {
                        // Invoke runs the drawing synchronously on the UI thread, which owns
                        // cameraPreview, so this loop waits until each frame has been shown.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CameraObject cameraObject = _vm.Cameraobject;
                            // A new bitmap is sized from the camera's pixel counts for every
                            // frame, at 96 DPI with four bytes per pixel, so a change in camera
                            // resolution takes effect on the next frame.
                            int width = (int)cameraObject.CameraInfo.PixelCountX;
                            int height = (int)cameraObject.CameraInfo.PixelCountY;
                            var bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
                            bitmap.WritePixels(new Int32Rect(0, 0, width, height), frame, 16 * 1000, 0);
                            this.cameraPreview.Source = bitmap;
                        });
                    }
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// 收到3D画面中开始拖动选择对象的消息，开始记录变换的撤销情报。
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="toolType"></param>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            // Ids that are not strings, and ids of other objects, are ignored, so drags on other
            // entities leave this page's history untouched.
            string objIdStr = objid as string;
            if (objIdStr != null && objIdStr == _vm.ObjectId)
            {
                // Only move, rotate and scale start a record; any other tool takes no snapshot and
                // sets no lock.
                if (toolType == EntityHandleTool.GeneralMove)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Position);
                    Utilities.UndoUtils.Lock();
                }
                else if (toolType == EntityHandleTool.GeneraRotate)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
                    Utilities.UndoUtils.Lock();
                }
                else if (toolType == EntityHandleTool.GeneraScale)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Scale);
                    Utilities.UndoUtils.Lock();
                }
            }
        }

        /// <summary>
        /// Mirrors OnHandleBeginDrag for the same id and the same three tools, so each Lock set
        /// there is matched here by UnLock followed by one history entry.
        /// </summary>
        public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
        {
            string objIdStr = objid as string;
            if (objIdStr != null && objIdStr == _vm.ObjectId)
            {
                if (toolType == EntityHandleTool.GeneralMove)
                {
                    Utilities.UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
                else if (toolType == EntityHandleTool.GeneraRotate)
                {
                    Utilities.UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
                else if (toolType == EntityHandleTool.GeneraScale)
                {
                    Utilities.UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }
    }
}
