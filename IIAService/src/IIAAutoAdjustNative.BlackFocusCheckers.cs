/*
 * Forwards calls from managed code into the auto-adjust library for these features: color
 * compensation, black correction, autofocus, auto exposure, focus scoring, the color-match,
 * white-balance and black-level checkers, and mark-detection setup. Every public method passes its
 * arguments unchanged to an iiaaadj-prefixed method and returns that call's result as is. In most
 * cases that target is named after the wrapper, and iAutoAdjustLib always comes first. Each
 * feature follows one handle life cycle in its method names: Create returns an IntPtr, setters and
 * Start act on it, GetStatus is polled, GetResultNum and Result read outcomes, and Release ends
 * it. These methods keep no state and check no handle, index or call order, so the caller must
 * keep the handles and pass them back to the matching methods.
 */
namespace LorviZa.Service
{
    using System;
    using System.CodeDom;
    using System.Runtime.InteropServices;
    using System.Text;
    using LorviZa.Model;

    public partial class IIAAutoAdjustNative
    {
        /// <summary>
        /// Three handles reach the native side together here: the compensation object, its
        /// parameters and its init info. None of them is compared with IntPtr.Zero first, so a zero
        /// handle goes straight into the inner call.
        /// </summary>
        public void RmiaColorCompAll_SetColorCompParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll, IntPtr iIRmiaColorCompParam, IntPtr iIRmiaColorCompInitInfo)
        {
            iiaaadjRmiaColorCompAll_SetColorCompParam(iAutoAdjustLib, iIRmiaColorCompAll, iIRmiaColorCompParam, iIRmiaColorCompInitInfo);
        }

        /// <summary>
        /// キャリブレーションを開始する
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaColorCompAll"></param>
        /// <param name="iIRmiaColorCompPJInfo"></param>
        public void RmiaColorCompAll_BeginColorComp(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll, IntPtr iIRmiaColorCompPJInfo)
        {
            // Returns no value, so whether calibration actually began can only be seen afterward
            // through RmiaColorCompAll_GetStatus.
            iiaaadjRmiaColorCompAll_BeginColorComp(iAutoAdjustLib, iIRmiaColorCompAll, iIRmiaColorCompPJInfo);
        }

        public void RmiaColorCompAll_CalcColorComp(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll, IntPtr iIRmiaColorCompCalc)
        {
            // The calculation input comes as its own handle, separate from the parameter and
            // projector-info handles, so the caller keeps three handles together for one
            // compensation object.
            iiaaadjRmiaColorCompAll_CalcColorComp(iAutoAdjustLib, iIRmiaColorCompAll, iIRmiaColorCompCalc);
        }

        // 実行有無リセット
        public void RmiaColorCompAll_ResetPJMeasured(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll, IntPtr iIRmiaColorCompPJInfo)
        {
            // Takes the same kind of projector-info handle as RmiaColorCompAll_BeginColorComp, and
            // acts on whatever handle the caller passes in.
            iiaaadjRmiaColorCompAll_ResetPJMeasured(iAutoAdjustLib, iIRmiaColorCompAll, iIRmiaColorCompPJInfo);
        }

        /// <summary>
        /// ステータスの取得（カメラ毎）
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaColorCompAll"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int RmiaColorCompAll_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll, ref int errCode)
        {
            // The status is the return value while errCode is written back through the reference,
            // so both must be read after the call. C# requires errCode to be assigned before it
            // can be passed by ref. Neither value is interpreted here.
            return iiaaadjRmiaColorCompAll_GetStatus(iAutoAdjustLib, iIRmiaColorCompAll, ref errCode);
        }

        /// <summary>
        /// キャリブレーションを停止する。
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaColorCompAll"></param>
        public void RmiaColorCompAll_EndColorComp(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll)
        {
            iiaaadjRmiaColorCompAll_EndColorComp(iAutoAdjustLib, iIRmiaColorCompAll);
        }

        /// <summary>
        /// This is an ordinary public method that takes parameters, not an override of
        /// Object.Finalize. The runtime never calls it, so it runs only when the caller invokes it.
        /// </summary>
        public void RmiaColorCompAll_Finalize(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll)
        {
            iiaaadjRmiaColorCompAll_Finalize(iAutoAdjustLib, iIRmiaColorCompAll);
        }

