/*
 * Refreshes the connection state of devices in the geometry device tree and reports failures as
 * error dialogs. An update runs in two awaited background phases: the first finds the requested
 * node and gathers a status code per tree node id, querying FMP outputs and projectors in parallel
 * tasks and folding each group's children into a parent code of 0 or 2. The second phase writes
 * those codes into each node's DeviceStatus and shows one dialog per distinct error. Two smaller
 * methods send an OSD or status enable flag to the controller of every projector in the current
 * selection, on a fire-and-forget task.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using IIAController;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Views;
using LorviZa.Views.Windows;

using Task = System.Threading.Tasks.Task;

#pragma warning disable CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
namespace LorviZa.ViewModels
{
    public partial class GeometryLeftViewModel : BasePageViewModel
    {
        /// <summary>
        /// Callers cannot await this async void method; control returns to them at the first await
        /// while both phases continue on the thread pool. When isSkipCam is true, cameras inside
        /// outline groups are neither queried nor written, so their nodes keep their current
        /// DeviceStatus.
        /// </summary>
        private async void DoUpdateDeviceConnectStatusThread(string updateNodeId, bool isSkipCam = false)
        {
            // The shared flag is raised before any lookup or query starts; this method does not
            // clear it.
            GeometryControl._isUpdatingNode = true;
            // Maps tree node id to raw status code. Inner tasks only return codes, and every Add
            // happens on the first phase's own thread after the tasks are waited on, so this plain
            // Dictionary is never written concurrently. Add throws on a repeated key, so each node
            // id may be added only once.
            Dictionary<string, uint> updateList = new Dictionary<string, uint>();
            // Counts nodes whose code is 1 or one of the four listed 0xFFFF000x codes; codes such
            // as the group value 2 do not add to it.
            int result = 0;
            // The second phase reads updateList only after this first await completes, so the list
            // is complete before any DeviceStatus changes.
            await Task.Run(() =>
            {
                //Update Node
                TreeNodeViewModel? node = null;
                TreeNodeViewModel? parentNode = null;
                // Looks the node up by its tree id and fills parentNode through the ref argument.
                // If no node matches, updateList stays empty and the second phase changes nothing
                // and shows no dialog.
                node = FindNodeInTree(DeviceCollection, updateNodeId, ref parentNode);
                if (node != null)
                {
                    if (node.DeviceType == ObjectTypes.Camera)
                    {
                        // A single camera gets only its own entry, and no parent entry.
                        uint statusCode = DoUpdateCameraConnectStatus(node.ObjectID);
                        updateList.Add(node.TreeNodeId, statusCode);
                    }
                    else if (node.DeviceType == ObjectTypes.FmpOutput)
                    {
                        uint statusCode = DoUpdateFmpConnectStatus(node.ObjectID);
                        updateList.Add(node.TreeNodeId, statusCode);
                        
                        // For an FMP output, the parent group gets a summary code: 2 if any output
                        // under it is failing, otherwise 0.
                        if (parentNode != null)
                        {
                            // When the queried output itself fails, the parent is marked 2 at
                            // once, without scanning the siblings.
                            if (statusCode != 0)
                            {
                                updateList.Add(parentNode.TreeNodeId, 2);
                            }
                            else
                            {
                                bool isNG = false;
                                if (parentNode.ChildDevice != null)
                                {
                                    // Siblings are not queried again. Their stored ConnectStatus
                                    // is read from the OutputStatusList of the FmpController that
                                    // owns each output, and null children are skipped.
                                    foreach (TreeNodeViewModel child in parentNode.ChildDevice)
                                    {
                                        if (child != null)
                                        {
                                            FmpController fmpControllerTemp = GetFmpControllerByOutput(child.ObjectID);

                                            // The index picks the output's slot in that
                                            // controller's OutputStatusList.
                                            int index = GetFmpOutputIndex(child.ObjectID);

                                            if (fmpControllerTemp.OutputStatusList[index].ConnectStatus != 0)
                                            {
                                                isNG = true;
                                                // The break after this Add keeps the parent key from
                                                // being added a second time when several siblings
                                                // fail.
                                                updateList.Add(parentNode.TreeNodeId, 2);
                                                break;
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }
                                // Also reached when ChildDevice is null or empty, which leaves the
                                // parent at 0.
                                if (!isNG)
                                {
                                    updateList.Add(parentNode.TreeNodeId, 0);
                                }
                            }
                        }
                    }
                    else if (node.DeviceType == ObjectTypes.Fmp)
                    {
                        // For an FMP, every one of its outputs is queried. When the object id does
                        // not resolve, nothing is added.
                        FmpObject? fmpObject = (FmpObject?)MasterDataManager.Default.GetObject(node.ObjectID);
                        if (fmpObject != null)
                        {
                            // One task per output, all running in parallel. tasks[i] always
                            // belongs to FmpOutputs[i], and the loop below relies on that.
                            Task<uint>[] tasks = new Task<uint>[fmpObject.FmpOutputs.Count];
                            for (int i = 0; i < tasks.Length; i++)
                            {
                                // The copy gives each lambda its own index. A lambda capturing i
                                // directly would share the single loop variable and could read it
                                // after it reached tasks.Length, which is out of range.
                                var tempTaskId = i;
                                tasks[i] = Task.Run(() =>
                                {
                                    return DoUpdateFmpConnectStatus(fmpObject.FmpOutputs[tempTaskId]);
                                });
                            }

                            Task[] arrayTask = tasks;
                            // Blocks this worker thread until every output has answered, so the
                            // Result reads below return without waiting.
                            Task.WaitAll(arrayTask);

                            // Holds one summary per parent id. The first output seen sets 0 or 2,
                            // any later nonzero result forces 2, and a later 0 never clears a 2.
                            // For example, results 0, 0xFFFF0001, 0 give 0, then 2, then 2.
                            Dictionary<string, uint> parentNodeTemp = new Dictionary<string, uint>();

                            for (int i = 0; i < tasks.Length; ++i)
                            {
                                TreeNodeViewModel? outputDeviceNode = null;
                                TreeNodeViewModel? fmpDeviceNode = null;
                                // Finds the output node by object id rather than tree id. An
                                // output missing from the tree, or one with no parent node, is
                                // skipped and its result is dropped.
                                outputDeviceNode = FindObjectInTree(DeviceCollection, fmpObject.FmpOutputs[i], ref fmpDeviceNode);
                                if (outputDeviceNode != null)
                                {
                                    if (fmpDeviceNode != null)
                                    {
                                        updateList.Add(outputDeviceNode.TreeNodeId, tasks[i].Result);

                                        if (parentNodeTemp.ContainsKey(fmpDeviceNode.TreeNodeId))
                                        {
                                            if(tasks[i].Result != 0)
                                            {
                                                parentNodeTemp[fmpDeviceNode.TreeNodeId] = 2;
                                            }
                                        }
                                        else
                                        {
                                            parentNodeTemp.Add(fmpDeviceNode.TreeNodeId, tasks[i].Result == 0 ? (uint)0 : 2);
                                        }
                                    }
                                }
                            }
                            //Output Parent node
                            foreach (var newUpdateNode in parentNodeTemp)
                            {
                                // Parent entries are added only after all outputs, so each parent
                                // id is added exactly once. Add would still throw if that id were
                                // also an output key.
                                updateList.Add(newUpdateNode.Key, newUpdateNode.Value);
                            }
                        }
                    }
                    else if (node.DeviceType == ObjectTypes.ContentsOutline)
                    {
                        // taskList receives FMP output tasks and projector tasks in the order
                        // children and outputs are visited. camStatusList receives camera codes in
                        // visit order. The second pass walks the same children in the same order
                        // and reads both lists by running counters.
                        List<Task<uint>> taskList = new List<Task<uint>>();
                        List<uint> camStatusList = new List<uint>();
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel item in node.ChildDevice)
                            {
                                if (item.DeviceType == ObjectTypes.Fmp)
                                {
                                    FmpObject? fmpObject = (FmpObject?)MasterDataManager.Default.GetObject(item.ObjectID);
                                    if (fmpObject != null)
                                    {
                                        for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                                        {
                                            var tempTaskId = i;
                                            taskList.Add(Task.Run(() =>
                                            {
                                                return DoUpdateFmpConnectStatus(fmpObject.FmpOutputs[tempTaskId]);
                                            }
                                            ));
                                        }
                                    }
                                }
                                else if (item.DeviceType == ObjectTypes.Camera)
                                {
                                    // Uses the same isSkipCam condition as the second pass, so
                                    // camStatusList and the camera counter stay in step.
                                    if (!isSkipCam)
                                    {
                                        // Cameras are queried one after another on this thread,
                                        // while the tasks already queued for outputs and
                                        // projectors keep running in parallel.
                                        camStatusList.Add(DoUpdateCameraConnectStatus(item.ObjectID));
                                    }
                                }
                                else if (item.DeviceType == ObjectTypes.Projector)
                                {
                                    // The projector is resolved by item.ObjectID here. The second
                                    // pass repeats this lookup, and only a found object gets a
                                    // queued task.
                                    ProjectorObject? projectorObject = (ProjectorObject?)MasterDataManager.Default.GetObject(item.ObjectID);
                                    if (projectorObject != null)
                                    {
                                        taskList.Add(Task.Run(() =>
                                        {
                                            return DoUpdatePjConnectStatus(projectorObject.ObjId);
                                        }));
                                    }
                                }
                            }
                        }

                        Task[] arrayTask = taskList.ToArray();
                        // With no FMP outputs or projectors the array is empty, and WaitAll
                        // returns at once.
                        Task.WaitAll(arrayTask);

                        Dictionary<string, uint> parentNodeTemp = new Dictionary<string, uint>();
                        // Shared running index into taskList for both FMP outputs and projectors.
                        // It advances for every output and every projector whose object was found,
                        // as a task was queued for each, whether or not a result is written.
                        int outputId = 0;
                        // Advances only for cameras that were queried, and indexes camStatusList
                        // in the order the codes were added.
                        int camPjId = 0;
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel item in node.ChildDevice)
                            {
                                if (item.DeviceType == ObjectTypes.Fmp)
                                {
                                    // This repeats the lookup from the first pass. outputId stays
                                    // aligned only if the lookup resolves, or fails, the same way
                                    // both times, because both passes skip an unresolved object
                                    // without queuing a task or advancing the counter.
                                    FmpObject? fmpObject = (FmpObject?)MasterDataManager.Default.GetObject(item.ObjectID);
                                    if (fmpObject != null)
                                    {
                                        for (int i = 0; i < fmpObject.FmpOutputs.Count; ++i)
                                        {
                                            TreeNodeViewModel? outputDeviceNode = null;
                                            TreeNodeViewModel? fmpDeviceNode = null;
                                            outputDeviceNode = FindObjectInTree(DeviceCollection, fmpObject.FmpOutputs[i], ref fmpDeviceNode);
                                            if (outputDeviceNode != null)
                                            {
                                                if (fmpDeviceNode != null)
                                                {
                                                    // Example: with an FMP of two outputs followed by
                                                    // one projector, outputs read taskList[0] and [1],
                                                    // and the projector reads taskList[2].
                                                    updateList.Add(outputDeviceNode.TreeNodeId, taskList[outputId].Result);

                                                    if (parentNodeTemp.ContainsKey(fmpDeviceNode.TreeNodeId))
                                                    {
                                                        if (taskList[outputId].Result != 0)
                                                        {
                                                            parentNodeTemp[fmpDeviceNode.TreeNodeId] = 2;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        parentNodeTemp.Add(fmpDeviceNode.TreeNodeId, taskList[outputId].Result == 0 ? (uint)0 : 2);
                                                    }
                                                }
                                            }
                                            // Advances even when the tree lookup fails, because a
                                            // task was queued for this output regardless.
                                            outputId++;
                                        }
                                    }
                                }
                                else if (item.DeviceType == ObjectTypes.Camera)
                                {
                                    if (!isSkipCam)
                                    {
                                        updateList.Add(item.TreeNodeId, camStatusList[camPjId]);
                                        camPjId++;
                                    }
                                }
                                else if (item.DeviceType == ObjectTypes.Projector)
                                {
                                    ProjectorObject? projectorObject = (ProjectorObject?)MasterDataManager.Default.GetObject(item.ObjectID);
                                    if (projectorObject != null)
                                    {
                                        TreeNodeViewModel? projectorDeviceNode = null;
                                        TreeNodeViewModel? groupProductorDeviceNode = null;
                                        // The projector's parent node gets its summary in the same
                                        // shared parentNodeTemp as FMP parents, so a parent
                                        // holding both kinds combines their results.
                                        projectorDeviceNode = FindObjectInTree(DeviceCollection, projectorObject.ObjId, ref groupProductorDeviceNode);
                                        if (projectorDeviceNode != null)
                                        {
                                            if (groupProductorDeviceNode != null)
                                            {
                                                // Reads the task at the current shared index, which
                                                // is the one queued when this projector was visited
                                                // in the first pass.
                                                updateList.Add(projectorDeviceNode.TreeNodeId, taskList[outputId].Result);

                                                if (parentNodeTemp.ContainsKey(groupProductorDeviceNode.TreeNodeId))
                                                {
                                                    if (taskList[outputId].Result != 0)
                                                    {
                                                        parentNodeTemp[groupProductorDeviceNode.TreeNodeId] = 2;
                                                    }
                                                }
                                                else
                                                {
                                                    parentNodeTemp.Add(groupProductorDeviceNode.TreeNodeId, taskList[outputId].Result == 0 ? (uint)0 : 2);
                                                }
                                            }
                                        }
                                        // Placed outside the tree-lookup checks so that a
                                        // projector missing from the tree still consumes its
                                        // queued task.
                                        outputId++;
                                    }
                                }
                            }
                        }
                        //Output Parent node
                        foreach (var newUpdateNode in parentNodeTemp)
                        {
                            // Group summaries are added after all device entries, so each group id
                            // appears once.
                            updateList.Add(newUpdateNode.Key, newUpdateNode.Value);
                        }
                    }
                    //MARK: Geometry
                    else if (node.DeviceType == ObjectTypes.ContentsOutlineProjector)
                    {
                        // Works like the outline branch above but only looks at projectors and
                        // cameras. Here taskList holds projector tasks only, in child order.
                        List<Task<uint>> taskList = new List<Task<uint>>();
                        List<uint> camStatusList = new List<uint>();
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel item in node.ChildDevice)
                            {
                                if (item.DeviceType == ObjectTypes.Projector)
                                {
                                    ProjectorObject? projectorObject = (ProjectorObject?)MasterDataManager.Default.GetObject(item.ObjectID);
                                    if (projectorObject != null)
                                    {
                                        taskList.Add(Task.Run(() =>
                                        {
                                            return DoUpdatePjConnectStatus(projectorObject.ObjId);
                                        }));
                                    }
                                }
                                else if (item.DeviceType == ObjectTypes.Camera)
                                {
                                    if (!isSkipCam)
                                    {
                                        // Queried in sequence on this thread while the projector
                                        // tasks run.
                                        camStatusList.Add(DoUpdateCameraConnectStatus(item.ObjectID));
                                    }
                                }
                            }
                        }

                        Task[] arrayTask = taskList.ToArray();
                        // Waits for all projector queries. An empty list returns immediately.
                        Task.WaitAll(arrayTask);

                        Dictionary<string, uint> parentNodeTemp = new Dictionary<string, uint>();
                        // Advances once per projector whose object was found, as a task was queued
                        // for each, which must match the order the tasks were queued in.
                        int outputId = 0;
                        // Counts only queried cameras and matches the order of camStatusList.
                        int camPjId = 0;
                        if (node.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel item in node.ChildDevice)
                            {
                                if (item.DeviceType == ObjectTypes.Projector)
                                {
                                    ProjectorObject? projectorObject = (ProjectorObject?)MasterDataManager.Default.GetObject(item.ObjectID);
                                    
                                    if (projectorObject != null)
                                    {
                                        TreeNodeViewModel? projectorDeviceNode = null;
                                        TreeNodeViewModel? groupProductorDeviceNode = null;
                                        // A projector without a tree node or parent adds nothing,
                                        // but its task is still counted below.
                                        projectorDeviceNode = FindObjectInTree(DeviceCollection, projectorObject.ObjId, ref groupProductorDeviceNode);
                                        if (projectorDeviceNode != null)
                                        {
                                            if (groupProductorDeviceNode != null)
                                            {
                                                updateList.Add(projectorDeviceNode.TreeNodeId, taskList[outputId].Result);

                                                if (parentNodeTemp.ContainsKey(groupProductorDeviceNode.TreeNodeId))
                                                {
                                                    if (taskList[outputId].Result != 0)
                                                    {
                                                        parentNodeTemp[groupProductorDeviceNode.TreeNodeId] = 2;
                                                    }
                                                }
                                                else
                                                {
                                                    parentNodeTemp.Add(groupProductorDeviceNode.TreeNodeId, taskList[outputId].Result == 0 ? (uint)0 : 2);
                                                }
                                            }
                                        }
                                        outputId++;
                                    }
                                }
                                else if (item.DeviceType == ObjectTypes.Camera)
                                {
                                    if (!isSkipCam)
                                    {
                                        // Camera codes are written without any parent summary.
                                        updateList.Add(item.TreeNodeId, camStatusList[camPjId]);
                                        camPjId++;
                                    }
                                }
                            }
                        }
                        //Output Parent node
                        foreach (var newUpdateNode in parentNodeTemp)
                        {
                            // One summary per group, added once after the device entries.
                            updateList.Add(newUpdateNode.Key, newUpdateNode.Value);
                        }
                    }
                    else if (node.DeviceType == ObjectTypes.Projector)
                    {
                        // A single projector updates only its own node. Its parent's summary is
                        // left as it was.
                        uint statusCode = DoUpdatePjConnectStatus(node.ObjectID);
                        updateList.Add(node.TreeNodeId, statusCode);
                    }

                }
            });

            // Starts only after the first phase finishes, and applies the collected codes to the
            // tree before any dialog appears.
            await Task.Run(() =>
            {
                // Keyed by code and device type, or by code and null where the type does not
                // matter. However many nodes report the same error, it is added and shown once.
                // For example, three camera timeouts produce a single CAM_ConnectionErrorCode
                // entry.
                Dictionary<(uint, ObjectTypes?), ErrorCode> projectConnectList = new Dictionary<(uint, ObjectTypes?), ErrorCode>();
                //Update Node's Status
                foreach (var updateNodeData in updateList)
                {
                    TreeNodeViewModel? targetNode = null;
                    // The node returned by the lookup is the one whose tree id matched and the one
                    // updated. The ref argument only receives its parent, which is not used here.
                    TreeNodeViewModel? parentTargetNode = FindNodeInTree(DeviceCollection, updateNodeData.Key, ref targetNode);
                    if (parentTargetNode != null)
                    {
                        // 0 means OK, 1 means a warning with a battery error, and every other code
                        // means a warning.
                        switch (updateNodeData.Value)
                        {
                            case 0:
                                parentTargetNode.DeviceStatus = DeviceStatus.OK;
                                break;
                            // The battery entry uses a null type, so it is shared by every node
                            // that reports code 1.
                            case 1:
                                parentTargetNode.DeviceStatus = DeviceStatus.Warring;
                                result++;
                                if (!projectConnectList.ContainsKey((1, null)))
                                    projectConnectList.Add((1, null), ErrorCode.CAM_BatteryErrorCode);
                                break;
                            // Codes not listed below, such as the 2 given to group parents, only
                            // set the warning state and add no dialog.
                            default:
                                parentTargetNode.DeviceStatus = DeviceStatus.Warring;
                                switch (updateNodeData.Value)
                                {
                                    // The timeout error depends on the node type. A node of any
                                    // type other than these three adds nothing here, although
                                    // result still increases.
                                    case 0xFFFF0001://Timeout connect
                                        result++;
                                        if (parentTargetNode.DeviceType == ObjectTypes.FmpOutput)
                                        {
                                            if (!projectConnectList.ContainsKey((0xFFFF0001, ObjectTypes.FmpOutput)))
                                                projectConnectList.Add((0xFFFF0001, ObjectTypes.FmpOutput), ErrorCode.F_ConnectionTOErrorCode);
                                        }
                                        else if (parentTargetNode.DeviceType == ObjectTypes.Camera)
                                        {
                                            if (!projectConnectList.ContainsKey((0xFFFF0001, ObjectTypes.Camera)))
                                                projectConnectList.Add((0xFFFF0001, ObjectTypes.Camera), ErrorCode.CAM_ConnectionErrorCode);
                                        }
                                        else if (parentTargetNode.DeviceType == ObjectTypes.Projector)
                                        {
                                            if (!projectConnectList.ContainsKey((0xFFFF0001, ObjectTypes.Projector)))
                                                projectConnectList.Add((0xFFFF0001, ObjectTypes.Projector), ErrorCode.PJ_ConnectionErrorCode);
                                        }
                                        break;
                                    // Any node reporting this code shares one entry, since the
                                    // type slot is null.
                                    case 0xFFFF0002://F connection
                                        result++;
                                        if (!projectConnectList.ContainsKey((0xFFFF0002, null)))
                                            projectConnectList.Add((0xFFFF0002, null), ErrorCode.F_ConnectionErrorCode);
                                        break;
                                    // This code uses the same ErrorCode as 0xFFFF0002 but has its
                                    // own key. When both codes occur, that error dialog is shown
                                    // twice.
                                    case 0xFFFF0003://F ModelType
                                        result++;
                                        if (!projectConnectList.ContainsKey((0xFFFF0003, null)))
                                            projectConnectList.Add((0xFFFF0003, null), ErrorCode.F_ConnectionErrorCode);
                                        break;
                                    // Maps to the camera service-mode error. The type slot is
                                    // null, so the node's type does not matter.
                                    case 0xFFFF0004://F service mode
                                        result++;
                                        if (!projectConnectList.ContainsKey((0xFFFF0004, null)))
                                            projectConnectList.Add((0xFFFF0004, null), ErrorCode.CAM_ServiceModeErrorCode);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                        }
                    }
                }

                // Rebuilds the list from entries sorted by code in ascending order. Code 1 sorts
                // before every 0xFFFF000x code.
                projectConnectList = projectConnectList.OrderBy(item => item.Key.Item1).ToDictionary(item => item.Key, item => item.Value);

                // Set when the battery entry is present so it can be shown after all other
                // dialogs.
                bool isNG = false;
                foreach (var item in projectConnectList)
                {
                    // Skips the battery entry during the loop. For example, with codes 1 and
                    // 0xFFFF0002 the connection dialog appears first and the battery dialog last.
                    if (item.Key == (1, null))
                    {
                        isNG = true;
                        continue;
                    }
                    else
                    {
                        //アラート
                        MessageBoxWindow.ShowErrorDialog(null, item.Value, "", "");
                    }
                }
                // isNG is set only after the key (1, null) was found in the list, so this lookup
                // finds it.
                if (isNG)
                {
                    MessageBoxWindow.ShowErrorDialog(null, projectConnectList[(1, null)], "", "");
                }
            });
        }
        /// <summary>
        /// MARK: Projector Enable OSD 
        /// </summary>
        /// <param name="enable">bool</param>
        private void ChangeProjectorEnableOSD(bool enable)
        {
            // Fire-and-forget: the caller returns right away, and the caller never sees an
            // exception raised inside the task.
            Task.Run(() =>
            {
                List<string> pjList;
                // With more than one selected node, projectors are collected from the whole
                // selection. Otherwise they come from the single node in _selectedNodeId.
                if (ListSelected.Count > 1)
                    pjList = GetAllProjectorsInSelected(ListSelected);
                else
                    pjList = GetProjectorList(_selectedNodeId);
                foreach (var item in pjList)
                {
                    // Fetches the controller for each projector id from the shared ProjectManager
                    // instance.
                    ProjectorController? projectorController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item);
                    // The null-conditional call skips ids that have no projector controller, and
                    // the loop moves on to the next one.
                    projectorController?.SetOsdEnable(enable);
                }
            });
        }
        /// <summary>
        /// Builds the projector list the same way as ChangeProjectorEnableOSD, but calls
        /// SetStatusEnable on each controller it finds, also on a fire-and-forget task.
        /// </summary>
        private void ChangeProjectorEnableStatus(bool enable)
        {
            Task.Run(() =>
            {
                List<string> pjList;
                if (ListSelected.Count > 1)
                    pjList = GetAllProjectorsInSelected(ListSelected);
                else
                    pjList = GetProjectorList(_selectedNodeId);
                foreach (var item in pjList)
                {
                    ProjectorController? projectorController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item);
                    projectorController?.SetStatusEnable(enable);
                }
            });
        }

    }
}
