/*
 * Controls one projector's edge-blending and black-level settings through a
 * PjDeviceControlService, sending to the device set by SetIIAPjDevice. Full edge-blend updates are
 * queued: OnSetEdgeBlending wraps a command in a TaskData for the base class, and
 * ProcessCmdCallback later takes it off the queue, builds an RmiaGeoEBBLMaunalTag with
 * SetIIAEBBLAllManualData and sends it in one call. Most other methods each address one named
 * command in the "EDGE BLENDING" or "TEST PATTERN" group of the MIS protocol. List readers turn
 * option sets into name-to-index pairs, value readers return [current, min, max] triples, and
 * senders write an option index or numeric entries. PjServiceConnectStatus is the shared state
 * that gates some of these methods; the rest call the service whatever its value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LorviZa.Model;
using LorviZa.Service;

namespace LorviZa.Controller
{
    /// <summary>
    /// Edge-blending controller for one projector. Every device call goes through _pjService
    /// against the device set by SetIIAPjDevice, so SetIIAPjDevice must be called before any Get or
    /// Send method.
    /// </summary>
    public class ProjectorEdgeBlendingController : BaseOptController
    {
        /// <summary>
        /// One queued edge-blending request. commandCode is passed on as the type argument when the
        /// request is sent.
        /// </summary>
        public class ProjectorEdgeBlendingCommand
        {
            /// <summary>
            /// Also copied into TaskData.commondCode when queued. The send reads it from the
            /// command object, and that object is a class instance held by reference in the task,
            /// so a change made after OnSetEdgeBlending returns still changes what is sent.
            /// </summary>
            public uint commandCode;
            /// <summary>
            /// Only its ToString() name reaches TaskData.commondType. ProcessCmdCallback never
            /// reads it, so it has no effect on what the device receives.
            /// </summary>
            public ProjectorEdgeBlendingCommandType commandType;
            /// <summary>
            /// Read only when the task is processed, not when it is queued. Any edit made to this
            /// object in between is what reaches the device.
            /// </summary>
            public PjEdgeBlendingAdjustData edgeBlendData;
            public Action<object> callback;
        }

        /// <summary>
        /// Null until SetIIAPjDevice runs. No method here checks it; it is passed straight to
        /// _pjService on every device call.
        /// </summary>
        private IIAPjDevice iiaPjDevice;
        /// <summary>
        /// A status of 0 is the only state in which the guarded methods talk to the device. Any
        /// other value makes them return early with their empty or default result.
        /// </summary>
        private uint _pjServiceConnectStatus;

        private object _currentData;

        /// <summary>
        /// One service instance per controller, created with the object. Every device read, write
        /// and support query in this class goes through it.
        /// </summary>
        private PjDeviceControlService _pjService = new PjDeviceControlService();

         /// <summary>
         /// Does no setup. iiaPjDevice stays null and the status keeps its field default until the
         /// owner assigns them.
         /// </summary>
         public ProjectorEdgeBlendingController()
        {
        }

        /// <summary>
        /// Only stores the reference: no connection is made and the status is left alone. Queued
        /// tasks go to whichever device is set when ProcessCmdCallback runs, not the one set when
        /// they were queued.
        /// </summary>
        public void SetIIAPjDevice(IIAPjDevice pjDevice)
        {
            this.iiaPjDevice = pjDevice;
        }

        /// <summary>
        /// Nothing in this class writes the status except this setter, so the owner must keep it
        /// current. Each guarded method reads it at call time, so a change takes effect on the next
        /// call.
        /// </summary>
        public uint PjServiceConnectStatus
        {
            get => this._pjServiceConnectStatus;
            set => this._pjServiceConnectStatus = value;
        }

        /// <summary>
        /// Wraps the request in a TaskData and hands it to the base queue instead of sending it
        /// directly. The send happens later, in ProcessCmdCallback.
        /// </summary>
        public void OnSetEdgeBlending(ProjectorEdgeBlendingCommand command)
        {
            // A new TaskData is made on every call, so two quick calls queue two separate tasks.
            // Nothing here merges or drops earlier requests.
            TaskData taskData = new TaskData();

            // ToString on a Type gives the full name with its namespace, here
            // LorviZa.Controller.ProjectorEdgeBlendingController.
            taskData.controlType = typeof(ProjectorEdgeBlendingController).ToString();
            // Enum ToString gives the member name, or the number as text when the value has no
            // named member.
            taskData.commondType = command.commandType.ToString();
            // The same code travels twice: here as task metadata, and inside the command object
            // read back by ProcessCmdCallback.
            taskData.commondCode = command.commandCode;

            // The command object itself rides in the task, because ProcessCmdCallback casts it
            // back to ProjectorEdgeBlendingCommand.
            taskData.command = command;

            // Hands the task to BaseOptController.SendCommand. No status check and no device
            // traffic happen here, so queuing works while disconnected, but the task is dropped
            // when processed if the status is still not CONNECTED.
            SendCommand(taskData, 2);
        }

        /// <summary>
        /// Runs under a lock on the queue so the dequeue cannot race with enqueues on the same
        /// queue. Each call takes at most one task; an empty queue is a no-op.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<TaskData> cmdQueue)
        {
            // The queue object itself is the lock. The exclusion holds only if code that enqueues
            // locks on the same queue instance.
            lock (cmdQueue)
            {
                // With several tasks waiting, only the oldest is handled now; the others wait for
                // later callbacks.
                if (cmdQueue.Count > 0)
                {
                    // The task is removed before the status check. If the status is not 0 at this
                    // moment, the request is dropped and not retried.
                    var command = (ProjectorEdgeBlendingCommand)cmdQueue.Dequeue().command;

                    // SendProjectorRmiaEBBLAllManualInfoCmd checks the same status again before
                    // sending. This outer test avoids building and sending; leaving it out would
                    // still not let a disconnected send through.
                    if (PjServiceConnectStatus == IIAConnectionStatus.CONNECTED)
                    {
                        // The command's commandCode becomes the type passed to the device.
                        SendProjectorRmiaEBBLAllManualInfoCmd(command.edgeBlendData, command.commandCode);
                    }
                }
            }
        }

        /// <summary>
        /// 设写Edge Blending制参数
        /// </summary>
        /// <returns></returns>
        public RmiaGeoEBBLMaunalTag SetIIAEBBLAllManualData(uint type, PjEdgeBlendingAdjustData _ebAdjustData, bool isFreeShape)
        {
            // The free-shape fields below are read through _ebAdjustData. Every other field is
            // read through ebData.
            EdgeBlendingAdjustData ebData = _ebAdjustData;

            // Builds the full manual edge-blend and black-level structure from the user's
            // settings. The device receives it in one call. The type parameter is not used here.
            RmiaGeoEBBLMaunalTag temp = new RmiaGeoEBBLMaunalTag();
            // All four POINT arrays start at length 33. The non-free-shape path never assigns
            // them, so they still go out with a fixed size, filled with zeros.
            temp.BLLocationTag.LEFT.POINT = new double[33];
            temp.BLLocationTag.UPPER.POINT = new double[33];
            temp.BLLocationTag.RIGHT.POINT = new double[33];
            temp.BLLocationTag.LOWER.POINT = new double[33];

            /* Edge Blending */
            temp.EBSettingTag.ControlMode = ebData.EbSetting.ControlMode;
            // The device fields store booleans as 1 or 0, so true maps to 1 and false to 0.
            temp.EBSettingTag.Marker = ebData.EbSetting.Marker == true ? 1 : 0;
            // Copied with no conversion and no range check. Whatever value the caller holds
            // reaches the device structure unchanged.
            temp.EBSettingTag.BlackLevelArea = ebData.EbSetting.BlackLevelArea;

            /* Black Level Location */
            temp.EBLocationTag.LEFT.ENABLE = ebData.EbLocationL.Enable == true ? 1 : 0;
            // START is copied as is. With Start 10 and End 40 the device gets START 10 and WIDTH
            // 40, not 30, because no subtraction takes place.
            temp.EBLocationTag.LEFT.START = ebData.EbLocationL.Start;
            // The device's WIDTH field is filled from the End value of the user data. The same
            // mapping repeats for every side.
            temp.EBLocationTag.LEFT.WIDTH = ebData.EbLocationL.End;

            // isFreeShape picks the data source for each side. Without free shape, the
            // black-border values come from EbLocation*, including KEYSTONEAREA. With free shape,
            // they come from BlLocation*, including FREESHAPE, ADJUSTMENTPOINTS and the point
            // list. Whichever group is not chosen keeps its default values.
            if (!isFreeShape)
            {
                // Here the black-border width comes from OutsideArea. The free-shape branch reads
                // BlackBorderWidth instead, so changing only one of those two fields affects only
                // one mode.
                temp.BLLocationTag.LEFT.BLACKBORDERWIDTH = ebData.EbLocationL.OutsideArea;
                // KEYSTONEAREA is taken from the user data only on this path; the free-shape path
                // has no keystone source.
                temp.BLLocationTag.LEFT.KEYSTONEAREA = ebData.EbLocationL.KeystoneArea;
                // Assigned directly, without the 1-or-0 mapping used for ENABLE, so the source
                // field's type must convert implicitly to the device field's type.
                temp.BLLocationTag.LEFT.INTERLOCKED = ebData.EbLocationL.InterLocked;
                // Convert.ToUInt32 throws if the colour value is negative or cannot be converted
                // to a number. That exception escapes the whole build.
                temp.BLLocationTag.LEFT.COLOR = System.Convert.ToUInt32(ebData.EbLocationL.Color);
            }
            else
            {
                // BlackBorderWidth from the free-shape group fills the same device field that
                // OutsideArea fills in the other branch.
                temp.BLLocationTag.LEFT.BLACKBORDERWIDTH = _ebAdjustData.BlLocationL.BlackBorderWidth;
                // FREESHAPE and ADJUSTMENTPOINTS are filled only when the device reported
                // free-shape support for this send.
                temp.BLLocationTag.LEFT.FREESHAPE = _ebAdjustData.BlLocationL.FreeShape;
                // ADJUSTMENTPOINTS is copied unchanged from the user data, with no check against
                // the number of points in the list.
                temp.BLLocationTag.LEFT.ADJUSTMENTPOINTS = _ebAdjustData.BlLocationL.AdjustmentPoints;
                // PointsData always returns 33 entries rounded to 4 decimals. A null point list
                // becomes all zeros.
                temp.BLLocationTag.LEFT.POINT = PointsData(_ebAdjustData.BlLocationL.Points);
                // INTERLOCKED and COLOR come from BlLocationL here, not EbLocationL, so the two
                // modes can send different interlock and colour values for the same side.
                temp.BLLocationTag.LEFT.INTERLOCKED = _ebAdjustData.BlLocationL.InterLocked;
                // Same conversion as the non-free-shape colour. A bad value here stops the build
                // before the upper side is reached.
                temp.BLLocationTag.LEFT.COLOR = System.Convert.ToUInt32(_ebAdjustData.BlLocationL.Color);
            }

            // The upper side mirrors the left side: the same EB location mapping, and the same
            // free-shape choice.
            temp.EBLocationTag.UPPER.ENABLE = ebData.EbLocationT.Enable == true ? 1 : 0;
            temp.EBLocationTag.UPPER.START = ebData.EbLocationT.Start;
            // Same End-to-WIDTH mapping as the left side: End 25 gives WIDTH 25.
            temp.EBLocationTag.UPPER.WIDTH = ebData.EbLocationT.End;

            // isFreeShape is one value for the whole call, so all four sides take the same branch
            // and a structure never mixes the two modes.
            if (!isFreeShape)
            {
                // OutsideArea fills BLACKBORDERWIDTH for the upper side, as it does for the left.
                temp.BLLocationTag.UPPER.BLACKBORDERWIDTH = ebData.EbLocationT.OutsideArea;
                temp.BLLocationTag.UPPER.KEYSTONEAREA = ebData.EbLocationT.KeystoneArea;
                temp.BLLocationTag.UPPER.INTERLOCKED = ebData.EbLocationT.InterLocked;
                // If this colour fails to convert, the left side's fields are already set, but
                // temp is a local variable and the exception leaves the method, so no partly built
                // structure is returned.
                temp.BLLocationTag.UPPER.COLOR = System.Convert.ToUInt32(ebData.EbLocationT.Color);
            }
            else
            {
                // The free-shape upper values come from the BlLocationT group.
                temp.BLLocationTag.UPPER.BLACKBORDERWIDTH = _ebAdjustData.BlLocationT.BlackBorderWidth;
                temp.BLLocationTag.UPPER.FREESHAPE = _ebAdjustData.BlLocationT.FreeShape;
                temp.BLLocationTag.UPPER.ADJUSTMENTPOINTS = _ebAdjustData.BlLocationT.AdjustmentPoints;
                // The side gets its own new 33-entry array from PointsData, replacing the zero
                // array created at the start.
                temp.BLLocationTag.UPPER.POINT = PointsData(_ebAdjustData.BlLocationT.Points);
                temp.BLLocationTag.UPPER.INTERLOCKED = _ebAdjustData.BlLocationT.InterLocked;
                // Colour is converted the same way in both branches; only the source group
                // differs.
                temp.BLLocationTag.UPPER.COLOR = System.Convert.ToUInt32(_ebAdjustData.BlLocationT.Color);
            }

            // The right side follows the same pattern as the left side.
            temp.EBLocationTag.RIGHT.ENABLE = ebData.EbLocationR.Enable == true ? 1 : 0;
            // ENABLE false gives 0, but START and WIDTH are still copied, so a disabled side still
            // carries its positions.
            temp.EBLocationTag.RIGHT.START = ebData.EbLocationR.Start;
            // End fills WIDTH for the right side too.
            temp.EBLocationTag.RIGHT.WIDTH = ebData.EbLocationR.End;

            if (!isFreeShape)
            {
                // In non-free-shape mode the right side's border width comes from
                // EbLocationR.OutsideArea.
                temp.BLLocationTag.RIGHT.BLACKBORDERWIDTH = ebData.EbLocationR.OutsideArea;
                temp.BLLocationTag.RIGHT.KEYSTONEAREA = ebData.EbLocationR.KeystoneArea;
                temp.BLLocationTag.RIGHT.INTERLOCKED = ebData.EbLocationR.InterLocked;
                // A conversion failure here throws after left and upper are set; as with the other
                // sides, nothing is returned.
                temp.BLLocationTag.RIGHT.COLOR = System.Convert.ToUInt32(ebData.EbLocationR.Color);
            }
            else
            {
                // In free-shape mode the right side's values come from the BlLocationR group.
                temp.BLLocationTag.RIGHT.BLACKBORDERWIDTH = _ebAdjustData.BlLocationR.BlackBorderWidth;
                temp.BLLocationTag.RIGHT.FREESHAPE = _ebAdjustData.BlLocationR.FreeShape;
                temp.BLLocationTag.RIGHT.ADJUSTMENTPOINTS = _ebAdjustData.BlLocationR.AdjustmentPoints;
                // A null point list for this side gives 33 zeros, as PointsData does for every
                // side.
                temp.BLLocationTag.RIGHT.POINT = PointsData(_ebAdjustData.BlLocationR.Points);
                temp.BLLocationTag.RIGHT.INTERLOCKED = _ebAdjustData.BlLocationR.InterLocked;
                // The right free-shape colour converts the same way as the left.
                temp.BLLocationTag.RIGHT.COLOR = System.Convert.ToUInt32(_ebAdjustData.BlLocationR.Color);
            }

            // The lower side follows the same pattern as the left side.
            temp.EBLocationTag.LOWER.ENABLE = ebData.EbLocationB.Enable == true ? 1 : 0;
            // The lower side reads the EbLocationB group for its EB location fields.
            temp.EBLocationTag.LOWER.START = ebData.EbLocationB.Start;
            // As on every side, End becomes WIDTH unchanged.
            temp.EBLocationTag.LOWER.WIDTH = ebData.EbLocationB.End;

            if (!isFreeShape)
            {
                // Lower non-free-shape border width comes from EbLocationB.OutsideArea.
                temp.BLLocationTag.LOWER.BLACKBORDERWIDTH = ebData.EbLocationB.OutsideArea;
                temp.BLLocationTag.LOWER.KEYSTONEAREA = ebData.EbLocationB.KeystoneArea;
                temp.BLLocationTag.LOWER.INTERLOCKED = ebData.EbLocationB.InterLocked;
                // The lower colour is the last per-side conversion; a failure here still throws
                // before the brightness colours are parsed.
                temp.BLLocationTag.LOWER.COLOR = System.Convert.ToUInt32(ebData.EbLocationB.Color);
            }
            else
            {
                // Lower free-shape values come from the BlLocationB group.
                temp.BLLocationTag.LOWER.BLACKBORDERWIDTH = _ebAdjustData.BlLocationB.BlackBorderWidth;
                temp.BLLocationTag.LOWER.FREESHAPE = _ebAdjustData.BlLocationB.FreeShape;
                temp.BLLocationTag.LOWER.ADJUSTMENTPOINTS = _ebAdjustData.BlLocationB.AdjustmentPoints;
                // The lower point list goes through the same fixed-size copy; more than 33 points
                // throws here.
                temp.BLLocationTag.LOWER.POINT = PointsData(_ebAdjustData.BlLocationB.Points);
                temp.BLLocationTag.LOWER.INTERLOCKED = _ebAdjustData.BlLocationB.InterLocked;
                // Lower free-shape colour, converted like the others.
                temp.BLLocationTag.LOWER.COLOR = System.Convert.ToUInt32(_ebAdjustData.BlLocationB.Color);
            }

            /* Bright ADJUST Inside */
            temp.EBBrightInsideTag.INTERLOCKED = ebData.EbBrightInside.InterLocked;
            (int, int, int) c = LongToRgb(long.Parse(ebData.EbBrightInside.Color));
            // The colour string is parsed as a decimal long and split by LongToRgb. long.Parse
            // throws on null, empty or non-numeric text. The byte casts cannot lose data, because
            // each part is already masked to 0..255.
            temp.EBBrightInsideTag.COLOR.R = (byte)c.Item1; // Red 
            // For example, the colour text "255" parses to 255, which is 0xFF, giving R 255, G 0
            // and B 0.
            temp.EBBrightInsideTag.COLOR.G = (byte)c.Item2; // Green 
            // B is the third tuple item because LongToRgb returns (Red, Green, Blue) in that
            // order. A value of 16777216, which is 0x1000000, gives 0 in all three channels.
            temp.EBBrightInsideTag.COLOR.B = (byte)c.Item3; // Blue

            /* Bright ADJUST Outside */
            temp.EBBrightOutsideTag.INTERLOCKED = ebData.EbBrightOutside.InterLocked;
            (int, int, int) c2 = LongToRgb(long.Parse(ebData.EbBrightOutside.Color));
            // The outside brightness colour is decoded the same way as the inside colour.
            temp.EBBrightOutsideTag.COLOR.R = (byte)c2.Item1; // Red 
            // The text "65280" is 0x00FF00, so the outside colour becomes R 0, G 255, B 0.
            temp.EBBrightOutsideTag.COLOR.G = (byte)c2.Item2; // Green 
            // The outside colour is parsed after the inside one, so a bad inside colour throws
            // first.
            temp.EBBrightOutsideTag.COLOR.B = (byte)c2.Item3; // Blue

            /* EB GAMMA DATA */
            temp.EBGammaDataTag.GAMMA_LEFT = System.Convert.ToInt32(ebData.EbGamma.GammaL * 100);
            // Gamma is sent as hundredths. For example, 2.2 becomes 220. Convert.ToInt32 rounds
            // halves to even, so 0.125 × 100 = 12.5 becomes 12.
            temp.EBGammaDataTag.GAMMA_UPPER = System.Convert.ToInt32(ebData.EbGamma.GammaT * 100);
            // Right gamma uses the same hundredths scale as left and upper.
            temp.EBGammaDataTag.GAMMA_RIGHT = System.Convert.ToInt32(ebData.EbGamma.GammaR * 100);
            // Lower gamma is the last field set; the structure is complete after this line.
            temp.EBGammaDataTag.GAMMA_LOWER = System.Convert.ToInt32(ebData.EbGamma.GammaB * 100);

            // The result is only built here. Sending it is up to the caller.
            return temp;
        }


        /// <summary>
        /// 四边形构建点集合
        /// </summary>
        /// <param name="pointsPos"></param>
        /// <returns></returns>
        private double[] PointsData(double[] pointsPos)
        {
            // The output length is fixed at 33 whatever the input length. An input longer than 33
            // throws IndexOutOfRangeException on the copy.
            double[] BlPoints = new double[33];
            // A null list skips the loop and returns 33 zeros; an empty list gives the same
            // result.
            if (pointsPos != null)
            {
                // A shorter input fills from index 0 and leaves the rest at 0. Five points fill
                // indexes 0 to 4, and indexes 5 to 32 stay 0.
                for (int i = 0; i < pointsPos.Length; i++)
                {
                    // Rounding to 4 decimals uses Math.Round's default round-half-to-even. For
                    // example, 1.23456 becomes 1.2346.
                    BlPoints[i] = Math.Round(pointsPos[i], 4);
                }
            }
            // A new array is returned on each call, so no two sides share one.
            return BlPoints;
        }

        /// <summary>
        /// Color值转码为RGB值
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static (int Red, int Green, int Blue) LongToRgb(long color)
        {
            // The low byte is red, bits 8–15 are green, and bits 16–23 are blue. Bits above 23 are
            // ignored. Example: 0xFF8040 gives Red 0x40 = 64, Green 0x80 = 128, Blue 0xFF = 255.
            var Blue = (int)((color >> 16) & 0xFF); // 右移16位，然后与0xFF进行按位与操作
            // Green is bits 8 to 15. For 0x123456 it is 0x34, which is 52.
            var Green = (int)((color >> 8) & 0xFF); // 右移8位，然后与0xFF进行按位与操作
            // Red is the low byte. For 0x123456 it is 0x56, which is 86.
            var Red = (int)(color & 0xFF); // 直接与0xFF进行按位与操作
            // The shift is arithmetic, but masking still keeps each part in 0..255, so -1 gives
            // (255, 255, 255).
            return (Red, Green, Blue);
        }

        /// <summary>
        /// 投影机边缘混合参数设置命令
        /// </summary>
        /// <param name="callback"></param>
        /// <returns>边缘融合调整数据</returns>
        public RmiaGeoEBBLMaunalTag GetProjectorRmiaGeoEBBLMaunalInfoCmd(Action<object> callback = null)
        {
            // If the status is not 0, the caller gets a freshly constructed tag instead of device
            // data.
            RmiaGeoEBBLMaunalTag dAta = new RmiaGeoEBBLMaunalTag();

            // Only when CONNECTED is the device asked; the status check happens once, before the
            // read.
            if (PjServiceConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // The read passes a fixed 0 as its first argument, whatever type value a send
                // used. The service's result replaces the default tag.
                dAta = _pjService.ReadEdgeBlendAllDataManual(0, iiaPjDevice);
            }
            // The caller cannot tell device data from the default tag, because no flag comes back
            // with it.
            return dAta;
        }

        /// <summary>
        /// 投影机边缘融合全部手动参数设置
        /// </summary>
        /// <param name="edgeBlendBLData"></param>
        /// <param name="type"></param>
        /// <param name="isChangeData"></param>
        public void SendProjectorRmiaEBBLAllManualInfoCmd(PjEdgeBlendingAdjustData edgeBlendBLData, uint type, bool isChangeData = true)
        {
            // This status check runs before the free-shape query and the build. A disconnected
            // call therefore never parses colours and cannot throw from them.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Returns silently; the caller gets no sign that nothing was sent.
                return;
            }
            // Free-shape support is asked of the device on every send. So the same user data can
            // produce different structures on different projectors.
            bool isFreeShape = IsSupportProjectorEBBL_BLACK_BORDER_AREA_FREE_SHAPE();
            // Building happens on the caller's thread; when the call comes from
            // ProcessCmdCallback, this is while the queue lock is held.
            RmiaGeoEBBLMaunalTag temp = SetIIAEBBLAllManualData(type, edgeBlendBLData, isFreeShape);
            // type is passed through unchanged from the command code.
            _pjService.SendEBBLAllManualData(iiaPjDevice, type, temp);
        }

        /// <summary>
        /// 投影机边缘混合参数保存
        /// </summary>
        /// <param name="callback"></param>
        public void SendProjectorEBBLSaveCmd()
        {
            // Without CONNECTED, the save request is dropped with no result returned.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Returns silently when not connected.
                return;
            }
            // Saving is a separate command from sending. Values sent with
            // SendProjectorRmiaEBBLAllManualInfoCmd are not saved by that call.
            _pjService.SendEdgeBlendingSaveData(iiaPjDevice);
        }

        /// <summary>
        /// 投影机边缘混合亮度Gamma设置
        /// </summary>
        /// <param name="callback"></param>
        public void SendEdgeBlendingUserGammaCmd(int gamma)
        {
            // gamma goes to the service as given, with no range check here.
            // GetProjectorEBGammaMaxMinCmd can supply limits for a check on the caller's side.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // The value is sent as an int with no scaling, unlike the hundredths used in the full
            // edge-blend structure.
            _pjService.SendEdgeBlendingUserGamma(iiaPjDevice, gamma);
        }

        /// <summary>
        /// 投影机边缘混合亮度Gamma读取
        /// </summary>
        /// <param name="callback"></param>
        public void GetEdgeBlendingUserGammaCmd(ref int gamma)
        {
            // The status is checked before the device is read, so a disconnected call touches
            // neither the device nor gamma.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // When the status is not 0, gamma keeps whatever value the caller passed in.
            _pjService.GetEdgeBlendingUserGamma(iiaPjDevice, ref gamma);
        }

        /// <returns>当前设置是否支持参数</returns>
        public bool IsSupportProjectorEBBL_BLACK_USER_GAMMA()
        {
            // Returns false both when not connected and when the device reports no support.
            // Callers cannot tell these two cases apart.
            bool isSupport = false;
            // Every IsSupport method here shares this shape: start at false, return early unless
            // CONNECTED, then let the service set the flag.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isSupport;
            }
            // The service writes the answer through ref; if it leaves the flag alone, false is
            // returned.
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-USER GAMMA", ref isSupport);
            // The result is not cached, so each call queries the device again.
            return isSupport;
        }

        /// <summary>
        /// 当前设置是否支持EB BL Area CINEMA 
        /// </summary>
        /// <returns>当前设置是否支持参数</returns>
        public bool IsSupportProjectorEBBL_BLACK_LEVEL_AREA()
        {
            // Starts false so both the disconnected path and an unanswered query report no
            // support.
            bool isSupport = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isSupport;
            }
            // The command name has spaces around the dash, unlike the user-gamma name above; each
            // query must use the exact text the device knows.
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL AREA", ref isSupport);
            // Returned as the service left it.
            return isSupport;
        }

        /// <summary>
        /// EB GAMMA 最大值，最小值
        /// </summary>
        public List<int> GetProjectorEBGammaMaxMinCmd()
        {
            // When not connected, the list is empty. Otherwise it always holds three entries:
            // current value, minimum and maximum.
            List<int> intValueSelect = new List<int>();
            // Unlike the START and WIDTH readers below, this reader checks the connection and
            // returns an empty list, not [0, 0, 0], when not connected.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return intValueSelect;
            }

            // EB GAMMA初始
            int iGet = 0;
            // min and max start at 0, so an unexpected reply gives a range of 0 to 0.
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The initial empty list is replaced by the service's result, which may be null; the
            // check below handles that.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-USER GAMMA");
            // Values are taken only when the device returns exactly one entry. Any other count
            // leaves all three at 0.
            if (ll != null && ll.Count == 1)
            {
                // The current value is read only for entry Type 1. Otherwise it stays 0, but min
                // and max are still taken.
                if (ll[0].Type == 1)
                {
                    // Example: an entry with Type 1, Value 22, min 10 and max 30 gives [22, 10,
                    // 30]. With another Type the result is [0, 10, 30].
                    iGet = ll[0].Value;
                }
                // min and max are taken whatever the entry Type.
                imin = ll[0].min;
                imax = ll[0].max;
            }

            // Order matters: index 0 is current, 1 is min, 2 is max, and callers index into the
            // list that way.
            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            // The list always has three entries once the connection check has passed.
            return intValueSelect;
        }

        /// <summary>
        /// 当前设置是否支持BL黑边区域自由形状参数
        /// </summary>
        /// <returns>当前设置是否支持参数</returns>
        public bool IsSupportProjectorEBBL_BLACK_BORDER_AREA_FREE_SHAPE()
        {
            bool isSupport = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isSupport;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-UPPER", ref isSupport);
            return isSupport;
        }

        /// <summary>
        /// 当前设置是否支持EB BL模式参数
        /// </summary>
        /// <returns>当前设置是否支持参数</returns>
        public bool IsSupportProjectorEBBL_MODE()
        {
            bool isSupport = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isSupport;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", ref isSupport);
            return isSupport;
        }

        /// <summary>
        /// 当前设置是否支持EB 黑边等级参数
        /// </summary>
        /// <returns>当前设置是否支持参数</returns>
        public bool IsSupportProjectorEBBL_BLACK_BORDER_LEVEL()
        {
            bool isSupport = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return isSupport;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL", ref isSupport);
            return isSupport;
        }

        /// <summary>
        /// EB START LOWER
        /// </summary>
        public List<int> GetProjectorEBStartLowerCmd()
        {
            // Result layout is [current, min, max]. All three are 0 unless exactly one entry comes
            // back.
            List<int> intValueSelect = new List<int>();

            // EB START LOWER初始
            int iGet = 0;
            // No connection check here; the service is asked whatever the status.
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The command name must match the one in SendProjectorEBStartLowerCmd exactly.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-LOWER");
            // A null reply or a count other than 1 leaves [0, 0, 0].
            if (ll != null && ll.Count == 1)
            {
                // Only an entry of Type 1 supplies a current value.
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                // The limits come from the same entry as the current value.
                imin = ll[0].min;
                imax = ll[0].max;
            }

            // Result order is current, min, max.
            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            // The returned list always holds three entries.
            return intValueSelect;
        }
        /// <summary>
        /// This sender does not check PjServiceConnectStatus.
        /// </summary>
        private void SendProjectorEBStartLowerCmd(int lValue, Action<object> callback = null)
        {
            // Only Value carries the setting here. min and max are sent as 0, and Type 1 marks the
            // entry as a value.
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            // min and max are sent as 0; the device range is read, not written.
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            // lValue is sent as is, with no check against the min and max the reader reports.
            v.Value = lValue;
            vv[0] = v;
            // The same command name as GetProjectorEBStartLowerCmd, so a read after this send can
            // show the new value.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-LOWER", vv);
        }

        /// <summary>
        /// EB START LEFT
        /// </summary>
        public List<int> GetProjectorEBStartLeftCmd()
        {
            // Same layout as GetProjectorEBStartLowerCmd: [current, min, max], all 0 unless
            // exactly one entry comes back.
            List<int> intValueSelect = new List<int>();

            // EB START LEFT初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The left-side name differs from the lower one only in its last word; Get and Send
            // must use the same text.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-LEFT");
            // Null or an unexpected entry count falls through to [0, 0, 0].
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    // A non-value entry leaves the current value at 0 but still supplies limits.
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            // Added in the same current, min, max order as the other readers.
            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// One-entry write like the lower START sender, with no status check.
        /// </summary>
        private void SendProjectorEBStartLeftCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // The name here matches GetProjectorEBStartLeftCmd.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-LEFT", vv);      
        }

        /// <summary>
        /// EB START RIGHT
        /// </summary>
        public List<int> GetProjectorEBStartRightCmd()
        {
            // No connection check; this right-side reader follows the same pattern as the lower
            // one.
            List<int> intValueSelect = new List<int>();

            // EB START RIGHT初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The right-side name must match SendProjectorEBStartRightCmd.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-RIGHT");
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// Writes one value entry; min and max go out as 0.
        /// </summary>
        private void SendProjectorEBStartRightCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Sends whatever lValue holds; no range check is made.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-RIGHT", vv);
        }

        /// <summary>
        /// EB START UPPER
        /// </summary>
        public List<int> GetProjectorEBStartUpperCmd()
        {
            // Upper START reader; [current, min, max], with zeros on any unexpected reply.
            List<int> intValueSelect = new List<int>();

            // EB START UPPER初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The upper name must match SendProjectorEBStartUpperCmd.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-UPPER");
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// One-entry write, not guarded by the connection status.
        /// </summary>
        private void SendProjectorEBStartUpperCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the upper START reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-START-UPPER", vv);
        }
        /// <summary>
        /// EB WIDTH LOWER
        /// </summary>
        public List<int> GetProjectorEBWidthLowerCmd()
        {
            // WIDTH readers use the same [current, min, max] layout as the START readers, with no
            // connection check.
            List<int> intValueSelect = new List<int>();

            // EB WIDTH LOWER初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The lower WIDTH name must match SendProjectorEBWidthLowerCmd.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-LOWER");
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// Writes one value entry, Type 1, with min and max as 0.
        /// </summary>
        private void SendProjectorEBWidthLowerCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // The name matches GetProjectorEBWidthLowerCmd.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-LOWER", vv);
        }

        /// <summary>
        /// EB WIDTH LEFT
        /// </summary>
        public List<int> GetProjectorEBWidthLeftCmd()
        {
            // Left WIDTH reader; an unexpected reply gives [0, 0, 0].
            List<int> intValueSelect = new List<int>();

            // EB WIDTH LEFT初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The left WIDTH name must match SendProjectorEBWidthLeftCmd.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-LEFT");
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// One-entry write with no status check.
        /// </summary>
        private void SendProjectorEBWidthLeftCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the left WIDTH reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-LEFT", vv);
        }

        /// <summary>
        /// EB WIDTH RIGHT
        /// </summary>
        public List<int> GetProjectorEBWidthRightCmd()
        {
            // Right WIDTH reader; same layout and the same fallback to zeros.
            List<int> intValueSelect = new List<int>();

            // EB WIDTH RIGHT初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The right WIDTH name must match SendProjectorEBWidthRightCmd.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-RIGHT");
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// One-entry write, unguarded.
        /// </summary>
        private void SendProjectorEBWidthRightCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the right WIDTH reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-RIGHT", vv);
        }

        /// <summary>
        /// EB WIDTH UPPER
        /// </summary>
        public List<int> GetProjectorEBWidthUpperCmd()
        {
            // Upper WIDTH reader; same layout and fallback as the other sides.
            List<int> intValueSelect = new List<int>();

            // EB WIDTH UPPER初始
            int iGet = 0;
            int imin = 0, imax = 0;

            List<IIAPjCmdValueSetOther> ll = new List<IIAPjCmdValueSetOther>();
            // The upper WIDTH name must match SendProjectorEBWidthUpperCmd.
            ll = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-UPPER");
            if (ll != null && ll.Count == 1)
            {
                if (ll[0].Type == 1)
                {
                    iGet = ll[0].Value;
                }
                imin = ll[0].min;
                imax = ll[0].max;
            }

            intValueSelect.Add(iGet);
            intValueSelect.Add(imin);
            intValueSelect.Add(imax);

            return intValueSelect;
        }
        /// <summary>
        /// One-entry write, unguarded.
        /// </summary>
        private void SendProjectorEBWidthUpperCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the upper WIDTH reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-WIDTH-UPPER", vv);
        }

        /// <summary>
        /// EdgeBlending 设置
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBListCmd()
        {
            // Returns the device's option list as name-to-index pairs, in the order the service
            // gives them. The indexes, not the names, are what SendProjectorEBCmd expects.
            List<KeyValuePair<string, int>> eBValueSelect = new List<KeyValuePair<string, int>>();
            // This starting list is replaced by the service's reply on the next line.
            List<IIAPjCmdValueSet> eBValueSet = new List<IIAPjCmdValueSet>();
            // No connection check. If the service returns null, the foreach below throws
            // NullReferenceException.
            eBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
            // Duplicate names or indexes are kept as they come; nothing here removes them.
            foreach (var item in eBValueSet)
            {
                // valueName becomes the key and valueIdx the value, so the pair reads name first.
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                eBValueSelect.Add(bkValue);
            }
            // An empty reply gives an empty list.
            return eBValueSelect;
        }
        /// <summary>
        /// The return value is the service's result code. The selected option's index is written to
        /// value.
        /// </summary>
        public int GetProjectorEBCmd(ref int value)
        {
            // If the read fails, value gets the valueIdx of a freshly created set.
            IIAPjCmdValueSet eBValueSet = new IIAPjCmdValueSet();
            // No connection check; the result code is passed back unchanged.
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", ref eBValueSet);
            // value is written after the call whether or not it succeeded.
            value = eBValueSet.valueIdx;
            // The caller should read this code to tell a real index from a default one.
            return valueReturn;
        }
        /// <summary>
        /// Writes an option index, not a name. No status check is made.
        /// </summary>
        private void SendProjectorEBCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            // The index should come from GetProjectorEBListCmd for the same device.
            vv.valueIdx = lValue;
            // Passed by ref, so the service may change vv, but the change is not read afterwards.
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", ref vv);
        }
        /// <summary>
        /// EB MARKER
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorEBMarkerListCmd()
        {
            // Marker options as name-to-index pairs; same shape as GetProjectorEBListCmd.
            List<KeyValuePair<string, int>> lowerEBValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lowerEBValueSet = new List<IIAPjCmdValueSet>();
            // No connection check. The marker command name must match the reader and sender below.
            lowerEBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MARKER");
            foreach (var item in lowerEBValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lowerEBValueSelect.Add(bkValue);
            }
            return lowerEBValueSelect;
        }
        /// <summary>
        /// Writes the current marker index to value and returns the service's result code.
        /// </summary>
        public int GetProjectorEBMarkerCmd(ref int value)
        {
            IIAPjCmdValueSet EBValueSet = new IIAPjCmdValueSet();
            // The index comes from the set the service fills in; a failed read leaves a newly
            // created set's index.
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MARKER", ref EBValueSet);
            value = EBValueSet.valueIdx;
            return valueReturn;
        }
        /// <summary>
        /// Sends a marker option index without a status check.
        /// </summary>
        private void SendProjectorEBMarkerCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lValue;
            // Same command name as the marker readers.
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MARKER", ref vv);
        }


        /// <summary>
        /// EB LOWER ON/OFF
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorEBLowerOnOffCmd()
        {
            // Option list for the lower ON/OFF setting, read with no connection check.
            List<KeyValuePair<string, int>> lowerEBValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lowerEBValueSet = new List<IIAPjCmdValueSet>();
            // The command name includes "ON/OFF"; the reader, index getter and sender all use the
            // same text.
            lowerEBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-LOWER ON/OFF");
            foreach (var item in lowerEBValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lowerEBValueSelect.Add(bkValue);
            }
            return lowerEBValueSelect;
        }
        /// <summary>
        /// Shares its name with the list method above; the ref int parameter picks this overload,
        /// which reads the current index rather than the options.
        /// </summary>
        public int GetProjectorEBLowerOnOffCmd(ref int value)
        {
            IIAPjCmdValueSet EBValueSet = new IIAPjCmdValueSet();
            // The result code comes from the service; value is taken from the filled set
            // afterwards.
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-LOWER ON/OFF", ref EBValueSet);
            value = EBValueSet.valueIdx;
            return valueReturn;
        }
        /// <summary>
        /// Writes an index from the lower ON/OFF list, unguarded.
        /// </summary>
        private void SendProjectorEBLowerOnOffCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lValue;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-LOWER ON/OFF", ref vv);
        }

        /// <summary>
        /// EB LEFT ON/OFF
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorEBLeftOnOffCmd()
        {
            // Left ON/OFF option list, same pattern as the lower one.
            List<KeyValuePair<string, int>> lowerEBValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lowerEBValueSet = new List<IIAPjCmdValueSet>();
            // If the service returns null, the foreach throws.
            lowerEBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-LEFT ON/OFF");
            foreach (var item in lowerEBValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lowerEBValueSelect.Add(bkValue);
            }
            return lowerEBValueSelect;
        }
        /// <summary>
        /// Overload with ref int: reads the current left ON/OFF index.
        /// </summary>
        public int GetProjectorEBLeftOnOffCmd(ref int value)
        {
            IIAPjCmdValueSet EBValueSet = new IIAPjCmdValueSet();
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-LEFT ON/OFF", ref EBValueSet);
            value = EBValueSet.valueIdx;
            return valueReturn;
        }
        /// <summary>
        /// Sends the left ON/OFF index without a status check.
        /// </summary>
        private void SendProjectorEBLeftOnOffCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lValue;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-LEFT ON/OFF", ref vv);
        }

        /// <summary>
        /// EB RIGHT ON/OFF
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorEBRightOnOffCmd()
        {
            // Right ON/OFF option list.
            List<KeyValuePair<string, int>> lowerEBValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lowerEBValueSet = new List<IIAPjCmdValueSet>();
            lowerEBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-RIGHT ON/OFF");
            foreach (var item in lowerEBValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lowerEBValueSelect.Add(bkValue);
            }
            return lowerEBValueSelect;
        }
        /// <summary>
        /// Overload that reads the current right ON/OFF index and returns the result code.
        /// </summary>
        public int GetProjectorEBRightOnOffCmd(ref int value)
        {
            IIAPjCmdValueSet EBValueSet = new IIAPjCmdValueSet();
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-RIGHT ON/OFF", ref EBValueSet);
            value = EBValueSet.valueIdx;
            return valueReturn;
        }
        /// <summary>
        /// Sends the right ON/OFF index, unguarded.
        /// </summary>
        private void SendProjectorEBRightOnOffCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lValue;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-RIGHT ON/OFF", ref vv);
        }

        /// <summary>
        /// EB UPPER ON/OFF
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorEBUpperOnOffCmd()
        {
            // Upper ON/OFF option list.
            List<KeyValuePair<string, int>> lowerEBValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lowerEBValueSet = new List<IIAPjCmdValueSet>();
            lowerEBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-UPPER ON/OFF");
            foreach (var item in lowerEBValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lowerEBValueSelect.Add(bkValue);
            }
            return lowerEBValueSelect;
        }
        /// <summary>
        /// Overload that reads the current upper ON/OFF index.
        /// </summary>
        public int GetProjectorEBUpperOnOffCmd(ref int value)
        {
            IIAPjCmdValueSet EBValueSet = new IIAPjCmdValueSet();
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-UPPER ON/OFF", ref EBValueSet);
            value = EBValueSet.valueIdx;
            return valueReturn;
        }
        /// <summary>
        /// Sends the upper ON/OFF index, unguarded.
        /// </summary>
        private void SendProjectorEBUpperOnOffCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lValue;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-UPPER ON/OFF", ref vv);
        }

        /// <summary>
        /// Overlapped & Non-Overlapped
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBModeListCmd()
        {
            // Mode options as name-to-index pairs; IsSupportProjectorEBBL_MODE asks about the same
            // command name.
            List<KeyValuePair<string, int>> eBValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> eBValueSet = new List<IIAPjCmdValueSet>();
            // No connection check on the list read.
            eBValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");
            foreach (var item in eBValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                eBValueSelect.Add(bkValue);
            }
            return eBValueSelect;
        }
        /// <summary>
        /// Reads the current mode index. Unlike SendProjectorEBModeCmd, it does not check the
        /// status.
        /// </summary>
        public int GetProjectorEBModeCmd(ref int value)
        {
            IIAPjCmdValueSet eBValueSet = new IIAPjCmdValueSet();
            // The result code is returned; value is written either way.
            int valueReturn = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", ref eBValueSet);
            value = eBValueSet.valueIdx;
            return valueReturn;
        }
        /// <summary>
        /// The parameter is the option index from GetProjectorEBModeListCmd, despite its name.
        /// </summary>
        public void SendProjectorEBModeCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            // One of the few public senders guarded by the connection status.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            // The index is sent as given, with no check against the listed options.
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", ref vv);
        }


        /// <summary>
        /// EB NON-OVERLAPPED Black Level
        /// </summary>
        public List<List<int>> GetProjectorEBNonOverlappedBLCmd()
        {
            // Four entries are expected. They are read in index order 0 to 3, the same order in
            // which SendProjectorBrightnessControlSetupTimeCmd writes W, R, G and B. Any other
            // count gives an empty outer list.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB NON-OVERLAPPED Black Level初始
            List<int> iGet = new List<int>();
            // These values carry over between channels, because they are declared once outside the
            // four blocks.
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // No connection check; the service is asked whatever the status.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-NON-OVERLAPPED BLACK LEVEL");
            if (eBValueSet != null && eBValueSet.Count == 4)
            {
                // Each inner list is [current, min, max] for one channel.
                iGet = new List<int>();
                // Channel 0 is the first of the four; it reads the same way as the single-entry
                // readers.
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                // Limits are taken for each channel separately, so channels can report different
                // ranges.
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                // A new inner list per channel keeps each triple separate in the outer list.
                iGet = new List<int>();
                if (eBValueSet[1].Type == 1)
                {
                    igetvalue = eBValueSet[1].Value;
                }
                imin = eBValueSet[1].min;
                imax = eBValueSet[1].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                // Channel 2, added third.
                iGet = new List<int>();
                if (eBValueSet[2].Type == 1)
                {
                    igetvalue = eBValueSet[2].Value;
                }
                imin = eBValueSet[2].min;
                imax = eBValueSet[2].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                // Channel 3, the last; after this the outer list holds four triples.
                iGet = new List<int>();
                if (eBValueSet[3].Type == 1)
                {
                    igetvalue = eBValueSet[3].Value;
                }
                imin = eBValueSet[3].min;
                imax = eBValueSet[3].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            // Four triples when the device returns four entries, otherwise none.
            return eBValueSelect;
        }

        /// <summary>
        /// Writes the four non-overlapped black-level channels in the order W, R, G, B. This order
        /// must match how the device reads entries 0 to 3.
        /// </summary>
        private void SendProjectorBrightnessControlSetupTimeCmd(int lValueW, int lValueR, int lValueG, int lValueB, Action<object> callback = null)
        {
            // Four entries, one per channel.
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            // Every channel is marked Type 1; min and max go out as 0.
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            // Entry 0 carries lValueW.
            v.Value = lValueW;
            vv[0] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            // Entry 1 carries lValueR.
            v.Value = lValueR;
            vv[1] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueG;
            vv[2] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueB;
            vv[3] = v;
            // No status check; the command name matches GetProjectorEBNonOverlappedBLCmd.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-NON-OVERLAPPED BLACK LEVEL", vv);
        }

        /// <summary>
        /// EB ******-UPPER Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthUpperCmd()
        {
            // An empty outer list, rather than zeros, signals an unexpected reply here.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // BEB ******-UPPER Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // No connection check; the upper black border width is read whatever the status.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-UPPER");
            // Single-value commands produce an outer list with one [current, min, max] entry. If
            // the device does not return exactly one entry, the outer list is empty.
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// No status check. The command name must match GetProjectorEBBlackBorderWidthUpperCmd.
        /// </summary>
        private void SendProjectorBlackBorderWidthUpperCmd(int lValue, Action<object> callback = null)
        {
            // The array has four slots for a single-value command.
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same command name as the upper black border width reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-UPPER", vv);
        }

        /// <summary>
        /// EB ******-LOWER Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthLowerCmd()
        {
            // Lower black border width; one [current, min, max] entry or an empty list.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // BEB ******-LOWERBlack Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The lower name must match SendProjectorBlackBorderWidthLowerCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-LOWER");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the lower width value, unguarded.
        /// </summary>
        private void SendProjectorBlackBorderWidthLowerCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the lower reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-LOWER", vv);
        }
        
        /// <summary>
        /// EB ******-LEFT Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthLeftCmd()
        {
            // Left black border width; same single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // BEB ******-LEFT Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The left name must match SendProjectorBlackBorderWidthLeftCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-LEFT");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the left width value, unguarded.
        /// </summary>
        private void SendProjectorBlackBorderWidthLeftCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the left reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-LEFT", vv);
        }

        /// <summary>
        /// EB ******-RIGHT Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthRightCmd()
        {
            // Right black border width; same single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // BEB ******-RIGHT Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The right name must match SendProjectorBlackBorderWidthRightCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-RIGHT");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the right width value, unguarded.
        /// </summary>
        private void SendProjectorBlackBorderWidthRightCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name as the right reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER WIDTH-RIGHT", vv);
        }

        /// <summary>
        /// EB ******-UPPER-SKEW Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthUpperSkewCmd()
        {
            // Upper skew reader; one triple when exactly one entry comes back, else an empty list.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB ******-UPPER-SKEW  Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // This command is keyed by its own name string. The Get and Send methods for it must
            // use the exact same text.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "BRIGHT ADJUST - BLACK BORDER WIDTH-UPPER - SKEW");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the upper skew value; the name must equal the one in the reader above.
        /// </summary>
        private void SendProjectorBlackBorderWidthUpperSkewCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // No status check before this write.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "BRIGHT ADJUST - BLACK BORDER WIDTH-UPPER - SKEW", vv);
        }

        /// <summary>
        /// EB ******-LOWERSKEW Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthLowerSkewCmd()
        {
            // Lower skew reader; same single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // BEB ******-LOWER SKEW Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The lower skew name must match SendProjectorBlackBorderWidthLowerSkewCmd character
            // for character.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING -BRIGHT ADJUST - BLACK BORDER WIDTH-LOWER - SKEW");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the lower skew value, unguarded.
        /// </summary>
        private void SendProjectorBlackBorderWidthLowerSkewCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            // Same name text as the lower skew reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING -BRIGHT ADJUST - BLACK BORDER WIDTH-LOWER - SKEW", vv);
        }
        
        /// <summary>
        /// EB ******-LEFT-SKEW Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthLeftSkewCmd()
        {
            // Left skew reader; same single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB ******-LEFT-SKEW Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The left skew name must match SendProjectorBlackBorderWidthLeftSkewCmd exactly.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING -BRIGHT ADJUST - BLACK BORDER WIDTH-LEFT - SKEW");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the left skew value, unguarded.
        /// </summary>
        private void SendProjectorBlackBorderWidthLeftSkewCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING -BRIGHT ADJUST - BLACK BORDER WIDTH-LEFT - SKEW", vv);
        }

        /// <summary>
        /// EB ******-RIGHT-SKEW Black Border Width
        /// </summary>
        public List<List<int>> GetProjectorEBBlackBorderWidthRightSkewCmd()
        {
            // Right skew reader; same single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB ******-RIGHT-SKEW Black Border Width 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The right skew name must match SendProjectorBlackBorderWidthRightSkewCmd exactly.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING -BRIGHT ADJUST - BLACK BORDER WIDTH-RIGHT - SKEW");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the right skew value, unguarded.
        /// </summary>
        private void SendProjectorBlackBorderWidthRightSkewCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING -BRIGHT ADJUST - BLACK BORDER WIDTH-RIGHT - SKEW", vv);
        }

        /// <summary>
        /// EB OVERLAPPED BLACK LEVEL-UPPER
        /// </summary>
        public List<List<int>> GetProjectorEBOverlappedBLUpperCmd()
        {
            // Four triples on a four-entry reply, else an empty list.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB OVERLAPPED BLACK LEVEL-UPPER 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // No connection check; the upper overlapped black level is read whatever the status.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER");
            // The overlapped black level per side uses the same four-channel layout as the
            // non-overlapped read: entries 0 to 3 in W, R, G, B order.
            if (eBValueSet != null && eBValueSet.Count == 4)
            {
                // Channel 0 of the upper overlapped black level.
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                // Channel 1.
                iGet = new List<int>();
                if (eBValueSet[1].Type == 1)
                {
                    igetvalue = eBValueSet[1].Value;
                }
                imin = eBValueSet[1].min;
                imax = eBValueSet[1].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                // Channel 2.
                iGet = new List<int>();
                if (eBValueSet[2].Type == 1)
                {
                    igetvalue = eBValueSet[2].Value;
                }
                imin = eBValueSet[2].min;
                imax = eBValueSet[2].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                // Channel 3.
                iGet = new List<int>();
                if (eBValueSet[3].Type == 1)
                {
                    igetvalue = eBValueSet[3].Value;
                }
                imin = eBValueSet[3].min;
                imax = eBValueSet[3].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            // The outer list has zero or four entries, never a count in between.
            return eBValueSelect;
        }

        /// <summary>
        /// The channel order W, R, G, B must match the order of the entries in
        /// GetProjectorEBOverlappedBLUpperCmd.
        /// </summary>
        private void SendProjectorEBOverlappedBLUpperCmd(int lValueW, int lValueR, int lValueG, int lValueB, Action<object> callback = null)
        {
            // Four entries, each Type 1 with min and max 0; no status check.
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueW;
            vv[0] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueR;
            vv[1] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueG;
            vv[2] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueB;
            vv[3] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER", vv);
        }

        /// <summary>
        /// EB OVERLAPPED BLACK LEVEL-LOWER
        /// </summary>
        public List<List<int>> GetProjectorEBOverlappedBLLowerCmd()
        {
            // Lower overlapped black level; same four-channel layout as the upper one.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB OVERLAPPED BLACK LEVEL-LOWER 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The lower name must match SendProjectorEBOverlappedBLLowerCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER");
            if (eBValueSet != null && eBValueSet.Count == 4)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[1].Type == 1)
                {
                    igetvalue = eBValueSet[1].Value;
                }
                imin = eBValueSet[1].min;
                imax = eBValueSet[1].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[2].Type == 1)
                {
                    igetvalue = eBValueSet[2].Value;
                }
                imin = eBValueSet[2].min;
                imax = eBValueSet[2].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[3].Type == 1)
                {
                    igetvalue = eBValueSet[3].Value;
                }
                imin = eBValueSet[3].min;
                imax = eBValueSet[3].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }

        /// <summary>
        /// Writes W, R, G and B to entries 0 to 3, unguarded.
        /// </summary>
        private void SendProjectorEBOverlappedBLLowerCmd(int lValueW, int lValueR, int lValueG, int lValueB, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueW;
            vv[0] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueR;
            vv[1] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueG;
            vv[2] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueB;
            vv[3] = v;
            // Same command name as the lower overlapped reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER", vv);
        }

        /// <summary>
        /// EB OVERLAPPED BLACK LEVEL-LEFT
        /// </summary>
        public List<List<int>> GetProjectorEBOverlappedBLLeftCmd()
        {
            // Left overlapped black level; same four-channel layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB OVERLAPPED BLACK LEVEL-LEFT 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The left name must match SendProjectorEBOverlappedBLLeftCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT");
            if (eBValueSet != null && eBValueSet.Count == 4)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[1].Type == 1)
                {
                    igetvalue = eBValueSet[1].Value;
                }
                imin = eBValueSet[1].min;
                imax = eBValueSet[1].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[2].Type == 1)
                {
                    igetvalue = eBValueSet[2].Value;
                }
                imin = eBValueSet[2].min;
                imax = eBValueSet[2].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[3].Type == 1)
                {
                    igetvalue = eBValueSet[3].Value;
                }
                imin = eBValueSet[3].min;
                imax = eBValueSet[3].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the four left channels in W, R, G, B order, unguarded.
        /// </summary>
        private void SendProjectorEBOverlappedBLLeftCmd(int lValueW, int lValueR, int lValueG, int lValueB, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueW;
            vv[0] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueR;
            vv[1] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueG;
            vv[2] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueB;
            vv[3] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT", vv);
        }
        /// <summary>
        /// EB OVERLAPPED BLACK LEVEL-RIGHT
        /// </summary>
        public List<List<int>> GetProjectorEBOverlappedBLRightCmd()
        {
            // Right overlapped black level; same four-channel layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB OVERLAPPED BLACK LEVEL-RIGHT 初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The right name must match SendProjectorEBOverlappedBLRightCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT");
            if (eBValueSet != null && eBValueSet.Count == 4)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[1].Type == 1)
                {
                    igetvalue = eBValueSet[1].Value;
                }
                imin = eBValueSet[1].min;
                imax = eBValueSet[1].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[2].Type == 1)
                {
                    igetvalue = eBValueSet[2].Value;
                }
                imin = eBValueSet[2].min;
                imax = eBValueSet[2].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[3].Type == 1)
                {
                    igetvalue = eBValueSet[3].Value;
                }
                imin = eBValueSet[3].min;
                imax = eBValueSet[3].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the four right channels in W, R, G, B order, unguarded.
        /// </summary>
        private void SendProjectorEBOverlappedBLRightCmd(int lValueW, int lValueR, int lValueG, int lValueB, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueW;
            vv[0] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueR;
            vv[1] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueG;
            vv[2] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueB;
            vv[3] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT", vv);
        }

        /// <summary>
        ///  Black Level Area CINEMA
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBBLAreaListCmd()
        {
            // Black-level-area options as name-to-index pairs;
            // IsSupportProjectorEBBL_BLACK_LEVEL_AREA asks about the same command name.
            List<KeyValuePair<string, int>> BLAreaValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> BLAreaValueSet = new List<IIAPjCmdValueSet>();
            // No connection check on the list read, unlike the reader and sender below.
            BLAreaValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL AREA");
            // If the service returns null, the foreach throws.
            foreach (var item in BLAreaValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                BLAreaValueSelect.Add(bkValue);
            }
            return BLAreaValueSelect;
        }

        /// <summary>
        /// When the status is not 0, this returns 0 and leaves value unchanged.
        /// </summary>
        public int GetProjectorEBBLAreaCmd(ref int value)
        {
            // 0 is the result code returned when not connected.
            int iget = 0;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return iget;
            }
            IIAPjCmdValueSet BLAreaValueSet = new IIAPjCmdValueSet();
            // When connected, the service's result code replaces the 0.
            iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL AREA", ref BLAreaValueSet);
            // value is written only on the connected path.
            value = BLAreaValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// lProjectotEBBLArea is an index taken from GetProjectorEBBLAreaListCmd.
        /// </summary>
        public void SendProjectorEBBLAreaCmd(int lProjectotEBBLArea, Action<object> callback = null)
        {
            // Guarded: when not connected, nothing is sent and no result is given.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            // The index should come from GetProjectorEBBLAreaListCmd.
            vv.valueIdx = lProjectotEBBLArea;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL AREA", ref vv);
        }

        /// <summary>
        ///  TEST PATTERN
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorTestPatternListCmd()
        {
            // Test-pattern options; the command sits in the "TEST PATTERN" group, not "EDGE
            // BLENDING".
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            // Group and command share the same name; both strings must match the reader and
            // sender.
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "TEST PATTERN", "TEST PATTERN");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current test pattern index with no connection check.
        /// </summary>
        public int GetProjectorTestPatternCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            // The result code comes back as iget; value is written either way.
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "TEST PATTERN", "TEST PATTERN", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Guarded by the connection status, unlike the reader above.
        /// </summary>
        public void SendProjectorTestPatternCmd(int lProjectotTestPattern, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotTestPattern;
            // Sends the index in the "TEST PATTERN" group.
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "TEST PATTERN", "TEST PATTERN", ref vv);
        }


        /// <summary>
        /// EB NON-OVERLAPPED Black Level Interlock
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBNonOverlappedBLInterlockListCmd()
        {
            // Interlock options for the non-overlapped black level.
            List<KeyValuePair<string, int>> lockValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lockValueSet = new List<IIAPjCmdValueSet>();
            // No connection check. The name adds "-INTERLOCK" to the non-overlapped black level
            // command.
            lockValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-NON-OVERLAPPED BLACK LEVEL-INTERLOCK");
            foreach (var item in lockValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lockValueSelect.Add(bkValue);
            }
            return lockValueSelect;
        }
        /// <summary>
        /// Reads the current interlock index and returns the service's result code.
        /// </summary>
        public int GetProjectorEBNonOverlappedBLInterlockCmd(ref int value)
        {
            IIAPjCmdValueSet lockValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-NON-OVERLAPPED BLACK LEVEL-INTERLOCK", ref lockValueSet);
            value = lockValueSet.valueIdx;
            return iget;
        }
        /// <summary>
        /// Sends the interlock index, unguarded.
        /// </summary>
        private void SendProjectorEBNonOverlappedBLInterlockCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-NON-OVERLAPPED BLACK LEVEL-INTERLOCK", ref vv);
        }

        /// <summary>
        /// EB BLACK BORDER LEVEL
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackBorderLevelCmd()
        {
            // An empty outer list means the reply did not have exactly four entries.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BLACK BORDER LEVEL初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // No connection check; IsSupportProjectorEBBL_BLACK_BORDER_LEVEL asks about the same
            // command name.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL");
            // The black border level is read as four entries in the same order that
            // SendProjectorEBBlackBorderLevelCmd writes W, R, G and B.
            if (eBValueSet != null && eBValueSet.Count == 4)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[1].Type == 1)
                {
                    igetvalue = eBValueSet[1].Value;
                }
                imin = eBValueSet[1].min;
                imax = eBValueSet[1].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[2].Type == 1)
                {
                    igetvalue = eBValueSet[2].Value;
                }
                imin = eBValueSet[2].min;
                imax = eBValueSet[2].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);

                iGet = new List<int>();
                if (eBValueSet[3].Type == 1)
                {
                    igetvalue = eBValueSet[3].Value;
                }
                imin = eBValueSet[3].min;
                imax = eBValueSet[3].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }

        /// <summary>
        /// Writes four channels to the black border level command, unguarded.
        /// </summary>
        private void SendProjectorEBBlackBorderLevelCmd(int lValueW, int lValueR, int lValueG, int lValueB, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueW;
            vv[0] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueR;
            vv[1] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueG;
            vv[2] = v;
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValueB;
            vv[3] = v;
            // Same command name as the black border level reader.
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL", vv);
        }

        
        /// <summary>
        /// EB BLACK BORDER LEVEL Interlocked
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBBlackBorderLevelInterlockedListCmd()
        {
            // Interlocked options for the black border level, as name-to-index pairs.
            List<KeyValuePair<string, int>> lockValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lockValueSet = new List<IIAPjCmdValueSet>();
            lockValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL-INTERLOCKED");
            foreach (var item in lockValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lockValueSelect.Add(bkValue);
            }
            return lockValueSelect;
        }

        /// <summary>
        /// Reads the current interlocked index and returns the result code.
        /// </summary>
        public int GetProjectorEBBlackBorderLevelInterlockedCmd(ref int value)
        {
            IIAPjCmdValueSet lockValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL-INTERLOCKED", ref lockValueSet);
            value = lockValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the interlocked index, unguarded.
        /// </summary>
        private void SendProjectorEBBlackBorderLevelInterlockedCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL-INTERLOCKED", ref vv);
        }

        /// <summary>
        /// EB BLACK BORDER LEVEL INTERLOCK ADJUST
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackBorderLevelInterlockAdjustCmd()
        {
            // Interlock adjust reader; single-entry layout with an empty list on any other reply.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BLACK BORDER LEVEL INTERLOCK ADJUST初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The name must match SendProjectorEBBlackBorderLevelInterlockAdjustCmd.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL INTERLOCK ADJUST");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }

        /// <summary>
        /// Writes one value to the interlock adjust command, unguarded.
        /// </summary>
        private void SendProjectorEBBlackBorderLevelInterlockAdjustCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-BLACK BORDER LEVEL INTERLOCK ADJUST", vv);
        }


        /// <summary>
        /// BL Adjust Black Border Area Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaShapeUpperCmd()
        {
            // Upper area shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // The name ends in "UPPER FREE SHAPE", which makes it a different command from the
            // FREE SHAPE-UPPER reader further down.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-UPPER FREE SHAPE");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }

        /// <summary>
        /// Writes the upper area shape value, unguarded.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaShapeUpperCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-UPPER FREE SHAPE", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaShapeLowerCmd()
        {
            // Lower area shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LOWER FREE SHAPE");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the lower area shape value, unguarded; the name matches the reader.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaShapeLowerCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LOWER FREE SHAPE", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaShapeLeftCmd()
        {
            // Left area shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LEFT FREE SHAPE");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the left area shape value, unguarded; the name matches the reader.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaShapeLeftCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LEFT FREE SHAPE", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaShapeRightCmd()
        {
            // Right area shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-RIGHT FREE SHAPE");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the right area shape value, unguarded; the name matches the reader.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaShapeRightCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-RIGHT FREE SHAPE", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Free Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeUpperCmd()
        {
            // Upper free-shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            // Uses the same command name that IsSupportProjectorEBBL_BLACK_BORDER_AREA_FREE_SHAPE
            // asks about, so it reads the setting that decides the free-shape path in the full
            // send.
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-UPPER");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }

        /// <summary>
        /// Writes the upper free-shape value, unguarded.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeUpperCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-UPPER", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Free Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeLowerCmd()
        {
            // Lower free-shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Free Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LOWER");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the lower free-shape value, unguarded; the name matches the reader.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeLowerCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LOWER", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Free Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeLeftCmd()
        {
            // Left free-shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Free Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LEFT");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the left free-shape value, unguarded; the name matches the reader.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeLeftCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-LEFT", vv);
        }

        /// <summary>
        /// BL Adjust Black Border Area Free Shape
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeRightCmd()
        {
            // Right free-shape reader; single-entry layout.
            List<List<int>> eBValueSelect = new List<List<int>>();

            // EB BL Adjust Black Border Area Free Shape初始
            List<int> iGet = new List<int>();
            int igetvalue = 0, imax = 0, imin = 0;

            List<IIAPjCmdValueSetOther> eBValueSet = new List<IIAPjCmdValueSetOther>();
            eBValueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-RIGHT");
            if (eBValueSet != null && eBValueSet.Count == 1)
            {
                iGet = new List<int>();
                if (eBValueSet[0].Type == 1)
                {
                    igetvalue = eBValueSet[0].Value;
                }
                imin = eBValueSet[0].min;
                imax = eBValueSet[0].max;
                iGet.Add(igetvalue);
                iGet.Add(imin);
                iGet.Add(imax);
                eBValueSelect.Add(iGet);
            }

            return eBValueSelect;
        }
        /// <summary>
        /// Writes the right free-shape value, unguarded; the name matches the reader.
        /// </summary>
        private void SendProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeRightCmd(int lValue, Action<object> callback = null)
        {
            IIAPjCmdValueSetOther[] vv = new IIAPjCmdValueSetOther[4];
            IIAPjCmdValueSetOther v = new IIAPjCmdValueSetOther();
            v.Type = 1;
            v.min = 0;
            v.max = 0;
            v.Value = lValue;
            vv[0] = v;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-RIGHT", vv);
        }

        /// <summary>
        /// 	BL Adjust Black Border Area Free Shape 	Upper 	Adjustment Points
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLAdjustBlackBorderAreaFreeShapeUpperAdjustmentPointsListCmd()
        {
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            // When not connected, this returns an empty list rather than asking the device.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return testPatternValueSelect;
            }
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            // The adjustment-points command name uses spaced dashes throughout, and the reader and
            // sender below use the same text.
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - UPPER - ADJUSTMENT POINTS");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Returns the service result code and writes the selected adjustment-point option index to
        /// value.
        /// </summary>
        public int GetProjectorBLAdjustBlackBorderAreaFreeShapeUpperAdjustmentPointsCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - UPPER - ADJUSTMENT POINTS", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends an adjustment-points index with no status check, although the list method above
        /// has one.
        /// </summary>
        private void SendProjectorBLAdjustBlackBorderAreaFreeShapeUpperAdjustmentPointsCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - UPPER - ADJUSTMENT POINTS", ref vv);
        }

        /// <summary>
        ///  Black Border Area Free Shape 	Lower 	Adjustment Points
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLAdjustBlackBorderAreaFreeShapeLowerAdjustmentPointsListCmd()
        {
            // Lower adjustment points; this list method does not check the connection, unlike the
            // upper one.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - LOWER - ADJUSTMENT POINTS");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current lower adjustment-points index and returns the result code.
        /// </summary>
        public int GetProjectorBLAdjustBlackBorderAreaFreeShapeLowerAdjustmentPointsCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - LOWER - ADJUSTMENT POINTS", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the lower adjustment-points index, unguarded.
        /// </summary>
        private void SendProjectorBLAdjustBlackBorderAreaFreeShapeLowerAdjustmentPointsCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - LOWER - ADJUSTMENT POINTS", ref vv);
        }

        /// <summary>
        /// 	BL Adjust Black Border Area Free Shape 	Left 	Adjustment Points
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLAdjustBlackBorderAreaFreeShapeLeftAdjustmentPointsListCmd()
        {
            // Left adjustment points option list, read with no connection check.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - LEFT - ADJUSTMENT POINTS");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current left adjustment-points index.
        /// </summary>
        public int GetProjectorBLAdjustBlackBorderAreaFreeShapeLeftAdjustmentPointsCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - LEFT - ADJUSTMENT POINTS", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the left adjustment-points index, unguarded.
        /// </summary>
        private void SendProjectorBLAdjustBlackBorderAreaFreeShapeLeftAdjustmentPointsCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - LEFT - ADJUSTMENT POINTS", ref vv);
        }

        /// <summary>
        /// 	BL Adjust Black Border Area Free Shape 	Right 	Adjustment Points
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLAdjustBlackBorderAreaFreeShapRightAdjustmentPointsListCmd()
        {
            // Right adjustment points option list, read with no connection check.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - RIGHT - ADJUSTMENT POINTS");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current right adjustment-points index.
        /// </summary>
        public int GetProjectorBLAdjustBlackBorderAreaFreeShapeRightAdjustmentPointsCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - RIGHT - ADJUSTMENT POINTS", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the right adjustment-points index, unguarded.
        /// </summary>
        private void SendProjectorBLAdjustBlackBorderAreaFreeShapeRightAdjustmentPointsCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE - RIGHT - ADJUSTMENT POINTS", ref vv);
        }

        /// <summary>
        /// 	BL Overlaped Black Level Upper Interlock
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLOverlapedBlackLevelUpperInterlockListCmd()
        {
            // Upper interlock options for the overlapped black level.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER INTERLOCK");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current upper interlock index and returns the result code.
        /// </summary>
        public int GetProjectorBLOverlapedBlackLevelUpperInterlockCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER INTERLOCK", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the upper interlock index, unguarded.
        /// </summary>
        private void SendProjectorBLOverlapedBlackLevelUpperInterlockCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER INTERLOCK", ref vv);
        }

        /// <summary>
        /// BL Overlaped Black Leve Lower Interlock
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLOverlapedBlackLeveLowerInterlockListCmd()
        {
            // Lower interlock options for the overlapped black level.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER INTERLOCK");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current lower interlock index.
        /// </summary>
        public int GetProjectorBLOverlapedBlackLevelLowerInterlockCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER INTERLOCK", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the lower interlock index, unguarded.
        /// </summary>
        private void SendProjectorBLOverlapedBlackLevelLowerInterlockCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER INTERLOCK", ref vv);
        }

        /// <summary>
        /// BL Overlaped Black Level Left Interlock
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLOverlapedBlackLevelLeftrInterlockListCmd()
        {
            // Left interlock options for the overlapped black level.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT INTERLOCK");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current left interlock index.
        /// </summary>
        public int GetProjectorBLOverlapedBlackLevelLeftInterlockCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT INTERLOCK", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the left interlock index, unguarded.
        /// </summary>
        private void SendProjectorBLOverlapedBlackLevelLeftInterlockCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT INTERLOCK", ref vv);
        }

        /// <summary>
        /// BL Overlaped Black Level Right Interlock
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorBLOverlapedBlackLevelRightInterlockListCmd()
        {
            // Right interlock options for the overlapped black level.
            List<KeyValuePair<string, int>> testPatternValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> testPatternValueSet = new List<IIAPjCmdValueSet>();
            testPatternValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT INTERLOCK");
            foreach (var item in testPatternValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                testPatternValueSelect.Add(bkValue);
            }
            return testPatternValueSelect;
        }

        /// <summary>
        /// Reads the current right interlock index.
        /// </summary>
        public int GetProjectorBLOverlapedBlackLevelRightInterlockCmd(ref int value)
        {
            IIAPjCmdValueSet testPatternValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT INTERLOCK", ref testPatternValueSet);
            value = testPatternValueSet.valueIdx;
            return iget;
        }

        /// <summary>
        /// Sends the right interlock index, unguarded.
        /// </summary>
        private void SendProjectorBLOverlapedBlackLevelRightInterlockCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT INTERLOCK", ref vv);
        }

        /// <summary>
        /// EB OVERLAPPED Black Level Upper Interlock Adjust
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBOverlappedBlackLevelUpperInterlockAdjustListCmd()
        {
            // These lists are name-to-index pairs. The matching Send method takes the index.
            List<KeyValuePair<string, int>> lockValueSelect = new List<KeyValuePair<string, int>>();
            // The reply replaces this empty list; a null reply makes the foreach throw.
            List<IIAPjCmdValueSet> lockValueSet = new List<IIAPjCmdValueSet>();
            lockValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER INTERLOCK ADJUST");
            foreach (var item in lockValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                lockValueSelect.Add(bkValue);
            }
            return lockValueSelect;
        }
        /// <summary>
        /// Reads the current upper interlock-adjust index and returns the result code.
        /// </summary>
        public int GetProjectorEBOverlappedBlackLevelUpperInterlockAdjustCmd(ref int value)
        {
            IIAPjCmdValueSet lockValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER INTERLOCK ADJUST", ref lockValueSet);
            value = lockValueSet.valueIdx;
            return iget;
        }
        /// <summary>
        /// Sends the upper interlock-adjust index, unguarded.
        /// </summary>
        private void SendProjectorEBOverlappedBlackLevelUpperInterlockAdjustdCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-UPPER INTERLOCK ADJUST", ref vv);
        }

        /// <summary>
        /// EB OVERLAPPED Black Level Lower Interlock Adjust
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBOverlappedBlackLevelLowerInterlockAdjustListCmd()
        {
            // Lower interlock-adjust options as name-to-index pairs.
            List<KeyValuePair<string, int>> interlockAdjustValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lockValueSet = new List<IIAPjCmdValueSet>();
            lockValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER INTERLOCK ADJUST");
            foreach (var item in lockValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                interlockAdjustValueSelect.Add(bkValue);
            }
            return interlockAdjustValueSelect;
        }
        /// <summary>
        /// Reads the current lower interlock-adjust index.
        /// </summary>
        public int GetProjectorEBOverlappedBlackLevelLowerInterlockAdjustCmd(ref int value)
        {
            IIAPjCmdValueSet lockValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER INTERLOCK ADJUST", ref lockValueSet);
            value = lockValueSet.valueIdx;
            return iget;
        }
        /// <summary>
        /// Sends the lower interlock-adjust index, unguarded.
        /// </summary>
        private void SendProjectorEBOverlappedBlackLevelLowerInterlockAdjustdCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LOWER INTERLOCK ADJUST", ref vv);
        }

        /// <summary>
        /// EB OVERLAPPED Black Level Left Interlock ADJUST 
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBOverlappedBlackLevelLeftInterlockAdjustListCmd()
        {
            // Left interlock-adjust options as name-to-index pairs.
            List<KeyValuePair<string, int>> interlockAdjustValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lockValueSet = new List<IIAPjCmdValueSet>();
            lockValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT INTERLOCK ADJUST");
            foreach (var item in lockValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                interlockAdjustValueSelect.Add(bkValue);
            }
            return interlockAdjustValueSelect;
        }
        /// <summary>
        /// Reads the current left interlock-adjust index.
        /// </summary>
        public int GetProjectorEBOverlappedBlackLevelLeftInterlockAdjustCmd(ref int value)
        {
            IIAPjCmdValueSet lockValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT INTERLOCK ADJUST", ref lockValueSet);
            value = lockValueSet.valueIdx;
            return iget;
        }
        /// <summary>
        /// Sends the left interlock-adjust index, unguarded.
        /// </summary>
        private void SendProjectorEBOverlappedBlackLevelLeftInterlockAdjustdCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-LEFT INTERLOCK ADJUST", ref vv);
        }

        /// <summary>
        /// EB OVERLAPPED Black Level Right Interlock ADJUST
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetProjectorEBOverlappedBlackLevelRightInterlockAdjustListCmd()
        {
            // Right interlock-adjust options as name-to-index pairs.
            List<KeyValuePair<string, int>> interlockAdjustValueSelect = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lockValueSet = new List<IIAPjCmdValueSet>();
            lockValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT INTERLOCK ADJUST");
            foreach (var item in lockValueSet)
            {
                KeyValuePair<string, int> bkValue = new KeyValuePair<string, int>(item.valueName, item.valueIdx);
                interlockAdjustValueSelect.Add(bkValue);
            }
            return interlockAdjustValueSelect;
        }
        /// <summary>
        /// Reads the current right interlock-adjust index and returns the service's result code.
        /// </summary>
        public int GetProjectorEBOverlappedBlackLevelRightrInterlockAdjustCmd(ref int value)
        {
            IIAPjCmdValueSet lockValueSet = new IIAPjCmdValueSet();
            int iget = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT INTERLOCK ADJUST", ref lockValueSet);
            value = lockValueSet.valueIdx;
            return iget;
        }
        /// <summary>
        /// Sends the right interlock-adjust index, unguarded; the name matches the list and index
        /// readers above.
        /// </summary>
        private void SendProjectorEBOverlappedBlackLevelRightInterlockAdjustdCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            IIAPjCmdValueSet vv = new IIAPjCmdValueSet();
            vv.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-OVERLAPPED BLACK LEVEL-RIGHT INTERLOCK ADJUST", ref vv);
        }
    }
}
