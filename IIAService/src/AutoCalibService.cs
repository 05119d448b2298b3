/*
 * Runs mark detection and geometric auto-calibration for camera and projector setups through three
 * native libraries, which the constructor opens and Dispose closes. Each detection method builds a
 * native init-info object and a detector, then supplies frames to it. A physical Aravis or Nikon
 * camera feeds frames through its live image provider; a virtual camera has single frames pulled
 * from a texture receiver and pushed in. The method then polls every 100 ms until calibrated,
 * copies marker positions into managed lists and releases the native objects. The geometric
 * methods load layouts into a native project, poll until complete and map result ids back to
 * layout cameras and projectors. The recalib variants take the matching initial result, and the
 * geometric ones first write it to files.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    /// <summary>
    /// Holds one wrapper and one handle for each native library for the lifetime of the instance.
    /// Every public Execute method is synchronous: it blocks the calling thread in polling loops
    /// until the native side reports the awaited status, and there is no timeout or cancellation
    /// path. An initial method's result is meant to be handed to the matching recalib method of the
    /// same kind (device or virtual, LED or plain).
    /// </summary>
    public class AutoCalibService
    {
        /// <summary>
        /// Wrapper for the auto-adjust library, through which every detection and calibration call
        /// goes with _autoAdjustHandle as its first argument. Dispose sets it to null, so any
        /// Execute method called after Dispose throws NullReferenceException on its first native
        /// call.
        /// </summary>
        private IIAAutoAdjustNative _autoAdjustNative = null;
        /// <summary>
        /// Handle returned by InitLibrary in the constructor. It is passed as the first argument of
        /// every _autoAdjustNative call and handed back to FinishLibrary in Dispose, which does not
        /// reset it to IntPtr.Zero.
        /// </summary>
        private IntPtr _autoAdjustHandle = IntPtr.Zero;
        /// <summary>
        /// Wrapper for the image provider library. Only the physical-device detection methods use
        /// it, to attach a detector to a camera's provider, start and stop live capture, and detach
        /// the detector again.
        /// </summary>
        private IIAImageProviderNative _imageProviderNative = null;
        /// <summary>
        /// Handle paired with _imageProviderNative; every AddOutput, StartLive, RemoveOutput and
        /// StopLive call passes it first.
        /// </summary>
        private IntPtr _imageProviderHandle = IntPtr.Zero;
        /// <summary>
        /// Wrapper for the Unity communication library. Only GetVideoFrame and RemoveLockAndRelease
        /// use it, so only the virtual-camera paths depend on it.
        /// </summary>
        private IIAUnityCommunicationNative _iIAUnityCommunicationNative = null;
        /// <summary>
        /// Handle from the Unity communication library's InitLibrary. The texture-receiver calls
        /// take the receiver pointer directly rather than this handle; Dispose still passes it to
        /// FinishLibrary.
        /// </summary>
        private IntPtr _iIAUnityCommunicationHandle = IntPtr.Zero;

        //EN: Main process workspace path
        //JP: Main process workspace path
        string baseWorkFolder = "";

        /// <summary>
        /// AutoCalibService
        /// EN Note: AutoCalibService class constructor
        /// JP Note: This is the AutoCalibService class constructor.
        /// </summary>
        public AutoCalibService()
        {
            // All three libraries are opened when the service is constructed, even if a caller
            // later uses only the virtual or only the physical paths. Each handle is kept next to
            // its wrapper so that Dispose can finish it.
            _autoAdjustNative = new IIAAutoAdjustNative();
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();

            _imageProviderNative = new IIAImageProviderNative();
            // The image provider handle is needed before any physical-device detection can attach
            // its detector to a camera.
            _imageProviderHandle = _imageProviderNative.InitLibrary();

            _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();
            // The communication handle is opened here and finished in Dispose; the virtual-camera
            // frame helpers call this wrapper.
            _iIAUnityCommunicationHandle = _iIAUnityCommunicationNative.InitLibrary();

        }

        /// <summary>
        /// Initialize
        /// EN Note: Initialization of the AutoCalibService class. No arguments.
        /// JP Note: This is a function to initialize the AutoCalibService class.
        /// </summary>
        public void Initialize()
        {
        }


        /// <summary>
        /// SetBaseWorkSpace
        /// EN Note: This is a function of saving main process workFolder.
        /// </summary>
        /// <param name="workspaceFolder"></param>
        public void SetBaseWorkSpace(string workspaceFolder)
        {
            // Stores the path as given, with no check. Every detection method appends \detectmark
            // to it and creates that folder on demand, so this must be called before any
            // ExecuteDetectMark method. Until then the field keeps its empty default and the
            // derived folder has no base.
            baseWorkFolder = workspaceFolder;
        }

        /// <summary>
        /// Execute DetectMark for Initial (Each device)
        /// EN Note: Run DM alone for initial device and acquire initial mark.
        /// JP Note: This is a function to initialize the AutoCalibService detectmark. (Initial)
        /// </summary>
        /// <param name="cameraObj"></param>
        public IIAInitialMarkInfo ExecuteDetectMarkInitialDevice(IIACamObject cameraObj)
        {
            // The result keeps the camera object so the recalib step can reach the same device
            // later through CamObject. Its mark list stays empty unless detection finishes with
            // STATUS_CALIBRATED.
            IIAInitialMarkInfo initialMarkInfo = new IIAInitialMarkInfo();
            initialMarkInfo.CamObject = cameraObj;

            int status;

            // The native init info carries a device id and a camera name into the detector's
            // SetParams. It is created before the device check and released at the end together
            // with the detector.
            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            // Aravis is tested first, so a camera object with both device fields set is treated as
            // Aravis. Aravis cameras pass id 0 with their camera name; Nikon cameras pass their
            // DeviceInfo.nID with their camera name.
            if (cameraObj.AravisCamDevice != null)
            {
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, cameraObj.AravisCamDevice.DeviceInfo.cameraName);
            }
            else if (cameraObj.NikonCamDevice != null)
            { 
                // The Nikon DeviceInfo access sits in an unsafe context, so the assembly must be
                // compiled with unsafe code allowed.
                unsafe
                {
                    _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, cameraObj.NikonCamDevice.DeviceInfo.nID, cameraObj.NikonCamDevice.DeviceInfo.cameraName);
                }
            }
            else
            {
                // A camera object with neither physical device returns null before any detector is
                // created. Callers must check for null before passing the result on to
                // ExecuteDetectMarkRecalibDevice.
                return null;
            }

            // The detector is created and initialized before SetParams configures it. After that
            // it is handed to the camera's image provider as an output, and released at the end of
            // the method.
            IntPtr detectMark = _autoAdjustNative.CreateDetectMark(_autoAdjustHandle);
            _autoAdjustNative.DetectMark_Initialize(_autoAdjustHandle, detectMark);

            // The output folder is the base work folder plus \detectmark. For example, a base of
            // D:\run gives D:\run\detectmark. All eight detection methods build this same folder.
            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            // DirectoryInfo.Create also creates any missing parent folders, so a base path that
            // does not exist yet still works on first use. When the folder already exists, the
            // method skips creation and keeps the existing contents.
            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            // SetParams binds the init info and the output folder to the detector. It runs before
            // the detector is attached to a provider and before live capture starts, so the
            // detector is configured before any frame reaches it.
            _autoAdjustNative.DetectMark_SetParams(_autoAdjustHandle, detectMark, initInfo, workFolderPath);

            // This repeats the device choice made above, again with Aravis first. A camera object
            // that reaches this point has at least one of the two devices, because the
            // neither-case already returned.
            if (cameraObj.AravisCamDevice != null)
            {
                // On physical devices, frames reach detection by registering the detector as an
                // output of the camera's image provider and then starting live capture with
                // argument 0.
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider, 0);
            }
            else if (cameraObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider, 0);
            }

            // With live capture running, the thread blocks for 3000 ms before detection is
            // started.
            System.Threading.Thread.Sleep(3000);

            // Initial detection starts without any reference frame; the recalib variant instead
            // starts with the frame pointer stored by this method.
            _autoAdjustNative.DetectMark_StartInitialDetectMark(_autoAdjustHandle, detectMark);

            // Polls the detector every 100 ms. The only way out of the loop is a status equal to
            // STATUS_CALIBRATED, so the call blocks until the native detector reports that status.
            while (true)
            { 
                status = _autoAdjustNative.DetectMark_GetDetectMarkStatus(_autoAdjustHandle, detectMark);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // Detection is stopped before its results are read and before the detector is detached
            // from the provider.
            _autoAdjustNative.DetectMark_StopDetectMark(_autoAdjustHandle, detectMark);

            unsafe
            {
                // status holds the value that ended the polling loop; results are copied only when
                // it equals STATUS_CALIBRATED.
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    // The initial image is stored in the result as a raw native pointer.
                    // ExecuteDetectMarkRecalibDevice later passes this pointer to
                    // DetectMark_StartRecalibDetectMark.
                    IntPtr imgPtr = _autoAdjustNative.DetectMark_GetInitialImage(_autoAdjustHandle, detectMark);
                    initialMarkInfo.IVideoFrame_Initial = imgPtr;

                    // The native marker count drives the loop, and a count of 0 leaves
                    // InitialMarkList empty. An empty mark list later makes the geometric recalib
                    // methods skip writing the pointMark init files.
                    int initialMarkerNum = _autoAdjustNative.DetectMark_GetInitialMarkerNum(_autoAdjustHandle, detectMark);

                    // Each marker is fetched by index into a newly created RmiaPosition2D through
                    // ref, then appended. The list order therefore matches the native index order
                    // 0 to n-1.
                    for (int i = 0; i < initialMarkerNum; i++)
                    {
                        RmiaPosition2D marker = new RmiaPosition2D();
                        _autoAdjustNative.DetectMark_GetInitialMarker(_autoAdjustHandle, detectMark, (uint)i, ref marker);

                        initialMarkInfo.InitialMarkList.Add(marker);
                    }
                }
            }

            // Teardown detaches the detector from the provider before stopping live capture and
            // before the detector is released. This way the provider is not left holding an output
            // that no longer exists.
            if (cameraObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider);
            }
            else if (cameraObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider);
            }

            // Both native objects created by this method are released here. The image pointer
            // already copied into the result is not released by this method.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMark(_autoAdjustHandle, detectMark);

            // The returned object carries the camera, the initial frame pointer and the markers.
            // All three are needed as input by the recalib detection method.
            return initialMarkInfo;

        }



        /// <summary>
        /// Execute DetectMark for Recalib (Each device)
        /// EN Note: Run DM alone in the output state of the recalib device and acquire the recalib mark. And pass initial mark and recalib mark for mark matching.
        /// JP Note: This is a function to initialize the AutoCalibService detectmark. (Recalib)
        /// </summary>
        /// <param name="initialMarkInfo"></param>
        public IIARecalibMarkInfo ExecuteDetectMarkRecalibDevice(IIAInitialMarkInfo initialMarkInfo)
        {
            // The recalib result reuses the camera from the initial result, so the same physical
            // device is opened again. initialMarkInfo must be non-null; the initial method returns
            // null for a camera with no device.
            IIARecalibMarkInfo recalibMarkInfo = new IIARecalibMarkInfo();
            recalibMarkInfo.CamObject = initialMarkInfo.CamObject;

            int status;

            // A fresh init info is built from the same camera fields as in the initial run, using
            // the same id rule: 0 for Aravis, nID for Nikon.
            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            // Device selection again tests Aravis before Nikon. The camera comes from the initial
            // result, so the same branch is taken as in the initial run.
            if (initialMarkInfo.CamObject.AravisCamDevice != null)
            {
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, initialMarkInfo.CamObject.AravisCamDevice.DeviceInfo.cameraName);
            }
            else if (initialMarkInfo.CamObject.NikonCamDevice != null)
            {
                unsafe
                {
                    _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, initialMarkInfo.CamObject.NikonCamDevice.DeviceInfo.nID, initialMarkInfo.CamObject.NikonCamDevice.DeviceInfo.cameraName);
                }
            }
            else
            {
                // Returns null when the stored camera object has neither device; no detector is
                // created on this path.
                return null;
            }

            // A new detector instance is used for the recalib run; nothing is shared with the
            // detector from the initial run, which was already released.
            IntPtr detectMark = _autoAdjustNative.CreateDetectMark(_autoAdjustHandle);
            _autoAdjustNative.DetectMark_Initialize(_autoAdjustHandle, detectMark);

            // Writes into the same \detectmark folder as the initial run, under the current base
            // work folder.
            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            _autoAdjustNative.DetectMark_SetParams(_autoAdjustHandle, detectMark, initInfo, workFolderPath);

            // The detector is attached and live capture started exactly as in the initial method.
            if (initialMarkInfo.CamObject.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, initialMarkInfo.CamObject.AravisCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, initialMarkInfo.CamObject.AravisCamDevice.IImageProvider, 0);
            }
            else if (initialMarkInfo.CamObject.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, initialMarkInfo.CamObject.NikonCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, initialMarkInfo.CamObject.NikonCamDevice.IImageProvider, 0);
            }

            // The same 3000 ms pause with live capture running happens before detection starts.
            System.Threading.Thread.Sleep(3000);

            // Recalib detection starts with the frame pointer captured by the initial run, which
            // ties this run to that earlier result.
            _autoAdjustNative.DetectMark_StartRecalibDetectMark(_autoAdjustHandle, detectMark, initialMarkInfo.IVideoFrame_Initial);

            // Same polling rule: 100 ms between checks, and the only exit is STATUS_CALIBRATED.
            while (true)
            {
                status = _autoAdjustNative.DetectMark_GetDetectMarkStatus(_autoAdjustHandle, detectMark);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // Detection is stopped before both mark sets are read back.
            _autoAdjustNative.DetectMark_StopDetectMark(_autoAdjustHandle, detectMark);

            unsafe
            {
                // Both the initial and the recalib image and mark sets are read only when the loop
                // ended on STATUS_CALIBRATED.
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    // The initial image and markers are read again from this detector rather than
                    // copied from initialMarkInfo, so the returned object holds this run's view of
                    // both.
                    IntPtr imgPtr = _autoAdjustNative.DetectMark_GetInitialImage(_autoAdjustHandle, detectMark);
                    recalibMarkInfo.IVideoFrame_Initial = imgPtr;

                    int initialMarkerNum = _autoAdjustNative.DetectMark_GetInitialMarkerNum(_autoAdjustHandle, detectMark);

                    // The uint index is compared with the int count. C# compares such a pair as
                    // long values, so a count of 0 or below gives no iterations.
                    for (uint i = 0; i < initialMarkerNum; i++)
                    {
                        RmiaPosition2D marker = new RmiaPosition2D();
                        _autoAdjustNative.DetectMark_GetInitialMarker(_autoAdjustHandle, detectMark, i, ref marker);

                        recalibMarkInfo.InitialMarkList.Add(marker);
                    }

                    // The imgPtr variable is reused for the recalib frame after the initial frame
                    // has been stored in the result.
                    imgPtr = _autoAdjustNative.DetectMark_GetRecalibImage(_autoAdjustHandle, detectMark);
                    recalibMarkInfo.IVideoFrame_Recalib = imgPtr;

                    // initialMarkerNum is reused to hold the recalib marker count. The two lists
                    // are filled from separate native counts and can differ in length.
                    initialMarkerNum = _autoAdjustNative.DetectMark_GetRecalibMarkerNum(_autoAdjustHandle, detectMark);
                    for (uint i = 0; i < initialMarkerNum; i++)
                    {
                        RmiaPosition2D marker = new RmiaPosition2D();
                        _autoAdjustNative.DetectMark_GetRecalibMarker(_autoAdjustHandle, detectMark, i, ref marker);

                        recalibMarkInfo.RecalibMarkList.Add(marker);
                    }
                }
            }

            // Teardown follows the same order as in the initial method: remove the output, stop
            // live capture, then release.
            if (initialMarkInfo.CamObject.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, initialMarkInfo.CamObject.AravisCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, initialMarkInfo.CamObject.AravisCamDevice.IImageProvider);
            }
            else if (initialMarkInfo.CamObject.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, initialMarkInfo.CamObject.NikonCamDevice.IImageProvider, detectMark);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, initialMarkInfo.CamObject.NikonCamDevice.IImageProvider);
            }

            // The init info and the detector for this run are released; the two frame pointers
            // stay in the returned object.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMark(_autoAdjustHandle, detectMark);

            return recalibMarkInfo;


        }

        /// <summary>
        /// Execute DetectMarkLed for Initial (Each Device)
        /// EN Note: Multiple-point synchronous light emission measurement use when led stack mode.
        /// JP Note: This is a function to initialize the AutoCalibService detectmarkLed. (Initial)
        /// </summary>
        /// <param name="cameraObj"></param>
        /// <param name="ledHubObj"></param>
        public IIAInitialLedMarkInfo ExecuteDetectMarkLedInitialDevice(IIACamObject cameraObj, IIALedHubObject ledHubObj)
        {
            // The result keeps both the camera and the LED hub, so the LED recalib method can
            // rebuild the same setup from this result alone.
            IIAInitialLedMarkInfo initialLedMarkInfo = new IIAInitialLedMarkInfo();
            initialLedMarkInfo.CamObject = cameraObj;
            initialLedMarkInfo.LedHubObject = ledHubObj;

            int status;

            // The init info is built with the same device rules as in the non-LED path: Aravis
            // with id 0, Nikon with nID.
            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            if (cameraObj.AravisCamDevice != null)
            {
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, cameraObj.AravisCamDevice.DeviceInfo.cameraName);
            }
            else if (cameraObj.NikonCamDevice != null)
            {
                unsafe
                {
                    _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, cameraObj.NikonCamDevice.DeviceInfo.nID, cameraObj.NikonCamDevice.DeviceInfo.cameraName);
                }
            }
            else
            {
                // A camera object with neither device returns null before the LED detector is
                // created.
                return null;
            }

            // The LED detector is a separate native type with its own Initialize, SetParams,
            // start, status, stop and release calls. It shares only the init info form with the
            // non-LED path.
            IntPtr detectMarkLed = _autoAdjustNative.CreateDetectMarkLed(_autoAdjustHandle);
            _autoAdjustNative.DetectMarkLed_Initialize(_autoAdjustHandle, detectMarkLed);

            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            // Unlike the non-LED path, SetParams also receives the hub's ILedHub, so
            // ledHubObj.LedHubDevice must be set for physical LED detection.
            _autoAdjustNative.DetectMarkLed_SetParams(_autoAdjustHandle, detectMarkLed, initInfo, ledHubObj.LedHubDevice.ILedHub, workFolderPath);

            // The LED detector is attached to the camera's image provider in the same way as the
            // plain detector.
            if (cameraObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider, 0);
            }
            else if (cameraObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider, 0);
            }

            // Detection starts right after live capture; this path has no 3000 ms pause.
            _autoAdjustNative.DetectMarkLed_StartInitialDetectMarkLed(_autoAdjustHandle, detectMarkLed);

            // The LED status is polled every 100 ms and compared with the same
            // RMIADMSTATUS.STATUS_CALIBRATED value as the plain detector, with no timeout.
            while (true)
            {
                status = _autoAdjustNative.DetectMarkLed_GetDetectMarkLedStatus(_autoAdjustHandle, detectMarkLed);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The LED detector is stopped before its marks are read and before it is detached.
            _autoAdjustNative.DetectMarkLed_StopDetectMarkLed(_autoAdjustHandle, detectMarkLed);

            unsafe
            {
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {

                    // Only the initial LED mark list is filled; this path stores no frame pointer.
                    int InitialLedMarkerNum = _autoAdjustNative.DetectMarkLed_GetInitialLedMarkerNum(_autoAdjustHandle, detectMarkLed);
                    // The uint index is compared with the int count, so a count of 0 or below
                    // reads nothing. Marks keep their native index order.
                    for (uint i = 0; i < InitialLedMarkerNum; i++)
                    {
                        RmiaLedMark ledMarker = new RmiaLedMark();
                        _autoAdjustNative.DetectMarkLed_GetInitialLedMarker(_autoAdjustHandle, detectMarkLed, i, ref ledMarker);
                        initialLedMarkInfo.InitialLedMarkList.Add(ledMarker);
                    }

                }
            }

            // The LED detector is detached and live capture stopped before the native objects are
            // released.
            if (cameraObj.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, cameraObj.AravisCamDevice.IImageProvider);
            }
            else if (cameraObj.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, cameraObj.NikonCamDevice.IImageProvider);
            }

            // The init info and the LED detector are released; the copied RmiaLedMark values stay
            // in the result.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMarkLed(_autoAdjustHandle, detectMarkLed);

            return initialLedMarkInfo;

        }

        /// <summary>
        /// Execute DetectMarkLed for Recalib (Each device)
        /// EN Note: Multiple-point synchronous light emission measurement use when led stack mode.
        /// JP Note: This is a function to initialize the AutoCalibService detectmarkLed. (Recalib)
        /// </summary>
        /// <param name="initialLedMarkInfo"></param>
        public IIARecalibLedMarkInfo ExecuteDetectMarkLedRecalibDevice(IIAInitialLedMarkInfo initialLedMarkInfo)
        {
            // Both the camera and the LED hub are taken from the initial LED result, so this run
            // addresses the same devices.
            IIARecalibLedMarkInfo recalibLedMarkInfo = new IIARecalibLedMarkInfo();
            recalibLedMarkInfo.CamObject = initialLedMarkInfo.CamObject;
            recalibLedMarkInfo.LedHubObject = initialLedMarkInfo.LedHubObject;

            int status;

            // A new init info is built from the stored camera with the same Aravis-first rule.
            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            if (initialLedMarkInfo.CamObject.AravisCamDevice != null)
            {
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, initialLedMarkInfo.CamObject.AravisCamDevice.DeviceInfo.cameraName);
            }
            else if (initialLedMarkInfo.CamObject.NikonCamDevice != null)
            {
                unsafe
                {
                    _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, initialLedMarkInfo.CamObject.NikonCamDevice.DeviceInfo.nID, initialLedMarkInfo.CamObject.NikonCamDevice.DeviceInfo.cameraName);
                }
            }
            else
            {
                // Returns null when the stored camera has neither device.
                return null;
            }

            // A fresh LED detector is created and initialized for the recalib run.
            IntPtr detectMarkLed = _autoAdjustNative.CreateDetectMarkLed(_autoAdjustHandle);
            _autoAdjustNative.DetectMarkLed_Initialize(_autoAdjustHandle, detectMarkLed);

            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            // The LED hub handle passed to SetParams comes from the initial result's hub object.
            _autoAdjustNative.DetectMarkLed_SetParams(_autoAdjustHandle, detectMarkLed, initInfo, initialLedMarkInfo.LedHubObject.LedHubDevice.ILedHub, workFolderPath);

            // The detector is attached to the same camera's provider and live capture is started.
            if (initialLedMarkInfo.CamObject.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, initialLedMarkInfo.CamObject.AravisCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, initialLedMarkInfo.CamObject.AravisCamDevice.IImageProvider, 0);
            }
            else if (initialLedMarkInfo.CamObject.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, initialLedMarkInfo.CamObject.NikonCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, initialLedMarkInfo.CamObject.NikonCamDevice.IImageProvider, 0);
            }

            // ToArray copies the initial LED marks into a new array, and the count is passed as
            // uint. An empty list sends a zero-length array with count 0.
            _autoAdjustNative.DetectMarkLed_StartRecalibDetectMarkLed(_autoAdjustHandle, detectMarkLed, initialLedMarkInfo.InitialLedMarkList.ToArray(), (uint)initialLedMarkInfo.InitialLedMarkList.Count);

            // Polls every 100 ms until the LED detector reports STATUS_CALIBRATED.
            while (true)
            {
                status = _autoAdjustNative.DetectMarkLed_GetDetectMarkLedStatus(_autoAdjustHandle, detectMarkLed);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The LED detector is stopped before its two mark lists are read.
            _autoAdjustNative.DetectMarkLed_StopDetectMarkLed(_autoAdjustHandle, detectMarkLed);

            unsafe
            {
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {

                    // The initial LED marks are read back from this detector into the recalib
                    // result, not copied from the input.
                    int InitialLedMarkerNum = _autoAdjustNative.DetectMarkLed_GetInitialLedMarkerNum(_autoAdjustHandle, detectMarkLed);
                    for (uint i = 0; i < InitialLedMarkerNum; i++)
                    {
                        RmiaLedMark ledMarker = new RmiaLedMark();
                        _autoAdjustNative.DetectMarkLed_GetInitialLedMarker(_autoAdjustHandle, detectMarkLed, i, ref ledMarker);
                        recalibLedMarkInfo.InitialLedMarkList.Add(ledMarker);
                    }

                    // The recalib LED marks have their own native count, separate from the initial
                    // count.
                    int RecalibLedMarkerNum = _autoAdjustNative.DetectMarkLed_GetRecalibLedMarkerNum(_autoAdjustHandle, detectMarkLed);
                    for (uint i = 0; i < RecalibLedMarkerNum; i++)
                    {
                        RmiaLedMark ledMarker = new RmiaLedMark();
                        _autoAdjustNative.DetectMarkLed_GetRecalibLedMarker(_autoAdjustHandle, detectMarkLed, i, ref ledMarker);
                        recalibLedMarkInfo.RecalibLedMarkList.Add(ledMarker);
                    }

                }
            }

            // The detector is detached and live capture stopped in the same order as in the other
            // device methods.
            if (initialLedMarkInfo.CamObject.AravisCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, initialLedMarkInfo.CamObject.AravisCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, initialLedMarkInfo.CamObject.AravisCamDevice.IImageProvider);
            }
            else if (initialLedMarkInfo.CamObject.NikonCamDevice != null)
            {
                _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, initialLedMarkInfo.CamObject.NikonCamDevice.IImageProvider, detectMarkLed);
                _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, initialLedMarkInfo.CamObject.NikonCamDevice.IImageProvider);
            }

            // Both native objects of this run are released before the result is returned.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMarkLed(_autoAdjustHandle, detectMarkLed);

            return recalibLedMarkInfo;


        }


        /// <summary>
        /// Execute DetectMark for Initial (Virtual Device)
        /// EN Note: Run DM alone for initial device and acquire initial mark.
        /// JP Note: This is a function to initialize the AutoCalibService detectmark. (Initial)
        /// </summary>
        /// <param name="cameraObj"></param>
        public IIAInitialMarkInfo ExecuteDetectMarkInitialVirtual(IIACamObject cameraObj)
        {
            // The result has the same shape as in the device path, but the frames come from the
            // virtual camera's texture receiver.
            IIAInitialMarkInfo initialMarkInfo = new IIAInitialMarkInfo();
            initialMarkInfo.CamObject = cameraObj;

            // iVideoFrame holds at most one borrowed frame at a time. It is reset to IntPtr.Zero
            // after each release so a released pointer is not reused.
            IntPtr iVideoFrame = IntPtr.Zero;
            int status = 0;

            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            // A virtual camera is recognised only by CamVirtual being non-null; the physical
            // device fields are not read on this path.
            if (cameraObj.CamVirtual != null)
            {
                // For virtual init info the id is 0 and the camera name is an empty string.
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, "");
            }
            else
            {
                // Returns null when CamVirtual is missing; no image-only detector is created.
                return null;
            }

            // An image-only detector is used. It is not attached to any image provider and instead
            // receives frames pushed through SendCaptureImage.
            IntPtr detectMarkOnlyImages = _autoAdjustNative.CreateDetectMarkOnlyImages(_autoAdjustHandle);
            _autoAdjustNative.DetectMarkOnlyImages_Initialize(_autoAdjustHandle, detectMarkOnlyImages);

            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            // The image-only detector gets the same init info and \detectmark folder as the device
            // detectors.
            _autoAdjustNative.DetectMarkOnlyImages_SetParams(_autoAdjustHandle, detectMarkOnlyImages, initInfo, workFolderPath);

            // Detection is started before the frame is sent, so the detector is already running
            // when the capture arrives.
            _autoAdjustNative.DetectMark_StartInitialDetectMark(_autoAdjustHandle, detectMarkOnlyImages);

            //EN Set the captured image as a dummy.
            //JP ダミーのカメラでキャプチャイメージをセットする。
            iVideoFrame = GetVideoFrame(cameraObj.CamVirtual.TextureReceiver);
            // Exactly one frame, tagged with STANDARD mode, is sent for virtual mark detection.
            _autoAdjustNative.DetectMarkOnlyImages_SendCaptureImage(_autoAdjustHandle, detectMarkOnlyImages, (uint)rmiaAutoAdjustBase.RMIADMMODE.STANDARD, iVideoFrame);
            // The frame borrowed from the receiver is handed back as soon as SendCaptureImage
            // returns. The local pointer is then zeroed so it is not used again.
            RemoveLockAndRelease(cameraObj.CamVirtual.TextureReceiver, iVideoFrame);
            iVideoFrame = IntPtr.Zero;

            // Polls the image-only detector every 100 ms with no timeout until it reports
            // STATUS_CALIBRATED.
            while (true)
            {
                status = _autoAdjustNative.DetectMarkOnlyImages_GetDetectMarkStatus(_autoAdjustHandle, detectMarkOnlyImages);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The image-only detector is stopped before results are read.
            _autoAdjustNative.DetectMarkOnlyImages_StopDetectMark(_autoAdjustHandle, detectMarkOnlyImages);

            unsafe
            {
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    // The initial image pointer is stored for ExecuteDetectMarkRecalibVirtual,
                    // which passes it to StartRecalibDetectMark.
                    IntPtr imgPtr = _autoAdjustNative.DetectMarkOnlyImages_GetInitialImage(_autoAdjustHandle, detectMarkOnlyImages);
                    initialMarkInfo.IVideoFrame_Initial = imgPtr;

                    int initialMarkerNum = _autoAdjustNative.DetectMarkOnlyImages_GetInitialMarkerNum(_autoAdjustHandle, detectMarkOnlyImages);

                    // The uint index is compared with the int count, so no markers are read for a
                    // count of 0 or below.
                    for (uint i = 0; i < initialMarkerNum; i++)
                    {
                        RmiaPosition2D marker = new RmiaPosition2D();
                        _autoAdjustNative.DetectMarkOnlyImages_GetInitialMarker(_autoAdjustHandle, detectMarkOnlyImages, i, ref marker);
                        initialMarkInfo.InitialMarkList.Add(marker);
                    }
                }
            }

            // Only the init info and the image-only detector need releasing. No provider is
            // attached, and the receiver frame was already returned.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMarkOnlyImages(_autoAdjustHandle, detectMarkOnlyImages);

            return initialMarkInfo;

        }



        /// <summary>
        /// Execute DetectMark for Recalib (Virtual Device)
        /// EN Note: Run DM alone in the output state of the recalib device and acquire the recalib mark. And pass initial mark and recalib mark for mark matching.
        /// JP Note: This is a function to initialize the AutoCalibService detectmark. (Recalib)
        /// </summary>
        /// <param name="initialMarkInfo"></param>
        public IIARecalibMarkInfo ExecuteDetectMarkRecalibVirtual(IIAInitialMarkInfo initialMarkInfo)
        {
            // The camera is taken from the initial result, so the same virtual camera and texture
            // receiver are used.
            IIARecalibMarkInfo recalibMarkInfo = new IIARecalibMarkInfo();
            recalibMarkInfo.CamObject = initialMarkInfo.CamObject;

            IntPtr iVideoFrame = IntPtr.Zero;
            int status = 0;

            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            // The check runs on the camera copied into recalibMarkInfo, which is the initial
            // result's camera; null is returned when it is not virtual.
            if (recalibMarkInfo.CamObject.CamVirtual != null)
            {
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, "");
            }
            else
            {
                return null;
            }

            // A new image-only detector is created and initialized for the recalib run.
            IntPtr detectMarkOnlyImages = _autoAdjustNative.CreateDetectMarkOnlyImages(_autoAdjustHandle);
            _autoAdjustNative.DetectMarkOnlyImages_Initialize(_autoAdjustHandle, detectMarkOnlyImages);

            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            _autoAdjustNative.DetectMarkOnlyImages_SetParams(_autoAdjustHandle, detectMarkOnlyImages, initInfo, workFolderPath);

            // Recalib detection is started with the initial frame pointer before the new frame is
            // sent.
            _autoAdjustNative.DetectMarkOnlyImages_StartRecalibDetectMark(_autoAdjustHandle, detectMarkOnlyImages, initialMarkInfo.IVideoFrame_Initial);

            //EN Set the captured image as a dummy.
            //JP ダミーのカメラでキャプチャイメージをセットする。
            iVideoFrame = GetVideoFrame(recalibMarkInfo.CamObject.CamVirtual.TextureReceiver);
            // One STANDARD frame from the same receiver is pushed as the recalib capture.
            _autoAdjustNative.DetectMarkOnlyImages_SendCaptureImage(_autoAdjustHandle, detectMarkOnlyImages, (uint)rmiaAutoAdjustBase.RMIADMMODE.STANDARD, iVideoFrame);
            // The borrowed frame is returned to its receiver straight after sending, and the local
            // pointer is cleared.
            RemoveLockAndRelease(recalibMarkInfo.CamObject.CamVirtual.TextureReceiver, iVideoFrame);
            iVideoFrame = IntPtr.Zero;

            // Polls every 100 ms until STATUS_CALIBRATED, with no timeout.
            while (true)
            {
                status = _autoAdjustNative.DetectMarkOnlyImages_GetDetectMarkStatus(_autoAdjustHandle, detectMarkOnlyImages);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            _autoAdjustNative.DetectMarkOnlyImages_StopDetectMark(_autoAdjustHandle, detectMarkOnlyImages);

            unsafe
            {
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    // The initial image and markers are read from this detector into the recalib
                    // result.
                    IntPtr imgPtr = _autoAdjustNative.DetectMarkOnlyImages_GetInitialImage(_autoAdjustHandle, detectMarkOnlyImages);
                    recalibMarkInfo.IVideoFrame_Initial = imgPtr;

                    int initialMarkerNum = _autoAdjustNative.DetectMarkOnlyImages_GetInitialMarkerNum(_autoAdjustHandle, detectMarkOnlyImages);

                    for (uint i = 0; i < initialMarkerNum; i++)
                    {
                        RmiaPosition2D marker = new RmiaPosition2D();
                        _autoAdjustNative.DetectMarkOnlyImages_GetInitialMarker(_autoAdjustHandle, detectMarkOnlyImages, i, ref marker);

                        recalibMarkInfo.InitialMarkList.Add(marker);
                    }

                    // The recalib image pointer is stored separately from the initial one.
                    imgPtr = _autoAdjustNative.DetectMarkOnlyImages_GetRecalibImage(_autoAdjustHandle, detectMarkOnlyImages);
                    recalibMarkInfo.IVideoFrame_Recalib = imgPtr;

                    // initialMarkerNum is reused for the recalib count; the recalib list follows
                    // its own count.
                    initialMarkerNum = _autoAdjustNative.DetectMarkOnlyImages_GetRecalibMarkerNum(_autoAdjustHandle, detectMarkOnlyImages);
                    for (uint i = 0; i < initialMarkerNum; i++)
                    {
                        RmiaPosition2D marker = new RmiaPosition2D();
                        _autoAdjustNative.DetectMarkOnlyImages_GetRecalibMarker(_autoAdjustHandle, detectMarkOnlyImages, i, ref marker);

                        recalibMarkInfo.RecalibMarkList.Add(marker);
                    }
                }
            }

            // The init info and the image-only detector are released; both frame pointers stay in
            // the result.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMarkOnlyImages(_autoAdjustHandle, detectMarkOnlyImages);

            return recalibMarkInfo;


        }

        /// <summary>
        /// Execute DetectMarkLed for Initial (Virtual Device)
        /// EN Note: Multiple-point synchronous light emission measurement use when led stack mode.
        /// JP Note: This is a function to initialize the AutoCalibService detectmarkLed. (Initial)
        /// </summary>
        /// <param name="cameraObj"></param>
        /// <param name="ledHubObj"></param>
        public IIAInitialLedMarkInfo ExecuteDetectMarkLedInitialVirtual(IIACamObject cameraObj, IIALedHubObject ledHubObj)
        {
            // The result keeps the camera and the LED hub for the virtual LED recalib method.
            IIAInitialLedMarkInfo initialLedMarkInfo = new IIAInitialLedMarkInfo();
            initialLedMarkInfo.CamObject = cameraObj;
            initialLedMarkInfo.LedHubObject = ledHubObj;

            IntPtr iVideoFrame = IntPtr.Zero;
            int status = 0;

            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            if (cameraObj.CamVirtual != null)
            {
                // Virtual init info uses id 0 and an empty name, the same as the non-LED virtual
                // path.
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, "");
            }
            else
            {
                return null;
            }

            // This is the image-only variant of the LED detector; frames are pushed in with a mode
            // and a pin index.
            IntPtr detectMarkLedOnlyImages = _autoAdjustNative.CreateDetectMarkLedOnlyImages(_autoAdjustHandle);
            _autoAdjustNative.DetectMarkLedOnlyImages_Initialize(_autoAdjustHandle, detectMarkLedOnlyImages);

            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            // SetParams takes no LED hub handle here. The hub enters this path only through
            // LedPinNum, which sets how many measure frames are sent.
            _autoAdjustNative.DetectMarkLedOnlyImages_SetParams(_autoAdjustHandle, detectMarkLedOnlyImages, initInfo, workFolderPath);

            // LED detection is started before any frame is sent.
            _autoAdjustNative.DetectMarkLedOnlyImages_StartInitialDetectMarkLed(_autoAdjustHandle, detectMarkLedOnlyImages);

            //EN Set the captured image as a dummy.
            //JP ダミーのカメラでキャプチャイメージをセットする。

            iVideoFrame = GetVideoFrame(cameraObj.CamVirtual.TextureReceiver);
            // First a BACKGROUND frame is sent, tagged with index -1. One MEASURE frame per LED
            // pin follows in the loop below.
            _autoAdjustNative.DetectMarkLedOnlyImages_SendCaptureImage(_autoAdjustHandle, detectMarkLedOnlyImages, (uint)rmiaAutoAdjustBase.RMIADMMODE.BACKGROUND, -1, iVideoFrame);
            // The background frame is returned to the receiver before the first measure frame is
            // captured.
            RemoveLockAndRelease(cameraObj.CamVirtual.TextureReceiver, iVideoFrame);
            iVideoFrame = IntPtr.Zero;

            // Pin indices run from 0 to LedPinNum-1. For example, LedPinNum 3 sends MEASURE frames
            // 0, 1 and 2, so four frames are captured in all counting the background frame.
            // LedPinNum 0 sends only the background frame.
            for (int i = 0; i < ledHubObj.LedHubVirtual.LedPinNum; i++)
            {
                // Each pass calls GetVideoFrame again, which clears the receiver and waits for a
                // new frame, so each pin gets its own capture.
                iVideoFrame = GetVideoFrame(cameraObj.CamVirtual.TextureReceiver);
                _autoAdjustNative.DetectMarkLedOnlyImages_SendCaptureImage(_autoAdjustHandle, detectMarkLedOnlyImages, (uint)rmiaAutoAdjustBase.RMIADMMODE.MEASURE, i, iVideoFrame);
                RemoveLockAndRelease(cameraObj.CamVirtual.TextureReceiver, iVideoFrame);
                iVideoFrame = IntPtr.Zero;
            }

            // After all frames are sent, the LED status is polled every 100 ms until
            // STATUS_CALIBRATED.
            while (true)
            {
                status = _autoAdjustNative.DetectMarkLedOnlyImages_GetDetectMarkLedStatus(_autoAdjustHandle, detectMarkLedOnlyImages);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The detector is stopped before its marks are read.
            _autoAdjustNative.DetectMarkLedOnlyImages_StopDetectMarkLed(_autoAdjustHandle, detectMarkLedOnlyImages);

            unsafe
            {
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {

                    // Only initial LED marks are read; the count comes from the image-only LED
                    // detector.
                    int InitialLedMarkerNum = _autoAdjustNative.DetectMarkLedOnlyImages_GetInitialLedMarkerNum(_autoAdjustHandle, detectMarkLedOnlyImages);
                    for (uint i = 0; i < InitialLedMarkerNum; i++)
                    {
                        RmiaLedMark ledMarker = new RmiaLedMark();
                        _autoAdjustNative.DetectMarkLedOnlyImages_GetInitialLedMarker(_autoAdjustHandle, detectMarkLedOnlyImages, i, ref ledMarker);
                        initialLedMarkInfo.InitialLedMarkList.Add(ledMarker);
                    }
                }
            }

            // The init info and the image-only LED detector are released.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMarkLedOnlyImages(_autoAdjustHandle, detectMarkLedOnlyImages);

            return initialLedMarkInfo;

        }

        /// <summary>
        /// Execute DetectMarkLed for Recalib (Virtual Device)
        /// EN Note: Multiple-point synchronous light emission measurement use when led stack mode.
        /// JP Note: This is a function to initialize the AutoCalibService detectmarkLed. (Recalib)
        /// </summary>
        /// <param name="initialLedMarkInfo"></param>
        public IIARecalibLedMarkInfo ExecuteDetectMarkLedRecalibVirtual(IIAInitialLedMarkInfo initialLedMarkInfo)
        {
            // The camera and the hub come from the initial LED result; the hub's LedPinNum sets
            // the frame count below.
            IIARecalibLedMarkInfo recalibLedMarkInfo = new IIARecalibLedMarkInfo();
            recalibLedMarkInfo.CamObject = initialLedMarkInfo.CamObject;
            recalibLedMarkInfo.LedHubObject = initialLedMarkInfo.LedHubObject;

            IntPtr iVideoFrame = IntPtr.Zero;
            int status = 0;

            IntPtr initInfo = _autoAdjustNative.CreateRmiaDMInitInfo(_autoAdjustHandle);
            if (initialLedMarkInfo.CamObject.CamVirtual != null)
            {
                // Virtual init info again uses id 0 and an empty name.
                _autoAdjustNative.RmiaDMInitInfo_Initialize(_autoAdjustHandle, initInfo, 0, "");
            }
            else
            {
                return null;
            }

            // A fresh image-only LED detector is created for the recalib run.
            IntPtr detectMarkLedOnlyImages = _autoAdjustNative.CreateDetectMarkLedOnlyImages(_autoAdjustHandle);
            _autoAdjustNative.DetectMarkLedOnlyImages_Initialize(_autoAdjustHandle, detectMarkLedOnlyImages);

            string workFolderPath = this.baseWorkFolder + "\\detectmark";

            if (System.IO.Directory.Exists(workFolderPath) == false)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(workFolderPath);
                di.Create();
            }
            _autoAdjustNative.DetectMarkLedOnlyImages_SetParams(_autoAdjustHandle, detectMarkLedOnlyImages, initInfo, workFolderPath);

            // Recalib starts with a copied array of the initial LED marks and its count as uint,
            // before any frame is sent.
            _autoAdjustNative.DetectMarkLedOnlyImages_StartRecalibDetectMarkLed(_autoAdjustHandle, detectMarkLedOnlyImages, initialLedMarkInfo.InitialLedMarkList.ToArray(), (uint)initialLedMarkInfo.InitialLedMarkList.Count);

            //EN Set the captured image as a dummy.
            //JP ダミーのカメラでキャプチャイメージをセットする。

            iVideoFrame = GetVideoFrame(initialLedMarkInfo.CamObject.CamVirtual.TextureReceiver);
            // The same BACKGROUND frame with index -1 leads the frame sequence, as in the initial
            // run.
            _autoAdjustNative.DetectMarkLedOnlyImages_SendCaptureImage(_autoAdjustHandle, detectMarkLedOnlyImages, (uint)rmiaAutoAdjustBase.RMIADMMODE.BACKGROUND, -1, iVideoFrame);
            RemoveLockAndRelease(initialLedMarkInfo.CamObject.CamVirtual.TextureReceiver, iVideoFrame);
            iVideoFrame = IntPtr.Zero;

            // One MEASURE frame is sent per pin of the stored hub, tagged with indices 0 to
            // LedPinNum-1.
            for (int i = 0; i < initialLedMarkInfo.LedHubObject.LedHubVirtual.LedPinNum; i++)
            {
                iVideoFrame = GetVideoFrame(initialLedMarkInfo.CamObject.CamVirtual.TextureReceiver);
                _autoAdjustNative.DetectMarkLedOnlyImages_SendCaptureImage(_autoAdjustHandle, detectMarkLedOnlyImages, (uint)rmiaAutoAdjustBase.RMIADMMODE.MEASURE, i, iVideoFrame);
                RemoveLockAndRelease(initialLedMarkInfo.CamObject.CamVirtual.TextureReceiver, iVideoFrame);
                iVideoFrame = IntPtr.Zero;
            }

            // Polls every 100 ms with no timeout until STATUS_CALIBRATED.
            while (true)
            {
                status = _autoAdjustNative.DetectMarkLedOnlyImages_GetDetectMarkLedStatus(_autoAdjustHandle, detectMarkLedOnlyImages);
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The detector is stopped before both LED mark lists are read.
            _autoAdjustNative.DetectMarkLedOnlyImages_StopDetectMarkLed(_autoAdjustHandle, detectMarkLedOnlyImages);

            unsafe
            {
                if (status == (int)rmiaAutoAdjustBase.RMIADMSTATUS.STATUS_CALIBRATED)
                {

                    // The initial LED marks are read back from this detector.
                    int InitialLedMarkerNum = _autoAdjustNative.DetectMarkLedOnlyImages_GetInitialLedMarkerNum(_autoAdjustHandle, detectMarkLedOnlyImages);
                    for (uint i = 0; i < InitialLedMarkerNum; i++)
                    {
                        RmiaLedMark ledMarker = new RmiaLedMark();
                        _autoAdjustNative.DetectMarkLedOnlyImages_GetInitialLedMarker(_autoAdjustHandle, detectMarkLedOnlyImages, i, ref ledMarker);
                        recalibLedMarkInfo.InitialLedMarkList.Add(ledMarker);
                    }

                    // The recalib LED marks use their own native count.
                    int RecalibLedMarkerNum = _autoAdjustNative.DetectMarkLedOnlyImages_GetRecalibLedMarkerNum(_autoAdjustHandle, detectMarkLedOnlyImages);
                    for (uint i = 0; i < RecalibLedMarkerNum; i++)
                    {
                        RmiaLedMark ledMarker = new RmiaLedMark();
                        _autoAdjustNative.DetectMarkLedOnlyImages_GetRecalibLedMarker(_autoAdjustHandle, detectMarkLedOnlyImages, i, ref ledMarker);
                        recalibLedMarkInfo.RecalibLedMarkList.Add(ledMarker);
                    }

                }
            }

            // Both native objects are released; the copied marks stay in the result.
            _autoAdjustNative.ReleaseRmiaDMInitInfo(_autoAdjustHandle, initInfo);
            _autoAdjustNative.ReleaseDetectMarkLedOnlyImages(_autoAdjustHandle, detectMarkLedOnlyImages);

            return recalibLedMarkInfo;


        }


        /// <summary>
        /// Execute GeometoricAutoCalib for Initial Device
        /// EN Note : Pass the output mark information and project information and start autocalibration.
        /// JP Note: Geometric autocorrection execution.
        /// </summary>
        /// <param name="workFolderPath"></param>
        /// <param name="geoIniFileName"></param>
        /// <param name="autoScreenProject"></param>
        public IIAGeoAutoCalibInfo ExecuteGeoAutoCalibInitialDevice(string workFolderPath, string geoIniFileName, IIAAutoScreenProject autoScreenProject)
        {
            // Only cHNum, pHNum and pStack are used by the id arithmetic below; proj_ and cam_ are
            // recomputed for every result entry.
            int pVNum, pHNum, pStack;
            int cVNum, cHNum;
            pVNum = pHNum = pStack = 0;
            cVNum = cHNum = 0;
            int proj_ver, proj_hor, proj_stack, cam_y, cam_x;
            proj_ver = proj_hor = proj_stack = cam_y = cam_x = 0;

            // Filled by ref from the native result; its n_camera and n_projector bound the two
            // loops that build the lists.
            RmiaACBasicInfo acBasicInfo = new RmiaACBasicInfo();
            // A new AutoScreenProjectService builds the native layout and cursor objects from the
            // managed project for this run.
            AutoScreenProjectService autoScreenProjectService = new AutoScreenProjectService();
            IIAGeoAutoCalibInfo retAutoCalibInfo = new IIAGeoAutoCalibInfo();



            //EN Execute Auto Calibration
            //JP 自動補正の実行

            IntPtr geoautocalib = _autoAdjustNative.CreateRmiaGeoAutoCalib(_autoAdjustHandle);
            // Three native objects are created per run: the calibrator, its parameters and a
            // project that holds the layouts and the cursor. A successful run releases all three
            // at the end.
            IntPtr geoParam = _autoAdjustNative.CreateRmiaGeoCorrectParam(_autoAdjustHandle);
            IntPtr autoscreenProject = _autoAdjustNative.CreateRmiaAutoScreenProject(_autoAdjustHandle);

            // The projector layout is addressed in three dimensions (vertical, horizontal, stack)
            // and the camera layout in two. HorNum and StackNum must be non-zero, because result
            // ids are divided by them below.
            pVNum = autoScreenProject.ProjectorLayout.VerNum;
            pHNum = autoScreenProject.ProjectorLayout.HorNum;
            pStack = autoScreenProject.ProjectorLayout.StackNum;

            cVNum = autoScreenProject.CameraLayout.VerNum;
            cHNum = autoScreenProject.CameraLayout.HorNum;

            // The layout and cursor objects come from AutoScreenProjectService and are handed to
            // the native project. This method does not release them.
            IntPtr projectorLayout = autoScreenProjectService.CreateProjectorLayout(autoScreenProject);

            IntPtr cameraLayout = autoScreenProjectService.CreateCameraLayout(autoScreenProject);

            IntPtr cursor = autoScreenProjectService.CreateCursor(autoScreenProject);

            // The project is fully populated with camera layout, projector layout and cursor
            // before it is attached to geoParam.
            _autoAdjustNative.RmiaAutoScreenProject_SetCameraLayout(_autoAdjustHandle, autoscreenProject, cameraLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetRmiaProjectorLayout(_autoAdjustHandle, autoscreenProject, projectorLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetCursor(_autoAdjustHandle, autoscreenProject, cursor);


            // geoParam is initialized, then given the work folder and ini file name, then the
            // project, before the calibrator starts with it.
            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, geoParam);
            _autoAdjustNative.RmiaGeoCorrectParam_SetGeoPathParam(_autoAdjustHandle, geoParam, workFolderPath, geoIniFileName);
            _autoAdjustNative.RmiaGeoCorrectParam_SetAutoScreenProject(_autoAdjustHandle, geoParam, autoscreenProject);

            // Initial mode runs with nothing but geoParam; no earlier calibration data is
            // involved.
            _autoAdjustNative.RmiaGeoAutoCalib_StartAutoCalibInitial(_autoAdjustHandle, geoautocalib, geoParam);

            // Polls every 100 ms against MEASURE.COMPLETE, which belongs to a different enum from
            // the one the mark detectors use. There is no timeout.
            while (true)
            {
                if (_autoAdjustNative.RmiaGeoAutoCalib_GetStatus(_autoAdjustHandle, geoautocalib) == (int)rmiaAutoAdjustBase.MEASURE.COMPLETE)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The calibrator is stopped before its results are queried.
            _autoAdjustNative.RmiaGeoAutoCalib_Stop(_autoAdjustHandle, geoautocalib);

            // A result count of 0 returns null, so callers must handle null before passing an
            // initial result to a recalib method.
            if (_autoAdjustNative.RmiaGeoAutoCalib_GetInitialResultNum(_autoAdjustHandle, geoautocalib) == 0)
            {
                return null;
            }

            // The result object is read for its basic info, camera data and projector data.
            IntPtr rmiaACResultInfo = _autoAdjustNative.RmiaGeoAutoCalib_GetInitialResult(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACBasicInfo(_autoAdjustHandle, rmiaACResultInfo, ref acBasicInfo);
            retAutoCalibInfo.basicInfo = acBasicInfo;

            // Camera ids are row-major over the camera layout. For example, with cHNum 3, id 4
            // gives row 4/3 = 1 and column 4%3 = 1.
            for (int i = 0; i < acBasicInfo.n_camera; i++)
            {
                RmiaACCameraData acCameraData = new RmiaACCameraData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACCameraData(_autoAdjustHandle, rmiaACResultInfo, i, ref acCameraData);
                cam_y = acCameraData.id / cHNum;
                cam_x = acCameraData.id % cHNum;
                IIACamObject camObj = new IIACamObject();
                // The layout camera at that row and column is paired with the native camera data.
                camObj = autoScreenProject.CameraLayout.GetCamera(cam_y, cam_x);
                IIAGACCameraData idsCameraData = new IIAGACCameraData();
                idsCameraData.camObj = camObj;
                idsCameraData.acCameraData = acCameraData;

                // Entries are appended in native index order, so cameraDataList[i] matches camera
                // i of the basic info. The recalib methods rely on this when they read the list
                // back with ElementAt(i).
                retAutoCalibInfo.cameraDataList.Add(idsCameraData);
            }

            for (int i = 0; i < acBasicInfo.n_projector; i++)
            {
                RmiaACProjectorData acProjectorData = new RmiaACProjectorData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACProjectorData(_autoAdjustHandle, rmiaACResultInfo, i, ref acProjectorData);
                // Projector ids are split with the stack index varying fastest. For example, with
                // pHNum 2 and pStack 2, id 5 gives ver 5/4 = 1 and remainder 1, then hor 1/2 = 0
                // and stack 1%2 = 1, so the projector is (1,0,1).
                proj_ver = acProjectorData.id / (pHNum * pStack);
                proj_hor = (acProjectorData.id % (pHNum * pStack)) / pStack;
                proj_stack = (acProjectorData.id % (pHNum * pStack)) % pStack;
                IIAPjObject pjObj = new IIAPjObject();
                // The layout projector at that position is paired with the native projector data.
                pjObj = autoScreenProject.ProjectorLayout.GetProjector(proj_ver, proj_hor, proj_stack);
                IIAGACProjectorData idsProjectorData = new IIAGACProjectorData();
                idsProjectorData.pjObj = pjObj;
                idsProjectorData.acProjectorData = acProjectorData;
                IIAColorMatchingResult colMatchingResult = new IIAColorMatchingResult();

                // The initial result keeps only the projector-to-camera lookup table pointer for
                // each projector, fetched by projector id rather than by list index. The recalib
                // methods later serialize this table and finalize it.
                idsProjectorData.IRmiaLookupTable_P2C = _autoAdjustNative.RmiaGeoAutoCalib_GetInitialPJResult(_autoAdjustHandle, geoautocalib, acProjectorData.id); 

                // projectorDataList[i] matches projector i of the basic info, which the recalib
                // methods rely on when rebuilding it.
                retAutoCalibInfo.projectorDataList.Add(idsProjectorData);
            }

            // The calibrator, the parameters and the project are released; the lookup table
            // pointers stay in the returned object.
            _autoAdjustNative.ReleaseRmiaGeoAutoCalib(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.ReleaseRmiaGeoCorrectParam(_autoAdjustHandle, geoParam);
            _autoAdjustNative.ReleaseRmiaAutoScreenProject(_autoAdjustHandle, autoscreenProject);



            return retAutoCalibInfo;
        }

        /// <summary>
        /// Execute GeometoricAutoCalib for Recalib Device
        /// EN Note : Pass the output mark information and project information and start autocalibration.
        /// JP Note: Geometric autocorrection execution.
        /// </summary>
        /// <param name="workFolderPath"></param>
        /// <param name="geoIniFileName"></param>
        /// <param name="autoScreenProject"></param>
        /// <param name="initialAutoCalibInfo"></param>
        /// <param name="InitialMarkList"></param>
        /// <param name="recalibMarkList"></param>
        public IIAGeoAutoCalibInfo ExecuteGeoAutoCalibRecalibDevice(string workFolderPath, string geoIniFileName, IIAAutoScreenProject autoScreenProject, IIAGeoAutoCalibInfo initialAutoCalibInfo , List<RmiaPosition2D> InitialMarkList, List<RmiaPosition2D> recalibMarkList)
        {
            #region Save Initial AutoCalibInfo

            // The first part rebuilds the initial calibration in a native info object and writes
            // it, its lookup tables and the mark lists as files into workFolderPath. That is the
            // same folder later given to SetGeoPathParam.
            IntPtr geoAutoCalibInfo = _autoAdjustNative.CreateRmiaGeoAutoCalibInfo(_autoAdjustHandle);

            // reserve and outsize drive a two-call serialize pattern. Serialize is first called
            // with a buffer of reserve bytes, and the outsize it reports is then used as the exact
            // buffer size for a second call.
            UInt32 reserve = 5020; 
            UInt32 outsize = 0;
            byte[] buff = new byte[reserve];

            // The info object is initialized with the name autocalib_init.json, which differs from
            // the file name it is written to below.
            _autoAdjustNative.RmiaGeoAutoCalibInfo_Initialize(_autoAdjustHandle, geoAutoCalibInfo , "autocalib_init.json");
            // The basic info is copied from the initial result; its n_camera and n_projector bound
            // every loop in this section.
            _autoAdjustNative.RmiaGeoAutoCalibInfo_SetACBasicInfo(_autoAdjustHandle, geoAutoCalibInfo , initialAutoCalibInfo.basicInfo);

            // The loop runs to basicInfo.n_camera and reads cameraDataList with ElementAt(i), so
            // the list must hold at least that many entries, as the initial geo methods produce.
            for (int i = 0; i < initialAutoCalibInfo.basicInfo.n_camera; i++)
            {
                RmiaACCameraData acCameraData = initialAutoCalibInfo.cameraDataList.ElementAt(i).acCameraData;
                _autoAdjustNative.RmiaGeoAutoCalibInfo_SetACCameraData(_autoAdjustHandle, geoAutoCalibInfo, i, acCameraData);
            }

            // Projector data is set by list index i, matching the order in which the initial
            // method appended it.
            for (int i = 0; i < initialAutoCalibInfo.basicInfo.n_projector; i++)
            {
                RmiaACProjectorData acProjectorData = initialAutoCalibInfo.projectorDataList.ElementAt(i).acProjectorData;
                _autoAdjustNative.RmiaGeoAutoCalibInfo_SetACProjectorData(_autoAdjustHandle, geoAutoCalibInfo, i, acProjectorData);

                // This projector's lookup table list, taken from the initial result, supplies the
                // per-camera tables written below.
                IntPtr rmiaLookupTable_P2C = initialAutoCalibInfo.projectorDataList.ElementAt(i).IRmiaLookupTable_P2C;

                //EN Save projector to Camera Table
                //JP プロジェクタからカメラへのテーブル保存
                for (int j = 0; j < initialAutoCalibInfo.basicInfo.n_camera; j++)
                {
                    // The camera number in the filename is 1-based and the projector number is
                    // 0-based. Each camera's file holds the table at that camera's index in the
                    // list.
                    string filename = string.Format("point_{0}_{1}_prj2cam.csv", j + 1, i);

                    // The table list size is queried again for every camera j.
                    UInt32 calibPointTableListSize = 0;
                    _autoAdjustNative.RmiaCalibPointTableList_GetCptListSize(_autoAdjustHandle, rmiaLookupTable_P2C, ref calibPointTableListSize);
                    // This loop runs at most once, at index j. For example, with a list size of 2,
                    // camera j=0 writes table 0 and j=1 writes table 1, while j=2 gives
                    // Math.Min(2,3) = 2, so no file is written for that camera.
                    for (uint cptIndex = (uint)j; cptIndex < Math.Min(calibPointTableListSize, (uint)j + 1); cptIndex++)
                    {
                        // Each table starts with a fresh buffer of reserve bytes for the
                        // size-probing call.
                        reserve = 909632;
                        buff = new byte[reserve];

                        IntPtr calibPointTable = _autoAdjustNative.RmiaCalibPointTableList_GetCpt(_autoAdjustHandle, rmiaLookupTable_P2C, cptIndex);

                        // The first call fills outsize, which sizes the exact buffer for the
                        // second call.
                        _autoAdjustNative.RmiaCalibPointTable_Serialize(_autoAdjustHandle, calibPointTable, buff, reserve, ref outsize);
                        buff = new byte[outsize];
                        reserve = outsize;

                        // The second call fills a buffer of exactly outsize bytes.
                        // File.WriteAllBytes then replaces any existing file of that name.
                        _autoAdjustNative.RmiaCalibPointTable_Serialize(_autoAdjustHandle, calibPointTable, buff, reserve, ref outsize);
                        System.IO.File.WriteAllBytes(workFolderPath + "\\" + filename, buff);
                        // Each table fetched from the list is finalized right after its file is
                        // written.
                        _autoAdjustNative.RmiaCalibPointTable_Finalize(_autoAdjustHandle, calibPointTable);

                    }
                }
                // Once the tables for projector i have been written for every camera, the table
                // list itself is finalized.
                _autoAdjustNative.RmiaCalibPointTableList_Finalize(_autoAdjustHandle, rmiaLookupTable_P2C);
            }


            // buff and reserve hold whatever the last table write left, or the first allocation if
            // no table was written. The second call again uses the outsize from the first.
            _autoAdjustNative.RmiaGeoAutoCalibInfo_Serialize(_autoAdjustHandle, geoAutoCalibInfo, buff, reserve, ref outsize);
            buff = new byte[outsize];
            reserve = outsize;

            _autoAdjustNative.RmiaGeoAutoCalibInfo_Serialize(_autoAdjustHandle, geoAutoCalibInfo, buff, reserve, ref outsize);

            // The serialized info is written as autocalib_calib.json in the work folder.
            System.IO.File.WriteAllBytes(workFolderPath + "\\autocalib_calib.json", buff);

            // The info object is finalized once its file is written.
            _autoAdjustNative.RmiaGeoAutoCalibInfo_Finalize(_autoAdjustHandle, geoAutoCalibInfo);


            // Marker files are written once per camera from the same two lists, so every camera's
            // file has identical content. For example, n_camera 2 gives pointMark_1_init.csv and
            // pointMark_2_init.csv with the same markers.
            for (int i = 0; i < initialAutoCalibInfo.basicInfo.n_camera; i++)
            {
                // An empty initial list writes no init marker file for any camera.
                if (InitialMarkList.Count() > 0)
                {
                    string filename = string.Format("pointMark_{0}_init.csv", i + 1);

                    // Each file gets its own marker info object, which is filled in list order and
                    // finalized after writing.
                    IntPtr markerInfo = _autoAdjustNative.CreateRmiaMarkerInfo(_autoAdjustHandle);
                    for (int j = 0; j < InitialMarkList.Count(); j++)
                    {
                        _autoAdjustNative.RmiaMarkerInfo_AddMarker(_autoAdjustHandle, markerInfo, InitialMarkList.ElementAt(j));
                    }

                    // reserve and outsize are reset before the size-probing serialize for this
                    // file.
                    reserve = 5020;
                    outsize = 0;

                    buff = new byte[reserve];
                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);

                    // The buffer is resized to the reported outsize for the second serialize.
                    buff = new byte[outsize];
                    reserve = outsize;

                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);
                    // File names are numbered from 1 by camera, so camera index 0 writes
                    // pointMark_1_init.csv.
                    System.IO.File.WriteAllBytes(workFolderPath + "\\" + filename, buff);

                    _autoAdjustNative.RmiaMarkerInfo_Finalize(_autoAdjustHandle, markerInfo);

                }
                // The recalib list is written to pointMark files without the _init suffix; an
                // empty list writes none.
                if (recalibMarkList.Count() > 0)
                {
                    string filename = string.Format("pointMark_{0}.csv", i + 1);

                    // A separate marker info object is used for the recalib marks of each camera.
                    IntPtr markerInfo = _autoAdjustNative.CreateRmiaMarkerInfo(_autoAdjustHandle);

                    for (int j = 0; j < recalibMarkList.Count(); j++)
                    {
                        _autoAdjustNative.RmiaMarkerInfo_AddMarker(_autoAdjustHandle, markerInfo, recalibMarkList.ElementAt(j));
                    }

                    // A fresh size probe is run for the recalib marker file.
                    reserve = 5020;
                    outsize = 0;

                    buff = new byte[reserve];
                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);

                    buff = new byte[outsize];
                    reserve = outsize;

                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);
                    // The recalib marker file is written next to its init counterpart with the
                    // same camera numbering.
                    System.IO.File.WriteAllBytes(workFolderPath + "\\" + filename, buff);

                    _autoAdjustNative.RmiaMarkerInfo_Finalize(_autoAdjustHandle, markerInfo);
                }

            }

            #endregion

            // From here on the method follows the initial geo method step for step, except for the
            // recalib start and the recalib result getters.
            int pVNum, pHNum, pStack;
            int cVNum, cHNum;
            pVNum = pHNum = pStack = 0;
            cVNum = cHNum = 0;
            int proj_ver, proj_hor, proj_stack, cam_y, cam_x;
            proj_ver = proj_hor = proj_stack = cam_y = cam_x = 0;

            RmiaACBasicInfo acBasicInfo = new RmiaACBasicInfo();
            // New layout and cursor objects are built from the project passed to this call.
            AutoScreenProjectService autoScreenProjectService = new AutoScreenProjectService();
            IIAGeoAutoCalibInfo retAutoCalibInfo = new IIAGeoAutoCalibInfo();

            //EN Execute Auto Calibration
            //JP 自動補正の実行

            IntPtr geoautocalib = _autoAdjustNative.CreateRmiaGeoAutoCalib(_autoAdjustHandle);
            // The calibrator, parameters and project are created anew; the info object written
            // above was already finalized.
            IntPtr geoParam = _autoAdjustNative.CreateRmiaGeoCorrectParam(_autoAdjustHandle);
            IntPtr autoscreenProject = _autoAdjustNative.CreateRmiaAutoScreenProject(_autoAdjustHandle);

            pVNum = autoScreenProject.ProjectorLayout.VerNum;
            pHNum = autoScreenProject.ProjectorLayout.HorNum;
            pStack = autoScreenProject.ProjectorLayout.StackNum;

            cVNum = autoScreenProject.CameraLayout.VerNum;
            // cHNum here comes from the project passed to this call, which must match the layout
            // used by the initial run for ids to map to the same cameras.
            cHNum = autoScreenProject.CameraLayout.HorNum;

            IntPtr projectorLayout = autoScreenProjectService.CreateProjectorLayout(autoScreenProject);
            IntPtr cameraLayout = autoScreenProjectService.CreateCameraLayout(autoScreenProject);
            IntPtr cursor = autoScreenProjectService.CreateCursor(autoScreenProject);

            // The project is populated before being attached to geoParam, as in the initial
            // method.
            _autoAdjustNative.RmiaAutoScreenProject_SetCameraLayout(_autoAdjustHandle, autoscreenProject, cameraLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetRmiaProjectorLayout(_autoAdjustHandle, autoscreenProject, projectorLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetCursor(_autoAdjustHandle, autoscreenProject, cursor);


            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, geoParam);
            // The work folder given here is the one that now holds autocalib_calib.json, the
            // prj2cam tables and the pointMark files.
            _autoAdjustNative.RmiaGeoCorrectParam_SetGeoPathParam(_autoAdjustHandle, geoParam, workFolderPath, geoIniFileName);
            _autoAdjustNative.RmiaGeoCorrectParam_SetAutoScreenProject(_autoAdjustHandle, geoParam, autoscreenProject);

            // Started in recalib mode. Unlike the initial method, no in-memory initial data is
            // passed; only geoParam, which points at the work folder written above.
            _autoAdjustNative.RmiaGeoAutoCalib_StartAutoCalibRecalib(_autoAdjustHandle, geoautocalib, geoParam);

            while (true)
            {
                // Polls every 100 ms with no timeout until MEASURE.COMPLETE.
                if (_autoAdjustNative.RmiaGeoAutoCalib_GetStatus(_autoAdjustHandle, geoautocalib) == (int)rmiaAutoAdjustBase.MEASURE.COMPLETE)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            _autoAdjustNative.RmiaGeoAutoCalib_Stop(_autoAdjustHandle, geoautocalib);

            // No recalib result returns null, after the files above have already been written.
            if (_autoAdjustNative.RmiaGeoAutoCalib_GetRecalibResultNum(_autoAdjustHandle, geoautocalib) == 0)
            {
                return null;
            }

            IntPtr rmiaACResultInfo = _autoAdjustNative.RmiaGeoAutoCalib_GetRecalibResult(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACBasicInfo(_autoAdjustHandle, rmiaACResultInfo, ref acBasicInfo);
            retAutoCalibInfo.basicInfo = acBasicInfo;

            // Camera entries are mapped row-major with cHNum, the same as in the initial method.
            for (int i = 0; i < acBasicInfo.n_camera; i++)
            {
                RmiaACCameraData acCameraData = new RmiaACCameraData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACCameraData(_autoAdjustHandle, rmiaACResultInfo, i, ref acCameraData);
                cam_y = acCameraData.id / cHNum;
                cam_x = acCameraData.id % cHNum;
                IIACamObject camObj = new IIACamObject();
                camObj = autoScreenProject.CameraLayout.GetCamera(cam_y, cam_x);
                IIAGACCameraData idsCameraData = new IIAGACCameraData();
                idsCameraData.camObj = camObj;
                idsCameraData.acCameraData = acCameraData;

                retAutoCalibInfo.cameraDataList.Add(idsCameraData);
            }

            for (int i = 0; i < acBasicInfo.n_projector; i++)
            {
                RmiaACProjectorData acProjectorData = new RmiaACProjectorData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACProjectorData(_autoAdjustHandle, rmiaACResultInfo, i, ref acProjectorData);
                // Projector ids are split with stack fastest, the same as in the initial method.
                proj_ver = acProjectorData.id / (pHNum * pStack);
                proj_hor = (acProjectorData.id % (pHNum * pStack)) / pStack;
                proj_stack = (acProjectorData.id % (pHNum * pStack)) % pStack;
                IIAPjObject pjObj = new IIAPjObject();
                pjObj = autoScreenProject.ProjectorLayout.GetProjector(proj_ver, proj_hor, proj_stack);

                IIAGACProjectorData idsProjectorData = new IIAGACProjectorData();
                idsProjectorData.pjObj = pjObj;
                idsProjectorData.acProjectorData = acProjectorData;

                IIAColorMatchingResult colMatchingResult = new IIAColorMatchingResult();

                // A recalib result gives two pointers per projector, a calibrated geo-adjust info
                // and a new projector-to-camera table, both fetched by projector id.
                idsProjectorData.IRmiaGeoAdjustInfo_Calibed = _autoAdjustNative.RmiaGeoAutoCalib_GetRecalibPjResult(_autoAdjustHandle, geoautocalib, acProjectorData.id);
                idsProjectorData.IRmiaLookupTable_P2C = _autoAdjustNative.RmiaGeoAutoCalib_GetRecalibPTLPjResult(_autoAdjustHandle, geoautocalib, acProjectorData.id);

                retAutoCalibInfo.projectorDataList.Add(idsProjectorData);
            }

            // The three native objects are released; the per-projector pointers stay in the
            // returned info.
            _autoAdjustNative.ReleaseRmiaGeoAutoCalib(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.ReleaseRmiaGeoCorrectParam(_autoAdjustHandle, geoParam);
            _autoAdjustNative.ReleaseRmiaAutoScreenProject(_autoAdjustHandle, autoscreenProject);



            return retAutoCalibInfo;
        }

        /// <summary>
        /// Execute GeometoricAutoCalib for Initial Virtual
        /// EN Note : Pass the output mark information and project information and start autocalibration.
        /// JP Note: Geometric autocorrection execution.
        /// </summary>
        /// <param name="workFolderPath"></param>
        /// <param name="geoIniFileName"></param>
        /// <param name="autoScreenProject"></param>
        public IIAGeoAutoCalibInfo ExecuteGeoAutoCalibInitialVirtual(string workFolderPath, string geoIniFileName, IIAAutoScreenProject autoScreenProject)
        {
            // The same sequence as ExecuteGeoAutoCalibInitialDevice, matching it line for line;
            // only the detection steps before it differ between virtual and device setups.
            int pVNum, pHNum, pStack;
            int cVNum, cHNum;
            pVNum = pHNum = pStack = 0;
            cVNum = cHNum = 0;
            int proj_ver, proj_hor, proj_stack, cam_y, cam_x;
            proj_ver = proj_hor = proj_stack = cam_y = cam_x = 0;

            RmiaACBasicInfo acBasicInfo = new RmiaACBasicInfo();
            AutoScreenProjectService autoScreenProjectService = new AutoScreenProjectService();
            IIAGeoAutoCalibInfo retAutoCalibInfo = new IIAGeoAutoCalibInfo();

            //EN Execute Auto Calibration
            //JP 自動補正の実行

            IntPtr geoautocalib = _autoAdjustNative.CreateRmiaGeoAutoCalib(_autoAdjustHandle);
            IntPtr geoParam = _autoAdjustNative.CreateRmiaGeoCorrectParam(_autoAdjustHandle);
            IntPtr autoscreenProject = _autoAdjustNative.CreateRmiaAutoScreenProject(_autoAdjustHandle);

            pVNum = autoScreenProject.ProjectorLayout.VerNum;
            pHNum = autoScreenProject.ProjectorLayout.HorNum;
            pStack = autoScreenProject.ProjectorLayout.StackNum;

            cVNum = autoScreenProject.CameraLayout.VerNum;
            cHNum = autoScreenProject.CameraLayout.HorNum;

            IntPtr projectorLayout = autoScreenProjectService.CreateProjectorLayout(autoScreenProject);

            IntPtr cameraLayout = autoScreenProjectService.CreateCameraLayout(autoScreenProject);

            IntPtr cursor = autoScreenProjectService.CreateCursor(autoScreenProject);

            _autoAdjustNative.RmiaAutoScreenProject_SetCameraLayout(_autoAdjustHandle, autoscreenProject, cameraLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetRmiaProjectorLayout(_autoAdjustHandle, autoscreenProject, projectorLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetCursor(_autoAdjustHandle, autoscreenProject, cursor);


            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, geoParam);
            _autoAdjustNative.RmiaGeoCorrectParam_SetGeoPathParam(_autoAdjustHandle, geoParam, workFolderPath, geoIniFileName);
            _autoAdjustNative.RmiaGeoCorrectParam_SetAutoScreenProject(_autoAdjustHandle, geoParam, autoscreenProject);

            // Initial mode is started with the populated parameters only.
            _autoAdjustNative.RmiaGeoAutoCalib_StartAutoCalibInitial(_autoAdjustHandle, geoautocalib, geoParam);

            while (true)
            {
                // Polls every 100 ms until MEASURE.COMPLETE, with no timeout.
                if (_autoAdjustNative.RmiaGeoAutoCalib_GetStatus(_autoAdjustHandle, geoautocalib) == (int)rmiaAutoAdjustBase.MEASURE.COMPLETE)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            _autoAdjustNative.RmiaGeoAutoCalib_Stop(_autoAdjustHandle, geoautocalib);

            // A result count of 0 returns null.
            if (_autoAdjustNative.RmiaGeoAutoCalib_GetInitialResultNum(_autoAdjustHandle, geoautocalib) == 0)
            {
                return null;
            }

            IntPtr rmiaACResultInfo = _autoAdjustNative.RmiaGeoAutoCalib_GetInitialResult(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACBasicInfo(_autoAdjustHandle, rmiaACResultInfo, ref acBasicInfo);
            retAutoCalibInfo.basicInfo = acBasicInfo;

            for (int i = 0; i < acBasicInfo.n_camera; i++)
            {
                RmiaACCameraData acCameraData = new RmiaACCameraData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACCameraData(_autoAdjustHandle, rmiaACResultInfo, i, ref acCameraData);
                // Camera id to row and column: for example, with cHNum 2, id 3 gives row 1 and
                // column 1.
                cam_y = acCameraData.id / cHNum;
                cam_x = acCameraData.id % cHNum;
                IIACamObject camObj = new IIACamObject();
                camObj = autoScreenProject.CameraLayout.GetCamera(cam_y, cam_x);
                IIAGACCameraData idsCameraData = new IIAGACCameraData();
                idsCameraData.camObj = camObj;
                idsCameraData.acCameraData = acCameraData;

                retAutoCalibInfo.cameraDataList.Add(idsCameraData);
            }

            for (int i = 0; i < acBasicInfo.n_projector; i++)
            {
                RmiaACProjectorData acProjectorData = new RmiaACProjectorData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACProjectorData(_autoAdjustHandle, rmiaACResultInfo, i, ref acProjectorData);
                // Projector id to position, with stack fastest: for example, with pHNum 3 and
                // pStack 1, id 4 gives ver 1, hor 1, stack 0.
                proj_ver = acProjectorData.id / (pHNum * pStack);
                proj_hor = (acProjectorData.id % (pHNum * pStack)) / pStack;
                proj_stack = (acProjectorData.id % (pHNum * pStack)) % pStack;
                IIAPjObject pjObj = new IIAPjObject();
                pjObj = autoScreenProject.ProjectorLayout.GetProjector(proj_ver, proj_hor, proj_stack);
                IIAGACProjectorData idsProjectorData = new IIAGACProjectorData();
                idsProjectorData.pjObj = pjObj;
                idsProjectorData.acProjectorData = acProjectorData;
                IIAColorMatchingResult colMatchingResult = new IIAColorMatchingResult();

                // Only the projector-to-camera table pointer is kept for each projector in an
                // initial result.
                idsProjectorData.IRmiaLookupTable_P2C = _autoAdjustNative.RmiaGeoAutoCalib_GetInitialPJResult(_autoAdjustHandle, geoautocalib, acProjectorData.id);


                retAutoCalibInfo.projectorDataList.Add(idsProjectorData);
            }

            // The calibrator, the parameters and the project are released before returning.
            _autoAdjustNative.ReleaseRmiaGeoAutoCalib(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.ReleaseRmiaGeoCorrectParam(_autoAdjustHandle, geoParam);
            _autoAdjustNative.ReleaseRmiaAutoScreenProject(_autoAdjustHandle, autoscreenProject);



            return retAutoCalibInfo;
        }

        /// <summary>
        /// Execute GeometoricAutoCalib for Recalib Virtual
        /// EN Note : Pass the output mark information and project information and start autocalibration.
        /// JP Note: Geometric autocorrection execution.
        /// </summary>
        /// <param name="workFolderPath"></param>
        /// <param name="geoIniFileName"></param>
        /// <param name="autoScreenProject"></param>
        /// <param name="initialAutoCalibInfo"></param>
        /// <param name="InitialMarkList"></param>
        /// <param name="recalibMarkList"></param>
        public IIAGeoAutoCalibInfo ExecuteGeoAutoCalibRecalibVirtual(string workFolderPath, string geoIniFileName, IIAAutoScreenProject autoScreenProject, IIAGeoAutoCalibInfo initialAutoCalibInfo, List<RmiaPosition2D> InitialMarkList, List<RmiaPosition2D> recalibMarkList)
        {
            #region Save Initial AutoCalibInfo

            // The initial calibration is rebuilt and written to the work folder exactly as in
            // ExecuteGeoAutoCalibRecalibDevice.
            IntPtr geoAutoCalibInfo = _autoAdjustNative.CreateRmiaGeoAutoCalibInfo(_autoAdjustHandle);

            UInt32 reserve = 5020;
            UInt32 outsize = 0;
            byte[] buff = new byte[reserve];

            _autoAdjustNative.RmiaGeoAutoCalibInfo_Initialize(_autoAdjustHandle, geoAutoCalibInfo, "autocalib_init.json");
            _autoAdjustNative.RmiaGeoAutoCalibInfo_SetACBasicInfo(_autoAdjustHandle, geoAutoCalibInfo, initialAutoCalibInfo.basicInfo);

            // The loop runs to n_camera and reads cameraDataList with ElementAt(i), so the initial
            // result must come from an initial geo method.
            for (int i = 0; i < initialAutoCalibInfo.basicInfo.n_camera; i++)
            {
                RmiaACCameraData acCameraData = initialAutoCalibInfo.cameraDataList.ElementAt(i).acCameraData;
                _autoAdjustNative.RmiaGeoAutoCalibInfo_SetACCameraData(_autoAdjustHandle, geoAutoCalibInfo, i, acCameraData);
            }

            for (int i = 0; i < initialAutoCalibInfo.basicInfo.n_projector; i++)
            {
                RmiaACProjectorData acProjectorData = initialAutoCalibInfo.projectorDataList.ElementAt(i).acProjectorData;
                _autoAdjustNative.RmiaGeoAutoCalibInfo_SetACProjectorData(_autoAdjustHandle, geoAutoCalibInfo, i, acProjectorData);

                IntPtr rmiaLookupTable_P2C = initialAutoCalibInfo.projectorDataList.ElementAt(i).IRmiaLookupTable_P2C;

                //EN Save projector to Camera Table
                //JP プロジェクタからカメラへのテーブル保存
                for (int j = 0; j < initialAutoCalibInfo.basicInfo.n_camera; j++)
                {
                    // The camera number in the filename is 1-based and the projector number is
                    // 0-based. Each camera's file holds the table at that camera's index in the
                    // list.
                    string filename = string.Format("point_{0}_{1}_prj2cam.csv", j + 1, i);

                    UInt32 calibPointTableListSize = 0;
                    _autoAdjustNative.RmiaCalibPointTableList_GetCptListSize(_autoAdjustHandle, rmiaLookupTable_P2C, ref calibPointTableListSize);
                    // At most one table is written per camera, at index j, and only while j is
                    // below the list size.
                    for (uint cptIndex = (uint)j; cptIndex < Math.Min(calibPointTableListSize, (uint)j + 1); cptIndex++)
                    {
                        // Each table starts with a fresh buffer of reserve bytes for the size
                        // probe.
                        reserve = 909632;
                        buff = new byte[reserve];

                        IntPtr calibPointTable = _autoAdjustNative.RmiaCalibPointTableList_GetCpt(_autoAdjustHandle, rmiaLookupTable_P2C, cptIndex);

                        _autoAdjustNative.RmiaCalibPointTable_Serialize(_autoAdjustHandle, calibPointTable, buff, reserve, ref outsize);
                        buff = new byte[outsize];
                        reserve = outsize;

                        _autoAdjustNative.RmiaCalibPointTable_Serialize(_autoAdjustHandle, calibPointTable, buff, reserve, ref outsize);
                        System.IO.File.WriteAllBytes(workFolderPath + "\\" + filename, buff);
                        _autoAdjustNative.RmiaCalibPointTable_Finalize(_autoAdjustHandle, calibPointTable);

                    }
                }
                // The table list is finalized after all cameras have been handled for projector i.
                _autoAdjustNative.RmiaCalibPointTableList_Finalize(_autoAdjustHandle, rmiaLookupTable_P2C);
            }


            // The info is serialized with the same two-call size probe, starting from whatever
            // buff and reserve hold at this point.
            _autoAdjustNative.RmiaGeoAutoCalibInfo_Serialize(_autoAdjustHandle, geoAutoCalibInfo, buff, reserve, ref outsize);
            buff = new byte[outsize];
            reserve = outsize;

            _autoAdjustNative.RmiaGeoAutoCalibInfo_Serialize(_autoAdjustHandle, geoAutoCalibInfo, buff, reserve, ref outsize);

            // Written as autocalib_calib.json in the work folder.
            System.IO.File.WriteAllBytes(workFolderPath + "\\autocalib_calib.json", buff);

            _autoAdjustNative.RmiaGeoAutoCalibInfo_Finalize(_autoAdjustHandle, geoAutoCalibInfo);


            // Every camera gets identical marker files built from the same two lists.
            for (int i = 0; i < initialAutoCalibInfo.basicInfo.n_camera; i++)
            {
                if (InitialMarkList.Count() > 0)
                {
                    string filename = string.Format("pointMark_{0}_init.csv", i + 1);

                    IntPtr markerInfo = _autoAdjustNative.CreateRmiaMarkerInfo(_autoAdjustHandle);
                    for (int j = 0; j < InitialMarkList.Count(); j++)
                    {
                        _autoAdjustNative.RmiaMarkerInfo_AddMarker(_autoAdjustHandle, markerInfo, InitialMarkList.ElementAt(j));
                    }

                    reserve = 5020;
                    outsize = 0;

                    buff = new byte[reserve];
                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);

                    buff = new byte[outsize];
                    reserve = outsize;

                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);
                    System.IO.File.WriteAllBytes(workFolderPath + "\\" + filename, buff);

                    _autoAdjustNative.RmiaMarkerInfo_Finalize(_autoAdjustHandle, markerInfo);

                }
                // Recalib marks go to pointMark_n.csv; an empty list writes nothing.
                if (recalibMarkList.Count() > 0)
                {
                    string filename = string.Format("pointMark_{0}.csv", i + 1);

                    IntPtr markerInfo = _autoAdjustNative.CreateRmiaMarkerInfo(_autoAdjustHandle);

                    for (int j = 0; j < recalibMarkList.Count(); j++)
                    {
                        _autoAdjustNative.RmiaMarkerInfo_AddMarker(_autoAdjustHandle, markerInfo, recalibMarkList.ElementAt(j));
                    }

                    reserve = 5020;
                    outsize = 0;

                    buff = new byte[reserve];
                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);

                    buff = new byte[outsize];
                    reserve = outsize;

                    _autoAdjustNative.RmiaMarkerInfo_Serialize(_autoAdjustHandle, markerInfo, buff, reserve, ref outsize);
                    System.IO.File.WriteAllBytes(workFolderPath + "\\" + filename, buff);

                    _autoAdjustNative.RmiaMarkerInfo_Finalize(_autoAdjustHandle, markerInfo);
                }

            }

            #endregion

            int pVNum, pHNum, pStack;
            int cVNum, cHNum;
            pVNum = pHNum = pStack = 0;
            cVNum = cHNum = 0;
            int proj_ver, proj_hor, proj_stack, cam_y, cam_x;
            proj_ver = proj_hor = proj_stack = cam_y = cam_x = 0;

            RmiaACBasicInfo acBasicInfo = new RmiaACBasicInfo();
            AutoScreenProjectService autoScreenProjectService = new AutoScreenProjectService();
            IIAGeoAutoCalibInfo retAutoCalibInfo = new IIAGeoAutoCalibInfo();

            //EN Execute Auto Calibration
            //JP 自動補正の実行

            IntPtr geoautocalib = _autoAdjustNative.CreateRmiaGeoAutoCalib(_autoAdjustHandle);
            IntPtr geoParam = _autoAdjustNative.CreateRmiaGeoCorrectParam(_autoAdjustHandle);
            IntPtr autoscreenProject = _autoAdjustNative.CreateRmiaAutoScreenProject(_autoAdjustHandle);

            pVNum = autoScreenProject.ProjectorLayout.VerNum;
            pHNum = autoScreenProject.ProjectorLayout.HorNum;
            pStack = autoScreenProject.ProjectorLayout.StackNum;

            cVNum = autoScreenProject.CameraLayout.VerNum;
            cHNum = autoScreenProject.CameraLayout.HorNum;

            IntPtr projectorLayout = autoScreenProjectService.CreateProjectorLayout(autoScreenProject);
            IntPtr cameraLayout = autoScreenProjectService.CreateCameraLayout(autoScreenProject);
            IntPtr cursor = autoScreenProjectService.CreateCursor(autoScreenProject);

            _autoAdjustNative.RmiaAutoScreenProject_SetCameraLayout(_autoAdjustHandle, autoscreenProject, cameraLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetRmiaProjectorLayout(_autoAdjustHandle, autoscreenProject, projectorLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetCursor(_autoAdjustHandle, autoscreenProject, cursor);


            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, geoParam);
            _autoAdjustNative.RmiaGeoCorrectParam_SetGeoPathParam(_autoAdjustHandle, geoParam, workFolderPath, geoIniFileName);
            _autoAdjustNative.RmiaGeoCorrectParam_SetAutoScreenProject(_autoAdjustHandle, geoParam, autoscreenProject);

            // Recalib mode reads its inputs only through geoParam and the work folder.
            _autoAdjustNative.RmiaGeoAutoCalib_StartAutoCalibRecalib(_autoAdjustHandle, geoautocalib, geoParam);

            while (true)
            {
                if (_autoAdjustNative.RmiaGeoAutoCalib_GetStatus(_autoAdjustHandle, geoautocalib) == (int)rmiaAutoAdjustBase.MEASURE.COMPLETE)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            _autoAdjustNative.RmiaGeoAutoCalib_Stop(_autoAdjustHandle, geoautocalib);

            // No recalib result returns null.
            if (_autoAdjustNative.RmiaGeoAutoCalib_GetRecalibResultNum(_autoAdjustHandle, geoautocalib) == 0)
            {
                return null;
            }

            IntPtr rmiaACResultInfo = _autoAdjustNative.RmiaGeoAutoCalib_GetRecalibResult(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACBasicInfo(_autoAdjustHandle, rmiaACResultInfo, ref acBasicInfo);
            retAutoCalibInfo.basicInfo = acBasicInfo;

            for (int i = 0; i < acBasicInfo.n_camera; i++)
            {
                RmiaACCameraData acCameraData = new RmiaACCameraData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACCameraData(_autoAdjustHandle, rmiaACResultInfo, i, ref acCameraData);
                // Camera ids are mapped row-major using the camera layout width.
                cam_y = acCameraData.id / cHNum;
                cam_x = acCameraData.id % cHNum;
                IIACamObject camObj = new IIACamObject();
                camObj = autoScreenProject.CameraLayout.GetCamera(cam_y, cam_x);

                IIAGACCameraData idsCameraData = new IIAGACCameraData();
                idsCameraData.camObj = camObj;
                idsCameraData.acCameraData = acCameraData;

                retAutoCalibInfo.cameraDataList.Add(idsCameraData);
            }

            for (int i = 0; i < acBasicInfo.n_projector; i++)
            {
                RmiaACProjectorData acProjectorData = new RmiaACProjectorData();
                _autoAdjustNative.RmiaGeoAutoCalibInfo_GetACProjectorData(_autoAdjustHandle, rmiaACResultInfo, i, ref acProjectorData);
                // Projector ids are split into vertical, horizontal and stack positions, with
                // stack fastest.
                proj_ver = acProjectorData.id / (pHNum * pStack);
                proj_hor = (acProjectorData.id % (pHNum * pStack)) / pStack;
                proj_stack = (acProjectorData.id % (pHNum * pStack)) % pStack;
                IIAPjObject pjObj = new IIAPjObject();
                pjObj = autoScreenProject.ProjectorLayout.GetProjector(proj_ver, proj_hor, proj_stack);

                IIAGACProjectorData idsProjectorData = new IIAGACProjectorData();
                idsProjectorData.pjObj = pjObj;
                idsProjectorData.acProjectorData = acProjectorData;

                IIAColorMatchingResult colMatchingResult = new IIAColorMatchingResult();

                // The calibrated geo-adjust info and the new lookup table are fetched by projector
                // id.
                idsProjectorData.IRmiaGeoAdjustInfo_Calibed = _autoAdjustNative.RmiaGeoAutoCalib_GetRecalibPjResult(_autoAdjustHandle, geoautocalib, acProjectorData.id);
                idsProjectorData.IRmiaLookupTable_P2C = _autoAdjustNative.RmiaGeoAutoCalib_GetRecalibPTLPjResult(_autoAdjustHandle, geoautocalib, acProjectorData.id);

                retAutoCalibInfo.projectorDataList.Add(idsProjectorData);
            }

            // The calibrator, the parameters and the project are released before returning.
            _autoAdjustNative.ReleaseRmiaGeoAutoCalib(_autoAdjustHandle, geoautocalib);
            _autoAdjustNative.ReleaseRmiaGeoCorrectParam(_autoAdjustHandle, geoParam);
            _autoAdjustNative.ReleaseRmiaAutoScreenProject(_autoAdjustHandle, autoscreenProject);

            return retAutoCalibInfo;
        }

        /// <summary>
        /// EN Note : Release each rmia object.
        /// JP Note: Finalize the rmia library.
        /// </summary>
        public void Dispose()
        {
            // Each library is finished with its own handle and its wrapper dropped. Calling
            // Dispose twice, or any method after it, dereferences a null wrapper and throws
            // NullReferenceException. Native pointers held in returned result objects are not
            // touched here.
            _autoAdjustNative.FinishLibrary(_autoAdjustHandle);
            _autoAdjustNative = null;

            // The image provider library is finished after the auto-adjust library.
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;

            // The communication library is finished last.
            _iIAUnityCommunicationNative.FinishLibrary(_iIAUnityCommunicationHandle);
            _iIAUnityCommunicationNative = null;
        }

        /// <summary>
        /// EN Note : Acquisition of camera image
        /// JP Note: Acquisition of camera image
        /// </summary>
        /// <param name="textrueReceiver"></param>
        /// <returns></returns>
        private IntPtr GetVideoFrame(IntPtr textrueReceiver)
        {

            // The method returns only a non-zero frame pointer; the caller holds it until passing
            // it to RemoveLockAndRelease.
            IntPtr iVideoFrame = IntPtr.Zero;
            IntPtr pin = IntPtr.Zero;
            // Receiving is switched off, the cache cleared and receiving switched back on, with 50
            // ms pauses in between. The clear therefore happens while the receiver is off, and the
            // loop below waits for a frame that arrives after it is re-enabled.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, false);
            System.Threading.Thread.Sleep(50);
            _iIAUnityCommunicationNative.ClearReceiverCache(textrueReceiver);
            System.Threading.Thread.Sleep(50);
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, true);
            // Polls every 10 ms with no timeout until the receiver yields a non-zero frame.
            while (true)
            {
                iVideoFrame = _iIAUnityCommunicationNative.GetVideoFrame(textrueReceiver);
                if (iVideoFrame != IntPtr.Zero)
                {
                    break;
                }
                System.Threading.Thread.Sleep(10);
            }
            // Receiving is switched off again once a frame is held, so the receiver stays off
            // between captures.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, false);

            return iVideoFrame;
        }

        /// <summary>
        /// EN Note : Release of camera image
        /// JP Note: Release of camera image
        /// </summary>
        /// <param name="textrueReceiver"></param>
        /// <param name="iVideoFrame"></param>
        private void RemoveLockAndRelease(IntPtr textrueReceiver, IntPtr iVideoFrame)
        {

            // Hands the frame back to the receiver it came from. Every caller pairs one
            // GetVideoFrame with one call here, then zeroes its local pointer.
            _iIAUnityCommunicationNative.RemoveLockAndRelease(textrueReceiver, iVideoFrame);
        }


    }
}
