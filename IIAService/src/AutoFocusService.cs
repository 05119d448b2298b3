/*
 * Wraps two native libraries, an auto-adjust library and an image provider library, each started
 * in the constructor, whose returned handle is the first argument of every later call on it. One
 * native auto-focus instance is created lazily and shared by every focus call. SetParams must come
 * before StartAutoFocus and StopAutoFocus, since both read the camera object it stores. A typical
 * run is Initialize, SetParams, StartAutoFocus, repeated GetCurStatus polling, then StopAutoFocus,
 * with Dispose last. The area, focus-execute and zoom-shift calls go straight to the auto-adjust
 * library and build short-lived layout handles where they need screen data.
 */
using LorviZa.Model;
using System;

namespace LorviZa.Service
{
    /// <summary>
    /// Auto Focus Service
    /// </summary>
    public class AutoFocusService
    {
        private IIAPjObject _pjObj;
        /// <summary>
        /// Null until SetParams runs; StartAutoFocus and StopAutoFocus read it to pick which
        /// camera's image provider to hook.
        /// </summary>
        private IIACamObject _camObj;
        private RmiaAutoFocusParam _afParam;

        private IIAAutoAdjustNative _autoAdjustNative = null;
        private IntPtr _autoAdjustHandle = IntPtr.Zero;
        private IIAImageProviderNative _imageProviderNative = null;
        private IntPtr _imageProviderHandle = IntPtr.Zero;
        /// <summary>
        /// Zero means the native auto-focus instance has not been created yet; the property below
        /// fills it on first read.
        /// </summary>
        private IntPtr _RmiaAutoFocusHandle = IntPtr.Zero;

