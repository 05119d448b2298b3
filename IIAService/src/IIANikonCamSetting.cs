/*
 * Holds one set of camera settings as plain properties. Sensitivity and shutter speed are strings,
 * every other setting is an int code, and two further ints hold the width and height of the
 * real-time image. No property validates its value, so any range check or mapping to camera values
 * happens in the code that fills or reads the object.
 */
using System;

namespace LorviZa.Service
{
    public class IIANikonCamSetting
    {
        /// <summary>
        /// Int fields start at 0, so a fresh instance cannot tell an unset value apart from a
        /// setting whose code is 0.
        /// </summary>
        private int _isoControl;
        /// <summary>
        /// ISOControl プロパティから設定値を取得するフラグ
        /// </summary>
        public int IsoControl {
            get { return _isoControl; }
            set { _isoControl = value; }
        }

        /// <summary>
        /// String fields start as String.Empty rather than null, so string methods called on a
        /// fresh instance do not throw. The setter still stores null if it is given null.
        /// </summary>
        private string _sensitivity = String.Empty;
        /// <summary>
        /// 感度
        /// </summary>
        public String Sensitivity {
            get { return _sensitivity; }
            set { _sensitivity = value; }
        }

        private string _shutterSpeed = String.Empty;
        /// <summary>
        /// シャッター速度
        /// </summary>
        public String ShutterSpeed {
            get { return _shutterSpeed; }
            set { _shutterSpeed = value; }
        }

        /// <summary>
        /// WBMode and WBFluorescentType are independent fields, and nothing here makes the
        /// fluorescent type depend on the mode.
        /// </summary>
        private int _wBMode;
        /// <summary>
        /// WBMode プロパティから設定値を取得するフラグ
        /// </summary>
        public int WBMode {
            get { return _wBMode; }
            set { _wBMode = value; }
        }

        private int _wBFluorescentType;
        /// <summary>
        /// WBFluorescentType プロパティから設定値を取得するフラグ
        /// </summary>
        public int WBFluorescentType {
            get { return _wBFluorescentType; }
            set { _wBFluorescentType = value; }
        }

        private int _meteringMode;
        /// <summary>
        /// MeteringMode プロパティから設定値を取得するフラグ
        /// </summary>
        public int MeteringMode {
            get { return _meteringMode; }
            set { _meteringMode = value; }
        }

        private int _focusAreaMode;
        /// <summary>
        /// FocusAreaMode プロパティから設定値を取得するフラグ
        /// </summary>
        public int FocusAreaMode {
            get { return _focusAreaMode; }
            set { _focusAreaMode = value; }
        }

        /// <summary>
        /// Aperture is held as an int code, unlike Sensitivity and ShutterSpeed, so callers handle
        /// the two representations differently.
        /// </summary>
        private int _aperture;
        /// <summary>
        /// Aperture プロパティから設定値を取得するフラグ
        /// </summary>
        public int Aperture {
            get { return _aperture; }
            set { _aperture = value; }
        }

        /// <summary>
        /// CompressionLevel and ImageSize are kept as independent codes, and nothing checks whether
        /// a given combination is valid.
        /// </summary>
        private int _compressionLevel;
        /// <summary>
        /// CompressionLevel プロパティから設定値を取得するフラグ
        /// </summary>
        public int CompressionLevel {
            get { return _compressionLevel; }
            set { _compressionLevel = value; }
        }

        private int _imageSize;
        /// <summary>
        /// ImageSize プロパティから設定値を取得するフラグ
        /// </summary>
        public int ImageSize {
            get { return _imageSize; }
            set { _imageSize = value; }
        }

        private int _autoDistortion;
        /// <summary>
        /// AutoDistortion プロパティから設定値を取得するフラグ
        /// </summary>
        public int AutoDistortion {
            get { return _autoDistortion; }
            set { _autoDistortion = value; }
        }

