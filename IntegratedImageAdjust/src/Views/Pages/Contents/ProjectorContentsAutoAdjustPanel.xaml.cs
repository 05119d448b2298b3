/*
 * Hosts the auto-adjust navigation for projector contents and links it to its view model, which is
 * also the page's data context. Clicking a navigation item broadcasts messages through the
 * weak-reference messenger, but only when the target page differs from the current one. On load, a
 * mixed-resolution setup opens the second page. After each navigation, the view model's index is
 * set to the selected page.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Common;
using Wpf.Ui.Controls.Interfaces;

namespace LorviZa.Views.Pages.Contents;

/// <summary>
/// ProjectorContentsAutoAdjustPanel.xaml 的交互逻辑
/// </summary>
public partial class ProjectorContentsAutoAdjustPanel : Page
{
    // ViewModel
    public ProjectorContentsAutoAdjustPanelViewModel _viewModel;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ProjectorContentsAutoAdjustPanel()
    {
        // 初始化ViewModel
        _viewModel = new ProjectorContentsAutoAdjustPanelViewModel();
        // The data context is assigned before InitializeComponent, so bindings created from the
        // XAML already find the view model.
        DataContext = _viewModel;
        InitializeComponent();
        // Opens on the first step unless Page_Loaded picks another.
        AutoAdjustNavigation.SelectedPageIndex = 0;
    }

    /// <summary>
    /// Nvagation菜单切换事件
    /// </summary>
    /// <param name="sender">发送方</param>
    /// <param name="e">ERouted事件参数</param>
    private void OnPrevNavigateItemClick(INavigation sender, RoutedNavigationEventArgs e)
    {
        INavigationItem oldNvigationItem = e.OriginalSource as INavigationItem;
        INavigationItem newNvigationItem = e.CurrentPage;
        // A missing item on either side is logged with the caller's location, then the handler
        // returns before the tags below are read.
        if (oldNvigationItem == null || newNvigationItem == null)
        {
            try
            {
                Utilities.DebugInfo.GetLocation();
                if (oldNvigationItem == null)
                {
                    throw new InvalidOperationException($"{Utilities.DebugInfo.FormatMessage("oldNvigationItem is null")}");
                }

                if (newNvigationItem == null)
                {
                    throw new InvalidOperationException($"{Utilities.DebugInfo.FormatMessage("newNvigationItem is null")}");
                }
            }
            catch (InvalidOperationException ex)
            {
                Utilities.LogUtils.Error(ex);
                return;
            }
        }

        // Re-clicking the current item sends no messages.
        if (oldNvigationItem.PageTag == newNvigationItem.PageTag)
        {
            return;
        }

        // Every real page change sends the geo save warning with an empty payload first.
        WeakReferenceMessenger.Default.Send("", MessageToken.AutoAdjustGeoSaveWarning);

        // Because the two tags differ, at most one of the "Geo/Blending" branches runs: entering
        // that page sends "true", leaving it sends "false".
        if (newNvigationItem.PageTag == "Geo/Blending")
        {
            WeakReferenceMessenger.Default.Send("true", MessageToken.SelectPageChangeAction);
        }

        if (oldNvigationItem.PageTag == "Geo/Blending")
        {
            WeakReferenceMessenger.Default.Send("false", MessageToken.SelectPageChangeAction);
        }
    }

    /// <summary>
    /// 画面加载事件
    /// </summary>
    /// <param name="sender">发送方</param>
    /// <param name="e">RoutedEvent参数</param>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        //解像度異なる場合は、自動調整Panel表示のイベントです。
        if (_viewModel.GetIsMixResolution())
        {
            // Index 1 is the second navigation item, replacing the index 0 set in the constructor.
            AutoAdjustNavigation.SelectedPageIndex = 1;
        }
    }

    /// <summary>
    /// The view model follows the page shown (its sections test it, e.g. for the black level page).
    /// </summary>
    private void OnNavigated(object sender, RoutedEventArgs e)
    {
        _viewModel.ShowContentsIndex = AutoAdjustNavigation.SelectedPageIndex;
    }
}
