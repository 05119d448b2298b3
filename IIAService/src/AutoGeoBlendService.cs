using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using LorviZa.Model;
using IIAService.ServiceModel;
using IIAService;
using System.Security.Policy;
using System.Runtime.InteropServices;
using System.Drawing;

namespace LorviZa.Service {

    /// <summary>
    /// Class AutoGeoBlend Service.
    /// </summary>
    public class AutoGeoBlendService {
        /// <summary>
        /// The projector-device wrapper and its handle are used after construction only to read
        /// edge-blend and warp data out of geometric correction results. They are initialised in
        /// the constructor and finished in Dispose.
        /// </summary>
        private IIAPjDeviceNative _pjDeviceNative;
        private System.IntPtr _pjDeviceHandle;
        /// <summary>
        /// Almost every native call passes the auto-adjust wrapper and its handle. Every detector,
        /// parameter object, layout, cursor and resized image buffer created in this class is
        /// created and released through this same handle, so the handle must outlive all of them.
        /// </summary>
        private IIAAutoAdjustNative _autoAdjustNative;
        private System.IntPtr _autoAdjustHandle;
        /// <summary>
        /// The image-utility object is created in the constructor from the auto-adjust library. It
        /// resizes raw camera frames and writes frames to image files. Dispose releases it through
        /// the auto-adjust handle before that library is finished.
        /// </summary>
        private IntPtr _rmiaImageUtility;
        /// <summary>
        /// The camera-device and image-provider libraries are initialised in the constructor and
        /// finished in Dispose. No other method here calls them.
        /// </summary>
        private IIACamDeviceNative _camDeviceNative;
        private IntPtr _camDeviceHandle;
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;
        private IIAProjectorLayout _projectorLayout;
        //Count for DetectGridVirtualFmp _iPjID
        private int _iPjID;
        //Count for DetectGridVirtualFmp _iCamID
        private int _iCamID;
        //temp flag for receving._isNewFrame
        private bool _isNewFrame;
        /// <summary>
        /// This is the cached handle behind the lazy property that follows. IntPtr.Zero means the
        /// layout has not been created yet.
        /// </summary>
        private System.IntPtr _RmiaProjectorLayoutHandle = System.IntPtr.Zero;
        /// <summary>
        /// On the first read, this property creates a native projector layout from the auto-adjust
        /// library. Every later read returns the same cached handle without creating another one.
        /// </summary>
        private IntPtr _IRmiaProjectorLayout {
            get {
                if (_RmiaProjectorLayoutHandle == System.IntPtr.Zero)
                {
                    _RmiaProjectorLayoutHandle = _autoAdjustNative.CreateRmiaProjectorLayout(_autoAdjustHandle);
                }
                return _RmiaProjectorLayoutHandle;
            }
        }
        private System.IntPtr _RmiaCameraLayoutHandle = System.IntPtr.Zero;

        /// <summary>
        /// This property uses the same lazy pattern as the projector layout property, but creates a
        /// native camera layout on the first read and returns the cached handle afterwards.
        /// </summary>
        private IntPtr _IRmiaCameraLayout {
            get {
                if (_RmiaCameraLayoutHandle == System.IntPtr.Zero)
                {
                    _RmiaCameraLayoutHandle = _autoAdjustNative.CreateRmiaCameraLayout(_autoAdjustHandle);
                }
                return _RmiaCameraLayoutHandle;
            }
        }

        /// <summary>
        /// The detection loops poll these two cancel flags. CancelDetectGridDevice and
        /// CancelDetectGridVirtual set them, and each Execute entry point clears its own flag when
        /// it starts. A cancel issued before a run begins is therefore discarded, and only a cancel
        /// issued during the run has any effect.
        /// </summary>
        private bool _isStopThread = false;
        private bool _isStopThreadVirtual = false;
        /// <summary>
        /// The list-based virtual detection sets this count to the layout's VerNum multiplied by
        /// its HorNum, without the stack count. For example, 2 rows by 4 columns gives 8 whatever
        /// the stack depth is. The two sleep helpers below read this value.
        /// </summary>
        private int _pjCount = 0;
        private IIACameraLayout _cameraLayout;
        /// <summary>
        /// The communication library is used to switch virtual cameras' texture receivers on and
        /// off, clear their cache, read frames and release them. Those calls take the receiver
        /// pointer, and the library handle itself is used only to initialise and finish the
        /// library.
        /// </summary>
        private IIAUnityCommunicationNative _iIAUnityCommunicationNative;
        private IntPtr _iIAUnityCommunicationHandle;


