/*
 * Runs the automatic zoom and shift adjustment and turns its per-projector results into the page's
 * result rows and status. RunAutoZoomShift records the target points, prepares the projectors
 * through PreProcess and passes four corner points to the controller, which fills _pResultArray.
 * StopAutoAdjust then restores projector settings with PostProcess and reads that array in the
 * same projector order. CancelAutoAdjust and the two flags _isCancelled and _isStarted decide
 * whether the controller is started at all or asked to stop. The _lastUsed fields and
 * _lastAutoLensAdjustResultList keep the last run so that Loaded can show it again when the page
 * is reopened.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using Wpf.Ui.Common;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 自動ズームシフトページViewModelクラス
    /// </summary>
    public partial class ContentAreaProjectorAutoZoomShiftPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// 処理タイプ
        /// </summary>
        private enum OperationType
        {
            /// <summary>
            /// Chooses what PreProcess does to shutters and test patterns after it has saved and
            /// neutralised projector settings; PostProcess adds the White pattern only for
            /// ExposureAdjust.
            /// </summary>
            MoveToStartPosition,
            /// <summary>
            /// With this value PreProcess shows White only on the device at index 0 of each layout
            /// entry's device list and calls SetShutter(true) on the others.
            /// </summary>
            ExposureAdjust,
            /// <summary>
            /// With this value PreProcess calls SetShutter(false) on every projector, as it does
            /// for MoveToStartPosition, and PostProcess only restores the saved settings.
            /// </summary>
            StartAutoAdjust,
        }

        /// <summary>
        /// True if the auto zoom shift has been started
        /// </summary>
        private bool _isStarted = false;

        /// <summary>
        /// Auto zoom shift results
        /// </summary>
        RmiaAutoZoomShiftInfo[] _pResultArray;

        /// <summary>
        /// ErrorCode
        /// </summary>
        int _errorCode;

        /// <summary>
        /// True if the auto zoom shift is canceled
        /// </summary>
        private bool _isCancelled = false;

        /// <summary>
        /// Last auto zoom shift result for restoring the last results
        /// </summary>
        ObservableCollection<AZSAutoLensAdjustResult> _lastAutoLensAdjustResultList;

        /// <summary>
        /// Last target point setting H1
        /// </summary>
        private int _lastUsedH1 = -1;

        /// <summary>
        /// Last target point setting H2
        /// </summary>
        private int _lastUsedH2 = -1;

        /// <summary>
        /// Last target point setting H3
        /// </summary>
        private int _lastUsedH3 = -1;

        /// <summary>
        /// Last target point setting H4
        /// </summary>
        private int _lastUsedH4 = -1;

        /// <summary>
        /// Last target point setting V1
        /// </summary>
        private int _lastUsedV1 = -1;

        /// <summary>
        /// Last target point setting V2
        /// </summary>
        private int _lastUsedV2 = -1;

        /// <summary>
        /// Last target point setting V3
        /// </summary>
        private int _lastUsedV3 = -1;

        /// <summary>
        /// Last target point setting V4
        /// </summary>
        private int _lastUsedV4 = -1;

        /// <summary>
        /// 自動ズームシフト実行処理
        /// </summary>
        private void RunAutoZoomShift()
        {
            // The screen project object is built from the current contents before anything else
            // and is passed unchanged to AutoZoomShiftExecute.
            IIAAutoScreenProject screenProject = adjustController.CreateIIAAutoScreenProjectColorMatching(this.contents);
            // The result array gets one slot per device ID across all layout entries, flattened in
            // list order. StopAutoAdjust walks the same nested order with connectIdx, so both
            // places must keep this order. Example: two layout entries holding 2 and 1 IDs give 3
            // slots.
            int projectorCount = this.contents.PjLayoutInfo.PjLayoutList.SelectMany(n => n.DevicseID).Count();
            _pResultArray = new RmiaAutoZoomShiftInfo[projectorCount];
            _errorCode = 0;
            // Both flags are reset before PreProcess so that a cancel pressed while PreProcess
            // runs is caught by the check below, and the controller is then never started.
            _isCancelled = false;
            _isStarted = false;

            // 使用したターゲットポイントを記録する
            _lastUsedH1 = H1;
            _lastUsedV1 = V1;
            _lastUsedH2 = H2;
            _lastUsedV2 = V2;
            _lastUsedH3 = H3;
            _lastUsedV3 = V3;
            _lastUsedH4 = H4;
            _lastUsedV4 = V4;
            // The result list is cut back to one empty row so rows from the previous run are not
            // shown during this one; a cancelled run leaves it like this because StopAutoAdjust
            // returns before replacing it.
            AutoLensAdjustResultList = new ObservableCollection<AZSAutoLensAdjustResult>() { new AZSAutoLensAdjustResult() };

            // PreProcess saves colour settings into ProjectManager's per-projector dictionary and
            // calls SetShutter(false); StopAutoAdjust's PostProcess restores from that dictionary,
            // so the two calls must stay paired.
            PreProcess(OperationType.StartAutoAdjust);

            // The controller's work folder is the workspace folder joined by a backslash with the
            // content's object ID.
            string tempCapturePath = string.Format("{0}\\{1}",
                ProjectManager.GetInstance().GetWorkspace(),
                this.contents.ObjId);
            int horizontal = this.contents.CamLayoutInfo.CamLayoutNumH;
            int vertical = this.contents.CamLayoutInfo.CamLayoutNumV;
            // The overlap percentages are cast to int, which drops the fraction: 12.75 becomes 12.
            RmiaAutoZoomShiftParam param = new RmiaAutoZoomShiftParam()
            {
                PointAutoZoomShift = new PointAZS[]
                {
                    new PointAZS()
                    {
                        // Corner points go clockwise from top-left: (H1,V1) top-left, (H2,V2)
                        // top-right, (H4,V4) bottom-right, (H3,V3) bottom-left, each with the row
                        // and column index of its camera. Example: a camera layout 3 wide and 2
                        // high gives (0,0), (0,2), (1,2), (1,0).
                        IVerIdx = 0,
                        IHorIdx = 0,
                        FXPoint = H1,
                        FYPoint = V1
                    },
                    new PointAZS()
                    {
                        IVerIdx = 0,
                        IHorIdx = horizontal - 1,
                        FXPoint = H2,
                        FYPoint = V2
                    },
                    new PointAZS()
                    {
                        IVerIdx = vertical - 1,
                        IHorIdx = horizontal - 1,
                        FXPoint = H4,
                        FYPoint = V4
                    },
                    new PointAZS()
                    {
                        IVerIdx = vertical - 1,
                        IHorIdx = 0,
                        FXPoint = H3,
                        FYPoint = V3
                    }
                },
                Zoom_accuracy_min = 6,
                Zoom_accuracy_max = 10,
                Hshift_accuracy_min = 0,
                Hshift_accuracy_max = 3,
                Vshift_accuracy_min = 0,
                Vshift_accuracy_max = 3,
                BwHorizontal = (int)OverlapHPercent,
                BwVertical = (int)OverlapVPercent,
                ZoomMode = 0,
                WorkFolderPath = tempCapturePath
            };

            // キャンセルされた場合は実施しない。
            if (!_isCancelled)
            {
                // start
                _isStarted = true;
                // execute
                adjustController.AutoZoomShiftExecute(
                    param, screenProject, _pResultArray, ref _errorCode);
            }
        }

        /// <summary>
        /// 自動ズームシフト終了後の処理
        /// </summary>
        private void StopAutoAdjust()
        {
            // PostProcess runs first on every path, including cancel, so the settings saved by
            // PreProcess are restored even when no results are read.
            PostProcess(OperationType.StartAutoAdjust);
            // The camera list is reloaded only when the controller was actually started.
            if (_isStarted && autoZoomShiftPanel != null)
            {
                autoZoomShiftPanel.ReloadCameraList();
            }

            // A cancelled run keeps the previous status, detection flags and
            // _lastAutoLensAdjustResultList, and leaves the visible list with its single empty
            // row.
            if (_isCancelled)
            {
                return;
            }

            // adjustCheck ends up as the error code of the last projector whose result is 1; it
            // stays 0 when no projector reports 1.
            int adjustCheck = 0;
            ObservableCollection<AZSAutoLensAdjustResult> autoLensAdjustResultList = new ObservableCollection<AZSAutoLensAdjustResult>();

            // connectIdx advances once per device ID in the same nested order used to size
            // _pResultArray in RunAutoZoomShift.
            int connectIdx = 0;
            for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
            {
                for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                {
                    string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];
                    ProjectorObject? pj = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(id);

                    // PJ結果
                    AZSAutoLensAdjustResult autoLensAdjustResult = new AZSAutoLensAdjustResult();
                    RmiaAutoZoomShiftInfo res = _pResultArray[connectIdx];
                    // The low 16 bits hold the result and the high 16 bits an error code. Example:
                    // ErrorFlag 0x00020001 gives flagResult 1 and flagErrorCode 2.
                    int flagResult = res.ErrorFlag & 0xFFFF;
                    int flagErrorCode = (res.ErrorFlag >> 16) & 0xFFFF;
                    autoLensAdjustResult.Result = flagResult;
                    if (flagResult == 1)
                    {
                        adjustCheck = flagErrorCode;
                    }

                    autoLensAdjustResult.Device = pj.ObjName;
                    // Scores are shown only for results 0 and 1; any other result leaves Zoom,
                    // ShiftH and ShiftV unset in the row.
                    if (flagResult == 0 || flagResult == 1)
                    {
                        // Scores are divided by CONVERTLONGDOUBLE (10000) and printed as signed
                        // percentages with two decimals. Example: 1234 gives 0.1234, shown as
                        // +12.34%; -50 gives -0.50%; 0 gives 0.00%.
                        autoLensAdjustResult.Zoom = ((double)(res.ZoomScoreValueAZS / CONVERTLONGDOUBLE)).ToString("+0.00%;-0.00%;0.00%");
                        autoLensAdjustResult.ShiftH = ((double)(res.HShiftScoreValueAZS / CONVERTLONGDOUBLE)).ToString("+0.00%;-0.00%;0.00%");
                        autoLensAdjustResult.ShiftV = ((double)(res.VShiftScoreValueAZS / CONVERTLONGDOUBLE)).ToString("+0.00%;-0.00%;0.00%");
                    }

                    autoLensAdjustResultList.Add(autoLensAdjustResult);
                    connectIdx++;
                }
            }

            // 処理結果確認
            if (adjustCheck == 0)
            {
                // An adjustCheck of 0 means success: status 8, a success dialog, and then
                // detection results are rebuilt for every camera.
                _currentStatus = 8;
                _currentStatusMsgKey = "O_PJ_AZS_Status8";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;

                // 成功
                MessageBoxWindow.ShowDialog(null,
                    MessageBoxWindow.IconType.Success,
                    LanguageUtils.GetLanguageText("SM_O_PJ_AZS_Completed_Title"),
                    LanguageUtils.GetLanguageText("SM_O_PJ_AZS_Completed_Content"));

                // 検出結果を再表示する
                CameraInfoOutPutResults.Clear();
                for (int index = 0; index < contents.CamLayoutInfo.CamLayoutList.Count; index++)
                {
                    CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(index, CameraInfoOutPutResults, contents);
                }

                // After a successful run every camera is marked as grid-detected, flagged for
                // re-detection for geometry and mask, and has feature points enabled.
                this.contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                this.contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                this.contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                this.contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);
                ShowDetectResult = true;
            }
            else if (adjustCheck == 1)
            {
                // Error code 1 gives status 7 with the zoom error dialog; any other non-zero code
                // gives status 7 with the shift error dialog.
                _currentStatus = 7;
                _currentStatusMsgKey = "O_PJ_AZS_Status7";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_Projector_AutoAdjust_AutoZoomShift_ZoomErrorCode);    // ズーム失敗
            }
            else
            {
                _currentStatus = 7;
                _currentStatusMsgKey = "O_PJ_AZS_Status7";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_Projector_AutoAdjust_AutoZoomShift_ShiftErrorCode);   // シフト失敗
            }

            // CheckDetectGridDone can only clear AdjustStatus, when some camera still lacks grid
            // detection.
            CheckDetectGridDone();
            AutoLensAdjustResultList = autoLensAdjustResultList;
            // The same collection is kept so that Loaded can show these rows again after the page
            // is left and reopened.
            _lastAutoLensAdjustResultList = autoLensAdjustResultList;
        }

        /// <summary>
        /// キャンセル処理
        /// </summary>
        private void CancelAutoAdjust()
        {
            // The flag is set first so that RunAutoZoomShift skips AutoZoomShiftExecute if the
            // cancel arrives before it starts; the controller is only asked to cancel once
            // _isStarted is true.
            _isCancelled = true;
            if (_isStarted)
            {
                adjustController.AutoZoomShiftCancel();
            }
        }
    }
}
