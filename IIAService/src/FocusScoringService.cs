/*
 * Drives a native focus-scoring unit for a camera feed. The constructor initializes two native
 * libraries and keeps their handles. The scorer handle is created lazily on first use and shared
 * by every later call. The working order is Initialize, SetParams, StartFocusScoring, repeated
 * GetCurStatus polling, StopFocusScoring and finally Dispose. Starting registers the scorer as an
 * output of the camera's image provider, and stopping halts scoring before removing it.
 * GetCurStatus maps the native status code onto the service's own status type and adds the newest
 * score.
 */
using LorviZa.Model;
using System;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace LorviZa.Service
{
    /// <summary>
    /// ピント合わせ用スコアリング API
    /// ビデオパスを作成したのち、スコア量算出を開始
    /// 
    /// [使用方法の流れ]
    /// - SetParams
    /// - StartFocusScoring
    /// - loop:GetCurStatus
    /// - StopFocusScoring
    /// </summary>
    public class FocusScoringService
    {
        private IIAPjObject _pjObj;
        /// <summary>
        /// Set only by SetParams; StartFocusScoring and StopFocusScoring dereference it, so calling
        /// either before SetParams throws NullReferenceException.
        /// </summary>
        private IIACamObject _camObj;
        private RmiaAutoFocusParam _afParam;
        IIAAutoAdjustNative _autoAdjustNative;
        /// <summary>
        /// Returned by InitLibrary in the constructor, passed as the first argument to every
        /// auto-adjust native call, and finished in Dispose.
        /// </summary>
        IntPtr _autoAdjustHandle;
        IIAImageProviderNative _imageProviderNative;
        /// <summary>
        /// Returned by the image-provider InitLibrary and used only for adding and removing the
        /// scorer as an output, and for FinishLibrary.
        /// </summary>
        IntPtr _imageProviderHandle;
        /// <summary>
        /// Creates the native scorer on first read and caches it in _RmiaFocusScorerHandle, so
        /// every method works on the same scorer, whichever method happens to read it first.
        /// </summary>
        private IntPtr _IRmiaFocusScorer
        {
            get
            {
                // IntPtr.Zero means no scorer yet; if CreateFocusScorer itself returns zero, the
                // next read tries to create it again.
                if (_RmiaFocusScorerHandle == IntPtr.Zero)
                {
                    _RmiaFocusScorerHandle = _autoAdjustNative.CreateFocusScorer(_autoAdjustHandle);
                }
                return _RmiaFocusScorerHandle;
            }
        }
        private IntPtr _RmiaFocusScorerHandle = IntPtr.Zero;

        /// <summary>
        /// Both libraries are set up eagerly here, so their handles exist before any scorer is
        /// created from them.
        /// </summary>
        public FocusScoringService()
        {
            //IIAAutoAdjustNative
            _autoAdjustNative = new IIAAutoAdjustNative();
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();

            //IIAImageProviderNative
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// AFスコア取得用の初期化
        ///本関数は、ビデオパスを生成するため、時間がかかります。
        /// </summary>
        public void Initialize()
        {
            // 初期化
            _autoAdjustNative.RmiaFocusScorer_Initialize(_autoAdjustHandle, _IRmiaFocusScorer);

        }

        /// <summary>
        /// オートフォーカス用パラメータ設定
        /// [呼び出し制御]
        /// RmiaFocusScorer_Initializeの後に設定可能
        /// (資料の順序では、Start->SetParamsになっているが、逆にしないと動かない)
        /// </summary>
        /// <param name="pjObj"></param>
        /// <param name="camObj"></param>
        /// <param name="param"></param>
        public void SetParams(IIAPjObject pjObj, IIACamObject camObj, RmiaAutoFocusParam param)
        {
            // The projector handle is read through pjObj.PjDevice, so pjObj and its device must be
            // non-null; the native call runs before the fields are stored, so if it throws, the
            // earlier objects stay in place.
            _autoAdjustNative.RmiaAutoFocus_SetAutoFocusParam(_autoAdjustHandle, _IRmiaFocusScorer, param, pjObj.PjDevice.IRmiaProjector);

            _pjObj = pjObj;
            _camObj = camObj;
            _afParam = param;
        }

        /// <summary>
        /// ピント合わせ用スコアリングユニット
        /// 本関数実行後は、定期的にRmiaFocusScorer_GetStatusで
        /// 最新のスコア量を取得してください。
        /// :: 画像の受け渡しのセット、スコアリング処理
        /// </summary>
        public void StartFocusScoring()
        {
            // Only one camera is connected: the first device is checked first, and if both devices
            // are null no provider is connected, yet the scorer is still started below.
            if (_camObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, _camObj.AravisCamDevice.IImageProvider, _IRmiaFocusScorer);
            }
            else if (_camObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, _camObj.NikonCamDevice.IImageProvider, _IRmiaFocusScorer);
            }
            _autoAdjustNative.RmiaFocusScorer_Start(_autoAdjustHandle, _IRmiaFocusScorer);
        }

        /// <summary>
        /// 現在のスコアリング結果を取得
        /// :: RmiaFocusScorer_GetResultNum と RmiaFocusScorer_Result  
        /// </summary>
        /// <returns></returns>
        public IIAFocusStatus GetCurStatus()
        {
            IIAFocusStatus status = new IIAFocusStatus();
            int resultNum = 0;

            // Known native codes map one to one; any other value, including a negative one, is
            // reported as Error.
            switch (_autoAdjustNative.RmiaFocusScorer_GetStatus(_autoAdjustHandle, _IRmiaFocusScorer))
            {
                case (int)EnumRmiaFocusScorer_Status.RmiaFocusScorer_Status_Init:
                    status.Status = IIAFocusStatusTypes.IIAFocusStatusType_Init;
                    break;
                case (int)EnumRmiaFocusScorer_Status.RmiaFocusScorer_Status_Running:
                    status.Status = IIAFocusStatusTypes.IIAFocusStatusType_Running;
                    break;
                case (int)EnumRmiaFocusScorer_Status.RmiaFocusScorer_Status_Finish:
                    status.Status = IIAFocusStatusTypes.IIAFocusStatusType_Finish;
                    break;
                default:
                    status.Status = IIAFocusStatusTypes.IIAFocusStatusType_Error;
                    break;
            }

            // Results accumulate natively and only the last one is read: with 5 results, index 4
            // is fetched; a count of 0 or less leaves Score as constructed.
            resultNum = _autoAdjustNative.RmiaFocusScorer_GetResultNum(_autoAdjustHandle, _IRmiaFocusScorer);
            if (resultNum > 0)
            {
                // If the native result is floating-point, this cast drops the fraction toward
                // zero, so 12.7 becomes 12.
                status.Score = (int)(_autoAdjustNative.RmiaFocusScorer_Result(_autoAdjustHandle, _IRmiaFocusScorer, resultNum - 1));
            }

            return status;
        }

        /// <summary>
        /// ピント合わせ用スコアリングユニットの停止
        /// :: 画像の受け渡しの外す、スコアリング停止処理
        /// </summary>
        public void StopFocusScoring()
        {
            // Scoring stops before the output is removed, the reverse of the start order, and the
            // same device check picks the provider.
            _autoAdjustNative.RmiaFocusScorer_Stop(_autoAdjustHandle, _IRmiaFocusScorer);

            if (_camObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, _camObj.AravisCamDevice.IImageProvider, _IRmiaFocusScorer);
            }
            else if (_camObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, _camObj.NikonCamDevice.IImageProvider, _IRmiaFocusScorer);
            }
        }

        /// <summary>
        /// ピント合わせ用スコアリングユニットのリリース
        /// :: 全てが終了した場合、必ず実行（リソースの開放）
        /// </summary>
        public void Dispose()
        {
            // Order is scorer, then its library, then the image-provider library; afterwards both
            // wrappers are null, so further calls throw NullReferenceException, and reading
            // _IRmiaFocusScorer here creates a scorer if none existed.
            _autoAdjustNative.ReleaseRmiaFocusScorer(_autoAdjustHandle, _IRmiaFocusScorer);
            _autoAdjustNative.FinishLibrary(_autoAdjustHandle);
            _autoAdjustNative = null;

            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }
    }
}
