/*
 * Backs the settings page for a cube structure's faces, see-through mode and X/Y/Z sizes, keeping
 * the page, the stored object and Unity in step. When a value changes while IsInit is false,
 * OnPropertyChanged snapshots the stored prefab, sends the page values to Unity, writes them into
 * the stored prefab, then snapshots again and pushes one undo entry. IsInit is raised whenever
 * values are loaded from data, from Unity or from undo, so those loads do not create new undo
 * entries. Undo and redo replay a stored snapshot through the same send-and-save path.
 */
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using System.Reflection;

namespace LorviZa.ViewModels.Pages.Object.Structure.Cube
{
    public partial class TransformExpandCubePageViewModel : StructureBasePageViewModel
    {
        /// <summary>
        /// Message channel fetched once in the constructor and used by NotifyUnityToCube to push
        /// prefab updates to Unity.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Invoked directly by BaseOnLoad with no null check, so it must be assigned before a page
        /// activation message arrives.
        /// </summary>
        public Action UIUndoAction;


        /// <summary>
        /// Invoked directly by BaseOnDeactivated, so it must be assigned before a deactivate
        /// message arrives.
        /// </summary>
        public Action UnUIUndoAction;

        [ObservableProperty]
        private ScreenSeeThroughMode _seeThroughMode;

        /// <summary>
        /// True only while StructureUpdateInfo applies values received from Unity, so
        /// NotifyUnityToCube does not send them back.
        /// </summary>
        private bool isUnitySend;

        [ObservableProperty]
        private bool _isTopFace = true;

        [ObservableProperty]
        private bool _isBottomFace = true;

        [ObservableProperty]
        private double _size_X = 1.0f;

        /// <summary>
        /// Upper bound for Size_X; UpdateShowData replaces it with the first stage's X size, or 500
        /// when there is no stage.
        /// </summary>
        [ObservableProperty]
        private double _size_X_Max = 500.0f;

        [ObservableProperty]
        private double _size_Y = 1.0f;

        [ObservableProperty]
        private double _size_Y_Max = 500.0f;

        [ObservableProperty]
        private double _size_Z = 1.0f;

        [ObservableProperty]
        private double _size_Z_Max = 500.0f;
        /// <summary>
        /// Activating here runs OnActivated, which registers the close-request and undo-activation
        /// message handlers for this instance.
        /// </summary>
        public TransformExpandCubePageViewModel()
        {
            if (!IsActive)
            {
                // Raised around activation so that any property notification it causes is not
                // treated as a user edit.
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }

            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// Every user edit goes through here. Example: setting Size_X from 1 to 2 records the old
        /// cube, tells Unity, saves 2 into the stored prefab, then records the new cube as one undo
        /// step.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (!IsInit)
            {
                // Properties declared on BasePageViewModel, including inherited ones found by
                // GetProperties, are page state rather than cube settings, so their changes are
                // ignored.
                var list = typeof(BasePageViewModel).GetProperties().ToList();
                var info = list.Find(p => p.Name == e.PropertyName);
                if (info != null)
                {
                    return;
                }

                // The old snapshot must be taken before SaveChangeInfoExpand overwrites the stored
                // prefab, and the new snapshot only after it; swapping the order would make both
                // snapshots equal.
                CreateTransformUndoHistory(TransformOperate.StructureProp);
                NotifyUnityToCube(ObjectId);
                SaveChangeInfoExpand(ObjectId);
                AddTransformUndoHistory();
            }
        }
        protected override void OnActivated()
        {
            base.OnActivated();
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
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }
        /// <summary>
        /// Replies only for the page showing the requested object; a request for another object is
        /// left unanswered.
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            message.Reply(true);
        }
        /// <summary>
        /// IsInit stays true for the whole load so that assigning the stored values does not
        /// trigger Unity updates or undo entries.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            IsInit = true;
            base.UpdateShowData(message);