        /// <summary>
        /// Initializes a new instance of the <see cref="AutoGeoBlendService"/> class.
        /// </summary>
        public AutoGeoBlendService() {
            // Initialize _pjDeviceHandle 
            _pjDeviceNative = new IIAPjDeviceNative();
            // The libraries are initialised one after another, and each handle is kept for the
            // life of the service. The image utility is created from the auto-adjust handle, so it
            // can be created only after that library is initialised.
            _pjDeviceHandle = _pjDeviceNative.InitLibrary();
            _autoAdjustNative = new IIAAutoAdjustNative();
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();
            // The image-utility pointer is shared by both frame-grabbing paths and both
            // capture-to-file methods. There is a single instance for the whole service.
            _rmiaImageUtility = _autoAdjustNative.RmiaImageUtility_CreateRmiaImageUtility(_autoAdjustHandle);
            _camDeviceNative = new IIACamDeviceNative();
            _camDeviceHandle = _camDeviceNative.InitLibrary();
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
            _projectorLayout = new IIAProjectorLayout();
            _cameraLayout = new IIACameraLayout();
            _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();
            _iIAUnityCommunicationHandle = _iIAUnityCommunicationNative.InitLibrary();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose() {

            // Each library is finished with the handle that its InitLibrary call returned. Most
            // wrapper fields are then set to null, so any later call on this instance, such as a
            // detection or capture, fails with a NullReferenceException.
            _pjDeviceNative.FinishLibrary(_pjDeviceHandle);
            _pjDeviceNative = null;
            // The image utility is released through the auto-adjust handle, so this release has to
            // come before the auto-adjust library is finished in the next step.
            _autoAdjustNative.RmiaImageUtility_ReleaseRmiaImageUtility(_autoAdjustHandle, _rmiaImageUtility);
            _autoAdjustNative.FinishLibrary(_autoAdjustHandle);
            _autoAdjustNative = null;
            _camDeviceNative.FinishLibrary(_camDeviceHandle);
            _camDeviceNative = null;
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
            _projectorLayout = null;
            _cameraLayout = null;
            _iIAUnityCommunicationNative.FinishLibrary(_iIAUnityCommunicationHandle);
        }

        /// <summary>
        /// ExecuteDetectGrid.
        /// </summary>
        /// <param name="setting">setting info.</param>
        /// <returns>IIADetectGridPoint.</returns>
        public List<IIADetectGridPoint> ExecuteDetectGridDevice(RmiaDetectGridSettingInfo setting, IIAAutoScreenProject autoScreenProject, int detectGridMode = 0, List<string> pjObjIdList = null, List<string> cameraIdPositionList = null, OnRefreshLoadImageCallback callback = null) {
            // Runs one hardware grid detection across all projectors. The method fills a parameter
            // object with the projector layout, the camera layout and the caller's settings, then
            // starts the detector. It polls the detector every 100 ms until the status reads 2 or
            // CancelDetectGridDevice is called, and then collects one grid result per projector.
            // Native objects are released before any error is raised. A negative last error
            // becomes an IIAAutoAdjustException whose message names the detector kind. After a
            // cancel the status check fails, so the method returns an empty list and raises no
            // error.
            var pRmiaDetectGridParam = _autoAdjustNative.CreateRmiaDetectGridParam(_autoAdjustHandle);

            // Create RmiaDetectGrid
            int lStatus = 0;
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;
            // Get ProjectorLayout info
            var horNum = autoScreenProject.ProjectorLayout.HorNum;
            var stackNum = autoScreenProject.ProjectorLayout.StackNum;

            // The project service creates the native projector and camera layouts from the managed
            // project description and controls the camera live view around the run.
            var service = new AutoScreenProjectService();
            List<uint> errorList = new List<uint>();
            List<IIADetectGridPoint> detectGridPointList = new List<IIADetectGridPoint>();
            var detectGridPoint = new IIADetectGridPoint();
            _isStopThread = false;
            IntPtr pRmiaDetectGrid = IntPtr.Zero;
            // The mode selects the detector kind. A value of 1 creates the three-channel detector,
            // 2 creates the gray-code detector, and any other value, including the default 0,
            // creates the plain detector.
            if (detectGridMode == 1)
            {
                pRmiaDetectGrid = _autoAdjustNative.CreateRmiaDetectGrid3ch(_autoAdjustHandle);
            }
            else if(detectGridMode == 2)
            {
                pRmiaDetectGrid = _autoAdjustNative.CreateRmiaDetectGridGraycode(_autoAdjustHandle);
            }
            else {
                pRmiaDetectGrid = _autoAdjustNative.CreateRmiaDetectGrid(_autoAdjustHandle);
            }
            // The parameter object is initialised first. The projector layout, the camera layout
            // and the settings are then written into it, all before the detector is started with
            // it.
            _autoAdjustNative.RmiaDetectGridParam_Initialize(_autoAdjustHandle, pRmiaDetectGridParam);
            // Create ProjectorLayout
            var pPjLayout = IntPtr.Zero;
            // The projector layout is attached to the parameter object, and its layout type and
            // projector type are then set on the same handle. This method releases it after the
            // run, together with the camera layout.
            pPjLayout = service.CreateProjectorLayout(autoScreenProject);
            _autoAdjustNative.RmiaDetectGridParam_SetProjectorLayout(_autoAdjustHandle, pRmiaDetectGridParam, pPjLayout);
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorLayoutType(_autoAdjustHandle, pPjLayout, autoScreenProject.ProjectorLayout.LayoutType);
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorType(_autoAdjustHandle, pPjLayout, autoScreenProject.ProjectorLayout.ProjectorType);

            // Create CamLayout
            var pCamLayout = IntPtr.Zero;
            pCamLayout = service.CreateCameraLayout(autoScreenProject);
            // The camera live view is started against this detector before the detector starts. It
            // is stopped with the same detector after polling ends, whether or not the run reached
            // status 2.
            service.CameraStartLive(autoScreenProject,pRmiaDetectGrid);
            _autoAdjustNative.RmiaDetectGridParam_SetCameraLayout(_autoAdjustHandle, pRmiaDetectGridParam, pCamLayout);

            // Create RmiaDetectGridParam
            _autoAdjustNative.RmiaDetectGridParam_SetDetectGridParam(_autoAdjustHandle, pRmiaDetectGridParam, setting);

            // RmiaDetectGrid_Start
            _autoAdjustNative.RmiaDetectGrid_Start(_autoAdjustHandle, pRmiaDetectGrid, pRmiaDetectGridParam);
            // The refresh callback is registered only after Start and only when the caller
            // supplied one. A null callback skips the registration.
            if (callback != null)
            {
                _autoAdjustNative.RmiaDetectGrid_Start_RefreshLoadImageCallback(_autoAdjustHandle, pRmiaDetectGrid, callback);
            }
            // Cancel is checked before each status read, so a cancel takes effect within about one
            // 100 ms sleep. There is no timeout, so the loop ends only on status 2 or a cancel.
            while (true)
            {
                if (_isStopThread)
                {
                    break;
                }
                lStatus = _autoAdjustNative.RmiaDetectGrid_GetStatus(_autoAdjustHandle, pRmiaDetectGrid);
                if (lStatus == 2)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            // Stop is called on both exit paths, before any result is read.
            _autoAdjustNative.RmiaDetectGrid_Stop(_autoAdjustHandle, pRmiaDetectGrid);
            // Results are read only when the loop ended on status 2. Each index from 0 up to the
            // reported count minus one yields one grid handle, wrapped in its own
            // IIADetectGridPoint in the detector's order. For example, a count of 4 gives a list
            // of four points with indices 0 to 3.
            if(lStatus == 2)
            {
                // Get Results of all Pjs
                var lResultNum = _autoAdjustNative.RmiaDetectGrid_GetResultNum(_autoAdjustHandle, pRmiaDetectGrid);
                for (int iPj = 0; iPj < lResultNum; iPj++)
                {
                    //RmiaDetectGrid_GetResult
                    pRmiaGridAdjustInfo = _autoAdjustNative.RmiaDetectGrid_GetResult(_autoAdjustHandle, pRmiaDetectGrid, iPj);
                    detectGridPoint = new IIADetectGridPoint();
                    detectGridPoint.IRmiaGridPoint = pRmiaGridAdjustInfo;
                    detectGridPointList.Add(detectGridPoint);
                }
                // Get Error result
                var lastError = _autoAdjustNative.RmiaDetectGrid_GetLastError(_autoAdjustHandle, pRmiaDetectGrid);
                // The last error is kept only if it is negative when cast to a signed int. Because
                // the value is read as unsigned, any value with the high bit set, such as
                // 0x80000001, counts as an error.
                if ((int)lastError < 0)
                {
                    errorList.Add(lastError);
                }
            }
            // Camera live view is stopped first, then the projector layout, the camera layout, the
            // parameters and the detector are released. All of this happens before the error
            // check, so raising the exception does not skip any of these releases.
            service.CameraStopLive(autoScreenProject, pRmiaDetectGrid);
            // Release Resource
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pPjLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pCamLayout);
            _autoAdjustNative.ReleaseRmiaDetectGridParam(_autoAdjustHandle, pRmiaDetectGridParam);
            _autoAdjustNative.ReleaseRmiaDetectGrid(_autoAdjustHandle, pRmiaDetectGrid);
            // The exception carries every collected error code. Its message is "DetectGrid" for
            // mode 0, "DetectGrid3ch" for mode 1, and the gray-code text for any other mode.
            if (errorList.Count > 0)
            {
                if (detectGridMode == 0)
                {
                    throw new IIAAutoAdjustException("DetectGrid Error", errorList);
                }
                else if(detectGridMode == 1)
                {
                    throw new IIAAutoAdjustException("DetectGrid3ch Error", errorList);
                }
                else {
                    throw new IIAAutoAdjustException("DetectGridGraycode Error", errorList);
                }
            }
            return detectGridPointList;
        }

        /// <summary>
        /// This method only sets the device cancel flag. The running ExecuteDetectGridDevice
        /// notices it at the top of its next poll, so this must be called from a thread other than
        /// the one running the detection.
        /// </summary>
        public void CancelDetectGridDevice() {
            _isStopThread = true;
        }

        /// <summary>
        /// This method only sets the virtual cancel flag. The list-based virtual detection and the
        /// per-camera and FMP helpers check it in their loops and wait loops.
        /// </summary>
        public void CancelDetectGridVirtual() {
            _isStopThreadVirtual = true;
        }

        /// <summary>
        /// Runs detection for virtual setups, one projector cell at a time. Each pjObjIdList entry
        /// has the form "row-column" with 1-based values, and cameraIdPositionList uses the same
        /// form for cameras. Neither list may be null here, because the method iterates one and
        /// calls Contains on the other. For each stack level of a listed projector, the method sets
        /// the shared projector index. It then runs the per-camera detection for each listed camera
        /// (plain projectors) or one FMP detection that covers all listed cameras together (FMP
        /// outputs). Results are ordered by list entry, then stack level, then camera position.
        /// </summary>
        public List<IIADetectGridPoint> ExecuteDetectGridVirtual(RmiaDetectGridSettingInfo setting, IIAAutoScreenProject autoScreenProject,int detectGridMode = 0, List<string> pjObjIdList = null, List<string> cameraIdPositionList = null, OnRefreshLoadImageCallbackSim callback = null,int SleepTime=500)
        {
            var pRmiaDetectGridParam = _autoAdjustNative.CreateRmiaDetectGridParam(_autoAdjustHandle);

            // Clearing the flag at entry means a CancelDetectGridVirtual issued before this call
            // has no effect on the run.
            _isStopThreadVirtual = false;

            //Count loop time through ProjectorLayout ver num 
            int projectorLayoutVerNum = 0;
            //Count loop time through ProjectorLayout hor num 
            int projectorLayoutHorNum = 0;
            //Count loop time stack time through ProjectorLayout 
            int projectorLayoutStackNum = 0;

            //Count ver num for CameraLayout
            int cameraLayoutVerNum = 0;
            //Count Hor num for CameraLayout
            int cameraLayoutHorNum = 0;

            List<IIADetectGridPoint> detectGridPointList = new List<IIADetectGridPoint>();
            var detectGridPoint = new IIADetectGridPoint();

          

            _autoAdjustNative.RmiaDetectGridParam_Initialize(_autoAdjustHandle, pRmiaDetectGridParam);
            
            // Get ProjectorLayout info
            projectorLayoutVerNum = autoScreenProject.ProjectorLayout.VerNum;
            projectorLayoutHorNum = autoScreenProject.ProjectorLayout.HorNum;
            projectorLayoutStackNum = autoScreenProject.ProjectorLayout.StackNum;

            // The sleep helpers read _pjCount. It excludes the stack count: a 3 by 3 layout with 2
            // stack levels still gives 9.
            _pjCount = projectorLayoutVerNum * projectorLayoutHorNum;

            // Get camera layout num
            cameraLayoutVerNum = autoScreenProject.CameraLayout.VerNum;
            cameraLayoutHorNum = autoScreenProject.CameraLayout.HorNum;
            var CamLayoutShape = autoScreenProject.CameraLayout.CameraLayoutShape;

            var service = new PjVirtualControlService();
            var fmpService = new FmpVirtualControlService();

            // Before any capture, every projector cell on every stack level is set to Black. Cells
            // that are not under test therefore stay on Black while one projector or output at a
            // time cycles through its patterns.
            IIAPjCmdValueSet setPat = new IIAPjCmdValueSet();
            //起動時パターン変更が黒チャート?
            setPat.valueIdx = 0;
            setPat.valueName = "Black";
            //すべて変更する
            for (int iCntvProj = 0; iCntvProj < projectorLayoutVerNum; iCntvProj++)
            {
                for (int iCntHProj = 0; iCntHProj < projectorLayoutHorNum; iCntHProj++)
                {
                    for (int iCntSProj = 0; iCntSProj < projectorLayoutStackNum; iCntSProj++)
                    {
                        
                        // The projector type is checked for each cell, but it is the layout's
                        // single type, so every cell takes the same branch.
                        if (autoScreenProject.ProjectorLayout.ProjectorType == RmiaProjectorType.RmiaProjectorType_Projector)
                        {
                            var pjObj = autoScreenProject.ProjectorLayout.GetProjector(iCntvProj, iCntHProj, iCntSProj);
                            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
                        }
                        else
                        {
                            var fmpOut = autoScreenProject.ProjectorLayout.GetFmpOutputVirtual(iCntvProj, iCntHProj, iCntSProj);
                            // With FMP outputs, both the FMP output at the cell and the projector
                            // at the same cell are set to Black. The FMP call passes 0 as its
                            // third argument.
                            fmpService.SetTestPattern(fmpOut, setPat, 0, true);

                            var pjObj = autoScreenProject.ProjectorLayout.GetProjector(iCntvProj, iCntHProj, iCntSProj);
                            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
                        }
                    }
                }
            }
 
            // _iPjID is reset here and then recomputed for each stack level before any detector
            // starts. The per-camera and FMP helpers read it to tag their detectors.
            _iPjID = 0;
            
                // The branch follows the layout's projector type. Plain projectors are captured
                // camera by camera. Any other type goes through FMP outputs, where all listed
                // cameras share one pattern sequence for each output.
                if (autoScreenProject.ProjectorLayout.ProjectorType == RmiaProjectorType.RmiaProjectorType_Projector)
                {
                    foreach (string strProjectorId in pjObjIdList)
                    {
                        // When the virtual cancel flag is seen, the results collected so far are
                        // cleared and the current loop stops. The same check also appears at each
                        // camera row and column.
                        if (_isStopThreadVirtual)
                        {
                            detectGridPointList.Clear();
                            break;
                        }
                        else
                        {
                            //投影機順番
                            string[] IDnum = strProjectorId.Split('-');
                            // An id that does not split into exactly two parts is skipped
                            // silently. A part that is not numeric makes int.Parse throw a
                            // FormatException.
                            if (IDnum.Length == 2)
                            {
                                int projector_V = int.Parse(IDnum[0]);
                                int projector_H = int.Parse(IDnum[1]);

                                for (int iCntSProj = 0; iCntSProj < projectorLayoutStackNum; iCntSProj++)
                                {
                                    // _iCamID restarts at 0 for every stack level and is
                                    // incremented for every camera cell, whether or not the cell
                                    // is listed. It therefore equals the cell's row-major index:
                                    // in a grid with 3 columns, camera "2-1" gets 1×3+0 = 3.
                                    _iCamID = 0;

                                    for (int iCntVcam = 0; iCntVcam < cameraLayoutVerNum; iCntVcam++)
                                    {
                                        if (_isStopThreadVirtual)
                                        {
                                            detectGridPointList.Clear();
                                            break;
                                        }
                                        for (int iCntHcam = 0; iCntHcam < cameraLayoutHorNum; iCntHcam++)
                                        {
                                            if (_isStopThreadVirtual)
                                            {
                                                detectGridPointList.Clear();
                                                break;
                                            }
                                            // The camera key is built as row then column, both
                                            // 1-based, in the same form as the projector ids. For
                                            // iCntVcam 0 and iCntHcam 2 the key is "1-3".
                                            string cameraId_H_V = (iCntVcam + 1).ToString() + "-" + (iCntHcam + 1).ToString();
                                            if (cameraIdPositionList.Contains(cameraId_H_V))
                                            {
                                                var camObj = autoScreenProject.CameraLayout.GetCamera(iCntVcam, iCntHcam);
                                                var pjObj = autoScreenProject.ProjectorLayout.GetProjector(projector_V - 1, projector_H - 1, iCntSProj);
                                                // The projector index is row-major over the
                                                // projector grid, multiplied by the stack depth,
                                                // plus the stack level. For example, with HorNum 3,
                                                // StackNum 2, id "2-3" and stack level 1: (3×1 +
                                                // 2)×2 + 1 = 11.
                                                _iPjID = (projectorLayoutHorNum * (projector_V - 1) + (projector_H - 1)) * projectorLayoutStackNum + iCntSProj;
                                                if (autoScreenProject.ProjectorLayout.ProjectorType == RmiaProjectorType.RmiaProjectorType_Projector)
                                                {
                                                    // In this branch, mode 1 and mode 2 both run the
                                                    // three-channel sequence, and any other mode runs
                                                    // the black, white and color sequence.
                                                    if (detectGridMode == 1)
                                                    {
                                                        detectGridPoint = ExecuteDetectGrid3chVirtual(ref setting, pjObj, camObj, callback);
                                                    }
                                                    else if (detectGridMode == 2)
                                                    {
                                                        detectGridPoint = ExecuteDetectGrid3chVirtual(ref setting, pjObj, camObj, callback);
                                                    }
                                                    else {
                                                        detectGridPoint = ExecuteDetectGridVirtual(ref setting, pjObj, camObj, callback);
                                                    }
                                                    
                                                    
                                                }

                                                // Every per-camera result is appended, including one
                                                // whose detection ended without status 2. Such an
                                                // entry carries no grid handle.
                                                detectGridPointList.Add(detectGridPoint);
                                            }
                                            _iCamID++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (string strProjectorId in pjObjIdList)
                    {
                        if (_isStopThreadVirtual)
                        {
                            detectGridPointList.Clear();
                            break;
                        }
                        else
                        {
                            //投影機順番
                            string[] IDnum = strProjectorId.Split('-');
                            if (IDnum.Length == 2)
                            {
                                int projector_V = int.Parse(IDnum[0]);
                                int projector_H = int.Parse(IDnum[1]);

                                for (int iCntSProj = 0; iCntSProj < projectorLayoutStackNum; iCntSProj++)
                                {
                                    // On the FMP branch, each stack level fixes the projector
                                    // cell, the shared projector index and the FMP output at that
                                    // cell. A fresh set of detector handles, one for each listed
                                    // camera, is then built for this output.
                                    var pjObj = autoScreenProject.ProjectorLayout.GetProjector(projector_V - 1, projector_H - 1, iCntSProj);
                                    _iPjID = (projectorLayoutHorNum * (projector_V - 1) + (projector_H - 1)) * projectorLayoutStackNum + iCntSProj;

                                    var fmpOut = autoScreenProject.ProjectorLayout.GetFmpOutputVirtual(projector_V - 1, projector_H - 1, iCntSProj);
                                    // The camera set is rebuilt for every projector and stack
                                    // level because each FMP method releases the handles it
                                    // receives. Rebuilding also resets _iCamID, which ends at the
                                    // camera grid's cell count.
                                    var fmpVirtualCameraDataList=CreateIIAFmpVirtualCameraData(cameraLayoutVerNum, cameraLayoutHorNum, cameraIdPositionList, autoScreenProject, detectGridMode);
                                    // If no listed camera key matches a cell in the camera grid,
                                    // the list is empty and this output is skipped without running
                                    // a detection.
                                    if (fmpVirtualCameraDataList.Count > 0)
                                    {
                                        // In the FMP branch, mode 1 runs the three-channel
                                        // sequence, mode 2 the gray-code sequence and any other
                                        // mode the plain sequence. Each sequence's points are
                                        // appended in camera order.
                                        if (detectGridMode == 1)
                                        {
                                            var fmpGridPointList = ExecuteDetectGrid3chVirtualFmp(ref setting, pjObj, fmpOut, fmpVirtualCameraDataList, callback, SleepTime);
                                            foreach (IIADetectGridPoint gridPoint in fmpGridPointList)
                                            {
                                                detectGridPointList.Add(gridPoint);
                                            }
                                        }
                                        else if (detectGridMode == 2)
                                        {
                                            var fmpGridPointList = ExecuteDetectGridGraycodeVirtualFmp(ref setting, pjObj, fmpOut, fmpVirtualCameraDataList, callback, SleepTime);
                                            foreach (IIADetectGridPoint gridPoint in fmpGridPointList)
                                            {
                                                detectGridPointList.Add(gridPoint);
                                            }
                                        }
                                        else {
                                            var fmpGridPointList = ExecuteDetectGridVirtualFmp(ref setting, pjObj, fmpOut, fmpVirtualCameraDataList, callback, SleepTime);
                                            foreach (IIADetectGridPoint gridPoint in fmpGridPointList)
                                            {
                                                detectGridPointList.Add(gridPoint);
                                            }
                                        }

                                    }
 
                                }
                            }
                        }
                    }
                }

            return detectGridPointList;
        }

        /// <summary>
        /// Returns 500 ms for up to 10 projectors, then adds 55 ms for each projector above 10. For
        /// example, a _pjCount of 14 gives 500 + 4×55 = 720 ms.
        /// </summary>
        private int SleepBasedOnInput()
        {
            int sleepTime = 500;
            if (_pjCount <= 10)
            {
                sleepTime = 500;
            }
            else
            {
                sleepTime = 500 + ((_pjCount - 10) * 55);
            }
            return sleepTime;

        }

        /// <summary>
        /// Adds 150 ms to the given base for each unit of _pjCount above 5. For example, a base of
        /// 500 with a count of 8 gives 500 + 3×150 = 950 ms. At 5 or fewer the base is returned
        /// unchanged.
        /// </summary>
        private int FMPSleepBasedOnInput(int SleepTime)
        {
            // _pjCount is FMP Out Num
            if (_pjCount > 5)
            {
                SleepTime = SleepTime + ((_pjCount - 5) * 150);
            }
            return SleepTime;
        }

        /// <summary>
        /// Walks the camera grid row by row. For each cell whose "row-column" key appears in
        /// cameraIdPositionList, it creates a detector handle of the kind the mode selects and
        /// pairs it with the camera object and the cell's row-major index. The caller owns the
        /// returned handles, and the FMP methods start, feed and release them. For example, a 2 by
        /// 2 grid with the list {"1-2","2-2"} yields two entries with ICamID 1 and 3.
        /// </summary>
        private List<IIAService.ServiceModel.IIAFmpVirtualCameraData> CreateIIAFmpVirtualCameraData(int icamVerNum,int icamHorNum,List<string> cameraIdPositionList, IIAAutoScreenProject autoScreenProject, int detectGridMode) {
            List<IIAService.ServiceModel.IIAFmpVirtualCameraData> ICamera = new List<IIAService.ServiceModel.IIAFmpVirtualCameraData>();
            
            
            // _iCamID is reset at entry and advanced for every cell, listed or not. It is left
            // equal to VerNum×HorNum when the method returns.
            _iCamID = 0;
            for (int iCntVcam = 0; iCntVcam < icamVerNum; iCntVcam++)
            {
                for (int iCntHcam = 0; iCntHcam < icamHorNum; iCntHcam++)
                {
                    string cameraId_H_V = (iCntVcam + 1).ToString() + "-" + (iCntHcam + 1).ToString();
                    // Only cells whose key is in the list get an entry. A key that names a
                    // position outside the grid is never matched.
                    if (cameraIdPositionList.Contains(cameraId_H_V))
                    {
                        var iicamFmpVirtualData = new IIAService.ServiceModel.IIAFmpVirtualCameraData();
                        //Get Camera object
                        var camObj = autoScreenProject.CameraLayout.GetCamera(iCntVcam, iCntHcam);
                        iicamFmpVirtualData.PCamObject = camObj;

                        //Create DetectGridOnlyImage handle
                        var pRmiaDetectGridOnlyImages = IntPtr.Zero;
                        // The handle kind here follows the same mode mapping as the FMP dispatch
                        // in the caller, so each handle matches the pattern sequence that will
                        // feed it.
                        if (detectGridMode == 1)
                        {
                            pRmiaDetectGridOnlyImages = _autoAdjustNative.CreateRmiaDetectGridOnlyImages3ch(_autoAdjustHandle);
                        }
                        else if(detectGridMode == 2)
                        {
                            pRmiaDetectGridOnlyImages = _autoAdjustNative.CreateRmiaDetectGridOnlyImagesGraycode(_autoAdjustHandle);
                        }
                        else {
                            pRmiaDetectGridOnlyImages = _autoAdjustNative.CreateRmiaDetectGridOnlyImages(_autoAdjustHandle);
                        }                      
                        iicamFmpVirtualData.DGOnlyImageHandle = pRmiaDetectGridOnlyImages;

                        //Set Cam-ID
                        iicamFmpVirtualData.ICamID = _iCamID;
                        ICamera.Add(iicamFmpVirtualData);
                    }
                    // The increment sits outside the membership check, so camera indices stay tied
                    // to grid position rather than to list position.
                    _iCamID++;

                }
            }

            return ICamera;
        }

        /// <summary>
        /// Runs one plain detection for a single projector seen by a single camera. The detector
        /// starts with the shared _iPjID and _iCamID, using the projector's resolution as the unit
        /// size. It then receives three captures in order, Black, White (no-diff type) and Color,
        /// each taken after the projector shows that pattern. Finally the projector returns to
        /// Black and the detector is polled every 10 ms until status 2 or a cancel. The returned
        /// point holds the first result handle only when status 2 was reached. The callback
        /// receives the camera index after each frame is grabbed.
        /// </summary>
        public IIADetectGridPoint ExecuteDetectGridVirtual(ref RmiaDetectGridSettingInfo setting, IIAPjObject pjObj, IIACamObject camObj, OnRefreshLoadImageCallbackSim callback = null) {

            // Create RmiaDetectGrid
            int lStatus = 0;
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;
            var pRmiaDetectGridOnlyImages = _autoAdjustNative.CreateRmiaDetectGridOnlyImages(_autoAdjustHandle);
            var pRmiaImagePict = IntPtr.Zero;
            RmiaUnitSize camInUnitSize;
            IIADetectGridPoint detectGridPoint = new IIADetectGridPoint();

            // The unit size is the projector's resolution cast to int. The camera index passed to
            // Start is the shared field set by the caller's loop, not a value taken from camObj.
            camInUnitSize.HorSize = (int)pjObj.PjVirtual.RmiaPjSetting.PjResolution.Width;
            camInUnitSize.VerSize = (int)pjObj.PjVirtual.RmiaPjSetting.PjResolution.Height;
            _autoAdjustNative.RmiaDetectGridOnlyImages_Start(_autoAdjustHandle, pRmiaDetectGridOnlyImages, ref setting, _iPjID, ref camInUnitSize, _iCamID);

            // 黒チャートに変更
            IIAPjCmdValueSet setPat = new IIAPjCmdValueSet();
            setPat.valueIdx = 0;
            setPat.valueName = "Black";
            PjVirtualControlService service = new PjVirtualControlService();
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);


            // Send CaptureImage
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_Black, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // 白チャートに変更
            setPat.valueName = "White";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);

            // Send CaptureImage
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_WhiteNodiff, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // カラーチャートに変更
            setPat.valueName = "Color";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // Send CaptureImage
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_Color, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // 黒チャートに戻す
            setPat.valueName = "Black";
            // The final Black frame is grabbed and released without being sent, so the detector
            // receives exactly three images.
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // Send CaptureImage
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;
            // The wait loop polls every 10 ms. Cancel is checked before each status read, and
            // there is no timeout.
            while (true)
            {
                if (_isStopThreadVirtual)
                {
                    break;
                }
                lStatus = _autoAdjustNative.RmiaDetectGridOnlyImages_GetStatus(_autoAdjustHandle, pRmiaDetectGridOnlyImages);
                if (lStatus == 2)
                {
                    break;
                }
                Thread.Sleep(10);
            }

            // Stop runs whether the wait ended on status 2 or on a cancel.
            _autoAdjustNative.RmiaDetectGridOnlyImages_Stop(_autoAdjustHandle, pRmiaDetectGridOnlyImages);

            // Only result index 0 is read, even if the detector reports more results. After a
            // cancel the returned point's handle stays unset.
            if (lStatus == 2)
            {

                // Get Results of all Pjs
                var lResultNum = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResultNum(_autoAdjustHandle, pRmiaDetectGridOnlyImages);
                pRmiaGridAdjustInfo = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResult(_autoAdjustHandle, pRmiaDetectGridOnlyImages, 0);
                detectGridPoint.IRmiaGridPoint = pRmiaGridAdjustInfo;
            }

            // Release Resource
            _autoAdjustNative.ReleaseRmiaDetectGridOnlyImages(_autoAdjustHandle, pRmiaDetectGridOnlyImages);

            return detectGridPoint;
       }

        /// <summary>
        /// Follows the same steps as the plain per-camera method, but sends eight images: Black,
        /// White (sent as DGImgType_White rather than the no-diff type), then a positive and an
        /// inverted pattern for each of red, green and blue, sent as POSI and NEGA types. The
        /// closing Black is shown but not captured. After the detector is released, the method
        /// waits 600 ms and invokes the callback once more with the camera index.
        /// </summary>
        public IIADetectGridPoint ExecuteDetectGrid3chVirtual(ref RmiaDetectGridSettingInfo setting, IIAPjObject pjObj, IIACamObject camObj, OnRefreshLoadImageCallbackSim callback = null)
        {
            // Create RmiaDetectGrid
            int lStatus = 0;
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;
            var pRmiaDetectGridOnlyImages = _autoAdjustNative.CreateRmiaDetectGridOnlyImages3ch(_autoAdjustHandle);
            var pRmiaImagePict = new IntPtr();
            RmiaUnitSize camInUnitSize;
            IIADetectGridPoint detectGridPoint = new IIADetectGridPoint();

            camInUnitSize.HorSize = (int)pjObj.PjVirtual.RmiaPjSetting.PjResolution.Width;
            camInUnitSize.VerSize = (int)pjObj.PjVirtual.RmiaPjSetting.PjResolution.Height;
            // Start takes the shared _iPjID and _iCamID, so the caller must set both before each
            // call.
            _autoAdjustNative.RmiaDetectGridOnlyImages_Start(_autoAdjustHandle, pRmiaDetectGridOnlyImages, ref setting, _iPjID, ref camInUnitSize, _iCamID);

            // 黒チャート
            IIAPjCmdValueSet setPat = new IIAPjCmdValueSet();
            setPat.valueIdx = 0;
            setPat.valueName = "Black";
            PjVirtualControlService service = new PjVirtualControlService();
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);

            // 黒チャートのSend CaptureImage
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_Black, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // 白チャートに変更
            setPat.valueName = "White";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // 白チャートのSend CaptureImage
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            // White is sent here as DGImgType_White, whereas the plain sequence sends
            // DGImgType_WhiteNodiff.
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_White, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            //RED 設定
            setPat.valueName = "GDTP_RED";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // RED_image.
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_RED_POSI, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            //RED INV 設定
            setPat.valueName = "GDTP_RED_INV";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // RED_INV_image.
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_RED_NEGA, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // GREEN 設定
            setPat.valueName = "GDTP_GREEN";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // GREEN_image.
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_GREEN_POSI, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // GREEN INV 設定
            setPat.valueName = "GDTP_GREEN_INV";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // GREEN_INV_image.
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_GREEN_NEGA, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;


            // BLUE 設定
            setPat.valueName = "GDTP_BLUE";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // BLUE_image.
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_BLUE_POSI, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // BLUE_INV 設定
            setPat.valueName = "GDTP_BLUE_INV";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // BLUE_INV_image.
            pRmiaImagePict = GetVideoFrame(camObj);
            callback.Invoke(_iCamID);
            _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, pRmiaDetectGridOnlyImages, (int)DetectGridImageTypes.DGImgType_BLUE_NEGA, pRmiaImagePict, 0);
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
            pRmiaImagePict = IntPtr.Zero;

            // 黒チャートに戻す
            setPat.valueName = "Black";
            service.SetTestPattern(pjObj.PjVirtual, setPat, true);
            // The wait loop is the same as in the plain method: it polls every 10 ms, checks
            // cancel first and has no timeout.
            while (true)
            {
                if (_isStopThreadVirtual)
                {
                    break;
                }
                lStatus = _autoAdjustNative.RmiaDetectGridOnlyImages_GetStatus(_autoAdjustHandle, pRmiaDetectGridOnlyImages);
                if (lStatus == 2)
                {
                    break;
                }
                Thread.Sleep(10);
            }

            _autoAdjustNative.RmiaDetectGridOnlyImages_Stop(_autoAdjustHandle, pRmiaDetectGridOnlyImages);

            if (lStatus == 2)
            {

                // Get Results of all Pjs
                var lResultNum = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResultNum(_autoAdjustHandle, pRmiaDetectGridOnlyImages);
                pRmiaGridAdjustInfo = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResult(_autoAdjustHandle, pRmiaDetectGridOnlyImages, 0);
                detectGridPoint.IRmiaGridPoint = pRmiaGridAdjustInfo;
            }

            // Release Resource
            _autoAdjustNative.ReleaseRmiaDetectGridOnlyImages(_autoAdjustHandle, pRmiaDetectGridOnlyImages);
            // The extra 600 ms pause and callback come after the detector has been released and do
            // not affect the returned point.
            Thread.Sleep(600);
            callback.Invoke(_iCamID);
            return detectGridPoint;
        }
        /// <summary>
        /// Runs plain detection for one FMP output watched by several cameras at once. All camera
        /// detectors start first, with the output's width and height as the unit size and each
        /// camera's own index. For each pattern (Black, White no-diff, Color) the output is
        /// switched once, and every camera then grabs and sends a frame in list order. After a
        /// final Black round whose frames are discarded, each detector in turn is polled, stopped,
        /// read at index 0 if it reached status 2, and released.
        /// </summary>
        public List<IIADetectGridPoint> ExecuteDetectGridVirtualFmp(ref RmiaDetectGridSettingInfo setting, IIAPjObject pjObj, IIAFmpVirtualOutput iIAFmpVirtualOutput, List<IIAService.ServiceModel.IIAFmpVirtualCameraData> IIAFmpVirtualCameraData, OnRefreshLoadImageCallbackSim callback = null, int SleepTime = 500)
        {
            // Create RmiaDetectGrid
            int lStatus = 0;
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;
            var pRmiaImagePict = new IntPtr();
            RmiaUnitSize camInUnitSize;
            camInUnitSize.HorSize = iIAFmpVirtualOutput.Width;
            camInUnitSize.VerSize = iIAFmpVirtualOutput.Height;

            //start DetectGridOnlyImage for each camera 
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                // Every camera's detector is started with the same shared _iPjID, so all of them
                // tag their results with the projector index that the caller set for this output.
                _autoAdjustNative.RmiaDetectGridOnlyImages_Start(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, ref setting, _iPjID, ref camInUnitSize, iicamvir.ICamID);
            }

            //change fmp to black chart
            // 黒チャートに変更
            var fmpservice = new FmpVirtualControlService();
            IIAPjCmdValueSet setPat = new IIAPjCmdValueSet();
            setPat.valueIdx = 0;
            setPat.valueName = "Black";
            // The FMP test pattern call passes 0 as its third argument here and in the
            // three-channel sequence. Only the gray-code loop passes setting.graycodes there.
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            // The pattern is switched once per round, not once per camera. With 3 cameras and 3
            // sent patterns, this means 3 switches and 9 frames sent.
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_Black, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            //白チャートに変更
            setPat.valueName = "White";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_WhiteNodiff, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            //カラーチャートに変更
            setPat.valueName = "Color";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_Color, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            
            pRmiaImagePict = IntPtr.Zero;

            //blackチャートに戻す
            setPat.valueName = "Black";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);


            // The closing Black round grabs a frame from each camera and releases it without
            // sending it to any detector.
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }

            // Create Empty GridPoint list
            List<IIADetectGridPoint> detectAllGridPointList = new List<IIADetectGridPoint>();
           

            // Wait each camera result and save to list
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                // Results are collected camera by camera in list order. If the flag is seen inside
                // a wait, that camera is still stopped and released but adds no entry, and the
                // loop ends at the next camera.
                if (_isStopThreadVirtual)
                {
                    break;
                }
                //Create detect gridpoint 
                var detectGridPoint = new IIADetectGridPoint();
                //get status from each camera
                while (true)
                {
                    if (_isStopThreadVirtual)
                    {
                        break;
                    }
                    lStatus = _autoAdjustNative.RmiaDetectGridOnlyImages_GetStatus(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);
                    if (lStatus == 2)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                }

                _autoAdjustNative.RmiaDetectGridOnlyImages_Stop(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);

                if (lStatus == 2)
                {
                    // Get Results of all Pjs
                    var lResultNum = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResultNum(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);

                    //Get results and add to detectGridPointList
                    pRmiaGridAdjustInfo = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResult(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, 0);
                    detectGridPoint.IRmiaGridPoint = pRmiaGridAdjustInfo;
                    // Only cameras whose detector reached status 2 add an entry, so the list can
                    // be shorter than the camera list.
                    detectAllGridPointList.Add(detectGridPoint);
                }

                //Relace Handle DOGOnlyImage
                _autoAdjustNative.ReleaseRmiaDetectGridOnlyImages(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);
            }
            return detectAllGridPointList;
        }

