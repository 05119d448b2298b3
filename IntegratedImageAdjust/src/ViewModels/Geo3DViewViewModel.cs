/*
 * Drives the 3D view page's viewport switcher, screenshot capture and image-export dialog. Five
 * mutually exclusive flags record the selected mode: free 3D, top, front, side or quad.
 * Get3DViewSwitchMode turns those flags into a VPViewType, toolbar icons and a title, and stores
 * the type in CommonGlobal.VPViewType. The switch command compares that shared value with the
 * flags to decide whether to send a viewport change, a double-click request or nothing. Menu-bar
 * messages are registered in OnNavigatedTo and feed the same methods, and the floating windows are
 * hidden on entering quad view and restored on leaving it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LorviZa.Common;
using LorviZa.Services;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using VPViewType = global::LorviZa.Model.ViewPortType;
using System.Drawing;
using LorviZa.IntegratedImageAdjust;
using Wpf.Ui.Common.Interfaces;
using System.Windows.Threading;
using Size = System.Windows.Size;
using LorviZa.UnityLib;

namespace LorviZa.ViewModels
{
    public partial class Geo3DViewViewModel : BasePageViewModel, INavigationAware
    {
        [ObservableProperty]
        private string _menuBarTitle = "";
        [ObservableProperty]
        private bool _isFreeView;
        [ObservableProperty]
        private bool _isTopView;
        [ObservableProperty]
        private bool _isFrontView;
        [ObservableProperty]
        private bool _isSideView;
        [ObservableProperty]
        private bool _isQuadView;
        /// <summary>
        /// Starts on the selected 3D icon because the constructor selects the free view.
        /// </summary>
        [ObservableProperty]
        private string _freeViewImagePath = "pack://application:,,,/Resources/icon_3d_view_select.png";
        [ObservableProperty]
        private string _topViewImagePath = "pack://application:,,,/Resources/icon_top_view.png";
        [ObservableProperty]
        private string _frontViewImagePath = "pack://application:,,,/Resources/icon_front_view.png";
        [ObservableProperty]
        private string _sideViewImagePath = "pack://application:,,,/Resources/icon_side_view.png";
        [ObservableProperty]
        private string _quadViewImagePath = "pack://application:,,,/Resources/icon_quad_view.png";

        private IWindowsFocusService _windowsFocusService;
        private ToolsMsg toolsMsg;
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Held true while the flags are rewritten in bulk, so the switch command ignores the
        /// passing states in which no flag is set.
        /// </summary>
        private bool isDPUpdating = false;
        private bool isRightFloatingWindowExpand = false;
        private bool isLeftFloatingWindowExpand = false;
        /// <summary>
        /// Records that quad view was the last mode shown, so the next non-quad switch knows to
        /// restore the floating windows.
        /// </summary>
        private bool isLastIsQuadView = false;
        /// <summary>
        /// Once set during quad view, this stops the saved floating-window states from being
        /// restored when quad view is left.
        /// </summary>
        private bool isQuadViewFloatingUpdate = false;
        /// <summary>
        /// Polled every 5 ms by the progress dialog's background task; clearing it closes that
        /// dialog.
        /// </summary>
        private bool isWaitingScreenshotProgress = false;

        public Geo3DViewViewModel(IWindowsFocusService windowsFocusService)
        {
            _windowsFocusService = windowsFocusService;
            toolsMsg = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            // Set after the messages are fetched; the icon defaults above already match this
            // choice.
            IsFreeView = true;
        }

        /// <summary>
        /// Cleared when a capture completes and set again only when the success dialog returns a
        /// non-null result.
        /// </summary>
        private bool canTakeScreenshot = true;

        private bool CanTakeScreenshot => canTakeScreenshot;

        private bool canShowExportImages = true;

        private bool CanShowExportImages => canShowExportImages;

        [RelayCommand]
        private void Sim3DViewSwitchChecked(object obj)
        {
            // Suppresses the command while Sim3DViewSwitchSelect or the MenuBarViewPortType3D
            // handler are still rewriting the flags.
            if (isDPUpdating) return;

            //二画面をクリック時
            if (IsTopView && CommonGlobal.VPViewType == VPViewType.TOP)
            {
                // The top flag is selected and the shared viewport is already top, so a
                // double-click request with an empty string and a no-op callback is sent instead
                // of a viewport change; the front and side checks below work the same way.
                updateObjectMsg?.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, "", (v) => { });
                return;
            }
            if (IsFrontView && CommonGlobal.VPViewType == VPViewType.FORWARD)
            {
                updateObjectMsg?.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, "", (v) => { });
                return;
            }
            if (IsSideView && CommonGlobal.VPViewType == VPViewType.LEFT)
            {
                updateObjectMsg?.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, "", (v) => { });
                return;
            }

            // Free view is already shown, so there is nothing to send.
            if (IsFreeView && CommonGlobal.VPViewType == VPViewType.View3D)
            {
                return;
            }

            //四画面以外のとき、以降の処理をする
            if (!(IsQuadView && CommonGlobal.VPViewType == VPViewType.ThreeViews))
            {
                //前回表示状況の記録
                if (IsQuadView)
                {
                    // Entering quad view: the current expansion of both floating windows is saved,
                    // then both windows are hidden.
                    isLastIsQuadView = true;
                    // Held true while the hide messages are sent, so
                    // LeftFloatingWindow_OnEventTriggered, which only sets the flag while it is
                    // false, is a no-op if it fires during these sends; it is cleared afterwards.
                    isQuadViewFloatingUpdate = true;

                    //開いている状態を記録
                    isRightFloatingWindowExpand = CommonGlobal.RightFloatingWindowExpand;
                    isLeftFloatingWindowExpand = CommonGlobal.LeftFloatingWindowExpand;

                    //ウィンドウ非表示
                    WeakReferenceMessenger.Default.Send("false", MessageToken.FloatingWinShowOrHide_Left);
                    WeakReferenceMessenger.Default.Send("false", MessageToken.FloatingWinShowOrHide_Right);

                    isQuadViewFloatingUpdate = false;
                }
                else
                {
                    //ウィンドウ表示
                    if (isLastIsQuadView && !isQuadViewFloatingUpdate)
                    {
                        // Restores the states saved on entering quad view, unless a
                        // floating-window event arrived during quad view. bool.ToString gives
                        // "True" or "False", and ToLower makes this match the "true" and "false"
                        // literals sent elsewhere.
                        WeakReferenceMessenger.Default.Send(isLeftFloatingWindowExpand.ToString().ToLower(), MessageToken.FloatingWinShowOrHide_Left);
                        WeakReferenceMessenger.Default.Send(isRightFloatingWindowExpand.ToString().ToLower(), MessageToken.FloatingWinShowOrHide_Right);
                    }
                    // Cleared on every non-quad switch, so the windows are restored at most once
                    // per quad session.
                    isLastIsQuadView = false;
                }

                //視点補正（3Dモード以外）
                if (IsTopView || IsFrontView || IsSideView)
                {
                    // The 2D views turn perspective editing off and close the 3D scene control;
                    // free and quad views turn it on and open it.
                    WeakReferenceMessenger.Default.Send("false", MessageToken.PerspectiveEditEnabled);
                    WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.Close3DSceneControl);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send("true", MessageToken.PerspectiveEditEnabled);
                    WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.Open3DSceneControl);
                }

                // Besides returning the mode, this call updates the icons, the title and
                // CommonGlobal.VPViewType before the request goes out.
                VPViewType viewMode = this.Get3DViewSwitchMode(IsFreeView, IsTopView, IsFrontView, IsSideView, IsQuadView);
                toolsMsg?.SetViewPortTypeWpf(viewMode, VPViewType.View3D, (v) => { });
            }
        }

        [RelayCommand(CanExecute = "CanTakeScreenshot")]
        private void TakeScreenshot()
        {
            // Checks the flag inside the body as well, so calls through Execute, such as the
            // MenuBarTakeScreenshot handler, are also refused while it is false.
            if (!canTakeScreenshot) return;
            
            var wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            wfs?.SetIsMenu(true);

            // Local time to the second, so two captures in the same second produce the same file
            // name.
            string date = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string fileName = "Screenshot_" + date + ".png";
            // The folder path and file name are joined without a separator, so the folder path
            // must already end with one.
            string imagePath = ProjectManager.GetInstance().GetScreenshotPath() + fileName;

            // Set before the request so that the wait loop below cannot finish before any callback
            // has arrived.
            isWaitingScreenshotProgress = true;
            // On success, a handler is registered for the saved path. A non-empty path goes to
            // TakeScreenshotCallBack, and an empty one just ends the wait. On failure, the wait
            // ends at once and an error dialog is shown.
            toolsMsg?.CreateScreenshotWpf(imagePath, (result) =>
            {
                if (result)
                {
                    WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CreateScreenshotCallBack, (o, m) =>
                    {
                        if (!string.IsNullOrEmpty(m))
                        {
                            TakeScreenshotCallBack(m);
                        }
                        else
                        {
                            isWaitingScreenshotProgress = false;
                        }

                        wfs?.SetIsMenu(false);
                    });
                }
                else
                {
                    isWaitingScreenshotProgress = false;
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
                    wfs?.SetIsMenu(false);
                }
            });

            // Shows a modal progress dialog whose background task spins until
            // isWaitingScreenshotProgress is cleared by one of the callbacks above.
            ProgressBarWindow.ShowDialog(() =>
            {
                var tasks = new List<Task>() { Task.Run(() =>
                {
                    while (isWaitingScreenshotProgress)
                    {
                        Thread.Sleep(5);
                    }
                })};

                Task.WaitAll(tasks.ToArray());
            });

            // Runs after the dialog closes. WeakReferenceMessenger throws if a recipient registers
            // the same message type and token twice, so this removal lets the next capture
            // register again.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.CreateScreenshotCallBack);
        }

        [RelayCommand(CanExecute = "CanShowExportImages")]
        private void ExportImages()
        {
            // Lowered for as long as the modal export window is open, with menu mode set on the
            // focus service around it.
            canShowExportImages = false;
            var wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            wfs?.SetIsMenu(true);
            PopWindowHelper.ShowDialogWindow(new ExportImageListRootWindow());
            wfs?.SetIsMenu(false);
            canShowExportImages = true;
        }

        /// <summary>
        /// Clears the wait flag so the progress dialog can close. The success dialog is deferred
        /// through a DispatcherTimer; its first tick stops the timer, so the dialog is shown once,
        /// after the current call stack has returned.
        /// </summary>
        private void TakeScreenshotCallBack(string imagePath)
        {
            canTakeScreenshot = false;
            isWaitingScreenshotProgress = false;
            DispatcherTimer dtimer = new DispatcherTimer();
            dtimer.Interval = TimeSpan.FromSeconds(0.01);
            dtimer.Tick += (sender, e) =>
            {
                dtimer.Stop();
                if (string.IsNullOrEmpty(imagePath))
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
                    return;
                }

                var result = ScreenshotSuccessMessage.ShowDialog(null, ScreenshotSuccessMessage.IconType.Success,
                    LanguageUtils.GetLanguageText("SM_SIM_Capture_Title"), LanguageUtils.GetLanguageText("SM_SIM_Capture_Content"));
                if (result != null)
                {
                    canTakeScreenshot = true;
                }
            };
            dtimer.Start();
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // Re-runs the mode mapping only for its side effects, mainly to refresh MenuBarTitle
            // in the new language; it also rewrites the icons and CommonGlobal.VPViewType.
            Get3DViewSwitchMode(IsFreeView, IsTopView, IsFrontView, IsSideView, IsQuadView);
        }

        private void UpdateMenuBarText(String viewPortType)
        {
        }

        /// <summary>
        /// Maps "View3D", "Top", "Fwd", "Left" and "FourViews" to one flag each. Any other string
        /// leaves all five flags false, and the command then sends the default View3D without
        /// marking any icon or setting the shared type.
        /// </summary>
        public void Sim3DViewSwitchSelect(String viewPortType)
        {
            isDPUpdating = true;
            IsFreeView = false;
            IsTopView = false;
            IsFrontView = false;
            IsSideView = false;
            IsQuadView = false;
            switch (viewPortType)
            {
                case "View3D":
                    IsFreeView = true;
                    break;
                case "Top":
                    IsTopView = true;
                    break;
                case "Fwd":
                    IsFrontView = true;
                    break;
                case "Left":
                    IsSideView = true;
                    break;
                case "FourViews":
                    IsQuadView = true;
                    break;
            }
            isDPUpdating = false;
            // Runs the switch once, after the guard is lowered and exactly the chosen flag is set.
            Sim3DViewSwitchCheckedCommand.Execute(null);
        }

        /// <summary>
        /// Puts every icon back to its unselected form, then picks the first true flag in the order
        /// free, top, front, side, quad. For example, with only isQuadView true it returns
        /// ThreeViews, selects the quad icon and sets the quad-view title.
        /// </summary>
        private VPViewType Get3DViewSwitchMode(bool isFreeView, bool isTopView, bool isFrontView, bool isSideView, bool isQuadView)
        {
            // レスポンシブに対応するため、最初に全部戻しておく
            FreeViewImagePath = "pack://application:,,,/Resources/icon_3d_view.png";
            TopViewImagePath = "pack://application:,,,/Resources/icon_top_view.png";
            FrontViewImagePath = "pack://application:,,,/Resources/icon_front_view.png";
            SideViewImagePath = "pack://application:,,,/Resources/icon_side_view.png";
            QuadViewImagePath = "pack://application:,,,/Resources/icon_quad_view.png";

            var viewMode = VPViewType.View3D;
            if (isFreeView)
            {
                //3D view
                viewMode = VPViewType.View3D;
                CommonGlobal.VPViewType = VPViewType.View3D;
                FreeViewImagePath = "pack://application:,,,/Resources/icon_3d_view_select.png";
                MenuBarTitle = "";
            }
            else if (isTopView)
            {
                //上 view
                viewMode = VPViewType.TOP;
                CommonGlobal.VPViewType = VPViewType.TOP;
                TopViewImagePath = "pack://application:,,,/Resources/icon_top_view_select.png";
                MenuBarTitle = LanguageUtils.GetLanguageText("CS_SL_Sim_Top_View_2D");
            }
            else if (isFrontView)
            {
                //前 view
                viewMode = VPViewType.FORWARD;
                CommonGlobal.VPViewType = VPViewType.FORWARD;
                FrontViewImagePath = "pack://application:,,,/Resources/icon_front_view_select.png";
                MenuBarTitle = LanguageUtils.GetLanguageText("CS_SL_Sim_Front_View_2D");
            }
            else if (isSideView)
            {
                //横 view
                viewMode = VPViewType.LEFT;
                CommonGlobal.VPViewType = VPViewType.LEFT;
                SideViewImagePath = "pack://application:,,,/Resources/icon_side_view_select.png";
                MenuBarTitle = LanguageUtils.GetLanguageText("CS_SL_Sim_Side_View_2D");
            }
            else if (isQuadView)
            {
                //4画面 view
                viewMode = VPViewType.ThreeViews;
                CommonGlobal.VPViewType = VPViewType.ThreeViews;
                QuadViewImagePath = "pack://application:,,,/Resources/icon_quad_view_select.png";
                MenuBarTitle = LanguageUtils.GetLanguageText("CS_SL_Sim_Quad_View");
            }
            return viewMode;
        }

        public void OnNavigatedFrom()
        {
            // Hides the Unity window and stops the mouse check. Only the two viewport tokens are
            // unregistered here; the screenshot and export tokens stay registered until
            // OnNavigatedTo clears them.
            UnityDLL.HideUnityWindow();
            _windowsFocusService.StopMouseCheck();

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuBarViewPortType);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuBarViewPortType3D);

            LeftFloatingWindow.OnEventTriggered -= LeftFloatingWindow_OnEventTriggered;
            // Both floating windows are bound to the same handler, so both must be detached with
            // it.
            RightFloatingWindow.OnEventTriggered -= LeftFloatingWindow_OnEventTriggered;
        }

        public void OnNavigatedTo()
        {
            // These static events are attached on each arrival and detached in OnNavigatedFrom, so
            // repeated navigation does not stack handlers.
            LeftFloatingWindow.OnEventTriggered += LeftFloatingWindow_OnEventTriggered;
            RightFloatingWindow.OnEventTriggered += LeftFloatingWindow_OnEventTriggered;

            // All four tokens are cleared first, because registering a token that is still
            // registered would throw.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuBarViewPortType);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuBarViewPortType3D);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuBarTakeScreenshot);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuBarShowExportMenu);

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MenuBarViewPortType, (r, m) =>
            {
                Sim3DViewSwitchSelect(m);
            });
            // Forces free view under the guard and calls Get3DViewSwitchMode directly. This skips
            // the switch command's early returns and its floating-window handling.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MenuBarViewPortType3D, (r, m) =>
            {
                isDPUpdating = true;

                IsFreeView = false;
                IsTopView = false;
                IsFrontView = false;
                IsSideView = false;
                IsQuadView = false;

                IsFreeView = true;

                isDPUpdating = false;

                Get3DViewSwitchMode(IsFreeView, IsTopView, IsFrontView, IsSideView, IsQuadView);

                // "Top" maps to TOP, "Fwd" to FORWARD, and any other text to LEFT; this is sent as
                // the second viewport argument alongside View3D.
                var vpSide = VPViewType.TOP;
                if (m == "Top")
                {
                    vpSide = VPViewType.TOP;
                }
                else if (m == "Fwd")
                {
                    vpSide = VPViewType.FORWARD;
                }
                else
                {
                    vpSide = VPViewType.LEFT;
                }
                
                WeakReferenceMessenger.Default.Send("true", MessageToken.PerspectiveEditEnabled);
                // The 3D scene control is opened only from the callback, after the viewport
                // request has been answered.
                toolsMsg?.SetViewPortTypeWpf(VPViewType.View3D, vpSide, (b) =>
                {
                    WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.Open3DSceneControl);
                });
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MenuBarTakeScreenshot, (r, m) =>
            {
                TakeScreenshotCommand.Execute(null);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MenuBarShowExportMenu, (r, m) =>
            {
                ExportImagesCommand.Execute(null);
            });
        }

        /// <summary>
        /// Handles events from both floating windows. During quad view it sets
        /// isQuadViewFloatingUpdate, so leaving quad view will not restore the saved window states.
        /// </summary>
        private void LeftFloatingWindow_OnEventTriggered(bool obj)
        {
            if (IsQuadView && !isQuadViewFloatingUpdate)
            {
                this.isQuadViewFloatingUpdate = true;
            }
        }
    }
}
