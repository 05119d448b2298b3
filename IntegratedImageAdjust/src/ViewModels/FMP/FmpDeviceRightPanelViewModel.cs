/*
 * Shows the name of the FMP device whose id is ObjectId, reading it from MasterDataManager when
 * constructed and again whenever an UpdateDeviceName message arrives. While active the view model
 * listens on two string-token channels. An UnregisterSim message drops both subscriptions, whereas
 * deactivation drops only the name-update one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.FMP;

namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// FMPデバイス情報表示
    /// </summary>
    public partial class FmpDeviceRightPanelViewModel : BasePageViewModel
    {

       

        #region field

        [ObservableProperty]
        private string _devicesName = string.Empty;
        #endregion

        /// <summary>
        /// The name is loaded once here, before any activation, so it is filled even if no update
        /// message is ever sent.
        /// </summary>
        public FmpDeviceRightPanelViewModel() {
            UpadataDivicesName();
        }
        #region Function

        protected override void OnActivated()
        {
            base.OnActivated();
            //WeakReferenceMessengerを使用したメッセンジャー
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });

        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Removes only the device-name subscription; the UnregisterSim subscription is dropped
            // by UnregisterSim itself.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }
        

        private void UpadataDivicesName() {

            // Skips the lookup unless ObjectId is the current object, so a message for another
            // device leaves the name unchanged.
            if (!Utilities.Utilities.IsCurrentObject(ObjectId))
            {
                return;
            }
            var device = (FmpObject)MasterDataManager.Default.GetObject(ObjectId);
            // When the lookup yields null, DevicesName keeps its previous value, which is an empty
            // string at start.
            if (device!=null) {
                this.DevicesName = device.ObjName;
            }
        }
        #endregion
    }
}
