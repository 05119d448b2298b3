/*
 * Backs a page that edits a simulated camera's 3D placement: position, rotation, and rotation
 * about a chosen centre point. Edits flow through OnPropertyChanged, which records an undo entry,
 * sends the new vector to Unity through UpdateObjectMsg and writes it into the master-data
 * CameraObject's ConfigInfo. Values arriving from Unity over WeakReferenceMessenger are applied
 * under the isUnitySend and IsInit flags, so they update the screen and master data without being
 * sent back or recorded. Undo and redo replay a stored snapshot through OnUndoCallback. While the
 * page is loaded, it also subscribes to the shared ImageReader for a live preview, and it can save
 * a single captured frame as a PNG.
 */
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.Camera;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using System.Collections.ObjectModel;
using LorviZa.Views.Windows;
using GarvoLio.Enumeration;
using System.IO;
using LorviZa.Views.Pages.Object.Device;
using System.Threading;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
    public partial class Camera3DTransformPageViewModel: BasePageViewModel
    {
        /// <summary>
        /// Message object fetched once in the constructor and used by NotifyUnityPosition and
        /// NotifyUnityRotation; ExecuteRotation fetches its own local instance instead.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Looked up once by ObjectId in the constructor and not refreshed afterwards;
        /// UpdateShowData, Zoom and image capture all read from this instance.
        /// </summary>
        public CameraObject? Cameraobject;
        /// <summary>
        /// Holds the shared CommonGlobal.Sim_ImageReader only after StartReceivingImages or
        /// StopReceivingImages has run, so CameraCapture relies on the page having been loaded
        /// first.
        /// </summary>
        private ImageReader _imageReader;
        /// <summary>
        /// Mirrors the static Camera3DSimSettingPage.Sim_ZoomInPage, so every page instance
        /// forwards preview frames to the same zoom window.
        /// </summary>
        private SimZoomInPages zoomInPage;

        /// <summary>
        /// Invoked without a null check by BaseOnLoad, so the owner must assign both actions before
        /// the SimUndoCommand messages can arrive.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;

        private CamVirtualControlService camService = new CamVirtualControlService();
        /// <summary>
        /// Native channel to Unity, used only by CameraCapture to switch the camera's texture
        /// receiver on and off and to poll it for frames.
        /// </summary>
        private IIAUnityCommunicationNative _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();

        [ObservablePropertyAttribute]
        private double _position_X = default;

        /// <summary>
        /// Each ±999 default stays in place only when no stage is found; otherwise the constructor
        /// and every property change replace it with stage-relative bounds.
        /// </summary>
        [ObservablePropertyAttribute]
        private double _position_X_Min = -999;

        [ObservablePropertyAttribute]
        private double _position_X_Max = 999;

        [ObservablePropertyAttribute]
        private double _position_Y = default;

        [ObservablePropertyAttribute]
        private double _position_Y_Min = -999;

        [ObservablePropertyAttribute]
        private double _position_Y_Max = 999;

        [ObservablePropertyAttribute]
        private double _position_Z = default;

        [ObservablePropertyAttribute]
        private double _position_Z_Min = -999;

        [ObservablePropertyAttribute]
        private double _position_Z_Max = 999;

        [ObservablePropertyAttribute]
        private double _rotation_X = default;

        [ObservablePropertyAttribute]
        private double _rotation_Y = default;

        [ObservablePropertyAttribute]
        private double _rotation_Z = default;

        private bool _isHorizontalPlaneMode;
        private bool _isVerticalPlaneMode;
        private bool _isRollMode;

        [ObservablePropertyAttribute]
        private double _center_X = default;

        [ObservablePropertyAttribute]
        private double _center_Y = default;

        [ObservablePropertyAttribute]
        private double _center_Z = default;

        /// <summary>
        /// The centre-point bounds default to zero, so they are meaningful only once a stage has
        /// been found and the bounds have been computed.
        /// </summary>
        [ObservablePropertyAttribute]
        private double _centerMinX = default;

        [ObservablePropertyAttribute]
        private double _centerMaxX = default;

        [ObservablePropertyAttribute]
        private double _centerMinY = default;

        [ObservablePropertyAttribute]
        private double _centerMaxY = default;

        [ObservablePropertyAttribute]
        private double _centerMinZ = default;

        [ObservablePropertyAttribute]
        private double _centerMaxZ = default;

        /// <summary>
        /// Row index into AngleList; initSelectedAngle saves and restores it around rebuilding the
        /// list.
        /// </summary>
        [ObservablePropertyAttribute]
        private int _selectedAngleIndex;

        /// <summary>
        /// Each entry pairs an angle in degrees (the key) with its display label; key 0 is the
        /// manual-entry option.
        /// </summary>
        [ObservablePropertyAttribute]
        private ObservableCollection<KeyValuePair<float, string>> _angleList = new ObservableCollection<KeyValuePair<float, string>>();

        /// <summary>
        /// Backing field for SelectedAngle, whose setter also drives RotationAngle and whether
        /// manual angle entry is enabled.
        /// </summary>
        private float _selectedAngle;

        private float _rotationAngle = default;

        /// <summary>
        /// True only while RotationAngle is non-zero, as kept by UpdateExecuteRotationEnabled.
        /// </summary>
        [ObservablePropertyAttribute]
        private bool _isExecuteRotationEnabled = default;

        private bool _isRotationAngleEnabled = default;

        [ObservablePropertyAttribute]
        private bool _isCenterXEnabled;

        [ObservablePropertyAttribute]
        private bool _isCenterYEnabled;

        [ObservablePropertyAttribute]
        private bool _isCenterZEnabled;

        /// <summary>
        /// The generator exposes this as SimImageSource. OnPropertyChanged returns early for that
        /// name, so frequent preview frames never reach the undo or Unity logic.
        /// </summary>
        [ObservablePropertyAttribute]
        public BitmapImage _simImageSource;

        /// <summary>
        /// True only while a Unity update is being applied; the Notify methods check it so values
        /// received from Unity are not sent back.
        /// </summary>
        private bool isUnitySend;

        /// <summary>
        /// 14 for Japanese and 12 for every other language, as set by UpdateFontSizeByLanguage.
        /// </summary>
        [ObservablePropertyAttribute]
        private double _radioTextFontSize = 14;

        /// <summary>
        /// Builds the angle list, then seeds the position and rotation fields from the master-data
        /// camera object with IsInit raised, so these assignments record no undo entry and send
        /// nothing to Unity.
        /// </summary>
        public Camera3DTransformPageViewModel()
        {
            // Activating runs the OnActivated registrations, so Unity updates and undo messages
            // reach this instance from construction on.
            if (!IsActive)
            {
                IsActive = true;
            }

            //多言語対応
            UpdateFontSizeByLanguage();

            // Runs before the camera lookup so the angle combo box has items even when no camera
            // object is found.
            initSelectedAngle();

            this.Cameraobject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            this.updateObjectMsg = CommunicationMsg.CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            if (this.Cameraobject != null)
            {
                // OnPropertyChanged does nothing while IsInit is true, which keeps the initial
                // copy from ConfigInfo from creating history or echoing back to Unity.
                this.IsInit = true;
                this.Position_X = this.Cameraobject.ConfigInfo.Center.X;
                this.Position_Y = this.Cameraobject.ConfigInfo.Center.Y;
                this.Position_Z = this.Cameraobject.ConfigInfo.Center.Z;
                this.Rotation_X = this.Cameraobject.ConfigInfo.Rotation.X;
                this.Rotation_Y = this.Cameraobject.ConfigInfo.Rotation.Y;
                this.Rotation_Z = this.Cameraobject.ConfigInfo.Rotation.Z;

                // Only the first entry of StageList(true) is read; the null check covers a null
                // entry.
                var stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                if (stage != null)
                {
                    // Each bound is a fixed extent shifted by the stage's user coordinate. For
                    // example, UserCoordinate.X = 10 gives an X range of -260 to 240.
                    Position_X_Min = -250 - stage.UserCoordinate.X;
                    Position_X_Max = 250 - stage.UserCoordinate.X;
                    Position_Y_Min = -500 - stage.UserCoordinate.Y;
                    Position_Y_Max = 500 - stage.UserCoordinate.Y;
                    Position_Z_Min = -250 - stage.UserCoordinate.Z;
                    Position_Z_Max = 250 - stage.UserCoordinate.Z;

                    CenterMinX = -250 - stage.UserCoordinate.X;
                    CenterMaxX = 250 - stage.UserCoordinate.X;
                    CenterMinY = -500 - stage.UserCoordinate.Y;
                    CenterMaxY = 500 - stage.UserCoordinate.Y;
                    CenterMinZ = -250 - stage.UserCoordinate.Z;
                    CenterMaxZ = 250 - stage.UserCoordinate.Z;
                }
                // IsInit is cleared only inside the null check, so when no camera object is found
                // it keeps whatever value it had before.
                this.IsInit = false;
            }
        }

        /// <summary>
        /// 水平平面のRadioBox
        /// </summary>
        public bool IsHorizontalPlaneMode
        {
            get => _isHorizontalPlaneMode;
            set
            {
                SetProperty(ref _isHorizontalPlaneMode, value);
                // The horizontal-plane mode locks the Y centre input and unlocks it when cleared.
                // The vertical-plane mode does the same for X, and roll does it for Z.
                if (value)
                {
                    IsCenterYEnabled = false;
                }
                else
                {
                    IsCenterYEnabled = true;
                }
            }
        }

        /// <summary>
        /// 垂直平面のRadioBox
        /// </summary>
        public bool IsVerticalPlaneMode
        {
            get => _isVerticalPlaneMode;
            set
            {
                SetProperty(ref _isVerticalPlaneMode, value);
                // This setter changes only its own enable flag; it does not clear the other two
                // modes.
                if (value)
                {
                    IsCenterXEnabled = false;
                }
                else
                {
                    IsCenterXEnabled = true;
                }
            }
        }

        /// <summary>
        /// ロールのRadioBox
        /// </summary>
        public bool IsRollMode
        {
            get => _isRollMode;
            set
            {
                SetProperty(ref _isRollMode, value);
                // Roll locks the Z centre input, matching the mode numbering in GetAngleMode,
                // where roll is 2.
                if (value)
                {
                    IsCenterZEnabled = false;
                }
                else
                {
                    IsCenterZEnabled = true;
                }
            }
        }

        /// <summary>
        /// Choosing a preset copies its angle into RotationAngle. For example, choosing 90 sets
        /// RotationAngle to 90, locks the manual input and enables Execute. Choosing the manual
        /// entry (key 0) resets RotationAngle to 0 and reopens the input.
        /// </summary>
        public float SelectedAngle
        {
            get { return _selectedAngle; }
            set
            {
                SetProperty(ref _selectedAngle, value);
                RotationAngle = value;
                // The check reads the property after SetProperty has stored the new value, so it
                // tests the value just selected.
                if (this.SelectedAngle != 0)
                {
                    this.IsRotationAngleEnabled = false;
                }
                else
                {
                    this.IsRotationAngleEnabled = true;
                }
            }
        }

        // 回転角度
        public float RotationAngle
        {
            get => _rotationAngle;
            set
            {
                // Every change re-evaluates the Execute button, whether it comes from a preset or
                // from manual input.
                SetProperty(ref _rotationAngle, value);
                UpdateExecuteRotationEnabled();
            }
        }

        /// <summary>
        /// 回転角度入力エリアのEnabledプロパティ
        /// </summary>
        public bool IsRotationAngleEnabled
        {
            get => _isRotationAngleEnabled;
            set
            {
                SetProperty(ref _isRotationAngleEnabled, value);
            }
        }

        [RelayCommand]
        public void InitContentsSettingsData(object obj)
        {
            // A null argument becomes an empty string and, like any unlisted name, matches no
            // case, so nothing is reset. InitShowData performs the same dispatch.
            var data = obj == null ? string.Empty : obj.ToString();
            switch (data)
            {
                // 移動
                case "Position":
                {
                    this.LoadPositionData(this.ObjectId);
                    break;
                }
                // 回転
                case "Rotation":
                {
                    this.LoadRotationData(this.ObjectId);
                    break;
                }
                // 中心点を指定して回転
                case "CenteredRotation":
                {
                    this.LoadCenteredRotationData(this.ObjectId);
                    break;
                }
            }
        }

        /// <summary>
        /// 画面ロード時の処理
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Loaded(object obj)
        {
            // 画面起動中はインスタンスを保持
            zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;
            //イメージ取得開始
            StartReceivingImages();
        }

        /// <summary>
        /// 画面クローズ時の処理
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
            //イメージ取得停止
            StopReceivingImages();
        }

        /// <summary>
        /// Creates the shared zoom window on first use from the current preview image and camera
        /// type, then shows it only if it is not already open.
        /// </summary>
        [RelayCommand]
        public void Zoom(object obj)
        {
            // The static field is shared across page instances, so a window created by another
            // page is reused here.
            if (Camera3DSimSettingPage.Sim_ZoomInPage == null)
            {
                // 新規インスタンスを作成
                zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage = new SimZoomInPages(SimImageSource, Cameraobject.CameraInfo.DeviceType);
            }
            zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;
            // Only Nikon and GiGE cameras open the window, with different first size arguments;
            // any other device type leaves it hidden.
            if (!zoomInPage.SimZoomInPageStatus())
            {
                if (Cameraobject.CameraInfo.DeviceType == CameraTypes.Nikon)
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 450, 600);
                }
                // KServerはAWの下あるのSubPage、設置位置が違いから400で良い
                else if(Cameraobject.CameraInfo.DeviceType == CameraTypes.GiGE)
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 400, 600);
                }

            }
        }

        /// <summary>
        /// カメラキャプチャボタン
        /// </summary>
        [RelayCommand]
        private void CameraCapture()
        {   
            // Turns the texture receiver on, polls for a frame, and saves it to the project's
            // capture folder. The receiver is turned off afterwards whether or not a frame
            // arrived.
            IntPtr frame = IntPtr.Zero;

            // 画像取得開始
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(Cameraobject.TextureReceiver, true);
            // Waits about 5 seconds for a frame, as ImageReader.CreateCameraImage does; if none
            // arrives frame stays zero and nothing is saved.
            int MaxTry = 50;
            int currentTry = 0;
            // Tracing the loop: if the third call returns a frame, the loop has slept three times
            // (about 270 ms) and exits with currentTry = 3.
            while (frame == IntPtr.Zero && currentTry < MaxTry)
            {
                Thread.Sleep(90);
                frame = _iIAUnityCommunicationNative.GetVideoFrame(Cameraobject.TextureReceiver);
                currentTry++;
            }

            if (frame != IntPtr.Zero)
            {
                uint width = 0, height = 0;
                // The width and height are filled in by reference during the read and are then
                // used to build the bitmap.
                byte[] buffer = _imageReader.getImageBuffer(frame, ref width, ref height);
                BitmapImage bitmapSource = _imageReader.ByteArrayToBitmapImage(buffer, (int)width, (int)height);

                //画像保存
                string CurrentDate = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string fileName = "Capture_" + CurrentDate + ".png";

                // 撮影の保存ファイルパス
                string folderPath = ProjectManager.GetInstance().GetCameraCapturePath();
                // The file name is appended directly to the folder path, so the file lands inside
                // the folder only when the returned path ends with a separator.
                string picSourcePath = folderPath + fileName;

                System.IO.Directory.CreateDirectory(folderPath);

                // Converts the bitmap to 24-bit BGR before encoding, and freezes it so the
                // transformed bitmap can read it as a fixed source.
                FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap(
                        bitmapSource,
                        PixelFormats.Bgr24,
                        null,
                        0);
                convertedBitmap.Freeze();
                // A Y scale of -1 flips the image vertically, so the saved PNG is mirrored
                // top-to-bottom relative to the raw frame buffer.
                TransformedBitmap transformBitmap = new TransformedBitmap(
                    convertedBitmap,
                    new ScaleTransform(1, -1)
                );
                // FileMode.Create overwrites any existing file of the same name, such as a second
                // capture taken within the same second.
                using (var fs = new FileStream(picSourcePath, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(transformBitmap));
                    encoder.Save(fs);
                }

                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("SM_SIM_Capture_Title"), LanguageUtils.GetLanguageText("SM_SIM_Capture_Content"));
            }
            // 画像取得終了
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(Cameraobject.TextureReceiver, false);

        }

        /// <summary>
        /// Packs the centre point, angle and plane mode into a CenteredRotationObject and asks
        /// Unity to compute the rotation. The undo snapshot is taken before the request, and the
        /// entry is completed in the callback.
        /// </summary>
        [RelayCommand]
        public void ExecuteRotation()
        {
            UpdateObjectMsg updateObjectMsg = CommunicationMsg.CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            CenteredRotationInfo info = new CenteredRotationInfo();
            info.RotationCenter = new IIAVector3()
            {
                X = Utilities.Utilities.GetNumberFloat2(Center_X, 6),
                Y = Utilities.Utilities.GetNumberFloat2(Center_Y, 6),
                Z = Utilities.Utilities.GetNumberFloat2(Center_Z, 6),
            };
            info.RotationAngle = RotationAngle;
            // If no mode flag is set, the mode falls back to 0, the same value as the horizontal
            // plane.
            info.AngleMode = GetAngleMode(IsHorizontalPlaneMode, IsVerticalPlaneMode, IsRollMode);

            CenteredRotationObject co = new CenteredRotationObject();
            co.RotationCenter = info.RotationCenter;
            co.RotationAngle = info.RotationAngle;
            co.AngleMode = info.AngleMode;

            // 操作履歴を作る
            CreateTransformUndoHistory(TransformOperate.PositionRotation);
            // In the callback, the current position and rotation properties are sent to Unity and
            // written to ConfigInfo, and then the undo entry is closed with the stored values.
            updateObjectMsg.CalcCenteredRotationWpf(ObjectId, co, v =>
            {
                NotifyUnityPosition(this.ObjectId);
                SaveChangeInfoCenter(this.ObjectId);

                NotifyUnityRotation(this.ObjectId);
                SaveChangeInfoRotation(this.ObjectId);
                // This must follow the two SaveChangeInfo calls, because AddTransformUndoHistory
                // reads the new state from ConfigInfo.
                AddTransformUndoHistory();
            });
        }

        #region === オーバーライド ===
        /// <summary>
        /// BasePageViewModelのオーバーライド
        /// </summary>
        /// <param name="obj"></param>
        public override void InitShowData(object obj)
        {
            // Resets the inputs for the named section; Position and Rotation also push a zero
            // change through the undo and Unity path, as their loaders show.
            var data = obj == null ? string.Empty : obj.ToString();
            switch (data)
            {
                // 移動
                case "Position":
                    {
                        this.LoadPositionData(this.ObjectId);
                        break;
                    }
                // 回転
                case "Rotation":
                    {
                        this.LoadRotationData(this.ObjectId);
                        break;
                    }
                // 中心点を指定して回転
                case "CenteredRotation":
                    {
                        this.LoadCenteredRotationData(this.ObjectId);
                        break;
                    }
            }
        }

        /// <summary>
        /// Central handler for user edits. The property name is cut at its first underscore, and
        /// only the position and rotation prefixes lead to an undo entry, a notice to Unity and a
        /// write to master data.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Reloads, Unity updates and undo replays raise IsInit so their property changes stop
            // here.
            if (!this.IsInit)
            {
                string? n = e.PropertyName;
                if (!string.IsNullOrEmpty(n))
                {
                    // Preview frames change this property continually, so it is skipped before the
                    // stage lookup and bounds work below.
                    if(n.Equals("SimImageSource"))
                    {
                        return;
                    }

                    // The bounds are recomputed on every qualifying change, so a moved stage
                    // coordinate takes effect at the next edit.
                    var stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                    if (stage != null)
                    {
                        // IsInit must be raised here: a name such as Position_X_Min cuts down to
                        // "position", so without it each bound assignment would create history and
                        // notify Unity recursively.
                        this.IsInit = true;
                        Position_X_Min = -250 - stage.UserCoordinate.X;
                        Position_X_Max = 250 - stage.UserCoordinate.X;
                        Position_Y_Min = -500 - stage.UserCoordinate.Y;
                        Position_Y_Max = 500 - stage.UserCoordinate.Y;
                        Position_Z_Min = -250 - stage.UserCoordinate.Z;
                        Position_Z_Max = 250 - stage.UserCoordinate.Z;

                        CenterMinX = -250 - stage.UserCoordinate.X;
                        CenterMaxX = 250 - stage.UserCoordinate.X;
                        CenterMinY = -500 - stage.UserCoordinate.Y;
                        CenterMaxY = 500 - stage.UserCoordinate.Y;
                        CenterMinZ = -250 - stage.UserCoordinate.Z;
                        CenterMaxZ = 250 - stage.UserCoordinate.Z;
                        this.IsInit = false;
                    }

                    // For example, Rotation_Y cuts down to "rotation", while Center_X cuts down to
                    // "center" and IsCenterXEnabled has no underscore, so neither of those
                    // triggers anything.
                    n = n.Trim();
                    int index = n.IndexOf("_");
                    if (index > -1)
                    {
                        //移動の値が変わる
                        n = n.Substring(0, index).ToLower();
                        // The order matters: the snapshot must be taken before
                        // SaveChangeInfoCenter overwrites ConfigInfo, and AddTransformUndoHistory
                        // then reads the new values back.
                        if (n == "position")
                        {
                            // 操作履歴を作る
                            CreateTransformUndoHistory(TransformOperate.Position);
                            this.NotifyUnityPosition(this.ObjectId);
                            SaveChangeInfoCenter(this.ObjectId);
                            AddTransformUndoHistory();
                        }
                        //回転の値が変わる
                        else if (n == "rotation")
                        {
                            // 操作履歴を作る
                            CreateTransformUndoHistory(TransformOperate.Rotation);
                            // The same snapshot, send, save and close sequence as for position,
                            // using rotation values sent to one place instead of six.
                            this.NotifyUnityRotation(this.ObjectId);
                            SaveChangeInfoRotation(this.ObjectId);
                            AddTransformUndoHistory();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wires this instance to close requests, Unity position and rotation updates, the
        /// image-close signal, and undo enable and disable signals.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // WeakReferenceMessenger throws if a recipient registers twice for the same token, so
            // several tokens are unregistered before they are registered again.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);

            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.CameraImageClose);
            // Only requests whose ObjectId matches this page receive a reply, as handled in
            // CheckCanbeClose.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(
                this,
                MessageToken.SettingExpandPageClose,
                (o, m) =>
                {
                    this.CheckCanbeClose(m);
                }
            );
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.DeviceUpdateConfigInfoCenter,
                (o, m) =>
                {
                    UpdateDeviceConfigInfoCenter(m);
                }
            );
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.DeviceUpdateConfigInfoRotation,
                (o, m) =>
                {
                    this.UpdateDeviceConfigInfoRotation(m);
                }
            );
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.CameraImageClose,
                (o, m) =>
                {
                    //イメージ取得停止
                    StopReceivingImages();
                }
            );
            // The two SimUndoCommand handlers toggle undo participation when the simulated camera
            // is switched, calling BaseOnDeactivated and BaseOnLoad.
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.SimUndoCommandDeactivate,
                (o, m) =>
                {
                    //UIUDo操作実行できない
                    BaseOnDeactivated();
                }
            );
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.SimUndoCommandActivation,
                (o, m) =>
                {
                    //UIUDo操作実行できる
                    BaseOnLoad();
                }
            );
        }

        /// <summary>
        /// Removes the handlers registered in OnActivated so a deactivated page stops receiving
        /// Unity and undo messages.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);

        }

        /// <summary>
        /// Drops this page's undo registration and then runs the owner-supplied action;
        /// UnUIUndoAction must be assigned before this is called.
        /// </summary>
        public void BaseOnDeactivated()
        {
            //カメラを切り替え、UndoActionを消去する
            SimUnregisterUndoAction();
            //非表示のundoボタンのActionは消去
            UnUIUndoAction.Invoke();
        }

        /// <summary>
        /// The reverse of BaseOnDeactivated: re-registers for undo and runs UIUndoAction, which
        /// must not be null.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            //カメラを切り替える、UndoActionを消去する
            UIUndoAction.Invoke();
        }
        #endregion === オーバーライド ===

        #region === プライベートメソッド ===
        /// <summary>
        /// 画像取得開始
        /// </summary>
        private void StartReceivingImages()
        {
            // The reader is a single shared instance, so another page's session is stopped before
            // this page takes it over.
            _imageReader = CommonGlobal.Sim_ImageReader;
            
            // A running session is stopped first, and the wait gives it time to end before this
            // camera is attached.
            if (_imageReader._isLoading)
            {
                //新規接続を消去る
                StopReceivingImages();
                //次、正確に接続するため、待つ
                Thread.Sleep(600);
            }
            //画角を加える，ロードする
            _imageReader.SimCameraObject = Cameraobject;
            // ImageLoaded イベントにメソッドを登録
            _imageReader.ImageLoaded += OnImageLoaded;

            // Frames then arrive through OnImageLoaded until StopReceivingImages or a
            // CameraImageClose message stops the reader.
            _imageReader.StartLoading();
        }

        /// <summary>
        /// 画像取得停止
        /// </summary>
        private void StopReceivingImages()
        {
            // イメージ取得停止
            _imageReader = CommonGlobal.Sim_ImageReader;
            // Unsubscribing a handler that was never added does nothing, so this is harmless when
            // the page never started receiving.
            _imageReader.ImageLoaded -= OnImageLoaded;

            _imageReader.StopLoading();
        }

        /// <summary>
        /// プロパティSimImageSourceに画像更新
        /// </summary>
        /// <param name="bitmapSource"></param>
        private void OnImageLoaded(BitmapImage bitmapSource)
        {
            // Assigning this raises a property change that OnPropertyChanged ignores, so the view
            // refreshes without touching the undo logic.
            SimImageSource = bitmapSource;
 
            // Frames go to the zoom window only while it reports itself open.
            if (zoomInPage != null && zoomInPage.SimZoomInPageStatus())
            {
                zoomInPage.UpdateImage(SimImageSource);
            }
        }

        /// <summary>
        /// Attaches this camera to the shared reader and returns one image as bytes, without
        /// subscribing to the frame event.
        /// </summary>
        public byte[] GetPreViewImage()
        {
            //画角を加える，画像をストリーミング
            ImageReader imageReader = CommonGlobal.Sim_ImageReader;
            imageReader.SimCameraObject = Cameraobject;

            return imageReader.GetCameraImage();
        }

        /// <summary>
        /// クローズ要求メッセージを受け取った時、クローズ可能と返信する
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Close requests for other objects are left unanswered so that the matching page can
            // reply.
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }
            message.Reply(true);
        }

        /// <summary>
        /// Refreshes the fields from the cached camera object under IsInit, so the reload creates
        /// no history and is not echoed to Unity, and then resets the centred-rotation inputs.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            // IsInit is raised before the base call so that any properties the base updates are
            // ignored as well.
            this.IsInit = true;

            base.UpdateShowData(message);

            var Cameraobject = this.Cameraobject;
            if (Cameraobject != null)
            {
                this.Position_X = Cameraobject.ConfigInfo.Center.X;
                this.Position_Y = Cameraobject.ConfigInfo.Center.Y;
                this.Position_Z = Cameraobject.ConfigInfo.Center.Z;
                this.Rotation_X = Cameraobject.ConfigInfo.Rotation.X;
                this.Rotation_Y = Cameraobject.ConfigInfo.Rotation.Y;
                this.Rotation_Z = Cameraobject.ConfigInfo.Rotation.Z;
            }

            // This call runs while IsInit is still true, so the reset of its inputs reaches no
            // handler logic beyond the early check.
            this.LoadCenteredRotationData(this.ObjectId);

            this.IsInit = false;
        }

        /// <summary>
        /// 移動の初期化
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void LoadPositionData(string objID)
        {
            // Zeros the position inputs. Z is first parked at a tiny non-zero value under IsInit,
            // so the final assignment of 0 is a real change that OnPropertyChanged handles.
            this.IsInit = true;
            this.Position_X = 0;
            this.Position_Y = 0;
            // A setter generated by ObservableProperty raises only when the value differs, so
            // without this step Z would stay at 0 and the last line would raise nothing.
            this.Position_Z = 0.000001d;
            this.IsInit = false;
            // This single change creates a Position undo entry and sends (0, 0, 0) to Unity and
            // master data.
            this.Position_Z = 0;
        }

        /// <summary>
        /// 回転の初期化
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void LoadRotationData(string objID)
        {
            // Uses the same park-then-zero trick as LoadPositionData, here with Rotation_Z, so one
            // rotation change of (0, 0, 0) is recorded and sent.
            this.IsInit = true;
            this.Rotation_X = default;
            this.Rotation_Y = default;
            this.Rotation_Z = 0.00001d;
            this.IsInit = false;
            this.Rotation_Z = 0;
        }

        /// <summary>
        /// 中心点を指定して回転の初期化
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void LoadCenteredRotationData(string objID)
        {
            // Restores the default state: the horizontal plane, with the Y centre input locked, a
            // zero centre and no angle. Execute ends up disabled.
            IsHorizontalPlaneMode = true;
            IsVerticalPlaneMode = false;
            IsRollMode = false;
            IsCenterXEnabled = true;
            IsCenterYEnabled = false;
            IsCenterZEnabled = true;
            Center_X = 0;
            Center_Y = 0;
            Center_Z = 0;
            RotationAngle = 0;
            // Setting SelectedAngle to 0 also sets RotationAngle back to 0 and re-enables manual
            // angle entry through its setter.
            SelectedAngle = 0;
            IsExecuteRotationEnabled = false;
            IsRotationAngleEnabled = true;
        }

        /// <summary>
        /// Maps the radio modes to the integer sent in CenteredRotationInfo, checking them in
        /// order: horizontal 0, vertical 1, roll 2.
        /// </summary>
        private int GetAngleMode(bool isHorizontalPlaneMode, bool isVerticalPlaneMode, bool isRollMode)
        {
            // If no flag is set, 0 is kept, so the result is the same as for the horizontal plane.
            int result = 0;
            if (isHorizontalPlaneMode)
            {
                result = 0;
            }
            else if (isVerticalPlaneMode)
            {
                result = 1;
            }
            else if (isRollMode)
            {
                result = 2;
            }
            return result;
        }

        /// <summary>
        /// Unityへ位置情報を通知する。
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityPosition(string objID)
        {
            // Skipped while a Unity update is being applied, so positions that came from Unity are
            // not sent straight back.
            if (this.isUnitySend)
            {
                return;
            }
            IIAVector3 center = new IIAVector3();
            // Positions pass through GetNumberFloat2 with 6 as the second argument, the same as in
            // SaveChangeInfoCenter, so Unity and master data receive matching values.
            center.X = Utilities.Utilities.GetNumberFloat2(this.Position_X, 6);
            center.Y = Utilities.Utilities.GetNumberFloat2(this.Position_Y, 6);
            center.Z = Utilities.Utilities.GetNumberFloat2(this.Position_Z, 6);
            this.updateObjectMsg.UpdateConfigInfo_CenterWpf(this.ObjectId, center, v =>
            {
                // なし
            });
        }

        /// <summary>
        /// Unityへ回転情報を通知する。
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityRotation(string objID)
        {
            if (this.isUnitySend)
            {
                return;
            }

            IIAVector3 rotation = new IIAVector3();
            // Rotations use 1 as the second argument here and in SaveChangeInfoRotation, unlike
            // the 6 used for positions.
            rotation.X = Utilities.Utilities.GetNumberFloat2(this.Rotation_X, 1);
            rotation.Y = Utilities.Utilities.GetNumberFloat2(this.Rotation_Y, 1);
            rotation.Z = Utilities.Utilities.GetNumberFloat2(this.Rotation_Z, 1);
            this.updateObjectMsg.UpdateConfigInfo_RotationWpf(this.ObjectId, rotation, v =>
            {
                // なし
            });
        }

        /// <summary>
        /// Unityから位置情報を更新する。
        /// </summary>
        /// <param name="obj">オブジェクト配列</param>
        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            // Both flags are raised for the whole update: IsInit silences OnPropertyChanged, and
            // isUnitySend blocks the Notify methods.
            this.isUnitySend = true;
            this.IsInit = true;
            var objs = (object[])obj;
            // The payload is expected to be an object[] of length 2: element 0 is the object IDs
            // and element 1 is the matching vectors. The vector at the same index as this
            // object's ID is applied.
            if (objs.Length == 2)
            {
                // For example, if ids are {"A", "B"} and this page's ObjectId is "B", the loop
                // matches at i = 1 and applies the second vector.
                var ids = (string[])objs[0];
                if (ids.Length != 0)
                {
                    for (var i = 0; i < ids.Length; i++)
                    {
                        if (ids[i] == this.ObjectId)
                        {
                            var conf = (IIAVector3[])objs[1];
                            if (conf.Length != 0)
                            {
                                // The position bounds are refreshed before the values are
                                // assigned, so the new position is shown against the current stage
                                // range.
                                var stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                                if (stage != null)
                                {
                                    Position_X_Min = -250 - stage.UserCoordinate.X;
                                    Position_X_Max = 250 - stage.UserCoordinate.X;
                                    Position_Y_Min = -500 - stage.UserCoordinate.Y;
                                    Position_Y_Max = 500 - stage.UserCoordinate.Y;
                                    Position_Z_Min = -250 - stage.UserCoordinate.Z;
                                    Position_Z_Max = 250 - stage.UserCoordinate.Z;
                                }

                                // The vectors are indexed by the ID's position, so the vector
                                // array must be at least as long as the ID array.
                                var info = conf[i];
                                this.Position_X = info.X;
                                this.Position_Y = info.Y;
                                this.Position_Z = info.Z;

                                // The received values are written straight into ConfigInfo and no
                                // undo entry is created, because only local edits are recorded.
                                this.SaveChangeInfoCenter(this.ObjectId);
                            }

                        }
                    }
                }
            }
            // Both flags are cleared even when the payload does not match, so later user edits are
            // handled normally.
            this.IsInit = false;
            this.isUnitySend = false;
        }

        /// <summary>
        /// Unityから回転情報を更新する。
        /// </summary>
        /// <param name="obj">オブジェクト配列</param>
        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            // Same flow as UpdateDeviceConfigInfoCenter, but with no bounds refresh, and it
            // accepts only a three-element payload.
            this.isUnitySend = true;
            this.IsInit = true;
            var objs = (object[])obj;
            // Only elements 0 and 1 are read here; the third element is not used by this method.
            if (objs.Length == 3)
            {
                var ids = (string[])objs[0];
                if (ids.Length != 0)
                {
                    for (var i = 0; i < ids.Length; i++)
                    {
                        if (ids[i] == this.ObjectId)
                        {
                            var conf = (IIAVector3[])objs[1];
                            if (conf.Length != 0)
                            {
                                // The rotation vector at the same index as the matched ID is
                                // copied into the fields and then saved to ConfigInfo.
                                var info = conf[i];
                                this.Rotation_X = info.X;
                                this.Rotation_Y = info.Y;
                                this.Rotation_Z = info.Z;

                                this.SaveChangeInfoRotation(this.ObjectId);
                            }
                        }
                    }
                }
            }
            this.IsInit = false;
            this.isUnitySend = false;
        }

        /// <summary>
        /// config情報を更新
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoCenter(string objID)
        {
            // Looks up the master-data object by ID on each call rather than using the cached
            // Cameraobject field.
            CameraObject obj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);

            if (obj != null)
            {
                IIAVector3 center = new IIAVector3();
                center.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
                center.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
                center.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);

                // A new vector replaces ConfigInfo.Center entirely; callers that snapshot for undo
                // must do so before this point.
                obj.ConfigInfo.Center = center;
            }
        }

        private void UpdateExecuteRotationEnabled()
        {
            // For example, a RotationAngle of 0 disables Execute, and 22.5 enables it.
            IsExecuteRotationEnabled = (RotationAngle != 0);
        }
        /// <summary>
        /// config情報を更新
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoRotation(string objID)
        {
            CameraObject obj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);

            if (obj != null)
            {
                IIAVector3 rotation = new IIAVector3();
                // Uses the same conversion and second argument of 1 as NotifyUnityRotation, so
                // master data matches what Unity received.
                rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
                rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
                rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);

                obj.ConfigInfo.Rotation = rotation;
            }
        }

        /// <summary>
        /// 操作履歴用データを準備する
        /// </summary>
        /// <param name="operate"></param>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo is locked, the method returns without touching undoHistory, and
            // AddTransformUndoHistory makes the same check.
            if (UndoUtils.IsLocked())
            {
                return;
            }

            // undoHistory is shared with AddTransformUndoHistory, so the two calls must run as a
            // pair, with the change applied between them.
            undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = this.ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;

            // A missing object clears undoHistory, which makes the matching
            // AddTransformUndoHistory call do nothing.
            GeneralObject targetObject = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (targetObject == null)
            {
                undoHistory = null;
                return;
            }

            // 操作履歴下追加
            switch (operate)
            {
                // 位置
                case TransformOperate.Position:
                    // The component values are copied into new vectors, so the snapshot is not the
                    // same vector instance that SaveChangeInfo later replaces.
                    undoHistory.OldTransformDate = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Center.X,
                        Y = targetObject.ConfigInfo.Center.Y,
                        Z = targetObject.ConfigInfo.Center.Z
                    };
                    break;
                // 回転
                case TransformOperate.Rotation:
                    undoHistory.OldTransformDate = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Rotation.X,
                        Y = targetObject.ConfigInfo.Rotation.Y,
                        Z = targetObject.ConfigInfo.Rotation.Z
                    };
                    break;
                // 配置情報の位置と回転
                case TransformOperate.PositionRotation:
                    // A combined operation stores both vectors in a ConfigInformation;
                    // OnUndoCallback casts to this type for PositionRotation.
                    ConfigInformation configInfo = new ConfigInformation();
                    configInfo.Center = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Center.X,
                        Y = targetObject.ConfigInfo.Center.Y,
                        Z = targetObject.ConfigInfo.Center.Z
                    };
                    configInfo.Rotation = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Rotation.X,
                        Y = targetObject.ConfigInfo.Rotation.Y,
                        Z = targetObject.ConfigInfo.Rotation.Z
                    };

                    undoHistory.OldTransformDate = configInfo;
                    break;
            }
        }

        /// <summary>
        /// 操作履歴用データを登録する
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            // Completes the entry opened by CreateTransformUndoHistory by reading the now-updated
            // ConfigInfo as the new state, and registers it with UndoUtils.
            if (UndoUtils.IsLocked())
            {
                return;
            }

            // A null entry means CreateTransformUndoHistory was skipped or found no object, so
            // nothing is registered.
            if (undoHistory == null)
            {
                return;
            }

            GeneralObject targetObject = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (targetObject == null)
            {
                undoHistory = null;
                return;
            }

            // 操作履歴下追加
            switch (undoHistory.Operate)
            {
                // 位置
                case TransformOperate.Position:
                    undoHistory.NewTransformDate = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Center.X,
                        Y = targetObject.ConfigInfo.Center.Y,
                        Z = targetObject.ConfigInfo.Center.Z
                    };

                    // Registration happens inside each case, so an Operate value outside these
                    // three cases is never added.
                    UndoUtils.Add(undoHistory);
                    break;
                // 回転
                case TransformOperate.Rotation:
                    undoHistory.NewTransformDate = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Rotation.X,
                        Y = targetObject.ConfigInfo.Rotation.Y,
                        Z = targetObject.ConfigInfo.Rotation.Z
                    };

                    UndoUtils.Add(undoHistory);
                    break;
                // 位置と回転
                case TransformOperate.PositionRotation:
                    ConfigInformation configInfo = new ConfigInformation();
                    configInfo.Center = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Center.X,
                        Y = targetObject.ConfigInfo.Center.Y,
                        Z = targetObject.ConfigInfo.Center.Z
                    };
                    configInfo.Rotation = new IIAVector3()
                    {
                        X = targetObject.ConfigInfo.Rotation.X,
                        Y = targetObject.ConfigInfo.Rotation.Y,
                        Z = targetObject.ConfigInfo.Rotation.Z
                    };
                    undoHistory.NewTransformDate = configInfo;

                    UndoUtils.Add(undoHistory);
                    break;
            }
        }

        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Handles only history for this object that was recorded by a page of this same type;
            // returning 0 leaves the entry to other recipients.
            if (message.ObjId != this.ObjectId || message.OwnerUIParts.GetType() != this.GetType())
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                TransformUndoHistory tempUndoHistory = (TransformUndoHistory)message;
                IIAVector3 newData;
                List<string> objIds;
                switch (tempUndoHistory.Operate)
                {
                    // 位置
                    case TransformOperate.Position:
                        // IsInit is raised so the property assignments below do not record fresh
                        // history; the explicit Notify and Save calls then apply the values.
                        IsInit = true;
                        // Undo restores the old snapshot; any other DataType applies the new one.
                        if (message.DataType == HistoryType.Undo)
                        {
                            newData = (IIAVector3)tempUndoHistory.OldTransformDate;
                        }
                        else
                        {
                            newData = (IIAVector3)tempUndoHistory.NewTransformDate;
                        }
                        // viewmodel更新
                        Position_X = newData.X;
                        Position_Y = newData.Y;
                        Position_Z = newData.Z;
                        // MasterData更新
                        NotifyUnityPosition(tempUndoHistory.ObjId);
                        // Master data is written after Unity is notified; isUnitySend is not
                        // raised here, so the notice is actually sent.
                        SaveChangeInfoCenter(tempUndoHistory.ObjId);
                        IsInit = false;
                        break;

                    // 回転
                    case TransformOperate.Rotation:
                        IsInit = true;
                        if (message.DataType == HistoryType.Undo)
                        {
                            newData = (IIAVector3)tempUndoHistory.OldTransformDate;
                        }
                        else
                        {
                            newData = (IIAVector3)tempUndoHistory.NewTransformDate;
                        }
                        // viewmodel更新
                        Rotation_X = newData.X;
                        Rotation_Y = newData.Y;
                        Rotation_Z = newData.Z;
                        // MasterData更新
                        NotifyUnityRotation(tempUndoHistory.ObjId);
                        SaveChangeInfoRotation(tempUndoHistory.ObjId);
                        IsInit = false;
                        break;

                    // 位置と回転
                    case TransformOperate.PositionRotation:
                        IsInit = true;
                        ConfigInformation configInfo = null;
                        // The cast relies on PositionRotation entries always holding a
                        // ConfigInformation, as CreateTransformUndoHistory and
                        // AddTransformUndoHistory store.
                        if (message.DataType == HistoryType.Undo)
                        {
                            configInfo = (ConfigInformation)tempUndoHistory.OldTransformDate;
                        }
                        else
                        {
                            configInfo = (ConfigInformation)tempUndoHistory.NewTransformDate;
                        }
                        // viewmodel更新
                        Position_X = configInfo.Center.X;
                        Position_Y = configInfo.Center.Y;
                        Position_Z = configInfo.Center.Z;
                        Rotation_X = configInfo.Rotation.X;
                        Rotation_Y = configInfo.Rotation.Y;
                        Rotation_Z = configInfo.Rotation.Z;
                        // MasterData更新
                        NotifyUnityPosition(tempUndoHistory.ObjId);
                        NotifyUnityRotation(tempUndoHistory.ObjId);
                        SaveChangeInfoCenter(tempUndoHistory.ObjId);
                        SaveChangeInfoRotation(tempUndoHistory.ObjId);
                        IsInit = false;
                        break;
                }

                //ViewModel中では操作対象がないので、UnityにSend
                objIds = new List<string>();
                // A single-item list holding this object's ID is sent with DeviceSelected after
                // any replayed operation.
                objIds.Add(this.ObjectId);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(objIds, MessageToken.DeviceSelected);

                // 1 tells the caller this page handled the entry.
                return 1;
            }

            return 0;
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            //フォントサイズ
            UpdateFontSizeByLanguage();
            // Rebuilds the angle list so the manual option's label follows the new language.
            initSelectedAngle();
        }

        private void initSelectedAngle()
        {
            // The selected row is saved before Clear and restored afterwards, so rebuilding the
            // list keeps the same row selected.
            int index = SelectedAngleIndex;

            AngleList.Clear();
            // Index 0 is the manual option with key 0, which SelectedAngle treats as unlocking
            // free entry.
            AngleList.Add(new KeyValuePair<float, string>(0, LanguageUtils.GetLanguageText("S_CMN_Manual")));
            AngleList.Add(new KeyValuePair<float, string>(120, "360/3=120"));
            AngleList.Add(new KeyValuePair<float, string>(90, "360/4=90"));
            AngleList.Add(new KeyValuePair<float, string>(72, "360/5=72"));
            AngleList.Add(new KeyValuePair<float, string>(60, "360/6=60"));
            // The remaining keys are 360 divided by 3 through 16, written with at most one decimal
            // place, matching their labels.
            AngleList.Add(new KeyValuePair<float, string>((float)51.4, "360/7=51.4"));
            AngleList.Add(new KeyValuePair<float, string>(45, "360/8=45"));
            AngleList.Add(new KeyValuePair<float, string>(40, "360/9=40"));
            AngleList.Add(new KeyValuePair<float, string>(36, "360/10=36"));
            AngleList.Add(new KeyValuePair<float, string>((float)32.7, "360/11=32.7"));
            AngleList.Add(new KeyValuePair<float, string>(30, "360/12=30"));
            AngleList.Add(new KeyValuePair<float, string>((float)27.7, "360/13=27.7"));
            AngleList.Add(new KeyValuePair<float, string>((float)25.7, "360/14=25.7"));
            AngleList.Add(new KeyValuePair<float, string>(24, "360/15=24"));
            AngleList.Add(new KeyValuePair<float, string>((float)22.50, "360/16=22.5"));

            // The saved index is restored by position, so the list order above must stay stable
            // across rebuilds.
            SelectedAngleIndex = index;
        }

        /// <summary>
        /// 選択中の言語によってフォトサイズを修正する
        /// </summary>
        private void UpdateFontSizeByLanguage()
        {
            ApplicationSettingTypes.LangTypes curLanguage = (ApplicationSettingTypes.LangTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.LangType;
            // Compares the current global language setting with ja_JP; every other language gets
            // the smaller size.
            RadioTextFontSize = curLanguage == ApplicationSettingTypes.LangTypes.ja_JP ? 14 : 12;
        }
        #endregion === プライベートメソッド ===
    }
}
