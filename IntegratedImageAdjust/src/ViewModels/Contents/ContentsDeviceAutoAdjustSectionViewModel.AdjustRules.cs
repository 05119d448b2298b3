using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using Wpf.Ui.Common;
using Wpf.Ui.Common.Interfaces;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace LorviZa.ViewModels.Contents;

/// <summary>
/// 自動調整側ビューモデル
/// </summary>
public partial class ContentsDeviceAutoAdjustSectionViewModel : BasePageViewModel, INavigationAware
{
    /// <summary>
    /// 画面情報をリセットするフラグ
    /// </summary>
    private bool isReset = false;
    /// <summary>
    /// 初期化中フラグ
    /// </summary>
    private bool isInitiation = false;
#if false // left out: another design (server link, AutoAdjustState, StringLiterals) that no file defines; nothing else calls it (README)
    /// <summary>
    /// サーバイベント情報
    /// </summary>
    private ServerEvent? serverEvent;
#endif
#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.cs
    /// <summary>
    /// ステータスメッセージ
    /// </summary>
    [ObservableProperty]
    private string _statusMsg = string.Empty;
    /// <summary>
    /// ピンホールカメラユニット入力欄初期値
    /// </summary>
    [ObservableProperty]
    private int _cameraUnits = 0;
#endif
    /// <summary>
    /// 検出設定欄の初期値
    /// </summary>
    [ObservableProperty]
    private double _detectionRate = 0.95;
#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.cs
    /// <summary>
    /// カメラ設置数
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<CameraLayoutSetting> _cameraSettingList = new();
    /// <summary>
    /// カメラ接続リスト
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<CameraInfoItem> _cameraList = new();
    /// <summary>
    /// 検出数リスト
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PjLayout> _detectionList = new();
#endif
    /// <summary>
    /// 検出結果のアイコン
    /// </summary>
    [ObservableProperty]
    private SymbolRegular _hintMsgIcon = SymbolRegular.Warning28;
#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.cs
    /// <summary>
    /// 検出結果のアイコン
    /// </summary>
    [ObservableProperty]
    private Brush _iconColor = Brushes.Black;
    /// <summary>
    /// 水平モード
    /// </summary>
    [ObservableProperty]
    private bool _isHorizontalMode;
    /// <summary>
    /// 垂直調整モード
    /// </summary>
    [ObservableProperty]
    private bool _isVerticalAlignmentMode;
#endif
    /// <summary>
    /// タブページの表示
    /// </summary>
    [ObservableProperty]
    private int _tabSelectIndex = 0;
#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.cs
    /// <summary>
    /// COM一覧
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ComDeviceItem> _comDeviceList = [];
    /// <summary>
    /// 選択したCOM
    /// </summary>
    [ObservableProperty]
    private ComDeviceItem _comDeviceSelectItem;
    /// <summary>
    /// 自動OK
    /// </summary>
    [ObservableProperty]
    private bool _isAutomaticChecked;
    /// <summary>
    /// 手動OK
    /// </summary>
    [ObservableProperty]
    private bool _isManualChecked;
    /// <summary>
    /// 最後OK
    /// </summary>
    [ObservableProperty]
    private bool _isLastChecked;
    /// <summary>
    /// 手動は有効化
    /// </summary>
    [ObservableProperty]
    private bool _isManualEnabled;
    /// <summary>
    /// 最後は有効化
    /// </summary>
    [ObservableProperty]
    private bool _isLastEnabled;
    /// <summary>
    /// 自動調整検出の表示
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AutoAdjustDetectionItem> _autoAdjustDetectionList = [];
    /// <summary>
    /// カメラの検出データを出力する
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = [];
    /// <summary>
    /// カラーモード
    /// </summary>
    [ObservableProperty]
    private bool _isColorModeChecked;
    /// <summary>
    /// モクロモード
    /// </summary>
    [ObservableProperty]
    private bool _isMonochromeChecked;
    /// <summary>
    /// グレーモード
    /// </summary>
    [ObservableProperty]
    private bool _isGraycodeChecked;
    /// <summary>
    /// 検出結果の表示
    /// </summary>
    [ObservableProperty]
    private bool _showDetectResult;
    /// <summary>
    /// 検出ボタンの有効化設定
    /// </summary>
    [ObservableProperty]
    private bool _detectionBtnEnable;
    /// <summary>
    /// 露出交担レベルボタンの有効化設定
    /// </summary>
    [ObservableProperty]
    private bool _exposureBtnEnable;
    /// <summary>
    /// 360調整モードの初期値
    /// </summary>
    [ObservableProperty]
    private bool _r360ModeEnabled;
    /// <summary>
    /// 垂直調整モードの初期値
    /// </summary>
    [ObservableProperty]
    private bool _verModeEnabled;
    /// <summary>
    /// 水平調整モードの初期値
    /// </summary>
    [ObservableProperty]
    private bool _horModeEnabled;
    /// <summary>
    /// ピンホールカメラユニットの最小値
    /// </summary>
    [ObservableProperty]
    private int _cameraUnitsMin;
    /// <summary>
    /// ピンホールカメラユニットの最大値
    /// </summary>
    [ObservableProperty]
    private int _cameraUnitsMax;
    /// <summary>
    /// ページ描画時の初期化処理
    /// </summary>
    /// <param name="parameter">パラメータ</param>
    [RelayCommand]
    private void Loaded(object parameter)
    {
        // Runs the setup only when Visibility is 0 or inNavigate is false; any other call just
        // clears inNavigate, so a repeated Loaded on the same visit skips reinitialising.
        if (this.Visibility == 0 || inNavigate == false)
        {
            // Any exception during setup is logged and shown in an error box, leaving the page
            // partly initialised rather than crashing the view.
            try
            {
                //モーダルウィンドウ表示中に前後のページに遷移されないようにする
                inNavigate = true;
                //リソース取得して表示
                this.TitleString = StringLiterals.NavigationMenuAutoAdjust!;
                logger.LogInformation("Function:{0}", Common.Utils.GetCurrentMethodName());
                // Always returns to the first tab on each fresh load.
                TabSelectIndex = 0;
                //リセットを実施するし、初期化が完了する前に、TRUEを用意します。
                isInitiation = true;
                // HorModeEnabled is read from the VerModeEnabled key and VerModeEnabled from the
                // HorModeEnabled key here; ResetUI below assigns them from their own keys again,
                // so the values after Loaded are the ResetUI ones.
                IniValue config = IniSetting.GetIniValue();
                HorModeEnabled = config.UiSetting.Automatic.VerModeEnabled;
                VerModeEnabled = config.UiSetting.Automatic.HorModeEnabled;
                R360ModeEnabled = config.UiSetting.Automatic.R360ModeEnabled;
                CameraUnitsMin = config.UiSetting.Automatic.CameraUnitsMin;
                CameraUnitsMax = config.UiSetting.Automatic.CameraUnitsMax;
                // CameraUnits is set from the ini value unclamped here; ResetUI raises it to
                // CameraUnitsMin if the ini value is lower, so the min must be assigned before
                // ResetUI runs.
                CameraUnits = config.UiSetting.Automatic.CameraUnit;
                // isReset makes ResetUI rebuild the COM port list; it stays true after this, so
                // every later ResetUI call also rebuilds the list.
                isReset = true;
                // isInitiation is true around this call so OnIsManualCheckedChanged ignores the
                // IsManualChecked reset made inside ResetUI.
                ResetUI();
                //リセットを実行したので、フラグを制御する
                isInitiation = false;
                //シリアル通信結果の受信イベントを登録する
                serverEvent = ServerEvent.GetInstance();
                // The handler is added on every fresh load and never removed here, so a second
                // load subscribes SerialPortResult again and each server reply would be handled
                // once per subscription.
                serverEvent.ConnectReturnEvent += SerialPortResult;

                // If a finished result is held in the shared state, the result panels are rebuilt
                // from it, so results survive leaving and returning to the page.
                AutoAdjustState autoAdjustState = AutoAdjustState.Get();
                if (autoAdjustState.PageState == AutoAdjustState.State.Result)
                {
                    FinishedAutoAdjust();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, Common.Utils.GetCurrentMethodName());
                ViewHelper.ShowErrorMessageBox(ex, logger);
            }
        }
        else
        {
            inNavigate = false;
        }
    }
#endif


#if false // left out: another design (server link, AutoAdjustState, StringLiterals) that no file defines; nothing else calls it (README)
    /// <summary>
    /// リセットボタン押下時の処理
    /// </summary>
    private void ResetUI()
    {
        //接続されているCOM確認して、有するリストにより、コンボボックスにCOM番号を設定する
        List<string>? serialPorts = ProjectorDll.GetSerialPorts();

        // ini File地設定されたCOM番号を取得する
        IniValue config = IniSetting.GetIniValue();
        //COM情報をリセットフラグする
        if (isReset)
        {
            // A new collection replaces the old one so the combo box rebinds instead of receiving
            // one change notice per port.
            ComDeviceList = new ObservableCollection<ComDeviceItem>();

            // A null port list leaves the combo box empty rather than failing.
            serialPorts?.ForEach(serialPort =>
            {
                ComDeviceList.Add(new ComDeviceItem { Name = serialPort });
            });

            // Prefers the port saved in the ini file; if it is not among the detected ports, a new
            // item named after the first detected port is used, whose Name is null when no ports
            // were found.
            ComDeviceSelectItem = ComDeviceList.FirstOrDefault(com => com.Name == config.ConnectionSetting.ComNo, new ComDeviceItem { Name = serialPorts?.FirstOrDefault() });
        }

        // 検出回数を設定する
        if (config.UiSetting.Automatic.CameraUnit < CameraUnitsMin)
        {
            // Only the lower bound is enforced; a value above CameraUnitsMax is taken as is.
            CameraUnits = CameraUnitsMin;
        }
        else
        {
            CameraUnits = config.UiSetting.Automatic.CameraUnit;
        }
        // 検出率を設定する
        DetectionRate = config.WhiteSetting.DetectThreshold;

        // 自動調整のモードをチェックを初期化
        IsAutomaticChecked = false;
        // All three adjustment rules start unchecked, so nothing runs until the user picks one and
        // the server reports detection complete.
        IsManualChecked = false;
        IsLastChecked = false;
        IsManualEnabled = false;
        IsLastEnabled = false;

        // 白・GreyCodeの調整モードを設定する
        IsColorModeChecked = false;
        IsMonochromeChecked = false;
        // Graycode follows the ini setting while colour and monochrome are always cleared.
        IsGraycodeChecked = config.WhiteSetting.UseGraycord;

        // These three assignments override the values set earlier in Loaded, so the ini keys read
        // here are the ones that take effect.
        HorModeEnabled = config.UiSetting.Automatic.HorModeEnabled;
        VerModeEnabled = config.UiSetting.Automatic.VerModeEnabled;
        R360ModeEnabled = config.UiSetting.Automatic.R360ModeEnabled;
    }
#endif

