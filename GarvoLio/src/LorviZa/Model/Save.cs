/*
 * Holds the serializable data model that the application saves and reloads. It has two save
 * containers, one for onsite setup and one for CMS scheduling, and both hold lists of domain
 * objects. The rest are plain records: auto-adjust results, camera settings, contents-outline
 * geometry, detected and LUT point sets, playback items, lights, markers, and small value structs
 * for vectors, matrices and colors. Nearly every class is a private field behind a get/set
 * property, and its default is set in an initializer, so a freshly constructed instance already
 * has non-null lists and usable numbers. Newtonsoft.Json attributes on some members change the
 * JSON output, and ContentsOutlinePoint.DeepClone is the one method here that copies an object.
 */
using GarvoLio.Data;
using GarvoLio.Enumeration;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace LorviZa.Model
{
    #region Save Data ( CMS, Onsite )

    /// <summary>
    /// Onsite Save Data class
    /// </summary>
    [Serializable]
    public class SaveDataOnsite : SaveDataBase
    {
        /// <summary>
        /// Menu Datas
        /// </summary>
        public List<ObjectTreeNode> MenuDatas { get; set; } = new List<ObjectTreeNode>();
        /// <summary>
        /// FmpObjects
        /// </summary>
        public List<FmpObject> FmpObjects { get; set; } = new List<FmpObject>();
        /// <summary>
        /// FmpOutputs
        /// </summary>
        public List<FmpOutput> FmpOutputs { get; set; } = new List<FmpOutput>();
        /// <summary>
        /// ContentOutlineObjects
        /// </summary>
        public List<ContentsOutlineObject> ContentOutlineObjects { get; set; } = new List<ContentsOutlineObject>();
        /// <summary>
        /// CameraObjects
        /// </summary>
        public List<CameraObject> CameraObjects { get; set; } = new List<CameraObject>();
        /// <summary>
        /// ProjectorList
        /// </summary>
        public List<ProjectorObject> ProjectorList { get; set; } = new List<ProjectorObject>();

    }

    /// <summary>
    /// Unlike the onsite container, this one exposes public fields rather than properties. Each
    /// field still starts as an empty list, so a new instance can be filled without null checks.
    /// GroupList names its element type with the full GarvoLio.Data namespace.
    /// </summary>
    [Serializable]
    public class SaveDataCms : SaveDataBase
    {
        /// <summary>
        /// ScheduleList
        /// </summary>
        public List<ScheduleContents> ScheduleList = new List<ScheduleContents>();
        /// <summary>
        /// TimeTableList
        /// </summary>
        public List<TimeTableContents> TimeTableList = new List<TimeTableContents>();
        /// <summary>
        /// PlayListList
        /// </summary>
        public List<PlayListContents> PlayListList = new List<PlayListContents>();
        /// <summary>
        /// VideoList
        /// </summary>
        public List<VideoContents> VideoList = new List<VideoContents>();
        /// <summary>
        /// ImageList
        /// </summary>
        public List<ImageContents> ImageList = new List<ImageContents>();
        /// <summary>
        /// GroupList
        /// </summary>
        public List<GarvoLio.Data.GroupContents> GroupList = new List<GarvoLio.Data.GroupContents>();
    }

    #endregion

    /// <summary>
    /// Records one auto-adjust outcome, identified by an integer id and a result type, together
    /// with a fixed set of warp history entries.
    /// </summary>
    [Serializable]
    public class AutoAdjustResult
    {
        private int _paramId;
        private AdjustResultTypes _paramType;
        /// <summary>
        /// The array is created with exactly three slots when the object is built. Each slot holds
        /// the default value for AdjustHistory until a caller assigns it.
        /// </summary>
        private AdjustHistory[] _warpInitialCalibData = new AdjustHistory[3];

        public int ParamId { get => _paramId; set => _paramId = value; }
        public AdjustResultTypes ParamType { get => _paramType; set => _paramType = value; }
        /// <summary>
        /// This property has only a getter and returns the array held in _warpInitialCalibData.
        /// Callers therefore write into the three slots and cannot swap in an array of another
        /// length. Note that the property name differs from the field name.
        /// </summary>
        public AdjustHistory[] WarpRecalibData { get => _warpInitialCalibData; }
    }
    /// <summary>
    /// This class is the camera-side counterpart of AutoAdjustResult and carries marker information
    /// instead of warp history.
    /// </summary>
    [Serializable]
    public class CamAutoAdjustResult
    {
        private int _paramId;
        private AdjustResultTypes _paramType;
        /// <summary>
        /// MarkInfo starts as an empty MarkerInformation, so it is non-null unless a caller assigns
        /// null through the setter.
        /// </summary>
        private MarkerInformation _markInfo = new MarkerInformation();

        public int ParamId { get => _paramId; set => _paramId = value; }
        public AdjustResultTypes ParamType { get => _paramType; set => _paramType = value; }
        public MarkerInformation MarkInfo { get => _markInfo; set => _markInfo = value; }
    }
    /// <summary>
    /// Holds exposure and per-channel gain values for one camera type. Every value starts at zero
    /// or false until it is set, and none of them is range-checked here.
    /// </summary>
    [Serializable]
    public class CamSettingInformationGigE : CamSettingInformation
    {
        private double _shutterSpeed;
        private double _gainR;
        private double _gainG;
        private double _gainB;
        private bool _autoExposure;
        private double _exposureTime;


        public double ShutterSpeed { get => _shutterSpeed; set => _shutterSpeed = value; }
        public double GainR { get => _gainR; set => _gainR = value; }
        public double GainG { get => _gainG; set => _gainG = value; }
        public double GainB { get => _gainB; set => _gainB = value; }
        public bool AutoExposure { get => _autoExposure; set => _autoExposure = value; }
        public double ExposureTime { get => _exposureTime; set => _exposureTime = value; }
    }

    /// <summary>
    /// Holds exposure values for another camera type: shutter, ISO, aperture, focal length and
    /// compensation. As in the GigE variant, the defaults are zero and false and no validation
    /// happens on set.
    /// </summary>
    [Serializable]
    public class CamSettingInformationNikon : CamSettingInformation
    {
        private double _shutterSpeed;
        private double _iso;
        private double _aperture;
        private double _focalLength;
        private bool _autoExposure;
        private double _compensation;



        public double ShutterSpeed { get => _shutterSpeed; set => _shutterSpeed = value; }
        public double Iso { get => _iso; set => _iso = value; }
        public double Aperture { get => _aperture; set => _aperture = value; }
        public double FocalLength { get => _focalLength; set => _focalLength = value; }
        public bool AutoExposure { get => _autoExposure; set => _autoExposure = value; }
        public double Compensation { get => _compensation; set => _compensation = value; }
    }
    /// <summary>
    /// Contents Outline Object
    /// ContentsOutlinePoint を管理するオブジェクト
    /// GeneralObject を継承しMenu系統(FMP Object, CAM Object)TreeView表示させるため 
    /// </summary>
    [Serializable]
    public class ContentsOutlineObject : GeneralObject
    {
        /// <summary>
        /// Layout Render Mode List Mode
        /// </summary>
        public enum Layout_RenderingModeListMode
        {
            /// <summary>
            /// Each member is given an explicit number. Because serializers store enums as these
            /// integers, reordering or inserting members here would change the meaning of values
            /// that are already saved.
            /// </summary>
            LandScape = 0,
            LandScape_Flipped = 1,
            Portrait_Clockwise = 2,
            Portrait_CounterClockwise = 3,
            // Names that callers in the other projects use, where no member above means the same
            BackProjection_Horizontal = 4,
            EnDown_WindowHandleDown = 5,
            EnDown_WindowHandleUp = 6,
            EnUp_WindowHandleDown = 7,
            EnUp_WindowHandleUp = 8,
            Forward_Horizontal = 9,
            Horizontal = 10,
            HorizontalReverse = 11,
            Horizontal_Stack = 12,
            Landscape16_10 = 13,
            Landscape16_9 = 14,
            NormalPortrait = 15,
            Portrait = 16,
            Portrait10_16 = 17,
            Portrait9_16 = 18,
            Portrait_Reversal = 19,
            Rotation180Portrait = 20,
            Single_Portrait = 21,
            TopLeft = 22,
            TopLeft_Orientation = 23,
            TopLeft_Pitch270 = 24,
            TopLeft_Pitch90 = 25,
            VerticalReverse = 26,
        }

        /// <summary>
        /// Despite "Index" in its name, this field is enum-typed. Its default of 0 maps to
        /// LandScape.
        /// </summary>
        private Layout_RenderingModeListMode _orientationModeSelectIndex;
        /// <summary>
        /// NumV and NumH both start at 0 and are not checked against the length of the point lists.
        /// </summary>
        private int _numV;
        private int _numH;
        /// <summary>
        /// Two separate point lists are kept, one for outline points and one for screen points.
        /// Each starts empty, and the setters can replace the whole list instance.
        /// </summary>
        private List<ContentsOutlinePoint> _contentsOutlinePointList = new List<ContentsOutlinePoint>();
        private List<ContentsOutlinePoint> _contentsOutlineScreenPointList = new List<ContentsOutlinePoint>();
        private PjLayoutInformation _pjLayoutInfo = new PjLayoutInformation();
        private CamLayoutInformation _camLayoutInfo = new CamLayoutInformation();
        private int _screentType;
        /// <summary>
        /// Guide display defaults to type 2, not 0, so a new outline object differs from a default
        /// integer here.
        /// </summary>
        private int _showGuideType = 2;
        private bool _marginEnable;
        private List<IIAPoint> _marginSettings = new List<IIAPoint>();
        private int _autoMasking;
        private int _unitType;
        /// <summary>
        /// The margin pixel width and height both default to 3840. A new object therefore describes
        /// a square 3840×3840 margin area until real dimensions are assigned.
        /// </summary>
        private double _marginSettingPixelWidth = 3840d;
        private double _marginSettingPixelHeight = 3840d;
        /// <summary>
        /// These Temp fields mirror the margin fields and use the same defaults. No code in this
        /// class copies between the live and temp sets, so callers must move values across
        /// themselves.
        /// </summary>
        private List<IIAPoint> _tempMarginSettings = new List<IIAPoint>();
        private int _tempAutoMasking;
        private int _tempUnitType;
        private double _tempMarginSettingPixelWidth = 3840d;
        private double _tempMarginSettingPixelHeight = 3840d;
        private List<CursorInfo> _cursorInfoList = new List<CursorInfo>();
        /// <summary>
        /// New outline objects default to the FMP outline type and to horizontal mode.
        /// </summary>
        private ContentsOutlineTypes _contentsOutlineTypes = ContentsOutlineTypes.FMP;
        private bool _isHorizontalMode = true;
        private int _bindingstates;
        private bool _isSolidLinked;
        private int _layoutType;
        private bool _openOldProject;
        private int _freeShapeSaveIn;
        private bool _freeShapeKeepGeo;
        private int _isColorMode;
        private int _isFromAZS;
        public Layout_RenderingModeListMode OrientationModeSelectIndex { get => _orientationModeSelectIndex; set => _orientationModeSelectIndex = value; }
        public int NumV { get => _numV; set => _numV = value; }
        public int NumH { get => _numH; set => _numH = value; }
        /// <summary>
        /// The two list properties are spelled ContetnsOutline... while their fields are spelled
        /// contentsOutline. JSON output uses the property spelling, so renaming either property
        /// would change the stored key.
        /// </summary>
        public List<ContentsOutlinePoint> ContetnsOutlinePointList { get => _contentsOutlinePointList; set => _contentsOutlinePointList = value; }
        public List<ContentsOutlinePoint> ContetnsOutlineScreenPointList { get => _contentsOutlineScreenPointList; set => _contentsOutlineScreenPointList = value; }
        public PjLayoutInformation PjLayoutInfo { get => _pjLayoutInfo; set => _pjLayoutInfo = value; }
        public CamLayoutInformation CamLayoutInfo { get => _camLayoutInfo; set => _camLayoutInfo = value; }
        /// <summary>
        /// ScreenType reads and writes _screentType. The field name differs in spelling from the
        /// property.
        /// </summary>
        public int ScreenType { get => _screentType; set => _screentType = value; }
        public int ShowGuideType { get => _showGuideType; set => _showGuideType = value; }
        public List<IIAPoint> MarginSettings { get => _marginSettings; set => _marginSettings = value; }
        public bool MarginEnable { get => _marginEnable; set => _marginEnable = value; }
        public int AutoMasking { get => _autoMasking; set => _autoMasking = value; }
        public List<CursorInfo> CursorInfoList { get => _cursorInfoList; set => _cursorInfoList = value; }
        public int BindingStates { get => _bindingstates; set => _bindingstates = value; }
        public ContentsOutlineTypes ContentsOutlineTypes { get => _contentsOutlineTypes; set => _contentsOutlineTypes = value; }
        public int UnitType { get => _unitType; set => _unitType = value; }
        public double MarginSettingPixelWidth { get => _marginSettingPixelWidth; set => _marginSettingPixelWidth = value; }
        public double MarginSettingPixelHeight { get => _marginSettingPixelHeight; set => _marginSettingPixelHeight = value; }
        public bool IsSolidLinked { get => _isSolidLinked; set => _isSolidLinked = value; }
        public bool IsHorizontalMode { get => _isHorizontalMode; set => _isHorizontalMode = value; }
        public int LayoutType { get => _layoutType; set => _layoutType = value; }
        public bool OpenOldProject { get => _openOldProject; set => _openOldProject = value; }
        public int FreeShapeSaveIn { get => _freeShapeSaveIn; set => _freeShapeSaveIn = value; }
        public bool FreeShapeKeepGeo { get => _freeShapeKeepGeo; set => _freeShapeKeepGeo = value; }
        public int IsColorMode { get => _isColorMode; set => _isColorMode = value; }
        public int IsFromAZS { get => _isFromAZS; set => _isFromAZS = value; }
        /// <summary>
        /// 一時保存用のMargin Setting ( TempUse )
        /// </summary>
        public List<IIAPoint> TempMarginSettings { get => _tempMarginSettings; set => _tempMarginSettings = value; }
        /// <summary>
        /// 一時保存用のAutoMasking ( TempUse )
        /// </summary>
        public int TempAutoMasking { get => _tempAutoMasking; set => _tempAutoMasking = value; }
        /// <summary>
        /// 一時保存用のUnitType ( TempUse ) 
        /// </summary>
        public int TempUnitType { get => _tempUnitType; set => _tempUnitType = value; }
        /// <summary>
        /// 一時保存用のMarginSettingPixelWidth( TempUse )
        /// </summary>
        public double TempMarginSettingPixelWidth { get => _tempMarginSettingPixelWidth; set => _tempMarginSettingPixelWidth = value; }
        public double TempMarginSettingPixelHeight { get => _tempMarginSettingPixelHeight; set => _tempMarginSettingPixelHeight = value; }
    }

    /// <summary>
    /// ContentsOutlinePointを表すオブジェクト
    /// Projectorの幾何補正に用いられる座標
    /// </summary>
    [Serializable]
    public class ContentsOutlinePoint : BaseObject
    {
        /// <summary>
        /// ConfigInfo starts as a new ConfigInformation, and DeepClone relies on it not being null.
        /// </summary>
        private ConfigInformation _configInfo = new ConfigInformation();
        private int _layoutNo;

        public ConfigInformation ConfigInfo { get => _configInfo; set => _configInfo = value; }

        public int LayoutNo { get => _layoutNo; set => _layoutNo = value; }
        /// <summary>
        /// First, MemberwiseClone makes a shallow copy of every field, including inherited ones.
        /// Next, the copy gets a fresh Guid string as ObjId, so the clone never shares the source's
        /// identity. Last, ConfigInfo is replaced with its own deep clone, so editing the copy's
        /// configuration leaves the source untouched. LayoutNo is an int and is copied by value. If
        /// ConfigInfo has been set to null, the call to ConfigInfo.DeepClone throws a
        /// NullReferenceException.
        /// </summary>
        public ContentsOutlinePoint DeepClone()
        {
            ContentsOutlinePoint c = (ContentsOutlinePoint)this.MemberwiseClone();
            c.ObjId = Guid.NewGuid().ToString();
            c.ConfigInfo = this.ConfigInfo.DeepClone();
            return c;
        }

    }


    /// <summary>
    /// Describes one day entry: a start and end value, the id of the time table it refers to, a
    /// date, and a weekly flag. The time table is referenced by its string id, not by an object
    /// reference.
    /// </summary>
    [Serializable]
    public class DayInfoContents : BaseContents
    {
        private long _startTime;
        private long _endTime;
        private string _timeTableId;
        private DateTime _dateTime;
        private bool _isWeek;

        public long StartTime { get => _startTime; set => _startTime = value; }
        public long EndTime { get => _endTime; set => _endTime = value; }
        public string TimeTableId { get => _timeTableId; set => _timeTableId = value; }
        public DateTime DateTime { get => _dateTime; set => _dateTime = value; }
        public bool IsWeek { get => _isWeek; set => _isWeek = value; }
    }


    /// <summary>
    /// Holds point sets for one projector and camera pair. The list properties have getters only,
    /// so callers add to the lists created at construction rather than assigning new ones. Here
    /// Label is a list of ints, whereas LutInformation.Label is a list of PointF.
    /// </summary>
    [Serializable]
    public class DetectedPoint
    {
        private int _prjId;
        private int _camId;
        private List<PointF> _initialCam = new List<PointF>();
        private List<PointF> _initialPrj = new List<PointF>();
        private List<int> _error = new List<int>();
        private List<PointF> _code = new List<PointF>();
        private List<PointF> _other = new List<PointF>();
        private List<PointF> _other2 = new List<PointF>();
        private List<int> _label = new List<int>();

        public int PrjId { get => _prjId; set => _prjId = value; }
        public int CamId { get => _camId; set => _camId = value; }
        public List<PointF> InitialCam => _initialCam;
        public List<PointF> InitialPrj => _initialPrj;
        public List<int> Error => _error;
        public List<PointF> Code => _code;
        public List<PointF> Other => _other;
        public List<PointF> Other2 => _other2;
        public List<int> Label => _label;
    }
    /// <summary>
    /// Represents one FMP output. It holds contents information keyed by string, adjustment
    /// records, popup-window geometry and pairing settings.
    /// </summary>
    [Serializable]
    public class FmpOutput : GeneralObject
    {
        private Dictionary<string, ContentsInformation> _contentsInfoList = new Dictionary<string, ContentsInformation>();
        private FmpInformation _fmpInfo = new FmpInformation();
        private List<FmpAdjustInformation> _fmpAdjustInfoList = new List<FmpAdjustInformation>();
        private string _contensId = String.Empty;
        private string _fmpOutputProjectorId = String.Empty;
        /// <summary>
        /// The default popup window sits at left 600, top 200 and measures 700 by 500.
        /// </summary>
        private double _popWindowTop = 200;
        private double _popWindowLeft = 600;
        private double _popWindowWidth = 700;
        private double _popWIndowHeight = 500;
        /// <summary>
        /// Pairing is both supported and enabled by default. PairingID starts null, not empty.
        /// </summary>
        private bool _isSupportPairing = true;
        private bool _pairingIsEnabled = true;
        private PairingTypes _pairingType;
        private string _pairingID;

        public Dictionary<string, ContentsInformation> ContentsInfoList => _contentsInfoList;
        public FmpInformation FmpInfo { get => _fmpInfo; set => _fmpInfo = value; }
        /// <summary>
        /// Because of JsonIgnore, Newtonsoft.Json skips this list. After a JSON round trip it is
        /// the empty list from the initializer, and any adjustment records are gone. The field
        /// itself still belongs to the [Serializable] type.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<FmpAdjustInformation> FmpAdjustInfoList => _fmpAdjustInfoList;
        public string ContensId { get => _contensId; set => _contensId = value; }
        public double PopWindowTop { get => _popWindowTop; set => _popWindowTop = value; }
        public double PopWindowLeft { get => _popWindowLeft; set => _popWindowLeft = value; }
        public double PopWindowWidth { get => _popWindowWidth; set => _popWindowWidth = value; }
        public double PopWIndowHeight { get => _popWIndowHeight; set => _popWIndowHeight = value; }
        public string FmpOutputProjectorId { get => _fmpOutputProjectorId; set => _fmpOutputProjectorId = value; }
        /// <summary>
        /// This overrides the base IsSupportPairing with a backing field that defaults to true.
        /// </summary>
        public override bool IsSupportPairing { get => _isSupportPairing; set => _isSupportPairing = value; }
        public bool PairingIsEnabled { get => _pairingIsEnabled; set => _pairingIsEnabled = value; }
        public PairingTypes PairingType { get => _pairingType; set => _pairingType = value; }
        public string PairingID { get => _pairingID; set => _pairingID = value; }

        /// <summary>
        /// The base constructor runs first, and then TreeType is set to System. Whatever the base
        /// constructor assigned to TreeType is therefore replaced.
        /// </summary>
        public FmpOutput() : base()
        {
            TreeType = TreeTypes.System;
        }

    }

    /// <summary>
    /// A three-component float vector. Each component goes through FloatNormalConverter when
    /// Newtonsoft.Json writes or reads it. Being a struct, default(IIAVector3) is (0, 0, 0).
    /// </summary>
    [Serializable]
    public struct IIAVector3
    {
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float X;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float Y;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float Z;

        public IIAVector3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }

    /// <summary>
    /// A two-component float vector that uses the same per-field JSON converter as IIAVector3.
    /// </summary>
    [Serializable]
    public struct IIAVector2
    {
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float X;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float Y;

        public IIAVector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }
    }

    /// <summary>
    /// A 4×4 float matrix whose fields are named by row and then column, M11 through M44. Note that
    /// default(IIAMatrix4x4) is all zeros, not the identity, so callers must set the diagonal
    /// explicitly when they need an identity.
    /// </summary>
    [Serializable]
    public struct IIAMatrix4x4
    {
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M11;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M12;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M13;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M14;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M21;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M22;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M23;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M24;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M31;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M32;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M33;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M34;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M41;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M42;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M43;
        [Newtonsoft.Json.JsonConverter(typeof(FloatNormalConverter))]
        public float M44;

        /// <summary>
        /// The parameters arrive in row order. For example, the identity matrix is built by passing
        /// 1 for m11, m22, m33 and m44 and 0 for every other argument.
        /// </summary>
        public IIAMatrix4x4(float m11, float m12, float m13, float m14,
                             float m21, float m22, float m23, float m24,
                             float m31, float m32, float m33, float m34,
                             float m41, float m42, float m43, float m44)
        {
            this.M11 = m11; this.M12 = m12; this.M13 = m13; this.M14 = m14;
            this.M21 = m21; this.M22 = m22; this.M23 = m23; this.M24 = m24;
            this.M31 = m31; this.M32 = m32; this.M33 = m33; this.M34 = m34;
            this.M41 = m41; this.M42 = m42; this.M43 = m43; this.M44 = m44;
        }
    }

    /// <summary>
    /// Pairs an object id with a native pointer value. The memory that VideoFrame points to is not
    /// part of this object, only the pointer value is.
    /// </summary>
    [Serializable]
    public class SenderData
    {
        public string ObjID;
        public IntPtr VideoFrame;
    }

    /// <summary>
    /// Has the same shape as SenderData: a string id plus a native frame pointer.
    /// </summary>
    [Serializable]
    public class ReceiverData
    {
        public string ObjID;
        public IntPtr VideoFrame;
    }

    /// <summary>
    /// An RGBA color stored as four ints. Nothing clamps the channels to 0–255. Note that
    /// default(IIAColor) has alpha 0, whereas the constructor defaults alpha to 255.
    /// </summary>
    [Serializable]
    public struct IIAColor
    {
        public int r, g, b, a;

        /// <summary>
        /// When alpha is omitted it becomes 255. For example, new IIAColor(255, 255, 255) yields
        /// opaque white (255, 255, 255, 255).
        /// </summary>
        public IIAColor(int r, int g, int b, int a = 255)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    [Serializable]
    public class LedMarkerObject : GeneralObject
    {
        /// <summary>
        /// A single open/closed flag that starts false.
        /// </summary>
        private bool _open;
        public bool Open { get => _open; set => _open = value; }
    }

    /// <summary>
    /// A light placed in the scene. Its defaults are a 30° field angle, a 30° beam angle, opaque
    /// white, intensity 5 and range 10.
    /// </summary>
    [Serializable]
    public class LightObject : GeneralObject
    {
        private LightType _lightType;
        private float _fieldAngle = 30f;
        private float _beamAngle = 30f;
        private IIAColor _color = new IIAColor(255, 255, 255); 
        private float _intensity = 5;
        private float _range = 10;

        public LightObject() : base()
        {
            // After the base constructor runs, TreeType is set to LayoutAndSystem, so the light is
            // given both tree types.
            TreeType = TreeTypes.LayoutAndSystem;
        }

        public IIAColor Color { get => _color; set => _color = value; }
        public LightType LightType { get => _lightType; set => _lightType = value; }
        public float FieldAngle { get => _fieldAngle; set => _fieldAngle = value; }
        public float Intensity { get => _intensity; set => _intensity = value; }
        public float Range { get => _range; set => _range = value; }
        public float BeamAngle { get => _beamAngle; set => _beamAngle = value; }
    }



    /// <summary>
    /// Holds LUT point sets for one projector and camera pair: initial points, calibrated points, a
    /// credibility list and a label list, all of them PointF. Every list is getter-only and starts
    /// empty, and nothing here enforces equal lengths across the lists.
    /// </summary>
    [Serializable]
    public class LutInformation
    {
        private int _prjId;
        private int _camId;
        private List<PointF> _initialCam = new List<PointF>();
        private List<PointF> _initialPrj = new List<PointF>();
        private List<PointF> _clbCam = new List<PointF>();
        private List<PointF> _clbPrj = new List<PointF>();
        private List<PointF> _credibility = new List<PointF>();
        private List<PointF> _label = new List<PointF>();

        public int PrjId { get => _prjId; set => _prjId = value; }
        public int CamId { get => _camId; set => _camId = value; }
        public List<PointF> InitialCam => _initialCam;
        public List<PointF> InitialPrj => _initialPrj;
        public List<PointF> ClbCam => _clbCam;
        public List<PointF> ClbPrj => _clbPrj;
        public List<PointF> Credibility => _credibility;
        public List<PointF> Label => _label;
    }
    /// <summary>
    /// An integer rectangle given by its top-left x and y plus its width and height. Negative or
    /// zero sizes are not rejected.
    /// </summary>
    [Serializable]
    public class MarkerCandidateArea
    {
        private int _x;
        private int _y;
        private int _width;
        private int _height;

        public int X { get => _x; set => _x = value; }
        public int Y { get => _y; set => _y = value; }
        public int Width { get => _width; set => _width = value; }
        public int Height { get => _height; set => _height = value; }
    }

    /// <summary>
    /// A single detected marker position in integer coordinates.
    /// </summary>
    [Serializable]
    public class MarkerDetectResult
    {
        private int _x;
        private int _y;

        public int X { get => _x; set => _x = value; }
        public int Y { get => _y; set => _y = value; }
    }

    /// <summary>
    /// Groups the marker data for one camera, identified by ParentCamId: candidate areas, detection
    /// results and an image path.
    /// </summary>
    [Serializable]
    public class MarkerInformation
    {
        private int _parentCamId;
        private List<MarkerCandidateArea> _markerExcAreaList = new List<MarkerCandidateArea>();
        private List<MarkerDetectResult> _markerDetectResultList = new List<MarkerDetectResult>();
        /// <summary>
        /// The image path starts as an empty string rather than null, so string calls on it are
        /// safe before it is assigned.
        /// </summary>
        private string _markerImagePath = string.Empty;

        public int ParentCamId { get => _parentCamId; set => _parentCamId = value; }
        /// <summary>
        /// Both lists have getters only, so callers add entries to the instances created here.
        /// </summary>
        public List<MarkerCandidateArea> MarkerExcAreaList => _markerExcAreaList;
        public List<MarkerDetectResult> MarkerDetectResultList => _markerDetectResultList;
        public string MarkerImagePath { get => _markerImagePath; set => _markerImagePath = value; }
    }
    [Serializable]
    public class PlayItemInformation : BaseContents
    {
        private long _inTime;
        private long _outTime;
        private long _duration;
        private string _sourcePath;
        private long _playBackStaTime;
        private string _mediaId;
        private string _playlistId;
        private long _fileSize;
        /// <summary>
        /// Four bytes in R, G, B, A order, defaulting to opaque black: 0, 0, 0, 255. The setter
        /// accepts an array of any length, including null.
        /// </summary>
        private byte[] colorRGBA = new byte[4] { 0, 0, 0, 0xFF };

        private bool isLosed;


        /// <summary>
        /// double 型の　Duration
        /// </summary>
        private double _durationD;

        /// <summary>
        /// double 型の　PlayBackStaTime
        /// </summary>
        private double _playBackStaTimeD;

        private long otherTotalDuration;


        private long _fadeInTime;
        private long _fadeOutTime;
        private double _defaultDuration; //再生時間（ms）
        private long _defaultThumbnailTime; //サムネイルを取る時間(png)
        private long _defaultInTime;

        /// <summary>
        /// The timing values InTime, OutTime, Duration and PlayBackStaTime are long integers.
        /// DefaultDuration, by contrast, is a double in milliseconds, per its field comment.
        /// </summary>
        public long InTime { get => _inTime; set => _inTime = value; }
        public long OutTime { get => _outTime; set => _outTime = value; }
        public long Duration { get => _duration; set => _duration = value; }
        public string SourcePath { get => _sourcePath; set => _sourcePath = value; }
        public long PlayBackStaTime { get => _playBackStaTime; set => _playBackStaTime = value; }
        /// <summary>
        /// MediaId and PlaylistId link this item to its media and its playlist by string id. Both
        /// start null.
        /// </summary>
        public string MediaId { get => _mediaId; set => _mediaId = value; }
        public string PlaylistId { get => _playlistId; set => _playlistId = value; }
        public double DefaultDuration { get => _defaultDuration; set => _defaultDuration = value; }
        public long DefaultInTime { get => _defaultInTime; set => _defaultInTime = value; }
        public long DefaultThumbnailTime { get => _defaultThumbnailTime; set => _defaultThumbnailTime = value; }                

        public long FileSize { get => _fileSize; set => _fileSize = value; }
        public byte[] ColorRGBA { get => colorRGBA; set => colorRGBA = value; }
        /// <summary>
        /// IsLosed and the fade times default to false and 0.
        /// </summary>
        public bool IsLosed { get => isLosed; set => isLosed = value; }
        public long FadeInTime { get => _fadeInTime; set => _fadeInTime = value; }
        public long FadeOutTime { get => _fadeOutTime; set => _fadeOutTime = value; }
    }
    /// <summary>
    /// One entry of a playlist: in and out times, a duration, and the id of the playlist content it
    /// belongs to. Nothing checks that InTime is less than OutTime or that Duration matches them.
    /// </summary>
    [Serializable]
    public class PlayListInformation : BaseContents
    {
        private long _inTime;
        private long _outTime;
        private long _duration;
        private string _playListContentId;

        public long InTime { get => _inTime; set => _inTime = value; }
        public long OutTime { get => _outTime; set => _outTime = value; }
        public long Duration { get => _duration; set => _duration = value; }
        public string PlayListContentId { get => _playListContentId; set => _playListContentId = value; }
    }
    /// <summary>
    /// Reflection settings for a surface: diffuse, environment and transparency as floats, plus a
    /// rear-side flag. The rear flag's property is named isRear in lowercase, which is the key JSON
    /// output uses.
    /// </summary>
    [Serializable]
    public class ReflectionInformation
    {
        private float _diffuse;
        private float _environment;
        private float _transparent;
        private bool _isRear;

        public float Diffuse { get => _diffuse; set => _diffuse = value; }
        public float Environment { get => _environment; set => _environment = value; }
        public float Transparent { get => _transparent; set => _transparent = value; }
        public bool isRear { get => _isRear; set => _isRear = value; }
    }
    /// <summary>
    /// Stage display options. The origin and grid start hidden, and the wall color starts as opaque
    /// white.
    /// </summary>
    [Serializable]
    public class StageInfo
    {
        private bool _showOrigin;
        private bool _showGrid;
        private IIAColor _wallColor = new IIAColor(255,255,255,255);

        public bool ShowOrigin { get => _showOrigin; set => _showOrigin = value; }
        public bool ShowGrid { get => _showGrid; set => _showGrid = value; }
        public IIAColor WallColor { get => _wallColor; set => _wallColor = value; }
    }
}
