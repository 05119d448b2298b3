/*
 * Keeps snapshots of projector adjustment output files and moves geometry and masking data between
 * the content's work folder and the FMP units. SaveAutoAdjustHistory copies the current work files
 * into a numbered history folder (Original, Attempt1, Attempt2, and so on) under
 * baseWorkFolder\<content ObjId>\AUTO_ADJUST_HISTORY_FOLDER_NAME. The restore methods read a
 * chosen snapshot and upload it to each unit on its own task. The prepare methods download the
 * data the units currently hold into the work folder and seed the first history entry. The prepare
 * step therefore has to run before a restore can use the Original snapshot. The masking, cursor
 * and layout methods resolve the content's work folder and hand it to the processing routines.
 */
using LorviZa.Model;
using System;
using System.IO;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorviZa.Service;
using IIAController.Controller;

namespace LorviZa.Controller
{
    /// <summary>
    /// Edgeblending color correct compensation command class
    /// </summary>
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// "指定ディレクトリにModelを保存
        /// </summary>
        /// <param name="srcDir">保存ディレクトリ</param>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int SaveAutoAdjustHistory(string srcDir, ContentsOutlineObject contentArea, List<AutoAdjustHistory> historys, AdjustDataTypes dataType, AdjustResultTypes adjustResult = AdjustResultTypes.AutoAdjustOK)
        {
            int retVal = 0;

            // Folder name under the history root, file prefix and extension, all chosen by data
            // type. Each file name is prefix + two-digit index + extension, for example
            // projector_03.obj.
            string cmdFolder = string.Empty;
            string filePrefix = string.Empty;
            string fileExt = string.Empty;

            // Mask files use the same .png naming whatever the content type, for example
            // projector_mask01.png.
            if (dataType == AdjustDataTypes.MaskAdjustData)
            {
                cmdFolder = "masking";
                filePrefix = "projector_mask";
                fileExt = "png";
            }
            else if (dataType == AdjustDataTypes.WarpData)
            {
                // Non-projector content keeps warp data as .obj files and projector content as
                // .prj files. Both go into the same geo folder.
                if (contentArea.ContentsOutlineTypes != ContentsOutlineTypes.Projector)
                {
                    cmdFolder = "geo";
                    filePrefix = "projector_";
                    fileExt = "obj";
                }
                else
                {
                    cmdFolder = "geo";
                    filePrefix = "projector_";
                    fileExt = "prj";
                }

            }
            else if (dataType == AdjustDataTypes.WarpDataFS)
            {
                // Free-shape warp data uses the same naming as WarpData but has its own geoFS
                // folder, so its history is kept apart from the geo history.
                if (contentArea.ContentsOutlineTypes != ContentsOutlineTypes.Projector)
                {
                    cmdFolder = "geoFS";
                    filePrefix = "projector_";
                    fileExt = "obj";
                }
                else
                {
                    cmdFolder = "geoFS";
                    filePrefix = "projector_";
                    fileExt = "prj";
                }
            }

            else if (dataType == AdjustDataTypes.ColorMatchingData)
            {
                cmdFolder = "color";
                filePrefix = "color_";
                if (contentArea.ContentsOutlineTypes != ContentsOutlineTypes.Projector)
                {
                    fileExt = "png";
                }
                else
                {
                    fileExt = "prj";
                }
            }
            else if (dataType == AdjustDataTypes.BlackLevelData)
            {
                // The folder and prefix are the same for both content kinds; only the extension
                // differs.
                if (contentArea.ContentsOutlineTypes != ContentsOutlineTypes.Projector)
                {
                    cmdFolder = "blacklevel";
                    filePrefix = "projector_black_";
                    fileExt = "png";
                }
                else
                {
                    cmdFolder = "blacklevel";
                    filePrefix = "projector_black_";
                    fileExt = "prj";
                }
            }
            else
            {
                // Any other data type returns -1 before the file system or the history list is
                // touched.
                retVal = -1;
                return retVal;
            }

            // Snapshots are always stored under the content's own work folder. srcDir only changes
            // where the files are copied from.
            var baseFolder = $@"{baseWorkFolder}\{contentArea.ObjId}";
            var saveFolder = baseFolder;
            
            if(!string.IsNullOrEmpty(srcDir))
            {
                saveFolder = srcDir;
            }

            int curCnt = 0;

            AutoAdjustHistory newHistory = new AutoAdjustHistory();
            // Naming example: an empty list gives "Original". If the last entry is "Attempt3",
            // stripping "Attempt" leaves 3 and the new entry is "Attempt4". If the last entry is
            // "Original", the parse fails and the new entry is "Attempt1".
            if (historys.Count == 0)
            {
                newHistory.Name = "Original";
            }
            else if (historys.Count >= 1)
            {
                // Only the newest entry's name is read, so numbering keeps rising after older
                // attempts are pruned. The name is chosen before pruning below.
                if (!int.TryParse(historys[historys.Count - 1].Name.Replace("Attempt", ""), out curCnt))
                {
                    curCnt = 1;
                }
                else
                {
                    curCnt = curCnt + 1;
                }
                newHistory.Name = "Attempt" + curCnt.ToString();
            }

            // When the list is at the limit, index 0 (the Original) is skipped. The first unlocked
            // entry in indexes 1 to MAX-1 loses its snapshot folder and its list slot, and at most
            // one entry is removed per call. If every one of those entries is locked, nothing is
            // removed and the list grows past the limit.
            if (historys.Count >= AUTO_ADJUST_HISTORY_MAX)
            {
                for (int i = 1; i < AUTO_ADJUST_HISTORY_MAX; i++)
                {
                    AutoAdjustHistory hist = historys[i];
                    if (!hist.IsGeoAdjustDataLocked)
                    {
                        var removeDateFolder = $@"{baseFolder}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\{cmdFolder}\{hist.Name}";
                        // The folder path is rebuilt from hist.Name. New entries get the same
                        // value as Name and FilePath. Directory.Delete throws if the folder no
                        // longer exists, and that would end the save before anything is copied.
                        Directory.Delete(removeDateFolder, true);
                        historys.RemoveAt(i);
                        break;
                    }
                }
            }


            // Taken once so the stored time does not depend on how long the copy takes. It is
            // formatted to the minute below.
            var nowUpdate = DateTime.Now;
            var historyCacheFolderName = newHistory.Name;
            var historyDateFolder = $@"{baseFolder}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\{cmdFolder}\{historyCacheFolderName}";


            // CreateDirectory does nothing if the folder exists. The copies below overwrite, so
            // reusing a name replaces that snapshot's files.
            Directory.CreateDirectory(historyDateFolder);
            // File count is layouts × PjLayoutNumS. For example, 2 layouts × 3 gives projector_01
            // to projector_06. D2 pads to two digits, and an index of 100 or more prints three
            // digits.
            for (int j = 0; j < contentArea.PjLayoutInfo.PjLayoutList.Count * contentArea.PjLayoutInfo.PjLayoutNumS; j++)
            {
                var srcFilePath = $@"{saveFolder}\{filePrefix}{j + 1:D2}.{fileExt}";
                var outputFile = $@"{historyDateFolder}\{filePrefix}{j + 1:D2}.{fileExt}";
                // Projector black-level data has extra files. With FreeShapeSaveIn 0 there is one
                // "outside" file with the same extension. Otherwise there are three per-channel R,
                // G and B .png files.
                if (dataType == AdjustDataTypes.BlackLevelData && contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                {
                    if (contentArea.FreeShapeSaveIn == 0)
                    {
                        var sFileOut = $@"{saveFolder}\{"projector_black_outside_"}{j + 1:D2}.{fileExt}";
                        var dFileOut = $@"{historyDateFolder}\{"projector_black_outside_"}{j + 1:D2}.{fileExt}";
                        if (File.Exists(sFileOut))
                        {
                            File.Copy(sFileOut, dFileOut, true);
                        }
                    }
                    else
                    {
                        var sFileOut = $@"{saveFolder}\{"projector_blackR_"}{j + 1:D2}.{"png"}";
                        var dFileOut = $@"{historyDateFolder}\{"projector_blackR_"}{j + 1:D2}.{"png"}";
                        if (File.Exists(sFileOut))
                        {
                            File.Copy(sFileOut, dFileOut, true);
                        }
                        sFileOut = $@"{saveFolder}\{"projector_blackG_"}{j + 1:D2}.{"png"}";
                        dFileOut = $@"{historyDateFolder}\{"projector_blackG_"}{j + 1:D2}.{"png"}";
                        if (File.Exists(sFileOut))
                        {
                            File.Copy(sFileOut, dFileOut, true);
                        }
                        sFileOut = $@"{saveFolder}\{"projector_blackB_"}{j + 1:D2}.{"png"}";
                        dFileOut = $@"{historyDateFolder}\{"projector_blackB_"}{j + 1:D2}.{"png"}";
                        if (File.Exists(sFileOut))
                        {
                            File.Copy(sFileOut, dFileOut, true);
                        }

                    }
                }
                // Missing source files are skipped without error, so a snapshot can be partial.
                if (File.Exists(srcFilePath))
                {
                    File.Copy(srcFilePath, outputFile, true);
                }

                if (dataType == AdjustDataTypes.WarpData)
                {
                    // The companion .png is copied only when the list was empty at this point, so
                    // only the Original snapshot holds it. ExecuteGeoOnsiteRestore relies on this
                    // and reads the .png from the snapshot only for index 0.
                    if (contentArea.ContentsOutlineTypes != ContentsOutlineTypes.Projector && historys.Count == 0)
                    {
                        srcFilePath = $@"{saveFolder}\{filePrefix}{j + 1:D2}.{"png"}";
                        outputFile = $@"{historyDateFolder}\{filePrefix}{j + 1:D2}.{"png"}";
                        if (File.Exists(srcFilePath))
                        {
                            File.Copy(srcFilePath, outputFile, true);
                        }
                    }
                }
                else if (dataType == AdjustDataTypes.BlackLevelData)
                {
                    // Non-projector black-level snapshots also keep the polygon JSON file for each
                    // index.
                    if (contentArea.ContentsOutlineTypes != ContentsOutlineTypes.Projector)
                    {
                        srcFilePath = $@"{saveFolder}\{"black_polygon_"}{j + 1:D2}.{"json"}";
                        outputFile = $@"{historyDateFolder}\{"black_polygon_"}{j + 1:D2}.{"json"}";
                        if (File.Exists(srcFilePath))
                        {
                            File.Copy(srcFilePath, outputFile, true);
                        }
                    }
                }
            }

            // geoinfo.txt is copied once per snapshot, and only for WarpData, not WarpDataFS.
            if (dataType == AdjustDataTypes.WarpData)
            {
                var srcGeoInfoFile = $@"{saveFolder}\geoinfo.txt";
                var outputGeoInfoFile = $@"{historyDateFolder}\geoinfo.txt";
                if (File.Exists(srcGeoInfoFile))
                {
                    File.Copy(srcGeoInfoFile, outputGeoInfoFile, true);
                }
            }

            // The entry is completed and appended last, so the caller's list changes in place only
            // after the copies succeed. FilePath is set to the folder name that the restore
            // methods read back.
            newHistory.AdjustDataType = dataType;
            newHistory.UpdateTime = nowUpdate.ToString("yyyy-MM-dd HH:mm");
            newHistory.FilePath = historyCacheFolderName;
            newHistory.AdjustResult = adjustResult;
            historys.Add(newHistory);

            return retVal;
        }

        /// <summary>
        /// projectorのジオデータ投影コマンド発行
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int ExecuteGeoOnsiteRestore(string cameraId, int historyIndex)
        {
            int retVal = 0;
            // The content is found by camera, and only the first camera layout's GeoHistory is
            // used. A historyIndex outside that list throws.
            var content =  MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            var camLayout = content.CamLayoutInfo.CamLayoutList[0];
            var baseFolder = $@"{baseWorkFolder}\{content.ObjId}";

            var cameraAdjustHistory = camLayout.GeoHistory[historyIndex];
            string historyCacheFolderName = cameraAdjustHistory.FilePath;
            // Only the "geo" folder is read, so WarpDataFS snapshots kept under geoFS are not used
            // here.
            var historyDateFolder = $@"{baseFolder}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\{"geo"}\{historyCacheFolderName}";
            var tasks = new List<Task>();

            // One task per projector layout, each using that layout's first device ID. The file
            // number is i+1, unlike the save loop, which also multiplies by PjLayoutNumS.
            for (int i = 0; i < content.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var fmpOutputId = content.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                var objFilePath = $@"{historyDateFolder}\projector_{i + 1:D2}.obj";
                var pngFilePath = string.Empty;
                // Index 0 is the Original snapshot, the only one that holds the .png. Later
                // entries use the .png currently in the work folder.
                if (historyIndex == 0)
                {
                    pngFilePath = $@"{historyDateFolder}\projector_{i + 1:D2}.png";
                }
                else
                {
                    pngFilePath = $@"{baseFolder}\projector_{i + 1:D2}.png";
                }
                // fmpOutputId and the paths are declared inside the loop body, so each task
                // captures its own values and not the last iteration's.
                tasks.Add(Task.Run(() =>
                {
                    // A unit with no controller is skipped, and its task finishes without doing
                    // anything.
                    FmpController pollingController = GetFmpControllerByOutput(fmpOutputId);
                    int pollingInputNo = GetFmpOutputIndex(fmpOutputId);

                    //接続時に取得済みのFMP本体が存在しているか
                    if (pollingController != null)
                    {
                        // Any exception is swallowed. A failure partway through leaves the later
                        // steps undone for that unit, and the method still returns 0.
                        try
                        {
                            IIAFmpCgiContent cgiContent = new IIAFmpCgiContent();
                            IIAFmpCgiData geoFile = new IIAFmpCgiData();
                            geoFile.DataType = FmpCgiDataTypes.FmpFileType_Geo;
                            geoFile.Data = File.ReadAllBytes(objFilePath);
                            cgiContent.FmpCgiDataList.Add(geoFile);
                            pollingController.UploadData(pollingInputNo, cgiContent);
                            // A copy of the .obj is also placed in the unit's space folder as
                            // manual_Geo.obj.
                            var outputfileName = ProjectManager.GetInstance().GetFmpspaceById(fmpOutputId);
                            string DestPath = outputfileName + @"\manual_Geo.obj";
                            File.Copy(objFilePath, DestPath, true);

                            //GEOをManual(2)に変更
                            IIAPjCmdValueSet geoType = new IIAPjCmdValueSet();
                            // The unit is switched to Manual geometry after the upload, and the
                            // change is recorded for this output.
                            geoType.valueIdx = (int)GEOModeTypes.Manual;
                            pollingController.SetGeometoryMode(pollingInputNo, geoType);

                            //ジオデータ変更したら設定を更新する
                            UpdateOldFmpOutputSetting(fmpOutputId, "Geo", geoType);

                            // The .png upload is optional. A missing file only skips this step,
                            // and edge blending is still switched on.
                            if (File.Exists(pngFilePath))
                            {
                                cgiContent = new IIAFmpCgiContent();
                                geoFile = new IIAFmpCgiData();
                                geoFile.DataType = FmpCgiDataTypes.PJFile;
                                geoFile.Data = File.ReadAllBytes(pngFilePath);
                                cgiContent.FmpCgiDataList.Add(geoFile);
                                pollingController.UploadData(pollingInputNo, cgiContent);
                            }

                            //EDGEBLENDINGをONにする
                            IIAPjCmdValueSet setProtocol = new IIAPjCmdValueSet();
                            setProtocol.valueIdx = (int)EDGEBLENDINGModeTypes.On;//on:1　off:0
                            pollingController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", pollingInputNo, setProtocol);

                            //coloreC設定を更新する
                            UpdateOldFmpOutputSetting(fmpOutputId, "EB", setProtocol);
                        }
                        catch
                        {
                            // レスポンスエラーはスルー
                        }
                    }

                }));
            }
            // All uploads finish before the chosen entry is saved as the recent setting.
            // Exceptions thrown outside the try block reach this point as an AggregateException.
            Task.WaitAll(tasks.ToArray());
            SaveRecentlyGeoSetting(content,cameraAdjustHistory);
            return retVal;
        }
        /// <summary>
        /// projectorのマスキングデータ投影コマンド発行
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int ExecuteMaskingOnsiteRestore(string cameraId, int historyIndex)
        {
            int retVal = 0;
            var content = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            var camLayout = content.CamLayoutInfo.CamLayoutList[0];
            var baseFolder = $@"{baseWorkFolder}\{content.ObjId}";

            // The masking history of the first camera layout is read the same way as in the geo
            // restore, and an out-of-range index throws.
            var cameraAdjustHistory = camLayout.MaskingHistory[historyIndex];
            string historyCacheFolderName = cameraAdjustHistory.FilePath;
            var historyDateFolder = $@"{baseFolder}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\{"masking"}\{historyCacheFolderName}";
            var tasks = new List<Task>();

            for (int i = 0; i < content.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var fmpOutputId = content.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                var pngFilePath = $@"{historyDateFolder}\projector_mask{i + 1:D2}.png";
                // There is no try/catch here. A missing mask file or a failed upload faults the
                // task, and WaitAll rethrows it.
                tasks.Add(Task.Run(() =>
                {
                    FmpController pollingController = GetFmpControllerByOutput(fmpOutputId);
                    int pollingInputNo = GetFmpOutputIndex(fmpOutputId);
                    
                    //接続時に取得済みのFMP本体が存在しているか
                    if (pollingController != null)
                    {
                        IIAFmpCgiContent cgiContent = new IIAFmpCgiContent();
                        IIAFmpCgiData geoFile = new IIAFmpCgiData();
                        geoFile.DataType = FmpCgiDataTypes.Mask;
                        geoFile.Data = File.ReadAllBytes(pngFilePath);
                        cgiContent.FmpCgiDataList.Add(geoFile);
                        pollingController.UploadData(pollingInputNo, cgiContent);

                        //BLANKINGをCUSTOM MASKINGに変更
                        IIAPjCmdValueSet setProtocol = new IIAPjCmdValueSet();
                        // Uploading the mask alone is not enough: blanking is set to CUSTOM
                        // MASKING and the change is recorded for the output.
                        setProtocol.valueIdx = (int)BLANKINGModeTypes.Custom;
                        pollingController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", pollingInputNo, setProtocol);

                        //coloreC設定を更新する
                        UpdateOldFmpOutputSetting(fmpOutputId, "Masking", setProtocol);
                    }

                }));
            }
            Task.WaitAll(tasks.ToArray());
            return retVal;
        }
        /// <summary>
        /// projectorのマスキングデータをPJから取得する
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int ExecuteMaskingOnsitePrepare(string cameraId, bool geocorrect_fisheye_option = false)
        {
            int retVal = 0;
            var content = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            var camLayout = content.CamLayoutInfo.CamLayoutList[0];
            string sourceFolder = string.Format("{0}\\{1}", baseWorkFolder, content.ObjId);

            // Units are read one after another, not on tasks as in the restore methods.
            for (int i = 0; i < content.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var fmpOutputId = content.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                FmpController pollingController = GetFmpControllerByOutput(fmpOutputId);
                int pollingInputNo = GetFmpOutputIndex(fmpOutputId);
                
                //接続時に取得済みのFMP本体が存在しているか
                if (pollingController != null)
                {
                    IIAFmpCgiContent cgiContent = pollingController.DownloadData(pollingInputNo, (int)FmpCgiDataTypes.Mask);
                    var pngFilePath = $@"{baseWorkFolder}\{content.ObjId}\projector_mask{i + 1:D2}.png";
                    // A null or empty download leaves any existing work-folder file as it was.
                    // Only the first data item is written, and FileMode.Create truncates the old
                    // file.
                    if (cgiContent != null && cgiContent.FmpCgiDataList.Count() > 0)
                    {
                        using (MemoryStream fileStream = new MemoryStream(cgiContent.FmpCgiDataList[0].Data))
                        {
                            using (var outStream = new FileStream(pngFilePath, FileMode.Create, FileAccess.Write))
                            {
                                fileStream.Position = 0;
                                fileStream.CopyTo(outStream);
                            }
                        }
                    }
                }
            }
            // When the re-detect flag is set, the masking history is cleared and seeded again
            // after the fresh downloads above. The flag is then reset, so later prepares keep the
            // history.
            if (camLayout.IsReDetectGridForMask)
            {
                ClearAutoAdjustHistory(content, AdjustDataTypes.MaskAdjustData);
                SaveAutoAdjustHistory(content, camLayout.MaskingHistory, AdjustDataTypes.MaskAdjustData);
                camLayout.IsReDetectGridForMask = false;
            }

            // The geo ini file is written on every prepare, whether or not the history was reset.
            OutputGeoIniFile(content, geocorrect_fisheye_option);

            return retVal;
        }

        /// <summary>
        /// projectorのマスキングデータ投影コマンド発行
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int ExecuteMaskingOnsite(string cameraId)
        {
            int retVal = -1;
            int mode = 0;

            var objContent = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            var camLayout = objContent.CamLayoutInfo.CamLayoutList[0];
            // Masking runs on the content's work folder with mode 0. Its return value becomes the
            // method's result, and on failure the history and the units are left alone.
            retVal = Masking($@"{baseWorkFolder}\{objContent.ObjId}", mode);
            if (retVal == 0)
            {
                // The history is saved before the upload, so it matches what is about to be sent.
                SaveAutoAdjustHistory(objContent, camLayout.MaskingHistory, AdjustDataTypes.MaskAdjustData);

                for (int i = 0; i < objContent.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    var fmpOutputId = objContent.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                    FmpController pollingController = GetFmpControllerByOutput(fmpOutputId);
                    int pollingInputNo = GetFmpOutputIndex(fmpOutputId);
                    FmpOutput fmpOutput = MasterDataManager.Default.GetObject(fmpOutputId) as FmpOutput;
                    
                    //接続時に取得済みのFMP本体が存在しているか
                    if (pollingController != null)
                    {
                       
                        // Replaces the first adjust entry's MaskHistory with a new object before
                        // the new mask is sent. This happens only when the output has at least one
                        // adjust entry.
                        if (fmpOutput.FmpAdjustInfoList.Count > 0)
                        {
                            fmpOutput.FmpAdjustInfoList[0].MaskHistory = new AdjustHistory();
                        }

                        // The same projector_maskNN.png name is used that the masking history
                        // snapshot copies. A missing file throws here.
                        var pngFilePath = $@"{baseWorkFolder}\{objContent.ObjId}\projector_mask{i + 1:D2}.png";
                        IIAFmpCgiContent cgiContent = new IIAFmpCgiContent();
                        IIAFmpCgiData geoFile = new IIAFmpCgiData();
                        geoFile.DataType = FmpCgiDataTypes.Mask;
                        geoFile.Data = File.ReadAllBytes(pngFilePath);
                        cgiContent.FmpCgiDataList.Add(geoFile);
                        pollingController.UploadData(pollingInputNo, cgiContent);

                        //BLANKINGをCUSTOM MASKINGに変更
                        IIAPjCmdValueSet setProtocol = new IIAPjCmdValueSet();
                        setProtocol.valueIdx = (int)BLANKINGModeTypes.Custom;
                        pollingController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", pollingInputNo, setProtocol);

                        //ジオデータ変更したら設定を更新する
                        UpdateOldFmpOutputSetting(fmpOutputId, "Masking", setProtocol);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// An empty workDir makes the overload below use the content's own work folder.
        /// </summary>
        public int ChangeCursorCoordination(string contentId, int mode)
        {
            return ChangeCursorCoordination("", contentId, mode);
        }
        /// <summary>
        /// カーソル位置調整
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int ChangeCursorCoordination(string workDir, string contentId, int mode)
        {
            int retVal = -1;

            // An unknown content ID leaves retVal at -1, and the method returns without touching
            // the disk.
            var objContent = (ContentsOutlineObject)MasterDataManager.Default.GetObject(contentId);
            string baseWorkPath = baseWorkFolder;

            if(objContent != null)
            {
                if (string.IsNullOrEmpty(workDir)) baseWorkPath = baseWorkPath + "\\" + objContent.ObjId;
                else baseWorkPath = workDir;
                retVal = 0;
            }

            if (retVal == 0)
            {

                // The Cursor subfolder is created first if it is missing. ArrangeCursor then
                // receives the parent work path with a third argument of 0.
                string workFolder = baseWorkPath + "\\" + "Cursor";
                if (!Directory.Exists(workFolder))
                {
                    DirectoryInfo dir = new DirectoryInfo(workFolder);
                    dir.Create();
                }

                retVal = ArrangeCursor(baseWorkPath, mode, 0);
            }
            return retVal;
        }

        /// <summary>
        /// フリーレイアウト作成
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int CreateFreeLayout(string contentId)
        {
            int retVal = -1;
            
            // An unknown content ID returns -1. Otherwise the work folder is created if needed and
            // the layout result is returned.
            var objContent = (ContentsOutlineObject)MasterDataManager.Default.GetObject(contentId);
            string baseWorkPath = baseWorkFolder;

            if (objContent != null)
            {

                baseWorkPath = baseWorkFolder + "\\" + objContent.ObjId;
                if (!Directory.Exists(baseWorkPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(baseWorkPath);
                    dir.Create();
                }
                retVal = 0;
            }
            if (retVal == 0)
            {

                retVal = CreateProjectorLayout(baseWorkPath);
            }
            return retVal;
        }

        /// <summary>
        /// projectorのジオデータを取得する
        /// </summary>        
        /// <returns>0:操作成功 それ以外：操作失敗</returns>
        public int ExecuteAutoGeoCorrectOnsitePrepare(string contentId)
        {
            int retVal = 0;
            var content = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;
            var camLayout = content.CamLayoutInfo.CamLayoutList[0];
            string sourceFolder = string.Format("{0}\\{1}", baseWorkFolder, content.ObjId);

            // For each projector, the geo .obj and the PJFile .png are downloaded into the work
            // folder, replacing earlier copies. A unit with no controller keeps its old files.
            for (int i = 0; i < content.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var fmpOutputId = content.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                FmpController pollingController = GetFmpControllerByOutput(fmpOutputId);
                int pollingInputNo = GetFmpOutputIndex(fmpOutputId);
                
                //接続時に取得済みのFMP本体が存在しているか
                if (pollingController != null)
                {
                    IIAFmpCgiContent cgiContent = pollingController.DownloadData(pollingInputNo, (int)FmpCgiDataTypes.FmpFileType_Geo);
                    var objFilePath = $@"{baseWorkFolder}\{content.ObjId}\projector_{i + 1:D2}.obj";
                    // An empty or null download for either file type leaves the existing file in
                    // place, so the snapshot below may hold older data.
                    if (cgiContent != null && cgiContent.FmpCgiDataList.Count() > 0)
                    {
                        using (MemoryStream fileStream = new MemoryStream(cgiContent.FmpCgiDataList[0].Data))
                        {
                            using (var outStream = new FileStream(objFilePath, FileMode.Create, FileAccess.Write))
                            {
                                fileStream.Position = 0;
                                fileStream.CopyTo(outStream);
                            }
                        }
                    }

                    cgiContent = pollingController.DownloadData(pollingInputNo, (int)FmpCgiDataTypes.PJFile);
                    var pngFilePath = $@"{baseWorkFolder}\{content.ObjId}\projector_{i + 1:D2}.png";
                    if (cgiContent != null && cgiContent.FmpCgiDataList.Count() > 0)
                    {
                        using (MemoryStream fileStream = new MemoryStream(cgiContent.FmpCgiDataList[0].Data))
                        {
                            using (var outStream = new FileStream(pngFilePath, FileMode.Create, FileAccess.Write))
                            {
                                fileStream.Position = 0;
                                fileStream.CopyTo(outStream);
                            }
                        }
                    }
                }
            }


            // On the first prepare, the Original entry is seeded from the files just downloaded.
            if (content.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count() == 0)
            {
                SaveAutoAdjustHistory(content, camLayout.GeoHistory, AdjustDataTypes.WarpData);
            }
            else if (camLayout.GeoHistory[0].IsGeoOriginalHistoryNeedUpdate)
            {
                // A fresh empty list is passed so the camera layout's own list is not appended to.
                // Only the new entry's time is copied into the existing first entry, whose lock
                // state stays as it was, and the update flag is cleared. ElementAt(0) expects the
                // call to have added an entry.
                List<AutoAdjustHistory> historys = new List<AutoAdjustHistory>();
                SaveAutoAdjustHistory(content, historys, AdjustDataTypes.WarpData);
                camLayout.GeoHistory[0].UpdateTime = historys.ElementAt(0).UpdateTime;
                camLayout.GeoHistory[0].IsGeoOriginalHistoryNeedUpdate = false;
            }

            return retVal;
        }
    }
}
