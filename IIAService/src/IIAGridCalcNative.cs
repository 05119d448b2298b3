/*
 * Exposes the native grid-calculation library to managed callers, one public method per import,
 * with no logic beyond forwarding arguments. InitLibrary, InitProjectorLibrary and
 * InitProjectorDeviceLibrary each return a library handle, and every other method takes such a
 * handle as its first argument. The class stores nothing, so the caller holds that handle until it
 * is handed to FinishLibrary. Between those calls, the methods register callbacks and set
 * resolution and grid sizes. They also move grid points, lines and areas, apply keystone,
 * linearity, pin-cushion, rotation and flip settings, and pass geometry data to or from an output
 * handle, an array or a file path.
 */
using System;
using System.Runtime.InteropServices;
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIAGridCalcNative
    {
        /// <summary>
        /// All imports here use Cdecl and an explicit EntryPoint, and the DLL is bound lazily on
        /// the first call. A missing library or export therefore surfaces only when that call runs,
        /// as DllNotFoundException or EntryPointNotFoundException.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcInitLibrary")]
        private static extern IntPtr iiagcInitLibrary();

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcInitProjectorLibrary")]
        private static extern IntPtr iiagcInitProjectorLibrary();


        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcInitProjectorDeviceLibrary")]
        private static extern IntPtr iiagcInitProjectorDeviceLibrary();


        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcFinishLibrary")]
        private static extern void iiagcFinishLibrary(IntPtr phGridCalcLib);


        /// <summary>
        /// The three delegates are converted to native function pointers for this call.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_RegistCallback")]
        private static extern void iiagcGridManager_RegistCallback(IntPtr phGridCalcLib, WarpGridRealCallback realCallback, WarpGridOpeCallback opeCallback, WarpGridDispCallback dispCallback);


        /// <summary>
        /// The five RmiaUnitSize arguments go by ref, so native code receives pointers to the
        /// caller's values and can read or write through them. With no MarshalAs given, isProjector
        /// crosses as a 4-byte Win32 BOOL, the default for bool.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetParam")]
        private static extern void iiagcGridManager_SetParam(IntPtr phGridCalcLib, ref RmiaUnitSize pResolution, ref RmiaUnitSize pWarpResolution, ref RmiaUnitSize pRealGridSize, ref RmiaUnitSize pDispGridSize, ref RmiaUnitSize pOpeGridSize, double overViewSizeX, double overViewSizeY, bool isProjector);

        /// <summary>
        /// Takes the same sizes as SetParam, without the projector flag and with an X/Y offset pair
        /// added after the overview size.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetParamWithOffset")]
        private static extern void iiagcGridManager_SetParamWithOffset(IntPtr phGridCalcLib, ref RmiaUnitSize pResolution, ref RmiaUnitSize pWarpResolution, ref RmiaUnitSize pRealGridSize, ref RmiaUnitSize pDispGridSize, ref RmiaUnitSize pOpeGridSize, double overViewSizeX, double overViewSizeY,double offsetX,double offsetY);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetGeoAdjEnable")]
        private static extern void iiagcGridManager_SetGeoAdjEnable(IntPtr phGridCalcLib, bool isBasic);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetGeoAdjProjectorSaveIn")]
        private static extern void iiagcGridManager_SetGeoAdjProjectorSaveIn(IntPtr phGridCalcLib, UInt32 index);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetGeoAdjMode")]
        private static extern void iiagcGridManager_SetGeoAdjMode(IntPtr phGridCalcLib, bool isBasic);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetOpeGridNum")]
        private static extern void iiagcGridManager_SetOpeGridNum(IntPtr phGridCalcLib, ref RmiaUnitSize pOpeGridSize);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetDispGridNum")]
        private static extern void iiagcGridManager_SetDispGridNum(IntPtr phGridCalcLib, ref RmiaUnitSize pDispGridSize);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetRealGridSize")]
        private static extern void iiagcGridManager_GetRealGridSize(IntPtr phGridCalcLib, ref RmiaUnitSize pRealGridSize);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetOpeGridSize")]
        private static extern void iiagcGridManager_GetOpeGridSize(IntPtr phGridCalcLib, ref RmiaUnitSize pOpeGridSize);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetDispGridSize")]
        private static extern void iiagcGridManager_GetDispGridSize(IntPtr phGridCalcLib, ref RmiaUnitSize pDispGridSize);

        /// <summary>
        /// The index order here is horizontal then vertical, the reverse of the Move* imports,
        /// which take the vertical index first; swapping them silently addresses a different point.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetGridPointPosition")]
        private static extern void iiagcGridManager_SetGridPointPosition(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, double dHorPos, double dVerPos);

        /// <summary>
        /// isXOverLimit and isYOverLimit travel by ref. Their incoming values are sent to native
        /// code, and whatever it writes back lands in the caller's variables.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MovePoint")]
        private static extern void iiagcGridManager_MovePoint(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MoveLineHor")]
        private static extern void iiagcGridManager_MoveLineHor(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY);

        /// <summary>
        /// The Multi variants take a start and end index (S/E) on the ranged axis and report
        /// over-limit flags the way MovePoint does. The single-line and single-area variants return
        /// no flags.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MoveLineHorMulti")]
        private static extern void iiagcGridManager_MoveLineHorMulti(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdxS, UInt32 horIdxE, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MoveLineVer")]
        private static extern void iiagcGridManager_MoveLineVer(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MoveLineVerMulti")]
        private static extern void iiagcGridManager_MoveLineVerMulti(IntPtr phGridCalcLib, UInt32 verIdxS, UInt32 verIdxE, UInt32 horIdx, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MoveArea")]
        private static extern void iiagcGridManager_MoveArea(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_MoveAreaMulti")]
        private static extern void iiagcGridManager_MoveAreaMulti(IntPtr phGridCalcLib, UInt32 verIdxS, UInt32 verIdxE, UInt32 horIdxS, UInt32 horIdxE, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_RefreshAllPoint")]
        private static extern void iiagcGridManager_RefreshAllPoint(IntPtr phGridCalcLib);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetSmoothModeOnOff")]
        private static extern void iiagcGridManager_SetSmoothModeOnOff(IntPtr phGridCalcLib, bool bIsSmoothOn);

        /// <summary>
        /// dwHorOrVer is forwarded as a raw UInt32, and no enum or check limits its value on this
        /// side.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetSmoothLine")]
        private static extern void iiagcGridManager_SetSmoothLine(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, UInt32 dwHorOrVer, double dStartPosX, double dStartPosY, double dEndPosX, double dEndtPosY);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetLineSmoothOnOff")]
        private static extern void iiagcGridManager_SetLineSmoothOnOff(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, UInt32 dwHorOrVer, bool bIsBezierEnable);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetKeyStoneMode")]
        private static extern void iiagcGridManager_SetKeyStoneMode(IntPtr phGridCalcLib, bool bIsKeyStone);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetKeyStone")]
        private static extern void iiagcGridManager_SetKeyStone(IntPtr phGridCalcLib, double angleX, double angleY, double angleZ, double distance, double shiftX, double shiftY, double shiftZ, bool isAutoReduce);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetLinearity")]
        private static extern void iiagcGridManager_SetLinearity(IntPtr phGridCalcLib, double angleX, double angleY);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetPinCushion")]
        private static extern void iiagcGridManager_SetPinCushion(IntPtr phGridCalcLib, ref RmiaPosition2D p4CTL, ref RmiaPosition2D p4CTR, ref RmiaPosition2D p4CBR, ref RmiaPosition2D p4CBL, double PC_left, double PC_top, double PC_right, double PC_bottom, bool isAutoReduce);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_Set4CornerRotation")]
        private static extern void iiagcGridManager_Set4CornerRotation(IntPtr phGridCalcLib, double angleZ, bool isAutoReduce);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_AutoReduction")]
        private static extern void iiagcGridManager_AutoReduction(IntPtr phGridCalcLib, bool isAuto);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_InitBasicCalcParam")]
        private static extern void iiagcGridManager_InitBasicCalcParam(IntPtr phGridCalcLib);

        /// <summary>
        /// SendGeoObjData and its Sync variant share one signature. storageType is an Int32 that
        /// this class neither validates nor names.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SendGeoObjData")]
        private static extern void iiagcGridManager_SendGeoObjData(IntPtr phGridCalcLib, IntPtr phIFmpOutput, Int32 storageType);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SendGeoObjDataSync")]
        private static extern void iiagcGridManager_SendGeoObjDataSync(IntPtr phGridCalcLib, IntPtr phIFmpOutput, Int32 storageType);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetGeoObjData")]
        private static extern int iiagcGridManager_GetGeoObjData(IntPtr phGridCalcLib, IntPtr phIFmpOutput);

        /// <summary>
        /// filePath is marshalled with the default character set because no CharSet is set, as with
        /// the other path imports.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetGeoObjDataFromFile")]
        private static extern void iiagcGridManager_GetGeoObjDataFromFile(IntPtr phGridCalcLib, IntPtr phIFmpOutput, string filePath);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetGeoObjComment")]
        private static extern void iiagcGridManager_GetGeoObjComment(IntPtr phGridCalcLib, ref FmpGeoObjComment objComment);

        /// <summary>
        /// [Out] with LPArray passes a pointer to the first element and makes native writes visible
        /// in warpData after the call. No length goes with the pointer, so the array's size is
        /// settled entirely by the caller.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetGeometryGridData")]
        private static extern void iiagcGridManager_GetGeometryGridData(IntPtr phGridCalcLib, [Out, MarshalAs(UnmanagedType.LPArray)] RmiaPosition2D[] warpData);

        /// <summary>
        /// [In] marks the array as input, so native changes to it are not guaranteed to reach the
        /// managed array. count is a separate argument and is not derived from warpData.Length.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetGeometryGridData")]
        private static extern void iiagcGridManager_SetGeometryGridData(IntPtr phGridCalcLib, IntPtr phIFmpOutput, [In, MarshalAs(UnmanagedType.LPArray)] RmiaPosition2D[] warpData, UInt32 count);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_FlipV")]
        private static extern void iiagcGridManager_FlipV(IntPtr phGridCalcLib, bool isNeedOpeFlip);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_FlipH")]
        private static extern void iiagcGridManager_FlipH(IntPtr phGridCalcLib, bool isNeedOpeFlip);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_AnalyseGeoObjFile")]
        private static extern void iiagcGridManager_AnalyseGeoObjFile(IntPtr phGridCalcLib, string filePath);

        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_SetGeoFilePath")]
        private static extern void iiagcGridManager_SetGeoFilePath(IntPtr phGridCalcLib, string filePath);

        /// <summary>
        /// position goes by ref, so the native call can write its result for the given horizontal
        /// and vertical index into the caller's variable.
        /// </summary>
        [DllImport(@"IIAGridCalc.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiagcGridManager_GetBasicFinalPosition")]
        private static extern void iiagcGridManager_GetBasicFinalPosition(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, ref RmiaPosition2D position);

        #region
        /// <summary>
        /// Each of the three init methods returns the native IntPtr unchanged. A zero handle is not
        /// detected here and would be passed on by later calls like any other value.
        /// </summary>
        public IntPtr InitLibrary()
        {
            return iiagcInitLibrary();
        }

        public IntPtr InitProjectorLibrary()
        {
            return iiagcInitProjectorLibrary();
        }

        public IntPtr InitProjectorDeviceLibrary()
        {
            return iiagcInitProjectorDeviceLibrary();
        }
      

        /// <summary>
        /// Nothing is returned, so this wrapper reports no shutdown outcome; the data-converter
        /// counterpart returns an IntPtr instead.
        /// </summary>
        public void FinishLibrary(IntPtr phGridCalcLib)
        {
            iiagcFinishLibrary(phGridCalcLib);
        }

        /// <summary>
        /// The runtime keeps the delegates reachable only for the duration of this call. The caller
        /// has to hold references to all three for as long as the library may invoke them, or the
        /// garbage collector can reclaim them while native code still holds the pointers.
        /// </summary>
        public void GridManager_RegistCallback(IntPtr phGridCalcLib, WarpGridRealCallback realCallback, WarpGridOpeCallback opeCallback, WarpGridDispCallback dispCallback)
        {
            iiagcGridManager_RegistCallback(phGridCalcLib, realCallback, opeCallback, dispCallback);
        }

        /// <summary>
        /// The sizes are forwarded by ref, so anything native code writes into them is visible in
        /// the caller's variables after return.
        /// </summary>
        public void GridManager_SetParam(IntPtr phGridCalcLib, ref RmiaUnitSize pResolution, ref RmiaUnitSize pWarpResolution, ref RmiaUnitSize pRealGridSize, ref RmiaUnitSize pDispGridSize, ref RmiaUnitSize pOpeGridSize, double overViewSizeX, double overViewSizeY,bool isProjector)
        {
            iiagcGridManager_SetParam(phGridCalcLib, ref pResolution, ref pWarpResolution, ref pRealGridSize, ref pDispGridSize, ref pOpeGridSize, overViewSizeX, overViewSizeY, isProjector);
        }

        public void GridManager_SetParamWithOffset(IntPtr phGridCalcLib, ref RmiaUnitSize pResolution, ref RmiaUnitSize pWarpResolution, ref RmiaUnitSize pRealGridSize, ref RmiaUnitSize pDispGridSize, ref RmiaUnitSize pOpeGridSize, double overViewSizeX, double overViewSizeY,double offsetX,double offsetY)
        {
            iiagcGridManager_SetParamWithOffset(phGridCalcLib, ref pResolution, ref pWarpResolution, ref pRealGridSize, ref pDispGridSize, ref pOpeGridSize, overViewSizeX, overViewSizeY, offsetX, offsetY);
        }

        public void GridManager_SetGeoAdjEnable(IntPtr phGridCalcLib, bool isEnable)
        {
            iiagcGridManager_SetGeoAdjEnable(phGridCalcLib, isEnable);
        }

        /// <summary>
        /// index is forwarded as an unsigned 32-bit value with no range check.
        /// </summary>
        public void GridManager_SetGeoAdjProjectorSaveIn(IntPtr phGridCalcLib, UInt32 index)
        {
            iiagcGridManager_SetGeoAdjProjectorSaveIn(phGridCalcLib, index);
        }

        public void GridManager_SetGeoAdjMode(IntPtr phGridCalcLib, bool isBasic)
        {
            iiagcGridManager_SetGeoAdjMode(phGridCalcLib, isBasic);
        }

        /// <summary>
        /// The size goes by ref, so the caller's RmiaUnitSize is the exact memory native code
        /// reads, and any write it makes shows up there too.
        /// </summary>
        public void GridManager_SetOpeGridNum(IntPtr phGridCalcLib, ref RmiaUnitSize pOpeGridSize)
        {
            iiagcGridManager_SetOpeGridNum(phGridCalcLib, ref pOpeGridSize);
        }

        public void GridManager_SetDispGridNum(IntPtr phGridCalcLib, ref RmiaUnitSize pDispGridSize)
        {
            iiagcGridManager_SetDispGridNum(phGridCalcLib, ref pDispGridSize);
        }

        /// <summary>
        /// Starts from a freshly constructed RmiaUnitSize and lets the native call write into it
        /// through ref, then returns it. If native code writes nothing, the caller gets that fresh
        /// value back.
        /// </summary>
        public RmiaUnitSize GridManager_GetRealGridSize(IntPtr phGridCalcLib)
        {
            RmiaUnitSize size = new RmiaUnitSize();
            iiagcGridManager_GetRealGridSize(phGridCalcLib, ref size);
            return size;
        }

        /// <summary>
        /// Follows the same construct, fill by ref and return pattern as
        /// GridManager_GetRealGridSize.
        /// </summary>
        public RmiaUnitSize GridManager_GetOpeGridSize(IntPtr phGridCalcLib)
        {
            RmiaUnitSize size = new RmiaUnitSize();
            iiagcGridManager_GetOpeGridSize(phGridCalcLib, ref size);
            return size;
        }

        /// <summary>
        /// Follows the same pattern again, for the display grid size.
        /// </summary>
        public RmiaUnitSize GridManager_GetDispGridSize(IntPtr phGridCalcLib)
        {
            RmiaUnitSize size = new RmiaUnitSize();
            iiagcGridManager_GetDispGridSize(phGridCalcLib, ref size);
            return size;
        }

        /// <summary>
        /// dwHorIdx comes before dwVerIdx here, unlike GridManager_MovePoint; the positions are
        /// passed by value.
        /// </summary>
        public void GridManager_SetGridPointPosition(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, double dHorPos, double dVerPos)
        {
            iiagcGridManager_SetGridPointPosition(phGridCalcLib, dwHorIdx, dwVerIdx, dHorPos, dVerPos);
        }

        /// <summary>
        /// verIdx comes first. The flags are in/out, so the caller's variables end up holding
        /// whatever the native side leaves in them after the move.
        /// </summary>
        public void GridManager_MovePoint(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit)
        {
            iiagcGridManager_MovePoint(phGridCalcLib, verIdx, horIdx, moveX, moveY, ref isXOverLimit, ref isYOverLimit);
        }

        public void GridManager_MoveLineHor(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY)
        {
            iiagcGridManager_MoveLineHor(phGridCalcLib, verIdx, horIdx, moveX, moveY);
        }

        /// <summary>
        /// horIdxS and horIdxE bound the horizontal index range. Nothing here checks that the start
        /// does not exceed the end or that either index lies inside the grid.
        /// </summary>
        public void GridManager_MoveLineHorMulti(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdxS, UInt32 horIdxE, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit)
        {
            iiagcGridManager_MoveLineHorMulti(phGridCalcLib, verIdx, horIdxS, horIdxE, moveX, moveY, ref isXOverLimit, ref isYOverLimit);
        }

        public void GridManager_MoveLineVer(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY)
        {
            iiagcGridManager_MoveLineVer(phGridCalcLib, verIdx, horIdx, moveX, moveY);
        }

        /// <summary>
        /// verIdxS and verIdxE bound the vertical range at the single horizontal index horIdx, and
        /// neither bound is checked here.
        /// </summary>
        public void GridManager_MoveLineVerMulti(IntPtr phGridCalcLib, UInt32 verIdxS, UInt32 verIdxE, UInt32 horIdx, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit)
        {
            iiagcGridManager_MoveLineVerMulti(phGridCalcLib, verIdxS, verIdxE, horIdx, moveX, moveY, ref isXOverLimit, ref isYOverLimit);
        }

        public void GridManager_MoveArea(IntPtr phGridCalcLib, UInt32 verIdx, UInt32 horIdx, double moveX, double moveY)
        {
            iiagcGridManager_MoveArea(phGridCalcLib, verIdx, horIdx, moveX, moveY);
        }

        /// <summary>
        /// Both axes take a start and end index. The order is vertical start, vertical end,
        /// horizontal start, horizontal end, and the over-limit flags come back by ref.
        /// </summary>
        public void GridManager_MoveAreaMulti(IntPtr phGridCalcLib, UInt32 verIdxS, UInt32 verIdxE, UInt32 horIdxS, UInt32 horIdxE, double moveX, double moveY, ref bool isXOverLimit, ref bool isYOverLimit)
        {
            iiagcGridManager_MoveAreaMulti(phGridCalcLib, verIdxS, verIdxE, horIdxS, horIdxE, moveX, moveY, ref isXOverLimit, ref isYOverLimit);
        }

        public void GridManager_RefreshAllPoint(IntPtr phGridCalcLib)
        {
            iiagcGridManager_RefreshAllPoint(phGridCalcLib);
        }

        public void GridManager_SetSmoothModeOnOff(IntPtr phGridCalcLib, bool bIsSmoothOn)
        {
            iiagcGridManager_SetSmoothModeOnOff(phGridCalcLib, bIsSmoothOn);
        }

        /// <summary>
        /// The start and end coordinates go by value, and dwHorOrVer is forwarded as a raw UInt32.
        /// </summary>
        public void GridManager_SetSmoothLine(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, UInt32 dwHorOrVer, double dStartPosX, double dStartPosY, double dEndPosX, double dEndtPosY)
        {
            iiagcGridManager_SetSmoothLine(phGridCalcLib, dwHorIdx, dwVerIdx, dwHorOrVer, dStartPosX, dStartPosY, dEndPosX, dEndtPosY);
        }

        /// <summary>
        /// bIsBezierEnable crosses as a 4-byte BOOL, and the index arguments keep the
        /// horizontal-first order.
        /// </summary>
        public void GridManager_SetLineSmoothOnOff(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, UInt32 dwHorOrVer, bool bIsBezierEnable)
        {
            iiagcGridManager_SetLineSmoothOnOff(phGridCalcLib, dwHorIdx, dwVerIdx, dwHorOrVer, bIsBezierEnable);
        }

        public void GridManager_SetKeyStoneMode(IntPtr phGridCalcLib, bool bIsKeyStone)
        {
            iiagcGridManager_SetKeyStoneMode(phGridCalcLib, bIsKeyStone);
        }

        /// <summary>
        /// All eight values are forwarded as-is, and no unit conversion or range check is applied
        /// to the angles, distance or shifts.
        /// </summary>
        public void GridManager_SetKeyStone(IntPtr phGridCalcLib, double angleX, double angleY, double angleZ, double distance, double shiftX, double shiftY, double shiftZ, bool isAutoReduce)
        {
            iiagcGridManager_SetKeyStone(phGridCalcLib, angleX, angleY, angleZ, distance, shiftX, shiftY, shiftZ, isAutoReduce);
        }

        public void GridManager_SetLinearity(IntPtr phGridCalcLib, double angleX, double angleY)
        {
            iiagcGridManager_SetLinearity(phGridCalcLib, angleX, angleY);
        }

        /// <summary>
        /// The four corner positions go by ref as pointers to the caller's structures, while the
        /// PC_* amounts and isAutoReduce go by value.
        /// </summary>
        public void GridManager_SetPinCushion(IntPtr phGridCalcLib, ref RmiaPosition2D p4CTL, ref RmiaPosition2D p4CTR, ref RmiaPosition2D p4CBR, ref RmiaPosition2D p4CBL, double PC_left, double PC_top, double PC_right, double PC_bottom, bool isAutoReduce)
        {
            iiagcGridManager_SetPinCushion(phGridCalcLib, ref p4CTL, ref p4CTR, ref p4CBR, ref p4CBL, PC_left, PC_top, PC_right, PC_bottom, isAutoReduce);
        }

        /// <summary>
        /// The angle and the auto-reduce flag are forwarded by value without any check.
        /// </summary>
        public void GridManager_Set4CornerRotation(IntPtr phGridCalcLib, double angleZ, bool isAutoReduce)
        {
            iiagcGridManager_Set4CornerRotation(phGridCalcLib, angleZ, isAutoReduce);
        }

        public void GridManager_AutoReduction(IntPtr phGridCalcLib, bool isAuto)
        {
            iiagcGridManager_AutoReduction(phGridCalcLib, isAuto);
        }

        public void GridManager_InitBasicCalcParam(IntPtr phGridCalcLib)
        {
            iiagcGridManager_InitBasicCalcParam(phGridCalcLib);
        }

        /// <summary>
        /// storageType defaults to 0, so callers that omit it send 0 to native code.
        /// </summary>
        public void GridManager_SendGeoObjData(IntPtr phGridCalcLib, IntPtr phIFmpOutput, Int32 storageType=0)
        {
            iiagcGridManager_SendGeoObjData(phGridCalcLib, phIFmpOutput, storageType);
        }

        /// <summary>
        /// Has the same arguments and default as GridManager_SendGeoObjData but calls the separate
        /// Sync export.
        /// </summary>
        public void GridManager_SendGeoObjDataSync(IntPtr phGridCalcLib, IntPtr phIFmpOutput, Int32 storageType = 0)
        {
            iiagcGridManager_SendGeoObjDataSync(phGridCalcLib, phIFmpOutput, storageType);
        }

        /// <summary>
        /// The int result is returned unchanged, and this class attaches no meaning to it.
        /// </summary>
        public int GridManager_GetGeoObjData(IntPtr phGridCalcLib, IntPtr phIFmpOutput)
        {
            return iiagcGridManager_GetGeoObjData(phGridCalcLib, phIFmpOutput);
        }

        /// <summary>
        /// filePath is copied to a native null-terminated string for the call only, and the output
        /// handle is forwarded as an opaque IntPtr.
        /// </summary>
        public void GridManager_GetGeoObjDataFromFile(IntPtr phGridCalcLib, IntPtr phIFmpOutput, string filePath)
        {
            iiagcGridManager_GetGeoObjDataFromFile(phGridCalcLib, phIFmpOutput, filePath);
        }
        /// <summary>
        /// objComment goes by ref, so the native call writes into the caller's FmpGeoObjComment.
        /// </summary>
        public void GridManager_GetGeoObjComment(IntPtr phGridCalcLib, ref FmpGeoObjComment objComment)
        {
            iiagcGridManager_GetGeoObjComment(phGridCalcLib, ref objComment);
        }

        /// <summary>
        /// warpData is filled in place and nothing is returned, so results are read from the array
        /// the caller passed. Its length must already suit the grid, since none is sent.
        /// </summary>
        public void GridManager_GetGeometryGridData(IntPtr phGridCalcLib, RmiaPosition2D[] warpData)
        {
            iiagcGridManager_GetGeometryGridData(phGridCalcLib, warpData);
        }

        /// <summary>
        /// count is forwarded independently of warpData.Length, so the two can disagree without any
        /// check on this side.
        /// </summary>
        public void GridManager_SetGeometryGridData(IntPtr phGridCalcLib, IntPtr phIFmpOutput, RmiaPosition2D[] warpData, UInt32 count)
        {
            iiagcGridManager_SetGeometryGridData(phGridCalcLib, phIFmpOutput, warpData, count);
        }

        /// <summary>
        /// isNeedOpeFlip crosses as a 4-byte BOOL, and this and FlipH differ only in the export
        /// they call.
        /// </summary>
        public void GridManager_FlipV(IntPtr phGridCalcLib, bool isNeedOpeFlip)
        {
            iiagcGridManager_FlipV(phGridCalcLib, isNeedOpeFlip);
        }

        public void GridManager_FlipH(IntPtr phGridCalcLib, bool isNeedOpeFlip)
        {
            iiagcGridManager_FlipH(phGridCalcLib, isNeedOpeFlip);
        }

        /// <summary>
        /// The path is marshalled as a temporary null-terminated copy, and no existence check is
        /// made before the call.
        /// </summary>
        public void GridManager_AnalyseGeoObjFile(IntPtr phGridCalcLib, string filePath)
        {
            iiagcGridManager_AnalyseGeoObjFile(phGridCalcLib, filePath);
        }

        /// <summary>
        /// filePath is forwarded with the same default-charset marshalling as the other path calls.
        /// </summary>
        public void GridManager_SetGeoFilePath(IntPtr phGridCalcLib, string filePath)
        {
            iiagcGridManager_SetGeoFilePath(phGridCalcLib, filePath);
        }

        /// <summary>
        /// position is passed by ref, so it is both sent in and overwritten by whatever native code
        /// writes.
        /// </summary>
        public void GridManager_GetBasicFinalPosition(IntPtr phGridCalcLib, UInt32 dwHorIdx, UInt32 dwVerIdx, ref RmiaPosition2D position)
        {
            iiagcGridManager_GetBasicFinalPosition(phGridCalcLib, dwHorIdx, dwVerIdx, ref position);
        }
        #endregion
    }
}
