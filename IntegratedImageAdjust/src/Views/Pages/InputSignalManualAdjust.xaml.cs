/*
 * Code-behind for the manual input-signal page. It uses a
 * ProjectorInputSignalManualAdjustViewModel as DataContext, forwards combo box changes as
 * commands, and keeps the solid-linked icon pair matched to the view model's IsSolidLinked flag.
 * The isInit flag gates commands: it is true at start and after each refresh, so selection changes
 * raised by loading data are ignored, and only a mouse press on a combo box clears it. While
 * loaded, the page listens for the ImportPrjEnd message and reloads its data when it arrives.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// InputSignal.xaml 的互動邏輯
    /// </summary>
    public partial class InputSignalManualAdjust
    {
        public ProjectorInputSignalManualAdjustViewModel pjInputSignalVM;
        /// <summary>
        /// White brush that marks the unlinked state. SymbolIconSolidLinked_MouseLeftButtonDown
        /// compares the icon's colour with it to decide which way to switch.
        /// </summary>
        private SolidColorBrush originalBrushSolidLinked;
        private bool isInit = true;
        public InputSignalManualAdjust()
        {
            pjInputSignalVM = new ProjectorInputSignalManualAdjustViewModel();
            InitializeComponent();
            Loaded += InputSignal_Loaded;
            Unloaded += InputSignal_Unloaded;
            DataContext = pjInputSignalVM;
            // The page starts in the unlinked look: the disabled icon is shown and the white
            // linked icon is collapsed. The Loaded handler then syncs this with the view model.
            originalBrushSolidLinked = new SolidColorBrush(Colors.White);
            SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
            disableIcon.Visibility = Visibility.Visible;
            SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
        }

        private void InputSignal_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered on Loaded and removed on Unloaded, so only a loaded page reacts. The
            // handler ignores the message payload.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportPrjEnd, (o, p) =>
            {
                RefreshPage();
            });
            ScaleChangeValue("IsSolidLinked");       
        }
        private void InputSignal_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }
        private void RefreshPage()
        {
            // Set before reloading so that combo boxes updated by InitGetData and the navigation
            // refresh do not send commands.
            isInit = true;
            pjInputSignalVM.InitGetData();
            NavigationService.Refresh();
        }
        private void SystemSelectorComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!isInit)
            {
                pjInputSignalVM.ComboBoxToSendCommand.Execute(ProjectorInputSignalCommandType.InputSource);
            }
        }

        private void ZoomModeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!isInit)
            {
                pjInputSignalVM.ComboBoxToSendCommand.Execute(ProjectorInputSignalCommandType.Zoom);
                // Unlike the other two combo boxes, sending a zoom command turns the gate back on.
                // Later selection changes are then ignored until the next mouse press on a combo
                // box.
                isInit = true;
            }
        }

        private void AspectComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!isInit)
            {
                pjInputSignalVM.ComboBoxToSendCommand.Execute(ProjectorInputSignalCommandType.Aspect);
            }
        }

        private void ComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isInit = false;
        }

        /// <summary>
        /// The icon's current colour decides the new state, not the flag. White turns linking on
        /// and shows the cyan icon; any other colour turns it off. The earlier toggle of the flag
        /// is overwritten by the assignment in each branch. If Foreground is not a SolidColorBrush,
        /// nothing changes.
        /// </summary>
        private void SymbolIconSolidLinked_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SymbolIconSolidLinked.Foreground is SolidColorBrush originalBrush)
            {
                // 獲取 originalBrush 的顏色
                Color originalColor = originalBrush.Color;

                pjInputSignalVM.IsSolidLinked = !pjInputSignalVM.IsSolidLinked;
                if (originalColor == originalBrushSolidLinked.Color)
                {
                    disableIcon.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                    pjInputSignalVM.IsSolidLinked = true;
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                    pjInputSignalVM.IsSolidLinked = false;
                }
            }
        }

        /// <summary>
        /// Same switch, but driven by the toggled IsSolidLinked value rather than the icon colour.
        /// For example, false becomes true and the cyan linked icon is shown.
        /// </summary>
        private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           if (SymbolIconSolidLinked.Foreground is SolidColorBrush originalBrush)
            {
                // 獲取 originalBrush 的顏色
                Color originalColor = originalBrush.Color;
                pjInputSignalVM.IsSolidLinked = !pjInputSignalVM.IsSolidLinked;
                if (pjInputSignalVM.IsSolidLinked)
                {
                    disableIcon.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                    pjInputSignalVM.IsSolidLinked = true;
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                    pjInputSignalVM.IsSolidLinked = false;
                }
            }
        }

        /// <summary>
        /// Clears linking in the view model, then redraws the icons to match.
        /// </summary>
        private void Reset_ButtonClick(object sender, RoutedEventArgs e)
        {
            pjInputSignalVM.IsSolidLinked = false;
            ScaleChangeValue("IsSolidLinked");
        }

        /// <summary>
        /// Only the "IsSolidLinked" key is handled; any other string leaves the icons unchanged. It
        /// redraws the icon pair from the flag without changing the flag.
        /// </summary>
        private void ScaleChangeValue(string scale)
        {
            if (scale.Equals("IsSolidLinked"))
            {
                if (pjInputSignalVM.IsSolidLinked)
                {
                    disableIcon.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                }
            }
        }
        private void ButtonUpdateToLatest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The icons are redrawn afterwards so they reflect whatever IsSolidLinked holds once
            // UpdateToLatest returns.
            pjInputSignalVM.UpdateToLatest();
            ScaleChangeValue("IsSolidLinked");
        }
    }
}
