/*
 * Binds the color panel page to its own FmpColorPanelViewModel, created with the page and exposed
 * as a public field, and set as DataContext before InitializeComponent.
 */
using LorviZa.ViewModels.FMP;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpColorPanel.xaml 的互動邏輯
    /// </summary>
    public partial class FmpColorPanel : UiPage
    {
        public FmpColorPanelViewModel fmpColorPanelViewModel = new FmpColorPanelViewModel();

        public FmpColorPanel()
        {
            DataContext = fmpColorPanelViewModel;
            InitializeComponent();
        }
    }
}
