/*
 * Drives a page that edits a human-structure object's feature (type, shape), arrangement (rows,
 * columns) and size. A user edit to any of its observable properties runs through
 * OnPropertyChanged, which snapshots the stored prefab for undo, sends the new values through
 * UpdateObjectMsg, writes them into the stored prefab and then records the undo entry, in that
 * order. The shared IsInit flag silences that path while values are loaded from master data,
 * applied from an outside update, or restored by undo/redo. isUnitySend additionally blocks the
 * outgoing send. Messenger handlers registered on activation are removed on deactivation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LorviZa.ViewModels.Common;
using IIAController.Controller;
using LorviZa.Models;
using LorviZa.CommunicationMsg;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using System.Reflection;
using System.Linq;

using GarvoLio.Enumeration;

namespace LorviZa.ViewModels.Pages.Object.Structure.Human
{
    public partial class TransformExpandHumanPageViewModel : StructureBasePageViewModel
    {

        /// <summary>
        /// Fetched once in the constructor and reused by every NotifyUnityToHuman call.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg = null;
        /// <summary>
        /// BaseOnLoad invokes this and BaseOnDeactivated invokes UnUIUndoAction directly, so both
        /// must be assigned before those messages arrive.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;
        [ObservableProperty]
        private int _humantype = 0;
        [ObservableProperty]
        private int _shapetype = 0;
        [ObservableProperty]
        private int _row = 1;
        [ObservableProperty]
        private int _cloumn = 1;
        [ObservableProperty]
        private double _size_X = 1;
        /// <summary>
        /// Upper bounds default to 500 and are replaced from the first stage in UpdateShowData.
        /// </summary>
        [ObservableProperty]
        private double _size_X_Max = 500;
        [ObservableProperty]
        private double _size_Y = 1;
        [ObservableProperty]
        private double _size_Y_Max = 500;
        [ObservableProperty]
        private double _size_Z = 1;
        [ObservableProperty]
        private double _size_Z_Max = 500;

        /// <summary>
        /// True only inside StructureUpdateInfo, so values received from outside are not sent back
        /// out.
        /// </summary>
        private bool isUnitySend = false;

        public TransformExpandHumanPageViewModel()
        {
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

        }
        /// <summary>
        /// Runs for every property change, including those raised by the generated setters of the
        /// fields above.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsInit marks a programmatic load, and such loads must not create undo entries or
            // resend data.
            if (IsInit == true) { return; }
            // GetProperties returns public properties only, so a change to any public property
            // declared on or inherited by BasePageViewModel is matched by name and ignored. Only
            // this page's own values reach the update sequence.
            List<PropertyInfo> superPorpertyInfo = typeof(BasePageViewModel).GetProperties().ToList<PropertyInfo>();
            PropertyInfo propertyInfo = superPorpertyInfo.Find(p => p.Name == e.PropertyName);
            if (propertyInfo != null) { return; }
            // CreateTransformUndoHistory must read the prefab before SaveChangeInfoExpand
            // overwrites it in place. AddTransformUndoHistory reads it afterwards, giving the
            // old/new pair.
            CreateTransformUndoHistory(TransformOperate.StructureProp);
            NotifyUnityToHuman(ObjectId);
            SaveChangeInfoExpand(ObjectId);
            AddTransformUndoHistory();

        }
        protected override void OnActivated()
        {


            base.OnActivated();
            // Each registration is keyed by a token, and OnDeactivated unregisters the same three
            // pairs.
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

        public override void UpdateShowData(string message)
        {
            // IsInit stays true for the whole load, so the assignments below do not trigger
            // OnPropertyChanged's update path.
            IsInit = true;
            base.UpdateShowData(message);

            var structureObject = (StructureObject)MasterDataManager.Default.GetObject(message);
            if (structureObject != null && structureObject.StructurePrefab != null)
            {

                // The cast assumes the stored prefab is a StructureHuman.
                GarvoLio.Data.StructureHuman h = (GarvoLio.Data.StructureHuman)structureObject.StructurePrefab;
                if (h != null)
                {

                    Humantype = (int)h.Type;
                    Shapetype = (int)h.Shape;

                    Row = h.Rows;
                    Cloumn = h.Columns;

                    Size_X = h.Size_X;
                    Size_Y = h.Size_Y;
                    Size_Z = h.Size_Z;

                    // Maxima come from the first stage in StageList(true). Y keeps the stage
                    // height only for ArrangementType; otherwise it is reset to 500. Example: a
                    // non-arrangement stage sized 800, 300, 600 gives maxima 800, 500, 600. A null
                    // or empty list gives 500 for all three.
                    if (MasterDataManager.Default.StageList(true) != null && MasterDataManager.Default.StageList(true).Count > 0)
                    {
                        Size_X_Max = MasterDataManager.Default.StageList(true)[0].Property.Size.X;
                        Size_Y_Max = MasterDataManager.Default.StageList(true)[0].Property.Size.Y;
                        Size_Z_Max = MasterDataManager.Default.StageList(true)[0].Property.Size.Z;
                        if (MasterDataManager.Default.StageList(true)[0].Property.Type == StageTypes.ArrangementType)
                        {
                            Size_Y_Max = MasterDataManager.Default.StageList(true)[0].Property.Size.Y;
                        }
                        else
                        {
                            Size_Y_Max = 500;
                        }
                    }
                    else
                    {
                        Size_X_Max = 500;
                        Size_Y_Max = 500;
                        Size_Z_Max = 500;
                    }

                };
            }
            IsInit = false;
        }
        #region Window Close
        /// <summary>
        /// Ignores requests for other objects and always answers true for this one, so closing is
        /// never refused.
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != ObjectId)
            {
                return;
            }

            message.Reply(true);
            

        }
        #endregion

        private void NotifyUnityToHuman(string objID)
        {
            if (this.isUnitySend == true)
            {
                return;
            }

            // Builds a fresh StructureHuman rather than touching the stored one. Sizes pass
            // through GetNumberFloat2 with 6, and the result callback does nothing.
            GarvoLio.Data.StructureHuman sh = new GarvoLio.Data.StructureHuman();
            sh.Size_X = Utilities.Utilities.GetNumberFloat2(Size_X, 6);
            sh.Size_Y = Utilities.Utilities.GetNumberFloat2(Size_Y, 6);
            sh.Size_Z = Utilities.Utilities.GetNumberFloat2(Size_Z, 6);
            sh.Type = (GarvoLio.Enumeration.HumanType)Humantype;
            sh.Shape = (GarvoLio.Enumeration.ShapeType)Shapetype;
            sh.Rows = Row;
            sh.Columns = Cloumn;


            updateObjectMsg.UpdateStructurePrefabWpf(objID, sh, (result) =>
            {

            });
        }


        /// <summary>
        /// Writes the current values into the stored prefab in place. That shared instance is what
        /// the undo snapshots copy from.
        /// </summary>
        private void SaveChangeInfoExpand(string objID)
        {
            StructureObject stObject = (StructureObject)MasterDataManager.Default.GetObject(objID);
            if (stObject == null)
            {
                return;
            }
            GarvoLio.Data.StructureHuman hObject = (GarvoLio.Data.StructureHuman)stObject.StructurePrefab;

            if (hObject == null)
            {
                hObject = new GarvoLio.Data.StructureHuman();

            }

            hObject.Type = (GarvoLio.Enumeration.HumanType)Humantype;
            hObject.Shape = (GarvoLio.Enumeration.ShapeType)Shapetype;
            hObject.Rows = Row;
            hObject.Columns = Cloumn;

            hObject.Size_X = Utilities.Utilities.GetNumberFloat2(Size_X, 6);
            hObject.Size_Y = Utilities.Utilities.GetNumberFloat2(Size_Y, 6);
            hObject.Size_Z = Utilities.Utilities.GetNumberFloat2(Size_Z, 6);

        }

        public override void StructureUpdateInfo(object obj)
        {
            // Both flags are raised so the assignments below neither resend the values nor record
            // undo. The values are then saved directly. An object that is not a StructureHuman
            // leaves everything unchanged.
            isUnitySend = true;
            IsInit = true;


            if (obj is GarvoLio.Data.StructureHuman)
            {

                GarvoLio.Data.StructureHuman h = (GarvoLio.Data.StructureHuman)obj;

                Humantype = (int)h.Type;
                Shapetype = (int)h.Shape;

                Row = h.Rows;
                Cloumn = h.Columns;

                Size_X = h.Size_X;
                Size_Y = h.Size_Y;
                Size_Z = h.Size_Z;

                SaveChangeInfoExpand(ObjectId);


            }

            IsInit = false;
            isUnitySend = false;
        }

        [RelayCommand]
        public void Loaded(object obj)
        { 
            // Setting IsActive to true calls OnActivated, which registers the messenger handlers.
            // IsInit keeps that property change out of the update path.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }
            UpdateShowData(ObjectId);
        }
        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }
        #region 重置 
        [RelayCommand]
        public void InitSizeData()
        {
            // X and Y are reset silently, and Z is parked at a tiny value. Setting Z to 1 with
            // IsInit off then raises exactly one change, so one update and one undo entry cover
            // the whole reset. This works even when Z was already 1, because the generated setter
            // fires only when the value differs.
            IsInit = true;
            Size_X = 1;
            Size_Y = 1;
            Size_Z = 0.00000001f;
            IsInit = false;

            Size_Z = 1;


        }
        [RelayCommand]
        public void InitFeatureData()
        {
            // Same pattern: Humantype becomes Human silently, Shapetype briefly becomes Cylinder,
            // and the final Cuboid assignment fires a single update and undo entry.
            IsInit = true;
            Humantype = (int)HumanType.Human;
            Shapetype = (int)ShapeType.Cylinder;


            IsInit = false;
            Shapetype = (int)ShapeType.Cuboid;

        }
        [RelayCommand]
        public void InitArrangementData()
        {
            // Row becomes 1 and Cloumn briefly 2 silently, so resetting Cloumn to 1 always raises
            // one change.
            IsInit = true;
            Row = 1;
            Cloumn = 2;

            IsInit = false;
            Cloumn = 1;


 
        }
        #endregion
        #region Ctrl + Z Undo
        /// <summary>
        /// Returns 1 when a TransformUndoHistory for this object was claimed, even if its Operate
        /// is not StructureProp, and 0 otherwise.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // 如果不是本对象则无视
            if (message.ObjId != ObjectId)
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                var transMessage = (TransformUndoHistory)message;
                if (transMessage.Operate == TransformOperate.StructureProp)
                {
                    this.IsInit = true;

                    GarvoLio.Data.StructureHuman h = null;
                    // Undo restores the snapshot taken before the edit, and redo restores the one
                    // taken after it.
                    if (message.DataType == HistoryType.Undo)
                    {
                        h = (GarvoLio.Data.StructureHuman)transMessage.OldTransformDate;
                    }
                    else
                    {
                        h = (GarvoLio.Data.StructureHuman)transMessage.NewTransformDate;
                    }


                    Humantype = (int)h.Type;
                    Shapetype = (int)h.Shape;

                    Row =h.Rows;
                    Cloumn = h.Columns;

                    Size_X = h.Size_X;
                    Size_Y = h.Size_Y;
                    Size_Z = h.Size_Z;


                    // IsInit suppressed the usual path, so the restored values are sent and saved
                    // explicitly here without adding new history.
                    NotifyUnityToHuman(transMessage.ObjId);
                    SaveChangeInfoExpand(transMessage.ObjId);
                    this.IsInit = false;
                }
                return 1;
            }
            return 0;
        }
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo is locked, no history is started and undoHistory keeps its previous
            // value.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            this.undoHistory = new TransformUndoHistory();
            this.undoHistory.ObjId = this.ObjectId;
            this.undoHistory.OwnerUIParts = this;
            this.undoHistory.Operate = operate;
            GeneralObject generalObject = (GeneralObject)MasterDataManager.Default.GetObject(this.ObjectId);

            if (generalObject == null)
            {
                // Clearing undoHistory makes AddTransformUndoHistory skip this edit when the
                // object is missing.
                this.undoHistory = null;
                return;
            }

            if (operate == TransformOperate.StructureProp)
            {
                GarvoLio.Data.StructureHuman h = (GarvoLio.Data.StructureHuman)((StructureObject)generalObject).StructurePrefab;
              
                // Copies each field into a new instance, because SaveChangeInfoExpand later edits
                // the stored prefab in place and would otherwise change this snapshot.
                GarvoLio.Data.StructureHuman n = new GarvoLio.Data.StructureHuman();
                n.Type = h.Type;
                n.Shape = h.Shape;
                n.Rows = h.Rows;
                n.Columns = h.Columns;
                n.Size_X = h.Size_X;
                n.Size_Y = h.Size_Y;
                n.Size_Z = h.Size_Z;
                this.undoHistory.OldTransformDate = n;

            }
        }

        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            if (this.undoHistory == null)
            {
                return;
            }


            GeneralObject generalObject = (GeneralObject)MasterDataManager.Default.GetObject(this.ObjectId);

            // Only StructureProp entries get a new snapshot and are pushed to the undo stack.
            if (this.undoHistory.Operate == TransformOperate.StructureProp)
            {
                GarvoLio.Data.StructureHuman h = (GarvoLio.Data.StructureHuman)((StructureObject)generalObject).StructurePrefab;
                GarvoLio.Data.StructureHuman n = new GarvoLio.Data.StructureHuman();
                n.Type = h.Type;
                n.Shape = h.Shape;
                n.Rows = h.Rows;
                n.Columns = h.Columns;
                n.Size_X = h.Size_X;
                n.Size_Y = h.Size_Y;
                n.Size_Z = h.Size_Z;
                this.undoHistory.NewTransformDate = n;
                UndoUtils.Add(this.undoHistory);
            }

        }


        /// <summary>
        /// Called from the SimUndoCommandDeactivate handler to detach the undo actions.
        /// </summary>
        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }
        /// <summary>
        /// Called from the SimUndoPageCommandActivation handler to reattach them.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction();
        }

        #endregion

    }
}