    /// <summary>
    /// ボタン OKをクリックした場合、自動調整のモードを変更する
    /// </summary>
    /// <param name="value"></param>
    partial void OnIsAutomaticCheckedChanged(bool value)
    {
        // Choosing the automatic rule greys out the manual and last options; unchecking it does
        // not re-enable them.
        if (value)
        {
            IsManualEnabled = false;
            IsLastEnabled = false;
        }
    }

    /// <summary>
    /// ボタン OKをクリックした場合、該当ひし目ngが表示可否を変更する
    /// </summary>
    /// <param name="value"></param>
    partial void OnIsLastCheckedChanged(bool value)
    {
        // Selecting the last rule hides the previous detection result; clearing it does not show
        // it again.
        if (value)
        {
            ShowDetectResult = false;
        }
    }

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.Commands.cs
    /// <summary>
    /// カメラ一覧の読込処理
    /// </summary>
    [RelayCommand]
    private void LoadCameraList(object obj)
    {
        // The token is cancelled when the scan finishes, which stops the 5 second timer so the
        // reload warning appears only if the scan takes longer than 5 seconds.
        CancellationTokenSource loadCameraCts = new CancellationTokenSource();
        //カメラ接続状態リストを取得する
        CameraProxy? cameraProxy = CameraProxy.GetInstance();
        cameraProxy.CameraScan().ContinueWith(t =>
        {
            // Runs on a thread-pool continuation, so CameraList is replaced off the UI thread.
            CameraList = cameraProxy.GetCameraList();
            loadCameraCts.Cancel();
        });
        Task.Delay(5000, loadCameraCts.Token).ContinueWith(t =>
        {
            // A timer cancelled by the token completes as canceled, yet this continuation still
            // runs, so the IsCancellationRequested check is what suppresses the toast.
            if (!loadCameraCts.IsCancellationRequested)
                Common.Utils.ShowToastMessage(StringLiterals.AUTO_ADJUST_WARNING_RELOAD_001, Wpf.Ui.Common.SymbolRegular.Warning24);
        });
    }


