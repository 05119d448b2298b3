/*
 * Drives the onsite pairing page. For the device type in ObjectTypes, it lists the reachable
 * onsite cameras, projectors or FMP outputs. For projectors and outputs it lights the chosen unit
 * white and the rest black. It then pairs the selected onsite device with the simulated object
 * named by PairingID. Loaded builds DeviceCollection through the Initialize methods and
 * Object2DeviceInfo, which keep only devices whose stored status is connected. SelectedChanged
 * stores SelectedItem, which Export, ObjectPairing and UnPairingSim read later. Export checks the
 * link and the model, clears older pairings, marks both sides paired, copies projector or output
 * adjustments to the device and broadcasts the change through WeakReferenceMessenger.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Brushes = System.Drawing.Brushes;
using Color = System.Windows.Media.Color;
using Point = System.Drawing.Point;
using Microsoft.Win32;
using System.IO;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using SharpCompress.Archives;
using System.Runtime.InteropServices;
using static LorviZa.Controller.ProjectManager;
using IIAController.Controller;
using GarvoLio.Enumeration;
using ContextMenu = System.Windows.Controls.ContextMenu;
using LorviZa.Model;
using LorviZa.Utilities;
using System.Xml.Linq;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Views.Pages;

using MessageBox = System.Windows.MessageBox;
using LorviZa.Common.CommonEnum;
using Newtonsoft.Json;
using LorviZa.Common;
using LorviZa.Service;
using LorviZa.Views.Pages;
using LorviZa.Controller;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Pairing
{
    public partial class PairingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// device list in the tree
        /// </summary>
        [ObservableProperty]
        public static ObservableCollection<TreeNodeViewModel> _deviceCollection = new ObservableCollection<TreeNodeViewModel>();

        private TreeNodeViewModel TreeViewSelectItem { get; set; }

        /// <summary>
        /// The node most recently chosen in the tree. SelectedChanged sets it for any node type and
        /// nothing here clears it, so Export always acts on the last selection. The export methods
        /// take a parameter with the same name that shadows this field. Export passes this field to
        /// them, so ObjectPairing and UnPairingSim, which read the field, see the same node.
        /// </summary>
        private TreeNodeViewModel SelectedItem;

        private object lineModel1;

        private string _selectedObjId = "";
        private string _selectedNodeId = "";
        private string _contentMenuSelectedNodeId = "";
        /// <summary>
        /// parent device type
        /// </summary>
        private ObjectTypes _objectTypes;
        /// <summary>
        /// Decides which device list Loaded shows, which outputs SetProjectorTestPattern drives,
        /// which export path Export takes and which simulated list UnPairingSim searches. It has to
        /// be set before Loaded runs, because changing it afterwards does not rebuild the tree.
        /// </summary>
        public ObjectTypes ObjectTypes
        {
            set
            {
                _objectTypes = value;
            }
            get
            {
                return _objectTypes;
            }
        }

        /// <summary>
        /// OnCloseRequest raises this with empty arguments. The null-conditional call makes it a
        /// no-op when no handler is attached.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        // Command
        /// <summary>
        /// load command
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {
            // The tree comes from ObjectTypes alone, not from a command argument.
            if (ObjectTypes == ObjectTypes.Camera)
            {
                // A camera page only builds the tree, and no test pattern is sent.
                InitializeCameraData();
            }
            else if (ObjectTypes == ObjectTypes.Projector)
            {
                InitializePJData();
                // All outputs start black. Selecting a node later makes only that one white.
                SetProjectorTestPattern("Black");
            }
            else if (ObjectTypes == ObjectTypes.Fmp)
            {
                InitializeFMPData();
                // With ObjectTypes set to Fmp, SetProjectorTestPattern walks FmpOutputList and
                // sends the pattern per output index rather than per projector.
                SetProjectorTestPattern("Black");

            }
            else
            {
                // Any other type shows an empty tree.
                DeviceCollection.Clear();
            }

        }

        private string pairingID;
        /// <summary>
        /// ObjId of the simulated object the page pairs against. Each export method looks it up in
        /// MasterDataManager and does nothing when no object is found. The same id later supplies
        /// the object that ObjectPairing marks and reports.
        /// </summary>
        public string PairingID
        {
            get
            {
                return pairingID;
            }
            set
            {
                pairingID = value;
            }
        }

        /// <summary>
        /// The command executed when the TreeView list selection box changes
        /// </summary>
        [RelayCommand]
        public void SelectedChanged(object obj)
        {
            // A direct cast, so the command parameter must be a
            // RoutedPropertyChangedEventArgs<object> or an InvalidCastException is thrown. A null
            // parameter stays null here, and the method then does nothing.
            RoutedPropertyChangedEventArgs<object> args = (RoutedPropertyChangedEventArgs<object>)obj;
            if (args != null)
            {
                // NewValue is null when the selection is cleared. That leaves SelectedItem and the
                // test patterns as they were. Any non-null value must be a TreeNodeViewModel.
                TreeNodeViewModel selectedItem = (TreeNodeViewModel)(args.NewValue);
                if (selectedItem != null)
                {
                    // Stored before the type checks, so a camera node also becomes the export
                    // target even though no device command is sent for it.
                    SelectedItem = selectedItem;
                    if (selectedItem.DeviceType == ObjectTypes.Projector)
                    {
                        // Sends white to this projector and black to every other onsite projector.
                        // It blocks inside a progress dialog until all of them are done.
                        SelectProjector(selectedItem.ObjectID);
                    }
                    else if (selectedItem.DeviceType == ObjectTypes.Camera)
                    {

                    }
                    else if (selectedItem.DeviceType == ObjectTypes.Fmp)
                    {
                        // SelectFmpOutput compares this id with the ids in FmpOutputList to pick
                        // the output that goes white.
                        SelectFmpOutput(selectedItem.ObjectID);
                    }

                }
            }
        }

        /// <summary>
        /// Update FMP health status
        /// </summary>
        private bool DoUpdateFmpConnectStatus(string objId, bool IsCheck)
        {
            // An empty id is reported as not connected. Object2DeviceInfo then leaves the output
            // out, and FMPOutPutExport shows a connection error.
            if (string.IsNullOrEmpty(objId))
            {
                return false;
            }

            // A status of 0 means connected. If the output index is invalid, this stays 0 and the
            // method reports connected.
            uint ConnectStatus = 0;
            int outputIndex = 0;
            FmpController controller = new FmpController();
            // The controller and the output index are both resolved from the output id. The index
            // addresses this output inside the controller's OutputStatusList.
            controller = GetFmpControllerByOutput(objId);
            outputIndex = GetFmpOutputIndex(objId);

            // A negative index skips the device query entirely.
            if (outputIndex >= 0)
            {
                if (IsCheck)
                {
                    // With IsCheck true, as the export path passes, UpdateConnectStatus runs
                    // first. With false, as Object2DeviceInfo passes, only the value already held
                    // in OutputStatusList is read.
                    controller.UpdateConnectStatus(outputIndex);
                }
                // The index is used directly, so it must lie inside OutputStatusList, and an index
                // past the end throws.
                ConnectStatus = controller.OutputStatusList[outputIndex].ConnectStatus;
            }
            // Any non-zero status counts as not connected, whatever its value.
            if (ConnectStatus == 0)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        ///Update Camera health status
        /// </summary>
        private bool DoUpdateCameraConnectStatus(string objId, bool IsCheck)
        {
            // Same contract as the FMP version: an empty id means not connected.
            if (string.IsNullOrEmpty(objId))
            {
                return false;
            }
            CameraObject cameraObject = (CameraObject)MasterDataManager.Default.GetObject(objId);
            CameraController controller = (CameraController)ProjectManager.GetInstance().GetController(ControllerType.CameraController, objId);
            // IsCheck true refreshes the status from the camera first, as CameraExport requests.
            // False reads the status the controller already holds, as Object2DeviceInfo requests.
            if (IsCheck)
            {
                controller.UpdateConnectStatus();
            }

            // ConnectStatus 0 is the only value treated as connected.
            if (controller.CameraStatus.ConnectStatus == 0)
            {
                return true;
            }
            return false;

        }

        ///<summary>
        ///Update PJ health status
        ///</summary>
        private bool DoUpdatePjConnectStatus(string objId, bool IsCheck)
        {
            if (string.IsNullOrEmpty(objId))

            {
                return false;
            }
            // The as cast turns a missing controller, or one of another type, into null, which the
            // check below catches.
            ProjectorController controller = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, objId)
                as ProjectorController;
            try
            {
                // Throwing and catching within the same method turns a missing controller into a
                // logged error and a false result, instead of an exception reaching the caller.
                if (controller is null)
                {
                    DebugInfo.GetLocation();
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                }
            }
            catch (System.InvalidOperationException e)
            {
                LogUtils.Error(e);
                return false;
            }

            if (IsCheck)
            {
                // Only the export path passes true here. Tree building reads the stored state.
                controller.UpdateConnectStatus();
            }

            // As for the other devices, status 0 means connected and anything else means not
            // connected.
            if (controller.PjStatus.ConnectStatus == 0)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Selection of projectors for onsite pairing
        /// </summary>

        private void SelectProjector(string SelectpjObjId)
        {
            // The whole loop runs inside the progress dialog. The work returns only after
            // Task.WaitAll below, so every projector has its pattern before the dialog closes.
            ProgressBarWindow.ShowDialog(() =>
            {
                List<Task> taskList = new List<Task>();
                // Only onsite projectors, those with Is3DObject false, receive a pattern.
                // Simulated ones are skipped.
                foreach (var item in MasterDataManager.Default.ProjectorList)

                {
                    if (item.Is3DObject == false)
                    {
                        ProjectorObject projectorObject = (ProjectorObject)MasterDataManager.Default.GetObject(item.ObjId);
                        // Declared inside the loop body, so each task's lambda captures its own
                        // controller rather than the last one in the loop.
                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, item.ObjId);
                        // Only the chosen projector shows white and all the others show black, so
                        // the operator can tell which physical unit it is.
                        if (item.ObjId.Equals(SelectpjObjId))
                        {
                            // Each projector is driven on its own thread-pool task, so the units
                            // switch concurrently instead of one after another.
                            taskList.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern("White");
                            }));
                        }
                        else
                        {
                            taskList.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern("Black");
                            }));
                        }
                    }
                }
                // Waits inside the progress dialog so that all patterns are set before the dialog
                // closes.
                Task.WaitAll(taskList.ToArray());
            });
        }

        /// <summary>
        /// FMP Output Selection of projectors for onsite pairing
        /// </summary>
        private void SelectFmpOutput(string SelectFMPOutPutId)
        {
            // Same scheme as SelectProjector but per FMP output: the chosen output goes white and
            // every other onsite output goes black.
            ProgressBarWindow.ShowDialog(() =>
            {
                List<Task> taskList = new List<Task>();
                foreach (var item in MasterDataManager.Default.FmpOutputList)
                {
                    if (item.Is3DObject == false)
                    {
                        // controller and outputIndex are locals of this iteration, so each task
                        // sends its pattern to the right controller and output index.
                        FmpController controller = GetFmpControllerByOutput(item.ObjId);
                        int outputIndex = GetFmpOutputIndex(item.ObjId);
                        if (item.ObjId.Equals(SelectFMPOutPutId))
                        {
                            taskList.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern("White", outputIndex);
                            }));
                        }
                        else
                        {
                            taskList.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern("Black", outputIndex);
                            }));
                        }
                    }
                }
                // If any SetTestPattern call throws, WaitAll rethrows after the tasks finish,
                // wrapped in an AggregateException.
                Task.WaitAll(taskList.ToArray());
            });
        }

        // Show or hide calibration image
        public void SetProjectorTestPattern(string model)
        {
            // model is passed unchanged to every device. Loaded calls this with "Black", so the
            // page starts with all onsite outputs dark.
            ProgressBarWindow.ShowDialog(() =>
            {
                List<Task> taskList = new List<Task>();
                // A camera page, or any other type, matches neither branch. taskList then stays
                // empty and WaitAll returns at once.
                if (ObjectTypes == ObjectTypes.Fmp)
                {
                    foreach (var item in MasterDataManager.Default.FmpOutputList)
                    {
                        if (item.Is3DObject == false)
                        {
                            FmpController controller = GetFmpControllerByOutput(item.ObjId);
                            int outputIndex = GetFmpOutputIndex(item.ObjId);
                            // The pattern is applied per output index on the controller that owns
                            // the output, not to the FMP as a whole.
                            taskList.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern(model, outputIndex);
                            }));
                        }
                    }
                }
                else if (ObjectTypes == ObjectTypes.Projector)
                {
                    foreach (var item in MasterDataManager.Default.ProjectorList)
                    {
                        if (item.Is3DObject == false)
                        {
                            ProjectorObject projectorObject = (ProjectorObject)MasterDataManager.Default.GetObject(item.ObjId);
                            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, item.ObjId);
                            taskList.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern(model);
                            }));
                        }
                    }
                }

                // Blocks inside the dialog until every task has completed, whichever branch filled
                // the list.
                Task.WaitAll(taskList.ToArray());
            });
        }

        /// <summary>
        /// FMP add OUTPUT information for all devices
        /// </summary>
        private void InitializeFMPData()
        {
            // Built in a local collection and assigned at the end, so DeviceCollection is replaced
            // as a whole rather than edited node by node.
            ObservableCollection<TreeNodeViewModel> RootTree = new ObservableCollection<TreeNodeViewModel>();
            // No Is3DObject filter at this level. Each FMP object becomes a parent node whose
            // children are its connected outputs that have an IP address.
            foreach (var item in MasterDataManager.Default.FmpObjectList())
            {
                // A null result means the FMP had no listable output, so it is left out of the
                // tree.
                TreeNodeViewModel tree = Object2DeviceInfo(item);
                if (tree != null)
                {
                    RootTree.Add(tree);
                }
            }
            DeviceCollection = RootTree;
        }

        /// <summary>
        /// Camera has all the equipment information so far
        /// </summary>
        private void InitializeCameraData()
        {
            // Same pattern as InitializeFMPData, but for cameras, with one leaf node per camera.
            ObservableCollection<TreeNodeViewModel> RootTree = new ObservableCollection<TreeNodeViewModel>();
            foreach (CameraObject t in MasterDataManager.Default.CameraList)
            {
                // Simulated cameras are skipped, so the tree lists onsite cameras only.
                if (t.Is3DObject == false)
                {
                    // Null for cameras whose stored status is not connected, so they cannot be
                    // picked.
                    TreeNodeViewModel tree = Object2DeviceInfo(t);
                    if (tree != null)
                    {
                        RootTree.Add(tree);
                    }
                }
            }
            DeviceCollection = RootTree;
        }
        /// <summary>
        /// PJ adds OUTPUT information to all devices
        /// </summary>
        private void InitializePJData()
        {
            // Same pattern for projectors. Each connected onsite projector becomes one leaf node.
            ObservableCollection<TreeNodeViewModel> RootTree = new ObservableCollection<TreeNodeViewModel>();
            foreach (ProjectorObject t in MasterDataManager.Default.ProjectorList)
            {
                // Simulated projectors, with Is3DObject true, never appear in this tree.
                if (t.Is3DObject == false)
                {
                    // Null when the projector's stored status is not connected, or when its
                    // controller is missing.
                    TreeNodeViewModel tree = Object2DeviceInfo(t);
                    if (tree != null)
                    {
                        RootTree.Add(tree);
                    }
                }
            }
            DeviceCollection = RootTree;
        }
        // Object data to tree node data
        private TreeNodeViewModel Object2DeviceInfo(BaseObject objectInfo)
        {
            // Starts as a node with only id and name set. An object of a type that none of the
            // branches below handles therefore comes back as this bare node, not null.
            TreeNodeViewModel tree = new TreeNodeViewModel();
            tree.ObjectID = objectInfo.ObjId;
            tree.DeviceName = objectInfo.ObjName;
            // Projector nodes keep ChildDevice null and stay leaves. FMP, output and camera nodes
            // get an empty or filled child collection.
            tree.ChildDevice = null;
            if (objectInfo is ProjectorObject)
            {
                // Unreachable devices get no node, so they cannot be picked for pairing. The
                // status comes from the last known state, with no new query.
                if (DoUpdatePjConnectStatus(objectInfo.ObjId, false))
                {
                    ProjectorObject projectorObject = objectInfo as ProjectorObject;
                    try
                    {
                        if (projectorObject is null)
                        {
                            DebugInfo.GetLocation();
                            throw new System.InvalidOperationException(DebugInfo.FormatMessage("projectorObject is null"));
                        }
                    }
                    catch (System.InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return null;
                    }
                    // The label is the object name followed by the IP address in parentheses, for
                    // example Name(address).
                    tree.DeviceName = objectInfo.ObjName + "(" + projectorObject.ProjectorInfo.IpAddress + ")";
                    tree.IpAddress = projectorObject.ProjectorInfo.IpAddress;
                    tree.DeviceType = ObjectTypes.Projector;
                    tree.ShowInfoIcon = true;
                    // The pairing flags are copied from the object, so the node shows the state at
                    // load time. ObjectPairing and ObjectUnpairing later update PairingType on the
                    // node directly.
                    tree.IsSupportPairing = projectorObject.IsSupportPairing;
                    tree.PairingIsEnabled = projectorObject.PairingIsEnabled;
                    tree.PairingType = projectorObject.PairingType;

                }
                else
                {
                    tree = null;
                }
            }
            else if (objectInfo is FmpObject)
            {
                // FMP objects become parent nodes. The FMP's own connection status is not checked,
                // only that of each of its outputs.
                FmpObject fmpObject = objectInfo as FmpObject;
                tree.DeviceType = ObjectTypes.Fmp;
                // Created before the loop so outputs can be added. An FMP whose loop adds nothing
                // is turned into null below.
                tree.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                try
                {
                    if (fmpObject is null)
                    {
                        DebugInfo.GetLocation();
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }
                }
                catch (System.InvalidOperationException e)
                {
                    LogUtils.Error(e);
                    return null;
                }
                // FmpOutputs holds output ids, which are resolved to FmpOutput objects one at a
                // time.
                for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                {
                    // A direct cast, so every id in FmpOutputs must name an FmpOutput in
                    // MasterDataManager.
                    FmpOutput tmpOutputObject = (FmpOutput)MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);
                    // An output is listed only when it is reachable and has an IP address. A
                    // device whose outputs are all filtered out is dropped.
                    if (DoUpdateFmpConnectStatus(fmpObject.FmpOutputs[i], false) && tmpOutputObject.FmpInfo.IpAddress.Length > 0)
                    {
                        // Child nodes carry the output's own id. SelectedChanged and the export
                        // path use that id to address a single output.
                        TreeNodeViewModel firstNode = new TreeNodeViewModel();
                        firstNode.ObjectID = tmpOutputObject.ObjId;
                        firstNode.DeviceName = tmpOutputObject.ObjName + "(" + tmpOutputObject.FmpInfo.IpAddress + ")";
                        firstNode.IpAddress = tmpOutputObject.FmpInfo.IpAddress;
                        firstNode.DeviceType = ObjectTypes.Fmp;
                        firstNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                        firstNode.IsSupportPairing = tmpOutputObject.IsSupportPairing;
                        firstNode.PairingIsEnabled = tmpOutputObject.PairingIsEnabled;
                        firstNode.PairingType = tmpOutputObject.PairingType;
                        tree.ChildDevice.Add(firstNode);
                    }
                }
                // Set before the emptiness check. For an FMP that gets dropped it has no effect,
                // because null is returned.
                tree.ShowInfoIcon = true;
                if (tree.ChildDevice.Count == 0)
                {
                    tree = null;
                }
            }
            else if (objectInfo is FmpOutput)
            {
                // A bare FmpOutput becomes a leaf node like the children above, except that an
                // empty IP address does not exclude it here.
                if (DoUpdateFmpConnectStatus(objectInfo.ObjId, false))
                {
                    FmpOutput tmpOutputObject = objectInfo as FmpOutput;
                    try
                    {
                        if (tmpOutputObject is null)
                        {
                            DebugInfo.GetLocation();
                            throw new System.InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                        }
                    }
                    catch (System.InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return null;
                    }
                    tree.ObjectID = tmpOutputObject.ObjId;
                    tree.DeviceName = tmpOutputObject.ObjName + "(" + tmpOutputObject.FmpInfo.IpAddress + ")";
                    tree.IpAddress = tmpOutputObject.FmpInfo.IpAddress;
                    tree.DeviceType = ObjectTypes.Fmp;
                    tree.IsSupportPairing = tmpOutputObject.IsSupportPairing;
                    tree.PairingIsEnabled = tmpOutputObject.PairingIsEnabled;
                    tree.PairingType = tmpOutputObject.PairingType;
                    tree.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                }
                else
                {
                    tree = null;
                }
            }
            else if (objectInfo is CameraObject)
            {

                // Cameras are filtered by their stored status in the same way as projectors.
                if (DoUpdateCameraConnectStatus(objectInfo.ObjId, false))
                {
                    CameraObject cameraObject = objectInfo as CameraObject;
                    try
                    {
                        if (cameraObject is null)
                        {
                            DebugInfo.GetLocation();
                            throw new System.InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                        }
                    }
                    catch (System.InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return null;
                    }
                    // Same name-and-address label as the other device types.
                    tree.DeviceName = objectInfo.ObjName + "(" + cameraObject.CameraInfo.IpAddress + ")";
                    tree.IpAddress = cameraObject.CameraInfo.IpAddress;
                    tree.DeviceType = ObjectTypes.Camera;
                    tree.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                    tree.IsSupportPairing = cameraObject.IsSupportPairing;
                    tree.PairingIsEnabled = cameraObject.PairingIsEnabled;
                    tree.PairingType = cameraObject.PairingType;
                    tree.ShowInfoIcon = true;
                }
                else
                {
                    tree = null;
                }
            }
            return tree;
        }
        // Find nodes in tree
        private TreeNodeViewModel FindObjectInTree(IList<TreeNodeViewModel> devices, string objectId, ref TreeNodeViewModel parentNode)
        {
            // Depth-first search that returns the first node whose ObjectID equals objectId, or
            // null. parentNode must be null on entry, and a match at the root level leaves it
            // null.
            TreeNodeViewModel returnObj = null;
            foreach (var item in devices)
            {
                // Null entries are skipped rather than stopping the search.
                if (item != null)
                {
                    // String equality on the id. A matching node is returned without looking at
                    // its children.
                    if (item.ObjectID == objectId)
                    {
                        returnObj = item;
                    }
                    else
                    {
                        // Leaves, whether ChildDevice is null or empty, are not descended into.
                        if (item.ChildDevice != null && item.ChildDevice.Count > 0)
                        {
                            var childList = item.ChildDevice;
                            // parentNode is set only by the innermost level that found the match,
                            // so it ends up as the direct parent and not the root.
                            returnObj = FindObjectInTree(childList, objectId, ref parentNode);
                            if (returnObj != null && parentNode == null)
                            {
                                parentNode = item;
                            }
                        }
                    }
                }
                // Stops at the first hit, so with duplicate ids the earliest node in tree order
                // wins.
                if (returnObj != null)
                {
                    break;
                }
            }
            return returnObj;
        }

        #region Exported Method
        /// <summary>
        /// Onsite pairing prompt report and export button is triggered for feedback
        /// </summary>
        public void Export()
        {
            // Without a selection Export does nothing and shows no message.
            if (SelectedItem != null)
            {
                // The path follows the page type in ObjectTypes, not the node's DeviceType. On the
                // FMP page the node must also carry DeviceType Fmp.
                if (ObjectTypes == ObjectTypes.Camera)
                {
                    CameraExport(SelectedItem);
                }
                else if (ObjectTypes == ObjectTypes.Projector)
                {
                    ProjectorExport(SelectedItem);
                }
                else if (ObjectTypes == ObjectTypes.Fmp)
                {
                    if (SelectedItem.DeviceType == ObjectTypes.Fmp)
                    {
                        FMPOutPutExport(SelectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name. Export passes that field, so both
        /// refer to the same node.
        /// </summary>
        private void CameraExport(TreeNodeViewModel SelectedItem)
        {
            bool StatusResult = false;
            // simItem is the simulated camera. A null lookup ends the export without any message.
            CameraObject simItem = (CameraObject)MasterDataManager.Default.GetObject(PairingID);
            if (simItem != null)
            {
                // onsiteObject is the device picked in the tree, cast directly to CameraObject.
                CameraObject onsiteObject = (CameraObject)MasterDataManager.Default.GetObject(SelectedItem.ObjectID);
                // A device that is already paired, with any partner, asks for confirmation before
                // it is paired again.
                if (onsiteObject.PairingType == PairingTypes.Paired)
                {
                    bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("S_Pairing_Overwrite"), LanguageUtils.GetLanguageText("S_Pairing_Already"),
                         LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_Cancel"));
                    // Only an explicit cancel stops the pairing. A null result from the dialog
                    // continues.
                    if (result == false)
                    {
                        return;
                    }
                }

                #region Check the health status of the device and whether the model type of the device has been selected
                // Preset to true and then overwritten by the lambda, which runs inside the
                // progress dialog.
                StatusResult = true;
                // The device is queried again here, not read from cache, because it must be
                // reachable right now.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    StatusResult = DoUpdateCameraConnectStatus(SelectedItem.ObjectID, true);
                });
                if (!StatusResult)
                {
                    //Prompt failed to communicate with the camera
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ConnectionErrorCode);
                    return;
                }

                // modelResult true means a mismatch. Different device types always mismatch. Equal
                // types are compared further only for AWS60, and any other equal type passes.
                bool modelResult = false;
                if (simItem.CameraInfo.DeviceType != onsiteObject.CameraInfo.DeviceType)
                {
                    modelResult = true;
                }
                else
                {
                    if (simItem.CameraInfo.DeviceType == CameraTypes.AWS60)
                    {
                        string model = onsiteObject.CameraInfo.ModelName;
                        // Only the last space-separated word of the onsite model name is compared.
                        // For example, "Cam AWS60" is compared as "AWS60".
                        int startId = model.LastIndexOf(' ');
                        if (!(startId == -1 ? model : model.Substring(startId + 1)).Equals(simItem.CameraInfo.ModelName))
                        {
                            modelResult = true;
                        }
                    }
                }
                if (modelResult)
                {
                    //Prompt model mismatch
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_Pair_ModelmissErrorCode);
                    return;
                }

                #endregion
                // Looked up by PairingID, so this is the simulated camera again, the same object
                // as simItem. ObjectUnpairing and ObjectPairing both work from the simulated side.
                BaseObject onsiteObj = MasterDataManager.Default.GetObject(PairingID);
                // An existing pairing on the simulated object is undone before the new one is
                // made, so the old onsite device goes back to unpaired.
                if (!string.IsNullOrEmpty(simItem.PairingID))
                {
                    //First cancel onsite pairing objects
                    ObjectUnpairing(onsiteObj);
                }
                // Marks both sides paired and broadcasts the new relationship. For cameras no
                // adjustment data is copied.
                ObjectPairing(onsiteObj);
            }
        }

        /// <summary>
        /// Same sequence as CameraExport, for projectors: confirm an overwrite, refresh the link,
        /// compare model ids, clear the old pairing, then pair.
        /// </summary>
        private void ProjectorExport(TreeNodeViewModel SelectedItem)
        {
            bool StatusResult = false;
            ProjectorObject simItem = (ProjectorObject)MasterDataManager.Default.GetObject(PairingID);
            if (simItem != null)
            {
                // The selected node's object is cast directly to ProjectorObject.
                ProjectorObject onsiteObject = (ProjectorObject)MasterDataManager.Default.GetObject(SelectedItem.ObjectID);
                if (onsiteObject.PairingType == PairingTypes.Paired)
                {
                    bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("S_Pairing_Overwrite"), LanguageUtils.GetLanguageText("S_Pairing_Already"),
                         LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_Cancel"));
                    if (result == false)
                    {
                        return;
                    }
                }

                #region Check the health status of the device and whether the model type of the device has been selected

                StatusResult = true;
                // The health check is a live query with IsCheck true, run inside a progress
                // dialog.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    StatusResult = DoUpdatePjConnectStatus(SelectedItem.ObjectID, true);
                });
                if (!StatusResult)
                {
                    //Prompt failed to communicate and connect to the projector
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode);
                    return;
                }

                // The model must match on all three ids, and any difference blocks pairing.
                if (simItem.ProjectorInfo.MajorId != onsiteObject.ProjectorInfo.MajorId ||
                    simItem.ProjectorInfo.MinorId != onsiteObject.ProjectorInfo.MinorId ||
                    simItem.ProjectorInfo.ExtId != onsiteObject.ProjectorInfo.ExtId)
                {
                    //Prompt model mismatch
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_Pair_ModelmissErrorCode);
                    return;
                }

                #endregion
                // Again the simulated projector, looked up by PairingID.
                BaseObject onsiteObj = MasterDataManager.Default.GetObject(PairingID);
                if (!string.IsNullOrEmpty(simItem.PairingID))
                {
                    //First cancel onsite pairing objects
                    ObjectUnpairing(onsiteObj);
                }
                // For projectors, ObjectPairing also sends geometry, masking and edge blending to
                // the onsite unit.
                ObjectPairing(onsiteObj);
            }
        }

        /// <summary>
        /// FMP output version. Besides the link check, it compares the model name and the
        /// resolution before pairing.
        /// </summary>
        private void FMPOutPutExport(TreeNodeViewModel SelectedItem)
        {
            bool StatusResult = false;
            FmpOutput simItem = (FmpOutput)MasterDataManager.Default.GetObject(PairingID);
            if (simItem != null)
            {
                // The selected node's object is cast directly to FmpOutput.
                FmpOutput onsiteObject = (FmpOutput)MasterDataManager.Default.GetObject(SelectedItem.ObjectID);
                if (onsiteObject.PairingType == PairingTypes.Paired)
                {
                    bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("S_Pairing_Overwrite"), LanguageUtils.GetLanguageText("S_Pairing_Already"),
                         LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_Cancel"));
                    if (result == false)
                    {
                        return;
                    }
                }

                #region Check the health status of the device and whether the model type of the device has been selected

                StatusResult = true;
                // Live query of the output's status, with IsCheck true, inside a progress dialog.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    StatusResult = DoUpdateFmpConnectStatus(SelectedItem.ObjectID, true);
                });
                if (!StatusResult)
                {
                    //Prompt timeout did not connect to FMP
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_ConnectionTOErrorCode);
                    return;
                }

                // An empty simulated model name skips the model check, but the resolution must
                // still match exactly.
                if (!string.IsNullOrEmpty(simItem.FmpInfo.ModelName) && !simItem.FmpInfo.ModelName.Equals(onsiteObject.FmpInfo.ModelName))
                {
                    //Prompt model mismatch
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_Pair_ModelmissErrorCode);
                    return;
                }

                // Both width and height must match. A difference reports the same model-mismatch
                // error code as a model name difference.
                if (simItem.FmpInfo.ResolutionInfo.Width != onsiteObject.FmpInfo.ResolutionInfo.Width || simItem.FmpInfo.ResolutionInfo.Height != onsiteObject.FmpInfo.ResolutionInfo.Height)
                {
                    //Prompt resolution mismatch
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_Pair_ModelmissErrorCode);
                    return;
                }

                #endregion
                // The simulated output, looked up again by PairingID.
                BaseObject onsiteObj = MasterDataManager.Default.GetObject(PairingID);
                if (!string.IsNullOrEmpty(simItem.PairingID))
                {
                    //First cancel onsite pairing objects
                    ObjectUnpairing(onsiteObj);
                }
                // ObjectPairing copies warp, edge blending and blanking data to the onsite output
                // through FmpOutputPairing.
                ObjectPairing(onsiteObj);
            }
        }

        /// <summary>
        /// obj is the simulated object, and its PairingID names its current onsite partner. That
        /// partner, found among onsite objects, is set to NotPaired. The simulated object loses
        /// both its pairing type and its id, and the partner's tree node is updated so the page
        /// shows the change.
        /// </summary>
        private void ObjectUnpairing(BaseObject obj)
        {
            TreeNodeViewModel parentNode = null;

            if (obj is CameraObject camera)
            {
                // Searched among onsite objects only. If no partner is found, the simulated side
                // is still cleared below.
                var pairingtarget = MasterDataManager.Default.CameraList.FirstOrDefault(item => !item.Is3DObject && item.ObjId.Equals(camera.PairingID));
                if (pairingtarget != null)
                {
                    pairingtarget.PairingType = PairingTypes.NotPaired;
                }

                // The simulated side is cleared whether or not the partner was found.
                camera.PairingType = PairingTypes.NotPaired;
                camera.PairingID = string.Empty;

                if (pairingtarget != null)
                {
                    // The node may be absent, for example when the partner was left out of the
                    // tree as unreachable. Then only the model objects change.
                    TreeNodeViewModel targetnode = FindObjectInTree(DeviceCollection, pairingtarget.ObjId, ref parentNode);
                    if (targetnode != null)
                    {
                        targetnode.PairingType = PairingTypes.NotPaired;
                    }
                }
            }
            // Same steps for projectors.
            if (obj is ProjectorObject projector)
            {
                var pairingtarget = MasterDataManager.Default.ProjectorList.FirstOrDefault(item => !item.Is3DObject && item.ObjId.Equals(projector.PairingID));
                if (pairingtarget != null)
                {
                    pairingtarget.PairingType = PairingTypes.NotPaired;
                }

                projector.PairingType = PairingTypes.NotPaired;
                projector.PairingID = string.Empty;

                if (pairingtarget != null)
                {
                    TreeNodeViewModel targetnode = FindObjectInTree(DeviceCollection, pairingtarget.ObjId, ref parentNode);
                    if (targetnode != null)
                    {
                        targetnode.PairingType = PairingTypes.NotPaired;
                    }
                }
            }
            // Same steps for FMP outputs.
            if (obj is FmpOutput fmp)
            {
                var pairingtarget = MasterDataManager.Default.FmpOutputList.FirstOrDefault(item => !item.Is3DObject && item.ObjId.Equals(fmp.PairingID));
                if (pairingtarget != null)
                {
                    pairingtarget.PairingType = PairingTypes.NotPaired;
                }

                fmp.PairingType = PairingTypes.NotPaired;
                fmp.PairingID = string.Empty;

                if (pairingtarget != null)
                {
                    TreeNodeViewModel targetnode = FindObjectInTree(DeviceCollection, pairingtarget.ObjId, ref parentNode);
                    if (targetnode != null)
                    {
                        targetnode.PairingType = PairingTypes.NotPaired;
                    }
                }
            }
        }

        /// <summary>
        /// obj is the simulated object and SelectedItem is the onsite node. The simulated side
        /// stores the onsite id in PairingID, and both sides get PairingType Paired. The onsite
        /// object keeps no id pointing back.
        /// </summary>
        private void ObjectPairing(BaseObject obj)
        {
            // Clears any other simulated object that was paired to the chosen onsite device, so
            // each onsite device keeps at most one partner.
            UnPairingSim();

            // Cameras are only marked, and no data is sent to the camera.
            if (obj is CameraObject camera)
            {
                camera.PairingType = PairingTypes.Paired;
                camera.PairingID = SelectedItem.ObjectID;

                // The onsite object is read again from MasterDataManager through the node id and
                // cast directly.
                CameraObject Pairingobj = (CameraObject)MasterDataManager.Default.GetObject(SelectedItem.ObjectID);
                Pairingobj.PairingType = PairingTypes.Paired;

                SelectedItem.PairingType = PairingTypes.Paired;
            }
            if (obj is ProjectorObject projector)
            {
                projector.PairingType = PairingTypes.Paired;
                projector.PairingID = SelectedItem.ObjectID;

                // The onsite projector record, which receives the cloned adjustment data in the
                // three steps below.
                ProjectorObject Pairingobj = (ProjectorObject)MasterDataManager.Default.GetObject(SelectedItem.ObjectID);
                Pairingobj.PairingType = PairingTypes.Paired;

                // The three steps run in one progress dialog in this order: geometry, then
                // masking, then edge blending.
                ProgressBarWindow.ShowDialog(() =>
                {
                    ProjectorPairingGeo(projector, Pairingobj);
                    ProjectorPairingMasking(projector, Pairingobj);
                    ProjectorEdgeBlendingOutPutPairing(projector, Pairingobj);
                });

                // The node is updated only after the dialog returns, once the data has been sent.
                SelectedItem.PairingType = PairingTypes.Paired;
            }
            if (obj is FmpOutput fmp)
            {
                fmp.PairingType = PairingTypes.Paired;
                fmp.PairingID = SelectedItem.ObjectID;

                FmpOutput Pairingobj = (FmpOutput)MasterDataManager.Default.GetObject(SelectedItem.ObjectID);
                Pairingobj.PairingType = PairingTypes.Paired;

                // FmpOutputPairing opens its own progress dialog for the copy, whereas the
                // projector branch wraps its three calls here.
                FmpOutputPairing(fmp, Pairingobj);

                SelectedItem.PairingType = PairingTypes.Paired;
            }
            // Sent for every type after the pairing is recorded, so listeners see the final state.
            List<object> sendList = new List<object>();
            // A message tag of "1" means paired and "0" means unpaired, followed by the simulated
            // object id.
            sendList.Add("1");
            sendList.Add(obj.ObjId);
            // Delivered to recipients registered for List<object> with the PairingRelationshipSim
            // token.
            WeakReferenceMessenger.Default.Send<List<object>, string>(sendList, MessageToken.PairingRelationshipSim);
        }

        /// <summary>
        /// Cancel the pairing relationship between the previous SIM device and the onsite device
        /// </summary>
        private void UnPairingSim()
        {
            // Searches the simulated list that matches the page type for an object whose PairingID
            // is the selected onsite id.
            if (ObjectTypes == ObjectTypes.Camera)
            {
                // Only simulated objects, those with Is3DObject true, are searched. The onsite
                // side is updated by the caller.
                var pairingtarget = MasterDataManager.Default.CameraList.FirstOrDefault(item => item.Is3DObject && !string.IsNullOrEmpty(item.PairingID) && item.PairingID.Equals(SelectedItem.ObjectID));
                // FirstOrDefault clears at most one simulated object per call.
                if (pairingtarget != null)
                {
                    // The earlier simulated partner is cleared, and a "0" message names it so that
                    // listeners drop its paired state.
                    pairingtarget.PairingType = PairingTypes.NotPaired;
                    pairingtarget.PairingID = string.Empty;
                    List<object> sendList = new List<object>();
                    sendList.Add("0");
                    sendList.Add(pairingtarget.ObjId);
                    WeakReferenceMessenger.Default.Send<List<object>, string>(sendList, MessageToken.PairingRelationshipSim);
                }
            }
            else if (ObjectTypes == ObjectTypes.Projector)
            {
                // Same search in the projector list.
                var pairingtarget = MasterDataManager.Default.ProjectorList.FirstOrDefault(item => item.Is3DObject && !string.IsNullOrEmpty(item.PairingID) && item.PairingID.Equals(SelectedItem.ObjectID));
                if (pairingtarget != null)
                {
                    pairingtarget.PairingType = PairingTypes.NotPaired;
                    pairingtarget.PairingID = string.Empty;
                    List<object> sendList = new List<object>();
                    sendList.Add("0");
                    sendList.Add(pairingtarget.ObjId);
                    WeakReferenceMessenger.Default.Send<List<object>, string>(sendList, MessageToken.PairingRelationshipSim);
                }
            }
            else if (ObjectTypes == ObjectTypes.Fmp)
            {
                // Same search in the FMP output list.
                var pairingtarget = MasterDataManager.Default.FmpOutputList.FirstOrDefault(item => item.Is3DObject && !string.IsNullOrEmpty(item.PairingID) && item.PairingID.Equals(SelectedItem.ObjectID));
                if (pairingtarget != null)
                {
                    pairingtarget.PairingType = PairingTypes.NotPaired;
                    pairingtarget.PairingID = string.Empty;
                    List<object> sendList = new List<object>();
                    sendList.Add("0");
                    sendList.Add(pairingtarget.ObjId);
                    WeakReferenceMessenger.Default.Send<List<object>, string>(sendList, MessageToken.PairingRelationshipSim);
                }
            }
        }

        /// <summary>
        /// FMP data pairing
        /// </summary>
        private void FmpOutputPairing(FmpOutput motoObj, FmpOutput sakiObj)
        {
            // Codes: 0 when the object has no entry for a section, 1 when its first entry is
            // enabled, 2 when it is disabled. motoStatus describes motoObj, the object from
            // PairingID. sakiStatus describes sakiObj, the selected onsite output. Both are reset
            // before each of the three sections.
            int motoStatus = 0;
            int sakiStatus = 0;
            // All three sections run inside one progress dialog, in the order warp, edge blending,
            // blanking.
            ProgressBarWindow.ShowDialog(() =>
            {
                // Commands and uploads go to the onsite output, addressed by its FMP controller
                // and output index.
                FmpController onSitefmpController = GetFmpControllerByOutput(sakiObj.ObjId);
                int outputIndex = GetFmpOutputIndex(sakiObj.ObjId);
                #region WARP matching method
                //motoWarpData refers to SIM data
                IIAPjCmdValueSet pjCmdValueSet = new IIAPjCmdValueSet();
                //Get SIM object space address
                string motoBasePath = ProjectManager.GetInstance().GetObjectSpace(motoObj);
                //Get onsite device space address
                string sakiBasePath = ProjectManager.GetInstance().GetObjectSpace(sakiObj);

                // Status 1 means geometry is enabled on the simulated output, 2 means it exists
                // but is disabled, and 0 means there is no data. Only status 1 is copied across.
                if (motoObj.FmpAdjustInfoList.Count != 0 && motoObj.FmpAdjustInfoList[0].WarpHistoryList[0] != null && motoObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count > 0)
                {
                    // Only the first adjust info entry and its history slot 0 are read. The slot
                    // list must have an element 0 even when that element is null.
                    if (((WarpAdjustData)motoObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable == 1)
                    {
                        motoStatus = 1;
                    }
                    else
                    {
                        motoStatus = 2;
                    }
                }

                // The onsite structure is filled out only as far as needed so that index [0][0]
                // exists before the clone below overwrites it.
                if (sakiObj.FmpAdjustInfoList.Count > 0)
                {
                    // Onsite slot 0 exists. Its state is read, or an empty warp entry is added
                    // when the simulated side is enabled and the slot holds none.
                    if (sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0] != null)
                    {
                        if (sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count > 0)
                        {
                            if (((WarpAdjustData)sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable == 1)
                            {
                                sakiStatus = 1;
                            }
                            else
                            {
                                sakiStatus = 2;
                            }
                        }
                        else
                        {
                            // Only a placeholder. The clone assigned below replaces element 0.
                            if (motoStatus == 1)
                            {
                                AdjustData motoAdjestData = new WarpAdjustData();
                                motoAdjestData.AdjustDataType = AdjustDataTypes.WarpData;
                                sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Add(motoAdjestData);
                            }
                        }
                    }
                    else
                    {
                        if (motoStatus == 1)
                        {
                            // The null slot is replaced with a new history before the placeholder
                            // is added.
                            sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0] = new AdjustHistory();

                            AdjustData motoAdjestData = new WarpAdjustData();
                            motoAdjestData.AdjustDataType = AdjustDataTypes.WarpData;
                            sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Add(motoAdjestData);
                        }
                    }
                }
                else
                {
                    // The onsite output has no adjust info at all. A new FmpAdjustInformation is
                    // added, whose WarpHistoryList must already hold an element 0 to assign.
                    if (motoStatus == 1)
                    {
                        AdjustData motoAdjestData = new WarpAdjustData();
                        motoAdjestData.AdjustDataType = AdjustDataTypes.WarpData;
                        FmpAdjustInformation fmpAdjust = new FmpAdjustInformation();
                        fmpAdjust.WarpHistoryList[0] = new AdjustHistory();
                        fmpAdjust.WarpHistoryList[0].AdjustDataList.Add(motoAdjestData);
                        sakiObj.FmpAdjustInfoList.Add(fmpAdjust);
                    }
                }
                pjCmdValueSet = new IIAPjCmdValueSet();
                // Only an enabled simulated warp is copied. A disabled or missing warp turns
                // geometry off on the output.
                if (motoStatus == 1)
                {
                    WarpAdjustData motoWarpData = (WarpAdjustData)motoObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0];
                    // A deep clone, so the onsite output does not share the adjustment object with
                    // the simulated one.
                    sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0] = motoWarpData.DeepClone();
                    WarpAdjustData sakiWarpData = (WarpAdjustData)sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0];
                    // Geometry mode 2 is used when warp data is copied, and 0 turns geometry off.
                    pjCmdValueSet.valueIdx = 2;
                    // The mode is set before the old file is removed and the new one uploaded.
                    onSitefmpController.SetGeometoryMode(outputIndex, pjCmdValueSet);
                    //Clear historical Geo files first

                    try
                    {
                        // File.Copy without overwrite throws when the target exists, so the old
                        // onsite file is deleted first. Errors are swallowed.
                        if (File.Exists(sakiBasePath + "manual_Geo.obj"))
                        {
                            File.Delete(sakiBasePath + "manual_Geo.obj");
                        }
                    }
                    catch { }

                    // File names are joined with +, so both folder paths must end in a separator
                    // for these checks and copies to hit the file that Path.Combine reads. Without
                    // a geometry file on the simulated side, the mode is still set but nothing is
                    // uploaded or copied.
                    string file = motoBasePath + "manual_Geo.obj";
                    if (File.Exists(file))
                    {
                        // One Geo entry is packed with the file bytes and uploaded to the output
                        // index.
                        IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();
                        IIAFmpCgiData fmpCgiData = new IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.FmpFileType_Geo;
                        fmpCgiData.Data = File.ReadAllBytes(Path.Combine(motoBasePath, "manual_Geo.obj"));
                        fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
                        onSitefmpController.UploadData(outputIndex, fmpCgiContent);
                        //Copy Geo file to new folder
                        try
                        {
                            // The local copy follows the upload, so a failed copy leaves the
                            // device updated but the onsite folder without the file.
                            File.Copy(motoBasePath + "manual_Geo.obj", sakiBasePath + "manual_Geo.obj");
                        }
                        catch { }
                    }
                }
                else
                {
                    // A non-zero sakiStatus means an onsite entry exists, so its flag can be
                    // turned off. With no entry nothing is recorded, but the off mode is still
                    // sent.
                    if (sakiStatus != 0)
                    {
                        ((WarpAdjustData)sakiObj.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0]).IsGeoEnable = 0;
                    }
                    pjCmdValueSet.valueIdx = 0;
                    onSitefmpController.SetGeometoryMode(outputIndex, pjCmdValueSet);
                }

                #endregion

                #region Edge blending matching method

                // The counters are reset so the warp result does not carry into this section.
                motoStatus = 0;
                sakiStatus = 0;
                // EbHistory is read without a null check, so FmpAdjustInformation must provide it.
                if (motoObj.FmpAdjustInfoList.Count != 0 && motoObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count != 0)
                {
                    if (((EdgeBlendingAdjustData)motoObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.Enable == true)
                    {
                        motoStatus = 1;
                    }
                    else
                    {
                        motoStatus = 2;
                    }
                }

                // Same preparation as for warp: keep the onsite state, add a placeholder, or add a
                // whole new adjust info entry.
                if (sakiObj.FmpAdjustInfoList.Count > 0)
                {
                    if (sakiObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
                    {
                        if (((EdgeBlendingAdjustData)sakiObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.Enable == true)
                        {
                            sakiStatus = 1;
                        }
                        else
                        {
                            sakiStatus = 2;
                        }
                    }
                    else
                    {
                        if (motoStatus == 1)
                        {
                            AdjustData motoAdjestData = new EdgeBlendingAdjustData();
                            motoAdjestData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                            sakiObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(motoAdjestData);
                        }
                    }
                }
                else
                {
                    // Reached only when the warp section added no entry either, so the new entry
                    // becomes element 0.
                    if (motoStatus == 1)
                    {
                        AdjustData motoAdjestData = new EdgeBlendingAdjustData();
                        motoAdjestData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        FmpAdjustInformation fmpAdjust = new FmpAdjustInformation();
                        fmpAdjust.EbHistory.AdjustDataList.Add(motoAdjestData);
                        sakiObj.FmpAdjustInfoList.Add(fmpAdjust);
                    }
                }

                pjCmdValueSet = new IIAPjCmdValueSet();
                if (motoStatus == 1)
                {
                    EdgeBlendingAdjustData motoEBData = (EdgeBlendingAdjustData)motoObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                    // A deep clone, as for warp, so the onsite entry does not share setting
                    // objects with the simulated one.
                    sakiObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] = motoEBData.DeepClone();
                    EdgeBlendingAdjustData sakiEBData = (EdgeBlendingAdjustData)sakiObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                    // Value index 1 goes with the EDGE BLENDING command when enabling, and 0 when
                    // disabling below.
                    pjCmdValueSet.valueIdx = 1;
                    onSitefmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, pjCmdValueSet);

                    //Clear historical edge blending files first
                    try
                    {
                        // Both edge-blend images are removed first, since the copies below do not
                        // overwrite.
                        if (System.IO.File.Exists(sakiBasePath + "manual_Edgeblending.png"))
                        {
                            System.IO.File.Delete(sakiBasePath + "manual_Edgeblending.png");
                        }
                        if (System.IO.File.Exists(sakiBasePath + "ContentEdgeBlend.png"))
                        {
                            System.IO.File.Delete(sakiBasePath + "ContentEdgeBlend.png");
                        }
                    }
                    catch { }

                    #region UPLOAD
                    // Each image is copied locally whenever it exists, but uploaded only for the
                    // control mode that uses it.
                    string emfile = motoBasePath + "manual_Edgeblending.png";
                    if (File.Exists(emfile))
                    {
                        // Control mode 0 uploads the manual edge-blend image and mode 1 uploads
                        // the content image. Both files are still copied locally whichever mode is
                        // set.
                        if (sakiEBData.EbSetting.ControlMode == 0)
                        {
                            IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();
                            IIAFmpCgiData fmpCgiData = new IIAFmpCgiData();
                            fmpCgiData.DataType = FmpCgiDataTypes.EBMaskFile;
                            fmpCgiData.Data = File.ReadAllBytes(Path.Combine(motoBasePath, "manual_Edgeblending.png"));
                            fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
                            onSitefmpController.UploadData(outputIndex, fmpCgiContent);
                        }
                        try
                        {
                            // Copy errors are swallowed, and by this point the upload, if any, has
                            // already happened.
                            File.Copy(motoBasePath + "manual_Edgeblending.png", sakiBasePath + "manual_Edgeblending.png");
                        }
                        catch { }
                    }
                    // The content edge-blend image follows the same rules, uploaded only for
                    // control mode 1.
                    string cemfile = motoBasePath + "ContentEdgeBlend.png";
                    if (File.Exists(cemfile))
                    {
                        if (sakiEBData.EbSetting.ControlMode == 1)
                        {
                            IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();
                            IIAFmpCgiData fmpCgiData = new IIAFmpCgiData();
                            fmpCgiData.DataType = FmpCgiDataTypes.EBMaskFile;
                            fmpCgiData.Data = File.ReadAllBytes(Path.Combine(motoBasePath, "ContentEdgeBlend.png"));
                            fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
                            onSitefmpController.UploadData(outputIndex, fmpCgiContent);
                        }
                        try
                        {
                            File.Copy(motoBasePath + "ContentEdgeBlend.png", sakiBasePath + "ContentEdgeBlend.png");
                        }
                        catch { }
                    }
                    #endregion
                }
                else
                {
                    // Records the disabled state only when an onsite entry exists. The off command
                    // below is sent in every case.
                    if (sakiStatus != 0)
                    {
                        ((EdgeBlendingAdjustData)sakiObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.Enable = false;
                    }
                    pjCmdValueSet.valueIdx = 0;
                    onSitefmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex, pjCmdValueSet);
                }

                #endregion

                #region Blanking matching method

                // Counters reset again for the blanking section.
                motoStatus = 0;
                sakiStatus = 0;
                // Blanking reads MaskHistory and MaskSetting.Enable, with the same status codes.
                if (motoObj.FmpAdjustInfoList.Count != 0 && motoObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count != 0)
                {
                    if (((MaskAdjustData)motoObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0]).MaskSetting.Enable == true)
                    {
                        motoStatus = 1;
                    }
                    else
                    {
                        motoStatus = 2;
                    }
                }

                // Same three-way preparation of the onsite entry as in the sections above.
                if (sakiObj.FmpAdjustInfoList.Count > 0)
                {
                    if (sakiObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0)
                    {
                        if (((MaskAdjustData)sakiObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0]).MaskSetting.Enable == true)
                        {
                            sakiStatus = 1;
                        }
                        else
                        {
                            sakiStatus = 2;
                        }
                    }
                    else
                    {
                        if (motoStatus == 1)
                        {
                            AdjustData motoAdjestData = new MaskAdjustData();
                            motoAdjestData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                            sakiObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Add(motoAdjestData);
                        }
                    }
                }
                else
                {
                    if (motoStatus == 1)
                    {
                        AdjustData motoAdjestData = new MaskAdjustData();
                        motoAdjestData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                        FmpAdjustInformation fmpAdjust = new FmpAdjustInformation();
                        fmpAdjust.MaskHistory.AdjustDataList.Add(motoAdjestData);
                        sakiObj.FmpAdjustInfoList.Add(fmpAdjust);
                    }
                }

                pjCmdValueSet = new IIAPjCmdValueSet();
                if (motoStatus == 1)
                {
                    MaskAdjustData motoMaskData = (MaskAdjustData)motoObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];
                    // Deep clone of the simulated mask settings into onsite slot 0.
                    sakiObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0] = motoMaskData.DeepClone();
                    MaskAdjustData sakiMaskData = (MaskAdjustData)sakiObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];
                    pjCmdValueSet.valueIdx = 1;
                    // Blanking is switched on with the BLANKING / CUSTOM MASKING command before
                    // the mask image is uploaded.
                    onSitefmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, pjCmdValueSet);

                    //Clear historical Blanking files first
                    try
                    {
                        // Old onsite mask files are removed first so that the non-overwriting
                        // copies below can succeed.
                        if (System.IO.File.Exists(sakiBasePath + "manual_Mask.png"))
                        {
                            System.IO.File.Delete(sakiBasePath + "manual_Mask.png");
                        }
                        if (System.IO.File.Exists(sakiBasePath + "manual_Mask_old.png"))
                        {
                            System.IO.File.Delete(sakiBasePath + "manual_Mask_old.png");
                        }
                    }
                    catch { }

                    #region UPLOAD

                    // The mask image is uploaded only when it exists. The old mask is still copied
                    // by the block after this one.
                    string mafile = motoBasePath + "manual_Mask.png";
                    if (File.Exists(mafile))
                    {
                        IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();
                        IIAFmpCgiData fmpCgiData = new IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.Mask;
                        fmpCgiData.Data = File.ReadAllBytes(Path.Combine(motoBasePath, "manual_Mask.png"));
                        fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
                        onSitefmpController.UploadData(outputIndex, fmpCgiContent);
                        try
                        {
                            File.Copy(motoBasePath + "manual_Mask.png", sakiBasePath + "manual_Mask.png");
                            if (File.Exists(motoBasePath + "manual_Mask_old.png")) { File.Copy(motoBasePath + "manual_Mask_old.png", sakiBasePath + "manual_Mask_old.png"); }
                        }
                        catch { }
                    }

                    // This copies the old mask a second time after the block above, so in the
                    // onsite folder it is present even when manual_Mask.png is missing.
                    if (File.Exists(motoBasePath + "manual_Mask_old.png"))
                    {
                        try
                        {
                            File.Copy(motoBasePath + "manual_Mask_old.png", sakiBasePath + "manual_Mask_old.png");
                        }
                        catch { }
                    }

                    // Each mask layer's own image file is copied alongside it so that the cloned
                    // paths resolve in the onsite folder.
                    if (sakiMaskData.MaskList != null)
                    {
                        // The copies do not overwrite. A layer file already in the onsite folder
                        // under the same name makes File.Copy throw, which is swallowed, and the
                        // existing file stays.
                        foreach (MaskDataModel item in sakiMaskData.MaskList)
                        {
                            if (!string.IsNullOrEmpty(item.filepath))
                            {
                                try
                                {
                                    if (File.Exists(motoBasePath + item.filepath))
                                    {
                                        File.Copy(motoBasePath + item.filepath, sakiBasePath + item.filepath);
                                    }
                                }
                                catch { }
                            }
                        }
                    }


                    #endregion
                }
                else
                {
                    // Simulated blanking missing or disabled. The onsite entry, if present, is
                    // marked off.
                    if (sakiStatus != 0)
                    {
                        ((MaskAdjustData)sakiObj.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0]).MaskSetting.Enable = false;
                    }
                    pjCmdValueSet.valueIdx = 0;
                    onSitefmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, pjCmdValueSet);
                }

                #endregion
            });
        }

        /// <summary>
        /// PJ corrects based on information
        /// </summary>
        private void ProjectorPairingGeo(ProjectorObject srcObj, ProjectorObject destObj)
        {
            // Two native grid handles are used. dst only loads the simulated obj file and yields
            // its grid points. src is set up with the warp parameters and sends the result to the
            // onsite projector. Both are released at the end.
            IIAGridCalcNative iiaGridCalcNative = new IIAGridCalcNative();
            IntPtr src = iiaGridCalcNative.InitProjectorDeviceLibrary();
            IntPtr dst = iiaGridCalcNative.InitProjectorLibrary();
            // Asks listeners to store the current warp data before the onsite slot is overwritten.
            WeakReferenceMessenger.Default.Send("", MessageToken.StoreLastWarpData);
            // Looked up by id alone and cast with as, so a missing or non-projector controller
            // skips the whole transfer.
            var desPJController = ProjectManager.GetInstance().GetController(destObj.ObjId)
                as ProjectorController;
            // Without a controller or device, neither the onsite history nor the device is
            // touched.
            if (desPJController != null && desPJController.iiaPjDevice != null)
            {
                //comparison
                int saveIn = srcObj.AdjustInfo.GeoSaveInIndex;
                // The enable flag and the data are both read from history slot saveIn.
                if (srcObj.AdjustInfo.WarpHistoryList[saveIn] != null && srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList.Count > 0
                    && ((WarpAdjustData)srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList[0]).IsGeoEnable == 1)
                {
                    // Taken from the onsite projector's settings, as is every size below. The
                    // simulated object supplies only the warp data.
                    RmiaUnitSize srcWarpViewSize;
                    srcWarpViewSize.HorSize = desPJController.iiaPjDevice.RmiaPjSetting.WarpViewSize.HorSize;
                    srcWarpViewSize.VerSize = desPJController.iiaPjDevice.RmiaPjSetting.WarpViewSize.VerSize;
                    RmiaUnitSize src1WarpInnerSize;

                    // Ceiling division, which gives the number of grid steps covering the inner
                    // size. For example, an inner size of 1920 with a step of 64 gives
                    // (1920+63)/64 = 30.
                    src1WarpInnerSize.HorSize = (desPJController.iiaPjDevice.RmiaPjSetting.WarpInnerSize.HorSize + desPJController.iiaPjDevice.RmiaPjSetting.GridStepSize.HorSize - 1) / desPJController.iiaPjDevice.RmiaPjSetting.GridStepSize.HorSize;
                    // The same ceiling division for the vertical axis.
                    src1WarpInnerSize.VerSize = (desPJController.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize + desPJController.iiaPjDevice.RmiaPjSetting.GridStepSize.VerSize - 1) / desPJController.iiaPjDevice.RmiaPjSetting.GridStepSize.VerSize;

                    RmiaUnitSize src1AvtiveSize;
                    // 120 x 75 is the fixed active grid that the resampling in CalcPoint also
                    // assumes. Changing one without the other breaks the index arithmetic.
                    src1AvtiveSize.HorSize = 120;
                    src1AvtiveSize.VerSize = 75;
                    RmiaUnitSize src1dstGridNumInit;
                    // The initial and maximum grid counts are both set to the simulated GridNumH
                    // and GridNumV.
                    src1dstGridNumInit.HorSize = ((WarpAdjustData)srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList[0]).GridNumH;
                    src1dstGridNumInit.VerSize = ((WarpAdjustData)srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList[0]).GridNumV;
                    RmiaUnitSize src1dstGridNumMax;
                    src1dstGridNumMax.HorSize = ((WarpAdjustData)srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList[0]).GridNumH;
                    src1dstGridNumMax.VerSize = ((WarpAdjustData)srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList[0]).GridNumV;
                    RmiaUnitSize dst1GridNumBase;
                    // The base is the inner size in raw units, while src1WarpInnerSize holds step
                    // counts.
                    dst1GridNumBase.HorSize = desPJController.iiaPjDevice.RmiaPjSetting.WarpInnerSize.HorSize;
                    dst1GridNumBase.VerSize = desPJController.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize;
                    // The horizontal movable range is passed for both axes.
                    double unitSize = desPJController.iiaPjDevice.RmiaPjSetting.WarpMovableRange.HorSize;
                    // src gets the fixed 120 x 75 active size. dst gets the view size as its
                    // active size instead. Geometry adjustment is enabled after each SetParam.
                    iiaGridCalcNative.GridManager_SetParam(src, ref src1WarpInnerSize, ref dst1GridNumBase, ref src1AvtiveSize, ref src1dstGridNumMax, ref src1dstGridNumInit, unitSize, unitSize, true);
                    iiaGridCalcNative.GridManager_SetGeoAdjEnable(src, true);
                    iiaGridCalcNative.GridManager_SetParam(dst, ref src1WarpInnerSize, ref dst1GridNumBase, ref srcWarpViewSize, ref src1dstGridNumMax, ref src1dstGridNumInit, unitSize, unitSize, true);
                    iiaGridCalcNative.GridManager_SetGeoAdjEnable(dst, true);
                    //Start Import
                    for (int i = 0; i < 3; i++)
                    {
                        // Slot saveIn is skipped because it is replaced with the simulated data
                        // below.
                        if (i == saveIn)
                        {
                            continue;
                        }
                        // The other onsite slots that hold data are flagged as enabled.
                        if (destObj.AdjustInfo.WarpHistoryList[i] != null && destObj.AdjustInfo.WarpHistoryList[i].AdjustDataList.Count > 0)
                        {
                            ((WarpAdjustData)destObj.AdjustInfo.WarpHistoryList[i].AdjustDataList[0]).IsGeoEnable = 1;
                        }
                    }
                    // The destination slot is replaced with a deep clone so that later edits on
                    // the simulated object do not change the onsite one.
                    destObj.AdjustInfo.WarpHistoryList[saveIn] = new AdjustHistory();
                    WarpAdjustData srcWarpData = ((WarpAdjustData)srcObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList[0]).DeepClone();
                    srcWarpData.OptionAspectIndex = srcWarpData.OptionAspectIndex;
                    // The restore fields are set to the clone's current aspect values.
                    srcWarpData.OptionAspectIndexForRestore = srcWarpData.OptionAspectIndex;
                    srcWarpData.OptionAspectRatioCheckForRestore = srcWarpData.OptionAspectRatioCheck;
                    // The clone is added as the only entry of the fresh history.
                    destObj.AdjustInfo.WarpHistoryList[saveIn].AdjustDataList.Add(srcWarpData);
                    // src is told which slot it writes and is put into geometry adjustment mode
                    // before any grid data is set.
                    iiaGridCalcNative.GridManager_SetGeoAdjProjectorSaveIn(src, (uint)saveIn);
                    iiaGridCalcNative.GridManager_SetGeoAdjMode(src, true);
                    // The buffer length is 120*17*6 = 12240 points. The 120 x 75 grid needs 121*76
                    // = 9196 points, so it fits.
                    RmiaPosition2D[] basicData = new RmiaPosition2D[120 * 17 * 6];
                    // A per-slot file name. For example, saveIn 1 reads manual_Geo_1.obj from the
                    // simulated object's folder.
                    string fileName = string.Format("manual_Geo_{0}.obj", saveIn);
                    string file = ProjectManager.GetInstance().GetObjectSpace(srcObj) + fileName;

                    //Start reading from the obj file
                    if (File.Exists(file))
                    {
                        // dst parses the file and fills basicData with its grid points. Without
                        // the file, no grid data is given to src.
                        iiaGridCalcNative.GridManager_GetGeoObjDataFromFile(dst, 0, file);
                        iiaGridCalcNative.GridManager_GetGeometryGridData(dst, basicData);//Obtain basic information 
                        // A 120 x 75 grid is passed through unchanged. Any other grid size is
                        // resampled onto (H+1) x (V+1) points. For example, H=16 and V=9 give
                        // 17*10 = 170 points.
                        if (src1dstGridNumInit.HorSize != 120 || src1dstGridNumInit.VerSize != 75)
                        {
                            // The point count is one more than the cell count on each axis,
                            // because the grid stores the cell corners.
                            var tmpCount = (uint)((src1dstGridNumInit.HorSize + 1) * (src1dstGridNumInit.VerSize + 1));
                            // Filled row by row, so the point for column h and row v lands at
                            // index v*(H+1)+h.
                            RmiaPosition2D[] NewBasicData = new RmiaPosition2D[tmpCount];
                            int pt = 0;
                            for (int vIndex = 0; vIndex < src1dstGridNumInit.VerSize + 1; vIndex++)
                            {
                                for (int hIndex = 0; hIndex < src1dstGridNumInit.HorSize + 1; hIndex++)
                                {
                                    // The fractions run from 0 to 1 inclusive. For H=16, hIndex 8
                                    // gives 0.5 and hIndex 16 gives 1.0, the right edge.
                                    CalcPoint(basicData, 120,
                                        75, (double)hIndex / src1dstGridNumInit.HorSize, (double)vIndex / src1dstGridNumInit.VerSize,
                                        ref NewBasicData[pt++]);
                                }
                            }
                            // Only tmpCount points are passed, matching the resampled array.
                            iiaGridCalcNative.GridManager_SetGeometryGridData(src, 0, NewBasicData, tmpCount);
                        }
                        else
                        {

                            uint len = 17 * 120 * 6;
                            iiaGridCalcNative.GridManager_SetGeometryGridData(src, 0, basicData, len);
                        }
                    }

                    //Matching model parameters
                    if (!srcWarpData.IsKyeStone)
                    {
                        // Four-corner mode. Corners, pincushion, linearity and rotation all come
                        // from the simulated warp data.
                        iiaGridCalcNative.GridManager_SetKeyStoneMode(src, false);
                        var rotationAuto = srcWarpData.FourCornerRotationAuto;

                        // Corner offsets are divided by the step counts of the inner size. UL adds
                        // nothing, UR adds 1 horizontally, BL adds 1 vertically and BR adds both.
                        // For example, UR_H 15 with 30 steps gives 1.5.
                        RmiaPosition2D upperLeft = new RmiaPosition2D(
                            (double)srcWarpData.FourCornerUL_H / src1WarpInnerSize.HorSize,
                            (double)srcWarpData.FourCornerUL_V / src1WarpInnerSize.VerSize);
                        RmiaPosition2D upperRight = new RmiaPosition2D(
                            1 + (double)srcWarpData.FourCornerUR_H / src1WarpInnerSize.HorSize,
                            (double)srcWarpData.FourCornerUR_V / src1WarpInnerSize.VerSize);
                        RmiaPosition2D lowerLeft = new RmiaPosition2D(
                            (double)srcWarpData.FourCornerBL_H / src1WarpInnerSize.HorSize,
                            1 + (double)srcWarpData.FourCornerBL_V / src1WarpInnerSize.VerSize);
                        RmiaPosition2D lowerRight = new RmiaPosition2D(
                            1 + (double)srcWarpData.FourCornerBR_H / src1WarpInnerSize.HorSize,
                            1 + (double)srcWarpData.FourCornerBR_V / src1WarpInnerSize.VerSize);

                        // Pincushion values are divided by 100, so 25 becomes 0.25. The corners
                        // are passed in the order upper left, upper right, lower right, lower
                        // left.
                        iiaGridCalcNative.GridManager_SetPinCushion(src, ref upperLeft, ref upperRight,
                            ref lowerRight, ref lowerLeft,
                            srcWarpData.PincushionL / 100.0,
                            srcWarpData.PincushionU / 100.0,
                            srcWarpData.PincushionR / 100.0,
                            srcWarpData.PincushionD / 100.0,
                            rotationAuto);

                        // Linearity is scaled so that 127 maps to 90, -127 to -90 and 0 to 0.
                        var pcv = ((double)srcWarpData.LinearityV / 127) * 90;
                        var pch = ((double)srcWarpData.LinearityH / 127) * 90;
                        iiaGridCalcNative.GridManager_SetLinearity(src, pcv, pch);
                        // Rotation uses the same automatic-rotation flag as the pincushion call.
                        iiaGridCalcNative.GridManager_Set4CornerRotation(src, srcWarpData.FourCornerRotation, rotationAuto);
                    }
                    else
                    {
                        //keystone
                        iiaGridCalcNative.GridManager_SetKeyStoneMode(src, true);
                        // Keystone mode sends the rotations, distance and shifts as stored. The
                        // argument after the shifts is fixed at 0.
                        var rotationAuto = srcWarpData.KeyStoneRotationAuto;
                        iiaGridCalcNative.GridManager_SetKeyStone(src, srcWarpData.KeyStoneRotationX,
                            srcWarpData.KeyStoneRotationY, srcWarpData.KeyStoneRotation,
                            srcWarpData.KeyStoneDistance, srcWarpData.KeyStoneShiftX,
                            srcWarpData.KeyStoneShiftY, 0, rotationAuto);
                    }

                    //Send GRID NUMBER and STORE TIME information
                    DateTime utc = DateTime.UtcNow;
                    // The projector's save-in slots are addressed as 1-based (PC1..PC3), while
                    // saveIn is 0-based.
                    var storeTime = string.Format("STORE TIME PC{0}", saveIn + 1);
                    // Six values, all of Type 1, carry the year, month, day, hour, minute and
                    // second of the current UTC time.
                    List<IIAPjCmdValueSetOther> storeOtherValues = new List<IIAPjCmdValueSetOther>()
                    {
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=utc.Year,
                        },
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=utc.Month,
                        },
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=utc.Day,
                        },
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=utc.Hour,
                        },
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=utc.Minute,
                        },
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=utc.Second,
                        }
                    };
                    // Sent as a GEOMETRY custom command named storeTime, for example STORE TIME
                    // PC1 when saveIn is 0.
                    desPJController.SetCustomCommandOther("GEOMETRY", storeTime, storeOtherValues.ToArray());

                    // For saveIn 2 the command name is GRID NUMBER PC3.
                    var gridNumber = string.Format("GRID NUMBER PC{0}", saveIn + 1);
                    List<IIAPjCmdValueSetOther> gridNumberOtherValues = new List<IIAPjCmdValueSetOther>()
                    {
                        new IIAPjCmdValueSetOther()
                        {
                            // The device receives grid point counts, which are cells plus one.
                            Type=1,
                            Value=srcWarpData.GridNumH+1,
                        },
                        new IIAPjCmdValueSetOther()
                        {
                            Type=1,
                            Value=srcWarpData.GridNumV+1,
                        }
                    };
                    // Sent after the store time, also as a GEOMETRY custom command.
                    desPJController.SetCustomCommandOther("GEOMETRY", gridNumber, gridNumberOtherValues.ToArray());

                    // This is sent only after the store time and grid number, so the device has
                    // both before the geometry data arrives.
                    iiaGridCalcNative.GridManager_SendGeoObjDataSync(src, desPJController.iiaPjDevice.IRmiaProjector, saveIn + 1);

                    // This clears and shrinks srcWarpData, which is now the object stored in the
                    // destination history. That means the onsite record keeps only a 2 x 2 grid.
                    srcWarpData.BaseGridData.Clear();

                    srcWarpData.GridNumH = 2;

                    srcWarpData.GridNumV = 2;

                    IIAPjCmdValueSet pjCmdValueSet = default(IIAPjCmdValueSet);
                    // Geometry modes 3..5 select save-in slots 0..2. Mode 0 turns geometry off.
                    pjCmdValueSet.valueIdx = srcObj.AdjustInfo.GeoSaveInIndex + 3;
                    // Selects the slot on the device after the data has been sent.
                    desPJController.SetGeometoryMode(pjCmdValueSet);
                }
                else
                {
                    // Simulated warp missing or disabled. Every onsite slot with data is flagged
                    // off.
                    for (int i = 0; i < 3; i++)
                    {
                        if (destObj.AdjustInfo.WarpHistoryList[i] != null && destObj.AdjustInfo.WarpHistoryList[i].AdjustDataList.Count > 0)
                        {
                            ((WarpAdjustData)destObj.AdjustInfo.WarpHistoryList[i].AdjustDataList[0]).IsGeoEnable = 0;
                        }
                    }
                    IIAPjCmdValueSet pjCmdValueSet = default(IIAPjCmdValueSet);
                    pjCmdValueSet.valueIdx = 0;
                    // Geometry mode 0 is sent to the onsite projector.
                    desPJController.SetGeometoryMode(pjCmdValueSet);
                }
            }
            // The native library handles are released whether or not a controller was found. This
            // runs after every branch, so it must stay outside the if.
            iiaGridCalcNative.FinishLibrary(src);
            iiaGridCalcNative.FinishLibrary(dst);
        }

        /// <summary>
        /// Calculate Data
        /// </summary>
        private void CalcPoint(RmiaPosition2D[] basicData, double horCount, double verCount,
            double horIdx, double verIdx, ref RmiaPosition2D point)
        {
            // Bilinear interpolation of basicData at a fractional position. In the branches,
            // dHorRate holds the weight of the right or lower neighbour and dVerRate its
            // complement, despite the names.
            double sHorRate;
            double sVerRate;
            double dHorRate;
            double dVerRate;
            RmiaPosition2D upperPos = default(RmiaPosition2D);
            RmiaPosition2D bottomPos = default(RmiaPosition2D);

            // These start values are replaced in every branch that uses them.
            sHorRate = 0;
            sVerRate = 0;
            dHorRate = 1;
            dVerRate = 0;
            // horIdx and verIdx are fractions in 0..1 of a 120 x 75 cell grid, and the indices
            // address a (horCount+1)-wide row-major point array. For example, horIdx 0.5 and
            // verIdx 0.2 give the cell at column 60, row 15.
            Point indexUL = new Point((int)(horIdx * horCount), (int)(verIdx * verCount));
            // The other three corners of the cell are the points one step down, one step right,
            // and both.
            Point indexLL = new Point((int)(horIdx * horCount), (int)(verIdx * verCount) + 1);
            Point indexUR = new Point((int)(horIdx * horCount) + 1, (int)(verIdx * verCount));
            Point indexLR = new Point((int)(horIdx * horCount) + 1, (int)(verIdx * verCount) + 1);
            // These rates are the fraction inside the cell, used as the interpolation weights
            // below.
            sHorRate = horIdx * horCount - (int)(horIdx * horCount);
            sVerRate = verIdx * verCount - (int)(verIdx * verCount);
            //calculate        

            if (indexLR.X < horCount && indexLR.Y < verCount)
            {
                // Interior cell: the upper and lower edges are interpolated horizontally, then
                // blended vertically. With sHorRate 0.25, the left points weigh 0.75 and the right
                // ones 0.25.
                dHorRate = sHorRate;
                dVerRate = 1 - dHorRate;
                upperPos.X = (dVerRate * (basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].X) +
                     dHorRate * (basicData[indexUR.Y * (int)(horCount + 1) + indexUR.X].X));
                upperPos.Y = (dVerRate * (basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].Y) +
                              dHorRate * (basicData[indexUR.Y * (int)(horCount + 1) + indexUR.X].Y));
                bottomPos.X = (dVerRate * (basicData[indexLL.Y * (int)(horCount + 1) + indexLL.X].X) +
                       dHorRate * (basicData[indexLR.Y * (int)(horCount + 1) + indexLR.X].X));
                bottomPos.Y = (dVerRate * (basicData[indexLL.Y * (int)(horCount + 1) + indexLL.X].Y) +
                               dHorRate * (basicData[indexLR.Y * (int)(horCount + 1) + indexLR.X].Y));
                dHorRate = sVerRate;
                dVerRate = 1 - dHorRate;
                // The result is rounded to steps of 1/256 by NormD with 8 bits.
                point.X = NormD(dVerRate * upperPos.X + dHorRate * bottomPos.X, 8);
                point.Y = NormD(dVerRate * upperPos.Y + dHorRate * bottomPos.Y, 8);
            }
            else if (indexLR.X < horCount && indexLR.Y >= verCount)
            {
                // Used when indexLR.Y reaches verCount, that is for indexUL.Y of 74 or more. Only
                // the upper pair of points is interpolated, horizontally.
                dHorRate = sHorRate;
                dVerRate = 1 - dHorRate;
                point.X = NormD(dVerRate * (basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].X) +
                     dHorRate * (basicData[indexUR.Y * (int)(horCount + 1) + indexUR.X].X), 8);
                point.Y = NormD(dVerRate * (basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].Y) +
                                dHorRate * (basicData[indexUR.Y * (int)(horCount + 1) + indexUR.X].Y), 8);
            }
            else if (indexLR.X >= horCount && indexLR.Y < verCount)
            {
                // Used when indexLR.X reaches horCount, that is for indexUL.X of 119 or more. Only
                // the left pair is interpolated, vertically. horIdx 1.0 lands here with indexUL.X
                // 120, the last point of a 121-wide row.
                dHorRate = sVerRate;
                dVerRate = 1 - dHorRate;
                point.X = NormD(dVerRate * (basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].X) +
                     dHorRate * (basicData[indexLL.Y * (int)(horCount + 1) + indexLL.X].X), 8);
                point.Y = NormD(dVerRate * (basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].Y) +
                                dHorRate * (basicData[indexLL.Y * (int)(horCount + 1) + indexLL.X].Y), 8);
            }
            else if (indexLR.X >= horCount && indexLR.Y >= verCount)
            {
                // Bottom-right corner. The point is copied with rounding only.
                point.X = NormD(basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].X, 8);
                point.Y = NormD(basicData[indexUL.Y * (int)(horCount + 1) + indexUL.X].Y, 8);
            }
        }

        /// <summary>
        /// Rounds input to the nearest multiple of 1/2^bit, with halves rounded away from zero.
        /// </summary>
        private double NormD(double input, int bit)
        {
            // bit 8 gives a scale of 256, as every caller in this class passes.
            int scale = 1 << bit;
            // Rounds half away from zero at 2^bit resolution by working in half-steps. With bit 8
            // the scale is 256, so 0.5/256 gives 1, (1+1)/2 = 1 and a result of 1/256, while
            // -0.5/256 gives -1, (-1-1)/2 = -1 and a result of -1/256.
            long outputValue = (long)(input * scale * 2);
            // The cast to long truncates toward zero first. So 0.3/256 gives 0.6, then 0, then
            // (0+1)/2 = 0, and a result of 0. Exact multiples stay as they are: 1.0 gives 512,
            // then 513/2 = 256, and 1.0.
            if (outputValue >= 0)
            {
                outputValue = (outputValue + 1) / 2;
            }
            else
            {
                outputValue = (outputValue - 1) / 2;
            }

            // Dividing by the scale brings the rounded step count back to the original units.
            return (double)(outputValue) / scale;
        }

        /// <summary>
        /// Processing projector edge blanking
        /// </summary>

        private void ProjectorPairingMasking(ProjectorObject simObject, ProjectorObject onsiteObject)
        {
            MaskAdjustData simMaskData, onsiteMaskData;
            // Both object folders are joined to file names with +, so they must end in a
            // separator.
            string simBasePath = ProjectManager.GetInstance().GetObjectSpace(simObject);
            string onSiteBasePath = ProjectManager.GetInstance().GetObjectSpace(onsiteObject);

            // The onsite projector resolution. It sizes the default line endpoints, the Default
            // layer and any generated white old mask.
            Resolution pjResolution = new Resolution();
            pjResolution.Width = (int)onsiteObject.ProjectorInfo.ResolutionWidth;
            pjResolution.Height = (int)onsiteObject.ProjectorInfo.ResolutionHeight;

            // Stays false unless the simulated slot has an enabled mask. It decides the final
            // SetMaskingSaveIn calls.
            bool isMask = false;


            var desPJController = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, onsiteObject.ObjId);
            // Used only for ExportMaskPng, which writes PNG files from locked bitmap data.
            OpencvUtilController controller = new OpencvUtilController();
            // The simulated object's active slot. The same slot index is used on the onsite object
            // and on the device.
            int maskSaveIn = simObject.AdjustInfo.MaskSaveInIndex;
            // The old-mask file name carries the save-in index, so each of the three slots keeps
            // its own file.
            string maskOldFileName = string.Format("manual_Mask_old_{0}.png", maskSaveIn);

            // The simulated slot has a mask entry. Otherwise every onsite slot is switched off.
            if (simObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn] != null && simObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn].AdjustDataList.Count > 0)//simulated device
            {
                // Mask state
                simMaskData = (MaskAdjustData)simObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn].AdjustDataList[0];

                // An entry that exists but is disabled switches every onsite slot off in the else
                // branch.
                isMask = simMaskData.MaskSetting.Enable;
                if (isMask)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // The other slots are only enabled here, when they hold an entry.
                        if (i == maskSaveIn) continue;

                        if (onsiteObject.AdjustInfo.MaskBmpHistoryList[i] != null && onsiteObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Count > 0)
                        {
                            ((MaskAdjustData)onsiteObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList[0]).MaskSetting.Enable = true;
                        }
                    }

                    // In the processing order, create a temporary data first and modify the line type
                    onsiteMaskData = simMaskData.DeepClone();
                    // RequiresSending is cleared on the clone. The device gets the mask through
                    // the import calls below.
                    onsiteMaskData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                    onsiteMaskData.RequiresSending = false;

                    // Add initialization line handling
                    onsiteMaskData.IsInitLine = true;
                    // The layer with guid Line carries the line enable flag. Without such a layer,
                    // the lines are enabled.
                    var maskLine = onsiteMaskData.MaskList.Find(n => n.guid == "Line");
                    if (maskLine != null)
                    {
                        onsiteMaskData.IsLineEnable = maskLine.isEnable;
                    }
                    else
                    {
                        onsiteMaskData.IsLineEnable = true;
                    }

                    // A zero right-line X is taken to mean that no line was ever set. In that case
                    // the lines default to the full frame edges, for example (0,0)-(1919,0) for
                    // the top edge at 1920 wide.
                    if (onsiteMaskData.LineRightPoint1.X == 0)
                    {
                        onsiteMaskData.LineLeftPoint1 = new System.Drawing.Point(0, 0);
                        onsiteMaskData.LineLeftPoint2 = new System.Drawing.Point(0, pjResolution.Height - 1);

                        onsiteMaskData.LineUpperPoint1 = new System.Drawing.Point(0, 0);
                        onsiteMaskData.LineUpperPoint2 = new System.Drawing.Point(pjResolution.Width - 1, 0);

                        onsiteMaskData.LineRightPoint1 = new System.Drawing.Point(pjResolution.Width - 1, 0);
                        onsiteMaskData.LineRightPoint2 = new System.Drawing.Point(pjResolution.Width - 1, pjResolution.Height - 1);

                        onsiteMaskData.LineLowerPoint1 = new System.Drawing.Point(0, pjResolution.Height - 1);
                        onsiteMaskData.LineLowerPoint2 = new System.Drawing.Point(pjResolution.Width - 1, pjResolution.Height - 1);
                    }

                    // Layer images other than the Default layer are copied with overwrite. A copy
                    // failure here is not caught and leaves the method.
                    if (onsiteMaskData.MaskList != null && onsiteMaskData.MaskList.Count > 0)
                    {
                        foreach (var item in onsiteMaskData.MaskList)
                        {
                            // The Default entry's file is the old-mask file, which is handled
                            // separately below.
                            if (item.guid != "Default" && !string.IsNullOrEmpty(item.filepath))
                            {
                                var simfile = simBasePath + item.filepath;
                                var onsitefile = onSiteBasePath + item.filepath;
                                if (File.Exists(simfile))
                                {
                                    File.Copy(simfile, onsitefile, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty or missing layer list gets a Line layer and a Default layer
                        // that points at this slot's old-mask file.
                        if (onsiteMaskData.MaskList == null)
                        {
                            onsiteMaskData.MaskList = new List<MaskDataModel>();
                        }
                        // Line layer: enabled, not inverted, at zIndex 5.
                        var lineMask = new MaskDataModel
                        {
                            isEnable = true,
                            isInvert = false,
                            type = 0,
                            countIndex = 0,
                            zIndex = 5,
                            guid = "Line"
                        };
                        onsiteMaskData.MaskList.Add(lineMask);

                        // Default layer: type 4 at zIndex 0, sized to the projector resolution.
                        var defaultMask = new MaskDataModel
                        {
                            zIndex = 0,
                            countIndex = 0,
                            filepath = maskOldFileName,
                            guid = "Default",
                            isEnable = true,
                            type = 4,
                            width = pjResolution.Width,
                            height = pjResolution.Height
                        };
                        onsiteMaskData.MaskList.Add(defaultMask);
                    }

                    // The onsite slot ends up holding the clone as its only entry, whether the
                    // slot existed before or not.
                    if (onsiteObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn] == null)
                    {
                        onsiteObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn] = new AdjustHistory();
                    }
                    else
                    {
                        onsiteObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn].AdjustDataList.Clear();
                    }
                    onsiteObject.AdjustInfo.MaskBmpHistoryList[maskSaveIn].AdjustDataList.Add(onsiteMaskData);

                    // For maskSaveIn 2, for example, manual_Mask_old_2.png is copied from the
                    // simulated folder to the onsite folder.
                    string maskOld = simBasePath + maskOldFileName;
                    string saveFileOld = onSiteBasePath + maskOldFileName;

                    if (File.Exists(maskOld))
                    {
                        try
                        {
                            File.Copy(maskOld, saveFileOld, true);
                        }
                        catch { }
                    }
                    else
                    {
                        // If the simulated object has no old mask, an all-white image of the
                        // projector resolution is written instead. This keeps the old-mask file
                        // present for the Default layer.
                        System.Drawing.Bitmap img = new System.Drawing.Bitmap(pjResolution.Width, pjResolution.Height);
                        // SetPixel fills the image one pixel at a time. For 1920 x 1080 that is
                        // 2,073,600 calls.
                        for (int y = 0; y < img.Height; ++y)
                        {
                            for (int x = 0; x < img.Width; ++x)
                            {
                                img.SetPixel(x, y, System.Drawing.Color.White);
                            }
                        }
                        // Locked as 32-bit ARGB so ExportMaskPng can read raw rows through Scan0
                        // and Stride. The bits are unlocked and the bitmap disposed right after.
                        System.Drawing.Imaging.BitmapData bitmapData = img.LockBits(new System.Drawing.Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        controller.ExportMaskPng(
                            bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride,
                            1, 1, pjResolution.Width, pjResolution.Height, saveFileOld);
                        img.UnlockBits(bitmapData);
                        img.Dispose();
                    }

                    // Generate new line mask data                            
                    List<IIALineMaskInfo> lines = new List<IIALineMaskInfo>();
                    // Four lines in the order left, upper, right, lower, each with the shared
                    // IsLineEnable flag. They are imported into device storage maskSaveIn + 1.
                    lines.Add(new IIALineMaskInfo
                    {
                        isAvailable = onsiteMaskData.IsLineEnable,
                        StartPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineLeftPoint1.X,
                            Y = onsiteMaskData.LineLeftPoint1.Y,
                        },
                        EndPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineLeftPoint2.X,
                            Y = onsiteMaskData.LineLeftPoint2.Y,
                        },
                    });
                    lines.Add(new IIALineMaskInfo
                    {
                        isAvailable = onsiteMaskData.IsLineEnable,
                        StartPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineUpperPoint1.X,
                            Y = onsiteMaskData.LineUpperPoint1.Y,
                        },
                        EndPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineUpperPoint2.X,
                            Y = onsiteMaskData.LineUpperPoint2.Y,
                        },
                    });
                    lines.Add(new IIALineMaskInfo
                    {
                        isAvailable = onsiteMaskData.IsLineEnable,
                        StartPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineRightPoint1.X,
                            Y = onsiteMaskData.LineRightPoint1.Y,
                        },
                        EndPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineRightPoint2.X,
                            Y = onsiteMaskData.LineRightPoint2.Y,
                        },
                    });
                    lines.Add(new IIALineMaskInfo
                    {
                        isAvailable = onsiteMaskData.IsLineEnable,
                        StartPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineLowerPoint1.X,
                            Y = onsiteMaskData.LineLowerPoint1.Y,
                        },
                        EndPos = new RmiaPosition2D
                        {
                            X = onsiteMaskData.LineLowerPoint2.X,
                            Y = onsiteMaskData.LineLowerPoint2.Y,
                        },
                    });

                    // set mask
                    desPJController.ImportMaskLine((PjStorageType)(maskSaveIn + 1), lines,
                        onsiteMaskData.IsLineEnable, onsiteMaskData.IsLineInvert);

                    // The PNG sent to the device is sized to the warp view size, not to the
                    // projector resolution.
                    int width = desPJController.iiaPjDevice.RmiaPjSetting.WarpViewSize.HorSize;
                    int height = desPJController.iiaPjDevice.RmiaPjSetting.WarpViewSize.VerSize;

                    // load bmp
                    string saveFile = string.Format("manual_Mask_{0}.png", maskSaveIn);
                    // For maskSaveIn 0 the current mask is manual_Mask_0.png in each folder.
                    string sim_SaveFile = simBasePath + saveFile;
                    string dst_SaveFile = onSiteBasePath + saveFile;
                    Bitmap mask = null;
                    // The current mask takes precedence over the old mask. The chosen image is
                    // rescaled to the warp view size before import.
                    if (File.Exists(sim_SaveFile))
                    {
                        // A Bitmap built from a file keeps that file open until it is disposed.
                        mask = new Bitmap(sim_SaveFile);
                    }
                    else if (File.Exists(saveFileOld))
                    {
                        // saveFileOld is the onsite copy, either copied or generated white above.
                        mask = new Bitmap(saveFileOld);
                    }

                    // Beginning of the import process
                    if (mask != null)
                    {
                        var data = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height),
                            System.Drawing.Imaging.ImageLockMode.ReadWrite,
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                        // Writes the rescaled mask into the onsite folder. ImportMaskPngFile then
                        // sends that file.
                        controller.ExportMaskPng(data.Scan0, data.Width, data.Height,
                            data.Stride,
                            1, 1, width, height, dst_SaveFile);
                        mask.UnlockBits(data);

                        // Uses the same 1-based storage as the line import.
                        desPJController.ImportMaskPngFile((PjStorageType)(maskSaveIn + 1), dst_SaveFile);

                        mask.Dispose();
                    }

                }
                else
                {
                    // Simulated mask disabled. Every onsite slot with data is switched off.
                    for (int i = 0; i < 3; i++)
                    {
                        if (onsiteObject.AdjustInfo.MaskBmpHistoryList[i] != null && onsiteObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Count > 0)
                        {
                            ((MaskAdjustData)onsiteObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList[0]).MaskSetting.Enable = false;
                        }
                    }
                }
            }
            else
            {
                // Mask state
                for (int i = 0; i < 3; i++)
                {
                    // No simulated entry for the slot. Every onsite slot with data is switched
                    // off.
                    if (onsiteObject.AdjustInfo.MaskBmpHistoryList[i] != null && onsiteObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Count > 0)
                    {
                        ((MaskAdjustData)onsiteObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList[0]).MaskSetting.Enable = false;
                    }
                }
            }

            // Equipment use
            onsiteObject.AdjustInfo.MaskSaveInIndex = simObject.AdjustInfo.MaskSaveInIndex;

            if (isMask)
            {
                // The slot is switched to 0 first so that the device reloads the mask when the
                // real slot is selected again.
                int saveIn = onsiteObject.AdjustInfo.MaskSaveInIndex + 1;
                desPJController.SetMaskingSaveIn(0);

                desPJController.SetMaskingSaveIn(saveIn);
            }
            else
            {
                // With no mask, only slot 0 is selected.
                desPJController.SetMaskingSaveIn(0);
            }
        }

        /// <summary>
        /// Processing projector edge fusion
        /// </summary>
        private void ProjectorEdgeBlendingOutPutPairing(ProjectorObject simProjectorObj, ProjectorObject outPutPairingObj)
        {
            // Status values: 0 means no data, 1 means enabled, 2 means disabled. sakiStatus uses
            // the same codes for the onsite device.
            int motoStatus = 0;//0 Empty matching; 1 Matching; 2 Did not match
            int sakiStatus = 0;
            ProjectorController OutPutPairingController = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, outPutPairingObj.ObjId);
            AdjustData pjAdjustData;
            // A fresh projector edge-blend record. It is used only when the onsite object has none
            // and the simulated side is enabled.
            pjAdjustData = new PjEdgeBlendingAdjustData();
            pjAdjustData.AdjustDataType = AdjustDataTypes.PJ;
            // The onsite history is switched to the PJ data type, whatever happens below.
            outPutPairingObj.AdjustInfo.PjEbHistory.CurrentAdjustDataType = AdjustDataTypes.PJ;
            // Replaced with the simulated entry when one exists, otherwise left as an empty
            // default.
            EdgeBlendingAdjustData motoEBData = new EdgeBlendingAdjustData();
            // The edge blending controller is pointed at the onsite object before any command is
            // sent.
            OutPutPairingController.EdgeBlendingController.Objectid = outPutPairingObj.ObjId;
            PjEdgeBlendingAdjustData PjAdjustDataPair = new PjEdgeBlendingAdjustData();
            if (simProjectorObj.AdjustInfo.EbHistory.AdjustDataList.Count > 0)
            {
                motoEBData = (EdgeBlendingAdjustData)simProjectorObj.AdjustInfo.EbHistory.AdjustDataList[0];
                // Missing edge locations are filled in on the simulated record itself, so the
                // reads below never meet null. The simulated object keeps these new locations.
                if (motoEBData.EbLocationL == null)
                {
                    motoEBData.EbLocationL = new EdgeBlendingLocation();
                }
                if (motoEBData.EbLocationT == null)
                {
                    motoEBData.EbLocationT = new EdgeBlendingLocation();
                }
                if (motoEBData.EbLocationR == null)
                {
                    motoEBData.EbLocationR = new EdgeBlendingLocation();
                }
                if (motoEBData.EbLocationB == null)
                {
                    motoEBData.EbLocationB = new EdgeBlendingLocation();
                }
                //Determine the EB status of the two devices
                if (motoEBData.EbSetting.Enable)
                {
                    motoStatus = 1;
                }
                else
                {
                    motoStatus = 2;
                }
            }

            // If the onsite device has no projector edge-blending entry, one is created from the
            // device's current manual data, but only when the simulated side has blending enabled.
            if (outPutPairingObj.AdjustInfo.PjEbHistory.PjadjustDataList != null && outPutPairingObj.AdjustInfo.PjEbHistory.PjadjustDataList.Count > 0)
            {
                // The onsite entry is edited in place, so the onsite record reflects what is sent.
                PjAdjustDataPair = (PjEdgeBlendingAdjustData)outPutPairingObj.AdjustInfo.PjEbHistory.PjadjustDataList[0];
                //Determine the EB status of the two devices
                if (PjAdjustDataPair.EbSetting.Enable)
                {
                    sakiStatus = 1;
                }
                else
                {
                    sakiStatus = 2;
                }
            }
            else
            {
                if (motoStatus == 1)
                {
                    // Fills the new record from the onsite projector through its controller for
                    // all frames, before it is stored in the history.
                    Utilities.Utilities.GetIIARmiaGeoEBBLMaunalData(
                            (PjEdgeBlendingAdjustData)pjAdjustData,
                            OutPutPairingController, CommonEnum.EdgeBlendingFrameType.ALL);
                    PjAdjustDataPair = (PjEdgeBlendingAdjustData)pjAdjustData;
                    if (outPutPairingObj.AdjustInfo.PjEbHistory.PjadjustDataList == null)
                    {
                        // A missing list is created so the new record can be stored.
                        outPutPairingObj.AdjustInfo.PjEbHistory.PjadjustDataList = new List<AdjustData>();
                    }
                    outPutPairingObj.AdjustInfo.PjEbHistory.PjadjustDataList.Add(pjAdjustData);
                }
            }


            if (motoStatus == 1)
            {

                // Blending is enabled with control mode 2. The simulated gamma is deep-cloned so
                // the two records do not share it.
                PjAdjustDataPair.EbSetting.Enable = true;
                PjAdjustDataPair.EbSetting.ControlMode = 2;
                PjAdjustDataPair.EbGamma = motoEBData.EbGamma.DeepClone();
                PjAdjustDataPair.EbLocationL.Enable = true;
                PjAdjustDataPair.EbLocationL.Start = motoEBData.EbLocationL.Start;
                // The simulated data stores an end position, while the projector expects a width.
                // For example, a start of 100 and an end of 300 give 200.
                PjAdjustDataPair.EbLocationL.End = motoEBData.EbLocationL.End - motoEBData.EbLocationL.Start;
                PjAdjustDataPair.EbLocationT.Enable = true;
                PjAdjustDataPair.EbLocationT.Start = motoEBData.EbLocationT.Start;
                PjAdjustDataPair.EbLocationT.End = motoEBData.EbLocationT.End - motoEBData.EbLocationT.Start;
                PjAdjustDataPair.EbLocationR.Enable = true;
                PjAdjustDataPair.EbLocationR.Start = motoEBData.EbLocationR.Start;
                PjAdjustDataPair.EbLocationR.End = motoEBData.EbLocationR.End - motoEBData.EbLocationR.Start;
                PjAdjustDataPair.EbLocationB.Enable = true;
                PjAdjustDataPair.EbLocationB.Start = motoEBData.EbLocationB.Start;
                PjAdjustDataPair.EbLocationB.End = motoEBData.EbLocationB.End - motoEBData.EbLocationB.Start;
                // All four edges are first sent as enabled. Each edge that is disabled on the
                // simulated side is then turned off with its own command, in the order left, top,
                // right, bottom.
                OutPutPairingController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(PjAdjustDataPair, 10000, false);
                // Each edge has its own command code. After the call, the onsite record keeps that
                // edge disabled.
                if (!motoEBData.EbLocationL.Enable)
                {
                    PjAdjustDataPair.EbLocationL.Enable = motoEBData.EbLocationL.Enable;
                    OutPutPairingController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(PjAdjustDataPair, 13101, false);
                }
                if (!motoEBData.EbLocationT.Enable)
                {
                    PjAdjustDataPair.EbLocationT.Enable = motoEBData.EbLocationT.Enable;
                    OutPutPairingController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(PjAdjustDataPair, 13201, false);
                }
                if (!motoEBData.EbLocationR.Enable)
                {
                    PjAdjustDataPair.EbLocationR.Enable = motoEBData.EbLocationR.Enable;
                    OutPutPairingController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(PjAdjustDataPair, 13301, false);
                }
                if (!motoEBData.EbLocationB.Enable)
                {
                    PjAdjustDataPair.EbLocationB.Enable = motoEBData.EbLocationB.Enable;
                    OutPutPairingController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(PjAdjustDataPair, 13401, false);
                }
            }
            else
            {
                // Disabling is recorded only if an onsite entry exists, but the off command is
                // always sent.
                if (sakiStatus != 0)
                {
                    // Runs only when an onsite entry exists. With sakiStatus 0, PjAdjustDataPair
                    // is the unsaved local record.
                    PjAdjustDataPair.EbSetting.Enable = false;
                    PjAdjustDataPair.EbSetting.ControlMode = 0;
                }
                IIAPjCmdValueSet pjCmdValueSet;
                pjCmdValueSet = new IIAPjCmdValueSet();

                pjCmdValueSet.valueIdx = 0;
                // Value index 0 on the EDGE BLENDING command is sent both for disabled and for
                // missing simulated data.
                OutPutPairingController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", pjCmdValueSet);
            }
        }

        #endregion
    }
}
