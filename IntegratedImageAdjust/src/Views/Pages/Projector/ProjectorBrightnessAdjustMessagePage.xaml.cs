/*
 * Builds the page's view model from the page itself and a brightness-adjust view model, then loads
 * the XAML and binds that view model as the data context.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector;

public partial class ProjectorBrightnessAdjustMessagePage : Page
{
    public ProjectorBrightnessAdjustMessagePageViewModel _vm;

    public ProjectorBrightnessAdjustMessagePage(ProjecotrBrightnessAdjustViewModel brightnessAdjustViewModel)
    {
        // Created before InitializeComponent, so the view model receives the page before its XAML
        // elements exist.
        _vm = new ProjectorBrightnessAdjustMessagePageViewModel(this, brightnessAdjustViewModel);
        InitializeComponent();

        DataContext = _vm;
    }
}
