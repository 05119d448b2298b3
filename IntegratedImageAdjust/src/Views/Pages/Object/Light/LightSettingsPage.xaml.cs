/*
 * Code-behind for the light settings page, which hosts a navigation control and a content frame.
 * The last selected tab index is kept on the shared RightFloatingWindowViewModel, so a new
 * instance of the page restores the previous selection. The page also sends undo-command
 * activation and deactivation messages to WeakReferenceMessenger when its frame loads and when the
 * page unloads.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Pages.Object.Light;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.IntegratedImageAdjust;
using CommunityToolkit.Mvvm.Messaging;
using System;

namespace LorviZa.Views.Pages.Object.Light
{
    /// <summary>
    /// LightSettingsPage.xaml の相互作用ロジック
    /// </summary>
    public partial class LightSettingsPage : UiPage, IDisposable
    {
        private LightSettingsPageViewModel _vm;
        /// <summary>
        /// Resolved in a field initializer, so it is already set, or null, when the constructor
        /// body runs; every use below checks it for null.
        /// </summary>
        private RightFloatingWindowViewModel rfwvm = App.GetService<RightFloatingWindowViewModel>();
        public LightSettingsPage()
        {
            _vm = new LightSettingsPageViewModel();
            DataContext = _vm;
            InitializeComponent();
            Unloaded += LightSettingsPage_Unloaded;
            if (rfwvm != null)
            {
                ContentsDevice.Content = null;
                // A stored index of 0 leaves the frame empty here. Any other value, for example 2,
                // navigates to LightTransformPage and then selects index 2 in RootNavigation.
                if (rfwvm.SimLightSelectedPageIdx != 0)
                {
                    LightTransformPage lt_page = new LightTransformPage();
                    ContentsDevice.Navigate(lt_page);//Light
                    RootNavigation.SelectedPageIndex = rfwvm.SimLightSelectedPageIdx;
                }
            }
        }

        private void LightSettingsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Sends a boxed false under the deactivate token; Send returns the message itself, so
            // retobj is that same object.
            object? retobj = WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);

        }

        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }

        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                // Writes the current selection back to the shared view model so the constructor of
                // the next LightSettingsPage can restore it.
                rfwvm.SimLightSelectedPageIdx = RootNavigation.SelectedPageIndex;
            }
        }

        private void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            object? retobj = WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
        }
    }
}
