/*
 * Code-behind for a media processing settings page that hosts a navigation control and restores
 * its last selected tab from a shared view model taken from the app's services. Changing the
 * selection writes the index back to that view model, so the choice survives the page being
 * recreated. One message switches undo commands on when the inner frame loads, and another
 * switches them off when this page unloads.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Device.FMP;

/// <summary>
/// MediaProcSettingsPage.xaml の相互作用ロジック
/// </summary>
public partial class MediaProcSettingsPage : UiPage, IDisposable
{
    private MediaProcSettingsPageViewModel _vm;

    /// <summary>
    /// Obtained in a field initializer, so it is set before the constructor body reads it; every
    /// use checks it for null.
    /// </summary>
    RightFloatingWindowViewModel rfwvm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>() ;

    public MediaProcSettingsPage()
    {
        this._vm = new();
        this.DataContext = _vm;
        InitializeComponent();

        this.Unloaded += this.MediaProcSettingsPage_Unloaded;

        if (rfwvm != null)
        {
            ContentsDevice.Content = null;
            if (rfwvm.SimFmpSelectedPageIdx != 0)
            {
                MediaProcTransformPage mp = new();
                ContentsDevice.Navigate(mp);
                RootNavigation.SelectedPageIndex = rfwvm.SimFmpSelectedPageIdx;
            }

        }
    }

    private void MediaProcSettingsPage_Unloaded(object sender, RoutedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);
    }

    public void Dispose()
    {
        _vm.IsActive = false;

        this.DataContext = null;
    }

    private void onSelectChange(object sender, RoutedEventArgs e)
    {
        if (rfwvm != null)
        {
            rfwvm.SimFmpSelectedPageIdx = RootNavigation.SelectedPageIndex;
        }
    }

    private void RootFrame_Loaded(object sender, RoutedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
    }
}
