/*
 * Decides, many times a second, whether input belongs to the embedded Unity view or to the WPF
 * window, and turns shortcut keys into messenger messages. Init registers an app-wide GotFocus
 * class handler, hooks CompositionTarget.Rendering and the main window's Activated/Deactivated,
 * creates a GlobalKeyboardHook and starts a roughly 33 ms timer that polls it. On each rendered
 * frame the service samples the cursor and mouse buttons through user32 and calls SetFocusUnity,
 * and while Unity holds focus it polls a few Ctrl combinations directly. Hook key presses are
 * matched against configured InputCombinations and sent through WeakReferenceMessenger. The flags
 * isStart, isMenu, isKeyboard and isControl gate both paths, and MainUI must be set before Init.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.UnityLib;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Pages.Menu.Settings;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using static LorviZa.Services.WindowsFocusService;

namespace LorviZa.Services
{
    /// <summary>
    /// The key-press path and the per-frame path share the focus flags below and run on the UI
    /// thread, so the flags are read and written without locking.
    /// </summary>
    public class WindowsFocusService : IWindowsFocusService
    {
        private Views.IIAMainWindow mainUI;
        public Views.IIAMainWindow MainUI { get => mainUI; set => mainUI = value; }

        /// <summary>
        /// True while the Unity window is treated as owning input. It starts true, so the first
        /// SetFocusUnity(false) calls DeactivateUnityWindow and moves WPF focus back.
        /// </summary>
        private bool focusUnity = true;
        /// <summary>
        /// Stays false until StartMouseCheck; while false, both the hook handler and the render
        /// handler return at once.
        /// </summary>
        private bool isStart = false;
        private bool isMenu = false;
        private bool isKeyboard = true;
        /// <summary>
        /// Set while a TextBox or ComboBoxItem has WPF focus, and for 0.4 s after Daleyd; while
        /// set, the render handler skips all mouse and polled-key work.
        /// </summary>
        private bool isControl = false;
        /// <summary>
        /// The three button flags are refreshed by MainWindow_MousePress. MainWindow_MouseMove
        /// reads them earlier in the same frame, so it sees the previous frame's button state.
        /// </summary>
        private bool leftMouseDown = false;
        private bool rightMouseDown = false;
        private bool middleMouseDown = false;
        /// <summary>
        /// Result of the last cursor hit test against the Unity frame; MainWindow_MousePress uses
        /// it to decide whether releasing the buttons should take focus from Unity.
        /// </summary>
        private bool isOnUnity = false;
        /// <summary>
        /// Last sampled cursor position in screen pixels. Resetting it to (0,0) makes the next
        /// MainWindow_MouseMove run its hit test even if the cursor has not moved, unless the
        /// cursor really sits at (0,0).
        /// </summary>
        private System.Drawing.Point oldScreenMousePosition = new System.Drawing.Point(0, 0);

        /// <summary>
        /// Timer created in Init whose only job is to poll the keyboard hook; Release stops it and
        /// drops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer uiDispatcher;

        /// <summary>
        /// Windows that keep focus away from Unity while the cursor is over them or while they are
        /// active. The list is created lazily by AddWindowToExceptList and holds no duplicates.
        /// </summary>
        private List<Window> exceptWindowList;

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out System.Drawing.Point point);
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        private System.Diagnostics.Process currentProcess;

        /// <summary>
        /// Virtual-key codes for the left, right and middle mouse buttons, read through
        /// GetAsyncKeyState.
        /// </summary>
        public const int VK_LBUTTON = 0x01;
        public const int VK_RBUTTON = 0x02;
        public const int VK_MBUTTON = 0x04;
        /// <summary>
        /// High bit of GetAsyncKeyState's result, set while the key is down at the moment of the
        /// call. Despite its name, it is also used as the mask for keyboard keys below.
        /// </summary>
        public const int VK_MOUSEPRESS = 0x8000;

        #region 全局快捷键统一监控
        /// <summary>
        /// Created in AddEventHandler, polled by OnTick and disposed in RemoveEventHandler. Its
        /// isStart and isEnable fields are kept in step with this service's isStart and
        /// isMenu/isKeyboard flags.
        /// </summary>
        private GlobalKeyboardHook _keyboardHook;
        /// <summary>
        /// The single shortcut-list window. Null means none is open; both the toolbar path and the
        /// hotkey path check it so that only one is ever created.
        /// </summary>
        private Window shortcutListWindow;
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Reads the global button state at call time, so it reports a press no matter which window
        /// owns focus. It returns true if at least one of the three buttons is down.
        /// </summary>
        public static bool GetMouseAnyButtonDown()
        {
            return (GetAsyncKeyState(VK_LBUTTON) & VK_MOUSEPRESS) != 0 ||
                   (GetAsyncKeyState(VK_RBUTTON) & VK_MOUSEPRESS) != 0 ||
                   (GetAsyncKeyState(VK_MBUTTON) & VK_MOUSEPRESS) != 0;
        }

        /// <summary>
        /// Must run on the UI thread, because the polling timer is bound to
        /// Dispatcher.CurrentDispatcher. MainUI must already be assigned, or the
        /// Activated/Deactivated handlers are never attached.
        /// </summary>
        public void Init()
        {
            //GlobalKeyboardHook
            AddEventHandler();

            // Cached so the render handler can check Responding every frame without looking up the
            // process each time; until Init sets it, the render handler returns early.
            currentProcess = System.Diagnostics.Process.GetCurrentProcess();

            //Track which kind of WPF element gets the keyboard focus.
            System.Windows.EventManager.RegisterClassHandler(typeof(UIElement), UIElement.GotFocusEvent, new RoutedEventHandler(OnGlobalGotFocus));

            //UI Thread dispatch
            uiDispatcher = new DispatcherTimer(TimeSpan.FromMilliseconds(33),
                                               DispatcherPriority.Normal,
                                               OnTick,
                                               Dispatcher.CurrentDispatcher);
            // The timer fires about 30 times a second. WPF class handlers have no removal API, so
            // OnGlobalGotFocus stays registered even after Release.
            uiDispatcher.Start();
        }

        /// <summary>
        /// Tears down what Init set up. The null checks let it run more than once, and each step
        /// leaves a field null, so later handlers that still fire find nothing to act on.
        /// </summary>
        public void Release()
        {
            if (uiDispatcher != null)
            {
                uiDispatcher.Stop();
            }
            uiDispatcher = null;

            // Must run before mainUI is cleared, because it needs MainUI to detach Activated and
            // Deactivated; it also disposes the keyboard hook.
            RemoveEventHandler();

            if (exceptWindowList != null)
            {
                for (int i = 0; i < exceptWindowList.Count; ++i)
                {
                    RemoveWindowFromExceptList(exceptWindowList[i]);
                }
                // Emptying and dropping the list means IsOnExceptUI reports false for every
                // position until a window is added again.
                exceptWindowList.Clear();
                exceptWindowList = null;
            }

            // With mainUI null, IsOnUnityUI returns false and SetFocusUnity has no window to fall
            // back to when it moves focus away from Unity.
            mainUI = null;
        }

        /// <summary>
        /// Rendering fires once per WPF frame, and that frame rate drives the whole mouse-tracking
        /// and polled-shortcut path.
        /// </summary>
        private void AddEventHandler()
        {
            if (MainUI != null)
            {
                MainUI.Activated += MainUI_Activated;
                MainUI.Deactivated += MainUI_Deactivated;
            }

            System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;

            #region 全局监控键
            _keyboardHook = new GlobalKeyboardHook();
            _keyboardHook.KeyPressed += KeyboardHook_KeyPressed;

            // Subscribing to a static event lets the toolbar's shortcut-list toggle reach this
            // service without a direct reference; RemoveEventHandler detaches it.
            ToolbarWindowViewModel.ShortcutListOnEventTriggered += ToolbarWindowViewModel_ShortcutListOnEventTriggered;
            #endregion
        }

        /// <summary>
        /// Handles the toolbar toggle. True opens the list only if none is open, and false closes
        /// it only if one exists, so repeated events with the same value do nothing.
        /// </summary>
        private void ToolbarWindowViewModel_ShortcutListOnEventTriggered(bool obj)
        {
            if (obj)
            {
                if (shortcutListWindow == null)
                {
                    var page = new ShortcutListRootPage();
                    // The Closed handler is attached before Show, so a window closed by any route
                    // (this method, the hotkey or the user) resets the toolbar and the except list
                    // the same way.
                    shortcutListWindow = PopWindowHelper.ShowDialogWindowByWindow(page, false);
                    shortcutListWindow.Closed += (e1, e2) =>
                    {
                        // Tells the toolbar its toggle is now off and takes the window out of the
                        // except list, so the cursor over its old area no longer blocks Unity
                        // focus.
                        WeakReferenceMessenger.Default.Send(new string("False"), MessageToken.ToolBarShortcutListCommand);
                        RemoveWindowFromExceptList(shortcutListWindow);
                        shortcutListWindow = null;
                        GC.Collect();
                    };
                    page.ShowShortcutManagerPage();
                    shortcutListWindow.Show();
                    // Added after Show, because IsOnExceptUI only checks loaded windows; from here
                    // on, hovering this window keeps focus away from Unity.
                    AddWindowToExceptList(shortcutListWindow);
                }
            }
            else
            {
                if (shortcutListWindow != null)
                {
                    // Close raises Closed, whose handler sends "False", removes the window from
                    // the except list and clears the field.
                    shortcutListWindow.Close();
                    shortcutListWindow = null;
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Runs for every key the hook reports. The guards below let a shortcut act only while the
        /// service is started, the app is active and in front, no menu or modal dialog is open, and
        /// no TextBox is focused. The actions are tested in a fixed order, and the first match
        /// wins: if Copy and Duplicate shared a key combination, only Copy would run.
        /// </summary>
        private void KeyboardHook_KeyPressed(object sender, KeyPressedEventArgs e)
        {
            if (isStart == false || MainUI == null) return;

            // Returns false when a visible SimContentsCursorFloatingWindow is reached before any
            // active window in the app's window list.
            if (IsWindowActive() == false) return;

            if (isKeyboard == false) return;

            if (isMenu == true) return;

            // True while a ShowDialog loop runs on this thread, so shortcuts stop while a modal
            // dialog is open.
            if (System.Windows.Interop.ComponentDispatcher.IsThreadModal)
                return;

            // IsWindowActive asks WPF, while this call compares the OS foreground window's process
            // id with this process, so both views must agree.
            if (!IsApplicationInForeground()) return;

            // TextBox에 포커스 시, 단축키 문자 입력 가능하도록
            if (Keyboard.FocusedElement is TextBox) return;

            //主題
            if (IsSelectMode(e))
            {
                // Tool switches first take focus from Unity, so WPF holds the keyboard before the
                // tool-change message is handled.
                SetFocusUnity(false);
                SendToolsTypeChange("IsSelect");
            }
            //移動
            else if (IsMoveMode(e))
            {
                SetFocusUnity(false);
                SendToolsTypeChange("IsMove");
            }
            //回転
            else if (IsRotateMode(e))
            {
                SetFocusUnity(false);
                SendToolsTypeChange("IsRotates");
            }
            //拡大・縮小
            else if (IsResizeMode(e))
            {
                SetFocusUnity(false);
                SendToolsTypeChange("IsResize");
            }
            else if (IsCopyMode(e))
            {
                // Every selection-based action builds its payload the same way: an empty list,
                // replaced by the live SelectElement list (the same object, not a copy) when it
                // has entries.
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                // Copy sends the list, which may be empty when nothing is selected.
                WeakReferenceMessenger.Default.Send<object, string>(myData, MessageToken.MenuItemCopy);
            }
            //貼り付け
            else if (IsPasteMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                WeakReferenceMessenger.Default.Send<object, string>(myData, MessageToken.MenuItemPaste);
                // Starts the 0.4 s window in which the render handler skips work, including the
                // polled Ctrl shortcuts.
                Daleyd();
            }
            //複製
            else if (IsDuplicateMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                //まずはコピー
                WeakReferenceMessenger.Default.Send<object, string>(myData, MessageToken.MenuItemCopy);
                //そのあと貼り付け
                WeakReferenceMessenger.Default.Send<object, string>(myData, MessageToken.MenuItemPaste);
                // Duplicate sends Copy and then Paste with the same list, back to back on this
                // thread, and then opens the same 0.4 s pause as paste.
                Daleyd();
            }
            //削除
            else if (IsDeleteMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                // Delete carries a two-item payload, a false flag followed by the selection;
                // receivers decide what the flag means, and collision display uses the same shape.
                var data = new List<object>
                {
                    false,
                    myData,
                };

                WeakReferenceMessenger.Default.Send<List<object>, string>(data, MessageToken.MenuItemDelete);
            }
            //表示/未表示
            else if (IsShowHideMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                WeakReferenceMessenger.Default.Send<object, string>(myData, MessageToken.MenuShowHide);
            }
            //ロック
            else if (IsLockMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                WeakReferenceMessenger.Default.Send<object, string>(myData, MessageToken.MenuItemLock);
            }
            //すべてを表示
            else if (IsFrameAllMode(e))
            {
                // Frame-all does not depend on the selection, so it sends an empty string.
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.MenuItemFrameAll);
            }
            //フォーカス
            else if (IsFocusonSelectionMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }
                // Only the first selected id is sent. With nothing selected, the empty string is
                // sent instead, and the receiver has to handle that case.
                if (myData != null && myData.Count > 0)
                {
                    WeakReferenceMessenger.Default.Send<string, string>(myData[0], MessageToken.MenuItemFocusonSelection);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.MenuItemFocusonSelection);
                }
            }
            //2D画面→3D画面（フリー）
            else if (IsFreeView(e))
            {
                // The 2D-to-3D actions use the MenuBarViewPortType token with "View3D", "Top",
                // "Fwd" or "Left". The 3D-to-2D actions send the same direction names on
                // MenuBarViewPortType3D, so the token alone tells the receiver which way to
                // switch.
                WeakReferenceMessenger.Default.Send<string, string>("View3D", MessageToken.MenuBarViewPortType);
            }
            //2D画面→3D画面（上から）
            else if (IsTopView2D(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("Top", MessageToken.MenuBarViewPortType);
            }
            //2D画面→3D画面（正面から）
            else if (IsFrontView2D(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("Fwd", MessageToken.MenuBarViewPortType);
            }
            //2D画面→3D画面（横から）
            else if (IsSideView2D(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("Left", MessageToken.MenuBarViewPortType);
            }
            //3D画面→2D画面（上から）
            else if (IsTopView3D(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("Top", MessageToken.MenuBarViewPortType3D);
            }
            //3D画面→2D画面（正面から）
            else if (IsFrontView3D(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("Fwd", MessageToken.MenuBarViewPortType3D);
            }
            //3D画面→2D画面（横から）
            else if (IsSideView3D(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("Left", MessageToken.MenuBarViewPortType3D);
            }
            //4分割ビュー
            else if (IsQuadView(e))
            {
                // The quad view uses the 2D token with "FourViews".
                WeakReferenceMessenger.Default.Send<string, string>("FourViews", MessageToken.MenuBarViewPortType);
            }
            //ビュー設定の切り替え
            else if (IsToggleViewSettings(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.EditModeChange);
            }
            //スクリーンショット撮影
            else if (IsTakeScreenshot(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.MenuBarTakeScreenshot);
            }
            //スクリーンショット一覧を表示する
            else if (IsShowScreenshotList(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.MenuBarShowExportMenu);
            }
            //エクスポートメニューを表示する
            else if (IsShowExportMenu(e))
            {
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.MenuBarShowExportMenu);
            }
            //ショートカットキー一覧を表示する
            else if (IsShowOrHideShortcutList(e))
            {
                // The hotkey toggles the shortcut list. Unlike the toolbar path, it also sends
                // "True" when opening, so the toolbar button follows the state.
                if (shortcutListWindow == null)
                {
                    //新機能では、ウィンドウでショートカット設定機能を開く
                    var page = new ShortcutListRootPage();
                    shortcutListWindow = PopWindowHelper.ShowDialogWindowByWindow(page, false);
                    page.ShowShortcutManagerPage();
                    shortcutListWindow.Closed += (e1, e2) =>
                    {
                        WeakReferenceMessenger.Default.Send(new string("False"), MessageToken.ToolBarShortcutListCommand);
                        RemoveWindowFromExceptList(shortcutListWindow);
                        shortcutListWindow = null;
                        GC.Collect();
                    };
                    shortcutListWindow.Show();
                    AddWindowToExceptList(shortcutListWindow);
                    WeakReferenceMessenger.Default.Send(new string("True"), MessageToken.ToolBarShortcutListCommand);
                }
                else
                {
                    shortcutListWindow.Close();
                    shortcutListWindow = null;
                    GC.Collect();
                    WeakReferenceMessenger.Default.Send(new string("False"), MessageToken.ToolBarShortcutListCommand);
                }
            }
            //寸法表示
            else if (IsDimensionsMode(e))
            {
                // Sends the negation of the current flag as text. For example, when
                // IsDimensionMode is false, "True" is sent, so each press asks for the opposite
                // state.
                WeakReferenceMessenger.Default.Send(new string((!CommonGlobal.IsDimensionMode).ToString()), MessageToken.ToolBarDimensionModeCommand);
            }
            //コリジョン表示
            else if (IsCollectionMode(e))
            {
                var myData = new List<string> { };

                MultiControlObject multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                if (multiControl.SelectElement != null && multiControl.SelectElement.Count > 0)
                {
                    //got
                    myData = multiControl.SelectElement;
                }

                var data = new List<object>
                {
                    false,
                    myData,
                };

                // Collision display reuses the delete payload shape: a false flag followed by the
                // selection list.
                WeakReferenceMessenger.Default.Send<List<object>, string>(data, MessageToken.MenuItemCollection);
            }
        }


        /// <summary>
        /// Acts only when the value changes. Entering control mode also takes focus from Unity, so
        /// typing goes to the focused WPF control.
        /// </summary>
        private void SetIsControl(bool _isControl)
        {
            if (isControl == _isControl)
                return;

            isControl = _isControl;

            if (isControl == true)
                SetFocusUnity(false);
        }
        /// <summary>
        /// Runs for every UIElement in the app that gains keyboard focus, and is ignored while a
        /// menu is shown. A TextBox or ComboBoxItem turns control mode on; any other element turns
        /// it off, which lets the render loop move focus again.
        /// </summary>
        private void OnGlobalGotFocus(object sender, RoutedEventArgs e)
        {
            if (isMenu == true) return;

            var elem = e.OriginalSource as UIElement;
            if (elem is TextBox || elem is ComboBoxItem)
            {
                SetIsControl(true);
                return;
            }
            else
            {
                SetIsControl(false);
                return;
            }
        }

        private void OnGlobalLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Mirrors AddEventHandler. The hook is disposed and nulled, so later StartMouseCheck,
        /// StopMouseCheck, SetIsMenu and SetKeyboard calls skip it.
        /// </summary>
        private void RemoveEventHandler()
        {
            if (MainUI != null)
            {
                MainUI.Activated -= MainUI_Activated;
                MainUI.Deactivated -= MainUI_Deactivated;
            }

            ToolbarWindowViewModel.ShortcutListOnEventTriggered -= ToolbarWindowViewModel_ShortcutListOnEventTriggered;

            #region 全局监控键
            _keyboardHook?.Dispose();
            _keyboardHook = null; // 可选，让 GC 回收
            #endregion

            System.Windows.Media.CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }

        private void MainWindow_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            SetFocusUnity(false);
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetFocusUnity(false);
        }

        /// <summary>
        /// Returns false when the OS reports no foreground window. Otherwise it looks up the
        /// process owning that window; for example, a foreground window from another application
        /// yields a different process id and false.
        /// </summary>
        public static bool IsApplicationInForeground()
        {
            IntPtr foregroundWindow = GetForegroundWindow();
            if (foregroundWindow == IntPtr.Zero)
                return false;

            GetWindowThreadProcessId(foregroundWindow, out uint foregroundProcessId);
            return (int)foregroundProcessId == System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// The main window being active is enough. Otherwise the windows are scanned in collection
        /// order: if a visible SimContentsCursorFloatingWindow comes first the result is false, but
        /// an active window listed earlier returns true before the floating window is reached.
        /// </summary>
        private bool IsWindowActive()
        {
            // 1. 主窗口是激活的才放行
            if (System.Windows.Application.Current.MainWindow != null &&
                System.Windows.Application.Current.MainWindow.IsActive)
            {
                return true;
            }

            // 2. 否则遍历所有窗口，不在意类型
            foreach (Window w in System.Windows.Application.Current.Windows)
            {
                if (w is SimContentsCursorFloatingWindow && w.Visibility == Visibility.Visible)
                    return false;

                if (w.IsActive)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The hook raises KeyPressed from inside Poll, so shortcuts are handled on the UI thread
        /// at the timer's pace.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            _keyboardHook?.Poll();
        }

        /// <summary>
        /// Skips the frame when the service is stopped, a menu is open, there is no MainUI, the app
        /// is inactive, or control mode is set; the same flags that end a Daleyd pause resume it.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (isStart == false || isMenu == true || MainUI == null || !IsWindowActive() || isControl)
            {
                return;
            }

            if (currentProcess == null)
            {
                return;
            }

            // Mouse tracking runs before button sampling, so the release check in
            // MainWindow_MouseMove uses the previous frame's buttons.
            if (MainUI.IsVisible && currentProcess.Responding)
            {
                MainWindow_MouseMove();
                MainWindow_MousePress();

                // These combinations are polled from the raw key state only while Unity holds
                // focus. The order matters: Ctrl+Shift+S is tested before Ctrl+S, because the
                // Ctrl+S check also passes when Shift is held.
                if (focusUnity)
                {
                    //名前を付けて保存
                    if (IsCtrlShiftSPressed())
                    {
                        // Each action calls Daleyd first. The render handler then returns at its
                        // guard for 0.4 s, so a combination still held is not acted on again in
                        // the very next frames.
                        Daleyd();
                        SetFocusUnity(false);
                        Utilities.Utilities.SaveAsVSSFile(null);
                    }
                    //保存
                    else if (IsCtrlSPressed())
                    {
                        Daleyd();
                        SetFocusUnity(false);
                        Utilities.Utilities.SaveVSSFile(null, false);
                    }
                    //UnDo
                    else if (IsUndoPressed())
                    {
                        // Undo and redo do not call SetFocusUnity(false), so Unity keeps focus
                        // after them, while save and the panel toggles hand focus back to WPF.
                        Daleyd();
                        UndoUtils.Undo();
                    }
                    //ReDo
                    else if (IsRedoPressed())
                    {
                        Daleyd();
                        UndoUtils.Redo();
                    }
                    //表示切り替え
                    else if (IsCtrlBPressed())
                    {
                        Daleyd();
                        SetFocusUnity(false);
                        WeakReferenceMessenger.Default.Send("", MessageToken.FloatingWinShowOrHide_Left);
                    }
                    else if (IsCtrlAltBPressed())
                    {
                        Daleyd();
                        SetFocusUnity(false);
                        WeakReferenceMessenger.Default.Send("", MessageToken.FloatingWinShowOrHide_Right);
                    }
                }
            }
        }
        /// <summary>
        /// Each call starts its own one-shot timer that clears isControl 0.4 s later. When calls
        /// overlap, the earliest timer wins: calls at 0 s and 0.3 s both end up with isControl
        /// false at 0.4 s.
        /// </summary>
        private void Daleyd()
        {
            isControl = true;
            var dtimer = new DispatcherTimer();
            dtimer.Interval = TimeSpan.FromSeconds(0.4);
            dtimer.Tick += (object sender, EventArgs e) =>
            {
                dtimer.Stop();
                isControl = false;
            };
            dtimer.Start();
        }

        /// <summary>
        /// Like the other combination checks below, this reads GetAsyncKeyState at call time, so it
        /// sees keys even while the Unity window owns keyboard focus.
        /// </summary>
        private bool IsCtrlSPressed()
        {
            bool ctrlPressed = ((GetAsyncKeyState(0x11) & VK_MOUSEPRESS) != 0);
            bool sPressed = ((GetAsyncKeyState(0x53) & VK_MOUSEPRESS) != 0);
            return ctrlPressed && sPressed;
        }
        private bool IsCtrlShiftSPressed()
        {
            bool ctrlPressed = ((GetAsyncKeyState(0x11) & VK_MOUSEPRESS) != 0);
            bool shiftpressed = ((GetAsyncKeyState(0x10) & VK_MOUSEPRESS) != 0);
            bool sPressed = ((GetAsyncKeyState(0x53) & VK_MOUSEPRESS) != 0);
            return ctrlPressed && shiftpressed && sPressed;
        }
        private bool IsUndoPressed()
        {
            bool ctrlPressed = ((GetAsyncKeyState(0x11) & VK_MOUSEPRESS) != 0);
            bool ZPressed = ((GetAsyncKeyState(0x5A) & VK_MOUSEPRESS) != 0);
            return ctrlPressed && ZPressed;
        }
        private bool IsRedoPressed()
        {
            bool ctrlPressed = ((GetAsyncKeyState(0x11) & VK_MOUSEPRESS) != 0);
            bool YPressed = ((GetAsyncKeyState(0x59) & VK_MOUSEPRESS) != 0);
            return ctrlPressed && YPressed;
        }
        private bool IsCtrlBPressed()
        {
            bool ctrlPressed = ((GetAsyncKeyState(0x11) & VK_MOUSEPRESS) != 0);
            bool bPressed = ((GetAsyncKeyState(0x42) & VK_MOUSEPRESS) != 0);

            // Returns false when the Ctrl+Alt+B check passes, so at most one of the two B actions
            // fires per frame.
            if (IsCtrlAltBPressed())
                return false;

            return ctrlPressed && bPressed;
        }
        private bool IsCtrlAltBPressed()
        {
            bool ctrlPressed = ((GetAsyncKeyState(0x11) & VK_MOUSEPRESS) != 0);
            bool altPressed = ((GetAsyncKeyState(0x12) & VK_MOUSEPRESS) != 0);
            bool bPressed = ((GetAsyncKeyState(0x42) & VK_MOUSEPRESS) != 0);
            return ctrlPressed && altPressed && bPressed;
        }

        #endregion

        #region キーボードマウス設計変更
        /// <summary>
        /// WPFキーボードイベントを使って実装する場合使用する
        /// </summary>
        /// <summary>
        /// 主題
        /// </summary>
        public bool IsSelectMode(KeyPressedEventArgs e)
        {
            // Each wrapper in this region maps one action to the user-configured combination
            // through the key overload of IsMode, and returns false when that action has no
            // combination.
            return IsMode(InputActionTypes.Select, e);
        }
        /// <summary>
        /// 移動
        /// </summary>
        public bool IsMoveMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.MoveMode, e);
        }
        /// <summary>
        /// 回転
        /// </summary>
        public bool IsRotateMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.RotateMode, e);
        }
        /// <summary>
        /// 拡大・縮小
        /// </summary>
        public bool IsResizeMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.ResizeMode, e);
        }
        /// <summary>
        /// コピー
        /// </summary>
        public bool IsCopyMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.Copy, e);
        }

        /// <summary>
        /// 貼り付け
        /// </summary>
        public bool IsPasteMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.Paste, e);
        }


        /// <summary>
        /// 複製
        /// </summary>
        public bool IsDuplicateMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.Duplicate, e);
        }

        /// <summary>
        /// 削除
        /// </summary>
        public bool IsDeleteMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.Delete, e);
        }

        /// <summary>
        /// 表示/未表示
        /// </summary>
        public bool IsShowHideMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.HideOrShow, e);
        }
        /// <summary>
        /// ロック
        /// </summary>
        public bool IsLockMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.LockOrUnlock, e);
        }
        /// <summary>
        /// すべてを表示
        /// </summary>
        public bool IsFrameAllMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.FrameAll, e);
        }
        /// <summary>
        /// フォーカス
        /// </summary>
        public bool IsFocusonSelectionMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.FocusonSelection, e);
        }
        /// <summary>
        /// 2D画面→3D画面（フリー）
        /// </summary>
        public bool IsFreeView(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.FreeView3D, e);
        }
        /// <summary>
        /// 2D画面→3D画面（上から）
        /// </summary>
        public bool IsTopView2D(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.TopView2D, e);
        }
        /// <summary>
        /// 2D画面→3D画面（正面から）
        /// </summary>
        public bool IsFrontView2D(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.FrontView2D, e);
        }
        /// <summary>
        /// 2D画面→3D画面（横から）
        /// </summary>
        public bool IsSideView2D(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.SideView2D, e);
        }
        /// <summary>
        /// 3D画面→2D画面（上から）
        /// </summary>
        public bool IsTopView3D(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.TopView3D, e);
        }
        /// <summary>
        /// 3D画面→2D画面（正面から）
        /// </summary>
        public bool IsFrontView3D(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.FrontView3D, e);
        }
        /// <summary>
        /// 3D画面→2D画面（横から）
        /// </summary>
        public bool IsSideView3D(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.SideView3D, e);
        }
        /// <summary>
        /// 4分割ビューに切り替える
        /// </summary>
        public bool IsQuadView(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.QuadView, e);
        }
        /// <summary>
        /// ビュー設定の切り替え
        /// </summary>
        public bool IsToggleViewSettings(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.ToggleViewSettings, e);
        }
        /// <summary>
        /// スクリーンショット撮影
        /// </summary>
        public bool IsTakeScreenshot(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.TakeScreenshot, e);
        }

        /// <summary>
        /// エクスポートメニューを表示する
        /// </summary>
        public bool IsShowExportMenu(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.ShowExportMenu, e);
        }

        /// <summary>
        /// スクリーンショット一覧を表示する
        /// </summary>
        public bool IsShowScreenshotList(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.ShowScreenshotList, e);
        }

        /// <summary>
        /// ショートカットキー一覧を表示する
        /// </summary>
        public bool IsShowOrHideShortcutList(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.ShowOrHideShortcutList, e);
        }



        /// <summary>
        /// WPFキーボードイベントを使わずに実装する場合使用する
        /// </summary>
        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        public bool IsContextMenu()
        {
            // Uses the mouse overload, which returns true when the action has no configured
            // combination, the opposite of the key overload.
            return IsMode(InputActionTypes.ContextMenu);
        }
        /// <summary>
        /// 選択
        /// </summary>
        public bool IsSelect()
        {
            return IsMode(InputActionTypes.VirtualSelect);
        }

        /// <summary>
        /// 寸法表示
        /// </summary>
        public bool IsDimensionsMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.DimensionsMode, e);
        }

        /// <summary>
        /// コリジョン表示
        /// </summary>
        public bool IsCollectionMode(KeyPressedEventArgs e)
        {
            return IsMode(InputActionTypes.Collection, e);
        }

        private bool IsMode(InputActionTypes actionType, KeyPressedEventArgs e)
        {
            bool retFlag = false;
            // A null combination returns false at once, so an action with no binding never matches
            // a key press.
            InputCombination input = KeyShortcutUtils.GetInputCombinationByInputActionTypes(actionType);
            if (input == null)
            {
                return retFlag;
            }
            try
            {
                if (input != null)
                {
                    // The key test is delegated entirely to KeyShortcutUtils, which compares the
                    // configured combination with the keys in e.
                    retFlag = KeyShortcutUtils.IsInputMatchedByKeys(input, e);
                }
                else
                {
                    throw new InvalidOperationException("WindowsFocusService.cs inputCombination is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            return retFlag;
        }

        private bool IsMode(InputActionTypes actionType)
        {
            // Starts at true and stays true when the lookup returns null: the exception is caught
            // and logged, and the initial value is returned.
            bool retFlag = true;
            InputCombination input = KeyShortcutUtils.GetInputCombinationByInputActionTypes(actionType);
            try
            {
                if (input != null)
                {
                    retFlag = KeyShortcutUtils.IsInputMatchedByVirtualMouse(input);
                }
                else
                {
                    throw new InvalidOperationException("WindowsFocusService.cs inputCombination is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            return retFlag;
        }

        /// <summary>
        /// A null ke skips the key test, leaving keysMatch true, so only the virtual-mouse state
        /// decides. With no configured combination, the failure is logged and true is returned.
        /// </summary>
        private bool IsMode(InputActionTypes actionType, KeyPressedEventArgs ke, MouseButtonEventArgs me)
        {
            bool keysMatch = true;
            bool mouseMatches = true;
            InputCombination input = KeyShortcutUtils.GetInputCombinationByInputActionTypes(actionType);
            try
            {
                if (input != null)
                {
                    if (ke != null)
                    {
                        keysMatch = KeyShortcutUtils.IsInputMatchedByKeys(input, ke);
                    }
                    mouseMatches = KeyShortcutUtils.IsInputMatchedByVirtualMouse(input);
                }
                else
                {
                    throw new InvalidOperationException("WindowsFocusService.cs inputCombination is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            return keysMatch && mouseMatches;
        }

        public void SendToolsTypeChange(string selectType)
        {
            // Carries the tool name, such as "IsMove", on SetToolsTypeChange; the receivers map
            // the name to a tool.
            WeakReferenceMessenger.Default.Send<string, string>(selectType, MessageToken.SetToolsTypeChange);
        }

        #endregion

        #region 办公室添加

        /// <summary>
        /// Focus leaves Unity only when the cursor is off Unity and every button is up. A drag that
        /// starts on Unity and leaves it keeps Unity focused until the buttons are released.
        /// </summary>
        private void MainWindow_MousePress()
        {
            leftMouseDown = ((GetAsyncKeyState(VK_LBUTTON) & VK_MOUSEPRESS) != 0);
            rightMouseDown = ((GetAsyncKeyState(VK_RBUTTON) & VK_MOUSEPRESS) != 0);
            middleMouseDown = ((GetAsyncKeyState(VK_MBUTTON) & VK_MOUSEPRESS) != 0);

            if (!isOnUnity && !leftMouseDown && !rightMouseDown && !middleMouseDown)
            {
                SetFocusUnity(false);
            }
        }

        private void MainUI_Activated(object sender, EventArgs e)
        {
            // Resetting the stored position makes the next frame re-run the hit test, so focus
            // follows the cursor after activation even if it has not moved.
            oldScreenMousePosition = new System.Drawing.Point(0, 0);

            // Clears the flag without calling DeactivateUnityWindow, so the next hover over Unity
            // goes through the activation branch of SetFocusUnity again.
            if (focusUnity)
                focusUnity = false;
        }
        private void MainUI_Deactivated(object sender, EventArgs e)
        {
            SetFocusUnity(false);
        }

        /// <summary>
        /// Does nothing when GetCursorPos fails or the cursor has not moved. For example, at
        /// (500,300) on two frames, the second frame skips the hit test and leaves focus as it is.
        /// </summary>
        private void MainWindow_MouseMove()
        {
            if (GetCursorPos(out System.Drawing.Point point))
            {
                System.Drawing.Point screenMousePosition = point;

                if (oldScreenMousePosition.X == screenMousePosition.X && oldScreenMousePosition.Y == screenMousePosition.Y)
                {
                    return;
                }

                oldScreenMousePosition = screenMousePosition;

                // Unity gets focus only when the cursor is over the root frame and not over an
                // excepted window. A dialog owned by the main window and drawn over the frame
                // therefore keeps Unity unfocused.
                if (IsOnUnityUI(screenMousePosition) && !IsOnExceptUI(screenMousePosition))
                {
                    isOnUnity = true;
                    SetFocusUnity(true);
                }
                else
                {
                    isOnUnity = false;

                    // A held button keeps the current focus, so a drag that leaves the Unity area
                    // does not lose Unity focus partway through.
                    if (!leftMouseDown && !rightMouseDown && !middleMouseDown)
                    {
                        SetFocusUnity(false);
                    }
                }
            }
        }

        IInputElement inputElement;

        /// <summary>
        /// Acts only on transitions; repeated calls with the same value just reassign the flag.
        /// Becoming true activates the native Unity window. Becoming false deactivates it and then
        /// gives WPF focus to inputElement, or to the main window when inputElement is null.
        /// </summary>
        private void SetFocusUnity(bool value)
        {
            if (value && !focusUnity)
            {
                _ = Keyboard.FocusedElement;
                UnityDLL.ActivateUnityWindow();
            }

            if (!value && focusUnity)
            {
                UnityDLL.DeactivateUnityWindow();

                if (inputElement != null)
                    inputElement.Focus();
                else if (mainUI != null)
                    mainUI.Focus();

            }

            focusUnity = value;
        }

        /// <summary>
        /// Returns false until the root frame is loaded, because mapping screen points into an
        /// element needs it to be attached to a window.
        /// </summary>
        private bool IsOnUnityUI(System.Drawing.Point mousePosition)
        {
            if (MainUI == null)
            {
                return false;
            }

            if (!MainUI.RootFrame.IsLoaded)
            {
                return false;
            }

            return IsMouseOverUI(mousePosition, MainUI.RootFrame);
        }

        /// <summary>
        /// Windows that are not loaded are skipped. A window owned by the main window counts only
        /// when the cursor is over it; any other window counts whenever it is active, whatever the
        /// cursor position. The scan stops at the first window that counts.
        /// </summary>
        private bool IsOnExceptUI(System.Drawing.Point mousePosition)
        {
            bool isOn = false;

            if (exceptWindowList != null)
            {
                for (int i = 0; i < exceptWindowList.Count; ++i)
                {
                    Window window = exceptWindowList[i];
                    if (window.IsLoaded)
                    {
                        //オーナーウィンドウが同じモーダルウィンドウはしかチェックしない
                        if (window.Owner == mainUI)
                        {
                            isOn = IsMouseOverUI(mousePosition, window);
                        }
                        else
                        {
                            if (window.IsActive)
                            {
                                isOn = true;
                            }
                            else
                            {
                                isOn = false;
                            }
                        }

                        if (isOn)
                            break;
                    }
                }
            }

            return isOn;
        }

        /// <summary>
        /// An element that is not Visible never matches. Callers check IsLoaded first, because
        /// PointFromScreen throws for an element not connected to a window.
        /// </summary>
        private bool IsMouseOverUI(System.Drawing.Point mousePosition, UIElement ui)
        {
            if (ui.Visibility != Visibility.Visible)
            {
                return false;
            }

            // Converts screen pixels into the element's own coordinates, so the bounds test below
            // can work in local units.
            Point position = ui.PointFromScreen(new Point(mousePosition.X, mousePosition.Y));

            if (!Double.IsNaN(position.X) && !Double.IsNaN(position.Y))
            {
                // The rectangle starts at the element's origin and keeps the full RenderSize, so
                // the hit area matches the element's own bounds.
                Rect bounds = ui.TransformToVisual(ui).TransformBounds(new Rect(0, 0, ui.RenderSize.Width, ui.RenderSize.Height));
                // Mapping the element to itself leaves the rectangle unchanged, so the test is
                // 0..Width by 0..Height. For an element 800 wide and 600 high, a point mapped to
                // (810,20) lies outside and the method returns false.
                if (bounds.Contains(position))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the list on first use and ignores windows that are already in it, so adding the
        /// same window twice has no effect.
        /// </summary>
        public void AddWindowToExceptList(Window window)
        {
            if (exceptWindowList == null)
            {
                exceptWindowList = new List<Window>();
            }

            if (!exceptWindowList.Contains(window))
            {
                exceptWindowList.Add(window);
            }
        }

        /// <summary>
        /// Does nothing when the list was never created or does not contain the window.
        /// </summary>
        public void RemoveWindowFromExceptList(Window window)
        {
            if (exceptWindowList != null && exceptWindowList.Contains(window))
            {
                exceptWindowList.Remove(window);
            }
        }

        /// <summary>
        /// Turns on both the key-press path and the per-frame path; the hook keeps its own copy of
        /// the flag, so both must be set together.
        /// </summary>
        public void StartMouseCheck()
        {
            isStart = true;
            if (_keyboardHook != null)
                _keyboardHook.isStart = true;
        }

        public void StopMouseCheck()
        {
            isStart = false;
            if (_keyboardHook != null)
                _keyboardHook.isStart = false;
        }

        /// <summary>
        /// Acts only on change. Opening a menu takes focus from Unity. Closing one resets the
        /// stored cursor position and runs MainWindow_MouseMove at once, so focus returns to Unity
        /// right away if the cursor is still over it.
        /// </summary>
        public void SetIsMenu(bool _isMenu)
        {
            if (isMenu == _isMenu)
                return;

            isMenu = _isMenu;

            if (isMenu == true)
            {
                SetFocusUnity(false);
            }
            else
            {
                oldScreenMousePosition = new System.Drawing.Point(0, 0);
                MainWindow_MouseMove();
            }

            // Keyboard shortcuts follow the menu state and overwrite any earlier SetKeyboard
            // choice: closing a menu re-enables the keyboard even after SetKeyboard(false).
            isKeyboard = !_isMenu;

            if (_keyboardHook != null)
            {
                _keyboardHook.isEnable = !_isMenu;
            }
        }

        #region[ メニュー表示中は[注意] Movement controlling process will be cancelled.のメッセージを表示 ]
        /// <summary>
        /// Toggles keyboard shortcuts separately from the menu state and keeps the hook's isEnable
        /// in step; the next SetIsMenu change will overwrite it.
        /// </summary>
        public void SetKeyboard(bool enable)
        {
            if (isKeyboard == enable)
            {
                return;
            }

            isKeyboard = enable;

            if (_keyboardHook != null)
            {
                _keyboardHook.isEnable = enable;
            }
        }
        #endregion

        #endregion

    }
}
