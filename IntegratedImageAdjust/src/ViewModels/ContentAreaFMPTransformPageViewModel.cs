/*
 * Connects a transform editing page to one selected object, exposing its position, rotation and
 * scale as bindable properties. When the user edits a value, OnPropertyChanged does four things in
 * order: it clamps the scales and spreads a scale change across linked axes, snapshots the old
 * values with CreateTransformUndoHistory, sends the new values through UpdateObjectMsg
 * (NotifyUnity*), writes them into master data (SaveChangeInfo*), and records the new state with
 * AddTransformUndoHistory. Updates that arrive through messenger tokens, loads from master data,
 * and undo or redo replays set the same properties while the inherited IsInit flag is true. That
 * flag makes OnPropertyChanged skip all of that logic, so those updates create no history and are
 * not echoed. The flag isUnitySend also blocks sending while an incoming device update is applied.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaFMPTransformPageViewModel : BasePageViewModel
    {
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Invoked without a null check by BaseOnLoad and BaseOnDeactivated, so both delegates must
        /// be assigned before the SimUndoCommandActivation or SimUndoCommandDeactivate messages
        /// arrive.
        /// </summary>
        public System.Action UIUndoAction = null;
        public System.Action UnUIUndoAction = null;

        [ObservableProperty]
        private bool _isLinkSize;

        /// <summary>
        /// Range properties for the position inputs. The ±500 defaults apply only until the
        /// constructor or a later stage refresh replaces them from the stage's UserCoordinate.
        /// </summary>
        [ObservableProperty]
        private double _position_X_Min = -500.0f;
        [ObservableProperty]
        private double _position_X_Max = 500.0f;
        [ObservableProperty]
        private double _position_X = 0f;

        [ObservableProperty]
        private double _position_Y_Min = -500.0f;
        [ObservableProperty]
        private double _position_Y_Max = 500.0f;
        [ObservableProperty]
        private double _position_Y = 0f;

        [ObservableProperty]
        private double _position_Z_Min = -500.0f;
        [ObservableProperty]
        private double _position_Z_Max = 500.0f;
        [ObservableProperty]
        private double _position_Z = 0f;

        /// <summary>
        /// Rotation has no range properties. Its values are rounded with GetNumberFloat2(value, 1)
        /// before they are sent or saved, unlike position and scale, which use the one-argument
        /// overload.
        /// </summary>
        [ObservableProperty]
        private double _rotation_X = 0f;

        [ObservableProperty]
        private double _rotation_Y = 0f;

        [ObservableProperty]
        private double _rotation_Z = 0f;

        /// <summary>
        /// OnPropertyChanged clamps each scale to the range 0 to the matching MaxScale value, but
        /// only when IsInit is false.
        /// </summary>
        [ObservableProperty]
        private double _scale_X = 1f;

        [ObservableProperty]
        private double _scale_Y = 1f;

        [ObservableProperty]
        private double _scale_Z = 1f;
        /// <summary>
        /// The last accepted scale on each axis. A linked edit adds the difference between the new
        /// value and this value to the other two axes, so these must be resynced whenever scales
        /// are loaded or replayed under IsInit.
        /// </summary>
        private double LastScale_X = 1f;
        private double LastScale_Y = 1f;
        private double LastScale_Z = 1f;

        /// <summary>
        /// Upper clamp bounds for the scales. They stay 0 until UpdateShowData fills them, so a
        /// scale edit handled before that clamps to 0.
        /// </summary>
        [ObservableProperty]
        private double _maxScale_X = 0f;

        [ObservableProperty]
        private double _maxScale_Y = 0f;

        [ObservableProperty]
        private double _maxScale_Z = 0f;

        [ObservableProperty]
        private Brush _solidLinkedIconColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// When true, a scale change on one axis is added to the other two. Changing it outside
        /// IsInit records a StructureProp undo entry and writes the flag to the
        /// ContentsOutlineSimObject.
        /// </summary>
        [ObservableProperty]
        private bool _isSolidLinked = false;

        /// <summary>
        /// True only while an UpdateDeviceConfigInfo* handler runs. The NotifyUnity* methods return
        /// early when it is set, so values that came from the device side are not sent back.
        /// </summary>
        private bool isUnitySend = false;

        /// <summary>
        /// When not null, CheckCanbeClose asks the page that answers SettingExpandPageClose before
        /// allowing the transform page to close.
        /// </summary>
        [ObservableProperty]
        private Uri _expandContent = null;

        public ContentAreaFMPTransformPageViewModel()
        {
            // Setting IsActive runs the OnActivated override, which registers the messenger
            // handlers for this instance.
            if (!IsActive)
            {
                IsActive = true;
            }
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            //ステージ範囲設定
            StageObject stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
            if (stage != null)
            {
                // The range properties are set under IsInit. A name such as "Position_X_Min"
                // yields the prefix "position" in OnPropertyChanged, so without the guard each
                // assignment would create position undo history and send a position update.
                this.IsInit = true;
                // X and Z span ±250 and Y spans ±500, all shifted by the stage's user coordinate.
                // For example, UserCoordinate.X = 100 gives X a range of -350 to 150.
                Position_X_Min = -250 - stage.UserCoordinate.X;
                Position_X_Max = 250 - stage.UserCoordinate.X;
                Position_Y_Min = -500 - stage.UserCoordinate.Y;
                Position_Y_Max = 500 - stage.UserCoordinate.Y;
                Position_Z_Min = -250 - stage.UserCoordinate.Z;
                Position_Z_Max = 250 - stage.UserCoordinate.Z;
                this.IsInit = false;
            }
        }

        /// <summary>
        /// プロパティ更新
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call comes first, so bindings see the change even when IsInit suppresses
            // the logic below.
            base.OnPropertyChanged(e);
            if (!IsInit)
            {
                // Setting IsInit here makes every property assignment in this block, including
                // clamps, linked axes and range refreshes, raise only the base notification and
                // not re-enter this logic.
                IsInit = true;
                //拡大・縮小連動
                if (e.PropertyName == "Scale_X")
                {
                    // Clamp first, so the delta for linked axes is measured from the clamped
                    // value.
                    if (Scale_X < 0)
                    {
                        Scale_X = 0;
                    }
                    else if (Scale_X > MaxScale_X)
                    {
                        Scale_X = MaxScale_X;
                    }
                    if (this.IsSolidLinked)
                    {
                        // Worked example: Scale_X changes from LastScale_X 1.0 to 1.5, so
                        // add_value is 0.5. With LastScale_Y 2.0 and MaxScale_Y 5, Scale_Y becomes
                        // 2.5. With LastScale_Z 4.8 and MaxScale_Z 5, the sum 5.3 is over the
                        // bound, so Scale_Z is clamped to 5.
                        double add_value = Scale_X - LastScale_X;

                        // The test uses LastScale_Y + add_value, but the else branch adds
                        // add_value to the current Scale_Y. The two give the same result only
                        // while Scale_Y equals LastScale_Y.
                        if (LastScale_Y + add_value < 0)
                        {
                            Scale_Y = 0;
                        }
                        else if (LastScale_Y + add_value > MaxScale_Y)
                        {
                            Scale_Y = MaxScale_Y;
                        }
                        else
                        {
                            Scale_Y += add_value;
                        }
                        // Resync after each linked axis so the next edit on Y measures its delta
                        // from the value set here.
                        LastScale_Y = Scale_Y;

                        if (LastScale_Z + add_value < 0)
                        {
                            Scale_Z = 0;
                        }
                        else if (LastScale_Z + add_value > MaxScale_Z)
                        {
                            Scale_Z = MaxScale_Z;
                        }
                        else
                        {
                            Scale_Z += add_value;
                        }
                        LastScale_Z = Scale_Z;
                    }
                    // Record the clamped X as the baseline for the next delta, then tell listeners
                    // on ScaleSelectedUpdate which axis changed.
                    LastScale_X = Scale_X;

                    //選択したオブジェクトサイズ
                    ScaleChange("X");
                }
                else if (e.PropertyName == "Scale_Y")
                {
                    // Mirrors the Scale_X branch: clamp Y, then add its delta to X and Z within
                    // their bounds.
                    if (Scale_Y < 0)
                    {
                        Scale_Y = 0;
                    }
                    else if (Scale_Y > MaxScale_Y)
                    {
                        Scale_Y = MaxScale_Y;
                    }
                    if (this.IsSolidLinked)
                    {
                        double add_value = Scale_Y - LastScale_Y;
                        if (LastScale_X + add_value < 0)
                        {
                            Scale_X = 0;
                        }
                        else if (LastScale_X + add_value > MaxScale_X)
                        {
                            Scale_X = MaxScale_X;
                        }
                        else
                        {
                            Scale_X += add_value;
                        }
                        LastScale_X = Scale_X;

                        if (LastScale_Z + add_value < 0)
                        {
                            Scale_Z = 0;
                        }
                        else if (LastScale_Z + add_value > MaxScale_Z)
                        {
                            Scale_Z = MaxScale_Z;
                        }
                        else
                        {
                            Scale_Z += add_value;
                        }
                        LastScale_Z = Scale_Z;
                    }
                    LastScale_Y = Scale_Y;

                    //選択したオブジェクトサイズ
                    ScaleChange("Y");
                }
                else if (e.PropertyName == "Scale_Z")
                {
                    // Mirrors the Scale_X branch: clamp Z, then add its delta to X and Y within
                    // their bounds.
                    if (Scale_Z < 0)
                    {
                        Scale_Z = 0;
                    }
                    else if (Scale_Z > MaxScale_Z)
                    {
                        Scale_Z = MaxScale_Z;
                    }
                    if (this.IsSolidLinked)
                    {
                        double add_value = Scale_Z - LastScale_Z;

                        if (LastScale_X + add_value < 0)
                        {
                            Scale_X = 0;
                        }
                        else if (LastScale_X + add_value > MaxScale_X)
                        {
                            Scale_X = MaxScale_X;
                        }
                        else
                        {
                            Scale_X += add_value;
                        }

                        LastScale_X = Scale_X;

                        if (LastScale_Y + add_value < 0)
                        {
                            Scale_Y = 0;
                        }
                        else if (LastScale_Y + add_value > MaxScale_Y)
                        {
                            Scale_Y = MaxScale_Y;
                        }
                        else
                        {
                            Scale_Y += add_value;
                        }

                        LastScale_Y = Scale_Y;
                    }
                    LastScale_Z = Scale_Z;

                    //選択したオブジェクトサイズ
                    ScaleChange("Z");
                }
                //プロパティは変更したとき、UNITYへ通知する
                string propertyName = e.PropertyName;
                // Runs for every property name, including the scale names handled above. Names
                // with no underscore, such as "IsSolidLinked" or "ExpandContent", skip the switch
                // below.
                if (!string.IsNullOrEmpty(propertyName))
                {
                    //ステージ範囲設定
                    StageObject stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                    // Stage ranges are refreshed on every handled change so the position bounds
                    // follow any change to the stage's UserCoordinate. These assignments happen
                    // under IsInit, so they do not re-enter.
                    if (stage != null)
                    {
                        Position_X_Min = -250 - stage.UserCoordinate.X;
                        Position_X_Max = 250 - stage.UserCoordinate.X;
                        Position_Y_Min = -500 - stage.UserCoordinate.Y;
                        Position_Y_Max = 500 - stage.UserCoordinate.Y;
                        Position_Z_Min = -250 - stage.UserCoordinate.Z;
                        Position_Z_Max = 250 - stage.UserCoordinate.Z;
                    }
                    propertyName = propertyName.Trim();
                    // The text before the first underscore selects the branch. "Scale_Y" becomes
                    // "scale", "Position_X_Min" becomes "position", and "MaxScale_X" becomes
                    // "maxscale", which falls to default.
                    int index = propertyName.IndexOf("_");
                    if (index > -1)
                    {
                        propertyName = propertyName.Substring(0, index).ToLower();
                        switch (propertyName)
                        {
                            case "position":
                                // Order matters: CreateTransformUndoHistory reads the old values
                                // from master data before SaveChangeInfo* overwrites them, and
                                // AddTransformUndoHistory then reads the new values back. One edit
                                // of X, Y or Z yields one entry holding all three components.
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
                            case "scale":
                                CreateTransformUndoHistory(TransformOperate.Scale);
                                NotifyUnityScale(ObjectId);
                                SaveChangeInfoScale(ObjectId);
                                AddTransformUndoHistory();
                                break;
                            default:
                                break;
                        }
                    }
                }
                try
                {
                    // If e.PropertyName is null, the block above is skipped and propertyName stays
                    // null. This throw is caught just below and only logged, so the handler still
                    // clears IsInit.
                    if (propertyName == null)
                    {
                        throw new InvalidOperationException("ContentAreaFMPTransformPageViewModel.cs OnPropertyChanged strPropertyKey is null");
                    }
                    // propertyName still holds the full name here only because names without an
                    // underscore were not cut down to a prefix.
                    if (propertyName.Equals("IsSolidLinked"))
                    {
                        CreateTransformUndoHistory(TransformOperate.StructureProp);
                        SaveChangeInfoIsSolidLinked(ObjectId);
                        AddTransformUndoHistory();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }

                // Releases the guard taken at the start so the next user edit is handled.
                IsInit = false;
            }
        }

        /// <summary>
        /// アクティブ化された時に呼び出される
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Each handler is keyed by a MessageToken string. OnDeactivated removes exactly these
            // six registrations, so any token added here must also be unregistered there.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter, (o, m) =>
            {
                UpdateDeviceConfigInfoCenter(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation, (o, m) =>
            {
                UpdateDeviceConfigInfoRotation(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale, (o, m) =>
            {
                UpdateDeviceConfigInfoScale(m);
            });
            // These two tokens switch the undo hookup off and on from outside without deactivating
            // the page itself.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                this.BaseOnDeactivated();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandActivation, (o, m) =>
            {
                this.BaseOnLoad();
            });
        }
        /// <summary>
        /// 非アクティブ化されたときに呼び出される
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Unregisters the same type and token pairs that OnActivated registered.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
        }

        /// <summary>
        /// 親クラスOndDectivateメソッド
        /// </summary>
        public void BaseOnDeactivated()
        {
            // Detaches undo handling through the base class, then runs the page-supplied delegate.
            // UnUIUndoAction must not be null.
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }
        /// <summary>
        /// 親クラスOndLoadメソッド
        /// </summary>
        public void BaseOnLoad()
        {
            // Reattaches undo handling through the base class, then runs the page-supplied
            // delegate. UIUndoAction must not be null.
            SimRegisterUndoAction();
            UIUndoAction();
        }

        /// <summary>
        /// アクティブにしているオブジェクトがあったら、拡大・縮小状態を更新する
        /// </summary>
        /// <param name="scale"></param>
        private void ScaleChange(string scale)
        {
            // Sends the axis name ("X", "Y", "Z") or, from InitSizeData, "IsSolidLinked" to
            // listeners on ScaleSelectedUpdate.
            WeakReferenceMessenger.Default.Send(scale, MessageToken.ScaleSelectedUpdate);
        }

        /// <summary>
        /// 編集画面を閉じられるかを返す
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Defaults to true, so the page may close when no expand page is open.
            bool isCanClose = true;
            // Requests for other objects get no reply from this instance.
            if (this.ObjectId != message.ObjectId)
            {
                return;
            }
            if (this.ExpandContent != null)
            {
                // Sends the nested close request for the same ObjectId on a separate task and
                // blocks until it finishes. The reply carried by the returned message decides
                // isCanClose.
                var task = new Task(() =>
                {
                    isCanClose = WeakReferenceMessenger.Default.Send<CloseSubPageRequestMessager<bool>, string>(
                        new CloseSubPageRequestMessager<bool>(this.ObjectId), MessageToken.SettingExpandPageClose);
                });
                task.Start();
                task.Wait();
            }

            // Always replies for a matching ObjectId, with true unless the expand page refused.
            message.Reply(isCanClose);
        }

        /// <summary>
        /// オブジェクト選択変更契機にデータ変更反映
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // Everything loaded here is assigned under IsInit, so showing an object creates no
            // undo history, sends nothing and applies no clamping.
            this.IsInit = true;
            base.UpdateShowData(message);

            // Only ContentsOutlineSimObject instances are loaded. For any other object, or a
            // missing one, the properties keep their previous values.
            BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (obj != null)
            {
                if (obj is ContentsOutlineSimObject)
                {
                    ContentsOutlineSimObject simObj = (ContentsOutlineSimObject)obj;
                    Position_X = simObj.ConfigInfo.Center.X;
                    Position_Y = simObj.ConfigInfo.Center.Y;
                    Position_Z = simObj.ConfigInfo.Center.Z;
                    Rotation_X = simObj.ConfigInfo.Rotation.X;
                    Rotation_Y = simObj.ConfigInfo.Rotation.Y;
                    Rotation_Z = simObj.ConfigInfo.Rotation.Z;
                    //3軸拡大・縮小率の最大値を取得
                    Dictionary<string, float> dicMaxWHD = Utilities.Utilities.getMaxWHD(true);
                    // A "Max" value other than -1 is scaled by √2 for all three axes. For example,
                    // Max 4 gives about 5.657 per axis. When the value is -1, the fixed bounds are
                    // X 10, Y 5, Z 10.
                    if (dicMaxWHD["Max"] != -1)
                    {
                        //外接円の直径＝対角線＝最大値×√２
                        MaxScale_X = dicMaxWHD["Max"] * (float)Math.Sqrt(2);
                        MaxScale_Y = dicMaxWHD["Max"] * (float)Math.Sqrt(2);
                        MaxScale_Z = dicMaxWHD["Max"] * (float)Math.Sqrt(2);
                    }
                    else
                    {
                        //デフォルト値
                        MaxScale_X = 10;
                        MaxScale_Y = 5;
                        MaxScale_Z =10;
                    }
                    // Scales are loaded as stored, without clamping, because IsInit suppresses the
                    // clamp logic.
                    Scale_X = simObj.ConfigInfo.Scaling.X;
                    Scale_Y = simObj.ConfigInfo.Scaling.Y;
                    Scale_Z = simObj.ConfigInfo.Scaling.Z;
                    // Resync the baselines so the first linked edit after loading measures its
                    // delta from the loaded values.
                    LastScale_X = Scale_X;
                    LastScale_Y = Scale_Y;
                    LastScale_Z = Scale_Z;

                    // Set under IsInit, so loading the flag records no StructureProp undo entry.
                    IsSolidLinked = simObj.IsSolidLinked;
                }
            }
            this.IsInit = false;
        }

        private void LoadPositionData(string objID)
        {
            // X and Y are reset silently, and Z is moved to a different value under the guard. The
            // final Z assignment after the guard is released is therefore a real change and runs
            // the position pipeline once, with all three components.
            this.IsInit = true;
            Position_X = 0;
            Position_Y = 0;
            Position_Z = 0.000001f;
            // Only the last assignment raises a handled change, so one undo entry and one update
            // cover the whole reset.
            this.IsInit = false;
            Position_Z = 0;
        }

        private void LoadRotationData(string objID)
        {
            this.IsInit = true;
            Rotation_X = 0;
            Rotation_Y = 0;
            Rotation_Z = 0.00001f;
            this.IsInit = false;
            Rotation_Z = 0;
        }

        private void LoadScalingData(string objID)
        {
            // Same pattern for scale. The final Scale_Z = 1 runs the Scale_Z branch, where
            // clamping and any linked spread use LastScale values that the guarded assignments did
            // not update.
            this.IsInit = true;
            Scale_X = 1;
            Scale_Y = 1;
            Scale_Z = 0.000001f;
            this.IsInit = false;
            Scale_Z = 1;
        }

        private void NotifyUnityPosition(string objID)
        {
            // Suppressed while an incoming device update is being applied, so it is not sent back.
            if (this.isUnitySend)
            {
                return;
            }

            // The vector is built from the current properties, rounded by GetNumberFloat2, and
            // sent for the page's ObjectId rather than objID. The completion callback ignores its
            // result.
            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            IIAVector3 point = new IIAVector3();
            point.X = Utilities.Utilities.GetNumberFloat2(Position_X);
            point.Y = Utilities.Utilities.GetNumberFloat2(Position_Y);
            point.Z = Utilities.Utilities.GetNumberFloat2(Position_Z);
            msg.UpdateConfigInfo_CenterWpf(ObjectId, point, (v) => { });
        }

        private void NotifyUnityRotation(string objID)
        {
            if (this.isUnitySend)
            {
                return;
            }
            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            IIAVector3 rotation = new IIAVector3();
            // Rotation uses the two-argument GetNumberFloat2 overload, matching
            // SaveChangeInfoRotation, so the sent and the saved values are rounded the same way.
            rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
            rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
            rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
            msg.UpdateConfigInfo_RotationWpf(ObjectId, rotation, (v) => { });
        }

        private void NotifyUnityScale(string objID)
        {
            if (this.isUnitySend)
            {
                return;
            }
            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            IIAVector3 scale = new IIAVector3();
            scale.X = Utilities.Utilities.GetNumberFloat2(Scale_X);
            scale.Y = Utilities.Utilities.GetNumberFloat2(Scale_Y);
            scale.Z = Utilities.Utilities.GetNumberFloat2(Scale_Z);
            msg.UpdateConfigInfo_ScaleWpf(ObjectId, scale, (v) => { });
        }

        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            // Both flags stay set for the whole handler: IsInit blocks undo history and the
            // OnPropertyChanged pipeline, and isUnitySend blocks any echo.
            this.isUnitySend = true;
            IsInit = true;
            // Expected payload: an object[] of exactly two items, a string[] of ids and an
            // IIAVector3[] of centers. Other lengths are ignored.
            object[] objs = (object[])obj;
            if (objs.Length == 2)
            {
                string[] ids = (string[])objs[0];
                // Only the first id and the first vector are used, and only when that id is the
                // object this page shows.
                if (ids.Length > 0 && ids[0] == this.ObjectId)
                {
                    IIAVector3[] centers = (IIAVector3[])objs[1];
                    if (centers.Length > 0)
                    {
                        //ステージ範囲設定
                        StageObject stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                        // Refreshes the position bounds before applying the new centre, as the
                        // user-edit path does.
                        if (stage != null)
                        {
                            Position_X_Min = -250 - stage.UserCoordinate.X;
                            Position_X_Max = 250 - stage.UserCoordinate.X;
                            Position_Y_Min = -500 - stage.UserCoordinate.Y;
                            Position_Y_Max = 500 - stage.UserCoordinate.Y;
                            Position_Z_Min = -250 - stage.UserCoordinate.Z;
                            Position_Z_Max = 250 - stage.UserCoordinate.Z;
                        }
                        IIAVector3 center = centers[0];
                        Position_X = center.X;
                        Position_Y = center.Y;
                        Position_Z = center.Z;
                        // Master data is updated directly, because the suppressed
                        // OnPropertyChanged does not save.
                        SaveChangeInfoCenter(this.ObjectId);
                    }
                }
            }
            IsInit = false;
            this.isUnitySend = false;
        }

        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            this.isUnitySend = true;
            IsInit = true;
            object[] objs = (object[])obj;
            // The rotation payload must have three items. Only the first two, the ids and the
            // vectors, are read.
            if (objs.Length == 3)
            {
                string[] ids = (string[])objs[0];
                if (ids.Length > 0 && ids[0] == this.ObjectId)
                {
                    IIAVector3[] rotations = (IIAVector3[])objs[1];
                    if (rotations.Length > 0)
                    {
                        IIAVector3 rotation = rotations[0];
                        Rotation_X = rotation.X;
                        Rotation_Y = rotation.Y;
                        Rotation_Z = rotation.Z;
                        SaveChangeInfoRotation(this.ObjectId);
                    }
                }
            }
            IsInit = false;
            this.isUnitySend = false;
        }

        private void UpdateDeviceConfigInfoScale(object obj)
        {
            this.isUnitySend = true;
            IsInit = true;
            object[] objs = (object[])obj;
            if (objs.Length == 2)
            {
                string[] ids = (string[])objs[0];
                if (ids.Length > 0 && ids[0] == this.ObjectId)
                {
                    IIAVector3[] scales = (IIAVector3[])objs[1];
                    if (scales.Length > 0)
                    {
                        IIAVector3 scale = scales[0];
                        Scale_X = scale.X;
                        Scale_Y = scale.Y;
                        Scale_Z = scale.Z;
                        // Resync the baselines so a later linked edit measures its delta from the
                        // device-supplied scale.
                        LastScale_X = Scale_X;
                        LastScale_Y = Scale_Y;
                        LastScale_Z = Scale_Z;
                        SaveChangeInfoScale(this.ObjectId);
                    }
                }
            }
            IsInit = false;
            this.isUnitySend = false;
        }

        private void SaveChangeInfoCenter(string objID)
        {
            // Writes the rounded current position into the object's ConfigInfo as a new vector. A
            // null lookup is skipped silently.
            GeneralObject obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                IIAVector3 point = new IIAVector3();
                point.X = Utilities.Utilities.GetNumberFloat2(Position_X);
                point.Y = Utilities.Utilities.GetNumberFloat2(Position_Y);
                point.Z = Utilities.Utilities.GetNumberFloat2(Position_Z);
                // CreateTransformUndoHistory and AddTransformUndoHistory read this same
                // ConfigInfo.Center, so the old and new undo snapshots reflect exactly what is
                // saved here.
                obj.ConfigInfo.Center = point;
            }
        }

        private void SaveChangeInfoRotation(string objID)
        {
            GeneralObject obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                IIAVector3 rotation = new IIAVector3();
                rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
                rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
                rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
                obj.ConfigInfo.Rotation = rotation;
            }
        }

        private void SaveChangeInfoScale(string objID)
        {
            GeneralObject obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                IIAVector3 scale = new IIAVector3();
                scale.X = Utilities.Utilities.GetNumberFloat2(Scale_X);
                scale.Y = Utilities.Utilities.GetNumberFloat2(Scale_Y);
                scale.Z = Utilities.Utilities.GetNumberFloat2(Scale_Z);
                obj.ConfigInfo.Scaling = scale;
            }
        }

        private void SaveChangeInfoIsSolidLinked(string objID)
        {
            // The object is cast to ContentsOutlineSimObject, the only type that carries
            // IsSolidLinked.
            ContentsOutlineSimObject obj = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                obj.IsSolidLinked = IsSolidLinked;
            }
        }

        [RelayCommand]
        public void InitPositionData(object obj)
        {
            // Components already at 0 are first moved to -1 under the guard. The observable
            // setters raise a change only when the value differs, so this ensures the final
            // Position_Z = 0 is a real change.
            this.IsInit = true;
            if (Position_X == 0)
            {
                Position_X = -1;
            }
            if (Position_Y == 0)
            {
                Position_Y = -1;
            }
            if (Position_Z == 0)
            {
                Position_Z = -1;
            }
            // X and Y reach 0 silently. Only the Z assignment after IsInit is cleared runs the
            // pipeline, producing one undo entry and one update that carry all three zeros.
            Position_X = 0;
            Position_Y = 0;
            this.IsInit = false;
            Position_Z = 0;
        }

        [RelayCommand]
        public void InitRotationData(object obj)
        {
            // Same reset pattern as InitPositionData, applied to rotation.
            this.IsInit = true;
            if (Rotation_X == 0)
            {
                Rotation_X = -1;
            }
            if (Rotation_Y == 0)
            {
                Rotation_Y = -1;
            }
            if (Rotation_Z == 0)
            {
                Rotation_Z = -1;
            }
            Rotation_X = 0;
            Rotation_Y = 0;
            this.IsInit = false;
            Rotation_Z = 0;
        }

        [RelayCommand]
        public void InitSizeData(object obj)
        {
            // Scales already at 1 are moved to -1 under the guard so the final Scale_Z = 1 counts
            // as a change. The temporary -1 is never clamped because the guard is held.
            this.IsInit = true;
            if (Scale_X == 1)
            {
                Scale_X = -1;
            }
            if (Scale_Y == 1)
            {
                Scale_Y = -1;
            }
            if (Scale_Z == 1)
            {
                Scale_Z = -1;
            }
            // Clearing the link under IsInit records no StructureProp entry and ensures that the
            // final Scale_Z change is not spread to X and Y.
            this.IsSolidLinked = false; //リンクは解除する
            Scale_X = 1;
            Scale_Y = 1;
            // Only this last assignment is handled: it clamps Z against MaxScale_Z, records one
            // scale undo entry and sends X, Y and Z together.
            this.IsInit = false;
            Scale_Z = 1;
            //拡大・縮小状態を更新する
            ScaleChange("IsSolidLinked");
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            //ページを表示する際にキーの押下判定を有効にする
            if (!this.IsActive)
            {
                // Activating under IsInit keeps the IsActive change notification out of the
                // transform pipeline, while still running OnActivated to register the handlers.
                this.IsInit = true;
                this.IsActive = true;
                this.IsInit = false;
            }
            // Records this page as index 0 in CommonGlobal, then reloads the displayed values for
            // the current ObjectId.
            CommonGlobal.Sim_LastPageIndex = 0;
            UpdateShowData(ObjectId);
        }
        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }

        /// <summary>
        /// override:検索した結果により、対象表示する
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            //選択したものは自分でなくて、また、TransferControlでなくても、無視する
            if (message.ObjId != this.ObjectId
                || message.OwnerUIParts.GetType() != this.GetType())
            {
                // Returns 0 for entries that belong to another object or were created by a
                // different page type.
                return 0;
            }
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory undoHistory = (TransformUndoHistory)message;
                switch (undoHistory.Operate)
                {
                    case TransformOperate.Position:
                        this.IsInit = true;
                        IIAVector3 position;
                        // Undo applies the snapshot taken before the change, and any other
                        // DataType applies the one taken after it.
                        if (message.DataType == HistoryType.Undo)
                        {
                            position = (IIAVector3)undoHistory.OldTransformDate;
                        }
                        else
                        {
                            position = (IIAVector3)undoHistory.NewTransformDate;
                        }
                        // Assigned under IsInit so that replaying does not create a new undo
                        // entry. The Notify and Save calls then push the values out and into
                        // master data explicitly.
                        Position_X = position.X;
                        Position_Y = position.Y;
                        Position_Z = position.Z;
                        NotifyUnityPosition(undoHistory.ObjId);
                        SaveChangeInfoCenter(undoHistory.ObjId);
                        this.IsInit = false;
                        break;
                    case TransformOperate.Rotation:
                        this.IsInit = true;
                        IIAVector3 rotation;
                        if (message.DataType == HistoryType.Undo)
                        {
                            rotation = (IIAVector3)undoHistory.OldTransformDate;
                        }
                        else
                        {
                            rotation = (IIAVector3)undoHistory.NewTransformDate;
                        }
                        Rotation_X = rotation.X;
                        Rotation_Y = rotation.Y;
                        Rotation_Z = rotation.Z;
                        NotifyUnityRotation(undoHistory.ObjId);
                        SaveChangeInfoRotation(undoHistory.ObjId);
                        this.IsInit = false;
                        break;
                    case TransformOperate.Scale:
                        this.IsInit = true;
                        IIAVector3 scale;
                        if (message.DataType == HistoryType.Undo)
                        {
                            scale = (IIAVector3)undoHistory.OldTransformDate;
                        }
                        else
                        {
                            scale = (IIAVector3)undoHistory.NewTransformDate;
                        }
                        Scale_X = scale.X;
                        Scale_Y = scale.Y;
                        Scale_Z = scale.Z;
                        // Resync the baselines so a linked edit after undo or redo measures its
                        // delta from the replayed scale.
                        LastScale_X = Scale_X;
                        LastScale_Y = Scale_Y;
                        LastScale_Z = Scale_Z;
                        NotifyUnityScale(undoHistory.ObjId);
                        SaveChangeInfoScale(undoHistory.ObjId);
                        this.IsInit = false;
                        break;
                    case TransformOperate.StructureProp:
                        // Restores only the link flag and writes it back to the
                        // ContentsOutlineSimObject.
                        this.IsInit = true;
                        if (message.DataType == HistoryType.Undo)
                        {
                            IsSolidLinked = (bool)undoHistory.OldTransformDate;
                        }
                        else
                        {
                            IsSolidLinked = (bool)undoHistory.NewTransformDate;
                        }
                        SaveChangeInfoIsSolidLinked(undoHistory.ObjId);
                        this.IsInit = false;
                        break;
                    case TransformOperate.PositionScale:
                        // Restores position and scale together from one ConfigInformation
                        // snapshot, then sends and saves both.
                        this.IsInit = true;
                        ConfigInformation configInfo = null;
                        if (message.DataType == HistoryType.Undo)
                        {
                            configInfo = (ConfigInformation)undoHistory.OldTransformDate;

                        }
                        else
                        {
                            configInfo = (ConfigInformation)undoHistory.NewTransformDate;
                        }
                        Position_X = configInfo.Center.X;
                        Position_Y = configInfo.Center.Y;
                        Position_Z = configInfo.Center.Z;
                        Scale_X = configInfo.Scaling.X;
                        Scale_Y = configInfo.Scaling.Y;
                        Scale_Z = configInfo.Scaling.Z;
                        LastScale_X = Scale_X;
                        LastScale_Y = Scale_Y;
                        LastScale_Z = Scale_Z;
                        NotifyUnityPosition(undoHistory.ObjId);
                        NotifyUnityScale(undoHistory.ObjId);
                        SaveChangeInfoCenter(undoHistory.ObjId);
                        SaveChangeInfoScale(undoHistory.ObjId);
                        this.IsInit = false;
                        break;
                    default:
                        break;
                }
                // After any transform replay, the object is announced on DeviceSelected as a
                // one-element id list.
                List<string> values = new List<string>();
                values.Add(this.ObjectId);
                WeakReferenceMessenger.Default.Send<List<string>, string>(values, MessageToken.DeviceSelected);
                // Returns 1 for any TransformUndoHistory addressed to this page, including an
                // Operate value with no case.
                return 1;
            }
            // Entries that match this page but are not TransformUndoHistory are not handled and
            // return 0.
            return 0;
        }
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo is locked, returns without replacing undoHistory. AddTransformUndoHistory
            // checks the same lock, so nothing is recorded.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            // OwnerUIParts is set to this instance. OnUndoCallback later compares its type to
            // route replays back to this kind of page.
            this.undoHistory = new TransformUndoHistory();
            this.undoHistory.ObjId = ObjectId;
            this.undoHistory.OwnerUIParts = this;
            this.undoHistory.Operate = operate;
            GeneralObject baseObj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            // A missing object clears undoHistory, which makes the following
            // AddTransformUndoHistory a no-op.
            if(baseObj == null)
            {
                this.undoHistory = null;
                return;
            }
            switch (operate)
            {
                case TransformOperate.Position:
                    // The values are copied into new vectors, so the snapshot does not share the
                    // instance that SaveChangeInfo* later replaces.
                    IIAVector3 position = new IIAVector3();
                    position.X = baseObj.ConfigInfo.Center.X;
                    position.Y = baseObj.ConfigInfo.Center.Y;
                    position.Z = baseObj.ConfigInfo.Center.Z;
                    this.undoHistory.OldTransformDate = position;
                    break;
                case TransformOperate.Rotation:
                    IIAVector3 rotation = new IIAVector3();
                    rotation.X = baseObj.ConfigInfo.Rotation.X;
                    rotation.Y = baseObj.ConfigInfo.Rotation.Y;
                    rotation.Z = baseObj.ConfigInfo.Rotation.Z;
                    this.undoHistory.OldTransformDate = rotation;
                    break;
                case TransformOperate.Scale:
                    IIAVector3 scale = new IIAVector3();
                    scale.X = baseObj.ConfigInfo.Scaling.X;
                    scale.Y = baseObj.ConfigInfo.Scaling.Y;
                    scale.Z = baseObj.ConfigInfo.Scaling.Z;
                    this.undoHistory.OldTransformDate = scale;
                    break;
                // The cast assumes the object is a ContentsOutlineSimObject. This is the only case
                // that stores a bool rather than a vector or ConfigInformation.
                case TransformOperate.StructureProp:
                    ContentsOutlineSimObject outline = (ContentsOutlineSimObject)baseObj;
                    this.undoHistory.OldTransformDate = outline.IsSolidLinked;
                    break;
                // Captures centre and scaling together in one ConfigInformation, matching the
                // PositionScale replay in OnUndoCallback.
                case TransformOperate.PositionScale:
                    ConfigInformation config = new ConfigInformation();
                    IIAVector3 positionscale = new IIAVector3();
                    positionscale.X = baseObj.ConfigInfo.Center.X;
                    positionscale.Y = baseObj.ConfigInfo.Center.Y;
                    positionscale.Z = baseObj.ConfigInfo.Center.Z;
                    config.Center = positionscale;
                    IIAVector3 scalePosition = new IIAVector3();
                    scalePosition.X = baseObj.ConfigInfo.Scaling.X;
                    scalePosition.Y = baseObj.ConfigInfo.Scaling.Y;
                    scalePosition.Z = baseObj.ConfigInfo.Scaling.Z;
                    config.Scaling = scalePosition;
                    this.undoHistory.OldTransformDate = config;
                    break;
                default:
                    break;
            }
        }

        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            // Null when no snapshot was started or when the object was missing at snapshot time.
            if (undoHistory == null)
            {
                return;
            }
            // Reads the state after the change. It must run after SaveChangeInfo*, or the new
            // snapshot would equal the old one.
            GeneralObject baseObj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            switch (undoHistory.Operate)
            {
                case TransformOperate.Position:
                    IIAVector3 position = new IIAVector3();
                    position.X = baseObj.ConfigInfo.Center.X;
                    position.Y = baseObj.ConfigInfo.Center.Y;
                    position.Z = baseObj.ConfigInfo.Center.Z;
                    this.undoHistory.NewTransformDate = position;
                    // The entry is pushed to UndoUtils only once both its old and new snapshots
                    // are set. Operate values with no case here are never added.
                    UndoUtils.Add(this.undoHistory);
                    break;
                case TransformOperate.Rotation:
                    IIAVector3 rotation = new IIAVector3();
                    rotation.X = baseObj.ConfigInfo.Rotation.X;
                    rotation.Y = baseObj.ConfigInfo.Rotation.Y;
                    rotation.Z = baseObj.ConfigInfo.Rotation.Z;
                    this.undoHistory.NewTransformDate = rotation;
                    UndoUtils.Add(this.undoHistory);
                    break;
                case TransformOperate.Scale:
                    IIAVector3 scale = new IIAVector3();
                    scale.X = baseObj.ConfigInfo.Scaling.X;
                    scale.Y = baseObj.ConfigInfo.Scaling.Y;
                    scale.Z = baseObj.ConfigInfo.Scaling.Z;
                    this.undoHistory.NewTransformDate = scale;
                    UndoUtils.Add(this.undoHistory);
                    break;
                case TransformOperate.StructureProp:
                    ContentsOutlineSimObject outline = (ContentsOutlineSimObject)baseObj;
                    this.undoHistory.NewTransformDate = outline.IsSolidLinked;
                    UndoUtils.Add(this.undoHistory);
                    break;
                case TransformOperate.PositionScale:
                    ConfigInformation config = new ConfigInformation();
                    IIAVector3 positionscale = new IIAVector3();
                    positionscale.X = baseObj.ConfigInfo.Center.X;
                    positionscale.Y = baseObj.ConfigInfo.Center.Y;
                    positionscale.Z = baseObj.ConfigInfo.Center.Z;
                    config.Center = positionscale;
                    IIAVector3 scalePosition = new IIAVector3();
                    scalePosition.X = baseObj.ConfigInfo.Scaling.X;
                    scalePosition.Y = baseObj.ConfigInfo.Scaling.Y;
                    scalePosition.Z = baseObj.ConfigInfo.Scaling.Z;
                    config.Scaling = scalePosition;
                    this.undoHistory.NewTransformDate = config;
                    UndoUtils.Add(this.undoHistory);
                    break;
                default:
                    break;
            }
        }
    }
}
