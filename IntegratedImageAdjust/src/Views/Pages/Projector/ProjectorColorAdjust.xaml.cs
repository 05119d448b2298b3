/*
 * Hosts a two-tab page whose frames swap between a color-matching page and a picture page. The
 * constructor resolves the view model from the app's service container, binds it, and reselects
 * the tab index stored in it. On load, the view model's ObjectId is copied from the device shown
 * in the right floating window. A tab change clears markers for that object, clearing the other
 * markers on a background task, and then records the new tab index in the view model.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Projector;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorColorAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorColorAdjust : Page
    {
        private ProjectorColorAdjustViewModel? _viewModel;

        public ProjectorColorAdjust()
        {
            InitializeComponent();

            CreateViewModel();
            this.DataContext = _viewModel;

            if (_viewModel != null)
            {
                // Reopens the tab whose index the view model holds.
                tabctl.SelectedIndex = _viewModel.ColorMatchingTabIdx;
            }    
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitBlending();
        }

        private void InitBlending()
        {
            var rightWindowVm = App.GetService<RightFloatingWindowViewModel>();

            if (rightWindowVm != null && _viewModel != null)
            {
                // ObjectId is what the marker-clearing calls in the tab handler act on.
                _viewModel.ObjectId = rightWindowVm.ShowDeviceId;
            }
        }

        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from nested selectors such as
            // lists or combo boxes inside the tabs, so events not raised by a TabControl are
            // ignored.
            if (e.Source is not TabControl)
            {
                return;
            }

            if (_viewModel != null)
            {
                // Markers are cleared only when the tab really changes; the other markers are
                // cleared on a worker thread so the tab switch does not wait for that call.
                if (_viewModel.ColorMatchingTabIdx != tabctl.SelectedIndex)
                { 
                    // マーカーを消去
                    _viewModel.ClearCurrentMarker(_viewModel.ObjectId);
                    Task.Run(() =>
                    {
                        _viewModel.ClearOtherMarker(_viewModel.ObjectId);
                    });
                }

                _viewModel.ColorMatchingTabIdx = tabctl.SelectedIndex;
            }

            // A new page instance is built on every switch, so nothing a page holds survives a tab
            // change.
            if (tabctl.SelectedIndex == 0)
            {
                //整合調整(ColorMatchingページをFrame内にセット。PictureのFrameはnull)
                ColorMatching.Content = new ProjectorColorMatching();
                Picture.Content = null;
            }
            else if (tabctl.SelectedIndex == 1)
            {
                //画質調整(PictureページをFrame内にセット。ColorMatchingのFrameはnull)
                ColorMatching.Content = null;
                Picture.Content = new ProjectorPicture();
            }
        }

        /// <summary>
        /// ViewModel作成
        /// </summary>
        private void CreateViewModel()
        {
            // Every later use of _viewModel is null-checked, so the page still builds if this
            // resolves nothing.
            _viewModel = IntegratedImageAdjust.App.GetService<ProjectorColorAdjustViewModel>();
        }

    }
}
