/*
 * Lists the error and notice codes reported by the dialogs, grouped by the name prefixes as they
 * stand (F_, CAM_, C_, O_, CMS_, D_, S_, PJ_ and others). Only None has an explicit value; each
 * later member is one more than the member before it, so its number comes from its position.
 * Adding, removing or reordering a member therefore changes the number of every member after it
 * wherever a code is cast to int or kept as a number. Some members share a summary text, such as
 * the two F_GetInfo members, yet they remain distinct values and each needs its own handling.
 */
namespace LorviZa.Utilities
{
    /// <summary>
    /// Error codes of the error and notice dialogs. The members are the keys of
    /// ErrorCodeHelper.ErrorInfos, which holds the dialog texts of each; None (the default value)
    /// means no error.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>no error</summary>
        None = 0,
        /// <summary>微調グリッド線作成エラー</summary>
        F_GridLineErrorCode,
        /// <summary>微調グリッド線作成タイムアウト</summary>
        F_GridLineTOErrorCode,
        /// <summary>微調マウスカーソル作成エラー</summary>
        F_PointerCursorErrorCode,
        /// <summary>微調マウスカーソル作成タイムアウト</summary>
        F_PointerCursorTOErrorCode,
        /// <summary>カメラグリッド線作成エラー</summary>
        F_CameraGridErrorCode,
        /// <summary>カメラグリッド線作成タイムアウト</summary>
        F_CameraGridTOErrorCode,
        /// <summary>
        /// This member has no summary. Counting from None = 0, it takes the value 7, right after
        /// F_CameraGridTOErrorCode at 6. Although it shares the EM_ prefix with EM_F_DRSVErrorCode
        /// further down, its number comes from this position, not from that member.
        /// </summary>
        EM_F_DRSTError_TitleCode,
        /// <summary>表示するPJ名称変更タイムアウト</summary>
        F_DisplayNameTOErrorCode,
        /// <summary>
        /// This member has no summary and ends in 1, yet no other F_DisplayNameErrorCode member
        /// exists. Its value is 9, one after F_DisplayNameTOErrorCode at 8. Code that selects a
        /// dialog by this code must use the name with the 1, because the name without it is not
        /// declared.
        /// </summary>
        F_DisplayNameErrorCode1,
        /// <summary>排他パターン作成エラー</summary>
        F_ExclusivePatternErrorCode,
        /// <summary>形状補正ON/OFFエラー</summary>
        F_GeometryEnableErrorCode,
        /// <summary>形状補正ON/OFFタイムアウト</summary>
        F_GeometryEnableTOErrorCode,
        /// <summary>形状補正転送エラー</summary>
        F_GeometryTransferErrorCode,
        /// <summary>エッジブレンディングON/OFFエラー</summary>
        F_EdgeBlendEnableErrorCode,
        /// <summary>エッジブレンディングON/OFFタイムアウト</summary>
        F_EdgeBlendEnableTOErrorCode,
        /// <summary>エッジブレンディング転送エラー</summary>
        F_EdgeBlendTransmissionErrorCode,
        /// <summary>マスキングON/OFFエラー</summary>
        F_MaskingEnableErrorCode,
        /// <summary>マスキングON/OFFタイムアウト</summary>
        F_MaskingEnableTOErrorCode,
        /// <summary>マスキング転送エラー</summary>
        F_MaskingTransmissionErrorCode,
        /// <summary>色補正ON/OFFエラー</summary>
        F_ColorEnableErrorCode,
        /// <summary>色補正ON/OFFタイムアウト</summary>
        F_ColorEnableTOErrorCode,
        /// <summary>色補正転送エラー</summary>
        F_ColorTransmissionErrorCode,
        /// <summary>高調整ON/OFFエラー</summary>
        F_BlackLevelEnableErrorCode,
        /// <summary>高調整ON/OFFタイムアウト</summary>
        F_BlackLevelEnableTOErrorCode,
        /// <summary>高調整転送エラー</summary>
        F_BlackLevelTransmissionErrorCode,
        /// <summary>投影対象設定(接続先PJ取得/再取得)エラー</summary>
        F_ProjectorNameErrorCode,
        /// <summary>投影対象設定(接続先PJ取得/再取得)タイムアウト</summary>
        F_ProjectorNameTOErrorCode,
        /// <summary>平面からの微調整の単色パターンの投影エラー(単色パターン変更エラー)</summary>
        F_MonochromePatternErrorCode,
        /// <summary>マーカー表示(点特定用)エラー</summary>
        F_MarkerErrorCode,
        /// <summary>校正実施処理のネットワーク通信エラー(カメラLAN接続エラー)</summary>
        F_ConnectionErrorCode,
        /// <summary>校正実施処理のネットワーク通信エラー(カメラLAN接続エラー)</summary>
        F_ConnectionAEErrorCode,
        /// <summary>校正実施処理のネットワーク通信エラー(カメラLAN接続エラー)タイムアウト</summary>
        F_ConnectionTOErrorCode,
        /// <summary>情報取得失敗</summary>
        F_GetInfoErrorCode,
        /// <summary>情報取得失敗</summary>
        F_GetInfoTOErrorCode,
        /// <summary>プレイリスト取得エラー</summary>
        F_PlaylistUpErrorCode,
        /// <summary>プレイリスト取得タイムアウト</summary>
        F_PlaylistUpTOErrorCode,
        /// <summary>プレイリスト削除エラー</summary>
        F_DeletePlaylistErrorCode,
        /// <summary>プレイリスト削除タイムアウト</summary>
        F_DeletePlaylistTOErrorCode,
        /// <summary>スケジュール情報取得エラー</summary>
        F_ScheduleUpErrorCode,
        /// <summary>スケジュール情報取得タイムアウト</summary>
        F_ScheduleUpTOErrorCode,
        /// <summary>DR通信エラー</summary>
        F_DRConnectErrorCode,
        /// <summary>DR通信タイムアウト</summary>
        F_DRConnectTOErrorCode,
        /// <summary>DRコマンド実行エラー</summary>
        F_DRCommandErrorCode,
        /// <summary>DRコマンド実行タイムアウト</summary>
        F_DRCommandTOErrorCode,
        /// <summary>プレイリスト再生エラー</summary>
        F_SelectPlaylistErrorCode,
        /// <summary>FWサーバー(MP内)の異常終了</summary>
        F_FMPtoDRKilledErrorCode,
        /// <summary>FWサーバー(MP内)の無応答</summary>
        F_FMPtoDRConnectErrorCode,
        /// <summary>MPアプリとのネットワーク通信できませんでした</summary>
        CAM_ConnectionErrorCode,
        /// <summary>プレイヤーの電池残量が低下しています</summary>
        CAM_BatteryErrorCode,
        /// <summary>オートフォーカス実行時にエラーが発生しました</summary>
        CAM_AutoFocusErrorCode,
        /// <summary>自動露光調整実行時にエラーが発生しました</summary>
        CAM_ExposureErrorCode,
        /// <summary>設定ファイルが破損しているため、設定を初期化し起動しました</summary>
        CAM_ImageDecodeErrorCode,
        /// <summary>プレイヤーと違うシリーズのプロジェクターに接続しています</summary>
        CAM_DifferentCamSeriesErrorCode,
        /// <summary>送信を待機しています</summary>
        CAM_NotReadyErrorCode,
        /// <summary>サービスモード到達パターンが表示されているため撮影を中断しました</summary>
        CAM_ServiceModeErrorCode,
        /// <summary>サービスモードに入っているため、撮影を中断しました</summary>
        CAM_CaptureErrorCode,
        /// <summary>カメラプレイヤーとの通信速度が遅すぎました</summary>
        CAM_NetSpeedErrorCode,
        /// <summary>ファイルが開けないエラー</summary>
        C_FileOpenError_BreakErrorCode,
        /// <summary>ファイルが見つからないエラー</summary>
        C_FileOpenError_NotFoundErrorCode,
        /// <summary>プロジェクト名エラーのエラー</summary>
        C_ProjectName_EmptyErrorCode,
        /// <summary>新規作成のエラー</summary>
        C_CreateNewErrorCode,
        /// <summary>保存処理のエラー</summary>
        C_SaveErrorCode,
        /// <summary>プロジェクトファイルの読み込みのエラー</summary>
        C_FileImportError_PrjErrorCode,
        /// <summary>プロジェクトファイルの読み込みのエラー</summary>
        C_FileImportError_Prj_PJErrorCode,
        /// <summary>プロジェクトファイルの読み込みのエラー</summary>
        C_FileImportError_PrjsErrorCode,
        /// <summary>ファイル拡張子のエラー</summary>
        C_FileOpenError_ExtensionErrorCode,
        /// <summary>致命的なエラー</summary>
        C_UnexpectedFatalerrorErrorCode,
        /// <summary>ファイル保存のエラー</summary>
        C_FileSaveErrorCode,
        /// <summary>中断のエラー</summary>
        C_InterruptBtnErrorCode,
        /// <summary>予期せぬエラー</summary>
        C_UnexpectedErrorCode,
        /// <summary>ファイル書き込みのエラー</summary>
        C_FileWriteErrorCode,
        /// <summary>多重起動のエラー</summary>
        C_MultBootErrorCode,
        /// <summary>アプリ通信のエラー</summary>
        C_CommunicationErrorCode,
        /// <summary>ファイルパスエラー</summary>
        C_FilePathErrorCode,
        /// <summary>ファイル形式エラー</summary>
        C_FileFmtErrorCode,
        /// <summary>ディスクの空き容量が不足しているため、ファイルの読み込みに失敗しました</summary>
        C_FileOpenError_StorageFullErrorCode,
        /// <summary>特定のDLLファイルが見つかりませんでした</summary>
        O_DLLNotFoundErrorCode,
        /// <summary>接続検知中にエラーが発生しました</summary>
        O_ConnectDetectErrorCode,
        /// <summary>マスクファイルの読み込みのエラー</summary>
        O_ReadCustomMaskErrorCode,
        /// <summary>カスタムパターンファイルの読み込みのエラー</summary>
        O_ReadCustomPatternErrorCode,
        /// <summary>カメラ位置補正パターンの測定に失敗しました</summary>
        O_DetectionPointFailErrorCode,
        /// <summary>マウスカーソル機能で使用できるカーソルは4つまでです</summary>
        O_GE_TooManyCursorErrorCode,
        /// <summary>カメラ配置が正しくありません</summary>
        O_CameraLayoutErrorCode,
        /// <summary>データの登録に失敗しました</summary>
        O_CA_DevRegistErrorCode,
        /// <summary>警告: 出力ユニットに設定できる解像度が個数上限により使用できません</summary>
        WM_O_CA_RErrorCode,
        /// <summary>警告:当モデルはリミテッド明るさ計測に対応していません</summary>
        WM_O_CA_LBLErrorCode,
        /// <summary>自動黒レベル調整が完了していないため、リアジャスト調整を停止しました</summary>
        OnSite_AutoBlackNotCompletedErrorCode,
        /// <summary>リアジャスト調整が完了したため、初期輝度サンプリングモードパターンを白単色に戻しました</summary>
        OnSite_AutoBlackSwitchPixelErrorCode,
        /// <summary>メディアファイル取り込みエラー</summary>
        CMS_MediaImportErrorCode,
        /// <summary>拡張子エラー</summary>
        CMS_MediaExtentionErrorCode,
        /// <summary>再生時間エラー</summary>
        CMS_MediaTooLongErrorCode,
        /// <summary>重複エラー</summary>
        CMS_MediaDuplicateErrorCode,
        /// <summary>画像フォーマットエラー</summary>
        CMS_ImageFormatErrorCode,
        /// <summary>画像解像度エラー</summary>
        CMS_ImageResolutionErrorCode,
        /// <summary>ビデオコーデックプロファイルエラー</summary>
        CMS_VideoProfileErrorCode,
        /// <summary>ビデオ時間エラー</summary>
        CMS_VideoDurationErrorCode,
        /// <summary>ビデオ解像度エラー</summary>
        CMS_VideoResolutionErrorCode,
        /// <summary>ビデオフレームレートエラー</summary>
        CMS_VideoFramerateErrorCode,
        /// <summary>ビデオビットレートエラー</summary>
        CMS_VideoBitrateErrorCode,
        /// <summary>ビデオコーデックエラー</summary>
        CMS_VideoCodecErrorCode,
        /// <summary>オーディオコーデックエラー</summary>
        CMS_AudioCodecErrorCode,
        /// <summary>オーディオサンプルレートエラー</summary>
        CMS_AudioSamplerateErrorCode,
        /// <summary>オーディオチャンネルエラー</summary>
        CMS_AudioChannelErrorCode,
        /// <summary>オーディオビット深度エラー</summary>
        CMS_AudioBitdepthErrorCode,
        /// <summary>保存メディアパスエラー</summary>
        CMS_MediaPathErrorCode,
        /// <summary>再生リストパスエラー</summary>
        CMS_PlayPathErrorCode,
        /// <summary>プレイリストパスエラー</summary>
        CMS_PlaylistPathErrorCode,
        /// <summary>スケジュールパスエラー</summary>
        CMS_SchedulePathErrorCode,
        /// <summary>再描画タイムラインパスエラー</summary>
        CMS_TimelineErrorCode,
        /// <summary>cmtファイル読み込みエラー</summary>
        C_FileImportError_CmtErrorCode,
        /// <summary>DR資産が少ない</summary>
        EM_F_DRSVErrorCode,
        /// <summary>カメラ配置が正しくありません(点群抽出失敗)</summary>
        D_DetectionPointErrorCode,
        /// <summary>エリア自動調整に失敗しました(補正データ作成失敗)</summary>
        D_AutoLayoutErrorCode,
        /// <summary>補正画面数と補正情報が違います(補正情報読み込み失敗)</summary>
        D_ReadGeoInfoErrorCode,
        /// <summary>表示エリアが狭すぎます(外周計算不正)</summary>
        D_ReadPointcsvErrorCode,
        /// <summary>補正定義算出失敗</summary>
        D_GeoCorrectErrorCode,
        /// <summary>位置合わせ失敗</summary>
        D_CursorErrorCode,
        /// <summary>位置合わせ不正</summary>
        D_OutOfAreaErrorCode,
        /// <summary>引数不正</summary>
        D_ArgumentErrorCode,
        /// <summary>カーソル座標変換失敗</summary>
        D_CursorTransformationErrorCode,
        /// <summary>カーソルエリア不正</summary>
        D_CursorOutOfAreaErrorCode,
        /// <summary>EBINFO データ読み込み失敗</summary>
        D_ReadEBinfoDataErrorCode,
        /// <summary>点データ取得失敗</summary>
        D_ReadPointDataErrorCode,
        /// <summary>エリア抽出失敗</summary>
        D_AreaExtractionErrorCode,
        /// <summary>ファイル読み込み失敗</summary>
        D_ReadFileErrorCode,
        /// <summary>サンプリングエリア不正</summary>
        D_SamplingAreaErrorCode,
        /// <summary>オートフォーカス調整エラー</summary>
        D_AF_ContrastLowErrorCode,
        /// <summary>オートフォーカス調整エラー</summary>
        D_AF_PeakDetectErrorCode,
        /// <summary>オートフォーカス調整エラー</summary>
        D_AF_CamExposureErrorCode,
        /// <summary>オートフォーカス調整エラー</summary>
        D_AF_LowAPLErrorCode,
        /// <summary>オートフォーカス調整エラー</summary>
        D_AF_AdjustLimitErrorCode,
        /// <summary>カラーキャリブレーションエラー</summary>
        D_CC_AreaExtractionErrorCode,
        /// <summary>カラーキャリブレーションエラー</summary>
        D_CC_DecodeRawImageErrorCode,
        /// <summary>カラーキャリブレーションエラー</summary>
        D_CC_UnconvergedErrorCode,
        /// <summary>カラーキャリブレーションエラー</summary>
        D_CC_PJSettingErrorCode,
        /// <summary>カラーキャリブレーションエラー</summary>
        D_CC_CameraSaturationErrorCode,
        /// <summary>モデル生成エラー</summary>
        S_PatternCreateErrorCode,
        /// <summary>データ読み込みエラー</summary>
        S_FileReadErrorCode,
        /// <summary>ファイル形式エラー</summary>
        S_FileFormatErrorCode,
        /// <summary>オブジェクト数不整合</summary>
        S_MaximumNumErrorCode,
        /// <summary>PJマスクデータ(2K形式)取り込みエラー</summary>
        S_ImageFormat2kErrorCode,
        /// <summary>PJマスクデータ(4K形式)取り込みエラー</summary>
        S_ImageFormat4kErrorCode,
        /// <summary>OBJファイル出力エラー</summary>
        S_ObjExportErrorCode,
        /// <summary>モデル作成エラー</summary>
        S_Pair_ModelmissErrorCode,
        /// <summary>プロジェクター通信エラー</summary>
        PJ_ConnectionErrorCode,
        /// <summary>QPD未対応エラー</summary>
        PJ_QPDSettingErrorCode,
        /// <summary>自動座標調整開始エラー</summary>
        PJ_AutoAdjustStartErrorCode,
        /// <summary>プロジェクトレイアウトエラー</summary>
        PJ_CC_LayoutErrorCode,
        /// <summary>BL自動座標調整プロジェクトレイアウトエラー</summary>
        PJ_BL_LayoutErrorCode,
        /// <summary>解像度不一致エラー</summary>
        PJ_ResolutionUnmatchErrorCode,
        /// <summary>型式不一致エラー</summary>
        PJ_ModelUnmatchErrorCode,
        /// <summary>プロジェクター未検出エラー</summary>
        PJ_NotFoundErrorCode,
        /// <summary>BLカメラ位置検知失敗</summary>
        PJ_AutoAdjust_BL_DetectionErrorCode,
        /// <summary>プロジェクター未起動エラー</summary>
        PJ_AutoAdjust_StandbyErrorCode,
        /// <summary>AZS自動調整ズームエラー</summary>
        O_Projector_AutoAdjust_AutoZoomShift_ZoomErrorCode,
        /// <summary>AZS自動調整シフトエラー</summary>
        O_Projector_AutoAdjust_AutoZoomShift_ShiftErrorCode,
        /// <summary>No table entry: the dialog shows the message its caller passes.</summary>
        Code_0,
        /// <summary>自動調整テストパターン切替え応答なし (no table entry)</summary>
        LO_PROG_LongTimeNoResponseErrorCode_LoadingMsg,
    }
}
