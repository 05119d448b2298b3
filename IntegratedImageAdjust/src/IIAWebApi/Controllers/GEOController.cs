/*
 * Serves the geometry and edge-blending HTTP routes under api/geo/ by reading and changing the
 * in-process device model held in MasterDataManager and ProjectManager. Listing routes first find
 * or register devices (GigE cameras, configured projectors, FMP outputs) and then turn the master
 * data into view models. Layout routes write device ids into a content area's projector grid.
 * Feature detection and the full adjustment run start background work that is keyed by content
 * area id in Constant.APIManager, and matching GET routes poll that shared task record. Auto
 * zoom/shift runs inside the request but records its outcome in the same place. PreProcess puts
 * projectors into a neutral state before measuring, and SaveAdjustResult2DB persists a successful
 * run through a chain of delete-then-create requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using IIAController.Controller;
using GarvoLio.Data;
using IIAWebApi.Model;
using IIAWebApi.ViewModel;
using LorviZa.Models;

namespace IIAWebApi.Controllers
{
    /// <summary>
    /// GEOController
    /// GEO: Geometry and Edge blending
    /// </summary>
    [Authorize(AuthenticationSchemes = "UniqueIdAuth")]
    [ApiController]
    [Route("api/geo/")]
    public class GEOController : BaseController
    {
        /// <summary>
        /// Projector settings info.
        /// </summary>
        private struct ProjectorSettings
        {
            /// <summary>
            /// Gets or sets the projector address.
            /// </summary>
            /// <value>
            /// The projector address.
            /// </value>
            public string ProjectorAddress { get; set; }
            /// <summary>
            /// Gets or sets the port.
            /// </summary>
            /// <value>
            /// The port.
            /// </value>
            public uint Port { get; set; }
            /// <summary>
            /// Gets or sets the user.
            /// </summary>
            /// <value>
            /// The user.
            /// </value>
            public string User { get; set; }
            /// <summary>
            /// Gets or sets the pj password.
            /// </summary>
            /// <value>
            /// The pj password.
            /// </value>
            public string PjPassword { get; set; }
            /// <summary>
            /// Gets or sets the nt password.
            /// </summary>
            /// <value>
            /// The nt password.
            /// </value>
            public string NtPassword { get; set; }
        }

        /// <summary>
        /// Scale divisor for the zoom and shift scores returned by auto zoom/shift. For example, a
        /// raw score of 125 becomes 0.125, which the percent format then prints as "+12.5%".
        /// </summary>
        private const double CONVERTLONGDOUBLE = 1000d;
        private const int VALUE_CHECK_NUM = 1;

        /// <summary>
        /// Used to turn captured images into base64, to serialize request bodies to JSON, and to
        /// send the delete, create and update requests that persist adjustment results.
        /// </summary>
        private readonly Interface.IHelper _helper;
        /// <summary>
        /// Target of the routes that hand all their work to the service: FMP content areas, content
        /// area creation, FMP and camera layout, exposure tasks and saving adjustment results.
        /// </summary>
        private readonly Interface.IGEOService _geoService;
        private readonly Interface.IEquipmentService _eqService;
        /// <summary>
        /// Updates the project record at the start of the persistence chain in SaveAdjustResult2DB.
        /// </summary>
        private readonly Interface.IProjectService _project;
        /// <summary>
        /// Supplies the caller's identity. SubmitAdjustments copies its token before leaving the
        /// request thread.
        /// </summary>
        private readonly Interface.IUserContextProxy _userContextProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="GEOController" /> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="eqService">The eq service.</param>
        /// <param name="project">The project.</param>
        /// <param name="geoService">The geo service.</param>
        /// <param name="userContextProxy">The user context proxy.</param>
        public GEOController(Interface.IHelper helper, Interface.IGEOService geoService,
            Interface.IEquipmentService eqService, Interface.IProjectService project, Interface.IUserContextProxy userContextProxy)
        {
            this._helper = helper;
            this._geoService = geoService;
            this._eqService = eqService;
            this._project = project;
            this._userContextProxy = userContextProxy;
        }

        /// <summary>
        /// Creates the fmp content area.
        /// </summary>
        /// <param name="FMPName">Name of the FMP.</param>
        /// <returns></returns>
        [HttpPost("CreateFMPContentArea")]
        public async Task<IActionResult> CreateFMPContentArea(string FMPName)
        {
            // The service result carries its own state. That state is cast to int and used as the
            // HTTP status together with the message and data, and every delegating route in this
            // controller does the same.
            var result = await _geoService.CreateFMPContentArea(FMPName);
            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }

        /// <summary>
        /// Gets the picture of camera.
        /// </summary>
        /// <param name="cameraId">Cameras ID</param>
        /// <returns>Response document.</returns>
        [HttpGet("camera_picture/{cameraId}")]
        public async Task<IActionResult> GetCameraPicture(string cameraId)
        {
            // A camera id without a registered CameraController gets a 500 with CameraNoHave
            // before any folder is touched.
            var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraId) as CameraController;
            if (controller == null)
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, IIAWebApi.Constant.MessageConstant.CameraNoHave);
            }

            string destFilePath = "";
            // The capture folder is SaveFolder/OnSite/<cameraId>. IsInsideFolder rejects any id
            // that resolves outside OnSite, such as one containing "..", and answers with the same
            // message as an unknown camera.
            string onSiteFolder = Path.Combine(ProjectManager.GetInstance().SaveFolder, "OnSite");
            string path = Path.Combine(onSiteFolder, cameraId);
            if (!IsInsideFolder(onSiteFolder, path))
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, IIAWebApi.Constant.MessageConstant.CameraNoHave);
            }
            // The folder is created on the first capture for a camera. Later captures reuse it.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            //カメラ画像キャプチャ
            var filePath = Path.Combine(path, "capture.jpg");
            // Every capture for a camera goes to the same fixed file name, capture.jpg, inside
            // that camera's folder.
            controller.Capture(filePath);

            // The camera's master-data object supplies the resolution reported back. If it is
            // null, the response is an error even when the image exists.
            var cameraRltInfo = MasterDataManager.Default.GetObject(cameraId) as CameraObject;

            // The code checks whether the file exists to decide whether Capture succeeded, because
            // Capture itself returns nothing here.
            if (System.IO.File.Exists(filePath))
            {
                destFilePath = filePath;
            }
            else
            {
                destFilePath = "";
            }

            // A picture is returned only when the file exists and the camera object was found.
            // Otherwise the response is a 500 with GetFileError.
            if (!string.IsNullOrEmpty(destFilePath) && cameraRltInfo != null)
            {
                // Width and height come from the camera's configured SettingInfo, not from the
                // image file. The image content is sent inline as base64.
                return StatusCodeExtend(StatusCodes.Status200OK, "", new FileViewModel { Name = Path.GetFileName(destFilePath), Type = Path.GetExtension(destFilePath), Width = cameraRltInfo.SettingInfo.ResolutionWidth, Height = cameraRltInfo.SettingInfo.ResolutionHeight, Base64Value = _helper.ConvertFileToBase64(destFilePath) });
            }
            else
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, Constant.MessageConstant.GetFileError);
            }
        }


        /// <summary>
        /// Determines whether the path lies below the base folder.
        /// </summary>
        /// <param name="baseFolder">The base folder.</param>
        /// <param name="path">The path.</param>
        /// <returns><c>true</c> if the path lies below the base folder; otherwise, <c>false</c>.</returns>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Both paths are made absolute with GetFullPath, which resolves "." and ".." segments.
            // A trailing separator is then added to the base so that a sibling folder sharing the
            // prefix does not match. For example, the base C:\data\OnSite becomes C:\data\OnSite\,
            // so C:\data\OnSiteOld\cam returns false.
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // The prefix test ignores case. A path equal to the base itself, without a trailing
            // separator, does not start with base plus separator and so returns false.
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Inits the camera list.
        /// </summary>
        private void InitCameraList()
        {
            // Registers each GigE camera found by the scan whose IP is not already used by any
            // device, then connects it through its controller. GetCameras calls this before each
            // listing, so listing also discovers cameras.
            CameraScanController scanController = new CameraScanController();
            List<AravisCameraInfo> cameraList = scanController.SearchGigeCamera("");
            for (int i = 0; i < cameraList.Count; i++)
            {
                // IsAlreadyExist checks projectors, FMPs and cameras, so a scanned IP already held
                // by a device of any of these types is skipped.
                if (IsAlreadyExist(cameraList[i].ipAddress) == true)
                    continue;

                AravisCameraInfo cameraInfo = cameraList[i];
                CameraObject cameraRltInfo = new CameraObject();
                cameraRltInfo.CameraInfo.DeviceType = CameraTypes.GiGE;
                cameraRltInfo.CameraInfo.DeviceId = cameraInfo.deviceId;
                cameraRltInfo.CameraInfo.IpAddress = cameraInfo.ipAddress;
                cameraRltInfo.CameraInfo.ModelName = cameraInfo.modelName;
                cameraRltInfo.CameraInfo.Vendor = cameraInfo.vendor;
                cameraRltInfo.CameraInfo.SerialNo = cameraInfo.serialNo;

                // The object returned by the factory, not the local cameraRltInfo, supplies the
                // ObjId used to look up the controller.
                CameraObject synsCamera = (CameraObject)IIAObjectFactory.Default.CreateObject(cameraRltInfo);

                CameraController conCtrl = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, synsCamera.ObjId);
                // Connect is called on each newly created camera's controller. GetCameras later
                // reports Connected only when that controller's ConnectStatus is 0.
                conCtrl.Connect(false);
            }
        }

        /// <summary>
        /// Determines whether [is already exist] [the specified ip address].
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns>
        ///   <c>true</c> if [is already exist] [the specified ip address]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsAlreadyExist(string ipAddress)
        {
            bool isAlreadyExist = false;

            // A fresh list is taken on each call, so devices registered earlier in the same loop
            // are seen by later iterations.
            var objects = MasterDataManager.Default.AllObjectList(false);
            for (int i = 0; i < objects.Count; i++)
            {
                var obj = objects[i];

                //Projectorの場合
                if (obj is ProjectorObject)
                {
                    var pjObj = (obj as ProjectorObject) ?? new ProjectorObject();
                    if (pjObj.ProjectorInfo.IpAddress != ipAddress)
                    {
                        continue;
                    }

                    isAlreadyExist = true;
                    break;
                }

                //FMPの場合
                if (obj is FmpObject)
                {
                    var fmpObj = (obj as FmpObject) ?? new FmpObject();
                    if (fmpObj.FmpInfo.IpAddress != ipAddress)
                    {
                        continue;
                    }

                    isAlreadyExist = true;
                    break;
                }

                //Cameraの場合
                if (obj is CameraObject)
                {
                    var cmObj = (obj as CameraObject) ?? new CameraObject();
                    if (cmObj.CameraInfo.IpAddress != ipAddress)
                    {
                        continue;
                    }

                    isAlreadyExist = true;
                    break;
                }
            }

            return isAlreadyExist;
        }

        /// <summary>
        /// Inits the projector list.
        /// </summary>
        private void InitProjectorList()
        {
            // Each projector in the configured device list is registered once. Ones whose IP is
            // already known are skipped, and each new one is set up over the network and its model
            // data is copied into the master-data object.
            foreach (Constant.ASDProjector projector in Constant.UriConstant.ASDevices.Projectors)
            {
                string userId = projector.UserId;
                string password = projector.Password;
                // Both the PJLink password and the control password take the single configured
                // Password value.
                string passwordPjLink = projector.Password;
                var port = projector.Port;
                if (IsAlreadyExist(projector.Ip))
                {
                    continue; // プロジェクターが既に連結されている場合、もう一つ連結しない
                }

                ProjectorObject projectorInfo = new ProjectorObject();
                projectorInfo.ProjectorInfo.IpAddress = projector.Ip;
                projectorInfo.ProjectorInfo.UserId = userId;
                projectorInfo.ProjectorInfo.PasswordPjLink = passwordPjLink;
                projectorInfo.ProjectorInfo.Password = password;

                // The synced object from the factory becomes the record that the rest of this loop
                // fills in. Its ObjId selects the ProjectorController.
                ProjectorObject syncObj = (ProjectorObject)IIAObjectFactory.Default.CreateObject(projectorInfo);

                ProjectorController prController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, syncObj.ObjId);



                // Credentials and port are written onto the synced object before SetupPjDevice,
                // because the setup call reads them back from that object.
                syncObj.ProjectorInfo.UserId = userId;
                syncObj.ProjectorInfo.PasswordPjLink = passwordPjLink;
                syncObj.ProjectorInfo.Password = password;
                syncObj.ProjectorInfo.NTCtrlPort = port;

                prController.SetupPjDevice(syncObj.ProjectorInfo.IpAddress, "", syncObj.ProjectorInfo.NTCtrlPort, syncObj.ProjectorInfo.UserId, syncObj.ProjectorInfo.Password, syncObj.ProjectorInfo.PasswordPjLink);
                RegisterDeviceEndCommand registerDevice = new RegisterDeviceEndCommand();

                // A non-null iiaPjDevice after setup is treated as a successful connection. The
                // identity, resolution and adjustment-table values it reports are copied into
                // ProjectorInfo, and PreProcess later reads MinorId to choose an aspect label.
                if (prController.iiaPjDevice != null)
                {
                    //機器初期化
                    syncObj.ProjectorInfo.MajorId = prController.iiaPjDevice.MajorId;
                    syncObj.ProjectorInfo.MinorId = prController.iiaPjDevice.MinorId;
                    syncObj.ProjectorInfo.ExtId = prController.iiaPjDevice.ExtId;
                    syncObj.ProjectorInfo.ResolutionWidth = prController.iiaPjDevice.RmiaPjSetting.PjResolution.Width;
                    syncObj.ProjectorInfo.ResolutionHeight = prController.iiaPjDevice.RmiaPjSetting.PjResolution.Height;
                    syncObj.ProjectorInfo.DisplayDevice = prController.iiaPjDevice.RmiaModelInfo.DisplayDevice;
                    syncObj.ProjectorInfo.BlkLevelGeoLinked = prController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked;
                    syncObj.ProjectorInfo.UniTableSizeHor = prController.iiaPjDevice.RmiaModelInfo.UniTableSizeHor;
                    syncObj.ProjectorInfo.UniTableSizeVer = prController.iiaPjDevice.RmiaModelInfo.UniTableSizeVer;
                    syncObj.ProjectorInfo.UniStepSizeHor = prController.iiaPjDevice.RmiaModelInfo.UniStepSizeHor;
                    syncObj.ProjectorInfo.UniStepSizeVer = prController.iiaPjDevice.RmiaModelInfo.UniStepSizeVer;
                    syncObj.ProjectorInfo.UniAdjustmentLevel = prController.iiaPjDevice.RmiaModelInfo.UniAdjustmentLevel;
                    syncObj.ProjectorInfo.UniAdjustmentRangeMin = prController.iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                    syncObj.ProjectorInfo.UniAdjustmentRangeMax = prController.iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                    syncObj.ProjectorInfo.GeoCursorSelect = prController.iiaPjDevice.RmiaModelInfo.GeoCursorSelect;
                    syncObj.ProjectorInfo.ModelName = prController.GetModelName();
                    syncObj.ProjectorInfo.MacAddress = prController.GetMacAddress();
                    syncObj.ProjectorInfo.DeviceName = prController.GetDeviceName();
                    syncObj.ProjectorInfo.SerialNo = prController.GetSerialNo();

                    // Activation is forced only when the state can be read and its valueIdx is
                    // neither 1 nor 3. For example, a read of 0 or 2 calls ForceActivationUK20,
                    // and a failed read leaves the device alone.
                    IIAPjCmdValueSet? activation = prController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "GET ACTIVATION STATE", "GET ACTIVATION STATE");
                    if (activation.HasValue)
                    {
                        if (activation.HasValue && (activation.Value.valueIdx != 1))
                        {
                            if (activation.HasValue && (activation.Value.valueIdx != 3))
                            {
                                prController.ForceActivationUK20(syncObj.ProjectorInfo.ModelName, syncObj.ProjectorInfo.SerialNo);
                            }
                        }
                    }

                    // The extended status is read after activation handling and attached to the
                    // registration command object.
                    IIAPjStatus pjExtStatus = prController.GetExtStatus();
                    registerDevice.pjExtStatus = pjExtStatus;
                }
                else
                {
                    // When setup yields no device, a fixed non-zero ConnectStatus is stored.
                    // GetDisplayDevices tests ConnectStatus == 0, so this projector is listed as
                    // DisConnected.
                    prController.PjStatus.ConnectStatus = 0xFFFF0001;
                }
            }
        }

        /// <summary>
        /// Conndevices.
        /// </summary>
        /// <param name="projectorSettings">プロジェクター セット</param>
        /// <returns>機器情報リスト</returns>
        private List<FmpDeviceInfo> ConnectDevices(List<ProjectorSettings> projectorSettings)
        {
            // Probes each output address as its own single-output FMP connection, reads its MAC,
            // and merges outputs that report the same MAC into one FmpDeviceInfo with up to four
            // slots. Each probe connection is released before the next. A null settings list
            // returns an empty list.
            List<FmpDeviceInfo> fmpDeviceInfos = new List<FmpDeviceInfo>();
            FmpDeviceControlService service = new FmpDeviceControlService();

            for (int i = 0; projectorSettings != null && i < projectorSettings.Count; i++)
            {
                // A one-element array holds the single output being probed. Its fields are set
                // directly by index below.
                VisualDeviceInfo[] deviceInfos = new VisualDeviceInfo[1];

                deviceInfos[0].szIpAddress = projectorSettings[i].ProjectorAddress;
                deviceInfos[0].portNo = projectorSettings[i].Port;
                // A port of 0 means "not set" and is replaced by 1024. InitFmpList already fills
                // 1024, so this only matters for other callers.
                if (deviceInfos[0].portNo == 0)
                {
                    deviceInfos[0].portNo = 1024;
                }
                string userId = projectorSettings[i].User;
                string pjPassword = projectorSettings[i].NtPassword;
                string ntPassword = projectorSettings[i].PjPassword;
                string macAddress = "";

                // The first argument opens one output. IFmpOutputList[0] is then the only output
                // queried below.
                IIAFmpDevice fmpDevice = service.SetupFmpDevice(1, deviceInfos, userId, pjPassword, ntPassword);
                service.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", fmpDevice.IFmpOutputList[0], out macAddress);
                // A MAC is accepted only when it is exactly 12 characters long. Any other length,
                // including an empty reply, is cleared to "" and so never merges with another
                // output.
                if (macAddress.Length != 12)
                {
                    macAddress = "";
                }
                else
                {
                    string temp = macAddress;
                    macAddress = "";

                    // Splits the 12 characters into six pairs joined by dashes and upper-cases the
                    // result. For example, "a1b2c3d4e5f6" becomes "A1-B2-C3-D4-E5-F6".
                    for (int index = 0; index < 6; ++index)
                    {
                        if (index != 0)
                        {
                            macAddress += "-";
                        }

                        macAddress += temp.Substring(index * 2, 2);
                    }

                    macAddress = macAddress.ToUpper();
                }

                // Looks for an existing group with the same non-empty MAC, and nAdd counts the
                // position reached. An empty MAC matches nothing, so each output without a MAC
                // starts its own group.
                bool isAdd = false;
                int nAdd = 0;
                FmpDeviceInfo tempFmpDeviceInfos = new FmpDeviceInfo();
                foreach (FmpDeviceInfo devInfo in fmpDeviceInfos)
                {
                    if (!string.IsNullOrEmpty(macAddress) && devInfo.szMacAddress == macAddress)
                    {
                        tempFmpDeviceInfos = devInfo;
                        isAdd = true;
                        break;
                    }

                    nAdd++;
                }

                // A new group gets four empty slots and is appended. nAdd then points at it, so
                // the write-back below targets the right index.
                if (!isAdd)
                {
                    tempFmpDeviceInfos.szMacAddress = macAddress;
                    tempFmpDeviceInfos.devideInfoList = new VisualDeviceInfo[4];

                    fmpDeviceInfos.Add(tempFmpDeviceInfos);
                    nAdd = (fmpDeviceInfos.Count - 1);
                }


                // Fills the first slot whose IP is empty and stops. If all four slots already hold
                // an IP, this output is not recorded in the group.
                if (tempFmpDeviceInfos.devideInfoList != null)
                {
                    for (int j = 0; j < tempFmpDeviceInfos.devideInfoList.Length; j++)
                    {
                        if (string.IsNullOrEmpty(tempFmpDeviceInfos.devideInfoList[j].szIpAddress) == false)
                        {
                            continue;
                        }

                        string modelName = "";
                        string nickName = "";
                        // Model name and nickname are queried only for groups with a known MAC.
                        // Otherwise the slot keeps empty strings for both.
                        if (!string.IsNullOrEmpty(tempFmpDeviceInfos.szMacAddress))
                        {
                            service.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", fmpDevice.IFmpOutputList[0], out modelName);
                            service.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", fmpDevice.IFmpOutputList[0], out nickName);
                        }

                        tempFmpDeviceInfos.devideInfoList[j].szIpAddress = projectorSettings[i].ProjectorAddress;
                        tempFmpDeviceInfos.devideInfoList[j].portNo = deviceInfos[0].portNo;
                        tempFmpDeviceInfos.devideInfoList[j].szModelName = modelName;
                        tempFmpDeviceInfos.devideInfoList[j].szNickname = nickName;
                        // dwOutputNum counts filled slots. InitFmpList uses it as the output count
                        // and as the loop bound over slots.
                        tempFmpDeviceInfos.dwOutputNum += 1;
                        break;
                    }
                }

                // The updated entry is stored back at its index, so the MAC, slot data and count
                // reach the list whether the group was found or newly created.
                fmpDeviceInfos[nAdd] = tempFmpDeviceInfos;
                // The probe connection is released on every iteration. Only the collected address
                // data survives, and InitFmpList opens the real connection afterwards.
                service.ReleaseFmpDevice(fmpDevice);
            }

            return fmpDeviceInfos;
        }
        /// <summary>
        /// Inits the FMP list.
        /// </summary>
        private void InitFmpList()
        {
            // Expands every configured FMP into one settings entry per output address, all with
            // port 1024 and the FMP's single password, then lets ConnectDevices regroup the
            // outputs by MAC.
            List<ProjectorSettings> projectorSettings = new List<ProjectorSettings>();
            foreach (Constant.ASDFmp Fmp in Constant.UriConstant.ASDevices.Fmps)
            {
                foreach (string output in Fmp.Outputs)
                {
                    ProjectorSettings projectorSetting = new ProjectorSettings();
                    projectorSetting.ProjectorAddress = output;
                    projectorSetting.Port = 1024;
                    projectorSetting.User = Fmp.UserId;
                    projectorSetting.PjPassword = Fmp.Password;
                    projectorSetting.NtPassword = Fmp.Password;
                    projectorSettings.Add(projectorSetting);
                }
            }

            // FMP設定読み込み
            List<FmpDeviceInfo> fmpDeviceInfos = ConnectDevices(projectorSettings);
            for (int i = 0; i < fmpDeviceInfos.Count; i++)
            {
                string userId = "";
                string pass = "";
                string passNT = "";

                FmpDeviceInfo fmpDeviceInfo = fmpDeviceInfos[i];
                FmpObject rltInfo = new FmpObject();
                // The first slot's IP identifies the whole FMP. That address is used for the
                // existence check and for the credential lookup below.
                rltInfo.FmpInfo.IpAddress = fmpDeviceInfo.devideInfoList[0].szIpAddress;

                // The object is created with OutputNum 4. After creation it is replaced with the
                // counted dwOutputNum.
                rltInfo.OutputNum = 4;

                // IPが存在するかどうかを確認
                if (IsAlreadyExist(rltInfo.FmpInfo.IpAddress) == true)
                    continue;

                // 対応したID/PWを探す
                foreach (Constant.ASDFmp Fmp in Constant.UriConstant.ASDevices.Fmps)
                {
                    // Credentials come from the configured FMP whose first listed output equals
                    // this group's first IP. If none match, user and passwords stay empty strings.
                    if (Fmp.Outputs[0] == rltInfo.FmpInfo.IpAddress)
                    {
                        userId = Fmp.UserId;
                        pass = Fmp.Password;
                        passNT = Fmp.Password;
                        break;
                    }
                }

                // The factory result supplies FmpOutputs, whose entries are looked up by index
                // below. It must hold at least dwOutputNum ids.
                FmpObject syncObj = (FmpObject)IIAObjectFactory.Default.CreateObject(rltInfo);
                syncObj.FmpInfo.IpAddress = fmpDeviceInfo.devideInfoList[0].szIpAddress;

                syncObj.FmpInfo.ModelName = fmpDeviceInfo.devideInfoList[0].szModelName;
                syncObj.FmpInfo.SerialNo = fmpDeviceInfo.devideInfoList[0].szSerialNo;
                syncObj.FmpInfo.UserId = userId;
                syncObj.FmpInfo.Password = pass;
                syncObj.FmpInfo.MacAddress = fmpDeviceInfo.szMacAddress;
                syncObj.OutputNum = fmpDeviceInfo.dwOutputNum;

                FmpController fmpCtrl = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, syncObj.ObjId);

                // FMPのIPアドレス設定
                short nNum = (short)fmpDeviceInfo.dwOutputNum;
                VisualDeviceInfo[] deviceInfos = new VisualDeviceInfo[nNum];
                for (int j = 0; j < fmpDeviceInfo.dwOutputNum; j++)
                {
                    VisualDeviceInfo info = fmpDeviceInfo.devideInfoList[j];
                    deviceInfos[j].szIpAddress = info.szIpAddress;
                    deviceInfos[j].portNo = info.portNo;
                    deviceInfos[j].szModelName = info.szModelName;

                    FmpOutput fmpOutput = (FmpOutput)MasterDataManager.Default.GetObject(syncObj.FmpOutputs[j]);
                    fmpOutput.FmpInfo.IpAddress = info.szIpAddress;
                    fmpOutput.FmpInfo.ModelName = info.szModelName;
                    fmpOutput.FmpInfo.MacAddress = fmpDeviceInfo.szMacAddress;
                    fmpOutput.FmpInfo.SerialNo = info.szSerialNo;
                    fmpOutput.FmpInfo.UserId = userId;
                    fmpOutput.FmpInfo.Password = pass;
                    fmpOutput.FmpInfo.Port = (int)info.portNo;
                }

                // All outputs are set up in one call with the counted number and the matched
                // credentials. This must happen before GetFmpModelInfo, which queries each output
                // through this controller.
                fmpCtrl.SetupDevice(nNum, deviceInfos, userId, pass, passNT);

                for (int j = 0; j < fmpDeviceInfo.dwOutputNum; j++)
                {
                    FmpOutput fmpOutput = (FmpOutput)MasterDataManager.Default.GetObject(syncObj.FmpOutputs[j]);
                    IIAPjCmdValueSet model = new IIAPjCmdValueSet();
                    fmpCtrl.GetFmpModelInfo(j, ref model);
                    // The model value name sets the output resolution: FullHD is 1920x1080, WUXGA
                    // is 1920x1200, and 4KUHD or any other name is 3840x2160.
                    if (model.valueName.Equals("FullHD"))
                    {
                        fmpOutput.FmpInfo.ResolutionInfo.Width = 1920;
                        fmpOutput.FmpInfo.ResolutionInfo.Height = 1080;
                    }
                    else if (model.valueName.Equals("WUXGA"))
                    {
                        fmpOutput.FmpInfo.ResolutionInfo.Width = 1920;
                        fmpOutput.FmpInfo.ResolutionInfo.Height = 1200;
                    }
                    else if (model.valueName.Equals("4KUHD"))
                    {
                        fmpOutput.FmpInfo.ResolutionInfo.Width = 3840;
                        fmpOutput.FmpInfo.ResolutionInfo.Height = 2160;
                    }
                    else
                    {
                        fmpOutput.FmpInfo.ResolutionInfo.Width = 3840;
                        fmpOutput.FmpInfo.ResolutionInfo.Height = 2160;
                    }
                }
            }
        }

        /// <summary>
        /// コンテンツエリアリストを取得
        /// </summary>
        /// <returns></returns>
        [HttpGet("content-areas")]
        public async Task<IActionResult> GetContentArea()
        {
            // Lists every content area with the first-layer device id of each projector cell and
            // the camera id of each camera cell. An area is Ready only when no cell is empty;
            // otherwise it is Pending Setup.
            ResultModel<List<ContentAreaListViewModel>> result = new ResultModel<List<ContentAreaListViewModel>>();
            List<ContentAreaListViewModel> contentAreaLists = new List<ContentAreaListViewModel>();
            List<ContentsOutlineObject> contentsOutline = MasterDataManager.Default.ContentAreaList(false);
            int IsDisConnectCameraOrDisplayDevice;
            foreach (var item in contentsOutline)
            {
                // The flag is reset for each area, so one incomplete area does not mark the next.
                IsDisConnectCameraOrDisplayDevice = 0;
                ContentAreaListViewModel contentAreaList = new ContentAreaListViewModel();
                contentAreaList.id = item.ObjId;
                contentAreaList.name = item.ObjName;
                // Only the Projector type is named as such. Every other outline type is reported
                // as MediaProcessor.
                contentAreaList.type = item.ContentsOutlineTypes == ContentsOutlineTypes.Projector ? "Projector" : "MediaProcessor";
                foreach (PjLayout pjInfo in item.PjLayoutInfo.PjLayoutList)
                {

                    // Only stack layer 0 of each cell is checked and listed. A cell with no ids or
                    // an empty first id marks the area incomplete and adds nothing.
                    if (pjInfo.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjInfo.DevicseID[0]))
                    {
                        IsDisConnectCameraOrDisplayDevice = -1; //-1只要有未连线的设备无论摄影机或屏幕
                        continue;
                    }
                    contentAreaList.displayDevices.Add(pjInfo.DevicseID[0]);
                }

                foreach (CamLayout camInfo in item.CamLayoutInfo.CamLayoutList)
                {
                    // A camera cell with an empty id marks the area incomplete. Ids that are
                    // present are still listed.
                    if (string.IsNullOrEmpty(camInfo.CameraID))
                    {
                        IsDisConnectCameraOrDisplayDevice = -1;
                        continue;
                    }
                    contentAreaList.cameras.Add(camInfo.CameraID);
                }

                if (IsDisConnectCameraOrDisplayDevice == 0)
                {
                    contentAreaList.status = "Ready";
                }
                else
                {
                    contentAreaList.status = "Pending Setup";
                }



                contentAreaLists.Add(contentAreaList);

            }

            result.Data = contentAreaLists;

            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }
        /// <summary>
        /// コンテンツエリアを作成
        /// </summary>
        /// <returns></returns>
        [HttpPost("content-areas")]
        public async Task<IActionResult> CreateContentArea([FromBody] GenerateContentAreaViewModel request)
        {
            IIA.WebApi.DataModel.UserContextDataModel usrInfo = _userContextProxy.GetCurrentUser();
            ResultModel<ContentAreaDetailViewModel> result = await _geoService.CreateContentArea(request);
            return StatusCodeExtend((int)result.State, result.Message, result.Data);

        }
        /// <summary>
        ///  取得 contentArea by id
        /// </summary>
        /// <returns></returns>
        [HttpGet("content-areas/{contentAreaId}")]
        public async Task<IActionResult> GetContentAreaByContentId(string contentAreaId)
        {
            // Finds the content area with the given id and returns its layout configuration,
            // devices, cameras and readiness. When no area matches, Data is left unset and the
            // default result state is returned.
            ResultModel<ContentAreaDetailViewModel> result = new ResultModel<ContentAreaDetailViewModel>();
            int IsDisConnectCameraOrDisplayDevice;
            List<ContentsOutlineObject> contentsOutline = MasterDataManager.Default.ContentAreaList(false);
            foreach (var item in contentsOutline)
            {
                if (item.ObjId != contentAreaId)
                {
                    continue;
                }
                IsDisConnectCameraOrDisplayDevice = 0;
                ContentAreaDetailViewModel contentAreaList = new ContentAreaDetailViewModel();
                contentAreaList.id = item.ObjId;
                contentAreaList.name = item.ObjName;
                contentAreaList.type = item.ContentsOutlineTypes == ContentsOutlineTypes.Projector ? "Projector" : "MediaProcessor";
                contentAreaList.configuration.projectorLayout.unitHorizontal = item.PjLayoutInfo.PjLayoutNumH;
                contentAreaList.configuration.projectorLayout.unitVertical = item.PjLayoutInfo.PjLayoutNumV;
                contentAreaList.configuration.projectorLayout.stackLayer = item.PjLayoutInfo.PjLayoutNumS;

                // Maps the orientation enum to a display string. A value outside the four listed
                // modes leaves orientation unset.
                if (item.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
                {
                    contentAreaList.configuration.projectorLayout.orientation = "LandScape";
                }
                else if (item.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                {
                    contentAreaList.configuration.projectorLayout.orientation = "LandScape Flipped";
                }
                else if (item.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise)
                {
                    contentAreaList.configuration.projectorLayout.orientation = "Portrait Clockwise";
                }
                else if (item.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_CounterClockwise)
                {
                    contentAreaList.configuration.projectorLayout.orientation = "Portrait CounterClockwise";
                }
                // LayoutType 0 is Normal and 1 is 360 deg. Every other value is reported as 1by1.
                if (item.LayoutType == 0)
                {
                    contentAreaList.configuration.cameraLayout.layoutType = "Normal";
                }
                else if (item.LayoutType == 1)
                {
                    contentAreaList.configuration.cameraLayout.layoutType = "360 deg";
                }
                else
                {
                    contentAreaList.configuration.cameraLayout.layoutType = "1by1";
                }
                // Camera unit count is the grid product. For example, 2 columns by 3 rows gives 6.
                contentAreaList.configuration.cameraLayout.unitCount=item.CamLayoutInfo.CamLayoutNumH*item.CamLayoutInfo.CamLayoutNumV;
                
                if (item.IsHorizontalMode == true)
                {
                    contentAreaList.configuration.cameraLayout.arrangementDirection = "Horizontal";
                }
                else
                {
                    contentAreaList.configuration.cameraLayout.arrangementDirection = "Vertical";
                    
                }

                // Readiness follows the same rule as GetContentArea: an empty first device id or
                // camera id gives Pending Setup.
                foreach (PjLayout pjInfo in item.PjLayoutInfo.PjLayoutList)
                {
                    if (pjInfo.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjInfo.DevicseID[0]))
                    {
                        IsDisConnectCameraOrDisplayDevice = -1;
                        continue;
                    }
                    contentAreaList.displayDevices.Add(pjInfo.DevicseID[0]);
                }

                foreach (CamLayout camInfo in item.CamLayoutInfo.CamLayoutList)
                {
                    if (string.IsNullOrEmpty(camInfo.CameraID))
                    {
                        IsDisConnectCameraOrDisplayDevice = -1;
                        continue;
                    }
                    contentAreaList.cameras.Add(camInfo.CameraID);
                }


                if (IsDisConnectCameraOrDisplayDevice == 0)
                {
                    contentAreaList.status = "Ready";
                }
                else
                {
                    contentAreaList.status = "Pending Setup";
                }

                result.Data = contentAreaList;

                // Stops at the first matching id, so a duplicate id later in the list is never
                // reported.
                break;
            }
            return StatusCodeExtend((int)result.State, result.Message, result.Data);

        }

        /// <summary>
        /// ディスプレイ機器リストを取得
        /// </summary>
        /// <returns></returns>
        [HttpGet("display-devices")]
        public async Task<IActionResult> GetDisplayDevices()
        {
            ResultModel<List<DisplayDevicesViewModel>> result = new ResultModel<List<DisplayDevicesViewModel>>();
            List<DisplayDevicesViewModel> displayDevicesList = new List<DisplayDevicesViewModel>();
            // Discovery runs on every listing: configured projectors are registered and connected,
            // then FMP outputs are probed and registered, before anything is read back.
            InitProjectorList();
            InitFmpList();

            // Projectors without a registered controller are left out of the list entirely.
            // Connected means ConnectStatus is exactly 0.
            foreach (ProjectorObject result_item in MasterDataManager.Default.ProjectorList)
            {
                DisplayDevicesViewModel viewModel = new DisplayDevicesViewModel();
                viewModel.id = result_item.ObjId;
                viewModel.type = "Projector";
                viewModel.model = result_item.ProjectorInfo.ModelName;
                viewModel.ipAddress = result_item.ProjectorInfo.IpAddress;
                viewModel.port = (uint)result_item.ProjectorInfo.NTCtrlPort;
                ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, result_item.ObjId) as ProjectorController;
                if (controller != null)
                {
                    viewModel.status = controller.PjStatus.ConnectStatus == 0 ? "Connected" : "DisConnected";
                    displayDevicesList.Add(viewModel);

                }

            }

            // FMPs are listed whether or not a controller exists. Their output count comes from
            // OutputNum as set in InitFmpList.
            foreach (FmpObject result_item in MasterDataManager.Default.FmpObjectList(false))
            {
                DisplayDevicesViewModel viewModel = new DisplayDevicesViewModel();
                List<FmpOutPuts> fmpOutputList = new List<FmpOutPuts>();
                viewModel.id = result_item.ObjId;
                viewModel.type = "MediaProcessor";
                viewModel.model = result_item.FmpInfo.ModelName;
                viewModel.ipAddress = result_item.FmpInfo.IpAddress;
                viewModel.port = (uint)result_item.FmpInfo.Port;
                FmpController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, result_item.ObjId) as FmpController;
                viewModel.outputCount = (int)result_item.OutputNum;


                foreach (string item in result_item.FmpOutputs)
                {
                    viewModel.outputs.Add(item);
                    FmpOutPuts fmpOutputItem = new FmpOutPuts();
                    FmpOutput outputController = MasterDataManager.Default.GetObject(item) as FmpOutput;
                    if (outputController != null)
                    {
                        // Each listing replaces the output resolution set from model info in
                        // InitFmpList. A single-output FMP gets 3840x2160, and any other count
                        // gets 1920x1080.
                        outputController.FmpInfo.ResolutionInfo = new Resolution();
                        if (result_item.OutputNum == 1)
                        {
                            outputController.FmpInfo.ResolutionInfo.Width = 3840;
                            outputController.FmpInfo.ResolutionInfo.Height = 2160;
                        }
                        else
                        {
                            outputController.FmpInfo.ResolutionInfo.Width = 1920;
                            outputController.FmpInfo.ResolutionInfo.Height = 1080;
                        }
                        // The output's device and model names are rewritten from its object name
                        // and its parent FMP's model before being copied into the view model.
                        outputController.FmpInfo.DeviceName = outputController.ObjName;
                        outputController.FmpInfo.ModelName = result_item.FmpInfo.ModelName;
                        fmpOutputItem.id = outputController.ObjId;
                        fmpOutputItem.type = "MediaProcessor";
                        fmpOutputItem.model = outputController.FmpInfo.ModelName;
                        fmpOutputItem.ipAddress = outputController.FmpInfo.IpAddress;
                        fmpOutputItem.port = (uint)outputController.FmpInfo.Port;
                    }
                    // Every output id goes into outputs. Only outputs that have an IP address also
                    // appear in fmpOutPutList.
                    if (!string.IsNullOrEmpty(fmpOutputItem.ipAddress))
                    {
                        fmpOutputList.Add(fmpOutputItem);
                    }



                }
                viewModel.fmpOutPutList = fmpOutputList;
                displayDevicesList.Add(viewModel);

            }

            result.Data = displayDevicesList;

            return StatusCodeExtend<List<DisplayDevicesViewModel>>((int)result.State, result.Message, result.Data);
        }
        /// <summary>
        /// ディスプレイ機器連結
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/display-devices/projector")]

        public async Task<IActionResult> ConnectProjectorLayout(string contentAreaId, [FromBody] ProjectorDispDevicesViewModel request)
        {
            // Positions are 1-based, and cells are stored row by row, so the index is
            // (y-1)*PjLayoutNumH + (x-1). For example, with 3 columns, x=2 and y=2 gives index 4.
            // The stack layer z selects DevicseID[z-1].
            var UpdateContentAreas = MasterDataManager.Default.GetObject(contentAreaId) as ContentsOutlineObject ?? new ContentsOutlineObject();
            var x = request.layoutPosition.unitHorizontal;
            var y = request.layoutPosition.unitVertical;
            var z = request.layoutPosition.stackLayer; ;

            // Type "Projector" writes the primary id list. Any other type writes DevicseSubID at
            // the same cell and layer.
            if (request.type == "Projector")
            {
                UpdateContentAreas.PjLayoutInfo.PjLayoutList[(y - 1) * UpdateContentAreas.PjLayoutInfo.PjLayoutNumH + x - 1].DevicseID[z - 1] = request.displayDeviceId;
            }
            else
            {
                UpdateContentAreas.PjLayoutInfo.PjLayoutList[(y - 1) * UpdateContentAreas.PjLayoutInfo.PjLayoutNumH + x - 1].DevicseSubID[z - 1] = request.displayDeviceId;
            }
            // The response is the refreshed detail of the same area, so the client sees the new
            // readiness at once.
            return await GetContentAreaByContentId(contentAreaId);

        }
        /// <summary>
        /// ディスプレイ機器同時連結
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="requestList"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/display-devices/projectors")]

        public async Task<IActionResult> ConnectProjectorsLayout(string contentAreaId, [FromBody] List<ProjectorDispDevicesViewModel> requestList)
        {
            // Applies each request in order with the same index rule as ConnectProjectorLayout.
            // When two requests name the same cell and layer, the later one wins.
            var UpdateContentAreas = MasterDataManager.Default.GetObject(contentAreaId) as ContentsOutlineObject ?? new ContentsOutlineObject();

            foreach (var request in requestList)
            {
                var x = request.layoutPosition.unitHorizontal;
                var y = request.layoutPosition.unitVertical;
                var z = request.layoutPosition.stackLayer; ;
                if (request.type == "Projector")
                {
                    UpdateContentAreas.PjLayoutInfo.PjLayoutList[(y - 1) * UpdateContentAreas.PjLayoutInfo.PjLayoutNumH + x - 1].DevicseID[z - 1] = request.displayDeviceId;
                }
                else
                {
                    UpdateContentAreas.PjLayoutInfo.PjLayoutList[(y - 1) * UpdateContentAreas.PjLayoutInfo.PjLayoutNumH + x - 1].DevicseSubID[z - 1] = request.displayDeviceId;
                }
            }
            return await GetContentAreaByContentId(contentAreaId);

        }

        /// <summary>
        /// ディスプレイ機器（FMP）連結
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/display-devices/fmp")]
        public async Task<IActionResult> ConnectFMPLayout(string contentAreaId, [FromBody] MediaProcessorDispDevicesViewModel request)
        {
            var result = await _geoService.ConnectFMPLayout(contentAreaId, request);
            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }

        /// <summary>
        /// カメラリストを取得
        /// </summary>
        /// <returns></returns>
        [HttpGet("cameras")]
        public async Task<IActionResult> GetCameras()
        {
            ResultModel<List<CameraListvViewModel>> result = new ResultModel<List<CameraListvViewModel>>();
            List<CameraListvViewModel> cameraList = new List<CameraListvViewModel>();
            // Camera discovery runs before listing. Only cameras with a registered controller are
            // returned, and the connection type is always reported as Network.
            InitCameraList();

            foreach (CameraObject result_item in MasterDataManager.Default.CameraList)
            {
                CameraListvViewModel viewModel = new CameraListvViewModel();
                viewModel.id = result_item.ObjId;
                viewModel.model = "Network";
                viewModel.ipAddress = result_item.CameraInfo.IpAddress;
                CameraController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, result_item.ObjId) as CameraController;
                if (controller != null)
                {
                    // Connected means the controller's ConnectStatus is exactly 0.
                    viewModel.status = controller.CameraStatus.ConnectStatus == 0 ? "Connected" : "DisConnected";
                    cameraList.Add(viewModel);
                }
            }

            result.Data = cameraList;

            return StatusCodeExtend<List<CameraListvViewModel>>((int)result.State, result.Message, result.Data);
        }

        /// <summary>
        /// カメラ連結
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/cameras")]
        public async Task<IActionResult> ConnectCameraLayout(string contentAreaId, [FromBody] CameraDevicesViewModel request)
        {
            var result = await _geoService.ConnectCameraLayout(contentAreaId, request);
            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }

        /// <summary>
        /// 露出自動調整を作成
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/auto-adjustments/exposure")]
        public async Task<IActionResult> CreateAutoAdjustment(string contentAreaId, [FromBody] AutoAdjustmentViewModel data)
        {
            // The service receives PreProcess with ExposureAdjust as a callback, and the service
            // decides when to apply it to the area.
            var result = await _geoService.CreateAutoAdjustment(contentAreaId, data, contents => PreProcess(contents, OperationType.ExposureAdjust));
            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }

        /// <summary>
        /// 露出調整の状態を取得
        /// </summary>
        /// <returns></returns>
        [HttpGet("auto-adjustments/exposure/{taskId}")]
        public async Task<IActionResult> GetExposureTask(string taskId)
        {
            var result = await _geoService.GetExposureTask(taskId);
            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }

        /// <summary>
        /// 自動調整前にプロジェクターの設定を変更する
        /// </summary>
        /// <param name="contents">コンテンツエリア</param>
        /// <param name="operationType">操作種別</param>
        private void PreProcess(ContentsOutlineObject contents, OperationType operationType)
        {
            // For every device id in every cell and stack layer, the code records earlier picture
            // settings in ProjectManager's shared BeforeAutoAdjustProjectorSettings and then
            // neutralizes geometry, blending, masking and picture modes on that projector.
            // Projectors are handled in parallel tasks, and WaitAll blocks until all have
            // finished, so any task exception surfaces here as an AggregateException.
            List<Task> tasks = new List<Task>();
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    string deviceId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    Dictionary<string, IIAPjCmdValueSet> settings = null;
                    // The per-device dictionary lives across calls and is keyed by device id. It
                    // is created before the controller check, so an id without a controller still
                    // gets an empty entry.
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceId))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceId];
                    }
                    else
                    {
                        settings = new Dictionary<string, IIAPjCmdValueSet>();
                        ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.Add(deviceId, settings);
                    }

                    ProjectorObject baseObject = (ProjectorObject)MasterDataManager.Default.GetObject(deviceId);
                    ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);
                    if (controller == null)
                    {
                        continue;
                    }

                    // j is copied because a for-loop variable is shared by all closures. Without
                    // the copy, every task could see the final value of j instead of its own stack
                    // layer.
                    int stackIndex = j;
                    tasks.Add(Task.Run(() =>
                    {
                        // Geometry mode is sent with valueIdx 0. The first entry of each of the
                        // first three warp history lists is then given IsGeoEnable 0, so the
                        // stored model matches the command. Null or empty history slots are
                        // skipped.
                        IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                        value.valueIdx = 0;
                        controller.SetGeometoryMode(value);
                        for (int k = 0; k < 3; k++)
                        {
                            if (baseObject.AdjustInfo.WarpHistoryList[k] != null && baseObject.AdjustInfo.WarpHistoryList[k].AdjustDataList.Count > 0)
                            {
                                ((WarpAdjustData)baseObject.AdjustInfo.WarpHistoryList[k].AdjustDataList[0]).IsGeoEnable = 0;
                            }
                        }

                        value.valueIdx = 0;
                        // Edge blending is set with valueIdx 0, and the first stored edge-blending
                        // entry gets ControlMode 0 to match.
                        controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", value);
                        if (baseObject.AdjustInfo.PjEbHistory != null && baseObject.AdjustInfo.PjEbHistory.PjadjustDataList.Count > 0)
                        {
                            ((PjEdgeBlendingAdjustData)baseObject.AdjustInfo.PjEbHistory.PjadjustDataList[0]).EbSetting.ControlMode = 0;
                        }

                        value.valueIdx = 0;
                        // Custom masking is set with valueIdx 0, and the first mask entry of each
                        // of the first three mask histories is disabled to match.
                        controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", value);
                        for (int k = 0; k < 3; k++)
                        {
                            if (baseObject.AdjustInfo.MaskBmpHistoryList[k] != null && baseObject.AdjustInfo.MaskBmpHistoryList[k].AdjustDataList.Count > 0)
                            {
                                ((MaskAdjustData)baseObject.AdjustInfo.MaskBmpHistoryList[k].AdjustDataList[0]).MaskSetting.Enable = false;
                            }
                        }

                        controller.SetProjectorQPD(1);

                        // The MinorId read at registration picks an aspect label. The listed ids
                        // map to 4:3, 17:9 or 16:9, and every other id keeps 16:10.
                        string aspect = "16:10";
                        if (baseObject.ProjectorInfo.MinorId == 34 || baseObject.ProjectorInfo.MinorId == 22)
                        {
                            aspect = "4:3";
                        }
                        else if (baseObject.ProjectorInfo.MinorId == 41 || baseObject.ProjectorInfo.MinorId == 29)
                        {
                            aspect = "17:9";
                        }
                        else if (baseObject.ProjectorInfo.MinorId == 36 || baseObject.ProjectorInfo.MinorId == 24 || baseObject.ProjectorInfo.MinorId == 48 || baseObject.ProjectorInfo.MinorId == 30)
                        {
                            aspect = "16:9";
                        }

                        // The first screen setting whose trimmed name contains the aspect label is
                        // applied. A null or empty list, or no match, leaves the screen setting
                        // unchanged.
                        List<KeyValuePair<string, int>> screenSettings = controller.GetScreenSettingListCmd();
                        if (screenSettings != null && screenSettings.Count > 0)
                        {
                            foreach (KeyValuePair<string, int> screenSetting in screenSettings)
                            {
                                if (screenSetting.Key.Trim().Contains(aspect))
                                {
                                    value = new IIAPjCmdValueSet { valueIdx = screenSetting.Value, valueName = screenSetting.Key };
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "SCREEN SETTING", "SCREEN SETTING", value);
                                    break;
                                }
                            }
                        }

                        // The current colour matching value is saved under "ColorMatching",
                        // replacing any earlier entry, before the mode is set to 0. Nothing is
                        // saved or changed when the read fails.
                        IIAPjCmdValueSet? colorMatching = controller.GetColorMatchingMode();
                        if (colorMatching.HasValue)
                        {
                            if (settings.ContainsKey("ColorMatching"))
                            {
                                settings["ColorMatching"] = colorMatching.Value;
                            }
                            else
                            {
                                settings.Add("ColorMatching", colorMatching.Value);
                            }
                            controller.SetColorMatchingMode(0);
                        }

                        // The colour temperature is saved with its numeric Value turned into
                        // valueName. The index of the DEFAULT entry is then applied; FindIndex
                        // gives -1 when no entry has that name.
                        IIAPjCmdValueSetOther? colorTemperature = controller.GetColorTemperatureMode();
                        if (colorTemperature.HasValue)
                        {
                            IIAPjCmdValueSet temperatureValue = new IIAPjCmdValueSet();
                            temperatureValue.valueIdx = colorTemperature.Value.valueIdx;
                            temperatureValue.valueName = colorTemperature.Value.Value.ToString();
                            if (settings.ContainsKey("ColorTemperature"))
                            {
                                settings["ColorTemperature"] = temperatureValue;
                            }
                            else
                            {
                                settings.Add("ColorTemperature", temperatureValue);
                            }
                            int defaultIndex = controller.GetColorTemperatureList().FindIndex(n => n.valueName == "DEFAULT");
                            controller.SetColorTemperatureMode(defaultIndex);
                        }

                        // Dynamic contrast is saved and set to 0 only on devices that report NX
                        // support and return a readable value.
                        if (controller.IsSupportDeviceType_NX())
                        {
                            IIAPjCmdValueSet? dynamicContrast = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX");
                            if (dynamicContrast.HasValue)
                            {
                                if (settings.ContainsKey("DynamicContrastNX"))
                                {
                                    settings["DynamicContrastNX"] = dynamicContrast.Value;
                                }
                                else
                                {
                                    settings.Add("DynamicContrastNX", dynamicContrast.Value);
                                }
                                value.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", value);
                            }
                        }

                        // The last step depends on the operation. MoveToStartPosition and
                        // StartAutoAdjust both call SetShutter(false). ExposureAdjust shows the
                        // White test pattern on stack layer 0 of each cell and calls
                        // SetShutter(true) on every other layer.
                        if (operationType == OperationType.MoveToStartPosition)
                        {
                            controller.SetShutter(false);
                        }
                        else if (operationType == OperationType.ExposureAdjust)
                        {
                            if (stackIndex == 0)
                            {
                                controller.SetTestPattern("White");
                            }
                            else
                            {
                                controller.SetShutter(true);
                            }
                        }
                        else if (operationType == OperationType.StartAutoAdjust)
                        {
                            controller.SetShutter(false);
                        }
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// 自動ズーム・シフト調整を実行
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/auto-adjustments/auto-zoom-shift")]
        public async Task<IActionResult> AutoZoomShift(string contentAreaId, [FromBody] AutoZoomShiftDto data)
        {
            // Runs auto zoom/shift inside the request. It registers a task under the content area
            // id, neutralizes the projectors, runs the measurement, and turns each projector's
            // packed error flag and scores into a result row. If the id names no content area, no
            // task is created and 200 is returned.
            int status = StatusCodes.Status200OK;
            var contents = MasterDataManager.Default.GetObject(contentAreaId) as ContentsOutlineObject;
            if (contents != null)
            {
                // The status route reads this task and the per-projector results kept on it.
                var vssTask = new Constant.VssTask { TaskType = Constant.VssTaskType.AutoZoomShift, TaskId = contentAreaId, Status = Constant.VssTaskStatus.Start };
                // The task starts as Start under the content area id, so GetAutoZoomShift polls
                // with that same id.
                Constant.APIManager.AddTask(vssTask);
                var autoGeo = new AutoGeoEdgeblendingController();
                IIAAutoScreenProject screenProject = autoGeo.CreateIIAAutoScreenProjectColorMatching(contents);
                // One result slot is allocated for each device id across all cells and stack
                // layers. For example, a 2x1 grid with two layers gives 4 slots, read below in the
                // same order: cell by cell, then layer by layer.
                RmiaAutoZoomShiftInfo[] zoomShiftInfos = new RmiaAutoZoomShiftInfo[contents.PjLayoutInfo.PjLayoutList.SelectMany(n => n.DevicseID).Count()];
                int resultCount = 0;
                // Points must hold four entries in the order top-left, top-right, bottom-left,
                // bottom-right. Each coordinate is truncated to an int, so 10.9 becomes 10.
                int topLeftX = (int)data.Points[0].X;
                int topLeftY = (int)data.Points[0].Y;
                int topRightX = (int)data.Points[1].X;
                int topRightY = (int)data.Points[1].Y;
                int bottomLeftX = (int)data.Points[2].X;
                int bottomLeftY = (int)data.Points[2].Y;
                int bottomRightX = (int)data.Points[3].X;
                int bottomRightY = (int)data.Points[3].Y;

                // Projectors are brought into the StartAutoAdjust state before measuring. This
                // call blocks until every projector task has finished.
                PreProcess(contents, OperationType.StartAutoAdjust);

                // The work folder is the workspace joined to the content area id with a literal
                // backslash, and it is created if missing before the run.
                string workFolder = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
                int camNumH = contents.CamLayoutInfo.CamLayoutNumH;
                int camNumV = contents.CamLayoutInfo.CamLayoutNumV;

                RmiaAutoZoomShiftParam param = new RmiaAutoZoomShiftParam();
                // The input corners are attached to the corners of the camera grid. Note the order
                // here: top-left, top-right, bottom-right, bottom-left. For example, with 3 by 2
                // cameras, bottom-right uses IVerIdx 1 and IHorIdx 2.
                param.PointAutoZoomShift = new PointAZS[]
                {
                    new PointAZS { IVerIdx = 0, IHorIdx = 0, FXPoint = topLeftX, FYPoint = topLeftY },
                    new PointAZS { IVerIdx = 0, IHorIdx = camNumH - 1, FXPoint = topRightX, FYPoint = topRightY },
                    new PointAZS { IVerIdx = camNumV - 1, IHorIdx = camNumH - 1, FXPoint = bottomRightX, FYPoint = bottomRightY },
                    new PointAZS { IVerIdx = camNumV - 1, IHorIdx = 0, FXPoint = bottomLeftX, FYPoint = bottomLeftY }
                };
                // The accuracy bounds and bandwidth values are fixed for every call. The request
                // supplies only the corner points.
                param.Zoom_accuracy_min = 6;
                param.Zoom_accuracy_max = 10;
                param.Hshift_accuracy_min = 3;
                param.Hshift_accuracy_max = 5;
                param.Vshift_accuracy_min = 3;
                param.Vshift_accuracy_max = 5;
                param.BwHorizontal = 10;
                param.BwVertical = 0;
                param.ZoomMode = 0;
                param.WorkFolderPath = workFolder;

                if (!Directory.Exists(workFolder))
                {
                    Directory.CreateDirectory(workFolder);
                }

                autoGeo.AutoZoomShiftExecute(param, screenProject, zoomShiftInfos, ref resultCount);

                int errorDetail = 0;
                ObservableCollection<AZSAutoLensAdjustResult> adjustResults = new ObservableCollection<AZSAutoLensAdjustResult>();
                int infoIndex = 0;
                for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                    {
                        string deviceId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                        ProjectorObject projector = (ProjectorObject)MasterDataManager.Default.GetObject(deviceId);
                        AZSAutoLensAdjustResult adjustResult = new AZSAutoLensAdjustResult();
                        RmiaAutoZoomShiftInfo info = zoomShiftInfos[infoIndex];
                        // ErrorFlag packs two 16-bit fields: the low half is the error code and
                        // the high half the subcode. Shift binds tighter than AND, so 0x00020001
                        // gives code 1 and subcode 2.
                        int errorCode = info.ErrorFlag & 0xFFFF;
                        int errorSubCode = info.ErrorFlag >> 16 & 0xFFFF;
                        adjustResult.Result = errorCode;
                        // Code 1 records its subcode in errorDetail. Codes 0 and 1 both carry
                        // scores; any other code leaves Zoom and Shift empty.
                        if (errorCode == 1)
                        {
                            errorDetail = errorSubCode;
                        }
                        adjustResult.Device = projector.ObjName;
                        if (errorCode == 0 || errorCode == 1)
                        {
                            // Each score is divided by 1000, and the percent format multiplies by
                            // 100 with an explicit sign. For example, 125 gives "+12.5%", -40
                            // gives "-4.0%", and 0 gives "0.0%".
                            adjustResult.Zoom = (info.ZoomScoreValueAZS / CONVERTLONGDOUBLE).ToString("+0.0%;-0.0%;0.0%");
                            adjustResult.ShiftH = (info.HShiftScoreValueAZS / CONVERTLONGDOUBLE).ToString("+0.0%;-0.0%;0.0%");
                            adjustResult.ShiftV = (info.VShiftScoreValueAZS / CONVERTLONGDOUBLE).ToString("+0.0%;-0.0%;0.0%");
                        }
                        adjustResults.Add(adjustResult);
                        infoIndex++;
                    }

                    // The test runs after each cell. Once any non-zero subcode has been recorded,
                    // the status becomes 400.
                    if (errorDetail != 0)
                    {
                        status = StatusCodes.Status400BadRequest;
                    }
                }
                // Results are stored on the shared task, and its status becomes Success only when
                // the status stayed 200. The HTTP reply carries only the status code.
                vssTask.Results = adjustResults.ToList();
                vssTask.Status = status == StatusCodes.Status200OK ? Constant.VssTaskStatus.Success : Constant.VssTaskStatus.Fail;
            }

            return StatusCodeExtend(status, "");
        }

        /// <summary>
        /// 自動ズーム・シフト調整の状態を取得
        /// </summary>
        /// <returns></returns>
        [HttpGet("auto-adjustments/auto-zoom-shift/{taskId}")]
        public async Task<IActionResult> GetAutoZoomShift(string taskId)
        {
            // No task for the id gives a 500. Otherwise, Success is reported as Completed, Start
            // as InProgress and every other status as Error, with the stored results or an empty
            // list.
            Constant.VssTask vssTask = Constant.APIManager.GetTask(taskId, Constant.VssTaskType.AutoZoomShift);
            if (vssTask == null)
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, "");
            }
            string taskStatus = vssTask.Status == Constant.VssTaskStatus.Success ? "Completed"
                : vssTask.Status == Constant.VssTaskStatus.Start ? "InProgress" : "Error";
            return StatusCodeExtend(StatusCodes.Status200OK, taskStatus, vssTask.Results as List<AZSAutoLensAdjustResult> ?? new List<AZSAutoLensAdjustResult>());
        }

        /// <summary>
        /// 特徴点検出を実行
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/auto-adjustments/feature-detection")]
        public async Task<IActionResult> CreateFeatureDetection(string contentAreaId, [FromBody] CameraDetectionConfig data)
        {
            // The work runs on a background task that is not awaited, and the route returns 200 at
            // once whether or not a run was started. The client then polls GetFeatureDetection
            // with the content area id.
            Task.Run(async () =>
            {
                int status = StatusCodes.Status200OK;
                Constant.VssTask tempVssTask = Constant.APIManager.GetTask(contentAreaId, Constant.VssTaskType.FeatureDetection);

                // A new run starts only when there is no task or the earlier one ended in Fail or
                // Success. A run still marked Start is left alone, and so is any other status,
                // such as UnauthorizedFail.
                if ((tempVssTask == null) || (tempVssTask.Status != Constant.VssTaskStatus.Start))
                {
                    if ((tempVssTask == null) || ((tempVssTask != null) && ((tempVssTask.Status == Constant.VssTaskStatus.Fail) || (tempVssTask.Status == Constant.VssTaskStatus.Success))))
                    {
                        Constant.VssTask vssTask = new Constant.VssTask
                        {
                            TaskType = Constant.VssTaskType.FeatureDetection,
                            TaskId = contentAreaId,
                            Status = Constant.VssTaskStatus.Start,
                        };
                        // The task is registered as Start before any work, so polling reports
                        // InProgress while detection runs.
                        Constant.APIManager.AddTask(vssTask);

                        try
                        {
                            var contents = MasterDataManager.Default.GetObject(contentAreaId) as ContentsOutlineObject;
                            if (contents != null)
                            {
                                // A DetectionPattern of "Color" selects 0. Any other value,
                                // including null, selects 1.
                                int detectionPattern = 1;
                                if (data.DetectionPattern == "Color")
                                {
                                    detectionPattern = 0;
                                }

                                var autoGeo = new AutoGeoEdgeblendingController();
                                AutoAdjustHelp autoAdjustHelp = new AutoAdjustHelp();
                                // The controller running this detection is attached to the task
                                // record.
                                vssTask.Controller = autoGeo;
                                // A non-zero return from the full detection marks the run 400. A
                                // zero return goes on to the per-cell check below.
                                if (autoAdjustHelp.ALLAutoAdjustExecute(contents, detectionPattern, false, autoGeo, null, null) != 0)
                                {
                                    status = StatusCodes.Status400BadRequest;
                                }
                                else
                                {
                                    // Detection results are built for each projector cell. Any
                                    // camera area in any cell whose Progress is below 30 marks the
                                    // run 400.
                                    List<ObservableCollection<AutoAdjustPageContentModel>> detectResults = new List<ObservableCollection<AutoAdjustPageContentModel>>();
                                    for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                                    {
                                        ObservableCollection<AutoAdjustPageContentModel> pageContents = new ObservableCollection<AutoAdjustPageContentModel>();
                                        detectResults.Add(autoAdjustHelp.FMPShowDetectGridResult(i, pageContents, contents, null, false, -1));
                                    }

                                    foreach (ObservableCollection<AutoAdjustPageContentModel> detectResult in detectResults)
                                    {
                                        if (detectResult.Any(mm => mm.CameraInfoAreas.Any(kk => kk.Progress < 30)))
                                        {
                                            status = StatusCodes.Status400BadRequest;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                status = StatusCodes.Status400BadRequest;
                            }
                        }
                        catch
                        {
                            status = StatusCodes.Status500InternalServerError;
                        }

                        // Both 400 and 500 finish the task as Fail. Only an untouched 200 gives
                        // Success.
                        vssTask.Status = (status == StatusCodes.Status500InternalServerError || status == StatusCodes.Status400BadRequest)
                            ? Constant.VssTaskStatus.Fail
                            : Constant.VssTaskStatus.Success;
                    }
                }
            });

            return StatusCodeExtend(StatusCodes.Status200OK, "");
        }

        /// <summary>
        /// 特徴点検出の状態を取得
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        [HttpGet("auto-adjustments/feature-detection/{taskId}")]
        public async Task<IActionResult> GetFeatureDetection(string taskId)
        {
            // No task gives a 500, and a task whose content area is gone gives a 400. Detection
            // rates are recomputed from the area only after the task has finished.
            ResultModel<FeatureDetectionTaskResult> result = new ResultModel<FeatureDetectionTaskResult>();
            Constant.VssTask tempVssTask = Constant.APIManager.GetTask(taskId, Constant.VssTaskType.FeatureDetection);
            if (tempVssTask == null)
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, "");
            }

            var contents = MasterDataManager.Default.GetObject(taskId) as ContentsOutlineObject;
            AutoAdjustHelp autoAdjustHelp = new AutoAdjustHelp();
            if (contents != null)
            {
                FeatureDetectionTaskResult taskResult = new FeatureDetectionTaskResult();
                if (tempVssTask.Status == Constant.VssTaskStatus.Success || tempVssTask.Status == Constant.VssTaskStatus.Fail)
                {
                    List<DetectionRate> detectionRates = new List<DetectionRate>();
                    for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        ObservableCollection<AutoAdjustPageContentModel> pageContents = new ObservableCollection<AutoAdjustPageContentModel>();
                        foreach (AutoAdjustPageContentModel pageContent in autoAdjustHelp.FMPShowDetectGridResult(i, pageContents, contents, null, false, -1))
                        {
                            foreach (LorviZa.ViewModels.Camera.CameraInfoArea cameraInfoArea in pageContent.CameraInfoAreas)
                            {
                                // Each camera area of each page yields one rate. Its CameraName is
                                // taken from the page's Time value.
                                detectionRates.Add(new DetectionRate { CameraName = pageContent.Time, Progress = cameraInfoArea.Progress });
                            }
                        }
                    }
                    taskResult.DetectionRate = detectionRates;
                }

                taskResult.TaskId = taskId;
                // Success gives Completed with reliability Good, and Fail gives Error with
                // reliability Error. Any other status is InProgress, and reliability is left
                // unset.
                if (tempVssTask.Status == Constant.VssTaskStatus.Success)
                {
                    taskResult.Status = "Completed";
                    taskResult.Reliability = "Good";
                }
                else if (tempVssTask.Status == Constant.VssTaskStatus.Fail)
                {
                    taskResult.Status = "Error";
                    taskResult.Reliability = "Error";
                }
                else
                {
                    taskResult.Status = "InProgress";
                }

                result.Data = taskResult;
                return StatusCodeExtend((int)result.State, result.Message, result.Data);
            }

            return StatusCodeExtend(StatusCodes.Status400BadRequest, "");
        }

        /// <summary>
        /// Same mapping as the inline detail view: LayoutType 0 is Normal, 1 is 360 deg, and
        /// anything else is 1by1.
        /// </summary>
        private string GetCamLayoutType(ContentsOutlineObject contentArea)
        {
            string camLayoutType = "";
            if (contentArea.LayoutType == 0)
            {
                camLayoutType = "Normal";
            }
            else if (contentArea.LayoutType == 1)
            {
                camLayoutType = "360 deg";
            }
            else
            {
                camLayoutType = "1by1";
            }
            return camLayoutType;
        }

        /// <summary>
        /// Maps the four orientation modes to their display strings. Any other value returns an
        /// empty string.
        /// </summary>
        private string GetOrientation(ContentsOutlineObject contentArea)
        {
            string orientation = "";
            if (contentArea.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
            {
                orientation = "LandScape";
            }
            else if (contentArea.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
            {
                orientation = "LandScape Flipped";
            }
            else if (contentArea.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise)
            {
                orientation = "Portrait Clockwise";
            }
            else if (contentArea.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_CounterClockwise)
            {
                orientation = "Portrait CounterClockwise";
            }
            return orientation;
        }

        private async Task<ResultModel> SaveContentAreas(ContentsOutlineObject contentArea, string orientation, string camLayoutType, string arrangementDirection, IIA.WebApi.DataModel.UserContextDataModel userInfo, int projectId)
        {
            // Deletes the stored content area for this project first and creates the new record
            // only when the delete reports Deleted. Otherwise the delete's result is returned
            // unchanged, so the chain in SaveAdjustResult2DB sees that state.
            var result = await _helper.DeleteToDB($"{Constant.UriConstant.GeoContentAreaUrl}/" +
                $"{contentArea.ObjId}?projectId={projectId}", userInfo);
            if (result.State == Constant.CustomizedStatusCode.Deleted)
            {
                // Here only the FMP outline type maps to MediaProcessor and everything else to
                // Projector. This is the reverse test of the listing routes, which treat
                // everything other than Projector as MediaProcessor.
                var contetnAreasInforArray = new DataModel.GEODataModel.ContentAreasDataModel
                {
                    contentAreaId = contentArea.ObjId,
                    contentAreaName = contentArea.ObjName,
                    contentAreaType = contentArea.ContentsOutlineTypes == ContentsOutlineTypes.FMP ? "MediaProcessor" : "Projector",
                    pjLayoutUnitHorizontal = contentArea.PjLayoutInfo.PjLayoutNumH,
                    pjLayoutUnitVertical = contentArea.PjLayoutInfo.PjLayoutNumV,
                    pjLayoutStackLayer = contentArea.PjLayoutInfo.PjLayoutNumS,
                    pjLayoutOrientation = orientation,
                    cameraLayoutType = camLayoutType,
                    cameraLayoutUnitCount = contentArea.CamLayoutInfo.CamNum,
                    cameraLayoutArrangementDirection = arrangementDirection,
                    lastAdjustedAt = DateTime.Now,
                    insertUserId = "VSS",
                    projectId = projectId
                };
                var contetnAreasInfo = _helper.JsonConvertSerializeObject(contetnAreasInforArray);
                result = await _helper.CreateToDB(Constant.UriConstant.GeoContentAreaUrl ?? "", contetnAreasInfo, userInfo);
            }
            return result;
        }

        private async Task<ResultModel> SaveDisplayDevices(ContentsOutlineObject contentArea, IIA.WebApi.DataModel.UserContextDataModel userInfo, int projectId)
        {
            var result = await _helper.DeleteToDB($"{Constant.UriConstant.GeoDisplayDevicesUrl}/" +
                $"{contentArea.ObjId}?projectId={projectId}", userInfo);
            // Rows are rewritten only after a successful delete. Each cell's first device id is
            // read as an FmpOutput; an id of another type yields an empty FmpOutput, so model,
            // address and credentials are blank.
            if (result.State == Constant.CustomizedStatusCode.Deleted)
            {
                var displayDevicesInfoArray = new List<DataModel.GEODataModel.DisplayDeviceDataModel>();
                foreach (var pjLayoutItem in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    var displayDeviceId = pjLayoutItem.DevicseID[0];
                    var fmpOutput = MasterDataManager.Default.GetObject(displayDeviceId) as FmpOutput ?? new FmpOutput();
                    displayDevicesInfoArray.Add(new DataModel.GEODataModel.DisplayDeviceDataModel
                    {
                        contentAreaId = contentArea.ObjId,
                        displayDeviceId = displayDeviceId,
                        displayDeviceType = "MediaProcessor",
                        displayDeviceModel = fmpOutput.FmpInfo.ModelName,
                        ipAddress = fmpOutput.FmpInfo.IpAddress,
                        port = fmpOutput.FmpInfo.Port.ToString(),
                        outputCount = 1,
                        layoutPositionUnitHorizontal = contentArea.PjLayoutInfo.PjLayoutList.IndexOf(pjLayoutItem),
                        layoutPositionUnitVertical = 1,
                        layoutPositionStackLayer = 1,
                        userName = fmpOutput.FmpInfo.UserId,
                        password = fmpOutput.FmpInfo.Password,
                        insertUserId = "VSS",
                        projectId = projectId
                    });
                }
                var requestUrl = Constant.UriConstant.GeoDisplayDevicesUrl ?? "";
                var displayDevicesInfo = Newtonsoft.Json.JsonConvert.SerializeObject(displayDevicesInfoArray);
                result = await _helper.CreateToDB(requestUrl, displayDevicesInfo, userInfo);
            }
            return result;
        }

        private async Task<ResultModel> SaveCameras(ContentsOutlineObject contentArea, IIA.WebApi.DataModel.UserContextDataModel userInfo, int projectId, string camLayoutType, string arrangementDirection)
        {
            // Deletes, then recreates one row per camera cell. An id that is not a camera gets a
            // blank CameraObject, so model and IP are empty.
            var result = await _helper.DeleteToDB($"{Constant.UriConstant.GeoCamerasUrl}/" +
                $"{contentArea.ObjId}?projectId={projectId}", userInfo);
            if (result.State == Constant.CustomizedStatusCode.Deleted)
            {
                var camerasInfoArray = new List<DataModel.GEODataModel.CameraDataModel>();
                foreach (var camLayoutItem in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    var cameraId = camLayoutItem.CameraID;
                    var camera = MasterDataManager.Default.GetObject(cameraId) as CameraObject ?? new CameraObject();
                    camerasInfoArray.Add(new DataModel.GEODataModel.CameraDataModel
                    {
                        contentAreaId = contentArea.ObjId,
                        cameraId = cameraId,
                        cameraModelName = camera.CameraInfo.ModelName,
                        connectionType = "Network",
                        ipAddress = camera.CameraInfo.IpAddress,
                        layoutType = camLayoutType,
                        unitCount = contentArea.CamLayoutInfo.CamLayoutList.IndexOf(camLayoutItem),
                        arrangementDirection = arrangementDirection,
                        insertUserId = "VSS",
                        projectId = projectId
                    });
                }
                var requestUrl = Constant.UriConstant.GeoCamerasUrl ?? "";
                var camerasInfo = Newtonsoft.Json.JsonConvert.SerializeObject(camerasInfoArray);
                result = await _helper.CreateToDB(requestUrl, camerasInfo, userInfo);
            }
            return result;
        }

        private async Task<ResultModel> SaveCursor(ContentsOutlineObject contentArea, IIA.WebApi.DataModel.UserContextDataModel userInfo, int projectId)
        {
            // Deletes, then recreates one row per outline point. The point's list index becomes
            // cursorId as a string, for example "0", "1" and so on, alongside its centre
            // coordinates.
            var result = await _helper.DeleteToDB($"{Constant.UriConstant.GeoCursorCoordinatesUrl}/" +
                $"{contentArea.ObjId}?projectId={projectId}", userInfo);
            if (result.State == Constant.CustomizedStatusCode.Deleted)
            {
                var cursorCoordinates = new List<DataModel.GEODataModel.CursorCoordinatesDataModel>();
                foreach (var contentsOutlinePoint in contentArea.ContetnsOutlinePointList)
                {
                    cursorCoordinates.Add(new DataModel.GEODataModel.CursorCoordinatesDataModel
                    {
                        contentAreaId = contentArea.ObjId,
                        cursorId = contentArea.ContetnsOutlinePointList.IndexOf(contentsOutlinePoint) + "",
                        cursorX = contentsOutlinePoint.ConfigInfo.Center.X,
                        cursorY = contentsOutlinePoint.ConfigInfo.Center.Y,
                        insertUserId = "VSS",
                        projectId = projectId
                    });
                }
                var requestUrl = Constant.UriConstant.GeoCursorCoordinatesUrl ?? "";
                var cursorCoordinatesInfo = Newtonsoft.Json.JsonConvert.SerializeObject(cursorCoordinates);
                result = await _helper.CreateToDB(requestUrl, cursorCoordinatesInfo, userInfo);
            }

            return result;
        }

        private async Task<ResultModel> SaveAutoAdjustments(ContentsOutlineObject contentArea, ViewModel.AdjustmentViewModel request, IIA.WebApi.DataModel.UserContextDataModel userInfo, int projectId)
        {
            // Copies the cursor, overlap and margin settings from the run request into one record
            // with targetCamera "ALL". It is sent as an update with no prior delete.
            var autoAdjustments = new DataModel.GEODataModel.AutoAdjustmentsDataModel
            {
                contentAreaId = contentArea.ObjId,
                coordinateSystem = request.Adjustments.GeometryBlending.CursorSetting.CoordinateSystem,
                targetCamera = "ALL",
                screenType = request.Adjustments.GeometryBlending.CursorSetting.ScreenType,
                overlapHorizontalPercentage = request.Adjustments.GeometryBlending.OverlapSetting.Horizontal.Percentage,
                overlapVerticalPercentage = request.Adjustments.GeometryBlending.OverlapSetting.Vertical.Percentage,
                marginUnit = request.Adjustments.GeometryBlending.MarginSetting.Unit,
                marginTop = request.Adjustments.GeometryBlending.MarginSetting.Top,
                marginBottom = request.Adjustments.GeometryBlending.MarginSetting.Bottom,
                marginLeft = request.Adjustments.GeometryBlending.MarginSetting.Left,
                marginRight = request.Adjustments.GeometryBlending.MarginSetting.Right,
                marginAutoMasking = request.Adjustments.GeometryBlending.MarginSetting.AutoMasking,
                insertUserId = "VSS",
                projectId = projectId
            };
            var requestUrl = $"{Constant.UriConstant.GeoContentAreaUrl}/{contentArea.ObjId}/auto-adjustments";
            var autoAdjustmentsInfo = _helper.JsonConvertSerializeObject(autoAdjustments);
            return await _helper.UpdateToDB(requestUrl, autoAdjustmentsInfo, userInfo);
        }

        /// <summary>
        /// Persists a finished run in a fixed order: project, content area, display devices,
        /// cameras, cursors, auto-adjust settings. Each step runs only while the previous state is
        /// neither Unauthorized nor InternalServerError. The result maps to 401, 500 or 200, and a
        /// project failure takes precedence.
        /// </summary>
        private async Task<int> SaveAdjustResult2DB(ContentsOutlineObject contentArea, ViewModel.AdjustmentViewModel request, IIA.WebApi.DataModel.UserContextDataModel userInfo, int projectId)
        {
            int status = StatusCodes.Status200OK; // 成功
            var contentAreaId = contentArea.ObjId;
            var orientation = GetOrientation(contentArea);
            var camLayoutType = GetCamLayoutType(contentArea);
            var arrangementDirection = contentArea.IsHorizontalMode ? "Horizontal" : "Vertical";

            ResultModel result = new ResultModel();
            // The chain starts as Unauthorized, so that if the project step fails, every later
            // guard fails too and nothing is written.
            result.State = Constant.CustomizedStatusCode.Unauthorized;// 假定没有权限

            ResultModel<IIA.WebApi.DataModel.ProjectDataModel> projctResult;
            // A projectId of 0 is treated as Unauthorized without calling the project service. The
            // run then ends with 401 and nothing is saved.
            if (projectId == 0)
            {
                projctResult = new ResultModel<IIA.WebApi.DataModel.ProjectDataModel>();
                projctResult.State = Constant.CustomizedStatusCode.Unauthorized;
            }
            else
            {
                projctResult = await _project.UpdateProject(projectId,
                    new IIA.WebApi.DataModel.UpdateProjectAreaIdDataModel { content_area_id = contentAreaId }, userInfo);
            }

            // Only Unauthorized and InternalServerError stop the chain. Any other non-success
            // state returned by a step lets the next step run.
            if (projctResult.State != Constant.CustomizedStatusCode.Unauthorized
                && projctResult.State != Constant.CustomizedStatusCode.InternalServerError)
            {
                result = await SaveContentAreas(contentArea, orientation, camLayoutType, arrangementDirection, userInfo, projectId);
            }

            if (result.State != Constant.CustomizedStatusCode.Unauthorized
                && result.State != Constant.CustomizedStatusCode.InternalServerError)
            {
                result = await SaveDisplayDevices(contentArea, userInfo, projectId);
            }

            if (result.State != Constant.CustomizedStatusCode.Unauthorized
                && result.State != Constant.CustomizedStatusCode.InternalServerError)
            {
                result = await SaveCameras(contentArea, userInfo, projectId, camLayoutType, arrangementDirection);
            }

            if (result.State != Constant.CustomizedStatusCode.Unauthorized
                && result.State != Constant.CustomizedStatusCode.InternalServerError)
            {
                result = await SaveCursor(contentArea, userInfo, projectId);
            }

            if (result.State != Constant.CustomizedStatusCode.Unauthorized
                && result.State != Constant.CustomizedStatusCode.InternalServerError)
            {
                result = await SaveAutoAdjustments(contentArea, request, userInfo, projectId);
            }

            // The project result is checked first. A later step's result decides the status only
            // when the project update itself succeeded.
            if (projctResult.State == Constant.CustomizedStatusCode.Unauthorized)
            {
                status = StatusCodes.Status401Unauthorized;
            }
            else if (projctResult.State == Constant.CustomizedStatusCode.InternalServerError)
            {
                status = StatusCodes.Status500InternalServerError;
            }
            else if (result.State == Constant.CustomizedStatusCode.Unauthorized)
            {
                status = StatusCodes.Status401Unauthorized;
            }
            else if (result.State == Constant.CustomizedStatusCode.InternalServerError)
            {
                status = StatusCodes.Status500InternalServerError;
            }
            else
            {
                status = StatusCodes.Status200OK;
            }

            return status;
        }

        /// <summary>
        /// カメラを自動調整実行
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost("content-areas/{contentAreaId}/auto-adjustments/run")]

        public async Task<IActionResult> SubmitAdjustments(string contentAreaId, [FromBody] ViewModel.AdjustmentViewModel request)
        {
            // Only the token is copied into a new user context, because the background task below
            // runs after the request ends and needs it for the database writes.
            var currentUser = _userContextProxy.GetCurrentUser();
            var userinfo = new IIA.WebApi.DataModel.UserContextDataModel
            {
                TokenInfo = currentUser.TokenInfo
            };

            // The adjustment runs on a background task that is not awaited, under the same start
            // rule as feature detection: no task, or an earlier Fail or Success. The route always
            // returns 200 at once.
            Task.Run(async () =>
            {
                int status = StatusCodes.Status200OK; // 成功
                // 调整実行待ちを記録する
                Constant.VssTask tempVssTask = Constant.APIManager.GetTask(contentAreaId, Constant.VssTaskType.AutoAdjustments);

                // 调整実行中ではない場合
                if ((tempVssTask == null) || (tempVssTask.Status != Constant.VssTaskStatus.Start))
                {
                    // 前の記録はエラーの中で結束し、
                    // 或いは進行記録がない場合
                    if ((tempVssTask == null) || ((tempVssTask != null) && ((tempVssTask.Status == Constant.VssTaskStatus.Fail) || (tempVssTask.Status == Constant.VssTaskStatus.Success))))
                    {
                        Constant.VssTask vssTask = new Constant.VssTask
                        {
                            TaskType = Constant.VssTaskType.AutoAdjustments,
                            TaskId = contentAreaId,
                            Status = Constant.VssTaskStatus.Start,
                        };
                        Constant.APIManager.AddTask(vssTask);

                        try
                        {
                            var contents = MasterDataManager.Default.GetObject(contentAreaId) as ContentsOutlineObject ?? new ContentsOutlineObject();

                            var firstCamera = MasterDataManager.Default.CameraList.Where(f => f.ObjId == contents.CamLayoutInfo.CamLayoutList[0].CameraID).FirstOrDefault();

                            if (contents != null)
                            {
                                var autoGeo = new AutoGeoEdgeblendingController();
                                vssTask.Controller = autoGeo;
                                int CursorStatus = 0;
                                int ret = 0;
                                // The area's outline points are replaced by the request's cursor
                                // coordinates. Each point gets LayoutNo -(Id+1); for example, Id 0
                                // becomes -1 and Id 3 becomes -4.
                                contents.ContetnsOutlinePointList.Clear();
                                if (CursorStatus != 1)
                                {
                                    for (int i = 0; i < request.Adjustments.GeometryBlending.CursorSetting.CursorCoordinates.Count; i++)
                                    {
                                        var tempPoints = request.Adjustments.GeometryBlending.CursorSetting.CursorCoordinates[i];
                                        ContentsOutlinePoint points = new ContentsOutlinePoint();
                                        IIAVector3 cent = new IIAVector3();
                                        // The request's X and Y are narrowed to float to build the
                                        // point's centre.
                                        cent.X = (float)tempPoints.X;
                                        cent.Y = (float)tempPoints.Y;
                                        points.ConfigInfo.Center = cent;
                                        points.LayoutNo = -1 * (tempPoints.Id + 1);
                                        contents.ContetnsOutlinePointList.Add(points);

                                    }
                                }
                                if (ret == 0)
                                {
                                    // The on-site geometry correction runs for the area. FMP test
                                    // patterns are then turned off whatever the result.
                                    ret = autoGeo.ExecuteAutoGeoCorrectOnsite(contentAreaId, false,true);
                                    autoGeo.SetAllFmpTestPatternOff(contents);
                                    if (ret == 0)
                                    {
                                        // 成功
                                        // 記録結果の状態を保存し、
                                        // API/WEB UIの記録によって状態を照会する
                                        status = await SaveAdjustResult2DB(contents, request, userinfo, request.projectId);

                                    }
                                    else
                                    {
                                        status = StatusCodes.Status400BadRequest; // 调整は失败
                                    }
                                }
                            }
                        }
                        catch
                        {
                            status = StatusCodes.Status500InternalServerError; // 調整例外が発生
                        }

                        // 400 and 500 finish the task as Fail, 401 finishes it as
                        // UnauthorizedFail, and every other status, including 200, finishes it as
                        // Success.
                        switch (status)
                        {
                            case StatusCodes.Status400BadRequest:
                                vssTask.Status = Constant.VssTaskStatus.Fail;
                                break;
                            case StatusCodes.Status401Unauthorized:
                                vssTask.Status = Constant.VssTaskStatus.UnauthorizedFail;
                                break;
                            case StatusCodes.Status500InternalServerError:
                                vssTask.Status = Constant.VssTaskStatus.Fail;
                                break;
                            default:
                                // 状態によって記録を変更する
                                vssTask.Status = Constant.VssTaskStatus.Success;
                                break;
                        }
                    }
                }
            });

            // 直接リターン
            return StatusCodeExtend(StatusCodes.Status200OK, "");
        }

        /// <summary>
        /// Detection中の状態を取得
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        [HttpGet("auto-adjustments/run/{taskId}")]
        public async Task<IActionResult> GetAdjustments(string taskId)
        {
            // Reports a run's progress by content area id. No task gives a 500; Success, Fail and
            // UnauthorizedFail each get a fixed status and result text, and anything else is
            // InProgress.
            ResultModel<ViewModel.AdjustmentsTaskRunStatus> result = new ResultModel<ViewModel.AdjustmentsTaskRunStatus>();
            ViewModel.AdjustmentsTaskRunStatus fd = new ViewModel.AdjustmentsTaskRunStatus();

            // UI 照会渡されたタスク番号から現在の進捗状態を回答する必要がある
            Constant.VssTask tempVssTask = Constant.APIManager.GetTask(taskId, Constant.VssTaskType.AutoAdjustments);

            if (tempVssTask == null)
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, "");
            }

            fd.TaskId = taskId;
            // 成功，失敗の場合，UIステータスに記録を返します
            if (tempVssTask.Status == Constant.VssTaskStatus.Success)
            {
                fd.Status = "Completed";
                fd.Results = new ViewModel.TaskResults
                {
                    GeometryBlending = new ViewModel.OperationResult
                    {
                        Status = "Success",
                        Details = "Geometry and blending applied."
                    }
                };
            }
            else if (tempVssTask.Status == Constant.VssTaskStatus.Fail)
            {
                fd.Status = "Error";
                fd.Results = new ViewModel.TaskResults
                {
                    GeometryBlending = new ViewModel.OperationResult
                    {
                        Status = "Fail",
                        Details = "Geometry and blending not applied."
                    }
                };
            }
            else if (tempVssTask.Status == Constant.VssTaskStatus.UnauthorizedFail)
            {
                fd.Status = "UnauthorizedError";
                fd.Results = new ViewModel.TaskResults
                {
                    GeometryBlending = new ViewModel.OperationResult
                    {
                        Status = "Fail",
                        Details = "Geometry and blending not applied."
                    }
                };
            }
            else
            {
                // デフォルトは実行中
                fd.Status = "InProgress";
            }

            result.Data = fd;

            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }


        /// <summary>
        /// 4.2.2 Adjusting Results Save
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        [HttpPut("{contentAreaId}/adjustment-results/save")]
        public async Task<IActionResult> SaveAdjustmentResults(string contentAreaId, [FromBody] ViewModel.AdjustmentSaveRequest request)
        {
            var result = await _geoService.SaveAdjustmentResults(contentAreaId, request);
            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }


        /// <summary>
        /// FD/AZS/GEO操作状態取得
        /// </summary>
        /// <returns></returns>
        [HttpGet("auto-adjustments-status/{contentAreaId}")]
        public IActionResult GetAutoAdjustmentsStatus(string contentAreaId)
        {

            // Returns one entry for feature detection and one for the adjustment run, both keyed
            // by the same content area id.
            List<ViewModel.AutoAdjustmentsStatusViewModel> autoAdjustmentsStatusViewModels = new List<ViewModel.AutoAdjustmentsStatusViewModel>();

            autoAdjustmentsStatusViewModels.Add(new ViewModel.AutoAdjustmentsStatusViewModel
            {
                TaskName = "FeatureDetection",
                Status = GetAPIManagerTaskStatus(contentAreaId, Constant.VssTaskType.FeatureDetection)
            });

            autoAdjustmentsStatusViewModels.Add(new ViewModel.AutoAdjustmentsStatusViewModel
            {
                TaskName = "AutoAdjustments",
                Status = GetAPIManagerTaskStatus(contentAreaId, Constant.VssTaskType.AutoAdjustments)
            });

            return StatusCodeExtend(StatusCodes.Status200OK, "", autoAdjustmentsStatusViewModels);
        }

        /// <summary>
        /// No task gives None. A task that has finished in any way (Fail, Success or
        /// UnauthorizedFail) is reported with the Success value, and any other status is reported
        /// as Start.
        /// </summary>
        private int GetAPIManagerTaskStatus(string contentAreaId, Constant.VssTaskType taskType)
        {
            int status = (int)ViewModel.AutoAdjustmentsStatusViewModel.TaskStatus.None;

            Constant.VssTask fdVssTask = Constant.APIManager.GetTask(contentAreaId, taskType);
            if (fdVssTask != null)
            {
                if ((fdVssTask.Status == Constant.VssTaskStatus.Fail)
                    || (fdVssTask.Status == Constant.VssTaskStatus.Success)
                    || (fdVssTask.Status == Constant.VssTaskStatus.UnauthorizedFail))
                {
                    status = (int)ViewModel.AutoAdjustmentsStatusViewModel.TaskStatus.Success;
                }
                else
                {
                    status = (int)ViewModel.AutoAdjustmentsStatusViewModel.TaskStatus.Start;
                }
            }
            return status;
        }


        /// <summary>
        /// Gets the picture for auto adjuest.
        /// </summary>
        /// <param name="contentAreaId">The content area Identifier.</param>
        /// <param name="cameraId">The camera identifier.</param>
        /// <param name="testPattern">The test pattern.</param>
        /// <returns></returns>
        [HttpGet("camera-picture-auto-adjuest/{contentAreaId}/{cameraId}")]
        public IActionResult GetCameraPictureForAutoAdjuest(string contentAreaId, string cameraId, string testPattern)
        {
            // Like GetCameraPicture, but first shows the requested test pattern on the content
            // area's devices so that the capture shows it. An unknown camera or content area gives
            // a 500 before anything is displayed.
            var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraId) as CameraController;
            if (controller == null)
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, Constant.MessageConstant.CameraNoHave);
            }

            ContentsOutlineObject AutoAdjustContentsOutlineObject = MasterDataManager.Default.GetObject(contentAreaId) as ContentsOutlineObject;
            if (AutoAdjustContentsOutlineObject == null)
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, "");
            }

            string onSiteFolder = Path.Combine(ProjectManager.GetInstance().SaveFolder, "OnSite");
            string path = Path.Combine(onSiteFolder, cameraId);
            if (!IsInsideFolder(onSiteFolder, path))
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, Constant.MessageConstant.CameraNoHave);
            }

            // The pattern is applied to every cell's first device before capture, and this call
            // waits for the pattern tasks to finish.
            SetAllFmpTestPattern(AutoAdjustContentsOutlineObject, testPattern);
            // The request thread is held for 2000 ms between switching the pattern and capturing.
            System.Threading.Thread.Sleep(2000);
            string destFilePath = "";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            //カメラ画像キャプチャ
            var filePath = Path.Combine(path, "capture.jpg");
            controller.Capture(filePath);

            // A missing camera object is replaced by a blank one, so the image is still returned,
            // with that blank object's resolution values.
            var cameraRltInfo = MasterDataManager.Default.GetObject(cameraId) as CameraObject ?? new CameraObject();

            if (System.IO.File.Exists(filePath))
            {
                destFilePath = filePath;
            }
            else
            {
                destFilePath = "";
            }

            if (!string.IsNullOrEmpty(destFilePath))
            {
                return StatusCodeExtend(StatusCodes.Status200OK, "", new FileViewModel { Name = Path.GetFileName(destFilePath), Type = Path.GetExtension(destFilePath), Width = cameraRltInfo.SettingInfo.ResolutionWidth, Height = cameraRltInfo.SettingInfo.ResolutionHeight, Base64Value = _helper.ConvertFileToBase64(destFilePath) });
            }
            else
            {
                return StatusCodeExtend(StatusCodes.Status500InternalServerError, Constant.MessageConstant.GetFileError);
            }


        }

        /// <summary>
        /// 使用するFMPの全出力にテストパターン[XX]を表示する。
        /// </summary>
        /// <param name="contentsOutlineObject">geoオブジェクトのコレクション</param>
        /// <param name="testPattern">テストパターンはGetFMPTestPatternListメソッドから返された値の中から取得したもの</param>
        private int SetAllFmpTestPattern(ContentsOutlineObject contentsOutlineObject, string testPattern)
        {
            // Sends a test pattern to the first device of each projector cell. FMP outputs are
            // addressed by their parent controller and output index and also get geometry mode
            // valueIdx 1 and edge blending 0. Projectors only get the pattern. Other object types
            // are ignored, and the method always returns 0.
            int result = 0;
            int devcNo = 0;

            List<Task> tasks = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                devcNo = 0;
                // Only stack layer 0 is used. A cell with no ids throws here.
                string deviceId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[devcNo];
                var obj = MasterDataManager.Default.GetObject(deviceId);
                if (obj is FmpOutput)
                {
                    FmpController controller = LorviZa.Controller.BaseController.GetFmpControllerByOutput(deviceId);
                    var outputIndex = LorviZa.Controller.BaseController.GetFmpOutputIndex(deviceId);
                    // A null pattern skips only the FMP pattern call. The geometry and
                    // edge-blending commands are still sent.
                    if (testPattern is not null)
                        tasks.Add(Task.Run(() => { controller.SetTestPattern(testPattern, outputIndex, false); }));
                    //GEO補正状態の解除
                    IIAPjCmdValueSet val = new IIAPjCmdValueSet();
                    val.valueIdx = 1;
                    // These two commands run on the calling thread, one output after another,
                    // while the pattern calls run in parallel tasks.
                    controller.SetGeometoryMode(outputIndex, val);
                    val.valueIdx = 0;
                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, val);
                }
                else if (obj is ProjectorObject)
                {
                    ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);
                    tasks.Add(Task.Run(() => { controller.SetTestPattern(testPattern); }));
                }
            }
            // Blocks until every pattern task has finished, so the caller's capture happens only
            // after all patterns have been sent.
            Task.WaitAll(tasks.ToArray());
            return result;
        }

        /// <summary>
        /// 自動調整前処理の操作種別
        /// </summary>
        private enum OperationType : int
        {
            /// <summary>
            /// PreProcess's final step depends on this value. MoveToStartPosition and
            /// StartAutoAdjust both call SetShutter(false), while ExposureAdjust uses the stack
            /// layer to choose between the white pattern and the shutter.
            /// </summary>
            MoveToStartPosition = 0,
            ExposureAdjust = 1,
            StartAutoAdjust = 2,
        }
    }
}
