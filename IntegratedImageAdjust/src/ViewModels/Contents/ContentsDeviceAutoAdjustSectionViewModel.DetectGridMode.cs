using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Buffers.Text;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Common.Interfaces;
using static LorviZa.Controller.ProjectorController;
using static System.Runtime.InteropServices.JavaScript.JSType;
using static System.Runtime.InteropServices.JavaScript.JSType.Number;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceAutoAdjustSectionViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// Backing field for the selected camera; FilterChecked and DirectionChecked look up the
        /// projector's filter state by this value, matched against PjObjId, not against a camera
        /// ID.
        /// </summary>
        [ObservableProperty]
        private string? _cameraIndex = string.Empty;
#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.Commands.cs
        /// <summary>
        /// Switching tabs turns the projector's shutter off so its image is visible; an unknown ID
        /// or a controller of another type is ignored.
        /// </summary>
        [RelayCommand]
        private void AutoAdjustTabItemClick(object parameter)
        {
            _projectManager = ProjectManager.GetInstance();
            if (parameter is string pjObjId)
            {
                // The "as" cast yields null when the controller is not a ProjectorController, so
                // the shutter call below is skipped instead of throwing.
                ProjectorController _pjController = _projectManager.GetController(ProjectManager.ControllerType.Projector, pjObjId) as ProjectorController;
                _pjController?.SetShutter(false);
            }
        }
#endif
        /// <summary>
        /// Maps the three filter checkboxes to a grid detection mode: all off gives 1, gray code
        /// with color gives 2, gray code with monochrome gives 3, all three on gives 4. Any other
        /// mix, such as color alone, falls through to 0.
        /// </summary>
        private int GetDetectGridMode(bool colorMode, bool Monochrome, bool graysCode)
        {
            int DetectGridMode = 0;
            if (graysCode == false && colorMode == false && Monochrome == false)
            {
                DetectGridMode = 1;
                return DetectGridMode;
            }
            if (graysCode == true && colorMode == true && Monochrome == false)
            {
                DetectGridMode = 2;
                return DetectGridMode;
            }
            if (graysCode == true && colorMode == false && Monochrome == true)
            {
                DetectGridMode = 3;
                return DetectGridMode;
            }
            if (graysCode == true && colorMode == true && Monochrome == true)
            {
                DetectGridMode = 4;
                return DetectGridMode;
            }
            return DetectGridMode;
        }

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.Commands.cs
        /// <summary>
        /// Runs grid detection and the check-point pass for one camera area, only while the camera
        /// info panel is shown.
        /// </summary>
        [RelayCommand]
        private void AutoAdjustTabIteSelection(object parameter)
        {
            if (parameter is CameraInfoArea cameraArea)
            {
                var contentArea = contentAreaOutlineObjectList.FirstOrDefault(b => b.PjObjId.Equals(cameraArea.PjObjID));
                // Looked up here but never read in this method.
                var filterstate = PjFilterState.Where(obj => obj.PjObjId.Equals(cameraArea.PjObjID)).FirstOrDefault();
                if (CameraInfoPanelVisibility == Visibility.Visible)
                {
                    // Detection runs on a worker thread so the UI stays responsive; the checkbox
                    // properties are read from that thread when the task starts.
                    Task.Run(() =>
                    {
                        var DetectGridMode = GetDetectGridMode(IsColorModeChecked, IsMonochromeChecked, IsGraycodeChecked);
                        // A nonzero result means failure; the check-point pass runs only after
                        // detection succeeds, so either failure leads to the same error dialog.
                        int result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, DetectGridMode, cameraArea.PjLayoutIndex);
                        if (result == 0)
                        {
                            result = _autoGeoBlendController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
                        }
                        // The results collection and the dialog are bound to the UI, so they must
                        // be updated on the dispatcher thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (result == 0)
                            {
                                // Rows are matched on CameraId against the projector object ID. If
                                // no row matches, FindIndex returns -1 and RemoveAt throws.
                                var index = CameraInfoOutPutResults.ToList().FindIndex(x => x.CameraId is not null && x.CameraId.Equals(cameraArea.PjObjID));
                                CameraInfoOutPutResults.RemoveAt(index);
                                // The row is removed first so the refreshed result can be put back
                                // at the same index, which keeps the row order.
                                CameraInfoOutPutResults = _autoAdjust.FMPShowDetectGridResult(cameraArea.PjObjID, CameraInfoOutPutResults, contentArea, index);
                                updateMsg();
                                UpdatAutoAdjustDetection();
                            }
                            else
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                            }
                        });
                    });
                }
            }
        }

