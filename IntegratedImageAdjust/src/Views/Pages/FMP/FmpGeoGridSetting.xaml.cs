/*
 * Grid setting page bound to the shared FmpGeoGridSettingViewModel from the service container.
 * Before the XAML loads, it asks that view model to refresh for the selected project. Its add and
 * delete buttons step the view model's grid number index up or down by one.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpGeoGridSetting.xaml の相互作用ロジック
    /// 各ページの個別処理をここに実装する
    /// ページがシングルトンではないため、ViewModelからの決定時の直接実行はできないので、間をイベントやBindingを経由する
    /// イベントではなく直接実行させた場合、当該ページ以外にも実行される場合があるのでできれば避けたい
    /// </summary>
    public partial class FmpGeoGridSetting : BasePage
    {
        private int _location;
        /// <summary>
        /// Starts as a fresh instance so the click handlers always have a target. If the container
        /// returns none, this instance is used but DataContext stays unset.
        /// </summary>
        FmpGeoGridSettingViewModel viewModel = new FmpGeoGridSettingViewModel();

        public FmpGeoGridSetting() : base()
        {
            // This local shadows the field. It is copied into the field only when the container
            // supplies an instance.
            FmpGeoGridSettingViewModel viewModel = IntegratedImageAdjust.App.GetService<FmpGeoGridSettingViewModel>();
            if (viewModel != null)
            {
                this.viewModel = viewModel;
                this.viewModel.ProjectSelectChange();
                this.DataContext = viewModel;
            }

            InitializeComponent();
        }

        private void onGridAquareAdd(object sender, RoutedEventArgs e)
        {
            viewModel.GridNumIdx++;
        }

        private void onGridAquareDel(object sender, RoutedEventArgs e)
        {
            viewModel.GridNumIdx--;

        }
    }
}
