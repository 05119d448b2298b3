/*
 * Stores a camera's descriptive and optical data: device type, id and name, address, model,
 * vendor, serial number, lens name, sensor size, pixel counts, format, scale interval, focal
 * lengths, blade count and a fish-eye flag. Each value sits in a private field behind a get/set
 * property with no checks. Related values, such as the two focal lengths or sensor size and pixel
 * count, are not kept consistent here. Strings start empty and numbers start at 0.
 */
using System;
namespace LorviZa.Model
{
    [Serializable]
    public class CameraInformation
    {
        #region DeviceType

        /// <summary>
        /// With no initializer, DeviceType starts at the enum's zero value.
        /// </summary>
        private CameraTypes _deviceType;
        /// <summary>
        /// カメラ種別。
        /// </summary>
        public CameraTypes DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        #endregion

        #region DeviceId

        /// <summary>
        /// DeviceId, DeviceName and the other strings default to string.Empty, so reading them on a
        /// new instance never yields null unless a setter assigns null.
        /// </summary>
        private string _deviceId = string.Empty;
        /// <summary>
        /// デバイスID。
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }
        #endregion

        #region DeviceName

        private string _deviceName = string.Empty;
        /// <summary>
        /// デバイス名。
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
        #endregion

        #region IpAddress

        /// <summary>
        /// Held as a string with no format check; any text, including an empty one, is stored as
        /// given.
        /// </summary>
        private string _ipAddress = string.Empty;
        /// <summary>
        /// IpAddress。
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }
        #endregion

        #region ModelName

        private string _modelName = string.Empty;
        /// <summary>
        /// ModelName。
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }
        #endregion


        #region InitModelName

        private string _initModelName = string.Empty;
        #endregion

        #region Vendor

        private string _vendor = string.Empty;
        /// <summary>
        /// Vendor。
        /// </summary>
        public string Vendor
        {
            get { return _vendor; }
            set { _vendor = value; }
        }
        #endregion

        #region SerialNo

        private string _serialNo = string.Empty;
        /// <summary>
        /// SerialNo。
        /// </summary>
        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }
        #endregion

        #region LensName

        private string _lensName = string.Empty;
        /// <summary>
        /// LensName。
        /// </summary>
        public string LensName
        {
            get { return _lensName; }
            set { _lensName = value; }
        }
        #endregion

        #region InitLensName

        private string _initLensName = string.Empty;
        #endregion

        #region SensorSizeX

        /// <summary>
        /// SensorSizeX and SensorSizeY have no initializer and start at 0. A caller dividing by
        /// them before they are set gets infinity or NaN from float arithmetic rather than an
        /// exception.
        /// </summary>
        private float _sensorSizeX;
        /// <summary>
        /// SensorSizeX。
        /// </summary>
        public float SensorSizeX
        {
            get { return _sensorSizeX; }
            set { _sensorSizeX = value; }
        }
        #endregion

        #region SensorSizeY

        private float _sensorSizeY;
        /// <summary>
        /// SensorSizeY。
        /// </summary>
        public float SensorSizeY
        {
            get { return _sensorSizeY; }
            set { _sensorSizeY = value; }
        }
        #endregion

        #region PixelCountX

        /// <summary>
        /// Pixel counts are floats, so they can hold fractional values; nothing rounds them to
        /// whole pixels.
        /// </summary>
        private float _pixelCountX;
        /// <summary>
        /// PixelCountX。
        /// </summary>
        public float PixelCountX
        {
            get { return _pixelCountX; }
            set { _pixelCountX = value; }
        }
        #endregion

        #region PixelCountY

        private float _pixelCountY;
        /// <summary>
        /// PixelCountY。
        /// </summary>
        public float PixelCountY
        {
            get { return _pixelCountY; }
            set { _pixelCountY = value; }
        }
        #endregion

        #region Format

        /// <summary>
        /// Format is a float starting at 0, and nothing here gives it units or a range.
        /// </summary>
        private float _format;
        /// <summary>
        /// Format。
        /// </summary>
        public float Format
        {
            get { return _format; }
            set { _format = value; }
        }
        #endregion

        #region ScaleInterval

        private float _scaleInterval;
        /// <summary>
        /// ScaleInterval。
        /// </summary>
        public float ScaleInterval
        {
            get { return _scaleInterval; }
            set { _scaleInterval = value; }
        }
        #endregion

        #region FocalLengthWide

        /// <summary>
        /// FocalLengthWide and FocalLengthTele are independent fields; nothing here keeps Wide at
        /// or below Tele.
        /// </summary>
        private float _focalLengthWide;
        /// <summary>
        /// FocalLengthWide。
        /// </summary>
        public float FocalLengthWide
        {
            get { return _focalLengthWide; }
            set { _focalLengthWide = value; }
        }
        #endregion

        #region FocalLengthTele

        private float _focalLengthTele;
        /// <summary>
        /// FocalLengthTele。
        /// </summary>
        public float FocalLengthTele
        {
            get { return _focalLengthTele; }
            set { _focalLengthTele = value; }
        }
        #endregion

        #region BladeCount

        /// <summary>
        /// BladeCount is held as a float like the other numeric fields and starts at 0.
        /// </summary>
        private float _bladeCount;
        /// <summary>
        /// BladeCount。
        /// </summary>
        public float BladeCount
        {
            get { return _bladeCount; }
            set { _bladeCount = value; }
        }
        #endregion

        #region FocalLenght

        /// <summary>
        /// A separate single focal-length value, stored apart from the Wide and Tele pair and not
        /// derived from them.
        /// </summary>
        private float _focalLenght;
        /// <summary>
        /// FocalLenght。
        /// </summary>
        public float FocalLenght
        {
            get { return _focalLenght; }
            set { _focalLenght = value; }
        }
        #endregion

        #region FishEye

        /// <summary>
        /// Starts false, as a bool field with no initializer.
        /// </summary>
        private bool _fishEye;
        /// <summary>
        ///  FishEye。
        /// </summary>
        public bool FishEye
        {
            get { return _fishEye; }
            set { _fishEye = value; }
        }
        #endregion
    }
}
