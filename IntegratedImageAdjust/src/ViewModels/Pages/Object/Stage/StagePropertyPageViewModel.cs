/*
 * Edits a stage's indoor or outdoor type and its width, height and depth. Each user change is
 * written into the stage object held by MasterDataManager, sent out through UpdateObjectMsg, and
 * recorded for undo. IsInit is raised while load and UpdateShowData fill the fields, so those
 * assignments are not treated as user edits. Undo works in two steps: CreateTransformUndoHistory
 * snapshots the old type and size, and AddTransformUndoHistory captures the new values and adds
 * the pair to UndoUtils. AddTransformUndoHistory does nothing unless a snapshot exists. Messenger
 * handlers are registered in OnActivated and removed in OnDeactivated.
 */
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;

using CommunityToolkit.Mvvm.Input;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;

using LorviZa.ViewModels.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using IIAController.Controller;
using LorviZa.Models;

namespace LorviZa.ViewModels.Pages.Object.Stage
{
    public partial class StagePropertyPageViewModel : BasePageViewModel
    {
        private UpdateObjectMsg updateObjectMsg;
        private StageObject Sobject;

        [ObservableProperty]
        private bool _isIndoor = true;

        [ObservableProperty]
        private bool _isOutdoor;

        /// <summary>
        /// While true, NotifyUnityToTorus returns without writing or sending anything.
        /// </summary>
        private bool isUnitySend = false;

        /// <summary>
        /// Defaults give a 10 × 10 stage, 5 high, until load copies the stored size.
        /// </summary>
        [ObservableProperty]
        private double _width = 10.0;

        [ObservableProperty]
        private double _depth = 10.0;

        [ObservableProperty]
        private double _height = 5.0;
        public StagePropertyPageViewModel()
        {
            Sobject = (StageObject)MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// Radio changes are skipped in OnPropertyChanged and pushed here instead, so switching
        /// indoor and outdoor sends and stores the type but adds no undo entry.
        /// </summary>
        [RelayCommand]
        public void RadioButtonChecked(object? obj)
        {
            if (IsInit == false)
            {
                NotifyUnityToTorus(ObjectId);
                SaveChangeInfoExpand(ObjectId);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (IsInit == false)
            {
                // Looks up any public property declared on BasePageViewModel by name; changes to
                // those are ignored, so only this page's own fields trigger a push.
                var ele = typeof(BasePageViewModel).GetProperties().ToList().Find(p => { return p.Name == e.PropertyName; });
                if (ele != null)
                {
                    return;
                }
                if (e.PropertyName.Equals("IsIndoor") || e.PropertyName.Equals("IsOutdoor"))
                {
                    return;
                }
                // Order matters: the first two calls write the new type and size into the stage
                // object, and AddTransformUndoHistory then reads them back as the new undo state.
                NotifyUnityToTorus(ObjectId);
                SaveChangeInfoExpand(ObjectId);
                AddTransformUndoHistory();
            }
        }
        protected override void OnActivated()
        {
            base.OnActivated();

            // These three registrations pair with the unregistrations in OnDeactivated;
            // registering twice for the same token would throw.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>
                (this, MessageToken.SettingExpandPageClose, (o, m) => { CheckCanbeClose(m); });

            WeakReferenceMessenger.Default.Register<object, string>
                (this, MessageToken.SimUndoCommandDeactivate, (o, m) => { BaseOnDeactivated(); });

            WeakReferenceMessenger.Default.Register<object, string>
                (this, MessageToken.SimUndoCommandActivation, (o, m) => { BaseOnLoad(); });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>
                (this, MessageToken.SettingExpandPageClose);

            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>
                (this, MessageToken.StageUpdateUserCoordinate);

            WeakReferenceMessenger.Default.Unregister<object, string>
                (this, MessageToken.SimUndoCommandDeactivate);

            WeakReferenceMessenger.Default.Unregister<object, string>
                (this, MessageToken.SimUndoCommandActivation);
        }

        /// <summary>
        /// These hide the base members; the messenger handlers call these versions, which only
        /// remove or restore this page's undo handler.
        /// </summary>
        public new void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
        }

        public new void BaseOnLoad()
        {
            SimRegisterUndoAction();
        }

        /// <summary>
        /// Replies true only to close requests for this page's object, so this page never blocks
        /// closing; requests for other objects get no reply from here.
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != ObjectId)
            {
                return;
            }

            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // IsInit wraps the base refresh, so fields it sets neither push to the stage nor add
            // undo entries.
            IsInit = true;
            base.UpdateShowData(message);
            IsInit = false;
        }

