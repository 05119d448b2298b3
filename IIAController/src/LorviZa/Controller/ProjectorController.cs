/*
 * Drives one projector, either a networked device through PjDeviceControlService or a virtual one
 * through PjVirtualControlService, by sending named function and command pairs, almost all under
 * VisProtocol_MIS. SetupPjDevice creates the device, hands it to the seven sub-controllers and
 * loads the test pattern list on a background task. Reconnect rebuilds the device from the
 * ProjectorObject stored under Objectid. UpdateConnectStatus has to run before device commands do
 * anything: it polls the link into _pjStatus, which most methods check for CONNECTED, and copies
 * the status to six sub-controllers. Release clears the projector's display state and frees both
 * devices.
 */
using System;
using System.Collections.Generic;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.Model;
using System.Linq;
using IIAController.Controller;
using GarvoLio;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Drawing.Imaging;
using GarvoLio.Data;
using System.Threading;
using System.Threading.Tasks;

namespace LorviZa.Controller
{
    /// <summary>
    /// Derives from BaseController. From it the class takes Objectid, the key it uses with
    /// MasterDataManager to find this projector's ProjectorObject, and the Release that the
    /// override below calls first. Each instance holds at most one networked device and one virtual
    /// device, in the two public device fields below.
    /// </summary>
    public class ProjectorController : BaseController
    {
        // Controllers
        private LensController _lenController = new LensController();
        /// <summary>
        /// The warp controller receives the device in SetupPjDevice like the others. Unlike the six
        /// other sub-controllers, it is never passed the connection status in UpdateConnectStatus.
        /// </summary>
        private WarpController _warpController = new WarpController();
        private ProjectorBrightnessController _brightnessController = new ProjectorBrightnessController();
        private ProjectorInputSignalController _inputSignalController = new ProjectorInputSignalController();
        private ProjectorEdgeBlendingController _edgeBlendingController = new ProjectorEdgeBlendingController();
        private InputSelectController _inputSelectController = new InputSelectController();
        private CommandControlController _commandControlController = new CommandControlController();

        // Projector Control Service
        private PjDeviceControlService _pjService = new PjDeviceControlService();
        /// <summary>
        /// Service for the virtual projector. Every call on it takes iiaPjVirtualDevice, which
        /// stays null unless SetupPjVirtualDevice has run.
        /// </summary>
        private PjVirtualControlService _pjVirtualService = new PjVirtualControlService();


        /// <summary>
        /// Last polled connection status. UpdateConnectStatus replaces the whole object rather than
        /// editing it. Nearly every device command below reads its ConnectStatus before sending
        /// anything, so this field acts as the gate for the class.
        /// </summary>
        private IIAConnectionStatus _pjStatus = new IIAConnectionStatus();
        private string _projectId;

        /// <summary>
        /// Cache of the projector's test pattern entries. It stays null until the background read
        /// started by SetupPjDevice finishes, or until SetTestPatternByName fills it, so every
        /// reader must cope with null.
        /// </summary>
        private List<IIAPjCmdValueSet> _testPatternList;
        /// <summary>
        /// Pattern that was active when ReadDataFromPj ran. Nothing in this class refreshes it
        /// afterwards, so GetTestPatternDataByPj is the way to get the live value.
        /// </summary>
        private IIAPjCmdValueSet _testPattern;

        /// <summary>
        /// Holds the black-level data last returned by ReadDataByPjDevice or by the
        /// ReadDataBufferByPjDevice overload that returns data. The buffer-filling overload leaves
        /// it unchanged.
        /// </summary>
        IIABlackLevelData _iIABlackLevelData;

        /// <summary>
        /// iIA Projector Device
        /// </summary>
        public IIAPjDevice iiaPjDevice = null;

        // virtual projector device
        public IIAPjVirtual iiaPjVirtualDevice = null;

        /// <summary>
        /// Set by LockForResetProcess and cleared by UnlockForResetProcess. While it is true,
        /// UpdateConnectStatus sleeps in a loop instead of polling or reconnecting, so the two
        /// calls must come in pairs.
        /// </summary>
        private bool _pjLockForReset = false;

        /// <summary>
        /// True while the virtual projector is showing its name overlay. ShowName sets it from its
        /// mode, and RefreshName redraws the name only while it is set. The calls that draw
        /// cursors, frames, patterns or start rendering on the virtual output clear it.
        /// </summary>
        private bool isShowVirtualDeviceName = false;

        /// <summary>
        /// Only stored and returned through IsManualGeoChanged; no other logic in this class reads
        /// or sets it.
        /// </summary>
        private bool _isManualGeoChanged = false;

        public ProjectorController()
        {
        }

        /// <summary>
        /// Runs the same test pattern read as the background task in SetupPjDevice, but
        /// synchronously on the calling thread.
        /// </summary>
        private void ex()
        {
            this.ReadDataFromPj();
        }

        /// <summary>
        /// Service Connection status
        /// </summary>
        public IIAConnectionStatus PjStatus
        {
            get { return _pjStatus; }
        }

        public bool IsManualGeoChanged
        {
            get { return _isManualGeoChanged; }
            set { _isManualGeoChanged = value; }
        }


        /// <summary>
        /// Setup device for projector
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="deviceName"></param>
        /// <param name="ntcPort"></param>
        /// <param name="ntcUserID"></param>
        /// <param name="ntcPassword"></param>
        /// <param name="pjlPassword"></param>
        public void SetupPjDevice(string ipAddress, string deviceName, int ntcPort, string ntcUserID, string ntcPassword, string pjlPassword)
        {
            // Filled by the service as an out value. This method judges success by whether a
            // device comes back, not by this code.
            int result = 0;

            // Replaces any previous device reference without releasing it. Reconnect is the path
            // that releases the old device before calling here.
            iiaPjDevice = _pjService.SetupPjDevice(ipAddress, deviceName, ntcPort, ntcUserID, ntcPassword, pjlPassword, out result);

            if (iiaPjDevice != null)
            {
                // All seven sub-controllers get the same device, so their commands reach this
                // projector. When setup returns null, none of them is updated and each keeps
                // whatever device it was given before.
                this._lenController.SetIIAPjDevice(iiaPjDevice);
                this._warpController.SetIIAPjDevice(iiaPjDevice);
                this._brightnessController.SetIIAPjDevice(iiaPjDevice);
                this._inputSignalController.SetIIAPjDevice(iiaPjDevice);
                this._edgeBlendingController.SetIIAPjDevice(iiaPjDevice);
                this._inputSelectController.SetIIAPjDevice(iiaPjDevice);
                this._commandControlController.SetIIAPjDevice(iiaPjDevice);

                // The read runs off the caller's thread, so SetupPjDevice returns before
                // _testPatternList and _testPattern are filled. ReadDataFromPj reads the
                // iiaPjDevice field when it runs, not a value captured here, so a device swapped
                // in first is the one that gets queried.
                Task.Run(() =>
                {
                    ReadDataFromPj();
                });
            }
        }

        /// <summary>
        /// Sets up only the virtual device. The sub-controllers are not given it, so they keep
        /// working against the networked device alone. The texture sender and PjInfo4Rmia go
        /// straight to the service.
        /// </summary>
        public void SetupPjVirtualDevice(string xmlDirectory, string modelName, IntPtr texureSender, PjInfo4Rmia pjInfo4Rmia)
        {
            iiaPjVirtualDevice = _pjVirtualService.SetupPjDevice(xmlDirectory, modelName, texureSender, pjInfo4Rmia);
        }

        /// <summary>
        /// retry connect
        /// </summary>
        public bool Reconnect()
        {
            // Returns true as soon as the ProjectorObject is found, even when the new setup yields
            // no device. A false result means only that no ProjectorObject exists under Objectid.
            bool ret = false;
            // The as cast gives null for a missing entry or for one of another type. Both lead to
            // a false result without touching the current device.
            ProjectorObject projectorObject = MasterDataManager.Default.GetObject(this.Objectid) as ProjectorObject;
            if (projectorObject != null)
            {
                // release previous device
                if (iiaPjDevice != null)
                {
                    // The old device is released and cleared before a new one is set up. A failed
                    // setup therefore leaves iiaPjDevice null, and the next UpdateConnectStatus
                    // tries to reconnect again.
                    _pjService.ReleasePjDevice(iiaPjDevice);
                    iiaPjDevice = null;
                }

                // setup pj device with projector's ip address
                this.SetupPjDevice(projectorObject.ProjectorInfo.IpAddress, projectorObject.ProjectorInfo.DeviceName, projectorObject.ProjectorInfo.NTCtrlPort, projectorObject.ProjectorInfo.UserId, projectorObject.ProjectorInfo.Password, projectorObject.ProjectorInfo.PasswordPjLink);

                // The model limits are copied into the stored ProjectorInfo only after a
                // successful setup. On failure, the values saved from an earlier connection
                // remain.
                if (iiaPjDevice != null)
                {
                    // fo non pj device information
                    projectorObject.ProjectorInfo.UniTableSizeHor = iiaPjDevice.RmiaModelInfo.UniTableSizeHor;
                    projectorObject.ProjectorInfo.UniTableSizeVer = iiaPjDevice.RmiaModelInfo.UniTableSizeVer;
                    projectorObject.ProjectorInfo.UniStepSizeHor = iiaPjDevice.RmiaModelInfo.UniStepSizeHor;
                    projectorObject.ProjectorInfo.UniStepSizeVer = iiaPjDevice.RmiaModelInfo.UniStepSizeVer;
                    projectorObject.ProjectorInfo.UniAdjustmentLevel = iiaPjDevice.RmiaModelInfo.UniAdjustmentLevel;
                    projectorObject.ProjectorInfo.UniAdjustmentRangeMin = iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                    projectorObject.ProjectorInfo.UniAdjustmentRangeMax = iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                    projectorObject.ProjectorInfo.GeoCursorSelect = iiaPjDevice.RmiaModelInfo.GeoCursorSelect;
                }
                ret = true;
            }
            return ret;
        }
        #region Method

        /// <summary>
        /// Get Id
        /// </summary>
        public string ProjectorId
        {
            get { return this._projectId; }
            set { this._projectId = value; }
        }

        /// <summary>
        /// projector lens controller
        /// </summary>
        public LensController LensController { get { return this._lenController; } }

        /// <summary>
        /// projector warping controller
        /// </summary>
        public WarpController WarpController { get { return this._warpController; } }

        /// <summary>
        /// projector Brightness/Contrast/Gamma controller
        /// </summary>
        public ProjectorBrightnessController BrightnessController { get { return this._brightnessController; } }

        /// <summary>
        /// projector input signal controller
        /// </summary>
        public ProjectorInputSignalController InputSignalController { get { return this._inputSignalController; } }

        /// <summary>
        /// projector edge blending controller
        /// </summary>
        public ProjectorEdgeBlendingController EdgeBlendingController { get { return this._edgeBlendingController; } }

        public InputSelectController InputSelectController { get { return this._inputSelectController; } }

        public CommandControlController CommandControlController { get { return this._commandControlController; } }

        public IIAPjCmdValueSet TestPattern { get { return this._testPattern; } }

        public List<IIAPjCmdValueSet> TestPatternList { get { return this._testPatternList; } }

        public void SetPower(bool enable)
        {
            // Every projector command below is silently skipped unless the last polled status is
            // CONNECTED.
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetPower(iiaPjDevice, enable);               
            }
        }

