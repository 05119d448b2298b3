/*
 * Binds the camera-virtual library's exported functions through P/Invoke and exposes each as a
 * public instance method that forwards its arguments unchanged. InitLibrary yields the library
 * handle that every other method takes first. CreateRmiaCamera yields the camera handle that the
 * RmiaCamera_* methods and ReleaseRmiaCamera take second. The calls cover initializing a camera,
 * setting and reading its layout and capture range, obtaining its setting and look-up table
 * manager handles, finalizing and releasing it, and ending the library. The class keeps no state
 * of its own, so the caller holds and passes back every handle.
 */
using System;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    /// <summary>
    /// The private extern declarations bind by exact entry-point name to IIACamVirtual.dll with
    /// Cdecl, which must match how the DLL exports them. The DLL is loaded on the first call, so a
    /// missing file or entry point surfaces there as DllNotFoundException or
    /// EntryPointNotFoundException, not when this class is constructed.
    /// </summary>
    public class IIACamVirtualNative
    {
        #region カメラ仮想DLLとの同期dllImport設定

        /// <summary>
        /// カメラ仮想ライブラリ初期化
        /// ポインタの返却
        /// </summary>
        /// <returns>カメラバーチャルライブラリポインタ</returns>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacamv_InitLibrary();

        /// <summary>
        /// カメラ仮想ライブラリ終了
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamv_FinishLibrary(IntPtr phCamVirtualLib);

        /// <summary>
        /// カメラRmiaオブジェクトを生成
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacamvCreateRmiaCamera(IntPtr phCamVirtualLib);

        /// <summary>
        /// カメラRmiaオブジェクト初期化
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvRmiaCamera_Initialize(IntPtr phCamVirtualLib, IntPtr phRmiaCamera);


        /// <summary>
        /// カメラRmiaにカメラ配列情報を設定
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="VerIdx">カメラの配置上下数(1～2)</param>
        /// <param name="HorIdx">カメラの配置左右数(1～3)</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvRmiaCamera_SetLayout(IntPtr phCamVirtualLib, IntPtr phRmiaCamera, int VerIdx, int HorIdx);


        /// <summary>
        /// カメラRmiaにカメラ配列情報を取得
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="verIdx">カメラの配置上下数(1～2)</param>
        /// <param name="horIdx">カメラの配置左右数(1～3)</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvRmiaCamera_GetLayout(IntPtr phCamVirtualLib, IntPtr phRmiaCamera, ref int verIdx, ref int horIdx);


        /// <summary>
        /// カメラRmiaに投影範囲を設定
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="pPjCapRange">投影範囲構造体オブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvRmiaCamera_SetCaptureRange(IntPtr phCamVirtualLib, IntPtr phRmiaCamera, ref RmiaCaptureRange pPjCapRange);


        /// <summary>
        /// カメラRmiaに投影範囲取得
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="pPjCapRange">投影範囲構造体オブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvRmiaCamera_GetCaptureRange(IntPtr phCamVirtualLib, IntPtr phRmiaCamera, ref RmiaCaptureRange pPjCapRange);


        /// <summary>
        /// カメラRmiaをつかってIRmiaCameraSettingManagerを生成
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacamvRmiaCamera_GetCameraSettingManager(IntPtr phCamVirtualLib, IntPtr phRmiaCamera);


        /// <summary>
        /// カメラRmiaをつかってIRmiaLookUpTableManagerを生成
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiacamvRmiaCamera_GetLookUpTableManager(IntPtr phCamVirtualLib, IntPtr phRmiaCamera);


        /// <summary>
        /// カメラRmiaオブジェクトを終了
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvRmiaCamera_Finalize(IntPtr phCamVirtualLib, IntPtr phRmiaCamera);

        /// <summary>
        /// カメラRmiaオブジェクト解放
        /// </summary>
        /// <param name="phCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="phRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        [DllImport("IIACamVirtual.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiacamvReleaseRmiaCamera(IntPtr phCamVirtualLib, IntPtr phRmiaCamera);
        #endregion


        #region カメラ仮想DLLとの同期メソッド

        /// <summary>
        /// カメラ仮想ライブラリ初期化
        /// ポインタの返却
        /// </summary>
        /// <returns>カメラバーチャルライブラリポインタ</returns>
        public IntPtr InitLibrary()
        {
            // The returned handle is the first argument of every other method here, FinishLibrary
            // included. Nothing in this class checks it against IntPtr.Zero.
            return iiacamv_InitLibrary();
        }


        /// <summary>
        /// カメラ仮想ライブラリ終了
        /// </summary>
        /// <param name="pCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        public void FinishLibrary(IntPtr pCamVirtualLib)
        {
            // The handle is passed by value, so the caller's variable still holds the old value
            // afterwards, and nothing here stops it from being passed again.
            iiacamv_FinishLibrary(pCamVirtualLib);
        }

        /// <summary>
        /// カメラRmiaオブジェクトを生成
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        public IntPtr CreateRmiaCamera(IntPtr iCamVirtualLib)
        {
            // The returned handle is the second argument of every RmiaCamera_* method and of
            // ReleaseRmiaCamera.
            return iiacamvCreateRmiaCamera(iCamVirtualLib);
        }


        /// <summary>
        /// カメラRmiaオブジェクト初期化
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        public void RmiaCamera_Initialize(IntPtr iCamVirtualLib, IntPtr iRmiaCamera)
        {
            // Returns nothing, so no success or failure reaches the caller from this step.
            iiacamvRmiaCamera_Initialize(iCamVirtualLib, iRmiaCamera);
        }

        /// <summary>
        /// カメラRmiaにカメラ配列情報を設定
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="iVerIdx">カメラの配置上下数(1～2)</param>
        /// <param name="iHorIdx">カメラの配置左右数(1～3)</param>
        public void RmiaCamera_SetLayout(IntPtr iCamVirtualLib, IntPtr iRmiaCamera, int iVerIdx, int iHorIdx)
        {
            // Both counts go by value with no range check here, so out-of-range values reach the
            // DLL as given. At the largest listed values the layout is 2 × 3, which is six
            // cameras.
            iiacamvRmiaCamera_SetLayout(iCamVirtualLib, iRmiaCamera, iVerIdx, iHorIdx);
        }


        /// <summary>
        /// カメラRmiaにカメラ配列情報を取得
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="verIdx">カメラの配置上下数(1～2)</param>
        /// <param name="horIdx">カメラの配置左右数(1～3)</param>
        public void RmiaCamera_GetLayout(IntPtr iCamVirtualLib, IntPtr iRmiaCamera, ref int verIdx, ref int horIdx)
        {
            // ref lets the DLL write into the caller's variables. Because these are ref rather
            // than out, the variables must be assigned before the call, and their current values
            // are passed in too.
            iiacamvRmiaCamera_GetLayout(iCamVirtualLib, iRmiaCamera, ref verIdx, ref horIdx);
        }


        /// <summary>
        /// カメラRmiaに投影範囲を設定
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="structPjCapRange">投影範囲構造体オブジェクトのポインタ</param>
        public void RmiaCamera_SetCaptureRange(IntPtr iCamVirtualLib, IntPtr iRmiaCamera, ref RmiaCaptureRange structPjCapRange)
        {
            // Although this only sets the range, the struct goes by ref, so the DLL gets the
            // caller's struct rather than a separate copy. Its field layout must match what the
            // DLL expects.
            iiacamvRmiaCamera_SetCaptureRange(iCamVirtualLib, iRmiaCamera, ref structPjCapRange);
        }


        /// <summary>
        /// カメラRmiaに投影範囲取得
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">投影機・カメラRmiaオブジェクトのポインタ</param>
        /// <param name="structPjCapRange">>投影範囲構造体オブジェクトのポインタ</param>
        public void RmiaCamera_GetCaptureRange(IntPtr iCamVirtualLib, IntPtr iRmiaCamera, ref RmiaCaptureRange structPjCapRange)
        {
            // Fills the caller's struct in place, and any field the DLL does not write keeps the
            // value it had before the call.
            iiacamvRmiaCamera_GetCaptureRange(iCamVirtualLib, iRmiaCamera, ref structPjCapRange);
        }


        /// <summary>
        /// カメラRmiaをつかってIRmiaCameraSettingManagerを生成
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        public IntPtr RmiaCamera_GetCameraSettingManager(IntPtr iCamVirtualLib, IntPtr iRmiaCamera)
        {
            // Returns the manager handle as the DLL produces it. This class does not keep or
            // release it, so its lifetime is left to the caller and the DLL.
            return iiacamvRmiaCamera_GetCameraSettingManager(iCamVirtualLib, iRmiaCamera);
        }


        /// <summary>
        /// カメラRmiaをつかってIRmiaLookUpTableManagerを生成
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        public IntPtr RmiaCamera_GetLookUpTableManager(IntPtr iCamVirtualLib, IntPtr iRmiaCamera)
        {
            // As with the setting manager, the returned handle is not tracked here.
            return iiacamvRmiaCamera_GetLookUpTableManager(iCamVirtualLib, iRmiaCamera);
        }


        /// <summary>
        /// カメラRmiaオブジェクトを終了
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        public void RmiaCamera_Finalize(IntPtr iCamVirtualLib, IntPtr iRmiaCamera)
        {
            // Finalize and ReleaseRmiaCamera are separate exports, and this class never calls one
            // from the other, so a caller that needs both makes both calls.
            iiacamvRmiaCamera_Finalize(iCamVirtualLib, iRmiaCamera);
        }

        /// <summary>
        /// カメラRmiaオブジェクト解放
        /// </summary>
        /// <param name="iCamVirtualLib">カメラバーチャルライブラリポインタ</param>
        /// <param name="iRmiaCamera">カメラRmiaオブジェクトのポインタ</param>
        public void ReleaseRmiaCamera(IntPtr iCamVirtualLib, IntPtr iRmiaCamera)
        {
            // The caller's IntPtr still holds the old camera handle after this call, because it
            // was passed by value.
            iiacamvReleaseRmiaCamera(iCamVirtualLib, iRmiaCamera);
        }
        #endregion
    }
}
