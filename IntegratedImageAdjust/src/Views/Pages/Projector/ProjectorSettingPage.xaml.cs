/*
 * Hosts the projector setup sub-pages for the device shown in the right floating window. The
 * constructor refreshes that projector's connection status and reopens the last chosen sub-page
 * from PjPreAdjustIdx. Each selection change sends a store-confirm message and a device update
 * request. When leaving index 3 for another page, it sends a custom command with value index 0,
 * then records the new index. Unloading sends a ProjectorGeoDeactive message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using LorviZa.ViewModels.Messager;
using Messager = LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorSettingPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorSettingPage : Wpf.Ui.Controls.UiPage, IDisposable
    {
        private ProjectorSettingPageViewModel _vm;
        /// <summary>
        /// Resolved while fields initialise, before the constructor body runs. It may be null, and
        /// every use checks for that.
        /// </summary>
        RightFloatingWindowViewModel rfwvm = App.GetService<RightFloatingWindowViewModel>();

        public ProjectorSettingPage()
        {
            // Set Properties
            _vm = new ProjectorSettingPageViewModel();
            DataContext = _vm;

            InitializeComponent();
            if (rfwvm != null)
            {
                ProjectorController? pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, rfwvm.ShowDeviceId) as ProjectorController;
                if (pj != null) { pj.UpdateConnectStatus(); }
                // The restored index lets the page reopen on the previous sub-page.
                this.RootNavigation.SelectedPageIndex = rfwvm.PjPreAdjustIdx;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Set Properties
            _vm.IsActive = false;
            // Clearing DataContext detaches bindings from the view model.
            DataContext = null;
        }

        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                // 内容保存ボタンのアクティブ制御用
                WeakReferenceMessenger.Default.Send<string, string>("RightPanel", Messager.MessageToken.ProjectorModuleStoreConfirm);

                //コンボボックスの設定保持初期化対応のため
                WeakReferenceMessenger.Default.Send<UpdateDeviceRequestMessage>(new UpdateDeviceRequestMessage(rfwvm.ShowDeviceId));
                //公式対応のマスク解除対応のため下の追加をする前のページインデックスが"エッジブレンディング"なら"共通"のuserkeyを送信する
                if (rfwvm.PjPreAdjustIdx == 3 && this.RootNavigation.SelectedPageIndex != 3)
                {
                    ProjectorController? pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, rfwvm.ShowDeviceId) as ProjectorController;
                    if (pj != null)
                    {
                        // A default struct with valueIdx set to 0 is passed.
                        IIAPjCmdValueSet valueSet = default;
                        valueSet.valueIdx = 0;
                        pj.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-BLACKLEVEL FREE SHAPE", valueSet);
                    }
                }
                // This runs after the index-3 check, so the check compares the previous index with
                // the new one. If it moved earlier, the custom command would never be sent.
                rfwvm.PjPreAdjustIdx = this.RootNavigation.SelectedPageIndex;
            }
        }

        /// <summary>
        /// Handles the Unloaded event of the UiPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // The payload is empty; the token alone carries the meaning.
            WeakReferenceMessenger.Default.Send<string, string>("", Messager.MessageToken.ProjectorGeoDeactive);
        }

    }
}
