/*
 * Searches an IP range for LED hub devices. It packs the login name, password, start and end
 * addresses and port into a search parameter object, converts the IP strings to unsigned integers
 * and the port to a 16-bit number, and passes the object to a service that the constructor creates
 * once.
 */
using LorviZa.Controller;
using System.Collections.Generic;
using System;
using LorviZa.Service;

namespace IIAController.Controller
{
    public class LEDScanController
    {
        /// <summary>
        /// Init LEDScanController
        /// </summary>
        public LEDScanController()
        {
            this.ledHubDeviceControlService = new LedHubDeviceControlService();
        }
        /// <summary>
        /// Search the LED Monitor
        /// </summary>
        /// <param name="userName">Login Name</param>
        /// <param name="passWord">Login Password</param>
        /// <param name="startIp">Start IP</param>
        /// <param name="endIp">End IP</param>
        /// <param name="port">Port</param>
        /// <returns>LED Monitor</returns>
        public List<IIALedHubDevice> SearchDevice(string userName, string passWord, string startIp, string endIp, string port)
        {
            LedMgrSearchParam term = new LedMgrSearchParam();
            term.sUserName = userName;
            term.sPassword = passWord;
            uint startipu = BaseController.IpStringToUint(startIp);
            uint endipu = BaseController.IpStringToUint(endIp);

            term.dwStartIpAddr = startipu;
            term.dwEndIpAddr = endipu;
            // UInt16.Parse throws on an empty, non-numeric or out-of-range (above 65535) port, so
            // the search is never reached.
            term.wPortNo = UInt16.Parse(port);

            return ledHubDeviceControlService.SearchLedHubDevice(term);
        }

        private LedHubDeviceControlService ledHubDeviceControlService;
    }
}