        /// <summary>
        /// Follows the same structure as the plain FMP method, but runs the eight-image
        /// three-channel sequence. A 300 ms pause precedes every frame grab, so run time grows with
        /// the number of cameras. For example, 3 cameras × 9 rounds (8 sent plus the closing Black)
        /// × 300 ms gives 8.1 s of pauses alone.
        /// </summary>
        public List<IIADetectGridPoint> ExecuteDetectGrid3chVirtualFmp(ref RmiaDetectGridSettingInfo setting, IIAPjObject pjObj, IIAFmpVirtualOutput iIAFmpVirtualOutput, List<IIAService.ServiceModel.IIAFmpVirtualCameraData> IIAFmpVirtualCameraData, OnRefreshLoadImageCallbackSim callback = null, int SleepTime = 500)
        {
            // Create RmiaDetectGrid
            int lStatus = 0;
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;
            var pRmiaImagePict = new IntPtr();
            RmiaUnitSize camInUnitSize;
            camInUnitSize.HorSize = iIAFmpVirtualOutput.Width;
            camInUnitSize.VerSize = iIAFmpVirtualOutput.Height;

            //start DetectGridOnlyImage for each camera 
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                _autoAdjustNative.RmiaDetectGridOnlyImages_Start(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, ref setting, _iPjID, ref camInUnitSize, iicamvir.ICamID);
            }

