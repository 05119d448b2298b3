/*
 * Sends test patterns to devices, keeps the page's test-pattern and playlist display in step with
 * messages and language changes, and edits and searches the device tree held in DeviceCollection.
 * A pattern request is routed by the device object's runtime type to a projector, FMP-output or
 * LED-display controller. Names containing "Custom" are turned into image file paths under the
 * object's project folder. Deleting a node first locates it by tree node id, then either lifts its
 * children to the root of DeviceCollection or detaches it from its parent, and removes the related
 * objects from MasterDataManager. Message handlers marshal onto the UI dispatcher and store
 * language keys that NeedUpdateLangText later re-translates.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using IIAController.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using static LorviZa.Controller.ProjectManager;
using static LorviZa.ViewModels.Messager.MessageToken;
using static LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// Class DeviceList3DSimulatorPageViewModel.
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// 发送Test Pattern
        /// </summary>
        /// <param name="deviceObjectId">设备Id</param>
        /// <param name="patternName">TestPattern名字</param>
        /// <param name="isSync">是否Sync</param>
        private void SendTestPattern(string deviceObjectId, string patternName, bool isSync = false)
        {
            // A null result matches none of the type tests below, so an unknown id sends nothing;
            // an object of any other type is also ignored.
            BaseObject obj = MasterDataManager.Default.GetObject(deviceObjectId);
            if (obj is ProjectorObject)
            {
                // Contains is a case-sensitive substring test, so "CustomPattern 1" takes the file
                // branch while "custom" does not.
                if (patternName.Contains("Custom"))
                {
                    // The path is built by plain concatenation with no separator added, so the
                    // folder string is used exactly as returned. For example, with a folder ending
                    // in a separator and pattern "CustomPattern 1", the first candidate is that
                    // folder plus "CustomPattern 1.png".
                    string opath = ProjectManager.GetInstance().GetObjectSpace(obj);
                    string cpath = opath + patternName + ".png";
                    // The three extensions are checked independently, and every file that exists
                    // is sent, in png, jpg, bmp order; if none exists, no pattern is sent.
                    if (System.IO.File.Exists(cpath))
                    {
                        SendTestPatternProjector(deviceObjectId, cpath);
                    }
                    cpath = opath + patternName + ".jpg";
                    if (System.IO.File.Exists(cpath))
                    {
                        SendTestPatternProjector(deviceObjectId, cpath);
                    }
                    cpath = opath + patternName + ".bmp";
                    if (System.IO.File.Exists(cpath))
                    {
                        SendTestPatternProjector(deviceObjectId, cpath);
                    }
                }
                else
                {
                    // Built-in pattern names go to the projector controller unchanged.
                    SendTestPatternProjector(deviceObjectId, patternName);
                }
            }
            else if (obj is FmpOutput)
            {
                // Only 3D FMP outputs get custom-file handling, Black/OFF forwarding and the sync
                // flag; other outputs pass the name straight through.
                if (obj.Is3DObject)
                {
                    if (patternName.Contains("Custom"))
                    {
                        string opath = ProjectManager.GetInstance().GetObjectSpace(obj);
                        string cpath = opath + patternName + ".png";
                        if (System.IO.File.Exists(cpath))
                        {
                            // A full file path never equals one of the four fixed names in
                            // SendTestPatternFmp, so it reaches SetTestPattern with isSync left
                            // false.
                            SendTestPatternFmp(deviceObjectId, cpath);
                        }
                        cpath = opath + patternName + ".jpg";
                        if (System.IO.File.Exists(cpath))
                        {
                            SendTestPatternFmp(deviceObjectId, cpath);
                        }
                        cpath = opath + patternName + ".bmp";
                        if (System.IO.File.Exists(cpath))
                        {
                            SendTestPatternFmp(deviceObjectId, cpath);
                        }
                    }
                    else
                    {
                        // Black and OFF are also sent to the projector linked to this output,
                        // before the output itself receives the pattern.
                        if (patternName == "Black" || patternName == "OFF")
                        {
                            FmpOutput fmpobj = obj as FmpOutput;
                            // An output with no linked projector id skips the projector step but
                            // still receives the pattern below.
                            if (fmpobj != null && !string.IsNullOrEmpty(fmpobj.FmpOutputProjectorId))
                            {
                                SendTestPatternProjector(fmpobj.FmpOutputProjectorId, patternName);
                            }
                        }
                        // The sync flag is forwarded only on this path; the other FMP calls use
                        // its default of false.
                        SendTestPatternFmp(deviceObjectId, patternName, isSync);
                    }
                }
                else
                {
                    // The isSync argument is not passed here, so non-3D outputs always use the
                    // default.
                    SendTestPatternFmp(deviceObjectId, patternName);
                }
            }
            else if (obj is LedDisplayObject && obj.Is3DObject)
            {
                // The LED branch runs only for 3D LED displays with a registered controller;
                // otherwise the request is dropped with no feedback.
                LedDisplayController ledController = ProjectManager.GetInstance().GetController(ControllerType.LedDisplayController, deviceObjectId) as LedDisplayController;
                if (ledController != null)
                {
                    if (patternName.Contains("Custom"))
                    {
                        string opath = ProjectManager.GetInstance().GetObjectSpace(obj);
                        string cpath = opath + patternName + ".png";
                        if (System.IO.File.Exists(cpath))
                        {
                            ledController.SetTestPattern(cpath);
                        }
                        cpath = opath + patternName + ".jpg";
                        if (System.IO.File.Exists(cpath))
                        {
                            ledController.SetTestPattern(cpath);
                        }
                        // Unlike the projector and FMP branches, LED displays also try a .jpeg
                        // file, giving four candidates sent in png, jpg, jpeg, bmp order.
                        cpath = opath + patternName + ".jpeg";
                        if (System.IO.File.Exists(cpath))
                        {
                            ledController.SetTestPattern(cpath);
                        }
                        cpath = opath + patternName + ".bmp";
                        if (System.IO.File.Exists(cpath))
                        {
                            ledController.SetTestPattern(cpath);
                        }
                    }
                    else
                    {
                        ledController.SetTestPattern(patternName);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the test pattern.
        /// </summary>
        /// <param name="deviceObjectId">The device object identifier.</param>
        /// <param name="patternName">The Name of the pattern.</param>
        private void SendTestPatternProjector(string deviceObjectId, string patternName)
        {
            // The null-conditional call makes a missing or differently typed controller a silent
            // no-op.
            ProjectorController projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceObjectId) as ProjectorController;
            projectorController?.SetTestPattern(patternName);
        }

        private void SendTestPatternFmp(string deviceObjectId, string patternName, bool isSync = false)
        {
            // The output index is looked up even when no controller is found; it is only used once
            // a controller exists.
            FmpController controller = this.GetFmpControllerByOutput(deviceObjectId);
            int index = this.GetFmpOutputIndex(deviceObjectId);
            if (controller != null)
            {
                // These four names are matched by exact, case-sensitive equality and go to
                // SetCustomTestPattern with a fixed numeric argument, then return. For example,
                // "CustomPattern 2" calls SetCustomTestPattern("CustomPattern 2", index, 4u). Any
                // other name, including a file path, falls through to SetTestPattern.
                if (patternName == "FMP series Default")
                {
                    controller.SetCustomTestPattern(patternName, index, 2u);
                    return;
                }
                else if (patternName == "CustomPattern 1")
                {
                    controller.SetCustomTestPattern(patternName, index, 3u);
                    return;
                }
                else if (patternName == "CustomPattern 2")
                {
                    controller.SetCustomTestPattern(patternName, index, 4u);
                    return;
                }
                else if (patternName == "CustomPattern 3")
                {
                    controller.SetCustomTestPattern(patternName, index, 5u);
                    return;
                }
                controller.SetTestPattern(patternName, index, isSync);
            }
        }
        /// <summary>
        /// 从树中删除设备
        /// </summary>
        /// <param name="deleteNodeId">需要删除的节点ID</param>
        private bool DeleteDeviceInTree(string deleteNodeId)
        {
            bool flag = false;
            TreeNodeViewModel targetNode = null;
            TreeNodeViewModel parentNode = null;
            // parentNode starts null and is filled only when the target is nested, with its direct
            // parent; a root-level target leaves it null, which steers the final branches.
            targetNode = FindNodeInTree(DeviceCollection, deleteNodeId, ref parentNode);
            if (targetNode == null)
            {
                // An unknown node id leaves both the tree and master data unchanged.
                return false;
            }
            //如果删除类型是Group类型，需要把Group下的子设备提取出来
            if (targetNode.DeviceType == ObjectTypes.Group)
            {
                // Children of a deleted group are split: FMP-output children are held aside, and
                // all others are appended to the end of the root collection in their original
                // order.
                List<TreeNodeViewModel> changeNodeArr = new List<TreeNodeViewModel>();
                if (targetNode.ChildDevice != null)
                {
                    foreach (TreeNodeViewModel childNode in targetNode.ChildDevice)
                    {
                        //如果是Fmp类型，则只在Group层级删除，Group下的Fmp不受影响
                        if (childNode.DeviceType == ObjectTypes.FmpOutput)
                        {
                            changeNodeArr.Add(childNode);
                        }
                        else
                        {
                            DeviceCollection.Insert(DeviceCollection.Count, childNode);
                        }
                    }
                    // The child list is cleared only after the loop, because the loop is still
                    // enumerating this same collection.
                    targetNode.ChildDevice.Clear();
                }

                DeviceCollection.Remove(targetNode);
                // The group node leaves the root collection and its object is removed from master
                // data before the held-aside outputs are placed.
                MasterDataManager.Default.DeleteObject(targetNode.ObjectID);

                foreach (TreeNodeViewModel node in changeNodeArr)
                {
                    // Each held-aside output is searched by object id and its derived tree type.
                    // If another node for the same output exists, the held node's children are
                    // moved under it; otherwise the held node itself becomes a root entry.
                    TreeNodeViewModel fmpDeviceViewModel = FindObjectInTree(DeviceCollection, node.ObjectID, ref parentNode);
                    if (fmpDeviceViewModel != null)
                    {
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel childNode in node.ChildDevice)
                            {
                                // When the matching node has no child list, these children are not
                                // re-attached anywhere.
                                if (fmpDeviceViewModel.ChildDevice != null)
                                {
                                    fmpDeviceViewModel.ChildDevice.Add(childNode);
                                }
                            }
                        }
                    }
                    else
                    {
                        DeviceCollection.Add(node);
                    }
                }
            }
            //如果删除类型是PlayList类型，需要把PlayList下的子设备提取出来
            else if (targetNode.DeviceType == ObjectTypes.PlayList)
            {
                // For a playlist, FMP children (not FMP outputs) are held aside, and the other
                // children are appended to the root in order.
                List<TreeNodeViewModel> changeNodeArr = new List<TreeNodeViewModel>();
                if (targetNode.ChildDevice != null)
                {
                    foreach (TreeNodeViewModel childNode in targetNode.ChildDevice)
                    {
                        //如果是Fmp类型，则只在PlayList层级删除，PlayList下的Fmp不受影响
                        if (childNode.DeviceType == ObjectTypes.Fmp)
                        {
                            changeNodeArr.Add(childNode);
                        }
                        else
                        {
                            DeviceCollection.Insert(DeviceCollection.Count, childNode);
                        }
                    }
                    // Cleared after enumeration for the same reason as in the group case.
                    targetNode.ChildDevice.Clear();
                }

                DeviceCollection.Remove(targetNode);
                MasterDataManager.Default.DeleteObject(targetNode.ObjectID);

                // Each held-aside FMP node is appended to the root collection whichever way the
                // lookup turns out.
                foreach (TreeNodeViewModel node in changeNodeArr)
                {
                    if (FindObjectInTree(DeviceCollection, node.ObjectID, ref parentNode) != null)
                    {
                        DeviceCollection.Add(node);
                    }
                    else
                    {
                        DeviceCollection.Add(node);
                    }
                }
            }
            else if (targetNode.DeviceType == ObjectTypes.Stage)
            {
                // A stage is handled like a group at its first level: FMP-output children are held
                // aside and the rest go to the root.
                List<TreeNodeViewModel> changeNodeArr = new List<TreeNodeViewModel>();
                if (targetNode.ChildDevice != null)
                {
                    foreach (TreeNodeViewModel childNode in targetNode.ChildDevice)
                    {
                        //如果是Fmp类型，则只在Group层级删除，Group下的Fmp不受影响
                        if (childNode.DeviceType == ObjectTypes.FmpOutput)
                        {
                            changeNodeArr.Add(childNode);
                        }
                        else
                        {
                            DeviceCollection.Insert(DeviceCollection.Count, childNode);
                        }
                    }
                    targetNode.ChildDevice.Clear();
                }
                DeviceCollection.Remove(targetNode);
                MasterDataManager.Default.DeleteObject(targetNode.ObjectID);
                foreach (TreeNodeViewModel node in changeNodeArr)
                {
                    // For each held output, its children are processed one level deeper. FMP
                    // grandchildren are kept aside, and the other grandchildren are appended to
                    // the root. Each child is then removed from the root and master data before
                    // the kept FMP grandchildren are appended to the root.
                    TreeNodeViewModel fmpDeviceViewModel = FindObjectInTree(DeviceCollection, node.ObjectID, ref parentNode);
                    if (fmpDeviceViewModel != null)
                    {
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel childNode in node.ChildDevice)
                            {
                                // A fresh list per child keeps one child's FMP grandchildren from
                                // being re-added under another child's pass.
                                List<TreeNodeViewModel> changeChildNodeArr = new List<TreeNodeViewModel>();
                                if (childNode.ChildDevice != null)
                                {
                                    foreach (TreeNodeViewModel grandChildNode in childNode.ChildDevice)
                                    {
                                        if (grandChildNode.DeviceType == ObjectTypes.Fmp)
                                        {
                                            changeChildNodeArr.Add(grandChildNode);
                                        }
                                        else
                                        {
                                            DeviceCollection.Insert(DeviceCollection.Count, grandChildNode);
                                        }
                                    }
                                    // The grandchild list is cleared after its loop finishes, so
                                    // the enumeration is not disturbed.
                                    childNode.ChildDevice.Clear();
                                }
                                DeviceCollection.Remove(childNode);
                                MasterDataManager.Default.DeleteObject(childNode.ObjectID);
                                foreach (TreeNodeViewModel grandChildNode in changeChildNodeArr)
                                {
                                    DeviceCollection.Add(grandChildNode);
                                }
                                if (fmpDeviceViewModel.ChildDevice != null && MasterDataManager.Default.GetObject(childNode.ObjectID) != null)
                                {
                                    // The child node is re-attached under the matching output
                                    // only while its own object still exists.
                                    fmpDeviceViewModel.ChildDevice.Add(childNode);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no matching output node, the children get the same grandchild
                        // handling, and the held output node itself is then appended to the root.
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel childNode in node.ChildDevice)
                            {
                                List<TreeNodeViewModel> changeChildNodeArr = new List<TreeNodeViewModel>();
                                if (childNode.ChildDevice != null)
                                {
                                    foreach (TreeNodeViewModel grandChildNode in childNode.ChildDevice)
                                    {
                                        if (grandChildNode.DeviceType == ObjectTypes.Fmp)
                                        {
                                            changeChildNodeArr.Add(grandChildNode);
                                        }
                                        else
                                        {
                                            DeviceCollection.Insert(DeviceCollection.Count, grandChildNode);
                                        }
                                    }
                                    childNode.ChildDevice.Clear();
                                }
                                DeviceCollection.Remove(childNode);
                                MasterDataManager.Default.DeleteObject(childNode.ObjectID);
                                foreach (TreeNodeViewModel grandChildNode in changeChildNodeArr)
                                {
                                    DeviceCollection.Add(grandChildNode);
                                }
                            }
                        }
                        DeviceCollection.Add(node);
                    }
                }
            }
            else if (parentNode != null && parentNode.DeviceType == ObjectTypes.Group)
            {
                // A device inside a group is only moved out: it is appended to the root and
                // detached from the group, and its object stays in master data.
                DeviceCollection.Insert(DeviceCollection.Count, targetNode);
                if (parentNode.ChildDevice != null && parentNode.ChildDevice.Count > 0)
                {
                    parentNode.ChildDevice.Remove(targetNode);
                }
            }
            else
            {
                // A nested target outside a group is detached from its parent. The root removal
                // and master-data deletion at the end of this branch still run for it.
                if (parentNode != null && parentNode.ChildDevice != null && parentNode.ChildDevice.Count > 0)
                {
                    parentNode.ChildDevice.Remove(targetNode);
                }
                else
                {
                    // Root-level targets, and those whose parent list is empty, get type-specific
                    // cleanup before the common removal.
                    FmpObject fmp = null;
                    BaseObject tobj = MasterDataManager.Default.GetObject(targetNode.ObjectID);
                    if (tobj != null)
                    {
                        fmp = tobj as FmpObject;
                        if (fmp != null)
                        {
                            // For an FMP object, every entry in its output list is deleted from
                            // master data first, in index order.
                            for (int num = 0; num < fmp.FmpOutputs.Count; num++)
                            {
                                MasterDataManager.Default.DeleteObject(fmp.FmpOutputs[num]);
                            }
                        }
                        if (tobj is ProjectorObject)
                        {
                            MasterDataManager.Default.DeleteObject(targetNode.ObjectID);
                            // For a projector, a Delete notification carrying its object id is
                            // sent on the RefreshProjectorList token, so only recipients
                            // registered for that token receive it.
                            UpdateDeviceTreeRefreshDeviceList message = new UpdateDeviceTreeRefreshDeviceList();
                            message.DeviceObjId = targetNode.ObjectID;
                            message.DeviceOperation = CommonEnum.DeviceOptionType.Delete;
                            WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshProjectorList);
                        }
                    }
                }
                // Common final step for this branch: remove the node from the root collection and
                // delete its object from master data.
                DeviceCollection.Remove(targetNode);
                MasterDataManager.Default.DeleteObject(targetNode.ObjectID);
            }
            return flag;
        }

        /// <summary>
        /// Ons the test pattern update.
        /// </summary>
        /// <param name="command">The command.</param>
        private void OnTestPatternUpdate(TestPatternUpdateMessage command)
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so the sender waits
            // until the bound properties are set.
            Application.Current.Dispatcher.Invoke(() =>
            {
                CurrentTestPatternCmdName = command.TestPatternName;
                // The raw key is kept so NeedUpdateLangText can re-translate the name after a
                // language switch.
                CurrentTestPatternShowNameKey = command.TestShowNameKey;
                // When a key has no translation, the key text itself is shown; for example, an
                // untranslated key "S_X" is displayed as "S_X".
                string strTestPattern = LanguageUtils.GetLanguageText(command.TestShowNameKey);
                if (string.IsNullOrEmpty(strTestPattern))
                {
                    strTestPattern = command.TestShowNameKey;
                }
                CurrentTestPatternShowName = strTestPattern;
                CurrentTestPatternImage = command.TestPatternImage;
            });
        }

        /// <summary>
        /// Ons the contents update.
        /// </summary>
        /// <param name="command">The command.</param>
        private void OnContentsUpdate(SelectPlaylistMessage command)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The contents are cast directly to PlayListContents, and their items are ordered
                // by PlayBackStaTime. The sorted list only serves the emptiness test below.
                var playitems = ((PlayListContents)CmsDataManager.Default.GetContents(command.PlaylistId)).PlayItemList.OrderBy(it => it.PlayBackStaTime).ToList<PlayItemInformation>();
                // A playlist with no items leaves the current content display unchanged.
                if (playitems != null && playitems.Count > 0)
                {
                    CurrentContentShowNameKey = command.PlaylistId;
                    RefreshContents();
                }
            });
        }

        /// <summary>
        /// 设置全局状态
        /// </summary>
        /// <param name="message">Message.</param>
        private void SetIsSelectState_CallBack(string message)
        {
            // Signals the ARToolbarSelect wait handle, releasing any waiters, but only while its
            // handle is open, so a closed handle is never set. The message argument is not read.
            if (ARToolbarSelect != null && !(ARToolbarSelect.SafeWaitHandle.IsClosed))
            {
                ARToolbarSelect.Set();
            }
        }

        void RefreshContents()
        {
            // The first playlist whose ContentsId equals the stored key wins.
            PlayListContents plyLst = CmsDataManager.Default.PlayListList.FirstOrDefault(p => p.ContentsId == CurrentContentShowNameKey);

            if (plyLst != null)
            {
                // The thumbnail replaces the current image only when one is returned, so a missing
                // thumbnail keeps the previous image while the name still updates.
                var img = MediaFileHelper.GetPlaylistThumbnail(plyLst);

                if (img != null)
                {
                    CurrentContentImage = img;
                }

                CurrentContentShowName = plyLst.ContentsName;
            }
            else
            {
                // Clearing the key when the playlist is gone means later language refreshes take
                // the "S_None" path instead of searching again.
                CurrentContentShowNameKey = "";
                // Falls back to the Black test pattern image from the application's resources.
                CurrentContentImage = new BitmapImage(new Uri("pack://application:,,,/Resources/TestPattern/Black.png"));
                CurrentContentShowName = LanguageUtils.GetLanguageText("S_None");
            }
        }

        public override void NeedUpdateLangText()
        {
            // The base update runs first, then the stored keys are translated again in the new
            // language.
            base.NeedUpdateLangText();
            string strTestPattern = LanguageUtils.GetLanguageText(CurrentTestPatternShowNameKey);
            if (string.IsNullOrEmpty(strTestPattern))
            {
                strTestPattern = CurrentTestPatternShowNameKey;
            }
            CurrentTestPatternShowName = strTestPattern;

            // An empty key shows the translated "S_None". Otherwise RefreshContents reloads the
            // name from the playlist and resets the key if that playlist no longer exists.
            if (string.IsNullOrEmpty(CurrentContentShowNameKey))
            {
                CurrentContentShowName = LanguageUtils.GetLanguageText("S_None");
            }
            else
            {
                RefreshContents();
            }

            initLangText();
        }

        public void initLangText()
        {
            // Each menu caption takes the translation directly, with no fallback to the key as
            // used for pattern names.
            AddMenuContentAreaFmp = LanguageUtils.GetLanguageText("S_CA_MediaProc");
            AddMenuContentAreaProjector = LanguageUtils.GetLanguageText("S_CA_Projector");
            AddMenuProjector = LanguageUtils.GetLanguageText("GL_projector");
            AddMenuCamera = LanguageUtils.GetLanguageText("GL_Camera");
            AddMenuFmp = LanguageUtils.GetLanguageText("GL_FMP");
            AddMenuLight = LanguageUtils.GetLanguageText("S_Light");
            AddMenuScreen = LanguageUtils.GetLanguageText("S_Structure_Screen");
            AddMenuLedDisplay = LanguageUtils.GetLanguageText("GL_LEDDisplay");

            AddMenuCube = LanguageUtils.GetLanguageText("S_Structure_Cube");
            AddMenuSphere = LanguageUtils.GetLanguageText("S_Structure_Sphere");
            AddMenuCylinder = LanguageUtils.GetLanguageText("S_Structure_Cylinder");
            AddMenuPyramid = LanguageUtils.GetLanguageText("S_Structure_Pyramid");
            AddMenuCone = LanguageUtils.GetLanguageText("S_Structure_Cone");
            AddMenuPlane = LanguageUtils.GetLanguageText("S_Structure_Plane");
            AddMenuDiagram = LanguageUtils.GetLanguageText("S_Structure_Diagram");
            AddMenuHuman = LanguageUtils.GetLanguageText("S_Structure_Human");
            AddMenuTorus = LanguageUtils.GetLanguageText("S_Structure_Torus");
            AddMenuSelectFromFile = LanguageUtils.GetLanguageText("S_Structure_Import");
            AddMenuSelectFromGeoSimFile = LanguageUtils.GetLanguageText("S_ImpGeo_ImportGeoSim");
        }

        /// <summary>
        /// 在树中查找设备
        /// </summary>
        /// <param name="devices">需要查询的设备集合</param>
        /// <param name="parentNode">输出父节点集合</param>
        private TreeNodeViewModel FindObjectInTree(IList<TreeNodeViewModel> devices, ref TreeNodeViewModel parentNode)
        {
            // Depth-first, pre-order search for the first node with IsCurrentSelected; null
            // entries are skipped. A selected node's own children are not searched. parentNode is
            // set by the innermost level to the direct parent, and only when it was null on entry.
            // For example, root A with selected child B returns B and sets parentNode to A; a
            // selected root leaves parentNode unchanged.
            TreeNodeViewModel retNode = null;
            foreach (TreeNodeViewModel node in devices)
            {
                if (node == null)
                {
                    continue;
                }
                if (node.IsCurrentSelected)
                {
                    retNode = node;
                }
                else if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> childDevices = node.ChildDevice;
                    retNode = FindObjectInTree(childDevices, ref parentNode);
                    if ((retNode != null) && (parentNode == null))
                    {
                        parentNode = node;
                    }
                }
                if (retNode != null)
                {
                    break;
                }
            }
            return retNode;
        }

        /// <summary>
        /// 在树中查找设备
        /// </summary>
        /// <param name="devices">需要查询的设备集合</param>
        /// <param name="objectId">需要查找框的ObjectID</param>
        /// <param name="parentNode">输出父节点集合</param>
        private TreeNodeViewModel FindObjectInTree(IList<TreeNodeViewModel> devices, string objectId, ref TreeNodeViewModel parentNode)
        {
            // The tree type to match comes from the object itself. ModelViewer objects use
            // TreeRadioType instead: 0 gives DeviceList, 1 gives FmpOutput, and any other value
            // keeps the FmpOutput default.
            TreeNodeViewModel retNode = null;
            TreeTypes type = TreeTypes.FmpOutput;
            BaseObject obj = MasterDataManager.Default.GetObject(objectId);
            if (obj.TreeType == TreeTypes.ModelViewer)
            {
                if (TreeRadioType == 0)
                {
                    type = TreeTypes.DeviceList;
                }
                else if (TreeRadioType == 1)
                {
                    type = TreeTypes.FmpOutput;
                }
            }
            else
            {
                type = obj.TreeType;
            }
            foreach (TreeNodeViewModel node in devices)
            {
                if (node == null)
                {
                    continue;
                }
                // A node matches only when both the object id and the tree type agree, so the same
                // object listed under another tree type is passed over.
                if ((node.ObjectID == objectId) && (node.TreeType == type))
                {
                    retNode = node;
                }
                else if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> childDevices = node.ChildDevice;
                    // Each recursion level repeats the master-data lookup and type choice, with
                    // the same result for the same id.
                    retNode = FindObjectInTree(childDevices, objectId, ref parentNode);
                    if ((retNode != null) && (parentNode == null))
                    {
                        parentNode = node;
                    }
                }
                if (retNode != null)
                {
                    break;
                }
            }
            return retNode;
        }

        /// <summary>
        /// 在树中查找设备
        /// </summary>
        /// <param name="devices">需要查询的设备集合</param>
        /// <param name="objectId">需要查找框的ObjectID</param>
        /// <param name="parentNode">输出父节点集合</param>
        private TreeNodeViewModel FindObjectInTree(IList<TreeNodeViewModel> devices, string objectId, ref TreeNodeViewModel parentNode, TreeTypes types)
        {
            // The caller supplies the tree type, so no master-data lookup is made, and objects
            // absent from master data can still be found.
            TreeNodeViewModel retNode = null;
            foreach (TreeNodeViewModel node in devices)
            {
                if (node == null)
                {
                    continue;
                }
                if ((node.ObjectID == objectId) && (node.TreeType == types))
                {
                    retNode = node;
                }
                else if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> childDevices = node.ChildDevice;
                    retNode = FindObjectInTree(childDevices, objectId, ref parentNode, types);
                    if ((retNode != null) && (parentNode == null))
                    {
                        parentNode = node;
                    }
                }
                if (retNode != null)
                {
                    break;
                }

            }
            return retNode;
        }

        /// <summary>
        /// 在树中查找Node
        /// </summary>
        /// <param name="devices">需要查询的设备集合</param>
        /// <param name="nodetId">需要查找框的ObjectID</param>
        /// <param name="parentNode">输出父节点集合</param>
        private TreeNodeViewModel FindNodeInTree(IList<TreeNodeViewModel> devices, string nodetId, ref TreeNodeViewModel parentNode)
        {
            // Matches on TreeNodeId rather than ObjectID, which singles out one node even when an
            // object appears in several places. Parent reporting works the same as in
            // FindObjectInTree.
            TreeNodeViewModel retNode = null;

            foreach (TreeNodeViewModel node in devices)
            {
                if (node.TreeNodeId == nodetId)
                {
                    retNode = node;
                }
                else if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> childDevices = node.ChildDevice;
                    retNode = FindNodeInTree(childDevices, nodetId, ref parentNode);
                    if ((retNode != null) && (parentNode == null))
                    {
                        parentNode = node;
                    }
                }
                if (retNode != null)
                {
                    break;
                }

            }
            return retNode;
        }

        /// <summary>
        /// 查询指定ObjectId的Projector
        /// </summary>
        private List<TreeNodeViewModel> FindListObjectInTree(IList<TreeNodeViewModel> devices, string objectId)
        {
            // Collects every DeviceList node with the given object id. It recurses into matching
            // nodes too, so nested duplicates are included in pre-order. An empty result means no
            // such node.
            List<TreeNodeViewModel> list = new List<TreeNodeViewModel>();

            foreach (TreeNodeViewModel node in devices)
            {
                if (node != null)
                {
                    if ((node.ObjectID == objectId) && (node.TreeType == TreeTypes.DeviceList))
                    {
                        list.Add(node);
                    }
                    if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                    {
                        List<TreeNodeViewModel> childlist = FindListObjectInTree(node.ChildDevice, objectId);
                        list.AddRange(childlist);
                    }
                }

            }
            return list;
        }

        /// <summary>
        /// 查询指定ObjectId的FMP
        /// </summary>
        private List<TreeNodeViewModel> FindListFmpInTree(IList<TreeNodeViewModel> devices, string objectId)
        {
            // Same as FindListObjectInTree, but it collects FmpOutput tree nodes.
            List<TreeNodeViewModel> list = new List<TreeNodeViewModel>();

            foreach (TreeNodeViewModel node in devices)
            {
                if (node != null)
                {
                    if ((node.ObjectID == objectId) && (node.TreeType == TreeTypes.FmpOutput))
                    {
                        list.Add(node);
                    }
                    if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                    {
                        List<TreeNodeViewModel> childlist = FindListFmpInTree(node.ChildDevice, objectId);
                        list.AddRange(childlist);
                    }
                }

            }
            return list;
        }

        /// <summary>
        /// 查询并列子结点。
        /// </summary>
        /// <param name="devices">需要查询的设备集合</param>
        /// <param name="objectId">需要查找框的ObjectID</param>
        private List<TreeNodeViewModel> FindNodeListInTree(IList<TreeNodeViewModel> devices, string objectId)
        {
            // Matches any tree type, but it does not descend into a matching node. For example, if
            // A and its child both carry the id, only A is returned.
            List<TreeNodeViewModel> list = new List<TreeNodeViewModel>();

            foreach (TreeNodeViewModel node in devices)
            {
                if (node.ObjectID == objectId)
                {
                    list.Add(node);
                }
                else if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> childDevices = node.ChildDevice;
                    List<TreeNodeViewModel> childlist = FindNodeListInTree(childDevices, objectId);
                    if (childlist.Count > 0)
                    {
                        list.AddRange(childlist);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Clears all.
        /// </summary>
        public void ClearAll()
        {
            DeviceCollection.Clear();
        }

        public static void ClearAllStatic()
        {
            // Clears the static backing collection directly, so it can run without a page
            // instance.
            DeviceList3DSimulatorPageViewModel._deviceCollection.Clear();
        }

        public string GetDefaultName(List<SceneItem> list, string name)
        {
            // A HashSet of the existing names makes duplicates harmless and each membership test
            // cheap.
            var existingNames = new HashSet<string>(list.Select(item => item.SceneName));

            int index = 1;
            string defaultName;

            do
            {
                // D2 pads the counter to at least two digits. With name "Scene" and existing names
                // "Scene01" and "Scene02", the loop tries Scene01 and Scene02 and returns Scene03;
                // an empty list gives Scene01, and counters above 99 give three digits, as in
                // Scene100.
                defaultName = $"{name}{index:D2}"; // 生成默认名称，确保序号为两位
                index++;
            } while (existingNames.Contains(defaultName));
            return defaultName;
        }

        #region obj

        /// <summary>
        /// The RelayCommand generator exposes each method as a command property named after it with
        /// a Command suffix, such as AddVirtualProjectorCommand. Each one only delegates to the
        /// ObjectManager instance.
        /// </summary>
        [RelayCommand]
        private void AddVirtualProjector()
        {
            ObjectManager.GetInstance().AddVirtualProjector();
        }
        [RelayCommand]
        private void AddVirtualCamera()
        {
            ObjectManager.GetInstance().AddVirtualCamera();
        }
        [RelayCommand]
        private void AddVirtualFMP()
        {
            ObjectManager.GetInstance().AddVirtualFMP();
        }

        [RelayCommand]
        private void AddVirtualLedDisplay()
        {
            ObjectManager.GetInstance().AddVirtualLedDisplay();
        }

        /// <summary>
        /// The command passes its parameter through, so a binding with no parameter forwards null
        /// to ObjectManager.
        /// </summary>
        [RelayCommand]
        private void AddVirtualScreen(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualScreen(structureObject);
        }
        [RelayCommand]
        private void AddVirtualTorus(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualTorus(structureObject);
        }
        [RelayCommand]
        private void AddVirtualCylinder(StructureObject structureObject = null)
        {
            ObjectManager.GetInstance().AddVirtualCylinder(structureObject);
        }
        #endregion

    }
}
