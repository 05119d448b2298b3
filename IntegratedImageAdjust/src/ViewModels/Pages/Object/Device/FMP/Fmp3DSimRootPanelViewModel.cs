/*
 * Keeps the FMP 3D simulation root panel in step with the FMP output object that has the inherited
 * ObjectId. SimLock holds the opposite of the object's Lock flag, and DevicesName holds its name.
 * Both are loaded in the constructor and reloaded when a message arrives on the matching messenger
 * token while the view model is active. The registrations are removed on deactivation, or earlier
 * when an UnregisterSim message arrives.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimRootPanelViewModel : BasePageViewModel
    {

        #region Member
        /// <summary>
        /// Keeps its previous value, true at first, when no object is found for ObjectId; otherwise
        /// it holds the opposite of FmpOutput.Lock.
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;

        [ObservableProperty]
        private string _devicesName = string.Empty;
        #endregion

        #region Constructor
        public Fmp3DSimRootPanelViewModel() {
            this.UpadataDivicesLock();
            this.UpadataDivicesName();
        }
        #endregion

        #region Method
        /// <summary>
        /// OnActivated
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Message payloads are ignored, and each token only triggers a reload from master
            // data. WeakReferenceMessenger rejects a second registration of the same recipient,
            // message type and token, so these registrations must be removed before the next
            // activation.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                this.UpadataDivicesLock();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                this.UpadataDivicesName();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                this.UnregisterSim();
            });
        }

        /// <summary>
        /// OnDeactivated
        /// </summary>
        protected override void OnDeactivated()
        {
            // Unregistering a token that is no longer registered, for example after UnregisterSim
            // has run, has no effect.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
            base.OnDeactivated();
        }

        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        private void UpadataDivicesLock()
        {
            var fmp = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if(fmp == null)
            {
                return;
            }
            this.SimLock = !fmp.Lock;
        }

        private void UpadataDivicesName()
        {
            // Skips the reload unless ObjectId is the current object, so the previous name stays
            // in place.
            if (!Utilities.Utilities.IsCurrentObject(this.ObjectId)) return;
            var fmp = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            DevicesName = fmp.ObjName;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }
        #endregion
    }
}
