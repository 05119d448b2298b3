using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Wpf.Ui;
using Wpf.Ui.Common.Interfaces;
using static LorviZa.Controller.ProjectManager;
using static LorviZa.Utilities.LanguageUtils;
using static LorviZa.Utilities.LogUtils;
using static LorviZa.ViewModels.Common.AutoAdjustHelp;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        #region 被框数量确认页面生成

#if false // left out: runs a FilterOptionPage.DoACTprocess that the page does not have; nothing binds FilterOptionCommand
        /// <summary>
        /// 被框数量确认页面生成
        /// </summary>
        /// <param name="obj">被框数量确认按钮情报</param>
        [RelayCommand]
        public void FilterOption(object obj)
        {
            CameraInfoArea cameraArea = obj as CameraInfoArea;
            if (cameraArea == null)
                return;
            FilterOptionPage filterOptionPage = new FilterOptionPage(cameraArea)
            {
                FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.OnsiteProjector,
                Owner = Application.Current.MainWindow
            };
            filterOptionPage.Loaded += FilterOptionPage_Loaded;
            filterOptionPage.Closed += FilterOptionPage_Closed;
            filterOptionPage.ShowDialog();
            if (filterOptionPage.ButtonResult == 1)
            {
                // 被框数量確認処理开始
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    filterOptionPage.DoACTprocess();
                }, LorviZa.Utilities.LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
                LorviZa.Utilities.LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false,
                 LorviZa.Utilities.LanguageUtils.GetLanguageText("GL_Abort"), null);
            }
        }
