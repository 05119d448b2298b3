/*
 * Handles the 3D simulator page's view-mode switches, its saved scene snapshots and the device
 * tree's context-menu actions. View settings are written both to CommonGlobal and to
 * _deviceList3DSimulatObjec, then the whole object is pushed through updateObjectMsg.
 * SceneItemsList is the on-screen copy of MasterDataManager's ScenceItemImageList, linked by Id,
 * and rename, delete and selection keep the two in step. Tree actions pick their targets from the
 * isRightClick flags, ListSelected, TempListSelected or the single right-clicked id. Loaded
 * rebuilds the scene list and adds a stage or scene only when the stage or scene list is empty;
 * several scene commands later read SceneList(true)[0].
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using log4net.Repository.Hierarchy;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;
using Application = System.Windows.Application;
using Cursor = System.Windows.Input.Cursor;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.Forms.MessageBox;
using ViewModeType = LorviZa.Model.ViewModeType;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel:BasePageViewModel
    {
        /// <summary>
        /// Runs after IsPerspective has changed. The mode is copied to CommonGlobal.VSViewMode and
        /// to the view-setting object, and in both branches the object is then pushed to the
        /// renderer with an empty callback.
        /// </summary>
        [RelayCommand]
        private void ViewModeRadioButtonChecked(object obj)
        {
            if (IsPerspective) // ON
            {
                CommonGlobal.VSViewMode = ViewModeType.Perspective;
                // Perspective mode turns scene controls back on only for ViewPort1 or ViewPort2;
                // for any other viewport SceneIsEnabled keeps its current value.
                if (CommonGlobal.VPViewType == ViewPortType.ViewPort1
                    || CommonGlobal.VPViewType == ViewPortType.ViewPort2)
                {
                    SceneIsEnabled = true;
                }
                _deviceList3DSimulatObjec.ViewSettingObject.ViewMode = ViewModeType.Perspective;
            }
            else // OFF
            {
                CommonGlobal.VSViewMode = ViewModeType.Orthographic;
                // The brush compares equal only when SceneClick has highlighted the scene entry.
                // In that case the highlight is reset and the right panel goes to EmptyPage, so
                // the scene page does not stay open while scenes are turned off.
                if (IsSceneClick.Color == (Color)ColorConverter.ConvertFromString("#FF204652"))
                {
                    IsSceneClick = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#353535"));
                    PageUtilities.RightPanelNavigatePage("EmptyPage", "");
                }
                // Orthographic mode always turns off and collapses the scene card, whatever it was
                // showing.
                SceneIsEnabled = false;
                SceneCardIsExpanded = false;
                _deviceList3DSimulatObjec.ViewSettingObject.ViewMode = ViewModeType.Orthographic;
            }
            updateObjectMsg.UpdateDeviceList3DSimulatorWpf(_deviceList3DSimulatObjec, b => { });
        }

        [RelayCommand]
        private void ShowListNameChecked(object obj)
        {
            if (ShowListName) // ON
            {
                // The chained assignment writes the same value to the view-setting object and to
                // the global setting, so the two stay equal.
                _deviceList3DSimulatObjec.ViewSettingObject.ShowListName = CommonGlobal.VSShowListName = true;
            }
            else // OFF
            {
                _deviceList3DSimulatObjec.ViewSettingObject.ShowListName = CommonGlobal.VSShowListName = false;
            }
            // Sent after either branch so the renderer always gets the new flag.
            updateObjectMsg.UpdateDeviceList3DSimulatorWpf(_deviceList3DSimulatObjec, b => { });
        }

        [RelayCommand]
        private void AddScene(object obj)
        {
            // When _addSceneIsEnabled is false, a warning dialog is shown first. Adding continues
            // only if ShowDialog returns true; false or null ends the command.
            if (!_addSceneIsEnabled)
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_SIM_MSCENE_Title"),
                        LanguageUtils.GetLanguageText("WM_SIM_MSCENE_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                    { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }
            // The scene card is expanded before the default-scene check, so it stays expanded even
            // when nothing is created.
            SceneCardIsExpanded = true;
            // Element 0 of SceneList(true) is the default scene. Its camera center, rotation and
            // field of view become the new snapshot's values.
            if ((IIAController.Controller.MasterDataManager.Default.SceneList(true)!= null
                && IIAController.Controller.MasterDataManager.Default.SceneList(true).Count > 0))
            {
                // Any exception from naming, path lookup or image creation ends the command
                // quietly, with no message.
                try
                {
                    string sceneName = "Scene";
                    // The current scene items and the base text "Scene" go to GetDefaultName, and
                    // its result is used as the new scene's name.
                    string del = GetDefaultName(SceneItemsList.ToList(), sceneName);
                    string savePath = ProjectManager.GetInstance().GetScenePath();
                    IIAVector3 center = IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ConfigInfo.Center;
                    IIAVector3 rotatoin = IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ConfigInfo.Rotation;
                    float Fov = IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].Fov;
                    CreateSceneImage(savePath, del, center, rotatoin, Fov);
                }
                catch (Exception)
                {
                }
            }
        }

        [RelayCommand]
        public void ReSceneName(object obj)
        {
            // The argument is expected to be the context MenuItem whose DataContext is the
            // SceneItem to rename.
            if (obj == null)
            {
                return;
            }
            var mitem = obj as Wpf.Ui.Controls.MenuItem;
            // Each null check throws and catches at once, so the DebugInfo-formatted message is
            // logged through LogUtils before the command returns.
            try
            {
                if (mitem == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("mitem is null"));
                }
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe, null);
                return;
            }

            var scene = mitem.DataContext as SceneItem;
            try
            {
                if (scene == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("Scene is null"));
                }
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe, null);
                return;
            }

            // The dialog receives both the item and the whole list, so it can compare the new name
            // against the other scenes.
            RenameScene win = new RenameScene();

            win.SceneItem = scene;
            win.SceneItemsList = SceneItemsList;
            PopWindowHelper.ShowDialogWindow(win);

            // After the modal dialog closes, the item's current SceneName is copied to the master
            // entry with the same Id. This runs whether or not the name changed, so the master
            // list matches the UI list.
            SceneItemObject? item = IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.FirstOrDefault(item => item.ObjId == scene.Id);
            try
            {
                if (item == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("SceneItem is null"));
                }
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe, null);
                return;
            }
            item.ObjName = scene.SceneName;
        }

        [RelayCommand]
        public void DeleteScene(object obj)
        {
            var ele = obj as Wpf.Ui.Controls.MenuItem;
            try
            {
                if (ele == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("mitem is null"));
                }
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe, null);
                return;
            }
            // Any result other than true, cancel or a closed dialog, ends the command without
            // changes.
            if (MessageBoxWindow.ShowDialog(
                     null,
                     LanguageUtils.GetLanguageText("GL_Delete"),
                     LanguageUtils.GetLanguageText("S_Scene_Delete_Msg_Scene"),
                     LanguageUtils.GetLanguageText("GL_Delete"),
                     LanguageUtils.GetLanguageText("GL_Cancel")) != true)
                return;

            // The scene is removed from the UI list and from the master list, matched by Id. If
            // the DataContext is not a SceneItem, nothing is removed, but the flag and message
            // below still run.
            if (ele.DataContext is SceneItem saceneItem)
            {
                SceneItemsList.Remove(saceneItem);
                SceneItemObject? item = IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.FirstOrDefault(item => item.ObjId == saceneItem.Id);
                IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.Remove(item);
            }
            // Deleting resets _addSceneIsEnabled to true, so the next AddScene skips its warning.
            // Listeners of ChangeSceneListCount are notified with an empty payload.
            _addSceneIsEnabled = true;
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.ChangeSceneListCount);
        }

        [RelayCommand]
        public void SceneClick(object obj)
        {
            // This brush value is the one ViewModeRadioButtonChecked tests to see whether the
            // scene entry is highlighted.
            IsSceneClick = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF204652"));

            // The tree selection is cleared and the 3D selection is set to null, so the scene is
            // the only thing shown as selected.
            UnSelectedNode(DeviceCollection);

            CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>().SelectionObjectWpf(null);
            // SceneList(true)[0] is indexed with no count check. The right panel, the
            // SetIsSelectState message and the zoom-page close all use the default scene's ObjId.
            PageUtilities.RightPanelNavigatePage("Scene", IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ObjId);
            WeakReferenceMessenger.Default.Send(IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ObjId, MessageToken.SetIsSelectState);
            WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.CameraZoomInPagesClose);
        }

        [RelayCommand]
        public void SceneSelectionChanged(object obj)
        {
            // SceneIsEnabled doubles as a busy flag. It is cleared before playback starts, set
            // back on each failed lookup below, and set back in the playback callback.
            if (SelectSceneItem != null && SceneIsEnabled)
            {
                // A new animation starts only when there is no task or it RanToCompletion. A task
                // in any other state, such as running, faulted or canceled, causes the selection
                // change to be ignored.
                if (PlaySceneListTask == null || PlaySceneListTask.Status == TaskStatus.RanToCompletion)
                {
                    SceneIsEnabled = false;

                    // The snapshot must be found both in the master list and in SceneItemsList by
                    // the selected Id. If either is missing, the error is logged and the flag is
                    // set back.
                    SceneItemObject? sitemObject = IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.FirstOrDefault(item => item.ObjId == SelectSceneItem.Id);
                    try
                    {
                        if (sitemObject == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("sitemObject is null"));
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        SceneIsEnabled = true;
                        LogUtils.Error(ioe);
                        return;
                    }

                    var sItem = SceneItemsList.FirstOrDefault(item => item.Id == SelectSceneItem.Id);
                    try
                    {
                        if (sItem == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("sItem is null"));
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        SceneIsEnabled = true;
                        LogUtils.Error(ioe);
                        return;
                    }

                    if (IIAController.Controller.MasterDataManager.Default.SceneList(true) != null
               && IIAController.Controller.MasterDataManager.Default.SceneList(true).Count > 0)
                    {
                        // A two-step path is built. Entry 0 is the default scene, entry 1 is a new
                        // SceneObject that copies the selected snapshot's id, rotation, center and
                        // field of view. Playback moves from the first to the second at speed 1.0.
                        var list = new List<SceneObject>();
                        var defaultScene = IIAController.Controller.MasterDataManager.Default.SceneList(true)[0];
                        list.Add(defaultScene);
                        SceneObject objectData = new SceneObject();
                        objectData.ObjId = sitemObject.ObjId;
                        objectData.ConfigInfo.Rotation = sitemObject.ConfigInfo.Rotation;
                        objectData.ConfigInfo.Center = sitemObject.ConfigInfo.Center;
                        objectData.Fov = sitemObject.Fov;
                        list.Add(objectData);
                        float speed = 1.0F;

                        // The completion callback clears PlaySceneListTask and re-enables scenes,
                        // so the next selection passes the guard above.
                        updateObjectMsg.PlaySceneListWpf(list, speed, 0.0f, true,
                            b => { PlaySceneListTask = null; SceneIsEnabled = true; });
                    }
                }
            }
        }

        [RelayCommand]
        public void MenuItemClick(object sender)
        {
            if (sender == null)
            {
                return;
            }
            else
            {
                // IsContextMenuWith3D is false only while the Add call runs and is then set to
                // true, whatever its value was before.
                CommonGlobal.IsContextMenuWith3D = false;
                // The menu tag text picks the Add method. Several names differ from their method:
                // Square adds a content area, Circle a content area projector, Rectangle a plane.
                // Unknown tags do nothing.
                switch (sender.ToString())
                {
                    case "Projector":
                        AddVirtualProjector();
                        break;
                    case "Camera":
                        AddVirtualCamera();
                        break;
                    case "FMP":
                        AddVirtualFMP();
                        break;
                    case "LedDisplay":
                        AddVirtualLedDisplay();
                        break;
                    case "Screen":
                        AddVirtualScreen();
                        break;
                    case "Torus":
                        AddVirtualTorus();
                        break;
                    case "Cylinder":
                        AddVirtualCylinder();
                        break;
                    case "Square":
                        AddContentArea();
                        break;
                    case "Circle":
                        AddContentAreaProjector();
                        break;
                    case "Cone":
                        AddContentCone();
                        break;
                    case "Sphere":
                        AddContentSphere();
                        break;
                    case "Cube":
                        AddContentCube();
                        break;
                    case "Pyramid":
                        AddContentPyramid();
                        break;
                    case "Light":
                        AddContentLight();
                        break;
                    case "Diagram":
                        AddContentDiagram();
                        break;
                    case "Rectangle":
                        AddContentPlane();
                        break;
                    case "Import":
                        AddContentImport();
                        break;
                    case "GeoSimImport":
                        AddContentGeoSimImport();
                        break;
                    case "Human":
                        AddContentHuman();
                        break;
                    default:
                        break;
                }
                CommonGlobal.IsContextMenuWith3D = true;
            }
        }

        /// <summary>
        /// Runs each time the page loads. It resets the tree mode, clears the undo history and
        /// tells the toolbar, then waits 60 ms before touching the data lists.
        /// </summary>
        [RelayCommand]
        private async void Loaded()
        {
            TreeRadioType = 0;
            UndoUtils.Clear();
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.ToolBarUndoClearState);
            await Task.Delay(60);
            // The add-scene warning flag is reset on every load.
            _addSceneIsEnabled = true;
            // A stage is added only when the stage list is empty, so reloading adds no duplicates.
            if (IIAController.Controller.MasterDataManager.Default.StageList(true).Count == 0)
            {
                AddContentStage();
            }

            // A virtual scene is added only when the scene list is empty. SceneClick indexes
            // SceneList(true)[0] with no count check.
            if (IIAController.Controller.MasterDataManager.Default.SceneList(true).Count == 0)
            {
                ObjectManager.GetInstance().AddVirtualScene();
            }

            // The UI list is rebuilt from the master list on every load. Each entry gets its image
            // loaded from the stored path and keeps the master ObjId as its Id, the key later used
            // by rename, delete and selection.
            SceneItemsList.Clear();
            if (IIAController.Controller.MasterDataManager.Default.ScenceItemImageList.Count > 0)
            {
                foreach (SceneItemObject iItem in IIAController.Controller.MasterDataManager.Default.ScenceItemImageList)
                {
                    SceneItemsList.Add(new SceneItem
                    {
                        BitImage = SceneLoadImage(iItem.SceneImagePath),
                        ImagePath = iItem.SceneImagePath,
                        SceneName = iItem.ObjName,
                        Id = iItem.ObjId,
                    });
                }
            }

            UnSelectedNode(DeviceCollection);
        }



        public void TreeIsSelected(TreeNodeViewModel model)
        {
            // Only a node marked as the current selection replaces ListSelected, leaving it with
            // that node's id alone; any other node leaves the list unchanged.
            if (model != null && model.IsCurrentSelected)
            {
                ListSelected.Clear();
                ListSelected.Add(model.ObjectID);
            }
        }

        /// <summary>
        /// Recursive walk that clears the select, current-select and context-menu flags on every
        /// node, at any depth.
        /// </summary>
        public void UnSelectedNode(ObservableCollection<TreeNodeViewModel> treeNodeViewModelList)
        {
            foreach (TreeNodeViewModel treeModel in treeNodeViewModelList)
            {
                treeModel.IsSelect = false;
                treeModel.IsCurrentSelected = false;
                treeModel.IsContentMenuOpened = false;
                if (treeModel.ChildDevice != null)
                {
                    UnSelectedNode(treeModel.ChildDevice);
                }
            }
        }

        /// <summary>
        /// Same reset starting from the DeviceCollection roots. Child branches go to the recursive
        /// overload.
        /// </summary>
        public void UnSelectedNode()
        {
            foreach (TreeNodeViewModel treeModel in DeviceCollection)
            {
                treeModel.IsSelect = false;
                treeModel.IsCurrentSelected = false;
                treeModel.IsContentMenuOpened = false;
                if (treeModel.ChildDevice != null)
                {
                    UnSelectedNode(treeModel.ChildDevice);
                }
            }
        }

        [RelayCommand]
        private void TreeViewItemCopyClick()
        {
            // For a multi-select right-click, the copy source is ListSelected, or TempListSelected
            // when the click was on an unselected collection.
            if (isRightClickMultiSelect)
            {
                List<string> collectionToUse = null;
                if (!isRightClickUnSelectedCollection)
                {
                    collectionToUse = ListSelected;
                }
                else
                {
                    collectionToUse = TempListSelected;
                }
                // Only ids allowed to be copied are kept. If none remain, nothing is copied and
                // the clipboard is left as it was.
                var IDList = collectionToUse
                    .Where(id => IsDeviceOperationEnabled(id, TreeNodeOperation.Copy))
                    .ToList();
                if (IDList.Any())
                {
                    ItemsCopy(IDList);
                }
            }
            else
            {
                // A single copy uses the id of the node whose context menu was opened.
                ItemCopy(_contentMenuSelectedObjId);
            }
        }

        [RelayCommand]
        private void TreeViewItemPasteClick()
        {
            // The single-object clipboard format is checked before the multi-object one. If
            // neither is present, paste does nothing.
            if (Clipboard.GetDataObject()?.GetDataPresent(typeof(VSSObjectCopyModel)) == true)
            {
                ItemPaste();
            }
            else if (Clipboard.GetDataObject()?.GetDataPresent(typeof(VSSMultiObjectCopyModel)) == true)
            {
                ItemsPaste();
            }
        }

        [RelayCommand]
        private void TreeViewItemDeleteClick()
        {
            if (isRightClickMultiSelect)
            {
                var deleteText = LanguageUtils.GetLanguageText("S_DL_Delete_Msg_Object");
                // Only the multi-select path asks for confirmation here. The single path calls
                // ItemDelete with true and no dialog in this method.
                var result = MessageBoxWindow.ShowDialog(null,
                    LanguageUtils.GetLanguageText("GL_Delete"), deleteText,
                    LanguageUtils.GetLanguageText("GL_Delete"),
                    LanguageUtils.GetLanguageText("GL_Cancel"));
                if (result is true)
                {
                    List<string> collectionToUse = null;
                    if (!isRightClickUnSelectedCollection)
                    {
                        collectionToUse = ListSelected;
                    }
                    else
                    {
                        collectionToUse = TempListSelected;
                    }
                    // The ids go through three steps: items whose Delete operation is disabled are
                    // dropped, then linked special devices are handled, then collection items are
                    // filtered. IsNotDelete is true only while the last two steps run.
                    var IDList = collectionToUse
                        .Where(id => IsDeviceOperationEnabled(id, TreeNodeOperation.Delete))
                        .ToList();
                    IsNotDelete = true;
                    var filteredList = HandleLinkedSpecialDevice(IDList);
                    List<string> finalList = FilterDeleteCollectionItems(filteredList);
                    IsNotDelete = false;
                    ItemsDelete(finalList);
                }
                else
                {
                    // Cancelling returns before the IsDelete reset at the end.
                    return;
                }
            }
            else
            {
                // The single delete uses SelectTreeNodeId, while rename, copy and show/hide use
                // the context-menu id.
                ItemDelete(SelectTreeNodeId, true);
            }
            // IsDelete is reset after both finished delete paths.
            IsDelete = false;
        }

        [RelayCommand]
        private void TreeViewItemRenameClick()
        {
            ItemRename(_contentMenuSelectedObjId);
        }

        [RelayCommand]
        private void TreeViewItemShowHideClick()
        {
            // Checks run in a fixed order: a selected collection, then a selected dimension
            // collection, then a right-click multi-select, then the single right-clicked node.
            if (IsOnlyCurrentCollectionSelected())
            {
                CollectionHide();
            }
            else if (IsOnlySingleDimensionCollectionSelected(ListSelected))
            {
                DimensionCollectionHide();
            }
            else if (isRightClickMultiSelect)
            {

                // A right-click on an unselected collection or dimension collection hides that
                // collection and skips the rest of the selection.
                if (isRightClickUnSelectedCollection)
                {
                    CollectionHide();
                    return;
                }
                else if (isRightClickUnSelectedDimensionCollection)
                {
                    DimensionCollectionHide();
                    return;
                }
                // Ids whose ShowHide operation is disabled are dropped before the hide status is
                // checked.
                var filteredList = ListSelected
                    .Where(id => IsDeviceOperationEnabled(id, TreeNodeOperation.ShowHide))
                    .ToList();
                // Check all the status of hide
                bool allHideValuesSame = CheckAllHideStatusSame(filteredList);

                // For example, three items that are all hidden are each toggled to shown. One
                // hidden and two shown are all set to hidden.
                if (allHideValuesSame)
                {
                    // All the status of hide are same,set another status
                    foreach (var id in filteredList)
                    {
                        ShowHide(id);
                    }
                }
                else
                {
                    // set all the status of hide to true
                    SetAllHideToTrue(filteredList);
                }
            }
            else
            {
                ShowHide(_contentMenuSelectedObjId);
            }
        }

        [RelayCommand]
        private void TreeViewItemLockClick()
        {
            // Uses the same order of checks as show/hide. In the multi-select branch, ListSelected
            // is used without any permission filter.
            if (IsOnlyCurrentCollectionSelected())
            {
                CollectionLock();
            }
            else if (IsOnlySingleDimensionCollectionSelected(ListSelected))
            {
                DimensionCollectionLock();
            }
            else if (isRightClickMultiSelect)
            {

                if (isRightClickUnSelectedCollection)
                {
                    CollectionLock();
                    return;
                }
                else if (isRightClickUnSelectedDimensionCollection)
                {
                    DimensionCollectionLock();
                    return;
                }

                // Check if all isLocked values are the same
                bool allLockValuesSame = CheckAllLockStatusSame(ListSelected);

                // For example, two locked items are both unlocked. One locked and one unlocked are
                // both set to locked.
                if (allLockValuesSame)
                {
                    // Changes when all isLocked values are the same
                    foreach (var id in ListSelected)
                    {
                        ItemLock(id);
                    }
                }
                else
                {
                    // set all the status of lock to true
                    SetAllLockToTrue(ListSelected);
                }
            }
            else
            {
                ItemLock(_contentMenuSelectedObjId);
            }
        }

        [RelayCommand]
        private void TreeViewItemCollectClick()
        {
            // Targets for the new collection depend on the clicked node. If it is part of the
            // current selection, all of ListSelected is used. An unselected Dimension node gives
            // its children's ids, an empty list if it has none. Any other node gives its own id.
            if (!string.IsNullOrEmpty(SelectTreeNodeId))
            {
                TreeNodeViewModel model = null;
                TreeNodeViewModel parent = null;
                model = FindNodeInTree(DeviceCollection, SelectTreeNodeId, ref parent);
                if (model != null)
                {
                    List<string> collectionToUse = null;
                    if (model.IsCurrentSelected)
                    {
                        collectionToUse = ListSelected;
                    }
                    else if (model.DeviceType == ObjectTypes.Dimension)
                    {
                        collectionToUse = new List<string>();
                        if (model.ChildDevice != null)
                            foreach (var childDevice in model.ChildDevice)
                            {
                                collectionToUse.Add(childDevice.ObjectID);
                            }
                    }
                    else
                    {
                        collectionToUse = new List<string>();
                        collectionToUse.Add(model.ObjectID);
                    }
                    // The tree selection is cleared before the collection is made. IsNotDelete is
                    // true only during CreateCollect, and sorting is turned on afterwards.
                    UnSelectedNode(DeviceCollection);
                    IsNotDelete = true;
                    CreateCollect(collectionToUse);
                    IsNotDelete = false;
                    SortIsEnabled = true;
                }
            }
        }

        [RelayCommand]
        private void TreeViewItemUnCollectClick()
        {
            if (!string.IsNullOrEmpty(SelectTreeNodeId))
            {
                TreeNodeViewModel model = null;
                TreeNodeViewModel parent = null;
                model = FindNodeInTree(DeviceCollection, SelectTreeNodeId, ref parent);
                if (model != null)
                {
                    // Here an unselected Dimension node is taken apart as itself. Any other node
                    // in this case, a selected collection, takes apart its parent. IsDelete is
                    // true only during the call, and the early return skips
                    // RemoveTopEmptyCollection.
                    if ((model.DeviceType == ObjectTypes.Dimension && !model.IsCurrentSelected) || IsOnlyCurrentCollectionSelected())
                    {
                        IsDelete = true;
                        if (model.DeviceType != ObjectTypes.Dimension)
                        {
                            UnCollect(parent);
                        }
                        else
                        {
                            UnCollect(model);
                        }
                        IsDelete = false;
                        return;
                    }
                    else if (!model.IsCurrentSelected && model.IsCollect)
                    {
                        // An unselected collected node may appear in more than one place under the
                        // same ObjectID. With more than one, only this copy is removed from its
                        // parent. With exactly one, the first match is also marked as not
                        // collected and added at the root.
                        var superSets = FindListObjectInTree(DeviceCollection, model.ObjectID);
                        if (superSets.Count > 1)
                        {
                            parent?.ChildDevice?.Remove(model);
                        }
                        else
                        {
                            parent?.ChildDevice?.Remove(model);
                            TreeNodeViewModel MergeModel = superSets.First();
                            MergeModel.IsCollect = false;
                            DeviceCollection.Add(MergeModel);
                        }
                    }
                    else
                    {
                        // Otherwise the selected layout nodes are filtered and taken out of their
                        // collections.
                        var layoutNodeIds = GetSelectedLayoutNodeIds(DeviceCollection);
                        var finalList = FilterUnCollectCollectionItems(layoutNodeIds);
                        HandleNormalItemUnCollect(finalList);
                    }
                    // Runs after both non-returning branches to clear a top-level collection left
                    // empty by the change.
                    RemoveTopEmptyCollection(model);
                }
            }
        }

        /// <summary>
        /// Double-tap object naming
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void MouseDoubleButton(object obj)
        {
            // The argument is cast directly, so null ends the command and a value of any other
            // type throws.
            TreeNodeViewModel model = (TreeNodeViewModel)obj;
            if (model == null)
            {
                return;
            }

            // For an FMP node the double-click is sent for the FMP's ParentId, not its own id.
            // Every other node sends its own ObjectID together with the current viewport type.
            if (model.DeviceType == ObjectTypes.Fmp)
            {
                var fmp = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(model.ObjectID);
                updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, fmp.ParentId, b => { });
                return;
            }
            updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, model.ObjectID, b => { });
        }
    }
}
