/*
 * A WPF page for edge blending on one FMP output device. The constructor creates the view model
 * and makes it the DataContext. On load, the page fills four frames with adjust-area controls, one
 * for each edge, and a fifth frame with a gamma control. If the needed services resolve and the
 * device ID is not empty, it then reloads content-area obj files, sets up the shared edge-blending
 * panel and shows it on the geometry page. A mode combo box chooses which of three grids is
 * visible, and a button applies gamma to all devices behind a progress dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEdgeBlending.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlending : Page
    {
        /// <summary>
        /// Created once in the constructor and shared by the bindings, the Loaded handler and the
        /// apply button.
        /// </summary>
        private ViewModels.FMP.FmpEdgeBlendingViewModel viewModel;

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public FmpEdgeBlending()
        {
            InitializeComponent();

            this.viewModel = new ViewModels.FMP.FmpEdgeBlendingViewModel();
            this.DataContext = viewModel;
        }
        /// <summary>
        /// 画面のロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each area gets its edge enum cast to int and the ObjectId as it reads when the page
            // loads.
            FmpEbAdjustArea fmpEbAdjustArea_left   = new FmpEbAdjustArea((int)LorviZa.Service.EdgeTypes.Left,   this.viewModel.ObjectId);
            FmpEbAdjustArea fmpEbAdjustArea_upper  = new FmpEbAdjustArea((int)LorviZa.Service.EdgeTypes.Upper,  this.viewModel.ObjectId);
            FmpEbAdjustArea fmpEbAdjustArea_right  = new FmpEbAdjustArea((int)LorviZa.Service.EdgeTypes.Right,  this.viewModel.ObjectId);
            FmpEbAdjustArea fmpEbAdjustArea_lower  = new FmpEbAdjustArea((int)LorviZa.Service.EdgeTypes.Lower,  this.viewModel.ObjectId);

            this.UpperFrame.Content = fmpEbAdjustArea_upper;
            this.LeftFrame.Content  = fmpEbAdjustArea_left;
            this.LowerFrame.Content = fmpEbAdjustArea_lower;
            this.RightFrame.Content = fmpEbAdjustArea_right;


            FmpEbGamma fmpEbGamma = new FmpEbGamma(4);
            this.GammaFrame.Content = fmpEbGamma;
      

            var rightFloatingWindowViewModel = LorviZa.IntegratedImageAdjust.App.GetService<ViewModels.RightFloatingWindowViewModel>();

            var objectId = string.Empty;

            // This view model is only checked for null here. If it does not resolve, none of the
            // panel setup below runs.
            if (rightFloatingWindowViewModel != null)
            {
                // FMP出力装置IDの取得、保持
                objectId = this.viewModel.ObjectId;
                if (!string.IsNullOrEmpty(objectId))
                {
                    Model.ContentsOutlineObject contentsOutline = IIAController.Controller.MasterDataManager.Default.GetContentAreasByFmpOutputId(objectId);
                    // The obj re-download is skipped when no content outline is found, but the
                    // panel setup below still runs.
                    if (contentsOutline != null)
                    {
                        // Objファイルを再ダウンロード
                        this.viewModel.DownloadAllContentsObjFile(contentsOutline);
                    }

                    // 本クラスのパネルを取得
                    var fmpEdgeBlendingPanel = LorviZa.IntegratedImageAdjust.App.GetService<FmpEdgeBlendingPanel>();
                    if (fmpEdgeBlendingPanel != null)
                    {
                        // 表示するFMPの出力装置IDをエリア調整パネルにセット
                        fmpEdgeBlendingPanel.SetObjectId(objectId);

                        // エリア調整パネルを更新して
                        fmpEdgeBlendingPanel.RefreshPanel();

                        // ジオメトリ補正ページに表示
                        var body = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
                        // An object that is not found counts as non-3D, so the panel is still
                        // shown. For a 3D object the panel is set up but not shown here.
                        if (body == null || !body.Is3DObject)
                        {
                            var geometryPage = LorviZa.IntegratedImageAdjust.App.GetService<GeomtryPage>();
                            if (geometryPage != null)
                            {
                                geometryPage.ShowPanel(fmpEdgeBlendingPanel);
                            }
                        }
                    }
                }
            }
        }

        private void CbxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips events raised while the XAML is still loading, when the grid fields may not be
            // assigned yet.
            if (this.IsInitialized)
            {
                // Index 0 shows the individual grid and 1 shows the content-area grid. Any other
                // value, including -1 when nothing is selected, shows the retouching grid.
                if (cbxMode.SelectedIndex == 0)
                {
                    IndividualGrid.Visibility = Visibility.Visible;
                    ForContentAreaGrid.Visibility = Visibility.Collapsed;
                    RetouchingModeGrid.Visibility = Visibility.Collapsed;
                }
                else if (cbxMode.SelectedIndex == 1)
                {
                    IndividualGrid.Visibility = Visibility.Collapsed;
                    ForContentAreaGrid.Visibility = Visibility.Visible;
                    RetouchingModeGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    IndividualGrid.Visibility = Visibility.Collapsed;
                    ForContentAreaGrid.Visibility = Visibility.Collapsed;
                    RetouchingModeGrid.Visibility = Visibility.Visible;
                }
            }
        }

        private void ApplyAllDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            // The gamma work runs inside the callback passed to the progress dialog.
            Views.Windows.ProgressBarWindow.ShowDialog(() =>
            {
                viewModel.ApplyAllDeviceGamma();
            });
        }
    }
}
