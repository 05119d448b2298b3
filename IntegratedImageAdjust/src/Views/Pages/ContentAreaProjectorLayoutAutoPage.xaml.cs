/*
 * Page that creates its own view model as its data context and closes its enclosing window when
 * that view model raises CloseRequest.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Windows.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for ContentAreaProjectorLayoutAutoPage.xaml
    /// </summary>
    public partial class ContentAreaProjectorLayoutAutoPage : Page
    {
        private ContentAreaProjectorLayoutAutoPageViewModel _vm;
        /// <summary>
        /// Constructor
        /// </summary>
        public ContentAreaProjectorLayoutAutoPage()
        {
            _vm = new ContentAreaProjectorLayoutAutoPageViewModel();
            this.DataContext = _vm;
            InitializeComponent();

            // Subscribed after InitializeComponent and never removed, so the handler lives as long
            // as the view model.
            _vm.CloseRequest += viewModel_CloseRequest;
        }

        /// <summary>
        /// CloseRequest
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewModel_CloseRequest(object sender, EventArgs e)
        {
            // Passes this page to the shared CloseWindow helper.
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
