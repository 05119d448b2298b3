/*
 * Searches for cameras in two ways: USB cameras through the Nikon service and GigE Vision cameras
 * through the Aravis service. Each search returns that service's list unchanged. The Nikon service
 * is a shared instance from GetServiceInstance, while each controller creates its own Aravis
 * service in the constructor.
 */
using LorviZa.Model;
using LorviZa.Service;
using System.Collections.Generic;

namespace LorviZa.Controller
{
    public class CameraScanController
    {
        private AravisCamDeviceControlService _aravisService;
        private NikonCamDeviceControlService _nikonService;

        public CameraScanController()
        {
            _aravisService = new AravisCamDeviceControlService();
            _nikonService = NikonCamDeviceControlService.GetServiceInstance();
        }

        /// <summary>
        /// 探索開始 - USBカメラ
        /// </summary>
        /// <returns>カメラリスト</returns>
        public List<NikonCameraInfo> SearchUsbCamera()
        {
            return _nikonService.SearchNikonCamDevice("");
        }

        /// <summary>
        /// 探索開始 - Gige vision カメラ
        /// </summary>
        /// <returns>カメラリスト</returns>
        public List<AravisCameraInfo> SearchGigeCamera(string hostIp)
        {
            // The host IP is passed through as given, so the caller picks which local interface
            // the search uses.
            return _aravisService.SearchAravisCamDevice(hostIp);
        }
    }
}
