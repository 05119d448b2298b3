/*
 * Hosts a structure settings view whose selected sub-page is remembered per structure type in an
 * array on the shared RightFloatingWindowViewModel. The constructor restores that index, and both
 * NavigationPage and onSelectChange write it back. Loading the frame and unloading the page send
 * false values on undo-related message tokens.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Structure;
using System;

namespace LorviZa.Views.Pages.Object.Structure;

/// <summary>
/// StructureSettingPage が担当画面
/// </summary>
public partial class StructureSettingPage : IDisposable
{
    StructureSettingPageViewModel _vm;

    private RightFloatingWindowViewModel? rfwvm =
        IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
    
    public StructureSettingPage()
    {
        _vm = new StructureSettingPageViewModel();
        this.DataContext = _vm;
        _vm.NavigationPage += NavigationPage;

        InitializeComponent();

        Loaded += StructureSettingPage_Loaded;
        Unloaded += StructureSettingPage_Unloaded;

        if (rfwvm != null)
        {
            ContentsDevice.Content = null;
            // The array slot is chosen by the view model's StructureType cast to int. A stored 0
            // leaves the frame empty, while a stored 2, for example, shows a TransformPage and
            // reselects index 2.
            if (rfwvm.SimStructuresSelectedPageIdx[(int)_vm.StructureType] != 0)
            {
                var navPage = new TransformPage();
                ContentsDevice.Navigate(navPage);
                StructureNavigation.SelectedPageIndex = rfwvm.SimStructuresSelectedPageIdx[(int)_vm.StructureType];
            }
        }
    }

    private void StructureSettingPage_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void StructureSettingPage_Unloaded(object sender, RoutedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoPageCommandActivation);
    }

    /// <summary>
    ///遷移メッセージを受け取った場合はここでページを遷移させます。
    /// </summary>
    private void NavigationPage(object? sender, int e)
    {
        // Dispatcher.Invoke runs the change on the page's UI thread, so the view model can raise
        // the event from another thread.
        Dispatcher.Invoke(new Action(() =>
        {
            // When Navigate(e) returns true, the method exits and the stored index is left as it
            // was. Otherwise the index is selected directly and saved.
            if (StructureNavigation.Navigate(e))
            {
                return;
            }
            StructureNavigation.SelectedPageIndex = e;
            if (rfwvm != null)
            {
                rfwvm.SimStructuresSelectedPageIdx[(int)_vm.StructureType] = StructureNavigation.SelectedPageIndex;
            }
        }));
    }
    public void Dispose()
    {
        _vm.IsActive = false;
        DataContext = null;
    }

    private void onSelectChange(object sender, RoutedEventArgs e)
    {
        if (rfwvm != null)
        {
            // Keeps the stored index in step with the user's selection, so a page built later for
            // the same structure type starts on that sub-page.
            rfwvm.SimStructuresSelectedPageIdx[(int)_vm.StructureType] = StructureNavigation.SelectedPageIndex;
        }
    }

    private void ContentsDeviceFrame_Loaded(object sender, RoutedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
    }
}
