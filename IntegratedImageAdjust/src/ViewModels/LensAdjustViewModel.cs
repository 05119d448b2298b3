/*
 * Drives a projector lens adjustment page. On load it asks the projector's LensController which of
 * shift, zoom, focus, periphery focus and color aberration are supported, and reads their values
 * and limits. It then turns button, joystick, arrow or typed input into lens commands. The last
 * command is kept in allCommand, which the completion callbacks, Mouse_Up_Adjust and
 * GetProjectorValue read to choose how to read the lens back. GetProjectorValue polls every 300 ms
 * until a reading repeats or a time budget ends, then writes both the target and the Curr
 * properties. OnPropertyChanged sends color aberration and test pattern changes, guarded by
 * _isInitializing and _isPassiveFlg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;


namespace LorviZa.ViewModels
{
    public partial class LensAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// Starting value of every settle counter in GetProjectorValue; with 1, a single repeat of
        /// the same reading counts as settled.
        /// </summary>
        private const int VALUE_CHECK_NUM = 1;
        /// <summary>
        /// Resolved from ProjectManager by ProjectId in the constructor or in Loaded, and only
        /// while still null. Movement and polling code reach it with ?., but the color aberration,
        /// test pattern, home and typed-position paths dereference it directly, so they need it
        /// resolved first.
        /// </summary>
        private ProjectorController pjController;
        /// <summary>
        /// Copied from ObjectId in UpdateShowData; it is the key used to look up the projector
        /// controller.
        /// </summary>
        [ObservableProperty]
        private string _projectId;
        /// <summary>
        /// プロジェクターー公称値_設定
        /// </summary>
        [ObservableProperty]
        private bool _isShiftPositionSet;
        /// <summary>
        /// ズーム公称値_設定
        /// </summary>
        [ObservableProperty]
        private bool _isLensZoomSet;
        /// <summary>
        /// フォーカス公称値_設定
        /// </summary>
        [ObservableProperty]
        private bool _isLensFocusSet;
        /// <summary>
        /// 周辺フォーカス公称値_設定
        /// </summary>
        [ObservableProperty]
        private bool _isPeripheryFocusSet;
        /// <summary>
        /// 周辺フォーカス対応機種
        /// </summary>
        [ObservableProperty]
        private bool _isPeripheryFocusCard;
        //垂直位置ボックス
        //水平位置ボックス
        //ズーム値ボックス
        //フォーカス値ボックス
        //周辺フォーカス値ボックス
        //垂直位置バー
        //水平位置バー
        //ズーム値バー
        //フォーカス値バー
        //周辺フォーカス値バー
        [ObservableProperty]
        private double _shiftVerInputMaxValue = 99999, _shiftVerInputMinValue = -99999, _shiftHorInputMaxValue = 99999, _shiftHorInputMinValue = -99999, _zoomInputMaxValue = 99999, _zoomInputMinValue = -99999, _focusInputMaxValue = 99999, _focusInputMinValue = -99999,
            _peripheryFocusInputMaxValue = 99999, _peripheryFocusInputMinValue = -99999, _verticalPositionValue, _horizontalPositionValue, _lensZoomValue, _lensFocusValue, _peripheryFocusValue, _currVerticalPositionValue, _currHorizontalPositionValue, _currLensZoomValue, _currLensFocusValue, _currPeripheryFocusValue;
        /// <summary>
        /// Set in Loaded from IsSupportColorAberration; it only says whether the projector reports
        /// the feature, while IsColorAberration holds whether it is switched on.
        /// </summary>
        [ObservableProperty]
        private bool _isColorAberrationCard;
        /// <summary>
        /// Loaded sets this from GetColorAberrationValid without sending anything. Later changes
        /// reach OnPropertyChanged, which calls SetColorAberrationValid and, when it is switched
        /// on, reloads the three channel values.
        /// </summary>
        [ObservableProperty]
        private bool _isColorAberration;
        /// <summary>
        /// Each channel change made by the user is sent by SetColorAberration, which accepts only 0
        /// to 12 and restores the last accepted value when the projector rejects it.
        /// </summary>
        [ObservableProperty]
        private int _aberrationRed;
        [ObservableProperty]
        private int _aberrationGreen;
        [ObservableProperty]
        private int _aberrationBlue;
        /// <summary>
        /// Toggling this sends a test pattern code through OnPropertyChanged unless _isPassiveFlg
        /// is set; OnTestPatternSet and UnLoaded both clear it.
        /// </summary>
        [ObservableProperty]
        private bool _isShowPattern;
        /// <summary>
        /// Gate for PositionValueChanged. It is set when a typed position is sent. It is cleared
        /// only in OnPropertyChanged, when a target value property changes while IsInputChange is
        /// true. A second send therefore waits until the value changes again.
        /// </summary>
        private bool isChanging;

        /// <summary>
        /// Set from outside; PositionValueChanged sends a typed value when either this or
        /// IsInputLostFocus is true, since its condition reduces to IsInputChange ||
        /// IsInputLostFocus.
        /// </summary>
        public bool IsInputChange;
        /// <summary>
        /// Cleared after each typed-value send in PositionValueChanged, so each time it is set it
        /// allows at most one send.
        /// </summary>
        public bool IsInputLostFocus;
        /// <summary>
        /// True from LensHome until OnLensShiftCompleted handles the home completion, where it
        /// selects the home branch. CrossShiftAdjust clears it so that a manual shift is not
        /// treated as a home return.
        /// </summary>
        public bool IsHome; 

        /// <summary>
        /// Direction of the last movement. SendLensSpeedCmd clears the controller queue whenever
        /// the new direction differs. GetProjectorValue resets it to None after polling, so the
        /// first movement afterwards also clears the queue.
        /// </summary>
        private MoveDirections oldMove = MoveDirections.None;

        //変更内容を無視して画面に遷移すると、進行中のコマンドがキャンセルされることがあっても挙動への影響が少ない、
        //内部が複雑化しないという理由から、レンズ操作中に変更は遷移による中断は対応の必要なし。
        private LensController.LensCommand allCommand;
        /// <summary>
        /// Loaded reads this from Utilities.GetLensSpeedType after the lens info. Only Button,
        /// Variant and ButtonOrVariant let movement commands through, and the value is copied into
        /// each new command's speedType.
        /// </summary>
        public int SpeedType { get; set; }

        /// <summary>
        /// While this is true and isCalibrationLeaved is false, PositionValueChanged ignores typed
        /// values.
        /// </summary>
        public bool isCalibration = false;

        /// <summary>
        /// While isHomeLeaved is false, this makes PositionValueChanged ignore typed values. It
        /// also makes a home completion run the calibration read of every axis instead of a
        /// shift-only read.
        /// </summary>
        public bool isHomeBtn = false;
        public bool isCalibrationLeaved = false;
        public bool isHomeLeaved = false;
        /// <summary>
        /// Set after a home completion. PositionValueChanged ignores its next call once and clears
        /// the flag, so an input event that follows the home return does not send a position.
        /// </summary>
        public bool isHomeOver = false;


        /// <summary>
        /// Resolves the projector controller behind the progress dialog and copies its connection
        /// status into the lens controller; Loaded repeats this when the field is still null.
        /// </summary>
        public LensAdjustViewModel()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                if (pjController == null)
                {
                    pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectId);
                    pjController.LensController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
                }
            });
        }

        /// <summary>
        /// Loop flag for GetProjectorValue. The loop stops when it turns false, which happens when
        /// a value settles or when UnLoaded runs. GetProjectorValue sets it back to true when it
        /// ends, and Loaded also sets it to true.
        /// </summary>
        public bool findBool = true;

        /// <summary>
        /// IsInit is kept true while the base call runs and ProjectId is copied from ObjectId;
        /// ProjectId is the key Loaded uses to find the controller.
        /// </summary>
        public override void UpdateShowData(string objectId)
        {
            IsInit = true;
            base.UpdateShowData(objectId);
            ProjectId = ObjectId;
            IsInit = false;
        }
        /// <summary>
        /// Completion callback for shift commands; obj is unboxed as a Point, so any other payload
        /// throws. In the home case the reads run synchronously, because LensHome sends with isTask
        /// false. Only after those reads are the refreshed target values copied into the Curr
        /// values and the home flags set, so that the next typed-value event is skipped.
        /// </summary>
        void OnLensShiftCompleted(object obj)
        {
            Point p = (Point)obj;
            if (IsHome)
            {
                if(isHomeBtn && !isHomeLeaved)
                {
                    Mouse_Up_Adjust(LensCommandType.Calibration);
                }
                else
                {
                    Mouse_Up_Adjust(LensCommandType.Shift);
                }
                CurrHorizontalPositionValue = HorizontalPositionValue;
                CurrVerticalPositionValue = VerticalPositionValue;
                IsHome = false;
                isHomeLeaved = true;
                isHomeBtn = false;
                isHomeOver = true;
            }
            else
            {
                // Outside the home case, commands flagged isTask take the reported point directly
                // into the Curr values. Other commands, and a null allCommand, fall back to
                // polling through Mouse_Up_Adjust.
                if (allCommand != null)
                {
                    if (allCommand.isTask)
                    {
                        if (allCommand.isButton)
                        {
                            // Button shifts store their axis in lLensDirection. SendLensSpeedCmd
                            // tags left and right button moves LEFT and UP, and up and down moves
                            // STOP and DOWN, so LEFT or UP here means the horizontal value moved.
                            // For example, a right-button press leaves UP and updates
                            // CurrHorizontalPositionValue from p.X.
                            if (allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_LEFT || allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_UP)
                            {
                                CurrHorizontalPositionValue = p.X;
                            }
                            else
                            {
                                CurrVerticalPositionValue = p.Y;
                            }
                        }
                        else
                        {
                            // For non-button commands, an axis is updated when its signed step is
                            // non-zero or its direction constant names that axis, so both axes can
                            // be updated.
                            if (allCommand.lLensHor != 0 || allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_LEFT || allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_RIGHT)
                            {
                                CurrHorizontalPositionValue = p.X;
                            }
                            if (allCommand.lLensVert != 0 || allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_DOWN || allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_UP)
                            {
                                CurrVerticalPositionValue = p.Y;
                            }
                        }
                    }
                    else
                    {
                        Mouse_Up_Adjust(LensCommandType.Shift);
                    }
                }
                else
                {
                    Mouse_Up_Adjust(LensCommandType.Shift);
                }
            }
        }

        void OnLensZoomCompleted(object obj)
        {
            // The zoom completion payload must be a boxed int; the Curr value changes only for
            // isTask commands, and otherwise the zoom is read back by polling.
            int tmpZoom = (int)obj;
            if (allCommand != null)
            {
                if (allCommand.isTask)
                {
                    CurrLensZoomValue = tmpZoom;
                }
                else
                {
                    Mouse_Up_Adjust(LensCommandType.Zoom);
                }
            }
            else
            {
                Mouse_Up_Adjust(LensCommandType.Zoom);
            }
        }

        void OnLensFocusCompleted(object obj)
        {
            // Same pattern as zoom: the boxed int is taken as the reached focus for isTask
            // commands, and other commands read focus back through Mouse_Up_Adjust.
            int tmpFocas = (int)obj;
            if (allCommand != null)
            {
                if (allCommand.isTask)
                {
                    CurrLensFocusValue = tmpFocas;
                }
                else
                {
                    Mouse_Up_Adjust(LensCommandType.Focus);
                }
            }
            else
            {
                Mouse_Up_Adjust(LensCommandType.Focus);
            }
        }

        void OnLensPeripheryFocusCompleted(object obj)
        {
            // Periphery focus follows the same rule as zoom and focus.
            int tmpPeripheryFocas = (int)obj;
            if (allCommand != null)
            {
                if (allCommand.isTask)
                {
                    CurrPeripheryFocusValue = tmpPeripheryFocas;
                }
                else
                {
                    Mouse_Up_Adjust(LensCommandType.PeripheryFocus);
                }
            }
            else
            {
                Mouse_Up_Adjust(LensCommandType.PeripheryFocus);
            }
        }

        /// <summary>
        /// 確認する、スピードタイプの速度ランク
        /// </summary>
        /// <returns></returns>
        private int CheckSpeed(MoveInformation moveInformation)
        {
            //ボタン
            if (SpeedType == (int)SpeedTypeEnum.Button && moveInformation.IsButton)
            {
                // Rank 1 is returned here only when the speed type is Button and the input is a
                // button; a button press under Variant or ButtonOrVariant falls through to the
                // arrow ranks below.
                return 1;
            }

            //コントローラー
            if (moveInformation.IsJoystick)
            {
                // Joystick ranks by the magnitude of Gear: up to 49 gives 1, above 49 up to 80
                // gives 2, and above 80 gives 3. For example, Gear -65 gives 2 and Gear 90 gives
                // 3.
                if (Math.Abs(moveInformation.Gear) <= 49)
                {
                    return 1;
                }
                else if (Math.Abs(moveInformation.Gear) > 49 && Math.Abs(moveInformation.Gear) <= 80)
                {
                    return 2;
                }
                return 3;
            }

            //矢印
            if (Math.Abs(moveInformation.Gear) <= 49)
            {
                // Any other input, including arrows, ranks 2 up to magnitude 49 and 3 above it, so
                // it never gets rank 1; Gear 30 gives 2 and Gear 60 gives 3.
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// パキパキ、スピードタイプの可変確認する
        /// </summary>
        /// <param name="mi"></param>
        private void SendLensSpeedCmdBySpeedType(MoveInformation mi, LensController.LensCommand command)
        {
            // Only the three listed speed types send anything; any other SpeedType drops the
            // movement without a message.
            switch (SpeedType)
            {
                case (int)SpeedTypeEnum.Button:
                case (int)SpeedTypeEnum.Variant:
                case (int)SpeedTypeEnum.ButtonOrVariant:
                    {
                        SendLensSpeedCmd(mi, command);
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// スピードタイプの可変確認し、速度コマンドを送る
        /// </summary>
        /// <param name="mi"></param>
        private void SendLensSpeedCmd(MoveInformation mi, LensController.LensCommand command)
        {
            #region //確認する、ラストコマンドは違ったのディレクションのとき、キューをクリアする
            // When the direction changes, the controller queue is cleared first, so commands
            // queued for the previous direction are dropped before the new one is added.
            if (mi.Direction != oldMove)
            {
                pjController?.LensController.ClearQueue();
            }
            oldMove = mi.Direction;
            #endregion

            // Each direction branch fills the command the same way. A button press sets
            // lLensDirection, then either a fixed one-step signed offset under the Button speed
            // type or a speed rank. Continuous input uses the raw Gear as speed for Variant
            // commands and a signed rank otherwise. The command's speedType was copied from
            // SpeedType when the command was built.
            if (mi.Direction == MoveDirections.Left)
            {
                if (mi.IsButton)
                {
                    if (command.commandType == LensCommandType.Shift)
                    {
                        //シフト調整（ボタン）は固定のため
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_LEFT;
                    }
                    else
                    {
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_STOP;
                    }

                    //ボタンの場合、パキパキ
                    if (SpeedType == (int)SpeedTypeEnum.Button)
                    {
                        if (command.commandType == LensCommandType.Shift)
                        {
                            //シフト調整（ボタン）は固定のため
                            command.lLensHor = -(int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                        else
                        {
                            command.lLensHor = -(int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                    }
                    else
                    {
                        // Under Variant or ButtonOrVariant a button sends a rank from CheckSpeed
                        // instead of a step, and lLensHor keeps the value it had when the command
                        // was built.
                        command.lLensSpeed = CheckSpeed(mi);
                    }
                    pjController?.LensController.OnLeft(command);
                }
                else
                {
                    //可変
                    if (command.speedType == (int)SpeedTypeEnum.Variant)
                    {
                        //シフト調整（可変）は固定のため
                        if (command.commandType == LensCommandType.Shift)
                        {
                            command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_RIGHT;
                        }
                        else
                        {
                            command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_DOWN;
                        }
                        // Gear is passed as is; every caller builds commands only when Gear is
                        // above zero, so this speed is positive.
                        command.lLensSpeed = mi.Gear;
                        pjController?.LensController.OnLeft(command);
                    }
                    else
                    {
                        // Left uses a negative rank: a non-joystick drag with Gear 60 ranks 3 and
                        // sends lLensHor = -3.
                        command.lLensHor = (-CheckSpeed(mi));
                        pjController?.LensController.OnLeft(command);
                    }
                }
            }
            else if (mi.Direction == MoveDirections.Right)
            {
                // Right mirrors Left with positive offsets. A button shift is tagged UP, which the
                // completion callback and the polling code read as a horizontal move.
                if (mi.IsButton)
                {
                    if (command.commandType == LensCommandType.Shift)
                    {
                        //シフト調整（ボタン）は固定のため
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_UP;
                    }
                    else
                    {
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_DOWN;
                    }
                    if (SpeedType == (int)SpeedTypeEnum.Button)
                    {
                        if (command.commandType == LensCommandType.Shift)
                        {
                            //シフト調整（ボタン）は固定のため
                            command.lLensHor = (int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                        else
                        {
                            command.lLensHor = (int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                    }
                    else
                    {
                        command.lLensSpeed = CheckSpeed(mi);
                    }
                    pjController?.LensController.OnRight(command);
                }
                else
                {
                    //可変
                    if (command.speedType == (int)SpeedTypeEnum.Variant)
                    {
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_LEFT;
                        command.lLensSpeed = mi.Gear;
                        pjController?.LensController.OnRight(command);
                    }
                    else
                    {
                        // Positive rank for right; for example, Gear 30 on a non-joystick input
                        // gives lLensHor = 2.
                        command.lLensHor = (CheckSpeed(mi));
                        pjController?.LensController.OnRight(command);
                    }
                }
            }
            else if (mi.Direction == MoveDirections.Up)
            {
                // Up and down button moves are sent through OnRight. With STOP as the shift
                // direction, the polling code treats the move as vertical and reads only the
                // vertical axis.
                if (mi.IsButton)
                {
                    //右移動から使われるので、水平方向も送る
                    if (command.commandType == LensCommandType.Shift)
                    {
                        //シフト調整（ボタン）は固定のため
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_STOP;
                    }
                    else
                        {
                            command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_STOP;
                        }
                        //ボタンの場合、パキパキ

                        if (SpeedType == (int)SpeedTypeEnum.Button)
                    {
                        if (command.commandType == LensCommandType.Shift)
                        {
                            //シフト調整（ボタン）は固定のため
                            command.lLensVert = (int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                        else
                        {
                            command.lLensVert = (int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                    }
                    else
                    {
                        command.lLensSpeed = CheckSpeed(mi);
                    }
                    pjController?.LensController.OnRight(command);
                }
                else
                {
                    //可変
                    if (command.speedType == (int)SpeedTypeEnum.Variant)
                    {
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_DOWN;
                        command.lLensSpeed = mi.Gear;
                        pjController?.LensController.OnUp(command);
                    }
                    else
                    {
                        // Continuous upward input puts a positive rank in lLensVert and goes
                        // through OnUp.
                        command.lLensVert = CheckSpeed(mi);
                        pjController?.LensController.OnUp(command);
                    }
                }
            }
            else if (mi.Direction == MoveDirections.Down)
            {
                // Down buttons carry a negative vertical step. A shift is tagged DOWN, which the
                // polling code also reads as vertical; for other command types the direction keeps
                // the value it was built with.
                if (mi.IsButton)
                {
                    //右移動から使われるので、水平方向も送る
                    if (command.commandType == LensCommandType.Shift)
                    {
                        //シフト調整（ボタン）は固定のため
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_DOWN;
                    }

                    //ボタンの場合、パキパキ
                    if (SpeedType == (int)SpeedTypeEnum.Button)
                    {
                        if (command.commandType == LensCommandType.Shift)
                        {
                            //シフト調整（ボタン）は固定のため
                            command.lLensVert = -(int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                        else
                        {
                            command.lLensVert = -(int)LensCommandDirection.LENS_COMMAND_DIRECTION_ONE;
                        }
                    }
                    else
                    {
                        command.lLensSpeed = CheckSpeed(mi);
                    }
                    pjController?.LensController.OnRight(command);
                }
                else
                {
                    //可変
                    if (command.speedType == (int)SpeedTypeEnum.Variant)
                    {
                        command.lLensDirection = (int)LensCommandDirection.LENS_COMMAND_UP;
                        command.lLensSpeed = mi.Gear;
                        pjController?.LensController.OnDown(command);
                    }
                    else
                    {
                        // Downward continuous input sends a negative rank; for example, Gear 20 on
                        // a non-joystick input gives lLensVert = -2.
                        command.lLensVert = (-CheckSpeed(mi));
                        pjController?.LensController.OnDown(command);
                    }
                }
            }
        }
        /// <summary>
        /// Last channel values the projector accepted. They are seeded in Loaded and when
        /// aberration is switched on, and written back when a send fails.
        /// </summary>
        private int _preAberrationRed;
        private int _preAberrationGreen;
        private int _preAberrationBlue;
        /// <summary>
        /// Set while the code itself assigns channel values or IsShowPattern, so OnPropertyChanged
        /// does not send those values back to the projector.
        /// </summary>
        private bool _isPassiveFlg;
        /// <summary>
        /// True during Loaded, so values read from the projector do not trigger sends in
        /// OnPropertyChanged.
        /// </summary>
        private bool _isInitializing;
        /// <summary>
        /// 色収差設定
        /// </summary>
        /// <param name="type"></param>
        /// <param name="colorAberration"></param>
        private void SetColorAberration(ColorAberrationType type, int colorAberration)
        {
            // Values outside 0 to 12 return here without touching the property or the saved value,
            // so a value such as 13 stays in the property and nothing is sent.
            if (colorAberration < 0 || colorAberration > 12)
            {
                return;
            }
            // A return of 0 counts as success, and the accepted value becomes the fallback for
            // that channel.
            if (pjController.LensController.SetColorAberration(type, colorAberration) == 0)
            {
                switch (type)
                {
                    case ColorAberrationType.Red:
                        _preAberrationRed = AberrationRed;
                        break;
                    case ColorAberrationType.Green:
                        _preAberrationGreen = AberrationGreen;
                        break;
                    case ColorAberrationType.Blue:
                        _preAberrationBlue = AberrationBlue;
                        break;
                }
            }
            else
            {
                //失敗場合
                _isPassiveFlg = true;
                // On failure the property is put back to the last accepted value with
                // _isPassiveFlg set, so the restore does not call this method again. Example: Red
                // changed from 5 to 7 and rejected goes back to 5 with no second send.
                switch (type)
                {
                    case ColorAberrationType.Red:
                        AberrationRed = _preAberrationRed;
                        break;
                    case ColorAberrationType.Green:
                        AberrationGreen = _preAberrationGreen;
                        break;
                    case ColorAberrationType.Blue:
                        AberrationBlue = _preAberrationBlue;
                        break;
                }
                _isPassiveFlg = false;
            }
        }

        /// <summary>
        /// テストパターン表示切り替え
        /// </summary>
        private void OnTestPatternSet()
        {
            // Handler for the TestPatternSet message; the pattern box is cleared under
            // _isPassiveFlg, so the UI follows the message without sending a pattern code.
            _isPassiveFlg = true;
            IsShowPattern = false;
            _isPassiveFlg = false;
        }

        #region コマンド
        /// <summary>
        /// オプティクスシフト調整。
        /// </summary>
        [RelayCommand]
        private void CrossShiftAdjust(object obj)
        {
            // Clearing IsHome first keeps the completion callback on the normal path. Input that
            // is not MoveInformation, or that has a Gear of zero or less, sends nothing and leaves
            // allCommand as it was.
            IsHome = false;
            MoveInformation mi = obj as MoveInformation;
            if (mi != null && mi.Gear > 0)
            {
                // A fresh command replaces allCommand for every move, so later callbacks and
                // polling see only the latest move's type, button flag and direction.
                allCommand = new LensController.LensCommand() { commandType = LensCommandType.Shift, speedType = SpeedType, isButton = mi.IsButton, callback = new Action<object>(OnLensShiftCompleted) };

                SendLensSpeedCmdBySpeedType(mi, allCommand);
            }
        }

        /// <summary>
        /// オプティクスシフト調整ックアップ。
        /// </summary>
        [RelayCommand]
        public void Mouse_Up_Adjust(LensCommandType lensCommandType = LensCommandType.None)
        {
            //下M微調整機能の垂直位置/水平位置の調整値を取得処理を終了させる。
            if (lensCommandType == LensCommandType.Calibration)
            {
                // Calibration reads every axis on the caller's thread and blocks until all settle
                // or the time budget ends.
                GetProjectorValue(lensCommandType);
            }
            else
            {
                // Commands flagged isTask, and the case of no command at all, are read back on a
                // thread pool task; other commands are read on the caller's thread. With no
                // command and no calibration, GetProjectorValue returns at once.
                if (allCommand != null)
                {
                    if (allCommand.isTask)
                    {
                        Task.Run(() =>
                        {
                            GetProjectorValue();
                        });
                    }
                    else
                    {
                        GetProjectorValue();
                    }
                }
                else
                {
                    Task.Run(() =>
                    {
                        GetProjectorValue();
                    });
                }
            }
        }

        /// <summary>
        /// フォーカス調整。
        /// </summary>
        [RelayCommand]
        private void HorizontalFocusAdjust(object obj)
        {
            // Same filter as the shift handler; the command's callback takes the focus completion
            // path.
            MoveInformation mi = obj as MoveInformation;
            if (mi != null && mi.Gear > 0)
            {
                allCommand = new LensController.LensCommand() { commandType = LensCommandType.Focus, speedType = SpeedType, isButton = mi.IsButton, callback = new Action<object>(OnLensFocusCompleted) };
                SendLensSpeedCmdBySpeedType(mi, allCommand);
            }
        }

        /// <summary>
        /// ズーム調整。
        /// </summary>
        [RelayCommand]
        private void HorizontalZoomAdjust(object obj)
        {
            // Zoom moves are built the same way and complete through OnLensZoomCompleted.
            MoveInformation mi = obj as MoveInformation;
            if (mi != null && mi.Gear > 0)
            {
                allCommand = new LensController.LensCommand() { commandType = LensCommandType.Zoom, speedType = SpeedType, isButton = mi.IsButton, callback = new Action<object>(OnLensZoomCompleted) };
                SendLensSpeedCmdBySpeedType(mi, allCommand);
            }
        }

        /// <summary>
        /// 周辺フォーカス調整。
        /// </summary>
        [RelayCommand]
        private void HorizontalPeripheryFocusAdjust(object obj)
        {
            // Periphery focus moves are built the same way and complete through
            // OnLensPeripheryFocusCompleted.
            MoveInformation mi = obj as MoveInformation;
            if (mi != null && mi.Gear > 0)
            {
                allCommand = new LensController.LensCommand() { commandType = LensCommandType.PeripheryFocus, speedType = SpeedType, isButton = mi.IsButton, callback = new Action<object>(OnLensPeripheryFocusCompleted) };
                SendLensSpeedCmdBySpeedType(mi, allCommand);
            }
        }

        /// <summary>
        /// ホームポジションに戻る
        /// </summary>
        /// <param name="param"></param>
        [RelayCommand]
        private void LensHome(string param)
        {
            // IsHome is set before sending, so the completion takes the home branch. With
            // homePosition set, polling reads both shift axes and, when shift position is
            // unsupported, stops after 20 seconds. isTask false makes that polling synchronous
            // inside the callback. The local command shadows the field until it is stored there.
            ProgressBarWindow.ShowDialog(() =>
            {
                IsHome = true;
                LensController.LensCommand allCommand = new LensController.LensCommand();
                allCommand.commandType = LensCommandType.Shift;
                allCommand.homePosition = true;
                allCommand.isTask = false;
                allCommand.callback = new Action<object>(OnLensShiftCompleted);
                this.allCommand = allCommand;
                pjController.LensController.SendHomeCmd(allCommand.callback);
            });
        }

        /// <summary>
        /// loadedイベント
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {
            // The message handler is registered only if it is not already, so repeated Loaded
            // events do not add a second handler; UnLoaded removes it.
            if (!WeakReferenceMessenger.Default.IsRegistered<string, string>(this, MessageToken.TestPatternSet))
            {
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.TestPatternSet, (o, m) => OnTestPatternSet());
            }
            // Set before loading, so the values read below do not trigger sends.
            _isInitializing = true;
            // Reset so that polling works again after UnLoaded set it to false.
            findBool = true;
            // When the contents root panel service exists, the geometry page is asked to show a
            // new ProjectorCommonPanel.
            if (App.GetService<ContentsRootPanel>() != null)
            {
                var geometryPage = App.GetService<GeomtryPage>();

                if (geometryPage != null)
                {
                    var pjcp = new ProjectorCommonPanel();
                    geometryPage.ShowPanel(pjcp);
                }

            }
            ProgressBarWindow.ShowDialog(() =>
            {
                // Resolves the controller here if the constructor did not.
                if (pjController == null)
                {
                    pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectId);
                    pjController.LensController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
                }
                // The list holds a single task and Task.WaitAll blocks until it ends, so every
                // capability and value is read before SpeedType is loaded.
                List<Task> ll = new List<Task>
                {
                    Task.Run(() =>
                    {
                            //オプティクスシフト
                            IsShiftPositionSet = pjController.LensController.IsSupportLensShiftPostion();
                        // The code takes [0] as the current point, with X as horizontal and Y as
                        // vertical. It takes [1] and [2] as the horizontal and vertical limits,
                        // with X as minimum and Y as maximum. A limit of (0, 0) keeps the ±99999
                        // defaults; (-500, 500) sets minimum -500 and maximum 500.
                        if (IsShiftPositionSet)
                        {
                            bool isok = true;
                            List<Point> po = pjController.LensController.GetLensInfoCmd(ref isok, 0);
                            Point p = po[0];
                            HorizontalPositionValue = p.X;
                            VerticalPositionValue = p.Y;
                            CurrHorizontalPositionValue = p.X;
                            CurrVerticalPositionValue = p.Y;
                            Point getShiftlimit = po[1];
                            if (getShiftlimit.X != 0.0 || getShiftlimit.Y != 0.0)
                            {
                                ShiftHorInputMinValue = getShiftlimit.X;
                                ShiftHorInputMaxValue = getShiftlimit.Y;
                            }
                            Point getShiftVerlimit = po[2];
                            if (getShiftVerlimit.X != 0.0 || getShiftVerlimit.Y != 0.0)
                            {
                                ShiftVerInputMinValue = getShiftVerlimit.X;
                                ShiftVerInputMaxValue = getShiftVerlimit.Y;
                            }
                        }
                            //ズーム
                            if (!pjController.LensController.IsSupportLensZoomPostion())
                        {
                            // Zoom counts as settable only when it is supported and GetZoomMode
                            // returns 0; otherwise no zoom value or limits are read.
                            IsLensZoomSet = false;
                        }
                        else
                        {
                            IsLensZoomSet = pjController.LensController.GetZoomMode() == 0;
                            if (IsLensZoomSet)
                            {
                                bool isok = true;
                                List<int> zoomValue = pjController.LensController.GetLensZoomCmd(ref isok);
                                LensZoomValue = zoomValue[0];
                                CurrLensZoomValue = LensZoomValue;
                                // Zoom lists are read as [0] current, [1] minimum and [2] maximum;
                                // limits of 0 and 0 leave the defaults.
                                if(zoomValue[1] != 0 || zoomValue[2] != 0)
                                {
                                    ZoomInputMinValue = zoomValue[1];
                                    ZoomInputMaxValue = zoomValue[2];
                                }
                            }
                        }
                            //フォーカス
                            IsLensFocusSet = pjController.LensController.IsSupportLensFocusPostion();
                        // Focus uses the same current, minimum and maximum layout as zoom.
                        if (IsLensFocusSet)
                        {
                            bool isok = true;
                            List<int> focusValue = pjController.LensController.GetLensFocusCmd(ref isok);
                            LensFocusValue = focusValue[0];
                            CurrLensFocusValue = LensFocusValue;
                            if (focusValue[1] != 0 || focusValue[2] != 0)
                            {
                                FocusInputMinValue = focusValue[1];
                                FocusInputMaxValue = focusValue[2];
                            }
                        }
                            //周辺フォーカス
                            IsPeripheryFocusCard = pjController.LensController.IsSupportLensPeripheryFocus();
                        // IsPeripheryFocusCard ends true only when the feature is supported and
                        // the correction query either returns 0 with isEnable 1 or fails.
                        // IsPeripheryFocusSet is assigned only when the query succeeds; otherwise
                        // it keeps its earlier value.
                        if (IsPeripheryFocusCard)
                        {
                            int isEnable = 0;
                            if (pjController.LensController.GetLensPeripheryFocusImageSurfaceCorrectionCmd(ref isEnable) == 0)
                            {
                                if (isEnable == 1)
                                {
                                    IsPeripheryFocusCard = true;
                                }
                                else
                                {
                                    IsPeripheryFocusCard = false;
                                }
                                IsPeripheryFocusSet = pjController.LensController.IsSupportLensPeripheryFocusPostion();
                            }
                        }
                        // Periphery values and limits are read only when both flags hold, matching
                        // CheckCommandIsSupport.
                        if (IsPeripheryFocusCard && IsPeripheryFocusSet)
                        {
                            bool isok = true;
                            List<int> peripheryFocusValue = pjController.LensController.GetLensPeripheryFocusCmd(ref isok);
                            PeripheryFocusValue = peripheryFocusValue[0];
                            CurrPeripheryFocusValue = PeripheryFocusValue;
                            if (peripheryFocusValue[1] != 0 || peripheryFocusValue[2] != 0)
                            {
                                PeripheryFocusInputMinValue = peripheryFocusValue[1];
                                PeripheryFocusInputMaxValue = peripheryFocusValue[2];
                            }
                        }
                            //色収差
                            IsColorAberrationCard = pjController.LensController.IsSupportColorAberration();
                        // With the feature on, the three channels are read and also stored as the
                        // fallback values; because _isInitializing is true, none of this is sent
                        // back. If the validity query fails, IsColorAberration is not assigned.
                        if (IsColorAberrationCard)
                        {
                            int isChromatic = 0;
                            if (pjController.LensController.GetColorAberrationValid(ref isChromatic) == 0)
                            {
                                if (isChromatic == 1)
                                {
                                    IsColorAberration = true;
                                    AberrationRed = pjController.LensController.GetColorAberration(ColorAberrationType.Red);
                                    AberrationGreen = pjController.LensController.GetColorAberration(ColorAberrationType.Green);
                                    AberrationBlue = pjController.LensController.GetColorAberration(ColorAberrationType.Blue);
                                    _preAberrationRed = AberrationRed;
                                    _preAberrationGreen = AberrationGreen;
                                    _preAberrationBlue = AberrationBlue;
                                }
                                else
                                {
                                    IsColorAberration = false;
                                }
                            }
                        }
                    })
                }; ;
                Task.WaitAll(ll.ToArray());
                var speedType = Utilities.Utilities.GetLensSpeedType(ObjectId);
                SpeedType = speedType;
            });
            // Sends resume from here, after the progress dialog call returns.
            _isInitializing = false;
        }

        /// <summary>
        /// Unloadedイベント
        /// </summary>
        [RelayCommand]
        public void UnLoaded()
        {
            // Unregistering stops test pattern messages. Setting findBool to false ends a running
            // GetProjectorValue loop at its next check. Clearing IsShowPattern is not passive, so
            // if a pattern was shown its off code is sent.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.TestPatternSet);
            findBool = false;
            IsShowPattern = false;
        }

        /// <summary>
        /// 値が変わったイベント
        /// </summary>
        [RelayCommand]
        public void PositionValueChanged(object par)
        {
            //色収差ページ上にDbClickでアクションする
            if (isCalibration && !isCalibrationLeaved)
            {
                //色収差の場合、ENTERボタンを押しても調整しない.
                return;
            }

            // Input right after the home button, or the first input after a home return, is
            // ignored; the isHomeOver case clears the flag, so only one event is dropped.
            if ((isHomeBtn && !isHomeLeaved) || isHomeOver)
            {
                //ホームポジションの場合、ENTERボタンを押しても調整しない
                isHomeOver = false;
                return;
            }
            
            // A send needs IsInputChange or IsInputLostFocus, and isChanging must be clear.
            if (IsInputChange || (!IsInputChange && IsInputLostFocus))
            {
                if (!isChanging)
                {
                    isChanging = true;
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        LensController.LensCommand cmd = new LensController.LensCommand();
                        // par selects the axis: 1 is vertical shift, 2 horizontal shift, 3 zoom, 4
                        // focus and 5 periphery focus. The target is rounded with Convert.ToInt32,
                        // which rounds halves to even, so 12.5 sends 12 and 13.5 sends 14. Any
                        // other par sends nothing but still leaves isChanging set.
                        switch (Convert.ToInt32(par))
                        {
                            case 1:
                                // Typed commands use isTask false, so their completion polls the
                                // lens synchronously; with isButton false, a shift completion
                                // reads both axes.
                                cmd = new LensController.LensCommand() { speedType = (int)SpeedTypeEnum.None, commandType = LensCommandType.Shift, lLensDirection = (int)LensCommandDirection.LENS_COMMAND_DOWN, isTask = false, lLensVert = Convert.ToInt32(VerticalPositionValue), callback = new Action<object>(OnLensShiftCompleted) };
                                allCommand = cmd;
                                pjController.LensController.SendLensPositionVCmd(cmd.lLensVert, cmd.callback);
                                break;
                            case 2:
                                cmd = new LensController.LensCommand() { speedType = (int)SpeedTypeEnum.None, commandType = LensCommandType.Shift, lLensDirection = (int)LensCommandDirection.LENS_COMMAND_LEFT, isTask = false, lLensHor = Convert.ToInt32(HorizontalPositionValue), callback = new Action<object>(OnLensShiftCompleted) };
                                allCommand = cmd;
                                pjController.LensController.SendLensPositionHCmd(cmd.lLensHor, cmd.callback);
                                break;
                            case 3:
                                // Zoom, focus and periphery targets travel in lLensHor.
                                cmd = new LensController.LensCommand() { speedType = (int)SpeedTypeEnum.None, commandType = LensCommandType.Zoom, lLensHor = Convert.ToInt32(LensZoomValue), isTask = false, callback = new Action<object>(OnLensZoomCompleted) };
                                allCommand = cmd;
                                pjController.LensController.SendLensPositionZoomCmd(cmd.lLensHor, cmd.callback);
                                break;
                            case 4:
                                cmd = new LensController.LensCommand() { speedType = (int)SpeedTypeEnum.None, commandType = LensCommandType.Focus, lLensHor = Convert.ToInt32(LensFocusValue), isTask = false, callback = new Action<object>(OnLensFocusCompleted) };
                                allCommand = cmd;
                                pjController.LensController.SendLensPositionFocusCmd(cmd.lLensHor, cmd.callback);
                                break;
                            case 5:
                                cmd = new LensController.LensCommand() { speedType = (int)SpeedTypeEnum.None, commandType = LensCommandType.PeripheryFocus, lLensHor = Convert.ToInt32(PeripheryFocusValue), isTask = false, callback = new Action<object>(OnLensPeripheryFocusCompleted) };
                                allCommand = cmd;
                                pjController.LensController.SendLensPositionPeripheryFocusCmd(cmd.lLensHor, cmd.callback);
                                break;
                        }
                        // Clearing lost focus means the next lost focus must set it again before
                        // another send.
                        IsInputLostFocus = false;
                    });
                }
            }
        }

        /// <summary>
        /// シフト、ズーム、フォーカス、周辺フォーカスの値を読み込む
        /// </summary>
        [RelayCommand]
        public void GetLensShiftInfo()
        {
        }
        #endregion
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings see the change before any projector command is
            // sent.
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(VerticalPositionValue):
                case nameof(HorizontalPositionValue):
                case nameof(LensZoomValue):
                case nameof(LensFocusValue):
                case nameof(PeripheryFocusValue):
                    // A change to any target value while IsInputChange is true re-opens
                    // PositionValueChanged; this also happens when GetProjectorValue writes
                    // settled values.
                    if (IsInputChange)
                    {
                        if (isChanging)
                        {
                            isChanging = false;
                        }
                    }
                    break;
                // Switching aberration is not sent while loading. If SetColorAberrationValid
                // fails, the property keeps the new value and nothing else happens.
                case nameof(IsColorAberration):
                    if (_isInitializing)
                    {
                        break;
                    }
                    //点灯確認
                    if (pjController.LensController.SetColorAberrationValid(IsColorAberration) == 0)
                    {
                        if (IsColorAberration)
                        {
                            // On success, enabling reloads the channels under _isPassiveFlg so
                            // they are not sent back, stores them as fallbacks, and resends the
                            // pattern code if a pattern is shown.
                            _isPassiveFlg = true;
                            //値を取得して、_pre値も変換しましょう。
                            AberrationRed = pjController.LensController.GetColorAberration(ColorAberrationType.Red);
                            AberrationGreen = pjController.LensController.GetColorAberration(ColorAberrationType.Green);
                            AberrationBlue = pjController.LensController.GetColorAberration(ColorAberrationType.Blue);
                            _preAberrationRed = AberrationRed;
                            _preAberrationGreen = AberrationGreen;
                            _preAberrationBlue = AberrationBlue;

                            if (IsShowPattern)
                            {
                                //50を送る場合は、再度50を送ってください。
                                pjController.SetTestPatternByValue("50");
                            }

                            _isPassiveFlg = false;
                        }
                        else
                        {
                            // Disabling sends the off pattern code when a pattern is shown.
                            if (IsShowPattern)
                            {
                                pjController.SetTestPatternByValue("00");
                            }
                        }
                    }
                    break;
                // Channel edits are sent unless they come from loading or from the code itself.
                case nameof(AberrationRed):
                    if (_isInitializing || _isPassiveFlg)
                    {
                        break;
                    }
                    SetColorAberration(ColorAberrationType.Red, AberrationRed);
                    break;
                case nameof(AberrationGreen):
                    if (_isInitializing || _isPassiveFlg)
                    {
                        break;
                    }
                    SetColorAberration(ColorAberrationType.Green, AberrationGreen);
                    break;
                case nameof(AberrationBlue):
                    if (_isInitializing || _isPassiveFlg)
                    {
                        break;
                    }
                    SetColorAberration(ColorAberrationType.Blue, AberrationBlue);
                    break;
                // The pattern code follows the box, unless the change came from OnTestPatternSet
                // or another passive assignment.
                case nameof(IsShowPattern):
                    if (!_isPassiveFlg)
                    {
                        string patternCode = IsShowPattern ? "50" : "00";
                        pjController.SetTestPatternByValue(patternCode);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads every settable axis back on the caller's thread, blocking until all settle or the
        /// time budget ends.
        /// </summary>
        public void UpdateLensCalibrationResult(LensCalibrationResult result)
        {
            Mouse_Up_Adjust(LensCommandType.Calibration);
        }

        /// <summary>
        /// シフト、ズーム、フォーカス、周辺フォーカスの値を読み込む、函数
        /// </summary>
        private void GetProjectorValue(LensCommandType lensCommandType = LensCommandType.None)
        {
            // Pending commands are dropped before reading, so polling sees where the lens ends up.
            pjController?.LensController.ClearQueue();
            // speedRatio is a time budget in seconds, compared with Stopwatch TotalSeconds; it is
            // 100 unless a case below lowers it.
            double speedRatio = 100, getHorizontalPositionValue = 0, getVerticalPositionValue = 0, getLensZoomValue = 0, getLensFocusValue = 0, getPeripheryFocusValue = 0, oldShiftValueHor = 0, oldShiftValueVer = 0, oldZoomValueHor = 0, oldFocusValueHor = 0, oldPeripheryFocusValueHor = 0;
            // Each settle counter starts at VALUE_CHECK_NUM (1) and reaches 0 when a reading
            // equals the previous one. The previous values start at 0, so a lens already resting
            // at 0 settles on the first read.
            int zoomComparedCnt = VALUE_CHECK_NUM, focusComparedCnt = VALUE_CHECK_NUM, peripheryFocusComparedCnt = VALUE_CHECK_NUM, shiftHorcomparedCnt = VALUE_CHECK_NUM, shiftVercomparedCnt = VALUE_CHECK_NUM;
            bool isOK = true;
            Point shiftPoint = new Point();
            // Calibration replaces allCommand with a fresh calibration command, so its type drives
            // the loop below whatever the last move was.
            if (lensCommandType == LensCommandType.Calibration)
            {
                allCommand = new LensController.LensCommand();
                allCommand.commandType = LensCommandType.Calibration;
                allCommand.isTask = false;
            }
            double oldMillisecondTime = 0;
            double millisecondTime = 0;
            List<Task> ll = new List<Task>();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            oldMillisecondTime = sw.Elapsed.TotalSeconds;

            // Without a command nothing is read, and this return skips the reset of oldMove and
            // findBool at the end.
            if (allCommand == null)
            {
                return;
            }

            //5分の時の処置
            if (allCommand.commandType == LensCommandType.Calibration && !CheckCommandIsSupport(LensCommandType.Calibration))
            {
                // Budgets: calibration with no settable axis gets 30 s, a home return without
                // shift position 20 s, any other unsupported command 5 s, and everything else 100
                // s. For example, an unsupported zoom move polls for about 5 seconds.
                speedRatio = 30;
            }
            //20秒の時の処置
            else if (allCommand.homePosition && !CheckCommandIsSupport(LensCommandType.Shift))
            {
                speedRatio = 20;
            }
            //5秒の時の処置
            else if (allCommand.commandType != LensCommandType.Calibration && !allCommand.homePosition
                    && !CheckCommandIsSupport(allCommand.commandType))
            {
                speedRatio = 5;
            }

            // Each pass sleeps 300 ms before reading, so at least one read happens and a 5 s
            // budget allows about 16 passes. The loop ends on a settled value, on UnLoaded or on
            // the budget; values that never repeat are not written.
            while (findBool && millisecondTime - oldMillisecondTime <= speedRatio)
            {
                Thread.Sleep(300);
                switch (allCommand.commandType)
                {
                    //ボタンの位置によって、本文に指定して値を読み込む
                    case LensCommandType.Shift:
                        {
                            // Direction for GetLensInfoCmd: 1 reads horizontal only (button LEFT
                            // or UP), 2 reads vertical only (any other button direction), and 0
                            // reads both, for non-button moves and home returns.
                            int tmpMoveDirection = 0;
                            if (allCommand.isButton)
                            {
                                if (allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_LEFT || allCommand.lLensDirection == (int)LensCommandDirection.LENS_COMMAND_UP)
                                {
                                    tmpMoveDirection = 1;
                                }
                                else
                                {
                                    tmpMoveDirection = 2;
                                }
                            }
                            else
                            {
                                tmpMoveDirection = 0;
                            }

                            if (allCommand.homePosition)
                            {
                                tmpMoveDirection = 0;
                            }
                            if (pjController != null)
                            {
                                shiftPoint = pjController.LensController.GetLensInfoCmd(ref isOK, tmpMoveDirection)[0];
                            }
                            // A failed read leaves all counters and old values unchanged for that
                            // pass.
                            if (isOK)
                            {
                                if (tmpMoveDirection == 1 || tmpMoveDirection == 0)
                                {
                                    // A horizontal-only read marks vertical as settled, so one
                                    // matching horizontal reading ends polling.
                                    if (tmpMoveDirection == 1)
                                    {
                                        shiftVercomparedCnt = 0;
                                    }
                                    getHorizontalPositionValue = (int)shiftPoint.X;
                                    // The reading is truncated to an integer first. Trace:
                                    // readings 120, 135, 135. The first 120 differs from 0 and
                                    // sets the counter to 1, and 135 differs again. The second 135
                                    // matches, the counter drops to 0, and 135 is written to both
                                    // horizontal properties.
                                    if (getHorizontalPositionValue == oldShiftValueHor)
                                    {
                                        if (shiftHorcomparedCnt != 0)
                                        {
                                            shiftHorcomparedCnt--;
                                            if (shiftHorcomparedCnt == 0)
                                            {
                                                CurrHorizontalPositionValue = getHorizontalPositionValue;
                                                HorizontalPositionValue = getHorizontalPositionValue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        shiftHorcomparedCnt = 1;
                                    }
                                    oldShiftValueHor = getHorizontalPositionValue;
                                }
                                if (tmpMoveDirection == 2 || tmpMoveDirection == 0)
                                {
                                    // Vertical-only reads mark horizontal as settled in the same
                                    // way.
                                    if (tmpMoveDirection == 2)
                                    {
                                        shiftHorcomparedCnt = 0;
                                    }
                                    getVerticalPositionValue = (int)shiftPoint.Y;
                                    if (getVerticalPositionValue == oldShiftValueVer)
                                    {
                                        if (shiftVercomparedCnt != 0)
                                        {
                                            shiftVercomparedCnt--;
                                            if (shiftVercomparedCnt == 0)
                                            {
                                                CurrVerticalPositionValue = getVerticalPositionValue;
                                                VerticalPositionValue = getVerticalPositionValue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        shiftVercomparedCnt = 1;
                                    }
                                    oldShiftValueVer = getVerticalPositionValue;
                                }
                                // Polling stops only when both axes have settled; in a both-axes
                                // read, each axis must repeat on its own.
                                if (shiftHorcomparedCnt == 0 && shiftVercomparedCnt == 0)
                                {
                                    findBool = false;
                                }
                            }
                        }
                        break;
                    // Zoom, focus and periphery apply the same one-repeat rule to reading [0] and
                    // stop as soon as it settles.
                    case LensCommandType.Zoom:
                        if (pjController != null)
                        {
                            getLensZoomValue = pjController.LensController.GetLensZoomCmd(ref isOK)[0];
                        }
                        if (isOK)
                        {
                            if (getLensZoomValue == oldZoomValueHor)
                            {
                                zoomComparedCnt--;
                                if (zoomComparedCnt == 0)
                                {
                                    CurrLensZoomValue = getLensZoomValue;
                                    LensZoomValue = getLensZoomValue;
                                    findBool = false;
                                }
                            }
                            else
                            {
                                zoomComparedCnt = 1;
                            }
                            oldZoomValueHor = getLensZoomValue;
                        }
                        break;
                    case LensCommandType.Focus:
                        if (pjController != null)
                        {
                            getLensFocusValue = pjController.LensController.GetLensFocusCmd(ref isOK)[0];
                        }
                        if (isOK)
                        {
                            if (getLensFocusValue == oldFocusValueHor)
                            {
                                focusComparedCnt--;
                                if (focusComparedCnt == 0)
                                {
                                    CurrLensFocusValue = getLensFocusValue;
                                    LensFocusValue = getLensFocusValue;
                                    findBool = false;
                                }
                            }
                            else
                            {
                                focusComparedCnt = 1;
                            }
                            oldFocusValueHor = getLensFocusValue;
                        }
                        break;
                    case LensCommandType.PeripheryFocus:
                        if (pjController != null)
                        {
                            getPeripheryFocusValue = pjController.LensController.GetLensPeripheryFocusCmd(ref isOK)[0];
                        }
                        if (isOK)
                        {
                            if (getPeripheryFocusValue == oldPeripheryFocusValueHor)
                            {
                                peripheryFocusComparedCnt--;
                                if (peripheryFocusComparedCnt == 0)
                                {
                                    CurrPeripheryFocusValue = getPeripheryFocusValue;
                                    PeripheryFocusValue = getPeripheryFocusValue;
                                    findBool = false;
                                }
                            }
                            else
                            {
                                peripheryFocusComparedCnt = 1;
                            }
                            oldPeripheryFocusValueHor = getPeripheryFocusValue;
                        }
                        break;
                    // Calibration reads run in a task that is waited on right away, so each pass
                    // finishes its reads before the settle check; the lambda updates the captured
                    // counters and values. This case does work only when the method was called
                    // with Calibration.
                    case LensCommandType.Calibration:
                        if (lensCommandType == LensCommandType.Calibration)
                        {
                            ll.Add(Task.Run(() =>
                            {
                                // Both shift axes are read together with direction 0 until both
                                // have repeated, and each axis stops counting once its counter
                                // reaches 0. Shift is read even when IsShiftPositionSet is false.
                                if (shiftHorcomparedCnt != 0 || shiftVercomparedCnt != 0)
                                {
                                    if (pjController != null)
                                    {
                                        shiftPoint = pjController.LensController.GetLensInfoCmd(ref isOK, 0)[0];
                                    }
                                    if (isOK)
                                    {
                                        getHorizontalPositionValue = (int)shiftPoint.X;
                                        getVerticalPositionValue = (int)shiftPoint.Y;
                                        if (shiftHorcomparedCnt != 0)
                                        {
                                            if (getHorizontalPositionValue == oldShiftValueHor)
                                            {
                                                shiftHorcomparedCnt--;
                                            }
                                            else
                                            {
                                                shiftHorcomparedCnt = 1;
                                            }
                                            oldShiftValueHor = getHorizontalPositionValue;
                                        }
                                        if (shiftVercomparedCnt != 0)
                                        {
                                            if (getVerticalPositionValue == oldShiftValueVer)
                                            {
                                                shiftVercomparedCnt--;
                                            }
                                            else
                                            {
                                                shiftVercomparedCnt = 1;
                                            }
                                            oldShiftValueVer = getVerticalPositionValue;
                                        }
                                    }
                                }
                                // An axis that is not settable is marked settled at once, so it
                                // does not hold up the loop.
                                if (IsLensZoomSet && zoomComparedCnt != 0)
                                {
                                    if (pjController != null)
                                    {
                                        getLensZoomValue = pjController.LensController.GetLensZoomCmd(ref isOK)[0];
                                    }
                                    if (isOK)
                                    {
                                        if (getLensZoomValue == oldZoomValueHor)
                                        {
                                            zoomComparedCnt--;
                                        }
                                        else
                                        {
                                            zoomComparedCnt = 1;
                                        }
                                        oldZoomValueHor = getLensZoomValue;
                                    }
                                }
                                else
                                {
                                    zoomComparedCnt = 0;
                                }
                                if (IsLensFocusSet && focusComparedCnt != 0)
                                {
                                    if (pjController != null)
                                    {
                                        getLensFocusValue = pjController.LensController.GetLensFocusCmd(ref isOK)[0];
                                    }
                                    if (isOK)
                                    {
                                        if (getLensFocusValue == oldFocusValueHor)
                                        {
                                            focusComparedCnt--;
                                        }
                                        else
                                        {
                                            focusComparedCnt = 1;
                                        }
                                        oldFocusValueHor = getLensFocusValue;
                                    }
                                }
                                else
                                {
                                    focusComparedCnt = 0;
                                }
                                if (IsPeripheryFocusCard && IsPeripheryFocusSet && peripheryFocusComparedCnt != 0)
                                {
                                    if (pjController != null)
                                    {
                                        getPeripheryFocusValue = pjController.LensController.GetLensPeripheryFocusCmd(ref isOK)[0];
                                    }
                                    if (isOK)
                                    {
                                        if (getPeripheryFocusValue == oldPeripheryFocusValueHor)
                                        {
                                            peripheryFocusComparedCnt--;
                                        }
                                        else
                                        {
                                            peripheryFocusComparedCnt = 1;
                                        }
                                        oldPeripheryFocusValueHor = getPeripheryFocusValue;
                                    }
                                }
                                else
                                {
                                    peripheryFocusComparedCnt = 0;
                                }
                            }));
                            Task.WaitAll(ll.ToArray());
                            ll.Clear();

                            //画面に値を設定する
                            if (shiftHorcomparedCnt == 0 && shiftVercomparedCnt == 0 && zoomComparedCnt == 0 && focusComparedCnt == 0 && peripheryFocusComparedCnt == 0)
                            {
                                // Once all five counters are 0, all ten properties are set on the
                                // UI thread through the dispatcher. Axes that were never read are
                                // written with 0, their starting reading.
                                findBool = false;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    HorizontalPositionValue = getHorizontalPositionValue;
                                    VerticalPositionValue = getVerticalPositionValue;
                                    LensZoomValue = getLensZoomValue;
                                    LensFocusValue = getLensFocusValue;
                                    PeripheryFocusValue = getPeripheryFocusValue;
                                    CurrHorizontalPositionValue = getHorizontalPositionValue;
                                    CurrVerticalPositionValue = getVerticalPositionValue;
                                    CurrLensZoomValue = getLensZoomValue;
                                    CurrLensFocusValue = getLensFocusValue;
                                    CurrPeripheryFocusValue = getPeripheryFocusValue;
                                    
                                });
                            }
                        }
                        break;
                }
                millisecondTime = sw.Elapsed.TotalSeconds;
            }
            // After the loop, oldMove and findBool are reset, so the next movement clears the
            // queue and the next polling can run, even after UnLoaded cleared findBool.
            sw.Stop();
            sw.Restart();
            oldMove = MoveDirections.None;
            findBool = true;
        }

        /// <summary>
        /// キャンドの確認
        /// </summary>
        /// <param name="lensCommandType"></param>
        /// <returns></returns>
        private bool CheckCommandIsSupport(LensCommandType lensCommandType)
        {
            // Maps a command type to the capability flags set in Loaded: periphery focus needs
            // both of its flags, calibration needs any settable axis, and any other type returns
            // false.
            switch (lensCommandType)
            {
                case LensCommandType.Shift:
                    if (IsShiftPositionSet)
                    {
                        return true;
                    }
                    break;
                case LensCommandType.Zoom:
                    if (IsLensZoomSet)
                    {
                        return true;
                    }
                    break;
                case LensCommandType.Focus:
                    if (IsLensFocusSet)
                    {
                        return true;
                    }
                    break;
                case LensCommandType.PeripheryFocus:
                    if (IsPeripheryFocusCard && IsPeripheryFocusSet)
                    {
                        return true;
                    }
                    break;
                case LensCommandType.Calibration:
                    if (IsShiftPositionSet || IsLensZoomSet || IsLensFocusSet || (IsPeripheryFocusCard && IsPeripheryFocusSet))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
    }
}