        public int RmiaColorCompAll_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll)
        {
            // Results are read by count and then by index: the count from this method bounds the
            // index passed to RmiaColorCompAll_Result.
            return iiaaadjRmiaColorCompAll_GetResultNum(iAutoAdjustLib, iIRmiaColorCompAll);
        }

        public IntPtr RmiaColorCompAll_Result(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll, int index)
        {
            // index goes through without any bounds check against RmiaColorCompAll_GetResultNum.
            // The IntPtr is returned raw, and reading what it points to is left to the caller.
            return iiaaadjRmiaColorCompAll_Result(iAutoAdjustLib, iIRmiaColorCompAll, index);
        }

        public void ReleaseRmiaColorCompAll(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll)
        {
            // The handle is passed by value, so the caller's variable still holds the old pointer
            // after this call and must not be used with the other RmiaColorCompAll methods again.
            iiaaadjReleaseRmiaColorCompAll(iAutoAdjustLib, iIRmiaColorCompAll);
        }

        /// <summary>
        /// プロジェクター黒補正パラム
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <returns></returns>
        public IntPtr CreateRmiaBlackCorrectParam(IntPtr iAutoAdjustLib)
        {
            // The handle is returned unchecked. A caller that needs to detect failure has to
            // compare it with IntPtr.Zero itself.
            return iiaaadjCreateRmiaBlackCorrectParam(iAutoAdjustLib);
        }

        /// <summary>
        /// ブラックコレクトのパラム設定
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrectParam"></param>
        /// <param name="pBlackCorrectSettingParam"></param>
        public void RmiaBlackCorrectParam_SetBlackCorrectSettingParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrectParam, ref RmiaBlackCorrectSettingParam pBlackCorrectSettingParam)
        {
            // The setting struct is passed by ref all the way to the inner call, so anything that
            // call writes into it ends up in the caller's variable.
            iiaaadjRmiaBlackCorrectParam_SetBlackCorrectSettingParam(iAutoAdjustLib, iIRmiaBlackCorrectParam, ref pBlackCorrectSettingParam);
        }

        /// <summary>
        /// プロジェクター配置情報設定
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrectParam"></param>
        /// <param name="iIProjecorLayout"></param>
        public void RmiaBlackCorrectParam_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrectParam, IntPtr iIProjecorLayout)
        {
            // Projector layout and camera layout are set by two separate calls on the same param
            // handle, and the layout handles are passed through untouched.
            iiaaadjRmiaBlackCorrectParam_SetProjectorLayout(iAutoAdjustLib, iIRmiaBlackCorrectParam, iIProjecorLayout);
        }

        /// <summary>
        /// カメラ配置情報設定（この設定は2D補正を実施または実施済みであること）
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrectParam"></param>
        /// <param name="iICameraLayout"></param>
        public void RmiaBlackCorrectParam_SetCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrectParam, IntPtr iICameraLayout)
        {
            iiaaadjRmiaBlackCorrectParam_SetCameraLayout(iAutoAdjustLib, iIRmiaBlackCorrectParam, iICameraLayout);
        }

        /// <summary>
        /// RmiaBlackCorrectInfoハンドルの初期化 
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrectParam"></param>
        public void RmiaBlackCorrectParam_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrectParam)
        {
            // Like the setters, this returns nothing, so a failed initialization is not reported
            // through this method.
            iiaaadjRmiaBlackCorrectParam_Initialize(iAutoAdjustLib, iIRmiaBlackCorrectParam);
        }

        /// <summary>
        /// RmiaPJBlackCorrectinfoハンドルの解放
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrectParam"></param>
        public void ReleaseRmiaBlackCorrectParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrectParam)
        {
            iiaaadjReleaseRmiaBlackCorrectParam(iAutoAdjustLib, iIRmiaBlackCorrectParam);
        }

        public IntPtr CreateRmiaBlackCorrect(IntPtr iAutoAdjustLib)
        {
            // This runner handle is separate from the one made by CreateRmiaBlackCorrectParam. The
            // param handle reaches it only as iIBCParam in RmiaBlackCorrect_Start.
            return iiaaadjCreateRmiaBlackCorrect(iAutoAdjustLib);
        }

        public void RmiaBlackCorrect_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect, IntPtr iIBCParam)
        {
            // Returns no value; progress is read through RmiaBlackCorrect_GetStatus, and the
            // detail of a failure through RmiaBlackCorrect_GetLastInnerError.
            iiaaadjRmiaBlackCorrect_Start(iAutoAdjustLib, iIRmiaBlackCorrect, iIBCParam);
        }

        /// <summary>
        /// 黒補正中の撮影画像取り込みコールバック登録
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrect"></param>
        /// <param name="Callback"></param>
        public void RmiaDetectGrid_Start_BlackCorrectLoadImageCallBack(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect, OnBlackCorrectLoadImageCallBack Callback)
        {
            // Only registers Callback on the black-correct handle; nothing is started here. This
            // wrapper keeps no reference to the delegate, so keeping it reachable for as long as
            // it may be invoked is up to the caller.
            iiaaadjRmiaBlackCorrect_SetBlackCorrectLoadImageCallBack(iAutoAdjustLib, iIRmiaBlackCorrect, Callback);
        }

        /// <summary>
        /// RmiaBlackCorrectの実行状態取得
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrect"></param>
        /// <returns></returns>
        public int RmiaBlackCorrect_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect)
        {
            // Status and inner error come from two separate calls here.
            // RmiaColorCompAll_GetStatus, by contrast, returns both at once through its errCode
            // reference.
            return iiaaadjRmiaBlackCorrect_GetStatus(iAutoAdjustLib, iIRmiaBlackCorrect);
        }

        /// <summary>
        /// RmiaBlackCorrectの内部エラー取得
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrect"></param>
        /// <returns></returns>
        public int RmiaBlackCorrect_GetLastInnerError(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect)
        {
            return iiaaadjRmiaBlackCorrect_GetLastInnerError(iAutoAdjustLib, iIRmiaBlackCorrect);
        }

        /// <summary>
        /// RmiaBlackCorrectの中断
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrect"></param>
        public void RmiaBlackCorrect_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect)
        {
            // Stopping goes through its own call and returns nothing; the handle still has to be
            // passed to ReleaseRmiaBlackCorrect afterward.
            iiaaadjRmiaBlackCorrect_Stop(iAutoAdjustLib, iIRmiaBlackCorrect);
        }

        public int RmiaBlackCorrect_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect)
        {
            return iiaaadjRmiaBlackCorrect_GetResultNum(iAutoAdjustLib, iIRmiaBlackCorrect);
        }

        public IntPtr RmiaBlackCorrect_Result(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect, int index)
        {
            // As with the color-compensation results, index is forwarded with no check against
            // RmiaBlackCorrect_GetResultNum, and the returned pointer is handed back raw.
            return iiaaadjRmiaBlackCorrect_Result(iAutoAdjustLib, iIRmiaBlackCorrect, index);
        }

        /// <summary>
        /// RmiaBlackCorrectの解放
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <param name="iIRmiaBlackCorrect"></param>
        public void ReleaseRmiaBlackCorrect(IntPtr iAutoAdjustLib, IntPtr iIRmiaBlackCorrect)
        {
            // The caller's IntPtr is not cleared by this call, since it is passed by value.
            iiaaadjReleaseRmiaBlackCorrect(iAutoAdjustLib, iIRmiaBlackCorrect);
        }

        /// <summary>
        /// オートフォーカス機能生成
        /// </summary>
        /// <param name="iAutoAdjustLib"></param>
        /// <returns></returns>
        public IntPtr CreateRmiaAutoFocus(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaAutoFocus(iAutoAdjustLib);
        }

        /// <summary>
        /// Initialize is a separate step from CreateRmiaAutoFocus, so a freshly created handle has
        /// not been initialized until this is called.
        /// </summary>
        public void RmiaAutoFocus_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus)
        {
            iiaaadjRmiaAutoFocus_Initialize(iAutoAdjustLib, iIRmiaAutoFocus);
        }

        /// <summary>
        /// The autofocus parameter is passed without ref, so the inner call cannot replace the
        /// caller's variable. iIpjDevice ties the run to a projector device handle.
        /// </summary>
        public void RmiaAutoFocus_SetAutoFocusParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus, RmiaAutoFocusParam structpAutoFocusParam, IntPtr iIpjDevice)
        {
            iiaaadjRmiaAutoFocus_SetAutoFocusParam(iAutoAdjustLib, iIRmiaAutoFocus, structpAutoFocusParam, iIpjDevice);
        }

        public void RmiaAutoFocus_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus)
        {
            // Returns no value; progress is polled through RmiaAutoFocus_GetStatus.
            iiaaadjRmiaAutoFocus_Start(iAutoAdjustLib, iIRmiaAutoFocus);
        }

        public int RmiaAutoFocus_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus)
        {
            return iiaaadjRmiaAutoFocus_GetStatus(iAutoAdjustLib, iIRmiaAutoFocus);
        }

        public void RmiaAutoFocus_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus)
        {
            iiaaadjRmiaAutoFocus_Stop(iAutoAdjustLib, iIRmiaAutoFocus);
        }

        public int RmiaAutoFocus_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus)
        {
            return iiaaadjRmiaAutoFocus_GetResultNum(iAutoAdjustLib, iIRmiaAutoFocus);
        }

        /// <summary>
        /// Each result is a plain double per index, unlike the IntPtr results of the
        /// color-compensation and black-correct objects. index is not checked against
        /// RmiaAutoFocus_GetResultNum.
        /// </summary>
        public double RmiaAutoFocus_Result(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus, int index)
        {
            return iiaaadjRmiaAutoFocus_Result(iAutoAdjustLib, iIRmiaAutoFocus, index);
        }

        public void ReleaseRmiaAutoFocus(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoFocus)
        {
            iiaaadjReleaseRmiaAutoFocus(iAutoAdjustLib, iIRmiaAutoFocus);
        }

        /// <summary>
        /// areaInfo is marked Out and marshaled as an LPArray, so the caller must allocate the
        /// array before the call and its elements are filled in place. inputCount is passed
        /// separately because a C-style array pointer carries no length. areaCount comes back
        /// through the reference. wkFolderPath is passed as a plain string.
        /// </summary>
        public void AutoFocusTargetAreaAutoSetting(IntPtr iAutoAdjustLib, string wkFolderPath, IntPtr pIRmiaProjectorLayout,
            IntPtr pIRmiaCameraLayout, [Out][MarshalAs(UnmanagedType.LPArray)] IIAAutoFocusTargetAreaInfo[] areaInfo, int inputCount, ref int areaCount)
        {
            iiaaadjAutoFocusTargetAreaAutoSetting(iAutoAdjustLib, wkFolderPath, pIRmiaProjectorLayout, pIRmiaCameraLayout, areaInfo, inputCount, ref areaCount);
        }

        /// <summary>
        /// afParams is marked In, so its contents are sent to the callee but not copied back into
        /// the managed array. paramCount is passed separately because the array pointer carries no
        /// length, and it is not checked against afParams.Length here.
        /// </summary>
        public void AutoFocusExecute(IntPtr iAutoAdjustLib, IntPtr pIImgProvider, [In][MarshalAs(UnmanagedType.LPArray)] IIAAutoFocusParam[] afParams, int paramCount)
        {
            iiaaadjAutoFocusExecute(iAutoAdjustLib, pIImgProvider, afParams, paramCount);
        }

        /// <summary>
        /// Takes only the library handle, matching AutoFocusExecute, which has no per-run handle
        /// either. RmiaAutoFocus_Stop, by contrast, targets a handle.
        /// </summary>
        public void AutoFocusCancel(IntPtr iAutoAdjustLib)
        {
            iiaaadjAutoFocusCancel(iAutoAdjustLib);
        }

        /// <summary>
        /// Two separate CreateRmiaAutoExposure factories exist, and the handles from both are used
        /// with the same RmiaAutoExposure methods below.
        /// </summary>
        public IntPtr CreateRmiaAutoExposure_Aravis(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaAutoExposure_Aravis(iAutoAdjustLib);
        }

        public IntPtr CreateRmiaAutoExposure_Nikon(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaAutoExposure_Nikon(iAutoAdjustLib);
        }

        /// <summary>
        /// The exposure parameter is passed without ref, alongside a camera handle in pICamara; the
        /// method returns nothing, so the outcome is read through RmiaAutoExposure_GetStatus.
        /// </summary>
        public void RmiaAutoExposure_ExecuteAutoExposure(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoExposure,
            RmiaAutoExposureParam pAutoExposureParam , IntPtr pICamara)
        {
            iiaaadjRmiaAutoExposure_ExecuteAutoExposure(iAutoAdjustLib, iIRmiaAutoExposure, pAutoExposureParam, pICamara);
        }

        /// <summary>
        /// The auto-exposure status and last error are returned as uint, while the autofocus and
        /// black-correct families return int.
        /// </summary>
        public uint RmiaAutoExposure_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoExposure)
        {
            return iiaaadjRmiaAutoExposure_GetStatus(iAutoAdjustLib, iIRmiaAutoExposure);
        }

        public void RmiaAutoExposure_StopAutoExposure(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoExposure)
        {
            // Stopping returns nothing. RmiaAutoExposure_GetLastError is the separate call that
            // reports what failed.
            iiaaadjRmiaAutoExposure_StopAutoExposure(iAutoAdjustLib, iIRmiaAutoExposure);
        }

        public uint RmiaAutoExposure_GetLastError(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoExposure)
        {
            return iiaaadjRmiaAutoExposure_GetLastError(iAutoAdjustLib, iIRmiaAutoExposure);
        }

        public void ReleaseRmiaAutoExposure(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoExposure)
        {
            iiaaadjReleaseRmiaAutoExposure(iAutoAdjustLib, iIRmiaAutoExposure);
        }

        /// <summary>
        /// The focus scorer has the same method set and takes the same RmiaAutoFocusParam type as
        /// the autofocus object. Its handle comes from its own factory, though, and belongs only
        /// with the RmiaFocusScorer methods.
        /// </summary>
        public IntPtr CreateFocusScorer(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateFocusScorer(iAutoAdjustLib);
        }

        public void RmiaFocusScorer_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer)
        {
            iiaaadjRmiaFocusScorer_Initialize(iAutoAdjustLib, iIRmiaFocusScorer);
        }

        public void RmiaFocusScorer_SetAutoFocusParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer, RmiaAutoFocusParam structpAutoFocusParam,
            IntPtr iIpjDevice)
        {
            // As in the autofocus setter, the parameter is passed without ref together with a
            // projector device handle.
            iiaaadjRmiaFocusScorer_SetAutoFocusParam(iAutoAdjustLib, iIRmiaFocusScorer, structpAutoFocusParam, iIpjDevice);
        }

        public void RmiaFocusScorer_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer)
        {
            iiaaadjRmiaFocusScorer_Start(iAutoAdjustLib, iIRmiaFocusScorer);
        }

        public int RmiaFocusScorer_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer)
        {
            return iiaaadjRmiaFocusScorer_GetStatus(iAutoAdjustLib, iIRmiaFocusScorer);
        }

        public void RmiaFocusScorer_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer)
        {
            iiaaadjRmiaFocusScorer_Stop(iAutoAdjustLib, iIRmiaFocusScorer);
        }

        public int RmiaFocusScorer_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer)
        {
            return iiaaadjRmiaFocusScorer_GetResultNum(iAutoAdjustLib, iIRmiaFocusScorer);
        }

        /// <summary>
        /// Returns one double per index, read up to the count from RmiaFocusScorer_GetResultNum.
        /// index is not checked here.
        /// </summary>
        public double RmiaFocusScorer_Result(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer, int index)
        {
            return iiaaadjRmiaFocusScorer_Result(iAutoAdjustLib, iIRmiaFocusScorer, index);
        }

        public void ReleaseRmiaFocusScorer(IntPtr iAutoAdjustLib, IntPtr iIRmiaFocusScorer)
        {
            iiaaadjReleaseRmiaFocusScorer(iAutoAdjustLib, iIRmiaFocusScorer);
        }

        public IntPtr CreateColorMatchChecker(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateColorMatchChecker(iAutoAdjustLib);
        }

        /// <summary>
        /// The color adjuster param handle is the same kind of handle that the white-balance and
        /// black-level checkers take when they start.
        /// </summary>
        public void ColorMatchChecker_StartColorMatch(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker, IntPtr phRmiaColorAdjusterParam)
        {
            iiaaadjColorMatchChecker_StartColorMatch(iAutoAdjustLib, phRmiaColorMatchChecker, phRmiaColorAdjusterParam);
        }

        public uint ColorMatchChecker_GetStatus(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker)
        {
            return iiaaadjColorMatchChecker_GetStatus(iAutoAdjustLib, phRmiaColorMatchChecker);
        }

        public void ColorMatchChecker_StopColorMatch(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker)
        {
            iiaaadjColorMatchChecker_StopColorMatch(iAutoAdjustLib, phRmiaColorMatchChecker);
        }

        public int ColorMatchChecker_GetResultNum(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker)
        {
            return iiaaadjColorMatchChecker_GetResultNum(iAutoAdjustLib, phRmiaColorMatchChecker);
        }

        public IntPtr ColorMatchChecker_GetResult(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker, int index)
        {
            return iiaaadjColorMatchChecker_GetResult(iAutoAdjustLib, phRmiaColorMatchChecker, index);
        }

        /// <summary>
        /// The color index and the return code are both looked up by a geo-color-info handle rather
        /// than by a result index.
        /// </summary>
        public uint ColorMatchChecker_GetColorIndex(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker, IntPtr phRmiaGeoColorInfo)
        {
            return iiaaadjColorMatchChecker_GetColorIndex(iAutoAdjustLib, phRmiaColorMatchChecker, phRmiaGeoColorInfo);
        }

        public uint ColorMatchChecker_GetRetCode(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker, IntPtr phRmiaGeoColorInfo)
        {
            return iiaaadjColorMatchChecker_GetRetCode(iAutoAdjustLib, phRmiaColorMatchChecker, phRmiaGeoColorInfo);
        }

        public void ReleaseColorMatchChecker(IntPtr iAutoAdjustLib, IntPtr phRmiaColorMatchChecker)
        {
            iiaaadjReleaseColorMatchChecker(iAutoAdjustLib, phRmiaColorMatchChecker);
        }

        public IntPtr CreateWhiteBalanceChecker(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateWhiteBalanceChecker(iAutoAdjustLib);
        }

        /// <summary>
        /// Uses the StartColorMatch and StopColorMatch names like the color-match checker, but it
        /// needs its own handle from CreateWhiteBalanceChecker.
        /// </summary>
        public void WhiteBalanceChecker_StartColorMatch(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, IntPtr phRmiaColorAdjusterParam)
        {
            iiaaadjWhiteBalanceChecker_StartColorMatch(iAutoAdjustLib, phRmiaWhiteBalanceChecker, phRmiaColorAdjusterParam);
        }

        public uint WhiteBalanceChecker_GetStatus(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker)
        {
            return iiaaadjWhiteBalanceChecker_GetStatus(iAutoAdjustLib, phRmiaWhiteBalanceChecker);
        }

        public void WhiteBalanceChecker_StopColorMatch(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker)
        {
            iiaaadjWhiteBalanceChecker_StopColorMatch(iAutoAdjustLib, phRmiaWhiteBalanceChecker);
        }

        public int WhiteBalanceChecker_GetResultNum(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker)
        {
            return iiaaadjWhiteBalanceChecker_GetResultNum(iAutoAdjustLib, phRmiaWhiteBalanceChecker);
        }

        public IntPtr WhiteBalanceChecker_GetResult(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, int index)
        {
            return iiaaadjWhiteBalanceChecker_GetResult(iAutoAdjustLib, phRmiaWhiteBalanceChecker, index);
        }

        /// <summary>
        /// The white-balance checker mirrors the color-match checker's lookups by geo-color-info
        /// handle.
        /// </summary>
        public uint WhiteBalanceChecker_GetColorIndex(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, IntPtr phRmiaGeoColorInfo)
        {
            return iiaaadjWhiteBalanceChecker_GetColorIndex(iAutoAdjustLib, phRmiaWhiteBalanceChecker, phRmiaGeoColorInfo);
        }

        public uint WhiteBalanceChecker_GetRetCode(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker, IntPtr phRmiaGeoColorInfo)
        {
            return iiaaadjWhiteBalanceChecker_GetRetCode(iAutoAdjustLib, phRmiaWhiteBalanceChecker, phRmiaGeoColorInfo);
        }

        public void ReleaseWhiteBalanceChecker(IntPtr iAutoAdjustLib, IntPtr phRmiaWhiteBalanceChecker)
        {
            iiaaadjReleaseWhiteBalanceChecker(iAutoAdjustLib, phRmiaWhiteBalanceChecker);
        }

        public IntPtr CreateBlackLevelChecker(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateBlackLevelChecker(iAutoAdjustLib);
        }

        /// <summary>
        /// The black-level checker takes the same color adjuster param handle as the two color
        /// checkers.
        /// </summary>
        public void BlackLevelChecker_StartBlackLevelChecker(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker, IntPtr phRmiaColorAdjusterParam)
        {
            iiaaadjBlackLevelChecker_StartBlackLevelChecker(iAutoAdjustLib, phRmiaBlackLevelChecker, phRmiaColorAdjusterParam);
        }

        public uint BlackLevelChecker_GetStatus(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker)
        {
            return iiaaadjBlackLevelChecker_GetStatus(iAutoAdjustLib, phRmiaBlackLevelChecker);
        }

        public void BlackLevelChecker_StopBlackLevelChecker(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker)
        {
            iiaaadjBlackLevelChecker_StopBlackLevelChecker(iAutoAdjustLib, phRmiaBlackLevelChecker);
        }

        public int BlackLevelChecker_GetResultNum(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker)
        {
            return iiaaadjBlackLevelChecker_GetResultNum(iAutoAdjustLib, phRmiaBlackLevelChecker);
        }

        public IntPtr BlackLevelChecker_GetResult(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker, int index)
        {
            return iiaaadjBlackLevelChecker_GetResult(iAutoAdjustLib, phRmiaBlackLevelChecker, index);
        }

        /// <summary>
        /// The black-level checker has only the return-code lookup and no color-index lookup.
        /// </summary>
        public uint BlackLevelChecker_GetRetCode(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker, IntPtr phRmiaGeoColorInfo)
        {
            return iiaaadjBlackLevelChecker_GetRetCode(iAutoAdjustLib, phRmiaBlackLevelChecker, phRmiaGeoColorInfo);
        }

        public void ReleaseBlackLevelChecker(IntPtr iAutoAdjustLib, IntPtr phRmiaBlackLevelChecker)
        {
            iiaaadjReleaseBlackLevelChecker(iAutoAdjustLib, phRmiaBlackLevelChecker);
        }

        public IntPtr CreateRmiaDMInitInfo(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaDMInitInfo(iAutoAdjustLib);
        }

        public void ReleaseRmiaDMInitInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo)
        {
            iiaaadjReleaseRmiaDMInitInfo(iAutoAdjustLib, phRmiaDMInitInfo);
        }

        /// <summary>
        /// CamID is a C# long, so it is always 64 bits wide whatever the platform; pszName is
        /// passed as a plain string.
        /// </summary>
        public void RmiaDMInitInfo_Initialize(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, long CamID, string pszName)
        {
            iiaaadjRmiaDMInitInfo_Initialize(iAutoAdjustLib, phRmiaDMInitInfo, CamID, pszName);
        }

        /// <summary>
        /// CamID is written back through the reference. pszName is a StringBuilder, so the inner
        /// call writes the name into a buffer the caller provides, and the caller must size it
        /// beforehand.
        /// </summary>
        public void RmiaDMInitInfo_GetNameInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref long CamID, StringBuilder pszName)
        {
            iiaaadjRmiaDMInitInfo_GetNameInfo(iAutoAdjustLib, phRmiaDMInitInfo, ref CamID, pszName);
        }

        /// <summary>
        /// The init parameter is passed by ref in both directions: this setter sends the caller's
        /// variable, and the getter below fills it.
        /// </summary>
        public void RmiaDMInitInfo_SetDetectMarkInitParam(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaDMInitParam pParam)
        {
            iiaaadjRmiaDMInitInfo_SetDetectMarkInitParam(iAutoAdjustLib, phRmiaDMInitInfo, ref pParam);
        }

        public void RmiaDMInitInfo_GetDetectMarkInitParam(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaDMInitParam pParam)
        {
            iiaaadjRmiaDMInitInfo_GetDetectMarkInitParam(iAutoAdjustLib, phRmiaDMInitInfo, ref pParam);
        }

        /// <summary>
        /// Exclusion areas, pre-exclusion areas and LED infos are each kept as a separate list with
        /// an Add, a count and an indexed Get, so a caller reads one back by looping an index from
        /// the count.
        /// </summary>
        public void RmiaDMInitInfo_AddExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaRect pExclusinArea)
        {
            iiaaadjRmiaDMInitInfo_AddExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, ref pExclusinArea);
        }

        /// <summary>
        /// The count comes back through a ref uint rather than as a return value, so the variable
        /// must be assigned before the call and read afterward.
        /// </summary>
        public void RmiaDMInitInfo_GetExclusinAreaNum(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref uint pdwExAreaNum)
        {
            iiaaadjRmiaDMInitInfo_GetExclusinAreaNum(iAutoAdjustLib, phRmiaDMInitInfo, ref pdwExAreaNum);
        }

        /// <summary>
        /// dwIdx is unsigned, so a negative index cannot be expressed. It is not checked against
        /// RmiaDMInitInfo_GetExclusinAreaNum here.
        /// </summary>
        public void RmiaDMInitInfo_GetExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, uint dwIdx, ref RmiaRect pExclusinArea)
        {
            iiaaadjRmiaDMInitInfo_GetExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, dwIdx, ref pExclusinArea);
        }

        /// <summary>
        /// Pre-exclusion areas are a list separate from the exclusion areas above, even though both
        /// use RmiaRect.
        /// </summary>
        public void RmiaDMInitInfo_AddPreExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaRect pExclusinArea)
        {
            iiaaadjRmiaDMInitInfo_AddPreExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, ref pExclusinArea);
        }

        public void RmiaDMInitInfo_GetPreExclusinAreaNum(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref uint pdwExAreaNum)
        {
            iiaaadjRmiaDMInitInfo_GetPreExclusinAreaNum(iAutoAdjustLib, phRmiaDMInitInfo, ref pdwExAreaNum);
        }

        public void RmiaDMInitInfo_GetPreExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, uint dwIdx, ref RmiaRect pExclusinArea)
        {
            iiaaadjRmiaDMInitInfo_GetPreExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, dwIdx, ref pExclusinArea);
        }

        /// <summary>
        /// LED infos follow the same add, count and indexed-get pattern as the two area lists.
        /// </summary>
        public void RmiaDMInitInfo_AddLedInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref RmiaLedInfo pLedInfo)
        {
            iiaaadjRmiaDMInitInfo_AddLedInfo(iAutoAdjustLib, phRmiaDMInitInfo, ref pLedInfo);
        }

        public void RmiaDMInitInfo_GetLedInfoNum(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, ref uint pdwLedInfoNum)
        {
            iiaaadjRmiaDMInitInfo_GetLedInfoNum(iAutoAdjustLib, phRmiaDMInitInfo, ref pdwLedInfoNum);
        }

        public void RmiaDMInitInfo_GetLedInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, uint dwIdx, ref RmiaLedInfo pLedInfo)
        {
            iiaaadjRmiaDMInitInfo_GetLedInfo(iAutoAdjustLib, phRmiaDMInitInfo, dwIdx, ref pLedInfo);
        }

        /// <summary>
        /// The deserializers take the data as a string together with an explicit size. The
        /// serializers instead write into a caller-supplied IntPtr buffer.
        /// </summary>
        public void RmiaDMInitInfo_DeSerializeMarkInit(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, string pbFileData, uint dwDataSize)
        {
            iiaaadjRmiaDMInitInfo_DeSerializeMarkInit(iAutoAdjustLib, phRmiaDMInitInfo, pbFileData, dwDataSize);
        }

        /// <summary>
        /// pbFileData is a buffer of dwDataSize bytes owned by the caller, and the number of bytes
        /// written comes back in pdwWriteSize.
        /// </summary>
        public void RmiaDMInitInfo_SerializeMarkInit(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, IntPtr pbFileData, uint dwDataSize, ref uint pdwWriteSize)
        {
            iiaaadjRmiaDMInitInfo_SerializeMarkInit(iAutoAdjustLib, phRmiaDMInitInfo, pbFileData, dwDataSize, ref pdwWriteSize);
        }

        public void RmiaDMInitInfo_DeSerializeExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, string pbFileData, uint dwDataSize)
        {
            iiaaadjRmiaDMInitInfo_DeSerializeExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, pbFileData, dwDataSize);
        }

        public void RmiaDMInitInfo_SerializeExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, IntPtr pbFileData, uint dwDataSize, ref uint pdwWriteSize)
        {
            iiaaadjRmiaDMInitInfo_SerializeExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, pbFileData, dwDataSize, ref pdwWriteSize);
        }

        public void RmiaDMInitInfo_DeSerializePreExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, string pbFileData, uint dwDataSize)
        {
            iiaaadjRmiaDMInitInfo_DeSerializePreExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, pbFileData, dwDataSize);
        }

        public void RmiaDMInitInfo_SerializePreExclusinArea(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo, IntPtr pbFileData, uint dwDataSize, ref uint pdwWriteSize)
        {
            iiaaadjRmiaDMInitInfo_SerializePreExclusinArea(iAutoAdjustLib, phRmiaDMInitInfo, pbFileData, dwDataSize, ref pdwWriteSize);
        }

        /// <summary>
        /// Finalize here is a plain method that the runtime never calls; it runs only when the
        /// caller invokes it, apart from ReleaseRmiaDMInitInfo.
        /// </summary>
        public void RmiaDMInitInfo_Finalize(IntPtr iAutoAdjustLib, IntPtr phRmiaDMInitInfo)
        {
            iiaaadjRmiaDMInitInfo_Finalize(iAutoAdjustLib, phRmiaDMInitInfo);
        }

        public IntPtr CreateDetectMark(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateDetectMark(iAutoAdjustLib);
        }

        public void ReleaseDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            iiaaadjReleaseDetectMark(iAutoAdjustLib, phDetectMark);
        }

        /// <summary>
        /// Creation, initialization and parameter setting are three separate calls on the
        /// detect-mark handle.
        /// </summary>
        public void DetectMark_Initialize(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            iiaaadjDetectMark_Initialize(iAutoAdjustLib, phDetectMark);
        }

        /// <summary>
        /// Along with the parameter handle, pszWorkDir passes a working directory path as a string.
        /// </summary>
        public void DetectMark_SetParams(IntPtr iAutoAdjustLib, IntPtr phDetectMark, IntPtr phIDectMarkParam, string pszWorkDir)
        {
            iiaaadjDetectMark_SetParams(iAutoAdjustLib, phDetectMark, phIDectMarkParam, pszWorkDir);
        }

        /// <summary>
        /// There are two start modes: the initial detection takes no image, while the recalibration
        /// below needs an initial image handle.
        /// </summary>
        public void DetectMark_StartInitialDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            iiaaadjDetectMark_StartInitialDetectMark(iAutoAdjustLib, phDetectMark);
        }

        /// <summary>
        /// phIInitialImage is an IntPtr of the kind DetectMark_GetInitialImage returns, which lets
        /// one handle's initial image be handed to a recalibration run.
        /// </summary>
        public void DetectMark_StartRecalibDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMark, IntPtr phIInitialImage)
        {
            iiaaadjDetectMark_StartRecalibDetectMark(iAutoAdjustLib, phDetectMark, phIInitialImage);
        }

        public int DetectMark_GetDetectMarkStatus(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            return iiaaadjDetectMark_GetDetectMarkStatus(iAutoAdjustLib, phDetectMark);
        }

        public void DetectMark_StopDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            iiaaadjDetectMark_StopDetectMark(iAutoAdjustLib, phDetectMark);
        }

        public void DetectMark_Finalize(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            iiaaadjDetectMark_Finalize(iAutoAdjustLib, phDetectMark);
        }

        /// <summary>
        /// The marker info pointer is returned raw. DetectMark_GetInitialMarkerNum is the separate
        /// call that gives the marker count.
        /// </summary>
        public IntPtr DetectMark_GetInitialMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            return iiaaadjDetectMark_GetInitialMarkerInfo(iAutoAdjustLib, phDetectMark);
        }

        public IntPtr DetectMark_GetInitialImage(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            return iiaaadjDetectMark_GetInitialImage(iAutoAdjustLib, phDetectMark);
        }

        /// <summary>
        /// The count is returned as an int, unlike the DMInitInfo counts, which come back through a
        /// ref uint.
        /// </summary>
        public int DetectMark_GetInitialMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
        {
            return iiaaadjDetectMark_GetInitialMarkerNum(iAutoAdjustLib, phDetectMark);
        }
        
    }
}
