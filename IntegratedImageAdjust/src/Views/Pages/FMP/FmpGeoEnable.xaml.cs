/*
 * Page that shows and toggles whether FMP geometry is enabled for the device currently shown in
 * the right floating window. The constructor takes shared view models from the service container.
 * It binds the enable view model only after loading data for a non-empty device id. Each toggle
 * click pushes an UndoGeoEnable entry owned by this page onto UndoUtils. When undo or redo replays
 * that entry, OnUndoCallback writes the old or new value back to the view model.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using System;
using System.Security.Policy;
using Application = System.Windows.Application;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpGeoEnable.xaml の相互作用ロジック
    /// 各ページの個別処理をここに実装する
    /// ページがシングルトンではないため、ViewModelからの決定時の直接実行はできないので、間をイベントやBindingを経由する
    /// イベントではなく直接実行させた場合、当該ページ以外にも実行される場合があるのでできれば避けたい
    /// </summary>
    public partial class FmpGeoEnable : BasePage
    {
        public FmpGeoEnable() : base() {

            FmpGeoEnableViewModel viewModel = IntegratedImageAdjust.App.GetService<FmpGeoEnableViewModel>();
            RightFloatingWindowViewModel rfwViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (rfwViewModel != null)
            {
                // The page always shows the device chosen in the right floating window. There is
                // no id parameter.
                id = rfwViewModel.ShowDeviceId;
                if(!string.IsNullOrEmpty(id) && viewModel != null)
                {
                    viewModel.UpdateShowData(id);
                    // DataContext is set before InitializeComponent. If there is no device id or
                    // no view model, the page has no DataContext, and OnUndoCallback then logs and
                    // returns 0.
                    this.DataContext = viewModel;
                }
            }
            InitializeComponent();
        }


        private void cbxEnable_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var toggleSwitch = sender as Wpf.Ui.Controls.ToggleSwitch;
            try
            {
                if (toggleSwitch == null)
                    throw new InvalidOperationException("toggleSwitch is null");
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            //操作履歴を追加
            UndoGeoEnable enableHistory = new UndoGeoEnable();
            enableHistory.OwnerUIParts = this;

            // IsChecked already holds the state after the click. So true means the switch went
            // from off to on, and the entry stores that old/new pair.
            if (toggleSwitch.IsChecked == true)
            {
                enableHistory.OldValue = false;
                enableHistory.NewValue = true;
            }
            else
            {
                enableHistory.OldValue = true;
                enableHistory.NewValue = false;
            }
            // The entry records the change but does not apply it, since the binding has already
            // updated the view model.
            UndoUtils.Add(enableHistory);
        }


        /// 操作履歴へのView更新用のコールバック
        /// <param name="history"></param>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries owned by another page instance are ignored, with a result of 0.
            if (message.OwnerUIParts != this) return 0;

            // Returns 1 for any message owned by this page, including types other than
            // UndoGeoEnable. It returns 0 only when the view model or entry is missing.
            if (message is UndoGeoEnable)
            {
                FmpGeoEnableViewModel viewModel = DataContext as FmpGeoEnableViewModel;
                UndoGeoEnable history = message as UndoGeoEnable;
                if (viewModel != null && history != null)
                {
                    if (history.DataType == HistoryType.Undo)
                    {
                        viewModel.IsFmpGeoEnable = history.OldValue;
                    }
                    else
                    {
                        viewModel.IsFmpGeoEnable = history.NewValue;
                    }
                }
                else
                {
                    // Throws and immediately catches only to log which of the two was null, then
                    // reports 0.
                    try
                    {
                        if (viewModel == null)
                            throw new InvalidOperationException("viewModel is null");
                        if (history == null)
                            throw new InvalidOperationException("history is null");
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return 0;
                    }
                }
            }
            return 1;
        }
    }
}
