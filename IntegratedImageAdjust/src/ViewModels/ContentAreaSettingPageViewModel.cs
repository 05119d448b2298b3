/*
 * A view model for one content-area settings page, tied to a single master-data object through
 * ObjectId, that exposes the object's name, type label and lock state plus the relative URIs of
 * its sub-pages. It looks the object up in MasterDataManager.Default and casts it to
 * ContentsOutlineSimObject; each refresh method returns without changes when the lookup gives
 * null. It talks to other parts of the app only through WeakReferenceMessenger. The constructor
 * subscribes to page-navigation requests, OnActivated subscribes the token-keyed channels, and
 * OnDeactivated or UnregisterSim drop them. Navigation requests end up raising NavigationPage with
 * a page index.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.CodeDom.Compiler;

namespace LorviZa.ViewModels
{
    /// <summary>
    ///  ContentArea设定页面ViewModel
    /// </summary>
    public partial class ContentAreaSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// ロックされていない場合true
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;

        /// <summary>
        /// Divisionと接続レイアウト所在页
        /// </summary>
        [ObservableProperty]
        private Uri _showPageDivisionAndLink = new Uri("ContentAreaSettingDivisionAndLinkPage.xaml", UriKind.Relative);

        /// <summary>
        /// 調整レイアウト所在页
        /// </summary>
        [ObservableProperty]
        private Uri _showPageAdjust = new Uri("AutoAdjustPage.xaml", UriKind.Relative);

        /// <summary>
        /// カメラレイアウト所在页
        /// </summary>
        [ObservableProperty]
        private Uri _showCamera = new Uri("ContentAreaSettingCameraPage.xaml", UriKind.Relative);

        /// <summary>
        /// 页面显示标题
        /// </summary>
        [ObservableProperty]
        private string _showTitle = "ContentArea Midea Proc.";

        /// <summary>
        /// 机器名
        /// </summary>
        [ObservableProperty]
        private string _devicesName = string.Empty;

        /// <summary>
        /// 机器类型名
        /// </summary>
        [ObservableProperty]
        private string _devicesTypeName = string.Empty;

        /// <summary>
        /// 页切换的event
        /// </summary>
        public event EventHandler<int> NavigationPage;

        /// <summary>
        /// 是否需要发送消息来展示右浮动窗口
        /// </summary>
        public bool IsSendMessage { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ContentAreaSettingPageViewModel() : base()
        {
            // 页切换的消息接收触发页切换
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (recipient, message) =>
            {
                // Only requests carrying this page's ObjectId are acted on, so several instances
                // can share the default messenger without switching each other's pages.
                if (message.ObjectId == ObjectId)
                {
                    OnNavigation(message.PageIndex);
                }
            });

            // Name, type label and lock state are read once here; later changes arrive through the
            // UpdateDeviceName, SettingUpdateLangText and UpdateDeviceLockSim channels, but only
            // while the page is active.
            UpadataDivicesName();
            UpadataDivicesLock();
        }

        /// <summary>
        /// 当页面被切换到的时候调用
        /// </summary>
        protected override void OnActivated()
        {

            // 消息通道请求此页面是否能被关闭
            WeakReferenceMessenger.Default.Register<RequestMessage<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose, (o, m) =>
            {
                // The reply to the close request is decided by whichever handler answers on
                // TransformPageClose, see CheckCanbeClose.
                CheckCanbeClose(m);
            }
                );

            //　页面传送过来的信息，更新FloatingWindow对于的数据
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate, (o, m) =>
            {
                UpdateShowData(m);
            }
             );

            //設定変更した機器名をここで受信、showTitleを変更する。
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            }
            );

            //言語情報をここで受信、showTitleを変更する。
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
             
                NeedUpdateLangText();
            }
            );

            // Re-reads the lock flag when the device lock changes.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                UpadataDivicesLock();
            }
            );

            //　左ツリーから上がってくるメッセージコール
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetNavigationPageIndexSim);
            // The messenger throws if the same recipient registers twice for the same message type
            // and token. OnDeactivated leaves this channel and UnregisterSim subscribed, so
            // without the Unregister just above, a second activation would throw.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetNavigationPageIndexSim, (o, m) =>
            {
                // The string payload is ignored; the target page comes from
                // CommonGlobal.Sim_LastPageIndex.
                OnNavigation(CommonGlobal.Sim_LastPageIndex);
            }
             );


            // Same unregister-then-register pattern as above, for the same reason.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {                
                UnregisterSim();
            }
             );


        }

        /// <summary>
        /// 当页面失去焦点的时候调用
        /// </summary>
        protected override void OnDeactivated()
        {
            //防止与其他页的事件冲突
            WeakReferenceMessenger.Default.Unregister<RequestMessage<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose);

            // Five channels are dropped here; SetNavigationPageIndexSim and UnregisterSim stay
            // subscribed after deactivation.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);


        }

        /// <summary>
        /// 取消事件注册
        /// </summary>
        protected void UnregisterSim()
        {
            // Removes the same five channels as OnDeactivated plus UnregisterSim itself.
            // SetNavigationPageIndexSim and the constructor's navigation subscription stay
            // registered.
            WeakReferenceMessenger.Default.Unregister<RequestMessage<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);            
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }


        /// <summary>
        /// 页改变
        /// </summary>
        /// <param name="index"></param>
        private void OnNavigation(int index)
        {
            // The index is passed on unchanged; with no subscriber nothing happens.
            NavigationPage?.Invoke(this, index);
        }

        /// <summary>
        /// Checks the canbe close.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void CheckCanbeClose(RequestMessage<bool> message)
        {


            // Whatever bool the TransformPageClose handler returns becomes this page's answer to
            // the close request.
            bool closeResult = WeakReferenceMessenger.Default.Send<CloseSubPageRequestMessager<bool>, string>(new CloseSubPageRequestMessager<bool>(), MessageToken.TransformPageClose);
            // RequestMessage.Reply throws if a response was already set, so an earlier reply from
            // another recipient is kept and no exception is raised.
            if (!message.HasReceivedResponse)
            {
                message.Reply(closeResult);
            }
        }

        /// <summary>
        /// データ更新
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            /*更新机器元数据*/
            base.UpdateShowData(message);
            // If no object exists for ObjectId, the title keeps its current value.
            ContentsOutlineSimObject currentObject = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (currentObject == null)
            {
                return;
            }
            // The object's name replaces the initial title string.
            ShowTitle = currentObject.ObjName.ToString();

        }

        /// <summary>
        /// 機器名更新
        /// </summary>
        private void UpadataDivicesName()
        {
            ContentsOutlineSimObject currentObject = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (currentObject == null)
            {
                return;
            }
            #region 更新图标的状态
            // Only Projector and FMP set DevicesTypeName. Controller, ExtremeAp and any other type
            // leave the previous value, which is empty at construction.
            switch (currentObject.ContentsOutlineTypes)
            {
                case ContentsOutlineTypes.Controller:
                    break;
                case ContentsOutlineTypes.Projector:
                    // The label comes from the language table, which is why NeedUpdateLangText
                    // calls this method again after a language change.
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_CA_Projector");
                    break;
                case ContentsOutlineTypes.FMP:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_CA_MediaProc");
                    break;
                case ContentsOutlineTypes.ExtremeAp:
                    break;
                default:
                    break;
            }
            #endregion
            DevicesName = currentObject.ObjName.ToString();
        }

        /// <summary>
        /// SimLock holds the inverse of the object's Lock flag. If the object is missing, the
        /// initial true is kept.
        /// </summary>
        private void UpadataDivicesLock()
        {
            ContentsOutlineSimObject currentObject = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (currentObject == null)
            {
                return;
            }

            // Example: Lock true gives SimLock false; Lock false gives true.
            SimLock = !currentObject.Lock;
        }

        /// <summary>
        /// 右下角浮动窗口显示传递过来的值
        /// </summary>
        /// <param name="navigateIndex">index</param>
        private void SendMessageToFloatingWinShowSomthing(int navigateIndex)
        {
            // 导航后显示的信息数据
            string navigateValue = navigateIndex.ToString();
            //　导航的页数和显示的信息人数通过Request放到消息通道中，等待FloaingWindow接受并处理改变显示内容
            WeakReferenceMessenger.Default.Send<string, string>(navigateValue, MessageToken.FloatingCenterWinShow);
        }

        /// <summary>
        /// Selects the navigate page.
        /// </summary>
        /// <param name="display">The display.</param>
        [RelayCommand]
        public void SelectNavigatePage(object display)
        {
            // contentareaの場合、左ナビはcontentareaとRouting 2種類に固定
            int ind = (int)display;

            // The parameter is unboxed to int, so anything other than a boxed int throws
            // InvalidCastException. Every index, 0 to 3 or any other, reaches the same break, so
            // the value matters only for the message sent below.
            switch (ind)
            {
                case 0: // reset

                case 1: // projector layout

                case 2: // division

                case 3: // camera layout
                    break;
                default:
                    break;
            }

            // ドラッグ＆移動した時は中央の浮き窗のデータ更新しない
            if (IsSendMessage)
            {
                // The index goes out as a string on FloatingCenterWinShow for the floating window
                // to handle.
                SendMessageToFloatingWinShowSomthing(ind);
            }

            // A caller that clears IsSendMessage suppresses exactly one message. Example: set
            // false during a drag, that call sends nothing, and the next call sends again.
            IsSendMessage = true;
        }

        /// <summary>
        /// 言語情報の変更
        /// </summary>
        public override void NeedUpdateLangText()
        {
            // The base update runs first, then the device type label is read again so it shows in
            // the new language.
            base.NeedUpdateLangText();

            // ヘッダーのタイトル更新
            UpadataDivicesName();
        }
    }
}
