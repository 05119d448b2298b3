using System;
using System.Runtime.InteropServices;

// Interop types that the native wrappers and services of IIAService use: the structs and enums of
// the [DllImport] signatures and C prototype comments, with the fields that the callers in
// IntegratedImageAdjust, IIAController and IIAService read and write. Where the callers fix no
// value, enum values follow the order of the names (0, 1, 2, ...).
namespace LorviZa.Service
{
    //---------------------------------------------------------------- activation (IIAPjDevice)

    /// <summary>
    /// Device identity handed to iiaCommonUtility_CreateActivationCode.
    /// </summary>
    public struct ActiDeviceInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szModelName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szSerialNo;
    }

    /// <summary>
    /// Code written back by iiaCommonUtility_CreateActivationCode.
    /// </summary>
    public struct ActivationCode
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szCode;
    }

    //---------------------------------------------------------------- cameras (IIACamDevice)

    /// <summary>
    /// One GigE camera found by the Aravis manager. Each text field keeps at most 63 characters.
    /// </summary>
    public struct AravisCameraInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string deviceId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string cameraName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string ipAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string vendor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string modelName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string serialNo;
        public VideoResolution resolution;
    }

    public enum AravisCameraGainTypes
    {
        GainRed = 0,
        GainGreen = 1,
        GainBlue = 2,
        GainAnalog = 3,
        GainDigital = 4,
    }

    public enum AravisCameraVideoProperty
    {
        PixelFormat = 0,
        FrameRate,
        ExposureTime,
        ShutterSpeed,
        AutoExposure,
        Brightness,
        AutoGain,
        GainRed,
        GainGreen,
        GainBlue,
        GainAnalog,
        GainDigital,
        AutoWhiteBalance,
        UserSetSelector,
        ImageFlipMode,
        ImageRotationMode,
        ColorCorrectionMode,
    }

    /// <summary>
    /// One entry of iiacamdAravisCamera_GetPixelFormatList.
    /// </summary>
    public struct AravisPixedlFormat
    {
        public uint pixelValue;
    }

    public enum CamImageFlipTypes
    {
        None = 0,
        Flip = 1,
    }

    public enum CamImageRotationTypes
    {
        Rotation_0 = 0,
        Rotation_90 = 1,
        Rotation_180 = 2,
        Rotation_270 = 3,
    }

    //---------------------------------------------------------------- media (IIAVideoRender, IIATimeline)

    public struct AudioFormat
    {
        public uint dwSamplingRate;
        public uint dwChannelCount;
        public uint dwBitsPerSample;
    }

    /// <summary>
    /// A length of media time: llDuration units of 1/llTimeScale second.
    /// </summary>
    public struct AvDuration
    {
        public long llDuration;
        public long llTimeScale;
    }

    /// <summary>
    /// A point of media time in milliseconds.
    /// </summary>
    public struct AvTimeStamp
    {
        public long llTimeStamp;
    }

    /// <summary>
    /// One video output of a player: the window it renders to and the screen format.
    /// </summary>
    public struct AvPlayVideoParam
    {
        public IntPtr hWnd;
        public VideoFormat renderScreenFormat;
    }

    /// <summary>
    /// A texture coordinate of the stream mapping.
    /// </summary>
    public struct AvOglPos
    {
        public float x;
        public float y;
    }

    /// <summary>
    /// A vertex position of the stream mapping.
    /// </summary>
    public struct AvOglPos3D
    {
        public float x;
        public float y;
        public float z;
    }

    public enum ScreenSizeMode
    {
        IIASS_KEEP = 0,
    }

    public enum USER_CONTENT_ID
    {
        USER_CONTENT_ID_OFF = 0,
    }

    public enum ImageSigSrcmode
    {
        IIA_ISS_BLACKFILE = 0,
        IIA_ISS_IMAGEFILE = 1,
        IIA_ISS_CROSSHATCH = 2,
    }

    public enum OBJ_WARP_TYPE
    {
        OBJ_WARP_TYPE_WARPMESH = 1,
    }

    //---------------------------------------------------------------- CMS content (IIAContent)

    public struct CmsManagerConfig
    {
        public string dayChangeTime;
        public string outDir;
    }

    public struct CmsMiddleDayInfo
    {
        public string dayInfoId;
        public string dayTime;
        public string name;
        public string updateDateTime;
        public long duration;
    }

    public struct CmsMiddlePlayInfo
    {
        public string name;
        public string fileName;
        public string itemType;
        public string startTime;
        public string endTime;
        public string duration;
        public string durationT;
        public string update_datetime;
    }

    public struct CmsMiddleContentInfo
    {
        public string contentId;
        public string updateDateTime;
        public string label;
        public string filePath;
        public string ContentType;
        public string thumbnail;
        public int duration;
        public int fadein;
        public int fadeout;
        public string durationP;
    }

    //---------------------------------------------------------------- FMP and DR server (IIAFmpDevice)

    /// <summary>
    /// Address and login of an FMP. Text fields keep at most 63 characters.
    /// </summary>
    public struct FmpInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szIpAddress;
        public ushort wPortNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassword;
    }

    /// <summary>
    /// Address and login of the DR (distribution) server.
    /// </summary>
    public struct FmpDRInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szIpAddress;
        public ushort wPortNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassword;
    }

    /// <summary>
    /// CMS server setting handed to an FMP device.
    /// </summary>
    public struct FmpCmsInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szIpAddress;
        public ushort wPortNo;
    }

    /// <summary>
    /// CMS server setting read from an FMP output.
    /// </summary>
    public struct FmpCMSDetail
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szIpAddress;
        public ushort wPortNo;
    }

    /// <summary>
    /// One FMP found by a search: its MAC address and up to four outputs.
    /// </summary>
    public struct FmpDeviceInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szMacAddress;
        public uint dwOutputNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public VisualDeviceInfo[] devideInfoList;
    }

    /// <summary>
    /// Search parameter: the address of the local adapter to search from.
    /// </summary>
    public struct FpDetectorParam
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string AdptIp;
    }

    /// <summary>
    /// One device found by the generic detector. MacAddr must hold exactly 6 bytes.
    /// </summary>
    public struct GenericCbDetectedParam
    {
        public uint IpAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] MacAddr;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szModelName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szNickname;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szSerialNo;
    }

    /// <summary>
    /// Device ID of an FMP on the DR server, and its ID on the routing server.
    /// </summary>
    public struct DeviceIDSet
    {
        public uint rsDeviceID;
        public uint DeviceID;
    }

    /// <summary>
    /// One device registered on the DR server. gobalAddr is the IPv4 address as a number; 0 means
    /// none.
    /// </summary>
    public struct DeviceParam
    {
        public uint rsDeviceID;
        public uint deviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string nickName;
        public uint gobalAddr;
    }

    public struct DRCommand
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string ID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Path;
        public uint DeviceID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Parmas;
    }

    public struct DRResponse
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string ID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string ResponseCode;
        public uint DeviceID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Parmas;
    }

    public struct DRStatus
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string ID;
        public uint DeviceID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Category;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Parmas;
    }

    public struct DRTransfer
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string ID;
        public int Status;
        public int ContentDataIdx;
        public uint DeviceID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Parmas;
    }

    public enum DR_ConnectStatus
    {
        // 2 is connected, as CmsDataManager.ConnectStatusCallBack reads the status.
        DR_CLIENT_STS_CONNECT_OK = 2,
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DRCommandCallBack(ref DRCommand drCommand);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DRResponseCallBack(ref DRResponse drResponse);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DRStatusCallBack(ref DRStatus drStatus);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DRTransferCallBack(ref DRTransfer drTransfer);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DRConnectStatusCallBack(ref int status);

    /// <summary>
    /// The kind of a CGI data item sent to or read from an FMP or projector. The numbers are the
    /// ones the FMP downloads pass as plain ints (BasePageViewModel, FmpEdgeBlendingViewModel,
    /// Utilities.ReadOnsiteCms.cs): 1 geometry OBJ, 3 edge-blend image, 4 black level, 5 mask, 6 and 7 the
    /// 3-colour and 7-colour matching images. No caller shows a number for the free-shape kinds,
    /// which only select the projector's free-shape routine.
    /// </summary>
    public enum FmpCgiDataTypes
    {
        FmpFileType_Geo = 1,
        OBJ_FILE = 1,
        PJFile = 3,                 // projector_NN.png, the same file uploaded as EBMaskFile
        EBMaskFile = 3,
        BlackLevelPng = 4,
        Mask = 5,
        ColorMatching3 = 6,
        ColorMatching7 = 7,
        ColorMatching = 7,          // IIAController reads and writes the 7-colour table (red to white) with it
        FREESHAPE = 8,
        FOURCC_FREESHAPE_R_NODE = 9,
        // Test pattern images (default, CustomPattern 1/2/3). The code shows no number for them:
        // the next free values.
        TEST_PATTERN1024x768 = 10,
        TEST_PATTERN1920x1080 = 11,
        TEST_PATTERN2048x1080 = 12,
        TEST_PATTERN3840x2160 = 13,
    }

    /// <summary>
    /// Edge-blend markers of one side. The marker arrays hold 200 points each when marshalled.
    /// </summary>
    public struct FmpBlendInfo
    {
        public double gamma;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isCheck;
        public int startMarker_pointsCount;
        public int widthMarker_pointsCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public OpencvPoint[] startMarker_points;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public OpencvPoint[] widthMarker_points;
    }

    /// <summary>
    /// The adjustment values that an FMP geometry OBJ file carries in its comment.
    /// </summary>
    public struct FmpGeoObjComment
    {
        public int GeoObj_ScreenType;
        public int GeoObj_IsKeyStone;
        public int GeoObj_LeftUpX;
        public int GeoObj_LeftUpY;
        public int GeoObj_RightUpX;
        public int GeoObj_RightUpY;
        public int GeoObj_LeftLowX;
        public int GeoObj_LeftLowY;
        public int GeoObj_RightLowX;
        public int GeoObj_RightLowY;
        public int GeoObj_LinearityX;
        public int GeoObj_LinearityY;
        public int GeoObj_IsLinearityAuto;
        public int GeoObj_PincushionUpper;
        public int GeoObj_PincushionLeft;
        public int GeoObj_PincushionRight;
        public int GeoObj_PincushionLower;
        public int GeoObj_4CornerRolling;
        public int GeoObj_Is4CornerFitSize;
        public int GeoObj_Pitching;
        public int GeoObj_Angle;
        public int GeoObj_H_shift;
        public int GeoObj_V_shift;
        public int GeoObj_Th;
        public int GeoObj_KeyStoneRolling;
        public int GeoObj_IsKeyStoneFitSize;
        public int GeoObj_GridCountH;
        public int GeoObj_GridCountV;
    }

    /// <summary>
    /// One camera-link cursor of a projector or FMP output.
    /// </summary>
    public struct IIACameraLinkCursor
    {
        public byte isOnOff;
        public byte gridNo;
        public uint positionX;
        public uint positionY;
        public byte colorR;
        public byte colorG;
        public byte colorB;
    }

    //---------------------------------------------------------------- auto adjustment (IIAAutoAdjust)

    public enum EdgeTypes
    {
        Left = 0,
        Upper = 1,
        Right = 2,
        Lower = 3,
    }

    public enum CornerPointTypes
    {
        LeftUpper = 0,
        RightUpper = 1,
        RightLower = 2,
        LeftLower = 3,
    }

    /// <summary>
    /// Status values of the auto-focus and focus-scorer jobs.
    /// </summary>
    public enum IIAFocusStatusTypes
    {
        IIAFocusStatusType_Init = 0,
        IIAFocusStatusType_Running = 1,
        IIAFocusStatusType_Finish = 2,
        IIAFocusStatusType_Error = -1,
    }

    public enum EnumRmiaFocusScorer_Status
    {
        RmiaFocusScorer_Status_Init = 0,
        RmiaFocusScorer_Status_Running = 1,
        RmiaFocusScorer_Status_Finish = 2,
    }

    /// <summary>
    /// One auto-focus target: the projector and its rectangle, normalised to the camera image.
    /// </summary>
    public struct IIAAutoFocusParam
    {
        public IntPtr pIRmiaProjector;
        public RmiaRect targetNormRect;
    }

    /// <summary>
    /// One target area found by iiaaadjAutoFocusTargetAreaAutoSetting.
    /// </summary>
    public struct IIAAutoFocusTargetAreaInfo
    {
        public int camId;
        public int projectorId;
        public RmiaAreaInfo areaInfo;
    }

    public class rmiaAutoAdjustBase
    {
        public enum RMIADMMODE
        {
            STANDARD = 0,
            BACKGROUND = 1,
            MEASURE = 2,
        }

        public enum RMIADMSTATUS
        {
            STATUS_CALIBRATED = 2,
        }

        public enum MEASURE
        {
            COMPLETE = 2,
        }
    }

    /// <summary>
    /// The captured image kinds of the grid detection.
    /// </summary>
    public enum DetectGridImageTypes
    {
        DGImgType_Black = 0,
        DGImgType_White,
        DGImgType_WhiteNodiff,
        DGImgType_Color,
        DGImgType_RED_POSI,
        DGImgType_RED_NEGA,
        DGImgType_GREEN_POSI,
        DGImgType_GREEN_NEGA,
        DGImgType_BLUE_POSI,
        DGImgType_BLUE_NEGA,
        DGImgType_SIM_POSI_1,
        DGImgType_SIM_NEGA_1,
        DGImgType_SIM_POSI_2,
        DGImgType_SIM_NEGA_2,
        DGImgType_SIM_POSI_3,
        DGImgType_SIM_NEGA_3,
        DGImgType_SIM_POSI_4,
        DGImgType_SIM_NEGA_4,
        DGImgType_SIM_POSI_5,
        DGImgType_SIM_NEGA_5,
        DGImgType_SIM_POSI_6,
        DGImgType_SIM_NEGA_6,
        DGImgType_SIM_POSI_7,
        DGImgType_SIM_NEGA_7,
        DGImgType_SIM_POSI_8,
        DGImgType_SIM_NEGA_8,
        DGImgType_SIM_POSI_9,
        DGImgType_SIM_NEGA_9,
        DGImgType_SIM_POSI_10,
        DGImgType_SIM_NEGA_10,
        DGImgType_SIM_POSI_11,
        DGImgType_SIM_NEGA_11,
        DGImgType_SIM_POSI_12,
        DGImgType_SIM_NEGA_12,
        DGImgType_SIM_POSI_13,
        DGImgType_SIM_NEGA_13,
        DgImgType_SIM_POSI_14,
        DgImgType_SIM_NEGA_14,
    }

    /// <summary>
    /// Test patterns of the grid detection. The name of each member is the pattern name sent to
    /// the virtual output.
    /// </summary>
    public enum GridDetectTestPatternIdx
    {
        GDTP_OFF = 0,
        GDTP_POSI,
        GDTP_NEGA,
        GDTP_COLOR,
        GDTP_RED,
        GDTP_RED_INV,
        GDTP_GREEN,
        GDTP_GREEN_INV,
        GDTP_BLUE,
        GDTP_BLUE_INV,
        GDTP_POSI_1, GDTP_NEGA_1, GDTP_POSI_2, GDTP_NEGA_2, GDTP_POSI_3, GDTP_NEGA_3,
        GDTP_POSI_4, GDTP_NEGA_4, GDTP_POSI_5, GDTP_NEGA_5, GDTP_POSI_6, GDTP_NEGA_6,
        GDTP_POSI_7, GDTP_NEGA_7, GDTP_POSI_8, GDTP_NEGA_8, GDTP_POSI_9, GDTP_NEGA_9,
        GDTP_POSI_10, GDTP_NEGA_10, GDTP_POSI_11, GDTP_NEGA_11, GDTP_POSI_12, GDTP_NEGA_12,
        GDTP_POSI_13, GDTP_NEGA_13, GDTP_POSI_14, GDTP_NEGA_14, GDTP_POSI_15, GDTP_NEGA_15,
        GDTP_POSI_16, GDTP_NEGA_16, GDTP_POSI_17, GDTP_NEGA_17, GDTP_POSI_18, GDTP_NEGA_18,
        GDTP_POSI_19, GDTP_NEGA_19, GDTP_POSI_20, GDTP_NEGA_20, GDTP_POSI_21, GDTP_NEGA_21,
        GDTP_POSI_22, GDTP_NEGA_22, GDTP_POSI_23, GDTP_NEGA_23, GDTP_POSI_24, GDTP_NEGA_24,
    }

    /// <summary>
    /// The colour plane of an other-screen geometry tag.
    /// </summary>
    public enum RmiaGeoColorMode
    {
        RMIA_GEO_CS_MODE_SINGLE = 0,
        RMIA_GEO_CS_MODE_PRIMALY_G = 1,
        RMIA_GEO_CS_MODE_PRIMALY_B = 2,
    }

    /// <summary>
    /// Result code of the virtual projector operations and of the cursor arrangement
    /// (ChangeCursorCoordination): 0 is success. The NG codes are the ones the other cursor and
    /// geometry callers compare as numbers, each tied to the same error dialog.
    /// </summary>
    public enum Result
    {
        PANA_IIA_OK = 0,
        RESULT_NG_000 = 2001,       // geometry information read error
        RESULT_NG_002 = 2002,       // point-cloud csv read error
        RESULT_NG_004 = 2004,       // geometry correction error
        RESULT_NG_005 = 2005,       // cursor calculation error
        RESULT_NG_006 = 2006,       // out of area
        RESULT_NG_100 = 2101,       // argument error
        RESULT_NG_10 = 2104,        // camera transformation error
        RESULT_NG_200_10 = 2105,    // cursor outside the calculable area
    }
}
