/*
 * Contract for finding and connecting devices. Each search method returns device models of the
 * type that the matching connect method takes, so a caller searches first and then connects. This
 * holds for projectors, cameras and FMPs. GetAllEquipment fills all three lists at once through
 * ref parameters.
 */
using IIAWebApi.DataModel;
using IIAWebApi.ViewModel;
using LorviZa.Model;
using LorviZa.Service;
using static LorviZa.ViewModels.RegisterCameraViewModel;
using static LorviZa.ViewModels.RegisterFmpViewModel;
using static LorviZa.ViewModels.RegisterProjectorViewModel;
using System.Collections.Generic;

namespace IIAWebApi.Interface
{
    public interface IEquipmentService
    {
        bool CheckEquipmentStatus();
        List<ProjectorObject> ConnectProjector(List<PjDeviceModel> deviceItemCollection);

        /// <summary>
        /// Scans from startIp to endIp on the given port with the given credentials. By default it
        /// searches by IP range rather than over the network.
        /// </summary>
        List<PjDeviceModel> SearchProjector(string startIp, string endIp, int port, string userId, string password,
            bool isFromNetwork = false, bool isFromIpRange = true);

        List<CameraObject> ConnectCamera(List<CameraDeviceModel> deviceItemCollection);

        List<CameraDeviceModel> SearchCamera();

        string GetCameraPicture(CameraDeviceModel camera);
        /// <summary>
        /// Takes the projector settings rather than an IP range.
        /// </summary>
        List<FmpDeviceModel> SearchFmp(List<ProjectorSettingsViewModel> _projectorSettings);
        void GetAllEquipment(ref List<FmpDeviceModel> fmpList, ref List<PjDeviceModel> projList, ref List<CameraDeviceModel> cameraList);
        /// <summary>
        /// Returns one FmpObject for the whole list, while projectors and cameras each return a
        /// list of objects.
        /// </summary>
        FmpObject ConnectFmp(List<FmpDeviceModel> deviceItemCollection, string userId, string password);
    }
}
