namespace LorviZa.ViewModels.Messager
{
    using System;

    /// <summary>
    /// 信息类
    /// </summary>
    public static class MessageToken
    {
        /// <summary>
        /// Device列表更新
        /// </summary>
        public static string DeviceTreeUpadate = "{12EC69A4-855D-40E8-8B8D-2F5F24D4D9FD}";

        /// <summary>
        /// 選択したDevice改変
        /// </summary>
        public static string DeviceSelected = "{CF1C3045-480B-4DBB-B34A-BA32438C35D6}";

        /// <summary>
        /// 複数Device選択中
        /// </summary>
        public static string MultipleDeviceSelected = Guid.NewGuid().ToString();

        /// <summary>
        /// 複数Deviece 删除
        /// </summary>
        public static string DeleteDevice = Guid.NewGuid().ToString();

        /// <summary>
        /// 選択したNavigationPage
        /// </summary>
        public static string MainWindowNavigatePage = "{FE3BC53B-47A9-4698-8D80-206321CE96BA}";

        /// <summary>
        /// Floating窓表示
        /// </summary>
        public static string FloatingWinShow = "{AC396E9B-6036-4ACB-A741-E15C038CA7A8}";


        /// <summary>
        /// 右Floating窓サイズ改変
        /// </summary>
        public static string FloatingWinChangeSize = "{1A8D8DAE-C4AD-4E4D-9F48-7A69B4B9A04D}";

        /// <summary>
        /// 右Floating窓 クリア
        /// </summary>
        public static string RightFloatingWinCurrentPageClose = "{71220A7B-0D68-4C4F-BF13-72C91FED9D21}";

        /// <summary>
        /// 右Floating窓 カレントページ更新
        /// </summary>
        public static string RightFloatingWinCurrentPageUpdate = "{CF4154B2-6C9A-46B9-BABA-BD26AF7087AB}";

        /// <summary>
        /// 選択したFloating 表示
        /// </summary>
        public static string FloatingCenterWinShow = "{DF09B05D-91D4-4D11-8A95-9648299640B1}";

        /// <summary>
        /// カメラの撮り画像関する表示
        /// </summary>
        public static string CameraLayoutFloatingWinShow = "{BE21A7E2-DA2C-4CBB-9182-44CBE3B77B09}";

        #region [通知コンテンツカーソルWindows表示]

        /// <summary>
        /// 通知コンテンツカーソルの表示
        /// </summary>
        public static string SimContentsCursorFloatingWinShow = "{8B3C58D6-3B2E-44B8-AD16-B13ABE3912F3}";

        /// <summary>
        /// 通知FMPコンテンツカーソルの表示
        /// </summary>
        public static string SimFmpContentsCursorFloatingWinShow = "{E6721CC2-59D1-446C-AD12-C5B2833D3A76}";

        /// <summary>
        /// 通知コンテンツマスク調整の表示
        /// </summary>
        public static string SimContentsMaskingAdjustFloatingWinShow = "{E9D8D5B9-3613-4E67-8D52-DA84EEF9D80A}";

        /// <summary>
        /// 通知FMPコンテンツカーソルの表示
        /// </summary>
        public static string SimFmpContentsCursorDraw = "{8D0032AB-2210-434F-93FB-BAFB42956AC2}";

        /// <summary>
        /// カーソル編集画面を閉じる
        /// </summary>
        public static string RefreshSimContentsCursorFloatingScreenMode = "{EC5C67D0-4686-42FC-B936-2E765CC7C516}";
        #endregion

        /// <summary>
        /// 設置ステータス更新
        /// </summary>
        public static string UpdateContentsEstablishState = "{6FD472A0-66FA-4EFD-9E22-2F7A87F6F0F1}";

        /// <summary>
        /// ツールバー更新
        /// </summary>
        public static string UpdateToolbarEnableState = "{EC7109A2-AD3D-4896-95D5-CCB866FC20ED}";

        /// <summary>
        /// デフォルマ調整画面を閉じる
        /// </summary>
        public static string TransformPageClose = "{1F2F5629-C7B7-4EC1-B318-1795CD9C2051}";

        /// <summary>
        /// 設定画面を閉じる
        /// </summary>
        public static string SettingExpandPageClose = "{903D2100-EA03-43FA-B85D-B0B49F0B5C56}";

        /// <summary>
        /// プレイリストページでドレッグ操作中
        /// </summary>
        public static string RefreshPlaySyncAddPlaylist = "{94F3BE7F-A398-427B-AC7C-A386E81D82E2}";

        /// <summary>
        /// Unity側の窓枠の初期化
        /// </summary>
        public static string SetGlobalWindowSizeAndPos = "{B9C77A09-C588-49D8-84DA-7A549930C411}";

        /// <summary>
        /// カラーマッチング調整画面を開く
        /// </summary>
        public static string InitColorMatchingPopWin = Guid.NewGuid().ToString();

        /// <summary>
        /// 構造物詳しい設置画面を閉じる
        /// </summary>
        public static string StructureSettingPropertiesPageClose = "{BD714247-053D-4A6A-BE7C-6C3894F3ABC5}";

        /// <summary>
        /// 設置情報更新_Unity
        /// </summary>
        public static string DeviceUpdateConfigInfoCenter = Guid.NewGuid().ToString();

        /// <summary>
        /// 設置情報更新_Unity
        /// </summary>
        public static string DeviceUpdateConfigInfoRotation = Guid.NewGuid().ToString();

        /// <summary>
        /// 設置情報更新_Unity
        /// </summary>
        public static string DeviceUpdateConfigInfoScale = Guid.NewGuid().ToString();

        /// <summary>
        /// ステージ座標情報
        /// </summary>
        public static string StageUpdateUserCoordinate = Guid.NewGuid().ToString();

        /// <summary>
        /// Ranging
        /// </summary>
        public static string UpdateStage_Ranging = Guid.NewGuid().ToString();

        /// <summary>
        /// 設置情報更新_Unity
        /// </summary>
        public static string StructureUpdateInfo = Guid.NewGuid().ToString();

        /// <summary>
        /// Scene双击了
        /// </summary>
        public static string SceneItemDoubleClickEvent = Guid.NewGuid().ToString();

        /// <summary>
        /// Scenes更换了
        /// </summary>
        public static string PlaySceneChange = Guid.NewGuid().ToString();

        /// <summary>
        /// 左侧浮窗显示/隐藏
        /// </summary>
        public static string FloatingWinShowOrHide_Left = Guid.NewGuid().ToString();

        /// <summary>
        /// 右侧浮窗显示/隐藏
        /// </summary>
        public static string FloatingWinShowOrHide_Right = Guid.NewGuid().ToString();

        /// <summary>
        /// カメラ設定情報の更新
        /// </summary>
        public static string ContentCameraSettingUpData = "{00D20BC5-0936-48B6-B51C-AAD4EE411D01}";

        #region プロジェクトレイアウト
        /// <summary>プロジェクトレイアウト 初期化更新</summary>
        public static string RefershPjLayout = "{D0F57349-ECE2-42BC-BA35-3C919CA69A48}";

        /// <summary>プロジェクトレイアウト CoordinatePoint初期化更新</summary>
        public static string RefershPjLayout_Rect = "{CF8E5FFB-925D-464B-9736-7B90F2364C20}";

        /// <summary>プロジェクトレイアウト フリー表示の初期化更新</summary>
        public static string RefershPjLayoutFree = "{C28EFD7A-CFAA-4906-B20B-AE9136668FDC}";

        /// <summary>プロジェクトレイアウト 更新</summary>
        public static string UpdatePjLayout = "{A6C2538D-9FC5-4BF5-BAB3-0E817798EF42}";

        /// <summary>プロジェクトレイアウト 追加</summary>
        public static string AddPjLayout = "{BD49BB60-C579-44E5-A2F3-9C78022DD236}";

        /// <summary>プロジェクトレイアウト 削除</summary>
        public static string DeletePjLayout = "{FE4A3A68-8878-4AD5-9643-86585ED5F60D}";

        /// <summary>プロジェクトレイアウト CoordinatePoint削除及びunity</summary>
        public static string DeletePjLayout_Rect = "{583B9B24-5E2D-4270-9818-839BBA2F4743}";
 
        /// <summary>プロジェクトレイアウト ページに切り替え</summary>
        public static string ChangePJLayout = "{E5FBB26D-9EA3-4049-A021-DA215B8F1654}";
 
        /// <summary>カーソル操作 ページに切り替え</summary>
        public static string CursorChangeLayout = "{C37381E7-B32B-450F-8860-309B87B94F8E}";

        /// <summary>FMP通知カーソル操作 ページに切り替え</summary>
        public static string SimFmpCursorChangeLayout = "{06F13B0E-B876-48BA-8622-DE8DC8C1F40A}";

        /// <summary>Sim投光器カーソル操作 ページに切り替え</summary>
        public static string SimProjectorCursorChangeLayout = "{A6BBF507-6D76-457F-B328-4A0DD056C837}";

        /// <summary>投光器カーソル操作 ページに切り替え</summary>
        public static string ProjectorCursorChangeLayout = "{BC8F84A8-AFCB-4CEE-99F9-5393B1C99367}";
        /// <summary>投光器カーソルの作図</summary>
        public static string ProjectorCursorDraw = "{903D0559-A9A7-4FB6-8690-3B5C08C66AF7}";
        /// <summary>Sim投光器カーソルの作図</summary>
        public static string SimProjectorCursorDraw = Guid.NewGuid().ToString();
        /// <summary>Sim投光器カーソルの移動</summary>
        public static string SimProjectorCursorMove = Guid.NewGuid().ToString();

        #endregion

        /// <summary>
        /// キャンパス操作切り替え
        /// </summary>
        public static string SelectPageChangeAction = "{222CF5FB-2D26-4448-8382-1F2408A9F8F0}";

        /// <summary>
        /// オフイライン代替画像を隠す
        /// </summary>
        public static string HideFirstEnterCanvas = "{456CDB44-1DEB-48E4-88EA-EFAF1041336E}";

        /// <summary>
        /// 初期履歴を作成する
        /// </summary>
        public static string InitOriginalHistory = "{F6AA5410-8CD3-4B51-8355-6B485366FBF3}";

