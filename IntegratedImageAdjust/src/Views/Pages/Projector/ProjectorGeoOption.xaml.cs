/*
 * Page that creates its own ProjectorGeoOptionViewModel as DataContext and, whenever it loads,
 * calls ProjectSelectChange with that view model's StrObjId so the option values match the
 * selected object.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoOption.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorGeoOption : Page
    {
        ProjectorGeoOptionViewModel _viewModel;
        public ProjectorGeoOption()
        {
            InitializeComponent(); //NOSONAR
            _viewModel = new ProjectorGeoOptionViewModel();
            if (_viewModel != null)
            {
                DataContext = _viewModel;
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Runs on every Loaded event, not only the first, so each return to the page
                // refreshes the options.
                _viewModel.ProjectSelectChange(_viewModel.StrObjId);
            }
        }
    }
}
