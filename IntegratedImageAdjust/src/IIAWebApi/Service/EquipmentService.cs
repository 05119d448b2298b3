using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using IIAWebApi.Interface;
using IIAWebApi.ViewModel;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static LorviZa.ViewModels.RegisterCameraViewModel;
using static LorviZa.ViewModels.RegisterFmpViewModel;
using static LorviZa.ViewModels.RegisterProjectorViewModel;
using LorviZa.Models;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace IIAWebApi.Service
{
    public class EquipmentService : IEquipmentService
    {
        /// <summary>
        /// Each check runs only if the ones before it pass. An empty projector, FMP or camera list
        /// fails the whole check without any connection attempt.
        /// </summary>
        public bool CheckEquipmentStatus()
        {
            List<FmpDeviceModel> fmpList = new List<FmpDeviceModel>();
            List<PjDeviceModel> projList = new List<PjDeviceModel>();
            List<CameraDeviceModel> cameraList = new List<CameraDeviceModel>();

            // Get all equipments from ip list input
            GetAllEquipment(ref fmpList, ref projList, ref cameraList);

            //1. Check Projector
            if (projList.Count == 0)
            {
                return false;
            }
            // Check connect project
            if (!CheckProjectorConnectStatus(projList))
            {
                return false;
            }
            //2. Check FMP
            if (fmpList.Count == 0)
            {
                return false;
            }
            // Check connect fmp
            if (!CheckConnectFmpOutPutStatus(fmpList))
            {
                return false;
            }
            //3. Check Camera
            if (cameraList.Count == 0)
            {
                return false;
            }
            // Check connect camera
            if (!CheckConnectCameraStatus(cameraList))
            {
                return false;
            }
            return true;
        }

        // 31.部材登録
        /// <summary>
        /// Connect projector
        /// </summary>
        /// <param name="deviceItemCollection">The device item collection.</param>
        public List<ProjectorObject> ConnectProjector(List<PjDeviceModel> deviceItemCollection)
        {
            string userId = String.Empty;
            string passwordNt = String.Empty;
            string passwordPjLink = String.Empty;
            List<ProjectorObject> projectorObjects = new List<ProjectorObject>();

            try
            {
                for (int i = 0; i < deviceItemCollection.Count; i++)
                {
                    if (deviceItemCollection[i].IsChecked)
                    {
                        //Get credential value
                        userId = deviceItemCollection[i].UserId;
                        passwordNt = deviceItemCollection[i].Password;
                        passwordPjLink = deviceItemCollection[i].Password;

                        var projectorObject = new LorviZa.Model.ProjectorObject();

                        projectorObject.ProjectorInfo.IpAddress = deviceItemCollection[i].IpAddress;
                        projectorObject.ProjectorInfo.UserId = userId;
                        projectorObject.ProjectorInfo.PasswordPjLink = passwordPjLink;
                        projectorObject.ProjectorInfo.Password = passwordNt;

                        // The object is created through the factory first, because the controller
                        // is looked up by the ObjId that the factory assigns.
                        var prectorObj = (ProjectorObject)IIAObjectFactory.Default.CreateObject(projectorObject, false);
                        ProjectorController projectorController = (ProjectorController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, prectorObj.ObjId);
           
                        prectorObj.ProjectorInfo.IpAddress = deviceItemCollection[i].IpAddress;
                        prectorObj.ProjectorInfo.ModelName = deviceItemCollection[i].Model;
                        prectorObj.ProjectorInfo.MacAddress = deviceItemCollection[i].MacAddress;
                        prectorObj.ProjectorInfo.DeviceName = deviceItemCollection[i].Name;
                        prectorObj.ProjectorInfo.SerialNo = deviceItemCollection[i].SerialNo;
                        prectorObj.ProjectorInfo.UserId = userId;
                        prectorObj.ProjectorInfo.PasswordPjLink = passwordPjLink;
                        prectorObj.ProjectorInfo.Password = passwordNt;
                        // The control port is always set to 1024 here, whatever port was used
                        // during the search.
                        prectorObj.ProjectorInfo.NTCtrlPort = 1024;

                        projectorController.SetupPjDevice(prectorObj.ProjectorInfo.IpAddress, "", prectorObj.ProjectorInfo.NTCtrlPort, prectorObj.ProjectorInfo.UserId, prectorObj.ProjectorInfo.Password, prectorObj.ProjectorInfo.PasswordPjLink);

                        //Send message
                        var deviceRegisterEnd = new RegisterDeviceEndCommand();
                        // A null iiaPjDevice means setup did not produce a device. Such a
                        // projector is left out of the returned list, but the register and refresh
                        // messages below are still sent for it.
                        if (projectorController.iiaPjDevice != null)
                        {
                            prectorObj.ProjectorInfo.MajorId = projectorController.iiaPjDevice.MajorId;
                            prectorObj.ProjectorInfo.MinorId = projectorController.iiaPjDevice.MinorId;
                            prectorObj.ProjectorInfo.ExtId = projectorController.iiaPjDevice.ExtId;
                            prectorObj.ProjectorInfo.ResolutionWidth = projectorController.iiaPjDevice.RmiaPjSetting.PjResolution.Width;
                            prectorObj.ProjectorInfo.ResolutionHeight = projectorController.iiaPjDevice.RmiaPjSetting.PjResolution.Height;
                            prectorObj.ProjectorInfo.DisplayDevice = projectorController.iiaPjDevice.RmiaModelInfo.DisplayDevice;
                            prectorObj.ProjectorInfo.BlkLevelGeoLinked = projectorController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked;
                            prectorObj.ProjectorInfo.UniTableSizeHor = projectorController.iiaPjDevice.RmiaModelInfo.UniTableSizeHor;
                            prectorObj.ProjectorInfo.UniTableSizeVer = projectorController.iiaPjDevice.RmiaModelInfo.UniTableSizeVer;
                            prectorObj.ProjectorInfo.UniStepSizeHor = projectorController.iiaPjDevice.RmiaModelInfo.UniStepSizeHor;
                            prectorObj.ProjectorInfo.UniStepSizeVer = projectorController.iiaPjDevice.RmiaModelInfo.UniStepSizeVer;
                            prectorObj.ProjectorInfo.UniAdjustmentLevel = projectorController.iiaPjDevice.RmiaModelInfo.UniAdjustmentLevel;
                            prectorObj.ProjectorInfo.UniAdjustmentRangeMin = projectorController.iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                            prectorObj.ProjectorInfo.UniAdjustmentRangeMax = projectorController.iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                            prectorObj.ProjectorInfo.GeoCursorSelect = projectorController.iiaPjDevice.RmiaModelInfo.GeoCursorSelect;

                            // When the activation state reply holds a value other than 1 or 3,
                            // activation is forced with the model name and serial number. No reply
                            // skips this step.
                            IIAPjCmdValueSet? valSet = projectorController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "GET ACTIVATION STATE", "GET ACTIVATION STATE");
                            if (valSet.HasValue && valSet.Value.valueIdx != 1 && valSet.Value.valueIdx != 3)
                            {
                                projectorController.ForceActivationUK20(prectorObj.ProjectorInfo.ModelName, prectorObj.ProjectorInfo.SerialNo);
                            }

                            IIAPjStatus pjExtStatus = projectorController.GetExtStatus();
                            deviceRegisterEnd.pjExtStatus = pjExtStatus;

                            projectorObjects.Add(prectorObj);
                        }
                        // The register message is sent for every checked row. pjExtStatus is set
                        // only when a device was obtained.
                        deviceRegisterEnd.objectInfo = prectorObj;
                        WeakReferenceMessenger.Default.Send(deviceRegisterEnd);
                        var msg = new UpdateDeviceTreeRefreshDeviceList();
                        // The refresh message carries the new ObjId under the RefreshProjectorList
                        // token, so only receivers registered on that token see it.
                        msg.DeviceObjId = deviceRegisterEnd.objectInfo.ObjId;
                        msg.DeviceOperation = CommonEnum.DeviceOptionType.Add;
                        //Update list
                        WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorList);
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return projectorObjects;
        }

        /// <summary>
        /// Searches the projector.
        /// </summary>
        /// <param name="startIp">The start ip.</param>
        /// <param name="endIp">The end ip.</param>
        /// <param name="port">The port.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="password">The password.</param>
        /// <param name="isFromNetwork">if set to <c>true</c> [is from network].</param>
        /// <param name="isFromIpRange">if set to <c>true</c> [is from ip range].</param>
        public List<PjDeviceModel> SearchProjector(string startIp, string endIp, int port, string userId, string password, bool isFromNetwork = false, bool isFromIpRange = true)
        {
            //Connect device with range ip
            int TotalScan = 0;
            int TotalScanSuccessfully = 0;
            List<PjDeviceModel> deviceItemCollection = new List<PjDeviceModel>();
            List<DetectProjectorInfo> searchDevices = new List<DetectProjectorInfo>();
            searchDevices = ConnectDevicesWithIpRange(startIp, endIp, port, userId, password);

            //get modelname, mac address, device name, serial number
            GetProjectorCommonInfo(searchDevices);

            for (int i = 0; i < searchDevices.Count; i++)
            {
                //Check DuplicatedDevice
                if (IsAlreadyExist(searchDevices[i].MacAddress))
                {
                    continue;
                }
                //フィルター条件
                if (isFromIpRange && string.IsNullOrEmpty(searchDevices[i].ModelName) && searchDevices[i].ResponseState != 2)
                {
                    continue;
                }

                //Check duplicate
                if (deviceItemCollection.Count(info => info.IpAddress == searchDevices[i].IpAddress) > 0)
                {
                    continue;
                }
                var item = new PjDeviceModel();
                // DataIndex is the position of the row in the returned list, so it stays
                // contiguous when entries are skipped.
                item.DataIndex = deviceItemCollection.Count;
                item.IsChecked = false;
                item.UserId = searchDevices[i].UserId;
                item.Password = searchDevices[i].Password;
                item.IpAddress = searchDevices[i].IpAddress;
                item.MacAddress = searchDevices[i].MacAddress;
                item.SerialNo = searchDevices[i].SerialNo;
                item.Name = searchDevices[i].DeviceName;
                item.Model = searchDevices[i].ModelName;

                item.DeviceInfo = searchDevices[i];

                // These checks run in order, and only the first failing one sets the status text.
                // Every failing row is unchecked and disabled, so ConnectProjector ignores it.
                if (searchDevices.Count(info => info.IpAddress == searchDevices[i].IpAddress) > 1)
                {
                    item.IsChecked = false;
                    item.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg3");
                    item.IsEnabled = false;
                }
                else if (searchDevices[i].ResponseState == 0)
                {
                    item.IsChecked = false;
                    item.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg4");
                    item.IsEnabled = false;
                }
                else if (searchDevices[i].Command == "B00")
                {
                    item.IsChecked = false;
                    item.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg1");
                    item.IsEnabled = false;
                }
                else if (string.IsNullOrEmpty(searchDevices[i].MacAddress))
                {
                    item.IsChecked = false;
                    item.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg2");
                    item.IsEnabled = false;
                }
                else
                {
                    // Only rows that pass every check start checked. TotalScan counts every row
                    // added.
                    item.IsChecked = true;
                    item.IsEnabled = true;
                    TotalScanSuccessfully++;
                }
                TotalScan++;
                deviceItemCollection.Add(item);
            }
            return deviceItemCollection;
        }
        // 41.FMP登録
        /// <summary>
        /// Connects the FMP.
        /// </summary>
        /// <param name="deviceItemCollection">The device item collection.</param>
        public FmpObject ConnectFmp(List<FmpDeviceModel> deviceItemCollection, string userId, string password)
        {
            string uid;
            string pwd;
            FmpObject device = new FmpObject();
            try
            {
                // Every checked row is registered, but only the last one registered is returned.
                // With none checked, a new empty FmpObject is returned.
                for (int i = 0; i < deviceItemCollection.Count; i++)
                {
                    if (deviceItemCollection[i].IsChecked)
                    {
                        uid = password;
                        pwd = password;
                        // DeviceInfo is set only on the first row of each FMP in SearchFmp. Later
                        // rows are left unchecked there, so this cast runs only on rows that carry
                        // it.
                        FmpDeviceInfo obj = (FmpDeviceInfo)deviceItemCollection[i].DeviceInfo;

                        var fmpObject = new FmpObject();

                        fmpObject.FmpInfo.IpAddress = obj.devideInfoList[0].szIpAddress;
                        // The object is created with room for four outputs, as the other FMP
                        // registrations do. It is then replaced by the detected count below.
                        fmpObject.OutputNum = 4;


                        var fmObj = (FmpObject)IIAObjectFactory.Default.CreateObject(fmpObject, false);
                        //Set default name
                        var fmpController = (FmpController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmObj.ObjId);
                        fmObj.FmpInfo.IpAddress = obj.devideInfoList[0].szIpAddress;
                        fmObj.FmpInfo.ModelName = obj.devideInfoList[0].szModelName;
                        fmObj.FmpInfo.SerialNo = obj.devideInfoList[0].szSerialNo;
                        fmObj.FmpInfo.UserId = userId;
                        fmObj.FmpInfo.Password = uid;
                        fmObj.FmpInfo.MacAddress = obj.szMacAddress;
                        fmObj.OutputNum = obj.dwOutputNum;


                        short num = (short)obj.dwOutputNum;
                        // The array is sized by the detected output count, at most 4, because
                        // devideInfoList has four slots. Each FmpOutputs entry at the same index
                        // is filled from the same slot.
                        VisualDeviceInfo[] network = new VisualDeviceInfo[num];
                        for (int idxDev = 0; idxDev < obj.dwOutputNum; idxDev++)
                        {
                            //入力ソース ごと
                            VisualDeviceInfo inputSource = obj.devideInfoList[idxDev];
                            network[idxDev].szIpAddress = inputSource.szIpAddress;
                            network[idxDev].portNo = inputSource.portNo;
                            network[idxDev].szModelName = inputSource.szModelName;

                            FmpOutput outputObj = (FmpOutput)MasterDataManager.Default.GetObject(fmObj.FmpOutputs[idxDev]);
                            outputObj.FmpInfo.IpAddress = inputSource.szIpAddress;
                            outputObj.FmpInfo.ModelName = inputSource.szModelName;
                            outputObj.FmpInfo.MacAddress = obj.szMacAddress;
                            outputObj.FmpInfo.SerialNo = inputSource.szSerialNo;
                            outputObj.FmpInfo.UserId = userId;
                            outputObj.FmpInfo.Password = uid;
                            outputObj.FmpInfo.Port = (int)inputSource.portNo;
                        }


                        fmpController.SetupDevice(num, network, userId, uid, pwd);
#if false // left out: SetupDevice returns nothing, and no part defines a forced-connect result code, IIAFmpDevice.multiType or MultiTypes (nothing reads a multi type)
                        // マルチ表示確認の場合に使用
                        if (AppCommon.Instance().IIAService.GetServiceResultCode(setupResult) == (uint)IIAServiceResult.IIA_FORCED_CONNECT)
                        {
                            fmpController.GetIIAFmpDevice().multiType = MultiTypes.NoMulti;
                        }
#endif

                        for (int j = 0; j < obj.dwOutputNum; j++)
                        {
                            FmpOutput outputObj = (FmpOutput)MasterDataManager.Default.GetObject(fmObj.FmpOutputs[j]);
                            IIAPjCmdValueSet sSeriesModelName;
                            sSeriesModelName = new IIAPjCmdValueSet();

                            fmpController.GetFmpModelInfo(j, ref sSeriesModelName);

                            //  入力解像度を変更する
                            if (sSeriesModelName.valueName.Equals("FullHD"))
                            {
                                outputObj.FmpInfo.ResolutionInfo.Width = 1920;
                                outputObj.FmpInfo.ResolutionInfo.Height = 1080;
                            }
                            else if (sSeriesModelName.valueName.Equals("WUXGA"))
                            {
                                outputObj.FmpInfo.ResolutionInfo.Width = 1920;
                                outputObj.FmpInfo.ResolutionInfo.Height = 1200;
                            }
                            else if (sSeriesModelName.valueName.Equals("4KUHD"))
                            {
                                outputObj.FmpInfo.ResolutionInfo.Width = 3840;
                                outputObj.FmpInfo.ResolutionInfo.Height = 2160;
                            }
                            else
                            {
                                outputObj.FmpInfo.ResolutionInfo.Width = 3840;
                                outputObj.FmpInfo.ResolutionInfo.Height = 2160;
                            }
                        }

                        //Send message
                        var deviceRegisterEnd = new RegisterDeviceEndCommand();
                        deviceRegisterEnd.objectInfo = fmObj;
                        WeakReferenceMessenger.Default.Send(deviceRegisterEnd);

                        device = fmObj;
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return device;
        }

        /// <summary>
        /// Searches the FMP.
        /// </summary>
        public List<FmpDeviceModel> SearchFmp(List< ProjectorSettingsViewModel > _projectorSettings)
        {
            int TotalScan = 0;
            int TotalScanSuccessfully = 0;

            List <FmpDeviceModel> deviceItemCollection = new List < FmpDeviceModel >();
            List<FmpDeviceInfo> searchDevices = ConnectFmpDevices(_projectorSettings);
            for (int i = 0; i < searchDevices.Count; i++)
            {
                //Check DuplicatedDevice
                if (MasterDataManager.Default.FmpList.Any(fmp => fmp.FmpInfo.MacAddress == searchDevices[i].szMacAddress))
                {
                    continue;
                }
                // There is one row per output. Only row 0 carries the model, DeviceInfo,
                // visibility and checked state, so only it can be registered. The other rows only
                // show the address and nickname.
                for (int j = 0; j < searchDevices[i].dwOutputNum; j++)
                {
                    var item = new FmpDeviceModel();
                    item.DataIndex = deviceItemCollection.Count;
                    item.IpAddress = searchDevices[i].devideInfoList[j].szIpAddress;
                    item.Name = searchDevices[i].devideInfoList[j].szNickname;

                    if (j == 0)
                    {
                        item.Model = searchDevices[i].devideInfoList[j].szModelName;
                        item.IsVisible = "Visible";

                        item.DeviceInfo = searchDevices[i];

                        // An FMP with no MAC is shown but disabled, and it cannot be registered.
                        if (string.IsNullOrEmpty(searchDevices[i].szMacAddress))
                        {
                            item.IsChecked = false;
                            item.StatusText = LanguageUtils.GetLanguageText("O_FMP_S_R_StatusErrMsg2");
                            item.IsEnabled = false;
                        }
                        else
                        {
                            item.IsChecked = true;
                            item.IsEnabled = true;
                            TotalScanSuccessfully++;
                        }
                        TotalScan++;
                    }
                    deviceItemCollection.Add(item);
                }
            }

            return deviceItemCollection;
        }
        // 30.カメラ登録
        /// <summary>
        /// Connects the camera.
        /// </summary>
        /// <param name="deviceItemCollection">The device item collection.</param>
        public List <CameraObject> ConnectCamera(List<CameraDeviceModel> deviceItemCollection)
        {
            List<CameraObject> cameraList= new List<CameraObject>();
            foreach (var cameraObj in deviceItemCollection)
            {
                if (cameraObj.IsChecked)
                {
                    if (cameraObj.CameraInfo is AravisCameraInfo)
                    {
                        var camObj = (AravisCameraInfo)cameraObj.CameraInfo;
                        var cameraObject = new CameraObject();
                        cameraObject.CameraInfo.DeviceType = CameraTypes.GiGE;
                        cameraObject.CameraInfo.DeviceId = camObj.deviceId;
                        cameraObject.CameraInfo.IpAddress = camObj.ipAddress;
                        cameraObject.CameraInfo.ModelName = camObj.modelName;
                        cameraObject.CameraInfo.Vendor = camObj.vendor;
                        cameraObject.CameraInfo.SerialNo = camObj.serialNo;

                        //Set default name
                        var camera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraObject, false);
                        var cameraController = (CameraController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId);
                        cameraController.Connect(false);
                        // The returned CameraObject is the local template, with its ObjId set from
                        // the controller. It is not the instance created by the factory.
                        cameraObject.ObjId = cameraController.Objectid;

                        //Send message
                        var deviceRegisterEnd = new RegisterDeviceEndCommand();
                        deviceRegisterEnd.objectInfo = camera;
                        WeakReferenceMessenger.Default.Send(deviceRegisterEnd);
                        cameraList.Add(cameraObject);
                    } else if(cameraObj.CameraInfo is NikonCameraInfo)
                    {
                        var camObj = (NikonCameraInfo)cameraObj.CameraInfo;
                        var cameraObject = new CameraObject();
                        cameraObject.CameraInfo.DeviceType = CameraTypes.Nikon;
                        // A Nikon device is identified by its library name and ID, joined with
                        // ";". USB cameras have no IP address, so that field is left empty.
                        cameraObject.CameraInfo.DeviceId = $"{camObj.dllName};{camObj.nID}";
                        cameraObject.CameraInfo.IpAddress = "";
                        cameraObject.CameraInfo.ModelName = camObj.model;
                        cameraObject.CameraInfo.Vendor = camObj.vendor;
                        cameraObject.CameraInfo.SerialNo = camObj.serialNo;

                        //Set default name
                        var camera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraObject, false);
                        var cameraController = (CameraController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId);
                        cameraController.Connect(false);
                        cameraObject.ObjId = cameraController.Objectid;

                        //Send message
                        var deviceRegisterEnd = new RegisterDeviceEndCommand();
                        deviceRegisterEnd.objectInfo = camera;
                        WeakReferenceMessenger.Default.Send(deviceRegisterEnd);
                        cameraList.Add(cameraObject);
                    }
                }
            }
            return cameraList;
        }

        public List<CameraDeviceModel> SearchCamera()
        {
            List<CameraDeviceModel> deviceItemCollection = new List<CameraDeviceModel>();

            CameraScanController scanController = new CameraScanController();
            List<NikonCameraInfo> usbList = scanController.SearchUsbCamera();
            // USB cameras are listed first and network cameras after them. DataIndex counts across
            // both lists.
            for (int i = 0; i < usbList.Count; i++)
            {
                //Check DuplicatedDevice
                var item = new CameraDeviceModel();
                // A USB camera is a duplicate only when vendor, model and serial number all match
                // a registered Nikon camera.
                if (IsAlreadyExistNikon(usbList[i]))
                {
                    continue;
                }
                item.DataIndex = deviceItemCollection.Count;
                item.IsChecked = true;
                item.Type = 0;
                item.TypeText = "USB Camera";
                item.IpAddress = "---";
                item.Model = usbList[i].model;
                item.CameraInfo = usbList[i];
                deviceItemCollection.Add(item);
            }
            List<AravisCameraInfo> tcpList = scanController.SearchGigeCamera("");
            for (int i = 0; i < tcpList.Count; i++)
            {
                //Check DuplicatedDevice
                var item = new CameraDeviceModel();
                if (IsAlreadyExist(tcpList[i].deviceId))
                {
                    continue;
                }
                item.DataIndex = deviceItemCollection.Count;
                item.IsChecked = true;
                item.Type = 1;
                item.TypeText = "Network Camera";
                item.IpAddress = tcpList[i].ipAddress;
                item.Model = tcpList[i].modelName;
                item.CameraInfo = tcpList[i];
                deviceItemCollection.Add(item);
            }
            return deviceItemCollection;
        }

        /// <summary>
        /// Ges the camera picture.
        /// </summary>
        /// <param name="camera">The camera.</param>
        public string GetCameraPicture(CameraDeviceModel camera)
        {
            //30.カメラ登録 -> 35.カメラ設定
            string path = string.Empty;
            // Each call registers the camera again and sends the register message before
            // capturing.
            if (camera.CameraInfo is AravisCameraInfo)
            {
                var camObj = (AravisCameraInfo)camera.CameraInfo;
                var cameraObject = new CameraObject();
                cameraObject.CameraInfo.DeviceType = CameraTypes.GiGE;
                cameraObject.CameraInfo.DeviceId = camObj.deviceId;
                cameraObject.CameraInfo.IpAddress = camObj.ipAddress;
                cameraObject.CameraInfo.ModelName = camObj.modelName;
                cameraObject.CameraInfo.Vendor = camObj.vendor;
                cameraObject.CameraInfo.SerialNo = camObj.serialNo;

                //Set default name
                var createdCamera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraObject, false);
                var cameraController = (CameraController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, createdCamera.ObjId);
                cameraController.Connect(false);
                cameraObject.ObjId = cameraController.Objectid;

                //Send message
                var deviceRegisterEnd = new RegisterDeviceEndCommand();
                deviceRegisterEnd.objectInfo = createdCamera;
                WeakReferenceMessenger.Default.Send(deviceRegisterEnd);

                // Pictures go into a CameraPic folder under the project save folder, which is
                // created on first use. A new GUID name means captures never overwrite each other.
                string folder = ProjectManager.GetInstance().SaveFolder + "\\CameraPic";
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                string fileName = folder + $"\\{Guid.NewGuid()}.jpg";
                cameraController.Capture(fileName);

                //Release
                cameraController.DisConnect();
                path = fileName;
            } else if(camera.CameraInfo is NikonCameraInfo)
            {
                var camObj = (NikonCameraInfo)camera.CameraInfo;
                var cameraObject = new CameraObject();
                cameraObject.CameraInfo.DeviceType = CameraTypes.Nikon;
                cameraObject.CameraInfo.DeviceId = $"{camObj.dllName};{camObj.nID}";
                cameraObject.CameraInfo.IpAddress = "";
                cameraObject.CameraInfo.ModelName = camObj.model;
                cameraObject.CameraInfo.Vendor = camObj.vendor;
                cameraObject.CameraInfo.SerialNo = camObj.serialNo;

                //Set default name
                var createdCamera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraObject, false);
                var cameraController = (CameraController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, createdCamera.ObjId);
                cameraController.Connect(false);
                cameraObject.ObjId = cameraController.Objectid;

                //Send message
                var deviceRegisterEnd = new RegisterDeviceEndCommand();
                deviceRegisterEnd.objectInfo = createdCamera;
                WeakReferenceMessenger.Default.Send(deviceRegisterEnd);

                string folder = ProjectManager.GetInstance().SaveFolder + "\\CameraPic";
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                string fileName = folder + $"\\{Guid.NewGuid()}.jpg";
                cameraController.Capture(fileName);

                //Release
                cameraController.DisConnect();
                path = fileName;
            }
            
            // For a camera type that is neither Aravis nor Nikon, nothing is captured and an empty
            // string is returned.
            return path;
        }
        public void GetAllEquipment(ref List<FmpDeviceModel> fmpList, ref List<PjDeviceModel> projList, ref List<CameraDeviceModel> cameraList)
        {
            //投影機の接続確認
            List<ProjectorSettingsViewModel> _projectorSettings = new List<ProjectorSettingsViewModel>();
            _projectorSettings.Add(new ProjectorSettingsViewModel() { NtPassword = "sp2", PjPassword = "sp2", Port = 1024, ProjectorAddress = "127.0.0.15", User = "sp2" });
            _projectorSettings.Add(new ProjectorSettingsViewModel() { NtPassword = "sp2", PjPassword = "sp2", Port = 1024, ProjectorAddress = "127.0.0.16", User = "sp2" });
            _projectorSettings.Add(new ProjectorSettingsViewModel() { NtPassword = "sp2", PjPassword = "sp2", Port = 1024, ProjectorAddress = "127.0.0.17", User = "sp2" });
            _projectorSettings.Add(new ProjectorSettingsViewModel() { NtPassword = "sp2", PjPassword = "sp2", Port = 1024, ProjectorAddress = "127.0.0.18", User = "sp2" });
            fmpList = SearchFmp(_projectorSettings);
            // SearchFmp runs before SearchProjector and SearchCamera, so the FMP outputs are
            // opened and released before the projector range is probed.
            projList = SearchProjector("127.0.0.11", "127.0.0.14", 1024, "dispadmin", "123");
            cameraList = SearchCamera();
        }
        /// <summary>
        /// Only cameras registered as Nikon are compared. A match needs vendor, model name and
        /// serial number to be equal.
        /// </summary>
        private bool IsAlreadyExistNikon(NikonCameraInfo nikonCamInfo)
        {
            bool result = false;
            var list = MasterDataManager.Default.CameraList;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].CameraInfo.DeviceType== CameraTypes.Nikon)
                {
                    if (list[i].CameraInfo.Vendor == nikonCamInfo.vendor && list[i].CameraInfo.ModelName == nikonCamInfo.model && list[i].CameraInfo.SerialNo == nikonCamInfo.serialNo)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// This compares against the registered projectors' MACs only. An empty string matches any
        /// projector that was stored with an empty MAC.
        /// </summary>
        private bool IsAlreadyExist(string macAddress)
        {
            bool result = false;
            List<ProjectorObject> prolist = MasterDataManager.Default.ProjectorList;
            for (int i = 0; i < prolist.Count; i++)
            {
                if (prolist[i].ProjectorInfo.MacAddress == macAddress)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Connects the devices with range ip.
        /// </summary>
        /// <param name="startIp">The start ip.</param>
        /// <param name="endIp">The end ip.</param>
        /// <param name="port">The port.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        private List<DetectProjectorInfo> ConnectDevicesWithIpRange(string startIp, string endIp, int port, string userId, string password)
        {
            List<DetectProjectorInfo> deviceList = new List<DetectProjectorInfo>();
            // Only the last octet varies. The first three octets always come from startIp, and
            // endIp contributes only its fourth part. Both strings must split into at least four
            // parts, or the parse or index throws.
            string[] startIpOctets = startIp.Split(".");
            string[] endIpOctets = endIp.Split(".");
            int from = int.Parse(startIpOctets[3]);
            int to = from;
            // An empty endIp makes the range a single address.
            if (!string.IsNullOrEmpty(endIp))
            {
                to = int.Parse(endIpOctets[3]);
            }

            // A reversed range is swapped. For example, an end of .10 and a start of .20 give .10
            // through .20, which is 11 entries.
            if (from > to)
            {
                int tmp = from;
                from = to;
                to = tmp;
            }

            for (int i = from; i <= to; i++)
            {
                // No address is checked for being reachable here. Every value in the range becomes
                // an entry, and GetProjectorCommonInfo probes them.
                string ipAddress = $"{startIpOctets[0]}.{startIpOctets[1]}.{startIpOctets[2]}.{i.ToString()}";

                var d = new DetectProjectorInfo();
                d.IpAddress = ipAddress;
                d.NTCtrlPort = port;
                d.UserId = userId;
                d.PasswordPjLink = password;
                d.Password = password;
                deviceList.Add(d);
            }

            return deviceList;
        }

        private bool CheckProjectorConnectStatus(List<PjDeviceModel> deviceItemCollection)
        {
            string userId = string.Empty;
            string passwordNt = string.Empty;
            string passwordPjLink = string.Empty;
            bool result = true;
            try
            {
                for (int i = 0; i < deviceItemCollection.Count; i++)
                {
                    if (deviceItemCollection[i].IsChecked)
                    {
                        //Get credential value
                        userId = deviceItemCollection[i].UserId;
                        passwordNt = deviceItemCollection[i].Password;
                        passwordPjLink = deviceItemCollection[i].Password;

                        var projectorObject = new LorviZa.Model.ProjectorObject();

                        projectorObject.ProjectorInfo.IpAddress = deviceItemCollection[i].IpAddress;
                        projectorObject.ProjectorInfo.UserId = userId;
                        projectorObject.ProjectorInfo.PasswordPjLink = passwordPjLink;
                        projectorObject.ProjectorInfo.Password = passwordNt;

                        var prectorObj = (ProjectorObject)IIAObjectFactory.Default.CreateObject(projectorObject, false);
                        ProjectorController projectorController = (ProjectorController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, prectorObj.ObjId);
                       
                        // The result is false if any checked projector has a nonzero
                        // ConnectStatus. The loop still visits the rest.
                        if (projectorController.PjStatus.ConnectStatus != 0)
                        {
                            result = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = false;
            }

            return result;
        }

        public bool CheckConnectFmpOutPutStatus(List<FmpDeviceModel> deviceItemCollection)
        {
            var result = true;
            string userId = string.Empty;
            string passwordNt = string.Empty;
            try
            {
                for (int i = 0; i < deviceItemCollection.Count; i++)
                {
                    if (deviceItemCollection[i].IsChecked)
                    {


                        FmpDeviceInfo obj = (FmpDeviceInfo)deviceItemCollection[i].DeviceInfo;

                        var fmpObject = new FmpObject();

                        fmpObject.FmpInfo.IpAddress = obj.devideInfoList[0].szIpAddress;
                        fmpObject.OutputNum = 4;

                        var fmObj = (FmpObject)IIAObjectFactory.Default.CreateObject(fmpObject, false);

                        var fmpController = (FmpController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmObj.ObjId);

                        // Only the first checked row is examined. Its count of outputs with
                        // ConnectStatus 0 must equal that FMP's detected output count.
                        result = fmpController.OutputStatusList.Count(mm => mm.ConnectStatus == 0) == obj.dwOutputNum;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception here counts as not connected.
                result = false;
            }
            return result;
        }

        public bool CheckConnectCameraStatus(List<CameraDeviceModel> deviceItemCollection)
        {
            int result = 0;
            foreach (var cameraObj in deviceItemCollection)
            {
                if (cameraObj.IsChecked)
                {
                    if (cameraObj.CameraInfo is AravisCameraInfo)
                    {
                        var camObj = (AravisCameraInfo)cameraObj.CameraInfo;
                        var cameraObject = new CameraObject();
                        cameraObject.CameraInfo.DeviceType = CameraTypes.GiGE;
                        cameraObject.CameraInfo.DeviceId = camObj.deviceId;
                        cameraObject.CameraInfo.IpAddress = camObj.ipAddress;
                        cameraObject.CameraInfo.ModelName = camObj.modelName;
                        cameraObject.CameraInfo.Vendor = camObj.vendor;
                        cameraObject.CameraInfo.SerialNo = camObj.serialNo;

                        var camera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraObject, false);
                        var cameraController = (CameraController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId);
                        if (cameraController.CameraStatus.ConnectStatus == 0)
                        {
                            result++;
                        }
                    } else if (cameraObj.CameraInfo is NikonCameraInfo)
                    {
                        var camObj = (NikonCameraInfo)cameraObj.CameraInfo;
                        var cameraObject = new CameraObject();
                        cameraObject.CameraInfo.DeviceType = CameraTypes.Nikon;
                        cameraObject.CameraInfo.DeviceId = $"{camObj.dllName};{camObj.nID}";
                        cameraObject.CameraInfo.IpAddress = "";
                        cameraObject.CameraInfo.ModelName = camObj.model;
                        cameraObject.CameraInfo.Vendor = camObj.vendor;
                        cameraObject.CameraInfo.SerialNo = camObj.serialNo;

                        var camera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraObject, false);
                        var cameraController = (CameraController)LorviZa.Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId);
                        if (cameraController.CameraStatus.ConnectStatus == 0)
                        {
                            result++;
                        }
                    }
                }
            }
            // Unchecked rows and rows of other camera types count against the total. So all rows
            // must be checked, supported and connected for this to return true.
            return result == deviceItemCollection.Count;
        }
        /// <summary>
        /// Gets the projector common information.
        /// </summary>
        /// <param name="searchDevices">The search devices.</param>
        private void GetProjectorCommonInfo(List<DetectProjectorInfo> searchDevices)
        {
            List<Task> tasks = new List<Task>();

            for (int i = 0; searchDevices != null && i < searchDevices.Count; i++)
            {
                var detectProjector = searchDevices[i];
                var ipAddress = detectProjector.IpAddress;
                var portNo = detectProjector.NTCtrlPort;
                // A port of zero or below falls back to 1024, the same port ConnectProjector uses.
                if (portNo <= 0)
                {
                    portNo = 1024;
                }
                var userId = detectProjector.UserId;
                var ntPassword = detectProjector.Password;
                var pjPassword = detectProjector.PasswordPjLink;

                // Each address is probed on its own task with its own PjDeviceControlService, so
                // slow or silent addresses do not hold up the rest. The values read inside the
                // task are copied into locals above, per iteration.
                tasks.Add(Task.Run(() =>
                {
                    PjDeviceControlService addProjector = new PjDeviceControlService();
                    int state = 0;

                    DateTime onConnect = DateTime.Now;
                    var device = addProjector.SetupPjDevice(ipAddress, "", portNo, userId, ntPassword, pjPassword, out state);
                    // The whole SetupPjDevice call is timed. A call that takes 10 seconds or
                    // more counts as no response (0), even if it returned a device, as in the
                    // projector registration.
                    var responseTime = (DateTime.Now - onConnect).TotalMilliseconds;
                    if(responseTime>= 10000)
                    { 
                        detectProjector.ResponseState = 0;
                    }
                    else
                    {
                        detectProjector.ResponseState = 1;
                    }
                    //パスワードなしならstate=2
                    if (state == 2)
                    {
                        detectProjector.ResponseState = 2;  //ネットワークレスポンスは有効、password認証必要
                    }

                    if (device != null)
                    {
                        //modelname
                        if (string.IsNullOrEmpty(detectProjector.ModelName))
                        {
                            String value = "";
                            addProjector.GetCustomCommandParamString(device, VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", out value);
                            detectProjector.ModelName = value;
                        }

                        //projectorName
                        if (string.IsNullOrEmpty(detectProjector.DeviceName))
                        {
                            String value = "";
                            addProjector.GetCustomCommandParamString(device, VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", out value);
                            detectProjector.DeviceName = value;
                        }

                        //mac address
                        if (string.IsNullOrEmpty(detectProjector.MacAddress))
                        {
                            String value = "";
                            addProjector.GetCustomCommandParamString(device, VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", out value);
                            // Only a 12-character reply is reformatted, for example "0011aabbccdd"
                            // to "00-11-AA-BB-CC-DD". Any other length is stored as empty, and
                            // SearchProjector then disables the row.
                            if (value.Length != 12)
                            {
                                value = "";
                            }
                            else
                            {
                                string result = value;
                                value = "";

                                for (int temp = 0; temp < 6; temp++)
                                {
                                    if (temp != 0)
                                    {
                                        value += "-";
                                    }
                                    value += result.Substring(temp * 2, 2);
                                }
                                value = value.ToUpper();
                            }

                            detectProjector.MacAddress = value;
                        }

                        //serial no
                        if (string.IsNullOrEmpty(detectProjector.SerialNo))
                        {
                            String value = "";
                            addProjector.GetCustomCommandParamString(device, VisualProtocolTypes.VisProtocol_MIS, "SERIAL NUMBER", "SERIAL NUMBER", out value);
                            detectProjector.SerialNo = value;
                        }
                        addProjector.ReleasePjDevice(device);
                    }
                    else
                    {
                        // A failed setup clears the model name. Unless the response state is 2,
                        // SearchProjector then drops the address when filtering a range.
                        detectProjector.ModelName = "";
                    }

                    addProjector.Dispose();
                }));
            }

            // The method returns only after every probe has finished. The results are written into
            // the entries of searchDevices themselves.
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Connects the FMP devices.
        /// </summary>
        /// <param name="projectorSettings">The projector settings.</param>
        /// <returns></returns>
        private List<FmpDeviceInfo> ConnectFmpDevices(List<ProjectorSettingsViewModel> projectorSettings)
        {
            var resultDevices = new List<FmpDeviceInfo>();
            var addFmp = new FmpDeviceControlService();

            for (int i = 0; projectorSettings != null && i < projectorSettings.Count; i++)
            {
                VisualDeviceInfo[] network = new VisualDeviceInfo[1];
                network[0].szIpAddress = projectorSettings[i].ProjectorAddress;
                network[0].portNo = projectorSettings[i].Port;
                if (network[0].portNo == 0)
                {
                    network[0].portNo = 1024;
                }
                string uid = projectorSettings[i].User;
                string pwd = projectorSettings[i].NtPassword;
                string pwdFmpLink = projectorSettings[i].PjPassword;

                //connect device OutputNumber = 1
                var device = addFmp.SetupFmpDevice(1, network, uid, pwd, pwdFmpLink);

                //MAC CHANGE
                string macAddress = "";
                addFmp.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", device.IFmpOutputList[0], out macAddress);
                // Only a 12-character reply is accepted. Anything else becomes an empty MAC, and
                // an empty MAC never matches an existing entry.
                if (macAddress.Length != 12)
                {
                    macAddress = "";
                }
                else
                {
                    string result = macAddress;
                    macAddress = "";

                    // This inserts a dash before every pair after the first, then upper-cases the
                    // result. For example, "0011aabbccdd" becomes "00-11-AA-BB-CC-DD". The
                    // projector search uses the same format, so FMP and projector MACs compare
                    // alike.
                    for (int temp = 0; temp < 6; temp++)
                    {
                        if (temp != 0)
                        {
                            macAddress += "-";
                        }
                        macAddress += result.Substring(temp * 2, 2);
                    }
                    macAddress = macAddress.ToUpper();
                }

                bool existedDev = false;
                int existedDevIdx = 0;
                FmpDeviceInfo existedDevInfo = new FmpDeviceInfo();
                // existedDevIdx counts the entries passed before a match. If no entry matches, it
                // is reset below to the new last index.
                foreach (var fmp in resultDevices)
                {
                    // An output with an empty MAC is never merged, so each such output gets its
                    // own entry.
                    if (!string.IsNullOrEmpty(macAddress) && fmp.szMacAddress == macAddress)
                    {
                        existedDevInfo = fmp;
                        existedDev = true;
                        break;
                    }
                    existedDevIdx++;
                }

                if (!existedDev)
                {
                    //not existed
                    existedDevInfo.szMacAddress = macAddress;
                    // Each FMP has room for four outputs. An output of a known FMP that finds no
                    // free slot is not stored, and dwOutputNum stays at 4.
                    existedDevInfo.devideInfoList = new VisualDeviceInfo[4];
                    resultDevices.Add(existedDevInfo);
                    existedDevIdx = resultDevices.Count - 1;
                }

                if (existedDevInfo.devideInfoList != null)
                {
                    for (int devInfoIdx = 0; devInfoIdx < existedDevInfo.devideInfoList.Length; devInfoIdx++)
                    {
                        // The first slot with no IP address is treated as free. Slots fill in the
                        // order the settings arrive, so slot 0 holds the first address seen for
                        // that MAC.
                        if (string.IsNullOrEmpty(existedDevInfo.devideInfoList[devInfoIdx].szIpAddress))
                        {
                            string outputModelName = "";
                            string outputSettingName = "";
                            //model name & nickname
                            if (!string.IsNullOrEmpty(existedDevInfo.szMacAddress))
                            {
                                addFmp.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", device.IFmpOutputList[0], out outputModelName);
                                addFmp.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", device.IFmpOutputList[0], out outputSettingName);
                            }

                            existedDevInfo.devideInfoList[devInfoIdx].szIpAddress = projectorSettings[i].ProjectorAddress;
                            existedDevInfo.devideInfoList[devInfoIdx].portNo = network[0].portNo;
                            existedDevInfo.devideInfoList[devInfoIdx].szModelName = outputModelName;
                            existedDevInfo.devideInfoList[devInfoIdx].szNickname = outputSettingName;
                            existedDevInfo.dwOutputNum++;
                            break;
                        }
                    }
                }
                // The entry is written back by index, so the changed slot list and output count
                // are stored in the list even when FmpDeviceInfo is a value type.
                resultDevices[existedDevIdx] = existedDevInfo;
                // Every opened device is released before the next setting is tried, whether or not
                // it joined an existing entry.
                addFmp.ReleaseFmpDevice(device);
            }

            return resultDevices;
        }
    }
}
