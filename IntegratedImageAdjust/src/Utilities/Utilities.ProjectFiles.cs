/*
 * Opens, saves and validates projects that are stored as up to three JSON files sharing one base
 * name (.vsssim, .vssos, .vsscms) in a project folder. Opening first runs a check pass over every
 * matching file and then clears the current scene objects. It then reinitialises the app and reads
 * the files in a second pass. Last, it prunes and restores the auto-adjust GEO history of each
 * content area's first camera. Saving writes the three files inside a progress dialog and, when
 * the folder changes, copies the workspace and CMS folders and rewrites CMS media paths. Both
 * paths read and update the shared ProjectManager singleton, whose ProjectName, SaveFolder and
 * IsNewProject must only change after the old values have been used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IIAController.Controller;
using LorviZa;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Threading;
using System.ComponentModel.Design.Serialization;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Returns 0 on success, -1 (or -2 from the .vsssim check) when a project file is rejected,
        /// or whatever the last Read* call left in ret.
        /// </summary>
        private static int LoadProject(string projectFolder, string projectName)
        {
            // Set when a .vsssim file is found; after loading it triggers the RestoreSim message.
            bool is3DProject = false;

            int ret = 0;

            // The same file list is walked twice: once to check, once to read.
            var fileInfoList = Directory.GetFiles(projectFolder);
            foreach (var filePath in fileInfoList)
            {
                var info = new FileInfo(filePath);
                // Matches only names that are exactly projectName plus one of the three
                // extensions, ignoring case. For project "Hall", "hall.VSSOS" matches but
                // "Hall_old.vssos" does not; Regex.Escape keeps dots or brackets in the name
                // literal.
                if (Regex.IsMatch(info.Name, @"^" + Regex.Escape(projectName) + @"(\.vssos|\.vsssim|\.vsscms)$", RegexOptions.IgnoreCase))
                {
                    // Extension is lower-cased so the switch agrees with the case-insensitive
                    // regex.
                    switch (info.Extension.ToLowerInvariant())
                    {
                        case ".vsssim":
                            is3DProject = true;
                            CheckReadJson_3D(filePath, ref ret);
                            // The 3D check can reject with -2 as well as -1. Because this pass
                            // runs before any objects are deleted, a rejected file leaves the
                            // currently open project intact.
                            if (ret == -1 || ret == -2) return ret;
                            break;
                        case ".vssos":
                            CheckReadJson_Onsite(filePath, ref ret);
                            if (ret == -1) return ret;
                            break;
                        case ".vsscms":
                            CheckReadJson_Cms(filePath, ref ret);
                            if (ret == -1) return ret;
                            break;
                        default:
                            break;
                    }
                }
            }


            // Only when the open project was saved before; a new project keeps these folders until
            // RemoveProject handles it further down.
            if (!ProjectManager.GetInstance().IsNewProject)
            {
                ProjectFileUtils.RemoveTestKDir();
            }

            // 新規プロジェクトの時に投影面とCMSのデータを消去
            if (MasterDataManager.Default.AllObjectList().Count() > 0)
            {
                // Ids are copied into an array first, so the deletion below does not change the
                // collection being enumerated.
                string[] deleteIds = MasterDataManager.Default.AllObjectList().Select(item => item.ObjId).ToArray();

                foreach (var id in deleteIds)
                {
                    BaseObject objData = MasterDataManager.Default.GetObject(id);
                    // Rendering is stopped on projector and LED display controllers before their
                    // objects are deleted; other object types are deleted without this step.
                    if (objData is ProjectorObject)
                    {
                        ProjectorController? projCon = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                        projCon?.StopRendering();
                    }
                    else if (objData is LedDisplayObject)
                    {
                        LedDisplayController ledCon = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedDisplayController, id) as LedDisplayController;
                        ledCon?.StopRendering();
                    }
                }

                DeleteObjectMsg msg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                // The result callback does nothing, so no completion is awaited here.
                msg.DeleteObjectsWpf(deleteIds, (result) => { return; });

                // Pauses 5 ms per deleted object before InitAppProject runs; for example, 20
                // objects wait 100 ms.
                System.Threading.Thread.Sleep(deleteIds.Length * 5);
            }

            if (MasterDataManager.Default.ScenceItemImageList.Count() > 0)
            {
                MasterDataManager.Default.ScenceItemImageList.Clear();
            }

            // Reinitialises the application state behind a modal progress window before the second
            // pass fills it from the files.
            ProgressBarWindow.ShowDialog(() => { InitAppProject(); });

            // Second pass: now that state has been cleared, the files are actually read into the
            // models.
            foreach (var filePath in fileInfoList)
            {
                var info = new FileInfo(filePath);
                if (Regex.IsMatch(info.Name, @"^" + Regex.Escape(projectName) + @"(\.vssos|\.vsssim|\.vsscms)$", RegexOptions.IgnoreCase))
                {
                    switch (info.Extension.ToLowerInvariant())
                    {
                        case ".vsssim":
                            ReadJson_3D(filePath, ref ret);
                            is3DProject = true;
                            if (ret == -1) return ret;
                            break;
                        case ".vssos":
                            ReadJson_Onsite(filePath, ref ret);
                            if (ret == -1) return ret;
                            break;
                        case ".vsscms":
                            ReadJson_Cms(filePath, ref ret);
                            if (ret == -1) return ret;
                            break;
                        default:
                            break;
                    }
                }
            }

            // If the outgoing project was never saved, its leftovers are removed using the old
            // name and folder. This has to happen before ProjectName and SaveFolder are
            // overwritten just below.
            if (ProjectManager.GetInstance().IsNewProject)
            {
                RemoveProject(ProjectManager.GetInstance().ProjectName, ProjectManager.GetInstance().SaveFolder);
            }

            ProjectManager.GetInstance().ProjectName = projectName;
            // Stored as a full path so later comparisons against this folder (as in SaveVSSFile)
            // see an absolute form.
            ProjectManager.GetInstance().SaveFolder = Path.GetFullPath(projectFolder);

            ProjectManager.GetInstance().IsNewProject = false;

            ProjectFileUtils.RestoreAutoAdjustFile();

            // One controller is shared by every content area in the loop below; its black level
            // history is cleared once per open.
            AutoGeoEdgeblendingController autoAdjustController = new AutoGeoEdgeblendingController();
            autoAdjustController.ClearBlackLevelHistory();

            SimAutoGeoEdgeblendingController simAutoAdjustController = new SimAutoGeoEdgeblendingController();

            // Every camera gets the re-detect and reopened flags, but only the first camera (index
            // 0) of each area takes part in the history handling.
            var contentOutlineList = MasterDataManager.Default.ContentAreaList(false);  //プロジェクトが開くの時にはすべてのカメラを含めて
            foreach (var outline in contentOutlineList)
            {
                foreach (var camInfo in outline.CamLayoutInfo.CamLayoutList)
                {
                    camInfo.OpenOldProjectForGeo = true;
                    camInfo.OpenOldProjectForMask = true;
                    camInfo.IsReDetectGridForGeo = true;
                    camInfo.IsReDetectGridForMask = true;
                    camInfo.IsExposureGridDone = false;

                    // GEO history is handled only on the first camera of the layout; the flags
                    // above were already set for all cameras.
                    if (outline.CamLayoutInfo.CamLayoutList.IndexOf(camInfo) != 0)
                        continue;

                    if (camInfo.GeoHistory.Count > 0)
                    {
                        // Only a selection beyond the original (index 1 or more and inside the
                        // list) is copied into entry 0. With index 0, or one out of range, entry 0
                        // stays as it is.
                        if (0 < camInfo.GeoSelectHistoryIndex && camInfo.GeoSelectHistoryIndex < camInfo.GeoHistory.Count)
                        {
                            // 最近のGEONAME登録
                            autoAdjustController.SaveRecentlyGeoSetting(outline, camInfo.GeoHistory[camInfo.GeoSelectHistoryIndex]);

                            // 選択中のGEO情報（No.2～）を、Original（No.1）にセット
                            var historyData = camInfo.GeoHistory[camInfo.GeoSelectHistoryIndex];
                            // Cursor entries are rebuilt as new CursorInfo objects rather than
                            // shared references, so later edits to entry 0 do not change the
                            // selected entry.
                            camInfo.GeoHistory[0].CursorInfoList.Clear();
                            foreach (var item in historyData.CursorInfoList)
                            {
                                CursorInfo data = new CursorInfo();
                                data.CameraId = item.CameraId;
                                data.CursorID = item.CursorID;
                                data.CursorPos = item.CursorPos;
                                data.ScreenCursorPos = item.ScreenCursorPos;
                                data.PosX = item.PosX;
                                data.PosY = item.PosY;

                                camInfo.GeoHistory[0].CursorInfoList.Add(data);
                            }
                            // Marks entry 0's cursors as initialised, since they now hold the
                            // copied selection.
                            camInfo.GeoHistory[0].CursorInfoInitialDone = true;
                            camInfo.GeoHistory[0].NumH = historyData.NumH;
                            camInfo.GeoHistory[0].NumV = historyData.NumV;
                            camInfo.GeoHistory[0].ScreenType = historyData.ScreenType;
                            camInfo.GeoHistory[0].MarginEnbale = historyData.MarginEnbale;
                            camInfo.GeoHistory[0].MarginSettings.Clear();
                            // Margin points are likewise copied into fresh IIAPoint objects.
                            for (int i = 0; i < historyData.MarginSettings.Count; i++)
                            {
                                var p = new IIAPoint();
                                p.X = historyData.MarginSettings[i].X;
                                p.Y = historyData.MarginSettings[i].Y;
                                camInfo.GeoHistory[0].MarginSettings.Add(p);
                            }
                            camInfo.GeoHistory[0].UnitType = historyData.UnitType;
                            camInfo.GeoHistory[0].MarginSettingPixelHeight = historyData.MarginSettingPixelHeight;
                            camInfo.GeoHistory[0].MarginSettingPixelWidth = historyData.MarginSettingPixelWidth;

                            camInfo.GeoHistory[0].PjMaskStorageType = historyData.PjMaskStorageType;

                            camInfo.GeoHistory[0].CoordinateIdx = historyData.CoordinateIdx;
                            camInfo.GeoHistory[0].TargetValueIdx = historyData.TargetValueIdx;
                            camInfo.GeoHistory[0].BlendingX_Overlap = historyData.BlendingX_Overlap;
                            camInfo.GeoHistory[0].BlendingY_Overlap = historyData.BlendingY_Overlap;
                            camInfo.GeoHistory[0].BlendingX_Overlap_Pixel = historyData.BlendingX_Overlap_Pixel;
                            camInfo.GeoHistory[0].BlendingY_Overlap_Pixel = historyData.BlendingY_Overlap_Pixel;
                            camInfo.GeoHistory[0].BlendingX_Overlap_Auto = historyData.BlendingX_Overlap_Auto;
                            camInfo.GeoHistory[0].BlendingY_Overlap_Auto = historyData.BlendingY_Overlap_Auto;
                        }

                        // プロジェクト開いた場合にそのままスキャンするかどうか　競合エラーを出て、選択していない場合にはOriginalのカーソルをスキャン
                        bool isISOPro = LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.ISOPRONAME);
                        // Flags the original entry for update regardless of license or selection.
                        camInfo.GeoHistory[0].IsGeoOriginalHistoryNeedUpdate = true;

                        List<AutoAdjustHistory> deleteList = new List<AutoAdjustHistory> { };

                        // 古い参考値データ削除
                        string folderName = "AutoAdustHistory";
                        // History folders live under <workspace>\<outline
                        // ObjId>\AutoAdustHistory\geo\<entry name>.
                        string projectFldPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), outline.ObjId);

                        // Pruning runs only when the selected index is inside the list; otherwise
                        // the selection just falls back to 0.
                        if (camInfo.GeoSelectHistoryIndex < camInfo.GeoHistory.Count)
                        {
                            AutoAdjustHistory current = camInfo.GeoHistory[camInfo.GeoSelectHistoryIndex];
                            foreach (var item in camInfo.GeoHistory)
                            {
                                // Without the ISO Pro license, every entry except index 0 is
                                // deleted. With it, locked entries and index 0 are kept and the
                                // rest are deleted. For example, with no license, a history of 3
                                // with entry 2 selected shrinks to just the original.
                                if (!isISOPro)
                                {
                                    if (camInfo.GeoHistory.IndexOf(item) != 0)
                                    {
                                        // ロックしないとき、ISN側は無制限保存、OriginalのみTDが1個保存（カーソル情報）
                                        continue;
                                    }
                                }
                                else if (item.IsGeoAdjustDataLocked || camInfo.GeoHistory.IndexOf(item) == 0)
                                {
                                    // ロックするとき、ISPROは5個保存　ロックされたものとOriginal含めて、保存
                                    continue;
                                }

                                // Each pruned entry's folder is deleted recursively if present,
                                // and the entry is queued for removal from the list.
                                var historyFilePath = string.Format("{0}\\{1}\\{2}\\{3}", projectFldPath, folderName, "geo", item.Name);
                                if (Directory.Exists(historyFilePath))
                                {
                                    Directory.Delete(historyFilePath, true);
                                }
                                deleteList.Add(item);
                            }
                            // Removal happens after the loop, because removing inside the foreach
                            // would invalidate the enumerator.
                            camInfo.GeoHistory.RemoveAll(x => deleteList.Contains(x));


                            // The selected entry is located again by reference; if it was pruned,
                            // the selection falls back to the original at 0.
                            if (camInfo.GeoHistory.Contains(current))
                            {
                                camInfo.GeoSelectHistoryIndex = camInfo.GeoHistory.IndexOf(current);
                            }
                            else
                            {
                                camInfo.GeoSelectHistoryIndex = 0;
                            }
                        }
                        else
                        {
                            camInfo.GeoSelectHistoryIndex = 0x00;
                        }

                    }
                    else
                    {
                        camInfo.GeoSelectHistoryIndex = 0x00;
                    }


                    // The selection index is saved across ClearAutoAdjustHistory and written back
                    // afterwards, so the value computed above survives the call.
                    var idx = camInfo.GeoSelectHistoryIndex;
                    autoAdjustController.ClearAutoAdjustHistory(outline, AdjustDataTypes.GeoOriginal);
                    camInfo.GeoSelectHistoryIndex = idx;

                    // Grid detection counts as done exactly when an auto-adjust file exists for
                    // this area.
                    camInfo.IsDetectGridDone = ProjectFileUtils.HasAutoAdjustFile(outline.ObjId);
                }
            }



            // Simulation content areas are handled separately and get only the reopened flag and
            // recent-GEO registration.
            var contentOutlineSimList = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outline in contentOutlineSimList)
            {
                outline.OpenOldProject = true;

                //「調整履歴の初期値（Auto Adjust履歴の初期値）」が保存されていない場合は、保存・回復時に resource/default フォルダから「調整履歴の初期値（Auto Adjust履歴の初期値）」を回復させる。
                if (outline.ContentsOutlineTypes == ContentsOutlineTypes.IndividualScreen
                    && outline.CamLayoutInfo.CamLayoutList.Count > 0
                    && !ProjectFileUtils.HasAutoAdjustHistoryFile(outline.ObjId))
                {
                    //解析のため、プロジェクト保存と回復のための初期化機能が統合される前に「Auto Adjust」が保存しない場合は、Auto Adjustの履歴は存在しないため、Auto Adjustの初期化がない。
                    outline.CamLayoutInfo.CamLayoutList[0].GeoHistory.Clear();
                    // With the history cleared, the selection is reset so it cannot point past the
                    // empty list.
                    outline.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = 0x00;
                }

                foreach (var camInfo in outline.CamLayoutInfo.CamLayoutList)
                {
                    if (outline.CamLayoutInfo.CamLayoutList.IndexOf(camInfo) != 0)
                        continue;

                    // Registers the selected GEO setting only when the index is valid; an empty
                    // history is skipped.
                    if (camInfo.GeoSelectHistoryIndex < camInfo.GeoHistory.Count)
                    {
                        // 最近のGEONAME登録
                        simAutoAdjustController.SaveRecentlyGeoSetting(outline, camInfo.GeoHistory[camInfo.GeoSelectHistoryIndex]);
                    }
                }
            }

            // The window title is updated only after a load that was not rejected by an early
            // return.
            WeakReferenceMessenger.Default.Send(projectName, MessageToken.SetMainViewTitle);

            if (is3DProject)
            {
                // Sent only when a .vsssim file was among the loaded files.
                WeakReferenceMessenger.Default.Send("", MessageToken.RestoreSim);
            }

            return ret;
        }

        /// <summary>
        /// vss,vsscms,vsssimファイル開く
        /// </summary>
        public static int OpenRecentProject(string projectFolder, string projectName)
        {
            // Returns -1 after an error dialog when the folder is missing, and -2 when the
            // OneDrive warning dialog returns true; otherwise returns LoadProject's code.
            if (!Directory.Exists(projectFolder))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_NotFoundErrorCode, "", "");
                return -1;
            }

            if (IsMyDocumentsInOneDrive(projectFolder))
            {
                bool? res = MessageBoxWindow.ShowWarningDialog(null, "WM_OpenFile_OneDriveWarn_Title", "WM_OpenFile_OneDriveWarn_Content", "GL_Cancel", "GL_Continue");
                if (res == true)
                {
                    return -2;
                }
            }

            return LoadProject(projectFolder, projectName);
        }

        /// <summary>
        /// vss,vsscms,vsssim
        /// </summary>
        /// <returns>
        /// 成功時、 開いたファイルのパスを返します。<br/>
        /// 失敗時、  <c>null</c>が返ります。
        /// </returns>
        public static string? OpenVSSFile()
        {
            // Returns null on dialog cancel, OneDrive warning, load failure or exception. Returns
            // an empty string on a bad extension and the chosen file's path on success.
            System.Windows.Forms.OpenFileDialog? openFileDialog = null;
            try
            {
                // Several files may be selected, but only FileName, the first selection, is used
                // below.
                openFileDialog = new System.Windows.Forms.OpenFileDialog() { Multiselect = true };   //多ファイル対応
                openFileDialog.Filter = @"Visual software suite (*.vssos,*.vsscms,*.vsssim)|*.vssos;*.vsscms;*.vsssim" + "|" + @"All File(*.*)|*.*";

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The OneDrive warning is shown before anything else is done with the chosen
                    // file.
                    if (IsMyDocumentsInOneDrive(Path.GetDirectoryName(openFileDialog.FileName)))
                    {
                        bool? res = MessageBoxWindow.ShowWarningDialog(null, "WM_OpenFile_OneDriveWarn_Title", "WM_OpenFile_OneDriveWarn_Content", "GL_Cancel", "GL_Continue");
                        if (res == true)
                        {
                            return null;
                        }
                    }

                    // VSS保存・クリア・取り込み・Ver変更で、保存中の Group FMPモニタ をキャンセルする
                    WeakReferenceMessenger.Default.Send("", MessageToken.GroupFmpDisconnectDrServer);

                    // The extension check runs on the file name, because the "All File" filter
                    // lets any file through.
                    string extension = Path.GetExtension(openFileDialog.FileName).ToLower();
                    if (extension != ".vsssim"
                        && extension != ".vssos"
                        && extension != ".vsscms")
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_ExtensionErrorCode, "", "");
                        openFileDialog.FileName = "";
                        return "";
                    }

                    if (openFileDialog.FileNames.Length == 0)
                    {
                        return "";
                    }

                    // The project name is the file's base name, and LoadProject then loads every
                    // sibling file sharing it. Picking Hall.vsscms also loads Hall.vssos and
                    // Hall.vsssim.
                    var projectName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                    var fileInfo = new FileInfo(openFileDialog.FileName);
                    if (fileInfo.DirectoryName != null)
                    {
                        var ret = LoadProject(fileInfo.DirectoryName, projectName);
                        // Any non-zero code, whether -1 or -2, is reported as failure with null.
                        if (ret != 0)
                        {
                            return null;
                        }

                        // Stores the folder above the project folder. For C:\Work\Hall\Hall.vssos
                        // the project folder is C:\Work\Hall and the saved root is C:\Work, which
                        // SaveVSSFile later combines with a project name.
                        GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath = GetParentFolderPath(fileInfo.DirectoryName);
                    }

                    return openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
            }
            finally
            {
                // Disposes the dialog on every path, including early returns and exceptions.
                openFileDialog?.Dispose();
                openFileDialog = null;
            }


            return null;
        }

        /// <summary>
        /// プロジェクトファイルのパス取得
        /// </summary>
        /// <param name="path">指定のパス</param>
        /// <returns>プロジェクトフォルダーのパスを返します</returns>
        public static string GetParentFolderPath(string path)
        {
            // Starts with the input so it is returned unchanged when there is no parent. For
            // example "C:\" has no parent and comes back as "C:\", while "C:\Work\Hall" gives
            // "C:\Work".
            string parentfolderpath = path;
            DirectoryInfo? parent = System.IO.Directory.GetParent(path);
            if (parent != null)
            {
                parentfolderpath = parent.FullName;
            }

            return parentfolderpath;
        }


        /// <summary>
        /// Rewrites CMS media paths that point into the old project folder so they point into the
        /// new one. Image and video moves are appended to result as [old path, new path, contents
        /// id]; playlist items are rewritten but not recorded.
        /// </summary>
        public static void UpdateOBSCMSWorkSpacePath(string oldWorkspaceFolder, string newWorkspaceFolder, ref List<string[]> result)
        {
            oldWorkspaceFolder = Path.GetFullPath(oldWorkspaceFolder);
            // Both folders are made absolute so the substring match below compares like with like.
            newWorkspaceFolder = Path.GetFullPath(newWorkspaceFolder);

            //ファイルやディレクトリの名前が間違っている場合に相対パスを正しいパス（絶対パス）に変換して、比較為に使用する。

            foreach (var contents in CmsDataManager.Default.ContentsList)
            {
                if (contents.ContentsType == ContentsTypes.Image)
                {
                    ImageContents imageContents = (ImageContents)contents;
                    //ファイルやディレクトリの名前が間違っている場合に相対パスを正しいパス（絶対パス）に変換して、比較為に使用する。
                    imageContents.ContentsPath = Path.GetFullPath(imageContents.ContentsPath);

                    // Contains and Replace are plain substring operations. With old C:\A\Hall and
                    // new C:\B\Hall2, C:\A\Hall\CMS\x.png becomes C:\B\Hall2\CMS\x.png.
                    if (imageContents.ContentsPath.Contains(oldWorkspaceFolder))
                    {
                        // Array elements are evaluated left to right. The first element takes the
                        // old path, the second assigns and yields the replaced path, and the third
                        // holds the contents id.
                        result.Add(new string[] { imageContents.ContentsPath, imageContents.ContentsPath = imageContents.ContentsPath.Replace(oldWorkspaceFolder, newWorkspaceFolder), imageContents.ContentsId });
                    }
                }
                else if (contents.ContentsType == ContentsTypes.Video)
                {
                    VideoContents videoContents = (VideoContents)contents;
                    //ファイルやディレクトリの名前が間違っている場合に相対パスを正しいパス（絶対パス）に変換して、比較為に使用する。
                    videoContents.ContentsPath = Path.GetFullPath(videoContents.ContentsPath);

                    if (videoContents.ContentsPath.Contains(oldWorkspaceFolder))
                    {
                        result.Add(new string[] { videoContents.ContentsPath, videoContents.ContentsPath = videoContents.ContentsPath.Replace(oldWorkspaceFolder, newWorkspaceFolder), videoContents.ContentsId });
                    }
                }
                else if (contents.ContentsType == ContentsTypes.PlayList)
                {
                    PlayListContents playListContents = (PlayListContents)contents;

                    // A null item list is skipped; other content types are left untouched.
                    if (playListContents.PlayItemList != null)
                    {
                        foreach (var item in playListContents.PlayItemList)
                        {
                            //ファイルやディレクトリの名前が間違っている場合に相対パスを正しいパス（絶対パス）に変換して、比較為に使用する。
                            item.SourcePath = Path.GetFullPath(item.SourcePath);

                            if (item.SourcePath.Contains(oldWorkspaceFolder))
                            {
                                item.SourcePath = item.SourcePath.Replace(oldWorkspaceFolder, newWorkspaceFolder);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when a save completed. A cancelled dialog, name clash, unwritable
        /// folder or exception all give false, each failure with its own dialog and a cancel with
        /// none.
        /// </summary>
        public static bool SaveVSSFile(Window? win = null, bool saveAs = false)
        {
            bool ret = false;
            //ファイル名の指定
            bool? dlgResult = true;
            var savePopWindow = new SaveProjectPopWindow();
            // Without the expected view model the method logs and returns false before any dialog
            // is shown or file is touched.
            if (savePopWindow.DataContext is not SaveProjectPopWindowViewModel viewModel)
            {
                try
                {
                    throw new InvalidOperationException($"App.xaml.cs OnStartup version is null");
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);

                    return false;
                }
            }

            string oldProjectName = "";
            string projectName = "";

            string oldProjectFolder = "";
            string? projectFolder = "";

            string path = viewModel.SavePath;

            // A new project or Save As asks for a name and location. A plain save reuses the
            // current name and the stored root path.
            if (ProjectManager.GetInstance().IsNewProject | saveAs)
            {
                // Menu操作をブロック
                var windowFocusService = IntegratedImageAdjust.App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
                // Menu actions are blocked only while the modal save dialog is open.
                windowFocusService?.SetIsMenu(true);

                savePopWindow.ShowDialog();
                
                // Menu操作を解除
                windowFocusService?.SetIsMenu(false);

                dlgResult = savePopWindow.DialogResult;
                if (dlgResult == true)
                {
                    projectName = viewModel.TitleName;
                    path = viewModel.SavePath;
                }
            }
            else
            {
                projectName = ProjectManager.GetInstance().ProjectName;
                path = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath;
            }

            if (dlgResult == true)
            {
                oldProjectName = ProjectManager.GetInstance().ProjectName;
                oldProjectFolder = ProjectManager.GetInstance().SaveFolder;

                // Absolute paths are used so the folder comparisons below are not fooled by
                // relative forms.
                path = Path.GetFullPath(path);

                if (ProjectManager.GetInstance().IsNewProject | saveAs)
                {
                    // New and Save As targets are <chosen path>\<project name>; a plain save keeps
                    // writing to the current SaveFolder.
                    projectFolder = Path.GetFullPath(Path.Combine(path, projectName));

                }
                else
                {
                    projectFolder = Path.GetFullPath(ProjectManager.GetInstance().SaveFolder);

                }
                //"名前を付けて保存"時重複チェック
                /*
                 * 1．同じフォルダの中にあるため、新規保存（「名前を付けて保存」の場合も含む）で新しいファイルを作成する、
                 * 「Save3DJson、SaveOneSiteJson，SaveCmsJson」はファイル＞「S」清楚ファイル名を一緒に保存するようになるので、
                 * 課題なし。
                 * 2．変更後のプロジェクト名を元のプロジェクト名と異なる。
                 * projectFolder = Path.Combine(path, projectName)
                 * (必ず新規作成になる)
                 */
                if ((ProjectManager.GetInstance().IsNewProject | saveAs)
                    && Directory.Exists(projectFolder)
                    && projectFolder != oldProjectFolder)
                {
                    // A new or Save As target that already exists is refused, unless it is the
                    // folder the project already uses.
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_CreateNewErrorCode, "", "");
                    return ret;
                }

                bool retryFlg = false;

                try
                {
                    //書き込み
                    string? filePath = "";
                    try
                    {
                        // A throwaway temp.txt is written first to prove the folder is writable.
                        // It also creates the folder when missing, and finally removes the file
                        // whatever happens.
                        filePath = Path.Combine(projectFolder, "temp.txt");
                        if (!File.Exists(filePath))
                        {
                            FileInfo info = new FileInfo(filePath);
                            if (info.DirectoryName != null)
                            {
                                Directory.CreateDirectory(info.DirectoryName);
                            }
                        }

                        File.WriteAllText(filePath!, "test");
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // メインウインドウタイトルを変えた値に戻す
                        WeakReferenceMessenger.Default.Send(oldProjectName, MessageToken.SetMainViewTitle);

                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode, "", "");

                        // Only access denial is handled here with a title reset; other exceptions
                        // fall through to the outer catch.
                        return false;
                    }
                    finally
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                    
                    var cmsResult = new List<string[]>();
                    // the param is for Save file manu for just add "*"
                    RecentlyOpenedFileItemMode recentlyOpenedFileItemMode = new RecentlyOpenedFileItemMode();
                    // The three files are written in this order inside the progress dialog. CMS
                    // paths are rewritten before SaveCmsJson, so the saved CMS file already holds
                    // the new folder's paths. Each Save* result sets the matching flag in the
                    // recent-files entry.
                    Action action = new Action(() =>
                    {
                        if (Save3DJson(projectName, projectFolder))
                        {
                            recentlyOpenedFileItemMode.IsSim = true;
                        }

                        if (Path.GetFullPath(oldProjectFolder) != Path.GetFullPath(projectFolder))
                        {
                            UpdateOBSCMSWorkSpacePath(oldProjectFolder, projectFolder, ref cmsResult);
                        }
                        ProjectFileUtils.SaveAutoAdjustFile();

                        if (SaveCmsJson(projectName, projectFolder))
                        {
                            recentlyOpenedFileItemMode.IsCms = true;
                        }

                        if (SaveOneSiteJson(projectName, projectFolder))
                        {
                            recentlyOpenedFileItemMode.IsOs = true;
                        }

                        // the values of above will be replaced after loading in Dialog
                        recentlyOpenedFileItemMode.ProjectName = projectName;
                        recentlyOpenedFileItemMode.ProjectSavePath = projectFolder;
                        recentlyOpenedFileItemMode.ProjectSaveDate = DateTime.Now;
                    });

                    ProgressBarWindow.ShowDialog(null, action);
                    
                    // The recent list is updated with the old name and folder, since
                    // ProjectManager still holds them until the lines just below.
                    UpdateRecentlyData(oldProjectName, oldProjectFolder, recentlyOpenedFileItemMode);
                    SaveRecentlyOpenedJson();

                    ProjectManager.GetInstance().ProjectName = projectName;
                    ProjectManager.GetInstance().SaveFolder = projectFolder;
                    ProjectManager.GetInstance().UpdateTime = DateTime.Now;

                    // After a folder change, the workspace and CMS folders are copied from the old
                    // location, and moved media are announced through AutoReplaceMedia.
                    if (Path.GetFullPath(oldProjectFolder) != Path.GetFullPath(projectFolder))
                    {
                        WeakReferenceMessenger.Default.Send("", MessageToken.ImportSaveConfigStart);
                        var workspaceSourceFolder = Path.Combine(oldProjectFolder, "workspace");
                        var workspaceTargetFolder = Path.Combine(projectFolder, "workspace");
                        if (Directory.Exists(workspaceSourceFolder))
                        {
                            CopyDirectory(workspaceSourceFolder, workspaceTargetFolder, true);
                        }

                        var cmsSourceFolder = Path.Combine(oldProjectFolder, "CMS");
                        var cmsTargetFolder = Path.Combine(projectFolder, "CMS");
                        if (Directory.Exists(cmsSourceFolder))
                        {
                            CopyDirectory(cmsSourceFolder, cmsTargetFolder, true);
                        }

                        // IsNewProject is still the pre-save value here; it is reset only at the
                        // end of the try, so an unsaved source project is removed after its
                        // content was copied.
                        if (ProjectManager.GetInstance().IsNewProject)
                        {
                            RemoveProject(oldProjectName, oldProjectFolder);
                        }

                        if (cmsResult.Count > 0)
                        {
                            // Short pauses space out the messages sent to listeners.
                            Thread.Sleep(100);
                            WeakReferenceMessenger.Default.Send(cmsResult, MessageToken.AutoReplaceMedia);
                        }

                        Thread.Sleep(100);
                        WeakReferenceMessenger.Default.Send("", MessageToken.ImportSaveConfigEnd);
                    }

                    // カメラ設定テスト用フォルダがあったら、削除
                    ProjectFileUtils.RemoveUnuseContentDir();

                    // Reached only when every step above succeeded; an exception leaves the
                    // project flagged as new.
                    ProjectManager.GetInstance().IsNewProject = false;
                }
                catch (Exception)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode, "", "");
                    retryFlg = true;
                }

                // 保存ファイルパスを登録
                GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath = path;
                WriteSettingJson();

                if (retryFlg)
                {
                    return false;
                }
                else
                {
                    // メインウインドウ最大化/最小化 復帰できるように値を変えた値に戻す
                    WeakReferenceMessenger.Default.Send(projectName, MessageToken.SetMainViewTitle);
                    ret = true;
                }
            }

            return ret;
        }

        public static bool SaveAsVSSFile(Window? win = null)
        {
            // Save As always shows the name dialog, even for a project that was saved before.
            return SaveVSSFile(win, true);
        }

        /// <summary>
        /// （スクリーン確認：世界地図データ）
        /// 選択した画像：形式、大きさ、サイズチェック
        /// </summary>
        /// <param name="fileName">選択した画像ファイル名</param>
        /// <returns>チェック値 true：正常　false：異常</returns>
        public static bool CheckSelectImageFile(string fileName)
        {
            // Starts valid and is cleared by any failed check. An exception while loading the
            // image, such as a non-image or missing file, also counts as invalid.
            bool ret = true;

            try
            {
                using (var image = new System.Drawing.Bitmap(fileName))
                {
                    // サイズチェック
                    if (image.Width < 100 || 7680 < image.Width
                        || image.Height < 100 || 7680 < image.Height
                        || 18000000 < image.Width * image.Height)
                    {
                        ret = false;
                    }

                    // 形式チェック
                    var extension = Path.GetExtension(fileName).ToLower();
                    // Only bmp, png, jpeg and jpg are accepted, each with its own allowed pixel
                    // formats. Other extensions fail even when the image loaded.
                    if (extension == ".bmp"
                        || extension == ".png"
                        || extension == ".jpeg"
                        || extension == ".jpg")
                    {
                        // bmp
                        if (extension == ".bmp")
                        {
                            // チェック（1bit、4bit、8bit、24bit使用可能）
                            if (image.PixelFormat != PixelFormat.Format1bppIndexed
                                && image.PixelFormat != PixelFormat.Format4bppIndexed
                                && image.PixelFormat != PixelFormat.Format8bppIndexed
                                && image.PixelFormat != PixelFormat.Format24bppRgb)
                            {
                                ret = false;
                            }
                        }

                        // png
                        if (extension == ".png")
                        {
                            // チェック（24bit、32bit使用可能）
                            if (image.PixelFormat != PixelFormat.Format24bppRgb
                                && image.PixelFormat != PixelFormat.Format32bppArgb)
                            {
                                ret = false;
                            }
                        }

                        // jpg
                        if (extension == ".jpeg"
                            || extension == ".jpg")
                        {
                            // チェック（24bit、32bit使用可能）
                            if (image.PixelFormat != PixelFormat.Format24bppRgb
                                && image.PixelFormat != PixelFormat.Format32bppArgb)
                            {
                                ret = false;
                            }
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            if (!ret)
            {
                // One generic error dialog is shown for every failure, whether size, format or
                // load.
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomPatternErrorCode, "", "");
            }

            return ret;
        }
    }
}
