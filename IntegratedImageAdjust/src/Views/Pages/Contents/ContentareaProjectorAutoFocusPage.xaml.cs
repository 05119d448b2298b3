/*
 * Runs projector auto focus for one content area and manages the projector shutters, test patterns
 * and camera exposure state that go with it. On first load the page registers its messenger
 * handlers, checks status, stores the projector settings when that check passes, captures a camera
 * image and clears the panel's per-camera list. The exposure button either sets up the cameras
 * automatically and merges their result image paths into the panel's list, or moves to a manual
 * exposure page and later comes back. The target-area button sizes each focus rectangle from the
 * controller's automatic area setting. Auto focus runs layer by layer inside a progress dialog and
 * turns the panel's rectangles into normalized targets for each projector. The flags _isLoaded,
 * _manualExposure and _checkResult tie load, unload and the manual exposure round trip together,
 * so teardown happens only once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Windows;
using Wpf.Ui;
using Wpf.Ui.Controls;
using ContentAreaProjectorAutoAdjustViewModel = LorviZa.ViewModels.Contents.ContentAreaProjectorAutoAdjustViewModel;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ContentareaProjectorAutoFocusPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentareaProjectorAutoFocusPage : UiPage, IDisposable
    {
        /// <summary>
        /// Built in the constructor around the parent view model and used as this page's
        /// DataContext, so XAML bindings and the code below share the same state.
        /// </summary>
        private ContentareaProjectorAutoFocusPageViewModel _viewModel;

        /// <summary>
        /// Resolved from the application services. The auto focus code and the message handlers
        /// resolve the panel again rather than reading this field.
        /// </summary>
        public ContentareaProjectorAutoFocusPanel adjustPanel;

        /// <summary>
        /// Created lazily on the first manual exposure click and then reused. Its back target is
        /// this page.
        /// </summary>
        private ImagesPage _manualCamSetupPage;

        /// <summary>
        /// Native-facing controller for target-area auto setting, focus execution and cancellation.
        /// The cancel handler in AutoFocusExecute shares this instance with the running focus work.
        /// </summary>
        private AutoGeoEdgeblendingController adjustController;

        /// <summary>
        /// Set by the progress dialog's cancel action. The layer, camera and area loops poll it to
        /// stop early, and the completion action uses it to skip the success dialog.
        /// </summary>
        private bool _autoFocusCancel = false;

        /// <summary>
        /// True between the first real load and the matching teardown. It separates a first load,
        /// which registers handlers and stores settings, from a return to the page.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Result of checkStatus on first load. Projector settings are restored on teardown only if
        /// they were stored, which happens only when this is true.
        /// </summary>
        private bool _checkResult;

        /// <summary>
        /// Set while the manual exposure page is shown, so that the Unloaded event caused by that
        /// navigation does not tear this page down.
        /// </summary>
        private bool _manualExposure;

        public ContentareaProjectorAutoFocusPage(ContentAreaProjectorAutoAdjustViewModel parentViewModel)
        {
            // The DataContext is assigned before InitializeComponent, so bindings created while
            // the XAML loads resolve against this view model and not a null context.
            _viewModel = new ContentareaProjectorAutoFocusPageViewModel(parentViewModel);
            this.DataContext = _viewModel;
            InitializeComponent();
            adjustPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();
            _manualCamSetupPage = null;
            adjustController = new AutoGeoEdgeblendingController();
            _manualExposure = false;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Loaded can fire again when the page is navigated back to. The _isLoaded flag splits the
        /// work into a full setup on first load and only an image refresh when returning from
        /// manual exposure.
        /// </summary>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // A hidden page does nothing here and leaves _isLoaded unchanged, so the next visible
            // load still counts as a first load.
            if (!IsVisible)
            {
                return;
            }

            if (!_isLoaded)
            {
                // WeakReferenceMessenger throws if a recipient registers twice for the same
                // message type and token. Each Register is therefore preceded by an Unregister,
                // which makes a repeated first load harmless.
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusReRun);
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoFocusReRun, (o, m) =>
                {
                    autoFocusReRun(m);
                });

                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusShutter);
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoFocusShutter, (o, m) =>
                {
                    autoFocusShutter(m);
                });

                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility);
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility, (o, m) =>
                {
                    refreshTargetAreaVisibility(m);
                });

                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ManualExposureUnLoaded);
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ManualExposureUnLoaded, (o, m) =>
                {
                    manualExposureUnLoaded(m);
                });

                // The projector state is stored only when the status check passes. This stored
                // state is what RestoreProjectorSettingAfterAutoFocus puts back on teardown.
                _checkResult = _viewModel.checkStatus();
                if (_checkResult)
                {
                    _viewModel.StoreProjectorSettingBeforeAutoFocus();
                }
                _viewModel.CaptureCameraImageAndShowPanel();
                _viewModel.RefreshTargetAreaList();

                // The panel's camera list is cleared on the UI dispatcher. An exposure click or a
                // rerun then fills it again from empty.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    adjustPanel?.m_ViewModel.AutoAdjustCameraInfo.Clear();
                });
            }
            else
            {
                // After a manual exposure round trip the camera settings may have changed, so a
                // new image is captured. Otherwise a repeated load does nothing.
                if (_manualExposure)
                {
                    _viewModel.CaptureCameraImageAndShowPanel();
                }
            }
            _isLoaded = true;
            // This is cleared on every visible load, which ends the manual exposure round trip
            // once the page is shown again.
            _manualExposure = false;
        }

        /// <summary>
        /// Teardown restores the projector settings and removes all four message registrations, but
        /// only after a real load and only when the unload is not caused by moving to the manual
        /// exposure page.
        /// </summary>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_manualExposure)
            {
                return;
            }

            if (_isLoaded)
            {
                if (_checkResult)
                {
                    _viewModel.RestoreProjectorSettingAfterAutoFocus();
                }
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusReRun);
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusShutter);
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility);
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ManualExposureUnLoaded);
            }
            _isLoaded = false;
        }

        private void Exposure_Click(object sender, RoutedEventArgs e)
        {
            // In automatic mode the cameras are set up in place and the page stays. In manual mode
            // the page navigates away with _manualExposure set, so Unloaded keeps the page's state
            // alive.
            if (_viewModel.IsAutomaticChecked)
            {
                // シャッター
                SetShutterByLayer("1", false);

                // カメラ設定
                _viewModel.AutoSetUpToCamera();

                // カメラ情報保存
                if (adjustPanel != null)
                {
                    // Merge by CameraID: an existing entry in the panel list only gets its
                    // ResultImagePath updated, and an unknown camera is added as a new entry.
                    // Repeated clicks therefore never create duplicates for one camera.
                    foreach (var item in _viewModel.ExposureInfoOutPutResults)
                    {
                        if (adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Any((x) => x.CameraID.Equals(item.CameraID)))
                        {
                            var camerainfo = adjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault((x) => x.CameraID.Equals(item.CameraID));
                            if (camerainfo != null)
                            {
                                camerainfo.ResultImagePath = item.ResultImagePath;
                            }
                            else
                            {
                                // The exception is thrown and caught on the spot. It is logged
                                // with its location, and the loop continues with the next result.
                                try
                                {
                                    string message = DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("camerainfo is null"));
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                        else
                        {
                            adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea() { CameraID = item.CameraID, CameraName = item.CameraName, ResultImagePath = item.ResultImagePath });
                        }
                    }
                }
                else
                {
                    // A missing panel is logged the same way. The exposure results are then not
                    // recorded anywhere on this page.
                    try
                    {
                        string message = DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("adjustPanel is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            else
            {
                // Set before navigating, because Navigate raises this page's Unloaded event, which
                // checks this flag to skip the restore and the unregistering.
                _manualExposure = true;
                // シャッター
                SetShutterByLayer("1", false);

                // パターンをWhiteに設定
                if (_viewModel.contents != null)
                {
                    // A white pattern is shown on every projector while the manual exposure page
                    // is open. The auto focus paths later set the focus patterns again.
                    _viewModel.SetAllTestPattern(_viewModel.contents, "White");
                }

                // カメラ露出画面へ遷移
                if (_manualCamSetupPage == null)
                {
                    _manualCamSetupPage = new ImagesPage();
                    _manualCamSetupPage.Type = 3;
                    _manualCamSetupPage.BackToPage = this;
                }
                // The exposure page is given the view model's current SelectValue. The combo box
                // selection is copied into SelectValue only afterwards, so the page gets the
                // earlier value.
                _manualCamSetupPage._vm.CameraID = _viewModel.SelectValue;
                _manualCamSetupPage._vm.IsLiveMode = false;
                _manualCamSetupPage._vm.ObjectId = _viewModel.ObjectId;
                _manualCamSetupPage._vm.ContentAreaID = _viewModel.ObjectId;
                _manualCamSetupPage._vm.UpdateShowData();
                _viewModel.SelectValue = ComCamera.SelectedValue.ToString();
                // NavigationService belongs to the hosting frame. This call triggers the Unloaded
                // path described at the top of this method.
                NavigationService.Navigate(_manualCamSetupPage);
                _viewModel.IsExposureDone = true;
            }
        }

        /// <summary>
        /// Lets the controller pick one area per camera, projector and layer, then places a
        /// shrunken rectangle in the matching panel area for each projector on the first layer of
        /// each group.
        /// </summary>
        private void AutoTargetAreaSetting_Click(object sender, RoutedEventArgs e)
        {
            if (IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId) is ContentsOutlineObject contents)
            {
                IIAAutoScreenProject screenProject = adjustController.CreateIIAAutoScreenProjectColorMatching(contents);
                string workspace = ProjectManager.GetInstance().GetWorkspace();
                // The workspace path for this content is the project workspace with the content's
                // ObjId appended as a subfolder.
                workspace = workspace + "\\" + contents.ObjId;
                int areaCount = 0;
                // One slot per camera for each projector position and layer. For example, 2
                // cameras with a 2 by 1 layout and 2 layers give 2*2*1*2 = 8 slots. The controller
                // fills areaCount with how many it actually set.
                int maxAreaCount = contents.CamLayoutInfo.CamLayoutList.Count() * contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumS;
                IIAAutoFocusTargetAreaInfo[] areaInfos = new IIAAutoFocusTargetAreaInfo[maxAreaCount];
                adjustController.AutoFocusTargetAreaAutoSetting(workspace, screenProject, areaInfos, maxAreaCount, ref areaCount);

                var panel = App.GetService<ContentareaProjectorAutoFocusPanel>();
                if (panel != null && panel.DataContext is ContentareaProjectorAutoFocusPanelViewModel panelViewModel)
                {
                    // The index steps by the layer count, so only every S-th result is used. With
                    // S = 2 and areaCount = 8 that is i = 0, 2, 4, 6.
                    for (int i = 0; i < areaCount; i += contents.PjLayoutInfo.PjLayoutNumS)
                    {
                        // A result is matched to a panel camera by CameraLayoutIndex. Results
                        // whose camera is not in the panel list, or whose camera object is not a
                        // CameraObject, are skipped.
                        var cameraInfo = panelViewModel.AutoAdjustCameraInfo.FirstOrDefault((item) => item.CameraLayoutIndex == areaInfos[i].camId);
                        if (cameraInfo != null && IIAController.Controller.MasterDataManager.Default.GetObject(cameraInfo.CameraID) is CameraObject)
                        {
                            // The integer division maps the layered projector id back to a
                            // projector position. With S = 2, projectorId 5 maps to ProjectorId 2.
                            var area = cameraInfo.AutoFocusAreaList.FirstOrDefault((item) => item.ProjectorId == areaInfos[i].projectorId / contents.PjLayoutInfo.PjLayoutNumS);
                            if (area != null)
                            {
                                // 内側領域の中央に縮小して配置
                                double scale = 0.4;
                                // The margin centres the scaled rectangle inside the inner rect.
                                // With scale 0.4, 30% of the inner width is left on each side.
                                double margin = (1d - scale) / 2d;
                                var innerRect = areaInfos[i].areaInfo.normInnerRect;

                                // innerRect is in normalized image coordinates and is scaled to
                                // displayed pixels. For example, ImgRealWidth 1000 and a
                                // normalized width 0.5 give 500, and 500 * 0.4 = 200.
                                area.RectangleWidth = area.ImgRealWidth * innerRect.Size.Width * scale;
                                area.RectangleHeight = area.ImgRealHeight * innerRect.Size.Height * scale;

                                // When the scaled size is below the panel minimum, the minimum is
                                // used and the rectangle is anchored at the inner rect's edge
                                // rather than centred. With X 0.2 and offset 10, Left becomes 210.
                                if (area.RectangleWidth < panelViewModel.MinAreaWidth)
                                {
                                    area.RectangleWidth = panelViewModel.MinAreaWidth;
                                    area.RectangleLeft = area.ImgRealWidth * innerRect.Position.X + area.ImgOffsetX;
                                }
                                else
                                {
                                    // This is the centred case: the inner rect's left edge, plus
                                    // the margin share of its width, plus the image offset.
                                    // Continuing the example, Left = 200 + 150 + 10 = 360.
                                    area.RectangleLeft = area.ImgRealWidth * innerRect.Position.X + area.ImgRealWidth * innerRect.Size.Width * margin + area.ImgOffsetX;
                                }

                                if (area.RectangleHeight < panelViewModel.MinAreaHeight)
                                {
                                    area.RectangleHeight = panelViewModel.MinAreaHeight;
                                    area.RectangleTop = area.ImgRealHeight * innerRect.Position.Y + area.ImgOffsetY;
                                }
                                else
                                {
                                    area.RectangleTop = area.ImgRealHeight * innerRect.Position.Y + area.ImgRealHeight * innerRect.Size.Height * margin + area.ImgOffsetY;
                                }

                                // RefreshAnchorPosition is called after the size and position are
                                // final.
                                area.RefreshAnchorPosition();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for the devices to be updated through a request message and stops if the reply is
        /// "False". Otherwise it focuses every layer with every camera.
        /// </summary>
        private void AutoFocus_Click(object sender, RoutedEventArgs e)
        {
            // Send returns the request object itself. Its Response holds the handler's reply.
            var message = WeakReferenceMessenger.Default.Send(new ViewModels.Messager.UpdateDeviceRequestMessage(_viewModel.ObjectId, true));
            if (message.Response.Equals("False"))
            {
                return;
            }
            // The cancel flag is reset before each run, here and in a rerun through the
            // AutoFocusReRun message.
            _autoFocusCancel = false;
            AutoFocusExecute("ALL", "ALL");
            // ShowComplateStatus is called once AutoFocusExecute has returned.
            _viewModel.ShowComplateStatus();
        }

        /// <summary>
        /// The layer argument is "ALL" or a 1-based layer number, and the camera argument is "ALL"
        /// or a camera ObjName. Both strings come from the auto focus button or from a rerun
        /// message.
        /// </summary>
        private void AutoFocusExecute(string layer, string camera)
        {
            // The content is resolved once here, and both dialog actions capture it. If it is
            // missing, the failure is logged and no dialog is shown.
            if (IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId) is not ContentsOutlineObject contents)
            {
                try
                {
                    string message = DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }
            }

            // This defaults to an empty list, so if the panel is missing the focus loops run over
            // no cameras and do nothing.
            ObservableCollection<ExposureInfoArea> AutoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();
            var adjustPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();
            if (adjustPanel != null && adjustPanel.DataContext is ContentareaProjectorAutoFocusPanelViewModel)
            {
                var m_ViewModel = (ContentareaProjectorAutoFocusPanelViewModel)adjustPanel.DataContext;
                AutoAdjustCameraInfo = m_ViewModel.AutoAdjustCameraInfo;
            }

            // The arguments are, in order: null, the work action, the completion action, the
            // title, the message, true, the cancel button text, and the cancel action.
            ProgressBarWindow.ShowDialog(
                null,
                () =>
                {
                    if (layer.Equals("ALL"))
                    {
                        for (int i = 0; i < contents.PjLayoutInfo.PjLayoutNumS; i++)
                        {
                            AutoFocusExecuteByLayer(i, AutoAdjustCameraInfo, camera);
                        }
                    }
                    else
                    {
                        // The 1-based layer text becomes a 0-based index. For example, "2" gives
                        // 1.
                        int layerNum = Convert.ToInt32(layer) - 1;
                        AutoFocusExecuteByLayer(layerNum, AutoAdjustCameraInfo, camera);
                    }
                },
                () =>
                {
                    // Once the work has run, every layer is shuttered with false and the focus
                    // test pattern is shown again.
                    _viewModel.ALLStopCameraLive();
                    SetShutterByLayer("ALL", false);
                    if (_viewModel.IsSupportAFTestPattern)
                    {
                        _viewModel.SetAllTestPattern(contents, "autofocus(NEAR)");
                    }
                    else
                    {
                        _viewModel.SetAllTestPattern(contents, "Cross Hatch");
                    }

                    // The success dialog appears only when the run was not cancelled.
                    if (!_autoFocusCancel)
                    {
                        ProjectorAutoFocusSuccessMessage dlg = new ProjectorAutoFocusSuccessMessage();
                        dlg.ShowDialog();
                    }
                },
                LanguageUtils.GetLanguageText("O_PJ_AF_Running_AutoAdjust_Tite"),
                LanguageUtils.GetLanguageText("O_PJ_AZS_Running_AutoAdjust_Msg"),
                true,
                LanguageUtils.GetLanguageText("GL_Cancel"),
                () =>
                {
                    // The flag stops this page's loops, and AutoFocusCancel is the controller's
                    // cancel request.
                    _autoFocusCancel = true;
                    adjustController.AutoFocusCancel();
                }
            );
        }

        /// <summary>
        /// For one 0-based layer, the shutters are set for that layer and camera and the focus
        /// pattern is shown. Then, for each matching panel camera, a list of target rectangles is
        /// built with one entry per area whose projector belongs to a target area on that camera.
        /// The list is sent to the camera's image provider.
        /// </summary>
        private void AutoFocusExecuteByLayer(int layer, ObservableCollection<ExposureInfoArea> AutoAdjustCameraInfo, string camera)
        {
            // This can be null. In that case the shutters and pattern still run, but no areas
            // produce targets because the layout lookup below is skipped.
            ContentsOutlineObject contents = IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId) as ContentsOutlineObject;

            // シャッター
            SetShutterByLayerAndCamera((layer + 1).ToString(), camera, false);

            // レイヤー内のテストパターン
            if (contents != null)
            {
                if (_viewModel.IsSupportAFTestPattern)
                {
                    _viewModel.SetAllTestPattern(contents, "autofocus(NEAR)");
                }
                else
                {
                    _viewModel.SetAllTestPattern(contents, "Cross Hatch");
                }
            }

            foreach (var cameraInfo in AutoAdjustCameraInfo)
            {
                // A cancel stops the whole layer at the next camera, so later cameras get no focus
                // call.
                if (_autoFocusCancel)
                {
                    return;
                }

                // A new list is made for each camera, so targets are never mixed across cameras.
                List<IIAAutoFocusParam> autoFocusParamList = new List<IIAAutoFocusParam>();

                // The if branch only binds cameraObject for later use. An unknown camera ID goes
                // to the else branch, is logged, and skips to the next camera.
                if (IIAController.Controller.MasterDataManager.Default.GetObject(cameraInfo.CameraID) is CameraObject cameraObject)
                {
                }
                else
                {
                    try
                    {
                        string message = DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        continue;
                    }
                }

                // The camera filter compares against ObjName, not CameraID.
                if (camera.Equals("ALL") || cameraObject.ObjName.Equals(camera))
                {
                    if(ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraInfo.CameraID) is CameraController cameraController)
                    {
                        // The area loop only stops on cancel. The focus call after it still runs
                        // with whatever targets were collected.
                        foreach (var area in cameraInfo.AutoFocusAreaList)
                        {
                            if (_autoFocusCancel)
                            {
                                break;
                            }

                            bool isContainKeyStone = false;
                            if (contents != null)
                            {
                                // The area's PjLayoutId picks the layout entry, and its device at
                                // index layer is the projector for this layer.
                                var pjLayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault((item) => item.ObjId == area.PjLayoutId);
                                if(pjLayout != null)
                                {
                                    int layerIndex = layer;

                                    // The first target area whose projection list contains this
                                    // projector decides the outcome and ends the loop. It counts
                                    // only if the camera selected in that area is this camera.
                                    foreach (var item in _viewModel.TargetAreaList)
                                    {
                                        if (_autoFocusCancel)
                                        {
                                            break;
                                        }

                                        // TargetAreaはProjectionNo
                                        var projectionNos = item.ProjectionArea.Split(",");

                                        if(IIAController.Controller.MasterDataManager.Default.GetObject(pjLayout.DevicseID[layerIndex]) is ProjectorObject projectorObject)
                                        {
                                            // ObjNumId is formatted with two digits before
                                            // comparing. For example, 3 becomes "03" and matches a
                                            // ProjectionArea of "01,03".
                                            if (projectionNos.Contains(projectorObject.ObjNumId.ToString("00")))
                                            {
                                                // CameraNameもチェック
                                                if (item.CameraList[item.CameraSelected].CameraID == cameraInfo.CameraID)
                                                {
                                                    isContainKeyStone = true;
                                                }
                                                break;
                                            }
                                        }
                                    }

                                    if (isContainKeyStone)
                                    {
                                        if(ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjLayout.DevicseID[layerIndex]) is ProjectorController projectorController)
                                        {
                                            IIAAutoFocusParam autoFocusParam = new IIAAutoFocusParam();
                                            autoFocusParam.pIRmiaProjector = projectorController.iiaPjDevice.IRmiaProjector;
                                            // This reverses the pixel placement from the
                                            // target-area button: the offset is subtracted and the
                                            // result divided by the displayed size. For example,
                                            // (360 - 10) / 1000 = 0.35.
                                            autoFocusParam.targetNormRect.Position = new RmiaPosition2D((area.RectangleLeft - area.ImgOffsetX) / area.ImgRealWidth, (area.RectangleTop - area.ImgOffsetY) / area.ImgRealHeight);
                                            // The size is normalized the same way. For example,
                                            // 200 / 1000 = 0.2.
                                            autoFocusParam.targetNormRect.Size = new RmiaSize2D(area.RectangleWidth / area.ImgRealWidth, area.RectangleHeight / area.ImgRealHeight);
                                            autoFocusParamList.Add(autoFocusParam);
                                        }
                                    }
                                }
                            }
                        }
                        
                        // The Aravis provider is tried first and the Nikon provider second. A
                        // camera with neither provider gets no focus call. The call is made even
                        // if the list is empty, with a count of 0.
                        if (cameraController.iIAAravisCamDevice != null && cameraController.iIAAravisCamDevice.IImageProvider != IntPtr.Zero)
                        {
                            adjustController.AutoFocusExecute(cameraController.iIAAravisCamDevice.IImageProvider, autoFocusParamList.ToArray(), autoFocusParamList.Count());
                        }
                        else if (cameraController.iIANikonCamDevice != null && cameraController.iIANikonCamDevice.IImageProvider != IntPtr.Zero)
                            {
                            adjustController.AutoFocusExecute(cameraController.iIANikonCamDevice.IImageProvider, autoFocusParamList.ToArray(), autoFocusParamList.Count());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets shutters across all projector layouts. With "ALL", every projector gets the given
        /// value. With a 1-based layer number, only the device at that index in each layout gets it
        /// and every other device is set to true. When the value is false, a shutter status message
        /// is sent with the device ID.
        /// </summary>
        private void SetShutterByLayer(string layer, bool shutter)
        {
            if (IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId) is ContentsOutlineObject contents)
            {
                for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    if (layer.Equals("ALL"))
                    {
                        // The index into DevicseID is the layer, so this loop visits every layer's
                        // projector in this layout.
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                        {
                            var deviceID = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) is ProjectorController projectorController)
                            {
                                projectorController.SetShutter(shutter);
                                if(!shutter)
                                {
                                    WeakReferenceMessenger.Default.Send(deviceID, MessageToken.ProjectorShutterStatusByPjBL);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For example, "1" gives index 0, so only each layout's first device
                        // receives the given value.
                        int layerNum = Convert.ToInt32(layer) - 1;
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                        {
                            var deviceID = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) is ProjectorController projectorController)
                            {
                                if (layerNum == j)
                                {
                                    projectorController.SetShutter(shutter);
                                    if (!shutter)
                                    {
                                        WeakReferenceMessenger.Default.Send(deviceID, MessageToken.ProjectorShutterStatusByPjBL);
                                    }
                                }
                                else
                                {
                                    // No status message is sent for devices forced to true.
                                    projectorController.SetShutter(true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like SetShutterByLayer but also filters by camera. When a camera name is given,
        /// projectors listed in that camera's target areas get the given value and the other
        /// selected-layer projectors get its opposite. This method sends no status messages.
        /// </summary>
        private void SetShutterByLayerAndCamera(string layer, string cameraName, bool shutter)
        {
            if (IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId) is ContentsOutlineObject contents)
            {
                for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    if (layer.Equals("ALL"))
                    {
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                        {
                            var deviceID = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            // Devices that are not a ProjectorObject, or that have no
                            // ProjectorController, are left untouched.
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) is ProjectorObject projectorObject)
                            {
                                if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) is ProjectorController projectorController)
                                {
                                    if(cameraName.Equals("ALL"))
                                    {
                                        projectorController.SetShutter(shutter);
                                    }
                                    else
                                    {
                                        // TargetAreaはProjectionNo
                                        var cameraTargetArea = _viewModel.TargetAreaList.Where((item) => item.CameraName == cameraName).ToList();
                                        bool isContainKeyStone = false;
                                        foreach (var item in cameraTargetArea)
                                        {
                                            var projectionNos = item.ProjectionArea.Split(",");
                                            if (projectionNos.Contains(projectorObject.ObjNumId.ToString("00")))
                                            {
                                                projectorController.SetShutter(shutter);
                                                isContainKeyStone = true;
                                                break;
                                            }
                                        }
                                        if (!isContainKeyStone)
                                        {
                                            // A projector outside the camera's target areas gets
                                            // the opposite value, so with false passed in it
                                            // receives true.
                                            projectorController.SetShutter(!shutter);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The layer number is 1-based here as well, matching the text that
                        // AutoFocusExecuteByLayer and the shutter message pass in.
                        int layerNum = Convert.ToInt32(layer) - 1;
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                        {
                            var deviceID = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            if(IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) is ProjectorObject projectorObject)
                            {
                                if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) is ProjectorController projectorController)
                                {
                                    if (layerNum == j)
                                    {
                                        if (cameraName.Equals("ALL"))
                                        {
                                            projectorController.SetShutter(shutter);
                                        }
                                        else
                                        {
                                            // TargetAreaはProjectionNo
                                            var cameraTargetArea = _viewModel.TargetAreaList.Where((item) => item.CameraName == cameraName).ToList();
                                            bool isContainKeyStone = false;
                                            foreach (var item in cameraTargetArea)
                                            {
                                                var projectionNos = item.ProjectionArea.Split(",");
                                                if (projectionNos.Contains(projectorObject.ObjNumId.ToString("00")))
                                                {
                                                    projectorController.SetShutter(shutter);
                                                    isContainKeyStone = true;
                                                    break;
                                                }
                                            }
                                            if (!isContainKeyStone)
                                            {
                                                projectorController.SetShutter(!shutter);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Devices on other layers are set to true whatever the
                                        // camera filter says.
                                        projectorController.SetShutter(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #region メッセージ処理
        /// <summary>
        /// The message format is "layer/camera", for example "2/CamA". Any text that does not split
        /// into exactly two parts is ignored.
        /// </summary>
        private void autoFocusReRun(string message)
        {
            var parts = message.Split("/");
            if (parts.Count() == 2)
            {
                // The cancel flag is cleared so that a cancel from an earlier run does not stop
                // this run at once.
                _autoFocusCancel = false;
                AutoFocusExecute(parts[0], parts[1]);
            }
        }

        private void autoFocusShutter(string message)
        {
            // This uses the same "layer/camera" format and always passes false as the shutter
            // value.
            var parts = message.Split("/");
            if (parts.Count() == 2)
            {
                SetShutterByLayerAndCamera(parts[0], parts[1], false);
            }
        }

        private void refreshTargetAreaVisibility(string message)
        {
            // The panel is resolved again here rather than read from the field. If it is missing,
            // nothing happens.
            var adjustPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();
            if (adjustPanel != null)
            {
                adjustPanel.RefreshAutoFocusAreaVisibility(_viewModel.TargetAreaList);
            }
        }

        /// <summary>
        /// This teardown applies only while a manual exposure round trip is open. It restores the
        /// stored settings when they were stored, drops two of the four registrations, and resets
        /// both flags so the next load is treated as a first load.
        /// </summary>
        private void manualExposureUnLoaded(string message)
        {
            if (_manualExposure)
            {
                if (_checkResult)
                {
                    _viewModel.RestoreProjectorSettingAfterAutoFocus();
                }
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusReRun);
                WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility);
                _isLoaded = false;
                _manualExposure = false;
            }
        }

        #endregion

        /// <summary>
        /// A camera change redraws which focus areas the panel shows, using the current target
        /// areas, just as the refresh message does.
        /// </summary>
        private void cmbCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var adjustPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();
            if (adjustPanel != null)
            {
                adjustPanel.RefreshAutoFocusAreaVisibility(_viewModel.TargetAreaList);
            }
        }
    }
}
