/*
 * Code-behind for a camera auto-adjust page that owns its view model: it is created and bound as
 * DataContext before the XAML loads, then deactivated and unbound when the page is disposed.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Device.Camera;

/// <summary>
/// Camera3DAutoAdjustPage.xaml の相互作用ロジック
/// </summary>
public partial class Camera3DAutoAdjustPage : UiPage, IDisposable
{
    private Camera3DAutoAdjustPageViewModel _vm;
    public Camera3DAutoAdjustPage()
    {
        this._vm = new();
        this.DataContext = _vm;
        InitializeComponent();
    }

    public void Dispose()
    {
        _vm.IsActive = false;

        this.DataContext = null;
    }
}
