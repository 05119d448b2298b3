/*
 * Hosts the projector geometry adjustment tabs and ties them to a WarpAdjustData record in the
 * selected projector's warp history, and drives the shared ProjectorGeoAdjustGridPanel. The
 * constructor runs InitGrid, which resolves the projector from the right floating window's device
 * id, finds or creates the WarpData entry for the current save slot and fills the basic, detail
 * and option frames. Loaded then restores the stored tab indices and shows the grid panel. Tab
 * changes switch the grid panel's adjust mode, store the indices in both the record and the view
 * model, and add undo entries that OnUndoCallback replays. Messenger tokens toggle the store
 * button and deactivate child view models, and the save button sends warp data for the chosen PCs.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using LorviZa.Models;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using LorviZa.Views.Pages.AutoAdjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeometry.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorGeometry : BasePage
    {
        #region Field
        /// <summary>
        /// Device id of the projector being edited. It is taken from the right floating window's
        /// ShowDeviceId and stays unchanged when that id is empty.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// InitGrid replaces this with the WarpData entry found in the projector's history, or adds
        /// it there as a new entry, so the tab indices written to it stay with the projector.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        /// True while the tab selection is set from code. Tabctl_SelectionChanged then records no
        /// undo entry, leaves the view model's indices alone and passes false to SetGeoAdjustMode.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// Resolved from the application's service container rather than created here.
        /// </summary>
        private ProjectorGeometryViewModel _viewModel = IntegratedImageAdjust.App.GetService<ProjectorGeometryViewModel>();
        private Task _task = null;
        #endregion

        #region Constructor
        public ProjectorGeometry()
        {
            // DataContext is assigned before InitializeComponent so bindings created while the
            // XAML loads already see the view model.
            DataContext = _viewModel;
            InitializeComponent();

            // Both handlers are registered with this page as recipient on string tokens.
            // WeakReferenceMessenger holds recipients weakly, and the finalizer unregisters the
            // same two tokens.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoEnable, (o,m) => { this.refreshEnable(m); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ProjectorGeoDeactive, (o, m) => 
            {
                deactive(m);
            });

            // Runs in the constructor so _data and the child frames exist before
            // UserControl_Loaded reads the stored tab indices.
            InitGrid();
        }
        ~ProjectorGeometry()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoEnable);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ProjectorGeoDeactive);
        }
        #endregion

        #region EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Set first so the selections made from code below add no undo entry.
            _isInitial = true;

            if (_viewModel != null)
            {
                // Example: with FmpGeoAdjMidPanelIdx 0 and FmpGeoAdjTabIdx 1, tab 0 is selected
                // and then tab 1, so the stored tab index decides the final selection.
                _viewModel.GeometryMiddleTabIdx = _data.FmpGeoAdjMidPanelIdx;
                _viewModel.GeometryTabIdx = _data.FmpGeoAdjTabIdx;
                tabctl.SelectedIndex = _viewModel.GeometryMiddleTabIdx;

                if (_viewModel.GeometryTabIdx != _viewModel.GeometryMiddleTabIdx)
                {
                    tabctl.SelectedIndex = _viewModel.GeometryTabIdx;
                }
            }
            // The store button is enabled only when IsGeoEnable is exactly 1.
            btnStorePj.IsEnabled = _data.IsGeoEnable == 1 ? true : false;

            _isInitial = false;
            // The displayed device id is read again on every load. An empty id keeps the previous
            // _projectId.
            RightFloatingWindowViewModel rightFloatingWindowViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string showDeviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;

                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    _projectId = showDeviceId;
                }
            }

            ProjectorGeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
            GeomtryPage grpage = IntegratedImageAdjust.App.GetService<GeomtryPage>();

            // The grid panel is pointed at the projector and shown only when both the geometry
            // page and the grid panel resolve from the container.
            if (grpage != null && gridPanel != null)
            {
                gridPanel.SetProjectorId(_projectId);
                grpage.ShowPanel(gridPanel);
            }
        }
        /// <summary>
        /// Links _data to the projector's warp history for the current save slot and fills the
        /// three child frames. When no ProjectorObject is found, only the grid panel's projector id
        /// is set.
        /// </summary>
        private void InitGrid()
        {
            RightFloatingWindowViewModel rightFloatingWindowViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string showDeviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;

                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    _projectId = showDeviceId;
                }
            }

            ProjectorGeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
            if (gridPanel != null)
            {
                gridPanel.SetProjectorId(_projectId);
            }
               

            //Set model and refer data
            ProjectorObject projectorObject = MasterDataManager.Default.GetObject(showDeviceId) as ProjectorObject;
            if (projectorObject != null)
            {
                // GeoSaveInIndex selects the history slot. An empty slot gets a new AdjustHistory
                // before its data list is searched.
                if (projectorObject.AdjustInfo.WarpHistoryList[projectorObject.AdjustInfo.GeoSaveInIndex] == null)
                {
                    projectorObject.AdjustInfo.WarpHistoryList[projectorObject.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                }

                bool isDataCreated = false;
                // The first WarpData entry is used. _data is taken from it, so the page works on
                // the record already in the projector's history.
                foreach (var data in projectorObject.AdjustInfo.WarpHistoryList[projectorObject.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                {
                    if (data.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)data;
                        isDataCreated = true;
                        break;
                    }
                }
                if (!isDataCreated)
                {
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    // Example: GeoSaveInIndex 2 gives manual_Geo_2.obj, appended to the
                    // projector's object space path.
                    string fileName = string.Format("manual_Geo_{0}.obj", projectorObject.AdjustInfo.GeoSaveInIndex);
                    string filePath = ProjectManager.GetInstance().GetObjectSpace(projectorObject) + fileName;
                    _data.FilePath = filePath;
                    // Adding the new record to the slot lets a later InitGrid call find it instead
                    // of creating another.
                    projectorObject.AdjustInfo.WarpHistoryList[projectorObject.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(_data);
                }

                // New child pages are created on every InitGrid call.
                this.frame_Basic.Content = new ProjectorGeoBasicAdjust();
                this.frame_Detail.Content = new ProjectorGeoDetailAdjust();
                this.frame_Option.Content = new ProjectorGeoOption();

                // Selects the first tab under _isInitial so no undo entry is recorded.
                _isInitial = true;
                tabctl.SelectedIndex = 0;
                _isInitial = false;
            }
        }
        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so changes raised by selectors inside the tab
            // content also bubble up here. Only events whose original source is the control the
            // handler is attached to are handled.
            if (sender != e.OriginalSource)
            {
                return ;
            }
            ProjectorGeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();

            // Only tabs 0 and 1 switch the grid panel's adjust mode. The second argument is false
            // during initialisation.
            if (tabctl.SelectedIndex == 0)
            {
                if (gridPanel != null)
                {
                    gridPanel.SetGeoAdjustMode(0, !_isInitial);
                }
                // The middle-panel index is written to _data even during initialisation, but the
                // view model is updated only for changes made outside initialisation.
                _data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null && !_isInitial) { 
                    _viewModel.GeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }
            else if (tabctl.SelectedIndex == 1)
            {
                if (gridPanel != null)
                {
                    gridPanel.SetGeoAdjustMode(1, !_isInitial);
                }
                _data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null && !_isInitial) { 
                    _viewModel.GeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }

            if (!_isInitial)
            {
                // FromPage is read from _data before the next line overwrites it, so the entry
                // holds both the old and the new tab. For example, moving from tab 0 to tab 1
                // records FromPage 0 and ToPage 1.
                UndoUtils.Add(new UndoSwitchPageIndex() { OwnerUIParts = this, FromPage = _data.FmpGeoAdjTabIdx, ToPage = tabctl.SelectedIndex });
                _data.FmpGeoAdjTabIdx = tabctl.SelectedIndex;
                if (_viewModel != null)
                {
                    _viewModel.GeometryTabIdx = tabctl.SelectedIndex;
                }
            }

        }
        
        private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the undo history on unload. The page-switch entries added by this page name
            // it as their OwnerUIParts.
            UndoUtils.Clear();
        }
        private void closeWindow(string message)
        {
            if (message == "-1")
            {
                ProjectorGeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>(); if (gridPanel != null)
                {
                    if (gridPanel.Parent is Wpf.Ui.Controls.UiWindow)
                    {
                        Wpf.Ui.Controls.UiWindow window = gridPanel.Parent as Wpf.Ui.Controls.UiWindow;
                        if(window != null)
                        {
                            ProjectorObject? projectorObject = MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
                            if(projectorObject != null)
                            {
                                projectorObject.PopWindowLeft = window.Left;
                                projectorObject.PopWindowTop = window.Top;
                                projectorObject.PopWindowWidth = window.ActualWidth;
                                projectorObject.PopWIndowHeight = window.ActualHeight;
                            }
                        }
                    }
                    Utilities.Utilities.CloseWindow(gridPanel);
                }
            }
        }
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            
            // Opened as a modal dialog. If it has no owner, it is attached to the navigation
            // window resolved from the service container, cast to Window.
            SaveGeometryDataWindow window = new SaveGeometryDataWindow();
            if (window.Owner == null)
            {
                Window parentObject = (Window)IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
                window.Owner = parentObject;
            }
            bool? result = window.ShowDialog();
            // Continues only when the dialog returns true. False or null cancels the save.
            if (result.HasValue && result.Value)
            {
                List<string> selectPcList = window.SelectPcList;
                // The save work runs inside ProgressBarWindow.ShowDialog, and the projector is
                // looked up again by _projectId. Nothing is sent when the projector or the grid
                // panel cannot be resolved.
                ProgressBarWindow.ShowDialog(null,
                    () =>
                    {
                        ProjectorObject? projectorObject = MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
                        if (projectorObject != null)
                        {
                            ProjectorGeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
                            if (gridPanel != null)
                            {
                                
                                // PC1, PC2 and PC3 map to warp history slots 0, 1 and 2 and to
                                // SendGeoWarpData arguments 1, 2 and 3. When a slot's first entry
                                // has grid data, its aspect settings are copied into the
                                // ForRestore fields, and its BaseGridData is cleared unless it is
                                // the current save slot. Example: with GeoSaveInIndex 1 and PC1
                                // and PC2 selected, slot 0's grid is cleared and slot 1's is kept
                                // before both are sent.
                                if (selectPcList.Contains("PC1"))
                                {
                                    // The first entry of each slot is cast to WarpAdjustData. Any
                                    // other type there throws InvalidCastException.
                                    if (projectorObject.AdjustInfo.WarpHistoryList[0] != null && projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0 && ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).BaseGridData.Count > 0)
                                    {
                                        ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).OptionAspectIndexForRestore = ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).OptionAspectIndex;
                                        ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).OptionAspectRatioCheckForRestore = ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).OptionAspectRatioCheck;
                                        if (projectorObject.AdjustInfo.GeoSaveInIndex != 0)
                                        {
                                            ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).BaseGridData.Clear();
                                        }
                                    }
                                    // Sent for a selected PC whether or not its slot had grid
                                    // data.
                                    gridPanel.SendGeoWarpData(1, true);
                                }
                                if (selectPcList.Contains("PC2"))
                                {
                                    if (projectorObject.AdjustInfo.WarpHistoryList[1] != null && projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList.Count > 0 && ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).BaseGridData.Count > 0)
                                    {
                                        ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).OptionAspectIndexForRestore = ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).OptionAspectIndex;
                                        ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).OptionAspectRatioCheckForRestore = ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).OptionAspectRatioCheck;
                                        if (projectorObject.AdjustInfo.GeoSaveInIndex != 1)
                                        {
                                            ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).BaseGridData.Clear();
                                        }
                                    }
                                    gridPanel.SendGeoWarpData(2, true);
                                }
                                if (selectPcList.Contains("PC3"))
                                {
                                    // Each slot checks that AdjustDataList is non-empty before
                                    // indexing element 0.
                                    if (projectorObject.AdjustInfo.WarpHistoryList[2] != null 
                                        && projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList.Count > 0 
                                        && ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).BaseGridData.Count > 0)
                                    {
                                        ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).OptionAspectIndexForRestore = ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).OptionAspectIndex;
                                        ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).OptionAspectRatioCheckForRestore = ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).OptionAspectRatioCheck;
                                        if (projectorObject.AdjustInfo.GeoSaveInIndex != 2)
                                        {
                                            ((WarpAdjustData)projectorObject.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).BaseGridData.Clear();
                                        }
                                    }
                                    gridPanel.SendGeoWarpData(3, true);
                                }
                            }   
                        }
                    }, "", "", false);
                
            }
        }
        /// <summary>
        /// Handles only undo entries owned by this page and returns 0 on every path. Entries from
        /// other pages are ignored.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoSwitchPageIndex)
            {
                var history = message as UndoSwitchPageIndex;
                if (history != null)
                {
                    // Undo selects FromPage, and any other DataType selects ToPage. Setting
                    // SelectedIndex runs Tabctl_SelectionChanged, which updates _data, the grid
                    // panel mode and the view model.
                    if (history.DataType == HistoryType.Undo)
                    {
                        this.tabctl.SelectedIndex = history.FromPage;
                    }
                    else
                    {
                        this.tabctl.SelectedIndex = history.ToPage;
                    }
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        var dialogResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                            null,
                            ErrorCode.C_UnexpectedFatalerrorErrorCode,
                            LanguageUtils.GetLanguageText("GL_Continue"),
                            LanguageUtils.GetLanguageText("GL_End"));

                        if (dialogResult == false)
                        {
                            Application.Current.Shutdown();
                        }
                        Utilities.LogUtils.Error(ex);
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Messages are ignored unless _projectId is the current object. Otherwise the message
        /// value enables or disables the store button.
        /// </summary>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            btnStorePj.IsEnabled = msg.TValue;
        }
        /// <summary>
        /// Marks the detail and option child view models inactive. Each is changed only if its
        /// frame currently holds that page type with that view model as DataContext.
        /// </summary>
        private void deactive(string str)
        {
            ProjectorGeoDetailAdjust? detail = frame_Detail.Content as ProjectorGeoDetailAdjust;
            if (detail != null)
            {
                ProjectorGeoDetailAdjustViewModel? detailVm = detail.DataContext as ProjectorGeoDetailAdjustViewModel;
                if (detailVm != null)
                {
                    detailVm.IsActive = false;
                }
            }
            ProjectorGeoOption? option = frame_Option.Content as ProjectorGeoOption;
            if (option != null)
            {
                ProjectorGeoOptionViewModel? optionVm = option.DataContext as ProjectorGeoOptionViewModel;
                if (optionVm != null)
                {
                    optionVm.IsActive = false;
                }
            }
        }
        #endregion

    }
}
