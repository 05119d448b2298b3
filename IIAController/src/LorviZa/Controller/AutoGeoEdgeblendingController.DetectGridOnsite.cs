/*
 * Runs on-site grid detection for content areas and manages the adjustment history stored with
 * them. The camera path looks up the content area and camera layout that own a camera, switches
 * FMP outputs and projectors into detection state, runs detection through _detectGridService, and
 * then restores the settings it saved. The image and filter paths skip the camera and run
 * detection routines on files already under baseWorkFolder\ObjId, whose names are built from a
 * 1-based camera number and a layout index. The per-output helpers start one Task per output and
 * block until all of them finish. The _cancelAction flag is shared between
 * CancelDetectGridOnsiteWithCamera and the camera run, and the run clears it when it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using LorviZa.Model;
using LorviZa.Service;
using System.Security.Cryptography;
using GarvoLio.Data;
using System.Windows;
using System.Drawing.Imaging;
using IIAService;
using System.Threading;
using IIAController.Controller;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Sends a geometry mode to each FMP output of the area, one task per output, using the
        /// value stored for that output's ID in geoModeMap. The output ID is the first entry of
        /// DevicseID, so every layout needs at least one device ID. Outputs that are not FmpOutput,
        /// or whose ID is not in the map, are skipped. Returns 0 whatever happens; a command that
        /// throws surfaces as an AggregateException from Task.WaitAll.
        /// </summary>
        private int SetAllFmpGeoMode(ContentsOutlineObject contentsOutlineObject, Dictionary<string, IIAPjCmdValueSet> geoModeMap)
        {
            int rc = 0;
            List<Task> tasks = new List<Task>();
            for (var i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                // pjObjId is declared inside the loop, so each lambda captures its own ID rather
                // than one variable shared by every task.
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                if (MasterDataManager.Default.GetObject(pjObjId) as FmpOutput != null)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = BaseController.GetFmpControllerByOutput(pjObjId);
                        var pjOutputIndex = BaseController.GetFmpOutputIndex(pjObjId);

                        if (geoModeMap.ContainsKey(pjObjId))
                        {
                            fmpController.SetGeometoryMode(pjOutputIndex, geoModeMap[pjObjId]);
                        }
                    }));
                }
            }
            // Blocks the caller until every output has received its command, so the next step sees
            // all modes applied.
            Task.WaitAll(tasks.ToArray());

            return rc;
        }


        /// <summary>
        /// Sets the same geometry mode on every FMP output in the area. true is sent as valueIdx 2
        /// and false as valueIdx 0, and no per-output map is consulted.
        /// </summary>
        private int SetAllFmpGeoMode(ContentsOutlineObject contentsOutlineObject, bool value)
        {
            int rc = 0;
            List<Task> tasks = new List<Task>();
            for (var i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                if (MasterDataManager.Default.GetObject(pjObjId) as FmpOutput != null)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = BaseController.GetFmpControllerByOutput(pjObjId);
                        var pjOutputIndex = BaseController.GetFmpOutputIndex(pjObjId);

                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        valueSet.valueIdx = value == true ? 2 : 0;
                        fmpController.SetGeometoryMode(pjOutputIndex, valueSet);
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());

            return rc;
        }

        /// <summary>
        /// Sends the EDGE BLENDING-MODE custom command to each FMP output that has an entry in
        /// blackLevelMap, using that entry unchanged. It is used to write back values captured
        /// earlier. Outputs without an entry keep their current mode.
        /// </summary>
        private int SetAllFmpBlackLevel(ContentsOutlineObject contentsOutlineObject, Dictionary<string, IIAPjCmdValueSet> blackLevelMap)
        {
            int rc = 0;
            List<Task> tasks = new List<Task>();
            for (var i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                if (MasterDataManager.Default.GetObject(pjObjId) as FmpOutput != null)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = BaseController.GetFmpControllerByOutput(pjObjId);
                        var pjOutputIndex = BaseController.GetFmpOutputIndex(pjObjId);

                        if (blackLevelMap.ContainsKey(pjObjId))
                        {
                            fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", pjOutputIndex, blackLevelMap[pjObjId]);
                        }
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());

            return rc;
        }


        /// <summary>
        /// Switches edge blending mode on (valueIdx 1) or off (valueIdx 0) for every output in the
        /// area. Unlike the helpers above, it also covers plain projectors, which go through a
        /// ProjectorController command that takes no output index. Objects of any other type are
        /// ignored. Returns 0 in every case.
        /// </summary>
        public int SetAllFmpBlackLevelOnOff(ContentsOutlineObject contentsOutlineObject, bool value)
        {
            int rc = 0;
            List<Task> tasks = new List<Task>();
            for (var i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                // The object type is looked up once on the calling thread, and that decides which
                // branch and which controller the task uses.
                var baseObject = MasterDataManager.Default.GetObject(pjObjId);
                if (baseObject as FmpOutput != null)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = BaseController.GetFmpControllerByOutput(pjObjId);
                        var pjOutputIndex = BaseController.GetFmpOutputIndex(pjObjId);

                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        valueSet.valueIdx = value == true ? 1 : 0;
                        fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", pjOutputIndex, valueSet);
                    }));
                }
                else if (baseObject as ProjectorObject != null)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var projController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        valueSet.valueIdx = value == true ? 1 : 0;
                        projController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", valueSet);
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());

            return rc;
        }

        /// <summary>
        /// Sets _cancelAction and asks the detection service to stop. The camera run reads the flag
        /// only once, after its settling pause and before exposure switching and detection begin.
        /// Once PJDetectGrid is running, only the service call can stop it.
        /// </summary>
        public int CancelDetectGridOnsiteWithCamera()
        {
            int rc = (int)ReturnCode.SUCCESS;
            _cancelAction = true;
            _detectGridService.CancelDetectGrid();
            return rc;
        }

        /// <summary>
        /// カメラを使用して実機環境でグリッド点を検出する
        /// </summary>
        /// <param name="cameraId">格子状のグリッド点を検出するためのカメラのObjectID</param>
        /// <param name="detectGridMode">格子点検出モード　0：RGB　1：色分けRGB</param>
        /// <param name="grayCodeMode">格子点検出モード　0：PointList　1：全点</param>
        /// <param name="contentObjec">コンテンツエリアオブジェクト</param>
        /// <returns>0:SUCCESS</returns>
        public int ExecuteDetectGridOnsiteWithCamera(string cameraId, int detectGridMode, int grayCodeMode = 0, ContentsOutlineObject contentObjec = null, BlackLevelInfo blackLevelInfo = null, OnRefreshLoadImageCallback callback = null, bool IsAll = false)
        {
            int rc = -1;
            ContentsOutlineObject target = null;
            List<string> pjObjIdList = null;
            List<string> graycodePjObjIdList = null;
            List<string> bindingInfo = null;
            IIAAutoScreenProject autoScreenProject = null;

            Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> initdata = null;
            Dictionary<string, Dictionary<string, object>> geoData = null;

            int camNo = 0;
            try
            {
                // camNo is the zero-based layout index, both with a content area passed in and
                // when every content area is searched, and is passed to PJOutputReshapeFile.
                if (contentObjec != null)
                {
                    ContentsOutlineObject contentObj = contentObjec;
                    for (int ix = 0; ix < contentObj.CamLayoutInfo.CamLayoutList.Count; ++ix)
                    {
                        if (contentObj.CamLayoutInfo.CamLayoutList[ix].CameraID == cameraId)
                        {
                            target = contentObj;
                            pjObjIdList = contentObj.CamLayoutInfo.CamLayoutList[ix].PjObjIdList;
                            camNo = ix;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (ContentsOutlineObject contentObj in MasterDataManager.Default.ContentAreaList())
                    {
                        bool found = false;
                        for (int ix = 0; ix < contentObj.CamLayoutInfo.CamLayoutList.Count; ++ix)
                        {
                            if (contentObj.CamLayoutInfo.CamLayoutList[ix].CameraID == cameraId)
                            {
                                target = contentObj;
                                pjObjIdList = contentObj.CamLayoutInfo.CamLayoutList[ix].PjObjIdList;
                                camNo = ix;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
                if (target != null && pjObjIdList != null && pjObjIdList.Count > 0)
                    rc = (int)ReturnCode.SUCCESS;

                // CreateAutoScreenProject also fills graycodePjObjIdList, which is later passed to
                // PJDetectGrid. A non-success code here skips capture entirely.
                if (rc == (int)ReturnCode.SUCCESS)
                    rc = CreateAutoScreenProject(target, out autoScreenProject, cameraId, out graycodePjObjIdList);

                if (rc == (int)ReturnCode.SUCCESS)
                {
                    // initdata and geoData are created only once setup has succeeded. The restore
                    // block below checks them for null, so it never touches outputs that were not
                    // switched.
                    initdata = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();
                    // FMP areas always have their output modes saved and switched. Projector areas
                    // only do so when a black-level run is requested through blackLevelInfo.
                    if (target.ContentsOutlineTypes == ContentsOutlineTypes.FMP || ((target.ContentsOutlineTypes == ContentsOutlineTypes.Projector && blackLevelInfo != null)))
                    {
                        AllFmpOutputStartDetectGridMode(target, initdata, blackLevelInfo);
                    }
                    geoData = new Dictionary<string, Dictionary<string, object>>();
                    if (target.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                    {
                        // Projector settings for FMP areas are recorded into geoData here and
                        // written back after the run, so geoData has to stay alive until then.
                        SetAllProjectorForFMPOff(target, geoData);
                    }
                    // Fixed 500 ms pause after switching modes. _cancelAction is checked only
                    // after this pause.
                    Thread.Sleep(500);

                    if (!this._cancelAction)
                    {
                        var basePath = baseWorkFolder;
                        basePath = basePath + "\\" + target.ObjId;
                        List<IIADetectGridPoint> detectGridPointList = null;
                        // For a single-camera run only the given camera's exposure is switched.
                        // With IsAll the area-level SwitchExposureSetting is used for target.ObjId
                        // instead.
                        if (!IsAll)
                        {
                            var cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraId);
                            cameraController.SwitchExposureSetting(true);
                            // For GigE cameras the method waits until the camera command queue is
                            // empty, then pauses another 500 ms, so the exposure switch has taken
                            // effect before capture starts.
                            if ((MasterDataManager.Default.GetObject(cameraId) as CameraObject).CameraInfo.DeviceType == CameraTypes.GiGE)
                            {
                                while (cameraController.GetQueueCount() > 0)
                                {
                                    Thread.Sleep(10);
                                }
                                Thread.Sleep(500);
                            }
                        }
                        else
                        {
                            this.SwitchExposureSetting(target.ObjId, true);
                        }

                        PJOutputReshapeFile(target, camNo);

                        bindingInfo = IIACommonUtility.GetCameraBindingInfo(cameraId);

                        // The service may write its own error code into rc through ref. The check
                        // below replaces rc with -1 only when it is still SUCCESS, so a specific
                        // failure code from the service is kept.
                        detectGridPointList = _detectGridService.PJDetectGrid(autoScreenProject, basePath, ref rc, detectGridMode, grayCodeMode, bindingInfo, graycodePjObjIdList, blackLevelInfo, callback, IsAll);

                        if (detectGridPointList == null || detectGridPointList.Count <= 0)
                        {
                            if (rc == (int)ReturnCode.SUCCESS) rc = -1;
                        }
                    }
                    else
                        rc = -1;
                }

                // This also runs when an earlier step failed. When no camera layout matched,
                // target is null and the dereference throws; the catch handles it and rc
                // stays -1.
                if (target.ContentsOutlineTypes != ContentsOutlineTypes.Projector)
                {
                    // Areas of any type other than Projector get FMP test patterns off. Projector
                    // areas get projector test patterns off only when this is not a black-level
                    // run.
                    SetAllFmpTestPatternOff(target);
                }
                else
                if (blackLevelInfo == null)
                {
                    SetAllPJTestPatternOff(target);
                }
            }
            catch (Exception ex)
            {
                // Keeps an error code that was already set and turns only a leftover SUCCESS into
                // -1. The exception itself is not reported.
                if (rc == (int)ReturnCode.SUCCESS) rc = -1;
            }
            finally
            {
                // Cleared on every exit path, so a cancel request applies to at most one run.
                _cancelAction = false;
            }
            // initdata and geoData are non-null only when target was found, and the &&
            // short-circuits before target is dereferenced, so this block does not run when the
            // lookup failed. An exception while restoring sets rc to -1 even after successful
            // detection.
            try
            {
                // Output modes and projector settings are restored after every run, also when
                // detection found no points, was cancelled or failed.
                if (initdata != null && (target.ContentsOutlineTypes == ContentsOutlineTypes.FMP || ((target.ContentsOutlineTypes == ContentsOutlineTypes.Projector && blackLevelInfo != null))))
                {
                    this.AllFmpOutputEndDetectGridMode(target, initdata);
                }
                if (geoData != null && target.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                {
                    SetAllProjectorForFMPRestore(target, geoData);
                }
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }


        /// <summary>
        /// イメージファイルを使用して実機環境でグリッド点を検出する
        /// </summary>
        /// <param name="cameraId">格子状のグリッド点を検出するためのカメラのObjectID</param>
        /// <param name="detectGridMode">格子点検出モード　0：RGB　1：色分けRGB</param>
        /// <returns>0:SUCCESS</returns>
        public int ExecuteDetectGridOnsiteWithImage(string cameraId, int detectGridMode, int pjLayoutIndex)
        {
            int rc = -1;
            ContentsOutlineObject contentsOutlineObject = null;
            List<string> pjObjIdList = new List<string>();

            int count = 0;
            int camNo = 0;

            foreach (var contentObj in MasterDataManager.Default.ContentAreaList())
            {
                for (int camLayoutIndex = 0; camLayoutIndex < contentObj.CamLayoutInfo.CamLayoutList.Count; ++camLayoutIndex)
                {
                    if (contentObj.CamLayoutInfo.CamLayoutList[camLayoutIndex].CameraID == cameraId)
                    {
                        for (int idx = 0; idx < contentObj.CamLayoutInfo.CamLayoutList[camLayoutIndex].PjObjIdList.Count; idx++)
                        {
                            contentsOutlineObject = contentObj;
                            // Matches only on the first device ID of each projector layout, but
                            // the loop below adds all of that layout's device IDs.
                            var outputReshape = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.DevicseID[0] == contentObj.CamLayoutInfo.CamLayoutList[camLayoutIndex].PjObjIdList[idx]);
                            foreach (var pjId in outputReshape.DevicseID)
                            {
                                pjObjIdList.Add(pjId);
                            }
                        }
                        camNo = camLayoutIndex;
                        break;
                    }
                }
                // contentsOutlineObject is set only inside the inner loop over projector IDs, so a
                // matching camera layout with an empty PjObjIdList does not stop the search.
                if (contentsOutlineObject != null)
                {
                    break;
                }
            }
            if (contentsOutlineObject != null && pjObjIdList != null && pjObjIdList.Count > 0)
            {
                rc = (int)ReturnCode.SUCCESS;
            }

            if (rc == (int)ReturnCode.SUCCESS)
            {
                var path = baseWorkFolder + "\\" + contentsOutlineObject.ObjId;

                PJOutputReshapeFile(contentsOutlineObject, camNo);

                // Converts the zero-based layout index to the 1-based number used in file names.
                // For example, camNo 0 and pjLayoutIndex 2 give testK\Cam001\white_diff2.bmp,
                // point_1_2.csv and NPD_Param1_2.dat.
                count = camNo + 1;

                var pathWhite = path + string.Format(@"\testK\Cam{0:D3}\white_diff{1}.bmp", count, pjLayoutIndex);
                var pointCsvPath = path + string.Format(@"\point_{0}_{1}.csv", count, pjLayoutIndex);
                var npdPath = path + string.Format(@"\NPD_Param{0}_{1}.dat", count, pjLayoutIndex);
                // Mode 0 uses both the wuxga and the white difference images. Mode 1 uses only the
                // white image with 3-channel colour detection. Any other value uses the gray-code
                // capture graycode0_N.jpg and writes its parameters to a .json file instead of a
                // .dat file.
                if (detectGridMode == 0)
                {
                    var pathWuxga = path + string.Format(@"\testK\Cam{0:D3}\wuxga_diff{1}.bmp", count, pjLayoutIndex);
                    var logPath = path + string.Format(@"\detectgrid_{0}_{1}.log", count, pjLayoutIndex);
                    rc = DetectGrid(pathWuxga, pointCsvPath, npdPath, pathWhite, logPath);
                }
                else if (detectGridMode == 1)
                {
                    var logPath = path + string.Format(@"\detectgrid3ch_{0}_{1}.log", count, pjLayoutIndex);
                    rc = DetectGrid3chColor(pathWhite, pointCsvPath, npdPath, logPath);
                }
                else
                {
                    var graycode0Path = path + string.Format(@"\testK\Cam{0:D3}\graycode0_{1}.jpg", count, pjLayoutIndex);
                    var npdJisonPath = path + string.Format(@"\NPD_Param{0}_{1}.json", count, pjLayoutIndex);
                    var logPath = path + string.Format(@"\detectgridgraycode_{0}_{1}.log", count, pjLayoutIndex);
                    rc = DetectGridGraycode(graycode0Path, pointCsvPath, npdJisonPath, logPath);
                }
            }

            return rc;
        }


        /// <summary>
        /// イメージファイルを使用して実機環境でグリッド点を検出する
        /// </summary>
        /// <param name="cameraId">格子状のグリッド点を検出するためのカメラのObjectID</param>
        /// <returns>0:SUCCESS</returns>
        public int ExecuteDetectGridOnsiteWithFilter(string cameraId, bool isColorMode, int pjIndex)
        {
            int rc = -1;
            ContentsOutlineObject contentsOutlineObject = null;
            List<string> pjObjIdList = null;

            int count = 1;
            foreach (var contentObj in MasterDataManager.Default.ContentAreaList())
            {
                foreach (var camLayout in contentObj.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.CameraID == cameraId)
                    {
                        contentsOutlineObject = contentObj;
                        pjObjIdList = camLayout.PjObjIdList;
                        break;
                    }
                }
                if (contentsOutlineObject != null)
                {
                    break;
                }
            }
            if (contentsOutlineObject != null && pjObjIdList != null && pjObjIdList.Count > 0)
            {
                rc = (int)ReturnCode.SUCCESS;
            }

            if (rc == (int)ReturnCode.SUCCESS)
            {
                var path = baseWorkFolder + "\\" + contentsOutlineObject.ObjId;

                OutputReshapeFile(contentsOutlineObject);

                // The paths depend only on count and pjIndex, not on i, so each pass works on the
                // same files and rc holds the result of the last pass. If the area has no
                // projector layouts, nothing runs and rc stays SUCCESS.
                for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    var pathWhite = path + string.Format("\\testK\\Cam{0:D3}\\white_diff{1}.bmp", count, pjIndex);
                    var pointCsvPath = path + string.Format("\\point_{0}_{1}.csv", count, pjIndex);
                    var npdPath = path + string.Format("\\NPD_Param{0}_{1}.dat", count, pjIndex);
                    // When isColorMode is true, DetectGrid is used with the wuxga and white
                    // images. When it is false, the 3-channel colour routine is used with the
                    // white image only.
                    if (isColorMode)
                    {
                        var pathWuxga = path + string.Format(@"\testK\Cam{0:D3}\wuxga_diff{1}.bmp", count, pjIndex);
                        // The doubled braces in the interpolated string come out as single braces,
                        // so string.Format receives "\\detectgrid_{0}_{1}.log". With count 1 and
                        // pjIndex 3 that gives detectgrid_1_3.log.
                        var logPath = path + string.Format($"\\detectgrid_{{0}}_{{1}}.log", count, pjIndex);
                        rc = DetectGrid(pathWuxga, pointCsvPath, npdPath, pathWhite, logPath);
                    }
                    else
                    {
                        var logPath = path + string.Format("\\detectgrid3ch_{0}_{1}.log", count, pjIndex);
                        rc = DetectGrid3chColor(pathWhite, pointCsvPath, npdPath, logPath);
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Checks the detected point data in the area's work folder. Returns -1 without checking
        /// when contentObject is null, otherwise the CheckPointData result.
        /// </summary>
        public int PJExecuteCheckPointDataOnsite(ContentsOutlineObject contentObject)
        {
            int rc = -1;
            ContentsOutlineObject contentsOutlineObject = contentObject;

            if (contentsOutlineObject != null)
            {
                rc = CheckPointData(baseWorkFolder + "\\" + contentsOutlineObject.ObjId);
            }

            return rc;
        }



        /// <summary>
        /// 検出したグリッド点データをチェックする
        /// </summary>
        /// <param name="contentObject">コンテンツエリアオブジェクト</param>
        /// <returns>0:SUCCESS /0以外:FAIL</returns>
        public int ExecuteCheckPointDataOnsite(ContentsOutlineObject contentObject)
        {
            int rc = -1;
            ContentsOutlineObject contentsOutlineObject = contentObject;

            if (contentsOutlineObject != null)
            {
                rc = CheckPointData(baseWorkFolder + "\\" + contentsOutlineObject.ObjId);
            }

            return rc;
        }
        /// <summary>
        /// 検出したグリッド点データをチェックする
        /// </summary>
        /// <param name="cameraId">格子状のグリッド点を検出するためのカメラのObjectID</param>
        /// <returns>0:SUCCESS /0以外:FAIL</returns>
        public int ExecuteCheckPointDataOnsite(string cameraId)
        {
            int rc = -1;
            ContentsOutlineObject contentsOutlineObject = null;

            foreach (var contentObj in MasterDataManager.Default.ContentAreaList())
            {
                foreach (var camLayout in contentObj.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.CameraID == cameraId)
                    {
                        contentsOutlineObject = contentObj;
                        break;
                    }
                }

                if (contentsOutlineObject != null)
                {
                    break;
                }
            }

            if (contentsOutlineObject != null)
            {
                rc = CheckPointData(baseWorkFolder + "\\" + contentsOutlineObject.ObjId);
            }

            return rc;
        }

        /// <summary>
        /// Deletes the area's lut_p2c.csv, if it exists, and then all black-level history entries
        /// and their folders. Always returns SUCCESS and does not pass on the result of
        /// ClearAutoAdjustHistory.
        /// </summary>
        public int ClearBlackLevelHistory(ContentsOutlineObject contentArea)
        {
            int rc = (int)ReturnCode.SUCCESS;

            var contentsPath = $@"{baseWorkFolder}\{contentArea.ObjId}";
            var srcLutPath = $@"{contentsPath}\lut_p2c.csv";

            if (File.Exists(srcLutPath))
            {
                File.Delete(srcLutPath);
            }

            ClearAutoAdjustHistory(contentArea, AdjustDataTypes.BlackLevelData);

            return rc;
        }

        /// <summary>
        /// Clears black-level data for the areas returned by ContentAreaList(true) and by
        /// ContentAreaList(). An area returned by both is processed twice; the second pass finds no
        /// file and an already cleared list.
        /// </summary>
        public int ClearBlackLevelHistory()
        {
            int rc = (int)ReturnCode.SUCCESS;

            foreach (var content in MasterDataManager.Default.ContentAreaList(true))
            {
                this.ClearBlackLevelHistory(content);
            }
            foreach (var content in MasterDataManager.Default.ContentAreaList())
            {
                this.ClearBlackLevelHistory(content);
            }

            return rc;
        }

        /// <summary>
        /// The latest geometry setting is stored only on the first camera layout. Returns null when
        /// the area has no camera layouts.
        /// </summary>
        public AutoAdjustHistory GetRecentlyGeoSetting(ContentsOutlineObject contentArea)
        {
            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                return contentArea.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory;
            }
            return null;
        }

        /// <summary>
        /// Does nothing when there are no camera layouts but still returns SUCCESS.
        /// </summary>
        public int ClearRecentlyGeoSetting(ContentsOutlineObject contentArea)
        {
            int rc = (int)ReturnCode.SUCCESS;

            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                contentArea.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory = null;
            }

            return rc;
        }

        /// <summary>
        /// Stores the setting on the first camera layout only. An area without camera layouts keeps
        /// nothing and still reports SUCCESS.
        /// </summary>
        public int SaveRecentlyGeoSetting(ContentsOutlineObject contentArea, AutoAdjustHistory setting)
        {
            int rc = (int)ReturnCode.SUCCESS;

            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                contentArea.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory = setting;
            }

            return rc;
        }

        /// <summary>
        /// Deletes every history folder of one adjustment type and empties the matching list on the
        /// first camera layout. Each folder is
        /// basePath\AUTO_ADJUST_HISTORY_FOLDER_NAME\name\history.Name, where name is chosen from
        /// the type below. An area without camera layouts returns SUCCESS untouched, and an
        /// unsupported type returns -1 before anything is deleted.
        /// </summary>
        public int ClearAutoAdjustHistory(ContentsOutlineObject contentArea, AdjustDataTypes dataType)
        {
            int rc = (int)ReturnCode.SUCCESS;
            List<AutoAdjustHistory> historys = null;
            string name = "";
            var basePath = $@"{baseWorkFolder}\{contentArea.ObjId}";

            if (contentArea.CamLayoutInfo.CamLayoutList.Count <= 0)
            {
                return rc;
            }
            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];
            if (dataType == AdjustDataTypes.MaskAdjustData)
            {
                name = "masking";
                historys = camLayout.MaskingHistory;
            }
            else if (dataType == AdjustDataTypes.WarpData)
            {
                // Clearing WarpData also resets the selected history index and replaces GeoSetting
                // with a new empty AutoAdjustHistory. WarpDataFS resets only the index.
                name = "geo";
                historys = camLayout.GeoHistory;
                camLayout.GeoSelectHistoryIndex = 0;
                camLayout.GeoSetting = new AutoAdjustHistory();
            }
            else if (dataType == AdjustDataTypes.WarpDataFS)
            {
                name = "geoFS";
                historys = camLayout.GeoFSHistory;
                camLayout.GeoSelectHistoryIndex = 0;
            }
            else if (dataType == AdjustDataTypes.ColorMatchingData)
            {
                name = "color";
                historys = camLayout.ColorHistory;
            }
            else if (dataType == AdjustDataTypes.BlackLevelData)
            {
                name = "blacklevel";
                historys = camLayout.BlackLevelHistory;
            }
            else
            {
                return -1;
            }

            foreach (var history in historys)
            {
                var filePath = $@"{basePath}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\{name}\{history.Name}";
                if (Directory.Exists(filePath))
                {
                    // Deleted recursively, so any files inside the history folder go with it.
                    // Entries whose folder is already gone are skipped, but they are still removed
                    // from the list below.
                    Directory.Delete(filePath, true);
                }
            }
            historys.Clear();

            return rc;
        }
        /// <summary>
        /// Forwards to the overload that takes a leading string argument, passing an empty string
        /// and the same history list, type and result.
        /// </summary>
        public int SaveAutoAdjustHistory(ContentsOutlineObject contentArea, List<AutoAdjustHistory> historys, AdjustDataTypes dataType, AdjustResultTypes adjustResult = AdjustResultTypes.AutoAdjustOK)
        {
            return SaveAutoAdjustHistory("", contentArea, historys, dataType, adjustResult);
        }
    }
}
