/*
 * Hosts the geometry adjustment tabs for the projector shown in the right floating window and
 * keeps a floating grid-panel window in step with them. Construction resolves the projector id,
 * tells the grid panel which projector it serves, finds or creates the warp data entry in the
 * current save-in history slot, and fills the three tab frames. Loading restores the saved tab
 * indices, then a background task waits a second and opens the panel window at bounds stored on
 * the projector object. Unloading waits for that task, closes the window and writes its bounds
 * back. Tab changes switch the panel's adjust mode and record undo entries, which OnUndoCallback
 * replays.
 */
using System;
using System.Threading.Tasks;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System.Threading;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeometry.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimGeometry : BasePage
    {
        /// <summary>
        /// True while code sets the tab index itself, so Tabctl_SelectionChanged skips undo
        /// recording and view model updates for those changes.
        /// </summary>
        private bool _isInitial = false;

        /// <summary>
        /// Stays empty if InitGrid finds no device id.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// Replaced by the stored WarpAdjustData when one exists. Otherwise this instance is itself
        /// added to the history, so later writes to its tab indices land in that history entry.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        /// Resolved during field initialization, before the constructor body runs.
        /// </summary>
        private Projector3DSimGeometryViewModel? _viewModel = App.GetService<Projector3DSimGeometryViewModel>();
        /// <summary>
        /// Holds the delayed window-opening task started in UserControl_Loaded, which
        /// UserControl_Unloaded awaits.
        /// </summary>
        private Task _task = null;

        public Projector3DSimGeometry()
        {
            InitializeComponent();
            InitGrid();
            // Every message on this token goes to closeWindow, which acts only on "-1".
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.FloatingCenterWinShow, (o, m) => { this.closeWindow(m); });
        }

        ~Projector3DSimGeometry()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears the undo history so entries left by another page cannot be replayed against
            // this one.
            UndoUtils.Clear();
            // Tool bar commands are deactivated while this page is loaded, and
            // UserControl_Unloaded sends "True" to reactivate them.
            WeakReferenceMessenger.Default.Send<string, string>("False", MessageToken.ToolBarCommandActivationStatus);
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.ToolBarUndoClearState);
            // Raised so the index assignments below restore the saved tabs without recording undo
            // entries.
            _isInitial = true;
            if (_viewModel != null)
            {
                _viewModel.GeometryMiddleTabIdx = this._data.FmpGeoAdjMidPanelIdx;
                _viewModel.GeometryTabIdx = this._data.FmpGeoAdjTabIdx;
                // The middle-panel index is applied first and replaced by the last selected tab if
                // they differ, e.g. middle 0 and tab 1 leaves tab 1 selected.
                tabctl.SelectedIndex = _viewModel.GeometryMiddleTabIdx;
                if (_viewModel.GeometryTabIdx != _viewModel.GeometryMiddleTabIdx)
                {
                    tabctl.SelectedIndex = _viewModel.GeometryTabIdx;
                }
            }
            _isInitial = false;

            // 延迟呼出GeoGrid窗口
            _task = Task.Run(() =>
            {
                // Runs on a thread-pool thread, so the one-second wait does not block the UI, and
                // the window work below is marshalled through the dispatcher.
                Thread.Sleep(1000);
                Projector3DSimGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();
                if (geoAdjustGridPanel != null)
                {
                    var projectortObject = MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
                    if (projectortObject != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The page may have been unloaded during the wait; in that case no
                            // window is opened.
                            if (this.IsLoaded)
                            {
                                // Argument order is height, width, left, top, using the values
                                // closeWindow saved when the window last closed.
                                PopWindowHelper.ShowWindow(geoAdjustGridPanel, (int)projectortObject.PopWIndowHeight, (int)projectortObject.PopWindowWidth, (int)projectortObject.PopWindowLeft, (int)projectortObject.PopWindowTop);
                            }
                        });
                    }
                }
            });
        }

        private void InitGrid()
        {
            RightFloatingWindowViewModel? winDataContext = App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (winDataContext != null)
            {
                id = winDataContext.ShowDeviceId;
                if (!string.IsNullOrEmpty(id))
                {
                    this._projectId = id;
                }
            }

            Projector3DSimGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                geoAdjustGridPanel.SetProjectorId(this._projectId);
            }

            // Looks up with the local id, which equals _projectId whenever it is non-empty.
            var projectortObject = MasterDataManager.Default.GetObject(id) as ProjectorObject;
            if (projectortObject != null)
            {
                // The current save-in slot is created when empty, so its AdjustDataList can be
                // walked below.
                if (projectortObject.AdjustInfo.WarpHistoryList[projectortObject.AdjustInfo.GeoSaveInIndex] == null)
                {
                    projectortObject.AdjustInfo.WarpHistoryList[projectortObject.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                }

                // 如果已经有保存数据就直接赋值
                bool isFindData = false;
                // The first WarpData entry wins, and any later ones are ignored.
                foreach (var tempData in projectortObject.AdjustInfo.WarpHistoryList[projectortObject.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                {
                    if (tempData.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)tempData;
                        isFindData = true;
                        break;
                    }
                }

                if (!isFindData)
                {
                    // 派生出WarpData的文件名
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    // For GeoSaveInIndex 2 this gives "manual_Geo_2.obj", appended to the object
                    // space path with no separator added.
                    string filename = string.Format("manual_Geo_{0}.obj", projectortObject.AdjustInfo.GeoSaveInIndex);
                    string filepath = ProjectManager.GetInstance().GetObjectSpace(projectortObject) + filename;
                    _data.FilePath = filepath;
                    projectortObject.AdjustInfo.WarpHistoryList[projectortObject.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(_data);
                }

                // The frames are filled only when the projector object is found.
                frame_Basic.Content = new Projector3DSimGeoBasicAdjust();
                frame_Detail.Content = new Projector3DSimGeoDetailAdjust();
                frame_Option.Content = new Projector3DSimGeoOption();
                // Selecting tab 0 under the flag puts the grid panel in mode 0 without treating it
                // as a user change.
                _isInitial = true;
                tabctl.SelectedIndex = 0;
                _isInitial = false;
            }
        }

        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors inside the tab contents also raise it here;
            // only the tab control's own change is handled.
            if (sender != e.OriginalSource)
            {
                return;
            }

            Projector3DSimGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (tabctl.SelectedIndex == 0)
            {
                if (geoAdjustGridPanel != null)
                {
                    // The second argument is false during programmatic selection and true for user
                    // changes.
                    geoAdjustGridPanel.SetGeoAdjustMode(0, !_isInitial);
                }
                this._data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null && !_isInitial)
                {
                    _viewModel.GeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }
            else if (tabctl.SelectedIndex == 1)
            {
                if (geoAdjustGridPanel != null)
                {
                    geoAdjustGridPanel.SetGeoAdjustMode(1, !_isInitial);
                }
                this._data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null && !_isInitial)
                {
                    _viewModel.GeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }

            if (!_isInitial)
            {
                // Records the previous tab, still in FmpGeoAdjTabIdx, and the new one before
                // overwriting it; moving from 0 to 1 stores From 0, To 1.
                UndoUtils.Add(new UndoSwitchPageIndex() { OwnerUIParts = this, FromPage = this._data.FmpGeoAdjTabIdx, ToPage = tabctl.SelectedIndex });
                this._data.FmpGeoAdjTabIdx = tabctl.SelectedIndex;
                if (_viewModel != null)
                {
                    _viewModel.GeometryTabIdx = tabctl.SelectedIndex;
                }
            }
        }

        private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Waits for the delayed open to finish, so closeWindow sees the window in its final
            // state.
            await _task;
            WeakReferenceMessenger.Default.Send<string, string>("True", MessageToken.ToolBarCommandActivationStatus);
            // "-1" is the only message closeWindow acts on.
            this.closeWindow("-1");
            UndoUtils.Clear();
        }

        private void closeWindow(string message)
        {
            if (message == "-1")
            {
                Projector3DSimGeoAdjustGridPanel? controlPage = IntegratedImageAdjust.App.GetService<Projector3DSimGeoAdjustGridPanel>();
                if (controlPage != null)
                {
                    // Bounds are saved only when the panel is hosted in a window, using actual
                    // rendered size, and the next Loaded reads them back.
                    Window? win = Window.GetWindow(controlPage);
                    if (win != null)
                    {
                        var projectortObject = MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
                        if (projectortObject != null)
                        {
                            projectortObject.PopWindowLeft = win.Left;
                            projectortObject.PopWindowTop = win.Top;
                            projectortObject.PopWindowWidth = win.ActualWidth;
                            projectortObject.PopWIndowHeight = win.ActualHeight;
                        }
                    }
                    Utilities.Utilities.CloseWindow(controlPage);
                }
            }
        }

        /// <summary>
        /// Returns 0 on every path and ignores entries owned by any other UI part.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is UndoSwitchPageIndex)
            {
                UndoSwitchPageIndex? history = message as UndoSwitchPageIndex;
                if (history != null)
                {
                    // Undo returns to FromPage, and anything else, such as redo, goes to ToPage.
                    if (history.DataType == HistoryType.Undo)
                    {
                        tabctl.SelectedIndex = history.FromPage;
                    }
                    else
                    {
                        tabctl.SelectedIndex = history.ToPage;
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"history is null"));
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