        /// <summary>
        /// GEO タイプ切り替え　Quad：Keystone Edgeblend
        /// </summary>
        public static string Change = "{F30C5A44-8A0E-4404-B88B-2B7AC29A8C12}";

        /// <summary>
        /// カメラアクティブ時　投光器画素情報の表示
        /// </summary>
        public static string ImageShow = "{F30C5A44-8A0E-4404-B88B-2B7AC29A8C12}";

        /// <summary>
        /// 全て登録解除
        /// </summary>
        public static string UnregisterAll = Guid.NewGuid().ToString();

        /// <summary>
        /// Layout Typeが変更した
        /// </summary>
        public static string LayoutTypeChange = Guid.NewGuid().ToString();

        /// <summary>
        /// 連携機器情報の更新
        /// </summary>
        public static string LinkedToDevice = Guid.NewGuid().ToString();


        /// <summary>
        /// プロジェクターモードが変更したの通知
        /// </summary>
        public static string RefreshModeChanged = Guid.NewGuid().ToString();

        /// <summary>
        /// プロジェクターモード、 アスペクト変更したの通知
        /// </summary>
        public static string RefreshHVPixelWithModeChanged = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクターモード、プロジェクタリストの更新
        /// </summary>
        public static string RefreshLinkDeviceList = Guid.NewGuid().ToString();
        /// <summary>
        /// Unlike the Guid.NewGuid() keys around it, this key is a fixed literal, so it has the
        /// same value on every run of the process. Any code that compares against this text, or
        /// stores it, keeps matching across restarts. The field is a public static string that is
        /// not readonly, so assigning to it at runtime changes the key for every later registration
        /// and send, but not for handlers that were registered earlier with the old value. Register
        /// and send by reading this field, never by copying the literal text, so that both sides
        /// always agree on the key.
        /// </summary>
        public static string RefreshProjectorList = "{0372FAC3-3803-453E-A57A-CFB399EDF553}";

        /// <summary>
        /// プロジェクターリンクアクション　リンクした機器が上に移動しました
        /// </summary>
        public static string ProjectorMoveUpPjlayoutRect = Guid.NewGuid().ToString();

        /// <summary>
        /// プロジェクターリンクアクション　リンクした機器が下に移動しました
        /// </summary>
        public static string ProjectorMoveDownPjlayoutRect = Guid.NewGuid().ToString();

        /// <summary>
        /// プロジェクターリンクアクション　PROJECTORのレイアウトをUnregister
        /// </summary>
        public static string ProjectorPjlayoutItemUnregister = Guid.NewGuid().ToString();
        /// <summary>
        /// シャッター状態をピクチャーロジックに送信
        /// </summary>
        public static string ProjectorShutterStatusByPjBL = Guid.NewGuid().ToString();
        /// <summary>
        /// シャッター状態をピクチャーロジックに送信
        /// </summary>
        public static string ProjectorPowerStatusByPjBL = Guid.NewGuid().ToString();

        /// <summary>
        /// キャンパスの解像度更新
        /// </summary>
        public static string UpdateCanvasHW = "{AD01D8B1-B587-4743-811A-0519A068C2F6}";

        /// <summary>
        /// プロジェクトテストパターンソートに変更した通知
        /// </summary>
        public static string UpdateProjectorTestPatternSort = Guid.NewGuid().ToString();

        /// <summary>
        /// プレイリスト情報から相関関係を再構築する
        /// </summary>
        public static string GetPlaylistCollection = Guid.NewGuid().ToString();

        /// <summary>
        /// タイムライン上のすべてのプレイリストの制御を更新する
        /// </summary>
        public static string RefreshTimelineChildren = Guid.NewGuid().ToString();

        /// <summary>
        /// プレイリストの名前を追加します。
        /// </summary>
        public static string AddPlaylistName = "{1E974473-FBFA-4659-BE1F-8A91930B7DF5}";

        /// <summary>
        /// プレイリストの名前を修正します。
        /// </summary>
        public static string UpatePlaylistName = "{6CD6F0FE-844E-4B15-B8AA-F467927C9B60}";

        /// <summary>
        /// プレイリストのコレクションからプレイリストの名前を取得します。
        /// </summary>
        public static string GetPlaylistName = "{9D2B1D74-97E3-4E89-9C99-216660A51C18}";

        /// <summary>
        /// タイムラインからその間の距離と再生項目を取得します。
        /// </summary>
        public static string GetPlaylistItems = "{027B0DC7-1975-41BB-87D1-15E13D4A3482}";

        /// <summary>
        /// 削除プリセット回覧
        /// </summary>
        public static string DeletGroupItem = "{0D921C5B-B9D6-403F-9642-0AAC45E42F31}";

        /// <summary>
        /// プリセットを選択し、プロパティページを更新します。
        /// </summary>
        public static string UpdatePropertyPage = "{31E3F3AF-6B15-4A19-8238-1CD1288516EA}";

        /// <summary>
        /// プレイリストを表示します。
        /// </summary>
        public static string ShowPlaylist = "{7B775D3A-0497-46A0-BA5D-3FE1A00026FC}";

        /// <summary>
        /// メディア情報の更新
        /// </summary>
        public static string UpdatePropertyPlayItemControl = Guid.NewGuid().ToString();

        /// <summary>
        /// キューに再生リスト再生を追加
        /// </summary>
        public static string AddPlaylistPlaying = Guid.NewGuid().ToString();

        /// <summary>
        /// キューからプレイリスト再生をクリア
        /// </summary>
        public static string CancelPlaylistPlaying = Guid.NewGuid().ToString();

        /// <summary>
        /// 複数のプレイリスト再生の準備ができていることを通知します
        /// </summary>
        public static string ReadyMultiPlaylistPlaying = Guid.NewGuid().ToString();

        /// <summary>
        /// 複数のプレイリスト再生を停止することを通知します。
        /// </summary>
        public static string CancelMultiPlaylistPlaying = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync または Fmp プレイリスト選択が変更されました。
        /// </summary>
        public static string ChangeSelectedPlaylist = Guid.NewGuid().ToString();

        /// <summary>
        /// Playsync or Fmpの PlaylistStatusを変更する
        /// </summary>
        public static string SetPlaylistPlayStatus = Guid.NewGuid().ToString();

        #region PlaySync
        /// <summary>
        /// PlaySync プレイリスト グループ名を追加します。
        /// </summary>
        public static string AddPlaySyncGroupName = Guid.NewGuid().ToString();

        /// <summary>
        /// マルチスケジュール グループ名を追加します
        /// </summary>
        public static string AddScheduleGroupName = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync プレイリスト グループ名を修正します。
        /// </summary>
        public static string UpatePlaySyncGroupName = Guid.NewGuid().ToString();

        /// <summary>
        /// スケジュールの複数グループの名前を変更します
        /// </summary>
        public static string UpateScheduleGroupName = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync プレイリスト グループ名称を取得します。
        /// </summary>
        public static string GetPlaySyncGroupName = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync グループ内のいずれかグループ単位の再生コントロール
        /// </summary>
        public static string GetSinglePlayData = Guid.NewGuid().ToString();

        /// <summary>
        /// タイムラインの更新
        /// </summary>
        public static string UpdateTimeScaleData = Guid.NewGuid().ToString();

        /// <summary>
        /// メディア情報の更新
        /// </summary>
        public static string UpdateMediaContentName = Guid.NewGuid().ToString();

        /// <summary>
        /// グループ作成
        /// </summary>
        public static string CreatePlaySyncGroup = Guid.NewGuid().ToString();

        /// <summary>
        /// プロパティーページを表示
        /// </summary>
        public static string ShowPropertyPage = Guid.NewGuid().ToString();

        /// <summary>
        /// プロパティーページを非表示
        /// </summary>
        public static string HidePropertyPage = Guid.NewGuid().ToString();
        #endregion

        /// <summary>
        /// Fmp プレイリスト グループ名を取得します。
        /// </summary>
        public static string GetPlaySyncFmpGroupPlaylist = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync 通知Fmp プレイリスト 名称を取得します
        /// </summary>
        public static string GetPlaySyncFmpPlaylist = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaylistControlのスケジュールを手動で修正した時に、変更されたスケジュールグループを取得します
        /// </summary>
        public static string AutoGeneratePlaylistControlOnTimeAxis = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaylistControlの削除を手動で修正した時に、削除されたスケジュールグループを取得します
        /// </summary>
        public static string AutoDeletePlaylistControlOnTimeAxis = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync 再生カーソルの位置を取得します。
        /// </summary>
        public static string GetPlaySyncCursorPos = Guid.NewGuid().ToString();

        /// <summary>
        /// 一時停止リンクアクション　一時停止あるいは一時停止解除
        /// </summary>
        public static string SetPlaySyncPauseStatus = Guid.NewGuid().ToString();
        /// <summary>
        /// The value is created by Guid.NewGuid() when the type is first initialized, so it differs
        /// on every process start and is only meaningful inside one running instance. It must never
        /// be persisted or compared with a stored value. Both the receiver and the sender have to
        /// read this same field. The "D" format that ToString() produces has no braces, so this key
        /// can never equal any of the braced literal keys in this class.
        /// </summary>
        public static string SetConnectionDrServer = Guid.NewGuid().ToString();
        /// <summary>
        /// This key pairs with SetConnectionDrServer but has its own random value, so a handler for
        /// one never receives the other. Like every Guid.NewGuid() key here, it is fixed for the
        /// lifetime of the process once the static fields are initialized, and a new value is
        /// created at the next start.
        /// </summary>
        public static string SetDisConnectionDrServer = Guid.NewGuid().ToString();
        /// <summary>
        /// 更新PackageFileSourceTree
        /// </summary>
        public static string ImportMediaFile = Guid.NewGuid().ToString();

        /// <summary>
        /// PackageToolからのインポート時、プレイリストインポートした
        /// </summary>
        public static string ImportEditPlaylist = Guid.NewGuid().ToString();

        /// <summary>
        /// PackageToolからのインポート時、旧バージョン形式プレイリストインポートした
        /// </summary>
        public static string ImportOldEditPlaylist = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySyncページから他のページへ切り替えた
        /// </summary>
        public static string SwitchPageOffPlaySync = Guid.NewGuid().ToString();

        /// <summary>
        /// UpdatePackageFileSourceTree
        /// </summary>
        public static string RemoveMediaFile = Guid.NewGuid().ToString();

