/*
 * Keeps the settings of a sphere or ellipsoid structure (angle ranges, radii, division count,
 * see-through mode) in step across the page, the master data and an external renderer, and records
 * undo history. A property change made outside an IsInit window runs the edit path in
 * OnPropertyChanged. That path clamps and optionally links the three radii, takes an undo snapshot
 * of the master data, sends the values out, writes them into the master data object, and then
 * takes the matching after-snapshot. Loading, incoming updates and undo/redo set IsInit first, so
 * their property writes never start that path.
 */
namespace LorviZa.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;

    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    using LorviZa.CommunicationMsg;
    using IIAController.Controller;
    using LorviZa.Model;
    using LorviZa.Models;
    using LorviZa.Utilities;
    using LorviZa.ViewModels.Common;
    using LorviZa.ViewModels.Messager;
    using GeneralObject = LorviZa.Model.GeneralObject;

    public partial class TransformExpandSpherePageViewModel : StructureBasePageViewModel
    {
        /// <summary>
        /// Message helper fetched once in the constructor and used by NotifyUnityToTorus to push
        /// the structure prefab for an object id.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Both delegates are invoked by BaseOnLoad and BaseOnDeactivated without a null check, so
        /// the owning view must assign them before the matching messages can arrive.
        /// </summary>
        public System.Action UIUndoAction;
        public System.Action UnUIUndoAction;

        #region Dependences Properties
        /// <summary>
        /// Each generated property raises PropertyChanged only when its value actually changes, so
        /// every edit outside IsInit goes through OnPropertyChanged and becomes one undo step.
        /// </summary>
        [ObservableProperty]
        private double _verticalStartPos;

        [ObservableProperty]
        private double _verticalEndPos = 180;

        [ObservableProperty]
        private double _horizontalStartPos;

        [ObservableProperty]
        private double _horizontalEndPos = 360;

        [ObservableProperty]
        private double _radius = 0.5;

        [ObservableProperty]
        private double _radiusX = 0.5;

        /// <summary>
        /// Per-axis upper limits, recomputed in UpdateShowData from the reported maximum size;
        /// OnPropertyChanged applies them after the fixed 0 to 250 clamp.
        /// </summary>
        [ObservableProperty]
        private double _radiusX_Max = 250;

        [ObservableProperty]
        private double _radiusY = 0.5;

        [ObservableProperty]
        private double _radiusY_Max = 250;

        [ObservableProperty]
        private double _radiusZ = 0.5;

        [ObservableProperty]
        private double _radiusZ_Max = 250;

        [ObservableProperty]
        private double _division = 32;

        [ObservableProperty]
        private ScreenSeeThroughMode _seeThroughMode;
        #endregion

        /// <summary>
        /// Radii as they were after the last processed edit; linked mode measures the size of a
        /// change against these, so every path that sets the radii also resets them.
        /// </summary>
        private double LastRadiusX = 0.5;
        private double LastRadiusY = 0.5;
        private double LastRadiusZ = 0.5;
        /// <summary>
        /// True only while StructureUpdateInfo applies values received from outside, so
        /// NotifyUnityToTorus does not send them straight back.
        /// </summary>
        private bool isUnitySend = false;

        public TransformExpandSpherePageViewModel()
            : base()
        {
            // IsInit is held around the IsActive switch so that its change notification is not
            // handled as a user edit; setting IsActive also runs OnActivated and registers the
            // message handlers.
            if (!IsActive)
            {
                this.IsInit = true;
                IsActive = true;
                this.IsInit = false;

            }
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        #region override base-function
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (!IsInit)
            {
                // Properties declared on BasePageViewModel, found by name through reflection, are
                // never treated as sphere edits, so they create no undo entry and send nothing.
                var baseProperty = typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName);
                if (baseProperty != null)
                {
                    return;
                }
                // IsInit stays true during the clamping below, so the property writes it makes do
                // not re-enter this logic; they still raise normal change notifications.
                IsInit = true;
                if (e.PropertyName == "RadiusX")
                {
                    if (RadiusX < 0)
                    {
                        RadiusX = 0;
                    }
                    else if (RadiusX > 250)
                    {
                        RadiusX = 250;
                    }
                    // Linked mode moves the other two radii by the same delta, each clamped to
                    // 0..250. Example: all radii 0.5, X set to 2.0 gives a delta of 1.5, so Y and
                    // Z become 2.0; with Y at 249 the same edit would clamp Y to 250.
                    if (IsSolidLinked)
                    {
                        double xMove = RadiusX - LastRadiusX;
                        //for radiusY
                        if (LastRadiusY + xMove < 0)
                        {
                            RadiusY = 0;
                        }
                        else if (LastRadiusY + xMove > 250)
                        {
                            RadiusY = 250;
                        }
                        else
                        {
                            RadiusY = RadiusY + xMove;
                        }
                        LastRadiusY = RadiusY;
                        //for radiusZ
                        if (LastRadiusZ + xMove < 0)
                        {
                            RadiusZ = 0;
                        }
                        else if (LastRadiusZ + xMove > 250)
                        {
                            RadiusZ = 250;
                        }
                        else
                        {
                            RadiusZ = RadiusZ + xMove;
                        }
                        LastRadiusZ = RadiusZ;
                    }
                    LastRadiusX = RadiusX;
                    // The axis letter is broadcast after the radii are settled, so listeners see
                    // the final values.
                    ScaleChange("X");
                }
                else if (e.PropertyName == "RadiusY")
                {
                    if (RadiusY < 0)
                    {
                        RadiusY = 0;
                    }
                    else if (RadiusY > 250)
                    {
                        RadiusY = 250;
                    }
                    if (IsSolidLinked)
                    {
                        double xMove = RadiusY - LastRadiusY;
                        //for radiusX
                        if (LastRadiusX + xMove < 0)
                        {
                            RadiusX = 0;
                        }
                        else if (LastRadiusX + xMove > 250)
                        {
                            RadiusX = 250;
                        }
                        else
                        {
                            RadiusX = RadiusX + xMove;
                        }
                        LastRadiusX = RadiusX;
                        //for radiusZ
                        if (LastRadiusZ + xMove < 0)
                        {
                            RadiusZ = 0;
                        }
                        else if (LastRadiusZ + xMove > 250)
                        {
                            RadiusZ = 250;
                        }
                        else
                        {
                            RadiusZ = RadiusZ + xMove;
                        }
                        LastRadiusZ = RadiusZ;
                    }
                    LastRadiusY = RadiusY;
                    ScaleChange("Y");
                }
                else if(e.PropertyName == "RadiusZ")
                {
                    if (RadiusZ < 0)
                    {
                        RadiusZ = 0;
                    }
                    else if (RadiusZ > 250)
                    {
                        RadiusZ = 250;
                    }
                    if (IsSolidLinked)
                    {
                        double xMove = RadiusZ - LastRadiusZ;
                        //for radiusX
                        if (LastRadiusX + xMove < 0)
                        {
                            RadiusX = 0;
                        }
                        else if (LastRadiusX + xMove > 250)
                        {
                            RadiusX = 250;
                        }
                        else
                        {
                            RadiusX = RadiusX + xMove;
                        }
                        LastRadiusX = RadiusX;
                        //for radiusY
                        if (LastRadiusY + xMove < 0)
                        {
                            RadiusY = 0;
                        }
                        else if (LastRadiusY + xMove > 250)
                        {
                            RadiusY = 250;
                        }
                        else
                        {
                            RadiusY = RadiusY + xMove;
                        }
                        LastRadiusY = RadiusY;
                    }
                    LastRadiusZ = RadiusZ;
                    ScaleChange("Z");
                }
                // The per-axis limit is applied after the fixed 0..250 clamp, so the tighter of
                // the two wins. Example: a reported maximum of 300 gives a limit of 150, and a
                // typed 200 ends at 150.
                if (RadiusX > RadiusX_Max)
                {
                    RadiusX = RadiusX_Max;
                }
                if (RadiusY > RadiusY_Max)
                {
                    RadiusY = RadiusY_Max;
                }
                if (RadiusZ > RadiusZ_Max)
                {
                    RadiusZ = RadiusZ_Max;
                }
                // The Last values are reset again because the limit clamp above may have lowered a
                // radius after the branch recorded it.
                LastRadiusX = RadiusX;
                LastRadiusY = RadiusY;
                LastRadiusZ = RadiusZ;
                IsInit = false;
                // Order matters: the old snapshot is read from the master data before
                // SaveChangeInfoExpand overwrites it, and AddTransformUndoHistory reads the same
                // data afterwards as the new state. Any property edit reaches this point, not only
                // radius edits, and it then saves the full current state.
                this.CreateTransformUndoHistory(TransformOperate.StructureProp);
                this.NotifyUnityToTorus(this.ObjectId);
                this.SaveChangeInfoExpand(this.ObjectId);
                this.AddTransformUndoHistory();
            }
        }

        private void ScaleChange(string scale)
        {
            // Sends the string through the default weak messenger on the FlatScaleSelectedUpdate
            // token; InitSphereSurfaceData sends "IsSolidLinked" instead of an axis letter.
            WeakReferenceMessenger.Default.Send(scale, MessageToken.FlatScaleSelectedUpdate);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The three registrations here are removed in OnDeactivated with the same message
            // types and tokens, so activation and deactivation must stay paired.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                this.CheckCanbeClose(m);
            });

            WeakReferenceMessenger.Default.Register<object, String>(this, MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                BaseOnDeactivated();
            });

            WeakReferenceMessenger.Default.Register<object, String>(this, MessageToken.SimUndoPageCommandActivation, (o, m) =>
            {
                BaseOnLoad();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.SimUndoPageCommandActivation);
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // A close request for another object is left unanswered so that the page that owns
            // that object can reply.
            if (message.ObjectId != this.ObjectId)
                return;

            message.Reply(true);
        }
        #endregion

        #region Public Member Functions

        public override void UpdateShowData(String message)
        {
            // IsInit covers the whole reload, so loading values neither records undo history nor
            // sends anything out.
            this.IsInit = true;
            base.UpdateShowData(message);
            var datas = IIAController.Controller.MasterDataManager.Default.GetObject(message) as StructureObject;
            if (datas != null && datas.StructurePrefab != null)
            {
                var data = datas.StructurePrefab as StructureSphere;
                if (data != null)
                {
                    // The Last values are set before the radii so that later linked edits measure
                    // their deltas from the loaded state.
                    LastRadiusX = data.RadiusX;
                    LastRadiusY = data.RadiusY;
                    LastRadiusZ = data.RadiusZ;

                    this.VerticalStartPos = data.VerticalStartPos;
                    this.VerticalEndPos = data.VerticalEndPos;
                    this.HorizontalStartPos = data.HorizontalStartPos;
                    this.HorizontalEndPos = data.HorizontalEndPos;
                    this.Division = data.Division;

                    this.Radius = data.Radius;
                    this.RadiusX = data.RadiusX;
                    this.RadiusY = data.RadiusY;
                    this.RadiusZ = data.RadiusZ;
                    this.SeeThroughMode = data.SeeThroughMode;
                    Dictionary<string, float> whdMax = Utilities.getMaxWHD(true);
                    // A Max of -1 means no limit was reported, so each axis falls back to 250;
                    // otherwise each radius limit is half that maximum. Example: a Max of 400
                    // gives 200 per axis.
                    if (whdMax["Max"] != -1)
                    {
                        RadiusX_Max = whdMax["Max"] / 2.0;
                        RadiusY_Max = whdMax["Max"] / 2.0;
                        RadiusZ_Max = whdMax["Max"] / 2.0;
                    }
                    else
                    {
                        RadiusX_Max = 250;
                        RadiusY_Max = 250;
                        RadiusZ_Max = 250;
                    }
                    //Update synchronous deployment state
                    this.IsSolidLinked = data.IsSolidLinked;
                }
            }
            this.IsInit = false;
        }

        private void NotifyUnityToTorus(String objID)
        {
            // Values that arrived through StructureUpdateInfo are not echoed back to where they
            // came from.
            if (isUnitySend)
            {
                return;
            }

            // A fresh sphere is built rather than the stored one being sent. The second
            // GetNumberFloat2 argument is 1 for angles, 0 for Division (then cast to int) and 6
            // for radii; IsSolidLinked is not included.
            StructureSphere structureSphere = new StructureSphere();
            structureSphere.VerticalStartPos = Utilities.GetNumberFloat2(this.VerticalStartPos, 1);
            structureSphere.VerticalEndPos = Utilities.GetNumberFloat2(this.VerticalEndPos, 1);
            structureSphere.HorizontalStartPos = Utilities.GetNumberFloat2(this.HorizontalStartPos, 1);
            structureSphere.HorizontalEndPos = Utilities.GetNumberFloat2(this.HorizontalEndPos, 1);
            structureSphere.Division = (int)Utilities.GetNumberFloat2(this.Division, 0);

            structureSphere.Radius = Utilities.GetNumberFloat2(this.Radius, 6);
            structureSphere.RadiusX = Utilities.GetNumberFloat2(this.RadiusX, 6);
            structureSphere.RadiusY = Utilities.GetNumberFloat2(this.RadiusY, 6);
            structureSphere.RadiusZ = Utilities.GetNumberFloat2(this.RadiusZ, 6);


            structureSphere.SeeThroughMode = this.SeeThroughMode;

            this.updateObjectMsg.UpdateStructurePrefabWpf(objID, structureSphere, v =>
            {
            });

        }
        private void SaveChangeInfoExpand(String objID)
        {
            // The master data object is changed in place, which CreateTransformUndoHistory and
            // AddTransformUndoHistory later read; nothing happens when the id has no
            // StructureObject.
            var datas = IIAController.Controller.MasterDataManager.Default.GetObject(objID) as StructureObject;
            if (datas == null)
            {
                return;
            }
            var structureSphere = datas.StructurePrefab as StructureSphere;
            if (structureSphere == null)
            {
                structureSphere = new StructureSphere();
            }

            structureSphere.VerticalStartPos = Utilities.GetNumberFloat2(this.VerticalStartPos, 1);
            structureSphere.VerticalEndPos = Utilities.GetNumberFloat2(this.VerticalEndPos, 1);
            structureSphere.HorizontalStartPos = Utilities.GetNumberFloat2(this.HorizontalStartPos, 1);
            structureSphere.HorizontalEndPos = Utilities.GetNumberFloat2(this.HorizontalEndPos, 1);
            // Division is truncated by the cast here, not passed through GetNumberFloat2 as in
            // NotifyUnityToTorus. Example: 32.7 is stored as 32.
            structureSphere.Division = (int)(this.Division);

            structureSphere.Radius = Utilities.GetNumberFloat2(this.Radius, 6);
            structureSphere.RadiusX = Utilities.GetNumberFloat2(this.RadiusX, 6);
            structureSphere.RadiusY = Utilities.GetNumberFloat2(this.RadiusY, 6);
            structureSphere.RadiusZ = Utilities.GetNumberFloat2(this.RadiusZ, 6);

            structureSphere.IsSolidLinked = this.IsSolidLinked;
            structureSphere.SeeThroughMode = this.SeeThroughMode;

        }

        /// <summary>
        /// Applies a sphere received from outside to the page and the master data without creating
        /// undo history or sending it back; an argument that is not a StructureSphere only toggles
        /// the two flags.
        /// </summary>
        public override void StructureUpdateInfo(object obj)
        {
            isUnitySend = true;
            this.IsInit = true;
            if (obj is StructureSphere)
            {
                StructureSphere structureSphere = (StructureSphere)obj;
                this.VerticalStartPos = structureSphere.VerticalStartPos;
                this.VerticalEndPos = structureSphere.VerticalEndPos;
                this.HorizontalStartPos = structureSphere.HorizontalStartPos;
                this.HorizontalEndPos = structureSphere.HorizontalEndPos;

                this.Radius = structureSphere.Radius;
                this.RadiusX = structureSphere.RadiusX;
                this.RadiusY = structureSphere.RadiusY;
                this.RadiusZ = structureSphere.RadiusZ;
                // The Last values are taken from the incoming radii so that the next linked edit
                // measures its delta from them.
                LastRadiusX = this.RadiusX;
                LastRadiusY = this.RadiusY;
                LastRadiusZ = this.RadiusZ;
                this.Division = structureSphere.Division;
                this.SeeThroughMode = structureSphere.SeeThroughMode;

                this.SaveChangeInfoExpand(this.ObjectId);
            }
            this.IsInit = false;
            isUnitySend = false;
        }
        [RelayCommand]
        public void Loaded(Object obj)
        {
            this.UpdateShowData(this.ObjectId);
        }

        [RelayCommand]
        public void UnLoaded(Object obj)
        {
        }

        //Division initialization
        [RelayCommand]
        public void InitDivisionData()
        {
            // The value 1000000 is written silently so that the following write of 32 is a real
            // change even when Division is already 32. That write runs the edit path, so the reset
            // is saved, sent out and undoable.
            this.IsInit = true;
            Division = 1000000;
            this.IsInit = false;
            Division = 32;
        }

        //Sphere shape initialization
        [RelayCommand]
        public void InitSphereSurfaceData()
        {
            // X and Y are set silently and Z is set to a value other than 0.5, so the final write
            // of 0.5 always raises a change. The Last values are all 0.5, so the linked delta is 0
            // and X and Y stay put; the single pass saves all three radii and records them as one
            // undo step.
            this.IsInit = true;
            RadiusX = 0.5;
            RadiusY = 0.5;
            RadiusZ = 0.00000005000000058430487;
            LastRadiusX = 0.5;
            LastRadiusY = 0.5;
            LastRadiusZ = 0.5;
            IsSolidLinked = true;
            this.IsInit = false;
            RadiusZ = 0.5;
            ScaleChange("IsSolidLinked");
        }

        //Initialization of horizontal start and end positions, vertical start and end positions
        [RelayCommand]
        public void InitSphereAnglesData()
        {
            // Only the last write of 360 runs the edit path, after 3600 is set silently; the
            // silently set angles are saved with it. The old snapshot still holds the previous
            // angles, so one undo restores all four.
            this.IsInit = true;
            VerticalStartPos = 0;
            VerticalEndPos = 180;
            HorizontalStartPos = 0;
            HorizontalEndPos = 3600;
            this.IsInit = false;
            HorizontalEndPos = 360;
        }
        #endregion

        #region Undo/Redo
        //Undo/Redo process
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Returns 0 for another object or a history type it does not handle, and 1 for any
            // TransformUndoHistory of this object, even one whose operation is not StructureProp.
            if (message.ObjId != this.ObjectId)
                return 0;
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory transUndoHistory = (TransformUndoHistory)message;
                if (transUndoHistory.Operate == TransformOperate.StructureProp)
                {
                    // IsInit keeps the restore from being recorded as a new edit. An Undo message
                    // applies the old snapshot and anything else applies the new one;
                    // IsSolidLinked is not part of either snapshot.
                    IsInit = true;
                    StructureSphere datas = null;
                    if (message.DataType == HistoryType.Undo)
                    {
                        datas = (StructureSphere)transUndoHistory.OldTransformDate;
                    }
                    else
                    {
                        datas = (StructureSphere)transUndoHistory.NewTransformDate;
                    }

                    this.VerticalStartPos = datas.VerticalStartPos;
                    this.VerticalEndPos = datas.VerticalEndPos;
                    this.HorizontalStartPos = datas.HorizontalStartPos;
                    this.HorizontalEndPos = datas.HorizontalEndPos;

                    this.Radius = datas.Radius;
                    this.RadiusX = datas.RadiusX;
                    this.RadiusY = datas.RadiusY;
                    this.RadiusZ = datas.RadiusZ;
                    LastRadiusX = this.RadiusX;
                    LastRadiusY = this.RadiusY;
                    LastRadiusZ = this.RadiusZ;
                    this.Division = datas.Division;
                    this.SeeThroughMode = datas.SeeThroughMode;

                    // The restored values are sent out and saved directly here, because the edit
                    // path is suppressed while IsInit is true.
                    this.NotifyUnityToTorus(transUndoHistory.ObjId);
                    this.SaveChangeInfoExpand(transUndoHistory.ObjId);

                    IsInit = false;
                }
                return 1;
            }
            else
            { return 0; }
        }

        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo recording is locked no history object is created, and
            // AddTransformUndoHistory is locked out the same way.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            this.undoHistory = new TransformUndoHistory();
            this.undoHistory.ObjId = this.ObjectId;
            this.undoHistory.OwnerUIParts = this;
            this.undoHistory.Operate = operate;
            var data = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as GeneralObject;
            if (data == null)
            {
                // Clearing undoHistory here makes the following AddTransformUndoHistory return
                // without adding anything.
                this.undoHistory = null;
                return;
            }
            if (operate == TransformOperate.StructureProp)
            {
                //Attribute change undo
                var structureData = ((StructureObject)data).StructurePrefab as StructureSphere;

                // Copies the stored sphere field by field, so later in-place writes by
                // SaveChangeInfoExpand cannot alter this old snapshot.
                StructureSphere structureSphere = new StructureSphere();
                structureSphere.VerticalStartPos = structureData.VerticalStartPos;
                structureSphere.VerticalEndPos = structureData.VerticalEndPos;
                structureSphere.HorizontalStartPos = structureData.HorizontalStartPos;
                structureSphere.HorizontalEndPos = structureData.HorizontalEndPos;
                structureSphere.Radius = structureData.Radius;
                structureSphere.RadiusX = structureData.RadiusX;
                structureSphere.RadiusY = structureData.RadiusY;
                structureSphere.RadiusZ = structureData.RadiusZ;
                structureSphere.Division = structureData.Division;
                structureSphere.SeeThroughMode = structureData.SeeThroughMode;

                this.undoHistory.OldTransformDate = structureSphere;
            }
        }

        //Processing of Undo/Redo history
        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }

            // A null history means CreateTransformUndoHistory found no object or was locked out,
            // so no half-filled entry is added.
            if (undoHistory == null)
            {
                return;
            }
            var data = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as GeneralObject;
            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                //Object attribute transformation
                var structureData = ((StructureObject)data).StructurePrefab as StructureSphere;

                // Built after SaveChangeInfoExpand, this copy holds the new state; the entry is
                // added to UndoUtils only for StructureProp operations.
                StructureSphere structureSphere = new StructureSphere();
                structureSphere.VerticalStartPos = structureData.VerticalStartPos;
                structureSphere.VerticalEndPos = structureData.VerticalEndPos;
                structureSphere.HorizontalStartPos = structureData.HorizontalStartPos;
                structureSphere.HorizontalEndPos = structureData.HorizontalEndPos;
                structureSphere.Radius = structureData.Radius;
                structureSphere.RadiusX = structureData.RadiusX;
                structureSphere.RadiusY = structureData.RadiusY;
                structureSphere.RadiusZ = structureData.RadiusZ;
                structureSphere.Division = structureData.Division;
                structureSphere.SeeThroughMode = structureData.SeeThroughMode;

                this.undoHistory.NewTransformDate = structureSphere;
                UndoUtils.Add(this.undoHistory);
            }
        }

        public void BaseOnDeactivated()
        {
            // Runs on the SimUndoCommandDeactivate message: page-level undo handling is
            // unregistered before the view delegate is invoked.
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        public void BaseOnLoad()
        {
            // Runs on the SimUndoPageCommandActivation message and mirrors BaseOnDeactivated,
            // registering undo handling before the view delegate is invoked.
            SimRegisterUndoAction();
            UIUndoAction();
        }
        #endregion
    }
}