        /// <summary>
        /// C++側 インスタンスポインタ
        /// </summary>
        private IntPtr _IRmiaAutoFocus
        {
            get
            {
                // Creation happens only on the first read, so every later read returns the cached
                // pointer and all methods work on the same native instance.
                if (_RmiaAutoFocusHandle == IntPtr.Zero)
                {
                    _RmiaAutoFocusHandle = _autoAdjustNative.CreateRmiaAutoFocus(_autoAdjustHandle);

                }
                return _RmiaAutoFocusHandle;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoFocusService()
        {
            _autoAdjustNative = new IIAAutoAdjustNative();
            // The handle kept here is passed with every auto-adjust call, including the final
            // FinishLibrary in Dispose.
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();

            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// オートフォーカスの初期化
        /// </summary>
        public void Initialize()
        {
            // Reading _IRmiaAutoFocus here creates the native instance if no earlier call did.
            _autoAdjustNative.RmiaAutoFocus_Initialize(
                _autoAdjustHandle, _IRmiaAutoFocus);
        }


        /// <summary>
        /// パラメータの設定
        /// </summary>
        /// <param name="pjObj">プロジェクター操作オブジェクト</param>
        /// <param name="camObj">カメラ操作オブジェクト</param>
        /// <param name="param">オートフォーカスパラメータ</param>
        public void SetParams(IIAPjObject pjObj, IIACamObject camObj, RmiaAutoFocusParam param)
        {
            // The native instance gets the parameters together with the projector pointer taken
            // from the projector object's device, before the objects are kept on this service.
            _autoAdjustNative.RmiaAutoFocus_SetAutoFocusParam(
                _autoAdjustHandle, _IRmiaAutoFocus,
                param, pjObj.PjDevice.IRmiaProjector);

            _pjObj = pjObj;
            _camObj = camObj;
            _afParam = param;
        }

        /// <summary>
        /// オートフォーカスの開始
        /// </summary>
        public void StartAutoFocus()
        {
            // The Aravis camera is checked first, so if both devices are set, only Aravis frames
            // are routed; if neither is set, no output is added, yet focusing is still started.
            if (_camObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(
                    _imageProviderHandle, _camObj.AravisCamDevice.IImageProvider,
                    _IRmiaAutoFocus);
            }
            else if (_camObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(
                    _imageProviderHandle, _camObj.NikonCamDevice.IImageProvider,
                    _IRmiaAutoFocus);
            }

            // Starting comes after the instance is registered as an output, so it is connected
            // before the run begins.
            _autoAdjustNative.RmiaAutoFocus_Start(
                _autoAdjustHandle, _IRmiaAutoFocus);
        }

        /// <summary>
        /// 現在のステータス取得
        /// </summary>
        /// <returns>オートフォーカスステータス構造体</returns>
        public IIAFocusStatus GetCurStatus()
        {
            IIAFocusStatus retStatus = new IIAFocusStatus();

            int resultCount = 0;

            // The native status integer is mapped onto the enum one value at a time.
            switch (_autoAdjustNative.RmiaAutoFocus_GetStatus(
                _autoAdjustHandle, _IRmiaAutoFocus))
            {
                case (int)IIAFocusStatusTypes.IIAFocusStatusType_Init:
                    retStatus.Status = IIAFocusStatusTypes.IIAFocusStatusType_Init;
                    break;

                case (int)IIAFocusStatusTypes.IIAFocusStatusType_Running:
                    retStatus.Status = IIAFocusStatusTypes.IIAFocusStatusType_Running;
                    break;

                case (int)IIAFocusStatusTypes.IIAFocusStatusType_Finish:
                    retStatus.Status = IIAFocusStatusTypes.IIAFocusStatusType_Finish;

                    break;

                // Any code other than the three known values is reported as Error.
                default:
                    retStatus.Status = IIAFocusStatusTypes.IIAFocusStatusType_Error;
                    break;
            }

            resultCount = _autoAdjustNative.RmiaAutoFocus_GetResultNum(
                _autoAdjustHandle, _IRmiaAutoFocus);

            // Only the newest result is reported: with three results, index 2 is read; with none,
            // Score keeps its default value.
            if (resultCount > 0)
            {
                retStatus.Score = (int)_autoAdjustNative.RmiaAutoFocus_Result(
                    _autoAdjustHandle, _IRmiaAutoFocus, resultCount - 1);
            }

            return retStatus;
        }

        /// <summary>
        /// オートフォーカスの停止
        /// </summary>
        public void StopAutoFocus()
        {
            // Focusing is stopped before the output is detached, reversing the order used in
            // StartAutoFocus.
            _autoAdjustNative.RmiaAutoFocus_Stop(
                _autoAdjustHandle, _IRmiaAutoFocus);


            // The same Aravis-first choice as in StartAutoFocus, so the output that was added is
            // the one removed, as long as the camera object has not been replaced in between.
            if (_camObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(
                    _imageProviderHandle, _camObj.AravisCamDevice.IImageProvider,
                    _IRmiaAutoFocus);
            }
            else if (_camObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(
                    _imageProviderHandle, _camObj.NikonCamDevice.IImageProvider,
                    _IRmiaAutoFocus);
            }
        }

        /// <summary>
        ///  自動エリア調整 - AF対象エリア情報の自動設定　　
        /// </summary>
        /// <param name="wkFolderPath">ワークフォルダーパス</param>
        /// <param name="autoScreenProject">画面情報</param>
        /// <param name="areaInfo">エリアの格納先</param>
        /// <param name="inputCount">エリアの最大個数</param>
        /// <param name="areaCount">返却される作成エリア個数</param>
        public void AutoFocusTargetAreaAutoSetting( string wkFolderPath,
            IIAAutoScreenProject autoScreenProject, IIAAutoFocusTargetAreaInfo[] areaInfo, int inputCount, ref int areaCount)
        {

            // Projector and camera layouts are built from the screen data only for this call and
            // released right after the native call returns.
            AutoScreenProjectService asService = new AutoScreenProjectService();
            IntPtr projectorLayoutHandle = asService.CreateProjectorLayout(autoScreenProject);
            IntPtr cameraLayoutHandle = asService.CreateCameraLayout(autoScreenProject);

            // areaInfo is passed with inputCount as its capacity, and the native side reports the
            // number of areas it filled through areaCount.
            _autoAdjustNative.AutoFocusTargetAreaAutoSetting(_autoAdjustHandle, wkFolderPath, projectorLayoutHandle, cameraLayoutHandle, areaInfo, inputCount, ref areaCount);

            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, projectorLayoutHandle);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, cameraLayoutHandle);
        }

        /// <summary>
        /// 自動ピント調整実行
        /// </summary>
        /// <param name="pIImgProvider">カメラインスタンスポインタ</param>
        /// <param name="afParams">自動ピント調整対象情報</param>
        /// <param name="paramCount">対象数</param>
        public void AutoFocusExecute(IntPtr pIImgProvider, IIAAutoFocusParam[] afParams, int paramCount)
        {
             // Passed straight through with the given image provider pointer; it does not use the
             // shared auto-focus instance.
             _autoAdjustNative.AutoFocusExecute(_autoAdjustHandle, pIImgProvider, afParams, paramCount);
        }

        /// <summary>
        /// 自動ピント調整中止
        /// </summary>
        public void AutoFocusCancel()
        {
              // Cancels through the library handle alone, not through the shared auto-focus
              // instance.
              _autoAdjustNative.AutoFocusCancel(_autoAdjustHandle);
        }

        /// <summary>
        /// 自動ズームシフト実行
        /// </summary>
        /// <param name="azsParam">対象情報</param>
        /// <param name="autoScreenProject">画面情報</param>
        /// <param name="pResultArray">ズーム比率、シフト量</param>
        /// <param name="errorCode">エラーコード</param>
        public void AutoZoomShiftExecute( RmiaAutoZoomShiftParam azsParam, IIAAutoScreenProject autoScreenProject, RmiaAutoZoomShiftInfo[] pResultArray, ref int errorCode)
        {
            AutoScreenProjectService asService = new AutoScreenProjectService();
            IntPtr projectorLayoutHandle = asService.CreateProjectorLayout(autoScreenProject);
            IntPtr cameraLayoutHandle = asService.CreateCameraLayout(autoScreenProject);

            // Here the camera layout comes before the projector layout, the reverse of the order
            // in AutoFocusTargetAreaAutoSetting.
            _autoAdjustNative.AutoZoomShiftExecute(_autoAdjustHandle, azsParam, cameraLayoutHandle, projectorLayoutHandle, pResultArray, ref errorCode);

            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, projectorLayoutHandle);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, cameraLayoutHandle);
        }

        /// <summary>
        /// 自動ズームシフト調整中止
        /// </summary>
        public void AutoZoomShiftCancel()
        {
             // Like AutoFocusCancel, this acts on the library handle only.
             _autoAdjustNative.AutoZoomShiftCancel(_autoAdjustHandle);
        }

        /// <summary>
        /// オートフォーカス関連リソースの開放
        /// </summary>
        public void Dispose()
        {
            // Reading _IRmiaAutoFocus here creates the instance first if it was never made; it is
            // released before FinishLibrary because the release call still needs the library
            // handle.
            _autoAdjustNative.ReleaseRmiaAutoFocus(_autoAdjustHandle, _IRmiaAutoFocus);
            _autoAdjustNative.FinishLibrary(_autoAdjustHandle);
            // After this, any method that calls the auto-adjust library throws a
            // NullReferenceException.
            _autoAdjustNative = null;

            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }
    }
}
