/*
 * A page view model shows a structure object's title, display name, localized type name and an
 * inverted lock flag. It reads all of these from the master data manager by ObjectId. The
 * constructor fills the name and lock fields right away and subscribes to page-navigation
 * requests. OnActivated subscribes to close, refresh, rename, language and lock channels, and each
 * of these re-reads the object. OnDeactivated drops the channels but keeps the UnregisterSim one,
 * which is only removed when an UnregisterSim message arrives.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;

namespace LorviZa.ViewModels.Pages.Object.Structure
{
    public partial class StructureSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Starts as true and keeps that value until a matching StructureObject is found by
        /// UpadataDivicesLock.
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;

        /// <summary>
        /// Both URIs are relative. The second one climbs one folder with "../", so it resolves
        /// against the location of the hosting page.
        /// </summary>
        [ObservableProperty]
        private Uri _showPageDetail = new("StructureSettingPropertiesPage.xaml", UriKind.Relative);
        [ObservableProperty]
        private Uri _showTransfer = new("../TransformPage.xaml", UriKind.Relative);

        [ObservableProperty]
        private string _showTitle = "Structure";

        [ObservableProperty]
        private string _devicesName = string.Empty;

        [ObservableProperty]
        private string _devicesTypeName = string.Empty;

        /// <summary>
        /// Raised with the requested page index. Subscribers are left to turn the index into a
        /// page.
        /// </summary>
        public event EventHandler<int>? NavigationPage;

        /// <summary>
        /// Set by UpdateShowData from the stored object. Before that call it keeps the enum's
        /// default value.
        /// </summary>
        public StructureTypes StructureType { set; get; }
        public StructureSettingPageViewModel() : base()
        {
            // Every instance hears every NavigateNewPageRequestMessage, so the ObjectId check
            // keeps the request to the page of the matching object. Neither OnDeactivated nor
            // UnregisterSim removes this registration.
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (recipient, message) =>
            {
                if (message.ObjectId == ObjectId)
                {
                    OnNavigation(message.PageIndex);
                }
            });
            UpadataDivicesName();
            UpadataDivicesLock();
        }

        protected override void OnActivated()
        {
            // CommunityToolkit's messenger throws if the same recipient registers twice for one
            // type and token. Because OnDeactivated unregisters these five channels, a later
            // reactivation can register them again without error.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate, (o, m) =>
            {
                UpdateShowData(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                NeedUpdateLangText();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                UpadataDivicesLock();
            });
            // OnDeactivated leaves the UnregisterSim channel registered, so this guard stops a
            // second activation from registering it twice and throwing.
            if (!WeakReferenceMessenger.Default.IsRegistered<string, string>(this, MessageToken.UnregisterSim))
            {
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
                {
                    UnregisterSim();
                });
            }
        }

        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
        }

        /// <summary>
        /// This repeats OnDeactivated and also removes the UnregisterSim registration, which allows
        /// OnActivated to add it again later.
        /// </summary>
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.RightFloatingWinCurrentPageClose);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        public void OnNavigation(int index)
        {
            NavigationPage?.Invoke(this, index);
        }

        /// <summary>
        /// The close request is passed on to the transform page's channel, and its answer becomes
        /// this page's answer. If another recipient has already replied, this one leaves the
        /// existing reply alone, because replying twice would fail.
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            var close = WeakReferenceMessenger.Default.Send(new CloseSubPageRequestMessager<bool>(), MessageToken.TransformPageClose);

            if (message.HasReceivedResponse == false)
            {
                message.Reply(close.Response);
            }
        }

        /// <summary>
        /// The base update runs first. If the object is missing or is not a StructureObject, the
        /// title and type keep their previous values.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            base.UpdateShowData(message);

            var structureObject = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as StructureObject;
            if (structureObject == null)
            {
                return;
            }

            ShowTitle = structureObject.ObjName.ToString();
            StructureType = structureObject.StructureType;
        }

        /// <summary>
        /// Each known structure type maps to a localized resource text. A type with no case falls
        /// to default and keeps the previous DevicesTypeName, which is the initial empty string on
        /// first use. The display name is always refreshed once an object is found.
        /// </summary>
        private void UpadataDivicesName()
        {
            var structureObject = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as StructureObject;
            if (structureObject == null)
            {
                return;
            }

            switch (structureObject.StructureType)
            {
                case StructureTypes.Screen:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Screen");
                    break;
                case StructureTypes.Cube:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Cube");
                    break;
                case StructureTypes.Sphere:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Sphere");
                    break;
                case StructureTypes.Cylinder:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Cylinder");
                    break;
                case StructureTypes.Pyramid:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Pyramid");
                    break;
                case StructureTypes.Cone:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Cone");
                    break;
                case StructureTypes.Triangle:
                    DevicesTypeName = LanguageUtils.GetLanguageText("GL_Triangle");
                    break;
                case StructureTypes.Torus:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Torus");
                    break;
                case StructureTypes.Stage:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Stage");
                    break;
                case StructureTypes.Plane:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Plane");
                    break;
                case StructureTypes.Diagram:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Diagram");
                    break;
                case StructureTypes.Import:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Import");
                    break;
                case StructureTypes.ToFloor:
                    // This case passes an empty key to the lookup, unlike the other cases.
                    DevicesTypeName = LanguageUtils.GetLanguageText("");
                    break;
                case StructureTypes.Human:
                    DevicesTypeName = LanguageUtils.GetLanguageText("S_Structure_Human");
                    break;
                default:
                    break;
            }
            // This runs after the switch whether or not a type text was set.
            DevicesName = structureObject.ObjName.ToString();
        }
        /// <summary>
        /// When no StructureObject matches ObjectId, SimLock keeps its current value.
        /// </summary>
        private void UpadataDivicesLock()
        {
            var structureObject = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as StructureObject;
            if (structureObject == null)
            {
                return;
            }

            // The stored flag is inverted: an object with Lock = true gives SimLock = false, and
            // Lock = false gives SimLock = true.
            SimLock = !structureObject.Lock;
        }

        /// <summary>
        /// After a language change the type name is fetched again, so the localized text follows
        /// the new language. The title is left as it is.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            UpadataDivicesName();
        }
    }
}
