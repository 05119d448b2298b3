/*
 * Lets a page edit the position and rotation of one LED display object, keeping the bound fields,
 * the object's ConfigInfo in MasterDataManager and the Unity side in step. A user edit raises
 * OnPropertyChanged. That handler first refreshes the position bounds from the first stage's
 * UserCoordinate. For Position_* or Rotation_* names it then records undo history, sends the
 * vector through UpdateObjectMsg and writes it into ConfigInfo. Values from device messages,
 * UpdateShowData or undo/redo are written with IsInit set, so they skip that handler; device
 * updates also set isUnitySend so nothing is echoed back. Messenger registrations made in
 * OnActivated are removed in OnDeactivated, and undo callbacks act only on history whose ObjId and
 * owner type match this page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace LorviZa.ViewModels.Pages.Object.LedDisplay
{
    public partial class LedDisplayTransformPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Invoked by BaseOnLoad right after SimRegisterUndoAction, which runs when a
        /// SimUndoCommandActivation message arrives.
        /// </summary>
        public Action? UIUndoAction;
        /// <summary>
        /// Invoked by BaseOnDeactivated right after SimUnregisterUndoAction, which runs when a
        /// SimUndoCommandDeactivate message arrives.
        /// </summary>
        public Action? UnUIUndoAction;
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Position X
        /// </summary>
        [ObservableProperty]
        private double _position_X;

        /// <summary>
        /// Position X Min
        /// </summary>
        [ObservableProperty]
        private double _position_X_Min = -999.0;

        /// <summary>
        /// Position X Max
        /// </summary>
        [ObservableProperty]
        private double _position_X_Max = 999;

        /// <summary>
        /// Position Y
        /// </summary>
        [ObservableProperty]
        private double _position_Y;

        /// <summary>
        /// Position Y Min
        /// </summary>
        [ObservableProperty]
        private double _position_Y_Min = -999.0;

        /// <summary>
        /// Position Y Max
        /// </summary>
        [ObservableProperty]
        private double _position_Y_Max = 999;

        /// <summary>
        /// Position Z
        /// </summary>
        [ObservableProperty]
        private double _position_Z;

        /// <summary>
        /// Position Z Min
        /// </summary>
        [ObservableProperty]
        private double _position_Z_Min = -999.0;

        /// <summary>
        /// Position Z Max
        /// </summary>
        [ObservableProperty]
        private double _position_Z_Max = 999;

        /// <summary>
        /// Rotation X
        /// </summary>
        [ObservableProperty]
        private double _rotation_X;

        /// <summary>
        /// Rotation Y
        /// </summary>
        [ObservableProperty]
        private double _rotation_Y;

        /// <summary>
        /// Rotation Z
        /// </summary>
        [ObservableProperty]
        private double _rotation_Z;

        /// <summary>
        /// Position X IsEnabled
        /// </summary>
        [ObservableProperty]
        private bool _x_IsEnabled = true;

        /// <summary>
        /// Position Y IsEnabled
        /// </summary>
        [ObservableProperty]
        private bool _y_IsEnabled = true;

        /// <summary>
        /// Position Z IsEnabled
        /// </summary>
        [ObservableProperty]
        private bool _z_IsEnabled = true;

        /// <summary>
        /// Cached display object for ObjectId, set here and replaced in UpdateShowData; the save
        /// and undo steps look the object up again by id instead of using this field.
        /// </summary>
        private LedDisplayObject? ledDisplayObject;

        /// <summary>
        /// 親コンポーネントからユニティ側への値の送信を抑止するフラグ
        /// </summary>
        private bool isUnitySend = false;

        public LedDisplayTransformPageViewModel() : base()
        {
            // Activation happens only once, and wrapping it in IsInit keeps any property
            // notifications raised meanwhile from being handled as user edits.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }

            this.ledDisplayObject = (LedDisplayObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            if (ledDisplayObject != null)
            {
                // IsInit stays raised for the whole copy, so the assignments below create no undo
                // entry and send nothing to Unity.
                IsInit = true;
                var sceneObjectKey = IIAController.Controller.MasterDataManager.Default.StageList(true);
                var SceneObject = sceneObjectKey[0];

                if (SceneObject != null)
                {
                    // The bounds are a fixed box (X ±250, Y ±500, Z ±250) shifted by the first
                    // stage's UserCoordinate. For example, UserCoordinate.X = 100 gives
                    // Position_X_Min = -350 and Position_X_Max = 150; the same formula is repeated
                    // in OnPropertyChanged and UpdateDeviceConfigInfoCenter.
                    Position_X_Min = -250.0d - SceneObject.UserCoordinate.X;
                    Position_X_Max = 250.0d - SceneObject.UserCoordinate.X;
                    Position_Y_Min = -500.0d - SceneObject.UserCoordinate.Y;
                    Position_Y_Max = 500.0d - SceneObject.UserCoordinate.Y;
                    Position_Z_Min = -250.0d - SceneObject.UserCoordinate.Z;
                    Position_Z_Max = 250.0d - SceneObject.UserCoordinate.Z;
                }

                //ConfigInfoCenterから値をコピー
                Position_X = ledDisplayObject.ConfigInfo.Center.X;
                Position_Y = ledDisplayObject.ConfigInfo.Center.Y;
                Position_Z = ledDisplayObject.ConfigInfo.Center.Z;

                Rotation_X = ledDisplayObject.ConfigInfo.Rotation.X;
                Rotation_Y = ledDisplayObject.ConfigInfo.Rotation.Y;
                Rotation_Z = ledDisplayObject.ConfigInfo.Rotation.Z;

                IsInit = false;
            }
        }

        [RelayCommand]
        private void Loaded()
        {
            // IsInit keeps these notifications away from the edit handler, which would ignore them
            // anyway because their prefixes are x, y and z.
            IsInit = true;

            X_IsEnabled = true;
            Y_IsEnabled = true;
            Z_IsEnabled = true;

            IsInit = false;
        }

        /// <summary>
        /// データ表示処理
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void ShowData(object? obj)
        {
            // A null parameter becomes an empty string and falls to the default case; only the
            // exact strings Position and Rotation trigger a reset.
            string type = obj == null ? string.Empty : obj.ToString();

            switch (type)
            {
                case "Position": LoadPositionData(ObjectId); break;
                case "Rotation": LoadRotationData(ObjectId); break;
                default: break;
            }
        }


        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Programmatic updates raise IsInit so that this handler does not treat them as user
            // edits.
            if (IsInit)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            // The bounds are recomputed on every handled change, including names without an
            // underscore. This is done under IsInit because the six Position_*_Min/Max names begin
            // with Position_ and would otherwise be handled as position edits and re-enter this
            // method.
            var sceneObjectKey = IIAController.Controller.MasterDataManager.Default.StageList(true);
            var SceneObject = sceneObjectKey[0];

            if (SceneObject != null)
            {
                IsInit = true;

                Position_X_Min = -250.0d - SceneObject.UserCoordinate.X;
                Position_X_Max = 250.0d - SceneObject.UserCoordinate.X;
                Position_Y_Min = -500.0d - SceneObject.UserCoordinate.Y;
                Position_Y_Max = 500.0d - SceneObject.UserCoordinate.Y;
                Position_Z_Min = -250.0d - SceneObject.UserCoordinate.Z;
                Position_Z_Max = 250.0d - SceneObject.UserCoordinate.Z;

                IsInit = false;
            }

            // The category is the lower-cased text before the first underscore: Position_Y gives
            // position, Rotation_Z gives rotation, and X_IsEnabled gives x, which the switch
            // ignores. Names without an underscore stop here.
            string name = e.PropertyName.Trim();
            int idx = name.IndexOf("_");
            if (idx <= -1)
            {
                return;
            }

            name = name.Substring(0, idx).ToLower();

            GeneralObject? obj = (GeneralObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

            TransformUndoHistory undoinfo = new TransformUndoHistory();
            undoinfo.ObjId = ObjectId;
            undoinfo.OwnerUIParts = this;

            switch (name)
            {
                // The steps run in this order: create the undo entry, send to Unity, store in
                // ConfigInfo, then add the entry. CreateTransformUndoHistory therefore runs while
                // ConfigInfo still holds the previous vector.
                case "position":
                    CreateTransformUndoHistory(TransformOperate.Position);
                    NotifyUnityPosition(ObjectId);
                    SaveChangeInfoCenter(ObjectId);
                    AddTransformUndoHistory();
                    break;
                case "rotation":
                    CreateTransformUndoHistory(TransformOperate.Rotation);
                    NotifyUnityRotation(ObjectId);
                    SaveChangeInfoRotation(ObjectId);
                    AddTransformUndoHistory();
                    break;
                default: break;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Earlier device-update registrations are removed first because the messenger throws
            // when the same recipient registers twice for one message type and token, which would
            // otherwise break repeated activation.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);

            // Close requests are answered through CheckCanbeClose, which replies only for this
            // page's object.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
            // Center and rotation updates from the device side arrive as untyped payloads and are
            // applied without being sent back to Unity.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter, (s, m) =>
            {
                UpdateDeviceConfigInfoCenter(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation, (s, m) =>
            {
                UpdateDeviceConfigInfoRotation(m);
            });
            // The simulation undo messages detach and reattach this page's undo actions through
            // BaseOnDeactivated and BaseOnLoad.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (s, m) =>
            {
                BaseOnDeactivated();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandActivation, (s, m) =>
            {
                BaseOnLoad();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Removes the same five token registrations that OnActivated adds.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
        }

        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction?.Invoke();
        }
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction?.Invoke();
        }

        /// <summary>
        /// 子ページクローズの判定
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects get no reply from this page.
            if (message.ObjectId != ObjectId)
            {
                return;
            }

            message.Reply(true);
        }

        /// <summary>
        /// 表示データの更新
        /// </summary>
        /// <param name="message"></param>
		public override void UpdateShowData(string message)
        {
            //画面表示用データの更新
            IsInit = true;
            // The base update runs while IsInit is raised. The object is then reloaded by the id
            // in message, so the cached field follows the newly shown object.
            base.UpdateShowData(message);

            this.ledDisplayObject = (LedDisplayObject?)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            LedDisplayObject? obj = this.ledDisplayObject;

            // If no object exists for that id, the position and rotation fields keep their
            // previous values.
            if (obj != null)
            {
                //ConfigInfoCenterから値をコピー
                Position_X = obj.ConfigInfo.Center.X;
                Position_Y = obj.ConfigInfo.Center.Y;
                Position_Z = obj.ConfigInfo.Center.Z;

                Rotation_X = obj.ConfigInfo.Rotation.X;
                Rotation_Y = obj.ConfigInfo.Rotation.Y;
                Rotation_Z = obj.ConfigInfo.Rotation.Z;
            }

            IsInit = false;
        }

        /// <summary>
        /// ポジションデータの初期化
        /// </summary>
        private void LoadPositionData(string objID)
        {
            IsInit = true;

            //PositionWpf初期化の為OnChangeイベントを発生させる
            Position_X = 0.0;
            Position_Y = 0.0;
            // Z is first set to a tiny nonzero value so that the later assignment of 0.0 is always
            // a real change. A generated observable property raises no notification for an
            // unchanged value, so if Z were already 0.0 nothing would fire.
            Position_Z = 0.000001;

            IsInit = false;

            // This is the only assignment made with IsInit cleared, so only it reaches
            // OnPropertyChanged. It runs the full position path: an undo entry, a send of (0, 0,
            // 0) to Unity and a save to ConfigInfo.
            Position_Z = 0.0;

        }

        /// <summary>
        /// 角度データの初期化
        /// </summary>
        private void LoadRotationData(string objID)
        {
            IsInit = true;

            //RotationWpf初期化の為OnChangeイベントを発生させる
            Rotation_X = 0.0;
            Rotation_Y = 0.0;
            // Same tiny-step trick as for position, so that the final Rotation_Z = 0.0 always
            // raises a change and runs the rotation path once.
            Rotation_Z = 0.000001;

            IsInit = false;

            Rotation_Z = 0.0;

        }

        /// <summary>
        /// Unity側へ通知
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityPosition(string objID)
        {
            // isUnitySend is raised only while a device-side update is being applied, so values
            // that came from the device are not sent back.
            if (isUnitySend)
            {
                return;
            }
            var message = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            var cc = default(Model.IIAVector3);

            // Position values pass through GetNumberFloat2 with 6 and rotation values with 1; the
            // save methods use the same arguments, so the sent and stored vectors match.
            cc.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
            cc.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
            cc.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);

            message.UpdateConfigInfo_CenterWpf(ObjectId, cc, (v) => { });
        }

        /// <summary>
        /// Unity側へ通知
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityRotation(string objID)
        {
            if (isUnitySend)
            {
                return;
            }
            var message = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            var cc = default(Model.IIAVector3);

            cc.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
            cc.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
            cc.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);

            message.UpdateConfigInfo_RotationWpf(ObjectId, cc, (v) => { });
        }

        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            // isUnitySend blocks sending to Unity and IsInit blocks the edit handler, so the
            // incoming vector only updates the fields and ConfigInfo, with no undo entry.
            isUnitySend = true;
            IsInit = true;

            // Expected payload: an object array of exactly two items, a string array of object ids
            // and an IIAVector3 array. Payloads of any other length are ignored, and the vector at
            // the matching id's index is used.
            var param = (object[])obj;

            if (param.Length == 2)
            {
                string[]? objIDs = (string[]?)param[0];

                if (objIDs.Length > 0)
                {
                    for (var i = 0; i < objIDs.Length; i++)
                    {
                        var id = objIDs[i];
                        // Each id equal to ObjectId selects the vector at the same index. For
                        // example, ids [a, b] with ObjectId b and vectors [v0, v1] gives v1. An
                        // index beyond the vector array is skipped.
                        if (id == ObjectId)
                        {
                            Model.IIAVector3[]? config = (Model.IIAVector3[]?)param[1];

                            if (config.Length > i)
                            {
                                var sceneObjectKey = IIAController.Controller.MasterDataManager.Default.StageList(true);
                                var SceneObject = sceneObjectKey[0];

                                if (SceneObject != null)
                                {
                                    // The bounds are refreshed before the new center is shown,
                                    // using the same stage-shifted box as in the constructor.
                                    Position_X_Min = -250.0d - SceneObject.UserCoordinate.X;
                                    Position_X_Max = 250.0d - SceneObject.UserCoordinate.X;
                                    Position_Y_Min = -500.0d - SceneObject.UserCoordinate.Y;
                                    Position_Y_Max = 500.0d - SceneObject.UserCoordinate.Y;
                                    Position_Z_Min = -250.0d - SceneObject.UserCoordinate.Z;
                                    Position_Z_Max = 250.0d - SceneObject.UserCoordinate.Z;
                                }

                                var center = config[i];
                                Position_X = center.X;
                                Position_Y = center.Y;
                                Position_Z = center.Z;
                                // The center is saved explicitly because IsInit keeps these
                                // property changes from reaching the save in OnPropertyChanged.
                                SaveChangeInfoCenter(ObjectId);
                            }
                        }
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            // This uses the same suppression as the center update, so a device rotation is shown
            // and stored but not echoed to Unity or recorded for undo.
            isUnitySend = true;
            IsInit = true;

            var param = (object[])obj;
            // The rotation payload must have exactly three items. Only the id array and the vector
            // of item 1 at the matching id's index are read.
            if (param.Length == 3)
            {
                string[]? objIDs = (string[]?)param[0];

                if (objIDs.Length > 0)
                {
                    for (var i = 0; i < objIDs.Length; i++)
                    {
                        var id = objIDs[i];
                        if (id == ObjectId)
                        {
                            Model.IIAVector3[]? config = (Model.IIAVector3[]?)param[1];

                            if (config.Length > i)
                            {
                                // Unlike the center update, the position bounds are not refreshed
                                // here.
                                var rotation = config[i];
                                Rotation_X = rotation.X;
                                Rotation_Y = rotation.Y;
                                Rotation_Z = rotation.Z;
                                SaveChangeInfoRotation(ObjectId);
                            }
                        }
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// Writes a new vector into the object's ConfigInfo.Center, converted as in
        /// NotifyUnityPosition. Nothing is written when no object exists for objID.
        /// </summary>
        private void SaveChangeInfoCenter(string objID)
        {
            var obj = (GeneralObject?)IIAController.Controller.MasterDataManager.Default.GetObject(objID);

            if (obj != null)
            {
                var dst = new Model.IIAVector3();
                dst.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
                dst.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
                dst.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);
                obj.ConfigInfo.Center = dst;
            }
        }

        /// <summary>
        /// Writes a new vector into ConfigInfo.Rotation, converted with 1 as in
        /// NotifyUnityRotation. Nothing is written when no object exists for objID.
        /// </summary>
        private void SaveChangeInfoRotation(string objID)
        {
            var obj = (GeneralObject?)IIAController.Controller.MasterDataManager.Default.GetObject(objID);

            if (obj != null)
            {
                var dst = new Model.IIAVector3();

                dst.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
                dst.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
                dst.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
                obj.ConfigInfo.Rotation = dst;

            }
        }
        /// <summary>
        /// Returns 1 when the history entry is a TransformUndoHistory for this page, and 0
        /// otherwise.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries for other objects, or entries recorded by a different page type, are ignored
            // here.
            if (message.ObjId != ObjectId || message.OwnerUIParts.GetType() != GetType())
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                var undoInfo = (TransformUndoHistory)message;
                switch (undoInfo.Operate)
                {
                    case TransformOperate.Position:
                        {
                            // IsInit suppresses the edit handler so that applying history creates
                            // no new undo entry; sending to Unity and saving are done explicitly
                            // instead.
                            IsInit = true;
                            var v3 = default(IIAVector3);
                            // An Undo entry restores OldTransformDate, and any other DataType
                            // applies NewTransformDate.
                            v3 = message.DataType == HistoryType.Undo ? (IIAVector3)undoInfo.OldTransformDate : (IIAVector3)undoInfo.NewTransformDate;
                            Position_X = v3.X;
                            Position_Y = v3.Y;
                            Position_Z = v3.Z;
                            NotifyUnityPosition(undoInfo.ObjId);
                            SaveChangeInfoCenter(undoInfo.ObjId);
                            IsInit = false;
                        }
                        break;
                    case TransformOperate.Rotation:
                        {
                            // Rotation history is applied with the same suppression and explicit
                            // send and save as position.
                            IsInit = true;
                            var v3 = default(IIAVector3);
                            v3 = message.DataType == HistoryType.Undo ? (IIAVector3)undoInfo.OldTransformDate : (IIAVector3)undoInfo.NewTransformDate;
                            Rotation_X = v3.X;
                            Rotation_Y = v3.Y;
                            Rotation_Z = v3.Z;
                            NotifyUnityRotation(undoInfo.ObjId);
                            SaveChangeInfoRotation(undoInfo.ObjId);
                            IsInit = false;
                        }
                        break;
                }

                // After any TransformUndoHistory is handled, including one whose Operate matches
                // neither case, this object's id is sent on DeviceSelected.
                var ids = new List<string>();
                ids.Add(ObjectId);

                //ディスプレイ側に選択を通知させる
                WeakReferenceMessenger.Default.Send(ids, MessageToken.DeviceSelected);
                return 1;
            }
            return 0;
        }
    }
}
