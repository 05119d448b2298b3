/*
 * Hosts the edge-blending page for the device shown in the right floating window. It builds the
 * page's view model and child adjustment controls and, for 3D devices, a separate floating panel.
 * The constructor picks the view model from the device's type and 3D flag. The Loaded handler
 * fills the frames, records the device id and kind, and opens the matching panel at its saved
 * position. closeWindow reads that recorded kind, so it only acts after Loaded has run; it saves
 * the panel's geometry back to the device object and closes it on unload or on a "-1" message.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Common;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.FMP;
using LorviZa.Model;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.ViewModels.FMP;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Interaction logic for Projector3DSimEdgeBlending.xaml
    /// </summary>
    public partial class Projector3DSimEdgeBlending : Page
    {
        /// <summary>
        /// Chosen in CreateViewModel. It stays null when there is no device id or object, when a 3D
        /// object is neither a projector nor an FmpOutput, or when a non-3D object is not an
        /// FmpOutput; the page then gets a null DataContext.
        /// </summary>
        private BasePageViewModel _viewModel;

        /// <summary>
        /// Captured in Loaded from the floating window view model; closeWindow uses it to find the
        /// object whose pop-window geometry it saves.
        /// </summary>
        private string _objectId = string.Empty;
        /// <summary>
        /// Set in Loaded to "Projector" or "FmpOutput"; closeWindow compares against these exact
        /// strings, and while it stays empty nothing is closed.
        /// </summary>
        private string DeviceType = string.Empty;

        public Projector3DSimEdgeBlending()
        {
            InitializeComponent();
            // Must run before DataContext is assigned, since it is what fills _viewModel.
            CreateViewModel();
            DataContext = _viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Every message on this token is handed to closeWindow, which acts only on "-1"; the
            // registration is removed again in UserControl_Unloaded.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingCenterWinShow, (o, m) =>
            {
                closeWindow(m);

                return;
            });

            // The four adjustment areas are built with indices 0 to 3 and the gamma control with
            // index 4; each frame receives the instance assigned to it below.
            var upper = new Projector3DSimEbAdjustArea(0);
            var right = new Projector3DSimEbAdjustArea(1);
            var lower = new Projector3DSimEbAdjustArea(2);
            var left = new Projector3DSimEbAdjustArea(3);

            this.UpperFrame.Content = right;
            this.LeftFrame.Content = upper;
            this.LowerFrame.Content = left;
            this.RightFrame.Content = lower;

            var gamma = new Projector3DSimEbGamma(4);
            this.GammaFrame.Content = gamma;

            var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            if (rightFloatingWindowViewModel != null)
            {
                this._objectId = rightFloatingWindowViewModel.ShowDeviceId;

                if (!string.IsNullOrEmpty(this._objectId))
                {
                    var obj = MasterDataManager.Default.GetObject(_objectId);

                    if (obj is ProjectorObject)
                    {
                        this.DeviceType = "Projector";

                        // A non-3D projector opens no panel, but DeviceType is already recorded,
                        // so closeWindow will still look up the projector panel service instance.
                        if (obj.Is3DObject)
                        {
                            Projector3DSimEdgeBlendingPanel panel = App.GetService<Projector3DSimEdgeBlendingPanel>();
                            if (panel != null)
                            {
                                panel.SetObjectId(_objectId);

                                var prjObj = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;

                                // The panel reopens with the size and position that closeWindow
                                // last saved on the object; arguments go height, width, left, top.
                                if (prjObj != null)
                                    PopWindowHelper.ShowWindow(panel, (int)prjObj.PopWIndowHeight, (int)prjObj.PopWindowWidth, (int)prjObj.PopWindowLeft, (int)prjObj.PopWindowTop);
                            }
                        }
                    }
                    else if (obj is FmpOutput)
                    {
                        // Recorded even for a non-3D FmpOutput, which opens no panel here.
                        this.DeviceType = "FmpOutput";

                        if (obj.Is3DObject)
                        {
                            Fmp3DSimEdgeBlendingPanel panel = App.GetService<Fmp3DSimEdgeBlendingPanel>();
                            if (panel != null)
                            {
                                panel.SetObjectId(_objectId);

                                var fmpObj = MasterDataManager.Default.GetObject(_objectId) as FmpOutput;

                                // Same geometry restore as the projector branch, read from the
                                // FmpOutput object.
                                if (fmpObj != null)
                                    PopWindowHelper.ShowWindow(panel, (int)fmpObj.PopWIndowHeight, (int)fmpObj.PopWindowWidth, (int)fmpObj.PopWindowLeft, (int)fmpObj.PopWindowTop);
                            }
                        }
                    }
                }
            }
        }

        private void CbxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while InitializeComponent is still applying XAML values,
            // before the grids exist, so it is ignored until the page is initialized.
            if (this.IsInitialized)
            {
                // Index 0 shows the individual grid and any other index the content-area grid;
                // Hidden keeps the other grid's layout space reserved.
                if (this.cbxMode.SelectedIndex == 0)
                {
                    this.IndividualGrid.Visibility = Visibility.Visible;
                    this.ForContentAreaGrid.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.IndividualGrid.Visibility = Visibility.Hidden;
                    this.ForContentAreaGrid.Visibility = Visibility.Visible;
                }
            }
        }

        private void ApplyAllDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            // The method is called by name on whichever view model CreateViewModel chose, so no
            // cast from BasePageViewModel is needed.
            Utilities.Utilities.InvokeMethod(_viewModel, "ApplyAllDeviceGamma", null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);

            // "-1" is the only value closeWindow acts on, so unloading closes the panel recorded
            // by Loaded.
            closeWindow("-1");
        }

        private void closeWindow(string message)
        {
            // Any other message value leaves the panel open.
            if (message == "-1")
            {
                if (DeviceType.Equals("Projector"))
                {
                    Projector3DSimEdgeBlendingPanel panel = App.GetService<Projector3DSimEdgeBlendingPanel>();
                    if (panel != null)
                    {
                        // GetWindow returns null when the panel is not hosted in a window; then no
                        // geometry is saved, but the panel is still closed.
                        var _window = Window.GetWindow(panel);
                        if (_window != null)
                        {
                            var prjObj = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;

                            if (prjObj != null)
                            {
                                // This saved geometry is what Loaded passes to ShowWindow next
                                // time, so the panel reopens where it was left.
                                prjObj.PopWindowLeft = _window.Left;
                                prjObj.PopWindowTop = _window.Top;
                                prjObj.PopWindowWidth = _window.ActualWidth;
                                prjObj.PopWIndowHeight = _window.ActualHeight;
                            }
                        }

                        Utilities.Utilities.CloseWindow(panel);

                        return;
                    }

                }
                else if (DeviceType.Equals("FmpOutput"))
                {
                    Fmp3DSimEdgeBlendingPanel panel = App.GetService<Fmp3DSimEdgeBlendingPanel>();
                    if (panel != null)
                    {
                        // Mirrors the projector branch, with the FmpOutput object receiving the
                        // geometry.
                        var _window = Window.GetWindow(panel);
                        if (_window != null)
                        {
                            var fmpObj = MasterDataManager.Default.GetObject(_objectId) as FmpOutput;

                            if (fmpObj != null)
                            {
                                fmpObj.PopWindowLeft = _window.Left;
                                fmpObj.PopWindowTop = _window.Top;
                                fmpObj.PopWindowWidth = _window.ActualWidth;
                                fmpObj.PopWIndowHeight = _window.ActualHeight;
                            }
                        }

                        Utilities.Utilities.CloseWindow(panel);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the same ShowDeviceId as Loaded. A 3D projector or 3D FmpOutput gets a 3D
        /// simulation view model, and a non-3D FmpOutput gets the plain edge-blending one.
        /// </summary>
        private void CreateViewModel()
        {
            var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();

            string _deviceId = string.Empty;

            if (rightFloatingWindowViewModel != null)
            {
                _deviceId = rightFloatingWindowViewModel.ShowDeviceId;

                if (!string.IsNullOrEmpty(_deviceId))
                {
                    var obj = MasterDataManager.Default.GetObject(_deviceId);

                    if (obj != null)
                    {
                        if (obj.Is3DObject)
                        {
                            if (obj is ProjectorObject)
                            {
                                _viewModel = new Projector3DSimEdgeBlendingViewModel();
                            }
                            else if (obj is FmpOutput)
                            {
                                _viewModel = new Fmp3DSimEdgeBlendingViewModel();
                            }
                        }
                        else
                        {
                            if (obj is FmpOutput)
                            {
                                _viewModel = new FmpEdgeBlendingViewModel();
                            }
                        }
                    }
                }
            }
        }
    }
}