        private void NotifyUnityToTorus(String objID)
        {
            if (isUnitySend == true)
            {
                return;
            }

            var StageObj = (StageObject)MasterDataManager.Default.GetObject(objID);
            StageObj.ObjId = ObjectId;
            // Indoor stages cap the user coordinate's Y at the stage height. For example, with
            // Height 5 a Y of 6.2 becomes 5, while 4.9 is left unchanged.
            if (IsIndoor == true)
            {
                StageObj.Property.Type = StageTypes.InDoor;
                var y = StageObj.UserCoordinate.Y;
                if (y >= (float)Height)
                {
                    IIAVector3 vec = new IIAVector3(StageObj.UserCoordinate.X, (float)Height, StageObj.UserCoordinate.Z);
                    StageObj.UserCoordinate = vec;
                }
            }
            else
            {
                StageObj.Property.Type = StageTypes.OutDoor;
            }

            // The double fields are narrowed to float and stored as X = width, Y = height, Z =
            // depth; load reads them back in the same order.
            StageObj.Property.Size = new IIAVector3((float)Width, (float)Height, (float)Depth);
            // The stage object in MasterDataManager has already been changed at this point, and
            // the update is sent with an empty callback.
            updateObjectMsg.UpdateStageWpf(StageObj, (v) => { });
        }
        /// <summary>
        /// Writes the same type and size as NotifyUnityToTorus but applies no height cap and sends
        /// nothing; it returns silently when no stage is found.
        /// </summary>
        private void SaveChangeInfoExpand(String objID)
        {
            var StageObj = (StageObject)MasterDataManager.Default.GetObject(objID);
            if (StageObj == null)
            {
                return;
            }

            if (IsIndoor == true)
            {
                StageObj.Property.Type = StageTypes.InDoor;
            }
            else
            {
                StageObj.Property.Type = StageTypes.OutDoor;
            }

            StageObj.Property.Size = new IIAVector3((float)Width, (float)Height, (float)Depth);
        }

        public void load()
        {
            // IsInit keeps the assignments below from pushing back to the stage or adding undo
            // entries; if no stage is found, the fields keep their current values.
            IsInit = true;
            var StageObj = (StageObject)MasterDataManager.Default.GetObject(ObjectId);
            if (StageObj != null)
            {
                if (StageObj.Property.Type == StageTypes.InDoor)
                {
                    IsIndoor = true;
                }
                else
                {
                    IsOutdoor = true;
                }
                Width = StageObj.Property.Size.X;
                Height = StageObj.Property.Size.Y;
                Depth = StageObj.Property.Size.Z;
            }
            IsInit = false;
        }

        #region UndoCode
        /// <summary>
        /// Returns 0 on every path. Only when the history owner's type is listed in ExcludedTypes
        /// and the entry is a transform history does it broadcast the object's id under
        /// DeviceSelected, so that object becomes selected.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (!ExcludedTypes.Contains(message.OwnerUIParts.GetType()))
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                var history = (TransformUndoHistory)message;
                List<string> deviceList = new List<string>();
                deviceList.Add(message.ObjId);
                WeakReferenceMessenger.Default.Send<List<string>, string>(deviceList, MessageToken.DeviceSelected);

                return 0;
            }

            return 0;
        }

        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // When undo is locked, no new snapshot is made and undoHistory keeps whatever it held
            // before.
            if (UndoUtils.IsLocked() == true) return;

            undoHistory = new TransformUndoHistory();

            undoHistory.ObjId = ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;

            var StageObj = (StageObject)MasterDataManager.Default.GetObject(ObjectId);
            if (StageObj == null)
            {
                // Clearing the history here makes a following AddTransformUndoHistory a no-op.
                undoHistory = null;
                return;
            }

            // Only stage-property operations record an old state; other operations leave
            // OldTransformDate unset.
            if (operate == TransformOperate.StageProperty)
            {
                var stageProperty = new StageProperty();
                // The size is copied component by component into a fresh vector, so the snapshot
                // holds values instead of sharing the live Size object.
                IIAVector3 size = new IIAVector3();
                size.X = StageObj.Property.Size.X;
                size.Y = StageObj.Property.Size.Y;
                size.Z = StageObj.Property.Size.Z;

                stageProperty.Type = StageObj.Property.Type;
                stageProperty.Size = size;

                undoHistory.OldTransformDate = stageProperty;
            }
        }

        public override void AddTransformUndoHistory()
        {
            // Nothing is recorded while undo is locked or when no snapshot was prepared by
            // CreateTransformUndoHistory.
            if (UndoUtils.IsLocked() == true) return;

            if (undoHistory == null)
            {
                return;
            }

            var StageObj = (StageObject)MasterDataManager.Default.GetObject(ObjectId);

            // A history for any operation other than StageProperty is dropped without being added.
            if (undoHistory.Operate == TransformOperate.StageProperty)
            {
                var stageProperty = new StageProperty();
               
                IIAVector3 size = new IIAVector3();
                size.X = StageObj.Property.Size.X;
                size.Y = StageObj.Property.Size.Y;
                size.Z = StageObj.Property.Size.Z;

                stageProperty.Type = StageObj.Property.Type;
                stageProperty.Size = size;
                undoHistory.NewTransformDate = stageProperty;
                UndoUtils.Add(undoHistory);
            }
            else return;
        }
        #endregion UndoCode
    }
}
