using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using Wpf.Ui.Common;
using Wpf.Ui.Controls;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Views.Windows;

/// <summary>
/// Interaction logic for LeftFloatingWindow.xaml
/// </summary>
public partial class LeftFloatingWindow : Window
{
    /// <summary>
    /// Raised with the toggle's checked state after every expand or collapse, so subscribers see
    /// true for expanded and false for collapsed.
    /// </summary>
    public static event Action<bool> OnEventTriggered;

    private IWindowsFocusService _windowsFocusService;

    /// <summary>
    /// The main window.
    /// </summary>
    private readonly IIAMainWindow? _mainWindow;

    LeftFloatingWindowViewModel leftFloatingWindowViewModel;

    /// <summary>
    /// Width to restore when the panel expands or re-docks; zero makes setWindowsDock keep the
    /// current width.
    /// </summary>
    double dBeforHideWidth;
    /// <summary>
    /// True while the window is detached from the main window; decides whether expand and collapse
    /// resize in place or switch between docked and floating.
    /// </summary>
    bool floatingMode = false;

    /// <summary>
    /// the window attribute of the most recently exited MainWindow mode
    /// </summary>
    double MainLeft;
    double MainTop;
    double MainWidth;
    double MainHight;
        public LeftFloatingWindow(LeftFloatingWindowViewModel vm, IWindowsFocusService windowsFocusService)
    {
        InitializeComponent();
        // The main window is resolved once here, so later docking and position updates assume it
        // stays the same instance.
        IIAMainWindow? _mainWindow = (IIAMainWindow)App.GetService<INavigationWindow>();
        this._mainWindow = _mainWindow;
            _windowsFocusService = windowsFocusService;
        Loaded += LeftFloatingWindow_Loaded;
        this.DataContext = vm;
        this.leftFloatingWindowViewModel = vm;
        vm.ShowChange += Vm_ShowChange;
        vm.PositionChange += Vm_PositionChange;
        vm.UpdateShowOrHide = UpdateShowOrHide;
        #region remove the keyboard gestures of the BrowseBack command
        // Clearing the gestures changes the shared BrowseBack command for every window in the
        // process, not just this one.
        NavigationCommands.BrowseBack.InputGestures.Clear();
        #endregion

    }

