using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using log4net;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;

namespace LorviZa.ViewModels.Pages.Object.Light
{
    public partial class LightSettingsPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Cached only at construction; the update handlers fetch the object again by ObjectId
        /// instead of using this field.
        /// </summary>
        private Model.LightObject Lightobject;
        /// <summary>
        /// Holds the inverse of the object's Lock flag, so true means unlocked; it stays true when
        /// no object is found.
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;

        [ObservableProperty]
        private string _devicesName = string.Empty;

        public LightSettingsPageViewModel()
        {
            // ObjectId is read during construction, so it must already resolve here. A result that
            // is not a LightObject throws InvalidCastException, while null passes through the
            // cast.
            Lightobject = (Model.LightObject)MasterDataManager.Default.GetObject(this.ObjectId);
            if (Lightobject != null)
            {
                SimLock = !Lightobject.Lock;
                DevicesName = Lightobject.ObjName;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The handlers ignore the message payload and read the object again from
            // MasterDataManager. Registering the same token twice for this recipient throws, so
            // UnregisterSim must run before another activation.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                UpadataDivicesLock();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });
        }

        /// <summary>
        /// This also removes its own handler, so after one UnregisterSim message all updates stop
        /// until OnActivated registers them again.
        /// </summary>
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        private void UpadataDivicesLock()
        {
            var Upobject = (Model.LightObject)MasterDataManager.Default.GetObject(this.ObjectId);
            // A missing object leaves the current value unchanged.
            if (Upobject == null)
                return;

            // For example, Lock false gives SimLock true.
            this.SimLock = !Upobject.Lock;
        }

        private void UpadataDivicesName()
        {
            var Upobject = (Model.LightObject)MasterDataManager.Default.GetObject(this.ObjectId);
            if (Upobject == null)
                return;

            DevicesName = Upobject.ObjName;
        }
    }
}
