/*
 * Scene settings page state: three observable enable flags, all starting true, which static
 * setters reach through a shared instance field. Loaded records the page as current, and UnLoaded
 * clears it only if no later page has replaced it. The static setters therefore change the most
 * recently loaded page, or do nothing when none is loaded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.CommunicationMsg;
using LorviZa.ViewModels.Common;
using GarvoLio.Data;

namespace LorviZa.ViewModels.Pages.Object.Scene
{
    public partial class SceneSettingsPageViewModel : BasePageViewModel
    {
        [ObservableProperty]
        private bool _isEnableTransform = true;
        [ObservableProperty]
        private bool _isEnableWalkThrough = true;
        [ObservableProperty]
        private bool _isEnableAll = true;

        UpdateObjectMsg updateObjectMsg;
        private static SceneSettingsPageViewModel instance;
        public SceneObject Sceneobject;
        public SceneSettingsPageViewModel() 
        {
            Sceneobject = (SceneObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            // The last page to load wins, so an earlier page that is still open stops receiving
            // the static setters.
            instance = this;
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
            // The comparison keeps an older page from clearing a newer page's registration.
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// One value drives both the transform flag and the walk-through flag.
        /// </summary>
        public static void SetEnableTransform(bool enable)
        {
            if (instance != null)
            {
                instance.IsEnableTransform = enable;
                instance.IsEnableWalkThrough = enable;
            }
        }

        public static void SetEnableAll(bool enable)
        {
            if (instance != null)
            {
                instance.IsEnableAll = enable;
            }
        }
    }
}
