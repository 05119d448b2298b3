/*
 * Helper methods for the 3D simulator device list page. Requests to add content areas, shapes,
 * lights, imports and humans are passed to ObjectManager. The page's own tree and scene list are
 * filled here: DeviceCollection gets view port and collection nodes, and SceneItemsList gets scene
 * thumbnails. The edit flags and stack choices are set, and pairing state is spread through the
 * device tree and then checked at each top-level content area. Onsite objects become
 * GeometryLeftViewModel tree nodes. Shared state lives in the page's collections and flags, and in
 * CommonGlobal's view and edit modes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using GarvoLio.Data;
using GarvoLio.Enumeration;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LorviZa.ViewModels
{
public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Adds the content area.
        /// </summary>
        /// <param name="outlineObject">The outline object.</param>
        private void AddContentArea(ContentsOutlineSimObject outlineObject = null)
        {
            // Each Add wrapper in this group forwards its optional argument, including a null
            // default, unchanged to the matching method on the instance returned by
            // ObjectManager.GetInstance(). Nothing about the added object is stored in this view
            // model.
            ObjectManager.GetInstance().AddContentArea(outlineObject);
        }
        /// <summary>
        /// Adds the content area projector.
        /// </summary>
        /// <param name="outlineObject">The outline object.</param>
        private void AddContentAreaProjector(ContentsOutlineSimObject outlineObject = null)
        {
            // Same forwarding as AddContentArea, but to the projector variant of the content area.
            ObjectManager.GetInstance().AddContentAreaProjector(outlineObject);
        }
        /// <summary>
        /// Adds the content cone.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentCone(StructureObject structureObject = null)
        {
            // The shape wrappers from here on (cone, sphere, cube, pyramid) all take a
            // StructureObject and differ only in which ObjectManager method receives it.
            ObjectManager.GetInstance().AddVirtualCone(structureObject);
        }
        /// <summary>
        /// Adds the content sphere.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentSphere(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualSphere(structureObject);
        }
        /// <summary>
        /// Adds the content cube.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentCube(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualCube(structureObject);
        }
        /// <summary>
        /// Adds the content pyramid.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentPyramid(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualPyramid(structureObject);
        }
        /// <summary>
        /// Adds the content stage.
        /// </summary>
        private void AddContentStage()
        {
            // Unlike the other wrappers, this one takes no argument, so no existing object can be
            // passed in for the stage.
            ObjectManager.GetInstance().AddVirtualStage();
        }
        /// <summary>
        /// Adds the content 3D object.
        /// </summary>
        private void AddContentDimensionViewObject()
        {
            // Builds one tree node for each of four view ports. The labels map to ViewPortType
            // values: "Front View" to FORWARD and "Side View" to LEFT.
            TreeNodeViewModel ThreeDViewObject = CreateDimensionViewTreeNodeViewModel("3D View", ViewPortType.View3D);
            TreeNodeViewModel TopViewObject = CreateDimensionViewTreeNodeViewModel("Top View", ViewPortType.TOP);
            TreeNodeViewModel FrontViewObject = CreateDimensionViewTreeNodeViewModel("Front View", ViewPortType.FORWARD);
            TreeNodeViewModel SideViewObject = CreateDimensionViewTreeNodeViewModel("Side View", ViewPortType.LEFT);
            // The nodes are appended after any entries already in DeviceCollection. The order of
            // these Add calls sets their order in the tree: 3D, Top, Front, Side.
            DeviceCollection.Add(ThreeDViewObject);
            DeviceCollection.Add(TopViewObject);
            DeviceCollection.Add(FrontViewObject);
            DeviceCollection.Add(SideViewObject);
        }
        /// <summary>
        /// Adds the content light.
        /// </summary>
        /// <param name="lightObject">The light object.</param>
        private void AddContentLight(LightObject lightObject = null)
        {
            ObjectManager.GetInstance().AddVirtualLight(lightObject);
        }
        /// <summary>
        /// Adds the content plane.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentPlane(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualPlane(structureObject);
        }
        /// <summary>
        /// Adds the content diagram.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentDiagram(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualDiagram(structureObject);
        }


        /// <summary>
        /// Adds the content import.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentImport(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualImport(structureObject);
        }
        /// <summary>
        /// Adds the content GeoSimImport.
        /// </summary>
        /// <param name="structureObject"></param>
        private void AddContentGeoSimImport(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualGeoSimImport(structureObject);
        }

        /// <summary>
        /// Adds the content human.
        /// </summary>
        /// <param name="structureObject">The structure object.</param>
        private void AddContentHuman(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualHuman(structureObject);
        }
        /// <summary>
        /// Creates the collection node.
        /// </summary>
        /// <returns></returns>
        private TreeNodeViewModel CreateCollectTreeNodeViewModel()
        {
            // AddVirtualCollect may return null. In that case the caller still gets a non-null
            // node, left with default values and no child collection.
            CollectObject objInfo = ObjectManager.GetInstance().AddVirtualCollect();
            TreeNodeViewModel root = new();
            if (objInfo is not null)
            {
                root.ObjectID = objInfo.ObjId;
                root.DeviceName = objInfo.ObjName;
                // The node gets an empty child collection, so other nodes can later be added under
                // this collection node.
                root.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                root.TreeType = TreeTypes.Device;
                root.DeviceType = ObjectTypes.CollectNode;
            }
            return root;
        }
        /// <summary>
        /// Scenes the load image.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private BitmapImage SceneLoadImage(string path)
        {
            // FilePath is only used in the backslash branch, to hold the bare file name.
            string FilePath = string.Empty;
            string ImgPath = string.Empty;
            // A path containing a backslash is cut down to its file name, so only the name is
            // joined to the scene folder. For example, "D:\img\a.png" becomes the scene path
            // followed by "a.png". A name with no backslash is appended as given. The two strings
            // are joined directly, with no separator inserted.
            if (path.Contains(@"\"))
            {
                FilePath = System.IO.Path.GetFileName(path);
                ImgPath = ProjectManager.GetInstance().GetScenePath() + FilePath;
            }
            else
            {
                ImgPath = ProjectManager.GetInstance().GetScenePath() + path;
            }

            // The image is created before the try block, so any load failure still returns a
            // non-null BitmapImage, in whatever state it reached.
            BitmapImage Image = new BitmapImage();
            try
            {
                // The file is opened read-only and closed when the using block ends.
                using (var stream = new System.IO.FileStream(ImgPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    Image.BeginInit();
                    // OnLoad makes EndInit read the whole stream into memory, so the image stays
                    // usable after the stream is disposed. Without it, decoding would be deferred
                    // and would fail once the file stream is closed.
                    Image.CacheOption = BitmapCacheOption.OnLoad;
                    Image.StreamSource = stream;
                    Image.EndInit();
                    // Freezing makes the image read-only and usable from threads other than the
                    // one that created it.
                    Image.Freeze();
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed, such as a missing file or undecodable data. Callers
            // cannot tell a failed load from a successful one by the return value.
            return Image;
        }
        /// <summary>
        /// Creates the scene image.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="Name">The name.</param>
        private void CreateSceneImage(string path, string Name,IIAVector3 center, IIAVector3 rotation, float fov)
        {
            // One GUID serves as both the scene object's id and its stored image file name,
            // "<guid>.png".
            string ID = Guid.NewGuid().ToString();
            string ImageName = ID + ".png";
            // The image is handed to AddSceneItemWpf together with a callback. Scene data and list
            // entries are created only inside that callback, and only when isSuccess is true, so a
            // failed add leaves both lists untouched.
            updateObjectMsg.AddSceneItemWpf(ImageName, path, isSuccess => 
            {
                if(isSuccess)
                {
                    // ImageName and ObjName receive the display name, while SceneImagePath holds
                    // the generated "<guid>.png" file name.
                    SceneItemObject Scene = new SceneItemObject { ImageName = Name, SceneImagePath = ImageName, ObjName = Name, ObjId = ID };
                    Scene.ConfigInfo.Center = center;
                    Scene.ConfigInfo.Rotation = rotation;
                    Scene.Fov = fov;
                    // The scene is registered in the master data list before its UI entry is added
                    // to SceneItemsList.
                    MasterDataManager.Default.ScenceItemImageList.Add(Scene);
                    // SceneImagePath has no backslash, so SceneLoadImage appends it directly to
                    // the scene folder path.
                    SceneItemsList.Add(new SceneItem { BitImage = SceneLoadImage(Scene.SceneImagePath), ImagePath = Scene.SceneImagePath, SceneName = Scene.ObjName, Id = Scene.ObjId });
                    // The check uses equality, so it fires only when this addition brings the list
                    // to exactly 99 entries. It then turns off further scene adding through the
                    // backing field.
                    if (SceneItemsList.Count == 99)
                    {
                        _addSceneIsEnabled = false;
                    }
                    // An empty-string message on ChangeSceneListCount tells listeners that the
                    // scene list size has changed.
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ChangeSceneListCount);
                }
            });
        }
        /// <summary>
        /// Loads the scene right panel.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void LoadSceneRightPanel(SceneObject obj)
        {
            // Opens the right panel's "Scene" page for the given object's id. The object must be
            // non-null, since its ObjId is read directly.
            PageUtilities.RightPanelNavigatePage("Scene", obj.ObjId, false);
        }
        /// <summary>
        /// Activats the scene item.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ActivatSceneItem(string message)
        {
            // The message carries a scene item id. FirstOrDefault yields null when no item has
            // that id, which clears the current selection.
            SelectSceneItem = SceneItemsList.FirstOrDefault(x => x.Id == message);
            // ScrollViewer を最初に戻す
            ChangeScrollVerticalOffsetEvent?.Invoke();
        }
        /// <summary>
        /// Changes the can edit flag.
        /// </summary>
        /// <param name="editFlag">if set to <c>true</c> [edit flag].</param>
        private void ChangeCanEditFlag(object editFlag)
        {
            // Convert.ToBoolean returns false for a null argument and parses strings such as
            // "True". A value that cannot be converted throws.
            bool Flag = Convert.ToBoolean(editFlag);
            bool v;
            // In this chained assignment, Flag goes to ViewSetEnable, v and TreeViewTopEnable.
            // CanEnable is then set from v, so all four flags end up equal to Flag.
            TreeViewTopEnable = v = ViewSetEnable = Flag;
            CanEnable = v;
            if (Flag == false)
            {
                // 編集モードがOff⇒シーンアイテムは押下不可となる
                SceneIsEnabled = false;
            }
            else
            {
                // 編集モードがOn⇒シーンアイテムは押下可能となる
                if (CommonGlobal.VPViewType == ViewPortType.View3D || CommonGlobal.VPViewType == ViewPortType.STEL_VIEW)
                {
                    // Turning edit mode on enables scene items only in the View3D or STEL_VIEW
                    // view ports with the Scene2D view mode. In any other combination,
                    // SceneIsEnabled keeps its previous value.
                    if (CommonGlobal.VSViewMode == ViewModeType.Scene2D)
                    {
                        SceneIsEnabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Edits the mode change.
        /// </summary>
        /// <param name="editFlag">The edit flag.</param>
        private void EditModeChange(string editFlag)
        {
            // The toggle runs only when all four enable flags are true, so it does nothing while
            // any part of the page is disabled.
            if (!SceneIsEnabled || !CanEnable || !TreeViewTopEnable || !ViewSetEnable)
            {
                return;
            }
            // Switches between On and Off. Any other EditModeType value is left unchanged, but the
            // update message below is still sent.
            if (CommonGlobal.VSEditMode == EditModeType.Off)
            {
                CommonGlobal.VSEditMode = EditModeType.On;
            }
            else if (CommonGlobal.VSEditMode == EditModeType.On)
            {
                CommonGlobal.VSEditMode = EditModeType.Off;
            }
            // Listeners are told to refresh their edit mode display, using an empty payload on
            // UpdateEditModeSelectedSim.
            WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
        }
        /// <summary>
        /// Resets the stack list.
        /// </summary>
        private void ResetStackList()
        {
            // Puts the stack selector into its idle state: a single "---" placeholder, the control
            // disabled, and index 0 selecting that placeholder.
            ObservableCollection<string> stackItmsList = new();
            stackItmsList.Add("---");
            StackControlEnable = false;
            StackList = stackItmsList;
            SelectedStackIndex = 0;
        }
        /// <summary>
        /// Updates the stack list.
        /// </summary>
        private void UpdateStackList()
        {
            // The "as" cast yields null when the selected object is missing or is not a
            // ContentsOutlineSimObject. The existing stack list is then left as it was.
            GarvoLio.Data.ContentsOutlineSimObject objContent = IIAController.Controller.MasterDataManager.Default.GetObject(_selectedObjId) as GarvoLio.Data.ContentsOutlineSimObject;

            if (objContent != null)
            {
                ObservableCollection<string> stackItmsList = new ObservableCollection<string>();
                stackItmsList.Add("ALL");
                // The list always begins with "ALL". Numbered entries are added only when
                // PjLayoutNumS is greater than 1. For example, 3 gives "ALL", "1", "2", "3", while
                // 1 or 0 gives just "ALL".
                if (objContent.PjLayoutInfo.PjLayoutNumS > 1)
                {
                    for (int i = 0; i < objContent.PjLayoutInfo.PjLayoutNumS; i++)
                    {
                        stackItmsList.Add((i + 1).ToString());
                    }
                }

                // The count exceeds 1 exactly when numbered entries were added, so the control is
                // enabled only for multi-layout content.
                if (stackItmsList.Count > 1)
                {
                    StackControlEnable = true;
                }
                else
                {
                    StackControlEnable = false;
                }

                // The collection is replaced as a whole rather than edited in place. Index 0 then
                // selects "ALL".
                StackList = stackItmsList;
                SelectedStackIndex = 0;
            }
        }
        /// <summary>
        /// Pairings the relationship.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void PairingRelationship(List<Object> msg)
        {
            TreeNodeViewModel parentNode = null;
            // Expects at least two elements: the pairing flag first and the object id second. A
            // shorter list or a null element throws here.
            string pairingFlag = msg[0].ToString();
            string ObjectID = msg[1].ToString();

            if (ObjectID != null)
            {
                // A flag of "0" marks the matching nodes as CanPair. Any other flag value marks
                // them as Paired.
                if ("0".Equals(pairingFlag))
                {
                    // A node of Device tree type has a second node with the same id under the
                    // Parts tree type, found by the second lookup. Both nodes get the same state,
                    // so the two views stay consistent.
                    var result = FindObjectInTree(DeviceCollection, ObjectID, ref parentNode);
                    if (result != null)
                    {
                        result.PairingType = PairingTypes.CanPair;
                        if (result.TreeType == TreeTypes.Device)
                        {
                            var contenNode = FindObjectInTree(DeviceCollection, ObjectID, ref parentNode, TreeTypes.Parts);
                            contenNode.PairingType = PairingTypes.CanPair;

                        }
                    }
                    // Every node in the list returned for this id also gets the CanPair state, in
                    // addition to the single node found above.
                    var treeList = FindListObjectInTree(DeviceCollection, ObjectID);
                    foreach (var item in treeList)
                    {
                        item.PairingType = PairingTypes.CanPair;
                    }
                }
                else
                {
                    // Same steps as the "0" branch, setting Paired instead of CanPair.
                    var result = FindObjectInTree(DeviceCollection, ObjectID, ref parentNode);
                    if (result != null)
                    {
                        result.PairingType = PairingTypes.Paired;
                        if (result.TreeType == TreeTypes.Device)
                        {
                            var contenNode = FindObjectInTree(DeviceCollection, ObjectID, ref parentNode, TreeTypes.Parts);
                            contenNode.PairingType = PairingTypes.Paired;
                        }
                    }

                    var result1 = FindListObjectInTree(DeviceCollection, ObjectID);
                    foreach (var item in result1)
                    {
                        item.PairingType = PairingTypes.Paired;
                    }
                }
            }

            // クリーンアップのUI
            DeviceCollection.ToList().ForEach(item =>
            {
                // After the update, only top-level entries of DeviceCollection that are content
                // areas or projector content areas are re-checked, using a snapshot of the list.
                // When IsCurrentItemFullyPaired returns true, pairing is disabled and the state
                // reset to CanPair; otherwise pairing is re-enabled.
                if (item.DeviceType == ObjectTypes.SimContentArea || item.DeviceType == ObjectTypes.ContentsOutlineProjector)
                {
                    if (IsCurrentItemFullyPaired(item))
                    {
                        item.PairingIsEnabled = false;
                        item.PairingType = PairingTypes.CanPair;
                    }
                    else
                    {
                        // CantPairからCanPair
                        item.PairingIsEnabled = true;
                    }
                }
            });
        }
        /// <summary>
        /// Contents the area pairing state.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        private void ContentAreaPairingState(TreeNodeViewModel parentNode)
        {
            // isContentAreaPairing is set to the inverse of IsCurrentItemFullyPaired. A null node
            // makes that method return false, so the flag becomes true.
            if (IsCurrentItemFullyPaired(parentNode))
            {
                isContentAreaPairing = false;
            }
            else
            {
                isContentAreaPairing = true;
            }
        }
        /// <summary>
        /// Selects the content area.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <returns></returns>
        private TreeNodeViewModel SelectContentArea(TreeNodeViewModel parentNode)
        {
            // Returns null for a null start node, or when the climb below never reaches a content
            // area.
            TreeNodeViewModel contentArea = null;
            if (parentNode is not null)
            {
                if (parentNode.DeviceType == ObjectTypes.ContentsOutlineProjector || parentNode.DeviceType == ObjectTypes.SimContentArea)
                {
                    contentArea = parentNode;
                }
                else
                {
                    // FindObjectInTree writes a node into contentArea through the ref argument,
                    // and the method recurses on that node. It keeps climbing until it reaches a
                    // content area or projector content area node, or until the node comes back
                    // null, which ends the recursion.
                    FindObjectInTree(DeviceCollection, parentNode.ObjectID, ref contentArea);
                    contentArea = SelectContentArea(contentArea);
                }
            }
            return contentArea;
        }
        /// <summary>
        /// Determines whether [is current item fully paired] [the specified parent node].
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <returns></returns>
        private bool IsCurrentItemFullyPaired(TreeNodeViewModel parentNode)
        {
            // Returns true when the node is a content area with an empty child list, or when any
            // relevant descendant is not yet Paired. Children of other types are ignored.
            bool result = false;
            if (parentNode is not null)
            {
                // クリーンアップ機能：「コンテンツエリア」直接選択
                if (parentNode.DeviceType == ObjectTypes.ContentsOutlineProjector || parentNode.DeviceType == ObjectTypes.SimContentArea)
                {
                    // 子のノードはありゃない
                    if (parentNode.ChildDevice is not null && parentNode.ChildDevice.Count == 0)
                    {
                        // A content area with no children returns true at once, before the child
                        // loop. A null ChildDevice does not take this path.
                        return true;
                    }
                }

                if (parentNode.ChildDevice is not null)
                {
                    foreach (var item in parentNode.ChildDevice)
                    {
                        // プロジェクター
                        if (item.DeviceType == ObjectTypes.Light)
                        {
                            // Light and Projector children count only by their own state: Paired
                            // continues the scan, and anything else makes the result true.
                            if (item.PairingType is PairingTypes.Paired)
                            {
                                continue;
                            }
                            else
                            {
                                result = true;
                                break;
                            }
                        }
                        else if (item.DeviceType == ObjectTypes.Projector)
                        {
                            if (item.PairingType is PairingTypes.Paired)
                            {
                                continue;
                            }
                            else
                            {
                                result = true;
                                break;
                            }
                        }
                        // コントローラー
                        else if (item.DeviceType == ObjectTypes.Controller)
                        {
                            // Controllers are checked by recursion. A controller whose FmpOutput
                            // children are all Paired, or that has no children, gives false and
                            // the scan continues.
                            if (!IsCurrentItemFullyPaired(item))
                            {
                                continue;
                            }
                            else
                            {
                                result = true;
                                break;
                            }
                        }
                        // ポートID + ポート情報
                        else if (item.DeviceType == ObjectTypes.FmpOutput)
                        {
                            // An FmpOutput makes the result true if it is not Paired itself, or if
                            // its own children give true. For example, a Paired projector plus a
                            // controller holding one CanPair output returns true.
                            if (item.PairingType != PairingTypes.Paired)
                            {
                                result = true;
                                break;
                            }
                            else
                            {
                                if (IsCurrentItemFullyPaired(item))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // The first failing child stops the loop. Only the result of that early exit, or false
            // when nothing failed, is returned.
            return result;
        }
        /// <summary>
        /// Adds the onsite content area.
        /// </summary>
        /// <param name="type">The type.</param>
        private string AddOnsiteContentArea(ContentsOutlineTypes type)
        {
            ContentsOutlineObject contentsOutlineObject = new ContentsOutlineObject();
            // A blank ContentsOutlineObject is passed to the factory, which returns the created
            // contents of the requested type.
            var createdContents = IIAObjectFactory.Default.CreateObjectContents(contentsOutlineObject, type) as ContentsOutlineObject;
            GeometryLeftViewModel.TreeNodeViewModel root = new();
            root.ObjectID = createdContents.ObjId;
            root.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
            root.DeviceName = createdContents.ObjName;
            // Only ContentsOutline maps to its own node type. Every other ContentsOutlineTypes
            // value produces a ContentsOutlineProjector node.
            root.DeviceType = type == ContentsOutlineTypes.ContentsOutline ? ObjectTypes.ContentsOutline : ObjectTypes.ContentsOutlineProjector;
            // The new node is appended at the top level of GeometryLeftViewModel's device
            // collection, and its id is returned to the caller.
            GeometryLeftViewModel._deviceCollection.Add(root);
            return root.ObjectID;
        }
        /// <summary>
        /// Finds the onsite object in tree.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <returns></returns>
        private GeometryLeftViewModel.TreeNodeViewModel FindOnsiteObjectInTree(IList<GeometryLeftViewModel.TreeNodeViewModel> devices, string objectId, ref GeometryLeftViewModel.TreeNodeViewModel parentNode)
        {
            // Depth-first search in list order that returns the first node whose ObjectID matches,
            // or null. Null entries are skipped.
            GeometryLeftViewModel.TreeNodeViewModel foundItem = null;
            foreach (var d in devices)
            {
                if (d is not null)
                {
                    if (d.ObjectID == objectId)
                    {
                        foundItem = d;
                    }
                    else if (d.ChildDevice is not null && d.ChildDevice.Count > 0)
                    {
                        var temps = d.ChildDevice;
                        // parentNode is written only while it is still null. The innermost call
                        // that finds the match sets it first, so the direct parent wins. For A > B
                        // > C with C as the target, parentNode becomes B. A match at the top level
                        // leaves parentNode as passed, so callers pass null to learn the parent.
                        foundItem = FindOnsiteObjectInTree(temps, objectId, ref parentNode);
                        if (foundItem is not null && parentNode is null)
                        {
                            parentNode = d;
                        }
                    }
                    if (foundItem is not null)
                    {
                        break;
                    }
                }
            }
            return foundItem;
        }
        /// <summary>
        /// Same depth-first search and parent rule as FindOnsiteObjectInTree, but it matches on
        /// TreeNodeId instead of ObjectID. It does not skip null entries, so a null entry in the
        /// list throws.
        /// </summary>
        private GeometryLeftViewModel.TreeNodeViewModel FindOnsideNodeInTree(IList<GeometryLeftViewModel.TreeNodeViewModel> devices, string nodetId, ref GeometryLeftViewModel.TreeNodeViewModel parentNode)
        {
            GeometryLeftViewModel.TreeNodeViewModel foundItem = null;
            foreach (var d in devices)
            {
                if (d.TreeNodeId == nodetId)
                {
                    foundItem = d;
                }
                else if (d.ChildDevice is not null && d.ChildDevice.Count > 0)
                {
                    var temps = d.ChildDevice;
                    foundItem = FindOnsideNodeInTree(temps, nodetId, ref parentNode);
                    if (foundItem is not null && parentNode is null)
                    {
                        parentNode = d;
                    }
                }
                if (foundItem is not null)
                {
                    break;
                }
            }
            return foundItem;
        }
        /// <summary>
        /// Finds the onsite object in root node.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <returns></returns>
        private GeometryLeftViewModel.TreeNodeViewModel FindOnsiteObjectInRootNode(IList<GeometryLeftViewModel.TreeNodeViewModel> devices, string objectId)
        {
            // Checks only the given list, with no descent into children. It returns the first
            // matching node, or null when none matches.
            GeometryLeftViewModel.TreeNodeViewModel foundItem = null;
            foreach (var d in devices)
            {
                if (d.ObjectID == objectId)
                {
                    foundItem = d;
                    break;
                }
            }
            return foundItem;
        }
        /// <summary>
        /// Onsites the object2 device information.
        /// </summary>
        /// <param name="objectInfo">The object information.</param>
        /// <returns></returns>
        private GeometryLeftViewModel.TreeNodeViewModel OnsiteObject2DeviceInfo(BaseObject objectInfo)
        {
            // Id and name are copied first. Types not handled below keep a null ChildDevice and
            // the default DeviceType.
            GeometryLeftViewModel.TreeNodeViewModel TreeObject = new();
            TreeObject.ObjectID = objectInfo.ObjId;
            TreeObject.DeviceName = objectInfo.ObjName;
            TreeObject.ChildDevice = null;
            // Each typed branch gives the node an empty child collection. Every branch except
            // FmpOutput also shows the info icon, and most take the IP address from the object's
            // info block.
            if (objectInfo is ProjectorObject)
            {
                ProjectorObject Projector = objectInfo as ProjectorObject;
                TreeObject.DeviceType = ObjectTypes.Projector;
                TreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
                TreeObject.ShowInfoIcon = true;
                try
                {
                    if (Projector is null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return TreeObject;
                }
                TreeObject.IpAddress = Projector.ProjectorInfo.IpAddress;
            }
            else if (objectInfo is FmpObject)
            {
                FmpObject Fmp = objectInfo as FmpObject;
                TreeObject.DeviceType = ObjectTypes.Controller;
                TreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
                TreeObject.ShowInfoIcon = true;
                try
                {
                    if (Fmp is null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return TreeObject;
                }
                // Each output id is resolved through MasterDataManager and cast to FmpOutput. Only
                // outputs with a non-empty IP address become child nodes. For example, three
                // outputs with one empty address give two children.
                for (int i = 0; i < Fmp.FmpOutputs.Count; i++)
                {
                    FmpOutput Output = (FmpOutput)MasterDataManager.Default.GetObject(Fmp.FmpOutputs[i]);
                    if (Output.FmpInfo.IpAddress.Length != 0)
                    {
                        GeometryLeftViewModel.TreeNodeViewModel ChildTreeObject = new();
                        ChildTreeObject.ObjectID = Output.ObjId;
                        ChildTreeObject.DeviceName = Output.ObjName;
                        ChildTreeObject.IpAddress = Output.FmpInfo.IpAddress;
                        ChildTreeObject.DeviceType = ObjectTypes.FmpOutput;
                        ChildTreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();

                        TreeObject.ChildDevice.Add(ChildTreeObject);
                    }
                }
            }
            else if (objectInfo is FmpOutput)
            {
                FmpOutput FmpOutput = objectInfo as FmpOutput;
                TreeObject.DeviceType = ObjectTypes.FmpOutput;
                TreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
                try
                {
                    if (FmpOutput is null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return TreeObject;
                }
                // Id and name are set again from the cast object, then the output's IP address is
                // copied.
                TreeObject.ObjectID = FmpOutput.ObjId;
                TreeObject.DeviceName = FmpOutput.ObjName;
                TreeObject.IpAddress = FmpOutput.FmpInfo.IpAddress;

            }
            else if (objectInfo is CameraObject)
            {
                CameraObject Camera = objectInfo as CameraObject;
                TreeObject.DeviceType = ObjectTypes.Camera;
                TreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
                TreeObject.ShowInfoIcon = true;
                try
                {
                    if (Camera is null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return TreeObject;
                }
                TreeObject.IpAddress = Camera.CameraInfo.IpAddress;
            }
            else if (objectInfo is LedHubObject)
            {
                LedHubObject Ledhub = objectInfo as LedHubObject;
                TreeObject.DeviceType = ObjectTypes.LedHub;
                TreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
                TreeObject.ShowInfoIcon = true;
                try
                {
                    if (Ledhub is null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("ledhubObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return TreeObject;
                }
                TreeObject.IpAddress = Ledhub.LedHubInfo.IpAddress;
            }
            else if (objectInfo is ContentsOutlineObject)
            {
                // Contents outlines get no IP address, only a child collection and the info icon.
                TreeObject.DeviceType = ObjectTypes.ContentsOutline;
                TreeObject.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
                TreeObject.ShowInfoIcon = true;
            }
            // The node is returned without being added to any tree, so the caller decides where it
            // goes.
            return TreeObject;
        }
    }
}
