/*
 * Keeps the device tree next to the 3D simulator in step with added objects, selection and
 * camera-to-content-area links. DeviceCollection holds the root nodes. RefreshDeviceTree builds
 * nodes from MasterDataManager objects and places them either at the root or under a per-viewport
 * category node made by CreateDimensionViewTreeNodeViewModel. SetSelectedObjects and
 * MultipleSetSelectedObjects clear and re-mark IsSelect flags and raise SelectedChanged. MixedType
 * objects appear as a Projector node and a DimensionActive node, and TreeRadioType decides which
 * one drives selection and which root nodes RefreshTreeVisibility shows. ReInit and
 * InitViewSetting align CommonGlobal, the bound properties and the simulator's view settings,
 * while isPaste, PasteCount and PasteIndex carry paste state across successive RefreshDeviceTree
 * calls.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Moves the node found for projectorId from the root of DeviceCollection into the child
        /// list of the node found for contentAreaId, then expands that node. Both lookups ask for
        /// TreeTypes.DimensionActive, and the second call overwrites the shared targetParent, which
        /// is not read afterwards. Unlike CameraUnlinkContentArea, no RefreshTreeVisibility call
        /// follows.
        /// </summary>
        public void CameraLinkToContentArea(string projectorId, string contentAreaId)
        {
            TreeNodeViewModel targetParent = null;
            var projectorNode = FindObjectInTree(DeviceCollection, projectorId, ref targetParent, TreeTypes.DimensionActive);
            var contentAreaNode = FindObjectInTree(DeviceCollection, contentAreaId, ref targetParent, TreeTypes.DimensionActive);

            if (projectorNode != null)
            {
                // Detaching from the root first keeps the node in only one place once it is
                // attached below. ObservableCollection.Remove just returns false when the node is
                // not at the root.
                DeviceCollection.Remove(projectorNode);
            }

            if (contentAreaNode != null)
            {
                // The projector is attached only when both nodes exist and the content area has a
                // child collection. The area is expanded even when nothing was attached.
                if (contentAreaNode.ChildDevice != null && projectorNode != null)
                {
                    contentAreaNode.ChildDevice.Add(projectorNode);
                }
                contentAreaNode.IsExpaned = true;
            }
        }

        /// <summary>
        /// Reverses CameraLinkToContentArea: it detaches the projector node from the content area's
        /// children, appends it to the root of DeviceCollection and recomputes root visibility.
        /// </summary>
        public void CameraUnlinkContentArea(string projectorId, string contentAreaId)
        {
            TreeNodeViewModel targetParent = null;
            var projectorNode = FindObjectInTree(DeviceCollection, projectorId, ref targetParent, TreeTypes.DimensionActive);
            var contentAreaNode = FindObjectInTree(DeviceCollection, contentAreaId, ref targetParent, TreeTypes.DimensionActive);

            // Removal is tried only when the content area has at least one child, so an empty or
            // missing child list skips straight to re-adding at the root.
            if (contentAreaNode != null && contentAreaNode.ChildDevice != null && contentAreaNode.ChildDevice.Count > 0)
            {
                if (projectorNode != null)
                {
                    contentAreaNode.ChildDevice.Remove(projectorNode);
                }
            }
            // The projector returns to the root whenever it was found, even if the content area
            // lookup failed.
            if (projectorNode != null)
            {
                DeviceCollection.Add(projectorNode);
            }

            // RefreshTreeVisibility only sets IsVisible on root nodes, so it runs after the node
            // lands back at the root to match the current TreeRadioType.
            RefreshTreeVisibility();
        }

        /// <summary>
        /// Scans only the top level of devices, not any ChildDevice lists. Returns the first node
        /// whose ObjectID matches and whose TreeType is DimensionActive, or null when none does.
        /// Elsewhere in this class MixedType objects are searched by the same id under both
        /// Projector and DimensionActive; this scan matches only the DimensionActive one.
        /// </summary>
        private TreeNodeViewModel FindObjectInRootNode(IList<TreeNodeViewModel> devices, String objectId)
        {
            TreeNodeViewModel foundObject = null;
            foreach (TreeNodeViewModel item in devices)
            {
                if (item.ObjectID == objectId && item.TreeType == TreeTypes.DimensionActive)
                {
                    foundObject = item;
                    break;
                }
            }
            return foundObject;
        }

        /// <summary>
        /// Looks up fmpObjId in MasterDataManager and walks its FmpOutputs, visiting each output
        /// whose id equals outputObjId. An empty outputObjId selects every output. If the lookup
        /// returns null or something that is not an FmpObject, the method ends without visiting
        /// anything.
        /// </summary>
        private void ClearAllSetting(string fmpObjId, string outputObjId)
        {
            FmpObject fmpObject = null;
            BaseObject baseObj = IIAController.Controller.MasterDataManager.Default.GetObject(fmpObjId);
            if (baseObj != null)
            {
                fmpObject = baseObj as FmpObject;
                if (fmpObject != null)
                {
                    for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                    {
                        // Example: with outputs ["A","B"], outputObjId "" visits both, "B" visits
                        // only the second, and "C" visits none.
                        if (String.Empty.Equals(outputObjId) || outputObjId.Equals(fmpObject.FmpOutputs[i]))
                        {
                            FmpOutput fmpOutput = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);
                            if (fmpOutput != null)
                            {
                                FmpController fmpController = new FmpController();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resets the page to its default view: preview edit mode, perspective projection and
        /// hidden list names. Each setting is written to CommonGlobal, the bound properties and the
        /// simulator's ViewSettingObject so all three agree. The object is then pushed to the WPF
        /// view, and the test pattern and content displays are reset to their off state.
        /// </summary>
        private void ReInit(String str = "")
        {
            // InitViewSetting later reads these CommonGlobal values back, so the globals must be
            // reset here together with the properties.
            CommonGlobal.VSEditMode = EditModeType.PREVIEW;
            IsSurface = true;
            IsShading = false;
            ImageControlEnable = false;
            _deviceList3DSimulatObjec.ViewSettingObject.EditMode = EditModeType.PREVIEW;

            CommonGlobal.VSViewMode = ViewModeType.Perspective;
            IsPerspective = true;
            IsParallel = false;
            _deviceList3DSimulatObjec.ViewSettingObject.ViewMode = ViewModeType.Perspective;

            // Chained assignment sets the view setting, the ShowListName property and the global
            // to false in one statement.
            _deviceList3DSimulatObjec.ViewSettingObject.ShowListName = ShowListName = CommonGlobal.VSShowListName = false;

            // The callback is empty, so nothing here reacts to the outcome of the update.
            updateObjectMsg.UpdateDeviceList3DSimulatorWpf(
                _deviceList3DSimulatObjec, (v) =>
                {

                });

            // Both the localized text and its language key are reset, keeping the displayed name
            // and its key as a matching pair.
            CurrentTestPatternShowName = LanguageUtils.GetLanguageText("GL_OFF");
            CurrentTestPatternShowNameKey = "GL_OFF";
            // The test pattern image is a relative path string, while the content image below is a
            // BitmapImage built from a pack URI to the same Black.png resource.
            CurrentTestPatternImage = "../../../Resources/TestPattern/Black.png";

            CurrentContentShowName = LanguageUtils.GetLanguageText("S_None");
            CurrentContentShowNameKey = "S_None";
            CurrentContentImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/TestPattern/Black.png"));
        }
        /// <summary>
        /// Rebuilds the view state from CommonGlobal instead of resetting it. The global edit mode,
        /// view mode and list-name flag are mirrored into the paired properties and into
        /// ViewSettingObject. Scene controls are disabled for viewports other than 3D and
        /// isometric, and the result is pushed to the WPF view.
        /// </summary>
        private void InitViewSetting()
        {
            //Edit Mode
            if (CommonGlobal.VSEditMode == EditModeType.PREVIEW)
            {
                // Preview mode is shown as Surface, and the opposite flag is cleared so only one
                // of the pair is true.
                IsSurface = true;
                IsShading = false;
                _deviceList3DSimulatObjec.ViewSettingObject.EditMode = EditModeType.PREVIEW;
            }
            else
            {
                // Any edit mode other than PREVIEW maps to Edit here.
                IsSurface = false;
                IsShading = true;
                _deviceList3DSimulatObjec.ViewSettingObject.EditMode = EditModeType.Edit;
            }
            //View Mode
            if (CommonGlobal.VSViewMode == ViewModeType.Perspective)
            {
                IsPerspective = true;
                IsParallel = false;
                _deviceList3DSimulatObjec.ViewSettingObject.ViewMode = ViewModeType.Perspective;
            }
            else
            {
                // Any view mode other than Perspective is treated as parallel and stored as
                // Orthographic, and the scene controls are switched off for it.
                IsPerspective = false;
                IsParallel = true;
                SceneIsEnabled = false;
                _deviceList3DSimulatObjec.ViewSettingObject.ViewMode = ViewModeType.Orthographic;
            }

            _deviceList3DSimulatObjec.ViewSettingObject.ShowListName = ShowListName = CommonGlobal.VSShowListName;

            // For viewports other than View3D and Isometric, scene and perspective editing are
            // disabled. This method only ever sets these two flags to false.
            if (CommonGlobal.VPViewType != ViewPortType.View3D && CommonGlobal.VPViewType != ViewPortType.Isometric)
            {
                SceneIsEnabled = false;
                CanPerspectiveEditEnabled = false;
            }

            // Sends the updated view settings to the WPF simulator; the callback is empty.
            updateObjectMsg.UpdateDeviceList3DSimulatorWpf(
               _deviceList3DSimulatObjec, (v) =>
               {

               });


        }

        /// <summary>
        /// Message handler that passes the received object ids straight to SetSelectedObjects.
        /// </summary>
        private void OnSelectObject(List<string> message)
        {
            SetSelectedObjects(message);
        }

        /// <summary>
        /// Replaces the tree selection with the given object ids, unselecting every node first. A
        /// single id selects its node and raises SelectedChanged and UpdateShiftAnchorNode for it.
        /// Several ids mark each node but raise SelectedChanged once, for the last id only.
        /// </summary>
        void SetSelectedObjects(List<String> objIDs)
        {
            UnSelectedNode(DeviceCollection);

            TreeNodeViewModel targetParent = null;
            // With no ids the tree stays unselected and SelectSceneItem is cleared if set. The
            // return only skips the remaining branches, so both paths end the same way.
            if (objIDs == null || objIDs.Count() <= 0)
            {
                FindObjectInTree(DeviceCollection, ref targetParent);
                if (SelectSceneItem != null)
                {
                    SelectSceneItem = null;
                    return;
                }
            }
            else if (objIDs.Count == 1)
            {
                // The object's TreeType picks which node type to search for. Projector and
                // DimensionActive map to themselves, and every other non-mixed type is searched as
                // DimensionContentArea.
                BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(objIDs[0]);
                TreeTypes type = TreeTypes.None;
                if (obj.TreeType != TreeTypes.MixedType)
                {
                    if (obj.TreeType == TreeTypes.Projector)
                    {
                        type = TreeTypes.Projector;
                    }
                    else if (obj.TreeType == TreeTypes.DimensionActive)
                    {
                        type = TreeTypes.DimensionActive;
                    }
                    else
                    {
                        type = TreeTypes.DimensionContentArea;
                    }

                    var foundObject = FindObjectInTree(DeviceCollection, objIDs[0], ref targetParent, type);
                    // Expanding the parent reveals a selected node inside a collapsed branch, such
                    // as a content area under its viewport category node.
                    if (targetParent != null)
                    {
                        targetParent.IsExpaned = true;
                    }

                    if (foundObject != null)
                    {
                        foundObject.IsSelect = true;
                        foundObject.IsCurrentSelected = true;
                        // SelectedChanged receives routed args with a null old value and the found
                        // node as the new value.
                        var arg = new RoutedPropertyChangedEventArgs<object>(null, foundObject);
                        SelectedChanged(arg);
                        UpdateShiftAnchorNode?.Invoke(foundObject);
                    }
                }
                else
                {
                    // A MixedType object is shown as two nodes built from the same object, one
                    // Projector and one DimensionActive (see RefreshDeviceTree), so both are
                    // marked selected.
                    var projectorObject = FindObjectInTree(DeviceCollection, objIDs[0], ref targetParent, TreeTypes.Projector);
                    if (projectorObject != null)
                    {
                        projectorObject.IsSelect = true;
                        projectorObject.IsCurrentSelected = true;
                    }

                    // targetParent is only checked after this second lookup, so the expansion uses
                    // whatever the variable holds after the content search.
                    var contentObject = FindObjectInTree(DeviceCollection, objIDs[0], ref targetParent, TreeTypes.DimensionActive);
                    if (targetParent != null)
                    {
                        targetParent.IsExpaned = true;
                    }
                    if (contentObject != null)
                    {
                        contentObject.IsSelect = true;
                        contentObject.IsCurrentSelected = true;
                    }

                    // TreeRadioType picks which of the two nodes drives SelectedChanged and the
                    // shift anchor. Value 0 uses the projector node, and 1 or 2 use the content
                    // node. Any other value marks both nodes but raises nothing.
                    if (TreeRadioType == 0)
                    {
                        if (projectorObject != null)
                        {
                            var arg = new RoutedPropertyChangedEventArgs<object>(null, projectorObject);
                            SelectedChanged(arg);
                            UpdateShiftAnchorNode?.Invoke(projectorObject);
                        }
                    }
                    else if (TreeRadioType == 1)
                    {
                        if (contentObject != null)
                        {
                            var arg = new RoutedPropertyChangedEventArgs<object>(null, contentObject);
                            SelectedChanged(arg);
                            UpdateShiftAnchorNode?.Invoke(contentObject);
                        }
                    }
                    else if (TreeRadioType == 2 && contentObject != null)
                    {
                        var arg = new RoutedPropertyChangedEventArgs<object>(null, contentObject);
                        SelectedChanged(arg);
                        UpdateShiftAnchorNode?.Invoke(contentObject);
                    }
                }
            }
            else if (objIDs.Count > 1)
            {
                // In multi-selection each node is only marked, with no per-item SelectedChanged or
                // shift-anchor update. The same type mapping and MixedType split apply as for a
                // single id.
                foreach (String item in objIDs)
                {
                    BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(item);
                    TreeTypes type = TreeTypes.None;
                    if (obj.TreeType != TreeTypes.MixedType)
                    {
                        if (obj.TreeType == TreeTypes.Projector)
                        {
                            type = TreeTypes.Projector;
                        }
                        else if (obj.TreeType == TreeTypes.DimensionActive)
                        {
                            type = TreeTypes.DimensionActive;
                        }
                        else
                        {
                            type = TreeTypes.DimensionContentArea;
                        }

                        var foundObject = FindObjectInTree(DeviceCollection, item, ref targetParent, type);
                        if (targetParent != null)
                        {
                            targetParent.IsExpaned = true;
                        }

                        if (foundObject != null)
                        {
                            foundObject.IsSelect = true;
                            foundObject.IsCurrentSelected = true;
                        }
                    }
                    else
                    {
                        var projectorObject = FindObjectInTree(DeviceCollection, item, ref targetParent, TreeTypes.Projector);
                        if (projectorObject != null)
                        {
                            projectorObject.IsSelect = true;
                            projectorObject.IsCurrentSelected = true;
                        }

                        var contentObject = FindObjectInTree(DeviceCollection, item, ref targetParent, TreeTypes.DimensionActive);
                        if (targetParent != null)
                        {
                            targetParent.IsExpaned = true;
                        }
                        if (contentObject != null)
                        {
                            contentObject.IsSelect = true;
                            contentObject.IsCurrentSelected = true;
                        }
                    }
                }
                //We need to update edit area to the latest selected object TreeNodeViewModel
                var lastItem = objIDs.LastOrDefault();
                if(lastItem != null)
                {
                    // The last id is looked up with the overload that takes no tree type, and
                    // SelectedChanged is raised even if that lookup returns null. Example: ids
                    // ["P1","C2"] mark both nodes, then raise SelectedChanged once, for C2's node.
                    var lastTreeNodeViewModel = FindObjectInTree(DeviceCollection, lastItem, ref targetParent);
                    RoutedPropertyChangedEventArgs<object> arg = new RoutedPropertyChangedEventArgs<object>(null, lastTreeNodeViewModel);
                    SelectedChanged(arg);
                } 
            }
        }

        /// <summary>
        /// Variant that searches each id without a tree-type filter and raises SelectedChanged for
        /// every node found, in list order, so the last found node is passed last. It does no type
        /// mapping, no MixedType split and no shift-anchor update.
        /// </summary>
        private void MultipleSetSelectedObjects(List<string> objIDs)
        {
            UnSelectedNode(DeviceCollection);

            TreeNodeViewModel targetParent = null;
            if (objIDs == null || objIDs.Count() <= 0)
            {
                FindObjectInTree(DeviceCollection, ref targetParent);
                if (SelectSceneItem != null)
                {
                    SelectSceneItem = null;
                    return;
                }
            }
            else
            {
                foreach (String item in objIDs)
                {
                    var foundObject = FindObjectInTree(DeviceCollection, item, ref targetParent);
                    if (targetParent != null)
                    {
                        targetParent.IsExpaned = true;
                    }
                    if (foundObject != null)
                    {
                        foundObject.IsSelect = true;
                        foundObject.IsCurrentSelected = true;
                        var arg = new RoutedPropertyChangedEventArgs<object>(null, foundObject);
                        SelectedChanged(arg);
                    }
                }
            }

        }

        /// <summary>
        /// Builds tree nodes for the object in message.Device and inserts them. MixedType objects
        /// become a Projector node and a DimensionActive node at the root. DimensionContentArea
        /// objects go under the category node for their viewport, and all other types go to the
        /// root. It also updates selection state, ensures the 3D view category exists for a
        /// UhdcServer, and completes a paste batch when its last object arrives.
        /// </summary>
        private void RefreshDeviceTree(DeviceTreeUpdateMessage message)
        {
            try
            {
                // A null device is logged through LogUtils with a location from DebugInfo, and the
                // method returns. The exception is thrown and caught locally only to produce that
                // log entry.
                if (message.Device == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("message.Device is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }



            // Auto-configure messages leave the current selection and PasteIndex untouched.
            if (!message.IsAutoConfigure)
            {
                if (isPaste)
                {
                    // During a paste of PasteCount objects, each message advances PasteIndex, and
                    // only the first one clears the old selection so the pasted nodes accumulate
                    // together. Example: PasteCount 3 gives PasteIndex 1, 2, 3; the clear happens
                    // at 1, and the batch completes at 3 further down.
                    if (PasteCount != 0)
                    {
                        PasteIndex++;
                        if (PasteIndex == 1)
                        {
                            ListSelected.Clear();
                            UnSelectedNode(DeviceCollection);
                        }
                    }
                }
                else
                {
                    //前の選択が残存するのはおかしいので、ここで切る
                    ListSelected.Clear();
                    UnSelectedNode(DeviceCollection);
                }


            }

            BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(message.Device.ObjId);


            // One object yields two nodes: Object2DeviceInfo(obj, true) becomes the
            // DimensionActive node and Object2DeviceInfo(obj, false) the Projector node, with
            // TreeType set explicitly after creation.
            if (obj.TreeType == TreeTypes.MixedType)
            {
                List<TreeNodeViewModel> TreeNodeViewModelList = new List<TreeNodeViewModel>();
                TreeNodeViewModel content = Object2DeviceInfo(obj, true);
                content.TreeType = TreeTypes.DimensionActive;
                TreeNodeViewModel projector = Object2DeviceInfo(obj, false);
                projector.TreeType = TreeTypes.Projector;
                // Both nodes share the selection state. The shift anchor goes to the projector
                // node for TreeRadioType 0 and to the content node otherwise. This branch does not
                // set _selectedNodeId or add to ListSelected.
                if (message.IsSelected)
                {
                    projector.IsSelect = true;
                    projector.IsCurrentSelected = true;
                    content.IsSelect = true;
                    content.IsCurrentSelected = true;

                    if (TreeRadioType == 0)
                    {
                        UpdateShiftAnchorNode?.Invoke(projector);
                    }
                    else
                    {
                        UpdateShiftAnchorNode?.Invoke(content);
                    }

                }
                else
                {
                    projector.IsSelect = false;
                    projector.IsCurrentSelected = false;
                    content.IsSelect = false;
                    content.IsCurrentSelected = false;
                    // _selectedNodeId is cleared only when the message is not auto-configure.
                    if (!message.IsAutoConfigure)
                    {
                        _selectedNodeId = null;
                    }
                    UpdateShiftAnchorNode?.Invoke(null);
                }

                // Both nodes are appended to the root and visibility is recomputed at once, so
                // each new node gets IsVisible for the current TreeRadioType.
                DeviceCollection.Add(projector);
                DeviceCollection.Add(content);
                RefreshTreeVisibility();
                TreeNodeViewModelList.Add(projector);
                TreeNodeViewModelList.Add(content);
                // NodeAddedCompleted runs through Dispatcher.Invoke so its handlers execute
                // synchronously on the UI thread, and only for selected, non-paste additions. A
                // paste batch reports once through PasteNodeAddedCompleted instead.
                if (message.IsSelected && isPaste == false)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NodeAddedCompleted?.Invoke(TreeNodeViewModelList);
                    });
                }
            }
            else if (obj.TreeType == TreeTypes.DimensionContentArea)
            {
                List<TreeNodeViewModel> TreeNodeViewModelList = new List<TreeNodeViewModel>();

                TreeNodeViewModel deviceTree = Object2DeviceInfo(obj, true);

                // A selected content area records its id in both _selectedNodeId and ListSelected,
                // which the paste path relies on to gather several selected items.
                if (message.IsSelected)
                {
                    deviceTree.IsSelect = true;
                    deviceTree.IsCurrentSelected = true;
                    _selectedNodeId = deviceTree.ObjectID;
                    // Update ListSelected
                    ListSelected.Add(deviceTree.ObjectID);
                    UpdateShiftAnchorNode?.Invoke(deviceTree);
                }
                else
                {
                    deviceTree.IsSelect = false;
                    deviceTree.IsCurrentSelected = false;
                    if (!message.IsAutoConfigure)
                    {
                        _selectedNodeId = null;
                    }
                    UpdateShiftAnchorNode?.Invoke(null);
                }

                // The four category nodes are found at the root by the DeviceType that
                // CreateDimensionViewTreeNodeViewModel assigns. The viewport maps as View3D to
                // Dimension3DView, TOP to DimensionTopView, FORWARD to DimensionFrontView and LEFT
                // to DimensionSideView.
                var contentDimensionItem = DeviceCollection.FirstOrDefault(item => item.DeviceType == ObjectTypes.Dimension3DView);
                var leftProjectorDimensionItem = DeviceCollection.FirstOrDefault(item => item.DeviceType == ObjectTypes.DimensionTopView);
                var centerProjectorDimensionItem = DeviceCollection.FirstOrDefault(item => item.DeviceType == ObjectTypes.DimensionFrontView);
                var rightProjectorDimensionItem = DeviceCollection.FirstOrDefault(item => item.DeviceType == ObjectTypes.DimensionSideView);

                // If obj is not a DimensionObject, its viewport is none of the four, or the
                // category node is missing, the node is attached nowhere but is still listed for
                // NodeAddedCompleted.
                if (obj is DimensionObject)
                {
                    DimensionObject dimensionObj = obj as DimensionObject;
                    switch (dimensionObj.ViewPortType)
                    {
                        case ViewPortType.View3D:
                            if (contentDimensionItem != null && contentDimensionItem.ChildDevice != null)
                            {
                                contentDimensionItem.ChildDevice.Add(deviceTree);
                                // Expanding the category makes the newly added content area
                                // visible right away.
                                contentDimensionItem.IsExpaned = true;
                            }
                            break;
                        case ViewPortType.TOP:
                            if (leftProjectorDimensionItem != null && leftProjectorDimensionItem.ChildDevice != null)
                            {
                                leftProjectorDimensionItem.ChildDevice.Add(deviceTree);
                                leftProjectorDimensionItem.IsExpaned = true;
                            }
                            break;
                        case ViewPortType.FORWARD:
                            if (centerProjectorDimensionItem != null && centerProjectorDimensionItem.ChildDevice != null)
                            {
                                centerProjectorDimensionItem.ChildDevice.Add(deviceTree);
                                centerProjectorDimensionItem.IsExpaned = true;
                            }
                            break;
                        case ViewPortType.LEFT:
                            if (rightProjectorDimensionItem != null && rightProjectorDimensionItem.ChildDevice != null)
                            {
                                rightProjectorDimensionItem.ChildDevice.Add(deviceTree);
                                rightProjectorDimensionItem.IsExpaned = true;
                            }
                            break;
                        default:
                            break;
                    }
                }

                TreeNodeViewModelList.Add(deviceTree);
                if (message.IsSelected && isPaste == false)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NodeAddedCompleted?.Invoke(TreeNodeViewModelList);
                    });
                }
            }
            else
            {
                List<TreeNodeViewModel> TreeNodeViewModelList = new List<TreeNodeViewModel>();
                // All other tree types become a single node added to the root of DeviceCollection.
                TreeNodeViewModel deviceTree = Object2DeviceInfo(obj, true);
                if (message.IsSelected)
                {
                    deviceTree.IsSelect = true;
                    deviceTree.IsCurrentSelected = true;
                    _selectedNodeId = deviceTree.ObjectID;
                    // Update ListSelected
                    ListSelected.Add(deviceTree.ObjectID);
                    UpdateShiftAnchorNode?.Invoke(deviceTree);
                }
                else
                {
                    deviceTree.IsSelect = false;
                    deviceTree.IsCurrentSelected = false;
                    if (!message.IsAutoConfigure)
                    {
                        _selectedNodeId = null;
                    }
                    UpdateShiftAnchorNode?.Invoke(null);
                }

                DeviceCollection.Add(deviceTree);
                TreeNodeViewModelList.Add(deviceTree);
                // In this branch a DimensionObject also triggers NodeAddedCompleted when it was
                // not selected; a paste still suppresses it.
                if ((message.IsSelected || obj is DimensionObject) && isPaste == false)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NodeAddedCompleted?.Invoke(TreeNodeViewModelList);
                    });
                }
            }

            // Adding a UhdcServer ensures the 3D view category root node exists. The check by
            // DeviceType stops a second server from creating a duplicate.
            if (obj.ObjType == ObjectTypes.UhdcServer)
            {
                if (!_deviceCollection.Any(item => item.DeviceType == ObjectTypes.Dimension3DView))
                {
                    AddContentDimensionViewObject();
                }
            }

            // Runs after every branch, so it also covers the category node that may have just been
            // added.
            RefreshTreeVisibility();

            #region TestPattern

            // The batch completes when PasteIndex reaches PasteCount on the last pasted object.
            // Both counters are reset to 0 so a later paste starts fresh.
            if (isPaste && PasteCount != 0 && PasteCount == PasteIndex)
            {
                PasteIndex = 0;
                PasteCount = 0;

                // Find node with new ObjectId
                TreeTypes treeType = TreeTypes.None;
                // The mapping mirrors SetSelectedObjects, with MixedType resolved to its Projector
                // node.
                if (obj.TreeType == TreeTypes.MixedType)
                {
                    treeType = TreeTypes.Projector;
                }
                else if (obj.TreeType == TreeTypes.Projector)
                {
                    treeType = TreeTypes.Projector;
                }
                else if (obj.TreeType == TreeTypes.DimensionActive)
                {
                    treeType = TreeTypes.DimensionActive;
                }
                else
                {
                    treeType = TreeTypes.DimensionContentArea;
                }

                TreeNodeViewModel targetParent = null;
                var treeNode = FindObjectInTree(DeviceCollection, obj.ObjId, ref targetParent, treeType);


                // The node is found before the dispatcher call, and the event is raised only if
                // the lookup succeeded.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (treeNode != null)
                    {
                        PasteNodeAddedCompleted?.Invoke(treeNode);
                    }
                });
            }

            #endregion

        }

        /// <summary>
        /// Sets IsVisible on root nodes only; child nodes keep their flag. TreeRadioType 0 shows
        /// nodes whose TreeType compares at or below Projector, 1 shows None and DimensionActive,
        /// and 2 shows None and DimensionContentArea. Any other value hides every root node.
        /// </summary>
        public void RefreshTreeVisibility()
        {
            foreach (var item in DeviceCollection)
            {
                bool visibility = false;
                if (TreeRadioType == 0)
                {
                    visibility = item.TreeType <= TreeTypes.Projector ? true : false;
                }
                else if (TreeRadioType == 1)
                {
                    visibility = (item.TreeType == TreeTypes.None || item.TreeType == TreeTypes.DimensionActive) ? true : false;
                }
                else if (TreeRadioType == 2)
                {
                    visibility = (item.TreeType == TreeTypes.None || item.TreeType == TreeTypes.DimensionContentArea) ? true : false;
                }
                item.IsVisible = visibility;
            }
        }

        /// <summary>
        /// Builds an empty category node for one viewport: an empty ObjectID, an empty child list
        /// for content areas, and TreeType DimensionContentArea, so it is visible when
        /// TreeRadioType is 2. RefreshDeviceTree finds it again by DeviceType. Viewports other than
        /// the four listed leave DeviceType at its default and match none of those lookups.
        /// </summary>
        private TreeNodeViewModel CreateDimensionViewTreeNodeViewModel(String Name, ViewPortType viewType)
        {
            var content = new TreeNodeViewModel();
            content.ObjectID = String.Empty;
            content.DeviceName = Name;
            content.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            content.TreeType = TreeTypes.DimensionContentArea;

            switch (viewType)
            {
                case ViewPortType.View3D:
                    content.DeviceType = ObjectTypes.Dimension3DView;
                    break;
                case ViewPortType.TOP:
                    content.DeviceType = ObjectTypes.DimensionTopView;
                    break;
                case ViewPortType.FORWARD:
                    content.DeviceType = ObjectTypes.DimensionFrontView;
                    break;
                case ViewPortType.LEFT:
                    content.DeviceType = ObjectTypes.DimensionSideView;
                    break;
                default:
                    break;
            }
            return content;
        }
    }   // end of class
} // end of namespace
