using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Pages.Contents;
using Wpf.Ui.Common.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents;

public partial class ContentsDeviceAutoAdjustSectionViewModel : BasePageViewModel, INavigationAware
{
    [RelayCommand]
    public void LoadCameraList(Object obj)
    {
        // Content areas are read again for each camera, so each check sees the current master
        // data.
        IIAController.Controller.MasterDataManager.Default.CameraList.ForEach(c =>
        {
            var contentsOutlineObjects = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
            // When no content area exists, this pass adds nothing, and the list may end up holding
            // only "---".
            if (contentsOutlineObjects != null && contentsOutlineObjects.Count > 0)
            {
                //マスターデータに紐付くカメラがあるなら
                bool result = contentsOutlineObjects!.Any(z => z.CamLayoutInfo.CamLayoutList.Any(v => v.CameraID == c.ObjId));
                if (result)
                {
                    ContentsOutlineObject _contentsOutlineObject = contentsOutlineObjects!.FirstOrDefault(x => x.CamLayoutInfo.CamLayoutList.Any(j => j.CameraID == c.ObjId));
                    // A camera linked to an area is listed only if the first area found with it is
                    // this one and it is not a 3D object.
                    if (_contentsOutlineObject != null && ObjectId == _contentsOutlineObject.ObjId && !((CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(c.ObjId)).Is3DObject)
                    {
                        // Duplicate IDs are skipped, so repeated loads do not grow the list.
                        if (CameraList!.ToList().FindIndex(o => o.CameraID == c.ObjId) < 0)
                        {
                            var _cameraInfoItem = new CameraInfoItem();
                            _cameraInfoItem.CameraID = c.ObjId;
                            _cameraInfoItem.CameraName = c.ObjName;
                            _cameraInfoItem.IsShow = true;
                            CameraList!.Add(_cameraInfoItem);
                        }
                    }
                }//カメラがマスターに存在するかどうかをチェック
                else
                {
                    if (!((CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(c.ObjId)).Is3DObject)
                    {
                        if (!(CameraList!.ToList().FindIndex(o => o.CameraID == c.ObjId) >= 0))
                        {
                            var _cameraInfoItem = new CameraInfoItem();
                            _cameraInfoItem.CameraID = c.ObjId;
                            _cameraInfoItem.CameraName = c.ObjName;
                            _cameraInfoItem.IsShow = true;
                            CameraList.Add(_cameraInfoItem);
                        }
                    }
                }
            }

        });
        //ソフト内に呈示されるべきでないカメラがあるかどうかのチェック
        foreach (var cameraInfo in CameraList!)
        {
            if (!string.IsNullOrEmpty(cameraInfo.CameraID))
            {
                var contentsOutlineObjects = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
                if (contentsOutlineObjects != null && contentsOutlineObjects.Count > 0)
                {
                    // Any camera linked to some content area, this one included, is hidden.
                    // Unlinked cameras are shown.
                    if (contentsOutlineObjects.Any(z => z.CamLayoutInfo.CamLayoutList.Any(v => v.CameraID == cameraInfo.CameraID)))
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


        if (CameraList.Count > 0)
        {
            //先頭にカメラ「---」を追加
            if (!string.IsNullOrEmpty(CameraList[0].CameraID))
            {
                var _cameraInfoItem = new CameraInfoItem();
                _cameraInfoItem.CameraID = String.Empty;
                _cameraInfoItem.CameraName = "---";
                _cameraInfoItem.IsShow = true;
                CameraList.Insert(0, _cameraInfoItem);
            }
        }
        else if (CameraList.Count == 0)
        {
            var _cameraInfoItem = new CameraInfoItem();
            _cameraInfoItem.CameraID = String.Empty;
            _cameraInfoItem.CameraName = "---";
            _cameraInfoItem.IsShow = true;
            CameraList.Insert(0, _cameraInfoItem);
        }

        var cameraList = IIAController.Controller.MasterDataManager.Default.CameraList!.Where(q => q.Is3DObject==false).ToList();
        // CameraList should hold every non-3D master camera plus the "---" entry. For example, 3
        // cameras give 4 entries. Stale entries are pruned only when the counts differ.
        if(CameraList.Count != cameraList.Count + 1)
        {
            var camerasByObjId = cameraList!
            .Select(c => c.ObjId)
            .ToHashSet();

            // Walks backwards so RemoveAt does not shift entries that are still to be checked. The
            // "---" entry has an empty ID and is always kept.
            for (int i = CameraList.Count - 1; i >= 0; i--)
            {
                var cameraInfo = CameraList[i];
                if (!camerasByObjId.Contains(cameraInfo.CameraID) && cameraInfo.CameraID!="")
                {
                    CameraList.RemoveAt(i);
                }
            }
        }
    }

    [RelayCommand]
    public void LinkedToDevice(object obj)
    {
        // IsLinked is false while a rejected selection is being reverted below. This return stops
        // that revert from running the link logic again.
        if (!IsLinked)
        {
            return;
        }

        CameraLayoutSetting _currentSelectItem = (CameraLayoutSetting)obj;
        var _originCameraID = contents.CamLayoutInfo.CamLayoutList[_currentSelectItem.Index].CameraID;
        // The old camera's detection results are cleared before the slot is reassigned.
        if (!string.IsNullOrEmpty(_originCameraID))
        {
            ClearDetectGridResult(_originCameraID);
        }
        contents.CamLayoutInfo.CamLayoutList[_currentSelectItem.Index].CameraID = _currentSelectItem.CameraId;
        // Once more than one slot holds a camera, every linked camera must pass CheckCameraModel.
        // Otherwise the slot is set back to its previous camera and an error is shown.
        if (contents.CamLayoutInfo.CamLayoutList.Count(e => !string.IsNullOrEmpty(e.CameraID)) > 1 && !CheckCameraModel(contents.CamLayoutInfo.CamLayoutList, _currentSelectItem.CameraId))
        {
            IsLinked = false;
            _currentSelectItem.CameraId = _originCameraID;
            contents.CamLayoutInfo.CamLayoutList[_currentSelectItem.Index].CameraID = _currentSelectItem.CameraId;
            IsLinked = true;
            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_DifferentCamSeriesErrorCode).GetValueOrDefault();
            return;
        }
        
        CameraLinkToContenArea _message = new CameraLinkToContenArea();
        // The same message object is sent first to unlink the old camera and then to link the new
        // one, so the order of these sends matters to receivers.
        if (!string.IsNullOrEmpty(_currentSelectItem.CameraId) || !string.IsNullOrEmpty(_originCameraID))
        {
            _message.ContentAreaId = ObjectId;
            if (!string.IsNullOrEmpty(_originCameraID))
            {
                _message.LinkTo = false;
                _message.CameraId = _originCameraID;
                WeakReferenceMessenger.Default.Send(_message);
            }

            if (!string.IsNullOrEmpty(_currentSelectItem.CameraId))
            {
                _message.LinkTo = true;
                _message.CameraId = _currentSelectItem.CameraId;
                WeakReferenceMessenger.Default.Send(_message);
            }
        }

        // Any change in the link makes earlier detection, exposure and projector results invalid
        // for every slot, not just the changed one.
        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsExposureGridDone = false);
        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());
        CameraInfoOutPutResults.Clear();
        updateMsg();
        ChangeBindingState();
        ShowImage(_currentSelectItem.Index, _currentSelectItem.CameraId);
    }

    [RelayCommand]
    public void NavigateToCamera(object obj)
    {
        if (obj == null)
        {
            return;
        }

        List<string> _findCamera = new List<string>() { ((CameraLayoutSetting)obj).CameraId };
        WeakReferenceMessenger.Default.Send<List<string>,string>(_findCamera,MessageToken.DeviceSelected);
        
        // 别线程发送导航消息
        _ = Task.Run(() =>
        {
            // 略做延迟，防止UI层因为消息没注册完全导致执行异常
            Thread.Sleep(100);
            var navigate = new NavigateNewPageRequestMessage();
            navigate.ObjectId = ((CameraLayoutSetting)obj).CameraId;
            // 设置大画面页面的PageIndex
            navigate.PageIndex = 2;

            WeakReferenceMessenger.Default.Send(navigate);
        });

    }

    [RelayCommand]
    public void StartAutoAdjust(object obj)
    {
        int ret = 0;
        ErrorCode errorCode = ErrorCode.None;
        // A response of "False" from the device update request cancels the adjustment before any
        // camera live view is stopped or settings are touched.
        if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId, true)).Response.Equals("False"))
        {
            return;
        }
        ALLStopCameraLive();
        
