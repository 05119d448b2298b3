/*
 * Loads a saved 3D simulation project from a JSON file into the running application.
 * CheckReadJson_3D is a validation pass: it parses the file and checks its data version and
 * per-category object counts against the global limits. It reports failure through the ref result
 * and an error dialog, without changing application state. ReadJson_3D does the actual load: it
 * registers every saved object with MasterDataManager, creates its controller through
 * ProjectManager, rebuilds the device tree and hands it to the left panel. It then applies
 * per-object adjustment files stored beside the project and builds the 3D objects one by one under
 * a progress dialog. The two private helpers supply the default dimension view nodes when the
 * saved tree has none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Model;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using LorviZa.Controller;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System.Collections.Generic;
using GarvoLio.Data;
using LorviZa.SingletonModel;
using IIAController.Controller;
using static LorviZa.Controller.ProjectManager;
using LorviZa.Views.Windows;
using static LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel;
using LorviZa.Controls;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using IIAService;
using LorviZa.Services;
using System.Windows.Media.Media3D;
using System.Windows.Forms.Design;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows.Media.TextFormatting;
using CommunityToolkit.Mvvm.Input;
using Button = System.Windows.Controls.Button;
using DataFormats = System.Windows.DataFormats;
using DragDrop = System.Windows.DragDrop;
using DragEventArgs = System.Windows.DragEventArgs;
using File = System.IO.File;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using TreeView = System.Windows.Controls.TreeView;
using Path = System.IO.Path;
using System.Windows.Markup;
using ListView = System.Windows.Controls.ListView;
using Clipboard = System.Windows.Clipboard;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Validates a project file before loading. result is written only on failure: -1 when the
        /// file cannot be read or parsed, is null, or has an unsupported version, and -2 when any
        /// object category exceeds its configured limit. When the file is missing or passes every
        /// check, result keeps the caller's value.
        /// </summary>
        public static void CheckReadJson_3D(string jsonFilePath, ref int result)
        {
            if (File.Exists(jsonFilePath))
            {
                SaveDataSim saveDataSim;
                try
                {
                    saveDataSim = JsonConvert.DeserializeObject<SaveDataSim>(File.ReadAllText(jsonFilePath));
                    // A null result and an out-of-range version both throw, so the catch below
                    // turns them into the same dialog and result -1.
                    if (saveDataSim == null)
                    {
                        throw new System.NotSupportedException();
                    }
                    // Accepted versions lie in the inclusive range from SupportMinVersion to
                    // CurrentVersion.
                    if (saveDataSim.DataVersion < SaveDataVersion.SupportMinVersion || saveDataSim.DataVersion > SaveDataVersion.CurrentVersion)
                    {
                        throw new System.NotSupportedException();
                    }

                    // Union outlines, Contents outlines and 3D-flagged objects of each kind are
                    // counted separately. Structures are split into imported ones (info8) and all
                    // others (info7) because each group has its own limit. A null list in the file
                    // makes FindAll throw, which also ends in result -1.
                    var info1 = saveDataSim.ContentsOutlineSimObjects.FindAll(x => x.ContentsOutlineTypes == ContentsOutlineTypes.Union);
                    var info2 = saveDataSim.ContentsOutlineSimObjects.FindAll(x => x.ContentsOutlineTypes == ContentsOutlineTypes.Contents);
                    var info3 = saveDataSim.FmpObjects.FindAll(x => x.Is3DObject);
                    var info4 = saveDataSim.ProjectorList.FindAll(x => x.Is3DObject);
                    var info5 = saveDataSim.CameraObjects.FindAll(x => x.Is3DObject);
                    var info6 = saveDataSim.LightList.FindAll(x => x.Is3DObject);
                    var info7 = saveDataSim.StructureList.FindAll(x => x.Is3DObject && x.StructureType != StructureTypes.Import);
                    var info12 = saveDataSim.LedDisplayList.FindAll(x => x.Is3DObject);
                    var info8 = saveDataSim.StructureList.FindAll(x => x.Is3DObject && x.StructureType == StructureTypes.Import);

                    int countContent = info1.Count();
                    int countImage = info2.Count();
                    int countMedia = info3.Count();
                    int countProjector = info4.Count();
                    int countCamera = info5.Count();
                    int countLight = info6.Count();
                    int countStructure = info7.Count();
                    int countImportObj = info8.Count();
                    int countLedDisplay = info12.Count();
                    // Each count is compared with the limit field beside it in globalObjNumMode,
                    // and exceeding any one limit rejects the file with result -2. For example,
                    // with Projector_Num set to 2, a file holding three 3D-flagged projectors
                    // fails.
                    if (countContent > GlobalSettingModeService.Instance.globalObjNumMode.Contentsarea_Media_Num 
                        || countImage > GlobalSettingModeService.Instance.globalObjNumMode.Contentsarea_Projector_Num 
                        || countMedia > GlobalSettingModeService.Instance.globalObjNumMode.Media_Num 
                        || countProjector > GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num 
                        || countCamera > GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num 
                        || countLight > GlobalSettingModeService.Instance.globalObjNumMode.Light_Num 
                        || countStructure > GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num 
                        || countImportObj > GlobalSettingModeService.Instance.globalObjNumMode.Import_Obj_Num
                        || countLedDisplay > GlobalSettingModeService.Instance.globalObjNumMode.LedDisplay_Num)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                        result = -2;
                        return;
                    }
                }
                catch (System.Exception)
                {
                    // Any exception from reading, parsing or the checks above lands here with
                    // result -1.
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                    result = -1;
                    return;
                }

                
                if (saveDataSim == null)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                    result = -1;
                    return;
                }
            }
        }

        /// <summary>
        /// Loads the project into the application. result is set to -1 only on a read or parse
        /// failure, and later steps do not change it. Object registration and tree building run on
        /// the calling thread, while 3D model creation runs inside the progress dialog.
        /// </summary>
        public static void ReadJson_3D(string jsonFilePath, ref int result)
        {
            // While the 3D simulator is hidden, the path is stored in
            // LicenseUtility.Waiting3DSimProjectPath and the method returns without loading
            // anything and with result unchanged.
            if (GlobalRecentlyOpenedService.Instance.Is3DSimVisibility == Visibility.Collapsed)
            {
                LicenseUtility.Waiting3DSimProjectPath = jsonFilePath;
                return;
            }

            if (File.Exists(jsonFilePath))
            {
                // Before parsing, the simulator view is switched to PREVIEW edit mode with list
                // names hidden. The supplied callback ignores the update state.
                var message = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
                DeviceList3DSimulatorObject deviceList3DSimulatorObject =
                    new DeviceList3DSimulatorObject();

                deviceList3DSimulatorObject.ViewSettingObject.EditMode = EditModeType.PREVIEW;
                deviceList3DSimulatorObject.ViewSettingObject.ShowListName = false;
                message.UpdateDeviceList3DSimulatorWpf(deviceList3DSimulatorObject, (state) => { });


                SaveDataSim saveDataSim;
                try
                {
                    saveDataSim = JsonConvert.DeserializeObject<SaveDataSim>(File.ReadAllText(jsonFilePath));
                }
                catch (System.Exception)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                    result = -1;
                    return;
                }

                try
                {
                    // A file containing only a JSON null deserializes to null. This sets result to
                    // -1, and the thrown exception is caught right below and logged, so the method
                    // returns.
                    if (saveDataSim == null)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode, "", "");
                        result = -1;
                        throw new System.InvalidOperationException("Utilities.cs ReadJson_3D saveDataSim is null");
                    }

                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                    return;
                }

                // Projectors saved without a number (ObjNumId 0) are numbered 1, 2, 3 and so on in
                // list order. Numbered ones keep their number and do not advance the counter, so
                // ObjNumIds [0, 5, 0] become [1, 5, 2]. Each projector is registered and gets a
                // ProjectorController keyed by its ObjId.
                int projectorIndex = 0;
                foreach (var obj in saveDataSim.ProjectorList)
                {
                    if (obj.ObjNumId == 0)
                    {
                        projectorIndex++;
                        obj.ObjNumId = projectorIndex;
                    }
                    MasterDataManager.Default.AddObject(obj);
                    ControllerType type = ControllerType.ProjectorController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                // FMP outputs have their ObjType forced to FmpOutput before registration and get
                // no controller of their own. Their adjustment files are applied further down.
                foreach (var obj in saveDataSim.FmpOutputs)
                {
                    obj.ObjType = ObjectTypes.FmpOutput;
                    MasterDataManager.Default.AddObject(obj);
                }

                foreach (var obj in saveDataSim.FmpObjects)
                {
                    MasterDataManager.Default.AddObject(obj);
                    // A ContentOutlineController is created only when the controller already
                    // registered under this ObjId is not an FmpController, so an existing FMP
                    // controller is kept.
                    if (ProjectManager.GetInstance().GetController(obj.ObjId) is not FmpController)
                    {
                        ControllerType type = ControllerType.ContentOutlineController;
                        ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                    }
                }

                // This loop and the ones after it register each object and create one controller
                // of a fixed type per object, keyed by ObjId.
                foreach (var obj in saveDataSim.ContentsOutlineSimObjects)
                {
                    MasterDataManager.Default.AddObject(obj);
                    ControllerType type = ControllerType.ContentOutlineSimController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.CameraObjects)
                {
                    MasterDataManager.Default.AddObject(obj);
                    ControllerType type = ControllerType.CameraController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.StageList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    ControllerType type = ControllerType.StageController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.SceneItemList)
                {
                    // Scene items are only added to the image list. They are neither registered as
                    // objects nor given a controller.
                    MasterDataManager.Default.ScenceItemImageList.Add(obj);
                }

                foreach (var obj in saveDataSim.LightList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    ControllerType type = ControllerType.LightController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.StructureList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    ControllerType type = ControllerType.StructureController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.SceneList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    var type = ControllerType.SceneController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.LedDisplayList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    var type = ControllerType.LedDisplayController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (var obj in saveDataSim.DimensionList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    var type = ControllerType.DimensionController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }


                foreach (var obj in saveDataSim.CollectList)
                {
                    MasterDataManager.Default.AddObject(obj);
                    var type = ControllerType.CollectController;
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                ObservableCollection<TreeNodeViewModel> treeNodeList = new ObservableCollection<TreeNodeViewModel>();
                // Each saved menu entry becomes one tree node. Entries with TreeType Unknown get a
                // default by device type: StageSim for stages and DimensionSim for content
                // outlines.
                foreach (var obj in saveDataSim.MenuDatas)
                {
                    var structureType = StructureTypes.Unknown;
                    if (obj.DeviceType == ObjectTypes.Stage)
                    {
                        if (obj.TreeType == TreeTypes.Unknown)
                        {
                            obj.TreeType = TreeTypes.StageSim;
                        }

                        // For stage entries, the structure type is taken from the first structure
                        // whose ObjId matches the entry's ObjectID. With no match, it stays
                        // Unknown.
                        foreach (var structure in saveDataSim.StructureList)
                        {
                            if (structure.ObjId.Equals(obj.ObjectID))
                            {
                                structureType = structure.StructureType;
                                break;
                            }
                        }
                    }

                    if (obj.DeviceType == ObjectTypes.ContentsOutlineSim || obj.DeviceType == ObjectTypes.ContentsOutline)
                    {
                        if (obj.TreeType == TreeTypes.Unknown)
                        {
                            obj.TreeType = TreeTypes.DimensionSim;
                        }
                    }

                    TreeNodeViewModel dimensionDeviceItem = ConvertObjectTreeNodeToViewModel3D(obj, structureType);
                    treeNodeList.Add(dimensionDeviceItem);
                }

                // CreateLayoutTree is called with the flat node list, and the nodes held in
                // itemsToAdd are appended to the list afterwards.
                CreateLayoutTree(treeNodeList, true);

                foreach (var obj in itemsToAdd)
                {
                    treeNodeList.Add(obj);
                }

                // The four default view nodes are added only when the saved tree has no
                // DimensionSimContent node, so a project that already stores them does not get
                // duplicates.
                if (!treeNodeList.Any(item => item.DeviceType == ObjectTypes.DimensionSimContent))
                {
                    AddContentDimensionViewObject(treeNodeList);
                }

                // The tree goes straight to the left panel's view model when that panel currently
                // shows the 3D device list. Otherwise it is kept in _deviceCollection. If no
                // LeftFloatingWindow is returned, neither happens.
                var leftWindow = App.GetService<LeftFloatingWindow>();
                if (leftWindow != null)
                {
                    if (((FrameworkElement)leftWindow.WorkAreaLeft.Content).DataContext is DeviceList3DSimulatorPageViewModel)
                    {
                        ((DeviceList3DSimulatorPageViewModel)((FrameworkElement)leftWindow.WorkAreaLeft.Content).DataContext).DeviceCollection = treeNodeList;
                    }
                    else
                    {
                        _deviceCollection = treeNodeList;
                    }
                }

                // The right panel is reset to EmptyPage, and a SetToolObjectState message with an
                // empty payload is broadcast.
                PageUtilities.RightPanelNavigatePage("EmptyPage", "", false);
                WeakReferenceMessenger.Default.Send("", MessageToken.SetToolObjectState);
                // Per-output adjustment settings sit beside the project file, so a project in
                // folder P and an output with ObjId X give P\Sim\FMP\X\FmpAdjustSetting.vssfmp.
                // They are applied only when that file exists, parses to a non-null value and the
                // output was registered above.
                foreach (var fmpoutput in saveDataSim.FmpOutputs)
                {
                    string jsonFilePathDir = Path.GetDirectoryName(jsonFilePath) + "\\Sim\\FMP\\" + fmpoutput.ObjId + "\\";
                    string json = jsonFilePathDir + "FmpAdjustSetting.vssfmp";

                    if (File.Exists(json))
                    {
                        var adjustSetting = JsonConvert.DeserializeObject<FmpAdjustSetting>(File.ReadAllText(json));
                        var existFmpOutput =
                            MasterDataManager.Default.FmpOutputList.Where(c => c.ObjId == fmpoutput.ObjId).FirstOrDefault();
                        if (existFmpOutput != null && adjustSetting != null)
                        {
                            SetSimOutPutAdjustSetting(existFmpOutput, adjustSetting, jsonFilePathDir);
                        }
                    }
                }

                // Projector settings follow the same layout under
                // Sim\Projector\<ObjId>\PjAdjustSetting.vsspj and are applied under the same
                // conditions.
                foreach (var pjObject in saveDataSim.ProjectorList)
                {
                    string jsonFilePathDir = Path.GetDirectoryName(jsonFilePath) + "\\Sim\\Projector\\" + pjObject.ObjId + "\\";
                    string json = jsonFilePathDir + "PjAdjustSetting.vsspj";

                    if (File.Exists(json))
                    {
                        var adjustSetting = JsonConvert.DeserializeObject<PjAdjustSetting>(File.ReadAllText(json));
                        var existPjObject =
                            MasterDataManager.Default.ProjectorList.Where(c => c.ObjId == pjObject.ObjId).FirstOrDefault();
                        if (existPjObject != null && adjustSetting != null)
                        {
                            SetPjAdjustSetting(existPjObject, adjustSetting, jsonFilePathDir);
                        }
                    }
                }


                // Builds the 3D objects in a fixed order: the stage first, then every FMP object,
                // then all other objects in the order AllObjectList(true) returns them. If several
                // StageObjects exist, only the last one seen is kept.
                Action createTask = () =>
                {
                    var taskList = new List<BaseObject>();
                    var list = new List<BaseObject>();
                    BaseObject stage = null;

                    foreach (var obj in MasterDataManager.Default.AllObjectList(true))
                    {
                        if (obj is FmpObject)
                        {
                            taskList.Add(obj);
                        }
                        else if (obj is StageObject)
                        {
                            stage = (StageObject)obj;
                        }
                        else
                        {
                            list.Add(obj);
                        }
                    }

                    // stage to first | and insert fmp
                    if (stage != null) taskList.Insert(0, stage);
                    taskList.AddRange(list);

                    bool isComplete = false;
                    // callback walks taskList by index. An index below the count creates that
                    // object and passes callback and the index on, and an index past the end sets
                    // isComplete. The chain moves forward only when callback is invoked again with
                    // a later index.
                    callback = (index) =>
                    {
                        if (index < taskList.Count)
                        {
                            Create3DObject(taskList[index], jsonFilePath, callback, index);
                        }
                        else
                        {
                            isComplete = true;
                        }
                    };

                    // The worker starts the chain at index 0 and polls isComplete every 10 ms.
                    // With an empty taskList it finishes at once. Task.WaitAll keeps createTask
                    // from returning until the chain ends.
                    Task task = Task.Run(() =>
                    {
                        if (taskList.Count > 0)
                        {
                            Create3DObject(taskList[0], jsonFilePath, callback, 0);

                            while (!isComplete)
                            {
                                Thread.Sleep(10);
                            }
                        }
                    });
                    Task.WaitAll(task);
                };
                // createTask is handed to ProgressBarWindow.ShowDialog, which runs the object
                // creation under the progress dialog.
                ProgressBarWindow.ShowDialog(null, createTask, "", "", false, "", null);
            }
        }

        /// <summary>
        /// Appends the four default view nodes in the order 3D, Top, Front, Side. The 3D node
        /// carries DeviceType DimensionSimContent, which is the type the caller checks to avoid
        /// adding the set twice.
        /// </summary>
        private static void AddContentDimensionViewObject(ObservableCollection<TreeNodeViewModel> treeNodeList)
        {
            TreeNodeViewModel view3D = CreateDimensionViewTreeNodeViewModel("3D View", ViewPortType.View3D);
            TreeNodeViewModel topView = CreateDimensionViewTreeNodeViewModel("Top View", ViewPortType.TOP);
            TreeNodeViewModel frontView = CreateDimensionViewTreeNodeViewModel("Front View", ViewPortType.FORWARD);
            TreeNodeViewModel sideView = CreateDimensionViewTreeNodeViewModel("Side View", ViewPortType.LEFT);
            treeNodeList.Add(view3D);
            treeNodeList.Add(topView);
            treeNodeList.Add(frontView);
            treeNodeList.Add(sideView);
        }

        /// <summary>
        /// Builds a view node with no object behind it: an empty ObjectID, an empty child list and
        /// TreeType DimensionView. DeviceType follows the viewport: View3D gives
        /// DimensionSimContent, TOP gives DimensionTopView, FORWARD gives DimensionFrontView and
        /// LEFT gives DimensionSideView. Any other viewport leaves DeviceType at the value a new
        /// TreeNodeViewModel has.
        /// </summary>
        private static TreeNodeViewModel CreateDimensionViewTreeNodeViewModel(string Name, ViewPortType viewType)
        {
            TreeNodeViewModel viewTreeNodeViewModel = new TreeNodeViewModel();
            viewTreeNodeViewModel.ObjectID = string.Empty;
            viewTreeNodeViewModel.DeviceName = Name;
            viewTreeNodeViewModel.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            viewTreeNodeViewModel.TreeType = TreeTypes.DimensionView;
            switch (viewType)
            {
                case ViewPortType.View3D:
                    viewTreeNodeViewModel.DeviceType = ObjectTypes.DimensionSimContent;
                    break;
                case ViewPortType.TOP:
                    viewTreeNodeViewModel.DeviceType = ObjectTypes.DimensionTopView;
                    break;
                case ViewPortType.FORWARD:
                    viewTreeNodeViewModel.DeviceType = ObjectTypes.DimensionFrontView;
                    break;
                case ViewPortType.LEFT:
                    viewTreeNodeViewModel.DeviceType = ObjectTypes.DimensionSideView;
                    break;
            }

            return viewTreeNodeViewModel;
        }
    }
}
