using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Services;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Pages.FMP;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Common;
using Wpf.Ui.Controls;
using System;
using System.Collections.Generic;
using IApp = LorviZa.IntegratedImageAdjust.App;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// RightFloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RightFloatingWindow : Window
    {
        private IWindowsFocusService _windowsFocusService;
        /// <summary>
        /// Gets the unique instance of the main application window for the current session.
        /// </summary>
        private readonly IIAMainWindow _mainWindow;

        /// <summary>
        /// Gets a mapping of page object type names to their corresponding FrameworkElement instances.
        /// The Dictionary key should be the full name of the target page type.
        /// The Value should be the FrameworkElement corresponding to the instance.
        /// Example:
        /// For the CameraSettings class, the Dictionary key should be "LorviZa.Views.Pages.CameraSettings"
        /// </summary>
        private readonly Dictionary<string, FrameworkElement> pageInstanceMapping = new();

        /// <summary>
        /// Gets or sets the minimum width allowed for the floating window.
        /// </summary>
        private double minWidth = 120;

        /// <summary>
        /// Gets or sets the width of the Right Floating window before it was hidden or collapsed.
        /// </summary>
        private double dBeforHideWidth;

        /// <summary>
        /// Indicates whether the floating window is currently in floating mode (detached from the main window).
        /// </summary>
        private bool floatingMode;

        /// <summary>
        /// Gets the view model associated with the floating device panel window.
        /// Used to manage and coordinate the data and commands for the right floating device panel view.
        /// </summary>
        private RightFloatingWindowViewModel viewModel;

        /// <summary>
        /// Determines whether the content includes the contents device right panel.
        /// </summary>
        private bool isContentsDeviceRightPanel = false;

        /// <summary>
        /// Gets the left coordinate of the main window.
        /// </summary>
        private double MainLeft;

        /// <summary>
        /// Gets the top position of the main window in screen coordinates.
        /// </summary>
        private double MainTop;

        /// <summary>
        /// Gets the width of the main window.
        /// </summary>
        private double MainWidth;

        /// <summary>
        /// Gets the height of the main window.
        /// </summary>
        private double MainHight;

        /// <summary>
        /// Gets or sets a value indicating whether auto-adjust is currently starting.
        /// </summary>
        private bool isAutoAdjustStart = false;

#pragma warning disable	CS8618
        /// <summary>
        /// Raised when an event is triggered, providing a boolean value indicating its status.
        /// </summary>
        /// <remarks>Subscribers can use this event to respond to changes or actions that occur. The
        /// boolean parameter typically represents a true/false state related to the event context.</remarks>
        public static event Action<bool> OnEventTriggered;


        public RightFloatingWindow(RightFloatingWindowViewModel vm,
                IWindowsFocusService windowsFocusService)
        {
            this.InitializeComponent();
            // The main window is taken from the navigation service. Docking uses it both as owner
            // and as the reference for the panel's position.
            this._mainWindow = IApp.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>() as IIAMainWindow;
            this._windowsFocusService = windowsFocusService;
            this.DataContext = vm;
            vm.ShowChange += this.Vm_ShowChange;
            vm.PositionChange += this.Vm_PositionChange;
            this.Loaded += this.RightFloatingWindow_Loaded;
            this.Deactivated += this.RightFloatingWindow_Deactivated;
            // Lets the view model collapse, expand or toggle the panel through UpdateShowOrHide.
            vm.UpdateShowOrHide = this.UpdateShowOrHide;
            this.viewModel = vm;
        }

        /// <summary>
        /// Toggles, collapses or expands the RightFloatingWindow according to the given command.
        /// </summary>
        /// <param name="m">Empty to toggle the current state, "false" to collapse, "true" to expand.</param>
        private void UpdateShowOrHide(string m)
        {
            // A null or empty command toggles the state. Any text other than "true" or "false"
            // does nothing.
            if (string.IsNullOrEmpty(m))
            {
                // Reverse the current state CheckStatus.
                this.btnCollapsed.IsChecked = !this.btnCollapsed.IsChecked.GetValueOrDefault();
                // Setting IsChecked does not raise Click. Raising it runs btnCollapsed_Click,
                // which stores the global expand flag, resizes the panel and notifies
                // OnEventTriggered.
                this.btnCollapsed.RaiseEvent(new RoutedEventArgs(ToggleButton.ClickEvent));
            }
            else if (m.Equals("false"))
            {
                this.btnCollapsed.IsChecked = false;
                this.btnCollapsed.RaiseEvent(new RoutedEventArgs(ToggleButton.ClickEvent));
            }
            else if (m.Equals("true"))
            {
                this.btnCollapsed.IsChecked = true;
                this.btnCollapsed.RaiseEvent(new RoutedEventArgs(ToggleButton.ClickEvent));
            }
        }

        /// <summary>
        /// Performs actions when the Loaded event occurs for the right floating window.
        /// </summary>
        /// <param name="sender">The source of the event, typically the RightFloatingWindow being loaded.</param>
        /// <param name="e">Event data for the loaded event, containing information about the event context.</param>
        private void RightFloatingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._windowsFocusService.AddWindowToExceptList(this);
        }

        /// <summary>
        /// Handles the window deactivation event to set focus to a specific button when the RightFloatingWindow loses focus.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data for the window deactivation event.</param>
        private void RightFloatingWindow_Deactivated(object sender, EventArgs e)
        {
            // Moves keyboard focus to the invisible zero-size button, so no input control in the
            // panel keeps focus while the window is inactive.
            this.ReleaseFocusButton.Focus();
        }

        /// <summary>
        /// Handles the PositionChange event to update the size and position of the sub window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data for the position change event.</param>
        private void Vm_PositionChange(object? sender, EventArgs e)
        {
            this.UpdateSubWinSizeAndPos();
        }

        /// <summary>
        /// Handles the ShowChange event to update the window's visibility and docking state.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data for the show change event.</param>
        private void Vm_ShowChange(object? sender, Visibility e)
        {
            if (e == Visibility.Visible && !this.floatingMode)
            {
                // A floating panel keeps its own position when shown. Only a docked one is
                // re-attached and re-laid out.
                this.setWindowsDock();
            }
        }

        /// <summary>
        /// Updates the size and position of the RightFloatingWindow based on its owner window (in Dock).
        /// </summary>
        public void UpdateSubWinSizeAndPos()
        {
            // Without an owner the panel is floating, and the docked geometry must not be applied.
            if (this.Owner == null)
            {
                return;
            }

            // Forces a layout pass so the RootFrame sizes read below reflect the current main
            // window size.
            this._mainWindow.UpdateLayout();
            var height = this._mainWindow.RootFrame.ActualHeight;
            var width = this._mainWindow.RootFrame.ActualWidth;

            // Window and RootFrame locations (x,y)
            var dpiInfo = VisualTreeHelper.GetDpi(this);
            var frameWindowPos = this._mainWindow.RootFrame.PointToScreen(new (0, 0));
            // PointToScreen returns physical pixels, so X is divided by the DPI scale before the
            // DIP width of the frame is added. Y is scaled later, together with the menu bar
            // offset.
            var windowPos = new Point((frameWindowPos.X / dpiInfo.DpiScaleX) + width, frameWindowPos.Y);

            // ActualWidth is 0 before the first layout pass, so the declared Width is used
            // instead. The 2 is a gap left inside the frame's right edge.
            this.Left = windowPos.X - (this.ActualWidth == 0 ? this.Width : this.ActualWidth) - 2;
            this.Top = (windowPos.Y + this.viewModel._menubarWidth) / dpiInfo.DpiScaleY;
            this.Height = (height - 1) - this.viewModel._menubarWidth;

            if (this.isContentsDeviceRightPanel)
            {
                if (dpiInfo.DpiScaleX != 1)
                {
                    // The 12 margin scales with DPI. At 150 % and a height of 800, CurrentScreenH
                    // is 800 - 18 = 782.
                    this.viewModel.CurrentScreenH = this.Height - (12 * dpiInfo.DpiScaleX);
                }
                else
                {
                    this.viewModel.CurrentScreenH = this.Height - (12 * dpiInfo.DpiScaleX);
                }

                // Min and max height are pinned to the same value, so the docked panel cannot be
                // resized vertically.
                this.MinHeight = this.viewModel.CurrentScreenH;
                this.MaxHeight = this.viewModel.CurrentScreenH;
            }
            else
            {
                this.viewModel.CurrentScreenH = this.Height;
                this.MinHeight = this.Height;
                this.MaxHeight = this.Height;
            }

            if (!CommonGlobal.RightFloatingWindowExpand)
            {
                // Same right-edge-preserving shrink as setWindowExpand. It is reapplied after
                // every re-layout so a collapsed panel stays at button width.
                this.Left = this.Left + this.ActualWidth - this.btnCollapsed.Width;
                this.MinWidth = this.btnCollapsed.Width;
                this.Width = this.btnCollapsed.Width;
            }
        }

        /// <summary>
        /// Toggles the expanded or collapsed state of the floating window and updates its layout and appearance accordingly.
        /// </summary>
        /// <param name="flag">A value indicating whether the window should be expanded (true) or collapsed (false).</param>
        private void setWindowExpand(bool flag)
        {
            if (!flag)
            {
                // When collapsing a floating panel, the panel is docked instead of being shrunk.
                // Its floating bounds are recorded first so that expanding can restore them.
                if (this.floatingMode)
                {
                    this.MainLeft = this.Left;
                    this.MainTop = this.Top;
                    this.MainWidth = this.Width;
                    this.MainHight = this.Height;
                    this.setWindowsDock();
                    // setWindowsDock clears floatingMode, so it is set back to true here. This
                    // keeps the panel marked as floating, and expanding it later calls
                    // setWindowsFloat with the bounds saved just above.
                    this.floatingMode = true;
                    return;
                }

                if (this.WorkAreaRight.Visibility == Visibility.Visible)
                {
                    // Record the width information before hiding or collapsing the window
                    this.dBeforHideWidth = this.ActualWidth < this.btnCollapsed.Width ? 590 : this.ActualWidth;
                }

                this.WorkAreaRight.Visibility = Visibility.Collapsed;
                this.dragBorderL.Visibility = Visibility.Collapsed;
                // Moves Left by the width being removed, so the right edge stays put. For example,
                // Left 400 and width 590 become Left 960 and width 30.
                this.Left = this.Left + this.ActualWidth - this.btnCollapsed.Width;
                this.MinWidth = this.btnCollapsed.Width;
                this.Width = this.btnCollapsed.Width;
            }
            else
            {
                if (this.floatingMode)
                {
                    this.setWindowsFloat(this.MainLeft, this.MainTop, this.MainWidth, this.MainHight);
                    return;
                }

                this.WorkAreaRight.Visibility = Visibility.Visible;
                this.dragBorderL.Visibility = Visibility.Visible;

                // A stored width of zero (after a manual resize) or a width no larger than the
                // button falls back to 590.
                this.dBeforHideWidth = this.dBeforHideWidth <= this.btnCollapsed.Width ? 590 : this.dBeforHideWidth;
                this.Width = this.dBeforHideWidth <= this.btnCollapsed.Width ? this.Width : this.dBeforHideWidth;

                // Shifts Left so the right edge stays fixed while growing. For example, Left 960
                // with a 30 px button and width 590 gives Left 400.
                this.Left = this.Left - this.dBeforHideWidth + this.btnCollapsed.ActualWidth;
            }
        }

        /// <summary>
        /// Sets the window to floating mode and adjusts its appearance and layout accordingly.
        /// </summary>
        /// <param name="left">The left position of the window.</param>
        /// <param name="top">The top position of the window.</param>
        /// <param name="Width">The width of the window.</param>
        /// <param name="Height">The height of the window.</param>
        private void setWindowsFloat(double left, double top, double Width, double Height)
        {
            this.dBeforHideWidth = 590;
            // Clearing the owner detaches the panel from the main window, so it moves, minimizes
            // and shows in the taskbar on its own.
            this.Owner = null;
            this.ShowInTaskbar = true;

            this.Background.Opacity = 1;
            this.setWindowBorder(true);
            this.Left = left;
            this.Top = top;
            this.Width = Width;
            this.Height = Height;

            this.titleBar.Visibility = Visibility.Visible;
            this.dragBar.Visibility = Visibility.Hidden;
            this.btnCollapsed.Visibility = Visibility.Hidden;
            this.leftBorderLine.Visibility = Visibility.Visible;

            this.dragBorderR.Visibility = Visibility.Hidden;
            this.floatingMode = true;
        }

        /// <summary>
        /// Shows or hides the resize borders of the window.
        /// </summary>
        /// <param name="flag">True, all borders can be dragged. / False, only the left border can be dragged.</param>
        private void setWindowBorder(bool flag)
        {
            if (flag)
            {
                this.dragBorderR.Visibility = Visibility.Visible;
                this.dragBorderT.Visibility = Visibility.Visible;
                this.dragBorderB.Visibility = Visibility.Visible;
            }
            else
            {
                this.dragBorderT.Visibility = Visibility.Hidden;
                this.dragBorderR.Visibility = Visibility.Hidden;
                this.dragBorderB.Visibility = Visibility.Hidden;
            }

            this.dragBorderL.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Detach the RightFloatingWindow from the main window into floating mode. 
        /// </summary>
        private void setWindowsFloat()
        {
            this.dBeforHideWidth = this.Width;
            this.Owner = null;
            this.btnCollapsed.Visibility = Visibility.Hidden;
            this.ShowInTaskbar = true;
            this.Background.Opacity = 1;
            this.setWindowBorder(true);
            this.MinHeight = 0;
            this.MaxHeight = double.PositiveInfinity;

            // The window size is set to 800x600 when released.
            this.Width = 800;
            this.Height = 600;

            this.titleBar.Visibility = Visibility.Visible;
            this.dragBar.Visibility = Visibility.Hidden;
            this.leftBorderLine.Visibility = Visibility.Hidden;
            // The 30 px right margin is only needed while the collapse button is visible. A
            // floating panel hides that button.
            this.WorkAreaRight.Margin = new (0, 0, 0, 0);
            this.leftBorderLine.Visibility = Visibility.Visible;
            this.dragBorderL.Visibility = Visibility.Hidden;
            this.floatingMode = true;
        }

        /// <summary>
        /// Dock the RightFloatingWindow. 
        /// </summary>
        private void setWindowsDock()
        {
            this.Owner = this._mainWindow;
            this.ShowInTaskbar = false;

            this.Background.Opacity = 0.8;
            this.setWindowBorder(false);
            // A stored width of zero keeps the current Width.
            this.Width = this.dBeforHideWidth == 0 ? this.Width : this.dBeforHideWidth;
            this.dragBar.Visibility = Visibility.Visible;
            this.titleBar.Visibility = Visibility.Hidden;
            this.btnCollapsed.Visibility = Visibility.Visible;
            this.btnMax.Icon = SymbolRegular.ArrowMaximize24;
            this.leftBorderLine.Visibility = Visibility.Visible;
            this.WorkAreaRight.Margin = new (0, 0, 30, 0);
            this.dragBorderL.Visibility = Visibility.Visible;
            // Restores the docked width cap, which maximizing raises to the screen width.
            this.MaxWidth = 590;
            // Position and height are derived from the new owner before floatingMode is cleared.
            this.UpdateSubWinSizeAndPos();
            this.floatingMode = false;
        }

        /// <summary>
        /// Toggles the expanded or collapsed state of the window when a toggle button is clicked.
        /// </summary>
        /// <param name="sender">The source of the event, typically a ToggleButton control.</param>
        /// <param name="e">The event data associated with the RoutedEvent.</param>
        private void btnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleButton toggleButton)
            {
                return;
            }

            CommonGlobal.RightFloatingWindowExpand = toggleButton.IsChecked.Value;
            this.setWindowExpand(toggleButton.IsChecked.Value);
            OnEventTriggered?.Invoke(toggleButton.IsChecked.Value);
        }

        /// <summary>
        /// Resizes the window when one of its border thumbs is dragged.
        /// </summary>
        /// <param name="sender">The source of the event, in this case, a Thumb control.</param>
        /// <param name="e">The event data containing details about the drag operation.</param>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            double w;
            switch (thumb.Name)
            {
                case "dragBorderL":
                    w = this.Width - e.HorizontalChange;
                    // The new width must stay at or above the 120 floor, above the current
                    // MinWidth and below MaxWidth (590 while docked). Otherwise the drag step is
                    // ignored, with neither Left nor Width changing.
                    if (w >= this.minWidth && w > this.MinWidth && w < this.MaxWidth)
                    {
                        this.Left += e.HorizontalChange;
                        this.Width = w;
                        // A zero stored width makes setWindowsDock keep the manually chosen Width
                        // instead of restoring an older one.
                        this.dBeforHideWidth = 0; // 手動調整幅する時、リセットする
                    }

                    break;
                case "dragBorderT":
                    var h = this.Height - e.VerticalChange;
                    // Top moves with the drag, so the bottom edge stays fixed while the top border
                    // is dragged.
                    if (h > this.MinHeight)
                    {
                        this.Top += e.VerticalChange;
                        this.Height = h;
                    }

                    break;
                case "dragBorderR":
                    w = this.Width + e.HorizontalChange;
                    if (w > this.MinWidth)
                    {
                        this.Width = w;
                    }

                    break;
                case "dragBorderB":
                    var height = this.Height + e.VerticalChange;
                    if (height > this.MinHeight)
                    {
                        this.Height = height;
                    }

                    break;
            }
        }

        /// <summary>
        /// Handles the MouseDown event to enable window dragging and manage floating or docked state.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data for the mouse button press.</param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove blocks until the mouse button is released, so the position read below
                // is the final one.
                this.DragMove();

                // Window and RootFrame coordinates
                var height = this._mainWindow.RootFrame.ActualHeight;
                var width = this._mainWindow.RootFrame.ActualWidth;
                var framePoint = this._mainWindow.RootFrame.PointToScreen(new (0, 0));
                var dpiInfo = VisualTreeHelper.GetDpi(this);
                var windowP = new Point((framePoint.X / dpiInfo.DpiScaleX) + width, framePoint.Y / dpiInfo.DpiScaleY);

                // Calculate the distance between x and y
                var vx = this.Left + this.ActualWidth - windowP.X;
                var vy = this.Top - windowP.Y;
                // This is the distance between the panel's top-right corner and the main frame's
                // top-right corner after the drag. For example, vx 60 and vy 80 give 100, which is
                // not over the limit, so the panel docks.
                var m = Math.Sqrt((vx * vx) + (vy * vy));
                if (m > 100)
                {
                    // Only a docked panel, which has an owner, is detached. Dragging a floating
                    // panel far away keeps its current size.
                    if (this.Owner != null)
                    {
                        this.setWindowsFloat();
                    }
                }
                else
                {
                    this.setWindowsDock();
                }
            }
        }

        /// <summary>
        /// Performs the actions when the button click on the screen [Minimize,Maximize,Close].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void btnChangeWinState_Click(object sender, RoutedEventArgs e)
        {
            switch (((System.Windows.Controls.Button)sender).Name)
            {
                case "btnMin":
                    this.WindowState = WindowState.Minimized;
                    break;
                case "btnMax":
                    if (this.WindowState == WindowState.Normal)
                    {
                        this.MaxHeight =
                            SystemParameters.MaximizedPrimaryScreenHeight - 120;
                        this.MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
                        this.WindowState = WindowState.Maximized;

                        this.btnMax.Icon = SymbolRegular.ArrowMinimize24;
                    }
                    else
                    {
                        this.WindowState = WindowState.Normal;
                        this.btnMax.Icon = SymbolRegular.ArrowMaximize24;
                    }

                    break;
                case "btnClose":
                    this.WindowState = WindowState.Normal;
                    // Closing a floating panel docks it at the default 590 width.
                    this.dBeforHideWidth = 590;
                    this.setWindowsDock();
                    break;
            }
        }

        /// <summary>
        /// Navigates to the page associated with the specified object type and ID.
        /// </summary>
        /// <param name="objectType">The type of object to display.</param>
        /// <param name="objectId">The ID of the object to display.</param>
        /// <param name="replaceObj">Indicates whether to replace the current object or not.</param>
        /// <returns>Returns true if the navigation was successful; otherwise, returns false.</returns>
        public bool NavigateRequestPage(string objectType, string objectId, bool replaceObj = true)
        {
            var result = true;
            var isCanbeClose = true;
            BasePage? changedPage = null;
            BasePageViewModel? changedPageViewModel = null;
            if (replaceObj)
            {
                // Requesting MultiSetting while MultiSetting is already shown does nothing and
                // reports success.
                if (objectType.Equals("MultiSetting") && this.viewModel.ObjectType != null && this.viewModel.ObjectType.Equals("MultiSetting"))
                {
                    return result;
                }

                // Requesting the device that is already shown does nothing, except for
                // MultiSetting, which is reloaded every time.
                if (objectId == this.viewModel.ShowDeviceId && !objectType.Equals("MultiSetting"))
                {
                    return result;
                }

                // Image loading is stopped and camera full-screen pages are closed only when the
                // content is being replaced.
                CommonGlobal.Sim_ImageReader.StopLoading();

                // Send a message to close pages on a full-screen camera.
                WeakReferenceMessenger.Default.Send<object, string>(string.Empty, MessageToken.CameraZoomInPagesClose);
            }

            if (this.WorkAreaRight.Content != null)
            {
                var objContent = this.WorkAreaRight.Content as FrameworkElement;
                changedPage = objContent as BasePage;
                if (objContent != null)
                {
                    changedPageViewModel = objContent.DataContext as BasePageViewModel;
                }
            }

            if (changedPage != null)
            {
                // The page is asked first. Its view model is asked only if the page agreed, and
                // either one can veto the navigation.
                isCanbeClose = changedPage.CheckCanbeClose();
            }

            if (isCanbeClose && changedPageViewModel != null)
            {
                isCanbeClose = changedPageViewModel.CheckCanbeClose();
            }

            // On a veto the current page, the shown device and the auto-adjust state are all left
            // unchanged.
            if (!isCanbeClose)
            {
                result = false;
            }
            else
            {
                // An unknown object type returns false before any panel state changes.
                if (!PageDictionary.PageTypeMapping.ContainsKey(objectType))
                {
                    return false;
                }

                var targetType = PageDictionary.PageTypeMapping[objectType];

                if (targetType == typeof(ContentsAutoAdjustPanel) ||
                    targetType == typeof(ProjectorContentsAutoAdjustPanel) ||
                    targetType == typeof(ContentsSimAutoAdjustPanel) ||
                    targetType == typeof(ContentsFmpSimAutoAdjustPanel))
                {
                    // AutoAdjustStart is sent whenever one of the auto-adjust panels is shown,
                    // even when moving from one of them to another.
                    this.isAutoAdjustStart = true;
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.AutoAdjustStart);
                }
                else
                {
                    // AutoAdjustEnd is sent only once, when leaving an auto-adjust panel for any
                    // other page.
                    if (this.isAutoAdjustStart)
                    {
                        WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.AutoAdjustEnd);
                    }

                    this.isAutoAdjustStart = false;
                }

                if (targetType == typeof(ContentsDeviceRightPanel) || targetType == typeof(FMPRootPanel) || targetType == typeof(ContentsAutoAdjustPanel) || targetType == typeof(ContentsFmpSimAutoAdjustPanel) || targetType == typeof(CameraSettings) || targetType == typeof(ContentsDeviceProjectorRightPanel))
                {
                    // This flag selects the DPI-scaled height margin in UpdateSubWinSizeAndPos, so
                    // it is set before that method runs below.
                    this.isContentsDeviceRightPanel = true;
                }
                else
                {
                    this.isContentsDeviceRightPanel = false;
                }

                // The message is sent for every target type except ContentsOutlineSimObject.
                if (targetType != typeof(GarvoLio.Data.ContentsOutlineSimObject))
                {
                    WeakReferenceMessenger.Default.Send("-1", MessageToken.FloatingCenterWinShow);
                }

                this.UpdateSubWinSizeAndPos();
                this.viewModel.ShowDeviceId = objectId;
                this.viewModel.ObjectType = objectType;
                // A page of the same type is reused and only refreshed with the new id. A page of
                // a different type is replaced by a new instance.
                if (changedPage == null || changedPage.GetType() != targetType)
                {
                    // The center page is cleared before the new right-hand page is created.
                    this.EmptyCenterPage();
                    this.WorkAreaRight.Content = Activator.CreateInstance(targetType);
                }
                else
                {
                    changedPage.UpdateShowData();
                    if (changedPageViewModel != null)
                    {
                        changedPageViewModel.UpdateShowData(objectId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Empty the "Center" Page.
        /// </summary>
        private void EmptyCenterPage()
        {
            var comp = IApp.GetService<GeomtryPage>();
            if (comp == null)
            {
                return;
            }

            var objComp = comp.mainFrame.Content;
            // The camera live view is stopped before the center frame is emptied.
            if (objComp is CameraSettingsGraph)
            {
                var tem = objComp as CameraSettingsGraph;
                if (tem != null)
                {
                    tem.StopLive();
                }
            }

            if (objComp != null)
            {
                comp.mainFrame.Content = null;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled, so the panel instance is never closed by the user.
            // While the main window is open, the panel is docked back instead.
            e.Cancel = true;
            if (this._mainWindow != null && !this._mainWindow.IsClosed)
            {
                this.WindowState = WindowState.Normal;
                this.setWindowsDock();
            }
        }

        private void Window_UndoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A focused NumberBox uses its own undo history first. When it has nothing to undo, or
            // another element has focus, the panel's view model undo runs.
            var tboxButton = Keyboard.FocusedElement as FrameworkElement as Wpf.Ui.Controls.NumberBox;
            if (tboxButton != null)
            {
                if (tboxButton.CanUndo)
                {
                    tboxButton.Undo();
                }
                else
                {
                    this.viewModel.UndoCommand.Execute(null);
                }
            }
            else
            {
                this.viewModel.UndoCommand.Execute(null);
            }

            // Marking the event handled stops Undo from bubbling further, so it is applied once.
            e.Handled = true;
        }

        private void Window_UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Undo is always enabled here. Whether there is anything to undo is decided when it
            // executes.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Window_RedoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Redo follows the same order as undo: first the focused NumberBox, then the view
            // model.
            var tboxButton = Keyboard.FocusedElement as FrameworkElement as Wpf.Ui.Controls.NumberBox;
            if (tboxButton != null)
            {
                if (tboxButton.CanRedo)
                {
                    tboxButton.Redo();
                }
                else
                {
                    this.viewModel.RedoCommand.Execute(null);
                }
            }
            else
            {
                this.viewModel.RedoCommand.Execute(null);
            }

            e.Handled = true;
        }

        private void Window_RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Redo is always enabled, in the same way as undo.
            e.CanExecute = true;
            e.Handled = true;
        }
#pragma warning restore	CS8618
    }
}
