/*
 * Holds the reset and send commands of the black-level page's view model, which push black-level
 * and edge-blending changes to the projector through pjController.EdgeBlendingController. RgbLink
 * and ResetColor edit the page's R/G/B values and the shared _ebAdjustData, then send it with a
 * command code kept in the SEND_CODE field. ResetOverlapped zeroes one border area and then calls
 * ResetColor, using the isResetData and isBlackBorderAreaReset flags to fold that into one undo
 * record and one send. SendDataMode is the general send path; it sends nothing while IsInit is
 * true, which ResetColor sets for the duration of its value changes. Each editing command brackets
 * its changes with GetUndoOldData and SetUndoHistoryData so the step can be undone.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;
using LorviZa.Common;
using LorviZa.Controller;
using static LorviZa.Controller.ProjectorEdgeBlendingController;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using LorviZa.Views.Windows;
using Form = System.Windows.Forms.Form;
using CommonEnum = LorviZa.Common.CommonEnum;


namespace LorviZa.ViewModels.ProjectorOnsite
{
    /// <summary>
    /// 投影仪黑电平调整页面的视图模型
    /// </summary>
    public partial class ProjectorBlackLevelOnsiteViewModel : BasePageViewModel
    {
        /// <summary>
        /// 切换RGB联动状态并发送指令
        /// </summary>
        /// <param name="type">调整颜色类型</param>
        [RelayCommand]
        public void RgbLink(CommonEnum.EdgeBlendingColorType type)
        {
            // The exception is thrown and caught in the same method, so a missing controller is
            // logged and the command ends as a no-op instead of failing further up; the
            // CommunityToolkit [RelayCommand] attribute exposes this method to the view as
            // RgbLinkCommand.
            try
            {
                DebugInfo.GetLocation();
                if (pjController == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            // Takes the undo snapshot before any value changes; SetUndoHistoryData after the
            // dialog records the state that follows the toggle.
            GetUndoOldData();
            ProgressBarWindow.ShowDialog(() =>
            {
                // The target object id is set on the shared controller before every send in the
                // switch, so the commands reach the projector this page is editing.
                pjController.EdgeBlendingController.Objectid = ObjectId;
                switch (type)
                {
                    // Each case sends _ebAdjustData twice: once right after the link flag is
                    // toggled, and once after G and B are made equal to R under a second code.
                    case CommonEnum.EdgeBlendingColorType.NonOverlappedColor:
                        // lockedChanging stays false for the toggle and first send and is set to
                        // true before R is copied into G and B and the second send.
                        lockedChanging = false;
                        IsNonOverlappedRgbLinked = !IsNonOverlappedRgbLinked;
                        SEND_CODE = 22101u;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        SEND_CODE = 22102u;
                        // Copying R into G and B makes the three channels equal, e.g. R=10, G=3,
                        // B=7 becomes 10, 10, 10, and this happens whichever way the flag was
                        // toggled.
                        NonOverlappedGValue = NonOverlappedRValue;
                        NonOverlappedBValue = NonOverlappedRValue;
                        lockedChanging = true;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColor:
                        lockedChanging = false;
                        IsBorderBlackRgbLinked = !IsBorderBlackRgbLinked;
                        SEND_CODE = 23101u;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        SEND_CODE = 23102u;
                        BackBorderGValue = BackBorderRValue;
                        BackBorderBValue = BackBorderRValue;
                        lockedChanging = true;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        break;
                    // For the four border sides, the first send uses SEND_CODE as it stands when
                    // the case starts; only the second send uses a code picked here, from the
                    // 25xxx range when IsShowAdjustmentPoint is true and the 24xxx range
                    // otherwise.
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft:
                        lockedChanging = false;
                        IsBorderBlackLeftRgbLinked = !IsBorderBlackLeftRgbLinked;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25112u;
                        }
                        else
                        {
                            SEND_CODE = 24112u;
                        }

                        BackBorderGValueLeft = BackBorderRValueLeft;
                        BackBorderBValueLeft = BackBorderRValueLeft;
                        lockedChanging = true;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper:
                        lockedChanging = false;
                        IsBorderBlackUpperRgbLinked = !IsBorderBlackUpperRgbLinked;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25212u;
                        }
                        else
                        {
                            SEND_CODE = 24212u;
                        }

                        BackBorderGValueUpper = BackBorderRValueUpper;
                        BackBorderBValueUpper = BackBorderRValueUpper;
                        lockedChanging = true;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorRight:
                        lockedChanging = false;
                        IsBorderBlackRightRgbLinked = !IsBorderBlackRightRgbLinked;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25312u;
                        }
                        else
                        {
                            SEND_CODE = 24312u;
                        }

                        BackBorderGValueRight = BackBorderRValueRight;
                        BackBorderBValueRight = BackBorderRValueRight;
                        lockedChanging = true;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom:
                        lockedChanging = false;
                        IsBorderBlackLowerRgbLinked = !IsBorderBlackLowerRgbLinked;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25412u;
                        }
                        else
                        {
                            SEND_CODE = 24412u;
                        }

                        BackBorderGValueLower = BackBorderRValueLower;
                        BackBorderBValueLower = BackBorderRValueLower;
                        lockedChanging = true;
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        break;
                    // Any other color type changes nothing and sends nothing, but the undo
                    // snapshot taken above is still followed by SetUndoHistoryData.
                    default:
                        break;
                }
            });
            // Records the new state for undo; this ordering assumes ShowDialog has run the action
            // to completion by the time it returns.
            SetUndoHistoryData();

        }

        /// <summary>
        /// 发送指令,并重置颜色为0
        /// </summary>
        /// <param name="type">调整颜色类型</param>
        [RelayCommand]
        public void ResetColor(CommonEnum.EdgeBlendingColorType type)
        {
            // Unlike RgbLink, this method also needs _ebAdjustData and _edgeBlendingPanel, because
            // it writes colors into the data and may rebuild the panel's individual data.
            try
            {
                DebugInfo.GetLocation();
                if (_ebAdjustData == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                }

                if (_edgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }

                if (pjController == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            ProgressBarWindow.ShowDialog(() =>
            {
                // isResetColorData is true only while this action runs and is cleared at its end.
                isResetColorData = true;
                // When called from ResetOverlapped, isResetData is true and the caller has already
                // taken the undo snapshot and will record the history itself, so both steps are
                // skipped here to keep one undo entry.
                if (!isResetData)
                {
                    GetUndoOldData();
                }
                switch (type)
                {
                    case CommonEnum.EdgeBlendingColorType.NonOverlappedColor:
                        // IsInit stays true while the R/G/B properties are set to zero;
                        // SendDataMode sends nothing in that state, so the only send is the one
                        // after the switch.
                        IsInit = true;
                        SEND_CODE = 22100u;
                        NonOverlappedRValue = 0;
                        NonOverlappedGValue = 0;
                        NonOverlappedBValue = 0;
                        // The zero color is written both to the live data and to
                        // edgeBlendBLDataHistory, so the stored history matches what is about to
                        // be sent.
                        _ebAdjustData.EbBrightInside.Color =
                            (Utilities.Utilities.RgbToLong(NonOverlappedRValue, NonOverlappedGValue, NonOverlappedBValue).ToString());
                        edgeBlendBLDataHistory.EbBrightInside.Color =
                            (Utilities.Utilities.RgbToLong(NonOverlappedRValue, NonOverlappedGValue, NonOverlappedBValue).ToString());
                        // The panel's individual data is rebuilt only when no RGB change is
                        // already in progress, as flagged by _isRgbChanging.
                        if (!_isRgbChanging)
                        {
                            _edgeBlendingPanel.MakeIndividualData();
                        }

                        // A reset always unlinks the channels, so InterLocked is always written as
                        // 0 on both the live and history data.
                        IsNonOverlappedRgbLinked = false;
                        _ebAdjustData.EbBrightInside.InterLocked = IsNonOverlappedRgbLinked ? 1 : 0;
                        edgeBlendBLDataHistory.EbBrightInside.InterLocked = IsNonOverlappedRgbLinked ? 1 : 0;
                        IsInit = false;
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColor:
                        IsInit = true;
                        SEND_CODE = 23100u;
                        BackBorderRValue = 0;
                        BackBorderGValue = 0;
                        BackBorderBValue = 0;
                        _ebAdjustData.EbBrightOutside.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValue, BackBorderGValue, BackBorderBValue).ToString());
                        edgeBlendBLDataHistory.EbBrightOutside.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValue, BackBorderGValue, BackBorderBValue).ToString());
                        if (!_isRgbChanging)
                        {
                            _edgeBlendingPanel.MakeIndividualData();
                        }

                        IsBorderBlackRgbLinked = false;
                        _ebAdjustData.EbBrightOutside.InterLocked = IsBorderBlackRgbLinked ? 1 : 0;
                        edgeBlendBLDataHistory.EbBrightOutside.InterLocked = IsBorderBlackRgbLinked ? 1 : 0;
                        IsInit = false;
                        break;
                    // Side resets clear both the edge-blending (Eb) and black-level (Bl) location
                    // colors of that side, and pick the code from the 25xxx range when
                    // IsShowAdjustmentPoint is true and the 24xxx range otherwise.
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft:
                        IsInit = true;
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25110u;
                        }
                        else
                        {
                            SEND_CODE = 24110u;
                        }

                        BackBorderRValueLeft = 0;
                        BackBorderGValueLeft = 0;
                        BackBorderBValueLeft = 0;
                        _ebAdjustData.EbLocationL.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString());
                        _ebAdjustData.BlLocationL.Color =
                            Utilities.Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString();
                        edgeBlendBLDataHistory.EbLocationL.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString());
                        edgeBlendBLDataHistory.BlLocationL.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString());
                        if (!_isRgbChanging)
                        {
                            _edgeBlendingPanel.MakeIndividualData();
                        }

                        IsBorderBlackLeftRgbLinked = false;
                        _ebAdjustData.BlLocationL.InterLocked = IsBorderBlackLeftRgbLinked ? 1 : 0;
                        // The Eb location copies the Bl location's InterLocked value, which keeps
                        // the two locations of one side equal; the history entries copy from the
                        // live Bl value as well, which is 0 here.
                        _ebAdjustData.EbLocationL.InterLocked = _ebAdjustData.BlLocationL.InterLocked;
                        edgeBlendBLDataHistory.BlLocationL.InterLocked = IsBorderBlackLeftRgbLinked ? 1 : 0;
                        edgeBlendBLDataHistory.EbLocationL.InterLocked = _ebAdjustData.BlLocationL.InterLocked;
                        IsInit = false;
                        // When ResetOverlapped started this reset, its area code replaces the
                        // color-reset code and the flag is cleared, so one combined send follows;
                        // for example, a left reset in adjustment-point mode first sets SEND_CODE
                        // to 25110 here, then replaces it with 25100.
                        if (isBlackBorderAreaReset)
                        {
                            SEND_CODE = reset_blackBorderArea_code;
                            isBlackBorderAreaReset = false;
                        }
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper:
                        IsInit = true;
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25210u;
                        }
                        else
                        {
                            SEND_CODE = 24210u;
                        }

                        BackBorderRValueUpper = 0;
                        BackBorderGValueUpper = 0;
                        BackBorderBValueUpper = 0;
                        _ebAdjustData.EbLocationT.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString());
                        _ebAdjustData.BlLocationT.Color =
                            Utilities.Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString();
                        edgeBlendBLDataHistory.EbLocationT.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString());
                        edgeBlendBLDataHistory.BlLocationT.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString());
                        if (!_isRgbChanging)
                        {
                            _edgeBlendingPanel.MakeIndividualData();
                        }

                        IsBorderBlackUpperRgbLinked = false;
                        _ebAdjustData.BlLocationT.InterLocked = IsBorderBlackUpperRgbLinked ? 1 : 0;
                        _ebAdjustData.EbLocationT.InterLocked = _ebAdjustData.BlLocationT.InterLocked;
                        edgeBlendBLDataHistory.BlLocationT.InterLocked = IsBorderBlackUpperRgbLinked ? 1 : 0;
                        edgeBlendBLDataHistory.EbLocationT.InterLocked = _ebAdjustData.BlLocationT.InterLocked;
                        IsInit = false;
                        if (isBlackBorderAreaReset)
                        {
                            SEND_CODE = reset_blackBorderArea_code;
                            isBlackBorderAreaReset = false;
                        }
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorRight:
                        IsInit = true;
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25310u;
                        }
                        else
                        {
                            SEND_CODE = 24310u;
                        }

                        BackBorderRValueRight = 0;
                        BackBorderGValueRight = 0;
                        BackBorderBValueRight = 0;
                        _ebAdjustData.EbLocationR.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString());
                        _ebAdjustData.BlLocationR.Color =
                            Utilities.Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString();
                        edgeBlendBLDataHistory.EbLocationR.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString());
                        edgeBlendBLDataHistory.BlLocationR.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString());
                        if (!_isRgbChanging)
                        {
                            _edgeBlendingPanel.MakeIndividualData();
                        }

                        IsBorderBlackRightRgbLinked = false;
                        _ebAdjustData.BlLocationR.InterLocked = IsBorderBlackRightRgbLinked ? 1 : 0;
                        _ebAdjustData.EbLocationR.InterLocked = _ebAdjustData.BlLocationR.InterLocked;
                        edgeBlendBLDataHistory.BlLocationR.InterLocked = IsBorderBlackRightRgbLinked ? 1 : 0;
                        edgeBlendBLDataHistory.EbLocationR.InterLocked = _ebAdjustData.BlLocationR.InterLocked;
                        IsInit = false;
                        if (isBlackBorderAreaReset)
                        {
                            SEND_CODE = reset_blackBorderArea_code;
                            isBlackBorderAreaReset = false;
                        }
                        break;
                    case CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom:
                        IsInit = true;
                        if (IsShowAdjustmentPoint)
                        {
                            SEND_CODE = 25410u;
                        }
                        else
                        {
                            SEND_CODE = 24410u;
                        }

                        BackBorderRValueLower = 0;
                        BackBorderGValueLower = 0;
                        BackBorderBValueLower = 0;
                        _ebAdjustData.EbLocationB.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString());
                        _ebAdjustData.BlLocationB.Color =
                            Utilities.Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString();
                        edgeBlendBLDataHistory.EbLocationB.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString());
                        edgeBlendBLDataHistory.BlLocationB.Color =
                            (Utilities.Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString());
                        if (!_isRgbChanging)
                        {
                            _edgeBlendingPanel.MakeIndividualData();
                        }

                        IsBorderBlackLowerRgbLinked = false;
                        _ebAdjustData.BlLocationB.InterLocked = IsBorderBlackLowerRgbLinked ? 1 : 0;
                        _ebAdjustData.EbLocationB.InterLocked = _ebAdjustData.BlLocationB.InterLocked;
                        edgeBlendBLDataHistory.BlLocationB.InterLocked = IsBorderBlackLowerRgbLinked ? 1 : 0;
                        edgeBlendBLDataHistory.EbLocationB.InterLocked = _ebAdjustData.BlLocationB.InterLocked;
                        IsInit = false;
                        if (isBlackBorderAreaReset)
                        {
                            SEND_CODE = reset_blackBorderArea_code;
                            isBlackBorderAreaReset = false;
                        }
                        break;
                    default:
                        break;
                }

                // A single send carries every change made in the switch; for an unknown type it
                // sends the current data with whatever SEND_CODE already holds.
                pjController.EdgeBlendingController.Objectid = ObjectId;
                pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                // Only a standalone color reset records history here; ResetOverlapped records it
                // after this method returns.
                if (!isResetData)
                {
                    SetUndoHistoryData();
                }

                // Clearing the flag at the end limits isResetColorData to the span of this reset.
                isResetColorData = false;
            });

        }



        /// <summary>
        /// 黑电平左右上下区域重置按钮
        /// </summary>
        /// <param name="type">左右上下的类型</param>
        [RelayCommand]
        public void ResetOverlapped(CommonEnum.EdgeBlendingLocationType type)
        {
            // pjController is not checked here; ResetColor checks it when it is called below and
            // logs and returns if it is null.
            try
            {
                DebugInfo.GetLocation();
                if (_ebAdjustData == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                }

                if (_edgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            // Both flags must be set before ResetColor is called: isResetData makes it skip its
            // own undo steps, and isBlackBorderAreaReset makes it send reset_blackBorderArea_code
            // instead of its color code.
            isBlackBorderAreaReset = true;
            isResetData = true;
            // The undo snapshot is taken before any area value changes, so one undo step covers
            // both the area reset and the color reset.
            GetUndoOldData();
            switch (type)
            {
                case CommonEnum.EdgeBlendingLocationType.LeftBorderKeystoneArea:
                    // In adjustment-point mode the width, free-shape option, point count and point
                    // arrays are reset; otherwise only the black-border and keystone-area values
                    // are zeroed.
                    if (IsShowAdjustmentPoint)
                    {
                        reset_blackBorderArea_code = 25100u;
                        LeftAdjustmentWidth = 0;
                        LeftFreeShapChecked = false;
                        LeftAdjustmentPointSelectValue = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                        // A new double[33] holds 33 zeros, which replaces the old point array on
                        // the live data instead of clearing it in place.
                        _ebAdjustData.BlLocationL.Points = new double[33];
                        // With geometry shown, only the history array that matches GeometryChecked
                        // is cleared (Points when checked, PointsUnLink when not); without
                        // geometry, both arrays are cleared.
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationL.Points = new double[33];
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationL.PointsUnLink = new double[33];
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationL.Points = new double[33];
                            edgeBlendBLDataHistory.BlLocationL.PointsUnLink = new double[33];
                        }

                        // Resets the left points drawn on the panel to match the zeroed data.
                        _edgeBlendingPanel.ResetAdjustmentLeftPoints();
                    }
                    else
                    {
                        // In this mode the area code is taken from the 24xxx range, and ResetColor
                        // later sends it in place of its own color code.
                        reset_blackBorderArea_code = 24100u;
                        LeftBlackBorderValue = 0;
                        LeftKeystoneAreaValue = 0;
                    }

                    // Resets the side's colors and performs the single send for this area, using
                    // the area code chosen above.
                    ResetColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft);
                    break;
                case CommonEnum.EdgeBlendingLocationType.UpperBorderKeystoneArea:
                    if (IsShowAdjustmentPoint)
                    {
                        reset_blackBorderArea_code = 25200u;
                        UpperAdjustmentWidth = 0;
                        UpperFreeShapChecked = false;
                        UpperAdjustmentPointSelectValue = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                        _ebAdjustData.BlLocationT.Points = new double[33];
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationT.Points = new double[33];
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationT.PointsUnLink = new double[33];
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationT.Points = new double[33];
                            edgeBlendBLDataHistory.BlLocationT.PointsUnLink = new double[33];
                        }

                        _edgeBlendingPanel.ResetAdjustmentUpperPoints();
                    }
                    else
                    {
                        reset_blackBorderArea_code = 24200u;
                        UpperBlackBorderValue = 0;
                        UpperKeystoneAreaValue = 0;
                    }
                    ResetColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper);
                    break;
                case CommonEnum.EdgeBlendingLocationType.RightBorderKeystoneArea:
                    if (IsShowAdjustmentPoint)
                    {
                        reset_blackBorderArea_code = 25300u;
                        RightAdjustmentWidth = 0;
                        RightFreeShapChecked = false;
                        RightAdjustmentPointSelectValue = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                        _ebAdjustData.BlLocationR.Points = new double[33];
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationR.Points = new double[33];
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationR.PointsUnLink = new double[33];
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationR.Points = new double[33];
                            edgeBlendBLDataHistory.BlLocationR.PointsUnLink = new double[33];
                        }

                        _edgeBlendingPanel.ResetAdjustmentRightPoints();
                    }
                    else
                    {
                        reset_blackBorderArea_code = 24300u;
                        RightBlackBorderValue = 0;
                        RightKeystoneAreaValue = 0;
                    }
                    ResetColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorRight);
                    break;
                case CommonEnum.EdgeBlendingLocationType.LowerBorderKeystoneArea:
                    if (IsShowAdjustmentPoint)
                    {
                        reset_blackBorderArea_code = 25400u;
                        LowerAdjustmentWidth = 0;
                        LowerFreeShapChecked = false;
                        LowerAdjustmentPointSelectValue = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                        _ebAdjustData.BlLocationB.Points = new double[33];
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationB.Points = new double[33];
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationB.PointsUnLink = new double[33];
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationB.Points = new double[33];
                            edgeBlendBLDataHistory.BlLocationB.PointsUnLink = new double[33];
                        }

                        _edgeBlendingPanel.ResetAdjustmentLowerPoints();
                    }
                    else
                    {
                        reset_blackBorderArea_code = 24400u;
                        LowerBlackBorderValue = 0;
                        LowerKeystoneAreaValue = 0;
                    }

                    ResetColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom);
                    break;
                default:
                    break;
            }
            // Records the combined area and color reset as one undo entry, since ResetColor
            // skipped its own history step while isResetData was true.
            SetUndoHistoryData();
            // Clearing isResetData after the history is stored lets later standalone ResetColor
            // calls manage their own undo steps again.
            isResetData = false;
        }

        /// <summary>
        /// 向投影机发送指令
        /// </summary>
        public void SendDataMode(uint middlePanelSendCode = 0)
        {
            try
            {
                DebugInfo.GetLocation();
                if (pjController == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            // While IsInit is true, the call is ignored entirely: nothing is sent and no history
            // is written.
            if (!IsInit)
            {
                // A nonzero middlePanelSendCode replaces SEND_CODE and stays there for later
                // sends; the default 0 keeps the code set by the last command.
                if (middlePanelSendCode != 0)
                {
                    SEND_CODE = middlePanelSendCode;
                }

                // The command carries the current SEND_CODE and the page's _ebAdjustData as its
                // data.
                var edgeBlendingCommand = new ProjectorEdgeBlendingCommand()
                {
                    commandCode = SEND_CODE,
                    commandType = ProjectorEdgeBlendingCommandType.EdgeBlending,
                    edgeBlendData = _ebAdjustData
                };

                pjController.EdgeBlendingController.Objectid = ObjectId;
                // The command runs on a thread-pool task that is not awaited, so this method
                // returns before the send finishes, and any exception from OnSetEdgeBlending is
                // not observed here.
                Task.Run(() =>
                    pjController.EdgeBlendingController.OnSetEdgeBlending(edgeBlendingCommand));

                // The history is written right after the task is queued, without waiting for the
                // send to finish.
                SetUndoHistoryData(false);
            }
        }
        /// <summary>
        /// 设置Geometry会被取消掉，黑电平按照之前保存的参数继续工作
        /// </summary>
        /// <param name="value">黑电平是否可用</param>
        public void SendGeometry(int value)
        {
            // The null-conditional call makes this do nothing on the projector when pjController
            // is null; the undo flag below is still updated.
            pjController?.EdgeBlendingController.SendProjectorEBBLAreaCmd(value, null);
            // isUndoOldGeometryCheckedValue ends up true exactly when value is 0 and false for any
            // other value.
            if (value == 0)
            {
                isUndoOldGeometryCheckedValue = true;
            }
            else
            {
                isUndoOldGeometryCheckedValue = false;
            }
        }


        /// <summary>
        /// 向投影机发送指令
        /// </summary>
        /// <param name="value">向投影机发送指令</param>
        public void SendTestPattern(int value)
        {
            // Passes value to the controller's test-pattern command; when pjController is null,
            // nothing is sent.
            pjController?.EdgeBlendingController.SendProjectorTestPatternCmd(value, null);
        }

        /// <summary>
        /// 是否决定接收调整的启用
        /// </summary>
        /// <param name="value">启用值</param>
        public void SendrEdgeBlendingMode(int value)
        {
            // Passes value to the controller's edge-blending mode command; when pjController is
            // null, nothing is sent.
            pjController?.EdgeBlendingController.SendProjectorEBModeCmd(value, null);
        }

        /// <summary>
        /// blackLevelMarker 按钮启用/禁用检测方法
        /// </summary>
        private void CheckBlackLevelMarkerEnable()
        {
            // Since && binds tighter than ||, the marker is enabled when at least one area is both
            // shown and has free shape checked; e.g. a hidden left area with free shape checked
            // does not count.
            if (IsShowLeftArea && LeftFreeShapChecked || IsShowUpperArea && UpperFreeShapChecked || IsShowRightArea && RightFreeShapChecked || IsShowLowerArea && LowerFreeShapChecked)
            {
                IsEnableMarker = true;
            }
            else
            {
                // When no shown area uses free shape, the marker is both disabled and unchecked,
                // so it cannot stay on while unusable.
                IsEnableMarker = false;
                MarkersChecked = false;
            }

            // The panel is told the resulting MarkersChecked value in both branches, as long as a
            // panel is attached.
            if (_edgeBlendingPanel != null) _edgeBlendingPanel.SetBlackLevelMarkerShow(MarkersChecked);
        }

        public void SendMarks(int value)
        {
        }
    }
}
