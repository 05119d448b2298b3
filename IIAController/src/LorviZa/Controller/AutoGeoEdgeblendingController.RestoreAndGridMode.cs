using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IIAService;
using GarvoLio;
using GarvoLio.Data;
using IIAController.Controller;
using LorviZa.Service;
using LorviZa.Model;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// オートジオエッジブレンド終了時に設定を復元する
        /// </summary>
        /// <param name="contentsOutlineObject"></param>
        /// <param name="oldSettings"></param>
        /// <returns></returns>
        public int RestoreAllOutputSetting(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings, RestoreSettingType restoreType = RestoreSettingType.All, bool isStack = true)
        {
            // Restores the items selected by restoreType from oldSettings to each device listed in
            // the outline, and mirrors geometry, edge-blend and black-level values back into the
            // device's stored adjust data. result is never changed, so the method returns 0; a
            // failure inside a device task surfaces through Task.WaitAll instead of through this
            // value.
            int result = 0;
            List<Task> asyncTask = new List<Task>();

            // 投写設定はコンテンツアウトラインを参照して行う
            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                // スタック数
                int stackNumber = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID.Count();

                // With isStack false, only the first device id of each group is restored, which
                // matches the save and end methods that only ever touch DevicseID[0].
                if (!isStack)
                {
                    // スタック数が設定されていないえば、一を設定する
                    stackNumber = 1;
                }
                // Example: a group with DevicseID of three entries and isStack true restores three
                // devices; with isStack false the same group restores one.
                for (int stack = 0; stack < stackNumber; stack++)
                {
                    // pjObjId is declared inside the loop body, so every lambda below captures its
                    // own copy and each task works on the id it was created for.
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[stack];

                    // Empty or null slots in the layout are skipped, so a partly filled stack
                    // produces tasks only for the filled positions.
                    if (!string.IsNullOrEmpty(pjObjId)) // Only Output
                    {
                        // Objects that are neither FmpOutput nor ProjectorObject, including a
                        // missing object, get no task and are left as they are.
                        BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                        if (existedObj is FmpOutput)
                        {
                            // One task per FMP output, so commands to different outputs run
                            // concurrently; oldSettings is only read inside the tasks.
                            asyncTask.Add(Task.Run(() =>
                            {
                                FmpOutput fmpOutput = existedObj as FmpOutput;
                                FmpAdjustInformation fmpAdjustInfo = null;

                                // The FMP controller is shared per unit, and outputIndex selects
                                // which of its outputs each command below addresses.
                                FmpController controller = GetFmpControllerByOutput(pjObjId);
                                int outputIndex = GetFmpOutputIndex(pjObjId);
                                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();

                                // 設定中から復元の他の項目を抜いて、調整済みの項目だけは変更しない
                                // 調整後の値で指定項目を更新する
                                if (fmpOutput.FmpAdjustInfoList.Count > 0)
                                {
                                    // Only the first adjust-info entry is kept in sync with the
                                    // restored values; fmpAdjustInfo stays null when the list is
                                    // empty, and every sync step below checks for that.
                                    fmpAdjustInfo = fmpOutput.FmpAdjustInfoList[0];
                                }

                                // A device with no saved entry is left untouched, so restoring
                                // with an empty oldSettings sends no commands at all.
                                if (oldSettings.ContainsKey(pjObjId))
                                {
                                    settings = oldSettings[pjObjId];

                                    // Each block runs when restoreType is All or when its flag bit
                                    // is set, so a combined value such as Geo plus Color restores
                                    // just those two items.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Geo) != 0)
                                    {
                                        // The FMP geometry is first forced to valueIdx 2,
                                        // commented as geometry off, and given 100 ms before the
                                        // saved mode is written.
                                        IIAPjCmdValueSet geoSetting = new IIAPjCmdValueSet();
                                        geoSetting.valueIdx = 2; // Geometory OFF
                                        controller.SetGeometoryMode(outputIndex, geoSetting);
                                        System.Threading.Thread.Sleep(1 * 100); // 100ミリ秒間Geometory OFFを待つ

                                        // Only the geometry-off step above is unconditional; the
                                        // saved mode is written only when a "Geo" entry was
                                        // recorded during the save step.
                                        if (settings != null && settings.ContainsKey("Geo"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Geo"];
                                            // If the saved valueIdx is already 2, the device is
                                            // already in that state after the forced write, so the
                                            // second command is skipped.
                                            if (geoSetting.valueIdx != setting.valueIdx)
                                            {
                                                controller.SetGeometoryMode(outputIndex, setting);
                                            }

                                            // 調整情報の値更新
                                            if (fmpAdjustInfo != null && fmpAdjustInfo.WarpHistoryList[0] != null)
                                            {
                                                // IsGeoEnable is set from the saved value: valueIdx
                                                // 2 stores 1 and any other value stores 0, and only
                                                // the first warp history entry's first adjust data
                                                // is updated.
                                                if (fmpAdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                                {
                                                    (fmpAdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).IsGeoEnable = (setting.valueIdx == 2) ? 1 : 0;
                                                }
                                            }
                                        }
                                    }

                                    // The saved "EB" value set is sent back unchanged; in the
                                    // adjust data, valueIdx 0 becomes Enable false and any other
                                    // value becomes Enable true.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.EdgeBlending) != 0)
                                    {
                                        // FMPのEDGE BLENDING項目

                                        // EDGE BLENDING
                                        if (settings != null && settings.ContainsKey("EB"))
                                        {
                                            // Because IIAPjCmdValueSet is a value type, setting is
                                            // a copy of the stored entry, and nothing done to it
                                            // here changes oldSettings.
                                            IIAPjCmdValueSet setting = settings["EB"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, setting);

                                            // 調整情報の値更新
                                            if (fmpAdjustInfo != null && fmpAdjustInfo.EbHistory.AdjustDataList.Count > 0)
                                            {
                                                (fmpAdjustInfo.EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbSetting.Enable = (setting.valueIdx != 0);
                                            }
                                        }
                                    }

                                    // The black-level item is stored under "Black" but addressed
                                    // on the device as EDGE BLENDING-MODE.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Blacklevel) != 0)
                                    {
                                        // BLACK LEVEL
                                        if (settings != null && settings.ContainsKey("Black"))
                                        {
                                            // Unlike edge blending, BlSetting.Enable receives the
                                            // raw valueIdx, so a saved valueIdx of 2 is stored as
                                            // 2 rather than as a boolean.
                                            IIAPjCmdValueSet setting = settings["Black"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex, setting);

                                            // 調整情報の値更新
                                            if (fmpAdjustInfo != null && fmpAdjustInfo.BlHistory.AdjustDataList.Count > 0)
                                            {
                                                (fmpAdjustInfo.BlHistory.AdjustDataList[0] as BlackLevelAdjustData).BlSetting.Enable = setting.valueIdx;
                                            }
                                        }
                                    }

                                    // Masking and color matching are sent back to the device only;
                                    // no adjust data is updated for them.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Masking) != 0)
                                    {
                                        // MASKING
                                        if (settings != null && settings.ContainsKey("Masking"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Masking"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, setting);
                                        }
                                    }

                                    // Same pattern as masking, using the COLOR MATCHING command
                                    // pair.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Color) != 0)
                                    {
                                        // COLOR MATCHING
                                        if (settings != null && settings.ContainsKey("Color"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Color"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex, setting);
                                        }
                                    }
                                }
                            }));
                        }
                        else if (existedObj is ProjectorObject)
                        {
                            // Projector restore mirrors the FMP branch but addresses the device
                            // without an output index and does not force geometry off before
                            // writing the saved mode.
                            asyncTask.Add(Task.Run(() =>
                            {
                                ProjectorObject pjOutput = existedObj as ProjectorObject;
                                AdjustInformation pjAdjustInfo = null;

                                // The controller is looked up by device id through the
                                // ProjectManager singleton and cast directly, so any other
                                // controller type makes the cast throw inside the task.
                                ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();


                                // Projector adjust data lives on the object itself rather than in
                                // a list, and it may be null, which each sync step below checks.
                                pjAdjustInfo = pjOutput.AdjustInfo;

                                // As in the FMP branch, a projector with no saved entry gets no
                                // commands.
                                if (oldSettings.ContainsKey(pjObjId))
                                {
                                    settings = oldSettings[pjObjId];

                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Geo) != 0)
                                    {
                                        // The saved geometry mode is written directly, with no
                                        // intermediate off state or delay.
                                        if (settings != null && settings.ContainsKey("Geo"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Geo"];
                                            controller.SetGeometoryMode(setting);

                                            // 調整情報の値更新
                                            if (pjAdjustInfo != null && pjAdjustInfo.WarpHistoryList[0] != null)
                                            {
                                                // For projectors, geometry counts as enabled when
                                                // valueIdx is 3, 4 or 5, so a saved valueIdx of 4
                                                // stores IsGeoEnable 1 and a saved 0 stores 0.
                                                if (pjAdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                                {
                                                    (pjAdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).IsGeoEnable = ((setting.valueIdx == 3)
                                                        || (setting.valueIdx == 4)
                                                        || (setting.valueIdx == 5)) ? 1 : 0;
                                                }
                                            }
                                        }
                                    }

                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.EdgeBlending) != 0)
                                    {
                                        // The adjust-data update prefers EbHistory; only when that
                                        // has no data does it fall back to the projector-specific
                                        // PjEbHistory.
                                        if (settings != null && settings.ContainsKey("EB"))
                                        {
                                            IIAPjCmdValueSet setting = settings["EB"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", setting);

                                            // 調整情報の値更新
                                            if (pjAdjustInfo != null && pjAdjustInfo.EbHistory.AdjustDataList.Count > 0)
                                            {
                                                (pjAdjustInfo.EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbSetting.Enable = (setting.valueIdx != 0);
                                            }
                                            // PJのエッジブレンド設定

                                            else if (pjAdjustInfo != null && pjAdjustInfo.PjEbHistory.PjadjustDataList.Count > 0)
                                            {
                                                // ON/OFF制御だからの設定
                                                var ebData = (pjAdjustInfo.PjEbHistory.PjadjustDataList[0] as EdgeBlendingAdjustData);
                                                // In the fallback, both Enable and ControlMode come
                                                // from the same valueIdx; for example, valueIdx 2
                                                // gives Enable true and ControlMode 2, and valueIdx
                                                // 0 gives Enable false and ControlMode 0.
                                                ebData.EbSetting.Enable = (setting.valueIdx != 0);
                                                ebData.EbSetting.ControlMode = setting.valueIdx;
                                            }
                                        }
                                    }

                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Blacklevel) != 0)
                                    {
                                        // Same black-level restore as the FMP branch, with the raw
                                        // valueIdx copied into BlSetting.Enable.
                                        if (settings != null && settings.ContainsKey("Black"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Black"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", setting);

                                            // 調整情報の値更新
                                            if (pjAdjustInfo != null && pjAdjustInfo.BlHistory.AdjustDataList.Count > 0)
                                            {
                                                (pjAdjustInfo.BlHistory.AdjustDataList[0] as BlackLevelAdjustData).BlSetting.Enable = setting.valueIdx;
                                            }
                                        }
                                    }

                                    // Masking is sent back to the projector without touching any
                                    // adjust data.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Masking) != 0)
                                    {
                                        if (settings != null && settings.ContainsKey("Masking"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Masking"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", setting);
                                        }
                                    }

                                    // Color matching is sent back to the projector without
                                    // touching any adjust data.
                                    if (restoreType == RestoreSettingType.All
                                        || (restoreType & RestoreSettingType.Color) != 0)
                                    {
                                        if (settings != null && settings.ContainsKey("Color"))
                                        {
                                            IIAPjCmdValueSet setting = settings["Color"];
                                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", setting);
                                        }
                                    }

                                    // Color temperature exists only in the projector branch, and
                                    // the key is checked before the flag, so it is applied only
                                    // when the supplied dictionary carries a "ColorTemperature"
                                    // entry and restoreType includes that item.
                                    if (settings.ContainsKey("ColorTemperature"))
                                    {
                                        if (restoreType == RestoreSettingType.All
                                            || (restoreType & RestoreSettingType.ColorTemperature) != 0)
                                        {
                                            IIAPjCmdValueSet setting = settings["ColorTemperature"];
                                            controller.SetColorTemperature(setting);
                                        }
                                    }
                                }
                            }));
                        }
                    }
                }
            }

            // Blocks until every device task finishes; an exception thrown inside any task is
            // rethrown here wrapped in an AggregateException after all tasks have completed.
            Task.WaitAll(asyncTask.ToArray());

            // Always 0.
            return result;
        }

        /// <summary>
        /// オートジオエッジブレンド終了時に設定を復元する
        /// </summary>
        /// <param name="contentsOutlineObject"></param>
        /// <param name="oldSettings"></param>
        /// <returns></returns>
        public int RestoreNXOutputSetting(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings, RestoreSettingType restoreType = RestoreSettingType.All)
        {
            // Restores only the dynamic contrast NX item, and only on projectors; FMP outputs in
            // the layout are skipped. Every stacked device is visited, because this method has no
            // isStack option.
            int result = 0;
            List<Task> asyncTask = new List<Task>();

            // 投写設定はコンテンツアウトラインを参照して行う
            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                // Count() on DevicseID is evaluated again on every pass, which is harmless because
                // the list is not changed during the loop.
                for (int stack = 0; stack < contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID.Count(); stack++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[stack];

                    if (!string.IsNullOrEmpty(pjObjId)) // Only Output
                    {
                        BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                        // Only ProjectorObject devices get a task; any other object type is
                        // ignored.
                        if (existedObj is ProjectorObject)
                        {
                            asyncTask.Add(Task.Run(() =>
                            {
                                ProjectorObject pjOutput = existedObj as ProjectorObject;
                                AdjustInformation pjAdjustInfo = null;

                                // The controller is resolved per device inside the task, the same
                                // way as in RestoreAllOutputSetting.
                                ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();

                                pjAdjustInfo = pjOutput.AdjustInfo;

                                if (oldSettings.ContainsKey(pjObjId))
                                {
                                    settings = oldSettings[pjObjId];
                                    // The NX command is sent only to projectors whose controller
                                    // reports NX support, so a saved "NX" entry for another model
                                    // is left unused.
                                    if (controller.IsSupportDeviceType_NX())
                                    {
                                        if (restoreType == RestoreSettingType.All
                                            || (restoreType & RestoreSettingType.NX) != 0)
                                        {
                                            // The saved value set is sent back unchanged, and no
                                            // adjust data is updated for NX.
                                            if (settings.ContainsKey("NX"))
                                            {
                                                IIAPjCmdValueSet setting = settings["NX"];
                                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", setting);
                                            }
                                        }
                                    }
                                }
                            }));
                        }
                    }
                }
            }

            // Waits for all projector tasks; like the other methods, it returns 0 whatever
            // happened.
            Task.WaitAll(asyncTask.ToArray());

            return result;
        }

        /// <summary> 設定変更前の投写機設定を保存する </summary>
        /// <param name="fmpOutputId"></param>
        /// <param name="settingKey"></param>
        /// <param name="valueSet"></param>
        private void UpdateOldFmpOutputSetting(string fmpOutputId, string settingKey, IIAPjCmdValueSet valueSet)
        {
            // Overwrites one previously saved pre-adjustment value in the ProjectManager
            // singleton, choosing the FMP or the projector store by the object's type. Nothing is
            // added: if the device id or settingKey was not recorded before, the call changes
            // nothing, and any other object type is ignored.
            BaseObject existedObj = MasterDataManager.Default.GetObject(fmpOutputId);

            if (existedObj is FmpOutput)
            {
                // The outer check avoids a KeyNotFoundException for devices that were never saved.
                if (ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings.ContainsKey(fmpOutputId))
                {
                    // 保存済みの項目のみ更新
                    if (ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings[fmpOutputId].ContainsKey(settingKey))
                    {
                        // Replaces the stored value set for an existing key; because
                        // IIAPjCmdValueSet is a value type, the stored entry is a copy of
                        // valueSet.
                        ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings[fmpOutputId][settingKey] = valueSet;
                    }
                }
            }
            else if ((existedObj is ProjectorObject))
            {
                // Same update for the projector store, keyed by the same id parameter.
                if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(fmpOutputId))
                {
                    // 保存済みの項目のみ更新
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[fmpOutputId].ContainsKey(settingKey))
                    {
                        ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[fmpOutputId][settingKey] = valueSet;
                    }
                }
            }
        }


        /// <summary>すべてのアウトプットの設定を保存しクリアする</summary>
        /// <param name="contentsOutlineObject">コンテンツアウトラインオブジェクト</param>
        /// <param name="oldSettings">さつえい前の設定値</param>
        /// <param name="blackLevelInfo">黒レベル</param>
        /// <returns>処理結果</returns>
        public int AllFmpOutputStartDetectGridMode(ContentsOutlineObject contentsOutlineObject,
                                                Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings,
                                                BlackLevelInfo blackLevelInfo = null)
        {
            // Records each group's current settings in oldSettings, switches them off for grid
            // detection, and once every device is done, calls AllFmpSetBlackTestPattern. Only
            // items whose read returns a value are both saved and switched off, so a failed read
            // leaves that item unchanged on the device and absent from oldSettings.
            int result = 0;
            List<Task> asyncTask = new List<Task>();

            // 投写設定はコンテンツアウトラインを参照して行う
            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                // Only the first device of each group is saved and cleared; stacked devices behind
                // it keep their settings.
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[0];

                BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();

                // The inner dictionary is added on the calling thread before its task starts, so
                // the tasks write only to their own inner dictionary and never to oldSettings. An
                // id already present, from an earlier call or a repeated device, makes Add throw
                // before any task for it is created, so the caller must pass an empty dictionary.
                oldSettings.Add(pjObjId, settings);

                // Anything that is not an FmpOutput, including a missing object, is handled as a
                // projector in the else branch.
                if (existedObj is FmpOutput)
                {
                    // 投写機の設定を保存しクリアする
                    asyncTask.Add(Task.Run(() =>
                    {
                        // Each task reads then writes one item at a time, so every value saved is
                        // the one in effect before this method changed it.
                        FmpController controller = GetFmpControllerByOutput(pjObjId);
                        int outputIndex = GetFmpOutputIndex(pjObjId);
                        IIAPjCmdValueSet? setting = null;
                        IIAPjCmdValueSet offSetting = new IIAPjCmdValueSet();
                        offSetting.valueIdx = 0; // OFF

                        // A null result means the geometry mode could not be read; offSetting then
                        // keeps its default fields with valueIdx 0.
                        setting = controller.GetGeometoryMode(outputIndex);

                        if (setting.HasValue)
                        {
                            settings.Add("Geo", setting.Value);

                            // offSetting becomes a copy of the read geometry value set, so the
                            // later off commands reuse its other fields with only valueIdx
                            // changed.
                            offSetting = setting.Value;
                            // For FMP outputs, geometry is switched to valueIdx 1 here, while the
                            // restore paths use valueIdx 2 as their intermediate step.
                            offSetting.valueIdx = 1; // Geometory OFF

                            controller.SetGeometoryMode(outputIndex, offSetting);
                        }

                        // Edge blending is saved under "EB" and then written with valueIdx 0.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);

                        if (setting.HasValue)
                        {
                            settings.Add("EB", setting.Value);

                            // The same offSetting struct is reused for every remaining item, so
                            // its other fields still come from the geometry read when that
                            // succeeded.
                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, offSetting);
                        }

                        // The black-level mode is saved under "Black" so that the restore paths
                        // can find it under that key.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex);

                        if (setting.HasValue)
                        {
                            settings.Add("Black", setting.Value);

                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex, offSetting);
                        }

                        // Custom masking is saved under "Masking" and then turned off.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex);

                        if (setting.HasValue)
                        {
                            settings.Add("Masking", setting.Value);

                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, offSetting);
                        }

                        // Color matching is saved under "Color" and then turned off.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex);

                        if (setting.HasValue)
                        {
                            settings.Add("Color", setting.Value);

                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex, offSetting);
                        }
                    }));
                }
                else
                {
                    // 投写機の設定を保存しクリアする
                    asyncTask.Add(Task.Run(() =>
                    {
                        // Same sequence for a projector, addressed without an output index.
                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        IIAPjCmdValueSet? setting = null;
                        IIAPjCmdValueSet offSetting = new IIAPjCmdValueSet();

                        // Geometory設定
                        setting = controller.GetGeometoryMode();

                        // If the geometry read fails, "Geo" is not saved and geometry is not
                        // changed.
                        if (setting.HasValue)
                        {

                            // offSetting copies the read value set so that the other fields sent
                            // back match the device's current ones.
                            offSetting = setting.Value;    // GeometoryをOFFにする
                            // Without blackLevelInfo, geometry goes to valueIdx 0 and the original
                            // mode is saved, so a later restore brings the original back.
                            if (blackLevelInfo == null)
                            {
                                offSetting.valueIdx = 0;
                                settings.Add("Geo", setting.Value);
                            }
                            else
                            {
                                // With blackLevelInfo, the value written is offset by 3, and that
                                // written value, not the original, is what gets saved; for
                                // example, GeometryDataValue 1 writes and saves valueIdx 4, which
                                // RestoreAllOutputSetting later counts as geometry enabled.
                                offSetting.valueIdx = blackLevelInfo.GeometryDataValue + 3;
                                settings.Add("Geo", offSetting);
                            }
                            // One geometry write covers both cases above.
                            controller.SetGeometoryMode(offSetting);
                        }

                        //詳細設定-設定解除  エッジブレンド設定
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                        // The projector's edge blending is saved under "EB" and then set to
                        // valueIdx 0.
                        if (setting.HasValue)
                        {
                            settings.Add("EB", setting.Value);

                            // Like the FMP branch, offSetting still carries the geometry read's
                            // other fields, or its default fields when that read failed.
                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", offSetting);
                        }


                        // The projector's black-level mode is saved under "Black" and then turned
                        // off.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE");

                        if (setting.HasValue)
                        {
                            settings.Add("Black", setting.Value);

                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", offSetting);
                        }

                        // The projector's custom masking is saved under "Masking" and then turned
                        // off.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");

                        if (setting.HasValue)
                        {
                            settings.Add("Masking", setting.Value);

                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", offSetting);
                        }

                        // The projector's color matching is saved under "Color" and then turned
                        // off.
                        setting = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");

                        if (setting.HasValue)
                        {
                            settings.Add("Color", setting.Value);

                            offSetting.valueIdx = 0; // OFF

                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", offSetting);
                        }
                    }));
                }

            }
            // The black test pattern is applied only after every device has finished saving and
            // switching off.
            Task.WaitAll(asyncTask.ToArray());

            // Runs once for the whole outline on the calling thread, after the parallel phase has
            // finished.
            AllFmpSetBlackTestPattern(contentsOutlineObject);

            return result;
        }


        /// <summary>
        /// Restores every item saved by AllFmpOutputStartDetectGridMode to the first device of each
        /// group, with no restoreType filter and no adjust-data update. It expects the same
        /// oldSettings that the start call filled; a device without an entry is left alone.
        /// </summary>
        public int AllFmpOutputEndDetectGridMode(ContentsOutlineObject contentsOutlineObject,
                                                Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            // Always returns 0; failures inside tasks surface only through Task.WaitAll.
            int result = 0;
            List<Task> asyncTask = new List<Task>();


            // 投写設定はコンテンツアウトラインを参照して行う
            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                // Only DevicseID[0] is restored, matching the devices the start method saved.
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[0];

                BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);


                // Non-FMP objects take the projector path, as in the start method.
                if (existedObj is FmpOutput)
                {
                    // 投写機の設定を復元する
                    asyncTask.Add(Task.Run(() =>
                    {
                        FmpController controller = GetFmpControllerByOutput(pjObjId);
                        int outputIndex = GetFmpOutputIndex(pjObjId);
                        Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();

                        // The geometry-off step below runs only for devices that have a saved
                        // entry.
                        if (oldSettings.ContainsKey(pjObjId))
                        {
                            settings = oldSettings[pjObjId];

                            // FMP geometry is first forced to valueIdx 2 and given 100 ms, and
                            // then the saved mode is written if it differs from 2.
                            IIAPjCmdValueSet geoSetting = new IIAPjCmdValueSet();
                            geoSetting.valueIdx = 2; // Geometory OFF

                            // This forced write happens even when "Geo" was not saved, which
                            // leaves such an output at valueIdx 2.
                            controller.SetGeometoryMode(outputIndex, geoSetting);
                            System.Threading.Thread.Sleep(1 * 100); // 100ミリ秒間Geometory OFFを待つ

                            if (settings != null && settings.ContainsKey("Geo"))
                            {
                                IIAPjCmdValueSet setting = settings["Geo"];
                                // Example: a saved valueIdx of 0 triggers a second write; a saved
                                // 2 does not, because the device already holds it.
                                if (geoSetting.valueIdx != setting.valueIdx)
                                {
                                    controller.SetGeometoryMode(outputIndex, setting);
                                }
                            }

                            if (settings != null && settings.ContainsKey("EB"))
                            {
                                IIAPjCmdValueSet setting = settings["EB"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, setting);
                            }

                            if (settings != null && settings.ContainsKey("Black"))
                            {
                                IIAPjCmdValueSet setting = settings["Black"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex, setting);
                            }

                            if (settings != null && settings.ContainsKey("Masking"))
                            {
                                IIAPjCmdValueSet setting = settings["Masking"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, setting);
                            }

                            if (settings != null && settings.ContainsKey("Color"))
                            {
                                IIAPjCmdValueSet setting = settings["Color"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIndex, setting);
                            }
                        }
                    }));
                }
                else
                {
                    // 投写機の設定を復元する
                    asyncTask.Add(Task.Run(() =>
                    {
                        // Projector restore writes each saved item directly, with no intermediate
                        // geometry step.
                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();

                        if (oldSettings.ContainsKey(pjObjId))
                        {
                            settings = oldSettings[pjObjId];

                            // When the start call ran with blackLevelInfo, "Geo" holds the offset
                            // value written then, so that value is what gets restored here.
                            if (settings != null && settings.ContainsKey("Geo"))
                            {
                                IIAPjCmdValueSet setting = settings["Geo"];
                                controller.SetGeometoryMode(setting);
                            }

                            if (settings != null && settings.ContainsKey("EB"))
                            {
                                IIAPjCmdValueSet setting = settings["EB"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", setting);
                            }

                            if (settings != null && settings.ContainsKey("Black"))
                            {
                                IIAPjCmdValueSet setting = settings["Black"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", setting);
                            }

                            if (settings != null && settings.ContainsKey("Masking"))
                            {
                                IIAPjCmdValueSet setting = settings["Masking"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", setting);
                            }

                            if (settings != null && settings.ContainsKey("Color"))
                            {
                                IIAPjCmdValueSet setting = settings["Color"];
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", setting);
                            }
                        }
                    }));
                }
            }

            // Waits for every restore task before returning.
            Task.WaitAll(asyncTask.ToArray());

            return result;
        }

        /// <summary>すべてのFMP設備のテストパターンを取得</summary>
        /// <param name="contentsOutlineObject">コンテンツアウトラインオブジェクト</param>
        /// <param name="testPtnMap">テストパターンマップ</param>
        /// <returns>処理結果</returns>
        private int GetAllFmpTestPattern(ContentsOutlineObject contentsOutlineObject, ref Dictionary<string, string> testPtnMap)
        {
            // Reads the current test pattern name of each group's first device into testPtnMap,
            // one device at a time on the calling thread, and returns 0.
            int result = 0;
            // The caller's dictionary is emptied first, so after the call it holds only entries
            // from this read; ref is not needed for that, since the same object is changed.
            testPtnMap.Clear();

            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                // Only the first device of each group is read, and non-FMP devices are skipped.
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[0];

                BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                if (existedObj is FmpOutput)
                {
                    // テストパターンを取得
                    FmpController controller = GetFmpControllerByOutput(pjObjId);
                    int outputIndex = GetFmpOutputIndex(pjObjId);

                    // The returned string is stored as it is, whatever it holds, so
                    // SetAllFmpTestPattern can send it back unchanged.
                    string sampleRes = controller.GetTestPattern(outputIndex);
                    // Add throws if two groups share the same first device id.
                    testPtnMap.Add(pjObjId, sampleRes);
                }
            }

            return result;
        }

        /// <summary>すべてのFMPのジオメトリ設定を取得</summary>
        /// <param name="contentsOutlineObject">コンテンツアウトラインオブジェクト</param>
        /// <param name="geoModeMap">ジオメトリ設定マップ</param>
        /// <returns>処理結果</returns>
        private int GetAllFMPGeometryMode(ContentsOutlineObject contentsOutlineObject, ref Dictionary<string, IIAPjCmdValueSet> geoModeMap)
        {
            // Collects the current geometry mode of each group's first FMP output into geoModeMap,
            // sequentially, and returns 0.
            int result = 0;
            // Previous contents are discarded before reading.
            geoModeMap.Clear();

            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[0];

                // The controller and output index are resolved before the type check below.
                FmpController controller = GetFmpControllerByOutput(pjObjId);
                int outputIndex = GetFmpOutputIndex(pjObjId);
                BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                if (existedObj is FmpOutput)
                {
                    // Outputs whose geometry cannot be read are left out of the map rather than
                    // stored with a default value.
                    IIAPjCmdValueSet? geomode = controller.GetGeometoryMode(outputIndex);
                    if (geomode.HasValue)
                    {
                        geoModeMap.Add(pjObjId, geomode.Value);
                    }
                }   
            }

            return result;
        }

        /// <summary>すべてのFMPの黒レベル調整の設定を取得</summary>
        /// <param name="contentsOutlineObject">コンテンツアウトラインオブジェクト</param>
        /// <param name="blackLevelMap">黒レベル設定マップ</param>
        /// <returns>処理結果</returns>
        private int GetAllFMPBlackLevelMode(ContentsOutlineObject contentsOutlineObject, ref Dictionary<string, IIAPjCmdValueSet> blackLevelMap)
        {
            // Collects each group's first FMP output's EDGE BLENDING-MODE value, the item saved as
            // "Black" elsewhere, into blackLevelMap.
            int result = 0;
            blackLevelMap.Clear();

            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[0];

                FmpController controller = GetFmpControllerByOutput(pjObjId);
                int outputIndex = GetFmpOutputIndex(pjObjId);
                BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                if (existedObj is FmpOutput)
                {
                    // As with geometry, a read that returns no value leaves that output out of the
                    // map.
                    IIAPjCmdValueSet? blackLevelMode = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", outputIndex);
                    if (blackLevelMode.HasValue)
                    {
                        blackLevelMap.Add(pjObjId, blackLevelMode.Value);
                    }
                }
            }
            return result;
        }
        /// <summary>全出力機器のテストパターンを設定する</summary>
        /// <param name="contentsOutlineObject">コンテンツアウトラインオブジェクト</param>
        /// <param name="testPtnMap">投影するテストパターンのマップ</param>
        /// <returns>処理結果</returns>
        private int SetAllFmpTestPattern(ContentsOutlineObject contentsOutlineObject, Dictionary<string, string> testPtnMap)
        {
            // Sends the pattern stored in testPtnMap to each group's first FMP output, one task
            // per output, and returns 0 once all have finished.
            int result = 0;
            List<Task> asyncTask = new List<Task>();

            for (int group = 0; group < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; group++)
            {
                // Devices without a map entry get a task that does nothing, so a partial map
                // changes only the listed outputs.
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[group].DevicseID[0];

                BaseObject existedObj = MasterDataManager.Default.GetObject(pjObjId);

                if (existedObj is FmpOutput)
                {
                    // テストパターンを取得
                    asyncTask.Add(Task.Run(() =>
                    {
                        // testPtnMap is only read inside the tasks, so it must not be changed
                        // while this method runs.
                        FmpController controller = GetFmpControllerByOutput(pjObjId);
                        int outputIndex = GetFmpOutputIndex(pjObjId);

                        // テストパターン指定があれば
                        if (testPtnMap.ContainsKey(pjObjId))
                        {
                            // テストパターンを投影する
                            controller.SetTestPattern(testPtnMap[pjObjId], outputIndex, false);
                        }
                    }));
                }
            }

            // Blocks until every output has been sent its pattern.
            Task.WaitAll(asyncTask.ToArray());

            // Always 0.
            return result;
        }
    }
}
