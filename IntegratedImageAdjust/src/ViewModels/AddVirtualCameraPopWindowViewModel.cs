using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 仮想カメラ追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddVirtualCameraPopWindowViewModel : ObservableObject, IBaseViewModel
    {
        /// <summary>
        /// 追加先の親オブジェクトの ID
        /// </summary>
        public string ParentID { get; set; }

        [ObservableProperty]
        private string _deviceName = string.Empty;

        /// <summary>
        /// カメラ機種一覧（Sim\camera.json、プロパティページと同じもの）
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Camera3DInformation> _listCamera = new();

        [ObservableProperty]
        private Camera3DInformation? _selectCamera;

        [ObservableProperty]
        private lens3DInformation? _selectLens;

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the camera models and the default name when the dialog opens.
        /// </summary>
        public void Initialize(object? parameter)
        {
            DeviceName = IIAObjectFactory.Default.GetObjectDefaultName(new CameraObject { Is3DObject = true });
            var settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };
            CameraData? cameraData = JsonConvert.DeserializeObject<CameraData>(CameraJson.LoadDataFromJson(), settings);
            ListCamera = new ObservableCollection<Camera3DInformation>(cameraData?.Cameras ?? new());
            SelectCamera = ListCamera.FirstOrDefault();
        }

        partial void OnSelectCameraChanged(Camera3DInformation? value)
        {
            SelectLens = value?.Lenses?.FirstOrDefault();
        }

        /// <summary>
        /// Adds a camera of the chosen model and lens.
        /// </summary>
        [RelayCommand]
        protected virtual void Add()
        {
            CameraObject? camera = BuildCamera(DeviceName);
            if (camera != null)
            {
                ObjectManager.GetInstance().AddCamera(camera);
                OnCloseRequest();
            }
        }

        /// <summary>
        /// A camera of the chosen model and lens, filled as the properties page fills it; null
        /// while none is chosen.
        /// </summary>
        protected CameraObject? BuildCamera(string name)
        {
            if (SelectCamera == null || SelectLens == null)
            {
                return null;
            }
            var camera = new CameraObject { Is3DObject = true, ObjName = name };
            camera.CameraInfo.ModelName = SelectCamera.Name;
            camera.CameraInfo.DeviceType = SelectCamera.CameraTypes;
            camera.CameraInfo.LensName = SelectLens.LensName;
            camera.CameraInfo.SensorSizeX = SelectCamera.SensorSizeX;
            camera.CameraInfo.SensorSizeY = SelectCamera.SensorSizeY;
            camera.CameraInfo.PixelCountX = SelectCamera.PixelCountX;
            camera.CameraInfo.PixelCountY = SelectCamera.PixelCountY;
            camera.CameraInfo.Format = SelectCamera.Format;
            camera.CameraInfo.FocalLengthWide = SelectLens.FocalLengthWide;
            camera.CameraInfo.FocalLengthTele = SelectLens.FocalLengthTele;
            camera.CameraInfo.ScaleInterval = SelectLens.ScaleInterval;
            camera.CameraInfo.BladeCount = SelectLens.BladeCount;
            camera.CameraInfo.FocalLenght = SelectLens.FocalLengthWide;
            camera.CameraInfo.FishEye = SelectLens.FishEye;
            camera.SettingInfo.ResolutionWidth = (int)SelectCamera.PixelCountX;
            camera.SettingInfo.ResolutionHeight = (int)SelectCamera.PixelCountY;
            return camera;
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }
    }
}
