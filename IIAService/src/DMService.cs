/*
 * Declares the value types, enums and callback delegates used to exchange video format, device
 * identity, projector model and calibration settings with native code. None of the types has
 * methods or shared state; each struct is a flat record whose field order and fixed-size string
 * and array fields make up its binary layout. Larger records are built by nesting smaller ones,
 * such as four per-side tags grouped into one side set and several side sets grouped into the
 * edge-blend record. The three delegates carry warp grid data as raw pointers with the grid width
 * and height passed beside them.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using LorviZa.Model;


namespace LorviZa.Service
{
    public struct VideoResolution
    {
        public int Width;
        public int Height;
    }

    public struct VideoAspectRatio
    {
        public int X;
        public int Y;
    };

    public struct VideoFrameRate
    {
        public int Frame;
        public int Scale;
    }

    /// <summary>
    /// Nested struct fields are laid out inline in declaration order, so this record is the frame
    /// structure followed directly by the resolution, aspect ratio and frame rate fields.
    /// </summary>
    public struct VideoFormat
    {
        public VideoFrameStruct FrameStruct;
        public VideoResolution Resolution;
        public VideoAspectRatio AspectRatio;
        public VideoFrameRate FrameRate;
    }
    /// <summary>
    /// Values are implicit, so Progressive is 0, TopFieldFirst is 1 and BottomFieldFirst is 2;
    /// inserting or reordering names changes the integer each one carries.
    /// </summary>
    public enum VideoFrameStruct
    {
        FrmSt_Progressive,
        FrmSt_TopFieldFirst,
        FrmSt_BottomFieldFirst,
    }

    /// <summary>
    /// Values are explicit and the Bin kinds start at 11 rather than following on from 3, so a
    /// range test such as value &lt;= VP_String matches only Unknown, Int, Float and String.
    /// </summary>
    public enum ValueParamTypes
    {
        VP_Unknown = 0,
        VP_Int = 1,
        VP_Float = 2,
        VP_String = 3,
        VP_BinInt8 = 11,
        VP_BinInt16 = 12,
        VP_BinInt32 = 13,
        VP_BinString = 14,
    }

    /// <summary>
    /// Unknown is 0, so a default or zero-filled value reads as Unknown rather than as a real
    /// protocol.
    /// </summary>
    public enum VisualProtocolTypes
    {
        VisProtocol_Unknown = 0,
        VisProtocol_PJLink  = 1,
        VisProtocol_MIS     = 2,
        VisProtocol_BIN     = 3,
        VisProtocol_CGI     = 4,
    };

    /// <summary>
    /// The upper 16 bits are 0x0001 for YV12, NV12 and YUY2 and 0x0002 for the RGB entries, and the
    /// lower bits count within each group; for example RGB32 is 0x00020003, the third RGB entry.
    /// </summary>
    public enum VideoColorFormat
    {
        VideoColor_Unknown = 0x00000000,
        VideoColor_YV12 = 0x00010001,
        VideoColor_NV12 = 0x00010002,
        VideoColor_YUY2 = 0x00010003,
        VideoColor_RGB24 = 0x00020001,
        VideoColor_RGB24CV = 0x00020002,
        VideoColor_RGB32 = 0x00020003,
        VideoColor_RGB32GL = 0x00020004,
    };

    /// <summary>
    /// Embeds a full VideoFormat inline, so its frame-structure, resolution, aspect-ratio and
    /// frame-rate fields sit between the window handle and the color format.
    /// </summary>
    public struct ViewerVideoParam
    {
        /// <summary>
        /// A default value holds IntPtr.Zero here.
        /// </summary>
        public IntPtr hWnd;
        public VideoFormat renderScreenFormat;
        public VideoColorFormat captureColorFormat;
        public Int32 lCaptureBufferNum;
    }

    /// <summary>
    /// Each string is marshaled as an inline buffer of 64 characters, so at most 63 characters
    /// survive along with the terminator, and longer text is cut off.
    /// </summary>
    public struct VisualDeviceInfo
    {
        public UInt32 portNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szIpAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szManufacturerName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szModelName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szSerialNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szDeviceGUID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szNickname;
    };

    /// <summary>
    /// The model code buffer holds 32 characters, so a code of 32 or more characters loses its
    /// tail; the embedded frame-resolution size follows it directly.
    /// </summary>
    public struct RmiaModelInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szModelCode;
        public RmiaSize2D FrameResolution;
        public int BlackLevel;
        public int DisplayDevice;
        public int SpecBlackMode;
        public int SpecVThinning;
        public int IsAvailBlackLevelFreeShape;
        public int IsGCX2;
        public int Is4KFPGA;
        public int IsSCX4;
        public int IsNoInverse;
        public int BlkLevelGeoLinked;
        public int LightSourceGroup;
        public int MaskDataCompress;
        public int BlendingGammaLUT;
        public int UniTableSizeHor;
        public int UniTableSizeVer;
        public int UniStepSizeHor;
        public int UniStepSizeVer;
        public int UniAdjustmentLevel;
        public int UniAdjustmentRangeMin;
        public int UniAdjustmentRangeMax;

        /// <summary>
        /// From here the fields are uint rather than int; both are 4 bytes, so the layout is
        /// unchanged and only the reading of values with the top bit set differs.
        /// </summary>
        public uint GeoCursorSelect;
        public uint GeoDisableQpdOff;
        public uint GeoMaskQpdOff;
        public uint MaskMarker;
        public uint GeoDispAdjPoint;
        public uint LensModel;
        public uint FlexBlackLevelMode;
        public uint BlackLevelFreeShapeNumHor;
        public uint BlackLevelFreeShapeNumVer;
    };

    public struct TextureOffsetInfo
    {
        public double offsetX;
        public double offsetY;
        public double scaleX;
        public double scaleY;
    };
       
    /// <summary>
    /// The folder path is an inline 1024-character buffer and the three file strings 512 each, so
    /// this record carries several kilobytes of inline text before the two integers.
    /// </summary>
    public struct RmiaDetectGridSettingInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String szFolderPath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public String szGeoINIPathFile;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public String szNPDParamResharpPathFile;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public String szOutputPrefix;
        public int cameraId;
        public int graycodes;
    }

    public struct RmiaLUT2D
    {
        public RmiaPosition2D SrcPos;
        public RmiaPosition2D DstPos;
    };

    /// <summary>
    /// This struct and the two that follow each wrap only a storage type, but as distinct types
    /// they cannot be swapped for one another in a signature.
    /// </summary>
    public struct RmiaMaskReadParam
    {
        public PjStorageType PjStorage;
    };

    public struct RmiaMaskSendParam
    {
        public PjStorageType PjStorage;
    };

    public struct RmiaWarpSendParam
    {
        public PjStorageType PjStorage;
    };

    /// <summary>
    /// Without a MarshalAs attribute a bool field marshals as a 4-byte Win32 BOOL, so each of the
    /// two flags takes 4 bytes in the native layout.
    /// </summary>
    public struct RmiaUniformitySendParam
    {
        public bool bIsMZ16K;
        public Int32 gridCountX;
        public Int32 gridCountY;
        public bool bIsStore;
        public Int32 adjustmentLevel;
    };

    public struct RmiaUnitSize
    {
        public Int32 HorSize;
        public Int32 VerSize;
    };

    public struct RmiaPjSetting
    {
        public RmiaSize2D PjResolution;
        public RmiaBlackLevelFreeShape SpecBlackLevelFreeShape;
        public RmiaUnitSize GridTableSize;
        public RmiaUnitSize GridStepSize;
        public RmiaUnitSize WarpInnerSize;
        public RmiaUnitSize WarpViewSize;
        public RmiaUnitSize WarpMovableRange;
        public Int32 WarpDataBitType;
    };

    public struct RmiaLedInfo
    {
        public Int32 controllerID;
        public Int32 pinID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String szIpAddress;
    };

    public struct RmiaDetectPoint
    {
        public RmiaPosition2D Camera;
        public RmiaPosition2D Projector;
        public Int32 ErrorFlag;
        public Int32 ColorID;
        public RmiaPosition2D CamDbg1;
        public RmiaPosition2D CamDbg2;
        public Int32 Label;
    };

    public struct RmiaLedMark
    {
        public Int32 controllerID;
        public Int32 pinID;
        public RmiaPosition2D position;
    };

    public struct RmiaGridPointInfo
    {
        public RmiaSize2D GridSize;
        public RmiaSize2D CamResolution;
        public Int32 CamAngle;
        public Int32 Flip;
        public Int32 Slant;
        public Int32 Reshape;
    };

    /// <summary>
    /// Doubles and Int32 fields are interleaved in a fixed order, so adding or moving a field
    /// shifts every later offset.
    /// </summary>
    public struct RmiaDMInitParam
    {
        public Double threshAfterReproject;
        public Double threshValidHomography;
        public Double rangeCorrectPair;
        public Double threshRANSACInliner;
        public Int32 matchingCrossCheck;
        public Int32 threshBRISK;
        public Int32 makeMosaicImage;
        public Int32 haloCorrect; // halo correction
        public Int32 threshHaloSignal; // halo signal detection threshold
        public Int32 threshHaloCorrect; // halo correction threshold
        public Int32 pointSelect; // point select method
        public Int32 useInliner; // use inliner point
        public Int32 binaryThreshLED; // binary threshold, for LED detection
        public Int32 outputDebugImageLED; // output debug image, for LED detection
        public Int32 binaryOtsuMethodLED; // binary threshold(Otsu method), for LED detection
        public Int32 maxAreaLED; // maximum area threshold, for LED detection
        public Int32 minAreaLED; // minimum area threshold, for LED detection
        public Double aspectRatioLED; // aspect ratio, for LED detection
    };

    /// <summary>
    /// MarginEnable is a Boolean and marshals as 4 bytes by default; LayoutType is stored as a raw
    /// UInt32, so a RmiaProjectorLayoutType value (Aligned 0, Free 1) must be cast to it.
    /// </summary>
    public struct RmiaProjectionInfo
    {
        public RmiaSize2D EdgeBlendOverlap;
        public RmiaScreenType ScreenType;
        public Boolean MarginEnable;
        public RmiaPosition2D MarginLeftTop;
        public RmiaPosition2D MarginRightTop;
        public RmiaPosition2D MarginLeftBottom;
        public RmiaPosition2D MarginRightBottom;
        public UInt32 LayoutType;
    };

    public enum RmiaScreenType
    {
        RmiaGCScreenType_Unknown = 0,
        RmiaGCScreenType_Flat = 1,
        RmiaGCScreenType_HorizontalCurve = 2,
        RmiaGCScreenType_VerticalCurve = 3,
        RmiaGCScreenType_HVCurve = 4,
    };

    public enum RmiaProjectorLayoutType
    {
        RmiaProjectorLayoutType_Aligned = 0,
        RmiaProjectorLayoutType_Free = 1,
    }

    public struct RmiaRect
    {
        public RmiaPosition2D Position;
        public RmiaSize2D Size;
    };

    /// <summary>
    /// The corners run around the rectangle in turn, so the third and fourth entries are bottom
    /// right and then bottom left, not bottom left then bottom right.
    /// </summary>
    public struct RmiaRectVec4
    {
        RmiaPosition2D TopLeft;
        RmiaPosition2D TopRight;
        RmiaPosition2D BottomRight;
        RmiaPosition2D BottomLeft;
    }

    public enum RmiaProjectorType
    {
        RmiaProjectorType_Projector = 0,
        RmiaProjectorType_Fmp = 1,
    };
    /// <summary>
    /// Result is an inline 64-character text buffer; the blending widths, neighbor value and four
    /// guide positions follow the zoom and shift.
    /// </summary>
    public struct RmiaGeoAutoCalibTag
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String Result;
        public Double BestZoom;
        public RmiaPosition2D BestShift;
        public Int32 HorizontalBlendingWidth;
        public Int32 VerticalBlendingWidth;
        public Int32 OANeighbor;
        public RmiaPosition2D GuidePosLeft;
        public RmiaPosition2D GuidePosUpper;
        public RmiaPosition2D GuidePosRight;
        public RmiaPosition2D GuidePosLower;
    };

    /// <summary>
    /// Differs from the non-manual tag only by the KEYSTONEAREA field before ADJUSTMENTPOINTS, so
    /// the two are not layout-compatible.
    /// </summary>
    public struct RmiaGeoBLLocationManualTag
    {
        public Int32 INTERLOCKED;
        public UInt32 COLOR;
        public Int32 BLACKBORDERWIDTH;
        public Int32 FREESHAPE;
        public Int32 KEYSTONEAREA;
        public Int32 ADJUSTMENTPOINTS;
        /// <summary>
        /// The layout reserves exactly 33 doubles, so an array of any other length does not match
        /// the declared size; a default value starts with the array null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public Double[] POINT;
    };

    public struct RmiaGeoBLLocationTag
    {
        public Int32 INTERLOCKED;
        public UInt32 COLOR;
        public Int32 BLACKBORDERWIDTH;
        public Int32 FREESHAPE;
        public Int32 ADJUSTMENTPOINTS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public Double[] POINT;
    };

    /// <summary>
    /// Sides always appear in the order left, upper, right, lower, matching the gamma tag's order.
    /// </summary>
    public struct RmiaGeoBlackLevelLocationManualTag
    {
        public RmiaGeoBLLocationManualTag LEFT;
        public RmiaGeoBLLocationManualTag UPPER;
        public RmiaGeoBLLocationManualTag RIGHT;
        public RmiaGeoBLLocationManualTag LOWER;
    };

    public struct RmiaGeoBlackLevelLocationTag
    {
        public RmiaGeoBLLocationTag LEFT;
        public RmiaGeoBLLocationTag UPPER;
        public RmiaGeoBLLocationTag RIGHT;
        public RmiaGeoBLLocationTag LOWER;
    };

    /// <summary>
    /// After the mode come 7 colors times 3 channels, which gives 21 Int32 values and 22 fields, or
    /// 88 bytes, in all.
    /// </summary>
    public struct RmiaGeoColorMatchingTag
    {
        public Int32 ColorMatchingMode;
        public Int32 Red_R;
        public Int32 Red_G;
        public Int32 Red_B;
        public Int32 Green_R;
        public Int32 Green_G;
        public Int32 Green_B;
        public Int32 Blue_R;
        public Int32 Blue_G;
        public Int32 Blue_B;
        public Int32 Cyan_R;
        public Int32 Cyan_G;
        public Int32 Cyan_B;
        public Int32 Magenta_R;
        public Int32 Magenta_G;
        public Int32 Magenta_B;
        public Int32 Yellow_R;
        public Int32 Yellow_G;
        public Int32 Yellow_B;
        public Int32 White_R;
        public Int32 White_G;
        public Int32 White_B;
    };

    /// <summary>
    /// Both black-level fields use the same manual side-set type, so the record carries two full
    /// copies of the four sides with their 33-point arrays.
    /// </summary>
    public struct RmiaGeoEBBLMaunalTag
    {
        public RmiaGeoEdgeBlendSettingTag EBSettingTag;
        public RmiaGeoEdgeBlendLocationManualTag EBLocationTag;
        public RmiaGeoEdgeBlendBrightInsideTag EBBrightInsideTag;
        public RmiaGeoEdgeBlendBrightOutsideTag EBBrightOutsideTag;
        public RmiaGeoEdgeBlendGammaDataTag EBGammaDataTag;
        public RmiaGeoBlackLevelLocationManualTag BLLocationTag;
        public RmiaGeoBlackLevelLocationManualTag BLLocationUnlinkTag;
    };

    /// <summary>
    /// Holds only enable, start and width, while the non-manual tag below adds four more fields
    /// after them, so their sizes differ.
    /// </summary>
    public struct RmiaGeoEBLocationManualTag
    {
        public Int32 ENABLE;
        public Int32 START;
        public Int32 WIDTH;
    };

    public struct RmiaGeoEBLocationTag
    {
        public Int32 ENABLE;
        public Int32 START;
        public Int32 WIDTH;
        public Int32 OUTSIDEAREA;
        public Int32 INTERLOCKED;
        public Int32 COLOR;
        public Int32 KEYSTONEAREA;
    };

    /// <summary>
    /// Shares its layout with the outside tag that follows, but the two remain separate types.
    /// </summary>
    public struct RmiaGeoEdgeBlendBrightInsideTag
    {
        public Int32 INTERLOCKED;
        public RmiaColorRGB COLOR;
    };

    public struct RmiaGeoEdgeBlendBrightOutsideTag
    {
        public Int32 INTERLOCKED;
        public RmiaColorRGB COLOR;
    };

    public struct RmiaGeoEdgeBlendGammaDataTag
    {
        public Int32 GAMMA_LEFT;
        public Int32 GAMMA_UPPER;
        public Int32 GAMMA_RIGHT;
        public Int32 GAMMA_LOWER;
    };

    public struct RmiaGeoEdgeBlendLocationManualTag
    {
        public RmiaGeoEBLocationManualTag LEFT;
        public RmiaGeoEBLocationManualTag UPPER;
        public RmiaGeoEBLocationManualTag RIGHT;
        public RmiaGeoEBLocationManualTag LOWER;
    };

    public struct RmiaGeoEdgeBlendLocationTag
    {
        public RmiaGeoEBLocationTag LEFT;
        public RmiaGeoEBLocationTag UPPER;
        public RmiaGeoEBLocationTag RIGHT;
        public RmiaGeoEBLocationTag LOWER;
    };

    public struct RmiaGeoEdgeBlendSettingTag
    {
        public Int32 ControlMode;
        public Int32 Marker;
        public Int32 BlackLevelArea;
    };

    public struct RmiaGeoGeometrySettingTag
    {
        public Int32 Screen;
        public Int32 CheckMode;
        public Int32 ControlMode;
    };

    public struct RmiaGeoPictureTag
    {
        public Int32 WhiteBalance_R;
        public Int32 WhiteBalance_G;
        public Int32 WhiteBalance_B;
        public Int32 TargetReset;
    };

    public struct RmiaGeoProjectorAddressTag
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String Address;
    };

    public struct RmiaGeoProjectorTag
    {
        public Int32 Major;
        public Int32 Minor;
        public Int32 Panel;
        public Int32 Screen;
    };

    public struct RmiaGeoVersionTag
    {
        public Int32 MajorVersion;
        public Int32 MinorVersion;
    };

    /// <summary>
    /// A delegate instance handed to native code has to stay referenced for as long as native code
    /// may call it, or the garbage collector can reclaim it; the grid sizes arrive as separate
    /// horizontal and vertical counts.
    /// </summary>
    public delegate void WarpGridDispCallback(IntPtr pWarpDataH, IntPtr pWarpDataV, UInt32 horGridSize, UInt32 verGridSize);
    /// <summary>
    /// Carries a third data pointer ahead of the horizontal and vertical pointers, and otherwise
    /// matches the display callback.
    /// </summary>
    public delegate void WarpGridOpeCallback(IntPtr pWarpDataP, IntPtr pWarpDataH, IntPtr pWarpDataV, UInt32 horGridSize, UInt32 verGridSize);
    /// <summary>
    /// Passes a single data pointer in place of separate horizontal and vertical ones.
    /// </summary>
    public delegate void WarpGridRealCallback(IntPtr pWarpData, UInt32 horGridSize, UInt32 verGridSize);

}
