/*
 * Keeps the 3D simulator device tree in step with link, unlink and show/hide messages received
 * through the CommunityToolkit WeakReferenceMessenger. RegisterEvent subscribes each message type
 * to a handler. The link handlers switch on LinkTo to a pair of methods that move
 * TreeNodeViewModel nodes between the root DeviceCollection, content-area nodes, FMP nodes and FMP
 * output nodes. Nodes are found with FindObjectInTree and FindObjectInRootNode on the shared
 * DeviceCollection, while device data such as parent ids comes from MasterDataManager.Default.
 * Many moves end with RefreshTreeVisibility, and the FMP, FMP projector and camera handlers then
 * recompute pairing state on the root Projector and Fmp nodes.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Model;
using SharpCompress.Common;
using Wpf.Ui;
using IIAController;
using LorviZa.Service;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows;
using static LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel;
using Newtonsoft.Json.Linq;
using static System.Net.Mime.MediaTypeNames;
using System.Runtime.CompilerServices;

using IIAController.Controller;
using GarvoLio.Enumeration;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// Define ViewModel object
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {

        #region Event Handler
        /// <summary>
        /// Setting the event
        /// </summary>
        private void RegisterEvent()
        {
            // Every registration uses this instance as the recipient of the weak messenger.
            // CommunityToolkit throws when the same message type and token are registered twice
            // for one recipient, so RegisterEvent must run only once per instance.
            WeakReferenceMessenger.Default.Register<ProjectorLinkToContenArea>(this, (recipient, message) =>
            {
                OnProjectorLinkToContentArea(message);
            });

            // FmpOutLinkToContenArea sent without a token reaches only this handler, which moves
            // FMP output nodes. The same message type sent with the
            // FMPProjectorOutLinkToContenAreaSim token reaches only the next registration, which
            // moves a projector under an FMP output.
            WeakReferenceMessenger.Default.Register<FmpOutLinkToContenArea>(this, (recipient, message) =>
            {
                OnFMPLinkToContentArea(message);
            });
            WeakReferenceMessenger.Default.Register<FmpOutLinkToContenArea, string>(this, MessageToken.FMPProjectorOutLinkToContenAreaSim, (o, m) =>
            {
                fmpProjectorOutLinkToContenArea(m);
            });
            WeakReferenceMessenger.Default.Register<CameraLinkToContenArea>(this, (recipient, message) =>
            {
                OnCameraLinkToContentArea(message);
            });
            WeakReferenceMessenger.Default.Register<FmpOutputShowMessage>(this, (recipient, message) =>
            {
                OnFmpOutputShowChange(message);
            });

            WeakReferenceMessenger.Default.Register<ProjectorShowMessage>(this, (recipient, message) =>
            {
                OnProjectorShowChange(message);
            });

            //auto projector
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustStart, (o, m) =>
            {
                // Auto adjustment locks the tree top, the view settings and the scene controls.
                // The chained assignment sets TreeViewTopEnable and ViewSetEnable to false, then
                // CanEnable and SceneIsEnabled copy that false value in turn.
                TreeViewTopEnable = ViewSetEnable = false;
                CanEnable = TreeViewTopEnable;
                SceneIsEnabled = CanEnable;
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustEnd, (o, m) =>
            {
                TreeViewTopEnable = ViewSetEnable = true;
                CanEnable= TreeViewTopEnable;

                // The other three flags always return to true, but SceneIsEnabled is restored only
                // when the viewport is WORLD or USER1 and the view mode is TAB. In every other
                // combination it stays false after the adjustment ends.
                if (CommonGlobal.VPViewType == ViewPortType.WORLD || CommonGlobal.VPViewType == ViewPortType.USER1)

                {
                    if (CommonGlobal.VSViewMode == ViewModeType.TAB)
                    {
                        SceneIsEnabled = true;
                    }
                }
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.Open3DSceneControl, (o, m) =>
            {
                // The chain is evaluated as (CanEnable == TreeViewTopEnable) == ViewSetEnable.
                // With all three true this gives true == true, so it passes. With all three false,
                // as during auto adjustment, it gives true == false, so the scene stays disabled.
                if (CommonGlobal.VSViewMode == ViewModeType.TAB && CanEnable == TreeViewTopEnable == ViewSetEnable)
                {
                    SceneIsEnabled = true;
                }
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.Close3DSceneControl, (o, m) =>
            {
                // When the colour of IsSceneClick equals the first literal, the brush is replaced
                // with one of the second literal and the right panel is navigated to EmptyPage.
                // Scene enablement and card expansion are cleared whether or not the colour
                // matched.
                if (IsSceneClick.Color == (Color)ColorConverter.ConvertFromString("#FF204652"))
                {
                    IsSceneClick = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#353535"));
                    PageUtilities.RightPanelNavigatePage("EmptyPage", "",false);
                }
                SceneIsEnabled = false;
                SceneCardIsExpanded = false;
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsProjectorUpdateStack, (r, m) =>
            {
                // Only an update for the currently selected object rebuilds the stack list;
                // messages carrying any other id are ignored.
                if (_selectedObjId == m)
                {
                    UpdateStackList();
                }
            });
        }

       

        /// <summary>
        /// Processing of the Projector and ContentArea link/unlink process
        /// </summary>
        /// <param name="command"></param>
        private void OnProjectorLinkToContentArea(ProjectorLinkToContenArea command)
        {
            if (command.LinkTo) {
                ProjectorLinkToContentArea(command.ProjectorId, command.ContentAreaId);
            } else {
                ProjectorUnlinkContentArea(command.ProjectorId, command.ContentAreaId);
            }
        }
        /// <summary>
        /// Moves a projector node off the tree root and into the children of the content-area node.
        /// Both searches write into the same parentNode ref slot, and its value is not used
        /// afterwards.
        /// </summary>
        public void ProjectorLinkToContentArea(string projectorId, string contentAreaId)
        {
            TreeNodeViewModel? parentNode = null;
            // Find Projector node 
            var projectorTreeNode = FindObjectInTree(DeviceCollection, projectorId, ref parentNode, TreeTypes.TreeView3DSim);

            // Find the area node and group node
            var contentAreaTreeNode = FindObjectInTree(DeviceCollection, contentAreaId, ref parentNode, TreeTypes.TreeView3DSim);

            // Remove on the root collection does nothing when the projector is not a root node,
            // for example when it is already nested under another area.
            if (projectorTreeNode != null)
            {
                //Remove Projector from Tree
                DeviceCollection.Remove(projectorTreeNode);
            }

            // If the area is not found, the projector has already been taken off the root and is
            // not inserted anywhere else.
            if (contentAreaTreeNode != null)
            {
                //Bind Projector To new Group/Area
                if (contentAreaTreeNode.ChildDevice != null && projectorTreeNode != null)
                {
                    contentAreaTreeNode.ChildDevice.Add(projectorTreeNode);
                }
                contentAreaTreeNode.IsExpaned = true;
            }
        }

        /// <summary>
        /// Reverses the link: the projector is taken out of the area's children and appended to the
        /// root, then RefreshTreeVisibility recomputes what is shown.
        /// </summary>
        public void ProjectorUnlinkContentArea(string projectorId, string contentAreaId)
        {
            TreeNodeViewModel? parentNode = null;
            // Find Projector node 
            var projectorTreeNode = FindObjectInTree(DeviceCollection, projectorId, ref parentNode, TreeTypes.TreeView3DSim);

            // Find the area node and group node
            var contentAreaTreeNode = FindObjectInTree(DeviceCollection, contentAreaId, ref parentNode, TreeTypes.TreeView3DSim);

            //Remove Projector from Group/Area
            if (contentAreaTreeNode != null)
            {
                if (contentAreaTreeNode.ChildDevice != null && contentAreaTreeNode.ChildDevice.Count > 0 && projectorTreeNode != null)
                {
                    contentAreaTreeNode.ChildDevice.Remove(projectorTreeNode);
                }
            }

            //Add Projector to Tree.
            if (projectorTreeNode!=null)
            {
                // The projector is appended to the root whenever it was found at all, whether or
                // not it was a child of the given area.
                DeviceCollection.Add(projectorTreeNode);
            }

            RefreshTreeVisibility();

        }


        /// <summary>
        /// Processing of the FMP and ContentArea link/unlink process
        /// </summary>
        /// <param name="command"></param>
        private void OnFMPLinkToContentArea(FmpOutLinkToContenArea command)
        {
            if (command.LinkTo) {
                FMPLinkToContentArea(command.FmpOutputId, command.ContentAreaId);
            } else {
                FMPUnlinkContentArea(command.FmpOutputId, command.ContentAreaId);
            }
            
            // Refresh the visuals in the tree after FMP link/unlink to display correct visibility of the pane on the screen
            DeviceCollection.ToList().ForEach(item =>
            {
                // Only root nodes of type Projector or Fmp are touched. A fully paired item gets
                // pairing disabled and its PairingType reset to NotPaired; any other item gets
                // pairing re-enabled. ToList yields a List so that ForEach can run over a copy of
                // the root collection.
                if (item.DeviceType == ObjectTypes.Projector || item.DeviceType == ObjectTypes.Fmp)
                {
                    if (IsCurrentItemFullyPaired(item))
                    {
                        item.PairingIsEnabled = false;
                        item.PairingType = PairingTypes.NotPaired;
                    }
                    else
                    {
                        item.PairingIsEnabled = true;
                    }
                }
                
            });
            
        }

        /// <summary>
        /// Update FMPOut end pj
        /// </summary>
        /// <param name="fmpid"></param>
        public void FMPUpdateFmpOutPut(string fmpid)
        {
            // This is a direct cast, so an object that is not an FmpObject throws
            // InvalidCastException here.
            var currenItem = (FmpObject)MasterDataManager.Default.GetObject(fmpid);
            TreeNodeViewModel? parentNode = null;
            TreeNodeViewModel? findItem = null;
            findItem = FindObjectInTree(DeviceCollection, fmpid, ref parentNode, TreeTypes.TreeView3DSim);
            if (findItem != null)
            {
                //Remove project moved to UnLink project group
                if (findItem.ChildDevice != null)
                {
                    // Projectors under the old output nodes are first moved to the root by
                    // FmpOutPutUpdatePj. This must happen before Clear, or they would leave the
                    // tree together with their output nodes. The loop changes only each output's
                    // own children and DeviceCollection, not the findItem.ChildDevice it iterates.
                    foreach (var item in findItem.ChildDevice)
                    {
                        FmpOutPutUpdatePj(item.ObjectID);
                    }
                    findItem.ChildDevice.Clear();

                    // Rebuilds one output node for each id in the FMP's FmpOutputs, in list order,
                    // each with an empty child collection, so no projector is reattached here. An
                    // FMP with three output ids ends with exactly three empty output nodes.
                    for (int i = 0; i < currenItem.FmpOutputs.Count; i++)
                    {
                        FmpOutput fmpOutput = (FmpOutput)MasterDataManager.Default.GetObject(currenItem.FmpOutputs[i]);
                        TreeNodeViewModel deviceInfo = new TreeNodeViewModel();
                        deviceInfo.TreeType = TreeTypes.TreeView3DSim;
                        deviceInfo.ObjectID = fmpOutput.ObjId;
                        deviceInfo.DeviceName = fmpOutput.ObjName;
                        deviceInfo.IpAddress = fmpOutput.FmpInfo.IpAddress;
                        deviceInfo.DeviceType = ObjectTypes.FmpOutput;
                        deviceInfo.PairingIsEnabled = fmpOutput.PairingIsEnabled;
                        deviceInfo.IsSupportPairing = fmpOutput.IsSupportPairing;
                        var childDevice = new ObservableCollection<TreeNodeViewModel>();
                        deviceInfo.ChildDevice = childDevice;
                        findItem.ChildDevice.Add(deviceInfo);
                    }
                }
            }
            RefreshTreeVisibility();

        }

        /// <summary>
        ///  FmpOutPut Update Pj
        /// </summary>
        /// <param name="fmpOutputId"></param>
        public void FmpOutPutUpdatePj(string fmpOutputId)
        {

            //Obtain the Tree root node
            TreeNodeViewModel? parentNode = null;

            // Find the Pj node
            TreeNodeViewModel? outputNode = null;
            TreeNodeViewModel? projectorNode = null;
            // Only the first child of the output is moved to the root, so one projector per output
            // is expected. With two children, the second one stays under the output.
            outputNode = FindObjectInTree(DeviceCollection, fmpOutputId, ref parentNode, TreeTypes.TreeView3DSim);
            if (outputNode != null)
            {
                if (outputNode.ChildDevice != null)
                {
                    if (outputNode.ChildDevice.Count() > 0)
                    {
                        projectorNode = outputNode.ChildDevice[0];
                        outputNode.ChildDevice.Remove(projectorNode);
                        DeviceCollection.Add(projectorNode);
                    }
                }
            }

            // This runs even when the output is not found. FMPUpdateFmpOutPut therefore triggers
            // it once per old output and once more at its own end.
            RefreshTreeVisibility();
        }

        /// <summary>
        /// FMP link
        /// </summary>
        /// <param name="fmpOutputId"></param>
        /// <param name="contentAreaId"></param>
        public void FMPLinkToContentArea(string fmpOutputId, string contentAreaId)
        {
            // Moves an FMP output from the FMP node that holds it into a node for that FMP under
            // the content area. The FMP node under the area is created the first time one of its
            // outputs is linked there.
            TreeNodeViewModel? parentNode = null;
            TreeNodeViewModel? outputNode = null;
            TreeNodeViewModel? groupNode = null;

            // Find the area node and group node
            var ContentAreaTreeNode = FindObjectInTree(DeviceCollection, contentAreaId, ref parentNode, TreeTypes.TreeView3DSim);
            // groupNode receives the node that contains the output, which is the FMP group the
            // output is removed from below.
            outputNode = FindObjectInTree(DeviceCollection, fmpOutputId, ref groupNode, TreeTypes.TreeView3DSim);
            // Nothing happens when the output id is not in the tree.
            if (outputNode != null) {
                //Get Fmp Parent ID
                var fmp = MasterDataManager.Default.GetObject(outputNode.ObjectID) as FmpOutput;

                try
                {
                    // The null case is thrown and caught at once so that it passes through the
                    // unexpected-error dialog and the log. A false answer shuts the application
                    // down; true or null continues. Either way, the method returns without moving
                    // any node.
                    if (fmp == null)
                    {
                        // ERROR LOG
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                    }
                }
                catch (InvalidOperationException ex)  // CA1031
                {

                    
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                        null,   // window
                        ErrorCode.C_UnexpectedFatalerrorErrorCode, // errorCode
                        LanguageUtils.GetLanguageText("GL_Continue"), // continueLabel
                        LanguageUtils.GetLanguageText("GL_End") // terminateLabel
                        );
                    if (result != null)
                    {
                        if (result == false)
                        {
                            // アプリケーションを終了 
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                    // ERROR LOG
                    LogUtils.Error(ex);
                    return;
                }

                // The output is moved only when the area exists and has a child collection;
                // otherwise it stays where it was.
                if (ContentAreaTreeNode != null && ContentAreaTreeNode.ChildDevice != null)
                {
                    //Find FMP's parent TreeNode
                    var fmpParentTreeNode = FindObjectInTree(ContentAreaTreeNode.ChildDevice, fmp.ParentId, ref parentNode, TreeTypes.TreeView3DSim);

                    _statusChkSkipFlg = true;//Change to True when moving FMP

                    //Remove FmpOut Device
                    if (groupNode.ChildDevice != null)
                    {
                        // The output leaves the FMP node that held it, and that node leaves the
                        // root once it has no outputs left. With FMP F at root holding O1 and O2,
                        // linking O1 leaves F holding O2 at root; linking O2 afterwards empties F
                        // and removes it.
                        if ( groupNode.ChildDevice.Count > 0 )
                        {
                            groupNode.ChildDevice.Remove(outputNode);
                        }
                            
                        //Remove Pj Group
                        if ( groupNode.ChildDevice.Count == 0 ) 
                        {
                            DeviceCollection.Remove(groupNode);  
                        }
                        
                    }

                    //A node is added to the root node when dragging a newly added FMPOut pj into Area
                    if (fmpParentTreeNode == null)
                    {
                        //Get FMP pj
                        var fmpParent = MasterDataManager.Default.GetObject(groupNode.ObjectID) as FmpObject;

                        // When the area has no node for this FMP yet, a new node is built from the
                        // master data of groupNode's object. Its children are cleared so that only
                        // linked outputs appear under the area. In the example, linking O1 creates
                        // F' under area A, and linking O2 later finds F' and joins O1.
                        if (fmpParent != null)
                        {
                            fmpParentTreeNode = Object2DeviceInfo(fmpParent);
                            fmpParentTreeNode.TreeType = TreeTypes.TreeView3DSim;
                            //Clear Area TreeNode
                            if (fmpParentTreeNode.ChildDevice != null)
                            {
                                fmpParentTreeNode.ChildDevice.Clear();
                            }

                            ContentAreaTreeNode.ChildDevice.Add(fmpParentTreeNode);
                            ContentAreaTreeNode.IsExpaned = true;
                        }

                    }

                    //Move FmpOut Device node
                    if (fmpParentTreeNode != null)
                    {
                        // If no FMP node exists under the area or could be built, the output has
                        // already been removed from its group and is not reinserted.
                        if (fmpParentTreeNode.ChildDevice != null)
                        {
                            fmpParentTreeNode.ChildDevice.Add(outputNode);
                        }

                        fmpParentTreeNode.IsExpaned = true;

                    }
                    _statusChkSkipFlg = true;//After moving FMP, change to True
                }
            }
        }

        /// <summary>
        /// FMPRemove
        /// </summary>
        /// <param name="fmpOutputId"></param>
        /// <param name="contentAreaId"></param>
        public void FMPUnlinkContentArea(string fmpOutputId, string contentAreaId)
        {
            // Reverses FMPLinkToContentArea: the output leaves the FMP node under the area and
            // returns to the FMP node at the root, which is recreated if needed.
            TreeNodeViewModel? parentNode = null;

            // Find the Pj node
            TreeNodeViewModel? areaNode = null;
            TreeNodeViewModel? outputNode = null;
            TreeNodeViewModel? fmpParentTreeNode = null;

            //Get Fmp Parent ID
            var fmp = MasterDataManager.Default.GetObject(fmpOutputId) as FmpOutput;

            try
            {
                // Same null handling as the link path: dialog, optional shutdown, log, then return
                // before the tree is touched.
                if (fmp == null)
                {
                    // ERROR LOG
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                }
            }
            catch (InvalidOperationException ex)  // CA1031
            {

                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                    null,   // window
                    ErrorCode.C_UnexpectedFatalerrorErrorCode, // errorCode
                    LanguageUtils.GetLanguageText("GL_Continue"), // continueLabel
                    LanguageUtils.GetLanguageText("GL_End") // terminateLabel
                    );
                if (result != null)
                {
                    if (result == false)
                    {
                        // アプリケーションを終了 
                        System.Windows.Application.Current.Shutdown();
                    }
                }
                // ERROR LOG
                LogUtils.Error(ex);
                return;
            }


            // Find the area node and group node
            areaNode = FindObjectInTree(DeviceCollection, contentAreaId, ref parentNode, TreeTypes.TreeView3DSim);

            //Find FMP's parent TreeNode
            if (areaNode != null)
            {
                if (areaNode.ChildDevice != null)
                {
                    // The FMP node and the output are searched only among the area's children, so
                    // an output that is not under this area is never moved.
                    fmpParentTreeNode = FindObjectInTree(areaNode.ChildDevice, fmp.ParentId, ref parentNode, TreeTypes.TreeView3DSim);
                    outputNode = FindObjectInTree(areaNode.ChildDevice, fmp.ObjId, ref parentNode, TreeTypes.TreeView3DSim);

                }
            }


            //Remove FmpOut Device
            if (outputNode != null && fmpParentTreeNode != null)
            {
                if (fmpParentTreeNode.ChildDevice != null)
                {
                    if (fmpParentTreeNode.ChildDevice.Count > 0)
                    {
                        fmpParentTreeNode.ChildDevice.Remove(outputNode);
                    }
                }
            }

            //Remove Fmp Group
            if (fmpParentTreeNode != null)
            {
                if (fmpParentTreeNode.ChildDevice != null)
                {
                    // An FMP node under the area is removed once it has no outputs left. In the
                    // example, unlinking O1 while O2 is still linked leaves F' under A holding O2.
                    if (fmpParentTreeNode.ChildDevice.Count <= 0 && (areaNode != null))
                    {
                        if (areaNode.ChildDevice != null)
                        {
                            areaNode.ChildDevice.Remove(fmpParentTreeNode);
                        }
                    }
                }

            }

            //Remove Fmp To Group
            parentNode = FindObjectInRootNode(DeviceCollection, fmp.ParentId);


            //A node is added to the root node when dragging a newly added Fmp into Area
            if (parentNode == null)
            {
                //Get FMP pj
                var fmpParent = MasterDataManager.Default.GetObject(fmp.ParentId) as FmpObject;

                // If the FMP has no root node, for example because it was removed when its last
                // output was linked, the node is rebuilt from master data with cleared children
                // and appended to the root.
                if (fmpParent != null)
                {
                    parentNode = Object2DeviceInfo(fmpParent);
                    parentNode.TreeType = TreeTypes.TreeView3DSim;
                    //Clear Area TreeNode
                    if (parentNode.ChildDevice != null)
                    {
                        parentNode.ChildDevice.Clear();
                    }
                    DeviceCollection.Add(parentNode);
                }
            }

            // The output is appended to the root FMP node. When no output was found under the
            // area, the FMP node may still have been created at the root, without that output.
            if (parentNode != null && outputNode != null)
            {
                if (parentNode.ChildDevice != null)
                {
                    //Add to Projectors node
                    parentNode.ChildDevice.Add(outputNode);

                }

            }
            RefreshTreeVisibility();
        }

        /// <summary>
        /// FMP and Projector Link Process
        /// </summary>
        /// <param name="command"></param>
        private void fmpProjectorOutLinkToContenArea(FmpOutLinkToContenArea command)
        {
            // Here the message's FmpPorjectorOutputId identifies the projector. The pairing
            // refresh that follows matches the one in OnFMPLinkToContentArea.
            if (command.LinkTo) {
                FMPProjectorLinkToContentArea(command.FmpOutputId,command.FmpPorjectorOutputId, command.ContentAreaId);
            } else {
                FMPProjectorUnlinkContentArea(command.FmpOutputId, command.FmpPorjectorOutputId, command.ContentAreaId);
            }
            
            
            // Refresh the visuals in the tree after FMP link/unlink to display correct visibility of the pane on the screen
            DeviceCollection.ToList().ForEach(item =>
            {
                if (item.DeviceType == ObjectTypes.Projector || item.DeviceType == ObjectTypes.Fmp)
                {
                    if (IsCurrentItemFullyPaired(item))
                    {
                        item.PairingIsEnabled = false;
                        item.PairingType = PairingTypes.NotPaired;
                    }
                    else
                    {
                        item.PairingIsEnabled = true;
                    }
                }
                
            });            
        }


        /// <summary>
        /// FMP Output Projector linking to ContentArea
        /// </summary>
        /// <param name="fmpOutputId"></param>
        /// <param name="fmpPorjectorOutputId"></param>
        /// <param name="contentAreaId"></param>
        public void FMPProjectorLinkToContentArea(string fmpOutputId, string fmpPorjectorOutputId,string contentAreaId)
        {
            // Moves a projector node from the root to the children of an FMP output node, and
            // expands the output so the projector is visible.
            TreeNodeViewModel? parentNode = null;
            TreeNodeViewModel? outputNode = null;
            TreeNodeViewModel? projectorNode = null;

            // Find FMP output and FMP output Projector
            outputNode = FindObjectInTree(DeviceCollection, fmpOutputId, ref projectorNode, TreeTypes.TreeView3DSim);
            // Each search passes the other variable by ref, so the second call can overwrite
            // outputNode with whatever it writes back. The order of these two lines decides what
            // both variables finally hold.
            projectorNode = FindObjectInTree(DeviceCollection, fmpPorjectorOutputId, ref outputNode, TreeTypes.TreeView3DSim);

            if (outputNode != null)
            {
                // If either node is missing, the tree stays unchanged apart from the visibility
                // refresh.
                if (outputNode.ChildDevice != null && projectorNode != null)
                {
                    //Remove Projector from project group in the unlinked area.                        
                    DeviceCollection.Remove(projectorNode);

                    outputNode.ChildDevice.Add(projectorNode); // FMP output add Projector
                    outputNode.IsExpaned = true;
                }
            }
            RefreshTreeVisibility();
        }

        /// <summary>
        /// Disassociate the FMPout Projector from the FMP out
        /// </summary>
        /// <param name="fmpOutputId"></param>
        /// <param name="fmpPorjectorOutputId"></param>
        /// <param name="contentAreaId"></param>
        public void FMPProjectorUnlinkContentArea(string fmpOutputId, string fmpPorjectorOutputId, string contentAreaId)
        {
            // Moves a projector from the children of an FMP output back to the root of the tree.
            TreeNodeViewModel? parentNode = null;
            TreeNodeViewModel? outputNode = null;
            TreeNodeViewModel? areaNode = null;
            TreeNodeViewModel? projectorNode = null;


            // areaNode is looked up, but the move below depends only on the output and projector
            // nodes.
            areaNode = FindObjectInTree(DeviceCollection, contentAreaId, ref parentNode, TreeTypes.TreeView3DSim);

            outputNode = FindObjectInTree(DeviceCollection, fmpOutputId, ref projectorNode, TreeTypes.TreeView3DSim);

            // As in the link path, the ref arguments let this call overwrite outputNode, so the
            // order of the searches matters.
            projectorNode = FindObjectInTree(DeviceCollection, fmpPorjectorOutputId, ref outputNode, TreeTypes.TreeView3DSim);
          
            if (outputNode != null)
            {
                if (outputNode.ChildDevice != null && projectorNode != null)
                {
                    // The projector is appended to the root even when Remove finds it is not a
                    // child of this output, as long as the output has at least one child.
                    if (outputNode.ChildDevice.Count() > 0)
                    {
                        outputNode.ChildDevice.Remove(projectorNode);
                        DeviceCollection.Add(projectorNode);
                    }
                }
            }
            RefreshTreeVisibility();
        }

        /// <summary>
        /// Response process when the FMPout Pj is set to show or hide
        /// </summary>
        /// <param name="command"></param>
        private void OnFmpOutputShowChange(FmpOutputShowMessage command)
        {
            // The object is not cast to a specific type; only its ParentId is used to find the FMP
            // node at the root.
            var fmpOutput = MasterDataManager.Default.GetObject(command.FmpOutputId);
            TreeNodeViewModel? parentNode;
            parentNode = FindObjectInRootNode(DeviceCollection, fmpOutput.ParentId);

            // A missing FMP root node is rebuilt with cleared children, so showing an output of an
            // FMP that has no root node produces an FMP node holding just that output.
            if (parentNode == null)
            {
                //Get FMP pj
                var fmpParent = MasterDataManager.Default.GetObject(fmpOutput.ParentId) as FmpObject;

                if (fmpParent != null)
                {
                    parentNode = Object2DeviceInfo(fmpParent);
                    parentNode.TreeType = TreeTypes.TreeView3DSim;
                    //Clear Area TreeNode
                    if (parentNode.ChildDevice != null)
                    {
                        parentNode.ChildDevice.Clear();
                    }
                    DeviceCollection.Add(parentNode);
                }
            }

            if (parentNode != null)
            {
                if (parentNode.ChildDevice != null)
                {
                    // Show appends a new node built by Object2DeviceInfo without looking for an
                    // existing one, so two show messages for the same output add two nodes.
                    if (command.IsShow)
                    {
                        var deviceInfo = Object2DeviceInfo(fmpOutput);
                        parentNode.ChildDevice.Add(deviceInfo);
                    }
                    else
                    {
                        //Unlink connection on show change

                        var childNode = FindObjectInRootNode(parentNode.ChildDevice, command.FmpOutputId);
                        // ClearAllSetting receives the FMP id and the output id, and runs even
                        // when no node for the output is found under the FMP. The node is removed
                        // only afterwards.
                        ClearAllSetting(parentNode.ObjectID, command.FmpOutputId);
                        if (childNode != null)
                        {
                            parentNode.ChildDevice.Remove(childNode);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Response process when the Pj is set to show or hide
        /// </summary>
        /// <param name="command"></param>
        private void OnProjectorShowChange(ProjectorShowMessage command)
        {
            // Unlike the FMP output case, no parent node is created here. If the projector's
            // parent is not a root node, the message leaves the tree unchanged.
            var projector = MasterDataManager.Default.GetObject(command.ProjectorId);
            TreeNodeViewModel? parentNode;
            parentNode = FindObjectInRootNode(DeviceCollection, projector.ParentId);
            if (parentNode != null)
            {
                if (parentNode != null)
                {
                    if (parentNode.ChildDevice != null)
                    {
                        // Show adds a new projector node under its parent; hide clears the
                        // projector's settings through ClearAllSetting before removing its node,
                        // as for FMP outputs.
                        if (command.IsShow)
                        {
                            var deviceInfo = Object2DeviceInfo(projector);
                            parentNode.ChildDevice.Add(deviceInfo);
                        }
                        else
                        {
                            //Unlink connection on show change
                            var childNode = FindObjectInRootNode(parentNode.ChildDevice, command.ProjectorId);
                            ClearAllSetting(parentNode.ObjectID, command.ProjectorId);
                            if (childNode != null)
                            {
                                parentNode.ChildDevice.Remove(childNode);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Processing of the VSCamera and ContentArea link/unlink
        /// </summary>
        /// <param name="command"></param>
        private void OnCameraLinkToContentArea(CameraLinkToContenArea command)
        {
            // Camera link and unlink are followed by the same pairing recomputation on the root
            // Projector and Fmp nodes as the FMP handlers.
            if (command.LinkTo) {
                CameraLinkToContentArea(command.CameraId, command.ContentAreaId);
            }
            else {
                CameraUnlinkContentArea(command.CameraId, command.ContentAreaId);
            }

            // Refresh the visuals in the tree after Camera link/unlink to display correct visibility of the pane on the screen
            DeviceCollection.ToList().ForEach(item =>
            {
                if (item.DeviceType == ObjectTypes.Projector || item.DeviceType == ObjectTypes.Fmp)
                {
                    if (IsCurrentItemFullyPaired(item))
                    {
                        item.PairingIsEnabled = false;
                        item.PairingType = PairingTypes.NotPaired;
                    }
                    else
                    {
                        item.PairingIsEnabled = true;
                    }
                }
            });

        }


        #endregion
    }
}