#endif
#if false // left out: FilterChecked needs PjFilterState/SetAllCameraDefaultCurrent, defined nowhere (the copy in ContentsDeviceAutoAdjustSectionViewModel.Commands.cs is left out too); FilterOption is empty and its copy in ContentsDeviceAutoAdjustSectionViewModel.StatusAndResults.cs is left out; nothing binds their commands
        /// <summary>
        /// In the all-cameras mode (SettingCameraIndex 0) only the changed flag is worked out and
        /// applied to every camera. Otherwise the current projector's filter state is brought into
        /// line with the checkboxes.
        /// </summary>
        [RelayCommand]
        private void FilterChecked(object parameter)
        {
            var filterstate = PjFilterState.Where(obj => obj.PjObjId.Equals(_cameraIndex)).FirstOrDefault();
            if (SettingCameraIndex == 0)
            {
                if (filterstate is not null)
                {
                    // A change is any checkbox that differs from the stored state.
                    bool iscontentschange = !IsGraycodeChecked.Equals(filterstate.IsGrayGodeChecked) ||
                                       !IsColorModeChecked.Equals(filterstate.IsColorModeChecked) ||
                                              !IsMonochromeChecked.Equals(filterstate.IsMonochromeChecked);
                    if (iscontentschange)
                    {
                        filterstate.IsContentSchange = true;
                    }
                    else
                    {
                        filterstate.IsContentSchange = false;
                    }
                    SetAllCameraDefaultCurrent(filterstate);
                }
                return;
            }

            if (filterstate is not null)
            {
                // When the checkboxes match the stored state, the stored values and the checkboxes
                // are reset to the defaults. This can differ from what is stored now.
                if (IsGraycodeChecked == filterstate.IsGrayGodeChecked && IsColorModeChecked == filterstate.IsColorModeChecked && IsMonochromeChecked == filterstate.IsMonochromeChecked)
                {
                    filterstate.IsContentSchange = false;
                    filterstate.IsFMPFilterChecked = filterstate.IsDefaultFMPFilterChecked;
                    filterstate.IsMonochromeChecked = filterstate.IsDefaultMonochromeChecked;
                    filterstate.IsGrayGodeChecked = filterstate.IsDefaultGrayGodeChecked;
                    filterstate.IsColorModeChecked = filterstate.IsDefaultColorModeChecked;
                    IsMonochromeChecked = filterstate.IsDefaultMonochromeChecked;
                    IsGraycodeChecked = filterstate.IsDefaultGrayGodeChecked;
                    IsColorModeChecked = filterstate.IsDefaultColorModeChecked;
                }
                else
                {
                    filterstate.IsContentSchange = true;
                    // Any difference marks the filter as in use and keeps the new checkbox values
                    // as the projector's state.
                    filterstate.IsFMPFilterChecked = true;
                    filterstate.IsGrayGodeChecked = IsGraycodeChecked;
                    filterstate.IsColorModeChecked = IsColorModeChecked;
                    filterstate.IsMonochromeChecked = IsMonochromeChecked;
                }
            }

        }

        [RelayCommand]
        private void FilterOption(object parameter)
        {

        }