            var obj = (StructureObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (obj != null && obj.StructurePrefab != null)
            {
                var prefab = (StructureCube)obj.StructurePrefab;
                if (prefab != null)
                {
                    IsTopFace = prefab.IsTopFace;
                    IsBottomFace = prefab.IsBottomFace;
                    SeeThroughMode = prefab.SeeThroughMode;
                    Size_X = prefab.Size_X;
                    Size_Y = prefab.Size_Y;
                    Size_Z = prefab.Size_Z;

                    // Maximum sizes follow the first stage in the list. Example: a non-square
                    // stage of 20×10×30 gives maximums 20, 500 and 30.
                    if (IIAController.Controller.MasterDataManager.Default.StageList(true) != null && IIAController.Controller.MasterDataManager.Default.StageList(true).Count > 0)
                    {
                        Size_X_Max = IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.X;
                        Size_Y_Max = IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.Y;
                        Size_Z_Max = IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.Z;

                        if (IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Type == StageTypes.SquareStage)
                        {
                            // For a square stage this keeps the stage's Y size as the Y maximum;
                            // every other stage type gets 500.
                            Size_Y_Max = IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.Y;
                        }
                        else
                        {
                            Size_Y_Max = 500.0f;
                        }
                    }
                    else
                    {
                        Size_X_Max = 500.0f;
                        Size_Y_Max = 500.0f;
                        Size_Z_Max = 500.0f;
                    }
                }
            }
            IsInit = false;
        }

        /// <summary>
        /// Builds a fresh cube from the page values rather than sending the stored prefab, and
        /// returns without sending while isUnitySend is set.
        /// </summary>
        private void NotifyUnityToCube(string objID)
        {
            if(isUnitySend)
            {
                return;
            }

            StructureCube cube = new StructureCube();

            cube.IsTopFace = IsTopFace;
            cube.IsBottomFace = IsBottomFace;
            cube.SeeThroughMode = SeeThroughMode;

            cube.Size_X = Utilities.Utilities.GetNumberFloat2(Size_X, 6);
            cube.Size_Y = Utilities.Utilities.GetNumberFloat2(Size_Y, 6);
            cube.Size_Z = Utilities.Utilities.GetNumberFloat2(Size_Z, 6);

            updateObjectMsg.UpdateStructurePrefabWpf(objID, cube, (v) => { });
        }

