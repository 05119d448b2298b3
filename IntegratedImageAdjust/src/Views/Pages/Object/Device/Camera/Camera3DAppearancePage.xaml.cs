/*
 * Code-behind for a camera appearance settings page: the constructor builds its own view model and
 * sets it as DataContext before InitializeComponent, and Dispose deactivates and detaches it.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Device.Camera;

/// <summary>
/// Camera3DAppearancePage.xaml の相互作用ロジック
/// </summary>
public partial class Camera3DAppearancePage : UiPage, IDisposable
{
    private Camera3DAppearancePageViewModel _vm;
    public Camera3DAppearancePage()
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