    /// <summary>
    /// COMステータスを変更して、再接続するため
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    private void LinkedToDevice(object obj)
    {
        logger.LogInformation("Function:{0}", Common.Utils.GetCurrentMethodName());
        // The returned task is not awaited; the reply arrives through ConnectReturnEvent and is
        // handled in SerialPortResult.
        ServerComm(ServerConst.AUTO_ADJUST_STATUS);
    }
#endif

#if false // left out: another design (server link, AutoAdjustState, StringLiterals) that no file defines; nothing else calls it (README)
    /// <summary>
    /// プロシジャでCOMシリアルを発行する
    /// </summary>
    /// <param name="command"></param>
    public async Task ServerComm(string command)
    {
        ServerRecv serverRecv = new ServerRecv();
        serverRecv.Command = command;
        // With no port selected an empty name is sent.
        serverRecv.ComPortName = ComDeviceSelectItem?.Name ?? "";
        await ServerSend.ServerCommTask(serverRecv);
    }
#endif

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.Commands.cs
    /// <summary>
    /// 台形補正レンズシフト_自動調整ページに遷移する
    /// </summary>
    [RelayCommand]
    private void NavigateToCamera(object obj)
    {
        string tabContent = obj.ToString() ?? string.Empty;
        // The command parameter must be an integer string; anything else makes Int32.Parse throw.
        int tab = Int32.Parse(tabContent);

        logger.LogInformation(string.Format(CultureInfo.InvariantCulture, "{0} tab count:{1}", Common.Utils.GetCurrentMethodName(), tab.ToString()));
        TabSelectIndex = tab;
    }

