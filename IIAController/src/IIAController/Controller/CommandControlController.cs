/*
 * Passes raw command strings to a projector through PjDeviceControlService. SetIIAPjDevice must
 * supply the device first. SendCommand returns -1 when there is no device; otherwise it returns
 * the service's result, and any reply goes into cmd_result.
 */
using LorviZa.Controller;
using LorviZa.Service;

namespace IIAController.Controller
{
    public class CommandControlController : BaseOptController
    {
        PjDeviceControlService _pjService = new PjDeviceControlService();
        private IIAPjDevice _pjDevice;
        /// <summary>
        /// Stored for callers only; SendCommand does not check it before sending.
        /// </summary>
        private uint _pjServiceConnectStatus;
        public void SetIIAPjDevice(IIAPjDevice pjDevice)
        {
            this._pjDevice = pjDevice;
        }
        public uint PjServiceConnectStatus { get => _pjServiceConnectStatus; set => _pjServiceConnectStatus = value; }
        public int SendCommand(string command, ref string cmd_result)
        {
            int result = -1;
            if (_pjService != null && _pjDevice != null)
            {
                result = _pjService.SetCustomSCommand(_pjDevice, command, ref cmd_result);
            }
            return result;
        }
    }
}
