/*
 * Declares the managed side of a native interop boundary: a static class of P/Invoke entry points
 * into IIAOpencvUtil.dll, all with the Cdecl calling convention, plus the structs, enums and
 * callback delegates whose layouts are exchanged with native code. Each struct uses C#'s default
 * sequential layout, so field order, field types and every MarshalAs size fix the byte offsets the
 * native side reads, and reordering or retyping a field shifts everything after it. Image buffers
 * cross as raw IntPtr addresses with width, height and stride. Point lists cross as arrays with a
 * separate count. Strings and bools use the default ANSI and 4-byte BOOL marshaling.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    //-------------------------------------------------------------------------------
    /// <summary>
    /// IIA.Service IIA.Serviceのラッパクラス
    /// </summary>
    public static class IIAOpencvUtilNative
    {
        //--------------------------------------------------------------
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaFindHomography(
              OpencvPoint[] srcPts
            , int nSrcPointCount
            , OpencvPoint[] dstPts
            , int nDstPointCount
            , ref IIA_Matrix mat);

        /// <summary>
        /// iiaFindHomography fills a caller-owned IIA_Matrix through ref; this call instead returns
        /// an opaque IntPtr. That handle is what iiaHomographyTransform and iiaDeleteHomography
        /// take, so the caller keeps it for every transform and passes it once to the delete call.
        /// Arrays go as a pointer to the first element with no length, so each count must not
        /// exceed its array's length; four points occupy 64 contiguous bytes, 16 per OpencvPoint.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr iiaCreateHomography(
              OpencvPoint[] srcPts
            , int nSrcPointCount
            , OpencvPoint[] dstPts
            , int nDstPointCount);

        /// <summary>
        /// Both points go by ref, so the native side receives their addresses and dstPt can be
        /// written back; the caller must pass variables, not expressions, and the handle must come
        /// from iiaCreateHomography.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iiaHomographyTransform(
            IntPtr pBlockTransfer
            , ref OpencvPoint srcPt
            , ref OpencvPoint dstPt);

        /// <summary>
        /// The IntPtr goes by value, so it keeps its old value after this call; the caller must
        /// drop or zero its own copy so the handle is not passed here or to the transform again.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iiaDeleteHomography(IntPtr pBlockTransfer);

        /// <summary>
        /// The image crosses only as an address, so the memory behind data must stay pinned or
        /// locked for the whole call. stride is passed apart from width so padded rows can be
        /// described. isFlip marshals as a 4-byte BOOL, and dstFilename as a null-terminated ANSI
        /// string, so path characters outside the system code page are not preserved.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaExportMaskPng(
            IntPtr data
            , int width
            , int height
            , int stride
            , bool isFlip
            , int flip
            , int dstWidth
            , int dstHeight
            , string dstFilename);
        /// <summary>
        /// Same parameter list as iiaExportMaskPng, so the same pinning, BOOL and ANSI rules apply;
        /// only the entry point differs.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaExportMaskPngColor(
            IntPtr data
            , int width
            , int height
            , int stride
            , bool isFlip
            , int flip
            , int dstWidth
            , int dstHeight
            , string dstFilename);

        /// <summary>
        /// Eight OpencvPoint values go by ref as start and end pairs for top, left, right and
        /// bottom, so each argument must be an assignable variable, not a property or expression;
        /// width, height and the ANSI path follow as plain values.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCreateMaskPng(
            ref OpencvPoint topS
            , ref OpencvPoint topE
            , ref OpencvPoint leftS
            , ref OpencvPoint leftE
            , ref OpencvPoint rightS
            , ref OpencvPoint rightE
            , ref OpencvPoint bottomS
            , ref OpencvPoint bottomE
            , int width
            , int height
            , string dstFilename);

        /// <summary>
        /// There is no destination size or filename here, so the only outputs are the int return
        /// and whatever is written through data.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaEllipseMaskBlend(
              IntPtr data
            , int width
            , int height
            , int stride
            , double blendPercent);
        /// <summary>
        /// polygonPts and npolyPointCount sit between height and stride, unlike in
        /// iiaEllipseMaskBlend where stride directly follows height. Only the array's address is
        /// passed, so npolyPointCount must not exceed polygonPts.Length.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaPolygonMaskBlend(
              IntPtr data
            , int width
            , int height
            , OpencvPoint[] polygonPts
            , int npolyPointCount
            , int stride
            , double blendPercent);

        /// <summary>
        /// Same parameter list as the two mask exports above.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaExportBlackLevelPng(
            IntPtr data
            , int width
            , int height
            , int stride
            , bool isFlip
            , int flip
            , int dstWidth
            , int dstHeight
            , string dstFilename);

        /// <summary>
        /// fmpBlendInfos marshals as a pointer to contiguous structs and no length is passed, so
        /// the native side cannot learn the array's size from this call.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCalcIndividualBlendingMask(
            IntPtr data
            , int width
            , int height
            , int stride
            , FmpBlendInfo[] fmpBlendInfos);
        /// <summary>
        /// Identical parameters to iiaCalcIndividualBlendingMask; only the entry point differs.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCalcIndividualBlendingMaskProjectorEdgeBlending(
            IntPtr data
            , int width
            , int height
            , int stride
            , FmpBlendInfo[] fmpBlendInfos);
        /// <summary>
        /// Neither pjBlendInfos nor rgbNonOverlapBL has a length argument. isBlackLevelOnly is an
        /// int rather than a bool, so the caller passes 0 or a nonzero value directly.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCalcIndividualBlendingMaskProjector(
            IntPtr data
            , int width
            , int height
            , int stride
            , int[] rgbNonOverlapBL
            , PJBlendInfo[] pjBlendInfos
            , int isBlackLevelOnly);

        /// <summary>
        /// Here strength comes right after data, before width, and there is no isFlip or flip;
        /// iiaMedianBlackLevelImg below takes exactly this order.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaBlurBlackLevelImg(
            IntPtr data
            , int strength
            , int width
            , int height
            , int stride
            , int dstWidth
            , int dstHeight
            , string dstFilename);
        /// <summary>
        /// Same order as iiaBlurBlackLevelImg: data, strength, width, height, stride, dstWidth,
        /// dstHeight, dstFilename.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaMedianBlackLevelImg(
              IntPtr data
            , int strength
            , int width
            , int height
            , int stride
            , int dstWidth
            , int dstHeight
            , string dstFilename);

        /// <summary>
        /// Takes no arguments, and this class has no fields, so whatever it clears is held inside
        /// the native library.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaClearInstance();

        /// <summary>
        /// The four corner points go by value, each copied into the call as 16 bytes, unlike the
        /// by-ref points of iiaCreateMaskPng. strobj is an ANSI string, and it is also the first
        /// argument of iiaSaveEdgeBlendIMG and iiaGetPolygonAndPoints.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaAddEdgeBlendInfo(
              string strobj
            , double width
            , double height
            , OpencvPoint leftopPoint
            , OpencvPoint righttopPoint
            , OpencvPoint leftbottomPoint
            , OpencvPoint rightbottomPoint);

        /// <summary>
        /// gamma is a double, and isFlip is a 4-byte BOOL kept apart from the int flip; filename is
        /// an ANSI path.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaSaveEdgeBlendIMG(
            string strobj, double gamma, bool isFlip
            , int flip, string filename);

        /// <summary>
        /// Works from two paths rather than a buffer, so no memory needs pinning; both strings are
        /// ANSI.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaSaveEdgeBlendIMGWithGamma(string srcFilePath, string destFilePath, double gamma);

        /// <summary>
        /// [In] marks selectPoints as input to the native side; only its address is passed, so
        /// pointCount must not exceed selectPoints.Length.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaFixFmpEdgeBlendingImage(
            string srcFilePath,
            [In, MarshalAs(UnmanagedType.LPArray)] OpencvPoint[] selectPoints,
            int pointCount,
            bool isErase);

        /// <summary>
        /// pointList and pointCountList must be allocated by the caller before the call, because
        /// [Out] arrays are filled through their addresses and the native side gets no length for
        /// them. outPolygonNum and outPointNum go by ref, so values set natively are visible to the
        /// caller afterwards.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaGetPolygonAndPoints(
            string strobj,
            uint inPointNum,
            [Out, MarshalAs(UnmanagedType.LPArray)] RmiaPosition2D[] pointList,
            [Out, MarshalAs(UnmanagedType.LPArray)] int[] pointCountList,
            ref uint outPolygonNum,
            ref uint outPointNum);

        /// <summary>
        /// The two RGB triples go as six separate ints, all start values before all end values.
        /// blendPercent is a double as in iiaEllipseMaskBlend, and the same buffer rules apply.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaEllipseUniformityBlend(
              IntPtr data
            , int width
            , int height
            , int stride
            , double blendPercent
            , int startR
            , int startG
            , int startB
            , int endR
            , int endG
            , int endB);
    
        /// <summary>
        /// Takes only two sizes and an ANSI path, with no pixel buffer to pin.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCreateBlackLevelResetPng(
              int width
            , int height
            , string dstFilename);

        /// <summary>
        /// Same parameter list as iiaCreateBlackLevelResetPng.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCreateEdgeBlendingResetPng(
              int width
            , int height
            , string dstFilename);

        /// <summary>
        /// Takes four ANSI paths: three named for the R, G and B channels and the destination last.
        /// </summary>
        [DllImport("IIAOpencvUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int iiaCombinBlackLevelRGBPng(
              string rFilename
            , string gFilename
            , string bFilename
            , string dstFilename);
    }

    /// <summary>
    /// valueIdx sits at offset 0, then two inline 128-byte ANSI buffers, so the struct is 260
    /// bytes. Each string holds at most 127 characters plus the terminator; longer values are
    /// truncated when marshaled.
    /// </summary>
    public struct IIAPjCmdValueSet
    {
        public int valueIdx;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string valueName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string qValue;
    }

    /// <summary>
    /// Five ints take 20 bytes before the 128-byte Description buffer, 148 bytes in all; max
    /// precedes min in field order.
    /// </summary>
    public struct IIAPjCmdValueSetOther
    {
        public int valueIdx;
        public int Value;
        public int Type;
        public int max;
        public int min;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Description;
    }

    /// <summary>
    /// Nine doubles in the order M11 to M33 take 72 bytes with no padding. iiaFindHomography fills
    /// an instance through ref, so declaring the fields in another order would permute the matrix
    /// the caller reads.
    /// </summary>
    public struct IIA_Matrix
    {
        public double M11;
        public double M12;
        public double M13;
        public double M21;
        public double M22;
        public double M23;
        public double M31;
        public double M32;
        public double M33;
    }
    /// <summary>
    /// A single 512-byte ANSI buffer, so a path holds at most 511 characters.
    /// </summary>
    public struct ImageContentInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string szFilePath;
    }

    /// <summary>
    /// bEnable marshals as a 4-byte BOOL, so startRatio lands at offset 8 after 4 bytes of padding
    /// for double alignment; the struct is 32 bytes.
    /// </summary>
    public struct ImageProviderEBStatus
    {
        public bool bEnable;
        public double startRatio;
        public double widthRatio;
        public double gammaValue;
    }

    /// <summary>
    /// The same 4-byte BOOL and padding come first, then two x/y ratio pairs: 8 + 32 = 40 bytes.
    /// </summary>
    public struct ImageProviderLine
    {
        public bool bEnable;
        public double xRatio1;
        public double yRatio1;
        public double xRatio2;
        public double yRatio2;
    }

    /// <summary>
    /// The explicit numbers are what cross the boundary, so renumbering breaks agreement with
    /// native code; an unset field of this type reads as IPSrcMode_None, the zero value.
    /// </summary>
    public enum ImgProvSourceModeTypes
    {
        IPSrcMode_None = 0,
        IPSrcMode_ImageFile = 1,
        IPSrcMode_VideoStream = 2,
    }

    /// <summary>
    /// Offsets are 0 for dwIpAddr, 4 for wPortNo, 6 for szUserName and 134 for szPassword, since
    /// byte buffers need no alignment. That totals 262 bytes, rounded up to 264 for the uint's
    /// 4-byte alignment.
    /// </summary>
    public struct LedConnectParam
    {
        public uint dwIpAddr;
        public ushort wPortNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPassword;
    }

    public struct LedMgrSearchParam
    {
        public uint dwStartIpAddr; // 始点IPアドレス
        public uint dwEndIpAddr;   // 終点IPアドレス
        public ushort wPortNo;     // ポート番号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sUserName;   // 読み込みユーザー名
        /// <summary>
        /// Like sUserName, a 128-byte inline buffer. With the extra end address, offsets run 0, 4,
        /// 8, 10 and 138, giving 266 bytes padded to 268.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sPassword;
    }

    /// <summary>
    /// Marshals as an int; a default-initialised value is LedPinStatus_OFF.
    /// </summary>
    public enum LedPinStatusTypes
    {
        LedPinStatus_OFF = 0,
        LedPinStatus_ON = 1,
    }

    /// <summary>
    /// Four floats in r, g, b, a order, 16 bytes.
    /// </summary>
    public struct MLColor4DInfo
    {
        public float r;
        public float g;
        public float b;
        public float a;
    }

    public struct MLFaceinfo
    {
        public List<ushort> texture;
    }

    /// <summary>
    /// Two uints take 8 bytes ahead of a 1024-byte ANSI path, 1032 bytes in all.
    /// </summary>
    public struct MLMaterialInfo
    {
        public uint NumProperties;
        public uint NumAllocated;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string TexturePath;
    }

    /// <summary>
    /// The 64-byte name is at offset 0, MaterialIndex at 64 and PrimitiveTypes at 68, 72 bytes in
    /// all.
    /// </summary>
    public struct MLMeshinfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string name;
        public int MaterialIndex;
        public int PrimitiveTypes;
    }

    /// <summary>
    /// Differs from MLTextureinfo below only by the case of one letter; C# keeps them as separate
    /// types. This one uses uint sizes, with height before width, for 136 bytes.
    /// </summary>
    public struct MLTextureInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string filename;
        public uint height;
        public uint width;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string format;
    }

    /// <summary>
    /// ushort sizes cap height and width at 65535, and height again precedes width.
    /// </summary>
    public struct MLTextureinfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string name;
        public ushort height;
        public ushort width;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string format;
        public List<byte> data;
    }

    /// <summary>
    /// Three floats in x, y, z order, 12 bytes.
    /// </summary>
    public struct MLVec3DInfo
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// Color occupies 4 bytes, so Width and Attribute sit at offsets 4 and 6, ahead of the
    /// positions in the order Anchor_1, CtrlPoint_1, Anchor_2, CtrlPoint_2.
    /// </summary>
    public struct MarkerLineInfo
    {
        public RmiaColorRGB Color;
        public ushort Width;
        public ushort Attribute;
        public RmiaPosition2D Anchor_1;
        public RmiaPosition2D CtrlPoint_1;
        public RmiaPosition2D Anchor_2;
        public RmiaPosition2D CtrlPoint_2;
    }

    /// <summary>
    /// One anchor followed by its two control points, in that order.
    /// </summary>
    public struct MarkerPointInfo
    {
        public RmiaPosition2D Anchor;
        public RmiaPosition2D CtrlPoint_1;
        public RmiaPosition2D CtrlPoint_2;
    }

    /// <summary>
    /// A 1024-byte Key, then four uints at offsets 1024 to 1036: 1040 bytes.
    /// </summary>
    public struct MaterialPropertyInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Key;
        public uint Semantic;
        public uint Index;
        public uint DataLength;
        public uint mType;
    }

    /// <summary>
    /// wTrackID is 2 bytes and is followed by a uint, so 2 bytes of padding put dwCodecType at
    /// offset 4.
    /// </summary>
    public struct MediaAudioInfo
    {
        public ushort wTrackID;
        public uint dwCodecType;
        public int lBitrate;
        public AudioFormat audioFormat;
        public int ffCodecProfileID;
    }

    /// <summary>
    /// ByValArray copies exactly four bytes inline, so colorRGBA should be created with 4 elements
    /// before the struct is marshaled.
    /// </summary>
    public struct MediaColorInfo
    {
        public VideoColorFormat colorFormat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] colorRGBA;
        public VideoFormat videoFormat;
    }

    /// <summary>
    /// szContentPath is a 512-byte buffer, so at most 511 characters cross.
    /// </summary>
    public struct MediaContentInfo
    {
        public MediaContentTypes ContentType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string szContentPath;
        public AvDuration Duration;
        public uint dwContainerType;
        public ushort wVideoNum;
        public ushort wAudioNum;
        public ushort wColorNum;
    }

    /// <summary>
    /// Values run 0 to 5; a default-initialised field reads as MediaContent_Unknown.
    /// </summary>
    public enum MediaContentTypes
    {
        MediaContent_Unknown = 0,
        MediaContent_Video = 1,
        MediaContent_Image = 2,
        MediaContent_Sound = 3,
        MediaContent_Color = 4,
        Muted_Video = 5,    // video without sound (playlist editor); next free number, no caller shows another
    }

    /// <summary>
    /// Starts like MediaAudioInfo: a 2-byte wTrackID, 2 bytes of padding, then dwCodecType at
    /// offset 4.
    /// </summary>
    public struct MediaVideoInfo
    {
        public ushort wTrackID;
        public uint dwCodecType;
        public uint dwCodecTag;
        public int lBitrate;
        public VideoFormat videoFormat;
        public int ffCodecProfileID;
        public int ffCodecLevelID;
    }

    /// <summary>
    /// nID takes 4 bytes, then five 64-byte buffers, 324 bytes in all; each string holds at most 63
    /// characters.
    /// </summary>
    public struct NikonCameraInfo
    {
        public int nID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string cameraName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string dllName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string vendor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string model;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string serialNo;
    }

    /// <summary>
    /// Values run consecutively from 0 to 40 with each pinned explicitly, so a new member takes the
    /// next free number rather than shifting existing ones.
    /// </summary>
    public enum NikonCameraPropType
    {
        NikonCamProp_Unknown = 0,
        NikonCamProp_ExposureMode = 1,
        NikonCamProp_Sensitivity = 2,
        NikonCamProp_IsoControl = 3,
        NikonCamProp_ISOAutoHiLimit = 4,
        NikonCamProp_ShutterSpeed = 5,
        NikonCamProp_WBMode = 6,
        NikonCamProp_WBFluorescentType = 7,
        NikonCamProp_MeteringMode = 8,
        NikonCamProp_FocusAreaMode = 9,
        NikonCamProp_Aperture = 10,
        NikonCamProp_CompressionLevel = 11,
        NikonCamProp_ImageSize = 12,
        NikonCamProp_AutoDistortion = 13,
        NikonCamProp_AFMode = 14,
        NikonCamProp_ExposureComp = 15,
        NikonCamProp_PictureControl = 16,
        NikonCamProp_ShootingMode = 17,
        NikonCamProp_AFModeAtLiveView = 18,
        NikonCamProp_MFDriveStep = 19,
        NikonCamProp_MFDrive = 20,
        NikonCamProp_LiveViewStatus = 21,
        NikonCamProp_LiveViewImageSize = 22,
        NikonCamProp_LiveViewAF = 23,
        NikonCamProp_ExposureStatus = 24,
        NikonCamProp_FocusMode = 25,
        NikonCamProp_EnableBracketing = 26,
        NikonCamProp_BatteryLevel = 27,
        NikonCamProp_LiveViewProhibit = 28,
        NikonCamProp_GetLiveViewImage = 29,
        NikonCamProp_AutoAdjust_Black = 30,
        NikonCamProp_AutoAdjust_Normal = 31,
        NikonCamProp_CameraInclinationMode = 32,
        NikonCamProp_ApertureArray = 33,
        NikonCamProp_ShutterSpeedArray = 34,
        NikonCamProp_ISOArray = 35,
        NikonCamProp_ImageResolution = 36,
        NikonCamProp_ExecuteAutoFocus = 37,
        NikonCamProp_ExecuteManualWBSetup = 38,
        NikonCamProp_ImageFlip = 39,
        NikonCamProp_ImageRotation = 40,
    }

    /// <summary>
    /// One 4096-byte ANSI buffer, so at most 4095 characters are carried; longer text is cut at the
    /// buffer.
    /// </summary>
    public struct NikonStringBuffer
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
        public string strValue;
    }

    /// <summary>
    /// Four doubles, 32 bytes; RmiaAutoFocusParam embeds one at offset 0.
    /// </summary>
    public struct NormalizedRect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
    }

    /// <summary>
    /// The native side passes only a pointer; SizeConst = 256 makes the marshaler copy 256 bytes
    /// into a new managed array on each call. A delegate handed to native code must stay referenced
    /// for as long as native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    public delegate void OnBlackCorrectLoadImageCallBack([MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] byte[] value);

    public delegate void OnRefreshLoadImageCallback();

    public delegate void OnRefreshLoadImageCallbackSim(System.Int32 CameraId);

    /// <summary>
    /// path is read as a null-terminated ANSI string and copied into a new managed string per call.
    /// None of these delegates carries UnmanagedFunctionPointer, so they use the platform default
    /// convention, not the Cdecl of the imports.
    /// </summary>
    public delegate void OnUpdateCaptureCallback([MarshalAs(UnmanagedType.LPStr)] string path);

    /// <summary>
    /// Two doubles, 16 bytes, passed by value, by ref and in arrays in the imports above.
    /// </summary>
    public struct OpencvPoint
    {
        public double X;
        public double Y;
    }

    /// <summary>
    /// Each point array is exactly 200 points inline, 3200 bytes, and must be created with 200
    /// elements; the counts say how many are in use. Offsets: widthMarker_points at 3208 after
    /// padding, gamma at 6416, isCheck as a 4-byte BOOL at 6424, rgb at 6428, for 6440 bytes per
    /// element.
    /// </summary>
    public struct PJBlendInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public OpencvPoint[] startMarker_points;
        public int startMarker_pointsCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public OpencvPoint[] widthMarker_points;
        public int widthMarker_pointsCount;
        public double gamma;
        public bool isCheck;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public int[] rgb;
    }

    /// <summary>
    /// The uint plus 6 inline bytes total 10, padded to 12; MacAddr should hold exactly 6 elements.
    /// </summary>
    public struct PjCbDetectedParam
    {
        public uint IpAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] MacAddr;
    }

    /// <summary>
    /// LocalPort sits at offset 0 and LocalAddr at 4 after 2 bytes of padding, 8 bytes in all.
    /// </summary>
    public struct PjDetectorParam
    {
        public ushort LocalPort;
        public uint LocalAddr;
    }

    /// <summary>
    /// MarshalAs Bool makes OldType 4 bytes. The buffers of 8, 4, 4 and 4 bytes hold at most 7, 3,
    /// 3 and 3 characters, 24 bytes in all.
    /// </summary>
    public struct PjInfo4Rmia
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool OldType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string MajorId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string MinorId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string ExtId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string SeriesName;
    }

    /// <summary>
    /// Values 0 to 3 cross as an int; the default is PjStorage_RAM.
    /// </summary>
    public enum PjStorageType
    {
        PjStorage_RAM = 0,
        PjStorage_PC1 = 1,
        PjStorage_PC2 = 2,
        PjStorage_PC3 = 3,
    }

    /// <summary>
    /// Four ints, 16 bytes; exactly four of these form the inline array in RmiaAutoZoomShiftParam.
    /// </summary>
    public struct PointAZS
    {
        public int IVerIdx;
        public int IHorIdx;
        public int FXPoint;
        public int FYPoint;
    }

    /// <summary>
    /// Result is a 4-byte BOOL, then ResponseCode and buffers of 16, 128 and 128 bytes: 280 bytes,
    /// and Result_cd holds at most 15 characters.
    /// </summary>
    public struct ResResult
    {
        public bool Result;
        public Int32 ResponseCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Result_cd;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Error_cd;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string UserData;
    }

    /// <summary>
    /// date is a 64-byte buffer, the two ints sit at 64 and 68, and the 32-byte buffer at 72, 104
    /// bytes in all.
    /// </summary>
    public struct RmiaACBasicInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string date;
        public int n_camera;
        public int n_projector;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string projector_base_position;
    }

    /// <summary>
    /// is_move is an int, not a bool, so any nonzero value must be handled by the reader.
    /// </summary>
    public struct RmiaACCameraData
    {
        public int id;
        public int is_move;
        public RmiaPosition2D center_deviation;
        public RmiaACMargin margin;
    }

    /// <summary>
    /// Field order is top, bottom, left, right, not a clockwise order, and initialisers must follow
    /// it.
    /// </summary>
    public struct RmiaACMargin
    {
        public int top;
        public int bottom;
        public int left;
        public int right;
    }

    /// <summary>
    /// Same as RmiaACCameraData except max_deviation sits between center_deviation and margin.
    /// </summary>
    public struct RmiaACProjectorData
    {
        public int id;
        public int is_move;
        public RmiaPosition2D center_deviation;
        public RmiaPosition2D max_deviation;
        public RmiaACMargin margin;
    }

    public struct RmiaAreaInfo
    {
        public RmiaRectVec4 normAreaRect;
        public RmiaPosition2D normCenterPos;
        public RmiaRect normInnerRect;
    }

    /// <summary>
    /// szNikonSS and szISO are 32-byte text buffers of at most 31 characters among int fields, so
    /// those two settings cross as strings.
    /// </summary>
    public struct RmiaAutoExposureParam
    {
        public RmiaRect AnalizeTargetRect;
        public RmiaColorRGB minColor;
        public RmiaColorRGB maxColor;
        public int lMode;
        public int lAravisSS;
        public int lAravisFPSx100;
        public int lAnalogGain;
        public int lDigitalGain;
        public int lGainR;
        public int lGainG;
        public int lGainB;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szNikonSS;
        public int lWbMode;
        public int lWbFluorType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szISO;
        public int lFNumber;
        public int lMultiThreadNum;
    }

    /// <summary>
    /// NormalizedRect fills offsets 0 to 32, then an 8-byte Int64, 40 bytes. lMultiThreadNum is
    /// Int64 here but int in RmiaAutoExposureParam, so copying between them needs a cast.
    /// </summary>
    public struct RmiaAutoFocusParam
    {
        public NormalizedRect AnalizeTargetRect;
        public System.Int64 lMultiThreadNum;
    }

    /// <summary>
    /// const fields take no space, so the marshaled struct is four Int32s, 16 bytes. Values 1 and 2
    /// each have two names, so a test against ERROR_ZOOM also matches ERROR_FAILED, and ERROR_SHIFT
    /// matches ERROR_NO_RUNNING.
    /// </summary>
    public struct RmiaAutoZoomShiftInfo
    {
        public System.Int32 ZoomScoreValueAZS;
        public System.Int32 HShiftScoreValueAZS;
        public System.Int32 VShiftScoreValueAZS;
        public System.Int32 ErrorFlag;
        public const int NO_ERROR = 0x00000000;
        public const int ERROR_FAILED = 0x00000001;
        public const int ERROR_NO_RUNNING = 0x00000002;
        public const int ERROR_ZOOM = 0x00000001;
        public const int ERROR_SHIFT = 0x00000002;
    }

    /// <summary>
    /// PointAutoZoomShift is exactly four PointAZS inline, 64 bytes, and must be created with 4
    /// elements. Ten Int32s then fill 64 to 104, and WorkFolderPath runs to 1128 bytes.
    /// </summary>
    public struct RmiaAutoZoomShiftParam
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public PointAZS[] PointAutoZoomShift;        // 自動ズーム・シフト調整用測定点情報
        public System.Int32 Zoom_accuracy_min;      // 自動ズーム調整調整精度の最小値
        public System.Int32 Zoom_accuracy_max;      // 自動ズーム調整調整精度の最大値
        public System.Int32 Hshift_accuracy_min;     // 自動水平シフト調整調整精度の最小値
        public System.Int32 Hshift_accuracy_max;     // 自動水平シフト調整調整精度の最大値
        public System.Int32 Vshift_accuracy_min;     // 自動垂直シフト調整調整精度の最小値
        public System.Int32 Vshift_accuracy_max;     // 自動垂直シフト調整調整精度の最大値
        public System.Int32 BwHorizontal;      // アスペクト比設定値（フルHD：16、HD：32）
        public System.Int32 BwVertical;       // アスペクト比設定値（フルHD：9、HD：18）
        public System.Int32 ZoomMode;        // 自動ズーム調整判定モード指定値
        public System.Int32 ShiftMode;       // 自動シフト調整判定モード指定値
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string WorkFolderPath;
    }

    /// <summary>
    /// Four 1024-byte buffers end at 4096, nTryCount and nBlackAlgorithm follow, CameraGammaValue
    /// lands at 4104 and Method at 4120, so the struct rounds up to 4128 bytes.
    /// </summary>
    public struct RmiaBlackCorrectSettingParam
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string szFolderPath;  // フォルダパス文字列
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string szPointCSVPath;  // RMIAポイントCSVパス文字列
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string szPointWarpedCSVPath;  // RMIAポイントwapedCSVパス文字列
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string szGeoINIPathFile;  // GEOINIパス文字列
        public uint nTryCount;                // 上限黒レベル壁数
        public uint nBlackAlgorithm;          // 黒レベル補正アルゴリズム
        public double CameraGammaValue;       // カメラのガン補正値
        public uint LayoutType;               // レイアウトタイプ
        public uint TargetIdx;                // ターゲット指定インデクス
        public uint Method;                   // 実行モード
    }

    /// <summary>
    /// Each array is exactly 33 Int32s, 132 bytes, and both must be created with 33 elements.
    /// </summary>
    public struct RmiaBlackLevelFreeShape
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public System.Int32[] Hor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public System.Int32[] Ver;
    }

    /// <summary>
    /// Marshals as an int; several structs below use it as an on/off field.
    /// </summary>
    public enum RmiaCAFlag
    {
        RmiaCAFlag_OFF = 0,   // Off
        RmiaCAFlag_ON = 1,    // On
    }

    /// <summary>
    /// The 1024-byte path is followed by doubles at 1024 and 1032; each RmiaCAFlag takes 4 bytes.
    /// </summary>
    public struct RmiaCASettingInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string szFolderPath;              // 入力パス(set/INI_Template/CA)
        public double PJGammaValue;              // プロジェクターのユーザー設定されているガンマ補正値
        public double CameraGammaValue;          // カメラガンマ補正値
        public RmiaCAFlag nBrightnessControlGainFlag;    // 明るさ制御パラメータ
        public RmiaCAFlag nLightOutputFlag;               // 光出力ターゲット指定
        public System.Int32 TargetPjId;                      // ターゲットプロジェクタID
        public RmiaCAFlag nDecreaseBrightnessFlag;       // 他プロジェクタ点灯光量落としのオンオフ
    }

    /// <summary>
    /// Comp7col is eight RmiaCComp_RGBColor of 24 bytes each, 192 bytes, ahead of LightOutput.
    /// </summary>
    public struct RmiaCCompCamFBInfo
    {
        public RmiaCComp_RGB8Color Comp7col;
        public double LightOutput;
        public RmiaCAFlag TargetFlag;
        public RmiaCCompProjectorIndex TargetIndex;
        public RmiaCAFlag TargetBRdown;
        public RmiaCAFlag TargetColorMode;
    }

    /// <summary>
    /// ResetFlag takes 4 bytes plus 4 of padding, then two 288-byte measurements and the 32-byte
    /// PicModeID: 616 bytes.
    /// </summary>
    public struct RmiaCCompMeasuredInfo
    {
        public RmiaCAFlag ResetFlag;
        public RmiaCComp_Measured UserMeasured;
        public RmiaCComp_Measured UncorrectedMeasured;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string PicModeID;
    }

    public struct RmiaCCompProjectorIndex
    {
        public System.Int32 ProjectorIndexWidth;
        public System.Int32 ProjectorIndexHeight;
        public System.Int32 ProjectorIndexStack;
    }

    public struct RmiaCCompRateInfo
    {
        public double BxyRate;
        public double SPRate;
    }

    public struct RmiaCCompSettingParam
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string FolderPath;  // フォルダパス文字列
    }

    /// <summary>
    /// Twelve Yxy triples of 24 bytes each, 288 bytes: five measured values, then seven targets.
    /// </summary>
    public struct RmiaCComp_Measured
    {
        public RmiaCComp_YxyColor MeasBlack;
        public RmiaCComp_YxyColor MeasRed;
        public RmiaCComp_YxyColor MeasGreen;
        public RmiaCComp_YxyColor MeasBlue;
        public RmiaCComp_YxyColor MeasWhite;
        public RmiaCComp_YxyColor TargetRed;
        public RmiaCComp_YxyColor TargetGreen;
        public RmiaCComp_YxyColor TargetBlue;
        public RmiaCComp_YxyColor TargetCyan;
        public RmiaCComp_YxyColor TargetMagenta;
        public RmiaCComp_YxyColor TargetYellow;
        public RmiaCComp_YxyColor TargetWhite;
    }

    public struct RmiaCComp_PJcomp7col
    {
        public RmiaCComp_RGB8Color Comp7col;
    }

    /// <summary>
    /// Eight triples ordered Red to Black, 192 bytes; RmiaCComp_PJcomp7col wraps exactly one of
    /// these.
    /// </summary>
    public struct RmiaCComp_RGB8Color
    {
        public RmiaCComp_RGBColor Red;
        public RmiaCComp_RGBColor Green;
        public RmiaCComp_RGBColor Blue;
        public RmiaCComp_RGBColor Cyan;
        public RmiaCComp_RGBColor Magenta;
        public RmiaCComp_RGBColor Yellow;
        public RmiaCComp_RGBColor White;
        public RmiaCComp_RGBColor Black;
    }

    public struct RmiaCComp_RGBColor
    {
        public double R;
        public double G;
        public double B;
    }

    /// <summary>
    /// Y and y are separate fields that differ only by case; the order is Y, x, y.
    /// </summary>
    public struct RmiaCComp_YxyColor
    {
        public double Y;
        public double x;
        public double y;
    }

    public struct RmiaCalibLUT2D
    {
        public RmiaLUT2D SrcPos;
        public RmiaLUT2D DstPos;
        public System.Int64 reliable;
    }

    /// <summary>
    /// The vertical start and end come before the horizontal pair, four Int32s.
    /// </summary>
    public struct RmiaCaptureRange
    {
        public System.Int32 lVerStartIdx;
        public System.Int32 lVerEndIdx;
        public System.Int32 lHorStartIdx;
        public System.Int32 lHorEndIdx;
    }

    public struct RmiaColorFloatRGB
    {
        public float R;
        public float G;
        public float B;
    }

    /// <summary>
    /// Four bytes including A, with no padding.
    /// </summary>
    public struct RmiaColorRGB
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;
    }

    /// <summary>
    /// Four Int32s with W first, 16 bytes.
    /// </summary>
    public struct RmiaColorWRGB
    {
        public System.Int32 W;
        public System.Int32 R;
        public System.Int32 G;
        public System.Int32 B;
    }
}
