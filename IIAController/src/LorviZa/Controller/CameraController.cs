/*
 * Controls one camera, found through Objectid in MasterDataManager, that is driven either by
 * AravisCamDeviceControlService (CameraTypes.GiGE) or by NikonCamDeviceControlService
 * (CameraTypes.Nikon). Connect opens a device handle and seeds a two-entry AutoAdjustSettingList
 * (COLOR and BLACK). The setters write values into those slots, then queue SendCamSettingCommand
 * objects, which ProcessCmdCallback merges and applies to the device. The auto-exposure routines
 * save and neutralise the display outputs of the camera's content area with parallel tasks, show
 * test patterns, run CameraCalibService, store the tuned values and snapshots, and then restore
 * the outputs. Connect must come before live view or exposure, and ReleaseLiveView must come
 * before DisConnect.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using LorviZa.Service;
using LorviZa.Controller;
using LorviZa.Model;
using IIAController.Controller;
using GarvoLio;
using System.Threading.Tasks;

namespace LorviZa.Controller
{
    /// <summary>
    /// Holds no copy of the camera settings. Each method looks up the CameraObject again by
    /// Objectid, so edits made elsewhere to its AutoAdjustSettingList or SettingInfo are seen at
    /// once. The per-instance state is limited to the two services, the two device handles, the
    /// status object, the stop flag, the stack selector and the device's pick lists.
    /// </summary>
    public class CameraController:BaseController
    {
        /// <summary>
        /// Created on the first CameraTypes.GiGE connect and reused by later connects. Only Dispose
        /// disposes it and sets it to null, so it outlives DisConnect and can set up a new handle
        /// on the next Connect.
        /// </summary>
        private AravisCamDeviceControlService aravisCamDeviceControlService = null;
        /// <summary>
        /// Taken from NikonCamDeviceControlService.GetServiceInstance on the first
        /// CameraTypes.Nikon connect. This class never disposes it, and Dispose only drops the
        /// reference.
        /// </summary>
        private NikonCamDeviceControlService nikonCamDeviceControlService = null;
        /// <summary>
        /// Non-null only between SetupLiveView and ReleaseLiveView. Capture copies it into a local
        /// variable, but only SetupLiveView and ReleaseLiveView change it.
        /// </summary>
        private CamSimpleViewService camLiveViewService = null;
        /// <summary>
        /// Holds the calibration service of the auto-exposure run in progress, so
        /// CancelAutoExposure can reach it from another call. Both exposure methods dispose it and
        /// set it back to null in their finally blocks.
        /// </summary>
        private CameraCalibService camCalibSrv = null;

        /// <summary>
        /// CameraStatus returns this object itself. UpdateConnectStatus replaces it with the object
        /// returned by CheckConnectStatus for iIANikonCamDevice, so a reference a caller read
        /// earlier may no longer be the one in use.
        /// </summary>
        private IIAConnectionStatus _cameraStatus = new IIAConnectionStatus();

        public IIAConnectionStatus CameraStatus { get { return _cameraStatus; } }

        /// <summary>
        /// Set by CancelAutoExposure and checked just before each ExecuteAutoExposure call. A
        /// cancel that arrives before that check skips the calibration, but the rest of the
        /// exposure sequence still runs.
        /// </summary>
        bool _stopThread = false;
        /// <summary>
        /// 1-based selector of the stacked device inside each layout entry, used by
        /// SetAllFmpTestPattern and by the white-balance pattern step. Values of 0 or below are
        /// treated as 1.
        /// </summary>
        int _stacks = 0;
        /// <summary>
        /// True after StartCameraLive passes its gate and false after StopCameraLive passes it.
        /// SetCamImageDirectionWithCapture reads it to decide whether to grab a frame.
        /// </summary>
        bool _isLiveViewing = false;

        /// <summary>
        /// Filled by Connect for CameraTypes.Nikon. An empty list in any of the three makes Connect
        /// report DISCONNECTED, and the public properties expose these same list objects.
        /// </summary>
        private List<string> _nikonShutterSpeedList = new List<string>();
        private List<string> _nikonIsoList = new List<string>();
        private List<string> _nikonFNumberList = new List<string>();

        public int Stacks { get { return _stacks; } set { _stacks = value; } }

        /// <summary>
        /// Raised by CaptureImage with the camera ID after the exposure still has been written,
        /// including when the exposure run failed.
        /// </summary>
        public event Action<string> ExposureScreenshot;

        /// <summary>
        /// Public, and set only by Connect, or cleared by DisConnect. Almost every method checks
        /// this handle first and uses iIANikonCamDevice only when this one is null.
        /// </summary>
        public IIAAravisCamDevice iIAAravisCamDevice = null;
        /// <summary>
        /// Set by Connect for CameraTypes.Nikon. When the call is skipped for a malformed DeviceId,
        /// the previous value stays, so a kept handle can still pass the null check.
        /// </summary>
        public IIANikonCamDevice iIANikonCamDevice = null;

        private object _currentData = null;
        private object _viewProperty = null;

        public CameraController()
	    {
	    }

        /// <summary>
        /// Order matters: live capture and the viewer are stopped while the device handles still
        /// exist, then devices are released, then services dropped.
        /// </summary>
        public override void Release()
        {
            // base.Release runs first. StopCameraLive then stops capture only while the status is
            // CONNECTED with ButteryStatus fine; otherwise it returns without touching the device.
            base.Release();

            StopCameraLive();
            ReleaseLiveView();

            DisConnect();

            // After DisConnect has released the device handle, only the service objects are left,
            // and Dispose drops them.
            Dispose();
        }

        /// <summary>
        /// Returns nothing. The result is left in _cameraStatus.ConnectStatus as CONNECTED or
        /// DISCONNECTED, and a device type other than GiGE or Nikon leaves the status unchanged.
        /// With forceFlg false and a service already present, the call does nothing at all, so
        /// UpdateConnectStatus passes true only when no handle exists.
        /// </summary>
        public void Connect(bool forceFlg)
        {
            // Objectid must resolve to a CameraObject. If the lookup returns another type, the
            // as-cast gives null and the DeviceType check on the next line throws.
            CameraObject cameraObject = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            if (cameraObject.CameraInfo.DeviceType == CameraTypes.GiGE)
            {
                // Without forceFlg an existing service is reused and this whole block is skipped,
                // so status is left unchanged.
                if (forceFlg || aravisCamDeviceControlService == null)
                {
                    // Identifies which physical device SetupAravisCamDevice should open. Every
                    // field comes from the stored CameraInfo, not from a scan.
                    AravisCameraInfo information = new AravisCameraInfo();
                    information.ipAddress = cameraObject.CameraInfo.IpAddress;
                    information.deviceId = cameraObject.CameraInfo.DeviceId;
                    information.vendor = cameraObject.CameraInfo.Vendor;
                    information.modelName = cameraObject.CameraInfo.ModelName;
                    information.serialNo = cameraObject.CameraInfo.SerialNo;

                    if (aravisCamDeviceControlService == null)
                    {
                        aravisCamDeviceControlService = new AravisCamDeviceControlService();
                    }

                    if (forceFlg)
                    {
                        // A forced connect rescans devices first, so a camera that has reappeared
                        // can be set up again.
                        aravisCamDeviceControlService.SearchAravisCamDevice("");
                    }

                    // The returned handle replaces the field whether or not it is null. A null
                    // result ends the connect with DISCONNECTED, and the settings slots and the
                    // status are left as they were.
                    iIAAravisCamDevice = aravisCamDeviceControlService.SetupAravisCamDevice(information);

                    if (iIAAravisCamDevice == null)
                    {
                        _cameraStatus.ConnectStatus = IIAConnectionStatus.DISCONNECTED;
                        return;
                    }

                    // Seeds both the COLOR and BLACK slots from the live camera when fewer than
                    // two exist. Every COLOR/BLACK index elsewhere depends on both slots being
                    // present. Lists that already have two entries are kept untouched, so saved
                    // settings survive a reconnect.
                    if (cameraObject.AutoAdjustSettingList.Count < 2)
                    {
                        // camInfo supplies only the resolution. t supplies the current exposure,
                        // frame rate and five gains, together with their min/max ranges.
                        AravisCameraInfo camInfo = aravisCamDeviceControlService.GetCameraInfo(iIAAravisCamDevice);
                        IIAAravisCamSetting t = aravisCamDeviceControlService.GetCamSetting(iIAAravisCamDevice);
                        // Frame rate above 200 is clamped, and the clamped value is written back
                        // to the device before being stored.
                        if (t.FrameRate > 200)
                        {
                            t.FrameRate = 200;
                            aravisCamDeviceControlService.SetFrameRate(iIAAravisCamDevice, t.FrameRate);
                        }

                        // SettingInfo mirrors the device state for display. It is written only
                        // while seeding, so on a reconnect with two slots present it keeps its old
                        // values.
                        cameraObject.SettingInfo.ResolutionWidth = camInfo.resolution.Width;
                        cameraObject.SettingInfo.ResolutionHeight = camInfo.resolution.Height;

                        cameraObject.SettingInfo.AravisShutterSpeed = t.ShutterSpeed;
                        cameraObject.SettingInfo.AravisFrameRate = t.FrameRate;
                        cameraObject.SettingInfo.AravisRedGain = t.GainRed;
                        cameraObject.SettingInfo.AravisRedGainMin = t.GainRedMin;
                        cameraObject.SettingInfo.AravisRedGainMax = t.GainRedMax;
                        cameraObject.SettingInfo.AravisGreenGain = t.GainGreen;
                        cameraObject.SettingInfo.AravisGreenGainMin = t.GainGreenMin;
                        cameraObject.SettingInfo.AravisGreenGainMax = t.GainGreenMax;
                        cameraObject.SettingInfo.AravisBlueGain = t.GainBlue;
                        cameraObject.SettingInfo.AravisBlueGainMin = t.GainBlueMin;
                        cameraObject.SettingInfo.AravisBlueGainMax = t.GainBlueMax;
                        cameraObject.SettingInfo.AravisAnalogGain = t.GainAnalog;
                        cameraObject.SettingInfo.AravisAnalogGainMin = t.GainAnalogMin;
                        cameraObject.SettingInfo.AravisAnalogGainMax = t.GainAnalogMax;
                        cameraObject.SettingInfo.AravisDigitalGain = t.GainDigital;
                        cameraObject.SettingInfo.AravisDigitalGainMin = t.GainDigitalMin;
                        cameraObject.SettingInfo.AravisDigitalGainMax = t.GainDigitalMax;

                        // Clearing first makes a list with exactly one entry end with two new
                        // entries, not three. Both entries start as copies of the same device
                        // values.
                        cameraObject.AutoAdjustSettingList.Clear();
                        cameraObject.AutoAdjustSettingList.Add(new CamSettingInformation()
                        {
                            ResolutionWidth = camInfo.resolution.Width,
                            ResolutionHeight = camInfo.resolution.Height,
                            AravisShutterSpeed = t.ShutterSpeed,
                            AravisFrameRate = t.FrameRate,
                            AravisRedGain = t.GainRed,
                            AravisRedGainMin = t.GainRedMin,
                            AravisRedGainMax = t.GainRedMax,
                            AravisGreenGain = t.GainGreen,
                            AravisGreenGainMin = t.GainGreenMin,
                            AravisGreenGainMax = t.GainGreenMax,
                            AravisBlueGain = t.GainBlue,
                            AravisBlueGainMin = t.GainBlueMin,
                            AravisBlueGainMax = t.GainBlueMax,
                            AravisAnalogGain = t.GainAnalog,
                            AravisAnalogGainMin = t.GainAnalogMin,
                            AravisAnalogGainMax = t.GainAnalogMax,
                            AravisDigitalGain = t.GainDigital,
                            AravisDigitalGainMin = t.GainDigitalMin,
                            AravisDigitalGainMax = t.GainDigitalMax
                        });
                        // Second entry, the BLACK slot. It starts identical to COLOR until a
                        // black-level exposure or a setter with colorOrBlack false changes it.
                        cameraObject.AutoAdjustSettingList.Add(new CamSettingInformation()
                        {
                            ResolutionWidth = camInfo.resolution.Width,
                            ResolutionHeight = camInfo.resolution.Height,
                            AravisShutterSpeed = t.ShutterSpeed,
                            AravisFrameRate = t.FrameRate,
                            AravisRedGain = t.GainRed,
                            AravisRedGainMin = t.GainRedMin,
                            AravisRedGainMax = t.GainRedMax,
                            AravisGreenGain = t.GainGreen,
                            AravisGreenGainMin = t.GainGreenMin,
                            AravisGreenGainMax = t.GainGreenMax,
                            AravisBlueGain = t.GainBlue,
                            AravisBlueGainMin = t.GainBlueMin,
                            AravisBlueGainMax = t.GainBlueMax,
                            AravisAnalogGain = t.GainAnalog,
                            AravisAnalogGainMin = t.GainAnalogMin,
                            AravisAnalogGainMax = t.GainAnalogMax,
                            AravisDigitalGain = t.GainDigital,
                            AravisDigitalGainMin = t.GainDigitalMin,
                            AravisDigitalGainMax = t.GainDigitalMax
                        });
                    }

                    // Reached only when a handle was obtained. ButteryStatus is not touched, so
                    // the status gates in other methods still depend on whatever set that field.
                    _cameraStatus.ConnectStatus = IIAConnectionStatus.CONNECTED;
                }
            }
            else if (cameraObject.CameraInfo.DeviceType == CameraTypes.Nikon)
            {
                if (forceFlg || nikonCamDeviceControlService == null)
                {
                    // Unlike the GiGE branch, no rescan is done here, even when forceFlg is true.
                    // UpdateConnectStatus calls SearchNikonCamDevice separately.
                    NikonCameraInfo information = new NikonCameraInfo();
                    // DeviceId is expected as "dllName;nID". Any other shape leaves dllName empty,
                    // which skips setup below and ends with CONNECT_NG. A non-numeric nID makes
                    // int.Parse throw.
                    string[] labels = cameraObject.CameraInfo.DeviceId.Split(';');
                    if(labels.Length == 2)
                    {
                        // Example: DeviceId "cam.dll;2" splits into two labels, giving nID 2 and
                        // dllName "cam.dll". The resulting cameraName is "cam.dll, 2".
                        information.nID = int.Parse(labels[1]);
                        information.dllName = labels[0];
                    }
                    information.cameraName = string.Format("{0}, {1}",information.dllName, information.nID);
                    information.vendor = cameraObject.CameraInfo.Vendor;
                    information.model = cameraObject.CameraInfo.ModelName;
                    information.serialNo = cameraObject.CameraInfo.SerialNo;

                    if (nikonCamDeviceControlService == null)
                    {
                        // Fetched once and kept. Later forced connects reuse the same instance for
                        // setup and for the list queries.
                        nikonCamDeviceControlService = NikonCamDeviceControlService.GetServiceInstance();
                    }

                    if (!string.IsNullOrEmpty(information.dllName))
                    {
                        iIANikonCamDevice = nikonCamDeviceControlService.SetupNikonCamDevice(information);
                    }

                    // This also catches a device kept from an earlier connect when setup was
                    // skipped, because iIANikonCamDevice is not cleared before it.
                    if (iIANikonCamDevice == null)
                    {
                        _cameraStatus.ConnectStatus = IIAConnectionStatus.DISCONNECTED;
                        return;
                    }

                    // Same seeding rule as the GiGE branch. With two slots present, the saved
                    // values win over what the camera currently reports.
                    if (cameraObject.AutoAdjustSettingList.Count < 2)
                    {
                        // t is read once. It supplies resolution, exposure, white balance, focus
                        // and live-view fields, and also the battery level stored in SettingInfo.
                        IIANikonCamSetting t = nikonCamDeviceControlService.GetCamSetting(iIANikonCamDevice);
                        cameraObject.SettingInfo.ResolutionWidth = t.ImgResolutionWidth;
                        cameraObject.SettingInfo.ResolutionHeight = t.ImgResolutionHeight;

                        cameraObject.SettingInfo.NikonShutterSpeed = t.ShutterSpeed;
                        cameraObject.SettingInfo.NikonSensitivity = t.Sensitivity;
                        cameraObject.SettingInfo.NikonIsoControl = t.IsoControl;
                        cameraObject.SettingInfo.NikonWBMode = t.WBMode;
                        cameraObject.SettingInfo.NikonWBFluorescentType = t.WBFluorescentType;
                        cameraObject.SettingInfo.NikonMeteringMode = t.MeteringMode;
                        cameraObject.SettingInfo.NikonFocusAreaMode = t.FocusAreaMode;
                        cameraObject.SettingInfo.NikonAperture = t.Aperture;
                        cameraObject.SettingInfo.NikonCompressionLevel = t.CompressionLevel;
                        cameraObject.SettingInfo.NikonImageSize = t.ImageSize;
                        cameraObject.SettingInfo.NikonAutoDistortion = t.AutoDistortion;
                        cameraObject.SettingInfo.NikonAFMode = t.AFMode;
                        cameraObject.SettingInfo.NikonExposureComp = t.ExposureComp;
                        cameraObject.SettingInfo.NikonPictureControl = t.PictureControl;
                        cameraObject.SettingInfo.NikonShootingMode = t.ShootingMode;
                        cameraObject.SettingInfo.NikonAFModeAtLiveView = t.AFModeAtLiveView;
                        cameraObject.SettingInfo.NikonLiveViewStatus = t.LiveViewStatus;
                        cameraObject.SettingInfo.NikonLiveViewImageSize = t.LiveViewImageSize;
                        cameraObject.SettingInfo.NikonLiveViewAF = t.LiveViewAF;
                        cameraObject.SettingInfo.NikonFocusMode = t.FocusMode;
                        cameraObject.SettingInfo.NikonEnableBracketing = t.EnableBracketing;
                        cameraObject.SettingInfo.NikonBatteryLevel = t.BatteryLevel;

                        // Rebuilds exactly two identical slots, COLOR and BLACK, from t, so later
                        // COLOR and BLACK index lookups cannot go out of range.
                        cameraObject.AutoAdjustSettingList.Clear();
                        cameraObject.AutoAdjustSettingList.Add(new CamSettingInformation()
                        {
                            ResolutionWidth = t.ImgResolutionWidth,
                            ResolutionHeight = t.ImgResolutionHeight,
                            NikonShutterSpeed = t.ShutterSpeed,
                            NikonSensitivity = t.Sensitivity,
                            NikonIsoControl = t.IsoControl,
                            NikonWBMode = t.WBMode,
                            NikonWBFluorescentType = t.WBFluorescentType,
                            NikonMeteringMode = t.MeteringMode,
                            NikonFocusAreaMode = t.FocusAreaMode,
                            NikonAperture = t.Aperture,
                            NikonCompressionLevel = t.CompressionLevel,
                            NikonImageSize = t.ImageSize,
                            NikonAutoDistortion = t.AutoDistortion,
                            NikonAFMode = t.AFMode,
                            NikonExposureComp = t.ExposureComp,
                            NikonPictureControl = t.PictureControl,
                            NikonShootingMode = t.ShootingMode,
                            NikonAFModeAtLiveView = t.AFModeAtLiveView,
                            NikonLiveViewStatus = t.LiveViewStatus,
                            NikonLiveViewImageSize = t.LiveViewImageSize,
                            NikonLiveViewAF = t.LiveViewAF,
                            NikonFocusMode = t.FocusMode,
                            NikonEnableBracketing = t.EnableBracketing,
                            NikonBatteryLevel = t.BatteryLevel
                        });
                        cameraObject.AutoAdjustSettingList.Add(new CamSettingInformation()
                        {
                            ResolutionWidth = t.ImgResolutionWidth,
                            ResolutionHeight = t.ImgResolutionHeight,
                            NikonShutterSpeed = t.ShutterSpeed,
                            NikonSensitivity = t.Sensitivity,
                            NikonIsoControl = t.IsoControl,
                            NikonWBMode = t.WBMode,
                            NikonWBFluorescentType = t.WBFluorescentType,
                            NikonMeteringMode = t.MeteringMode,
                            NikonFocusAreaMode = t.FocusAreaMode,
                            NikonAperture = t.Aperture,
                            NikonCompressionLevel = t.CompressionLevel,
                            NikonImageSize = t.ImageSize,
                            NikonAutoDistortion = t.AutoDistortion,
                            NikonAFMode = t.AFMode,
                            NikonExposureComp = t.ExposureComp,
                            NikonPictureControl = t.PictureControl,
                            NikonShootingMode = t.ShootingMode,
                            NikonAFModeAtLiveView = t.AFModeAtLiveView,
                            NikonLiveViewStatus = t.LiveViewStatus,
                            NikonLiveViewImageSize = t.LiveViewImageSize,
                            NikonLiveViewAF = t.LiveViewAF,
                            NikonFocusMode = t.FocusMode,
                            NikonEnableBracketing = t.EnableBracketing,
                            NikonBatteryLevel = t.BatteryLevel
                        });
                    }
                    // Re-queried on every connect that gets this far, even when the slots were
                    // kept. The previous list objects are replaced, so callers holding old list
                    // references keep stale lists.
                    _nikonShutterSpeedList = nikonCamDeviceControlService.GetShutterSpeedList(iIANikonCamDevice);
                    _nikonIsoList = nikonCamDeviceControlService.GetIsoList(iIANikonCamDevice);
                    _nikonFNumberList = nikonCamDeviceControlService.GetFNumberList(iIANikonCamDevice);
                    // The UI pick lists for shutter speed, ISO and F-number must all be non-empty;
                    // otherwise the camera is treated as not connected.
                    if ((_nikonShutterSpeedList.Count == 0) || (_nikonIsoList.Count == 0) || (_nikonFNumberList.Count == 0))
                    {
                        _cameraStatus.ConnectStatus = IIAConnectionStatus.DISCONNECTED;
                        return;
                    }

                    // Reached only when the device handle exists and all three lists have at least
                    // one entry.
                    _cameraStatus.ConnectStatus = IIAConnectionStatus.CONNECTED;
                }
            }
        }

        /// <summary>
        /// Releases only one device: Aravis takes precedence when both handles are set.
        /// </summary>
        public void DisConnect()
        {
            if (aravisCamDeviceControlService != null && iIAAravisCamDevice != null)
            {
                // The handle is cleared after release, so later calls take their no-device
                // branches and SetupLiveView attaches no output.
                aravisCamDeviceControlService.ReleaseCamDevice(iIAAravisCamDevice);
                iIAAravisCamDevice = null;
                _cameraStatus.ConnectStatus = IIAConnectionStatus.DISCONNECTED;
            }
            else if (nikonCamDeviceControlService != null && iIANikonCamDevice != null)
            {
                // The service instance is kept, so a later Connect can set up a new device without
                // fetching it again.
                nikonCamDeviceControlService.ReleaseCamDevice(iIANikonCamDevice);
                iIANikonCamDevice = null;
                _cameraStatus.ConnectStatus = IIAConnectionStatus.DISCONNECTED;
            }
        }

        /// <summary>
        /// Only the Aravis service is disposed. The Nikon service comes from GetServiceInstance and
        /// is only dereferenced here.
        /// </summary>
        public void Dispose()
        {
            if (aravisCamDeviceControlService != null)
            {
                // Disposing sets the field to null, so the next GiGE Connect creates a fresh
                // service.
                aravisCamDeviceControlService.Dispose();
                aravisCamDeviceControlService = null;
            }
            else if(nikonCamDeviceControlService != null)
            {
                nikonCamDeviceControlService = null;
            }
        }

        /// <summary>
        /// The viewer is attached to whichever device is connected, Aravis first. Call after
        /// Connect; with no device, nothing is added as output.
        /// </summary>
        public void SetupLiveView(IntPtr hWnd, int width, int height)
        {
            // Renders into the given window at width by height, capturing RGB32 frames.
            // lCaptureBufferNum is passed as 0.
            ViewerVideoParam parameters = new ViewerVideoParam();
            parameters.hWnd = hWnd;
            parameters.renderScreenFormat.Resolution.Width = width;
            parameters.renderScreenFormat.Resolution.Height = height;
            parameters.captureColorFormat = VideoColorFormat.VideoColor_RGB32;
            parameters.lCaptureBufferNum = 0;

            // Carries both handles to the viewer, and one or both may be null. The output that is
            // actually attached is chosen separately below.
            IIACamObject camDevice = new IIACamObject();
            camDevice.AravisCamDevice = iIAAravisCamDevice;
            camDevice.NikonCamDevice = iIANikonCamDevice;

            // A new viewer is created on every call and replaces the field, so only the latest
            // viewer can be reached by ReleaseLiveView.
            camLiveViewService = new CamSimpleViewService();
            camLiveViewService.Initialize(parameters, camDevice);
            // The viewer is started before its image provider is added. ReleaseLiveView reverses
            // this by removing the provider before Stop.
            camLiveViewService.Start();
            if (iIAAravisCamDevice != null)
            {
                camLiveViewService.AddOutput(iIAAravisCamDevice.IImageProvider);
            }
            else if(iIANikonCamDevice != null)
            {
                camLiveViewService.AddOutput(iIANikonCamDevice.IImageProvider);
            }
        }

        /// <summary>
        /// Must run before DisConnect, because the output to remove is taken from the still-set
        /// device handle.
        /// </summary>
        public void ReleaseLiveView()
        {
            if (camLiveViewService != null)
            {
                // Uses the same handle priority as SetupLiveView, so the provider removed is the
                // one that was added, as long as the handles have not changed in between.
                if (iIAAravisCamDevice != null)
                {
                    camLiveViewService.RemoveOutput(iIAAravisCamDevice.IImageProvider);
                }
                else if (iIANikonCamDevice != null)
                {
                    camLiveViewService.RemoveOutput(iIANikonCamDevice.IImageProvider);
                }
                // Stop, Dispose, then null. The null makes a second call, for example from Release
                // after an explicit call, do nothing.
                camLiveViewService.Stop();
                camLiveViewService.Dispose();
                camLiveViewService = null;
            }
        }

        /// <summary>
        /// Starts continuous capture on the open device. CaptureImage, the black-level exposure and
        /// the Aravis colour exposure pair it with StopCameraLive around their frame work.
        /// </summary>
        public void StartCameraLive()
        {
            // Every camera operation below is a no-op (or returns -1) unless the camera is both
            // connected and reports an OK battery state.
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }
            if (iIAAravisCamDevice != null)
            {
                aravisCamDeviceControlService.StartLiveCapture(iIAAravisCamDevice, "0");
            }
            else if (iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.StartLiveCapture(iIANikonCamDevice, "0");
            }

            // Set even when no device handle exists, since only the status is checked above.
            _isLiveViewing = true;
        }
        /// <summary>
        /// Stops continuous capture. It uses the same gate as StartCameraLive, so while the status
        /// is not CONNECTED with ButteryStatus fine it changes neither the device nor
        /// _isLiveViewing.
        /// </summary>
        public void StopCameraLive()
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            // Cleared before the stop call, so the flag is reset even if stopping throws.
            _isLiveViewing = false;

            if (iIAAravisCamDevice != null)
            {
                aravisCamDeviceControlService.StopLiveCapture(iIAAravisCamDevice);
            }
            else if (iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.StopLiveCapture(iIANikonCamDevice);
            }
        }

        /// <summary>
        /// Has no status gate, unlike the capture and setting methods. Only the handle check
        /// decides which service, if any, gets the flip and rotation.
        /// </summary>
        public void SetCamImageDirection(CamImageFlipTypes flipType, CamImageRotationTypes rotationType)
        {
            if (iIAAravisCamDevice != null)
            {
                aravisCamDeviceControlService.SetCamImageDirection(iIAAravisCamDevice, flipType, rotationType);
            }
            else if (iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.SetCamImageDirection(iIANikonCamDevice, flipType, rotationType);
            }
        }

        /// <summary>
        /// Nikon cameras refresh their image only on capture, so one frame is grabbed to show the
        /// new orientation when live view is off.
        /// </summary>
        public void SetCamImageDirectionWithCapture(CamImageFlipTypes flipType, CamImageRotationTypes rotationType)
        {
            // Same device call as SetCamImageDirection. The extra frame grab below is subject to
            // the status gate inside NikonCaptureOneFrame.
            if (iIAAravisCamDevice != null)
            {
                aravisCamDeviceControlService.SetCamImageDirection(iIAAravisCamDevice, flipType, rotationType);
            }
            else if (iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.SetCamImageDirection(iIANikonCamDevice, flipType, rotationType);
                if (!_isLiveViewing)
                {
                    NikonCaptureOneFrame();
                }
            }
        }

        /// <summary>
        /// Runs only on the iIANikonCamDevice path and has no status gate. With an Aravis handle
        /// set, the call does nothing.
        /// </summary>
        public void ExecuteAutoFocus()
        {
            if(iIAAravisCamDevice == null && iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.ExecuteAutoFocus(iIANikonCamDevice);
            }
        }

        /// <summary>
        /// Used by the colour exposure after only the middle output has been set to white. Like
        /// ExecuteAutoFocus, it does nothing when an Aravis handle exists.
        /// </summary>
        public void ExcuteWBManualSetup()
        {
            if (iIAAravisCamDevice == null && iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.ExecuteManaulWBPreset(iIANikonCamDevice);
            }
        }

        /// <summary>
        /// Both branches can run if both services exist. Each passes its own device handle, which
        /// may be null for the inactive camera type.
        /// </summary>
        public void Capture(string outputPath)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;
            CamSimpleViewService viewerService = camLiveViewService;

            // Chosen by whether the service exists, not by the handle. After a DisConnect the
            // service is still present and receives a null handle.
            if (aravisCamDeviceControlService != null)
            {
                aravisCamDeviceControlService.Capture(iIAAravisCamDevice, outputPath);
            }
            if (nikonCamDeviceControlService != null)
            {
                nikonCamDeviceControlService.Capture(iIANikonCamDevice, outputPath);
            }
        }

        /// <summary>
        /// Returns -1 when the status gate fails and 0 when neither service exists. Otherwise it
        /// returns the service's own result, with the Aravis service taking priority.
        /// </summary>
        public int SetCaptureRange(RmiaCaptureRange captureRange)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return -1;
            }

            if (aravisCamDeviceControlService != null)
            {
                return aravisCamDeviceControlService.SetCaptureRange(iIAAravisCamDevice, captureRange);
            }
            if (nikonCamDeviceControlService != null)
            {
                return nikonCamDeviceControlService.SetCaptureRange(iIANikonCamDevice, captureRange);
            }
            return 0;
        }

        /// <summary>
        /// The range is filled in through ref by the service. On -1 or 0, captureRange is returned
        /// unchanged.
        /// </summary>
        public int GetCaptureRange(ref RmiaCaptureRange captureRange)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return -1;
            }

            if (aravisCamDeviceControlService != null)
            {
                return aravisCamDeviceControlService.GetCaptureRange(iIAAravisCamDevice, ref captureRange);
            }
            if (nikonCamDeviceControlService != null)
            {
                return nikonCamDeviceControlService.GetCaptureRange(iIANikonCamDevice, ref captureRange);
            }
            return 0;
        }

        /// <summary>
        /// Sets the flag checked before each auto-exposure run and cancels a run in progress. The
        /// flag is reset in the finally of the running exposure.
        /// </summary>
        public int CancelAutoExposure()
        {
            // Always returns 0, whether or not a run was active.
            int ret = 0;

            _stopThread = true;

            if (camCalibSrv != null)
            {
                // Without a running service, only the flag is set. The next exposure run then
                // skips its calibration step and clears the flag in its finally block.
                camCalibSrv.CancelAutoExposure();
            }

            return ret;
        }

        /// <summary>
        /// Puts every output into the camera-measurement state and returns the saved originals. The
        /// caller must pass the result to ManualAdustmentoEndExposureColorOnsite to restore them.
        /// </summary>
        public Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> ManualAdustmentoExposureColorOnsite(string cameraId)
        {
            ContentsOutlineObject contentArea = null;
            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            /// 調整対象のコンテンツエリアを特定する
            contentArea = SearchContentOutline(this.Objectid);
            // Keyed by output or projector ID. Each value maps a setting key (Geo, EB, Black,
            // Masking, Color and, for projectors, ColorPicture) to the value read before
            // neutralising.
            Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> ManualAdjustmentOldSettings = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();

            // SearchContentOutline returns null when this camera appears in no content area, and
            // this dereference would then throw. The camera must therefore belong to some
            // CamLayoutList.
            if(contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
            {
                // Projectors first have geometry, blending, masking and colour matching
                // neutralised, then show black before the outputs show white.
                AllPJStartCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                SetAllPJTestPattern(contentArea, "Black");
            }
            else
            {
                AllFmpOutputStartCameraAEMode(contentArea, ManualAdjustmentOldSettings);
            }
            // Applies only to the device chosen by Stacks in each layout entry. Both FmpOutput and
            // projector entries receive it.
            SetAllFmpTestPattern(contentArea, "White");

            return ManualAdjustmentOldSettings;
        }

        /// <summary>
        /// Safe to call with nulls: either one missing skips both the restore and the OFF pattern.
        /// The dictionary must be the one returned by the start call for the same area.
        /// </summary>
        public void ManualAdustmentoEndExposureColorOnsite(ContentsOutlineObject contentArea, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> ManualAdjustmentOldSettings)
        {
            if (contentArea != null && ManualAdjustmentOldSettings != null)
            {
                if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                {
                    AllPJEndCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                }
                else
                {
                    AllFmpOutputEndCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                }
                SetAllFmpTestPattern(contentArea, "OFF");
            }
        }

        /// <summary>
        /// Waits 500 ms for the final exposure to settle, then stores a still under
        /// workspace\&lt;area&gt;\testK\CamNNN. NNN is the 1-based camera position, e.g. index 0
        /// gives Cam001. An unknown camera gives index -1 and Cam000.
        /// </summary>
        private void CaptureImage(string cameraId, ContentsOutlineObject contentArea, string ImageName)
        {
            //露出調整完了画像を取得
            System.Threading.Thread.Sleep(500);

            // Uses Equals on CameraID, so an entry with a null CameraID would throw here. No match
            // gives -1.
            var cameraIndex = contentArea.CamLayoutInfo.CamLayoutList.FindIndex(Item => Item.CameraID.Equals(cameraId));

            // Stops continuous capture before the still is taken. For the Aravis colour pass,
            // capture has already been stopped.
            StopCameraLive();

            // contentArea must not be null here; the caller skips this when no area was found.
            string imageFilePath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId + string.Format("\\testK\\Cam{0}", (cameraIndex + 1).ToString("000"));
            // CreateDirectory also creates any missing parent folders, such as testK for a new
            // area.
            if (!System.IO.Directory.Exists(imageFilePath))
            {
                System.IO.Directory.CreateDirectory(imageFilePath);
            }
            imageFilePath = imageFilePath + "\\" + ImageName;
            
            // Capture returns without writing when the status gate fails. The screenshot event
            // below is still raised.
            Capture(imageFilePath);

            StopCameraLive();

            ExposureScreenshot?.Invoke(cameraId);
        }

        /// <summary>
        /// Auto-exposure for the colour slot. The outputs are neutralised and driven to white, the
        /// camera is tuned, and then (Nikon only) focus and manual white balance are set.
        /// Afterwards the resulting settings are stored and the outputs restored. Returns 0 on
        /// success, the low 16 bits of the first adjust error code, or -1.
        /// </summary>
        public int ExecuteAutoExposureColorOnsite(string cameraId, ExposureType exposureType)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return -1;
            }

            // Stays -1 unless the try block completes, or an adjust exception supplies a code.
            int ret = -1;
            ContentsOutlineObject contentArea = null;
            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> ManualAdjustmentOldSettings = null;

            try
            {
                /// 調整対象のコンテンツエリアを特定する
                contentArea = SearchContentOutline(this.Objectid);

                // Created inside try, after the area lookup, so a lookup failure leaves it null
                // and the finally block skips restoring.
                ManualAdjustmentOldSettings= new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();

                if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                {
                    AllPJStartCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                    SetAllPJTestPattern(contentArea, "Black");
                }
                else
                {
                    AllFmpOutputStartCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                }
                SetAllFmpTestPattern(contentArea, "White");

                // camDevice carries both handles to the calibration service. param carries the
                // target window, analysis rectangle, slot mode and starting camera values.
                RmiaAutoExposureParam param = new RmiaAutoExposureParam();
                IIACamObject camDevice = new IIACamObject();

                // Analyses the central 20% x 20% of the frame: normalised X/Y 0.4 to 0.6.
                param.AnalizeTargetRect = new RmiaRect()
                {
                    Position = new RmiaPosition2D()
                    {
                        X = 0.4,
                        Y = 0.4
                    },
                    Size = new RmiaSize2D()
                    {
                        Width = 0.2,
                        Height = 0.2
                    }
                };

                // The target brightness window for the colour pass is 128 to 240 per channel.
                param.minColor = new RmiaColorRGB()
                {
                    R = 128,
                    G = 128,
                    B = 128,
                    A = 0
                };
                // Upper bound shared with the black pass. The colour window is therefore 128 to
                // 240 on each of R, G and B.
                param.maxColor = new RmiaColorRGB()
                {
                    R = 240,
                    G = 240,
                    B = 240,
                    A = 0
                };
                // Selects the COLOR slot for the calibration service. The same index is used below
                // to read the starting values and to store the results.
                param.lMode = COLOR;

                if (iIAAravisCamDevice != null)
                {
                    // The starting point is the last stored COLOR value, not a fresh read from the
                    // device, so a reconnect that kept two slots resumes from the saved settings.
                    param.lAravisSS = camobj.AutoAdjustSettingList[COLOR].AravisShutterSpeed;
                    param.lAravisFPSx100 = camobj.AutoAdjustSettingList[COLOR].AravisFrameRate;
                    param.lAnalogGain = camobj.AutoAdjustSettingList[COLOR].AravisAnalogGain;
                    param.lDigitalGain = camobj.AutoAdjustSettingList[COLOR].AravisDigitalGain;
                    param.lGainR = camobj.AutoAdjustSettingList[COLOR].AravisRedGain;
                    param.lGainG = camobj.AutoAdjustSettingList[COLOR].AravisGreenGain;
                    param.lGainB = camobj.AutoAdjustSettingList[COLOR].AravisBlueGain;
                    // The four worker threads are a parameter passed on to the calibration
                    // service.
                    param.lMultiThreadNum = 4;
                }
                else if (iIANikonCamDevice != null)
                {
                    // The starting values on this path are shutter, white balance, ISO and
                    // aperture taken from the COLOR slot. The Aravis gain fields stay at their
                    // defaults.
                    param.szNikonSS = camobj.AutoAdjustSettingList[COLOR].NikonShutterSpeed;
                    param.lWbMode = camobj.AutoAdjustSettingList[COLOR].NikonWBMode;
                    param.lWbFluorType = camobj.AutoAdjustSettingList[COLOR].NikonWBFluorescentType;
                    param.szISO = camobj.AutoAdjustSettingList[COLOR].NikonSensitivity;
                    param.lFNumber = camobj.AutoAdjustSettingList[COLOR].NikonAperture;
                    param.lMultiThreadNum = 4;
                }

                camDevice.AravisCamDevice = iIAAravisCamDevice;
                camDevice.NikonCamDevice = iIANikonCamDevice;

                if (iIAAravisCamDevice != null)
                {
                    // Aravis exposure runs on live frames, so capture is started around it. The
                    // Nikon branch does not start live capture here.
                    StartCameraLive();
                    if (!_stopThread)
                    {
                        // A new service per run, kept in camCalibSrv so CancelAutoExposure can
                        // reach it while ExecuteAutoExposure blocks.
                        camCalibSrv = new CameraCalibService();
                        camCalibSrv.ExecuteAutoExposure(param, camDevice);
                    }
                    StopCameraLive();
                    // Read back after the stop, so whatever the calibration left on the device
                    // becomes the new COLOR slot. This happens even when the run was skipped by a
                    // cancel.
                    IIAAravisCamSetting current = aravisCamDeviceControlService.GetCamSetting(iIAAravisCamDevice);
                    camobj.AutoAdjustSettingList[COLOR].AravisShutterSpeed = current.ShutterSpeed;
                    camobj.AutoAdjustSettingList[COLOR].AravisFrameRate = current.FrameRate;
                    camobj.AutoAdjustSettingList[COLOR].AravisAnalogGain = current.GainAnalog;
                    camobj.AutoAdjustSettingList[COLOR].AravisDigitalGain = current.GainDigital;
                    camobj.AutoAdjustSettingList[COLOR].AravisRedGain = current.GainRed;
                    camobj.AutoAdjustSettingList[COLOR].AravisGreenGain = current.GainGreen;
                    camobj.AutoAdjustSettingList[COLOR].AravisBlueGain = current.GainBlue;
                }
                else if (iIANikonCamDevice != null)
                {
                    if (!_stopThread)
                    {
                        camCalibSrv = new CameraCalibService();
                        camCalibSrv.ExecuteAutoExposure(param, camDevice);
                    }
                    // Color pattern is shown for autofocus; then only the middle output is white
                    // for the manual white-balance preset.
                    SetAllFmpTestPattern(contentArea, "ColorPattern");

                    ExecuteAutoFocus();

                    if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                    {
                        int stack = 0;
                        List<string> projectot_id_list = new List<string>();

                        // One projector is collected per layout entry. Example: Stacks 2 with
                        // three entries gives DevicseID[1] of each entry, three IDs in all.
                        for (int num = 0; num < contentArea.PjLayoutInfo.PjLayoutList.Count; num++)
                        {
                            // Stacks is 1-based here: 0 or 1 both pick the first device of each
                            // layout entry.
                            if (Stacks > 0)
                            {
                                stack = Stacks - 1;
                            }
                            else
                            {
                                stack = 0;
                            }
                            var projector_id = contentArea.PjLayoutInfo.PjLayoutList[num].DevicseID[stack];
                            projectot_id_list.Add(projector_id);

                        }

                        //どこか座標が、白表示
                        int index = (projectot_id_list.Count - 1) / 2;
                        // Example: four IDs give index (4-1)/2 = 1, so the second projector shows
                        // White and the others Black. Five IDs give index 2, the exact middle.
                        for (int no = 0; no < projectot_id_list.Count; no++)
                        {
                            // The controller is resolved per ID and cast directly. An ID whose
                            // controller is not a ProjectorController would throw and fail the
                            // run.
                            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectot_id_list[no]);

                            if (index == no)
                            {
                                controller.SetTestPattern("White");
                            }
                            else
                            {
                                controller.SetTestPattern("Black");
                            }
                        }
                    }
                    else
                    {
                        //どこか座標が、白表示
                        var index = (contentArea.PjLayoutInfo.PjLayoutList.Count - 1) / 2;

                        for (int no = 0; no < contentArea.PjLayoutInfo.PjLayoutList.Count; no++)
                        {
                            // Always uses the first device of each entry, ignoring Stacks, unlike
                            // SetAllFmpTestPattern.
                            var fmp_output_id = contentArea.PjLayoutInfo.PjLayoutList[no].DevicseID[0];
                            // Entries that are not FmpOutput are skipped and stay on their
                            // previous pattern.
                            var fmp_output = MasterDataManager.Default.GetObject(fmp_output_id) as FmpOutput;

                            if (fmp_output != null)
                            {
                                FmpController controller = GetFmpControllerByOutput(fmp_output_id);
                                int outputIndex = GetFmpOutputIndex(fmp_output_id);

                                // index is a position in PjLayoutList. Example: three entries give
                                // index 1, so the middle output is White and outputs 0 and 2 are
                                // Black.
                                if (index == no)
                                {
                                    controller.SetTestPattern("White", outputIndex, false);
                                }
                                else
                                {
                                    controller.SetTestPattern("Black", outputIndex, false);
                                }
                            }
                        }
                    }

                    // Runs while only one output is white, so the preset is taken from that
                    // output's light.
                    ExcuteWBManualSetup();

                    // Outputs go back to white before the frame used to store the final Nikon
                    // settings.
                    SetAllFmpTestPattern(contentArea, "White");

                    // Grabs a frame through a short capture burst so the camera's state settles
                    // before its settings are read.
                    NikonCaptureOneFrame();

                    //カメラの設定値を取得して、セーブする
                    IIANikonCamSetting nikonCamSetting = nikonCamDeviceControlService.GetCamSetting(iIANikonCamDevice);

                    camobj.AutoAdjustSettingList[COLOR].NikonWBMode = nikonCamSetting.WBMode;
                    camobj.AutoAdjustSettingList[COLOR].NikonWBFluorescentType = nikonCamSetting.WBFluorescentType;
                    camobj.AutoAdjustSettingList[COLOR].NikonShutterSpeed = nikonCamSetting.ShutterSpeed;
                    camobj.AutoAdjustSettingList[COLOR].NikonAperture = nikonCamSetting.Aperture;
                    camobj.AutoAdjustSettingList[COLOR].NikonSensitivity = nikonCamSetting.Sensitivity;
                }

                // Snapshots the updated COLOR slot into the pre-setting list for exposureType.
                // This is reached only on success, because any exception jumps past it.
                SavePreCamSetting(exposureType);
                ret = 0;
            }
            catch (Exception e)
            {
                // Example: a first error code of 0x00012003 returns 0x2003. Any other exception
                // type returns -1.
                if (e is IIAAutoAdjustException)
                {
                    IIAAutoAdjustException e1 = e as IIAAutoAdjustException;
                    if (e1.ErrorCodeList.Count != 0)
                    {
                        // Only the low 16 bits of the first error code are returned. An adjust
                        // exception with an empty code list leaves ret at -1.
                        ret = ((int)e1.ErrorCodeList[0] & 0xffff);
                    }
                }
                else
                {
                    ret = -1;
                }

            }
            finally
            {
                // The screenshot is taken on failure as well as success, before the outputs are
                // restored.
                if (contentArea != null)
                {
                    // Runs before restoring, while the outputs still show the last pattern. An
                    // exception thrown here would skip the cleanup steps below.
                    CaptureImage(cameraId, contentArea, "Exposure_image.jpg");
                }
                // Clears a cancel request so the next run starts normally.
                _stopThread = false;
                if (camCalibSrv != null)
                {
                    camCalibSrv.Dispose();
                    camCalibSrv = null;
                }
                // A null dictionary means the failure came before any output was neutralised, so
                // there is nothing to restore.
                if (contentArea != null && ManualAdjustmentOldSettings != null)
                {
                    if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                    {
                        AllPJEndCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                    }
                    else
                    {
                        AllFmpOutputEndCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                    }
                }
                // Outputs are turned off at the end whenever an area was found, even when restoring was skipped.
                if (contentArea != null)
                {
                    SetAllFmpTestPattern(contentArea, "OFF");
                }
            }
            return ret;
        }

        /// <summary>
        /// Auto-exposure for the black-level slot. A non-empty rect comes in image pixels and is
        /// converted to a normalised rect; an empty rect falls back to the centre 20%. Unlike the
        /// colour pass, this always uses the FmpOutput path, even for projector areas, and leaves
        /// the test pattern as set.
        /// </summary>
        public int ExecuteAutoExposureBlackOnsite(string cameraId, ExposureType exposureType, RmiaRect rect)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return -1;
            }

            int ret = -1;
            // camCalibSrv is replaced again before the calibration call below. Whichever instance
            // is in the field when finally runs is the one disposed.
            camCalibSrv = new CameraCalibService();
            ContentsOutlineObject contentArea = null;
            // The slot values and SettingInfo.ImageWidth/ImageHeight read below come from this
            // object. The image size must be non-zero for the pixel conversion.
            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;
            Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> ManualAdjustmentOldSettings = null;

            try
            {
                /// 調整対象のコンテンツエリアを特定する
                contentArea = SearchContentOutline(this.Objectid);

                ManualAdjustmentOldSettings = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();

                // Neutralises outputs through the FmpOutput routine whatever the area type.
                // Entries that are not FmpOutput get an empty saved entry and are otherwise left
                // alone.
                AllFmpOutputStartCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                // Black goes to the Stacks-selected device of every entry, FmpOutput or projector,
                // so black level is measured on a dark screen.
                SetAllFmpTestPattern(contentArea, "Black");

                RmiaAutoExposureParam param = new RmiaAutoExposureParam();
                IIACamObject camDevice = new IIACamObject();

                // Either dimension at 0 or below selects the default centre rectangle, so a
                // zero-sized rect counts as "no area given".
                if (rect.Size.Width > 0 && rect.Size.Height > 0)
                {
                    double adj = 0.5;

                    // Converts pixels to normalised values and keeps only the central half of the
                    // area. Example: image 1000 wide, X=200, W=400 becomes X=0.2, W=0.4, then
                    // X=0.3, W=0.2. The caller's rect object is modified.
                    rect.Position.X /= camobj.SettingInfo.ImageWidth;
                    rect.Position.Y /= camobj.SettingInfo.ImageHeight;

                    rect.Size.Width /= camobj.SettingInfo.ImageWidth;
                    rect.Size.Height /= camobj.SettingInfo.ImageHeight;

                    rect.Position.X += (1.0 - adj) * rect.Size.Width / 2.0;
                    // Y follows the same steps: image height 800, Y=400, H=200 gives Y=0.5,
                    // H=0.25, then Y=0.5625, H=0.125.
                    rect.Position.Y += (1.0 - adj) * rect.Size.Height / 2.0;

                    rect.Size.Width *= adj;
                    rect.Size.Height *= adj;

                    param.AnalizeTargetRect = rect;
                }
                else
                {
                    param.AnalizeTargetRect = new RmiaRect()
                    {
                        Position = new RmiaPosition2D()
                        {
                            X = 0.4,
                            Y = 0.4
                        },
                        Size = new RmiaSize2D()
                        {
                            Width = 0.2,
                            Height = 0.2
                        }
                    };
                }

                // The black pass allows a darker lower bound (64) than the colour pass (128).
                param.minColor = new RmiaColorRGB()
                {
                    R = 64,
                    G = 64,
                    B = 64,
                    A = 0
                };
                param.maxColor = new RmiaColorRGB()
                {
                    R = 240,
                    G = 240,
                    B = 240,
                    A = 0
                };
                // Selects the BLACK slot for the service, matching the slot read from and written
                // to here.
                param.lMode = BLACK;
                if (iIAAravisCamDevice != null)
                {
                    // Starts from the stored BLACK values. Until a black pass or a BLACK setter
                    // runs, these equal the values seeded by Connect.
                    param.lAravisSS = camobj.AutoAdjustSettingList[BLACK].AravisShutterSpeed;
                    param.lAravisFPSx100 = camobj.AutoAdjustSettingList[BLACK].AravisFrameRate;
                    param.lAnalogGain = camobj.AutoAdjustSettingList[BLACK].AravisAnalogGain;
                    param.lDigitalGain = camobj.AutoAdjustSettingList[BLACK].AravisDigitalGain;
                    param.lGainR = camobj.AutoAdjustSettingList[BLACK].AravisRedGain;
                    param.lGainG = camobj.AutoAdjustSettingList[BLACK].AravisGreenGain;
                    param.lGainB = camobj.AutoAdjustSettingList[BLACK].AravisBlueGain;
                    param.lMultiThreadNum = 4;
                }
                else if (iIANikonCamDevice != null)
                {
                    param.szNikonSS = camobj.AutoAdjustSettingList[BLACK].NikonShutterSpeed;
                    param.lWbMode = camobj.AutoAdjustSettingList[BLACK].NikonWBMode;
                    param.lWbFluorType = camobj.AutoAdjustSettingList[BLACK].NikonWBFluorescentType;
                    param.szISO = camobj.AutoAdjustSettingList[BLACK].NikonSensitivity;
                    param.lFNumber = camobj.AutoAdjustSettingList[BLACK].NikonAperture;
                    param.lMultiThreadNum = 4;
                }

                camDevice.AravisCamDevice = iIAAravisCamDevice;
                camDevice.NikonCamDevice = iIANikonCamDevice;

                // Live capture is started for both device types here, unlike the colour pass,
                // where the iIANikonCamDevice path does not start it.
                StartCameraLive();
                // Gives live capture 500 ms to deliver frames before analysis starts.
                System.Threading.Thread.Sleep(500);
                if (!_stopThread)
                {
                    camCalibSrv = new CameraCalibService();
                    camCalibSrv.ExecuteAutoExposure(param, camDevice);
                }

                // Stopped before the settings are read back, so the stored values are those left
                // on the device when calibration ended.
                StopCameraLive();

                if (iIAAravisCamDevice != null)
                {
                    IIAAravisCamSetting current = aravisCamDeviceControlService.GetCamSetting(iIAAravisCamDevice);

                    camobj.AutoAdjustSettingList[BLACK].AravisShutterSpeed = current.ShutterSpeed;
                    camobj.AutoAdjustSettingList[BLACK].AravisFrameRate = current.FrameRate;
                    camobj.AutoAdjustSettingList[BLACK].AravisAnalogGain = current.GainAnalog;
                    camobj.AutoAdjustSettingList[BLACK].AravisDigitalGain = current.GainDigital;
                    camobj.AutoAdjustSettingList[BLACK].AravisRedGain = current.GainRed;
                    camobj.AutoAdjustSettingList[BLACK].AravisGreenGain = current.GainGreen;
                    camobj.AutoAdjustSettingList[BLACK].AravisBlueGain = current.GainBlue;
                }
                else if (iIANikonCamDevice != null)
                {
                    // Read directly, without the frame grab that the colour pass uses before
                    // reading.
                    IIANikonCamSetting nikonCamSetting = nikonCamDeviceControlService.GetCamSetting(iIANikonCamDevice);

                    camobj.AutoAdjustSettingList[BLACK].NikonWBMode = nikonCamSetting.WBMode;
                    camobj.AutoAdjustSettingList[BLACK].NikonWBFluorescentType = nikonCamSetting.WBFluorescentType;
                    camobj.AutoAdjustSettingList[BLACK].NikonShutterSpeed = nikonCamSetting.ShutterSpeed;
                    camobj.AutoAdjustSettingList[BLACK].NikonAperture = nikonCamSetting.Aperture;
                    camobj.AutoAdjustSettingList[BLACK].NikonSensitivity = nikonCamSetting.Sensitivity;
                }

                // Snapshots the BLACK slot only when exposureType is BlackLevel. Other types
                // snapshot the COLOR slot, which this pass did not change.
                SavePreCamSetting(exposureType);

                ret = 0;

            }
            catch (Exception e)
            {
                if (e is IIAAutoAdjustException)
                {
                    IIAAutoAdjustException e1 = e as IIAAutoAdjustException;
                    if (e1.ErrorCodeList.Count != 0)
                    {
                        ret = ((int)e1.ErrorCodeList[0] & 0xffff);
                    }
                }
                else
                {
                    ret = -1;
                }
            }
            finally
            {
                // No screenshot and no OFF pattern here. The outputs keep their Black pattern
                // after the restore.
                _stopThread = false;
                if (camCalibSrv != null)
                {
                    camCalibSrv.Dispose();
                    camCalibSrv = null;
                }
                // Restores through the FmpOutput routine, matching the start step above, for both
                // area types.
                if (contentArea != null && ManualAdjustmentOldSettings != null)
                {
                    AllFmpOutputEndCameraAEMode(contentArea, ManualAdjustmentOldSettings);
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies the current device exposure into the COLOR slot only. There is no status gate,
        /// and nothing is saved to the pre-setting lists.
        /// </summary>
        public void GetCameraSetting()
        {
            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;
            if (iIAAravisCamDevice != null)
            {
                IIAAravisCamSetting camSetting = aravisCamDeviceControlService.GetCamSetting(iIAAravisCamDevice);
                camobj.AutoAdjustSettingList[COLOR].AravisShutterSpeed = camSetting.ShutterSpeed;
                camobj.AutoAdjustSettingList[COLOR].AravisFrameRate = camSetting.FrameRate;
                camobj.AutoAdjustSettingList[COLOR].AravisAnalogGain = camSetting.GainAnalog;
                camobj.AutoAdjustSettingList[COLOR].AravisDigitalGain = camSetting.GainDigital;
                camobj.AutoAdjustSettingList[COLOR].AravisRedGain = camSetting.GainRed;
                camobj.AutoAdjustSettingList[COLOR].AravisGreenGain = camSetting.GainGreen;
                camobj.AutoAdjustSettingList[COLOR].AravisBlueGain = camSetting.GainBlue;
            }
            else
            if (iIANikonCamDevice != null)
            {
                //カメラの設定値を取得して、セーブする
                IIANikonCamSetting nikonCamSetting = nikonCamDeviceControlService.GetCamSetting(iIANikonCamDevice);
                camobj.AutoAdjustSettingList[COLOR].NikonWBMode = nikonCamSetting.WBMode;
                camobj.AutoAdjustSettingList[COLOR].NikonWBFluorescentType = nikonCamSetting.WBFluorescentType;
                camobj.AutoAdjustSettingList[COLOR].NikonShutterSpeed = nikonCamSetting.ShutterSpeed;
                camobj.AutoAdjustSettingList[COLOR].NikonAperture = nikonCamSetting.Aperture;
                camobj.AutoAdjustSettingList[COLOR].NikonSensitivity = nikonCamSetting.Sensitivity;
            }
        }

        /// <summary>
        /// Loads the stored settings for the given exposure type into the matching slot. DetectGrid
        /// and ColorAdjust both feed COLOR, BlackLevelAdjust feeds BLACK. Returns false when
        /// nothing was stored or no device is open. Only the exposure-related fields are copied.
        /// </summary>
        public bool GetCameraSettingFromPre(ExposureType type)
        {
            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            // Replaced by a clone when a snapshot exists. When none exists, Idx stays -1 and this
            // empty object is never read.
            CamSettingInformation camsetting = new CamSettingInformation();
            int Idx = -1;
            bool ret = false;

            switch (type)
            {
                case ExposureType.DetectGrid:
                    if (camobj.PreCamSettingDetectGridList.Count > 0)
                    {
                        // Each list holds at most one entry, which SavePreCamSetting enforces, so
                        // index 0 is the latest snapshot.
                        camsetting = camobj.PreCamSettingDetectGridList[0].Clone();
                        Idx = COLOR;
                    }
                    break;
                case ExposureType.ColorAdjust:
                    if (camobj.PreCamSettingColorAdjustList.Count > 0)
                    {
                        camsetting = camobj.PreCamSettingColorAdjustList[0].Clone();
                        Idx = COLOR;
                    }
                    break;
                case ExposureType.BlackLevel:
                    if (camobj.PreCamSettingBlackLevelList.Count > 0)
                    {
                        camsetting = camobj.PreCamSettingBlackLevelList[0].Clone();
                        Idx = BLACK;
                    }
                    break;
            }

            // The copy needs both a stored snapshot and an open handle. Which fields are copied
            // depends on the handle, not on which fields the snapshot holds.
            if (Idx >= 0)
            {
                if (iIAAravisCamDevice != null)
                {
                    camobj.AutoAdjustSettingList[Idx].AravisShutterSpeed = camsetting.AravisShutterSpeed;
                    camobj.AutoAdjustSettingList[Idx].AravisFrameRate = camsetting.AravisFrameRate;
                    camobj.AutoAdjustSettingList[Idx].AravisAnalogGain = camsetting.AravisAnalogGain;
                    camobj.AutoAdjustSettingList[Idx].AravisDigitalGain = camsetting.AravisDigitalGain;
                    camobj.AutoAdjustSettingList[Idx].AravisRedGain = camsetting.AravisRedGain;
                    camobj.AutoAdjustSettingList[Idx].AravisGreenGain = camsetting.AravisGreenGain;
                    camobj.AutoAdjustSettingList[Idx].AravisBlueGain = camsetting.AravisBlueGain;
                    ret = true;
                }
                else if (iIANikonCamDevice != null)
                {
                    camobj.AutoAdjustSettingList[Idx].NikonWBMode = camsetting.NikonWBMode;
                    camobj.AutoAdjustSettingList[Idx].NikonWBFluorescentType = camsetting.NikonWBFluorescentType;
                    camobj.AutoAdjustSettingList[Idx].NikonShutterSpeed = camsetting.NikonShutterSpeed;
                    camobj.AutoAdjustSettingList[Idx].NikonAperture = camsetting.NikonAperture;
                    camobj.AutoAdjustSettingList[Idx].NikonSensitivity = camsetting.NikonSensitivity;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Keeps exactly one snapshot per exposure type, cloned so later edits to the slot do not
        /// change it.
        /// </summary>
        public void SavePreCamSetting(ExposureType type)
        {
            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            // An ExposureType not listed here saves nothing and leaves every list unchanged.
            switch (type)
            {
                case ExposureType.DetectGrid:
                    camobj.PreCamSettingDetectGridList.Clear();
                    // Clone keeps the snapshot apart from the slot, so later setters writing to
                    // the slot leave it unchanged.
                    camobj.PreCamSettingDetectGridList.Add(camobj.AutoAdjustSettingList[COLOR].Clone());
                    break;
                case ExposureType.ColorAdjust:
                    camobj.PreCamSettingColorAdjustList.Clear();
                    camobj.PreCamSettingColorAdjustList.Add(camobj.AutoAdjustSettingList[COLOR].Clone());
                    break;
                case ExposureType.BlackLevel:
                    camobj.PreCamSettingBlackLevelList.Clear();
                    camobj.PreCamSettingBlackLevelList.Add(camobj.AutoAdjustSettingList[BLACK].Clone());
                    break;
            }
        }

        /// <summary>
        /// Scans the areas in list order and returns the first one whose CamLayoutList has an entry
        /// with this exact camera ID, using ordinal string ==. Returns null when the ID is in none.
        /// </summary>
        private ContentsOutlineObject SearchContentOutline(string cameraId)
        {
            List<ContentsOutlineObject> contentOutLineList = MasterDataManager.Default.ContentAreaList(false);
            foreach (ContentsOutlineObject contentsOutlineObject in contentOutLineList)
            {
                foreach (CamLayout camlayout in contentsOutlineObject.CamLayoutInfo.CamLayoutList)
                {
                    if (camlayout.CameraID == cameraId)
                    {
                        return contentsOutlineObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Saves each output's geometry, edge blending, blend mode, masking and colour matching
        /// state, then neutralises them in parallel. Only settings that could be read are stored. A
        /// duplicate output ID makes Add throw before any task starts. Task failures are swallowed,
        /// so restore covers only what was recorded.
        /// </summary>
        private int AllFmpOutputStartCameraAEMode(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int ret = 0;

            List<Task> allTaskList = new List<Task>();

            for (int num = 0; num < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; num++)
            {
                // Declared inside the loop body, so each task lambda captures its own copies and
                // parallel outputs do not share them.
                IIAPjCmdValueSet? valueSet;
                FmpController controller;
                int outputIndex;
                IIAPjCmdValueSet newValueSet;

                // Only the first device of each layout entry is handled. Stacked outputs at higher
                // indices are neither saved nor neutralised.
                string outputId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[0];

                {
                    BaseObject device = MasterDataManager.Default.GetObject(outputId);
                    Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                    // The entry is added before the type check, so restore can look up every
                    // listed ID.
                    oldSettings.Add(outputId, settings);

                    if (device is FmpOutput)
                    {
                        controller = GetFmpControllerByOutput(outputId);
                        outputIndex = GetFmpOutputIndex(outputId);

                        newValueSet = new IIAPjCmdValueSet();

                        // The five get/set pairs stay sequential within one output, and outputs
                        // run in parallel. Each task only writes to its own settings dictionary.
                        allTaskList.Add(Task.Run(() =>
                        {
                            valueSet = controller.GetGeometoryMode(outputIndex);
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Geo", valueSet.Value);
                                // The value read for geometry is reused as the template for the
                                // later Set calls. If the geometry read returns nothing, a default
                                // IIAPjCmdValueSet is used with valueIdx set to 0.
                                newValueSet = ((IIAPjCmdValueSet)valueSet);
                                // Geometry is switched to index 1 while measuring; the other
                                // settings use index 0.
                                newValueSet.valueIdx = 1;
                                controller.SetGeometoryMode(outputIndex, newValueSet);
                            }
                            // Each setting is changed only when its read returns a value, and that
                            // value is recorded first. A failed read leaves the setting untouched
                            // and unrecorded.
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("EB", valueSet.Value);
                                newValueSet.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, newValueSet);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex);
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Black", valueSet.Value);
                                newValueSet.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex, newValueSet);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex);
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Masking", valueSet.Value);
                                newValueSet.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, newValueSet);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex);
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Color", valueSet.Value);
                                newValueSet.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex, newValueSet);
                            }
                        }));
                    }
                }
            }

            try
            {
                // Blocks until every output task has finished, so the caller's next test pattern
                // sees the neutralised state.
                Task.WaitAll(allTaskList.ToArray());
            }
            catch(AggregateException ae)
            {
                // Task exceptions end up here and are dropped. A task that stopped early recorded
                // only the keys added before it failed.
                foreach( Exception ex in ae.InnerExceptions){
                }
            }

            return ret;
        }

        /// <summary>
        /// Restores what the start step saved. Geometry is first forced to index 2, which the code
        /// marks as Standard, with a 100 ms pause, and is then set back to the saved mode only if
        /// that differs. Exceptions from the tasks propagate from WaitAll here, unlike in the start
        /// step.
        /// </summary>
        private int AllFmpOutputEndCameraAEMode(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int ret = 0;

            List<System.Threading.Tasks.Task> allTaskList = new List<System.Threading.Tasks.Task>();

            for (int num = 0; num < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; num++)
            {
                Dictionary<string, IIAPjCmdValueSet> settings;

                FmpController controller;
                int outputIndex;

                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[0];
                // Only FmpOutput devices are restored. This matches the start step, where other
                // device types got an empty entry and no changes.
                BaseObject device = MasterDataManager.Default.GetObject(pjObjId);
                if (device is FmpOutput)
                {
                    controller = GetFmpControllerByOutput(pjObjId);
                    outputIndex = GetFmpOutputIndex(pjObjId);
                    settings = new Dictionary<string, IIAPjCmdValueSet>();

                    // IDs missing from the dictionary are skipped, so passing a dictionary from
                    // another area restores nothing on unmatched outputs.
                    if (oldSettings.ContainsKey(pjObjId))
                    {
                        allTaskList.Add(System.Threading.Tasks.Task.Run(() =>
                        {
                            Dictionary<string, IIAPjCmdValueSet> _settings = new Dictionary<string, IIAPjCmdValueSet>();
                            IIAPjCmdValueSet newValueSet = new IIAPjCmdValueSet();
                            // Each task only reads the shared dictionary, so the parallel tasks do
                            // not modify oldSettings.
                            _settings = oldSettings[pjObjId];
                            IIAPjCmdValueSet lastValueSets;
                            newValueSet.valueIdx = 2; //Standard
                            controller.SetGeometoryMode(outputIndex, newValueSet);
                            System.Threading.Thread.Sleep(100);
                            if (_settings != null && _settings.ContainsKey("Geo"))
                            {
                                lastValueSets = _settings["Geo"];
                                // Example: saved Geo valueIdx 0 differs from 2, so geometry is set
                                // back to 0. A saved valueIdx of 2 needs no second call.
                                if (newValueSet.valueIdx != lastValueSets.valueIdx)
                                {
                                    controller.SetGeometoryMode(outputIndex, lastValueSets);
                                }
                            }
                            if (_settings != null && _settings.ContainsKey("EB"))
                            {
                                lastValueSets = _settings["EB"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, lastValueSets);
                            }
                            if (_settings != null && _settings.ContainsKey("Black"))
                            {
                                lastValueSets = _settings["Black"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex, lastValueSets);
                            }
                            if (_settings != null && _settings.ContainsKey("Masking"))
                            {
                                lastValueSets = _settings["Masking"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, lastValueSets);
                            }
                            if (_settings != null && _settings.ContainsKey("Color"))
                            {
                                lastValueSets = _settings["Color"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex, lastValueSets);
                            }

                        }));
                    }
                }
            }

            // Waits for all restores. An exception thrown inside a task propagates from here to
            // the caller, and in the exposure methods that happens inside finally.
            System.Threading.Tasks.Task.WaitAll(allTaskList.ToArray());

            return ret;
        }

        /// <summary>
        /// Projector version of the start step. It walks every stacked device (PjLayoutNumS per
        /// layout entry), and it also saves the colour temperature mode and switches to Original.
        /// Failures inside tasks are swallowed.
        /// </summary>
        private int AllPJStartCameraAEMode(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int ret = 0;

            List<System.Threading.Tasks.Task> allTaskList = new List<System.Threading.Tasks.Task>();

            for (int num = 0; num < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; num++)
            {
                // Every device of every entry is visited. Example: PjLayoutNumS 2 with three
                // entries gives six IDs, each with its own task.
                var stack = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;  //縦スタック数を取得
                for (int jj = 0; jj < stack; jj++)
                {
                    var pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[jj];
                    BaseObject device = MasterDataManager.Default.GetObject(pjObjId);
                    var settings = new Dictionary<string, IIAPjCmdValueSet>();
                    // Added before the type check, so an ID listed twice throws here before its
                    // duplicate task is created.
                    oldSettings.Add(pjObjId, settings);
                    if (device is ProjectorObject)
                    {
                        allTaskList.Add(System.Threading.Tasks.Task.Run(() =>
                        {
                            // The controller is resolved inside the task, so a failed lookup only
                            // fails that projector's task, and the error is later dropped by the
                            // catch below.
                            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                            IIAPjCmdValueSet? valueSet;
                            IIAPjCmdValueSet valueSets;
                            valueSets = new IIAPjCmdValueSet();
                            valueSet = controller.GetGeometoryMode();
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Geo", valueSet.Value);
                                // Unlike the FmpOutput path, geometry is set to valueIdx 0. The
                                // same value object then serves as the template for the other four
                                // settings.
                                valueSets = valueSet.Value;
                                valueSets.valueIdx = 0;
                                controller.SetGeometoryMode(valueSets);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("EB", valueSet.Value);
                                valueSets.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", valueSets);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Black", valueSet.Value);
                                valueSets.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", valueSets);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Masking", valueSet.Value);
                                valueSets.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", valueSets);
                            }
                            valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
                            if (valueSet != null && valueSet.HasValue)
                            {
                                settings.Add("Color", valueSet.Value);
                                valueSets.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", valueSets);
                            }
                            // The mode is stored as an IIAPjCmdValueSet with the mode index and
                            // the mode's value as text. AllPJEndCameraAEMode uses that text to
                            // pick custom or preset restore.
                            IIAPjCmdValueSetOther? valueOtherSet = controller.GetColorTemperatureMode();
                            if (valueOtherSet != null && valueOtherSet.HasValue)
                            {
                                IIAPjCmdValueSet valueOtherSets = new IIAPjCmdValueSet();
                                valueOtherSets.valueIdx = valueOtherSet.Value.valueIdx;
                                valueOtherSets.valueName = valueOtherSet.Value.Value.ToString();
                                valueSet = valueOtherSets;
                                if (valueSet != null && valueSet.HasValue)
                                {
                                    // If Original is not in the list, IndexOf yields -1 and that
                                    // value is sent as is.
                                    int idx = controller.GetColorTemperatureModeList().IndexOf(ColorTemperatureMode.Default);
                                    // Recorded just before the switch. If the list query throws,
                                    // the key is missing and the end step leaves the colour
                                    // temperature as it is.
                                    settings.Add("ColorPicture", valueSet.Value);
                                    controller.SetColorTemperatureMode(idx);
                                }
                            }

                        }));
                    }
                }
            }

            try
            {
                // Same swallow rule as the FmpOutput start step. Only the keys recorded before a
                // failure are restored.
                Task.WaitAll(allTaskList.ToArray());
            }
            catch (AggregateException ae)
            {
                foreach (Exception ex in ae.InnerExceptions)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Restores per projector in parallel. A saved custom colour temperature (name "0") is set
        /// through the custom-value call; any other mode is set by its index alone.
        /// </summary>
        private int AllPJEndCameraAEMode(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int ret = 0;

            List<System.Threading.Tasks.Task> allTaskList = new List<System.Threading.Tasks.Task>();

            for (int num = 0; num < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; num++)
            {
                var stack = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;  //縦スタック数を取得
                // Walks the same devices as the start step, so every ID it saved can be found
                // again.
                for (int jj = 0; jj < stack; jj++)
                {
                    var pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[jj];
                    BaseObject device = MasterDataManager.Default.GetObject(pjObjId);
                    if (device is ProjectorObject)
                    {
                        allTaskList.Add(System.Threading.Tasks.Task.Run(() =>
                        {
                            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                            Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                            // The lookup runs inside each task, and the tasks only read the shared
                            // dictionary.
                            if (oldSettings.ContainsKey(pjObjId))
                            {
                                settings = oldSettings[pjObjId];
                                IIAPjCmdValueSet valueSets;
                                if (settings != null && settings.ContainsKey("Geo"))
                                {
                                    valueSets = settings["Geo"];
                                    // Geometry goes straight back to the saved value, with no
                                    // intermediate Standard step as in the FmpOutput path.
                                    controller.SetGeometoryMode(valueSets);
                                }
                                if (settings != null && settings.ContainsKey("EB"))
                                {
                                    valueSets = settings["EB"];
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", valueSets);
                                }
                                if (settings != null && settings.ContainsKey("Black"))
                                {
                                    valueSets = settings["Black"];
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", valueSets);
                                }
                                if (settings != null && settings.ContainsKey("Masking"))
                                {
                                    valueSets = settings["Masking"];
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", valueSets);
                                }
                                if (settings != null && settings.ContainsKey("Color"))
                                {
                                    valueSets = settings["Color"];
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", valueSets);
                                }
                                if (settings.ContainsKey("ColorPicture"))
                                {
                                    valueSets = settings["ColorPicture"];

                                    //Check if custom temperature and adjust it if needed
                                    if (!string.IsNullOrEmpty( valueSets.valueName) && valueSets.valueName.Equals("0"))
                                    {
                                        // The name is known to be "0" here, so the value passed is
                                        // 0.
                                        var value = Convert.ToInt32(valueSets.valueName);
                                        controller.SetColorTemperatureCustomValue(valueSets.valueIdx, value);
                                    }
                                    else
                                    {
                                        // Restores by index alone. valueIdx is the index recorded
                                        // at start time, so this relies on the mode list order
                                        // being unchanged.
                                        controller.SetColorTemperatureMode(valueSets.valueIdx);
                                    }
                                }
                            }
                        }));
                    }
                }
            }

            System.Threading.Tasks.Task.WaitAll(allTaskList.ToArray());

            return ret;
        }

        /// <summary>
        /// Sets one pattern on the device chosen by Stacks (1-based, 0 treated as 1) of every
        /// layout entry. It handles both FmpOutput and projector entries and blocks until all are
        /// done. contentsOutlineObject must not be null.
        /// </summary>
        private int SetAllFmpTestPattern(ContentsOutlineObject contentsOutlineObject, string testPattern)
        {
            int ret = 0;
            // Recomputed per entry, but Stacks is read each time, so all entries use the same
            // index unless Stacks changes during the loop.
            int idx = 0;
            List<Task> allTaskList = new List<Task>();
            for (int num = 0; num < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; num++)
            {
                if (Stacks > 0)
                {
                    idx = Stacks - 1;
                }
                else
                {
                    idx = 0;
                }
                // Example: Stacks 3 selects DevicseID[2]. The entry must have at least that many
                // devices, or the indexer throws before any task starts.
                string outputId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[idx];
                BaseObject device = MasterDataManager.Default.GetObject(outputId);
                if (device is FmpOutput)
                {
                    FmpController controller = GetFmpControllerByOutput(outputId);
                    int outputIndex = GetFmpOutputIndex(outputId);
                    // A null pattern skips only FmpOutput entries. Projector entries are still
                    // sent the null value.
                    if (testPattern != null)
                    {
                        allTaskList.Add(Task.Run(() =>
                        {
                            controller.SetTestPattern(testPattern, outputIndex, false);
                        }));
                    }
                }
                else if (device is ProjectorObject)
                {
                    var pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[idx];
                    // The controller is resolved on the calling thread, and only the pattern call
                    // runs in the task.
                    ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                    allTaskList.Add(Task.Run(() =>
                    {
                        controller.SetTestPattern(testPattern);
                    }));
                }
            }

            // Blocks until every pattern call finishes. Exceptions from the tasks propagate to the
            // caller as an AggregateException.
            Task.WaitAll(allTaskList.ToArray());

            return ret;
        }

        /// <summary>
        /// Sets the pattern on every stacked projector of every layout entry, whatever Stacks is.
        /// </summary>
        private int SetAllPJTestPattern(ContentsOutlineObject contentsOutlineObject, string testPattern)
        {
            int ret = 0;

            List<Task> allTaskList = new List<Task>();
            for (int num = 0; num < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; num++)
            {
                // Example: PjLayoutNumS 2 and four entries send the pattern to eight projectors,
                // where SetAllFmpTestPattern would send it to four devices.
                var stack = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;  //縦スタック数を取得
                for (int jj = 0; jj < stack; jj++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[num].DevicseID[jj];
                    BaseObject device = MasterDataManager.Default.GetObject(pjObjId);
                    if (device is ProjectorObject)
                    {
                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                        allTaskList.Add(Task.Run(() =>
                        {
                            // Each task captures its own controller and testPattern from its loop
                            // iteration.
                            controller.SetTestPattern(testPattern);
                        }));
                    }
                }
            }

            Task.WaitAll(allTaskList.ToArray());

            return ret;
        }


        /// <summary>
        /// Setters store the value in both the chosen slot and SettingInfo, then queue a command.
        /// The camera is updated asynchronously by ProcessCmdCallback, which reads the slot at that
        /// time. colorOrBlack true selects COLOR.
        /// </summary>
        public void SetAravisShutterSpeed(int shutterSpeedValue, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            // Example: colorOrBlack false gives Idx 1, the BLACK slot, and the queued command
            // carries idx 1 so ProcessCmdCallback reads the same slot.
            int Idx = colorOrBlack ? COLOR : BLACK;
            camobj.AutoAdjustSettingList[Idx].AravisShutterSpeed = shutterSpeedValue;
            camobj.SettingInfo.AravisShutterSpeed = shutterSpeedValue;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
                aravisShutterSpeed = true,
            };
            SendCommand(cmd);
        }

        /// <summary>
        /// Unlike Connect, this method applies no 200 clamp. The value given is stored and later
        /// sent as it is.
        /// </summary>
        public void SetAravisFramerate(int framerateValue, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;
            camobj.AutoAdjustSettingList[Idx].AravisFrameRate = framerateValue;
            camobj.SettingInfo.AravisFrameRate = framerateValue;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
                aravisMaxFrameRate = true,
            };
            SendCommand(cmd);
        }

        /// <summary>
        /// RGBGain（Analog/Digital）の設定 ※アラビス専用
        /// </summary>
        /// <param name="gainType"></param>
        /// <param name="gainValue"></param>
        public void SetGain(AravisCameraVideoProperty gainType, int gainValue, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            // The same idx routes the stored value and the command, so a later slot switch does
            // not redirect an already queued change.
            int Idx = colorOrBlack ? COLOR : BLACK;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
            };

            // A gainType outside the five handled values stores nothing and sends a command with
            // no flags, which triggers no device call when processed.
            if (gainType == AravisCameraVideoProperty.GainRed)
            {
                camobj.AutoAdjustSettingList[Idx].AravisRedGain = gainValue;
                camobj.SettingInfo.AravisRedGain = gainValue;
                cmd.aravisGainRed = true;
            }
            else if (gainType == AravisCameraVideoProperty.GainGreen)
            {
                camobj.AutoAdjustSettingList[Idx].AravisGreenGain = gainValue;
                camobj.SettingInfo.AravisGreenGain = gainValue;
                cmd.aravisGainGreen = true;
            }
            else if (gainType == AravisCameraVideoProperty.GainBlue)
            {
                camobj.AutoAdjustSettingList[Idx].AravisBlueGain = gainValue;
                camobj.SettingInfo.AravisBlueGain = gainValue;
                cmd.aravisGainBlue = true;
            }
            else if (gainType == AravisCameraVideoProperty.GainAnalog)
            {
                camobj.AutoAdjustSettingList[Idx].AravisAnalogGain = gainValue;
                camobj.SettingInfo.AravisAnalogGain = gainValue;
                cmd.aravisAnalogGain = true;
            }else
            if (gainType == AravisCameraVideoProperty.GainDigital)
            {
                camobj.AutoAdjustSettingList[Idx].AravisDigitalGain = gainValue;
                camobj.SettingInfo.AravisDigitalGain = gainValue;
                cmd.aravisDigitalGain = true;
            }

            SendCommand(cmd);
        }

        /// <summary>
        /// No status gate or null check here. The service must exist, and the handle is passed as
        /// it is.
        /// </summary>
        public AravisCameraInfo GetAravisCameraInfo()
        {
            return aravisCamDeviceControlService.GetCameraInfo(iIAAravisCamDevice);
        }

        /// <summary>
        /// Queues all Aravis fields for the slot. The local camInfo copy is filled but not sent;
        /// the command path reads from the slot instead.
        /// </summary>
        public void SetAravisCameraInfo(bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;

            try
            {
                // The slot object is read by reference. The device calls made later by
                // ProcessCmdCallback read this same slot, so any changes made to it before then
                // are what gets sent.
                CamSettingInformation camSetting = camobj.AutoAdjustSettingList[Idx];

                IIAAravisCamSetting camInfo = aravisCamDeviceControlService.GetCamSetting(iIAAravisCamDevice);

                camInfo.ShutterSpeed = camSetting.AravisShutterSpeed;
                camInfo.FrameRate = camSetting.AravisFrameRate;
                camInfo.GainRed = camSetting.AravisRedGain;
                camInfo.GainGreen = camSetting.AravisGreenGain;
                camInfo.GainBlue = camSetting.AravisBlueGain;
                camInfo.GainAnalog = camSetting.AravisAnalogGain;
                camInfo.GainDigital = camSetting.AravisDigitalGain;

                SendCamSettingCommand cmd = new SendCamSettingCommand()
                {
                    idx = Idx,
                    aravisShutterSpeed = true,
                    aravisMaxFrameRate = true,
                    aravisGainRed = true,
                    aravisGainGreen = true,
                    aravisGainBlue = true,
                    aravisAnalogGain = true,
                    aravisDigitalGain = true
                };

                SendCommand(cmd);
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Returns the list object filled by the latest Connect. A later Connect replaces it with a
        /// new list rather than changing this one.
        /// </summary>
        public List<string> NikonShutterSpeedList
        {
            get { return _nikonShutterSpeedList; }
        }
        public List<string> NikonIsoList
        {
            get { return _nikonIsoList; }
        }
        public List<string> NikonFNumberList
        {
            get { return _nikonFNumberList; }
        }

        public void SetNikonWhiteBalance(int wbIndex, int fluIndex, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;
            // The white-balance mode and fluorescent type are stored together, and one
            // nikonWhiteBalance flag pushes both values in one SetWhiteBlance call.
            camobj.AutoAdjustSettingList[Idx].NikonWBMode = wbIndex;
            camobj.AutoAdjustSettingList[Idx].NikonWBFluorescentType = fluIndex;
            camobj.SettingInfo.NikonWBMode = wbIndex;
            camobj.SettingInfo.NikonWBFluorescentType = fluIndex;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
                nikonWhiteBalance = true
            };

            SendCommand(cmd);
        }

        public void SetNikonShutterSpeed(string shutterSpeed, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;
            // Stored as the given string. ProcessCmdCallback passes the slot's string on to
            // SetShutterSpeed without checking it against NikonShutterSpeedList.
            camobj.AutoAdjustSettingList[Idx].NikonShutterSpeed = shutterSpeed;
            camobj.SettingInfo.NikonShutterSpeed = shutterSpeed;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
                nikonShutterSpeed = true
            };

            SendCommand(cmd);
        }

        public void SetNikonIso(string iso, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;
            // ISO is kept in the NikonSensitivity field of both the slot and SettingInfo.
            camobj.AutoAdjustSettingList[Idx].NikonSensitivity = iso;
            camobj.SettingInfo.NikonSensitivity = iso;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
                nikonIso = true
            };

            SendCommand(cmd);
        }

        public void SetNikonFNumber(int fNumberIdx, bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;
            // The index is stored in NikonAperture, which is also what the exposure methods pass
            // as lFNumber.
            camobj.AutoAdjustSettingList[Idx].NikonAperture = fNumberIdx;
            camobj.SettingInfo.NikonAperture = fNumberIdx;

            SendCamSettingCommand cmd = new SendCamSettingCommand()
            {
                idx = Idx,
                nikonFNumber = true
            };

            SendCommand(cmd);
        }
        /// <summary>
        /// Aravis values are written to the device directly and synchronously. Digital gain is not
        /// applied here. Nikon values go through the queued setters, which also overwrite
        /// SettingInfo.
        /// </summary>
        public void SwitchExposureSetting(bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;

            if (iIAAravisCamDevice != null)
            {
                // Applied in the order shutter, frame rate, analog, red, green, blue, all on the
                // calling thread before the method returns.
                aravisCamDeviceControlService.SetShutterSpeed(iIAAravisCamDevice, camobj.AutoAdjustSettingList[Idx].AravisShutterSpeed);
                aravisCamDeviceControlService.SetFrameRate(iIAAravisCamDevice, camobj.AutoAdjustSettingList[Idx].AravisFrameRate);
                aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, 
                                                            AravisCameraVideoProperty.GainAnalog, 
                                                            camobj.AutoAdjustSettingList[Idx].AravisAnalogGain);
                aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, 
                                                            AravisCameraVideoProperty.GainRed, 
                                                            camobj.AutoAdjustSettingList[Idx].AravisRedGain);
                aravisCamDeviceControlService.SetGain(iIAAravisCamDevice,
                                                            AravisCameraVideoProperty.GainGreen, 
                                                            camobj.AutoAdjustSettingList[Idx].AravisGreenGain);
                aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, 
                                                            AravisCameraVideoProperty.GainBlue, 
                                                            camobj.AutoAdjustSettingList[Idx].AravisBlueGain);
            }
            else
            if (iIANikonCamDevice != null)
            {
                // Each setter re-stores the slot's own value and queues one command. The three
                // commands share Idx, so ProcessCmdCallback can merge them into one pass.
                SetNikonShutterSpeed(camobj.AutoAdjustSettingList[Idx].NikonShutterSpeed, colorOrBlack);
                SetNikonFNumber(camobj.AutoAdjustSettingList[Idx].NikonAperture, colorOrBlack);
                SetNikonIso(camobj.AutoAdjustSettingList[Idx].NikonSensitivity, colorOrBlack);
            }
        }

        /// <summary>
        /// Acts only on the Aravis path and passes mode on without storing it in any slot or
        /// SettingInfo.
        /// </summary>
        public void SetColorCorrectionMode(int mode)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;
            if (iIAAravisCamDevice != null)
            {
                aravisCamDeviceControlService.SetColorCorrectionMode(iIAAravisCamDevice, mode);
            }
        }

        /// <summary>
        /// Queues one nikonAllParam command for the slot, which makes ProcessCmdCallback push white
        /// balance, shutter, ISO and aperture from the slot. Exceptions are dropped as in
        /// SetAravisCameraInfo.
        /// </summary>
        public void SetNikonCameraInfo(bool colorOrBlack)
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

            int Idx = colorOrBlack ? COLOR : BLACK;

            try
            {
                CamSettingInformation camSetting = camobj.AutoAdjustSettingList[Idx];

                IIANikonCamSetting camInfo = nikonCamDeviceControlService.GetCamSetting(iIANikonCamDevice);

                camInfo.ShutterSpeed = camSetting.NikonShutterSpeed;
                camInfo.Sensitivity = camSetting.NikonSensitivity;
                camInfo.IsoControl = camSetting.NikonIsoControl;
                camInfo.WBMode = camSetting.NikonWBMode;
                camInfo.WBFluorescentType = camSetting.NikonWBFluorescentType;
                camInfo.MeteringMode = camSetting.NikonMeteringMode;
                camInfo.FocusAreaMode = camSetting.NikonFocusAreaMode;
                camInfo.Aperture = camSetting.NikonAperture;
                camInfo.CompressionLevel = camSetting.NikonCompressionLevel;
                camInfo.ImageSize = camSetting.NikonImageSize;
                camInfo.AutoDistortion = camSetting.NikonAutoDistortion;
                camInfo.AFMode = camSetting.NikonAFMode;
                camInfo.ExposureComp = camSetting.NikonExposureComp;
                camInfo.PictureControl = camSetting.NikonPictureControl;
                camInfo.ShootingMode = camSetting.NikonShootingMode;
                camInfo.AFModeAtLiveView = camSetting.NikonAFModeAtLiveView;
                camInfo.LiveViewStatus = camSetting.NikonLiveViewStatus;
                camInfo.LiveViewImageSize = camSetting.NikonLiveViewImageSize;
                camInfo.LiveViewAF = camSetting.NikonLiveViewAF;
                camInfo.FocusMode = camSetting.NikonFocusMode;
                camInfo.EnableBracketing = camSetting.NikonEnableBracketing;
                camInfo.BatteryLevel = camSetting.NikonBatteryLevel;

                SendCamSettingCommand cmd = new SendCamSettingCommand()
                {
                    idx = Idx,
                    nikonAllParam = true
                };

                SendCommand(cmd);
            }
            catch (Exception e) { }
        }
        /// <summary>
        /// Nikon stills are taken by a short live-capture burst: start, wait 500 ms, stop.
        /// </summary>
        public void NikonCaptureOneFrame()
        {
            if (CameraStatus.ConnectStatus != IIAConnectionStatus.CONNECTED ||
                CameraStatus.ButteryStatus != IIAConnectionStatus.BUTTERY_FINE)
            {
                return;
            }

            // With only an Aravis handle, nothing happens. CaptureImage and
            // SetCamImageDirectionWithCapture call this only on the iIANikonCamDevice path or
            // after checking the handle type.
            if (iIANikonCamDevice != null)
            {
                nikonCamDeviceControlService.StartLiveCapture(iIANikonCamDevice, "0");

                // The burst does not touch _isLiveViewing, so a caller's live-view state is
                // unaffected.
                System.Threading.Thread.Sleep(500);

                nikonCamDeviceControlService.StopLiveCapture(iIANikonCamDevice);
            }
        }

        /// <summary>
        /// Forces a full reconnect (with rescan) only when no device handle exists; otherwise
        /// Connect reuses the current service.
        /// </summary>
        public void UpdateConnectStatus()
        {
            // Example: both handles null gives exist 1, so Connect(true) forces setup and, for
            // GiGE, a rescan. Any handle present gives Connect(false), which does nothing once the
            // service exists.
            int exist = (iIAAravisCamDevice != null || iIANikonCamDevice != null)?0:1 ;
            {
                Connect(exist != 0);
            }

            if (iIAAravisCamDevice != null)
            {
                // Queried on every call, so a device that has gone away shows up as an empty
                // deviceId and is reported as DISCONNECTED without releasing the handle.
                AravisCameraInfo info = aravisCamDeviceControlService.GetCameraInfo(iIAAravisCamDevice);
                // A device that reports no deviceId is treated as disconnected even though a
                // handle exists.
                if (string.IsNullOrEmpty(info.deviceId))
                {
                    _cameraStatus.ConnectStatus = IIAConnectionStatus.DISCONNECTED;
                    return;
                }
                // Model names containing "service", compared case-insensitively, are reported with
                // a distinct status rather than OK.
                if (!string.IsNullOrEmpty(info.modelName) && info.modelName.ToLower().Contains("service"))
                {
                    _cameraStatus.ConnectStatus = IIAConnectionStatus.SERVICE_MODE;
                    return;
                }

                // Set after both checks pass. This can overwrite a DISCONNECTED left by Connect
                // moments earlier if the handle is still set.
                _cameraStatus.ConnectStatus = IIAConnectionStatus.CONNECTED;
            }
            else if (iIANikonCamDevice != null)
            {
                // Rescans Nikon devices only after a failed status. The status object is then
                // replaced wholesale by the service's result, which includes the battery state.
                if (_cameraStatus.ConnectStatus == IIAConnectionStatus.DISCONNECTED)
                {
                    nikonCamDeviceControlService.SearchNikonCamDevice(null);
                }
                // Runs after every check, so the battery state used by all the status gates is
                // refreshed only on the iIANikonCamDevice path.
                _cameraStatus = nikonCamDeviceControlService.CheckConnectStatus(iIANikonCamDevice);
            }
        }

        /// <summary>
        /// Indexes into AutoAdjustSettingList: slot 0 holds the colour exposure settings and slot 1
        /// the black-level settings. Connect guarantees at least two entries.
        /// </summary>
        private static int COLOR = 0, BLACK = 1;

        /// <summary>
        /// One flag per device property. A flag means "push this property from the slot named by
        /// idx", and the values themselves are never carried in the command.
        /// </summary>
        public class SendCamSettingCommand
        {
            public bool aravisShutterSpeed;
            public bool aravisMaxFrameRate;
            public bool aravisGainRed;
            public bool aravisGainGreen;
            public bool aravisGainBlue;
            public bool aravisAnalogGain;
            public bool aravisDigitalGain;

            public bool nikonWhiteBalance;
            public bool nikonShutterSpeed;
            public bool nikonIso;
            public bool nikonFNumber;
            /// <summary>
            /// When set, ProcessCmdCallback ignores the four individual iIANikonCamDevice flags and
            /// sends all four properties.
            /// </summary>
            public bool nikonAllParam;

            /// <summary>
            /// Defaults to the COLOR slot when a caller sets no idx.
            /// </summary>
            public int idx = COLOR;

            /// <summary>
            /// Flags are OR-ed, so once a property is requested within a batch it stays requested.
            /// idx is not merged; the receiver's slot is kept.
            /// </summary>
            public void Merge(SendCamSettingCommand cmd)
            {
                // Example: merging {shutter} into {red gain} leaves both flags true, so one
                // processing pass sets shutter and red gain.
                this.aravisShutterSpeed |= cmd.aravisShutterSpeed;
                this.aravisMaxFrameRate |= cmd.aravisMaxFrameRate;
                this.aravisGainRed |= cmd.aravisGainRed;
                this.aravisGainGreen |= cmd.aravisGainGreen;
                this.aravisGainBlue |= cmd.aravisGainBlue;
                this.aravisAnalogGain |= cmd.aravisAnalogGain;
                this.aravisDigitalGain |= cmd.aravisDigitalGain;

                this.nikonWhiteBalance |= cmd.nikonWhiteBalance;
                this.nikonShutterSpeed |= cmd.nikonShutterSpeed;
                this.nikonIso |= cmd.nikonIso;
                this.nikonFNumber |= cmd.nikonFNumber;
                this.nikonAllParam |= cmd.nikonAllParam;
            }
        }

        /// <summary>
        /// Collapses every queued setting command into one pending command per slot (COLOR, BLACK),
        /// so a burst of slider changes reaches the camera only once. Only the slot of the last
        /// dequeued command is applied; flags merged into the other slot in the same pass are
        /// dropped. Values are read from AutoAdjustSettingList at apply time, so the latest stored
        /// value wins, not the value at enqueue time.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            int idx = -1;

            // Fresh accumulators are built on every call, so flags never carry over between
            // callback invocations.
            List<SendCamSettingCommand> cmdList = new List<SendCamSettingCommand>()
            {
                new SendCamSettingCommand() { idx = COLOR },
                new SendCamSettingCommand() { idx = BLACK }
            };

            // The queue is locked only while draining. The device calls below run after the lock
            // is released, so new commands can be enqueued while they are in progress.
            lock (cmdQueue)
            {
                if (cmdQueue.Count > 0)
                {
                    while (cmdQueue.Count > 0)
                    {
                        SendCamSettingCommand cmd = cmdQueue.Dequeue() as SendCamSettingCommand;
                        // cmd.idx must be 0 or 1; any other value, or a non-SendCamSettingCommand
                        // item (which makes cmd null), throws inside the lock.
                        cmdList[cmd.idx].Merge(cmd);
                        // Overwritten on every dequeue, so it ends as the slot of the last
                        // command. Example: COLOR then BLACK leaves idx 1.
                        idx = cmd.idx;
                    }
                }
            }

            // idx stays -1 when the queue was empty, so nothing is sent.
            if ( idx == COLOR || idx == BLACK)
            {
                CameraObject camobj = MasterDataManager.Default.GetObject(this.Objectid) as CameraObject;

                // The values come from the slot as it is now, so two quick changes to the same
                // property result in one device call with the later value.
                CamSettingInformation curSetting = camobj.AutoAdjustSettingList[idx];
                SendCamSettingCommand cmd = cmdList[idx];

                // Aravis takes priority. With neither handle set, the merged commands are
                // discarded without any device call.
                if (iIAAravisCamDevice != null)
                {
                    if (cmd.aravisShutterSpeed)
                    {
                        aravisCamDeviceControlService.SetShutterSpeed(iIAAravisCamDevice, curSetting.AravisShutterSpeed);
                    }
                    // The flag named aravisMaxFrameRate drives SetFrameRate with the slot's
                    // AravisFrameRate.
                    if (cmd.aravisMaxFrameRate)
                    {
                        aravisCamDeviceControlService.SetFrameRate(iIAAravisCamDevice, curSetting.AravisFrameRate);
                    }
                    if (cmd.aravisGainRed)
                    {
                        aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, AravisCameraVideoProperty.GainRed,
                                                                    curSetting.AravisRedGain);
                    }
                    if (cmd.aravisGainGreen)
                    {
                        aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, AravisCameraVideoProperty.GainGreen,
                                                                    curSetting.AravisGreenGain);
                    }
                    if (cmd.aravisGainBlue)
                    {
                        aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, AravisCameraVideoProperty.GainBlue,
                                                                    curSetting.AravisBlueGain);
                    }
                    if (cmd.aravisAnalogGain)
                    {
                        aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, AravisCameraVideoProperty.GainAnalog,
                                                                    curSetting.AravisAnalogGain);
                    }
                    if (cmd.aravisDigitalGain)
                    {
                        aravisCamDeviceControlService.SetGain(iIAAravisCamDevice, AravisCameraVideoProperty.GainDigital,
                                                                    curSetting.AravisDigitalGain);
                    }
                }else
                if (iIANikonCamDevice != null)
                {
                    // nikonAllParam overrides the individual flags and pushes white balance,
                    // shutter, ISO and aperture together, in that order.
                    if (cmd.nikonAllParam)
                    {
                        nikonCamDeviceControlService.SetWhiteBlance(iIANikonCamDevice,
                                                                        curSetting.NikonWBMode,
                                                                        curSetting.NikonWBFluorescentType);
                        nikonCamDeviceControlService.SetShutterSpeed(iIANikonCamDevice,
                                                                        curSetting.NikonShutterSpeed);
                        nikonCamDeviceControlService.SetIso(iIANikonCamDevice,
                                                                        curSetting.NikonSensitivity);
                        nikonCamDeviceControlService.SetFNumber(iIANikonCamDevice,
                                                                        curSetting.NikonAperture);
                    }
                    else
                    {
                        // Each flag maps to one device call, in the order white balance, shutter,
                        // ISO, aperture. Flags that are not set leave those properties untouched
                        // on the camera.
                        if (cmd.nikonWhiteBalance)
                        {
                            nikonCamDeviceControlService.SetWhiteBlance(iIANikonCamDevice,
                                                                            curSetting.NikonWBMode,
                                                                            curSetting.NikonWBFluorescentType);
                        }
                        if (cmd.nikonShutterSpeed)
                        {
                            nikonCamDeviceControlService.SetShutterSpeed(iIANikonCamDevice,
                                                                            curSetting.NikonShutterSpeed);
                        }
                        if (cmd.nikonIso)
                        {
                            nikonCamDeviceControlService.SetIso(iIANikonCamDevice,
                                                                            curSetting.NikonSensitivity);
                        }
                        if (cmd.nikonFNumber)
                        {
                            nikonCamDeviceControlService.SetFNumber(iIANikonCamDevice,
                                                                            curSetting.NikonAperture);
                        }
                    }
                }
            }
        }
    }
}
