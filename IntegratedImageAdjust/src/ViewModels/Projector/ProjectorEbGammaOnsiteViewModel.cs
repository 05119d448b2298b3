/*
 * Backs the on-site gamma editor for one frame of a projector's edge blending, keeping the bound
 * Gamma value, the frame's adjustment data and the projector in step. The constructor reads the
 * device id from the right floating window and gets the projector controller inside a progress
 * dialog. It then loads the frame's gamma from the adjustment data while property-change handling
 * is switched off. After that, a Gamma change, slider stop, apply or reset copies Gamma into both
 * the working data and the history entry, picks the frame's command code, sends the data through
 * the controller's edge blending controller and redraws the panel image on the UI thread. Changes
 * made through the property or the slider stop are rounded first and raise GammaUpdateEvent.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorEbGammaOnsiteViewModel : ObservableObject
    {
        /// <summary>
        /// Gamma for the frame given by _location. The constructor loads it from the matching
        /// EbGamma field, and every later write copies it back. It stays at 1 until loaded.
        /// </summary>
        [ObservableProperty]
        private double _gamma = 1;

        /// <summary>
        /// The constructor shows this when the adjustment data has IsUserCurveActive set and hides
        /// it otherwise. CurveVisibility always takes the opposite state, and both stay hidden when
        /// there is no history entry.
        /// </summary>
        [ObservableProperty]
        private Visibility _gammaVisibility = Visibility.Hidden;

        [ObservableProperty]
        private Visibility _curveVisibility = Visibility.Hidden;

        [ObservableProperty]
        private decimal _gammaGainValue;

        [ObservableProperty]
        private decimal _gammaPositionValue;

        /// <summary>
        /// Chooses both the EbGamma field and SEND_CODE in every switch below.
        /// </summary>
        private CommonEnum.EdgeBlendingFrameType _location;
        private bool _gammaChanging = false;
        /// <summary>
        /// True only while the constructor loads its initial state, so OnPropertyChanged returns
        /// before sending anything to the projector.
        /// </summary>
        private bool _outputChanged = false;
        /// <summary>
        /// When true, Gamma changes are still rounded and written into the data, but
        /// OnPropertyChanged does not start SliderChange.
        /// </summary>
        public bool isCurveGamma = false;
        /// <summary>
        /// When true, OnPropertyChanged ignores Gamma changes entirely, and rounding and sending
        /// happen only through SliderChangeStop.
        /// </summary>
        public bool isSlider = false;

        /// <summary>
        /// Command code for the last frame written: 12101 left, 12201 upper, 12301 right, 12401
        /// lower. The gamma frame sets none, so it sends whatever an earlier write left here, or 0
        /// if there was none.
        /// </summary>
        private uint SEND_CODE;

        /// <summary>
        /// Device id taken from RightFloatingWindowViewModel.ShowDeviceId. It stays empty when
        /// there is none, is used for the controller lookup, and is stamped as Objectid before each
        /// send.
        /// </summary>
        private string _projectId = "";

        /// <summary>
        /// Raised through OnGammaUpdateEvent after Gamma is rounded in OnPropertyChanged or
        /// SliderChangeStop, before the new value is written into the data.
        /// </summary>
        public event EventHandler GammaUpdateEvent;

        public bool GammaChanging
        {
            get { return _gammaChanging; }
            set
            {
                this._gammaChanging = value;
            }
        }

        /// <summary>
        /// First entry of the projector's stored edge blending history; each gamma write is
        /// mirrored into it.
        /// </summary>
        private PjEdgeBlendingAdjustData _ebAdjustDataHistory = new PjEdgeBlendingAdjustData();
        /// <summary>
        /// Working data sent to the projector. The constructor swaps in the passed data only when
        /// history exists, and the update callback later replaces it with the object the controller
        /// hands back.
        /// </summary>
        private PjEdgeBlendingAdjustData _ebAdjustData = new PjEdgeBlendingAdjustData();
        private EdgeBlendingGamma _ebGamma = new EdgeBlendingGamma();
        private IIAEdgeBlendData edgeBlendData = new IIAEdgeBlendData();

        /// <summary>
        /// Obtained once inside the constructor's progress dialog; apply and reset skip sending
        /// while it is null.
        /// </summary>
        private ProjectorController pjController;
        private PjEdgeBlendingAdjustData masterEbAdjustData;
        /// <summary>
        /// Panel resolved from the service container; its image is rebuilt after each send.
        /// </summary>
        private ProjectorEdgeBlendingPanelOnsite edgeBlendingPanel;

        /// <summary>
        /// Loads state in a fixed order. The device id comes first because the controller lookup
        /// and the master-data lookup both use it, then the controller, then the gamma value. The
        /// gamma is set with _outputChanged raised so that setting Gamma and the visibilities sends
        /// nothing back. Without a history entry, the passed data is not taken and Gamma stays 1.
        /// </summary>
        public ProjectorEbGammaOnsiteViewModel(CommonEnum.EdgeBlendingFrameType location, PjEdgeBlendingAdjustData ebAdjustData)
        {
            edgeBlendingPanel = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
            _location = location;
            masterEbAdjustData = ebAdjustData;

            RightFloatingWindowViewModel rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string projectId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                projectId = rightFloatingWindowViewModel.ShowDeviceId;

                if (!string.IsNullOrEmpty(projectId))
                {
                    _projectId = projectId;
                }
            }

            ProgressBarWindow.ShowDialog(
                () =>
                {
                    if (this.pjController == null)
                    {
                        pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectId);
                        pjController.EdgeBlendingController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
                    }
                });

            _outputChanged = true;
            // The pattern match both fetches the master object and checks its type; a missing or
            // non-projector object skips all loading.
            if (IIAController.Controller.MasterDataManager.Default.GetObject(projectId) is ProjectorObject pjInfo)
            {
                if (pjInfo.AdjustInfo.PjEbHistory.PjadjustDataList.Count() > 0)
                {
                    _ebAdjustDataHistory = (PjEdgeBlendingAdjustData)pjInfo.AdjustInfo.PjEbHistory.PjadjustDataList[0];
                    _ebAdjustData = ebAdjustData;

                    if (_ebAdjustData.IsUserCurveActive)
                    {
                        CurveVisibility = Visibility.Hidden;
                        GammaVisibility = Visibility.Visible;
                    }
                    else
                    {
                        CurveVisibility = Visibility.Visible;
                        GammaVisibility = Visibility.Hidden;
                    }

                    // Each frame type reads its own EbGamma field; a location outside these five
                    // leaves Gamma at 1.
                    switch (_location)
                    {
                        case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                            Gamma = _ebAdjustData.EbGamma.GammaL;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                            Gamma = _ebAdjustData.EbGamma.GammaT;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.RightFrame:
                            Gamma = _ebAdjustData.EbGamma.GammaR;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                            Gamma = _ebAdjustData.EbGamma.GammaB;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.GammaFrame:
                            Gamma = _ebAdjustData.EbGamma.GammaF;
                            break;
                    }
                }
            }
            _outputChanged = false;
        }

        /// <summary>
        /// Turns each Gamma change into a projector update; other properties only pass through the
        /// guards. Returns at once during construction, and logs and stops if either data object is
        /// null.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_outputChanged)
            {
                return;
            }

            if (_ebAdjustData is null || _ebAdjustDataHistory is null)
            {
                try
                {
                    // The exceptions are thrown and caught right here, so their only effect is a
                    // logged error carrying location info.
                    DebugInfo.GetLocation();
                    if (_ebAdjustData is null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                    }
                    if (_ebAdjustDataHistory is null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustDataHistory is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                return;
            }

            if (e.PropertyName == nameof(Gamma))
            {
                if (isSlider == false)
                {
                    // Rounds through decimal to two places, halves away from zero, so 1.235
                    // becomes 1.24. Assigning the rounded value re-enters this method when it
                    // differs, because the generated setter raises change notifications only for a
                    // new value. The nested call then runs the same steps with the rounded value.
                    decimal gamma = ((decimal)Gamma);
                    gamma = Math.Round(gamma, 2, MidpointRounding.AwayFromZero);
                    Gamma = (double)gamma;

                    // Listeners are notified before the data objects are updated.
                    GammaUpdateMethod();

                    // Writes the rounded Gamma into both the working data and the history entry
                    // for this frame, and picks that frame's command code.
                    switch (_location)
                    {
                        case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                            SEND_CODE = 12101;
                            _ebAdjustData.EbGamma.GammaL = Gamma;
                            _ebAdjustDataHistory.EbGamma.GammaL = Gamma;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                            SEND_CODE = 12201;
                            _ebAdjustData.EbGamma.GammaT = Gamma;
                            _ebAdjustDataHistory.EbGamma.GammaT = Gamma;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.RightFrame:
                            SEND_CODE = 12301;
                            _ebAdjustData.EbGamma.GammaR = Gamma;
                            _ebAdjustDataHistory.EbGamma.GammaR = Gamma;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                            SEND_CODE = 12401;
                            _ebAdjustData.EbGamma.GammaB = Gamma;
                            _ebAdjustDataHistory.EbGamma.GammaB = Gamma;
                            break;
                        case CommonEnum.EdgeBlendingFrameType.GammaFrame:
                            _ebAdjustData.EbGamma.GammaF = Gamma;
                            _ebAdjustDataHistory.EbGamma.GammaF = Gamma;
                            break;
                    }
                    // The update runs on a thread-pool thread so the property setter does not wait
                    // for the projector; curve-driven changes are written but not sent here.
                    if (isCurveGamma == false)
                    {
                        _ = Task.Run(() =>
                        {
                            SliderChange();
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Inside a progress dialog, writes the current Gamma into both data objects, sends the
        /// full manual edge blending data with the frame's command code, sends a save command and
        /// redraws the panel. It resends whatever Gamma is current without changing it. Nothing is
        /// sent while the controller is null.
        /// </summary>
        public void onReset()
        {
            ProgressBarWindow.ShowDialog(
                () =>
                {
                    if (_ebAdjustData is null || _ebAdjustDataHistory is null)
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            if (_ebAdjustData is null)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                            }
                            if (_ebAdjustDataHistory is null)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustDataHistory is null"));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                        return;
                    }

                    if (pjController != null)
                    {
                        switch (_location)
                        {
                            case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                                SEND_CODE = 12101;
                                _ebAdjustData.EbGamma.GammaL = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaL = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                                SEND_CODE = 12201;
                                _ebAdjustData.EbGamma.GammaT = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaT = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.RightFrame:
                                SEND_CODE = 12301;
                                _ebAdjustData.EbGamma.GammaR = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaR = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                                SEND_CODE = 12401;
                                _ebAdjustData.EbGamma.GammaB = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaB = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.GammaFrame:
                                _ebAdjustData.EbGamma.GammaF = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaF = Gamma;
                                break;
                        }
                        // The shared edge blending controller is given this device's id before the
                        // commands that follow.
                        pjController.EdgeBlendingController.Objectid = _projectId;

                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);

                        // The save command is sent only after the full data send call has
                        // returned.
                        pjController.EdgeBlendingController.SendProjectorEBBLSaveCmd();
                        // Dispatcher.Invoke runs the redraw on the UI thread and waits for it,
                        // whichever thread runs the dialog action.
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            edgeBlendingPanel.MakeImgWithGammaData((int)_location);
                        }));
                    }
                });
        }
        /// <summary>
        /// Performs the same steps as onReset: copy Gamma into both data objects for this frame,
        /// send the full manual data and a save command, then redraw. Logs and returns without
        /// sending if either data object is null.
        /// </summary>
        public void onApply()
        {
            ProgressBarWindow.ShowDialog(
                () =>
                {
                    if (_ebAdjustData is null || _ebAdjustDataHistory is null)
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            if (_ebAdjustData is null)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                            }
                            if (_ebAdjustDataHistory is null)
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustDataHistory is null"));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                        return;
                    }

                    if (pjController != null)
                    {
                        switch (_location)
                        {
                            case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                                SEND_CODE = 12101;
                                _ebAdjustData.EbGamma.GammaL = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaL = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                                SEND_CODE = 12201;
                                _ebAdjustData.EbGamma.GammaT = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaT = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.RightFrame:
                                SEND_CODE = 12301;
                                _ebAdjustData.EbGamma.GammaR = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaR = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                                SEND_CODE = 12401;
                                _ebAdjustData.EbGamma.GammaB = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaB = Gamma;
                                break;
                            case CommonEnum.EdgeBlendingFrameType.GammaFrame:
                                _ebAdjustData.EbGamma.GammaF = Gamma;
                                _ebAdjustDataHistory.EbGamma.GammaF = Gamma;
                                break;
                        }
                        pjController.EdgeBlendingController.Objectid = _projectId;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        pjController.EdgeBlendingController.SendProjectorEBBLSaveCmd();
                        Application.Current.Dispatcher.Invoke(new Action(() => {

                        edgeBlendingPanel.MakeImgWithGammaData((int)_location);
                        }));
                    }
                });
        }

        /// <summary>
        /// Callback of the update command. It replaces the working data with the object the
        /// controller passes back, so later writes go to that object; the cast throws if another
        /// type arrives.
        /// </summary>
        private void OnGammaSliderCompleted(object obj)
        {
            _ebAdjustData = (PjEdgeBlendingAdjustData)obj;
        }

        /// <summary>
        /// Sends the working data as an edge blending update command with the current SEND_CODE,
        /// then redraws the panel on the UI thread. Unlike apply and reset, no save command
        /// follows. OnPropertyChanged starts it on a worker thread only after SEND_CODE and the
        /// data have been written.
        /// </summary>
        public void SliderChange()
        {
            ProjectorEdgeBlendingController.ProjectorEdgeBlendingCommand cmd = new ProjectorEdgeBlendingController.ProjectorEdgeBlendingCommand()
            {
                commandCode = this.SEND_CODE,
                commandType = ProjectorEdgeBlendingCommandType.EdgeBlendingUpdateCMD,
                edgeBlendData = _ebAdjustData,
                callback = OnGammaSliderCompleted,
            };
            pjController.EdgeBlendingController.Objectid = _projectId;
            pjController.EdgeBlendingController.OnSetEdgeBlending(cmd);

            Application.Current.Dispatcher.Invoke(new Action(() => {
                edgeBlendingPanel.MakeImgWithGammaData((int)_location);
            }));
        }

        /// <summary>
        /// Exposed as SliderChangeStopCommand by the RelayCommand generator. Performs the rounding,
        /// notification, data write and update send on the calling thread, without the isSlider and
        /// isCurveGamma checks that OnPropertyChanged applies.
        /// </summary>
        [RelayCommand]
        public void SliderChangeStop()
        {
            if (_ebAdjustData is null || _ebAdjustDataHistory is null)
            {
                try
                {
                    DebugInfo.GetLocation();
                    if (_ebAdjustData is null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                    }
                    if (_ebAdjustDataHistory is null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustDataHistory is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }

            decimal gamma = ((decimal)Gamma);
            gamma = Math.Round(gamma, 2, MidpointRounding.AwayFromZero);
            // If rounding changed the value, this assignment also raises OnPropertyChanged, which
            // sends its own update only while isSlider is false.
            Gamma = (double)gamma;

            GammaUpdateMethod();

            switch (_location)
            {
                case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                    SEND_CODE = 12101;
                    _ebAdjustData.EbGamma.GammaL = Gamma;
                    _ebAdjustDataHistory.EbGamma.GammaL = Gamma;
                    break;
                case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                    SEND_CODE = 12201;
                    _ebAdjustData.EbGamma.GammaT = Gamma;
                    _ebAdjustDataHistory.EbGamma.GammaT = Gamma;
                    break;
                case CommonEnum.EdgeBlendingFrameType.RightFrame:
                    SEND_CODE = 12301;
                    _ebAdjustData.EbGamma.GammaR = Gamma;
                    _ebAdjustDataHistory.EbGamma.GammaR = Gamma;
                    break;
                case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                    SEND_CODE = 12401;
                    _ebAdjustData.EbGamma.GammaB = Gamma;
                    _ebAdjustDataHistory.EbGamma.GammaB = Gamma;
                    break;
                case CommonEnum.EdgeBlendingFrameType.GammaFrame:
                    _ebAdjustData.EbGamma.GammaF = Gamma;
                    _ebAdjustDataHistory.EbGamma.GammaF = Gamma;
                    break;
            }

            ProjectorEdgeBlendingController.ProjectorEdgeBlendingCommand cmd = new ProjectorEdgeBlendingController.ProjectorEdgeBlendingCommand()
            {
                commandCode = this.SEND_CODE,
                commandType = ProjectorEdgeBlendingCommandType.EdgeBlendingUpdateCMD,
                edgeBlendData = _ebAdjustData,
                callback = OnGammaSliderCompleted,
            };
            pjController.EdgeBlendingController.Objectid = _projectId;
            pjController.EdgeBlendingController.OnSetEdgeBlending(cmd);

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                edgeBlendingPanel.MakeImgWithGammaData((int)_location);
            }));
        }

        /// <summary>
        /// Virtual so a derived view model can extend or replace the notification; nothing is
        /// raised when no handler is attached.
        /// </summary>
        protected virtual void OnGammaUpdateEvent()
        {
            GammaUpdateEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The one point both rounding paths use to raise GammaUpdateEvent.
        /// </summary>
        private void GammaUpdateMethod()
        {
            OnGammaUpdateEvent();
        }
    }
}
