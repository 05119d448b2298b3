/*
 * Code-behind for a projector color matching page. On each load it trims the color-type and
 * reset-mode combo boxes once to fit the view model's lists, then reloads the view model's data.
 * When the ContentsRootPanel and GeomtryPage services resolve, it shows a ProjectorCommonPanel in
 * the geometry page's side panel. It then starts a background loop that polls the view model's
 * UpdateColorFlag, so each nonzero value written there turns into one SendColorData call.
 * Unloading sets _isStopUpdate, which ends that loop, and unregisters the import-end message whose
 * handler refreshes the page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Pages.Projector;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ProjectorColorMatching.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorColorMatching : UiPage
    {
        #region Private Fields

        /// <summary>
        /// Created in the constructor and set as DataContext before InitializeComponent, so the
        /// XAML bindings resolve against it from the start.
        /// </summary>
        private ProjectorColorMatchingViewModel _vm;
        /// <summary>
        /// Cleared on load and set on unload; the send loop checks it on every pass and exits once
        /// it is true.
        /// </summary>
        private bool          _isStopUpdate;
        /// <summary>
        /// Limits the combo box trimming in Page_Loaded to the first load; repeating it on a later
        /// load would remove further items from lists that are already short.
        /// </summary>
        private bool          _initDoneFlg;
        /// <summary>
        /// Incremented by each send loop as it starts; an older loop ends when it sees a newer value.
        /// </summary>
        private int           _updateLoopId;
        
        #endregion

        #region Public Constructors

        public ProjectorColorMatching()
        {
            this._vm = new ProjectorColorMatchingViewModel();
            // Bindingの設定
            this.DataContext = _vm;
            this.InitializeComponent();
        }

        #endregion

        #region Private Methods

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with the Unregister call in Page_Unloaded, so the handler is only registered
            // while the page is loaded.
            WeakReferenceMessenger.Default.Register<string, string>(
                this,
                MessageToken.ImportPrjEnd,
                (o, p) =>
                {
                    // Refresh the current page when the project import has ended
                    this.RefreshPage();
                });

            // Initialize the ComboBox when the screen loads for the first time
            if (false == this._initDoneFlg)
            {
                // ColorModeList.Count decides how many of cbxColorType's five XAML items stay;
                // e.g. a count of 3 leaves indices 0 to 2.
                switch (this._vm.ColorModeList.Count)
                {
                    case 3:
                    {
                        // Only three color modes are available, so remove the last two items
                        this.cbxColorType.Items.RemoveAt(4);
                        // Index 4 is removed first; removing index 3 first would leave only four
                        // items, and RemoveAt(4) would then be out of range.
                        this.cbxColorType.Items.RemoveAt(3);
                    }
                        break;
                    case 4:
                    {
                        // Only four color modes are available, so remove the last item
                        this.cbxColorType.Items.RemoveAt(3);
                    }
                        break;
                    default:
                        // Do nothing if the 5 list items are all available
                        break;
                }

                // Remove the last reset mode item when only two reset modes are available
                if (this._vm.ResetSupportFlg &&
                    this._vm.ResetModeList.Count == 2)
                {
                    // Leaves reset-mode indices 0 and 1.
                    this.cbxResetMode.Items.RemoveAt(2);
                }

                // Hides every setting group until DoSelectionChanged runs for a selected color
                // type.
                this.CollapsedItem();

                this._initDoneFlg = true;
            }

            // The same three view model calls as ButtonReload_Click, run on every load rather than
            // only the first.
            this._vm.GetColorMatchingMode();
            this._vm.GetColorResetMode();
            this._vm.DoUpdateColorData();

            // Show the common projector panel in the side panel
            if (null != IntegratedImageAdjust.App.GetService<ContentsRootPanel>())
            {
                var geomtryPage = IntegratedImageAdjust.App.GetService<GeomtryPage>();
                if (null != geomtryPage)
                {
                    geomtryPage.ShowPanel(new ProjectorCommonPanel());
                }
            }

            this._isStopUpdate = false;
            // Cleared before the loop starts so that a value left from an earlier visit is not
            // sent at once.
            this._vm.UpdateColorFlag = 0;
            // The async void wrapper returns to Page_Loaded at its first await, while the loop
            // keeps running on the thread pool.
            this.OnLoadUpdateTask();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // The send loop leaves its while condition on its next check, which is after the
            // current 100 ms sleep or SendColorData call.
            this._isStopUpdate = true;
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }

        /// <summary>
        /// Refresh the current page
        /// </summary>
        private void RefreshPage()
        {
            // Called from the ImportPrjEnd message handler to reload the page after a project
            // import.
            this.NavigationService.Refresh();
        }

        private void DoSelectionChanged()
        {
            // Indices follow cbxColorType's items after trimming: 0 and any unlisted index hide
            // everything, 1 shows color3Grid, 2 shows color7Grid, and 3 depends on the item count.
            // The reset and user adjustment groups appear only when the view model's matching
            // support flags are set.
            switch (this.cbxColorType.SelectedIndex)
            {
                case 0:
                {
                    this.CollapsedItem();
                }
                    break;

                case 1:
                {
                    this.color3Grid.Visibility = Visibility.Visible;
                    this.color7Grid.Visibility = Visibility.Collapsed;
                    this.measurementData.Visibility = Visibility.Collapsed;
                    this.targetData.Visibility = Visibility.Collapsed;
                    this.resetData.Visibility = (this._vm.ResetSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                    this.UserAdiustmentData.Visibility = (this._vm.UserAdjustmentDataSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                    this.mode709.Visibility = Visibility.Collapsed;
                }
                    break;

                case 2:
                {
                    this.color3Grid.Visibility = Visibility.Collapsed;
                    this.color7Grid.Visibility = Visibility.Visible;
                    this.measurementData.Visibility = Visibility.Collapsed;
                    this.targetData.Visibility = Visibility.Collapsed;
                    this.resetData.Visibility = (this._vm.ResetSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                    this.UserAdiustmentData.Visibility = (this._vm.UserAdjustmentDataSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                    this.mode709.Visibility = Visibility.Collapsed;
                }
                    break;

                case 3:
                {
                    // With four items, original item 4 has moved into index 3 because item 3 was
                    // removed in Page_Loaded, so index 3 gets case 4's measurement and target
                    // layout. With five items, index 3 is the item that shows only mode709.
                    if (4 == this.cbxColorType.Items.Count)
                    {
                        this.color3Grid.Visibility = Visibility.Collapsed;
                        this.color7Grid.Visibility = Visibility.Collapsed;
                        this.measurementData.Visibility = Visibility.Visible;
                        this.targetData.Visibility = Visibility.Visible;
                        this.resetData.Visibility = (this._vm.ResetSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                        this.UserAdiustmentData.Visibility = (this._vm.UserAdjustmentDataSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                        this.mode709.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.color3Grid.Visibility = Visibility.Collapsed;
                        this.color7Grid.Visibility = Visibility.Collapsed;
                        this.measurementData.Visibility = Visibility.Collapsed;
                        this.targetData.Visibility = Visibility.Collapsed;
                        this.resetData.Visibility = Visibility.Collapsed;
                        this.UserAdiustmentData.Visibility = Visibility.Collapsed;
                        this.mode709.Visibility = Visibility.Visible;
                    }
                }
                    break;

                case 4:
                {
                    this.color3Grid.Visibility = Visibility.Collapsed;
                    this.color7Grid.Visibility = Visibility.Collapsed;
                    this.measurementData.Visibility = Visibility.Visible;
                    this.targetData.Visibility = Visibility.Visible;
                    this.resetData.Visibility = (this._vm.ResetSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                    this.UserAdiustmentData.Visibility = (this._vm.UserAdjustmentDataSupportFlg) ? Visibility.Visible : Visibility.Collapsed;
                    this.mode709.Visibility = Visibility.Collapsed;
                }
                    break;

                default:
                {
                    this.CollapsedItem();
                }
                    break;
            }
        }

        private async void OnLoadUpdateTask()
        {
            // Awaits the whole loop, so this method completes only when UpdateColorProcess
            // returns.
            await this.UpdateTaskCheckAsync();
        }

        private Task<string> UpdateTaskCheckAsync()
        {
            // Runs the polling loop on a thread-pool thread so that its Thread.Sleep calls do not
            // block the UI thread; the returned string is always empty.
            return Task.Run(
                () =>
                {
                    this.UpdateColorProcess();
                    return string.Empty;
                });
        }

        private void UpdateColorProcess()
        {
            // For example, if a second load raises the id from 1 to 2, the loop holding 1 fails
            // its check on its next pass, leaving the newer loop as the one that keeps polling.
            int loopId = Interlocked.Increment(ref this._updateLoopId);
            while (false == this._isStopUpdate &&
                   loopId == Volatile.Read(ref this._updateLoopId))
            {
                if (0 != this._vm.UpdateColorFlag)
                {
                    // The value is copied, the flag is cleared, and then the value is sent, so one
                    // nonzero request leads to one SendColorData call.
                    int set = this._vm.UpdateColorFlag;
                    this._vm.UpdateColorFlag = 0;

                    this._vm.SendColorData(set);
                }
                else
                {
                    // Idle poll interval: a request waits about 100 ms at most before the loop
                    // sees it.
                    Thread.Sleep(100);
                }
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Runs DoSelectionChanged only when an item is selected and the page has finished
        /// initializing, which skips changes raised while the XAML is still being loaded.
        /// </summary>
        private void cbxColorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Update the displayed settings for the selected color mode
            if (null != this.cbxColorType.SelectedItem &&
                true == this.IsInitialized)
            {
                this.DoSelectionChanged();
            }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Hides all seven setting groups; used for index 0, for unlisted indices and on the first
        /// load.
        /// </summary>
        private void CollapsedItem()
        {
            this.color3Grid.Visibility = Visibility.Collapsed;
            this.color7Grid.Visibility = Visibility.Collapsed;
            this.measurementData.Visibility = Visibility.Collapsed;
            this.targetData.Visibility = Visibility.Collapsed;
            this.resetData.Visibility = Visibility.Collapsed;
            this.UserAdiustmentData.Visibility = Visibility.Collapsed;
            this.mode709.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Public Methods

        public void Dispose()
        {
            // Marks the view model inactive and detaches it from the page, so bindings no longer
            // read from it.
            _vm.IsActive = false;
            this.DataContext = null;
        }
        #endregion

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            // Rereads the same data as Page_Loaded without trimming the combo boxes again or
            // restarting the send loop.
            this._vm.GetColorMatchingMode();
            this._vm.GetColorResetMode();
            this._vm.DoUpdateColorData();
        }
    }
}
