/*
 * Edits the shape settings of a torus structure object: inner and outer radii per axis, division
 * count, horizontal and vertical angle ranges, and see-through mode. Values are loaded from
 * MasterDataManager into observable properties. After that, each user change to a property not
 * declared on BasePageViewModel runs one pipeline in OnPropertyChanged: it snapshots the stored
 * torus for undo, sends an UpdateObjectMsg, writes the values back into the stored prefab and
 * pushes the undo entry. IsInit is the shared switch that mutes this pipeline whenever the code
 * assigns properties itself, as in loading, external updates, undo replay and resets. Messages and
 * undo callbacks are filtered by ObjectId.
 */
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using IIAController.Controller;
using System;
using LorviZa.ViewModels.Common;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Wpf.Ui.Controls;
using System.Linq;

namespace LorviZa.ViewModels.Pages.Object.Structure
{
    public partial class TransformExpandTorusPageViewModel : StructureBasePageViewModel
    {

        /// <summary>
        /// Delegate assigned from outside and invoked by BaseOnLoad after the simulation undo
        /// action is registered.
        /// </summary>
        public Action UIUndoAction;

        /// <summary>
        /// Delegate assigned from outside and invoked by BaseOnDeactivated after the simulation
        /// undo action is unregistered.
        /// </summary>
        public Action UnUIUndoAction;

        [ObservableProperty] private double _radius_Inner = 0.5;
        [ObservableProperty] private double _radius_InnerX = 0.5;
        /// <summary>
        /// Upper limit for the inner X radius; UpdateShowData replaces it with the value from
        /// getMaxWHD, or 250 when that returns -1.
        /// </summary>
        [ObservableProperty] private double _radius_InnerX_Max = 250f;
        [ObservableProperty] private double _radius_InnerY = 0.5;
        [ObservableProperty] private double _radius_InnerY_Max = 250f;
        [ObservableProperty] private double _radius_Outside = 1f;
        [ObservableProperty] private double _radius_OutsideX = 1f;
        [ObservableProperty] private double _radius_OutsideX_Max = 250f;
        [ObservableProperty] private double _radius_OutsideZ = 1f;
        [ObservableProperty] private double _radius_OutsideZ_Max = 250f;
        /// <summary>
        /// Default division count; InitDivisionData resets to this same 32.
        /// </summary>
        [ObservableProperty] private int _division = 32;

        /// <summary>
        /// Angle ranges default to a full 0 to 360 sweep in both directions.
        /// </summary>
        [ObservableProperty] private double _horStart = 0f;
        [ObservableProperty] private double _horEnd = 360f;
        [ObservableProperty] private double _verStart = 0f;
        [ObservableProperty] private double _verEnd = 360f;
        [ObservableProperty] private ScreenSeeThroughMode _seeThroughMode;
        /// <summary>
        /// While true, NotifyUnityToTorus returns without sending, so values pushed in through
        /// StructureUpdateInfo are not sent back out as a new update.
        /// </summary>
        private bool isUnitySend = false;