        /// <summary>
        /// AFMode and AFModeAtLiveView are separate fields, so one can change without the other.
        /// </summary>
        private int _aFMode;
        /// <summary>
        /// AFMode プロパティから設定値を取得するフラグ
        /// </summary>
        public int AFMode {
            get { return _aFMode; }
            set { _aFMode = value; }
        }

        private int _exposureComp;
        /// <summary>
        /// ExposureComp プロパティから設定値を取得するフラグ
        /// </summary>
        public int ExposureComp {
            get { return _exposureComp; }
            set { _exposureComp = value; }
        }

        private int _pictureControl;
        /// <summary>
        /// PictureControl プロパティから設定値を取得するフラグ
        /// </summary>
        public int PictureControl {
            get { return _pictureControl; }
            set { _pictureControl = value; }
        }

        /// <summary>
        /// ShootingMode and the live-view and focus fields that follow are each set separately, and
        /// the class imposes no order between them.
        /// </summary>
        private int _shootingMode;
        /// <summary>
        /// ShootingMode プロパティから設定値を取得するフラグ
        /// </summary>
        public int ShootingMode
        {
            get { return _shootingMode; }
            set { _shootingMode = value; }
        }

        private int _aFModeAtLiveView;
        /// <summary>
        /// AFModeAtLiveView プロパティから設定値を取得するフラグ
        /// </summary>
        public int AFModeAtLiveView
        {
            get { return _aFModeAtLiveView; }
            set { _aFModeAtLiveView = value; }
        }

        /// <summary>
        /// LiveViewStatus is stored like any other value, and setting it here changes no device
        /// state by itself.
        /// </summary>
        private int _liveViewStatus;
        /// <summary>
        /// LiveViewStatus プロパティから設定値を取得するフラグ
        /// </summary>
        public int LiveViewStatus
        {
            get { return _liveViewStatus; }
            set { _liveViewStatus = value; }
        }

        private int _liveViewImageSize;
        /// <summary>
        /// LiveViewImageSize プロパティから設定値を取得するフラグ
        /// </summary>
        public int LiveViewImageSize
        {
            get { return _liveViewImageSize; }
            set { _liveViewImageSize = value; }
        }

        private int _liveViewAF;
        /// <summary>
        /// LiveViewAF プロパティから設定値を取得するフラグ
        /// </summary>
        public int LiveViewAF
        {
            get { return _liveViewAF; }
            set { _liveViewAF = value; }
        }

        private int _focusMode;
        /// <summary>
        /// FocusMode プロパティから設定値を取得するフラグ
        /// </summary>
        public int FocusMode
        {
            get { return _focusMode; }
            set { _focusMode = value; }
        }

        private int _enableBracketing;
        /// <summary>
        /// EnableBracketing プロパティから設定値を取得するフラグ
        /// </summary>
        public int EnableBracketing
        {
            get { return _enableBracketing; }
            set { _enableBracketing = value; }
        }

        /// <summary>
        /// BatteryLevel sits among the settings and is set and read in the same way, with no
        /// read-only treatment.
        /// </summary>
        private int _batteryLevel;
        /// <summary>
        /// BatteryLevel プロパティから設定値を取得するフラグ
        /// </summary>
        public int BatteryLevel
        {
            get { return _batteryLevel; }
            set { _batteryLevel = value; }
        }

        /// <summary>
        /// The width and height are separate ints with no link to ImageSize or LiveViewImageSize,
        /// so keeping them in step is left to the caller.
        /// </summary>
        private int _imgResolutionWidth;
        /// <summary>
        /// リアルタイム画像の解像度横取得時に使用
        /// </summary>
        public int ImgResolutionWidth {
            get { return _imgResolutionWidth; }
            set { _imgResolutionWidth = value; }
        }

        private int _imgResolutionHeight;
        /// <summary>
        /// リアルタイム画像の解像度縦取得時に使用
        /// </summary>
        public int ImgResolutionHeight {
            get { return _imgResolutionHeight; }
            set { _imgResolutionHeight = value; }
        }
    }
}
