/*
 * Drives one edge-blending frame (left, upper, right or lower) of the onsite adjustment screen,
 * keeping its start and width positions in step with the drawing panel, linked frames and the
 * projector. The constructor resolves the project id, the projector controller and the projector
 * object, and sets the movable range. Positions arrive from direct edits, from panel drags through
 * SetPosValue, and from linked-frame messages. Each change outside IsInit writes into
 * _ebAdjustData and the history entry, picks a send code, and queues a SEND command whose callback
 * replaces _ebAdjustData. Curve selection is loaded by LoadBlendingCurve and forwarded by
 * CurveSelectionChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// ProjectorEbAdjustAreaOnsiteViewModelクラス
    /// </summary>
    public partial class ProjectorEbAdjustAreaOnsiteViewModel : BasePageViewModel
    {
        #region Observable Properties

        /// <summary>
        /// Upper bound of the position range, set once in the constructor to 1.5 times the frame's
        /// resolution axis.
        /// </summary>
        [ObservableProperty]
        private int _movableMax;

        /// <summary>
        /// Lower bound of the position range, set once in the constructor to -0.5 times the frame's
        /// resolution axis.
        /// </summary>
        [ObservableProperty]
        private int _movableMin;

        /// <summary>
        /// Start position of this frame; changes are handled in OnPropertyChanged and written to
        /// the Start member of the frame's location data.
        /// </summary>
        [ObservableProperty]
        private int _startPos;

        /// <summary>
        /// Written only by SetEndPos; OnPropertyChanged has no case for it, so changing it neither
        /// moves the panel nor sends data.
        /// </summary>
        [ObservableProperty]
        private int _endPos;

        /// <summary>
        /// Width position of this frame; changes are handled in OnPropertyChanged and written to
        /// the End member of the frame's location data.
        /// </summary>
        [ObservableProperty]
        private int _widthPos;

        /// <summary>
        /// Frame this instance edits. Its integer value is compared with the 0–3 indexes of the
        /// linked messages, and doubled (plus one for width) to pick the location type.
        /// </summary>
        private CommonEnum.EdgeBlendingFrameType _location;

        private bool _isPassiveFlg;

        /// <summary>
        /// Start value last set from the panel or a linked message; when StartPos equals it,
        /// OnPropertyChanged does not move the panel, so a value that came from the panel is not
        /// echoed back.
        /// </summary>
        private int _preStartPos;

        /// <summary>
        /// Same role as _preStartPos for WidthPos, set by SetPosValue and SetEndPos.
        /// </summary>
        private int _preEndPos;

        /// <summary>
        /// True only while the constructor runs, so the MovableMax and MovableMin assignments there
        /// return early from OnPropertyChanged.
        /// </summary>
        private bool _outputChanged;

        // Controllerクラス
        private ProjectorController pjController;

        /// <summary>
        /// Working edge-blending data; SetPosValueToMasterData writes into it, each send passes it
        /// on, and OnSendCompleted swaps in the object the controller returns.
        /// </summary>
        private PjEdgeBlendingAdjustData _ebAdjustData;

        /// <summary>
        /// Keeps a default Resolution when no projector object is found, and the movable range is
        /// then computed from that default.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// Stays empty unless the floating window view model supplies a non-empty device id.
        /// </summary>
        private string _projectId = "";

        private ProjectorObject pjObject = new ProjectorObject();

        /// <summary>
        /// Target of the history writes; SetPosValueToMasterData and Loaded point it at the first
        /// history entry, or at _ebAdjustData itself when the history list is empty.
        /// </summary>
        private PjEdgeBlendingAdjustData edgeBlendBLDataHistory = new PjEdgeBlendingAdjustData();

        /// <summary>
        /// ItemIndex of each entry matches the SelectValue it stands for: 0 Disable, 1 Gamma, 2
        /// Curve. LoadBlendingCurve only ever clears IsEnable.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EdgeBlendingCurveModel> _blendingCurveList = new ObservableCollection<EdgeBlendingCurveModel>()
        {
            new EdgeBlendingCurveModel{ ItemIndex = 0 , IsEnable = true, DisplayValue = "Disable"},
            new EdgeBlendingCurveModel{ ItemIndex = 1 , IsEnable = true, DisplayValue = "Gamma"},
            new EdgeBlendingCurveModel{ ItemIndex = 2 , IsEnable = true, DisplayValue = "Curve"}
        };

        /// <summary>
        /// Index of the selected curve entry; 0 hides the gamma controls, 1 and 2 show them.
        /// </summary>
        [ObservableProperty]
        private int _selectValue;

        [ObservableProperty]
        private Visibility _isGamma = Visibility.Collapsed;

        /// <summary>
        /// Kept as a field so it can be passed by ref to SetSelectionChange, which may set it;
        /// CurveSelectionChanged sends all settings when it is true and then clears it.
        /// </summary>
        public bool _allSelectorChanged = false;

        /// <summary>
        /// Previous StartPos used for the panel delta. It starts at 0, so a first value of 150
        /// gives a delta of 150; afterwards 150 to 120 gives -30.
        /// </summary>
        private int _oldStartPos;

        /// <summary>
        /// Previous WidthPos used for the panel delta, updated after every WidthPos change.
        /// </summary>
        private int _oldWidthPos;

        /// <summary>
        /// Command code chosen by the last SetPosValueToMasterData call; it keeps its previous
        /// value when the location matches no case.
        /// </summary>
        private uint SEND_CODE;

        #endregion Observable Properties

        #region Loaded Event

        /// <summary>
        /// アクティブ化時にメッセージを登録する
        /// </summary>
        protected override void OnActivated()
        {
            // Message indexes 0 to 3 stand for left, upper, right and lower and are compared with
            // _location, so each instance reacts only to the tokens of its own frame.
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftStartPos, (o, m) => { SetStartPos(0, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftEndPos, (o, m) => { SetEndPos(0, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperStartPos, (o, m) => { SetStartPos(1, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperEndPos, (o, m) => { SetEndPos(1, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRightStartPos, (o, m) => { SetStartPos(2, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRigntEndPos, (o, m) => { SetEndPos(2, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerStartPos, (o, m) => { SetStartPos(3, m); });
            Messenger.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerEndPos, (o, m) => { SetEndPos(3, m); });
        }

        /// <summary>
        /// 非アクティブ化時にメッセージ登録を解除する
        /// </summary>
        protected override void OnDeactivated()
        {
            // Removes the same eight tokens registered in OnActivated.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRightStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRigntEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerEndPos);
        }

        /// <summary>
        /// ProjectorEbAdjustAreaOnsiteViewModelクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="location">EB設定画面位置情報</param>
        /// <param name="ebAdjustData">EB設定データ</param>

        public ProjectorEbAdjustAreaOnsiteViewModel(CommonEnum.EdgeBlendingFrameType location, PjEdgeBlendingAdjustData ebAdjustData)
        {
            // Raised first, so the range assignments further down do not start panel moves or
            // sends.
            _outputChanged = true;
            IsActive = true;
            _ebAdjustData = ebAdjustData;
            _location = location;
            // The device id shown in the floating window selects the controller and the
            // master-data object below.
            var viewModel = App.GetService<RightFloatingWindowViewModel>();
            string projectID = string.Empty;
            if (viewModel != null)
            {
                projectID = viewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(projectID)) { _projectId = projectID; }
            }
            // The controller is fetched inside the progress dialog, and its edge-blending part
            // takes over the projector's current connect status.
            ProgressBarWindow.ShowDialog(() =>
            {
                if (pjController == null)
                {
                    // Controller取得
                    pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectId);
                    pjController.EdgeBlendingController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
                }
            });
            // Uses the local id, which stays empty when the floating window view model is missing.
            pjObject = IIAController.Controller.MasterDataManager.Default.GetObject(projectID) as ProjectorObject;
            if (pjObject != null)
            {
                _resolutionInfo = new Resolution();
                _resolutionInfo.Width = (int)pjObject.ProjectorInfo.ResolutionWidth;
                _resolutionInfo.Height = (int)pjObject.ProjectorInfo.ResolutionHeight;
            }

            // The range runs from half an axis below zero to half an axis beyond it. For example,
            // a width of 1920 gives MovableMin -960 and MovableMax 2880 for the left and right
            // frames.
            switch (location)
            {
                case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                case CommonEnum.EdgeBlendingFrameType.RightFrame:
                    MovableMax = (int)(_resolutionInfo.Width * 1.5);
                    MovableMin = (int)(_resolutionInfo.Width * -0.5);
                    break;
                case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                    MovableMax = (int)(_resolutionInfo.Height * 1.5);
                    MovableMin = (int)(_resolutionInfo.Height * -0.5);
                    break;
            }
            // From here on, property changes are processed normally.
            _outputChanged = false;
        }

        /// <summary>
        /// Callback of the SEND command; the controller's returned data becomes the working data
        /// for later edits and sends.
        /// </summary>
        private void OnSendCompleted(object obj)
        {
            _ebAdjustData = (PjEdgeBlendingAdjustData)obj;
        }

        #endregion Loaded Event

        #region Value Changed Event

        /// <summary>
        /// プロパティ値変更時のイベント
        /// </summary>
        /// <param name="e">プロパティ変更イベントの引数</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings are notified even when the handling below
            // returns early.
            base.OnPropertyChanged(e);

            if (_outputChanged)
            {
                return;
            }

            // If the panel service is missing, panel moves are skipped, but the old values and
            // master data are still updated.
            var pjEdgeBlendingPanelOnsite = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
            switch (e.PropertyName)
            {
                case "StartPos":
                    if (pjEdgeBlendingPanelOnsite != null)
                    {
                        // A value equal to _preStartPos came from the panel or a linked message,
                        // so the panel is not moved again.
                        if (StartPos != _preStartPos)
                        {
                            // Moves the panel's matching midpoint by the change. Old 100 and new
                            // 120 give a delta of +20; the final flag passes !IsInit.
                            pjEdgeBlendingPanelOnsite.MidpointMoved(
                                        (CommonEnum.EdgeBlendingLocationType)Enum.ToObject(
                                        typeof(CommonEnum.EdgeBlendingLocationType), (int)_location * 2), StartPos - _oldStartPos, 0, 0, 0, !IsInit);
                        }
                    }
                    // Updated even when the panel was not moved, so the next delta starts from the
                    // current value.
                    _oldStartPos = StartPos;
                    // SetPosValueToMasterData also picks SEND_CODE. It must run before the
                    // Task.Run below, whose SEND_CODE is taken before the task is queued.
                    if (!IsInit)
                        SetPosValueToMasterData((CommonEnum.EdgeBlendingLocationType)Enum.ToObject(
                                    typeof(CommonEnum.EdgeBlendingLocationType), (int)_location * 2));
                    break;
                case "WidthPos":
                    if (pjEdgeBlendingPanelOnsite != null)
                    {
                        // Compared with _preEndPos; SetEndPos also sets that value, so a WidthPos
                        // equal to the last linked end position is not pushed to the panel.
                        if (WidthPos != _preEndPos)
                        {
                            pjEdgeBlendingPanelOnsite.MidpointMoved((CommonEnum.EdgeBlendingLocationType)Enum.ToObject(typeof(CommonEnum.EdgeBlendingLocationType), (int)_location * 2 + 1), WidthPos - _oldWidthPos, 0, 0, 0, !IsInit);
                        }
                    }
                    // Keeps the delta base current for the next WidthPos change.
                    _oldWidthPos = WidthPos;
                    if (!IsInit)
                        SetPosValueToMasterData((CommonEnum.EdgeBlendingLocationType)Enum.ToObject(
                                    typeof(CommonEnum.EdgeBlendingLocationType), (int)_location * 2 + 1));
                    break;
            }

            // During initialisation nothing is sent to the projector.
            if (IsInit) return;

            // A null property name is logged through a thrown and caught exception, so the log
            // receives an exception object with its location message.
            if (e.PropertyName == null)
            {
                try
                {
                    DebugInfo.GetLocation();
                    string exceptionMessage = DebugInfo.FormatMessage("e.PropertyName is null");
                    throw new InvalidOperationException(exceptionMessage);
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            else if (e.PropertyName.Equals("StartPos") || e.PropertyName.Equals("WidthPos"))
            {
                // EB調整データをセットする
                uint sendCode = SEND_CODE;
                // Captured here so the task sends the object current at this change, even if
                // OnSendCompleted replaces the field before the task runs.
                PjEdgeBlendingAdjustData sendData = _ebAdjustData;
                // The send runs on the thread pool, so the UI thread does not wait.
                // OnSendCompleted runs on whatever thread the controller uses to call back.
                Task.Run(() =>
                {
                    ProjectorEdgeBlendingController.ProjectorEdgeBlendingCommand cmd = new()
                    {
                        commandCode = sendCode,
                        commandType = ProjectorEdgeBlendingCommandType.SEND,
                        edgeBlendData = sendData,
                        callback = OnSendCompleted
                    };
                    // The controller's object id is set before every send, so the command targets
                    // this view model's projector.
                    pjController.EdgeBlendingController.Objectid = _projectId;
                    pjController.EdgeBlendingController.OnSetEdgeBlending(cmd);
                });
            }
        }

        private void SetPosValueToMasterData(CommonEnum.EdgeBlendingLocationType location)
        {
            // Without a projector object nothing is written and SEND_CODE keeps its previous
            // value.
            if (pjObject == null)
            {
                try
                {
                    DebugInfo.GetLocation();
                    string exceptionMessage = DebugInfo.FormatMessage("pjObject is null");
                    throw new InvalidOperationException(exceptionMessage);
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                return;
            }

            // An empty history list means nothing is stored. Only _ebAdjustData and SEND_CODE are
            // then updated.
            if (pjObject.AdjustInfo.PjEbHistory.PjadjustDataList.Count() == 0)
            {
                // In this case both writes below go to the same object.
                edgeBlendBLDataHistory = _ebAdjustData;
            }
            else
            {
                // Only the first history entry is updated; the cast assumes it holds edge-blending
                // data.
                edgeBlendBLDataHistory = (PjEdgeBlendingAdjustData)pjObject.AdjustInfo.PjEbHistory.PjadjustDataList[0];
            }

            // Start locations take StartPos into Start, and width locations take WidthPos into
            // End. Each sets its own SEND_CODE, which OnPropertyChanged then reads.
            switch (location)
            {
                case CommonEnum.EdgeBlendingLocationType.LeftStartPstion:
                    _ebAdjustData.EbLocationL.Start = StartPos;
                    edgeBlendBLDataHistory.EbLocationL.Start = StartPos;
                    SEND_CODE = 14101;
                    break;
                case CommonEnum.EdgeBlendingLocationType.LeftWidthPostion:
                    _ebAdjustData.EbLocationL.End = WidthPos;
                    edgeBlendBLDataHistory.EbLocationL.End = WidthPos;
                    SEND_CODE = 14102;
                    break;
                case CommonEnum.EdgeBlendingLocationType.UpperStartPosition:
                    _ebAdjustData.EbLocationT.Start = StartPos;
                    edgeBlendBLDataHistory.EbLocationT.Start = StartPos;
                    SEND_CODE = 14201;
                    break;
                case CommonEnum.EdgeBlendingLocationType.UpperWidthPostion:
                    _ebAdjustData.EbLocationT.End = WidthPos;
                    edgeBlendBLDataHistory.EbLocationT.End = WidthPos;
                    SEND_CODE = 14202;
                    break;
                case CommonEnum.EdgeBlendingLocationType.RightStartPosition:
                    _ebAdjustData.EbLocationR.Start = StartPos;
                    edgeBlendBLDataHistory.EbLocationR.Start = StartPos;
                    SEND_CODE = 14301;
                    break;
                case CommonEnum.EdgeBlendingLocationType.RightWidthPostion:
                    _ebAdjustData.EbLocationR.End = WidthPos;
                    edgeBlendBLDataHistory.EbLocationR.End = WidthPos;
                    SEND_CODE = 14302;
                    break;
                case CommonEnum.EdgeBlendingLocationType.LowerStartPosition:
                    _ebAdjustData.EbLocationB.Start = StartPos;
                    edgeBlendBLDataHistory.EbLocationB.Start = StartPos;
                    SEND_CODE = 14401;
                    break;
                case CommonEnum.EdgeBlendingLocationType.LowerWidthPostion:
                    _ebAdjustData.EbLocationB.End = WidthPos;
                    edgeBlendBLDataHistory.EbLocationB.End = WidthPos;
                    SEND_CODE = 14402;
                    break;
                // Unmatched locations change nothing, so a following send reuses the previous
                // code.
                default :
                    break;
            }
        }

        #endregion Value Changed Event

        /// <summary>
        /// 連結指示取得時開始位置セット
        /// </summary>
        /// <param name="location">位置情報</param>
        /// <param name="msg">メッセージ情報</param>
        private void SetStartPos(int location, TransferValueMessage<int> msg)
        {
            // Messages for a projector other than the current one are ignored.
            if (!Utilities.Utilities.IsCurrentObject(_projectId)) { return; }
            _isPassiveFlg = true;
            // Only the message whose frame index matches this instance applies; the others pass
            // through unchanged.
            if (location == (int)_location)
            {
                // Set before StartPos, so OnPropertyChanged sees equal values and skips the panel
                // move while still sending when not in IsInit.
                _preStartPos = msg.TValue;
                StartPos = msg.TValue;
            }
            _isPassiveFlg = false;
        }

        /// <summary>
        /// 連結指示取得時終端位置セット
        /// </summary>
        /// <param name="location">位置情報</param>
        /// <param name="msg">メッセージ情報</param>
        private void SetEndPos(int location, TransferValueMessage<int> msg)
        {
            // Messages for a projector other than the current one are ignored.
            if (!Utilities.Utilities.IsCurrentObject(_projectId)) { return; }
            _isPassiveFlg = true;
            if (location == (int)_location)
            {
                // Assigning EndPos triggers no handling in OnPropertyChanged; _preEndPos only
                // affects later WidthPos comparisons.
                EndPos = msg.TValue;
                _preEndPos = EndPos;
            }
            _isPassiveFlg = false;
        }

        /// <summary>
        /// カーブ補正選択を読込
        /// </summary>
        public void LoadBlendingCurve()
        {
            // Replaced below by a lookup, which can return null when the wanted entry is disabled.
            var firstValue = new EdgeBlendingCurveModel();

            // Native mode always shows Disable with the gamma controls hidden.
            if (_ebAdjustData.EbSetting.ControlMode != EbControlMode.Native)
            {
                // Without an active user curve, Gamma is disabled and Curve (index 2) is
                // preferred; with one, Curve is disabled and Gamma (index 1) is preferred.
                if (!_ebAdjustData.IsUserCurveActive)
                {
                    BlendingCurveList.First(x => x.DisplayValue == "Gamma").IsEnable = false;
                    firstValue = BlendingCurveList.FirstOrDefault(x => x.IsEnable && x.ItemIndex == 2);
                }
                else
                {
                    BlendingCurveList.First(x => x.DisplayValue == "Curve").IsEnable = false;
                    firstValue = BlendingCurveList.FirstOrDefault(x => x.IsEnable && x.ItemIndex == 1);
                }

                // Off mode keeps the disabled entry set above but shows Disable.
                if (_ebAdjustData.EbSetting.ControlMode == EbControlMode.Off)
                {
                    SelectValue = 0; //Disable
                    IsGamma = Visibility.Collapsed;
                    return;
                }

                // If the lookup finds no enabled entry, SelectValue and IsGamma keep their
                // previous values.
                if (firstValue != null)
                {
                    SelectValue = firstValue.ItemIndex;
                    IsGamma = Visibility.Visible;
                }
            }
            else
            {
                SelectValue = 0;//Disable
                IsGamma = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// EB設定項目更新
        /// </summary>
        /// <param name="location">位置情報</param>
        /// <param name="isStart">行開始フラグ</param>
        /// <param name="point">座標情報</param>
        public void SetPosValue(CommonEnum.EdgeBlendingFrameType location, bool isStart, IIAPoint point)
        {
            // Left and right frames take the point's X and upper and lower frames take its Y. The
            // cast truncates toward zero, so 120.7 becomes 120 and -3.5 becomes -3.
            switch (location)
            {
                case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                    if (isStart)
                    {
                        // The pre value is set first so the change is not sent back to the panel,
                        // but it is still written to master data and sent to the projector.
                        _preStartPos = (int)point.X;
                        StartPos = _preStartPos;
                    }
                    else
                    {
                        _preEndPos = (int)point.X;
                        WidthPos = _preEndPos;
                    }
                    break;
                case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                    if (isStart)
                    {
                        _preStartPos = (int)point.Y;
                        StartPos = _preStartPos;
                    }
                    else
                    {
                        _preEndPos = (int)point.Y;
                        WidthPos = _preEndPos;
                    }
                    break;
                case CommonEnum.EdgeBlendingFrameType.RightFrame:
                    if (isStart)
                    {
                        _preStartPos = (int)point.X;
                        StartPos = _preStartPos;
                    }
                    else
                    {
                        _preEndPos = (int)point.X;
                        WidthPos = _preEndPos;
                    }
                    break;
                case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                    if (isStart)
                    {
                        _preStartPos = (int)point.Y;
                        StartPos = _preStartPos;
                    }
                    else
                    {
                        _preEndPos = (int)point.Y;
                        WidthPos = _preEndPos;
                    }
                    break;
            }
        }

        /// <summary>
        /// 画面読込時処理
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {
            // Without a projector object, the failure is logged through a caught exception and no
            // history is loaded.
            if (pjObject == null)
            {
                try
                {
                    DebugInfo.GetLocation();
                    string exceptionMessage = DebugInfo.FormatMessage("pjObject is null");
                    throw new InvalidOperationException(exceptionMessage);
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                return;
            }

            //BL_EB_Set history
            if (pjObject.AdjustInfo.PjEbHistory.PjadjustDataList.Count() == 0)
            {
                // With no history, edgeBlendBLDataHistory keeps whatever object it already holds.
                return;
            }
            // SetPosValueToMasterData reads the first entry again on each call, so this value is
            // replaced whenever a position is written.
            edgeBlendBLDataHistory = (PjEdgeBlendingAdjustData)pjObject.AdjustInfo.PjEbHistory.PjadjustDataList[0];
        }

        /// <summary>
        /// Curve Selection Changed
        /// </summary>
        [RelayCommand]
        public void CurveSelectionChanged()
        {
            // Finds the onsite edge-blending view through the floating window's work area, setting
            // page and blending page; only the last step is checked for null.
            var edgeBlendingPanelOnsite = (App.GetService<RightFloatingWindow>().WorkAreaRight.Content as ProjectorSettingPage).RootFrame.Content as ProjectorBlendingOnsite;
            var edgeBlendingOnsite = (edgeBlendingPanelOnsite.EdgeBlending.Content as
            ProjectorEdgeBlendingOnsite);
            if (edgeBlendingOnsite != null)
            {
                // The view may set _allSelectorChanged through the ref argument to ask for a full
                // send below.
                edgeBlendingOnsite.SetSelectionChange(_location, SelectValue, ref _allSelectorChanged);
            }
            // Values other than 0, 1 and 2 leave the gamma visibility as it is.
            switch (SelectValue)
            {
                case 0:
                    IsGamma = Visibility.Collapsed;
                    break;

                case 1:
                case 2:
                    IsGamma = Visibility.Visible;
                    break;
            }

            if (_allSelectorChanged)
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    if (pjController != null)
                    {
                        pjController.EdgeBlendingController.Objectid = _projectId;
                        // Sends all manual edge-blending settings from _ebAdjustData inside the
                        // progress dialog; nothing is sent when no controller was obtained.
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, 10000, true);
                    }
                });
                // Cleared after the send, so the next selection change sends all settings again
                // only if the view sets the flag again.
                _allSelectorChanged = false;
            }
        }
    }
}
