/*
 * Edits shared projector settings for every projector in the current multi-control selection at
 * once. The constructor and Onload collect the selected ProjectorObject instances from
 * MasterDataManager. The Load*Value, Reset and loader methods pick a combo entry when all
 * projectors agree on a value, and otherwise call the matching Action callback. Each change of a
 * generated selection property reaches the OnPropertyChanged override, which writes the change
 * into each selected projector and sends an UpdateProjectorMsg. A model change sets up a new
 * virtual device, may ask for confirmation, and then reloads lens, screen format, rotation and
 * zoom; _isInitialize and _isPropertyUpdatingPj decide which of these follow-on changes send
 * messages.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio.Data;
using GarvoLio.Enumeration;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using ProjectorSettingSimulator.ProjectorModel;
using ProjectorSettingSimulator.ProjectorModel.Json;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;

namespace LorviZa.ViewModels.MultiControl
{
    public partial class MultiControlPropertiesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Projector model entries from ModelDataLoader.GetProjectorList. ResetSelectProjector and
        /// ModelReset match entries by passing each Value through GetProjectorNameForModel, while
        /// LoadLensList and the screen-format loaders use SelectProjector.Key. Stays null when the
        /// constructor returns early, which is why later code tests it for null.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listProjector;

        /// <summary>
        /// Setting the generated SelectProjector property raises PropertyChanged. OnPropertyChanged
        /// then runs ProjectorSelectionChanged for every selected projector, unless _isInitialize
        /// is set or the Key or Value is null. Assigning an entry equal to the current one raises
        /// nothing.
        /// </summary>
        [ObservableProperty]
        private KeyValuePair<string, string> _selectProjector = new KeyValuePair<string, string>("Key1", "Projector1");

        /// <summary>
        /// Lens entries for the model in SelectProjector.Key. SetLensZoomMaxMin also uses a lens's
        /// position in this list as its index into the model's LensParameters, so both must keep
        /// the same order.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listLens;

        [ObservableProperty]
        private KeyValuePair<string, string> _selectLens = new KeyValuePair<string, string>("Key1", "Lens1");

        /// <summary>
        /// Aspect-ratio names of the selected model, used as both Key and Value; GetAspect parses
        /// the Value into the integer pair that is written to each projector.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listScreenFormat;

        [ObservableProperty]
        private KeyValuePair<string, string> _selectScreenFormat = new KeyValuePair<string, string>("Key1", "Projector1");

        /// <summary>
        /// Rebuilt by LoadLensRotateList with the keys Left, Right, Top and Bottom, which are the
        /// keys OnPropertyChanged maps to a rotation. ModelReset and LoadLensRotateList pick an
        /// entry by treating a projector's LensRotate as a 1-based position in this list.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listLensRotate;

        [ObservableProperty]
        private KeyValuePair<string, string> _selectLensRotate = new KeyValuePair<string, string>("Key1", "Lens1");

        /// <summary>
        /// Only values of zero or more are written to the projectors. ModelReset uses -1 as a
        /// passing value to force a change notification for 0.
        /// </summary>
        [ObservableProperty]
        private double _minDistance;

        /// <summary>
        /// Upper bound for MinDistance, computed once in the constructor. The constructor writes
        /// the field directly, so no change notification is raised for it.
        /// </summary>
        [ObservableProperty]
        private double _minDistanceMaxValue;

        [ObservableProperty]
        private bool _isImageDirectionEnable = true;

        /// <summary>
        /// Cast to ImageDirectionTypes and written to every selected projector. Negative indexes
        /// are ignored, and no update message is sent for this setting.
        /// </summary>
        [ObservableProperty]
        private int _selectImageDirectionIdx;

        /// <summary>
        /// Written to AdjustInfo.ProjectionMethod of every selected projector, with a
        /// ProjectionMethod message when not initializing. Negative indexes are ignored.
        /// </summary>
        [ObservableProperty]
        private int _selectProjectionMethodIdx;

        /// <summary>
        /// Callbacks invoked instead of choosing an entry when the selected projectors disagree on
        /// a value; the Load*Value methods also invoke them when no projector is selected. Each is
        /// null-checked before invocation, so an unassigned callback only skips that notification.
        /// </summary>
        public Action ImageDirectionValue;
        public Action ProjectionMethodValue;
        public Action MinDistanceValue;
        public Action ListLensRotateValue;
        public Action ProjectorValue;
        public Action LensValue;
        public Action ScreenFormatValue;
        /// <summary>
        /// Projectors in the current multi-control selection. Every branch of OnPropertyChanged is
        /// applied once per entry, so with an empty list the override does nothing beyond the base
        /// call.
        /// </summary>
        private List<ProjectorObject> _projectorObjects = new List<ProjectorObject>();
        private StageObject _sobject;
        /// <summary>
        /// While true, OnPropertyChanged skips SelectProjector handling and the update messages,
        /// and the screen-format loaders try to match each projector's current aspect ratio instead
        /// of using the first entry. Set during construction and around the deferred selection
        /// revert.
        /// </summary>
        private bool _isInitialize;
        private ModelDataLoader _modelDataLoader;
        /// <summary>
        /// Lens-type data filled by GetLensConfigParams and by the loaders, then assigned to
        /// ProjectorAndLensTypeObject of the projector being handled. This one field serves every
        /// projector in the loop, so values from the last handled projector remain in it.
        /// </summary>
        private ProjectorLensTypeObject _lensTypeObject;
        private bool _loadScreenFormatList;
        /// <summary>
        /// Re-entry guard for ProjectorSelectionChanged. While it is set, nested calls return at
        /// once, and the SelectLens and SelectScreenFormat branches hold back their own messages
        /// because the outer call sends a ProjectorType message at its end.
        /// </summary>
        private bool _isPropertyUpdatingPj = false;
        private bool _isPropertyUpdatingLens = false;

        private char[] validFileNameChars = { '[', ']', '\\' };

        /// <summary>
        /// constructor
        /// </summary>
        public MultiControlPropertiesPageViewModel()
        {
            // Setting IsActive runs OnActivated, which registers the messenger handlers before the
            // rest of construction.
            IsActive = true;

            // enumarete to project or lens objects
            foreach (string obj in MasterDataManager.Default.GetMultiControlObject().SelectElement)
            {
                // Only ProjectorObject instances from the selection are kept; other selected
                // objects are skipped.
                BaseObject baseobj = MasterDataManager.Default.GetObject(obj);
                if (baseobj is ProjectorObject)
                {
                    ProjectorObject pj = baseobj as ProjectorObject;

                    if (pj != null)
                    {
                        _projectorObjects.Add(pj);
                    }
                }
            }

            // If the loader cannot be resolved, the error is logged and the constructor returns
            // before any list is created. ListProjector, ListLens, ListScreenFormat and
            // ListLensRotate then stay null, and _isInitialize is never set.
            _modelDataLoader = App.GetService<ModelDataLoader>();
            try
            {
                DebugInfo.GetLocation();
                // Add NULL check for _modelDataLoader to satisfy ReSharper null check requirements
                if (_modelDataLoader == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_modelDataLoader is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            ListProjector = new ObservableCollection<KeyValuePair<string, string>>();


            ListLens = new ObservableCollection<KeyValuePair<string, string>>();

            ListScreenFormat = new ObservableCollection<KeyValuePair<string, string>>();

            ListLensRotate = new ObservableCollection<KeyValuePair<string, string>>();

            // Set so that the selections made below fill the combos without running
            // ProjectorSelectionChanged or sending update messages; it is cleared at the end of
            // the constructor.
            _isInitialize = true;
            // Order matters: the projector list must exist before ResetSelectProjector can match
            // against it, and SelectProjector must be set before LoadLensList, which reads its
            // Key.
            LoadProjectorList();

            ResetSelectProjector();

            LoadLensList();
            // The lens is preselected only when every selected projector has the same LensName;
            // with no projectors the count is 0 and nothing is selected. During initialization,
            // selecting the lens only rebuilds the lens-rotation list through the SelectLens
            // branch.
            int pjLensCount = _projectorObjects.Select(x => x.ProjectorInfo.LensName).Distinct().Count();
            if (pjLensCount == 1)
            {
                int lensCount = _projectorObjects.Select(x => x.ProjectorInfo.LensName).Distinct().Count();
                if (lensCount == 1)
                {
                    // Entries are compared through GetLensNameForModel, so the match is made on
                    // the mapped name and not on the entry's display text.
                    string lensName = _projectorObjects[0].ProjectorInfo.LensName;
                    foreach (var lens in ListLens)
                    {
                        if (_modelDataLoader.GetLensNameForModel(lens.Value) == lensName)
                        {
                            SelectLens = lens;
                            break;
                        }
                    }

                    // LoadScreenFormatList runs while _isInitialize is true, so it matches each
                    // projector's existing aspect ratio. LoadLensRotateList then selects the
                    // shared rotation if all projectors agree.
                    LoadScreenFormatList();

                    LoadLensRotateList();
                }
                else
                {
                    LensValue?.Invoke();
                    ScreenFormatValue?.Invoke();
                }
            }

            if (MasterDataManager.Default.StageList(true).Count != 0)
                _sobject = MasterDataManager.Default.StageList(true).ElementAt(0);
            else
            {
                _sobject = new StageObject();
                _sobject.Property.Size = new IIAVector3(500f, 500f, 500f);
            }

            // Diagonal of a 500 by 500 by 500 box: 3 × 250000 = 750000. Its square root,
            // 866.0254…, is rounded to three decimals, giving 866.025.
            double dist = 500 * 500 + 500 * 500 + 500 * 500;
            _minDistanceMaxValue = Math.Sqrt(dist);
            _minDistanceMaxValue = Math.Round(_minDistanceMaxValue, 3);

            _isInitialize = false;
        }

        /// <summary>
        /// Selects the shared image direction when every selected projector has the same one.
        /// Otherwise ImageDirectionValue is invoked instead, including when no projector is
        /// selected and the distinct count is 0; this also keeps index 0 from being read on an
        /// empty list.
        /// </summary>
        public void LoadImageDirectionValue()
        {
            int ori_idx = _projectorObjects.Select(x => x.ProjectorInfo.ImageDirection).Distinct().Count();
            if (ori_idx == 1)
            {
                SelectImageDirectionIdx = (int)_projectorObjects[0].ProjectorInfo.ImageDirection;
            }
            else
            {
                ImageDirectionValue?.Invoke();
            }

        }

        /// <summary>
        /// Rebuilds the selected-projector list from the current multi-control selection, using the
        /// same filter as the constructor. No combo list or selection is reloaded, so the combos
        /// keep their previous state until the Load*Value methods run.
        /// </summary>
        public void Onload()
        {
            _projectorObjects.Clear();
            foreach (string obj in MasterDataManager.Default.GetMultiControlObject().SelectElement)
            {
                BaseObject baseobj = MasterDataManager.Default.GetObject(obj);
                if (baseobj is ProjectorObject)
                {
                    ProjectorObject pj = baseobj as ProjectorObject;

                    if (pj != null)
                    {
                        _projectorObjects.Add(pj);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as LoadImageDirectionValue, for AdjustInfo.ProjectionMethod. The chosen
        /// index raises the ProjectionMethod branch only if it differs from the current index.
        /// </summary>
        public void LoadProjectionMethodValue()
        {
            int ori_idx = _projectorObjects.Select(x => x.AdjustInfo.ProjectionMethod).Distinct().Count();
            if (ori_idx == 1)
            {
                SelectProjectionMethodIdx = _projectorObjects[0].AdjustInfo.ProjectionMethod;
            }
            else
            {
                ProjectionMethodValue?.Invoke();
            }
        }


        /// <summary>
        /// Same pattern, for AdjustInfo.DistanceMin. Distinct counting uses exact double equality,
        /// so 1.0 and 1.0000001 count as two values and MinDistanceValue is invoked.
        /// </summary>
        public void LoadMinDistanceValue()
        {
            int count_value = _projectorObjects.Select(x => x.AdjustInfo.DistanceMin).Distinct().Count();
            if (count_value == 1)
            {
                MinDistance = _projectorObjects[0].AdjustInfo.DistanceMin;
            }
            else
            {
                MinDistanceValue?.Invoke();
            }
        }

        /// <summary>
        /// Selects the shared lens when all projectors agree; the null check on ListLens covers the
        /// constructor's early return. Outside initialization, a new lens selection runs the
        /// SelectLens branch, which writes the lens and its configuration to every projector and
        /// resets the rotation to the first entry.
        /// </summary>
        public void LoadLensValue()
        {
            int lensCount = _projectorObjects.Select(x => x.ProjectorInfo.LensName).Distinct().Count();
            if (lensCount == 1)
            {
                string lensName = _projectorObjects[0].ProjectorInfo.LensName;
                if (ListLens != null)
                {
                    foreach (var lens in ListLens)
                    {
                        if (_modelDataLoader.GetLensNameForModel(lens.Value) == lensName)
                        {
                            SelectLens = lens;
                            break;
                        }
                    }
                }
            }
            else
            {
                LensValue?.Invoke();
            }
        }


        /// <summary>
        /// Overrides the <see cref="ObservableRecipient.OnActivated"/> method.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // Handlers are keyed by the token strings. A MultipleDeviceSelected message only
            // refreshes the projector list through Onload.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MultipleDeviceSelected,
                (o, m) =>
                {
                    Onload();
                }
            );

            // An UnregisterSim message removes this same handler, so it fires at most once per
            // registration.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });

        }

        /// <summary>
        /// Overrides the <see cref="ObservableRecipient.OnDeactivated"/> method.
        /// </summary>
        protected override void OnDeactivated()
        {
            // Only the MultipleDeviceSelected handler is removed here; the UnregisterSim handler
            // is removed when its own message arrives.
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipleDeviceSelected);
        }

        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        /// <summary>
        /// Raised by OnCloseRequest with this view model as sender and empty arguments.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every generated property raises PropertyChanged here. After the base notification, the
        /// changed selection is applied to each selected projector in turn. Setters inside a branch
        /// raise nested calls that loop over all projectors again. For example,
        /// ProjectorSelectionChanged sets SelectLens, whose branch then runs for every projector
        /// while _isPropertyUpdatingPj holds back its ProjectorType message.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            for (int idx = 0; idx < _projectorObjects.Count; idx++)
            {
                ProjectorObject projectorObj = _projectorObjects[idx];
                switch (e.PropertyName)
                {
                    case nameof(SelectProjector):
                        // During initialization the selection only fills the combo. The branch is
                        // also skipped when Key or Value is null, as in a default KeyValuePair.
                        if (_isInitialize)
                            break;

                        if (SelectProjector.Value == null)
                            break;

                        if (SelectProjector.Key == null)
                            break;

                        // Runs model switching and lens and screen-format reloading for this
                        // projector. If the user cancels a switch, only this call returns; the
                        // loop goes on with the remaining projectors.
                        ProjectorSelectionChanged(projectorObj);

                        // A list built by LoadLensRotateList has four entries, so element 0
                        // exists; the list is null only after the constructor's early return.
                        if (ListLensRotate != null)
                            SelectLensRotate = ListLensRotate.ElementAt(0);
                        break;

                    case nameof(SelectLens):

                        _isPropertyUpdatingLens = true;
                        // Runs even during initialization, so the rotation combo follows the new
                        // lens.
                        LoadLensRotateList();
                        if (!_isInitialize)
                        {
                            if (SelectLens.Value != null && SelectLens.Key != null)
                            {
                                // GetLensConfigParams fills _lensTypeObject and can replace
                                // projectorObj through its ref parameters. The lens name and
                                // transmittance are then overwritten with values looked up for the
                                // selected lens and model.
                                projectorObj.ProjectorInfo.LensName = _modelDataLoader?.GetLensNameForModel(SelectLens.Value);

                                if (SelectProjector.Value != null)
                                {
                                    _modelDataLoader?.GetLensConfigParams(SelectProjector.Value, SelectLens.Value, ref _lensTypeObject, ref projectorObj);

                                    _lensTypeObject.LensName = _modelDataLoader?.GetLensNameForModel(SelectLens.Value);
                                    _lensTypeObject.LensTransmittance = _modelDataLoader?.GetLensTransmittanceByName(SelectLens.Value, SelectProjector.Value);

                                    projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;

                                    // LoadScreenFormatList writes defaultAspect into the
                                    // _lensTypeObject filled just above. SetLensZoomMaxMin returns
                                    // early unless SelectLens and SelectScreenFormat are both
                                    // found in their lists.
                                    LoadScreenFormatList();

                                    SetLensZoomMaxMin(projectorObj);

                                    // Skipped while ProjectorSelectionChanged is running, because
                                    // that method sends its own ProjectorType message when it
                                    // finishes.
                                    if (projectorObj != null && !_isInitialize && !_isPropertyUpdatingPj)
                                    {
                                        CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectorType,
                                            projectorObj.ObjId, projectorObj);
                                    }
                                }

                                // A lens change resets the rotation to the first entry. That
                                // raises the SelectLensRotate branch and its LensRotate messages.
                                if (ListLensRotate != null)
                                    SelectLensRotate = ListLensRotate.ElementAt(0);
                            }
                        }
                        _isPropertyUpdatingLens = false;
                        break;

                    case nameof(SelectScreenFormat):
                        if (SelectScreenFormat.Value == null)
                            break;

                        if (SelectScreenFormat.Key == null)
                            break;

                        // GetAspect leaves both values at 0 when the name has no single ':'
                        // separator, and 0 is then written as the projector's screen format.
                        int x = 0;
                        int y = 0;
                        GetAspect(SelectScreenFormat.Value, ref x, ref y);
                        projectorObj.ProjectorInfo.ScreenFormat.X = x;
                        projectorObj.ProjectorInfo.ScreenFormat.Y = y;

                        _lensTypeObject.aspect.x = x;
                        _lensTypeObject.aspect.y = y;

                        // aspectIndex becomes -1 when the selected entry is not in the current
                        // list.
                        if (ListScreenFormat != null)
                            _lensTypeObject.aspectIndex = ListScreenFormat.IndexOf(SelectScreenFormat);

                        if (_lensTypeObject.LensName != null && projectorObj != null)
                        {
                            // The LensType message carries the projector's current LensZoom. It is
                            // held back during initialization and while a model switch is in
                            // progress.
                            if (!_isInitialize && !_isPropertyUpdatingPj)
                            {
                                _lensTypeObject.Zoom = projectorObj.AdjustInfo.LensZoom;
                                projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;

                                CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensType,
                                    projectorObj.ObjId, _lensTypeObject);
                            }
                        }
                        break;

                    case nameof(SelectLensRotate):

                        if (SelectLensRotate.Value == null)
                            break;

                        if (SelectLensRotate.Key == null)
                            break;

                        // Each key is mapped to the rotation enum, and any other key stores
                        // Unknown. This branch checks only _isInitialize, not
                        // _isPropertyUpdatingPj, so lens changes made inside a model switch still
                        // send LensRotate messages.
                        if (SelectLensRotate.Key == "Left")
                        {
                            projectorObj.AdjustInfo.LensRotate = (int)IIALensRotationType.Left;
                        }
                        else if (SelectLensRotate.Key == "Right")
                        {
                            projectorObj.AdjustInfo.LensRotate = (int)IIALensRotationType.Right;
                        }
                        else if (SelectLensRotate.Key == "Top")
                        {
                            projectorObj.AdjustInfo.LensRotate = (int)IIALensRotationType.Up;
                        }
                        else if (SelectLensRotate.Key == "Bottom")
                        {
                            projectorObj.AdjustInfo.LensRotate = (int)IIALensRotationType.Down;
                        }
                        else
                        {
                            projectorObj.AdjustInfo.LensRotate = (int)IIALensRotationType.Unknown;
                        }

                        if (projectorObj != null && !_isInitialize)
                        {
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensRotate,
                                projectorObj.ObjId, projectorObj);
                        }

                        break;

                    case nameof(SelectImageDirectionIdx):

                        if (SelectImageDirectionIdx < 0)
                            break;

                        projectorObj.ProjectorInfo.ImageDirection = (ImageDirectionTypes)SelectImageDirectionIdx;
                        break;

                    case nameof(SelectProjectionMethodIdx):

                        if (SelectProjectionMethodIdx < 0)
                            break;

                        projectorObj.AdjustInfo.ProjectionMethod = SelectProjectionMethodIdx;

                        if (projectorObj != null && !_isInitialize)
                        {
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectionMethod,
                                projectorObj.ObjId, projectorObj);
                        }
                        break;

                    case nameof(MinDistance):
                        // Negative values are ignored, which lets ModelReset pass through -1
                        // without writing it to any projector.
                        if (MinDistance >= 0)
                        {
                            if (MinDistance >= 0)
                            {
                                projectorObj.AdjustInfo.DistanceMin = MinDistance;

                                if (projectorObj != null && !_isInitialize)
                                {
                                    CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_DistanceMin,
                                        projectorObj.ObjId, projectorObj);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the lists whose display text comes from language resources, then reselects the
        /// shared model. The rotation list reselects the shared rotation or invokes
        /// ListLensRotateValue.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            LoadLensRotateList();
            LoadProjectorList();
            ResetSelectProjector();
        }

        /// <summary>
        /// Restores every selected projector to the model, lens, screen format and rotation
        /// recorded in its *Ori fields, then forces MinDistance to 0. Returns after logging when no
        /// ModelDataLoader was resolved.
        /// </summary>
        public void ModelReset()
        {
            try
            {
                DebugInfo.GetLocation();
                // Add NULL check for _modelDataLoader to satisfy ReSharper null check requirements
                if (_modelDataLoader == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_modelDataLoader is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Projector
            // Lens
            // Screen format
            int pjLensCount = _projectorObjects.Select(x => x.ProjectorInfo.ModelNameOri).Distinct().Count();
            if (pjLensCount == 1)
            {
                string modelName = _projectorObjects[0].ProjectorInfo.ModelNameOri;
                if (ListProjector != null)
                {
                    foreach (var pj in ListProjector)
                    {
                        if (_modelDataLoader.GetProjectorNameForModel(pj.Value) == modelName)
                        {
                            SelectProjector = pj;
                            break;
                        }
                    }
                }
            }
            else
            {
                // When the original models differ, each projector is restored through the
                // three-argument overload with its own ModelNameOri and LensNameOri, not the combo
                // selections. The combos are then left to the callbacks.
                foreach (var obj in _projectorObjects)
                {
                    string projector = obj.ProjectorInfo.ModelNameOri;
                    if (ListProjector != null)
                    {
                        foreach (var pj in ListProjector)
                        {
                            if (_modelDataLoader.GetProjectorNameForModel(pj.Value) == projector)
                            {
                                break;
                            }
                        }
                    }

                    ProjectorSelectionChanged(obj, obj.ProjectorInfo.ModelNameOri, obj.ProjectorInfo.LensNameOri);
                }

                ProjectorValue?.Invoke();
                LensValue?.Invoke();
                ScreenFormatValue?.Invoke();
            }

            // The lens combo is moved only when every projector shares the same original lens.
            int lensCount = _projectorObjects.Select(x => x.ProjectorInfo.LensNameOri).Distinct().Count();
            if (lensCount == 1)
            {
                string lensName = _projectorObjects[0].ProjectorInfo.LensNameOri;
                if (ListLens != null)
                {
                    foreach (var lens in ListLens)
                    {
                        if (_modelDataLoader.GetLensNameForModel(lens.Value) == lensName)
                        {
                            SelectLens = lens;
                            break;
                        }
                    }
                }
            }

            // Screen format is restored for every projector whether or not they agree.
            // ScreenFormatOri is copied into ScreenFormat and into the lens-type aspect, and the
            // aspect index is reset to 0. A LensType message is sent even while _isInitialize is
            // set.
            foreach (ProjectorObject projectorObj in _projectorObjects)
            {
                // Screen format
                ProjectorLensTypeObject typeObj = new ProjectorLensTypeObject();
                ProjectorAspect aspectObj = new ProjectorAspect();
                int x = projectorObj.ProjectorInfo.ScreenFormatOri.X;
                int y = projectorObj.ProjectorInfo.ScreenFormatOri.Y;

                projectorObj.ProjectorInfo.ScreenFormat.X = x;
                projectorObj.ProjectorInfo.ScreenFormat.Y = y;

                typeObj = projectorObj.ProjectorAndLensTypeObject;

                aspectObj.x = x;
                aspectObj.y = y;
                typeObj.aspect = aspectObj;

                typeObj.aspectIndex = 0;
                typeObj.Zoom = projectorObj.AdjustInfo.LensZoom;
                projectorObj.ProjectorAndLensTypeObject = typeObj;

                if (projectorObj != null)
                {
                    CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensType,
                        projectorObj.ObjId, typeObj);
                }
            }

            // Lens Rotate
            int lensRotateCount = _projectorObjects.Select(x => x.AdjustInfo.LensRotate).Distinct().Count();
            // Treats LensRotate as a 1-based position in the list. A value of 3 selects element 2,
            // the third entry (Top); 0, negative values and values above the list count fall back
            // to the first entry.
            if (lensRotateCount == 1)
            {
                int lensRotate = _projectorObjects[0].AdjustInfo.LensRotate;
                if (ListLensRotate != null)
                {
                    if (lensRotate > 0 && ListLensRotate.Count >= lensRotate)
                        SelectLensRotate = ListLensRotate.ElementAt(lensRotate - 1);
                    else
                        SelectLensRotate = ListLensRotate.ElementAt(0);
                }
            }
            else
            {
                ListLensRotateValue?.Invoke();
            }

            // Horizon Plane Direction
            IsInit = true;
            // Setting 0 when MinDistance is already 0 would raise no change. So it is first moved
            // to -1, which the MinDistance branch ignores, and then to 0, which is written to
            // every projector and sent in a DistanceMin message. If MinDistance is not 0, the
            // single assignment of 0 already raises the change.
            if (MinDistance == 0)
            {
                MinDistance = -1;
            }
            IsInit = false;
            MinDistance = 0;
        }

        /// <summary>
        /// Resets the projection method to FrontDesk for all selected projectors. The image
        /// direction is reset to Landscape only when none of them appears in the projector layout
        /// of any content area.
        /// </summary>
        public void DeviceSettingReset()
        {
            bool isDetectedGrid = false;
            // The search stops at the first selected projector found among any content area's
            // layout device IDs.
            foreach(ContentsOutlineSimObject conObj in MasterDataManager.Default.ContentAreaSimList(true))
            {
                foreach(var projectorObject in _projectorObjects)
                {
                    isDetectedGrid = conObj.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(projectorObject.ObjId)));
                    if(isDetectedGrid)
                        break;
                }
                if(isDetectedGrid)
                    break;
            }
            if (!isDetectedGrid)
            {
                SelectImageDirectionIdx = (int)ImageDirectionTypes.Landscape;
            }

            SelectProjectionMethodIdx = (int)ProjectionMethodTypes.FrontDesk;
        }

        /// <summary>
        /// Replaces ListProjector with the loader's collection; skipped when no loader was
        /// resolved.
        /// </summary>
        public void LoadProjectorList()
        {
            if (_modelDataLoader != null)
            {
                ListProjector = _modelDataLoader.GetProjectorList();
            }
        }

        /// <summary>
        /// Lens entries are requested by SelectProjector.Key, so SelectProjector has to be set
        /// before this runs.
        /// </summary>
        private void LoadLensList()
        {
            if (_modelDataLoader != null)
            {
                ListLens = _modelDataLoader.GetLensList(SelectProjector.Key);
            }
        }

        /// <summary>
        /// Rebuilds ListScreenFormat from the model parameters whose ModelName equals
        /// SelectProjector.Key. It selects an entry only when every selected projector resolves to
        /// the same index. If no model parameters match, the list and selection stay as they were.
        /// </summary>
        private void LoadScreenFormatList()
        {
            // Model parameters are always read from the en_US table; the count check keeps that
            // index inside languageModelParameters.
            ApplicationSettingTypes.LangTypes langIndex = ApplicationSettingTypes.LangTypes.en_US;
            List<int> indexes = new List<int>();
            if (_modelDataLoader != null && (int)langIndex < _modelDataLoader._loaderManager.languageModelParameters.Count)
            {
                foreach (var modelParameter in _modelDataLoader._loaderManager.languageModelParameters[(int)langIndex].modelParameters)
                {
                    if (modelParameter.ModelName == SelectProjector.Key)
                    {
                        ObservableCollection<KeyValuePair<string, string>> screenFormatList = new ObservableCollection<KeyValuePair<string, string>>();
                        foreach (var aspect in modelParameter.TecnicalParameter.AspectRatio)
                        {
                            screenFormatList.Add(new KeyValuePair<string, string>(aspect.AspectRatioName, aspect.AspectRatioName));
                        }
                        _loadScreenFormatList = true;
                        ListScreenFormat = screenFormatList;

                        foreach (ProjectorObject projectorObj in _projectorObjects)
                        {
                            // Ratios are compared rather than names, so a projector stored as
                            // 32:18 matches a 16:9 entry. A 0:0 format gives NaN and matches
                            // nothing.
                            double screenf = projectorObj.ProjectorInfo.ScreenFormat.X / (double)projectorObj.ProjectorInfo.ScreenFormat.Y;

                            for (int i = 0; i < ListScreenFormat.Count; i++)
                            {

                                int x = 0;
                                int y = 0;
                                GetAspect(ListScreenFormat[i].Value, ref x, ref y);
                                // The first entry's ratio is stored as the default aspect of
                                // _lensTypeObject on each pass of the projector loop.
                                if (i == 0)
                                {
                                    _lensTypeObject.defaultAspect.x = x;
                                    _lensTypeObject.defaultAspect.y = y;
                                }

                                // Matching happens only during initialization; afterwards every
                                // projector falls through to index 0. A match on the last entry
                                // breaks before the fallback, so each projector adds exactly one
                                // index when the list is not empty.
                                if (_isInitialize)
                                {
                                    double s = x / (double)y;
                                    if (screenf == s)
                                    {
                                        indexes.Add(i);
                                        break;
                                    }
                                }
                                if (i == ListScreenFormat.Count - 1)
                                {
                                    indexes.Add(0);
                                }
                            }
                        }

                        // Example during initialization with the list [16:10, 16:9]: projectors at
                        // 16:9 and 16:9 give [1, 1] and select 16:9. Projectors at 16:9 and 16:10
                        // give [1, 0] and leave the selection unchanged. An empty list adds no
                        // indexes, so nothing is selected.
                        if (indexes.Distinct().Count() == 1)
                        {
                            SelectScreenFormat = ListScreenFormat.ElementAt(indexes[0]);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Single-projector variant used by ProjectorSelectionChanged. It rebuilds the same list
        /// but sets SelectScreenFormat directly, which raises the SelectScreenFormat branch for
        /// every selected projector, not only this one.
        /// </summary>
        private void LoadScreenFormatList(ProjectorObject _projectorObj)
        {
            try
            {
                DebugInfo.GetLocation();
                // Add NULL check for _projectorObj to satisfy ReSharper null check requirements
                if (_projectorObj == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObj is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            ApplicationSettingTypes.LangTypes langIndex = ApplicationSettingTypes.LangTypes.en_US;
            if (_modelDataLoader != null && (int)langIndex < _modelDataLoader._loaderManager.languageModelParameters.Count)
            {
                foreach (var modelParameter in _modelDataLoader._loaderManager.languageModelParameters[(int)langIndex].modelParameters)
                {
                    if (modelParameter.ModelName == SelectProjector.Key)
                    {
                        ObservableCollection<KeyValuePair<string, string>> screenFormatList = new ObservableCollection<KeyValuePair<string, string>>();
                        foreach (var aspect in modelParameter.TecnicalParameter.AspectRatio)
                        {
                            screenFormatList.Add(new KeyValuePair<string, string>(aspect.AspectRatioName, aspect.AspectRatioName));
                        }
                        _loadScreenFormatList = true;
                        ListScreenFormat = screenFormatList;

                        double pjScreenFormat = _projectorObj.ProjectorInfo.ScreenFormat.X / (double)_projectorObj.ProjectorInfo.ScreenFormat.Y;

                        for (int i = 0; i < ListScreenFormat.Count; i++)
                        {

                            int x = 0;
                            int y = 0;
                            GetAspect(ListScreenFormat[i].Value, ref x, ref y);
                            if (i == 0)
                            {
                                _lensTypeObject.defaultAspect.x = x;
                                _lensTypeObject.defaultAspect.y = y;
                                // The first pass also assigns _lensTypeObject to the projector, so
                                // the projector carries the default aspect even when no entry
                                // matches.
                                _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;
                            }

                            // During initialization, the first entry whose ratio equals the
                            // projector's is selected. Otherwise, including every call after
                            // initialization, the loop reaches the last entry and selects entry 0.
                            if (_isInitialize)
                            {
                                double modelScreenFormat = x / (double)y;
                                if (pjScreenFormat == modelScreenFormat)
                                {
                                    SelectScreenFormat = ListScreenFormat.ElementAt(i);
                                    break;
                                }
                            }
                            if (i == ListScreenFormat.Count - 1)
                            {
                                SelectScreenFormat = ListScreenFormat.ElementAt(0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the four rotation entries with texts from LanguageUtils, then selects the
        /// shared rotation or invokes ListLensRotateValue. The position is checked against the new
        /// list's count before ElementAt is called.
        /// </summary>
        private void LoadLensRotateList()
        {
            ObservableCollection<KeyValuePair<string, string>> lensRotateList = new ObservableCollection<KeyValuePair<string, string>>();
            lensRotateList.Add(new KeyValuePair<string, string>("Left", LanguageUtils.GetLanguageText("GL_Left")));
            lensRotateList.Add(new KeyValuePair<string, string>("Right", LanguageUtils.GetLanguageText("GL_Right")));
            lensRotateList.Add(new KeyValuePair<string, string>("Top", LanguageUtils.GetLanguageText("GL_Top")));
            lensRotateList.Add(new KeyValuePair<string, string>("Bottom", LanguageUtils.GetLanguageText("GL_Bottom")));

            ListLensRotate = lensRotateList;

            int lensRotateCount = _projectorObjects.Select(x => x.AdjustInfo.LensRotate).Distinct().Count();
            if (lensRotateCount == 1)
            {
                int lensRotate = _projectorObjects[0].AdjustInfo.LensRotate;
                if (lensRotate > 0 && ListLensRotate.Count >= lensRotate)
                    SelectLensRotate = ListLensRotate.ElementAt(lensRotate - 1);
                else
                    SelectLensRotate = ListLensRotate.ElementAt(0);
            }
            else
            {
                ListLensRotateValue?.Invoke();
            }
        }

        /// <summary>
        /// Parses an aspect name into two integers: "16:9" gives x = 16 and y = 9, and any text
        /// after a '(' in the second part is dropped. Names without exactly one ':' leave x and y
        /// unchanged. Parts that are not numbers make Convert.ToInt32 throw a FormatException.
        /// </summary>
        private void GetAspect(string str, ref int x, ref int y)
        {
            string[] aspectStr = str.Split(':');
            if (aspectStr.Length == 2)
            {
                string[] retAspectStr = aspectStr[1].Split('(');
                x = Convert.ToInt32(aspectStr[0]);
                y = Convert.ToInt32(retAspectStr[0]);
            }
        }

        /// <summary>
        /// Derives the zoom (throw-ratio) limits for the selected lens and stores them in the
        /// projector and in _lensTypeObject. Outside initialization, the zoom is also reset to the
        /// minimum. Fixed lenses keep their current limits.
        /// </summary>
        private void SetLensZoomMaxMin(ProjectorObject _projectorObj)
        {
            try
            {
                DebugInfo.GetLocation();
                // Add NULL check for _projectorObj to satisfy ReSharper null check requirements
                if (_projectorObj == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObj is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (_projectorObj.ProjectorAndLensTypeObject.LensType == LensTypeEnum.Fix)
                return;

            int lensIndex = -1;
            int aspectIndex = -1;
            if (ListLens != null)
                lensIndex = ListLens.IndexOf(SelectLens);

            if (ListScreenFormat != null)
                aspectIndex = ListScreenFormat.IndexOf(SelectScreenFormat);

            // Both the lens and the screen format must be found in their current lists, or the
            // limits stay unchanged. The aspect index is only checked here, because the limits are
            // read from the lens's first aspect-ratio entry.
            if (lensIndex == -1 || aspectIndex == -1)
                return;

            ApplicationSettingTypes.LangTypes langIndex = ApplicationSettingTypes.LangTypes.en_US;
            if (_modelDataLoader != null && (int)langIndex < _modelDataLoader._loaderManager.languageModelParameters.Count)
            {
                foreach (var modelParameter in _modelDataLoader._loaderManager.languageModelParameters[(int)langIndex].modelParameters)
                {
                    if (modelParameter.ModelName == SelectProjector.Key)
                    {
                        try
                        {
                            // The lens's position in ListLens is used as its index into
                            // LensParameters. An out-of-range index throws, and the catch below
                            // swallows it.
                            LensParameter lensParameter = modelParameter.LensParameters.ElementAt(lensIndex);

                            // "NONE" marks a missing bound. If both are missing, the limits are 0
                            // and 0; if one is missing, the other is copied into both, so a lens
                            // with only a maximum of 1.5 gets Min = Max = 1.5. Values are parsed
                            // with the invariant culture, so a '.' decimal separator is read the
                            // same way in any locale.
                            if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                            {
                                _projectorObj.AdjustInfo.LensZoomMax = 0;
                                _projectorObj.AdjustInfo.LensZoomMin = 0;
                            }
                            else if (lensParameter.AspectRatio[0].MaxThrowRatioValue != "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                            {
                                _projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                _projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            else if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue != "NONE")
                            {
                                _projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                _projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // If Min parses but Max does not, LensZoomMin is already updated
                                // when the exception is caught, and the lines below are skipped.
                                _projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                _projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                            }

                            _lensTypeObject.ThrowRatioMin = _projectorObj.AdjustInfo.LensZoomMin;
                            _lensTypeObject.ThrowRatioMax = _projectorObj.AdjustInfo.LensZoomMax;

                            // Example: limits of 1.2 to 2.4 outside initialization set LensZoom to
                            // 1.2 and copy it into _lensTypeObject.Zoom.
                            if (!_isInitialize)
                            {
                                _projectorObj.AdjustInfo.LensZoom = _projectorObj.AdjustInfo.LensZoomMin;
                                _lensTypeObject.Zoom = _projectorObj.AdjustInfo.LensZoom;
                                _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;
                            }
                        }
                        catch (Exception)
                        {
                            // ZoomMax is an invalid value( Example: "Z-" )
                        }
                    }
                }
            }
        }


        private bool isValidChar(char val)
        {
            string match = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return Regex.IsMatch(val.ToString(), match) || validFileNameChars.Contains(val);
        }

        /// <summary>
        /// Returns the first content area whose projector layout lists the given device ID, or null
        /// if none does. The checks after each inner loop stop the outer loops once a match is
        /// found.
        /// </summary>
        private static ContentsOutlineSimObject GetContentByDeviceId(string projectorId)
        {
            ContentsOutlineSimObject conOutlineObj = null;
            foreach (ContentsOutlineSimObject conObj in MasterDataManager.Default.ContentAreaSimList(true))
            {
                foreach (var pjLayout in conObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var devId in pjLayout.DevicseID)
                    {
                        if (devId == projectorId)
                        {
                            conOutlineObj = conObj;
                            break;
                        }
                    }
                    if (conOutlineObj != null)
                        break;

                }
                if (conOutlineObj != null)
                    break;
            }
            return conOutlineObj;
        }

        /// <summary>
        /// Returns false only when the projector belongs to a content area whose first camera
        /// layout has finished grid detection and some projector in that area differs from the new
        /// device. A difference is a different warp view size or a different answer to whether the
        /// display device is camera output. A missing object, controller or virtual device for any
        /// listed ID also returns false. Without a content area, a camera layout or finished
        /// detection, the switch is allowed.
        /// </summary>
        private bool CanSwitchModel(IIAPjVirtual newDevice, ProjectorObject _projectorObj)
        {
            bool isCanSwitch = true;
            ContentsOutlineSimObject conOutlineObj = GetContentByDeviceId(_projectorObj.ObjId);
            if (conOutlineObj != null && 
                conOutlineObj.CamLayoutInfo.CamLayoutList.Count > 0 &&
                conOutlineObj.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone)
            {
                foreach (var pjLayout in conOutlineObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var devId in pjLayout.DevicseID)
                    {
                        ProjectorObject otherPj = MasterDataManager.Default.GetObject(devId) as ProjectorObject;
                        ProjectorController otherCtrl = ProjectManager.GetInstance().GetController(devId) as ProjectorController;
                        if (otherPj != null && otherCtrl != null)
                        {
                            IIAPjVirtual pj = otherCtrl.iiaPjVirtualDevice;
                            if (pj != null)
                            {
                                // The projector being switched is in the layout too, so its
                                // current warp view size is also compared with the new device's.
                                if (newDevice.RmiaPjSetting.WarpViewSize.HorSize != pj.RmiaPjSetting.WarpViewSize.HorSize ||
                                newDevice.RmiaPjSetting.WarpViewSize.VerSize != pj.RmiaPjSetting.WarpViewSize.VerSize)
                                {
                                    isCanSwitch = false;
                                    break;
                                }

                                bool isDisplayDeviceA = (otherPj.ProjectorInfo.DisplayDevice == (int)LorviZa.ViewModels.Contents.DeviceDisplayType.CameraOutput);
                                bool isDisplayDeviceB = (newDevice.RmiaModelInfo.DisplayDevice == (int)LorviZa.ViewModels.Contents.DeviceDisplayType.CameraOutput);

                                if (isDisplayDeviceA != isDisplayDeviceB)
                                {
                                    isCanSwitch = false;
                                    break;
                                }
                            }
                            else
                            {
                                isCanSwitch = false;
                                break;
                            }
                        }
                        else
                        {
                           // These checks only log which of the two lookups failed; either way the
                           // switch is refused.
                           try
                            {
                            DebugInfo.GetLocation();
                            // Add NULL check for otherPj and otherCtrl to satisfy ReSharper null check requirements
                            if (otherPj == null)
                                throw new InvalidOperationException(DebugInfo.FormatMessage("otherPj is null"));
                            if (otherCtrl == null)
                                throw new InvalidOperationException(DebugInfo.FormatMessage("otherCtrl is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                            isCanSwitch = false;
                            break;
                        }
                    }
                    if (!isCanSwitch)
                        break;
                }
            }
            return isCanSwitch;
        }

        /// <summary>
        /// Called after the user accepts a model switch that CanSwitchModel refused. It marks grid
        /// detection of the content's first camera layout as not done and requests re-detection for
        /// geometry and mask. Does nothing when the projector is in no content area or the area has
        /// no camera layout.
        /// </summary>
        private void ClearProjectorSettings(ProjectorObject _projectorObj)
        {
            ContentsOutlineSimObject conOutlineObj = GetContentByDeviceId(_projectorObj.ObjId);
            if (conOutlineObj != null && conOutlineObj.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                conOutlineObj.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone = false;
                conOutlineObj.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo = true;
                conOutlineObj.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForMask = true;
            }
        }

        /// <summary>
        /// Selects the projector entry whose mapped model name equals the ModelName shared by all
        /// selected projectors. With mixed models or no projectors, the selection stays as it is.
        /// </summary>
        private void ResetSelectProjector()
        {
            try
            {
                DebugInfo.GetLocation();
                // Add NULL check for _modelDataLoader to satisfy ReSharper null check requirements
                if (_modelDataLoader == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_modelDataLoader is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            int pjLensCount = _projectorObjects.Select(x => x.ProjectorInfo.ModelName).Distinct().Count();
            if (pjLensCount == 1)
            {
                string modelName = _projectorObjects[0].ProjectorInfo.ModelName;
                if (ListProjector != null)
                {
                    foreach (KeyValuePair<string, string> pj in ListProjector)
                    {
                        if (_modelDataLoader.GetProjectorNameForModel(pj.Value) == modelName)
                        {
                            SelectProjector = pj;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies SelectProjector.Value as the model of one projector. If the model differs, a new
        /// virtual device is set up for it and checked with CanSwitchModel. After any confirmation,
        /// its settings and model data are copied into the projector's existing controller and
        /// ProjectorInfo. Lens, screen format and zoom are then reloaded, and a ProjectorType
        /// message is sent outside initialization.
        /// </summary>
        private void ProjectorSelectionChanged(ProjectorObject _projectorObj)
        {
            try
            {
                DebugInfo.GetLocation();
                // Add NULL check for _modelDataLoader and _projectorObj to satisfy ReSharper null check requirements
                if (_modelDataLoader == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_modelDataLoader is null"));
                if (_projectorObj == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObj is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Nested calls return here and change nothing. The flag must be cleared on every exit
            // path, including the cancel path below.
            if (_isPropertyUpdatingPj)
            {
                return;
            }
            _isPropertyUpdatingPj = true;
            string ModelNameOri = SelectProjector.Value;
            if (ModelNameOri != _projectorObj.ProjectorInfo.ModelName)
            {
                ProjectorController newController = new ProjectorController();
                PjInfo4Rmia info = new PjInfo4Rmia()
                {
                    MajorId = _modelDataLoader.GetOriginalMajorIdByModel(ModelNameOri),
                    MinorId = _modelDataLoader.GetOriginalMinorIdByModel(ModelNameOri),
                    ExtId = _modelDataLoader.GetOriginalExtIdByModel(ModelNameOri),
                };
                // The virtual device is set up inside ProgressBarWindow.ShowDialog from the
                // command XML folder, with IDs from the loader's original-ID lookups for this
                // model.
                ProgressBarWindow.ShowDialog(() =>
                {
                    newController.SetupPjVirtualDevice(".\\CommandXML", SelectProjector.Value, IntPtr.Zero, info);
                });
                bool? res =  null;
                // On cancel, the combo is reverted through the dispatcher, so the revert runs
                // after the current property-change handling. _isInitialize is set around it so
                // the SelectProjector branch does not apply the reverted model again. The
                // temporary controller is released and the projector stays unchanged.
                if( !CanSwitchModel(newController.iiaPjVirtualDevice, _projectorObj))
                {
                    res = MessageBoxWindow.ShowWarningDialog(null, "WM_SIM_ChangeModelWarn_Title",
                                                  "WM_OnSite_ChangeModelWarn_Content", "GL_OK", "GL_Cancel");
                    if (res == true)
                    {
                        ClearProjectorSettings(_projectorObj);
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _isInitialize = true;
                            ResetSelectProjector();
                            _isInitialize = false;
                        }));
                        newController.Release();
                        _isPropertyUpdatingPj = false;
                        return;
                    }
                }
                // Only the setting, device info and model info of the existing virtual device are
                // replaced. If no controller exists, this is logged and the projector data below
                // is still updated.
                ProjectorController oldController = ProjectManager.GetInstance().GetController(_projectorObj.ObjId) as ProjectorController;
                if (oldController != null)
                {
                    oldController.iiaPjVirtualDevice.RmiaPjSetting = newController.iiaPjVirtualDevice.RmiaPjSetting;
                    oldController.iiaPjVirtualDevice.DeviceInfo = newController.iiaPjVirtualDevice.DeviceInfo;
                    oldController.iiaPjVirtualDevice.RmiaModelInfo = newController.iiaPjVirtualDevice.RmiaModelInfo;
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("oldCtrl is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
                // ProjectorInfo IDs come from the loader's model lookups. Resolution and the
                // model-specific table, step and range values come from the newly set up device,
                // which is released afterwards.
                _projectorObj.ProjectorInfo.ModelName = ModelNameOri;
                _projectorObj.ProjectorInfo.MajorId = _modelDataLoader.GetMajorIdByModel(_projectorObj.ProjectorInfo.ModelName);
                _projectorObj.ProjectorInfo.MinorId = _modelDataLoader.GetMinorIdByModel(_projectorObj.ProjectorInfo.ModelName);
                _projectorObj.ProjectorInfo.ExtId = _modelDataLoader.GetExtIdByModel(_projectorObj.ProjectorInfo.ModelName);

                _projectorObj.ProjectorInfo.ResolutionWidth = newController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Width;
                _projectorObj.ProjectorInfo.ResolutionHeight = newController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Height;
                _projectorObj.ProjectorInfo.DisplayDevice = newController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice;
                _projectorObj.ProjectorInfo.BlkLevelGeoLinked = newController.iiaPjVirtualDevice.RmiaModelInfo.BlkLevelGeoLinked;
                _projectorObj.ProjectorInfo.UniTableSizeHor = newController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeHor;
                _projectorObj.ProjectorInfo.UniTableSizeVer = newController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeVer;
                _projectorObj.ProjectorInfo.UniStepSizeHor = newController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeHor;
                _projectorObj.ProjectorInfo.UniStepSizeVer = newController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeVer;
                _projectorObj.ProjectorInfo.UniAdjustmentLevel = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentLevel;
                _projectorObj.ProjectorInfo.UniAdjustmentRangeMin = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                _projectorObj.ProjectorInfo.UniAdjustmentRangeMax = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                _projectorObj.ProjectorInfo.GeoCursorSelect = newController.iiaPjVirtualDevice.RmiaModelInfo.GeoCursorSelect;

                newController.Release();
            }

            // The first lens of the new model is selected. If it differs from the current lens,
            // the SelectLens branch runs for every projector with its ProjectorType message held
            // back. An empty lens list leaves the lens name unchanged.
            LoadLensList();
            if (ListLens != null)
            {
                if (ListLens.Count > 0)
                {
                    SelectLens = ListLens.ElementAt(0);
                    _projectorObj.ProjectorInfo.LensName = _modelDataLoader?.GetLensNameForModel(SelectLens.Value);
                }
            }

            // This order is needed: SetLensZoomMaxMin looks up SelectLens and SelectScreenFormat,
            // which the two preceding steps have just set.
            LoadScreenFormatList(_projectorObj);
            SetLensZoomMaxMin(_projectorObj);

            _lensTypeObject.Zoom = _projectorObj.AdjustInfo.LensZoom;
            _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;

            if (_projectorObj != null && !_isInitialize)
            {
                // The adjustment history is replaced with a new AdjustHistory instance before the
                // projector is sent.
                _projectorObj.AdjustInfo.EbHistory = new AdjustHistory();
                CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectorType,
                    _projectorObj.ObjId, _projectorObj);
            }
            _isPropertyUpdatingPj = false;
        }

        /// <summary>
        /// Variant used by ModelReset when projectors have different original models. It takes the
        /// model and lens as arguments and does not change the combo selections. The rotation comes
        /// from GetLensRotationType, or Unknown when the loader is null. The screen format is
        /// matched in a local list, and the lens index is looked up by key in the model's lens
        /// list.
        /// </summary>
        private void ProjectorSelectionChanged(ProjectorObject _projectorObj, string ModelNameOri, string LensNameOri)
        {
            try
            {
                DebugInfo.GetLocation();
                // Add NULL checks to satisfy ReSharper null check requirements
                if (_modelDataLoader == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_modelDataLoader is null"));
                if (_projectorObj == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObj is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            if (_isPropertyUpdatingPj)
            {
                return;
            }
            _isPropertyUpdatingPj = true;
            // The model is compared with ModelName directly, so a projector already on its
            // original model skips device setup; only its lens, screen-format and zoom data are
            // refreshed.
            if (ModelNameOri != _projectorObj.ProjectorInfo.ModelName)
            {
                ProjectorController newController = new ProjectorController();
                PjInfo4Rmia info = new PjInfo4Rmia()
                {
                    MajorId = _modelDataLoader.GetOriginalMajorIdByModel(ModelNameOri),
                    MinorId = _modelDataLoader.GetOriginalMinorIdByModel(ModelNameOri),
                    ExtId = _modelDataLoader.GetOriginalExtIdByModel(ModelNameOri),
                };
                ProgressBarWindow.ShowDialog(() =>
                {
                    newController.SetupPjVirtualDevice(".\\CommandXML", ModelNameOri, IntPtr.Zero, info);
                });
                bool? res = null;
                if( !CanSwitchModel(newController.iiaPjVirtualDevice, _projectorObj))
                {

                    res = MessageBoxWindow.ShowWarningDialog(null, "WM_SIM_ChangeModelWarn_Title",
                                                  "WM_OnSite_ChangeModelWarn_Content", "GL_OK", "GL_Cancel");
                    if (res == true)
                    {
                        ClearProjectorSettings(_projectorObj);
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _isInitialize = true;
                            ResetSelectProjector();
                            _isInitialize = false;
                        }));
                        newController.Release();
                        _isPropertyUpdatingPj = false;
                        return;
                    }
                }
                ProjectorController oldController = ProjectManager.GetInstance().GetController(_projectorObj.ObjId) as ProjectorController;
                if (oldController != null)
                {
                    oldController.iiaPjVirtualDevice.RmiaPjSetting = newController.iiaPjVirtualDevice.RmiaPjSetting;
                    oldController.iiaPjVirtualDevice.DeviceInfo = newController.iiaPjVirtualDevice.DeviceInfo;
                    oldController.iiaPjVirtualDevice.RmiaModelInfo = newController.iiaPjVirtualDevice.RmiaModelInfo;
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("oldCtrl is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
                _projectorObj.ProjectorInfo.ModelName = ModelNameOri;
                _projectorObj.ProjectorInfo.MajorId = _modelDataLoader.GetMajorIdByModel(_projectorObj.ProjectorInfo.ModelName);
                _projectorObj.ProjectorInfo.MinorId = _modelDataLoader.GetMinorIdByModel(_projectorObj.ProjectorInfo.ModelName);
                _projectorObj.ProjectorInfo.ExtId = _modelDataLoader.GetExtIdByModel(_projectorObj.ProjectorInfo.ModelName);

                _projectorObj.ProjectorInfo.ResolutionWidth = newController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Width;
                _projectorObj.ProjectorInfo.ResolutionHeight = newController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Height;
                _projectorObj.ProjectorInfo.DisplayDevice = newController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice;
                _projectorObj.ProjectorInfo.BlkLevelGeoLinked = newController.iiaPjVirtualDevice.RmiaModelInfo.BlkLevelGeoLinked;
                _projectorObj.ProjectorInfo.UniTableSizeHor = newController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeHor;
                _projectorObj.ProjectorInfo.UniTableSizeVer = newController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeVer;
                _projectorObj.ProjectorInfo.UniStepSizeHor = newController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeHor;
                _projectorObj.ProjectorInfo.UniStepSizeVer = newController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeVer;
                _projectorObj.ProjectorInfo.UniAdjustmentLevel = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentLevel;
                _projectorObj.ProjectorInfo.UniAdjustmentRangeMin = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                _projectorObj.ProjectorInfo.UniAdjustmentRangeMax = newController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                _projectorObj.ProjectorInfo.GeoCursorSelect = newController.iiaPjVirtualDevice.RmiaModelInfo.GeoCursorSelect;

                newController.Release();
            }

            // GetLensConfigParams receives the lens and model strings passed in, not the
            // selections. Its ref arguments let it refill _lensTypeObject and the projector.
            _projectorObj.ProjectorInfo.LensName = _modelDataLoader?.GetLensNameForModel(LensNameOri);
            _modelDataLoader?.GetLensConfigParams(ModelNameOri, LensNameOri, ref _lensTypeObject, ref _projectorObj);

            _lensTypeObject.LensName = _modelDataLoader?.GetLensNameForModel(LensNameOri);
            _lensTypeObject.LensTransmittance = _modelDataLoader?.GetLensTransmittanceByName(LensNameOri, ModelNameOri);
            _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;

            var lensRotate = _modelDataLoader?.GetLensRotationType(LensNameOri);
            _projectorObj.AdjustInfo.LensRotate = lensRotate ?? (int)IIALensRotationType.Unknown;

            // selectScreenFormatDummy starts as the default pair. If the model has no parameters
            // or no aspect ratios, IndexOf finds nothing and aspectIndex becomes -1.
            ObservableCollection<KeyValuePair<string, string>> screenFormatList = new ObservableCollection<KeyValuePair<string, string>>();
            KeyValuePair<string, string> selectScreenFormatDummy = new KeyValuePair<string, string>();
            ApplicationSettingTypes.LangTypes langIndex = ApplicationSettingTypes.LangTypes.en_US;
            if (_modelDataLoader != null && (int)langIndex < _modelDataLoader._loaderManager.languageModelParameters.Count)
            {
                foreach (var modelParameter in _modelDataLoader._loaderManager.languageModelParameters[(int)langIndex].modelParameters)
                {
                    if (modelParameter.ModelName == ModelNameOri)
                    {
                        ObservableCollection<KeyValuePair<string, string>> modelScreenFormatList = new ObservableCollection<KeyValuePair<string, string>>();
                        foreach (var aspect in modelParameter.TecnicalParameter.AspectRatio)
                        {
                            modelScreenFormatList.Add(new KeyValuePair<string, string>(aspect.AspectRatioName, aspect.AspectRatioName));
                        }
                        screenFormatList = modelScreenFormatList;

                        double screenf = _projectorObj.ProjectorInfo.ScreenFormat.X / (double)_projectorObj.ProjectorInfo.ScreenFormat.Y;

                        for (int i = 0; i < screenFormatList.Count; i++)
                        {

                            int x = 0;
                            int y = 0;
                            GetAspect(screenFormatList[i].Value, ref x, ref y);
                            if (i == 0)
                            {
                                _lensTypeObject.defaultAspect.x = x;
                                _lensTypeObject.defaultAspect.y = y;
                                _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;
                            }

                            // Same matching rule as the loaders: during initialization the first
                            // equal ratio wins; otherwise entry 0 is chosen at the last step.
                            if (_isInitialize)
                            {
                                double s = x / (double)y;
                                if (screenf == s)
                                {
                                    selectScreenFormatDummy = screenFormatList.ElementAt(i);
                                    break;
                                }
                            }
                            if (i == screenFormatList.Count - 1)
                            {
                                selectScreenFormatDummy = screenFormatList.ElementAt(0);
                            }
                        }
                    }
                }
            }

            var newLensList = new ObservableCollection<KeyValuePair<string, string>>();
            if (_modelDataLoader != null)
                newLensList = _modelDataLoader.GetLensList(ModelNameOri);

            // A lens key missing from the model's list gives -1, which makes ElementAt below
            // throw. The catch then leaves the zoom limits unchanged.
            int lensIndex = GetIndexByKey(newLensList, LensNameOri);

            _lensTypeObject.aspectIndex = screenFormatList.IndexOf(selectScreenFormatDummy);
            if (_modelDataLoader != null && (int)langIndex < _modelDataLoader._loaderManager.languageModelParameters.Count)
            {
                foreach (var modelParameter in _modelDataLoader._loaderManager.languageModelParameters[(int)langIndex].modelParameters)
                {
                    if (modelParameter.ModelName == ModelNameOri)
                    {
                        try
                        {
                            LensParameter lensParameter = modelParameter.LensParameters.ElementAt(lensIndex);

                            // Same throw-ratio rules as SetLensZoomMaxMin, but without its
                            // fixed-lens check, so fixed lenses also get their limits set here.
                            if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                            {
                                _projectorObj.AdjustInfo.LensZoomMax = 0;
                                _projectorObj.AdjustInfo.LensZoomMin = 0;
                            }
                            else if (lensParameter.AspectRatio[0].MaxThrowRatioValue != "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                            {
                                _projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                _projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            else if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" && lensParameter.AspectRatio[0].MinThrowRatioValue != "NONE")
                            {
                                _projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                _projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                _projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                _projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                            }

                            _lensTypeObject.ThrowRatioMin = _projectorObj.AdjustInfo.LensZoomMin;
                            _lensTypeObject.ThrowRatioMax = _projectorObj.AdjustInfo.LensZoomMax;

                            if (!_isInitialize)
                            {
                                _projectorObj.AdjustInfo.LensZoom = _projectorObj.AdjustInfo.LensZoomMin;
                                _lensTypeObject.Zoom = _projectorObj.AdjustInfo.LensZoom;
                                _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;
                            }
                        }
                        catch (Exception)
                        {
                            // ZoomMax is an invalid value( Example: "Z-" )
                        }
                    }
                }
            }

            // These assignments also run after the try, so the projector gets _lensTypeObject with
            // the current zoom even when limit parsing failed.
            _lensTypeObject.Zoom = _projectorObj.AdjustInfo.LensZoom;
            _projectorObj.ProjectorAndLensTypeObject = _lensTypeObject;

            if (_projectorObj != null && !_isInitialize)
            {
                _projectorObj.AdjustInfo.EbHistory = new AdjustHistory();
                CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectorType,
                    _projectorObj.ObjId, _projectorObj);
            }
            _isPropertyUpdatingPj = false;
        }

        /// <summary>
        /// Returns the position of the first entry whose Key equals key by ordinal string equality.
        /// Returns -1 when none matches or the collection is empty. A null key never matches, but
        /// an entry with a null Key throws NullReferenceException.
        /// </summary>
        public static int GetIndexByKey(ObservableCollection<KeyValuePair<string, string>> collection, string key)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Key.Equals(key))
                {
                    return i;
                }
            }
            return -1; // If the key is not found
        }

        /// <summary>
        /// The toolkit generates an InitModelDataCommand from this method for binding; running it
        /// performs ModelReset.
        /// </summary>
        [RelayCommand]
        public void InitModelData()
        {
            ModelReset();
        }
    }
}
