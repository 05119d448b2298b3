/*
 * Hosts the on-site projector blending page, which holds two tabs: an edge-blending page and a
 * black-level page. The constructor resolves the view model, the edge-blending page and a middle
 * panel from the application service container, and hands the same edge-blending page to the
 * black-level page so both share it. On load, the page copies the device shown in the right
 * floating window into its view model. On each tab switch, the page regenerates the panel's
 * individual data when needed and switches the test pattern between "Black" and "OFF". It then
 * refreshes the four frame areas of the middle panel, logging any missing reference instead of
 * failing.
 */
using System;



using System.Windows;
using System.Windows.Controls;

using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.Views.Pages;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Windows;
using Microsoft.Extensions.Logging;
using log4net;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorBlendingOnsite.xaml の相互作用ロジック
    /// </summary>   
    public partial class ProjectorBlendingOnsite : Page
    {
        /// <summary>
        /// Resolved in the constructor before InitializeComponent, and also used as the
        /// DataContext.
        /// </summary>
        private ProjectorBlendingViewModel _viewModel;
        /// <summary>
        /// Created here with projectorEdgeBlending. Its _vm supplies most of the flags read in
        /// Tabctl_SelectionChanged.
        /// </summary>
        private ProjectorBlackLevelOnsite projectorBlackLevel;
        private ProjectorEdgeBlendingOnsite projectorEdgeBlending;
        /// <summary>
        /// The panel whose four frame areas are refreshed at the end of each tab switch.
        /// </summary>
        private ProjectorEdgeBlendingPanelOnsite middlePanel;

        public ProjectorBlendingOnsite()
        {
            _viewModel = App.GetService<ProjectorBlendingViewModel>();
            // The DataContext is set before InitializeComponent so that bindings declared in XAML
            // resolve against this view model as soon as they are created.
            this.DataContext = _viewModel;
            InitializeComponent();
            middlePanel = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
            projectorEdgeBlending = App.GetService<ProjectorEdgeBlendingOnsite>();

            EdgeBlending.Content = projectorEdgeBlending;
            // projectorEdgeBlending must already be resolved here, because the black-level page is
            // built around that same instance.
            projectorBlackLevel = new ProjectorBlackLevelOnsite(projectorEdgeBlending);
            BlackLevel.Content = projectorBlackLevel;

        }
        /// <summary>
        /// Runs on every load of the page, so the device id is refreshed each time the page is
        /// shown again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitBlending();
        }

        private void InitBlending()
        {
            // If either the service or _viewModel is null, ObjectId is left unchanged.
            RightFloatingWindowViewModel rViewModel = App.GetService<RightFloatingWindowViewModel>();
            if (rViewModel != null)
            {
                if (_viewModel != null)
                {
                    _viewModel.ObjectId = rViewModel.ShowDeviceId;
                }
            }
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so it also arrives from ComboBoxes or
        /// ListBoxes inside the tabs; only the tab control's own changes are handled.
        /// </summary>
        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 不是tabctl正常不运行
            if (e.Source is not TabControl)
            {
                return;
            }
            // 切换到编辑区或者调整点画面
            if (_viewModel != null && projectorBlackLevel._vm._ebAdjustData != null)
            {
                // Resolved again from the service container rather than read from middlePanel. The
                // selected tab index is recorded on it before any data is regenerated.
                ProjectorEdgeBlendingPanelOnsite _edgeBlendingPanel = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
                if (_edgeBlendingPanel != null)
                {
                    _edgeBlendingPanel.tabIndex = tabctl.SelectedIndex;
                    if (tabctl.SelectedIndex != 0)
                    {
                        // Individual data is regenerated behind a progress dialog when
                        // GeometryChecked is false or ModeSelectIndex is not 0. With geometry
                        // checked and mode 0, no regeneration takes place.
                        if (!projectorBlackLevel._vm.GeometryChecked ||
                            projectorBlackLevel._vm.ModeSelectIndex != 0 ||
                            !projectorBlackLevel._vm.IsShowEdgeBlendingMode &&
                            projectorBlackLevel._vm.ModeSelectIndex != 0)
                        {
                            ProgressBarWindow.ShowDialog(() =>
                            {
                                _edgeBlendingPanel.MakeIndividualData();
                            });
                        }

                        // On a non-zero tab, the projector shows the "Black" pattern only if the
                        // stored test-pattern flag is set. PatternChecked is then synced to that
                        // flag either way.
                        if (projectorBlackLevel._vm._ebAdjustData.IsTestPatternChecked)
                        {
                            projectorBlackLevel._vm.SetTestPattern("Black");
                        }
                        projectorBlackLevel._vm.PatternChecked = projectorBlackLevel._vm._ebAdjustData.IsTestPatternChecked;
                    }
                    else
                    {
                        // Back on tab 0, the pattern is turned off if either the live flag or the
                        // stored flag is still set.
                        if (projectorBlackLevel._vm.PatternChecked ||
                            projectorBlackLevel._vm._ebAdjustData.IsTestPatternChecked)
                        {
                            projectorBlackLevel._vm.SetTestPattern("OFF");
                        }

                        if (projectorEdgeBlending != null && projectorEdgeBlending._viewModel != null)
                        {
                            // Regeneration on tab 0 depends only on ControlMode. For example,
                            // ControlMode 3 regenerates and ControlMode 2 does not.
                            if (projectorEdgeBlending._viewModel._ebAdjustData.EbSetting.ControlMode > 2)
                            {
                                ProgressBarWindow.ShowDialog(() =>
                                {
                                    _edgeBlendingPanel.MakeIndividualData();
                                });
                            }
                        }
                        else
                        {
                            // The exception is thrown and caught locally only to log which
                            // reference was null. Execution then continues to the frame refresh
                            // below.
                            try
                            {
                                // 現在位置（デバッグ出力含む）
                                DebugInfo.GetLocation();
                                if (projectorEdgeBlending == null)
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorEdgeBlending is null"));
                                if (projectorEdgeBlending._viewModel == null)
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorEdgeBlending._viewModel is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                // 例外を記録して継続可能
                                LogUtils.Error(ex, null);
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when _viewModel or the stored adjust data is null. The null that caused
                // it is logged, and the frame refresh still runs.
                try
                {
                    // 現在位置（デバッグ出力含む）
                    DebugInfo.GetLocation();
                    if (_viewModel == null)
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_viewModel is null"));
                    if (projectorBlackLevel._vm._ebAdjustData == null)
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorBlackLevel._vm._ebAdjustData is null"));
                }
                catch (InvalidOperationException ex)
                {
                    // 例外を記録して継続可能
                    LogUtils.Error(ex, null);
                }
            }

            // 枠線
            if (middlePanel != null && projectorEdgeBlending != null && projectorEdgeBlending._viewModel != null)
            {
                // Each frame is enabled only when its area is shown and edge blending is enabled.
                // The last argument passes MarkersChecked only while adjustment points are shown,
                // and true otherwise. For example, with IsShowAdjustmentPoint false and
                // MarkersChecked false, true is still passed.
                middlePanel.SetEdgeBlendingAreaEnable(EdgeBlendingFrameType.LeftFrame,
                    projectorBlackLevel._vm.IsShowLeftArea && projectorEdgeBlending._viewModel.IsEbEnable,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint,
                    projectorEdgeBlending._viewModel.IsShowMarkers,
                    projectorBlackLevel._vm.GeometryChecked,
                    projectorBlackLevel._vm.LeftFreeShapChecked,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint ?
                        projectorBlackLevel._vm.MarkersChecked : true);
                middlePanel.SetEdgeBlendingAreaEnable(EdgeBlendingFrameType.UpperFrame,
                    projectorBlackLevel._vm.IsShowUpperArea && projectorEdgeBlending._viewModel.IsEbEnable,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint,
                    projectorEdgeBlending._viewModel.IsShowMarkers,
                    projectorBlackLevel._vm.GeometryChecked,
                    projectorBlackLevel._vm.UpperFreeShapChecked,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint ?
                        projectorBlackLevel._vm.MarkersChecked : true);
                middlePanel.SetEdgeBlendingAreaEnable(EdgeBlendingFrameType.RightFrame,
                    projectorBlackLevel._vm.IsShowRightArea && projectorEdgeBlending._viewModel.IsEbEnable,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint,
                    projectorEdgeBlending._viewModel.IsShowMarkers,
                    projectorBlackLevel._vm.GeometryChecked,
                    projectorBlackLevel._vm.RightFreeShapChecked,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint ?
                        projectorBlackLevel._vm.MarkersChecked : true);
                middlePanel.SetEdgeBlendingAreaEnable(EdgeBlendingFrameType.LowerFrame,
                    projectorBlackLevel._vm.IsShowLowerArea && projectorEdgeBlending._viewModel.IsEbEnable,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint,
                    projectorEdgeBlending._viewModel.IsShowMarkers,
                    projectorBlackLevel._vm.GeometryChecked,
                    projectorBlackLevel._vm.LowerFreeShapChecked,
                    projectorBlackLevel._vm.IsShowAdjustmentPoint ?
                        projectorBlackLevel._vm.MarkersChecked : true);
            }
            else
            {
                // Reports which of the three references was missing. In that case the frames keep
                // their previous state.
                try
                {
                    // 現在位置（デバッグ出力含む）
                    DebugInfo.GetLocation();
                    if (middlePanel == null)
                        throw new InvalidOperationException(DebugInfo.FormatMessage("middlePanel is null"));
                    if (projectorEdgeBlending == null)
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorEdgeBlending is null"));
                    if (projectorEdgeBlending._viewModel == null)
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorEdgeBlending._viewModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    // 例外を記録して継続可能
                    LogUtils.Error(ex, null);
                }
            }
        }
    }
}
