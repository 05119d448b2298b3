/*
 * Turns lens requests into MIS-protocol custom commands sent through PjDeviceControlService, then
 * reads the affected value back from the device and hands it to an optional callback. Requests
 * arrive as LensCommand objects, either queued through SendCommand and later drained by the
 * ProcessCmdCallback override, or as direct calls to the public senders. The queue handler picks a
 * sender from commandType, speedType, isButton and lLensDirection. Every sender except calibration
 * follows a write with a call to GetLensInfoCmd, GetLensZoomCmd, GetLensFocusCmd or
 * GetLensPeripheryFocusCmd, which return fixed-size lists whose first element is the current
 * value. The remaining methods are single reads or writes for command support, colour aberration,
 * image surface correction, calibration options and zoom motor mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;

namespace LorviZa.Controller
{
    /// <summary>
    /// Drives the projector lens through the LENS command set. Commands are queued and
    /// handled one at a time by ProcessCmdCallback. Direct calls also work. Every public entry
    /// point does nothing, or returns a neutral value, while PjServiceConnectStatus is nonzero.
    /// </summary>
    public class LensController : BaseController
    {
        /// <summary>
        /// The device is set after construction through SetIIAPjDevice. Every service call passes
        /// it as it stands, including before it has been set.
        /// </summary>
        private IIAPjDevice _pjDevice = null;
        /// <summary>
        /// Created together with the controller and used for every write, read and support probe in
        /// this class, so all device traffic goes through this one instance and the device held in
        /// _pjDevice.
        /// </summary>
        PjDeviceControlService _pjService = new PjDeviceControlService();
        /// <summary>
        /// Zero means usable. Each method checks this first, so any nonzero value turns all sends
        /// into no-ops and all reads into zero or false results.
        /// </summary>
        uint _pjServiceConnectStatus = 0;
        object _currentData = null;

        // 控制命令
        public class LensCommand
        {
            /// <summary>
            /// Compared against LensSpeedType values. PositionSpeedType selects an absolute move,
            /// SpeedType a continuous v2 move, and UnSupportLens the legacy absolute command even
            /// for buttons.
            /// </summary>
            public int speedType = 0;
            /// <summary>
            /// Selects which case of ProcessCmdCallback decodes the remaining fields. Shift, Zoom,
            /// Focus, PeripheryFocus and Calibration each use a different subset of them.
            /// </summary>
            public LensCommandType commandType;
            /// <summary>
            /// For zoom, focus and periphery focus, this field carries the absolute value.
            /// lLensVert is only read for shift.
            /// </summary>
            public int lLensHor = 0;
            /// <summary>
            /// Vertical target for a position shift with direction 1, and the vertical half of the
            /// legacy LensShift call, which always carries lLensHor and lLensVert together.
            /// </summary>
            public int lLensVert = 0;
            /// <summary>
            /// For position shifts, 1 means vertical and anything else means horizontal. For speed
            /// and button commands, the value is passed through as the device direction code.
            /// </summary>
            public int lLensDirection = 0;
            /// <summary>
            /// Sent as the second of the two Type 1 values in the v2 speed commands. The direction
            /// is sent first.
            /// </summary>
            public int lLensSpeed = 0;
            /// <summary>
            /// Sent as valueIdx of the LENS CALIBRATION command. Valid indices are the ones paired
            /// with option names by GetLensCalibrationCmdList.
            /// </summary>
            public int lLensCalibration = 0;
            /// <summary>
            /// When set on a Shift command, it overrides every other field and sends the lens home.
            /// </summary>
            public bool homePosition = false;
            /// <summary>
            /// Ignored when speedType is PositionSpeedType and for calibration. Otherwise it
            /// selects the stepwise LENS SHIFT, LENS ZOOM, LENS FOCUS or LENS PERIPHERY FOCUS
            /// command, unless speedType is UnSupportLens.
            /// </summary>
            public bool isButton = false;
            /// <summary>
            /// Receives the value read back after the move. That is a Point for shift and home, an
            /// int for zoom and focus, and a LensCalibrationResult for calibration. It is not
            /// called when the device is disconnected.
            /// </summary>
            public Action<object> callback = null;
            public bool isTask = true;
        }
        public LensController()
        {
        }
        /// <summary>
        /// Replaces the device for every later call, including commands that are already waiting in
        /// the queue, because each sender reads _pjDevice only at the moment it runs.
        /// </summary>
        public void SetIIAPjDevice(IIAPjDevice pjDevice)
        {
            _pjDevice = pjDevice;
        }

        /// <summary>
        /// Every sender and reader reads this at entry. A change takes effect on the next call and
        /// also applies to queued commands that have not yet been processed.
        /// </summary>
        public uint PjServiceConnectStatus
        {
            get { return _pjServiceConnectStatus; }
            set { _pjServiceConnectStatus = value; }
        }
        #region 控制button按压和抬起
        /// <summary>
        /// The four direction handlers behave identically. The device direction comes from
        /// command.lLensDirection, not from which handler was called, and the command goes to
        /// SendCommand like the other queued moves.
        /// </summary>
        public void OnUp(LensCommand command)
        {
            SendCommand(command);
        }
        public void OnDown(LensCommand command)
        {
            SendCommand(command);
        }
        public void OnLeft(LensCommand command)
        {
            SendCommand(command);
        }
        public void OnRight(LensCommand command)
        {
            SendCommand(command);
        }
        /// <summary>
        /// Pending queued moves are discarded first, so they cannot run after the lens has gone
        /// home. Home is then sent at once instead of being queued.
        /// </summary>
        public void OnHome(LensCommand command)
        {
            ClearQueue();
            // SendHomeCmd takes no lock of its own. The queued path, by contrast, runs its sends
            // under the queue lock in ProcessCmdCallback.
            SendHomeCmd(command.callback);
        }
        /// <summary>
        /// The queue is cleared so that earlier moves do not run after calibration starts. The
        /// calibration request itself still goes through the queue.
        /// </summary>
        public void OnLensCalibration(LensCommand command)
        {
            ClearQueue();
            SendCommand(command);
        }
        #endregion
        #region 队列指令
        /// <summary>
        /// Takes at most one command per call. The device I/O and the callback both run while the
        /// queue lock is held.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            // Any other code that locks this same queue object waits until the current command,
            // its read-back and its callback have all finished. A slow device reply therefore
            // delays that code for the whole exchange.
            lock (cmdQueue)
            {
                // An empty queue makes the call a no-op. A later call picks up whatever has been
                // enqueued since.
                if (cmdQueue.Count > 0)
                {
                    // The cast throws if any object other than a LensCommand was enqueued. A null
                    // entry passes the cast but fails on the next field access.
                    LensCommand command = (LensCommand)cmdQueue.Dequeue();
                    // The command has already been dequeued here. A disconnected device therefore
                    // drops it rather than keeping it for later.
                    if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
                    {
                        return;
                    }
                    switch (command.commandType)
                    {
                        case LensCommandType.Shift:
                            {
                                if (command.homePosition)
                                {
                                    SendHomeCmd(command.callback);
                                    return;
                                }

                                // An absolute position needs just one axis per command. Direction
                                // 1 sends vertical from lLensVert. Any other direction sends
                                // horizontal from lLensHor.
                                if (command.speedType == (int)LensSpeedType.PositionSpeedType)
                                {
                                    // Example: direction 1 with lLensVert 300 sends LENS POSITION
                                    // VERTICAL with value 300. Direction 0 or 2 sends lLensHor
                                    // through LENS POSITION HORIZONTAL instead, and lLensVert is
                                    // then ignored.
                                    if (command.lLensDirection == 1)
                                    {
                                        SendLensPositionVCmd(command.lLensVert, command.callback);
                                    }
                                    else
                                    {
                                        SendLensPositionHCmd(command.lLensHor, command.callback);
                                    }
                                }
                                else
                                {
                                    // Buttons use the stepwise command unless the lens is marked
                                    // UnSupportLens. In that case the absolute shift values are
                                    // sent instead.
                                    if (command.isButton)
                                    {
                                        // Example: isButton with speedType SpeedType takes this
                                        // path and sends the LENS SHIFT button command with
                                        // lLensDirection as valueIdx. The same button with
                                        // UnSupportLens sends lLensHor and lLensVert through the
                                        // legacy shift.
                                        if (command.speedType != (int)LensSpeedType.UnSupportLens)
                                        {
                                            SendLensShiftButtonCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            // Both axes go out in one LensShift call.
                                            // SendLensInfoCmd decides which axis is read back from
                                            // which of the two values is nonzero.
                                            SendLensInfoCmd(command.lLensHor, command.lLensVert, command.callback);
                                        }

                                    }
                                    else
                                    {
                                        // Without a button, only SpeedType uses the continuous v2
                                        // command. Every other speed type falls back to the
                                        // absolute shift.
                                        if (command.speedType == (int)LensSpeedType.SpeedType)
                                        {
                                            // Direction and speed are sent as the two values of
                                            // LENS SHIFT v2. The read-back axis is chosen from the
                                            // direction code.
                                            SendLensShiftSpeedCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            SendLensInfoCmd(command.lLensHor, command.lLensVert, command.callback);
                                        }
                                    }
                                }
                            }
                            break;
                        case LensCommandType.Zoom:
                            {
                                // Zoom, focus and periphery focus share this decoding: position,
                                // then button, then speed, otherwise absolute. In every case the
                                // absolute value comes from lLensHor.
                                if (command.speedType == (int)LensSpeedType.PositionSpeedType)
                                {
                                    SendLensPositionZoomCmd(command.lLensHor, command.callback);
                                }
                                else
                                {
                                    if (command.isButton)
                                    {
                                        if (command.speedType != (int)LensSpeedType.UnSupportLens)
                                        {
                                            // Only the direction code is sent, as valueIdx of the
                                            // LENS ZOOM command. The callback then gets the zoom
                                            // position read through LENS POSITION ZOOM.
                                            SendLensZoomButtonCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            // The legacy path passes lLensHor to the service's
                                            // LensZoom call as an absolute zoom value.
                                            SendZoomCmd(command.lLensHor, command.callback);
                                        }
                                    }
                                    else
                                    {
                                        if (command.speedType == (int)LensSpeedType.SpeedType)
                                        {
                                            SendLensZoomSpeedCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            SendZoomCmd(command.lLensHor, command.callback);
                                        }
                                    }
                                }
                            }
                            break;
                        case LensCommandType.Focus:
                            {
                                if (command.speedType == (int)LensSpeedType.PositionSpeedType)
                                {
                                    // Same four-way decoding as zoom, using the focus senders.
                                    // Every branch reads back LENS POSITION FOCUS, so the callback
                                    // always receives an int.
                                    SendLensPositionFocusCmd(command.lLensHor, command.callback);
                                }
                                else
                                {
                                    if (command.isButton)
                                    {
                                        if (command.speedType != (int)LensSpeedType.UnSupportLens)
                                        {
                                            SendLensFocusButtonCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            SendFocusCmd(command.lLensHor, command.callback);
                                        }
                                    }
                                    else
                                    {
                                        if (command.speedType == (int)LensSpeedType.SpeedType)
                                        {
                                            SendLensFocusSpeedCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            SendFocusCmd(command.lLensHor, command.callback);
                                        }
                                    }
                                }
                            }
                            break;
                        case LensCommandType.PeripheryFocus:
                            {
                                if (command.speedType == (int)LensSpeedType.PositionSpeedType)
                                {
                                    // In the legacy and button branches below, periphery focus has
                                    // no dedicated service call. Both use a LENS PERIPHERY FOCUS
                                    // custom command that carries its value in valueIdx.
                                    SendLensPositionPeripheryFocusCmd(command.lLensHor, command.callback);
                                }
                                else
                                {
                                    if (command.isButton)
                                    {
                                        if (command.speedType != (int)LensSpeedType.UnSupportLens)
                                        {
                                            SendLensPeripheryFocusButtonCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            SendPeripheryFocusCmd(command.lLensHor, command.callback);
                                        }
                                    }
                                    else
                                    {
                                        if (command.speedType == (int)LensSpeedType.SpeedType)
                                        {
                                            SendLensPeripheryFocusSpeedCmd(command.lLensDirection, command.lLensSpeed, command.callback);
                                        }
                                        else
                                        {
                                            SendPeripheryFocusCmd(command.lLensHor, command.callback);
                                        }
                                    }
                                }
                            }
                            break;
                        // Calibration ignores speedType and isButton and uses only
                        // lLensCalibration.
                        case LensCommandType.Calibration:
                            {
                                // As in the other cases, the callback runs inside the queue lock
                                // taken above.
                                SendCalibrationCmd(command.lLensCalibration, command.callback);
                                break;
                            }
                        // Unknown command types are dequeued and silently dropped.
                        default:
                            break;
                    }
                }
            }
        }
        #endregion
        #region Lens 相关 指令
        /// <summary>
        /// Sends both axes in one legacy shift. It then reads back only the axis that was moved. If
        /// both values are nonzero, vertical wins because it is assigned last.
        /// </summary>
        private void SendLensInfoCmd(int lLensShiftHor, int lLensShiftVer, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Both values are passed even when one of them is zero. The zero value is not skipped,
            // so the device receives both axes in a single command.
            _pjService.LensShift(_pjDevice, lLensShiftHor, lLensShiftVer);

            bool isOK = true;
            // Stays 0 when both values are zero. That 0 is then passed unchanged to GetLensInfoCmd
            // as its direction.
            int direction = 0;
            // Example: (200, 0) reads back horizontally and (0, -50) vertically. Any negative
            // value counts as nonzero.
            if (lLensShiftHor != 0)
            {
                direction = (int)LensPostionKind.Horizont;
            }
            if (lLensShiftVer != 0)
            {
                direction = (int)LensPostionKind.Vertical;
            }
            // Element 0 holds the current position: X is horizontal and Y is vertical. The
            // read-back status in isOK is not checked, so a failed read yields zeros.
            Point postion = this.GetLensInfoCmd(ref isOK, direction)[0];
            if (callback != null)
            {
                callback(postion);
            }
        }
        /// <summary>
        /// Absolute horizontal move. The callback gets the position point with only X refreshed
        /// from the device.
        /// </summary>
        public void SendLensPositionHCmd(int lLensShiftHor, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var values = new IIAPjCmdValueSetOther[] {
                    
                    new IIAPjCmdValueSetOther
                    {
                        // Every Other-style value in this file is tagged Type 1. The readers only
                        // trust a returned value whose Type is 1.
                        Type = 1,
                        Value = lLensShiftHor
                        
                    }
                };
            // Category LENS with an item naming the axis. GetLensInfoCmd reads the same item back,
            // so the read-back reflects this command's axis.
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION HORIZONTAL",
                values);

            bool isOK = true;
            // Y of the returned point stays 0 here because only the horizontal item is queried. X
            // carries the new horizontal position.
            Point postion = this.GetLensInfoCmd(ref isOK, (int)LensPostionKind.Horizont)[0];
            if (callback != null)
            {
                callback(postion);
            }
        }
        /// <summary>
        /// Absolute vertical move. The callback gets the position point with only Y refreshed from
        /// the device.
        /// </summary>
        public void SendLensPositionVCmd(int lLensShiftVer, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var values = new IIAPjCmdValueSetOther[] {
                    
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensShiftVer
                        
                    }
                };
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION VERTICAL",
                values);

            bool isOK = true;
            // X of the returned point stays 0 because only the vertical item is queried. Y carries
            // the new vertical position.
            Point postion = this.GetLensInfoCmd(ref isOK, (int)LensPostionKind.Vertical)[0];
            if (callback != null)
            {
                callback(postion);
            }
        }
        /// <summary>
        /// 发送home指令
        /// </summary>
        public void SendHomeCmd(Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // After homing, both axes are read back, because home moves them together.
            _pjService.LensHome(_pjDevice);

            bool isOK = true;
            // With All, GetLensInfoCmd sets isOK true only when both axis reads succeed, but the
            // flag is not consulted before the callback runs.
            Point postion = this.GetLensInfoCmd(ref isOK, (int)LensPostionKind.All)[0];
            if (callback != null)
            {
                callback(postion);
            }
        }
        /// <summary>
        /// 发送Zoom指令
        /// </summary>
        public void SendZoomCmd(int lLensZoom, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Absolute zoom through the service's LensZoom. The read-back still uses the LENS
            // POSITION ZOOM item, whichever command set the value.
            _pjService.LensZoom(_pjDevice, lLensZoom);
            bool isOK = true;
            // Element 0 is the current zoom. Elements 1 and 2, the minimum and maximum, are not
            // passed on.
            int value = this.GetLensZoomCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        /// <summary>
        /// 发送Zoom指令
        /// </summary>
        public void SendLensPositionZoomCmd(int lLensZoom, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var values = new IIAPjCmdValueSetOther[] {

                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensZoom

                    }
                };
            // Uses the same single Type 1 value shape as the position shift senders, with item
            // LENS POSITION ZOOM. GetLensZoomCmd reads that same item back.
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION ZOOM",
                values);
            bool isOK = true;
            int value = this.GetLensZoomCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }

        /// <summary>
        /// 发送Focus指令
        /// </summary>
        private void SendFocusCmd(int lLensFocus, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Absolute focus through the service's LensFocus. The read-back uses LENS POSITION
            // FOCUS.
            _pjService.LensFocus(_pjDevice, lLensFocus);
            bool isOK = true;
            int value = this.GetLensFocusCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }

        /// <summary>
        /// 发送Focus指令
        /// </summary>
        public void SendLensPositionFocusCmd(int lLensFocus, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var values = new IIAPjCmdValueSetOther[] {

                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensFocus

                    }
                };
            // Same shape as the zoom position sender, with item LENS POSITION FOCUS. The read-back
            // queries that same item.
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION FOCUS",
                values);
            bool isOK = true;
            int value = this.GetLensFocusCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        /// <summary>
        /// 发送LENS PERIPHERY FOCUS指令
        /// </summary>
        private void SendPeripheryFocusCmd(int lLensPeripheryFocus, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // The absolute value goes in valueIdx under category and item LENS PERIPHERY FOCUS.
            // That is the same pair and slot SendLensPeripheryFocusButtonCmd uses for its
            // direction code, so the device cannot tell the two senders apart.
            var valueSet = new IIAPjCmdValueSet
            {
                valueIdx = lLensPeripheryFocus
            };

            _pjService.SetCustomCommand(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS PERIPHERY FOCUS",
                "LENS PERIPHERY FOCUS",
                ref valueSet);
            bool isOK = true;
            int value = this.GetLensPeripheryFocusCmd(ref isOK)[0]; ;
            if (callback != null)
            {
                callback(value);
            }
        }

        /// <summary>
        /// 发送LENS PERIPHERY FOCUS指令
        /// </summary>
        public void SendLensPositionPeripheryFocusCmd(int lLensPeripheryFocus, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var values = new IIAPjCmdValueSetOther[] {

                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensPeripheryFocus

                    }
                };
            // Uses item LENS POSITION PERIPHERY FOCUS under LENS. GetLensPeripheryFocusCmd reads
            // the same item back.
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION PERIPHERY FOCUS",
                values);
            bool isOK = true;
            int value = this.GetLensPeripheryFocusCmd(ref isOK)[0]; ;
            if (callback != null)
            {
                callback(value);
            }
        }

        /// <summary>
        /// 发送Lens Calibration指令
        /// </summary>
        public void SendCalibrationCmd(int lLensCalibration, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // lLensCalibration is sent as valueIdx, so it must be one of the indices returned in
            // GetLensCalibrationCmdList.
            var valueSet = new IIAPjCmdValueSet
            {
                valueIdx = lLensCalibration
            };

            _pjService.SetCustomCommand(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS CALIBRATION",
                "LENS CALIBRATION",
                ref valueSet);

            // No read-back follows this command. The callback receives a newly constructed
            // LensCalibrationResult.
            var result = new LensCalibrationResult();
            if (callback != null)
            {
                callback(result);
            }
        }
        #endregion
        #region 批量控制指令
        /// <summary>
        /// 发送lens shift速度指令
        /// </summary>
        private void SendLensShiftSpeedCmd(int lLensShiftDirection, int lLensShiftSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // The order of the two values matters: the first is the direction code and the second
            // the speed. The zoom, focus and periphery v2 senders use the same order.
            var values = new IIAPjCmdValueSetOther[] {
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensShiftDirection
                    },
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensShiftSpeed
                    },
                };
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS SHIFT v2",
                values);

            bool isOK = true;
            int direction = 0;
            // LEFT and RIGHT are read back on the horizontal axis. Every other direction code is
            // read back on the vertical axis.
            if (lLensShiftDirection == (int)IIAPjLens_Shift_Kind.LEFT || lLensShiftDirection == (int)IIAPjLens_Shift_Kind.RIGHT)
            {
                direction = (int)LensPostionKind.Horizont;
            }
            else
            {
                direction = (int)LensPostionKind.Vertical;
            }

            // Element 0 carries the refreshed axis. The other coordinate of the point stays 0
            // because that axis is not queried.
            Point postion = this.GetLensInfoCmd(ref isOK, direction)[0];
            if (callback != null)
            {
                callback(postion);
            }
        }

        /// <summary>
        /// 发送lens Focus速度指令
        /// </summary>
        private void SendLensFocusSpeedCmd(int lLensFocusDirection, int lLensFocusSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var values = new IIAPjCmdValueSetOther[] {
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensFocusDirection
                    },
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensFocusSpeed
                    },
                };

            // Sent as LENS FOCUS v2. The callback gets the focus position from LENS POSITION
            // FOCUS, not a speed or direction.
            _pjService.SetCustomCommandOther(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS FOCUS v2",
                values);
            bool isOK = true;
            int value = this.GetLensFocusCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        /// <summary>
        /// 发送lens Zoom速度指令
        /// </summary>
        private void SendLensZoomSpeedCmd(int lLensZoomDirection, int lLensZoomSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Same direction-then-speed layout as LENS SHIFT v2, sent as LENS ZOOM v2.
            var values = new IIAPjCmdValueSetOther[] {
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensZoomDirection
                    },
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensZoomSpeed
                    },
                };

            _pjService.SetCustomCommandOther(
            _pjDevice,
            VisualProtocolTypes.VisProtocol_MIS,
            "LENS",
            "LENS ZOOM v2",
            values);
            bool isOK = true;
            int value = this.GetLensZoomCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        /// <summary>
        /// 发送lens Periphery Focus速度指令
        /// </summary>
        private void SendLensPeripheryFocusSpeedCmd(int lLensPeripheryFocusDirection, int lLensPeripheryFocusSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Same direction-then-speed layout, sent as LENS PERIPHERY FOCUS v2. The read-back is
            // the periphery focus position.
            var values = new IIAPjCmdValueSetOther[] {
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensPeripheryFocusDirection
                    },
                    new IIAPjCmdValueSetOther
                    {
                        Type = 1,
                        Value = lLensPeripheryFocusSpeed
                    },
                };

            _pjService.SetCustomCommandOther(
            _pjDevice,
            VisualProtocolTypes.VisProtocol_MIS,
            "LENS",
            "LENS PERIPHERY FOCUS v2",
            values);
            bool isOK = true;
            int value = this.GetLensPeripheryFocusCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        #endregion
        #region 获取Miaxmum Minimun Current
        /// <summary>
        /// 获取Shift指令结果
        /// </summary>
        public List<Point> GetLensInfoCmd(ref bool isOK, int direction = (int)LensPostionKind.All)
        {
            // Always holds three points, in this order: current position (X horizontal, Y
            // vertical), horizontal minimum and maximum, and vertical minimum and maximum.
            var rets = new List<Point>();
            var postionHor = new Point();
            // X is the horizontal minimum and Y the horizontal maximum, copied from the LENS
            // POSITION HORIZONTAL reply.
            var rangeHor = new Point();
            // Despite being a Point, this holds the vertical range, with the minimum in X and the
            // maximum in Y, not a position.
            var postionVer = new Point();
            // Both start false, so an axis that is not queried counts as failed. A Horizont query
            // therefore reports only isOKH.
            bool isOKH = false;
            bool isOKV = false;
            // When disconnected, three zero points come back and isOK is left as the caller set
            // it.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                rets.Add(postionHor);
                rets.Add(rangeHor);
                rets.Add(postionVer);
                return rets;
            }

            // Example: direction Horizont with a Type 1 reply of Value 120, min -500 and max 500
            // returns [(120, 0), (-500, 500), (0, 0)] and sets isOK true.
            if (direction == (int)LensPostionKind.All || direction == (int)LensPostionKind.Horizont)
            {
                var values = new List<IIAPjCmdValueSetOther>();
                // The empty list created just above is replaced by the service result, which the
                // check below allows to be null.
                values = _pjService.GetCustomCommandOther(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS POSITION HORIZONTAL");
                // A reply only counts when it holds exactly one entry. Min and max are taken from
                // it even when its Type is not 1, in which case the position stays at zero.
                if (values != null && values.Count == 1)
                {
                    if (values[0].Type == 1)
                    {
                        postionHor.X = values[0].Value;
                    }
                    rangeHor.X = values[0].min;
                    rangeHor.Y = values[0].max;
                    isOKH = true;
                }
                else
                {
                    isOKH = false;
                }

            }
            if (direction == (int)LensPostionKind.All || direction == (int)LensPostionKind.Vertical)
            {
                // Same acceptance rule as the horizontal read: exactly one entry, with the
                // position taken only when Type is 1.
                var values = _pjService.GetCustomCommandOther(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS POSITION VERTICAL");
                if (values != null && values.Count == 1)
                {
                    if (values[0].Type == 1)
                    {
                        // The vertical position is written into the Y of the same point as the
                        // horizontal position. That is why callers use element 0 for both axes.
                        postionHor.Y = values[0].Value;
                    }
                    postionVer.X = values[0].min;
                    postionVer.Y = values[0].max;
                    isOKV = true;
                }
                else
                {
                    isOKV = false;
                }
            }
            // isOK reflects only the axes requested. Any direction other than All, Horizont or
            // Vertical queries nothing and reports false.
            if (direction == (int)LensPostionKind.All)
            {
                // Example: All with a good horizontal reply and an empty vertical reply still
                // returns the horizontal values, but sets isOK false.
                if (isOKH != false && isOKV != false)
                {
                    isOK = true;
                }
                else
                {
                    isOK = false;
                }
            }

            else if (direction == (int)LensPostionKind.Horizont)
            {
                if (isOKH != false)
                {
                    isOK = true;
                }
                else
                {
                    isOK = false;
                }
            }

            else if (direction == (int)LensPostionKind.Vertical)
            {
                if (isOKV != false)
                {
                    isOK = true;
                }
                else
                {
                    isOK = false;
                }
            }
            else
            {
                isOK = false;
            }
            rets.Add(postionHor);
            rets.Add(rangeHor);
            rets.Add(postionVer);
            return rets;
        }
        /// <summary>
        /// 获取Zoom指令结果
        /// </summary>
        public List<int> GetLensZoomCmd(ref bool isOk)
        {
            // Returns [current, minimum, maximum]. When disconnected, all three are 0 and isOk
            // keeps the caller's value.
            var rets = new List<int>();
            int value = 0;
            int minimum = 0;
            int maximum = 0;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                rets.Add(value);
                rets.Add(minimum);
                rets.Add(maximum);
                return rets;
            }
            var values = new List<IIAPjCmdValueSetOther>();
            values = _pjService.GetCustomCommandOther(_pjDevice,
                        VisualProtocolTypes.VisProtocol_MIS,
                        "LENS",
                        "LENS POSITION ZOOM");
            // Example: a Type 1 reply with Value 40, min 0 and max 100 gives [40, 0, 100]. The
            // same reply with another Type gives [0, 0, 100] and still sets isOk true.
            if (values != null && values.Count == 1)
            {
                if (values[0].Type == 1)
                {
                    value = values[0].Value;
                }
                minimum = values[0].min;
                maximum = values[0].max;
                isOk = true;
            }
            else
            {
                // A null reply or a reply with more than one entry leaves all three values at 0.
                isOk = false;
            }

            rets.Add(value);
            rets.Add(minimum);
            rets.Add(maximum);
            return rets;
        }
        /// <summary>
        /// 获取Focus指令结果
        /// </summary>
        public List<int> GetLensFocusCmd(ref bool isOk)
        {
            // Same shape and acceptance rules as GetLensZoomCmd, but reads the LENS POSITION FOCUS
            // item.
            var rets = new List<int>();
            int value = 0;
            int minimum = 0;
            int maximum = 0;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                rets.Add(value);
                rets.Add(minimum);
                rets.Add(maximum);
                return rets;
            }
            var values = new List<IIAPjCmdValueSetOther>();
            values = _pjService.GetCustomCommandOther(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS POSITION FOCUS");
            if (values != null && values.Count == 1)
            {
                if (values[0].Type == 1)
                {
                    value = values[0].Value;
                }
                minimum = values[0].min;
                maximum = values[0].max;
                isOk = true;
            }
            else
            {
                isOk = false;
            }
            rets.Add(value);
            rets.Add(minimum);
            rets.Add(maximum);
            return rets;
        }
        /// <summary>
        /// 获取LENS PERIPHERY FOCUS指令结果
        /// </summary>
        public List<int> GetLensPeripheryFocusCmd(ref bool isOk)
        {
            // Same shape and acceptance rules as GetLensZoomCmd, but reads the LENS POSITION
            // PERIPHERY FOCUS item.
            var rets = new List<int>();
            int value = 0;
            int minimum = 0;
            int maximum = 0;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                rets.Add(value);
                rets.Add(minimum);
                rets.Add(maximum);
                return rets;
            }
            var values = new List<IIAPjCmdValueSetOther>();
            values = _pjService.GetCustomCommandOther(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS POSITION PERIPHERY FOCUS");
            if (values != null && values.Count == 1)
            {
                if (values[0].Type == 1)
                {
                    value = values[0].Value;
                }
                minimum = values[0].min;
                maximum = values[0].max;
                isOk = true;
            }
            else
            {
                isOk = false;
            }
            rets.Add(value);
            rets.Add(minimum);
            rets.Add(maximum);
            return rets;
        }
        /// <summary>
        /// 图像偏移水平方向上支持的？
        /// </summary>
        public bool IsSupportLensShiftPostion()
        {
            // Only the horizontal position item is probed. No separate check for the vertical item
            // exists here.
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // The returned status code is not used. The answer comes only from isValid, which
            // stays false if the service does not assign it.
            int result = _pjService.IsSupportCommand(_pjDevice,
                  VisualProtocolTypes.VisProtocol_MIS,
                  "LENS",
                  "LENS POSITION HORIZONTAL",
                  ref isValid);
            return isValid;
        }
        /// <summary>
        /// 获取支持Position zoom功能结果
        /// </summary>
        public bool IsSupportLensPositionZoom()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the item that SendLensPositionZoomCmd sends and GetLensZoomCmd reads.
            int result = _pjService.IsSupportCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION ZOOM",
                ref isValid);
            return isValid;
        }
        /// <summary>
        /// 获取Lens zoom支持的电机种类
        /// </summary>
        public bool IsSupportLensZoomPostion()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the LENS ZOOM MOTOR TYPE item that GetZoomMode reads, not a zoom position
            // item.
            int result = _pjService.IsSupportCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS ZOOM MOTOR TYPE",
                "LENS ZOOM MOTOR TYPE",
                ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看LENS POSITION FOCUS指令是否支持
        /// </summary>
        public bool IsSupportLensFocusPostion()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the item that SendLensPositionFocusCmd sends and GetLensFocusCmd reads.
            int result = _pjService.IsSupportCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION FOCUS",
                ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看LENS PERIPHERY FOCUS指令是否支持
        /// </summary>
        public bool IsSupportLensPeripheryFocus()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the category-level LENS PERIPHERY FOCUS pair used by the legacy and button
            // periphery senders.
            int result = _pjService.IsSupportCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS PERIPHERY FOCUS",
                "LENS PERIPHERY FOCUS",
                ref isValid);
            return isValid;

        }
        /// <summary>
        /// LENS POSITION PERIPHERY FOCUS是否生效
        /// </summary>
        public bool IsSupportLensPeripheryFocusPostion()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the item that SendLensPositionPeripheryFocusCmd sends and
            // GetLensPeripheryFocusCmd reads.
            int result = _pjService.IsSupportCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "LENS POSITION PERIPHERY FOCUS",
                ref isValid);
            return isValid;
        }
        /// <summary>
        /// 色收差调整是否支持设定
        /// </summary>
        public bool IsSupportColorAberration()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the on/off item that GetColorAberrationValid and SetColorAberrationValid use,
            // not the per-colour items.
            int result = _pjService.IsSupportCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS COLOR ABERRATION",
                "COLOR ABERRATION",
                ref isValid);
            return isValid;
        }
        /// <summary>
        /// 获取色收差调整设置
        /// </summary>
        public int GetColorAberrationValid(ref int value)
        {
            // Returns 1 when disconnected and leaves value unchanged. Otherwise it returns the
            // service status code.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return 1;
            }
            var set = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS COLOR ABERRATION",
                "COLOR ABERRATION", ref set);
            // value is copied from valueIdx whatever ret reports, so callers must check ret before
            // trusting it.
            value = set.valueIdx;
            return ret;
        }
        /// <summary>
        /// 设置色收差调整
        /// </summary>
        public int SetColorAberrationValid(bool isColorAberration)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return 1;
            }
            var set = new IIAPjCmdValueSet();
            // false maps to NotColorAberration and true to ColorAberration. The chosen member is
            // sent as valueIdx.
            set.valueIdx = (isColorAberration == false) ? (int)LensColorAberrationType.NotColorAberration : (int)LensColorAberrationType.ColorAberration;

            int ret = _pjService.SetCustomCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS COLOR ABERRATION",
                "COLOR ABERRATION",
                ref set);

            return ret;
        }
        /// <summary>
        /// 获取红，绿，蓝色收差
        /// </summary>
        public int GetColorAberration(ColorAberrationType type)
        {
            // Returns 0 when disconnected and also when the reply is null, has more than one entry
            // or is not Type 1. A returned 0 therefore cannot be told apart from a real zero.
            int ret = 0;
            string strTypeCommand = string.Empty;
            var values = new List<IIAPjCmdValueSetOther>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return ret;
            }
            switch (type)
            {
                case ColorAberrationType.Red:
                    // Each colour has its own item under the LENS COLOR ABERRATION category.
                    // SetColorAberration maps colours to the same names.
                    strTypeCommand = "COLOR ABERRATION - RED";
                    break;
                case ColorAberrationType.Green:
                    strTypeCommand = "COLOR ABERRATION - GREEN";
                    break;
                case ColorAberrationType.Blue:
                    strTypeCommand = "COLOR ABERRATION - BLUE";
                    break;
                // Any other colour type falls back to red.
                default:
                    strTypeCommand = "COLOR ABERRATION - RED";
                    break;
            }
            values = _pjService.GetCustomCommandOther(_pjDevice,
                        VisualProtocolTypes.VisProtocol_MIS,
                        "LENS COLOR ABERRATION",
                        strTypeCommand);
            // Unlike the position readers, no minimum or maximum is kept. Only the current value
            // comes back.
            if (values != null && values.Count == 1)
            {
                if (values[0].Type == 1)
                {
                    ret = values[0].Value;
                }
            }
            return ret;
        }
        /// <summary>
        /// 设置红，绿，蓝色收差
        /// </summary>
        public int SetColorAberration(ColorAberrationType type, int colorAberration)
        {
            string strTypeCommand = string.Empty;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Returns 1 when disconnected, otherwise whatever SetIntValueCommand returns.
                return 1;
            }
            switch (type)
            {
                case ColorAberrationType.Red:
                    strTypeCommand = "COLOR ABERRATION - RED";
                    break;
                case ColorAberrationType.Green:
                    strTypeCommand = "COLOR ABERRATION - GREEN";
                    break;
                case ColorAberrationType.Blue:
                    strTypeCommand = "COLOR ABERRATION - BLUE";
                    break;
                // Any other colour type falls back to red, as in GetColorAberration.
                default:
                    strTypeCommand = "COLOR ABERRATION - RED";
                    break;
            }
            // The value goes through SetIntValueCommand rather than the Other-style value array
            // used by the lens position senders.
            return _pjService.SetIntValueCommand(_pjDevice,
                        VisualProtocolTypes.VisProtocol_MIS,
                        "LENS COLOR ABERRATION",
                        strTypeCommand,
                        0,
                        colorAberration);
        }
        /// <summary>
        /// 周边变焦画像面校正 是否生效
        /// </summary>
        public int GetLensPeripheryFocusImageSurfaceCorrectionCmd(ref int value)
        {
            // Returns 1 when disconnected. Otherwise it returns the service status, with value
            // copied from valueIdx whatever that status is.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return 1;
            }
            var set = new IIAPjCmdValueSet();
            // Reads the IMAGE SURFACE CORRECTION item under the LENS category as a plain value
            // set.
            int ret = _pjService.GetCustomCommand(_pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS",
                "IMAGE SURFACE CORRECTION", ref set);
            value = set.valueIdx;
            return ret;
        }
        /// <summary>
        /// 获取Lens Calibration选项列表
        /// </summary>
        public List<KeyValuePair<string, int>> GetLensCalibrationCmdList()
        {
            // An empty list means either disconnected or no options reported, and callers cannot
            // tell the two apart.
            List<KeyValuePair<string, int>> rets = new List<KeyValuePair<string, int>>();
            var valueSets = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return rets;
            }
            valueSets = _pjService.GetValueSetList(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS CALIBRATION",
                    "LENS CALIBRATION");

            // Each option becomes a (valueName, valueIdx) pair in the order the service returns
            // them. The index is what SendCalibrationCmd expects.
            foreach (var set in valueSets)
            {
                var srting = new KeyValuePair<string, int>(set.valueName, set.valueIdx);
                rets.Add(srting);
            }
            return rets;
        }
        #endregion
        #region 控制设备是否支持指令发送
        /// <summary>
        /// 查看Shift指令是否支持
        /// </summary>
        public bool IsSupportLens_SHIFT_v2()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes LENS SHIFT v2, the item SendLensShiftSpeedCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS SHIFT v2",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看 LENS SHIFT-HORIZONTAL指令是否支持
        /// </summary>
        public bool IsSupportLens_SHIFT_SPEED()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the LENS SHIFT-HORIZONTAL item under the LENS category and returns only
            // isValid.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS SHIFT-HORIZONTAL",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看 LENS SHIFT UDLR指令是否支持
        /// </summary>
        public bool IsSupportLens_SHIFT_UDLR()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the LENS SHIFT pair that SendLensShiftButtonCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS SHIFT",
                    "LENS SHIFT",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看 LENS ZOOM指令是否支持
        /// </summary>
        public bool IsSupportLens_ZOOM_v2()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes LENS ZOOM v2, the item SendLensZoomSpeedCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS ZOOM v2",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看 LENS ZOOM指令是否支持
        /// </summary>
        public bool IsSupportLens_ZOOM_SPEED()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes item LENS ZOOM under category LENS. This differs from the LENS ZOOM / LENS
            // ZOOM pair checked by IsSupportLens_ZOOM_TW.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS ZOOM",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看 LENS ZOOM指令是否支持
        /// </summary>
        public bool IsSupportLens_ZOOM_TW()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the pair that SendLensZoomButtonCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS ZOOM",
                    "LENS ZOOM",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看 LENS FOUCS指令是否支持
        /// </summary>
        public bool IsSupportLens_FOCUS_v2()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes LENS FOCUS v2, the item SendLensFocusSpeedCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS FOCUS v2",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看LENS FOCUS指令是否支持
        /// </summary>
        public bool IsSupportLens_FOCUS_SPEED()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes item LENS FOCUS under category LENS, a different pair from the one
            // SendLensFocusButtonCmd uses.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS FOCUS",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看LENS FOCUS NF指令是否支持
        /// </summary>
        public bool IsSupportLens_FOCUS_NF()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the LENS FOCUS / LENS FOCUS pair that SendLensFocusButtonCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS FOCUS",
                    "LENS FOCUS",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看LENS PERIPHERY FOCUS指令是否支持
        /// </summary>
        public bool IsSupportLens_PERIPHERY_FOCUS_v2()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes LENS PERIPHERY FOCUS v2, the item SendLensPeripheryFocusSpeedCmd sends.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS",
                    "LENS PERIPHERY FOCUS v2",
                    ref isValid);
            return isValid;
        }
        /// <summary>
        /// 查看LENS PERIPHERY FOCUS指令是否支持
        /// </summary>
        public bool IsSupportLens_PERIPHERY_FOCUS_NF()
        {
            bool isValid = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isValid;
            }
            // Probes the same pair as IsSupportLensPeripheryFocus, so both methods return the same
            // answer.
            int result = _pjService.IsSupportCommand(_pjDevice,
                    VisualProtocolTypes.VisProtocol_MIS,
                    "LENS PERIPHERY FOCUS",
                    "LENS PERIPHERY FOCUS",
                    ref isValid);
            return isValid;
        }
        #endregion
        #region 批量控制命令
        /// <summary>
        /// 发送lens shift按钮指令
        /// </summary>
        private void SendLensShiftButtonCmd(int lLensShiftDirection, int lLensShiftSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Only the direction code goes out, as valueIdx of the LENS SHIFT command.
            var valueSet = new IIAPjCmdValueSet
            {
                valueIdx = lLensShiftDirection
            };

            _pjService.SetCustomCommand(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS SHIFT",
                "LENS SHIFT",
                ref valueSet);
            bool isOK = true;
            int direction = 0;
            // The button codes 0 (left) and 3 (right) are read back on the horizontal axis. Every
            // other direction code, 1 (down) and 4 (up), is read back on the vertical axis.
            if (lLensShiftDirection == (int)IIAPjLens_Shift_Kind.LEFT || lLensShiftDirection == 3)
            {
                direction = (int)LensPostionKind.Horizont;
            }
            else
            {
                direction = (int)LensPostionKind.Vertical;
            }

            // Element 0 is used, so the callback gets a Point with only the chosen axis refreshed
            // and the other coordinate at 0.
            Point postion = this.GetLensInfoCmd(ref isOK, direction)[0];
            if (callback != null)
            {
                callback(postion);
            }
        }

        /// <summary>
        /// 发送lens zoom按钮指令
        /// </summary>
        private void SendLensZoomButtonCmd(int lLensZoomDirection, int lLensZoomSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var valueSet = new IIAPjCmdValueSet
            {
                valueIdx = lLensZoomDirection
            };

            // Category and item are both LENS ZOOM. The read-back afterwards returns the zoom
            // position from LENS POSITION ZOOM.
            _pjService.SetCustomCommand(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS ZOOM",
                "LENS ZOOM",
                ref valueSet);
            bool isOK = true;
            int value = this.GetLensZoomCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        /// <summary>
        /// 发送lens Focus按钮指令
        /// </summary>
        private void SendLensFocusButtonCmd(int lLensFocusDirection, int lLensFocusSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var valueSet = new IIAPjCmdValueSet
            {
                valueIdx = lLensFocusDirection
            };

            // Category and item are both LENS FOCUS. The read-back afterwards returns the focus
            // position from LENS POSITION FOCUS.
            _pjService.SetCustomCommand(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS FOCUS",
                "LENS FOCUS",
                ref valueSet);
            bool isOK = true;
            int value = this.GetLensFocusCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }
        /// <summary>
        /// 发送lens Periphery Focus按钮指令
        /// </summary>
        private void SendLensPeripheryFocusButtonCmd(int lLensPeripheryFocusDirection, int lLensPeripheryFocusSpeed, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            var valueSet = new IIAPjCmdValueSet
            {
                valueIdx = lLensPeripheryFocusDirection
            };

            // Same category, item and value slot as SendPeripheryFocusCmd. Here valueIdx carries a
            // direction code instead of an absolute value.
            _pjService.SetCustomCommand(
                _pjDevice,
                VisualProtocolTypes.VisProtocol_MIS,
                "LENS PERIPHERY FOCUS",
                "LENS PERIPHERY FOCUS",
                ref valueSet);
            bool isOK = true;
            int value = this.GetLensPeripheryFocusCmd(ref isOK)[0];
            if (callback != null)
            {
                callback(value);
            }
        }

        /// <summary>
        /// 获取zoom模式
        /// </summary>
        public int GetZoomMode()
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Returns 1 when disconnected, the same code the other int-returning methods use,
                // rather than a LensZoomModeType chosen by name.
                return 1;
            }
            int isValid = 0;
            var valueSet = new IIAPjCmdValueSet();

            // The status stored here is overwritten below, so only valueName decides the result.
            isValid = _pjService.GetCustomCommand(
                  _pjDevice,
                  VisualProtocolTypes.VisProtocol_MIS,
                  "LENS ZOOM MOTOR TYPE",
                  "LENS ZOOM MOTOR TYPE",
                  ref valueSet);

            // The match is exact and case-sensitive. Any other name, including an empty one from a
            // failed read, yields Continuously.
            if (("stepping motor").Equals(valueSet.valueName))
            {
                // Example: a reply named "stepping motor" gives Stage, while "Stepping Motor" or
                // an empty name gives Continuously.
                isValid = (int)LensZoomModeType.Stage;
            }
            else
            {
                isValid = (int)LensZoomModeType.Continuously;
            }
            return isValid;
        }
        #endregion
    }
}
