/*
 * Sets up the page for editing a content's projector layout. The constructor loads the content
 * object by the view model's id and clears the simulation's drawn layouts through the messenger.
 * It then redraws them, either as one fixed 1920×1080 area for an aligned layout, which it then
 * switches to free, or from each layout's stored coordinates. The shared right-window view model
 * holds the selected FMP sub-page index; selection changes write it and construction reads it
 * back. Frame load and page unload send the undo activation and deactivation messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using Wpf.Ui.Common;
using Wpf.Ui.Controls;
using Wpf.Ui.Controls.Interfaces;
using Grid = System.Windows.Controls.Grid;

namespace LorviZa.Views.Pages;

/// <summary>
/// ContentAreaSettingPage.xaml の相互作用ロジック
/// </summary>
public partial class ContentAreaSettingPage : UiPage, IDisposable
{
    private ContentAreaSettingPageViewModel _vm;
    private ContentsOutlineSimObject contents;
    /// <summary>
    /// Resolved once from the app's service container; SimFmpContentsSelectedPageIdx on it keeps
    /// the selected sub-page between page instances, and every use checks it for null.
    /// </summary>
    private RightFloatingWindowViewModel rfwvm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
    public ContentAreaSettingPage()
    {
        _vm = new ContentAreaSettingPageViewModel();
        DataContext = _vm;
        _vm.NavigationPage += NavigationPage;
        Unloaded += ContentAreaSettingPage_Unloaded;
        // InitializeComponent must run before ContentsDevice and ContentsAreaFMPNavigation are
        // touched further down, because the XAML creates them.
        InitializeComponent();
        contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId);
        // Sent before either redraw message below and keyed by this content's id, so the old
        // shapes for this content come first in message order.
        WeakReferenceMessenger.Default.Send(contents.PjLayoutInfo.ContentsId, MessageToken.DeleteAllPjLayoutSim);
        var pj = contents.PjLayoutInfo;
        // Aligned branch: the flag is true only while drawing and trimming device ids, then the
        // layout becomes Free, so a later construction takes the free branch with the same layout
        // list.
        if (pj.LayoutType == PjLayoutTypes.Aligned)
        {
            CommonGlobal.IsAlignLayoutType = true;
            sendDrawDeviceCommand();
            InitPjLayoutDevicseID(pj.PjLayoutList);
            pj.LayoutType = PjLayoutTypes.Free;
            CommonGlobal.IsAlignLayoutType = false;
        }
        else
        {
            CommonGlobal.IsAlignLayoutType = false;
            sendDrawDeviceForFreeCommand(pj.PjLayoutList);
        }

        if (rfwvm != null)
        {
            this.ContentsDevice.Content = null;
            // Index 0 leaves the frame empty here; any other stored index navigates to the
            // transform page and restores that index on the navigation control.
            if (rfwvm.SimFmpContentsSelectedPageIdx != 0)
            {
                ContentAreaFMPTransformPage page = new ContentAreaFMPTransformPage();
                this.ContentsDevice.Navigate(page);
                this.ContentsAreaFMPNavigation.SelectedPageIndex = rfwvm.SimFmpContentsSelectedPageIdx;
            }
        }
    }
    private void ContentAreaSettingPage_Unloaded(object sender, RoutedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);
    }

    private void NavigationPage(object sender, int e)
    {
        // Dispatcher.Invoke runs the body on this page's UI thread, whatever thread raises the
        // view model event.
        Dispatcher.Invoke(() =>
        {
            // When Navigate returns false the index is set directly and copied to the shared view
            // model, so a rebuilt page restores it.
            if (!ContentsAreaFMPNavigation.Navigate(e))
            {
                ContentsAreaFMPNavigation.SelectedPageIndex = e;
                if (rfwvm != null)
                {
                    rfwvm.SimFmpContentsSelectedPageIdx = ContentsAreaFMPNavigation.SelectedPageIndex;
                }
            }
        });
    }

    /// <summary>
    /// ナビゲーター画面遷移イベント
    /// </summary>
    /// <param name="sender">イベント送信者</param>
    /// <param name="e">イベントデータ</param>
    private void OnPrevNavigateItemClick(INavigation sender, RoutedNavigationEventArgs e)
    {
        // The view model stops sending messages only while the page being left is "Manual Adjust".
        if (e.CurrentPage.PageTag.ToString().Equals("Manual Adjust"))
        {
            _vm.IsSendMessage = false;
        }
        else
        {
            _vm.IsSendMessage = true;
        }
        var contnets = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId);
        // Counts layouts whose device ids are all non-empty against H×V×S. With a 2×2×1 grid
        // (total 4) and three such layouts, the dialog below appears. A layout with an empty id
        // list also counts, because All is true on an empty sequence.
        var count = contnets.PjLayoutInfo.PjLayoutList.Where(x => x.DevicseID.All(item => !string.IsNullOrEmpty(item))).ToList().Count();
        var total = contnets.PjLayoutInfo.PjLayoutNumH * contnets.PjLayoutInfo.PjLayoutNumV * contnets.PjLayoutInfo.PjLayoutNumS;

        if (contnets != null && e.CurrentPage.PageTag.Equals("Manual Adjust")&& count != total)
        {
            MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("WM_OnSite_NBM_Title"), LanguageUtils.GetLanguageText("WM_OnSite_NBM_Content"),string.Empty, LanguageUtils.GetLanguageText("GL_Close"));
            // Marking the event handled keeps the user from moving off "Manual Adjust".
            e.Handled = true;
        }
    }

    public void Dispose()
    {
        // Clearing DataContext detaches the page's bindings from the view model.
        _vm.IsActive = false;
        this.DataContext = null;
    }

    private void onSelectChange(object sender, RoutedEventArgs e)
    {
        if (rfwvm != null)
        {
            rfwvm.SimFmpContentsSelectedPageIdx = ContentsAreaFMPNavigation.SelectedPageIndex;
        }
    }

    private void sendDrawDeviceCommand()
    {
        var projDrawInfos = getAlignedDrawInfo();
        WeakReferenceMessenger.Default.Send(projDrawInfos, MessageToken.RefershPjLayoutSim);
    }

    /// <summary>
    /// Both loops run once (x = 0, y = 0), so this looks up only the area named "01". The entry is
    /// added even when no layout has that name, with its properties left at their defaults.
    /// </summary>
    private List<PjLayoutViewModel> getAlignedDrawInfo()
    {
        List<PjLayoutViewModel> pjViewModelList = new List<PjLayoutViewModel>();
        var vTransition = 1;

        var hTransition = 1;

        for (int x = 0; x < 1; x++)
        {
            for (int y = 0; y < 1; y++)
            {
                string strPjArea = (x + y + 1).ToString("00");
                PjLayoutViewModel pj = new PjLayoutViewModel();
                var pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                if (pjLayout != null)
                {
                    pj.PjLayoutID = pjLayout.ObjId;
                    pj.PjLayoutName = pjLayout.ObjName;
                    // With x and y both 0, Left and Top are 0, Right and Bottom become 1920 and
                    // 1080, and CenterPoint is (960, 540).
                    pj.Left = pj.Width * y * hTransition;
                    pj.Top = pj.Height * x * vTransition;
                    pj.Right = pj.Left + 1920;
                    pj.Bottom = pj.Top + 1080;
                    pj.CenterPoint = new Point((pj.Left + pj.Right) / 2, (pj.Top + pj.Bottom) / 2);

                }
                pjViewModelList.Add(pj);
            }
        }

        return pjViewModelList;
    }

    private void sendDrawDeviceForFreeCommand(List<PjLayout> pjLayouts)
    {
        // Copies each layout's stored position, size, rotation and center unchanged, then sends
        // the whole list in one message, even when it is empty.
        List<PjLayoutViewModel> pjViewModelList = new List<PjLayoutViewModel>();
        foreach (PjLayout pjLayout in pjLayouts)
        {
            PjLayoutViewModel pj = new PjLayoutViewModel();
            pj.PjLayoutID = pjLayout.ObjId;
            pj.PjLayoutName = pjLayout.ObjName;
            pj.PjlayoutDescription = pjLayout.PjlayoutDescription;
            pj.Left = pjLayout.StartX;
            pj.Top = pjLayout.StartY;
            pj.Width = pjLayout.LayoutWidth;
            pj.Height = pjLayout.LayoutHeight;
            pj.RotateAngle = pjLayout.Rotation;
            pj.IsAlignLayoutType = false;
            pj.Right = pjLayout.EndX;
            pj.Bottom = pjLayout.EndY;
            pj.CenterPoint = pjLayout.Center;
            pjViewModelList.Add(pj);
        }
        WeakReferenceMessenger.Default.Send(pjViewModelList, MessageToken.RefershPjLayoutFreeSim);
    }

    /// <summary>
    /// 초기화 DevicseID 1로
    /// </summary>
    private void InitPjLayoutDevicseID(List<PjLayout> pjLayoutList)
    {
        // Leaves every layout with exactly one device id. An empty list gets one empty string. A
        // list of 3 has indices 2 and 1 removed, keeping only the first id.
        foreach (var pjLayout in pjLayoutList)
        {
            if (pjLayout.DevicseID.Count == 0)
            {
                for (int i = pjLayout.DevicseID.Count; i < 1; ++i)
                {
                    pjLayout.DevicseID.Add(string.Empty);
                }

            }
            else
            {
                for (int i = pjLayout.DevicseID.Count; i > 1; --i)
                {
                    pjLayout.DevicseID.RemoveAt(i - 1);
                }
            }
        }

    }

    private void ContentsDeviceFrame_Loaded(object sender, RoutedEventArgs e)
    {
        // Pairs with the Unloaded handler: the frame's load activates the undo command and the
        // page's unload deactivates it, both sending false as the payload.
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
    }
}
