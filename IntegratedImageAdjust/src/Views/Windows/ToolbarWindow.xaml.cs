/*
 * Toolbar window that sits over the main window's RootFrame, centred horizontally and placed below
 * the menu bar, with DPI-aware positioning. ShowChange and PositionChange events from the view
 * model trigger repositioning. Dragging the window with its border either docks it back under the
 * main window or lets it float on its own, and edge thumbs resize it. Undo and redo buttons call
 * UndoUtils, and their enabled state is read from the undo and redo counts when the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Services;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// ToolbarWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ToolbarWindow : Window
    {
        /// <summary>
        /// Focus service the window registers with when it loads, through AddWindowToExceptList.
        /// </summary>
        private IWindowsFocusService _windowsFocusService;

        /// <summary>
        /// Resolved from the app's service container as the navigation window and cast to
        /// IIAMainWindow; the cast throws if the registered window is of another type.
        /// </summary>
        private readonly IIAMainWindow _mainWindow;
        private ToolbarWindowViewModel Geo3DToolbarWindowViewModel;

        /// <summary>
        /// Width saved when the window starts floating and restored on docking; 0 means it has
        /// never floated, so docking keeps the current width.
        /// </summary>
        double dBeforHideWidth;
        public ToolbarWindow(ToolbarWindowViewModel vm, IWindowsFocusService windowsFocusService)
        {
            InitializeComponent();
            IIAMainWindow mainWindow = (IIAMainWindow)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            _mainWindow = mainWindow;
            _windowsFocusService = windowsFocusService;

            this.Loaded += LeftFloatingWindow_Loaded;
            DataContext = vm;
            Geo3DToolbarWindowViewModel = vm;

            vm.ShowChange += Vm_ShowChange;
            vm.PositionChange += Vm_PositionChange;
        }

        private void LeftFloatingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _windowsFocusService.AddWindowToExceptList(this);
        }

        /// <summary>
        /// Ignored while floating (Owner is null), so a floating toolbar is not pulled back over
        /// the main window.
        /// </summary>
        private void Vm_PositionChange(object? sender, EventArgs e)
        {
            if(this.Owner != null)
            {
                UpdateSubWinSizeAndPos();
            }
        }

        /// <summary>
        /// Only Visible acts. The owner is set before positioning so that the toolbar stays above
        /// the main window, as owned WPF windows do; Hidden and Collapsed do nothing here.
        /// </summary>
        private void Vm_ShowChange(object? sender, Visibility e)
        {
            if(e == Visibility.Visible)
            {
                this.Owner = _mainWindow;
                UpdateSubWinSizeAndPos();
            }
        }

        public void UpdateSubWinSizeAndPos()
        {
            // Forces a layout pass so that ActualWidth and PointToScreen below reflect the current
            // frame size and position.
            _mainWindow.UpdateLayout();

            // Example: with a 1600-wide frame, a 400-wide toolbar, origin X of 150 px and scale
            // 1.5, Left = 150/1.5 + 800 − 200 − 60 = 640.
            double mainWidhtHalfScreen = _mainWindow.RootFrame.ActualWidth / 2;
            double floatingWindowHalfW = Geo3DToolbarWindowViewModel.Geo3DToolbarW / 2;

            // DPI スケール値を取得
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);


            // メインウインドウのサイズ・スケール取得
            // 現状メインウインドウの遷移先が同じサイズ(RootFrame)
            System.Windows.Point mainOrigin = _mainWindow.RootFrame.PointToScreen(new System.Windows.Point(0, 0));
            if (_mainWindow.WindowState != WindowState.Maximized)
            {
                this.Left = mainOrigin.X / dpiScale.DpiScaleX + mainWidhtHalfScreen - floatingWindowHalfW - 60;
                // The menu bar value is added in screen pixels before dividing; origin Y 90, menu
                // bar 30 and scale 1.5 give Top = 120/1.5 + 10 = 90.
                this.Top = (mainOrigin.Y + Geo3DToolbarWindowViewModel._menubarWidth) / dpiScale.DpiScaleY + 10;
            }
            else
            {
                //ウィンドウ最大化の時下の状態バーの１０ｐｘ
                this.Left = mainOrigin.X / dpiScale.DpiScaleX + mainWidhtHalfScreen - floatingWindowHalfW - 60;
                this.Top = (mainOrigin.Y + Geo3DToolbarWindowViewModel._menubarWidth) / dpiScale.DpiScaleY + 10;
            }


            // Height always comes from the view model, and then both limits are pinned to a single
            // value, so the edge thumbs cannot change it.
            this.Height = Geo3DToolbarWindowViewModel.Geo3DToolbarH;
            //MainWindowの許容幅サイズ検討に伴い、マルチディスプレイでの幅が違っても正しい大きさが反映されるよう修正
            if (Geo3DToolbarWindowViewModel.IsContentsDeviceRightPanel)
            {
                double scaledH;
                if (dpiScale.DpiScaleX != 1)
                {
                    // At 150% scaling, a height of 40 becomes 60. The stored height in the view
                    // model is left unscaled so repeated calls do not compound the scale.
                    scaledH = this.Height * dpiScale.DpiScaleX;
                }
                else
                {
                    scaledH = this.Height * dpiScale.DpiScaleX;
                }
                this.MinHeight = scaledH;
                this.MaxHeight = scaledH;
            }
            else
            {
                // Writes the height back so that the view model and the window agree for the next
                // call.
                Geo3DToolbarWindowViewModel.Geo3DToolbarH = this.Height;
                this.MinHeight = this.Height;
                this.MaxHeight = this.Height;
            }
        }

        void setWindowExpand(bool flag)
        {
        }

        void setWindowBorder(bool flag)
        {

        }
        /// <summary>
        /// Detaching the owner lets the window move and minimise on its own and appear in the
        /// taskbar. The docked width is saved first, then the size is set to 800×600.
        /// </summary>
        void setWindowsFloat()
        {
            dBeforHideWidth = this.Width;
            this.Owner = null;
            this.ShowInTaskbar = true;
            this.Background.Opacity = 1;
            setWindowBorder(true);
            this.Width = 800;
            this.Height = 600;

        }
        /// <summary>
        /// Reattaches to the main window, makes the background partly transparent again and
        /// repositions, then restores the width saved by setWindowsFloat.
        /// </summary>
        void setWindowsDock()
        {
            this.Owner = _mainWindow;
            this.ShowInTaskbar = false;
            this.Background.Opacity = 0.8;
            setWindowBorder(false);
            UpdateSubWinSizeAndPos();
            this.Width = dBeforHideWidth == 0 ? this.Width : dBeforHideWidth;
        }

        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Undo();
        }

        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Redo();
        }

        void refreshRedoUndoBtn()
        {
            // Each button is enabled only when its stack is non-empty.
            Geo3DToolbarWindowViewModel.UndoEnable = UndoUtils.UndoCount() > 0;
            Geo3DToolbarWindowViewModel.RedoEnable = UndoUtils.RedoCount() > 0;
        }
        private void btnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = (ToggleButton)sender;
            if (tb == null) return;

            // The checked state is passed on; setWindowExpand has no body here, so the toggle has
            // no effect on the window.
            setWindowExpand(tb.IsChecked.Value);
        }

        /// <summary>
        /// The thumb is identified by its Name; unknown names change nothing. Left and top drags
        /// move the origin by the same amount the size grows, so the opposite edge stays put: Left
        /// 100 and Width 500 dragged by −20 become Left 80 and Width 520. A size not above the
        /// minimum is rejected.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            string deltaVertical = ((Thumb)sender).Name;
            double width = 0, height = 0;
            switch (deltaVertical)
            {
                case "dragBorderL":
                    width = this.Width - e.HorizontalChange;
                    if (width > this.MinWidth)
                    {
                        this.Left += e.HorizontalChange;
                        this.Width = width;
                    }
                    break;
                case "dragBorderT":
                    height = this.Height - e.VerticalChange;
                    if (height > this.MinHeight)
                    {
                        this.Top += e.VerticalChange;
                        this.Height = height;
                    }
                    break;
                case "dragBorderR":
                    width = this.Width + e.HorizontalChange;
                    if (width > this.MinWidth)
                        this.Width = width;
                    break;
                case "dragBorderB":
                    height = this.Height + e.VerticalChange;
                    if (height > this.MinHeight)
                        this.Height = height;
                    break;
            }

        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {

                // DragMove returns only when the button is released, so the checks below use the
                // drop position.
                this.DragMove();
                System.Windows.Point mainOrigin = _mainWindow.RootFrame.PointToScreen(new System.Windows.Point(0, 0));
                DpiScale dpiScale = VisualTreeHelper.GetDpi(this);

                // A drop more than 100 units horizontally from the main frame's origin makes a
                // docked window float. A drop within that range always docks and snaps back into
                // position. mainOrigin.X is in screen pixels, so it is divided by the DPI scale to
                // compare it with Left in WPF units.
                if (Math.Abs(this.Left - mainOrigin.X / dpiScale.DpiScaleX) > 100)
                {
                    // Only a docked window is turned into a floating one; a floating window
                    // dropped far away stays as it is.
                    if (this.Owner != null)
                    {
                        setWindowsFloat();
                    }
                }
                else
                {
                    setWindowsDock();
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the initial undo and redo button states once the window has loaded.
            refreshRedoUndoBtn();
        }
    }
}
