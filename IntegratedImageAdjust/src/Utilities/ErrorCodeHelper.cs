/*
 * Maps each ErrorCode to an ErrorCodeClass record that holds string identifiers for a dialog's
 * title and its what-happened, cause and approach sections, with an optional DispCode. The table
 * is a single static dictionary, built once when the class is first used, and any caller can read
 * or change it. GetErrorInfo is the lookup path. For a code that has an entry, it returns the
 * stored record. For a code without one, it returns a newly created default record instead of
 * failing.
 */
using System.Collections.Generic;

using log4net;

using LorviZa.Models;


namespace LorviZa.Utilities
{
    /// <summary>
    /// The table is filled by a collection initializer, which calls Dictionary.Add once per entry.
    /// If an entry repeats a key, that Add throws while the static field is being initialized, and
    /// the first use of the class then fails with a TypeInitializationException. An empty string
    /// marks a dialog section that has no text. For example, CAM_ConnectionErrorCode sets only a
    /// title and a happen identifier, and the five D_AF_ entries leave every text field empty.
    /// D_AutoLayoutErrorCode is the only entry that sets DispCode (1001); the others keep the
    /// default value from ErrorCodeClass.
    /// </summary>
    internal class ErrorCodeHelper
    {
        //エラーコード変更時にダイアログ表示のため、詳細をDictionaryに入れておく
        public static Dictionary<ErrorCode, ErrorCodeClass> ErrorInfos = new Dictionary<ErrorCode, ErrorCodeClass>()
         {
             //微調グリッド線作成エラー
             {  ErrorCode.F_GridLineErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GridLineErrorCode,
                   Title = "EM_F_GLE_Tiltle",
                   HappenInfo = "EM_F_GLE_Happen", CauseInfo = "EM_F_GLE_Cause", ApproachInfo = "EM_F_GLE_Approach",} },

             //微調グリッド線作成タイムアウト
             {  ErrorCode.F_GridLineTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GridLineTOErrorCode,
                   Title = "EM_F_GLTO_Title",
                   HappenInfo = "EM_F_GLTO_Happen", CauseInfo = "EM_F_GLTO_Cause", ApproachInfo = "EM_F_GLTO_Approach",} },

