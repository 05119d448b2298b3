/*
 * Hosts a draggable window for editing the mask polygons of one camera and projector entry, kept
 * in sync between a zoomable grid and a data grid. The constructor copies display values from the
 * given CameraInfoArea into a new view model and keeps that area for later master-data lookups. On
 * load, the stored filter list is turned into one polygon per filter, chosen by FilterOptionType.
 * The adapt button walks the same lookup path, clears that list and refills it from the grid's
 * polygon points, then closes. The zoom grid's selection and the data grid's selection are each
 * forwarded to the other through the view model's FilterSelcetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using LorviZa.Controls;
using LorviZa.ViewModels.Camera;
using Wpf.Ui.Controls;
using LorviZa.Services;
using GarvoLio.Data;
using LorviZa.Utilities;
using System.Windows.Threading;
using static LorviZa.ViewModels.Camera.FilterOptionPageViewModel;
using LorviZa.Model;
using IIAController;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;

namespace LorviZa.Views.Pages.Camera
{
    /// <summary>
    /// FilterOptionPage.xaml の相互作用ロジック
    /// </summary>
    public partial class FilterOptionPage : UiWindow
    {
        /// <summary>
        /// Kept so that adapt and load can find the master object and layout through its ids and
        /// indexes after construction.
        /// </summary>
        private CameraInfoArea _cameraInfoArea;
        /// <summary>
        /// Read only in page_Loaded and adaptButton_Click, so a caller must set it before the
        /// window loads; Onsite is used when it is left unset.
        /// </summary>
        public FilterOptionPageViewModel.FilterOptionTypes FilterOptionType = FilterOptionTypes.Onsite;
        private FilterOptionPageViewModel _vm;
        /// <summary>
        /// Set to 1 each time the adapt handler closes the window, on its failure paths too; the
        /// close button leaves it unchanged, so it stays 0 unless set elsewhere.
        /// </summary>
        public int ButtonResult { get; set; }
        public FilterOptionPage(LorviZa.ViewModels.Camera.CameraInfoArea cameraInfoArea)
        {
            _vm = new FilterOptionPageViewModel();

            // Any press-and-move on a part of the window that is not a Control drags the window,
            // so buttons, sliders and grids keep their own mouse handling.
            MouseMove += (s, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource is not Control)
                {
                    DragMove();
                }
            };

            InitializeComponent();
            DataContext = this._vm;
            zoomGrid.selectDataGrid += ZoomGrid_selectDataGrid;
            // Only display values are copied here; the filter data itself is read from master data
            // in page_Loaded.
            _vm.Progress = cameraInfoArea.Progress;
            _vm.ResultImagePath = cameraInfoArea.ResultImagePath;
            _vm.CsvValidPoint = cameraInfoArea.CsvValidPoint;
            _vm.SymbolIconColor = cameraInfoArea.SymbolIconColor;
            _vm.TextColor = cameraInfoArea.TextColor;

            _cameraInfoArea = cameraInfoArea;
        }
        private void ZoomGrid_selectDataGrid(object sender, string e)
        {
            // The zoom grid raises the tag string of the polygon picked on it; the polygon whose
            // Tag text matches becomes the selected row, or null when none matches.
            _vm.FilterSelcetValue = _vm.FilterBezierPolygons.FirstOrDefault(x => { return e.Equals(x.FilterBezierPolygon.Tag.ToString());  });
        }
        private void zoomInButtion_Click(object sender, RoutedEventArgs e)
        {
            if (slider != null)
            {
                // Steps by exactly one tick and refuses a step that would pass the maximum instead
                // of clamping: with SliderValue 9.5, TickFrequency 1 and Maximum 10, 10.5 > 10 so
                // the value stays at 9.5.
                if(_vm.SliderValue + slider.TickFrequency > slider.Maximum)
                {
                    return;
                }
                _vm.SliderValue = _vm.SliderValue + slider.TickFrequency;
            }           
        }
        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            if (slider != null)
            {
                // Mirrors the zoom-in guard: a step that would go below Minimum is dropped rather
                // than clamped.
                if (_vm.SliderValue - slider.TickFrequency < slider.Minimum)
                {
                    return;
                }
                _vm.SliderValue = _vm.SliderValue - slider.TickFrequency;
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void adaptButton_Click(object sender, RoutedEventArgs e)
        {

            List<IIAPointFilterInfo> filterList = null;
            // The same master object is cast to a different type per mode: ContentsOutlineObject
            // for Onsite and OnsiteProjector, ContentsOutlineSimObject for Simulation.
            var masterObj = (IIAController.Controller.MasterDataManager.Default.GetObject(_cameraInfoArea.ContentOutlineObjId));
            if (FilterOptionType == FilterOptionTypes.Onsite)
            {
                // Onsiteの場合実cameraから取得
                filterList = ((Model.ContentsOutlineObject)masterObj).PjLayoutInfo.PjLayoutList[_cameraInfoArea.PjLayoutIndex].FilterList;
            }
            else if (FilterOptionType == FilterOptionTypes.Simulation)
            {
                // シミュレーションはPJ直下から取得
                ContentsOutlineSimObject sim = (ContentsOutlineSimObject)masterObj;
                // Stays null unless a camera layout matches and holds an entry for this projector
                // object.
                Model.PjFilterState pjFilter = null;
                // Only the first camera layout with a matching CameraID is searched. If no camera
                // matches, or the matching camera has no entry for this projector, pjFilter stays
                // null and the null check catches it.
                for (int i = 0; i < sim.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (sim.CamLayoutInfo.CamLayoutList[i].CameraID == _cameraInfoArea.CameraID)
                    {
                        pjFilter = (sim.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(obj => obj.PjObjId.Equals(_cameraInfoArea.PjObjID)));
                        break;
                    }
                }
                try
                {
                    if (pjFilter == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"PjFilter is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    ButtonResult = 1;
                    Close();
                    return;
                }
                filterList = pjFilter.FilterList;
            }
            else if (FilterOptionType == FilterOptionTypes.OnsiteProjector)
            {
                ContentsOutlineObject content = (ContentsOutlineObject)masterObj;
                // Same lookup as the Simulation branch, but over the camera layouts of a
                // ContentsOutlineObject: the first layout with a matching CameraID is used, and a
                // missing projector entry leaves pjFilter null.
                Model.PjFilterState pjFilter = null;

                for (int i = 0; i < content.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (content.CamLayoutInfo.CamLayoutList[i].CameraID == _cameraInfoArea.CameraID)
                    {
                        pjFilter = (content.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(obj => obj.PjObjId.Equals(_cameraInfoArea.PjObjID)));
                        break;
                    }
                }

                try
                {
                    if (pjFilter == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"PjFilter is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    ButtonResult = 1;
                    Close();
                    return;
                }
                filterList = pjFilter.FilterList;
            }
            // In every mode, reaching this point with no list to write into logs the error and
            // closes the window without changing any filter data.
            try
            {
                if (filterList == null)
                { 
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"filterList is null"));

                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                ButtonResult = 1;
                Close();
                return;
            }
            // The list obtained from the master object is emptied and refilled in place rather
            // than replaced, so its entries follow the order of FilterBezierPolygons.
            filterList.Clear();
            for (int i = 0; i < _vm.FilterBezierPolygons.Count; i++)
            {
                FilterCubicBezierPolygon polygon = _vm.FilterBezierPolygons[i];
                string uid = polygon.FilterBezierPolygon.Tag.ToString();
                if (uid != null)
                {
                    // Gridへの演算を実施し、IIAPointリストを生成
                    List<Point> listPoints = zoomGrid.GetPointImagePostion(uid);
                    List<Model.IIAPoint> filter_list = new List<Model.IIAPoint>();
                    foreach (var p in listPoints)
                    {
                        Model.IIAPoint point = new Model.IIAPoint();
                        point.X = p.X;
                        point.Y = p.Y;
                        filter_list.Add(point);
                    }

                    //マスクを追加する
                    var info = new IIAPointFilterInfo();
                    // The filter number comes from the last two characters of FilterName:
                    // "Filter03" gives "03", so Index = 3; if those characters are not a number,
                    // Index keeps whatever IIAPointFilterInfo gives it by default.
                    if (int.TryParse(polygon.FilterName.Substring(polygon.FilterName.Length - 2, 2), out int realNum))
                    {
                        info.Index = realNum;
                    }
                    info.iIAPoints = filter_list;
                    filterList.Add(info);
                }
            }
            // Reached only after every polygon has been written back.
            ButtonResult = 1;
            Close();
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {

            // Each stored filter becomes a polygon under a freshly generated GUID tag, so tags
            // last only while this window is open; adapt writes back points and Index, not the
            // tags.
            if (FilterOptionType == FilterOptionTypes.Onsite)
            {
                var masterObj = (ContentsOutlineObject)(IIAController.Controller.MasterDataManager.Default.GetObject(_cameraInfoArea.ContentOutlineObjId));
                if (masterObj != null)
                {
                    foreach (var filter in masterObj.PjLayoutInfo.PjLayoutList[_cameraInfoArea.PjLayoutIndex].FilterList)
                    {
                        _vm.AddPolygon(Guid.NewGuid().ToString(), zoomGrid, 100, 100, 100, 100, filter);
                    }
                }
            }
            else if (FilterOptionType == FilterOptionTypes.Simulation)
            {
                // Starts as a new empty PjFilterState rather than null, so the null check below
                // fires only when a matching camera layout has no entry for this projector object.
                Model.PjFilterState pjFilter = new Model.PjFilterState();
                var masterObj = (ContentsOutlineSimObject)(IIAController.Controller.MasterDataManager.Default.GetObject(_cameraInfoArea.ContentOutlineObjId));
                if (masterObj != null)
                {
                    for (int i = 0; i < masterObj.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        if (masterObj.CamLayoutInfo.CamLayoutList[i].CameraID == _cameraInfoArea.CameraID)
                        {
                            pjFilter = (masterObj.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(obj => obj.PjObjId.Equals(_cameraInfoArea.PjObjID)));
                            break;
                        }
                    }
                    try
                    {
                        if (pjFilter == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage($"PjFilter is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Unlike the adapt handler, a failed lookup here only logs and returns, so
                        // the window stays open with no polygons loaded.
                        LogUtils.Error(ex);

                        return;
                    }

                    foreach (var filter in pjFilter.FilterList)
                    {
                        _vm.AddPolygon(Guid.NewGuid().ToString(), zoomGrid, 100, 100, 100, 100, filter);
                    }
                }
            }
            else if (FilterOptionType == FilterOptionTypes.OnsiteProjector)
            {
                var masterObj = (ContentsOutlineObject)(IIAController.Controller.MasterDataManager.Default.GetObject(_cameraInfoArea.ContentOutlineObjId));
                // Same lookup and fallback as the Simulation branch, applied to the camera layouts
                // of a ContentsOutlineObject.
                Model.PjFilterState pjFilter = new Model.PjFilterState();
                if (masterObj != null)
                {
                    for (int i = 0; i < masterObj.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        if (masterObj.CamLayoutInfo.CamLayoutList[i].CameraID == _cameraInfoArea.CameraID)
                        {
                            pjFilter = (masterObj.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(obj => obj.PjObjId.Equals(_cameraInfoArea.PjObjID)));
                            break;
                        }
                    }

                    try
                    {
                        if (pjFilter == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage($"PjFilter is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }

                    foreach (var filter in pjFilter.FilterList)
                    {
                        _vm.AddPolygon(Guid.NewGuid().ToString(), zoomGrid, 100, 100, 100, 100, filter);
                    }
                }

            }

        }

        /// <summary>
        /// Highlights the mask on the zoom grid only when a polygon with this tag is still listed
        /// in the view model, so a stale tag is ignored.
        /// </summary>
        private void MaskSelectedChange(string guid)
        {
            if (this._vm.FilterBezierPolygons.FirstOrDefault(x => x.FilterBezierPolygon.Tag.Equals(guid)) != null)
            {
                zoomGrid.SetMaskSelected(guid, true);
            }
        }

        /// <summary>
        /// Forwards the data grid's current selection to the zoom grid; together with
        /// ZoomGrid_selectDataGrid this keeps both views showing the same polygon.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (_vm.FilterSelcetValue != null)
            {
                string tag = _vm.FilterSelcetValue.FilterBezierPolygon.Tag.ToString();
                if (tag != null)
                {
                    MaskSelectedChange(tag);
                }
            }
        }
    }
}
