/*
 * Edits the shape of a plane structure (vertex count, X/Y size, see-through mode) and keeps three
 * copies in step: the bound properties, the plane stored in MasterDataManager, and the renderer
 * that UpdateObjectMsg updates. A user edit reaches OnPropertyChanged, which clamps the sizes and
 * then runs, in order, CreateTransformUndoHistory, NotifyUnityToPlan, SaveChangeInfoExpand and
 * AddTransformUndoHistory. The inherited IsInit flag is the shared switch that makes property
 * changes skip this pipeline while values are loaded, pushed in from outside, or replayed by
 * undo/redo. Messenger registrations live from OnActivated to OnDeactivated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.ComponentModel;
using System.Linq;

namespace LorviZa.ViewModels.Pages.Object.Structure.Plane
{
    public partial class TransformExpandPlanePageViewModel : StructureBasePageViewModel
    {
        /// <summary>
        /// Fetched once in the constructor and reused for every renderer update this page sends.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Invoked by BaseOnLoad after undo registration; it must be assigned before the activation
        /// message arrives, since Invoke on null throws.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;
        public TransformExpandPlanePageViewModel() : base()
        {
            // IsInit is raised around activation so any property notification from setting
            // IsActive is not treated as a user edit by OnPropertyChanged.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }

            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        [ObservableProperty]
        private double _vertex = 4;

        [ObservableProperty]
        private double _size_X = 1;

        [ObservableProperty]
        private double _size_Y = 1;

        /// <summary>
        /// Upper bound for Size_X; OnPropertyChanged clamps to it, and UpdateShowData replaces the
        /// default of 250 with half the reported maximum width.
        /// </summary>
        [ObservableProperty]
        private double _radiusX_Max = 250;

        [ObservableProperty]
        private double _radiusY_Max = 250;

        [ObservableProperty]
        private ScreenSeeThroughMode _seeThroughMode;

        /// <summary>
        /// Set only while StructureUpdateInfo applies incoming values, so NotifyUnityToPlan returns
        /// early if it is reached during that time.
        /// </summary>
        bool isUnitySend = false;

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (!IsInit)
            {
                // Changes to any public property declared on BasePageViewModel (inherited ones
                // included) are page state, not plane edits, so they skip the pipeline.
                if ((typeof(BasePageViewModel).GetProperties()).ToList().Find(p => (p.Name == e.PropertyName)) != null)
                {
                    return;
                }
                // IsInit is held while clamping so the nested notifications from the assignments
                // below do not re-enter the pipeline.
                IsInit = true;

                // Example: with RadiusX_Max 250, an entered Size_X of 300 becomes 250 before it is
                // saved or sent.
                if (Size_X > RadiusX_Max)
                {
                    Size_X = RadiusX_Max;
                }
                if (Size_Y > RadiusY_Max)
                {
                    Size_Y = RadiusY_Max;
                }
                IsInit = false;
                // Order matters: the old state is copied from master data before
                // SaveChangeInfoExpand overwrites it, and the new state is copied after.
                CreateTransformUndoHistory(TransformOperate.StructureProp);
                NotifyUnityToPlan(ObjectId);
                SaveChangeInfoExpand(ObjectId);
                AddTransformUndoHistory();
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The reply in CheckCanbeClose always allows closing this page.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                BaseOnDeactivated();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoPageCommandActivation, (o, m) =>
            {
                BaseOnLoad();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);

            // UregisterUndoEvent
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }

        /// <summary>
        /// 確認可能退出頁面
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Several pages may listen on the same token, so only the page for the requested
            // object answers.
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // Loading values from master data must not create undo entries or echo them back to
            // the renderer.
            IsInit = true;
            base.UpdateShowData(message);

            var objDate = MasterDataManager.Default.GetObject(message) as StructureObject;
            if (objDate != null && objDate.StructurePrefab != null)
            {
                var structurePls = objDate.StructurePrefab as StructurePlane;
                if (structurePls != null)
                {
                    Vertex = structurePls.Vertex;
                    Size_X = structurePls.Size_X;
                    Size_Y = structurePls.Size_Y;
                    SeeThroughMode = structurePls.SeeThroughMode;
                    var dictionary = Utilities.Utilities.getMaxWHD(true);
                    // A "Max" of -1 means no limit is available, so the fixed 250 radii are used;
                    // otherwise, for example, MaxX 600 gives RadiusX_Max 300.
                    if (dictionary["Max"] != -1)
                    {
                        RadiusX_Max = dictionary["MaxX"] / 2f;
                        RadiusY_Max = dictionary["MaxY"] / 2f;
                    }
                    else
                    {
                        RadiusX_Max = 250;
                        RadiusY_Max = 250;
                    }
                }
            }
            IsInit = false;
        }

        private void NotifyUnityToPlan(string objID)
        {
            if (isUnitySend == true)
            {
                return;
            }

            StructurePlane structurePlane = new StructurePlane();
            // A fresh plane is built from the bound values: the vertex count goes through
            // GetNumberFloat2 with 0 and is cast to int, and the sizes use 6.
            structurePlane.Vertex = (int)Utilities.Utilities.GetNumberFloat2(Vertex, 0);
            structurePlane.Size_X = Utilities.Utilities.GetNumberFloat2(Size_X, 6);
            structurePlane.Size_Y = Utilities.Utilities.GetNumberFloat2(Size_Y, 6);
            structurePlane.SeeThroughMode = SeeThroughMode;
            // The completion callback is empty, so nothing waits on the renderer's answer.
            updateObjectMsg.UpdateStructurePrefabWpf(objID, structurePlane, v => { });
        }
        private void SaveChangeInfoExpand(string objID)
        {
            // Writes into the plane object held by master data, which is the object
            // CreateTransformUndoHistory and AddTransformUndoHistory read from.
            var objDate = MasterDataManager.Default.GetObject(objID) as StructureObject;
            if (objDate == null)
            {
                return;
            }
            var structurePls = objDate.StructurePrefab as StructurePlane;
            if (structurePls == null)
            {
                structurePls = new StructurePlane();
            }
            structurePls.Vertex = (int)(Vertex);
            structurePls.Size_X = Utilities.Utilities.GetNumberFloat2(Size_X, 6);
            structurePls.Size_Y = Utilities.Utilities.GetNumberFloat2(Size_Y, 6);
            structurePls.SeeThroughMode = SeeThroughMode;
        }
        public override void StructureUpdateInfo(object obj)
        {
            // Values coming in from outside are stored in master data without creating undo
            // history, because IsInit blocks the pipeline.
            isUnitySend = true;
            IsInit = true;
            if (obj is StructurePlane)
            {
                StructurePlane pipe = (StructurePlane)obj;
                Vertex = pipe.Vertex;
                Size_X = pipe.Size_X;
                Size_Y = pipe.Size_Y;
                SeeThroughMode = pipe.SeeThroughMode;
                SaveChangeInfoExpand(ObjectId);
            }
            IsInit = false;
            isUnitySend = false;
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            UpdateShowData(ObjectId);
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }
        [RelayCommand]
        public void InitSizeData()
        {

            // Size_Y is first set to -1 under IsInit so the final assignment of 1 is always a real
            // change. The generated setter skips equal values, so without this, a Size_Y already
            // at 1 would raise nothing and the reset would never be sent or saved.
            IsInit = true;
            Size_X = 1;
            Size_Y = -1;
            IsInit = false;
            Size_Y = 1;
        }

        [RelayCommand]
        public void InitVertexData()
        {
            IsInit = true;
            // Same trick as InitSizeData: when Vertex is already 8, the detour through -1 makes
            // the assignment to 8 still fire the edit pipeline exactly once.
            if (Vertex == 8)
            {
                Vertex = -1;
            }
            IsInit = false;
            Vertex = 8;
        }
        /// <summary>
        /// Returns 1 when this page consumed the entry (its object and a transform history) and 0
        /// to let other handlers try.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.ObjId != ObjectId)
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                var history = message as TransformUndoHistory;
                if (history.Operate == TransformOperate.StructureProp)
                {
                    IsInit = true;
                    StructurePlane structure = null;
                    // Undo restores the snapshot taken before the edit, and redo restores the one
                    // taken after.
                    if (message.DataType == HistoryType.Undo)
                    {
                        structure = history.OldTransformDate as StructurePlane;
                    }
                    else
                    {
                        structure = history.NewTransformDate as StructurePlane;
                    }

                    // These assignments run under IsInit so the replay does not record a new
                    // history entry, while the renderer and master data are still updated
                    // explicitly below.
                    Vertex = structure.Vertex;
                    Size_X = structure.Size_X;
                    Size_Y = structure.Size_Y;
                    SeeThroughMode = structure.SeeThroughMode;

                    NotifyUnityToPlan(history.ObjId);

                    SaveChangeInfoExpand(history.ObjId);

                    IsInit = false;
                }

                // Any transform history for this object is reported as handled, even when its
                // operation is not StructureProp.
                return 1;
            }

            return 0;
        }

        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo is locked no entry is started, and the undoHistory field keeps whatever
            // value it held before.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = this.ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            // If the object is gone, undoHistory is cleared so the matching
            // AddTransformUndoHistory call records nothing.
            var obj = MasterDataManager.Default.GetObject(ObjectId) as GeneralObject;

            if (obj == null)
            {
                undoHistory = null;
                return;
            }
            if (operate == TransformOperate.StructureProp)
            {
                // A field-by-field copy is stored so later writes to the live plane do not change
                // the snapshot.
                var structure = (obj as StructureObject).StructurePrefab as StructurePlane;
                StructurePlane structureCopy = new StructurePlane();
                structureCopy.Vertex = structure.Vertex;
                structureCopy.Size_X = structure.Size_X;
                structureCopy.Size_Y = structure.Size_Y;
                structureCopy.SeeThroughMode = structure.SeeThroughMode;
                undoHistory.OldTransformDate = structureCopy;
            }
        }

        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }

            if (undoHistory == null)
            {
                return;
            }

            var obj = MasterDataManager.Default.GetObject(ObjectId) as GeneralObject;

            // The entry is pushed to UndoUtils only here, after the new-state snapshot is
            // attached.
            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                var structure = (obj as StructureObject).StructurePrefab as StructurePlane;
                StructurePlane structureCopy = new StructurePlane();
                structureCopy.Vertex = structure.Vertex;
                structureCopy.Size_X = structure.Size_X;
                structureCopy.Size_Y = structure.Size_Y;
                structureCopy.SeeThroughMode = structure.SeeThroughMode;
                undoHistory.NewTransformDate = structureCopy;
                UndoUtils.Add(undoHistory);
            }
        }

        /// <summary>
        /// Runs on the SimUndoCommandDeactivate message and removes the page's undo handling before
        /// notifying the UI through UnUIUndoAction.
        /// </summary>
        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction.Invoke();
        }
        /// <summary>
        /// Runs on the SimUndoPageCommandActivation message and is the counterpart of
        /// BaseOnDeactivated, so UIUndoAction must be set as well.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction.Invoke();
        }
    }
}
