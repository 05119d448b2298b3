/*
 * Code-behind for a side page whose content area is either 384 wide or collapsed to 0. Messages
 * sent on the ShowPropertyPage and HidePropertyPage tokens drive show and hide, and the toggle
 * button's click changes the width on its own. Show and hide both update the view model's IsShow
 * flag and the button's checked state. A button click changes only the width.
 */
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.CMS.Playlist;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// EditPlayListPropertyPage.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlayListPropertyPage : Page
    {
        EditPlayListPropertyPageViewModel viewModel;
        public EditPlayListPropertyPage()
        {
            viewModel = new EditPlayListPropertyPageViewModel();
            DataContext = viewModel;
            InitializeComponent();
            // The string payload of either message is ignored; receiving the token alone triggers
            // the action, and the page is the recipient held weakly by the messenger.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ShowPropertyPage, (o, m) =>
            {
                ShowPropertyPage();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.HidePropertyPage, (o, m) =>
            {
                HidePropertyPage();
            });
        }

        private void HidePropertyPage()
        {
            // Hide is marshalled to the UI thread, so it may be sent from any thread; Show touches
            // the controls directly and so must be sent from the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                viewModel.IsShow = false;
                // The width is restored to 384 even while hiding, so a later show or expand starts
                // at full width.
                this.contentArea.Width = 384;
                this.btnCollapsed.IsChecked = false;
            });
        }

        private void ShowPropertyPage()
        {
            this.contentArea.Width = 384;
            this.btnCollapsed.IsChecked = true;
            viewModel.IsShow = true;
        }

        private void btnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = (ToggleButton)sender;
            if (btn == null)
            {
                return;
            }
            // Checked expands the area to 384, unchecked collapses it to 0; IsShow is left
            // unchanged here.
            setWindowExpand(btn.IsChecked.Value);
        }

        private void setWindowExpand(bool flag)
        {
            if (flag == false)
            {
                this.contentArea.Width = 0;
            }
            else
            {
                this.contentArea.Width = 384;
            }
        }
    }
}
