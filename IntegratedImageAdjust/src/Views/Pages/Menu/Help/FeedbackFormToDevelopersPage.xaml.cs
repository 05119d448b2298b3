/*
 * Code-behind for a dialog page that binds itself to a new FeedbackFormToDevelopersPageViewModel
 * and closes the window hosting it when its close button is clicked.
 */
using LorviZa.ViewModels.Menu.Help;
using System.Windows.Controls;
using System.Windows;
using LorviZa.Views.Pages.Menu.Help;
using LorviZa.Utilities;
namespace LorviZa.Views.Pages.Menu.Help
{
    public partial class FeedbackFormToDevelopersPage : Page
    {
        private FeedbackFormToDevelopersPageViewModel viewModel;

        public FeedbackFormToDevelopersPage()
        {
            viewModel = new FeedbackFormToDevelopersPageViewModel();
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already resolve against the view model.
            this.DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// 閉じるボタン押下時、ウィンドウを閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
