/*
 * Runs projector searches on request. SearchDevice goes through PjDeviceControlService, while the
 * two FMP searches go through FmpDeviceControlService. Each method passes the caller's
 * authentication ID, password, port and selected IP address to its service and returns that
 * service's list. Each controller creates its own two service instances in the constructor and
 * reuses them for every search.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace LorviZa.Controller
{
    public class ProjectorScanController
    {
        private PjDeviceControlService _pjService;
        private FmpDeviceControlService _fmpService;

        public ProjectorScanController()
        {
            _pjService = new PjDeviceControlService();
            // This instance is shared by SearchFmpDevice and SearchFmpMasterDevice.
            _fmpService = new FmpDeviceControlService();
        }

        /// <summary>
        /// 探索開始 
        /// </summary>
        /// <returns>プロジェクターリスト</returns>
        public List<DetectProjectorInfo> SearchDevice(String authID, String authPW, uint portNo, String selectedIpAddress)
        {
            return _pjService.DetectPjDevice(authID, authPW, portNo, selectedIpAddress);
        }

        /// <summary>
        /// 探索開始 
        /// </summary>
        /// <returns>プロジェクターリスト</returns>
        public List<FmpDeviceInfo> SearchFmpDevice(String authID, String authPW, uint portNo, String selectedIpAddress)
        {
            // Only the adapter IP is set on the parameter, and its other fields keep their
            // defaults. The remaining search values are passed as separate arguments.
            FpDetectorParam fpDetectorInfo = new FpDetectorParam();
            fpDetectorInfo.AdptIp = selectedIpAddress;
            return _fmpService.SearchFmpDevice(fpDetectorInfo, authID, authPW, portNo);
        }

        /// <summary>
        /// 探索開始 
        /// </summary>
        /// <returns>FMPプロジェクターリスト</returns>
        public List<FmpDeviceInfo> SearchFmpMasterDevice(String authID, String authPW, uint portNo, String selectedIpAddress)
        {
            // The parameter is built the same way as for SearchFmpDevice. The only difference is
            // the service method that is called.
            FpDetectorParam fpDetectorInfo = new FpDetectorParam();
            fpDetectorInfo.AdptIp = selectedIpAddress;
            return _fmpService.SearchFmpMasterDevice(fpDetectorInfo, authID, authPW, portNo);
        }

    }
}
