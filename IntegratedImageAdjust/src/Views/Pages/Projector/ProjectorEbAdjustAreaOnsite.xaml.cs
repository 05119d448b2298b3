/*
 * Shows one edge-blending frame (left, upper, right or lower) of a projector, built from shared
 * blending adjust data. Each time the page loads, it creates a fresh gamma panel for the same
 * frame, copies that frame's start and end positions into the view model, and then calls an
 * optional callback to update the middle panel. An IsInit flag on the view model is raised for the
 * duration of the load. The public _isLoadedOver flag tells outside code whether the page is
 * currently loaded.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.Views.Pages;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Model;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Windows;


namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEbAdjustAreaOnsite.xaml 交互逻辑
    /// </summary>
    public partial class ProjectorEbAdjustAreaOnsite : Page
    {
        /// <summary>
        /// Created once in the constructor and set as the DataContext.
        /// </summary>
        public ProjectorEbAdjustAreaOnsiteViewModel _viewModel;
        /// <summary>
        /// Selects which frame's location data and gamma panel the load uses. It is assigned after
        /// InitializeComponent but read only at load time.
        /// </summary>
        private EdgeBlendingFrameType _location;
        // プロジェクターのブレンデイングデータ
        public PjEdgeBlendingAdjustData ebAdjustData;
        // ページのロードが終わったかどうか
        public bool _isLoadedOver = false;
        // 中間の大きいパネルの更新用
        public Action SetMidPanelBgImage;

        public ProjectorEbAdjustAreaOnsite(EdgeBlendingFrameType location, PjEdgeBlendingAdjustData _ebAdjustData)
        {
            ebAdjustData = _ebAdjustData;
            _viewModel = new ProjectorEbAdjustAreaOnsiteViewModel(location, ebAdjustData);
            // The DataContext is assigned before InitializeComponent so that XAML bindings resolve
            // against the view model from the start.
            this.DataContext = _viewModel;
            InitializeComponent();
            _location = location;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            EdgeBlendingAreaLoad();
        }
        public void EdgeBlendingAreaLoad()
        {
            // Any view-model updates made while IsInit is true happen during initialization, not
            // during user edits.
            _viewModel.IsInit = true;  // データ取得前に初期化中を示すフラグ

            // ガンマ
            ProjectorEbGammaOnsite _gammaPanel = new ProjectorEbGammaOnsite(_location, ebAdjustData);
            GammaFrame.Content = _gammaPanel;
            ProjectorEbGammaOnsiteViewModel gammaOnsiteViewModel = (ProjectorEbGammaOnsiteViewModel)_gammaPanel.DataContext;

            // WidthPos takes the location's End value. A frame type not listed here leaves both
            // positions unchanged.
            switch (_location)
            {
                case EdgeBlendingFrameType.LeftFrame:
                    _viewModel.StartPos = ebAdjustData.EbLocationL.Start;
                    _viewModel.WidthPos = ebAdjustData.EbLocationL.End;
                    break;
                case EdgeBlendingFrameType.UpperFrame:
                    _viewModel.StartPos = ebAdjustData.EbLocationT.Start;
                    _viewModel.WidthPos = ebAdjustData.EbLocationT.End;
                    break;
                case EdgeBlendingFrameType.RightFrame:
                    _viewModel.StartPos = ebAdjustData.EbLocationR.Start;
                    _viewModel.WidthPos = ebAdjustData.EbLocationR.End;
                    break;
                case EdgeBlendingFrameType.LowerFrame:
                    _viewModel.StartPos = ebAdjustData.EbLocationB.Start;
                    _viewModel.WidthPos = ebAdjustData.EbLocationB.End;
                    break;
            }
            // Set before the callback runs, so the callback already sees the page as loaded.
            _isLoadedOver = true;
            // The callback is optional. When none is assigned, only this frame is refreshed.
            if (SetMidPanelBgImage != null)
            {
                SetMidPanelBgImage();
            }
            _viewModel.IsInit = false;  // 初期化終わり
        }

        // ビューモデルを再作成し、オブジェクトを更新する
        private void CreateViewModel(EdgeBlendingFrameType location ,PjEdgeBlendingAdjustData ebAdjustData)
        {
            // Replaces the _viewModel field only; the DataContext is not changed here.
            _viewModel = new ProjectorEbAdjustAreaOnsiteViewModel(location, ebAdjustData);
        }

        /// <summary>
        /// カーブ設定ConboBox　マウスホイール処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxBlendingCurve_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the tunnelling wheel event as handled stops it before it reaches the curve
            // ComboBox, so the wheel does not change the selected curve.
            e.Handled = true;
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleared on unload, so outside checks see false until the next load completes.
            _isLoadedOver = false;
        }
    }
}
