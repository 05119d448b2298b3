/*
 * Creates its own color-panel view model at construction and sets it as the data context before
 * the XAML is loaded.
 */
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorCommonPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorCommonPanel : Wpf.Ui.Controls.UiPage
    {
        public ProjectorColorPanelViewModel _viewModel = new ProjectorColorPanelViewModel();

        public ProjectorCommonPanel()
        {
            DataContext = _viewModel;
            InitializeComponent();
        }
    }
}
