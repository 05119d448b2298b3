/*
 * Code-behind for a WPF lens adjustment page. It turns joystick moves, slider-style move events
 * and arrow-button presses into lens commands on its view model. Arrow presses share one
 * MoveInformation object and start a 100 ms repeat timer that raises the gear while the left mouse
 * button stays down. The calibration button asks a ProjectorLensCalibrationPage's view model for
 * the display device, zoom mode and command list. From these it either starts calibration at once
 * or opens that page as a dialog. Focus and hover handlers set view model flags that gate one
 * another through IsInputChange.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using LorviZa.ViewModels;
using LorviZa.Views.Pages.Projector;
namespace LorviZa.Views.Pages
{
    /// <summary>
    /// LensAdjust.xaml 的交互逻辑
    /// </summary>
    public partial class LensAdjust : Page
    {
        #region 变量定义
        /// <summary>
        /// Written only by SetProjectId; the constructor fills it from the floating window's
        /// ShowDeviceId when that is non-empty.
        /// </summary>
        private string _projectId;
        LensAdjustViewModel lensAdjustViewModel;
        /// <summary>
        /// Single instance reused by every arrow button. Each press overwrites Direction and
        /// IsButton, and the repeat timer's closure keeps changing Gear on this same object.
        /// </summary>
        private MoveInformation moveInformation = new MoveInformation();

        LensCalibrationType lensAllCustomType; // All/Custom

        /// <summary>
        /// Created once in the constructor. Its view model is queried on every calibration click,
        /// and the same page is passed to the dialog helper.
        /// </summary>
        ProjectorLensCalibrationPage lensCalibrationPage;

        /// <summary>
        /// 长按按住计时器
        /// </summary>
        long longPressTimerCount = 0;

        /// <summary>
        /// 当前长按计时器
        /// </summary>
        DispatcherTimer pressTimer;

        #endregion

        #region DependencyProperty
        #endregion

        #region 属性定义
        #endregion


        #region 构造函数和静态构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public LensAdjust()
        {
            //绑定ViewModel
            lensAdjustViewModel = new LensAdjustViewModel();
            // DataContext is assigned before InitializeComponent, so bindings declared in XAML
            // find the view model when the page is loaded.
            this.DataContext = lensAdjustViewModel;

            InitializeComponent();

            // 从界面传的参数初始化ProjectId
            var rightVM = App.GetService<RightFloatingWindowViewModel>();
            // If the service is absent or ShowDeviceId is empty, neither the field nor the view
            // model's ProjectId is set.
            var projectId = string.Empty;
            if (rightVM != null)
            {
                projectId = rightVM.ShowDeviceId;
                if (!string.IsNullOrEmpty(projectId))
                {
                    SetProjectId(projectId);
                    lensAdjustViewModel.ProjectId = projectId;
                }
            }

            //CalibrationPage初始化读取镜头缩放角度
            lensCalibrationPage = new ProjectorLensCalibrationPage();

            // Must come after lensCalibrationPage is created, because SetCalibrationUIInfo reads
            // its view model.
            SetCalibrationUIInfo();
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Stores the id only; unlike the constructor, it does not also copy it to the view model's
        /// ProjectId.
        /// </summary>
        public void SetProjectId(string projectId)
        {
            this._projectId = projectId;
        }

        #endregion

        #region 重载
        #endregion

        #region 事件

        /// <summary>
        /// 镜头摇杆移动信息处理
        /// </summary>
        private void lensWheelAll_MoveInfoHandler(object sender, MoveInformation e)
        {
            // Joystick input is flagged as joystick and not button. Clearing IsInputChange also
            // disables the calibration and home hover handlers until an input box gains focus
            // again.
            e.IsButton = false;
            e.IsJoystick = true;
            lensAdjustViewModel.IsInputChange = false;
            lensAdjustViewModel.CrossShiftAdjustCommand.Execute(e);
        }
        /// <summary>
        /// Zoom, focus and periphery focus events follow the joystick pattern with IsJoystick
        /// false. They differ only in which view model command receives the event.
        /// </summary>
        private void lens_ZoomMovesInfo(object sender, MoveInformation e)
        {
            e.IsButton = false;
            e.IsJoystick = false;
            lensAdjustViewModel.IsInputChange = false;
            lensAdjustViewModel.HorizontalZoomAdjustCommand.Execute(e);
        }
        private void lens_FocusMovesInfo(object sender, MoveInformation e)
        {
            e.IsButton = false;
            e.IsJoystick = false;
            lensAdjustViewModel.IsInputChange = false;
            lensAdjustViewModel.HorizontalFocusAdjustCommand.Execute(e);
        }
        private void lens_PerypheryFocusMovesInfo(object sender, MoveInformation e)
        {
            e.IsButton = false;
            e.IsJoystick = false;
            lensAdjustViewModel.IsInputChange = false;
            lensAdjustViewModel.HorizontalPeripheryFocusAdjustCommand.Execute(e);
        }

        /// <summary>
        /// CalibrationButton
        /// </summary>
        private void btnCalibration_Click(object sender, RoutedEventArgs e)
        {
            // A result of -1 ends the handler before the calibration flags at the end are touched.
            int displayDevice = lensCalibrationPage._vm.GetDisplayDevice();
            if (displayDevice == -1) { return; }

            // Only device 0 consults the zoom mode. Any other non-negative device value goes
            // straight to DoCalibration.
            if (displayDevice == 0)
            {
                int zoomMode = lensCalibrationPage._vm.GetZoomMode();
                if (zoomMode == -1) { return; }

                // Zoom mode 0 uses the command list. Any other non-negative mode forces the All
                // type and starts calibration with no dialog.
                if (zoomMode == 0)
                {
                    DoCalibration();
                }
                else
                {
                    lensCalibrationPage._vm.IsAllChecked = true;
                    lensCalibrationPage._vm.IsAllTypeEnable = true;
                    lensCalibrationPage._vm.IsCustomChecked = false;
                    lensCalibrationPage._vm.IsCustomTypeEnable = false;

                    lensCalibrationPage._vm.CalibrationStart();
                }
            }
            else
            {
                DoCalibration();
            }

            // Reached after every branch that does not return early, including the dialog branch.
            lensAdjustViewModel.isCalibrationLeaved = true;
            lensAdjustViewModel.isCalibration = false;
        }

        /// <summary>
        /// One command configures All or Custom and starts calibration directly. Several commands
        /// enable the matching custom items and show the calibration dialog. A null or empty list
        /// does nothing.
        /// </summary>
        private void DoCalibration()
        {
            if (lensCalibrationPage._vm.lensCalibrationCmdList != null)
            {
                if (lensCalibrationPage._vm.lensCalibrationCmdList.Count() == 1)
                {
                    // The key is first mapped to an enum name, for example "SHIFT/ZOOM" becomes
                    // "ShiftZoom", and then parsed. An unrecognised key maps to an empty string,
                    // and Enum.Parse throws ArgumentException on that.
                    LensCalibrationCmdType cmdType = (LensCalibrationCmdType)Enum.Parse(typeof(LensCalibrationCmdType), StringConvertLensCalibrationCmdType(lensCalibrationPage._vm.lensCalibrationCmdList[0].Key));
                    if (cmdType == LensCalibrationCmdType.All)
                    {
                        lensCalibrationPage._vm.IsAllChecked = true;
                        lensCalibrationPage._vm.IsCustomChecked = false;
                        lensCalibrationPage._vm.IsAllTypeEnable = true;
                        lensCalibrationPage._vm.IsCustomTypeEnable = false;
                    }
                    else
                    {
                        lensCalibrationPage._vm.IsAllChecked = false;
                        lensCalibrationPage._vm.IsCustomChecked = true;
                        lensCalibrationPage._vm.IsAllTypeEnable = false;
                        lensCalibrationPage._vm.IsCustomTypeEnable = true;
                        // Preselects the single available custom type so calibration starts with
                        // it.
                        lensCalibrationPage._vm.CustomSelectValue = cmdType;
                    }
                    lensCalibrationPage._vm.CalibrationStart();
                }
                else if (lensCalibrationPage._vm.lensCalibrationCmdList.Count() > 1)
                {

                    // Set when any key equals "ALL", matched case-sensitively. If it is set, the
                    // All/Custom flags are left as they already were.
                    bool isSelectAllType = false;
                    foreach (var item in lensCalibrationPage._vm.lensCalibrationCmdList)
                    {
                        if (item.Key.Equals("ALL"))
                        {
                            isSelectAllType = true;
                        }
                        // Every key, "ALL" included, is parsed and matched against
                        // CustomItemSource, and each match is enabled. Items with no matching key
                        // are not disabled here, so they keep whatever state they had.
                        var customTypeItem = lensCalibrationPage._vm.CustomItemSource.FirstOrDefault(x =>
                        x.SelectCalibrationType == (LensCalibrationCmdType)Enum.Parse(typeof(LensCalibrationCmdType), StringConvertLensCalibrationCmdType(item.Key)));
                        if (customTypeItem != null)
                            customTypeItem.IsComCustomItemEnable = true;
                    }

                    // With no "ALL" key only custom types are offered, so the Custom option is
                    // checked and the All option is disabled.
                    if (!isSelectAllType)
                    {
                        lensCalibrationPage._vm.IsAllChecked = false;
                        lensCalibrationPage._vm.IsCustomChecked = true;
                        lensCalibrationPage._vm.IsAllTypeEnable = false;
                        lensCalibrationPage._vm.IsCustomTypeEnable = true;
                    }

                    // The user picks the type in the dialog; this page does not start calibration
                    // itself in this branch.
                    PopWindowHelper.ShowDialogWindow(lensCalibrationPage);
                }
            }
        }


        /// <summary>
        /// ShiftLeftButton
        /// </summary>
        private void ShiftLeftBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each shift button sets a direction on the shared instance. BtnPressAction then sends
            // the first move and starts the repeat timer.
            moveInformation.Direction = MoveDirections.Left;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.ShiftButton);
        }

        /// <summary>
        /// ShiftRightButton
        /// </summary>
        private void ShiftRightBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Right;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.ShiftButton);
        }

        /// <summary>
        /// ShiftUpButton
        /// </summary>
        private void ShiftUptBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Up;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.ShiftButton);
        }

        /// <summary>
        /// ShiftDownButton
        /// </summary>
        private void ShiftDowntBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Down;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.ShiftButton);
        }


        /// <summary>
        /// ZoomLeftButton
        /// </summary>
        private void ZoomLeftButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Left;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.ZoomButton);
        }

        /// <summary>
        /// ZoomRightButton
        /// </summary>
        private void ZoomRightButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Right;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.ZoomButton);
        }

        /// <summary>
        /// FocusLeftButton
        /// </summary>
        private void FocusLeftButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Left;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.FocusButton);
        }

        /// <summary>
        /// FocusRightButton
        /// </summary>
        private void FocusRightButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Right;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.FocusButton);
        }

        /// <summary>
        /// PeripheryFocusLeftButton
        /// </summary>
        private void PeripheryFocusLeftButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Left;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.PeripheryFocusButton);
        }

        /// <summary>
        /// PeripheryFocusRightButton
        /// </summary>
        private void PeripheryFocusRightButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            moveInformation.Direction = MoveDirections.Right;
            moveInformation.IsButton = true;
            BtnPressAction(moveInformation, LensButtonType.PeripheryFocusButton);
        }

        /// <summary>
        /// Resets the gear step counter and sends the mouse-up command with None. The repeat timer
        /// stops on its own at its next tick, once it sees the button released.
        /// </summary>
        private void PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            longPressTimerCount = 0;
            lensAdjustViewModel.Mouse_Up_AdjustCommand.Execute(LensCommandType.None);
        }

        /// <summary>
        /// 获得焦点
        /// </summary>

        private void InputPosition_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // While an input box has keyboard focus, IsInputChange is true, which lets the
            // calibration and home hover handlers act.
            lensAdjustViewModel.IsInputChange = true;
            lensAdjustViewModel.IsInputLostFocus = false;
        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        private void InputPosition_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            lensAdjustViewModel.IsInputChange = false;
            lensAdjustViewModel.IsInputLostFocus = true;
        }

        #endregion

        #region 非公共方法

        #region  Action调用
        /// <summary>
        /// Acts only while an input box is focused. Leave later clears isCalibration but leaves
        /// isCalibrationLeaved false; only a calibration click sets it back to true.
        /// </summary>
        private void ButtonCalibration_MouseEnter(object sender, MouseEventArgs e)
        {
            if (lensAdjustViewModel.IsInputChange)
            {
                lensAdjustViewModel.isCalibration = true;
                lensAdjustViewModel.isCalibrationLeaved = false;
            }
        }

        private void ButtonCalibration_MouseLeave(object sender, MouseEventArgs e)
        {
            if (lensAdjustViewModel.IsInputChange)
            {
                lensAdjustViewModel.isCalibration = false;
            }
        }

        /// <summary>
        /// Same enter and leave pattern as the calibration button, applied to the home button
        /// flags.
        /// </summary>
        private void ButtonHome_MouseEnter(object sender, MouseEventArgs e)
        {
            if (lensAdjustViewModel.IsInputChange)
            {
                lensAdjustViewModel.isHomeBtn = true;
                lensAdjustViewModel.isHomeLeaved = false;
            }
        }

        private void ButtonHome_MouseLeave(object sender, MouseEventArgs e)
        {
            if (lensAdjustViewModel.IsInputChange)
            {
                lensAdjustViewModel.isHomeBtn = false;
            }
        }
        #endregion

        /// <summary>
        /// 调用Button按下执行方法
        /// </summary>
        /// <param name="moveInformation"></param>
        /// <param name="lensButtonType"></param>
        /// <param name="isOnce"></param>
        private void BtnExecuteActions(MoveInformation moveInformation, LensButtonType lensButtonType, bool isOnce)
        {
            // When isOnce is true, the call is the first move of a press and uses gear 29. Zoom,
            // focus and periphery also set the step counter to 1, but shift leaves it as it is.
            // After a zoom press the ticks give 49, 100, 100 and so on. After a shift press, with
            // the counter at 0 from the last mouse-up, the ticks give 29, 49, 100.
            switch (lensButtonType)
            {
                case LensButtonType.ShiftButton:
                    if (isOnce)
                    {
                        moveInformation.Gear = 29;
                    }
                    // Set again on each call because joystick and slider handlers clear IsButton
                    // on the objects they pass in.
                    moveInformation.IsButton = true;
                    lensAdjustViewModel.CrossShiftAdjustCommand.Execute(moveInformation);
                    break;
                case LensButtonType.ZoomButton:
                    if (isOnce)
                    {
                        moveInformation.Gear = 29;
                        longPressTimerCount = 1;
                    }
                    moveInformation.IsButton = true;
                    lensAdjustViewModel.HorizontalZoomAdjustCommand.Execute(moveInformation);
                    break;
                case LensButtonType.FocusButton:
                    if (isOnce)
                    {
                        moveInformation.Gear = 29;
                        longPressTimerCount = 1;
                    }
                    moveInformation.IsButton = true;
                    lensAdjustViewModel.HorizontalFocusAdjustCommand.Execute(moveInformation);
                    break;
                case LensButtonType.PeripheryFocusButton:
                    if (isOnce)
                    {
                        moveInformation.Gear = 29;
                        longPressTimerCount = 1;
                    }
                    moveInformation.IsButton = true;
                    lensAdjustViewModel.HorizontalPeripheryFocusAdjustCommand.Execute(moveInformation);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 点击按钮触发方法
        /// </summary>
        /// <param name="moveInformation"></param>
        /// <param name="lensButtonType"></param>
        private void BtnPressAction(MoveInformation moveInformation, LensButtonType lensButtonType)
        {
            // Clearing IsInputChange turns off the hover handlers while arrow buttons are in use.
            lensAdjustViewModel.IsInputChange = false;
            BtnExecuteActions(moveInformation, lensButtonType, true);

            // Each press stops the previous press's timer and creates a new one, which otherwise
            // stops itself only on a tick that finds the left button released. While the button
            // stays down, every 100 ms tick sends another move with a larger gear.
            pressTimer?.Stop();
            // Starting the timer before the Tick handler is attached causes no missed tick.
            // DispatcherTimer raises Tick on the UI thread, and that thread is busy running this
            // method.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            pressTimer = timer;
            timer.Start();
            timer.Tick += (s, args) =>
            {
                // The mouse state is polled on each tick, so the repeat stops even when the button
                // is released outside the control that raised the mouse-down.
                if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    longPressTimerCount++;
                    // Clamping at 3 holds the gear at 100 for as long as the press lasts.
                    if (longPressTimerCount > 3)
                    {
                        longPressTimerCount = 3;
                    }
                    switch (longPressTimerCount)
                    {
                        case 1:
                            moveInformation.Gear = 29;
                            break;
                        case 2:
                            moveInformation.Gear = 49;
                            break;
                        case 3:
                            moveInformation.Gear = 100;
                            break;
                        default:
                            break;
                    }
                    BtnExecuteActions(moveInformation, lensButtonType, false);
                }
                else
                {
                    // Resets the counter so the next press starts its gear sequence from the
                    // beginning.
                    longPressTimerCount = 0;
                    (s as DispatcherTimer)?.Stop();
                }
            };
        }

        /// <summary>
        /// 将Calibration命令键转换为LensCalibrationCmdType名称
        /// </summary>
        /// <param name="pairKey"></param>
        /// <returns></returns>
        private string StringConvertLensCalibrationCmdType(string pairKey)
        {
            // Unknown keys fall through and return this empty string. Note that "FOCUS/ZOOM" maps
            // to the reversed name "ZoomFocus".
            string lensCalibratinType = string.Empty;
            switch (pairKey)
            {
                case "ALL":
                    lensCalibratinType = "All";
                    break;
                case "SHIFT":
                    lensCalibratinType = "Shift";
                    break;
                case "FOCUS":
                    lensCalibratinType = "Focus";
                    break;
                case "ZOOM":
                    lensCalibratinType = "Zoom";
                    break;
                case "SHIFT/FOCUS":
                    lensCalibratinType = "ShiftFocus";
                    break;
                case "SHIFT/ZOOM":
                    lensCalibratinType = "ShiftZoom";
                    break;
                case "FOCUS/ZOOM":
                    lensCalibratinType = "ZoomFocus";
                    break;
                default:
                    break;
            }
            return lensCalibratinType;
        }
        #endregion

        /// <summary>
        /// Assigns the adjust view model's UpdateLensCalibrationResult as the calibration view
        /// model's UpdateUIValueAction. This lets calibration results be pushed back to this page.
        /// The assignment runs inside ProgressBarWindow.ShowDialog.
        /// </summary>
        public void SetCalibrationUIInfo()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                lensCalibrationPage._vm.UpdateUIValueAction = lensAdjustViewModel.UpdateLensCalibrationResult;
            });
        }

        /// <summary>
        /// Reload按钮点击
        /// </summary>
        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            // Reload re-runs the view model's load command with a null parameter.
            lensAdjustViewModel.LoadedCommand.Execute(null);
        }
    }
}