        /// <summary>
        /// グループFMPのPlayStatus
        /// </summary>
        public static string GetGroupPlayOnFmpStatus = Guid.NewGuid().ToString();

        /// <summary>
        /// グループFMPのDR.サーブとの切断
        /// </summary>
        public static string GroupFmpDisconnectDrServer = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync タイムラインを有効にします
        /// </summary>
        public static string PlaySyncTimelinePlaying = Guid.NewGuid().ToString();

        /// <summary>
        /// PlaySync プレイリスト項目が更新された時、Drサーバーのプレイリストも更新する
        /// </summary>
        public static string DeletePlaySyncPlaylist = Guid.NewGuid().ToString();

        /// <summary>
        /// DrサーバーとのやりとじごとにFMPのStatusも更新します
        /// </summary>
        public static string DrCommandCallBackUpdateFmpStatus = Guid.NewGuid().ToString();

        /// <summary>
        /// Fmpの再接続した時のDrサーバーからもらう情報
        /// </summary>
        public static string DrClinetConnectionFmpStatus = Guid.NewGuid().ToString();

        /// <summary>
        /// グループごとで対応した制御
        /// </summary>
        public static string UpdateTimeScaleDataSync = Guid.NewGuid().ToString();

        /// <summary>
        /// プロジェクトのインポート保存開始通知
        /// </summary>
        public static string ImportSaveConfigStart = Guid.NewGuid().ToString();

        /// <summary>
        /// プロジェクトのインポート保存終了通知
        /// </summary>
        public static string ImportSaveConfigEnd = Guid.NewGuid().ToString();

        /// <summary>
        /// プレイリストResolutionを更新する
        /// </summary>
        public static string UpdatePlayListResolution = Guid.NewGuid().ToString();

        /// <summary>
        /// ビデオの更新プレイリストResolution
        /// </summary>
        public static string UpdatePlayListResolutionVideo = Guid.NewGuid().ToString();

        /// <summary>
        /// PlayPlaylistStatusその他のページから取得する
        /// </summary>
        public static string GetPlayStatus = Guid.NewGuid().ToString();

        #region Fmpジオメトリ
        #region 各コントロールの Value Changed Event に対する同期＆再検索が必要な時
        /// <summary>
        /// Fmp auto adjust geo sync enable
        /// </summary>
        public static string RefreshFmpGeoEnable = "{848E08B7-7DD8-48C2-8C42-F08D89D28A31}";
        /// <summary>
        /// Fmp 垂直方向絶対座標 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoCoordinateVAbs = "{198D0960-C49C-4030-B13B-63739773A6F1}";
        /// <summary>
        /// Fmp 水平方向絶対座標 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoCoordinateHAbs = "{D75B2C43-BD5B-49AD-898F-8E956B6ECE82}";
        /// <summary>
        /// Fmp 垂直方向相対座標 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoCoordinateVRel = "{6209C4B3-1BE4-4FC3-BDBA-7769AE284DA2}";
        /// <summary>
        /// Fmp 水平方向相対座標 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoCoordinateHRel = "{D84FBBE3-8E9B-45CB-8E60-2C454F047F03}";
        /// <summary>
        /// Fmp 四隅モードの時の接続方向の回転 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerRotation = "{BCCF915A-403E-4FF7-A0AA-2B57C39181BF}";
        /// <summary>
        /// Fmp Key Stone モードの時の接続方向の回転 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoKeyStoneRotation = "{59095F6E-307F-4BBC-A7DC-86BF53577643}";
        /// <summary>
        /// Fmp 四隅モードの時、フィルターレスのカバー範囲優先する接続方向の回転 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerAutoReduce = "{B977E8FB-8266-46CB-B624-12246A83F9FF}";
        /// <summary>
        /// Fmp Key Stone モードの時、フィルターレスのカバー範囲優先する接続方向の回転 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoKeyStoneAutoReduce = "{EE5A1116-A6AB-4A3F-B51E-10C5CAFC4F3A}";
        /// <summary>
        /// Fmp 四隅モードの時の接続方向の回転 ValueChangedAction ※パネルの毎フレーム送信用
        /// </summary>
        public static string RefreshFmpGeo4CornerRotationFromPanel = "{A12BC848-E658-489A-BC95-A390A7A901F9}";
        /// <summary>
        /// Fmp Key Stone モードの時の接続方向の回転 ValueChangedAction ※パネルの毎フレーム送信用
        /// </summary>
        public static string RefreshFmpGeoKeyStoneRotationFromPanel = "{101F32B6-19DA-49B2-AFDF-AD8D2D46D29D}";
        /// <summary>
        /// Fmp 左上調整量 水平方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerLTH = "{8145A043-1072-4929-976A-9C4A9D134A2A}";
        /// <summary>
        /// Fmp 左上調整量 垂直方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerLTV = "{D73FA05A-1575-4148-B34E-93227378699A}";
        /// <summary>
        /// Fmp 右上調整量 水平方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerRTH = "{A3DACF02-D663-4F32-9018-CE4F7D7542A2}";
        /// <summary>
        /// Fmp 右上調整量 垂直方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerRTV = "{30FE66B8-7FDE-4A37-BA77-160DAFE9F317}";
        /// <summary>
        /// Fmp 左下調整量 水平方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerLBH = "{3C97BAA5-E020-49EF-BB3C-499D9127CCBE}";
        /// <summary>
        /// Fmp 左下調整量 垂直方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerLBV = "{72F06477-DD5C-439D-950E-72C19606182D}";
        /// <summary>
        /// Fmp 右下調整量 水平方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerRBH = "{A01198FE-A7EE-41A0-93D9-4E5FD7EFB369}";
        /// <summary>
        /// Fmp 右下調整量 垂直方向パラメーター ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerRBV = "{C122752F-DBBF-46FA-BFD0-047EA724F7E7}";
        /// <summary>
        /// Fmp 自動調整 画面歪み補正 水平方向 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerLinearityH = "{7410BEAC-0F8C-452E-BFF8-C9DAF0DB168D}";
        /// <summary>
        /// Fmp 自動調整 画面歪み補正 垂直方向 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeo4CornerLinearityV = "{05D4D37A-99F8-4C4D-8A14-433B3B82497A}";
        /// <summary>
        /// Fmp 自動調整 画面歪み調整　Pincushion U
        /// </summary>
        public static string RefreshFmpGeo4CornerPincushionU = "{505E89A0-3C79-495D-BCB0-EFB2CB950B43}";
        /// <summary>
        /// Fmp 自動調整 画面歪み調整　Pincushion D
        /// </summary>
        public static string RefreshFmpGeo4CornerPincushionD = "{09F73486-CBB6-4A41-94A1-F9AF0DDF0281}";
        /// <summary>
        /// Fmp 自動調整　画面歪み調整　Pincushion L
        /// </summary>
        public static string RefreshFmpGeo4CornerPincushionL = "{3B268F9E-ECD0-413F-AE92-DDEA81D62E59}";
        /// <summary>
        /// Fmp 自動調整　画面歪み調整　Pincushion R
        /// </summary>
        public static string RefreshFmpGeo4CornerPincushionR = "{585EFD6C-3E17-4E24-8371-9A6E6E9B1EA6}";
        /// <summary>
        /// Fmp Key Stone モードの時、垂直方向の垂直ストレッチについて ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoKeyStoneVK = "{90027901-54F5-4023-A1CC-528931EB8648}";
        /// <summary>
        /// Fmp Key Stone モードの時、水平方向の垂直ストレッチについて ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoKeyStoneHK = "{356557CC-6862-493B-BE6C-F52FD3A3DFBA}";
        /// <summary>
        /// Fmp Key Stone モードの時、垂直方向台形歪みの垂直ストレッチについて ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoKeyStoneVB = "{C1C797BA-8B75-4A49-BDB6-80D37EB9DD04}";
        /// <summary>
        /// Fmp Key Stone モードの時、水平方向台形歪みの垂直ストレッチについて ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoKeyStoneHB = "{20831BD2-FC65-4EE1-98B6-C2D10D509843}";
        /// <summary>
        /// Fmp グリッド　横方向の分割数 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoOptGridNumH = "{D6A96F74-A6EF-43A1-BCA9-B4B984841249}";
        /// <summary>
        /// Fmp グリッド　縦方向の分割数 ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoOptGridNumV = "{B2E2F46E-9F16-46F6-8BE5-F9ECC8E328E9}";
        /// <summary>
        /// Fmp 制御点位置カーソル ValueChangedAction
        /// </summary>
        public static string RefreshFmpGeoOptCursor = "{6CCE6AFD-A5CF-4119-A3CE-1577AD2EE6C2}";
        /// <summary>
        /// Fmp グリッド表示 Visibility ValueChangedAction
        /// </summary>
        public static string ShowFmpGeoOptGrid = "{29873681-47DE-4EF1-9C77-9BC0F1068BFC}";
        #endregion

        /// <summary>
        /// スライドバーのマウスアップに対する同期＆再検索が必要な時
        /// カーソル操作による指定位置決定
        /// </summary>
        public static string RefreshFmpGeoCoordinateEnable = "{6786767B-BC08-4105-A1C9-876E7C2B3534}";
        #endregion

