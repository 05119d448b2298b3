/*
 * Main window of the app. It hosts the page navigation, starts and stops an embedded 3D simulation
 * view, and opens the side-bar context menus. The constructor connects the view model's navigation
 * events and two messenger tokens that lock and unlock navigation while an auto-adjust runs. Once
 * the window handle exists, the license and hide-3D callbacks start the 3D side on first use
 * (InitializeLoadUnityToApp, then LoadUnityDLL), and InitUnityView later passes it the native
 * library pointer and the current settings. unityHwnd is the shared state that tells every path
 * whether the 3D side was started. OnClosing uses it to decide whether to stop renderers, ask the
 * 3D side to quit and await renderTask before the window goes away.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using IIAService;
using log4net;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Services;
using LorviZa.ShareMemoryLib;
using LorviZa.SingletonModel;
using LorviZa.UnityLib;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Wpf.Ui;
using Wpf.Ui.Controls;
using Wpf.Ui.Controls.Interfaces;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Views
{
    public partial class IIAMainWindow : UiWindow, INavigationWindow
    {
        /// <summary>
        /// Given in the constructor; InitializeLoadUnityToApp gives it this window and calls Init,
        /// and OnClosed calls Release.
        /// </summary>
        private IWindowsFocusService _windowsFocusService;

        /// <summary>
        /// Stays null until LoadUnityDLL starts it; it builds UnityDLL on a worker thread, and
        /// OnClosing awaits it as the last teardown step.
        /// </summary>
        private Task? renderTask;

        /// <summary>
        /// Set true as soon as OnClosing starts, and set back to false only when the exit dialog is
        /// cancelled.
        /// </summary>
        private bool _isClosed = false;

        public bool IsClosed => _isClosed;

        /// <summary>
        /// Zero until InitializeLoadUnityToApp stores this window's handle. Both startup callbacks
        /// test it, so the first callback starts the 3D side and later ones only refresh it.
        /// </summary>
        IntPtr unityHwnd = IntPtr.Zero;

        /// <summary>
        /// Gray is used on the two root menu icons while an auto-adjust runs; white restores them
        /// when it ends.
        /// </summary>
        private SolidColorBrush iconDisEnabledColor = new SolidColorBrush(Colors.Gray);
        private SolidColorBrush iconEnabledColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// DataContext is set before InitializeComponent so that the XAML bindings resolve against
        /// the view model. SetPageService comes after it because RootNavigation only exists once
        /// the XAML is loaded.
        /// </summary>
        public IIAMainWindow(IIAMainWindowViewModel viewModel, INavigationService navigationService, IPageService pageService, ITaskBarService taskBarService, IWindowsFocusService windowsFocusService)
        {
            DataContext = viewModel;
            _windowsFocusService = windowsFocusService;

            InitializeComponent();

            SetPageService(pageService);

            // The keyed menus sit in Resources, outside the window's tree, so they are given the
            // view model here for their items' command bindings.
            foreach (var menu in Resources.Values.OfType<ContextMenu>())
            {
                menu.DataContext = viewModel;
            }



            // Lets the navigation service drive the same RootNavigation that this window wraps.
            navigationService.SetNavigationControl(RootNavigation);
            // Deferred to SourceInitialized because the window handle taken in
            // InitializeLoadUnityToApp exists only from then on.
            this.SourceInitialized += IIAMainWindow_SourceInitialized;

            // The view model asks for page changes and item visibility by index into
            // RootNavigation.Items.
            viewModel.NavigationNewPage += this.ViewModel_NavigateNewPage;
            viewModel.NavigationCollapsedPage += this.ViewModel_NavigationCollapsedPage;

            // On AutoAdjustStart, the navigation and root menu are disabled and both icons are
            // greyed. The message string is ignored. WeakReferenceMessenger keeps only a weak
            // reference to this window.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustStart,
                delegate (object o, string m)
                {
                    RootNavigation.IsEnabled = false;
                    RootMenu.IsEnabled = false;
                    RootMenuIcon1.Foreground = iconDisEnabledColor;
                    RootMenuIcon2.Foreground = iconDisEnabledColor;
                });


            // AutoAdjustEnd undoes exactly what AutoAdjustStart set.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustEnd,
                delegate (object o, string m)
                {
                    RootNavigation.IsEnabled = true;
                    RootMenu.IsEnabled = true;
                    RootMenuIcon1.Foreground = iconEnabledColor;
                    RootMenuIcon2.Foreground = iconEnabledColor;
                });

        }

        /// <summary>
        /// The index is a position in RootNavigation.Items, so an index out of range throws. The
        /// cast requires that item to be a NavigationItem.
        /// </summary>
        private void ViewModel_NavigationCollapsedPage(object? sender, IIAMainWindowViewModel.EventHandlerEventArgs e)
        {
            ((NavigationItem)RootNavigation.Items[e.NavigationIndex]).Visibility = e.VisibilityType;

        }
        private void ViewModel_NavigateNewPage(object? sender, int e)
        {
            RootNavigation.Navigate(e);
        }

        /// <summary>
        /// The maximize is queued from a pool thread through Dispatcher.Invoke. That call blocks
        /// until the UI thread is free, so the window maximizes after this handler has finished.
        /// </summary>
        private void IIAMainWindow_SourceInitialized(object? sender, EventArgs e)
        {
            Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    this.WindowState = WindowState.Maximized;
                });
            });
            System.Windows.Application.Current.MainWindow = this;

            // This callback acts only when the 3D view is to be shown (isHide false). On the first
            // time it starts the 3D side; after that it reapplies brightness and loads any pending
            // project.
            LengthUtils.SetIsHide3DCallback((isHide) =>
            {
                if (!isHide)
                {
                    if (unityHwnd == IntPtr.Zero)
                    {
                        InitializeLoadUnityToApp();
                    }
                    else
                    {
                        LengthUtils.SetSimProBrightness(GlobalSettingModeService.Instance.lengthSettingPageViewModel.SimProBrightness);

                        // A pending project path is loaded into the simulation after the current
                        // one is cleared. The path is then emptied so the load happens once, and
                        // item visibility is refreshed whether or not a path was pending.
                        if (LicenseUtility.IsRedirectPage)
                        {
                            if (LicenseUtility.Waiting3DSimProjectPath != "")
                            {
                                Utilities.Utilities.ClearSimProject();

                                // ReadJson_3D fills version by reference; the value is not used
                                // here.
                                int version = 0;
                                Utilities.Utilities.ReadJson_3D(LicenseUtility.Waiting3DSimProjectPath, ref version);

                                LicenseUtility.Waiting3DSimProjectPath = "";
                            }
                            WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NavigationItemVisibility);
                        }
                    }
                }


            });

            // Runs once per license name reported. An open SIMPRONAME license starts or refreshes
            // the 3D side unless the settings hide it. An open CAPPRONAME license triggers the
            // color-plugin save. A license reported as not open does nothing here.
            LicenseUtility.CheckLicense((isOpen, licName) =>
            {
                if (licName == LicenseUtility.SIMPRONAME)
                {
                    if (isOpen)
                    {
                        if (!GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.IsHide3DSim)
                        {
                            if (unityHwnd == IntPtr.Zero)
                            {
                                InitializeLoadUnityToApp();
                            }
                            else
                            {
                                LengthUtils.SetSimProBrightness(GlobalSettingModeService.Instance.lengthSettingPageViewModel.SimProBrightness);

                                if (LicenseUtility.IsRedirectPage)
                                {
                                    if (LicenseUtility.Waiting3DSimProjectPath != "")
                                    {
                                        Utilities.Utilities.ClearSimProject();

                                        int version = 0;
                                        Utilities.Utilities.ReadJson_3D(LicenseUtility.Waiting3DSimProjectPath, ref version);

                                        LicenseUtility.Waiting3DSimProjectPath = "";
                                    }
                                    WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NavigationItemVisibility);
                                }
                            }
                        }

                        // The hide setting is pushed even when the 3D side was not started because
                        // the setting hides it.
                        LengthUtils.SetIsHide3DSimBySettting(GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.IsHide3DSim);
                    }
                }
                else if (licName == LicenseUtility.CAPPRONAME)
                {
                    if (isOpen)
                    {
                        Utilities.Utilities.EncryptSaveFileForColorPlugin();
                    }
                }
            });
        }

        /// <summary>
        /// The handle is stored first because it is both the started flag and the parent handed to
        /// UnityDLL. The sim3d navigation item becomes visible only once this has run.
        /// </summary>
        private void InitializeLoadUnityToApp()
        {
            IIAImageProviderNative.IsDebugUnity = false;
            unityHwnd = new WindowInteropHelper(this).Handle;

            LoadUnityDLL();

            _windowsFocusService.MainUI = this;
            _windowsFocusService.Init();

            sim3d.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The order of steps matters. The message manager is initialised before UnityInitializeMsg
        /// is created. The native library pointer is stored in a static field for InitUnityView to
        /// pass on later. Shared memory is initialised before the proxy object is added to it.
        /// </summary>
        private void LoadUnityDLL()
        {
            CommunicationMsgManager.Default.Initialize();

            var model_BNative = new IIAUnityCommunicationNative();
            IIAUnityCommunicationNative.LibraryIntPtr = model_BNative.InitLibrary();

            ShareMemoryManager.Instance.Init();

            var hand = new UnityInitializeMsg(this);

            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(hand);

            this.renderTask = Task.Factory.StartNew(() =>
            {
                // The UnityDLL constructor runs on a worker thread, so the UI thread is not held
                // while the 3D side starts. Its instance is published through a static field.
                UnityDLL.UnityDLLInstace = new UnityDLL(unityHwnd);
            });
        }

        /// <summary>
        /// Re-applies this window's handle and hides the 3D side's own window. It then passes the
        /// library pointer, and only when that succeeds does it send brightness, any pending
        /// project and the length unit.
        /// </summary>
        public void InitUnityView()
        {
            UnityDLL.UpdateUnityHwnd(unityHwnd);
            UnityDLL.HideUnityWindow();

            var Msg = CommunicationMsgManager.Default.GetMessage<UnityCommunicationMsg>();
            var msgTool = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();


            Msg.SetLibraryIntPtr(IIAUnityCommunicationNative.LibraryIntPtr, (result) =>
            {
                if (result)
                {
                    // Same refresh as in the startup callbacks, run here once the library pointer
                    // has been accepted.
                    LengthUtils.SetSimProBrightness(GlobalSettingModeService.Instance.lengthSettingPageViewModel.SimProBrightness);

                    if (LicenseUtility.IsRedirectPage)
                    {
                        if (LicenseUtility.Waiting3DSimProjectPath != "")
                        {
                            int version = 0;
                            Utilities.Utilities.ReadJson_3D(LicenseUtility.Waiting3DSimProjectPath, ref version);

                            LicenseUtility.Waiting3DSimProjectPath = "";
                        }
                        WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NavigationItemVisibility);
                    }

                    // The shortcut groups are sent only after the length unit has been accepted (b
                    // true).
                    msgTool.SetSimLengthUnitTypeWpf(LengthUtils.GetLengthValue(), 
                        (b) =>
                        {
                            if(b)
                            {
                                // Two groups are sent: first the mouse group picked by
                                // SelectedMouseModeIndex, then the key shortcut group, along with
                                // the selected orbit index.
                                var gr1 = LorviZa.Utilities.KeyShortcutUtils.GetSelectedMouseShortcutGroup(GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedMouseModeIndex);
                                var gr2 = LorviZa.Utilities.KeyShortcutUtils.GetSelectedKeyShortcutGroup();
                                var kgs = new KeyShortcutsGroup[] { gr1, gr2 };
                                var tool = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
                                if (tool != null)
                                {
                                    tool.SetSimKeyShortcutsGroupWpf(kgs, GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedOrbitIndex, null);
                                }
                            }
                        });
                }
            });
        }

        /// <summary>
        /// Base runs first, then the exit flags are set. Any Cancel has to be set before the first
        /// await, because this method is async void and WPF goes on closing once that await yields.
        /// Only the dialog branch ever cancels, and it does so before any await.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            Utilities.Utilities.IsExit = true;

            _isClosed = true;
            
            if (App.IsShowAppClosingMsgBox)
            {
                // The store-confirm request is sent before the project is checked for changes. The
                // teardown below runs only when CheckProjectHasChange returns false.
                WeakReferenceMessenger.Default.Send<string, string>("APP", ViewModels.Messager.MessageToken.ProjectorModuleStoreConfirm);
                if (!Utilities.Utilities.CheckProjectHasChange())
                {
                    // An unchanged project that was never saved is removed using its name and save
                    // folder.
                    if (ProjectManager.GetInstance().IsNewProject)
                    {
                        Utilities.Utilities.RemoveProject(ProjectManager.GetInstance().ProjectName, ProjectManager.GetInstance().SaveFolder);
                    }


                    ((IIAMainWindowViewModel)this.DataContext).AppClosing();

                    LicenseUtility.AppExit();
                    
                    // The 3D teardown runs only if the 3D side was started. It stops image
                    // loading, stops every projector and LED display renderer, asks the 3D side to
                    // quit, and then awaits renderTask, with fixed 100 ms pauses between the
                    // steps.
                    if (unityHwnd != IntPtr.Zero)
                    {
                        CommonGlobal.Sim_ImageReader.StopLoading();
                        Thread.Sleep(100);
                        // The object ids are copied into an array before the loop, and each one is
                        // looked up again to find its type.
                        var objIds = MasterDataManager.Default.AllObjectList(true).Select(item => item.ObjId).ToArray();

                        foreach (string id in objIds)
                        {
                            var obj = MasterDataManager.Default.GetObject(id);
                            if (obj is ProjectorObject)
                            {
                                (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController)?.StopRendering();
                            }
                            else if (obj is LedDisplayObject)
                            {
                                (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedDisplayController, id) as LedDisplayController)?.StopRendering();
                            }
                        }
                        
                        Thread.Sleep(100);
                        // The quit result is not used; the callback is empty.
                        CommunicationMsgManager.Default.GetMessage<ToolsMsg>().QuitApplicationWpf(result =>
                        {   });
                        Thread.Sleep(100);
                        try
                        {
                            // A null renderTask is logged and the method returns, so nothing is
                            // awaited.
                            if (renderTask == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("renderTask is null"));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                            return;
                        }
                        await renderTask!;
                    }
                }
                else
                {
                    // Used when no closing message box is configured. Only an explicit false
                    // result cancels the close, so a null DialogResult counts as confirmation.
                    var dlg = new ExitApplicationPage();
                    dlg.Owner = this;
                    dlg.ShowDialog();
                    if (dlg.DialogResult == false)
                    {
                        _isClosed = false;
                        e.Cancel = true;
                    }
                    else
                    {
                        ((IIAMainWindowViewModel)this.DataContext).AppClosing();

                        LicenseUtility.AppExit();
                        
                        // Same teardown as in the first branch, run after the exit dialog is
                        // confirmed.
                        if (unityHwnd != IntPtr.Zero)
                        {
                            CommonGlobal.Sim_ImageReader.StopLoading();
                            Thread.Sleep(100);
                            var objIds = MasterDataManager.Default.AllObjectList(true).Select(item => item.ObjId).ToArray();

                            foreach (string id in objIds)
                            {
                                var obj = MasterDataManager.Default.GetObject(id);
                                if(obj is ProjectorObject)
                                {
                                    (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController)?.StopRendering();
                                }
                                else if(obj is LedDisplayObject)
                                {
                                    (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedDisplayController, id) as LedDisplayController)?.StopRendering();
                                }
                            }

                            Thread.Sleep(100);
                            CommunicationMsgManager.Default.GetMessage<ToolsMsg>().QuitApplicationWpf(result =>
                            {   });
                            Thread.Sleep(100);
                            try
                            {
                                if (renderTask == null)
                                {
                                    DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("renderTask is null"));
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                                return;
                            }
                            await renderTask!;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closing this window always ends the application: Shutdown is called here once the
        /// disconnect message is sent and the focus service is released.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Utilities.Utilities.IsExit = true;

            WeakReferenceMessenger.Default.Send("", MessageToken.GroupFmpDisconnectDrServer);

            _windowsFocusService.Release();

            Application.Current.Shutdown();
        }

        /// <summary>
        /// These INavigationWindow members hand RootFrame and RootNavigation to the navigation
        /// service, or forward to Show and Close.
        /// </summary>
        public Frame GetFrame()
        {
            return RootFrame;
        }

        public INavigation GetNavigation()
        {
            return RootNavigation;
        }

        public bool Navigate(Type pageType)
        {
            return RootNavigation.Navigate(pageType);
        }

        public void SetPageService(IPageService pageService)
        {
            RootNavigation.PageService = pageService;
        }

        public void ShowWindow()
        {
            Show();
        }

        public void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Each side-bar icon uses this pattern: it looks up a keyed context menu and opens it to
        /// the right of the clicked element, 15 px away. Nothing happens before the window is
        /// initialised.
        /// </summary>
        private void setting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("applicationSettingCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.HorizontalOffset = 15;
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, using the helpCM menu.
        /// </summary>
        private void help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("helpCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.HorizontalOffset = 15;
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, using the fileCM menu.
        /// </summary>
        private void file_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("fileCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.HorizontalOffset = 15;
                    cm.IsOpen = true;
                }
            }
        }

        private void undo_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void redo_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Same pattern, using the dataLinkageCM menu.
        /// </summary>
        private void dataLinkage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("dataLinkageCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.HorizontalOffset = 15;
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Unlike the other menus, this one opens with no horizontal offset. It tells the focus
        /// service that a menu is open, and it sets the undo and redo items from the current
        /// counts, so a count of 0 disables the matching item.
        /// </summary>
        private void normalCM_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("normalCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.IsOpen = true;
                    var ws = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                    ws?.SetIsMenu(true);
                    cm.Closed += Menu_Closed;
                    ((IIAMainWindowViewModel)DataContext).UndoMenuEnable = Utilities.UndoUtils.UndoCount() > 0;
                    ((IIAMainWindowViewModel)DataContext).RedoMenuEnable = Utilities.UndoUtils.RedoCount() > 0;
                }
            }
        }

        /// <summary>
        /// The focus service is told the menu has closed only when CommonGlobal.IsMenuWith3D is
        /// set.
        /// </summary>
        private void Menu_Closed(object sender, RoutedEventArgs e)
        {
            //	: Func: メニューを閉じたときに呼ばれる処理
            if (CommonGlobal.IsMenuWith3D)
            {
                var ws = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                ws?.SetIsMenu(false);
            }
        }

        /// <summary>
        /// Same pattern, using the toolCM menu.
        /// </summary>
        private void tool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("toolCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.HorizontalOffset = 15;
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, using the appendCM menu.
        /// </summary>
        private void append_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("appendCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.PlacementTarget = sender as FrameworkElement;
                    cm.Placement = PlacementMode.Right;
                    cm.HorizontalOffset = 15;
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Opens the viewer's menu at an absolute screen point, using a zero-size rectangle at that
        /// point and no placement target. StaysOpen keeps it open after the mouse is released.
        /// </summary>
        public void ShowUnityMenuItem(Point screenLocation)
        {
            if (this.IsInitialized)
            {
                ContextMenu cm = (FindResource("unityCM") as ContextMenu)!;
                if (cm != null)
                {
                    cm.Placement = PlacementMode.Absolute;
                    cm.PlacementRectangle = new Rect(screenLocation, new Size(0, 0));
                    cm.PlacementTarget = null;
                    cm.StaysOpen = true;
                    cm.ContextMenuClosing += (s, e) =>
                    {
                        e.Handled = true;
                    };
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// An item of unityCM: sends its token (Tag) with the objects of the viewer's right click,
        /// as the menu window's items do.
        /// </summary>
        private void UnityMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must be a string because it is used as the message token; any other Tag
            // makes the cast throw. If the view model service is missing, null is sent as the
            // payload.
            WeakReferenceMessenger.Default.Send<object, string>(App.GetService<MenuWindowViewModel>()?.ObjectID, (string)((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// Delete, collect and uncollect take the objects as { true, ids }, as the menu window sends them.
        /// </summary>
        private void UnityMenuListItem_Click(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new System.Collections.Generic.List<object> { true, App.GetService<MenuWindowViewModel>()?.ObjectID }, (string)((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// Saving, and Save As below, are done by Utilities, which is passed this window.
        /// </summary>
        private void save_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Utilities.Utilities.SaveVSSFile(this);
        }

        private void saveAs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Utilities.Utilities.SaveAsVSSFile(this);
        }

        /// <summary>
        /// Goes through Close, so the confirm and teardown steps in OnClosing still run.
        /// </summary>
        private void ExitApplication_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void UiWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Maps a navigation item name to the position used by SelectNavigatePage; for example
        /// "playlist" gives 3. Any unknown name gives -1.
        /// </summary>
        private int GetIndex(string name)
        {
            int index = -1;

            switch (name)
            {
                case "home":
                    index = 0;
                    break;
                case "sim3d":
                    index = 1;
                    break;
                case "onsite":
                    index = 2;
                    break;
                case "playlist":
                    index = 3;
                    break;
                case "schedule":
                    index = 4;
                    break;
                default:
                    break;
            }

            return index;
        }

        /// <summary>
        /// The item being left is OriginalSource and the target page is CurrentPage; if either is
        /// null, the error is logged and nothing else happens. For onsite and sim3d, the right
        /// panel is pointed at the device selected in the left panel. Leaving the playlist while
        /// play-sync is on turns the sync off. Finally the floating windows are hidden.
        /// </summary>
        private void RootNavigation_PrevNavigateItemClick(INavigation sender, Wpf.Ui.Common.RoutedNavigationEventArgs e)
        {
            NavigationItem selecteddItem = e.OriginalSource as NavigationItem;
            NavigationItem nextPageItem = e.CurrentPage as NavigationItem;

            try
            {
                if (selecteddItem == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("renderTask is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            try
            {
                if (nextPageItem == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("renderTask is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            string prevPage = selecteddItem!.Name;
            string nextPage = nextPageItem!.Name;

            // For onsite, only a selected projector or LED display is opened in the right panel.
            if (nextPage == "onsite")
            {
                LeftFloatingWindow controller = App.GetService<LeftFloatingWindow>()!;
                if (controller != null)
                {
                    GeometryLeftPanel? panel = controller.WorkAreaLeft.Content as GeometryLeftPanel;
                    if (panel != null && panel.DeviceTree.SelectedItem != null)
                    {
                        var node = (ViewModels.GeometryLeftViewModel.TreeNodeViewModel)panel.DeviceTree.SelectedItem;
                        var dtype = node.DeviceType;
                        if ((dtype == ObjectTypes.Projector || dtype == ObjectTypes.LedDisplay)) {
                            Utilities.PageUtilities.RightPanelNavigatePage(dtype.ToString(), node.ObjectID!);
                        }
                    }
                }
            }

            // Any selected device is opened. A camera or LED display also shows the centre
            // floating window ("0"). The early return skips the "-1" hide messages at the end.
            if (nextPage == "sim3d")
            {
                LeftFloatingWindow controller = App.GetService<LeftFloatingWindow>()!;
                if (controller != null)
                {
                    DeviceList3DSimulatorPage? panel = controller.WorkAreaLeft.Content as DeviceList3DSimulatorPage;
                    if (panel != null && panel.DeviceTree.SelectedItem != null)
                    {
                        var node = (ViewModels.DeviceList3DSimulatorPageViewModel.TreeNodeViewModel)panel.DeviceTree.SelectedItem;
                        var dtype = node.DeviceType;
                        if (dtype == ObjectTypes.Camera || dtype == ObjectTypes.LedDisplay)
                        {
                            Utilities.PageUtilities.RightPanelNavigatePage(dtype.ToString(), node.ObjectID!);
                            WeakReferenceMessenger.Default.Send<String, String>("0", MessageToken.FloatingCenterWinShow);
                        }
                        else
                        {
                            Utilities.PageUtilities.RightPanelNavigatePage(dtype.ToString(), node.ObjectID!);
                        }
                    }
                }

                return;
            }

            // Applies only when PlaylistPageIndex is 1 and at least one group has IsPlayOnFmp set.
            // Sync is switched off first, then the target page is selected again through the view
            // model.
            if (prevPage == "playlist" && nextPage != "playlist")
            {
                if (Utilities.Utilities.PlaylistPageIndex == 1)
                {
                    bool hasPlayOnFmpOn = false;
                    CmsDataManager.Default.GroupList.ForEach(group =>
                    {
                        if (group.IsPlayOnFmp == true)
                        {
                            hasPlayOnFmpOn = true;
                        }
                    });
                    if (hasPlayOnFmpOn)
                    {
                        WeakReferenceMessenger.Default.Send<String, String>("", MessageToken.SwitchPageOffPlaySync);
                        ((IIAMainWindowViewModel)DataContext).SelectNavigatePage(GetIndex(nextPage));
                    }

                }
            }
             
            // "-1" is sent to hide both floating windows on every navigation except to sim3d.
            WeakReferenceMessenger.Default.Send<String, String>("-1", MessageToken.FloatingCenterWinShow);
            WeakReferenceMessenger.Default.Send<String, String>("-1", MessageToken.CameraLayoutFloatingWinShow);
        }

        /// <summary>
        /// Resizing is turned on once the window is maximized; this handler never turns it back
        /// off.
        /// </summary>
        private void UiWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                ResizeMode = System.Windows.ResizeMode.CanResize;
            }
        }

        /// <summary>
        /// Entering the 3D page clears the recent-project flag and the undo history, and tells the
        /// toolbar to reset its undo state.
        /// </summary>
        private void sim3d_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.IsOpenRecentProject = false;
            Utilities.UndoUtils.Clear();
            WeakReferenceMessenger.Default.Send<String, String>("", MessageToken.ToolBarUndoClearState);
        }

        /// <summary>
        /// Entering onsite clears only the undo history; the toolbar is not told.
        /// </summary>
        private void onsite_Click(object sender, RoutedEventArgs e)
        {
            Utilities.UndoUtils.Clear();
        }
    }
}
