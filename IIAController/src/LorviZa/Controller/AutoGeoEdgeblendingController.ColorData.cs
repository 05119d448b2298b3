/*
 * Drives per-projector adjustment data for one content object: it looks the content up by id in
 * MasterDataManager and walks the content's projector layout. One path prepares automatic
 * geometric correction. It downloads each projector's prj files into the content's work folder
 * and, after a grid re-detection, records the storage slots used in the first camera's adjust
 * history. The other methods move colour-matching data and light output between the projectors and
 * the caller. There is a ProjectorController path and an FMP path, and the FMP path exchanges
 * colour data as small PNG files written to a folder. No method makes a device call for a layout
 * position whose controller comes back null.
 */
using IIAController.Controller;
using Microsoft.Win32;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using static LorviZa.Controller.BaseController;
using static LorviZa.Controller.ProjectManager;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        // PJの自動幾何補正調整開始(onsite)
        public int PJExecuteAutoGeoCorrectOnsitePrepare(string contentId)
        {
            // nRet is never changed after this line, so the method returns 0 on every path that
            // completes, whether or not anything was downloaded.
            int nRet = 0;

            bool isReDetected = false;
            // The as-cast yields null for an id whose object is not a ContentsOutlineObject, and
            // the next line would then throw NullReferenceException; an empty CamLayoutList makes
            // the [0] index throw too.
            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;
            // Adjust history is kept only on the first camera layout entry, even when several
            // cameras exist.
            CamLayout camLayoutInfo = cont.CamLayoutInfo.CamLayoutList[0];

            // If any camera has IsReDetectGridForGeo set, the whole call becomes a re-detection
            // run. Every camera's flag is cleared in the same pass, so a later call without a new
            // re-detection takes the else branch instead.
            foreach (var camInfo in cont.CamLayoutInfo.CamLayoutList)
            {
                if (camInfo.IsReDetectGridForGeo)
                {
                    isReDetected = true;
                    camInfo.IsReDetectGridForGeo = false;
                }
            }
            if (isReDetected)
            {
                // 作業フォルダ
                string contentWorkFolder = $"{this.baseWorkFolder}\\{cont.ObjId}";

                // Both storage values are reset to RAM at the start of every layout position.
                // After the loops they therefore hold whatever the last visited position resolved,
                // and that mask value is what is written to PjMaskStorageType below.
                PjStorageType maskStorageType = PjStorageType.PjStorage_RAM;
                PjStorageType geoStorageType = PjStorageType.PjStorage_RAM;
                // Geo storage is collected per projector id here, unlike the mask storage, which
                // ends up as a single value.
                var pjGeoStorageType = new Dictionary<string, int>();

                // PJ数ループ
                for (int h = 0; h < cont.PjLayoutInfo.PjLayoutList.Count; h++)
                {
                    // Positions are walked over every PjLayoutList entry and every id in it. The
                    // file number is h * PjLayoutNumS + s + 1, so with PjLayoutNumS = 2, entry h =
                    // 1 and id s = 0 give projector_03.prj; the D2 format pads the number to two
                    // digits.
                    for (int s = 0; s < cont.PjLayoutInfo.PjLayoutList[h].DevicseID.Count; s++)
                    {
                        // 情報取得
                        maskStorageType = PjStorageType.PjStorage_RAM;
                        geoStorageType = PjStorageType.PjStorage_RAM;
                        string pjId = cont.PjLayoutInfo.PjLayoutList[h].DevicseID[s];
                        // A null controller skips the whole position, so no prj file is written
                        // for it and its id never enters pjGeoStorageType.
                        ProjectorController pjCtrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);

                        // コントローラ接続済み？
                        if (pjCtrl != null)
                        {
                            var pjSetting = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings;
                            // Only projectors whose settings were captured in
                            // BeforeAutoAdjustProjectorSettings are processed. Their Geo and
                            // Masking entries decide which storage slot the prj data is read from.
                            if (pjSetting.ContainsKey(pjId))
                            {
                                // prjパス決定
                                string prjPath = $"{this.baseWorkFolder}\\{cont.ObjId}\\projector_{(h * cont.PjLayoutInfo.PjLayoutNumS + s + 1):D2}.prj";
                                // The free-shape file shares the number with the normal prj, e.g.
                                // projector_03_FS.prj next to projector_03.prj.
                                string prjPathFS = $"{this.baseWorkFolder}\\{cont.ObjId}\\projector_{(h * cont.PjLayoutInfo.PjLayoutNumS + s + 1):D2}_FS.prj";

                                // geo pc1-3設定
                                if (pjSetting[pjId].ContainsKey("Geo"))
                                { 
                                    var dic = pjSetting[pjId]["Geo"];
                                    // Only the exact strings PC1, PC2 and PC3 select a flash slot.
                                    // Any other valueName, or a missing Geo key, leaves
                                    // geoStorageType at RAM.
                                    if (dic.valueName == "PC1")
                                    {
                                        geoStorageType = PjStorageType.PjStorage_PC1;
                                    }
                                    else if (dic.valueName == "PC2")
                                    {
                                        geoStorageType = PjStorageType.PjStorage_PC2;
                                    }
                                    else if (dic.valueName == "PC3")
                                    {
                                        geoStorageType = PjStorageType.PjStorage_PC3;
                                    }
                                }
                                // mask pc1-3設定
                                if (pjSetting[pjId].ContainsKey("Masking"))
                                {
                                    var dic = pjSetting[pjId]["Masking"];
                                    // Masking uses a different spelling from Geo, ON(PC-1) to
                                    // ON(PC-3). Any other value keeps the mask on RAM.
                                    if (dic.valueName == "ON(PC-1)")
                                    {
                                        maskStorageType = PjStorageType.PjStorage_PC1;
                                    }
                                    else if (dic.valueName == "ON(PC-2)")
                                    {
                                        maskStorageType = PjStorageType.PjStorage_PC2;
                                    }
                                    else if (dic.valueName == "ON(PC-3)")
                                    {
                                        maskStorageType = PjStorageType.PjStorage_PC3;
                                    }
                                }
                                // GEO LINK ON 
                                pjCtrl.SetBlackLevelGeoLink(true);

                                // FreeShapeSaveIn above zero means a free-shape _FS prj is
                                // produced next to the normal one; zero or a negative value
                                // produces only the normal file.
                                if (cont.FreeShapeSaveIn > 0)
                                {

                                    // With FreeShapeKeepGeo, both files are read from the
                                    // configured slots, so the free-shape file carries the stored
                                    // geometry and mask.
                                    if (cont.FreeShapeKeepGeo)
                                    {
                                        pjCtrl.DownloadPrjFile(geoStorageType, maskStorageType, prjPath);
                                        pjCtrl.DownloadPrjFileForFreeShape(geoStorageType, maskStorageType, prjPathFS);
                                    }
                                    else
                                    {
                                        // フリー形状を使うけれど、幾何補正は初期値（規則サイズ格子点）を使う
                                        // set flash storage type OFF
                                        pjCtrl.DownloadPrjFile(PjStorageType.PjStorage_RAM, PjStorageType.PjStorage_RAM, prjPath);
                                        // The copy runs only if the download left a file at
                                        // prjPath. Overwrite is true, so an _FS file from an
                                        // earlier run is replaced instead of File.Copy throwing
                                        // IOException.
                                        if (File.Exists(prjPath))
                                        {
                                            File.Copy(prjPath, prjPathFS, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // フリー形状を使わない
                                    pjCtrl.DownloadPrjFile(geoStorageType, maskStorageType, prjPath);
                                }

                                // A projector id that appears at more than one layout position
                                // keeps only the geo storage of its last position.
                                if (pjGeoStorageType.ContainsKey(pjId))
                                {
                                    pjGeoStorageType[pjId] = (int)geoStorageType;
                                }
                                else
                                {
                                    pjGeoStorageType.Add(pjId, (int)geoStorageType);

                                }

                            }
                        }
                    }
                }

                // In free-shape mode, the WarpDataFS history is cleared and rebuilt with one new
                // entry, and the storage slots are written into that entry [0].
                if (cont.FreeShapeSaveIn > 0)
                {
                    ClearAutoAdjustHistory(cont, AdjustDataTypes.WarpDataFS);
                    SaveAutoAdjustHistory(cont, camLayoutInfo.GeoFSHistory, AdjustDataTypes.WarpDataFS, AdjustResultTypes.AutoAdjustOK);
                    camLayoutInfo.GeoFSHistory[0].PjMaskStorageType = (int)maskStorageType;
                    camLayoutInfo.GeoFSHistory[0].PjGeoStorageType = pjGeoStorageType;

                }
                else
                {
                    // With no geo history, a fresh entry is saved. With an existing history, entry
                    // 0 is treated as the original and is refreshed only while
                    // IsGeoOriginalHistoryNeedUpdate is set.
                    if (camLayoutInfo.GeoHistory.Count() == 0)
                    {
                        // ここに入ることあるのか(初回なら必ずOriginalが記録できているから)
                        SaveAutoAdjustHistory(cont, camLayoutInfo.GeoHistory, AdjustDataTypes.WarpData, AdjustResultTypes.AutoAdjustOK);
                    }
                    else if (camLayoutInfo.GeoHistory[0].IsGeoOriginalHistoryNeedUpdate)
                    {
                        // grid再検出したので、立場履歴に保存しなおす
                        // 作成時間を保持しなければならない
                        var tmpHistory = new List<AutoAdjustHistory>();
                        // Saving into a throwaway list produces a new record without adding it to
                        // GeoHistory. Only its UpdateTime is copied onto the existing first entry,
                        // so the rest of that entry is kept.
                        SaveAutoAdjustHistory(cont, tmpHistory, AdjustDataTypes.WarpData, AdjustResultTypes.AutoAdjustOK);
                        camLayoutInfo.GeoHistory[0].UpdateTime = tmpHistory.ElementAt(0).UpdateTime;

                        // Clearing the flag stops the next re-detection call from refreshing the
                        // original entry's time again until something sets it anew.
                        camLayoutInfo.GeoHistory[0].IsGeoOriginalHistoryNeedUpdate = false;
                    }

                    // The dictionary is assigned by reference, so the history entry holds the same
                    // instance built during this call.
                    camLayoutInfo.GeoHistory[0].PjMaskStorageType = (int)maskStorageType;
                    camLayoutInfo.GeoHistory[0].PjGeoStorageType = pjGeoStorageType;
                }
            }
            else
            {
                // Without a re-detection, only free-shape content does any work. The prj files are
                // downloaded again with the same slot rules, but no history entry is created or
                // changed.
                if (cont.FreeShapeSaveIn > 0)
                {
                    // 作業フォルダ
                    string contentWorkFolder = $"{this.baseWorkFolder}\\{cont.ObjId}";

                    PjStorageType maskStorageType = PjStorageType.PjStorage_RAM;
                    PjStorageType geoStorageType = PjStorageType.PjStorage_RAM;
                    var pjGeoStorageType = new Dictionary<string, int>();

                    // PJ数ループ
                    for (int h = 0; h < cont.PjLayoutInfo.PjLayoutList.Count; h++)
                    {
                        // The walk and file numbering are the same as in the re-detection branch:
                        // h * PjLayoutNumS + s + 1.
                        for (int s = 0; s < cont.PjLayoutInfo.PjLayoutList[h].DevicseID.Count; s++)
                        {
                            // 情報取得
                            maskStorageType = PjStorageType.PjStorage_RAM;
                            geoStorageType = PjStorageType.PjStorage_RAM;
                            string pjId = cont.PjLayoutInfo.PjLayoutList[h].DevicseID[s];
                            ProjectorController pjCtrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);

                            // コントローラ接続済み？
                            if (pjCtrl != null)
                            {
                                var pjSetting = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings;
                                if (pjSetting.ContainsKey(pjId))
                                {
                                    // prjパス決定
                                    string prjPath = $"{this.baseWorkFolder}\\{cont.ObjId}\\projector_{(h * cont.PjLayoutInfo.PjLayoutNumS + s + 1):D2}.prj";
                                    string prjPathFS = $"{this.baseWorkFolder}\\{cont.ObjId}\\projector_{(h * cont.PjLayoutInfo.PjLayoutNumS + s + 1):D2}_FS.prj";

                                    // geo pc1-3設定
                                    if (pjSetting[pjId].ContainsKey("Geo"))
                                    {
                                        var dic = pjSetting[pjId]["Geo"];
                                        if (dic.valueName == "PC1")
                                        {
                                            geoStorageType = PjStorageType.PjStorage_PC1;
                                        }
                                        else if (dic.valueName == "PC2")
                                        {
                                            geoStorageType = PjStorageType.PjStorage_PC2;
                                        }
                                        else if (dic.valueName == "PC3")
                                        {
                                            geoStorageType = PjStorageType.PjStorage_PC3;
                                        }
                                    }
                                    // mask pc1-3設定
                                    if (pjSetting[pjId].ContainsKey("Masking"))
                                    {
                                        var dic = pjSetting[pjId]["Masking"];
                                        if (dic.valueName == "ON(PC-1)")
                                        {
                                            maskStorageType = PjStorageType.PjStorage_PC1;
                                        }
                                        else if (dic.valueName == "ON(PC-2)")
                                        {
                                            maskStorageType = PjStorageType.PjStorage_PC2;
                                        }
                                        else if (dic.valueName == "ON(PC-3)")
                                        {
                                            maskStorageType = PjStorageType.PjStorage_PC3;
                                        }
                                    }
                                    // GEO LINK ON 
                                    pjCtrl.SetBlackLevelGeoLink(true);

                                    // The choice matches the free-shape part of the re-detection
                                    // path: stored slots for both files when FreeShapeKeepGeo is
                                    // set, otherwise RAM data copied under the _FS name.
                                    if (cont.FreeShapeKeepGeo)
                                    {
                                        pjCtrl.DownloadPrjFile(geoStorageType, maskStorageType, prjPath);
                                        pjCtrl.DownloadPrjFileForFreeShape(geoStorageType, maskStorageType, prjPathFS);
                                    }
                                    else
                                    {
                                        // フリー形状を使うけれど、幾何補正は初期値（規則サイズ格子点）を使う
                                        // set flash storage type OFF
                                        pjCtrl.DownloadPrjFile(PjStorageType.PjStorage_RAM, PjStorageType.PjStorage_RAM, prjPath);
                                        // 別名保存
                                        if (File.Exists(prjPath))
                                        {
                                            File.Copy(prjPath, prjPathFS, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return nRet;
        }

        // PJの色合わせ用データ取得
        public List<IIAColorData> GetColorDataAndExport(string contentId, string saveDir)
        {
            // The layout must have PjLayoutNumH × PjLayoutNumV entries in PjLayoutList, each with
            // PjLayoutNumS device ids; fewer make the indexing below throw
            // ArgumentOutOfRangeException.
            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            string exportDir = saveDir;
            // CreateDirectory does nothing when the folder already exists, so repeated exports
            // reuse it and overwrite same-numbered files.
            Directory.CreateDirectory(exportDir);

            int cramPerHeight = cont.PjLayoutInfo.PjLayoutNumS;
            int cramPerVirtical = cont.PjLayoutInfo.PjLayoutNumV;
            int cramPerHorizon = cont.PjLayoutInfo.PjLayoutNumH;

            // ここに色合わせ用データ格納
            var colorDataArray = new List<IIAColorData>();

            // PJ数ループ
            for (int i = 0; i < cramPerHorizon * cramPerVirtical; i++)
            {
                // The flat index i * PjLayoutNumS + j numbers projectors from zero and is passed
                // to GetColorData, and the file number is one more. For example, PjLayoutNumS = 3,
                // i = 2 and j = 1 give index 7 and color_08.prj.
                for (int j = 0; j < cramPerHeight; j++)
                {
                    // 情報取得
                    string pjId = cont.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    ProjectorController pjCtrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);

                    // コントローラ接続済み？
                    if (pjCtrl != null)
                    {
                        // The instance created here is replaced by GetColorData's return value. A
                        // null result skips the projector, so the returned list can be shorter
                        // than the layout and its positions need not match layout indexes.
                        var colorData = new IIAColorData();
                        // 色合わせデータ取得
                        colorData = pjCtrl.GetColorData(i * cramPerHeight + j, "color_" + ((i * cramPerHeight + j + 1).ToString("00")) + ".prj");
                        
                        if (colorData != null)
                        {
                            // SerializeColorData fills bStream and reports the bytes used in
                            // pakSize. The buffer is 50000 bytes, and a pakSize above that would
                            // make the MemoryStream constructor throw ArgumentException.
                            uint nReqBufferSize = 50000;
                            byte[] bStream = new byte[nReqBufferSize];
                            uint pakSize = 0;
                            pjCtrl.SerializeColorData(colorData.IRmiaGeoColorInfo, ref bStream, nReqBufferSize, ref pakSize);

                            int nStreamSize = (int)pakSize;
                            byte[] bitArray = new byte[nStreamSize];

                            string outPath = Path.Combine(exportDir, "color_" + ((i * cramPerHeight + j + 1).ToString("00")) + ".prj");
                            // The old file is deleted first because FileMode.OpenOrCreate does not
                            // truncate. Writing a shorter stream over a longer existing file would
                            // otherwise leave its old tail bytes in place.
                            if (File.Exists(outPath))
                            {
                                File.Delete(outPath);
                            }

                            // The MemoryStream covers only the first pakSize bytes of the buffer,
                            // so the unused rest of the 50000 bytes is not written out.
                            using (MemoryStream memory = new MemoryStream(bStream, 0, nStreamSize))
                            {
                                using (FileStream file = new FileStream(outPath, FileMode.OpenOrCreate, FileAccess.Write))
                                {
                                    memory.Position = 0;
                                    memory.CopyTo(file);
                                }
                            }
                            // The controller's object is added, not the file bytes, so the caller
                            // gets the in-memory data while the prj copy sits in saveDir.
                            colorDataArray.Add(colorData);
                        }
                    }
                }
            }
            return colorDataArray;
        }

        // PJの色合わせ用データ取得とRmiaGeoColorMatchingTagへの格納
        public List<RmiaGeoColorMatchingTag> GetColorDataAndExportForFmp(string contentId, string saveDir)
        {
            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;
            string exportDir = saveDir;
            Directory.CreateDirectory(exportDir);

            int cramPerHeight = cont.PjLayoutInfo.PjLayoutNumS;
            int cramPerVirtical = cont.PjLayoutInfo.PjLayoutNumV;
            int cramPerHorizon = cont.PjLayoutInfo.PjLayoutNumH;

            // ここに色合わせ用データ格納
            var colorDataArray = new List<RmiaGeoColorMatchingTag>();

            // PJ数ループ
            for (int i = 0; i < cramPerHorizon * cramPerVirtical; i++)
            {
                for (int j = 0; j < cramPerHeight; j++)
                {
                    // 情報取得
                    string pjId = cont.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    // FMP outputs are addressed by the controller that owns the output plus
                    // projNo, the output index that DownloadData takes.
                    FmpController pjCtrl = BaseController.GetFmpControllerByOutput(pjId);
                    int projNo = BaseController.GetFmpOutputIndex(pjId);

                    // コントローラ接続済み？
                    if (pjCtrl != null)
                    {
                        var colorData = new IIAFmpCgiContent();
                        // 色合わせデータ取得
                        colorData = pjCtrl.DownloadData(projNo, (int)FmpCgiDataTypes.ColorMatching);
        

                        // Only the first entry of FmpCgiDataList is used. A null content or an
                        // empty list skips the position, so the result can be shorter than the
                        // layout.
                        if (colorData != null && colorData.FmpCgiDataList.Count() > 0)
                        {
                            string outPath;
                            // The downloaded bytes are decoded as an image and saved again as PNG.
                            // The Bitmap is disposed before the MemoryStream because GDI+ needs
                            // the source stream open for the bitmap's whole life.
                            using (MemoryStream memory = new MemoryStream(colorData.FmpCgiDataList[0].Data))
                            { 
                                using (var bmp = new Bitmap(memory))
                                {
                              
                                    outPath = Path.Combine(exportDir, "color_" + ((i * cramPerHeight + j + 1).ToString("00")) + ".png");

                                    if (File.Exists(outPath))
                                    {
                                        File.Delete(outPath);
                                    }

                                    bmp.Save(outPath, ImageFormat.Png);
                                }
                            }

                            // The 24-byte buffer holds 3 leading bytes followed by seven colours
                            // of 3 bytes each, the same layout that SetColorDataForFmp writes.
                            uint nReqBufferSize = 4 * 2 * 3;
                            uint pakSize = 0;
                            byte[] readPngItem = new byte[nReqBufferSize];
                            int j_i = 0;

                            // ColorMatching_GetPngData reads back the PNG just saved, so the Save
                            // above must have run first. pakSize is filled, but the values below
                            // are taken from fixed offsets.
                            pjCtrl.ColorMatching_GetPngData(outPath, readPngItem, nReqBufferSize, ref pakSize);

                            RmiaGeoColorMatchingTag rmiaGeoColorMatchingTag = new RmiaGeoColorMatchingTag();
                            // Reading starts at offset 3, past the leading bytes, and each colour
                            // is read in B, G, R order. Red_B comes from byte 3, Green_B from byte
                            // 6 and White_R from byte 23, the last byte. The order Red, Green,
                            // Yellow, Blue, Magenta, Cyan, White must match the writer.
                            j_i += 3;
                            rmiaGeoColorMatchingTag.Red_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Red_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Red_R = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Green_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Green_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Green_R = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Yellow_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Yellow_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Yellow_R = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Blue_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Blue_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Blue_R = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Magenta_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Magenta_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Magenta_R = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Cyan_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Cyan_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.Cyan_R = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.White_B = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.White_G = readPngItem[j_i++];
                            rmiaGeoColorMatchingTag.White_R = readPngItem[j_i++];

                            colorDataArray.Add(rmiaGeoColorMatchingTag);
                        }
                    }
                }
            }
            return colorDataArray;
        }

        // PJの色合わせ用データ格納
        public void SetColorData(string contentId, AutoColorMatching colorMatching)
        {
            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            // ColorInfoList is indexed by the flat layout position i * PjLayoutNumS + j. It must
            // hold an entry for every position, connected or not, in the same order as this walk.
            int cramPerHeight = cont.PjLayoutInfo.PjLayoutNumS;
            int cramPerHorizon = cont.PjLayoutInfo.PjLayoutNumH;
            int cramPerVirtical = cont.PjLayoutInfo.PjLayoutNumV;

            // PJ数ループ
            for (int i = 0; i < cramPerHorizon * cramPerVirtical; i++)
            {
                for (int j = 0; j < cramPerHeight; j++)
                {
                    // 情報取得
                    string pjId = cont.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    ProjectorController pjCtrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);

                    // コントローラ接続済み？
                    if (pjCtrl != null)
                    {
                        // 明るさ設定
                        pjCtrl.SetLightOutput(colorMatching.ColorInfoList[i * cramPerHeight + j].PjBrightness);
                        // After the brightness is set, the seven ColorData7 colours are copied
                        // channel by channel into one tag and sent with a single SetColorData
                        // call.
                        RmiaGeoColorMatchingTag colorMatch = new RmiaGeoColorMatchingTag();
                        colorMatch.Red_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.RedR;
                        colorMatch.Red_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.RedG;
                        colorMatch.Red_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.RedB;
                        colorMatch.Green_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.GreenR;
                        colorMatch.Green_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.GreenG;
                        colorMatch.Green_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.GreenB;
                        colorMatch.Blue_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.BlueR;
                        colorMatch.Blue_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.BlueG;
                        colorMatch.Blue_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.BlueB;
                        colorMatch.Cyan_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.CyanR;
                        colorMatch.Cyan_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.CyanG;
                        colorMatch.Cyan_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.CyanB;
                        colorMatch.Magenta_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.MagentaR;
                        colorMatch.Magenta_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.MagentaG;
                        colorMatch.Magenta_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.MagentaB;
                        colorMatch.Yellow_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.YellowR;
                        colorMatch.Yellow_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.YellowG;
                        colorMatch.Yellow_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.YellowB;
                        colorMatch.White_R = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.WhiteR;
                        colorMatch.White_G = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.WhiteG;
                        colorMatch.White_B = colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.WhiteB;

                        pjCtrl.SetColorData(colorMatch);

                        // カラーモード設定
                        if (pjCtrl.GetColorMatchingMode().Value.valueIdx != colorMatching.ColorInfoList[i * cramPerHeight + j].Mode) 
                        {
                            // The colour matching mode is written only when the projector's
                            // current valueIdx differs from the requested Mode, so an unchanged
                            // mode costs just the read.
                            pjCtrl.SetColorMatchingMode(colorMatching.ColorInfoList[i * cramPerHeight + j].Mode);
                        }

                    }
                }
            }
        }

        // PJの色合わせ用データ格納
        public void SetColorDataForFmp(string contentId, AutoColorMatching colorMatching, string saveDir)
        {
            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            string exportDir = saveDir;
            // Each projector's intermediate PNG is written into this folder and is left there
            // after the upload.
            Directory.CreateDirectory(exportDir);
            int cramPerHeight = cont.PjLayoutInfo.PjLayoutNumS;
            int cramPerHorizon = cont.PjLayoutInfo.PjLayoutNumH;
            int cramPerVirtical = cont.PjLayoutInfo.PjLayoutNumV;

            // PJ数ループ
            for (int i = 0; i < cramPerHorizon * cramPerVirtical; i++)
            {
                for (int j = 0; j < cramPerHeight; j++)
                {
                    // 情報取得
                    string pjId = cont.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    FmpController pjCtrl = BaseController.GetFmpControllerByOutput(pjId);
                    int projNo = BaseController.GetFmpOutputIndex(pjId);

                    // コントローラ接続済み？
                    if (pjCtrl != null)
                    {                       
                        // Bytes 0 to 2 are zero, then Red, Green, Yellow, Blue, Magenta, Cyan and
                        // White follow, each in B, G, R order, filling all 24 bytes;
                        // GetColorDataAndExportForFmp reads the same offsets.
                        uint nWriteDataSize = 4 * 2 * 3; // width × (B,G,R)
                        var writeBMPItem = new byte[nWriteDataSize];

                        int j_i = 0;
                        writeBMPItem[j_i++] = 0x00;
                        writeBMPItem[j_i++] = 0x00;
                        writeBMPItem[j_i++] = 0x00;
                        // The (byte) casts keep only the low 8 bits in the default unchecked
                        // context. A channel value of 256 would be written as 0, and 300 as 44.
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.RedB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.RedG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.RedR);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.GreenB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.GreenG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.GreenR);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.YellowB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.YellowG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.YellowR);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.BlueB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.BlueG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.BlueR);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.MagentaB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.MagentaG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.MagentaR);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.CyanB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.CyanG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.CyanR);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.WhiteB);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.WhiteG);
                        writeBMPItem[j_i++] = (byte)(colorMatching.ColorInfoList[i * cramPerHeight + j].ColorData7.WhiteR);

                        string outPath = Path.Combine(exportDir, "color_" + ((i * cramPerHeight + j + 1).ToString("00")) + ".png");

                        // Deleting first means the file opened below can only be the one
                        // ColorMatching_SetPngData just created. If nothing is written,
                        // FileMode.Open throws FileNotFoundException instead of uploading an old
                        // file.
                        if (File.Exists(outPath))
                        {
                            File.Delete(outPath);
                        }

                        // 色合わせ用データ格納
                        pjCtrl.ColorMatching_SetPngData(outPath, writeBMPItem, nWriteDataSize);
                        // The whole PNG file is read into memory and uploaded as a single
                        // ColorMatching entry for output projNo.
                        byte[] cgiByteArray = null;
                        using (FileStream fs = new FileStream(outPath, FileMode.Open, FileAccess.Read))
                        {
                            using (var br = new BinaryReader(fs))
                            {
                                cgiByteArray = br.ReadBytes((int)fs.Length);
                            }
                        }
                        var item = new IIAFmpCgiData();
                        item.DataType = FmpCgiDataTypes.ColorMatching;
                        item.Data = cgiByteArray;
                        var Project_ColorMatch = new IIAFmpCgiContent();
                        Project_ColorMatch.FmpCgiDataList.Add(item);
                        pjCtrl.UploadData(projNo, Project_ColorMatch);


                        // カラーモード設定
                        var colorModeCurrent = pjCtrl.GetColorMatchingMode(projNo);
                        if (colorModeCurrent.Value.valueIdx != colorMatching.ColorInfoList[i * cramPerHeight + j].Mode) {
                            pjCtrl.SetColorMatchingMode(projNo, colorMatching.ColorInfoList[i * cramPerHeight + j].Mode);
                        }
                    }
                }
            }
        }

        // PJの明るさ取得
        public List<int> GetLightOutput(string contentId)
        {
            // A missing projector gets a -1 placeholder, so list positions match the full
            // layout position that SetLightOutput indexes the list by.
            var brightnessList = new List<int>();

            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            int cramPerHeight = cont.PjLayoutInfo.PjLayoutNumS;
            int cramPerHorizon = cont.PjLayoutInfo.PjLayoutNumH;
            int cramPerVirtical = cont.PjLayoutInfo.PjLayoutNumV;

            // PJ数ループ
            for (int i = 0; i < cramPerHorizon * cramPerVirtical; i++)
            {
                // With PjLayoutNumH = 2, PjLayoutNumV = 1 and PjLayoutNumS = 2, the list always
                // has 4 entries, e.g. [40, -1, 55, 60] when the second position has no controller.
                for (int j = 0; j < cramPerHeight; j++)
                {
                    // 情報取得
                    string pjId = cont.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    ProjectorController pjCtrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);

                    // コントローラ接続済み？
                    if (pjCtrl != null)
                    {
                        // 明るさ取得
                        int lightoutput = pjCtrl.GetLightOutput();
                        brightnessList.Add(lightoutput);
                    }
                    else
                    {
                        brightnessList.Add(-1);
                    }
                }
            }
            return brightnessList;
        }

        // PJの明るさ設定
        public void SetLightOutput(string contentId, List<int> brightnessList)
        {
            // brightnessList needs at least PjLayoutNumH × PjLayoutNumV × PjLayoutNumS entries,
            // indexed i * PjLayoutNumS + j as GetLightOutput produces them.
            ContentsOutlineObject cont = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            int cramPerHeight = cont.PjLayoutInfo.PjLayoutNumS;
            int cramPerHorizon = cont.PjLayoutInfo.PjLayoutNumH;
            int cramPerVirtical = cont.PjLayoutInfo.PjLayoutNumV;

            // PJ数ループ
            for (int i = 0; i < cramPerHorizon * cramPerVirtical; i++)
            {
                for (int j = 0; j < cramPerHeight; j++)
                {
                    // 情報取得
                    string pjId = cont.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    // A negative entry, such as a -1 placeholder from GetLightOutput, leaves that
                    // projector untouched. Because && short-circuits, the list is indexed only for
                    // connected projectors, so a short list throws only when the walk reaches a
                    // connected position past its end.
                    ProjectorController pjCtrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);

                    // コントローラ接続済み？
                    if (pjCtrl != null && brightnessList[i * cramPerHeight + j] >= 0)
                    {
                        // 明るさ設定
                        pjCtrl.SetLightOutput(brightnessList[i * cramPerHeight + j]);
                    }
                }
            }
        }
    }
}
