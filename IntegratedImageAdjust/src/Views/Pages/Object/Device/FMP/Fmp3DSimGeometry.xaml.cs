/*
 * Hosts the basic, detail and option geometry tabs for the device shown in the right floating
 * window, and drives a separate grid-panel popup window. The constructor runs InitGrid, which
 * links _data to the device's stored warp record, fills the tab frames, and subscribes to a
 * messenger token that can close the popup. On load the saved tab indices are restored into the
 * shared Projector3DSimGeometryViewModel and the tab control, and a background task shows the
 * popup one second later at the device's saved bounds. Tab changes switch the grid's adjust mode,
 * save the indices and record undo steps. On unload the page waits for that task, then saves the
 * popup's bounds and closes it.
 */
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Pages.Object.Device;
using IIAController.Controller;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Threading;
using LorviZa.ViewModels.Messager;
using System.Threading.Tasks;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimGeometry.xaml
    /// </summary>
    public partial class Fmp3DSimGeometry : BasePage
    {
        /// <summary>
        /// Set true around tab changes made by code, so Tabctl_SelectionChanged records no undo
        /// step, leaves the view model alone, and passes false as SetGeoAdjustMode's second
        /// argument.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// Set once in InitGrid; the load task and closeWindow use it to look the device up again.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// Starts as a detached record; for a 3D projector or FmpOutput, InitGrid swaps in the
        /// stored WarpData entry or adds this instance to the history, so the tab indices written
        /// here stay with the device.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();

        /// <summary>
        /// Resolved during field initialisation, before the constructor body runs; the tab indices
        /// are mirrored into it as well as into _data.
        /// </summary>
        private Projector3DSimGeometryViewModel _viewModel = App.GetService<Projector3DSimGeometryViewModel>();

        public Fmp3DSimGeometry()
        {
            InitializeComponent();
            InitGrid();
            // Every message on this token reaches closeWindow, which acts only on "-1".
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.FloatingCenterWinShow, (o, m) =>
            {
                closeWindow(m);
            });
        }

        ~Fmp3DSimGeometry()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);
        }

        /// <summary>
        /// The delayed popup task from UserControl_Loaded; UserControl_Unloaded awaits it so the
        /// popup is closed only after any pending show has run.
        /// </summary>
        private Task _task;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Load clears the undo history and sends "False" on the toolbar activation token;
            // unload sends "True" back.
            UndoUtils.Clear();
            WeakReferenceMessenger.Default.Send("False", MessageToken.ToolBarCommandActivationStatus);
            WeakReferenceMessenger.Default.Send("", MessageToken.ToolBarUndoClearState);
            // Keeps the restoring selections below from recording undo steps or writing back to
            // the view model.
            _isInitial = true;
            if (_viewModel != null)
            {
                _viewModel.GeometryMiddleTabIdx = _data.FmpGeoAdjMidPanelIdx;
                _viewModel.GeometryTabIdx = _data.FmpGeoAdjTabIdx;
                // The middle index is selected first, then the last-used tab if it differs; for
                // example, saved values 1 and 2 select tab 1, then tab 2, and the handler leaves
                // _data.FmpGeoAdjMidPanelIdx at 1 because index 2 does not touch it.
                tabctl.SelectedIndex = _viewModel.GeometryMiddleTabIdx;
                if (_viewModel.GeometryTabIdx != _viewModel.GeometryMiddleTabIdx)
                {
                    tabctl.SelectedIndex = _viewModel.GeometryTabIdx;
                }
            }
            _isInitial = false;
            _task = Task.Run(() =>
            {
                // The wait runs on a thread-pool thread so the UI thread is not blocked.
                Thread.Sleep(1000);
                var geoAdjustGridContainer = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
                if (geoAdjustGridContainer != null)
                {
                    BaseObject getObject = MasterDataManager.Default.GetObject(this._projectId);
                    if (getObject is ProjectorObject)
                    {
                        ProjectorObject proInfo = MasterDataManager.Default.GetObject(this._projectId) as ProjectorObject;
                        if (proInfo != null)
                        {
                            // Showing the window must happen on the dispatcher thread, and the
                            // IsLoaded check skips it when the page was unloaded during the wait.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (this.IsLoaded)
                                {
                                    // The saved bounds are passed as height, width, left, top,
                                    // cast to int; closeWindow stores them from the popup's last
                                    // position.
                                    PopWindowHelper.ShowWindow(geoAdjustGridContainer, (int)proInfo.PopWIndowHeight, (int)proInfo.PopWindowWidth, (int)proInfo.PopWindowLeft, (int)proInfo.PopWindowTop);
                                }
                            }));
                        }
                    }
                    else if (getObject is FmpOutput)
                    {
                        FmpOutput fmpInfo = MasterDataManager.Default.GetObject(this._projectId) as FmpOutput;
                        if (fmpInfo != null)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (this.IsLoaded)
                                {
                                    PopWindowHelper.ShowWindow(geoAdjustGridContainer, (int)fmpInfo.PopWIndowHeight, (int)fmpInfo.PopWindowWidth, (int)fmpInfo.PopWindowLeft, (int)fmpInfo.PopWindowTop);
                                }
                            }));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Runs from the constructor, before load, so _data is already linked when
        /// UserControl_Loaded reads its tab indices.
        /// </summary>
        private void InitGrid()
        {
            var barService = App.GetService<RightFloatingWindowViewModel>();

            string proId = string.Empty;
            if (barService != null)
            {
                proId = barService.ShowDeviceId;
                if (!string.IsNullOrEmpty(proId))
                {
                    // _projectId keeps its initial value unless a non-empty device id is shown.
                    _projectId = proId;
                }
            }

            var geoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                // The grid panel is given the device id even when no object is found for it.
                geoAdjustGridPanel.SetProjectorId(_projectId);
            }
            BaseObject obj = MasterDataManager.Default.GetObject(proId);
            if (obj != null)
            {
                if (obj.Is3DObject)
                {
                    if (obj is ProjectorObject)
                    {
                        ProjectorObject outputInfo = obj as ProjectorObject;
                        if (outputInfo != null)
                        {
                            // Only the first warp history slot is used; it is created here if
                            // null, which needs the list to have at least one element.
                            if (outputInfo.AdjustInfo.WarpHistoryList[0] == null)
                            {
                                outputInfo.AdjustInfo.WarpHistoryList[0] = new AdjustHistory();
                            }
                            bool blnFind = false;
                            // The first WarpData entry in that slot becomes _data, so later index
                            // changes edit the stored record directly.
                            foreach (var item in outputInfo.AdjustInfo.WarpHistoryList[0].AdjustDataList)
                            {
                                if (item.AdjustDataType == AdjustDataTypes.WarpData)
                                {
                                    _data = (WarpAdjustData)item;
                                    blnFind = true;
                                    break;
                                }
                            }
                            if (!blnFind)
                            {
                                _data.AdjustDataType = AdjustDataTypes.WarpData;
                                // Projector warp files carry the save index, so GeoSaveInIndex 2
                                // gives "manual_Geo_2.obj" appended to the object's space path;
                                // FMP outputs use the fixed "manual_Geo.obj".
                                string fileName = string.Format("manual_Geo_{0}.obj", outputInfo.AdjustInfo.GeoSaveInIndex);
                                string filePath = ProjectManager.GetInstance().GetObjectSpace(outputInfo) + fileName;
                                _data.FilePath = filePath;
                                outputInfo.AdjustInfo.WarpHistoryList[0].AdjustDataList.Add(this._data);
                            }
                        }
                    }
                    else if (obj is FmpOutput)
                    {
                        FmpOutput outputInfo = obj as FmpOutput;
                        if (outputInfo != null)
                        {
                            // An FmpOutput with no adjust information gets one new entry; only the
                            // first entry is read or written.
                            if (outputInfo.FmpAdjustInfoList.Count == 0)
                            {
                                FmpAdjustInformation fmpAdjust = new FmpAdjustInformation();
                                outputInfo.FmpAdjustInfoList.Add(fmpAdjust);
                            }
                            if (outputInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                            {
                                outputInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                            }
                            bool blnFind = false;
                            foreach (var item in outputInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                            {
                                if (item.AdjustDataType == AdjustDataTypes.WarpData)
                                {
                                    _data = (WarpAdjustData)item;
                                    blnFind = true;
                                    break;
                                }
                            }
                            if (!blnFind)
                            {
                                _data.AdjustDataType = AdjustDataTypes.WarpData;
                                string fileName = "manual_Geo.obj";
                                string filePath = ProjectManager.GetInstance().GetObjectSpace(outputInfo) + fileName;
                                _data.FilePath = filePath;
                                outputInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(this._data);
                            }
                        }
                    }
                }

                // The frames are filled for any found object, including non-3D ones whose _data
                // stays detached; each child page picks its own view model from the same device
                // id.
                frame_Basic.Content = new Fmp3DSimGeoBasicAdjust();
                frame_Detail.Content = new Fmp3DSimGeoDetailAdjust();
                frame_Option.Content = new Fmp3DSimGeoOption();
                // Selecting tab 0 under _isInitial calls SetGeoAdjustMode(0, false) and sets the
                // middle index without an undo step.
                _isInitial = true;
                tabctl.SelectedIndex = 0;
                _isInitial = false;
            }
        }

        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so changes in selectors inside the tab
            // pages also arrive here; only the tab control's own changes are handled.
            if (sender != e.OriginalSource) return;

            var mGeoAdj = LorviZa.IntegratedImageAdjust.App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (tabctl.SelectedIndex == 0)
            {
                if (mGeoAdj != null)
                {
                    // The second argument is true for user changes and false while _isInitial is
                    // set.
                    mGeoAdj.SetGeoAdjustMode(0, !_isInitial);
                }
                // Only tabs 0 and 1 update the middle index; any other index keeps the last of
                // these two.
                _data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null && !_isInitial)
                {
                    _viewModel.GeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }
            else if (tabctl.SelectedIndex == 1)
            {
                if (mGeoAdj != null)
                {
                    mGeoAdj.SetGeoAdjustMode(1, !_isInitial);
                }
                _data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null && !_isInitial)
                {
                    _viewModel.GeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }
            if (!_isInitial)
            {
                // The step is built from the previous FmpGeoAdjTabIdx before it is overwritten;
                // moving from tab 0 to tab 2 records FromPage 0 and ToPage 2, then saves 2.
                UndoUtils.Add(new UndoSwitchPageIndex() { OwnerUIParts = this, FromPage = _data.FmpGeoAdjTabIdx, ToPage = tabctl.SelectedIndex });
                _data.FmpGeoAdjTabIdx = tabctl.SelectedIndex;
                if (_viewModel != null)
                {
                    _viewModel.GeometryTabIdx = tabctl.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// async void so the routed-event handler can await the popup task before closing the
        /// window.
        /// </summary>
        private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            await _task;
            WeakReferenceMessenger.Default.Send("True", MessageToken.ToolBarCommandActivationStatus);
            closeWindow("-1");
        }

        /// <summary>
        /// Shared by unload and the messenger subscription; only "-1" acts, and the grid panel is
        /// closed whether or not its bounds could be saved.
        /// </summary>
        private void closeWindow(string message)
        {
            if (message == "-1")
            {
                var geoAdjustGridContainer = LorviZa.IntegratedImageAdjust.App.GetService<Fmp3DSimGeoAdjustGridPanel>();
                if (geoAdjustGridContainer != null)
                {
                    // Bounds are saved only when the panel is hosted directly in a UiWindow.
                    if (geoAdjustGridContainer.Parent is Wpf.Ui.Controls.UiWindow)
                    {
                        var par = geoAdjustGridContainer.Parent as Wpf.Ui.Controls.UiWindow;
                        if (par != null)
                        {
                            BaseObject getObject = MasterDataManager.Default.GetObject(this._projectId);
                            if (getObject is ProjectorObject)
                            {
                                ProjectorObject proInfo = MasterDataManager.Default.GetObject(this._projectId) as ProjectorObject;
                                if (proInfo != null)
                                {
                                    // Stored on the device object so the next load reopens the
                                    // popup at the same place and size.
                                    proInfo.PopWindowLeft = par.Left;
                                    proInfo.PopWindowTop = par.Top;
                                    proInfo.PopWindowWidth = par.ActualWidth;
                                    proInfo.PopWIndowHeight = par.ActualHeight;
                                }
                            }
                            else if (getObject is FmpOutput)
                            {
                                FmpOutput fmpInfo = MasterDataManager.Default.GetObject(this._projectId) as FmpOutput;
                                if (fmpInfo != null)
                                {
                                    fmpInfo.PopWindowLeft = par.Left;
                                    fmpInfo.PopWindowTop = par.Top;
                                    fmpInfo.PopWindowWidth = par.ActualWidth;
                                    fmpInfo.PopWIndowHeight = par.ActualHeight;
                                }
                            }
                        }
                    }
                    LorviZa.Utilities.Utilities.CloseWindow(geoAdjustGridContainer);
                }
            }
        }

        /// <summary>
        /// Setting SelectedIndex here runs Tabctl_SelectionChanged again, which updates the adjust
        /// mode and the saved indices for the restored tab; the method returns 0 in every path.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Undo steps owned by other pages are ignored.
            if (message.OwnerUIParts != this) return 0;

            // ----------------------------------- SWITCH PAGE INDEX -------------------------------------------------
            if (message is UndoSwitchPageIndex)
            {
                UndoSwitchPageIndex history = message as UndoSwitchPageIndex;
                if (history != null)
                {
                    // Undo returns to FromPage; any other history type selects ToPage.
                    if (history.DataType == HistoryType.Undo) tabctl.SelectedIndex = history.FromPage;
                    else tabctl.SelectedIndex = history.ToPage;
                }
                else
                {
                    // The exception is thrown and caught at once so it is logged as an exception;
                    // nothing reaches the caller.
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            return 0;
        }
    }
}