        /// <summary>
        /// Returns without saving when the object is not found. Page values are copied onto the
        /// object's existing prefab instance.
        /// </summary>
        private void SaveChangeInfoExpand(string objID)
        {
            var obj = (StructureObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (obj == null)
            {
                return;
            }

            var cube = (StructureCube)obj.StructurePrefab;
            if (cube == null)
            {
                cube = new StructureCube();
            }
            cube.IsTopFace = IsTopFace;
            cube.IsBottomFace = IsBottomFace;
            cube.SeeThroughMode = SeeThroughMode;

            cube.Size_X = Utilities.Utilities.GetNumberFloat2(Size_X, 6);
            cube.Size_Y = Utilities.Utilities.GetNumberFloat2(Size_Y, 6);
            cube.Size_Z = Utilities.Utilities.GetNumberFloat2(Size_Z, 6);
        }


        /// <summary>
        /// Applies values reported by Unity. IsInit blocks the undo path and isUnitySend blocks an
        /// echo back to Unity, while the values are still saved to the stored prefab.
        /// </summary>
        public override void StructureUpdateInfo(object obj)
        {
            isUnitySend = true;
            if (obj is StructureCube)
            {
                IsInit = true;
                StructureCube cube = (StructureCube)obj;
                IsTopFace = cube.IsTopFace;
                IsBottomFace = cube.IsBottomFace;
                SeeThroughMode = cube.SeeThroughMode;

                Size_X = cube.Size_X;
                Size_Y = cube.Size_Y;
                Size_Z = cube.Size_Z;

                SaveChangeInfoExpand(ObjectId);
                IsInit = false;
            }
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

        /// <summary>
        /// X and Y are reset silently, then Z is set to a tiny value silently and finally to 1.0
        /// with IsInit off. The generated setter only notifies when the value changes, so this
        /// forces exactly one change event, and one undo entry, even when Z was already 1.0.
        /// </summary>
        [RelayCommand]
        public void InitSizeData()
        {
            IsInit = true;
            Size_X = 1.0;
            Size_Y = 1.0;
            Size_Z = 0.00000001f;
            IsInit = false;

            Size_Z = 1.0f;
        }


        /// <summary>
        /// Both faces are reset silently, and then a single change is raised under this command's
        /// name. That name is not a BasePageViewModel property, so the reset is recorded as one
        /// undo step.
        /// </summary>
        [RelayCommand]
        public void InitFaceData()
        {
            IsInit = true;

            IsBottomFace = true;
            IsTopFace = true;
            IsInit = false;
            OnPropertyChanged(nameof(InitFaceData));
        }

        /// <summary>
        /// Returns 0 when the entry belongs to another object or is not a transform entry, and
        /// returns 1 for any transform entry of this object, even when its operation is not
        /// StructureProp.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.ObjId != ObjectId)
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                var his = (TransformUndoHistory)message;
                if (his.Operate == TransformOperate.StructureProp)
                {
                    IsInit = true;
                    StructureCube prefab = null;
                    // Undo restores the snapshot taken before the edit; any other history type
                    // replays the snapshot taken after it.
                    if (his.DataType == HistoryType.Undo)
                    {
                        prefab = (StructureCube)his.OldTransformDate;
                    }
                    else
                    {
                        prefab = (StructureCube)his.NewTransformDate;
                    }

                    IsTopFace = prefab.IsTopFace;
                    IsBottomFace = prefab.IsBottomFace;
                    SeeThroughMode = prefab.SeeThroughMode;
                    Size_X = prefab.Size_X;
                    Size_Y = prefab.Size_Y;
                    Size_Z = prefab.Size_Z;

                    // Values are applied under IsInit so replaying does not add a new undo entry,
                    // and Unity and the stored prefab are updated explicitly instead.
                    NotifyUnityToCube(his.ObjId);
                    SaveChangeInfoExpand(his.ObjId);

                    IsInit = false;
                }
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// Does nothing while UndoUtils is locked, so edits made then produce no history.
        /// </summary>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }

            undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            
            var obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

            if(operate == TransformOperate.StructureProp)
            {
                // The stored prefab is copied field by field into a new cube, so later edits to
                // the stored prefab do not change this snapshot.
                var prefab = (StructureCube)((StructureObject)obj).StructurePrefab;

                StructureCube oldprefab = new StructureCube();
                oldprefab.IsBottomFace = prefab.IsBottomFace;
                oldprefab.IsTopFace = prefab.IsTopFace;
                oldprefab.SeeThroughMode = prefab.SeeThroughMode;
                oldprefab.Size_X = prefab.Size_X;
                oldprefab.Size_Y = prefab.Size_Y;
                oldprefab.Size_Z = prefab.Size_Z;

                undoHistory.OldTransformDate = oldprefab;
            }

        }

        /// <summary>
        /// Completes and pushes the entry begun by CreateTransformUndoHistory; it skips the push
        /// while UndoUtils is locked or when no entry was started.
        /// </summary>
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

            var obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                var prefab = (StructureCube)((StructureObject)obj).StructurePrefab;

                StructureCube newprefab = new StructureCube();
                newprefab.IsBottomFace = prefab.IsBottomFace;
                newprefab.IsTopFace = prefab.IsTopFace;
                newprefab.SeeThroughMode = prefab.SeeThroughMode;
                newprefab.Size_X = prefab.Size_X;
                newprefab.Size_Y = prefab.Size_Y;
                newprefab.Size_Z = prefab.Size_Z;
                undoHistory.NewTransformDate = newprefab;

                UndoUtils.Add(undoHistory);
            }
        }

        /// <summary>
        /// Runs on the undo-deactivate message: it removes this page's undo handling and then calls
        /// the page's hook.
        /// </summary>
        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        /// <summary>
        /// Runs on the undo-activation message, mirroring BaseOnDeactivated in reverse order.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction();

        }
    }
}
