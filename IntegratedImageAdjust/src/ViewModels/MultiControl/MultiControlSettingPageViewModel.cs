/*
 * Keeps the multi-control settings page's SimLock, IsProperty and IsAppearance flags in step with
 * the objects selected in MasterDataManager's multi-control object. The constructor and the
 * messenger handlers recompute these flags. Any locked selected object sets SimLock, and a
 * selection made only of Component or ResizeText objects sets it when it is clear. A selection
 * that contains a ProjectorObject turns on the property and appearance flags; one without a
 * projector raises NavigationPage with index 0. Handlers are registered on activation and removed
 * in part on deactivation or by an UnregisterSim message.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using IIAController.Controller;

namespace LorviZa.ViewModels.MultiControl
{
    public partial class MultiControlSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Set by a locked selected object, by an all-Component/ResizeText selection, or by a
        /// "True" tools-change message; cleared by "False" or when UpadataDivicesLock finds an
        /// unlocked item in a selection holding other types.
        /// </summary>
        [ObservableProperty]
        private bool _simLock;
        /// <summary>
        /// Raised with the page index to show; the only index raised here is 0, when the selection
        /// holds no projector.
        /// </summary>
        public event EventHandler<int> NavigationPage;
        private void OnNavigation(int index)
        {
            NavigationPage?.Invoke(this, index);
        }
        /// <summary>
        /// Set together with IsAppearance, and only when the selection contains a ProjectorObject.
        /// </summary>
        [ObservableProperty]
        private bool _isProperty;
        [ObservableProperty]
        private bool _isAppearance;
        [ObservableProperty]
        private string _devicesName = string.Empty;
        /// <summary>
        /// DivicesLock runs first so that a locked selection has already set SimLock before
        /// IsContainsProjector, which only recomputes SimLock while it is false.
        /// </summary>
        public MultiControlSettingPageViewModel()
        {
            DivicesLock();
            IsContainsProjector();
        }
        /// <summary>
        /// ViewModel activation
        /// </summary>
        protected override void OnActivated()
        {
            // Every handler ignores the message text except MultipletToolsChange, whose text is
            // passed on and read as "True" or "False".
            base.OnActivated();
            // Subscribe message "UpdateDeviceLockSim"
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                UpadataDivicesLock();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeviceLockSim, (o, m) =>
            {
                DivicesLock();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MultipleDeviceSelected, (o, m) =>
            {
                IsContainsProjector();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MultipletToolsChange, (o, m) =>
            {
                MultipleIsEnabled(m);
            });

        }
        /// <summary>
        /// ViewModel Deactivation
        /// </summary>
        protected override void OnDeactivated()
        {
            // Unsubscribe messages "UpdateDeviceLockSim" and "MultipletToolsChange"
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            // The DeviceLockSim, MultipleDeviceSelected and UnregisterSim registrations stay in
            // place after deactivation.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipletToolsChange);
        }
        /// <summary>
        /// Unsubscribe the lock and selection messages
        /// </summary>
        protected void UnregisterSim()
        {
            // Removes four of the five registrations made in OnActivated; the DeviceLockSim
            // handler remains registered.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipletToolsChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipleDeviceSelected);
        }
        private void MultipleIsEnabled(string message)
        {
            // The comparison is exact and case-sensitive; any other text leaves SimLock unchanged.
            if (message.Equals("True"))
            {
                SimLock = true;
            }
            else if(message.Equals("False"))
            {
                SimLock = false;
            }
        }
        /// <summary>
        /// check if element contains projector
        /// </summary>
        private void IsContainsProjector()
        {
            // Both flags start false, so a selection without a projector leaves them cleared; the
            // first projector found sets both and ends the scan.
            IsProperty = false;
            IsAppearance = false;
            MultiControlObject space = MasterDataManager.Default.GetMultiControlObject();
            foreach (string element in space.SelectElement)
            {
                if (MasterDataManager.Default.GetObject(element) is ProjectorObject)
                {
                    IsProperty = true;
                    IsAppearance = true;
                    break;
                }
            }
            // For example, selecting only Component objects leaves both flags false and raises
            // NavigationPage with 0.
            if (!IsProperty && !IsAppearance)
            {
                OnNavigation(0);
            }
            // Starts true, so an empty selection, or one whose ids all resolve to null, counts as
            // all comments; ids that resolve to null are skipped.
            bool allSelectedAreComments = true;
            foreach (string element in space.SelectElement)
            {
                BaseObject _selectedObj = MasterDataManager.Default.GetObject(element);
                if (_selectedObj != null && _selectedObj.ObjType != ObjectTypes.Component && _selectedObj.ObjType != ObjectTypes.ResizeText)
                {
                    allSelectedAreComments = false;
                    break;
                }
            }
            // A SimLock that is already true is kept; otherwise it follows the scan. Example: two
            // ResizeText objects selected with SimLock false gives true, while adding a projector
            // to them gives false.
            if (!SimLock)
            {
                if (allSelectedAreComments)
                {
                    SimLock = true;
                }
                else
                {
                    SimLock = false;
                }
            }

        }
        /// <summary>
        /// updata elements Lock
        /// </summary>
        private void UpadataDivicesLock()
        {
            MultiControlObject space = MasterDataManager.Default.GetMultiControlObject();
            // Ids that resolve to null are skipped, and an empty selection leaves SimLock
            // unchanged.
            foreach (string element in space.SelectElement)
            {
                BaseObject _selectedObj = MasterDataManager.Default.GetObject(element);
                if (_selectedObj != null) 
                {
                    if (_selectedObj.Lock)
                    {
                        SimLock = true;
                        break;
                    }
                    else
                    {
                        // This scan covers the whole selection, so its result is the same for
                        // every unlocked item; it is repeated once per unlocked item reached
                        // before any locked one.
                        bool allSelectedAreComments = true;
                        foreach (string elements in space.SelectElement)
                        {
                            BaseObject _selObj = MasterDataManager.Default.GetObject(elements);
                            if (_selObj != null && _selObj.ObjType != ObjectTypes.Component && _selObj.ObjType != ObjectTypes.ResizeText)
                            {
                                allSelectedAreComments = false;
                                break;
                            }
                        }
                        // When every selected item is a comment type, SimLock keeps its value;
                        // otherwise an unlocked item clears it. A locked item sets it and ends the
                        // scan, so any locked item in the selection leaves SimLock true.
                        if (!allSelectedAreComments) SimLock = false;


                    }
                }
                
            }
        }
        /// <summary>
        /// judging elements Lock
        /// </summary>
        private void DivicesLock()
        {
            // Only ever sets SimLock to true. Unlocked items and an empty selection leave its
            // previous value, so clearing it falls to UpadataDivicesLock or a "False" tools-change
            // message.
            MultiControlObject space = MasterDataManager.Default.GetMultiControlObject();
            foreach (string element in space.SelectElement)
            {
                BaseObject _selectedObj = MasterDataManager.Default.GetObject(element);
                if (_selectedObj != null)
                {
                    if (_selectedObj.Lock)
                    {
                        SimLock = _selectedObj.Lock ? true : false;
                    }
                }
            }
        }
    }

}
