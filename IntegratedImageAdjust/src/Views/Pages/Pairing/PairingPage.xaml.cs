/*
 * Backs a page bound to a PairingPageViewModel that it creates in its constructor. When the device
 * tree loads, it asks the view model to load, then opens every tree node. Tree selection changes
 * and the export button go straight to the view model. Closing first sends the OFF test pattern
 * and then closes the window that holds the page.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Pairing;

namespace LorviZa.Views.Pages.Pairing
{
    /// <summary>
    /// PairingPage.xaml の相互作用ロジック
    /// </summary>
    public partial class PairingPage : Page
    {
        // Test patterns that closing the page sends; OFF turns the pattern off.
        private enum TEST_PATTERN_LIST { OFF }

        public PairingPageViewModel viewModel;

        public PairingPage()
        {
            // The DataContext is set before InitializeComponent, so bindings in the XAML see this
            // view model from the start.
            viewModel = new PairingPageViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            //// off測定用パターンを投影する
            viewModel.SetProjectorTestPattern(TEST_PATTERN_LIST.OFF.ToString());
            // The close happens only after the OFF pattern has been sent, so the projector is not
            // left showing a pattern.
            Utilities.Utilities.CloseWindow(this);
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Export();
        }
        private void ExpandAllTreeViewItems(ItemsControl parent)
        {
            foreach (object item in parent.Items)
            {
                // ContainerFromItem gives null for items whose container has not been generated
                // yet, and the null check skips those items.
                TreeViewItem treeViewItem = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (treeViewItem != null)
                {
                    treeViewItem.IsExpanded = true;
                    if (treeViewItem.HasItems)
                    {
                        // The walk is depth first. A child whose container is not generated yet is
                        // skipped by the null check one level down.
                        ExpandAllTreeViewItems(treeViewItem);
                    }
                }
            }
        }

        private void DeviceTree_Loaded(object sender, RoutedEventArgs e)
        {
            // The candidates are listed for the object type the opener set.
            viewModel.Loaded();
            // Expand all root items
            ExpandAllTreeViewItems(DeviceTree);
        }

        private void DeviceTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The whole event args are passed, so the command gets both the old and the new
            // selected item.
            viewModel.SelectedChangedCommand.Execute(e);
        }
    }
}
