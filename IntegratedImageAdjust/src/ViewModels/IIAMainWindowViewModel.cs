/*
 * Backs the main window of the image adjustment application. It switches between the top-level
 * pages, toggles the theme, and runs the file, edit, tool and help menu commands. Page selection
 * goes through SelectNavigatePage, which marks one page flag, updates the 3D run state and cleans
 * up when leaving page 2. It then broadcasts the new index so floating windows and the playlist or
 * schedule views can react. Most traffic with other components goes through WeakReferenceMessenger
 * tokens, both sent and received here. TitleName changes through the open-project command and
 * through the title and navigation messages registered in OnActivated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.Views.Pages.Menu.Help;
using LorviZa.Views.Pages.Menu.Settings;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Wpf.Ui.Appearance;
using Wpf.Ui.Mvvm.Contracts;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        private const string GL_AppFinish_Title = "GL_AppFinish_Title";
        private const string GL_AppFInish_Msg = "GL_AppFInish_Msg";

        #region 变量
        /// <summary>
        /// Each [ObservableProperty] field becomes a generated notifying property named without the
        /// underscore and with an upper-case first letter, so _isHome becomes IsHome.
        /// SelectNavigatePage sets exactly one of IsHome, Is3DSim, IsOneSite, IsPlayList and
        /// IsSchedule to true.
        /// </summary>
        [ObservableProperty]
        private bool _isHome;

        [ObservableProperty]
        private bool _is3DSim;

        [ObservableProperty]
        private bool _isOneSite;

        [ObservableProperty]
        private bool _isPlayList;

        [ObservableProperty]
        private bool _isSchedule;

        /// <summary>
        /// Copied from the global service when the view model is constructed; in this class only
        /// NavigationItemVisibility changes it afterwards. OpenProject reads the service value, not
        /// this property.
        /// </summary>
        [ObservableProperty]
        private Visibility _is3DSimVisibility = GlobalRecentlyOpenedService.Instance.Is3DSimVisibility;

        /// <summary>
        /// Set from the license check in the constructor and later replaced by the
        /// NotifyLicenseColorAdjustPlugin message handler.
        /// </summary>
        [ObservableProperty]
        private bool _hasCAPLicense;

        /// <summary>
        /// Plain field with no change notification. SelectNavigatePage sets it true only for pages
        /// 1 and 2, and WindowMoveOrChangeSize forwards resize events only while it is true.
        /// </summary>
        private bool isShowFloatingWindow;

        /// <summary>
        /// True only on page 1; SelectNavigatePage uses it to decide whether the tools message
        /// switches the WPF run state on.
        /// </summary>
        [ObservableProperty]
        private bool _isShow3DSim;

        /// <summary>
        /// True only on page 2.
        /// </summary>
        [ObservableProperty]
        private bool _isShowGeo;

        [ObservableProperty]
        private bool _undoMenuEnable;

        [ObservableProperty]
        private bool _redoMenuEnable;
        #endregion

        public IIAMainWindowViewModel(IThemeService themeService)
        {
            // Activating the recipient is what leads to OnActivated registering the title,
            // navigation and license handlers, so it is done before the rest of construction.
            IsActive = true;

            _themeService = themeService;

            // Writes the backing field directly, so no PropertyChanged is raised during
            // construction; the default project name becomes the initial title.
            _titleName = Utilities.Utilities.CreateDefaultProject();

            // Unlike the handlers in OnActivated, this one is registered in the constructor. The
            // payload must be a boxed bool, because NavigationItemVisibility casts it.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.NavigationItemVisibility,
                (o, m) => NavigationItemVisibility(m));

            HasCAPLicense = LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.CAPPRONAME);
        }

        #region Property
        public VssCloudInfo InfoState => VssCloudInfo.Instance;
        #endregion

        #region 菜单传入模式切换  改为数组变更 不使用值判断
        private List<KeyValuePair<int, string>> ColorTemperatureModeList = new List<KeyValuePair<int, string>>();

        private List<KeyValuePair<int, int>> ProjectionMethodMappingTable = new List<KeyValuePair<int, int>>();
        #endregion
        #region 全局变量

        /// <summary>
        /// Index of the previous page selection, starting at 0 (home). SelectNavigatePage compares
        /// against it before overwriting it, to detect leaving page 2.
        /// </summary>
        private int _lastSelIdx;
        /// <summary>
        /// Lets the first non-3D page selection skip SetRunStateWpf(false), and is cleared the
        /// first time that branch runs. If the first selection is page 1, the skip moves to the
        /// next non-3D selection.
        /// </summary>
        private bool isViewFirstShow = true;

        private readonly IThemeService _themeService;
        private string _titleName;
        #endregion

        #region 属性

        public string TitleName
        {
            get => _titleName;
            set => SetProperty(ref _titleName, value);
        }

        #endregion

        #region 命令(UI交互)

        /// <summary>
        ///     1:根据菜单选项来打开相应页面
        /// </summary>
        [RelayCommand]
        public void SelectNavigatePage(object display)
        {
            // The command parameter must be a boxed int; any other type makes this cast throw
            // before any state changes.
            var index = (int)display;

            // Index 0 is home, 1 the 3D simulation, 2 the one-site page and 3 the playlist. Every
            // other value, negatives included, selects the schedule. Each case sets all eight
            // flags, so no earlier page stays marked.
            switch (index)
            {
                case 0:
                    isShowFloatingWindow = false;
                    IsShow3DSim = false;
                    IsShowGeo = false;
                    IsHome = true;
                    Is3DSim = false;
                    IsOneSite = false;
                    IsPlayList = false;
                    IsSchedule = false;
                    break;

                case 1:
                    isShowFloatingWindow = true;
                    IsShow3DSim = true;
                    IsShowGeo = false;
                    IsHome = false;
                    Is3DSim = true;
                    IsOneSite = false;
                    IsPlayList = false;
                    IsSchedule = false;
                    break;

                case 2:
                    isShowFloatingWindow = true;
                    IsShow3DSim = false;
                    IsShowGeo = true;
                    IsHome = false;
                    Is3DSim = false;
                    IsOneSite = true;
                    IsPlayList = false;
                    IsSchedule = false;
                    break;
                case 3:
                    isShowFloatingWindow = false;
                    IsShow3DSim = false;
                    IsShowGeo = false;
                    IsHome = false;
                    Is3DSim = false;
                    IsOneSite = false;
                    IsPlayList = true;
                    IsSchedule = false;
                    break;
                default:
                    isShowFloatingWindow = false;
                    IsShow3DSim = false;
                    IsShowGeo = false;
                    IsHome = false;
                    Is3DSim = false;
                    IsOneSite = false;
                    IsPlayList = false;
                    IsSchedule = true;
                    break;
            }

            // When no ToolsMsg is available the run state is left as it is, but the rest of the
            // navigation still happens.
            var msgEntity = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
            if (msgEntity != null)
            {
                // Example: selecting 0, then 1, then 3 skips the call on 0 (first view), calls
                // SetRunStateWpf(true) on 1 and SetRunStateWpf(false) on 3.
                if (IsShow3DSim)
                {
                    msgEntity.SetRunStateWpf(true);
                }
                else
                {
                    if (isViewFirstShow)
                    {
                        isViewFirstShow = false;
                    }
                    else
                    {
                        msgEntity.SetRunStateWpf(false);
                    }
                }
            }
            // Leaving page 2 for any other page sends the store-confirm message for the left panel
            // first. It then runs ClearAllSetting under a modal progress dialog. Selecting page 2
            // again while on it does not trigger this.
            if (_lastSelIdx == 2 && index != 2)
            {
                WeakReferenceMessenger.Default.Send("LeftPanel", MessageToken.ProjectorModuleStoreConfirm);

                ProgressBarWindow.ShowDialog(null, ClearAllSetting);
            }

            // Updated only after the comparison above, so that the comparison sees the previous
            // index.
            _lastSelIdx = index;

            //一级菜单切换时，关闭相机ZoomIn页面和载入图片界面
            WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.CameraZoomInPagesClose);
            WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.CameraImageClose);

            // Runs for every selection, including selecting the page that is already shown.
            SendMessageToFloatingWinShowSomthing(index);
        }

        /// <summary>
        ///     2:改变深浅主题
        /// </summary>
        [RelayCommand]
        public void ChangeTheme()
        {
            // Only Dark switches to Light; any other current theme value becomes Dark.
            _themeService.SetTheme(_themeService.GetTheme() == ThemeType.Dark
                ? ThemeType.Light
                : ThemeType.Dark);
        }

        /// <summary>
        ///     3:窗口移动或改变大小
        /// </summary>
        [RelayCommand]
        public void WindowMoveOrChangeSize()
        {
            if (isShowFloatingWindow)
            {
                WeakReferenceMessenger.Default.Send("", MessageToken.FloatingWinChangeSize);
            }
        }

        #region 主菜单命令

        /// <summary>
        ///     CreateNew
        /// </summary>
        [RelayCommand]
        private void CreateNew()
        {
            // When ConfirmSaveProject returns false, the command stops before opening the creation
            // window.
            if (!Utilities.Utilities.ConfirmSaveProject())
            {
                return;
            }
            var createNewProj = new CreateNewPopWindow();
            createNewProj.ShowDialog();
        }

        /// <summary>
        ///     OpenProject
        /// </summary>
        [RelayCommand]
        private void OpenProject()
        {
            if (!Utilities.Utilities.ConfirmSaveProject())
            {
                return;
            }

            // The focus service is told a menu dialog is open while the file picker runs, and is
            // reset afterwards. The cast yields null when the registered service is not a
            // WindowsFocusService, and both calls are then skipped.
            var fs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (fs != null) fs.SetIsMenu(true);
            var result = Utilities.Utilities.OpenVSSFile();
            if (fs != null) fs.SetIsMenu(false);

            // A null result means no file was chosen, so the title and project data stay as they
            // are.
            if (result == null)
            {
                return;
            }

            // Lower-casing makes the extension check case-insensitive. A simulation project opens
            // on page 1 when the 3D entry is visible and on page 2 otherwise. Unknown extensions
            // do not navigate but still update the title and send the reinitialise message.
            var ext = Path.GetExtension(result).ToLower();
            switch (ext)
            {
                case ".vsssim":
                    if (GlobalRecentlyOpenedService.Instance.Is3DSimVisibility == Visibility.Visible)
                    {
                        OnNavigate(1);
                    }
                    else
                    {
                        OnNavigate(2);
                    }
                    break;
                case ".vssos":
                    OnNavigate(2);
                    break;
                case ".vsscms":
                    OnNavigate(3);
                    break;
                default:
                    break;
            }

            // Example: a chosen path ending in demo.vssos navigates to page 2 and sets the title
            // to demo.
            TitleName = Path.GetFileNameWithoutExtension(result);
            //刷新工程数据
            WeakReferenceMessenger.Default.Send("existing", MessageToken.ReInitValues);
        }

        /// <summary>
        ///     Save
        /// </summary>
        [RelayCommand]
        private void Save()
        {
            // Save, SaveAs, Undo, Redo and the two panel toggles return silently while shortcut
            // keys are disabled. SaveCloud and the commands that open dialogs have no such check.
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                Utilities.Utilities.SaveVSSFile();
            }
        }

        /// <summary>
        ///     Save As
        /// </summary>
        [RelayCommand]
        private void SaveAs()
        {
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                Utilities.Utilities.SaveAsVSSFile();
            }
        }

        /// <summary>
        ///     SaveCloud
        /// </summary>
        [RelayCommand]
        private void SaveCloud()
        {
            Utilities.Utilities.UploadFile();
        }

        /// <summary>
        ///     LeftShowOrHide
        /// </summary>
        [RelayCommand]
        private void LeftShowOrHide()
        {
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                WeakReferenceMessenger.Default.Send("", MessageToken.FloatingWinShowOrHide_Left);
            }
        }

        /// <summary>
        ///     RightShowOrHide
        /// </summary>
        [RelayCommand]
        private void RightShowOrHide()
        {
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                WeakReferenceMessenger.Default.Send("", MessageToken.FloatingWinShowOrHide_Right);
            }
        }

        /// <summary>
        ///     ApplicationSetting
        /// </summary>
        [RelayCommand]
        private void OpenApplicationSetting()
        {
            PopWindowHelper.ShowDialogWindow(new ApplicationSettingRootPage());
        }

        /// <summary>
        /// Sets isControl for about 0.3 seconds using a one-shot DispatcherTimer that clears the
        /// flag and stops itself on its first tick. Overlapping calls each get their own timer, so
        /// the earliest one to fire clears the flag.
        /// </summary>
        private void Daleyd()
        {
            isControl = true;
            DispatcherTimer dtimer = new DispatcherTimer();
            dtimer.Interval = TimeSpan.FromSeconds(0.3);
            dtimer.Tick += (sender, e) =>
            {
                dtimer.Stop();
                isControl = false;
            };
            dtimer.Start();
        }

        /// <summary>
        /// Raised and lowered by Daleyd.
        /// </summary>
        private bool isControl;

        /// <summary>
        /// Win32 call used to bring the window of an already running helper tool to the front
        /// instead of starting a second instance.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        ///     Edit Undo
        /// </summary>
        [RelayCommand]
        private void Undo()
        {
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                UndoUtils.Undo();
            }
        }

        /// <summary>
        ///     Redo
        /// </summary>
        [RelayCommand]
        private void Redo()
        {
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                UndoUtils.Redo();
            }
        }

        /// <summary>
        ///     ShowShortcutList
        /// </summary>
        [RelayCommand]
        private void ShowShortcutList()
        {
            PopWindowHelper.ShowDialogWindow(new ShortcutListRootPage());
        }

        #endregion

        #region 工具菜单命令

        /// <summary>
        ///     Launch The Network Setup Software
        /// </summary>
        [RelayCommand]
        private void StartNWSetupApp()
        {
            var appName = "ProjectorNetworkSetupSoftware.exe";
            // The tool is looked up in the executable's folder, so a changed working directory
            // does not hide it.
            var appNameFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appName);
            // When the tool is not next to the executable nothing happens and no message is shown.
            if (File.Exists(appNameFullPath))
            {
                // ProcessName has no .exe suffix, so the tool name is compared without it, giving
                // ProjectorNetworkSetupSoftware. A process with that name from any folder counts
                // as already running.
                var existProc = Array.Find(Process.GetProcesses(),
                    p => string.Equals(p.ProcessName, appName.Split(".")[0], StringComparison.OrdinalIgnoreCase));

                if (existProc != null)
                {
                    SetForegroundWindow(existProc.MainWindowHandle);
                }
                else
                    try
                    {
                        // Launch failures are caught and ignored, so the user gets no feedback.
                        var startInfo = new ProcessStartInfo(appNameFullPath);
                        Process.Start(startInfo);
                    }
                    catch (Exception)
                    {
                    }
            }
        }

        /// <summary>
        ///     Launch the color adjustment plugin
        /// </summary>
        [RelayCommand]
        private void StartColorAdjustPlugin()
        {
            //启动CAP
            var appName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Lorvolin",
                "Visual Software Suite",
                "ColorAdjustment",
                "ColorAdjustment.exe");
            // Device list file the plugin depends on. It is checked only before a fresh launch,
            // not when focusing an instance that is already running.
            var geoDeviceListPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Lorvolin",
                "VisualSoftwareSuite",
                "Geo_DeviceList.dat");
            // The plugin must be installed under Program Files; otherwise an error dialog built
            // from three language texts is shown.
            if (File.Exists(appName))
            {
                var existProc = Array.Find(Process.GetProcesses(),
                    p => string.Equals(p.ProcessName, "ColorAdjustment", StringComparison.OrdinalIgnoreCase));

                if (existProc != null)
                {
                    SetForegroundWindow(existProc.MainWindowHandle);
                }
                else
                {
                    // Without the device list file the plugin is not launched and an error dialog
                    // is shown instead. Launch exceptions are swallowed as in StartNWSetupApp.
                    if (File.Exists(geoDeviceListPath))
                        try
                        {
                            var startInfo = new ProcessStartInfo(appName);
                            Process.Start(startInfo);
                        }
                        catch (Exception)
                        {
                        }
                    else
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                            LanguageUtils.GetLanguageText("EM_C_CAPFile_Error_Title"),
                            LanguageUtils.GetLanguageText("EM_C_CAPFile_Error_Cause") +
                            "\r\n" +
                            LanguageUtils.GetLanguageText("EM_C_CAPFile_Error_Approach"),
                            "");
                }
            }
            else
            {
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                    LanguageUtils.GetLanguageText("EM_C_CAPNotInstall_Error_Title"),
                    LanguageUtils.GetLanguageText("EM_C_CAPNotInstall_Error_Cause") +
                    "\r\n" +
                    LanguageUtils.GetLanguageText("EM_C_CAPNotInstall_Error_Approach"),
                    "");
            }
        }

        #endregion

        /// <summary>
        ///     License Management
        /// </summary>
        [RelayCommand]
        private void OpenLicenseManagement()
        {
            PopWindowHelper.ShowDialogWindow(new LicenseManagementSettingPage());
        }

        /// <summary>
        ///     Contact us
        /// </summary>
        [RelayCommand]
        private void Contactus()
        {
            PopWindowHelper.ShowDialogWindow(new SendFeedbackPage());
        }

        /// <summary>
        ///     Version
        /// </summary>
        [RelayCommand]
        private void ShowVersionInfo()
        {
            PopWindowHelper.ShowDialogWindow(new VersionInfoPage());
        }

        /// <summary>
        ///     Software License
        /// </summary>
        [RelayCommand]
        private void OpenLicense()
        {
            var licensePage = App.GetService<SoftwareLicensePage>();
            // App.GetService may return null, in which case nothing is shown.
            if (licensePage != null) PopWindowHelper.ShowDialogWindow(licensePage);
        }

        /// <summary>
        ///     Import Deprecated Schedule File
        /// </summary>
        [RelayCommand]
        private void ImportObsoleteSchedule()
        {
            // Marks a menu dialog as open and turns IsMenuWith3D off for the whole import. The
            // finally block restores both, even after an early return or a swallowed exception.
            var fs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (fs != null) fs.SetIsMenu(true);
            CommonGlobal.IsMenuWith3D = false;
            System.Windows.Forms.OpenFileDialog ofd = null;
            try
            {
                ofd = new System.Windows.Forms.OpenFileDialog
                {
                    Multiselect = false,
                    Filter = "All file(*.prjs;*.prj;*.cmt)|*.prjs;*.prj;*.cmt"
                };

                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // With Multiselect off only the first file is used; this length check guards the
                // indexing below.
                if (ofd.FileNames.Length == 0)
                {
                    return;
                }

                var paths = ofd.FileNames;
                // The extension is compared exactly as returned, without lower-casing, so for
                // example .PRJ matches none of the branches and nothing is imported.
                var extension = Path.GetExtension(paths[0]);
                if (extension == ".prjs")
                {
                    ImportManyPrj(paths[0]);
                }
                else if (extension == ".prj")
                {
                    ImportPrj(paths[0]);
                }
                else if (extension == ".cmt")
                {
                    // A .cmt import stops silently when the workspace already holds a folder named
                    // after the file; for example, schedule.cmt is skipped if a schedule folder
                    // exists.
                    var localFile = Path.GetFileNameWithoutExtension(paths[0]);
                    if (Directory.Exists(Path.Combine(ProjectManager.GetInstance().GetWorkspace(), localFile)))
                    {
                        return;
                    }

                    // ImportSaveConfigStart and ImportSaveConfigEnd bracket the import dialog. End
                    // is sent for every result string, but not when an exception jumps to the
                    // catch below.
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ImportSaveConfigStart);
                    // The import page returns its outcome as a string. Only Success and Error are
                    // acted on; any other value just ends the import.
                    var ret = (string)PopWindowHelper.ShowDialogWindowByResult(new CMSScheduleImportPage
                    {
                        schedulePath = ofd.FileNames[0]
                    });
                    if (ret == "Success")
                    {
                        // The refresh messages and the move to page 3 happen only when the success
                        // dialog returns false or null, not when it returns true.
                        if (!(new MessageBoxWindow(null, LanguageUtils.GetLanguageText("SM_CMS_SCR_Title"),
                                LanguageUtils.GetLanguageText("SM_CMS_SCR_Content"), string.Empty,
                                LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Success }.ShowDialog() ?? false))
                        {
                            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ImportMediaFile);
                            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ImportEditPlaylist);
                            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.RefreshAllTimetable);
                            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.RefreshPlayList);

                            OnNavigate(3);
                        }
                    }
                    else if (ret == "Error")
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_CmtErrorCode);
                    }
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ImportSaveConfigEnd);
                }
            }
            catch
            { }
            finally
            {
                // The dialog is disposed here because early returns and exceptions skip the rest
                // of the try block.
                if (ofd != null)
                {
                    ofd.Dispose();
                    ofd = null;
                }
                if (fs != null) fs.SetIsMenu(false);
                CommonGlobal.IsMenuWith3D = true;
            }
        }
        #endregion

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        private void SendMessageToFloatingWinShowSomthing(int navigateIndex)
        {
            // Every selection sends the index as a string to the floating windows and hides the
            // camera layout floating window. Only index 3 also refreshes the playlist, and only
            // exactly 4 notifies the schedule view. A larger index such as 5 sets the schedule
            // page flags without sending that message.
            string tmpIdx = navigateIndex.ToString();
            WeakReferenceMessenger.Default.Send(tmpIdx, MessageToken.FloatingWinShow);
            WeakReferenceMessenger.Default.Send("false", MessageToken.CameraLayoutFloatingWinShow);
            if (navigateIndex == 3)
            {
                SendPlayListMessage();
            }

            if (navigateIndex == 4)
            {
                SendScheduleMessage();
            }
        }

        protected override void OnActivated()
        {
            //更新mainwindow标题名
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetMainViewTitle, (o, m) =>
            {
                TitleName = m;
            });
            //左侧菜单栏的响应处理
            WeakReferenceMessenger.Default.Register<string[], string>(this, MessageToken.OnNavigationItem, (o, m) =>
            {
                // The payload is [index, title] and must have at least two entries. An index that
                // does not parse leaves displax at 0, so the handler navigates home; the title is
                // applied after navigation.
                int.TryParse(m[0], out var displax);
                OnNavigate(displax);
                TitleName = m[1];
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.NotifyLicenseColorAdjustPlugin, (o, m) =>
            {
                // The payload is unboxed as a bool, so any other type throws inside the handler.
                HasCAPLicense = (bool)m;
            });
        }

        private void NavigationItemVisibility(object is3DVisibility)
        {
            if ((bool)is3DVisibility)
            {
                Is3DSimVisibility = Visibility.Visible;
            }
            else
            {
                Is3DSimVisibility = Visibility.Collapsed;
            }

            // Pairs the SIM page index with the visibility just set, so OnNavigateCollapsed
            // receives both.
            var method = new EventHandlerEventArgs();
            method.NavigationIndex = (int)PageIndex.SIM;
            method.VisibilityType = Is3DSimVisibility;

            OnNavigateCollapsed(method);

            //Auto navigation home
            if (Is3DSimVisibility == Visibility.Collapsed)
            {
                // When the 3D page is hidden, the view is sent home, even if the 3D page is not
                // the current one.
                OnNavigate((int)PageIndex.HOME);
            }
        }

        private void SendPlayListMessage()
        {
            // Called from SendMessageToFloatingWinShowSomthing only when index 3 is selected.
            WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshPlayListFmp);
        }
    }
}
