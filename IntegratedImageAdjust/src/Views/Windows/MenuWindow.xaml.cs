/*
 * Hosts a pop-up menu window that follows a point on the main window's root frame and sends
 * tree-item commands through the weak-reference messenger. The view model drives it through two
 * events: becoming visible attaches the main window as owner and positions the menu, and later
 * position changes reposition it only while an owner is set. UpdateSubWinSizeAndPos turns the view
 * model's menu coordinates into screen space, pins the height, and clamps the window inside the
 * main window, or inside its monitor's working area when it is maximized. Dragging the border can
 * detach the window into a floating, taskbar-visible state or dock it again. Each menu click sends
 * the view model's ObjectID under a message token and then hides the menu, and losing activation
 * hides it too.
 */
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.ViewModels.Messager;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// MenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuWindow : Window
    {

        #region フィールド

        private IWindowsFocusService _windowsFocusService;

        /// <summary>
        /// Resolved once in the constructor; it is the owner while docked and the reference frame
        /// for every position calculation.
        /// </summary>
        private readonly IIAMainWindow _mainWindow;
        /// <summary>
        /// The same instance as DataContext; it supplies MenuX, MenuY, Geo3DToolbarH,
        /// IsContentsDeviceRightPanel and ObjectID.
        /// </summary>
        private MenuWindowViewModel MenuWindowViewModel;

        /// <summary>
        /// Hide前のWinsowWidth
        /// </summary>
        private double dBeforHideWidth = 0;

        #endregion
        #region メソッド
        /// <summary>
        /// The main window comes from the service provider rather than a parameter, and the cast to
        /// IIAMainWindow throws if the registered navigation window is some other type.
        /// </summary>
        public MenuWindow(MenuWindowViewModel vm, IWindowsFocusService windowsFocusService)
        {
            InitializeComponent();
            IIAMainWindow _mainWindow = (IIAMainWindow)App.GetService<INavigationWindow>();
            this._mainWindow = _mainWindow;
            _windowsFocusService = windowsFocusService;
            Loaded += LeftFloatingWindow_Loaded;
            DataContext = vm;
            MenuWindowViewModel = vm;

            // These subscriptions are never removed here, so the view model holds a reference to
            // this window for as long as it lives.
            vm.ShowChange += Vm_ShowChange;
            vm.PositionChange += Vm_PositionChange;
        }

        private void LeftFloatingWindow_Loaded(object sender, RoutedEventArgs e)
        {   
        }

        /// <summary>
        /// Owner is null until the first Visible notification, so position changes before the menu
        /// has been shown are ignored.
        /// </summary>
        private void Vm_PositionChange(object? sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                UpdateSubWinSizeAndPos();
            }
        }

        /// <summary>
        /// Owner is assigned before positioning because the placement depends on the main window;
        /// hiding needs no work here.
        /// </summary>
        private void Vm_ShowChange(object? sender, Visibility e)
        {
            if (e == Visibility.Visible)
            {
                Owner = _mainWindow;
                UpdateSubWinSizeAndPos();
            }
        }

        /// <summary>
        /// MainWindowでEventして、FloatingWindowの位置を更新する
        /// </summary>

        public void UpdateSubWinSizeAndPos()
        {
            //座標位置を更新
            _mainWindow.UpdateLayout();
            // PointToScreen returns physical pixels while Left and Top are in device-independent
            // units, so the point is divided by the DPI scale; at 150%, a screen X of 600 gives
            // Left 400.
            DpiScale dpi = VisualTreeHelper.GetDpi(this);

            Point point = _mainWindow.RootFrame.PointToScreen(new Point(MenuWindowViewModel.MenuX, MenuWindowViewModel.MenuY));
            Left = point.X / dpi.DpiScaleX;
            Top = point.Y / dpi.DpiScaleY;
            // ●高さを3Dキャンバス上の寸法に合わせる
            Height = MenuWindowViewModel.Geo3DToolbarH; 
            // MinHeightとMaxHeightを設定して High-DPIでもウィンドウの高さがHeightで指定した値になるようにする
            if (MenuWindowViewModel.IsContentsDeviceRightPanel)
            {
                // 環境のdpi倍率算出
                if (dpi.DpiScaleX != 1)
                {
                    // デバイス小物表示パネルタブからの呼出しの場合 dpi倍率を掛けて設定する
                    MinHeight = Height * dpi.DpiScaleX;
                }
                else
                {
                    // Dplが100%時にはdpi倍率を掛けて設定する
                    MinHeight = Height * dpi.DpiScaleX; 
                }              
                // Height is multiplied by the DPI scale here; for example, a height of 40 at 150%
                // pins MinHeight and MaxHeight to 60.
                MaxHeight = MinHeight;
            }
            else
            {
                // 上記以外 ウィンドウサイズがHeightで指定した値になるようにする
                // OSごとの見え方の補正はMenu側でのXYでの表示位置にて補正する
                MenuWindowViewModel.Geo3DToolbarH = Height; 
                // Here the height is written back to the view model and Min and Max are set equal
                // to it, so the window cannot be resized vertically.
                MinHeight = Height;
                MaxHeight = Height;
            }
            
            //Mainwindowから座標位置を取得(マルチモニターを考慮する）
            double mainwindowX;
            double mainwindowY;
            double mainwindowWidth;
            double mainwindowHeight;
            // From here on, every bound is in physical pixels: the working area of the Forms
            // Screen is already physical, while the main window's WPF size and position are
            // multiplied by the scale.
            if (_mainWindow.WindowState == WindowState.Maximized)
            {
                //Mainwindow最大化時。作業領域を使用
                var mainform = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(_mainWindow).Handle);
                mainwindowX = mainform.WorkingArea.Left;
                mainwindowY = mainform.WorkingArea.Top;
                mainwindowWidth = mainform.WorkingArea.Width;
                mainwindowHeight = mainform.WorkingArea.Height;
            }
            else
            {
                //Mainwindow通常時　dpi処理
                mainwindowX = _mainWindow.Left * dpi.DpiScaleX;
                mainwindowY = _mainWindow.Top * dpi.DpiScaleY;
                mainwindowWidth = _mainWindow.ActualWidth * dpi.DpiScaleX;
                mainwindowHeight = _mainWindow.ActualHeight * dpi.DpiScaleY;
            }
            //Mainwindowの位置を取得
            double mainwindowXMAX = mainwindowX + mainwindowWidth;
            double mainwindowYMAX = mainwindowY + mainwindowHeight;
            //MenuWindowのサイズを取得
            //高さが０になり、取得オブジェクトがおかしい場合の対策
            double _width = ActualWidth == 0 ? 140 : ActualWidth;
            // ActualWidth and ActualHeight read as 0 before the window has been laid out, so fixed
            // fallback sizes stand in for the clamp.
            double _height = ActualHeight == 0 ? 310 : ActualHeight;
            double _Width = _width * dpi.DpiScaleX;
            double _Height = _height * dpi.DpiScaleY;
            //MenuWindowの位置を取得
            double _left = Left * dpi.DpiScaleX;
            // The menu's own edges are converted to physical pixels so they can be compared with
            // the bounds above.
            double _top = Top * dpi.DpiScaleY;
            //MenuWindowの位置をMaiｎwindowに合わせて調整
            if (_left + _Width > mainwindowXMAX)
                _left = mainwindowXMAX - _Width;
            // The right and bottom edges are pulled in first and then the left and top, so when
            // the menu is larger than the bounds its top-left corner wins; with bounds 0 to 1000
            // and width 140, a left of 950 becomes 860.
            if (_top + _Height > mainwindowYMAX)
                _top = mainwindowYMAX - _Height;
            if(_left < mainwindowX) 
                _left = mainwindowX;
            if(_top < mainwindowY)
                _top = mainwindowY;
            //MenuWindowの位置をMainwindowの位置に合わせて調整
            Left = _left / dpi.DpiScaleX;
            // The clamped position is converted back to device-independent units for WPF.
            Top = _top / dpi.DpiScaleY;
        }


        /// <summary>
        /// Ctrl + F の挙動
        /// </summary>
        /// <param name="flag"></param>
        private void setWindowExpand(bool flag)
        {
        }

        /// <summary>
        /// 外枠設定
        /// </summary>
        /// <param name="flag"></param>
        private void setWindowBorder(bool flag)
        {
        }


        /// <summary>
        /// ドック→浮き状態に変更
        /// </summary>
        private void setWindowsFloat()
        {
            // The current width is saved so that docking can restore it after the fixed 800 by 600
            // floating size.
            dBeforHideWidth = this.Width;
            this.Owner = null;
            this.ShowInTaskbar = true;
            this.Background.Opacity = 1;
            setWindowBorder(true);
            this.Width = 800;
            this.Height = 600;
        }

        /// <summary>
        /// 浮き状態→ドックに変更
        /// </summary>
        private void setWindowsDock()
        {
            // Owner is restored before repositioning, because UpdateSubWinSizeAndPos measures
            // against the main window.
            this.Owner = _mainWindow;
            this.ShowInTaskbar = false;
            this.Background.Opacity = 0.8;
            setWindowBorder(false);
            UpdateSubWinSizeAndPos();
            // A saved width of 0 means the window has never floated, so the current width is kept.
            this.Width = dBeforHideWidth == 0 ? this.Width : dBeforHideWidth;
        }

        #endregion


        #region イベントハンドラー

        /// <summary>
        /// ボタンイベント
        /// </summary>
        private void btnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            // The handler is expected to be wired only to a ToggleButton; the cast throws for any
            // other sender.
            ToggleButton toggleButton = (ToggleButton)sender;
            if (toggleButton == null) return;

            setWindowExpand((bool)toggleButton.IsChecked);
        }


        /// <summary>
        /// 外枠をドラック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb dragObject = (Thumb)sender;
            double newSize = 0;
            // The Thumb's name selects which edge is being dragged. A resize is applied only when
            // the new size is strictly above the minimum, so a drag that would reach the minimum
            // exactly is ignored.
            switch (dragObject.Name)
            {
                // Dragging the left edge outward gives a negative change, for example -20, which
                // widens the window by 20 and shifts Left by -20 so that the right edge stays in
                // place.
                case "dragBorderL":
                    newSize = this.Width - e.HorizontalChange;
                    if (newSize > this.MinWidth)
                    {
                        this.Left += e.HorizontalChange;
                        this.Width = newSize;
                    }
                    break;
                // This works like the left edge, but vertically: Top moves with the drag so that
                // the bottom edge stays fixed.
                case "dragBorderT":
                    newSize = this.Height - e.VerticalChange;
                    if (newSize > this.MinHeight)
                    {
                        this.Top += e.VerticalChange;
                        this.Height = newSize;
                    }
                    break;
                case "dragBorderR":
                    newSize = this.Width + e.HorizontalChange;
                    if (newSize > this.MinWidth)
                    {
                        this.Width = newSize;
                    }
                    break;
                case "dragBorderB":
                    newSize = this.Height + e.VerticalChange;
                    if (newSize > this.MinHeight)
                    {
                        this.Height = newSize;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ウインドウの操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns only after the mouse button is released, so the checks below
                // see the final position.
                this.DragMove();
                Point current = _mainWindow.RootFrame.PointToScreen(new Point(0, 0));
                DpiScale dpi = VisualTreeHelper.GetDpi(this);
                // The window floats when its left edge ends more than 100 units from the root
                // frame's screen origin; the origin is divided by the DPI scale to compare in
                // device-independent units. Anything closer docks it again, even when it is
                // already docked.
                if (Math.Abs(this.Left - current.X / dpi.DpiScaleX) > 100)
                {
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

        /// <summary>
        /// フォーカスアウト時（画面外選択）
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Clicking anywhere outside the menu deactivates it, which closes the menu in the same
            // way as choosing an item.
            MenuWindowViewModel.MenuVisibility(false);
        }
        #endregion
        #region "ツリーメニュー"
        /// <summary>
        /// 「コピー」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemCopyClick(object sender, RoutedEventArgs e)
        {
            // Each tree command is broadcast with the current ObjectID as payload under its own
            // token, and the menu is closed afterwards.
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuItemCopy);
            MenuWindowViewModel.MenuVisibility(false);
        }
        /// <summary>
        /// 「上書きペースト」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemPasteClick(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuItemPaste);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「名前変更」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemRenameClick(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuItemRename);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「表示/非表示」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemShowHideClick(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuShowHide);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// TreeViewItemLock「ロック」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemLockClick(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuItemLock);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「削除」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemDeleteClick(object sender, RoutedEventArgs e)
        {
            // Delete, collect and uncollect send a two-element list instead of the bare ID: a
            // leading true and then the ObjectID.
            List<object> lstDelete = new List<object>();
            lstDelete.Add(true);
            lstDelete.Add(MenuWindowViewModel.ObjectID);
            WeakReferenceMessenger.Default.Send(lstDelete, MessageToken.MenuItemDelete);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「一覧保持」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemCollectClick(object sender, RoutedEventArgs e)
        {
            List<object> lstDelete = new List<object>();
            lstDelete.Add(true);
            lstDelete.Add(MenuWindowViewModel.ObjectID);
            WeakReferenceMessenger.Default.Send(lstDelete, MessageToken.MenuItemCollection);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「一覧解除」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemUnCollectClick(object sender, RoutedEventArgs e)
        {
            List<object> lstDelete = new List<object>();
            lstDelete.Add(true);
            lstDelete.Add(MenuWindowViewModel.ObjectID);
            WeakReferenceMessenger.Default.Send(lstDelete, MessageToken.MenuItemUnCollection);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「ペアリング」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemPairingClick(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuItemPairing);
            MenuWindowViewModel.MenuVisibility(false);
        }

        /// <summary>
        /// 「ペアリング解除」クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemUnpairingClick(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(MenuWindowViewModel.ObjectID, MessageToken.MenuItemUnPairing);
            MenuWindowViewModel.MenuVisibility(false);
        }
    }
        #endregion
}
