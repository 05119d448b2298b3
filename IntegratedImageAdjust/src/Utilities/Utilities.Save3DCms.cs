/*
 * Writes a project's 3D simulation state and its content-management state as JSON files under a
 * project folder. Save3DJson gathers scenes, stages and 3D-flagged devices from MasterDataManager,
 * plus the simulator page's device tree, into one .vsssim file. It then writes one adjustment file
 * per 3D projector and one per 3D FMP output, each in a folder named after the object's ObjId. For
 * FMP outputs with no saved manual adjustment, enable flags are read from the device controller
 * instead. SaveCmsJson sorts CmsDataManager contents by type into a .vsscms file, encrypting group
 * FMP passwords only while the file is written; both methods return whether there was anything to
 * save.
 */
using IIAController.Controller;
using log4net;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using SaveDataSim = LorviZa.Model.SaveDataSim;
using LorviZa.Extensions;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Returns true when AllObjectList(true) holds at least one object and false otherwise, but
        /// the files are written in both cases. When isNewProject is true, the .vsssim file is
        /// created but left empty and the Sim folder is not copied, while the per-projector and
        /// per-FMP setting files are still written.
        /// </summary>
        public static bool Save3DJson(string projectName, string projectFolder, bool isNewProject = false)
        {
            // The main file is named after the project, so projectName "Hall" in projectFolder
            // "D:\P" gives "D:\P\Hall.vsssim".
            FileInfo fIContent = new FileInfo(Path.Combine(projectFolder, projectName + ".vsssim"));
            if (!System.IO.File.Exists(fIContent.DirectoryName) && fIContent.DirectoryName != null)
            {
                Directory.CreateDirectory(fIContent.DirectoryName);
            }
            // Creates an empty file first so the path exists even when the JSON write below is
            // skipped; the using block closes the handle at once so the later write can open the
            // file.
            if (!System.IO.File.Exists(fIContent.FullName))
            {
                using (System.IO.File.Create(fIContent.FullName))
                {
                }
            }
            // CreateTime and UpdateTime both get the current UTC time as "yyyy/MM/dd HH:mm:ss", so
            // a fresh save always stamps both with the same moment.
            SaveDataSim saveData = new SaveDataSim()
            {
                AppVersion = GetAppVersion(),
                ProjectName = projectName,
                DataType = SaveDataTypes.Sim,
                CreateTime = DateTime.Now.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss"),
                UpdateTime = DateTime.Now.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss"),

                SceneList = MasterDataManager.Default.SceneList(true),
                StageList = MasterDataManager.Default.StageList(true),
                ContentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true),
                StructureList = MasterDataManager.Default.StructureList,
                SceneItemList = MasterDataManager.Default.ScenceItemImageList,
            };

            // Only devices flagged Is3DObject go into the simulation file. The same filter is
            // applied to projectors, FMP units, FMP outputs and cameras, which are appended to
            // lists that SaveDataSim must already have created.
            foreach (var item in MasterDataManager.Default.ProjectorList)
            {
                if (item.Is3DObject)
                {
                    saveData.ProjectorList.Add(item);
                }
            }
            foreach (var item in MasterDataManager.Default.FmpList)
            {
                if (item.Is3DObject)
                {
                    saveData.FmpObjects.Add(item);
                }
            }
            foreach (var item in MasterDataManager.Default.FmpOutputList)
            {
                if (item.Is3DObject)
                {
                    saveData.FmpOutputs.Add(item);
                }
            }
            foreach (var item in MasterDataManager.Default.CameraList)
            {
                if (item.Is3DObject)
                {
                    saveData.CameraObjects.Add(item);
                }
            }
            saveData.LightList = MasterDataManager.Default.LightList(true);
            saveData.LedDisplayList = MasterDataManager.Default.LedDisplayObjectList(true);
            saveData.DimensionList = MasterDataManager.Default.DimensionList(true);
            saveData.CollectList = MasterDataManager.Default.CollectList(true);
            saveData.MenuDatas = new List<ObjectTreeNode>();
            // Each entry of the simulator page's static device collection is converted to an
            // ObjectTreeNode in collection order, so the saved menu tree mirrors the page's
            // current tree.
            foreach (var item in DeviceList3DSimulatorPageViewModel._deviceCollection)
            {
                ObjectTreeNode node = ConvertViewModelToObjectTreeNode3D(item);
                saveData.MenuDatas.Add(node);
            }

            if (!isNewProject)
            {
                // Copies the current save folder's Sim directory into the target project's Sim
                // directory before the JSON is written, so that folder content goes with an
                // existing project saved to a new location.
                SaveDeviceDirectory(ProjectManager.GetInstance().SaveFolder + Path.DirectorySeparatorChar + "Sim", projectFolder + Path.DirectorySeparatorChar + "Sim", true);

                // The serialized SaveDataSim fills the empty placeholder file created above.
                saveData.ObjectToJson(fIContent.FullName);
            }

            // PJ個体情報保存
            foreach (var item in MasterDataManager.Default.ProjectorList)
            {
                // The projector list is walked a second time with the same Is3DObject filter,
                // giving each 3D projector its own Sim/Projector/<ObjId>/ folder holding
                // PjAdjustSetting.vsspj.
                if (item.Is3DObject)
                {
                    string PjAdsetConfigPath = projectFolder + Path.DirectorySeparatorChar + "Sim" + Path.DirectorySeparatorChar + "Projector" + Path.DirectorySeparatorChar +
                        item.ObjId + Path.DirectorySeparatorChar;
                    if (!System.IO.Directory.Exists(PjAdsetConfigPath)) { System.IO.Directory.CreateDirectory(PjAdsetConfigPath); }

                    // Lens, projection, flip and switch-state values are copied one by one from
                    // the projector's AdjustInfo, including the Orig* switch states kept next to
                    // the current ones.
                    PjAdjustSetting setting = new PjAdjustSetting();
                    // Projector.cs固定項目設定
                    setting.LensShift = item.AdjustInfo.LensShift;
                    setting.LensFocus = item.AdjustInfo.LensFocus;
                    setting.LensShiftV = item.AdjustInfo.LensShiftV;
                    setting.LensShiftVMax = item.AdjustInfo.LensShiftVMax;
                    setting.LensShiftVMin = item.AdjustInfo.LensShiftVMin;
                    setting.LensShiftH = item.AdjustInfo.LensShiftH;
                    setting.LensShiftHMax = item.AdjustInfo.LensShiftHMax;
                    setting.LensShiftHMin = item.AdjustInfo.LensShiftHMin;
                    setting.LensZoom = item.AdjustInfo.LensZoom;
                    setting.LensZoomMax = item.AdjustInfo.LensZoomMax;
                    setting.LensZoomMin = item.AdjustInfo.LensZoomMin;
                    setting.LensRotate = item.AdjustInfo.LensRotate;
                    setting.DistanceMin = item.AdjustInfo.DistanceMin;
                    setting.ProjectionMethod = item.AdjustInfo.ProjectionMethod;
                    setting.GeoSaveInIndex = item.AdjustInfo.GeoSaveInIndex;
                    setting.GeoSaveInIndexEnable = item.AdjustInfo.GeoSaveInIndexEnable;
                    setting.MaskSaveInIndex = item.AdjustInfo.MaskSaveInIndex;
                    setting.FlipType = item.AdjustInfo.FlipType;

                    setting.GeoSwitchState = item.AdjustInfo.GeoSwitchState;
                    setting.BlendSwitchState = item.AdjustInfo.BlendSwitchState;
                    setting.MaskSwitchState = item.AdjustInfo.MaskSwitchState;
                    setting.OrigGeoSwitchState = item.AdjustInfo.OrigGeoSwitchState;
                    setting.OrigBlendSwitchState = item.AdjustInfo.OrigBlendSwitchState;
                    setting.OrigMaskSwitchState = item.AdjustInfo.OrigMaskSwitchState;
                    // Three warp slots are read. For each non-null history with entries, only the
                    // first AdjustDataList element is stored, and the cast requires it to be
                    // WarpAdjustData. A null or empty slot leaves the setting's own value at that
                    // index.
                    for (int i = 0; i < 3; i++)
                    {
                        if (item.AdjustInfo.WarpHistoryList[i] != null)
                        {
                            //すでにプロジェクトになっている場合は、warpは１個。
                            if (item.AdjustInfo.WarpHistoryList[i].AdjustDataList.Count > 0)
                                setting.WarpAdjustDataList[i] = (WarpAdjustData)item.AdjustInfo.WarpHistoryList[i].AdjustDataList[0];
                        }
                    }
                    // The three mask slots follow the same rule as the warp slots, with the first
                    // entry cast to MaskAdjustData.
                    for (int i = 0; i < 3; i++)
                    {
                        if (item.AdjustInfo.MaskBmpHistoryList[i] != null)
                        {
                            //すでにプロジェクトになっている場合は、Maskは１個。
                            if (item.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Count > 0)
                                setting.MaskAdjustDataList[i] = (MaskAdjustData)item.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList[0];
                        }
                    }
                    // Edge blending and white balance keep only their first history entry.
                    // EbHistory and WbHistory are dereferenced without a null check, so both must
                    // exist on every 3D projector.
                    if (item.AdjustInfo.EbHistory.AdjustDataList.Count > 0)
                        setting.EbHistory = (EdgeBlendingAdjustData)item.AdjustInfo.EbHistory.AdjustDataList[0];
                    if (item.AdjustInfo.WbHistory.AdjustDataList.Count > 0)
                        setting.WbHistory = (WhiteBalanceAdjustData)item.AdjustInfo.WbHistory.AdjustDataList[0];
                    // Seven uniformity slots are read with the same first-entry rule. The loop
                    // bound must match the length of both UniHistoryList arrays, or indexing
                    // throws.
                    for (int i = 0; i < 7; i++)
                    {
                        if (item.AdjustInfo.UniHistoryList[i] != null)
                        {
                            //すでにプロジェクトになっている場合は、Uniは１個。
                            if (item.AdjustInfo.UniHistoryList[i].AdjustDataList.Count > 0)
                                setting.UniHistoryList[i] = (UniformityAdjustData)item.AdjustInfo.UniHistoryList[i].AdjustDataList[0];
                        }
                    }

                    string filePath = PjAdsetConfigPath + "PjAdjustSetting.vsspj";
                    FileInfo fI = new FileInfo(filePath);
                    if (!System.IO.File.Exists(fI.DirectoryName) && fI.DirectoryName != null)
                    {
                        Directory.CreateDirectory(fI.DirectoryName);
                    }
                    // The file is created and closed immediately so it exists before ObjectToJson
                    // writes it.
                    if (!System.IO.File.Exists(filePath)) { System.IO.File.Create(filePath).Close(); }

                    setting.ObjectToJson(filePath);
                }
            }

            // FMP個体情報保存
            foreach (var item in MasterDataManager.Default.FmpOutputList)
            {
                // Each 3D FMP output gets one FmpAdjustSetting.vssfmp, built from either its
                // stored history or live controller state.
                if (item.Is3DObject)
                {
                    var fmpId = item.ObjId;
                    // GetFmpOutputIndex maps the ObjId to an output index on its controller.
                    // Outputs for which it returns a negative value get no setting file at all.
                    var index = GetFmpOutputIndex(fmpId);
                    if (index >= 0)
                    {
                        bool isSaved = false;
                        // The folder is SIM/FMP/<ObjId>/ under the project folder. The
                        // Saved_manual_* files checked below are looked up in this same folder.
                        string FmpAdsetConfigPath = projectFolder + Path.DirectorySeparatorChar + "SIM" + Path.DirectorySeparatorChar + "FMP" + Path.DirectorySeparatorChar +
                            item.ObjId + Path.DirectorySeparatorChar;
                        if (!System.IO.Directory.Exists(FmpAdsetConfigPath)) { System.IO.Directory.CreateDirectory(FmpAdsetConfigPath); }

                        GarvoLio.Data.FmpAdjustSetting setting = new GarvoLio.Data.FmpAdjustSetting();
                        setting.fmpObjId = item.ObjId;
                        // The controller for this output is only queried in the fallback branches,
                        // when a stored adjustment is not used.
                        var ct = GetFmpControllerByOutput(fmpId);
                        // The presence of Saved_manual_Geo.obj decides whether the stored warp
                        // history may be reused; isSaved is reset before each later check.
                        if (File.Exists(FmpAdsetConfigPath + "Saved_manual_Geo.obj")) isSaved = true;

                        //すでにプロジェクトになっている場合は、warpは１個。
                        if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].WarpHistoryList[0] != null && isSaved)
                        {
                            if (item.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count > 0)
                                setting.warpHistory = (WarpAdjustData)item.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0];
                        }
                        else
                        {
                            // Without a saved manual geometry, a fresh WarpAdjustData takes
                            // IsGeoEnable from the controller's geometry mode. For example,
                            // valueIdx 2 gives 1, valueIdx 0 gives 0, and no reply gives 0.
                            setting.warpHistory = new WarpAdjustData();
                            var warpEnable = ct.GetGeometoryMode(index);
                            if (warpEnable != null)
                            {
                                setting.warpHistory.IsGeoEnable = warpEnable.Value.valueIdx == 2 ? 1 : 0;
                            }
                            else
                            {
                                setting.warpHistory.IsGeoEnable = 0;
                            }
                        }
                        isSaved = false;
                        if (File.Exists(FmpAdsetConfigPath + "Saved_manual_Edgeblending.png")) isSaved = true;

                        // An existing edge blending entry is reused whenever the history has one,
                        // whether or not Saved_manual_Edgeblending.png exists. Only an empty
                        // history falls back to the controller's "EDGE BLENDING" command, where
                        // valueIdx 1 means enabled and any other value or no reply means disabled.
                        if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0 && isSaved)
                        {
                            setting.ebHistory = (EdgeBlendingAdjustData)item.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                        }
                        else if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
                        {
                            setting.ebHistory = (EdgeBlendingAdjustData)item.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                        }
                        else
                        {
                            setting.ebHistory = new EdgeBlendingAdjustData();
                            var ebEnable = ct.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", index);
                            if (ebEnable != null)
                                setting.ebHistory.EbSetting.Enable = ebEnable.Value.valueIdx == 1 ? true : false;
                            else
                                setting.ebHistory.EbSetting.Enable = false;
                        }
                        isSaved = false;
                        if (File.Exists(FmpAdsetConfigPath + "Saved_manual_Mask.png")) isSaved = true;

                        //すでにプロジェクトになっている場合は、Maskは１個。
                        if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0 && isSaved)
                        {
                            setting.maskHistory = (MaskAdjustData)item.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];
                        }
                        else
                        {
                            // Otherwise a new MaskAdjustData copies MaskSetting.Enable from the
                            // first history entry when there is one. IsLineEnable comes from the
                            // "CUSTOM MASKING" command, where valueIdx 1 gives true and no reply
                            // gives false.
                            setting.maskHistory = new MaskAdjustData();
                            if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0)
                            {
                                setting.maskHistory.MaskSetting.Enable = ((MaskAdjustData)item.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0]).MaskSetting.Enable;
                            }
                            var maskEnable = ct.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", index);
                            if (maskEnable != null)
                                setting.maskHistory.IsLineEnable = maskEnable.Value.valueIdx == 1 ? true : false;
                            else
                                setting.maskHistory.IsLineEnable = false;
                        }
                        // White balance and uniformity need no saved-file check: each takes the
                        // first history entry or a new, default object.
                        if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].WbHistory.AdjustDataList.Count > 0)
                        {
                            setting.wbHistory = (WhiteBalanceAdjustData)item.FmpAdjustInfoList[0].WbHistory.AdjustDataList[0];
                        }
                        else
                        {
                            setting.wbHistory = new WhiteBalanceAdjustData();
                        }
                        if (item.FmpAdjustInfoList.Count() > 0 && item.FmpAdjustInfoList[0].UniHistory.AdjustDataList.Count > 0)
                        {
                            setting.uniHistory = (UniformityAdjustData)item.FmpAdjustInfoList[0].UniHistory.AdjustDataList[0];
                        }
                        else
                        {
                            setting.uniHistory = new UniformityAdjustData();
                        }
                        string filePath = FmpAdsetConfigPath + "FmpAdjustSetting.vssfmp";
                        FileInfo fI = new FileInfo(filePath);
                        if (!System.IO.File.Exists(fI.DirectoryName) && fI.DirectoryName != null)
                        {
                            Directory.CreateDirectory(fI.DirectoryName);
                        }
                        if (!System.IO.File.Exists(filePath)) { System.IO.File.Create(filePath).Close(); }
                        // Overwrites the placeholder file with this output's settings, one file
                        // per output folder.
                        setting.ObjectToJson(filePath);
                    }
                }
            }
            // The result depends only on whether the master data holds any object, not on which
            // files were written.
            if (MasterDataManager.Default.AllObjectList(true).Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when ContentsList has items. The .vsscms file is still written when it
        /// is empty, then holding empty lists.
        /// </summary>
        public static bool SaveCmsJson(string projectName, string projectFolder)
        {
            // The content file sits next to the .vsssim file in the same project folder, with the
            // .vsscms extension.
            FileInfo fIContent = new FileInfo(Path.Combine(projectFolder, projectName + ".vsscms"));
            if (!File.Exists(fIContent.DirectoryName) && fIContent.DirectoryName != null)
            {
                Directory.CreateDirectory(fIContent.DirectoryName);
            }
            if (!System.IO.File.Exists(fIContent.FullName))
            {
                using (System.IO.File.Create(fIContent.FullName))
                {
                }
            }
            SaveDataCms saveData = new SaveDataCms()
            {
                AppVersion = GetAppVersion(),
                ProjectName = projectName,
                DataType = SaveDataTypes.Cms,
                CreateTime = DateTime.Now.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss"),
                UpdateTime = DateTime.Now.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss")
            };

            // Each content item is routed by its ContentsType and cast to the matching class.
            // Items of any other type are left out of the file.
            foreach (BaseContents content in CmsDataManager.Default.ContentsList)
            {
                if (content.ContentsType == ContentsTypes.Image)
                {
                    saveData.ImageList.Add((ImageContents)content);
                }
                else if (content.ContentsType == ContentsTypes.Video)
                {
                    saveData.VideoList.Add((VideoContents)content);
                }
                else if (content.ContentsType == ContentsTypes.PlayList)
                {
                    saveData.PlayListList.Add((PlayListContents)content);
                }
                else if (content.ContentsType == ContentsTypes.TimeTable)
                {
                    saveData.TimeTableList.Add((TimeTableContents)content);
                }
                else if (content.ContentsType == ContentsTypes.Schedule)
                {
                    saveData.ScheduleList.Add((ScheduleContents)content);
                }
                else if (content.ContentsType == ContentsTypes.Group)
                {
                    saveData.GroupList.Add((GarvoLio.Data.GroupContents)content);
                }
            }

            // FMP passwords inside each group are replaced in place with their AES-encrypted text,
            // so the JSON holds encrypted values. Because GroupList holds the same objects as
            // ContentsList, the live data is changed until the finally block reverses it.
            foreach (var groupVal in saveData.GroupList)
            {
                foreach (var fmp in groupVal.FmpList)
                {
                    fmp.FmpInfo.Password = IIACommonUtility.CryptTextAES(fmp.FmpInfo.Password);
                }
            }
            try
            {
                // The try/finally pairs every encryption with a decryption, so an exception while
                // writing cannot leave encrypted passwords in memory.
                saveData.ObjectToJson(fIContent.FullName);
            }
            finally
            {
                foreach (var groupVal in saveData.GroupList)
                {
                    foreach (var fmp in groupVal.FmpList)
                    {
                        // Restores the plain-text passwords on the same objects, so the in-memory
                        // groups hold the values they had before the save. This step also runs if
                        // writing the file throws.
                        fmp.FmpInfo.Password = IIACommonUtility.DeCryptTextAES(fmp.FmpInfo.Password);
                    }
                }
            }
            // As in Save3DJson, the result only reports whether there was content, not whether the
            // write succeeded, since a failed write throws instead.
            if (CmsDataManager.Default.ContentsList.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
