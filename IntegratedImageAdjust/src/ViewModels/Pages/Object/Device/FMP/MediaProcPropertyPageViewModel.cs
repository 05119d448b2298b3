/*
 * Backs a property page for a media processor. It loads the stored processor from the master data
 * manager into model, output-mode and resolution selections, lists the processor's outputs, and
 * offers projectors that each output can be linked to. Any change of model, mode or resolution
 * goes through SelectChange, which deletes and recreates every output object, resizes rendering
 * and refreshes the projector list. Linking an output to a projector updates the projector's
 * ParentId, the output's stored projector id, the content-area layout that holds the output and
 * the native render connection, then notifies other views through the messenger and
 * UpdateObjectMsg. Loaded fills the page state that the commands then work on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using IIAController;
using GarvoLio.Data;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// Filename : MediaProcPropertyPageViewModel.cs
    /// Summary : Property Page of Media Processor
    /// 
    /// </summary>
    public partial class MediaProcPropertyPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Processor object fetched once in the constructor with ObjectId as it is at that moment;
        /// Loaded and SelectChange fetch their own copy, while LinkedToDevice, LoadDeviceList and
        /// SelectChange's final step use this cached reference.
        /// </summary>
        private FmpObject fmpobject;
        /// <summary>
        /// Message helper that pushes link changes to the WPF side: UpdateFMPLinkPJWPF after a
        /// single link changes and ClearFMPLinkPJWPF after all outputs are rebuilt.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Gets or sets the device name.
        /// </summary>
        [ObservableProperty] private string _deviceName = String.Empty;

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        [ObservableProperty] private string _ipAddress = String.Empty;

        /// <summary>
        /// Gets or sets the list fmp.
        /// </summary>
        [ObservableProperty] public ObservableCollection<MediaProcFMPModel.FMPDevice> _listFMP = MediaProcFMPModel.GetMediaProcFMPModelList();

        /// <summary>
        /// Gets or sets the select fmp.
        /// </summary>
        [ObservableProperty] public MediaProcFMPModel.FMPDevice _selectFMP;

        /// <summary>
        /// Gets or sets the select fmpindex.
        /// </summary>
        [ObservableProperty] public int _selectFMPIndex;

        /// <summary>
        /// Gets or sets the list mode.
        /// </summary>
        [ObservableProperty] public ObservableCollection<MediaProcFMPModel.OutputMode> _listMode;

        /// <summary>
        /// Gets or sets the select mode.
        /// </summary>
        [ObservableProperty] public MediaProcFMPModel.OutputMode _selectMode;

        /// <summary>
        /// Gets or sets the select modeindex.
        /// </summary>
        [ObservableProperty] public int _selectModeIndex;

        /// <summary>
        /// Gets or sets the list resolution.
        /// </summary>
        [ObservableProperty] public ObservableCollection<string> _listResolution;

        /// <summary>
        /// Gets or sets the select resolution.
        /// </summary>
        [ObservableProperty] public string _selectResolution;

        /// <summary>
        /// Gets or sets the select resolutionindex.
        /// </summary>
        [ObservableProperty] public int _selectResolutionIndex;
        private bool _selectingFlg = false;

        /// <summary>
        /// Gets or sets the fmpisenabled.
        /// </summary>
        [ObservableProperty] public bool _fMPIsEnabled = true;

        /// <summary>
        /// Gets or sets the fmp output list.
        /// </summary>
        [ObservableProperty] private ObservableCollection<FmpOutputItem> _fmpOutputList = new ObservableCollection<FmpOutputItem>();

        /// <summary>
        /// Gets or sets the fmp output.
        /// </summary>
        [ObservableProperty] public FmpOutputItem _fmpOutput;

        /// <summary>
        /// Gets or sets the device list.
        /// </summary>
        [ObservableProperty] private ObservableCollection<DeviceInfoItem> _deviceList = new ObservableCollection<DeviceInfoItem>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MediaProcPropertyPageViewModel()
        {
            IsActive = true;
            fmpobject = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// LoadedCommand Function to Initially Load or Update Data
        /// </summary>
        /// <param name="obj">obj</param>
        [RelayCommand]
        public void Loaded(object obj)
        {
            // IsInit is held true for the whole load and cleared only at the end, so anything that
            // checks it during the property sets below sees a load in progress.
            IsInit = true;
            // Load Data from Data Manager
            FmpObject fmpinfo = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (fmpinfo != null)
            {
                DeviceName = fmpinfo.FmpInfo.DeviceName;
                IpAddress = fmpinfo.FmpInfo.IpAddress;
                // Matches the stored model name against the catalogue by Name; when nothing
                // matches, the mode and resolution selections are left as they were.
                int index = ListFMP.ToList().FindIndex(item => item.Name == fmpinfo.FmpInfo.ModelName);
                if (index >= 0)
                {
                    // SelectFMP is read right after this, so the code relies on SelectFMP already
                    // following SelectFMPIndex at that point.
                    SelectFMPIndex = index;
                    ListMode = new ObservableCollection<MediaProcFMPModel.OutputMode>(SelectFMP.OutputModeList);
                    // Mode strings are parsed as integers and compared with the stored output
                    // count; an OutputNum of 4 selects the mode whose Mode is "4".
                    int outputIndex = SelectFMP.OutputModeList.FindIndex(item => int.Parse(item.Mode) == fmpinfo.OutputNum);
                    if (outputIndex >= 0)
                    {
                        SelectModeIndex = outputIndex;
                        ListResolution = new ObservableCollection<string>(SelectMode.ResolutionList);
                        // The resolution is read from the first output only, because SelectChange
                        // gives every output the same resolution; this expects at least one stored
                        // output id.
                        FmpOutput fmpOutputObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpinfo.FmpOutputs[0]);
                        // Resolution entries are "WIDTHxHEIGHT" strings split on "x": "1920x1080"
                        // matches an output whose width is 1920 and height is 1080.
                        int resolutionIndex = SelectMode.ResolutionList.FindIndex(item => int.Parse(item.Split("x")[0]) == fmpOutputObject.FmpInfo.ResolutionInfo.Width && int.Parse(item.Split("x")[1]) == fmpOutputObject.FmpInfo.ResolutionInfo.Height);
                        if (resolutionIndex >= 0)
                        {
                            SelectResolutionIndex = resolutionIndex;
                        }
                    }
                }

                // Rebuilds the output rows from scratch; outputs missing from master data, or for
                // which GetFmpOutputIndex gives a negative index, are left out.
                FmpOutputList.Clear();
                for (int i = 0; i < fmpinfo.FmpOutputs.Count; i++)
                {
                    FmpOutput fmpOutputObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpinfo.FmpOutputs[i]);
                    if (fmpOutputObject != null && GetFmpOutputIndex(fmpOutputObject.ObjId) >= 0)
                    {
                        FmpOutputItem fmpOutput = new FmpOutputItem();
                        fmpOutput.FmpOutputId = fmpOutputObject.ObjId;
                        fmpOutput.FmpOutputName = fmpOutputObject.ObjName;
                        fmpOutput.IsShow = fmpOutputObject.FmpInfo.IsShow;
                        fmpOutput.IsEnable = fmpOutputObject.FmpInfo.IsEnable;
                        // Both ids start equal; oldprojctionId keeps the currently linked
                        // projector so LinkedToDevice can unlink it when another one is chosen.
                        fmpOutput.oldprojctionId = fmpOutputObject.FmpOutputProjectorId;
                        fmpOutput.ProjctionId = fmpOutputObject.FmpOutputProjectorId;
                        // The show toggle is enabled only while the output has no projector
                        // linked.
                        if (string.IsNullOrEmpty(fmpOutputObject.FmpOutputProjectorId))
                        {
                            fmpOutput.ShowIsEnabled = true;
                        }
                        else
                        {
                            fmpOutput.ShowIsEnabled = false;
                        }
                        FmpOutputList.Add(fmpOutput);
                    }
                }
            }

            // Set when any output of this processor appears as a device id in a projector layout
            // of any SIM content area; the model controls are then disabled, because those
            // controls rebuild every output.
            bool removeMDPFlg = false;

            foreach (ContentsOutlineSimObject cont in IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true))
            {
                // The inner break leaves only the output loop, so this check ends the content-area
                // loop on its next pass.
                if (removeMDPFlg) break;

                // The null-conditional count makes the comparison false when fmpinfo is null, so
                // the loop is skipped without throwing.
                for (int i = 0; i < fmpinfo?.FmpOutputs.Count; i++)
                {
                    FmpOutput fmpOutputObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpinfo.FmpOutputs[i]);
                    if (fmpOutputObject != null)
                    {
                        removeMDPFlg = cont.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(fmpOutputObject.ObjId)));
                        if (removeMDPFlg)
                        {
                            break;
                        }
                    }
                }
            }

            if (removeMDPFlg)
            {
                FMPIsEnabled = false;
            }
            else
            {
                FMPIsEnabled = true;
            }

            // Runs after FmpOutputList is rebuilt because it hides projectors that are already
            // linked to one of those rows.
            LoadDeviceList();

            IsInit = false;
        }

        /// <summary>
        /// InitModelDataCommand
        /// </summary>
        [RelayCommand]
        public void InitModelData()
        {
            // Resets to the first model and its first mode, then recreates every output through
            // SelectChange with whatever SelectResolution currently holds.
            _selectingFlg = true;
            // Init to Select the first item
            SelectFMPIndex = 0;
            // As in Loaded, SelectFMP must already reflect index 0 when it is read here.
            ListMode = new ObservableCollection<MediaProcFMPModel.OutputMode>(SelectFMP.OutputModeList);
            SelectModeIndex = 0;

            if (_selectingFlg)
            {
                SelectChange();
                _selectingFlg = false;
            }
        }

        /// <summary>
        /// ChangeShowCommand
        /// </summary>
        [RelayCommand]
        private void ChangeShow(FmpOutputItem param)
        {
            // param.IsShow already holds the requested state; this method either applies it to the
            // stored output or reverts it.
            FmpOutput fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(param.FmpOutputId) as FmpOutput;
            if (fmpOutputObject == null)
            {
                return;
            }
            // Hiding is refused for an output linked to a SIM content area: the row is set back to
            // shown, a warning appears and the stored output stays unchanged.
            if (!param.IsShow && IIAController.Controller.MasterDataManager.Default.FmpOutputIsLinkedSim(param.FmpOutputId))
            {
                // The row is looked up by id in FmpOutputList, and only the first match is reset.
                foreach(FmpOutputItem item in FmpOutputList)
                {
                    if(item.FmpOutputId == param.FmpOutputId)
                    {
                        item.IsShow = true;
                        break;
                    }
                }
                MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content", "", "");
                return;
            }

            fmpOutputObject.FmpInfo.IsShow = param.IsShow;

            FmpOutputShowMessage fmpOutputShowMessage = new FmpOutputShowMessage();
            fmpOutputShowMessage.FmpOutputId = fmpOutputObject.ObjId;
            fmpOutputShowMessage.IsShow = fmpOutputObject.FmpInfo.IsShow;

            // Enable state follows show state on both the stored output and the row: hiding
            // disables, showing enables.
            if (!param.IsShow)
            {
                fmpOutputObject.FmpInfo.IsEnable = param.IsEnable = false;
            }
            else
            {
                fmpOutputObject.FmpInfo.IsEnable = param.IsEnable = true;
            }
            // Sent after both the stored flags and the row are updated; the message carries only
            // the output id and IsShow.
            WeakReferenceMessenger.Default.Send(fmpOutputShowMessage);
        }

        /// <summary>
        /// LinkedToDeviceCommand
        /// </summary>
        [RelayCommand]
        public void LinkedToDevice(object obj)
        {
            // obj is the chosen projector row, and the "---" entry with an empty DeviceID means
            // unlink. Nothing happens unless an output row is selected and the chosen item is a
            // DeviceInfoItem.
            DeviceInfoItem curProjector = obj as DeviceInfoItem;
            List<ContentsOutlineSimObject> contentList = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
            if (FmpOutput != null)
            {
                FmpOutputItem fmpOutPut = FmpOutputList.FirstOrDefault(item => item.FmpOutputId == FmpOutput.FmpOutputId);

                if (fmpOutPut != null && curProjector != null)
                {
                    var oldprojctionId = fmpOutPut.oldprojctionId;
                    var newprojctionId = curProjector.DeviceID;

                    // The controller and index locate the native virtual output for this row
                    // inside IFmpVirtualOutputList.
                    FmpController fmpController = GetFmpControllerByOutput(fmpOutPut.FmpOutputId);
                    int index = GetFmpOutputIndex(fmpOutPut.FmpOutputId);

                    // When both ids are empty there is nothing to unlink or link, so only the row
                    // and the stored id are updated further down.
                    if (!string.IsNullOrEmpty(oldprojctionId) || !string.IsNullOrEmpty(newprojctionId))
                    {
                        // Projector link to SIM Area start
                        FmpOutLinkToContenArea param = new FmpOutLinkToContenArea();
                        param.ContentAreaId = this.ObjectId;
                        if (!string.IsNullOrEmpty(oldprojctionId))
                        {
                            // Unlink step for the previous projector: its ParentId is cleared and
                            // a LinkTo = false message goes out on the SIM link token. It runs
                            // even when the same projector is picked again, which the link step
                            // then restores.
                            param.LinkTo = false;
                            
                            param.FmpOutputId = fmpOutPut.FmpOutputId;
                            param.FmpPorjectorOutputId = oldprojctionId;
                            ((ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(oldprojctionId)).ParentId = "";
                            WeakReferenceMessenger.Default.Send<FmpOutLinkToContenArea, string>(param, MessageToken.FMPProjectorOutLinkToContenAreaSim);

                            // Detaches the virtual projector from this native output; the renderer
                            // itself is reset only in the else branch below, when no new projector
                            // is chosen.
                            fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[index].IIAPjVirtual = null;
                            // Rendering 비디오 연결 끊기

                            bool findContArea = false;
                            // Finds the first layout, in any content area, whose DevicseID holds
                            // this output and removes the old projector from that layout's
                            // DevicseSubID.
                            foreach (ContentsOutlineSimObject cont in contentList)
                            {
                                for (int j = 0; j < cont.PjLayoutInfo.PjLayoutList.Count; j++)
                                {
                                    int pos = cont.PjLayoutInfo.PjLayoutList[j].DevicseID.IndexOf(fmpOutPut.FmpOutputId);
                                    if (pos != -1)
                                    {
                                        findContArea = true;

                                        if (cont.PjLayoutInfo.PjLayoutList[j].DevicseSubID.Contains(oldprojctionId))
                                        {
                                            cont.PjLayoutInfo.PjLayoutList[j].DevicseSubID.Remove(oldprojctionId);
                                        }

                                        // Every camera layout of that content area is marked as
                                        // not grid-detected once its projector set changes.
                                        cont.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => { item.IsDetectGridDone = false; });
                                        break;
                                    }
                                }

                                if (findContArea)
                                {
                                    break;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(newprojctionId))
                        {
                            // The new projector takes this output's id as its ParentId, which
                            // LoadDeviceList reads to decide whether the projector may still be
                            // offered.
                            param.LinkTo = true;

                            param.FmpOutputId = fmpOutPut.FmpOutputId;
                            param.FmpPorjectorOutputId = newprojctionId;
                            ((ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(newprojctionId)).ParentId = fmpOutPut.FmpOutputId;
                            WeakReferenceMessenger.Default.Send<FmpOutLinkToContenArea, string>(param, MessageToken.FMPProjectorOutLinkToContenAreaSim);
                            // The native render link is made only when a ProjectorController
                            // exists for the projector; the layout update below runs either way.
                            ProjectorController projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, newprojctionId) as ProjectorController;
                            if (projectorController != null)
                            {
                                // Rendering 비디오 연결
                                IIAImageProviderNative iiaImageProviderNative = new IIAImageProviderNative();
                                // InitLibrary and FinishLibrary bracket the native call: the
                                // handle from InitLibrary is passed to ImageRender_SetRenderIF and
                                // then handed to FinishLibrary.
                                IntPtr ptrfmp = iiaImageProviderNative.InitLibrary();
                                // Routes the output's image renderer into the projector's
                                // renderer, and the output also records the projector's virtual
                                // device.
                                iiaImageProviderNative.ImageRender_SetRenderIF(ptrfmp, fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[index].ImageRender, projectorController.iiaPjVirtualDevice.ImageRender);
                                fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[index].IIAPjVirtual = projectorController.iiaPjVirtualDevice;
                                iiaImageProviderNative.FinishLibrary(ptrfmp);
                            }

                            bool findCont = false;
                            foreach (ContentsOutlineSimObject cont in contentList)
                            {
                                for (int j = 0; j < cont.PjLayoutInfo.PjLayoutList.Count; j++)
                                {
                                    // Keeps DevicseSubID aligned with DevicseID: an output at
                                    // position 2 in DevicseID gets its projector at position 2 in
                                    // DevicseSubID.
                                    int pos = cont.PjLayoutInfo.PjLayoutList[j].DevicseID.IndexOf(fmpOutPut.FmpOutputId);
                                    if (pos != -1)
                                    {
                                        findCont = true;

                                        // Insert the new projection ID at the same position
                                        cont.PjLayoutInfo.PjLayoutList[j].DevicseSubID.Insert(pos, newprojctionId);
                                        break;
                                    }
                                }
                                if (findCont)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // No new projector: the output's renderer is pointed at IntPtr.Zero,
                            // which cuts the render link left by the previous projector.
                            IIAImageProviderNative iiaImageProviderNative = new IIAImageProviderNative();
                            IntPtr ptrfmp = iiaImageProviderNative.InitLibrary();
                            iiaImageProviderNative.ImageRender_SetRenderIF(ptrfmp, fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[index].ImageRender, IntPtr.Zero);
                            iiaImageProviderNative.FinishLibrary(ptrfmp);
                        }
                    }

                    // Both ids now equal the chosen projector id, so the next change unlinks it;
                    // choosing "---" stores an empty id.
                    fmpOutPut.oldprojctionId = curProjector.DeviceID;
                    fmpOutPut.ProjctionId = curProjector?.DeviceID;

                    FmpOutput output = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutPut.FmpOutputId);
                    if (output != null)
                    {
                        // Stores the link on the output object, where Loaded and LoadDeviceList
                        // read it.
                        output.FmpOutputProjectorId = fmpOutPut.ProjctionId;
                    }

                    // The show toggle is enabled only when the output ends up without a projector,
                    // the same rule Loaded uses.
                    if (string.IsNullOrEmpty(output?.FmpOutputProjectorId))
                    {
                        fmpOutPut.ShowIsEnabled = true;
                    }
                    else
                    {
                        fmpOutPut.ShowIsEnabled = false;
                    }

                    if (!string.IsNullOrEmpty(oldprojctionId) || !string.IsNullOrEmpty(newprojctionId))
                    {
                        // Setting WPF
                        if (fmpobject != null)
                        {
                            // The WPF side gets the old and new projector ids only when a link was
                            // involved, and only if the processor was found at construction.
                            updateObjectMsg.UpdateFMPLinkPJWPF(oldprojctionId, newprojctionId, fmpobject.ObjId, v => { });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LoadDeviceListCommand
        /// </summary>
        [RelayCommand]
        public void LoadDeviceList()
        {
            // Get All Projector Info
            foreach (var device in IIAController.Controller.MasterDataManager.Default.AllObjectList(true).FindAll(o => o.ObjType == ObjectTypes.DEVICE))
            {
                // Projectors already in DeviceList are skipped; this method only adds entries and
                // never removes earlier ones.
                if (!DeviceList.ToList().Exists(o => o.DeviceID == device.ObjId))
                {
                    if (device.ObjType == ObjectTypes.DEVICE)
                    {
                        // proFound ends true when the projector must not be offered: it is a
                        // layout device of a SIM content area, or it is a linked sub-device there
                        // without going through one of this processor's outputs.
                        bool proFound = false;
                        
                        foreach (ContentsOutlineSimObject cont in IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true))
                        {
                            // A projector listed directly as a layout device belongs to the SIM
                            // area itself.
                            proFound = cont.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(device.ObjId)));
                            if (proFound)
                            {
                                // Projector of SIM Area
                                break;
                            }
                            proFound = cont.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseSubID.Any(j => j.Equals(device.ObjId)));
                            if (proFound)
                            {
                                // Cur MDP has Linked to Projector
                                bool fromSimMdp = cont.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(device.ParentId)));
                                bool fromOtherMdp = false;
                                if(fmpobject != null)
                                {
                                    fromOtherMdp = fmpobject.FmpOutputs.Any(x => x.Equals(device.ParentId));
                                }
                                else
                                {
                                    fromOtherMdp = false;
                                }
                                // Only when the projector's parent output is a layout device of
                                // this area and also one of this processor's outputs does it stay
                                // available; otherwise proFound stays true and the search stops.
                                if (!(fromSimMdp && fromOtherMdp))
                                {
                                    // Projector Linked to SIM Area's MDP Can't use for Other MDP Link
                                    break;
                                }
                                else
                                {
                                    proFound = false;
                                }
                            }
                        }

                        // Excludes projectors already held by an output of any other processor,
                        // checked through each output's stored FmpOutputProjectorId.
                        bool linkedToMDP = false;
                        foreach (FmpObject tempfmp in IIAController.Controller.MasterDataManager.Default.FmpObjectList(true))
                        {
                            if (!tempfmp.ObjId.Equals(this.ObjectId))
                            {
                                for (int j = 0; j < tempfmp.FmpOutputs.Count; j++)
                                {
                                    if(((FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(tempfmp.FmpOutputs[j])).FmpOutputProjectorId.Equals(device.ObjId))
                                    {
                                        linkedToMDP = true;
                                        break;
                                    }
                                }
                                if (linkedToMDP)
                                {
                                    break;
                                }
                            }
                        }
                            

                        // The existence check is repeated before adding; every new row starts as
                        // shown, and the visibility pass below may hide it.
                        if (!DeviceList.ToList().Exists(o => o.DeviceID == device.ObjId)  && !proFound && !linkedToMDP)
                        {
                            DeviceInfoItem newItem = new DeviceInfoItem();
                            newItem.DeviceID = device.ObjId;
                            newItem.DeviceName = device.ObjName;
                            newItem.ResolutionInfo.Width = (int)((ProjectorObject)device).ProjectorInfo.ResolutionWidth;
                            newItem.ResolutionInfo.Height = (int)((ProjectorObject)device).ProjectorInfo.ResolutionHeight;
                            newItem.IsShow = true;
                            DeviceList.Add(newItem);
                        }
                    }
                }
            }
            // check every projector to be linked
            foreach (var item in DeviceList)
            {
                // The "---" placeholder with an empty id is always shown.
                if (string.IsNullOrEmpty(item.DeviceID))
                {
                    item.IsShow = true;
                    continue;
                }
                // A projector already linked to one of this processor's output rows is hidden, so
                // one projector cannot be picked for two outputs.
                if (FmpOutputList.ToList().Exists(o => o.ProjctionId == item.DeviceID))
                {
                    item.IsShow = false;
                }
                else
                {
                    item.IsShow = true;
                }
            }

            // Makes sure a "---" entry with an empty id comes first: it is inserted when the first
            // row is a real projector and added when the list is empty; if it is already first,
            // nothing changes.
            if (DeviceList.Count > 0)
            {
                if (!string.IsNullOrEmpty(DeviceList[0].DeviceID))
                {
                    DeviceInfoItem firstItem = new DeviceInfoItem();
                    firstItem.DeviceID = string.Empty;
                    firstItem.DeviceName = "---";
                    firstItem.IsShow = true;
                    DeviceList.Insert(0, firstItem);
                }
            }
            else if (DeviceList.Count == 0)
            {
                DeviceInfoItem firstItem = new DeviceInfoItem();
                firstItem.DeviceID = string.Empty;
                firstItem.DeviceName = "---";
                firstItem.IsShow = true;
                DeviceList.Add(firstItem);
            }
        }

        /// <summary>
        /// SelectFMPChangeCommand
        /// </summary>
        [RelayCommand]
        public void SelectFMPChange()
        {
            // Ignores a cleared selection; otherwise it lists the new model's modes, selects the
            // first one and recreates all outputs through SelectChange.
            if (SelectFMP == null)
            {
                return;
            }
            _selectingFlg = true;
            // Init to Select the first item
            ListMode = new ObservableCollection<MediaProcFMPModel.OutputMode>(SelectFMP.OutputModeList);
            SelectModeIndex = 0;

            if (_selectingFlg)
            {
                SelectChange();
                _selectingFlg = false;
            }
        }

        /// <summary>
        /// SelectModeChangeCommand
        /// </summary>
        [RelayCommand]
        public void SelectModeChange()
        {
            // Ignores a cleared selection; otherwise it rebuilds the resolution list for the
            // chosen mode, selects its first entry and recreates every output.
            if (SelectMode == null)
            {
                return;
            }
            _selectingFlg = true;
            // Init to Select the first item
            ListResolution = new ObservableCollection<string>(SelectMode.ResolutionList);
            SelectResolutionIndex = 0;
            if (_selectingFlg)
            {
                SelectChange();
                _selectingFlg = false;
            }
        }

        /// <summary>
        /// SelectResolutionChangeCommand
        /// </summary>
        [RelayCommand]
        public void SelectResolutionChange()
        {
            // A resolution change on its own also recreates every output rather than only resizing
            // them.
            if (SelectResolution == null)
            {
                return;
            }
            _selectingFlg = true;

            if (_selectingFlg)
            {
                SelectChange();
                _selectingFlg = false;
            }
        }

        /// <summary>
        /// property changed method override
        /// </summary>
        /// <param name="e">Event Args</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// OnActivated Method Override
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
        }

        /// <summary>
        /// OnDeactivated Method Override
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }


        /// <summary>
        /// UpdateShowData Method Override
        /// </summary>
        /// <param name="message">message</param>
        public override void UpdateShowData(string message)
        {
            base.UpdateShowData(message);
        }

        /// <summary>
        /// getPjLayout
        /// </summary>
        /// <param name="deviceID">deviceID</param>
        /// <returns>object</returns>
        private PjLayout getPjLayout(string deviceID)
        {
            PjLayout layout = null;
            ContentsOutlineObject contentArea = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (contentArea != null)
            {
                layout = contentArea.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return layout;
        }

        private string getLinkedDeviceShowName(string deviceID)
        {
            string device = string.Empty;
            BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID);
            if (obj != null)
            {
                switch (obj.ObjType)
                {
                    case ObjectTypes.DEVICE:
                        {
                            device = obj.ObjName;
                            break;
                        }
                    case ObjectTypes.CHANEL:
                        {
                            device = IIAController.Controller.MasterDataManager.Default.GetObject(obj.ParentId).ObjName + " - " + obj.ObjName;
                            break;
                        }
                    default:
                        break;
                }
            }
            return device;
        }

        /// <summary>
        /// CreateFmpOutput
        /// </summary>
        /// <param name="objectParam">objectParam</param>
        /// <param name="objectId">objectId</param>
        /// <returns>object</returns>
        private FmpOutput CreateFmpOutput(BaseObject objectParam, string objectId)
        {
            // Builds a bare output object with the given id and CHANEL type and registers an
            // FmpController under that same id; the caller sets parent, name and resolution and
            // adds it to master data.
            FmpOutput fmpOutput = new FmpOutput();
            fmpOutput.ObjId = objectId;
            fmpOutput.ObjType = ObjectTypes.CHANEL;
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.FmpController, objectId);

            return fmpOutput;
        }

        /// <summary>
        /// Recreates all outputs of the processor from the current model, mode and resolution. For
        /// example, Mode "2" with resolution "1920x1080" yields two new outputs, "Output1" and
        /// "Output2", each 1920 by 1080 with fresh GUID ids, while the previous outputs and their
        /// rows are discarded.
        /// </summary>
        private void SelectChange()
        {
            FmpObject fmpObject = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);

            // OutputNum is parsed from the mode string and sets how many outputs are created
            // below.
            fmpObject.OutputNum = uint.Parse(SelectMode.Mode);
            // Clear Corridinator Data
            foreach (string key in fmpObject.FmpOutputs)
            {
                // Old outputs are deleted from master data first; FmpOutputs still holds their
                // ids, so the stop loop below still uses the old count.
                IIAController.Controller.MasterDataManager.Default.DeleteObject(key);
            }

            FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObject.ObjId);
            for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
            {
                // Rendering is stopped per output index on the processor's controller, which is
                // looked up by the processor id.
                fmpController.StopRendering(i);
            }
            // The id list is cleared only after both loops have used the old count.
            fmpObject.FmpOutputs.Clear();

            fmpObject.FmpInfo.ModelName = SelectFMP.Name;
            // Insert Corridinator Data
            for (int i = 0; i < fmpObject.OutputNum; i++)
            {

                FmpOutput output = new FmpOutput();

                string outputId = Guid.NewGuid().ToString();
                FmpOutput fmpOutputObject = CreateFmpOutput(output, outputId);

                // Each new output is tied to this processor through ParentId and named by its
                // 1-based position.
                fmpOutputObject.ParentId = fmpObject.ObjId;
                fmpOutputObject.TreeType = TreeTypes.MAINTREE;
                fmpOutputObject.Is3DObject = true;

                fmpOutputObject.ObjName = "Output" + (i + 1);
                fmpOutputObject.FmpInfo.ModelName = fmpObject.FmpInfo.ModelName;
                fmpOutputObject.FmpInfo.ResolutionInfo = new Resolution();
                fmpOutputObject.FmpInfo.ResolutionInfo.Width = int.Parse(this.SelectResolution.Split("x")[0]);
                fmpOutputObject.FmpInfo.ResolutionInfo.Height = int.Parse(this.SelectResolution.Split("x")[1]);

                fmpObject.FmpOutputs.Add(fmpOutputObject.ObjId);

                IIAController.Controller.MasterDataManager.Default.AddObject(fmpOutputObject);
            }
            // Rows are rebuilt from the newly created outputs with the same filter Loaded uses.
            FmpOutputList.Clear();
            for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
            {
                FmpOutput fmpOutputObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);
                if (fmpOutputObject != null && GetFmpOutputIndex(fmpOutputObject.ObjId) >= 0)
                {
                    FmpOutputItem fmpOutput = new FmpOutputItem();
                    fmpOutput.FmpOutputId = fmpOutputObject.ObjId;
                    fmpOutput.FmpOutputName = fmpOutputObject.ObjName;
                    fmpOutput.IsShow = fmpOutputObject.FmpInfo.IsShow;
                    fmpOutput.IsEnable = fmpOutputObject.FmpInfo.IsEnable;
                    fmpOutput.oldprojctionId = fmpOutputObject.FmpOutputProjectorId;
                    fmpOutput.ProjctionId = fmpOutputObject.FmpOutputProjectorId;
                    FmpOutputList.Add(fmpOutput);
                }
            }

            // Resolution Render
            for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
            {
                // The controller's render size is updated for each new output index with the
                // selected width and height.
                fmpController.UpdateResolution(i, int.Parse(this.SelectResolution.Split("x")[0]), int.Parse(this.SelectResolution.Split("x")[1]));
            }
            // Refreshes the projector list so projectors are shown or hidden against the new rows.
            LoadDeviceList();

            // Broadcasts the processor id on the FMPUpdateFmpOutPutSim token after all outputs
            // exist in master data.
            WeakReferenceMessenger.Default.Send<string, string>(fmpObject.ObjId, MessageToken.FMPUpdateFmpOutPutSim);

            if (fmpobject != null)
            {
                // The WPF-side links for this processor are then cleared, as every output it had
                // was replaced.
                updateObjectMsg.ClearFMPLinkPJWPF(fmpobject.ObjId, v => { });
            }
        }
    }
}