        var action = () =>
        {
            ContentsOutlineObject cont = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;

            var autoGeoBlendController = new AutoGeoEdgeblendingController();
            
            // The snapshot is cleared before it is refilled, so a restore after failure only sees
            // the settings taken for this run.
            ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings.Clear();
            autoGeoBlendController.GetAllFmpOutputSetting(cont, ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings);

            // Each step runs only while errorCode is still None, so the first failure skips the
            // capture, the pattern reset and the layout creation.
            ret = SwtichTestPatternForAutoAdjuest();
            if (ret != 0)
            {
                errorCode = ErrorCode.LO_PROG_LongTimeNoResponseErrorCode_LoadingMsg;
            }

            if (errorCode == ErrorCode.None)
            {
                // Waits 500 ms after switching test patterns before capturing, so the capture is
                // not taken before the pattern switch.
                Thread.Sleep(500);
                ret = DoCaptureForCursorAdjust();
                if (ret != 0)
                {
                    errorCode = ErrorCode.D_CursorErrorCode;
                }
            }
            if (errorCode == ErrorCode.None)
            {
                SetAllFmpTestPattern(contents, "OFF");
            }

            if (errorCode == ErrorCode.None)
            {

                AutoGeoEdgeblendingController controller = new AutoGeoEdgeblendingController();
                if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                {
                    controller.OutputGeoIniFile(cont,true);
                }
                else
                {
                    controller.OutputGeoIniFile(cont, false);
                }
                ret =controller.CreateFreeLayout(ObjectId);
                // A result of 2009 is not treated as a failure here. It skips the error dialog and
                // the settings restore, and it leads to the layout orientation prompt in
                // finishedAction.
                if (ret != 0 && ret != 2009)
                {
                    errorCode = ErrorCode.D_AutoLayoutErrorCode;
                }
            }

            // Saved output settings are restored only on a real failure. After a 2009 result the
            // new layout stays in place so the user can choose to flip the orientation.
            if (errorCode != ErrorCode.None && ret != 2009)
            {
                _autoGeoBlendController.RestoreAllFmpOutputSetting(cont, ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings, RestoreSettingType.GeoBlendSnap);
                
            }
        };
        var finishedAction = () =>
         {
             if(errorCode != ErrorCode.None&&ret!=2009)
             {
                 MessageBoxWindow.ShowErrorDialog(null, errorCode);
                 return;
             }
             // For a 2009 result, confirming the warning toggles IsHorizontalMode. Declining keeps
             // the current mode, and the page navigation below runs in both cases.
             if(ret==2009)
             {
                 if (MessageBoxWindow.ShowWarningDialog(null, "WM_D_GC_CameraLayoutError_Title", "WM_D_GC_CameraLayoutError_Content", "GL_Change","GL_NotChange").GetValueOrDefault())
                 {                     
                     if (contents.IsHorizontalMode)
                     {
                         contents.IsHorizontalMode = false;
                     }
                     else
                     {
                         contents.IsHorizontalMode = true;
                     }
                 }
             }
             PageUtilities.RightPanelNavigatePage("ContentsAdjust", ObjectId,
                 false);
             //Ap&ルート
             GeomtryPage m_geomtryPage = App.GetService<GeomtryPage>();
             //Cursorビュー
             ContentsCursorPanel m_contentsCursorPanel = App.GetService<ContentsCursorPanel>();
             if (m_geomtryPage != null && m_contentsCursorPanel != null)
             {
                 m_geomtryPage.ShowPanel(m_contentsCursorPanel);
             }
         };
        
