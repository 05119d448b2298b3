/*
 * Backs the uniformity adjustment page: it loads the projector's saved uniformity state for the
 * current adjustment level, or reads it from the projector controller when none is saved, then
 * turns user edits into controller commands, panel updates and stored data. Two parallel lists are
 * kept in step: UniformityList holds the UI models shown on the page, and
 * m_uniformityAdjustData.UniformityList holds the matching data models kept in the projector
 * object's history, paired by Guid. Nearly every reaction to a change runs through the
 * OnPropertyChanged override. The _isInitial flag makes that override return early, so values set
 * by code do not send commands back to the device or the panel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class UniformityAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// Resolved from MasterDataManager in UpdateShowData; while it is null, UpdateShowData and
        /// OnPropertyChanged log an error and stop.
        /// </summary>
        private ProjectorObject? _projectorObject;

        private ProjectorController? _pjController;

        /// <summary>
        /// Taken from the application service container when the view model is built; every use
        /// below checks it for null first.
        /// </summary>
        private UniformityAdjustGridPanel uniformityAdjustPanel = IntegratedImageAdjust.App.GetService<UniformityAdjustGridPanel>();

        /// <summary>
        /// Adjustment data of the current level, taken from UniHistoryList entry
        /// [UniformityAdjustmentLevelIndex].AdjustDataList[0]. It is replaced in UpdateShowData and
        /// whenever AdjustmentLevelIdx changes.
        /// </summary>
        private UniformityAdjustData m_uniformityAdjustData = new UniformityAdjustData();

        /// <summary>
        /// While true, OnPropertyChanged returns right after raising the base event. Code sets it
        /// around programmatic assignments so they update bindings without reaching the controller
        /// or panel.
        /// </summary>
        private bool _isInitial = false;

        /// <summary>
        /// Gates SetUniformityMode in the ModeIdx handler. It is set only once the mode has been
        /// loaded or read from the device, and no line in this class sets it back to false.
        /// </summary>
        private bool _isModeIdxEffective = false;

        /// <summary>
        /// Default per-channel correction: UniAdjustmentRangeMax for DLP and 0 for LCD. Used to
        /// reset Red/Green/Blue and as R/G/B of a new custom area.
        /// </summary>
        private int _defaultCorrectionValue = 0;

        /// <summary>
        /// Display colour byte given to a new custom area: 255 for DLP and 127 for LCD, which is
        /// what SetColorToSelectedCustom yields for the default correction in each case.
        /// </summary>
        private byte _defaultColor = 0;

        private bool _colorChanging = false;

        /// <summary>
        /// While true, changes to Red, Green or Blue still interlock but are not pushed to the
        /// selected item or panel. The setter raises no change notification.
        /// </summary>
        public bool ColorChanging
        {
            get { return _colorChanging; }
            set { _colorChanging = value; }
        }

        /// <summary>
        /// True when FlexibleCorrectionIdx is above 0, that is, when correction is not the first
        /// (off) entry.
        /// </summary>
        [ObservableProperty]
        private bool _isAllEnable;

        [ObservableProperty]
        private bool _isDLP;

        [ObservableProperty]
        private bool _isLCD;

        [ObservableProperty]
        private bool _isShowCursor;

        /// <summary>
        /// The newest item is kept at index 0: AddCustom inserts there and reads index 0 to number
        /// the next one.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<UniformityModel> _uniformityList = new();

        [ObservableProperty]
        private bool _isCorrectionEnabled;

        [ObservableProperty]
        private int _colorMax;

        [ObservableProperty]
        private int _colorMin;

        [ObservableProperty]
        private int _red;

        [ObservableProperty]
        private int _green;

        [ObservableProperty]
        private int _blue;

        /// <summary>
        /// When true, editing one channel copies its value into the other two.
        /// </summary>
        [ObservableProperty]
        private bool _interlocked;

        [ObservableProperty]
        private int _flexibleCorrectionIdx;
        [ObservableProperty]
        private ObservableCollection<ComboBoxDataItem> _flexibleCorrectionList = new();
        
        /// <summary>
        /// Index into ModeList. The device value is its inverse: index 0 is sent as 1 and index 1
        /// as 0.
        /// </summary>
        [ObservableProperty]
        private int modeIdx;
        [ObservableProperty]
        private ObservableCollection<ComboBoxDataItem> _modeList = new();

        [ObservableProperty]
        private bool _isSupportUniformityMode;

        [ObservableProperty]
        private bool _isSettingDisp;

        [ObservableProperty]
        private bool _isSupportFactoryDefault;

        /// <summary>
        /// LCD only: indexes AdjustmentLevelList and UniHistoryList, and the panel receives it plus
        /// one as a 1-based level.
        /// </summary>
        [ObservableProperty]
        private int _adjustmentLevelIdx;

        [ObservableProperty]
        private ObservableCollection<ComboBoxDataItem> _adjustmentLevelList = new();

        [ObservableProperty]
        private bool _IsTestPatternDisp;

        [ObservableProperty]
        private UniformityModel selectedItem;

        /// <summary>
        /// Kept so Refresh can rerun UpdateShowData for the same object.
        /// </summary>
        private string _pjObjId = string.Empty;

        /// <summary>
        /// LCD only. A value of 7 selects the seven-entry level list and its colour ranges, and any
        /// other value selects the five-entry ones. It also bounds the loops that write shared
        /// settings into every level's history.
        /// </summary>
        private int _maxLevel;

        /// <summary>
        /// LCD only: the correction magnitude that SetColorToSelectedCustom maps onto the 0..255
        /// display colour.
        /// </summary>
        private int _correctionMax;
        /// <summary>
        /// Registers for selection-change and data-update messages for the whole life of the
        /// instance. It also adds a language refresh for the combo box texts and area names; the
        /// adjustment level texts are refreshed only when _isLCD is true when the handler runs.
        /// </summary>
        public UniformityAdjustViewModel()
        {
            WeakReferenceMessenger.Default
                .Register<UniformityAdjustViewModel, string, string>(
                    this,
                    MessageToken.UniformitySelectedChange,
                    (_, m) => UniformitySelectedChange(m));

            WeakReferenceMessenger.Default
                .Register<UniformityAdjustViewModel, string, string>(
                    this,
                    MessageToken.UpdateUniformityDataModel,
                    (_, m) => UpdateCurrentDataModel());

            UpdateLangText += () =>
            {
                foreach (var item in FlexibleCorrectionList)
                {
                    item.SetTextByKey();
                }
                if (_isLCD)
                {
                    foreach (var item in AdjustmentLevelList)
                    {
                        item.SetTextByKey();
                    }
                }
                foreach (var item in UniformityList)
                {
                    item.SetNameByKey();
                }
            };
        }

        /// <summary>
        /// Rebuilds the whole page state for the object id. It decides DLP or LCD, builds the combo
        /// lists, then restores saved data for the current level or reads the device and creates
        /// that level's data. _isInitial stays true throughout, so none of the assignments trigger
        /// commands through OnPropertyChanged.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            _isInitial = true;

            base.UpdateShowData(strObjId);

            _pjObjId = strObjId;

            _projectorObject = MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;

            _pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, strObjId) as ProjectorController;

            try
            {
                DebugInfo.GetLocation();
                if (_projectorObject == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
                if (_pjController == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var displayDevice = _projectorObject.ProjectorInfo.DisplayDevice;
            
            // Display device values 0 and 1 take the DLP path, and any other value takes the LCD
            // path.
            if (displayDevice == 0 || displayDevice == 1)
            {
                IsDLP = true;
                IsLCD = false;
            }
            else
            {
                IsDLP = false;
                IsLCD = true;
            }

            // Must run after IsDLP is set, because the list it builds depends on it.
            InitFlexibleCorrectionList();

            if (IsDLP)
            {
                // ModeList exists only on the DLP path, so its text refresh is added here rather
                // than in the constructor.
                UpdateLangText += () =>
                {
                    foreach (var item in ModeList)
                    {
                        item.SetTextByKey();
                    }
                };
                IsSupportUniformityMode = _pjController.IsSupportUniformityMode();
                // Runs after IsSupportUniformityMode is set, because the second mode entry is
                // added only when the mode is supported.
                InitModeList();
                IsSupportFactoryDefault = _pjController.IsSupportFactoryDefault();

                IsSettingDisp = IsSupportUniformityMode || IsSupportFactoryDefault ? true : false;

                // DLP channels start at the top of the range, so the default correction equals
                // UniAdjustmentRangeMax.
                ColorMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;
                ColorMin = _projectorObject.ProjectorInfo.UniAdjustmentRangeMin;
                _defaultCorrectionValue = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;
                _defaultColor = 255;
                Red = _defaultCorrectionValue;
                Green = _defaultCorrectionValue;
                Blue = _defaultCorrectionValue;
            }
            else
            {
                var major = _projectorObject.ProjectorInfo.MajorId;
                var minor = _projectorObject.ProjectorInfo.MinorId;
                var ext = _projectorObject.ProjectorInfo.ExtId;
                _maxLevel = _projectorObject.ProjectorInfo.UniAdjustmentLevel;
                _correctionMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;

                // The level list is built once per instance; later calls keep the existing list.
                if (AdjustmentLevelList == null || AdjustmentLevelList.Count == 0)
                {
                    var comboboxItems = new ObservableCollection<ComboBoxDataItem>();
                    // Seven levels carry values 100 down to 5, and five levels carry values 90
                    // down to 0. SetTestPatternByAdjustmentLevel turns the selected Value into a
                    // test pattern name.
                    if (_maxLevel == 7)
                    {
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel1_100", Value = 100 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel2_90", Value = 90 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel3_70", Value = 70 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel4_50", Value = 50 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel5_30", Value = 30 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel6_10", Value = 10 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel7_5", Value = 5 });
                    }
                    else
                    {
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel1_90", Value = 90 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel2_50", Value = 50 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel3_30", Value = 30 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel4_10", Value = 10 });
                        comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_AdjustLevel5_0", Value = 0 });
                    }
                    AdjustmentLevelList = comboboxItems;
                }

                // LCD channels centre on 0. For example, Red 0 maps to 255 − 255·max/(2·max) =
                // 127.5, which truncates to 127, so the default colour byte matches.
                _defaultCorrectionValue = 0;
                _defaultColor = 127;
                Red = _defaultCorrectionValue;
                Green = _defaultCorrectionValue;
                Blue = _defaultCorrectionValue;
            }

            // Saved data for the current level means restore it; no saved data means read the
            // state from the controller and create a new history entry.
            if(_projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex] != null)
            {
                m_uniformityAdjustData = (UniformityAdjustData)
                    _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList[0];

                // Stored data without the flag is treated as needing to be sent. Data created in
                // this class starts with the flag set to false.
                if (m_uniformityAdjustData.RequiresSending == null)
                {
                    m_uniformityAdjustData.RequiresSending = true;
                }

                FlexibleCorrectionIdx = m_uniformityAdjustData.FlexibleCorrection;
                ModeIdx = m_uniformityAdjustData.FlexibleCorrectionMode;
                // Mode commands become active here only on DLP with mode support and correction
                // not off, the same condition used when reading from the device.
                if (IsDLP && IsSupportUniformityMode && FlexibleCorrectionIdx != 0)
                {
                    _isModeIdxEffective = true;
                }
                IsShowCursor = m_uniformityAdjustData.IsShowCursor;
                // Under _isInitial this assignment does not fire the level-change handler, so the
                // stored list is not reloaded a second time.
                AdjustmentLevelIdx = _projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex;
                IsTestPatternDisp = m_uniformityAdjustData.IsTestPatternDisp;

                UniformityList = new ObservableCollection<UniformityModel>();
                foreach (var item in m_uniformityAdjustData.UniformityList)
                {
                    var model = ConvertDataModelToModel(item);
                    UniformityList.Add(model);
                }
                // LCD slider limits depend on the level just restored.
                if (IsLCD)
                {
                    SetColorRangeByAdjustmentLevel();
                }

                // Replays the restored correction and the inverted mode to the device, for example
                // ModeIdx 0 is sent as 1.
                if (m_uniformityAdjustData.RequiresSending == true)
                {
                    _pjController.SetUniformityFlexbleCorrection(FlexibleCorrectionIdx);
                    if (IsDLP && IsSupportUniformityMode)
                    {
                        var val = ModeIdx == 0 ? 1 : 0;
                        _pjController.SetUniformityMode(val);
                    }
                }
            }
            else
            {
                if (IsDLP)
                {
                    var flexibleCorrection = _pjController.GetUniformityFlexbleCorrection();
                    if (flexibleCorrection != null)
                    {
                        // On DLP the device index is used directly as the list index.
                        FlexibleCorrectionIdx = ((IIAPjCmdValueSet)flexibleCorrection).valueIdx;
                    }
                    if (IsSupportUniformityMode && FlexibleCorrectionIdx != 0)
                    {
                        var mode = _pjController.GetUniformityMode();
                        if (mode != null)
                        {
                            // The device value is inverted into the list index: 0 becomes ModeIdx
                            // 1, and any other value becomes 0.
                            ModeIdx = ((IIAPjCmdValueSet)mode).valueIdx == 0 ? 1 : 0;
                            _isModeIdxEffective = true;
                        }
                    }
                    else
                    {
                        // Without mode support, or with correction off, the first mode entry is
                        // shown.
                        ModeIdx = 0;
                    }
                }
                else
                {
                    var fc = _pjController.GetUniformityFlexbleCorrection();
                    if (fc != null)
                    {
                        // On LCD a device index of 2 is shown as 0 (the first entry), and other
                        // indices such as 1 pass through unchanged.
                        FlexibleCorrectionIdx = ((IIAPjCmdValueSet)fc).valueIdx == 2 ? 0 : ((IIAPjCmdValueSet)fc).valueIdx;
                    }
                    SetColorRangeByAdjustmentLevel();
                }

                // Stores a new history entry for the current level index. RequiresSending is false
                // because these values were just read from the device.
                _projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex = AdjustmentLevelIdx;
                _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex] = new AdjustHistory();
                m_uniformityAdjustData = new UniformityAdjustData
                {
                    RequiresSending = false,
                };
                _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList.Add(m_uniformityAdjustData);

                m_uniformityAdjustData.FlexibleCorrection = FlexibleCorrectionIdx;
                m_uniformityAdjustData.FlexibleCorrectionMode = ModeIdx;
                m_uniformityAdjustData.IsShowCursor = IsShowCursor;

                // Starts the new level with only the Default area and mirrors it into the data
                // list.
                InitializeListData();
            }

            if (FlexibleCorrectionIdx == 0)
            {
                IsAllEnable = false;
            }
            else
            {
                IsAllEnable = true;
            }

            _isInitial = false;
        }

        /// <summary>
        /// ImportPrjEnd is handled only while the page is loaded; each such message reloads the
        /// page through Refresh.
        /// </summary>
        [RelayCommand]
        private void Loaded()
        {
            WeakReferenceMessenger.Default
                .Register<UniformityAdjustViewModel, string, string>(
                    this,
                    MessageToken.ImportPrjEnd,
                    (_, m) => Refresh());
        }

        [RelayCommand]
        private void Unloaded()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }

        /// <summary>
        /// Empties both the UI list and the stored data list, then clears the panel. Unlike
        /// InitializeListData, it adds no Default entry.
        /// </summary>
        [RelayCommand]
        private void Initialize()
        {
            UniformityList = new ObservableCollection<UniformityModel>();
            m_uniformityAdjustData.UniformityList = new List<UniformityDataModel>();

            if(uniformityAdjustPanel != null)
            {
                uniformityAdjustPanel.InitUniformity();
            }
        }

        /// <summary>
        /// Sends the factory-default command. A missing controller is only logged, through a thrown
        /// and caught exception.
        /// </summary>
        [RelayCommand]
        private void SetToFactoryDefault()
        {
            if (_pjController != null)
            {
                _pjController.SetToFactoryDefault();
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Adds a new ellipse area with gradation on and default colours. It is placed first in
        /// both lists and becomes the selected item.
        /// </summary>
        [RelayCommand]
        private void AddCustom()
        {
            // At most 99 areas, counting the Default entry when it is present.
            if (UniformityList.Count == 99)
            {
                return;
            }

            // Numbers are taken from the newest item. With only the Default entry (CountIndex 0,
            // ZIndex −1), the new area gets CountIndex 1 and ZIndex 0; with an empty list it gets
            // 1 and 1.
            var latest = UniformityList.FirstOrDefault();

            var custom = new UniformityModel
            {
                Type = UniformityModelType.Ellipse,
                Guid = Guid.NewGuid().ToString(),
                IsEnable = true,
                IsGradation = true,
                CountIndex = latest == null ? 1: latest.CountIndex + 1,
                ZIndex = latest == null ? 1 : latest.ZIndex + 1,
                R = _defaultCorrectionValue,
                G = _defaultCorrectionValue,
                B = _defaultCorrectionValue,
                ColorR = _defaultColor,
                ColorG = _defaultColor,
                ColorB = _defaultColor,
            };

            UniformityList.Insert(0, custom);

            if(uniformityAdjustPanel != null)
            {
                uniformityAdjustPanel.AddCustomEllipse(custom);
                // Assigning the selection runs the SelectedItem handler, which loads the area's
                // values into the sliders and marks it selected on the panel.
                SelectedItem = UniformityList.FirstOrDefault();

                var dataModel = ConvertModelToDataModel(custom);
                // Inserted at index 0 so the data list keeps the same order as UniformityList.
                m_uniformityAdjustData.UniformityList.Insert(0, dataModel);
            }
        }

        /// <summary>
        /// Hands the selected area to the panel, which applies its enabled state.
        /// </summary>
        [RelayCommand]
        private void ChangeUniformityEnable()
        {
            if(uniformityAdjustPanel != null && SelectedItem != null)
            {
                uniformityAdjustPanel.SetUniformityEnable(SelectedItem);
            }
        }

        [RelayCommand]
        private void ChangeUniformityGradation()
        {
            if (uniformityAdjustPanel != null && SelectedItem != null)
            {
                // The flag is flipped before the panel call so GradationBlend sees the new value.
                var change = !SelectedItem.IsGradation;
                SelectedItem.IsGradation = change;

                uniformityAdjustPanel.GradationBlend(SelectedItem);
            }
        }

        /// <summary>
        /// Removes the selected area from the panel, the UI list and the data list, and moves the
        /// selection to a neighbour.
        /// </summary>
        [RelayCommand]
        private void DeleteUniformity()
        {
            if(uniformityAdjustPanel != null && SelectedItem != null)
            {
                var deleteGuid = SelectedItem.Guid;
                uniformityAdjustPanel.DeleteUniformity(deleteGuid);

                var index = UniformityList.IndexOf(SelectedItem);
                // The selection stays at the same index, or moves back one when the last item was
                // removed. For example, with three items, deleting index 2 selects index 1, while
                // deleting index 0 selects the former index 1, now at index 0.
                var isLast = index == UniformityList.Count - 1;
                UniformityList.Remove(SelectedItem);

                if(UniformityList.Count != 0)
                {
                    if (isLast)
                    {
                        index = index - 1;
                    }
                    SelectedItem = UniformityList[index];
                }

                // The data model is matched by Guid rather than by index, so its position in the
                // data list does not matter.
                var uniformityData = m_uniformityAdjustData.UniformityList.Find(n => n.guid == deleteGuid);
                if(uniformityData != null)
                {
                    m_uniformityAdjustData.UniformityList.Remove(uniformityData);
                }
            }
        }

        [RelayCommand]
        private void ResetColor()
        {
            // Suppresses the per-channel handlers and interlock, so the selected area gets a
            // single combined update below.
            _isInitial = true;
            Red = _defaultCorrectionValue;
            Green = _defaultCorrectionValue;
            Blue = _defaultCorrectionValue;
            _isInitial = false;
            
            SetColorToSelectedCustom();
        }

        /// <summary>
        /// Central dispatcher: each case pushes a user change to the panel and controller and
        /// records it in the current level's data.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Programmatic assignments stop here, which also keeps the handlers below from
            // recursing into each other.
            if (_isInitial) return;

            try
            {
                DebugInfo.GetLocation();
                if (_projectorObject == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
                if (_pjController == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            switch (e.PropertyName)
            {
                case "IsShowCursor":
                    if (uniformityAdjustPanel != null)
                    {
                        uniformityAdjustPanel.ChangeCursorDisp(IsShowCursor);
                    }
                    // DLP keeps the cursor setting in the current level only. LCD writes it into
                    // every existing level entry from 0 to _maxLevel − 1, so all levels share it.
                    if (IsDLP)
                    {
                        m_uniformityAdjustData.IsShowCursor = IsShowCursor;
                    }
                    else
                    {
                        for (var i = 0; i < _maxLevel; i++)
                        {
                            if (_projectorObject.AdjustInfo.UniHistoryList[i] != null)
                            {
                                ((UniformityAdjustData)(_projectorObject.AdjustInfo.UniHistoryList[i].AdjustDataList[0])).IsShowCursor = IsShowCursor;
                            }
                        }
                    }
                    break;
                case "SelectedItem":
                    // No selection: the channel editors are disabled and reset, and the stored
                    // selection is cleared.
                    if (SelectedItem == null)
                    {
                        _isInitial = true;
                        IsCorrectionEnabled = false;
                        Red = _defaultCorrectionValue;
                        Green = _defaultCorrectionValue;
                        Blue = _defaultCorrectionValue;
                        _isInitial = false;

                        m_uniformityAdjustData.SelectedGuid = "";
                        break;
                    }
                    
                    // The "Default" area cannot take a correction, so its sliders are disabled and
                    // show the default values.
                    if (SelectedItem.Guid != "Default")
                    {
                        _isInitial = true;
                        IsCorrectionEnabled = true;
                        Red = SelectedItem.R;
                        Green = SelectedItem.G;
                        Blue = SelectedItem.B;
                        _isInitial = false;
                    }
                    else
                    {
                        _isInitial = true;
                        IsCorrectionEnabled = false;
                        Red = _defaultCorrectionValue;
                        Green = _defaultCorrectionValue;
                        Blue = _defaultCorrectionValue;
                        _isInitial = false;

                    }
                    if (uniformityAdjustPanel != null)
                    {
                        uniformityAdjustPanel.SetCustomSelected(SelectedItem);
                    }
                    // Stored so the selection can be restored after a level change.
                    m_uniformityAdjustData.SelectedGuid = SelectedItem.Guid;
                    break;
                case "Red":
                    // The copies are made under _isInitial so that setting Green and Blue does not
                    // rerun their own cases.
                    if (Interlocked)
                    {
                        _isInitial = true;
                        Green = Red;
                        Blue = Red;
                        _isInitial = false;
                    }
                    // Colour is pushed unless ColorChanging is set; the same rule holds for Green
                    // and Blue below.
                    if (!_colorChanging)
                    {
                        SetColorToSelectedCustom();
                    }
                    break;
                case "Green":
                    if (Interlocked)
                    {
                        _isInitial = true;
                        Red = Green;
                        Blue = Green;
                        _isInitial = false;
                    }
                    if (!_colorChanging)
                    {
                        SetColorToSelectedCustom();
                    }
                    break;
                case "Blue":
                    if (Interlocked)
                    {
                        _isInitial = true;
                        Red = Blue;
                        Green = Blue;
                        _isInitial = false;
                    }
                    if (!_colorChanging)
                    {
                        SetColorToSelectedCustom();
                    }
                    break;
                case "Interlocked":
                    // Reruns the Red case, so turning the interlock on sets Green and Blue to Red,
                    // and the colour is pushed in either direction.
                    OnPropertyChanged(new PropertyChangedEventArgs("Red"));
                    break;
                case "FlexibleCorrectionIdx":
                    // −1 means no combo selection; that value and out-of-range indices are
                    // ignored.
                    if (FlexibleCorrectionIdx == -1 || FlexibleCorrectionIdx >= FlexibleCorrectionList.Count) return;
                    _pjController.SetUniformityFlexbleCorrection(FlexibleCorrectionIdx);
                    IsAllEnable = FlexibleCorrectionIdx > 0 ? true : false;

                    if (uniformityAdjustPanel != null)
                    {
                        uniformityAdjustPanel.SetUniformityOnOff(IsAllEnable);
                    }

                    // The first time correction is turned on with mode support, the current mode
                    // is read from the device; after that, ModeIdx changes are sent.
                    if (IsSupportUniformityMode && FlexibleCorrectionIdx != 0 && !_isModeIdxEffective)
                    {
                        var mode = _pjController.GetUniformityMode();
                        if (mode != null)
                        {
                            ModeIdx = ((IIAPjCmdValueSet)mode).valueIdx == 0 ? 1 : 0;
                            _isModeIdxEffective = true;
                        }
                    }

                    m_uniformityAdjustData.FlexibleCorrection = FlexibleCorrectionIdx;
                    break;
                case "ModeIdx":
                    // Index 1 is valid only when ModeList holds the second entry, that is, when
                    // the mode is supported.
                    if (ModeIdx == -1 || ModeIdx >= ModeList.Count) return;
                    if (uniformityAdjustPanel != null)
                    {
                        uniformityAdjustPanel.FlexibleCorrectionMode = ModeIdx;
                        uniformityAdjustPanel.BlendColors();
                    }

                    // The panel always reblends, but the device receives the inverted index only
                    // once the mode has been read or restored.
                    if (_isModeIdxEffective)
                    {
                        var val = ModeIdx == 0 ? 1 : 0;
                        _pjController.SetUniformityMode(val);
                    }

                    m_uniformityAdjustData.FlexibleCorrectionMode = ModeIdx;
                    break;
                case "AdjustmentLevelIdx":
                    // Limits are set and channels cleared under _isInitial, so nothing is pushed
                    // to the selected area.
                    _isInitial = true;
                    SetColorRangeByAdjustmentLevel();
                    Red = 0;
                    Green = 0;
                    Blue = 0;
                    _isInitial = false;
                    
                    // The chosen level becomes the stored current index, and the level's history
                    // is loaded or created.
                    _projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex = AdjustmentLevelIdx;
                    if (_projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex] != null)
                    {
                        m_uniformityAdjustData = (UniformityAdjustData)
                            _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList[0];

                        if (m_uniformityAdjustData.RequiresSending == null)
                        {
                            m_uniformityAdjustData.RequiresSending = true;
                        }

                        // The list rebuild is done under _isInitial so it triggers no handlers.
                        _isInitial = true;

                        UniformityList = new ObservableCollection<UniformityModel>();
                        foreach (var item in m_uniformityAdjustData.UniformityList)
                        {
                            var model = ConvertDataModelToModel(item);
                            UniformityList.Add(model);
                        }

                        _isInitial = false;
                    } 
                    else
                    {
                        _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex] = new AdjustHistory();

                        m_uniformityAdjustData = new UniformityAdjustData
                        {
                            RequiresSending = false,
                        };

                        // A new level inherits the current correction, cursor and test pattern
                        // settings.
                        m_uniformityAdjustData.FlexibleCorrection = FlexibleCorrectionIdx;
                        m_uniformityAdjustData.IsShowCursor = IsShowCursor;
                        m_uniformityAdjustData.IsTestPatternDisp = IsTestPatternDisp;

                        _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList.Add(m_uniformityAdjustData);

                        InitializeListData();
                    }

                    if (uniformityAdjustPanel != null)
                    {
                        // The panel works with 1-based levels.
                        var level = AdjustmentLevelIdx + 1;
                        uniformityAdjustPanel.ChangeAdjustmentLevel(level);
                        // Reapplies the level's saved selection, so its sliders and panel
                        // highlight come back.
                        if (!string.IsNullOrEmpty(m_uniformityAdjustData.SelectedGuid)) 
                        {
                            UniformitySelectedChange(m_uniformityAdjustData.SelectedGuid); 
                        }
                    }

                    // The test pattern follows the level, but only while it is shown.
                    if (IsTestPatternDisp)
                    {
                        SetTestPatternByAdjustmentLevel();
                    }
                    break;
                case "IsTestPatternDisp":
                    if (IsTestPatternDisp)
                    {
                        SetTestPatternByAdjustmentLevel();
                    }
                    else
                    {
                        // Turning the pattern off sends "OFF". Storage then follows the same
                        // DLP/LCD rule as the cursor setting.
                        _pjController.SetTestPattern("OFF");
                    }
                    if (IsDLP)
                    {
                        m_uniformityAdjustData.IsTestPatternDisp = IsTestPatternDisp;
                    }
                    else
                    {
                        for (var i = 0; i < _maxLevel; i++)
                        {
                            if (_projectorObject.AdjustInfo.UniHistoryList[i] != null)
                            {
                                ((UniformityAdjustData)(_projectorObject.AdjustInfo.UniHistoryList[i].AdjustDataList[0])).IsTestPatternDisp = IsTestPatternDisp;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the flexible correction choices once; the list index is the value sent to the
        /// controller.
        /// </summary>
        private void InitFlexibleCorrectionList()
        {
            if ((FlexibleCorrectionList != null) && (FlexibleCorrectionList.Count != 0)) return;

            try
            {
                DebugInfo.GetLocation();
                if (_pjController == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var comboboxItems = new ObservableCollection<ComboBoxDataItem>();
            var flexibleCorrectionList = _pjController.GetFlexibleCorrectionList();

            if (IsDLP)
            {
                // On DLP the entry count follows the controller's list. Counts other than 2 or 3
                // leave the combo empty.
                if (flexibleCorrectionList.Count == 2)
                {
                    comboboxItems.Add(new ComboBoxDataItem { TextKey = "GL_OFF" });
                    comboboxItems.Add(new ComboBoxDataItem { TextKey = "GL_ON" });
                }
                else if (flexibleCorrectionList.Count == 3)
                {
                    comboboxItems.Add(new ComboBoxDataItem { TextKey = "GL_OFF" });
                    comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_GeoLinked" });
                    comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_GeoUnlinked" });
                }
            }
            else
            {
                comboboxItems.Add(new ComboBoxDataItem { TextKey = "GL_OFF" });
                comboboxItems.Add(new ComboBoxDataItem { TextKey = "GL_ON" });
            }
            FlexibleCorrectionList = comboboxItems;
        }

        /// <summary>
        /// Built once. The second entry is added only with mode support.
        /// </summary>
        private void InitModeList()
        {
            if ((ModeList != null) && (ModeList.Count != 0)) return;

            var comboboxItems = new ObservableCollection<ComboBoxDataItem>();
            comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_LuminaceChroma"});
            if (IsSupportUniformityMode)
            {
                comboboxItems.Add(new ComboBoxDataItem { TextKey = "O_PJ_Unif_ChromaOnly" });
            }
            ModeList = comboboxItems;
        }

        /// <summary>
        /// Resets the current level to the single non-editable "Default" area, with CountIndex 0
        /// and ZIndex −1, and makes the stored data list match.
        /// </summary>
        private void InitializeListData()
        {
            UniformityList = new ObservableCollection<UniformityModel>
                { new UniformityModel {
                    IsEnable = true,
                    IsGradation = true,
                    Guid = "Default",
                    Type = UniformityModelType.Default,
                    CountIndex = 0,
                    ZIndex = -1,
                }};

            if (m_uniformityAdjustData != null)
            {
                var dataModel = ConvertModelToDataModel(UniformityList[0]);
                m_uniformityAdjustData.UniformityList = new List<UniformityDataModel>() { dataModel };
            }
        }

        /// <summary>
        /// Copies the slider values into the selected area, derives its display colour and sends it
        /// to the panel.
        /// </summary>
        public void SetColorToSelectedCustom()
        {
            if(uniformityAdjustPanel != null && SelectedItem != null) 
            {
                int colorR, colorG, colorB;
                if(IsDLP)
                {
                    // DLP maps 0..1023 linearly onto 0..255 with truncation. For example,
                    // 512·255/1023 = 127.6, which gives 127.
                    colorR = (int)(Red * 255d / 1023d);
                    colorG = (int)(Green * 255d / 1023d);
                    colorB = (int)(Blue * 255d / 1023d);
                }
                else
                {
                    // LCD maps −max..+max onto 0..255: +max gives 255, −max gives 0, and 0 gives
                    // 127.
                    colorR = (int)(255d - ((255d * (_correctionMax - Red)) / (_correctionMax * 2)));
                    colorG = (int)(255d - ((255d * (_correctionMax - Green)) / (_correctionMax * 2)));
                    colorB = (int)(255d - ((255d * (_correctionMax - Blue)) / (_correctionMax * 2)));
                }
                SelectedItem.R = Red;
                SelectedItem.G = Green;
                SelectedItem.B = Blue;
                SelectedItem.ColorR = (byte)colorR;
                SelectedItem.ColorG = (byte)colorG;
                SelectedItem.ColorB = (byte)colorB;

                uniformityAdjustPanel.SetCustomColor(SelectedItem);
            }
        }

        /// <summary>
        /// Handles a selection made elsewhere, identified by Guid. An unknown Guid yields null,
        /// which runs the "no selection" branch.
        /// </summary>
        private void UniformitySelectedChange(string guid)
        {
            //If is not the current object, just wait
            if (!Utilities.Utilities.IsCurrentObject(this.ObjectId)) { return; }

            var newItem = UniformityList.FirstOrDefault(x => x.Guid == guid);
            if (SelectedItem != newItem)
            {
                SelectedItem = newItem;
            }
            else
            {
                //if it is same object, OnPropertyChanged manually
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Flattens a UI model into the stored form, splitting each Rect into left, top, width and
        /// height, and storing the enum as an int. ConvertDataModelToModel reverses it field for
        /// field.
        /// </summary>
        private UniformityDataModel ConvertModelToDataModel(UniformityModel uniformityModel)
        {
            return new UniformityDataModel
            {
                isEnable = uniformityModel.IsEnable,
                guid = uniformityModel.Guid,
                type = (int)uniformityModel.Type,
                countIndex = uniformityModel.CountIndex,
                zIndex = uniformityModel.ZIndex,
                isGradation = uniformityModel.IsGradation,
                gradationValue = uniformityModel.GradationValue,
                c_left = uniformityModel.CenterRect.Left,
                c_top = uniformityModel.CenterRect.Top,
                c_width = uniformityModel.CenterRect.Width,
                c_height = uniformityModel.CenterRect.Height,
                g_left = uniformityModel.GradationRect.Left,
                g_top = uniformityModel.GradationRect.Top,
                g_width = uniformityModel.GradationRect.Width,
                g_height = uniformityModel.GradationRect.Height,
                r = uniformityModel.R,
                g = uniformityModel.G,
                b = uniformityModel.B,
                colorR = uniformityModel.ColorR,
                colorG = uniformityModel.ColorG,
                colorB = uniformityModel.ColorB,
            };
        }

        private UniformityModel ConvertDataModelToModel(UniformityDataModel uniformityDataModel)
        {
            return new UniformityModel
            {
                IsEnable = uniformityDataModel.isEnable,
                Guid = uniformityDataModel.guid,
                Type = (UniformityModelType)uniformityDataModel.type,
                CountIndex = uniformityDataModel.countIndex,
                ZIndex = uniformityDataModel.zIndex,
                IsGradation = uniformityDataModel.isGradation,
                GradationValue = uniformityDataModel.gradationValue,
                CenterRect = new System.Windows.Rect(
                    uniformityDataModel.c_left,
                    uniformityDataModel.c_top,
                    uniformityDataModel.c_width,
                    uniformityDataModel.c_height
                    ),
                GradationRect = new System.Windows.Rect(
                    uniformityDataModel.g_left,
                    uniformityDataModel.g_top,
                    uniformityDataModel.g_width,
                    uniformityDataModel.g_height
                    ),
                R = uniformityDataModel.r,
                G = uniformityDataModel.g,
                B = uniformityDataModel.b,
                ColorR = uniformityDataModel.colorR,
                ColorG = uniformityDataModel.colorG,
                ColorB = uniformityDataModel.colorB,
            };
        }

        /// <summary>
        /// Copies the selected area's editable values into its stored data model, found by Guid.
        /// Guid, type and ordering fields are left unchanged; a missing match is only logged.
        /// </summary>
        private void UpdateCurrentDataModel()
        {
            if (SelectedItem == null) return;

            var currentGuid = SelectedItem.Guid;
            var dataModel = m_uniformityAdjustData.UniformityList.Find(n => n.guid == currentGuid);
            if (dataModel != null)
            {
                dataModel.isEnable = SelectedItem.IsEnable;
                dataModel.isGradation = SelectedItem.IsGradation;
                dataModel.gradationValue = SelectedItem.GradationValue;
                dataModel.c_left = SelectedItem.CenterRect.Left;
                dataModel.c_top = SelectedItem.CenterRect.Top;
                dataModel.c_width = SelectedItem.CenterRect.Width;
                dataModel.c_height = SelectedItem.CenterRect.Height;
                dataModel.g_left = SelectedItem.GradationRect.Left;
                dataModel.g_top = SelectedItem.GradationRect.Top;
                dataModel.g_width = SelectedItem.GradationRect.Width;
                dataModel.g_height = SelectedItem.GradationRect.Height;
                dataModel.r = SelectedItem.R;
                dataModel.g = SelectedItem.G;
                dataModel.b = SelectedItem.B;
                dataModel.colorR = SelectedItem.ColorR;
                dataModel.colorG = SelectedItem.ColorG;
                dataModel.colorB = SelectedItem.ColorB;
            } else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("dataModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Sets LCD slider limits for the 1-based level. For example, AdjustmentLevelIdx 0 with
        /// seven levels gives level 1, so ColorMax is 0 and ColorMin is UniAdjustmentRangeMin.
        /// </summary>
        private void SetColorRangeByAdjustmentLevel()
        {
            try
            {
                DebugInfo.GetLocation();
                if (_projectorObject == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var level = AdjustmentLevelIdx + 1;

            // Seven levels cap the top at 0 for level 1 and the bottom at 0 for level 7. Five
            // levels cap the bottom at 0 for level 5. All other levels use the full device range.
            if (_maxLevel == 7)
            {
                if (level == 1)
                {
                    ColorMax = 0;
                    ColorMin = _projectorObject.ProjectorInfo.UniAdjustmentRangeMin;
                }
                else if (level == 7)
                {
                    ColorMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;
                    ColorMin = 0;
                }
                else
                {
                    ColorMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;
                    ColorMin = _projectorObject.ProjectorInfo.UniAdjustmentRangeMin;
                }
            }
            else
            {
                if (level == 5)
                {
                    ColorMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;
                    ColorMin = 0;
                }
                else
                {
                    ColorMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;
                    ColorMin = _projectorObject.ProjectorInfo.UniAdjustmentRangeMin;
                }
            }
        }

        /// <summary>
        /// Converts the selected level's Value into a test pattern name and sends it.
        /// </summary>
        private void SetTestPatternByAdjustmentLevel()
        {
            try
            {
                DebugInfo.GetLocation();
                if (_pjController == null) throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // On DLP the level list is empty, so this check returns without sending anything.
            if (AdjustmentLevelIdx < 0 || AdjustmentLevelIdx >= AdjustmentLevelList.Count) return;
            var target = (int)AdjustmentLevelList[AdjustmentLevelIdx].Value;
            string pattern;
            // 100 gives "White", 0 gives "Black", and any other value such as 70 gives "70%
            // brightness".
            if (target == 100)
            {
                pattern = "White";
            }
            else if (target == 0)
            {
                pattern = "Black";
            } else
            {
                pattern = $"{target}% brightness";
            }

            _pjController.SetTestPattern(pattern);
        }

        /// <summary>
        /// Reloads the page inside a progress dialog, then resends the level to the panel: 0 for
        /// DLP, and the 1-based level for LCD.
        /// </summary>
        private void Refresh()
        {
            ProgressBarWindow.ShowDialog(null, work: () =>
            {
                UpdateShowData(_pjObjId);
            }, completeWork: () =>
            {
                if (uniformityAdjustPanel != null)
                {
                    var level = IsDLP ? 0 : AdjustmentLevelIdx + 1;
                    uniformityAdjustPanel.ChangeAdjustmentLevel(level);
                }
            });
        }
    }
}
