/*
 * Exposes a projector's input-signal settings through a PjDeviceControlService using the MIS
 * protocol: system selector, aspect, zoom mode, zoom and shift ranges, and zoom interlock, each as
 * list, get, set or support queries. Callers first supply the device with SetIIAPjDevice and keep
 * PjServiceConnectStatus current. Every query and setter returns an empty or default result
 * without calling the service unless that status equals CONNECTED. Setters can be called directly
 * or queued: OnSendMsg wraps a ProjectorInputSignalCommand into a TaskData for the base
 * controller. ProcessCmdCallback later dequeues that task and routes it by command name to the
 * matching Send method.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LorviZa.Controller
{
    public class ProjectorInputSignalController : BaseOptController
    {
        /// <summary>
        /// Target device passed to every service call below. It stays null until SetIIAPjDevice
        /// runs, so that call must come before any query made while connected.
        /// </summary>
        private IIAPjDevice iiaPjDevice;
        /// <summary>
        /// Compared with IIAConnectionStatus.CONNECTED at the top of each public query, each setter
        /// and the dispatch. It changes only through the PjServiceConnectStatus property, so the
        /// owner must update it whenever the link state changes.
        /// </summary>
        private uint _pjServiceConnectStatus;
        /// <summary>
        /// One service instance, created with the controller and shared by all getters and setters.
        /// Each call names the protocol, command group and subcommand itself, so the instance
        /// carries no per-setting state here.
        /// </summary>
        private PjDeviceControlService _pjService = new PjDeviceControlService();
        private object _currentData;

        public ProjectorInputSignalController()
        {
        }

        /// <summary>
        /// Stores the reference without validation. A later call replaces it for all following
        /// requests, including tasks already queued but not yet dispatched.
        /// </summary>
        public void SetIIAPjDevice(IIAPjDevice pjDevice)
        {
            iiaPjDevice = pjDevice;
        }

        #region Public

        public uint PjServiceConnectStatus
        {
            get { return _pjServiceConnectStatus; }
            set { _pjServiceConnectStatus = value; }
        }

        /// <summary>
        /// Packages a command for deferred execution. commondType holds the enum member name, which
        /// ProcessCmdCallback later matches against literal strings. QueueType selects the queue
        /// handed to the base SendCommand. The command object is stored by reference, so changes
        /// the caller makes to its fields before dispatch are what gets sent.
        /// </summary>
        public void OnSendMsg(ProjectorInputSignalCommand command)
        {            
          
            TaskData taskdata = new TaskData()
            {
                controlType = typeof(ProjectorInputSignalController).ToString(),
                commondType = command.commandType.ToString(),
                command = command
            };

            SendCommand(taskdata, command.QueueType);
        }



        #endregion Public

        #region Process Callback

        /// <summary>
        /// Handles at most one task per call while holding the queue's lock, so other code locking
        /// the same queue waits for the whole dispatch, device round trip included. The task is
        /// dequeued before the connection check, so a task taken while disconnected is dropped
        /// rather than retried. Example: a command whose commandType prints as ZoomBoth reaches
        /// SendProjectorZoomBothCmd with ZoomBothValue. ZoomReset and any unmatched name do
        /// nothing.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<TaskData> cmdQueue)
        {
            lock (cmdQueue)
            {
                if (cmdQueue.Count > 0)
                {
                    var taskData = cmdQueue.Dequeue();

                    // The cast requires the queued object to be a ProjectorInputSignalCommand, as
                    // OnSendMsg stores it. Anything else throws InvalidCastException while the
                    // lock is held.
                    var command = (ProjectorInputSignalCommand)taskData.command;
                    if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;

                    // Case labels must match the enum member names exactly, because commondType
                    // was built with ToString(). A renamed enum member falls silently into
                    // default.
                    switch (taskData.commondType)
                    {
                        case "ZoomReset":
                            break;
                        // Routes to the HDMI/DIGITAL LINK/SLOT-HDMI subcommand. The DVI selector
                        // setter has no case here and can only be reached by calling it directly.
                        case "SystemSelector":
                            SendProjectorSystemSelectorCmd(command.SystemSelectorValue, command.callback);
                            break;
                        case "Aspect":
                            SendProjectorAspectCmd(command.AspectValue, command.callback);
                            break;
                        case "Zoom":
                            SendProjectorZoomCmd(command.ZoomValue, command.callback);
                            break;
                        case "ZoomHor":
                            SendProjectorZoomHorizontalCmd(command.ZoomHorValue, command.callback);
                            break;
                        case "ZoomVer":
                            SendProjectorZoomVerticalCmd(command.ZoomVerValue, command.callback);
                            break;
                        case "ZoomBoth":
                            SendProjectorZoomBothCmd(command.ZoomBothValue, command.callback);
                            break;
                        case "ZoomInterlocked":
                            SendProjectorZoomInterLockedCmd(command.ZoomInterlockedValue, command.callback);
                            break;
                        case "ShiftHor":
                            SendProjectorShiftHorizontalCmd(command.ShiftHorValue, command.callback);
                            break;
                        case "ShiftVer":
                            SendProjectorShiftVerticalCmd(command.ShiftVerValue, command.callback);
                            break;
                            
                        default:
                            break;
                    }
                }
            }
        }

        #endregion Process Callback

        #region SYSTEM SELECTOR / HDMI

        /// <summary>
        /// 获取Projector System Selector 列表
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorSystemSelectorListCmd()
        {
            // Returns the HDMI-side input choices as (display name, index) pairs in the order the
            // service returns them. The result is empty when disconnected. The index is the value
            // GetProjectorSystemSelectorCmd reports and SendProjectorSystemSelectorCmd expects.
            var list = new List<KeyValuePair<string, int>>();
            var tmpList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return list;
            tmpList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SYSTEM SELECTOR", "SYSTEM SELECTOR-HDMI/DIGITAL LINK/SLOT-HDMI");
            foreach (var ele in tmpList)
            {
                KeyValuePair<string, int> kvp = new KeyValuePair<string, int>(ele.valueName, ele.valueIdx);
                list.Add(kvp);
            }
            return list;
        }

        /// <summary>
        /// 获取Projector System Selector当前值
        /// </summary>
        public int GetProjectorSystemSelectorCmd(ref int value)
        {
            // Returns 1 when disconnected and leaves value unchanged. Otherwise it returns the
            // service's result code and writes value from valueSet even when that code reports
            // failure, so callers should check the return value before using value.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return 1;
            var valueSet = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SYSTEM SELECTOR", "SYSTEM SELECTOR-HDMI/DIGITAL LINK/SLOT-HDMI", ref valueSet);
            value = valueSet.valueIdx;
            return ret;
        }

        /// <summary>
        /// 设置Projector System Selector当前值
        /// </summary>
        public void SendProjectorSystemSelectorCmd(int lProjectotSystemSelector, Action<object> callback = null)
        {
            // Only valueIdx is filled in before the call. Pass an index taken from
            // GetProjectorSystemSelectorListCmd, since the service looks the value up within this
            // subcommand's value set.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            var valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = lProjectotSystemSelector;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SYSTEM SELECTOR", "SYSTEM SELECTOR-HDMI/DIGITAL LINK/SLOT-HDMI", ref valueSet);
        }
        #endregion

        #region SYSTEM SELECTOR / DVI

        /// <summary>
        /// 获取Projector System Selector DVI 列表
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorSystemSelectorDVIListCmd()
        {
            // Same mapping as the HDMI list, but for the RGB(Other)/DVI/SLOT-DVI subcommand of the
            // same SYSTEM SELECTOR group.
            var list = new List<KeyValuePair<string, int>>();
            var tmpList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return list;
            tmpList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SYSTEM SELECTOR", "SYSTEM SELECTOR-RGB(Other)/DVI/SLOT-DVI");
            foreach (var ele in tmpList)
            {
                KeyValuePair<string, int> kvp = new KeyValuePair<string, int>(ele.valueName, ele.valueIdx);
                list.Add(kvp);
            }
            return list;
        }

        /// <summary>
        /// 获取Projector System Selector DVI当前值
        /// </summary>
        public int GetProjectorSystemSelectorDVICmd(ref int value)
        {
            // Same contract as the HDMI getter. It returns 1 when disconnected with value
            // untouched; otherwise it returns the service result and copies valueIdx.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return 1;
            var valueSet = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SYSTEM SELECTOR", "SYSTEM SELECTOR-RGB(Other)/DVI/SLOT-DVI", ref valueSet);
            value = valueSet.valueIdx;
            return ret;
        }

        /// <summary>
        /// 设置Projector System Selector DVI当前值
        /// </summary>
        public void SendProjectorSystemSelectorDVICmd(int lProjectotSystemSelector, Action<object> callback = null)
        {
            // Writes the index under the DVI subcommand key. Take it from
            // GetProjectorSystemSelectorDVIListCmd, because each subcommand has its own value set.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            var valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = lProjectotSystemSelector;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SYSTEM SELECTOR", "SYSTEM SELECTOR-RGB(Other)/DVI/SLOT-DVI", ref valueSet);
        }
        #endregion

        #region ASPECT

        /// <summary>
        /// 获取Projector Aspect 列表
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorAspectListCmd()
        {
            // Aspect choices keyed by valueName. GetProjectorAspectQValueListCmd reads the same
            // ASPECT value set but keys it by qValue instead. Read against the same service state,
            // the two lists line up entry by entry through valueIdx.
            var list = new List<KeyValuePair<string, int>>();
            var tmpList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return list;
            tmpList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ASPECT", "ASPECT");
            foreach (var ele in tmpList)
            {
                KeyValuePair<string, int> kvp = new KeyValuePair<string, int>(ele.valueName, ele.valueIdx);
                list.Add(kvp);
            }
            return list;
        }

        /// <summary>
        /// 获取Projector Aspect 列表Value
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorAspectQValueListCmd()
        {
            // Pairs each entry's qValue with its valueIdx. This lets a caller map between qValue
            // strings and the indexes used by the aspect getter and setter.
            var list = new List<KeyValuePair<string, int>>();
            var tmpList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return list;
            tmpList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ASPECT", "ASPECT");
            foreach (var ele in tmpList)
            {
                KeyValuePair<string, int> kvp = new KeyValuePair<string, int>(ele.qValue, ele.valueIdx);
                list.Add(kvp);
            }
            return list;
        }
        /// <summary>
        /// 获取Projector Aspect当前值
        /// </summary>
        public int GetProjectorAspectCmd(ref int value)
        {
            // Returns 1 when disconnected without writing value. Otherwise value is copied from
            // valueSet whatever ret says.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return 1;
            var valueSet = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ASPECT", "ASPECT", ref valueSet);
            value = valueSet.valueIdx;
            return ret;
        }

        /// <summary>
        /// 设置Projector Aspect当前值
        /// </summary>
        public void SendProjectorAspectCmd(int lProjectotAspect, Action<object> callback = null)
        {
            // Reached from the Aspect case of ProcessCmdCallback, or called directly. It sends
            // only the index.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            var valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = lProjectotAspect;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ASPECT", "ASPECT", ref valueSet);
        }
        #endregion

        #region ZOOM

        #region ZOOM Common

        /// <summary>
        /// 获取Projector Zoom List
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorZoomListCmd()
        {
            // Lists zoom mode choices under ZOOM/ZOOM-MODE. It does not check support itself;
            // IsSupportProjector_ZOOM_MODE asks the service that separately.
            var list = new List<KeyValuePair<string, int>>();
            var tmpList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return list;
            tmpList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-MODE");
            foreach (var ele in tmpList)
            {
                KeyValuePair<string, int> kvp = new KeyValuePair<string, int>(ele.valueName, ele.valueIdx);
                list.Add(kvp);
            }
            return list;
        }

        public bool IsSupportProjector_ZOOM_MODE()
        {
            // Starts false so that a disconnected controller reports no support. When connected,
            // the service sets the result through the ref argument.
            bool isZoomSupport = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return isZoomSupport;
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-MODE", ref isZoomSupport);
            return isZoomSupport;
        }

        /// <summary>
        /// 获取Projector Zoom当前值
        /// </summary>
        public int GetProjectorZoomCmd(ref int value)
        {
            // Same return-code contract as the other index getters: 1 when disconnected, otherwise
            // the service's code and valueIdx.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return 1;
            var valueSet = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-MODE", ref valueSet);
            value = valueSet.valueIdx;
            return ret;
        }
        /// <summary>
        /// 设置Projector Zoom当前值
        /// </summary>
        public void SendProjectorZoomCmd(int lProjectotZoom, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            var valueSet = new IIAPjCmdValueSet();
            // Reached from the Zoom case of the dispatcher. The index should come from
            // GetProjectorZoomListCmd.
            valueSet.valueIdx = lProjectotZoom;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-MODE", ref valueSet);
        }

        #endregion

        #region ZOOM-HORIZONTAL
        /// <summary>
        /// 获取Projector Zoom Horizontal信息
        /// </summary>
        public List<int> GetProjectorZoomHorizontalCmd()
        {

            // 返回值，第一个是当前值，第二个是最小值，第三个是最大值
            int currValue = 0;
            // The result is always three items in the order current, minimum, maximum. A
            // disconnected controller gets [0, 0, 0].
            int minValue = 0;
            int maxValue = 0;

            var retList = new List<int>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                retList.Add(currValue);
                retList.Add(minValue);
                retList.Add(maxValue);
                return retList;
            }
            List<IIAPjCmdValueSetOther> valueSet = new List<IIAPjCmdValueSetOther>( );
            valueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-HORIZONTAL");
            // Exactly one returned entry is accepted. Null, empty or multi-entry results leave all
            // three at 0, which callers cannot tell apart from a real zero range. Value is read
            // only when Type is 1, while min and max are taken regardless. Example: an entry {Type
            // 1, Value 5, min -10, max 10} gives [5, -10, 10]; the same entry with Type 0 gives
            // [0, -10, 10].
            if (valueSet != null && valueSet.Count == 1)
            {
                if (valueSet[0].Type == 1)
                {
                    currValue = valueSet[0].Value;
                }
                minValue = valueSet[0].min;
                maxValue = valueSet[0].max;
            }

            retList.Add(currValue);
            retList.Add(minValue);
            retList.Add(maxValue);
            return retList;
        }

        /// <summary>
        /// 设置Projector Zoom Horizontal
        /// </summary>
        public void SendProjectorZoomHorizontalCmd(int lProjectotZoomHorizontal, Action<object> callback = null)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            // Builds one entry with Type 1, the same marker the getter requires before it reads
            // Value. min and max are not assigned here; only Type and Value are set.
            IIAPjCmdValueSetOther[] valueSet = new IIAPjCmdValueSetOther[1];
            valueSet[0].Type = 1;
            valueSet[0].Value = lProjectotZoomHorizontal;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-HORIZONTAL", valueSet);
        }

        #endregion

        #region ZOOM-VERTICAL
        /// <summary>
        /// Same pattern as IsSupportProjector_ZOOM_MODE, for the ZOOM-VERTICAL subcommand. No
        /// matching check exists for ZOOM-HORIZONTAL.
        /// </summary>
        public bool IsSupportProjector_ZOOM_VERTICAL()
        {
            bool isZoomSupport = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return isZoomSupport;
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-VERTICAL", ref isZoomSupport);
            return isZoomSupport;
        }

        /// <summary>
        /// 获取Projector Zoom Vertical信息
        /// </summary>
        public List<int> GetProjectorZoomVerticalCmd()
        {
            // Same three-item [current, min, max] contract as the horizontal zoom getter, queried
            // under ZOOM-VERTICAL.
            int currValue = 0;
            int minValue = 0;
            int maxValue = 0;

            var retList = new List<int>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                retList.Add(currValue);
                retList.Add(minValue);
                retList.Add(maxValue);
                return retList;
            }
            List<IIAPjCmdValueSetOther> valueSet = new List<IIAPjCmdValueSetOther>();
            valueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-VERTICAL");
            // Only a single entry is used. Otherwise the zeros stand, and Value is read only when
            // Type is 1.
            if (valueSet != null && valueSet.Count == 1)
            {
                if (valueSet[0].Type == 1)
                {
                    currValue = valueSet[0].Value;
                }
                minValue = valueSet[0].min;
                maxValue = valueSet[0].max;
            }

            retList.Add(currValue);
            retList.Add(minValue);
            retList.Add(maxValue);
            return retList;
        }

        /// <summary>
        /// 设置Projector Zoom Vertical
        /// </summary>
        public void SendProjectorZoomVerticalCmd(int lProjectotZoomHorizontal, Action<object> callback = null)
        {
            // Whatever its parameter name, the value is written to ZOOM-VERTICAL with the same
            // single Type 1 entry as the other range setters.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            IIAPjCmdValueSetOther[] valueSet = new IIAPjCmdValueSetOther[1];
            valueSet[0].Type = 1;
            valueSet[0].Value = lProjectotZoomHorizontal;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-VERTICAL", valueSet);
        }

        #endregion

        #region SHIFT-HORIZONTAL

        /// <summary>
        /// 获取Projector Shift Horizontal信息
        /// </summary>
        public List<int> GetProjectorShiftHorizontalCmd(ref bool isOK)
        {
            // Returns the same three-item [current, min, max] list as the other range getters, but
            // also reports through isOK whether the service gave a usable answer.
            int currValue = 0;
            int minValue = 0;
            int maxValue = 0;
            // isOK starts true and stays true on the disconnected path. So [0, 0, 0] with isOK
            // true means no query was made.
            isOK = true;
            var retList = new List<int>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                retList.Add(currValue);
                retList.Add(minValue);
                retList.Add(maxValue);
                return retList;
            }
            List<IIAPjCmdValueSetOther> valueSet = new List<IIAPjCmdValueSetOther>();
            valueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SHIFT", "SHIFT-HORIZONTAL");
            // With one entry {Type 1, Value -3, min -20, max 20}, the result is [-3, -20, 20] and
            // isOK stays true.
            if (valueSet != null && valueSet.Count == 1)
            {
                if (valueSet[0].Type == 1)
                {
                    currValue = valueSet[0].Value;
                }
                minValue = valueSet[0].min;
                maxValue = valueSet[0].max;
            }
            else
            {
                // Set false only when the service returns null or anything other than exactly one
                // entry. The list is still returned as three zeros.
                isOK = false;
            }

            retList.Add(currValue);
            retList.Add(minValue);
            retList.Add(maxValue);
            return retList;
        }

        /// <summary>
        /// 设置Projector Shift Horizontal
        /// </summary>
        public void SendProjectorShiftHorizontalCmd(int lProjectotShiftHorizontal, Action<object> callback = null)
        {
            // Reached from the ShiftHor case. The value is not clamped to the min and max from the
            // getter before sending.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            IIAPjCmdValueSetOther[] valueSet = new IIAPjCmdValueSetOther[1];
            valueSet[0].Type = 1;
            valueSet[0].Value = lProjectotShiftHorizontal;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SHIFT", "SHIFT-HORIZONTAL", valueSet);
        }

        #endregion

        #region SHIFT-VERTICAL

        /// <summary>
        /// 获取Projector Shift Vertical信息
        /// </summary>
        public List<int> GetProjectorShiftVerticalCmd()
        {
            // Same three-item contract for SHIFT-VERTICAL. Unlike the horizontal shift getter, it
            // has no isOK flag, so a failed query and a zero range look the same.
            int currValue = 0;
            int minValue = 0;
            int maxValue = 0;

            var retList = new List<int>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                retList.Add(currValue);
                retList.Add(minValue);
                retList.Add(maxValue);
                return retList;
            }
            List<IIAPjCmdValueSetOther> valueSet = new List<IIAPjCmdValueSetOther>();
            valueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SHIFT", "SHIFT-VERTICAL");
            if (valueSet != null && valueSet.Count == 1)
            {
                if (valueSet[0].Type == 1)
                {
                    currValue = valueSet[0].Value;
                }
                minValue = valueSet[0].min;
                maxValue = valueSet[0].max;
            }

            retList.Add(currValue);
            retList.Add(minValue);
            retList.Add(maxValue);
            return retList;
        }
        /// <summary>
        /// 设置Projector Shift Vertical
        /// </summary>
        public void SendProjectorShiftVerticalCmd(int lProjectotShiftVertical, Action<object> callback = null)
        {
            // Reached from the ShiftVer case. It sends a single Type 1 entry under
            // SHIFT/SHIFT-VERTICAL.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            IIAPjCmdValueSetOther[] valueSet = new IIAPjCmdValueSetOther[1];
            valueSet[0].Type = 1;
            valueSet[0].Value = lProjectotShiftVertical;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SHIFT", "SHIFT-VERTICAL", valueSet);
        }

        #endregion


        #region ZOOM-BOTH
        /// <summary>
        /// 获取Projector Zoom Both信息
        /// </summary>
        public List<int> GetProjectorZoomBothCmd()
        {
            // Same three-item [current, min, max] contract, queried under ZOOM/ZOOM-BOTH.
            int currValue = 0;
            int minValue = 0;
            int maxValue = 0;

            var retList = new List<int>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                retList.Add(currValue);
                retList.Add(minValue);
                retList.Add(maxValue);
                return retList;
            }
            List<IIAPjCmdValueSetOther> valueSet = new List<IIAPjCmdValueSetOther>();
            valueSet = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-BOTH");
            if (valueSet != null && valueSet.Count == 1)
            {
                if (valueSet[0].Type == 1)
                {
                    currValue = valueSet[0].Value;
                }
                minValue = valueSet[0].min;
                maxValue = valueSet[0].max;
            }

            retList.Add(currValue);
            retList.Add(minValue);
            retList.Add(maxValue);
            return retList;
        }

        /// <summary>
        /// 设置Projector Zoom Both
        /// </summary>
        public void SendProjectorZoomBothCmd(int lProjectotShiftVertical, Action<object> callback = null)
        {
            // Whatever its parameter name, the value goes to ZOOM-BOTH. It is reached from the
            // ZoomBoth case of the dispatcher.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            IIAPjCmdValueSetOther[] valueSet = new IIAPjCmdValueSetOther[1];
            valueSet[0].Type = 1;
            valueSet[0].Value = lProjectotShiftVertical;
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-BOTH", valueSet);
        }

        #endregion
        /// <summary>
        /// 获取Projector Zoom InterLocked列表
        /// </summary>
        public List<KeyValuePair<string, int>> GetProjectorZoomInterLockedListCmd()
        {
            // Interlock choices under ZOOM/ZOOM-INTERLOCKED, as (valueName, valueIdx) pairs. The
            // result is empty when disconnected.
            var list = new List<KeyValuePair<string, int>>();
            var tmpList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return list;
            tmpList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-INTERLOCKED");
            foreach (var ele in tmpList)
            {
                KeyValuePair<string, int> kvp = new KeyValuePair<string, int>(ele.valueName, ele.valueIdx);
                list.Add(kvp);
            }
            return list;
        }

        /// <summary>
        /// 获取Projector Zoom Interlocked当前值
        /// </summary>
        public int GetProjectorZoomInterLockedCmd(ref int value)
        {
            // Returns 1 when disconnected and leaves value unchanged. Otherwise it returns the
            // service's code and copies valueIdx.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return 1;
            var valueSet = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-INTERLOCKED", ref valueSet);
            value = valueSet.valueIdx;
            return ret;
        }

        /// <summary>
        /// 设置Projector Zoom Interlocked当前值
        /// </summary>
        public void SendProjectorZoomInterLockedCmd(int lProjectotZoomLocked, Action<object> callback = null)
        {
            // Reached from the ZoomInterlocked case. The index should come from
            // GetProjectorZoomInterLockedListCmd.
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED) return;
            var valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = lProjectotZoomLocked;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-INTERLOCKED", ref valueSet);
        }

        #endregion


        #region Projector Input Signal Command

        /// <summary>
        /// Carries one queued request. commandType decides which of the value fields
        /// ProcessCmdCallback reads, and the rest are ignored. Example: with commandType Aspect and
        /// AspectValue 3, only the 3 reaches SendProjectorAspectCmd.
        /// </summary>
        public class ProjectorInputSignalCommand
        {
            public ProjectorInputSignalCommandType commandType;
            /// <summary>
            /// Passed unchanged to the base SendCommand as the queue selector.
            /// </summary>
            public int QueueType;
            /// <summary>
            /// Read only by the SystemSelector case, so it always targets the HDMI-side subcommand.
            /// </summary>
            public int SystemSelectorValue;
            public int AspectValue;
            public int ZoomValue;
            public int ZoomBothValue;
            public int ZoomHorValue;
            public int ZoomVerValue;
            public int ZoomInterlockedValue;
            public int ShiftHorValue;
            public int ShiftVerValue;
            /// <summary>
            /// Passed along to whichever Send method the dispatch chooses.
            /// </summary>
            public Action<object> callback = null;
        }

        #endregion
    }
}
