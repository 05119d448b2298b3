/*
 * Defines a bindable output-list item and a page view model that mirrors a device's lock state and
 * name from the master data store. The view model fetches its object by ObjectId when constructed
 * and again whenever an update message for the name or lock arrives. OnActivated registers the
 * handlers, and the unregister message removes all three, including its own. SimLock holds the
 * inverse of the object's Lock flag.
 */
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using Microsoft.Win32;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    #region output class
    public partial class FmpOutputItem : ObservableRecipient
    {

        [ObservableProperty]
        private string _fmpOutputId = string.Empty;

        [ObservableProperty]
        private string _fmpOutputName = string.Empty;

        [ObservableProperty]
        private bool _isEnable = true;

        [ObservableProperty]
        public bool? _showIsEnabled = true;

        [ObservableProperty]
        public string _projctionId = string.Empty;

        /// <summary>
        /// Plain field, not generated as an observable property, so assigning it raises no change
        /// notification.
        /// </summary>
        public string oldprojctionId = string.Empty;

        [ObservableProperty]
        private bool _isShow = false;

        // Attribute is Not showed in FmpOutputPage
        public object? LinkedDevice;
    }
    #endregion
    public partial class MediaProcSettingsPageViewModel : BasePageViewModel
    {

        [ObservableProperty]
        private bool _simLock = true;

        [ObservableProperty]
        private string _devicesName = string.Empty;

        private FmpObject fmpobject;

        #region constructor
        public MediaProcSettingsPageViewModel()
        {
            // The cast throws if the stored object is not an FmpObject, while a null result passes
            // through to the check below.
            fmpobject = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

            if (fmpobject != null)
            {
                // Inverted on purpose: a locked object gives SimLock false.
                SimLock = !fmpobject.Lock;
                DevicesName = fmpobject.ObjName;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            //デバイス名を変更に関するメッセージ受付
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName,
                (o, m) =>
                {
                    UpadataDivicesName();
                });

            //デバイスロックシムに関するメッセージ受付
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim,
                            (o, m) =>
                            {
                                UpadataDivicesLock();
                            });

            //デバイス解除時の通信
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim,
                (o, m) =>
                {
                    UnregisterSim();
                });
        }
        #endregion

        #region 呼び出し処理
        /// <summary>
        /// Handlers are removed by token, so the page stops following updates until OnActivated
        /// registers them again.
        /// </summary>
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        private void UpadataDivicesLock()
        {
            // The object is fetched by ObjectId again instead of using the cached field, and if
            // none is found SimLock keeps its last value.
            FmpObject div = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (div == null) return;
            SimLock = !div.Lock;
        }

        private void UpadataDivicesName()
        {
            FmpObject div = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            // If no object is found, DevicesName keeps its previous value.
            if (div != null)
            {
                DevicesName = div.ObjName;
            }
        }
        #endregion 呼び出し処理
    }
}
