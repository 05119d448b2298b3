/*
 * Shows geometry adjustment settings for the device picked in the right floating window and keeps
 * them current after project imports and reloads. The constructor loads that device's data into
 * the shared view model. Loading the page subscribes to the import-finished message, and unloading
 * drops the subscription. An import clears the base grids held in the first three warp history
 * entries and refreshes. The reload button refreshes, resets the grid panel's warp data and
 * broadcasts a reload message.
 */
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using System;


namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoEnable.xaml interaction logic
    /// </summary>
    public partial class ProjectorGeoEnable : Page
    {
        public ProjectorGeoEnable()
        {
            this.InitializeComponent();

            ProjectorGeoEnableViewModel viewModel = App.GetService<ProjectorGeoEnableViewModel>();
            RightFloatingWindowViewModel rightFloat = App.GetService<RightFloatingWindowViewModel>();
            // 右浮出画面からデバイス情報を取得
            string deviceId = String.Empty;
            if (rightFloat != null)
            {
                deviceId = rightFloat.ShowDeviceId;
                if (!String.IsNullOrEmpty(deviceId) && viewModel != null)
                {
                    viewModel.UpdateShowData(deviceId);
                    // 初期処置を行う
                    viewModel.IsInitial = true;
                    // 表示値の更新を行う
                    viewModel.RefreshGeoData();
                    viewModel.IsInitial = false;
                    // Without a device id the DataContext stays unset, so the bindings show
                    // nothing.
                    this.DataContext = viewModel;
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Unregistering first keeps a repeated Loaded event from registering twice for the
            // same token, which WeakReferenceMessenger rejects with an exception.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportPrjEnd, (o, p) =>
            {
                ImportRefreshPage();
            });
            ProjectorGeoEnableViewModel viewModel = App.GetService<ProjectorGeoEnableViewModel>();
            if (viewModel != null)
            {
                viewModel.RefreshGeoData();
            }
        }

        private void cbxCoordinate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 確認メッセージ 暫定対応
            WeakReferenceMessenger.Default.Send<string, string>("SaveIn", MessageToken.ProjectorModuleStoreConfirm);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops import notifications from refreshing this page while it is not shown.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }

        private void ImportRefreshPage()
        {
            ProjectorGeoEnableViewModel viewModel = App.GetService<ProjectorGeoEnableViewModel>();
            if (viewModel != null)
            {
                ProjectorObject prjObj = IIAController.Controller.MasterDataManager.Default.GetObject(viewModel.StrObjId) as ProjectorObject;
                if(prjObj != null)
                {
                    // モデル履歴を所持しているので、登録データは空にしておく
                    for(int index = 0; index < 3; index++)
                    {
                        // Indexes 0 to 2 require at least three slots in WarpHistoryList; empty
                        // slots are skipped, and each filled slot's first adjust entry must be a
                        // WarpAdjustData or the cast throws.
                        if(prjObj.AdjustInfo.WarpHistoryList[index] != null)
                        {
                            ((WarpAdjustData)prjObj.AdjustInfo.WarpHistoryList[index].AdjustDataList[0]).BaseGridData.Clear();
                        }
                    }
                }
                viewModel.RefreshGeoData();
                viewModel.SaveInChangedRefresh();
            }
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            ProjectorGeoEnableViewModel viewModel = App.GetService<ProjectorGeoEnableViewModel>();
            if (viewModel != null)
            {
                viewModel.RefreshGeoData();
                ProjectorGeoAdjustGridPanel ucGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
                if (ucGridPanel != null)
                {
                    ucGridPanel.InitWarpData(true);
                }
            }

            // Sent with an empty payload even when no view model is found, so listeners react to
            // the reload itself.
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.ProjectorGeoReload);
        }
    }
}