        // ShowDialog runs action and then finishedAction. The two unregister messages below are
        // sent only after it returns.
        ProgressBarWindow.ShowDialog(null, action, finishedAction, LanguageUtils.GetLanguageText("O_CA_GB_Running"), LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"),false);
        
        WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.UnregisterAll);
        WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.UnregisterAllRootPanel);

    }
    [RelayCommand]
    public void AutoAdjustTabItemClick(object obj)
    {
        if(TabSelectIndex == 1)
        {
            IsLoad = true;
            RefreshColorModel();
            ComDeviceList.Clear();
            ComDeviceItem _comDevice = new ComDeviceItem();
            _comDevice.CameraName = "ALL";
            // The ID "1" marks the "ALL" entry. AutoAdjustTabIteSelection checks for this value,
            // so it must not change on its own.
            _comDevice.CameraID = "1";
            ComDeviceList.Add(_comDevice);
            foreach (var item in contents.CamLayoutInfo.CamLayoutList)
            {
                if (!string.IsNullOrEmpty(item.CameraID))

                {
                    ComDeviceItem dev = new ComDeviceItem();
                    var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                    dev.CameraName = camera.ObjName;
                    dev.CameraID = item.CameraID;
                    ComDeviceList.Add(dev);
                }
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Keeps the previous selection if that index still exists. Otherwise it falls back
                // to "ALL" at index 0.
                if(ComDeviceList.Count > SelectIndex)
                {
                    ComDeviceSelectItem = ComDeviceList[SelectIndex];
                }
                else
                {
                    ComDeviceSelectItem = ComDeviceList[0];
                }
                 
            });

            updateCameraExposureReliability();
            UpdatAutoAdjustDetection();
        }
    }
    [RelayCommand]
    public void AutoAdjustTabIteSelection(object obj)
    {
        if (!IsActive)
        {
            return;
        }

        // Ignores selection events raised while the combo box is being refreshed.
        if (isRefreshCombox)
        {
            return;
        }

        if(ComDeviceSelectItem is null)
        {
            return;
        }

        if (ComDeviceSelectItem.CameraID.Equals("1"))
        {
            ALLStopCameraLive();
            // Manual mode is not allowed with "ALL", so it is switched to automatic and disabled.
            if (IsManualChecked)
            {
                IsAutomaticChecked = true;
                IsManualChecked = false;
            }

            IsManualEnabled = false;
            AutoAdjustDetectionList.Clear();
            GeomtryPage m_geomtryPage = App.GetService<GeomtryPage>();
            if (m_geomtryPage != null)
            {
                if (contents.CamLayoutInfo.CamLayoutList.Count(Item => !string.IsNullOrEmpty(Item.CameraID)) > 0)
                {
                    SelectAllCamera(ProjectorrootPanel);
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
                    });
                }

                m_geomtryPage.ShowPanel(ProjectorrootPanel);
            }

            foreach (var item in CameraSettingList)
            {
                if (!string.IsNullOrEmpty(item.CameraId))
                {
                    var _cameraInfo = new AutoAdjustDetectionItem();
                    _cameraInfo.Detection = DetectionType(item.Detection).ToString();
                    _cameraInfo.CameraID = item.CameraId;
                    _cameraInfo.ExposureStatus = ExposureType(item.ExposureStatus).ToString();
                    var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                    _cameraInfo.CameraName = camera.ObjName;
                    _cameraInfo.DetectionTextColor = item.DetectionTextColor;
                    _cameraInfo.ExposureTextColor = item.ExposureTextColor;
                    _cameraInfo.Index = item.Index;
                    AutoAdjustDetectionList.Add(_cameraInfo);
                }
            }

            // "ALL" is always at index 0.
            SelectIndex = 0;
            CameraInfoOutPutResults.Clear();
            if (IsAnyDetectGridDone())
            {

                for (var i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; ++i)
                {
                    // A camera index of -1 shows detect-grid results from all cameras. Results are
                    // built up over every projector.
                    CameraInfoOutPutResults =
                        _autoAdjust.FMPShowDetectGridResult(i, CameraInfoOutPutResults, contents, null, true, -1);
                }
            }

        }
        else
        {
            IsManualEnabled = true;
            AutoAdjustDetectionList.Clear();

            foreach (var item in CameraSettingList)
            {
                if (ComDeviceSelectItem.CameraID.Equals(item.CameraId))
                {
                    var _cameraInfo = new AutoAdjustDetectionItem();
                    _cameraInfo.Detection = DetectionType(item.Detection).ToString();
                    _cameraInfo.CameraID = item.CameraId;
                    _cameraInfo.ExposureStatus = ExposureType(item.ExposureStatus).ToString();
                    var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                    _cameraInfo.CameraName = camera.ObjName;
                    _cameraInfo.DetectionTextColor = item.DetectionTextColor;
                    _cameraInfo.ExposureTextColor = item.ExposureTextColor;
                    _cameraInfo.Index = item.Index;
                    AutoAdjustDetectionList.Add(_cameraInfo);
                    break;
                }
            }

            // SelectIndex is stored so AutoAdjustTabItemClick can restore this choice later.
            SelectIndex = ComDeviceList.ToList().FindIndex(item => item.CameraID.Equals(ComDeviceSelectItem.CameraID));
            if (AutoAdjustDetectionList.Count == 1)
            {
                // Waits 500 ms, clears the center page, then waits 1000 ms before showing the
                // single selected camera.
                Thread.Sleep(500);
                EmptyCenterPage();
                Thread.Sleep(1000);
                CameraSelection(AutoAdjustDetectionList[0].Index);
            }

            CameraInfoOutPutResults.Clear();

            {
                // FindIndex returns -1 when the selected camera is not in the layout.
                var _cameraInfoIndex = contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(ComDeviceSelectItem.CameraID));
                if (IsAnyDetectGridDone())
                {
                    for (var i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; ++i)
                    {
                        CameraInfoOutPutResults =
                            _autoAdjust.FMPShowDetectGridResult(i, CameraInfoOutPutResults, contents, null, true, _cameraInfoIndex);
                    }
                }
            }
        }

        checkStatus();
    }
