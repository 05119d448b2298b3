/*
 * Backs the projector device's right panel: it holds bindable flags for the auto-adjust and layout
 * checkboxes and the device's display name, and turns incoming messages into page-navigation
 * events. Navigation requests matched to this panel's ObjectId, and the token messages registered
 * on activation, all lead into OnNavigation, which raises NavigationPage with a page index. The
 * auto-adjust flag has two writers: UpdateShowData sets it from the object's layout type, and the
 * UpdateAutoAdjustEnable message sets it from its text, so whichever runs last decides its value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceProjectorRightPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// チェックボックス制御 
        /// true: 自動調整を可能にする
        /// false: 自動調整を不可能にする
        /// </summary>
        [ObservableProperty]
        bool _autoAdjustEnable;

        /// <summary>
        /// チェックボックス制御 
        /// true: レイアウトを可能にする
        /// false: レイアウトを不可能にする
        /// </summary>
        [ObservableProperty]
        bool _autoLayoutEnable = true;

        /// <summary>
        /// デバイス名
        /// </summary>
        [ObservableProperty]
        string _devicesName = string.Empty;

        public event EventHandler<int>? NavigationPage;

        public ContentsDeviceProjectorRightPanelViewModel():base()
        {
            // Registered in the constructor rather than on activation, so requests are received
            // from construction onward; a request carrying another object's id raises nothing.
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (recipient, message) =>
            {
                if(message.ObjectId == ObjectId)
                {
                    OnNavigation(message.PageIndex);
                }
            });
            // The name is read once here; later refreshes come only from the UpdateDeviceName
            // message.
            UpadataDivicesName();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            /// 自動調整するかどうかUI上のパネルの動きを司る
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateAutoAdjustEnable, (o, m) =>
            {
                UpdateAutoAdjustEnable(m);
            });

            /// Pageの場所を設定する
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetNavigationPageIndex, (o, m) =>
            {
                // The message payload is ignored; the page index comes from the shared
                // CommonGlobal.lastPageIndex.
                OnNavigation(CommonGlobal.lastPageIndex);
            });

            /// デバイス名
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
        }
        /// <summary>
        /// 表示情報を更新する
        /// </summary>
        /// <param name="strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);
            /// プロジェクター縦積み横積みの場合自動調整からできない。
            ContentsOutlineObject? deviceItem = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            // Stack layout turns auto-adjust off and returns early; any other layout type turns it
            // back on, clearing an earlier false.
            if (deviceItem.PjLayoutInfo.LayoutType == PjLayoutTypes.STACK_LAYOUT)
            {
                AutoAdjustEnable = false;
                return;
            }
            AutoAdjustEnable = true;
        }
        private void OnNavigation(int index)
        {
            NavigationPage?.Invoke(this, index);
        }

        /// <summary>
        /// 自動調整の設定
        /// </summary>
        /// <param name="message"></param>
        private void UpdateAutoAdjustEnable(string message)
        {
            // Only the exact string "0" disables auto-adjust; "1", any other text or null enables
            // it.
            if ("0" == message)
            {
                AutoAdjustEnable = false;
            }
            else
            {
                AutoAdjustEnable = true;
            }
        }

        private void UpadataDivicesName()
        {
            ContentsOutlineObject? deviceItem = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            // When no object is found, DevicesName keeps its current value instead of being
            // cleared.
            if (deviceItem != null)
            {
                DevicesName = deviceItem.ObjName;
            }

        }

    }
}
