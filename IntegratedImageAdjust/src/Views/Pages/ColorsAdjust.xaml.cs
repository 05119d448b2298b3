/*
 * Lets the user switch colour matching between off, three-colour and seven-colour modes and edit
 * the per-channel values held by ColorsAdjustViewModel. The constructor makes the view model the
 * DataContext and runs its OnLoad once, guarded by a flag on ColorAdjustData.ColorMatchingInfo. It
 * then shows the panel group that matches the stored ColorType. While loaded, the page listens on
 * the ColorsAdjustUpdate token and hands each message to the UI thread, which calls
 * OnSendData_Loaded; unloading unregisters and sets IsStop. Changing the combo box swaps panels,
 * stores the type and calls CheckColorType, and the execute button writes preset values and calls
 * OnResetData.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using System.Windows;
using System.Windows.Controls;
using System;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for ColorsAdjust.xaml
    /// </summary>
    public partial class ColorsAdjust : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// One view model per page instance; it is the DataContext and the target of every handler
        /// below.
        /// </summary>
        private ColorsAdjustViewModel _vm;

        public ColorsAdjust()
        {
            _vm = new ColorsAdjustViewModel();
            // DataContext is assigned before InitializeComponent, so XAML bindings resolve against
            // the view model as soon as the elements are created.
            this.DataContext = _vm;

            InitializeComponent();
            // This needs the named elements that InitializeComponent creates. It starts from
            // everything collapsed so the switch below reveals exactly one group.
            CollapsedItem();
            // OnLoad runs only while Isload is false, and the flag is set right after it. Later
            // constructions that see the same ColorMatchingInfo therefore skip it.
            if (!_vm.ColorAdjustData.ColorMatchingInfo.Isload)
            {
                _vm.OnLoad();
                _vm.ColorAdjustData.ColorMatchingInfo.Isload = true;
            }

            // Maps the stored ColorType to a combo index and a visible group. Any value outside 0
            // to 2, for example 5, falls to default and shows the three-colour layout.
            switch (_vm.ColorType)
            {
                case 0:
                    cbxColorType.SelectedIndex = 0;
                    OFF.Visibility = Visibility.Visible;
                    break;

                case 1:
                    cbxColorType.SelectedIndex = 1;
                    color3Grid.Visibility = Visibility.Visible;
                    btnExcute.Visibility = Visibility.Visible;
                    break;

                case 2:
                    cbxColorType.SelectedIndex = 2;
                    color7Grid.Visibility = Visibility.Visible;
                    btnExcute.Visibility = Visibility.Visible;
                    break;

                default:
                    cbxColorType.SelectedIndex = 1;
                    color3Grid.Visibility = Visibility.Visible;
                    btnExcute.Visibility = Visibility.Visible;
                    break;
            }            
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Any string sent on this token triggers a refresh, because the message body is
            // ignored. Registering here and unregistering in Page_Unloaded keeps the pair
            // balanced. WeakReferenceMessenger throws if the same recipient registers twice for
            // one token.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ColorsAdjustUpdate, (o, m) =>
            {
                UploadColors();
            });

            // Show FmpColorPanel when ColorsAdjust loads
            if (App.GetService<ContentsRootPanel>() != null)
            {
                // The colour panel is shown only when both ContentsRootPanel and GeomtryPage
                // resolve from App.GetService. A new FmpColorPanel is created on each load.
                var GeomtryPage = App.GetService<GeomtryPage>();
                if(GeomtryPage != null)
                {
                    var FmpAdjustPanel = new FMP.FmpColorPanel();
                    GeomtryPage.ShowPanel(FmpAdjustPanel);
                }
            }

            // IsStop is cleared before OnLoadTask starts and set again in Page_Unloaded, so the
            // pair brackets the time the page is loaded.
            _vm.IsStop = false;
            _vm.OnLoadTask();      
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ColorsAdjustUpdate);

            _vm.IsStop = true;
        }

        /// <summary>
        /// Thread - Pattern Data
        /// </summary>
        private void UploadColors()
        {
            // BeginInvoke queues the call on this page's dispatcher without blocking the sender.
            // This lets messages raised on another thread reach view-model code on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
           {
               _vm.OnSendData_Loaded();
           }));
        }

        private void cbxColorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The IsInitialized check ignores selection changes raised while the XAML is still
            // loading.
            if (cbxColorType.SelectedItem != null && IsInitialized)
            {
                CollapsedItem();

                // Uses the same index-to-panel mapping as the constructor, but here the index
                // drives ColorType. CheckColorType runs only after ColorType has been updated.
                switch (cbxColorType.SelectedIndex)
                {
                    case 0:
                        OFF.Visibility = Visibility.Visible;
                        _vm.ColorType = 0;
                        break;
                    case 1:
                        color3Grid.Visibility = Visibility.Visible;
                        btnExcute.Visibility = Visibility.Visible;                        
                        _vm.ColorType = 1;
                        break;
                    case 2:
                        color7Grid.Visibility = Visibility.Visible;
                        btnExcute.Visibility = Visibility.Visible;
                        _vm.ColorType = 2;
                        break;
                    default:
                        color3Grid.Visibility = Visibility.Visible;
                        btnExcute.Visibility = Visibility.Visible;
                        break;
                }
                _vm.CheckColorType();
            }            
        }

        /// <summary>
        /// Hides all four groups; callers then reveal one. OFF is shown only for index 0, and
        /// btnExcute only for indices 1 and 2.
        /// </summary>
        private void CollapsedItem()
        {
            OFF.Visibility = Visibility.Collapsed;
            color3Grid.Visibility = Visibility.Collapsed;
            color7Grid.Visibility = Visibility.Collapsed;
            btnExcute.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resets each colour to its pure primary mix: channels belonging to the colour get Maximum
        /// and the rest get Minimum. For example, in seven-colour mode Cyan becomes R=Minimum,
        /// G=Maximum, B=Maximum, and White gets all three at Maximum. OnResetData runs after every
        /// value is assigned.
        /// </summary>
        private void btnExcute_Click(object sender, RoutedEventArgs e)
        {
            if (cbxColorType.SelectedItem != null && IsInitialized)
            {
                switch (cbxColorType.SelectedIndex)
                {
                    case 0:
                        break;

                    case 1:
                        _vm.RedR = _vm.Maximum;
                        _vm.RedG = _vm.Minimum;
                        _vm.RedB = _vm.Minimum;

                        _vm.GreenR = _vm.Minimum;
                        _vm.GreenG = _vm.Maximum;
                        _vm.GreenB = _vm.Minimum;

                        _vm.BlueR = _vm.Minimum;
                        _vm.BlueG = _vm.Minimum;
                        _vm.BlueB = _vm.Maximum;

                        _vm.White = _vm.Maximum;

                        _vm.OnResetData();
                        break;

                    case 2:
                        _vm.RedR7 = _vm.Maximum;
                        _vm.RedG7 = _vm.Minimum;
                        _vm.RedB7 = _vm.Minimum;

                        _vm.GreenR7 = _vm.Minimum;
                        _vm.GreenG7 = _vm.Maximum;
                        _vm.GreenB7 = _vm.Minimum;

                        _vm.BlueR7 = _vm.Minimum;
                        _vm.BlueG7 = _vm.Minimum;
                        _vm.BlueB7 = _vm.Maximum;

                        _vm.CyanR = _vm.Minimum;//G
                        _vm.CyanG = _vm.Maximum;//G
                        _vm.CyanB = _vm.Maximum;//B

                        _vm.MagentaR = _vm.Maximum;//R
                        _vm.MagentaG = _vm.Minimum;//R
                        _vm.MagentaB = _vm.Maximum;//B

                        _vm.YellowR = _vm.Maximum;//R
                        _vm.YellowG = _vm.Maximum;//G
                        _vm.YellowB = _vm.Minimum;

                        _vm.WhiteR = _vm.Maximum;
                        _vm.WhiteG = _vm.Maximum;
                        _vm.WhiteB = _vm.Maximum;

                        _vm.OnResetData();
                        break;
                }
            }
        }


        /// <summary>
        /// Marks the view model inactive and detaches it from the page.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }

        /// <summary>
        /// Reapplies the visibility of the current selection whenever the drop-down opens. For
        /// indices 1 and 2 it also rewrites ColorType.
        /// </summary>
        private void MyComboBox_DropDownOpened(object? sender, EventArgs e)
        {
            if (cbxColorType.SelectedItem != null && IsInitialized)
            {
                CollapsedItem();
                switch (cbxColorType.SelectedIndex)
                {
                    case 0:
                        OFF.Visibility = Visibility.Visible;
                        break;
                    case 1:
                        color3Grid.Visibility = Visibility.Visible;
                        btnExcute.Visibility = Visibility.Visible;
                        _vm.ColorType = 1;
                        break;
                    case 2:
                        color7Grid.Visibility = Visibility.Visible;
                        btnExcute.Visibility = Visibility.Visible;
                        _vm.ColorType = 2;
                        break;
                    default:
                        color3Grid.Visibility = Visibility.Visible;
                        btnExcute.Visibility = Visibility.Visible;
                        break;
                }
            }
        }
    }
}
