/*
 * Code-behind for the gamma slider page at one edge-blending location. It chooses a view model by
 * the type of the device shown in the right floating window. Dragging the slider sets the view
 * model's GammaChanging flag to true. When the drag ends, CalcBlending is called and the flag is
 * cleared, so the blending is computed once per drag rather than on every move. The reset button
 * puts the slider and the number box back to 2.2 for a 3D FMP output and to 1.0 otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Wpf.Ui.Controls;

using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.Model;

// スライダ変更時ブレンディング計算 

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEbGamma.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEbGamma : System.Windows.Controls.Page
    {
        private object _viewModel;
        /// <summary>
        /// Set to true only for a 3D FmpOutput. Any other object leaves it false, so reset uses
        /// 1.0.
        /// </summary>
        private bool isFMPObject;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Projector3DSimEbGamma(int location)
        {
            InitializeComponent();
            CreateViewModel(location);
            this.DataContext = _viewModel;
        }

        private void InitializeButton_Click(object sender, RoutedEventArgs e)
        {
            // 初期値に戻すボタン
            if(isFMPObject)
            {
                // Both controls are set, so the slider and the number box show the same value.
                this.SliderGamma.Value = 2.2;
                NB_gamma.Value = 2.2;
            }
            else
            {
                this.SliderGamma.Value = 1.0;
                NB_gamma.Value = 1.0;
            }
        }

        /// <summary>
        /// The view model receives the flag by name, because _viewModel is typed as object.
        /// </summary>
        private void SliderGamma_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // ドラッグ中の判定フラグオン
            Utilities.Utilities.SetFieldValueByName(this._viewModel, "GammaChanging", true);
        }

        private void SliderGamma_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // CalcBlending runs before the flag is cleared, so the view model still sees a drag in
            // progress while it calculates.
            Utilities.Utilities.InvokeMethod(this._viewModel, "CalcBlending", null);

            // ドラッグ中の判定フラグオフ
            Utilities.Utilities.SetFieldValueByName(this._viewModel, "GammaChanging", false);
        }

        /// <summary>
        /// ViewModelを作る
        /// </summary>
        private void CreateViewModel(int location)
        {
            // 右フローティングウインドウより情報を取得
            RightFloatingWindowViewModel rfvm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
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
                    if (obj.Is3DObject)
                    {

                        // A 3D projector uses Projector3DSimEbGammaViewModel, and a 3D FMP output
                        // uses Fmp3DSimEbGammaViewModel.
                        if (obj is ProjectorObject)
                        {
                            isFMPObject = false;
                            _viewModel = new Projector3DSimEbGammaViewModel(location);
                        }
                        else if (obj is FmpOutput)
                        {
                            isFMPObject = true;
                            _viewModel = new Fmp3DSimEbGammaViewModel(location);
                        }
                    }
                    else
                    {
                        if (obj is FmpOutput)
                        {
                            // A non-3D FMP output gets FmpEbGammaViewModel. Any other non-3D
                            // object leaves _viewModel null.
                            _viewModel = new LorviZa.ViewModels.FMP.FmpEbGammaViewModel(location);
                        }
                    }
                }
            }
        }
    }
}
