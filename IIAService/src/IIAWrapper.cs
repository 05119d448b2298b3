/*
 * Wraps the exports of the native IIAContent.dll and defines plain data holders for cursor
 * layouts, edge blending, grid points and geometry correction results. Every native call except
 * InitLibrary takes the library handle that InitLibrary returned. Further handles then come from
 * the Create calls: schedules receive day-info handles, day infos receive play-info handles, and
 * play infos receive content-info structs by value. The cursor layout keeps a flat row-major list
 * that is rebuilt whenever either grid dimension is assigned. The other classes only store values
 * or native pointers and add no logic of their own.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    /// <summary>
    /// Holds no state. Each public method forwards its arguments unchanged to one cdecl export and
    /// returns that export's result, so callers must keep every handle themselves and pass it back
    /// on later calls. No handle is checked for IntPtr.Zero on this side.
    /// </summary>
    public class IIAContentNative
    {
        /// <summary>
        /// Each import names the DLL, which is loaded by name on the first call that reaches it.
        /// The calling convention must match the native export; if it does not, the stack is left
        /// unbalanced after the call.
        /// </summary>
        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentInitLibrary();

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentFinishLibrary(IntPtr contentLibHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentCreateCmsManeger(IntPtr contentLibHandle);

        /// <summary>
        /// The config struct is passed by value, so any change the native side makes to it is not
        /// copied back to the caller.
        /// </summary>
        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsManager_SetParams(IntPtr contentLibHandle,IntPtr cmsManagerHandle,[In] CmsManagerConfig cmsManagerConfig);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsManager_Start(IntPtr contentLibHandle, IntPtr cmsManagerHandle, IntPtr cmsMiddleScheduleHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiacontentCmsManager_GetStatus(IntPtr contentLibHandle,IntPtr cmsManagrHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsManager_Stop(IntPtr contentLibHandle, IntPtr cmsManagerHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentReleaseCmsManager(IntPtr contentLibHandle, IntPtr cmsManagerHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentCreateCmsMiddleSchedule(IntPtr contentLibHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddleSchedule_AddDayInfo(IntPtr contenLibHandle, IntPtr cmsMiddleScheduleHandle, IntPtr cmsMiddleDayInfoHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiacontentCmsMiddleSchedule_GetDayInfoCount(IntPtr contentLibHandle, IntPtr cmsMiddleScheduleHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentCmsMiddleScheduleInfo_GetDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleScheduleHandle, int idx);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentReleaseCmsMiddleSchedule(IntPtr contentLibHandle, IntPtr cmsMiddleScheduleHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentCreateCmsMiddleDayInfo(IntPtr contentLibHandle);

        /// <summary>
        /// Passed by ref, so the native side writes the day values into the caller's struct. This
        /// is the read counterpart of the by-value SetDayInfo below.
        /// </summary>
        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddleDayInfo_GetDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle, ref CmsMiddleDayInfo cmsMiddleDayInfo);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddleDayInfo_SetDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle, [In] CmsMiddleDayInfo cmsMiddleDayInfo);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddleDayInfo_AddPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle, IntPtr cmsMiddlePlayInfoHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiacontentCmsMiddleDayInfo_GetPlayInfoCount(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentCmsMiddleDayInfo_GetPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle, int idx);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentReleaseCmsMiddleDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacontentCreateCmsMiddlePlayInfo(IntPtr contentLibHandle);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddlePlayInfo_GetPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, ref CmsMiddlePlayInfo cmsMiddlePlayInfo);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddlePlayInfo_SetPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, [In] CmsMiddlePlayInfo cmsMiddlePlayInfo);

        /// <summary>
        /// Unlike AddDayInfo and AddPlayInfo, which attach a child handle, content entries are
        /// passed as a struct copied by value, so the caller keeps no handle to the added content.
        /// </summary>
        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddlePlayInfo_AddContentInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, [In] CmsMiddleContentInfo cmsMiddleContentInfo);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiacontentCmsMiddlePlayInfo_GetContentInfoCount(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle);

        /// <summary>
        /// The index is passed straight to native code. GetContentInfoCount is the only way to
        /// learn how many entries exist, and no range check happens in managed code.
        /// </summary>
        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentCmsMiddlePlayInfo_GetContentInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, int idx, ref CmsMiddleContentInfo cmsMiddleContentInfo);

        [DllImport("IIAContent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacontentReleaseCmsMiddlePlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle);

        /// <summary>
        /// The handle returned here is the first argument of every other method in this class.
        /// FinishLibrary takes the same handle.
        /// </summary>
        public IntPtr InitLibrary()   { return iiacontentInitLibrary(); }
        public void FinishLibrary(IntPtr contentLibHandle) { iiacontentFinishLibrary(contentLibHandle); }
        /// <summary>
        /// The public name keeps the export's spelling. Renaming it would change the public API
        /// that callers compile against.
        /// </summary>
        public IntPtr CreateCmsManeger(IntPtr contentLibHandle) { return iiacontentCreateCmsManeger(contentLibHandle); }
        public void SetParams(IntPtr contentLibHandle, IntPtr cmsManagerHandle, CmsManagerConfig cmsManagerConfig) { iiacontentCmsManager_SetParams(contentLibHandle, cmsManagerHandle, cmsManagerConfig); }
        public void Start(IntPtr contentLibHandle, IntPtr cmsManagerHandle, IntPtr cmsMiddleScheduleHandle) { iiacontentCmsManager_Start(contentLibHandle, cmsManagerHandle, cmsMiddleScheduleHandle); }
        public int GetStatus (IntPtr contentLibHandle,IntPtr cmsManagerHandle) { return iiacontentCmsManager_GetStatus(contentLibHandle,cmsManagerHandle); }
        public void Stop(IntPtr contentLibHandle,IntPtr cmsManagerHandle) { iiacontentCmsManager_Stop(contentLibHandle, cmsManagerHandle); }
        public void ReleaseCmsManager(IntPtr contentLibHandle, IntPtr cmsManagerHandle) { iiacontentReleaseCmsManager(contentLibHandle, cmsManagerHandle); }
        public IntPtr CreateCmsMiddleSchedule(IntPtr contentLibHandle) { return iiacontentCreateCmsMiddleSchedule(contentLibHandle); }
        public void AddDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleScheduleHandle, IntPtr cmsMiddleDayInfoHandle) { iiacontentCmsMiddleSchedule_AddDayInfo(contentLibHandle, cmsMiddleScheduleHandle, cmsMiddleDayInfoHandle); }
        public int GetDayInfoCount(IntPtr contentLibHandle, IntPtr cmsMiddleScheduleHandle) { return iiacontentCmsMiddleSchedule_GetDayInfoCount(contentLibHandle, cmsMiddleScheduleHandle); }
        /// <summary>
        /// This overload returns a day-info handle by position within a schedule. The GetDayInfo
        /// overload below takes a day-info handle and a ref struct instead, and the compiler picks
        /// between them by parameter types.
        /// </summary>
        public IntPtr GetDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleScheduleHandle,int idx) { return iiacontentCmsMiddleScheduleInfo_GetDayInfo(contentLibHandle, cmsMiddleScheduleHandle,idx); }
        public void ReleaseCmsMiddleSchedule(IntPtr contentLibHandle,IntPtr cmsMiddleScheduleHandle) { iiacontentReleaseCmsMiddleSchedule(contentLibHandle, cmsMiddleScheduleHandle); }
        public IntPtr CreateCmsMiddleDayInfo(IntPtr contentLibHandle) { return iiacontentCreateCmsMiddleDayInfo(contentLibHandle); }
        /// <summary>
        /// Fills the caller's struct from an existing day-info handle, as opposed to the
        /// index-based overload above, which returns a handle.
        /// </summary>
        public void GetDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle,ref CmsMiddleDayInfo cmsMiddleDayInfo) { iiacontentCmsMiddleDayInfo_GetDayInfo(contentLibHandle, cmsMiddleDayInfoHandle, ref cmsMiddleDayInfo); }
        public void SetDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle,CmsMiddleDayInfo cmsMiddleDayInfo) { iiacontentCmsMiddleDayInfo_SetDayInfo(contentLibHandle, cmsMiddleDayInfoHandle, cmsMiddleDayInfo); }
         public void AddPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle, IntPtr cmsMiddlePlayInfoHandle) { iiacontentCmsMiddleDayInfo_AddPlayInfo(contentLibHandle, cmsMiddleDayInfoHandle, cmsMiddlePlayInfoHandle); }
        public int GetPlayInfoCount(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle) { return iiacontentCmsMiddleDayInfo_GetPlayInfoCount(contentLibHandle, cmsMiddleDayInfoHandle); }
        /// <summary>
        /// Returns a play-info handle by index within a day info. The GetPlayInfo overload two
        /// lines down reads that handle's values into a ref struct.
        /// </summary>
        public IntPtr GetPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle, int idx) { return iiacontentCmsMiddleDayInfo_GetPlayInfo(contentLibHandle, cmsMiddleDayInfoHandle,idx); }
        public void ReleaseCmsMiddleDayInfo(IntPtr contentLibHandle, IntPtr cmsMiddleDayInfoHandle) { iiacontentReleaseCmsMiddleDayInfo(contentLibHandle, cmsMiddleDayInfoHandle); }
        public IntPtr CreateCmsMiddlePlayInfo(IntPtr contentLibHandle) { return iiacontentCreateCmsMiddlePlayInfo(contentLibHandle); }
        /// <summary>
        /// Reads the values behind a play-info handle into the caller's struct. Use it with handles
        /// from CreateCmsMiddlePlayInfo or from the index-based GetPlayInfo.
        /// </summary>
        public void GetPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, ref CmsMiddlePlayInfo cmsMiddlePlayInfo) { iiacontentCmsMiddlePlayInfo_GetPlayInfo(contentLibHandle, cmsMiddlePlayInfoHandle, ref cmsMiddlePlayInfo); }
        public void SetPlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, CmsMiddlePlayInfo cmsMiddlePlayInfo) { iiacontentCmsMiddlePlayInfo_SetPlayInfo(contentLibHandle, cmsMiddlePlayInfoHandle, cmsMiddlePlayInfo); }
        public void AddContentInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, CmsMiddleContentInfo cmsMiddleContentInfo) { iiacontentCmsMiddlePlayInfo_AddContentInfo(contentLibHandle, cmsMiddlePlayInfoHandle, cmsMiddleContentInfo); }
        public int GetContentInfoCount(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle) { return iiacontentCmsMiddlePlayInfo_GetContentInfoCount(contentLibHandle, cmsMiddlePlayInfoHandle); }
        public void GetContentInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle, int idx, ref CmsMiddleContentInfo cmsMiddleContentInfo) { iiacontentCmsMiddlePlayInfo_GetContentInfo(contentLibHandle, cmsMiddlePlayInfoHandle, idx, ref cmsMiddleContentInfo); }
        public void ReleaseCmsMiddlePlayInfo(IntPtr contentLibHandle, IntPtr cmsMiddlePlayInfoHandle) { iiacontentReleaseCmsMiddlePlayInfo(contentLibHandle, cmsMiddlePlayInfoHandle); }


    }
    /// <summary>
    /// Plain holder for one grid cell: an object ID, a 2D position and a projector-or-camera ID.
    /// The setters store values without validation.
    /// </summary>
    public class IIACursor
    {
        private int _objID;  //movie and slice object need use ID, add object also need put ID
        private RmiaPosition2D _cursorPos;
        private int _pjOrCameraId;   //record project or camera Id for cursor
        public int ObjID
        {
            get { return _objID; }
            set { _objID = value; }
        }
        public RmiaPosition2D CursorPos
        {
            get { return _cursorPos; }
            set { _cursorPos = value; }
        }

        public int PjOrCameraId
        {
            get { return _pjOrCameraId; }
            set { _pjOrCameraId = value; }
        }

      
    }
    /// <summary>
    /// Keeps a grid of HorNum columns by VerNum rows in one flat list, row-major, so cell (row,
    /// col) sits at HorNum * row + col. For example, HorNum 3 and VerNum 2 give 6 entries, and (1,
    /// 2) maps to 3 * 1 + 2 = 5.
    /// </summary>
    public class IIACursorLayout
    {
        public int VerNum
        {
            get { return ver; }
            set
            {
                ver = value;
                // Assigning a dimension rebuilds the whole list, even when the value is unchanged,
                // so every cursor stored earlier is replaced by a fresh default IIACursor. Set
                // both dimensions before calling SetCursor.
                InitCursorList();
            }
        }

       public int HorNum
        {
            get { return hor; }
            set
            {
                hor = value;
                InitCursorList();
            }
        }

        /// <summary>
        /// Neither index is checked on its own. A column index of HorNum or more spills into the
        /// next row: with HorNum 3, (0, 4) lands on flat index 4, which is (1, 1). A flat index
        /// outside the list makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public void SetCursor(int iverIdx, int ihorIdx, IIACursor cursor)
        {
            int ipos = HorNum * iverIdx + ihorIdx;
            iIACursor[ipos] = cursor;
        }

        /// <summary>
        /// Uses the same flat index as SetCursor, but returns null instead of throwing when that
        /// index falls outside the list. With HorNum 3 and VerNum 2, (2, 0) gives 6, so the result
        /// is null.
        /// </summary>
        public IIACursor GetCursor(int iverIdx, int ihorIdx)
        {
            int iidx = HorNum * iverIdx + ihorIdx;
            if (iidx >=0 && iidx <= iIACursor.Count()-1)
            {
                return iIACursor[iidx];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Clears first, then refills only when both dimensions are positive. While either
        /// dimension is still zero or negative the list stays empty, so every GetCursor call
        /// returns null.
        /// </summary>
        private void InitCursorList()
        {
            iIACursor.Clear();

            // Guards the product: when only one dimension is negative, HorNum * VerNum is negative
            // and the loop would not run anyway. When both are negative, the product would be
            // positive and would fill the list.
            if(HorNum>0 && VerNum >0)
            {
                for(int i = 0;i <HorNum * VerNum;i++)
                {
                    iIACursor.Add(new IIACursor());
                }
            }
            
        }

        /// <summary>
        /// Holds HorNum * VerNum entries after a rebuild with positive dimensions, otherwise none.
        /// Only InitCursorList changes its length.
        /// </summary>
        List<IIACursor> iIACursor = new List<IIACursor>();
        int hor,ver;

    }
    /// <summary>
    /// IIA EdgeBlend Setting information
    /// </summary>
    public class IIAEdgeBlendData
    {
        /// <summary>
        /// Stores a raw native pointer and nothing more. This class neither allocates nor releases
        /// the memory it points to, so whoever sets the pointer decides when that memory is freed.
        /// </summary>
        public IntPtr IRmiaGeoAdjustInfo 
        {
            get { return _iRmiaGeoAdjustInfo; }
            set { _iRmiaGeoAdjustInfo = value; }
        }
        public RmiaGeoEdgeBlendSettingTag EBSettingTag 
        {
            get { return _eBSettingTag; }
            set { _eBSettingTag = value; }
        }
        public RmiaGeoEdgeBlendLocationTag EBLocationTag
        {
            get { return _eBLocationTag; }
            set { _eBLocationTag = value; }
        }
        public RmiaGeoEdgeBlendBrightInsideTag EBBrightInsideTag
        {
            get { return _eBBrightInsideTag; }
            set { _eBBrightInsideTag = value; }
        }
        public RmiaGeoEdgeBlendGammaDataTag EBGammaDataTag
        {
            get { return _eBGammaDataTag; }
            set { _eBGammaDataTag = value; }
        }

        /// <summary>
        /// Starts as IntPtr.Zero until a caller assigns a pointer through IRmiaGeoAdjustInfo.
        /// </summary>
        IntPtr _iRmiaGeoAdjustInfo = IntPtr.Zero;//record RmiaGeoAdjustInfo

        /// <summary>
        /// The four edge blend tags are stored exactly as assigned, and nothing here checks that
        /// they agree with each other or with the pointer.
        /// </summary>
        RmiaGeoEdgeBlendSettingTag _eBSettingTag;   
        RmiaGeoEdgeBlendLocationTag _eBLocationTag;
        RmiaGeoEdgeBlendBrightInsideTag _eBBrightInsideTag;
        RmiaGeoEdgeBlendGammaDataTag _eBGammaDataTag;
    }
    /// <summary>
    /// IIA CGridPoint information
    /// </summary>
    public class IIADetectGridPoint 
    {
        /// <summary>
        /// Like IRmiaGeoAdjustInfo, this is a stored native pointer whose memory this class does
        /// not manage. It defaults to IntPtr.Zero.
        /// </summary>
        public IntPtr IRmiaGridPoint
        {
            get { return _iRmiaGridPoint; }
            set { _iRmiaGridPoint = value; }
        }

        public IIAPjObject PjObject 
        {
            get { return _pjObject; }
            set { _pjObject = value; }
        }

        public IIACamObject CamObject 
        {
            get { return _camObject; }
            set { _camObject = value; }
        }

        public RmiaGridPointInfo GridPointInfo 
        {
            get { return _gridPointInfo; }
            set { _gridPointInfo = value; }
        }
        /// <summary>
        /// 获取网格点检测信息
        /// </summary>
        /// <param name="iverIdx"></param>
        /// <param name="ihorIdx"></param>
        /// <returns></returns>
        public RmiaDetectPoint GetDetectPoint(int iverIdx,int ihorIdx)
        {
            return new RmiaDetectPoint();
        }
        IntPtr _iRmiaGridPoint = IntPtr.Zero;

        /// <summary>
        /// Both objects are created with the holder, so PjObject and CamObject are non-null until a
        /// caller assigns null through a setter.
        /// </summary>
        IIAPjObject _pjObject = new IIAPjObject();
        IIACamObject _camObject = new IIACamObject();
        RmiaGridPointInfo _gridPointInfo;
    }
    /// <summary>
    /// IIA DetectMarker information
    /// </summary>
    public class IIADetectMarker 
    { 

    }
    /// <summary>
    /// IIA Flexible information
    /// </summary>
    public class IIAFlexibleInfo
    {
        RmiaRect _changeRange;//记录三角区域,与邻接点坐标

        RmiaColorFloatRGB _colorFloat;//记录调和颜色

        public RmiaRect ChangeRange 
        {
            get { return _changeRange; }
            set { _changeRange = value; }
        }

        public RmiaColorFloatRGB ColorFloat 
        {
            get { return _colorFloat; }
            set { _colorFloat = value; }
        }
    }
    /// <summary>
    /// IIA GeoCorrectResult information
    /// </summary>
    public class IIAGeoCorrectResult 
    {
        /// <summary>
        /// 记录GeoCorrect修正的结果,每个Pj下的信息
        /// </summary>
        public List<IIAGeoCorrectResultPj> GCResultPjList
        {
            // The setter replaces the list reference rather than copying its entries, so any later
            // change to the assigned list shows through this property.
            get { return _gCResultPjList; }
            set { _gCResultPjList = value; }
        }

        /// <summary>
        /// A native pointer that is only stored here. It defaults to IntPtr.Zero and this class
        /// never releases it.
        /// </summary>
        public IntPtr IRmiaLookUpTableList 
        {
            get { return _iRmiaLookUpTableList; }
            set { _iRmiaLookUpTableList = value; }
        }

        /// <summary>
        /// Auto-property that starts at 0. It is stored and returned as set, with no interpretation
        /// in this class.
        /// </summary>
        public uint ErrorCode { get; set; }//代表整个校正过程的结果信息

        /// <summary>
        /// Starts as an empty list, so readers can enumerate GCResultPjList without a null check
        /// unless a caller assigns null.
        /// </summary>
        List<IIAGeoCorrectResultPj> _gCResultPjList = new List<IIAGeoCorrectResultPj>();

        IntPtr _iRmiaLookUpTableList = IntPtr.Zero;
    }
    /// <summary>
    /// IIA GeoCorrectResultPj information
    /// </summary>
    public class IIAGeoCorrectResultPj 
    { 
        /// <summary>
        /// 记录哪个Pj的Index
        /// </summary>
        public IIAPjObject PjObject 
        {
            get { return _pjObject; }
            set { _pjObject = value; }
        }

        /// <summary>
        /// 记录Warp 7 data,因为可以不止一个面
        /// </summary>
        public List<IIAWarpData> WarpDataList 
        {
            get { return _warpDataList; }
            set { _warpDataList = value; }
        }

        /// <summary>
        /// 记录EdgeBlend的数据
        /// </summary>
        public IIAEdgeBlendData EdgeBlendData 
        {
            get { return _edgeBlendData; }
            set { _edgeBlendData = value; }
        }

        /// <summary>
        /// All three members start with fresh instances, so a new result entry has a projector
        /// object, an empty warp list and an edge blend holder with a zero pointer.
        /// </summary>
        IIAPjObject _pjObject = new IIAPjObject();

        /// <summary>
        /// Holds any number of warp entries, including none. Nothing here checks the count against
        /// the projector it belongs to.
        /// </summary>
        List<IIAWarpData> _warpDataList = new List<IIAWarpData>();

        IIAEdgeBlendData _edgeBlendData = new IIAEdgeBlendData();
    }
}
