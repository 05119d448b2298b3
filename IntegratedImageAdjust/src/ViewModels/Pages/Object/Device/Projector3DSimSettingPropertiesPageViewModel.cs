/*
 * Shows and edits the settings of one simulated projector: connection details, projector model,
 * lens, screen format, lens rotation, image direction, projection method and minimum distance. The
 * constructor looks up the ProjectorObject for ObjectId, fills the lists from the ModelDataLoader
 * service and picks the entries that match the stored settings. It does this with _isInitialize
 * set, so that no update messages go out. After that, each change to an observable property passes
 * through OnPropertyChanged, which writes the value back into the ProjectorObject and, for the
 * visual settings, sends an UpdateProjectorMsg to the 3D side. A projector model change builds a
 * temporary ProjectorController and may need the user to confirm it. The order of selection
 * matters: the lens list depends on the selected projector, and the lens-rotation list depends on
 * the selected lens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using ProjectorSettingSimulator.ProjectorModel;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimSettingPropertiesPageViewModel : BasePageViewModel
    {
        #region variable
        /// <summary>
        /// Each [ObservableProperty] field generates a public property whose change notification
        /// reaches the OnPropertyChanged override below, which turns the change into a write on
        /// _projectorObj.
        /// </summary>
        [ObservableProperty]
        private string _pjDeviceName = "";
        [ObservableProperty]
        private string _pjIpAddress = System.String.Empty;
        [ObservableProperty]
        private int _pjPort = 1024;
        [ObservableProperty]
        private string _pjUserName = System.String.Empty;
        [ObservableProperty]
        private string _pjPassword = "";
        /// <summary>
        /// Each list holds key/value pairs: the key is what the data loader and the comparisons
        /// use, and the value is what is shown or passed to the loader as the model or lens name.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listProjector;
        /// <summary>
        /// The "Key1" placeholder stays selected until a real entry is picked;
        /// ProjectorSelectionChanged checks the lens key against "Key1" to tell the placeholder
        /// apart from a real lens.
        /// </summary>
        [ObservableProperty]
        private KeyValuePair<string, string> _selectProjector = new KeyValuePair<string, string>("Key1", "Projector1");
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listLens;
        [ObservableProperty]
        private KeyValuePair<string, string> _selectLens = new KeyValuePair<string, string>("Key1", "Lens1");
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listScreenFormat;
        [ObservableProperty]
        private KeyValuePair<string, string> _selectScreenFormat = new KeyValuePair<string, string>("Key1", "Projector1");
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listLensRotate;
        [ObservableProperty]
        private KeyValuePair<string, string> _selectLensRotate = new KeyValuePair<string, string>("Key1", "Lens1");
        [ObservableProperty]
        private double _minDistance;
        [ObservableProperty]
        private double _minDistanceMaxValue;
        [ObservableProperty]
        private bool _isImageDirectionEnable = true;
        [ObservableProperty]
        private int _selectImageDirectionIdx;
        [ObservableProperty]
        private int _selectProjectionMethodIdx;
        /// <summary>
        /// Stage used for this page: the first stage in the master data, or a new stage sized 500
        /// on each axis when none exists.
        /// </summary>
        private StageObject _sobject;
        /// <summary>
        /// True while the constructor runs and while a rejected model change is being reverted.
        /// While set, handlers send no messages to the 3D side, LoadScreenFormatList matches the
        /// stored aspect ratio, and SetLensZoomMaxMin keeps the stored zoom.
        /// </summary>
        bool _isInitialize;
        private ModelDataLoader? _modelDataLoader;
        private ProjectorObject? _projectorObj;
        /// <summary>
        /// Lens data shared between the lens, screen-format and zoom steps; it is filled by
        /// GetLensConfigParams through ref and then stored back on the projector as
        /// ProjectorAndLensTypeObject.
        /// </summary>
        private ProjectorLensTypeObject _lensTypeObject;
        /// <summary>
        /// Set while ProjectorSelectionChanged runs. It blocks re-entry into that method and stops
        /// the lens and screen-format handlers from sending their own messages, because one
        /// ProjectorType message is sent at the end instead.
        /// </summary>
        private bool _isPropertyUpdatingPj = false;
        private bool _isPropertyUpdatingLens = false;
        private bool _loadScreenFormatList = false;


        /// <summary>
        /// Characters accepted in the password in addition to those matched by the pattern in
        /// isValidChar.
        /// </summary>
        private char[] validFileNameChars = new char[] { '[', ']', '\\' };

        #endregion

        #region constructor
        /// <summary>
        /// Loads the projector for ObjectId and copies its settings into the page. If either the
        /// projector or the loader is missing, the error is logged and the constructor returns
        /// early, so the lists stay unset.
        /// </summary>
        public Projector3DSimSettingPropertiesPageViewModel() : base()
        {
            // Activates the recipient first, so the OnActivated override registers the message
            // handlers before any property is set.
            IsActive = true;

            // Anything other than a ProjectorObject leaves _projectorObj null, which stops the
            // constructor at the next check.
            BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (obj is ProjectorObject pj)
            {
                this._projectorObj = pj;
            }

            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // These assignments come before _isInitialize is set, but their handlers only write
            // back to the projector and send nothing.
            PjDeviceName = this._projectorObj.ProjectorInfo.DeviceName;

            // An empty stored address is replaced by a default, so the field is never blank on
            // screen.
            if (this._projectorObj.ProjectorInfo.IpAddress.Length == 0)
            {
                PjIpAddress = "192.168.0.1";
            }
            else
            {
                PjIpAddress = this._projectorObj.ProjectorInfo.IpAddress;
            }

            PjPassword = this._projectorObj.ProjectorInfo.Password;

            // A stored port of 0 keeps the field default of 1024.
            if (this._projectorObj.ProjectorInfo.NTCtrlPort != 0)
            {
                PjPort = this._projectorObj.ProjectorInfo.NTCtrlPort;
            }

            PjUserName = this._projectorObj.ProjectorInfo.UserId;

            // initialize for ModelDataLoader
            this._modelDataLoader = IntegratedImageAdjust.App.GetService<ModelDataLoader>();
            try
            {
                if (this._modelDataLoader == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_modelDataLoader is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // Empty lists are created first, so that handlers which call IndexOf or Contains
            // during initialization never see null.
            this.ListProjector = new ObservableCollection<KeyValuePair<string, string>>();
            this.ListLens = new ObservableCollection<KeyValuePair<string, string>>();
            this.ListScreenFormat = new ObservableCollection<KeyValuePair<string, string>>();
            this.ListLensRotate = new ObservableCollection<KeyValuePair<string, string>>();

            // From here on, selection changes only sync the model and do not notify the 3D side.
            _isInitialize = true;

            // The projector must be selected before the lens and screen-format lists are loaded,
            // because both are looked up by SelectProjector.Key. Selecting it also runs
            // ProjectorSelectionChanged through OnPropertyChanged.
            LoadProjectorList();
            ResetSelectProjector(this._projectorObj.ProjectorInfo.ModelName);

            LoadLensList();
            LoadScreenFormatList();

            // Picks the lens whose model name, as resolved by the loader, equals the stored lens
            // name; when nothing matches, the current selection stays.
            foreach (var lens in this.ListLens)
            {
                if (this._modelDataLoader.GetLensNameForModel(lens.Value) == this._projectorObj.ProjectorInfo.LensName)
                {
                    this.SelectLens = lens;
                    break;
                }
            }

            // Loaded after the lens is selected, because the rotation choices depend on
            // SelectLens.Key.
            LoadLensRotateList();
            // The stored enum and projection method are shown as combo-box indexes.
            this.SelectImageDirectionIdx = (int)this._projectorObj.ProjectorInfo.ImageDirection;
            this.SelectProjectionMethodIdx = this._projectorObj.AdjustInfo.ProjectionMethod;
            if (IIAController.Controller.MasterDataManager.Default.StageList(true).Count != 0)
            {
                _sobject = IIAController.Controller.MasterDataManager.Default.StageList(true).ElementAt(0);
            }
            else
            {
                _sobject = new StageObject();
                _sobject.Property.Size = new IIAVector3(500.0f, 500.0f, 500.0f);
            }
            // The upper bound for the minimum distance is sqrt(750000) = 866.0254…, rounded to
            // three places as 866.025. It is written to the backing field, so no change
            // notification is raised for it.
            Double dist2 = 750000.0;
            this._minDistanceMaxValue = Math.Sqrt(dist2);
            this._minDistanceMaxValue = Math.Round(this._minDistanceMaxValue, 3);

            this.MinDistance = this._projectorObj.AdjustInfo.DistanceMin;

            // A projector with a parent object gets image direction disabled, whatever the parent
            // type; only a projector without a parent keeps it enabled.
            if (obj.ParentId != System.String.Empty)
            {
                if (IIAController.Controller.MasterDataManager.Default.GetObject(obj.ParentId) is FmpOutput)
                {
                    this.IsImageDirectionEnable = false;
                }
                else
                {
                    this.IsImageDirectionEnable = false;
                }
            }
            else
            {
                this.IsImageDirectionEnable = true;
            }

            // Initialization ends here, so later user changes send update messages.
            _isInitialize = false;
        }
        #endregion

        #region function

        /// <summary>
        /// Subscribes to the device-name and sim-unregister messages, both carrying a string
        /// payload under their tokens.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // 在页面激活时注册订阅
            WeakReferenceMessenger.Default.Register<string, string>(
                this, MessageToken.UpdateDeviceName, (o, m) => UpadataDivicesName());

            // Register uninstall subscription sim page message.
            WeakReferenceMessenger.Default.Register<string, string>(
                this, MessageToken.UnregisterSim, (o, m) => UnregisterSim());
        }

        /// <summary>
        /// 在页面失活时取消订阅
        /// </summary>
        protected override void OnDeactivated()
        {
            // Only the device-name subscription is removed here; the UnregisterSim subscription is
            // dropped in UnregisterSim.
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        /// <summary>
        /// Unregister uninstall subscription sim page message.
        /// </summary>
        protected void UnregisterSim()
        {
            // Runs on the UnregisterSim message and removes both of this page's subscriptions,
            // including the one that triggered it.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        public event EventHandler? CloseRequest;

        /// <summary>
        /// Raises CloseRequest with this page as sender and no event data.
        /// </summary>
        protected virtual void OnCloseRequest()
        {
            this.CloseRequest?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Central sync point: every generated property change comes here after the base
        /// notification. The new value is copied into _projectorObj and, for settings the 3D view
        /// shows, an UpdateProjectorMsg is sent unless initialization or a projector change is in
        /// progress.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsActive and ObjectId belong to the base view model and are not projector settings,
            // so they are skipped.
            if (e.PropertyName != "IsActive" && e.PropertyName != "ObjectId")
            {
                try
                {
                    if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
                }
                catch (System.InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }
                int aspect_x, aspect_y;
                switch (e.PropertyName)
                {
                    // The device name is shown only and is never written back.
                    case "PjDeviceName":
                        break;
                    case "PjIpAddress":
                        this._projectorObj.ProjectorInfo.IpAddress = this.PjIpAddress;
                        break;
                    case "PjPort":
                        this._projectorObj.ProjectorInfo.NTCtrlPort = this.PjPort;
                        break;
                    case "PjUserName":
                        this._projectorObj.ProjectorInfo.UserId = this.PjUserName;
                        break;
                    case "PjPassword":
                        // Filters out characters that are not allowed and writes the result back.
                        // The second change this causes carries an equal string, so the generated
                        // setter raises nothing more and the loop stops. For example, "ab c-d"
                        // becomes "abcd", because space and '-' are not allowed.
                        this.PjPassword = deleteUnValidChar(this.PjPassword);
                        this._projectorObj.ProjectorInfo.Password = this.PjPassword;
                        break;
                    // ProjectorSelectionChanged does all the model-switch work, including the
                    // reload of the lens and screen-format lists.
                    case "SelectProjector":
                        ProjectorSelectionChanged();
                        break;
                    // A lens change rebuilds the rotation list, reloads the lens configuration
                    // into _lensTypeObject and _projectorObj, and recomputes the zoom range before
                    // the 3D side is told.
                    case "SelectLens":
                        _isPropertyUpdatingLens = true;
                        // The rotation list is rebuilt first, because the new lens may have a
                        // different rotation type.
                        LoadLensRotateList();
                        this._projectorObj.ProjectorInfo.LensName = this._modelDataLoader?.GetLensNameForModel(this.SelectLens.Value);
                        // Both objects are passed by ref, so the loader can fill in or replace the
                        // lens data and the projector settings for this projector/lens pair.
                        this._modelDataLoader?.GetLensConfigParams(this.SelectProjector.Value, this.SelectLens.Value, ref this._lensTypeObject, ref this._projectorObj);

                        this._lensTypeObject.LensName = this._modelDataLoader?.GetLensNameForModel(this.SelectLens.Value);
                        this._lensTypeObject.LensTransmittance = this._modelDataLoader?.GetLensTransmittanceByName(this.SelectLens.Value, this.SelectProjector.Value);
                        this._projectorObj.ProjectorAndLensTypeObject = this._lensTypeObject;

                        // Zoom limits depend on the lens index and the aspect index, so they are
                        // recomputed after the lens data is loaded.
                        SetLensZoomMaxMin();
                        // Inside a projector switch no message is sent here;
                        // ProjectorSelectionChanged sends one ProjectorType message at its end.
                        if (this._projectorObj != null && !_isInitialize && !_isPropertyUpdatingPj)
                        {
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectorType, ObjectId, this._projectorObj);
                        }
                        _isPropertyUpdatingLens = false;
                        break;
                    // The aspect is parsed from the entry text, for example "16:10" gives X=16 and
                    // Y=10. Text that does not split into two parts leaves both values at 0.
                    case "SelectScreenFormat":
                        aspect_x = 0;
                        aspect_y = 0;
                        GetAspect(this.SelectScreenFormat.Value, ref aspect_x, ref aspect_y);
                        this._projectorObj.ProjectorInfo.ScreenFormat.X = aspect_x;
                        this._projectorObj.ProjectorInfo.ScreenFormat.Y = aspect_y;

                        this._lensTypeObject.aspect.x = aspect_x;
                        this._lensTypeObject.aspect.y = aspect_y;
                        // The position of the selected entry is stored as the aspect index; it is
                        // -1 when the selection is not in the current list.
                        this._lensTypeObject.aspectIndex = this.ListScreenFormat.IndexOf(this.SelectScreenFormat);
                        // Nothing is sent until a lens name is known, and nothing is sent during
                        // initialization or a projector switch. The current zoom is copied in so
                        // the 3D side keeps it.
                        if (this._lensTypeObject.LensName != null && this._projectorObj != null && !_isInitialize && !_isPropertyUpdatingPj)
                        {
                            this._lensTypeObject.Zoom = this._projectorObj.AdjustInfo.LensZoom;
                            this._projectorObj.ProjectorAndLensTypeObject = this._lensTypeObject;
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensType, ObjectId, this._lensTypeObject);
                        }
                        break;
                    // The key maps to the stored code Left=1, Right=2, Top=3 and Bottom=4; the "-"
                    // entry or any other key gives 0. LoadLensRotateList uses the same mapping in
                    // reverse.
                    case "SelectLensRotate":
                        if (this.SelectLensRotate.Key == "Left")
                        {
                            this._projectorObj.AdjustInfo.LensRotate = 1;
                        }
                        else if (this.SelectLensRotate.Key == "Right")
                        {
                            this._projectorObj.AdjustInfo.LensRotate = 2;
                        }
                        else if (this.SelectLensRotate.Key == "Top")
                        {
                            this._projectorObj.AdjustInfo.LensRotate = 3;
                        }
                        else if (this.SelectLensRotate.Key == "Bottom")
                        {
                            this._projectorObj.AdjustInfo.LensRotate = 4;
                        }
                        else
                        {
                            this._projectorObj.AdjustInfo.LensRotate = 0;
                        }
                        // Rotation messages are held back only during initialization, not during a
                        // projector switch.
                        if (this._projectorObj != null && !_isInitialize)
                        {
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensRotate, ObjectId, this._projectorObj);
                        }
                        break;
                    // The index is cast straight to the enum; no message is sent for image
                    // direction.
                    case "SelectImageDirectionIdx":
                        this._projectorObj.ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)this.SelectImageDirectionIdx;
                        break;
                    case "SelectProjectionMethodIdx":
                        this._projectorObj.AdjustInfo.ProjectionMethod = this.SelectProjectionMethodIdx;
                        if (this._projectorObj != null && !_isInitialize)
                        {
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectionMethod, ObjectId, this._projectorObj);
                        }

                        break;
                    // Each change to MinDistance sends a DistanceMin message, which ModelReset
                    // relies on to force a send.
                    case "MinDistance":
                        this._projectorObj.AdjustInfo.DistanceMin = this.MinDistance;
                        if (this._projectorObj != null && !_isInitialize)
                        {
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_DistanceMin, ObjectId, this._projectorObj);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// After a language switch, rebuilds the lists whose text is localized and selects the
        /// stored projector again.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));

                if (this._modelDataLoader == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_modelDataLoader is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The rotation labels come from LanguageUtils, so rebuilding the list gives them in
            // the new language.
            LoadLensRotateList();
            LoadProjectorList();
            // Replacing the list keeps the old selection object; selecting again by model name
            // points the combo box at an entry of the new list.
            foreach (var projector in this.ListProjector)
            {
                if (this._modelDataLoader.GetProjectorNameForModel(projector.Value) == this._projectorObj.ProjectorInfo.ModelName)
                {
                    this.SelectProjector = projector;
                    break;
                }
            }
        }
        /// <summary>
        /// Returns model, lens, screen format, rotation and minimum distance to their original or
        /// first values. Each assignment goes through OnPropertyChanged and sends its own messages.
        /// </summary>
        public void ModelReset()
        {
            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));

                if (this._modelDataLoader == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_modelDataLoader is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Matches against ModelNameOri and LensNameOri, the original values, not the current
            // ones.
            foreach (var projector in this.ListProjector)
            {
                if (this._modelDataLoader.GetProjectorNameForModel(projector.Value) == this._projectorObj.ProjectorInfo.ModelNameOri)
                {
                    this.SelectProjector = projector;
                    break;
                }
            }

            // Uses ListLens as it is after the projector selection above; when that selection
            // changed the model, the lens list has already been reloaded for it.
            foreach (var lens in this.ListLens)
            {
                if (this._modelDataLoader.GetLensNameForModel(lens.Value) == this._projectorObj.ProjectorInfo.LensNameOri)
                {
                    this.SelectLens = lens;
                    break;
                }
            }

            // The first entry is the default aspect, the same one LoadScreenFormatList stores as
            // defaultAspect.
            if (this.ListScreenFormat != null && this.ListScreenFormat.Count > 0)
            {
                this.SelectScreenFormat = this.ListScreenFormat[0];
            }

            if (this.ListLensRotate != null && this.ListLensRotate.Count > 0)
            {
                this.SelectLensRotate = this.ListLensRotate[0];
            }

            // IsInit is a base-class flag, set only around the temporary -1 value below.
            this.IsInit = true;

            // The generated setter raises nothing for an unchanged value. When MinDistance is
            // already 0 it is moved to -1 first, so that setting 0 afterwards still sends a
            // DistanceMin message. For example, 0 goes to -1 and then to 0, with two messages; 5
            // goes straight to 0, with one.
            if (this.MinDistance == 0)
            {
                this.MinDistance = -1;
            }

            this.IsInit = false;

            this.MinDistance = 0;
        }
        /// <summary>
        /// Resets the device-side settings: projection method always, and image direction only when
        /// the projector is not placed in any content area.
        /// </summary>
        public void DeviceSettingReset()
        {
            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Check project is used on stage area
            bool has_content_area = false;
            // The search stops at the first content area whose projector layouts list this
            // projector's ObjId.
            foreach (GarvoLio.Data.ContentsOutlineSimObject outlineSimObject in IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true))
            {
                has_content_area = outlineSimObject.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(this._projectorObj.ObjId)));
                if (has_content_area)
                {
                    break;
                }
            }


            // Reset projector settings for Model Reset 0219
            if (!has_content_area)
            {
                // A projector already used by a content area keeps its image direction.
                SelectImageDirectionIdx = 0;
            }

            SelectProjectionMethodIdx = 0;
        }

        /// <summary>
        /// Replaces the whole list with the loader's projector list; without a loader the list
        /// stays as it was.
        /// </summary>
        private void LoadProjectorList()
        {
            if (this._modelDataLoader != null)
            {
                this.ListProjector = this._modelDataLoader.GetProjectorList();
            }
        }
        /// <summary>
        /// The lens list depends on SelectProjector.Key, so a projector must be selected before
        /// this is called.
        /// </summary>
        private void LoadLensList()
        {
            if (this._modelDataLoader != null)
            {
                this.ListLens = this._modelDataLoader.GetLensList(this.SelectProjector.Key);
            }
        }
        /// <summary>
        /// Builds the aspect-ratio list for the selected projector from the en_US entry of the
        /// loader's language model parameters. It stores the first aspect as the default, then
        /// selects an entry: the one matching the stored screen format during initialization,
        /// otherwise the first.
        /// </summary>
        private void LoadScreenFormatList()
        {
            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            ////目前只实现了EN的简易需求
            uint LangType = (uint)GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.en_US;
            // When the loader is null the lifted comparison is false, so the whole step is skipped
            // and the list stays as it was.
            if (LangType < this._modelDataLoader?._loaderManager.languageModelParameters.Count)
            {
                // Each model parameter whose ModelName equals SelectProjector.Key rebuilds the
                // list; key and shown text are both the aspect name.
                foreach (var modelParameter in this._modelDataLoader._loaderManager.languageModelParameters[(int)LangType].modelParameters)
                {
                    if (modelParameter.ModelName == this.SelectProjector.Key)
                    {
                        ObservableCollection<KeyValuePair<string, string>> items = new ObservableCollection<KeyValuePair<string, string>>();
                        foreach (var pair in modelParameter.TecnicalParameter.AspectRatio)
                        {
                            items.Add(new KeyValuePair<string, string>(pair.AspectRatioName, pair.AspectRatioName));
                        }

                        this._loadScreenFormatList = true;
                        this.ListScreenFormat = items;

                        // Stored aspect as a ratio, for example 16/10 = 1.6. A stored Y of 0 gives
                        // Infinity or NaN, which never equals a list entry, so the first entry is
                        // chosen.
                        double projectorScreenFormat = _projectorObj.ProjectorInfo.ScreenFormat.X / (double)this._projectorObj.ProjectorInfo.ScreenFormat.Y;
                        for (int i = 0; i < this.ListScreenFormat.Count; i++)
                        {
                            int x = 0;
                            int y = 0;
                            GetAspect(this.ListScreenFormat[i].Value, ref x, ref y);

                            // Index 0 is the default aspect and is pushed into the projector's
                            // lens data on each rebuild.
                            if (i == 0) //默认为0 为最前aspect
                            {
                                this._lensTypeObject.defaultAspect.x = x;
                                this._lensTypeObject.defaultAspect.y = y;
                                this._projectorObj.ProjectorAndLensTypeObject = this._lensTypeObject;
                            }

                            // Only during initialization is the stored aspect matched; after that,
                            // a rebuild always falls through to entry 0. For example, with stored
                            // 16x10 and list ["4:3", "16:10"], index 0 gives 1.333 and index 1
                            // gives 1.6, which matches and is selected.
                            if (this._isInitialize)
                            {
                                double aspect = x / (double)y;
                                if (projectorScreenFormat == aspect)
                                {
                                    this.SelectScreenFormat = this.ListScreenFormat.ElementAt(i);
                                    break;
                                }
                            }

                            // Reached only when no match ended the loop earlier, so the first
                            // entry becomes the selection.
                            if (i == this.ListScreenFormat.Count - 1)
                            {
                                this.SelectScreenFormat = this.ListScreenFormat.ElementAt(0);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the rotation choices for the selected lens and selects the one matching the
        /// stored rotation code.
        /// </summary>
        private void LoadLensRotateList()
        {
            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            ObservableCollection<KeyValuePair<string, string>> items = new ObservableCollection<KeyValuePair<string, string>>();
            if (this._modelDataLoader != null)
            {
                // Rotation type 1 offers four directions, in the order of their stored codes 1 to
                // 4. Any other type, or a missing loader, gives the single "-" entry.
                if (this._modelDataLoader.GetLensRotationType(this.SelectLens.Key) == 1)
                {
                    items.Add(new KeyValuePair<string, string>("Left", LanguageUtils.GetLanguageText("GL_Left")));
                    items.Add(new KeyValuePair<string, string>("Right", LanguageUtils.GetLanguageText("GL_Right")));
                    items.Add(new KeyValuePair<string, string>("Top", LanguageUtils.GetLanguageText("GL_Top")));
                    items.Add(new KeyValuePair<string, string>("Bottom", LanguageUtils.GetLanguageText("GL_Bottom")));
                }
                else
                {
                    items.Add(new KeyValuePair<string, string>("-", "-"));
                }
            }
            else
            {
                items.Add(new KeyValuePair<string, string>("-", "-"));
            }
            // Setting the list before the selection lets the selection refer to an entry of the
            // new list.
            this.ListLensRotate = items;

            // A stored code from 1 to 4 selects the entry at code minus 1; for example 3 selects
            // index 2, "Top". A code larger than the list, such as 2 with only "-" present, or a
            // code of 0, selects index 0.
            if (this._projectorObj.AdjustInfo.LensRotate > 0 && this.ListLensRotate.Count >= this._projectorObj.AdjustInfo.LensRotate)
            {
                this.SelectLensRotate = this.ListLensRotate.ElementAt(this._projectorObj.AdjustInfo.LensRotate - 1);
            }
            else
            {
                this.SelectLensRotate = this.ListLensRotate.ElementAt(0);
            }
        }
        /// <summary>
        /// Splits text such as "16:9" or "16:10(xx)" at ':' and drops everything from '(' in the
        /// second part, giving x=16 and y=10 in the second case. Without exactly one ':', x and y
        /// keep their values. A part that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        private void GetAspect(string str, ref int x, ref int y)
        {
            string[] tokens = str.Split(":");
            if (tokens.Length == 2)
            {
                string[] v2tokens = tokens[1].Split("(");
                x = Convert.ToInt32(tokens[0]);
                y = Convert.ToInt32(v2tokens[0]);
            }
        }

        /// <summary>
        /// Sets the projector's zoom limits from the throw-ratio range of the first aspect entry of
        /// the selected lens. It uses the lens's position in ListLens as the index into the model's
        /// LensParameters.
        /// </summary>
        private void SetLensZoomMaxMin()
        {
            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Lenses of type NP_ELPMB_Like keep their existing zoom limits.
            if (this._projectorObj.ProjectorAndLensTypeObject.LensType == LensTypeEnum.NP_ELPMB_Like)
            {
                return;
            }
            // Both indexes are needed: a lens or aspect that is not in its list ends the method
            // with the limits unchanged.
            int lensIndex = this.ListLens.IndexOf(this.SelectLens);
            int aspectIndex = this.ListScreenFormat.IndexOf(this.SelectScreenFormat);
            if (lensIndex == -1 || aspectIndex == -1)
            {
                return;
            }
            uint LangType = (uint)GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.en_US;
            // Same en_US lookup as LoadScreenFormatList; a null loader makes the comparison false
            // and skips it.
            if (LangType < this._modelDataLoader?._loaderManager.languageModelParameters.Count)
            {
                foreach (var modelParameter in this._modelDataLoader._loaderManager.languageModelParameters[(int)LangType].modelParameters)
                {
                    if (modelParameter.ModelName == this.SelectProjector.Key)
                    {
                        try
                        {
                            // ListLens and LensParameters are taken to be in the same order. An
                            // index out of range, a missing AspectRatio entry or a bad number is
                            // caught by the empty catch below, and the previous limits remain.
                            LensParameter lensParameter = modelParameter.LensParameters[lensIndex];
                            // "NONE" marks a missing bound. Both missing gives 0 and 0; one
                            // missing gives both limits the other value, so Max "2.0" with Min
                            // "NONE" gives 2.0 and 2.0. Values are parsed with the invariant
                            // culture, so "1.5" reads the same in any locale.
                            if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                            {
                                this._projectorObj.AdjustInfo.LensZoomMax = 0.0;
                                this._projectorObj.AdjustInfo.LensZoomMin = 0.0;
                            }
                            else if (lensParameter.AspectRatio[0].MaxThrowRatioValue != "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                            {
                                this._projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                this._projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            else if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue != "NONE")
                            {
                                this._projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                this._projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this._projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                this._projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            // The lens data gets the same throw-ratio range that was just stored
                            // on the projector.
                            this._lensTypeObject.ThrowRatioMin = this._projectorObj.AdjustInfo.LensZoomMin;
                            this._lensTypeObject.ThrowRatioMax = this._projectorObj.AdjustInfo.LensZoomMax;
                            // Outside initialization a new lens or projector resets the zoom to
                            // its minimum; during initialization the stored zoom is kept.
                            if (!_isInitialize)
                            {
                                this._projectorObj.AdjustInfo.LensZoom = this._projectorObj.AdjustInfo.LensZoomMin;
                                this._lensTypeObject.Zoom = this._projectorObj.AdjustInfo.LensZoom;
                                this._projectorObj.ProjectorAndLensTypeObject = this._lensTypeObject;
                            }
                        }
                        catch (System.Exception) 
                        { 
                            
                        }
                    }
                }
            }
        }

        private void UpadataDivicesName()
        {
            ProjectorObject? _pa = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
        }

        /// <summary>
        /// Reloads the screen-format list with _isInitialize set, so the selection matches the
        /// projector's stored aspect rather than falling back to the first entry.
        /// </summary>
        private void UpadataScreenFormat(TransferValueMessage<int> msg)
        {
            _isInitialize = true;
            LoadScreenFormatList();
            _isInitialize = false;
        }

        /// <summary>
        /// A character is allowed when it matches the letter, digit and symbol pattern, or when it
        /// is one of the extra characters in validFileNameChars.
        /// </summary>
        private bool isValidChar(char val)
        {
            /*需要判断的特殊字符：`~!@#$%^&*()_+|}{<>?." 非特殊字符外按shift输入的字符无法输入 -= \;' ,./*/
            string pattern = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";   //值允许的 数字，大小写，以下特殊字符：`~!@#$%^&*()_+|}{<>?.,/

            // The pattern is applied to the one-character string, so the '+' and the anchors test
            // exactly that character.
            return (Regex.IsMatch(val.ToString(), pattern) || validFileNameChars.Contains(val));
        }
        /// <summary>
        /// Keeps only the allowed characters, in their order. Null or empty input gives an empty
        /// string.
        /// </summary>
        private string deleteUnValidChar(string oriStr)
        {
            string retStr = String.Empty;
            if (!String.IsNullOrEmpty(oriStr))
            {
                for (int index = 0; index < oriStr.Length; ++index)
                {
                    if (isValidChar(oriStr[index]))
                    {
                        retStr += oriStr[index];
                    }
                }
            }
            return retStr;
        }

        /// <summary>
        /// 通过设备ID查找Content，不存在则返回null
        /// </summary>
        /// <param name="projectorId">设备ID</param>
        /// <returns>Content或null</returns>
        private static GarvoLio.Data.ContentsOutlineSimObject? GetContentByDeviceId(string projectorId)
        {
            // Walks every content area, then each projector layout, then each device ID, and
            // returns the first content area listing projectorId; if there is none it returns
            // null.
            GarvoLio.Data.ContentsOutlineSimObject? ret = null;

            foreach (GarvoLio.Data.ContentsOutlineSimObject outlineSimObject in IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true))
            {
                foreach (PjLayout layout in outlineSimObject.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string devId in layout.DevicseID)
                    {
                        if (devId == projectorId)
                        {
                            ret = outlineSimObject;
                            break;
                        }
                    }
                    if (ret != null)
                    {
                        break;
                    }
                }
                if (ret != null)
                {
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// 判断投影机是否可以切换，不能则返回false
        /// </summary>
        /// <param name="newDevice">投影机参数</param>
        /// <returns>true可以切换，false不能切换</returns>
        private bool CanSwitchModel(IIAPjVirtual newDevice)
        {
            // Checks whether this projector can be switched to newDevice without breaking the grid
            // detection already done for its content area. With no content area, or no finished
            // detection, the switch is allowed.
            bool canSwitch = true;

            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return false;
            }
            // Lookup is by this projector's ObjId; only the first matching content area is
            // checked.
            GarvoLio.Data.ContentsOutlineSimObject? content = GetContentByDeviceId(this._projectorObj.ObjId);
            if (content != null)
            {
                // The restriction applies only when the first camera layout has finished grid
                // detection.
                if (content.CamLayoutInfo.CamLayoutList.Count > 0 && content.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone)
                {

                    // Each projector in the content area is compared, this one included, through
                    // its existing controller's virtual device.
                    foreach (LorviZa.Model.PjLayout pjLayout in content.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (string id in pjLayout.DevicseID)
                        {
                            ProjectorObject? otherPj = IIAController.Controller.MasterDataManager.Default.GetObject(id) as ProjectorObject;
                            ProjectorController? otherCtrl = LorviZa.Controller.ProjectManager.GetInstance().GetController(id) as ProjectorController;


                            if (otherPj != null && otherCtrl != null)
                            {
                                IIAPjVirtual otherIIAPjVirDev = otherCtrl.iiaPjVirtualDevice;
                                if (otherIIAPjVirDev != null)
                                {
                                    // Every projector in the area must have the same warp view
                                    // size as the new model; a different width or height blocks
                                    // the switch.
                                    if (newDevice.RmiaPjSetting.WarpViewSize.HorSize != otherIIAPjVirDev.RmiaPjSetting.WarpViewSize.HorSize
                                        || newDevice.RmiaPjSetting.WarpViewSize.VerSize != otherIIAPjVirDev.RmiaPjSetting.WarpViewSize.VerSize)
                                    {
                                        canSwitch = false;
                                        break;
                                    }
                                    // A DisplayDevice value of 2 is treated as progressive. The
                                    // new model must agree with each projector on this, so an old
                                    // value of 2 against a new value of 0 blocks the switch.
                                    bool oldProgessive = otherPj.ProjectorInfo.DisplayDevice == 2;
                                    bool newProgessive = newDevice.RmiaModelInfo.DisplayDevice == 2;
                                    if (oldProgessive != newProgessive)
                                    {
                                        canSwitch = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    // A controller without a virtual device cannot be compared, so
                                    // the switch is blocked.
                                    canSwitch = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A missing projector object or controller is logged and blocks
                                // the switch.
                                try
                                {
                                    if (otherPj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"otherPj is null"));
                                    if (otherCtrl == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"otherCtrl is null"));
                                }
                                catch (System.InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                    canSwitch = false;
                                    break;
                                }
                            }
                        }
                        if (!canSwitch)
                        {
                            break;
                        }
                    }
                }
            }

            return canSwitch;
        }
        /// <summary>
        /// 投影机切换型号清除相关参数
        /// </summary>
        private void ClearProjectorSettings()
        {
            // Runs after the user confirms a model switch that CanSwitchModel rejected. It clears
            // the grid-detection result of the content area's first camera layout and flags the
            // geometry and mask grids for detection again.
            try
            {
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            GarvoLio.Data.ContentsOutlineSimObject? content = GetContentByDeviceId(this._projectorObj.ObjId);
            if (content != null)
            {
                if (content.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    content.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone = false;
                    content.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo = true;
                    content.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForMask = true;
                }
            }
        }

        /// <summary>
        /// 重置选中投影机，选中投影机下拉列表中与指定型号名称一致的投影机
        /// </summary>
        /// <param name="pjModelName">投影机名称</param>
        private void ResetSelectProjector(string pjModelName)
        {
            try
            {
                if (this._modelDataLoader == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_modelDataLoader is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Selects the first list entry whose model name, as resolved by the loader, equals
            // pjModelName. Selecting it fires OnPropertyChanged and so ProjectorSelectionChanged;
            // with no match the selection stays.
            foreach (var projector in this.ListProjector)
            {
                if (this._modelDataLoader.GetProjectorNameForModel(projector.Value) == pjModelName)
                {
                    this.SelectProjector = projector;
                    break;
                }
            }
        }
        /// <summary>
        /// 投影机选项改变事件
        /// </summary>
        private void ProjectorSelectionChanged()
        {
            // Applies a new projector selection: checks the switch, copies the new model's
            // settings into the existing controller and the projector info, reloads the lens and
            // screen lists, and sends one ProjectorType message.
            try
            {
                if (this._modelDataLoader == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_modelDataLoader is null"));
                if (this._projectorObj == null) throw new System.InvalidOperationException(DebugInfo.FormatMessage($"_projectorObj is null"));
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Nested selection changes made while this method runs, such as the lens reselection
            // below, return here at once.
            if (_isPropertyUpdatingPj)
            {
                return;
            }
            _isPropertyUpdatingPj = true;

            // The switch work runs only when the selected value differs from the stored model
            // name; otherwise only the lists and lens data are refreshed.
            string modelStr = this.SelectProjector.Value;
            if (modelStr != this._projectorObj.ProjectorInfo.ModelName) // 其他投影机型号被选中
            {
                // A temporary controller is set up for the new model, only to read its settings
                // and check compatibility; it is released on both the cancel path and the success
                // path.
                ProjectorController newController = new ProjectorController();

                // The original IDs are used to set up the temporary device; the stored projector
                // info later gets the IDs from GetMajorIdByModel and the related calls.
                string majorId, minorId, extId;
                majorId = this._modelDataLoader.GetOriginalMajorIdByModel(modelStr);
                minorId = this._modelDataLoader.GetOriginalMinorIdByModel(modelStr);
                extId = this._modelDataLoader.GetOriginalExtIdByModel(modelStr);
                PjInfo4Rmia pj_info = new PjInfo4Rmia
                {
                    MajorId = majorId,
                    MinorId = minorId,
                    ExtId = extId
                };
                // Device setup runs behind a modal progress dialog, so
                // newController.iiaPjVirtualDevice is ready when the compatibility check reads it.
                ProgressBarWindow.ShowDialog(() => { newController.SetupPjVirtualDevice(".\\CommandXML", this.SelectProjector.Value, IntPtr.Zero, pj_info); });

                bool? dialogResult = null;
                if (!CanSwitchModel(newController.iiaPjVirtualDevice))
                {
                    // The user can accept the switch, which clears the grid-detection state, or
                    // cancel it.
                    dialogResult = MessageBoxWindow.ShowWarningDialog(null!, "WM_SIM_ChangeModelWarn_Title", "WM_OnSite_ChangeModelWarn_Content", "GL_OK", "GL_Cancel");
                    if (dialogResult == true)
                    {
                        ClearProjectorSettings();
                    }
                    else
                    {
                        // The old model is selected again later through the dispatcher, after this
                        // change notification and the guard reset below have finished.
                        // _isInitialize is set around it, so the revert sends no message.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() => { _isInitialize = true; ResetSelectProjector(this._projectorObj.ProjectorInfo.ModelName); _isInitialize = false; }));
                        newController.Release();
                        _isPropertyUpdatingPj = false;
                        return;
                    }
                }

                // The controller already registered for this projector takes the new model's
                // settings, so other code that uses it sees the new model.
                ProjectorController? oldController = ProjectManager.GetInstance().GetController(this._projectorObj.ObjId) as ProjectorController;

                if (oldController != null)
                {
                    // The three objects are assigned from the temporary controller before it is
                    // released below.
                    oldController.iiaPjVirtualDevice.RmiaPjSetting = newController.iiaPjVirtualDevice.RmiaPjSetting;
                    oldController.iiaPjVirtualDevice.DeviceInfo = newController.iiaPjVirtualDevice.DeviceInfo;
                    oldController.iiaPjVirtualDevice.RmiaModelInfo = newController.iiaPjVirtualDevice.RmiaModelInfo;
                }
                else
                {
                    try
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage($"oldCtrl is null"));
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

                // The model name is stored first, because the ID lookups below use it.
                this._projectorObj.ProjectorInfo.ModelName = modelStr;
                this._projectorObj.ProjectorInfo.MajorId = this._modelDataLoader.GetMajorIdByModel(this._projectorObj.ProjectorInfo.ModelName);
                this._projectorObj.ProjectorInfo.MinorId = this._modelDataLoader.GetMinorIdByModel(this._projectorObj.ProjectorInfo.ModelName);
                this._projectorObj.ProjectorInfo.ExtId = this._modelDataLoader.GetExtIdByModel(this._projectorObj.ProjectorInfo.ModelName);
                this._projectorObj.ProjectorInfo.ResolutionWidth = newController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Width;
                this._projectorObj.ProjectorInfo.ResolutionHeight = newController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Height;
                this._projectorObj.ProjectorInfo.DisplayDevice = newController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice;
                this._projectorObj.ProjectorInfo.BlkLevelGeoLinked = newController.iiaPjVirtualDevice.RmiaModelInfo.BlkLevelGeoLinked;
                this._projectorObj.ProjectorInfo.UniTableSizeHor = newController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeHor;
                this._projectorObj.ProjectorInfo.UniTableSizeVer = newController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeVer;
                this._projectorObj.ProjectorInfo.UniStepSizeHor = newController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeHor;
                this._projectorObj.ProjectorInfo.UniStepSizeVer = newController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeVer;
                this._projectorObj.ProjectorInfo.UniAdjustmentLevel = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentLevel;
                this._projectorObj.ProjectorInfo.UniAdjustmentRangeMin = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                this._projectorObj.ProjectorInfo.UniAdjustmentRangeMax = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                this._projectorObj.ProjectorInfo.GeoCursorSelect = newController.iiaPjVirtualDevice.RmiaModelInfo.GeoCursorSelect;

                // Everything needed has been copied out, so the temporary controller is released.
                newController.Release();
            }
            // Both lists are rebuilt for the newly selected projector key; outside initialization,
            // the screen format resets to the first entry.
            LoadLensList();
            LoadScreenFormatList();
            // A real lens that the new model does not offer is replaced by the first lens in the
            // new list, which runs the lens handler (its message is held back by the guard).
            // ElementAt(0) throws if the new list is empty.
            if ((this.SelectLens.Key != "Key1") && (!this.ListLens.Contains(this.SelectLens)))
            {
                this.SelectLens = this.ListLens.ElementAt(0);
                this._projectorObj.ProjectorInfo.LensName = this._modelDataLoader?.GetLensNameForModel(this.SelectLens.Value);

            }
            else
            {
                // If the current lens is still valid, or the placeholder is still selected, the
                // lens data and zoom limits are reloaded for the current projector/lens pair.
                this._modelDataLoader?.GetLensConfigParams(this.SelectProjector.Value, this.SelectLens.Value, ref this._lensTypeObject, ref this._projectorObj);

                this._lensTypeObject.LensName = this._modelDataLoader?.GetLensNameForModel(this.SelectLens.Value);
                this._lensTypeObject.LensTransmittance = this._modelDataLoader?.GetLensTransmittanceByName(this.SelectLens.Value, this.SelectProjector.Value);
                this._projectorObj.ProjectorAndLensTypeObject = this._lensTypeObject;

                SetLensZoomMaxMin();
            }
            // The projector's current zoom is copied into the lens data before it is stored on the
            // projector.
            this._lensTypeObject.Zoom = this._projectorObj.AdjustInfo.LensZoom;
            this._projectorObj.ProjectorAndLensTypeObject = this._lensTypeObject;

            // After a real selection change, the adjustment history is replaced and one
            // ProjectorType message carries the whole updated projector.
            if (this._projectorObj != null && !_isInitialize)
            {
                this._projectorObj.AdjustInfo.EbHistory = new AdjustHistory();

                LorviZa.CommunicationMsg.CommunicationMsgManager.Default.GetMessage<LorviZa.CommunicationMsg.UpdateProjectorMsg>().WpfCallUnityCommonSend(LorviZa.CommunicationMsg.UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectorType, ObjectId, this._projectorObj);
            }

            _isPropertyUpdatingPj = false;
        }
        #endregion

        #region Command

        /// <summary>
        /// Generates the command the view binds to for resetting the model settings; it only calls
        /// ModelReset.
        /// </summary>
        [RelayCommand]
        public void InitModelData()
        {
            ModelReset();
        }

        #endregion
    }
}
