/*
 * Saves an on-site project: the non-3D devices, outputs, content areas, cameras, projectors and
 * the device tree are read from the shared master data and written to a JSON project file. For
 * each non-3D output, a settings file and its image and mesh files are also written, taken from
 * stored adjust history or downloaded from that output's controller. Device passwords are
 * encrypted in place only while the JSON is written, and a finally block decrypts them again.
 * Other helpers keep the recently opened project list, which gets new entries at its end and is
 * trimmed from its front to eight before being written. A last helper makes a semi-transparent
 * grayscale copy of an image.
 */
using System.IO;
using System.IO.Compression;
using System.Windows.Media.Imaging;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using System;
using System.Collections.Generic;
using System.Linq;
using LorviZa.Extensions;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Returns true when the master data holds at least one object, checked after saving. With
        /// isNewProject true, the project JSON and the on-site folder copy are skipped, but the
        /// per-output adjust files below are still written.
        /// </summary>
        public static bool SaveOneSiteJson(string projectName, string projectFolder, bool isNewProject = false)
        {
            var fileInfo = new FileInfo(Path.Combine(projectFolder, projectName + ".vssos"));

            if (!File.Exists(fileInfo.DirectoryName) && fileInfo.DirectoryName != null)
            {
                Directory.CreateDirectory(fileInfo.DirectoryName);
            }

            // An empty project file is created when none exists, and its handle is released at
            // once so that ObjectToJson can open the path later.
            if (!File.Exists(fileInfo.FullName))
            {
                using (File.Create(fileInfo.FullName))
                {
                }
            }

            // CreateTime and UpdateTime both get the same current UTC time in the yyyy/MM/dd
            // HH:mm:ss format.
            var saveDataOnsite = new SaveDataOnsite()
            {
                AppVersion = GetAppVersion(),
                ProjectName = projectName,
                DataType = SaveDataTypes.OnSite,
                CreateTime = DateTime.Now.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss"),
                UpdateTime = DateTime.Now.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss"),
            };

            // Only non-3D objects are collected here, and the same filter applies to outputs,
            // cameras and projectors below.
            foreach (FmpObject fmp in IIAController.Controller.MasterDataManager.Default.FmpList)
            {
                if (!fmp.Is3DObject)
                {
                    saveDataOnsite.FmpObjects.Add(fmp);
                }
            }

            // These passwords are encrypted in place before serialization. The finally block
            // further down decrypts the same entries, so the plain values come back even if
            // writing throws.
            foreach (FmpObject fmpObj in saveDataOnsite.FmpObjects)
            {
                fmpObj.FmpInfo.Password = IIACommonUtility.CryptTextAES(fmpObj.FmpInfo.Password);
            }

            foreach (FmpOutput output in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
            {
                if (!output.Is3DObject)
                {
                    saveDataOnsite.FmpOutputs.Add(output);
                }
            }

            foreach (FmpOutput output in saveDataOnsite.FmpOutputs)
            {
                output.FmpInfo.Password = IIACommonUtility.CryptTextAES(output.FmpInfo.Password);
            }

            // Content areas are taken as a whole list from ContentAreaList(false), not filtered
            // one by one.
            saveDataOnsite.ContentOutlineObjects = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);

            foreach (var camera in IIAController.Controller.MasterDataManager.Default.CameraList)
            {
                if (!camera.Is3DObject)
                {
                    saveDataOnsite.CameraObjects.Add(camera);
                }
            }

            // Projectors get both their login password and their PJLink password encrypted as they
            // are added. The finally block decrypts every projector in ProjectorList, which holds
            // exactly the ones encrypted here.
            foreach (ProjectorObject projector in IIAController.Controller.MasterDataManager.Default.ProjectorList)
            {
                if (!projector.Is3DObject)
                {
                    projector.ProjectorInfo.Password = IIACommonUtility.CryptTextAES(projector.ProjectorInfo.Password);
                    projector.ProjectorInfo.PasswordPjLink = IIACommonUtility.CryptTextAES(projector.ProjectorInfo.PasswordPjLink);

                    saveDataOnsite.ProjectorList.Add(projector);
                }
            }

            saveDataOnsite.MenuDatas = new List<ObjectTreeNode>();
            // Each node of the left view's device tree is converted into a serializable
            // ObjectTreeNode, so the saved menu keeps the tree's top-level order.
            foreach (ViewModels.GeometryLeftViewModel.TreeNodeViewModel itemModel in ViewModels.GeometryLeftViewModel._deviceCollection)
            {
                ObjectTreeNode itemData = ConvertViewModelToObjectTreeNode(itemModel);
                saveDataOnsite.MenuDatas.Add(itemData);
            }

            try
            {
                if (isNewProject == false)
                {
                    // The on-site device folder under the current save folder is copied to the
                    // target project folder before the JSON is written.
                    SaveDeviceDirectory(ProjectManager.GetInstance().SaveFolder + "\\OnSite", projectFolder + "\\OnSite", true);
                    saveDataOnsite.ObjectToJson(fileInfo.FullName);
                }
            }
            finally
            {
                // The decryption must walk the same lists that were encrypted above. An entry
                // encrypted without a matching decryption would keep a ciphertext password in
                // memory after the save.
                foreach (FmpObject fmpObj in saveDataOnsite.FmpObjects)
                {
                    fmpObj.FmpInfo.Password = IIACommonUtility.DeCryptTextAES(fmpObj.FmpInfo.Password);
                }

                foreach (FmpOutput fmpOutput in saveDataOnsite.FmpOutputs)
                {
                    fmpOutput.FmpInfo.Password = IIACommonUtility.DeCryptTextAES(fmpOutput.FmpInfo.Password);
                }

                foreach (ProjectorObject projector in saveDataOnsite.ProjectorList)
                {
                    projector.ProjectorInfo.Password = IIACommonUtility.DeCryptTextAES(projector.ProjectorInfo.Password);
                    projector.ProjectorInfo.PasswordPjLink = IIACommonUtility.DeCryptTextAES(projector.ProjectorInfo.PasswordPjLink);
                }
            }

            // Save FmpAdjust data
            foreach (FmpOutput fmpOutput in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
            {
                // Adjust data is saved only for non-3D outputs that the controller can resolve to
                // an index. An index below zero skips the output entirely.
                if (!fmpOutput.Is3DObject)
                {
                    string outputId = fmpOutput.ObjId;
                    int outputIndex = GetFmpOutputIndex(outputId);

                    if (outputIndex >= 0)
                    {
                        bool fileExisted = false;
                        // Each output gets its own folder, named by its object id, under OnSite in
                        // the project folder.
                        string fileFolder = projectFolder + "\\OnSite\\" + fmpOutput.ObjId + "\\";                        

                        if (!Directory.Exists(fileFolder))
                        {
                            Directory.CreateDirectory(fileFolder);
                        }

                        FmpController controller = GetFmpControllerByOutput(outputId);

                        IIAPjCmdValueSet? rtnValue;
                        // One settings object gathers the warp, edge blending, mask, white
                        // balance, color matching, black level and uniformity data, and it is
                        // written once at the end for this output.
                        GarvoLio.Data.FmpAdjustSetting adjustSetting = new();

                        adjustSetting.fmpObjId = fmpOutput.ObjId;

                        if (File.Exists(fileFolder + "Saved_manual_Geo.obj"))
                        {
                            fileExisted = true;
                        }

                        // Stored warp history is reused only when there is adjust info, its first
                        // warp entry is non-null and the saved mesh file exists on disk. Otherwise
                        // the mode is read from the device and the file is downloaded. If the
                        // first entry has no adjust data, warpHistory keeps the value
                        // FmpAdjustSetting starts with.
                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0] != null &&
                            fileExisted)
                        {
                            if (fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count > 0)
                            {
                                adjustSetting.warpHistory = (WarpAdjustData)fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0];
                            }
                        }
                        else
                        {                  
                            adjustSetting.warpHistory = new WarpAdjustData();
                            rtnValue = controller.GetGeometoryMode(outputIndex);
                            if (rtnValue.HasValue)
                            {
                                // A geometry mode valueIdx of 2 is stored as IsGeoEnable 1, and
                                // every other value is stored as 0. No reply from the device is
                                // also stored as 0.
                                adjustSetting.warpHistory.IsGeoEnable = (rtnValue.Value.valueIdx == 2) ? 1 : 0;
                            }                            
                            else
                            {
                                adjustSetting.warpHistory.IsGeoEnable = 0;
                            }

                            // The download replaces an existing file only when the controller
                            // returns data. With no data, any older file at this path is kept.
                            SaveFileByDownload(controller, outputIndex, 1, fileFolder + "Saved_manual_Geo.obj");                            
                        }

                        fileExisted = false;

                        if (File.Exists(fileFolder + "Saved_manual_Edgeblending.png"))
                        {
                            fileExisted = true;
                        }

                        // Edge blending follows the same rule as warp: stored history plus an
                        // existing file is reused, and anything else reads the device state and
                        // downloads the image. Here a valueIdx of 1 means enabled.
                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0 &&
                            fileExisted)
                        {                            
                            adjustSetting.ebHistory = (EdgeBlendingAdjustData)fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                        }
                        else
                        {
                            adjustSetting.ebHistory = new EdgeBlendingAdjustData();
                            rtnValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);
                            if (rtnValue.HasValue)
                            {
                                adjustSetting.ebHistory.EbSetting.Enable = rtnValue.Value.valueIdx == 1;
                            }
                            else
                            {
                                adjustSetting.ebHistory.EbSetting.Enable = false;
                            }

                            SaveFileByDownload(controller, outputIndex, 3, fileFolder + "Saved_manual_Edgeblending.png");
                        }

                        fileExisted = false;

                        if (File.Exists(fileFolder + "Saved_manual_Mask.png"))
                        {
                            fileExisted = true;
                        }

                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0 &&
                            fileExisted)
                        {
                            adjustSetting.maskHistory = (MaskAdjustData)fmpOutput.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];
                        }
                        else
                        {
                            adjustSetting.maskHistory = new MaskAdjustData();

                            // The mask enable flag and the line display flag are both set from one
                            // reply, so they are always equal in this branch.
                            rtnValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING","CUSTOM MASKING", outputIndex);
                            if (rtnValue.HasValue)
                            {
                                adjustSetting.maskHistory.MaskSetting.Enable = rtnValue.Value.valueIdx == 1;
                                // ライン表示をONにする
                                adjustSetting.maskHistory.IsLineEnable = rtnValue.Value.valueIdx == 1;
                            }
                            else
                            {
                                adjustSetting.maskHistory.MaskSetting.Enable = false;
                                // ライン表示をOFFにする
                                adjustSetting.maskHistory.IsLineEnable = false;
                            }

                            SaveFileByDownload(controller, outputIndex, 5, fileFolder + "Saved_manual_Mask.png");
                        }

                        // White balance has no file on disk. It comes from the first stored
                        // history entry when there is one, and otherwise starts as a new default
                        // object.
                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].WbHistory.AdjustDataList.Count > 0)
                        {
                            adjustSetting.wbHistory = (WhiteBalanceAdjustData)fmpOutput.FmpAdjustInfoList[0].WbHistory.AdjustDataList[0];
                        }
                        else
                        {
                            adjustSetting.wbHistory = new WhiteBalanceAdjustData();
                        }

                        fileExisted = false;

                        if (File.Exists(fileFolder + "Saved_manual_ColorMatching_3Color.png"))
                        {
                            fileExisted = true;
                        }

                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].CmHistory.AdjustDataList.Count > 0 &&
                            fileExisted)
                        {
                            adjustSetting.cmHistory = (ColorMatchingAdjustData)fmpOutput.FmpAdjustInfoList[0].CmHistory.AdjustDataList[0];
                        }
                        else
                        {
                            // cmHistory must be assigned before the two downloads below, because
                            // SaveFileByDownload writes the parsed color values into
                            // adjustSetting.cmHistory.
                            adjustSetting.cmHistory = new ColorMatchingAdjustData();

                            rtnValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex);
                            if (rtnValue.HasValue)
                            {
                                // The device's valueIdx is stored directly as the color matching
                                // mode, and no reply stores 0.
                                adjustSetting.cmHistory.ColorMatchingInfo.ColorMatchingMode = rtnValue.Value.valueIdx;
                            }
                            else
                            {
                                adjustSetting.cmHistory.ColorMatchingInfo.ColorMatchingMode = 0;
                            }

                            // The 3-color file is downloaded before the 7-color file. Each call
                            // fills its own set of fields, so neither overwrites the other.
                            SaveFileByDownload(controller, outputIndex, 6, fileFolder + "Saved_manual_ColorMatching_3Color.png", adjustSetting);
                            SaveFileByDownload(controller, outputIndex, 7, fileFolder + "Saved_manual_ColorMatching_7Color.png", adjustSetting);
                        }

                        fileExisted = false;

                        if (File.Exists(fileFolder + "Saved_manual_BlackLevel.png"))
                        {
                            fileExisted = true;
                        }

                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].BlHistory.AdjustDataList.Count > 0 &&
                            fileExisted)
                        {                            
                            adjustSetting.blHistory = (BlackLevelAdjustData)fmpOutput.FmpAdjustInfoList[0].BlHistory.AdjustDataList[0];
                        }
                        else
                        {
                            adjustSetting.blHistory = new BlackLevelAdjustData();

                            // Black level reads the edge blending mode item, and its valueIdx is
                            // stored as an integer Enable value, not as a flag.
                            rtnValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex);
                            if (rtnValue.HasValue)
                            {
                                adjustSetting.blHistory.BlSetting.Enable = rtnValue.Value.valueIdx;
                            }
                            else
                            {
                                adjustSetting.blHistory.BlSetting.Enable = 0;
                            }

                            SaveFileByDownload(controller, outputIndex, 4, fileFolder + "Saved_manual_BlackLevel.png");
                        }
                        
                        // Uniformity, like white balance, has no file and no device query. It uses
                        // stored history or a new default object.
                        if (fmpOutput.FmpAdjustInfoList.Count() > 0 &&
                            fmpOutput.FmpAdjustInfoList[0].UniHistory.AdjustDataList.Count > 0)
                        {
                            adjustSetting.uniHistory = (UniformityAdjustData)fmpOutput.FmpAdjustInfoList[0].UniHistory.AdjustDataList[0];
                        }
                        else
                        {
                            adjustSetting.uniHistory = new UniformityAdjustData();
                        }

                        string settingFilePath = fileFolder + "FmpAdjustSetting.vssfmp";
                        FileInfo settingFileInfo = new(settingFilePath);

                        if (!File.Exists(settingFileInfo.DirectoryName) && settingFileInfo.DirectoryName != null)
                        {
                            Directory.CreateDirectory(settingFileInfo.DirectoryName);
                        }

                        if (!File.Exists(settingFilePath))
                        {
                            // The created stream is closed at once so that ObjectToJson can write
                            // to the path.
                            File.Create(settingFilePath).Close();
                        }

                        // The settings file is rewritten on every save, while the mesh and image
                        // files are only refreshed in the branches above.
                        adjustSetting.ObjectToJson(settingFilePath);
                    }

                }
            }

            if (IIAController.Controller.MasterDataManager.Default.AllObjectList(false).Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Downloads one data item for an output and writes the first returned data block to
        /// fileFullName. Nothing is written or deleted when the controller returns null or an empty
        /// list. For dataType 6 and 7, adjustSetting must be non-null, because the color values
        /// read back from the written file are stored into its cmHistory.
        /// </summary>
        public static void SaveFileByDownload(FmpController controller, int outputIndex, int dataType, string fileFullName, GarvoLio.Data.FmpAdjustSetting? adjustSetting = null)
        {
            IIAFmpCgiContent content = controller.DownloadData(outputIndex, dataType);

            if (content != null && content.FmpCgiDataList.Count() > 0)
            {
                string fileName = fileFullName;

                // The old file is deleted only after a non-empty download arrives, so a failed
                // download leaves the previous file in place.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                if (dataType == 6 ||
                    dataType == 7)
                {
                    // The 24-byte buffer is filled by ColorMatching_GetPngData from the written
                    // PNG. The two following values are passed as that call expects.
                    byte[] colorpram = new byte[24];
                    uint chunk0Apram = 88;
                    uint chineseOffset = 0;

                    using (MemoryStream stream = new MemoryStream(content.FmpCgiDataList[0].Data))
                    using (FileStream fileStream = File.Create(fileName))
                    {
                        stream.CopyTo(fileStream);
                    }

                    // The file must be fully written and closed before this call, which reads it
                    // back from disk. That is why the using block ends first.
                    controller.ColorMatching_GetPngData(fileName, colorpram, chunk0Apram, ref chineseOffset);

                    if (dataType == 6)
                    {
                        // The 3-color data uses buffer bytes 3–8 for red and green and 12–14 for
                        // blue, each passed through CheckInfoData. White is fixed at 255, and
                        // Isload marks the values as loaded.
                        adjustSetting.cmHistory.ColorMatchingInfo.RedB = CheckInfoData(colorpram[3]);
                        adjustSetting.cmHistory.ColorMatchingInfo.RedG = CheckInfoData(colorpram[4]);
                        adjustSetting.cmHistory.ColorMatchingInfo.RedR = CheckInfoData(colorpram[5]);

                        adjustSetting.cmHistory.ColorMatchingInfo.GreenB = CheckInfoData(colorpram[6]);
                        adjustSetting.cmHistory.ColorMatchingInfo.GreenG = CheckInfoData(colorpram[7]);
                        adjustSetting.cmHistory.ColorMatchingInfo.GreenR = CheckInfoData(colorpram[8]);

                        adjustSetting.cmHistory.ColorMatchingInfo.BlueB = CheckInfoData(colorpram[12]);
                        adjustSetting.cmHistory.ColorMatchingInfo.BlueG = CheckInfoData(colorpram[13]);
                        adjustSetting.cmHistory.ColorMatchingInfo.BlueR = CheckInfoData(colorpram[14]);

                        adjustSetting.cmHistory.ColorMatchingInfo.White = 255;

                        adjustSetting.cmHistory.ColorMatchingInfo.Isload = true;
                    }
                    else if (dataType == 7)
                    {
                        // The 7-color data copies bytes 3–23 unchanged, three bytes per color in
                        // B, G, R order: red, green, yellow, blue, magenta, cyan, then white.
                        adjustSetting.cmHistory.ColorMatchingInfo.RedB7 = colorpram[3];
                        adjustSetting.cmHistory.ColorMatchingInfo.RedG7 = colorpram[4];
                        adjustSetting.cmHistory.ColorMatchingInfo.RedR7 = colorpram[5];

                        adjustSetting.cmHistory.ColorMatchingInfo.GreenB7 = colorpram[6];
                        adjustSetting.cmHistory.ColorMatchingInfo.GreenG7 = colorpram[7];
                        adjustSetting.cmHistory.ColorMatchingInfo.GreenR7 = colorpram[8];

                        adjustSetting.cmHistory.ColorMatchingInfo.YellowB = colorpram[9];
                        adjustSetting.cmHistory.ColorMatchingInfo.YellowG = colorpram[10];
                        adjustSetting.cmHistory.ColorMatchingInfo.YellowR = colorpram[11];

                        adjustSetting.cmHistory.ColorMatchingInfo.BlueB7 = colorpram[12];
                        adjustSetting.cmHistory.ColorMatchingInfo.BlueG7 = colorpram[13];
                        adjustSetting.cmHistory.ColorMatchingInfo.BlueR7 = colorpram[14];

                        adjustSetting.cmHistory.ColorMatchingInfo.MagentaB = colorpram[15];
                        adjustSetting.cmHistory.ColorMatchingInfo.MagentaG = colorpram[16];
                        adjustSetting.cmHistory.ColorMatchingInfo.MagentaR = colorpram[17];

                        adjustSetting.cmHistory.ColorMatchingInfo.CyanB = colorpram[18];
                        adjustSetting.cmHistory.ColorMatchingInfo.CyanG = colorpram[19];
                        adjustSetting.cmHistory.ColorMatchingInfo.CyanR = colorpram[20];

                        adjustSetting.cmHistory.ColorMatchingInfo.WhiteB = colorpram[21];
                        adjustSetting.cmHistory.ColorMatchingInfo.WhiteG = colorpram[22];
                        adjustSetting.cmHistory.ColorMatchingInfo.WhiteR = colorpram[23];
                    }
                }
                else
                {
                    using (MemoryStream stream = new MemoryStream(content.FmpCgiDataList[0].Data))
                    using (FileStream fileStream = File.Create(fileName))
                    {
                        stream.CopyTo(fileStream);
                    }

                }
            }
        }

        /// <summary>
        /// Values up to 255 are returned as they are, and larger values are integer-divided by 255.
        /// For example, 200 gives 200 and 510 gives 2.
        /// </summary>
        private static int CheckInfoData(int data)
        {
            if (data > 255)
            {
                return data / 255;
            }

            return data;
        }

        /// <summary>
        /// Adds or refreshes a recent-project entry, matched by both name and save path. On a
        /// match, the old entry is removed only when recentlyData carries the same project name,
        /// and the new entry is then appended at the end. If recentlyData carries a different name,
        /// both entries stay. With no match, the entry is simply appended.
        /// </summary>
        public static void UpdateRecentlyData(string projectName, string projectSavePath, RecentlyOpenedFileItemMode recentlyData)
        {
            bool isDatumaExists = false;
            var recentlyOpenedFileItems = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems;
            foreach (var file in recentlyOpenedFileItems)
            {
                if (file.ProjectName == projectName && file.ProjectSavePath == projectSavePath)
                {
                    if (recentlyData.ProjectName.Equals(projectName))
                    {
                        recentlyOpenedFileItems.Remove(file);
                    }
                    recentlyOpenedFileItems.Add(recentlyData);
                    isDatumaExists = true;
                    // Leaving the loop right after changing the collection keeps the enumeration
                    // from continuing over a modified list.
                    break;
                }
            }
            if (!isDatumaExists)
            {
                GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.Add(recentlyData);
            }
        }

        /// <summary>
        /// Removes only the first entry that matches both name and save path. The break stops
        /// enumeration once the list has changed.
        /// </summary>
        public static void RemoveFromRecentlyData(string projectName, string projectSavePath)
        {
            var recentlyOpenedFileItems = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems;
            foreach (var file in recentlyOpenedFileItems)
            {
                if (file.ProjectName == projectName && file.ProjectSavePath == projectSavePath)
                {
                    recentlyOpenedFileItems.Remove(file);
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the recent-project list to RecentlyOpened.Json under the roaming application data
        /// folder, creating the folder and file when they are missing. Entries are added at the
        /// end, so trimming from the front keeps the eight most recently added.
        /// </summary>
        public static void SaveRecentlyOpenedJson()
        {
            int folderMaxShowCount = 8;
            string exeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lorvolin", "Visual Software Suite");
            string jsonAppSettingFile = Path.Combine(exeFolder, "RecentlyOpened.Json");
            var fileInfo = new FileInfo(jsonAppSettingFile);

            if (!File.Exists(fileInfo.DirectoryName) && fileInfo.DirectoryName != null)
            {
                Directory.CreateDirectory(fileInfo.DirectoryName);
            }

            if (!File.Exists(fileInfo.FullName))
            {
                using (File.Create(fileInfo.FullName))
                {
                }
            }

            // Entries are removed from the start. For example, 10 entries give removeCount 2, which
            // drops the first two. With 8 or fewer, removeCount is zero or negative and the loop
            // does not run.
            int removeCount = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.Count - folderMaxShowCount;
            int countIndex = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.Count;
            for (int i = 0; i < removeCount; i++)
            {
                GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.RemoveAt(0);
                countIndex--;
            }

            GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.ObjectToJson(jsonAppSettingFile);
        }

        /// <summary>
        /// Returns a new image in which every pixel that is not fully transparent black becomes
        /// gray with alpha 100. Fully transparent black pixels stay unchanged. The image is
        /// converted to PNG so that GDI+ can edit its pixels, then encoded back to PNG and loaded
        /// as a WPF image.
        /// </summary>
        public static BitmapImage ConvertWhiteToGray(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // Save the image to a memory stream
                PngBitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);

                // Create a System.Drawing.Bitmap
                outStream.Position = 0;
                using (var bmp = new System.Drawing.Bitmap(outStream))
                {
                    // Iterate through all pixels
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        for (int x = 0; x < bmp.Width; x++)
                        {
                            System.Drawing.Color pixelColor = bmp.GetPixel(x, y);
                            if (pixelColor != System.Drawing.Color.FromArgb(0, 0, 0, 0))
                            {
                                // Convert the colors to grayscale
                                int grayValue = (int)(pixelColor.R * 0.3 + pixelColor.G * 0.59 + pixelColor.B * 0.11);
                                // The original alpha is replaced with 100, so partly transparent
                                // pixels also come out with the same fixed opacity.
                                System.Drawing.Color newColor = System.Drawing.Color.FromArgb(100, grayValue, grayValue, grayValue);

                                // Set the new color to the pixel
                                bmp.SetPixel(x, y, newColor);
                            }
                        }
                    }

                    using (MemoryStream outStreamResult = new MemoryStream())
                    {
                        // Save the result to a memory stream
                        bmp.Save(outStreamResult, System.Drawing.Imaging.ImageFormat.Png);

                        // Display the image in a WPF Image control or set it as a BitmapImage source
                        outStreamResult.Position = 0;
                        BitmapImage newBitmapImage = new BitmapImage();
                        newBitmapImage.BeginInit();
                        // OnLoad makes EndInit read the whole stream at once, so the image stays
                        // usable after the using block disposes the stream.
                        newBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        newBitmapImage.StreamSource = outStreamResult;
                        newBitmapImage.EndInit();

                        return newBitmapImage;
                    }
                }
            }
        }
    }
}