        #region Projectorジオメトリ
        #region 各コントロールのValue Changed Event に対する同期＆再検索が必要な時
        /// <summary>
        /// プロジェクター ジオメトリ モジュール保存機能 Event
        /// </summary>
        public static string RefreshProjectorGeoSaveIn = "{E53EA85B-3B83-48F7-93F2-33DEC6D2A92E}";
        /// <summary>
        /// プロジェクター auto adjust geo sync enable
        /// </summary>
        public static string RefreshProjectorGeoCoordinateEnable = "{C56B9EE3-26E3-4C38-81E1-CFE56E4D8BE6}";
        /// <summary>
        /// プロジェクター アスペクト比 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoAspectRatio = "{3552F20F-76CD-417D-B646-AEA850B3B6E3}";
        /// <summary>
        /// プロジェクター 垂直方向座標 UnityプロジェクトViewから通知あり
        /// </summary>
        public static string RefreshProjectorGeoCoordinateV = "{01BD9601-D353-4534-B7E2-6660F42542BC}";
        /// <summary>
        /// プロジェクター 水平方向座標 UnityプロジェクトViewから通知あり
        /// </summary>
        public static string RefreshProjectorGeoCoordinateH = "{F4BB3EF4-8CE7-4275-978B-C0B327CFE83B}";
        /// <summary>
        /// プロジェクター 垂直方向絶対座標 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoCoordinateVAbs = "{70A418C7-E1F5-4BDC-A8A7-CC1C95B746C4}";
        /// <summary>
        /// プロジェクター 水平方向絶対座標 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoCoordinateHAbs = "{DB5CA63A-C860-4290-BCEB-F414CD51C0EE}";
        /// <summary>
        /// プロジェクター 垂直方向相対座標 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoCoordinateVRel = "{AC5C1C23-1183-4A42-BF71-975F72642766}";
        /// <summary>
        /// プロジェクター 水平方向相対座標 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoCoordinateHRel = "{7BCB1AF2-BCB1-4664-AD17-4BEE6CC9C459}";
        /// <summary>
        /// プロジェクター ジオメトリ モジュール補正機能On/Off UnityプロジェクトViewから通知あり
        /// </summary>
        public static string RefreshProjectorGeoEnable = "{C5A01282-9413-4ED6-99F2-D60CB32695B5}";
        /// <summary>
        /// プロジェクター グリッド 横方向の分割数 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoOptGridNumH = "{1DB16B3B-4E4C-4AFA-8D31-6173F9887A9B}";
        /// <summary>
        /// プロジェクター グリッド 縦方向の分割数 ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoOptGridNumV = "{03E00580-76C2-4D66-946F-00090316DC70}";
        /// <summary>
        /// プロジェクター 制御点位置カーソル ValueChangedAction
        /// </summary>
        public static string RefreshProjectorGeoOptCursor = "{C1FDC692-ED17-4877-B470-0313B5A1A298}";
        /// <summary>
        /// プロジェクター グリッド表示 Visibility ValueChangedAction
        /// </summary>
        public static string ShowProjectorGeoOptGrid = "{E66A735D-6375-475D-A76E-3B75F86F1B87}";
        /// <summary>
        /// 自動調整時に保持しておくWarpData
        /// </summary>
        public static string StoreLastWarpData = "{E522D1BE-76C4-461F-9820-1971C58A79C3}";
        /// <summary>
        /// プロジェクター ジオメトリ モジュール保存機能 からで同期する
        /// </summary>
        public static string ProjectorModuleStoreConfirm = "{DDA83BC8-4473-480B-8147-F27598CF16CD}";
        /// <summary>
        /// OPTICAL調整実行後、手動調整画面開く前に呼び出す
        /// </summary>
        public static string ProjectorGeoReload = "{331565D5-B343-414D-9019-8B8C242FE19D}";
        /// <summary>
        /// This fixed literal is shared only through this field. Static field initializers run in
        /// textual order before the class is first used, so the value is already set whenever any
        /// recipient registers. Because the field is not readonly, reassigning it detaches existing
        /// registrations from later sends.
        /// </summary>
        public static string ProjectorGeoDeactive = "{FCB5DECE-F936-4559-AFEF-55C92AF25F51}";
        /// <summary>
        /// This key is the counterpart of ProjectorGeoDeactive for the Fmp geometry side. It is a
        /// separate braced literal, so the two deactivation notifications never reach each other's
        /// handlers. Keep the two values distinct when editing either one.
        /// </summary>
        public static string FmpGeoDeactive = "{2F28209C-3AC2-4ACE-AD43-ECFCFC36B014}";
        #endregion
        
        #endregion

        #region Fmpエッジブレンド
        /// <summary>
        /// コントロールの Value Changed Event に対する同期＆再検索が必要な時
        /// Edge Blend 左側の開始点
        /// </summary>
        public static string LinkFmpEbLeftStartPos = "{057A71F4-7DB8-4095-9EC9-BC5CD0A7A992}";
        /// <summary>
        /// Edge Blend 左側の終了点
        /// </summary>
        public static string LinkFmpEbLeftEndPos = "{09DC5A02-5142-4A30-A3A3-C91B3A716D53}";
        /// <summary>
        /// Edge Blend 上側の開始点
        /// </summary>
        public static string LinkFmpEbUpperStartPos = "{4C005021-2FEF-4313-8D2F-B0D7A8B0B892}";
        /// <summary>
        /// Edge Blend 上側の終了点
        /// </summary>
        public static string LinkFmpEbUpperEndPos = "{E6B372BB-9BCD-4537-B569-008232894F48}";
        /// <summary>
        /// Edge Blend 右側の開始点
        /// </summary>
        public static string LinkFmpEbRightStartPos = "{156EB9F0-5252-4B81-89DA-CDBE4FC5E026}";
        /// <summary>
        /// Edge Blend 右側の終了点
        /// </summary>
        public static string LinkFmpEbRigntEndPos = "{684E97FD-0A87-4735-A26F-963136B5C09C}";
        /// <summary>
        /// Edge Blend 下側の開始点
        /// </summary>
        public static string LinkFmpEbLowerStartPos = "{241CBF2A-A04E-433F-8D55-D76E964FD616}";
        /// <summary>
        /// Edge Blend 下側の終了点
        /// </summary>
        public static string LinkFmpEbLowerEndPos = "{9080C304-0841-4A25-B4C8-80276F290E28}";       
        #endregion

        #region プロジェクターマスク
        /// <summary>
        /// 選択したプロジェクトマスク
        /// </summary>
        public static string MaskSelectedChange = "{FA711C41-15ED-43EB-888E-E0E0431A3EAC}";
        /// <summary>
        /// プロジェクトマスク画像をクリアする
        /// </summary>
        public static string MaskReset = "{6677408E-445D-4780-B7DE-8C67DDE1469F}";
        /// <summary>
        /// プロジェクトマスク画像を送信する
        /// </summary>
        public static string MaskUpload = "{045BDE15-9A03-4624-A2A0-67117AF6F3F8}";
        /// <summary>
        /// プロジェクトグラデーションを送信する
        /// </summary>
        public static string MaskGradation = "{DB8057F8-6DC7-4701-AEF7-9269DA181BCC}";
        /// <summary>
        /// プロジェクトグラデーション の枠の情報
        /// </summary>
        public static string MaskGradationBorder = "{75C72381-F46C-414F-B165-83DF1E7B37DB}";
        /// <summary>
        /// マスクマーカーの状態をUnityに送信
        /// </summary>
        public static string MaskUpdateMarker = "{6D840981-5BE3-442E-9C65-E56FEDF3A7F3}";

        #endregion

        #region コンテンツマスク関して
        /// <summary>
        /// 選択したコンテンツマスク
        /// </summary>
        public static string ContentsMaskSelectedChange = Guid.NewGuid().ToString();
        /// <summary>
        /// コンテンツマスク画像をクリアする
        /// </summary>
        public static string ContentsMaskReset = Guid.NewGuid().ToString();
        /// <summary>
        /// コンテンツマスク画像を送信する
        /// </summary>
        public static string ContentsMaskUpload = Guid.NewGuid().ToString();
        /// <summary>
        /// コンテンツグラデーションを送信する
        /// </summary>
        public static string ContentsMaskGradation = Guid.NewGuid().ToString();
        /// <summary>
        /// コンテンツグラデーション の領域幅
        /// </summary>
        public static string ContentsMaskGradationBorder = Guid.NewGuid().ToString();
        /// <summary>
        /// Unityからのコンテンツマスクの画像サイズを変更通知
        /// </summary>
        public static string ContentsMaskImageSizeChange = Guid.NewGuid().ToString();
        /// <summary>
        /// 履歴データをクラスに保存通知
        /// </summary>
        public static string ContentsSaveMaskHistory = Guid.NewGuid().ToString();
        /// <summary>
        ///  履歴画面の表示
        /// </summary>
        public static string ContentsShowMaskHistory = Guid.NewGuid().ToString();
        /// <summary>
        ///  履歴ボタンの活性化通知
        /// </summary>
        public static string ContentsMaskUpMessage = Guid.NewGuid().ToString();
        #endregion
        #region 低輝度補正機能

        /// <summary>
        /// 低輝度画像をロードする
        /// </summary>
        public static string BlcakLevelMaskUpload = Guid.NewGuid().ToString();

        #endregion


        /// <summary>
        /// スケジュールの更新
        /// </summary>
        public static string SchudleUpdate = "{282DB626-60BC-46CB-9984-2270094B1C5B}";

        /// <summary>
        /// カレンダーの読み込みが完了したことを通知
        /// </summary>
        public static string CalendarLoaded = "{37B3C448-2689-4377-A945-9D4BC3980654}";

        /// <summary>
        /// VMから選択された日付が変更されたことを通知
        /// </summary>
        public static string SelectedDateChanged = "{4211D3B4-4DD0-4F2A-AFC8-F534E12D0340}";

        /// <summary>
        /// 実施スケジュールの情報を Msg でPlayListモデルに渡し更新しPlayListのタイムテーブル情報をで渡す
        /// </summary>
        public static string ScheduleInfoUpdated = "{3365937F-C537-411B-8CB0-04A935FBCF3C}";

        /// <summary>
        /// タイムテーブルが Playlist モデルから更新されたという通知が Msg で来た場合に
        /// </summary>
        public static string TimeTableInfoUpdated = "{A8BAD7A1-3E3F-4459-A797-189C414FF5E9}";

        /// <summary>
        /// 項目選択表示が選択解除されたら
        /// </summary>
        public static string PropertySectionHidden = "{A8C19DE6-8C79-4C21-AFBD-2C7DD003CE68}";
        /// <summary>
        /// タイムテーブルを削除するという通知
        /// </summary>
        public static string ClearTimeTable = "{D3D8DC4D-3286-40F5-9D7B-268670E8D4A3}";

        /// <summary>
        /// Basic Mode もしくは Period Mode (0 もしくは 1)
        /// </summary>
        public static string SetSelectMode = "{A12D1D52-44BC-4DE4-B915-4EFE754F5480}";

        /// <summary>
        /// カレンダーControlの更新した通知
        /// </summary>
        public static string UpdateCalendarProperty = "{C641962A-3390-4D03-968D-33D761621617}";

        /// <summary>
        /// 新しいスケジュール追加
        /// </summary>
        public static string AddNewSchedule = "{C717811A-9B10-4F01-A342-7A6CAC788084}";

