/*
 * Drives the scene walk-through page, which previews a camera animation through the scene items
 * and exports it as an MP4 video. Play and Export copy each item of MasterDataManager's
 * ScenceItemImageList into a SceneObject list and pass it, together with Interval and
 * StayDuration, to updateObjectMsg. Results come back through WeakReferenceMessenger handlers that
 * OnActivated registers and OnDeactivated removes: StructureUpdateInfo ends a preview, and
 * ExportVideoCallBack moves the progress window on. The static IsAniPlaying keeps the preview
 * state when the page is loaded again, and UpdateShowData copies it into PlayingFlag, which
 * controls button visibility and edit locking. Interval and StayDuration are stored on the first
 * stage entry.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace LorviZa.ViewModels.Pages.Object.Scene;

/// <summary>
/// Description for SceneWalkThroughPageViewModel.
/// </summary>
public partial class SceneWalkThroughPageViewModel : BasePageViewModel
{
    #region Public メソッド
    /// <summary>
    /// Constructor
    /// </summary>
    public SceneWalkThroughPageViewModel()
    {
        // コンポーネントの通信用メッセージ登録
        updateObjectMsg = CommunicationMsg.CommunicationMsgManager.Default.GetMessage<CommunicationMsg.UpdateObjectMsg>();
    }
    #endregion

    #region 変数定義
    // プレビュー表示中フラグ
    public static bool IsAniPlaying = false;

    // コンポーネントの通信用メッセージ
    private CommunicationMsg.UpdateObjectMsg updateObjectMsg;

    // Structureカメラ移動アニメーション時間
    [ObservableProperty]
    private float _interval = 1;

    // 停留時間
    [ObservableProperty]
    private float _stayDuration = 0;

    // エクスポート先フォルダパスStri
    [ObservableProperty]
    private string _filePath = string.Empty;

    // エクスポートファイル名
    [ObservableProperty]
    private string _fileName = string.Empty;

    // 解像度リスト
    [ObservableProperty]
    private ObservableCollection<string> _resolutionList = new ObservableCollection<string>()
    {
        LanguageUtils.GetLanguageText("S_Scene_Reso_1080p60"),
        LanguageUtils.GetLanguageText("S_Scene_Reso_1080p30"),
        LanguageUtils.GetLanguageText("S_Scene_Reso_720p60"),
        LanguageUtils.GetLanguageText("S_Scene_Reso_720p30")
    };

    // 解像度　選択Index
    [ObservableProperty]
    private int _resolutionIndex = 0;

    // プレビュー表示状態
    private bool _playingFlag = false;

    // Can Edit flg
    [ObservableProperty]
    private bool _canEditEnabled = true;

    // Export ボタン表示状態
    [ObservableProperty]
    private Visibility _btnExport_IsEnabled = Visibility.Collapsed;

    // Play ボタン表示状態
    [ObservableProperty]
    private Visibility _btnPlay_IsEnabled = Visibility.Collapsed;

    // Pause ボタン表示状態
    [ObservableProperty]
    private Visibility _btnPause_IsEnabled = Visibility.Collapsed;

    // ProgressBarWindow.ProgressValueChangeDelegate クラスのインスタンスを宣言します
    private ProgressBarWindow.ProgressValueChangeDelegate? PVCDelegate;
    #endregion

    #region Private 変数

    // プレビュー表示状態
    private bool PlayingFlag
    {
        // Return the stored playback state without side effects.
        get
        {
            return _playingFlag;
        }
        // Setting the flag also refreshes CanEditEnabled and the three button visibilities, so
        // assign it rather than _playingFlag when the UI must follow.
        set
        {
            _playingFlag = value;
            // Editing is disabled for as long as playback runs.
            CanEditEnabled = value ? false : true;
            // Play/Stopボタン表示状態
            if (IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.Count > 0)
            {
                // When scene items exist, playing shows Play and Export, and stopping collapses
                // them.
                BtnPlay_IsEnabled = BtnExport_IsEnabled = value ? Visibility.Visible : Visibility.Collapsed;
                // Pause gets the opposite visibility to Play and Export while scene items exist.
                BtnPause_IsEnabled = value ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                // With no scene items, all three buttons are Visible whatever the value is.
                BtnPlay_IsEnabled = BtnExport_IsEnabled = Visibility.Visible;
                BtnPause_IsEnabled = Visibility.Visible;
            }
        }
    }

    #endregion

    #region Command
    /// <summary>
    /// Loaded Event
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    public void Loaded(object obj)
    {
        // The page is activated only on its first load, or after UnLoaded, so the messenger
        // handlers in OnActivated are not registered twice.
        if (!IsActive)
        {
            // IsInit is held true only while IsActive changes, which marks the change as part of
            // initialization.
            IsInit = true;
            IsActive = true;
            IsInit = false;
        }
        // Stageテーブルデータを取得する
        UpdateShowData(ObjectId);

        // シーン選択カウントを更改
        ChangeSceneListCount(string.Empty);
    }

    /// <summary>
    /// UnLoaded Event
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    public void UnLoaded(object obj)
    {
        // Clearing IsActive is bracketed by IsInit in the same way as in Loaded.
        IsInit = true;
        IsActive = false;
        IsInit = false;
    }

    /// <summary>
    /// Play
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    private void Play(object obj)
    {
        // The static flag is set too, so a reloaded page restores the playing state in
        // UpdateShowData.
        PlayingFlag = true;
        IsAniPlaying = true;
        // シーンショーWalkTrough設定
        List<SceneObject> soList = new List<SceneObject>();
        // Each scene item is copied into a new SceneObject holding only its id, rotation, center
        // and field of view.
        foreach (SceneItemObject sio in MasterDataManager.Default.ScenceItemImageList)
        {
            SceneObject so = new SceneObject();
            so.ObjId = sio.ObjId;
            so.ConfigInfo.Rotation = sio.ConfigInfo.Rotation;
            so.ConfigInfo.Center = sio.ConfigInfo.Center;
            so.Fov = sio.Fov;
            soList.Add(so);
        }
        // Other pages are told to stop editing before playback starts.
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.ChangeCanEditFlag);
        SceneSettingsPageViewModel.SetEnableTransform(false);
        // The main window stays disabled until Pause or the StructureUpdateInfo message re-enables
        // it.
        Application.Current.MainWindow.IsEnabled = false;
        (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(true);
        // The completion callback is empty, and the end of playback is handled by PlaySceneListEnd
        // through the messenger.
        updateObjectMsg.PlaySceneListWpf(soList, Interval, StayDuration, false, (v) =>
        {
            // Play End
        });
    }

    /// <summary>
    /// Stop
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    private void Pause(object obj)
    {
        // This reverses each step of Play, clearing both the instance flag and the static flag.
        PlayingFlag = false;
        IsAniPlaying = false;
        // 操作可能に戻す
        WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.ChangeCanEditFlag);
        // Re-enabling the main window undoes the lock set in Play.
        Application.Current.MainWindow.IsEnabled = true;
        (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
        // シーンショーWalkTrough設定
        SceneSettingsPageViewModel.SetEnableTransform(true);
        // The pause is sent as an empty scene list with the current timings.
        updateObjectMsg.PlaySceneListWpf(new List<SceneObject>(), Interval, StayDuration, false, (v) =>
        {
            // Pause End
        });
    }

    /// <summary>
    /// Export button event
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    private void ExportClick(object obj)
    {
        //MP4ファイルパス取得
        string videoPath = Environment.ExpandEnvironmentVariables("%USERPROFILE%");
        // デフォルト値
        SaveFileDialog sfd = new SaveFileDialog();
        // Only MP4 files can be chosen.
        sfd.Filter = "Media files(*.mp4)|*.mp4";
        // The dialog opens in the user's profile folder.
        sfd.InitialDirectory = videoPath;
        // The default name is Scene_ followed by the current time as fourteen digits, from year to
        // second.
        sfd.FileName = string.Format("Scene_{0}.mp4", DateTime.Now.ToString("yyyyMMddHHmmss"));
        if (sfd.ShowDialog() == DialogResult.OK)
        {
            // ファイルパスデータ取得
            string setPath = sfd.FileName;
            // A confirmed dialog with an empty name does nothing.
            if (!string.IsNullOrEmpty(setPath))
            {
                // UI初期値
                FilePath = Path.GetDirectoryName(setPath); //フォルダパス
                // FilePath and FileName keep the folder and the bare name of the chosen file.
                FileName = Path.GetFileNameWithoutExtension(setPath); //ファイルパス
                // The selected label must read height, then p, then frame rate: "720p30" splits
                // into "720" and "30", so resolution is 720 and frameRate is 30. Any other text
                // makes Convert.ToInt32 throw.
                int resolution = Convert.ToInt32(ResolutionList[ResolutionIndex].Split("p")[0]);
                int frameRate = Convert.ToInt32(ResolutionList[ResolutionIndex].Split("p")[1]);
                (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(true);
                // processBefore runs inside the progress dialog and builds the same scene list as
                // Play.
                Action processBefore = () =>
                {
                    // シーンショーWalkThrough設定中にする
                    List<SceneObject> soList = new List<SceneObject>();
                    foreach (SceneItemObject sio in MasterDataManager.Default.ScenceItemImageList)
                    {
                        SceneObject so = new SceneObject();
                        so.ObjId = sio.ObjId;
                        so.ConfigInfo.Rotation = sio.ConfigInfo.Rotation;
                        so.ConfigInfo.Center = sio.ConfigInfo.Center;
                        so.Fov = sio.Fov;
                        soList.Add(so);
                    }
                    // The export start runs on a pool thread.
                    var task1 = Task.Run(() =>
                    {
                        updateObjectMsg.ExportVideoStartWpf(soList, setPath, Interval, StayDuration, resolution, frameRate, (v) =>
                        {
                            // AddSceneItem失敗の場合
                            if (!v)
                            {
                                return;
                            }
                        });
                    });
                    // processBefore does not return until ExportVideoStartWpf has returned.
                    Task.WaitAll(task1);
                };
                // processAfter stops the export. ShowDialogWithProgressBar fills PVCDelegate
                // through ref, giving these callbacks access to the progress window.
                Action processAfter = () =>
                {
                    // シーン再生停止
                    updateObjectMsg.ExportVideoStopWpf((v) => {
                        // The progress window is closed here only if the stop succeeded and a
                        // delegate exists, but the menu flag is cleared in every case.
                        if(v && PVCDelegate != null)
                        {
                            // 戻す
                            PVCDelegate(pbw =>
                            {
                                // ProgressBarWindowを閉じ
                                pbw.Close();
                            });
                        }
                        (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
                    });
                };
                // Export
                ProgressBarWindow.ShowDialogWithProgressBar(Application.Current?.MainWindow,
                                                            processBefore,
                                                            ref PVCDelegate, "", "", true, "",
                                                            processAfter);
            }
        }
        // The dialog is disposed whether or not a file was chosen.
        sfd.Dispose();
    }

    /// <summary>
    /// OpenFolder button event
    /// </summary>
    /// <param name="obj"></param>
    [RelayCommand]
    private void OpenFolderClick(object obj)
    {
    }

    /// <summary>
    /// Slider changes are written to the first stage so that UpdateShowData reads them back on the
    /// next load.
    /// </summary>
    [RelayCommand]
    private void IntervalValueChange(object obj)
    {
        MasterDataManager.Default.StageList(true)[0].Interval = Interval;
    }

    /// <summary>
    /// This is the same storage as IntervalValueChange, for the stay time.
    /// </summary>
    [RelayCommand]
    private void StayDurationValueChange(object obj)
    {
        MasterDataManager.Default.StageList(true)[0].StayDuration = StayDuration;
    }
    #endregion

    #region OnActivated

    /// <summary>
    /// OnActivated the method.
    /// </summary>
    protected override void OnActivated()
    {
        // These handlers receive messages only while the page is active.
        base.OnActivated();
        // シーンショーWalkTrough設定
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ChangeSceneListCount, (object o, string m) =>
        {
            // The message text is ignored, and each scene count change simply recomputes the
            // button visibility.
            ChangeSceneListCount(m);
        });

        // シーンショーWalkThrough設定
        WeakReferenceMessenger.Default.Register<SceneObject, string>(this, MessageToken.StructureUpdateInfo, (object o, SceneObject m) =>
        {
            // A StructureUpdateInfo message marks the end of a preview.
            PlaySceneListEnd(m);
        });

        // Export progress arrives as an object array that ExportVideoCallBack unpacks.
        WeakReferenceMessenger.Default.Register<object[], string>(this, MessageToken.ExportVideoCallBack, (object o, object[] m) =>
        {
            ExportVideoCallBack(m);
        });

    }

    /// <summary>
    /// OnDeactivated the method.
    /// </summary>
    protected override void OnDeactivated()
    {
        // Each registration from OnActivated is removed by its own token.
        base.OnDeactivated();
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ChangeSceneListCount);
        WeakReferenceMessenger.Default.Unregister<SceneObject, string>(this, MessageToken.StructureUpdateInfo);
        WeakReferenceMessenger.Default.Unregister<object[], string>(this, MessageToken.ExportVideoCallBack);
    }
    #endregion

    #region オーバライド
    /// <summary>
    /// Reloads the page state from the static play flag and the first stage.
    /// </summary>
    public override void UpdateShowData(string message)
    {
        IsInit = true;
        base.UpdateShowData(message);
        // The visibility and edit state are restored from the static flag, which outlives this
        // instance.
        PlayingFlag = IsAniPlaying;
        var stage = MasterDataManager.Default.StageList(true)[0];
        if (stage != null)
        {
            // The stored timings replace the current slider values.
            Interval = stage.Interval;
            StayDuration = stage.StayDuration;
        }
        IsInit = false;
    }
    #endregion
    #region WalkThrough

    /// <summary>
    /// プレビュー機能の再生可能か判断する
    /// </summary>
    /// <param name="message"></param>
    private void ChangeSceneListCount(string message)
    {
        // Play/Stopボタン表示状態
        BtnPlay_IsEnabled = BtnExport_IsEnabled = MasterDataManager.Default.ScenceItemImageList.Count > 0 ? PlayingFlag ? Visibility.Visible : Visibility.Collapsed : Visibility.Visible;
        // Pause is collapsed while playing and Visible otherwise, while Play and Export follow the
        // nested condition above: with items, Visible only while playing, and without items,
        // always Visible.
        BtnPause_IsEnabled = PlayingFlag ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Playing End
    /// </summary>
    private void PlaySceneListEnd(SceneObject Obj)
    {
        // Restores the window, menu and transform state changed by Play.
        Application.Current.MainWindow.IsEnabled = true;
        (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
        // シーンショーWalkThrough設定
        SceneSettingsPageViewModel.SetEnableTransform(true);
        // Setting PlayingFlag also refreshes the buttons and CanEditEnabled.
        PlayingFlag = false;
    }

    /// <summary>
    /// エクスポート動画を実施する
    /// </summary>
    /// <param name="message"></param>
    private void ExportVideoCallBack(object[] message)
    {
        // Acts only while a progress window exists and the message has exactly two entries: a
        // progress value and a success flag.
        if (PVCDelegate != null && message.Length == 2)
        {
            // 値を更新する
            double progress = Convert.ToDouble(message[0]);
            // For example, [50, true] sets the bar to 50, [100, true] sets it and closes the
            // window, and any message with false shows a file write error and closes it.
            bool state = Convert.ToBoolean(message[1]);
            // The update runs through the progress window's delegate rather than touching the
            // window directly.
            PVCDelegate(pbw =>
            {
                if (state)
                {
                    // progressBarの値を更新する
                    pbw.progressBar.Value = progress;

                    // At 100 or more the export counts as finished.
                    if (progress >= 100)
                    {
                        // ProgressBarWindowを閉じ
                        pbw.Close();
                        (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
                    }
                }
                else
                {
                    // アイドル状態を解除し、ユーザーが操作できるようにした
                    // Show error dialog
                    MessageBoxWindow.ShowErrorDialog(Application.Current?.MainWindow, ErrorCode.C_FileWriteErrorCode, "", "");
                    // ProgressBarWindowを閉じ
                    pbw.Close();
                    (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
                }

            });
        }
    }
    #endregion
}
