/*
 * Hosts a native Unity window inside a WPF page and keeps it placed over rootGrid in device
 * pixels. The Loaded event sets isLoaded and starts a 5 ms timer. The timer's first tick places
 * the window through InitUnityView and then stops the timer, so each load produces a single
 * placement. Later size changes resize the window only once UnityDLL reports a non-zero window
 * handle. After placement, focus goes back to the main UI. The page also handles keys for radio
 * buttons inside a Grid: Space is swallowed, and Enter and the arrow keys check a button and run
 * its command.
 */
using LorviZa.Service;
using LorviZa.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Wpf.Ui.Common.Interfaces;
using Wpf.Ui.Mvvm.Contracts;
using Wpf.Ui.Mvvm.Services;
using LorviZa.Services;
using LorviZa.UnityLib;
using LorviZa.IntegratedImageAdjust;

#nullable disable

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for Geo3DView.xaml
    /// </summary>
    public partial class Geo3DView : INavigableView<Geo3DViewViewModel>
    {
        private IWindowsFocusService _windowsFocusService;

        /// <summary>
        /// A direct cast, so construction throws if the registered navigation window does not
        /// implement IIAMainWindow.
        /// </summary>
        private readonly IIAMainWindow _mainWindow;

        #region TaskSync
        /// <summary>レンダ用タスク。</summary>
        private Task renderTask;

        /// <summary>Unity初期位置</summary>
        private UnityInitializeMsg unityInitializeMsg;

        /// <summary>読み込みが完了しているかどうか</summary>
        private bool isLoaded;

        /// <summary>
        /// Acts as a one-shot delay: UiPage_Loaded starts it and the first tick stops it.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer();
        #endregion

        /// <summary>
        /// Gets the ViewModel.
        /// </summary>
        public Geo3DViewViewModel ViewModel { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:LorviZa.Views.Pages.Geo3DView" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="windowsFocusService">Window focus service</param>
        public Geo3DView(Geo3DViewViewModel viewModel, IWindowsFocusService windowsFocusService)
        {
            ViewModel = viewModel;
            DataContext = ViewModel;

            this.InitializeComponent();

            _mainWindow = (IIAMainWindow)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            this._windowsFocusService = windowsFocusService;
            this.timer.Tick += this.Timer_Tick;
            // TimeSpan(0,0,0,0,5) is 5 milliseconds. The tick runs later on the dispatcher, so
            // placement happens after the Loaded handler has returned.
            this.timer.Interval = new TimeSpan(0, 0, 0, 0, 5);
            // The timer stays idle until UiPage_Loaded starts it.
            this.timer.Stop();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.InitUnityView();

            // Stopping after the first tick keeps InitUnityView from repeating every 5 ms.
            this.timer.Stop();
        }
        
        #region ViewEvents
        /// <summary>
        /// Widget initialization process
        /// </summary>
        public void InitUnityView()
        {
            // Protects against a pending tick or an outside call that arrives after Unloaded has
            // cleared the flag.
            if (!isLoaded)
            {
                return;
            }
            
            // The position is relative to the window in device-independent units and is scaled to
            // pixels below. For example, at 150% scaling (1.5), a point at (200, 100) becomes
            // (300, 150), and an 802×602 grid becomes (800×1.5)×(600×1.5) = 1200×900 after the
            // 2-unit trim.
            var point = this.rootGrid.TranslatePoint(new Point(0, 0), null);
            var dpi = VisualTreeHelper.GetDpi(this);
            var unityWindowProcesshwnd = ((HwndSource)HwndSource.FromVisual(this.rootGrid)).Handle;

            // フォームを配置するコントロールのハンドルを指定する
            UnityDLL.ResizeUnityWindow(
                (int)(point.X * dpi.DpiScaleX),
                (int)(point.Y * dpi.DpiScaleY),
                (int)((this.rootGrid.ActualWidth - 2) * dpi.DpiScaleX),
                (int)((this.rootGrid.ActualHeight - 2) * dpi.DpiScaleY));

            // UnityフォームにフォーカスをあてるとWPFのフォーカスが死ぬため、メインウィンドにフォーカスを戻す。
            if ((App.GetService<IWindowsFocusService>() as WindowsFocusService) is WindowsFocusService w1)
            {
                // This runs only when the service resolves to WindowsFocusService; a null MainUI
                // skips the focus call but the mouse check still starts.
                w1.MainUI?.Focus();
                w1.StartMouseCheck();
            }
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.isLoaded = true;
            this.timer.Start();
        }

        private void UnityFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A zero handle means the Unity window does not exist yet, so there is nothing to
            // resize; InitUnityView does the first placement.
            if (UnityDLL.UnityHwnd == IntPtr.Zero)
            {
                return;
            }

            var dpi = VisualTreeHelper.GetDpi(this);
            // The new size comes from e.NewSize, and the position is read again because a resize
            // can also move the grid.
            var point = this.rootGrid.TranslatePoint(new Point(0, 0), null);
            // フォームを配置するコントロールのハンドルを指定する
            UnityDLL.ResizeUnityWindow((int)(point.X * dpi.DpiScaleX), (int)(point.Y * dpi.DpiScaleX), (int)((e.NewSize.Width - 2) * dpi.DpiScaleX), (int)((e.NewSize.Height - 2) * dpi.DpiScaleX));
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the flag makes later InitUnityView calls return early; the timer itself is
            // not stopped here.
            this.isLoaded = false;
        }
        #endregion
        
        private void RadioButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Marking Space as handled keeps the radio button from acting on it.
                e.Handled = true;
            }
            // Handle enter key activation
            else if (e.Key == Key.Enter)
            {
                e.Handled = true;

                RadioButton radioButton = sender as RadioButton;
                if (radioButton != null)
                {
                    // The button is checked first; its command runs only if CanExecute accepts the
                    // same parameter.
                    radioButton.IsChecked = true;
                    
                    if (radioButton.Command != null && radioButton.Command.CanExecute(radioButton.CommandParameter))
                    {
                        radioButton.Command.Execute(radioButton.CommandParameter);
                    }
                }
            }
            // Handle arrow key navigation for RadioButton groups
            else if (e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Left)
            {
                e.Handled = true;

                var radioButton = sender as RadioButton;
                if (radioButton != null)
                {
                    // Arrow navigation works only among sibling buttons in a Grid; with any other
                    // parent the key is still swallowed but nothing moves.
                    var parent = radioButton.Parent as Grid;
                    if (parent != null)
                    {
                        // The order follows the Grid's Children collection, not the buttons'
                        // on-screen positions.
                        var radioButtons = parent.Children.OfType<RadioButton>().ToList();
                        int currentIndex = radioButtons.IndexOf(radioButton);

                        int newIndex;
                        if (e.Key == Key.Right || e.Key == Key.Down)
                        {
                            // Wraps forward: with 4 buttons, Right at index 3 gives (3+1)%4 = 0.
                            newIndex = (currentIndex + 1) % radioButtons.Count;
                        }
                        else // Key.Left or Key.Up
                        {
                            // Adding Count keeps the left operand non-negative, because C# % keeps
                            // the sign of the dividend: Left at index 0 with 4 buttons gives
                            // (0-1+4)%4 = 3.
                            newIndex = (currentIndex - 1 + radioButtons.Count) % radioButtons.Count;
                        }

                        var newRadioButton = radioButtons[newIndex];
                        newRadioButton.IsChecked = true;
                        // Moving focus makes the next arrow key start from the newly selected
                        // button.
                        newRadioButton.Focus();

                        // Execute command when switching by arrow keys
                        if (newRadioButton.Command != null && newRadioButton.Command.CanExecute(newRadioButton.CommandParameter))
                        {
                            newRadioButton.Command.Execute(newRadioButton.CommandParameter);
                        }
                    }
                }
            }
        }
    }
}