        /// <summary>
        /// 新しいタイムテーブルを追加
        /// </summary>
        public static string AddNewTimeTable = "{AAE18EE1-197B-4B39-AFC1-1A1FE77CD67F}";

        /// <summary>
        /// 12H順か24H順に表示の切り替える
        /// </summary>
        public static string ChgTimeTableTimeFormat = "{309F873F-3D3A-462C-B602-5E7D6145DF91}";

        /// <summary>
        /// カレンダーの情報を更新し、UI を再描画します
        /// もしくは
        /// カレンダーの表示を再読み込みし、カレンダーのコンテンツを生
        /// 成および配置するよう通知します
        /// </summary>
        public static string CalendarInfoUpdate = "{A7064FF8-D086-457F-A847-167C70238726}";

        /// <summary>
        /// 選択したスケジュールの情報を再読み込みしカレンダー表示を更新する
        /// </summary>
        public static string UpdateCalendarInfo = "{0FF44ECF-8833-47E1-81EC-B37C5F10125D}";

        /// <summary>
        /// 画面左側のタイムテーブルの更新通知を受けて、カレンダー表示を更新する
        /// </summary>
        public static string UpdateTimeTableInfoInCalendar = "{C1581FE5-A4A4-471F-A7BD-B48C5C62E077}";

        /// <summary>
        /// 既存のスケジュールを編集するときにスケジュールの情報を入力する
        /// </summary>
        public static string EditScheduleInfo = "{35160A35-1294-4BFC-8442-2D93E99FDA48}";

        /// <summary>
        /// 新しいスケジュールを作っている時、表示詳細情報をイニシャライズする
        /// </summary>
        public static string InitScheduleDayProperty = "{9676457D-9F68-4CE2-BCD1-979E00404F41}";

        /// <summary>
        /// 新しいスケジュールPlayListの表示画面をアップデート
        /// </summary>
        public static string RefreshPlayList = "{A8B7C167-13FE-4AD7-AC0A-765DA06E119F}";

        /// <summary>
        /// MainViewのタイトル更新
        /// </summary>
        public static string SetMainViewTitle = "{655F377D-1DB4-47B0-9FC5-D9F061666B05}";

        /// <summary>
        /// 左側のメニューバーが選択されました
        /// </summary>
        public static string OnNavigationItem = "{59EF7F2B-9BB8-44D3-863D-2BB5C3C9D0A4}";

        /// <summary>
        /// FMPから送られたケースのタイムテーブルが変更されたメッセージにより PlayList のコンテンツ、タイムテーブルを更新
        /// </summary>
        public static string RefreshPlayListFmp = "{9A894186-3D6D-4F7A-8DBB-58F3CB9C0960}";

        /// <summary>
        /// FMPから送られたケースのPlayListに登録されているスケジュール情報が更新されたメッセージにより 対象スケジュールのプレイリスト情報を更新します。
        /// </summary>
        public static string RefreshScheduleFmp = "{686B3EB1-0603-439D-B765-F2B7AB15D852}";

        /// <summary>
        /// 変更されたタイムテーブルのInfo、変更タイムテーブル情報に更新
        /// </summary>
        public static string RefreshTimetable = "{DC1DAD25-2B06-4999-BC9A-C5CF252ECA26}";

        /// <summary>
        /// 『Redis Trans SUB SET TImeTable』情報が来たことで、タイムテーブル情報の変更が必要な場合に
        /// 通知する。
        /// 全てのタイムテーブル情報が更新、そしてタイムテーブルの情報を変更テーブルの情報に変更する
        /// </summary>
        public static string RefreshAllTimetable = "{07534C53-0784-4E83-A571-D0A126747407}";

        /// <summary>
        /// 『Redis Trans SUB SET SCHEDULE』のスケジュール情報が変更された場合に、
        /// 全スケジュールの情報更新
        /// </summary>
        public static string RefreshAllSchedule = "{9FB49E20-FD30-4C7A-927D-745D2DBBB28F}";

        /// <summary>
        /// 置き換えが必要なメディア情報更新の通知
        /// </summary>
        public static string RefreshReplaceLosedMedia = Guid.NewGuid().ToString();
        /// <summary>
        /// メディアが使われていないため、スケジュールを削除した
        /// </summary>
        public static string DeletedSchedule = Guid.NewGuid().ToString();

        /// <summary>
        /// FMPの選択情報に戻り
        /// </summary>
        public static string CheckOrUnCheckFmp = Guid.NewGuid().ToString();

        /// <summary>
        /// プレイリリストページのカーレンダーの選択モード変更通知
        /// </summary>
        public static string RefreshCalendarSelectedMode = Guid.NewGuid().ToString();
        /// <summary>
        /// メインページはカメラページ切り替え
        /// </summary>
        public static string CameraPageOnNavigationItem = Guid.NewGuid().ToString();
        /// <summary>
        /// メインページはカメラページ切り替え(SIMに)
        /// </summary>
        public static string SimCameraPageOnNavigationItem = Guid.NewGuid().ToString();
        /// <summary>
        /// プレイリストの画面選択中のDay変更通知
        /// </summary>
        public static string CalendarUpdateSelectedDay = Guid.NewGuid().ToString();

        /// <summary>
        /// メディア素材置き換え中
        /// </summary>
        public static string AutoReplaceMedia= Guid.NewGuid().ToString();

        /// <summary>
        /// プロパティーページ移動
        /// </summary>
        public static string UpdatePropertyPageMove = Guid.NewGuid().ToString();

        #region カラー調整機能
        /// <summary>
        /// 選択したプロジェクトの情報を渡し
        /// </summary>
        public static string ColorsAdjustUpdate = "{C6AE4815-E62E-4CE6-8398-B3A5B57D6811}";

        /// <summary>
        /// 選択した情報のChanage
        /// </summary>
        public static string BlackLevelSelectedChange = "{986DBE87-3530-4239-80C9-109277E031D9}";

        /// <summary>
        /// This key is created per process by Guid.NewGuid(), unlike the neighbouring BlackLevel
        /// keys, which are fixed braced literals. Its value cannot appear in saved data or be
        /// matched by text from outside the process, and it never equals any of the braced keys.
        /// </summary>
        public static string BlackLevelAddResetUndoHistory = Guid.NewGuid().ToString();
        /// <summary>
        /// Resetはマスク or ブロック情報
        /// </summary>
        public static string BlackLevelReset = "{A1E7244F-E8F1-47BF-950C-2DEFE1650D44}";

        /// <summary>
        /// 投光可能エリア決定のマスク or ブロック情報
        /// </summary>
        public static string BlackLevelUpload = "{F14CE218-9469-42C1-BD4B-F986F235A97D}";

        /// <summary>
        /// View 的に選択したプロジェクトが変わった時
        /// </summary>
        public static string BlackLevelSelectedUpdate = "{1ECB7ED7-0FDE-4044-A7FA-ACD81235FAFE}";

        /// <summary>
        /// Unity上の座標をViewMode に渡して
        /// </summary>
        public static string BlackLevelMouseMoveCoordinates = "{96D43F46-6BBD-4A2A-9D63-3052E3FB3F18}";

        /// <summary>
        /// マーカーの状態をUnityに送信
        /// </summary>
        public static string BlackLevelUpdateMarker = "{089A595C-0171-4E4E-814B-20B9BB19EA69}";

        /// <summary>
        /// 投光エリアの選択用公開_Visibility＝Visibleの要素にイベントをセットした直後
        /// </summary>
        public static string BlackLevelAddPolygon = "{376B1B58-80CF-4C04-881C-B5367B227D86}";

        /// <summary>
        /// 1．領域決定ボタンによる保存時
        /// 2．点のドラッグを終了した時
        /// →背面投影エリア選択 is　背面：ブロック&or マスク
        /// </summary>
        public static string BlackLevelRefreshPolygon = "{A1B19062-D934-4C00-986C-D97651A8E079}";
        #endregion
        /// <summary>
        /// アクティベーションからVM通知
        /// </summary>
        public static string ActivationSetting = "{5C29587E-32CE-4E8F-8212-53B0D8F31B23}";

        /// <summary>
        /// メニュのVisibility更新
        /// </summary>
        public static string NavigationItemVisibility = "{A4DA98DA-D81F-4B6D-B159-B40D91066BD1}";

        /// <summary>
        /// ライセンス認証状態のイニシャライズ、全体ViewModelに通知
        /// </summary>
        public static string NotifyLicenseRegistrationStatus = Guid.NewGuid().ToString();

        /// <summary>
        /// ライセンス認証状態のイニシャライズ、調整機能ページのVMに通知
        /// </summary>
        public static string NotifyLicenseColorAdjustPlugin = Guid.NewGuid().ToString();

        /// <summary>
        /// Unityコンテンツ調整画面で変更し、VMで受ける通知
        /// </summary>
        public static string ContentsViewToModel = "{44C62292-26BD-462B-9000-65F71C8F7DC7}";

        /// <summary>
        /// 右のListBoxで上下移動したデータをUnityコンテンツ調整画面に通知
        /// </summary>
        public static string ContentsModelToView = "{0567C21D-7D75-41AF-BB63-B0C52490724D}";

        /// <summary>
        /// 一番上スクリーンのShapeを通知
        /// </summary>
        public static string TopVisualShape = "{3D16A589-F1F4-4B51-A804-9B5ED8477BF6}";

        /// <summary>
        /// プロジェクトコンテンツの上の横方向のRadioButtonを更新した通知　
        /// インポートの時、すべてのレイアウト操作削除通知
        /// </summary>
        public static string ContentsChange = "{F58977D5-BAB3-4547-81A2-5973C9D5D1A1}";

        /// <summary>
        /// プロジェクトレイアウト更新
        /// </summary>
        public static string UpdatePjLayoutOne = "{F7D12752-4959-4AE0-BC16-D8948CF4FCDB}";

        /// <summary>
        /// コンテンツメッセージ通知
        /// </summary>
        public static string UpdateContentAreaHintMsg = "{F03F1D9A-8187-41A3-8DAB-84A1AB468BEF}";

        /// <summary>
        /// コンテンツ外枠の変更
        /// </summary>
        public static string RefershBaseContents = "{628360CF-563B-40FF-BCE0-D3E64B5B8998}";