    /// <summary>
    /// 自動調整を開始する
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    private void StartAutoAdjust(object obj)
    {
        // Only prepares the page and clears the stored result; the adjustment itself starts later,
        // when a status reply reports detection complete.
        logger.LogInformation("Function:{0}", Common.Utils.GetCurrentMethodName());
        //カメラデータを初期化
        AutoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();

        ShowDetectResult = false;
        ExposureBtnEnable = false;
        HintMsgIcon = SymbolRegular.Warning28;
        StatusMsg = StringLiterals.AUTO_ADJUST_WARNING_001;
        Common.Utils.ShowToastMessage(StringLiterals.AUTO_ADJUST_WARNING_001, Wpf.Ui.Common.SymbolRegular.Warning24);

        IsColorModeChecked = false;
        IsMonochromeChecked = false;
        // Graycode is forced on for each new start regardless of the ini setting.
        IsGraycodeChecked = true;
        // ライフサイクル制御のために最初に保存データを初期化する
        AutoAdjustState.Get().ResetResultState();

        logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_WARNING_001);
    }
#endif

#if false // left out: another design (server link, AutoAdjustState, StringLiterals) that no file defines; nothing else calls it (README)
    /// <summary>
    /// プロシジャでCOMシリアル通信の結果を取得する
    /// </summary>
    /// <param name="obj"></param>
    private void SerialPortResult(object obj)
    {
        //リターン値を取得する
        ServerRecv? serverRecv = ServerEvent.GetInstance().RecvData;

        // serverRecv is dereferenced without a null check; failed replies are dropped silently.
        if (serverRecv.IsOk == false)
        {
            return;
        }

        switch (serverRecv.Command)
        {
            //接続完了応答
            case ServerConst.AUTO_ADJUST_STATUS:
                // Only the detection-completed status triggers adjustment; other status results
                // are ignored.
                if (serverRecv.Result == ServerConst.COMPLETED_HV_STATUS_DETECTION)
                {
                    RuleAutomatically();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs only under the automatic rule and only when no adjustment is in progress, so a repeated
    /// status reply cannot start a second run while one is active.
    /// </summary>
    private void RuleAutomatically()
    {
        CameraInfoOutPutResults.Clear();
        //検出判定ルール-自動
        if (IsAutomaticChecked)
        {
            AutoAdjustState autoAdjustState = AutoAdjustState.Get();
            // 自動調整を実施する予定の場合、実施するかを判断する
            if (!AutoAdjustState.Get().IsProcessing())
            {
                // With a stored result the previous settings are replayed; otherwise a first
                // automatic run is built from the current page.
                if (autoAdjustState.PageState == AutoAdjustState.State.Result)
                {
                    // 調整結果があったら、最後ルールから実行する
                    logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_INFO_LAST_001);
                    RunLastAutoAdjust();
                }
                else
                {
                    // 初めてを実施する場合、自動から実行する
                    logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_INFO_AUTUMATICALLY_001);
                    RunAutomaticAutoAdjust();
                }
            }
        }
    }

    /// <summary>
    /// 自動検出を実施する
    /// </summary>
    private void RunAutomaticAutoAdjust(bool isAutoAdjust = false, int AdjustTime = 1)
    {
        logger.LogInformation("Function:{0}", Common.Utils.GetCurrentMethodName());
        if (!isAutoAdjust)
        {
            // With the default isAutoAdjust false, the detection list is cleared and one layout
            // entry per scanned camera is built with number 0, so the camera scan must have run
            // first or the list is empty.
            DetectionList.Clear();
            CameraSettingList.Clear();
            foreach (CameraInfoItem item in CameraList)
            {
                CameraSettingList.Add(new CameraLayoutSetting()
                {
                    IP = item.Key,
                    Name = item.Value.product_name,
                    Type = item.Value.type,
                    number = 0
                });
            }
        }

        IsManualEnabled = false;
        IsLastEnabled = false;
        // Forces the automatic rule on and the others off so the checkboxes reflect the run being
        // started.
        IsAutomaticChecked = true;
        IsManualChecked = false;
        IsLastChecked = false;

        GeneratePlanDataJson generatePlanDataJson = new GeneratePlanDataJson(
                IsHorizontalMode,
                IsVerticalAlignmentMode,
                DetectionList,
                "");
        var generatePlanDataJsonString = JsonConvert.SerializeObject(generatePlanDataJson);


        AutoAdjustDefaultConfig config = new AutoAdjustDefaultConfig()
        {
            Thresh_Num = DetectionRate,
            CameraList = [.. CameraSettingList],
            X360_AutoAdjust = R360ModeEnabled,
            AdjustTime = AdjustTime,
            JsonEmptyConfig = generatePlanDataJsonString,
            ColorMode = IsColorModeChecked ? "Color" : "Mono",
            IsGraycord = IsGraycodeChecked
        };
        ServerRecv server = new ServerRecv()
        {
            ComPortName = ComDeviceSelectItem?.Name ?? "",
            Command = ServerConst.AUTO_ADJUST_START,
            JsonSendConfig = JsonConvert.SerializeObject(config),
            LastJsonSendConfig = JsonConvert.SerializeObject(AutoAdjustState.Get().LastAutoAdjust)
        };
        ExposureBtnEnable = false;
        // Not awaited; the run continues in the background while the loading window is shown.
        startAutomaticAutoAdjust(server);
    }
    /// <summary>
    /// 自動調整のルールは自動場合
    /// </summary>
    /// <param name="server"></param>
    /// <returns></returns>
    private async Task startAutomaticAutoAdjust(ServerRecv server)
    {
        logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_INFO_AUTUMATICALLY_002);
        // Marks the shared state busy before the loading window opens so RuleAutomatically refuses
        // a second start; finally always clears it, even on failure.
        AutoAdjustState.Get().SetProcess();
        // ローディング画面を表示します
        LoadingView loadingView = new LoadingView();
        loadingView.LoadingState.ExitFlag = false;
        loadingView.LoadingState.Image = "Loading";
        loadingView.LoadingState.Message = StringLiterals.AUTO_ADJUST_WARNING_002;
        loadingView.LoadingState.Subject = StringLiterals.AUTO_ADJUST_WARNING_002_SUBJECT;
        loadingView.ShowLoadingWindow();

        try
        {
            var result = await ServerSend.ServerCommTask(server);

            if (loadingView != null)
            {
                loadingView.LoadingState.ExitFlag = true;
                if (result.IsOk)
                {
                    // The server reply is stored as the result before FinishedAutoAdjust reads it;
                    // a null deserialised reply is passed on as is.
                    AutoAdjustState.Get().CompleteResultState(JsonConvert.DeserializeObject<AutoAdjustConfig?>(result.Result)!);
                    logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_INFO_AUTUMATICALLY_003);
                    FinishedAutoAdjust();
                }
                else
                {
                    logger.LogError(StringLiterals.LOG_AUTO_ADJUST_ERROR_END_FAIL);
                }
            }
        }
        catch (Exception ex)
        {
            if (loadingView != null)
            {
                loadingView.LoadingState.ExitFlag = true;
                logger.LogError(ex, Common.Utils.GetCurrentMethodName());
            }
        }
        finally
        {
            AutoAdjustState.Get().EndProcess();
            // Also clears isInitiation so later manual-rule changes are handled.
            isInitiation = false;
        }
    }

    /// <summary>
    /// 最後を再実行する
    /// </summary>
    private void RunLastAutoAdjust()
    {
        logger.LogInformation("Function:{0}", Common.Utils.GetCurrentMethodName());
        // Every value comes from the stored last run, not from the current page, so this replays
        // the earlier adjustment.
        GeneratePlanDataJson generatePlanDataJson = new GeneratePlanDataJson(
                AutoAdjustState.Get().LastAutoAdjust.isHorizontalMode,
                AutoAdjustState.Get().LastAutoAdjust.isVerticalAlignmentMode,
                AutoAdjustState.Get().LastAutoAdjust.DetectionList?.ToObservableCollection() ?? new ObservableCollection<PjLayout>(),
                AutoAdjustState.Get().LastAutoAdjust.dislayCameraLinkInfomation ?? "");
        var generatePlanDataJsonString = JsonConvert.SerializeObject(generatePlanDataJson);
        AutoAdjustLastConfig config = new AutoAdjustLastConfig()
        {
            IsDoubleCameraMode = AutoAdjustState.Get().LastAutoAdjust.isDoubleCameraMode,
            X360_AutoAdjust = AutoAdjustState.Get().LastAutoAdjust.X360_AutoAdjust,
            AdjustMode = AutoAdjustState.Get().LastAutoAdjust.adjustMode,
            JsonEmptyConfig = generatePlanDataJsonString,
            BinPath = AutoAdjustState.Get().LastAutoAdjust.binPath,
            AutoAdjustMode = AutoAdjustState.Get().LastAutoAdjust.autoadjustMode,
            CustomModel = AutoAdjustState.Get().LastAutoAdjust.CustomModel,
            ColorMode = AutoAdjustState.Get().LastAutoAdjust.ColorMode,
            IsGraycord = AutoAdjustState.Get().LastAutoAdjust.IsGraycord
        };
        ServerRecv server = new ServerRecv()
        {
            ComPortName = ComDeviceSelectItem?.Name ?? "",
            Command = ServerConst.AUTO_ADJUST_START_LAST,
            JsonSendConfig = JsonConvert.SerializeObject(config),
            LastJsonSendConfig = JsonConvert.SerializeObject(AutoAdjustState.Get().LastAutoAdjust)
        };

        ExposureBtnEnable = false;

        // Not awaited, like the automatic start.
        startLastAutoAdjust(server);
    }

    /// <summary>
    /// 調整の結果は調整完了の場合
    /// </summary>
    /// <param name="server"></param>
    /// <returns></returns>
    private async Task startLastAutoAdjust(ServerRecv server)
    {
        logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_INFO_LAST_002);
        AutoAdjustState.Get().SetProcess();
        // ローディング画面を表示します

        LoadingView loadingView = new LoadingView();
        loadingView.LoadingState.ExitFlag = false;
        loadingView.LoadingState.Image = "Loading";
        loadingView.LoadingState.Message = StringLiterals.AUTO_ADJUST_WARNING_002;
        loadingView.LoadingState.Subject = StringLiterals.AUTO_ADJUST_WARNING_002_SUBJECT;
        loadingView.ShowLoadingWindow();

        try
        {
            var result = await ServerSend.ServerCommTask(server);

            if (loadingView != null)
            {
                loadingView.LoadingState.ExitFlag = true;
                if (result.IsOk)
                {
                    logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_INFO_LAST_003);
                    // As in the automatic path, the server reply is stored as the result before
                    // FinishedAutoAdjust reads it.
                    AutoAdjustState.Get().CompleteResultState(JsonConvert.DeserializeObject<AutoAdjustConfig?>(result.Result)!);
                    FinishedAutoAdjust();
                }
                else
                {
                    logger.LogError(StringLiterals.LOG_AUTO_ADJUST_ERROR_END_FAIL);
                }
            }
        }
        catch (Exception ex)
        {
            if (loadingView != null)
            {
                loadingView.LoadingState.ExitFlag = true;
                logger.LogError(ex, Common.Utils.GetCurrentMethodName());
            }
        }
        finally
        {
            AutoAdjustState.Get().EndProcess();
        }
    }

    /// <summary>
    /// 自動調整が完了した場合の後処理
    /// </summary>
    private void FinishedAutoAdjust()
    {
        //ボタン制御
        DetectionBtnEnable = true;
        ExposureBtnEnable = true;
        ShowDetectResult = true;


        var state = AutoAdjustState.Get();

        // Each camera entry carries a JSON payload; missing or unknown members are ignored, but a
        // payload of null text would make retResult null and the later dereference throw.
        state.AutoAdjustResult.resultCodeDetailList.ForEach(ret =>
        {
            CameraDetecResult? retResult = JsonConvert.DeserializeObject<CameraDetecResult>(ret.data, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            });
            CameraInfoOutPutResults.Add(new AutoAdjustPageContentModel()
            {
                IP = ret.ip,
                Status = StatusReturn(ret.statusCode),
                IsDetectFail = StringLiterals.COMTOOL_STATUS_NG.Equals(retResult!.camera_detection_result_status, StringComparison.OrdinalIgnoreCase),
                StatusVisibility = (MessageLiterals.AUTO_ADJUST_ERROR_028.Equals(ret.statusMsg,StringComparison.OrdinalIgnoreCase) || MessageLiterals.AUTO_ADJUST_ERROR_029.Equals(ret.statusMsg,StringComparison.OrdinalIgnoreCase)) ?  Visibility.Visible : Visibility.Collapsed              
            });
        });

        HintMsgIcon = SymbolRegular.CheckmarkCircle28A;
        StatusMsg = string.Empty;
        AutoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();
        state.AutoAdjustResult.pjresultList.ForEach(ret =>
        {
            AutoAdjustDetectionList.Add(new AutoAdjustDetectionItem()
            {
                HvResult = ret.result == 1,
                ProjectorIp = ret.projector.ip,
                BarMagSizeH = ret.hvhist.barMagSizeH,
                BarMagSizeV = ret.hvhist.barMagSizeV,
                BarMagSizeR = ret.hvhist.barMagSizeR,
                BarMagSizeHResult = ret.hvhist.barMagSizeHResult == 1,
                BarMagSizeVResult = ret.hvhist.barMagSizeVResult == 1,
                BarMagSizeRResult = ret.hvhist.barMagSizeRResult == 1,
                BarLengthVStrech = ret.hvhist.barLengthVStrech,
                BarLengthVStrechResult = ret.hvhist.barLengthVStrechResult == 1
            });
        });
        //成功時と失敗時で起動メッセージを切り替える
        if (state.AutoAdjustResult.pjresultList.FindAll(item => item.result == 1).Count == state.AutoAdjustResult.pjresultList.Count)
        {
            logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_SUCCESS_001);
            StatusMsg = string.Format(CultureInfo.InvariantCulture, StringLiterals.LOG_AUTO_ADJUST_SUCCESS_001, state.AutoAdjustResult.pjresultList.Count);
        }
        else
        {
            // The red colour is never set back to black in this class, so after one failure later
            // successes also show in red.
            IconColor = Brushes.Red;
            HintMsgIcon = SymbolRegular.ErrorCircle20;
            logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_SUCCESS_002, state.AutoAdjustResult.pjresultList.FindAll(item => item.result == 1).Count, state.AutoAdjustResult.pjresultList.Count);
            StatusMsg = string.Format(CultureInfo.InvariantCulture, StringLiterals.LOG_AUTO_ADJUST_SUCCESS_002, state.AutoAdjustResult.pjresultList.FindAll(item => item.result == 1).Count, state.AutoAdjustResult.pjresultList.Count);
        }
    }

    /// <summary>
    /// 判定ルール-手動更新処理
    /// </summary>
    /// <param name="value"></param>
    partial void OnIsManualCheckedChanged(bool value)
    {
        // Ignored while setup resets the checkboxes, and when the box is unchecked.
        if (isInitiation)
            return;
        if (!IsManualChecked)
            return;

        logger.LogInformation("Function:{0}", Common.Utils.GetCurrentMethodName());

        // Selecting manual clears the other two rules and returns the page to the waiting state.
        IsAutomaticChecked = false;
        IsLastChecked = false;

        ShowDetectResult = false;
        ExposureBtnEnable = false;
        HintMsgIcon = SymbolRegular.Warning28;
        StatusMsg = StringLiterals.AUTO_ADJUST_WARNING_001;

        Common.Utils.ShowToastMessage(StringLiterals.AUTO_ADJUST_WARNING_001, Wpf.Ui.Common.SymbolRegular.Warning24);
        logger.LogInformation(StringLiterals.LOG_AUTO_ADJUST_WARNING_001);
    }
#endif

    #region [露出調整レベル設定]

#if false // left out: another design (server link, AutoAdjustState, StringLiterals) that no file defines; nothing else calls it (README)
    /// <summary>
    /// 「初めて」モードかを判定する
    /// </summary>
    /// <returns></returns>
    public bool IsAutoAdjustFirst()
    {
        // 前回の調整（自動or手動）に成功している場合は「初めて」を利用できない
        if (AutoAdjustState.Get().LastAutoAdjust.autoadjust && AutoAdjustState.Get().AutoAdjustResult.result &&
            AutoAdjustState.Get().AutoAdjustResult.pjresultList.FindAll(item => item.result == 1).Count == AutoAdjustState.Get().AutoAdjustResult.pjresultList.Count)
        {
            // The first-run mode is unavailable only when the last run was automatic, reported
            // success, and every projector passed; an empty projector list satisfies the count
            // check.
            return false;
        }
        else
        {
            return true;
        }
    }
#endif

    #endregion
}