    /// <summary>
    /// An empty value flips the toggle, while "true" and "false" set it; any other text does
    /// nothing. Raising Click runs the same path as a user click.
    /// </summary>
    private void UpdateShowOrHide(string m)
    {
        if (string.IsNullOrEmpty(m))
        {
	        btnCollapsed.IsChecked = !btnCollapsed.IsChecked.GetValueOrDefault();
			btnCollapsed.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
		else if (m.Equals("false"))
        {
            btnCollapsed.IsChecked = false;
            btnCollapsed.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
		else if(m.Equals("true"))
        {
            btnCollapsed.IsChecked = true;
            btnCollapsed.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }

    private void LeftFloatingWindow_Loaded(object sender, RoutedEventArgs e)
    {
        _windowsFocusService.AddWindowToExceptList(this);
    }

    private void Vm_PositionChange(object sender, EventArgs e)
    {
        if (Owner != null)
        {
            UpdateSubWinSizeAndPos();
        }
    }

    /// <summary>
    /// Only a docked window is realigned when it becomes visible; a floating window keeps its own
    /// place.
    /// </summary>
    private void Vm_ShowChange(object sender, Visibility e)
    {
        if (e == Visibility.Visible && floatingMode == false)
        {
            setWindowsDock();
        }
    }

    /// <summary>
    /// Update the position and size of the sub-interface based on the main interface
    /// Call time:
    /// 1.Initialize
    /// 2.Reset position information when the main screen position changes or the main screen size changes 
    /// </summary>
    public void UpdateSubWinSizeAndPos()
    {
        // UpdateLayout runs first so RootFrame's screen position and ActualHeight below are
        // current.
        _mainWindow.UpdateLayout();
        DpiScale DpiInfo = VisualTreeHelper.GetDpi(this);
        //Location of the main window RootFrame element
        Point RootFramePosition = _mainWindow.RootFrame.PointToScreen(new Point(0, 0));
	    if (_mainWindow.WindowState != WindowState.Maximized)
	    {
            // PointToScreen gives device pixels while Left and Top take device-independent units,
            // so the values are divided by the DPI scale. For example, at 150% a screen X of 300
            // becomes Left 200.
            Left = RootFramePosition.X / DpiInfo.DpiScaleX;
            // The panel starts below the menu bar, which takes _menubarWidth off the top.
            Top = (RootFramePosition.Y+ leftFloatingWindowViewModel._menubarWidth) / DpiInfo.DpiScaleY;
        }
        else
	    {
            Left = RootFramePosition.X / DpiInfo.DpiScaleX;
            Top = (RootFramePosition.Y + leftFloatingWindowViewModel._menubarWidth) / DpiInfo.DpiScaleY;
        } 

        // Height fills the RootFrame below the menu bar, less one unit; for example, a 900 frame
        // with a 40 menu bar gives 859.
        Height = _mainWindow.RootFrame.ActualHeight - 1 - leftFloatingWindowViewModel._menubarWidth;


#region This code provides a way to calculate the height of a window based on the content of the RootFrame when DpiScaleX is 1, if it is some other situation, the height is calculated based on the value calculated from the Height value.
	    if (leftFloatingWindowViewModel.IsContentsDeviceRightPanel)
	    {
            if (DpiInfo.DpiScaleX != 1)
            {
                // Both branches take 12 times the DPI scale; for example, at scale 1.25 the height
                // is Height minus 15.
                leftFloatingWindowViewModel.CurrentScreenH = Height - 12 *DpiInfo.DpiScaleX; 
            }
            else
            {
                leftFloatingWindowViewModel.CurrentScreenH = Height - 12 *DpiInfo.DpiScaleX; 
            }
            // MinHeight and MaxHeight are pinned to the same value so the docked panel cannot be
            // resized vertically.
            MinHeight = leftFloatingWindowViewModel.CurrentScreenH;
            MaxHeight = leftFloatingWindowViewModel.CurrentScreenH;
        }
        else
        {
            leftFloatingWindowViewModel.CurrentScreenH = Height;
            MinHeight = Height;
            MaxHeight = Height;
        }
#endregion

    }

    /// <summary>
    /// true expands and false collapses. In floating mode, collapsing docks the window and
    /// expanding floats it again at the saved bounds.
    /// </summary>
    private void setWindowExpand(bool flag)
    {
        if (flag == false)//Contracted state, set width to the button width
        {
            if (floatingMode == true)// Decompress in floating mode
            {
                //Save the current location and size first
                MainLeft = Left;
                MainTop = Top;
                MainWidth = Width;
                MainHight = Height;

                // setWindowsDock clears floatingMode, so it is set back to true so that the next
                // expand floats again instead of expanding in place.
                setWindowsDock();
                floatingMode = true;
                return;
            }

            if (WorkAreaLeft.Visibility == Visibility.Visible)//The left side is not already retracted
            {
                // The width is saved only when the content is visible, so collapsing twice does
                // not save the button width; if the width is already the button width, 400 is used
                // instead.
                dBeforHideWidth = ActualWidth <= btnCollapsed.Width ? 400 : ActualWidth;//Remember the current window width so you can restore it later
            }
            WorkAreaLeft.Visibility = Visibility.Collapsed;
            dragBorderR.Visibility = Visibility.Collapsed;
            // MinWidth is lowered first, because Width cannot drop below it.
            MinWidth = btnCollapsed.Width;
            Width = btnCollapsed.Width;
        }
        else//Expand status, set width to stored value last time
        {
            if (floatingMode == true)//Decompress in floating mode
            {
                setWindowsFloat(MainLeft, MainTop, MainWidth, MainHight);//Switch the window location and size to the saved position
                return;
            }
            WorkAreaLeft.Visibility = Visibility.Visible;
            dragBorderR.Visibility = Visibility.Visible;
            Width = dBeforHideWidth;
        }
    }
    /// <summary>
    /// Set the window to floating using the specified left, top, width, height
    /// </summary>
    /// <param name="left"></param>
    /// <param name="top"></param>
    /// <param name="Width"></param>
    /// <param name="Height"></param>
    private void setWindowsFloat(double left, double top, double Width, double Height)
    {
        // Resets the docked width to restore so that re-docking after this float uses 400.
        dBeforHideWidth = 400;
        // Clearing Owner lets the window move freely and appear in the taskbar apart from the main
        // window.
        Owner = null;
        ShowInTaskbar = true;
        Background.Opacity = 1;
        setWindowBorder(true);
        Left = left;
        Top = top;
        this.Width = Width;
        this.Height = Height;

        titleBar.Visibility = Visibility.Visible;
        dragBar.Visibility = Visibility.Collapsed;
        btnCollapsed.Visibility = Visibility.Collapsed;
        rightBorderLine.Visibility = Visibility.Visible;
        // Unlike the parameterless overload, the right resize thumb is hidden here and the right
        // border line is kept.
        dragBorderR.Visibility = Visibility.Collapsed;
        floatingMode = true;
    }
    /// <summary>
    /// Display three borders for the left, top and bottom, including resizing if flag is true, and only bottom and right edges to float and anchor the window
    /// If the left side is floating, turning off the border will result in a change in the window size, so that the window edge will be misplaced, so in addition to the operations in the float mode,
    /// Only the rightmost side being shown is very consistent.
    /// </summary>
    /// <param name="flag"></param>
    private void setWindowBorder(bool flag)
    {
        if (flag == true)//Left in floating mode
        {
            dragBorderL.Visibility = Visibility.Visible;
            dragBorderT.Visibility = Visibility.Visible;
            dragBorderB.Visibility = Visibility.Visible;
        }
        else//float is closed
        {
            dragBorderL.Visibility = Visibility.Collapsed;
            dragBorderT.Visibility = Visibility.Collapsed;
            dragBorderB.Visibility = Visibility.Collapsed;
        }
        dragBorderR.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Set up three borders for left, top and bottom, including resizing, .
    /// </summary>
    private void setWindowsFloat()
    {
        // Remembers the docked width so the panel can return to it when re-docked.
        dBeforHideWidth = Width;
        Owner = null;
        ShowInTaskbar = true;
        Background.Opacity = 1;
        setWindowBorder(true);
        MinHeight = 0;
        MaxHeight = double.PositiveInfinity;
        Width = 800;
        Height = 600;

        titleBar.Visibility = Visibility.Visible;
        dragBar.Visibility = Visibility.Collapsed;
        btnCollapsed.Visibility = Visibility.Collapsed;
        rightBorderLine.Visibility = Visibility.Collapsed;
        floatingMode = true;
    }

    private void setWindowsDock()
    {
        // Owner must be set again before the size update, which only runs its alignment through
        // Vm_PositionChange when Owner is set.
        Owner = _mainWindow;
        ShowInTaskbar = false;
        Background.Opacity = 0.8;
        setWindowBorder(false);
        UpdateSubWinSizeAndPos();
        // Width is applied after UpdateSubWinSizeAndPos, which sets only position and height.
        Width = dBeforHideWidth == 0 ? Width : dBeforHideWidth ;//Restore previous width
	    dragBar.Visibility = Visibility.Visible;
        titleBar.Visibility = Visibility.Collapsed;
        btnCollapsed.Visibility = Visibility.Visible;
        btnMax.Icon = SymbolRegular.Maximize24;
        rightBorderLine.Visibility = Visibility.Visible;
        // A panel that was collapsed when it left the dock returns collapsed, at the button width.
        if (CommonGlobal.LeftFloatingWindowExpand == false)
	    {
            MinWidth = btnCollapsed.Width;//The collapsed state of the left window sets the minimum expansion width to not expand.
            Width = btnCollapsed.Width;//and the collapsed state is set to display only the expanded width of the displayed button. 
        }
        floatingMode = false;
    }

    private void btnCollapsed_Click(object sender, RoutedEventArgs e)
    {
        ToggleButton? btn = sender as ToggleButton;
        if (btn == null)
        {
            return;
        }

        // The cast throws if IsChecked is null; the XAML sets no three-state mode, so it stays
        // true or false.
        CommonGlobal.LeftFloatingWindowExpand = (bool)btn.IsChecked;


        setWindowExpand((bool)btn.IsChecked);
        OnEventTriggered?.Invoke((bool)btn.IsChecked);
}

    /// <summary>
    /// Each thumb is identified by its x:Name, so renaming a thumb in XAML stops its resizing. A
    /// drag that would take the size to the minimum or below is ignored.
    /// </summary>
    private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        string tag = ((Thumb)sender).Name;
        double tempWidth = 0;

        switch (tag)
        {
            case "dragBorderL"://the left-hand border, floating state is shown
                {
                    // Dragging the left edge moves Left by the same amount so the right edge stays
                    // fixed.
                    tempWidth = Width - e.HorizontalChange;
                    if (tempWidth > MinWidth)//Width cannot be less than MinWidth
                    {
                        Left = Left + e.HorizontalChange;
                        Width = tempWidth;
                    }
                }
                break;
            case "dragBorderT"://top border, floating state display
                {
                    // The name says width, but this holds the new height for the top and bottom
                    // edges.
                    tempWidth = Height - e.VerticalChange;
                    if (tempWidth > MinHeight)
                    {
                        Top = Top + e.VerticalChange;
                        Height = tempWidth;
                    }
                }
                break;
            case "dragBorderR"://the right-hand border, shown by default
                {
                    tempWidth = Width + e.HorizontalChange;
                    if (tempWidth > MinWidth)
                    {
                        Width = tempWidth;
                    }
                }
                break;
            case "dragBorderB"://bottom border, floating state display
                {
                    tempWidth = Height + e.VerticalChange;
                    if (tempWidth > MinHeight)
                    {
                        Height = tempWidth;
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Drag and drop to move the window, monitor the mouse position after moving: 1.If the left side of the window is exceeded, set the floating dock mode 2.If it does not exceed it as a whole, remove the floating mode.
    /// </summary>
    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            DragMove();
            Point RootFramePosition = _mainWindow.RootFrame.PointToScreen(new Point(0, 0));
            DpiScale DpiInfo = VisualTreeHelper.GetDpi(this);
            // More than 100 units from the RootFrame's left edge undocks the window; within that
            // distance it snaps back to the dock. The screen position is converted to
            // device-independent units before it is compared with Left.
            if (Math.Abs(Left - RootFramePosition.X / DpiInfo.DpiScaleX) > 100)//Floating window status in preparation
            {
                if (Owner != null)
                {
                    setWindowsFloat();
                }
            }
            else//Remove floating window properties to restore the previous dock mode
            {
                setWindowsDock();
            }
        }
    }

    private void btnChangeWinState_Click(object sender, RoutedEventArgs e)
    {
        string tag = ((Button)sender).Name;
        switch (tag)
        {
            case "btnMin":
                WindowState = WindowState.Minimized;
                break;
            case "btnMax":
                if (WindowState == WindowState.Normal)
                {
                    // The maximized height is held 120 below the primary screen's work area.
                    MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight - 120;
                    MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
                    WindowState = WindowState.Maximized;
                    btnMax.Icon = SymbolRegular.Restore24;
                    dragBar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    WindowState = WindowState.Normal;
                    btnMax.Icon = SymbolRegular.Maximize24;
                }
                break;
            case "btnClose":
                // Close only re-docks the window; it is returned to the Normal state first so
                // docking sizes it against the main window.
                WindowState = WindowState.Normal;
                setWindowsDock();
                break;
        }
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // Closing is always cancelled, so this window is never closed through Close. It stays
        // alive and re-docks unless the main window has closed.
        e.Cancel = true;
        if (_mainWindow != null && _mainWindow.IsClosed == false)
        {
            this.WindowState = WindowState.Normal;
            setWindowsDock();
        }
    }
}