#endif
#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.StatusAndResults.cs
        /// <summary>
        /// Same flow as FilterChecked but for the eight X/Y direction flags, which are taken from
        /// the clicked result row.
        /// </summary>
        [RelayCommand]
        private void DirectionChecked(object parameter)
        {
            if (parameter is AutoAdjustPageContentModel results)
            {
                var filterstate = PjFilterState.Where(obj => obj.PjObjId.Equals(_cameraIndex)).FirstOrDefault();
                if (SettingCameraIndex == 0)
                {
                    if (filterstate is not null)
                    {
                        // Compares the row's flags with the current checkboxes; any mismatch marks
                        // the content as changed.
                        bool groupschage = results.Xo != IsXChecked || results.Xr != IsXRChecked || results.Xg != IsXGChecked || results.Xb != IsXBChecked ||
                                           results.Yo != IsYChecked || results.Yr != IsYRChecked || results.Yg != IsYGChecked || results.Yb != IsYBChecked
                                           ;
                        if (groupschage)
                        {
                            filterstate.IsContentSchange = true;
                        }
                        else
                        {
                            filterstate.IsContentSchange = false;
                        }
                        SetAllCameraDefaultCurrent(filterstate);
                    }
                    // The checkboxes take the row's values even when no filter state exists for
                    // the camera.
                    IsXRChecked = results.Xr;
                    IsXGChecked = results.Xg;
                    IsXBChecked = results.Xb;
                    IsYRChecked = results.Yr;
                    IsYGChecked = results.Yg;
                    IsYBChecked = results.Yb;
                    IsXChecked = results.Xo;
                    IsYChecked = results.Yo;
                    return;
                }

                if (filterstate is not null)
                {
                    // When everything matches, the row's default flags become the stored defaults,
                    // and the changed flag is cleared.
                    if (IsXChecked == results.Xo && IsYChecked == results.Yo &&
                        IsXRChecked == results.Xr && IsXGChecked == results.Xg && IsXBChecked == results.Xb &&
                        IsYRChecked == results.Yr && IsYGChecked == results.Yg && IsYBChecked == results.Yb)
                    {
                        filterstate.IsContentSchange = false;
                        filterstate.IsFMPFilterChecked = filterstate.IsDefaultFMPFilterChecked;
                        filterstate.IsDefaultXChecked = results.IsDefaultXChecked;
                        filterstate.IsDefaultYChecked = results.IsDefaultYChecked;
                        filterstate.IsDefaultXRChecked = results.IsDefaultXRChecked;
                        filterstate.IsDefaultXGChecked = results.IsDefaultXGChecked;
                        filterstate.IsDefaultXBChecked = results.IsDefaultXBChecked;
                        filterstate.IsDefaultYRChecked = results.IsDefaultYRChecked;
                        filterstate.IsDefaultYGChecked = results.IsDefaultYGChecked;
                        filterstate.IsDefaultYBChecked = results.IsDefaultYBChecked;
                        IsXRChecked = results.Xr;
                        IsXGChecked = results.Xg;
                        IsXBChecked = results.Xb;
                        IsYRChecked = results.Yr;
                        IsYGChecked = results.Yg;
                        IsYBChecked = results.Yb;
                        IsXChecked = results.Xo;
                        IsYChecked = results.Yo;
                    }
                    else
                    {
                        // On a mismatch the row's current flags are stored and the filter is
                        // marked as in use.
                        filterstate.IsContentSchange = true;
                        filterstate.IsFMPFilterChecked = true;
                        filterstate.IsXChecked = results.Xo;
                        filterstate.IsYChecked = results.Yo;
                        filterstate.IsXRChecked = results.Xr;
                        filterstate.IsXGChecked = results.Xg;
                        filterstate.IsXBChecked = results.Xb;
                        filterstate.IsYRChecked = results.Yr;
                        filterstate.IsYGChecked = results.Yg;
                        filterstate.IsYBChecked = results.Yb;
                        IsXRChecked = results.Xr;
                        IsXGChecked = results.Xg;
                        IsXBChecked = results.Xb;
                        IsYRChecked = results.Yr;
                        IsYGChecked = results.Yg;
                        IsYBChecked = results.Yb;
                        IsXChecked = results.Xo;
                        IsYChecked = results.Yo;
                    }
                }
            }
        }
#endif


#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.StatusAndResults.cs (this one is another version of the tab-selection detection)
        /// <summary>
        /// Same detection flow as tab selection, but it runs only while the first auto-adjust tab
        /// (index 0) is active, with no check on panel visibility.
        /// </summary>
        [RelayCommand]
        private void Zoom(object parameter)
        {
            if (parameter is CameraInfoArea cameraArea)
            {
                var contentArea = contentAreaOutlineObjectList.FirstOrDefault(b => b.PjObjId.Equals(cameraArea.PjObjID));
                if(this.AutoAdjustTabContentCurrentIndex is 0)
                {
                    Task.Run(() =>
                    {
                    var DetectGridMode = GetDetectGridMode(IsColorModeChecked, IsMonochromeChecked, IsGraycodeChecked);
                    int result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, DetectGridMode, cameraArea.PjLayoutIndex);
                    if (result == 0)
                    {
                        result = _autoGeoBlendController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (result == 0)
                        {
                            // A missing row gives -1 here as well, so RemoveAt would throw.
                            var index = CameraInfoOutPutResults.ToList().FindIndex(x => x.CameraId is not null && x.CameraId.Equals(cameraArea.PjObjID));
                            CameraInfoOutPutResults.RemoveAt(index);
                            CameraInfoOutPutResults = _autoAdjust.FMPShowDetectGridResult(cameraArea.PjObjID, CameraInfoOutPutResults, contentArea, index);
                            updateMsg();
                            UpdatAutoAdjustDetection();
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                        }
                    });
                });
                }
            }
        }
#endif
    }
}
