/*
 * Binds the grid setting page to the shared view model from the service container. The add and
 * delete buttons step the grid count index, and loading re-runs project selection. Number boxes
 * accept digit-only input.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Service;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoGridSetting.xaml interaction logic
    /// </summary>
    public partial class ProjectorGeoGridSetting : Page
    {
        ProjectorGeoGridSettingViewModel viewModel;
        private int _location;
        public ProjectorGeoGridSetting()
        {
            this.InitializeComponent();

            //もし入れなければ、プロパティ内のメソッドを何回も呼び出してしまう。
            ProjectorGeoGridSettingViewModel viewModel = App.GetService<ProjectorGeoGridSettingViewModel>();
            if (viewModel != null)//これ入れないとデザイン画面が見れない
            {
                // The local variable shadows the field, so the field is set only here; without the
                // service it stays null and every handler below does nothing.
                this.viewModel = viewModel;
                this.DataContext = viewModel;
            }
        }

        private void onGridAquareAdd(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // No bound is checked here; the setter receives the raw stepped value.
                viewModel.GridNumIdx++;
            }
        }

        private void onGridAquareDel(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.GridNumIdx--;
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if(viewModel != null)
            {
                viewModel.ProjectSelectChange();
            }
        }

        private void NumberBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 数字以外をはじく
            if (string.IsNullOrEmpty(e.Text) || !e.Text.All(char.IsDigit))
            {
                // Each inserted chunk is checked alone, so signs and points are refused, while
                // char.IsDigit also admits non-ASCII decimal digits such as full-width ones.
                e.Handled = true; // 数字以外の場合、入力を無効にする
            }
        }
    }
}
