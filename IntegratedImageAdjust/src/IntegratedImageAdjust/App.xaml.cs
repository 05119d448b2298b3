/*
 * Starts and stops a WPF desktop application that can also run headless with the --server-only
 * argument, and builds the generic host whose container supplies its windows, panels and view
 * models through GetService. OnStartup sets up logging and crash logging, reads the mode flag and
 * the JSON settings, and uses one named mutex per mode so that at most one normal instance and one
 * server instance run at once. OnStartupTask shows a splash window in normal mode while InitTask
 * does the slow setup on a worker thread, pads it to a minimum duration, and only then starts the
 * host. That setup launches or adopts the routing server process, then connects to it and forwards
 * its FMP status callbacks to the UI thread as messenger messages. OnExit releases whichever mutex
 * this instance owns, kills the routing server process, and stops and disposes the host.
 * ConnectStatusCallBack relaunches the routing server when a connection failure is reported and no
 * process with its name is running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Wpf.Ui;
using Wpf.Ui.Mvvm.Contracts;
using Wpf.Ui.Mvvm.Services;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Services.Contracts;
using LorviZa.Controller;
using LorviZa.Common;
using LorviZa.Service;
using LorviZa.Log;
using LorviZa.Utilities;
using LorviZa.Views;
using LorviZa.ViewModels;
using LorviZa.SingletonModel;
using LorviZa.WebApi;
using System.Threading;
using LorviZa.ViewModels.Messager;
using ProjectorSettingSimulator.ProjectorModel;
using LorviZa.Views.Windows;
using LorviZa.Views.Windows.ContentArea;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.FMP;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Pages.Object.Device.FMP;
using LorviZa.Views.Pages.Projector;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.ViewModels.FMP;
using LorviZa.Views.Windows.ColorMatching;
using LorviZa.Views.Pages.Contents;
using GarvoLio.Enumeration;
using static GarvoLio.Enumeration.ApplicationSettingTypes;
using LorviZa.ViewModels.CMS.Playlist;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Projector;
using LorviZa.ViewModels.Menu.Setting;

namespace LorviZa.IntegratedImageAdjust
{
    /// <summary>
    /// App XAML
    /// </summary>
    /// <seealso cref="System.Windows.Application" />
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Created with initiallyOwned false, so a normal instance owns it only after OnStartup's
        /// WaitOne(0) succeeds; a second normal instance fails that test, shows an error and shuts
        /// down.
        /// </summary>
        private Mutex mutex = new Mutex(false, "Visual Software Suite");
        /// <summary>
        /// A separate name from the normal-mode mutex, so one server-mode instance and one normal
        /// instance can run side by side.
        /// </summary>
        private Mutex mutexServer = new Mutex(false, "Visual Software Suite Server");
        /// <summary>
        /// Held in a field so the delegate handed to ConnectToDRServer stays reachable from the App
        /// instance after InitTask's worker lambda has returned.
        /// </summary>
        private DRConnectStatusCallBack drConnectStatusCallBack;

        /// <summary>
        /// Gets a value indicating whether this instance is exit.
        /// </summary>
        /// <value><c>true</c> if this instance is exit; otherwise, <c>false</c>.</value>
        public static bool IsExit = false;
        /// <summary>
        /// Set to false by StartDRServer just before it shuts the application down because the
        /// routing server executable is missing.
        /// </summary>
        public static bool IsShowAppClosingMsgBox = true;

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T? GetService<T>()
            where T : class
        {
            // Resolves from the host's root provider and works before StartAsync, as InitTask
            // shows by calling it on the worker thread. The as cast returns null when T is not
            // registered.
            return _host.Services.GetService(typeof(T)) as T;
        }

        /// <summary>
        /// Initialise the application and services.
        /// </summary>
        private static readonly IHost _host = Host
            .CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                // Hosted services only run when the host is started, and InitTask starts it only
                // outside server mode.
                services.AddHostedService<ApplicationHostService>();

                // Main window with navigation.
                services.AddSingleton<IThemeService, ThemeService>();
                // Singletons are created once per host, so each floating window and its view model
                // below is built on first request and then reused.
                services.AddSingleton<ITaskBarService, TaskBarService>();
                services.AddSingleton<ISnackbarService, SnackbarService>();
                services.AddSingleton<IDialogService, DialogService>();
                services.AddSingleton<INotifyIconService, CustomNotifyIconService>();
                services.AddSingleton<IPageService, PageService>();
                services.AddSingleton<INavigationService, NavigationService>();
                services.AddSingleton<IWindowsFocusService, WindowsFocusService>();
                services.AddSingleton<IPopupWindowService, PopupWindowService>();
                // The main window is registered only under INavigationWindow, so it must be
                // requested through that interface; asking for the concrete window type returns
                // null.
                services.AddSingleton<INavigationWindow, Views.IIAMainWindow>();
                services.AddSingleton<IIAMainWindowViewModel>();
                services.AddSingleton<LeftFloatingWindow>();
                services.AddSingleton<LeftFloatingWindowViewModel>();
                services.AddSingleton<RightFloatingWindow>();
                services.AddSingleton<RightFloatingWindowViewModel>();
                services.AddSingleton<CameraLayoutFloatingWindow>();
                services.AddSingleton<CameraLayoutFloatingWindowViewModel>();
                services.AddSingleton<SimContentsCursorFloatingWindow>();
                services.AddSingleton<SimContentsCursorFloatingViewModel>();
                services.AddSingleton<SimFmpContentsCursorFloatingWindow>();
                services.AddSingleton<SimFmpContentsCursorFloatingViewModel>();
                services.AddSingleton<SimContentsMaskingAdjustFloatingWindow>();
                services.AddSingleton<SimContentsMaskingAdjustFloatingWindowViewModel>();
                services.AddSingleton<CenterFloatingWindow>();
                services.AddSingleton<CenterFloatingWindowViewModel>();
                services.AddSingleton<ToolbarWindow>();
                services.AddSingleton<ToolbarWindowViewModel>();
                services.AddSingleton<MenuWindow>();
                services.AddSingleton<MenuWindowViewModel>();
                // Transient pop-up windows: every request builds a new window, so a closed dialog
                // is never handed out again.
                services.AddTransient<AddVirtualProjectorPopWindow>();
                services.AddTransient<AddVirtualCameraPopWindow>();
                services.AddTransient<AddVirtualFMPPopWindow>();
                services.AddTransient<AddVirtualLedDisplayPopWindow>();

                #region [Integrated Image Adjust - Object - FMP]

                // Scoped registrations give one instance per DI scope.
                services.AddScoped<GeoAdjustGridPanel>();
                services.AddScoped<ContentsCursorPanel>();
                services.AddScoped<ProjectorContentsCursorPanel>();
                services.AddScoped<ContentareaProjectorAutoFocusPanel>();

                // Geometry
                services.AddScoped<FmpGeometryViewModel>();
                services.AddScoped<FmpGeoEnableViewModel>();
                services.AddScoped<FmpGeoGridSettingViewModel>();
                services.AddScoped<FmpGeoBasicAdjustViewModel>();

                services.AddTransient<ScheduleCopyOrChangePopWindow>();
                #endregion

                #region [Integrated Image Adjust - Content]

                // Transient, so each request gets a fresh content area layout.
                services.AddTransient<ContentAreaLayout>();

                #endregion

                #region [Integrated Image Adjust - Page]

                services.AddScoped<HomeView>();
                services.AddScoped<Geo3DView>();
                services.AddScoped<GeomtryPage>();

                #endregion

                services.AddScoped<Views.Pages.CMS.PlayList.PlayListRootPanel>();
                services.AddScoped<Views.Pages.CMS.Schedule.ScheduleRootPanel>();
                services.AddScoped<Geo3DViewViewModel>();

                services.AddTransient<GridLayoutWindow>();

                services.AddScoped<FmpEdgeBlendingPanel>();
                services.AddScoped<FmpBlendingViewModel>();

                services.AddScoped<FmpBlackLevelPanel>();
                services.AddScoped<FmpMaskingAdjustPanel>();

                services.AddScoped<CameraSettingsGraph>();
                services.AddScoped<ContentsRootPanel>();
                services.AddScoped<ContentsProjectorDeviceAutoAdjustResultPage>();

                services.AddTransient<Views.Pages.Menu.Help.SoftwareLicensePage>();

                // Geometry
                services.AddScoped<ModelDataLoader>();
                services.AddScoped<Projector3DSimGeometryViewModel>();
                services.AddScoped<Projector3DSimGeoAdjustGridPanel>();
                services.AddScoped<Projector3DSimGeoEnableViewModel>();
                services.AddScoped<Projector3DSimGeoGridSettingViewModel>();
                services.AddScoped<Projector3DSimGeoBasicAdjustViewModel>();
                services.AddScoped<Projector3DSimGeoOptionViewModel>();
                services.AddScoped<Projector3DSimBlendingViewModel>();
                services.AddScoped<Projector3DSimEdgeBlendingPanel>();
                services.AddScoped<Projector3DSimMaskingAdjustPanel>();

                // FMP3D
                services.AddScoped<Fmp3DSimGeometryViewModel>();
                services.AddScoped<Fmp3DSimGeoAdjustGridPanel>();
                services.AddScoped<Fmp3DSimGeoEnableViewModel>();
                services.AddScoped<Fmp3DSimGeoGridSettingViewModel>();
                services.AddScoped<Fmp3DSimGeoBasicAdjustViewModel>();
                services.AddScoped<Fmp3DSimEdgeBlendingViewModel>();
                services.AddScoped<Fmp3DSimEdgeBlendingPanel>();
                services.AddScoped<Fmp3DSimMaskingAdjustPanel>();

                services.AddScoped<ProjectorGeometryViewModel>();
                services.AddScoped<ProjectorGeoAdjustGridPanel>();
                services.AddScoped<ProjectorGeoEnableViewModel>();
                services.AddScoped<ProjectorGeoGridSettingViewModel>();
                services.AddScoped<ProjectorGeoBasicAdjustViewModel>();
                services.AddScoped<ProjectorBlendingViewModel>();
                services.AddScoped<ProjectorColorAdjustViewModel>();
                services.AddScoped<ProjectorEdgeBlendingPanelOnsite>();
                services.AddScoped<ProjectorMaskingAdjustPanel>();
                // The onsite blending object is transient, while its panel registered above is
                // scoped.
                services.AddTransient<ProjectorEdgeBlendingOnsite>();

                services.AddScoped<UniformityAdjustGridPanel>();

                services.AddScoped<ContentAreaProjectorAutoZoomShiftPanel>();

                // Service-mode prompts are transient, so each prompt starts from a new window.
                services.AddTransient<ServiceModeMessage>();
                services.AddTransient<ServicePassWordMessage>();
                services.AddTransient<UserAdjustmentDataPopWindow>();
                services.AddTransient<LoadUserAdjustmentDataPopWindow>();
            })
            .Build();

        /// <summary>
        /// Set when another instance already holds the mutex for this mode; OnExit then returns at
        /// once and skips mutex release, routing server shutdown and host shutdown, none of which
        /// this instance started.
        /// </summary>
        private bool IsAppExist = false;
        /// <summary>
        /// True only when the first command-line argument is exactly --server-only. Server mode
        /// skips the splash window, uses the server mutex, starts WebApiServer and never starts the
        /// host.
        /// </summary>
        private bool IsServerMode = false;

        // Initialize Task
        private async Task InitTask(int waitMilliseconds)
        {
            // The start time lets the end of the worker sleep out the rest of waitMilliseconds, so
            // startup never finishes sooner than that.
            DateTime startTime = DateTime.Now;

            // The whole sequence runs on a thread-pool thread so the UI thread stays free to show
            // the splash window. Anything that touches the UI from here goes through
            // Dispatcher.Invoke.
            await Task.Run(() =>
            {
                // The steps run in order on one thread: the routing server is started before the
                // connection attempt below, and the settings file has already been read by
                // OnStartup.
                ReadIni_Setting();

                GetScreenWH();
                InitSystemDateTime();
                StartDRServer();

                // Read Widget Json
                Utilities.Utilities.Read_RecentlyOpened_Json();
                ReadCmdJSon();
                // Half-second pause between launching the routing server process and connecting to
                // it.
                Thread.Sleep(500);

                // ConnectStatusCallBack receives the connection status reported for this
                // connection.
                drConnectStatusCallBack = new DRConnectStatusCallBack(ConnectStatusCallBack);
                CmsDataManager.Default.ConnectToDRServer("127.0.0.1", 30000, "user", "password", drConnectStatusCallBack);

                // Invoke marshals each FMP status report to the UI thread and blocks the reporting
                // thread until every recipient has handled the message.
                CmsDataManager.Default.DrCommandUpdateFmpStatusCallBack = (ip, port, deviceid, state) =>
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var msg = new FmpDrClinetConnectionMsg();
                        msg.IP = ip;
                        msg.Port = port;
                        msg.DeviceID = deviceid;
                        msg.State = state;
                        // Only recipients registered with this token receive the message.
                        WeakReferenceMessenger.Default.Send(msg, MessageToken.DrClinetConnectionFmpStatus);
                    });
                };

                // The returned instance is not kept; the call just forces ModelDataLoader to be
                // constructed during startup.
                GetService<ModelDataLoader>();

                MediaProcFMPModel.LoadMediaProcList();
                LedDisplayModel.LoadLedDisplayList();
                Utilities.Utilities.initOpenGlContext();
                Utilities.Utilities.initIIAPjDeviceContext();

                // The Web API server runs only in server mode.
                if(IsServerMode)
                {
                    WebApiServer.Default.Start();
                }

                // If the steps took 3200 ms with waitMilliseconds 5000, remainingTime is 1800 and
                // the thread sleeps 1800 ms. If they took 6000 ms, remainingTime is -1000 and
                // there is no sleep.
                TimeSpan elapsed = DateTime.Now - startTime;
                int remainingTime = (int)(waitMilliseconds - elapsed.TotalMilliseconds);

                if (remainingTime > 0)
                {
                    Thread.Sleep(remainingTime);
                }
            });

            // The host starts after the worker and its padding have finished, back on the calling
            // context. In server mode it is never started, so ApplicationHostService does not run.
            if (!IsServerMode)
            {
                await _host.StartAsync();
            }

        }

        #region OnStartUp - OnExit
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            // LogUtils writes through log4net; its one file appender is set up here, before the first log.
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));
            // This first log line is written after log4net has been configured on the line above.
            LogUtils.Info("App OnStartup");

            // The version is only used for the log line below.
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            try
            {
                // A null version is logged as an error through this local throw and catch, and
                // startup continues with "Unknown" in the version log.
                if (version == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("version is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            LogUtils.Info("Version:" + (version?.ToString() ?? "Unknown"));

            // These handlers and OnDispatcherUnhandledException only log the exception; none of
            // them marks it as handled.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;

            // The match is exact and case-sensitive, and only the first argument is checked; any
            // other arguments are ignored.
            string custHandle = "--server-only";
            if (e.Args.Length > 0 && e.Args[0] == custHandle)
            {
                IsServerMode = true;
            }

            //load application setting json file.
            ReadJson_Setting();

            // WaitOne(0) tests the mutex without waiting; false means another process holds it.
            // The mutex is then closed and nulled, and IsAppExist makes OnExit skip cleanup.
            if (!IsServerMode && !mutex.WaitOne(0, false))
            {
                IsAppExist = true;

                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_MultBootErrorCode, "", "");
                mutex.Close();
                mutex = null;
                Shutdown();

                return;
            }

            // A duplicate server-mode instance exits quietly, without a dialog.
            if (IsServerMode && !mutexServer.WaitOne(0, false))
            {
                IsAppExist = true;

                mutexServer.Close();
                mutexServer = null;
                Shutdown();

                return;
            }

            // OnStartupTask is async void, so OnStartup returns before initialisation finishes,
            // and the task's exceptions are raised on the dispatcher.
            OnStartupTask(sender, e);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnStartupTask(object sender, StartupEventArgs e)
        {
            // The splash window is created in both modes but shown only in normal mode; the Hide
            // call after InitTask runs in both.
            var splashWindow = new SplashWindow();

            if (!IsServerMode)
            {
                splashWindow.Show();
            }

            // SetDRLog reads the playlist settings loaded by ReadJson_Setting in OnStartup, so it
            // has to run after that call.
            SetDRLog();

            // Initial Task - wait 5000 millisenconds.
            await InitTask(5000);

            splashWindow.Hide();

            LogUtils.Info("App Start");
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnExit(object sender, ExitEventArgs e)
        {
            // The handler is async void: it returns to WPF at the await on StopAsync, and the
            // disposal and final log run as a continuation.
            LogUtils.Info("App OnExit");

            if (IsAppExist)
            {
                return;
            }

            // The mutex is released before the first await, still on the UI thread that acquired
            // it in OnStartup; ReleaseMutex throws when the calling thread does not own the mutex.
            if (!IsServerMode && mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
            }

            if(IsServerMode && mutexServer != null)
            {
                mutexServer.ReleaseMutex();
                mutexServer.Close();
            }

            // The routing server is matched by full executable path here, not by process name as
            // StartDRServer does.
            StopDRServer();

            await _host.StopAsync();

            _host.Dispose();

            LogUtils.Info("App End");
        }
        #endregion OnStartUp - OnExit

        #region Handler
        /// <summary>
        /// Logs the exception only; args.Handled is left unchanged.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            Exception e = args.Exception;

            LogUtils.Error("Error Occurred :", e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is typed as object, so it is cast to Exception for the logger.
            Exception e = (Exception)args.ExceptionObject;

            LogUtils.Error("Error Occurred :", e);
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs args)
        {
            Exception e = args.Exception;

            LogUtils.Error("Error Occurred :", e);
        }

        private void Application_Activated(object sender, EventArgs e)
        {
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
        }

        #endregion

        #region Initial Task

        private void InitI18n()
        {
        }

        /// <summary>
        /// English, millimetres and P_Min_1 are the defaults kept when the matching settings block
        /// is null or, for length and step size, when the stored number is not a defined enum
        /// value.
        /// </summary>
        private void ReadJson_Setting()
        {

            LangTypes selectedLangType = LangTypes.en_US;
            LengthTypes selectedLengthType = LengthTypes.Millimeters;
            StepSizeTypes selectStepSizeTypes = StepSizeTypes.P_Min_1;

            // Get the directory PATH
            var globalSettingFilePath = Path.Combine(Utilities.Utilities.GetGlobalPath(), "Application_Setting.Json");

            // The global settings file is read and then written back before any of its values are
            // used below.
            Utilities.Utilities.ReadSettingJson(globalSettingFilePath);
            Utilities.Utilities.WriteSettingJson();

            // UserControl Store
            GlobalSettingModeService.Instance.scheduleSettingPageViewModel = new ScheduleSettingPageViewModel();
            GlobalSettingModeService.Instance.playListSettingPageViewModel = new PlaylistSettingPageViewModel();

            // When MatchPCLangSetting is on, the operating system's language replaces the stored
            // LangType.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas is not null)
            {
                // ensure have load [GeneralSetting] module setting

                if (GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.MatchPCLangSetting)
                {
                    selectedLangType = LanguageUtils.GetOSLanguageType();
                }
                else
                {
                    selectedLangType = (LangTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.LangType;
                }

            }

            if(GlobalSettingModeService.Instance.GlobalSettingModes.LengthSettingDatas is not null)
            {
                selectedLengthType = (LengthTypes)GlobalSettingModeService.Instance.GlobalSettingModes.LengthSettingDatas.LengthType;
                selectStepSizeTypes = (StepSizeTypes)GlobalSettingModeService.Instance.GlobalSettingModes.LengthSettingDatas.StepSizeType;

                // Enum.IsDefined catches stored numbers outside the enums. For example, a
                // LengthType with no LengthTypes member falls back to Millimeters.
                if (!Enum.IsDefined(typeof(LengthTypes), selectedLengthType))
                {
                    selectedLengthType = LengthTypes.Millimeters;
                }

                if (!Enum.IsDefined(typeof(StepSizeTypes), selectStepSizeTypes))
                {
                    selectStepSizeTypes = StepSizeTypes.P_Min_1;
                }
            }


            // Applied only after both fallbacks, so SetLanguage and SetLengthValue always receive
            // the values chosen above.
            LanguageUtils.SetLanguage(selectedLangType);
            LengthUtils.SetLengthValue(selectedLengthType, selectStepSizeTypes);

            KeyShortcutUtils.LoadShortCutList();
            // These settings-page view models are created after the language, length units and
            // shortcut list have been applied.
            GlobalSettingModeService.Instance.lengthSettingPageViewModel = new LengthSettingPageViewModel();
            GlobalSettingModeService.Instance.generalSettingPageViewModel = new GeneralSettingPageViewModel();
            // This is the resolved language, which is the operating system's language when
            // MatchPCLangSetting is on, not necessarily the stored value.
            GlobalSettingModeService.Instance.generalSettingPageViewModel.LangType = selectedLangType;
            GlobalSettingModeService.Instance.commonShortcutManagerPageViewModel = new CommonShortcutManagerPageViewModel();
            GlobalSettingModeService.Instance.shortcutManagerPageViewModel = new ShortcutManagerPageViewModel();

            int modeIndex = GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas.SelectedMouseModeIndex;
            int orbitIndex = GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas.SelectedOrbitIndex;

        }

        /// <summary>
        /// 
        /// </summary>
        private void ReadCmdJSon()
        {
            // Get the directory PATH
            var sysPath = Utilities.Utilities.GetGlobalPath();

            var filePath = Path.Combine(sysPath, "pjCommand.Json"); // install后json文件地址

            if (File.Exists(filePath))
            {
                using (var sr = File.OpenText(filePath))
                {
                    var serializer = new JsonSerializer
                    {
                        Formatting = Formatting.Indented,
                    };

                    try
                    {
                        var saveModel =
                            (List<ScriptModel>?)
                                serializer.Deserialize(sr, typeof(List<ScriptModel>));

                        if (saveModel != null)
                        {
                            CommandControlUtils.ScriptModels = saveModel;
                        }

                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void ReadIni_Setting()
        {
            // A new GlobalObjNumMode is assigned before the ini file in the global path is read.
            var sysPath = Utilities.Utilities.GetGlobalPath();

            GlobalSettingModeService.Instance.globalObjNumMode = new GlobalObjNumMode();
            Utilities.Utilities.ReadObjNumIni(Path.Combine(sysPath, "vsssclient.ini"));
        }

        private void InitSystemDateTime()
        {
            // Only calls LicenseUtility.AppStart.
            LicenseUtility.AppStart();
        }


        /// <summary>
        /// 
        /// </summary>
        private void GetScreenWH()
        {
            // Get screen width, height (unit: pixel).
            var currentScreen = System.Windows.Forms.Screen.PrimaryScreen;
            try
            {
                if (currentScreen == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("currentScreen is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            // When no primary screen is reported, the null is logged above and 1920 by 1080 is
            // stored in its place.
            var bounds = currentScreen?.Bounds ?? new System.Drawing.Rectangle(0, 0, 1920, 1080);

            CommonGlobal.currentScreenW = bounds.Width; 
            CommonGlobal.currentScreenH = bounds.Height; 
        }

        private void CheckActivationCode()
        {
        }


        private void SetDRLog()
        {
            // Reads the playlist settings block loaded by ReadJson_Setting and copies its log flag
            // into DRServerLog.isLog.
            DRServerLog.isLog = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.LogOutPutIsChecked;
        }


        /// <summary>
        /// Runs on a worker thread, from InitTask or from ConnectStatusCallBack's Task.Run. If a
        /// process with the server's name is already running it is adopted instead of started.
        /// </summary>
        private void StartDRServer()
        {
            // The routing server executable is looked up in the executable's folder, so a changed
            // working directory does not make this check fail and shut the application down.
            string currentFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IIACMSRoutingServer.exe");

            // Without the executable the error dialog and Shutdown are marshalled to the UI
            // thread; Invoke blocks this thread until they return, and the method then exits.
            if (!File.Exists(currentFilePath))
            {
                IsShowAppClosingMsgBox = false;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.EM_F_DRSVErrorCode, "", "");

                    System.Windows.Application.Current.Shutdown();

                });
                return;
            }

            var processes = Process.GetProcesses();

            // Split(".")[0] turns "IIACMSRoutingServer.exe" into "IIACMSRoutingServer", and the
            // name is compared case-insensitively, so any process with that name counts wherever
            // its executable lives.
            Process? process = processes.FirstOrDefault(p => string.Equals(p.ProcessName, "IIACMSRoutingServer.exe".Split(".")[0], StringComparison.OrdinalIgnoreCase));

            if (process == null)
            {
                string strDeviceId = "01";
                // The command line is the fixed text followed by the device id, giving "00 60000
                // 30000 01".
                var arguments = "" + "00 60000 30000 " + strDeviceId;

                ProcessStartInfo start = new ProcessStartInfo(currentFilePath, arguments)
                {
                    CreateNoWindow = true
                };

                // When Process.Start returns null the failure is only logged, and the start log
                // line below is still written.
                Process? processInfo = Process.Start(start);

                if (processInfo == null)
                {
                    DRServerLog.LogInfo("[DRServer]     DRServer cannot start without IIACMSRoutingServer.exe.");
                }
                else
                {
                    // A newly started process and an already running one both have their handle
                    // added to CommonGlobal.Glb_JobObject.
                    CommonGlobal.Glb_JobObject.AddProcess(processInfo.Handle);
                }

                DRServerLog.LogInfo("[DRServer]     DRServer Is Start");
            }
            else
            {
                CommonGlobal.Glb_JobObject.AddProcess(process.Handle);
            }
        }

        /// <summary>
        /// Only the first process whose main module path equals the server path is killed; the
        /// string comparison is ordinal and case-sensitive.
        /// </summary>
        private void StopDRServer()
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IIACMSRoutingServer.exe");

            var process = Process.GetProcesses().FirstOrDefault(p =>
            {
                var flg = false;
                var fildPath = string.Empty;
                // MainModule can throw for processes this one cannot inspect; those keep an empty
                // path and never match.
                try { fildPath = p.MainModule?.FileName; }
                catch (Exception) { }
                if (filePath == fildPath)
                {
                    flg = true;
                }

                return flg;
            });

            if (process != null)
            {
                DRServerLog.LogInfo("[DRServer]     DRServer Is Kill");
                process.Kill();
            }
        }

        /// <summary>
        /// The ref int signature matches the callback type handed to ConnectToDRServer. A failure
        /// status with the server process still running does nothing.
        /// </summary>
        private void ConnectStatusCallBack(ref int status)
        {
            if (status != (int)DR_ConnectStatus.DR_CLIENT_STS_CONNECT_OK)
            {

                var processes = Process.GetProcesses();

                Process? process = processes.FirstOrDefault(p => string.Equals(p.ProcessName, "IIACMSRoutingServer.exe".Split(".")[0], StringComparison.OrdinalIgnoreCase));

                if (process == null)
                {
                    // Invoke blocks the callback thread until the error dialog returns, so the
                    // restart below starts only after that.
                    Dispatcher.Invoke(new Action(() => MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_FMPtoDRKilledErrorCode, "", "")));

                    DRServerLog.LogInfo(string.Format("[ConnectStatusCallBack]   Status:{0}", status));

                    // The restart runs on the thread pool, so the callback returns without waiting
                    // for StartDRServer.
                    Task.Run(() => StartDRServer());
                }
            }
        }

        #endregion
    }
}
