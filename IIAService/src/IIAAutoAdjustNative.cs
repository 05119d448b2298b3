/*
 * Declares the managed entry points into the native IIAAutoAdjust.dll adjustment library. Every
 * one is a private static Cdecl import, so only this class's own partial declarations can call
 * them. iiaaadjInitLibrary returns the library handle that every other import takes as its first
 * argument, and iiaaadjFinishLibrary receives it. Each feature object is an opaque IntPtr from a
 * Create import, passed to that object's setter, start, status, result and release imports. The
 * signature comments' long and DWORD mostly appear as int and uint, matching Windows' 32-bit C
 * long and DWORD. A few ordinary methods overload the ref-struct imports so callers can pass
 * structs by value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;

namespace LorviZa.Service
{
    public partial class IIAAutoAdjustNative
    {
        // AutoAdjust.dll のインポート
        // 関数宣言
        // IIIAutoAdjust* iiaaadjInitLibrary();
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjInitLibrary();

        // void iiaaadjFinishLibrary(IIIAutoAdjust** phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjFinishLibrary(IntPtr phAutoAdjustLib);

        // IIIRmiaAutoScreenProject* iiaaadjCreateRmiaAutoScreenProject(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaAutoScreenProject(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaAutoScreenProject_SetRmiaProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject* phRmiaAutoScreenProject, IIIRmiaProjectorLayout* phRmiaProjectorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoScreenProject_SetRmiaProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, IntPtr phRmiaProjectorLayout);

        // void iiaaadjRmiaAutoScreenProject_SetCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject* phRmiaAutoScreenProject, IIIRmiaCameraLayout* phRmiaCameraLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoScreenProject_SetCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, IntPtr phRmiaCameraLayout);

        // void iiaaadjRmiaAutoScreenProject_SetCursor(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject* phRmiaAutoScreenProject, IIIRmiaCursor* phRmiaCursor);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoScreenProject_SetCursor(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, IntPtr phRmiaCursor);

        // void iiaaadjRmiaAutoScreenProject_SetProjectionInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject* phRmiaAutoScreenProject, RmiaProjectionInfo* pProjectionInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoScreenProject_SetProjectionInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, RmiaProjectionInfo pProjectionInfo);

        // void iiaaadjRmiaAutoScreenProject_SetRmiaLookUpTableList(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject* phRmiaAutoScreenProject, LPCSTR pszName, IIIRmiaLookUpTableList* pILutList);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoScreenProject_SetRmiaLookUpTableList(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, string pszName, IntPtr pILutList);

        // IIIRmiaLookUpTableList* iiaaadjRmiaAutoScreenProject_GetRmiaLookUpTableList(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject* phRmiaAutoScreenProject, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaAutoScreenProject_GetRmiaLookUpTableList(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, string pszName);

        // void iiaaadjReleaseRmiaAutoScreenProject(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoScreenProject** phRmiaAutoScreenProject);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaAutoScreenProject(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject);


        // IIRmiaProjectorLayout
        // IIRmiaProjectorLayout* iiaaadjCreateRmiaProjectorLayout(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaProjectorLayout(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaProjectorLayout_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout* phRmiaProjectorLayout, long lVerNum, long lHorNum, long lStackNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaProjectorLayout_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout, int lVerNum, int lHorNum, int lStackNum);

        // void iiaaadjRmiaProjectorLayout_SetRmiaProjector(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout* phRmiaProjectorLayout, long lVerIdx, long lHorIdx, long lStackIdx, IIIRmiaProjector* phRmiaProjector);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaProjectorLayout_SetRmiaProjector(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout, int lVerIdx, int lHorIdx, int lStackIdx, IntPtr phRmiaProjector);

        // void iiaaadjRmiaProjectorLayout_SetProjectorLayoutType(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout* phRmiaProjectorLayout, RmiaProjectorLayoutType layoutType);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaProjectorLayout_SetProjectorLayoutType(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout, RmiaProjectorLayoutType layoutType);

        // void iiaaadjRmiaProjectorLayout_SetProjectorType(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout* phRmiaProjectorLayout, RmiaProjectorType projectorType);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaProjectorLayout_SetProjectorType(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout, RmiaProjectorType projectorType);

        // void iiaaadjRmiaProjectorLayout_GetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout* phRmiaProjectorLayout, long* plVerNum, long* plHorNum, long* plStackNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaProjectorLayout_GetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout, ref int plVerNum, ref int plHorNum, ref int plStackNum);

        // IIIRmiaProjector* iiaaadjRmiaProjectorLayout_GetRmiaProjector(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout* phRmiaProjectorLayout, long lVerIdx, long lHorIdx, long lStackIdx);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaProjectorLayout_GetRmiaProjector(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout, int lVerIdx, int lHorIdx, int lStackIdx);

        // void iiaaadjReleaseRmiaProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaProjectorLayout** phRmiaProjectorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaProjectorLayout);

        // IIIRmiaCameraLayout　★
        // IIIRmiaCameraLayout* iiaaadjCreateRmiaCameraLayout(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaCameraLayout(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaCameraLayout_SetCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCameraLayout* phRmiaCameraLayout, long lVerNum, long iHorNum, int CameraLayoutShape);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCameraLayout_SetCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaCameraLayout, int lVerNum, int iHorNum, int CameraLayoutShape);

        // void iiaaadjRmiaCameraLayout_SetRmiaCamera(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCameraLayout* phRmiaCameraLayout, long lVerIdx, long lHorIdx, IIIRmiaCamera* phRmiaCamera);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCameraLayout_SetRmiaCamera(IntPtr phAutoAdjustLib, IntPtr phRmiaCameraLayout, int lVerIdx, int lHorIdx, IntPtr phRmiaCamera);

        // void iiaaadjRmiaCameraLayout_GetCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCameraLayout* phRmiaCameraLayout, long* lVerNum, long* iHorNum, int* CameraLayoutShape);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCameraLayout_GetCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaCameraLayout, ref int lVerNum, ref int iHorNum, ref int CameraLayoutShape);

        // IIIRmiaCamera* iiaaadjRmiaCameraLayout_GetRmiaCamera(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCameraLayout* phRmiaCameraLayout, long lVerIdx, long lHorIdx);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaCameraLayout_GetRmiaCamera(IntPtr phAutoAdjustLib, IntPtr phRmiaCameraLayout, int lVerIdx, int lHorIdx);

        // void iiaaadjReleaseRmiaCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCameraLayout** phRmiaCameraLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaCameraLayout);

        // IIRmiaDetectGridParam
        // IIIRmiaDetectGridParam* iiaaadjCreateRmiaDetectGridParam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGridParam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaDetectGridParam_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridParam* phRmiaDetectGridParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGridParam_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridParam);

        // void iiaaadjRmiaDetectGridParam_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridParam* phRmiaDetectGridParam, IIIRmiaProjectorLayout* phRmiaProjectorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGridParam_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridParam, IntPtr phRmiaProjectorLayout);

        // void iiaaadjRmiaDetectGridParam_SetCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridParam* phRmiaDetectGridParam, IIIRmiaCameraLayout* phRmiaCameraLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGridParam_SetCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridParam, IntPtr phRmiaCameraLayout);

        // void iiaaadjRmiaDetectGridParam_SetDetectGridParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridParam* phRmiaDetectGridParam, RmiaDetectGridSettingInfo* pSettingInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGridParam_SetDetectGridParam(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridParam, ref RmiaDetectGridSettingInfo pSettingInfo);

        /// <summary>
        /// By-value overload of the detect-grid setting import. A call written without the ref
        /// keyword cannot bind to the extern's ref parameter, so overload resolution lands here
        /// instead. pSettingInfo is the caller's RmiaDetectGridSettingInfo copied into this
        /// method's parameter. Anything the native side writes into the struct stays in that copy
        /// and is never seen by the caller, so use the ref import directly when output matters.
        /// Both handles are forwarded untouched: the library handle from iiaaadjInitLibrary and a
        /// handle of the kind iiaaadjCreateRmiaDetectGridParam returns.
        /// </summary>
        private static void iiaaadjRmiaDetectGridParam_SetDetectGridParam(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridParam, RmiaDetectGridSettingInfo pSettingInfo)
        {
            // The ref keyword is what selects the DllImport overload. Without it, this line would
            // resolve to the enclosing method and recurse until the stack overflows. The marshaler
            // gives the native function a pointer to the local copy. A blittable struct is pinned
            // in place; any other struct is copied to native memory and back. Either way, that
            // pointer is valid only for the duration of this call.
            iiaaadjRmiaDetectGridParam_SetDetectGridParam(phAutoAdjustLib, phRmiaDetectGridParam, ref pSettingInfo);
        }

        // void iiaaadjReleaseRmiaDetectGridParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridParam** phRmiaDetectGridParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaDetectGridParam(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridParam);

        // IIRmiaDetectGrid
        

        // IIIRmiaDetectGrid* iiaaadjCreateRmiaDetectGrid(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGrid(IntPtr phAutoAdjustLib);

        // IIIRmiaDetectGrid* iiaaadjCreateRmiaDetectGrid3ch(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGrid3ch(IntPtr phAutoAdjustLib);

        // IIIRmiaDetectGrid* iiaaadjCreateRmiaDetectGridGraycode(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGridGraycode(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaDetectGrid_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid, IIIRmiaDetectGridParam* phRmiaDetectGridParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGrid_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid, IntPtr phRmiaDetectGridParam);

        // void iiaaadjRmiaDetectGrid_SetRefreshLoadImageCallback(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid, OnRefreshLoadImageCallback Callback);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGrid_SetRefreshLoadImageCallback(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid, OnRefreshLoadImageCallback Callback);

        // long iiaaadjRmiaDetectGrid_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaDetectGrid_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid);

        // void iiaaadjRmiaDetectGrid_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGrid_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid);

        // long iiaaadjRmiaDetectGrid_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaDetectGrid_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid);

        // IIIRmiaDetectGridResult* iiaaadjRmiaDetectGrid_GetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaDetectGrid_GetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid, int index);

        // DWORD iiaaadjRmiaDetectGrid_GetLastError(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid* phRmiaDetectGrid);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjRmiaDetectGrid_GetLastError(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid);

        // void iiaaadjReleaseRmiaDetectGrid(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGrid** phRmiaDetectGrid);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaDetectGrid(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGrid);

        // IIRmiaCursor
        // IIIRmiaCursor* iiaaadjCreateRmiaCursor(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaCursor(IntPtr phAutoAdjustLib);

        // IIIRmiaCursor* iiaaadjCreateRmiaCursorPJ(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaCursorPJ(IntPtr phAutoAdjustLib);

        // IIIRmiaCursor* iiaaadjCreateRmiaCursorCam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaCursorCam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaCursor_SetCursorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCursor* phRmiaCursor, long lVerNum, long lHorNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCursor_SetCursorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaCursor, int lVerNum, int lHorNum);

        // void iiaaadjRmiaCursor_SetCursorData(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCursor* phRmiaCursor, long iVerNum, long iHorNum, long ID, RmiaPosition2D* pCursorPosition);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCursor_SetCursorData(IntPtr phAutoAdjustLib, IntPtr phRmiaCursor, int iVerNum, int iHorNum, int ID, ref RmiaPosition2D pCursorPosition);

        /// <summary>
        /// By-value form of the cursor-data setter: it takes an RmiaPosition2D instead of a ref to
        /// one. iVerNum, iHorNum and ID are forwarded as int unchanged, matching the 32-bit native
        /// long parameters. At the same argument positions, the getter
        /// iiaaadjRmiaCursor_GetCursorData uses lVerIdx, lHorIdx and an ID. The position is copied
        /// on entry, so the caller's struct is the same after the call whatever the native code
        /// does with the pointer it receives.
        /// </summary>
        private static void iiaaadjRmiaCursor_SetCursorData(IntPtr phAutoAdjustLib, IntPtr phRmiaCursor, int iVerNum, int iHorNum, int ID, RmiaPosition2D pCursorPosition)
        {
            // Passing the parameter with ref binds to the extern declared just above; without ref
            // the call would bind back to this wrapper and never reach the library. The matching
            // getter iiaaadjRmiaCursor_GetCursorData takes both its ID and its position by ref.
            // Reading cursor data back therefore has to go through that extern form, not through a
            // by-value wrapper like this one.
            iiaaadjRmiaCursor_SetCursorData(phAutoAdjustLib, phRmiaCursor, iVerNum, iHorNum, ID, ref pCursorPosition);
        }

        // void iiaaadjRmiaCursor_GetCursorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCursor* phRmiaCursor, long* lVerNum, long* lHorNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCursor_GetCursorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaCursor, ref int lVerNum, ref int lHorNum);

        // void iiaaadjRmiaCursor_GetCursorData(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCursor* phRmiaCursor, long lVerIdx, long lHorIdx, long* lID, RmiaPosition2D* pCursorPosition);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCursor_GetCursorData(IntPtr phAutoAdjustLib, IntPtr phRmiaCursor, int lVerIdx, int lHorIdx, ref int lID, ref RmiaPosition2D pCursorPosition);

        // void iiaaadjReleaseRmiaCursor(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCursor** phRmiaCursor);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaCursor(IntPtr phAutoAdjustLib, IntPtr phRmiaCursor);

        // IIRmiaDetectGridOnlyImages
        // IIIRmiaDetectGridOnlyImages* iiaaadjCreateRmiaDetectGridOnlyImages(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGridOnlyImages(IntPtr phAutoAdjustLib);

        // IIIRmiaDetectGridOnlyImages* iiaaadjCreateRmiaDetectGridOnlyImages3ch(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGridOnlyImages3ch(IntPtr phAutoAdjustLib);

        // IIIRmiaDetectGridOnlyImages* iiaaadjCreateRmiaDetectGridOnlyImagesGraycode(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDetectGridOnlyImagesGraycode(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaDetectGridOnlyImages_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages* phRmiaDetectGridOnlyImages, RmiaDetectGridSettingInfo* pDetectGridSettingParam, int PjID, RmiaUnitSize* pPjResolution, int CamID);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGridOnlyImages_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages, ref RmiaDetectGridSettingInfo pDetectGridSettingParam, int PjID, ref RmiaUnitSize pPjResolution, int CamID);

        // long iiaaadjRmiaDetectGridOnlyImages_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages* phRmiaDetectGridOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaDetectGridOnlyImages_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages);

        // long iiaaadjRmiaDetectGridOnlyImages_SendCaptureImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages* phRmiaDetectGridOnlyImages, DWORD dwImgType, IIIPanaVideoFrame* pIVideoFrame, int pj_id);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaDetectGridOnlyImages_SendCaptureImage(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages, int dwImgType, IntPtr pIVideoFrame, int pj_id);


        // void iiaaadjRmiaDetectGridOnlyImages_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages* phRmiaDetectGridOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDetectGridOnlyImages_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages);

        // long iiaaadjRmiaDetectGridOnlyImages_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages* phRmiaDetectGridOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaDetectGridOnlyImages_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages);

        // IIIRmiaDetectGridResult* iiaaadjRmiaDetectGridOnlyImages_GetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages* phRmiaDetectGridOnlyImages, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaDetectGridOnlyImages_GetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages, int index);

        // void iiaaadjReleaseRmiaDetectGridOnlyImages(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectGridOnlyImages** phRmiaDetectGridOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaDetectGridOnlyImages(IntPtr phAutoAdjustLib, IntPtr phRmiaDetectGridOnlyImages);

        // IIRmiaGeoCorrectParam
        // IIIRmiaGeoCorrectParam* iiaaadjCreateRmiaGeoCorrectParam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaGeoCorrectParam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaGeoCorrectParam_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrectParam* phRmiaGeoCorrectParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoCorrectParam_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrectParam);

        // void iiaaadjRmiaGeoCorrectParam_SetGeoPathParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrectParam* phRmiaGeoCorrectParam, LPCSTR pszWorkFolderPath, LPCSTR pszGeoIniFileName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoCorrectParam_SetGeoPathParam(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrectParam, string pszWorkFolderPath, string pszGeoIniFileName);

        // void iiaaadjRmiaGeoCorrectParam_SetAutoScreenProject(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrectParam* phRmiaGeoCorrectParam, IIIRmiaAutoScreenProject* pIAutoScreenProject);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoCorrectParam_SetAutoScreenProject(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrectParam, IntPtr pIAutoScreenProject);

        // void iiaaadjReleaseRmiaGeoCorrectParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrectParam** phRmiaGeoCorrectParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaGeoCorrectParam(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrectParam);

        // IIRmiaGeoCorrect
        // IIIRmiaGeoCorrect* iiaaadjCreateRmiaGeoCorrect(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaGeoCorrect(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaGeoCorrect_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect, IIIRmiaGeoCorrectParam* pIParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoCorrect_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect, IntPtr pIParam);

        // long iiaaadjRmiaGeoCorrect_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaGeoCorrect_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect);

        // void iiaaadjRmiaGeoCorrect_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoCorrect_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect);

        // long iiaaadjRmiaGeoCorrect_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaGeoCorrect_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect);

        // IIIRmiaGeoAdjustInfo*           iiaaadjRmiaGeoCorrect_GeoAdjustInfoGetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoCorrect_GeoAdjustInfoGetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect, int index);

        // IIIRmiaLookUpTableList*         iiaaadjRmiaGeoCorrect_LookUpTableListGetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoCorrect_LookUpTableListGetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect, int index);

        // DWORD           iiaaadjRmiaGeoCorrect_GetLastError(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect* phRmiaGeoCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint  iiaaadjRmiaGeoCorrect_GetLastError(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect);

        // void iiaaadjReleaseRmiaGeoCorrect(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoCorrect** phRmiaGeoCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaGeoCorrect(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoCorrect);

        // IIRmiaColorAdjusterParam
        // IIIRmiaColorAdjusterParam* iiaaadjCreateRmiaColorAdjusterParam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaColorAdjusterParam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorAdjusterParam_SetCASettingParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam, RmiaCASettingInfo* pCASettingParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAdjusterParam_SetCASettingParam(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterParam, ref RmiaCASettingInfo pCASettingParam);

        // void iiaaadjRmiaColorAdjusterParam_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam, IIIRmiaProjectorLayout* pIProjecorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAdjusterParam_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterParam, IntPtr pIProjecorLayout);

        // void iiaaadjRmiaColorAdjusterParam_SetCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam, IIIRmiaCameraLayout* phRmiaCameraLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAdjusterParam_SetCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterParam, IntPtr phRmiaCameraLayout);

        // void iiaaadjRmiaColorAdjusterParam_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAdjusterParam_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterParam);

        // void iiaaadjReleaseRmiaColorAdjusterParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterParam** phRmiaColorAdjusterParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorAdjusterParam(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterParam);


        // IIRmiaColorAdjusterAll
        // IIIRmiaColorAdjusterAll* iiaaadjCreateWhiteBalanceAll(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateWhiteBalanceAll(IntPtr phAutoAdjustLib);

        // IIIRmiaColorAdjusterAll* iiaaadjCreateColorMatchingAll(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateColorMatchingAll(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorAdjusterAll_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterAll* phRmiaColorAdjusterAll, IIIRmiaColorAdjusterParam* pICAParam, OnUpdateCaptureCallback callback);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAdjusterAll_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterAll, IntPtr pICAParam, OnUpdateCaptureCallback callback);

        // long iiaaadjRmiaColorAdjusterAll_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterAll* phRmiaColorAdjusterAll, long* errCode);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaColorAdjusterAll_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterAll, ref int errCode);

        // void iiaaadjRmiaColorAdjusterAll_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterAll* phRmiaColorAdjusterAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAdjusterAll_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterAll);

        // long iiaaadjRmiaColorAdjusterAll_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterAll* phRmiaColorAdjusterAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaColorAdjusterAll_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterAll);

        // IIIRmiaColorAdjusterResultAll* iiaaadjRmiaColorAdjusterAll_Result(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterAll* phRmiaColorAdjusterAll, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaColorAdjusterAll_Result(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterAll, int index);

        // void iiaaadjReleaseRmiaColorAdjusterAll(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAdjusterAll** phRmiaColorAdjusterAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorAdjusterAll(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAdjusterAll);


        #region Auto Exposure
        // IIIRmiaColorAdjusterAll* iiaaadjCreateColorAutoExposure(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateColorAutoExposure(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorAutoExposure_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAutoExposure* phRmiaColorAutoExposure, IIIRmiaColorAdjusterParam* pICAParam, OnUpdateCaptureCallback callback);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAutoExposure_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAutoExposure, IntPtr pICAParam, OnUpdateCaptureCallback callback);

        // long iiaaadjRmiaColorAutoExposure_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAutoExposure* phRmiaColorAutoExposure, long* errCode);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaColorAutoExposure_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAutoExposure, ref int errCode);

        // void iiaaadjRmiaColorAutoExposure_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAutoExposure* phRmiaColorAutoExposure);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorAutoExposure_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAutoExposure);

        // void iiaaadjReleaseRmiaColorAutoExposure(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorAutoExposure** phRmiaColorAutoExposure);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorAutoExposure(IntPtr phAutoAdjustLib, IntPtr phRmiaColorAutoExposure);
        #endregion

        #region Color Compensation
        // IIRmiaColorCompParam
        // IIIRmiaColorCompParam* iiaaadjCreateRmiaColorCompParam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaColorCompParam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorCompParam_SetCCompSettingParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompParam* phRmiaColorCompParam, RmiaCCompSettingParam* param);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompParam_SetCCompSettingParam(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompParam, [In] RmiaCCompSettingParam param);

        // void iiaaadjRmiaColorCompParam_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompParam* phRmiaColorCompParam, IIIRmiaProjectorLayout* pIProjecorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompParam_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompParam, IntPtr pIProjecorLayout);

        // void iiaaadjReleaseRmiaColorCompParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompParam** phRmiaColorCompParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorCompParam(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompParam);

        // IIRmiaColorCompInitInfo ----------------
        // IIIRmiaColorCompInitInfo* iiaaadjCreateRmiaColorCompInitInfo(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaColorCompInitInfo(IntPtr phAutoAdjustLib);

        //int iiaaadjRmiaColorCompInitInfo_GetCCompInitInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompInitInfo* phRmiaColorCompInitInfo, RmiaCCompRateInfo* rateInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaColorCompInitInfo_GetCCompInitInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompInitInfo, ref RmiaCCompRateInfo rateInfo);

        // void iiaaadjReleaseRmiaColorCompInitInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompInitInfo** phRmiaColorCompInitInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorCompInitInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompInitInfo);

        // IIRmiaColorCompPJInfo ----------------
        // IIIRmiaColorCompPJInfo* iiaaadjCreateRmiaColorCompPJInfo(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaColorCompPJInfo(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorCompPJInfo_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompPJInfo* phRmiaColorCompPJInfo, long hnum, long vnum, long snum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompPJInfo_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompPJInfo, int hnum, int vnum, int snum);

        // void iiaaadjRmiaColorCompPJInfo_SetCamFBInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompPJInfo* phRmiaColorCompPJInfo, RmiaCCompProjectorIndex* pjIdx, RmiaCCompCamFBInfo* fbInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompPJInfo_SetCamFBInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, RmiaCCompCamFBInfo fbInfo);

        // void iiaaadjRmiaColorCompPJInfo_SetCCompMeasured(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompPJInfo* phRmiaColorCompPJInfo, RmiaCCompProjectorIndex* pjIdx, RmiaCCompMeasuredInfo* measuredInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompPJInfo_SetCCompMeasured(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, ref RmiaCCompMeasuredInfo measuredInfo);

        /// <summary>
        /// By-value overload that sends one projector's measured colour-compensation data into an
        /// RmiaColorCompPJInfo handle. pjIdx goes straight through in the form the extern declares,
        /// while measuredInfo is a copy of the caller's RmiaCCompMeasuredInfo. Because the native
        /// code sees only the copy, this overload is suited to setting values.
        /// iiaaadjRmiaColorCompPJInfo_GetCCompMeasured keeps its ref parameter so that the native
        /// side can fill the caller's own struct.
        /// </summary>
        private static void iiaaadjRmiaColorCompPJInfo_SetCCompMeasured(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, RmiaCCompMeasuredInfo measuredInfo)
        {
            // Adding ref to the local parameter is the only thing that separates this call from a
            // recursive call to the wrapper itself. A blittable RmiaCCompMeasuredInfo is pinned,
            // so any native write lands in the local. Otherwise the marshaler copies the struct
            // out and back, again into the local. In both cases the caller's value is unaffected.
            iiaaadjRmiaColorCompPJInfo_SetCCompMeasured(phAutoAdjustLib, phRmiaColorCompPJInfo, pjIdx, ref measuredInfo);
        }

        // void iiaaadjRmiaColorCompPJInfo_GetCCompMeasured(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompPJInfo* phRmiaColorCompPJInfo, RmiaCCompProjectorIndex* pjIdx, RmiaCCompMeasuredInfo* measuredInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompPJInfo_GetCCompMeasured(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, ref RmiaCCompMeasuredInfo measuredInfo);

        // void iiaaadjReleaseRmiaColorCompPJInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompPJInfo** phRmiaColorCompPJInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorCompPJInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompPJInfo);

        // IIRmiaColorCompCalc ----------------
        // IIIRmiaColorCompCalc* iiaaadjCreateRmiaColorCompCalc(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaColorCompCalc(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorCompCalc_SetCCompRate(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompCalc* phRmiaColorCompCalc, RmiaCCompRateInfo* rateInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompCalc_SetCCompRate(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompCalc, ref RmiaCCompRateInfo rateInfo);

        /// <summary>
        /// By-value overload for loading compensation rates into an RmiaColorCompCalc handle.
        /// iiaaadjRmiaColorCompInitInfo_GetCCompInitInfo fills the same struct type,
        /// RmiaCCompRateInfo, by ref. A rate struct read from an init-info handle can therefore be
        /// handed here directly as a value. The parameter is a copy, so the caller keeps its struct
        /// as it was and can pass it again to another calc handle.
        /// </summary>
        private static void iiaaadjRmiaColorCompCalc_SetCCompRate(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompCalc, RmiaCCompRateInfo rateInfo)
        {
            // The ref modifier picks the DllImport overload rather than this method, which would
            // otherwise call itself without end. The native import returns void, so this wrapper
            // has no result or status to pass back to its caller.
            iiaaadjRmiaColorCompCalc_SetCCompRate(phAutoAdjustLib, phRmiaColorCompCalc, ref rateInfo);
        }

        // void iiaaadjReleaseRmiaColorCompCalc(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompCalc** phRmiaColorCompCalc);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorCompCalc(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompCalc);

        // IIRmiaColorCompResult ----------------
        // IIIRmiaColorCompResult* iiaaadjCreateRmiaColorCompResult(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaColorCompResult(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorCompResult_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompResult* phRmiaColorCompResult, long hnum, long vnum, long snum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompResult_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompResult, int hnum, int vnum, int snum);

        // void iiaaadjRmiaColorCompResult_GetCCompResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompResult* phRmiaColorCompResult, RmiaCCompProjectorIndex* pjIdx, RmiaCComp_PJcomp7col* colorData);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompResult_GetCCompResult(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompResult, RmiaCCompProjectorIndex pjIdx, ref RmiaCComp_PJcomp7col colorData);

        // void iiaaadjReleaseRmiaColorCompResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompResult** phRmiaColorCompResult);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorCompResult(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompResult);

        // IIRmiaColorCompAll ----------------
        // IIIRmiaColorCompAll* iiaaadjCreateColorCompAll(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateColorCompAll(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaColorCompAll_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll);

        // void iiaaadjRmiaColorCompAll_SetColorCompParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, IIIRmiaColorCompParam* pIRmiaColorCompParam, IIIRmiaColorCompInitInfo* pIRmiaColorCompInitInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_SetColorCompParam(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, IntPtr pIRmiaColorCompParam, IntPtr pIRmiaColorCompInitInfo);

        // void iiaaadjRmiaColorCompAll_BeginColorComp(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, IIIRmiaColorCompPJInfo* pIRmiaColorCompPJInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_BeginColorComp(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, IntPtr pIRmiaColorCompPJInfo);

        // void iiaaadjRmiaColorCompAll_CalcColorComp(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, IIIRmiaColorCompCalc* pIRmiaColorCompCalc);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_CalcColorComp(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, IntPtr pIRmiaColorCompCalc);

        // void iiaaadjRmiaColorCompAll_ResetPJMeasured(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, IIIRmiaColorCompPJInfo* pIRmiaColorCompPJInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_ResetPJMeasured(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, IntPtr pIRmiaColorCompPJInfo);

        // long iiaaadjRmiaColorCompAll_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, long* errCode);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaColorCompAll_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, ref int errCode);

        // void iiaaadjRmiaColorCompAll_EndColorComp(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_EndColorComp(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll);

        // void iiaaadjRmiaColorCompAll_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaColorCompAll_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll);

        // long iiaaadjRmiaColorCompAll_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaColorCompAll_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll);

        // IIIRmiaColorCompResult* iiaaadjRmiaColorCompAll_Result(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaColorCompAll_Result(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, int index);

        // void iiaaadjReleaseRmiaColorCompAll(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll** phRmiaColorCompAll);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaColorCompAll(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll);

        #endregion

        #region Black Correction
        // IIRmiaBlackCorrectParam
        // IIIRmiaBlackCorrectParam* iiaaadjCreateRmiaBlackCorrectParam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaBlackCorrectParam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaBlackCorrectParam_SetBlackCorrectSettingParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrectParam* phRmiaBlackCorrectParam, RmiaBlackCorrectSettingParam* pBlackCorrectSettingParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrectParam_SetBlackCorrectSettingParam(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrectParam, ref RmiaBlackCorrectSettingParam pBlackCorrectSettingParam);

        // void iiaaadjRmiaBlackCorrectParam_SetProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrectParam* phRmiaBlackCorrectParam, IIIRmiaProjectorLayout* pIProjecorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrectParam_SetProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrectParam, IntPtr pIProjecorLayout);

        // void iiaaadjRmiaBlackCorrectParam_SetCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrectParam* phRmiaBlackCorrectParam, IIIRmiaCameraLayout* pICameraLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrectParam_SetCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrectParam, IntPtr pICameraLayout);

        // void iiaaadjRmiaBlackCorrectParam_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrectParam* phRmiaBlackCorrectParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrectParam_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrectParam);

        // void iiaaadjReleaseRmiaBlackCorrectParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrectParam** phRmiaBlackCorrectParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaBlackCorrectParam(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrectParam);

        // IIRmiaBlackCorrect
        // IIIRmiaBlackCorrect* iiaaadjCreateRmiaBlackCorrect(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaBlackCorrect(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaBlackCorrect_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect* phRmiaBlackCorrect, IIIRmiaBlackCorrectParam* pIBCParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrect_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect, IntPtr pIBCParam);

        // void iiaaadjRmiaBlackCorrect_SetBlackCorrectLoadImageCallBack(IIIAutoAdjust* iAutoAdjustLib, IIIRmiaBlackCorrect* iIRmiaBlackCorrect, OnBlackCorrectLoadImageCallBack Callback);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrect_SetBlackCorrectLoadImageCallBack(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect, OnBlackCorrectLoadImageCallBack Callback);

        // long iiaaadjRmiaBlackCorrect_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect* phRmiaBlackCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaBlackCorrect_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect);


        // int iiaaadjRmiaBlackCorrect_GetLastInnerError(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect* phRmiaBlackCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaBlackCorrect_GetLastInnerError(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect);

        // void iiaaadjRmiaBlackCorrect_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect* phRmiaBlackCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaBlackCorrect_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect);

        // long iiaaadjRmiaBlackCorrect_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect* phRmiaBlackCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaBlackCorrect_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect);

        // IIIRmiaLookUpTableList* iiaaadjRmiaBlackCorrect_Result(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect* phRmiaBlackCorrect, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaBlackCorrect_Result(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect, int index);

        // void iiaaadjReleaseRmiaBlackCorrect(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackCorrect** phRmiaBlackCorrect);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaBlackCorrect(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackCorrect); 
        #endregion

        #region Auto Focus
        // IIRmiaAutoFocus
        // IIIRmiaAutoFocus* iiaaadjCreateRmiaAutoFocus(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaAutoFocus(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaAutoFocus_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoFocus_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus);

        // void iiaaadjRmiaAutoFocus_SetAutoFocusParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus, RmiaAutoFocusParam* pAutoFocusParam, IIIDevice* phDevice);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoFocus_SetAutoFocusParam(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus, RmiaAutoFocusParam pAutoFocusParam, IntPtr phDevice);

        // void iiaaadjRmiaAutoFocus_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoFocus_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus);

        // long iiaaadjRmiaAutoFocus_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaAutoFocus_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus);


        // void iiaaadjRmiaAutoFocus_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoFocus_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus);

        // long iiaaadjRmiaAutoFocus_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaAutoFocus_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus);

        // double iiaaadjRmiaAutoFocus_Result(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus* phRmiaAutoFocus, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double iiaaadjRmiaAutoFocus_Result(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus, int index);

        // void iiaaadjReleaseRmiaAutoFocus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoFocus** phRmiaAutoFocus);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaAutoFocus(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoFocus);


        // void iiaaadjAutoFocusTargetAreaAutoSetting(IIIAutoAdjust* phAutoAdjustLib, const char* wkFolderPath, IIIRmiaProjectorLayout* pIRmiaProjectorLayout, IIIRmiaCameraLayout* pIRmiaCameraLayout, void* areaInfo, int inputCount, int* areaCount);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjAutoFocusTargetAreaAutoSetting(IntPtr phAutoAdjustLib, string wkFolderPath, IntPtr pIRmiaProjectorLayout, IntPtr pIRmiaCameraLayout, [Out, MarshalAs(UnmanagedType.LPArray)] IIAAutoFocusTargetAreaInfo[] areaInfo, int inputCount, ref int areaCount);

        // void iiaaadjAutoFocusExecute(IIIAutoAdjust* phAutoAdjustLib, IImgProvider* pIImgProvider, void* afParams, int paramCount);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjAutoFocusExecute(IntPtr phAutoAdjustLib, IntPtr pIImgProvider, [In, MarshalAs(UnmanagedType.LPArray)] IIAAutoFocusParam[] afParams, int paramCount);

        // void iiaaadjAutoFocusCancel(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjAutoFocusCancel(IntPtr phAutoAdjustLib);
        #endregion

        #region Auto Exposure
        // IIRmiaAutoExposure
        // IIIRmiaAutoExposure* iiaaadjCreateRmiaAutoExposure_Aravis(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaAutoExposure_Aravis(IntPtr phAutoAdjustLib);

        // IIIRmiaAutoExposure* iiaaadjCreateRmiaAutoExposure_Nikon(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaAutoExposure_Nikon(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaAutoExposure_ExecuteAutoExposure(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoExposure* phRmiaAutoExposure, RmiaAutoExposureParam* pAutoExposureParam, IIICamera* pICamara);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoExposure_ExecuteAutoExposure(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoExposure, RmiaAutoExposureParam pAutoExposureParam, IntPtr pICamara);

        // DWORD iiaaadjRmiaAutoExposure_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoExposure* phRmiaAutoExposure);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjRmiaAutoExposure_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoExposure);

        // void iiaaadjRmiaAutoExposure_StopAutoExposure(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoExposure* phRmiaAutoExposure);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoExposure_StopAutoExposure(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoExposure);

        // DWORD iiaaadjRmiaAutoExposure_GetLastError(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoExposure* phRmiaAutoExposure);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjRmiaAutoExposure_GetLastError(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoExposure);

        // void iiaaadjReleaseRmiaAutoExposure(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoExposure** phRmiaAutoExposure);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaAutoExposure(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoExposure);
        #endregion

        #region Focus Scorer
        // IIRmiaFocusScorer
        // IIIRmiaFocusScorer* iiaaadjCreateFocusScorer(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateFocusScorer(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaFocusScorer_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaFocusScorer_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer);

        // void iiaaadjRmiaFocusScorer_SetAutoFocusParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer, RmiaAutoFocusParam* pAutoFocusParam, IIIDevice* phDevice);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaFocusScorer_SetAutoFocusParam(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer, RmiaAutoFocusParam pAutoFocusParam, IntPtr phDevice);

        // void iiaaadjRmiaFocusScorer_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaFocusScorer_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer);

        // long iiaaadjRmiaFocusScorer_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaFocusScorer_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer);

        // void iiaaadjRmiaFocusScorer_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaFocusScorer_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer);

        // long iiaaadjRmiaFocusScorer_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaFocusScorer_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer);

        // double iiaaadjRmiaFocusScorer_Result(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer* phRmiaFocusScorer, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double iiaaadjRmiaFocusScorer_Result(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer, int index);

        // void iiaaadjReleaseRmiaFocusScorer(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaFocusScorer** phRmiaFocusScorer);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaFocusScorer(IntPtr phAutoAdjustLib, IntPtr phRmiaFocusScorer);
        #endregion

        #region Color Match Checker
        // IIRmiaColorMatchChecker
        // IIIRmiaColorMatchChecker* iiaaadjCreateColorMatchChecker(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateColorMatchChecker(IntPtr phAutoAdjustLib);

        // void iiaaadjColorMatchChecker_StartColorMatch(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjColorMatchChecker_StartColorMatch(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker, IntPtr phRmiaColorAdjusterParam);

        // DWORD iiaaadjColorMatchChecker_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjColorMatchChecker_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker);

        // void iiaaadjColorMatchChecker_StopColorMatch(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjColorMatchChecker_StopColorMatch(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker);

        // long iiaaadjColorMatchChecker_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjColorMatchChecker_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker);

        // IIIRmiaGeoColorInfo* iiaaadjColorMatchChecker_GetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjColorMatchChecker_GetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker, int index);

        // DWORD iiaaadjColorMatchChecker_GetColorIndex(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker, IIIRmiaGeoColorInfo* phRmiaGeoColorInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjColorMatchChecker_GetColorIndex(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker, IntPtr phRmiaGeoColorInfo);

        // DWORD iiaaadjColorMatchChecker_GetRetCode(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker* phRmiaColorMatchChecker, IIIRmiaGeoColorInfo* phRmiaGeoColorInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjColorMatchChecker_GetRetCode(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker, IntPtr phRmiaGeoColorInfo);

        // void iiaaadjReleaseColorMatchChecker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorMatchChecker** phRmiaColorMatchChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseColorMatchChecker(IntPtr phAutoAdjustLib, IntPtr phRmiaColorMatchChecker);
        #endregion

        #region White Balance Checker
        // IIRmiaWhiteBalanceChecker
        // IIIRmiaWhiteBalanceChecker* iiaaadjCreateWhiteBalanceChecker(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateWhiteBalanceChecker(IntPtr phAutoAdjustLib);

        // void iiaaadjWhiteBalanceChecker_StartColorMatch(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjWhiteBalanceChecker_StartColorMatch(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, IntPtr phRmiaColorAdjusterParam);

        // DWORD iiaaadjWhiteBalanceChecker_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjWhiteBalanceChecker_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker);

        // void iiaaadjWhiteBalanceChecker_StopColorMatch(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjWhiteBalanceChecker_StopColorMatch(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker);

        // long iiaaadjWhiteBalanceChecker_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjWhiteBalanceChecker_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker);

        // IIRmiaGeoColorInfo* iiaaadjWhiteBalanceChecker_GetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjWhiteBalanceChecker_GetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, int index);

        // DWORD iiaaadjWhiteBalanceChecker_GetColorIndex(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker, IIIRmiaGeoColorInfo* phRmiaGeoColorInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjWhiteBalanceChecker_GetColorIndex(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, IntPtr phRmiaGeoColorInfo);

        // DWORD iiaaadjWhiteBalanceChecker_GetRetCode(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker* phRmiaWhiteBalanceChecker, IIIRmiaGeoColorInfo* phRmiaGeoColorInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjWhiteBalanceChecker_GetRetCode(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, IntPtr phRmiaGeoColorInfo);
        // void iiaaadjReleaseWhiteBalanceChecker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaWhiteBalanceChecker** phRmiaWhiteBalanceChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseWhiteBalanceChecker(IntPtr phAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker);
        #endregion

        #region Black Level Checker
        // IIRmiaBlackLevelChecker
        // IIIRmiaBlackLevelChecker* iiaaadjCreateBlackLevelChecker(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateBlackLevelChecker(IntPtr phAutoAdjustLib);

        // void iiaaadjBlackLevelChecker_StartBlackLevelChecker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker* phRmiaBlackLevelChecker, IIIRmiaColorAdjusterParam* phRmiaColorAdjusterParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjBlackLevelChecker_StartBlackLevelChecker(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker, IntPtr phRmiaColorAdjusterParam);

        // DWORD iiaaadjBlackLevelChecker_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker* phRmiaBlackLevelChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjBlackLevelChecker_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker);

        // void iiaaadjBlackLevelChecker_StopBlackLevelChecker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker* phRmiaBlackLevelChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjBlackLevelChecker_StopBlackLevelChecker(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker);

        // long iiaaadjBlackLevelChecker_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker* phRmiaBlackLevelChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjBlackLevelChecker_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker);

        // IIRmiaGeoColorInfo* iiaaadjBlackLevelChecker_GetResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker* phRmiaBlackLevelChecker, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjBlackLevelChecker_GetResult(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker, int index);

        // DWORD iiaaadjBlackLevelChecker_GetRetCode(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker* phRmiaBlackLevelChecker, IIIRmiaGeoColorInfo* phRmiaGeoColorInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiaaadjBlackLevelChecker_GetRetCode(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker, IntPtr phRmiaGeoColorInfo);

        // void iiaaadjReleaseBlackLevelChecker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaBlackLevelChecker** phRmiaBlackLevelChecker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseBlackLevelChecker(IntPtr phAutoAdjustLib, IntPtr phRmiaBlackLevelChecker); 
        #endregion

        #region NPU Mark Detection API Wrapper
        // IIRmiaDMInitInfo
        // IIIRmiaDMInitInfo* iiaaadjCreateRmiaDMInitInfo(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaDMInitInfo(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseRmiaDMInitInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo** phRmiaDMInitInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaDMInitInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo);

        // void iiaaadjRmiaDMInitInfo_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, long CamID, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, int CamID, string pszName);

        /// <summary>
        /// Overload that accepts the camera ID as a 64-bit long and narrows it to the int the
        /// extern declares. An int argument picks the extern, because an exact match beats the
        /// implicit int-to-long conversion; a long argument picks this method.
        /// iiaaadjRmiaDMInitInfo_GetNameInfo returns the camera ID through a ref long, so a value
        /// read there can be passed back here without a cast at the call site. pszName is forwarded
        /// unchanged and marshaled by the extern as an ANSI C string, the DllImport default for
        /// string.
        /// </summary>
        private static void iiaaadjRmiaDMInitInfo_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, long CamID, string pszName)
        {
            // In the default unchecked context, the explicit (int) cast keeps only the low 32
            // bits. 5L stays 5 and -1L stays -1, but 4294967301L (2^32 + 5) becomes 5 and
            // 2147483648L becomes -2147483648. If the project is compiled with checked arithmetic,
            // those same out-of-range values throw OverflowException here instead of reaching the
            // native library.
            iiaaadjRmiaDMInitInfo_Initialize(phAutoAdjustLib, phRmiaDMInitInfo, (int)CamID, pszName);
        }

        // void iiaaadjRmiaDMInitInfo_GetNameInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, long* CamID, LPSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetNameInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref long CamID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        // void iiaaadjRmiaDMInitInfo_SetDetectMarkInitParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, RmiaDMInitParam* pParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_SetDetectMarkInitParam(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaDMInitParam pParam);

        // void iiaaadjRmiaDMInitInfo_GetDetectMarkInitParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, RmiaDMInitParam* pParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetDetectMarkInitParam(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaDMInitParam pParam);

        // void iiaaadjRmiaDMInitInfo_AddExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, RmiaRect* pExclusinArea);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_AddExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref  RmiaRect pExclusinArea);

        // void iiaaadjRmiaDMInitInfo_GetExclusinAreaNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, DWORD* pdwExAreaNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetExclusinAreaNum(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref uint pdwExAreaNum);

        // void iiaaadjRmiaDMInitInfo_GetExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, DWORD dwIdx, RmiaRect* pExclusinArea);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, uint dwIdx, ref RmiaRect pExclusinArea);

        // void iiaaadjRmiaDMInitInfo_AddPreExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, ref RmiaRect pExclusinArea);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_AddPreExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref  RmiaRect pExclusinArea);

        // void iiaaadjRmiaDMInitInfo_GetPreExclusinAreaNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, ref DWORD pdwExAreaNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetPreExclusinAreaNum(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref uint pdwExAreaNum);

        // void iiaaadjRmiaDMInitInfo_GetPreExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, DWORD dwIdx, ref RmiaRect pExclusinArea);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetPreExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, uint dwIdx, ref RmiaRect pExclusinArea);

        // void iiaaadjRmiaDMInitInfo_AddLedInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, RmiaLedInfo* pLedInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_AddLedInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaLedInfo pLedInfo);

        // void iiaaadjRmiaDMInitInfo_GetLedInfoNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, ref DWORD pdwLedInfoNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetLedInfoNum(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref uint pdwLedInfoNum);

        // void iiaaadjRmiaDMInitInfo_GetLedInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, DWORD dwIdx, ref RmiaLedInfo pLedInfo);
         [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_GetLedInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, uint dwIdx, ref RmiaLedInfo pLedInfo);

        // void iiaaadjRmiaDMInitInfo_DeSerializeMarkInit(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_DeSerializeMarkInit(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo,[MarshalAs(UnmanagedType.LPStr)] string  pbFileData,[MarshalAs(UnmanagedType.U4)] uint  dwDataSize);

        // void iiaaadjRmiaDMInitInfo_SerializeMarkInit(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_SerializeMarkInit(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, IntPtr pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize,[MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);

        // void iiaaadjRmiaDMInitInfo_DeSerializeExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_DeSerializeExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo,[MarshalAs(UnmanagedType.LPStr)] string pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize);

        // void iiaaadjRmiaDMInitInfo_SerializeExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_SerializeExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, IntPtr pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize, [MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);

        // void iiaaadjRmiaDMInitInfo_DeSerializePreExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_DeSerializePreExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, [MarshalAs(UnmanagedType.LPStr)] string pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize);
 
        // void iiaaadjRmiaDMInitInfo_SerializePreExclusinArea(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_SerializePreExclusinArea(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo, IntPtr pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize, [MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);

        // void iiaaadjRmiaDMInitInfo_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDMInitInfo* phRmiaDMInitInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaDMInitInfo_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaDMInitInfo);

        // IIRmiaDetectMark
        // IIIRmiaDetectMark* iiaaadjCreateDetectMark(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateDetectMark(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark** phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_Initialize(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_SetParams(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark, IIIRmiaDMInitInfo* phIDectMarkParam, LPCSTR pszWorkDir);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_SetParams(IntPtr phAutoAdjustLib, IntPtr phDetectMark, IntPtr phIDectMarkParam, string pszWorkDir);

        // void iiaaadjDetectMark_StartInitialDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_StartInitialDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_StartRecalibDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_StartRecalibDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMark, IntPtr phIInitialImage);

        // long iiaaadjDetectMark_GetDetectMarkStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMark_GetDetectMarkStatus(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_StopDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_StopDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_Finalize(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // IIIRmiaMarkerInfo* iiaaadjDetectMark_GetInitialMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMark_GetInitialMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // IIIPanaVideoFrame* iiaaadjDetectMark_GetInitialImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMark_GetInitialImage(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // DWORD iiaaadjDetectMark_GetInitialMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMark_GetInitialMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_GetInitialMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark, DWORD idx, ref RmiaPosition2D marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_GetInitialMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaPosition2D marker);

        // IIIRmiaMarkerInfo* iiaaadjDetectMark_GetRecalibMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMark_GetRecalibMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // DWORD iiaaadjDetectMark_GetRecalibMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMark_GetRecalibMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMark_GetRecalibMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark, DWORD idx, ref RmiaPosition2D marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMark_GetRecalibMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaPosition2D marker);

        // IIIPanaVideoFrame* iiaaadjDetectMark_GetRecalibImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMark* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMark_GetRecalibImage(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // IIRmiaDetectMarkOnlyImages
        // IIIRmiaDetectMarkOnlyImages* iiaaadjCreateDetectMarkOnlyImages(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateDetectMarkOnlyImages(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseDetectMarkOnlyImages(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages** phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseDetectMarkOnlyImages(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_Initialize(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_SetParams(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages, IIIRmiaDMInitInfo* phIDectMarkParam, LPCSTR pszWorkDir);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_SetParams(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages, IntPtr phIDectMarkParam, string pszWorkDir);

        // void iiaaadjDetectMarkOnlyImages_StartInitialDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_StartInitialDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_StartRecalibDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_StartRecalibDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages, IntPtr phIInitialImage);

        // void iiaaadjDetectMarkOnlyImages_SendCaptureImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages, DWORD dwImgType, IIIPanaVideoFrame* phIVideoFrame);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_SendCaptureImage(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint dwImgType, IntPtr phIVideoFrame);

        // long iiaaadjDetectMarkOnlyImages_GetDetectMarkStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkOnlyImages_GetDetectMarkStatus(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_StopDetectMark(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_StopDetectMark(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_Finalize(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);


        // IIIRmiaMarkerInfo* iiaaadjDetectMarkOnlyImages_GetInitialMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkOnlyImages_GetInitialMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // IIIPanaVideoFrame* iiaaadjDetectMarkOnlyImages_GetInitialImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkOnlyImages_GetInitialImage(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);


        // DWORD iiaaadjDetectMarkOnlyImages_GetInitialMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkOnlyImages_GetInitialMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_GetInitialMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages, DWORD idx, ref RmiaPosition2D marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_GetInitialMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint idx, ref RmiaPosition2D marker);

        // IIIRmiaMarkerInfo* iiaaadjDetectMarkOnlyImages_GetRecalibMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkOnlyImages_GetRecalibMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // DWORD iiaaadjDetectMarkOnlyImages_GetRecalibMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkOnlyImages_GetRecalibMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // void iiaaadjDetectMarkOnlyImages_GetRecalibMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages, DWORD idx, ref RmiaPosition2D marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkOnlyImages_GetRecalibMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint idx, ref RmiaPosition2D marker);

        // IIIPanaVideoFrame* iiaaadjDetectMarkOnlyImages_GetRecalibImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkOnlyImages* phDetectMarkOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkOnlyImages_GetRecalibImage(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages);

        // IIIRmiaDetectMarkLed
        // IIIRmiaDetectMarkLed* iiaaadjCreateDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateDetectMarkLed(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed** phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // void iiaaadjDetectMarkLed_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_Initialize(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // void iiaaadjDetectMarkLed_SetParams(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed, IIIRmiaDMInitInfo* phIDectMarkParam, IIIRmiaHubLed* phILedHub, LPCSTR pszWorkDir);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_SetParams(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed, IntPtr phIDectMarkParam, IntPtr phILedHub, string pszWorkDir);

        // void iiaaadjDetectMarkLed_StartInitialDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_StartInitialDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // void iiaaadjDetectMarkLed_StartRecalibDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed, LedMark* phLedMark, DWORD dwNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_StartRecalibDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed, [In, MarshalAs(UnmanagedType.LPArray)] RmiaLedMark[] phLedMark, uint dwNum);

        // long iiaaadjDetectMarkLed_GetDetectMarkLedStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkLed_GetDetectMarkLedStatus(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);  

        // void iiaaadjDetectMarkLed_StopDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_StopDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // void iiaaadjDetectMarkLed_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_Finalize(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);


        // IIIRmiaMarkerInfo* iiaaadjDetectMarkLed_GetInitialMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLed_GetInitialMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // IIIRmiaLedMarkerInfo* iiaaadjDetectMarkLed_GetInitialLedMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLed_GetInitialLedMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // DWORD iiaaadjDetectMarkLed_GetInitialLedMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkLed_GetInitialLedMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMarkLed_GetInitialLedMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMark, DWORD idx, ref RmiaLedMark marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_GetInitialLedMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker);

        // IIIRmiaMarkerInfo* iiaaadjDetectMarkLed_GetRecalibMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLed_GetRecalibMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // IIIRmiaLedMarkerInfo* iiaaadjDetectMarkLed_GetRecalibLedMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMarkLed);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLed_GetRecalibLedMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLed);

        // DWORD iiaaadjDetectMarkLed_GetRecalibLedMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkLed_GetRecalibLedMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMarkLed_GetRecalibLedMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLed* phDetectMark, DWORD idx, ref RmiaLedMark marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLed_GetRecalibLedMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker);



        // IIRmiaDetectMarkLedOnlyImages
        // IIIRmiaDetectMarkLedOnlyImages* iiaaadjCreateDetectMarkLedOnlyImages(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateDetectMarkLedOnlyImages(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseDetectMarkLedOnlyImages(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages** phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseDetectMarkLedOnlyImages(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // void iiaaadjDetectMarkLedOnlyImages_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_Initialize(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // void iiaaadjDetectMarkLedOnlyImages_SetParams(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages, IIIRmiaDMInitInfo* phIDectMarkParam, LPCSTR pszWorkDir);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_SetParams(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages, IntPtr phIDectMarkParam, string pszWorkDir);

        // void iiaaadjDetectMarkLedOnlyImages_StartInitialDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_StartInitialDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // void iiaaadjDetectMarkLedOnlyImages_StartRecalibDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages, RmiaLedMark* phLedMark, DWORD dwNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_StartRecalibDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages, [In, MarshalAs(UnmanagedType.LPArray)] RmiaLedMark[] phLedMark, uint dwNum);

        // void iiaaadjDetectMarkLedOnlyImages_SendCaptureImage(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkOnlyImages, DWORD dwImgType, long lLedPinIdx, IIIPanaVideoFrame* phIVideoFrame);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_SendCaptureImage(IntPtr phAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint dwImgType, int lLedPinIdx, IntPtr phIVideoFrame);

        // long iiaaadjDetectMarkLedOnlyImages_GetDetectMarkLedStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkLedOnlyImages_GetDetectMarkLedStatus(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // void iiaaadjDetectMarkLedOnlyImages_StopDetectMarkLed(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_StopDetectMarkLed(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // void iiaaadjDetectMarkLedOnlyImages_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_Finalize(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);


        // IIIRmiaMarkerInfo* iiaaadjDetectMarkLedOnlyImages_GetInitialMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLedOnlyImages_GetInitialMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // IIRmiaLedMarkerInfo* iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // DWORD iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarkerNum (IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMark, DWORD idx, ref RmiaLedMark marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker);

        // IIIRmiaMarkerInfo* iiaaadjDetectMarkLedOnlyImages_GetRecalibMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLedOnlyImages_GetRecalibMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // IIIRmiaLedMarkerInfo* iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMarkLedOnlyImages);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages);

        // DWORD iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMark);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarkerNum(IntPtr phAutoAdjustLib, IntPtr phDetectMark);

        // void iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaDetectMarkLedOnlyImages* phDetectMark, DWORD idx, ref RmiaLedMark marker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarker(IntPtr phAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker);

        #endregion

        #region Geometry Auto Calibration API Wrapper
        // IIRmiaGeoAutoCalib
        // IIIRmiaGeoAutoCalib* iiaaadjCreateRmiaGeoAutoCalib(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaGeoAutoCalib(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaGeoAutoCalib_StartAutoCalibInitial(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib, IIIRmiaGeoCorrectParam* pIRmiaGeoCorrectParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalib_StartAutoCalibInitial(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib, IntPtr pIRmiaGeoCorrectParam);

        // void iiaaadjRmiaGeoAutoCalib_StartAutoCalibRecalib(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib, IIIRmiaGeoCorrectParam* pIRmiaGeoCorrectParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalib_StartAutoCalibRecalib(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib, IntPtr pIRmiaGeoCorrectParam);

        // long iiaaadjRmiaGeoAutoCalib_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaGeoAutoCalib_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        // void iiaaadjRmiaGeoAutoCalib_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalib_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        // long iiaaadjRmiaGeoAutoCalib_GetInitialResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaGeoAutoCalib_GetInitialResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        // long iiaaadjRmiaGeoAutoCalib_GetRecalibResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaGeoAutoCalib_GetRecalibResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        // IIIRmiaGeoAutoCalibInfo* iiaaadjRmiaGeoAutoCalib_GetInitialPJResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoAutoCalib_GetInitialPJResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib, int index);

        // IIIRmiaGeoAutoCalibInfo* iiaaadjRmiaGeoAutoCalib_GetInitialResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoAutoCalib_GetInitialResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        // IIIRmiaGeoAutoCalibInfo* iiaaadjRmiaGeoAutoCalib_GetRecalibPjResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoAutoCalib_GetRecalibPjResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib, int index);

        // IIIRmiaGeoAutoCalibInfo* iiaaadjRmiaGeoAutoCalib_GetRecalibPTLPjResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib, long index);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoAutoCalib_GetRecalibPTLPjResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib, int index);

        // IIIRmiaGeoAutoCalibInfo* iiaaadjRmiaGeoAutoCalib_GetRecalibResult(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib* phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaGeoAutoCalib_GetRecalibResult(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        // void iiaaadjReleaseRmiaGeoAutoCalib(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalib** phRmiaGeoAutoCalib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaGeoAutoCalib(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalib);

        #endregion

        #region Supporting Class
        // IIRmiaMarkerInfo
        // IIIRmiaMarkerInfo* iiaaadjCreateRmiaMarkerInfo(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaMarkerInfo(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseRmiaMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo** phRmiaMarkerInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo);


        // void iiaaadjRmiaMarkerInfo_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo, string pszName);

        // void iiaaadjRmiaMarkerInfo_GetNameInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, LSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_GetNameInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        // void iiaaadjRmiaMarkerInfo_AddMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, RmiaPosition2D* pMarker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_AddMarker(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo, ref RmiaPosition2D pMarker);

        /// <summary>
        /// By-value overload for handing one RmiaPosition2D marker to an RmiaMarkerInfo handle;
        /// each call passes exactly one marker. The count later reported by
        /// iiaaadjRmiaMarkerInfo_GetMarkerNum and the positions read with
        /// iiaaadjRmiaMarkerInfo_GetMarker come from the native object, not from this copy.
        /// Changing the caller's struct after this call therefore has no effect on what was sent.
        /// </summary>
        private static void iiaaadjRmiaMarkerInfo_AddMarker(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo, RmiaPosition2D pMarker)
        {
            // ref here targets the extern overload. The struct copy lives in this method's
            // parameter, so the pointer the native code receives stops being valid once this call
            // returns.
            iiaaadjRmiaMarkerInfo_AddMarker(phAutoAdjustLib, phRmiaMarkerInfo, ref pMarker);
        }

        // void iiaaadjRmiaMarkerInfo_GetMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, DWORD* pdwMarkerNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_GetMarkerNum(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo,  ref uint pdwMarkerNum);

        // void iiaaadjRmiaMarkerInfo_GetMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, DWORD dwIdx, RmiaPosition2D* pMarker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_GetMarker(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo, uint dwIdx, ref RmiaPosition2D pMarker);

        // void iiaaadjRmiaMarkerInfo_DeSerialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_DeSerialize(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo,[MarshalAs(UnmanagedType.LPStr)] string pbFileData,[MarshalAs(UnmanagedType.U4)] uint dwDataSize);


        // void iiaaadjRmiaMarkerInfo_Serialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_Serialize(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize, [MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);


        // void iiaaadjRmiaMarkerInfo_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaMarkerInfo* phRmiaMarkerInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaMarkerInfo_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaMarkerInfo);


        // IIIRmiaLedMarkerInfo
        // IIIRmiaLedMarkerInfo* iiaaadjCreateRmiaLedMarkerInfo(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaLedMarkerInfo(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseRmiaLedMarkerInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo** phRmiaLedMarkerInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaLedMarkerInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo);

        // void iiaaadjRmiaLedMarkerInfo_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, string pszName);

        // void iiaaadjRmiaLedMarkerInfo_GetNameInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_GetNameInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        // void iiaaadjRmiaLedMarkerInfo_AddMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, RmiaLedMark* pMarker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_AddMarker(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, ref RmiaLedMark pMarker);

        /// <summary>
        /// By-value overload passing one RmiaLedMark to an RmiaLedMarkerInfo handle. The
        /// DetectMarkLed and DetectMarkLedOnlyImages marker getters fill this same struct type by
        /// ref, and their StartRecalib imports take it as an array. A mark read from a detector can
        /// therefore be passed here directly as a value. As with the other by-value wrappers, the
        /// caller's struct is copied on entry.
        /// </summary>
        private static void iiaaadjRmiaLedMarkerInfo_AddMarker(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, RmiaLedMark pMarker)
        {
            // Because the argument carries ref, overload resolution chooses the DllImport rather
            // than this wrapper. The native side receives the address of the copy in pMarker, so
            // the caller's RmiaLedMark is the same after the call as before.
            iiaaadjRmiaLedMarkerInfo_AddMarker(phAutoAdjustLib, phRmiaLedMarkerInfo, ref pMarker);
        }

        // void iiaaadjRmiaLedMarkerInfo_GetMarkerNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, DWORD* pdwMarkerNum);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_GetMarkerNum(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, ref uint pdwMarkerNum);

        // void iiaaadjRmiaLedMarkerInfo_GetMarker(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, DWORD dwIdx, RmiaLedMark* pMarker);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_GetMarker(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, uint dwIdx, ref RmiaLedMark pMarker);

        // void iiaaadjRmiaLedMarkerInfo_DeSerialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_DeSerialize(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo,[MarshalAs(UnmanagedType.LPStr)] string pbFileData,[MarshalAs(UnmanagedType.U4)] uint dwDataSize);
        
        // void iiaaadjRmiaLedMarkerInfo_Serialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void  iiaaadjRmiaLedMarkerInfo_Serialize(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize, [MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);

        // void iiaaadjRmiaLedMarkerInfo_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaLedMarkerInfo* phRmiaLedMarkerInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaLedMarkerInfo_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaLedMarkerInfo);

        // IIIRmiaGeoAutoCalibInfo
        // IIIRmiaGeoAutoCalibInfo* iiaaadjCreateRmiaGeoAutoCalibInfo(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaGeoAutoCalibInfo(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseRmiaGeoAutoCalibInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo** phRmiaGeoAutoCalibInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaGeoAutoCalibInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo);

        // void iiaaadjRmiaGeoAutoCalibInfo_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, string pszName);

        // void iiaaadjRmiaGeoAutoCalibInfo_GetNameInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, LPSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_GetNameInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        // void iiaaadjRmiaGeoAutoCalibInfo_SetACBasicInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, RmiaACBasicInfo* pBasicInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_SetACBasicInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, ref RmiaACBasicInfo pBasicInfo);

        /// <summary>
        /// By-value overload for setting the basic information of an RmiaGeoAutoCalibInfo handle.
        /// Unlike the camera and projector data setters below, it takes no index, so each call
        /// addresses the info object as a whole rather than one slot.
        /// iiaaadjRmiaGeoAutoCalibInfo_GetACBasicInfo reads the RmiaACBasicInfo back through a ref
        /// parameter, which is the way to see any values the native side holds.
        /// </summary>
        private static void iiaaadjRmiaGeoAutoCalibInfo_SetACBasicInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, RmiaACBasicInfo pBasicInfo)
        {
            // Forwarding the local with ref reaches the extern; leaving ref off would make this
            // method call itself. Only the copy in pBasicInfo is exposed to native code, and only
            // for the length of this call.
            iiaaadjRmiaGeoAutoCalibInfo_SetACBasicInfo(phAutoAdjustLib, phRmiaGeoAutoCalibInfo, ref pBasicInfo);
        }

        // void iiaaadjRmiaGeoAutoCalibInfo_GetACBasicInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, ref RmiaACBasicInfo pBasicInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_GetACBasicInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, ref RmiaACBasicInfo pBasicInfo);


        // void iiaaadjRmiaGeoAutoCalibInfo_SetACCameraData(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, long index, RmiaACCameraData* pCameraData);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_SetACCameraData(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int index, ref RmiaACCameraData pCameraData);

        /// <summary>
        /// By-value overload for storing one RmiaACCameraData at position index in an
        /// RmiaGeoAutoCalibInfo handle. index is an int, matching the 32-bit native long, and is
        /// forwarded unchanged. The getter iiaaadjRmiaGeoAutoCalibInfo_GetACCameraData takes the
        /// same kind of index under the name camIdx, so values written and read with the same
        /// number refer to the same slot as the native side defines it.
        /// </summary>
        private static void iiaaadjRmiaGeoAutoCalibInfo_SetACCameraData(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int index, [In]RmiaACCameraData pCameraData)
        {
            // With ref, this line binds to the DllImport that takes the camera data by pointer,
            // rather than back to this overload. The pointer refers to this method's copy, so the
            // native code never sees or changes the caller's RmiaACCameraData.
            iiaaadjRmiaGeoAutoCalibInfo_SetACCameraData(phAutoAdjustLib, phRmiaGeoAutoCalibInfo, index, ref pCameraData);
        }

        // void iiaaadjRmiaGeoAutoCalibInfo_GetACCameraData(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, long camIdx, ref RmiaACCameraData pCameraData);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_GetACCameraData(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int camIdx, ref RmiaACCameraData pCameraData);

        // void iiaaadjRmiaGeoAutoCalibInfo_SetACProjectorData(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, long index, RmiaACProjectorData* pBasicInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_SetACProjectorData(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int index, ref RmiaACProjectorData pBasicInfo);

        /// <summary>
        /// By-value overload for storing one RmiaACProjectorData at position index in an
        /// RmiaGeoAutoCalibInfo handle; the parameter keeps the name pBasicInfo despite its
        /// projector type. index is forwarded unchanged as a 32-bit int. The matching getter
        /// iiaaadjRmiaGeoAutoCalibInfo_GetACProjectorData takes the same position as pjIdx and
        /// fills a struct by ref.
        /// </summary>
        private static void iiaaadjRmiaGeoAutoCalibInfo_SetACProjectorData(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int index, RmiaACProjectorData pBasicInfo)
        {
            // The ref argument selects the extern overload; without it the call resolves to this
            // method again. The struct reaches native code as a pointer to the local copy, valid
            // only while the call runs.
            iiaaadjRmiaGeoAutoCalibInfo_SetACProjectorData(phAutoAdjustLib, phRmiaGeoAutoCalibInfo, index, ref pBasicInfo);
        }
        
      

        // void iiaaadjRmiaGeoAutoCalibInfo_GetACProjectorData(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, long pjIdx, ref RmiaACProjectorData pBasicInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_GetACProjectorData(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int pjIdx, ref RmiaACProjectorData pBasicInfo);


        // void iiaaadjRmiaGeoAutoCalibInfo_DeSerialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_DeSerialize(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, [MarshalAs(UnmanagedType.LPStr)] string pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize);

        // void iiaaadjRmiaGeoAutoCalibInfo_Serialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_Serialize(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize, [MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);

        // void iiaaadjRmiaGeoAutoCalibInfo_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaGeoAutoCalibInfo* phRmiaGeoAutoCalibInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaGeoAutoCalibInfo_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo);

        // IIRmiaCalibPointTable_
        // IIIRmiaCalibPointTable* iiaaadjCreateRmiaCalibPointTable(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaCalibPointTable(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseRmiaCalibPointTable(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable** phRmiaCalibPointTable);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaCalibPointTable(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable);


        // void iiaaadjRmiaCalibPointTable_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, long CamID, long ProjectorID, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, int CamID, int ProjectorID, string pszName);

        // void iiaaadjRmiaCalibPointTable_GetNameInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, ref long CamID, ref long ProjectorID, LPSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_GetNameInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, ref int CamID, ref int ProjectorID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        // void iiaaadjRmiaCalibPointTable_SetTableSize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, long lTableSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_SetTableSize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, int lTableSize);

        // void iiaaadjRmiaCalibPointTable_GetTableSize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, long* lTableSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_GetTableSize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, ref int lTableSize);

        // void iiaaadjRmiaCalibPointTable_SetLutItem(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, long index, RmiaCalibLUT2D* pLutItem);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_SetLutItem(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, int index, ref RmiaCalibLUT2D pLutItem);

        /// <summary>
        /// By-value overload for writing one RmiaCalibLUT2D entry at index into an
        /// RmiaCalibPointTable handle. The table's size is set separately with
        /// iiaaadjRmiaCalibPointTable_SetTableSize and read with
        /// iiaaadjRmiaCalibPointTable_GetTableSize. Entries are read back one at a time with
        /// iiaaadjRmiaCalibPointTable_GetLutItem, using the same kind of int index. The entry is
        /// copied on entry, so later edits to the caller's struct do not change what was written.
        /// </summary>
        private static void iiaaadjRmiaCalibPointTable_SetLutItem(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, int index, [In]RmiaCalibLUT2D pLutItem)
        {
            // Passing pLutItem with ref is what makes this bind to the DllImport; a call without
            // ref would re-enter this wrapper endlessly. The native function reads the entry
            // through a pointer to the copy held in this method's parameter.
            iiaaadjRmiaCalibPointTable_SetLutItem(phAutoAdjustLib, phRmiaCalibPointTable, index, ref pLutItem);
        }

        // void iiaaadjRmiaCalibPointTable_GetLutItem(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, long idx, ref RmiaCalibLUT2D pCameraData);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_GetLutItem(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, int idx, ref RmiaCalibLUT2D pCameraData);

        // void iiaaadjRmiaCalibPointTable_DeSerialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, LPCSTR pbFileData, DWORD dwDataSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_DeSerialize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, [MarshalAs(UnmanagedType.LPStr)] string pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize);

        // void iiaaadjRmiaCalibPointTable_Serialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable, LPSTR pbFileData, DWORD dwDataSize, DWORD* pdwWriteSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_Serialize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData, [MarshalAs(UnmanagedType.U4)] uint dwDataSize, [MarshalAs(UnmanagedType.U4)] ref uint pdwWriteSize);

        // void iiaaadjRmiaCalibPointTable_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTable* phRmiaCalibPointTable);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTable_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTable);

        // IIIRmiaCalibPointTableList
        // IIIRmiaCalibPointTableList* iiaaadjCreateRmiaCalibPointTableList(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaCalibPointTableList(IntPtr phAutoAdjustLib);

        // void iiaaadjReleaseRmiaCalibPointTableList(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList** phRmiaCalibPointTableList);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaCalibPointTableList(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList);

        // void iiaaadjRmiaCalibPointTableList_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList* phRmiaCalibPointTableList, long ProjectorID, LPCSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTableList_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList, int ProjectorID, string pszName);

        // void iiaaadjRmiaCalibPointTableList_GetNameInfo(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList* phRmiaCalibPointTableList, ref long pProjectorID, LPSTR pszName);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTableList_GetNameInfo(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList, ref int pProjectorID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        // void iiaaadjRmiaCalibPointTableList_AddCpt(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList* phRmiaCalibPointTableList, IIIRmiaCalibPointTable* pICpt);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTableList_AddCpt(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList, IntPtr pICpt);

        // void iiaaadjRmiaCalibPointTableList_GetCptListSize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList* phRmiaCalibPointTableList, DWORD* pdwListSize);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTableList_GetCptListSize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList, ref uint pdwListSize);

        // IIIRmiaCalibPointTable* iiaaadjRmiaCalibPointTableList_GetCpt(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList* phRmiaCalibPointTableList, DWORD dwListIdx);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjRmiaCalibPointTableList_GetCpt(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList, uint dwListIdx);

        // void iiaaadjRmiaCalibPointTableList_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaCalibPointTableList* phRmiaCalibPointTableList);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaCalibPointTableList_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaCalibPointTableList);

        // IIRmiaImageUtility
        // IIIRmiaImageUtility* iiaRmiaImageUtility_CreateRmiaImageUtility(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaRmiaImageUtility_CreateRmiaImageUtility(IntPtr phAutoAdjustLib);

        // IIIRmiaImageUtility* iiaRmiaImageUtility_ReleaseRmiaImageUtility(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaImageUtility* pIRmiaImageUtility);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaRmiaImageUtility_ReleaseRmiaImageUtility(IntPtr phAutoAdjustLib, IntPtr pIRmiaImageUtility);


        //void iiaRmiaImageUtility_RmiaImage_PutImageFile(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaImageUtility* cIRmiaImageUtility, IIIPanaVideoFrame* pIVideoFrame, LPCSTR pszBmpFilePath, long iTargetWidth, long iTargetHeight);
       [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
       private static extern void iiaRmiaImageUtility_RmiaImage_PutImageFile(IntPtr phAutoAdjustLib, IntPtr cIRmiaImageUtility, IntPtr pIVideoFrame, string pszBmpFilePath, int iTargetWidth, int iTargetHeight);
      

        // void iiaRmiaImageUtility_RmiaImage_ResizeVideoFrame(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaImageUtility* cIRmiaImageUtility, IIIPanaVideoFrame* pIVideoFrame, ULONG iTargetWidth, ULONG iTargetHeight, IIIPanaVideoFrame** pReSizeIVideoFrame);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaRmiaImageUtility_RmiaImage_ResizeVideoFrame(IntPtr phAutoAdjustLib, IntPtr cIRmiaImageUtility, IntPtr pIVideoFrame, uint iTargetWidth, uint iTargetHeight, ref IntPtr pReSizeIVideoFrame);

        // IIIPanaVideoFrame* iiaRmiaImageUtility_ReleaseResizeVideoFrame(IIIAutoAdjust* phAutoAdjustLib, IIIPanaVideoFrame* pIVideoFrame);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaRmiaImageUtility_ReleaseResizeVideoFrame(IntPtr phAutoAdjustLib, IntPtr pIVideoFrame);

        #endregion

        #region AutoZoomShift
        // IIRmiaAutoZoomShiftParam
        // IIIRmiaAutoZoomShiftParam* iiaaadjCreateRmiaAutoZoomShiftParam(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaAutoZoomShiftParam(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaAutoZoomShiftParam_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShiftParam* phRmiaAutoZoomShiftParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShiftParam_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam);

        // void iiaaadjRmiaAutoZoomShiftParam_SetParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShiftParam* phRmiaAutoZoomShiftParam, RmiaAutoZoomShiftParam* param);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShiftParam_SetParam(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam, ref RmiaAutoZoomShiftParam param);

        /// <summary>
        /// By-value overload for loading an RmiaAutoZoomShiftParam into an RmiaAutoZoomShiftParam
        /// handle. iiaaadjAutoZoomShiftExecute also takes this struct type by ref, and that import
        /// needs no param handle at all. One filled-in value can therefore feed either the
        /// handle-based path or the direct execute path. The handle itself is of the kind
        /// iiaaadjCreateRmiaAutoZoomShiftParam returns.
        /// </summary>
        private static void iiaaadjRmiaAutoZoomShiftParam_SetParam(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam, [In] RmiaAutoZoomShiftParam param)
        {
            // ref binds this call to the extern overload rather than to the enclosing method. Only
            // the parameter copy is exposed to native code, so the caller's RmiaAutoZoomShiftParam
            // is left exactly as it was when the call returns.
            iiaaadjRmiaAutoZoomShiftParam_SetParam(phAutoAdjustLib, phRmiaAutoZoomShiftParam, ref param);
        }

        // void iiaaadjRmiaAutoZoomShiftParam_SetRmiaCameraLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShiftParam* phRmiaAutoZoomShiftParam, IIIRmiaCameraLayout* pICameraLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShiftParam_SetRmiaCameraLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam, IntPtr pICameraLayout);

        // void iiaaadjRmiaAutoZoomShiftParam_SetRmiaProjectorLayout(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShiftParam* phRmiaAutoZoomShiftParam, IIIRmiaProjectorLayout* pIProjecorLayout);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShiftParam_SetRmiaProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam, IntPtr pIProjecorLayout);

        // void iiaaadjRmiaAutoZoomShiftParam_SetRmiaImageProviders(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShiftParam* phRmiaAutoZoomShiftParam, IImgProvider* pImageProvider);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShiftParam_SetRmiaImageProviders(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam, IntPtr pImageProvider);

        // void iiaaadjReleaseRmiaAutoZoomShiftParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShiftParam** phRmiaAutoZoomShiftParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaAutoZoomShiftParam(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShiftParam);

        // IIRmiaAutoZoomShift
        // IIIRmiaAutoZoomShift* iiaaadjCreateRmiaAutoZoomShift(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaaadjCreateRmiaAutoZoomShift(IntPtr phAutoAdjustLib);

        // void iiaaadjRmiaAutoZoomShift_Initialize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShift_Initialize(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift);

        // void iiaaadjRmiaAutoZoomShift_SetParam(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift, IIIRmiaAutoZoomShiftParam* phRmiaAutoZoomShiftParam);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShift_SetParam(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift, IntPtr phRmiaAutoZoomShiftParam);

        // void iiaaadjRmiaAutoZoomShift_Start(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShift_Start(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift);

        // long iiaaadjRmiaAutoZoomShift_GetStatus(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift, long* errCode);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaAutoZoomShift_GetStatus(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift, ref int errCode);

        // void iiaaadjRmiaAutoZoomShift_Stop(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShift_Stop(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift);

        // void iiaaadjRmiaAutoZoomShift_Finalize(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShift_Finalize(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift);

        // long iiaaadjRmiaAutoZoomShift_GetResultNum(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift* phRmiaAutoZoomShift);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaaadjRmiaAutoZoomShift_GetResultNum(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift);

        // void iiaaadjRmiaAutoZoomShift_Result(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaColorCompAll* phRmiaColorCompAll, long idx, RmiaAutoZoomShiftInfo* azfInfo);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjRmiaAutoZoomShift_Result(IntPtr phAutoAdjustLib, IntPtr phRmiaColorCompAll, int idx, ref RmiaAutoZoomShiftInfo azfInfo);

        // void iiaaadjReleaseRmiaAutoZoomShift(IIIAutoAdjust* phAutoAdjustLib, IIIRmiaAutoZoomShift** phRmiaAutoZoomShift);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjReleaseRmiaAutoZoomShift(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoZoomShift);

        // void iiaaadjAutoZoomShiftExecute(IIIAutoAdjust* phAutoAdjustLib, RmiaAutoZoomShiftParam* azsParam, IIIRmiaCameraLayout* pIRmiaCameraLayout, IIIRmiaProjectorLayout* pIRmiaProjectorLayout, RmiaAutoZoomShiftInfo* pResultArray, int* errorCode);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjAutoZoomShiftExecute(IntPtr phAutoAdjustLib, ref RmiaAutoZoomShiftParam azsParam, IntPtr pIRmiaCameraLayout, IntPtr pIRmiaProjectorLayout, [Out, MarshalAs(UnmanagedType.LPArray)] RmiaAutoZoomShiftInfo[] pResultArray, ref int errorCode);

        // void iiaaadjAutoZoomShiftCancel(IIIAutoAdjust* phAutoAdjustLib);
        [DllImport("IIAAutoAdjust.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaaadjAutoZoomShiftCancel(IntPtr phAutoAdjustLib);

        #endregion
    }

}
