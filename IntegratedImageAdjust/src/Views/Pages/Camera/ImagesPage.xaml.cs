/*
 * Code-behind for a camera exposure page that is opened from other adjustment pages and later
 * returns to them. The caller sets BackToPage and Type, and their setters push back-button
 * visibility, color or black mode, exposure type and the title into the ImagePageViewModel. On
 * load the page refreshes the view model and, when there is a page to return to and the exposure
 * type is not AutoAdjust, shows a live graph panel for the camera inside the GeomtryPage. The
 * close button tells the return page that it is coming back from here, in some cases captures an
 * image or restores earlier settings, marks the camera's layout entry as exposure-done and
 * navigates back. Messenger registrations switch color or black mode and rebuild the title when
 * the language text changes.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Views.Windows;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.AutoAdjust;
using LorviZa.Views.Pages.Contents;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.Camera
{
    /// <summary>
    /// ImagesPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ImagesPage : UiPage, IDisposable
    {
        /// <summary>
        /// Created in the constructor before InitializeComponent, so XAML bindings find it as the
        /// DataContext and the property setters below can use it.
        /// </summary>
        public ImagePageViewModel _vm;
        /// <summary>
        /// Fetched from the App service container on the first load that needs it, and reused on
        /// later loads.
        /// </summary>
        private CameraSettingsGraph graphPanel;

        /// <summary>
        /// Page navigated to when closing. Setting null hides the back button and any page shows
        /// it, through string visibility values on the view model, so this setter needs _vm to
        /// exist.
        /// </summary>
        public Page BackToPage
        {
            set
            {
                _backToPage = value;
                if (value == null)
                {
                    _vm.BackBtnVisibility = "Hidden";
                }
                else
                {
                    _vm.BackBtnVisibility = "Visible";
                }
            }
            get
            {
                return _backToPage;
            }
        }
        private Page _backToPage;

        /// <summary>
        /// Selects the adjustment mode. 2 shows the color/black tab in color mode; 0 is color with
        /// AutoAdjust; 4 is color with Smoothly; 3 is color and leaves ExposureType as it was; any
        /// other value, such as 1, is black with Manual. Each set also rebuilds the title.
        /// </summary>
        public int Type
        {
            set
            {
                _type = value;
                if (value == 2)
                {
                    _vm.ColorOrBlack = true;
                    _vm.ColorBlackTabVisibility = "Visible";
                }
                else
                {
                    _vm.ColorBlackTabVisibility = "Hidden";
                    switch (value)
                    {
                        case 0:
                        case 3:
                        case 4:
                            _vm.ColorOrBlack = true;
                            // Type 3 falls through here without touching ExposureType, so it keeps
                            // the view model's current value.
                            if (value == 0)
                            {
                                _vm.ExposureType = ExposureType.AutoAdjust;
                            }
                            else
                            {
                                if (value == 4)
                                {
                                    _vm.ExposureType = ExposureType.Smoothly;
                                }
                            }
                            break;
                        default:
                            _vm.ColorOrBlack = false;
                            _vm.ExposureType = ExposureType.Manual;
                            break;
                    }
                }
                // Title text depends only on the type number, so it is refreshed on every set, not
                // only when the value changes.
                SetAdjustTitleWithType(value);
            }
            get
            {
                return _type;
            }
        }
        private int _type;

        /// <summary>
        /// Set by the close handler so that Unloaded can tell a close-button navigation apart from
        /// other unloads; Unloaded resets it each time.
        /// </summary>
        private bool _closeBtnClicked;

        public ImagesPage()
        {
            _vm = new ImagePageViewModel();
            DataContext = _vm;
            InitializeComponent();
            // Backing fields are set directly, bypassing the setters, so the view model's tab and
            // back-button values are not changed at construction; the default type is 2.
            _type = 2;
            _backToPage = null;

            // Only messages carrying this page's ObjectId are applied: segment 0 selects color and
            // any other segment selects black.
            WeakReferenceMessenger.Default.Register<CameraPageRequestMessage>(this, (o, m) =>
            {
                if (m.ObjectId == _vm.ObjectId)
                {
                    if (m.SegmentIndex == 0)
                    {
                        _vm.ColorOrBlack = true;
                    }
                    else
                    {
                        _vm.ColorOrBlack = false;
                    }
                }
            });

            // A language change rebuilds the title for the current Type, since the title is
            // assembled from localized text.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                NeedUpdateLangText();
            });
        }

        /// <summary>
        /// Deactivates the view model and detaches it from the page so bindings stop using it.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }

        #region Event methods
        /// <summary>
        ///  ページが表示されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model data is refreshed first so the exposure switch and ObjectId read
            // below are current.
            _vm.UpdateShowData();
            // The exposure switch and live graph apply only when the page was opened from another
            // page.
            if (_backToPage != null)
            {
                if (Type != 2)
                {
                    // change is true for the color types 0, 3 and 4 and false otherwise; type 2
                    // skips this call, leaving the user's tab choice in place.
                    bool change = (Type == 0 || Type == 3 || Type == 4);
                    _vm.SwitchExposureSetting(change);
                }
                // Type 0 sets AutoAdjust, so that mode never shows the live graph.
                if (_vm.ExposureType != Model.ExposureType.AutoAdjust)
                {
                    if (graphPanel == null)
                    {
                        graphPanel = App.GetService<CameraSettingsGraph>();
                    }
                    // The lookup goes through MasterDataManager by ObjectId; the as cast yields
                    // null when the object is not a CameraObject.
                    CameraObject cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId) as CameraObject;
                    try
                    {
                        if (cameraInfo != null)
                        {
                            var parentPage = App.GetService<GeomtryPage>();
                            if (parentPage != null && graphPanel != null)
                            {
                                parentPage.ShowPanel(graphPanel);
                                graphPanel.ObjectId = cameraInfo.ObjId;
                                // Live view starts with true only for GiGE cameras.
                                graphPanel.StartLive(cameraInfo.CameraInfo.DeviceType == Model.CameraTypes.GiGE);
                            }
                        }
                        else
                        {
                            // Caught just below, so a missing camera is only logged and the page
                            // stays shown without a graph.
                            throw new InvalidOperationException("ImagesPage.xaml.cs UiPage_Loaded cameraInfo is null");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Work on close depends on ExposureType and on the concrete type of _backToPage; every
        /// path ends by navigating back to _backToPage.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Set first, before navigation triggers Unloaded, so the Type 3 handling in
            // UiPage_Unloaded is skipped.
            _closeBtnClicked = true;
            Model.BaseObject currentObject = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId);

            Model.CameraObject cameraInfo = currentObject as Model.CameraObject;
            if (cameraInfo != null)
            {
                // With no ContentAreaID, only the ContentsBlackLevelPanel return page is flagged,
                // and no capture or layout update takes place.
                if (!string.IsNullOrEmpty(_vm.ContentAreaID))
                {
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ContentAreaID) is Model.ContentsOutlineObject)
                    {
                        CameraController camController;
                        Model.ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ContentAreaID) as Model.ContentsOutlineObject;
                        try
                        {
                            if (contentArea != null && cameraInfo != null)
                            {
                                // ret is the camera's position in the content area's layout list;
                                // it selects the controller, the layout entry marked below, and
                                // the folder number for captured images.
                                int ret = contentArea.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(currentObject.ObjId));
                                camController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentArea.CamLayoutInfo.CamLayoutList[ret].CameraID);
                                // AutoAdjust (type 0) flags the projector or camera auto-adjust
                                // page, then restores the saved manual settings under a progress
                                // dialog when there are any.
                                if (_vm.ExposureType == ExposureType.AutoAdjust)
                                {
                                    // プロジェクタ自動微調整の関連処理
                                    Contents.ContentAreaProjectorAutoAdjustPage page1 = _backToPage as Contents.ContentAreaProjectorAutoAdjustPage;
                                    if (page1 != null)
                                    {
                                        page1.IsFromImagesPage = true;
                                    }
                                    else
                                    {
                                        // カメラ自動微調整の関連処理
                                        ContentsDeviceAutoAdjustSection page2 = _backToPage as ContentsDeviceAutoAdjustSection;
                                        if (page2 != null)
                                        {
                                            page2.IsFromImagesPage = true;
                                        }
                                    }

                                    if (_vm.ManualAdjustmentOldSettings != null)
                                    {
                                        ProgressBarWindow.ShowDialog(() =>
                                        {
                                            camController.ManualAdustmentoEndExposureColorOnsite(contentArea, _vm.ManualAdjustmentOldSettings);
                                        });
                                    }
                                }
                                else
                                {
                                    // プロジェクタ色合わせの関連処理
                                    ProjectorAutoAdjustColorMatchingPage page1 = _backToPage as ProjectorAutoAdjustColorMatchingPage;
                                    // Outside AutoAdjust the return page type decides: color
                                    // matching and camera black-level pages are only flagged,
                                    // while the projector black-level panel also captures a fresh
                                    // image.
                                    if (page1 != null)
                                    {
                                        page1.IsFromImagesPage = true;
                                    }
                                    else
                                    {
                                        // プロジェクタ黒レベルらしさの関連処理
                                        ProjectorContentsBlackLevelPanel page2 = _backToPage as ProjectorContentsBlackLevelPanel;
                                        if (page2 != null)
                                        {
                                            if (page2.adjustPanel != null)
                                            {
                                                ProjectorContentsAdjustPanelViewModel? projectorContentsAdjustPanelViewModel = page2.adjustPanel.DataContext as ProjectorContentsAdjustPanelViewModel;
                                                if (projectorContentsAdjustPanelViewModel != null)
                                                {
                                                    string workspace = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;
                                                    // With ret 0 the folder is workspace\<content area
                                                    // ObjId>\testK\Cam001; with ret 11 it is Cam012.
                                                    string outputPath = workspace + string.Format("\\testK\\Cam{0}", (ret + 1).ToString("000"));

                                                    // The lambda creates the folder if needed, then
                                                    // appends the file name to the captured outputPath,
                                                    // so once it has run the path used below names
                                                    // Exposure_image.jpg.
                                                    ProgressBarWindow.ShowDialog(null, () =>
                                                    {
                                                        if (!Directory.Exists(outputPath))
                                                        {
                                                            Directory.CreateDirectory(outputPath);
                                                        }
                                                        outputPath += "\\Exposure_image.jpg";
                                                        camController.Capture(outputPath);
                                                    });

                                                    // An existing entry for this camera gets the new
                                                    // image path; otherwise a new entry is added with
                                                    // the camera's name.
                                                    if (projectorContentsAdjustPanelViewModel.AutoAdjustCameraInfo.Any(x => x.CameraID.Equals(_vm.ObjectId)))
                                                    {
                                                        // 一回目取得した画像ファイルがあれば
                                                        projectorContentsAdjustPanelViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(_vm.ObjectId)).ResultImagePath = outputPath;
                                                    }
                                                    else
                                                    {
                                                        // なければ
                                                        projectorContentsAdjustPanelViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea { CameraID = _vm.ObjectId, CameraName = currentObject.ObjName, ResultImagePath = outputPath });
                                                    }
                                                }
                                            }
                                            else if (page2._blackLevelAdjustPanel != null)
                                            {
                                                ProjectorContentsBlackLevelAdjustPanelViewModel? projectorContentsBlackLevelAdjustPanelViewModel = page2._blackLevelAdjustPanel.DataContext as ProjectorContentsBlackLevelAdjustPanelViewModel;
                                                if (projectorContentsBlackLevelAdjustPanelViewModel != null)
                                                {
                                                    string workspace = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;
                                                    string outputPath = workspace + string.Format("\\testK\\Cam{0}", (ret + 1).ToString("000"));

                                                    ProgressBarWindow.ShowDialog(null, () =>
                                                    {
                                                        if (!Directory.Exists(outputPath))
                                                        {
                                                            Directory.CreateDirectory(outputPath);
                                                        }
                                                        outputPath += "\\Exposure_image.jpg";
                                                        camController.Capture(outputPath);
                                                    });

                                                    // Unlike the adjust panel above, this list is only
                                                    // updated when the camera already has an entry;
                                                    // nothing is added.
                                                    if (projectorContentsBlackLevelAdjustPanelViewModel.AutoAdjustCameraInfo.Any(x => x.CameraID.Equals(_vm.ObjectId)))
                                                    {
                                                        // 一回目取得した画像ファイルがあれば
                                                        projectorContentsBlackLevelAdjustPanelViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(_vm.ObjectId)).ResultImagePath = outputPath;
                                                    }
                                                    projectorContentsBlackLevelAdjustPanelViewModel.isBlackLevelToImagePageBack = true;
                                                }
                                            }

                                            // The panel's own view model is always flagged as
                                            // returning from this page; if it is missing, the
                                            // exception below leads to the error dialog.
                                            var projectorContentsBlackLevelPanelViewModel = page2.DataContext as ProjectorContentsBlackLevelPanelViewModel;
                                            if (projectorContentsBlackLevelPanelViewModel == null)
                                            {
                                                throw new InvalidOperationException("ImagesPage.xaml.cs CloseButton_Click blackLevelViewModel is null");
                                            }
                                            projectorContentsBlackLevelPanelViewModel.isBlackLevelToImagePageBack = true;
                                        }
                                        else
                                        {
                                            // カメラ黒レベルらしさの関連処理
                                            ContentsBlackLevelPanel page3 = _backToPage as ContentsBlackLevelPanel;
                                            if (page3 != null)
                                            {
                                                page3.IsFromImagesPage = true;
                                            }
                                        }
                                    }
                                }

                                // The layout entry is marked exposure-done with its results
                                // cleared, then RefreshCamtoPjBindingInfo is sent with this
                                // camera's ObjectId.
                                contentArea.CamLayoutInfo.CamLayoutList[ret].IsExposureGridDone = true;
                                contentArea.CamLayoutInfo.CamLayoutList[ret].ExposureResults = "";

                                WeakReferenceMessenger.Default.Send(_vm.ObjectId, MessageToken.RefreshCamtoPjBindingInfo);
                            }
                            else
                            {
                                throw new InvalidOperationException("ImagesPage.xaml.cs CloseButton_Click contentArea is null");
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            // The error dialog runs on the UI dispatcher; choosing the GL_End
                            // button (false) shuts the application down, while continuing or
                            // closing it logs the error and still navigates back.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                bool? dialogResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));

                                if (dialogResult.HasValue && dialogResult == false)
                                {
                                    Application.Current.Shutdown();
                                }
                            });

                            LogUtils.Error(ex);
                        }
                    }
                }
                else
                {
                    // カメラ黒レベルらしさの関連処理
                    ContentsBlackLevelPanel page1 = _backToPage as ContentsBlackLevelPanel;
                    if (page1 != null)
                    {
                        page1.IsFromImagesPage = true;
                    }
                }
            }
            // Reached on every path, including after a caught error when the user chose to
            // continue.
            NavigationService.Navigate(_backToPage);
        }

        /// <summary>
        /// 2 gives GL_ManualSetup; 0 and 4 append GL_Color in parentheses; 1 appends GL_Black;
        /// every other value, including 3, uses the O_PJ_AZS_ExposureSettingsManual text.
        /// </summary>
        private void SetAdjustTitleWithType(int adjustType)
        {
            string title = "";
            if (adjustType == 2)
            {
                title = LanguageUtils.GetLanguageText("GL_ManualSetup");
            }
            else if (adjustType == 0 || adjustType == 4)
            {
                title = LanguageUtils.GetLanguageText("GL_ManualSetup") + "(" + LanguageUtils.GetLanguageText("GL_Color") + ")";
            }
            else if (adjustType == 1)
            {
                title = LanguageUtils.GetLanguageText("GL_ManualSetup") + "(" + LanguageUtils.GetLanguageText("GL_Black") + ")";
            }
            else
            {
                title = LanguageUtils.GetLanguageText("O_PJ_AZS_ExposureSettingsManual");
            }
            // Both title blocks get the same text, so whichever one the layout shows is current.
            TitleGigE.Text = title;

            TitleNikon.Text = title;
        }

        private void NeedUpdateLangText()
        {
            SetAdjustTitleWithType(Type);
        }

        /// <summary>
        /// ページの表示が閉じた時に、メッセージを通知する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // For type 3, an unload not caused by the close button still navigates back and sends
            // ManualExposureUnLoaded with an empty payload.
            if (Type == 3 && !_closeBtnClicked)
            {
                NavigationService.Navigate(_backToPage); // ←NavigationService.GoBackでうまく動かなかったのでこの方法をとっている
                WeakReferenceMessenger.Default.Send("", MessageToken.ManualExposureUnLoaded);
            }
            // Reset so the next close-button check starts clean.
            _closeBtnClicked = false;
        }
        #endregion
    }
}
