/*
 * Backs the page that shows a simulated 3D camera's image and its auto-exposure settings. Changes
 * to the auto-exposure flag or the compensation value are written into the cached camera object
 * and sent on as a camera update message; `IsInit` holds back these sends while values are loaded
 * or reset in bulk. While the page is loaded, it subscribes to the shared `ImageReader`'s frame
 * event, shows each frame and passes it to the zoom window if that window is open. The capture
 * command polls the native texture receiver for one frame, flips it vertically and saves it as a
 * PNG. While the page is active, it also answers close requests for its own object.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Pages.Object.Device.Camera;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
    public partial class Camera3DImagePageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Looked up once in the constructor. It may be null, in which case `Zoom` and
        /// `CameraCapture` log and return, and `NotifyUnityToTorus` returns silently.
        /// </summary>
        private CameraObject cameraInfo;
        private UpdateObjectMsg updateObjectMsg;
        private ImageReader _imageReader;
        private SimZoomInPages zoomInPage;
        /// <summary>
        /// Used only by `CameraCapture`, to switch the texture receiver on and off and to read
        /// frames.
        /// </summary>
        private IIAUnityCommunicationNative _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();
        [ObservableProperty]
        private bool _useAutoEx;
        [ObservableProperty]
        private float _compenValue = 1.0f;
        [ObservableProperty]
        public BitmapImage _simImageSource;
        private bool isUnitySend;
        public Camera3DImagePageViewModel()
        {
            // `as` yields null when the object with this id is not a `CameraObject`.
            cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as CameraObject;
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// Any property change made outside an init phase sends the camera settings, except changes
        /// to base-class properties and to `SimImageSource`. For example, a binding that sets
        /// `UseAutoEx` to true reaches `NotifyUnityToTorus`.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (IsInit)
            {
                return;
            }
            // Matches by name against the public properties of `BasePageViewModel`, so changes to
            // shared page state never trigger a send.
            var findPropertyInfo = typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName);
            if (findPropertyInfo != null)
            {
                return;
            }

            // `SimImageSource` changes on every received frame; without this check, each frame
            // would send a camera update.
            if (e.PropertyName.Equals(nameof(SimImageSource)))
            {
                return;
            }

            NotifyUnityToTorus(this.ObjectId);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // 放在active中来解除绑定，防止一个信息被多次反馈
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                // `CheckCanbeClose` replies only when the message is for this page's object.
                CheckCanbeClose(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Undoes the registration made in `OnActivated`, so a deactivated page no longer
            // replies.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }

        [RelayCommand]
        private void InitAutoExData(object obj)
        {
            // Suppresses the per-property sends so that the reset goes out as one notification at
            // the end.
            IsInit = true;
            UseAutoEx = false;
            // Generated observable properties raise a change only when the value differs, so a
            // value of 1 is first moved to -1 to make the following assignment a real change.
            if (CompenValue.Equals(1))
            {
                CompenValue = -1;
            }
            CompenValue = 1;
            IsInit = false;
            // Sends the reset values once, now that `IsInit` is false again.
            NotifyUnityToTorus(this.ObjectId);
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            // Reuses the zoom window kept in a static field of the settings page, which may still
            // be null here.
            zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;
            StartReceivingImages();
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
            StopReceivingImages();
        }

        // Zoom Out/In is activited.
        [RelayCommand]
        public void Zoom(object obj)
        {
            try
            {
                if (cameraInfo == null)
                {
                    throw new InvalidOperationException("Camera3DImagePageViewModel.cs Zoom cameraInfo is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The static field makes the zoom page shared across instances. It is created once,
            // with the current image and device type.
            if (Camera3DSimSettingPage.Sim_ZoomInPage == null)
            {
                zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage = new SimZoomInPages(SimImageSource, cameraInfo.CameraInfo.DeviceType);
            }
            zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;

            // The window is only shown when the page reports it is not already open, so repeated
            // clicks do not stack windows. Device types other than Nikon and GiGE open
            // nothing.
            if (!zoomInPage.SimZoomInPageStatus())
            {
                if (cameraInfo.CameraInfo.DeviceType == CameraTypes.Nikon)
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 450, 600);
                }
                else if (cameraInfo.CameraInfo.DeviceType == CameraTypes.GiGE)
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 400, 600);
                }
            }
        }

        [RelayCommand]
        private void CameraCapture()
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                if (cameraInfo == null)
                {
                    throw new InvalidOperationException("Camera3DImagePageViewModel.cs CameraCapture cameraInfo is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The receiver is enabled before polling and disabled at the end, whether or not a
            // frame arrived.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, true);

            // Waits about 5 seconds for a frame, as ImageReader.CreateCameraImage does; a
            // receiver that never delivers leaves ptr zero and nothing is saved.
            int MaxTry = 50;
            // Polling sleeps on the calling thread, so the command blocks for up to 50 × 90 ms.
            int currentTry = 0;
            while (ptr == IntPtr.Zero && currentTry < MaxTry)
            {
                Thread.Sleep(90);
                ptr = _iIAUnityCommunicationNative.GetVideoFrame(cameraInfo.TextureReceiver);
                currentTry++;
            }

            if (ptr != IntPtr.Zero)
            {
                // Filled in through `ref` by `getImageBuffer`.
                uint width = 0;
                uint height = 0;

                // IntPtrから幅・高さ・画像データを取得
                byte[] bitmapData = _imageReader.getImageBuffer(ptr, ref width, ref height);

                // 反転していない画像を取得する
                BitmapImage bitmapSource = _imageReader.ByteArrayToBitmapImage(bitmapData, (int)width, (int)height);

                DateTime now = DateTime.Now;
                // The name has one-second resolution, so two captures in the same second produce
                // the same path and `FileMode.Create` overwrites the first file.
                string timestamp = now.ToString("yyyyMMdd_HHmmss");
                string fileName = $"Capture_{timestamp}.png";

                String dirPath = ProjectManager.GetInstance().GetCameraCapturePath();
                // Plain concatenation, so the capture path must already end with a directory
                // separator.
                string filePath = dirPath + fileName;

                Directory.CreateDirectory(dirPath);

                // Converting to Bgr24 drops any alpha channel before encoding; `Freeze` makes the
                // bitmap immutable so the transform can wrap it.
                FormatConvertedBitmap sourceBitmap = new FormatConvertedBitmap(bitmapSource, System.Windows.Media.PixelFormats.Bgr24, null, 0.0);
                sourceBitmap.Freeze();

                // 画像をX軸反転
                System.Windows.Media.ScaleTransform scaleTransform = new System.Windows.Media.ScaleTransform(1.0, -1.0);
                BitmapSource flippedBitmap = new TransformedBitmap(sourceBitmap, scaleTransform);

                using (var fileStream = new FileStream(filePath, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(flippedBitmap));
                    encoder.Save(fileStream);
                }
                // The success dialog appears only when a frame was actually saved.
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("SM_SIM_Capture_Title"), LanguageUtils.GetLanguageText("SM_SIM_Capture_Content"));
            }
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, false);
        }

        // TexturePtrを元に画像処理を開始（初めるメソッド）
        private void StartReceivingImages()
        {
            // The reader is a single global instance. If another page left it loading, it is
            // stopped and given 600 ms to wind down before it is rebound to this camera.
            _imageReader = CommonGlobal.Sim_ImageReader;
            if (_imageReader._isLoading)
            {
                StopReceivingImages();
                Thread.Sleep(600);
            }
            _imageReader.SimCameraObject = this.cameraInfo;
            _imageReader.ImageLoaded += OnImageLoaded; // イメージ受信イベントの監視を開始
            _imageReader.StartLoading(); // 受信スレッドを開始
        }


        // TexturePtrを元に画像処理を停止（終わるメソッド）
        private void StopReceivingImages()
        {
            _imageReader = CommonGlobal.Sim_ImageReader;
            // Takes the reader from the global again, so stopping works even when `_imageReader`
            // was never set.
            _imageReader.SimCameraObject = this.cameraInfo;
            _imageReader.ImageLoaded -= OnImageLoaded; // イメージ受信イベントの監視を停止
            _imageReader.StopLoading(); // 受信スレッドを停止
        }

        /// <summary>
        /// Stores the frame in `SimImageSource`, which is excluded from sending, and forwards it to
        /// the zoom window only while that window reports it is open.
        /// </summary>
        private void OnImageLoaded(System.Windows.Media.Imaging.BitmapImage bitmapSource)
        {
            this.SimImageSource = bitmapSource;
            if(zoomInPage != null && zoomInPage.SimZoomInPageStatus())
            {
                zoomInPage.UpdateImage(this.SimImageSource);
            }
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }
            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // Loaded values must not be echoed back as updates, so `IsInit` stays true until they
            // are all assigned.
            IsInit = true;
            base.UpdateShowData(message);
            // The direct cast throws when the object is not a `CameraObject`; a null result skips
            // the assignments.
            var cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (cameraObject != null)
            {
                UseAutoEx = cameraObject.CameraImage.UseAutoExposure;
                CompenValue = cameraObject.CameraImage.Compensation;
            }

            IsInit = false;
        }

        private void NotifyUnityToTorus(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            if (cameraInfo == null)
            {
                return;
            }
            // Same reference as `cameraInfo`, so the cached camera object itself is modified
            // before it is sent.
            CameraObject updateCameraObject = cameraInfo;
            updateCameraObject.CameraImage.UseAutoExposure = UseAutoEx;
            updateCameraObject.CameraImage.Compensation = CompenValue;
            // The reply callback is empty, so the result of the update is not checked here.
            updateObjectMsg.UpdateCameraWpf(updateCameraObject, v =>
            {
            });
        }
    }
}
