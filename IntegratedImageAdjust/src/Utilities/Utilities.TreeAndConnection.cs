/*
 * Converts device trees between the stored ObjectTreeNode form and two view-model forms (a
 * geometry tree and a 3D simulator tree), copies project folders, resolves FMP outputs to their
 * controller and slot, resets project state, builds unique default names, reloads the recently
 * opened list, refreshes device connection status on tree nodes, and exports a mask PNG. Most
 * methods read two shared singletons, the master data manager and the ProjectManager instance. The
 * two clearing methods empty those singletons once the left panel has been reset on the UI thread.
 * The status methods locate the controller first, then find the tree node and its parent with
 * FindNodeByObjectId, and write a status flag onto those nodes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using log4net;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using LorviZa.SingletonModel;
using Newtonsoft.Json;
using System.Net.Http;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Controls;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Security.Cryptography.X509Certificates;
using LorviZa.Extensions;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Convert ObjectTreeNode To ViewModel
        /// </summary>
        /// <param name="objectTreeNode"></param>
        private static GeometryLeftViewModel.TreeNodeViewModel ConvertObjectTreeNodeToViewModel(ObjectTreeNode objectTreeNode)
        {
            // Builds a geometry view-model copy of the node and, by recursion, of every
            // descendant. The children go into a new ObservableCollection, so the view model does
            // not share the model's list.
            GeometryLeftViewModel.TreeNodeViewModel leftTreeNodeDevice = new GeometryLeftViewModel.TreeNodeViewModel();
            leftTreeNodeDevice.ObjectID = objectTreeNode.ObjectID;
            leftTreeNodeDevice.TreeNodeId = objectTreeNode.TreeNodeId;
            leftTreeNodeDevice.IpAddress = objectTreeNode.IpAddress;
            leftTreeNodeDevice.DeviceName = objectTreeNode.DeviceName;
            leftTreeNodeDevice.DeviceIcon = objectTreeNode.DeviceIcon;
            leftTreeNodeDevice.IsExpaned = objectTreeNode.IsExpaned;

            // The master data object wins over the stored type: any node whose ObjectID resolves
            // to an FmpOutput is shown as FmpOutput, whatever DeviceType was saved.
            if (IIAController.Controller.MasterDataManager.Default.GetObject(objectTreeNode.ObjectID) is FmpOutput)
            {
                leftTreeNodeDevice.DeviceType = ObjectTypes.FmpOutput;
            }
            else
            {
                leftTreeNodeDevice.DeviceType = objectTreeNode.DeviceType;
            }
            leftTreeNodeDevice.LevelIndex = objectTreeNode.LevelIndex;
            leftTreeNodeDevice.ChildDevice = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
            // ChildDevice must be non-null here, because a foreach over a null list throws
            // NullReferenceException and ends the whole conversion.
            foreach (ObjectTreeNode child in objectTreeNode.ChildDevice)
            {
                GeometryLeftViewModel.TreeNodeViewModel viewModel = ConvertObjectTreeNodeToViewModel(child);
                leftTreeNodeDevice.ChildDevice.Add(viewModel);
            }
            return leftTreeNodeDevice;
        }

        /// <summary>
        /// Convert ObjectTreeNode To ViewModel
        /// </summary>
        /// <param name="objectTreeNode"></param>
        private static DeviceList3DSimulatorPageViewModel.TreeNodeViewModel ConvertObjectTreeNodeToViewModel3D(ObjectTreeNode objectTreeNode, StructureTypes structureType = StructureTypes.None)
        {
            // 3D counterpart of the geometry conversion. It also carries the lock, hide, pairing,
            // tree-type and collect flags that the simulator tree needs.
            DeviceList3DSimulatorPageViewModel.TreeNodeViewModel leftTreeNodeDevice = new DeviceList3DSimulatorPageViewModel.TreeNodeViewModel();
            leftTreeNodeDevice.ObjectID = objectTreeNode.ObjectID;
            leftTreeNodeDevice.TreeNodeId = objectTreeNode.TreeNodeId;
            leftTreeNodeDevice.IpAddress = objectTreeNode.IpAddress;
            leftTreeNodeDevice.DeviceName = objectTreeNode.DeviceName;
            leftTreeNodeDevice.DeviceIcon = objectTreeNode.DeviceIcon;
            leftTreeNodeDevice.IsExpaned = objectTreeNode.IsExpaned;
            leftTreeNodeDevice.DeviceType = objectTreeNode.DeviceType;
            leftTreeNodeDevice.LevelIndex = objectTreeNode.LevelIndex;
            leftTreeNodeDevice.IsLock = objectTreeNode.IsLock;
            leftTreeNodeDevice.IsHide = objectTreeNode.IsHide;
            leftTreeNodeDevice.IsSupportPairing = objectTreeNode.IsSupportPairing;
            leftTreeNodeDevice.PairingIsEnabled = objectTreeNode.PairingIsEnabled;
            leftTreeNodeDevice.PairingType = objectTreeNode.PairingType;
            leftTreeNodeDevice.TreeType = objectTreeNode.TreeType;
            leftTreeNodeDevice.IsCollect = objectTreeNode.IsCollect;

            // The structureType argument reaches only Root nodes. The recursive call below passes
            // no argument, so a Root node found deeper in the tree receives StructureTypes.None.
            if (objectTreeNode.DeviceType == ObjectTypes.Root)
            {
                leftTreeNodeDevice.StructureType = structureType;
            }
            // This runs after the Root check, so a node that is both Root and IsCollect ends with
            // its own stored StructureType, not the argument.
            if (leftTreeNodeDevice.IsCollect)
            {
                leftTreeNodeDevice.StructureType = objectTreeNode.StructureType;
            }

            // DeviceType was already copied above; this lookup may overwrite it. An FmpOutput also
            // gets TreeType Simulation, but only when no tree type was stored. A CameraObject is
            // forced to Camera.
            BaseObject mstObj = IIAController.Controller.MasterDataManager.Default.GetObject(objectTreeNode.ObjectID);
            if (mstObj is FmpOutput)
            {
                if (leftTreeNodeDevice.TreeType == TreeTypes.None) { leftTreeNodeDevice.TreeType = TreeTypes.Simulation; }
                leftTreeNodeDevice.DeviceType = ObjectTypes.FmpOutput;
            }
            else if (mstObj is CameraObject)
            {
                leftTreeNodeDevice.DeviceType = ObjectTypes.Camera;
            }
            else
            {
                leftTreeNodeDevice.DeviceType = objectTreeNode.DeviceType;
            }
            leftTreeNodeDevice.ChildDevice = new ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel>();
            foreach (ObjectTreeNode child in objectTreeNode.ChildDevice)
            {
                DeviceList3DSimulatorPageViewModel.TreeNodeViewModel viewModel = ConvertObjectTreeNodeToViewModel3D(child);
                leftTreeNodeDevice.ChildDevice.Add(viewModel);
            }
            return leftTreeNodeDevice;
        }
        /// <summary>
        /// Convert ViewModel To ObjectTreeNode
        /// </summary>
        /// <param name="treeNodeViewModel"></param>
        private static ObjectTreeNode ConvertViewModelToObjectTreeNode(GeometryLeftViewModel.TreeNodeViewModel treeNodeViewModel)
        {
            // Reverse of the geometry conversion. StructureType and the pairing and lock flags are
            // not part of this tree form, so they are not copied back.
            ObjectTreeNode classTreeNode = new ObjectTreeNode();
            classTreeNode.ObjectID = treeNodeViewModel.ObjectID;
            classTreeNode.TreeNodeId = treeNodeViewModel.TreeNodeId;
            classTreeNode.IpAddress = treeNodeViewModel.IpAddress;
            classTreeNode.DeviceName = treeNodeViewModel.DeviceName;
            classTreeNode.DeviceIcon = treeNodeViewModel.DeviceIcon;
            classTreeNode.IsExpaned = treeNodeViewModel.IsExpaned;
            classTreeNode.DeviceType = treeNodeViewModel.DeviceType;
            classTreeNode.LevelIndex = treeNodeViewModel.LevelIndex;
            try
            {
                // A null child list is turned into an exception so it gets logged. The node is
                // still returned with its scalar fields but without an assigned ChildDevice. The
                // check runs on each recursive call, so a null list deep in the tree drops only
                // that branch's children and its siblings continue.
                if (treeNodeViewModel.ChildDevice == null)
                {
                    throw new InvalidOperationException("Utilities.cs ConvertViewModelToObjectTreeNode treeNodeViewModel is null");
                }

                classTreeNode.ChildDevice = new List<ObjectTreeNode>();
                foreach (GeometryLeftViewModel.TreeNodeViewModel child in treeNodeViewModel.ChildDevice)
                {
                    ObjectTreeNode classModel = ConvertViewModelToObjectTreeNode(child);
                    classTreeNode.ChildDevice.Add(classModel);
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return classTreeNode;
            }

            return classTreeNode;
        }

        /// <summary>
        /// Convert ViewModel To ObjectTreeNode
        /// </summary>
        /// <param name="treeNodeViewModel"></param>
        private static ObjectTreeNode ConvertViewModelToObjectTreeNode3D(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel treeNodeViewModel)
        {
            // Reverse of the 3D conversion. Unlike the geometry variant, a null child list quietly
            // becomes an empty list and nothing is logged.
            ObjectTreeNode classTreeNode = new ObjectTreeNode();
            classTreeNode.ObjectID = treeNodeViewModel.ObjectID;
            classTreeNode.TreeNodeId = treeNodeViewModel.TreeNodeId;
            classTreeNode.IpAddress = treeNodeViewModel.IpAddress;
            classTreeNode.DeviceName = treeNodeViewModel.DeviceName;
            classTreeNode.DeviceIcon = treeNodeViewModel.DeviceIcon;
            classTreeNode.IsExpaned = treeNodeViewModel.IsExpaned;
            classTreeNode.DeviceType = treeNodeViewModel.DeviceType;
            classTreeNode.LevelIndex = treeNodeViewModel.LevelIndex;
            classTreeNode.IsLock = treeNodeViewModel.IsLock;
            classTreeNode.IsHide = treeNodeViewModel.IsHide;
            classTreeNode.IsSupportPairing = treeNodeViewModel.IsSupportPairing;

            classTreeNode.PairingIsEnabled = treeNodeViewModel.PairingIsEnabled;
            classTreeNode.PairingType = treeNodeViewModel.PairingType;
            classTreeNode.TreeType = treeNodeViewModel.TreeType;
            classTreeNode.IsCollect = treeNodeViewModel.IsCollect;
            // Mirrors the forward conversion: StructureType round-trips only for collect nodes.
            if (treeNodeViewModel.IsCollect)
            {
                classTreeNode.StructureType = treeNodeViewModel.StructureType;
            }

            classTreeNode.ChildDevice = new List<ObjectTreeNode>();
            if (treeNodeViewModel.ChildDevice != null)
            {
                foreach (DeviceList3DSimulatorPageViewModel.TreeNodeViewModel child in treeNodeViewModel.ChildDevice)
                {
                    ObjectTreeNode classModel = ConvertViewModelToObjectTreeNode3D(child);
                    classTreeNode.ChildDevice.Add(classModel);
                }
            }

            return classTreeNode;
        }


        /// <summary>
        /// 文件夹复制
        /// </summary>
        /// <param name="sourceDir">源目录路径</param>
        /// <param name="destinationDir">目的目录路径</param>
        /// <param name="recursive">是否进行递归</param>
        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            // Get information about the source directory
            try
            {
                // A missing source folder returns silently. Any exception in this call shows the
                // file-write error dialog. Each recursive call has its own catch, so a failing
                // subfolder shows a dialog and the parent call goes on to the next subfolder.
                var dir = new DirectoryInfo(sourceDir);

                // Check if the source directory exists
                if (!dir.Exists)
                    return;

                // Cache directories before we start copying
                DirectoryInfo[] dirs = dir.GetDirectories();

                // Create the destination directory
                Directory.CreateDirectory(destinationDir);

                // Get the files in the source directory and copy to the destination directory
                foreach (FileInfo file in dir.GetFiles())
                {
                    string targetFilePath = file.Name;
                    string newPath = Path.Combine(destinationDir, targetFilePath);
                    // Skips a file whose target path equals its own path, so copying a folder onto
                    // itself never copies a file over itself.
                    if (!file.FullName.Equals(newPath))
                    {
                        // Overwrite is enabled, so existing files in the destination are replaced.
                        file.CopyTo(newPath, true);
                    }
                }

                // If recursive and copying subdirectories, recursively call this method
                if (recursive)
                {
                    // Subfolders come from the list taken before the destination was created. If
                    // the destination lies inside the source, the new folder is not copied into
                    // itself.
                    foreach (DirectoryInfo subDir in dirs)
                    {
                        string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                        CopyDirectory(subDir.FullName, newDestinationDir, true);
                    }
                }
            }
            catch(Exception)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
            }
        }
        /// <summary>
        /// 文件夹复制
        /// </summary>
        /// <param name="sourceDir">源目录路径</param>
        /// <param name="destinationDir">目的目录路径</param>
        /// <param name="recursive">是否进行递归</param>
        private static void SaveDeviceDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            // Get information about the source directory
            try
            {
                // Same walk as CopyDirectory, with one difference. Files starting with "manual_"
                // or "ContentEdgeBlend" whose names do not contain "old" are written as "Saved_"
                // plus the name. This keeps a saved copy next to any working file of the same
                // name.
                var dir = new DirectoryInfo(sourceDir);

                // Check if the source directory exists
                if (!dir.Exists)
                    return;

                // Cache directories before we start copying
                DirectoryInfo[] dirs = dir.GetDirectories();

                // Create the destination directory
                Directory.CreateDirectory(destinationDir);

                // Records the names renamed so far in this folder only. A fresh dictionary is made
                // on each recursive call, so names never carry over between folders.
                Dictionary<string, string> manualFileList = new Dictionary<string, string>();
                string saveFilePrefix = "Saved_";

                // Get the files in the source directory and copy to the destination directory
                foreach (FileInfo file in dir.GetFiles())
                {
                    string targetFilePath = file.Name;
                    if (file.Name.StartsWith("manual_") || file.Name.StartsWith("ContentEdgeBlend"))
                    {
                        // A case-sensitive substring test anywhere in the name. For example,
                        // "manual_folder.png" contains "old", so it is copied under its own name
                        // without the prefix.
                        if (!file.Name.Contains("old"))
                        {
                            manualFileList[targetFilePath] = targetFilePath;
                            targetFilePath = saveFilePrefix + targetFilePath;
                        }
                    }
                    // For example, "manual_a.png" becomes "Saved_manual_a.png" in the destination,
                    // while "other.png" keeps its name.
                    string newPath = Path.Combine(destinationDir, targetFilePath);

                    if (!file.FullName.Equals(newPath))
                    {
                        bool isSave = true;
                        // A source file that already has the prefix is skipped if its unprefixed
                        // name was renamed earlier in this loop. This stops it from overwriting
                        // the copy just made. The check depends on GetFiles order: if
                        // "Saved_manual_a.png" comes before "manual_a.png", it is copied first and
                        // then overwritten by the renamed file.
                        if (file.Name.StartsWith(saveFilePrefix))
                        {
                            // Replace removes every "Saved_" in the name, not only the leading
                            // one. For example, "Saved_manual_Saved_x" becomes "manual_x".
                            string tmpFileName = file.Name.Replace(saveFilePrefix, "");
                            if (manualFileList.ContainsKey(tmpFileName))
                            {
                                isSave = false;
                            }
                        }
                        if (isSave)
                        {
                            file.CopyTo(newPath, true);
                        }
                    }
                }

                // If recursive and copying subdirectories, recursively call this method
                if (recursive)
                {
                    foreach (DirectoryInfo subDir in dirs)
                    {
                        string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                        SaveDeviceDirectory(subDir.FullName, newDestinationDir, true);
                    }
                }
            }
            catch(Exception)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
            }
        }

        public static FmpController GetFmpControllerByOutput(string outputObjectId)
        {
            // Fallback when the output or its parent FMP cannot be resolved: callers receive a
            // fresh controller instead of a registered one.
            FmpController output_controller = new FmpController();

            FmpOutput output = IIAController.Controller.MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (output != null)
            {
                // The output's ParentId names the FMP that owns it. The controller is looked up by
                // that FMP's id, not by the output id.
                FmpObject fmp = IIAController.Controller.MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                if (fmp != null)
                {
                    // A direct cast, so a registered controller of another type throws
                    // InvalidCastException.
                    output_controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
                }
            }

            return output_controller;
        }

        public static int GetFmpOutputIndex(string outputObjectId)
        {
            // Returns the output's position in its FMP's FmpOutputs list, or -1 when the output,
            // its parent or the id in the list is not found. Example: FmpOutputs ["a","b"] with
            // OutputNum 2 and id "b" gives 1.
            int index = -1;

            FmpOutput output = IIAController.Controller.MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (output != null)
            {
                FmpObject fmp = IIAController.Controller.MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                if (fmp != null)
                {
                    // Scans only the first OutputNum entries, so OutputNum must not exceed the
                    // length of FmpOutputs.
                    for (int i = 0; i < fmp.OutputNum; i++)
                    {
                        if (fmp.FmpOutputs[i] == outputObjectId)
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }

            return index;
        }


        public static void ClearOnsiteObject()
        {
            // If the LeftFloatingWindow service is not available, nothing is cleared at all,
            // including the master data and the ProjectManager.
            LeftFloatingWindow lfwvm = App.GetService<LeftFloatingWindow>();
            GeometryLeftViewModel leftViewModel = null;
            if (lfwvm != null)
            {
                // Invoke blocks until the UI work finishes, so the panel is emptied before the
                // data it shows is cleared below.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // When the left panel currently shows the geometry view model, that instance
                    // is cleared. Otherwise the static clear runs, so the geometry state is reset
                    // even when another page is shown.
                    if (lfwvm.WorkAreaLeft.Content is FrameworkElement element && element.DataContext is GeometryLeftViewModel)
                    {
                        leftViewModel = element.DataContext as GeometryLeftViewModel;
                        leftViewModel?.ClearAll();
                    }
                    else
                    {
                        GeometryLeftViewModel.ClearAllStatic();
                    }
                });

                // The master data and the ProjectManager are shared with the simulator side, so
                // this also empties objects that the 3D tree refers to.
                IIAController.Controller.MasterDataManager.Default.Clear();
                ProjectManager.GetInstance().Clear();
            }
        }

        public static void ClearSimObject()
        {
            // Same pattern as ClearOnsiteObject, but for the 3D simulator view model. It clears
            // the same shared master data and ProjectManager.
            LeftFloatingWindow lfwvm = App.GetService<LeftFloatingWindow>();
            DeviceList3DSimulatorPageViewModel leftViewModel = null;
            if (lfwvm != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (lfwvm.WorkAreaLeft.Content is FrameworkElement element && element.DataContext is DeviceList3DSimulatorPageViewModel)
                    {
                        leftViewModel = element.DataContext as DeviceList3DSimulatorPageViewModel;
                        leftViewModel?.ClearAll();
                    }
                    else
                    {
                        DeviceList3DSimulatorPageViewModel.ClearAllStatic();
                    }
                });

                IIAController.Controller.MasterDataManager.Default.Clear();
                ProjectManager.GetInstance().Clear();
            }
        }

        public static void InitAppProject()
        {
            // CMS memory and CMS pages are reset first, then the onsite and simulator trees. The
            // shared master data and ProjectManager are each cleared twice along the way.
            ClearCMSMemory();
            ClearCMSUIPage();
            ClearOnsiteObject();
            ClearSimObject();
        }

        /// <summary>
        /// name + index
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetDefaultName<T>(List<T> list, string name) where T : BaseContents
        {
            // Appends a two-digit counter starting at 01 until no item has that ContentsName.
            // Example: "Group" with Group01 and Group02 taken gives "Group03". Above 99 the
            // counter becomes three digits, as in "Group100".
            int index = 1;
            string strName = name + index.ToString("00");
            // Once the candidate is longer than InputMaxLength, the loop stops and returns that
            // longer name without checking whether it is free. A first candidate that is already
            // too long is returned at once.
            while (strName.Length <= InputMaxLength)
            {
                int findCnt = list.FindIndex(o => o.ContentsName == strName);
                if (findCnt < 0)
                {
                    break;
                }
                index++;
                strName = name + index.ToString("00");
            }
            return strName;
        }

        /// <summary>
        /// name + index
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetFmpDefaultName(string name)
        {
            int index = 1;
            string strName = name + index.ToString("00");
            while (strName.Length <= InputMaxLength)
            {
                // Uniqueness is checked across every group's FMP list by ObjName, so an FMP name
                // is unique project-wide, not just within one group.
                List<GroupContents> groupList = CmsDataManager.Default.GroupList;
                bool isExist = groupList.Exists(gc => gc.FmpList.Exists(fmp => fmp.ObjName == strName));
                if (!isExist)
                {
                    break;
                }
                index++;
                strName = name + index.ToString("00");
            }
            return strName;
        }

        /// <summary>
        /// name + "(index)"
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetCopyName<T>(List<T> list, string name) where T : BaseContents
        {
            // Same search as GetDefaultName but with a parenthesised counter. Example: "Clip" with
            // "Clip(1)" taken gives "Clip(2)". The same length limit ends the loop.
            int index = 1;
            string strName = $"{name}({index})";
            while (strName.Length <= InputMaxLength)
            {
                int findCnt = list.FindIndex(o => o.ContentsName == strName);
                if (findCnt < 0)
                {
                    break;
                }
                index++;
                strName = $"{name}({index})";
            }
            return strName;
        }

        public static void Read_RecentlyOpened_Json()
        {
            // Roaming AppData\Lorvolin\Visual Software Suite\RecentlyOpened.Json.
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lorvolin", "Visual Software Suite", "RecentlyOpened.Json");
            // A missing file, or content that deserializes to null, leaves the current recently
            // opened list unchanged.
            if (File.Exists(filePath))
            {
                ObservableCollection<RecentlyOpenedFileItemMode>? recentlyOpenedFileItemsJson = Extensions.Extensions.JsonToObject<ObservableCollection<RecentlyOpenedFileItemMode>>(filePath);
                if (recentlyOpenedFileItemsJson != null)
                {
                    // The deserialized collection replaces the service's list as a whole, not item
                    // by item.
                    GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems = recentlyOpenedFileItemsJson;
                }
            }
        }

        /// <summary>
        /// 查找指定 ObjectId 的节点及其父节点
        /// </summary>
        /// <param name="devices">节点集合</param>
        /// <param name="objectId">目标 ObjectId</param>
        /// <param name="parentNode">查找到的目标节点的父节点</param>
        /// <returns>找到的节点（如果没找到则返回 null）</returns>
        public static GeometryLeftViewModel.TreeNodeViewModel FindNodeByObjectId(
            IList<GeometryLeftViewModel.TreeNodeViewModel> devices,
            string objectId,
            ref GeometryLeftViewModel.TreeNodeViewModel? parentNode)
        {
            // Depth-first search that returns the first match in list order. parentNode is set
            // while unwinding: the first level above the match finds it still null and assigns
            // itself, and every higher level sees it set and leaves it alone. Example: Root > FMP
            // > Output "o1" returns Output with parentNode FMP.
            GeometryLeftViewModel.TreeNodeViewModel? find_node = null;

            // A match in the top-level list leaves parentNode untouched. A caller must pass null
            // to learn whether a parent was found, because a non-null value passed in is never
            // replaced.
            foreach (var node in devices)
            {
                if (node == null)
                {
                    continue;
                }

                if (node.ObjectID == objectId)
                {
                    find_node = node;
                    // 不在此处赋值 parentNode，让调用方决定
                }
                else
                {
                    // Null-safe count: a null ChildDevice compares as not greater than 0, so it is
                    // skipped, not searched.
                    if (node.ChildDevice?.Count > 0)
                    {
                        find_node = FindNodeByObjectId(node.ChildDevice, objectId, ref parentNode);
                        if (find_node != null && parentNode == null)
                        {
                            parentNode = node;
                        }
                    }
                }

                if (find_node != null)
                {
                    break;
                }
            }

            return find_node;
        }

        /// <summary>
        /// Update the FMP connection status
        /// </summary>
        /// <param name="treeNodeList"></param>
        /// <param name="objId"></param>
        /// <returns></returns>
        public static uint DoUpdateFmpConnectStatus(ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel> treeNodeList, string objId)
        {
            // Returns 0 for an empty id, an unresolved output, or a node or parent not found in
            // the tree. Otherwise it returns the output's status after a refresh.
            if (string.IsNullOrEmpty(objId))
            {
                return 0;
            }
            uint connectStatus = 0;

            int outputIndex = 0;
            // The new controller is replaced on the next line. If the output cannot be resolved,
            // GetFmpControllerByOutput returns its own fresh instance.
            FmpController curFmpController = new();
            curFmpController = Utilities.GetFmpControllerByOutput(objId);
            outputIndex = Utilities.GetFmpOutputIndex(objId);

            // An index of -1 means the output is not part of any FMP, so no refresh is tried and 0
            // is returned.
            if (outputIndex >= 0)
            {
                curFmpController.UpdateConnectStatus(outputIndex);
                // OutputStatusList is indexed by the same position as the output's slot in
                // FmpOutputs.
                connectStatus = curFmpController.OutputStatusList[outputIndex].ConnectStatus;

                // Only a non-zero status marks nodes. A zero status leaves any DeviceStatus
                // already set untouched. The parent FMP row is marked along with the output.
                if (connectStatus != 0x00)
                {
                    GeometryLeftViewModel.TreeNodeViewModel? targetNode = null;
                    GeometryLeftViewModel.TreeNodeViewModel? parentNode = null;
                    targetNode = FindNodeByObjectId(treeNodeList, objId, ref parentNode);

                    try
                    {
                        // Both nodes are required. An output placed at the top level of the list
                        // has no parent here and goes to the error path.
                        if (parentNode == null || targetNode == null)
                        {
                            throw new InvalidOperationException("Parent node is null for objectId: " + objId);
                        }
                        targetNode.DeviceStatus = 1;
                        parentNode.DeviceStatus = 1;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // The dialog runs on the UI thread. An explicit false result shuts the
                        // application down, and true or null continues. In both cases the method
                        // logs and returns 0 even though the device reported a non-zero status.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                            LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                            if (result != null && result == false)
                            {
                                System.Windows.Application.Current.Shutdown();
                            }
                        });
                        LogUtils.Error(ex);
                        return 0;
                    }

                }
            }

            return connectStatus;
        }

        /// <summary>
        /// Update the Projecter connection status
        /// </summary>
        /// <param name="treeNodeList"></param>
        /// <param name="objId"></param>
        /// <returns></returns>
        public static uint DoUpdatePjConnectStatus(ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel> treeNodeList, string objId)
        {
            if (string.IsNullOrEmpty(objId))
            {
                return 0;
            }
            uint connectStatus = 0;

            // The projector controller is looked up directly by the node's own object id. There is
            // no parent resolution as for FMP outputs.
            ProjectorController projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objId) as ProjectorController;

            try
            {
                if (projectorController == null)
                {
                    throw new InvalidOperationException("Utilities.cs DoUpdatePjConnectStatus controller is null");
                }
                // Refreshes before reading, so PjStatus reflects the current poll, not a cached
                // value.
                projectorController.UpdateConnectStatus();
                connectStatus = projectorController.PjStatus.ConnectStatus;
                GeometryLeftViewModel.TreeNodeViewModel? targetNode = null;
                GeometryLeftViewModel.TreeNodeViewModel? parentNode = null;
                targetNode = FindNodeByObjectId(treeNodeList, objId, ref parentNode);

                // A missing node is only logged. The status already read is still returned to the
                // caller.
                if (targetNode == null)
                {
                    throw new InvalidOperationException("Utilities.cs DoUpdatePjConnectStatus node is null");
                }
                // A non-zero status marks the node. A zero status instead reads the extended
                // status to show power and shutter. Any value other than true maps to 0.
                if (connectStatus != 0x00)
                {
                    targetNode.DeviceStatus = 1;
                }
                else
                {
                    if (projectorController.iiaPjDevice != null)
                    {
                        IIAPjStatus? pjStatus = projectorController.GetExtStatus();
                        if (pjStatus != null)
                        {
                            targetNode.PowerStatus = (pjStatus.Power == true) ? 1 : 0;
                            targetNode.ShutterStatus = (pjStatus.Shutter == true) ? 1 : 0;
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Exceptions are only logged. The method returns 0 when no controller exists, or
                // the status already read when the node was missing.
                LogUtils.Error(ex);
            }

            return connectStatus;
        }

        /// <summary>
        /// Update the Camera connection status
        /// </summary>
        /// <param name="treeNodeList"></param>
        /// <param name="objId"></param>
        /// <returns></returns>
        public static uint DoUpdateCameraConnectStatus(ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel> treeNodeList, string objId)
        {
            if (string.IsNullOrEmpty(objId))
            {
                return 0;
            }
            uint connectStatus = 0;

            // Unlike the projector path, there is no refresh call. The camera's stored
            // CameraStatus is read as it stands.
            CameraController cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, objId) as CameraController;

            try
            {
                if (cameraController == null)
                {
                    throw new InvalidOperationException("Utilities.cs DoUpdateCameraConnectStatus controller is null");
                }
                connectStatus = cameraController.CameraStatus.ConnectStatus;
                // The exact value 0xFFFF0001 together with ButteryStatus 1 is reported as 1. Any
                // other combination passes ConnectStatus through unchanged.
                if (cameraController.CameraStatus.ConnectStatus == 0xFFFF0001 && cameraController.CameraStatus.ButteryStatus == 1)
                {
                    connectStatus = 1;
                }
                GeometryLeftViewModel.TreeNodeViewModel? targetNode = null;
                GeometryLeftViewModel.TreeNodeViewModel? parentNode = null;
                targetNode = FindNodeByObjectId(treeNodeList, objId, ref parentNode);

                if (targetNode == null)
                {
                    throw new InvalidOperationException("Utilities.cs DoUpdateCameraConnectStatus node is null");
                }
                // A zero status does not reset DeviceStatus, so a node marked earlier stays
                // marked.
                if (connectStatus != 0x00)
                {
                    targetNode.DeviceStatus = 1;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            return connectStatus;
        }


        public static void UploadMask(ContentsMaskingAdjustPanel m_Canvas, double flipX, double flipY, double m_borderThickness,
        SolidColorBrush m_BorderColorBrush, string selectCameraID, string objectId, CubicBezierPolygon.AddShapeUIType uiType, Boolean isProjectingChecked = false)
        {
            // A null canvas does nothing. Otherwise the canvas is rendered to a bitmap and handed
            // to OpenCV for saving, and the using declaration disposes the bitmap when the method
            // ends.
            if (m_Canvas != null)
            {
                // A direct cast, so the selected id must resolve to a CameraObject. Any other type
                // throws InvalidCastException.
                CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(selectCameraID);
                using Bitmap bitmap = CanvasToBitmap(m_Canvas, m_borderThickness, m_BorderColorBrush, isProjectingChecked);
                // Locking as 32-bit ARGB fixes the layout at 4 bytes per pixel, which Scan0,
                // width, height and stride describe to the exporter. The pixel pointer stays valid
                // only until UnlockBits.
                System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                int imgWidth = bmpData.Width;
                int imgHeight = bmpData.Height;
                int imgStride = bmpData.Stride;

                IIAController.Controller.OpencvUtilController controller = new IIAController.Controller.OpencvUtilController();

                string savePath = string.Empty;
                // The masking tool writes masking_01.png. Every other shape type writes
                // mask_black_01.png. Both go into the object's folder under the project workspace
                // and replace an earlier file of the same name if the exporter overwrites.
                if (uiType == CubicBezierPolygon.AddShapeUIType.Masking)
                {
                    savePath = ProjectManager.GetInstance().GetWorkspace()
                                    + @"\" + objectId + @"\masking_01.png";
                }
                else//adjustType_Blend
                {
                    savePath = ProjectManager.GetInstance().GetWorkspace()
                                    + @"\" + objectId + @"\mask_black_01.png";
                }
                // The camera's image width and height are passed alongside the canvas size and the
                // flip factors, so the exporter can map the canvas onto the camera frame.
                controller.ExportMaskPng(bmpData.Scan0, imgWidth, imgHeight, imgStride, flipX, flipY,
                                  camera.SettingInfo.ImageWidth, camera.SettingInfo.ImageHeight, savePath);
                // Unlocking comes after the export because the exporter reads the pixel buffer
                // through Scan0.
                bitmap.UnlockBits(bmpData);
            }
        }
    }

}