        /// <summary>
        /// 設置情報更新
        /// </summary>
        public static string UpdateBaseContents = "{DD5A1136-740C-4459-A8F3-4E48711E546B}";

        /// <summary>
        /// コンテンツ外枠の削除
        /// </summary>
        public static string DeleteBaseContents = "{3E7C2EB7-28EC-4944-AAB8-304F7C54AC4C}";

        /// <summary>
        /// レイアウト 設置情報の削除
        /// </summary>
        public static string DeletePjLayoutOne = "{91DF0F6C-F37F-46F2-986C-6FC364FF951C}";

        /// <summary>
        /// UIから最上部のVisual要素削除
        /// </summary>
        public static string TopVisualShapeBaseContents = "{EA79C17C-0BCB-49FC-AD54-E64077F5FE2E}";

        /// <summary>
        /// PJレイアウトと投光エリア選択範囲の通知
        /// </summary>
        public static string TopVisualShapePjLayout = "{AE4DCFF0-3AC8-4EE4-9F83-348FE96AF68C}";

        /// <summary>
        /// 投光エリアと拘束領域の選択エリアをアンロード
        /// </summary>
        public static string UnregisterAllRootPanel = Guid.NewGuid().ToString();

        /// <summary>
        /// 投光エリアの選択領域を削除する
        /// </summary>
        public static string DeleteBaseContent = Guid.NewGuid().ToString();

        /// <summary>
        /// 保存した初期設置情報の削除
        /// </summary>
        public static string DeleteAllContour = Guid.NewGuid().ToString();

        /// <summary>
        /// 左側のメニューバーの選択を変更
        /// </summary>
        public static string SetNavigationPageIndex = "{89E98A2F-B9D3-4AA1-94BC-E988FED151C7}";

        #region DeleteDeviceTree
        /// <summary>
        /// FMP通信できないの場合、DeviceTree削除
        /// </summary>
        public static string DeleteFMPInTree = "{F62C3F46-9976-4F5D-BD3C-385D9DB8B567}";

        /// <summary>
        /// カメラ通信できないの場合、DeviceTree削除
        /// </summary>
        public static string DeleteCameraInTree = "{010D4EF2-B347-473C-A1DA-56EFEAD01409}";
        #endregion

        /// <summary>
        /// 投光器のレイアウト操作追加
        /// </summary>
        public static string ContentsProjectosAddLayOut = Guid.NewGuid().ToString();
        /// <summary>
        /// 投光器のレイアウト操作削除
        /// </summary>
        public static string ContentsProjectosDeleteLayOut = Guid.NewGuid().ToString();
        /// <summary>
        /// 投光器の操作ボタン有効化
        /// </summary>
        public static string ContentsProjectorUpdateStack = Guid.NewGuid().ToString();
        /// <summary>
        /// コンテンツ調整函数からコンテンツデータを履歴スタックに追加(View)
        /// </summary>
        public static string ViewContentsDataToUndo = Guid.NewGuid().ToString();
        /// <summary>
        /// カメラの分かれ目情報
        /// </summary>
        public static string CalculateEdgeToUndo = Guid.NewGuid().ToString();
        /// <summary>
        /// 分かれ目調整モードが終了
        /// </summary>
        public static string CalculateEdgeActivate = Guid.NewGuid().ToString();
        /// <summary>
        /// 分かれ目調整モードでプロジェクトと重なっているPointを更新
        /// </summary>
        public static string UpdateFMPCalculateEdgeImage  = Guid.NewGuid().ToString();
        /// <summary>
        /// 自動調整によって、CsvPointが取得できたかを知った
        /// </summary>
        public static string SetAutoJustCsvPoints = "{424618BE-FA2F-461E-9FAB-B3301C67D305}";
        /// <summary>
        /// ズームシフトでズームギャラリー_投光範囲選択状態の変更通知
        /// </summary>
        public static string CameraZoomInPagesClose = Guid.NewGuid().ToString();

        /// <summary>
        /// ズームシフトでカメラ画像をData(Texture2Dデータ)
        /// </summary>
        public static string CameraImageClose = Guid.NewGuid().ToString();
        /// <summary>
        /// SettingWindow起動時及びMainWindow起動時関数での設定更新後に再度SettingPageの言語が変わる
        /// </summary>
        public static string SettingUpdateLangText = Guid.NewGuid().ToString();
        /// <summary>
        /// タイムテーブルの拡大縮小・カーソル操作対象変更
        /// </summary>
        public static string ChangeTimetableEditSectionZoomRatio = Guid.NewGuid().ToString();
        /// <summary>
        /// AutoAdjustコントローラ　有効無効
        /// </summary>
        public static string UpdateAutoAdjustEnable = Guid.NewGuid().ToString();
        /// <summary>
        /// AutoAdjustコントローラ　開始
        /// </summary>
        public static string AutoAdjustStart = Guid.NewGuid().ToString();
        /// <summary>
        /// AutoAdjustコントローラ　終了
        /// </summary>
        public static string AutoAdjustEnd = Guid.NewGuid().ToString();
        /// <summary>
        /// カメラステータス更新
        /// </summary>
        public static string UpdateCameraStatus = Guid.NewGuid().ToString();
        /// <summary>
        /// デバイス表示名更新
        /// </summary>
        public static string UpdateDeviceName = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクトレイアウト レイアウト情報の初期化
        /// </summary>
        public static string PJInitLayoutInfo = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクトレイアウト API:配置変更
        /// </summary>
        public static string PJRefershCameraPjLayout = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクトレイアウト UI:発酵中カメラ変更
        /// </summary>
        public static string PJRefershOnFocusCamLayout = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクトレイアウト フリー表示 配置状態の変更通知
        /// </summary>
        public static string PJRefershCamLayoutArrangementMode = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクトレイアウト レイアウトタイプ状態の変更通知
        /// </summary>
        public static string PJRefershLayoutType = Guid.NewGuid().ToString();
        /// <summary>
        /// プロジェクトレイアウト 名称更新
        /// </summary>
        public static string PJRefreshCamLayoutName = Guid.NewGuid().ToString();
        /// <summary>
        /// カメラtoプロジェクトのバインディング情報を通知
        /// </summary>
        public static string RefreshCamtoPjBindingInfo = Guid.NewGuid().ToString();
        /// <summary>
        /// autoAdjust終了時のabstractのDpose
        /// </summary>
        public static string AutoAdjustDispose = "{CB7CA5C6-0AE5-417A-A858-AD17553CADF6}";
        /// <summary>
        /// Autoadjust終了後ファイル名が違う場合GeoSave Abstract Dispose
        /// </summary>
        public static string AutoAdjustGeoSaveWarning = Guid.NewGuid().ToString();
        /// <summary>
        /// This key gets a fresh random value on each start. Senders and receivers must refer to
        /// this field rather than to any captured text of it, because a value seen in one run is
        /// invalid in the next.
        /// </summary>
        public static string AutoZoomShiftUpdateTargetPointSetting = Guid.NewGuid().ToString();
        /// <summary>
        /// This key is separate from AutoZoomShiftUpdateTargetPointSetting even though the two are
        /// declared together. Each Guid.NewGuid() call yields its own value, so a handler for one
        /// does not fire for the other.
        /// </summary>
        public static string AutoZoomShiftStartAutoAdjust = Guid.NewGuid().ToString();
        /// <summary>
        /// LengthValueの選択が切り替わった
        /// </summary>
        public static string ScaleSelectedUpdate = "{99797BE0-AEB9-49B1-A0E0-077CCADAF464}";

        /// <summary>
        /// プロジェクションマッピング調整リストで設置情報の選択が切り替わった
        /// </summary>
        public static string FlatScaleSelectedUpdate = "{1B82649E-1270-44DC-B64C-F4E8A0746E56}";

        /// <summary>
        /// プロジェクションマッピング調整リストで通知
        /// </summary>
        public static string FlatScaleSelectedUpdate_Top = "{FEB0E6FB-020C-466C-8542-EB28B01EC94D}";

        /// <summary>
        /// 投光エリアの選択状態の読取更新
        /// </summary>
        public static string FlatScaleSelectedUpdate_Base = "{6F514421-9EB8-4344-89B4-A760F0B519DB}";

        /// <summary>
        /// Unityの上のスクリーンシェイプの変更
        /// </summary>
        public static string ContentsModelToViewSim = "{836351E7-13D3-49A2-B8BD-80AD9EE91FC8}";

        /// <summary>
        /// 一番上のスクリーンShape
        /// </summary>
        public static string TopVisualShapeSim = "{415338B0-4D08-4EB4-B8CD-2EF3788C7CD8}";

        /// <summary>
        /// 投光エリア選択領域範囲の通知
        /// </summary>
        public static string TopVisualShapeBaseContentsSim = "{6C57DCE9-6E77-46A6-A968-B68624917C8B}";

        /// <summary>
        /// PJレイアウトと投光エリア選択範囲の通知
        /// </summary>
        public static string TopVisualShapePjLayoutSim = "{B7DDBD8C-2E70-4ECB-B7C8-0D706E2D2FD3}";

        /// <summary>
        /// 投光エリアと投光器選択エリアをアンロード
        /// </summary>
        public static string UnregisterAllRootPanelSim = Guid.NewGuid().ToString();
        
        /// <summary>
        /// 投光エリアの選択領域を削除する
        /// </summary>
        public static string DeleteBaseContentSim = Guid.NewGuid().ToString();

        /// <summary>
        /// 保存した初期設置情報の削除
        /// </summary>
        public static string DeleteAllContourSim = Guid.NewGuid().ToString();

        /// <summary>
        /// ウィンドウの中心位置に、全表示処理
        /// </summary>
        public static string CenterWindowsPosSim = "{67DC6025-F64C-46B1-B885-07AFDA604E14}";

        /// <summary>
        /// プロジェクションマッピング外枠の変更
        /// </summary>
        public static string RefershBaseContentsSim = "{5E52DEDB-E1A2-45B6-9147-13A87335186A}";

        /// <summary>
        /// プロジェクトレイアウト レイアウト情報の初期化
        /// </summary>
        public static string InitLayoutInfo = "{E579A273-F298-4727-814C-986814FD487A}";

        /// <summary>
        /// プロジェクトレイアウト 名称更新
        /// </summary>
        public static string RefreshCamLayoutName = "{2C75CD4A-85CD-46DD-9680-F95458E28A43}";

