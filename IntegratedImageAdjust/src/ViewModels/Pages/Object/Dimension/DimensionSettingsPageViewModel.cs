/*
 * Backs the dimension settings page by copying a dimension object's name and inverted lock flag
 * from the master data into bindable properties. The constructor reads both once by ObjectId.
 * Later changes arrive as UpdateDeviceName and UpdateDeviceLockSim messages. Their handlers are
 * registered in OnActivated and re-read the object instead of using the cached Dimensionobject. An
 * UnregisterSim message removes all three subscriptions at once.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Pages.Object.Dimension
{
    /// <summary>
    /// DimensionSettingsPageViewModel.
    /// </summary>
    public partial class DimensionSettingsPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Simロック
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;

        /// <summary>
        /// デバイス名
        /// </summary>
        [ObservableProperty]
        private string _devicesName = string.Empty;

        /// <summary>
        /// DimensionSettingsPageViewModel
        /// </summary>

        public DimensionSettingsPageViewModel()
        {
            // The object is looked up by ObjectId during construction; when no entry resolves,
            // SimLock and DevicesName keep their initial values.
            this.Dimensionobject = (DimensionObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            // The direct cast throws if the id resolves to another object type; a null lookup
            // keeps SimLock true and DevicesName empty.
            if (this.Dimensionobject != null)
            {
                // SimLock is the inverse of Lock: a locked object gives SimLock false.
                this.SimLock = ! this.Dimensionobject.Lock;
                this.DevicesName = this.Dimensionobject.ObjName;
            }
        }

        /// <summary>
        /// DimensionObject
        /// </summary>
        private DimensionObject Dimensionobject;


        /// <summary>
        /// 使用中Sim画面開く⇒登録する
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // The handlers ignore the message payload, so any broadcast on these tokens refreshes
            // this page from its own ObjectId.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) => { this.UpadataDivicesName(); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) => { this.UpadataDivicesLock(); });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) => { this.UnregisterSim(); });
        }

        /// <summary>
        /// Unregister
        /// </summary>
        protected void UnregisterSim()
        {
            // Removes the subscriptions added in OnActivated, including the one whose message
            // triggered this call; OnActivated running again would register them anew.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        /// <summary>
        /// Divicesロック
        /// </summary>
        private void UpadataDivicesLock()
        {
            // Re-reads the object so the latest Lock value is used; when the id no longer
            // resolves, SimLock keeps its previous value.
            DimensionObject information = (DimensionObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (information == null)
            {
                return;
            }

            this.SimLock = ! information.Lock;
        }

        /// <summary>
        /// Divicesの名前更新
        /// </summary>
        private void UpadataDivicesName()
        {
            DimensionObject information = (DimensionObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (information != null)
            {
                this.DevicesName = information.ObjName;
            }
        }
    }
}
