/*
 * Shows a stage object's device name and its sim-lock flag, where SimLock holds the inverse of the
 * object's Lock. The constructor reads the object once by ObjectId. After activation, each
 * UpdateDeviceLockSim message re-reads the object and refreshes both properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System.Windows;

namespace LorviZa.ViewModels.Pages.Object.Stage
{
    public partial class StageSettingsPageViewModel : BasePageViewModel
    {
        private StageObject Sobject;

        [ObservableProperty]
        private bool _simLock = true;

        [ObservableProperty]
        private string _devicesName = string.Empty;

        public StageSettingsPageViewModel()
        {
            Sobject = (StageObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            SimLock = !Sobject.Lock;
            DevicesName = Sobject.ObjName;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The string payload is ignored, because the message only triggers a fresh lookup.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
             {
                 UpadataDivicesLock();
             });
        }

        void UpadataDivicesLock()
        {
            StageObject stageObject = (StageObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            // If the object is no longer found, the previous name and lock values stay displayed.
            if (stageObject == null)
            {
                return;
            }
            SimLock = !stageObject.Lock;
            DevicesName = stageObject.ObjName;
        }
    }
}
