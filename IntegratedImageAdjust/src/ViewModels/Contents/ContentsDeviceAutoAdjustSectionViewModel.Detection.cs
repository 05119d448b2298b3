namespace LorviZa.ViewModels.Contents
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using IIAController.Controller;
    using Microsoft.Extensions.Logging;
    using LorviZa.Controller;
    using LorviZa.IntegratedImageAdjust;
    using LorviZa.Model;
    using LorviZa.Service;
    using LorviZa.Utilities;
    using LorviZa.ViewModels.Camera;
    using LorviZa.ViewModels.Common;
    using LorviZa.ViewModels.Projector;
    using LorviZa.Views.Pages;
    using LorviZa.Views.Windows;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using Wpf.Ui.Common.Interfaces;
    using static LorviZa.Model.ContentsOutlineObject;

    /// <summary>
    /// ContentsDeviceAutoAdjustSectionViewModel
    /// </summary>
    public partial class ContentsDeviceAutoAdjustSectionViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// LayoutType
        /// </summary>
        [ObservableProperty]
        private int _layoutType;

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.cs
        /// <summary>
        /// Status
        /// </summary>
        [ObservableProperty]
        private int _status;
#endif

        /// <summary>
        /// AdjustStatus
        /// </summary>
        [ObservableProperty]
        private bool _adjustStatus;

        /// <summary>
        /// Layoutlimit
        /// </summary>
        private void Layoutlimit(bool isload)
        {
            int count = this.contents.PjLayoutInfo.PjLayoutList.Count;
            // LayoutType 0 takes its camera range from FMPCameraLimitsNormal for up to six
            // projector layouts, and uses 1..6 beyond that. LayoutType 1 needs at least three
            // cameras. Any other type, or a count with no matching rule, leaves the previous min
            // and max unchanged.
            if (this.LayoutType == 0)
            {
                if (count <= 6)
                {
                    // A projector count missing from the dictionary keeps the existing limits.
                    // Only the first tuple of the list is used.
                    if (LayoutTypeDictionary.FMPCameraLimitsNormal.ContainsKey(count))
                    {
                        var tupleList = LayoutTypeDictionary.FMPCameraLimitsNormal[count];
                        this.CameraUnitsMin = tupleList[0].Item1;
                        this.CameraUnitsMax = tupleList[0].Item2;
                    }
                }
                else
                {
                    this.CameraUnitsMin = 1;
                    this.CameraUnitsMax = 6;
                }
            }
            else if (this.LayoutType == 1)
            {
                // With fewer than five layouts under LayoutType 1, no branch matches, so the
                // earlier limits stay in force.
                if (count == 5)
                {
                    this.CameraUnitsMin = 3;
                    this.CameraUnitsMax = 5;
                }
                else if (count >= 6)
                {
                    this.CameraUnitsMin = 3;
                    this.CameraUnitsMax = 6;
                }
            }

            if (this.CameraUnitsMin > this.CameraUnits || this.CameraUnits > this.CameraUnitsMax)
            {
                // On load an out-of-range value is reset to the minimum. On a later layout change
                // it is clamped to the nearer bound, so a count that was above the range becomes
                // the new maximum rather than dropping to the minimum.
                if (isload)
                {
                    this.CameraUnits = this.CameraUnitsMin;
                }
                else
                {
                    if (this.CameraUnits <= this.CameraUnitsMin)
                    {
                        this.CameraUnits = this.CameraUnitsMin;
                    }
                    else if (this.CameraUnits >= this.CameraUnitsMax)
                    {
                        this.CameraUnits = this.CameraUnitsMax;
                    }
                }
            }
        }

        /// <summary>
        /// OnNavigatedFrom
        /// </summary>
        public void OnNavigatedFrom()
        {
            return;
        }

        /// <summary>
        /// OnNavigatedTo
        /// </summary>
        public void OnNavigatedTo()
        {
            // Every navigation to this page reloads the displayed data for the current ObjectId.
            this.UpdateShowData(this.ObjectId);
        }

        /// <inheritdoc/>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // Messages are refreshed before the grid callback runs, and the common-area texts are
            // re-translated afterwards in the new language.
            this.updateMsg();

            //  showGridListはUpdateShowData内で再生成される。
            // 行の色はConverterで出力されるものであり、明示的な値変更がないと反映されないため評価値変更コールバックを作成。
            this.RefreshDataGrid.Invoke();

            UpdateFMPCommonValidMessage();
        }

        /// <summary>
        /// UpdateFMPCommonValidMessage
        /// </summary>
        private void UpdateFMPCommonValidMessage()
        {
            // Only messages that are already non-empty are re-localized. CommonValid values other
            // than 1 or 2 keep their current text.
            foreach (AutoAdjustPageContentModel autoAdjustPageContentModel in this.CameraInfoOutPutResults)
            {
                if (autoAdjustPageContentModel.FMPCommonValidMessage != string.Empty)
                {
                    if (autoAdjustPageContentModel.CommonValid == 1)
                    {
                        autoAdjustPageContentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_InsufficientDetectResult_CommonArea");
                    }
                    else if (autoAdjustPageContentModel.CommonValid == 2)
                    {
                        autoAdjustPageContentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_SufficientDetectResult_CommonArea");
                    }
                }
            }
        }

        /// <summary>
        /// EmptyCenterPage
        /// </summary>
        public void EmptyCenterPage()
        {
            GeomtryPage geomtryPage = App.GetService<GeomtryPage>();
            if (geomtryPage == null)
            {
                return;
            }

            // Live capture is stopped only when the frame is currently showing the camera settings
            // graph.
            object page = geomtryPage.mainFrame.Content;
            if (page is CameraSettingsGraph)
            {
                (page as CameraSettingsGraph)?.StopLive();
            }
        }

        /// <summary>
        /// CameraSelection
        /// </summary>
        /// <param name="index">param index</param>
        public void CameraSelection(int index)
        {
            // A negative index means nothing is selected. Camera layouts without a CameraID are
            // also skipped.
            if (index < 0)
            {
                return;
            }

            var info = this.contents.CamLayoutInfo.CamLayoutList[index];
            if (string.IsNullOrEmpty(info.CameraID))
            {
                return;
            }

            // The graph panel is resolved once and then reused for later selections.
            if (this.graphPanel == null)
            {
                this.graphPanel = App.GetService<CameraSettingsGraph>();
            }

            GeomtryPage gmPage = App.GetService<GeomtryPage>();
            if (gmPage != null && this.graphPanel != null)
            {
                gmPage.ShowPanel(this.graphPanel);

                if (MasterDataManager.Default.GetObject(info.CameraID) is CameraObject camera)
                {
                    this.graphPanel.ObjectId = camera.ObjId;
                    // Live view starts in the GigE mode only when the camera's DeviceType is
                    // GiGE.
                    this.graphPanel.StartLive(camera.CameraInfo.DeviceType == CameraTypes.GiGE);
                }
            }
        }

        /// <summary>
        /// AutoSetUpToCamera
        /// </summary>
        public void AutoSetUpToCamera()
        {
            ObservableCollection<ExposureInfoArea> ExposureInfoAreaList = this._autoExposure.ExposureExecute(this.ComDeviceSelectItem.CameraID, this.contents, 0, LorviZa.Model.ExposureType.Camera);
            // An empty exposure result leaves the panel's previous camera info in place, but the
            // messages and detection state are still refreshed.
            if (ExposureInfoAreaList.Count != 0)
            {
                Application.Current.Dispatcher.Invoke(
                () =>
                {
                    ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo = ExposureInfoAreaList;
                });
            }

            this.updateMsg();
            this.UpdatAutoAdjustDetection();
        }

        /// <summary>
        /// CheckStandbyStatus
        /// </summary>
        /// <param name="contents">param contents</param>
        /// <returns>return</returns>
        public bool CheckStandbyStatus(ContentsOutlineObject contents)
        {
            bool retStandby = true;
            List<BaseObject> lstProjectors = new ();

            ContentsOutlineObject contentArea = contents;

            // Each DevicseSubID is matched against the full object list. IDs that match nothing
            // are dropped, so the status checks see only known objects.
            List<BaseObject> allProjector = MasterDataManager.Default.AllObjectList(false);
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                if (contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count == 0)
                {
                    continue;
                }

                for (int j = 0; j < contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                {
                    string pjObjId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                    if (string.IsNullOrEmpty(pjObjId))
                    {
                        continue;
                    }

                    var prj = allProjector.FirstOrDefault(Item => Item.ObjId.Equals(pjObjId));

                    if (prj is not null)
                    {
                        lstProjectors.Add(prj);
                    }
                }
            }

            List<BaseObject> pjObjects = lstProjectors;

            // Standby is reported only when every connection status is 0 and CheckPowerStatus is
            // true for the whole set. Any other outcome lets the adjustment go ahead.
            if (Utilities.CheckProjectorConnectedStatus(pjObjects).All(x => x.Equals(0)) && Utilities.CheckPowerStatus(pjObjects))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_AutoAdjust_StandbyErrorCode);
                retStandby = false;
            }

            return retStandby;
        }

        /// <summary>
        /// CheckedPJShutterOrStandBy
        /// </summary>
        /// <returns>return</returns>
        public bool CheckedPJShutterOrStandBy()
        {
            ContentsOutlineObject contentArea = this.contents;

            bool retStandby = this.CheckStandbyStatus(contentArea);
            if (retStandby)
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    List<Task> ListTask = new List<Task>();
                    for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        if (contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count > 0)
                        {
                            for (int j = 0; j < contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                            {
                                string pjObjId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                                if (!string.IsNullOrEmpty(pjObjId))
                                {
                                    // Each projector is checked and unshuttered on its own task,
                                    // and WaitAll holds the progress dialog open until every task
                                    // has finished.
                                    ListTask.Add(Task.Run(() =>
                                    {
                                        var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                                        if (controller != null) // as GEOService.CheckedPJShutterOrStandBy (no part defines AutoAdjustHelp.IsShutterOrBlackstatus)
                                        {
                                            // The shutter is only opened when it currently reads
                                            // closed.
                                            if (controller.GetShutterState() == true)
                                            {
                                                controller?.SetShutter(false);
                                            }
                                        }
                                    }));
                                }
                            }
                        }
                    }

                    Task.WaitAll(ListTask.ToArray());
                });
            }

            return retStandby;
        }

        /// <summary>
        /// StartDetection
        /// </summary>
        public void StartDetection()
        {
            ContentsOutlineObject contentArea = this.contents;

            // EOS C300 RSS 工場出荷 空き容量判定追加
            if (!Utilities.CheckDiskSpaceForAutoAdjust(this.contents, 0))
            {
                return;
            }

            bool isCancel = false;
            int result = 0;

            ProgressBarWindow.ShowDialog(null,
            () =>
            {
                if (contentArea == null)
                {
                    return;
                }

                // If any projector layout has no device, or its first device ID is empty, the work
                // lambda returns early with a non-zero result, so the completion branch shows an
                // error.
                foreach (PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        result = -1;
                        return;
                    }
                }

                // projectorのフィルター設定初期化
                this.ClearFilterSetting(contentArea);
                foreach (var item in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    // Filter lists that are already filled are kept. Empty ones are seeded from
                    // PjObjIdList with every projector's filter state set to false.
                    if (item.PjObjectFilterList.Count == 0)
                    {
                        // Click前に、projector一覧を設定ファイルのデータから、渡してる
                        foreach (var PjlayoutObjId in item.PjObjIdList)
                        {
                            PjLayout? pjLayout = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                            if (pjLayout != null)
                            {
                                foreach (var projectorObjId in pjLayout.DevicseID)
                                {
                                    item.PjObjectFilterList.Add(new PjFilterState(projectorObjId, false));
                                }
                            }
                        }
                    }
                }

                // PJのOSD2をオフにする
                AutoAdjustHelp.SetContentAreaProjectorOSD2Off(contentArea);

                // 4096以上の画像をロードした時またCallback関数
                this.refreshLoadImageCallback = new OnRefreshLoadImageCallback(this.RefreshLoadImageCallback);
                // The detection mode is derived from the three mode check boxes. The single-camera
                // run passes only IsColorModeChecked instead.
                var colorMode = GetDetectGridMode(this.IsColorModeChecked, this.IsMonochromeChecked, this.IsGraycodeChecked);
                // isCancel is captured by value at this point, so a cancel made later reaches the
                // run only through CancelDetectGridOnsiteWithCamera.
                result = this._autoAdjust.ALLAutoAdjustExecute(contentArea, colorMode, isCancel, this._autoGeoBlendController, null, this.refreshLoadImageCallback);

                // 自動調整終わると、カメラライブモード停止
                this.ALLStopCameraLive();
            },
            () =>
            {
                if (result == 0)
                {
                    // AutoAdjustPageに、カメラError問題の表示
                    this.CameraInfoOutPutResults.Clear();
                    // FMPShowDetectGridResult is called once per projector layout. Each call
                    // receives the collection built so far and returns the collection for the next
                    // call, so the order of the calls matters.
                    for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        this.CameraInfoOutPutResults = this._autoAdjust.FMPShowDetectGridResult(i, this.CameraInfoOutPutResults, this.contents, null, false);
                    }

                    // カメラレイアウトエリアに、再検出ボタンのステートが必要データをセット
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeoGamma = true);

                    if (this.CameraSettingList.Count > 0)
                    {
                        // 再検出ボタンの制御
                        this.CameraSettingList.ToList().ForEach(item => item.CanDetection = true);
                    }

                    // 左側のリストを更新
                    this.ShowDetectResult = true;
                    this.updateMsg();

                    // 自動調整ボタンの制御
                    this.UpdatAutoAdjustDetection();

                    // 検出成功後，最初の状態になる
                    _autoGeoBlendController.ClearAutoAdjustHistory(contentArea, AdjustDataTypes.Normal);

                    // A reliability failure is recognized by comparing against the localized text,
                    // so the check depends on the current language matching the text stored in
                    // Detection.
                    if (this.CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")) != -1)
                    {
                        // 信頼性が足りない
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_DetectionPointFailErrorCode);
                    }
                    else
                    {
                        // 成功
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");
                    }
                }
                else
                {
                    if (isCancel)
                    {
                        // キャンセルされたメッセージ表示
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), default, "", "");
                    }
                    else
                    {
                        // 撮像に問題あり、エラーメッセージ返却なのでエラー表示
                        if (result == 1001)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_DetectionPointFailErrorCode);
                        }
                    }

                    // On failure every camera's filter list and detection flag are reset, so the
                    // next run seeds the filters again.
                    contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                    contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                    this.ErrorCameraLayoutState();
                }
            },
            LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"),
            () =>
            {
                // The guard makes sure the controller is cancelled only once even if Abort is
                // pressed repeatedly.
                if (!isCancel)
                {
                    this._autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    isCancel = true;
                }
            });
        }

        /// <summary>
        /// RefreshLoadImageCallback
        /// </summary>
        public void RefreshLoadImageCallback()
        {
            Application.Current.Dispatcher.Invoke(
            () =>
            {
                // loadImageのファイルパスを撮影場所で書き換える
                string workSpace = ProjectManager.GetInstance().GetWorkspace() + @"\" + this.contents.ObjId;
                // Camera folders are numbered from 1 with three digits, so index 0 maps to Cam001
                // and index 11 maps to Cam012.
                for (int camUnitCount = 0; camUnitCount < this.contents.CamLayoutInfo.CamLayoutList.Count; camUnitCount++)
                {
                    string loadImagePath = workSpace + string.Format(@"\testK\Cam{0}", (camUnitCount + 1).ToString("000")) + @"\LoadImage.png";
                    if (File.Exists(loadImagePath))
                    {
                        // Only exposure entries whose CameraID matches get the new image path, and
                        // only when LoadImage.png exists for that camera.
                        ExposureInfoArea exposureInfoArea = ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(this.contents.CamLayoutInfo.CamLayoutList[camUnitCount].CameraID));
                        if (exposureInfoArea != null)
                        {
                            exposureInfoArea.ResultImagePath = loadImagePath;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// IsAnyDetectGridDone
        /// </summary>
        /// <returns>bool</returns>
        public bool IsAnyDetectGridDone()
        {
            for (int i = 0; i < this.contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                if (this.contents.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// AutoAdjustToCamera
        /// </summary>
        /// <param name="cameraID">string cameraID</param>
        public void AutoAdjustToCamera(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                return;
            }

            ContentsOutlineObject contentArea = this.contents;

            // EOS C300 RSS 工場出荷 空き容量判定追加
            if (!Utilities.CheckDiskSpaceForAutoAdjust(this.contents, 0))
            {
                return;
            }

            bool isCancel = false;
            int result = 0;

            ProgressBarWindow.ShowDialog(null,
            () =>
            {
                if (contentArea == null)
                {
                    return;
                }

                foreach (PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    // Unlike the all-camera run, this check rejects a layout when any of its
                    // device IDs is empty, not only the first one. The non-zero result makes the
                    // completion branch show an error.
                    if (pjLayout.DevicseID.Count <= 0 || pjLayout.DevicseID.Any(obj => string.IsNullOrEmpty(obj)))
                    {
                        result = -1;
                        return;
                    }
                }

                // projectorのフィルター設定初期化
                this.ClearFilterSetting(contentArea);
                var item = contentArea.CamLayoutInfo.CamLayoutList.FirstOrDefault(item => item.CameraID.Equals(cameraID));
                if (item?.PjObjectFilterList.Count == 0)
                {
                    // Click前に、projector一覧を設定ファイルのデータから、渡してる
                    foreach (var PjlayoutObjId in item.PjObjIdList)
                    {
                        PjLayout? pjLayout = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                        if (pjLayout != null)
                        {
                            foreach (var projectorObjId in pjLayout.DevicseID)
                            {
                                item.PjObjectFilterList.Add(new PjFilterState(projectorObjId, false));
                            }
                        }
                    }
                }

                // PJのOSD2をオフにする
                AutoAdjustHelp.SetContentAreaProjectorOSD2Off(contentArea);

                result = this._autoAdjust.CameraIDAutoAdjustExecute(cameraID, contentArea, this.IsColorModeChecked, isCancel, this._autoGeoBlendController, null);
            },
            () =>
            {
                if (result == 0)
                {
                    this.CameraInfoOutPutResults.Clear();
                    // Only the layout entries for this camera are marked. The re-detect flags for
                    // the other cameras stay as they were.
                    contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList().ForEach(item => item.IsDetectGridDone = true);
                    contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList().ForEach(item => item.IsReDetectGridForGeo = true);
                    contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList().ForEach(item => item.IsReDetectGridForMask = true);
                    // selectUnitIndex is -1 when the camera is not in the layout list. It is
                    // passed as is so that results are limited to this camera.
                    int selectUnitIndex = contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraID));
                    for (int i = 0; i < this.contents.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        this.CameraInfoOutPutResults = this._autoAdjust.FMPShowDetectGridResult(i, this.CameraInfoOutPutResults, this.contents, null, true, selectUnitIndex);
                    }

                    this.updateMsg();
                    this.UpdatAutoAdjustDetection();

                    this.ShowDetectResult = true;
                    if (this.CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")) != -1)
                    {
                        // 信頼性が足りない
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_DetectionPointFailErrorCode);
                    }
                    else
                    {
                        // 成功
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");
                    }
                }
                else
                {
                    if (isCancel)
                    {
                        // キャンセルされたメッセージ表示
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), default, "", "");
                    }
                    else
                    {
                        // 撮像に問題あり、エラーメッセージ返却なのでエラー表示
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                    }
                }
            },
            LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"),
            () =>
            {
                if (!isCancel)
                {
                    this._autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    isCancel = true;
                }
            });
        }

        /// <summary>
        /// GetCameraSettingFromPre
        /// </summary>
        public void GetCameraSettingFromPre()
        {
            bool isEnabled = false;
            if (this.contents != null)
            {
                for (int index = 0; index < this.contents.CamLayoutInfo.CamLayoutList.Count; index++)
                {
                    var camLayout = this.contents.CamLayoutInfo.CamLayoutList[index];
                    if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) is CameraController camCtrl)
                    {
                        bool isLast = camCtrl.GetCameraSettingFromPre(LorviZa.Model.ExposureType.Camera);
                        if (isLast)
                        {
                            this._autoGeoBlendController.SwitchExposureSetting(this.ObjectId, true);
                        }

                        // Exposure settings are switched for every camera that has a previous
                        // setting. The Last option is enabled if at least one camera has one.
                        isEnabled |= isLast;
                    }
                }
            }

            this.IsLastEnabled = isEnabled;
            // The Last box starts out checked exactly when it is enabled.
            this.IsLastChecked = this.IsLastEnabled;
        }
    }
}
