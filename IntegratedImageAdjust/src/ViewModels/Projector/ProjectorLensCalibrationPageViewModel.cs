/*
 * Drives a projector lens calibration page. On construction it fetches, under a progress dialog, a
 * list that pairs calibration-type strings with integer codes for the current ObjectId.
 * CalibrationStart builds a calibration LensCommand. When the custom option is chosen, it converts
 * the selected LensCalibrationCmdType to its string key, looks up the matching integer code in
 * that list and passes it to the projector's lens controller. Results come back through
 * OnLensCalibrationCompleted and are forwarded to UpdateUIValueAction for the view. The custom
 * choice list is rebuilt on language changes while the current selection is kept, and two query
 * methods return -1 when no projector controller is found.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using static LorviZa.Controller.LensController;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using LorviZa.Views.Windows;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorLensCalibrationPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// 结果更新UI的Action
        /// </summary>
        public Action<LensCalibrationResult> UpdateUIValueAction;

        #region [Public Property]
        /// <summary>
        /// When true, CalibrationStart skips the custom lookup and does not set lLensCalibration;
        /// when false, CustomSelectValue decides the code.
        /// </summary>
        [ObservableProperty]
        private bool _isAllChecked = true;

        [ObservableProperty]
        private bool _isCustomChecked;

        [ObservableProperty]
        private bool _isAllTypeEnable = true;

        [ObservableProperty]
        private bool _isCustomTypeEnable = true;

        /// <summary>
        /// Read with .Value in CalibrationStart whenever IsAllChecked is false, so it needs a value
        /// by then; Loaded fills it from the first enabled item if it is still null.
        /// </summary>
        [ObservableProperty]
        private LensCalibrationCmdType? _customSelectValue;

        /// <summary>
        /// Each entry pairs a calibration type with localized display text; NeedUpdateLangText
        /// rebuilds the same six entries in the same order, so the two lists must change together.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<LensCalibrationCustomModel> _customItemSource = [
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.Shift,
                        CustomValue= LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_Shift"),
                    },
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.Zoom,
                        CustomValue= LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_Zoom"),
                    },
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.Focus,
                        CustomValue= LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_Focus"),
                    },
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.ShiftZoom,
                        CustomValue= LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_ShiftZoom"),
                    },
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.ShiftFocus,
                        CustomValue= LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_ShiftFocus"),
                    },
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.ZoomFocus,
                        CustomValue= LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_ZoomFocus"),
                    }
        ];


        /// <summary>
        /// Filled in the constructor from GetLensCalibrationType; its keys are matched against
        /// LensCalibrationCmdTypeToString output and the paired values become lLensCalibration.
        /// </summary>
        public List<KeyValuePair<string, int>> lensCalibrationCmdList = [];


        private LensAdjustViewModel lensAdjustViewModel = new ();
        #endregion

        public ProjectorLensCalibrationPageViewModel() : base()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                // ObjectId comes from the base class, so the list belongs to the device that id
                // identifies when the page is constructed.
                lensCalibrationCmdList = Utilities.Utilities.GetLensCalibrationType(ObjectId);
            });
        }

        private void OnLensCalibrationCompleted(object obj)
        {
            // A direct cast, so an argument of any other type throws InvalidCastException instead
            // of being ignored.
            var lensCalibrationResult = (LensCalibrationResult)obj;
            UpdateUIValueAction?.Invoke(lensCalibrationResult);
        }


        #region [实现父类]
        [RelayCommand]
        public void CalibrationStart()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);

                // The command type is always Calibration; only lLensCalibration varies with the
                // chosen option.
                var lensCommand = new LensCommand();
                lensCommand.commandType = LensCommandType.Calibration;
                if (!IsAllChecked)
                {
                    if(lensCalibrationCmdList!=null)
                    {
                        // FirstOrDefault returns a default pair when no key matches, so the code
                        // is then 0. Example: a CustomSelectValue of ShiftZoom gives the key
                        // "SHIFT/ZOOM", and the integer paired with that key becomes the command
                        // code.
                        var lenCalibrationCmd = lensCalibrationCmdList.FirstOrDefault(x=>x.Key.Equals(LensCalibrationCmdTypeToString(CustomSelectValue.Value))).Value;
                        lensCommand.lLensCalibration = lenCalibrationCmd;
                    }
                    
                }

                // With no controller for ObjectId, nothing is sent and OnLensCalibrationCompleted
                // is never called.
                if (pjController != null)
                {
                    // Results arrive through OnLensCalibrationCompleted, possibly more than once,
                    // so the dialog does not wait for calibration to finish.
                    pjController.LensController.SendCalibrationCmd(lensCommand.lLensCalibration, OnLensCalibrationCompleted);
                }
            });
        }

        [RelayCommand]
        public void Loaded()
        {
            if (CustomSelectValue == null)
            {
                // Picks the type of the first item whose IsComCustomItemEnable is true; an
                // existing selection is kept on later loads.
                CustomSelectValue = CustomItemSource.FirstOrDefault(x => x.IsComCustomItemEnable).SelectCalibrationType;
            }
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // Captured before Clear, because emptying the bound collection can drop the selection
            // held by the view.
            var tempSelectValue = CustomSelectValue;

            CustomItemSource.Clear();
            // Adds the entries in the same types and order as the field initializer; only
            // CustomValue changes, taking the text of the current language.
            CustomItemSource.Add(
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.Shift,
                        CustomValue = LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_Shift"),
                    });
            CustomItemSource.Add(
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.Zoom,
                        CustomValue = LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_Zoom"),
                    });
            CustomItemSource.Add(
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.Focus,
                        CustomValue = LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_Focus"),
                    });
            CustomItemSource.Add(
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.ShiftZoom,
                        CustomValue = LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_ShiftZoom"),
                    });
            CustomItemSource.Add(
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.ShiftFocus,
                        CustomValue = LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_ShiftFocus"),
                    }); 
            CustomItemSource.Add(
                    new()
                    {
                        SelectCalibrationType = LensCalibrationCmdType.ZoomFocus,
                        CustomValue = LanguageUtils.GetLanguageText("O_PJ_L_LensCalib_ZoomFocus"),
                    });

            //修复国际化切换后自定义的选项还原为默认选项
            CustomSelectValue = tempSelectValue;
        }
        #endregion
        #region [Private Method]





        /// <summary>
        /// Produces the key strings used in lensCalibrationCmdList. The text must match those keys
        /// exactly, including the order inside combined names: for example, ZoomFocus maps to
        /// "FOCUS/ZOOM", not "ZOOM/FOCUS". Any type without a case returns string.Empty.
        /// </summary>
        private string LensCalibrationCmdTypeToString(LensCalibrationCmdType type)
        {
            var typeString = string.Empty;
            switch(type)
            {
                case LensCalibrationCmdType.All:
                    typeString = "ALL";
                    break;
                case LensCalibrationCmdType.Shift:
                    typeString = "SHIFT";
                    break;
                case LensCalibrationCmdType.Focus:
                    typeString = "FOCUS";
                    break;
                case LensCalibrationCmdType.Zoom:
                    typeString = "ZOOM";
                    break;
                case LensCalibrationCmdType.ShiftFocus:
                    typeString = "SHIFT/FOCUS";
                    break;
                case LensCalibrationCmdType.ShiftZoom:
                    typeString = "SHIFT/ZOOM";
                    break;
                case LensCalibrationCmdType.ZoomFocus:
                    typeString = "FOCUS/ZOOM";
                    break;
            }
            return typeString;
        }

        #endregion

        #region [Public Method]


        /// <summary>
        /// Gets the display device.
        /// </summary>
        /// <returns>int.</returns>
        /// Response:
        /// 1. Device: 0:an LCD panel, 1:a DMD unit, 2:4KDL
        /// DLP1.41：0；DLP1.49：1；DLP2.02：2；LCD：0；EDP001：0；EDP002：1；EDP004：2；EDP009：0 
        public int GetDisplayDevice()
        {
            var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
            // -1 stands for both a missing controller and a missing device, so a caller cannot
            // tell the two cases apart from the return value.
            if (pjController == null)
            {
                return -1;
            }

            if (pjController.iiaPjDevice == null)
            {
                return -1;
            }

            return pjController.iiaPjDevice.RmiaModelInfo.DisplayDevice;
        }
        public int GetZoomMode()
        {
            var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
            if (pjController == null)
            {
                return -1;
            }
            // Otherwise the lens controller's zoom mode is returned unchanged; -1 in this method
            // only means no controller was found.
            return pjController.LensController.GetZoomMode();
        }
        #endregion
    }
}
