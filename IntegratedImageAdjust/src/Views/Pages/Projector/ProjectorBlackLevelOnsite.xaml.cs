/*
 * Code-behind for a projector page that edits per-pixel blending data through a
 * ProjectorBlackLevelOnsiteViewModel built from the owning ProjectorEdgeBlendingOnsite page.
 * Slider drag events mark the view model as changing, and the data is regenerated and sent only
 * when the drag ends. While loaded, the page listens for the ImportPrjEnd message so it can
 * refresh itself, and it shows the shared edge-blending panel inside the geometry page. The reset
 * button writes a generated PNG, uploads it three times as free-shape data and copies it over the
 * stored images. The reload button clears the history, deletes the stored file and rebuilds the
 * individual data.
 */
using Microsoft.Extensions.DependencyInjection;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.ProjectorOnsite;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using IIAController.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// Interaction logic for ProjectorBlackLevelOnsite.xaml
    /// </summary>
    public partial class ProjectorBlackLevelOnsite : Page
    {
        /// <summary>
        /// Public so other code can reach the view model; it is also the page's DataContext.
        /// </summary>
        public LorviZa.ViewModels.ProjectorOnsite.ProjectorBlackLevelOnsiteViewModel _vm;
        /// <summary>
        /// Both panel fields are resolved from the application's service container in Page_Loaded,
        /// not in the constructor.
        /// </summary>
        private GeomtryPage geomtryPage;
        private ProjectorEdgeBlendingPanelOnsite geoAdjustGridPanel;
        public ProjectorBlackLevelOnsite(ProjectorEdgeBlendingOnsite projectorEdgeBlendingOnsite)
        {
            // DataContext is set before InitializeComponent, so XAML bindings already see the view
            // model when the markup loads.
            _vm = new ProjectorBlackLevelOnsiteViewModel(projectorEdgeBlendingOnsite);
            this.DataContext = _vm;
            InitializeComponent();
        }

        private void rgbSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The flag stays true for the whole drag, until DragCompleted clears it.
            _vm._isRgbChanging = true;
        }

        private void rgbSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Order matters: the individual data is rebuilt from the final slider value first,
            // then the flag is cleared, then the data is sent once.
            _vm._edgeBlendingPanel.MakeIndividualData();
            _vm._isRgbChanging = false;
            _vm.SendDataMode();
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled in the preview phase stops it from reaching the
            // ComboBox, so scrolling over it cannot change the selection.
            e.Handled = true;
        }

        /// <summary>
        /// The page unregisters before registering because WeakReferenceMessenger throws if the
        /// same recipient registers twice for one token, and Loaded can fire again after the page
        /// is navigated back to.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // PJ charge weakrefmessenger
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
            // PJ settings include adjust data
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportPrjEnd, (o, p) =>
            {
                RefreshPage();
            });
            // The panel is shown only when both services resolve; otherwise nothing is displayed
            // and no error is logged.
            geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<ProjectorEdgeBlendingPanelOnsite>();
            geomtryPage = IntegratedImageAdjust.App.GetService<GeomtryPage>();
            if (geomtryPage is not null && geoAdjustGridPanel is not null)
            {
                geomtryPage.ShowPanel(geoAdjustGridPanel);
            }
        }

        // PJeBT charge weakrefmessenger
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the registration in Page_Loaded, so an unloaded page stops reacting to
            // project imports.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }

        // PJeBT include adjust data
        private void RefreshPage()
        {
            // The exception is thrown and caught at once, only to log it with location info; the
            // page is then left unrefreshed.
            if (_vm._edgeBlendingPage == null)
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_vm._edgeBlendingPage is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            _vm._edgeBlendingPage.RefreshPage();
            // Runs only after the edge-blending page has refreshed its own data, so the reloaded
            // content shows the imported values.
            this.NavigationService.Refresh();
        }

        private void SliderSolidRed_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The undo snapshot is taken on mouse down, before the slider changes the value.
            _vm.GetUndoOldData();
        }

        private void BLDataResetButton_Click(object sender, RoutedEventArgs e)
        { 
            // The dialog returns bool?; null and false both count as cancel.
            bool? warningResult = MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
                LanguageUtils.GetLanguageText("WM_O_PJ_Blend_Black_Reset_Title"),
                LanguageUtils.GetLanguageText("WM_O_PJ_Blend_Black_Reset_Msg"),
                LanguageUtils.GetLanguageText("GL_OK"),
                LanguageUtils.GetLanguageText("GL_Cancel"));
            if (!warningResult.GetValueOrDefault())
            {
                return;
            }
            // All work runs under the progress dialog; the panel update below is dispatched back
            // to the UI thread.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // read dummy byte array
                ProjectorObject pj = MasterDataManager.Default.GetObject(_vm.ObjectId) as ProjectorObject;
                if (pj != null)
                {
                    // The PNG is cached in the projector's object space and generated only when
                    // missing, at the projector's resolution.
                    string binPath = ProjectManager.GetInstance().GetObjectSpace(pj) + "blacklevel_reset.png";
                    // make dummy data
                    if (File.Exists(binPath) == false)
                    {
                        OpencvUtilController opencvUtilController = new OpencvUtilController();
                        int width = (int)pj.ProjectorInfo.ResolutionWidth;
                        int height = (int)pj.ProjectorInfo.ResolutionHeight;
                        opencvUtilController.CreateBlackLevelResetPng(width, height, binPath);
                    }
                    
                    // convert to FmpCgi data
                    IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();
                    // Three identical FREESHAPE entries go in, one for each of R, G and B.
                    IIAFmpCgiData iIAFmpCgiData = new IIAFmpCgiData();
                    iIAFmpCgiData.DataType = FmpCgiDataTypes.FREESHAPE;
                    iIAFmpCgiData.Data = File.ReadAllBytes(binPath);
                    fmpCgiContent.FmpCgiDataList.Add(iIAFmpCgiData);
                    // R/G/B use same data
                    IIAFmpCgiData iIAFmpCgiData1 = new IIAFmpCgiData();
                    iIAFmpCgiData1.DataType = FmpCgiDataTypes.FREESHAPE;
                    iIAFmpCgiData1.Data = File.ReadAllBytes(binPath);
                    fmpCgiContent.FmpCgiDataList.Add(iIAFmpCgiData1);
                    // R/G/B use same data
                    IIAFmpCgiData iIAFmpCgiData2 = new IIAFmpCgiData();
                    iIAFmpCgiData2.DataType = FmpCgiDataTypes.FREESHAPE;
                    iIAFmpCgiData2.Data = File.ReadAllBytes(binPath);
                    fmpCgiContent.FmpCgiDataList.Add(iIAFmpCgiData2);
                    // upload to projector
                    ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _vm.ObjectId) as ProjectorController;
                    if (controller != null)
                    {
                        // The target slot is EdgeBlendingIdx minus 3. For example, index 4 uploads
                        // to slot 1 and writes bl_freeshape1.png below. If no controller is found,
                        // the upload is skipped but the local files are still overwritten.
                        controller.UploadFreeShapeData(fmpCgiContent, _vm.EdgeBlendingIdx - 3, FmpCgiDataTypes.FREESHAPE);
                    }

                    // copy to adjust data image
                    string path = ProjectManager.GetInstance().GetObjectSpace(pj) + $"bl_freeshape{_vm.EdgeBlendingIdx - 3}.png";
                    // The overwrite flag replaces any earlier adjust image with the same name.
                    File.Copy(binPath, path, true);
                    // copy to edgeblending panel image
                    if (_vm._ebAdjustData != null)
                    {
                        // ImagePath is taken as relative to the object space.
                        string filePath = ProjectManager.GetInstance().GetObjectSpace(pj) + _vm._ebAdjustData.ImagePath;
                        File.Copy(binPath, filePath, true);
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("_vm._ebAdjustData is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    // reload panel image
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (_vm._edgeBlendingPanel != null)
                        {
                            // The panel reloads its background from the file that was just
                            // overwritten.
                            _vm._edgeBlendingPanel.SetBackgroundImage(true);
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("_vm._edgeBlendingPanel is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    });
                }
            });
        }

        private void BLDataReloadButton_Click(object sender, RoutedEventArgs e)
        {
            // This method does no work when the object is not a ProjectorObject.
            var pj = MasterDataManager.Default.GetObject(_vm.ObjectId) as ProjectorObject;

            if (pj != null)
            {
                //ObservableCollectionEHN<PjAdjustData>で保持しているデータをクリアする
                pj.AdjustInfo.PjEbHistory.PjadjustDataList.Clear();

                // The history list is cleared first. The file deletion and rebuild happen only
                // when the adjust data, the panel and the view model all exist.
                if (_vm != null && _vm._ebAdjustData != null && _vm._edgeBlendingPanel != null)
                {
                    // Here the slot comes from ControlMode minus 3 rather than EdgeBlendingIdx,
                    // but the file is named the same way as in the reset handler.
                    string path = ProjectManager.GetInstance().GetObjectSpace(pj) + $"bl_freeshape{_vm._ebAdjustData.EbSetting.ControlMode - 3}.png";
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    if (_vm._edgeBlendingPage != null)
                    {
                        _vm._edgeBlendingPage.RefreshPage();
                        // Rebuilding the individual data runs under a progress dialog after the
                        // page refresh, so it works on the refreshed state.
                        ProgressBarWindow.ShowDialog( () =>
                        {
                            _vm._edgeBlendingPanel.MakeIndividualData();
                        });
                    }
                }
            }
        }
    }
}
