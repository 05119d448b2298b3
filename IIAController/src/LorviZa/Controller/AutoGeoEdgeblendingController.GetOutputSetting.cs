/*
 * Saves, changes and restores per-output picture settings for every device in a content layout,
 * where each device ID resolves either to an FMP output or to a projector. GetAllOutputSetting and
 * GetAllFmpOutputSetting read the current settings into a caller-owned dictionary keyed by device
 * ID, whose inner dictionaries use the keys "Geo", "EB", "Black", "Masking" and "Color".
 * SetNXOutputSettingOff records the DYNAMIC CONTRAST NX value under "NX" and writes 0 to it.
 * RestoreAllFmpOutputSetting later writes the saved values back, filtered by a RestoreSettingType
 * mask. Each method starts one Task.Run per device and blocks in Task.WaitAll, so every device
 * call has finished before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorviZa.Model;
using LorviZa.Service;
using System.Windows;
using static LorviZa.Controller.ProjectManager;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Runs three passes over the same layout. The first makes sure oldSettings holds an inner
        /// dictionary for each projector. The second reads and zeroes DYNAMIC CONTRAST NX on
        /// NX-capable projectors in parallel, collecting the read values in nxSettings. The third
        /// copies those values into oldSettings under "NX". oldSettings is filled in place so the
        /// caller can restore from it later.
        /// </summary>
        public int SetNXOutputSettingOff(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            // No statement changes this value, so the method returns 0 on every path.
            int functionResult = 0;
            List<Task> tskList = new List<Task>();
            // Maps projector ID to the NX value read before it was zeroed. Only projectors whose
            // read succeeded get an entry, so it can hold fewer entries than there are projectors.
            Dictionary<string, IIAPjCmdValueSet> nxSettings = new Dictionary<string, IIAPjCmdValueSet>();

            //Backup on projectors setting before set NX_OUTPUT off
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                // Every device ID of every layout entry is visited here, not just the first one as
                // in the Get methods below.
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    // The empty-ID and non-projector filters are repeated in all three passes, so
                    // the passes visit exactly the same set of IDs.
                    if (string.IsNullOrEmpty(pjObjId))
                    {
                        continue;
                    }
                    else
                    {
                        ProjectorObject proj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as ProjectorObject;
                        if (proj == null)
                        {
                            continue;
                        }
                        else
                        {
                            // An ID that already has an entry keeps it. For example, when
                            // GetAllOutputSetting has already captured "Geo", "EB" and other keys
                            // for this projector, those keys are not discarded, and "NX" is added
                            // to the same inner dictionary later.
                            if (oldSettings != null && oldSettings.Count() > 0 && oldSettings.ContainsKey(pjObjId))
                            {
                                continue;
                            }
                            else
                            {
                                // The third pass indexes oldSettings[pjObjId] directly, so an
                                // entry must exist for each projector that passed the filters, or
                                // that lookup would throw KeyNotFoundException.
                                oldSettings.Add(pjObjId, new Dictionary<string, IIAPjCmdValueSet>());
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    if (string.IsNullOrEmpty(pjObjId))
                    {
                        continue;
                    }

                    ProjectorObject proj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as ProjectorObject;
                    if (proj == null)
                    {
                        continue;
                    }

                    // pjObjId is declared inside the loop body, so each lambda captures its own ID
                    // rather than a shared loop variable.
                    tskList.Add(Task.Run(() =>
                    {
                        ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().
                           GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        IIAPjCmdValueSet? settingVal;

                        // A projector that is not NX-capable is neither read nor written. It keeps
                        // only the inner dictionary created in the first pass.
                        if (pjController.IsSupportDeviceType_NX())
                        {
                            settingVal = pjController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX");
                            // When the read returns null, nothing is stored and the projector's NX
                            // setting is left unchanged. The value is always stored before the
                            // write, so "NX" never records the 0 written below.
                            if (settingVal != null)
                            {
                                // Several tasks write to nxSettings at the same time, and
                                // Dictionary is not safe for concurrent writes, so every Add is
                                // done under this lock.
                                lock (nxSettings)
                                {
                                    nxSettings.Add(pjObjId, (IIAPjCmdValueSet)settingVal);
                                }

                                // Starting from default leaves every other field of the struct at
                                // its default, so only valueIdx 0 carries meaning in the write.
                                IIAPjCmdValueSet settingNXoff = default(IIAPjCmdValueSet);
                                settingNXoff.valueIdx = 0;
                                pjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", settingNXoff);
                            }
                        }
                    }));
                }
            }
            // The merge below reads nxSettings, so it has to wait until every projector task has
            // finished.
            Task.WaitAll(tskList.ToArray());
            //Update oldSetings
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    if (string.IsNullOrEmpty(pjObjId))
                    {
                        continue;
                    }

                    ProjectorObject proj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as ProjectorObject;
                    if (proj == null)
                    {
                        continue;
                    }
                    else
                    {
                        // Only the nxSettings entry whose key matches pjObjId is used. If "NX"
                        // is already present, the first saved value is kept, so calling this again
                        // does not replace the pre-calibration value with the 0 written here.
                        foreach (var item in nxSettings)
                        {
                            // This entry is guaranteed by the first pass for any ID that reaches
                            // this point.
                            Dictionary<string, IIAPjCmdValueSet> settingDic = oldSettings[pjObjId];
                            if (settingDic == null)
                            {
                                continue;
                            }
                            else
                            {
                                var curSetting = settingDic;
                                // The foreach scans nxSettings for the entry of this projector and
                                // stops at the first match. With no match, for example a non-NX
                                // projector, the inner dictionary gets no "NX" key.
                                if (item.Key.Equals(pjObjId))
                                {
                                    if (!curSetting.ContainsKey("NX"))
                                    {
                                        curSetting.Add("NX", item.Value);
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return functionResult;
        }

        /// <summary>
        /// Delegates to SetAllFmpGeoMode with true and passes its return value through unchanged.
        /// </summary>
        public int SetAllFmpOutputSettingGeoOn(ContentsOutlineObject contentsOutlineObject)
        {
            int result = 0;
            result = SetAllFmpGeoMode(contentsOutlineObject, true);
            
            return result;
        }

        /// <summary>
        /// Captures geometry, edge blending, blending mode, custom masking and color matching for
        /// the first device of each layout entry, running one parallel task per device. The layout
        /// entries must be processed before oldSettings is used by RestoreAllFmpOutputSetting.
        /// </summary>
        public int GetAllFmpOutputSetting(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int functionResult = 0;

            List<Task> tskList = new List<Task>();

            for (int listIdx = 0; listIdx < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; listIdx++)
            {
                // Only index 0 of DevicseID is read, so every layout entry must hold at least one
                // ID. Any other IDs in the entry are not captured.
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[listIdx].DevicseID[0];
                BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                // The inner dictionary is put into oldSettings on this thread before its task
                // starts, so the task fills the same object the caller will see. Dictionary.Add
                // throws if the ID is already a key, so oldSettings must not contain it yet and
                // the same ID must not appear first in two entries. A device that is neither an
                // FmpOutput nor a ProjectorObject is left with an empty dictionary.
                oldSettings.Add(pjObjId, settings);
                if (obj is FmpOutput)
                {
                    tskList.Add(Task.Run(() =>
                    {
                   
                        // FMP
                        FmpController oldFmpController = GetFmpControllerByOutput(pjObjId);
                        // The output index resolved here is passed to every FMP call below, so the
                        // reads target this output on its FMP controller.
                        int outputIndex = GetFmpOutputIndex(pjObjId);
                        IIAPjCmdValueSet? settingVal;
                        // Each read is stored only when it returns a value. A failed read simply
                        // leaves that key absent, and the restore then skips that setting for this
                        // device.
                        settingVal = oldFmpController.GetGeometoryMode(outputIndex);
                        if (settingVal != null)
                        {
                            // Each task writes only to its own settings dictionary, so no lock is
                            // needed here, unlike the shared nxSettings above.
                            settings.Add("Geo", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("EB", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Black", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Masking", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Color", (IIAPjCmdValueSet)settingVal);
                        }

                    }));
                }
                else if (obj is ProjectorObject)
                {
                    tskList.Add(Task.Run(() =>
                    {
                        //projector           
                        ProjectorController projController = (ProjectorController)ProjectManager.GetInstance().
                           GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        IIAPjCmdValueSet? settingVal;
                        // The projector path stores the same five keys as the FMP path, but
                        // without an output index.
                        settingVal = projController.GetGeometoryMode();
                        if (settingVal != null)
                        {
                            settings.Add("Geo", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("EB", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Black", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Masking", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Color", (IIAPjCmdValueSet)settingVal);
                        }
                    }));
                }
            }

            Task.WaitAll(tskList.ToArray());

            return functionResult;
        }

        /// <summary>
        /// Same capture as GetAllFmpOutputSetting, with the same first-ID-only rule and the same
        /// duplicate-key precondition on oldSettings. For projectors it also records the color
        /// temperature mode under "ColorTemperature".
        /// </summary>
        public int GetAllOutputSetting(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            int functionResult = 0;

            List<Task> tskList = new List<Task>();

            for (int listIdx = 0; listIdx < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; listIdx++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[listIdx].DevicseID[0];
                BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                // Registered before the task is queued, so a device whose task stores nothing
                // still has an empty entry after Task.WaitAll.
                oldSettings.Add(pjObjId, settings);
                if (obj is FmpOutput)
                {
                    tskList.Add(Task.Run(() =>
                    {

                        // FMP
                        FmpController oldFmpController = GetFmpControllerByOutput(pjObjId);
                        int outputIndex = GetFmpOutputIndex(pjObjId);
                        IIAPjCmdValueSet? settingVal;
                        settingVal = oldFmpController.GetGeometoryMode(outputIndex);
                        if (settingVal != null)
                        {
                            settings.Add("Geo", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("EB", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Black", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Masking", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = oldFmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex);
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Color", (IIAPjCmdValueSet)settingVal);
                        }

                    }));
                }
                else if (obj is ProjectorObject)
                {
                    // Projector branch. After the five keys shared with the FMP path, it also
                    // reads the color temperature mode.
                    tskList.Add(Task.Run(() =>
                    {
                        //projector           
                        ProjectorController projController = (ProjectorController)ProjectManager.GetInstance().
                           GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        IIAPjCmdValueSet? settingVal;
                        settingVal = projController.GetGeometoryMode();
                        if (settingVal != null)
                        {
                            settings.Add("Geo", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("EB", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Black", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Masking", (IIAPjCmdValueSet)settingVal);
                        }
                        settingVal = projController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
                        if (settingVal != null && settingVal.HasValue)
                        {
                            settings.Add("Color", (IIAPjCmdValueSet)settingVal);
                        }
                        IIAPjCmdValueSetOther? ctMode;
                        // The color temperature read returns a different struct type,
                        // IIAPjCmdValueSetOther, so it cannot be stored in this dictionary
                        // directly.
                        ctMode = projController.GetColorTemperatureMode();
                        if (ctMode != null)
                        {
                            // Only valueIdx is copied across; every other field of the stored
                            // IIAPjCmdValueSet stays at its default.
                            IIAPjCmdValueSet tmp = default(IIAPjCmdValueSet);
                            tmp.valueIdx = ((IIAPjCmdValueSetOther)ctMode).valueIdx;
                            settings.Add("ColorTemperature", tmp);
                        }
                    }));
                }
            }

            Task.WaitAll(tskList.ToArray());

            return functionResult;
        }


        /// <summary>
        /// Writes saved settings back to each device and mirrors several of them into the device's
        /// in-memory adjust data. restoreType is a flag mask: Geo|Color restores only those two
        /// settings, while the default All restores every category. Every device ID of every layout
        /// entry is visited. IDs with no entry in oldSettings are skipped, which covers IDs beyond
        /// the first one in an entry, since the Get methods store only the first. Returns 0.
        /// </summary>
        public int RestoreAllFmpOutputSetting(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings, RestoreSettingType restoreType = RestoreSettingType.All)
        {
            int functionResult = 0;

            List<Task> tskList = new List<Task>();
            for (int listIdx = 0; listIdx < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; listIdx++)
            {
                // Each device gets its own task, so the order in which devices are restored is not
                // fixed; within one device, the categories run in the order written below.
                for (int pjIdx = 0; pjIdx < contentsOutlineObject.PjLayoutInfo.PjLayoutList[listIdx].DevicseID.Count; pjIdx++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[listIdx].DevicseID[pjIdx];
                    BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                    // obj and pjObjId are declared inside the loop body, so each task works on its
                    // own device.
                    if (obj is FmpOutput)
                    {
                        tskList.Add(Task.Run(() =>
                        {
                            FmpOutput currentOutput = obj as FmpOutput;
                            FmpAdjustInformation adjustInfo = null;
                            // FMP
                            FmpController oldFmpController = GetFmpControllerByOutput(pjObjId);
                            int outputIndex = GetFmpOutputIndex(pjObjId);
                            Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                            // Only the first FMP adjust information entry is updated. When the
                            // list is empty, adjustInfo stays null and every adjust-data update
                            // below is skipped while the device writes still happen.
                            if (currentOutput.FmpAdjustInfoList.Count > 0)
                            {
                                adjustInfo = currentOutput.FmpAdjustInfoList[0];
                            }

                            // Without a saved entry, none of the categories are written for this
                            // output.
                            if (oldSettings.ContainsKey(pjObjId))
                            {
                                settings = oldSettings[pjObjId];

                                // The check passes either when the Geo bit is set in the mask or
                                // when the mask equals All.
                                if (((restoreType & RestoreSettingType.Geo) == RestoreSettingType.Geo) || restoreType == RestoreSettingType.All)
                                {
                                    // For FMP outputs, geometry is first set to index 2 whenever
                                    // Geo is being restored, even if nothing was saved under
                                    // "Geo".
                                    IIAPjCmdValueSet geoVal = default(IIAPjCmdValueSet);
                                    geoVal.valueIdx = 2;
                                    oldFmpController.SetGeometoryMode(outputIndex, geoVal);

                                    // Waits 100 ms after the first geometry write, before the
                                    // saved value is compared and possibly written to the same
                                    // output.
                                    System.Threading.Thread.Sleep(100);

                                    if (settings != null && settings.ContainsKey("Geo"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Geo"];
                                        // A second write happens only when the saved index differs
                                        // from 2. For example, a saved 2 leaves the single write
                                        // above in place, while a saved 0 causes a second write
                                        // with 0.
                                        if (geoVal.valueIdx != tmpVal.valueIdx)
                                        {
                                            oldFmpController.SetGeometoryMode(outputIndex, tmpVal);
                                        }
                                        // The warp history must have at least one element for
                                        // index 0 to be read. IsGeoEnable becomes 1 only when the
                                        // saved index equals 2, and 0 for any other value.
                                        if (adjustInfo != null && adjustInfo.WarpHistoryList[0] != null && adjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                        {
                                            ((WarpAdjustData)adjustInfo.WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable = tmpVal.valueIdx == 2 ? 1 : 0;
                                        }
                                    }
                                }
                                // Edge blending is restored from "EB", and the first edge-blending
                                // adjust record is kept in step with it.
                                if (((restoreType & RestoreSettingType.EdgeBlending) == RestoreSettingType.EdgeBlending) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("EB"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["EB"];
                                        oldFmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, tmpVal);


                                        // Enable is true for any nonzero saved index. For example,
                                        // 0 gives false and 1 gives true.
                                        if (adjustInfo != null && adjustInfo.EbHistory.AdjustDataList.Count > 0)
                                        {
                                            ((EdgeBlendingAdjustData)adjustInfo.EbHistory.AdjustDataList[0]).EbSetting.Enable = (tmpVal.valueIdx != 0);
                                        }
                                    }
                                }
                                // The blending-mode value saved under "Black" is written back with
                                // the EDGE BLENDING-MODE command.
                                if (((restoreType & RestoreSettingType.Blacklevel) == RestoreSettingType.Blacklevel) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Black"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Black"];
                                        oldFmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex, tmpVal);

                                        // The saved index is copied as is into BlSetting.Enable,
                                        // unlike the boolean conversion used for edge blending.
                                        if (adjustInfo != null && adjustInfo.BlHistory.AdjustDataList.Count > 0)
                                        {
                                            ((BlackLevelAdjustData)adjustInfo.BlHistory.AdjustDataList[0]).BlSetting.Enable = tmpVal.valueIdx;
                                        }
                                    }
                                }
                                // Masking and color matching change no adjust data; only the
                                // device is written.
                                if (((restoreType & RestoreSettingType.Masking) == RestoreSettingType.Masking) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Masking"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Masking"];
                                        oldFmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, tmpVal);
                                    }
                                }
                                if (((restoreType & RestoreSettingType.Color) == RestoreSettingType.Color) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Color"))
                                    {
                                        IIAPjCmdValueSet colorVal = settings["Color"];
                                        oldFmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex, colorVal);
                                    }
                                }
                            }

                        }));
                    }
                    else if (obj is ProjectorObject)
                    {
                        // Device IDs that resolve to a ProjectorObject are restored through the
                        // projector controller.
                        tskList.Add(Task.Run(() =>
                        {

                            // This branch handles a device ID that resolves to a ProjectorObject;
                            // its adjust data comes from the object's AdjustInfo rather than an
                            // FMP adjust list.
                            ProjectorObject pjObj = obj as ProjectorObject;
                            AdjustInformation adjustInfo = null;
                            //projector           
                            ProjectorController projController = (ProjectorController)ProjectManager.GetInstance().
                                GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                            Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                            adjustInfo = pjObj.AdjustInfo;
                            // As with FMP outputs, a projector with no saved entry is left
                            // untouched.
                            if (oldSettings.ContainsKey(pjObjId))
                            {
                                settings = oldSettings[pjObjId];
                                if (((restoreType & RestoreSettingType.Geo) == RestoreSettingType.Geo) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Geo"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Geo"];
                                        // Unlike the FMP path, the saved geometry value is written
                                        // once, with no preceding write and no delay.
                                        projController.SetGeometoryMode(tmpVal);
                                        // Here IsGeoEnable becomes 1 when the saved index is 3, 4
                                        // or 5. For example, 4 gives 1, while 0 or 2 gives 0. This
                                        // differs from the FMP rule above.
                                        if (adjustInfo != null && adjustInfo.WarpHistoryList[0] != null && adjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                        {
                                            ((WarpAdjustData)adjustInfo.WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable = (tmpVal.valueIdx == 3 ||
                                                                                                                 tmpVal.valueIdx == 4 ||
                                                                                                                 tmpVal.valueIdx == 5) ? 1 : 0;
                                        }
                                    }
                                }
                                if (((restoreType & RestoreSettingType.EdgeBlending) == RestoreSettingType.EdgeBlending) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("EB"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["EB"];
                                        projController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", tmpVal);
                                        // Same rule as the FMP path: any nonzero saved index
                                        // enables edge blending in the adjust record.
                                        if (adjustInfo != null && adjustInfo.EbHistory.AdjustDataList.Count > 0)
                                        {
                                            ((EdgeBlendingAdjustData)adjustInfo.EbHistory.AdjustDataList[0]).EbSetting.Enable = (tmpVal.valueIdx != 0);
                                        }
                                    }
                                }
                                if (((restoreType & RestoreSettingType.Blacklevel) == RestoreSettingType.Blacklevel) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Black"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Black"];
                                        projController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", tmpVal);
                                        // The saved black-level index is copied directly, matching
                                        // the FMP path.
                                        if (adjustInfo != null && adjustInfo.BlHistory.AdjustDataList.Count > 0)
                                        {
                                            ((BlackLevelAdjustData)adjustInfo.BlHistory.AdjustDataList[0]).BlSetting.Enable = tmpVal.valueIdx;
                                        }
                                    }
                                }
                                if (((restoreType & RestoreSettingType.Masking) == RestoreSettingType.Masking) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Masking"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Masking"];
                                        projController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", tmpVal);
                                    }
                                }
                                if (((restoreType & RestoreSettingType.Color) == RestoreSettingType.Color) || restoreType == RestoreSettingType.All)
                                {
                                    if (settings != null && settings.ContainsKey("Color"))
                                    {
                                        IIAPjCmdValueSet tmpVal = settings["Color"];
                                        projController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", tmpVal);
                                    }
                                }
                            }
                        }));
                    }
                }

            }
            // Blocks until every device task has finished, so the device writes and adjust-data
            // updates are all complete when the method returns.
            Task.WaitAll(tskList.ToArray());

            return functionResult;
        }
    }
}
