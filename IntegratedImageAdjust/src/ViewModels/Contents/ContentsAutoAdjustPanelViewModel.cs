/*
 * View model for the contents auto-adjust panel. It drives an AutoGeoEdgeblendingController
 * against the contents object identified by ObjectId. The constructor decides which adjustments
 * can be enabled from the projector and camera layout counts. Most public methods look up the
 * ContentsOutlineObject in MasterDataManager and forward it to the controller, returning the
 * controller's integer result. ExitAutoAdjust navigates back to the outline page and, inside a
 * progress dialog, clears patterns and grids and restores the settings kept in
 * ProjectManager.BeforeAutoAdjustFmpSettings. Device-name update messages registered on activation
 * keep DevicesName current.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using IIAController.Controller;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using Microsoft.Win32;
using Wpf.Ui.Common.Interfaces;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 自動調整画面ビューモデル
    /// </summary>
    public partial class ContentsAutoAdjustPanelViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// Created in the constructor and used by every forwarding method below. A method called
        /// before construction finishes would dereference null.
        /// </summary>
        private AutoGeoEdgeblendingController? _autoController = null;
        [ObservableProperty]
        private bool _autoGeoBlendingEnable;

        [ObservableProperty]
        private bool _autoMaskingEnable;



        /// <summary>
        /// 自動調整画面で<CANCEL>を押下後、それぞれ状態変わるのに戻すのを完整まで待って設定項目ロックを解除
        /// 実行してない時にキャンセル操作をスキップ
        /// 終了ボタン制御
        /// </summary>
        [ObservableProperty]
        private bool _canExitAutoAdjust;

        /// <summary>
        /// ブラックレベルは、ブラックレベルをかけれるディスプレイの台数によって
        /// 使用に制御をかける
        /// </summary>
        [ObservableProperty]
        private bool _bkLevelIsEnabled;

        /// <summary>
        /// Loaded once by getContents and reused by ExitAutoAdjust and SaveHistory. Most other
        /// methods re-fetch the object by ObjectId on every call.
        /// </summary>
        private ContentsOutlineObject contents;
        [ObservableProperty]
        private string _devicesName = string.Empty;


        [ObservableProperty]
        private int _showContentsIndex = 0;

        private int preShowContentsIndex = 0;

        public ContentsAutoAdjustPanelViewModel() : base()
        {
            // Runs before the layout checks below, using whatever ObjectId the base constructor
            // left.
            getContents();
            _autoController = new AutoGeoEdgeblendingController();
            _canExitAutoAdjust = true;

            var tmpContents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            // Counts projector layout entries that have an object name. For example, three entries
            // with one empty name give 2, which enables black level.
            var validDevices = tmpContents.PjLayoutInfo.PjLayoutList.Where(x => !string.IsNullOrEmpty(x.ObjName));
            if(validDevices.Count() >= 2)
            {
                _bkLevelIsEnabled = true;
            }
            else
            {
                _bkLevelIsEnabled = false;
            }
            _autoGeoBlendingEnable = true;



            // Masking needs exactly one camera. With any other camera count, masking and black
            // level are both disabled, overriding the projector count above; for example, 2
            // cameras with 4 named projectors still leave black level off.
            if(tmpContents.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                _autoMaskingEnable =  true;
            }
            else
            {
                _autoMaskingEnable =  false;
                _bkLevelIsEnabled = false;
            }

            // Fills DevicesName at construction; later changes arrive through the UpdateDeviceName
            // message.
            UpadataDivicesName();
        }

        /// <summary>
        /// The two branches differ only in the last argument, taken from
        /// IsNewGeoCorrectExecuteMode. The callback pushes each bitmap path the controller reports
        /// into the masking preview's ImagePath.
        /// </summary>
        public int doAutoAdjustBlack(ContentsMaskingAdjustViewModel.ContentsMaskingAdjustPanelViewModel previewVM, bool isRerun, int mode, bool initState, CalculationAreaType targetArea, CalculationModeType calculationMode)
        {
            int ret = 0;
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
            {
                ret = _autoController.ExecuteAutoBlackCorrectOnsite((bmpPath) =>
                {
                    previewVM.ImagePath = bmpPath;
                }, this.ObjectId, isRerun, mode, initState, targetArea, calculationMode, true);
            }
            else
            {
                ret = _autoController.ExecuteAutoBlackCorrectOnsite((bmpPath) =>
                {
                    previewVM.ImagePath = bmpPath;
                }, this.ObjectId, isRerun, mode, initState, targetArea, calculationMode, false);
            }
            
            return ret;
        }
        public int cancelAutoAdjustBlack()
        {
            // Returns the controller's cancel result unchanged.
            return _autoController.CancelAutoBlackCorrectOnsite();
        }

        public int AllFmpSetBlackTestPattern()
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            return _autoController.AllFmpSetBlackTestPattern(contents);
        }

        public int AllFmpSetWhiteTestPattern()
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            // The white pattern goes through the generic named-pattern call, while black has its
            // own controller method.
            return _autoController.AllFmpSetTestPattern(contents, "White");
        }

        /// <summary>
        /// 現在のFmpの設定値を取得
        /// (この機能を削除する場合、AutoGeoEdgeblendingControllerのAllFmpSetTestPatternOffを修正)
        /// </summary>
        /// <param name="oldSetting"></param>
        /// <returns></returns>
        public int GetAllFmpSettings(Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSetting)
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            return _autoController.GetAllFmpOutputSetting(contents, oldSetting);
        }

        public int RestoreAllFmpOutputSetting(Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSetting,
                                              RestoreSettingType restoreType)
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            return _autoController.RestoreAllFmpOutputSetting(contents, oldSetting, restoreType);
        }

        public int SetAllFmpOutputSettingOff()
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);

            // Passes null as the controller's second argument.
            return _autoController.SetAllFmpOutputSettingOff(contents, null);
        }

        public int SetAllFmpOutputSettingGeoOn()
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);

            return _autoController.SetAllFmpOutputSettingGeoOn(contents);
        }

        public int SwitchExposureSetting(bool colorOrBlack)
        {
            return _autoController.SwitchExposureSetting(this.ObjectId, colorOrBlack);
        }

        public int SetAllFmpBlackLevelOnOff(bool enable)
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            return _autoController.SetAllFmpBlackLevelOnOff(contents, enable);
        }

        public int SetBlackCorrectionEnable(bool enable)
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            return _autoController.AllFmpEnableBlackCorrect(contents, enable);
        }

        /// <summary>
        /// 作業中のコンテンツのフォルダパスを返す。
        /// </summary>
        /// <returns></returns>
        public string GetWorkFolder()
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            // Joins the workspace path and the object ID with a backslash, for example
            // workspace\ID.
            return $"{ProjectManager.GetInstance().GetWorkspace()}\\{contents.ObjId}";
        }

        public int RecoveryFmpTestPtn()
        {
            int ret = 0;
            // The controller's outcome is not read; this method and the three recovery methods
            // below return 0.
            _autoController.RecoveryFmpTestPattern(ObjectId);

            return ret;
        }

        public int RecoveryFmpGeoMode()
        {
            int ret = 0;
            _autoController.RecoveryFmpGeoMode(ObjectId);

            return ret;
        }

        public int RecoveryFmpBlackLevel()
        {
            int ret = 0;
            _autoController.RecoveryFmpBlackLevel(ObjectId);

            return ret;
        }

        public int RecoveryFmpBlackPng(int history)
        {
            int ret = 0;
            _autoController.RecoveryFmpBlackPng(ObjectId, history);

            return ret;
        }

        public int AllFmpSetTestPattern(string testPtnName)
        {
            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            return _autoController.AllFmpSetTestPattern(contents, testPtnName);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Only forwards to the base implementation.
            base.OnPropertyChanged(e);
        }

        [RelayCommand]
        public void ExitAutoAdjust(object obj)
        {
            // Set before navigating to the ContentsOutline page, so the flag is already true
            // during that navigation.
            CommonGlobal.IsFromAutoAdjust = true;

            // 設定調整出力からDevice配置に戻る
            PageUtilities.RightPanelNavigatePage("ContentsOutline", ObjectId);

            ProgressBarWindow.ShowDialog(null, () =>
            {
                // Waits 100 ms inside the dialog before the page-change message is sent.
                Thread.Sleep(100);
                
                // 出力タブへ移動
                var msg = new NavigateNewPageRequestMessage();
                msg.ObjectId = ObjectId;
                // Page index 1 is requested together with the contents ObjectId.
                msg.PageIndex = 1;
                WeakReferenceMessenger.Default.Send(msg);

                // パターン消去
                _autoController.SetAllFmpTestPatternOff(this.contents);

                // 格子消去
                _autoController.SetAllFmpOutputGridOff(this.contents);

                // 設定の復帰
                _autoController.RestoreAllFmpOutputSetting(this.contents,
                    ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings, RestoreSettingType.FromAppSetting);
            },"","",false);
        }

        public override void UpdateShowData(string message)
        {
            // IsInit stays true while the base update and the contents load run, and is cleared
            // afterwards.
            IsInit = true;
            base.UpdateShowData(message);
            getContents();
            // getContents loads only while the field is null, so the name here comes from the
            // first object loaded.
            DevicesName = contents.ObjName;
            IsInit = false;
        }

        private void getContents()
        {
            if (contents == null)
            {
                contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            }
        }

        public int DownloadAllFmpDefaultImg(string dirPath)
        {
            int ret = 0;

            var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);

            // Each projector layout entry is handled by position, and only its first device ID is
            // used. Entries whose output is not an FmpOutput are skipped, but their number is
            // still used up.
            for (int targetIndex = 0;targetIndex < contents.PjLayoutInfo.PjLayoutList.Count; targetIndex++)
            {
                var deviceObj = contents.PjLayoutInfo.PjLayoutList[targetIndex];
                string id = deviceObj.DevicseID[0];
                var output = MasterDataManager.Default.GetObject(id);
                if (output is FmpOutput)
                {
                    var fmp = GetFmpControllerByOutput(id);
                    var fmpIndex = GetFmpOutputIndex(id);
                    var outData = new IIAFmpCgiContent();
                    outData = fmp.DownloadData(fmpIndex, 4);
                    // Writes only when data came back, and only the first item of the list.
                    if (outData != null && outData.FmpCgiDataList.Count > 0)
                    {
                        // The file number is the one-based layout position in two digits; for
                        // example, index 0 gives projector_black_01.png.
                        var defaultImg = "projector_black_" + (targetIndex + 1).ToString("00") + ".png";
                        var path = dirPath + "\\";
                        Directory.CreateDirectory(path);

                        path = path + defaultImg;

                        if (File.Exists(path))
                        {
                            // Deleting first matters because OpenOrCreate does not truncate, so a
                            // longer old file would keep its trailing bytes.
                            File.Delete(path);
                        }

                        using MemoryStream rms = new MemoryStream(outData.FmpCgiDataList[0].Data);
                        using FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                        // Rewinds the stream before copying so the whole buffer is written.
                        rms.Position = 0;
                        rms.CopyTo(fs);
                    }
                }
            }

            // Returns 0 whether or not any image was written.
            return ret;
        }

        /// <summary>
        /// 画像調整の結果をFMPのTXT出力フォーマットに従ってCSVファイルに保存
        /// </summary>
        /// <returns></returns>
        public int SaveHistory(AdjustResultTypes result)
        {

            // Uses the first camera's BlackLevelHistory. If the cached contents is null, null is
            // passed for both the contents and the history.
            var cam = contents?.CamLayoutInfo.CamLayoutList[0];
            return _autoController.SaveAutoAdjustHistory(contents, cam?.BlackLevelHistory, AdjustDataTypes.AutoAdjustResult, result);
        }

        void UpadataDivicesName()
        {
            // Looks the object up fresh each time, so it works even if the cached contents is
            // stale, and leaves DevicesName unchanged when nothing is found.
            ContentsOutlineObject ? content = (ContentsOutlineObject?)MasterDataManager.Default.GetObject(ObjectId);
            if (content != null)
            {
                DevicesName = content.ObjName;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The message body is ignored; any string sent with the UpdateDeviceName token just
            // triggers a re-read of the name.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
        }

        public void OnNavigatedFrom()
        {
        }

        public void OnNavigatedTo()
        {
            
        }
    }
}
