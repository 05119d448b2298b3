/*
 * Backs the manual adjustment page by forwarding mouse presses to its view model. Pressing the
 * base contents or a layout area, or starting to drag one of their rotation sliders, brings that
 * shape to the top and then records its current rotation as old data before it changes. Slider
 * drags clear the view model's isUpload flag on press and set it again on release. The release is
 * followed by a change notification named after the handler that raised it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaFMPManualAdjustPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaFMPManualAdjustPage : UiPage
    {
        /* ビューモデルのインスタンス */
        private ContentAreaFMPManualAdjustPageViewModel _vm;

        public ContentAreaFMPManualAdjustPage()
        {
            // DataContext is assigned before InitializeComponent so that bindings created while
            // the XAML loads find the view model.
            _vm = new ContentAreaFMPManualAdjustPageViewModel();
            this.DataContext = _vm;
            InitializeComponent();
        }

        private void BaseContents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _vm.SetGridBaseContentsToTopVisualShape();
            _vm.GetBaseContentsRotationOldData();
        }
        private void PjLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The layout area raised is the one currently held in TargetSelectValue, so the
            // rotation recorded next belongs to that target.
            _vm.SetGridPjLayoutToTopVisualShape(_vm.TargetSelectValue);
            _vm.GetTargetRotationOldData();
        }
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void RotationSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared first so that rotation changes made while dragging happen with isUpload
            // false. It is set back to true on mouse up.
            _vm.isUpload = false;
            _vm.SetGridBaseContentsToTopVisualShape();
            _vm.GetBaseContentsRotationOldData();
        }
        private void RotationSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _vm.isUpload = true;
            // The notification is sent only after isUpload is true again, and the handler's own
            // name is passed as the property name.
            _vm.OnPropertyChanged("RotationSlider_PreviewMouseLeftButtonUp");
        }
        private void TargetRotationSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _vm.isUpload = false;
            _vm.SetGridPjLayoutToTopVisualShape(_vm.TargetSelectValue);
            _vm.GetTargetRotationOldData();
        }
        private void TargetRotationSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _vm.isUpload = true;
            _vm.OnPropertyChanged("TargetRotationSlider_PreviewMouseLeftButtonUp");
        }
        /* 計算プロパティをバインディングしているUI上のnumberbox
         * 編集時にEnter74Key押下で入力内容を確定できるということをユーザに
         * わかりやすくするために枠線の色を変えたのだが、ポップアップ等
         * してしまっている場合はEnter74Key押下してもキーボードフォーカスは
         * 移動しない為、枠線の色が変わらない。
         * そのため本関数にてEnter74Keyダウンを抑止し、キーボードフォーカスを移動させないようにした。
         * この対応によりカーソルがある状態でのEnter74Keyは無効となるので注意。 */
        private void NumberBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter74Keyの場合
            if( e.Key == Key.Enter )
            {
                // このイベントで終了させる
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// cmbTargetPreviewMouseLeftButtonDown：調整対象エリアコンボボックスの押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbTarget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //調整対象エリアコンボボックスの押下により、プロパティの古いデータを取得
            _vm.GetTargetRotationOldData();
        }
    }
}
