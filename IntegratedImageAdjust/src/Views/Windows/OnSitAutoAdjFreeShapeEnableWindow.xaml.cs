/*
 * Edits the free-shape settings of one outline object and writes them back to that object when OK
 * is pressed. The constructor binds the view model before InitializeComponent so the XAML bindings
 * find it, and makes the application's main window the owner. On Loaded, the window is reordered
 * relative to the process's main window handle, then placed at the configured dialog position or
 * centred on the owner. OK converts the view model's state into a FreeShapeSaveIn value and a
 * KeepGeo flag on the master object, records whether free shape was switched on or off, and
 * closes.
 */
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorviZa.Views.Windows
{
    public partial class OnSitAutoAdjFreeShapeEnableWindow : Window
    {
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        /// <summary>
        /// Flags for SetWindowPos: with NOSIZE and NOMOVE the x, y, cx and cy arguments are
        /// ignored, so only the Z-order and visibility change.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001; // サイズを変更しない
        private const uint SWP_NOMOVE = 0x0002; // 位置を変更しない
        private const uint SWP_SHOWWINDOW = 0x0040; // ウィンドウを表示

        private IntPtr mainWindowHandle;

        /// <summary>
        /// Set only in btnOk_Click, and never cleared in this class, so a caller can read it after
        /// the window closes.
        /// </summary>
        private bool _freeShapeEnableChanged = false;

        public bool FreeShapeEnableChanged
        {
            get { return _freeShapeEnableChanged; }
            set { _freeShapeEnableChanged = value; }
        }

        OnSitAutoAdjFreeShapeEnableWindowViewModel _viewModel = new OnSitAutoAdjFreeShapeEnableWindowViewModel();
        public OnSitAutoAdjFreeShapeEnableWindow()
        {
            DataContext = _viewModel;
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle exists only after the window has been created, which is why this runs in
            // Loaded rather than in the constructor.
            var currentWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            // Passing the main window handle as hWndInsertAfter places this window directly behind
            // it in the Z-order, while leaving its position and size unchanged.
            SetWindowPos(currentWindowHandle, mainWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

            SetCustomWindowPosition();
        }

        /// <summary>
        /// カスタムウィンドウ位置を設定
        /// </summary>
        private void SetCustomWindowPosition()
        {
            // Uses the WinForms Screen API because WPF has no built-in list of monitor bounds.
            System.Windows.Forms.Screen[] screen = System.Windows.Forms.Screen.AllScreens;

            var moveX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            var moveY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            // The saved position is used only if one screen contains both the top-left and
            // bottom-right corners, so it depends on ActualWidth and ActualHeight being laid out.
            // For example, X=100, Y=50 and a 400×300 window need a single screen covering (100,50)
            // and (500,350).
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove && screen.Any(x => x.Bounds.Contains(moveX, moveY) && x.Bounds.Contains(moveX + (int)this.ActualWidth, moveY + (int)this.ActualHeight)))
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = moveX;
                Top = moveY;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // FreeShapeSaveIn uses 0 for disabled and the 1-based combo index otherwise, so
            // SelectedSaveInIdx 0 is stored as 1.
            int newFreeShapeSaveIn = 0;
            // Update freeShapeSaveIn when modeless OK is pressed
            BaseObject masterObject = (IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId));
            {
                // If the id does not resolve to a ContentsOutlineObject, nothing is written and
                // the window just closes.
                if (masterObject is ContentsOutlineObject)
                {
                    ContentsOutlineObject condition = (ContentsOutlineObject)masterObject;
                    
                    if (_viewModel.FreeShapeEnable == false) newFreeShapeSaveIn = 0;
                    else newFreeShapeSaveIn = _viewModel.SelectedSaveInIdx + 1;

                    // Only a switch between disabled (0) and enabled (non-zero) counts as a
                    // change. Going from 1 to 2 updates the value but leaves the flag alone.
                    if ((newFreeShapeSaveIn == 0 && 0 != condition.FreeShapeSaveIn) ||
                        (newFreeShapeSaveIn != 0 && 0 == condition.FreeShapeSaveIn))
                    {
                        FreeShapeEnableChanged = true;
                    }

                    condition.FreeShapeSaveIn = newFreeShapeSaveIn;
                    condition.FreeShapeKeepGeo = _viewModel.KeepGeo;

                }
            }

            this.Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
