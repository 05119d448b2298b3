/*
 * Code-behind for the blending page of the device currently shown in the right floating window.
 * CreateViewModel chooses the view model from the object's type: a 3D projector gets
 * Projector3DSimBlendingViewModel, any FMP output gets FmpBlendingViewModel, and other objects get
 * none. The field is typed as BasePageViewModel, so its members BlendingTabIdx, ObjectId,
 * ClearCurrentMarker and ClearOtherMarker are read, written or called by name through Utilities.
 * The selected tab index is kept in the view model and restored in the constructor. A real tab
 * change clears the current object's marker right away and the other markers in the background.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimBlending.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimBlending : Page
    {
        private BasePageViewModel _viewModel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Projector3DSimBlending()
        {
            // tabctl must exist before the restore below, so InitializeComponent runs first.
            InitializeComponent();
            CreateViewModel();
            this.DataContext = _viewModel;
            // The view model is null when there is no device id, the object is not found, or its
            // type is not supported; the tab then keeps its XAML default.
            if (_viewModel != null)
            {
                object blendingTabIdx = Utilities.Utilities.GetFieldValueByName(_viewModel, "BlendingTabIdx");
                // The unboxing cast needs BlendingTabIdx to hold an int and throws otherwise.
                this.tabctl.SelectedIndex = (int)blendingTabIdx;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 画面表示の度に呼ばれるので初期化実施
            if (this.tabctl.SelectedIndex == 0)
            {
                // Only when the first tab is selected is a fresh Projector3DSimEdgeBlending hosted
                // and BlackLevel emptied. Other indices leave both frames as they are.
                this.EdgeBlending.Content = new Projector3DSimEdgeBlending();
                this.BlackLevel.Content = null;
            }

            // バインドされたViewModelの値を初期化
            InitBlending();
        }

        /// <summary>ブレンディング情報の初期化</summary>
        private void InitBlending()
        {
            // 右フローティングウインドウより情報を取得
            RightFloatingWindowViewModel rfvm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            if (rfvm != null && this._viewModel != null)
            {
                // Copies the current device id into ObjectId on each load, so the view model
                // follows whichever device is shown.
                Utilities.Utilities.SetFieldValueByName(_viewModel, "ObjectId", rfvm.ShowDeviceId);
            }
        }

        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that bubble up from child controls which are not a TabControl are
            // ignored.
            if (!(e.Source is TabControl))
            {
                return;
            }
            if (_viewModel is not null)
            {
                // Markers are cleared only when the index really differs. For example, a stored 0
                // with a selection of 1 clears them, while 1 and 1 does not.
                if ((int)Utilities.Utilities.GetFieldValueByName(_viewModel, "BlendingTabIdx") != this.tabctl.SelectedIndex)
                {
                    object currentId = Utilities.Utilities.GetFieldValueByName(_viewModel, "ObjectId");
                    // The current object's marker is cleared synchronously. ClearOtherMarker then
                    // runs on the thread pool and is not awaited.
                    Utilities.Utilities.InvokeMethod(_viewModel, "ClearCurrentMarker", new object[] { currentId });
                    // 非同期で他のマーカーをクリア
                    _ = Task.Run(() =>
                    {
                        Utilities.Utilities.InvokeMethod(_viewModel, "ClearOtherMarker", new object[] { currentId });
                    });
                }
                // Written even when unchanged, so the stored index always matches the control.
                Utilities.Utilities.SetFieldValueByName(_viewModel, "BlendingTabIdx", this.tabctl.SelectedIndex);
            }
        }

        /// <summary>
        /// ViewModelを作る
        /// </summary>
        private void CreateViewModel()
        {
            // 右フローティングウインドウより情報を取得
            RightFloatingWindowViewModel rfvm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            // An empty id skips the lookup and leaves _viewModel null.
            string objectId = string.Empty;
            if (rfvm != null)
            {
                objectId = rfvm.ShowDeviceId;
            }

            // オブジェクト情報取得
            if (!String.IsNullOrEmpty(objectId))
            {
                var obj = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);

                if (obj != null)
                {
                    // A projector that is not 3D falls through every branch and gets no view
                    // model.
                    if (obj.Is3DObject)
                    {
                        // 3Dオブジェクトの場合
                        if (obj is ProjectorObject)
                        {
                            _viewModel = IntegratedImageAdjust.App.GetService<Projector3DSimBlendingViewModel>();        // 投写機
                        }
                        else if (obj is FmpOutput)
                        {
                            _viewModel = IntegratedImageAdjust.App.GetService<ViewModels.FMP.FmpBlendingViewModel>();        // FMP
                        }
                    }
                    else
                    {
                        if (obj is FmpOutput)
                        {
                            _viewModel = IntegratedImageAdjust.App.GetService<ViewModels.FMP.FmpBlendingViewModel>();
                        }
                    }
                }
            }
        }
    }
}