            //change fmp to black chart

            var fmpservice = new FmpVirtualControlService();
            IIAPjCmdValueSet setPat = new IIAPjCmdValueSet();
            setPat.valueIdx = 0;
            setPat.valueName = "Black";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

                       
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                // The 300 ms pause runs before each camera's grab, inside the loop over cameras,
                // so it repeats for every camera in every round.
                Thread.Sleep(300);

                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_Black, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            //白チャートに変更
            setPat.valueName = "White";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);
            
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_White, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }

            //RED 設定
            setPat.valueName = "GDTP_RED";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_RED_POSI, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }

            //RED INV 設定
            setPat.valueName = "GDTP_RED_INV";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_RED_NEGA, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            // GREEN 設定
            setPat.valueName = "GDTP_GREEN";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_GREEN_POSI, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            // GREEN INV 設定
            setPat.valueName = "GDTP_GREEN_INV";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_GREEN_NEGA, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            // BLUE 設定
            setPat.valueName = "GDTP_BLUE";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_BLUE_POSI, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }
            // BLUE_INV 設定
            setPat.valueName = "GDTP_BLUE_INV";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)DetectGridImageTypes.DGImgType_BLUE_NEGA, pRmiaImagePict, 0);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }

            // 黒チャートに戻す
            setPat.valueName = "Black";
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);


            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }

            // Create Empty GridPoint list
            List<IIADetectGridPoint> detectAllGridPointList = new List<IIADetectGridPoint>();


            // Wait each camera result and save to list
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                if (_isStopThreadVirtual)
                {
                    break;
                }
                //Create detect gridpoint 
                var detectGridPoint = new IIADetectGridPoint();
                //get status from each camera
                while (true)
                {
                    if (_isStopThreadVirtual)
                    {
                        break;
                    }
                    lStatus = _autoAdjustNative.RmiaDetectGridOnlyImages_GetStatus(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);
                    if (lStatus == 2)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                }

                _autoAdjustNative.RmiaDetectGridOnlyImages_Stop(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);

                if (lStatus == 2)
                {
                    // Get Results of all Pjs
                    var lResultNum = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResultNum(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);

                    //Get results and add to detectGridPointList
                    pRmiaGridAdjustInfo = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResult(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, 0);
                    detectGridPoint.IRmiaGridPoint = pRmiaGridAdjustInfo;
                    detectAllGridPointList.Add(detectGridPoint);
                }

                //Relace Handle DOGOnlyImage
                _autoAdjustNative.ReleaseRmiaDetectGridOnlyImages(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);
            }
            return detectAllGridPointList;
        }

        /// <summary>
        /// Runs gray-code detection for one FMP output. The number of patterns is derived from the
        /// output size and setting.graycodes, and that count selects the table of (pattern name,
        /// image type) pairs. Each entry is shown once and captured by every camera, with a 300 ms
        /// pause before each grab. Result collection then works as in the other FMP methods.
        /// </summary>
        public List<IIADetectGridPoint> ExecuteDetectGridGraycodeVirtualFmp(ref RmiaDetectGridSettingInfo setting, IIAPjObject pjObj, IIAFmpVirtualOutput iIAFmpVirtualOutput, List<IIAService.ServiceModel.IIAFmpVirtualCameraData> IIAFmpVirtualCameraData, OnRefreshLoadImageCallbackSim callback = null, int SleepTime = 500)
        {
            // Create RmiaDetectGrid
            int lStatus = 0;
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;
            var pRmiaImagePict = new IntPtr();
            RmiaUnitSize camInUnitSize;
            camInUnitSize.HorSize = iIAFmpVirtualOutput.Width;
            camInUnitSize.VerSize = iIAFmpVirtualOutput.Height;

            //start DetectGridOnlyImage for each camera 
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                _autoAdjustNative.RmiaDetectGridOnlyImages_Start(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, ref setting, _iPjID, ref camInUnitSize, iicamvir.ICamID);
            }

            var fmpservice = new FmpVirtualControlService();
            // For each axis, the size is divided by setting.graycodes, the base-2 logarithm is
            // taken and the result is rounded up. For example, a 1920×1080 output with graycodes
            // 20 gives 1920/20 = 96, whose log2 is about 6.58, so 7 horizontally, and 1080/20 =
            // 54, whose log2 is about 5.75, so 6 vertically.
            IIAPjCmdValueSet setPat = new IIAPjCmdValueSet();

            //n = graycode 枚数
            //2^n = lightunitsize(Hor)
            int lightunitnumHor = (int)System.Math.Ceiling(System.Math.Log(camInUnitSize.HorSize / setting.graycodes, 2));
            //2^n  = lightunitsize(Ver)
            int lightunitnumVer = (int)System.Math.Ceiling(System.Math.Log(camInUnitSize.VerSize / setting.graycodes, 2));

            //テストパターン数
            int testpattern_num = (lightunitnumHor + lightunitnumVer + 1) * 2;

            (string ValueName, DetectGridImageTypes ImageType)[] testPatterns = { ("",DetectGridImageTypes.DGImgType_Black) };
            // The pattern count is (horizontal bits + vertical bits + 1)×2. The example above
            // gives (7+6+1)×2 = 28, which selects the first table. With graycodes 40 on the same
            // output, 48 gives 6 bits and 27 gives 5 bits, so (6+5+1)×2 = 24 selects the second
            // table. Any other count keeps the single Black entry of the default table.
            switch (testpattern_num)
            {
                // The table for a count of 28 holds Black and White (no-diff), then 14 positive
                // and negative pairs. The first 13 pairs use numbered names and types, and the
                // 14th uses the unnumbered names with the _14 types, so 30 entries are shown in
                // total.
                case 28:
                    testPatterns = [
                            ("Black",DetectGridImageTypes.DGImgType_Black),
                            ("White",DetectGridImageTypes.DGImgType_WhiteNodiff),
                            ("GDTP_POSI_1",DetectGridImageTypes.DGImgType_SIM_POSI_1),
                            ("GDTP_NEGA_1",DetectGridImageTypes.DGImgType_SIM_NEGA_1),
                            ("GDTP_POSI_2",DetectGridImageTypes.DGImgType_SIM_POSI_2),
                            ("GDTP_NEGA_2",DetectGridImageTypes.DGImgType_SIM_NEGA_2),
                            ("GDTP_POSI_3",DetectGridImageTypes.DGImgType_SIM_POSI_3),
                            ("GDTP_NEGA_3",DetectGridImageTypes.DGImgType_SIM_NEGA_3),
                            ("GDTP_POSI_4",DetectGridImageTypes.DGImgType_SIM_POSI_4),
                            ("GDTP_NEGA_4",DetectGridImageTypes.DGImgType_SIM_NEGA_4),
                            ("GDTP_POSI_5",DetectGridImageTypes.DGImgType_SIM_POSI_5),
                            ("GDTP_NEGA_5",DetectGridImageTypes.DGImgType_SIM_NEGA_5),
                            ("GDTP_POSI_6",DetectGridImageTypes.DGImgType_SIM_POSI_6),
                            ("GDTP_NEGA_6",DetectGridImageTypes.DGImgType_SIM_NEGA_6),
                            ("GDTP_POSI_7",DetectGridImageTypes.DGImgType_SIM_POSI_7),
                            ("GDTP_NEGA_7",DetectGridImageTypes.DGImgType_SIM_NEGA_7),
                            ("GDTP_POSI_8",DetectGridImageTypes.DGImgType_SIM_POSI_8),
                            ("GDTP_NEGA_8",DetectGridImageTypes.DGImgType_SIM_NEGA_8),
                            ("GDTP_POSI_9",DetectGridImageTypes.DGImgType_SIM_POSI_9),
                            ("GDTP_NEGA_9",DetectGridImageTypes.DGImgType_SIM_NEGA_9),
                            ("GDTP_POSI_10",DetectGridImageTypes.DGImgType_SIM_POSI_10),
                            ("GDTP_NEGA_10",DetectGridImageTypes.DGImgType_SIM_NEGA_10),
                            ("GDTP_POSI_11",DetectGridImageTypes.DGImgType_SIM_POSI_11),
                            ("GDTP_NEGA_11",DetectGridImageTypes.DGImgType_SIM_NEGA_11),
                            ("GDTP_POSI_12",DetectGridImageTypes.DGImgType_SIM_POSI_12),
                            ("GDTP_NEGA_12",DetectGridImageTypes.DGImgType_SIM_NEGA_12),
                            ("GDTP_POSI_13",DetectGridImageTypes.DGImgType_SIM_POSI_13),
                            ("GDTP_NEGA_13",DetectGridImageTypes.DGImgType_SIM_NEGA_13),
                            ("GDTP_POSI",DetectGridImageTypes.DgImgType_SIM_POSI_14),
                            ("GDTP_NEGA",DetectGridImageTypes.DgImgType_SIM_NEGA_14)
                            ];
                    break;
                // The table for a count of 24 holds Black and White (no-diff), then 12 pairs.
                // Eleven pairs use numbered names and types, and the last uses the unnumbered
                // names with the _12 types, so 26 entries are shown in total.
                case 24:
                    testPatterns = [
                          ("Black",DetectGridImageTypes.DGImgType_Black),
                        ("White",DetectGridImageTypes.DGImgType_WhiteNodiff),
                        ("GDTP_POSI_1",DetectGridImageTypes.DGImgType_SIM_POSI_1),
                        ("GDTP_NEGA_1",DetectGridImageTypes.DGImgType_SIM_NEGA_1),
                        ("GDTP_POSI_2",DetectGridImageTypes.DGImgType_SIM_POSI_2),
                        ("GDTP_NEGA_2",DetectGridImageTypes.DGImgType_SIM_NEGA_2),
                        ("GDTP_POSI_3",DetectGridImageTypes.DGImgType_SIM_POSI_3),
                        ("GDTP_NEGA_3",DetectGridImageTypes.DGImgType_SIM_NEGA_3),
                        ("GDTP_POSI_4",DetectGridImageTypes.DGImgType_SIM_POSI_4),
                        ("GDTP_NEGA_4",DetectGridImageTypes.DGImgType_SIM_NEGA_4),
                        ("GDTP_POSI_5",DetectGridImageTypes.DGImgType_SIM_POSI_5),
                        ("GDTP_NEGA_5",DetectGridImageTypes.DGImgType_SIM_NEGA_5),
                        ("GDTP_POSI_6",DetectGridImageTypes.DGImgType_SIM_POSI_6),
                        ("GDTP_NEGA_6",DetectGridImageTypes.DGImgType_SIM_NEGA_6),
                        ("GDTP_POSI_7",DetectGridImageTypes.DGImgType_SIM_POSI_7),
                        ("GDTP_NEGA_7",DetectGridImageTypes.DGImgType_SIM_NEGA_7),
                        ("GDTP_POSI_8",DetectGridImageTypes.DGImgType_SIM_POSI_8),
                        ("GDTP_NEGA_8",DetectGridImageTypes.DGImgType_SIM_NEGA_8),
                        ("GDTP_POSI_9",DetectGridImageTypes.DGImgType_SIM_POSI_9),
                        ("GDTP_NEGA_9",DetectGridImageTypes.DGImgType_SIM_NEGA_9),
                        ("GDTP_POSI_10",DetectGridImageTypes.DGImgType_SIM_POSI_10),
                        ("GDTP_NEGA_10",DetectGridImageTypes.DGImgType_SIM_NEGA_10),
                        ("GDTP_POSI_11",DetectGridImageTypes.DGImgType_SIM_POSI_11),
                        ("GDTP_NEGA_11",DetectGridImageTypes.DGImgType_SIM_NEGA_11),
                        ("GDTP_POSI",DetectGridImageTypes.DGImgType_SIM_POSI_12),
                        ("GDTP_NEGA",DetectGridImageTypes.DGImgType_SIM_NEGA_12)

                        ];
                    break;
                case 36:
                    //11bit
                    break;

            }

            // Each table entry is shown with setting.graycodes passed to the FMP output. The
            // captured frame is sent with that entry's image type, and _iPjID is passed as the
            // last argument, where the other sequences pass 0.
            setPat.valueIdx = 0;
            for (int i = 0; i < testPatterns.Length; i++)
            {
                setPat.valueName = testPatterns[i].ValueName;
                fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, setting.graycodes, true);

                foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
                {
                    Thread.Sleep(300);
                    // Send CaptureImage
                    pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                    callback.Invoke(iicamvir.ICamID);
                    _autoAdjustNative.RmiaDetectGridOnlyImages_SendCaptureImage(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, (int)testPatterns[i].ImageType, pRmiaImagePict, _iPjID);
                    _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                    pRmiaImagePict = IntPtr.Zero;
                }
            }

            // 黒チャートに変更
            setPat.valueName = "Black";
            // The closing Black uses 0 for the graycode argument, and its frames are discarded as
            // in the other FMP sequences.
            fmpservice.SetTestPattern(iIAFmpVirtualOutput, setPat, 0, true);

            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                Thread.Sleep(300);
                // Send CaptureImage
                pRmiaImagePict = GetVideoFrame(iicamvir.PCamObject);
                callback.Invoke(iicamvir.ICamID);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pRmiaImagePict);
                pRmiaImagePict = IntPtr.Zero;
            }

            // Create Empty GridPoint list
            List<IIADetectGridPoint> detectAllGridPointList = new List<IIADetectGridPoint>();


            // Wait each camera result and save to list
            foreach (IIAService.ServiceModel.IIAFmpVirtualCameraData iicamvir in IIAFmpVirtualCameraData)
            {
                if (_isStopThreadVirtual)
                {
                    break;
                }
                //Create detect gridpoint 
                var detectGridPoint = new IIADetectGridPoint();
                //get status from each camera
                while (true)
                {
                    if (_isStopThreadVirtual)
                    {
                        break;
                    }
                    lStatus = _autoAdjustNative.RmiaDetectGridOnlyImages_GetStatus(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);
                    if (lStatus == 2)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                }

                _autoAdjustNative.RmiaDetectGridOnlyImages_Stop(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);

                if (lStatus == 2)
                {
                    // Get Results of all Pjs
                    var lResultNum = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResultNum(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);

                    //Get results and add to detectGridPointList
                    pRmiaGridAdjustInfo = _autoAdjustNative.RmiaDetectGridOnlyImages_GetResult(_autoAdjustHandle, iicamvir.DGOnlyImageHandle, 0);
                    detectGridPoint.IRmiaGridPoint = pRmiaGridAdjustInfo;
                    detectAllGridPointList.Add(detectGridPoint);
                }

                //Relace Handle DOGOnlyImage
                _autoAdjustNative.ReleaseRmiaDetectGridOnlyImages(_autoAdjustHandle, iicamvir.DGOnlyImageHandle);
            }
            return detectAllGridPointList;
        }
        /// <summary>
        /// ExecuteGeoCorrect.
        /// </summary>
        /// <param name="workFolderPath">work folder path.</param>
        /// <param name="geoIniFileName">output Ini file name.</param>
        /// <param name="autoScreenProject">setting info.</param>
        /// <param name="detectGridPointList">Avg grid point result.</param>
        /// <returns>IIAGeoCorrectResult.</returns>
        public IIAGeoCorrectResult ExecuteGeoCorrect(string workFolderPath,  string geoIniFileName, IIAAutoScreenProject autoScreenProject, List<IIADetectGridPoint> detectGridPointList) {

            // Runs geometric correction for the whole layout. The method builds a native
            // auto-screen project from the projector layout, the camera layout, the cursor and the
            // projection info, attaches that project and the output path to a parameter object,
            // starts the corrector, and polls it every 100 ms with no cancel check and no timeout.
            // The last error goes into ErrorCode and no exception is raised. For each corrector
            // result it copies the edge-blend tags and one warp data entry holding red, green and
            // blue position grids. It also stores the handle of lookup table index 0.
            int lStatus = 0;

            // Get ProjectorLayout info
            var horNum = autoScreenProject.ProjectorLayout.HorNum;
            var stackNum = autoScreenProject.ProjectorLayout.StackNum;
            // The project service builds the native layouts and the cursor from the managed
            // project. This method releases them at the end.
            var service = new AutoScreenProjectService();
            // Create Output result
            IIAGeoCorrectResult geoAdjustResult = new IIAGeoCorrectResult();
            List<IIAGeoCorrectResultPj> geoAdjustInfoResultList = new List<IIAGeoCorrectResultPj>();
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;

            // Create RmiaGeoCorrect
            var pRmiaGeoCorrect = _autoAdjustNative.CreateRmiaGeoCorrect(_autoAdjustHandle);
            var pRmiaAutoScreenProject = _autoAdjustNative.CreateRmiaAutoScreenProject(_autoAdjustHandle);

            // Create RmiaProjectionInfo
            RmiaProjectionInfo projectionInfo;
            projectionInfo.EdgeBlendOverlap.Width = autoScreenProject.ProjectionInfo.EdgeBlendOverlap.Width;

            // Create RmiaGeoCorrectParam
            var pRmiaGeoCorrectParam = _autoAdjustNative.CreateRmiaGeoCorrectParam(_autoAdjustHandle);
            // Initialize is applied to the parameter object twice. Both calls come before the path
            // and the project are attached, and the layouts and cursor are attached to the
            // auto-screen project rather than to the parameter object.
            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, pRmiaGeoCorrectParam);

            // Create ProjecotLayout
            var pPjLayout = service.CreateProjectorLayout(autoScreenProject);
            // The layout type and projector type are set on the projector layout handle before it
            // is attached to the auto-screen project.
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorLayoutType(_autoAdjustHandle, pPjLayout, autoScreenProject.ProjectorLayout.LayoutType);
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorType(_autoAdjustHandle, pPjLayout, autoScreenProject.ProjectorLayout.ProjectorType);
            _autoAdjustNative.RmiaAutoScreenProject_SetProjectionInfo(_autoAdjustHandle, pRmiaAutoScreenProject, autoScreenProject.ProjectionInfo);

            // Create CameraLayout
            var pCamLayout = service.CreateCameraLayout(autoScreenProject);
            // The cursor is created from the project and attached to the auto-screen project
            // together with both layouts. It is released at the end with them.
            var pCursor = service.CreateCursor(autoScreenProject);
            _autoAdjustNative.RmiaAutoScreenProject_SetCameraLayout(_autoAdjustHandle, pRmiaAutoScreenProject, pCamLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetRmiaProjectorLayout(_autoAdjustHandle, pRmiaAutoScreenProject, pPjLayout);

            // Create Cursor
            _autoAdjustNative.RmiaAutoScreenProject_SetCursor(_autoAdjustHandle, pRmiaAutoScreenProject, pCursor);
            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, pRmiaGeoCorrectParam);


            // The work folder and the output file name go to the parameter object, which the
            // corrector receives at Start.
            _autoAdjustNative.RmiaGeoCorrectParam_SetGeoPathParam(_autoAdjustHandle, pRmiaGeoCorrectParam, workFolderPath, geoIniFileName);
            _autoAdjustNative.RmiaGeoCorrectParam_SetAutoScreenProject(_autoAdjustHandle, pRmiaGeoCorrectParam, pRmiaAutoScreenProject);

            // RmiaGeoCorrect_Start
            _autoAdjustNative.RmiaGeoCorrect_Start(_autoAdjustHandle, pRmiaGeoCorrect, pRmiaGeoCorrectParam);
            // The wait loop has neither a cancel flag nor a timeout, so it returns only when the
            // status reads 2.
            while (true)
            {
                lStatus = _autoAdjustNative.RmiaGeoCorrect_GetStatus(_autoAdjustHandle, pRmiaGeoCorrect);
                if (lStatus == 2)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            _autoAdjustNative.RmiaGeoCorrect_Stop(_autoAdjustHandle, pRmiaGeoCorrect);
            // ErrorCode is read after Stop and stored whatever its value. Callers must inspect it
            // to detect a failed correction.
            geoAdjustResult.ErrorCode = _autoAdjustNative.RmiaGeoCorrect_GetLastError(_autoAdjustHandle, pRmiaGeoCorrect);

            if (lStatus == 2)
            {
                // Get Results of all Pjs
                var lResultNum = _autoAdjustNative.RmiaGeoCorrect_GetResultNum(_autoAdjustHandle, pRmiaGeoCorrect);
                // Each corrector result index produces one IIAGeoCorrectResultPj, in index order.
                for (int iPj = 0; iPj < lResultNum; iPj++)
                {
                    pRmiaGridAdjustInfo = _autoAdjustNative.RmiaGeoCorrect_GeoAdjustInfoGetResult(_autoAdjustHandle, pRmiaGeoCorrect, iPj);

                    // Get Blend Info
                    RmiaGeoEdgeBlendSettingTag geoEBSettingTag;
                    geoEBSettingTag = new RmiaGeoEdgeBlendSettingTag();
                    RmiaGeoEdgeBlendLocationTag geoEBLocationTag;
                    geoEBLocationTag = new RmiaGeoEdgeBlendLocationTag();
                    RmiaGeoEdgeBlendBrightInsideTag geoEBBrightInsideTag;
                    geoEBBrightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
                    RmiaGeoEdgeBlendGammaDataTag geoEBGammaDataTag;
                    geoEBGammaDataTag = new RmiaGeoEdgeBlendGammaDataTag();
                    // The four edge-blend tags are filled by reference from the result handle and
                    // copied into the projector result unchanged.
                    _pjDeviceNative.RmiaGeoAdjustInfo_GetEdgeBlendInfo(_pjDeviceHandle, pRmiaGridAdjustInfo, ref geoEBSettingTag, ref geoEBLocationTag, ref geoEBBrightInsideTag, ref geoEBGammaDataTag);

                    IIAGeoCorrectResultPj geoAdjustInfoResult = new IIAGeoCorrectResultPj();
                    int unitSizeX = 0;
                    int unitSizeY = 0;
                    RmiaPosition2D point;
                    point = new RmiaPosition2D();
                    IIAWarpData warpData = new IIAWarpData();  
                    warpData.IRmiaGeoAdjustInfo = pRmiaGridAdjustInfo;
                    //3 color
                    for (int iRGB = 0; iRGB < 3; iRGB++)
                    {
                        // Channel indices 0, 1 and 2 fill the R, G and B fields. The result handle
                        // and the channel handles are stored as well, alongside the copied
                        // positions.
                        var pRmiaGeoOtherScreenTag = _pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(_pjDeviceHandle, pRmiaGridAdjustInfo, iRGB);
                        // Get WarpData
                        if (iRGB == 0)
                        {
                            warpData.IRmiaGeoOtherScreenTagR = pRmiaGeoOtherScreenTag;
                        }
                        else if (1 == iRGB)
                        {
                            warpData.IRmiaGeoOtherScreenTagG = pRmiaGeoOtherScreenTag;
                        }
                        else if (2 == iRGB) 
                        {
                            warpData.IRmiaGeoOtherScreenTagB = pRmiaGeoOtherScreenTag;
                        }
                        // The unit size is read for each channel, and GridSizeHor and GridSizeVer
                        // are overwritten every time, so they end up holding the size of channel
                        // 2.
                        _pjDeviceNative.RmiaGeoOtherScreenTag_GetUnitSize(_pjDeviceHandle, pRmiaGeoOtherScreenTag, ref unitSizeX, ref unitSizeY);
                        warpData.GridSizeHor = unitSizeX;
                        warpData.GridSizeVer = unitSizeY;
                        // Positions are stored at [row Y, column X]. For example, a 17 by 10 unit
                        // grid takes 170 position reads per channel and 510 per projector.
                        for (int iPointX = 0; iPointX < unitSizeX; iPointX++)
                        {
                            for (int iPointY = 0; iPointY < unitSizeY; iPointY++)
                            {
                                _pjDeviceNative.RmiaGeoOtherScreenTag_GetScreenPos(_pjDeviceHandle, pRmiaGeoOtherScreenTag, iPointY, iPointX, ref point);
                                if (iRGB == 0)
                                {
                                    warpData.WarpDataR[iPointY, iPointX] = point;
                                }
                                else if (1 == iRGB)
                                {
                                    warpData.WarpDataG[iPointY, iPointX] = point;
                                }
                                else if (2 == iRGB)
                                {
                                    warpData.WarpDataB[iPointY, iPointX] = point;
                                }
                            }
                        }
                    }
                    // Each projector result receives exactly one warp data entry, which holds all
                    // three channels.
                    geoAdjustInfoResult.WarpDataList.Add(warpData);
                    

                    geoAdjustInfoResult.EdgeBlendData.EBSettingTag = geoEBSettingTag;
                    geoAdjustInfoResult.EdgeBlendData.EBLocationTag = geoEBLocationTag;
                    geoAdjustInfoResult.EdgeBlendData.EBBrightInsideTag = geoEBBrightInsideTag;
                    geoAdjustInfoResult.EdgeBlendData.EBGammaDataTag = geoEBGammaDataTag;
                    // Projector results are appended in corrector index order. The corrector
                    // result count sets their number, not the layout.
                    geoAdjustResult.GCResultPjList.Add(geoAdjustInfoResult);
                }
                // Get Result of LookUpTable
                var pLookUpTable0 = _autoAdjustNative.RmiaGeoCorrect_LookUpTableListGetResult(_autoAdjustHandle, pRmiaGeoCorrect, 0);

                // Set Result of LookUpTable
                geoAdjustResult.IRmiaLookUpTableList = pLookUpTable0;

            }
            // The layouts, cursor, auto-screen project and parameters are released here, after
            // every value has been copied into the managed result.
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pPjLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pCamLayout);
            _autoAdjustNative.ReleaseRmiaCursor(_autoAdjustHandle, pCursor);
            _autoAdjustNative.ReleaseRmiaAutoScreenProject(_autoAdjustHandle, pRmiaAutoScreenProject);
            _autoAdjustNative.ReleaseRmiaGeoCorrectParam(_autoAdjustHandle, pRmiaGeoCorrectParam);
            return geoAdjustResult;
        }

        /// <summary>
        /// ExecuteGeoRecalib.
        /// </summary>
        /// <param name="workFolderPath">work folder path.</param>
        /// <param name="geoIniFileName">output Ini file name.</param>
        /// <param name="autoScreenProject">setting info.</param>
        /// <param name="detectGridPointList">Avg grid point result.</param>
        /// <returns>IIAGeoCorrectResult.</returns>
        public IIAGeoCorrectResult ExecuteGeoRecalib(string workFolderPath, string geoIniFileName, IIAAutoScreenProject autoScreenProject, List<IIADetectGridPoint> detectGridPointList, List<IIADetectMarker> detectMarkerList) {

            // Recalibration follows the same correction steps with these differences: the camera
            // live view runs around the corrector, the layout type and projector type are not set,
            // ErrorCode is not filled, and the corrector itself is released at the end. Each
            // projector result is linked to the PjObject at the same index in detectGridPointList.
            // That list must therefore have at least as many entries as the corrector reports
            // results, or indexing throws an ArgumentOutOfRangeException.
            int lStatus = 0;
            // Get ProjectorLayout info
            var horNum = autoScreenProject.ProjectorLayout.HorNum;
            var stackNum = autoScreenProject.ProjectorLayout.StackNum;
            var service = new AutoScreenProjectService();

            // Create Output result
            IIAGeoCorrectResult geoAdjustResult = new IIAGeoCorrectResult();
            List<IIAGeoCorrectResultPj> geoAdjustInfoResultList = new List<IIAGeoCorrectResultPj>();
            IntPtr pRmiaGridAdjustInfo = IntPtr.Zero;

            // Create RmiaGeoCorrect
            var pRmiaGeoCorrect = _autoAdjustNative.CreateRmiaGeoCorrect(_autoAdjustHandle);
            var pRmiaAutoScreenProject = _autoAdjustNative.CreateRmiaAutoScreenProject(_autoAdjustHandle);

            // Create RmiaProjectionInfo
            RmiaProjectionInfo projectionInfo;
            projectionInfo.EdgeBlendOverlap.Width = autoScreenProject.ProjectionInfo.EdgeBlendOverlap.Width;

            // Create RmiaGeoCorrectParam
            var pRmiaGeoCorrectParam = _autoAdjustNative.CreateRmiaGeoCorrectParam(_autoAdjustHandle);
            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, pRmiaGeoCorrectParam);

            // Create ProjecotLayout
            var pPjLayout = service.CreateProjectorLayout(autoScreenProject);
            _autoAdjustNative.RmiaAutoScreenProject_SetProjectionInfo(_autoAdjustHandle, pRmiaAutoScreenProject, autoScreenProject.ProjectionInfo);
            // Create CameraLayout
            var pCamLayout = service.CreateCameraLayout(autoScreenProject);
            // The camera live view is started with the corrector handle after the camera layout is
            // built, and it is stopped only after all results are copied.
            service.CameraStartLive(autoScreenProject, pRmiaGeoCorrect);
            var pCursor = service.CreateCursor(autoScreenProject);
            _autoAdjustNative.RmiaAutoScreenProject_SetCameraLayout(_autoAdjustHandle, pRmiaAutoScreenProject, pCamLayout);
            _autoAdjustNative.RmiaAutoScreenProject_SetRmiaProjectorLayout(_autoAdjustHandle, pRmiaAutoScreenProject, pPjLayout);

            // Create Cursor
            _autoAdjustNative.RmiaAutoScreenProject_SetCursor(_autoAdjustHandle, pRmiaAutoScreenProject, pCursor);
            _autoAdjustNative.RmiaGeoCorrectParam_Initialize(_autoAdjustHandle, pRmiaGeoCorrectParam);


            _autoAdjustNative.RmiaGeoCorrectParam_SetGeoPathParam(_autoAdjustHandle, pRmiaGeoCorrectParam, workFolderPath, geoIniFileName);
            _autoAdjustNative.RmiaGeoCorrectParam_SetAutoScreenProject(_autoAdjustHandle, pRmiaGeoCorrectParam, pRmiaAutoScreenProject);

            // RmiaGeoCorrect_Start
            _autoAdjustNative.RmiaGeoCorrect_Start(_autoAdjustHandle, pRmiaGeoCorrect, pRmiaGeoCorrectParam);
            while (true)
            {
                lStatus = _autoAdjustNative.RmiaGeoCorrect_GetStatus(_autoAdjustHandle, pRmiaGeoCorrect);
                if (lStatus == 2)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            _autoAdjustNative.RmiaGeoCorrect_Stop(_autoAdjustHandle, pRmiaGeoCorrect);


            if (lStatus == 2)
            {

                // Get Results of all Pjs
                var lResultNum = _autoAdjustNative.RmiaGeoCorrect_GetResultNum(_autoAdjustHandle, pRmiaGeoCorrect);
                for (int iPj = 0; iPj < lResultNum; iPj++)
                {
                    pRmiaGridAdjustInfo = _autoAdjustNative.RmiaGeoCorrect_GeoAdjustInfoGetResult(_autoAdjustHandle, pRmiaGeoCorrect, iPj);

                    // Get Blend Info
                    RmiaGeoEdgeBlendSettingTag geoEBSettingTag;
                    geoEBSettingTag = new RmiaGeoEdgeBlendSettingTag();
                    RmiaGeoEdgeBlendLocationTag geoEBLocationTag;
                    geoEBLocationTag = new RmiaGeoEdgeBlendLocationTag();
                    RmiaGeoEdgeBlendBrightInsideTag geoEBBrightInsideTag;
                    geoEBBrightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
                    RmiaGeoEdgeBlendGammaDataTag geoEBGammaDataTag;
                    geoEBGammaDataTag = new RmiaGeoEdgeBlendGammaDataTag();
                    _pjDeviceNative.RmiaGeoAdjustInfo_GetEdgeBlendInfo(_pjDeviceHandle, pRmiaGridAdjustInfo, ref geoEBSettingTag, ref geoEBLocationTag, ref geoEBBrightInsideTag, ref geoEBGammaDataTag);

                    IIAGeoCorrectResultPj geoAdjustInfoResult = new IIAGeoCorrectResultPj();
                    // Results and detectGridPointList entries are matched by index, so the list
                    // order must follow the corrector's result order.
                    geoAdjustInfoResult.PjObject = detectGridPointList[iPj].PjObject;
                    int unitSizeX = 0;
                    int unitSizeY = 0;
                    RmiaPosition2D point;
                    point = new RmiaPosition2D();
                    IIAWarpData warpData = new IIAWarpData();
                    warpData.IRmiaGeoAdjustInfo = pRmiaGridAdjustInfo;
                    for (int iRGB = 0; iRGB < 3; iRGB++)
                    {
                        var pRmiaGeoOtherScreenTag = _pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(_pjDeviceHandle, pRmiaGridAdjustInfo, iRGB);
                        // Get WarpData
                        if (iRGB == 0)
                        {
                            warpData.IRmiaGeoOtherScreenTagR = pRmiaGeoOtherScreenTag;
                        }
                        else if (1 == iRGB)
                        {
                            warpData.IRmiaGeoOtherScreenTagG = pRmiaGeoOtherScreenTag;
                        }
                        else if (2 == iRGB)
                        {
                            warpData.IRmiaGeoOtherScreenTagB = pRmiaGeoOtherScreenTag;
                        }
                        _pjDeviceNative.RmiaGeoOtherScreenTag_GetUnitSize(_pjDeviceHandle, pRmiaGeoOtherScreenTag, ref unitSizeX, ref unitSizeY);
                        warpData.GridSizeHor = unitSizeX;
                        warpData.GridSizeVer = unitSizeY;
                        for (int iPointX = 0; iPointX < unitSizeX; iPointX++)
                        {
                            for (int iPointY = 0; iPointY < unitSizeY; iPointY++)
                            {
                                _pjDeviceNative.RmiaGeoOtherScreenTag_GetScreenPos(_pjDeviceHandle, pRmiaGeoOtherScreenTag, iPointY, iPointX, ref point);
                                if (iRGB == 0)
                                {
                                    warpData.WarpDataR[iPointY, iPointX] = point;
                                }
                                else if (1 == iRGB)
                                {
                                    warpData.WarpDataG[iPointY, iPointX] = point;
                                }
                                else if (2 == iRGB)
                                {
                                    warpData.WarpDataB[iPointY, iPointX] = point;
                                }
                            }
                        }
                    }
                    geoAdjustInfoResult.WarpDataList.Add(warpData);


                    geoAdjustInfoResult.EdgeBlendData.EBSettingTag = geoEBSettingTag;
                    geoAdjustInfoResult.EdgeBlendData.EBLocationTag = geoEBLocationTag;
                    geoAdjustInfoResult.EdgeBlendData.EBBrightInsideTag = geoEBBrightInsideTag;
                    geoAdjustInfoResult.EdgeBlendData.EBGammaDataTag = geoEBGammaDataTag;

                    geoAdjustResult.GCResultPjList.Add(geoAdjustInfoResult);
                }
                // Get Result of LookUpTable
                var pLookUpTable0 = _autoAdjustNative.RmiaGeoCorrect_LookUpTableListGetResult(_autoAdjustHandle, pRmiaGeoCorrect, 0);

                // Set Result of LookUpTable
                geoAdjustResult.IRmiaLookUpTableList = pLookUpTable0;
            }

            // Stopping the live view is paired with the start above, using the same corrector
            // handle.
            service.CameraStopLive(autoScreenProject, pRmiaGeoCorrect);

            // Release Resource
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pPjLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pCamLayout);
            _autoAdjustNative.ReleaseRmiaCursor(_autoAdjustHandle, pCursor);
            _autoAdjustNative.ReleaseRmiaAutoScreenProject(_autoAdjustHandle, pRmiaAutoScreenProject);
            _autoAdjustNative.ReleaseRmiaGeoCorrectParam(_autoAdjustHandle, pRmiaGeoCorrectParam);
            // Unlike the correction method, recalibration also releases the corrector handle after
            // reading from it.
            _autoAdjustNative.ReleaseRmiaGeoCorrect(_autoAdjustHandle, pRmiaGeoCorrect);
            return geoAdjustResult;
        }

        /// <summary>
        /// GetVideoFrameAsync.
        /// </summary>
        /// <param name="iiaCamObject">camera object.</param>
        /// <param name="callback">receives the resized frame, or IntPtr.Zero when no frame arrived.</param>
        private void GetVideoFrameAsync(IIACamObject iiaCamObject, Action<IntPtr> callback) {

            // Grabs one frame on a thread-pool task and passes the resized buffer to the callback.
            // After the receiver is switched off, cleared and switched on, the task tries up to
            // 100 reads 100 ms apart and passes IntPtr.Zero if none succeeds. On success it
            // switches the receiver off, resizes the frame and releases the raw frame, and the
            // callback then owns the resized buffer.
            var textrueReceiver = iiaCamObject.CamVirtual.TextureReceiver;
            IntPtr firstVideoFrame = IntPtr.Zero;
            IntPtr pResiezeVideoFrame = IntPtr.Zero;
            uint camResWidth = (uint)iiaCamObject.CamResolution.Width;
            uint camResHeight = (uint)iiaCamObject.CamResolution.Height;

            // The method returns as soon as the task is queued. The callback, running on the
            // task's thread, is the only completion signal.
            Task.Run(()=>{
                _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, false);
                _iIAUnityCommunicationNative.ClearReceiverCache(textrueReceiver);
                _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, true);
                int retryCount = 0;
                while (true)
                {
                    firstVideoFrame = _iIAUnityCommunicationNative.GetVideoFrame(textrueReceiver);
                    if (firstVideoFrame != IntPtr.Zero)
                    {
                        break;
                    }
                    // After the 100th empty read the loop exits without another sleep, so a
                    // timeout includes 99 sleeps, about 9.9 s.
                    retryCount++;
                    if (retryCount >= 100) {
                        break;
                    }
                    Thread.Sleep(100);
                }

                IntPtr pResizeVideoFrame = IntPtr.Zero;
                // On timeout the resize and release are skipped and Zero is passed on. On success
                // the resized pointer is copied into the variable given to the callback.
                if (firstVideoFrame != IntPtr.Zero)
                {
                    _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, false);
                // The resize writes a new buffer at the camera resolution into the out pointer.
                // The raw frame is released separately just afterwards.
                _autoAdjustNative.RmiaImageUtility_RmiaImage_ResizeVideoFrame(_autoAdjustHandle, _rmiaImageUtility,firstVideoFrame, camResWidth, camResHeight,ref pResiezeVideoFrame);

                // Release memory
                pResizeVideoFrame = pResiezeVideoFrame;
                RemoveLockAndRelease(textrueReceiver, firstVideoFrame);
                }
                if (callback != null)
                {
                    callback(pResizeVideoFrame);
                }
            });

        }

        /// <summary>
        /// GetVideoFrame.
        /// </summary>
        /// <param name="iiaCamObject">camera object.</param>
        /// <returns>IntPtr.</returns>
        private IntPtr GetVideoFrame(IIACamObject iiaCamObject) {
            // A synchronous version of the frame grab. It polls every 10 ms with no retry limit,
            // so it blocks until the receiver yields a frame. The returned resized buffer belongs
            // to the caller, who must release it with RmiaImageUtility_ReleaseResizeVideoFrame, as
            // every caller in this class does right after sending or saving it.
            var textrueReceiver = iiaCamObject.CamVirtual.TextureReceiver;
            IntPtr firstVideoFrame = IntPtr.Zero;
            uint camResWidth = (uint)iiaCamObject.CamResolution.Width;
            uint camResHeight = (uint)iiaCamObject.CamResolution.Height;

            // Every grab begins by switching the receiver off, calling ClearReceiverCache and
            // switching it back on, before any read. It does not take whatever frame the receiver
            // already held.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, false);
            _iIAUnityCommunicationNative.ClearReceiverCache(textrueReceiver);
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, true);
            while (true)
            {
                firstVideoFrame = _iIAUnityCommunicationNative.GetVideoFrame(textrueReceiver);
                if (firstVideoFrame != IntPtr.Zero)
                {
                    break;
                }
                Thread.Sleep(10);
            }
            // The receiver is switched off right after the first non-zero frame is read, before
            // the resize.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textrueReceiver, false);
            // Resize texture
            IntPtr pResizeVideoFrame = IntPtr.Zero;
            _autoAdjustNative.RmiaImageUtility_RmiaImage_ResizeVideoFrame(_autoAdjustHandle, _rmiaImageUtility, firstVideoFrame, camResWidth,camResHeight, ref pResizeVideoFrame);
            // Release memory
            RemoveLockAndRelease(iiaCamObject.CamVirtual.TextureReceiver, firstVideoFrame);

            // The raw frame has already gone back through RemoveLockAndRelease, so only the
            // resized buffer leaves this method.
            return pResizeVideoFrame;
        }

        /// <summary>
        /// Builds a virtual camera on the given texture receiver, limited to the capture range from
        /// the four index arguments. It waits 1 s and then grabs a frame asynchronously. On success
        /// the frame is written to savePath at the configured resolution, the buffer is released
        /// and the callback receives true. If no frame arrives in time the callback receives false.
        /// A null callback is allowed on both paths.
        /// </summary>
        public void DoCameraCaptureAsync(string contentsId, CameraObject camObject, int horStrX, int horEndX, int verStrX, int verEndY, string savePath, Action<bool> callBack) {
            //Create Cam object
            var camService = new CamVirtualControlService();
            // Create RmiaCaptureRange
            RmiaCaptureRange captureRange;
            captureRange.lHorStartIdx = horStrX;
            captureRange.lHorEndIdx = horEndX;
            captureRange.lVerStartIdx = verStrX;
            captureRange.lVerEndIdx = verEndY;
            // The capture range and the receiver are fixed when the virtual camera is created, and
            // the resolution for the resize comes from the camera's settings.
            var camVirtual = camService.CreateCamVirtual(camObject.TextureReceiver, captureRange);
            // Create IIACamObject
            var camObj = new IIACamObject();
            camObj.CamVirtual = camVirtual;
            camObj.CamResolution = new Resolution() { Width = camObject.SettingInfo.ResolutionWidth, Height = camObject.SettingInfo.ResolutionHeight};

            // The 1 s wait blocks the calling thread before the asynchronous grab is queued.
            Thread.Sleep(1000);
            GetVideoFrameAsync(camObj,new System.Action<IntPtr>((IntPtr iIVideoFramePtr) =>
            {
                if(iIVideoFramePtr == IntPtr.Zero)
                {
                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    return;
                }
                _autoAdjustNative.RmiaImageUtility_RmiaImage_PutImageFile(_autoAdjustHandle, _rmiaImageUtility, iIVideoFramePtr, savePath, camObject.SettingInfo.ResolutionWidth, camObject.SettingInfo.ResolutionHeight);
                _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, iIVideoFramePtr);
                if (callBack != null)
                {
                    callBack(true);
                }
            }));
        }

        /// <summary>
        /// The synchronous counterpart of the asynchronous capture. It builds the same ranged
        /// virtual camera, blocks in GetVideoFrame until a frame arrives, writes it to savePath and
        /// releases the buffer. Because the grab has no time limit, this call does not return if no
        /// frame ever arrives.
        /// </summary>
        public void DoCameraCapture(string contentsId, CameraObject camObject, int horStrX, int horEndX, int verStrX, int verEndY, string savePath) {
            //Create Cam object
            var camService = new CamVirtualControlService();
            // Create RmiaCaptureRange
            RmiaCaptureRange captureRange;
            captureRange.lHorStartIdx = horStrX;
            captureRange.lHorEndIdx = horEndX;
            captureRange.lVerStartIdx = verStrX;
            captureRange.lVerEndIdx = verEndY;
            var camVirtual = camService.CreateCamVirtual(camObject.TextureReceiver, captureRange);
            // Create IIACamObject
            var camObj = new IIACamObject();
            camObj.CamVirtual = camVirtual;
            camObj.CamResolution = new Resolution() { Width = camObject.SettingInfo.ResolutionWidth,Height = camObject.SettingInfo.ResolutionHeight };

            IntPtr pResiezeVideoFrame = IntPtr.Zero;
            // The resized buffer from GetVideoFrame is owned here and released right after the
            // file is written.
            pResiezeVideoFrame = GetVideoFrame(camObj);
            //camera image get
            _autoAdjustNative.RmiaImageUtility_RmiaImage_PutImageFile(_autoAdjustHandle, _rmiaImageUtility, pResiezeVideoFrame, savePath, camObject.SettingInfo.ResolutionWidth, camObject.SettingInfo.ResolutionHeight);
            //Release memory
            _autoAdjustNative.RmiaImageUtility_ReleaseResizeVideoFrame(_autoAdjustHandle, pResiezeVideoFrame);
        }

        /// <summary>
        /// Passes the receiver and the raw frame to the communication library, so both grab paths
        /// return raw frames in the same way after resizing.
        /// </summary>
        private void RemoveLockAndRelease(IntPtr textrueReceiver, IntPtr iVideoFrame) {
            _iIAUnityCommunicationNative.RemoveLockAndRelease(textrueReceiver, iVideoFrame);
        }
    }
}
