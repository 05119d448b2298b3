/*
 * Builds the edge-blending adjust-area view model from a location and an object ID. It keeps the
 * location so that, on Loaded, it can place a gamma page for that same location in GammaFrame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.FMP;
using Wpf.Ui;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEbAdjustArea.xaml 的互動邏輯
    /// </summary>
    public partial class FmpEbAdjustArea : Page
    {
        private FmpEbAdjustAreaViewModel viewModel;
        private int _location;

        public FmpEbAdjustArea(int location, String strObjId)
        {
            InitializeComponent();
            viewModel = new FmpEbAdjustAreaViewModel(location, strObjId);
            DataContext = viewModel;
            _location = location;
        }

        /// <summary>
        /// コントロールが全て読み込まれた時に実行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Gamma位置
            var gamma = new FmpEbGamma(_location);
            // A new FmpEbGamma is created on every Loaded event, so each reload replaces the
            // frame's previous gamma page.
            GammaFrame.Content = gamma;
        }

    }
}
