/*
 * Creates its own view model as the data context and watches sub-page navigation. Clicking the
 * page that is already shown does nothing. Leaving "Geo/Blending" sends "true" and entering it
 * sends "false" on SelectPageChangeAction.
 */
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using Wpf.Ui.Common;
using Wpf.Ui.Controls.Interfaces;

namespace LorviZa.Views.Pages;
/// <summary>
/// ContentsFmpSimAutoAdjustPanel.xaml の相互作用ロジック
/// </summary>
public partial class ContentsFmpSimAutoAdjustPanel : Page
{
    public ContentsFmpSimAutoAdjustPanelViewModel _viewModel;
    public ContentsFmpSimAutoAdjustPanel()
    {
        _viewModel = new ContentsFmpSimAutoAdjustPanelViewModel();
        DataContext = _viewModel;
        InitializeComponent();
    }

    private void OnPrevNavigateItemClick(INavigation sender, RoutedNavigationEventArgs e)
    {
        var navigationItem = e.OriginalSource as INavigationItem;
        // Clicking the item of the page already shown sends nothing.
        if (navigationItem?.PageTag == e.CurrentPage.PageTag)
        {
            return;
        }
        // Both checks can fire only for a real page change; the early return covers Geo/Blending
        // to Geo/Blending.
        if (e.CurrentPage.PageTag == "Geo/Blending")
        {
            WeakReferenceMessenger.Default.Send("true", MessageToken.SelectPageChangeAction);
        }
        if (e.OriginalSource is INavigationItem navigationItem2 && navigationItem2.PageTag == "Geo/Blending")
        {
            WeakReferenceMessenger.Default.Send("false", MessageToken.SelectPageChangeAction);
        }
    }
}
