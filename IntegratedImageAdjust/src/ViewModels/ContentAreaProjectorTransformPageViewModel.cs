/*
 * Backs the transform page for one content-area object. The page edits position, rotation, flat
 * scale, the cylinder or sphere shape values and the inner or outer surface. User edits arrive
 * through OnPropertyChanged. It clamps the flat scale axes and can link them, then for each change
 * takes an undo snapshot from the master-data object, sends the new value to Unity through
 * UpdateObjectMsg, writes the value back to the master-data object and records the finished
 * history entry. Values pushed from other views arrive as messenger payloads. They are applied
 * with IsInit and isUnitySend set, so they update the master object without echoing to Unity or
 * adding history. OnUndoCallback replays stored snapshots the same way, and IsInit is the shared
 * guard that limits property changes to refreshing bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System.Windows.Media;
using System.Windows;
using GarvoLio.Data;
using LorviZa.Common;
using IIAController.Controller;
using System.Threading.Tasks;

using LorviZa.Models;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorTransformPageViewModel : BasePageViewModel
    {
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Holds whatever MasterDataManager returns for ObjectId at construction. It is only used
        /// to test whether that object is a ContentsOutlineSimObject.
        /// </summary>
        private BaseObject baseObject;
        /// <summary>
        /// Set only when the master object is a ContentsOutlineSimObject, and replaced on every
        /// UpdateShowData. NotifyUnityFlatCircle writes shape and scaling values straight into this
        /// instance before sending it to Unity.
        /// </summary>
        private ContentsOutlineSimObject generalObject;         // ContentArea情報を保持する
        /// <summary>
        /// Created in the constructor only when the object has no projector layout, meaning a null
        /// or empty list, or a first entry with no device ids. Its presence decides which branch
        /// the NotifyUnityFlatCircle callback takes.
        /// </summary>
        private ContentAreaProjectorLayoutPageViewModel contentAreaProjectorLayoutPageViewModel;


        /// <summary>
        /// UIUndoAction is invoked by BaseOnLoad and UnUIUndoAction by BaseOnDeactivated, both
        /// without a null check. The owner must assign both before the SimUndoCommand messages can
        /// arrive, or the call throws.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;

        /// <summary>
        /// リンクサイズ状態
        /// </summary>
        [ObservableProperty]
        private bool _isLinkSize;

        #region 表示制御
        /// <summary>
        /// 平面型のセレクターの状態
        /// </summary>
        [ObservableProperty]
        private bool _isFlatType = true;

        /// <summary>
        /// 球体型のセレクターの状態
        /// </summary>
        [ObservableProperty]
        private bool _isCircleType;

        #endregion
        #region クランプ値

        #region 位置の値保存用
        /// <summary>
        /// Position limits start at plus or minus 500 on every axis. The constructor and later
        /// updates replace them with ranges shifted by the stage's user coordinate.
        /// </summary>
        [ObservableProperty]
        private double _position_X;

        [ObservableProperty]
        private double _position_X_Min = -500;
        [ObservableProperty]
        private double _position_X_Max = 500;

        [ObservableProperty]
        private double _position_Y;

        [ObservableProperty]
        private double _position_Y_Min = -500;
        [ObservableProperty]
        private double _position_Y_Max = 500;

        [ObservableProperty]
        private double _position_Z;

        [ObservableProperty]
        private double _position_Z_Min =  -500;
        [ObservableProperty]
        private double _position_Z_Max = 500;
        #endregion

        #region 回転の値保存用
        /// <summary>
        /// Rotations have no clamps here. They are only passed through GetNumberFloat2 with
        /// argument 1 before being sent or saved.
        /// </summary>
        [ObservableProperty]
        private double _rotation_Z;
        [ObservableProperty]
        private double _rotation_X;
        [ObservableProperty]
        private double _rotation_Y;


        #endregion

        #region 最大サイズ対プロジェクターサイズ
        //平面型
        [ObservableProperty]
        private double _flatScale_X = 1;
        [ObservableProperty]
        private double _flatScale_Y = 1;
        [ObservableProperty]
        private double _flatScale_Z = 1;
        /// <summary>
        /// Each axis value as of the last handled change. When IsSolidLinked is set, the edited
        /// axis's delta is measured from this baseline. Every path that sets the scale from outside
        /// must resync these fields, or the next linked edit jumps.
        /// </summary>
        private double LastFlatScale_X = 1;
        private double LastFlatScale_Y = 1;
        private double LastFlatScale_Z = 1;


        /// <summary>
        /// Upper clamps for the flat scale axes. UpdateShowData derives them from
        /// Utilities.getMaxWHD. The defaults of 1 apply until a page load happens.
        /// </summary>
        [ObservableProperty]
        private double _maxFlatScale_X = 1;
        [ObservableProperty]
        private double _maxFlatScale_Y = 1;
        [ObservableProperty]
        private double _maxFlatScale_Z = 1;


        //円球
        [ObservableProperty]
        private double _circleHeight = 1;
        [ObservableProperty]
        private double _circleRadius = 0.5;
        [ObservableProperty]
        private double _circleAngle = 360;

        private double LastCircleScale_Height = 1;
        private double LastCircleScale_Radius = 0.5;
        private double LastCircleScale_Angle = 360;

        /// <summary>
        /// Circle maxima set in UpdateShowData. OnPropertyChanged does not clamp CircleHeight,
        /// CircleRadius or CircleAngle against them.
        /// </summary>
        [ObservableProperty]
        private double _maxCircleScale_Height = 1;
        [ObservableProperty]
        private double _maxCircleScale_Radius = 0.5;
        [ObservableProperty]
        private double _maxCircleScale_Angle = 360;
        #endregion

        /// <summary>
        /// 内側表面
        /// </summary>
        [ObservableProperty]
        private bool _isInnerType = true;

        /// <summary>
        /// 外側表面
        /// </summary>
        [ObservableProperty]
        private bool _isOuterType;

        /// <summary>
        /// 平面型の設定可能状態
        /// </summary>
        [ObservableProperty]
        private bool _isSizeFlatEnabled = true;
        /// <summary>
        /// 球体型の設定可能状態
        /// </summary>
        [ObservableProperty]
        private bool _isSizeCircleEnabled = false;

        /// <summary>
        /// 球体設定の設定可能状態
        /// </summary>
        [ObservableProperty]
        private bool _isCircleSettingEnabled = false;
        #endregion


        #region Expander
        /// <summary>
        /// When non-null, CheckCanbeClose also asks the expander sub-page whether it may close, and
        /// uses that answer.
        /// </summary>
        [ObservableProperty]
        private Uri _expandContent;
        [ObservableProperty]
        private Visibility _isShowScale = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility _isShowRotationSetting = Visibility.Collapsed;
        
        [ObservableProperty]
        private Visibility _isShowScaleZ = Visibility.Collapsed;
        #endregion

        /// <summary>
        /// ソリッドリンク状態
        /// </summary>
        [ObservableProperty]
        private bool _isSolidLinked;
        [ObservableProperty]
        private System.Windows.Media.Brush _solidLinkedIconColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// While true, every NotifyUnity* method returns at once. It is raised only while applying
        /// values that came from other views, so those values are not sent back to Unity.
        /// </summary>
        private bool isUnitySend;

        /// <summary>
        /// Activates the recipient and loads the object for ObjectId. It then computes position
        /// limits from the first stage and decides whether a local layout view model is needed. A
        /// missing or non-ContentsOutlineSimObject object is logged, not rethrown, and the page is
        /// left with default limits.
        /// </summary>
        public ContentAreaProjectorTransformPageViewModel()
        {
            // Setting IsActive runs OnActivated, which registers all messenger handlers, so the
            // page receives messages from construction on.
            if (!IsActive)
            {
                IsActive = true;
            }

            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            baseObject = MasterDataManager.Default.GetObject(ObjectId);
            if (baseObject is ContentsOutlineSimObject)
            {
                generalObject = (ContentsOutlineSimObject)baseObject;
            }
            try { 
            if (generalObject != null)
            {
                StageObject stageObject = MasterDataManager.Default.StageList(true)[0];
                if (stageObject != null)
                {
                    // IsInit is raised so the six limit assignments only refresh bindings and do
                    // not enter the OnPropertyChanged logic.
                    IsInit = true;
                    // Worked example: UserCoordinate (10, 0, -20) gives X from -260 to 240, Y from
                    // -500 to 500 and Z from -230 to 270. X and Z span 500 units and Y spans 1000.
                    Position_X_Min = -250 - stageObject.UserCoordinate.X;
                    Position_X_Max = 250 - stageObject.UserCoordinate.X;

                    Position_Y_Min = -500 - stageObject.UserCoordinate.Y;
                    Position_Y_Max = 500 - stageObject.UserCoordinate.Y;

                    Position_Z_Min = -250 - stageObject.UserCoordinate.Z;
                    Position_Z_Max = 250 - stageObject.UserCoordinate.Z;
                    IsInit = false;
                }

                    // Records this object as the last one shown in the simulation page; the value
                    // is kept in a global.
                    CommonGlobal.Sim_lastObjectId = ObjectId;
                    // Short-circuit order matters. Count() on the list runs only once the list is
                    // known to be non-null, and index 0 is read only when the list has at least
                    // one entry.
                    if (generalObject.PjLayoutInfo.PjLayoutList == null || generalObject.PjLayoutInfo.PjLayoutList.Count() <= 0 || generalObject.PjLayoutInfo.PjLayoutList[0].DevicseID.Count() <= 0)
                {
                    contentAreaProjectorLayoutPageViewModel = new ContentAreaProjectorLayoutPageViewModel();
                }
            }
            else
            {
                // Thrown only to reach the catch below, which logs it. The constructor therefore
                // completes even without a usable object.
                throw new InvalidOperationException("ContentAreaProjectorTransformPageViewModel.cs ContentAreaProjectorTransformPageViewModel generalObject is null");
            }
            }catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

        }


        /// <summary>
        /// Central change handler. base.OnPropertyChanged runs first, so bindings always see the
        /// new value, including the values this method then clamps or links. The rest runs only
        /// when IsInit is false. It raises IsInit for its own duration, so its nested property
        /// writes do not recurse.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (!IsInit)
            {


                string strPropertyKey;
                // Every property write from here until IsInit is reset raises PropertyChanged for
                // the UI only. This is what lets the clamp and link steps set sibling properties
                // safely.
                IsInit = true;

                // The three FlatScale branches mirror each other. Each clamps its own axis to the
                // range 0 to the axis maximum, then applies the link if set, then stores the
                // baseline and announces the axis.
                if (e.PropertyName == "FlatScale_X")
                {
                    // Clamping writes the property again. Because IsInit is true, the UI is
                    // corrected without a second pass through this handler.
                    if (FlatScale_X < 0)
                    {
                        FlatScale_X = 0;
                    }
                    else if (FlatScale_X > MaxFlatScale_X)
                    {
                        FlatScale_X = MaxFlatScale_X;
                    }
                    // With linking on, the other two axes move by the same amount as this one,
                    // each clamped separately. The other axes are not scaled proportionally.
                    if (IsSolidLinked)
                    {
                        // Worked example: LastFlatScale_X is 1 and X becomes 1.5, so dif is 0.5.
                        // With LastFlatScale_Y at 1.2 and MaxFlatScale_Y at 10, Y becomes 1.7.
                        // With MaxFlatScale_Y at 1.5, Y stops at 1.5. A dif of -2 from a baseline
                        // of 1.2 gives 0.
                        var dif = FlatScale_X - LastFlatScale_X;
                        if (LastFlatScale_Y + dif < 0)
                        {
                            FlatScale_Y = 0;
                        }
                        else if (LastFlatScale_Y + dif > MaxFlatScale_Y)
                        {
                            FlatScale_Y = MaxFlatScale_Y;
                        }
                        else
                        {
                            FlatScale_Y = FlatScale_Y + dif;
                        }
                        // The baseline of each linked axis is updated right away. A later edit of
                        // that axis then measures its delta from the linked value.
                        LastFlatScale_Y = FlatScale_Y;

                        if (LastFlatScale_Z + dif < 0)
                        {
                            FlatScale_Z = 0;
                        }
                        else if (LastFlatScale_Z + dif > MaxFlatScale_Z)
                        {
                            FlatScale_Z = MaxFlatScale_Z;
                        }
                        else
                        {
                            FlatScale_Z = FlatScale_Z + dif;
                        }
                        LastFlatScale_Z = FlatScale_Z;
                    }
                    // The baseline is stored after clamping, so the next delta starts from the
                    // value actually shown.
                    LastFlatScale_X = FlatScale_X;
                    // Tells listeners on FlatScaleSelectedUpdate which axis the user changed, as
                    // the letter "X", "Y" or "Z".
                    ScaleChange("X");
                }
                else if (e.PropertyName == "FlatScale_Y")
                {
                    if (FlatScale_Y < 0)
                    {
                        FlatScale_Y = 0;
                    }
                    else if (FlatScale_Y > MaxFlatScale_Y)
                    {
                        FlatScale_Y = MaxFlatScale_Y;
                    }
                    if (IsSolidLinked)
                    {
                        var dif = FlatScale_Y - LastFlatScale_Y;
                        if (LastFlatScale_X + dif < 0)
                        {
                            FlatScale_X = 0;
                        }
                        else if (LastFlatScale_X + dif > MaxFlatScale_X)
                        {
                            FlatScale_X = MaxFlatScale_X;
                        }
                        else
                        {
                            FlatScale_X = FlatScale_X + dif;
                        }
                        LastFlatScale_X = FlatScale_X;

                        if (LastFlatScale_Z + dif < 0)
                        {
                            FlatScale_Z = 0;
                        }
                        else if (LastFlatScale_Z + dif > MaxFlatScale_Z)
                        {
                            FlatScale_Z = MaxFlatScale_Z;
                        }
                        else
                        {
                            FlatScale_Z = FlatScale_Z + dif;
                        }
                        LastFlatScale_Z = FlatScale_Z;
                    }
                    LastFlatScale_Y = FlatScale_Y;
                    ScaleChange("Y");
                }
                else if (e.PropertyName == "FlatScale_Z")
                {
                    if (FlatScale_Z < 0)
                    {
                        FlatScale_Z = 0;
                    }
                    else if (FlatScale_Z > MaxFlatScale_Z)
                    {
                        FlatScale_Z = MaxFlatScale_Z;
                    }
                    if (IsSolidLinked)
                    {
                        var dif = FlatScale_Z - LastFlatScale_Z;
                        if (LastFlatScale_X + dif < 0)
                        {
                            FlatScale_X = 0;
                        }
                        else if (LastFlatScale_X + dif > MaxFlatScale_X)
                        {
                            FlatScale_X = MaxFlatScale_X;
                        }
                        else
                        {
                            FlatScale_X = FlatScale_X + dif;
                        }
                        LastFlatScale_X = FlatScale_X;

                        if (LastFlatScale_Y + dif < 0)
                        {
                            FlatScale_Y = 0;
                        }
                        else if (LastFlatScale_Y + dif > MaxFlatScale_Y)
                        {
                            FlatScale_Y = MaxFlatScale_Y;
                        }
                        else
                        {
                            FlatScale_Y = FlatScale_Y + dif;
                        }
                        LastFlatScale_Y = FlatScale_Y;
                    }
                    LastFlatScale_Z = FlatScale_Z;
                    ScaleChange("Z");
                }
                // From here on, every named property change runs, including the FlatScale ones
                // handled above. The key picks the undo and Unity path.
                strPropertyKey = e.PropertyName;

                if (!string.IsNullOrEmpty(strPropertyKey))
                {
                    // The position limits are recomputed from the first stage on every handled
                    // change. Stage coordinates changed elsewhere are therefore reflected without
                    // reloading the page.
                    StageObject stageObject = MasterDataManager.Default.StageList(true)[0];
                    if (stageObject != null)
                    {
                        Position_X_Min = -250 - stageObject.UserCoordinate.X;
                        Position_X_Max = 250 - stageObject.UserCoordinate.X;

                        Position_Y_Min = -500 - stageObject.UserCoordinate.Y;
                        Position_Y_Max = 500 - stageObject.UserCoordinate.Y;

                        Position_Z_Min = -250 - stageObject.UserCoordinate.Z;
                        Position_Z_Max = 250 - stageObject.UserCoordinate.Z;
                    }
                    // Only names with an underscore enter the first switch, which uses the
                    // lowercased prefix before the first underscore. For example "Position_Z"
                    // becomes "position" and "FlatScale_Y" becomes "flatscale". A limit name such
                    // as "Position_X_Min" also maps to "position".
                    strPropertyKey = strPropertyKey.Trim();
                    int first_idx = strPropertyKey.IndexOf("_");
                    if (first_idx > -1)
                    {
                        strPropertyKey = strPropertyKey.Substring(0, first_idx).ToLower();
                        switch (strPropertyKey)
                        {
                            // The order is fixed. Create reads the old value from the master
                            // object, Notify sends the new value to Unity, Save writes it to the
                            // master object and Add reads it back as the new value. If Save ran
                            // before Create, the snapshot would hold the new value twice.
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
                            // SaveChangeInfoScale stores all three axes. One history entry
                            // therefore covers the edited axis and any axes moved with it by the
                            // link.
                            case "flatscale":
                                CreateTransformUndoHistory(TransformOperate.Scale);
                                NotifyUnityScale(ObjectId);
                                SaveChangeInfoScale(ObjectId);
                                AddTransformUndoHistory();
                                break;
                        }
                    }
                }
                try
                {
                    // A null name cannot match any case. It is turned into an exception so that it
                    // is logged and the handler still resets IsInit at the end.
                    if (strPropertyKey == null)
                    {
                        throw new InvalidOperationException("ContentAreaProjectorTransformPageViewModel.cs OnPropertyChanged strPropertyKey is null");
                    }
                    // Names without an underscore pass through the first block unchanged and are
                    // matched here. Underscored names were rewritten to lowercase prefixes and
                    // fall to the default case.
                    switch (strPropertyKey)
                    {
                        case "IsFlatType":
                            CreateTransformUndoHistory(TransformOperate.FlatCircleSwitch);
                            NotifyUnityFlatCircle(ObjectId);
                            SaveChangeInfoFlatCircle(ObjectId);
                            AddTransformUndoHistory();
                            break;

                        // IsCircleType is always written together with IsFlatType, so only the
                        // IsFlatType change creates history and notifies Unity. This avoids a
                        // second entry for one switch.
                        case "IsCircleType":
                            break;

                        // The link flag has no Unity counterpart. It is only stored on the object
                        // and recorded for undo.
                        case "IsSolidLinked":
                            CreateTransformUndoHistory(TransformOperate.StructureProp);
                            SaveChangeInfoIsSolidLinked(ObjectId);
                            AddTransformUndoHistory();
                            break;

                        // Height, radius and angle share one operation. Each snapshot stores all
                        // three, so any single edit can be undone as a whole.
                        case "CircleHeight":
                            CreateTransformUndoHistory(TransformOperate.Cylinder);
                            NotifyUnityCircle(ObjectId);
                            SaveChangeInfoScaleCircle(ObjectId);
                            AddTransformUndoHistory();
                            break;

                        case "CircleRadius":
                            CreateTransformUndoHistory(TransformOperate.Cylinder);
                            NotifyUnityCircle(ObjectId);
                            SaveChangeInfoScaleCircle(ObjectId);
                            AddTransformUndoHistory();
                            break;
                        case "CircleAngle":
                            CreateTransformUndoHistory(TransformOperate.Cylinder);
                            NotifyUnityCircle(ObjectId);
                            SaveChangeInfoScaleCircle(ObjectId);
                            AddTransformUndoHistory();
                            break;
                        // As with the flat/circle pair, only the inner flag drives history and
                        // Unity; the outer flag is its mirror.
                        case "IsInnerType":
                            CreateTransformUndoHistory(TransformOperate.InnerOuterSwitch);
                            NotifyUnityInnerOuter(ObjectId);
                            SaveChangeInfoInnerOuter(ObjectId);
                            AddTransformUndoHistory();
                            break;
                        case "IsOuterType":
                            break;
                        default:
                            break;
                    }
                }
                catch (InvalidOperationException Ex)
                {
                    LogUtils.Error(Ex);
                }

                // Reset last, so the whole handler, including nested writes, ran under the guard.
                IsInit = false;
            }
        }


        /// <summary>
        /// 表示時処理
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Each registration here has a matching Unregister in OnDeactivated, keyed by the same
            // message type and token. A new token must be added in both places.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });

            // 他コンテキストにてアップデートされた配置情報の反映
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter, (o, m) =>
            {
                UpdateDeviceConfigInfoCenter(m);
            });

            // 他コンテキストにてアップデートされた配置情報の反映
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation, (o, m) =>
            {
                UpdateDeviceConfigInfoRotation(m);
            });

            // 他コンテキストにてアップデートされた配置情報の反映
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale, (o, m) =>
            {
                UpdateDeviceConfigInfoScale(m);
            });

            // 他コンテキストにてアップデートされた配置情報の反映
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCircle, (o, m) =>
            {
                UpdateDeviceConfigInfoCircle(m);
            });


            // Other views use these two tokens to detach this page's undo hooks and reattach them.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                BaseOnDeactivated();
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandActivation, (o, m) =>
            {
                BaseOnLoad();
            });
        }

        /// <summary>
        /// 非表示時処理
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Unregistering by token leaves the page silent to layout updates and close requests
            // while it is inactive.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCircle);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);

        }

        /// <summary>
        /// Detaches the simulation undo handling and then runs the owner-supplied UI undo detach.
        /// The order mirrors BaseOnLoad.
        /// </summary>
        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction();
        }

        /// <summary>
        /// The axis string is the whole payload. InitSizeFlatData also sends "IsSolidLinked" on the
        /// same token after a reset.
        /// </summary>
        private void ScaleChange(String scale)
        {
            WeakReferenceMessenger.Default.Send(scale, MessageToken.FlatScaleSelectedUpdate);
        }


        /// <summary>
        /// ウインドウを閉じてよいか
        /// </summary>
        /// <param name="message">メッセージ</param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Defaults to allowing the close. When the request names another object, the method
            // returns without replying, so that object's page answers instead.
            bool isCanClose = true;
            if (ObjectId != message.ObjectId)
            {
                return;
            }
            // The expander page is asked on a task that this thread waits for, so the reply
            // reflects its answer before this page replies.
            if (ExpandContent != null)
                Task.Factory.StartNew(() =>
                {
                    isCanClose = WeakReferenceMessenger.Default.Send(new CloseSubPageRequestMessager<bool>(ObjectId), MessageToken.SettingExpandPageClose).Response;
                }).Wait();
            message.Reply(isCanClose);
        }


        /// <summary>
        /// 表示するデータを更新する
        /// </summary>
        /// <param name="message">メッセージ</param>
        public override void UpdateShowData(string message)
        {
            // IsInit stays raised for the whole load. Loading values therefore never creates undo
            // history or sends anything to Unity.
            IsInit = true;
            base.UpdateShowData(message);

            // A direct cast. A null result skips the load, but an object of another type throws
            // InvalidCastException here.
            generalObject = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(message);
            if (generalObject != null)
            {
                Position_X = generalObject.ConfigInfo.Center.X;
                Position_Y = generalObject.ConfigInfo.Center.Y;
                Position_Z = generalObject.ConfigInfo.Center.Z;

                Rotation_X = generalObject.ConfigInfo.Rotation.X;
                Rotation_Y = generalObject.ConfigInfo.Rotation.Y;
                Rotation_Z = generalObject.ConfigInfo.Rotation.Z;

                // The two selector flags are always written as a complementary pair from one
                // stored boolean.
                IsFlatType = generalObject.Sim_Transform_IsFlatOrCircle;
                IsCircleType = !generalObject.Sim_Transform_IsFlatOrCircle;

                //ContentsOutline上のMAX_SCALEの設定
                var Dic = Utilities.Utilities.getMaxWHD(true);
                // A value of -1 in the "Max" entry means no maximum is available, and fixed
                // defaults are used. Otherwise each axis may reach the maximum times the square
                // root of 2.
                if (Dic["Max"] != -1)
                {
                    // Worked example: "Max" of 4 gives 4 × 1.4142135, about 5.657, for all three
                    // flat axes.
                    MaxFlatScale_X = Dic["Max"] * (float)Math.Sqrt(2);
                    MaxFlatScale_Y = Dic["Max"] * (float)Math.Sqrt(2);
                    MaxFlatScale_Z = Dic["Max"] * (float)Math.Sqrt(2);
                }
                else
                {
                    // Fallback limits differ per axis: 10 for X and Z, and 5 for Y.
                    MaxFlatScale_X = 10;
                    MaxFlatScale_Y = 5;
                    MaxFlatScale_Z = 10;
                }
                // The same lookup is repeated for the circle limits.
                var Dict = Utilities.Utilities.getMaxWHD(true);
                if (Dict["Max"] != -1)
                {
                    // Worked example: "Max" of 4 gives a radius limit of 2 and a height limit of
                    // about 5.657. The angle limit stays at 360. The fallback of 5 for height and
                    // 10 for radius swaps the flat fallback pattern.
                    MaxCircleScale_Radius = (float)(Dict["Max"]) /2;
                    MaxCircleScale_Height = Dict["Max"] * (float)Math.Sqrt(2);
                    MaxCircleScale_Angle = 360;
                }
                else
                {
                    MaxCircleScale_Height = 5;
                    MaxCircleScale_Radius = 10;
                    MaxCircleScale_Angle = 360;
                }
                
                // Loaded scale values are not clamped against the new maxima, because the handler
                // does not run under IsInit.
                FlatScale_X = generalObject.ConfigInfo.Scaling.X;
                FlatScale_Y = generalObject.ConfigInfo.Scaling.Y;
                FlatScale_Z = generalObject.ConfigInfo.Scaling.Z;
                // The baselines are synced to the loaded values, so the first linked edit measures
                // its delta from what is shown.
                LastFlatScale_X = FlatScale_X;
                LastFlatScale_Y = FlatScale_Y;
                LastFlatScale_Z = FlatScale_Z;
                
                IsSolidLinked = generalObject.IsSolidLinked;
                

                CircleHeight = generalObject.Sim_Transform_CircleHeight;
                CircleRadius = generalObject.Sim_Transform_CircleRadius;
                CircleAngle = generalObject.Sim_Transform_CircleAngle;

                IsInnerType = generalObject.Sim_Transform_IsInnerOrOuter;
                IsOuterType = !generalObject.Sim_Transform_IsInnerOrOuter;
            }

            // Cleared only after every field is loaded, so later user edits go through the full
            // handler.
            IsInit = false;

        }

        /// <summary>
        /// Position情報設定
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void LoadPositionData(string objID)
        {
            // Resets position to zero. Z first gets a tiny value silently. The final silent-free
            // write to 0 then differs from the current value, so the change notification fires
            // even when Z was already 0. That one notification makes a single position history
            // entry and sends one update covering all three axes.
            IsInit = true;
            Position_X = 0;
            Position_Y = 0;
            Position_Z = 0.00001;
            IsInit = false;
            Position_Z = 0;


        }

        /// <summary>
        /// Rotation情報設定
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void LoadRotationData(string objID)
        {
            // Same technique as LoadPositionData. X and Y are zeroed silently and Z moves through
            // a tiny value, so the last write to 0 always raises one rotation change.
            IsInit = true;
            Rotation_X = 0;
            Rotation_Y = 0;
            Rotation_Z = 0.0000001;

            IsInit = false;
            Rotation_Z = 0;

        }

        /// <summary>
        /// Scaling情報設定
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void LoadScalingData(string objID)
        {
            // Same technique with Z passing through 0. The final write of 1 to FlatScale_Z runs
            // the flatscale branch once and records X, Y and Z together.
            IsInit = true;
            FlatScale_X = 1;
            FlatScale_Y = 1;
            FlatScale_Z = 0;
            IsInit = false;
            FlatScale_Z = 1;
        }

        /// <summary>
        /// Unityで更新するため呼び出し(配置情報)
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityPosition(string objID)
        {
            // Skipped while values from another view are being applied.
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            

            // Each component goes through GetNumberFloat2 with argument 6 before sending. Rotation
            // uses argument 1 instead.
            IIAVector3 value = new IIAVector3();
            value.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
            value.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
            value.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);
            // The reply callback does nothing. The send does not wait for or check Unity's answer.
            msg.UpdateConfigInfo_CenterWpf(objID, value, (v) => { });

        }

        /// <summary>
        /// Unityで更新するため呼び出し(配置情報)
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityRotation(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            IIAVector3 value = new IIAVector3();

            // Rotation components use argument 1, the same as SaveChangeInfoRotation, so the
            // values sent and the values saved agree.
            value.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
            value.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
            value.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);


            msg.UpdateConfigInfo_RotationWpf(objID, value, (v) => { });

        }

        /// <summary>
        /// Unityで更新するため呼び出し(配置情報)
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityScale(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            IIAVector3 value;
            value = new IIAVector3();


            // Scale components are filled only in flat mode. In circle mode the vector is sent
            // exactly as constructed.
            if (this.IsFlatType)
            {
                value.X = Utilities.Utilities.GetNumberFloat2(FlatScale_X, 6);
                value.Y = Utilities.Utilities.GetNumberFloat2(FlatScale_Y, 6);
                value.Z = Utilities.Utilities.GetNumberFloat2(FlatScale_Z, 6);
            }
            


            msg.UpdateConfigInfo_ScaleWpf(objID, value, (v) => { });

        }


        /// <summary>
        /// Unityで更新するため呼び出し(配置情報)
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityFlatCircle(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();


            // Raised because this method and its callback write page properties on the layout view
            // model and the held object, which must not start new history.
            IsInit = true;

            try { 
            if (generalObject != null)
            {
                // The held object is updated before sending. The same instance then carries the
                // flat/circle flag, circle values and flat scaling to Unity in one message.
                generalObject.Sim_Transform_IsFlatOrCircle = this.IsFlatType ? true : false;
                generalObject.Sim_Transform_CircleHeight = Utilities.Utilities.GetNumberFloat2(CircleHeight, 6);
                generalObject.Sim_Transform_CircleRadius = Utilities.Utilities.GetNumberFloat2(CircleRadius, 6);
                generalObject.Sim_Transform_CircleAngle = Utilities.Utilities.GetNumberFloat2(CircleAngle, 1);

                generalObject.ConfigInfo.Scaling = new IIAVector3(Utilities.Utilities.GetNumberFloat2(FlatScale_X, 6), Utilities.Utilities.GetNumberFloat2(FlatScale_Y, 6), Utilities.Utilities.GetNumberFloat2(FlatScale_Z, 6));
                    // The callback keeps the projector layout consistent with the new shape.
                    // Circle mode needs at least two horizontal projector units, and flat mode
                    // allows one.
                    msg.UpdateConfigInfo_FlatCircleWpf(objID, generalObject, (v) =>
                    {
                        // With a local layout view model, the units are set on it directly.
                        // Without one, the type change is broadcast to whatever owns the layout.
                        if (contentAreaProjectorLayoutPageViewModel != null)
                        {
                            // The units are copied silently from the object's layout, so the
                            // layout view model starts from the stored counts.
                            contentAreaProjectorLayoutPageViewModel.IsInit = true;
                            contentAreaProjectorLayoutPageViewModel.VerUnits = generalObject.PjLayoutInfo.PjLayoutNumV;
                            contentAreaProjectorLayoutPageViewModel.HorUnits = generalObject.PjLayoutInfo.PjLayoutNumH;
                            contentAreaProjectorLayoutPageViewModel.IsInit = false;
                            generalObject.Sim_Transform_IsFlatOrCircle = this.IsFlatType ? true : false;

                            // A false flag means circle mode.
                            if (generalObject.Sim_Transform_IsFlatOrCircle == false)
                            {
                                //double type
                                if (generalObject.PjLayoutInfo.PjLayoutNumH < 2)
                                {
                                    // Worked example: with PjLayoutNumH of 1, the horizontal units
                                    // become 2 and the minimum is raised to 2. This write is made
                                    // with the layout view model's IsInit cleared.
                                    contentAreaProjectorLayoutPageViewModel.HorUnits = 2;
                                    contentAreaProjectorLayoutPageViewModel.MinHorUnits = 2;
                                }
                                else
                                {
                                    // HorUnits already holds PjLayoutNumH from the silent copy
                                    // above, so this branch is the one normally taken and pushes
                                    // the layout to Unity directly.
                                    if (contentAreaProjectorLayoutPageViewModel.HorUnits == generalObject.PjLayoutInfo.PjLayoutNumH)
                                    {
                                        contentAreaProjectorLayoutPageViewModel.NotifyUnityToContentsOutlineSim(ObjectId);
                                    }
                                    else
                                    {
                                        contentAreaProjectorLayoutPageViewModel.HorUnits = generalObject.PjLayoutInfo.PjLayoutNumH;
                                    }
                                }
                            }
                            else
                            {
                                //single type
                                contentAreaProjectorLayoutPageViewModel.HorUnits = generalObject.PjLayoutInfo.PjLayoutNumH;
                                // Flat mode lowers the minimum back to 1 and pushes the current
                                // layout to Unity when the units match.
                                contentAreaProjectorLayoutPageViewModel.MinHorUnits = 1;
                                if (contentAreaProjectorLayoutPageViewModel.HorUnits == generalObject.PjLayoutInfo.PjLayoutNumH)
                                {
                                    contentAreaProjectorLayoutPageViewModel.NotifyUnityToContentsOutlineSim(ObjectId);
                                }
                                
                            }
                            
                        }
                        else
                        {
                                // Without a layout view model, the type code is broadcast instead.
                                // "2" stands for the circle case that needs two units, and "1" for
                                // flat.
                                generalObject.Sim_Transform_IsFlatOrCircle = this.IsFlatType ? true : false;
                                
                                if (generalObject.Sim_Transform_IsFlatOrCircle == false)
                                {
                                    //double type
                                    if (generalObject.PjLayoutInfo.PjLayoutNumH < 2)
                                    {
                                        // Circle mode with two or more horizontal units sends
                                        // nothing, because the layout already satisfies the
                                        // two-unit minimum.
                                        WeakReferenceMessenger.Default.Send("2", MessageToken.ContentsAreaTypeSim);
                                        WeakReferenceMessenger.Default.Send("2", MessageToken.ContentsAreaTypeNotifyUnitySim);
                                    }
                                }
                                else
                                {
                                    //single type
                                    WeakReferenceMessenger.Default.Send("1", MessageToken.ContentsAreaTypeSim);
                                    // Flat mode always broadcasts "1", whatever the current unit
                                    // count.
                                    WeakReferenceMessenger.Default.Send("1", MessageToken.ContentsAreaTypeNotifyUnitySim);
                                }
                        }
                    });
                
            }
            else
            {
                // Thrown only to reach the catch below, so the error is logged and IsInit is still
                // reset.
                throw new InvalidOperationException("ContentAreaProjectorTransformPageViewModel.cs NotifyUnityFlatCircle generalObject is null");
            }
            }catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            // Reset after the send call. Whether the callback has already run by then depends on
            // UpdateObjectMsg.
            IsInit = false;
        }

        /// <summary>
        /// Unityで更新するため呼び出し(配置情報)
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityCircle(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            // A fresh object serves only as a carrier for the three circle values. No other field
            // of it is set here.
            ContentsOutlineSimObject circle = new ContentsOutlineSimObject();

            circle.Sim_Transform_CircleHeight = Utilities.Utilities.GetNumberFloat2(CircleHeight, 6);
            circle.Sim_Transform_CircleRadius = Utilities.Utilities.GetNumberFloat2(CircleRadius, 6);
            circle.Sim_Transform_CircleAngle = Utilities.Utilities.GetNumberFloat2(CircleAngle, 1);
            
            msg.UpdateConfigInfo_CircleWpf(objID, circle, (v) => { });

  
            
        }

        /// <summary>
        /// Unityで更新するため呼び出し(配置情報)
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void NotifyUnityInnerOuter(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            // A fresh object again serves as a carrier, holding only the inner/outer flag.
            ContentsOutlineSimObject Surface = new ContentsOutlineSimObject();

            Surface.Sim_Transform_IsInnerOrOuter = this.IsInnerType ? true : false;

            msg.UpdateConfigInfo_InnerOuterWpf(objID, Surface, (v) => { });

            
        }

        /// <summary>
        /// 他のビューから変更された配置情報を取得する
        /// </summary>
        /// <param name="obj">投影領域情報</param>
        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            // Both guards are raised. IsInit keeps the property writes from creating history, and
            // isUnitySend keeps any Notify call from sending the values back to Unity.
            isUnitySend = true;
            IsInit = true;
            // Expected payload: [string[] ids, IIAVector3[] values]. Any other length is ignored.
            // For every id equal to this page's object, the value at that id's index is applied.
            var recs = (object[])obj;

            if (2 == recs.Length)
            {
                string[] deviceIds = (string[])recs[0];
                if (0 != deviceIds.Length)
                {
                    for (int i = 0; i < deviceIds.Length; i++)
                    {
                        if (deviceIds[i] == ObjectId)
                        {
                            IIAVector3[] values = (IIAVector3[])recs[1];
                            if (i < values.Length)
                            {
                                // The limits are refreshed before the value is applied, so the
                                // sliders' range matches the stage position the value was computed
                                // against.
                                StageObject stageObject = MasterDataManager.Default.StageList(true)[0];
                                if (stageObject != null)
                                {
                                    Position_X_Min = -250 - stageObject.UserCoordinate.X;
                                    Position_X_Max = 250 - stageObject.UserCoordinate.X;

                                    Position_Y_Min = -500 - stageObject.UserCoordinate.Y;
                                    Position_Y_Max = 500 - stageObject.UserCoordinate.Y;

                                    Position_Z_Min = -250 - stageObject.UserCoordinate.Z;
                                    Position_Z_Max = 250 - stageObject.UserCoordinate.Z;
                                }
                                IIAVector3 value = values[i];

                                Position_X = value.X;
                                Position_Y = value.Y;
                                Position_Z = value.Z;
                                // Writes directly to the master object, since the handler that
                                // would normally save is suppressed by IsInit.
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
        /// 他のビューから変更された配置情報を取得する
        /// </summary>
        /// <param name="obj">投影領域情報</param>
        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            // Same guards and id matching as the center update. The value at the matching id's
            // index is applied.
            isUnitySend = true;
            IsInit = true;
            var recs = (object[])obj;

            // The payload must have exactly three elements, though only the id array and the
            // vector array are read.
            if (3 == recs.Length)
            {
                string[] deviceIds = (string[])recs[0];
                if (0 != deviceIds.Length)
                {
                    for (int i = 0; i < deviceIds.Length; i++)
                    {
                        if (deviceIds[i] == ObjectId)
                        {
                            IIAVector3[] values = (IIAVector3[])recs[1];
                            if (i < values.Length)
                            {
                                IIAVector3 value = values[i];

                                Rotation_X = value.X;
                                Rotation_Y = value.Y;
                                Rotation_Z = value.Z;
                                // The rotation is stored with the same argument of 1 used for user
                                // edits.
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
        /// 他のビューから変更された投影資産の配置情報を取得する
        /// </summary>
        /// <param name="obj">背景情報</param>
        private void UpdateDeviceConfigInfoScale(object obj)
        {
            // Same guards as the other updates. The payload must be exactly [ids, vectors].
            isUnitySend = true;
            IsInit = true;
            var recs = (object[])obj;


            if (2 == recs.Length)
            {
                string[] deviceIds = (string[])recs[0];
                if (0 != deviceIds.Length)
                {
                    for (int i = 0; i < deviceIds.Length; i++)
                    {
                        if (deviceIds[i] == ObjectId)
                        {
                            IIAVector3[] values = (IIAVector3[])recs[1];
                            // Unlike center and rotation, the first vector is used for every
                            // matching id, whatever that id's index.
                            if (0 != values.Length)
                            {
                                IIAVector3 value = values[0];

                                // A scale pushed while the page is in circle mode is ignored and
                                // not saved.
                                if (IsFlatType)
                                {
                                    FlatScale_X = value.X;
                                    FlatScale_Y = value.Y;
                                    FlatScale_Z = value.Z;
                                    // The baselines are resynced, so a later linked edit does not
                                    // treat this external change as a user delta.
                                    LastFlatScale_X = FlatScale_X;
                                    LastFlatScale_Y = FlatScale_Y;
                                    LastFlatScale_Z = FlatScale_Z;

                                    SaveChangeInfoScale(ObjectId);
                                }
                            }
                        }
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// 他のビューから変更された背景の配置情報を取得する
        /// </summary>
        /// <param name="obj">背景情報</param>
        private void UpdateDeviceConfigInfoCircle(object obj)
        {
            // Expects [ids, heights, radii, angles]. The last three are float arrays, and only
            // their first element is read.
            isUnitySend = true;
            IsInit = true;
            var recs = (object[])obj;


            if (4 == recs.Length)
            {
                string[] deviceIds = (string[])recs[0];
                if (0 != deviceIds.Length)
                {
                    for (int i = 0; i < deviceIds.Length; i++)
                    {
                        if (deviceIds[i] == ObjectId)
                        {
                            // Each write happens under IsInit, so the values are not clamped and
                            // no history is created.
                            CircleHeight = ((float[])recs[1])[0];
                            CircleRadius = ((float[])recs[2])[0];
                            CircleAngle = ((float[])recs[3])[0];

                            SaveChangeInfoScaleCircle(ObjectId);
                        }
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
         }

        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoCenter(string objID)
        {
            // A direct cast to GeneralObject. A missing object is skipped.
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                IIAVector3 center = new IIAVector3();
                center.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
                center.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
                center.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);

                // A new vector replaces the stored one, so snapshots already taken by
                // CreateTransformUndoHistory keep their own values.
                obj.ConfigInfo.Center = center;
            }
        }

        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoRotation(string objID)
        {
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                IIAVector3 Rotation = new IIAVector3();
                // Argument 1 matches NotifyUnityRotation, so the stored and sent rotations agree.
                Rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
                Rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
                Rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);

                obj.ConfigInfo.Rotation = Rotation;
            }
        }

        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoScale(string objID)
        {
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(objID);
            if (obj != null)
            {
                IIAVector3 Scaling = new IIAVector3();
                // All three axes are written together, including any moved by the link.
                Scaling.X = Utilities.Utilities.GetNumberFloat2(FlatScale_X, 6);
                Scaling.Y = Utilities.Utilities.GetNumberFloat2(FlatScale_Y, 6);
                Scaling.Z = Utilities.Utilities.GetNumberFloat2(FlatScale_Z, 6);

                obj.ConfigInfo.Scaling = Scaling;
            }
        }

        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoScaleCircle(string objID)
        {
            // Stores the three circle values with the same arguments used when sending them to
            // Unity: 6 for height and radius, 1 for angle.
            ContentsOutlineSimObject circle = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(objID);
            if (circle != null)
            {
               
                circle.Sim_Transform_CircleHeight = Utilities.Utilities.GetNumberFloat2(CircleHeight, 6);
                circle.Sim_Transform_CircleRadius = Utilities.Utilities.GetNumberFloat2(CircleRadius, 6);
                circle.Sim_Transform_CircleAngle = Utilities.Utilities.GetNumberFloat2(CircleAngle, 1);

            }
        }
        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoFlatCircle(string objID)
        {
            // Only the flag is stored. The circle values and scaling are written by
            // NotifyUnityFlatCircle on the held object.
            ContentsOutlineSimObject circle = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(objID);
            if (circle == null)
            {
                return;
            }
            circle.Sim_Transform_IsFlatOrCircle = this.IsFlatType;

        }

        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoInnerOuter(string objID)
        {
            // Stores the inner flag. The outer flag is not stored, since it is always its inverse.
            ContentsOutlineSimObject circle = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(objID);
            if (circle == null)
            {
                return;
            }
            circle.Sim_Transform_IsInnerOrOuter = this.IsInnerType;

        }

        /// <summary>
        /// 保持しているオブジェクト情報へ配置情報を反映
        /// </summary>
        /// <param name="objID">オブジェクトID</param>
        private void SaveChangeInfoIsSolidLinked(string objID)
        {
            // The link flag lives on the object, so UpdateShowData can restore it when the page is
            // shown again.
            ContentsOutlineSimObject circle = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(objID);
            if (circle != null)
            {
                circle.IsSolidLinked = this.IsSolidLinked;
                                
            }
        }

            #region リレイ処理





            /// <summary>
            /// 画面表示時処理
            /// ※コンテンツエリア複製とコピー＆ペーストも同じイベントを通る
            /// </summary>
            /// <param name="obj">データ(未使用)</param>
            [RelayCommand]
        public void Loaded(object obj)
        {
            // Activation happens under IsInit, so the IsActive change notification does not run
            // the handler's limit refresh and undo switch.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }


            // 選択するオブジェクトの更新
            UpdateShowData(ObjectId);
        }

        /// <summary>
        /// 画面非表示時処理
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void UnLoaded(object obj)
        {

        }


        /// <summary>
        /// Selector切替ボタン変化
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void SelectorStyleTypeChange(object obj)
        {
            // obj must be non-null, since Equals is called on it. Any value other than the two
            // mode strings leaves the enable flags as they were.
            if (obj.Equals("FlatMode"))
            {
                IsSizeFlatEnabled = true;
                IsSizeCircleEnabled = false;
                IsCircleSettingEnabled = false;
            }
            else if (obj.Equals("CircleMode"))
            {
                IsSizeFlatEnabled = false;
                IsSizeCircleEnabled = true;
                IsCircleSettingEnabled = true;
            }

        }

        /// <summary>
        /// Selector切替ボタン初期化
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void InitSelectorStyleData(object obj)
        {
         
                // The IsFlatType write creates history and switches Unity only if the page was in
                // circle mode. If it was already flat, no change is raised.
                IsFlatType = true;
                IsCircleType = false;
         
        }

        /// <summary>
        /// 位置ボタン初期化
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void InitPositionData(object obj)
        {
            // Same zero-reset technique as LoadPositionData. The detour through a tiny Z value
            // makes one history entry covering X, Y and Z.
            IsInit = true;
            Position_X = 0;
            Position_Y = 0;
            Position_Z = 0.000001f;
            IsInit = false;
            Position_Z = 0;
        }

        /// <summary>
        /// 回転ボタン初期化
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void InitRotationData(object obj)
        {
            // Same technique for rotation. Only the final Z write reaches the handler, and it
            // records all three axes.
            IsInit = true;
            Rotation_X = 0;
            Rotation_Y = 0;
            Rotation_Z = 0.000001f;
            IsInit = false;
            Rotation_Z = 0;
        }

        /// <summary>
        /// 平面のサイズボタン初期化
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void InitSizeFlatData(object obj)
        {
            // X, Y and the detour value for Z are set silently. The master object still holds the
            // pre-reset scale, so the history entry made by the final Z write captures the full
            // old state.
            IsInit = true;
            FlatScale_X = 1;
            FlatScale_Y = 1;
            FlatScale_Z = 0.0000001f;
            IsInit = false;
            // Unlinking before the final Z write keeps the reset from moving X and Y by a delta.
            // As its own change, it records one history entry for the link flag.
            IsSolidLinked = false;
            FlatScale_Z = 1;
            // Reuses the axis token with "IsSolidLinked" as the payload, so listeners refresh
            // their link state after the reset.
            ScaleChange("IsSolidLinked");
        }

        /// <summary>
        /// 球体のサイズボタン初期化
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void InitSizeCircleData(object obj)
        {
            // Height and radius change silently. The angle detours through 180, so the last write
            // to 360 always raises one Cylinder history entry covering all three values.
            IsInit = true;
            CircleHeight = 1;
            CircleRadius = 0.5;
            CircleAngle = 180;
            IsInit = false; 
            CircleAngle = 360;
        }

        //球体設定ボタン初期化
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void InitCircleSettingData(object obj)
        {
            // The inner flag drives history and Unity. The outer flag is its mirror and does
            // nothing in the handler.
            IsInnerType = true;
            IsOuterType = false;
        }

        /// <summary>
        /// 球体の角度変更
        /// </summary>
        /// <param name="obj">データ(未使用)</param>
        [RelayCommand]
        public void CircleAngleValueChanged(object obj)
        {
            
        }

        [RelayCommand]
        public void CircleSettingTypeChange(object obj)
        {
            
        }

        #endregion

        /// <summary>
        /// Returns 1 when the history entry belongs to this object and this page type and is a
        /// TransformUndoHistory, and 0 otherwise. An Undo entry applies the old snapshot, and any
        /// other DataType applies the new one.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.ObjId != ObjectId)
            {
                return 0;
            }
            // The check is against the page type, not this instance. Any instance of this class
            // showing the same object may replay the entry.
            if (message.OwnerUIParts.GetType() != this.GetType())
            {
                return 0;
            }
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory history = (TransformUndoHistory)message;
                switch (history.Operate)
                {
                    case TransformOperate.Position:
                        // Each case sets IsInit so that restoring values creates no new history.
                        // It then sends the values to Unity and saves them explicitly, since the
                        // handler is suppressed.
                        IsInit = true;
                        IIAVector3 position;
                        if (message.DataType == HistoryType.Undo)
                        {
                            position = (IIAVector3)history.OldTransformDate;
                        }
                        else
                        {
                            position = (IIAVector3)history.NewTransformDate;
                        }
                        Position_X = position.X;
                        Position_Y = position.Y;
                        Position_Z = position.Z;
                        // Notify still honours isUnitySend, but that flag is only raised during
                        // external updates.
                        NotifyUnityPosition(history.ObjId);
                        SaveChangeInfoCenter(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.Rotation:
                        IsInit = true;
                        IIAVector3 rotation;
                        if (message.DataType == HistoryType.Undo)
                        {
                            rotation = (IIAVector3)history.OldTransformDate;
                        }
                        else
                        {
                            rotation = (IIAVector3)history.NewTransformDate;
                        }
                        Rotation_X = rotation.X;
                        Rotation_Y = rotation.Y;
                        Rotation_Z = rotation.Z;
                        NotifyUnityRotation(history.ObjId);
                        SaveChangeInfoRotation(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.Scale:
                        IsInit = true;
                        IIAVector3 scale;
                        if (message.DataType == HistoryType.Undo)
                        {
                            scale = (IIAVector3)history.OldTransformDate;
                        }
                        else
                        {
                            scale = (IIAVector3)history.NewTransformDate;
                        }
                        FlatScale_X = scale.X;
                        FlatScale_Y = scale.Y;
                        FlatScale_Z = scale.Z;
                        NotifyUnityScale(history.ObjId);
                        SaveChangeInfoScale(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.StructureProp:
                        IsInit = true;
                        if (message.DataType == HistoryType.Undo)
                        {
                            IsSolidLinked = (bool)history.OldTransformDate;
                        }
                        else
                        {
                            IsSolidLinked = (bool)history.NewTransformDate;
                        }
                        SaveChangeInfoIsSolidLinked(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.PositionScale:
                        IsInit = true;
                        ConfigInformation configInfo = null;
                        if (message.DataType == HistoryType.Undo)
                        {
                            configInfo = (ConfigInformation)history.OldTransformDate;
                        }
                        else
                        {
                            configInfo = (ConfigInformation)history.NewTransformDate;
                        }
                        Position_X = configInfo.Center.X;
                        Position_Y = configInfo.Center.Y;
                        Position_Z = configInfo.Center.Z;
                        FlatScale_X = configInfo.Scaling.X;
                        FlatScale_Y = configInfo.Scaling.Y;
                        FlatScale_Z = configInfo.Scaling.Z;
                        NotifyUnityPosition(history.ObjId);
                        NotifyUnityScale(history.ObjId);
                        SaveChangeInfoCenter(history.ObjId);
                        SaveChangeInfoScale(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.Cylinder:
                        IsInit = true;
                        IIAVector3 cylinder;
                        if (message.DataType == HistoryType.Undo)
                        {
                            cylinder = (IIAVector3)history.OldTransformDate;
                        }
                        else
                        {
                            cylinder = (IIAVector3)history.NewTransformDate;
                        }
                        // The cylinder vector is laid out as X = radius, Y = height and Z = angle.
                        // This matches what CreateTransformUndoHistory and AddTransformUndoHistory
                        // store.
                        CircleRadius = cylinder.X;
                        CircleHeight = cylinder.Y;
                        CircleAngle = cylinder.Z;

                        NotifyUnityCircle(history.ObjId);
                         SaveChangeInfoScaleCircle(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.FlatCircleSwitch:
                        IsInit = true;
                        
                        if (message.DataType == HistoryType.Undo)
                        {
                            IsFlatType = (bool)history.OldTransformDate;
                        }
                        else
                        {
                            IsFlatType = (bool)history.NewTransformDate;
                        }
                        // The circle flag is derived rather than stored, keeping the selector pair
                        // complementary.
                        IsCircleType = !IsFlatType;
                        NotifyUnityFlatCircle(history.ObjId);
                        SaveChangeInfoFlatCircle(history.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.InnerOuterSwitch:
                        IsInit = true;

                        if (message.DataType == HistoryType.Undo)
                        {
                            IsInnerType = (bool)history.OldTransformDate;
                        }
                        else
                        {
                            IsInnerType = (bool)history.NewTransformDate;
                        }
                        IsOuterType = !IsInnerType;
                        NotifyUnityInnerOuter(history.ObjId);
                        SaveChangeInfoInnerOuter(history.ObjId);
                        IsInit = false;
                        break;
                }
                // After any replayed transform, this object is announced as selected. The view
                // that shows the change then focuses on it.
                List<string> list = new List<string>();
                list.Add(ObjectId);
                WeakReferenceMessenger.Default.Send(list, MessageToken.DeviceSelected);

                // Reported as handled even when the Operate value matched no case.
                return 1;
            }
            return 0; ;
        }


        /// <summary>
        /// Takes the "before" snapshot from the master-data object, not from page properties, since
        /// page properties already hold the new value when the handler runs. The pending entry is
        /// kept in undoHistory for AddTransformUndoHistory.
        /// </summary>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo is locked, no snapshot is taken and the previous pending entry is left as
            // it is.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            this.undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            GeneralObject generalObject = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            // Without an object there is nothing to snapshot. The pending entry is cleared so
            // AddTransformUndoHistory does nothing.
            if (generalObject == null)
            {
                undoHistory = null;
                return;
            }
            ContentsOutlineSimObject circle = null;
            switch (operate)
            {
                case TransformOperate.Position:
                    // Components are copied one by one into a new vector, so the snapshot holds
                    // the values as they are at this moment.
                    IIAVector3 position = new IIAVector3();
                    position.X = generalObject.ConfigInfo.Center.X;
                    position.Y = generalObject.ConfigInfo.Center.Y;
                    position.Z = generalObject.ConfigInfo.Center.Z;
                    undoHistory.OldTransformDate = position;
                    break;
                case TransformOperate.Rotation:
                    IIAVector3 rotation = new IIAVector3();
                    rotation.X = generalObject.ConfigInfo.Rotation.X;
                    rotation.Y = generalObject.ConfigInfo.Rotation.Y;
                    rotation.Z = generalObject.ConfigInfo.Rotation.Z;
                    undoHistory.OldTransformDate = rotation;
                    break;
                case TransformOperate.Scale:
                    IIAVector3 scale = new IIAVector3();
                    scale.X = generalObject.ConfigInfo.Scaling.X;
                    scale.Y = generalObject.ConfigInfo.Scaling.Y;
                    scale.Z = generalObject.ConfigInfo.Scaling.Z;
                    undoHistory.OldTransformDate = scale;
                    break;
                case TransformOperate.StructureProp:
                    // Shape-related operations cast to ContentsOutlineSimObject, so they require
                    // the object to be of that type.
                    ContentsOutlineSimObject col = (ContentsOutlineSimObject)generalObject;
                    undoHistory.OldTransformDate = col.IsSolidLinked;
                    break;
                case TransformOperate.PositionScale:
                    ConfigInformation configInfo = new ConfigInformation();
                    IIAVector3 pos = new IIAVector3();
                    pos.X = generalObject.ConfigInfo.Center.X;
                    pos.Y = generalObject.ConfigInfo.Center.Y;
                    pos.Z = generalObject.ConfigInfo.Center.Z;
                    configInfo.Center = pos;
                    IIAVector3 size = new IIAVector3();
                    size.X = generalObject.ConfigInfo.Scaling.X;
                    size.Y = generalObject.ConfigInfo.Scaling.Y;
                    size.Z = generalObject.ConfigInfo.Scaling.Z;
                    configInfo.Scaling = size;
                    undoHistory.OldTransformDate = configInfo;
                    break;
                case TransformOperate.Cylinder:
                    // The cylinder snapshot stores radius, height and angle in X, Y and Z.
                    circle = (ContentsOutlineSimObject)generalObject;
                    IIAVector3 cylinder = new IIAVector3();
                    cylinder.X = circle.Sim_Transform_CircleRadius;
                    cylinder.Y = circle.Sim_Transform_CircleHeight;
                    cylinder.Z = circle.Sim_Transform_CircleAngle;
                    undoHistory.OldTransformDate = cylinder;
                    break;
                case TransformOperate.FlatCircleSwitch:
                    circle = (ContentsOutlineSimObject)generalObject;
                    
                    undoHistory.OldTransformDate = circle.Sim_Transform_IsFlatOrCircle;
                    
                    break;
                case TransformOperate.InnerOuterSwitch:
                    circle = (ContentsOutlineSimObject)generalObject;

                    undoHistory.OldTransformDate = circle.Sim_Transform_IsInnerOrOuter;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Completes the pending entry with the "after" values read back from the master object and
        /// adds it to the undo stack. It must run after the matching SaveChangeInfo call, or the
        /// new value would equal the old one.
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            // No entry is recorded if Create was skipped, or if it found no object.
            if (undoHistory == null)
            {
                return;
            }
            // Read again here rather than reusing Create's lookup. The object was already checked
            // to exist when the snapshot was taken.
            GeneralObject generalObject = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            ContentsOutlineSimObject circle = null;
            switch (undoHistory.Operate)
            {
                case TransformOperate.Position:
                    IIAVector3 position = new IIAVector3();
                    position.X = generalObject.ConfigInfo.Center.X;
                    position.Y = generalObject.ConfigInfo.Center.Y;
                    position.Z = generalObject.ConfigInfo.Center.Z;
                    undoHistory.NewTransformDate = position;
                    // An entry is added only for known operations. The default case leaves it
                    // pending and unrecorded.
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.Rotation:
                    IIAVector3 rotation = new IIAVector3();
                    rotation.X = generalObject.ConfigInfo.Rotation.X;
                    rotation.Y = generalObject.ConfigInfo.Rotation.Y;
                    rotation.Z = generalObject.ConfigInfo.Rotation.Z;
                    undoHistory.NewTransformDate = rotation;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.Scale:
                    IIAVector3 scale = new IIAVector3();
                    scale.X = generalObject.ConfigInfo.Scaling.X;
                    scale.Y = generalObject.ConfigInfo.Scaling.Y;
                    scale.Z = generalObject.ConfigInfo.Scaling.Z;
                    undoHistory.NewTransformDate = scale;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.StructureProp:
                    ContentsOutlineSimObject col = (ContentsOutlineSimObject)generalObject;
                    undoHistory.NewTransformDate = col.IsSolidLinked;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.PositionScale:
                    ConfigInformation configInfo = new ConfigInformation();
                    IIAVector3 pos = new IIAVector3();
                    pos.X = generalObject.ConfigInfo.Center.X;
                    pos.Y = generalObject.ConfigInfo.Center.Y;
                    pos.Z = generalObject.ConfigInfo.Center.Z;
                    configInfo.Center = pos;
                    IIAVector3 size = new IIAVector3();
                    size.X = generalObject.ConfigInfo.Scaling.X;
                    size.Y = generalObject.ConfigInfo.Scaling.Y;
                    size.Z = generalObject.ConfigInfo.Scaling.Z;
                    configInfo.Scaling = size;
                    undoHistory.NewTransformDate = configInfo;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.Cylinder:
                    circle = (ContentsOutlineSimObject)generalObject;
                    IIAVector3 cylinder = new IIAVector3();
                    cylinder.X = circle.Sim_Transform_CircleRadius;
                    cylinder.Y = circle.Sim_Transform_CircleHeight;
                    cylinder.Z = circle.Sim_Transform_CircleAngle;
                    undoHistory.NewTransformDate = cylinder;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.FlatCircleSwitch:
                    circle = (ContentsOutlineSimObject)generalObject;
                    undoHistory.NewTransformDate = circle.Sim_Transform_IsFlatOrCircle;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.InnerOuterSwitch:
                    circle = (ContentsOutlineSimObject)generalObject;
                    undoHistory.NewTransformDate = circle.Sim_Transform_IsInnerOrOuter;
                    UndoUtils.Add(undoHistory);
                    break;
                default:
                    break;
            }
        }
    }
}
