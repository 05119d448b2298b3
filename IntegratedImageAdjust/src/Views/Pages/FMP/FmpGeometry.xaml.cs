/*
 * Geometry adjustment page that hosts basic, detail and option sub-pages in a tab control. It
 * keeps the selected tab in the WarpAdjustData stored in the shown device's FmpOutput. At
 * construction, InitGrid resolves the device id, binds _data to the stored warp entry (creating
 * one if absent) and builds the sub-pages. On load, the grid panel is placed and the saved tab
 * indices are restored. _isInitial is raised around programmatic tab changes so that
 * Tabctl_SelectionChanged skips undo recording and view model write-back. User changes push an
 * UndoSwitchPageIndex, which OnUndoCallback later replays.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using System;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpGeometry.xaml の相互作用ロジック
    /// 各ページの個別処理をここに実装する
    /// ページがシングルトンではないため、ViewModelからの決定時の直接実行はできないので、間をイベントやBindingを経由する
    /// イベントではなく直接実行させた場合、当該ページ以外にも実行される場合があるのでできれば避けたい
    /// </summary>
    public partial class FmpGeometry : BasePage
    {
        /// <summary>
        /// Device id taken from the right floating window. It stays empty if none is shown and is
        /// then passed on as is.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// Index 0, used both for the first FmpAdjustInfoList entry and for the first
        /// WarpHistoryList slot.
        /// </summary>
        private const int WarpInfo = 0;
        /// <summary>
        /// InitGrid replaces this with the stored entry when one exists, so tab indices written
        /// here go straight into the device's adjust data.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        /// True while the code itself changes the tab selection. Tabctl_SelectionChanged checks it.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// Resolved when the page is created. It may be null, so each use is guarded.
        /// </summary>
        private FmpGeometryViewModel? _viewModel = IntegratedImageAdjust.App.GetService<FmpGeometryViewModel>();
        public FmpGeometry() : base()
        {
            InitializeComponent();
            InitGrid();
            
            // The FmpGeoDeactive token routes string messages to deactive. The finalizer removes
            // this registration.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<string, string>(this, LorviZa.ViewModels.Messager.MessageToken.FmpGeoDeactive, (o, m) => {
                deactive(m);
            });

        }
        ~FmpGeometry() { 
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Unregister<string, string>(
                this, LorviZa.ViewModels.Messager.MessageToken.FmpGeoDeactive);
        }
        /// <summary>
        /// ページLoadイベント
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            if (gridPanel == null)
            {
                return;
            }

            // FMP有効無効と3D物体有無からパネルを「スペース」「自動」の格子表示に表示パネルを切り替え
            ProjectorObject projector = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
            if (projector != null && (projector.Is3DObject))
            {
                // スペースの格子を表示
                geoAdjustGridContainer.Content = gridPanel;
            }
            else
            {
                // 自動の格子を表示
                GeomtryPage page = IntegratedImageAdjust.App.GetService<GeomtryPage>();
                if (page != null && gridPanel != null)
                {
                    page.ShowPanel(gridPanel);
                }
            }

            // The guard is on so that the selections below restore saved indices without adding
            // undo entries or overwriting FmpGeoAdjTabIdx.
            _isInitial = true;
            

            if (_viewModel != null)
            {
                _viewModel.FmpGeometryMiddleTabIdx = _data.FmpGeoAdjMidPanelIdx;
                //これでBasicかDetailのUIが代わるはず
                _viewModel.FmpGeometryTabIdx = _data.FmpGeoAdjTabIdx;

                //スペースの格子だとこっちonly
                tabctl.SelectedIndex = _viewModel.FmpGeometryMiddleTabIdx;
                // Example: middle index 0 and tab index 1 select 0 and then 1, and the last
                // selection wins. When SelectionChanged fires, it also writes 1 to
                // FmpGeoAdjMidPanelIdx.
                if(_viewModel.FmpGeometryTabIdx != _viewModel.FmpGeometryMiddleTabIdx)
                {
                    tabctl.SelectedIndex = _viewModel.FmpGeometryTabIdx;
                }
            }
            

            _isInitial = false;
        }

        /// <summary>
        /// 格子コンポーネント初期表示
        /// </summary>
        private void InitGrid()
        {
            RightFloatingWindowViewModel rfwViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (rfwViewModel != null)
            {
                id = rfwViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(id))
                {
                    _projectId = id;
                }
            }

            //スペースも自動もこっち使う
            GeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            if (gridPanel != null)
            {
                gridPanel.SetProjectorId(_projectId);
            }



            // Fmpデータ取得
            FmpOutput? fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(id) as FmpOutput;
 
            if (fmpOutput != null)
            {
                //LocalデータのみでGenericはデータ設定しないので、先んじて設定しておく
                if (fmpOutput.FmpAdjustInfoList.Count == 0)
                {
                    FmpAdjustInformation tempInfo = new FmpAdjustInformation();
                    fmpOutput.FmpAdjustInfoList.Add(tempInfo);
                }
                // Fills the first history slot with an empty AdjustHistory if it is null, so that
                // its data list can be searched.
                if (fmpOutput.FmpAdjustInfoList.ElementAt(WarpInfo).WarpHistoryList[WarpInfo] == null)
                {
                    fmpOutput.FmpAdjustInfoList.ElementAt(WarpInfo).WarpHistoryList[WarpInfo] = new AdjustHistory();
                }


                bool isFoundCreated = false;
                // 登録済みの場合、そのデータ参照
                foreach (AdjustData data in fmpOutput.FmpAdjustInfoList.ElementAt(WarpInfo).WarpHistoryList[WarpInfo].AdjustDataList)
                {
                    if (data.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)data;
                        isFoundCreated = true;
                        break;
                    }
                }
                //デフォルトデータ
                if (!isFoundCreated)
                {
                    // Otherwise the default object is tagged and stored, so later tab changes
                    // persist in the list.
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    fmpOutput.FmpAdjustInfoList.ElementAt(WarpInfo).WarpHistoryList[WarpInfo].AdjustDataList.Add(_data);


                }

                // Sub-pages are created only when FMP data was found for the device.
                frame_Basic.Content = new FmpGeoBasicAdjust();
                frame_Detail.Content = new FmpGeoDetailAdjust();
                frame_Option.Content = new FmpGeoOption();

                // Guarded so that the initial selection records no undo entry.
                _isInitial = true;

                tabctl.SelectedIndex = 0;
                _isInitial = false;

            }
        }

        /// <summary>
        /// //タブ選択時に格子サムネイル表示(フローティングウインドウ)の表示を切り替え
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GeoAdjustGridPanel gridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            if (tabctl.SelectedIndex == 0)
            {
                if (gridPanel != null)
                {
                    // The second argument is false during programmatic restores and true for user
                    // changes.
                    gridPanel.SetGeoAdjustMode(0, !_isInitial);
                }
                _data.FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex; 
                if (_viewModel != null && !_isInitial) {
                    _viewModel.FmpGeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
                
            }
            else if (tabctl.SelectedIndex == 1)
            {
                if (gridPanel != null)
                {
                    gridPanel.SetGeoAdjustMode(1, !_isInitial);
                }
                _data. FmpGeoAdjMidPanelIdx = tabctl.SelectedIndex;
                if (_viewModel != null  && !_isInitial)
                {
                    _viewModel.FmpGeometryMiddleTabIdx = tabctl.SelectedIndex;
                }
            }

            // Only changes not made by the code itself are recorded, including tab indices other
            // than 0 and 1.
            if (!_isInitial)
            {
                UndoSwitchPageIndex pageIndexHistory = new UndoSwitchPageIndex();
                pageIndexHistory.OwnerUIParts = this;
                // FromPage must be read before FmpGeoAdjTabIdx is overwritten below. Example:
                // moving from tab 0 to 1 stores FromPage 0 and ToPage 1.
                pageIndexHistory.FromPage = _data.FmpGeoAdjTabIdx;
                pageIndexHistory.ToPage = tabctl.SelectedIndex;
                UndoUtils.Add(pageIndexHistory);

                _data.FmpGeoAdjTabIdx = tabctl.SelectedIndex;
                if (_viewModel != null)
                {
                    _viewModel.FmpGeometryTabIdx = tabctl.SelectedIndex;
                }
            }

        }

        /// <summary>
        /// ページアンロードイベント
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void UserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page clears the undo history held by UndoUtils, so this page's entries
            // cannot be replayed after it unloads.
            UndoUtils.Clear();
        }

        private void deactive(string str)
        {
            // Reaches only the pages currently held in the frames. Each view model is switched off
            // if present.
            FmpGeoDetailAdjust? detailPage = frame_Detail.Content as FmpGeoDetailAdjust;
            if (detailPage != null)
            {
                FmpGeoDetailAdjustViewModel? detailViewModel = detailPage.DataContext as FmpGeoDetailAdjustViewModel;
                if (detailViewModel != null)
                {
                    detailViewModel.IsActive = false;
                }
            }

            FmpGeoOption? optionPage = frame_Option.Content as FmpGeoOption;
            if (optionPage != null)
            {
                FmpGeoOptionViewModel? optionViewModel = optionPage.DataContext as FmpGeoOptionViewModel;
                if (optionViewModel != null)
                {
                    optionViewModel.IsActive = false;
                }
            }
        }

        /// 操作履歴へのView更新用のコールバック
        /// <param name="history"></param>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries recorded by other instances are ignored.
            if(message.OwnerUIParts != this) return 0;

            if(message is UndoSwitchPageIndex)
            {
                UndoSwitchPageIndex history = message as UndoSwitchPageIndex;
                if(history != null)
                {
                    // Undo returns to FromPage and redo to ToPage. Setting SelectedIndex runs
                    // Tabctl_SelectionChanged, which updates the grid panel and _data.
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
                        throw new InvalidOperationException("history is null");
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            // Returns 0 in every case, including after a successful replay.
            return 0;
        }
    }
}
