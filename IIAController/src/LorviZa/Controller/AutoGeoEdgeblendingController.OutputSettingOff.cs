/*
 * Switches every output listed in a content's projector layout between states used during
 * automatic geometry and edge-blend adjustment: showing a test pattern, toggling or loading
 * black-level correction, writing reshape filter files, and turning correction features off while
 * remembering their prior values. The per-output methods share one shape: they walk PjLayoutList,
 * look each device ID up in MasterDataManager, and branch on FmpOutput versus a plain projector.
 * They queue one Task.Run per device and block on Task.WaitAll, so devices are driven concurrently
 * but each call returns only when all have finished. The two reshape writers run synchronously and
 * write text files under baseWorkFolder\<content ObjId>. The off-switching methods fill a
 * caller-supplied dictionary keyed by device ID with per-feature prior values, which a caller can
 * later use to restore them.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace LorviZa.Controller
{
    /// <summary>
    /// 自動幾何補正・エッジブレンディングコントローラクラス
    /// </summary>
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// 黒のテストパターンを設定する
        /// </summary>
        /// <param name="contentsOutlineObject">投影が含まれるコンテンツ</param>
        /// <returns></returns>
        public int AllFmpSetBlackTestPattern(ContentsOutlineObject contentsOutlineObject)
        {
            // Passes the fixed pattern name "Black" through unchanged, so the FMP and projector
            // branches of the general method decide how the name is sent.
            return this.AllFmpSetTestPattern(contentsOutlineObject, "Black");
        }
        /// <summary>
        /// Visits every device ID of every layout entry, including stacked devices beyond index 0.
        /// Master objects that are neither FmpOutput nor ProjectorObject get no task and are
        /// silently skipped. The returned value is 0 on every path; a device failure instead
        /// surfaces from Task.WaitAll.
        /// </summary>
        public int AllFmpSetTestPattern(ContentsOutlineObject contentsOutlineObject, string testPtnName)
        {
            int ret = 0;

            // Holds one task per device so all outputs switch pattern in parallel rather than one
            // after another.
            var tasks = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    // Declared inside the loop body so each lambda captures its own ID. The loop
                    // counters i and j would have moved on by the time the queued tasks run.
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                    if (obj is FmpOutput)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            // Resolves the controller and its output index inside the task, so any
                            // slow lookup runs in parallel with the other devices.
                            var fmpController = GetFmpControllerByOutput(pjObjId);
                            int outputIdx = GetFmpOutputIndex(pjObjId);
                            fmpController.SetTestPattern(testPtnName, outputIdx, false);
                        }));
                    }
                    else if (obj is ProjectorObject)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            // The controller is fetched by device ID from the project-wide
                            // registry and cast, so the registry must hold a ProjectorController
                            // for this ID.
                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                            controller.SetTestPatternByName(testPtnName);
                        }));
                    }
                }
            }
            // Blocks the caller until every device has handled the command. Any exception thrown
            // in a task is rethrown here wrapped in an AggregateException, after all tasks have
            // ended.
            Task.WaitAll(tasks.ToArray());
            return ret;
        }

        /// <summary>
        /// 黒レベル補正の有効
        /// </summary>
        /// <param name="contentsOutlineObject"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public int AllFmpEnableBlackCorrect(ContentsOutlineObject contentsOutlineObject, bool enable)
        {
            int ret = 0;

            var tasks = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                if (obj is FmpOutput)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = GetFmpControllerByOutput(pjObjId);
                        int outputIdx = GetFmpOutputIndex(pjObjId);
                        IIAPjCmdValueSet blackValueSet = new IIAPjCmdValueSet();
                        // Maps the flag onto the EDGE BLENDING-MODE value index: true sends 1 and
                        // false sends 0. This is the same command the off-switching methods record
                        // under "Black".
                        if (enable)
                        {
                            blackValueSet.valueIdx = 1;
                        }
                        else
                        {
                            blackValueSet.valueIdx = 0;
                        }
                        fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIdx, blackValueSet);
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());
            return ret;
        }

        /// <summary>
        /// 黒補正処理後の結果を適用する
        /// </summary>
        /// <param name="contentsOutlineObject"></param>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        private int AllFmpApplyBlackCorrectResult(ContentsOutlineObject contentsOutlineObject, string folderPath)
        {
            int ret = 0;

            var tasks = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                // Copies the loop index so the lambda sees this entry's number. File names use it
                // one-based and zero-padded: entry 0 reads projector_black_01.png, and entry 11
                // reads projector_black_12.png.
                int pngIndex = i;
                if (baseObject is FmpOutput)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = GetFmpControllerByOutput(pjObjId);
                        int outputIdx = GetFmpOutputIndex(pjObjId);
                        string bmpPath = folderPath + "\\projector_black_" + (pngIndex + 1).ToString("00") + ".png";
                        // When the PNG for an entry is absent, nothing is done for that output,
                        // and its JSON is not read either.
                        if (File.Exists(bmpPath))
                        {
                            FmpOutput fmpOutput = baseObject as FmpOutput;
                            if (fmpOutput.FmpAdjustInfoList.Count > 0)
                            {
                                // Replaces the existing black-level history with an empty one
                                // before the new result is recorded.
                                fmpOutput.FmpAdjustInfoList[0].BlHistory = new AdjustHistory();
                            }

                            // ローカルにも適用
                            var savPath = ProjectManager.GetInstance().GetFmpspaceById(fmpOutput.ObjId) + "\\manual_BlackLevel.png";
                            File.Copy(bmpPath, savPath, true);
                            savPath = ProjectManager.GetInstance().GetFmpspaceById(fmpOutput.ObjId) + "\\manual_BlackLevel_old.png";
                            File.Copy(bmpPath, savPath, true);

                            IIAFmpCgiContent content = new IIAFmpCgiContent();
                            IIAFmpCgiData data = new IIAFmpCgiData();
                            data.DataType = FmpCgiDataTypes.BlackLevelPng;
                            // The whole PNG is read into memory and sent as a single BlackLevelPng
                            // item in one upload to this output index.
                            data.Data = File.ReadAllBytes(bmpPath);
                            content.FmpCgiDataList.Add(data);
                            fmpController.UploadData(outputIdx, content);

                            // ブラック矩形情報の更新
                            string blackJsonPath = folderPath + "\\black_polygon_" + (pngIndex + 1).ToString("00") + ".json";
                            if (File.Exists(blackJsonPath))
                            {
                                AutoBlackPolygon[] polygons = AutoBlackResultUtils.LoadFromJsonData(System.IO.File.ReadAllText(blackJsonPath));
                                if (polygons != null && polygons.Length > 0)
                                {
                                    // Guarantees that entry 0 of the adjust list exists before its
                                    // history is written below.
                                    if (fmpOutput.FmpAdjustInfoList.Count <= 0)
                                    {
                                        FmpAdjustInformation fmpAdjInfo = new FmpAdjustInformation();
                                        fmpOutput.FmpAdjustInfoList.Add(fmpAdjInfo);
                                    }
                                    // Clearing first leaves the history with exactly one
                                    // BlackLevelAdjustData, which holds all polygons from this
                                    // run.
                                    fmpOutput.FmpAdjustInfoList[0].BlHistory.AdjustDataList.Clear();
                                    BlackLevelAdjustData blackLevelAdjust = new BlackLevelAdjustData
                                    {
                                        AdjustDataType = AdjustDataTypes.BlackLevelData
                                    };
                                    blackLevelAdjust.BlSetting.Isload = true;
                                    fmpOutput.FmpAdjustInfoList[0].BlHistory.AdjustDataList.Add(blackLevelAdjust);

                                    // Each JSON polygon becomes one BlackLevelLocation. Zindex and
                                    // CountIndex are one-based in file order, so the third polygon
                                    // gets 3 for both, and each receives a fresh GUID.
                                    for (int j = 0; polygons != null && j < polygons.Length; j++)
                                    {
                                        var tmp = polygons[j];
                                        BlackLevelLocation blackPolygonInfo = new BlackLevelLocation()
                                        {
                                            IsChecked = true,
                                            Zindex = j + 1,
                                            CountIndex = j + 1,
                                            Guid = Guid.NewGuid().ToString()
                                        };
                                        // Each polygon_point entry is read as four [x, y] pairs.
                                        // Pair 0 becomes a vertex in PointCollection, and pairs 1
                                        // and 2 become two control points in
                                        // ContrlPointCollection, so the control list grows twice
                                        // as fast as the vertex list.
                                        for (int k = 0; k < tmp.polygon_point.Count; k++)
                                        {
                                            var point = tmp.polygon_point[k];
                                            IIAPoint iIAPoint = new IIAPoint();
                                            double p_x = point[0][0];
                                            double p_y = point[0][1];
                                            double p1_x = point[1][0];
                                            double p1_y = point[1][1];
                                            double p2_x = point[2][0];
                                            double p2_y = point[2][1];
                                            double p3_x = point[3][0];
                                            double p3_y = point[3][1];
                                            // The first vertex fixes Left and Top, and every point
                                            // is stored relative to it. For example, a first
                                            // vertex (100, 50) gives Left 100, Top 50 and stored
                                            // vertex (0, 0); a later vertex (130, 80) is stored as
                                            // (30, 30), and a control point (110, 60) as (10, 10).
                                            if (k == 0)
                                            {
                                                blackPolygonInfo.Left = p_x;
                                                blackPolygonInfo.Top = p_y;
                                            }
                                            iIAPoint.X = p_x - blackPolygonInfo.Left;
                                            iIAPoint.Y = p_y - blackPolygonInfo.Top;
                                            blackPolygonInfo.PointCollection.Add(iIAPoint);
                                            iIAPoint = new IIAPoint();
                                            iIAPoint.X = p1_x - blackPolygonInfo.Left;
                                            iIAPoint.Y = p1_y - blackPolygonInfo.Top;
                                            blackPolygonInfo.ContrlPointCollection.Add(iIAPoint);
                                            iIAPoint = new IIAPoint();
                                            iIAPoint.X = p2_x - blackPolygonInfo.Left;
                                            iIAPoint.Y = p2_y - blackPolygonInfo.Top;
                                            blackPolygonInfo.ContrlPointCollection.Add(iIAPoint);
                                        }
                                        // The first three polygon_value entries are taken as the
                                        // polygon's red, green and blue fill levels.
                                        blackPolygonInfo.SolidPolygonRed = tmp.polygon_value[0];
                                        blackPolygonInfo.SolidPolygonGreen = tmp.polygon_value[1];
                                        blackPolygonInfo.SolidPolygonBlue = tmp.polygon_value[2];
                                        blackLevelAdjust.PolygonDataList.Add(blackPolygonInfo);
                                    }
                                }
                            }
                        }
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());
            return ret;
        }

        /// <summary>
        /// 投影リシェイプを作成します。
        /// </summary>
        /// <param name="contentsOutlineObject"></param>
        /// <returns></returns>
        private int PJOutputReshapeFile(ContentsOutlineObject contentsOutlineObject, int cameraIndex)
        {
            int ret = 0;
            var camIndex = cameraIndex;
            for (int j = 0; j < contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjIdList.Count; j++)
            {
                // Locates the camera's j-th projector among the layout entries. This position, not
                // j, numbers the output files.
                var pjLayoutIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjIdList[j]);
                for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutNumS; i++)
                {
                    var reshapeStrBuilder = new StringBuilder();
                    // The file index flattens layout position and stack slot. For example, camera
                    // index 0, layout index 2, PjLayoutNumS 3 and slot 1 give
                    // NPD_Param1_7_reshape.dat.
                    var reshapePath = baseWorkFolder + "\\" + contentsOutlineObject.ObjId + $"\\NPD_Param{camIndex + 1}_{pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + i}_reshape.dat";
                    // Any earlier file is removed first, so a slot whose filter is off or missing
                    // ends with no file rather than a leftover one.
                    if (File.Exists(reshapePath))
                    {
                        File.Delete(reshapePath);
                    }
                    // Fetches the layout entry by matching its ObjId. Its DevicseID list is
                    // indexed by slot i, so it needs at least PjLayoutNumS IDs.
                    var data = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault((item) => { return item.ObjId.Equals(contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].ObjId); });
                    // Finds this camera's filter settings for the device in slot i. A file is
                    // written only when such settings exist and are enabled.
                    var cam = contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjectFilterList.FirstOrDefault((item) => { return item.PjObjId.Equals(data.DevicseID[i]); });
                    if (cam != null && cam.FilterEnable)
                    {
                        // ヘッダー部を追加
                        reshapeStrBuilder.AppendLine("-1, -1, -1, -1, -1, -1, -1, -1");
                        var list = contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjectFilterList.FirstOrDefault((item) => { return item.PjObjId.Equals(data.DevicseID[i]); }).FilterList;
                        foreach (var polygon in list)
                        {
                            // Each filter polygon is written as "0, 4" and its four corners, with
                            // coordinates cast to int, which truncates toward zero: 12.7 becomes
                            // 12 and -3.4 becomes -3.
                            reshapeStrBuilder.AppendLine($"0, 4, {(int)polygon.iIAPoints[0].X}, {(int)polygon.iIAPoints[0].Y}, " +
                                                         $"{(int)polygon.iIAPoints[1].X}, {(int)polygon.iIAPoints[1].Y}, " +
                                                         $"{(int)polygon.iIAPoints[2].X}, {(int)polygon.iIAPoints[2].Y}, " +
                                                         $"{(int)polygon.iIAPoints[3].X}, {(int)polygon.iIAPoints[3].Y}");
                        }
                        // ret is never changed from 0 here, so the file is always written once the
                        // filter is enabled.
                        if (ret == 0)
                        {
                            File.WriteAllText(reshapePath, reshapeStrBuilder.ToString());
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// リシェイプファイルを作成する
        /// </summary>
        /// <param name="contentsOutlineObject">コンテンツオブジェクト</param>
        /// <returns></returns>
        private int OutputReshapeFile(ContentsOutlineObject contentsOutlineObject)
        {
            int ret = 0;
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                PjLayout pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i];
                var reshapeStrBuilder = new StringBuilder();
                var reshapePath = baseWorkFolder + "\\" + contentsOutlineObject.ObjId + $"\\NPD_Param1_{i}_reshape.dat";
                // Deleting first means an entry with its filter disabled has no reshape file
                // afterwards.
                if (File.Exists(reshapePath))
                {
                    File.Delete(reshapePath);
                }
                if (pjLayout.FilterEnable)
                {
                    // ヘッダー部を追加
                    reshapeStrBuilder.AppendLine("-1, -1, -1, -1, -1, -1, -1, -1");
                    // Same line format as the camera-based writer: a "0, 4" prefix, then four
                    // corners truncated to int.
                    foreach (var polygon in pjLayout.FilterList)
                    {
                        reshapeStrBuilder.AppendLine($"0, 4, {(int)polygon.iIAPoints[0].X}, {(int)polygon.iIAPoints[0].Y}, " +
                                                     $"{(int)polygon.iIAPoints[1].X}, {(int)polygon.iIAPoints[1].Y}, " +
                                                     $"{(int)polygon.iIAPoints[2].X}, {(int)polygon.iIAPoints[2].Y}, " +
                                                     $"{(int)polygon.iIAPoints[3].X}, {(int)polygon.iIAPoints[3].Y}");
                    }
                    if (ret == 0)
                    {
                        File.WriteAllText(reshapePath, reshapeStrBuilder.ToString());
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// For the first device of each layout entry, reads geometry, edge blending, black level,
        /// custom masking and color matching, records each readable value, and then turns that
        /// feature off. Anything that is not an FmpOutput is driven as a projector.
        /// </summary>
        public int SetAllFmpOutputSettingOff(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int ret = 0;

            var tasks = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                // The per-device dictionary is created and added to oldSettings on the calling
                // thread, and then filled only by that device's task. Adding the same device ID
                // twice makes Dictionary.Add throw an ArgumentException before any task for it
                // starts.
                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                if (oldSettings != null)
                {
                    oldSettings.Add(pjObjId, settings);
                }
                if (obj is FmpOutput)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        var fmpController = GetFmpControllerByOutput(pjObjId);
                        int outputIdx = GetFmpOutputIndex(pjObjId);
                        // A feature whose value cannot be read is neither recorded nor changed, so
                        // its key is absent from that device's dictionary.
                        IIAPjCmdValueSet? valueSet = fmpController.GetGeometoryMode(outputIdx);
                        IIAPjCmdValueSet offValueSet = new IIAPjCmdValueSet();
                        if (valueSet.HasValue)
                        {
                            settings.Add("Geo", valueSet.Value);
                            // Off values copy the read geometry value set and then override
                            // valueIdx. Geometry is sent with index 1, while the later features
                            // are sent with index 0.
                            offValueSet = valueSet.Value;
                            offValueSet.valueIdx = 1;
                            fmpController.SetGeometoryMode(outputIdx, offValueSet);
                        }
                        // offValueSet is reused, so the edge-blend, black, masking and color
                        // commands carry the geometry value set's other fields, or default ones if
                        // geometry was unreadable, with only valueIdx set to 0.
                        valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIdx);
                        if (valueSet.HasValue)
                        {
                            settings.Add("EB", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIdx, offValueSet);
                        }
                        valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIdx);
                        if (valueSet.HasValue)
                        {
                            settings.Add("Black", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIdx, offValueSet);
                        }
                        valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIdx);
                        if (valueSet.HasValue)
                        {
                            settings.Add("Masking", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIdx, offValueSet);
                        }
                        valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIdx);
                        if (valueSet.HasValue)
                        {
                            settings.Add("Color", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIdx, offValueSet);
                        }
                    }));
                }
                else
                {
                    tasks.Add(Task.Run(() =>
                    {
                        // The projector branch issues the same sequence without an output index,
                        // because each projector controller addresses a single device.
                        var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        IIAPjCmdValueSet? valueSet = controller.GetGeometoryMode();
                        IIAPjCmdValueSet offValueSet = new IIAPjCmdValueSet();
                        if (valueSet.HasValue)
                        {
                            settings.Add("Geo", valueSet.Value);
                            offValueSet = valueSet.Value;
                            offValueSet.valueIdx = 1;
                            controller.SetGeometoryMode(offValueSet);
                        }
                        valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                        if (valueSet.HasValue)
                        {
                            settings.Add("EB", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", offValueSet);
                        }
                        valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");
                        if (valueSet.HasValue)
                        {
                            settings.Add("Black", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", offValueSet);
                        }
                        valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");
                        if (valueSet.HasValue)
                        {
                            settings.Add("Masking", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", offValueSet);
                        }
                        valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
                        if (valueSet.HasValue)
                        {
                            settings.Add("Color", valueSet.Value);
                            offValueSet.valueIdx = 0;
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", offValueSet);
                        }
                    }));
                }
            }
            Task.WaitAll(tasks.ToArray());
            return ret;
        }

        /// <summary>
        /// Broader variant of the off switch. isStack chooses between all stacked device IDs of
        /// each entry and only the first. Empty IDs are skipped, and projectors also have color
        /// temperature reset to the entry named DEFAULT. isFromAutoAdjust changes only what is
        /// recorded for edge blending.
        /// </summary>
        public int SetAllOutputSettingOff(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings,bool isStack = true,bool isFromAutoAdjust=false)
        {
            int ret = 0;

            var tasks = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                // With isStack false, num is forced to 1, so only DevicseID[0] of each entry is
                // visited.
                int num = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count();
                if (!isStack)
                {
                    num = 1;
                }
                for (int j = 0; j < num; j++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    // Null or empty slots are skipped before any lookup, so they get neither a
                    // dictionary nor a task.
                    if (!string.IsNullOrEmpty(pjObjId))
                    {
                        BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                        Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                        if (oldSettings != null)
                        {
                            oldSettings.Add(pjObjId, settings);
                        }
                        if (obj is FmpOutput)
                        {
                            tasks.Add(Task.Run(() =>
                            {
                                var fmpController = GetFmpControllerByOutput(pjObjId);
                                int outputIdx = GetFmpOutputIndex(pjObjId);
                                // The FMP branch matches SetAllFmpOutputSettingOff exactly:
                                // geometry is sent with index 1, and the other features with index
                                // 0.
                                IIAPjCmdValueSet? valueSet = fmpController.GetGeometoryMode(outputIdx);
                                IIAPjCmdValueSet offValueSet = new IIAPjCmdValueSet();
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Geo", valueSet.Value);
                                    offValueSet = valueSet.Value;
                                    offValueSet.valueIdx = 1;
                                    fmpController.SetGeometoryMode(outputIdx, offValueSet);
                                }
                                valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIdx);
                                if (valueSet.HasValue)
                                {
                                    settings.Add("EB", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIdx, offValueSet);
                                }
                                valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIdx);
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Black", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIdx, offValueSet);
                                }
                                valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIdx);
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Masking", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIdx, offValueSet);
                                }
                                valueSet = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIdx);
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Color", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIdx, offValueSet);
                                }
                            }));
                        }
                        else
                        {
                            tasks.Add(Task.Run(() =>
                            {
                                var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                                IIAPjCmdValueSet? valueSet = controller.GetGeometoryMode();
                                IIAPjCmdValueSet offValueSet = new IIAPjCmdValueSet();
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Geo", valueSet.Value);
                                    // With FreeShapeKeepGeo set, geometry stays active and
                                    // offValueSet remains default-constructed, but the current
                                    // geometry value is still recorded under "Geo".
                                    if (!contentsOutlineObject.FreeShapeKeepGeo)
                                    {
                                        offValueSet = valueSet.Value;
                                        // Unlike the FMP branch, projector geometry is turned off
                                        // here with index 0.
                                        offValueSet.valueIdx = 0;   // 一旦Offで行う
                                        controller.SetGeometoryMode(offValueSet);
                                    }
                                }
                                valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                                if (valueSet.HasValue)
                                {
                                    // 2つ目からのカスタムメモリへのチェックを確認する。
                                    if (isFromAutoAdjust&&contentsOutlineObject.FreeShapeSaveIn == 0 && valueSet.Value.valueIdx > 2)
                                    {
                                        IIAPjCmdValueSet offValueSet2 = new IIAPjCmdValueSet();
                                        offValueSet2.valueIdx = 1;
                                        settings.Add("EB", offValueSet2);
                                    }
                                    else
                                    {
                                        settings.Add("EB", valueSet.Value);
                                    }
                                    // Edge blending is switched off with index 0 whichever value
                                    // was recorded.
                                    offValueSet.valueIdx = 0;
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", offValueSet);
                                }
                                valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Black", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", offValueSet);
                                }
                                valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Masking", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", offValueSet);
                                }
                                valueSet = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
                                if (valueSet.HasValue)
                                {
                                    settings.Add("Color", valueSet.Value);
                                    offValueSet.valueIdx = 0;
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", offValueSet);
                                }
                                // Both color temperature values are read before any change. The
                                // mode is a nullable value, and the list may be null or empty.
                                var val = controller.GetColorTemperatureMode();
                                var list = controller.GetColorTemperatureList();
                                if (val != null)
                                {
                                    // Only valueIdx of the current mode is kept under
                                    // "ColorTemperature"; the other fields of the recorded set are
                                    // left at their defaults.
                                    IIAPjCmdValueSet old = new IIAPjCmdValueSet();
                                    old.valueIdx = val.Value.valueIdx;
                                    settings.Add("ColorTemperature", old);
                                    if (list != null && list.Count > 0)
                                    {
                                        // Picks the first list entry whose trimmed name equals
                                        // "DEFAULT" (case-sensitive) and sends its index. If there
                                        // is no such entry, the color temperature is left
                                        // unchanged, even though the old value was recorded.
                                        for (int k = 0; k < list.Count; k++)
                                        {
                                            if (list[k].valueName.Trim().Equals("DEFAULT"))
                                            {
                                                offValueSet.valueIdx = list[k].valueIdx;
                                                controller.SetColorTemperature(offValueSet);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }));
                        }
                    }
                }
            }
            // Waits for every device task. Because all dictionaries in oldSettings were added
            // before this point, each one is complete when the method returns normally.
            Task.WaitAll(tasks.ToArray());
            return ret;
        }
    }
}
