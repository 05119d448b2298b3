/*
 * Keeps per-content-area working folders under the project workspace. Each area's folder is named
 * by its ID. Its FinalData subfolder holds a snapshot of the detect-grid outputs
 * (FinalData/DetectGrid) and a copy of the auto-adjust history folder. SaveAutoAdjustFile(string)
 * wipes FinalData and then copies point CSVs, testK diff bitmaps, checkpoint.json, geoinfo.txt and
 * the history into it. RestoreAutoAdjustFile(string) copies the snapshot back into the working
 * folder. The parameterless overloads run the per-area versions over the regular content areas
 * first and then the simulation ones, and stop at the first non-zero result. Other methods delete
 * folders whose names the master data no longer knows, clear TempData and build TempData
 * sub-paths. Results are 0 for success and -1 for failure; errors are mostly caught and turned
 * into -1 or false.
 */
using log4net;
using LorviZa.Controller;
using LorviZa.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Every path is rebuilt from ProjectManager's current workspace on each call, so nothing here
    /// caches a location between calls.
    /// </summary>
    public static class ProjectFileUtils
    {
        // 最終データフォルダ
        static readonly string FinalFolderName = "FinalData";

        // 一時データフォルダ
        static readonly string AutoAdjustTempFolderName = "TempData";

        // Detect Gridフォルダ
        static readonly string DGFolderName = "DetectGrid";

        // Auto-Adjustment　記録フォルダ
        static readonly string ATHistoryFolderName = "AutoAdustHistory";

        // BlackLevel原稿フォルダ
        static readonly string BlkFolderName = "BlackLevel";

        // Geo原稿フォルダ
        static readonly string GeoFolderName = "Geo";

        // Color-Matching原稿フォルダ　ColorMatching
        static readonly string CMFolderName = "ColorMatching";

        /// <summary>
        /// Detect Gride和Auto-Adjustment　記録フォルダーを確認する
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <returns>true:空いていない　false:空く</returns>
        public static bool HasAutoAdjustFile(string contentAreaId)
        {
            // Only the top level of FinalData/DetectGrid is examined, not the history folder.
            bool ret = false;

            var path = Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), FinalFolderName, DGFolderName);

            try
            {
                // Only top-level files count. A DetectGrid snapshot that holds nothing but
                // testK/CamNNN subfolders returns false.
                if (Directory.Exists(path) && Directory.GetFiles(path).Count() > 0)
                {
                    // ファイルあり
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                // An access error while checking gives the same false as an empty or missing
                // folder, so callers cannot tell the two apart.
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Detect Gride和Auto-Adjustment　記録フォルダーを確認する
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <returns>true:空いていない　false:空く</returns>
        public static bool HasAutoAdjustHistoryFile(string contentAreaId)
        {
            bool ret = false;

            var path = Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), FinalFolderName, ATHistoryFolderName);

            try
            {
                if (Directory.Exists(path))
                {
                    // Unlike HasAutoAdjustFile, a folder with subfolders but no files counts as
                    // non-empty.
                    if (Directory.GetFiles(path).Count() > 0 || Directory.GetDirectories(path).Count() > 0)
                    {
                        // ファイルあり
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 窓枠データをバックアップ保存する
        /// </summary>
        /// <returns></returns>
        public static int SaveAutoAdjustFile()
        {
            int ret = 0;

            if (ret == 0)
            {
                // コンテンツエリア出力
                var contentAreas = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
                foreach (var contentArea in contentAreas)
                {
                    ret = SaveAutoAdjustFile(contentArea.ObjId);
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }

            // Simulation areas are skipped entirely if any regular area already failed. If both
            // lists are empty, the result stays 0.
            if (ret == 0)
            {
                // シミュレーションデータ
                var contentAreas = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                foreach (var contentArea in contentAreas)
                {
                    ret = SaveAutoAdjustFile(contentArea.ObjId);
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 窓枠データを作業フォルダーに戻す
        /// </summary>
        /// <returns>0 : 成功　0以外:失敗</returns>
        public static int RestoreAutoAdjustFile()
        {
            int ret = 0;

            if (ret == 0)
            {
                // コンテンツエリア出力
                var contentAreas = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
                foreach (var contentArea in contentAreas)
                {
                    // Same ordering and stop-on-first-failure rule as the save loop. Areas after a
                    // failing one are left unrestored.
                    ret = RestoreAutoAdjustFile(contentArea.ObjId);
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }

            if (ret == 0)
            {
                // シミュレーションデータ
                var contentAreas = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                foreach (var contentArea in contentAreas)
                {
                    ret = RestoreAutoAdjustFile(contentArea.ObjId);
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 窓枠データを保存する
        /// </summary>
        /// <param name="contentAreaId">コンテンツエリアID</param>
        /// <returns>0 : 成功　0以外:失敗</returns>
        public static int SaveAutoAdjustFile(string contentAreaId)
        {
            int ret = 0;

            // FinalData is removed first so that files deleted from the working folder do not
            // linger in the snapshot.
            var finalPath = Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), FinalFolderName);
            // Delete errors are swallowed. If the delete fails, old snapshot files stay and the
            // copies below overwrite same-named ones.
            SafeDeleteDirectory(finalPath, true);

            if (ret == 0)
            {
                // The history is saved only after the detect-grid copy returns 0. A grid failure
                // leaves FinalData partly filled and the history not copied.
                ret = SaveDetectGridFile(contentAreaId);
            }
            if (ret == 0)
            {
                ret = SaveAutoAdjustHistory(contentAreaId);
            }

            return ret;
        }

        /// <summary>
        /// 窓枠データを作業フォルダーに戻す
        /// </summary>
        /// <param name="contentAreaId">コンテンツエリアID</param>
        /// <returns>0 : 成功　0以外:失敗</returns>
        public static int RestoreAutoAdjustFile(string contentAreaId)
        {
            int ret = 0;
            var baseDir = Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId);
            var sourceDir = "";
            var destinationDir = "";

            if (ret == 0)
            {
                sourceDir = Path.Combine(baseDir, FinalFolderName, DGFolderName);
                // DetectGrid contents go straight back into the content folder root. That is where
                // SaveDetectGridFile read them, for example point_1_0.csv and testK/Cam001.
                // Same-named files are overwritten, but extra files already in the root are kept.
                destinationDir = Path.Combine(baseDir, "");
                // A missing DetectGrid snapshot returns 0 and leaves the working folder unchanged.
                ret = CopyDirectory(sourceDir, destinationDir, true);
            }

            if (ret == 0)
            {
                sourceDir = Path.Combine(baseDir, FinalFolderName, ATHistoryFolderName);
                destinationDir = Path.Combine(baseDir, ATHistoryFolderName);
                // The working history folder is deleted first so that the restored history matches
                // the snapshot exactly. If the snapshot has no history, CopyDirectory returns 0
                // and the working history stays deleted.
                SafeDeleteDirectory(destinationDir, true);
                ret = CopyDirectory(sourceDir, destinationDir, true);
            }

            return ret;
        }

        /// <summary>
        /// コンテンツエリア存在しないのforderをdelete
        /// </summary>
        /// <returns></returns>
        public static int RemoveUnuseContentDir()
        {
            int ret = 0;

            try
            {
                // コンテンツフォルダーの下にコンテンツ.bicフォルダーが存在しない作業フォルダは削除する
                DirectoryInfo contentDir = new DirectoryInfo(ProjectManager.GetInstance().GetWorkspace());
                // Any direct subfolder of the workspace whose name is not an object ID in the
                // master data is deleted, whatever it contains.
                foreach (var subDir in contentDir.GetDirectories())
                {
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                    {
                        SafeDeleteDirectory(subDir.FullName, true);
                    }
                }

                // シミュレーションFMPフォーマルを作業場所に残す場合の、FMPフォルダの削除
                string fmpSpaceOnSite = ProjectManager.GetInstance().GetFmpspaceOnSite();
                // The FMP space on site is pruned by the same rule: folder name must be a known
                // object ID.
                if (Directory.Exists(fmpSpaceOnSite))
                {
                    DirectoryInfo deleteFmpSpaceOnSite = new DirectoryInfo(fmpSpaceOnSite);
                    foreach (var subDir in deleteFmpSpaceOnSite.GetDirectories())
                    {
                        if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                        {
                            SafeDeleteDirectory(subDir.FullName, true);
                        }
                    }
                }

                // シミュレーションのFMP情報を削除(Upload dialog で残した場合のため)
                string projectFolderPath = ProjectManager.GetInstance().SaveFolder + "\\Sim";
                // SaveFolder + "\Sim" holds ContentsArea, FMP, Image, Model and Projector folders,
                // each pruned by the known-ID rule. Scene is handled file by file.
                if (Directory.Exists(projectFolderPath))
                {
                    // コンテンツを削除
                    string projectContentsPath = projectFolderPath + "\\ContentsArea";
                    if (Directory.Exists(projectContentsPath))
                    {
                        DirectoryInfo deleteProjectContents = new DirectoryInfo(projectContentsPath);
                        foreach (var subDir in deleteProjectContents.GetDirectories())
                        {
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                            {
                                SafeDeleteDirectory(subDir.FullName, true);
                            }
                        }
                    }

                    // FMPを削除
                    string projectFMPPath = projectFolderPath + "\\FMP";
                    if (Directory.Exists(projectFMPPath))
                    {
                        DirectoryInfo deleteProjectFmp = new DirectoryInfo(projectFMPPath);
                        foreach (var subDir in deleteProjectFmp.GetDirectories())
                        {
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                            {
                                SafeDeleteDirectory(subDir.FullName, true);
                            }
                        }
                    }

                    // Imageを削除
                    string projectImagePath = projectFolderPath + "\\Image";
                    if (Directory.Exists(projectImagePath))
                    {
                        DirectoryInfo deleteProjectImage = new DirectoryInfo(projectImagePath);
                        foreach (var subDir in deleteProjectImage.GetDirectories())
                        {
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                            {
                                SafeDeleteDirectory(subDir.FullName, true);
                            }
                        }
                    }

                    // Modelを削除
                    string projectModelPath = projectFolderPath + "\\Model";
                    if (Directory.Exists(projectModelPath))
                    {
                        DirectoryInfo deleteProjectModel = new DirectoryInfo(projectModelPath);
                        foreach (var subDir in deleteProjectModel.GetDirectories())
                        {
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                            {
                                SafeDeleteDirectory(subDir.FullName, true);
                            }
                        }
                    }

                    // Projectorを削除
                    string projectProjectorPath = projectFolderPath + "\\Projector";
                    if (Directory.Exists(projectProjectorPath))
                    {
                        DirectoryInfo deleteProjectProjector = new DirectoryInfo(projectProjectorPath);
                        foreach (var subDir in deleteProjectProjector.GetDirectories())
                        {
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) == null)
                            {
                                SafeDeleteDirectory(subDir.FullName, true);
                            }
                        }
                    }

                    // Sceneを削除
                    string projectScenePath = projectFolderPath + "\\Scene";
                    if (Directory.Exists(projectScenePath))
                    {
                        DirectoryInfo deleteProjectSceneDir = new DirectoryInfo(projectScenePath);
                        foreach (var file in deleteProjectSceneDir.GetFiles())
                        {
                            // A scene file is kept only if its name without extension equals the
                            // ObjId of some scene item. For example, Scene/abc.png survives only
                            // while an item with ObjId "abc" exists.
                            if (IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.FindIndex(
                                o => o.ObjId == Path.GetFileNameWithoutExtension(file.FullName)) < 0)
                            {
                                SafeDeleteFile(file.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // SafeDeleteDirectory and SafeDeleteFile swallow their own errors, so -1 mostly
                // comes from enumerating or reading folders. Sweeps after the failing one are
                // skipped, and deletions already made stay.
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// コンテンツ保存する作業フォルダーの下のtestKフォルダーを削除
        /// </summary>
        /// <returns></returns>
        public static int RemoveTestKDir()
        {
            int ret = 0;

            try
            {
                // コンテンツIDの下のTestKフォルダを削除する(gridが残させるため、保存情報は使わない)
                DirectoryInfo contentDir = new DirectoryInfo(ProjectManager.GetInstance().GetWorkspace());
                foreach (var subDir in contentDir.GetDirectories())
                {
                    // Only folders of known objects are touched here. Unknown folders are left to
                    // RemoveUnuseContentDir.
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(subDir.Name) != null)
                    {
                        // Only the working testK folder is removed. The copy under
                        // FinalData/DetectGrid stays, so RestoreAutoAdjustFile can bring it back.
                        var testK = subDir.FullName + "\\testK";
                        if (Directory.Exists(testK))
                        {
                            SafeDeleteDirectory(testK, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// 窓枠TempData内容を消す
        /// </summary>
        /// <param name="contentAreaId"></param>
        public static void DeleteAutoAjustTempDir(string contentAreaId)
        {
            // No result is returned. Failures leave TempData partly or fully in place without
            // notice.
            var tempDataPath = Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), AutoAdjustTempFolderName);
            try
            {
                // 存在したら 削除
                if (Directory.Exists(tempDataPath))
                {
                    SafeDeleteDirectory(tempDataPath, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 窓枠　TempData　Black原稿のフォルダーを返戻
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <returns></returns>
        public static string GetAutoAjustBlkTempDir(string contentAreaId)
        {
            // Only builds the path workspace/<id>/TempData/BlackLevel; the folder is not created.
            return Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), AutoAdjustTempFolderName, BlkFolderName);
        }

        /// <summary>
        /// 窓枠　TempData　Geo原稿のフォルダーを返戻
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <returns></returns>
        public static string GetAutoAjustGeoTempDir(string contentAreaId)
        {
            // Only builds workspace/<id>/TempData/Geo; nothing is created.
            return Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), AutoAdjustTempFolderName, GeoFolderName);
        }

        /// <summary>
        /// 窓枠　TempData　ColorMatching原稿のフォルダーを返戻
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <returns></returns>
        public static string GetAutoAdjustColorTempDir(string contentAreaId)
        {
            // Only builds workspace/<id>/TempData/ColorMatching; nothing is created.
            return Path.Combine(
                    Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId), AutoAdjustTempFolderName, CMFolderName);
        }

        /// <summary>
        /// 窓枠　Detect Grid原稿のフォルダーを返戻
        /// </summary>
        /// <param name="contentAreaId"></param>
        /// <returns></returns>
        public static string GetDetectGridDir(string contentAreaId)
        {
            // Returns the content folder itself, since the single-argument outer Combine adds
            // nothing. That is the root where the point CSVs and testK live and where
            // RestoreAutoAdjustFile puts the DetectGrid files back.
            return Path.Combine(
                Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId));
        }

        /// <summary>
        /// 窓枠　最終データ　Detect Gridデータを保存
        /// </summary>
        /// <param name="contentAreaId">コンテンツエリアID</param>
        /// <returns>0 : 成功　0以外:失敗</returns>
        private static int SaveDetectGridFile(string contentAreaId)
        {
            int ret = 0;

            // コンテンツフォルダ
            var workspaceDir = Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId);
            // 最終データフォルダ
            var finalDataDir = Path.Combine(workspaceDir, FinalFolderName);
            // 最終データ　Detect Gridデータフォルダ
            var finalDataDetectGridDir = Path.Combine(finalDataDir, DGFolderName);

            var originalFilePath = "";
            var destinationFilePath = "";
            var camNum = 0;
            var pjNum = 0;

            try
            {
                // 存在チェック
                if (!Directory.Exists(workspaceDir))
                {
                    // A missing content folder counts as success. Nothing is copied and FinalData
                    // is not created.
                    return ret;
                }

                // 最終データフォルダを作成
                Directory.CreateDirectory(finalDataDetectGridDir);

                // カメラ台数、プロジェクタ台数ひてポイント集を取る
                Model.BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(contentAreaId);
                if (obj is Model.ContentsOutlineObject)
                {
                    var content = obj as Model.ContentsOutlineObject;
                    try
                    {
                        if (content == null)
                        {
                            throw new InvalidOperationException("ProjectFileUtils.cs SaveDetectGridFile contents is null");
                        }

                        // Camera count is columns times rows, for example 2 x 1 = 2 cameras.
                        // Projector count also multiplies by PjLayoutNumS, for example 2 x 1 x 2 =
                        // 4, giving projector indices 0 to 3.
                        camNum = content.CamLayoutInfo.CamLayoutNumH * content.CamLayoutInfo.CamLayoutNumV;
                        pjNum = content.PjLayoutInfo.PjLayoutNumH * content.PjLayoutInfo.PjLayoutNumV * content.PjLayoutInfo.PjLayoutNumS;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Only the explicit throw is handled here. A null CamLayoutInfo or
                        // PjLayoutInfo raises a different exception that reaches the outer catch
                        // and makes the result -1.
                        LogUtils.Error(ex);
                    }
                }
                else if (obj is GarvoLio.Data.ContentsOutlineSimObject)
                {
                    var content = obj as GarvoLio.Data.ContentsOutlineSimObject;
                    try
                    {
                        if (content == null)
                        {
                            throw new InvalidOperationException("ProjectFileUtils.cs SaveDetectGridFile Simcontents is null");
                        }

                        camNum = content.CamLayoutInfo.CamLayoutNumH * content.CamLayoutInfo.CamLayoutNumV;
                        pjNum = content.PjLayoutInfo.PjLayoutNumH * content.PjLayoutInfo.PjLayoutNumV * content.PjLayoutInfo.PjLayoutNumS;
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

                // point_01_0.csv  … カメラ01に対しての幾何状のプロジェクタ0号機のポイント
                // point_01_1.csv  … カメラ01に対しての幾何状のプロジェクタ1号機のポイント
                // point_02_1.csv  … カメラ02に対しての幾何状のプロジェクタ1号機のポイント
                // testK/Cam001/white_diff0.bmp  … カメラ01に対しての0号機の白色のグレイ値変換画像
                // testK/Cam001/white_diff1.bmp  … カメラ01に対しての1号機の白色のグレイ値変換画像
                // testK/Cam001/wuxga_diff0.bmp  … カメラ01に対しての0号機の白色のグレイ値変換画像
                // testK/Cam001/wuxga_diff1.bmp  … カメラ01に対しての1号機の白色のグレイ値変換画像
                // testK/Cam002/white_diff1.bmp  … カメラ02に対しての1号機の白色のグレイ値変換画像
                // testK/Cam002/wuxga_diff1.bmp  … カメラ02に対しての1号機の白色のグレイ値変換画像
                // checkpoint.json   … 検出した際のカメラリストのシリアル番号情報(最終ファイルにも)
                // geoinfo.txt  … 検出した時画面設定数（横方向）(最終ファイルにも)
                for (int camIndex = 0; camIndex < camNum; camIndex++)
                {
                    for (int pjIndex = 0; pjIndex < pjNum; pjIndex++)
                    {
                        // Cameras are 1-based and projectors 0-based in file names. For example,
                        // camIndex 0 and pjIndex 1 give point_1_1.csv, with no zero padding.
                        int camID = camIndex + 1;

                        // point_01_0.csv  … カメラ01に対しての幾何状のプロジェクタ0号機のポイント
                        // point_01_1.csv  … カメラ01に対しての幾何状のプロジェクタ1号機のポイント
                        // point_02_1.csv  … カメラ02に対しての幾何状のプロジェクタ1号機のポイント
                        var pointCsv = $"point_{camID}_{pjIndex}.csv";
                        originalFilePath = Path.Combine(workspaceDir, pointCsv);
                        destinationFilePath = Path.Combine(finalDataDetectGridDir, pointCsv);
                        // Missing sources are skipped silently, so a partial detect-grid result
                        // still saves with 0. Existing copies are overwritten.
                        if (File.Exists(originalFilePath))
                        {
                            File.Copy(originalFilePath, destinationFilePath, true);
                        }

                        // testKフォルダ
                        var camFolderName = Path.Combine("testK", $"Cam{camID:D3}");
                        // 最終データ Detect Grid testKフォルダを作成
                        Directory.CreateDirectory(Path.Combine(finalDataDetectGridDir, camFolderName));
                        // testK/Cam001/white_diff0.bmp  … カメラ01に対しての0号機の白色のグレイ値変換画像
                        // testK/Cam001/white_diff1.bmp  … カメラ01に対しての1号機の白色のグレイ値変換画像
                        var whiteDiffBmp = $"white_diff{pjIndex}.bmp";
                        originalFilePath = Path.Combine(workspaceDir, camFolderName, whiteDiffBmp);
                        destinationFilePath = Path.Combine(finalDataDetectGridDir, camFolderName, whiteDiffBmp);
                        if (File.Exists(originalFilePath))
                        {
                            File.Copy(originalFilePath, destinationFilePath, true);
                        }

                        // testK/Cam001/wuxga_diff0.bmp  … カメラ01に対しての0号機の白色のグレイ値変換画像
                        // testK/Cam001/wuxga_diff1.bmp  … カメラ01に対しての1号機の白色のグレイ値変換画像
                        var wuxgaDiffBmp = $"wuxga_diff{pjIndex}.bmp";
                        originalFilePath = Path.Combine(workspaceDir, camFolderName, wuxgaDiffBmp);
                        destinationFilePath = Path.Combine(finalDataDetectGridDir, camFolderName, wuxgaDiffBmp);
                        if (File.Exists(originalFilePath))
                        {
                            File.Copy(originalFilePath, destinationFilePath, true);
                        }
                    }
                }

                // checkpoint.json   … 検出した際のカメラリストのシリアル番号情報(最終ファイルにも)
                var checkpointJson = "checkpoint.json";
                originalFilePath = Path.Combine(workspaceDir, checkpointJson);
                destinationFilePath = Path.Combine(finalDataDetectGridDir, checkpointJson);
                if (File.Exists(originalFilePath))
                {
                    File.Copy(originalFilePath, destinationFilePath, true);
                }

                // geoinfo.txt  … 検出した時画面設定数（横方向）(最終ファイルにも)
                var geoinfoTxt = "geoinfo.txt";
                originalFilePath = Path.Combine(workspaceDir, geoinfoTxt);
                destinationFilePath = Path.Combine(finalDataDetectGridDir, geoinfoTxt);
                if (File.Exists(originalFilePath))
                {
                    File.Copy(originalFilePath, destinationFilePath, true);
                }
            }
            catch (Exception ex)
            {
                // Any I/O error aborts the remaining copies and returns -1. Files already copied
                // stay in FinalData.
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Auto-Adjustment履歴記録
        /// </summary>
        /// <returns></returns>
        private static int SaveAutoAdjustHistory(string contentAreaId)
        {
            int ret = 0;

            // コンテンツフォルダ
            var workspaceDir = Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentAreaId);
            // 作業フォルダ
            var originalDir = Path.Combine(workspaceDir, ATHistoryFolderName);
            // 最終データ Auto-Adjustment履歴フォルダ
            var destinationDir = Path.Combine(workspaceDir, FinalFolderName, ATHistoryFolderName);

            // 存在チェック
            if (!Directory.Exists(workspaceDir))
            {
                // A missing content folder returns 0 and copies nothing, matching
                // SaveDetectGridFile.
                return ret;
            }

            // Copies workspace/<id>/AutoAdustHistory into FinalData/AutoAdustHistory, including
            // subfolders. A missing history folder also yields 0.
            ret = CopyDirectory(originalDir, destinationDir, true);

            return ret;
        }

        /// <summary>
        /// Directoryを安全に削除
        /// </summary>
        /// <param name="path"></param>
        /// <param name="recursive"></param>
        public static void SafeDeleteDirectory(string path, bool recursive)
        {
            try
            {
                // Directory.Delete throws for a missing path or a locked file. Every exception is
                // discarded, so callers cannot tell whether anything was removed.
                Directory.Delete(path, recursive);
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// Fileを安全に削除
        /// </summary>
        /// <param name="path"></param>
        public static void SafeDeleteFile(string path)
        {
            try
            {
                // Deleting a missing file is skipped, and any other error, such as a locked file,
                // is discarded.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// Directory　copy
        /// </summary>
        /// <param name="sourceDir">copy元フォルダー</param>
        /// <param name="destinationDir">copy先フォルダ</param>
        /// <param name="recursive">下位フォルダーを含むかどうか</param>
        /// <returns>0 : 成功　0以外:失敗</returns>
        static int CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            int errNO = 0;

            try
            {
                // copyもと存在しない場合
                var diSource = new DirectoryInfo(sourceDir);
                // A missing source counts as success and the destination is not created. Restore
                // and history saves rely on this.
                if (!diSource.Exists)
                {
                    return errNO;
                }

                // Subfolders are listed before the destination is created. If the destination lies
                // inside the source, it is not copied into itself.
                var diSourceSubDirs = diSource.GetDirectories();

                // copy先フォルダを作る
                Directory.CreateDirectory(destinationDir);

                foreach (FileInfo file in diSource.GetFiles())
                {
                    string fileName = file.Name;
                    var destFile = Path.Combine(destinationDir, fileName);
                    // Skips a file whose full path string equals the destination, which happens
                    // when the source and destination folders are the same. The comparison is an
                    // exact string match.
                    if (!file.FullName.Equals(destFile))
                    {
                        file.CopyTo(destFile, true);
                    }
                }

                if (recursive)
                {
                    foreach (DirectoryInfo subDir in diSourceSubDirs)
                    {
                        var newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                        // Recursion stops at the first subfolder that fails. Nested failures come
                        // back as -1 from the inner call's own catch rather than as exceptions.
                        errNO = CopyDirectory(subDir.FullName, newDestinationDir, true);
                        if (errNO != 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Files and folders copied before the error remain in the destination.
                errNO = -1;
            }

            return errNO;
        }
    }
}
