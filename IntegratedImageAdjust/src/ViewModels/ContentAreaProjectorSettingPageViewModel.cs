/*
 * View model for a page that shows one content-area device's name, type label and simulator lock,
 * read from the master data manager by ObjectId. It talks to the rest of the app only through
 * WeakReferenceMessenger. The constructor subscribes to navigation requests that carry its
 * ObjectId and re-raises them as NavigationPage. OnActivated subscribes to token-keyed close,
 * refresh, rename, language and lock messages, which OnDeactivated or UnregisterSim remove again.
 * The UnregisterSim subscription is kept through deactivation, so a later UnregisterSim message
 * can still clear the token-keyed handlers, including itself.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// コンテンツエリア用のプロジェクター設定をおこなうページ
    /// </summary>
    public partial class ContentAreaProjectorSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Raised by OnNavigation with the page index taken from a NavigateNewPageRequestMessage
        /// whose ObjectId matches this instance; with no subscribers nothing happens.
        /// </summary>
        public event EventHandler<int>? NavigationPage;
        #region プロパティ
        // シミュレータロック
        [ObservableProperty]
        private bool _simLock = true;

        // 表示タイトル
        [ObservableProperty]
        private string _showTitle = "ContentArea Projector";

        //デバイス名
        [ObservableProperty]
        private string _devicesName = string.Empty;

        //デバイスタイプ名
        [ObservableProperty]
        private string _devicesTypeName = string.Empty;
        #endregion
        #region コマンド処理

        /// <summary>
        /// ページ選択
        /// </summary>
        [RelayCommand]
        public void SelectNavigatePage(object display)
        {
            // Unboxing cast: display must be a boxed int, otherwise an InvalidCastException is
            // thrown before any message is forwarded.
            int index = (int)display;
            switch (index)
            {
                // 入力自動調整
                case 0:
                    break;
                // 明るさ調整
                case 1:
                    break;
                // カラー調整
                case 2:
                    break;
                // ピント調整
                case 3:
                    break;
            }
            // Reached for every index, including values outside 0 to 3, because no case returns
            // early.
            SendMessageToFloatingWinShowSomthing(index);
        }
        #endregion
        #region publicメソッド
        public override void NeedUpdateLangText()
        {
            // The base refresh runs first; afterwards the device type label is read again, since
            // it comes from a language text lookup.
            base.NeedUpdateLangText();
            UpadataDivicesName();
        }
        #endregion
        #region プライベートメソッド
        #region 初期化系
        /// <summary>
        /// The navigation subscription made here is not removed by OnDeactivated or UnregisterSim,
        /// so it stays in place for the life of the instance. Name and lock are loaded at once so
        /// the bound properties hold values before any update message arrives.
        /// </summary>
        public ContentAreaProjectorSettingPageViewModel()
        {
            //ページオープン処理
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (recipient, message) =>
            {
                // Navigation requests go to every registered view model, so only the one whose
                // ObjectId matches reacts.
                if (message.ObjectId == this.ObjectId)
                {
                    OnNavigation(message.PageIndex);
                }
            });
            //Device名更新
            UpadataDivicesName();
            //Device Lock更新
            UpadataDivicesLock();
        }

        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<RequestMessage<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate, (o, m) =>
            {
                UpdateShowData(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                NeedUpdateLangText();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                UpadataDivicesLock();
            });
            // The toolkit messenger throws if the same recipient registers twice for one message
            // type and token, and OnDeactivated may have left this handler registered, so it is
            // removed before being added again.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });
        }

        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<RequestMessage<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            // Keeps the UnregisterSim handler alive after deactivation; the IsRegistered check
            // avoids the duplicate-registration exception when the handler is still present.
            if (!WeakReferenceMessenger.Default.IsRegistered<string, string>(this, MessageToken.UnregisterSim))
            {
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
                {
                    UnregisterSim();
                });
            }
        }
        /// <summary>
        /// Removes the five activation handlers and the UnregisterSim handler itself; removing one
        /// that is not registered does nothing. The constructor's navigation handler is left in
        /// place.
        /// </summary>
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<RequestMessage<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }
        #endregion 初期化系
        #region 機能系
        private void OnNavigation(int index)
        {
            NavigationPage?.Invoke(this, index);
        }
        /// <summary>
        /// 表示を閉じるかどうか確認
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(RequestMessage<bool> message)
        {
            // The close decision comes from whichever recipient answers the TransformPageClose
            // request; this method only passes that answer on to the floating window's request.
            var realycanclose = (bool)WeakReferenceMessenger.Default.Send(new CloseSubPageRequestMessager<bool>(), MessageToken.TransformPageClose);

            // A RequestMessage accepts only one reply and Reply throws once a response is set, so
            // this handler replies only when no other recipient has answered yet.
            if (message.HasReceivedResponse != true)
            {
                message.Reply(realycanclose);
            }
        }

        /// <summary>
        /// 表示情報の更新
        /// </summary>
        public override void UpdateShowData(string message)
        {
            base.UpdateShowData(message);
            // IIAデータ更新
            var selectObject = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            // If ObjectId no longer maps to an object, the previous title is kept.
            if (selectObject == null)
            {
                return;
            }
            // データがある場合のみ、表示データを書き換える
            ShowTitle = selectObject.ObjName.ToString();
        }
        //Device名更新
        private void UpadataDivicesName()
        {
            var device = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (device == null)
            {
                return;
            }
            // 区域のタイプによって記載内容変更
            switch (device.ContentsOutlineTypes)
            {
                // プロジェクター
                case ContentsOutlineTypes.Projector:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_CA_Projector");
                    break;
                // 映像切替器
                case ContentsOutlineTypes.FMP:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_CA_MediaProc");
                    break;
                // Any other outline type leaves DevicesTypeName unchanged, which is an empty
                // string on a fresh instance, while DevicesName below is still updated.
                default:
                    break;
            }
            DevicesName = device.ObjName.ToString();
        }
        //Device Lock
        private void UpadataDivicesLock()
        {
            // If the object is missing, SimLock keeps its previous value, which is true on a fresh
            // instance. For example, device.Lock true gives SimLock false, and device.Lock false
            // gives SimLock true.
            var device = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (device == null)
            {
                return;
            }
            // プロパティのLockがtrueだと操作ができないしないので逆にする
            SimLock = !device.Lock;
        }
        //親へメッセージ投げる
        private void SendMessageToFloatingWinShowSomthing(int navigateIndex)
        {
            // applicationの右画面切り替えとくっついてないので送らない。ページ切り替わり時にIIA側で発火
        }
        #endregion 機能系
        #endregion プライベートメソッド
    }
}
