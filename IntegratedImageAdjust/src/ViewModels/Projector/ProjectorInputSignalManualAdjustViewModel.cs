/*
 * Backs a projector page for input-signal settings: system selector, aspect, zoom mode,
 * horizontal, vertical and linked zoom, and shift. InitGetData reads the values and their ranges
 * from the projector through ProjectorController.InputSignalController and fills the bound
 * properties; Loaded and UpdateToLatest raise IsInit around it so those assignments are not sent
 * back. After that, user edits reach the projector in two ways: the three combo boxes through the
 * ComboBoxToSend command, and the sliders and link toggle through the OnPropertyChanged override,
 * which builds a ProjectorInputSignalCommand and passes it to OnSendMsg. The Init methods map the
 * option names and indices reported by the device onto fixed combo items, and NeedUpdateLangText
 * rebuilds those items in the current language.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// ProjectorInputSignalManualAdjustViewModel.
    /// </summary>
    public partial class ProjectorInputSignalManualAdjustViewModel : BasePageViewModel
    {
        #region Member variable
        /// <summary>
        /// When true, the horizontal and vertical zoom sliders mirror each other and changes go out
        /// as a single ZoomBoth command; toggling it sends ZoomInterlocked and reloads the zoom
        /// ranges in OnPropertyChanged.
        /// </summary>
        [ObservableProperty]
        private bool _isSolidLinked = false;

        /// <summary>
        /// Shift value and its range, filled from the projector in InitGetData; a change to the
        /// value while IsInit is false sends a ShiftHor command.
        /// </summary>
        [ObservableProperty]
        private int _shiftHorValue;

        [ObservableProperty]
        private int _shiftHorMinValue;

        [ObservableProperty]
        private int _shiftHorMaxValue;

        /// <summary>
        /// Vertical shift counterpart of the horizontal fields; a change to the value sends a
        /// ShiftVer command.
        /// </summary>
        [ObservableProperty]
        private int _shiftVerValue;

        [ObservableProperty]
        private int _shiftVerMinValue;

        [ObservableProperty]
        private int _shiftVerMaxValue;

        /// <summary>
        /// Zoom and shift lists read from the projector use index 0 for the current value, 1 for
        /// the minimum and 2 for the maximum.
        /// </summary>
        private List<int> zoomHorList;
        private List<int> zoomVerList;
        private List<int> zoomBothList;
        private List<int> shiftHorList;
        private List<int> shiftVerList;
        /// <summary>
        /// Controller for this page's ObjectId, resolved in the constructor or lazily in
        /// InitGetData; every send and read goes through it.
        /// </summary>
        private ProjectorController pjController;



        /// <summary>
        /// Last horizontal and vertical zoom chosen while unlinked, restored onto the sliders when
        /// the link is switched off.
        /// </summary>
        private int oldZoomHorValue;
        private int oldZoomVerValue;

        // Define ObservableProperty
        [ObservableProperty]
        private int _systemSelectorSelectValue = -1;

        /// <summary>
        /// Combo selections hold the device-side ItemIndex of the chosen item, not its position in
        /// the list; -1 means nothing selected.
        /// </summary>
        [ObservableProperty]
        private int _aspectSelectValue = -1;

        [ObservableProperty]
        private int _zoomModeSelectValue = -1;

        [ObservableProperty]
        private Brush _solidLinkedIconColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(80, 230, 255));

        /// <summary>
        /// Zoom slider defaults 100, 50 and 999 are the same values InitGetData falls back to when
        /// the projector reports 0.
        /// </summary>
        [ObservableProperty]
        private int _verSliderValue = 100;

        [ObservableProperty]
        private int _zoomVerMaxValue = 999;

        [ObservableProperty]
        private int _zoomVerMinValue = 50;

        [ObservableProperty]
        private int _horSliderValue = 100;

        [ObservableProperty]
        private int _zoomHorMaxValue = 999;

        [ObservableProperty]
        private int _zoomHorMinValue = 50;

        [ObservableProperty]
        private int _bothSliderValue = 100;

        [ObservableProperty]
        private int _zoomBothMaxValue = 999;

        [ObservableProperty]
        private int _zoomBothMinValue = 50;

        /// <summary>
        /// Set from the projector's ZOOM_MODE support check in InitGetData.
        /// </summary>
        [ObservableProperty]
        private bool _isZoomModeEnabled = true;

        /// <summary>
        /// Fixed set of system selector items; the Init methods only switch IsEnable and set
        /// ItemIndex on them, and NeedUpdateLangText recreates them with new text.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<IsEnableItemControlModel<InputSystemSelectorType>> _systemSelectorItemSource = new()
        {
            new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.Auto, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_Auto") },
            new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.RGB, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_RGB") },
            new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.YCbCr_YPbPr, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_YCbCrYPbPr") },
        };

        [ObservableProperty]
        private ObservableCollection<IsEnableItemControlModel<InputAspectType>> _aspectItemSource = new()
        {
            new IsEnableItemControlModel<InputAspectType>(){ Type=InputAspectType.Default ,DisplayValue = LanguageUtils.GetLanguageText("GL_Default") },
            new IsEnableItemControlModel<InputAspectType>(){ Type = InputAspectType.Through, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_Through") },
            new IsEnableItemControlModel<InputAspectType>(){ Type = InputAspectType.Aspect16_9, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_16_9") },
            new IsEnableItemControlModel<InputAspectType>(){ Type = InputAspectType.Aspect4_3, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_4_3") },
            new IsEnableItemControlModel<InputAspectType>(){ Type = InputAspectType.H_Fit, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_HFit") },
            new IsEnableItemControlModel<InputAspectType>(){ Type = InputAspectType.V_Fit, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_VFit") },
            new IsEnableItemControlModel<InputAspectType>(){ Type = InputAspectType.HV_Fit, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_HVFit") }
        };

        [ObservableProperty]
        private ObservableCollection<IsEnableItemControlModel<InputZoomModeType>> _zoomModeSource = new()
        {
            new IsEnableItemControlModel<InputZoomModeType>(){ Type=InputZoomModeType.Internal, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_ZoomMode_Internal") },
            new IsEnableItemControlModel<InputZoomModeType>(){ Type = InputZoomModeType.Full, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_ZoomMode_Full") },
        };

        /// <summary>
        /// Turned off when the current input does not map to one of the terminal groups InitGetData
        /// knows, so the system selector cannot be used.
        /// </summary>
        [ObservableProperty]
        public bool _isSystemSelectorEnable = true;

        /// <summary>
        /// Options reported by the projector as pairs of a device name string and the device's
        /// index for it; StringConvertType turns the name into an enum member name.
        /// </summary>
        private List<KeyValuePair<string, int>> systemSelectorList = new List<KeyValuePair<string, int>>();
        private List<KeyValuePair<string, int>> aspectList = new List<KeyValuePair<string, int>>();
        private List<KeyValuePair<string, int>> zoomModeList = new List<KeyValuePair<string, int>>();

        /// <summary>
        /// oldBothValue is the last linked zoom value, written back to BothSliderValue when the
        /// link is switched on.
        /// </summary>
        private int oldSameValue = 100;
        private int oldBothValue = 100;
        #endregion
        public ProjectorInputSignalManualAdjustViewModel(): base()
        {
            // The field is always null here, so the controller is looked up for ObjectId and its
            // connection status is copied into the input-signal controller before any command is
            // sent.
            if (pjController == null)
            {
                pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
                pjController.InputSignalController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
            }
        }
        #region Command

        [RelayCommand]
        public void Loaded()
        {
            // Shows the common projector panel on the geometry page only when both services
            // resolve.
            if (IntegratedImageAdjust.App.GetService<ContentsRootPanel>() is not null
                && IntegratedImageAdjust.App.GetService<GeomtryPage>() is GeomtryPage geomtryPage)
            {
                var common = new ProjectorCommonPanel();
                geomtryPage.ShowPanel(common);
            }
            // IsInit brackets the load so that properties filled by InitGetData do not pass the
            // IsInit check in OnPropertyChanged and are not sent back.
            IsInit = true;
            ProgressBarWindow.ShowDialog(() =>
            {
                InitGetData();
            });
            IsInit = false;
        }

        [RelayCommand]
        public void ReSet()
        {
            // HorSliderValue and VerSliderValue are set while IsInit is still false, so each one
            // that actually changes goes through OnPropertyChanged and sends its zoom command; the
            // generated setters notify only on a change, so a slider already at 100 sends nothing.
            ProgressBarWindow.ShowDialog(() =>
            {
                HorSliderValue = 100;
                VerSliderValue = 100;
                // From here IsInit is raised, so the BothSliderValue assignment and the remembered
                // values are updated without sending anything.
                IsInit = true;
                BothSliderValue = 0;
                oldZoomHorValue = 100;
                oldZoomVerValue = 100;
                oldSameValue = 100;
                oldBothValue = 100;

                IsInit = false;
            });

        }

        [RelayCommand]
        public void ComboBoxToSend(ProjectorInputSignalCommandType commandType)
        {
            // Runs the send inside the progress window; the queued messages are cleared first so
            // this combo command is not mixed with pending slider commands.
            ProgressBarWindow.ShowDialog(() =>
            {
                int keyValue = -1;
                pjController?.InputSignalController.ClearQueue();
                // Only the value placed in cmd is used below; each branch passes the selected
                // ItemIndex directly to the matching send method.
                ProjectorInputSignalController.ProjectorInputSignalCommand cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand();
                switch (commandType)
                {
                    case ProjectorInputSignalCommandType.SystemSelector:
                        // SystemSelectorSelectValue holds the device index assigned as ItemIndex
                        // in InitSystemSelector, so it is sent as is; the other two cases work the
                        // same way.
                        keyValue = Convert.ToInt32(SystemSelectorSelectValue);
                        cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = commandType, QueueType = 1, SystemSelectorValue = keyValue };
                        pjController?.InputSignalController.SendProjectorSystemSelectorCmd(cmd.SystemSelectorValue);

                        break;
                    case ProjectorInputSignalCommandType.Aspect:
                        keyValue = Convert.ToInt32(AspectSelectValue);
                        cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = commandType, QueueType = 1, AspectValue = keyValue };
                        pjController?.InputSignalController.SendProjectorAspectCmd(cmd.AspectValue);

                        break;
                    case ProjectorInputSignalCommandType.Zoom:
                        keyValue = Convert.ToInt32(ZoomModeSelectValue);
                        cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = commandType, QueueType = 1, ZoomValue = keyValue };
                        pjController?.InputSignalController.SendProjectorZoomCmd(cmd.ZoomValue);
                        break;
                }

            });
        }
        #endregion

        /// <summary>
        /// Rebuilds the three combo lists with texts in the current language while trying to keep
        /// the current selections.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // The selections are saved first because clearing a list and setting its value to -1
            // loses them; the saved values are handed to the Init methods to select the items
            // again.
            int system = this.SystemSelectorSelectValue;
            int aspect = this.AspectSelectValue;
            int zoomMode = this.ZoomModeSelectValue;

            #region System selector combobox
            SystemSelectorItemSource.Clear();
            // Setting -1 goes through OnPropertyChanged, but no case handles combo properties, so
            // nothing is sent.
            SystemSelectorSelectValue = -1;

            SystemSelectorItemSource.Add(new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.Auto, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_Auto") });
            SystemSelectorItemSource.Add(new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.RGB, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_RGB") });
            SystemSelectorItemSource.Add(new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.YCbCr_YPbPr, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_YCbCrYPbPr") });
            // The fresh items start without device data; InitSystemSelector enables those in
            // systemSelectorList and gives them their device indices.
            InitSystemSelector(system);
            #endregion

            #region Aspect combobox
            AspectItemSource.Clear();
            AspectSelectValue = -1;

            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.Default, DisplayValue = LanguageUtils.GetLanguageText("GL_Default") });
            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.Through, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_Through") });
            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.Aspect16_9, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_16_9") });
            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.Aspect4_3, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_4_3") });
            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.H_Fit, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_HFit") });
            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.V_Fit, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_VFit") });
            AspectItemSource.Add(new IsEnableItemControlModel<InputAspectType>() { Type = InputAspectType.HV_Fit, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_Aspect_HVFit") });
            InitApect(aspect);

            #endregion

            #region Zoom mode combobox

            ZoomModeSource.Clear();
            ZoomModeSelectValue = -1;

            ZoomModeSource.Add(new IsEnableItemControlModel<InputZoomModeType>() { Type = InputZoomModeType.Internal, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_ZoomMode_Internal") });
            ZoomModeSource.Add(new IsEnableItemControlModel<InputZoomModeType>() { Type = InputZoomModeType.Full, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_ZoomMode_Full") });

            // Unlike the other two, zoom mode items are rebuilt and mapped on the calling thread,
            // not through the dispatcher.
            InitZoomMode(zoomMode);
            #endregion
        }

        /// <summary>
        /// Runs after the base raises PropertyChanged for any property and turns user edits into
        /// projector commands; while IsInit is true it only passes the notification on.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (IsInit == false)
            {
                ProjectorInputSignalController.ProjectorInputSignalCommand cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand();
                switch (e.PropertyName)
                {
                    // Example: linked, the user drags the horizontal slider to 120; VerSliderValue
                    // becomes 120 under IsInit so it does not send, oldBothValue becomes 120, and
                    // one ZoomBoth command with 120 is sent.
                    case nameof(HorSliderValue):
                        {
                            if (IsSolidLinked == true)
                            {
                                {
                                    // IsInit is raised around the mirror assignment; without it,
                                    // the vertical change would re-enter this method and send a
                                    // second command.
                                    IsInit = true;
                                    VerSliderValue = HorSliderValue;
                                    oldBothValue = HorSliderValue;
                                    IsInit = false;
                                }
                            }
                            else
                            {
                                // Remembered so the value can be put back when the link is
                                // switched off and on again.
                                oldZoomHorValue = HorSliderValue;
                            }

                            if (IsSolidLinked == false)
                            {
                                // Zoom slider commands use QueueType 2, while shift and link
                                // commands below use QueueType 1.
                                cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ZoomHor, QueueType = 2, ZoomHorValue = HorSliderValue };

                            }
                            else
                            {
                                cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ZoomBoth, QueueType = 2, ZoomBothValue = HorSliderValue };
                            }

                            pjController?.InputSignalController.OnSendMsg(cmd);

                            break;
                        }
                    // Same handling as the horizontal slider with the axes swapped.
                    case nameof(VerSliderValue):
                        {
                            if (IsSolidLinked == true)
                            {
                                {
                                    IsInit = true;
                                    HorSliderValue = VerSliderValue;
                                    oldBothValue = VerSliderValue;
                                    IsInit = false;
                                }
                            }
                            else
                            {
                                oldZoomVerValue = VerSliderValue;
                            }

                            if (IsSolidLinked == false)
                            {
                                cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ZoomVer, QueueType = 2, ZoomVerValue = VerSliderValue };
                            }
                            else
                            {
                                cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ZoomBoth, QueueType = 2, ZoomBothValue = VerSliderValue };
                            }

                            pjController?.InputSignalController.OnSendMsg(cmd);

                            break;
                        }

                    case nameof(BothSliderValue):
                        {
                            oldBothValue = BothSliderValue;
                            // The value is put in both ZoomBothValue and ZoomHorValue of the
                            // command.
                            cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ZoomBoth, QueueType = 2, ZoomBothValue = BothSliderValue , ZoomHorValue = BothSliderValue};
                            pjController?.InputSignalController.OnSendMsg(cmd);
                            break;
                        }

                    case nameof(ShiftHorValue):
                        {
                            cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ShiftHor, QueueType = 1, ShiftHorValue = ShiftHorValue };
                            pjController?.InputSignalController.OnSendMsg(cmd);
                            break;
                        }
                    case nameof(ShiftVerValue):
                        {
                            cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ShiftVer, QueueType = 1, ShiftVerValue = ShiftVerValue };
                            pjController?.InputSignalController.OnSendMsg(cmd);

                            break;
                        }
                    // Sends the new link state, waits 10 ms, then reads back the zoom values for
                    // the new mode and puts them on the sliders.
                    case nameof(IsSolidLinked):
                        {
                            cmd = new ProjectorInputSignalController.ProjectorInputSignalCommand { commandType = ProjectorInputSignalCommandType.ZoomInterlocked, QueueType = 1, ZoomInterlockedValue = IsSolidLinked == true ? 1 : 0 };
                            pjController?.InputSignalController.OnSendMsg(cmd);
                            System.Threading.Thread.Sleep(10);
                            if (IsSolidLinked == false)
                            {
                                // The three updates below run only if the list has any non-zero
                                // entry; an all-zero reply leaves the sliders and ranges as they
                                // were. Example: {0, 60, 400} gives minimum 60, maximum 400 and
                                // value 100, since a 0 current value falls back to 100.
                                zoomHorList = pjController?.InputSignalController.GetProjectorZoomHorizontalCmd();

                                if (zoomHorList != null)
                                {
                                    if (zoomHorList[0] != 0 || zoomHorList[1] != 0 || zoomHorList[2] != 0)
                                    {
                                        ZoomHorMinValue = zoomHorList != null ? (zoomHorList[1] != 0 ? zoomHorList[1] : 50) : 50;
                                        ZoomHorMaxValue = zoomHorList != null ? (zoomHorList[2] != 0 ? zoomHorList[2] : 999) : 999;
                                        // IsInit is false here, so this assignment re-enters
                                        // OnPropertyChanged and, as the link is now off, sends a
                                        // ZoomHor command for the value just read.
                                        HorSliderValue = zoomHorList != null ? (zoomHorList[0] != 0 ? zoomHorList[0] : 100) : 100;

                                        oldZoomHorValue = HorSliderValue;
                                        oldSameValue = HorSliderValue;
                                    }
                                }
                                else
                                {
                                    try
                                    {

                                        // A null reply is logged and the handler returns, skipping
                                        // the restore of the remembered slider values further
                                        // down.
                                        throw new InvalidOperationException(DebugInfo.FormatMessage($"zoomHorList is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                        return;
                                    }
                                }

                                zoomVerList = pjController?.InputSignalController.GetProjectorZoomVerticalCmd();

                                if (zoomVerList != null)
                                {
                                    if (zoomVerList[0] != 0 || zoomVerList[1] != 0 || zoomVerList[2] != 0)
                                    {
                                        ZoomVerMinValue = zoomVerList != null ? (zoomVerList[1] != 0 ? zoomVerList[1] : 50) : 50;
                                        ZoomVerMaxValue = zoomVerList != null ? (zoomVerList[2] != 0 ? zoomVerList[2] : 999) : 999;
                                        VerSliderValue = zoomVerList != null ? (zoomVerList[0] != 0 ? zoomVerList[0] : 100) : 100;

                                        oldZoomVerValue = VerSliderValue;
                                        oldSameValue = VerSliderValue;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage($"zoomVerList is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                        return;
                                    }
                                }

                            }
                            else
                            {
                                // Linked mode reads one shared range and value; assigning
                                // BothSliderValue and the two sliders here goes through
                                // OnPropertyChanged and sends ZoomBoth commands.
                                zoomBothList = pjController?.InputSignalController.GetProjectorZoomBothCmd();

                                if (zoomBothList != null)
                                {
                                    if (zoomBothList[0] != 0 || zoomBothList[1] != 0 || zoomBothList[2] != 0)
                                    {
                                        ZoomBothMinValue = zoomBothList != null ? (zoomBothList[1] != 0 ? zoomBothList[1] : 50) : 50;
                                        ZoomBothMaxValue = zoomBothList != null ? (zoomBothList[2] != 0 ? zoomBothList[2] : 999) : 999;
                                        BothSliderValue = zoomBothList != null ? (zoomBothList[0] != 0 ? zoomBothList[0] : 100) : 100;

                                        oldBothValue = BothSliderValue;
                                        HorSliderValue = BothSliderValue;
                                        VerSliderValue = BothSliderValue;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage($"zoomBothList is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                        return;
                                    }
                                }

                            }
                            // The remembered values are put back. When linked, BothSliderValue
                            // takes oldBothValue and both sliders follow it without sending.
                            if (IsSolidLinked == true)
                            {
                                BothSliderValue = oldBothValue;
                                IsInit = true;
                                HorSliderValue = BothSliderValue;
                                VerSliderValue = BothSliderValue;
                                IsInit = false;
                            }
                            else
                            {

                                // A remembered value of 0 means none was recorded; it takes the
                                // linked value, and the slider is set to -1 silently so the
                                // assignment below is a real change that notifies and sends
                                // ZoomHor. Example: oldZoomHorValue 0 and BothSliderValue 150 send
                                // ZoomHor with 150.
                                if (oldZoomHorValue == 0)
                                {
                                    IsInit = true;
                                    oldZoomHorValue = BothSliderValue;
                                    HorSliderValue = -1;
                                    IsInit = false;
                                }

                                // If the slider already holds this value the generated setter does
                                // not notify, so nothing is sent.
                                HorSliderValue = oldZoomHorValue;

                                if (oldZoomVerValue == 0)
                                {

                                    IsInit = true;
                                    oldZoomVerValue = BothSliderValue;
                                    VerSliderValue = -1;
                                    IsInit = false;
                                }

                                VerSliderValue = oldZoomVerValue;
                            }


                            break;
                        }
                    default: break;
                }
            }

        }

        #region Private Method
        /// <summary>
        /// Maps a device option name to an enum member name for Enum.Parse. YCbCr and YPbPr both
        /// map to YCbCr_YPbPr; a name not listed returns an empty string, which makes the
        /// Enum.Parse calls in the Init methods throw.
        /// </summary>
        private string StringConvertType(string pairKey)
        {
            string s = string.Empty;
            switch (pairKey)
            {
                case "AUTO":
                    s = "Auto";
                    break;
                case "RGB":
                    s = "RGB";
                    break;
                case "YCbCr":
                    s = "YCbCr_YPbPr";
                    break;

                case "YPbPr":
                    s = "YCbCr_YPbPr";
                    break;
                case "DEFAULT / VID AUTO / AUTO(NORMAL)":
                    s = "Default";
                    break;
                case "4:3":
                    s = "Aspect4_3";
                    break;
                case "16:9":
                    s = "Aspect16_9";
                    break;
                case "THROUGH":
                    s = "Through";
                    break;
                case "HV FIT":
                    s = "HV_Fit";
                    break;
                case "H FIT":
                    s = "H_Fit";
                    break;
                case "V FIT":
                    s = "V_Fit";
                    break;
                case "INTERNAL":
                    s = "Internal";
                    break;
                case "FULL":
                    s = "Full";
                    break;
            }
            return s;
        }

        /// <summary>
        /// Marks which system selector items the projector offers and selects one; runs on the UI
        /// dispatcher because the bound collection and selection change.
        /// </summary>
        private void InitSystemSelector(int selectIndex)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A negative index, as when InitGetData found no known terminal group, empties the
                // list and clears the selection; otherwise the three items are recreated if a
                // previous call emptied the list.
                if (selectIndex < 0)
                {
                    SystemSelectorItemSource.Clear();
                    SystemSelectorSelectValue = -1;

                }
                else
                {
                    if (SystemSelectorItemSource.Count == 0)
                    {
                        SystemSelectorItemSource.Add(new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.Auto, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_Auto") });
                        SystemSelectorItemSource.Add(new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.RGB, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_RGB") });
                        SystemSelectorItemSource.Add(new IsEnableItemControlModel<InputSystemSelectorType>() { Type = InputSystemSelectorType.YCbCr_YPbPr, DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Input_SysSel_YCbCrYPbPr") });
                    }
                }

                // Every item is disabled first, so only options in the latest systemSelectorList
                // stay enabled, each carrying the device index as ItemIndex.
                foreach (var item in SystemSelectorItemSource)
                {
                    item.IsEnable = false;
                    item.ItemIndex = -1;
                }
                if (systemSelectorList != null)
                {
                    if (systemSelectorList.Count > 0)
                    {
                        foreach (KeyValuePair<string, int> pair in systemSelectorList)
                        {
                            var e = SystemSelectorItemSource.FirstOrDefault(x => x.Type == (InputSystemSelectorType)Enum.Parse(typeof(InputSystemSelectorType), StringConvertType(pair.Key)));
                            if (e != null)
                            {
                                e.IsEnable = true;
                                e.ItemIndex = pair.Value;
                            }
                        }
                    }
                    // selectIndex picks an entry from the CommonGlobal table, and the selected
                    // item is the enabled one whose ItemIndex equals that entry.
                    var a = SystemSelectorItemSource.FirstOrDefault(x => x.IsEnable == true && x.ItemIndex == (int)CommonGlobal.cmbSelectorInpSigList[selectIndex]);
                    // When the fixed list holds more items than the projector reported, the DVI
                    // table is used instead. Example: three items and two reported options switch
                    // to cmbDVISelectorInpSigOFromPrjList.
                    if (SystemSelectorItemSource.Count > systemSelectorList.Count)
                        a = SystemSelectorItemSource.FirstOrDefault(x => x.IsEnable == true && x.ItemIndex == (int)CommonGlobal.cmbDVISelectorInpSigOFromPrjList[selectIndex]);
                    if (a != null)
                    {
                        // If no enabled item matches, the selection is left as it was.
                        SystemSelectorSelectValue = a.ItemIndex;
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"systemSelectorList is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Marks the aspect options the projector reports and selects the one whose device index
        /// equals selectIndex; a negative index is treated as 0.
        /// </summary>
        private void InitApect(int selectIndex)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (selectIndex < 0)
                {
                    selectIndex = 0;
                }
                // Items are disabled first, so an option the projector stops reporting is not left
                // enabled with an old index.
                foreach (var item in AspectItemSource)
                {
                    item.IsEnable = false;
                    item.ItemIndex = -1;
                }

                if (aspectList != null && aspectList.Count > 0)
                {
                    foreach (KeyValuePair<string, int> pair in aspectList)
                    {
                        var a = AspectItemSource.FirstOrDefault(x => x.Type == (InputAspectType)Enum.Parse(typeof(InputAspectType), StringConvertType(pair.Key)));
                        if (a != null)
                        {
                            a.IsEnable = true;
                            a.ItemIndex = pair.Value;
                        }
                    }
                }
                // selectIndex is compared directly with ItemIndex; when nothing matches,
                // AspectSelectValue keeps its value, which is -1 after NeedUpdateLangText.
                var b = AspectItemSource.FirstOrDefault(x => x.IsEnable == true && x.ItemIndex == selectIndex);
                if (b != null)
                {
                    AspectSelectValue = b.ItemIndex;
                }
            });
        }

        /// <summary>
        /// Enables the zoom mode items found in zoomModeList and selects the one whose ItemIndex
        /// equals selectIndex.
        /// </summary>
        private void InitZoomMode(int selectIndex)
        {
            // Items are only enabled here, never disabled first, so an item keeps earlier IsEnable
            // and ItemIndex values unless it appears in zoomModeList.
            if (zoomModeList != null && zoomModeList.Count > 0)
            {
                foreach (KeyValuePair<string, int> pair in zoomModeList)
                {
                    var a = ZoomModeSource.FirstOrDefault(x => x.Type == (InputZoomModeType)Enum.Parse(typeof(InputZoomModeType), StringConvertType(pair.Key)));
                    if (a != null)
                    {
                        a.IsEnable = true;
                        a.ItemIndex = pair.Value;
                    }
                }
            }

            var b = ZoomModeSource.FirstOrDefault(x => x.IsEnable == true && x.ItemIndex == selectIndex);
            if (b != null)
            {
                ZoomModeSelectValue = b.ItemIndex;
            }
        }


        #endregion

        /// <summary>
        /// IsInit is raised here, as in Loaded. Properties set by InitGetData therefore are not
        /// sent back to the projector.
        /// </summary>
        public void UpdateToLatest()
        {
            // Raising IsInit before the dialog matters because the selections, ranges and slider
            // values assigned in InitGetData would otherwise each be sent to the projector.
            IsInit = true;
            ProgressBarWindow.ShowDialog(() =>
            {
                InitGetData();
            });
            IsInit = false;
        }


        /// <summary>
        /// Reads the input-signal state from the projector and fills the view model; it assigns
        /// bound properties directly, so callers raise IsInit first as Loaded and UpdateToLatest
        /// do.
        /// </summary>
        public void InitGetData()
        {
            if (pjController == null)
            {
                pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
                pjController.InputSignalController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
            }

            // A missing controller or device is logged and the load stops, leaving every property
            // as it was.
            try
            {
                if (pjController is null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"pjController is null"));
                if (pjController.iiaPjDevice is null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"pjController.iiaPjDevice is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // -1 marks values the projector did not report; InitSystemSelector clears its list for
            // -1 and InitApect treats it as 0.
            int zoomInterlocked = -1;
            int system = -1;
            int aspect = -1;
            int zoomMode = -1;
            IsZoomModeEnabled = pjController.InputSignalController.IsSupportProjector_ZOOM_MODE();
            #region Get system selector and aspect

            string targetMenu = string.Empty;
            string currQValue = string.Empty;
            int idx = -1;
            // Finds the name of the selected input by matching the selected index against the
            // input list; when no entry matches, FirstOrDefault gives a default pair whose Key is
            // null.
            List<KeyValuePair<string, int>> currQList = pjController.InputSelectController.GetInputSignalList();
            pjController.InputSelectController.GetInputSignalSelected(ref idx);


            currQValue = currQList.FirstOrDefault(x => x.Value == idx).Key;

            if (currQValue is null)
            {
                targetMenu = string.Empty;
            }
            else if (currQValue.Contains(",") is false)
            {
                targetMenu = CommonGlobal.SignalMappingDic.FirstOrDefault(x => x.Value.Contains(currQValue)).Key;
            }
            else
            {
                var currQValueTemp = currQValue.Split(',')[1];
                targetMenu = CommonGlobal.SignalMappingDic.FirstOrDefault(x => x.Value.Contains(currQValueTemp)).Key;
            }
            switch (targetMenu)
            {
                case "HDMI":
                case "DisplayPort":
                case "Digital Link":
                    // HDMI, DisplayPort and Digital Link share one option list and reader, while
                    // DVI-D and RGB use the DVI variants.
                    systemSelectorList = pjController?.InputSignalController.GetProjectorSystemSelectorListCmd();
                    pjController?.InputSignalController.GetProjectorSystemSelectorCmd(ref system);
                    IsSystemSelectorEnable = true;
                    break;
                case "DVI-D":
                case "RGB":
                    systemSelectorList = pjController?.InputSignalController.GetProjectorSystemSelectorDVIListCmd();
                    pjController?.InputSignalController.GetProjectorSystemSelectorDVICmd(ref system);
                    IsSystemSelectorEnable = true;
                    break;
                // For any other input, system stays -1 and systemSelectorList keeps its earlier
                // contents, so InitSystemSelector below clears the combo.
                default:
                    IsSystemSelectorEnable = false;
                    break;
            }

            aspectList = pjController?.InputSignalController.GetProjectorAspectListCmd();
            pjController?.InputSignalController.GetProjectorAspectCmd(ref aspect);
            zoomModeList = pjController?.InputSignalController.GetProjectorZoomListCmd();
            pjController?.InputSignalController.GetProjectorZoomCmd(ref zoomMode);
            #endregion


            #region Solid-linked

            // Only 0 counts as unlinked; any other result, including -1 when nothing was written,
            // turns the link on.
            pjController?.InputSignalController.GetProjectorZoomInterLockedCmd(ref zoomInterlocked);
            if (zoomInterlocked == 0)
            {
                IsSolidLinked = false;
            }
            else
            {
                IsSolidLinked = true;
            }

            if (IsSolidLinked == false)
            {
                // Unlike the link toggle handler, there is no all-zero check here, so an all-zero
                // list gives minimum 50, maximum 999 and value 100; null gives the same.
                zoomHorList = pjController?.InputSignalController.GetProjectorZoomHorizontalCmd();

                ZoomHorMinValue = zoomHorList != null ? (zoomHorList[1] != 0 ? zoomHorList[1] : 50) : 50;
                ZoomHorMaxValue = zoomHorList != null ? (zoomHorList[2] != 0 ? zoomHorList[2] : 999) : 999;
                HorSliderValue = zoomHorList != null ? (zoomHorList[0] != 0 ? zoomHorList[0] : 100) : 100;

                // The remembered values start equal to what was read, so a later toggle of the
                // link restores these readings.
                oldZoomHorValue = HorSliderValue;
                oldSameValue = HorSliderValue;
                zoomVerList = pjController?.InputSignalController.GetProjectorZoomVerticalCmd();

                ZoomVerMinValue = zoomVerList != null ? (zoomVerList[1] != 0 ? zoomVerList[1] : 50) : 50;
                ZoomVerMaxValue = zoomVerList != null ? (zoomVerList[2] != 0 ? zoomVerList[2] : 999) : 999;
                VerSliderValue = zoomVerList != null ? (zoomVerList[0] != 0 ? zoomVerList[0] : 100) : 100;

                oldZoomVerValue = VerSliderValue;
                oldSameValue = VerSliderValue;


            }
            else
            {
                // In linked mode one range and value is read and copied to both axis sliders.
                zoomBothList = pjController?.InputSignalController.GetProjectorZoomBothCmd();

                ZoomBothMinValue = zoomBothList != null ? (zoomBothList[1] != 0 ? zoomBothList[1] : 50) : 50;
                ZoomBothMaxValue = zoomBothList != null ? (zoomBothList[2] != 0 ? zoomBothList[2] : 999) : 999;
                BothSliderValue = zoomBothList != null ? (zoomBothList[0] != 0 ? zoomBothList[0] : 100) : 100;

                oldBothValue = BothSliderValue;
                HorSliderValue = BothSliderValue;
                VerSliderValue = BothSliderValue;
            }
            #endregion
            #region Init all combobox value
            // Combos are filled after the lists above are read, since each Init method matches
            // items against them.
            InitSystemSelector(system);
            InitApect(aspect);
            InitZoomMode(zoomMode);
            #endregion

            #region Get shift
            // Shift values have no fallback other than 0: a null list sets the value and both
            // range ends to 0.
            bool existParam = false;
            shiftHorList = pjController?.InputSignalController.GetProjectorShiftHorizontalCmd(ref existParam);

            ShiftHorMinValue = shiftHorList != null ? shiftHorList[1] : 0;
            ShiftHorMaxValue = shiftHorList != null ? shiftHorList[2] : 0;
            ShiftHorValue = shiftHorList != null ? shiftHorList[0] : 0;

            shiftVerList = pjController?.InputSignalController.GetProjectorShiftVerticalCmd();

            ShiftVerMinValue = shiftVerList != null ? shiftVerList[1] : 0;
            ShiftVerMaxValue = shiftVerList != null ? shiftVerList[2] : 0;
            ShiftVerValue = shiftVerList != null ? shiftVerList[0] : 0;
            #endregion
        }
    }
}