        public TransformExpandTorusPageViewModel()
        {
            // Activation is wrapped in IsInit so any property notifications raised while the page
            // activates skip the undo, notify and save pipeline.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Code-driven assignments (loading, undo replay, resets) set IsInit first, so they
            // never create undo entries or resend the shape.
            if (IsInit) return;

            // GetProperties also returns inherited public properties, so any name known to
            // BasePageViewModel or its ancestors is treated as shared page state and ignored here.
            var props = typeof(BasePageViewModel).GetProperties().ToList();
            var prop = props.Find(p => p.Name == e.PropertyName);
            if (prop != null) return;

            // The order matters: the undo snapshot must read the stored prefab before
            // SaveChangeInfoExpand overwrites it, and AddTransformUndoHistory must read it
            // afterwards to capture the new state. Reordering would record identical before and
            // after values.
            CreateTransformUndoHistory(TransformOperate.StructureProp);
            NotifyUnityToTorus(ObjectId);
            SaveChangeInfoExpand(ObjectId);
            AddTransformUndoHistory();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // 画面表示要求(閉じる確認)のメッセージ受信設定
            WeakReferenceMessenger.Default.Register<TransformExpandTorusPageViewModel, CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose,
                (o, m) =>
                {
                    // Only the page whose ObjectId matches replies, so other open pages leave the
                    // request unanswered.
                    CheckCanbeClose(m);
                });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate,
                (o, m) =>
                {
                    // Lets the undo system detach this page's undo action without deactivating the
                    // whole view model.
                    BaseOnDeactivated();
                });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoPageCommandActivation,
                (o, m) =>
                {
                    BaseOnLoad();
                });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // 画面表示要求(閉じる確認)のメッセージ受信解除
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (ObjectId != message.ObjectId)
            {
                // 別の画面の場合は無視
                return;
            }
            // This page has no pending state to confirm, so it always allows closing.
            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // The message is the object ID; the hard cast requires the stored object to be a
            // StructureObject.
            StructureObject obj = (StructureObject)MasterDataManager.Default.GetObject(message);

            // Only torus structures are loaded; for any other type the page keeps its current
            // values and IsInit is never touched.
            if( obj != null && obj.StructurePrefab != null && obj.StructureType == StructureTypes.Torus)
            {
                IsInit = true;
                base.UpdateShowData(message);
                var structureTorus = (StructureTorus)obj.StructurePrefab;
                if (structureTorus != null)
                {
                    this.Radius_Inner = structureTorus.InnerRadius;

                    this.Radius_InnerX = structureTorus.InnerRadiusX;

                    this.Radius_InnerY = structureTorus.InnerRadiusY;

                    // A Max of -1 from getMaxWHD selects the fixed limit of 250; any other value
                    // becomes the limit for both inner axes.
                    var innerDict = Utilities.Utilities.getMaxWHD(false);
                    if (innerDict["Max"] != -1)
                    {
                        Radius_InnerX_Max = innerDict["Max"];
                        Radius_InnerY_Max = innerDict["Max"];
                    }
                    else
                    {
                        Radius_InnerX_Max = 250;
                        Radius_InnerY_Max = 250;
                    }

                    this.Radius_Outside = structureTorus.OutsideRadius;

                    this.Radius_OutsideX = structureTorus.OutsideRadiusX;

                    this.Radius_OutsideZ = structureTorus.OutsideRadiusZ;

                    // Same lookup and fallback as for the inner radii, applied to the outer X and
                    // Z limits.
                    var outsideDict = Utilities.Utilities.getMaxWHD(false);
                    if (outsideDict["Max"] != -1)
                    {
                        Radius_OutsideX_Max = outsideDict["Max"];
                        Radius_OutsideZ_Max = outsideDict["Max"];
                    }
                    else
                    {
                        Radius_OutsideX_Max = 250;
                        Radius_OutsideZ_Max = 250;
                    }

                    this.Division = structureTorus.Division;
                    this.HorStart = structureTorus.HorizontalStartPos;
                    this.HorEnd = structureTorus.HorizontalEndPos;
                    this.VerStart = structureTorus.VerticalStartPos;
                    this.VerEnd = structureTorus.VerticalEndPos;
                    this.SeeThroughMode = structureTorus.SeeThroughMode;
                }
                // Reset only after every field is assigned, so the whole load counts as one
                // code-driven update.
                IsInit = false;
            }
        }

        private void NotifyUnityToTorus(string objID)
        {
            // Set only during StructureUpdateInfo.
            if (isUnitySend) return;
            // A fresh StructureTorus carries the values, so the stored prefab is not touched by
            // sending.
            UpdateObjectMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            StructureTorus torus = new StructureTorus();
            // Radii pass through GetNumberFloat2 with 6 and angles with 1; SaveChangeInfoExpand
            // uses the same pairs, so the sent shape and the stored shape match.
            torus.InnerRadius = Utilities.Utilities.GetNumberFloat2(this.Radius_Inner, 6);
            torus.InnerRadiusX = Utilities.Utilities.GetNumberFloat2(this.Radius_InnerX, 6);
            torus.InnerRadiusY = Utilities.Utilities.GetNumberFloat2(this.Radius_InnerY, 6);
            torus.OutsideRadius = Utilities.Utilities.GetNumberFloat2(this.Radius_Outside, 6);
            torus.OutsideRadiusX = Utilities.Utilities.GetNumberFloat2(this.Radius_OutsideX, 6);
            torus.OutsideRadiusZ = Utilities.Utilities.GetNumberFloat2(this.Radius_OutsideZ, 6);
            torus.Division = this.Division;
            torus.HorizontalStartPos = Utilities.Utilities.GetNumberFloat2(this.HorStart, 1);
            torus.HorizontalEndPos = Utilities.Utilities.GetNumberFloat2(this.HorEnd, 1);
            torus.VerticalStartPos = Utilities.Utilities.GetNumberFloat2(this.VerStart, 1);
            torus.VerticalEndPos = Utilities.Utilities.GetNumberFloat2(this.VerEnd, 1);
            torus.SeeThroughMode = this.SeeThroughMode;
            // The completion callback is empty; nothing waits for or checks the result.
            updateObjectMsg.UpdateStructurePrefabWpf(objID, torus, (vv) => { });
        }

        private void SaveChangeInfoExpand(string objID)
        {
            // An unknown object ID makes the save do nothing.
            var data = MasterDataManager.Default.GetObject(objID);
            if (data == null)
            {
                return;
            }
            else
            {
                // The stored prefab is edited in place, so the undo snapshots elsewhere must be
                // copies rather than references to it.
                StructureTorus structureObject = (StructureTorus)((StructureObject)data).StructurePrefab;
                if (structureObject == null) structureObject = new StructureTorus();
                structureObject.InnerRadius = Utilities.Utilities.GetNumberFloat2(this.Radius_Inner, 6);
                structureObject.InnerRadiusX = Utilities.Utilities.GetNumberFloat2(this.Radius_InnerX, 6);
                structureObject.InnerRadiusY = Utilities.Utilities.GetNumberFloat2(this.Radius_InnerY, 6);
                structureObject.OutsideRadius = Utilities.Utilities.GetNumberFloat2(this.Radius_Outside, 6);
                structureObject.OutsideRadiusX = Utilities.Utilities.GetNumberFloat2(this.Radius_OutsideX, 6);
                structureObject.OutsideRadiusZ = Utilities.Utilities.GetNumberFloat2(this.Radius_OutsideZ, 6);
                structureObject.Division = this.Division;
                structureObject.HorizontalStartPos = Utilities.Utilities.GetNumberFloat2(this.HorStart, 1);
                structureObject.HorizontalEndPos = Utilities.Utilities.GetNumberFloat2(this.HorEnd, 1);
                structureObject.VerticalStartPos = Utilities.Utilities.GetNumberFloat2(this.VerStart, 1);
                structureObject.VerticalEndPos = Utilities.Utilities.GetNumberFloat2(this.VerEnd, 1);
                structureObject.SeeThroughMode = this.SeeThroughMode;
            }
        }

        public override void StructureUpdateInfo(object obj)
        {
            // Both flags are raised: IsInit mutes the property pipeline, and isUnitySend stops
            // NotifyUnityToTorus from echoing the incoming shape.
            isUnitySend = true;
            IsInit = true;
            if (obj is StructureTorus)
            {
                StructureTorus structureTorus = (StructureTorus)obj;
                VerStart = structureTorus.VerticalStartPos;
                VerEnd = structureTorus.VerticalEndPos;
                HorStart = structureTorus.HorizontalStartPos;
                HorEnd = structureTorus.HorizontalEndPos;
                Radius_Outside = structureTorus.OutsideRadius;
                Radius_OutsideX = structureTorus.OutsideRadiusX;
                Radius_OutsideZ = structureTorus.OutsideRadiusZ;
                Radius_Inner = structureTorus.InnerRadius;
                Radius_InnerX = structureTorus.InnerRadiusX;
                Radius_InnerY = structureTorus.InnerRadiusY;
                Division = structureTorus.Division;
                SeeThroughMode = structureTorus.SeeThroughMode;
                // The incoming values are saved directly, without an undo entry, because the
                // pipeline is muted.
                SaveChangeInfoExpand(ObjectId);
            }

            IsInit = false;
            isUnitySend = false;
        }

        [RelayCommand]
        public void Loaded(object obj) {
            // The page reloads from stored data each time it loads, so edits made elsewhere while
            // it was hidden are shown.
            UpdateShowData(ObjectId);
        }

        [RelayCommand]
        public void UnLoaded(object obj) {

        }

        [RelayCommand]
        public void InitRadiusData()
        {
            // All but the last radius are set silently, and a single pipeline run then saves them
            // together and records one undo entry.
            base.IsInit = true;

            this.Radius_Inner = 0.5f;

            this.Radius_InnerX = 0.5f;

            this.Radius_InnerY = 0.5f;

            this.Radius_Outside = 1f;

            this.Radius_OutsideX = 1f;

            // Generated setters skip equal values, so OutsideZ is first moved to a value it cannot
            // already hold. For example, if it is already 1, it goes 1 to 0.000001 to 1, and the
            // final assignment still raises a change.
            this.Radius_OutsideZ = 0.000001f;

            base.IsInit = false;
            // This is the only unmuted assignment; its change runs the pipeline, and the undo
            // snapshot taken there still holds the pre-reset stored values.
            this.Radius_OutsideZ = 1f;
        }

        [RelayCommand]
        public void InitDivisionData()
        {
            base.IsInit = true;
            // Same trick as InitRadiusData: at 32 the value is moved to -1 so that setting 32
            // raises a change. Any other value changes on the final assignment anyway.
            if (Division == 32) 
            {
                Division = -1;
            }

            base.IsInit = false;
            Division = 32;
        }

        [RelayCommand]
        public void InitSphereAnglesData()
        {
            base.IsInit = true;

            this.HorStart = 0f;
            this.HorEnd = 360f;
            this.VerStart = 0f;
            // VerEnd is parked at 3600 so that the unmuted assignment of 360 below always counts
            // as a change and triggers one pipeline run.
            this.VerEnd = 360f * 10;

            base.IsInit = false;
            VerEnd = 360f;
        }

        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries for another object, or owned by a different page type, are left for other
            // recipients by returning 0.
            if (message.ObjId != ObjectId || message.OwnerUIParts.GetType() != this.GetType()) return 0;

            // Any TransformUndoHistory returns 1, even when its operation is not StructureProp and
            // nothing is applied.
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory transformUndoHistory = (TransformUndoHistory)message;
                if (transformUndoHistory.Operate == TransformOperate.StructureProp)
                {
                    // Properties are set silently so replaying history does not record a new
                    // entry, then the shape is sent and saved explicitly.
                    IsInit = true;
                    StructureTorus obj = null;
                    // A DataType of 0 selects the before-state (undo); any other value selects the
                    // after-state (redo).
                    if (message.DataType == 0)
                    {
                        obj = (StructureTorus)transformUndoHistory.OldTransformDate;
                    }
                    else
                    {
                        obj = (StructureTorus)transformUndoHistory.NewTransformDate;
                    }
                    VerStart = obj.VerticalStartPos;
                    VerEnd = obj.VerticalEndPos;
                    HorStart = obj.HorizontalStartPos;
                    HorEnd = obj.HorizontalEndPos;
                    Radius_Outside = obj.OutsideRadius;
                    Radius_OutsideX = obj.OutsideRadiusX;
                    Radius_OutsideZ = obj.OutsideRadiusZ;
                    Radius_Inner = obj.InnerRadius;
                    Radius_InnerX = obj.InnerRadiusX;
                    Radius_InnerY = obj.InnerRadiusY;
                    Division = obj.Division;
                    SeeThroughMode = obj.SeeThroughMode;

                    NotifyUnityToTorus(transformUndoHistory.ObjId);
                    SaveChangeInfoExpand(transformUndoHistory.ObjId);

                    IsInit = false;
                }
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // Undoロック時は無視
            if (UndoUtils.IsLocked()) return;

            undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = this.ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            var obj = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            if (obj == null)
            {
                // Clearing the entry makes the following AddTransformUndoHistory skip it.
                undoHistory = null;
                return;
            }
            if (operate == TransformOperate.StructureProp)
            { 
                StructureTorus currentTorus = (StructureTorus)((StructureObject)obj).StructurePrefab;
                // A field-by-field copy is needed because SaveChangeInfoExpand will modify the
                // stored prefab in place right after this snapshot.
                StructureTorus oldObj = new StructureTorus();
                oldObj.VerticalStartPos = currentTorus.VerticalStartPos;
                oldObj.VerticalEndPos = currentTorus.VerticalEndPos;
                oldObj.HorizontalStartPos = currentTorus.HorizontalStartPos;
                oldObj.HorizontalEndPos = currentTorus.HorizontalEndPos;
                oldObj.OutsideRadius = currentTorus.OutsideRadius;
                oldObj.OutsideRadiusX = currentTorus.OutsideRadiusX;
                oldObj.OutsideRadiusZ = currentTorus.OutsideRadiusZ;
                oldObj.InnerRadius = currentTorus.InnerRadius;
                oldObj.InnerRadiusX = currentTorus.InnerRadiusX;
                oldObj.InnerRadiusY = currentTorus.InnerRadiusY;
                oldObj.Division = currentTorus.Division;
                oldObj.SeeThroughMode = currentTorus.SeeThroughMode;
                undoHistory.OldTransformDate = oldObj;
            }
        }
        /// <summary>
        /// 操作後のInfoをHistoryに記録し、Historyを履歴に追加する
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            // Undoロック時は無視
            if (UndoUtils.IsLocked()) return;
            // No entry is added when creation was skipped or the object was missing.
            if (undoHistory == null) return;
            var obj = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                StructureTorus currentTorus = (StructureTorus)((StructureObject)obj).StructurePrefab;
                // This copy holds the after-state, read once SaveChangeInfoExpand has written the
                // new values.
                StructureTorus oldObj = new StructureTorus();
                oldObj.VerticalStartPos = currentTorus.VerticalStartPos;
                oldObj.VerticalEndPos = currentTorus.VerticalEndPos;
                oldObj.HorizontalStartPos = currentTorus.HorizontalStartPos;
                oldObj.HorizontalEndPos = currentTorus.HorizontalEndPos;
                oldObj.OutsideRadius = currentTorus.OutsideRadius;
                oldObj.OutsideRadiusX = currentTorus.OutsideRadiusX;
                oldObj.OutsideRadiusZ = currentTorus.OutsideRadiusZ;
                oldObj.InnerRadius = currentTorus.InnerRadius;
                oldObj.InnerRadiusX = currentTorus.InnerRadiusX;
                oldObj.InnerRadiusY = currentTorus.InnerRadiusY;
                oldObj.Division = currentTorus.Division;
                oldObj.SeeThroughMode = currentTorus.SeeThroughMode;
                undoHistory.NewTransformDate = oldObj;
                // Only StructureProp entries are pushed; other operations are built but never
                // added here.
                UndoUtils.Add(undoHistory);
            }
        }

        public void BaseOnDeactivated()
        {
            // Runs the base unregistration first, then the externally assigned UI hook.
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        public void BaseOnLoad()
        {
            // Mirrors BaseOnDeactivated: registers the simulation undo action, then calls the UI
            // hook.
            SimRegisterUndoAction();
            UIUndoAction();
        }
    }
}
