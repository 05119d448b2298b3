/*
 * Holds the connection, identity, model, lens, screen, geometry and uniformity-table settings of a
 * single projector as one serializable record. Every member is a plain field with a pass-through
 * property, so nothing is validated, clamped or computed here, and setters accept null. Each
 * string field starts as String.Empty, and both Aspect fields start as their own fresh instances,
 * so a new object returns no null until a caller assigns one. The "Ori" members keep a second
 * model name, lens name and screen format beside the current ones, and only callers keep the two
 * sets in step.
 */
using System;
using System.Xml.Serialization;
using GarvoLio.Enumeration;

namespace LorviZa.Model
{
    [Serializable]
    public class ProjectorInformation
    {
        /// <summary>
        /// Strings start as String.Empty rather than null, so code that reads a new instance can
        /// call string methods on these values without a null check until a setter stores null.
        /// </summary>
        private string _ipAddress = String.Empty;
        /// <summary>
        /// Defaults to 0 and takes any int, including negative or out-of-range port numbers,
        /// because the NTCtrlPort setter stores the value unchanged.
        /// </summary>
        private int _ntcPort;

        private string _userId = String.Empty;
        private string _password = String.Empty;
        private string _passwordPjLink = String.Empty;

        private string _modelName = String.Empty;
        /// <summary>
        /// The three ids are unsigned and start at 0, so callers cannot store a negative id.
        /// </summary>
        private uint _majorId;
        private uint _minorId;
        private uint _extId;

        private string _lensName = String.Empty;

        /// <summary>
        /// The Ori copies are separate storage from _modelName and _lensName; setting ModelName or
        /// LensName leaves these unchanged, so whatever copies one set into the other has to do it
        /// explicitly.
        /// </summary>
        private string _modelNameOri = String.Empty;
        private string _lensNameOri = String.Empty;

        private string _deviceName = String.Empty;
        private string _serialNo = String.Empty;
        private string _macAddress = String.Empty;


        /// <summary>
        /// The two Aspect objects are distinct instances, so changing ScreenFormat does not affect
        /// ScreenFormatOri; assigning one to the other through the setters makes both properties
        /// share a single object.
        /// </summary>
        private Aspect _screenFormat = new Aspect();
        private Aspect _screenFormatOri = new Aspect();
        
        /// <summary>
        /// Resolution is stored as double and starts at 0 × 0; callers dividing by these values get
        /// infinity or NaN until they are set.
        /// </summary>
        private double _resolutionWidth;
        private double _resolutionHeight;

        private ImageDirectionTypes _imageDirection;

        /// <summary>
        /// Both offsets start at 0.5 rather than 0, and the setters accept any double without range
        /// checks.
        /// </summary>
        private double _geoHorizontalOffset = 0.5;
        private double _geoVerticalOffset = 0.5;
        /// <summary>
        /// This field is public and also backs the GeoCursorSelect property, so writes through
        /// either path change the same value.
        /// </summary>
        public uint _geoCursorSelect = 0;

        private string _lensModel = String.Empty;
        private int _lensID;

        private int _projectionMethod;
        private int _displayDevice;

        private int _blkLevelGeoLinked;

        /// <summary>
        /// The uniformity table sizes, step sizes, level and range are independent ints, all 0 by
        /// default; nothing here keeps the minimum at or below the maximum or the level inside that
        /// range.
        /// </summary>
        private int _uniTableSizeHor;
        private int _uniTableSizeVer;
        private int _uniStepSizeHor;
        private int _uniStepSizeVer;
        private int _uniAdjustmentLevel;
        private int _uniAdjustmentRangeMin;
        private int _uniAdjustmentRangeMax;

        /// <summary>
        /// Like every property in this class, this is a direct read and write of its field with no
        /// validation.
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public int NTCtrlPort
        {
            get { return _ntcPort; }
            set { _ntcPort = value; }
        }

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        public string PasswordPjLink
        {
            get { return _passwordPjLink; }
            set { _passwordPjLink = value; }
        }

        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }
        public uint MajorId
        {
            get { return _majorId; }
            set { _majorId = value; }
        }
        public uint MinorId
        {
            get { return _minorId; }
            set { _minorId = value; }
        }
        public uint ExtId
        {
            get { return _extId; }
            set { _extId = value; }
        }

        public string LensName
        {
            get { return _lensName; }
            set { _lensName = value; }
        }

        // ori保持
        public string ModelNameOri
        {
            get { return _modelNameOri; }
            set { _modelNameOri = value; }
        }
        public string LensNameOri
        {
            get { return _lensNameOri; }
            set { _lensNameOri = value; }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }
        public string MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        public Aspect ScreenFormat
        {
            get { return _screenFormat; }
            set { _screenFormat = value; }
        }

        public Aspect ScreenFormatOri
        {
            get { return _screenFormatOri; }
            set { _screenFormatOri = value; }
        }

        public double ResolutionWidth
        {
            get { return _resolutionWidth; }
            set { _resolutionWidth = value; }
        }
        public double ResolutionHeight
        {
            get { return _resolutionHeight; }
            set { _resolutionHeight = value; }
        }

        public ImageDirectionTypes ImageDirection
        {
            get { return _imageDirection; }
            set { _imageDirection = value; }
        }

        public double GeoHorizontalOffset
        {
            get { return _geoHorizontalOffset; }
            set { _geoHorizontalOffset = value; }
        }
        public double GeoVerticalOffset
        {
            get { return _geoVerticalOffset; }
            set { _geoVerticalOffset = value; }
        }

        public string LensModel
        {
            get { return _lensModel; }
            set { _lensModel = value; }
        }

        public int LensID
        {
            get { return _lensID; }
            set { _lensID = value; }
        }

        public int ProjectionMethod
        {
            get { return _projectionMethod; }
            set { _projectionMethod = value; }
        }
        public int DisplayDevice
        {
            get { return _displayDevice; }
            set { _displayDevice = value; }
        }

        public int BlkLevelGeoLinked
        {
            get { return _blkLevelGeoLinked; }
            set { _blkLevelGeoLinked = value; }
        }

        public int UniTableSizeHor
        {
            get { return _uniTableSizeHor; }
            set { _uniTableSizeHor = value; }
        }
        public int UniTableSizeVer
        {
            get { return _uniTableSizeVer; }
            set { _uniTableSizeVer = value; }
        }
        public int UniStepSizeHor
        {
            get { return _uniStepSizeHor; }
            set { _uniStepSizeHor = value; }
        }
        public int UniStepSizeVer
        {
            get { return _uniStepSizeVer; }
            set { _uniStepSizeVer = value; }
        }
        public int UniAdjustmentLevel
        {
            get { return _uniAdjustmentLevel; }
            set { _uniAdjustmentLevel = value; }
        }
        public int UniAdjustmentRangeMin
        {
            get { return _uniAdjustmentRangeMin; }
            set { _uniAdjustmentRangeMin = value; }
        }
        public int UniAdjustmentRangeMax
        {
            get { return _uniAdjustmentRangeMax; }
            set { _uniAdjustmentRangeMax = value; }
        }

        /// <summary>
        /// Reads and writes the public _geoCursorSelect field, which callers can also reach
        /// directly.
        /// </summary>
        public uint GeoCursorSelect
        {
            get { return _geoCursorSelect; }
            set { _geoCursorSelect = value; }
        }
    }
}
