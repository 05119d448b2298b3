/*
 * Settings page view model showing the LED display object's name and a lock flag stored inverted.
 * The constructor reads both values once. After OnActivated, messages carrying the
 * UpdateDeviceName or UpdateDeviceLockSim tokens look the object up again and refresh the matching
 * property. A message with the UnregisterSim token removes all three registrations, including its
 * own.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;

namespace LorviZa.ViewModels.Pages.Object.LedDisplay
{
    /// <summary>
    /// 設定ビューモデル
    /// </summary>
    public partial class LedDisplaySettingsPageViewModel: BasePageViewModel
    {
        /// <summary>
        /// Set only in the constructor; the refresh methods use their own local lookup.
        /// </summary>
        LedDisplayObject ledDisplayObject;

        /// <summary>
        /// Holds the inverse of the object's Lock: Lock true gives SimLock false.
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;
        [ObservableProperty]
        private string _devicesName = string.Empty;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedDisplaySettingsPageViewModel()
        {
            // When no object exists for ObjectId, SimLock and DevicesName keep their initial values.
            ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            if (ledDisplayObject != null)
            {
                SimLock = !ledDisplayObject.Lock;
                DevicesName = ledDisplayObject.ObjName;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            /*
             * プロパティとログの折り畳みボタンを押した時、
             * 今開いてる画面のmessageを受け取ります
             */

            //Device name
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName,
           (o, m) =>
           {
               // The message payload is ignored; only the token selects the handler.
               UpadataDivicesName();
           });

            //Device lock
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim,
           (o, m) =>
           {
               UpadataDivicesLock();
           });

            //画面隠れる
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim,
           (o, m) =>
           {
               UnregisterSim();
           });
        }
        /**
         * 登記抹消アクション
         */
        protected void UnregisterSim()
        {
            // After this runs, no further refresh messages reach the page until OnActivated
            // registers the handlers again.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        /*
         * ロックボタンのアクション
         */
        private void UpadataDivicesLock()
        {
            //保存されてる値を読み取ります
            LedDisplayObject ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            // A missing object leaves SimLock at its last value.
            if (ledDisplayObject == null)
            {
                return;
            }
            SimLock = !ledDisplayObject.Lock;
        }

        /*
         * 名前が変わる時の動作
         */

        private void UpadataDivicesName()
        {
            LedDisplayObject ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            // A null lookup keeps the previously shown name.
            if (ledDisplayObject != null)
            {
                DevicesName = ledDisplayObject.ObjName;
            }

        }
    }
}
