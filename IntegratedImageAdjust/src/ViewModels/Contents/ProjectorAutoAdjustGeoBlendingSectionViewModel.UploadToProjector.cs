/*
 * Carries automatic geometry and edge-blending results between history folders and the projectors
 * of the current contents, and also drives shutters and test patterns, copies free-shape project
 * files into the temp folder and turns cursor positions into outline points. Projectors are found
 * through the shared `contents` layout, ProjectManager's controllers and MasterDataManager's
 * objects. Each projector is identified by its position in a flat walk over every layout in
 * `PjLayoutList`, and that position names its files as `projector_NN` with NN = position + 1, two
 * digits. The upload and restore methods also overwrite the "EB" value kept in ProjectManager's
 * `BeforeAutoAdjustProjectorSettings`, so the stored edge-blending slot matches what was last
 * sent.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using System.Xml.Linq;
using SharpCompress.Readers;
using SharpCompress.Archives;
using System.Windows.Controls;
using LorviZa.Controller;
using LorviZa.Services;
using LorviZa.Common;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Contents;
using LorviZa.Service;
using LorviZa.Views.Pages;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// Applies a shutter state to each layout's projectors by position. Within each layout,
        /// only the device at position `layer - 1` gets `shutter` or its opposite, depending on the
        /// camera. Every other device with a controller is sent `true`. Devices whose master object
        /// is not a ProjectorObject, or that have no controller, are skipped.
        /// </summary>
        private void SetShutterByLayerAndCamera(string layer, string cameraName, bool shutter)
        {
            if (contents != null)
            {
                for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    // `layer` must be a numeric string, because Convert.ToInt32 is applied without
                    // a check. For example, "2" gives 1, which is the second device of every
                    // layout. The value does not depend on `i`, so each layout uses the same
                    // position.
                    int activePj = Convert.ToInt32(layer) - 1;
                    for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                    {
                        var projectorId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                        var pj = MasterDataManager.Default.GetObject(projectorId) as ProjectorObject;
                        if (pj != null)
                        {
                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorId);
                            if (controller != null)
                            {
                                // The index is compared with `j`, the position inside the current
                                // layout, not with the flat position across all layouts.
                                if (activePj == j)
                                {
                                    if (cameraName.Equals("ALL"))
                                    {
                                        controller.SetShutter(shutter);
                                    }
                                    else
                                    {
                                        // With a specific camera, the shutter value is `shutter`
                                        // only if one of that camera's target areas lists this
                                        // projector. Otherwise the projector gets the inverted
                                        // value.
                                        var list = TargetAreaList.Where(item => item.CameraName == cameraName).ToList();
                                        bool shutterOpen = false;
                                        foreach (var targetArea in list)
                                        {
                                            // ProjectionArea is a comma-separated list of
                                            // two-digit projector numbers. A projector whose
                                            // ObjNumId is 3 matches the entry "03".
                                            string[] areaProjectID = targetArea.ProjectionArea.Split(",", StringSplitOptions.None);
                                            if (areaProjectID.Contains(pj.ObjNumId.ToString("00")))
                                            {
                                                controller.SetShutter(shutter);
                                                shutterOpen = true;
                                                break;
                                            }
                                        }
                                        // No target area of this camera covers the projector, so
                                        // it receives the opposite of the requested state.
                                        if (shutterOpen == false)
                                        {
                                            controller.SetShutter(!shutter);
                                        }
                                    }
                                }
                                else
                                {
                                    // Projectors that are not at the selected position always
                                    // receive `true`, whatever `shutter` is.
                                    controller.SetShutter(true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same position-based shutter control as SetShutterByLayerAndCamera, but with no camera
        /// filter and no ProjectorObject check. "ALL" applies `shutter` to every device in every
        /// layout.
        /// </summary>
        private void SetShutterByLayer(string layer, bool shutter)
        {
            if (contents != null)
            {
                for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    if (layer.Equals("ALL"))
                    {
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                        {
                            var projectorId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorId);
                            if (controller != null)
                            {
                                controller.SetShutter(shutter);
                                // A status message carrying the projector id is sent only when the
                                // shutter is set to false. Setting it to true sends nothing.
                                if (shutter == false)
                                {
                                    WeakReferenceMessenger.Default.Send<string, string>(projectorId, MessageToken.ProjectorShutterStatusByPjBL);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any value other than "ALL" must parse as an integer. Position `layer -
                        // 1` in each layout gets `shutter`, and the rest are sent `true` without a
                        // message.
                        int activePj = Convert.ToInt32(layer) - 1;
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                        {
                            var projectorId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorId);
                            if (controller != null)
                            {
                                if (activePj == j)
                                {
                                    controller.SetShutter(shutter);
                                    if (shutter == false)
                                    {
                                        WeakReferenceMessenger.Default.Send<string, string>(projectorId, MessageToken.ProjectorShutterStatusByPjBL);
                                    }
                                }
                                else
                                {
                                    controller.SetShutter(true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one test pattern to every device in every layout at the same time, using one task
        /// per device, and blocks until all tasks finish. The returned value is 0 on every path
        /// through the method.
        /// </summary>
        private int SetAllTestPattern(ContentsOutlineObject contentsOutlineObject, string testPattern)
        {
            int ret = 0;

            List<Task> taskList = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int pjIndex = 0; pjIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; pjIndex++)
                {
                    var pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[pjIndex];

                    // The master object is resolved on the calling thread, before the task starts.
                    // Its runtime type then picks the path: an FmpOutput goes through its FMP
                    // controller and output index, and a ProjectorObject goes through its
                    // projector controller. Any other type does nothing.
                    var baseObject = MasterDataManager.Default.GetObject(pjObjId);

                    // `pjObjId` and `baseObject` are declared inside the loop body, so each task
                    // captures its own device rather than the last one.
                    taskList.Add(Task.Run(() =>
                    {
                        if (baseObject is FmpOutput)
                        {
                            FmpController fmpController = GetFmpControllerByOutput(pjObjId);
                            int result = GetFmpOutputIndex(pjObjId);
                            // A null pattern still creates and runs the tasks, but no command is
                            // sent.
                            if (testPattern != null)
                            {
                                fmpController.SetTestPattern(testPattern, result, false);

                            }
                        }
                        else if (baseObject is ProjectorObject)
                        {
                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                            if (testPattern != null)
                            {
                                controller.SetTestPattern(testPattern);
                            }
                        }
                    }));
                }
            }

            // WaitAll blocks the caller until every device has been handled. An exception thrown
            // inside any task surfaces here as an AggregateException.
            Task.WaitAll(taskList.ToArray());
            return ret;
        }

        /// <summary>
        /// 対象の投写機に自動幾何補正結果を投写する
        /// </summary>
        /// <param name="historyDir">自動補正時のファイルパス</param>
        /// <param name="deviceID">プロジェクターデバイスID</param>
        /// <param name="tmpPjIndex">プロジェクターIDX</param>
        /// <returns>成功/</returns>
        private bool UploadResultToPj(string historyDir, string deviceID, int tmpPjIndex)
        {
            // Stays true unless ImportPrjFile returns non-zero. With no controller, the method
            // returns true without doing anything.
            bool ret = true;
            ProjectorObject projector = MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
            ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
            if (controller != null)
            {
                // Value index 0 is sent to the panel outer-frame camera link first. This happens
                // even when no .prj file exists for this projector.
                IIAPjCmdValueSet valueSetting = new IIAPjCmdValueSet();
                valueSetting.valueIdx = 0;
                controller.SetProjectorPanelOuterFrameCameraLink(valueSetting);
                // For example, tmpPjIndex 0 gives `historyDir\projector_01.prj`.
                string prjFile = $"{historyDir}\\projector_" + string.Format("{0:D2}", tmpPjIndex + 1) + ".prj";
                if (File.Exists(prjFile))
                {
                    // The storage type comes from the first camera layout's first geometry
                    // history. The dictionary indexer throws if `deviceID` has no entry.
                    int geoMemoryIndex = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].PjGeoStorageType[deviceID];
                    valueSetting = new IIAPjCmdValueSet();
                    // Mapping from stored memory index to geometry mode: 0 → 3, 1 → 3, 2 → 4. In
                    // general, any non-zero n maps to n + 2.
                    if (geoMemoryIndex == 0)
                    {
                        valueSetting.valueIdx = 3;
                    }
                    else
                    {
                        valueSetting.valueIdx = geoMemoryIndex + 2;
                    }
                    controller.SetGeometoryMode(valueSetting);
                    // The storage type passed to the import is the mode minus 2. Memory index 0
                    // therefore imports into type 1, and index 2 imports into type 2.
                    if (controller.ImportPrjFile(prjFile, (PjStorageType)(valueSetting.valueIdx - 2)) != 0)
                    {
                        ret = false;
                    }
                    valueSetting = new IIAPjCmdValueSet();
                    // Edge-blending mode is FreeShapeSaveIn + 2 when a free-shape slot is chosen,
                    // for example slot 1 → 3. Otherwise it is 1.
                    if (contents.FreeShapeSaveIn > 0)
                    {
                        valueSetting.valueIdx = contents.FreeShapeSaveIn + 2;
                    }
                    else
                    {
                        valueSetting.valueIdx = 1;
                    }
                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", valueSetting);
                    // The blend data is imported from the same .prj file after the edge-blending
                    // mode has been set. Black level is then linked to geometry.
                    controller.ImportBlendPrjFile(prjFile, true);
                    controller.SetBlackLevelGeoLink(true);
                    // The stored "EB" value is replaced only when both the device entry and the
                    // "EB" key already exist. It is never added.
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                    {
                        var settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                        if (settings.ContainsKey("EB"))
                        {
                            settings["EB"] = valueSetting;
                        }
                    }

                    // An empty history stays empty. A non-empty one is replaced by a single entry,
                    // freshly read from the controller, covering all edge-blending frames.
                    if (projector != null && projector.AdjustInfo.PjEbHistory.PjadjustDataList.Count != 0)
                    {
                        // IIARmia
                        var pjData = new PjEdgeBlendingAdjustData();
                        pjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        Utilities.Utilities.GetIIARmiaGeoEBBLMaunalData(pjData, controller, CommonEnum.EdgeBlendingFrameType.ALL);
                        projector.AdjustInfo.PjEbHistory.PjadjustDataList.Clear();
                        projector.AdjustInfo.PjEbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        projector.AdjustInfo.PjEbHistory.PjadjustDataList.Add(pjData);
                    }
                }
                // Margins are sent whenever a controller exists, even if the .prj file was
                // missing.
                SendMarginSettingByPrj(prjFile, deviceID);
            }
            return ret;
        }


        /// <summary>
        /// 自由形状での結果をアップロードする。
        /// </summary>
        /// <param name="historyDir"></param>
        /// <param name="deviceID"></param>
        /// <param name="tmpPjIndex"></param>
        /// <returns></returns>
        private bool UploadFreeShapeResultToPj(string historyDir, string deviceID, int tmpPjIndex)
        {
            // Nothing assigns `ret` again, so the method returns true on every path.
            bool ret = true;
            ProjectorObject projector = MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;


            ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
            if (controller != null)
            {
                // For example, tmpPjIndex 2 gives `historyDir\projector_03.png`.
                string freeShapePng = $"{historyDir}\\projector_" + string.Format("{0:D2}", tmpPjIndex + 1) + ".png";
                if (File.Exists(freeShapePng))
                {
                    var valueSetting = new IIAPjCmdValueSet();
                    // Unlike the .prj upload, there is no fallback to 1 here. FreeShapeSaveIn 1
                    // gives edge-blending mode 3.
                    valueSetting.valueIdx = contents.FreeShapeSaveIn + 2;
                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", valueSetting);

                    IIAFmpCgiContent fmpContent = new IIAFmpCgiContent();
                    var fmpData = new IIAFmpCgiData();
                    fmpData.DataType = FmpCgiDataTypes.FREESHAPE;
                    fmpData.Data = System.IO.File.ReadAllBytes(freeShapePng);
                    fmpContent.FmpCgiDataList.Add(fmpData);
                    // The PNG bytes are sent as FREESHAPE data to slot FreeShapeSaveIn − 1, so
                    // save slot 1 targets slot 0.
                    controller.UploadFreeShapeData(fmpContent, contents.FreeShapeSaveIn - 1, FmpCgiDataTypes.FREESHAPE);
                    if (projector != null)
                    {
                        // The projector's local `eb_freeshapeN.png` for the same slot number is
                        // deleted after the upload.
                        string tmp = ProjectManager.GetInstance().GetObjectSpace(projector) + string.Format("eb_freeshape{0}.png", contents.FreeShapeSaveIn - 1);
                        if (File.Exists(tmp))
                        {
                            File.Delete(tmp);
                        }
                    }
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                    {
                        var settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                        if (settings.ContainsKey("EB"))
                        {
                            settings["EB"] = valueSetting;
                        }
                    }

                    if (projector != null && projector.AdjustInfo.PjEbHistory.PjadjustDataList.Count != 0)
                    {
                        // IIARmia
                        var pjData = new PjEdgeBlendingAdjustData();
                        pjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        Utilities.Utilities.GetIIARmiaGeoEBBLMaunalData(pjData, controller, CommonEnum.EdgeBlendingFrameType.ALL);
                        projector.AdjustInfo.PjEbHistory.PjadjustDataList.Clear();
                        projector.AdjustInfo.PjEbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        projector.AdjustInfo.PjEbHistory.PjadjustDataList.Add(pjData);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 対象の投写機に自動幾何補正結果を戻す
        /// </summary>
        /// <param name="forlderPath">自動補正時のファイルパス</param>
        /// <param name="workFolderPath">センターローダーファイルパス</param>
        /// <param name="deviceID">プロジェクターのデバイスID</param>
        /// <returns>成功/失敗</returns>
        private int RestoreToPj(string forlderPath, string workFolderPath, string deviceID)
        {
            // Returns 0 unless an import runs, in which case it returns the import's result code.
            int ret = 0;
            bool isExist = false;
            int tmpPjIndex = 0;
            // Finds the device's flat position across all layouts. With layouts [A, B] and [C], C
            // gives 2. An id that is not present leaves the total device count, here 3, so
            // `projector_04.prj` is looked up.
            foreach (PjLayout pjLayout in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (string pjID in pjLayout.DevicseID)
                {
                    if (pjID.Equals(deviceID))
                    {
                        isExist = true;
                        break;
                    }
                    ++tmpPjIndex;
                }
                if (isExist)
                {
                    break;
                }
            }

            // The position is turned into a file name the same way as in the upload methods, so
            // index 2 reads `projector_03.prj`.
            string prjFile = $"{forlderPath}\\projector_" + string.Format("{0:D2}", tmpPjIndex + 1) + ".prj";

            ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
            if (controller != null && File.Exists(prjFile))
            {
                int geoMemoryIndex = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].PjGeoStorageType[deviceID];
                // There are three cases. Memory 0 with history selection 0 only switches geometry
                // mode to 0 and imports nothing. Memory 0 with any other selection uses mode 3 and
                // imports into PjStorage_PC1. A non-zero memory n uses mode n + 2 and imports into
                // storage type n.
                if (geoMemoryIndex == 0)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex == 0)
                    {
                        IIAPjCmdValueSet setting = new IIAPjCmdValueSet();
                        setting.valueIdx = 0;
                        controller.SetGeometoryMode(setting);
                    }
                    else
                    {
                        IIAPjCmdValueSet setting = new IIAPjCmdValueSet();
                        setting.valueIdx = 3;
                        controller.SetGeometoryMode(setting);

                        ret = controller.ImportPrjFile(prjFile, PjStorageType.PjStorage_PC1);
                    }
                }
                else
                {
                    IIAPjCmdValueSet setting = new IIAPjCmdValueSet();
                    setting.valueIdx = geoMemoryIndex + 2;
                    controller.SetGeometoryMode(setting);
                    ret = controller.ImportPrjFile(prjFile, (PjStorageType)(setting.valueIdx - 2));
                }

                var dstFile = $"{workFolderPath}\\projector_" + string.Format("{0:D2}", tmpPjIndex + 1) + ".prj";
                // The restored .prj is copied over the same-named file in the work folder. Any
                // copy error is ignored, so the restore continues.
                try
                {
                    System.IO.File.Copy(prjFile, dstFile, true);
                }
                catch (Exception)
                {
                }
                // The edge-blending mode is chosen by the same rule as in UploadResultToPj:
                // FreeShapeSaveIn + 2 when positive, otherwise 1.
                var tmpSetting = new IIAPjCmdValueSet();
                if (contents.FreeShapeSaveIn > 0)
                {
                    tmpSetting.valueIdx = contents.FreeShapeSaveIn + 2;
                }
                else
                {
                    tmpSetting.valueIdx = 1;
                }
                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", tmpSetting);
                // The blend import here passes false, where UploadResultToPj passes true.
                // Black-level linking and the adjust history are also left unchanged on restore.
                controller.ImportBlendPrjFile(prjFile, false);
                if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                {
                    var settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                    if (settings.ContainsKey("EB"))
                    {
                        settings["EB"] = tmpSetting;
                    }
                }

                // Unlike the upload, margins are sent only when a controller and the .prj file
                // both exist.
                SendMarginSettingByPrj(prjFile, deviceID);
            }
            return ret;
        }

        /// <summary>
        /// 自由形状を実施したデータを元に戻す
        /// </summary>
        /// <param name="forlderPath"></param>
        /// <param name="workFolderPath"></param>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        private int RestoreFreeShapeToPj(string forlderPath, string workFolderPath, string deviceID)
        {
            // Nothing assigns `ret` again, so the method returns 0 on every path.
            int ret = 0;
            bool isExist = false;
            int tmpPjIndex = 0;
            // Uses the same flat-position search as RestoreToPj. An unknown id points past the
            // last device.
            foreach (PjLayout pjLayout in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (string pjID in pjLayout.DevicseID)
                {
                    if (pjID.Equals(deviceID))
                    {
                        isExist = true;
                        break;
                    }
                    ++tmpPjIndex;
                }
                if (isExist)
                {
                    break;
                }
            }

            string freeShapePng = $"{forlderPath}\\projector_" + string.Format("{0:D2}", tmpPjIndex + 1) + ".png";

            ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
            if (controller != null && File.Exists(freeShapePng))
            {
                var valueSetting = new IIAPjCmdValueSet();
                // Mode and slot follow the same FreeShapeSaveIn + 2 and FreeShapeSaveIn − 1 rule
                // as UploadFreeShapeResultToPj.
                valueSetting.valueIdx = contents.FreeShapeSaveIn + 2;
                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", valueSetting);

                IIAFmpCgiContent fmpContent = new IIAFmpCgiContent();
                var fmpData = new IIAFmpCgiData();
                fmpData.DataType = FmpCgiDataTypes.FREESHAPE;
                fmpData.Data = System.IO.File.ReadAllBytes(freeShapePng);
                fmpContent.FmpCgiDataList.Add(fmpData);
                controller.UploadFreeShapeData(fmpContent, contents.FreeShapeSaveIn - 1, FmpCgiDataTypes.FREESHAPE);
                ProjectorObject projector = MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                if (projector != null)
                {
                    // The cached `eb_freeshapeN.png` for the slot is removed, as in the upload
                    // path.
                    string tmp = ProjectManager.GetInstance().GetObjectSpace(projector) + string.Format("eb_freeshape{0}.png", contents.FreeShapeSaveIn - 1);
                    if (File.Exists(tmp))
                    {
                        File.Delete(tmp);
                    }
                }
                if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                {
                    var settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                    if (settings.ContainsKey("EB"))
                    {
                        settings["EB"] = valueSetting;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// 切り出しプロジェクト読み込み準備
        /// </summary>
        public void PrepareFreeShapePrjFile()
        {
            // Reads the contents object by this view model's ObjectId rather than using the
            // `contents` field.
            ContentsOutlineObject contentsOutlineObject = MasterDataManager.Default.GetObject(this.ObjectId) as ContentsOutlineObject;
            if (contentsOutlineObject == null)
            {
                return;
            }
            // A save slot of zero or less means no free-shape files are copied.
            if (contentsOutlineObject.FreeShapeSaveIn <= 0)
            {
                //自由形状は使用しない
                return;
            }

            var workspace = ProjectManager.GetInstance().GetWorkspace();
            // The source is the contents folder in the workspace. The destination is the
            // auto-adjust geometry temp folder for the same object id.
            var sourcePath = $@"{workspace}\{contentsOutlineObject.ObjId}\";
            var destPath = $@"{ProjectFileUtils.GetAutoAjustGeoTempDir(contentsOutlineObject.ObjId)}\";

            // `index` is the device's flat position in layout order. `destIndex` is where that
            // device's file is placed in the destination.
            int index = 0;
            int destIndex = 0;
            foreach (PjLayout pjLayout in contentsOutlineObject.PjLayoutInfo.PjLayoutList)
            {
                foreach (string pjID in pjLayout.DevicseID)
                {
                    (int left, int top) = _adjustController.PositionTranslate(index, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                    // LandScape and Single_Portrait use the horizontal count as row width, and
                    // other modes use the vertical count. For example, if PositionTranslate gives
                    // left 1, top 1 with NumH 3, NumS 2 and index 5, then 1·3·2 + 1·2 + 5 % 2 = 9,
                    // which writes `projector_10.prj`.
                    if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape || contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Single_Portrait)
                    {
                        destIndex = (top * contentsOutlineObject.PjLayoutInfo.PjLayoutNumH * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) +
                            (left * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) + (index % contentsOutlineObject.PjLayoutInfo.PjLayoutNumS);
                    }
                    else
                    {
                        destIndex = (top * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) +
                            (left * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) + (index % contentsOutlineObject.PjLayoutInfo.PjLayoutNumS);
                    }

                    // Source files carry an `_FS` suffix and the source position. The destination
                    // file is named from the computed position.
                    var srcFileName = $"projector_{(index + 1):D2}_FS.prj";
                    var destFileName = $"projector_{(destIndex + 1):D2}.prj";

                    // Missing source files are skipped. Existing destination files are
                    // overwritten.
                    if (File.Exists(sourcePath + srcFileName))
                    {
                        File.Copy(sourcePath + srcFileName, destPath + destFileName, true);
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// メッシュ補正のキャプチャファイルを準備する
        /// </summary>
        public void PrepareLibCursorData()
        {
            // The cursor panel is fetched from the application's service container. Nothing
            // happens if it, or its view model, is unavailable.
            GeomtryPage pge = IntegratedImageAdjust.App.GetService<GeomtryPage>();
            ProjectorContentsCursorPanel panel = IntegratedImageAdjust.App.GetService<ProjectorContentsCursorPanel>();
            if (panel != null)
            {
                ProjectorContentsCursorPanelViewModel cursorPanelViewModel = panel.DataContext as ProjectorContentsCursorPanelViewModel;
                if (cursorPanelViewModel != null)
                {
                    ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(this.ObjectId);
                    // The cast throws if the object is not a ContentsOutlineObject. The point list
                    // is cleared before the grid counts are set and new points are built.
                    contentsOutlineObject.ContetnsOutlinePointList.Clear();

                    contentsOutlineObject.NumV = VerGridNum;
                    contentsOutlineObject.NumH = HorGridNum;
                    for (int i = 0; i < cursorPanelViewModel.CursorCollenction.Count; i++)
                    {
                        // Cursors are handled in ascending CursorID order, so the points are added
                        // in that order.
                        var cursorInfo = cursorPanelViewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList()[i];
                        var adjustInfoObject = new ContentsOutlinePoint();
                        IIAVector3 posInfo = new IIAVector3();
                        // In camera-link mode, the layout number is the cursor's camera index.
                        // That index must be valid in CamLayoutList.
                        if (Coordinate == (int)AdjustButtonClickMode.CameraLink)
                        {
                            adjustInfoObject.LayoutNo = cursorInfo.CameraId;
                            var cameraObjectId = contentsOutlineObject.CamLayoutInfo.CamLayoutList[cursorInfo.CameraId].CameraID;

                            CameraObject cameraObject = (CameraObject)MasterDataManager.Default.GetObject(cameraObjectId);
                            // CursorPos is scaled by the camera image size. For example, 0.5 on a
                            // 1920-wide image gives X = 960.
                            posInfo.X = (float)cursorInfo.CursorPos.X * cameraObject.SettingInfo.ImageWidth;
                            posInfo.Y = (float)cursorInfo.CursorPos.Y * cameraObject.SettingInfo.ImageHeight;
                        }
                        else
                        {
                            Point transPoint = new Point(0, 0);
                            // Otherwise the screen position is mapped to a projector id, and
                            // `transPoint` is filled by reference for the conversion that follows.
                            var pjId = panel.GetProjectId(cursorInfo.ScreenCursorPos.X, cursorInfo.ScreenCursorPos.Y, ref transPoint, true);
                            // A negative id means no projector was found there. LayoutNo and the
                            // position then keep the values they were created with.
                            if (pjId >= 0)
                            {
                                IIAPoint point = panel.NoRotationScreenConvertToPjPosition(new IIAPoint { X = transPoint.X, Y = transPoint.Y }, pjId);
                                adjustInfoObject.LayoutNo = pjId;
                                posInfo.X = (float)point.X;
                                posInfo.Y = (float)point.Y;
                            }
                        }
                        // Every cursor adds one point, even one that was not mapped to a
                        // projector.
                        adjustInfoObject.ConfigInfo.Center = posInfo;
                        contents.ContetnsOutlinePointList.Add(adjustInfoObject);
                    }
                }
            }
        }
    }
}
