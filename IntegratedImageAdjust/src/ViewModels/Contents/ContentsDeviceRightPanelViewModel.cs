/*
 * Backs a device's right panel with bindable flags for the layout, auto-adjust and manual-adjust
 * checkboxes and the device name, and relays navigation requests as NavigationPage events that
 * carry a page index. Requests matched on ObjectId are received from construction onward, while
 * the token messages for auto-adjust, the saved page index and the device name are registered when
 * OnActivated runs, after base activation. Auto-adjust is set both by UpdateShowData from the
 * object's layout type and by the UpdateAutoAdjustEnable message, and the last call wins.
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

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceRightPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// チェックボックス制御 
        /// true: レイアウトを可能にする
        /// false: レイアウトを不可能にする
        /// </summary>
        [ObservableProperty]
        bool _autoLayoutEnable = true;

        /// <summary>
        /// チェックボックス制御 
        /// true: 自動調整を可能にする
        /// false: 自動調整を不可能にする
        /// </summary>
        [ObservableProperty]
        bool _autoAdjustEnable;

        /// <summary>
        /// チェックボックス制御 
        /// true: 手動調整を可能にする
        /// false: 手動調整を不可能にする
        /// </summary>
        [ObservableProperty]
        bool _manualAdjustEnable = true;

        /// <summary>
        /// デバイス名
        /// </summary>
        [ObservableProperty]
        string _devicesName = string.Empty;

        public event EventHandler<int> NavigationPage;

        public ContentsDeviceRightPanelViewModel() : base()
        {
            // Filters on ObjectId so that only requests aimed at this panel's object raise
            // NavigationPage; all others are dropped.
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (recipient, message) =>
            {
                if (message.ObjectId == ObjectId)
                {
                    OnNavigation(message.PageIndex);
                }
            });
            UpadataDivicesName();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            /// 自動調整のチェックボックスが制御する
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateAutoAdjustEnable, (o, m) =>
            {
                UpdateAutoAdjustEnable(m);
            });

            /// Pageの場所を設定する
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetNavigationPageIndex, (o, m) =>
            {
                // Ignores the message text and raises navigation again with the shared
                // CommonGlobal.lastPageIndex.
                OnNavigation(CommonGlobal.lastPageIndex);
            });

            /// デバイス名
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                // Re-reads the object's name on each message; the payload itself is unused.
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
            // A STACK_LAYOUT object gets auto-adjust off and returns; every other layout sets it
            // true, overriding an earlier "0" message.
            if (deviceItem.PjLayoutInfo.LayoutType == PjLayoutTypes.STACK_LAYOUT)
            {
                AutoAdjustEnable = false;
                return;
            }
            AutoAdjustEnable = true;
        }

        private void OnNavigation(int index)
        {
            // With no subscriber the null-conditional call does nothing, so a request raised
            // before the view attaches is not kept.
            NavigationPage?.Invoke(this, index);
        }


        /// <summary>
        /// 自動調整の設定
        /// </summary>
        /// <param name="message"></param>
        private void UpdateAutoAdjustEnable(string message)
        {
            // The comparison is exact: "0" turns auto-adjust off, while "1", other text or null
            // turns it on.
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
            // A missing object leaves DevicesName at its previous value.
            if (deviceItem != null)
            {
                DevicesName = deviceItem.ObjName;
            }

        }

    }
}
