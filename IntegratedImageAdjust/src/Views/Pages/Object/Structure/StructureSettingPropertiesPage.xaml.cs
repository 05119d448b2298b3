/*
 * Binds a new StructureSettingPropertiesPageViewModel before the XAML loads. Dispose deactivates
 * that view model and clears the data context so bindings stop reaching it.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Pages.Object.Structure;
using System;

namespace LorviZa.Views.Pages.Object.Structure;

/// <summary>
/// StructureSettingPropertiesPage が担当画面
/// </summary>
public partial class StructureSettingPropertiesPage : IDisposable
{
    StructureSettingPropertiesPageViewModel _vm;

    public StructureSettingPropertiesPage()
    {
        _vm = new StructureSettingPropertiesPageViewModel();
        this.DataContext = _vm;
        InitializeComponent();

    }

    public void Dispose()
    {
        _vm.IsActive = false;
        DataContext = null;
    }

}
