/*
 * Rotation page that binds a new ProjectorGeoRotationViewModel and forwards the keystone flag to
 * it. Pressing the reset icon highlights it, and releasing it restores the colour and sets both
 * the rotation slider and the number box to 0. Typed input into the number box is limited to
 * digits, '.' and '-'.
 */
using LorviZa.Model;
using LorviZa.ViewModels.Projector;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoRotation.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorGeoRotation : Page
    {
        ProjectorGeoRotationViewModel viewModel;
        private Brush originalBrush;

        public ProjectorGeoRotation()
        {
            InitializeComponent();
            viewModel = new ProjectorGeoRotationViewModel();
            this.DataContext = viewModel;
            // Read after InitializeComponent, when SymbolIconReset exists, so the mouse-up handler
            // can restore the icon's starting colour after the press highlight.
            originalBrush = SymbolIconReset.Foreground;
        }
        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            if (viewModel != null)
            {
                viewModel.SetFmpGeoKeystone(isKeyStone);
            }
        }

        private void DegreeSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SymbolIconReset.Foreground = originalBrush;
            this.SliderRotationD.Value = 0;
            this.NBRotation.Value = 0;
        }

        private void DegreeSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void NumberBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 入力された文字が数値かどうかをチェック
            if (string.IsNullOrEmpty(e.Text) || !e.Text.All(char.IsDigit) && !e.Text.Equals(".") && !e.Text.Equals("-"))
            {
                e.Handled = true; // イベントを処理済みとしてマークし、入力を無視
            }
        }
    }
}
