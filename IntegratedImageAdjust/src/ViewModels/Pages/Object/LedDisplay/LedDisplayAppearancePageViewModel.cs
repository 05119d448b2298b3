/*
 * Edits the base-map and view-type appearance of one LED display object. UpdateShowData loads the
 * page from the master-data object with IsInit raised. Any later change to a property that
 * BasePageViewModel does not declare goes through OnPropertyChanged to NotifyUnityToProperties.
 * That method copies the page values back onto the object and sends an UpdateObjectMsg. The
 * isUnitySend flag blocks those pushes while a stage-coordinate message is being handled, and
 * messenger handlers are registered in OnActivated and removed in OnDeactivated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LorviZa.ViewModels.Pages.Object.LedDisplay
{
    public partial class LedDisplayAppearancePageViewModel : BasePageViewModel
    {
        #region member
        private UpdateObjectMsg updateObjectMsg;
        private LedDisplayObject ledDisplayObject;
        #endregion end member

        #region Field
        /// <summary>
        /// Holds either a bare file name (from UpdateShowData) or the path returned by
        /// CopyFileToDesc, and BaseMapPathShow is always derived from it rather than set on its
        /// own.
        /// </summary>
        private string _baseMapPath = "";
        #endregion end Field

        #region ObservableProperty
        [ObservableProperty]
        private string _baseMapPathShow = "";

        [ObservableProperty]
        private bool _isEnabledBaseMap;

        [ObservableProperty]
        private ObservableCollection<string> _viewTypeItems = new ObservableCollection<string>();

        [ObservableProperty]
        private int _selectedViewTypeIndex;
        #endregion

        #region Property
        /// <summary>
        /// True only while UpdateStageUserCoordinate runs, and while it is set
        /// NotifyUnityToProperties returns without pushing anything.
        /// </summary>
        private bool isUnitySend = false;
        public LedDisplayAppearancePageViewModel()
        {
            // This cached object is replaced on every push, because NotifyUnityToProperties
            // fetches it again by id.
            ledDisplayObject = (LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            initViewTypeItems();
        }

        /// <summary>
        /// Both accessors recompute BaseMapPathShow from the "Image" folder and ObjectId. Outside
        /// initialization a set therefore raises two changes, BaseMapPathShow and then BaseMapPath,
        /// and each one triggers a push.
        /// </summary>
        public string BaseMapPath
        {
            get 
            {
                BaseMapPathShow = Utilities.Utilities.getPathFromFileName(_baseMapPath, "Image", ObjectId);
                return _baseMapPath; 
            }
            set 
            { 
                _baseMapPath = value;
                BaseMapPathShow = Utilities.Utilities.getPathFromFileName(_baseMapPath, "Image",ObjectId);
                OnPropertyChanged("BaseMapPath");
            }
        }

        #endregion end Property

        #region RelayCommand
        [RelayCommand]
        private void ViewTypeItemsChange(object obj)
        {
            
        }
        #endregion

        #region method
        /// <summary>
        /// The base call runs first so bindings see the new value. Names are matched by reflection
        /// against the public properties of BasePageViewModel, so only this page's own properties
        /// (for example SelectedViewTypeIndex) trigger a push.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (!IsInit)
            {
                if (typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName) != null)
                {
                    return;
                }
                NotifyUnityToProperties(this.ObjectId);
            }

        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Lets the expand-page host ask whether this page may close before closing it.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.StageUpdateUserCoordinate, (o, m) =>
            {
                UpdateStageUserCoordinate(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.StageUpdateUserCoordinate);
            WeakReferenceMessenger.Default.Unregister<object[], string>(this, MessageToken.UpdateStage_Ranging);
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            initViewTypeItems();
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects are left unanswered so their own pages can reply.
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            message.Reply(true);
        }
        public override void UpdateShowData(string message)
        {
            // Raising IsInit around the load keeps the assignments below from being echoed back to
            // the object as edits.
            IsInit = true;
            base.UpdateShowData(message);
            var cameraObject = (LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (cameraObject != null)
            {
                IsEnabledBaseMap = cameraObject.IsEnabledBaseMap;
                // Only the file name is kept, and the BaseMapPath setter rebuilds the full display
                // path from it.
                this.BaseMapPath = Path.GetFileName(cameraObject.BaseMapPath);
                SelectedViewTypeIndex = (int)cameraObject.LedDisplayViewType;
            }
            IsInit = false;
        }

        private void NotifyUnityToProperties(string objID)
        {
            if (isUnitySend)
            {
                return;
            }
            ledDisplayObject = (LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (ledDisplayObject == null)
            {
                return;
            }
            ledDisplayObject.IsEnabledBaseMap = IsEnabledBaseMap;
            // Adds the Windows extended-length prefix so the display path can be opened even when
            // it exceeds the normal length limit.
            ledDisplayObject.BaseMapPath = "\\\\?\\" + BaseMapPathShow;
            // The list index is cast straight to the enum, so the order of items in
            // initViewTypeItems must follow the enum's numeric order.
            ledDisplayObject.LedDisplayViewType = (LedDisplayViewType)SelectedViewTypeIndex;

            updateObjectMsg?.UpdateLedDisplayWpf(ledDisplayObject, (value) =>
            {

            });
        }
        private void UpdateStageUserCoordinate(object obj)
        {
            var cameraObject = (LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (cameraObject == null)
            {
                return;
            }
            isUnitySend = true;
            // The message payload is expected to be a two-element object[] holding a string[] of
            // ids and an IIAVector3[] of positions, and only the first id is compared with this
            // page's object.
            var data = (object[])obj;
            if (data.Length == 2)
            {
                var OjbID = (string[])data[0];
                if (OjbID.Length != 0 && OjbID[0] == ObjectId)
                {
                    var locals = (IIAVector3[])data[1];
                    if (locals.Length != 0)
                    {
                        var new_local = locals[0];
                    }
                }
            }
            isUnitySend = false;
        }


        private void initViewTypeItems()
        {
            // Clearing the collection can reset the bound selection, so the index is saved first
            // and restored after the items are rebuilt in the current language.
            int oriSelevtedIndex = SelectedViewTypeIndex;
            ViewTypeItems.Clear();
            ViewTypeItems.Add(LanguageUtils.GetLanguageText("GL_OFF"));
            ViewTypeItems.Add(LanguageUtils.GetLanguageText("S_LEDDisplay_Weight"));
            SelectedViewTypeIndex = oriSelevtedIndex;
        }

        [RelayCommand]
        public void OpenFile()
        {
            try
            {
                // The menu flag is raised before the file dialog opens and cleared after it
                // returns.
                WindowsFocusService service = IntegratedImageAdjust.App.GetService<IWindowsFocusService>() as WindowsFocusService;
                if (service != null)
                {
                    service.SetIsMenu(true);
                }
                // Images are limited to 8192 by 8192, and an empty result (such as a cancelled
                // dialog) leaves the current path unchanged.
                string curIldaFilePath = LorviZa.Utilities.Utilities.OpenImageFile(8192, 8192);
                if (!string.IsNullOrEmpty(curIldaFilePath))
                {
                    // The image is copied into this object's "Image" folder, and assigning the
                    // result to BaseMapPath pushes the new path to the object.
                    string destImagePath = LorviZa.Utilities.Utilities.CopyFileToDesc(curIldaFilePath, "Image", ObjectId, 8192, 8192);
                    this.BaseMapPath = destImagePath;
                }
                if (service != null)
                {
                    service.SetIsMenu(false);
                }
            }
            catch (Exception e)
            {

            }
        }

        [RelayCommand]
        public void InitModelData()
        {
            // Each reset raises a change, so outside initialization each one sends its own update.
            IsEnabledBaseMap = false;
            SelectedViewTypeIndex = 0;
            this.BaseMapPath = "";
        }
        #endregion
    }
}
