/*
 * Runs automatic black-level correction, or a black-level check, across the projectors of an
 * auto-screen project and returns an IIABlackLevelResult for each native result. Both runs follow
 * the same sequence: create the native job and its parameter, attach projector and camera layouts
 * built by AutoScreenProjectService, start camera live capture, apply the setting, start the job,
 * poll its status every 100 ms, stop it, convert each result into edge-blend and black-level tags
 * plus the projector it belongs to, then stop live capture and release the native objects.
 * Correction can be cancelled by StopBlackCorrectDevice through the shared isCancel flag, which
 * the poll loop reads; the check has no such exit. The three native libraries are initialized in
 * the constructor and finished in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
namespace LorviZa.Service
{
    public class AutoBlackLevelService
    {
        private IIAAutoAdjustNative _autoAdjustNative;    /*!< IIAAutoAdjust wrapper. */
        /// <summary>
        /// Passed to every _autoAdjustNative call; the jobs, parameters and layouts below are
        /// released through it.
        /// </summary>
        private IntPtr _autoAdjustHandle;  /*!< IIAAutoAdjust instance handle.       */

        private IIAPjDeviceNative _pjDeviceNative;    /*!< IIAPjDevice wrapper. */
        /// <summary>
        /// Used to read tags and the name index from each black-level result handle.
        /// </summary>
        private IntPtr _pjDeviceHandle;  /*!< IIAPjDevice instance handle.       */

        private IIAImageProviderNative _imageProviderNative;    /*!< IIAImageProvider wrapper. */
        private IntPtr _imageProviderHandle;  /*!< IIAImageProvider instance handle.       */

        /// <summary>
        /// Set by StopBlackCorrectDevice and read once per poll in ExecuteBlackCorrectDevice, which
        /// clears it at the start of each run.
        /// </summary>
        private bool isCancel;

        public AutoBlackLevelService()
        {
            //-----------------------------------------------------------------------------
            // Create wrapper and initialize.
            //-----------------------------------------------------------------------------
            _autoAdjustNative = new IIAAutoAdjustNative();
            // Each wrapper is initialized right after it is created; the handle it returns is the
            // one Dispose later passes to FinishLibrary.
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();

            _pjDeviceNative = new IIAPjDeviceNative();
            _pjDeviceHandle = _pjDeviceNative.InitLibrary();

            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        public void Initialize()
        {

        }

        /// <summary>
        /// Executes the black correct device.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="autoScreenProject">The automatic screen project.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="callback">The load image callback.</param>
        /// <returns></returns>
        public List<IIABlackLevelResult> ExecuteBlackCorrectDevice(RmiaBlackCorrectSettingParam setting , IIAAutoScreenProject autoScreenProject ,ref int errorCode, OnBlackCorrectLoadImageCallBack callback = null)
        {
            // Layout sizes used later to turn each result's nameIndex back into a projector
            // position; both must be nonzero, since they divide.
            int horNum = autoScreenProject.ProjectorLayout.HorNum;
            int stackNum = autoScreenProject.ProjectorLayout.StackNum;

            // A new helper per run builds the native layouts and drives the cameras' live capture
            // for the project.
            AutoScreenProjectService asService = new AutoScreenProjectService();

            List<IIABlackLevelResult> result = new List<IIABlackLevelResult>();

            //-----------------------------------------------------------------------------
            // Create RmiaBlackCorrect instance and rmia parameter instance.
            //-----------------------------------------------------------------------------
            isCancel = false;
            // Both handles are released at the end of the method, after live capture is stopped
            // and the results are read.
            IntPtr rmiaBlackCorrectHandle = _autoAdjustNative.CreateRmiaBlackCorrect(_autoAdjustHandle);
            IntPtr rmiaBlackCorrectParamHandle = _autoAdjustNative.CreateRmiaBlackCorrectParam(_autoAdjustHandle);

            //-----------------------------------------------------------------------------
            // Initialize rmia parameter
            //-----------------------------------------------------------------------------

            _autoAdjustNative.RmiaBlackCorrectParam_Initialize(_autoAdjustHandle,rmiaBlackCorrectParamHandle);

            //-----------------------------------------------------------------------------
            // Create rmia object and set it to rmia parameter:
            //   - RmiaProjectorLayout instance and projector layout.
            //   - RmiaCameraLayout instance and camera layout.
            //-----------------------------------------------------------------------------
            IntPtr projectorLayoutHandle = asService.CreateProjectorLayout(autoScreenProject);

            _autoAdjustNative.RmiaBlackCorrectParam_SetProjectorLayout(_autoAdjustHandle,
                rmiaBlackCorrectParamHandle,
                projectorLayoutHandle
            );

           
            IntPtr cameraLayoutHandle = asService.CreateCameraLayout(autoScreenProject);


            // Live capture is started against the correction handle before the camera layout and
            // setting are attached and before the job is started.
            asService.CameraStartLive(autoScreenProject, rmiaBlackCorrectHandle);

            // The camera layout was created before live capture started but is attached to the
            // parameter only now.
            _autoAdjustNative.RmiaBlackCorrectParam_SetCameraLayout(_autoAdjustHandle,
                rmiaBlackCorrectParamHandle,
                cameraLayoutHandle
            );
            
            // setting is passed by reference; this method does not read it again afterwards.
            _autoAdjustNative.RmiaBlackCorrectParam_SetBlackCorrectSettingParam(_autoAdjustHandle,
                rmiaBlackCorrectParamHandle,
                ref setting
            );

            //-----------------------------------------------------------------------------
            // Start black correction.
            //-----------------------------------------------------------------------------
            _autoAdjustNative.RmiaBlackCorrect_Start(_autoAdjustHandle,
                rmiaBlackCorrectHandle,
                rmiaBlackCorrectParamHandle
            );

            // The load-image callback is registered only when one was given, and only after the
            // job has been started.
            if (callback != null)
            {
                _autoAdjustNative.RmiaDetectGrid_Start_BlackCorrectLoadImageCallBack(_autoAdjustHandle,
                    rmiaBlackCorrectHandle, 
                    callback
                );
            }


            //-----------------------------------------------------------------------------
            // Check status of black correction.
            //-----------------------------------------------------------------------------
            while (true)
            {
                // Cancel is checked before every status read, so StopBlackCorrectDevice ends the
                // wait by the next poll, about 100 ms later, and errorCode is then left as the
                // caller passed it.
                if(isCancel == true)
                {
                    break;
                }

                // Any status other than 2 keeps waiting; on 2 the job's last inner error is copied
                // into errorCode and the loop ends. The only other exit is cancel.
                if (_autoAdjustNative.RmiaBlackCorrect_GetStatus(_autoAdjustHandle,
                    rmiaBlackCorrectHandle
                ) != 2)
                {
                    Thread.Sleep(100);
                    continue;
                }

                //-----------------------------------------------------------------------------
                // If an error has occurred, get the error information
                //-----------------------------------------------------------------------------
                errorCode = _autoAdjustNative.RmiaBlackCorrect_GetLastInnerError(_autoAdjustHandle,
                    rmiaBlackCorrectHandle
                );

                break;
            }

            //-----------------------------------------------------------------------------
            // Stop black correction.
            //-----------------------------------------------------------------------------
            _autoAdjustNative.RmiaBlackCorrect_Stop(_autoAdjustHandle,
                rmiaBlackCorrectHandle
            );

            // Results are read only when the run was not cancelled; a cancelled run still stops
            // live capture and releases every handle, but returns an empty list.
            if (isCancel == false)
            {

                //-----------------------------------------------------------------------------
                // Get result of black correction.
                //-----------------------------------------------------------------------------
                int blackLevelResultNum = _autoAdjustNative.RmiaBlackCorrect_GetResultNum(_autoAdjustHandle,
                    rmiaBlackCorrectHandle
                );

                // One IIABlackLevelResult per index; the info handle from the job is stored on it
                // as is, and the tags are copied out of that handle.
                for (int i = 0; i < blackLevelResultNum; i++)
                {
                    IIABlackLevelResult blackLevelResult = new IIABlackLevelResult();

                    //-----------------------------------------------------------------------------
                    // Get Black Level info
                    //-----------------------------------------------------------------------------
                    var rmiaGeoBlackLevelInfoHandle = _autoAdjustNative.RmiaBlackCorrect_Result(_autoAdjustHandle,
                        rmiaBlackCorrectHandle,
                        i
                    );
                    blackLevelResult.BlackLevelData.IRmiaGeoBlackLevelInfo = rmiaGeoBlackLevelInfoHandle;
                    //-----------------------------------------------------------------------------
                    // Get EdgeBlend SettingInfo & LocationInfo & BrightInsideInfo & BrightOutsideInfo
                    //-----------------------------------------------------------------------------

                    RmiaGeoEdgeBlendSettingTag settingTag = new RmiaGeoEdgeBlendSettingTag();
                    RmiaGeoEdgeBlendLocationTag locationTag = new RmiaGeoEdgeBlendLocationTag();
                    RmiaGeoEdgeBlendBrightInsideTag brightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
                    RmiaGeoEdgeBlendBrightOutsideTag brightOutsideTag = new RmiaGeoEdgeBlendBrightOutsideTag();

                    // The four edge-blend tags are filled by reference from the info handle and
                    // then copied onto BlackLevelData, followed by the black-level location tag.
                    _pjDeviceNative.RmiaGeoBlackLevelInfo_GetEdgeBlendInfo(_pjDeviceHandle,
                        rmiaGeoBlackLevelInfoHandle,
                        ref settingTag,
                        ref locationTag,
                        ref brightInsideTag,
                        ref brightOutsideTag
                    );
                    blackLevelResult.BlackLevelData.EBSettingTag = settingTag;
                    blackLevelResult.BlackLevelData.EBLocationTag = locationTag;
                    blackLevelResult.BlackLevelData.EBBrightInsideTag = brightInsideTag;
                    blackLevelResult.BlackLevelData.EBBrightOutsideTag = brightOutsideTag;

                    RmiaGeoBlackLevelLocationTag blackLevelLocation = new RmiaGeoBlackLevelLocationTag();
                    _pjDeviceNative.RmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(_pjDeviceHandle,
                        rmiaGeoBlackLevelInfoHandle,
                        ref blackLevelLocation
                    );
                    blackLevelResult.BlackLevelData.BLLocationTag = blackLevelLocation;

                    //-----------------------------------------------------------------------------
                    // Get projector name 
                    //-----------------------------------------------------------------------------

                    int nameIndex = 0;
                    StringBuilder iipNameInfo = new StringBuilder();
                    // Only nameIndex is used below, to pick the projector this result belongs to.
                    _pjDeviceNative.RmiaGeoBlackLevelInfo_GetNameInfo(_pjDeviceHandle,
                        rmiaGeoBlackLevelInfoHandle,
                        ref nameIndex,
                        iipNameInfo
                    );

                    // nameIndex is decoded stack order first: with StackNum 2 and HorNum 3,
                    // nameIndex 7 gives orderNumber 7 % 2 = 1, realNumber 7 / 2 = 3, horOrder 3 %
                    // 3 = 0 and verOrder 3 / 3 = 1.
                    int orderNumber = nameIndex % stackNum;

                    int realNumber = nameIndex / stackNum;

                    int horOrder = realNumber % horNum;

                    int verOrder = realNumber / horNum;

                    // The decoded row, column and stack order select the matching projector from
                    // the project's own layout.
                    var originalProjector = autoScreenProject.ProjectorLayout.GetProjector(verOrder, horOrder, orderNumber);

                    blackLevelResult.PjObject = originalProjector;

                    result.Add(blackLevelResult);
                }
            }

            //-----------------------------------------------------------------------------
            // stop camera live capture
            //-----------------------------------------------------------------------------
            asService.CameraStopLive(autoScreenProject, rmiaBlackCorrectHandle);


            //-----------------------------------------------------------------------------
            // Release allocated resources.
            //-----------------------------------------------------------------------------
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, projectorLayoutHandle);
            // The layouts and the parameter are released before the job handle that live capture
            // and the result handles were taken from.
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, cameraLayoutHandle);
            _autoAdjustNative.ReleaseRmiaBlackCorrectParam(_autoAdjustHandle, rmiaBlackCorrectParamHandle);
            _autoAdjustNative.ReleaseRmiaBlackCorrect(_autoAdjustHandle, rmiaBlackCorrectHandle);

            return result;

        }


        /// <summary>
        /// Stops the black correct device.
        /// </summary>
        /// <param name="autoScreenProject">The automatic screen project.</param>
        public void StopBlackCorrectDevice(IIAAutoScreenProject autoScreenProject)
        {
            // Only sets the flag; the running ExecuteBlackCorrectDevice sees it at its next poll
            // and skips reading results.
            isCancel = true;
        }


        /// <summary>
        /// Executes the black level checker.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="autoScreenProject">The automatic screen project.</param>
        /// <returns></returns>
        public List<IIABlackLevelResult> ExecuteBlackLevelChecker(RmiaBlackCorrectSettingParam setting, IIAAutoScreenProject autoScreenProject)
        {
            // Same layout sizes as in correction, used in the same way to decode nameIndex below;
            // both must be nonzero.
            int horNum = autoScreenProject.ProjectorLayout.HorNum;
            int stackNum = autoScreenProject.ProjectorLayout.StackNum;

            AutoScreenProjectService asService = new AutoScreenProjectService();

            List<IIABlackLevelResult> result = new List<IIABlackLevelResult>();

            //-----------------------------------------------------------------------------
            // Create BlackLevelChecker instance and rmia parameter instance.
            //-----------------------------------------------------------------------------
            IntPtr rmiaBlackCorrectHandle = _autoAdjustNative.CreateBlackLevelChecker(_autoAdjustHandle);
            // The checker takes the same parameter type as correction, so the same Initialize and
            // Set calls configure it.
            IntPtr rmiaBlackCorrectParamHandle = _autoAdjustNative.CreateRmiaBlackCorrectParam(_autoAdjustHandle);

            //-----------------------------------------------------------------------------
            // Initialize rmia parameter
            //-----------------------------------------------------------------------------

            _autoAdjustNative.RmiaBlackCorrectParam_Initialize(_autoAdjustHandle, rmiaBlackCorrectParamHandle);

            //-----------------------------------------------------------------------------
            // Create rmia object and set it to rmia parameter:
            //   - RmiaProjectorLayout instance and projector layout.
            //   - RmiaCameraLayout instance and camera layout.
            //-----------------------------------------------------------------------------

            IntPtr projectorLayoutHandle = asService.CreateProjectorLayout(autoScreenProject);

            _autoAdjustNative.RmiaBlackCorrectParam_SetProjectorLayout(_autoAdjustHandle,
                rmiaBlackCorrectParamHandle,
                projectorLayoutHandle
            );

            
            IntPtr cameraLayoutHandle = asService.CreateCameraLayout(autoScreenProject);

            // Live capture is started with the checker handle, in the same place in the sequence
            // as in correction.
            asService.CameraStartLive(autoScreenProject, rmiaBlackCorrectHandle);

            _autoAdjustNative.RmiaBlackCorrectParam_SetCameraLayout(_autoAdjustHandle,
                rmiaBlackCorrectParamHandle,
                cameraLayoutHandle
            );
            
 
            _autoAdjustNative.RmiaBlackCorrectParam_SetBlackCorrectSettingParam(_autoAdjustHandle,
                rmiaBlackCorrectParamHandle,
                ref setting
            );

            //-----------------------------------------------------------------------------
            // Start black level checker.
            //-----------------------------------------------------------------------------
            _autoAdjustNative.BlackLevelChecker_StartBlackLevelChecker(_autoAdjustHandle,
                rmiaBlackCorrectHandle,
                rmiaBlackCorrectParamHandle
            );

            //-----------------------------------------------------------------------------
            // Check status of black level checker.
            //-----------------------------------------------------------------------------
            while (true)
            {
                // Waits for status 2u, compared as unsigned, with no cancel check and no time
                // limit; StopBlackCorrectDevice does not affect this loop.
                if (_autoAdjustNative.BlackLevelChecker_GetStatus(_autoAdjustHandle,
                    rmiaBlackCorrectHandle
                ) == 2u)
                {
                    break;
                }

                Thread.Sleep(100);
            }

            //-----------------------------------------------------------------------------
            // Stop black level checker.
            //-----------------------------------------------------------------------------
            _autoAdjustNative.BlackLevelChecker_StopBlackLevelChecker(_autoAdjustHandle,
                rmiaBlackCorrectHandle
            );

            //-----------------------------------------------------------------------------
            // Get result of black level checker.
            //-----------------------------------------------------------------------------
            int blackLevelResultNum = _autoAdjustNative.BlackLevelChecker_GetResultNum(_autoAdjustHandle,
                rmiaBlackCorrectHandle
            );

            // Results are read unconditionally, and no error code is read from the checker.
            for (int i = 0; i < blackLevelResultNum; i++)
            {
                IIABlackLevelResult blackLevelResult = new IIABlackLevelResult();

                //-----------------------------------------------------------------------------
                // Get Black Level info
                //-----------------------------------------------------------------------------
                var rmiaGeoBlackLevelInfoHandle = _autoAdjustNative.BlackLevelChecker_GetResult(_autoAdjustHandle,
                    rmiaBlackCorrectHandle,
                    i
                );
                blackLevelResult.BlackLevelData.IRmiaGeoBlackLevelInfo = rmiaGeoBlackLevelInfoHandle;

                //-----------------------------------------------------------------------------
                // Get EdgeBlend SettingInfo & LocationInfo & BrightInsideInfo & BrightOutsideInfo
                //-----------------------------------------------------------------------------

                RmiaGeoEdgeBlendSettingTag settingTag = new RmiaGeoEdgeBlendSettingTag();
                RmiaGeoEdgeBlendLocationTag locationTag = new RmiaGeoEdgeBlendLocationTag();
                RmiaGeoEdgeBlendBrightInsideTag brightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
                RmiaGeoEdgeBlendBrightOutsideTag brightOutsideTag = new RmiaGeoEdgeBlendBrightOutsideTag();

                _pjDeviceNative.RmiaGeoBlackLevelInfo_GetEdgeBlendInfo(_pjDeviceHandle,
                    rmiaGeoBlackLevelInfoHandle,
                    ref settingTag,
                    ref locationTag,
                    ref brightInsideTag,
                    ref brightOutsideTag
                );
                blackLevelResult.BlackLevelData.EBSettingTag = settingTag;
                blackLevelResult.BlackLevelData.EBLocationTag = locationTag;
                blackLevelResult.BlackLevelData.EBBrightInsideTag = brightInsideTag;
                blackLevelResult.BlackLevelData.EBBrightOutsideTag = brightOutsideTag;

                RmiaGeoBlackLevelLocationTag blackLevelLocation = new RmiaGeoBlackLevelLocationTag();
                _pjDeviceNative.RmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(_pjDeviceHandle,
                    rmiaGeoBlackLevelInfoHandle,
                    ref blackLevelLocation
                );
                blackLevelResult.BlackLevelData.BLLocationTag = blackLevelLocation;

                //-----------------------------------------------------------------------------
                // Get projector name 
                //-----------------------------------------------------------------------------

                int nameIndex = 0;
                StringBuilder iipNameInfo = new StringBuilder();
                _pjDeviceNative.RmiaGeoBlackLevelInfo_GetNameInfo(_pjDeviceHandle,
                    rmiaGeoBlackLevelInfoHandle,
                    ref nameIndex,
                    iipNameInfo
                );

                // Same decoding as in correction: with StackNum 3 and HorNum 2, nameIndex 5 gives
                // orderNumber 2, realNumber 1, horOrder 1 and verOrder 0.
                int orderNumber = nameIndex % stackNum;

                int realNumber = nameIndex / stackNum;

                int horOrder = realNumber % horNum;

                int verOrder = realNumber / horNum;

                var originalProjector = autoScreenProject.ProjectorLayout.GetProjector(verOrder, horOrder, orderNumber);

                blackLevelResult.PjObject = originalProjector;

                result.Add(blackLevelResult);
            }

            //-----------------------------------------------------------------------------
            // stop camera live capture
            //-----------------------------------------------------------------------------
            asService.CameraStopLive(autoScreenProject, rmiaBlackCorrectHandle);


            //-----------------------------------------------------------------------------
            // Release allocated resources.
            //-----------------------------------------------------------------------------
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, projectorLayoutHandle);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, cameraLayoutHandle);
            _autoAdjustNative.ReleaseRmiaBlackCorrectParam(_autoAdjustHandle, rmiaBlackCorrectParamHandle);
            // The checker has its own release call, matching CreateBlackLevelChecker, rather than
            // ReleaseRmiaBlackCorrect.
            _autoAdjustNative.ReleaseBlackLevelChecker(_autoAdjustHandle, rmiaBlackCorrectHandle);

            return result;

        }

        public void Dispose()
        {
            // Each library is finished with the handle its own InitLibrary returned, and its
            // wrapper is dropped right after.
            _autoAdjustNative.FinishLibrary(_autoAdjustHandle);

            _autoAdjustNative = null;

            _pjDeviceNative.FinishLibrary(_pjDeviceHandle);

            _pjDeviceNative = null;

            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }




    }

}
