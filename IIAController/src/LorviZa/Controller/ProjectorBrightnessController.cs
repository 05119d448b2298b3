/*
 * Queues brightness commands for one projector and reads and writes its brightness settings
 * through a PjDeviceControlService, naming each setting by a command group and an item under
 * VisProtocol_MIS. Callers hand over the device with SetIIAPjDevice and keep
 * PjServiceConnectStatus up to date; every public query, send and support check returns an empty,
 * zeroed or false result, or does nothing, unless that status equals CONNECTED. OnSet and
 * OnSetLight wrap a ProjectorBrightnessCommand in a TaskData and give it to the base class. The
 * base class queue later reaches ProcessCmdCallback, which takes one task and calls the matching
 * Send method by the command type's name. The Get, list and IsSupport methods are public and are
 * called directly, not through the queue.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Controller
{
    using ConnectStatus = IIAConnectionStatus;

    /// <summary>
    /// Every method passes the same iiaPjDevice and _pjService to the service. Replacing the device
    /// through SetIIAPjDevice therefore also changes the target of queued tasks that have not run
    /// yet, because ProcessCmdCallback reads the field when it runs.
    /// </summary>
    public class ProjectorBrightnessController : BaseOptController
    {
        /// <summary>
        /// Carries one request through the queue. commandType picks the Send method in
        /// ProcessCmdCallback, and only the fields that method reads matter, so the others can stay
        /// at their defaults.
        /// </summary>
        public class ProjectorBrightnessCommand
        {
            public int speedType;
            /// <summary>
            /// Its ToString name becomes TaskData.commondType and must match a case label in
            /// ProcessCmdCallback exactly; otherwise the dequeued task does nothing.
            /// </summary>
            public ProjectorBrightnessCommandType commandType;
            /// <summary>
            /// Read only for the LightOutput type and sent as a single VP_Int value.
            /// </summary>
            public int bLightOutput;
            /// <summary>
            /// Read only for the command type named MaxLightOuput, the spelling the dispatch switch
            /// matches.
            /// </summary>
            public int bMaxLightlevel;
            /// <summary>
            /// Index of an operating mode entry, as paired with a name by
            /// GetProjectotOperatingModeListCmd; it is sent as valueIdx.
            /// </summary>
            public int bOperatingMode;
            /// <summary>
            /// Index from GetProjectorBrightnessControlSetupModeListCmd, sent as valueIdx for the
            /// constant mode item.
            /// </summary>
            public int bConstantMode;
            /// <summary>
            /// Index from GetProjectorBrightnessControlSetupLinkListCmd, sent as valueIdx for the
            /// link item.
            /// </summary>
            public int bLink;
            /// <summary>
            /// Sent as valueIdx for the startup calibration item.
            /// </summary>
            public int bStartupCalibration;
            /// <summary>
            /// Index from GetProjectorBrightnessControlSetupCalibrationMessageListCmd, sent as
            /// valueIdx for the calibration message item.
            /// </summary>
            public int bShowCalibrationMessage;
            /// <summary>
            /// The hour and the minute field below are sent together as the two values of one
            /// CALIBRATION TIME command, with the hour first.
            /// </summary>
            public int bCalibrationHoursTime;
            public int bCalibrationMinsTime;
            /// <summary>
            /// Sent as valueIdx for the apply item.
            /// </summary>
            public int bApply;
            public bool homePosition;
            /// <summary>
            /// Passed to the Send method chosen by dispatch. The operating mode sender calls it
            /// with its value set object, and the max light output and light output senders call it
            /// with null.
            /// </summary>
            public Action<object> callback;
        }
        /// <summary>
        /// Device handle passed to every service call; it stays null until SetIIAPjDevice is
        /// called.
        /// </summary>
        private Service.IIAPjDevice iiaPjDevice;
        /// <summary>
        /// One service instance per controller, created with the controller and used for every
        /// query, send and support check.
        /// </summary>
        private PjDeviceControlService _pjService = new PjDeviceControlService();
        public ProjectorBrightnessController()
        {
        }
        /// <summary>
        /// プロジェクタ制御用のデバイスパラメータをセットする。
        /// </summary>
        public void SetIIAPjDevice(LorviZa.Service.IIAPjDevice pjDevice)
        {
            // Only stores the reference. It neither checks nor changes the connection status, so
            // that status has to be set on its own.
            this.iiaPjDevice = pjDevice;
        }
        /// <summary>
        /// Set from outside the class. Every public method compares it with CONNECTED and returns
        /// early on any other value.
        /// </summary>
        private uint _pjServiceConnectStatus;
        public uint PjServiceConnectStatus { get => _pjServiceConnectStatus; set => _pjServiceConnectStatus = value; }


        #region コマンド送信

        /// <summary>
        /// プロジェクタ制御する（コマンドは優先で送信する）
        /// </summary>
        public void OnSetLight(ProjectorBrightnessCommand command)
        {
            // Builds the task that ProcessCmdCallback later unpacks. controlType is the full type
            // name of this class, and commondType is the enum name used as the dispatch key.
            TaskData d = new TaskData();
            d.controlType = typeof(ProjectorBrightnessController).ToString();
            d.commondType = command.commandType.ToString();

            // The command object is stored as is. Fields changed on it after this call are what
            // the queued Send method later reads.
            d.command = command;
            // The Force mode is the only difference from OnSet, which builds an identical task but
            // passes Immediate.
            SendCommand(d, (int)CommandType.Force);
        }
        /// <summary>
        /// プロジェクタ制御する（一般コマンネドは、コマンド送信キャッシングを経由する）
        /// </summary>
        public void OnSet(ProjectorBrightnessCommand command)
        {
            TaskData d = new TaskData();
            d.controlType = typeof(ProjectorBrightnessController).ToString();
            d.commondType = command.commandType.ToString();
            d.command = command;
            // Same task shape as OnSetLight; only the mode value handed to the base class differs.
            SendCommand(d, (int)CommandType.Immediate);
        }

        #endregion
        #region コマンド配布
        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="cmdQueue"></param>
        protected override void ProcessCmdCallback(Queue<TaskData> cmdQueue)
        {
            // Locks on the queue instance itself and holds the lock through the whole device call.
            // Other code that locks the same queue waits until the send finishes.
            lock (cmdQueue)
            {
                // Takes at most one task per call and leaves an empty queue untouched.
                if (cmdQueue.Count > 0)
                {
                    TaskData task = cmdQueue.Dequeue();
                    // The cast assumes every task in this queue carries a
                    // ProjectorBrightnessCommand. Any other command type throws
                    // InvalidCastException here.
                    ProjectorBrightnessCommand cmd = (ProjectorBrightnessCommand)task.command;
                    // The status is checked after Dequeue. A task taken while not connected is
                    // therefore dropped, not kept for a later call.
                    if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
                    {
                        return;
                    }
                    // Keys are enum names set by OnSet or OnSetLight. A name with no matching case
                    // is dequeued and ignored.
                    switch (task.commondType)
                    {
                        // The label MaxLightOuput must equal the enum member's name as ToString
                        // returns it. Renaming either side stops max light commands from being
                        // sent, and nothing reports it.
                        case "MaxLightOuput": SendProjectorMaxLightOutputCmd(cmd.bMaxLightlevel, cmd.callback); break;
                        case "OperatingMode": SendProjectorOperatingModeCmd(cmd.bOperatingMode, cmd.callback); break;
                        case "LightOutput": SendProjectorLightOutputCmd(cmd.bLightOutput, cmd.callback); break;
                        case "ConstantMode": SendProjectorBrightnessControlSetupModeCmd(cmd.bConstantMode, cmd.callback); break;
                        case "Link": SendProjectorBrightnessControlSetupLinkCmd(cmd.bLink, cmd.callback); break;
                        case "StartupCalibration": SendProjectorBrightnessControlSetupCalibrationStartupCmd(cmd.bStartupCalibration, cmd.callback); break;
                        case "ShowCalibrationMessage": SendProjectorBrightnessControlSetupCalibrationMessageCmd(cmd.bShowCalibrationMessage, cmd.callback); break;
                        // Needs both the hour and the minute fields, which go out together as one
                        // two-value command.
                        case "CalibrationTime": SendProjectorBrightnessControlSetupTimeCmd(cmd.bCalibrationHoursTime, cmd.bCalibrationMinsTime, cmd.callback); break;
                        case "Apply": SendProjectorBrightnessControlSetupApplyCmd(cmd.bApply, cmd.callback); break;
                    }
                }
            }
        }
        #endregion

        #region OperatingMode

        /// <summary>
        /// プロジェクタ輝度保持モード取得
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectotOperatingModeListCmd()
        {
            // When disconnected this returns an empty list, which callers can't tell apart from a
            // device that reports no modes.
            List<KeyValuePair<string, int>> lstRes = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lstPjCmdValueSet = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            // Each entry pairs a display name with the index the device expects;
            // SendProjectorOperatingModeCmd takes that index.
            lstPjCmdValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "OPERATING MODE", "OPERATING MODE");
            foreach (IIAPjCmdValueSet cmd in lstPjCmdValueSet)
            {
                KeyValuePair<string, int> kvr = new KeyValuePair<string, int>(cmd.valueName, cmd.valueIdx);
                lstRes.Add(kvr);
            }
            return lstRes;
        }
        /// <summary>
        /// プロジェクタ輝度保持モード取得
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectotOperatingModeQValueListCmd()
        {
            List<KeyValuePair<string, int>> lstRes = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lstPjCmdValueSet = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            // Same source as GetProjectotOperatingModeListCmd, but each pair is keyed by the
            // entry's qValue text instead of its name. SendProjectorOperatingModeByQValueCmd
            // searches these keys by substring.
            lstPjCmdValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "OPERATING MODE", "OPERATING MODE");
            foreach (IIAPjCmdValueSet cmd in lstPjCmdValueSet)
            {
                KeyValuePair<string, int> kvr = new KeyValuePair<string, int>(cmd.qValue, cmd.valueIdx);
                lstRes.Add(kvr);
            }
            return lstRes;
        }
        /// <summary>
        /// プロジェクタ輝度保持モード取得
        /// </summary>
        public int GetProjectotOperatingModeCmd(ref int value)
        {
            // Idle is returned unchanged when disconnected and value is left as the caller passed
            // it, so callers should check the result before using value.
            int result = (int)CommandResult.Idle;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The service fills cmdEx through ref, and only its valueIdx is handed back to the
            // caller.
            result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "OPERATING MODE", "OPERATING MODE", ref cmdEx);
            value = cmdEx.valueIdx;
            return result;
        }
        /// <summary>
        /// プロジェクタ輝度保持モードを送信
        /// </summary>
        public void SendProjectorOperatingModeCmd(int lProjectorOperatingMode, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The index is sent as given, with no range check against the list from
            // GetProjectotOperatingModeListCmd.
            cmdEx.valueIdx = lProjectorOperatingMode;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "OPERATING MODE", "OPERATING MODE", ref cmdEx);
            if (callback != null)
            {
                // The callback gets cmdEx after the set call, in the state the service left it
                // through ref.
                callback(cmdEx);
            }
        }
        /// <summary>
        /// プロジェクタ輝度保持モードを送信
        /// </summary>
        public void SendProjectorOperatingModeByQValueCmd(int lProjectorOperatingMode, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            // Formats the number with an explicit sign and at least five digits: 5 becomes
            // "+00005", -12 becomes "-00012", 0 falls in the first section as "+00000", and 123456
            // becomes "+123456". The first entry whose qValue contains that text wins, in list
            // order. The list call checks the connection again and queries the device again.
            var matchingItem = GetProjectotOperatingModeQValueListCmd().FirstOrDefault(x => x.Key.Contains(lProjectorOperatingMode.ToString("+#00000;-#00000")));
            // With no match, FirstOrDefault yields a default pair whose Key is null, so nothing is
            // sent and the callback is not called.
            if (!String.IsNullOrEmpty(matchingItem.Key))
            {
                IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
                // The device is set to the matched entry's index, not to the number passed in.
                cmdEx.valueIdx = matchingItem.Value;
                _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "OPERATING MODE", "OPERATING MODE", ref cmdEx);
                if (callback != null)
                {
                    callback(cmdEx);
                }
            }
        }

        #endregion

        #region MaxLightOutput

        /// <summary>
        /// ProjectorMaxLightOutput
        /// </summary>
        public List<int> GetProjectorMaxLightOutputCmd()
        {
            // Always returns three items in the order value, min, max. All three are zero when
            // disconnected or when the report does not have exactly one entry.
            List<int> lstRes = new List<int>();
            int lProjectorMaxLightOutput = 0;
            int lProjectorMaxLightOutputMin = 0;
            int lProjectorMaxLightOutputMax = 0;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                lstRes.Add(lProjectorMaxLightOutput);
                lstRes.Add(lProjectorMaxLightOutputMin);
                lstRes.Add(lProjectorMaxLightOutputMax);
                return lstRes;
            }
            List<IIAPjCmdValueSetOther> lstCmdReportStruct = new List<IIAPjCmdValueSetOther>();
            lstCmdReportStruct = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "MAX LIGHT OUTPUT", "MAX LIGHT OUTPUT");
            // Exactly one entry is expected; a null result or any other count keeps the zeros.
            if (lstCmdReportStruct != null && lstCmdReportStruct.Count == 1)
            {
                // An entry that is not VP_Int leaves the value at zero but still copies min and
                // max. For example, such an entry with range 0 to 100 gives [0, 0, 100].
                if (lstCmdReportStruct[0].Type == (int)ValueParamTypes.VP_Int)
                {
                    lProjectorMaxLightOutput = lstCmdReportStruct[0].Value;
                }
                lProjectorMaxLightOutputMin = lstCmdReportStruct[0].min;
                lProjectorMaxLightOutputMax = lstCmdReportStruct[0].max;
            }
            lstRes.Add(lProjectorMaxLightOutput);
            lstRes.Add(lProjectorMaxLightOutputMin);
            lstRes.Add(lProjectorMaxLightOutputMax);
            return lstRes;
        }
        /// <summary>
        /// プロジェクタ出力光のレベルを送信
        /// </summary>
        public void SendProjectorMaxLightOutputCmd(int lProjectorMaxLightOutput, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            // The service takes an array of typed values. This command carries one VP_Int value,
            // with no check against the range that GetProjectorMaxLightOutputCmd reports.
            IIAPjCmdValueSetOther[] lstCmdID = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther cmdEx0 = new IIAPjCmdValueSetOther();
            cmdEx0.Type = (int)ValueParamTypes.VP_Int;
            cmdEx0.Value = lProjectorMaxLightOutput;
            lstCmdID[0] = cmdEx0;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "MAX LIGHT OUTPUT", "MAX LIGHT OUTPUT", lstCmdID);
            if (callback != null)
            {
                // The callback gets null, not the value that was sent.
                callback(null);
            }
        }

        #endregion

        #region LightOutput

        /// <summary>
        /// ProjectorLightOutput
        /// </summary>
        public List<int> GetProjectorLightOutputCmd()
        {
            // Same three-item layout and the same zero fallbacks as GetProjectorMaxLightOutputCmd,
            // but read from the LIGHT OUTPUT item.
            List<int> lstRes = new List<int>();
            int lProjectorLightOutput = 0;
            int lProjectorLightOutputMin = 0;
            int lProjectorLightOutputMax = 0;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                lstRes.Add(lProjectorLightOutput);
                lstRes.Add(lProjectorLightOutputMin);
                lstRes.Add(lProjectorLightOutputMax);
                return lstRes;
            }
            List<IIAPjCmdValueSetOther> lstCmdReportStruct = new List<IIAPjCmdValueSetOther>();
            lstCmdReportStruct = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LIGHT OUTPUT", "LIGHT OUTPUT");
            // Exactly one entry is expected here too; any other count returns [0, 0, 0].
            if (lstCmdReportStruct != null && lstCmdReportStruct.Count == 1)
            {
                if (lstCmdReportStruct[0].Type == (int)ValueParamTypes.VP_Int)
                {
                    lProjectorLightOutput = lstCmdReportStruct[0].Value;
                }
                lProjectorLightOutputMin = lstCmdReportStruct[0].min;
                lProjectorLightOutputMax = lstCmdReportStruct[0].max;
            }
            lstRes.Add(lProjectorLightOutput);
            lstRes.Add(lProjectorLightOutputMin);
            lstRes.Add(lProjectorLightOutputMax);
            return lstRes;
        }
        /// <summary>
        /// プロジェクタ出力光のレベルを送信
        /// </summary>
        public void SendProjectorLightOutputCmd(int lProjectorLightOutput, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            // One VP_Int value, the same shape as the max light output send. The callback below
            // again gets null.
            IIAPjCmdValueSetOther[] lstCmdID = new IIAPjCmdValueSetOther[1];
            IIAPjCmdValueSetOther cmdEx0 = new IIAPjCmdValueSetOther();
            cmdEx0.Type = (int)ValueParamTypes.VP_Int;
            cmdEx0.Value = lProjectorLightOutput;
            lstCmdID[0] = cmdEx0;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LIGHT OUTPUT", "LIGHT OUTPUT", lstCmdID);
            if (callback != null)
            {
                callback(null);
            }
        }
        #endregion

        #region BrightnessControl ConstantMode

        /// <summary>
        /// プロジェクタ一定輝度設定モード取得
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorBrightnessControlSetupModeListCmd()
        {
            // Name-to-index pairs for the constant mode item; the index is what
            // SendProjectorBrightnessControlSetupModeCmd expects.
            List<KeyValuePair<string, int>> lstRes = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lstPjCmdValueSet = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            lstPjCmdValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CONSTANT MODE");
            foreach (IIAPjCmdValueSet cmd in lstPjCmdValueSet)
            {
                KeyValuePair<string, int> kvr = new KeyValuePair<string, int>(cmd.valueName, cmd.valueIdx);
                lstRes.Add(kvr);
            }
            return lstRes;
        }
        /// <summary>
        /// プロジェクタ一定輝度設定モード取得
        /// </summary>
        public int GetProjectorBrightnessControlSetupModeCmd(ref int value)
        {
            // Same pattern as the other single-value getters: Idle with value untouched when
            // disconnected, otherwise the service result and valueIdx.
            int result = (int)CommandResult.Idle;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CONSTANT MODE", ref cmdEx);
            value = cmdEx.valueIdx;
            return result;
        }
        /// <summary>
        /// プロジェクタ一定輝度設定モードを送信
        /// </summary>
        public void SendProjectorBrightnessControlSetupModeCmd(int lProjectorBrightnessControlSetup, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The index goes into valueIdx as chosen from
            // GetProjectorBrightnessControlSetupModeListCmd, without a range check.
            cmdEx.valueIdx = lProjectorBrightnessControlSetup;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CONSTANT MODE", ref cmdEx);
        }
        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_CONSTANT()
        {
            // false is the answer when disconnected. Otherwise the result is whatever the service
            // leaves in the ref flag, which starts as false.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CONSTANT MODE", ref result);
            return result;
        }
        #endregion

        #region BrightnessControl Link

        /// <summary>
        /// プロジェクタ一定輝度設定リンク取得
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorBrightnessControlSetupLinkListCmd()
        {
            // Name-to-index pairs for the link item, built the same way as the constant mode list.
            List<KeyValuePair<string, int>> lstRes = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lstPjCmdValueSet = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            lstPjCmdValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-LINK");
            foreach (IIAPjCmdValueSet cmd in lstPjCmdValueSet)
            {
                KeyValuePair<string, int> kvr = new KeyValuePair<string, int>(cmd.valueName, cmd.valueIdx);
                lstRes.Add(kvr);
            }
            return lstRes;
        }
        /// <summary>
        /// プロジェクタ一定輝度設定リンク取得
        /// </summary>
        public int GetProjectorBrightnessControlSetupLinkCmd(ref int value)
        {
            // Idle with value untouched when disconnected, otherwise the service result and the
            // link item's valueIdx.
            int result = (int)CommandResult.Idle;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-LINK", ref cmdEx);
            value = cmdEx.valueIdx;
            return result;
        }
        /// <summary>
        /// プロジェクタ一定輝度設定リンクを送信
        /// </summary>
        public void SendProjectorBrightnessControlSetupLinkCmd(int lProjectorBrightnessControlSetupLink, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The index goes into valueIdx as chosen from
            // GetProjectorBrightnessControlSetupLinkListCmd.
            cmdEx.valueIdx = lProjectorBrightnessControlSetupLink;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-LINK", ref cmdEx);
        }
        #endregion

        #region BrightnessControl CalibrationStartup

        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_STARTUP_CALIBRATION()
        {
            // Support flag for the startup calibration item. It starts as false and stays false
            // when disconnected.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-STARTUP CALIBRATION", ref result);
            return result;
        }
        /// <summary>
        /// プロジェクタの起動時キャリブレーション取得
        /// </summary>
        public int GetProjectorBrightnessControlSetupCalibrationStartupCmd(ref int value)
        {
            // Idle with value untouched when disconnected, otherwise the service result and the
            // startup calibration item's valueIdx.
            int result = (int)CommandResult.Idle;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-STARTUP CALIBRATION", ref cmdEx);
            value = cmdEx.valueIdx;
            return result;
        }
        /// <summary>
        /// プロジェクタの起動時キャリブレーションを送信
        /// </summary>
        public void SendProjectorBrightnessControlSetupCalibrationStartupCmd(int lProjectorBrightnessControlSetupCalibrationStartup, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The value goes into valueIdx; no list method in this class offers choices for this
            // item.
            cmdEx.valueIdx = lProjectorBrightnessControlSetupCalibrationStartup;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-STARTUP CALIBRATION", ref cmdEx);
        }
        #endregion

        #region BrightnessControl CalibrationTime

        /// <summary>
        /// プロジェクタの継続輝度時間
        /// </summary>
        public List<List<int>> GetProjectorBrightnessControlSetupTimeListCmd()
        {
            // Returns an empty outer list when disconnected or when the report does not have
            // exactly two entries. Otherwise it returns two inner [value, min, max] lists in
            // report order; SendProjectorBrightnessControlSetupTimeCmd sends this command's two
            // values as hour, then minute.
            List<List<int>> lstRes = new List<List<int>>();
            List<int> projectorBrightnessControlSetupTimeInfo = new List<int>();
            int lProjectorBrightnessControlSetupTime = 0;
            int lProjectorBrightnessControlSetupTimeMin = 0;
            int lProjectorBrightnessControlSetupTimeMax = 0;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            List<IIAPjCmdValueSetOther> lstCmdReportStruct = new List<IIAPjCmdValueSetOther>();
            lstCmdReportStruct = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CALIBRATION TIME");
            // For example, entries of 2 with range 0 to 23 and 30 with range 0 to 59 give [[2, 0,
            // 23], [30, 0, 59]].
            if (lstCmdReportStruct != null && lstCmdReportStruct.Count == 2)
            {
                // A fresh inner list is made for each entry so the two results don't share
                // storage.
                projectorBrightnessControlSetupTimeInfo = new List<int>();
                if (lstCmdReportStruct[0].Type == (int)ValueParamTypes.VP_Int) { lProjectorBrightnessControlSetupTime = lstCmdReportStruct[0].Value; }
                lProjectorBrightnessControlSetupTimeMin = lstCmdReportStruct[0].min;
                lProjectorBrightnessControlSetupTimeMax = lstCmdReportStruct[0].max;
                projectorBrightnessControlSetupTimeInfo.Add(lProjectorBrightnessControlSetupTime);
                projectorBrightnessControlSetupTimeInfo.Add(lProjectorBrightnessControlSetupTimeMin);
                projectorBrightnessControlSetupTimeInfo.Add(lProjectorBrightnessControlSetupTimeMax);
                lstRes.Add(projectorBrightnessControlSetupTimeInfo);

                projectorBrightnessControlSetupTimeInfo = new List<int>();
                if (lstCmdReportStruct[1].Type == (int)ValueParamTypes.VP_Int) { lProjectorBrightnessControlSetupTime = lstCmdReportStruct[1].Value; }
                lProjectorBrightnessControlSetupTimeMin = lstCmdReportStruct[1].min;
                lProjectorBrightnessControlSetupTimeMax = lstCmdReportStruct[1].max;
                projectorBrightnessControlSetupTimeInfo.Add(lProjectorBrightnessControlSetupTime);
                projectorBrightnessControlSetupTimeInfo.Add(lProjectorBrightnessControlSetupTimeMin);
                projectorBrightnessControlSetupTimeInfo.Add(lProjectorBrightnessControlSetupTimeMax);
                lstRes.Add(projectorBrightnessControlSetupTimeInfo);
            }
            return lstRes;
        }
        /// <summary>
        /// プロジェクタのキャリブレーション時間取得
        /// </summary>
        public int GetProjectorBrightnessControlSetupTimeCmd(ref int value)
        {
            int result = (int)CommandResult.Idle;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // Reads the same CALIBRATION TIME item through the single-value path. It returns only
            // valueIdx, not the hour and minute pair that
            // GetProjectorBrightnessControlSetupTimeListCmd gives.
            result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CALIBRATION TIME", ref cmdEx);
            value = cmdEx.valueIdx;
            return result;
        }
        /// <summary>
        /// プロジェクタのキャリブレーション時間を送信
        /// </summary>
        public void SendProjectorBrightnessControlSetupTimeCmd(int lProjectorBrightnessControlSetupTimeHour, int lProjectorBrightnessControlSetupTimeMinute, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            // Order matters: index 0 carries the hour and index 1 the minute. Both are VP_Int,
            // with no range check.
            IIAPjCmdValueSetOther[] lstCmdID = new IIAPjCmdValueSetOther[2];
            IIAPjCmdValueSetOther cmdEx0 = new IIAPjCmdValueSetOther();
            cmdEx0.Type = (int)ValueParamTypes.VP_Int; cmdEx0.Value = lProjectorBrightnessControlSetupTimeHour;
            lstCmdID[0] = cmdEx0;
            IIAPjCmdValueSetOther cmdEx1 = new IIAPjCmdValueSetOther();
            cmdEx1.Type = (int)ValueParamTypes.VP_Int; cmdEx1.Value = lProjectorBrightnessControlSetupTimeMinute;
            lstCmdID[1] = cmdEx1;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CALIBRATION TIME", lstCmdID);
        }
        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_STARTUP_CALIBRATION_TIME()
        {
            // Support flag for the CALIBRATION TIME item; false when disconnected.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP-CALIBRATION TIME", ref result);
            return result;
        }
        #endregion

        #region BrightnessControl CalibrationMessage

        /// <summary>
        /// プロジェクタのキャリブレーションメッセージ表示取得
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorBrightnessControlSetupCalibrationMessageListCmd()
        {
            // Name-to-index pairs for the calibration message item. Its item name has a space
            // before CALIBRATION, unlike the hyphenated constant mode and link names, and it must
            // match the device's name exactly.
            List<KeyValuePair<string, int>> lstRes = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> lstPjCmdValueSet = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            lstPjCmdValueSet = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP CALIBRATION MESSAGE");
            foreach (IIAPjCmdValueSet cmd in lstPjCmdValueSet)
            {
                KeyValuePair<string, int> kvr = new KeyValuePair<string, int>(cmd.valueName, cmd.valueIdx);
                lstRes.Add(kvr);
            }
            return lstRes;
        }
        /// <summary>
        /// プロジェクタのキャリブレーションメッセージ表示取得
        /// </summary>
        public int GetProjectorBrightnessControlSetupCalibrationMessageCmd(ref int value)
        {
            // Idle with value untouched when disconnected, otherwise the service result and the
            // calibration message item's valueIdx.
            int result = (int)CommandResult.Idle;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP CALIBRATION MESSAGE", ref cmdEx);
            value = cmdEx.valueIdx;
            return result;
        }
        /// <summary>
        /// プロジェクタのキャリブレーションメッセージ表示を送信
        /// </summary>
        public void SendProjectorBrightnessControlSetupCalibrationMessageCmd(int lProjectorBrightnessControlSetupCalibrationMessage, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The index goes into valueIdx as chosen from
            // GetProjectorBrightnessControlSetupCalibrationMessageListCmd.
            cmdEx.valueIdx = lProjectorBrightnessControlSetupCalibrationMessage;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP CALIBRATION MESSAGE", ref cmdEx);
        }
        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_STARTUP_CALIBRATION_MESSAGE()
        {
            // Support flag for the calibration message item; false when disconnected.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP CALIBRATION MESSAGE", ref result);
            return result;
        }
        #endregion

        #region BrightnessControl Apply

        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_APPLY()
        {
            // Support flag for the apply item; false when disconnected.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP APPLY", ref result);
            return result;
        }
        /// <summary>
        /// プロジェクタ一定輝度設定の適用を送信
        /// </summary>
        public void SendProjectorBrightnessControlSetupApplyCmd(int lProjectorBrightnessControlSetupApply, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet cmdEx = new IIAPjCmdValueSet();
            // The value goes into valueIdx; no list method in this class gives valid choices for
            // apply.
            cmdEx.valueIdx = lProjectorBrightnessControlSetupApply;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL-SETUP APPLY", ref cmdEx);
        }
        #endregion

        #region Projector_BRIGHTNESS_CONTROL_PREVIOUS_TARGET_BRIGHTNESS
        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_CONTROL_PREVIOUS_TARGET_BRIGHTNESS()
        {
            // Support flag for the previous target brightness item, which sits in the BRIGHTNESS
            // CONTROL SETUP group; false when disconnected.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL PREVIOUS TARGET BRIGHTNESS", ref result);
            return result;
        }
        public List<List<int>> GetProjectorBrightnessControlPreviousTargetCmd()
        {
            // Returns seven [value, min, max] lists in report order. It returns an empty list when
            // disconnected or when the report count is not exactly seven.
            List<List<int>> lstRes = new List<List<int>>();
            List<int> lstInfo = new List<int>();
            int lValue = 0;
            int lValueMin = 0;
            int lValueMax = 0;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return lstRes;
            }
            List<IIAPjCmdValueSetOther> lstCmdReportStruct = new List<IIAPjCmdValueSetOther>();
            lstCmdReportStruct = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL SETUP", "BRIGHTNESS CONTROL PREVIOUS TARGET BRIGHTNESS");
            // Any count other than seven, even six or eight, discards the whole report.
            if (lstCmdReportStruct != null && lstCmdReportStruct.Count == 7)
            {
                // Each of the seven blocks repeats the same steps for the next report index, so a
                // change to how one entry is read must be made in all seven.
                lstInfo = new List<int>();
                if (lstCmdReportStruct[0].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[0].Value; }
                lValueMin = lstCmdReportStruct[0].min;
                lValueMax = lstCmdReportStruct[0].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);

                lstInfo = new List<int>();
                if (lstCmdReportStruct[1].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[1].Value; }
                lValueMin = lstCmdReportStruct[1].min;
                lValueMax = lstCmdReportStruct[1].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);

                lstInfo = new List<int>();
                if (lstCmdReportStruct[2].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[2].Value; }
                lValueMin = lstCmdReportStruct[2].min;
                lValueMax = lstCmdReportStruct[2].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);

                lstInfo = new List<int>();
                if (lstCmdReportStruct[3].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[3].Value; }
                lValueMin = lstCmdReportStruct[3].min;
                lValueMax = lstCmdReportStruct[3].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);

                lstInfo = new List<int>();
                if (lstCmdReportStruct[4].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[4].Value; }
                lValueMin = lstCmdReportStruct[4].min;
                lValueMax = lstCmdReportStruct[4].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);

                lstInfo = new List<int>();
                if (lstCmdReportStruct[5].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[5].Value; }
                lValueMin = lstCmdReportStruct[5].min;
                lValueMax = lstCmdReportStruct[5].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);

                lstInfo = new List<int>();
                if (lstCmdReportStruct[6].Type == (int)ValueParamTypes.VP_Int) { lValue = lstCmdReportStruct[6].Value; }
                lValueMin = lstCmdReportStruct[6].min;
                lValueMax = lstCmdReportStruct[6].max;
                lstInfo.Add(lValue);
                lstInfo.Add(lValueMin);
                lstInfo.Add(lValueMax);
                lstRes.Add(lstInfo);
            }
            return lstRes;
        }
        #endregion

        #region Projector_BRIGHTNESS_CONTROL_STATUS
        public Dictionary<string, List<int>> GetProjectorBrightnessOntrolStatusCmd()
        {
            // Keys are each entry's Description text. Only five descriptions are kept, and entries
            // with any other description are skipped.
            Dictionary<string, List<int>> dicRes = new Dictionary<string, List<int>>();
            List<int> lstInfo = new List<int>();
            int lValue = 0;
            int lValueMin = 0;
            int lValueMax = 0;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return dicRes;
            }
            List<IIAPjCmdValueSetOther> lstCmdReportStruct = new List<IIAPjCmdValueSetOther>();
            lstCmdReportStruct = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BRIGHTNESS CONTROL STATUS", "BRIGHTNESS CONTROL STATUS");
            // Unlike the other readers, this one has no count check. Entries are taken in whatever
            // number and order the report has, and a null report gives an empty dictionary.
            if (lstCmdReportStruct != null)
            {
                foreach (IIAPjCmdValueSetOther cmdEx in lstCmdReportStruct)
                {
                    // Each case builds the same [value, min, max] list, but reads the value only
                    // when the type is VP_BinInt8, not VP_Int as in the other readers.
                    switch (cmdEx.Description)
                    {
                        case "GROUP MAX TARGET GAIN":
                            lstInfo = new List<int>();
                            if (cmdEx.Type == (int)ValueParamTypes.VP_BinInt8) { lValue = cmdEx.Value; }
                            lValueMin = cmdEx.min;
                            lValueMax = cmdEx.max;
                            lstInfo.Add(lValue);
                            lstInfo.Add(lValueMin);
                            lstInfo.Add(lValueMax);
                            // Dictionary.Add throws ArgumentException if the report holds the same
                            // description twice.
                            dicRes.Add(cmdEx.Description, lstInfo);
                            break;
                        case "TARGET GAIN":
                            lstInfo = new List<int>();
                            if (cmdEx.Type == (int)ValueParamTypes.VP_BinInt8) { lValue = cmdEx.Value; }
                            lValueMin = cmdEx.min;
                            lValueMax = cmdEx.max;
                            lstInfo.Add(lValue);
                            lstInfo.Add(lValueMin);
                            lstInfo.Add(lValueMax);
                            dicRes.Add(cmdEx.Description, lstInfo);
                            break;
                        case "BC LIGHT OUTPUT":
                            lstInfo = new List<int>();
                            if (cmdEx.Type == (int)ValueParamTypes.VP_BinInt8) { lValue = cmdEx.Value; }
                            lValueMin = cmdEx.min;
                            lValueMax = cmdEx.max;
                            lstInfo.Add(lValue);
                            lstInfo.Add(lValueMin);
                            lstInfo.Add(lValueMax);
                            dicRes.Add(cmdEx.Description, lstInfo);
                            break;
                        case "FM GAIN":
                            lstInfo = new List<int>();
                            if (cmdEx.Type == (int)ValueParamTypes.VP_BinInt8) { lValue = cmdEx.Value; }
                            lValueMin = cmdEx.min;
                            lValueMax = cmdEx.max;
                            lstInfo.Add(lValue);
                            lstInfo.Add(lValueMin);
                            lstInfo.Add(lValueMax);
                            dicRes.Add(cmdEx.Description, lstInfo);
                            break;
                        // The match is case-sensitive, so only the exact text Error is kept.
                        case "Error":
                            lstInfo = new List<int>();
                            if (cmdEx.Type == (int)ValueParamTypes.VP_BinInt8) { lValue = cmdEx.Value; }
                            lValueMin = cmdEx.min;
                            lValueMax = cmdEx.max;
                            lstInfo.Add(lValue);
                            lstInfo.Add(lValueMin);
                            lstInfo.Add(lValueMax);
                            dicRes.Add(cmdEx.Description, lstInfo);
                            break;
                    }
                }
            }
            return dicRes;
        }
        #endregion

        #region BrightnessControl MaxLightOutput

        /// <summary>
        /// 輝度制御コマンド対応状態取得
        ///   前提条件: GetPjlinkClassAvalibility / PjServiceConnectStatus == (uint)PjServiceConnectStatus.CONNECTED
        /// </summary>
        public bool IsSupportProjector_BRIGHTNESS_MAX_LIGHT_OUTPUT_LEVEL()
        {
            // Checks the same MAX LIGHT OUTPUT item that GetProjectorMaxLightOutputCmd and
            // SendProjectorMaxLightOutputCmd use; false when disconnected.
            bool result = false;
            if (PjServiceConnectStatus != ConnectStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "MAX LIGHT OUTPUT", "MAX LIGHT OUTPUT", ref result);
            return result;
        }
        #endregion
    }

}
