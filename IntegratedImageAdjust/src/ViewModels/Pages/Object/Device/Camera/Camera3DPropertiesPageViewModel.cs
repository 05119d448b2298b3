/*
 * Backs a camera properties page, where a camera model and lens are picked from a JSON catalog and
 * a focal-length slider is bounded by the lens's wide and tele values. Loaded fills the catalog,
 * restores the saved choice through initData and subscribes to the shared ImageReader for live
 * simulation frames. Selection commands rebuild the lens list and focal range and then push the
 * full camera settings to Unity. Other bound-property changes send only the focal length. IsInit
 * and IsLoad are raised around programmatic updates so those updates neither send to Unity nor
 * re-enter the selection commands. CameraCapture polls the native receiver for one frame and saves
 * it as a vertically flipped PNG.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.Camera;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Windows;
using GarvoLio.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
    /// <summary>
    ///  デバイス・カメラ プロパティ画面
    /// </summary>
    public partial class Camera3DPropertiesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// サービスIIA
        /// </summary>
        private IIAUnityCommunicationNative? _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();

        /// <summary>
        /// デバイス･カメラ情報
        /// </summary>
        private LorviZa.Model.CameraObject? cameraInfo;

        /// <summary>
        /// 情報更新メッセージ
        /// </summary>
        private UpdateObjectMsg? updateObjectMsg;

        // 画像データ
        private ImageReader? _imageReader;

        // zoompage
        private LorviZa.Views.Pages.Object.Device.Camera.SimZoomInPages? zoomInPage;

        /// <summary>
        /// カメラ
        /// </summary>
        [ObservableProperty] public ObservableCollection<Camera3DInformation> _listCamera;

        /// <summary>
        /// 選択したカメラ
        /// </summary>
        [ObservableProperty] public Camera3DInformation _selectCamera;

        /// <summary>
        /// レンズ
        /// </summary>
        [ObservableProperty] public ObservableCollection<lens3DInformation> _listLens;

        /// <summary>
        /// 選択したレンズ
        /// </summary>
        [ObservableProperty] public lens3DInformation _selectLens;

        /// <summary>
        /// 選択したカメラのインデックス
        /// </summary>
        [ObservableProperty] public int _selectCameraIndex;

        /// <summary>
        /// 選択したレンズのインデックス
        /// </summary>
        [ObservableProperty] public int _selectLensIndex;

        /// <summary>
        /// カメラ焦点距離の最大値
        /// </summary>
        [ObservableProperty] public float _focalLenghtMax;

        /// <summary>
        /// カメラ焦点距離の最小値
        /// </summary>
        [ObservableProperty] public float _focalLenghtMin;

        /// <summary>
        /// シミュレーション
        /// </summary>
        [ObservableProperty] public BitmapImage _simImageSource;

        /// <summary>
        /// Forscubeがレスポンス未完了の状態で次リクエストを送信するのを防止するフラグ
        /// </summary>
        private bool isUnitySend = false;
        /// <summary>
        /// Raised by Loaded while initData sets the selection indices, so SelectCameraChange and
        /// SelectLensChange return at once instead of rebuilding the lens list or sending to Unity
        /// during restore.
        /// </summary>
        public bool IsLoad = false;

        #region 入力データ

        /// <summary>
        /// デバイス名
        /// </summary>
        [ObservableProperty]
        private string _deviceName = string.Empty;

        /// <summary>
        /// IPアドレス
        /// </summary>
        [ObservableProperty]
        private string _ipAddress = string.Empty;


        /// <summary>
        /// カメラ焦点距離
        /// </summary>
        [ObservableProperty]
        public float _focalLenght = 1.0f;

        /// <summary>
        /// カメラ焦点距離の利用可能（有効）状態
        /// </summary>
        [ObservableProperty]
        public bool _sliderIsEnabled = true;

        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Camera3DPropertiesPageViewModel()
        {
            // Activation goes through OnActivated, which registers the close-request handler;
            // OnDeactivated removes it again.
            IsActive = true;

            //マスターより、IDで対象のオブジェクトを取得
            cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as LorviZa.Model.CameraObject;

            //メッセージによるデータの更新
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<LorviZa.CommunicationMsg.UpdateObjectMsg>();
        }

        /// <summary>
        /// Resets the page to the first camera and first lens, sets the slider range from that lens
        /// and sends the full camera settings to Unity.
        /// </summary>
        [RelayCommand]
        public void InitCameraData(object obj)
        {
            // IsInit stays true while the indices and focal values are set, so OnPropertyChanged
            // does not send a separate focal-length update for each assignment.
            IsInit = true;
            SelectCameraIndex = 0;
            SelectLensIndex = 0;
            // The name match against ListLens[0] yields the first lens in the list; its range is
            // used below, e.g. wide 12 and tele 36 give min 12, max 36 and a starting value of 12.
            var selectLens = ListLens.ToList().FirstOrDefault(c => c.LensName.Equals(ListLens[0].LensName));
            try
            {
                // The throw is caught just below, so a missing lens is only logged and the focal
                // values keep their previous contents.
                if (selectLens == null) { throw new InvalidOperationException("Camera3DPropertiesPageViewModel.cs InitCameraData lens is null"); }
                FocalLenghtMin = selectLens.FocalLengthWide;
                FocalLenghtMax = selectLens.FocalLengthTele;
                FocalLenght = selectLens.FocalLengthWide;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            // SelectCameraIndex was just set to 0, so after a reset the slider is always disabled;
            // it is enabled only when a camera other than the first is selected.
            if(SelectCameraIndex == 0) { SliderIsEnabled = false; } else { SliderIsEnabled = true; }
            IsInit = false;
            //Unity反映用通知処理
            CameraNotifyUnityToTorus(ObjectId);
        }

        /// <summary>
        /// Swaps the lens list for the newly selected camera's lenses and selects the first one.
        /// This method leaves the focal range and Unity untouched; those are handled in
        /// SelectLensChange.
        /// </summary>
        [RelayCommand]
        public void SelectCameraChange()
        {
            if (SelectCamera != null)
            {
                if (IsLoad) return;
                IsInit = true;
                // "Camera3DInformation" オブジェクト内の "Lenses" を取得
                var selectCameraInfo = ListCamera.FirstOrDefault(camera => camera.Name == SelectCamera.Name);
                if(selectCameraInfo != null)
                {
                    ListLens = new ObservableCollection<lens3DInformation>(selectCameraInfo.Lenses);
                }
                // Resetting the lens index here happens under IsInit, so the change itself sends
                // nothing to Unity.
                SelectLensIndex = 0;
                if (SelectCameraIndex == 0) { SliderIsEnabled = false; } else { SliderIsEnabled = true; }
                IsInit= false;
            }
        }

        /// <summary>
        /// Sets the slider range from the lens at SelectLensIndex and starts the value at its wide
        /// end, then sends the full camera and lens settings to Unity.
        /// </summary>
        [RelayCommand]
        public void SelectLensChange()
        {
            if (SelectLens != null)
            {
                if (IsLoad) return;
                IsInit = true;
                // The lens is read by index from ListLens rather than from SelectLens, so the
                // index and the list must agree when this runs.
                FocalLenghtMin = ListLens[SelectLensIndex].FocalLengthWide;
                FocalLenghtMax = ListLens[SelectLensIndex].FocalLengthTele;
                FocalLenght = ListLens[SelectLensIndex].FocalLengthWide;
                IsInit = false;
                //Unity反映用通知処理
                CameraNotifyUnityToTorus(ObjectId);
            }
        }

        /// <summary>
        /// Page load sequence: refresh the camera object, start receiving images, fill the catalog,
        /// restore the saved selection, then set the IP address. Every step runs under IsInit, so
        /// none of them sends to Unity.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            // The object is fetched again by ObjectId so that the page uses the current master
            // entry at load time, not the one found in the constructor.
            cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as LorviZa.Model.CameraObject;
            // The zoom page is shared through a static on Camera3DSimSettingPage, so a window
            // opened from an earlier page can keep receiving frames.
            zoomInPage = LorviZa.Views.Pages.Object.Device.Camera3DSimSettingPage.Sim_ZoomInPage;
            // 画像受信の開始
            StartReceivingImages();
            IsInit = true;

            // StringEnumConverter lets enum fields in the catalog JSON, such as camera types, be
            // given by their names as well as by their numbers.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>
                {
                    new Newtonsoft.Json.Converters.StringEnumConverter()
                }
            };
            CameraData cameraData = JsonConvert.DeserializeObject<CameraData>(CameraJson.LoadDataFromJson(), settings);
            this.ListCamera = new ObservableCollection<Camera3DInformation>(cameraData.Cameras);
            // IsLoad brackets initData only, so selection commands raised by its index assignments
            // return early.
            IsLoad = true;
            //初期化
            initData(this.ListCamera);
            IsLoad = false;
            // initial  Content
            if (string.IsNullOrEmpty(cameraInfo.CameraInfo.IpAddress))
            {
                //default IP Address
                IpAddress = "192.168.0.1";
            }
            else
            {
                //set IP Address
                IpAddress = cameraInfo.CameraInfo.IpAddress;
            }
            // IsInit is cleared after the IP address is assigned. The IpAddress branch of
            // OnPropertyChanged still writes the value into cameraInfo, but no Unity update is
            // sent.
            IsInit = false;
        }

        /// <summary>
        /// Ends the subscription made in Loaded so the shared ImageReader no longer calls this
        /// page's handler.
        /// </summary>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
            StopReceivingImages();
        }

        [RelayCommand]
        public void Zoom(object obj)
        {
            try
            {
                // The throw is caught at once to log the missing object and leave without opening
                // anything.
                if(cameraInfo == null) { throw new InvalidOperationException("Camera3DPropertiesPageViewModel.cs Zoom cameraInfo is null"); }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // shared object
            if (LorviZa.Views.Pages.Object.Device.Camera3DSimSettingPage.Sim_ZoomInPage == null)
            {
                // The zoom page is built once from the current frame and device type and stored in
                // the shared static; later calls reuse that instance.
                zoomInPage = LorviZa.Views.Pages.Object.Device.Camera3DSimSettingPage.Sim_ZoomInPage = new LorviZa.Views.Pages.Object.Device.Camera.SimZoomInPages(SimImageSource, cameraInfo.CameraInfo.DeviceType);
            }
            zoomInPage = LorviZa.Views.Pages.Object.Device.Camera3DSimSettingPage.Sim_ZoomInPage;
            // The window is shown only when SimZoomInPageStatus reports false. Nikon opens a 450
            // by 600 window, GiGE a 400 by 600 one, and any other device type opens none.
            if (!zoomInPage.SimZoomInPageStatus())
            {
                if (cameraInfo.CameraInfo.DeviceType == LorviZa.Model.CameraTypes.Nikon)
                // ガンライク型 window size 450*600
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 450, 600);
                }
                if (cameraInfo.CameraInfo.DeviceType == LorviZa.Model.CameraTypes.GiGE)
                // ブロック型 window size 400*600
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 400, 600);
                }
            }
        }

        /// <summary>
        /// プロパティ更新処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs? e)
        {
            // The IpAddress branch below copies the value into cameraInfo even while IsInit is
            // set. Everything after it applies only outside initialisation.
            base.OnPropertyChanged(e);

            #region 各コンポーネントプロパティ
            //IPアドレス
            if (e.PropertyName.Equals("IpAddress"))
            {
                cameraInfo.CameraInfo.IpAddress = this.IpAddress;
            }

            #endregion

            //初期化中は無視
            if (!this.IsInit)
            {
                //基本クラスにプロパティーに存在する場合　無視
                if ((from p in typeof(BasePageViewModel).GetProperties()
                     where p.Name == e?.PropertyName
                     select p).ToList().Find(p => p != null) != null)
                {
                    // Properties declared on BasePageViewModel are found by reflection on its
                    // public properties and never cause a Unity update.
                    return;
                }

                // 無視するプロパティ名
                if (e.PropertyName.Equals("SelectCameraIndex") ||
                    e.PropertyName.Equals("SelectCamera") ||
                    e.PropertyName.Equals("SelectLens") ||
                    e.PropertyName.Equals("SelectLensIndex") ||
                    e.PropertyName.Equals("SimImageSource"))
                {
                    // Selection and image changes are skipped here because the selection commands
                    // send the full settings themselves. Every other property of this class, such
                    // as FocalLenght or DeviceName, causes a focal-length update.
                    return;
                }

                // For example, moving the slider outside initialisation sets FocalLenght and
                // reaches this call, which writes the value into cameraInfo and sends it.
                NotifyUnityToTorus(this.ObjectId);
            }
        }


        #region 継承処理


        /// <summary>
        /// ページの読込処理
        /// </summary>
        protected override void OnActivated()
        {
            //基本クラスの呼出
            base.OnActivated();

            //  デバイス情報画面を閉じるイベントの追加
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                // The reply is given only for requests that carry this page's ObjectId, as checked
                // in CheckCanbeClose.
                this.CheckCanbeClose(m);
            });
        }

        /// <summary>
        /// ページの破棄
        /// </summary>
        protected override void OnDeactivated()
        {
            //基本クラスの呼出
            base.OnDeactivated();

            // デバイス情報画面を閉じるイベントの削除
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }

        #endregion

        // カメラキャプチャボタンコマンド
        [RelayCommand]
        private void CameraCapture()
        {
            // Stays IntPtr.Zero until the native receiver returns a frame; a zero value after the
            // loop means nothing is saved.
            IntPtr lastFrame = IntPtr.Zero;
            try 
            { 
                if (cameraInfo == null) { throw new InvalidOperationException("Camera3DPropertiesPageViewModel.cs CameraCapture cameraInfo is null"); }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // The texture receiver is switched on only for the duration of the capture and
            // switched off again at the end, whether or not a frame arrived.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, true);
            // キャプチャ画像の受信
            // This loop waits about 5 seconds for a frame, as ImageReader.CreateCameraImage does;
            // if none arrives lastFrame stays zero and nothing is saved.
            int MaxTry = 50;
            int currentTry = 0;
            while (lastFrame == IntPtr.Zero && currentTry < MaxTry)
            {
                // Thread.Sleep blocks the calling thread between polls, and the loop ends at the
                // first non-zero frame.
                System.Threading.Thread.Sleep(90);
                lastFrame = _iIAUnityCommunicationNative.GetVideoFrame(cameraInfo.TextureReceiver);
                currentTry++;
            }
            // キャプチャ画像の保存
            if (lastFrame != IntPtr.Zero)
            {
                uint _width = 0, _height = 0;
                // getImageBuffer fills in _width and _height through the ref parameters, and those
                // sizes are then used to build the bitmap.
                byte[] imageData = _imageReader.getImageBuffer(lastFrame, ref _width, ref _height);
                var capturedImage = _imageReader.ByteArrayToBitmapImage(imageData, (int)_width, (int)_height);
                // The timestamp is precise to the second, and FileMode.Create overwrites, so two
                // captures in the same second leave only the later file.
                string timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                //ファイル名
                string fileName = "Capture_" + timeStamp + ".png";
                // ファイルパス
                string projectPath = ProjectManager.GetInstance().GetCameraCapturePath(); // プロジェクトファイルが保存されているフォルダ
                string filePath = projectPath + fileName;
                // ファイルパスが存在しない場合は作成したい
                System.IO.Directory.CreateDirectory(projectPath);
                // DirectXをYIndexで反転します。
                FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap(capturedImage, PixelFormats.Bgr24, null, 0);
                // Freezing the converted bitmap makes it read-only before it becomes the source of
                // the flip transform.
                convertedBitmap.Freeze();
                // ScaleTransform(1, -1) mirrors the rows so that the DirectX frame, which arrives
                // bottom-up, is saved upright.
                TransformedBitmap reversedBitmap = new TransformedBitmap(convertedBitmap, new ScaleTransform(1, -1));

                using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                {
                    var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(reversedBitmap));
                    encoder.Save(fileStream);
                }
                // Capture処理ログ情報
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("SM_SIM_Capture_Title"), LanguageUtils.GetLanguageText("SM_SIM_Capture_Content"));
            }
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, false);
        }

        #region シミュレーション画面反映
        /// <summary>
        /// カメラ画像をリアルタイムで受信
        /// </summary>
        public void StartReceivingImages()
        {
            // The reader is a single global instance. If it is already loading, it is stopped and
            // given 600 ms before this page's camera and handler are attached.
            _imageReader = CommonGlobal.Sim_ImageReader;
            if (_imageReader._isLoading)
            {
                StopReceivingImages();
                System.Threading.Thread.Sleep(600);
            }
            _imageReader.SimCameraObject = cameraInfo;
            // This subscription is paired with the unsubscribe in StopReceivingImages, which
            // UnLoaded calls.
            _imageReader.ImageLoaded += OnImageLoaded;
            _imageReader.StartLoading();
        }

        /// <summary>
        /// カメラ画像受信処理の停止
        /// </summary>
        private void StopReceivingImages()
        {
            _imageReader = CommonGlobal.Sim_ImageReader;
            _imageReader.ImageLoaded -= OnImageLoaded;
            _imageReader.StopLoading();
        }

        /// <summary>
        /// Each frame replaces the bound image and is also passed to the zoom page while
        /// SimZoomInPageStatus reports true.
        /// </summary>
        private void OnImageLoaded(BitmapImage bitmapSource)
        {
            SimImageSource = bitmapSource;
            if (zoomInPage != null && zoomInPage.SimZoomInPageStatus())
            {
                zoomInPage.UpdateImage(SimImageSource);
            }
        }
        #endregion

        #region 前処理

        /// <summary>
        /// デバイス情報画面を閉じるメッセージング
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Close requests for other objects are ignored, so no reply is sent for them.
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }
            message.Reply(true);
        }

        /// <summary>
        /// 選択オブジェクト更新
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // The base refresh runs under IsInit so that properties it sets do not send updates to
            // Unity.
            this.IsInit = true;
            base.UpdateShowData(message);
            this.IsInit = false;
        }


        #endregion

        #region 更新処理


        /// <summary>
        /// 共通更新処理
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityToTorus(string objID)
        {
            //Forscube重複処理が来た場合のリターン
            if( isUnitySend == true) { return;}

            // Only the focal length is copied into the shared camera object, which is the same
            // instance held by the master data, before it is sent with an empty callback.
            if (cameraInfo == null) { return; }
            var item = cameraInfo;

            item.CameraInfo.FocalLenght = FocalLenght;

            this.updateObjectMsg.UpdateCameraWpf(item,
            (v) => { ; });

        }

        private void CameraNotifyUnityToTorus(string objID)
        {
            // Runs inside a progress dialog. The duplicate-send check and the null check return
            // from the dialog action without sending anything.
            ProgressBarWindow.ShowDialog(() =>
            {
                //Forscube重複処理が来た場合のリターン
                if (isUnitySend == true) { return; }

                if (cameraInfo == null) { return; }

                var item = cameraInfo;
                // The receiver handle is cleared before the send; the callback below passes the
                // new handle returned for the updated camera to the ImageReader.
                this.cameraInfo.TextureReceiver = IntPtr.Zero;

                // Copies model, sensor, pixel and format data from the selected camera, and lens
                // data plus the current focal length, into the camera object that is sent to
                // Unity.
                item.CameraInfo.ModelName = this.SelectCamera.Name;
                item.CameraInfo.DeviceType = this.SelectCamera.CameraTypes;
                item.CameraInfo.LensName = this.SelectLens.LensName;
                item.CameraInfo.SensorSizeX = this.SelectCamera.SensorSizeX;
                item.CameraInfo.SensorSizeY = this.SelectCamera.SensorSizeY;
                item.CameraInfo.PixelCountX = this.SelectCamera.PixelCountX;
                item.CameraInfo.PixelCountY = this.SelectCamera.PixelCountY;
                item.CameraInfo.Format = this.SelectCamera.Format;
                item.CameraInfo.FocalLengthWide = this.SelectLens.FocalLengthWide;
                item.CameraInfo.FocalLengthTele = this.SelectLens.FocalLengthTele;
                item.CameraInfo.ScaleInterval = this.SelectLens.ScaleInterval;
                item.CameraInfo.BladeCount = this.SelectLens.BladeCount;
                item.CameraInfo.FocalLenght = this.FocalLenght;
                item.CameraInfo.FishEye = this.SelectLens.FishEye;
                this.updateObjectMsg.UpdateCameraPropertWpf(item,
                (v) => {
                    _imageReader.UpdateTextureReceiver(v);
                });
            });
        }

        /// <summary>
        /// 設定情報を反映処理
        /// </summary>
        /// <param name="objID"></param>
        private void SaveChangeInfoExpand(string objID)
        {

        }

        /// <summary>
        /// データ初期化処理
        /// </summary>
        /// <param name="listCamera"></param>
        private void initData(ObservableCollection<Camera3DInformation> listCamera)
        {
            // Restores the saved model, lens and focal length into the selection properties; it is
            // called from Loaded while IsLoad and IsInit are set.
            try
            {
                if(cameraInfo == null) { throw new InvalidOperationException("Camera3DPropertiesPageViewModel.cs initData cameraInfo is null"); }
            }
            catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            DeviceName = cameraInfo.CameraInfo.DeviceName;
            // "Camera3DInformation" オブジェクト内の "Lenses" を取得
            var selectCameraInfo = ListCamera.FirstOrDefault(camera => camera.Name == cameraInfo.CameraInfo.ModelName);
            if(selectCameraInfo != null)
            {
                this.ListLens = new ObservableCollection<lens3DInformation>(selectCameraInfo.Lenses);
            }
            // "Camera3DInformation" のシリーズ選択中のインデックスを確認
            SelectCameraIndex = ListCamera.ToList().FindIndex(delegate (Camera3DInformation obj) { return obj.Name.Equals(cameraInfo.CameraInfo.ModelName); });

            // "Lenses" のシリーズ選択中のインデックスを確認
            SelectLensIndex = ListLens.ToList().FindIndex(delegate (lens3DInformation obj) { return obj.LensName.Equals(cameraInfo.CameraInfo.LensName); });

            // "Lenses" のシリーズ選択中のレンズを確認
            var selectLens = ListLens.ToList().FirstOrDefault(obj => obj.LensName.Equals(cameraInfo.CameraInfo.LensName));
            try
            {
                // A missing lens is only logged; the focal range then keeps its old bounds.
                if (selectLens == null) { throw new InvalidOperationException("Camera3DPropertiesPageViewModel.cs initData lens is null"); }
                FocalLenghtMin = selectLens.FocalLengthWide;
                FocalLenghtMax = selectLens.FocalLengthTele;
                FocalLenght = selectLens.FocalLengthWide;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            // The stored focal length replaces the wide default. For example, a 12 to 36 lens with
            // 24 saved gives min 12, max 36 and a value of 24.
            FocalLenght = cameraInfo.CameraInfo.FocalLenght;
            // The slider is enabled for any index other than 0, including -1 when the saved model
            // was not found.
            if (SelectCameraIndex == 0) { SliderIsEnabled = false; } else { SliderIsEnabled = true; }
        }

        #endregion
    }

}