#if false // left out: re-detects through RequestCommon/CommandFactory requests that no part defines (the other copy in ContentsDeviceAutoAdjustSectionViewModel.DetectGridMode.cs needs PjFilterState/SetAllCameraDefaultCurrent, also defined nowhere); nothing binds FilterCheckedCommand
    [RelayCommand]
    private void FilterChecked(object obj)
    {
        LorviZa.ViewModels.Camera.CameraInfoArea? cameraArea = obj as LorviZa.ViewModels.Camera.CameraInfoArea;
        try
        {
            // A null argument is handled as a fatal error. Continue returns without changes, and
            // End shuts the application down. The error is logged in both cases.
            if (cameraArea == null || cameraArea is null)
            {
                throw new InvalidOperationException("cameraArea is null");
            }
        }
        catch(InvalidOperationException ex)
        {
            //ダメな例外発生、ウィンドウ出力後強制シャットダウン
            bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
            if (result.HasValue)
            {
                if (result.GetValueOrDefault() == false)
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
            LogUtils.Error(ex);
            return;
        }

        ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineObject;
        try
        {
            if (contentArea == null || contentArea is null)
            {
                throw new InvalidOperationException("contentArea is null");
            }
        }
        catch (InvalidOperationException ex)
        {
            //ダメな例外発生、ウィンドウ出力後強制シャットダウン
            bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
            if (result.HasValue)
            {
                if (result.GetValueOrDefault() == false)
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
            LogUtils.Error(ex);
            return;
        }

        for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
        {
            if (contentArea.CamLayoutInfo.CamLayoutList[i].CameraID == cameraArea.CameraID)
            {
                var result = contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(j => j.PjObjId == cameraArea.PjObjID);
                try
                {
                    // A camera layout with no filter entry for this camera and projector pair is
                    // handled as fatal, the same as a null argument.
                    if (result == null || result is null)
                    {
                        throw new InvalidOperationException("contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList is null");
                    }
                    else
                    {
                        // FilterEnable follows the checkbox state of the area that was passed in.
                        if (cameraArea.IsActivateChecked)
                        {
                            result.FilterEnable = true;
                        }
                        else
                        {
                            result.FilterEnable = false;
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    //ダメな例外発生、ウィンドウ出力後強制シャットダウン
                    bool? result2 = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result2.HasValue)
                    {
                        if (result2.GetValueOrDefault() == false)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                    LogUtils.Error(ex);
                    return;
                }
                // Only the first layout slot holding this camera is updated.
                break;
            }
        }

        // Reads the projector detection status, detects the full-screen camera grid, then writes
        // the detection status back. The first failure stops the rest and shows the fatal dialog.
        ProgressBarWindow.ShowDialog(null, new Action(() =>
        {
            if (contentArea == null || contentArea is null)
            {
                return;
            }
            if (RequestCommon(null, () => CommandFactory.ProjectorCommandFactory.GetCommand(RequestType.GetProjectorDetectionStatus, contentArea), true) != 0)
            {
                //ダメな例外発生、ウィンドウ出力後強制シャットダウン
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                if (result.HasValue)
                {
                    if (result.GetValueOrDefault() == false)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                }
                return;
            }
            if (RequestCommon(null, () => CommandFactory.CameraCommandFactory.GetCommand(RequestType.DetactFullScreenCamAdjustGrid, contentArea), true) != 0)
            {
                //ダメな例外発生、ウィンドウ出力後強制シャットダウン
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                if (result.HasValue)
                {
                    if (result.GetValueOrDefault() == false)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                }
                return;
            }
            if (RequestCommon(null, () => CommandFactory.ProjectorCommandFactory.GetCommand(RequestType.SetProjectorDetectionStatus, contentArea), true) != 0)
            {
                //ダメな例外発生、ウィンドウ出力後強制シャットダウン
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                if (result.HasValue)
                {
                    if (result.GetValueOrDefault() == false)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                }
                return;
            }
        }), LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"));
    }
#endif
}
