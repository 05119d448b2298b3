/*
 * Reads and changes a projector's input selection through PjDeviceControlService, using commands
 * named for the MIS protocol. Callers must supply the device with SetIIAPjDevice and set
 * PjServiceConnectStatus. Each query returns early unless the status equals CONNECTED. The getters
 * read the currently selected index for the input signal or an option slot. The list methods turn
 * the service's value sets into name/index pairs, and OnSetCommand sends a chosen input-signal
 * index back. ProcessCmdCallback is empty, so this controller does no queued task work.
 */
using LorviZa.Controller;
using System;
using LorviZa.Service;
using System.Collections.Generic;

namespace IIAController.Controller
{
    public class InputSelectController : BaseOptController
    {
        public class InputSelectCommand
        {
            public int speedType;
            public int lLensHor;
            public int lLensVert;
            public int lLensDirection;
            public int lLensSpeed;
            public int lLensCalibration;
            public bool homePosition;
            public Action<object> callback;
        }

        PjDeviceControlService _pjService = new PjDeviceControlService();
        private IIAPjDevice _pjDevice;
        /// <summary>
        /// Kept up to date by callers; every method below compares it with
        /// IIAConnectionStatus.CONNECTED before calling the service.
        /// </summary>
        private uint _pjServiceConnectStatus;
        public void SetIIAPjDevice(IIAPjDevice pjDevice)
        {
            this._pjDevice = pjDevice;
        }
        public uint PjServiceConnectStatus { get => _pjServiceConnectStatus; set => _pjServiceConnectStatus = value; }

        /// <summary>
        /// Returns false when not connected; otherwise returns whatever flag the service writes for
        /// the SLOT1 query command.
        /// </summary>
        public bool IsSLII1()
        {
            bool result = false;
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return result;
            }
            _pjService.IsSupportCommand(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "Option SLOT1 query", "Option SLOT1 query", ref result);
            return result;
        }

        #region Input
        //GetCommand
        public int GetInputSignalSelected(ref int value)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Returns 1 for not connected or no device, and value is left unchanged in these
                // cases.
                return 1;
            }
            if (_pjDevice == null)
            {
                return 1;
            }
            IIAPjCmdValueSet cmdValue = new IIAPjCmdValueSet();
            int ret = _pjService.GetCustomCommand(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "INPUT SIGNAL", "INPUT SIGNAL", ref cmdValue);
            // The value is copied even when ret reports failure, so check ret before relying on
            // it.
            value = cmdValue.valueIdx;
            return ret;
        }
        //Input選択項目一覧
        public List<KeyValuePair<string, int>> GetInputSignalList()
        {
            // Returns an empty list when offline or when no device is set, so an empty result does
            // not by itself mean the device has no inputs.
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> valueSetValueList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return list;
            }
            if (_pjDevice == null)
            {
                return list;
            }
            valueSetValueList = _pjService.GetValueSetList(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "INPUT SIGNAL", "INPUT SIGNAL");
            foreach (IIAPjCmdValueSet valueSet in valueSetValueList)
            {
                // Each pair maps the display text qValue to valueIdx; that index is what
                // OnSetCommand sends back.
                KeyValuePair<string, int> kv = new KeyValuePair<string, int>(valueSet.qValue, valueSet.valueIdx);
                list.Add(kv);
            }
            return list;
        }
        //GetCommandQValueList
        public List<IIAPjCmdValueSet> GetInputSignalContentsQValueList()
        {
            // Runs the same query as GetInputSignalList but returns the value sets without
            // converting them.
            List<IIAPjCmdValueSet> valueSetValueList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return valueSetValueList;
            }
            valueSetValueList = _pjService.GetValueSetList(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "INPUT SIGNAL", "INPUT SIGNAL");
            return valueSetValueList;
        }
        //GetCommand
        public int GetInputSlot1Selected(ref int value)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return 1;
            }
            IIAPjCmdValueSet cmdValue = new IIAPjCmdValueSet();
            // Same pattern as GetInputSignalSelected, but it queries the slot 1 option command.
            int ret = _pjService.GetCustomCommand(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "Option SLOT1 query", "Option SLOT1 query", ref cmdValue);
            value = cmdValue.valueIdx;
            return ret;
        }
        //Input選択項目一覧
        public List<KeyValuePair<string, int>> GetInputSlot1List()
        {
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> valueSetValueList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return list;
            }
            // Builds name/index pairs from the slot 1 option query's value sets, in the order the
            // service returns them.
            valueSetValueList = _pjService.GetValueSetList(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "Option SLOT1 query", "Option SLOT1 query");
            foreach (IIAPjCmdValueSet valueSet in valueSetValueList)
            {
                KeyValuePair<string, int> kv = new KeyValuePair<string, int>(valueSet.qValue, valueSet.valueIdx);
                list.Add(kv);
            }
            return list;
        }

        //GetCommand
        public int GetInputSlot2Selected(ref int value)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return 1;
            }

            IIAPjCmdValueSet cmdValue = new IIAPjCmdValueSet();
            // Same pattern as the slot 1 getter, but for the slot 2 option query.
            int ret = _pjService.GetCustomCommand(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "Option SLOT2 query", "Option SLOT2 query", ref cmdValue);
            value = cmdValue.valueIdx;
            return ret;
        }
        //Input選択項目一覧
        public List<KeyValuePair<string, int>> GetInputSlot2List()
        {
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> valueSetValueList = new List<IIAPjCmdValueSet>();
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return list;
            }
            // Builds name/index pairs from the slot 2 option query's value sets.
            valueSetValueList = _pjService.GetValueSetList(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "Option SLOT2 query", "Option SLOT2 query");
            foreach (IIAPjCmdValueSet valueSet in valueSetValueList)
            {
                KeyValuePair<string, int> kv = new KeyValuePair<string, int>(valueSet.qValue, valueSet.valueIdx);
                list.Add(kv);
            }
            return list;
        }

        //setCommand
        public void OnSetCommand(int index)
        {
            if (PjServiceConnectStatus != IIAConnectionStatus.CONNECTED)
                return;
            IIAPjCmdValueSet cmdValue = new IIAPjCmdValueSet();
            // Only valueIdx is filled; for example, a pair from GetInputSignalList with valueIdx 2
            // is sent as 2. The service's return code is discarded, so the caller cannot see a
            // failure.
            cmdValue.valueIdx = index;
            _pjService.SetCustomCommand(_pjDevice, VisualProtocolTypes.VisProtocol_MIS, "INPUT SIGNAL", "INPUT SIGNAL", ref cmdValue);
        }
        #endregion

        protected override void ProcessCmdCallback(Queue<TaskData> cmdQueue)
        {
        }
    }
}