        public void SetOsdEnable(bool enable)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetOsdEnable(iiaPjDevice, enable);
            }
        }

        /// <summary>
        /// Get Shutter (true: closed); false when not connected
        /// </summary>
        public bool GetShutterState()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                ret = _pjService.GetShutter(iiaPjDevice);
            }
            return ret;
        }

        /// <summary>
        /// Enable/Disable Shutter
        /// </summary>
        /// <param name="enable"></param>
        public void SetShutter(bool enable)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetShutter(iiaPjDevice, enable);
            }
        }

        /// <summary>
        /// Display Plj number in screen
        /// </summary>
        public void ShowName()
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // This parameterless overload sends to the networked device only and leaves
                // isShowVirtualDeviceName alone. ShowName(int) further down draws the name on the
                // virtual device instead.
                _pjService.SetIntValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS,
                    "DISPLAY PROJECTOR NO", "DISPLAY PROJECTOR NO", 0, 1);
            }
        }

        /// <summary>
        /// Display Status Menu
        /// </summary>
        /// <param name="enable"></param>
        public void SetStatusEnable(bool enable)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                // true maps to index 1 and false to 0 for the DISPLAY STATUS MENU command.
                valueSet.valueIdx = (enable == true) ? 1 : 0 ;

                _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS,
                    "DISPLAY STATUS MENU", "DISPLAY STATUS MENU", ref valueSet);
            }
        }


        /// <summary>
        /// Generic read of a single-choice command. The result is never null despite the nullable
        /// type: when not connected, the caller gets a freshly constructed value set. A zero index
        /// can therefore mean either a real zero or no read at all.
        /// </summary>
        public IIAPjCmdValueSet? GetCustomCommand(VisualProtocolTypes visualProtocolTypes, string functionName, string commandName)
        {
            IIAPjCmdValueSet value = new IIAPjCmdValueSet();

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.GetCustomCommand(iiaPjDevice, visualProtocolTypes, functionName, commandName, ref value);
            }
            return value;
        }

        /// <summary>
        /// Generic write that several helpers route through: SetColorResetMode, ResetColor,
        /// SetColorTemperature, the user adjustment load and save, and Release. All of them inherit
        /// its CONNECTED check.
        /// </summary>
        public void SetCustomCommand(VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, IIAPjCmdValueSet valueSet)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetCustomCommand(iiaPjDevice, visualProtocolTypes, functionName, commandName, ref valueSet);
            }
        }

        /// <summary>
        /// Gets the current Geometory mode of the projector.
        /// Return : The Geometory Mode is success
        ///       -1 : The Geometory Mode is NG
        /// </summary>
        /// <param name="valueSet"></param>
        /// <returns></returns>
        public int GetGeometryMode(ref IIAPjCmdValueSet valueSet)
        {
            // Cleared first so that a caller who ignores the -1 result still sees index 0 in
            // valueSet rather than stale data.
            int result = -1;
            valueSet.valueIdx = 0;

            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return result;
            }

            // On success the caller's value set is replaced by the device's, and the same index is
            // returned. For example, a projector in Curved screen 2 gives back 2 both ways.
            valueSet = _pjService.GetGeometoryMode(iiaPjDevice);

            return valueSet.valueIdx;
        }

        /// <summary>
        /// Sets the Geometory mode of the projector.
        /// </summary>
        /// <param name="valueSet"></param>
        public void SetGeometoryMode(IIAPjCmdValueSet valueSet)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Any mode other than index 0 first forces quad pixel drive to FULLHD on projectors
            // that support it, and only then sends the geometry mode. Index 0, and projectors
            // without the command, go straight to the geometry write. SetGeometryMode(int) further
            // down sends the mode without this step and without the connection check.
            if (valueSet.valueIdx > 0)
            {
                bool check = false;
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE", ref check);
                if (check)
                {
                    IIAPjCmdValueSet qpdValueSet = new IIAPjCmdValueSet();
                    qpdValueSet.valueIdx = (int)QPD_MODE.FULLHD;
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE", qpdValueSet);
                }
            }
            _pjService.SetGeometoryMode(iiaPjDevice, valueSet);
        }

        /// <summary>
        /// Gets the current Geometory mode of the projector.
        /// Geometory Mode return:
        /// IIAPjCmdValueSet:
        /// valueName	                                               valueIdx
        /// 1:Standard                                                   0
        /// 2:Curved screen 1(Pattern by 9 points)                       1
        /// 3:Curved screen 2(Pattern by Grid)                           2
        /// 4:Curved screen 3(Projection TV sttandard)                   3
        /// 5:Curved screen 4(Projection8K/4K TV mode)                   4
        /// 6:Geometory mode1(Layout by Pixel)                           5
        /// 7:Geometory mode2(Model/Serial by Model number/serial number)6
        /// </summary>
        /// <returns></returns>
        public IIAPjCmdValueSet? GetGeometoryMode()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Not connected returns a default value set, never null.
                return new IIAPjCmdValueSet();
            }
            return _pjService.GetGeometoryMode(iiaPjDevice);
        }

        /// <summary>
        /// Check whether supports the BLack Level Geo Link
        /// </summary>
        /// <returns></returns>
        public bool IsSupportBlackLevelGeoLink()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return ret;
            }
            // ret is passed by reference and stays false if the service does not report support.
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", 
                "EDGE BLENDING - BLACK LEVEL AREA", ref ret);

            return ret;
        }

        /// <summary>
        /// Link Black Level area to the Geometory area
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        public int SetBlackLevelGeoLink(bool link)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Returns the FAIL code when not connected. Otherwise the service's own result
                // code from the write is passed back.
                return (int)ResultStatus.FAIL;
            }
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            // true and false are mapped to the GeometryBlackLevelAreaLink ON and OFF values rather
            // than to 1 and 0 directly.
            valueSet.valueIdx = (link == true) ? (int)GeometryBlackLevelAreaLink.ON :  (int)GeometryBlackLevelAreaLink.OFF;

            return _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING",
                "EDGE BLENDING - BLACK LEVEL AREA", ref valueSet);

        }

        /// <summary>
        /// Get black level Geo link status
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        public int GetBlackLevelGeoLink(ref bool link)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            int result = _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING",
                "EDGE BLENDING - BLACK LEVEL AREA", ref valueSet);
            // link is true only when the index equals the ON value. Any other index, including
            // that of an unfilled value set, reads as unlinked. The service result code is
            // returned unchanged.
            link = (valueSet.valueIdx == (int)GeometryBlackLevelAreaLink.ON) ?  true : false;

            return result;
        }

        /// <summary>
        /// Color Matching Mode
        /// </summary>
        /// <returns></returns>
        public List<IIAPjCmdValueSet> GetColorModeList()
        {
            // Returns an empty list, not null, when not connected, so callers can iterate without
            // a check.
            List<IIAPjCmdValueSet> valueset = new List<IIAPjCmdValueSet>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
            }
            return valueset;
        }

        /// <summary>
        /// Gets the list of the Color TEMPERATURE Mode
        /// </summary>
        /// <returns></returns>
        public List<IIAPjCmdValueSet> GetColorTemperatureList()
        {
            List<IIAPjCmdValueSet> valueset = new List<IIAPjCmdValueSet>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE");
            }
            return valueset;
        }

        /// <summary>
        /// Gets the current ColorMatching mode of the projector.
        /// Color Matching Mode return:
        ///valueName	                       valueIdx
        /// 1 : 3 Colors                            0
        ///2 : 7 Colors                            1
        ///3 : Measured                            2
        ///4 : Measured(Light measurement)         3
       /// </summary>
       /// <returns></returns>
        public IIAPjCmdValueSet? GetColorMatchingMode()
        {
            // Goes through GetCustomCommand, so the connection check and the never-null default
            // apply here too.
            return GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
        }

        /// <summary>
        /// Sets the current ColorMatching mode of the projector.
        /// Color Matching Mode return:
        ///valuename	                        valueIdx
        /// 1 : 3 Colors                            0
        ///2 : 7 Colors                            1
        ///3 : Measured                            2
        ///4 : Measured(Light measurement)         3
        /// <param name="mode"></param>
        public void SetColorMatchingMode(int mode)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                valueSet.valueIdx = mode;
                _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", ref valueSet);
            }
        }

        /// <summary>
        /// Multi-value read in which each returned entry carries its own index, type and value.
        /// Returns an empty list when not connected. GetUserAdjustmentData builds its command names
        /// and reads through this.
        /// </summary>
        public List<IIAPjCmdValueSetOther> GetColors(string functionName, string commandName)
        {
            List<IIAPjCmdValueSetOther> valueset = new List<IIAPjCmdValueSetOther>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, functionName, commandName);
            }
            return valueset;
        }

        /// <summary>
        /// Writes all entries of valueSetList in one command; the whole write is skipped when not
        /// connected.
        /// </summary>
        public void SetColors(string functionName, string commandName, IIAPjCmdValueSetOther[] valueSetList)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, functionName, commandName, valueSetList);
            }
        }

        /// <summary>
        /// Check whether supports the WHITE IN the COLOR MATCHING CommandName 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupport3ColorsWhite()
        {
            // Support probes like this one report only whether the projector knows the function
            // and command pair. ret stays false when not connected.
            bool ret  = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING-3COLORS", "COLOR MATCHING-3COLORS-WHITE", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Check whether supports the COLOR MATCHING RESET MODE 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportColorMatchingReset()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET MODE", "COLOR MATCHING-RESET MODE", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Gets the list fo the Color Matching Reset Mode
        /// </summary>
        /// <returns></returns>
        public List<IIAPjCmdValueSet> GetResetModeList()
        {
            List<IIAPjCmdValueSet> valueset = new List<IIAPjCmdValueSet>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET MODE", "COLOR MATCHING-RESET MODE");
            }
            return valueset;
        }

        /// <summary>
        /// Gets the current ColorMatching reset mode of the projector.
        /// Color Matching Mode return:
        ///valueName	                       valueIdx
        /// 1 : 3 Colors                            0
        ///2 : 7 Colors                            1
        ///3 : Measured                            2
        ///4 : Measured(Light measurement)         3
       /// </summary>
       /// <returns></returns>
        public IIAPjCmdValueSet? GetColorResetMode()
        {
            return GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET MODE", "COLOR MATCHING-RESET MODE");
        }

        /// <summary>
        /// Sets the current ColorMatching mode of the projector.
        /// Color Matching Mode return:
        ///valuename	                        valueIdx
        /// 1 : 3 Colors                            0
        ///2 : 7 Colors                            1
        ///3 : Measured                            2
        ///4 : Measured(Light measurement)         3
        /// <param name="mode"></param>
        public void SetColorResetMode(int mode)
        {
            // No check here, because SetCustomCommand applies the CONNECTED check.
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = mode;
            this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET MODE", "COLOR MATCHING-RESET MODE", valueSet);
        }


        /// <summary>
        /// Reset the Color Matching mode to the factory default
        /// </summary>
        /// <param name="mode"></param>
        public void ResetColor(int mode)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            // Every reset command gets index 0; the mode only decides which command name is sent.
            valueSet.valueIdx = 0;

            // MEASURED and LUMINANCE_MEASUREMENT share the measured-mode reset. Any other mode
            // value sends nothing and reports no error.
            switch(mode)
            {
                case (int)COLOR_MODE.THREE_COLORS:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET EXECUTE", 
                        "COLOR MATCHING-3COLORS-RESET", 
                        valueSet);
                    break;
                case (int)COLOR_MODE.SEVEN_COLORS:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET EXECUTE",
                        "COLOR MATCHING-7COLORS-RESET",
                        valueSet);
                    break;
                case (int)COLOR_MODE.MEASURED:
                case (int)COLOR_MODE.LUMINANCE_MEASUREMENT:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING RESET EXECUTE",
                        "COLOR MATCHING-MEASURED MODE-RESET",
                        valueSet);
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Sets the color temperature
        /// </summary>
        /// <param name="valueSet"></param>
        public void SetColorTemperature(IIAPjCmdValueSet valueSet)
        {
            // Routed through SetCustomCommand, so it is skipped when not connected.
            this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE", valueSet);
        }

        /// <summary>
        /// Gets the Projector Gamma
        /// </summary>
        /// <returns></returns>
        public double GetProjectorGamma()
        {
            double result = 0;

            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // The gamma value comes back as text in valueName and is parsed, so "2.2" gives
                // 2.2.
                _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "GAMMA", "GAMMA", ref valueSet);
                // TryParse without a culture uses the current culture, so the device's decimal
                // point or comma is read according to the machine's settings. Unparsable text,
                // like no connection, leaves 0.
                Double.TryParse(valueSet.valueName, out result);
            }
            return result;
        }

        /// <summary>
        /// Gets the Projector Light Output (Brightness value)
        /// </summary>
        /// <returns></returns>
        public int GetLightOutput()
        {
            List<IIAPjCmdValueSetOther> valueSetList = new List<IIAPjCmdValueSetOther>();

            int result = 0;

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueSetList = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LIGHT OUTPUT", "LIGHT OUTPUT");
                // The brightness counts only when exactly one entry comes back and it is an
                // integer parameter. A null list, several entries or another type all give 0, as
                // does no connection. A result of 0 therefore cannot tell a zero setting from a
                // failed read.
                if (valueSetList != null && valueSetList.Count == 1 && valueSetList[0].Type == (int)ValueParamTypes.VP_Int)
                {
                    result = valueSetList[0].Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the Projector Light Output (Brightness value)
        /// </summary>
        /// <param name="brightness"></param>
        public void SetLightOutput(int brightness)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // Sent as parameter 0 of the LIGHT OUTPUT command with the brightness as its
                // value; the range is not checked here.
                _pjService.SetIntValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LIGHT OUTPUT", "LIGHT OUTPUT", 0, brightness);
            }
        }

        /// <summary>
        /// Shows the proejctor mumbers per each projectors
        /// </summary>
        /// <param name="number"></param>
        public void ShowProjectorNumber(int number)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // Quad pixel drive is forced to FULLHD first, then the number is shown through the
                // CAMERA LINK command with index 1. HideProjectorNumber sends index 0 and value 0
                // to the same command and leaves quad pixel drive as it is.
                SetProjectorQPD((int)QPD_MODE.FULLHD);

                _pjService.SetIntValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "CAMERA LINK", "CAMERA LINK - DISPLAY PROJECTOR NO", 1, number);
            }
        }

        /// <summary>
        /// Hide the old settings for projector number
        /// </summary>
        public void HideProjectorNumber()
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetIntValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "CAMERA LINK", "CAMERA LINK - DISPLAY PROJECTOR NO", 0, 0);
            }
        }

        /// <summary>
        /// get is of the serial  no.
        /// </summary>
        /// <returns></returns>
        public string GetSerialNo()
        {
            string result = "";
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SERIAL NUMBER", "SERIAL NUMBER", out result);
            }
            return result;
        }



        /// <summary>
        /// get is of the mac address
        /// </summary>
        /// <returns></returns>
        public string GetMacAddress()
        {
            string result = "";

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", out result);
                // The device text must be exactly 12 characters; any other length gives an empty
                // string.
                if (result.Length != 12)
                {
                    result = "";
                }
                else
                {
                    string mac = result;
                    result = "";
                    // Splits the text into six two-character groups joined by dashes and
                    // upper-cases the result, so 0a1b2c3d4e5f becomes 0A-1B-2C-3D-4E-5F.
                    for (int i = 0; i < 6; i++)
                    {
                        if (i != 0)
                        {
                            result += "-";
                        }
                        result += mac.Substring(i * 2, 2);
                    }
                    result = result.ToUpper();
                }
            }
            return result;
        }

        /// <summary>
        /// get the model name
        /// </summary>
        /// <returns></returns>
        public string GetModelName()
        {
            string result = "";

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", out result);
            }
            return result;
        }

        public int ForceActivationUK20(string modelName, string serialNo)
        {
            int result = 0;

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // Returns 0 without calling the service when not connected; otherwise returns the
                // service result.
                result = _pjService.ForceActivationUK20(iiaPjDevice, modelName, serialNo);
            }
            return result;
        }

        /// <summary>
        /// Get projector connect status
        /// </summary>
        /// <returns></returns>
        public IIAPjStatus GetExtStatus()
        {
            IIAPjStatus status = new IIAPjStatus();
            // Guarded by the device being present rather than by _pjStatus, so this works before
            // the first poll and while disconnected. Without a device it returns a default status.
            if (this.iiaPjDevice != null)
            {
                var iIARmiaProjector = this.iiaPjDevice.IRmiaProjector;
                status = _pjService.GetStatus(iiaPjDevice);
            }
            return status;
        }

        private bool IsCrosshatchTestPattern(string patternName)
        {
            // The dictionary is used only as a set of names, and its values are unused. Matching
            // is exact and case-sensitive, so "cross hatch" would not count.
            Dictionary<string, string> testPattern = new Dictionary<string, string>() {
                { "Cross Hatch",""},
                { "Focus Red",""},
                { "Focus Green",""},
                { "Focus Blue",""},
                { "Focus Cyan",""},
                { "Focus Magenta",""},
                { "Focus Yellow","" }
                };

            return testPattern.ContainsKey(patternName);
        }

        private void SetTestPattern(IIAPjCmdValueSet valueSet)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Models that report GeoDisableQpdOff get extra handling. A crosshatch or focus
            // pattern shown while the geometry index is at or above CURVEDSCREEN_TYPE3 is followed
            // by forcing quad pixel drive to FULLHD. Here the pattern goes first and quad pixel
            // drive second, the reverse of SetGeometoryMode. Every other case sends the pattern
            // alone.
            if (this.iiaPjDevice.RmiaModelInfo.GeoDisableQpdOff != 0)
            {
                IIAPjCmdValueSet geometryMode = new IIAPjCmdValueSet();
                int GeometryIndex = this.GetGeometryMode(ref geometryMode);
                if (this.IsCrosshatchTestPattern(valueSet.valueName) && GeometryIndex >= (int)GEO_MODE.CURVEDSCREEN_TYPE3)
                {
                    _pjService.SetTestPattern(iiaPjDevice, valueSet);
                    this.SetProjectorQPD((int)QPD_MODE.FULLHD);
                }
                else
                {
                    _pjService.SetTestPattern(iiaPjDevice, valueSet);
                }
            }
            else
            {
                _pjService.SetTestPattern(iiaPjDevice, valueSet);
            }


        }

        /// <summary>
        /// The networked device wins when both devices exist; the virtual path runs only when there
        /// is no networked device.
        /// </summary>
        public void SetTestPattern(string valueName)
        {
            if (iiaPjDevice != null) {               
                // "ColorPattern" is not a list entry. It switches the CAMERA LINK test pattern
                // display on with index 1 and returns. This path sends directly to the service and
                // does not read _pjStatus.
                if (valueName == "ColorPattern")
                {
                    IIAPjCmdValueSet colorValSet = new IIAPjCmdValueSet();
                    colorValSet.valueIdx = 1;
                    this._pjService.SetCustomCommand(this.iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "CAMERA LINK", "CAMERA LINK - DISPLAY TEST PATTERN", ref colorValSet);

                    return;
                }
                
                // The list is read from the projector here when the background read has not
                // loaded TestPatternList yet.
                var testPatternList = _testPatternList ?? _pjService.GetTestPatternList(iiaPjDevice);
                // A name that matches no entry sends nothing. The list fetched by the fallback is
                // not stored, so each call made before the background read finishes queries the
                // projector again.
                foreach (var valueSet in testPatternList)
                {
                    if (valueSet.valueName == valueName)
                    {
                        SetTestPattern(valueSet);
                        return;
                    }
                }
            } else if (iiaPjVirtualDevice != null)
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                valueSet.valueName = valueName;
                // OFF is sent to the virtual device as Black; other names pass through unchanged.
                if (valueName == "OFF")
                {
                    valueSet.valueName = "Black";
                }
                _pjVirtualService.SetTestPattern(iiaPjVirtualDevice, valueSet, false);
                // Clears the name flag so a later RefreshName does not draw the name back over the
                // pattern.
                isShowVirtualDeviceName = false;
            }
        }

        public void SetTestPatternByName(string patternName)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Unlike the ?? fallbacks elsewhere, this refetches on an empty list as well as a null
            // one, and it stores the result in the cache.
            if (_testPatternList == null || _testPatternList.Count <= 0)
            {
                _testPatternList = _pjService.GetTestPatternList(iiaPjDevice);
            }
            if (iiaPjDevice != null)
            {
                // A match is sent directly to the service, skipping the quad pixel drive handling
                // of the private SetTestPattern overload.
                for (int i = 0; i < _testPatternList.Count; i++)
                {
                    if (patternName == _testPatternList[i].valueName)
                    {
                        // set test pattern
                        _pjService.SetTestPattern(iiaPjDevice, _testPatternList[i]);
                        return;
                    }
                }
            }
        }

        public void SetTestPatternByValue(string qValue)
        {
            if (iiaPjDevice != null)
            {
                // Matches on qValue instead of the display name. qValue must not be null, because
                // Equals is called on it. A fetched list is not cached, no match sends nothing,
                // and a match goes through the private overload and its CONNECTED check.
                foreach(IIAPjCmdValueSet item in _testPatternList ?? _pjService.GetTestPatternList(iiaPjDevice))
                {
                    if (qValue.Equals(item.qValue))
                    {
                        SetTestPattern(item);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Send cursor info for camera link
        /// </summary>
        /// <param name="valueSet"></param>
        /// <param name="cursor"></param>
        public void SetProjectorDispCursorCameraLink(IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, UInt32 num)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Cursor data for the networked device. SetDispCursorCameraLink further down sends the
            // same kind of data to the virtual device and has no connection check.
            _pjService.SetDispCursorCameraLink(iiaPjDevice, valueSet, cursor, num);
        }

        /// <summary>
        /// Send panel/OSD setting for camera link
        /// </summary>
        /// <param name="valueSet"></param>
        public void SetProjectorPanelOuterFrameCameraLink(IIAPjCmdValueSet valueSet)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            _pjService.SetPanelOuterFrameCameraLink(iiaPjDevice, valueSet);
        }

        /// <summary>
        /// Runs on the task started by SetupPjDevice. The two fields are written one after the
        /// other without a lock, so code on other threads can see the current pattern set while the
        /// list is still null.
        /// </summary>
        private void ReadDataFromPj()
        {
            if (iiaPjDevice != null)
            {
                var iIARmiaProjector = this.iiaPjDevice.IRmiaProjector;

                // test pattern
                _testPattern = _pjService.GetTestPattern(iiaPjDevice);
                _testPatternList = _pjService.GetTestPatternList(iiaPjDevice);
            }
        }

        /// <summary>
        /// get test pattern information from projector directly
        /// </summary>
        /// <returns></returns>
        public IIAPjCmdValueSet GetTestPatternDataByPj()
        {
            // Queries the projector on each call and returns a default value set when there is no
            // device. It does not update the cached _testPattern, and it checks only that a device
            // exists, not _pjStatus.
            IIAPjCmdValueSet item = new IIAPjCmdValueSet();
            if (iiaPjDevice != null)
            {
                var iIARmiaProjector = this.iiaPjDevice.IRmiaProjector;

                item = _pjService.GetTestPattern(iiaPjDevice);
            }
            return item;
        }

        public IIAColorData GetColorData(int pjNum, string name)
        {
            IIAColorData colorData = new IIAColorData();

            colorData = _pjService.ReadColorData(iiaPjDevice, pjNum, name);

            return colorData;
        }

        public void SetColorData(RmiaGeoColorMatchingTag colorMatchingTag)
        {
            _pjService.SetColorData(iiaPjDevice, colorMatchingTag);
        }

        public void WriteColorData(IntPtr pIRmiaGeoColorInfo)
        {
            _pjService.WriteColorData(iiaPjDevice, pIRmiaGeoColorInfo);
        }

        /// <summary>
        /// Pass-through with no device or status check. The buffer and the written size come back
        /// through the ref parameters.
        /// </summary>
        public void SerializeColorData(
            IntPtr iRmiaGeoColorInfo,
            ref byte[] sFileData,
            UInt32 iDataSize,
            ref UInt32 iWriteSize)
        {
            _pjService.SerializeColorData(iRmiaGeoColorInfo, ref sFileData, iDataSize, ref iWriteSize);
        }

        public void DeSerializeColorData(
            IntPtr iRmiaGeoColorInfo,
            byte[] sFileData,
            UInt32 iDataSize)
        {
            _pjService.DeSerializeColorData(iRmiaGeoColorInfo, sFileData, iDataSize);
        }

        public IIABlackLevelData ReadDataByPjDevice()
        {
            // Reads from the device and caches the result in _iIABlackLevelData before returning
            // it.
            _iIABlackLevelData = _pjService.ReadBlackLevelData(iiaPjDevice);
            return _iIABlackLevelData;
        }


        /// <summary>
        /// Get Black Level Area
        /// </summary>
        /// <param name="iRmiaGeoBlackLevelInfo"></param>
        /// <returns></returns>
        public IIABlackLevelData ReadDataBufferByPjDevice(IntPtr iRmiaGeoBlackLevelInfo)
        {
            // Same caching as ReadDataByPjDevice, but the data is taken from the black-level info
            // object behind the pointer, with no device handle involved.
            _iIABlackLevelData = _pjService.ReadBlackLevelDataBuffer(iRmiaGeoBlackLevelInfo);
            return _iIABlackLevelData;
        }
        /// <summary>
        /// Overload that writes into a caller-supplied byte buffer through ref parameters. Unlike
        /// the other overload, it leaves _iIABlackLevelData untouched.
        /// </summary>
        public void ReadDataBufferByPjDevice(
            IntPtr iRmiaGeoBlackLevelInfo,
            ref byte[] sFileData,
            UInt32 iDataSize,
            ref UInt32 iWriteSize)
        {
            _pjService.ReadBlackLevelDataBuffer(iRmiaGeoBlackLevelInfo, ref sFileData, iDataSize, ref iWriteSize);
        }

        public void DeSerializeBlackLevelDataBuffer(
            IntPtr iRmiaGeoBlackLevelInfo,
            byte[] sFileData,
            int iDataSize)
        {
            _pjService.DeSerializeBlackLevelDataBuffer(
                iRmiaGeoBlackLevelInfo,
                sFileData,
                iDataSize);
        }

        /// <summary>
        /// Set Projector Layout
        /// </summary>
        /// <param name="autoScreenProject">AutoScreenProject return</param>
        public void SetProjectorLayout(
            IIAAutoScreenProject autoScreenProject)
        {
            // No device is passed; the layout goes to the service alone.
            _pjService.SetProjectorLayout(autoScreenProject);
        }

        public void SendEdgeBlendingBLKData(
            IntPtr pIRmiaGeoBlackLevelInfo,
            bool isBlackflag)
        {
            _pjService.SendEdgeBlendingBLKData(iiaPjDevice, pIRmiaGeoBlackLevelInfo, isBlackflag);
        }

        public void SetEdgeBlendInfo(
            IntPtr pIRmiaGeoBlackLevelInfo,
            ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
            ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
            ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
            ref RmiaGeoEdgeBlendBrightOutsideTag pEBBrightOutsideTag,
            int type)
        {
            // Works on the black-level info object behind the pointer, with no device involved.
            // The four tags are passed by reference, so the service can write back into them.
            _pjService.SetEdgeBlendInfo(
                pIRmiaGeoBlackLevelInfo,
                ref pEBSettingTag,
                ref pEBLocationTag,
                ref pEBBrightInsideTag,
                ref pEBBrightOutsideTag,
                type);
        }

        public void SetGeoBlackLevelInfo(
            IntPtr pIRmiaGeoBlackLevelInfo,
            ref RmiaGeoBlackLevelLocationTag pBLLocationTag,
            int type)
        {
            _pjService.SetGeoBlackLevelInfo(
                pIRmiaGeoBlackLevelInfo,
                ref pBLLocationTag,
                type);
        }


        public void DownloadPrjFile(PjStorageType geoType, PjStorageType maskType, string filePath)
        {
            _pjService.DownloadPrjFile(iiaPjDevice, geoType, maskType, filePath);
        }

        public void DownloadPrjFileForFreeShape(PjStorageType geoType, PjStorageType maskType, string filePath)
        {
            _pjService.DownloadPrjFileForFreeShape(iiaPjDevice, geoType, maskType, filePath);
        }

        /// <summary>
        /// Open .prj and Import Data to RAM (default) and flash (combine group/import hardware all / combine group/import by device)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int ImportPrjFile(string filePath, PjStorageType type)
        {
            int result = 0;

            // RAM imports write once. Any other storage type writes to RAM first and then to
            // memory with the same type. The returned code is the memory write's, because the RAM
            // result is overwritten.
            if (type == PjStorageType.PjStorage_RAM)
            {
                result = (int)_pjService.WriteWarpDataRam(iiaPjDevice, type, filePath);
            }
            else
            {
                result = (int)_pjService.WriteWarpDataRam(iiaPjDevice, type, filePath);
                result = (int)_pjService.WriteWarpDataMem(iiaPjDevice, type, filePath);
            }
            return result;
        }

        /// <summary>
        /// Open .Obj and Import Data to vitual projector
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public int ImportObjFile(string filePath)
        {
            // Goes to the virtual device; the networked device is not involved.
            return _pjVirtualService.ImportObjFile(iiaPjVirtualDevice, filePath);
        }

        public int ImportBlendPngFile(string filePath)
        {
            return _pjVirtualService.ImportBlendPngFile(iiaPjVirtualDevice, filePath);
        }

        /// <summary>
        /// Open blend .prj and Read Edge Blending Adjust Data
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public EdgeBlendingAdjustData ReadEdgeBlendDataByFile(string filePath)
        {
            EdgeBlendingAdjustData result = new EdgeBlendingAdjustData();
            IIAEdgeBlendData blendData = new IIAEdgeBlendData();
            // The virtual device's resolution is read before the file, so iiaPjVirtualDevice must
            // be set even though the blend data comes from the file. The resolution supplies the
            // default band size for disabled edges.
            RmiaSize2D pjResolution = this.iiaPjVirtualDevice.RmiaPjSetting.PjResolution;
            
            blendData = _pjVirtualService.ReadEdgeBlendDataByFile(filePath); 
            result.EbLocationL = new EdgeBlendingLocation();
            {
                // Only an ENABLE value of exactly 1 counts as enabled. An enabled edge runs from
                // START to START plus WIDTH, so START 100 with WIDTH 200 gives 100 to 300.
                result.EbLocationL.Enable = (blendData.EBLocationTag.LEFT.ENABLE == 1) ? true : false;
                if (result.EbLocationL.Enable)
                {
                    result.EbLocationL.Start = blendData.EBLocationTag.LEFT.START;
                    result.EbLocationL.End = blendData.EBLocationTag.LEFT.START + blendData.EBLocationTag.LEFT.WIDTH;
                }
                else
                {
                    result.EbLocationL.Start = 0;
                    // A disabled left edge gets a default band from 0 to a tenth of the panel
                    // width, so a 1920-pixel width gives 0 to 192. The upper edge uses the height
                    // the same way, so 1080 gives 0 to 108.
                    result.EbLocationL.End = (int)((pjResolution.Width)/10);
                }
                // OutsideArea is copied whether or not the edge is enabled.
                result.EbLocationL.OutsideArea = blendData.EBLocationTag.LEFT.OUTSIDEAREA;
            }
            result.EbLocationT = new EdgeBlendingLocation();
            {
                result.EbLocationT.Enable = (blendData.EBLocationTag.UPPER.ENABLE == 1) ? true : false;
                if (result.EbLocationT.Enable)
                {
                    result.EbLocationT.Start = blendData.EBLocationTag.UPPER.START;
                    result.EbLocationT.End = blendData.EBLocationTag.UPPER.START + blendData.EBLocationTag.UPPER.WIDTH;
                }
                else
                {
                    result.EbLocationT.Start = 0;
                    result.EbLocationT.End = (int)((pjResolution.Height) / 10);
                }
                result.EbLocationT.OutsideArea = blendData.EBLocationTag.UPPER.OUTSIDEAREA;
            }
            // The right and lower edges repeat the same rules, with the right edge defaulting from
            // the width and the lower edge from the height.
            result.EbLocationR = new EdgeBlendingLocation();
            {
                result.EbLocationR.Enable = (blendData.EBLocationTag.RIGHT.ENABLE == 1) ? true : false;
                if (result.EbLocationR.Enable)
                {
                    result.EbLocationR.Start = blendData.EBLocationTag.RIGHT.START;
                    result.EbLocationR.End = blendData.EBLocationTag.RIGHT.START + blendData.EBLocationTag.RIGHT.WIDTH;
                }
                else
                {
                    result.EbLocationR.Start = 0;
                    result.EbLocationR.End = (int)((pjResolution.Width) / 10);
                }
                result.EbLocationR.OutsideArea = blendData.EBLocationTag.RIGHT.OUTSIDEAREA;
            }
            result.EbLocationB = new EdgeBlendingLocation();
            {
                result.EbLocationB.Enable = (blendData.EBLocationTag.LOWER.ENABLE == 1) ? true : false;
                if (result.EbLocationB.Enable)
                {
                    result.EbLocationB.Start = blendData.EBLocationTag.LOWER.START;
                    result.EbLocationB.End = blendData.EBLocationTag.LOWER.START + blendData.EBLocationTag.LOWER.WIDTH;
                }
                else
                {
                    result.EbLocationB.Start = 0;
                    result.EbLocationB.End = (int)((pjResolution.Height) / 10);
                }
                result.EbLocationB.OutsideArea = blendData.EBLocationTag.LOWER.OUTSIDEAREA;
            }
            return result;
        }

        /// <summary>
        /// Download free shape data from projector
        /// </summary>
        /// <param name="target"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public IIAFmpCgiContent DownloadFreeShapeData(int target, FmpCgiDataTypes dataType)
        {
            // Guarded by the device being present, not by _pjStatus. With no device, an empty
            // content object is returned.
            IIAFmpCgiContent content = new IIAFmpCgiContent();
            if (iiaPjDevice != null)
            {
                content = _pjService.DownloadFreeShapeData(iiaPjDevice, target, dataType);
            }
            return content;
        }

        /// <summary>
        /// Upload free shape data to projector
        /// </summary>
        /// <param name="iIAFmpCgiContent"></param>
        /// <param name="target"></param>
        /// <param name="dataType"></param>
        public void UploadFreeShapeData(IIAFmpCgiContent iIAFmpCgiContent, int target, FmpCgiDataTypes dataType)
        {
            if (iiaPjDevice != null)
            {
                _pjService.UploadFreeShapeData(iiaPjDevice, iIAFmpCgiContent, target, dataType);
            }
        }

        public void SendMaskingMarkerData(IIAFmpCgiContent iIAFmpCgiContent)
        {
            if (iiaPjDevice != null)
            {
                // Forwards to the service's SendMakingMarkerData; nothing is sent without a
                // device.
                _pjService.SendMakingMarkerData(iiaPjDevice, iIAFmpCgiContent);
            }
        }

        /// <summary>
        /// Open blend .prj and write Edge Blending data to projector
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isColorEnable"></param>
        public void ImportBlendPrjFile(string filePath, bool isColorEnable)
        {
            // Reads the blend file and writes it to the networked device in one service call;
            // isColorEnable is passed through unchanged.
            _pjService.WriteEdgeBlendData(iiaPjDevice, filePath, isColorEnable);
        }

        public int ImportMaskPngFile(string filePath)
        {
            // This overload targets the virtual device; the overload taking a PjStorageType writes
            // the mask to the networked device instead.
            return _pjVirtualService.ImportMaskPngFile(iiaPjVirtualDevice, filePath);
        }

        public int ImportMaskPngFile(PjStorageType type, string filePath)
        {
            int result = 0;
            _pjService.WriteMaskDataByPath(iiaPjDevice, type, filePath);
            return result;
        }

        public int ImportMaskLine(PjStorageType type, List<IIALineMaskInfo> list, bool isAvailableLineMask = true, bool isLineInvertON = false)
        {
            int result = 0;
            // Callers that pass only the list get isAvailableLineMask true and isLineInvertON
            // false.
            _pjService.SendMaskLine(iiaPjDevice, type, list, isAvailableLineMask, isLineInvertON);
            return result;
        }

        /// <summary>
        /// Sets the Geometry mode of the projector or virtual projector
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public int SetGeometryMode(int mode)
        {
            // Unlike SetGeometoryMode, this checks only which device exists: there is no CONNECTED
            // test and no quad pixel drive step. The networked device takes priority, and its path
            // always reports 0. The virtual path returns the service result.
            int result = 0;
            if (iiaPjDevice != null)
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                valueSet.valueIdx = mode;
                _pjService.SetGeometoryMode(iiaPjDevice, valueSet);
                result = 0;
            }
            else if (iiaPjVirtualDevice != null)
            {
                result = _pjVirtualService.SetGeometryMode(iiaPjVirtualDevice, mode);
            }
            // The stored switch state is updated even when neither device exists. It is true only
            // for mode 2, so modes 0, 1 and 3 all record false. The ProjectorObject must exist
            // under Objectid, because the result of the as cast is used without a check.
            ProjectorObject projectorObject = MasterDataManager.Default.GetObject(this.Objectid) as ProjectorObject;
            projectorObject.AdjustInfo.GeoSwitchState = (mode == 2);
            return result;
        }

        public int SetBlendMode(int mode)
        {
            // Virtual device only. BlendSwitchState is true for mode 1 and false for every other
            // mode, and the ProjectorObject must exist under Objectid.
            int result = _pjVirtualService.SetBlendMode(iiaPjVirtualDevice, mode);
            ProjectorObject projectorObject = MasterDataManager.Default.GetObject(this.Objectid) as ProjectorObject;
            projectorObject.AdjustInfo.BlendSwitchState = (mode == 1);
            return result;
        }

        public int RefreshName()
        {
            int result = 0;
            // Redraws with mode 1 only while the overlay flag is set. The return value is 0 in
            // every case and does not reflect ShowName's result.
            if (isShowVirtualDeviceName)
            {
                ShowName(1);
            }
            return result;
        }

        /// <summary>
        /// Show the name of the virtual projector
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public int ShowName(int mode)
        {
            // The name and the colour come from the ProjectorObject, which must exist under
            // Objectid.
            ProjectorObject projectorObject = MasterDataManager.Default.GetObject(this.Objectid) as ProjectorObject;
            long color = 0;
            // Packs the appearance colour as 0xRRGGBB: each channel is masked to 8 bits, and the
            // value built so far is shifted left by 8 before the next channel is added. r 255, g
            // 128, b 0 gives 0xFF8000, which is 16744448 as an int.
            color += projectorObject.AppearanceObject.color.r & 0xFF;
            color <<= 8;
            color += projectorObject.AppearanceObject.color.g & 0xFF;
            color <<= 8;
            color += projectorObject.AppearanceObject.color.b & 0xFF;

            int result = _pjVirtualService.ShowName(iiaPjVirtualDevice, mode, projectorObject.ObjName, (int)color);
            // The flag follows the requested mode, not the service result. Any non-zero mode marks
            // the name as shown, and 0 marks it hidden.
            if (mode != 0)
            {
                isShowVirtualDeviceName = true;
            }
            else
            {
                isShowVirtualDeviceName = false;
            }
            return result;
        }

        public void SetDispCursorCameraLink(IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, UInt32 num)
        {
            // Clears the name flag before drawing, so RefreshName will not draw the name again
            // over the cursors.
            isShowVirtualDeviceName = false;
            _pjVirtualService.SetDispCursorCameraLink(iiaPjVirtualDevice, valueSet, cursor, num);
        }

        public void SetPanelOuterFrameCameraLink(IIAPjCmdValueSet valueSet, UInt32 gridRgbColor)
        {
            isShowVirtualDeviceName = false;
            _pjVirtualService.SetPanelOuterFrameCameraLink(iiaPjVirtualDevice, valueSet, gridRgbColor);
        }

        public int StartRendering()
        {
            // Starting rendering also clears the name flag, so RefreshName stays idle until
            // ShowName is called again with a non-zero mode.
            isShowVirtualDeviceName = false;
            return _pjVirtualService.StartRendering(iiaPjVirtualDevice);
        }

        public int StopRendering()
        {
            if (iiaPjVirtualDevice != null)
            {
                // Returns 1 without a call when there is no virtual device; otherwise returns the
                // service result.
                return _pjVirtualService.StopRendering(iiaPjVirtualDevice);
            }
            return 1;
        }

        public IntPtr GetRender()
        {
            // Requires a virtual device and returns the ImageRender pointer stored on it.
            return iiaPjVirtualDevice.ImageRender;
        }

        /// <summary>
        /// Update connection status and share it with the sub controllers
        /// </summary>
        public void UpdateConnectStatus()
        {
            // Blocks the calling thread in 100 ms steps, with no timeout, until the reset lock is
            // cleared.
            while (_pjLockForReset)
            {
                Thread.Sleep(100);
            }

            // A missing device triggers a reconnect from the stored projector data. If that also
            // fails, the poll below still runs with a null device.
            if (iiaPjDevice == null)
            {
                Reconnect();
            }

            // The new status is copied to six sub-controllers; the warp controller is not among
            // them.
            _pjStatus = _pjService.CheckConnectStatus(iiaPjDevice);
            this._lenController.PjServiceConnectStatus = _pjStatus.ConnectStatus;
            this._brightnessController.PjServiceConnectStatus = _pjStatus.ConnectStatus;
            this._inputSignalController.PjServiceConnectStatus = _pjStatus.ConnectStatus;
            this._edgeBlendingController.PjServiceConnectStatus = _pjStatus.ConnectStatus;
            this._inputSelectController.PjServiceConnectStatus = _pjStatus.ConnectStatus;
            this._commandControlController.PjServiceConnectStatus = _pjStatus.ConnectStatus;
        }

        /// <summary>
        /// Set geometry grid point
        /// </summary>
        /// <param name="isAllPoint"></param>
        /// <param name="horCount"></param>
        /// <param name="verCount"></param>
        /// <param name="pointInfo"></param>
        public void SetGeoGridPoint(bool isAllPoint, int horCount, int verCount, byte[] pointInfo)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Skipped when there is no device and for models whose GeoDispAdjPoint is 0.
            if (iiaPjDevice == null || iiaPjDevice.RmiaModelInfo.GeoDispAdjPoint == 0)
            {
                return;
            }
            // A zero count takes a reset path. Instead of using pointInfo, it reads the grid size
            // from the projector and sends an all-zero point array of that size. Release uses this
            // path with a null pointInfo.
            if (horCount == 0 || verCount == 0)
            {
                IIAPjCmdValueSet geometryMode = _pjService.GetGeometoryMode(iiaPjDevice);
                // Only geometry indices 3, 4 and 5 have a grid number command: 3 maps to GRID
                // NUMBER PC1, 4 to PC2 and 5 to PC3. Any other mode returns without sending
                // anything.
                if (geometryMode.valueIdx > 2 && geometryMode.valueIdx < 6)
                {
                    string commandName = string.Format("GRID NUMBER PC{0}", geometryMode.valueIdx - 2);
                    List<IIAPjCmdValueSetOther> gridNumber = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "GEOMETRY", commandName);
                    // The first two entries hold the horizontal and vertical counts. With fewer
                    // entries the passed counts stay, so a zero count yields an empty array.
                    if (gridNumber.Count > 1)
                    {
                        horCount = gridNumber[0].Value;
                        verCount = gridNumber[1].Value;
                    }
                    // With counts 17 and 9, this is a 153-byte array of zeros.
                    byte[] points = new byte[horCount * verCount];
                    _pjService.SetGeoGridPoint(iiaPjDevice, isAllPoint, horCount, verCount, points);
                }
                return;
            }
            _pjService.SetGeoGridPoint(iiaPjDevice, isAllPoint, horCount, verCount, pointInfo);
        }

        /// <summary>
        /// Hold the lock only while a reset runs. Until UnlockForResetProcess is called,
        /// UpdateConnectStatus waits without end.
        /// </summary>
        public void LockForResetProcess()
        {
            _pjLockForReset = true;
        }

        public void UnlockForResetProcess()
        {
            _pjLockForReset = false;
        }

        public int SetMaskingMode(int mode)
        {
            int result = _pjVirtualService.SetMaskingMode(iiaPjVirtualDevice, mode);
            ProjectorObject projectorObject = MasterDataManager.Default.GetObject(this.Objectid) as ProjectorObject;
            // MaskSwitchState is true for mode 1 only; the ProjectorObject must exist under
            // Objectid.
            projectorObject.AdjustInfo.MaskSwitchState = (mode == 1);
            return result;
        }

        /// <summary>
        /// Get uniformity flexible correction data
        /// </summary>
        /// <param name="level"></param>
        /// <param name="horSize"></param>
        /// <param name="verSize"></param>
        /// <param name="pColorRGB"></param>
        public void GetUniformityFCData(UInt32 level, ref UInt32 horSize, ref UInt32 verSize, RmiaColorFloatRGB[] pColorRGB)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // The caller allocates pColorRGB for the service to fill, and horSize and verSize come
            // back by reference. When not connected, none of them is changed.
            _pjService.ReadUniformityFCDataArray(iiaPjDevice, level, ref horSize, ref verSize, pColorRGB);
        }

        /// <summary>
        /// Send uniformity flexible correction data
        /// </summary>
        /// <param name="flexibleParam"></param>
        /// <param name="changeArea"></param>
        /// <param name="pColorRGB"></param>
        public void SendUniformityFCData(RmiaUniformitySendParam flexibleParam, RmiaRect changeArea, RmiaColorFloatRGB[] pColorRGB)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            _pjService.SendUniformityFCDataArray(iiaPjDevice, flexibleParam, changeArea, pColorRGB);
        }

        /// <summary>
        /// Clear projector display and release devices
        /// </summary>
        public override void Release()
        {
            // Runs the base cleanup first, then sends display cleanup commands only when a
            // networked device exists.
            base.Release();
            if (iiaPjDevice != null)
            {
                // These steps turn the test pattern off, hide the grid and the cursors, reset the
                // geometry grid points through the zero-count path, and set the edge blending
                // marker and the black-level free shape to index 0. Each write is behind the
                // CONNECTED check (SetTestPattern's inside its private overload), so on a
                // projector that is no longer reachable nothing is written and release continues.
                SetTestPattern("OFF");
                SetDispGlid_GridAll(false, 2, 2, 0);
                SetDispCursorAll(false, 0, 0, 0);
                SetGeoGridPoint(true, 0, 0, null);

                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                valueSet.valueIdx = 0;
                this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MARKER", valueSet);
                this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING",
                    "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-BLACKLEVEL FREE SHAPE", valueSet);
            }
            // Three of the seven sub-controllers are released here: lens, warp and input signal.
            this._lenController.Release();
            this._warpController.Release();
            this._inputSignalController.Release();
            // The device is released after the cleanup commands, and the service is disposed last,
            // after its device has been freed. A virtual projector, or one that never connected, has no
            // device to release.
            if (iiaPjDevice != null)
            {
                _pjService.ReleasePjDevice(iiaPjDevice);
            }
            _pjService.Dispose();
            _pjVirtualService.ReleasePjDevice(iiaPjVirtualDevice);
        }

        /// <summary>
        /// Get projector name
        /// </summary>
        /// <returns></returns>
        public string GetDeviceName()
        {
            string result = string.Empty;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", out result);
            }
            return result;
        }

        /// <summary>
        /// Set projector name
        /// </summary>
        /// <param name="name"></param>
        public void SetDeviceName(string name)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetStringValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", 0, name);
            }
        }

        public string GetLensName()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return string.Empty;
            }
            string name = string.Empty;
            _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LENS", "LENS NAME", out name);
            return name;
        }

        public int GetLensID()
        {
            // -1 means no reading, either because the projector is not connected or because no
            // entries came back. An entry with index 0 gives 0; otherwise its Value is the id, so
            // index 1 with Value 42 gives 42.
            int lensId = -1;
            List<IIAPjCmdValueSetOther> valueList = new List<IIAPjCmdValueSetOther>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueList = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LENS", "LENS ID");
            }
            if (valueList.Count != 0)
            {
                if (valueList[0].valueIdx == 0)
                {
                    lensId = 0;
                }
                else
                {
                    lensId = valueList[0].Value;
                }
            }
            return lensId;
        }

        public string GetLensZoom()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return string.Empty;
            }
            string zoom = string.Empty;
            // A non-zero service result turns the reply into an empty string, so an empty string
            // means the zoom could not be read. GetLensModel uses that to decide whether the lens
            // model can be edited.
            if (_pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LENS", "LENS POSITION ZOOM", out zoom) != 0)
            {
                zoom = string.Empty;
            }
            return zoom;
        }

        public void SetLensModel(int index)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Sent as a selection by index, with the value name left empty.
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = index, valueName = string.Empty };
            _pjService.SetSelectCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LENS", "LENS TYPE", valueSet);
        }

        public void SetProjectionMethod(int index)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = index, valueName = string.Empty };
            _pjService.SetSelectCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTION METHOD", "PROJECTION METHOD INSTALLATION", valueSet);
        }

        public IIAPjCmdValueSet GetProjectionMethod()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Not connected gives index 0 with an empty name.
                return new IIAPjCmdValueSet() { valueIdx = 0, valueName = string.Empty };
            }
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTION METHOD", "PROJECTION METHOD INSTALLATION", ref valueSet);
            return valueSet;
        }

        public List<IIAPjCmdValueSet> GetProjectionMethodValueList()
        {
            List<IIAPjCmdValueSet> valueset = new List<IIAPjCmdValueSet>();
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return valueset;
            }
            valueset = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTION METHOD", "PROJECTION METHOD INSTALLATION");
            return valueset;
        }

        /// <summary>
        /// Get lens model name and whether it can be edited
        /// </summary>
        /// <param name="majorId"></param>
        /// <param name="lensModelEdit"></param>
        /// <param name="selectIdx"></param>
        /// <returns></returns>
        public string GetLensModel(int majorId, out bool lensModelEdit, out int selectIdx)
        {
            string lensModel = string.Empty;
            lensModelEdit = false;
            selectIdx = 0;

            // Nothing is read without a device, and the outputs then stay as an empty name, false
            // and 0.
            if (iiaPjDevice != null)
            {
                // For LensModel 1, the text lens type is tried first, and a non-empty one is
                // returned as fixed. Otherwise the indexed LENS TYPE is used. It is editable, with
                // selectIdx set to its index, only when the zoom position can be read. With an
                // empty text, LENS TYPE index 3 named X and a readable zoom, the result is X,
                // editable, with index 3.
                if (iiaPjDevice.RmiaModelInfo.LensModel == 1)
                {
                    lensModel = GetLensTypeString();
                    if (string.IsNullOrEmpty(lensModel))
                    {
                        IIAPjCmdValueSet lensType = GetLensType();
                        lensModel = lensType.valueName;
                        if (string.IsNullOrEmpty(GetLensZoom()))
                        {
                            lensModelEdit = false;
                        }
                        else
                        {
                            lensModelEdit = true;
                            selectIdx = lensType.valueIdx;
                        }
                    }
                    else
                    {
                        lensModelEdit = false;
                    }
                }
                else if (iiaPjDevice.RmiaModelInfo.LensModel == 2 || iiaPjDevice.RmiaModelInfo.LensModel == 3)
                {
                    // LensModel 2 or 3 returns the text type as fixed; any other LensModel value
                    // returns an empty name.
                    lensModel = GetLensTypeString();
                    lensModelEdit = false;
                }
                else
                {
                    lensModelEdit = false;
                }
            }
            return lensModel;
        }

        public string GetLensTypeString()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return string.Empty;
            }
            string lensType = string.Empty;
            _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LENS", "LENS TYPE(string)", out lensType);
            return lensType;
        }

        /// <summary>
        /// GetLensModel calls this after confirming only that a device exists.
        /// </summary>
        public IIAPjCmdValueSet GetLensType()
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "LENS", "LENS TYPE", ref valueSet);
            return valueSet;
        }

        public void SetMaskingSaveIn(int index)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Any storage slot above 0 first forces quad pixel drive to FULLHD; index 0 changes
            // the masking setting alone.
            if (index > 0)
            {
                SetProjectorQPD((int)QPD_MODE.FULLHD);
            }
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = index, valueName = string.Empty };
            _pjService.SetSelectCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", valueSet);
        }

        /// <summary>
        /// GetMaskingSaveIn and GetMaskMode read the same command. This method returns the index,
        /// while GetMaskMode returns only whether it is non-zero.
        /// </summary>
        public int GetMaskingSaveIn()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return 0;
            }
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", ref valueSet);
            return valueSet.valueIdx;
        }

        public bool GetMaskMode()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", ref valueSet);
            return valueSet.valueIdx != 0;
        }

        public IIAMaskData GetMaskData(int saveIn)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return null;
            }
            // saveIn is cast straight to PjStorageType, so it must hold a valid enum value. null
            // comes back when not connected.
            return _pjService.ReadMaskData(iiaPjDevice, (PjStorageType)saveIn);
        }

        public List<IIAPjCmdValueSetOther> GetCustomCommandOther(string functionName, string commandName)
        {
            List<IIAPjCmdValueSetOther> valueset = new List<IIAPjCmdValueSetOther>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, functionName, commandName);
            }
            return valueset;
        }

        public void SetCustomCommandOther(string functionName, string commandName, IIAPjCmdValueSetOther[] valueSetList)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, functionName, commandName, valueSetList);
            }
        }

        /// <summary>
        /// Display grid on the projector
        /// </summary>
        /// <param name="onOff"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        public void SetDispGlid_GridAll(bool onOff, int width, int height, int color)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // The command takes three entries (width, height and colour), each carrying the same
            // on or off flag in valueIdx. Release sends off with 2, 2 and 0.
            int enable = (onOff == true) ? 1 : 0;
            List<IIAPjCmdValueSetOther> values = new List<IIAPjCmdValueSetOther>();
            values.Add(new IIAPjCmdValueSetOther { valueIdx = enable, Value = width });
            values.Add(new IIAPjCmdValueSetOther { valueIdx = enable, Value = height });
            values.Add(new IIAPjCmdValueSetOther { valueIdx = enable, Value = color });
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "DISPLAY GLID", "DISPLAY GLID - GRID ALL", values.ToArray());
        }

        /// <summary>
        /// Display cursor on the projector
        /// </summary>
        /// <param name="onOff"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="type"></param>
        public void SetDispCursorAll(bool onOff, int x, int y, int type)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Same three-entry layout as the grid command: x, y and cursor type, each carrying the
            // on or off flag.
            int enable = (onOff == true) ? 1 : 0;
            List<IIAPjCmdValueSetOther> values = new List<IIAPjCmdValueSetOther>();
            values.Add(new IIAPjCmdValueSetOther { valueIdx = enable, Value = x });
            values.Add(new IIAPjCmdValueSetOther { valueIdx = enable, Value = y });
            values.Add(new IIAPjCmdValueSetOther { valueIdx = enable, Value = type });
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "DISPLAY CURSOR", "DISPLAY CURSOR - ALL", values.ToArray());
        }

        /// <summary>
        /// Export masking defalut bitmap
        /// </summary>
        /// <param name="maskingBitmap"></param>
        /// <param name="filePath"></param>
        /// <param name="inverse"></param>
        /// <returns></returns>
        public Bitmap ExportMaskingDefaultImage(PrjsMaskingBitmap maskingBitmap, string filePath, bool inverse)
        {
            
            Bitmap bmp = null;
            // A missing or empty data list, or any empty chunk, counts as no masking. In that case
            // a white image is built at the stored projector resolution, and inverse is not
            // applied.
            if (maskingBitmap.BITMAP.BitmapData == null ||
                maskingBitmap.BITMAP.BitmapData.Count == 0 ||
                maskingBitmap.BITMAP.BitmapData.Any(n => string.IsNullOrEmpty(n)))
            {
                // empty masking, create white image
                ProjectorObject projectorObject = MasterDataManager.Default.GetObject(this.Objectid) as ProjectorObject;
                bmp = new Bitmap((int)projectorObject.ProjectorInfo.ResolutionWidth, (int)projectorObject.ProjectorInfo.ResolutionHeight);
                // Fills the image one SetPixel call at a time, so 1920 by 1080 means 2,073,600
                // calls.
                for (int i = 0; i < bmp.Height; i++)
                {
                    for (int j = 0; j < bmp.Width; j++)
                    {
                        int index = i * bmp.Width + j;
                        bmp.SetPixel(j, i, System.Drawing.Color.White);
                    }
                }
            }
            else
            {
                // The chunks are joined into one hex string before decoding, so a value split
                // across two chunks is still read whole. Two hex characters make one byte.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < maskingBitmap.BITMAP.BitmapData.Count; i++)
                {
                    sb.Append(maskingBitmap.BITMAP.BitmapData[i]);
                }
                string data = sb.ToString();
                List<byte> bitmapData = new List<byte>();
                // In the BIT method, each byte is eight pixels, most significant bit first, with a
                // 1 bit giving 255 and a 0 bit giving 0. A0 is 10100000, so it yields 255, 0, 255
                // and five 0s. The hex string must have an even length, or Substring throws at the
                // last pair.
                if (maskingBitmap.METHOD == (int)MaskingMethodValue.BIT)
                {
                    // rle bit
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        byte originByte = Convert.ToByte(data.Substring(i, 2), 16);

                        // 8 bit = 8 pixel
                        for (int j = 7; j >= 0; j--)
                        {
                            byte restoreByte = (byte)(((originByte >> j) & 1) * 255);
                            if (inverse)
                            {
                                // inverse flips each pixel, so 255 becomes 0 and 0 becomes 255.
                                restoreByte = (byte)(255 - restoreByte);
                            }
                            bitmapData.Add(restoreByte);
                        }
                    }
                }
                else
                {
                    // rle byte
                    bool isWhite = true;
                    // In the byte run-length method, runs alternate between 0 and 255, starting
                    // with 0, and inverse swaps the two values. Each run starts with a count whose
                    // first byte's top bit picks the count's size.
                    for (int i = 0; i < data.Length;)
                    {
                        int num;
                        // With the top bit clear, the count is one byte and can be up to 127. With
                        // it set, the count is two bytes with the top bit masked off, up to 32767.
                        // 05 gives a run of 5, and 8102 gives 0x0102, a run of 258.
                        bool isShort = ((Convert.ToByte(data.Substring(i, 2), 16) >> 7) & 1) == 0 ? true : false;
                        if (isShort)
                        {
                            num = 2;
                        }
                        else
                        {
                            num = 4;
                        }

                        int nValue;
                        int mask;
                        if (isShort)
                        {
                            mask = 0x7F;
                        }
                        else
                        {
                            mask = 0x7FFF;
                        }
                        nValue = Convert.ToUInt16(data.Substring(i, num), 16) & mask;


                        byte matchValue;
                        if (isWhite == true)
                        {
                            matchValue = 0;
                        }
                        else
                        {
                            matchValue = 255;
                        }
                        if (inverse)
                        {
                            matchValue = (byte)(255 - matchValue);
                        }

                        // add data to restore image
                        for (int j = 0; j < nValue; j++)
                        {
                            bitmapData.Add(matchValue);
                        }
                        // After each run the value flips, and the position moves past the count's
                        // hex characters, 2 or 4.
                        isWhite = !isWhite;
                        i = i + num;
                    }
                }
                // The decoded pixel count must equal WIDTH times HEIGHT exactly, for example
                // 2,073,600 for 1920 by 1080. Otherwise null is returned and no PNG is written.
                if (bitmapData.Count != maskingBitmap.WIDTH * maskingBitmap.HEIGHT)
                {
                    return null;
                }
                bmp = new Bitmap(maskingBitmap.WIDTH, maskingBitmap.HEIGHT);
                for (int i = 0; i < bmp.Height; i++)
                {
                    for (int j = 0; j < bmp.Width; j++)
                    {
                        int index = i * bmp.Width + j;
                        // Each byte becomes a grey pixel with equal red, green and blue.
                        System.Drawing.Color rgb = System.Drawing.Color.FromArgb(bitmapData[index], bitmapData[index], bitmapData[index]);
                        bmp.SetPixel(j, i, rgb);
                    }
                }
            }
            // The bitmap is locked as 32-bit ARGB so the exporter gets a raw pointer and stride.
            // It stays locked until the export returns, which keeps Scan0 valid. The returned
            // Bitmap is disposable and passes to the caller.
            BitmapData m_data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int width = m_data.Width;
            int height = m_data.Height;
            int stride = m_data.Stride;

            OpencvUtilController utility = new OpencvUtilController();
            utility.ExportMaskPng(m_data.Scan0, width, height, stride, 1, 1, bmp.Width, bmp.Height, filePath);

            bmp.UnlockBits(m_data);

            return bmp;
        }


        /// <summary>
        /// Gets the current Picture mode of the projector.
       /// </summary>
       /// <returns></returns>
        public IIAPjCmdValueSet? GetPictureMode()
        {
            return GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "PICTURE MODE", "PICTURE MODE");
        }

        /// <summary>
        /// Gets enable ColorTemperatureMode list
        /// </summary>
        /// <returns></returns>
        public List<ColorTemperatureMode> GetColorTemperatureModeList()
        {
            // Maps each device entry to a ColorTemperatureMode by matching its name against
            // LPM_COLOR_TEMPERATURE; unrecognised names become Unknow. The order follows the
            // device list, and an empty list comes back when not connected.
            var modeList = new List<ColorTemperatureMode>();
            List<IIAPjCmdValueSet> valueList = new List<IIAPjCmdValueSet>();

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueList = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE");
                foreach(IIAPjCmdValueSet item in valueList)
                {
                    switch (item.valueName)
                    {
                        case LPM_COLOR_TEMPERATURE.DEFAULT:
                            modeList.Add(ColorTemperatureMode.Default);
                            break;
                        case LPM_COLOR_TEMPERATURE.USER1:
                            modeList.Add(ColorTemperatureMode.USER1);
                            break;
                        case LPM_COLOR_TEMPERATURE.USER2:
                            modeList.Add(ColorTemperatureMode.USER2);
                            break;
                        case LPM_COLOR_TEMPERATURE.DETAIL_SET:
                            modeList.Add(ColorTemperatureMode.Custom);
                            break;
                        case LPM_COLOR_TEMPERATURE.HIGH:
                            modeList.Add(ColorTemperatureMode.High);
                            break;
                        case LPM_COLOR_TEMPERATURE.LOW:
                            modeList.Add(ColorTemperatureMode.Low);
                            break;
                        default:
                            modeList.Add(ColorTemperatureMode.Unknow);
                            break;
                    }
                }
            }
            return modeList;
        }

        public void PJUpLoad(Byte[] phImageData, int dwImageSize, int dwType)
        {   
            // Passes the image bytes, size and type straight to the service's user test pattern
            // upload, with no status check.
            this._pjService.PjCgiExecutor_SendUserTestPattern(
            this.iiaPjDevice, phImageData, dwImageSize, dwType);
            return;
        }
   /// <summary>
       /// Color temperature mode
       /// </summary>
       /// <returns></returns>
        public IIAPjCmdValueSetOther? GetColorTemperatureMode()
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                var values = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE");
                // Returns the first entry, or null when not connected or when nothing came back.
                if (values != null && values.Count > 0)
                        return values.First();
            }
            return default(IIAPjCmdValueSetOther?);
        }

        public IIAPjCmdValueSetOther? GetColorTemperatureCustomParam(int valueIdx)
        {
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // Same as GetColorTemperatureMode, but asks the service for the entry at valueIdx.
                var values = _pjService.GetCustomCommandOtherByIndex(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE", valueIdx);
                if (values != null && values.Count > 0)
                    return values.First();
            }
            return default(IIAPjCmdValueSetOther?);
        }

        public bool SetColorTemperatureMode(int valueIdx)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }

            // Only the index is set on the entry. true means the command was sent while connected,
            // not that the projector accepted it.
            var setValue = new IIAPjCmdValueSetOther[] { new IIAPjCmdValueSetOther { valueIdx = valueIdx } };
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE", setValue);

            return true;
        }

        public bool SetColorTemperatureCustomValue(int valueIdx, int value)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }

            // Like SetColorTemperatureMode, but the entry also carries Value; the result says only
            // that the command was sent.
            var setValue = new IIAPjCmdValueSetOther[] { new IIAPjCmdValueSetOther { valueIdx = valueIdx, Value = value } };
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR TEMPERATURE", "COLOR TEMPERATURE", setValue);
            return true;
        }

        public string GetUserTempName(ColorTemperatureMode mode)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return string.Empty;
            }
            String name = string.Empty;
            string function = "COLOR TEMPERATURE-COLOR TEMPNAME CHANGE";
            // Only USER1 and USER2 have name commands; any other mode returns an empty string.
            switch(mode)
            {
                case ColorTemperatureMode.USER1:
                    _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "COLOR TEMP-NAME SETTING USER1", out name);
                    break;
                case ColorTemperatureMode.USER2:
                    _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "COLOR TEMP-NAME SETTING USER2", out name);
                    break;
                default:
                    break;
            }
            return name;
        }

        public bool SetUserTempName(ColorTemperatureMode mode, string newName)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }

            string function = "COLOR TEMPERATURE-COLOR TEMPNAME CHANGE";
            // Returns true for every mode while connected, including modes for which nothing is
            // sent.
            switch(mode)
            {
                case ColorTemperatureMode.USER1:
                    _pjService.SetStringValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "COLOR TEMP-NAME SETTING USER1", 0, newName);
                    break;
                case ColorTemperatureMode.USER2:
                    _pjService.SetStringValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "COLOR TEMP-NAME SETTING USER2", 0, newName);
                    break;
                default:
                    break;
            }
            return true;
        }


        public ColorTemperatureWhiteBalanceInfo GetColorTemperatureWhiteBalanceInfo()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // null only when not connected. A channel whose reply is empty or not an integer
                // keeps the default value of a new info object.
                return null;
            }

            ColorTemperatureWhiteBalanceInfo info = new ColorTemperatureWhiteBalanceInfo();
            List<IIAPjCmdValueSetOther> command = null;

            string function = "COLOR TEMPERATURE - WHITE BALANCE";
            command = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "WHITE BALANCE HIGH-RED");
            if (command != null && command.Count > 0 && command[0].Type == (int)ValueParamTypes.VP_Int)
            {
                info.HighRed = command[0].Value;
            }
            command = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "WHITE BALANCE HIGH-GREEN");
            if (command != null && command.Count > 0 && command[0].Type == (int)ValueParamTypes.VP_Int)
            {
                info.HighGreen = command[0].Value;
            }
            command = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "WHITE BALANCE HIGH-BLUE");
            if (command != null && command.Count > 0 && command[0].Type == (int)ValueParamTypes.VP_Int)
            {
                info.HighBlue = command[0].Value;
            }

            // The low channels come back offset by 128 and are re-centred here, so 128 reads as 0
            // and 100 as -28. The high channels are kept as received.
            command = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "WHITE BALANCE LOW-RED");
            if (command != null && command.Count > 0 && command[0].Type == (int)ValueParamTypes.VP_Int)
            {
                info.LowRed = command[0].Value - 128;
            }
            command = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "WHITE BALANCE LOW-GREEN");
            if (command != null && command.Count > 0 && command[0].Type == (int)ValueParamTypes.VP_Int)
            {
                info.LowGreen = command[0].Value - 128;
            }
            command = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, "WHITE BALANCE LOW-BLUE");
            if (command != null && command.Count > 0 && command[0].Type == (int)ValueParamTypes.VP_Int)
            {
                info.LowBlue = command[0].Value - 128;
            }

            return info;
        }

        /// <summary>
        /// Set white balance value of the color temperature
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetTemperatureWhiteBalance(UpdateColorTemperatureType type, int value)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }

            string function = "COLOR TEMPERATURE - WHITE BALANCE";
            string command = string.Empty;
            switch(type)
            {
                case UpdateColorTemperatureType.HighRed:
                    command = "WHITE BALANCE HIGH-RED";
                    break;
                case UpdateColorTemperatureType.HighGreen:
                    command = "WHITE BALANCE HIGH-GREEN";
                    break;
                case UpdateColorTemperatureType.HighBlue:
                    command = "WHITE BALANCE HIGH-BLUE";
                    break;
                case UpdateColorTemperatureType.LowRed:
                    command = "WHITE BALANCE LOW-RED";
                    // The low channels are offset by 128 before sending, mirroring the read, so
                    // -28 is sent as 100.
                    value += 128;
                    break;
                case UpdateColorTemperatureType.LowGreen:
                    command = "WHITE BALANCE LOW-GREEN";
                    value += 128;
                    break;
                case UpdateColorTemperatureType.LowBlue:
                    command = "WHITE BALANCE LOW-BLUE";
                    value += 128;
                    break;
                // An unknown type returns false without sending anything.
                default:
                    return false;
            }

            // Only Value is filled; the index stays at its default.
            var values = new IIAPjCmdValueSetOther[] { new IIAPjCmdValueSetOther { Value = value } };
            _pjService.SetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, function, command, values);
            return true;
        }

        /// <summary>
        /// Gets the list of the Uniformity UFMI Correction
        /// </summary>
        /// <returns></returns>
        public List<IIAPjCmdValueSet> GetFlexibleCorrectionList()
        {
            List<IIAPjCmdValueSet> valueset = new List<IIAPjCmdValueSet>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", "UNIFORMITY-FLEXIBLE CORRECTION");
            }
            return valueset;
        }

        /// <summary>
        /// Check whether supports the QPD
        /// </summary>
        /// <returns></returns>
        public bool IsSupportDeviceType_QPD()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return ret;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE", ref ret);

            return ret;
        }

        /// <summary>
        /// Get Projector QPD Enable
        /// </summary>
        /// <param name="valueIndex"></param>
        /// <returns></returns>
        public int GetProjectorQPD(ref int valueIndex)
        {
            // When disconnected, this returns the FAIL code and an index of 0. When connected, it
            // returns the same number written to valueIndex, which is 0 when the projector lacks
            // quad pixel drive.
            int ret = (int)ResultStatus.FAIL;
            valueIndex = 0;
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return ret;
            }

            if (IsSupportDeviceType_QPD())
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE", ref valueSet);
                valueIndex = valueSet.valueIdx;
            }
            return valueIndex;
        }

        /// <summary>
        ///  Set Projector QPD Enable or Disable
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetProjectorQPD(int value)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }
            // Returns true whenever connected, even when the projector lacks quad pixel drive and
            // nothing is sent; false means only that the projector is not connected.
            if (IsSupportDeviceType_QPD())
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                valueSet.valueIdx = value;

                _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE", ref valueSet);
                
            }
            return true;
        }

        /// <summary>
        /// Gets the list of the screen setting
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, int>> GetScreenSettingListCmd()
        {
            List<KeyValuePair<string, int>> valueset = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> IIAPjCmdValueSetlist = new List<IIAPjCmdValueSet>();

            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return valueset;
            }

            IIAPjCmdValueSetlist = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "SCREEN SETTING", "SCREEN SETTING");
            // Flattens the value sets into name and index pairs without removing duplicate names;
            // an empty list comes back when not connected.
            foreach (var iaaData in IIAPjCmdValueSetlist)
            {
                var value = new KeyValuePair<string, int>(iaaData.valueName, iaaData.valueIdx);
                valueset.Add(value);
            }

            return valueset;
        }

        public List<KeyValuePair<string, int>> GetAspectListCmd()
        {
            List<KeyValuePair<string, int>> valueset = new List<KeyValuePair<string, int>>();
            List<IIAPjCmdValueSet> IIAPjCmdValueSetlist = new List<IIAPjCmdValueSet>();

            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return valueset;
            }

            IIAPjCmdValueSetlist = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "ASPECT", "ASPECT");
            foreach (var iaaData in IIAPjCmdValueSetlist)
            {
                var value = new KeyValuePair<string, int>(iaaData.valueName, iaaData.valueIdx);
                valueset.Add(value);
            }

            return valueset;
        }

        /// <summary>
        /// Check whether supports the NX 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportDeviceType_NX()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return ret;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", ref ret);

            return ret;
        }

        /// <summary>
        /// Check whether supports the Monochrome 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportDeviceType_Monochrome()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return ret;
            }
            _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "GRID DETECT PATTERN", "GRID DETECT PATTERN", ref ret);

            return ret;
        }

        /// <summary>
        /// Gets the list of the Edge Blending options
        /// </summary>
        /// <returns></returns>
        public List<IIAPjCmdValueSet> GetEdgeBlendingValueList()
        {
            List<IIAPjCmdValueSet> valueset = new List<IIAPjCmdValueSet>();
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return valueset;
            }

            valueset = _pjService.GetValueSetList(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
            return valueset;

        }

        /// <summary>
        /// Recall color adjustment data
        /// </summary>
        /// <param name="ModelType"></param>
        /// <param name="UserIndex"></param>
        public void LoadUserAdjustmentData(int ModelType, int UserIndex)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            // UserIndex is sent as the value index unchanged, whereas GetUserAdjustmentData and
            // IsUserAdjustmentContainsData add 1 to it to build command names. Only the
            // three-colours, seven-colours and measured modes have a load command; any other type
            // sends nothing. The CONNECTED check comes from SetCustomCommand.
            valueSet.valueIdx = UserIndex;
            switch (ModelType)
            {
                case (int)COLOR_MODE.THREE_COLORS:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA LOAD",
                        "COLOR MATCHING-USER ADJUSTMENT DATA-LOAD-3COLORS",
                        valueSet);
                    break;
                case (int)COLOR_MODE.SEVEN_COLORS:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA LOAD",
                        "COLOR MATCHING-USER ADJUSTMENT DATA-LOAD-7COLORS",
                        valueSet);
                    break;
                case (int)COLOR_MODE.MEASURED:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA LOAD",
                        "COLOR MATCHING-USER ADJUSTMENT DATA-LOAD-MEASURED",
                        valueSet);
                    break;
            }


        }

        /// <summary>
        /// Store color adjustment data
        /// </summary>
        /// <param name="ModelType"></param>
        /// <param name="UserIndex"></param>
        public void SaveUserAdjustmentData(int ModelType, int UserIndex)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            // Same mapping as LoadUserAdjustmentData, using the save commands; UserIndex is sent
            // unchanged, and other types send nothing.
            valueSet.valueIdx = UserIndex;
            switch (ModelType)
            {
                case (int)COLOR_MODE.THREE_COLORS:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA SAVE",
                        "COLOR MATCHING-USER ADJUSTMENT DATA-SAVE-3COLORS",
                        valueSet);
                    break;
                case (int)COLOR_MODE.SEVEN_COLORS:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA SAVE",
                        "COLOR MATCHING-USER ADJUSTMENT DATA-SAVE-7COLORS",
                        valueSet);
                    break;
                case (int)COLOR_MODE.MEASURED:
                    this.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA SAVE",
                        "COLOR MATCHING-USER ADJUSTMENT DATA-SAVE-MEASURED",
                        valueSet);
                    break;
            }


        }

        /// <summary>
        /// Isd the data by the user contains valid data
        /// </summary>
        /// <param name="ModelType"></param>
        /// <param name="UserIndex"></param>
        /// <returns></returns>
        public bool IsUserAdjustmentContainsData(int ModelType, int UserIndex)
        {
            bool ret = false;

            // Converts to the 1-based slot number used in the command name, so UserIndex 0 reads
            // the USER1 store time.
            UserIndex += 1;

            List<IIAPjCmdValueSetOther> valueset = new List<IIAPjCmdValueSetOther>();
            // LUMINANCE_MEASUREMENT and unknown types have no store time command, so they report
            // false.
            switch (ModelType)
            {
                case (int)COLOR_MODE.THREE_COLORS:
                    valueset = this.ContainsData("COLOR MATCHING USER ADJUSTMENT DATA STORE TIME", "COLOR MATCHING-USER ADJUSTMENT DATA-3COLORS-STORE TIME-USER" + UserIndex.ToString());
                    break;
                case (int)COLOR_MODE.SEVEN_COLORS:
                    valueset = this.ContainsData("COLOR MATCHING USER ADJUSTMENT DATA STORE TIME", "COLOR MATCHING-USER ADJUSTMENT DATA-7COLORS-STORE TIME-USER" + UserIndex.ToString());
                    break;
                case (int)COLOR_MODE.MEASURED:
                    valueset = this.ContainsData("COLOR MATCHING USER ADJUSTMENT DATA STORE TIME", "COLOR MATCHING-USER ADJUSTMENT DATA-MEASURED-STORE TIME-USER" + UserIndex.ToString());
                    break;
            }
            if (valueset.Count > 0)
            {
                // The slot counts as holding data unless both the Year and Month entries, found by
                // their description text, are 0. Year 0 and month 0 gives false; any non-zero
                // value in either gives true.
                IIAPjCmdValueSetOther year = valueset.ToList().FirstOrDefault(x => x.Description.Contains("Year"));
                IIAPjCmdValueSetOther month = valueset.ToList().FirstOrDefault(x => x.Description.Contains("Month"));
                if (year.Value == 0 && month.Value == 0)
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }

        public List<IIAPjCmdValueSetOther> GetUserAdjustmentData(int ModelType, int UserIndex)
        {
            // UserIndex 0 reads USER1. MEASURED reads the slot's measured data and
            // LUMINANCE_MEASUREMENT its target data; other types give an empty list.
            UserIndex += 1;
            List<IIAPjCmdValueSetOther> valueset = new List<IIAPjCmdValueSetOther>();
            switch (ModelType)
            {
                case (int)COLOR_MODE.THREE_COLORS:
                    valueset = this.GetColors("COLOR MATCHING USER ADJUSTMENT DATA", "COLOR MATCHING-USER ADJUSTMENT DATA-3COLORS-USER" + UserIndex.ToString());
                    break;
                case (int)COLOR_MODE.SEVEN_COLORS:
                    valueset = this.GetColors("COLOR MATCHING USER ADJUSTMENT DATA", "COLOR MATCHING-USER ADJUSTMENT DATA-7COLORS-USER" + UserIndex.ToString());
                    break;
                case (int)COLOR_MODE.MEASURED:
                    valueset = this.GetColors("COLOR MATCHING USER ADJUSTMENT DATA", "COLOR MATCHING-USER ADJUSTMENT DATA-MEASURED(MEASURED DATA)-USER" + UserIndex.ToString());
                    break;
                case (int)COLOR_MODE.LUMINANCE_MEASUREMENT:
                    valueset = this.GetColors("COLOR MATCHING USER ADJUSTMENT DATA", "COLOR MATCHING-USER ADJUSTMENT DATA-MEASURED(TARGET DATA)-USER" + UserIndex.ToString());
                    break;
            }

            return valueset;
        }

        /// <summary>
        /// Despite the name, it returns the raw entries for any function and command pair, or an
        /// empty list when not connected.
        /// </summary>
        public List<IIAPjCmdValueSetOther> ContainsData(string functionName, string commandName)
        {
            List<IIAPjCmdValueSetOther> valueset = new List<IIAPjCmdValueSetOther>();
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                valueset = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, functionName, commandName);
            }
            return valueset;
        }

        public string GetUserAdjustmentDataName(int ModelType, ColorUserAdjustmentDataMode mode)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return string.Empty;
            }
            String name = string.Empty;
            string command = string.Empty;
            // 3COLORS is the default, so any type other than seven colours or measured, luminance
            // measurement included, is treated as three colours. SEVEN_COLORS with USER2 reads
            // COLOR MATCHING-USER ADJUSTMENT DATA-NAME-7COLORS-USER2. Modes beyond USER3 return an
            // empty string.
            string MODEL = "3COLORS";
            if(ModelType == (int)COLOR_MODE.THREE_COLORS)
            {
                MODEL = "3COLORS";
            } else if (ModelType == (int)COLOR_MODE.SEVEN_COLORS)
            {
                MODEL = "7COLORS";
            } else if (ModelType == (int)COLOR_MODE.MEASURED)
            {
                MODEL = "MEASURED";
            }

            if (mode == ColorUserAdjustmentDataMode.USER1)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA NAME", 
                    "COLOR MATCHING-USER ADJUSTMENT DATA-NAME-" + MODEL + "-USER1", out name);
            }
            else if (mode == ColorUserAdjustmentDataMode.USER2)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA NAME", 
                    "COLOR MATCHING-USER ADJUSTMENT DATA-NAME-" + MODEL + "-USER2", out name);
            } else if (mode == ColorUserAdjustmentDataMode.USER3)
            {
                _pjService.GetCustomCommandParamString(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA NAME", 
                    "COLOR MATCHING-USER ADJUSTMENT DATA-NAME-" + MODEL + "-USER3", out name);
            }

            return name;
        }

        public bool SetUserAdjustmentDataName(int ModelType, ColorUserAdjustmentDataMode mode, string newName)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }
            string command = string.Empty;
            string MODEL = "3COLORS";
            if (ModelType == (int)COLOR_MODE.THREE_COLORS)
            {
                MODEL = "3COLORS";
            }
            else if (ModelType == (int)COLOR_MODE.SEVEN_COLORS)
            {
                MODEL = "7COLORS";
            }
            else if (ModelType == (int)COLOR_MODE.MEASURED)
            {
                MODEL = "MEASURED";
            }
            // Builds the same names as GetUserAdjustmentDataName. true comes back whenever
            // connected, even for a mode that has no command.
            if (mode == ColorUserAdjustmentDataMode.USER1)
            {
                _pjService.SetStringValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA NAME", 
                    "COLOR MATCHING-USER ADJUSTMENT DATA-NAME-" + MODEL + "-USER1", 0, newName); 
            }
            else if (mode == ColorUserAdjustmentDataMode.USER2)
            {
                _pjService.SetStringValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA NAME", 
                    "COLOR MATCHING-USER ADJUSTMENT DATA-NAME-" + MODEL + "-USER2", 0, newName); 
            } else if (mode == ColorUserAdjustmentDataMode.USER3)
            {
                _pjService.SetStringValueCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA NAME", 
                    "COLOR MATCHING-USER ADJUSTMENT DATA-NAME-" + MODEL + "-USER3", 0, newName); 
            }
            return true;
        }

        /// <summary>
        /// Check whether supports the COLOR MATCHING 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportColorMatchingUserAdjustmentData()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // Only the three-colours save command is probed, and its answer stands for the
                // whole user adjustment feature.
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING USER ADJUSTMENT DATA SAVE", "COLOR MATCHING-USER ADJUSTMENT DATA-SAVE-3COLORS", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Uniformity - Uniformity Flexible Correction
        /// </summary>
        /// <returns></returns>
        public IIAPjCmdValueSet? GetUniformityFlexbleCorrection()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                // Unlike GetCustomCommand, this returns null when not connected.
                return default(IIAPjCmdValueSet?);
            }

            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS,
        "UNIFORMITY", "UNIFORMITY-FLEXIBLE CORRECTION", ref valueSet);
            return valueSet;
        }

        /// <summary>
        /// Set Uniformity - Uniformity Flexible Correction
        /// </summary>
        /// <returns></returns>
        public bool SetUniformityFlexbleCorrection(int valueIdx)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }
            bool ret = false;

            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = valueIdx;
            // true means only that the command was sent while connected; the same holds for
            // SetUniformityMode and SetToFactoryDefault below.
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY",
                "UNIFORMITY-FLEXIBLE CORRECTION", ref valueSet);
            return true;
        }

        /// <summary>
        /// Uniformity - Uniformity Mode
        /// </summary>
        /// <returns></returns>
        public IIAPjCmdValueSet? GetUniformityMode()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return default(IIAPjCmdValueSet?);
            }

            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            _pjService.GetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", "UNIFORMITY-MODE", ref valueSet);
            return valueSet;
        }

        /// <summary>
        /// Set Uniformity - Uniformity Mode
        /// </summary>
        /// <returns></returns>
        public bool SetUniformityMode(int valueIdx)
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }
            bool ret = false;

            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = valueIdx;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", "UNIFORMITY-MODE", ref valueSet);
            return true;
        }

        /// <summary>
        /// Check whether supports the FactoryDefault 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportFactoryDefault()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY",
                    "UNIFORMITY-INITILIZE", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Check whether supports the Uniformity Mode 
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportUniformityMode()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY",
                    "UNIFORMITY-MODE", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Uniformity factory default
        /// </summary>
        /// <returns></returns>
        public bool SetToFactoryDefault()
        {
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return false;
            }
            bool ret = false;

            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            // The initialise command is sent with index 0.
            valueSet.valueIdx = 0;
            _pjService.SetCustomCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY",
                "UNIFORMITY-INITILIZE", ref valueSet);
            return true;
        }

        /// <summary>
        /// Check whether supports the Uniformity FLEXIBLE Correction
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupporttUniformityFlexibleCorrection()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY",
                    "UNIFORMITY-FLEXIBLE CORRECTION", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Check whether supports the Uniformity color adjustment
        /// command
        /// </summary>
        /// <returns></returns>
        public bool IsSupportUniformityColor()
        {
            bool ret = false;
            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                _pjService.IsSupportCommand(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY",
                    "UNIFORMITY-WHITE", ref ret);
            }
            return ret;
        }

        /// <summary>
        /// Gets the values of the UNIFORMITY command
        /// </summary>
        /// <param name="CommandName"></param>
        /// <returns></returns>
        public IIAPjCmdValueSetOther[] GetUFMIColorMode(string CommandName)
        {
            // null means not connected, and an empty array means the projector returned nothing.
            // Otherwise the entries are copied into a new array in their original order.
            if (_pjStatus.ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return null;
            }
            IIAPjCmdValueSetOther[] valueSet = null;
            var valueList = _pjService.GetCustomCommandOther(iiaPjDevice, VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", CommandName);
            if (valueList != null && valueList.Count > 0)
            {
                valueSet = new IIAPjCmdValueSetOther[valueList.Count];
                for (int i = 0; i < valueList.Count; i++)
                {
                    valueSet[i] = valueList[i];
                }
            }
            else
            {
                valueSet = new IIAPjCmdValueSetOther[0];
            }
            return valueSet;
        }

        public bool IsSupportAutoFocusTestPattern()
        {
            bool ret = false;

            if (_pjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
            {
                // Reads the pattern list from the projector on each call rather than from the
                // cache. The result is true only when an entry is named exactly autofocus(NEAR).
                var cmdItem = _pjService.GetTestPatternList(iiaPjDevice).FirstOrDefault(item => item.valueName.Equals("autofocus(NEAR)"));
                if (cmdItem.valueName != null && cmdItem.valueName == "autofocus(NEAR)")
                    ret = true;
            }

            return ret;
        }
    }
    #endregion
}