        /// <summary>
        /// プロジェクトレイアウト 初期化更新
        /// </summary>
        public static string RefershPjLayoutSim = "{4A57FD4F-F98D-4517-B285-8D9D0A069694}";

        /// <summary>
        /// プロジェクトレイアウト API:配置変更
        /// </summary>
        public static string RefershCameraPjLayoutSim = "{B80D2BC1-9FAF-4AD8-87F5-AD736CE29DEF}";


        /// <summary>
        /// プロジェクトレイアウト UI:発酵中カメラ変更
        /// </summary>
        public static string RefershOnFocusSimCamLayout = "{13028E56-F68D-41B2-85F8-CFE47F30F16E}";

        /// <summary>
        /// プロジェクトレイアウト フリー表示 配置状態の変更通知
        /// </summary>
        public static string RefershCamLayoutArrangementMode = "{304F51D6-AAA5-4AA6-8D41-CDE290D045A7}";

        /// <summary>
        /// プロジェクトレイアウト レイアウトタイプ状態の変更通知
        /// </summary>
        public static string RefershLayoutType = "{C6D78C0F-A3B0-4F12-BBC4-0F40353632B0}";


        /// <summary>
        /// プロジェクトレイアウト フリー表示の初期化更新
        /// </summary>
        public static string RefershPjLayoutFreeSim = "{667B531F-F6AF-4FE8-A99C-C84A92BD4926}";

        /// <summary>
        /// プロジェクトレイアウト 更新
        /// </summary>
        public static string UpdatePjLayoutSim = "{2A1DAC4D-95CC-4D5D-A1B4-6DFDC9F003CC}";

        /// <summary>
        /// プロジェクトレイアウト 追加
        /// </summary>
        public static string AddPjLayoutSim = "{B11E0BC0-40E5-49C5-B594-BC2846A8005B}";

        /// <summary>
        /// プロジェクトレイアウト 削除
        /// </summary>
        public static string DeletePjLayoutSim = "{D39561ED-E357-4F81-B20F-9AB95CC6BB3B}";

        /// <summary>
        /// プロジェクトレイアウト 削除
        /// </summary>
        public static string DeletePjLayoutByDeviceLinkListSim = "{F2F5FE0A-C225-4A69-8750-812560CA646D}";

        /// <summary>
        /// プロジェクトレイアウト外枠の更新した通知
        /// </summary>
        public static string UpdateBaseContentsSim = "{E1BFF1FC-BB07-4A52-A84F-9A2AD9AF10D3}";

        /// <summary>
        /// プロジェクトレイアウト レイアウト 情報の更新
        /// </summary>
        public static string UpdatePjLayoutOneSim = "{8A307D68-8654-498E-BBD7-F962D85CE64B}";

        /// <summary>
        /// コンテンツ外枠の削除
        /// </summary>
        public static string DeleteBaseContentsSim = "{27246CF1-71FA-4F79-96D5-BF78A3580EE4}";

        /// <summary>
        /// プロジェクトレイアウト 右側のリンク機器領域の削除
        /// </summary>
        public static string DeletePjLayoutOneSim = "{E83D10AB-8761-4E8A-B7EE-DAE96168108E}";

        /// <summary>
        /// カメラアクティブ時　投光器画素情報の表示
        /// </summary>
        public static string ImageShowSim = "{766E11EB-6A1D-4E54-8972-83680D415918}";

        /// <summary>
        /// 全てUnity側のすべてのUI登録解除、及登録解除
        /// </summary>
        public static string UnregisterAllSim = Guid.NewGuid().ToString();

        /// <summary>
        /// カメラWindowSize情報の通知
        /// </summary>
        public static string FloatingWinWHLTSRec = "{8D4A7EAD-3F61-49A3-883F-368AEF2857EA}";

        /// <summary>
        /// カメラLTの位置移動情報の通知
        /// </summary>
        public static string FloatingWinWHLTSTO = "{8D4A7EAD-3F61-49A3-883F-368AEF2857EA}";

        /// <summary>
        /// Unity側の窓枠の初期化
        /// </summary>
        public static string FloatingWinChangeSizeSim = "{8D4A7EAD-3F61-49A3-883F-368AEF2857EA}";

        /// <summary>
        /// Unity側のUI登録解除
        /// </summary>
        public static string UnregisterSim = "{7D38C7E3-9FC7-47E3-B62C-0B4D3309332F}";

        /// <summary>
        /// Unity側のすべてのレイアウトUI登録解除
        /// </summary>
        public static string DeleteAllPjLayoutSim = "{F29A9FC8-2ACB-4AFF-AE07-A7157708F7F9}";

        /// <summary>
        /// 投光器の自動リンク
        /// </summary>
        public static string ProjectorAutoLinkSim = "{F66B4F38-36F9-4D67-9BBA-B858AEDEC4D0}";

        /// <summary>
        /// カメラの自動リンク
        /// </summary>
        public static string CameraAutoLinkSim = "{586AD8DC-C09B-41AC-96E7-51BFE7244E00}";
        /// <summary>
        /// FMP用カメラの自動リンク
        /// </summary>
        public static string FmpCameraAutoLinkSim = "{7A0DE538-BF4B-49CE-B7BB-2A84379BC2E0}";
        /// <summary>
        /// Fmpの自動リンク
        /// </summary>
        public static string FMPAutoLinkSim = "{0283D8EB-B209-44F5-8450-D1EF6A661C44}";
        /// <summary>
        /// Fmp接続チェックマーク
        /// </summary>
        public static string FMPAutoLinkSimCheck = "{5E02FC52-EDA8-4EDD-B9C8-84FBE53282A4}";

        /// <summary>
        /// FMP画面に戻り切替
        /// </summary>
        public static string FMPProjectorAutoLinkSim = "{6BCFB030-687E-4658-8900-23088BAF1680}";

        /// <summary>
        /// FMP画面に戻りとき、プロジェクションレイアウトから外
        /// </summary>
        public static string FMPProjectorOutLinkToContenAreaSim = "{5C9D2D0B-CFBA-4368-8736-0F16F61E8E02}";

        /// <summary>
        /// 設置情報更新_Unity_Circle
        /// </summary>
        public static string DeviceUpdateConfigInfoCircle = Guid.NewGuid().ToString();

        /// <summary>
        /// 投光エリアの更新
        /// </summary>
        public static string UpdateContentsCircleRadian = "{FDBBAB40-6422-4E19-B6A8-0ECCB6CBD79A}";

        /// <summary>
        /// Unityコンテンツ調整画面で変更し、VMで受ける通知
        /// </summary>
        public static string ContentsViewToModelSim = "{D824FB06-EFA6-46C6-B1D2-E46602FEA97D}";

        /// <summary>
        /// 左側のメニューバーの選択を変更
        /// </summary>
        public static string SetNavigationPageIndexSim = "{C1BB5FE7-BBD0-44B6-A9FC-6C3704B36A7B}";

        /// <summary>
        /// コンテンツ外枠 L型
        /// </summary>
        public static string ContentsAreaTypeSim = "{BBAE38A3-4C7C-45DB-A629-035034F5F9CD}";

        /// <summary>
        /// コンテンツ外枠 L型 通知Unity
        /// </summary>
        public static string ContentsAreaTypeNotifyUnitySim = "{C7361A79-4266-49B7-AA6B-08C16195EC7B}";

        /// <summary>
        /// 入力文字列長通知
        /// </summary>
        public static string LengthValueUpdate = "{76400469-042A-48C2-8689-229F3E5C2D21}";

        /// <summary>
        /// 設置面設定画面 閉じる時に グリッド検出ON以外に切り替える
        /// </summary>
        public static string ContentsAreaClearDetectGridDone = Guid.NewGuid().ToString();

        /// <summary>
        /// 露出調整の平坦部評価のみのカメラ画像更新
        /// </summary>
        public static string RefreshExposureImage = Guid.NewGuid().ToString();

        /// <summary>
        /// SIM編集モード選択変更
        /// </summary>
        public static string EditModeSelectedUpdateSim = Guid.NewGuid().ToString();

        /// <summary>
        /// SIM通知更新
        /// </summary>
        public static string ViewModeSelectedUpdateSim = Guid.NewGuid().ToString();

        /// <summary>
        /// SIMコンテンツ表示
        /// </summary>
        public static string ShowSceneContents = Guid.NewGuid().ToString();

        /// <summary>
        /// SIMレイアウト再編
        /// </summary>
        public static string UpdateDeviceLockSim = Guid.NewGuid().ToString();

        /// <summary>
        /// SIMレイアウト再編
        /// </summary>
        public static string DeviceLockSim = Guid.NewGuid().ToString();

        /// <summary>
        /// SIM配置変更
        /// </summary>
        public static string UpdateEditModeSelectedSim = Guid.NewGuid().ToString();

        /// <summary>
        /// FMP出力更新
        /// </summary>
        public static string FMPUpdateFmpOutPutSim = Guid.NewGuid().ToString();
        #region SIM_右クリック

        /// <summary>
        /// リストアイテム右クリック表示
        /// </summary>
        public static string MenuWinShow = Guid.NewGuid().ToString();

        /// <summary>
        /// Copy
        /// </summary>
        public static string MenuItemCopy = Guid.NewGuid().ToString();

        /// <summary>
        /// Paste
        /// </summary>
        public static string MenuItemPaste = Guid.NewGuid().ToString();

        /// <summary>
        /// Delete Selected Object(s)
        /// </summary>
        public static string MenuItemDelete = Guid.NewGuid().ToString();

        /// <summary>
        /// リストアイテム右クリック 名称の入力
        /// </summary>
        public static string MenuItemRename = Guid.NewGuid().ToString();

        /// <summary>
        /// リストアイテム左ボタンダブルクリック 表示状態の変更
        /// </summary>
        public static string MenuShowHide = Guid.NewGuid().ToString();

        /// <summary>
        /// リストアイテム右クリック ロック／アンロック
        /// </summary>
        public static string MenuItemLock = Guid.NewGuid().ToString();

        /// <summary>
        /// Frame All
        /// </summary>
        public static string MenuItemFrameAll = Guid.NewGuid().ToString();

        /// <summary>
        /// Focus on Selection
        /// </summary>
        public static string MenuItemFocusonSelection = Guid.NewGuid().ToString();
        #endregion
        #region 上部メニューバー

