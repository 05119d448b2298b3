/*
 * Creates an on-site copy of a simulated content area. FmpContentsPairing builds a new virtual
 * content area and copies the master's outline, projector layouts, camera layouts, geometry
 * history and placement into it. In the copy, each master FMP output, projector and camera that
 * has a pairing id is replaced by its paired device. Before a paired device is attached to the new
 * area, an existing assignment of it in an earlier area is cleared and the matching Unlink helper
 * moves its tree node back. The matching Link helper then moves the node under the new area. The
 * Link and Unlink helpers only edit the left-pane tree in GeometryLeftViewModel._deviceCollection,
 * where root-level nodes are unassigned devices and nodes under a content area node are assigned
 * to it.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using GarvoLio.Data;

namespace LorviZa.ViewModels;

public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
{
    #region Contents Pairing with outpuoff FMPs

    /// <summary>
    /// Onsite Link the device to the contents
    /// </summary>
    /// <param name="fmpOutputId"></param>
    /// <param name="contentAreaId"></param>
    private void OnsiteFmpOutputLinkToContentArea(string fmpOutputId, string contentAreaId)
    {
        // unLinkResult takes the ref result of the content area search and is reused for the
        // parent search below; its value is never read.
        GeometryLeftViewModel.TreeNodeViewModel unLinkResult = null;
        GeometryLeftViewModel.TreeNodeViewModel fmpOutTree = null;
        GeometryLeftViewModel.TreeNodeViewModel fmpTargetTree = null;
        GeometryLeftViewModel.TreeNodeViewModel contentsTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, contentAreaId, ref unLinkResult);
        // The ref argument collects the node that contains the match, and fmpTargetTree is then
        // used as the FMP node the output is detached from.
        fmpOutTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, fmpOutputId, ref fmpTargetTree);
        if (fmpOutTree != null) //TreeView上のOutput
        {
            // The tree node only carries an id. The master data object is needed for ParentId,
            // which names the FMP the output belongs to.
            FmpOutput fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutTree.ObjectID) as FmpOutput;
            try
            {
                // An output node with no FmpOutput in master data is treated as fatal. The throw
                // is caught right below, so the shared error dialog and logging path runs.
                if (fmpOutput == null)
                {
                    #region end

                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));

                    #endregion
                }
            }
            catch (InvalidOperationException ex)
            {
                #region 予期しないエラー

                // Only an explicit false result shuts the application down. A true or null result
                // logs the error and returns without changing the tree.
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                                         null
                                       , ErrorCode.C_UnexpectedFatalerrorErrorCode
                                       , LanguageUtils.GetLanguageText("GL_Continue")
                                       , LanguageUtils.GetLanguageText("GL_End"));
                if (result != null && result == false)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                LogUtils.Error(ex);
                #endregion
                return;
            }
            
            // When the content area is missing or has no child list, nothing moves and the output
            // stays where it was.
            if (contentsTree != null && contentsTree.ChildDevice != null) //領域
            {
                // Looks for the output's FMP already placed under this content area, so several
                // outputs of one FMP share one FMP node there.
                GeometryLeftViewModel.TreeNodeViewModel parentTree = FindOnsiteObjectInTree(contentsTree.ChildDevice, fmpOutput.ParentId, ref unLinkResult);
                _statusChkSkipFlg = true;
                // The output is taken out of its current FMP node first, so it is not listed under
                // two parents once it is added below.
                if (fmpTargetTree.ChildDevice != null) //TreeView上のFMP
                {
                    if (fmpTargetTree.ChildDevice.Count > 0)
                    {
                        fmpTargetTree.ChildDevice.Remove(fmpOutTree);
                    }
                    // An FMP node left with no outputs is dropped from the root list. For example,
                    // an FMP with one output loses its only child here and leaves the unassigned
                    // area.
                    if (fmpTargetTree.ChildDevice.Count == 0)
                    {
                        GeometryLeftViewModel._deviceCollection.Remove(fmpTargetTree);
                    }
                }
                // No FMP node exists under the content area yet. A new node is built from the
                // master object of the node the output came from, and its children are cleared so
                // that only outputs linked to this area are added.
                if (parentTree == null)
                {
                    FmpObject baseObj = IIAController.Controller.MasterDataManager.Default.GetObject(fmpTargetTree.ObjectID) as FmpObject;
                    if (baseObj != null)
                    {
                        parentTree = OnsiteObject2DeviceInfo(baseObj);
                        if (parentTree.ChildDevice != null)
                        {
                            parentTree.ChildDevice.Clear();
                        }
                        contentsTree.ChildDevice.Add(parentTree);
                        contentsTree.IsExpaned = true;
                    }
                }
                // Attaches the output under its FMP inside the content area and expands that FMP
                // so the output is visible.
                if (parentTree != null)
                {
                    if (parentTree.ChildDevice != null)
                    {
                        parentTree.ChildDevice.Add(fmpOutTree);
                    }
                    parentTree.IsExpaned = true;
                }
                _statusChkSkipFlg = true;
            }
        }
    }

    /// <summary>
    /// Onsite Unlink the device from the contents
    /// </summary>
    /// <param name="fmpOutputId"></param>
    /// <param name="contentAreaId"></param>
    private void OnsiteFmpOutputUnlinkContentArea(string fmpOutputId, string contentAreaId)
    {
        GeometryLeftViewModel.TreeNodeViewModel ownerTree = null;
        GeometryLeftViewModel.TreeNodeViewModel fmpTargetTree = null;
        GeometryLeftViewModel.TreeNodeViewModel fmpOutTree = null;
        // Unlike the link path, the master output is looked up directly from the id, so the null
        // check runs before any tree search.
        FmpOutput fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutputId) as FmpOutput;
        // ownerTree only receives the ref argument and is overwritten by each search.
        GeometryLeftViewModel.TreeNodeViewModel contentsTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, contentAreaId, ref ownerTree);
        GeometryLeftViewModel.TreeNodeViewModel unLinkResult = null;

        try
        {
            if (fmpOutput == null)
            {
                #region end

                DebugInfo.GetLocation();
                throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));

                #endregion
            }
        }
        catch (InvalidOperationException ex)
        {
            #region 予期しないエラー

            bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                                     null
                                   , ErrorCode.C_UnexpectedFatalerrorErrorCode
                                   , LanguageUtils.GetLanguageText("GL_Continue")
                                   , LanguageUtils.GetLanguageText("GL_End"));
            if (result != null && result == false)
            {
                System.Windows.Application.Current.Shutdown();
            }
            LogUtils.Error(ex);
            #endregion
            return;
        }

        // Both searches are limited to the content area's subtree, so only this area's FMP and
        // output nodes are touched.
        if (contentsTree != null && contentsTree.ChildDevice != null)
        {
            fmpTargetTree = FindOnsiteObjectInTree(contentsTree.ChildDevice, fmpOutput.ParentId, ref ownerTree);
            fmpOutTree = FindOnsiteObjectInTree(contentsTree.ChildDevice, fmpOutput.ObjId, ref ownerTree);
            if (fmpOutTree != null && fmpTargetTree != null && fmpTargetTree.ChildDevice != null && fmpTargetTree.ChildDevice.Count > 0)
            {
                fmpTargetTree.ChildDevice.Remove(fmpOutTree);
            }
            // An FMP with no outputs left under this area is removed from the area's direct
            // children.
            if (fmpTargetTree != null && fmpTargetTree.ChildDevice != null && fmpTargetTree.ChildDevice.Count <= 0 && contentsTree != null)
            {
                contentsTree.ChildDevice.Remove(fmpTargetTree);
            }
        }
        // Looks for an FMP node with the same parent id in the root collection, so the output
        // rejoins the unassigned FMP.
        unLinkResult = FindOnsiteObjectInRootNode(GeometryLeftViewModel._deviceCollection, fmpOutput.ParentId);

        // When no such node exists, one is built from the FMP master object, emptied and added to
        // the root list.
        if (unLinkResult == null)
        {
            FmpObject baseObj = IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutput.ParentId) as FmpObject;
            if (baseObj != null)
            {
                unLinkResult = OnsiteObject2DeviceInfo(baseObj);
                if (unLinkResult.ChildDevice != null)
                {
                    unLinkResult.ChildDevice.Clear();
                }
                GeometryLeftViewModel._deviceCollection.Add(unLinkResult);
            }
        }
        // The output node is only re-added when it was found under the content area. If it was
        // not, the root FMP node can be created without it.
        if (unLinkResult != null && unLinkResult.ChildDevice != null && fmpOutTree != null)
        {
            unLinkResult.ChildDevice.Add(fmpOutTree);
        }
    }

    /// <summary>
    ///  Onsite Link the projector to the contents
    /// </summary>
    /// <param name="projectorId"></param>
    /// <param name="contentAreaId"></param>
    private void OnsiteProjectorLinkToContentArea(string projectorId, string contentAreaId)
    {
        GeometryLeftViewModel.TreeNodeViewModel linkResult = null;
        // linkResult receives the ref argument of both searches and is not read.
        GeometryLeftViewModel.TreeNodeViewModel projectorTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, projectorId, ref linkResult);
        GeometryLeftViewModel.TreeNodeViewModel contentsTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, contentAreaId, ref linkResult);
        if (projectorTree != null)
        {
            // Only the root collection is edited here. FmpContentsPairing therefore calls the
            // unlink helper first, which puts a node assigned to another area back at root before
            // this removes it.
            GeometryLeftViewModel._deviceCollection.Remove(projectorTree);
        }
        if (contentsTree != null)
        {
            if (contentsTree.ChildDevice != null && projectorTree != null)
            {
                contentsTree.ChildDevice.Add(projectorTree);
            }
            // Expands the content area so its newly added child is shown.
            contentsTree.IsExpaned = true;
        }
    }

    /// <summary>
    /// Onsite Unlink the projector from the contents
    /// </summary>
    /// <param name="projectorId"></param>
    /// <param name="contentAreaId"></param>
    private void OnsiteProjectorUnlinkContentArea(string projectorId, string contentAreaId)
    {
        GeometryLeftViewModel.TreeNodeViewModel ownerTree = null;
        GeometryLeftViewModel.TreeNodeViewModel projectorTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, projectorId, ref ownerTree);
        GeometryLeftViewModel.TreeNodeViewModel contentsTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, contentAreaId, ref ownerTree);
        // Detaches the projector from this content area, then returns it to root, the unassigned
        // position.
        if (contentsTree != null && contentsTree.ChildDevice != null && projectorTree != null)
        {
            contentsTree.ChildDevice.Remove(projectorTree);
        }
        if (projectorTree != null)
        {
            // Adds the node to root whenever it was found anywhere in the tree, not only when it
            // was under this content area.
            GeometryLeftViewModel._deviceCollection.Add(projectorTree);
        }
    }

    /// <summary>
    ///  Onsite Link the camera to the contents
    /// </summary>
    /// <param name="cameraId"></param>
    /// <param name="contentAreaId"></param>
    private void OnsiteCameraLinkToContentArea(string cameraId, string contentAreaId)
    {
        GeometryLeftViewModel.TreeNodeViewModel linkResult = null;
        // Same flow as the projector link: the camera is removed from root, placed under the
        // content area, and the area is expanded.
        GeometryLeftViewModel.TreeNodeViewModel cameraTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, cameraId, ref linkResult);
        GeometryLeftViewModel.TreeNodeViewModel contentsTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, contentAreaId, ref linkResult);
        if (cameraTree != null)
        {
            GeometryLeftViewModel._deviceCollection.Remove(cameraTree);
        }
        if (contentsTree != null)
        {
            if (contentsTree.ChildDevice != null && cameraTree != null)
            {
                contentsTree.ChildDevice.Add(cameraTree);
            }
            contentsTree.IsExpaned = true;
        }
    }

    /// <summary>
    /// Onsite Unlink the camera from the contents
    /// </summary>
    /// <param name="cameraId"></param>
    /// <param name="contentAreaId"></param>
    private void OnsiteCameraUnlinkContentArea(string cameraId, string contentAreaId)
    {
        GeometryLeftViewModel.TreeNodeViewModel ownerTree = null;
        GeometryLeftViewModel.TreeNodeViewModel cameraTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, cameraId, ref ownerTree);
        GeometryLeftViewModel.TreeNodeViewModel contentsTree = FindOnsiteObjectInTree(GeometryLeftViewModel._deviceCollection, contentAreaId, ref ownerTree);
        // Detaches the camera from this content area and returns it to the root list.
        if (contentsTree != null && contentsTree.ChildDevice != null && cameraTree != null)
        {
            contentsTree.ChildDevice.Remove(cameraTree);
        }
        if (cameraTree != null)
        {
            GeometryLeftViewModel._deviceCollection.Add(cameraTree);
        }
    }

    #endregion

    /// <summary>
    /// Copies the simulator content area objId into a new on-site virtual content area and
    /// reassigns paired devices to it. This changes both master data and the device tree.
    /// </summary>
    private void FmpContentsPairing(string objId)
    {
        // Fetched before the new area is created. The loops below scan this list for areas that
        // already hold a paired device.
        List<ContentsOutlineObject> allContents = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
        ContentsOutlineSimObject masterContentsOutlineObj = IIAController.Controller.MasterDataManager.Default.GetObject(objId) as ContentsOutlineSimObject;
        // Only a ContentsOutlineSimObject is copied; any other object leaves the method without
        // effect.
        if (masterContentsOutlineObj != null)
        {
            // Creates the virtual content area and returns its id, which becomes the parent of
            // every copied projector and camera layout.
            string recvObjId = AddOnsiteContentArea(ContentsOutlineTypes.C_Virtual);
            // A direct cast, so an id that resolves to another type throws InvalidCastException.
            ContentsOutlineObject newContentsOutlineObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(recvObjId);
            newContentsOutlineObj.NumV = masterContentsOutlineObj.NumV;
            newContentsOutlineObj.NumH = masterContentsOutlineObj.NumH;
            foreach (ContentsOutlinePoint outPoint in masterContentsOutlineObj.ContetnsOutlinePointList)
            {
                // Each point is added through DeepClone rather than shared with the master list.
                newContentsOutlineObj.ContetnsOutlinePointList.Add(outPoint.DeepClone());
            }
            // ContentsId is set to the new area's id, not copied. The layout list is cleared and
            // rebuilt below, with one new PjLayout per master layout.
            newContentsOutlineObj.PjLayoutInfo.ContentsId = recvObjId;
            newContentsOutlineObj.PjLayoutInfo.LayoutType = masterContentsOutlineObj.PjLayoutInfo.LayoutType;
            newContentsOutlineObj.PjLayoutInfo.PjLayoutNumH = masterContentsOutlineObj.PjLayoutInfo.PjLayoutNumH;
            newContentsOutlineObj.PjLayoutInfo.PjLayoutNumV = masterContentsOutlineObj.PjLayoutInfo.PjLayoutNumV;
            newContentsOutlineObj.PjLayoutInfo.PjLayoutNumS = masterContentsOutlineObj.PjLayoutInfo.PjLayoutNumS;
            newContentsOutlineObj.PjLayoutInfo.PjLayoutList.Clear();

            // pjLayoutKeyValues maps each master PjLayout id to its new id so camera layouts can
            // translate their projector references. pjGeoStorageType collects each paired
            // projector id with value 0 for the first geometry history entry.
            Dictionary<string, string> pjLayoutKeyValues = new Dictionary<string, string>();
            Dictionary<string, int> pjGeoStorageType = new Dictionary<string, int>();
            foreach (PjLayout pjLayout in masterContentsOutlineObj.PjLayoutInfo.PjLayoutList)
            {
                PjLayout newPjLayout = new PjLayout();
                // Each copied layout gets a freshly generated object id instead of the master's.
                newPjLayout.ObjId = IIAObjectFactory.Default.GenerateObjectId();
                newPjLayout.StartX = pjLayout.StartX;
                newPjLayout.StartY = pjLayout.StartY;
                newPjLayout.LayoutWidth = pjLayout.LayoutWidth;
                newPjLayout.LayoutHeight = pjLayout.LayoutHeight;
                newPjLayout.Rotation = pjLayout.Rotation;
                newPjLayout.ObjName = pjLayout.ObjName;
                // ObjNameHV is recomputed from the name and the new area's horizontal and vertical
                // counts, which were copied from the master just above.
                newPjLayout.ObjNameHV = LorviZa.Utilities.Utilities.GetNameHV(pjLayout.ObjName, newContentsOutlineObj.PjLayoutInfo.PjLayoutNumH, newContentsOutlineObj.PjLayoutInfo.PjLayoutNumV);
                newPjLayout.ParentId = recvObjId;
                // Dictionary.Add throws ArgumentException on a repeated master layout id.
                pjLayoutKeyValues.Add(pjLayout.ObjId, newPjLayout.ObjId);
                // Slot 0 of DevicseID holds the layout's FMP output; a missing or empty entry
                // means no output is assigned.
                if (pjLayout.DevicseID.Count > 0 && !string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                {
                    // Direct cast: a non-output object at this id throws InvalidCastException.
                    FmpOutput masterFmpOut = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(pjLayout.DevicseID[0]);
                    // Without a pairing id, nothing is added, and the new layout keeps an empty
                    // DevicseID list.
                    if (!string.IsNullOrEmpty(masterFmpOut.PairingID))
                    {
                        newPjLayout.DevicseID.Add(masterFmpOut.PairingID);
                        bool bFindFmp = false;
                        //・Outputを既にアサインしていないか確認する。
                        //ペアリングコンテンツ追加された時、もし既ペア挟んだ、コンテンツのFMP割り当ては変更あるから、先に変更

                        //既FMP割り当てしたコンテンツを探す
                        foreach (var c in allContents)
                        {
                            // Only virtual areas are searched. The first layout whose slot 0 holds
                            // the paired output is cleared and unlinked, and the search stops, so
                            // at most one earlier assignment is undone.
                            if (c.ContentsOutlineTypes == ContentsOutlineTypes.C_Virtual)
                            {
                                foreach (var pj in c.PjLayoutInfo.PjLayoutList)
                                {
                                    if (pj.DevicseID.Count > 0 && !string.IsNullOrEmpty(pj.DevicseID[0]) && masterFmpOut.PairingID.Equals(pj.DevicseID[0]))
                                    {
                                        //出力先の割り当て変更する。
                                        pj.DevicseID[0] = string.Empty;
                                        //画面のマスタ構造変更、FMPの下に出力がなくなったら、FMPを画面上の出力（リストの底辺）へ変更
                                        OnsiteFmpOutputUnlinkContentArea(masterFmpOut.PairingID, c.ObjId);
                                        bFindFmp = true;
                                        break;
                                    }
                                }
                                if (bFindFmp)
                                {
                                    break;
                                }
                            }
                        }
                        //画面のマスタ構造変更、FMPの下に出力がなくなったら、FMPを画面上の出力（リストの底辺）へ変更
                        OnsiteFmpOutputLinkToContentArea(masterFmpOut.PairingID, recvObjId);
                    }
                    // Looks up the paired output to get its object space path for the geometry
                    // file copy.
                    FmpOutput pairingFmpOutput = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(masterFmpOut.PairingID);
                    string masterObjSpace = LorviZa.Controller.ProjectManager.GetInstance().GetObjectSpace(masterFmpOut) + "manual_Geo.obj";
                    string geoObjSpace = LorviZa.Controller.ProjectManager.GetInstance().GetObjectSpace(pairingFmpOutput) + "manual_Geo.obj";
                    // manual_Geo.obj is copied from the master output's object space to the paired
                    // output's, overwriting an existing file. Copy errors are swallowed so the
                    // pairing goes on.
                    if (File.Exists(masterObjSpace))
                    {
                        try
                        {
                            File.Copy(masterObjSpace, geoObjSpace, true);
                        }
                        catch
                        { }
                    }
                }
                // Slot 0 of DevicseSubID holds the layout's projector, which is handled like the
                // FMP output above.
                if (pjLayout.DevicseSubID.Count > 0 && !string.IsNullOrEmpty(pjLayout.DevicseSubID[0]))
                {
                    ProjectorObject masterProjector = (ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(pjLayout.DevicseSubID[0]);
                    // Direct cast: a non-projector object at this id throws InvalidCastException.
                    if (!string.IsNullOrEmpty(masterProjector.PairingID))
                    {
                        newPjLayout.DevicseSubID.Add(masterProjector.PairingID);
                        // Records the paired projector for the first history entry, then points
                        // its ParentId at the new layout. Dictionary.Add throws if the same paired
                        // projector comes from a second layout.
                        pjGeoStorageType.Add(masterProjector.PairingID, 0);
                        ((ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(masterProjector.PairingID)).ParentId = newPjLayout.ObjId;
                        //マスタプロ属性更新する。プロジェクター側実アセッとを再割り当て
                        bool bFindProjector = false;
                        //プロジェクター割り当てしたコンテンツを探す
                        foreach (var c in allContents)
                        {
                            foreach (var pj in c.PjLayoutInfo.PjLayoutList)
                            {
                                // Virtual areas keep the projector in DevicseSubID slot 0, while
                                // physical areas can list it at any index of DevicseID, so both
                                // shapes are checked.
                                if (c.ContentsOutlineTypes == ContentsOutlineTypes.C_Virtual)
                                {
                                    // Layouts with an empty sub id list are skipped so index 0 is
                                    // never read on an empty list.
                                    if (pj.DevicseSubID.Count == 0)
                                    {
                                        continue;
                                    }
                                    if (!string.IsNullOrEmpty(pj.DevicseSubID[0]) && masterProjector.PairingID.Equals(pj.DevicseSubID[0]))
                                    {
                                        //出力先の割り当て変更する。
                                        pj.DevicseSubID[0] = string.Empty;
                                        //画面のマスタ構造変更、プロジェクターの下に出力がなくなったら、プロジェクターを画面上の出力（リストの底辺）へ変更
                                        OnsiteProjectorUnlinkContentArea(masterProjector.PairingID, c.ObjId);
                                        bFindProjector = true;
                                        break;
                                    }
                                }
                                else if (c.ContentsOutlineTypes == ContentsOutlineTypes.C_Physical)
                                {
                                    for (int i = 0; i < pj.DevicseID.Count; i++)
                                    {
                                        // Every index of a physical layout's DevicseID list is
                                        // compared; the first match is cleared and the projector
                                        // node is unlinked from that area.
                                        if (!string.IsNullOrEmpty(pj.DevicseID[i]) && masterProjector.PairingID.Equals(pj.DevicseID[i]))
                                        {
                                            //出力先の割り当て変更する。
                                            pj.DevicseID[i] = string.Empty;
                                            //画面のマスタ構造変更、プロジェクターの下に出力がなくなったら、プロジェクターを画面上の出力（リストの底辺）へ変更
                                            OnsiteProjectorUnlinkContentArea(masterProjector.PairingID, c.ObjId);
                                            bFindProjector = true;
                                            break;
                                        }
                                    }
                                }
                                // The flag carries the first match out through the layout loop and
                                // then the area loop, so at most one earlier assignment is undone.
                                if (bFindProjector)
                                {
                                    break;
                                }
                            }
                            if (bFindProjector)
                            {
                                break;
                            }
                        }
                        //画面のマスタ構造変更、プロジェクターの下に出力がなくなったら、プロジェクターを画面上の出力（リストの底辺）へ変更
                        OnsiteProjectorLinkToContentArea(masterProjector.PairingID, recvObjId);
                    }
                }
                newContentsOutlineObj.PjLayoutInfo.PjLayoutList.Add(newPjLayout);
            }
            // Camera counts are copied, and the camera layout list is rebuilt below from the
            // master's entries.
            newContentsOutlineObj.CamLayoutInfo.CamNum = masterContentsOutlineObj.CamLayoutInfo.CamNum;
            newContentsOutlineObj.CamLayoutInfo.CamLayoutNumV = masterContentsOutlineObj.CamLayoutInfo.CamLayoutNumV;
            newContentsOutlineObj.CamLayoutInfo.CamLayoutNumH = masterContentsOutlineObj.CamLayoutInfo.CamLayoutNumH;
            newContentsOutlineObj.CamLayoutInfo.CamLayoutList.Clear();
            foreach (CamLayout camLayout in masterContentsOutlineObj.CamLayoutInfo.CamLayoutList)
            {
                CamLayout newCamlayout = new CamLayout();
                // A layout without a camera, or whose camera has no pairing id, is still added as
                // an empty CamLayout. This keeps the new list the same length and order as the
                // master's, which the history copy at index 0 depends on.
                if (!string.IsNullOrEmpty(camLayout.CameraID))
                {
                    // Direct cast: a non-camera object at this id throws InvalidCastException.
                    CameraObject masterCamObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                    if (!string.IsNullOrEmpty(masterCamObj.PairingID))
                    {
                        newCamlayout.CameraID = masterCamObj.PairingID;
                        newCamlayout.ParentId = newContentsOutlineObj.ObjId;
                        // Projector references are translated through pjLayoutKeyValues, and ids
                        // with no mapping are dropped. For example, master [A, B, X] with A->A1
                        // and B->B1 becomes [A1, B1].
                        foreach(string masterPjObj in camLayout.PjObjIdList)
                        {
                            if(pjLayoutKeyValues.ContainsKey(masterPjObj))
                            {
                                string pairingPjObj = pjLayoutKeyValues[masterPjObj];
                                newCamlayout.PjObjIdList.Add(pairingPjObj);
                            }
                        }
                        // The UI projector list is translated the same way, so both lists refer to
                        // layouts of the new area.
                        foreach (string masterPjObj in camLayout.UiPjObjIdList)
                        {
                            if (pjLayoutKeyValues.ContainsKey(masterPjObj))
                            {
                                string pairingPjObj = pjLayoutKeyValues[masterPjObj];
                                newCamlayout.UiPjObjIdList.Add(pairingPjObj);
                            }
                        }

                        bool bFindCamera = false;
                        //カメラ割り当てしたコンテンツを探す
                        foreach (var c in allContents)
                        {
                            // Every area of any type is searched. The first camera layout holding
                            // the paired camera loses its camera and both projector lists before
                            // its tree node is moved.
                            foreach (var cm in c.CamLayoutInfo.CamLayoutList)
                            {
                                if (masterCamObj.PairingID.Equals(cm.CameraID))
                                {

                                    //出力先の割り当て変更する。
                                    cm.CameraID = string.Empty;
                                    cm.PjObjIdList.Clear();
                                    cm.UiPjObjIdList.Clear();
                                    //画面のマスタ構造変更、カメラの下に出力がなくなったら、カメラを画面上の入力（リストの頂上）へ変更
                                    OnsiteCameraUnlinkContentArea(masterCamObj.PairingID, c.ObjId);
                                    bFindCamera = true;
                                    break;
                                }
                            }
                            if (bFindCamera)
                            {
                                break;
                            }
                        }
                        // Moves the camera node under the new area after any earlier area has
                        // released it.
                        OnsiteCameraLinkToContentArea(masterCamObj.PairingID, recvObjId);
                    }
                }
                newContentsOutlineObj.CamLayoutInfo.CamLayoutList.Add(newCamlayout);
            }

            //ジオメトリ履歴設定
            if (masterContentsOutlineObj.CamLayoutInfo.CamLayoutList != null && masterContentsOutlineObj.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                // Only the master's first camera layout history is copied, into the new first
                // layout. Each entry is cloned, and the first entry's PjGeoStorageType is replaced
                // by pjGeoStorageType itself, the same dictionary instance and not a copy.
                for (int i = 0; i < masterContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count; i++)
                {
                    AutoAdjustHistory aah = masterContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[i].DeepClone();
                    if (i == 0)
                    {
                        aah.PjGeoStorageType = pjGeoStorageType;
                    }
                    newContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.Add(aah);
                }
                // The selected index is copied as is and used to pick LatestGeoHistory. For
                // example, with 3 copied entries and index 2, LatestGeoHistory becomes the third
                // clone.
                if(newContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count > 0)
                {
                    newContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = masterContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex;
                    newContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory = newContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[newContentsOutlineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex];
                }
                // The history folder under the workspace is named after the content area id, so
                // the master's folder is copied to a folder named after the new area's id.
                string sourceDir = LorviZa.Controller.ProjectManager.GetInstance().GetWorkspace() + "\\" + masterContentsOutlineObj.ObjId + "\\AutoAdustHistory";
                string destDir = LorviZa.Controller.ProjectManager.GetInstance().GetWorkspace() + "\\" + newContentsOutlineObj.ObjId + "\\AutoAdustHistory";
                LorviZa.Utilities.Utilities.CopyDirectory(sourceDir, destDir, true);
            }
            //コンテンツ位置設定
            newContentsOutlineObj.PjLayoutInfo.ContentsStartX = masterContentsOutlineObj.PjLayoutInfo.ContentsStartX;
            // The content's start position, size, rotation and type are copied from the master
            // last, after layouts and history.
            newContentsOutlineObj.PjLayoutInfo.ContentsStartY = masterContentsOutlineObj.PjLayoutInfo.ContentsStartY;
            newContentsOutlineObj.PjLayoutInfo.ContentsLayoutWidth = masterContentsOutlineObj.PjLayoutInfo.ContentsLayoutWidth;
            newContentsOutlineObj.PjLayoutInfo.ContentsLayoutHeight = masterContentsOutlineObj.PjLayoutInfo.ContentsLayoutHeight;
            newContentsOutlineObj.PjLayoutInfo.ContentsRotation = masterContentsOutlineObj.PjLayoutInfo.ContentsRotation;
            newContentsOutlineObj.PjLayoutInfo.ContentsType = masterContentsOutlineObj.PjLayoutInfo.ContentsType;
        }
    }
}