             //微調マウスカーソル作成エラー
             {  ErrorCode.F_PointerCursorErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_PointerCursorErrorCode,
                   Title = "EM_F_PCE_Tiltle",
                   HappenInfo = "EM_F_PCE_Happen", CauseInfo = "EM_F_PCE_Cause", ApproachInfo = "EM_F_PCE_Approach",} },

             //微調マウスカーソル作成タイムアウト
             {  ErrorCode.F_PointerCursorTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_PointerCursorTOErrorCode,
                   Title = "EM_F_PCTO_Title",
                   HappenInfo = "EM_F_PCTO_Happen", CauseInfo = "EM_F_PCTO_Cause", ApproachInfo = "EM_F_PCTO_Approach",} },

             // カメラグリッド線作成エラー
             {  ErrorCode.F_CameraGridErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_CameraGridErrorCode,
                   Title = "EM_F_CGE_Tiltle",
                   HappenInfo = "EM_F_CGE_Happen", CauseInfo = "EM_F_CGE_Cause", ApproachInfo = "EM_F_CGE_Approach",} },

             // カメラグリッド線作成タイムアウト
             {  ErrorCode.F_CameraGridTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_CameraGridTOErrorCode,
                   Title = "EM_F_CGTO_Title",
                   HappenInfo = "EM_F_CGTO_Happen", CauseInfo = "EM_F_CGTO_Cause", ApproachInfo = "EM_F_CGTO_Approach",} },

             {  ErrorCode.EM_F_DRSTError_TitleCode, new ErrorCodeClass()
                 { Code = ErrorCode.EM_F_DRSTError_TitleCode,
                   Title = "EM_F_DRSTError_Title",
                   HappenInfo = "EM_F_DRSTError_Happen", CauseInfo = "", ApproachInfo = "EM_F_DRSTError_Approach",} },

             //表示するPJ名称変更タイムアウト
             {  ErrorCode.F_DisplayNameTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DisplayNameTOErrorCode,
                   Title = "EM_F_DNTO_Title",
                   HappenInfo = "EM_F_DNTO_Happen", CauseInfo = "EM_F_DNTO_Cause", ApproachInfo = "EM_F_DNTO_Approach",} },

             {  ErrorCode.F_DisplayNameErrorCode1, new ErrorCodeClass()
                 { Code = ErrorCode.F_DisplayNameErrorCode1,
                   Title = "EM_F_DNE_Title",
                   HappenInfo = "EM_F_DNTO_Happen", CauseInfo = "EM_F_DNTO_Cause", ApproachInfo = "EM_F_DNTO_Approach",} },

             //排他パターン作成エラー
             {  ErrorCode.F_ExclusivePatternErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ExclusivePatternErrorCode,
                   Title = "EM_F_EPE_Title",
                   HappenInfo = "EM_F_EPE_Happen", CauseInfo = "EM_F_EPE_Cause", ApproachInfo = "EM_F_EPE_Approach",} },

             //形状補正ON/OFFエラー
             {  ErrorCode.F_GeometryEnableErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GeometryEnableErrorCode,
                   Title = "EM_F_GEE_Title",
                   HappenInfo = "EM_F_GEE_Happen", CauseInfo = "EM_F_GEE_Cause", ApproachInfo = "EM_F_GEE_Approach",} },

             //形状補正ON/OFFタイムアウト
             {  ErrorCode.F_GeometryEnableTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GeometryEnableTOErrorCode,
                   Title = "EM_F_GETO_Title",
                   HappenInfo = "EM_F_GETO_Happen", CauseInfo = "EM_F_GETO_Cause", ApproachInfo = "EM_F_GETO_Approach",} },

             //形状補正転送エラー
             {  ErrorCode.F_GeometryTransferErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GeometryTransferErrorCode,
                   Title = "EM_F_GTE_Title",
                   HappenInfo = "EM_F_GTE_Happen", CauseInfo = "EM_F_GTE_Cause", ApproachInfo = "EM_F_GTE_Approach",} },

             //エッジブレンディングON/OFFエラー
             {  ErrorCode.F_EdgeBlendEnableErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_EdgeBlendEnableErrorCode,
                   Title = "EM_F_EBE_Title",
                   HappenInfo = "EM_F_EBE_Happen", CauseInfo = "EM_F_EBE_Cause", ApproachInfo = "EM_F_EBE_Approach",} },

             //エッジブレンディングON/OFFタイムアウト
             {  ErrorCode.F_EdgeBlendEnableTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_EdgeBlendEnableTOErrorCode,
                   Title = "EM_F_EBETO_Title",
                   HappenInfo = "EM_F_EBETO_Happen", CauseInfo = "EM_F_EBETO_Cause", ApproachInfo = "EM_F_EBETO_Approach",} },

             //エッジブレンディング転送エラー
             {  ErrorCode.F_EdgeBlendTransmissionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_EdgeBlendTransmissionErrorCode,
                   Title = "EM_F_EBTE_Title",
                   HappenInfo = "EM_F_EBTE_Happen", CauseInfo = "EM_F_EBTE_Cause", ApproachInfo = "EM_F_EBTE_Approach",} },

             //マスキングON/OFFエラー
             {  ErrorCode.F_MaskingEnableErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_MaskingEnableErrorCode,
                   Title = "EM_F_MEE_Title",
                   HappenInfo = "EM_F_MEE_Happen", CauseInfo = "EM_F_MEE_Cause", ApproachInfo = "EM_F_MEE_Approach",} },

             //マスキングON/OFFタイムアウト
             {  ErrorCode.F_MaskingEnableTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_MaskingEnableTOErrorCode,
                   Title = "EM_F_METO_Title",
                   HappenInfo = "EM_F_METO_Happen", CauseInfo = "EM_F_METO_Cause", ApproachInfo = "EM_F_METO_Approach",} },

             //マスキング転送エラー
             {  ErrorCode.F_MaskingTransmissionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_MaskingTransmissionErrorCode,
                   Title = "EM_F_MTE_Title",
                   HappenInfo = "EM_F_MTE_Happen", CauseInfo = "EM_F_MTE_Cause", ApproachInfo = "EM_F_MTE_Approach",} },

             //色補正ON/OFFエラー
             {  ErrorCode.F_ColorEnableErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ColorEnableErrorCode,
                   Title = "EM_F_CEE_Title",
                   HappenInfo = "EM_F_CEE_Happen", CauseInfo = "EM_F_CEE_Cause", ApproachInfo = "EM_F_CEE_Approach",} },

             //色補正ON/OFFタイムアウト
             {  ErrorCode.F_ColorEnableTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ColorEnableTOErrorCode,
                   Title = "EM_F_CETO_Title",
                   HappenInfo = "EM_F_CETO_Happen", CauseInfo = "EM_F_CETO_Cause", ApproachInfo = "EM_F_CETO_Approach",} },

             //色補正転送エラー
             {  ErrorCode.F_ColorTransmissionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ColorTransmissionErrorCode,
                   Title = "EM_F_CTE_Title",
                   HappenInfo = "EM_F_CTE_Happen", CauseInfo = "EM_F_CTE_Cause", ApproachInfo = "EM_F_CTE_Approach",} },

             //高調整ON/OFFエラー
             {  ErrorCode.F_BlackLevelEnableErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_BlackLevelEnableErrorCode,
                   Title = "EM_F_BLEE_Title",
                   HappenInfo = "EM_F_BLEE_Happen", CauseInfo = "EM_F_BLEE_Cause", ApproachInfo = "EM_F_BLEE_Approach",} },

             //高調整ON/OFFタイムアウト
             {  ErrorCode.F_BlackLevelEnableTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_BlackLevelEnableTOErrorCode,
                   Title = "EM_F_BLEETO_Title",
                   HappenInfo = "EM_F_BLEETO_Happen", CauseInfo = "EM_F_BLEETO_Cause", ApproachInfo = "EM_F_BLEETO_Approach",} },

             //高調整転送エラー
             {  ErrorCode.F_BlackLevelTransmissionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_BlackLevelTransmissionErrorCode,
                   Title = "EM_F_BLTE_Title",
                   HappenInfo = "EM_F_BLTE_Happen", CauseInfo = "EM_F_BLTE_Cause", ApproachInfo = "EM_F_BLTE_Approach",} },

             //投影対象設定(接続先PJ取得/再取得)エラー
             {  ErrorCode.F_ProjectorNameErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ProjectorNameErrorCode,
                   Title = "EM_F_PNE_Title",
                   HappenInfo = "EM_F_PNE_Happen", CauseInfo = "EM_F_PNE_Cause", ApproachInfo = "EM_F_PNE_Approach",} },

             //投影対象設定(接続先PJ取得/再取得)タイムアウト
             {  ErrorCode.F_ProjectorNameTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ProjectorNameTOErrorCode,
                   Title = "EM_F_PNTO_Title",
                   HappenInfo = "EM_F_PNTO_Happen", CauseInfo = "EM_F_PNTO_Cause", ApproachInfo = "EM_F_PNTO_Approach",} },

             //平面からの微調整の単色パターンの投影エラー(単色パターン変更エラー)
             {  ErrorCode.F_MonochromePatternErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_MonochromePatternErrorCode,
                   Title = "EM_F_MPE_Title",
                   HappenInfo = "EM_F_MPE_Happen", CauseInfo = "EM_F_MPE_Cause", ApproachInfo = "EM_F_MPE_Approach",} },

             //マーカー表示(点特定用)エラー
             {  ErrorCode.F_MarkerErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_MarkerErrorCode,
                   Title = "EM_F_MkError_Title",
                   HappenInfo = "EM_F_MkError_Happen", CauseInfo = "EM_F_MkError_Cause", ApproachInfo = "EM_F_MkError_Approach",} },

             //校正実施処理のネットワーク通信エラー(カメラLAN接続エラー)
             {  ErrorCode.F_ConnectionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ConnectionErrorCode,
                   Title = "EM_F_COError_Title",
                   HappenInfo = "EM_F_COError_Happen", CauseInfo = "EM_F_COError_Cause", ApproachInfo = "EM_F_COError_Approach",} },

             //校正実施処理のネットワーク通信エラー(カメラLAN接続エラー)
             {  ErrorCode.F_ConnectionAEErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ConnectionAEErrorCode,
                   Title = "EM_F_CAE_Titte",
                   HappenInfo = "EM_F_CAE_Happen", CauseInfo = "EM_F_CAE_Cause", ApproachInfo = "EM_F_CAE_Approach",} },

             //校正実施処理のネットワーク通信エラー(カメラLAN接続エラー)タイムアウト
             {  ErrorCode.F_ConnectionTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ConnectionTOErrorCode,
                   Title = "EM_F_COTO_Title",
                   HappenInfo = "EM_F_COTOr_Happen", CauseInfo = "EM_F_COTO_Cause", ApproachInfo = "EM_F_COTO_Approach",} },

             //情報取得失敗
             {  ErrorCode.F_GetInfoErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GetInfoErrorCode,
                   Title = "EM_F_GError_Title",
                   HappenInfo = "EM_F_GError_Happen", CauseInfo = "EM_F_GError_Cause", ApproachInfo = "EM_F_GError_Approach",} },

             //情報取得失敗
             {  ErrorCode.F_GetInfoTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_GetInfoTOErrorCode,
                   Title = "EM_F_GTO_Title",
                   HappenInfo = "EM_F_GTO_Happen", CauseInfo = "EM_F_GTO_Cause", ApproachInfo = "EM_F_GTO_Approach",} },

             //プレイリスト取得エラー
             {  ErrorCode.F_PlaylistUpErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_PlaylistUpErrorCode,
                   Title = "EM_F_PError_Title",
                   HappenInfo = "EM_F_PError_Happen", CauseInfo = "EM_F_PError_Cause", ApproachInfo = "EM_F_PError_Approach",} },

             //プレイリスト取得タイムアウト
             {  ErrorCode.F_PlaylistUpTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_PlaylistUpTOErrorCode,
                   Title = "EM_F_PTO_Title",
                   HappenInfo = "EM_F_PTO_Happen", CauseInfo = "EM_F_PTO_Cause", ApproachInfo = "EM_F_PTO_Approach",} },

             //プレイリスト削除エラー
             {  ErrorCode.F_DeletePlaylistErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DeletePlaylistErrorCode,
                   Title = "EM_F_DError_Title",
                   HappenInfo = "EM_F_DError_Happen", CauseInfo = "EM_F_DError_Cause", ApproachInfo = "EM_F_DError_Approach",} },

             //プレイリスト削除タイムアウト
             {  ErrorCode.F_DeletePlaylistTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DeletePlaylistTOErrorCode,
                   Title = "EM_F_DTO_Title",
                   HappenInfo = "EM_F_DTO_Happen", CauseInfo = "EM_F_DTO_Cause", ApproachInfo = "EM_F_COTO_Approach",} },

             //スケジュール情報取得エラー
             {  ErrorCode.F_ScheduleUpErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ScheduleUpErrorCode,
                   Title = "EM_F_SUError_Title",
                   HappenInfo = "EM_F_SUError_Happen", CauseInfo = "EM_F_SUError_Cause", ApproachInfo = "EM_F_SUError_Approach",} },

             //スケジュール情報取得タイムアウト
             {  ErrorCode.F_ScheduleUpTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_ScheduleUpTOErrorCode,
                   Title = "EM_F_SUTO_Title",
                   HappenInfo = "EM_F_SUTO_Happen", CauseInfo = "EM_F_SUTO_Cause", ApproachInfo = "EM_F_SUTO_Approach",} },

             //DR通信エラー
             {  ErrorCode.F_DRConnectErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DRConnectErrorCode,
                   Title = "EM_F_DRCOError_Title",
                   HappenInfo = "EM_F_DRCOError_Happen", CauseInfo = "EM_F_DRCOError_Cause", ApproachInfo = "EM_F_DRCOError_Approach",} },

             //DR通信タイムアウト
             {  ErrorCode.F_DRConnectTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DRConnectTOErrorCode,
                   Title = "EM_F_DRCOTO_Title",
                   HappenInfo = "EM_F_DRCOTO_Happen", CauseInfo = "EM_F_DRCOTO_Cause", ApproachInfo = "EM_F_COTO_Approach",} },

             //DRコマンド実行エラー
             {  ErrorCode.F_DRCommandErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DRCommandErrorCode,
                   Title = "EM_F_DRCMError_Title",
                   HappenInfo = "EM_F_DRCMError_Happen", CauseInfo = "EM_F_DRCMError_Cause", ApproachInfo = "EM_F_DRCMError_Approach",} },
             
             //DRコマンド実行タイムアウト
             {  ErrorCode.F_DRCommandTOErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_DRCommandTOErrorCode,
                   Title = "EM_F_DRCMTO_Title",
                   HappenInfo = "EM_F_DRCMTO_Happen", CauseInfo = "EM_F_DRCMTO_Cause", ApproachInfo = "EM_F_DRCMTO_Approach",} },

             //プレイリスト再生エラー
             {  ErrorCode.F_SelectPlaylistErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_SelectPlaylistErrorCode,
                   Title = "EM_F_SError_Title",
                   HappenInfo = "EM_F_SError_Happen", CauseInfo = "EM_F_SError_Cause", ApproachInfo = "EM_F_SError_Approach",} },

             //FWサーバー(MP内)の異常終了
             {  ErrorCode.F_FMPtoDRKilledErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_FMPtoDRKilledErrorCode,
                   Title = "EM_F_DRKError_Title",
                   HappenInfo = "EM_F_DRKError_Happen", CauseInfo = "EM_F_DRKError_Cause", ApproachInfo = "EM_F_DRKError_Approach",} },

             //FWサーバー(MP内)の無応答
             {  ErrorCode.F_FMPtoDRConnectErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.F_FMPtoDRConnectErrorCode,
                   Title = "EM_F_DRCError_Title",
                   HappenInfo = "EM_F_DRCError_Happen", CauseInfo = "EM_F_DRCError_Cause", ApproachInfo = "EM_F_DRCError_Approach",} },


             //MPアプリとのネットワーク通信できませんでした
             {  ErrorCode.CAM_ConnectionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_ConnectionErrorCode,
                   Title = "EM_CAM_ConnectionError_Title",
                   HappenInfo = "EM_CAM_ConnectionError_Happen", CauseInfo = "", ApproachInfo = "" } },

             //プレイヤーの電池残量が低下しています
             {  ErrorCode.CAM_BatteryErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_BatteryErrorCode,
                   Title = "EM_CAM_BatteryError_Title",
                   HappenInfo = "", CauseInfo = "EM_CAM_BatteryError_Cause", ApproachInfo = "EM_CAM_BatteryError_Approach" } },

             //オートフォーカス実行時にエラーが発生しました
             {  ErrorCode.CAM_AutoFocusErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_AutoFocusErrorCode,
                   Title = "EM_CAM_AutoFocusError_Title",
                   HappenInfo = "EM_CAM_AutoFocusError_Happen", CauseInfo = "", ApproachInfo = "EM_CAM_AutoFocusError_Approach" } },

             //自動露光調整実行時にエラーが発生しました
             {  ErrorCode.CAM_ExposureErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_ExposureErrorCode,
                   Title = "EM_CAM_ExposureError_Title",
                   HappenInfo = "EM_CAM_ExposureError_Happen", CauseInfo = "", ApproachInfo = "EM_CAM_ExposureError_Approach" } },

             //設定ファイルが破損しているため、設定を初期化し起動しました
             {  ErrorCode.CAM_ImageDecodeErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_ImageDecodeErrorCode,
                   Title = "EM_CAM_ImageDecodeError_Title",
                   HappenInfo = "EM_CAM_ImageDecodeError_Happen", CauseInfo = "EM_CAM_ImageDecodeError_Cause",
                   ApproachInfo = "" } },

             //プレイヤーと違うシリーズのプロジェクターに接続しています
             {  ErrorCode.CAM_DifferentCamSeriesErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_DifferentCamSeriesErrorCode,
                   Title = "EM_CAM_DifferentCamSeriesError_Title",
                   HappenInfo = "", CauseInfo = "EM_CAM_DifferentCamSeriesError_Cause",
                   ApproachInfo = "EM_CAM_DifferentCamSeriesError_Approach" } },

             //送信を待機しています
             {  ErrorCode.CAM_NotReadyErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_NotReadyErrorCode,
                   Title = "EM_CAM_NotReady_Title",
                   HappenInfo = "EM_CAM_NotReady_Happen", CauseInfo = "", ApproachInfo = "EM_CAM_NotReady_Approach" } },

             //サービスモード到達パターンが表示されているため撮影を中断しました
             {  ErrorCode.CAM_ServiceModeErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_ServiceModeErrorCode,
                   Title = "EM_CAM_ServiceModeError_Title",
                   HappenInfo = "EM_CAM_ServiceModeError_Happen", CauseInfo = "",
                   ApproachInfo = "EM_CAM_ServiceModeError_Approach" } },

             //サービスモードに入っているため、撮影を中断しました
             {  ErrorCode.CAM_CaptureErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_CaptureErrorCode,
                   Title = "EM_CAM_CaptureError_Title",
                   HappenInfo = "EM_CAM_CaptureError_Happen", CauseInfo = "",
                   ApproachInfo = "EM_CAM_CaptureError_Approach" } },
             
             //カメラプレイヤーとの通信速度が遅すぎました
             {  ErrorCode.CAM_NetSpeedErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CAM_NetSpeedErrorCode,
                   Title = "EM_CAM_NetSpeedError_Title",
                   HappenInfo = "EM_CAM_NetSpeedError_Happen", CauseInfo = "",
                   ApproachInfo = "EM_CAM_NetSpeedError_Approach" } },

             //ファイルが開けないエラー
             {  ErrorCode.C_FileOpenError_BreakErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileOpenError_BreakErrorCode,
                   Title = "EM_C_FBreak_Title",
                   HappenInfo = "EM_C_FBreak_Happen", CauseInfo = "EM_C_FBreak_Cause",
                   ApproachInfo = "EM_C_FBreak_Approach" } },

             //ファイルが見つからないエラー
             {  ErrorCode.C_FileOpenError_NotFoundErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileOpenError_NotFoundErrorCode,
                   Title = "EM_C_FFound_Title",
                   HappenInfo = "EM_C_FFound_Happen", CauseInfo = "EM_C_FFound_Cause",
                   ApproachInfo = "EM_C_FFound_Approach" } },

             //プロジェクト名エラーのエラー
             {  ErrorCode.C_ProjectName_EmptyErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_ProjectName_EmptyErrorCode,
                   Title = "EM_C_PEmpty_Title",
                   HappenInfo = "EM_C_PEmpty_Happen", CauseInfo = "EM_C_PEmpty_Cause",
                   ApproachInfo = "EM_C_PEmpty_Approach" } },

             //新規作成のエラー
             {  ErrorCode.C_CreateNewErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_CreateNewErrorCode,
                   Title = "EM_C_CNError_Title",
                   HappenInfo = "EM_C_CNError_Happen", CauseInfo = "EM_C_CNError_Cause",
                   ApproachInfo = "EM_C_CNError_Approach" } },

             //保存処理のエラー
             {  ErrorCode.C_SaveErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_SaveErrorCode,
                   Title = "EM_C_SError_Title",
                   HappenInfo = "EM_C_SError_Happen", CauseInfo = "EM_C_SError_Cause",
                   ApproachInfo = "EM_C_SError_Approach" } },

             //プロジェクトファイルの読み込みのエラー
             {  ErrorCode.C_FileImportError_PrjErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileImportError_PrjErrorCode,
                   Title = "EM_C_FIE_Prj_Title",
                   HappenInfo = "EM_C_FIE_Prj_Happen", CauseInfo = "EM_C_FIE_Prj_Cause",
                   ApproachInfo = "EM_C_FIE_Prj_Approach" } },

             //プロジェクトファイルの読み込みのエラー
             {  ErrorCode.C_FileImportError_Prj_PJErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileImportError_PrjErrorCode,
                   Title = "EM_C_FIE_Prj_Title",
                   HappenInfo = "EM_C_FIE_Prj_Happen", CauseInfo = "EM_C_FIE_Prj_Cause",
                   ApproachInfo = "EM_C_FIE_Prj_PJ_Approach" } },

             //プロジェクトファイルの読み込みのエラー
             {  ErrorCode.C_FileImportError_PrjsErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileImportError_PrjsErrorCode,
                   Title = "EM_C_FIE_Prjs_Title",
                   HappenInfo = "EM_C_FIE_Prjs_Happen", CauseInfo = "EM_C_FIE_Prjs_Cause",
                   ApproachInfo = "EM_C_FIE_Prjs_Approach" } },

             //ファイル拡張子のエラー
             {  ErrorCode.C_FileOpenError_ExtensionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileOpenError_ExtensionErrorCode,
                   Title = "EM_C_FExtension_Title",
                   HappenInfo = "EM_C_FExtension_Happen", CauseInfo = "EM_C_FExtension_Cause",
                   ApproachInfo = "EM_C_FExtension_Approach" } },

             //致命的なエラー
             {  ErrorCode.C_UnexpectedFatalerrorErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_UnexpectedFatalerrorErrorCode,
                   Title = "EM_C_UnexpectedFatalerror_Title",
                   HappenInfo = "", CauseInfo = "EM_C_UnexpectedFatalerror_Cause",
                   ApproachInfo = "EM_C_UnexpectedFatalerror_Approach" } },

             //ファイル保存のエラー
             {  ErrorCode.C_FileSaveErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileSaveErrorCode,
                   Title = "EM_C_FSError_Title",
                   HappenInfo = "EM_C_FSError_Happen", CauseInfo = "EM_C_FSError_Cause",
                   ApproachInfo = "EM_C_FSError_Approach" } },

             //中断のエラー
             {  ErrorCode.C_InterruptBtnErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_InterruptBtnErrorCode,
                   Title = "EM_C_IBtn_Title",
                   HappenInfo = "EM_C_IBtn_Happen", CauseInfo = "EM_C_IBtn_Cause",
                   ApproachInfo = "EM_C_IBtn_Approach" } },

             //予期せぬエラー
             {  ErrorCode.C_UnexpectedErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_UnexpectedErrorCode,
                   Title = "EM_C_UError_Title",
                   HappenInfo = "EM_C_UError_Happen", CauseInfo = "EM_C_UError_Cause",
                   ApproachInfo = "EM_C_UError_Approach" } },

             //ファイル書き込みのエラー
             {  ErrorCode.C_FileWriteErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileWriteErrorCode,
                   Title = "EM_C_FError_Title",
                   HappenInfo = "EM_C_FError_Happen", CauseInfo = "EM_C_FError_Cause",
                   ApproachInfo = "EM_C_FError_Approach" } },

             //多重起動のエラー
             {  ErrorCode.C_MultBootErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_MultBootErrorCode,
                   Title = "EM_C_MBoot_Title",
                   HappenInfo = "EM_C_MBoot_Happen", CauseInfo = "EM_C_MBoot_Cause",
                   ApproachInfo = "EM_C_MBoot_Approach" } },

             //アプリ通信のエラー
             {  ErrorCode.C_CommunicationErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_CommunicationErrorCode,
                   Title = "EM_C_COMError_Title",
                   HappenInfo = "EM_C_COMError_Happen", CauseInfo = "EM_C_COMError_Cause",
                   ApproachInfo = "EM_C_COMError_Approach" } },

             //ファイルパスエラー
             {  ErrorCode.C_FilePathErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FilePathErrorCode,
                   Title = "EM_C_FPError_Title",
                   HappenInfo = "EM_C_FPError_Happen", CauseInfo = "EM_C_FPError_Cause",
                   ApproachInfo = "EM_C_FPError_Approach" } },
             
             //ファイル形式エラー
             {  ErrorCode.C_FileFmtErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileFmtErrorCode,
                   Title = "EM_F_FileFmtErr_Title",
                   HappenInfo = "EM_F_FileFmtErr_Happen", CauseInfo = "EM_F_FileFmtErr_Cause",
                   ApproachInfo = "EM_F_FileFmtErr_Approach" } },

             //ディスクの空き容量が不足しているため、ファイルの読み込みに失敗しました
             {  ErrorCode.C_FileOpenError_StorageFullErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileOpenError_StorageFullErrorCode,
                   Title = "EM_C_FStorage_Title",
                   HappenInfo = "", CauseInfo = "EM_C_FStorage_Cause",
                   ApproachInfo = "EM_C_FStorage_Approach" } },

             //特定のDLLファイルが見つかりませんでした
             {  ErrorCode.O_DLLNotFoundErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_DLLNotFoundErrorCode,
                   Title = "EM_C_DLLNFound_Title",
                   HappenInfo = "EM_C_DLLNFound_Happen", CauseInfo = "EM_C_DLLNFound_Cause",
                   ApproachInfo = "EM_C_DLLNFound_Approach" } },


             //接続検知中にエラーが発生しました
             {  ErrorCode.O_ConnectDetectErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_ConnectDetectErrorCode,
                   Title = "EM_C_CError_Title",
                   HappenInfo = "EM_C_CError_Happen", CauseInfo = "EM_C_CError_Cause",
                   ApproachInfo = "EM_C_CError_Approach" } },

             //マスクファイルの読み込みのエラー
             {  ErrorCode.O_ReadCustomMaskErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_ReadCustomMaskErrorCode,
                   Title = "EM_O_RError_Title",
                   HappenInfo = "EM_O_RError_Happen", CauseInfo = "EM_O_RError_Cause",
                   ApproachInfo = "EM_O_RError_Approach" } },

             //カスタムパターンファイルの読み込みのエラー
             {  ErrorCode.O_ReadCustomPatternErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_ReadCustomPatternErrorCode,
                   Title = "EM_O_RCError_Title",
                   HappenInfo = "EM_O_RCError_Happen", CauseInfo = "EM_O_RCError_Cause",
                   ApproachInfo = "EM_O_RCError_Approach" } },

             //カメラ位置補正パターンの測定に失敗しました
             {  ErrorCode.O_DetectionPointFailErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_DetectionPointFailErrorCode,
                   Title = "EM_O_DetectionPointFailError_Title",
                   HappenInfo = "EM_O_DetectionPointFailError_Happen", CauseInfo = "",
                   ApproachInfo = "EM_O_DetectionPointFailError_Approach" } },

             //マウスカーソル機能で使用できるカーソルは4つまでです
             {  ErrorCode.O_GE_TooManyCursorErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_GE_TooManyCursorErrorCode,
                   Title = "EM_O_GE_TooManyCursorError_Title",
                   HappenInfo = "", CauseInfo = "EM_O_GE_TooManyCursorError_Cause",
                   ApproachInfo = "EM_O_GE_TooManyCursorError_Approach" } },

             //カメラ配置が正しくありません
             {  ErrorCode.O_CameraLayoutErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_CameraLayoutErrorCode,
                   Title = "EM_O_CameraLayoutError_Title",
                   HappenInfo = "EM_O_CameraLayoutError_Happen", CauseInfo = "EM_O_CameraLayoutError_Cause",
                   ApproachInfo = "EM_O_CameraLayoutError_Approach" } },

             //データの登録に失敗しました
             {  ErrorCode.O_CA_DevRegistErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_CA_DevRegistErrorCode,
                   Title = "EM_O_CA_DevRegist_Title",
                   HappenInfo = "", CauseInfo = "EM_O_CA_DevRegist_Cause",
                   ApproachInfo = "EM_O_CA_DevRegist_Approach" } },

             //警告: 出力ユニットに設定できる解像度が個数上限により使用できません
             {  ErrorCode.WM_O_CA_RErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.WM_O_CA_RErrorCode,
                   Title = "WM_O_CA_Resolution_Title",
                   HappenInfo = "", CauseInfo = "WM_O_CA_Resolution_Content",
                   ApproachInfo = "" } },

             //警告:当モデルはリミテッド明るさ計測に対応していません
             {  ErrorCode.WM_O_CA_LBLErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.WM_O_CA_LBLErrorCode,
                   Title = "WM_O_CA_LimitedBL_Title",
                   HappenInfo = "", CauseInfo = "WM_O_CA_LimitedBL_Content",
                   ApproachInfo = "" } },

             //自動黒レベル調整が完了していないため、リアジャスト調整を停止しました
             {  ErrorCode.OnSite_AutoBlackNotCompletedErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.OnSite_AutoBlackNotCompletedErrorCode,
                   Title = "EM_D_AutoBlackNotCompleted_readjust_Title",
                   HappenInfo = "", CauseInfo = "EM_D_AutoBlackNotCompleted_readjust_Cause",
                   ApproachInfo = "EM_D_AutoBlackNotCompleted_readjust_Approach" } },

             //リアジャスト調整が完了したため、初期輝度サンプリングモードパターンを白単色に戻しました
             {  ErrorCode.OnSite_AutoBlackSwitchPixelErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.OnSite_AutoBlackSwitchPixelErrorCode,
                   Title = "WM_Onsite_ABSwitchPixel_Title",
                   HappenInfo = "", CauseInfo = "",
                   ApproachInfo = "WM_Onsite_ABSwitchPixel_Content" } },

             /* メディア管理 */
             //メディアファイル取り込みエラー
             {  ErrorCode.CMS_MediaImportErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_MediaImportErrorCode,
                   Title = "EM_CMS_MIError_Title",
                   HappenInfo = "EM_CMS_MIError_Happen", CauseInfo = "EM_CMS_MIError_Cause",
                   ApproachInfo = "EM_CMS_MIError_Approach" } },

             //拡張子エラー
             {  ErrorCode.CMS_MediaExtentionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_MediaExtentionErrorCode,
                   Title = "EM_CMS_MEError_Title",
                   HappenInfo = "EM_CMS_MEError_Happen", CauseInfo = "EM_CMS_MEError_Cause",
                   ApproachInfo = "EM_CMS_MEError_Approach" } },

             //再生時間エラー
             {  ErrorCode.CMS_MediaTooLongErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_MediaTooLongErrorCode,
                   Title = "EM_CMS_MLError_Title",
                   HappenInfo = "EM_CMS_MLError_Happen", CauseInfo = "EM_CMS_MLError_Cause",
                   ApproachInfo = "EM_CMS_MLError_Approach" } },

             //重複エラー
             {  ErrorCode.CMS_MediaDuplicateErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_MediaDuplicateErrorCode,
                   Title = "EM_CMS_MDError_Title",
                   HappenInfo = "EM_CMS_MDError_Happen", CauseInfo = "EM_CMS_MDError_Cause",
                   ApproachInfo = "EM_CMS_MDError_Approach" } },

             //画像フォーマットエラー
             {  ErrorCode.CMS_ImageFormatErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_ImageFormatErrorCode,
                   Title = "EM_CMS_IError_Title",
                   HappenInfo = "EM_CMS_IError_Happen", CauseInfo = "EM_CMS_IError_Cause",
                   ApproachInfo = "EM_CMS_IError_Approach" } },

             //画像解像度エラー
             {  ErrorCode.CMS_ImageResolutionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_ImageResolutionErrorCode,
                   Title = "EM_CMS_IRError_Title",
                   HappenInfo = "EM_CMS_IRError_Happen", CauseInfo = "EM_CMS_IRError_Cause",
                   ApproachInfo = "EM_CMS_IRError_Approach" } },

             //ビデオコーデックプロファイルエラー
             {  ErrorCode.CMS_VideoProfileErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_VideoProfileErrorCode,
                   Title = "EM_CMS_VError_Title",
                   HappenInfo = "EM_CMS_VError_Happen", CauseInfo = "EM_CMS_VError_Cause",
                   ApproachInfo = "EM_CMS_VError_Approach" } },

             //ビデオ時間エラー
             {  ErrorCode.CMS_VideoDurationErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_VideoDurationErrorCode,
                   Title = "EM_CMS_VDError_Title",
                   HappenInfo = "EM_CMS_VDError_Happen", CauseInfo = "EM_CMS_VDError_Cause",
                   ApproachInfo = "EM_CMS_VDError_Approach" } },

             //ビデオ解像度エラー
             {  ErrorCode.CMS_VideoResolutionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_VideoResolutionErrorCode,
                   Title = "EM_CMS_VResError_Title",
                   HappenInfo = "EM_CMS_VResError_Happen", CauseInfo = "EM_CMS_VResError_Cause",
                   ApproachInfo = "EM_CMS_VResError_Approach" } },
             
             //ビデオフレームレートエラー
             {  ErrorCode.CMS_VideoFramerateErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_VideoFramerateErrorCode,
                   Title = "EM_CMS_VFrError_Title",
                   HappenInfo = "EM_CMS_VFrError_Happen", CauseInfo = "EM_CMS_VFrError_Cause",
                   ApproachInfo = "EM_CMS_VFrError_Approach" } },

             //ビデオビットレートエラー
             {  ErrorCode.CMS_VideoBitrateErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_VideoBitrateErrorCode,
                   Title = "EM_CMS_VBrError_Title",
                   HappenInfo = "EM_CMS_VBrError_Happen", CauseInfo = "EM_CMS_VBrError_Cause",
                   ApproachInfo = "EM_CMS_VBrError_Approach" } },

             //ビデオコーデックエラー
             {  ErrorCode.CMS_VideoCodecErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_VideoCodecErrorCode,
                   Title = "EM_CMS_VCodError_Title",
                   HappenInfo = "EM_CMS_VCodError_Happen", CauseInfo = "EM_CMS_VCodError_Cause",
                   ApproachInfo = "EM_CMS_VCodError_Approach" } },

             //オーディオコーデックエラー
             {  ErrorCode.CMS_AudioCodecErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_AudioCodecErrorCode,
                   Title = "EM_CMS_AcodError_Title",
                   HappenInfo = "EM_CMS_AcodError_Happen", CauseInfo = "EM_CMS_AcodError_Cause",
                   ApproachInfo = "EM_CMS_AcodError_Approach" } },

             //オーディオサンプルレートエラー
             {  ErrorCode.CMS_AudioSamplerateErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_AudioSamplerateErrorCode,
                   Title = "EM_CMS_ASrError_Title",
                   HappenInfo = "EM_CMS_ASrError_Happen", CauseInfo = "EM_CMS_ASrError_Cause",
                   ApproachInfo = "EM_CMS_ASrError_Approach" } },

             //オーディオチャンネルエラー
             {  ErrorCode.CMS_AudioChannelErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_AudioChannelErrorCode,
                   Title = "EM_CMS_AChError_Title",
                   HappenInfo = "EM_CMS_AChError_Happen", CauseInfo = "EM_CMS_AChError_Cause",
                   ApproachInfo = "EM_CMS_AChError_Approach" } },

             //オーディオビット深度エラー
             {  ErrorCode.CMS_AudioBitdepthErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_AudioBitdepthErrorCode,
                   Title = "EM_CMS_ABdError_Title",
                   HappenInfo = "EM_CMS_ABdError_Happen", CauseInfo = "EM_CMS_ABdError_Cause",
                   ApproachInfo = "EM_CMS_ABdError_Approach" } },

             //保存メディアパスエラー
             {  ErrorCode.CMS_MediaPathErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_MediaPathErrorCode,
                   Title = "EM_CMS_MPError_Title",
                   HappenInfo = "EM_CMS_MPError_Happen", CauseInfo = "EM_CMS_MPError_Cause",
                   ApproachInfo = "EM_CMS_MPError_Approach" } },

             //再生リストパスエラー
             {  ErrorCode.CMS_PlayPathErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_PlayPathErrorCode,
                   Title = "EM_CMS_PLError_Title",
                   HappenInfo = "EM_CMS_PLError_Happen", CauseInfo = "EM_CMS_PLError_Cause",
                   ApproachInfo = "EM_CMS_PLError_Approach" } },

             //プレイリストパスエラー
             {  ErrorCode.CMS_PlaylistPathErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_PlaylistPathErrorCode,
                   Title = "EM_CMS_PPError_Title",
                   HappenInfo = "EM_CMS_PPError_Happen", CauseInfo = "EM_CMS_PPError_Cause",
                   ApproachInfo = "EM_CMS_PPError_Approach" } },

             //スケジュールパスエラー
             {  ErrorCode.CMS_SchedulePathErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_SchedulePathErrorCode,
                   Title = "EM_CMS_SError_Title",
                   HappenInfo = "EM_CMS_SError_Happen", CauseInfo = "EM_CMS_SError_Cause",
                   ApproachInfo = "EM_CMS_SError_Approach" } },

             //再描画タイムラインパスエラー
             {  ErrorCode.CMS_TimelineErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.CMS_TimelineErrorCode,
                   Title = "EM_CMS_TError_Title",
                   HappenInfo = "EM_CMS_TError_Happen", CauseInfo = "EM_CMS_TError_Cause",
                   ApproachInfo = "EM_CMS_TError_Approach" } },

             //cmtファイル読み込みエラー
             {  ErrorCode.C_FileImportError_CmtErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.C_FileImportError_CmtErrorCode,
                   Title = "EM_C_FIE_Cmt_Title",
                   HappenInfo = "EM_C_FIE_CmtHappen", CauseInfo = "EM_C_FIE_Cmt_Cause",
                   ApproachInfo = "EM_C_FIE_Cmt_Approach" } },
             


             //DR資産が少ない
             {  ErrorCode.EM_F_DRSVErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.EM_F_DRSVErrorCode,
                   Title = "EM_F_DRSVError_Title",
                   HappenInfo = "EM_F_DRSVError_Happen", CauseInfo = "EM_F_DRSVError_Cause",
                   ApproachInfo = "EM_F_DRSVError_Approach" } },

             //カメラ配置が正しくありません(点群抽出失敗)
             {  ErrorCode.D_DetectionPointErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_DetectionPointErrorCode,
                   Title = "EM_D_DError_Title",
                   HappenInfo = "EM_D_DError_Happen", CauseInfo = "EM_D_DError_Cause",
                   ApproachInfo = "EM_D_DError_Approach" } },

             //エリア自動調整に失敗しました(補正データ作成失敗)
             {  ErrorCode.D_AutoLayoutErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AutoLayoutErrorCode,
                   DispCode = 1001,
                   Title = "EM_D_AError_Title",
                   HappenInfo = "EM_D_AError_Happen", CauseInfo = "EM_D_AError_Cause",
                   ApproachInfo = "EM_D_AError_Approach" } },

             //補正画面数と補正情報が違います(補正情報読み込み失敗)
             {  ErrorCode.D_ReadGeoInfoErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_ReadGeoInfoErrorCode,
                   Title = "EM_D_RGError_Title",
                   HappenInfo = "EM_D_RGError_Happen", CauseInfo = "EM_D_RGError_Cause",
                   ApproachInfo = "EM_D_RGError_Approach" } },

             //表示エリアが狭すぎます(外周計算不正)
             {  ErrorCode.D_ReadPointcsvErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_ReadPointcsvErrorCode,
                   Title = "EM_D_RPError_Title",
                   HappenInfo = "EM_D_RPError_Happen", CauseInfo = "EM_D_RPError_Cause",
                   ApproachInfo = "EM_D_RPError_Approach" } },

             //補正定義算出失敗
             {  ErrorCode.D_GeoCorrectErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_GeoCorrectErrorCode,
                   Title = "EM_D_GError_Title",
                   HappenInfo = "EM_D_GError_Happen", CauseInfo = "EM_D_GError_Cause",
                   ApproachInfo = "EM_D_GError_Approach" } },

             //位置合わせ失敗
             {  ErrorCode.D_CursorErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CursorErrorCode,
                   Title = "EM_D_CError_Title",
                   HappenInfo = "EM_D_CError_Happen", CauseInfo = "EM_D_CError_Cause",
                   ApproachInfo = "EM_D_CError_Approach" } },

             //位置合わせ不正
             {  ErrorCode.D_OutOfAreaErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_OutOfAreaErrorCode,
                   Title = "EM_D_OError_Title",
                   HappenInfo = "EM_D_OError_Happen", CauseInfo = "EM_D_OError_Cause",
                   ApproachInfo = "EM_D_OError_Approach" } },

             //引数不正
             {  ErrorCode.D_ArgumentErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_ArgumentErrorCode,
                   Title = "EM_D_ARError_Title",
                   HappenInfo = "EM_D_ARError_Happen", CauseInfo = "EM_D_ARError_Cause",
                   ApproachInfo = "EM_D_ARError_Approach" } },

             //カーソル座標変換失敗
             {  ErrorCode.D_CursorTransformationErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CursorTransformationErrorCode,
                   Title = "EM_D_CTError_Title",
                   HappenInfo = "EM_D_CTError_Happen", CauseInfo = "EM_D_CTError_Cause",
                   ApproachInfo = "EM_D_CTError_Approach" } },

             //カーソルエリア不正
             {  ErrorCode.D_CursorOutOfAreaErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CursorOutOfAreaErrorCode,
                   Title = "EM_D_COError_Title",
                   HappenInfo = "EM_D_COError_Happen", CauseInfo = "EM_D_COError_Cause",
                   ApproachInfo = "EM_D_COError_Approach" } },

             //EBINFO データ読み込み失敗
             {  ErrorCode.D_ReadEBinfoDataErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_ReadEBinfoDataErrorCode,
                   Title = "EM_D_REBIDError_Title",
                   HappenInfo = "EM_D_REBIDError_Happen", CauseInfo = "EM_D_REBIDError_Cause",
                   ApproachInfo = "" } },

             //点データ取得失敗
             {  ErrorCode.D_ReadPointDataErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_ReadPointDataErrorCode,
                   Title = "EM_D_RPDError_Title",
                   HappenInfo = "", CauseInfo = "EM_D_RPDError_Cause",
                   ApproachInfo = "" } },

             //エリア抽出失敗
             {  ErrorCode.D_AreaExtractionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AreaExtractionErrorCode,
                   Title = "EM_D_AEError_Title",
                   HappenInfo = "", CauseInfo = "EM_D_AEError_Cause",
                   ApproachInfo = "EM_D_AEError_Approach" } },

             //ファイル読み込み失敗
             {  ErrorCode.D_ReadFileErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_ReadFileErrorCode,
                   Title = "EM_D_RFError_Title",
                   HappenInfo = "", CauseInfo = "EM_D_RFError_Cause",
                   ApproachInfo = "" } },

             //サンプリングエリア不正
             {  ErrorCode.D_SamplingAreaErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_SamplingAreaErrorCode,
                   Title = "EM_D_SError_Title",
                   HappenInfo = "", CauseInfo = "EM_D_SArea_Cause",
                   ApproachInfo = "" } },

             //オートフォーカス調整エラー
             {  ErrorCode.D_AF_ContrastLowErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AF_ContrastLowErrorCode,
                   Title = "",
                   HappenInfo = "", CauseInfo = "",
                   ApproachInfo = "" } },

             //オートフォーカス調整エラー
             {  ErrorCode.D_AF_PeakDetectErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AF_PeakDetectErrorCode,
                   Title = "",
                   HappenInfo = "", CauseInfo = "",
                   ApproachInfo = "" } },

             //オートフォーカス調整エラー
             {  ErrorCode.D_AF_CamExposureErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AF_CamExposureErrorCode,
                   Title = "",
                   HappenInfo = "", CauseInfo = "",
                   ApproachInfo = "" } },

             //オートフォーカス調整エラー
             {  ErrorCode.D_AF_LowAPLErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AF_LowAPLErrorCode,
                   Title = "",
                   HappenInfo = "", CauseInfo = "",
                   ApproachInfo = "" } },

             //オートフォーカス調整エラー
             {  ErrorCode.D_AF_AdjustLimitErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_AF_AdjustLimitErrorCode,
                   Title = "",
                   HappenInfo = "", CauseInfo = "",
                   ApproachInfo = "" } },

             //カラーキャリブレーションエラー
             {  ErrorCode.D_CC_AreaExtractionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CC_AreaExtractionErrorCode,
                   Title = "EM_D_CC_AreaExtractionError_Title",
                   HappenInfo = "EM_D_CC_AreaExtractionError_Happen", CauseInfo = "",
                   ApproachInfo = "EM_D_CC_AreaExtractionError_Approach" } },

             //カラーキャリブレーションエラー
             {  ErrorCode.D_CC_DecodeRawImageErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CC_DecodeRawImageErrorCode,
                   Title = "EM_D_CC_DecodeRawImageError_Title",
                   HappenInfo = "EM_D_CC_DecodeRawImageError_Happen", CauseInfo = "",
                   ApproachInfo = "" } },

             //カラーキャリブレーションエラー
             {  ErrorCode.D_CC_UnconvergedErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CC_UnconvergedErrorCode,
                   Title = "EM_D_CC_UnconvergedError_Title",
                   HappenInfo = "EM_D_CC_UnconvergedError_Happen", CauseInfo = "",
                   ApproachInfo = "" } },

             //カラーキャリブレーションエラー
             {  ErrorCode.D_CC_PJSettingErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CC_PJSettingErrorCode,
                   Title = "EM_D_CC_PJSettingError_Title",
                   HappenInfo = "", CauseInfo = "EM_D_CC_PJSettingError_Cause",
                   ApproachInfo = "EM_D_CC_PJSettingError_Approach" } },

             //カラーキャリブレーションエラー
             {  ErrorCode.D_CC_CameraSaturationErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.D_CC_CameraSaturationErrorCode,
                   Title = "EM_D_CC_CameraSaturationError_Title",
                   HappenInfo = "EM_D_CC_CameraSaturationError_Happen", CauseInfo = "",
                   ApproachInfo = "EM_D_CC_CameraSaturationError_Approach" } },
             
             //モデル生成エラー
             {  ErrorCode.S_PatternCreateErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_PatternCreateErrorCode,
                   Title = "EM_S_PCE_Title",
                   HappenInfo = "EM_S_PCE_Happen", CauseInfo = "EM_S_PCE_Cause",
                   ApproachInfo = "EM_S_PCE_Approach" } },

             //データ読み込みエラー
             {  ErrorCode.S_FileReadErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_FileReadErrorCode,
                   Title = "EM_S_FRE_Title",
                   HappenInfo = "EM_S_FRE_Happen", CauseInfo = "EM_S_FRE_Cause",
                   ApproachInfo = "EM_S_FRE_Approach" } },

             //ファイル形式エラー
             {  ErrorCode.S_FileFormatErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_FileFormatErrorCode,
                   Title = "EM_S_FFE_Title",
                   HappenInfo = "EM_S_FFE_Happen", CauseInfo = "EM_S_FFE_Cause",
                   ApproachInfo = "EM_S_FFE_Approach" } },

             //オブジェクト数不整合
             {  ErrorCode.S_MaximumNumErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_MaximumNumErrorCode,
                   Title = "WM_SIM_MOBJECT_Title",
                   HappenInfo = "WM_SIM_MOBJECT_Content",
                   CauseInfo = "",
                   ApproachInfo = "" } },

             //PJマスクデータ(2K形式)取り込みエラー
             {  ErrorCode.S_ImageFormat2kErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_ImageFormat2kErrorCode,
                   Title = "EM_O_RError_Title",
                   HappenInfo = "O_PJ_MaskFileFmtErr2K",
                   CauseInfo = "",
                   ApproachInfo = "" } },

             //PJマスクデータ(4K形式)取り込みエラー
             {  ErrorCode.S_ImageFormat4kErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_ImageFormat4kErrorCode,
                   Title = "EM_O_RError_Title",
                   HappenInfo = "O_PJ_MaskFileFmtErr4K",
                   CauseInfo = "",
                   ApproachInfo = "" } },

             //OBJファイル出力エラー
             {  ErrorCode.S_ObjExportErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_ObjExportErrorCode,
                   Title = "EM_S_OBJExport_Title",
                   HappenInfo = "",
                   CauseInfo = "EM_S_OBJExport_Cause",
                   ApproachInfo = "EM_S_OBJExport_Approach" } },

             //モデル作成エラー
             {  ErrorCode.S_Pair_ModelmissErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.S_Pair_ModelmissErrorCode,
                   Title = "EM_S_Pair_Modelmiss_Title",
                   HappenInfo = "EM_S_Pair_Modelmiss_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_S_Pair_Modelmiss_Approach" } },



             //プロジェクター通信エラー
             {  ErrorCode.PJ_ConnectionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_ConnectionErrorCode,
                   Title = "EM_PJ_ConnectionError_Title",
                   HappenInfo = "EM_PJ_ConnectionError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_ConnectionError_Approach" } },

             //QPD未対応エラー
             {  ErrorCode.PJ_QPDSettingErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_QPDSettingErrorCode,
                   Title = "EM_PJ_QPDSettingError_Title",
                   HappenInfo = "EM_PJ_QPDSettingError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_QPDSettingError_Approach" } },

             //自動座標調整開始エラー
             {  ErrorCode.PJ_AutoAdjustStartErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_AutoAdjustStartErrorCode,
                   Title = "EM_PJ_AutoAdjustStartError_Title",
                   HappenInfo = "EM_PJ_AutoAdjustStartError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_AutoAdjustStartError_Approach" } },

             //プロジェクトレイアウトエラー
             {  ErrorCode.PJ_CC_LayoutErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_CC_LayoutErrorCode,
                   Title = "EM_PJ_CC_LayoutError_Title",
                   HappenInfo = "",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_CC_LayoutError_Approach" } },

             //BL自動座標調整プロジェクトレイアウトエラー
             {  ErrorCode.PJ_BL_LayoutErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_BL_LayoutErrorCode,
                   Title = "EM_PJ_BL_LayoutError_Title",
                   HappenInfo = "",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_BL_LayoutError_Approach" } },
                   
             //解像度不一致エラー
             {  ErrorCode.PJ_ResolutionUnmatchErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_ResolutionUnmatchErrorCode,
                   Title = "EM_PJ_ResolutionUnmatchError_Title",
                   HappenInfo = "",
                   CauseInfo = "EM_PJ_ResolutionUnmatchError_Cause",
                   ApproachInfo = "EM_PJ_ResolutionUnmatchError_Approach" } },

             //型式不一致エラー
             {  ErrorCode.PJ_ModelUnmatchErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_ModelUnmatchErrorCode,
                   Title = "EM_PJ_ModelUnmatchError_Title",
                   HappenInfo = "EM_PJ_ModelUnmatchError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_ModelUnmatchError_Approach" } },

             //プロジェクター未検出エラー
             {  ErrorCode.PJ_NotFoundErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_NotFoundErrorCode,
                   Title = "EM_PJ_NotFoundError_Title",
                   HappenInfo = "EM_PJ_NotFoundError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_PJ_NotFoundError_Approach" } },

             //BLカメラ位置検知失敗
             {  ErrorCode.PJ_AutoAdjust_BL_DetectionErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_AutoAdjust_BL_DetectionErrorCode,
                   Title = "O_CAM_DF_Title",
                   HappenInfo = "O_CAM_DF_Happen",
                   CauseInfo = "",
                   ApproachInfo = "O_CAM_DF_Approach" } },

             //プロジェクター未起動エラー
             {  ErrorCode.PJ_AutoAdjust_StandbyErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.PJ_AutoAdjust_StandbyErrorCode,
                   Title = "EM_O_PJStandbyError_Title",
                   HappenInfo = "EM_O_PJStandbyError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_O_PJStandbyError_Approach" } },

             //AZS自動調整ズームエラー
              {  ErrorCode.O_Projector_AutoAdjust_AutoZoomShift_ZoomErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_Projector_AutoAdjust_AutoZoomShift_ZoomErrorCode,
                   Title = "EM_O_PJ_AZS_AutoZoomError_Title",
                   HappenInfo = "EM_O_PJ_AZS_AutoZoomError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_O_PJ_AZS_AutoZoomError_Approach" } },

             //AZS自動調整シフトエラー
              {  ErrorCode.O_Projector_AutoAdjust_AutoZoomShift_ShiftErrorCode, new ErrorCodeClass()
                 { Code = ErrorCode.O_Projector_AutoAdjust_AutoZoomShift_ShiftErrorCode,
                   Title = "EM_O_PJ_AZS_AutoShiftError_Title",
                   HappenInfo = "EM_O_PJ_AZS_AutoShiftError_Happen",
                   CauseInfo = "",
                   ApproachInfo = "EM_O_PJ_AZS_AutoShiftError_Approach" } },
         };

        /// <summary>
        /// エラー内容詳細をし、リターンする
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static ErrorCodeClass GetErrorInfo(ErrorCode errorCode)
        {
            // The fallback record is created before the lookup, so the method has a record to
            // return even when the code is missing from the table. Its field values come from
            // ErrorCodeClass's own initializers and constructor, not from this table.
            ErrorCodeClass errorInfo = new ErrorCodeClass();

            // The ContainsKey check guards the indexer, so the indexer cannot throw
            // KeyNotFoundException for an unmapped code. For example,
            // GetErrorInfo(ErrorCode.D_AutoLayoutErrorCode) passes the check and gets the entry
            // with Title "EM_D_AError_Title" and DispCode 1001. A code that was never added to the
            // initializer skips the assignment and keeps the fallback record.
            if (ErrorInfos.ContainsKey(errorCode))
                errorInfo = ErrorInfos[errorCode];

            // The caller gets either the record stored in the table or the fallback, and both have
            // the same shape. A caller that needs to tell a missing code apart from a mapped one
            // has to compare fields such as Code or Title itself. Because entries can hold empty
            // strings, an empty Title does not by itself mean the code was unmapped; the D_AF_
            // entries are mapped and still have empty titles.
            return errorInfo;
        }
    }
}