#endif

        #endregion

        #region 自動調整执行按鈕

        /// <summary>
        /// 自動調整执行按鈕
        /// </summary>
        /// <param name="obj">自動調整执行按鈕情報</param>
        [RelayCommand]
        public void StartAutoAdjust(object obj)
        {
            int result = (int)Result.PANA_IIA_OK;
            uint errorCode = (uint)ErrorCode.None;

            // オブジェクト処理中か判定
            if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId)).Response.Equals("False")) return;

            var contentObject = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentObject == null) return;

            // A mixed-model warning does not stop the run; the same flag later forces the saved
            // projector settings to be restored after the adjustment.
            if (isMixModelTypes)
            {
                MessageBoxWindow.ShowWarningDialog(null,
                    "WM_Onsite_PJModelUnmatch_Title", "WM_Onsite_PJModelUnmatch_Content", "", "GL_Close");
            }

            //【多台PJ調整時にFreeShape系の機能を有効とし、更に4点以上のグリッド検出を強制】
            if (PJList.Count > 1 && ShowAutoAdjustFreeShapeEnableWindow())
            {
                // Only the first camera layout entry gets the re-detect flag, and only when more
                // than one projector is present and the FreeShape dialog returned true.
                contentObject.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo = true;
                //FreeShape float调整时，使用Black Level draw调整Blend的情况，黑色mask位置错乱， 清除碰撞检测，Black Level draw调整使用最新录影画面
                if (contentObject.BindingStates != (int)GarvoLio.Data.ContentsOutlineSimObject.PjLayoutBindingStates.Free)
                {
                    // Black level history is cleared only when the binding state is not Free, so
                    // the Black Level draw step works from the latest captured image.
                    _autoGeoBlendController.ClearBlackLevelHistory(contentObject);
                }
            }
            //調整を始まる段階'カメライブを止める
            ALLStopCameraLive();
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The saved settings dictionary is emptied first so the restore step below only
                // sees settings recorded during this run.
                ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.Clear();
                // The result of SetAllSettingOff is overwritten by the cursor capture below and
                // never changes errorCode, so a failure here does not stop later steps.
                result = SetAllSettingOff();

                // Geo settings are turned off for flexible correction only when a FreeShape save
                // exists and geometry is not to be kept.
                if (contentObject.FreeShapeSaveIn > 0 && !contentObject.FreeShapeKeepGeo)
                {
                    TurnOffGeoSettingsForFlexibleCorrection(ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings);
                }

                // Each step below runs only while errorCode is still the normal code, so the first
                // failure skips every later step but the restore.
                if (errorCode == (uint)ErrorCode.None)
                {
                    if (!CheckAllProjectorQPD())
                    {
                        errorCode = (uint)ErrorCode.PJ_QPDSettingErrorCode;
                    }
                }

                if (errorCode == (uint)ErrorCode.None)
                {
                    // A half-second pause after the projector check comes before the cursor
                    // capture.
                    Thread.Sleep(500);
                    result = DoCaptureForCursorAdjust();
                    if (result != (int)Result.PANA_IIA_OK)
                    {
                        errorCode = (uint)ErrorCode.D_CursorErrorCode;
                    }
                }
                if (errorCode == (uint)ErrorCode.None)
                {
                    // Test patterns are switched off and the temporary adjustment folder is
                    // deleted only on success.
                    SetAllTestPattern(contents, "OFF");
                    ProjectFileUtils.DeleteAutoAjustTempDir(contentObject.ObjId);
                }

                // Saved output settings are restored on any failure and also after a mixed-model
                // run, even when the run succeeded.
                if (errorCode != (uint)ErrorCode.None || (isMixModelTypes))
                {
                    _autoGeoBlendController.RestoreAllOutputSetting(contentObject,
                        ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings, RestoreSettingType.BeforeAutoAdjustProjector, true);
                }

            }, () =>
            {
                // The completion callback switches the AZS flag: an AZS auto run returns to
                // normal, any other run is marked as an auto run.
                if (contents.IsFromAZS == (int)SimpleAutoFlag.AZS_AUTO_FLAG)
                {
                    contents.IsFromAZS = (int)SimpleAutoFlag.NORMAL;
                }
                else
                {
                    contents.IsFromAZS = (int)SimpleAutoFlag.AUTO_FALG;
                }

                if (errorCode != (uint)ErrorCode.None)
                {
                    // The navigation to the projector adjust page happens only when no error was
                    // recorded.
                    MessageBoxWindow.ShowErrorDialog(null, (Utilities.ErrorCode)errorCode);
                }
                else
                {
                    PageUtilities.RightPanelNavigatePage("ContentsAdjustProjector2D", ObjectId);
                }
            }, LanguageUtils.GetLanguageText("O_CA_GB_Running"),
            LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"), false, "", null);

            //ここでLive映像を再開する。
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UnregisterAll);
            // These two messages are sent after the dialog returns, whatever the outcome, to
            // restart the live video.
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UnregisterAllRootPanel);
        }

        #endregion

        #region 高亮圖片

        /// <summary>
        /// 高亮图片
        /// </summary>
        /// <param name="obj">点击项</param>
        [RelayCommand]
        public void Zoom(object obj)
        {
            string path = string.Empty;
            if (obj is CameraInfoArea)
            {
                CameraInfoArea cameraInfoArea = obj as CameraInfoArea;
                if (cameraInfoArea != null)
                    path = cameraInfoArea.ResultImagePath;
            }
            else if (obj is ExposureInfoArea)
            {
                ExposureInfoArea exposureInfoArea = obj as ExposureInfoArea;
                if (exposureInfoArea != null)
                    path = exposureInfoArea.ResultImagePath;
            }

            try
            {
                // An empty path, including an object of neither supported type, is logged through
                // the catch below and no window opens.
                if (path == string.Empty)
                {
                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs Zoom ImagePath is null");
                }

                PopWindowHelper.ShowDialogWindow(new ZoomInPages(path));
            }
            catch (InvalidOperationException ex)
            {

                Error(ex);
            }


        }
        #endregion

        /// <summary>
        /// 下拉框数据读取
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void LoadCameraList(object obj)
        {
            // A camera is added only when it is not a 3D object and not already listed; a camera
            // ID with no entry would fail the cast here.
            IIAController.Controller.MasterDataManager.Default.CameraList.ForEach(c =>
            {
                var cameralist = IIAController.Controller.MasterDataManager.Default.ContentAreaList();
                if (cameralist != null && cameralist.Count > 0 && !((CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(c.ObjId)).Is3DObject
                    && CameraList.ToList().FindIndex(pre => pre.CameraID == c.ObjId) < 0)
                {
                    CameraInfoItem cameraInfo = new CameraInfoItem();
                    cameraInfo.CameraID = c.ObjId;
                    cameraInfo.CameraName = c.ObjName;
                    cameraInfo.IsShow = true;
                    CameraList.Add(cameraInfo);
                }
            });


            // IsShow is false for a camera linked in any content area and true otherwise; when no
            // content area exists the flag is left unchanged.
            foreach (var cameraInfo in CameraList)
            {
                if (!string.IsNullOrEmpty(cameraInfo.CameraID))
                {
                    /*コンテンツエリアで使われたカメラ情報は↓*/
                    var contentList = IIAController.Controller.MasterDataManager.Default.ContentAreaList();
                    if (contentList != null && contentList.Count > 0)
                    {
                        if (contentList.Any(z => z.CamLayoutInfo.CamLayoutList.Any(v => v.CameraID == cameraInfo.CameraID)))
                        {
                            cameraInfo.IsShow = false;
                        }
                        else
                        {
                            cameraInfo.IsShow = true;
                        }
                    }
                }

            }

            // A "---" entry with an empty ID is kept at index 0 as the unlinked choice, added only
            // if the first item is not already one.
            if (CameraList.Count > 0)
            {
                if (!string.IsNullOrEmpty(CameraList[0].CameraID))
                {
                    CameraInfoItem cameraInfo = new CameraInfoItem();
                    cameraInfo.CameraID = string.Empty;
                    cameraInfo.CameraName = "---";
                    cameraInfo.IsShow = true;
                    CameraList.Insert(0, cameraInfo);
                }
            }
            else if (CameraList.Count == 0)
            {
                CameraInfoItem cameraInfo = new CameraInfoItem();
                cameraInfo.CameraID = string.Empty;
                cameraInfo.CameraName = "---";
                cameraInfo.IsShow = true;
                CameraList.Insert(0, cameraInfo);
            }

            var camlist = IIAController.Controller.MasterDataManager.Default.CameraList.Where(m => !m.Is3DObject).ToList();
            // The list is expected to hold every non-3D camera plus the "---" entry; any other
            // count triggers removal of cameras that no longer exist, walking backwards so
            // RemoveAt keeps the indices valid.
            if (CameraList.Count != camlist.Count + 1) //发生回退仓的情况，重新排查ContentArea里有无被回退仓的摄影机 
            {
                var CameraIdSet = camlist.Select(c => c.ObjId).ToHashSet();
                for (int i = CameraList.Count - 1; i >= 0; i--)
                {
                    var item = CameraList[i];
                    if (!CameraIdSet.Contains(item.CameraID) && item.CameraID != "")
                    {
                        CameraList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// コンテンツエリアと対応するカメラデバイスをLink
        /// </summary>
        [RelayCommand]
        public void LinkedToDevice(object obj)
        {
            // IsLinked is cleared while the old ID is written back, so a change made by the
            // rollback itself returns here at once.
            if (!IsLinked)
            { return; }

            CameraLayoutSetting item = ((CameraLayoutSetting)obj);
            string oldId = contents.CamLayoutInfo.CamLayoutList[item.Index].CameraID;
            contents.CamLayoutInfo.CamLayoutList[item.Index].CameraID = item.CameraId;
            // Linking is refused when more than one slot would be filled and the new camera's
            // device type differs from a linked one; the old ID is restored in both the item and
            // the layout.
            if (contents.CamLayoutInfo.CamLayoutList.Count(e => !string.IsNullOrEmpty(e.CameraID)) > 1 && !CheckCameraModel(contents.CamLayoutInfo.CamLayoutList, item.CameraId))
            {
                IsLinked = false;
                item.CameraId = oldId;
                contents.CamLayoutInfo.CamLayoutList[item.Index].CameraID = item.CameraId;
                IsLinked = true;
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_DifferentCamSeriesErrorCode);
                return;

            }
            CameraLinkToContenArea cameraLinkToContenArea = new CameraLinkToContenArea();
            // The old camera is unlinked before the new one is linked; one message object is
            // reused, so its fields are overwritten between the two sends.
            if (!string.IsNullOrEmpty(item.CameraId) || !string.IsNullOrEmpty(oldId))
            {
                cameraLinkToContenArea.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldId))
                {
                    cameraLinkToContenArea.LinkTo = false;
                    cameraLinkToContenArea.CameraId = oldId;
                    WeakReferenceMessenger.Default.Send(cameraLinkToContenArea);
                }

                if (!string.IsNullOrEmpty(item.CameraId))
                {
                    cameraLinkToContenArea.LinkTo = true;
                    cameraLinkToContenArea.CameraId = item.CameraId;
                    WeakReferenceMessenger.Default.Send(cameraLinkToContenArea);
                }
            }

            if (string.IsNullOrEmpty(item.CameraId))
            {
                EmptyCenterPage();
                loadCameraPanel();
            }
            else
            {
                EmptyCenterPage();
                CameraSelection(item.Index);
            }

            RefreshAutoPlacementBtnEnable();

            //link文件变更后，为了有红点，所有检测的Flag无效
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsExposureGridDone = false);
            contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());

            //自动调整那边的显示也清空
            CameraInfoOutPutResults.Clear();
            updateMsg();

            //lib文件变更后， 需要清空保存过的GEO设定
            _autoGeoBlendController.ClearRecentlyGeoSetting(contents);
            //BE刷新
            WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.PJRefreshCamLayoutName);

        }

        /// <summary>
        /// CheckCameraModel
        /// </summary>
        /// <param name="CamLayoutList"></param>
        /// <param name="CameraId"></param>
        /// <returns></returns>
        private bool CheckCameraModel(List<CamLayout> CamLayoutList, string CameraId)
        {
            // An empty camera ID always passes; otherwise every linked camera must share the new
            // camera's device type, and a missing camera object counts as a null type.
            bool result = true;
            if (string.IsNullOrEmpty(CameraId))
            {
                return true;
            }
            if (CamLayoutList.Count > 0)
            {
                foreach (var item in CamLayoutList)
                {
                    if (!string.IsNullOrEmpty(item.CameraID))
                    {
                        var camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;
                        var tmp = (IIAController.Controller.MasterDataManager.Default.GetObject(CameraId) as CameraObject)?.CameraInfo.DeviceType;
                        if (tmp != camera?.CameraInfo.DeviceType)
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 画面遷移
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void NavigateToCamera(object obj)
        {
        }

        #region pivot切换事件
        [RelayCommand]
        public void AutoAdjustTabItemClick(object obj)
        {
            // Only tab index 2 refreshes this page.
            if (TabSelectIndex == 2)
            {
                IsLoad = true;

                RefreshColorModel();

                // A projector number display left on is shut off and the saved outputs restored
                // before the tab reloads.
                ShutdownDigitalProjectionUnconventionally();

                ComDeviceList.Clear();

                var AllItem = new ComDeviceItem();
                // The ID "1" marks the "ALL" entry; other code tests for this value to tell it
                // from a real camera.
                AllItem.CameraName = "ALL"; AllItem.CameraID = "1";
                this.ComDeviceList.Add(AllItem);
                foreach (var item in contents.CamLayoutInfo.CamLayoutList)
                {
                    if (!string.IsNullOrEmpty(item.CameraID))
                    {
                        ComDeviceItem camera = new ComDeviceItem();
                        var device = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                        camera.CameraName = device.ObjName;
                        camera.CameraID = item.CameraID;

                        this.ComDeviceList.Add(camera);
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // SelectIndex is kept across reloads but falls back to "ALL" when fewer
                    // entries now exist.
                    if (ComDeviceList.Count > SelectIndex)
                    {
                        ComDeviceSelectItem = ComDeviceList[SelectIndex];
                    }
                    else
                    {
                        ComDeviceSelectItem = ComDeviceList[0];
                    }
                });

                ProgressBarWindow.ShowDialog(() =>
                {
                    // Monochrome mode is disabled when the feature-point projector type check
                    // returns true.
                    if (ProjectorTypeByFeaturePointsCommand())
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MonochromeIsEnabled = false;
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MonochromeIsEnabled = true;
                        });
                    }

                });

                updateCameraExposureReliability();

                UpdatAutoAdjustDetection();
            }

        }


        #endregion

        #region listView数据选择事件

        /// <summary>
        /// listView数据选择事件
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void AutoAdjustTabIteSelection(object obj)
        {
            if (!IsActive) return;
            if (ComDeviceSelectItem == null) return;
            // The "ALL" choice forces automatic mode, disables manual mode and captures every
            // linked camera into the projector root panel.
            if (ComDeviceSelectItem.CameraID.Equals("1"))
            {
                ALLStopCameraLive();

                if (IsManualChecked)
                {
                    IsAutomaticChecked = true;
                    IsManualChecked = false;
                }
                IsManualEnabled = false;
                // 撮影結果
                AutoAdjustDetectionList.Clear();
                var page = App.GetService<GeomtryPage>();
                if (page != null)
                {
                    ProjectorrootPanel.Dispatcher.Invoke(() =>
                    {
                        ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
                    });

                    page.ShowPanel(this.ProjectorrootPanel);
                    // Capture runs only when at least one real camera follows the "ALL" entry.
                    if (ComDeviceList.Count > 1)
                    {
                        SelectAllCamera(this.ProjectorrootPanel);
                    }
                }

                foreach (var item in CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(item.CameraId))
                    {
                        AutoAdjustDetectionItem auto = new AutoAdjustDetectionItem();
                        auto.Detection = this.DetectionType(item.Detection).ToString();
                        auto.CameraID = item.CameraId;
                        auto.ExposureStatus = this.ExposureType(item.ExposureStatus).ToString();
                        var device = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        auto.CameraName = device.ObjName;
                        auto.DetectionTextColor = item.DetectionTextColor;
                        auto.ExposureTextColor = item.ExposureTextColor; ;
                        auto.Index = item.Index;
                        AutoAdjustDetectionList.Add(auto);
                    }
                }
                SelectIndex = 0;
                CameraInfoOutPutResults.Clear();
                // Results are collected for every layout slot whose grid detection is done, using
                // the slot index.
                for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone)
                    {
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(i, CameraInfoOutPutResults, contents, null);
                    }
                }
            }
            else
            {
                IsManualEnabled = true;
                // 撮影結果
                AutoAdjustDetectionList.Clear();
                foreach (var item in CameraSettingList)
                {
                    if (ComDeviceSelectItem.CameraID.Equals(item.CameraId))
                    {
                        AutoAdjustDetectionItem auto = new AutoAdjustDetectionItem();
                        auto.Detection = this.DetectionType(item.Detection).ToString();
                        auto.CameraID = item.CameraId;
                        auto.ExposureStatus = this.ExposureType(item.ExposureStatus).ToString();
                        var device = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        auto.CameraName = device.ObjName;
                        auto.DetectionTextColor = item.DetectionTextColor;
                        auto.ExposureTextColor = item.ExposureTextColor; ;
                        auto.Index = item.Index;
                        AutoAdjustDetectionList.Add(auto);

                        break;
                    }
                }

                // The pauses around clearing the center page give the view time to empty before
                // the single camera is selected.
                SelectIndex = ComDeviceList.ToList().FindIndex(item => item.CameraID.Equals(ComDeviceSelectItem.CameraID));
                if (AutoAdjustDetectionList.Count == 1)
                {
                    Thread.Sleep(500);
                    EmptyCenterPage();
                    Thread.Sleep(1000);
                    CameraSelection(AutoAdjustDetectionList[0].Index);
                }

                CameraInfoOutPutResults.Clear();
                // FindIndex returns -1 when the chosen camera is no longer in the layout, and no
                // result is shown then.
                var index = contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(ComDeviceSelectItem.CameraID));
                if (index >= 0 && contents.CamLayoutInfo.CamLayoutList[index].IsDetectGridDone)
                {
                    CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(index, CameraInfoOutPutResults, contents, null);
                }
            }

        }
        #endregion

        /// <summary>
        /// 矫正失败跳转事件
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void ExposureFailure(object obj)
        {
            if (obj == null) return;
            ExposureInfoArea model = obj as ExposureInfoArea;
            // The error dialog appears only for an exposure item that carries an error code.
            if (string.IsNullOrEmpty(model?.ResultErrorCodel)) return;
            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
        }

        [RelayCommand]
        private void NumProjectionChecked(object obj)
        {
            if (IsNumProjectionChecked)
            {
                // 投影OFF
                oldSettings = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();
                _autoGeoBlendController.SetAllOutputSettingOff(contents, oldSettings);

                // プロジェクター番号表示ONする
                StartProjectorProjectionNum();
            }
            else
            {
                ClosetProjectorProjectionNum();
                _autoGeoBlendController.RestoreAllOutputSetting(contents, oldSettings, RestoreSettingType.BeforeAutoAdjustProjector);
            }
        }

        /// <summary>
        /// デジタル投影ONの状態で不正終了した場合
        /// </summary>
        public void ShutdownDigitalProjectionUnconventionally()
        {
            if (IsNumProjectionChecked)
            {
                IsNumProjectionChecked = false;
                ClosetProjectorProjectionNum();
                // oldSettings stays null until numbers were shown once, so detect-grid mode is
                // ended only when settings were saved.
                if (oldSettings != null)
                {
                    _autoGeoBlendController.AllFmpOutputEndDetectGridMode(contents, oldSettings);
                }
            }
        }

        public void SetColorMode(int type)
        {
            contents.IsColorMode = type;
        }

        private void RefreshColorModel()
        {
            // Color mode 0 checks the color box and 1 clears it; other values leave the box
            // unchanged but still pass to UpdateColorModel.
            if (contents.IsColorMode == 0)
            {
                IsColorModeChecked = true;
            }
            else if (contents.IsColorMode == 1)
            {
                IsColorModeChecked = false;
            }

            UpdateColorModel(contents.IsColorMode);
        }

        private void SelectAllCamera(ProjectorContentsAdjustPanel rootPane)
        {
            ProgressBarWindow.ShowDialog(null, () =>
            {
                ContentsOutlineObject contentArea = contents;
                // The 1.5 second wait comes before the first capture in this worker.
                Thread.Sleep(1500);

                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    CamLayout item = contentArea.CamLayoutInfo.CamLayoutList[i];

                    if (!string.IsNullOrEmpty(item.CameraID))
                    {
                        //カメライブ画をストップ
                        CameraController cameraController = ProjectManager.GetInstance().GetController(ControllerType.CameraController, item.CameraID) as CameraController;
                        try
                        {
                            if (cameraController == null)
                            {
                                throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs SelectAllCamera cameraController is null");
                            }
                            // Each capture goes to testK\CamNNN under the workspace, with NNN the
                            // one-based slot index padded to three digits, e.g. slot 0 gives
                            // Cam001.
                            string exposurePath = $"{ProjectManager.GetInstance().GetWorkspace()}\\{contentArea.ObjId}\\testK\\Cam{(i + 1).ToString("D3")}";
                            Directory.CreateDirectory(exposurePath);

                            string imagePath = $"{exposurePath}\\ContentsArea_Capture.png";
                            // The image is captured before live view stops; a missing controller
                            // or camera is logged and that slot is skipped.
                            cameraController.Capture(imagePath);
                            cameraController.StopCameraLive();

                            var camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;
                            if (camera == null)
                            {
                                throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs SelectAllCamera camera is null");
                            }
                            rootPane.Dispatcher.Invoke(() =>
                            {
                                rootPane.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                                {
                                    CameraID = item.CameraID,
                                    CameraName = camera.ObjName,
                                    ResultImagePath = imagePath,
                                    IsFlip = camera.SettingInfo.IsFlip,
                                    RotationAngle = camera.SettingInfo.RotationAngle,
                                    ContentAreaID = contentArea.ObjId,
                                    CameraLayoutIndex = i + 1,
                                });
                            });
                        }
                        catch (InvalidOperationException ex)
                        {
                            Error(ex);
                        }
                    }
                }
            }, "", "", false, "", null);
        }

    }
}
