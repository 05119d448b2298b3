/*
 * Code-behind for the edge-blending adjust area at one location of the device shown in the right
 * floating window. It chooses a view model by object type. For 3D objects it also toggles which
 * pair of width label and number box is visible: the 3D pair for projectors, the FMP pair for FMP
 * outputs. Each time it loads, it hosts a new Projector3DSimEbGamma page for the same location in
 * GammaFrame.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using LorviZa.ViewModels;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.Model;


namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEbAdjustArea.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEbAdjustArea : Page
    {
        private object _viewModel;
        private int _location;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Projector3DSimEbAdjustArea(int location)
        {
            // CreateViewModel sets Visibility on named elements, so those elements must exist
            // first.
            InitializeComponent();
            CreateViewModel(location);
            this.DataContext = _viewModel;
            // Kept so each Loaded can build the gamma page for the same location.
            _location = location;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 画面表示の度に呼ばれるので初期化実施
            Projector3DSimEbGamma gamma = new Projector3DSimEbGamma(_location);
            // A new gamma page is built on each display, so its view model is rebuilt for the
            // current device.
            this.GammaFrame.Content = gamma;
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
                        // 3Dオブジェクトの場合
                        if (obj is ProjectorObject)
                        {
                            // A 3D projector shows the 3D width controls and hides the FMP ones.
                            _viewModel = new Projector3DSimEbAdjustAreaViewModel(location);

                            this.txt3DObjectWidth.Visibility = Visibility.Visible;
                            this.txtFMPObjectWidth.Visibility = Visibility.Collapsed;
                            this.nbx3DObjectWidth.Visibility = Visibility.Visible;
                            this.nbxFMPObjectWidth.Visibility = Visibility.Collapsed;
                        }
                        else if (obj is FmpOutput)
                        {
                            // A 3D FMP output shows the FMP width controls and hides the 3D ones.
                            _viewModel = new Fmp3DSimEbAdjustAreaViewModel(location);

                            this.txt3DObjectWidth.Visibility = Visibility.Collapsed;
                            this.txtFMPObjectWidth.Visibility = Visibility.Visible;
                            this.nbx3DObjectWidth.Visibility = Visibility.Collapsed;
                            this.nbxFMPObjectWidth.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (obj is FmpOutput)
                        {
                            // A non-3D FMP output also gets the object id. Control visibility
                            // stays at its XAML defaults.
                            _viewModel = new LorviZa.ViewModels.FMP.FmpEbAdjustAreaViewModel(location, objectId);
                        }
                    }
                }
            }
        }
    }
}
