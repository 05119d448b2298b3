/*
 * Backs a projector settings page that shows the name of the projector object chosen by ObjectId.
 * It reads the name once at construction. While the page is active it listens for UpdateDeviceName
 * messages to refresh it, and deactivation stops that listening.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using IIAController.Controller;
using System.Windows;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Common;
using LorviZa.Model;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorSettingPageViewModel : BasePageViewModel
    {
        [ObservableProperty]
        private bool _simLock = true;

        [ObservableProperty] private string _devicesName=string.Empty;


        public ProjectorSettingPageViewModel()
        {
            UpadataDivicesLock();
            UpadataDivicesName();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The registration is tied to this instance and token, so OnDeactivated and
            // UnregisterSim can both remove it with the same token.
            WeakReferenceMessenger.Default.Register<string, string>(this,
                Messager.MessageToken.UpdateDeviceName, (o, m) =>
                {
                    UpadataDivicesName();
                });
        }

        protected override void OnDeactivated()
        {
            // Removes only the UpdateDeviceName handler added in OnActivated.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.UpdateDeviceName);
        }
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.UpdateDeviceName);
        }

        private void UpadataDivicesLock()
        {
            _ = (ProjectorObject)MasterDataManager.Default.GetObject(ObjectId);
        }

        private void UpadataDivicesName()
        {
            // Reads the current object on each call; when the lookup returns null the old name
            // stays displayed.
            var contents = (ProjectorObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                DevicesName = contents.ObjName;
            }
        }

    }
}
