/*
 * Code-behind for the input-selection page. It builds an InputSelectViewModel from the given
 * projector list, uses it as DataContext, and closes the hosting window on the close button.
 */
using LorviZa.Data;
using LorviZa.Utilities;
using LorviZa.ViewModels.InputSelect;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// InputSelectPanel.xaml 的互動邏輯
    /// </summary>
    public partial class InputSelectPanel : Page
    {
        /// <summary>
        /// Kept public so the creator of the page can reach the same view model the bindings use.
        /// </summary>
        public InputSelectViewModel viewModel;
        public InputSelectPanel(List<string> projectorList)
        {
            viewModel = new InputSelectViewModel(projectorList);
            DataContext = viewModel;
            InitializeComponent();
        }

        private void btnSelClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the containing window, not just this page.
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