        /// <summary>
        /// 空間編集モード変更
        /// </summary>
        public static string EditModeChange = Guid.NewGuid().ToString();

        /// <summary>
        /// ビュー（カメラ視点・高機能）
        /// </summary>
        public static string MenuBarViewPortType = Guid.NewGuid().ToString();

        /// <summary>
        /// ビュー（カメラ視点・簡易）
        /// </summary>
        public static string MenuBarViewPortType3D = Guid.NewGuid().ToString();

        /// <summary>
        /// スクリーンショット撮影
        /// </summary>
        public static string MenuBarTakeScreenshot = Guid.NewGuid().ToString();

        /// <summary>
        /// エクスポート画面表示
        /// </summary>
        public static string MenuBarShowExportMenu = Guid.NewGuid().ToString();
        #endregion
        #region SIM右側

        /// <summary>
        /// リスト数変更
        /// </summary>
        public static string ChangeSceneListCount = Guid.NewGuid().ToString();

        /// <summary>
        /// リストアイテムダブルクリック アクティベート
        /// </summary>
        public static string ActivatSceneItem = Guid.NewGuid().ToString();

        /// <summary>
        /// エクスポート情報Unity側読込
        /// </summary>
        public static string ExportVideoCallBack = Guid.NewGuid().ToString();

        /// <summary>
        /// 選択ツール情報Unity側読込
        /// </summary>
        public static string SetToolObjectState = Guid.NewGuid().ToString();

        /// <summary>
        /// スクリーンショット撮影結果自身側読込
        /// </summary>
        public static string ChangeCanEditFlag = Guid.NewGuid().ToString();
     
        /// <summary>
        /// 選択ツール情報自身側読込_VM
        /// </summary>
        public static string SetIsSelectState = Guid.NewGuid().ToString();

        /// <summary>
        /// ツール選択
        /// </summary>
        public static string SetSelect = Guid.NewGuid().ToString();

        /// <summary>
        /// ツール情報自身側読込_VM
        /// </summary>
        public static string SetToolsTypeChange = Guid.NewGuid().ToString();

        /// <summary>
        /// 読込中のツール回答
        /// </summary>
        public static string SetIsSelectState_CallBack = Guid.NewGuid().ToString();

        /// <summary>
        /// 複数ツール更新
        /// </summary>
       public static string MultipletToolsChange = Guid.NewGuid().ToString();

        /// <summary>
        /// シーン更新情報通知
        /// </summary>
        public static string SceneUpdateInfo = Guid.NewGuid().ToString();

        /// <summary>
        /// SIM 状態初期化指令
        /// </summary>
        public static string RestoreSim = Guid.NewGuid().ToString();
        /// <summary>
        /// This key has a random value per process and, unlike RestoreSim above it, carries no
        /// description of its own. As with the other runtime keys, it only works if every
        /// participant reads this field in the same process.
        /// </summary>
        public static string ReInitValues = Guid.NewGuid().ToString();

        /// <summary>
        /// Sim用_接続関係
        /// </summary>
        public static string PairingRelationshipSim = Guid.NewGuid().ToString();

        /// <summary>
        /// 画像入力状態更新
        /// </summary>
        public static string SimCameraLayoutFloatingWinShowImage = Guid.NewGuid().ToString();

        /// <summary>
        /// 撮影実行コマンド
        /// </summary>
        public static string SimCameraLayoutCaptureImage = Guid.NewGuid().ToString();

        /// <summary>
        /// 特徴点検出コマンド
        /// </summary>
        public static string SimCameraLayoutFeaturePointDetectionImage = Guid.NewGuid().ToString();

        /// <summary>
        /// 撮影実行コマンド
        /// </summary>
        public static string SimCameraLayoutRefreshImage = Guid.NewGuid().ToString();

        /// <summary>
        /// DXFエクスポート
        /// </summary>
        public static string ExportDxfCallBack = Guid.NewGuid().ToString();
        /// <summary>
        /// This key is created by Guid.NewGuid() at type initialization. It is stable for the
        /// lifetime of the process and different on the next run, so it must not be written to
        /// configuration or logs for later matching.
        /// </summary>
        public static string LensShiftStateChange = Guid.NewGuid().ToString();

        /// <summary>
        /// Unityからコンテンツ画像を取得
        /// </summary>
        public static string CreateScreenshotCallBack = Guid.NewGuid().ToString();

        /// <summary>
        /// 取得したサムネイルからファイル保存
        /// </summary>
        public static string ExportScreenshot = Guid.NewGuid().ToString();

        /// <summary>
        /// ファイル保存したスクリーンショットを削除
        /// </summary>
        public static string DeleteScreenshot = Guid.NewGuid().ToString();
        /// <summary>
        /// 読み込んだスクリーンショットをデータリストで表示
        /// </summary>
        public static string ThumbDragDelta = Guid.NewGuid().ToString();
        /// <summary>
        /// スクリーンショットのサムネイルを選択状態にする
        /// </summary>
        public static string SelectScreenshot = Guid.NewGuid().ToString();
        /// <summary>
        /// アディショナルビューポイントの編集モードに入る
        /// </summary>
        public static string PerspectiveEditEnabled = Guid.NewGuid().ToString();

        /// <summary>
        /// Uni所の生成
        /// </summary>
        public static string CreateDimensionObject = Guid.NewGuid().ToString();

        /// <summary>
        /// 3D表示遷移
        /// </summary>
        public static string Open3DSceneControl = Guid.NewGuid().ToString();

        /// <summary>
        /// 3D解除遷移
        /// </summary>
        public static string Close3DSceneControl = Guid.NewGuid().ToString();

        #region SIM_右クリック_PLAN
        /// <summary>
        /// PLAN:収集対象
        /// </summary>
        public static string MenuItemCollection = Guid.NewGuid().ToString();

        /// <summary>
        /// PLAN:収集対象から外す
        /// </summary>
        public static string MenuItemUnCollection = Guid.NewGuid().ToString();

        /// <summary>
        /// PLAN:比較対象にペアリング
        /// </summary>
        public static string MenuItemPairing = Guid.NewGuid().ToString();

        /// <summary>
        /// PLAN:比較対象にペアリング解除
        /// </summary>
        public static string MenuItemUnPairing = Guid.NewGuid().ToString();

        /// <summary>
        /// コレクションボタンチェック状態更新
        /// </summary>
        public static string MenuItemGetCollectionState = Guid.NewGuid().ToString();

        /// <summary>
        /// コレクションボタンチェック状態通知受取
        /// </summary>
        public static string MenuItemSetCollectionState = Guid.NewGuid().ToString();

        /// <summary>
        /// 3Dボタン　コレクションボタンチェック状態更新
        /// </summary>
        public static string MenuItemGetDimensionCollectionState = Guid.NewGuid().ToString();

        /// <summary>
        /// 3Dボタン　コレクションボタンチェック状態通知受取
        /// </summary>
        public static string MenuItemSetDimensionCollectionState = Guid.NewGuid().ToString();

        #endregion
        #endregion
        #region CALCULATE
        /// <summary>
        /// コンテンツのUndo更新
        /// </summary>
        public static string ChangeUndoHistory = Guid.NewGuid().ToString();

        //// <summary>
        /// ノイズ除去ボタン表示切り替え
        /// </summary>
        public static string ToolBarUndoClearState = Guid.NewGuid().ToString();

        /// <summary>
        /// Deactive以外でUnityを操作した場合、各ボタンを有効化
        /// </summary>
        public static string ToolBarCommandActivationStatus = Guid.NewGuid().ToString();

        //// <summary>
        //  Undoボタンをコンテンツ指定にし、他のボタンを無効化
        /// </summary>
        public static string SimUndoCommandDeactivate = Guid.NewGuid().ToString();

        //// <summary>
        ///  Undoボタンをプロジェクションマッピング指定にし、他のボタンを有効化
        /// </summary>
        public static string SimUndoPageCommandActivation = Guid.NewGuid().ToString();

        //// <summary>
        ///  Undoボタンを有効
        /// </summary>
        public static string SimUndoCommandActivation = Guid.NewGuid().ToString();

        //// <summary>
        /// ショートカットリスト表示
        /// </summary>
        public static string ToolBarShortcutListCommand = Guid.NewGuid().ToString();

        //// <summary>
        /// 3Dビュー表示ョンボタンの有効化の表示切り替え
        /// </summary>
        public static string ToolBarDimensionModeCommand = Guid.NewGuid().ToString();

        /// <summary>
        /// 視野ムラの読取優先度変更
        /// </summary>
        public static string UniformitySelectedChange = Guid.NewGuid().ToString();

        /// <summary>
        /// 選択された投光器の視野ムラデータをUnityに通知
        /// </summary>
        public static string UpdateUniformityDataModel = Guid.NewGuid().ToString();
        #endregion

        #region 自動調整機能
        /// <summary>
        /// 再実行ボタン クリック通知
        /// </summary>
        public static string AutoFocusReRun = "{D14F64A9-C353-40D0-872A-04C59DCDDBFB}";

        /// <summary>
        /// シャッター操作ボタン クリック通知
        /// </summary>
        public static string AutoFocusShutter = "{1D32FD6C-7718-4789-AD39-585D3DAD7931}";
        /// <summary>
        /// This is a fixed braced literal like the other keys in the automatic adjustment region,
        /// so its value stays the same across runs. It is a mutable public static field, so
        /// reassigning it affects only registrations and sends made after the change.
        /// </summary>
        public static string AutoFocusRefreshTargetAreaVisibility = "{2BEB5EF1-7D04-4A62-9078-4775A5BE2BA8}";

        /// <summary>
        /// ManualExposureSmallChartを閉じる
        /// </summary>
        public static string ManualExposureUnLoaded = "{83DE5ECA-F309-40D1-839E-AAD753979EF1}";

        /// <summary>
        /// プロジェクトの読込み終わり通知
        /// </summary>
        public static string ImportPrjEnd = "{1F65A3DE-B1BB-42E5-AFE5-E0762A27030A}";

        /// <summary>
        /// ビューサンプルチャートが配置されていない場合に格子パターンを投影
        /// </summary>
        public static string TestPatternSet = Guid.NewGuid().ToString();
        #endregion
    }
}
