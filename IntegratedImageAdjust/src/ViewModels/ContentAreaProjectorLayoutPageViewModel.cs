/*
 * Backs a projector layout page for one content area. It exposes observable layout settings: align
 * or free layout, horizontal and vertical unit counts with their number-box limits, overlap
 * amounts and orientation. It also holds the linked-device collection and the projector lists. The
 * content object is looked up from master data once, at construction. On activation it subscribes
 * to messenger tokens, and only some of them depend on the canvas being visible. The handlers
 * reload projectors, or reorder or unlink devices. After any link-list change, every camera layout
 * of the content is reset so grid detection and projector filtering start again.
 */
namespace LorviZa.ViewModels;

using log4net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Model;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.ViewModels.Contents;
using System.Timers;

public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Fetched once from CommunicationMsgManager in the constructor.
    /// </summary>
    private CommunicationMsg.ContentAreaMsg updateObjectMsg;

    /// <summary>
    /// Set in the constructor only when master data returns a ContentsOutlineSimObject for
    /// ObjectId; RefreshLinkDeviceList reaches its CamLayoutInfo to reset camera layouts.
    /// </summary>
    private ContentsOutlineSimObject? contents;

    [ObservableProperty]
    private bool _isFreeLayoutType;

    [ObservableProperty]
    private bool _isEnablePixelH;

    [ObservableProperty]
    private bool _isEnablePixelV;

    [ObservableProperty]
    private bool _isAlignLayoutType = true;

    [ObservableProperty]
    private int _horUnits = 1;

    [ObservableProperty]
    private int _verUnits = 1;

    /// <summary>
    /// Lower and upper bounds offered to the unit number boxes; both axes start at 1 to 19.
    /// </summary>
    [ObservableProperty]
    private int _numberBoxMinHorUnits = 1;

    [ObservableProperty]
    private int _numberBoxMaxHorUnits = 19;

    [ObservableProperty]
    private int _numberBoxMinVerUnits = 1;

    [ObservableProperty]
    private int _numberBoxMaxVerUnits = 19;

    [ObservableProperty]
    private int _stacks = 1;

    [ObservableProperty]
    private int _minHorUnits = 1;

    /// <summary>
    /// Plain fields, separate from the generated HorUnits, VerUnits and Stacks properties, which
    /// are backed by the underscore fields and raise change notification.
    /// </summary>
    private int horUnits;
    private int verUnits;
    private int stacks;

    [ObservableProperty]
    private ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode _orientationModeSelectIndex;

    [ObservableProperty]
    private ObservableCollection<ContentsDeviceLinkItem> _linkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();

    [ObservableProperty]
    private List<DeviceInfoItem> _deviceList = new();

    [ObservableProperty]
    private KeyValuePair<int, string> _orientation;

    [ObservableProperty]
    private double _overlapHorNum;

    [ObservableProperty]
    private double _overlapHorNumPixel;

    [ObservableProperty]
    private double _maxOverlapHorNumPixel;

    [ObservableProperty]
    private double _overlapVerNum;

    [ObservableProperty]
    private double _overlapVerNumPixel;

    [ObservableProperty]
    private double _maxOverlapVerNumPixel;

    /// <summary>
    /// Public fields rather than observable properties, so assigning them notifies no binding.
    /// </summary>
    public double height = 2160;
    public double width = 3840;

    [ObservableProperty]
    DeviceInfoItem _deviceSelectItem;

    public Dictionary<string, ProjectorSettingValue> _projectorSettingDic = new();

    public Dictionary<string, ProjectorSettingValue> _projectorCurrentSettingDic = new();

    [ObservableProperty]
    private string _regAllPjLayoutText;

    [ObservableProperty]
    private ObservableCollection<PjLayoutViewModel> _pjLayouts = new ObservableCollection<PjLayoutViewModel>();
    private int _regPjLayoutNum;
    /// <summary>
    /// Hand-written instead of generated because each set also rebuilds RegAllPjLayoutText.
    /// </summary>
    public int RegPjLayoutNum
    {
        get
        {
            return _regPjLayoutNum;
        }
        set
        {
            _regPjLayoutNum = value;
            // Produces "registered / all", for example 2 and 5 give "2 / 5"; notification is
            // raised on every set, even when the value is unchanged.
            RegAllPjLayoutText = $"{RegPjLayoutNum} / {AllPjLayoutNum}";
            this.OnPropertyChanged(nameof(RegPjLayoutNum));
        }
    }
    private int _allPjLayoutNum = 1;
    public int AllPjLayoutNum
    {
        get
        {
            return _allPjLayoutNum;
        }
        set
        {
            _allPjLayoutNum = value;
            // Same text rebuild as in RegPjLayoutNum, so the label follows whichever count
            // changes.
            RegAllPjLayoutText = $"{RegPjLayoutNum} / {AllPjLayoutNum}";
            this.OnPropertyChanged(nameof(AllPjLayoutNum));
        }
    }

    [ObservableProperty]
    private bool _isEnabledPlacement = true;


    [ObservableProperty]
    private bool _isChecked = true;

    /// <summary>
    /// Replaced wholesale by refreshProjectorList with the result of LoadedAllProjectorList.
    /// </summary>
    public List<BaseObject> AllProjectorList = new List<BaseObject>();
    public string imagePath = "pack://application:,,,/Resources/geopro.png";
    private bool isUnitySend = false;
    public bool isDealAll = false;
    public bool isDeal = false;

    [ObservableProperty]
    private bool _isProjection;

    [ObservableProperty]
    private bool _isCheckWariningEnable;

    /// <summary>
    /// ObjectId must already hold a value here, because the content lookup happens only in this
    /// constructor and is not repeated on activation.
    /// </summary>
    public ContentAreaProjectorLayoutPageViewModel()
    {
        updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
        if (contents is null && MasterDataManager.Default.GetObject(this.ObjectId) is ContentsOutlineSimObject model)
        {
            contents = model;
        }
    }
    protected override void OnActivated()
    {
        base.OnActivated();
        // Device-tree, link and refresh tokens are registered only when the center floating window
        // reports its canvas as Visible; if the service is missing, the comparison is false and
        // these handlers are skipped.
        if (IntegratedImageAdjust.App.GetService<CenterFloatingWindowViewModel>()?.IsCanvasShow == System.Windows.Visibility.Visible)
        {
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout, (o, m) =>
            {
                changePjLayout(m);
            });

            WeakReferenceMessenger.Default.Register<DeviceTreeUpdateMessage, string>(this, MessageToken.ProjectorAutoLinkSim, (o, m) =>
            {
                projectorAutoLinkSim(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.LinkedToDevice, (o, m) =>
            {
                LinkedToDevice(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshModeChanged, (o, m) =>
            {
                sendDrawDeviceCommand_Rect();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshHVPixelWithModeChanged, (o, m) =>
            {
                RefreshHVPixelWithModeChanged_Rect();
            });
            WeakReferenceMessenger.Default.Register<ContentProjectorMoveDownOrUp, string>(this, MessageToken.RefreshLinkDeviceList, (o, m) =>
            {
                RefreshLinkDeviceList(m);
            });

            WeakReferenceMessenger.Default.Register<UpdateDeviceTreeRefreshDeviceList, string>(this, MessageToken.RefreshProjectorList, (o, m) =>
            {
                refreshProjectorList(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
        }


        // Layout-type tokens are registered on every activation, whatever the canvas state.
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsAreaTypeSim, (o, m) =>
        {
            changePjLayoutByType(m);
        });

        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsAreaTypeNotifyUnitySim, (o, m) =>
        {
            changePjLayoutNotifyUnityByType(m);
        });
    }
    /// <summary>
    /// Removes the messenger registrations made in OnActivated so the handlers stop firing while
    /// the page is inactive.
    /// </summary>
    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        WeakReferenceMessenger.Default.Unregister<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout);
        WeakReferenceMessenger.Default.Unregister<DeviceTreeUpdateMessage, string>(this, MessageToken.ProjectorAutoLinkSim);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsAreaTypeSim);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsAreaTypeNotifyUnitySim);
        WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.LinkedToDevice);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshModeChanged);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshHVPixelWithModeChanged);
        WeakReferenceMessenger.Default.Unregister<ContentProjectorMoveDownOrUp, string>(this, MessageToken.RefreshLinkDeviceList);
        WeakReferenceMessenger.Default.Unregister<UpdateDeviceTreeRefreshDeviceList, string>(this, MessageToken.RefreshProjectorList);

        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsAreaTypeSim);

        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsAreaTypeNotifyUnitySim);
    }

    private void refreshProjectorList(UpdateDeviceTreeRefreshDeviceList deviceInfo)
    {
        // The list is reloaded on the calling thread; only the show/hide pass is marshalled to the
        // UI thread.
        AllProjectorList = LoadedAllProjectorList();

        // Invoke runs synchronously, so this handler returns only after DeviceShowHide has
        // finished on the dispatcher.
        Application.Current.Dispatcher.Invoke(() =>
        {
            DeviceShowHide();
        });

    }

    /// <summary>
    /// DealType 0 swaps the device with its previous neighbour, 1 with its next neighbour, and 2
    /// unlinks it by clearing its LinkedDeviceId; afterwards every camera layout is reset.
    /// </summary>
    private void RefreshLinkDeviceList(ContentProjectorMoveDownOrUp m)
    {
        int linkDeviceInitIndex = 0;
        int index = 0;
        ContentsDeviceLinkItem insertObj = new ContentsDeviceLinkItem();
        ContentsDeviceLinkItem selectedObj = new ContentsDeviceLinkItem();
        // If no linked item carries the message's DeviceId, the method returns before any
        // reordering or camera reset.
        insertObj = LinkedDeviceList.FirstOrDefault(x => x.LinkedDeviceId.Equals(m.DeviceId));
        if (insertObj == null)
        {
            return;
        }
        index = LinkedDeviceList.IndexOf(insertObj);
        // Other DealType values leave the list untouched, but execution still reaches the camera
        // reset below.
        if (m.DealType == 0 || m.DealType == 1)
        {
            //Move Up
            if (m.DealType == 0)
            {
                linkDeviceInitIndex = index - 1;
                // Clamping makes moving the first item up a swap with itself, so nothing changes;
                // for example index 0 gives target 0.
                if (linkDeviceInitIndex < 0)
                {
                    linkDeviceInitIndex = 0;
                }
            }
            else if (m.DealType == 1)
            {
                linkDeviceInitIndex = index + 1;
                // Likewise, with 3 items, moving index 2 down clamps the target to 2, a self-swap.
                if (linkDeviceInitIndex > LinkedDeviceList.Count() - 1)
                {
                    linkDeviceInitIndex = LinkedDeviceList.Count() - 1;
                }
            }

            // The swap uses indexer assignments, so the ObservableCollection raises Replace
            // notifications rather than Remove and Add.
            selectedObj = LinkedDeviceList[linkDeviceInitIndex];
            LinkedDeviceList[linkDeviceInitIndex] = insertObj;
            LinkedDeviceList[index] = selectedObj;

        }
        else if (m.DealType == 2)
        {
            //Delete
            insertObj.LinkedDeviceId = "";
        }

        // Any change in linked devices invalidates earlier detection results, so every camera
        // layout is marked as not grid-detected.
        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach((item) =>
        {
            item.IsDetectGridDone = false;
        });
        // The per-camera projector filter lists are emptied as well, so they must be rebuilt
        // before they are used again.
        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach((item) =>
        {
            item.PjObjectFilterList.Clear();
        });
    }
}
