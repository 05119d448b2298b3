/*
 * Edits the position and rotation of one FMP object, identified by the base class's ObjectId, from
 * a page view model. Values move along three paths: user edits raise OnPropertyChanged, which
 * records an undo entry, sends the value to Unity and writes it into the object's ConfigInfo;
 * Unity messages write values back through UpdateDeviceConfigInfoCenter and
 * UpdateDeviceConfigInfoRotation; undo and redo replay stored vectors through OnUndoCallback. Two
 * flags keep these paths from feeding each other: IsInit silences the undo, notify and save
 * reaction to property changes, and isUnitySend keeps values that came from Unity from being sent
 * back. Message handlers are registered only between OnActivated and OnDeactivated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LorviZa.Models;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class MediaProcTransformPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Fetched in the constructor from the message manager; the notify methods fetch their own
        /// UpdateObjectMsg rather than reading this field.
        /// </summary>
        UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// BaseOnLoad and BaseOnDeactivated invoke these without a null check, so both must be
        /// assigned before the simulation undo activation or deactivation messages arrive.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;

        /// <summary>
        /// Looked up once in the constructor and read again only by UpdateShowData, whereas the
        /// save methods fetch the object by id on every call.
        /// </summary>
        private FmpObject fmpobject;

        /// <summary>
        /// Each [ObservableProperty] field generates a public property whose setter raises
        /// PropertyChanged only when the new value differs, which LoadPositionData and
        /// LoadRotationData rely on.
        /// </summary>
        [ObservableProperty]
        private double _position_X;

        /// <summary>
        /// The ±999 defaults apply only until a stage is found; the constructor, OnPropertyChanged
        /// and the Unity center handler then replace them with stage-relative limits.
        /// </summary>
        [ObservableProperty]
        private double _position_X_Min = -999;

        [ObservableProperty]
        private double _position_X_Max = 999;

        [ObservableProperty]
        private double _position_Y;

        [ObservableProperty]
        private double _position_Y_Min = -999;

        [ObservableProperty]
        private double _position_Y_Max = 999;

        [ObservableProperty]
        private double _position_Z;

        [ObservableProperty]
        private double _position_Z_Min = -999;

        [ObservableProperty]
        private double _position_Z_Max = 999;

        /// <summary>
        /// Rotation has no range properties; its values are stored and sent to Unity without
        /// bounds.
        /// </summary>
        [ObservableProperty]
        private double _rotation_X;

        [ObservableProperty]
        private double _rotation_Y;

        [ObservableProperty]
        private double _rotation_Z;

        /// <summary>
        /// True only while UpdateDeviceConfigInfoCenter or UpdateDeviceConfigInfoRotation is
        /// applying values received from Unity; NotifyUnityPosition and NotifyUnityRotation return
        /// early while it is set.
        /// </summary>
        private bool isUnitySend;

        /// <summary>
        /// Mediaprocオブジェクトメニュー編集ポップアップウィンドウページビューモデルが初期化、Updateオブジェクトメッセージを取得、現在オブジェクト詳細情報を取得します
        /// </summary>
        public MediaProcTransformPageViewModel() : base()
        {
            // Activating runs OnActivated, which registers the message handlers, so the page
            // receives Unity updates and close requests as soon as it is constructed.
            if (!IsActive)
            {
                IsActive = true;
            }
            // The cast assumes the id names an FmpObject; a null result skips all initialisation
            // below, leaving every property at zero and the ranges at ±999.
            fmpobject = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            if (fmpobject != null)
            {
                // IsInit is raised so that loading the stored values does not run the undo, notify
                // and save reaction in OnPropertyChanged.
                IsInit = true;
                Position_X = fmpobject.ConfigInfo.Center.X;
                Position_Y = fmpobject.ConfigInfo.Center.Y;
                Position_Z = fmpobject.ConfigInfo.Center.Z;

                Rotation_X = fmpobject.ConfigInfo.Rotation.X;
                Rotation_Y = fmpobject.ConfigInfo.Rotation.Y;
                Rotation_Z = fmpobject.ConfigInfo.Rotation.Z;

                StageObject stageObject = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                if (stageObject != null)
                {
                    // The ranges are a fixed box shifted by the first stage's user coordinate: X
                    // and Z span 500 units, Y spans 1000. For example, a stage with
                    // UserCoordinate.X = 100 gives Position_X_Min = -350 and Position_X_Max = 150.
                    Position_X_Min = -250 - stageObject.UserCoordinate.X;
                    Position_X_Max = 250 - stageObject.UserCoordinate.X;

                    Position_Y_Min = -500 - stageObject.UserCoordinate.Y;
                    Position_Y_Max = 500 - stageObject.UserCoordinate.Y;

                    Position_Z_Min = -250 - stageObject.UserCoordinate.Z;
                    Position_Z_Max = 250 - stageObject.UserCoordinate.Z;
                }

                IsInit = false;
            }
        }

        /// <summary>
        /// Mediaprocオブジェクトパラメータ情報をロードして表示ページ
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void ShowData(object obj)
        {
            // A null parameter becomes an empty string and falls through to the default case,
            // doing nothing.
            string strShowType = obj == null ? string.Empty : obj.ToString();

            switch (strShowType)
            {
                // Resets the position to zero, then sends and stores it; the reset itself also
                // produces one undo entry through OnPropertyChanged, as LoadPositionData explains.
                case "Position":
                    LoadPositionData(ObjectId);
                    NotifyUnityPosition(ObjectId);
                    SaveChangeInfoCenter(ObjectId);
                    break;
                case "Rotation":
                    LoadRotationData(ObjectId);
                    NotifyUnityRotation(ObjectId);
                    SaveChangeInfoRotation(ObjectId);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// プロパティが変更されたとき、Undo履歴を作成してユニティへ通知し、変更情報を保存します
        /// </summary>
        /// <param name="e">プロパティ変更情報</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Changes made while IsInit is true count as loading rather than editing and cause no
            // undo entry, Unity message or save.
            if (!IsInit)
            {
                string propertyName = e.PropertyName;
                if (!string.IsNullOrEmpty(propertyName))
                {
                    // Stageオブジェクトを取得する
                    StageObject stageObject = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                    if (stageObject != null)
                    {
                        // The range properties are set under IsInit so that their own change
                        // notifications, whose names also begin with "Position_", do not re-enter
                        // this method as a position edit.
                        IsInit = true;

                        Position_X_Min = -250 - stageObject.UserCoordinate.X;
                        Position_X_Max = 250 - stageObject.UserCoordinate.X;

                        Position_Y_Min = -500 - stageObject.UserCoordinate.Y;
                        Position_Y_Max = 500 - stageObject.UserCoordinate.Y;

                        Position_Z_Min = -250 - stageObject.UserCoordinate.Z;
                        Position_Z_Max = 250 - stageObject.UserCoordinate.Z;

                        IsInit = false;
                    }

                    propertyName = propertyName.Trim();

                    // The text before the first underscore, lowercased, selects the operation:
                    // "Position_Z" becomes "position" and "Rotation_X" becomes "rotation"; names
                    // without an underscore are ignored.
                    int intFlag = propertyName.IndexOf("_");
                    if (intFlag > -1)
                    {
                        propertyName = propertyName.Substring(0, intFlag).ToLower();
                        GeneralObject gObj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

                        Models.TransformUndoHistory undoHistory = new Models.TransformUndoHistory();
                        undoHistory.ObjId = ObjectId;
                        undoHistory.OwnerUIParts = this;

                        switch (propertyName)
                        {
                            // The undo history is created while the stored center still holds the
                            // previous value, before SaveChangeInfoCenter overwrites it, and added
                            // only after the new value has been sent and saved; each single-axis
                            // change yields its own entry.
                            case "position":
                                //位置変更のUndo履歴を作成
                                CreateTransformUndoHistory(Models.TransformOperate.Position);

                                NotifyUnityPosition(ObjectId);

                                SaveChangeInfoCenter(ObjectId);

                                //位置変更情報undoHistorysに加える
                                AddTransformUndoHistory();


                                break;
                            // Same sequence as the position case, using the rotation operation and
                            // the rotation notify and save methods.
                            case "rotation":
                                //回転変更のUndo履歴を作成
                                CreateTransformUndoHistory(Models.TransformOperate.Rotation);

                                NotifyUnityRotation(ObjectId);

                                SaveChangeInfoRotation(ObjectId);

                                //回転変更情報undoHistorysに加える
                                AddTransformUndoHistory();

                                break;

                            default:
                                break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// アクティブになったとき、メッセージの受信を登録します
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // Earlier registrations for the center and rotation tokens are cleared first, because
            // WeakReferenceMessenger throws if one recipient registers twice for the same message
            // type and token.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);

            //メッセジアナウンスを確認する通知を受信する
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, new MessageHandler<object, CloseSubPageRequestMessager<bool>>((o, m) =>
            {
                // Replies only when the request is for this page's object, leaving requests about
                // other objects unanswered by this page.
                CheckCanbeClose(m);
            }));

            // Center and rotation updates arrive from the Unity side; the handlers apply them
            // silently and store them without creating undo entries.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter, new MessageHandler<object, object>((o, m) =>
            {
                UpdateDeviceConfigInfoCenter(m);
            }));

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation, new MessageHandler<object, object>((o, m) =>
            {
                UpdateDeviceConfigInfoRotation(m);
            }));

            // These two tokens switch this page's undo participation off and on during simulation,
            // through BaseOnDeactivated and BaseOnLoad.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, new MessageHandler<object, object>((o, m) =>
            {
                BaseOnDeactivated();
            }));

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandActivation, new MessageHandler<object, object>((o, m) =>
            {
                BaseOnLoad();
            }));
        }

        /// <summary>
        /// 非アクティブになったとき、メッセージの受信登録を解除します
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Mirrors OnActivated so that a deactivated page no longer reacts to Unity updates,
            // close requests or simulation undo switching.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
        }


        /// <summary>
        /// メッセージ本文を通知し、前のページを確認する
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != ObjectId)
            {
                return;
            }

            // Replying true tells the requester that this page does not block closing.
            message.Reply(true);
        }

        /// <summary>
        /// 現在のオブジェクトデータを更新する
        /// </summary>
        /// <param name="message">メッセジ情報</param>
        public override void UpdateShowData(string message)
        {
            // Values are re-read from the object cached at construction and assigned under IsInit,
            // so refreshing the display creates no undo entry and sends nothing to Unity.
            IsInit = true;
            base.UpdateShowData(message);
            FmpObject profinetObj = fmpobject;
            if (profinetObj != null)
            {
                Position_X = profinetObj.ConfigInfo.Center.X;
                Position_Y = profinetObj.ConfigInfo.Center.Y;
                Position_Z = profinetObj.ConfigInfo.Center.Z;

                Rotation_X = profinetObj.ConfigInfo.Rotation.X;
                Rotation_Y = profinetObj.ConfigInfo.Rotation.Y;
                Rotation_Z = profinetObj.ConfigInfo.Rotation.Z;
            }
            IsInit = false;
        }
        /// <summary>
        /// Mediaprocデバイス設定参照パラメータ情報を読み込む
        /// </summary>
        /// <param name="objID">FmpオブジェクトID情報</param>
        private void LoadPositionData(string objID)
        {
            // X and Y are zeroed silently, and Z is parked at a tiny non-zero value so that the
            // final Z = 0, made after IsInit is cleared, always differs from the current value and
            // raises exactly one change. If Z were already 0, assigning 0 directly would raise
            // nothing and no undo entry would be recorded.
            IsInit = true;
            Position_X=0;
            Position_Y=0;
            Position_Z=0.0000001;
            IsInit = false;
            Position_Z=0;
        }
        /// <summary>
        /// Mediaprocデバイス設定参照パラメータ情報を読み込む
        /// </summary>
        /// <param name="objID">FmpオブジェクトID情報</param>
        private void LoadRotationData(string objID)
        {
            // Same technique as LoadPositionData, applied to the rotation properties.
            IsInit = true;
            Rotation_X = 0;
            Rotation_Y = 0;
            Rotation_Z = 0.0000001;
            IsInit = false;
            Rotation_Z = 0;
        }

        /// <summary>
        /// データ変更、ユニティへメッセージを通知する
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityPosition(string objID)
        {
            // Skipped while a Unity update is being applied, so values received from Unity are not
            // echoed back.
            if (isUnitySend)
            {
                return;
            }
            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            /*WPFからUNITYへ通知*/
            IIAVector3 newCenter = new()
            {
                X = Utilities.Utilities.GetNumberFloat2(Position_X, 6),
                Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6),
                Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6)
            };

            // The values pass through GetNumberFloat2 with the same argument, 6, that
            // SaveChangeInfoCenter uses, so the vector sent to Unity is computed the same way as
            // the stored one; the completion callback does nothing.
            msg.UpdateConfigInfo_CenterWpf(ObjectId, newCenter, (v) =>
            {
            });
        }

        /// <summary>
        /// データ変更、ユニティへメッセージを通知する
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityRotation(string objID)
        {
            if (isUnitySend)
            {
                return;
            }
            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            /*WPFからUNITYへ通知*/
            IIAVector3 newRotation = new()
            {
                X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1),
                Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1),
                Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1)
            };

            // Rotation uses argument 1 both here and in SaveChangeInfoRotation, so sent and stored
            // rotations are computed the same way.
            msg.UpdateConfigInfo_RotationWpf(ObjectId, newRotation, (v) =>
            {
            });
        }

        /// <summary>
        /// ユニティがパラメータ情報をUpdateする通知を受け取る
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            // Both flags stay raised for the whole handler: IsInit blocks undo entries and saves
            // through OnPropertyChanged, and isUnitySend stops the position from being echoed to
            // Unity.
            isUnitySend = true;
            IsInit = true;
            // The payload must be an object array of two elements: a string array of object ids
            // and an IIAVector3 array of centers at matching indices; any other length is ignored.
            // For example, ids {"A","B"} with ObjectId "B" applies the center at index 1, provided
            // that array has at least two entries.
            object[] arrObj = (object[])obj;
            if (arrObj.Length == 2)
            {
                string[] arrObjId = (string[])arrObj[0];
                if (arrObjId.Length > 0)
                {
                    for (int i = 0; i < arrObjId.Length; i++)
                    {
                        // The center at the index that matched this object's id is applied.
                        if (arrObjId[i] == ObjectId)
                        {
                            IIAVector3[] arrCenter = (IIAVector3[])arrObj[1];
                            if (arrCenter.Length > i)
                            {
                                // The ranges are refreshed before the new center is assigned, so
                                // the bounds match the current stage offset.
                                StageObject stageObject = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                                if (stageObject != null)
                                {
                                    Position_X_Min = -250 - stageObject.UserCoordinate.X;
                                    Position_X_Max = 250 - stageObject.UserCoordinate.X;

                                    Position_Y_Min = -500 - stageObject.UserCoordinate.Y;
                                    Position_Y_Max = 500 - stageObject.UserCoordinate.Y;

                                    Position_Z_Min = -250 - stageObject.UserCoordinate.Z;
                                    Position_Z_Max = 250 - stageObject.UserCoordinate.Z;
                                }

                                IIAVector3 center = arrCenter[i];

                                Position_X = center.X;
                                Position_Y = center.Y;
                                Position_Z = center.Z;

                                // Saving is called directly because OnPropertyChanged does nothing
                                // while IsInit is true.
                                SaveChangeInfoCenter(ObjectId);
                            }
                        }
                    }
                }
            }
            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// ユニティがパラメータ情報をUpdateする通知を受け取る
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            object[] arrObj = (object[])obj;
            // The rotation payload is expected to have three elements; only the id array at index
            // 0 and the rotation array at index 1 are read, matched by index as for the center.
            if (arrObj.Length == 3)
            {
                string[] arrObjId = (string[])arrObj[0];
                if (arrObjId.Length > 0)
                {
                    for (int i = 0; i < arrObjId.Length; i++)
                    {
                        if (arrObjId[i] == ObjectId)
                        {
                            IIAVector3[] arrRotation = (IIAVector3[])arrObj[1];
                            if (arrRotation.Length > i)
                            {
                                IIAVector3 rotation = arrRotation[i];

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
        /// 対応して重心位置情報変更を保存する
        /// </summary>
        /// <param name="objID">オブジェクトID情報</param>
        private void SaveChangeInfoCenter(string objID)
        {
            // The object is fetched by id on each save, and its stored center is replaced by a new
            // vector built from the current property values.
            FmpObject profiObject = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (profiObject != null)
            {
                IIAVector3 newCenter = new()
                {
                    X = Utilities.Utilities.GetNumberFloat2(Position_X, 6),
                    Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6),
                    Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6)
                };
                profiObject.ConfigInfo.Center = newCenter;
            }
        }

        /// <summary>
        /// 対応して回転情報変更を保存する
        /// </summary>
        /// <param name="objID">オブジェクトID情報</param>
        private void SaveChangeInfoRotation(string objID)
        {
            // Replaces the stored rotation with a new vector computed from the current rotation
            // properties.
            FmpObject profiObject = (FmpObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (profiObject != null)
            {
                IIAVector3 newRotation = new()
                {
                    X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1),
                    Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1),
                    Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1)
                };

                profiObject.ConfigInfo.Rotation = newRotation;
            }
        }

        /// <summary>
        /// Undo履歴を受け取り、UNDO動作を実行する
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        public override int OnUndoCallback(object recipient, Models.UndoHistory message)
        {
            // Undo entries for other objects, or owned by a page of a different type, return 0 and
            // leave this page unchanged.
            if (message.ObjId != ObjectId || message.OwnerUIParts.GetType() != GetType())
            {
                return 0;
            }

            // Only TransformUndoHistory entries are applied; any other kind of history returns 0.
            if (message is Models.TransformUndoHistory)
            {
                Models.TransformUndoHistory transformUndoHistory = (Models.TransformUndoHistory)message;

                switch (transformUndoHistory.Operate)
                {
                    case Models.TransformOperate.Position:
                        IsInit = true;
                        IIAVector3 iIAVector3;
                        // Undo restores the old vector and any other data type restores the new
                        // one, so a single entry serves both undo and redo.
                        if (message.DataType == HistoryType.Undo)
                        {
                            iIAVector3 = (IIAVector3)transformUndoHistory.OldTransformDate;
                        }
                        else
                        {
                            iIAVector3 = (IIAVector3)transformUndoHistory.NewTransformDate;
                        }

                        Position_X = iIAVector3.X;
                        Position_Y = iIAVector3.Y;
                        Position_Z = iIAVector3.Z;

                        // Notify and save are called directly because IsInit suppresses the
                        // OnPropertyChanged path; isUnitySend is false here, so the value does
                        // reach Unity.
                        NotifyUnityPosition(transformUndoHistory.ObjId);

                        SaveChangeInfoCenter(transformUndoHistory.ObjId);
                        IsInit = false;
                        break;
                    case Models.TransformOperate.Rotation:
                        IsInit = true;
                        if (message.DataType == HistoryType.Undo)
                        {
                            iIAVector3 = (IIAVector3)transformUndoHistory.OldTransformDate;
                        }
                        else
                        {
                            iIAVector3 = (IIAVector3)transformUndoHistory.NewTransformDate;
                        }

                        Rotation_X = iIAVector3.X;
                        Rotation_Y = iIAVector3.Y;
                        Rotation_Z = iIAVector3.Z;

                        NotifyUnityRotation(transformUndoHistory.ObjId);

                        SaveChangeInfoRotation(transformUndoHistory.ObjId);
                        IsInit = false;
                        break;
                }

                // After applying, the object is reselected by sending a one-element id list on the
                // DeviceSelected token, and returning 1 reports the entry as handled.
                List<string> selectID = new List<string>();
                selectID.Add(ObjectId);
                WeakReferenceMessenger.Default.Send(selectID, MessageToken.DeviceSelected);
                return 1;
            }
            return 0;

        }

        /// <summary>
        /// シミュレーションのUndo無効化通知を受け取り、Undo動作の登録を解除する
        /// </summary>
        public void BaseOnDeactivated()
        {
            // Runs when simulation undo is deactivated; the base class undo action is unregistered
            // before UnUIUndoAction is invoked.
            SimUnregisterUndoAction();
            UnUIUndoAction();

        }

        /// <summary>
        /// シミュレーションのUndo有効化通知を受け取り、Undo動作を登録する
        /// </summary>
        public void BaseOnLoad()
        {
            // Reverse of BaseOnDeactivated: the base class undo action is registered before
            // UIUndoAction is invoked.
            SimRegisterUndoAction();
            UIUndoAction();
        }

    }
}
