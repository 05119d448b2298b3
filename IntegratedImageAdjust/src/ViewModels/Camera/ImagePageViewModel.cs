/*
 * Backs a camera settings page that shows and edits exposure settings for either a GigE camera
 * driven through Aravis or a Nikon camera, each holding two stored setting sets picked by the
 * color/black toggle. UpdateShowData resolves the target camera from master data and fills the
 * bound properties and option lists from the chosen CamSettingInformation entry. It does this with
 * IsInit raised, so the change handlers stay silent while values are loaded. Each change command
 * then looks up the camera's CameraController by ObjectId, sends the edited value along with the
 * color/black flag, and most of them then call SavePreCamSetting with the exposure type. Gains and
 * frame rate are stored as integers scaled by 100 and shown divided by 100.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.Camera
{
    /// <summary>
    /// カメラ設定ページのViewModel
    /// </summary>
    public partial class ImagePageViewModel : Common.BasePageViewModel
    {
        /// <summary>
        /// Camera resolved by the last UpdateShowData call. It persists between calls, so in Camera
        /// exposure mode with an empty CameraID the previously resolved camera is reused.
        /// </summary>
        private Model.CameraObject? cameraObject;
        private ExposureType _exposureType;
        /// <summary>
        /// Plain property with no change notification. It chooses the camera-resolution branch in
        /// UpdateShowData and is passed to every SavePreCamSetting call.
        /// </summary>
        public ExposureType ExposureType 
        { 
            get { return _exposureType; }
            set { _exposureType = value; } 
        }
        /// <summary>
        /// A DeviceId starting with this prefix makes UpdateShowData treat a GigE camera as a
        /// smartphone camera and fill the ISO list.
        /// </summary>
        private static string SmartPhoneCameraPrefix = "SMPHCA";
        /// <summary>
        /// Indices into CameraObject.AutoAdjustSettingList: ColorOrBlack true selects entry 0,
        /// false selects entry 1.
        /// </summary>
        private static int COLOR = 0;
        private static int BLACK = 1;

        /// <summary>
        /// Visibility held as its name string rather than as an enum value.
        /// </summary>
        [ObservableProperty] private string _backBtnVisibility;
        [ObservableProperty] private string _colorBlackTabVisibility;

        /// <summary>
        /// Display values are the stored integers divided by 100. A stored AravisRedGain of 150
        /// shows as 1.5, and the Min/Max pairs bound the same scale.
        /// </summary>
        [ObservableProperty] private double _rValue;
        [ObservableProperty] private double _rMinValue;
        [ObservableProperty] private double _rMaxValue;
        [ObservableProperty] private double _gValue;
        [ObservableProperty] private double _gMinValue;
        [ObservableProperty] private double _gMaxValue;
        [ObservableProperty] private double _bValue;
        [ObservableProperty] private double _bMinValue;
        [ObservableProperty] private double _bMaxValue;
        [ObservableProperty] private double _analogValue;
        [ObservableProperty] private double _analogMinValue;
        [ObservableProperty] private double _analogMaxValue;
        [ObservableProperty] private double _digitalValue;
        [ObservableProperty] private double _digitalMinValue;
        [ObservableProperty] private double _digitalMaxValue;
        /// <summary>
        /// Sent to the controller unscaled, unlike the gains and the frame rate.
        /// </summary>
        [ObservableProperty] private int _selectGigeShutterSpeedValue;
        /// <summary>
        /// Frame rate in display units. A stored 250 shows as 2.5 and is sent back as (int)(2.5 *
        /// 100) = 250.
        /// </summary>
        [ObservableProperty] private double _maxFramerateValue;
        /// <summary>
        /// Set as the negation of IsGige in UpdateShowData, so after a load exactly one of the two
        /// is true.
        /// </summary>
        [ObservableProperty] private bool _isNikon;
        [ObservableProperty] private bool _isSmartPhoneCam;

        /// <summary>
        /// Position in WhiteBalanceSource, not a WbIndex value.
        /// </summary>
        [ObservableProperty] private int _selectWhiteBalanceValue;
        [ObservableProperty] private int _selectShutterSpeedValue;
        /// <summary>
        /// Shared by both camera families. For GigE it is a position in AravisISOSource; for Nikon
        /// it is a key in ISOSource, which equals a position in the controller's ISO list.
        /// </summary>
        [ObservableProperty] private int _selectISOValue;
        /// <summary>
        /// Holds the stored NikonAperture value directly and is sent back as-is, so it acts as a
        /// position in the controller's F-number list.
        /// </summary>
        [ObservableProperty] private int _selectFNumberValue;
        [ObservableProperty] private AreaTypes _selectAreaValue;
        [ObservableProperty] private ModeTypes _selectModeValue;

        /// <summary>
        /// True selects the color setting set, false the black one. Changes are routed in
        /// OnPropertyChanged to the handler for the current camera family.
        /// </summary>
        [ObservableProperty] private bool _colorOrBlack;
        /// <summary>
        /// Changing this starts or stops live view through OnPropertyChanged.
        /// </summary>
        [ObservableProperty] private bool _isLiveMode;

        /// <summary>
        /// Maps each ModeTypes value to the label shown for it.
        /// </summary>
        public Dictionary<ModeTypes, string> ModeSource { get; set; } = new Dictionary<ModeTypes, string>()
        {
            { ModeTypes.AF_F, "AF-F" },
            { ModeTypes.AF_S, "AF-S" },
            { ModeTypes.MF, "MF" },
        };

        public Dictionary<AreaTypes,string> AreaSource { get; set; } = new Dictionary<AreaTypes, string>()
        {
            {AreaTypes.Normal, "Normal" },
            {AreaTypes.Wide, "Wide" },
        };

        /// <summary>
        /// Keys are ISO numbers and values are their text. The selection stores a list position, so
        /// code must index the list rather than look up by key.
        /// </summary>
        [ObservableProperty] private List<KeyValuePair<int, string>> _aravisISOSource = new List<KeyValuePair<int, string>>();
        /// <summary>
        /// Fixed bounds that are never reassigned in this class.
        /// </summary>
        [ObservableProperty] private double _framerateMaxLimit = 5.0;

        [ObservableProperty] private double _framerateMinLimit = 0.5;
        /// <summary>
        /// Defaults to true, so before the first load a ColorOrBlack change goes to the Aravis
        /// handler.
        /// </summary>
        [ObservableProperty] private bool _isGige = true;

        /// <summary>
        /// Rebuilt from the controller's Nikon shutter list on each Nikon load. Each key is the
        /// text's first index in that list.
        /// </summary>
        [ObservableProperty] private List<KeyValuePair<int, string>> _shutterSpeedSource = new List<KeyValuePair<int, string>>();

        public partial class NikonCameraWBInfo : ObservableObject
        {
            /// <summary>
            /// A white balance choice needs both indices: several entries share WbIndex 2 and
            /// differ only in FluIndex.
            /// </summary>
            [ObservableProperty] private int _wbIndex;
            [ObservableProperty] private int _fluIndex;
            [ObservableProperty] private string _wbName;
        }

        /// <summary>
        /// Order here defines SelectWhiteBalanceValue. For example, a stored mode of 2 with
        /// fluorescent type 3 matches "4200K" at position 4.
        /// </summary>
        [ObservableProperty] private List<NikonCameraWBInfo> _whiteBalanceSource = new List<NikonCameraWBInfo>()
        {
            new NikonCameraWBInfo{WbIndex = 0,FluIndex = 0, WbName = "AUTO"},
            new NikonCameraWBInfo{WbIndex = 2,FluIndex = 0, WbName = "2700K"},
            new NikonCameraWBInfo{WbIndex = 1,FluIndex = 0, WbName = "3000K"},
            new NikonCameraWBInfo{WbIndex = 2,FluIndex = 2, WbName = "3700K"},
            new NikonCameraWBInfo{WbIndex = 2,FluIndex = 3, WbName = "4200K"},
            new NikonCameraWBInfo{WbIndex = 2,FluIndex = 4, WbName = "5000K"},
            new NikonCameraWBInfo{WbIndex = 3,FluIndex = 0, WbName = "5200K"},
            new NikonCameraWBInfo{WbIndex = 4,FluIndex = 0, WbName = "5400K"},
            new NikonCameraWBInfo{WbIndex = 6,FluIndex = 0, WbName = "6000K"},
            new NikonCameraWBInfo{WbIndex = 2,FluIndex = 5, WbName = "6500K"},
            new NikonCameraWBInfo{WbIndex = 2,FluIndex = 6, WbName = "7200K"},
            new NikonCameraWBInfo{WbIndex = 5,FluIndex = 0, WbName = "8000K"},
            new NikonCameraWBInfo{WbIndex = 7,FluIndex = 0, WbName = "MANUAL"},
        };

        /// <summary>
        /// Both are refilled in place from the controller during a Nikon load. Mutating a List
        /// raises no property change, so only the items change, not the reference.
        /// </summary>
        [ObservableProperty] private List<KeyValuePair<int, string>> _iSOSource = new List<KeyValuePair<int, string>>();
        [ObservableProperty] private List<KeyValuePair<int, string>> _fNumberSource = new List<KeyValuePair<int, string>>();

        /// <summary>
        /// コントラスト比DataBindingの保持
        /// </summary>
        public Dictionary<string, Dictionary<string, Service.IIAPjCmdValueSet>>
            ManualAdjustmentOldSettings; // Dictionary[ValueIndex][KeyCode IIAPjCmdValueSet]

        /// <summary>
        /// When non-empty, UpdateShowData uses this camera instead of the first camera in the
        /// content area's layout.
        /// </summary>
        public string CameraID = String.Empty;

        /// <summary>
        /// カメラ統括基盤画面の親コンテンツエリアのオブジェクトID
        /// </summary>
        public string ContentAreaID = string.Empty;

        /// <summary>
        /// Runs the first load against the base ObjectId. IsInit is cleared afterwards even if
        /// UpdateShowData returned early on an error.
        /// </summary>
        public ImagePageViewModel()
        {
            // マスターデータの状態を更新
            IsInit = true;

            // カラー黒の表示設定
            _backBtnVisibility = "Hidden";
            _colorBlackTabVisibility = "Visible";
            // Backing fields are written directly so that no property change fires and no handler
            // runs during construction.
            _colorOrBlack = true;

            UpdateShowData();
            IsInit = false;
        }

        /// <summary>
        /// Hook called by the toolkit after a property value has actually changed, so assigning an
        /// equal value does not reach this switch.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Base runs first so bound views get the notification before any camera command is
            // issued.
            base.OnPropertyChanged(e);

            switch (e.PropertyName)
            {
                case nameof(ColorOrBlack):
                    // Dispatches by camera family. Both handlers return immediately while IsInit
                    // is set, so color/black changes made during a load are not sent to the
                    // camera.
                    if (IsGige)
                    {
                        AravisColorBlackChange();
                    }
                    else if (IsNikon)
                    {
                        NikonColorBlackChange();
                    }

                    break;
                // DoCapture resets IsLiveMode, and that reset also comes through here and stops
                // live view.
                case nameof(IsLiveMode):
                    NikonLiveModeChange();
                    break;
            }
        }

        /// <summary>
        /// ロードコマンド
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Loaded(object obj)
        {
        }

        /// <summary>
        /// Aravisカラー/黒ボタンChange
        /// </summary>
        [RelayCommand]
        private void AravisColorBlackChange()
        {
            // Every change handler uses this guard so that values assigned during a load are not
            // sent back to the camera one by one.
            if (IsInit)
            {
                return;
            }

            CameraObject cameraObject = IIAController.Controller.MasterDataManager.Default
                .GetObject(ObjectId) as CameraObject;
            // ColorOrBlack true gives index 0 (color), false gives index 1 (black).
            int index = ColorOrBlack == true ? COLOR : BLACK;
            // Both variables read the same entry, so limits and current values come from the set
            // being switched to.
            CamSettingInformation minValues = cameraObject.AutoAdjustSettingList[index];
            CamSettingInformation values = cameraObject.AutoAdjustSettingList[index];

            // Raised so that change handlers triggered by these assignments return early. The
            // whole set is sent once by SetAravisCameraInfo below.
            IsInit = true;
            SelectGigeShutterSpeedValue = values.AravisShutterSpeed;
            // For example, a stored frame rate of 50 becomes 0.5.
            MaxFramerateValue = values.AravisFrameRate / 100.0;
            RMinValue = minValues.AravisRedGainMin / 100.0;
            RMaxValue = minValues.AravisRedGainMax / 100.0;
            RValue = values.AravisRedGain / 100.0;
            GMinValue = minValues.AravisGreenGainMin / 100.0;
            GMaxValue = minValues.AravisGreenGainMax / 100.0;
            GValue = values.AravisGreenGain / 100.0;
            BMinValue = minValues.AravisBlueGainMin / 100.0;
            BMaxValue = minValues.AravisBlueGainMax / 100.0;
            BValue = values.AravisBlueGain / 100.0;
            AnalogMinValue = minValues.AravisAnalogGainMin / 100.0;
            AnalogMaxValue = minValues.AravisAnalogGainMax / 100.0;
            AnalogValue = values.AravisAnalogGain / 100.0;
            DigitalMinValue = minValues.AravisDigitalGainMin / 100.0;
            DigitalMaxValue = minValues.AravisDigitalGainMax / 100.0;
            DigitalValue = values.AravisDigitalGain / 100.0;
            // Picks the ISO entry nearest the restored digital gain; see SmartCameraGain2IsoIndex.
            SelectISOValue = SmartCameraGain2IsoIndex(DigitalValue);
            IsInit = false;

            // Applies the newly selected set to the camera as a whole after the display values are
            // in place.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetAravisCameraInfo(ColorOrBlack);
        }

        /// <summary>
        /// シャッタースピードChange
        /// </summary>
        [RelayCommand]
        private void AravisShutterChange()
        {
            if (IsInit)
            {
                return;
            }

            // The shutter value is sent unscaled, and the pre-camera setting is saved afterwards
            // under the current exposure type.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetAravisShutterSpeed(SelectGigeShutterSpeedValue, ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// フレームレートChange
        /// </summary>
        [RelayCommand]
        private void AravisFrameRateChange()
        {
            if (IsInit)
            {
                return;
            }

            // The display value is multiplied back by 100 and truncated. For example, 1.25 is sent
            // as 125.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetAravisFramerate((int) (MaxFramerateValue * 100), ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// 赤Gain値Change
        /// </summary>
        [RelayCommand]
        private void AravisRedGainChange()
        {
            if (IsInit)
            {
                return;
            }

            // The cast truncates rather than rounds, so a display value of 1.239 is sent as 123.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetGain(AravisCameraVideoProperty.GainRed,  (int) (RValue * 100), ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// 緑Gain値Change
        /// </summary>
        [RelayCommand]
        private void AravisGreenGainChange()
        {
            if (IsInit)
            {
                return;
            }

            // Same scaling and save order as the red gain.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetGain(AravisCameraVideoProperty.GainGreen,  (int) (GValue * 100), ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// 青Gain値Change
        /// </summary>
        [RelayCommand]
        private void AravisBlueGainChange()
        {
            if (IsInit)
            {
                return;
            }

            // Same scaling and save order as the red gain.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetGain(AravisCameraVideoProperty.GainBlue, (int) (BValue * 100), ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// アナログGain値Change
        /// </summary>
        [RelayCommand]
        private void AravisAnalogChange()
        {
            if (IsInit)
            {
                return;
            }

            // Uses the same shared SetGain call as the color gains, keyed by the analog property.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)
                ?.SetGain(AravisCameraVideoProperty.GainAnalog,  (int) (AnalogValue * 100), ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// デジタルGain値Change
        /// </summary>
        [RelayCommand]
        private void AravisDigitalChange()
        {
            if (IsInit)
            {
                return;
            }

            // Sent through the same SetGain path as the other gains, keyed by the digital
            // property.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)
                ?.SetGain(AravisCameraVideoProperty.GainDigital,  (int) (DigitalValue * 100), ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// ISO値Change
        /// </summary>
        [RelayCommand]
        private void AravisIsoChange()
        {
            if (IsInit)
            {
                return;
            }

            // Only smartphone cameras have an ISO list, so the ISO selection does nothing for
            // other GigE cameras.
            if (!IsSmartPhoneCam)
            {
                return;
            }

            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            // The selection is a list position whose text is parsed. For example, position 6 gives
            // "400" and then 400.
            int value = Int32.Parse(AravisISOSource[SelectISOValue].Value);
            // The ISO number is used directly as the digital gain (400 here) and sent scaled as
            // 40000. This handler does not call SavePreCamSetting.
            DigitalValue = value;
            (iBc as CameraController)?.SetGain(AravisCameraVideoProperty.GainDigital, value * 100, ColorOrBlack);
        }

        /// <summary>
        /// Nikonカラー/黒ボタンChange
        /// </summary>
        [RelayCommand]
        private void NikonColorBlackChange()
        {
            if (IsInit)
            {
                return;
            }

            CameraObject cameraObject = IIAController.Controller.MasterDataManager.Default
                .GetObject(ObjectId) as CameraObject;
            // Selects the stored set for the new toggle state, the same way the Aravis handler
            // does.
            int index = ColorOrBlack == true ? COLOR : BLACK;
            CamSettingInformation values = cameraObject.AutoAdjustSettingList[index];

            // The Aravis display values are restored here too, without their Min/Max limits.
            IsInit = true;
            SelectGigeShutterSpeedValue = values.AravisShutterSpeed;
            MaxFramerateValue = values.AravisFrameRate / 100.0;
            RValue = values.AravisRedGain / 100.0;
            GValue = values.AravisGreenGain / 100.0;
            BValue = values.AravisBlueGain / 100.0;
            AnalogValue = values.AravisAnalogGain / 100.0;
            DigitalValue = values.AravisDigitalGain / 100.0;
            IsInit = false;

            IsInit = true;
            // Both WbIndex and FluIndex must match. If no entry matches, the previous selection is
            // kept.
            foreach (var item in WhiteBalanceSource)
            {
                if (item.WbIndex == values.NikonWBMode && item.FluIndex == values.NikonWBFluorescentType)
                {
                    SelectWhiteBalanceValue = WhiteBalanceSource.IndexOf(item);
                    break;
                }
            }

            // Looks up by text. If nothing matches, the previous selection stays, unlike
            // UpdateShowData, which gets -1 from IndexOf.
            foreach (KeyValuePair<int, string> item in ShutterSpeedSource)
            {
                if (item.Value == values.NikonShutterSpeed)
                {
                    SelectShutterSpeedValue = item.Key;
                    break;
                }
            }

            // Same text lookup as the shutter speed, leaving the selection unchanged when nothing
            // matches.
            foreach (KeyValuePair<int, string> item in ISOSource)
            {
                if (item.Value == values.NikonSensitivity)
                {
                    SelectISOValue = item.Key;
                    break;
                }
            }

            // The stored aperture is used directly as the selection.
            SelectFNumberValue = values.NikonAperture;
            IsInit = false;

            // Sends the whole selected set to the Nikon camera once the selections are restored.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetNikonCameraInfo(ColorOrBlack);
        }

        /// <summary>
        /// ホワイトバランスChange
        /// </summary>
        [RelayCommand]
        private void NikonWhiteBalanceChange()
        {
            if (IsInit)
            {
                return;
            }

            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            // Converts the list position back to the camera's mode and fluorescent index pair.
            NikonCameraWBInfo info = WhiteBalanceSource[SelectWhiteBalanceValue];
            (iBc as CameraController)?.SetNikonWhiteBalance(info.WbIndex, info.FluIndex, ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// シャッター速度Change
        /// </summary>
        [RelayCommand]
        private void NikonShutterSpeedChange()
        {
            if (IsInit)
            {
                return;
            }

            // Sends the shutter speed as its text taken from the selected list entry.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetNikonShutterSpeed(ShutterSpeedSource[SelectShutterSpeedValue].Value,
                ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// ISOChange
        /// </summary>
        [RelayCommand]
        private void NikonIsoChange()
        {
            if (IsInit)
            {
                return;
            }

            // Sends the ISO text of the selected entry.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetNikonIso(ISOSource[SelectISOValue].Value, ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// F-NumberChange
        /// </summary>
        [RelayCommand]
        private void NikonFNumberChange()
        {
            if (IsInit)
            {
                return;
            }

            // The selected value is sent as-is, the same value that was restored from
            // NikonAperture.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.SetNikonFNumber(SelectFNumberValue, ColorOrBlack);
            (iBc as CameraController)?.SavePreCamSetting(_exposureType);
        }

        /// <summary>
        /// ライブモードChange
        /// </summary>
        [RelayCommand]
        private void NikonLiveModeChange()
        {
            if (IsInit)
            {
                return;
            }

            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            // Turning live mode on starts live view; turning it off stops it.
            if (IsLiveMode)
            {
                (iBc as CameraController)?.StartCameraLive();
            }
            else
            {
                (iBc as CameraController)?.StopCameraLive();
            }
        }

        /// <summary>
        /// 静止画取得
        /// </summary>
        [RelayCommand]
        private void DoCapture()
        {
            // Has no IsInit guard, so a capture is requested even during a load.
            BaseController iBc = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
            (iBc as CameraController)?.NikonCaptureOneFrame();
           // If live mode was on, this change reaches OnPropertyChanged and stops live view. If it
           // was already off, no notification fires and nothing more happens.
           IsLiveMode = false;
        }

        /// <summary>
        /// 表示データ更新
        /// </summary>
        public void UpdateShowData()
        {
            // Reloads using the ObjectId currently held by the base class.
            UpdateShowData(ObjectId);
        }

        /// <summary>
        /// 表示データ更新
        /// </summary>
        /// <param name="objectId"></param>
        public override void UpdateShowData(string objectId)
        {
            // Suppresses change handlers for the whole load. On success it is cleared at the end;
            // after a caught error it stays set.
            IsInit = true;
            // 基底クラスの関数を実行した後のObjectIdを判定材料とする
            base.UpdateShowData(objectId);
            // The object named by the argument decides the branch: a content area makes the code
            // pick one of its cameras, and any other object is cast directly to CameraObject, so
            // it must be a camera or null.
            var baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
            try
            {
                // オブジェクト情報取得
                if (baseObject is ContentsOutlineObject)
                {
                    // Looked up by ObjectId as it stands after the base call, not by the argument.
                    var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
                    // In Camera mode only CameraID is used, and it is checked for a missing
                    // camera. With an empty CameraID, the camera from the previous load remains.
                    if (_exposureType == ExposureType.Camera)
                    {
                        // ObjectId is moved to the camera so that later controller lookups and
                        // commands target the camera, not the content area.
                        if (CameraID != string.Empty) 
                        {
                            cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(CameraID) as CameraObject;

                            if (cameraObject == null)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                            }

                            ObjectId = cameraObject.ObjId;
                        }
                    }
                    else  
                    {
                        if (contentArea == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));

                        }

                        // An explicit CameraID wins when the layout has cameras. This branch does
                        // not check for null here; the later check covers it.
                        if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0 && !string.IsNullOrEmpty(CameraID))
                        {
                            cameraObject =
                            IIAController.Controller.MasterDataManager.Default.GetObject(CameraID) as CameraObject;
                            ObjectId = CameraID;
                        }
                        else
                        {
                            // With no explicit CameraID, the first camera in the layout is used,
                            // so an empty layout is an error.
                            if (contentArea.CamLayoutInfo.CamLayoutList.Count == 0)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("CamLayoutList is empty"));
                            }

                            // Takes the first layout entry's camera.
                            cameraObject = IIAController.Controller.MasterDataManager.Default
                                .GetObject(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as
                                CameraObject;

                            if (cameraObject == null)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                            }

                            ObjectId = cameraObject.ObjId;
                        }
                    }
                }
                else
                {
                    // A non-camera object makes this cast throw InvalidCastException, which the
                    // catch below does not handle.
                    cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default
                        .GetObject(objectId);
                }

                // Final check covering every branch, including a CameraID that resolved to
                // nothing.
                if (cameraObject == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));

                }

                CameraInformation camInfo = cameraObject.CameraInfo;
                // The toggle state chooses which stored set the Nikon branch restores.
                int index = ColorOrBlack == true ? COLOR 
                    : BLACK;

                CamSettingInformation cameraAdjustSettings =
                    cameraObject.AutoAdjustSettingList[index];

                // Any device type other than GiGE is treated as Nikon.
                IsGige = camInfo.DeviceType == CameraTypes.GiGE;

                IsNikon = !IsGige;

                if (IsGige)
                {
                    // Despite its name, minValues holds the black set. The toggle below chooses
                    // which set fills the display.
                    CamSettingInformation values = cameraObject.AutoAdjustSettingList[COLOR];
                    CamSettingInformation minValues = cameraObject.AutoAdjustSettingList[BLACK];
                    // Only the color path restores the ISO selection; the black path leaves
                    // SelectISOValue unchanged.
                    if (ColorOrBlack)
                    {
                        SelectGigeShutterSpeedValue = values.AravisShutterSpeed;
                        MaxFramerateValue = values.AravisFrameRate / 100.0;
                        RMinValue = values.AravisRedGainMin / 100.0;
                        RMaxValue = values.AravisRedGainMax / 100.0;
                        RValue = values.AravisRedGain / 100.0;
                        GMinValue = values.AravisGreenGainMin / 100.0;
                        GMaxValue = values.AravisGreenGainMax / 100.0;
                        GValue = values.AravisGreenGain / 100.0;
                        BMinValue = values.AravisBlueGainMin / 100.0;
                        BMaxValue = values.AravisBlueGainMax / 100.0;
                        BValue = values.AravisBlueGain / 100.0;
                        AnalogMinValue = values.AravisAnalogGainMin / 100.0;
                        AnalogMaxValue = values.AravisAnalogGainMax / 100.0;
                        AnalogValue = values.AravisAnalogGain / 100.0;
                        DigitalMinValue = values.AravisDigitalGainMin / 100.0;
                        DigitalMaxValue = values.AravisDigitalGainMax / 100.0;
                        DigitalValue = values.AravisDigitalGain / 100.0;
                        // On the first load of a smartphone camera the ISO list is still empty at
                        // this point, which gives position 0.
                        SelectISOValue = SmartCameraGain2IsoIndex(DigitalValue);
                    }
                    else
                    {
                        SelectGigeShutterSpeedValue = minValues.AravisShutterSpeed;
                        MaxFramerateValue = minValues.AravisFrameRate / 100.0;
                        RMinValue = minValues.AravisRedGainMin / 100.0;
                        RMaxValue = minValues.AravisRedGainMax / 100.0;
                        RValue = minValues.AravisRedGain / 100.0;
                        GMinValue = minValues.AravisGreenGainMin / 100.0;
                        GMaxValue = minValues.AravisGreenGainMax / 100.0;
                        GValue = minValues.AravisGreenGain / 100.0;
                        BMinValue = minValues.AravisBlueGainMin / 100.0;
                        BMaxValue = minValues.AravisBlueGainMax / 100.0;
                        BValue = minValues.AravisBlueGain / 100.0;
                        AnalogMinValue = minValues.AravisAnalogGainMin / 100.0;
                        AnalogMaxValue = minValues.AravisAnalogGainMax / 100.0;
                        AnalogValue = minValues.AravisAnalogGain / 100.0;
                        DigitalMinValue = minValues.AravisDigitalGainMin / 100.0;
                        DigitalMaxValue = minValues.AravisDigitalGainMax / 100.0;
                        DigitalValue = minValues.AravisDigitalGain / 100.0;
                    }

                    // A smartphone camera gets a fixed list of 18 ISO steps from 100 to 6400,
                    // rebuilt on each load. IsSmartPhoneCam is not reset in this method.
                    if (cameraObject.CameraInfo.DeviceId.StartsWith(SmartPhoneCameraPrefix))
                    {
                        IsSmartPhoneCam = true;
                        // Cleared first so that repeated loads do not duplicate entries.
                        AravisISOSource.Clear();
                        AravisISOSource.Add(new KeyValuePair<int, string>(100, "100"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(125, "125"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(160, "160"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(200, "200"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(250, "250"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(320, "320"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(400, "400"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(500, "500"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(640, "640"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(800, "800"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(1000, "1000"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(1250, "1250"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(1600, "1600"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(2000, "2000"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(3200, "3200"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(4000, "4000"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(5000, "5000"));
                        AravisISOSource.Add(new KeyValuePair<int, string>(6400, "6400"));
                    }
                }
                else
                {
                    // Without a controller, the Nikon lists and selections keep their previous
                    // contents.
                    var iBc = ProjectManager.GetInstance()
                        .GetController(ProjectManager.ControllerType.CameraController, ObjectId);
                    if (iBc != null)
                    {
                        var shutterSpeed = (iBc as CameraController).NikonShutterSpeedList;
                        ShutterSpeedSource.Clear();
                        foreach (string speed in shutterSpeed)
                        {
                            // Each key is the first index of the text in the list, so a repeated
                            // text would share the first one's key.
                            ShutterSpeedSource.Add(new KeyValuePair<int, string>(shutterSpeed.IndexOf(speed), speed));
                        }

                        var nikonISOList = (iBc as CameraController).NikonIsoList;
                        ISOSource.Clear();
                        foreach (string speed in nikonISOList)
                        {
                            ISOSource.Add(new KeyValuePair<int, string>(nikonISOList.IndexOf(speed), speed));
                        }

                        var nikonFNumberList = (iBc as CameraController).NikonFNumberList;
                        FNumberSource.Clear();
                        foreach (string fnumber in nikonFNumberList)
                        {
                            FNumberSource.Add(new KeyValuePair<int, string>(nikonFNumberList.IndexOf(fnumber),
                                fnumber));
                        }

                        // Finds the table position whose index pair matches the stored mode. With
                        // no match, the selection is left as it was.
                        foreach (var item in WhiteBalanceSource)
                        {
                            if (item.WbIndex == cameraAdjustSettings.NikonWBMode &&
                                item.FluIndex == cameraAdjustSettings.NikonWBFluorescentType)
                            {
                                SelectWhiteBalanceValue = WhiteBalanceSource.IndexOf(item);
                                break;
                            }
                        }

                        // IndexOf returns -1 when the stored text is not in the controller's list.
                        SelectShutterSpeedValue = shutterSpeed.IndexOf(cameraAdjustSettings.NikonShutterSpeed);
                        SelectISOValue = nikonISOList.IndexOf(cameraAdjustSettings.NikonSensitivity);

                        // The stored aperture is used as the F-number selection without a lookup.
                        SelectFNumberValue = cameraAdjustSettings.NikonAperture;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Offers Continue or End. Only an explicit false (End) shuts the application down;
                // true or null continues.
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                if (result is not null && result is false)
                {
                    Application.Current.Shutdown();
                }
                LogUtils.Error(ex);
                // Returns without clearing IsInit, so guarded handlers keep returning early until
                // IsInit is cleared elsewhere.
                return;
            }

            // Cleared only after every display value and list is in place.
            IsInit = false;
        }

        /// <summary>
        /// 露出設定切り替え
        /// </summary>
        /// <param name="colorOrBlack">カラー/ブラック フラグ</param>
        /// <returns>処理結果</returns>
        public int SwitchExposureSetting(bool colorOrBlack)
        {
            // The controller may be missing; each use below is null-conditional.
            CameraController? cameraController = ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.CameraController, ObjectId) as CameraController;

            // The switch is requested before the camera type is checked, so it is issued for both
            // camera families.
            cameraController?.SwitchExposureSetting(colorOrBlack);

            CameraObject cameraObject = IIAController.Controller.MasterDataManager.Default
                .GetObject(ObjectId) as CameraObject;
            try
            {
                if (cameraObject == null)
                {
                    throw new InvalidOperationException("ImagePageViewModel.cs SwitchExposureSetting cameraObject is null");
                }

                // For Nikon cameras the calling thread blocks until the controller's queue has
                // drained.
                if (cameraObject.CameraInfo.DeviceType == CameraTypes.Nikon)
                {
                    // Polls every 10 ms. With no controller, the lifted comparison of null with 0
                    // is false, so the loop is skipped.
                    while (cameraController?.GetQueueCount() > 0)
                    {
                        Thread.Sleep(10);
                    }

                    // A further fixed 500 ms wait after the queue is empty.
                    Thread.Sleep(500);
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            // Returns 0 on every path, including a missing camera.
            return 0;
        }

        /// <summary>
        /// camera gainを一番近いiso indexにする
        /// </summary>
        /// <param name="digitalGain"></param>
        /// <returns>iso index</returns>
        private int SmartCameraGain2IsoIndex(double digitalGain)
        {
            // Starts above any realistic difference so that the first entry always becomes the
            // candidate.
            double lastDiff = 9999999;
            int index = 0;
            for (int i = 0; i < AravisISOSource.Count; i++)
            {
                // Compares the ISO key, not the position, with the gain. For example, a gain of
                // 180 is 20 away from both 160 and 200.
                double diff = Math.Abs(AravisISOSource[i].Key - digitalGain);
                // A strict comparison keeps the earlier entry on ties, so 180 resolves to 160 at
                // position 2.
                if (diff < lastDiff)
                {
                    index = i;
                    lastDiff = diff;
                }
            }

            // A list position, not an ISO value. An empty list yields 0.
            return index;
        }
    }
}
