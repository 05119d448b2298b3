/*
 * Turns saved project objects into simulator 3D objects, and prepares the list and file checks
 * around that work. CreateLayoutTree walks a device tree recursively and fills the shared
 * itemsToAdd list with fresh object-list nodes. It uses createdFmpObjectIds so that each FMP
 * object ID yields a single node. Create3DObject sends a create message for one object and
 * finishes type-specific setup, such as virtual devices, texture handles and saved mask, blend and
 * geometry files, mostly inside the reply handler, reporting progress by passing index + 1 to the
 * callback. The projector branch links FMP outputs to the projector's image render, so it reads
 * render handles that the FMP branch stores. CheckReadJson_Onsite rejects an onsite project file
 * that cannot be parsed or whose data version is outside the supported range.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Xml;
using System.Xml.Serialization;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.ViewModels;
using LorviZa.Views;
using LorviZa.Views.Windows;
using Color = System.Windows.Media.Color;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Rectangle = System.Drawing.Rectangle;
using GarvoLio.Data;
using IIAController.Controller;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.IO;

namespace LorviZa.Utilities;

public partial class Utilities
{

    #region Online/ Blend/ MaskingImage/ BezierLineSetting/ Create3DObject/ CreateLayoutTree_Recursive

    /// <summary>
    /// Each call scans one level of the tree and descends into ChildDevice with isFirst false. The
    /// shared collections therefore keep growing across the whole tree and are cleared only by the
    /// top-level call. Matching device nodes produce a new node in itemsToAdd, and the source node
    /// is then switched to ObjectDiasble. For example, a tree holding the same FMP ObjectID under
    /// two parents yields one FMP entry, yet both source nodes end up marked ObjectDiasble.
    /// </summary>
    private static void CreateLayoutTree(ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> treeNodeList, bool isFirst)
    {
        // Only the outermost call resets the state. The recursive calls pass false so that FMP IDs
        // found at higher levels still count when deduplicating deeper ones.
        if (isFirst == true)
        {
            createdFmpObjectIds.Clear();
            itemsToAdd.Clear();
        }

        // Device types outside this list are neither copied nor marked as disabled, though their
        // children are still scanned by the recursion below.
        List<Model.ObjectTypes> objectTypes = new List<Model.ObjectTypes>() { Model.ObjectTypes.Projector, Model.ObjectTypes.Switcher, Model.ObjectTypes.Fmp, Model.ObjectTypes.StereoCamera, Model.ObjectTypes.LedDisplay };

        foreach (var tn in treeNodeList)
        {
            // フロアマップオブジェクトに配置された機器のみ
            if (tn.TreeType == Model.TreeTypes.Device && objectTypes.Contains(tn.DeviceType))
            {
                // flg decides whether a copy is made. Only FMP nodes can turn it off, so repeated
                // projectors, switchers, stereo cameras or LED displays each get their own entry.
                bool flg = true;

                if (tn.DeviceType == Model.ObjectTypes.Fmp)
                {
                    // An FMP ObjectID already copied earlier in this walk, at any depth, is
                    // skipped, so the list holds one entry per FMP object.
                    if (createdFmpObjectIds.Contains(tn.ObjectID))
                    {
                        flg = false;
                    }
                    else
                    {
                        createdFmpObjectIds.Add(tn.ObjectID);
                    }
                }

                if (flg == true)
                {
                    // The copy is a new node rather than the source node, with its own Guid as
                    // TreeNodeId, so the same ObjectID can appear in both trees without sharing a
                    // node. ChildDevice is not assigned here.
                    var node = new DeviceList3DSimulatorPageViewModel.TreeNodeViewModel();
                    node.ObjectID = tn.ObjectID;
                    node.TreeNodeId = Guid.NewGuid().ToString();
                    node.IpAddress = tn.IpAddress;
                    node.DeviceName = tn.DeviceName;
                    node.DeviceIcon = tn.DeviceIcon;
                    node.IsExpaned = tn.IsExpaned;
                    node.DeviceType = tn.DeviceType;
                    node.LevelIndex = tn.LevelIndex;
                    node.IsLock = tn.IsLock;
                    node.IsHide = tn.IsHide;
                    node.IsSupportPairing = tn.IsSupportPairing;
                    node.PairingIsEnabled = tn.PairingIsEnabled;
                    node.PairingType = tn.PairingType;
                    node.IsCollect = tn.IsCollect;

                    // StructureType is carried over only for collected nodes; other nodes keep
                    // whatever value the new node starts with.
                    if (node.IsCollect)
                    {
                        node.StructureType = tn.StructureType;
                    }

                    // The copy is tagged as an object-list entry, which distinguishes it from the
                    // Device node it came from.
                    node.TreeType = Model.TreeTypes.Object;
                    itemsToAdd.Add(node);   // ObjectList
                }

                // The source node is marked even when an FMP duplicate was skipped, so every
                // matching device in the tree ends up as ObjectDiasble.
                tn.TreeType = Model.TreeTypes.ObjectDiasble;
            }

            // Recursion runs for every node that has children, not only for matching devices, so
            // devices nested under other node kinds are still found.
            if (tn.ChildDevice?.Count > 0)
            {
                CreateLayoutTree(tn.ChildDevice, false);
            }
        } 
    }


    /// <summary>
    /// obj is dispatched by ObjType. Most branches call back from the reply handler passed to
    /// CreateObjectWpf, always with index + 1. A null obj and types without a case call back at
    /// once. jsonFilePath is the anchor for the Sim folders holding projector and FMP adjustment
    /// files, and for the structure resource lookups.
    /// </summary>
    public static void Create3DObject(Model.BaseObject obj, string jsonFilePath, Action<int>? callback, int index)
    {

        if (obj != null)
        {
            // One create message is fetched for the whole call, and every branch that creates an
            // object sends it through this message.
            var message = CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>();
            switch (obj.ObjType)
            {
                case Model.ObjectTypes.Projector:
                    var projector = obj as Model.ProjectorObject;
                    try
                    {
                        if (projector == null)
                        {
                            throw new InvalidOperationException("Utilities.cs Create3DObject projector is null");
                        }

                        projector.AppearanceObject.viewType = 0;
                        // The model loader supplies lens parameters, parameter file names and
                        // model IDs. Without it the projector is not created: the else branch
                        // throws, and the catch turns that into a log entry and a callback.
                        ProjectorSettingSimulator.ProjectorModel.ModelDataLoader? _modelDataLoader = IntegratedImageAdjust.App.GetService<ProjectorSettingSimulator.ProjectorModel.ModelDataLoader>();
                        Model.ProjectorLensTypeObject projectorLensTypeObject = new Model.ProjectorLensTypeObject();
                        if (_modelDataLoader != null)
                        {
                            // GetLensConfigParams receives both the lens object and the projector
                            // by ref. The following lines then set transmittance, aspect and zoom
                            // from the saved projector data.
                            _modelDataLoader.GetLensConfigParams(projector.ProjectorInfo.ModelName, projector.ProjectorInfo.LensName, ref projectorLensTypeObject, ref projector);
                            projectorLensTypeObject.LensTransmittance = _modelDataLoader.GetLensTransmittanceByName(projector.ProjectorInfo.LensName, projector.ProjectorInfo.ModelName);
                            // The current and default aspect both start from the saved
                            // ScreenFormat. For example, a format of 16 by 9 gives x 16 and y 9
                            // for both.
                            projectorLensTypeObject.aspect.x = projector.ProjectorInfo.ScreenFormat.X;
                            projectorLensTypeObject.aspect.y = projector.ProjectorInfo.ScreenFormat.Y;
                            projectorLensTypeObject.defaultAspect.x = projector.ProjectorInfo.ScreenFormat.X;
                            projectorLensTypeObject.defaultAspect.y = projector.ProjectorInfo.ScreenFormat.Y;
                            projectorLensTypeObject.Zoom = projector.AdjustInfo.LensZoom;
                            projector.ProjectorAndLensTypeObject = projectorLensTypeObject;

                            // A model without a parameter file is skipped: the callback advances
                            // the index and no object is created.
                            string filepath = _modelDataLoader.GetParamFileName(projector.ProjectorInfo.ModelName);
                            if (!File.Exists(filepath))
                            {
                                callback?.Invoke(index + 1);
                                return;
                            }
                            XmlDocument document = new XmlDocument();
                            document.Load(filepath);

                            // Each value is the ParamValue of the Param element whose ParamName
                            // matches. A missing node leaves the string null through the
                            // null-conditional access.
                            string? GEO_WARP_VIEW_SIZE_HORValue = document.SelectSingleNode("/Data/ParamList/Param[ParamName='GEO_WARP_VIEW_SIZE_HOR']/ParamValue")?.InnerText;
                            string? GEO_WARP_VIEW_SIZE_VERValue = document.SelectSingleNode("/Data/ParamList/Param[ParamName='GEO_WARP_VIEW_SIZE_VER']/ParamValue")?.InnerText;

                            // If either size is missing, the projector is skipped the same way as
                            // when the file is missing.
                            if (GEO_WARP_VIEW_SIZE_HORValue == null || GEO_WARP_VIEW_SIZE_VERValue == null)
                            {
                                callback?.Invoke(index + 1);
                                return;
                            }

                            // These sizes are only provisional. Once the virtual device is set up
                            // in the reply, width and height are replaced by the device's own
                            // resolution.
                            projector.ProjectorInfo.ResolutionWidth = Convert.ToDouble(GEO_WARP_VIEW_SIZE_HORValue);
                            projector.ProjectorInfo.ResolutionHeight = Convert.ToDouble(GEO_WARP_VIEW_SIZE_VERValue);



                            // The reply is either a bool or a texture handle. Only a non-zero
                            // IntPtr leads to virtual device setup and restoring of saved
                            // adjustments; a bool reply goes straight to the callback.
                            message.CreateObjectWpf(projector, result =>
                            {
                                if (result is bool) 
                                { 
                                }
                                else if (result is IntPtr) 
                                {
                                    IntPtr texture = (IntPtr)result;
                                    if (texture != IntPtr.Zero)
                                    {
                                        // The texture handle is stored first because
                                        // SetupPjVirtualDevice receives it through
                                        // projector.TextureSender.
                                        projector.TextureSender = texture;

                                        // SetupVirtualDevice
                                        PjInfo4Rmia pjInfo = new()
                                        {
                                            MajorId = _modelDataLoader.GetOriginalMajorIdByModel(projector.ProjectorInfo.ModelName),
                                            MinorId = _modelDataLoader.GetOriginalMinorIdByModel(projector.ProjectorInfo.ModelName),
                                            ExtId = _modelDataLoader.GetOriginalExtIdByModel(projector.ProjectorInfo.ModelName)
                                        };

                                        // The controller is looked up by the projector's ObjId and
                                        // must be a ProjectorController, otherwise this throws.
                                        var pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projector.ObjId) as ProjectorController;
                                        if (pjController == null)
                                        {
                                            throw new InvalidOperationException("Utilities.cs Create3DObject pjController is null");
                                        }
                                        
                                        // The command XML folder is relative to the working
                                        // directory. After setup, resolution and the uniformity,
                                        // black level and geometry cursor model details are copied
                                        // from the virtual device back into ProjectorInfo,
                                        // overriding the values read from the parameter file.
                                        pjController.SetupPjVirtualDevice(".\\CommandXML", projector.ProjectorInfo.ModelName, projector.TextureSender, pjInfo);
                                        
                                        // Update Projector ModelInfo
                                        projector.ProjectorInfo.ResolutionWidth = pjController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Width;
                                        projector.ProjectorInfo.ResolutionHeight = pjController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Height;
                                        projector.ProjectorInfo.DisplayDevice = pjController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice;
                                        projector.ProjectorInfo.BlkLevelGeoLinked = pjController.iiaPjVirtualDevice.RmiaModelInfo.BlkLevelGeoLinked;
                                        projector.ProjectorInfo.UniTableSizeHor = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeHor;
                                        projector.ProjectorInfo.UniTableSizeVer = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeVer;
                                        projector.ProjectorInfo.UniStepSizeHor = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeHor;
                                        projector.ProjectorInfo.UniStepSizeVer = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeVer;
                                        projector.ProjectorInfo.UniAdjustmentLevel = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentLevel;
                                        projector.ProjectorInfo.UniAdjustmentRangeMin = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                                        projector.ProjectorInfo.UniAdjustmentRangeMax = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                                        projector.ProjectorInfo.GeoCursorSelect = pjController.iiaPjVirtualDevice.RmiaModelInfo.GeoCursorSelect;

                                        // Saved adjustment files live beside the project file. A
                                        // project at C:\p\a.json with projector ObjId P1 uses
                                        // C:\p\Sim\Projector\P1\.
                                        string SaveFolderPath = Path.GetDirectoryName(jsonFilePath);
                                        string MaskObjBlendPNGSaveFolderPath = SaveFolderPath + "\\Sim\\Projector\\" + projector.ObjId + "\\";

                                        // マスク
                                        if (projector.AdjustInfo.MaskBmpHistoryList != null && projector.AdjustInfo.MaskBmpHistoryList[projector.AdjustInfo.MaskSaveInIndex] != null)
                                        {
                                            // Only the history slot at MaskSaveInIndex is
                                            // restored. That happens when the slot has adjust data
                                            // and manual_Mask_old_<index>.png exists. The Enable
                                            // flag of the slot's first adjust data selects masking
                                            // mode 1 or 0 before the image import.
                                            if (projector.AdjustInfo.MaskBmpHistoryList[projector.AdjustInfo.MaskSaveInIndex].AdjustDataList.Count > 0)
                                            {
                                                if (File.Exists(MaskObjBlendPNGSaveFolderPath + "manual_Mask_old_" + projector.AdjustInfo.MaskSaveInIndex.ToString() + ".png"))
                                                {
                                                    pjController?.SetMaskingMode(((Model.MaskAdjustData)projector.AdjustInfo.MaskBmpHistoryList[projector.AdjustInfo.MaskSaveInIndex].AdjustDataList[0]).MaskSetting.Enable == false ? 0 : 1);
                                                    int importMaskResult = pjController?.ImportMaskPngFile(MaskObjBlendPNGSaveFolderPath + "manual_Mask_old_" + projector.AdjustInfo.MaskSaveInIndex.ToString() + ".png") ?? 0;
                                                }
                                            }
                                        }

                                        // ブレンド
                                        if (projector.AdjustInfo.EbHistory != null && projector.AdjustInfo.EbHistory.AdjustDataList.Count > 0)
                                        {
                                            // The edge blending PNG is applied the same way:
                                            // Enable of the first blend adjust data gives mode 1
                                            // or 0, and then the image is imported.
                                            if (File.Exists(MaskObjBlendPNGSaveFolderPath + "manual_Edgeblending.png"))
                                            {
                                                pjController?.SetBlendMode(((Model.EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbSetting.Enable == false ? 0 : 1);
                                                int importBlendResult = pjController?.ImportBlendPngFile(MaskObjBlendPNGSaveFolderPath + "manual_Edgeblending.png") ?? 0;
                                            }
                                        }

                                        // Geo
                                        if (projector.AdjustInfo.WarpHistoryList != null && projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] != null)
                                        {
                                            if (projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList.Count > 0)
                                            {
                                                if (File.Exists(MaskObjBlendPNGSaveFolderPath + "manual_Geo_" + projector.AdjustInfo.GeoSaveInIndex.ToString() + ".obj"))
                                                {
                                                    // An IsGeoEnable of -1 is treated as 0. For example,
                                                    // -1 or 0 gives geometry mode 0 with no import,
                                                    // while 1 gives mode 2 and loads
                                                    // manual_Geo_<index>.obj. Any non-zero value maps to
                                                    // mode 2.
                                                    int adjustData = ((Model.WarpAdjustData)projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList[0]).IsGeoEnable == -1 ? 0 : ((Model.WarpAdjustData)projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList[0]).IsGeoEnable;
                                                    int setModeResult = pjController?.SetGeometryMode(adjustData == 0 ? 0 : 2) ?? 0;
                                                    if (adjustData != 0)
                                                    {
                                                        int importObjResult = pjController?.ImportObjFile(MaskObjBlendPNGSaveFolderPath + "manual_Geo_" + projector.AdjustInfo.GeoSaveInIndex.ToString() + ".obj") ?? 0;
                                                    }
                                                }
                                            }
                                        }

                                        // ImageRender_SetRenderIF
                                        var imageProviderNative = new IIAImageProviderNative();
                                        // The native image provider handle opened here is released
                                        // by FinishLibrary once the FMP loop has finished.
                                        IntPtr DllHandle = imageProviderNative.InitLibrary();

                                        // The loop looks for FMP outputs flagged as 3D whose
                                        // FmpOutputProjectorId names this projector. The break
                                        // after the first match means at most one output is linked
                                        // per projector.
                                        foreach (var fmpObject in MasterDataManager.Default.FmpOutputList)
                                        {
                                            if (fmpObject.Is3DObject && !string.IsNullOrEmpty(fmpObject.FmpOutputProjectorId) && fmpObject.FmpOutputProjectorId.Equals(projector.ObjId))
                                            {
                                                var fmpController = GetFmpControllerByOutput(fmpObject.ObjId);
                                                int fmpIndex = GetFmpOutputIndex(fmpObject.ObjId);

                                                // The output's resolution is pushed to its FMP
                                                // controller before the render link is made.
                                                fmpController.UpdateResolution(fmpIndex, fmpObject.FmpInfo.ResolutionInfo.Width, fmpObject.FmpInfo.ResolutionInfo.Height);

                                                if (pjController != null)
                                                {
                                                    // The FMP output's ImageRender, created in the FMP
                                                    // branch, is connected to the projector's render,
                                                    // and the virtual projector is recorded on that
                                                    // output.
                                                    imageProviderNative.ImageRender_SetRenderIF(DllHandle, fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[fmpIndex].ImageRender, pjController.iiaPjVirtualDevice.ImageRender);
                                                    fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[fmpIndex].IIAPjVirtual = pjController.iiaPjVirtualDevice;

                                                    // MaskingImage
                                                    string MaskBlendPNGSaveFolderPath_Fmp = SaveFolderPath + "\\Sim\\FMP\\" + fmpObject.ObjId + "\\";
                                                    // FMP files sit under Sim\FMP\<output ObjId>\. Only
                                                    // the first FmpAdjustInfoList entry is used, and the
                                                    // file names carry no history index, unlike the
                                                    // projector ones.
                                                    if (fmpObject.FmpAdjustInfoList.Count > 0 && fmpObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0)
                                                    {
                                                        if (File.Exists(MaskBlendPNGSaveFolderPath_Fmp + "manual_Mask_old.png"))
                                                        {
                                                            fmpController.SetMaskingMode(fmpIndex, ((Model.MaskAdjustData)fmpObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0]).MaskSetting.Enable == false ? 0 : 1);
                                                            int importMaskResult = fmpController.ImportMaskPngFile(fmpIndex, MaskBlendPNGSaveFolderPath_Fmp + "manual_Mask_old.png");
                                                        }
                                                    }

                                                    // Blend
                                                    if (fmpObject.FmpAdjustInfoList.Count > 0 && fmpObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
                                                    {
                                                        // A manual blend PNG is applied only in ControlMode
                                                        // 0; the content blend PNG is used only in
                                                        // ControlMode 1. If manual_Edgeblending.png exists
                                                        // while ControlMode is 1, neither file is applied,
                                                        // because the else-if is tried only when the manual
                                                        // file is missing.
                                                        if (File.Exists(MaskBlendPNGSaveFolderPath_Fmp + "manual_Edgeblending.png"))
                                                        {
                                                            var data = (Model.EdgeBlendingAdjustData)fmpObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                                                            if (data.EbSetting.ControlMode == 0)
                                                            {
                                                                fmpController.SetBlendMode(fmpIndex, ((Model.EdgeBlendingAdjustData)fmpObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.Enable == false ? 0 : 1);
                                                                int importMaskResult = fmpController.ImportBlendPngFile(fmpIndex, MaskBlendPNGSaveFolderPath_Fmp + "manual_Edgeblending.png");
                                                            }
                                                        }
                                                        else if (File.Exists(MaskBlendPNGSaveFolderPath_Fmp + "ContentEdgeBlend.png") && ((Model.EdgeBlendingAdjustData)fmpObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.ControlMode == 1)
                                                        {
                                                            fmpController.SetBlendMode(fmpIndex, ((Model.EdgeBlendingAdjustData)fmpObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.Enable == false ? 0 : 1);
                                                            int importMaskResult = fmpController.ImportBlendPngFile(fmpIndex, MaskBlendPNGSaveFolderPath_Fmp + "ContentEdgeBlend.png");
                                                        }
                                                    }

                                                    // Geo
                                                    if (fmpObject.FmpAdjustInfoList.Count > 0 && fmpObject.FmpAdjustInfoList[0].WarpHistoryList.Length > 0 && fmpObject.FmpAdjustInfoList[0].WarpHistoryList[0] != null && fmpObject.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count > 0)
                                                    {
                                                        if (File.Exists(MaskBlendPNGSaveFolderPath_Fmp + "manual_Geo.obj"))
                                                        {
                                                            // This follows the same rule as the projector
                                                            // geometry: -1 counts as 0, zero selects value index
                                                            // 0, and anything else selects 2 before
                                                            // manual_Geo.obj is imported.
                                                            int adjustData = ((Model.WarpAdjustData)fmpObject.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable == -1 ? 0 : ((Model.WarpAdjustData)fmpObject.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable;
                                                            IIAPjCmdValueSet iiapj = new IIAPjCmdValueSet();
                                                            iiapj.valueIdx = adjustData == 0 ? 0 : 2;   // Geo is on or match
                                                            fmpController.SetGeometoryMode(fmpIndex, iiapj);
                                                            if (adjustData != 0)
                                                            {
                                                                int setModeResult = fmpController.ImportObjFile(fmpIndex, MaskBlendPNGSaveFolderPath_Fmp + "manual_Geo.obj");
                                                            }
                                                        }

                                                    }

                                                    break;
                                                }
                                            }
                                        }

                                        imageProviderNative.FinishLibrary(DllHandle);


                                    }
                                }
                                // This runs for both bool and IntPtr replies, including a zero
                                // texture, which skips all setup.
                                callback?.Invoke(index + 1);
                            });
                        }
                        else
                        {
                            throw new InvalidOperationException("Utilities.cs Create3DObject _modelDataLoader is null");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Errors thrown before sending, such as a missing loader or a null cast
                        // result, are logged, and the index still advances.
                        LogUtils.Error(ex);
                        callback?.Invoke(index + 1);
                    }

                    break;

                case Model.ObjectTypes.Fmp:
                    // For an FMP, the create message's reply only advances the index. The virtual
                    // device and render setup below run as soon as the send call returns, without
                    // depending on that reply.
                    var deviceObject = obj as Model.FmpObject;
                    try
                    {
                        if (deviceObject == null)
                        {
                            throw new InvalidOperationException("Utilities.cs Create3DObject deviceObject is null");
                        }
                        message.CreateObjectWpf(deviceObject, result =>
                        {
                            callback?.Invoke(index + 1);
                        });

                        // SetupVirtualDevice
                        var fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, deviceObject.ObjId);
                        // Four outputs are set up. This matches the loop below, which gives each
                        // output index 0 to 3 its own ImageRender. vdi is a freshly allocated
                        // four-element array.
                        VisualDeviceInfo[] vdi = new VisualDeviceInfo[4];
                        fmpController.SetupVirtualDevice(4, vdi, "userId", "pjPasswd", "ntPasswd");

                        // Create & set each ImageRender.
                        var imageProviderNative = new IIAImageProviderNative();
                        IntPtr DllHandle = imageProviderNative.InitLibrary();
                        // Each output gets its own ImageRender, created and initialised through
                        // the native library handle. The projector branch later links these
                        // renders to projectors through ImageRender_SetRenderIF.
                        for (int i = 0; i < 4; i++)
                        {
                            IntPtr imageRender = imageProviderNative.CreateImageRender(DllHandle);
                            imageProviderNative.ImageRender_Initialize(DllHandle, imageRender);
                            fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[i].ImageRender = imageRender;
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Only logging happens here, because the FMP callback comes solely from
                        // the create reply.
                        LogUtils.Error(ex);
                    }
                    break;

                case Model.ObjectTypes.ContentsOutlineSim:
                    var contentsOutlineSimObject = obj as ContentsOutlineSimObject;
                    {                       
                        try
                        {
                            if (contentsOutlineSimObject == null)
                            {
                                throw new InvalidOperationException("Utilities.cs Create3DObject contentsOutlineSimObject is null");
                            }
                            message.CreateObjectWpf(contentsOutlineSimObject, value =>
                            {
                                // A successful creation clears ConfigInfo.IsCreate. A failed or
                                // non-bool reply leaves it as it was, and the callback runs either
                                // way.
                                if (value is bool isCreateSuccess)
                                {
                                    if (isCreateSuccess)
                                    {
                                        contentsOutlineSimObject.ConfigInfo.IsCreate = false;
                                    }
                                }
                                callback?.Invoke(index + 1);
                            });
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                            callback?.Invoke(index + 1);
                        }
                    }

                    break;

                case Model.ObjectTypes.Camera:
                    var cobject = obj as Model.CameraObject;
                    try
                    {
                        if (cobject == null)
                        {
                            throw new InvalidOperationException("Utilities.cs Create3DObject cobject is null");
                        }
                        cobject.CameraAppearance.ViewType = "-";
                        // A non-zero texture handle in the reply is stored as TextureReceiver,
                        // whereas projectors and LED displays store theirs as TextureSender. A
                        // bool reply only advances the index.
                        message.CreateObjectWpf(cobject, result =>
                        {
                            if (result is bool) 
                            { 
                            }
                            else if (result is IntPtr) 
                            {
                                IntPtr texture = (IntPtr)result;
                                if (texture != IntPtr.Zero)
                                {
                                    cobject.TextureReceiver = texture;
                                }
                            }
                            callback?.Invoke(index + 1);
                        });
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        callback?.Invoke(index + 1);
                    }
                    break;

                case Model.ObjectTypes.StereoMatching:

                    // Stereo matching needs no follow-up; the reply is read as a bool, and the
                    // index advances whatever it holds.
                    message.CreateObjectWpf(obj, value =>
                    {
                        bool isCreateSuccess = (bool)value;

                        callback?.Invoke(index + 1);
                    });
                    break;

                case Model.ObjectTypes.StereoCamera:

                    // Stereo cameras are handled like stereo matching: the reply is read as a bool
                    // and only advances the index.
                    message.CreateObjectWpf(obj, value =>
                    {
                        bool isCreateSuccess = (bool)value;

                        callback?.Invoke(index + 1);
                    });
                    break;

                case Model.ObjectTypes.LedDisplay:
                    var ledDisplayObject = obj as Model.LedDisplayObject;
                    // The LED display's view type is set to SixViews before it is sent for
                    // creation.
                    ledDisplayObject.LedDisplayViewType = Model.LedDisplayViewType.SixViews;
                    message.CreateObjectWpf(obj, value =>
                    {
                        // Only a non-zero texture reply sets up the LED virtual device with the
                        // model name and that texture. A missing controller is logged, and the
                        // callback still runs.
                        if (value is IntPtr texture && texture != IntPtr.Zero)
                        {
                            ledDisplayObject.TextureSender = texture;
                            var ledDisplayController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedDisplayController, obj.ObjId) as LedDisplayController;
                            try
                            {
                                if (ledDisplayController == null)
                                {
                                    throw new InvalidOperationException("ObjectManager.cs CreateObjectWpf LedDisplayController is null");
                                }
                                ledDisplayController.SetupVirtualDevice(ledDisplayObject.ModelName, ledDisplayObject.TextureSender);
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                        callback?.Invoke(index + 1);
                    });
                    break;

                case Model.ObjectTypes.Structure:
                    var sobject = obj as Model.StructureObject;
                    try
                    {
                        if (sobject == null)
                        {
                            throw new InvalidOperationException("Utilities.cs Create3DObject sobject is null");
                        }
                        // The stored base map name is turned into a path by
                        // getPathFromFileNameByReload, using the Image kind, the object ID and the
                        // project file path. It is then given the Windows \\?\ prefix, which lifts
                        // the classic path length limit.
                        string BaseMapPath = "\\\\?\\" + getPathFromFileNameByReload(sobject.StructurePropertiesPrefab.BaseMapPath, "Image", sobject.ObjId, jsonFilePath);

                        sobject.StructurePropertiesPrefab.BaseMapPath = BaseMapPath;
                        // Imported models get the same treatment for their model file, using the
                        // Model kind instead.
                        if (sobject.StructurePrefab.StructureType == Model.StructureTypes.Import)
                        {
                            ((StructureImport)sobject.StructurePrefab).ModelFilePath = "\\\\?\\" + getPathFromFileNameByReload(((StructureImport)sobject.StructurePrefab).ModelFilePath, "Model", sobject.ObjId, jsonFilePath);
                        }
                        else if (sobject.StructurePrefab.StructureType == Model.StructureTypes.FloorDiagram)
                        {
                            StructureDiagram sd = (StructureDiagram)sobject.StructurePrefab;
                            Model.IIAVector3 vec = new Model.IIAVector3();
                            // Floor diagram sizes are divided by ten for the scaling. For example,
                            // Size_W 125 and Size_H 80 give 12.5 and 8 before GetNumberFloat2 is
                            // applied with 6. Y is left at the new vector's default.
                            vec.X = Utilities.GetNumberFloat2(sd.Size_W / 10.0f, 6);
                            vec.Z = Utilities.GetNumberFloat2(sd.Size_H / 10.0f, 6);
                            sobject.ConfigInfo.Scaling = vec;
                        }
                        message.CreateObjectWpf(sobject, value => 
                        {
                            bool isCreateSuccess = (bool)value;
                            // After the reply, the prefixed paths are reduced back to file names.
                            // The object therefore holds full paths only while the create message
                            // is being handled, and this reset happens whatever the result.
                            sobject.StructurePropertiesPrefab.BaseMapPath =  getFileNameFromPath(BaseMapPath);
                            if (sobject.StructurePrefab.StructureType == Model.StructureTypes.Import)
                            {
                                ((StructureImport)sobject.StructurePrefab).ModelFilePath = getFileNameFromPath(((StructureImport)sobject.StructurePrefab).ModelFilePath);
                            }
                            // Success clears ConfigInfo.IsCreate; a failed creation leaves it as
                            // it was.
                            if (isCreateSuccess)
                            {
                                sobject.ConfigInfo.IsCreate = false;
                            }
                            callback?.Invoke(index + 1);
                        });
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        callback?.Invoke(index + 1);
                    }

                    break;

                case Model.ObjectTypes.SceneChange:
                    message.CreateObjectWpf(obj, value =>
                    {
                        bool isCreateSuccess = (bool)value;
                        // The scene is enabled only after a successful creation, and on success the
                        // callback runs from that second message's reply.
                        if (isCreateSuccess)
                        {
                            var message = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
                            message.SceneIsEnabledWpf(obj.ObjId, true, value =>
                            {
                                callback?.Invoke(index + 1);
                            });
                        }
                        else
                        {
                            callback?.Invoke(index + 1);
                        }
                    });
                    break;

                case Model.ObjectTypes.ProjectorMaskingImage:
                    // The masking image needs no follow-up; the reply only advances the index.
                    message.CreateObjectWpf(obj, value =>
                    {
                        bool isCreateSuccess = (bool)value;
                        callback?.Invoke(index + 1);
                    });
                    break;

                default:
                    // Types without a case, such as Switcher, are not created here and just
                    // advance the index.
                    callback?.Invoke(index + 1);
                    break;
            }
        }
        else
        {
            // A null object also advances the index, so progress reporting does not stop at it.
            callback?.Invoke(index + 1);
        }
    }
    #endregion


    #region 共通

    /// <summary>
    /// オンサイトプロジェクトファイルのチェック
    /// </summary>
    public static void CheckReadJson_Onsite(string jsonFilePath, ref int result)
    {
        // result is written only on failure. A missing file or a usable one leaves the caller's
        // value untouched, while -1 marks a file that exists but cannot be loaded.
        if (File.Exists(jsonFilePath) == true)
        {
            Model.SaveDataOnsite? dataOnsite;
            try
            {
                // Any failure while reading or deserialising lands in the catch below, which shows
                // the break error dialog. So do a null result and a version outside the supported
                // range.
                dataOnsite = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.SaveDataOnsite>(System.IO.File.ReadAllText(jsonFilePath));
                if (dataOnsite == null)
                {
                    throw new NotSupportedException();
                }

                // Accepted versions run from SupportMinVersion to CurrentVersion inclusive. A file
                // saved with a version newer than CurrentVersion gets the same error as a corrupt
                // file.
                if (dataOnsite.DataVersion < Model.SaveDataVersion.SupportMinVersion || dataOnsite.DataVersion > Model.SaveDataVersion.CurrentVersion)
                {
                    throw new NotSupportedException();
                }
            }
            catch (Exception)
            {
                // ダイアログ
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                // -1 tells the caller the file must not be loaded, and the return skips the
                // remaining check.
                result = -1;
                return;
            }

            if (dataOnsite == null)
            {
                // ダイアログ
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                result = -1;
                return;
            }
        }
    }
    #endregion

}
