/*
 * Drives on-site automatic correction for one content area and its projectors: geometry correction
 * with optional edge blending, repeated black-level correction from camera captures, and color,
 * white-balance and black-level passes handed to service objects. Content is looked up by id in
 * MasterDataManager; its projector layout yields the FMP outputs to program, and its camera layout
 * yields the cameras to drive. Most steps return an int status, and each following step runs only
 * while that status is 0. Fields shared across calls (_cancelAction, _tryedCorrectStartIndex,
 * _autoColorMatchingService, autoBlackLevelService) carry state from one call to the next, so
 * start, retry, stop and dispose calls must follow each other in order. The Update…OldSetting
 * methods record projector settings through UpdateOldFmpOutputSetting under the keys "Geo",
 * "Black", "EB" and "Color".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LorviZa.Model;
using LorviZa.Service;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Runs a chain of steps, each gated on the previous status being 0: prepare the work
        /// folder, write the geometry ini, run geometry correction, optionally run edge blending,
        /// upload the results to every FMP output, then save history. It returns the first non-zero
        /// status, or 0 when every step succeeds.
        /// </summary>
        public int ExecuteAutoGeoCorrectOnsite(string contentId, bool geocorrect_fisheye_options, bool isDoEdgeBlending)
        {
            // Starting at -1 means an id that does not resolve to a ContentsOutlineObject skips
            // every later step, and the method returns -1 without touching any device.
            int nResult = -1;
            var workFolder = baseWorkFolder;
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;
            if (contentArea != null)
            {
                // Each content area gets its own subfolder, baseWorkFolder\<ObjId>. GeoCorrect,
                // EdgeBlending and the upload loop all read and write that same folder.
                workFolder += "\\" + contentArea.ObjId;
                if (!Directory.Exists(workFolder))
                {
                    DirectoryInfo di = new DirectoryInfo(workFolder);
                    di.Create();
                }
                nResult = 0;

            }
            if (nResult == 0)
            {
                nResult = OutputGeoIniFile(contentArea, geocorrect_fisheye_options);
            }

            if (nResult == 0)
            {
                // The ini written by OutputGeoIniFile must already exist here, which is why
                // GeoCorrect only runs after that call returned 0.
                nResult = GeoCorrect(workFolder, 0);
            }

            if (nResult == 0)
            {
                // With isDoEdgeBlending false, nResult stays 0 from GeoCorrect, so the upload
                // still runs, but only the geometry part uses freshly computed output.
                if (isDoEdgeBlending)
                {
                    nResult = EdgeBlending(workFolder, 0);
                }



            }
            if (nResult == 0)
            {
                // The upload starts one task per FMP output, so projectors are programmed in
                // parallel. Within each task the steps run strictly in sequence.
                var uploadTasks = new List<Task>();
                for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    // Only the first device id of each layout entry is used. The layout index i
                    // therefore decides which result files belong to that device.
                    var pjObjId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                    BaseObject anoutput = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                    if (anoutput is FmpOutput)
                    {
                        // File names are 1-based and padded to two digits. For example, i = 0 maps
                        // to projector_01.obj and projector_01.png.
                        var objFilePath = workFolder + "\\projector_" + (i + 1).ToString("00") + ".obj";
                        var pngFilePath = workFolder + "\\projector_" + (i + 1).ToString("00") + ".png";

                        // A projector is skipped entirely, geometry included, unless both the .obj
                        // and the .png result exist, even when edge blending was not requested.
                        if (File.Exists(objFilePath) && File.Exists(pngFilePath))
                        {
                            // The lambda captures pjObjId, anoutput and the two paths, which are
                            // declared inside the loop body, so each task works on its own
                            // projector's values.
                            uploadTasks.Add(Task.Run(() =>
                            {
                                var controller = BaseController.GetFmpControllerByOutput(pjObjId);
                                var outputIndex = BaseController.GetFmpOutputIndex(pjObjId);
                                //まずOBを書込み
                                var FmpCgiContent = new IIAFmpCgiContent();
                                var FmpCgiData = new IIAFmpCgiData();
                                FmpCgiData.DataType = FmpCgiDataTypes.OBJ_FILE;
                                FmpCgiData.Data = File.ReadAllBytes(objFilePath);
                                FmpCgiContent.FmpCgiDataList.Add(FmpCgiData);
                                // The mesh is uploaded before the geometry mode is switched, so
                                // the mode change applies to data that is already on the device.
                                controller.UploadData(outputIndex, FmpCgiContent);
                                //Geoを設定変更する
                                IIAPjCmdValueSet pjValue = default(IIAPjCmdValueSet);
                                pjValue.valueIdx = 2;       //Altanative

                                // valueIdx 2 selects the mode named in the comment above. The same
                                // value set is then recorded as the "Geo" setting.
                                controller.SetGeometoryMode(outputIndex, pjValue);

                                //変更情報を保存する
                                UpdateOldFmpOutputSetting(pjObjId, "Geo", pjValue);


                                // The mesh is copied over any existing manual_Geo.obj in the
                                // projector's space (overwrite is true), which replaces whatever
                                // manual geometry was stored there before.
                                string fileName = ProjectManager.GetInstance().GetFmpspaceById(pjObjId) + "\\manual_Geo.obj";
                                System.IO.File.Copy(objFilePath, fileName, true);


                                //次に画像をアップロード
                                if (isDoEdgeBlending)
                                {
                                    //まずEBを書込み
                                    var FmpCgiContentEB = new IIAFmpCgiContent();
                                    var FmpCgiDataEB = new IIAFmpCgiData();
                                    FmpCgiDataEB.DataType = FmpCgiDataTypes.EBMaskFile;
                                    FmpCgiDataEB.Data = File.ReadAllBytes(pngFilePath);
                                    FmpCgiContentEB.FmpCgiDataList.Add(FmpCgiDataEB);
                                    // Edge blending is switched on below whether or not a new mask
                                    // is uploaded here.
                                    controller.UploadData(outputIndex, FmpCgiContentEB);
                                }

                                //EBを設定変更する
                                IIAPjCmdValueSet pjValueEBOnOFF = default(IIAPjCmdValueSet);
                                pjValueEBOnOFF.valueIdx = 1;   //0:OFF, 1:ON
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, pjValueEBOnOFF);

                                var fmpOutput = (FmpOutput)anoutput;
                                // Only the first adjust-info entry's edge-blending history is
                                // emptied. Outputs with an empty FmpAdjustInfoList are left alone.
                                if (fmpOutput.FmpAdjustInfoList.Count != 0)
                                {
                                    if (fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count != 0)
                                        fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Clear();
                                }


                                // Like the mesh, the mask is copied with overwrite into the
                                // projector's space as manual_Edgeblending.png.
                                fileName = ProjectManager.GetInstance().GetFmpspaceById(pjObjId) + "\\manual_Edgeblending.png";
                                System.IO.File.Copy(pngFilePath, fileName, true);

                                //変更情報を保存する
                                UpdateOldFmpOutputSetting(pjObjId, "EB", pjValueEBOnOFF);



                            }));

                        }
                    }
                }

                // The method blocks until every projector task has finished. An exception thrown
                // inside any task reaches the caller from Task.WaitAll as an AggregateException.
                Task.WaitAll(uploadTasks.ToArray());
            }

            if (nResult == 0)
            {
                // History is taken from the first camera's layout entry only, and the adjustment
                // is stored as a successful automatic warp adjustment.
                SaveAutoAdjustHistory(contentArea, contentArea.CamLayoutInfo.CamLayoutList[0].GeoHistory, AdjustDataTypes.WarpData, AdjustResultTypes.AutoAdjustOK);
                // Last() throws InvalidOperationException if that GeoHistory is empty.
                SaveRecentlyGeoSetting(contentArea, contentArea.CamLayoutInfo.CamLayoutList[0].GeoHistory.Last());
            }

            return nResult;
        }


        /// <summary>
        /// Switches the exposure setting on every camera of the content, one camera after another.
        /// GiGE cameras are given time to drain before the next camera is handled. It always
        /// returns 0. An unknown contentId throws, because nothing here catches the error.
        /// </summary>
        public int SwitchExposureSetting(string contentId, bool colorOrBlack)
        {
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                var camId = contentArea.CamLayoutInfo.CamLayoutList[i].CameraID;
                var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camId) as CameraController;

                controller.SwitchExposureSetting(colorOrBlack);

                var cameraObj = IIAController.Controller.MasterDataManager.Default.GetObject(camId) as CameraObject;
                if (cameraObj.CameraInfo.DeviceType == CameraTypes.GiGE)
                {

                    // The loop polls every 10 ms until the camera controller's queue is empty,
                    // then waits a further 500 ms. There is no timeout, so a queue that never
                    // empties blocks the call for good.
                    while (controller.GetQueueCount() > 0)
                    {
                        Thread.Sleep(10);
                    }

                    Thread.Sleep(500);
                }



            }

            return 0;
        }

        /// <summary>
        /// Sets the flag that the black-correction loop checks only at the top of each pass, so a
        /// capture and calculation already under way runs to the end first. It always returns 0.
        /// </summary>
        public int CancelAutoBlackCorrectOnsite()
        { 
            int result = 0;
            _cancelAction = true;
            return result;
        }

        /// <summary>
        /// Captures the black test pattern with the first camera, runs BlackCorrect, and applies
        /// the result to every FMP output. It repeats this until the result is 0, a hard error
        /// occurs, the try budget runs out, or a cancel arrives. _tryedCorrectStartIndex survives
        /// between calls, so a later call with initState false continues the numbering.
        /// </summary>
        public int ExecuteAutoBlackCorrectOnsite(Action<string> updatePreviewAction, string contentId, bool isRerun, int mode, bool initState, CalculationAreaType targetArea, CalculationModeType calculationMode, bool geocorrect_fisheye_options)
        {
            int result = 0;
            var workFolder = baseWorkFolder;
            int tryCountEnd;
            int tryCount;
            bool isFirst = true;
            // The cancel flag is cleared on entry, so a cancel requested before this call starts
            // has no effect.
            _cancelAction = false;
            // A rerun gets 5 more tries, and a first run gets 20.
            if (isRerun == true)
                tryCount = 5;
            else
                tryCount = 20;

            if (initState == true)
            {
                _tryedCorrectStartIndex = 0;
                tryCountEnd = tryCount;
            }
            else
            {
                // Example: with initState false, _tryedCorrectStartIndex = 7 and isRerun true,
                // tryCountEnd is 12, so passes 7 to 11 run and produce testK008.jpg to
                // testK012.jpg.
                tryCountEnd = _tryedCorrectStartIndex + tryCount;
            }
            try
            {


                ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;
                var camId = contentArea.CamLayoutInfo.CamLayoutList[0].CameraID;       //先頭Camera固定
                CameraController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camId) as CameraController;


                workFolder += "\\" + contentArea.ObjId;
                // isFirst is still true here, so this block runs whenever isRerun is false.
                if (isRerun == false && isFirst == true)
                {
                    if (!Directory.Exists(workFolder))
                    {
                        DirectoryInfo di = new DirectoryInfo(workFolder);
                        di.Create();
                    }

                    result = OutputGeoIniFile(contentArea, geocorrect_fisheye_options);
                    if (result == 0)
                    {
                        //２、各プロジェクターのGeometryをOFFする、EBはそのままでよい
                        GetAllFMPGeometryMode(contentArea, ref _fmpGeoModeMap);
                        // The current geometry and black-level modes of every output are stored in
                        // _fmpGeoModeMap and _fmpBlackLevelMap before both are switched off below.
                        // Those maps therefore hold the modes that were active before the run.
                        GetAllFMPBlackLevelMode(contentArea, ref _fmpBlackLevelMap);
                        SetAllFmpGeoMode(contentArea, false);
                        SetAllFmpBlackLevelOnOff(contentArea, false);
                    }
                }
                if (result == 0)
                {
                    // The test pattern goes up once, before the loop. The 1 s sleep gives the
                    // projectors time before the first capture.
                    AllFmpSetBlackTestPattern(contentArea);

                    Thread.Sleep(1000);
                    while (_tryedCorrectStartIndex < tryCountEnd && _cancelAction == false)
                    {
                        string captureFileName;
                        var testKFolder = workFolder + "\\testK\\Cam001\\";
                        System.IO.Directory.CreateDirectory(testKFolder);
                        captureFileName = testKFolder;

                        // The folder path is switched to forward slashes before the file name is
                        // appended, and the result is passed as-is to Capture and to the preview
                        // callback.
                        captureFileName = captureFileName.Replace("\\", "/");
                        // The index is 1-based and padded to three digits. For example, index 0
                        // gives testK001.jpg.
                        captureFileName = captureFileName + "testK" + (_tryedCorrectStartIndex + 1).ToString().PadLeft(3, '0') + ".jpg";
                        controller.Capture(captureFileName);
                        if (updatePreviewAction != null)
                        {
                            updatePreviewAction.Invoke(captureFileName);
                        }

                        int algorithmMode = 0;

                        // All or Custom with Region gives 0, All or Custom with Pixel gives 1, Geo
                        // with Region gives 2, and Geo with Pixel gives 3. Any other combination
                        // keeps 0.
                        if ((targetArea == CalculationAreaType.All || targetArea == CalculationAreaType.Custom)
                            && calculationMode == CalculationModeType.Region)
                            algorithmMode = 0;
                        else if ((targetArea == CalculationAreaType.All || targetArea == CalculationAreaType.Custom)
                            && calculationMode == CalculationModeType.Pixel)
                            algorithmMode = 1;

                        else if (targetArea == CalculationAreaType.Geo && calculationMode == CalculationModeType.Region)
                            algorithmMode = 2;
                        else if (targetArea == CalculationAreaType.Geo && calculationMode == CalculationModeType.Pixel)
                            algorithmMode = 3;


                        // The pass index is passed so BlackCorrect can relate to this pass's
                        // capture, testK<index+1>.jpg.
                        result = BlackCorrect(workFolder, _tryedCorrectStartIndex, mode, algorithmMode);

                        // Any status other than 0 or 7006 ends the loop without applying results.
                        // With 7006, the results are still applied and the loop continues.
                        if (result != 0 && result != 7006)
                        {
                            break;
                        }

                        // Results are applied on every continuing pass, including the final
                        // successful one.
                        AllFmpApplyBlackCorrectResult(contentArea, workFolder);
                        // Black correction is enabled, and "Black" ON is recorded, only once,
                        // after the first applied result of a non-rerun call.
                        if (isFirst == true && isRerun == false)
                        {
                            AllFmpEnableBlackCorrect(contentArea, true);
                            isFirst = false;

                            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                            {
                                var pjObjId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                                BaseObject anoutput = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                                if (anoutput is FmpOutput)
                                {
                                    IIAPjCmdValueSet pjValueOnOff = default(IIAPjCmdValueSet);
                                    pjValueOnOff.valueIdx = 1;       //0:OFF 1:ON
                                    //変更情報を保存する
                                    UpdateOldFmpOutputSetting(pjObjId, "Black", pjValueOnOff);
                                }
                            }
                        }



                        // Success ends the loop without advancing the index, so
                        // _tryedCorrectStartIndex still points at the pass that succeeded.
                        if (result == 0)
                        {
                            break;
                        }
                        _tryedCorrectStartIndex++;
                    }


                }

            }
            catch (Exception)
            {
                // Any exception, including the one raised when contentId does not resolve and a
                // member is read from the null result, turns into -1.
                result = -1;
            }
            finally
            {
                // The flag is cleared on every exit, so a cancel cannot leak into the next run.
                _cancelAction = false;
            }


            return result;

        }

        /// <summary>
        /// Records a "Geo" setting for every device id in every layout entry, not just the first
        /// one. It always returns 0.
        /// </summary>
        public int UpdatePeojecotGeoOldSetting(string objectId, int GeoIdx)
        {
            int result = 0;

            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ContentsOutlineObject;
            foreach (var oneLayout in contentArea.PjLayoutInfo.PjLayoutList)
            {
                foreach (var pjID in oneLayout.DevicseID)
                {
                    IIAPjCmdValueSet pjValue = default(IIAPjCmdValueSet);
                    // The recorded index is shifted by 3. For example, GeoIdx 0 is stored as
                    // valueIdx 3.
                    pjValue.valueIdx = GeoIdx + 3;       //OB INITではだめ
                    UpdateOldFmpOutputSetting(pjID, "Geo", pjValue);
                }
            }

            return result;
        }
        /// <summary>
        /// Records "Black" as valueIdx 1 for true and 0 for false, for every device id of every
        /// layout entry. It always returns 0.
        /// </summary>
        public int UpdatePeojecotBlcakLevelOldSetting(string objectId, bool blackOnOFF)
        {
            int result = 0;

            int command = 0;
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ContentsOutlineObject;
            if (blackOnOFF == true)
                command = 1;
            else
                command = 0;

            foreach (var oneLayout in contentArea.PjLayoutInfo.PjLayoutList)
            {
                foreach (var pjID in oneLayout.DevicseID)
                {
                    IIAPjCmdValueSet pjValue = default(IIAPjCmdValueSet);
                    pjValue.valueIdx = command;
                    UpdateOldFmpOutputSetting(pjID, "Black", pjValue);
                }
            }

            return result;
        }
        /// <summary>
        /// Records "EB" for every device id, with both an index and a name: true gives 1 with "ON",
        /// and false gives 0 with "OFF". It always returns 0.
        /// </summary>
        public int UpdateProjectorEBOldSetting(string objectId, bool ebOnOFF)
        {
            int ret = 0;
            string strCommand = "";
            int iEBOld;

            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ContentsOutlineObject;

            if (ebOnOFF == true)
            {
                iEBOld = 1;
                strCommand = "ON";
            }
            else
            {
                iEBOld = 0;
                strCommand = "OFF";
            }
            foreach (var pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
            {
                foreach (var pjobjId in pjLayout.DevicseID)
                {
                    IIAPjCmdValueSet pjValue = default(IIAPjCmdValueSet);
                    pjValue.valueIdx = iEBOld;
                    pjValue.valueName = strCommand;
                    UpdateOldFmpOutputSetting(pjobjId, "EB", pjValue);
                }
            }


            return ret;
        }
        /// <summary>
        /// Records each projector's color-matching mode as its "Color" setting. Projectors are
        /// walked by layout position (H × V entries) and by stack slot (PjLayoutNumS). Both
        /// PjLayoutList and ColorInfoList must be at least that long, or indexing throws.
        /// </summary>
        public int UpdateProjectorColorOldSetting(string objectId, AutoColorMatching colorMatching)
        {
            int ret = 0;
            string strCommand = "";
            int iColorMode = 0;

            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ContentsOutlineObject;

            int hCount = contentArea.PjLayoutInfo.PjLayoutNumH;
            int vCount = contentArea.PjLayoutInfo.PjLayoutNumV;
            int cCount = contentArea.PjLayoutInfo.PjLayoutNumS;
            // The stack count is not part of count. It is covered by the inner loop over cCount.
            int count = hCount * vCount;
            for (int one_layoutId = 0; one_layoutId < count; one_layoutId++)
            {

                for (int i = 0; i < cCount; i++)
                {
                    var objId = contentArea.PjLayoutInfo.PjLayoutList[one_layoutId].DevicseID[i];
                    // ColorInfoList is flat, with stack slots stored together for each layout
                    // entry. For example, with cCount = 2, layout entry 3 and slot 1 read element
                    // 3 × 2 + 1 = 7.
                    var mode = colorMatching.ColorInfoList[(one_layoutId * cCount) + i].Mode;


                    iColorMode = mode;
                    // Modes 0 to 4 map to fixed names. An unknown mode such as 7 is stored as
                    // valueIdx 7 with name "OFF", because the index is copied before the switch.
                    switch (mode)
                    {
                        case 0:
                            strCommand = "OFF";
                            break;
                        case 1:
                            strCommand = "3COLORS";
                            break;
                        case 2:
                            strCommand = "7COLORS";
                            break;
                        case 3:
                            strCommand = "709MODE";
                            break;
                        case 4:
                            strCommand = "MEASURED";
                            break;
                        default:
                            //Default,とりあえずOFF
                            strCommand = "OFF";
                            break;


                    }

                    IIAPjCmdValueSet pjValue = default(IIAPjCmdValueSet);
                    pjValue.valueIdx = iColorMode;
                    pjValue.valueName = strCommand;
                    UpdateOldFmpOutputSetting(objId, "Color", pjValue);

                }
            }

            return ret;

        }

        /// <summary>
        /// Sets the same color-correction mode on every camera of the content. An unknown contentId
        /// or a non-camera controller makes it throw.
        /// </summary>
        private void SetColorCorrectionMode(string contentId, int mode)
        {
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                var camId = contentArea.CamLayoutInfo.CamLayoutList[i].CameraID;
                var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camId) as CameraController;

                controller.SetColorCorrectionMode(mode);

            }
        }


        /// <summary>
        /// Creates a fresh service in the shared field, ensures the output folder exists, runs auto
        /// exposure and disposes the service. The field keeps pointing at the disposed instance
        /// afterwards.
        /// </summary>
        public int ExecuteColorAutoExposure(IIAAutoScreenProject iIAAutoScreenProject, RmiaCASettingInfo rmiaCASettingInfo, OnUpdateCaptureCallback callback)
        {
            _autoColorMatchingService = new AutoColorMatchingService();
            if (!Directory.Exists(rmiaCASettingInfo.szFolderPath))
            {
                DirectoryInfo di = new DirectoryInfo(rmiaCASettingInfo.szFolderPath);
                di.Create();
            }

            int result = _autoColorMatchingService.ExecuteColorAutoExposureDevice(rmiaCASettingInfo, iIAAutoScreenProject, callback);
            _autoColorMatchingService.Dispose();
            return result;
        }

        /// <summary>
        /// Call with retryCount 0 first. Only that call creates the service, and retries reuse the
        /// same instance, along with whatever state it kept from earlier passes. A retry issued
        /// before any retryCount 0 call, or after DisposeCM, works on a null or disposed object.
        /// </summary>
        public int ExecuteColorAdjustAll(string contentId, IIAAutoScreenProject iIAAutoScreenProject, RmiaCASettingInfo rmiaCASettingInfo, int retryCount, OnUpdateCaptureCallback callback)
        {
            if (retryCount == 0)
            {
                _autoColorMatchingService = new AutoColorMatchingService();
            }
            if (!Directory.Exists(rmiaCASettingInfo.szFolderPath))
            {
                DirectoryInfo di = new DirectoryInfo(rmiaCASettingInfo.szFolderPath);
                di.Create();
            }

            //相対位置になり 絶対位置にすべく、無効にして、カメラ撮影する。
            SetColorCorrectionMode(contentId, 0);


            // Camera color correction is off (mode 0) for the whole matching call and set back to
            // 1 afterwards. The restore runs only if this call returns normally.
            int result = _autoColorMatchingService.ExecuteColorMatchingDevice(rmiaCASettingInfo, iIAAutoScreenProject, retryCount, callback);

            //元に戻す
            SetColorCorrectionMode(contentId, 1);

            return result;
        }
        /// <summary>
        /// Acts on whichever service instance the field currently holds, that is, the one from the
        /// last ExecuteColorAutoExposure or retryCount 0 ExecuteColorAdjustAll.
        /// </summary>
        public void StopColorAdjustAll()
        {
            _autoColorMatchingService.StopFlg = true;
        }

        /// <summary>
        /// Releases and disposes the shared color-matching service. A following
        /// ExecuteColorAdjustAll must start again with retryCount 0.
        /// </summary>
        public void DisposeCM()
        {
            _autoColorMatchingService.ReleaseCM();
            _autoColorMatchingService.Dispose();
        }

        /// <summary>
        /// This method and the next three pass straight through to _colorServiceForDetailed. They
        /// must be called before ReleaseDetailedMatchingResource disposes it, because nothing in
        /// these methods recreates it.
        /// </summary>
        public RmiaCCompRateInfo GetColorCompRate(IIAProjectorLayout iiaPjLayout)
        {
            return _colorServiceForDetailed.GetColorCompRate(iiaPjLayout);
        }

        public void PrepareMatching(ContentsOutlineObject contentArea, AutoColorMatching colorMatching)
        {
            _colorServiceForDetailed.PrepareMatching(contentArea, colorMatching);
        }

        public void DetailedMatching(ContentsOutlineObject contentArea, AutoColorMatching colorMatching)
        {
            _colorServiceForDetailed.DetailedMatching(contentArea, colorMatching);
        }
        public void ResetPJMeasured(ContentsOutlineObject contentArea, AutoColorMatching colorMatching)
        {
            _colorServiceForDetailed.ResetPJMeasured(contentArea, colorMatching);
        }

        public void ReleaseDetailedMatchingResource()
        {
            _colorServiceForDetailed.ReleaseDetailedMatchingResource();
            _colorServiceForDetailed.Dispose();
        }


        /// <summary>
        /// Uses a local service that it disposes before returning, so StopColorAdjustAll cannot
        /// reach it. Results go to baseWorkFolder.
        /// </summary>
        public void ExecuteWhiteBalanceAll(IIAAutoScreenProject iIAAutoScreenProject, OnUpdateCaptureCallback callback)
        {
            AutoColorMatchingService colorService = new AutoColorMatchingService();

            List<IIAColorMatchingResult> resultList = new List<IIAColorMatchingResult>();

            RmiaCASettingInfo info = new RmiaCASettingInfo();

            info.szFolderPath = baseWorkFolder;
            if (!Directory.Exists(info.szFolderPath))
            {
                DirectoryInfo di = new DirectoryInfo(info.szFolderPath);
                di.Create();
            }

            // Projector gamma is fixed at 2.2. Camera gamma depends on which device the camera at
            // (0, 0) exposes: 1.0 for AravisCamDevice and 0.45 for NikonCamDevice. If it exposes
            // neither, CameraGammaValue is not set here.
            info.PJGammaValue = 2.2;
            if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                info.CameraGammaValue = 1.0;
            }
            else if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                info.CameraGammaValue = 0.45;
            }

            // Both flags are reset to their default value, so neither light-output nor
            // brightness-gain control is requested from the service.
            info.nLightOutputFlag = default(RmiaCAFlag);
            info.nBrightnessControlGainFlag = default(RmiaCAFlag);




            colorService.ExecuteWhiteBalanceDevice(info, iIAAutoScreenProject, callback);
            colorService.Dispose();
        }
        /// <summary>
        /// Builds the same settings as ExecuteWhiteBalanceAll, then only computes the
        /// color-matching score with a local service that it disposes afterwards.
        /// </summary>
        public void ExecuteColorMatchChecker(IIAAutoScreenProject iIAAutoScreenProject)
        {
            AutoColorMatchingService colorService = new AutoColorMatchingService();

            List<IIAColorMatchingResult> resultList = new List<IIAColorMatchingResult>();

            RmiaCASettingInfo info = new RmiaCASettingInfo();

            info.szFolderPath = baseWorkFolder;
            if (!Directory.Exists(info.szFolderPath))
            {
                DirectoryInfo di = new DirectoryInfo(info.szFolderPath);
                di.Create();
            }

            info.PJGammaValue = 2.2;
            if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                info.CameraGammaValue = 1.0;
            }
            else if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                info.CameraGammaValue = 0.45;
            }

            info.nLightOutputFlag = default(RmiaCAFlag);
            info.nBrightnessControlGainFlag = default(RmiaCAFlag);



            colorService.GetColorMachingScoreDevice(info, iIAAutoScreenProject);
            colorService.Dispose();
        }

        /// <summary>
        /// Builds the same settings again and only computes the white-balance score, again with a
        /// local, disposed service.
        /// </summary>
        public void ExecuteWhiteBalanceChecker(IIAAutoScreenProject iIAAutoScreenProject)
        {
            AutoColorMatchingService colorService = new AutoColorMatchingService();

            List<IIAColorMatchingResult> resultList = new List<IIAColorMatchingResult>();

            RmiaCASettingInfo info = new RmiaCASettingInfo();

            info.szFolderPath = baseWorkFolder;
            if (!Directory.Exists(info.szFolderPath))
            {
                DirectoryInfo di = new DirectoryInfo(info.szFolderPath);
                di.Create();
            }

            info.PJGammaValue = 2.2;
            if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                info.CameraGammaValue = 1.0;
            }
            else if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                info.CameraGammaValue = 0.45;
            }

            info.nLightOutputFlag = default(RmiaCAFlag);
            info.nBrightnessControlGainFlag = default(RmiaCAFlag);



            colorService.GetWhiteBalanceScoreDevice(info, iIAAutoScreenProject);
            colorService.Dispose();
        }
        /// <summary>
        /// Runs full-screen black correction in the project's WorkPath. The service is stored in
        /// the autoBlackLevelService field so StopBlackCorrect can reach it while the call runs.
        /// resultList is replaced with the list the service returns, and the status comes back
        /// through result.
        /// </summary>
        public int ExecuteBlackCorrect(IIAAutoScreenProject iIAAutoScreenProject, int tryCount, ref List<IIABlackLevelResult> resultList, OnBlackCorrectLoadImageCallBack callback)
        {
            string workFolder = iIAAutoScreenProject.WorkPath;

            if (!Directory.Exists(workFolder))
            {
                DirectoryInfo di = new DirectoryInfo(workFolder);
                di.Create();
            }

            autoBlackLevelService = new AutoBlackLevelService();

            resultList = new List<IIABlackLevelResult>();

            RmiaBlackCorrectSettingParam rmiaSettingInfo = new RmiaBlackCorrectSettingParam();

            rmiaSettingInfo.szFolderPath = workFolder;
            rmiaSettingInfo.szPointCSVPath = workFolder;
            rmiaSettingInfo.szPointWarpedCSVPath = workFolder;
            // All three black-level methods in this group pass the same algorithm value. The point
            // and warped-point CSV paths are the same work folder.
            rmiaSettingInfo.nBlackAlgorithm = (uint)0x00000002;

            if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                rmiaSettingInfo.CameraGammaValue = 1.0;
            }
            else if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                rmiaSettingInfo.CameraGammaValue = 0.45;
            }


            // tryCount is cast to uint, so a negative value becomes a very large try count.
            rmiaSettingInfo.nTryCount = (uint)tryCount;

            rmiaSettingInfo.LayoutType = 0; //0 for full screen

            int result = 0;
            resultList = autoBlackLevelService.ExecuteBlackCorrectDevice(rmiaSettingInfo, iIAAutoScreenProject, ref result, callback);
            autoBlackLevelService.Dispose();


            return result;
        }

        /// <summary>
        /// Same as ExecuteBlackCorrect, except the layout type is FreeShape and the target index
        /// and method are passed through, both cast to uint.
        /// </summary>
        public int ExecuteBlackCorrectFreeShape(IIAAutoScreenProject iIAAutoScreenProject, int tryCount, ref List<IIABlackLevelResult> resultList, OnBlackCorrectLoadImageCallBack callback, int targetIdx, int method)
        {
            string workFolder = iIAAutoScreenProject.WorkPath;

            if (!Directory.Exists(workFolder))
            {
                DirectoryInfo di = new DirectoryInfo(workFolder);
                di.Create();
            }

            autoBlackLevelService = new AutoBlackLevelService();

            resultList = new List<IIABlackLevelResult>();

            RmiaBlackCorrectSettingParam rmiaSettingInfo = new RmiaBlackCorrectSettingParam();

            rmiaSettingInfo.szFolderPath = workFolder;
            rmiaSettingInfo.szPointCSVPath = workFolder;
            rmiaSettingInfo.szPointWarpedCSVPath = workFolder;
            rmiaSettingInfo.nBlackAlgorithm = (uint)0x00000002;

            if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                rmiaSettingInfo.CameraGammaValue = 1.0;
            }
            else if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                rmiaSettingInfo.CameraGammaValue = 0.45;
            }

            rmiaSettingInfo.nTryCount = (uint)tryCount;

            rmiaSettingInfo.LayoutType = 1; //1 for FreeShape
            rmiaSettingInfo.TargetIdx = (uint)targetIdx;
            rmiaSettingInfo.Method = (uint)method;

            int result = 0;
            resultList = autoBlackLevelService.ExecuteBlackCorrectDevice(rmiaSettingInfo, iIAAutoScreenProject, ref result, callback);
            autoBlackLevelService.Dispose();


            return result;
        }

        /// <summary>
        /// Reaches the service only through the field set by ExecuteBlackCorrect or
        /// ExecuteBlackCorrectFreeShape. Once that call has returned, the field holds a disposed
        /// instance.
        /// </summary>
        public void StopBlackCorrect(IIAAutoScreenProject iIAAutoScreenProject)
        {
            autoBlackLevelService.StopBlackCorrectDevice(iIAAutoScreenProject);
        }

        /// <summary>
        /// Detects the grid into baseWorkFolder, then runs the black-level checker with settings
        /// pointing at that same folder. The grid status in result is not checked before the
        /// checker runs.
        /// </summary>
        public void ExecuteBlackLevelChecker(IIAAutoScreenProject iIAAutoScreenProject)
        {
            int result = 0;

            var workFolder = baseWorkFolder;

            if (!Directory.Exists(workFolder))
            {
                DirectoryInfo di = new DirectoryInfo(workFolder);
                di.Create();
            }

            // This local variable hides the autoBlackLevelService field, so StopBlackCorrect
            // cannot stop this checker.
            AutoBlackLevelService autoBlackLevelService = new AutoBlackLevelService();
            var resultList = new List<IIABlackLevelResult>();

            _detectGridService.DetectGrid(iIAAutoScreenProject, workFolder, ref result, 0);

            RmiaBlackCorrectSettingParam rmiaSettingInfo = new RmiaBlackCorrectSettingParam();

            rmiaSettingInfo.szFolderPath = workFolder;
            rmiaSettingInfo.szPointCSVPath = workFolder;
            rmiaSettingInfo.szPointWarpedCSVPath = workFolder;
            rmiaSettingInfo.nBlackAlgorithm = (uint)0x00000002;

            if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                rmiaSettingInfo.CameraGammaValue = 1.0;
            }
            else if (iIAAutoScreenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                rmiaSettingInfo.CameraGammaValue = 0.45;
            }


            // The checker's result list replaces the empty one created above, and it is not
            // returned to the caller.
            resultList = autoBlackLevelService.ExecuteBlackLevelChecker(rmiaSettingInfo, iIAAutoScreenProject);

            autoBlackLevelService.Dispose();
        }
    }
}
