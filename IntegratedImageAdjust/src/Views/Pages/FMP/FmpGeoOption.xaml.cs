/*
 * Option page whose code only loads the XAML and binds a newly created FmpGeoOptionViewModel as
 * its DataContext.
 */
using LorviZa.ViewModels.FMP;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpGeoOption.xaml の相互作用ロジック
    /// 各ページの個別処理をここに実装する
    /// ページがシングルトンではないため、ViewModelからの決定時の直接実行はできないので、間をイベントやBindingを経由する
    /// イベントではなく直接実行させた場合、当該ページ以外にも実行される場合があるのでできれば避けたい
    /// </summary>
    public partial class FmpGeoOption : Page
    {
        FmpGeoOptionViewModel viewModel = null;

        public FmpGeoOption()
        {
            InitializeComponent();

            viewModel = new FmpGeoOptionViewModel();
            this.DataContext = viewModel;

        }

    }


}
