/*
 * Binds a light object's position and rotation to editable values, forwards user edits to Unity as
 * update messages, writes them back into the stored model and records undo entries for them.
 * IsInit is the shared guard: whenever it is true, OnPropertyChanged ignores the change, so it is
 * raised around every programmatic load. isUnitySend stops values that arrived from Unity from
 * being sent back to Unity. Messenger handlers registered in OnActivated feed Unity-side edits and
 * drag-undo page switches into the view model. OnUndoCallback replays stored old or new vectors
 * through the same notify-and-save path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LorviZa.ViewModels.Pages.Object.Light
{
    public partial class LightTransformPageViewModel : BasePageViewModel
    {
        #region 连接到模型的通讯层
        /// <summary>
        /// Fetched once in the constructor; NotifyUnityPosition and NotifyUnityRotation fetch their
        /// own instance with the same manager call.
        /// </summary>
        UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Set in the constructor from ObjectId and replaced in UpdateShowData; Loaded reads its
        /// LightType to decide which axes are editable.
        /// </summary>
        private LightObject Lightobject;
        #endregion

        #region Undo或Redo时，通过该集合方法去刷新对应的视图界面
        /// <summary>
        /// Undo、Redo时的界面刷新处理
        /// </summary>
        public System.Action UIUndoAction;
        /// <summary>
        /// Invoked by BaseOnDeactivated when a drag-undo page switch leaves this page; UIUndoAction
        /// is its counterpart, invoked by BaseOnLoad.
        /// </summary>
        public System.Action UnUIUndoAction;
        #endregion

        // Unity侧发来的变更处理中，不再回传给Unity
        private bool isUnitySend;

        /// <summary>
        /// Activates the page, looks up the light and loads its transform into the bound properties
        /// without triggering undo or Unity messages.
        /// </summary>
        public LightTransformPageViewModel()
        {
            // Setting IsActive runs OnActivated, which registers the messenger handlers; IsInit is
            // held true around it so the resulting property change is ignored.
            if (IsActive == false)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }

            //通讯层通过gameObjectID获取所需的模型用以向unity发送指令
            Lightobject = (Model.LightObject)MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            if (Lightobject != null)
            {
                IsInit = true;

                // Uses the first entry of the stage list as the reference for the allowed position
                // range.
                var lightObj = MasterDataManager.Default.StageList(true)[0];


                if (lightObj != null)
                {
                    // Each range is a fixed span shifted by the stage's user coordinate, e.g.
                    // UserCoordinate.X = 100 gives X from -350 to 150; Y spans 1000 units, X and Z
                    // span 500.
                    Position_X_Min = -250 - lightObj.UserCoordinate.X;
                    Position_X_Max =  250 - lightObj.UserCoordinate.X;

                    Position_Y_Min = -500 - lightObj.UserCoordinate.Y;
                    Position_Y_Max =  500 - lightObj.UserCoordinate.Y;

                    Position_Z_Min = -250 - lightObj.UserCoordinate.Z;
                    Position_Z_Max =  250 - lightObj.UserCoordinate.Z;
                }

                //选取指定对象的初始化数据到界面上
                Position_X = Lightobject.ConfigInfo.Center.X;
                Position_Y = Lightobject.ConfigInfo.Center.Y;
                Position_Z = Lightobject.ConfigInfo.Center.Z;
                Rotation_X = Lightobject.ConfigInfo.Rotation.X;
                Rotation_Y = Lightobject.ConfigInfo.Rotation.Y;
                Rotation_Z = Lightobject.ConfigInfo.Rotation.Z;
                // IsInit is cleared only after all six values are loaded, so the initial load
                // records no undo entry and sends nothing to Unity.
                IsInit = false;
            }

        }


        /// <summary>
        /// Project lights allow editing X and Y but not Z; Area lights allow no axis; any other
        /// light type keeps the current flags (all true by default).
        /// </summary>
        [RelayCommand]
        void Loaded() {
            // The flag changes happen under IsInit so they stay out of the undo and Unity path.
            IsInit = true;

            if (Lightobject.LightType == LightType.Project)
            {
                X_IsEnabled = true;
                Y_IsEnabled = true;
                Z_IsEnabled = false;
            }
            else if (Lightobject.LightType == LightType.Area)
            {
                X_IsEnabled = false;
                Y_IsEnabled = false;
                Z_IsEnabled = false;
            }

            IsInit = false;
        }


        /// <summary>
        /// Resets position or rotation to the origin depending on the command parameter text.
        /// </summary>
        [RelayCommand]
        void ShowData(object obj)
        {
            // A null parameter becomes an empty string, which matches neither case and does
            // nothing.
            string type = (obj == null) ? string.Empty : obj.ToString();
            switch (type)
            {
                case "Position": LoadPositionData(ObjectId); break;
                case "Rotation": LoadRotationData(ObjectId); break;
            }
        }

        #region 属性双向绑定事件
        /// <summary>
        /// 值修改传递给Unity触发仿真中属性值的变更
        /// 当属性修改的时候会调用这个方法
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first so the UI still receives the change notification even when
            // IsInit makes the rest of this method return early.
            base.OnPropertyChanged(e);
            if (IsInit == true)
            {
                return;
            }
            string propertyName = e.PropertyName;
            if (!string.IsNullOrEmpty(propertyName))
            {

                // The position range is recomputed on every tracked change, under IsInit, so
                // updating the bound properties does not re-enter this handler.
                var lightObj = MasterDataManager.Default.StageList(true)[0];
                if (lightObj != null)
                {
                    IsInit = true;


                    Position_X_Min = -250 - lightObj.UserCoordinate.X;
                    Position_X_Max = 250 - lightObj.UserCoordinate.X;

                    Position_Y_Min = -500 - lightObj.UserCoordinate.Y;
                    Position_Y_Max = 500 - lightObj.UserCoordinate.Y;

                    Position_Z_Min = -250 - lightObj.UserCoordinate.Z;
                    Position_Z_Max = 250 - lightObj.UserCoordinate.Z;
                    IsInit = false;
                }


                propertyName = propertyName.Trim();
                // The group is the text before the first underscore, lowercased: "Position_X"
                // gives "position", "Rotation_Z" gives "rotation"; names like "X_IsEnabled" give
                // "x" and match no case.
                int index = propertyName.IndexOf("_");
                if (index > -1)
                {
                    propertyName = propertyName.Substring(0, index).ToLower();
                    GeneralObject obj = MasterDataManager.Default.GetObject(ObjectId) as GeneralObject;
                    TransformUndoHistory transformUndoHistory = new();
                    transformUndoHistory.ObjId = ObjectId;
                    transformUndoHistory.OwnerUIParts = this;
                    switch (propertyName)
                    {
                        // CreateTransformUndoHistory runs before SaveChangeInfoCenter, so at that
                        // moment the model still holds the previous center; the entry is added
                        // only after Unity has been notified and the model updated.
                        case "position":
                            // 记录形状/轴位移坐标的Undo命令
                            CreateTransformUndoHistory(TransformOperate.Position);
                            NotifyUnityPosition(ObjectId);
                            SaveChangeInfoCenter(ObjectId);
                            AddTransformUndoHistory();
                            break;
                        // Same sequence as for position, using the rotation vector and the
                        // rotation save.
                        case "rotation":
                            // 记录形状/轴旋转角度的Undo命令
                            CreateTransformUndoHistory(TransformOperate.Rotation);
                            NotifyUnityRotation(ObjectId);
                            SaveChangeInfoRotation(ObjectId);
                            AddTransformUndoHistory();
                            break;
                    }
                }

            }
        }
        #endregion

        #region 被激活 销毁
        /// <summary>
        /// override OnActivated虚方法，处理子界面被激活时做的处理
        /// 子界面包含UserControl和Page两种情况被处理
        /// </summary>
        protected override void OnActivated()
        {
            // Handlers are removed before being added again so repeated activation does not leave
            // several handlers for the same token.
            base.OnActivated();

            #region 先注销掉所有通过消息机制注册的消息，避免多次激活的时候，消息处理被多次调用
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);
            #endregion

            // 接收子界面的关闭消息，隐藏子界面用户界面
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                // 处理来自UndoSetting界面发出的需要关闭子界面的消息
                CheckCanbeClose(m);
            });

            // 接收Unity侧发来的坐标变更消息
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter, (o, m) =>
            {
                // Position edits made on the Unity side arrive here as an array of object IDs plus
                // vectors.
                UpdateDeviceConfigInfoCenter(m);
            });

            // 接收Unity侧发来的旋转角变更消息
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation, (o, m) =>
            {
                // Rotation edits from the Unity side use the same ID-and-vector layout.
                UpdateDeviceConfigInfoRotation(m);
            });


            // 处理拖动时撤销的逻辑 切换页面
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                // A drag-undo page switch away from this page withdraws its undo registration and
                // UI hook.
                BaseOnDeactivated();
            });

            // 处理拖动时撤销的逻辑 返回页面
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandActivation, (o, m) =>
            {
                // Returning to the page restores the undo registration and UI hook.
                BaseOnLoad();
            });
        }

        /// <summary>
        /// OnDeactivated
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

          
            // Removes the same five handlers that OnActivated registers, so a deactivated page
            // receives no Unity updates or undo switches.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
        }

        /// <summary>
        /// Order matters only within the pair: the simulation undo registration is removed first,
        /// then the UI hook runs.
        /// </summary>
        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        /// <summary>
        /// Mirror of BaseOnDeactivated: the simulation undo registration is restored, then the UI
        /// hook runs.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction();
        }



        /// <summary>
        /// 收到组件配置页面要求关闭子界路的请求的处理
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // 每个自界面都会订阅该消息
            // 自界面检查该请求是不是发给自己的
            // 不是发给自己的不处理
            if (message.ObjectId != ObjectId)
            {
                // Requests for other objects get no reply from this page.
                return;
            }

            // 是发给自己的
            // 处理该消息（隐藏）
            message.Reply(true);
        }
        #endregion

        #region 更新页面元素值
        /// <summary>
        /// 外部消息触发显示内容更新
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // Raised before the base call so any property changes made during the reload are
            // ignored by OnPropertyChanged.
            IsInit = true;
            base.UpdateShowData( message);

            //通讯层通过gameObjectID获取所需的模型用以向unity发送指令
            //通讯层通过gameObjectID获取所需的模型用以向unity发送指令
            Lightobject = (Model.LightObject)MasterDataManager.Default.GetObject(message);
            // The message text is used as the object ID; if it does not resolve to a light, the
            // displayed values stay as they were. The position range is not recomputed here.
            var obj = Lightobject;
            //UI界面初始化
            if (obj != null)
            {
                //选取指定对象的初始化数据到界面上
                Position_X = obj.ConfigInfo.Center.X;
                Position_Y = obj.ConfigInfo.Center.Y;
                Position_Z = obj.ConfigInfo.Center.Z;
                Rotation_X = obj.ConfigInfo.Rotation.X;
                Rotation_Y = obj.ConfigInfo.Rotation.Y;
                Rotation_Z = obj.ConfigInfo.Rotation.Z;

            }
            // Cleared only after all six values are loaded, so the reload records no undo entry
            // and sends nothing to Unity.
            IsInit = false;
        }
        #endregion


        #region Script联动

        /// <summary>
        /// 设定为初始位置
        /// </summary>
        void LoadPositionData(string objID)
        {

            // X, Y and a tiny Z are set silently; the final Z = 0 is the only change made with
            // IsInit false, so exactly one position undo entry and one Unity update are produced.
            // The detour through 0.000001 makes sure Z really changes; a generated setter raises
            // no notification when the value is already 0.
            IsInit = true;
            Position_X = 0;
            Position_Y = 0;
            Position_Z = 0.000001;
            IsInit = false;
            Position_Z = 0;
        }

        /// <summary>
        /// 设定为初始旋转
        /// </summary>
        void LoadRotationData(string objID)
        {

            // Same technique as LoadPositionData: one silent pass, then a single real change to
            // Rotation_Z triggers the rotation undo and Unity update.
            IsInit = true;
            Rotation_X = 0;
            Rotation_Y = 0;
            Rotation_Z = 0.000001;
            IsInit = false;
            Rotation_Z = 0;
        }
        #endregion

        #region RPC
        /// <summary>
        /// 转发Wpf层的坐标变更消息通知到Unity
        /// </summary>
        /// <param name="objID">零件ID</param>
        void NotifyUnityPosition(string objID)
        {
            // Skipped while a Unity-originated update is being applied, so Unity does not receive
            // its own change back.
            if (isUnitySend)
            {
                return;
            }
            var updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            // GetNumberFloat2 is called with 6 here, the same argument SaveChangeInfoCenter uses,
            // so Unity and the stored model receive matching position values.
            var positionChangeValue = new IIAVector3()
            {
                X = Utilities.Utilities.GetNumberFloat2( Position_X , 6),
                Y = Utilities.Utilities.GetNumberFloat2( Position_Y , 6),
                Z = Utilities.Utilities.GetNumberFloat2( Position_Z , 6)
            };
            // The message is keyed by ObjectId, and its completion callback ignores the result.
            updateObjectMsg.UpdateConfigInfo_CenterWpf(ObjectId, positionChangeValue, (bool v) => { });
        }

        /// <summary>
        /// 转发Wpf层来的旋转角变更消息通知到Unity
        /// </summary>
        /// <param name="objID">零件ID</param>
        void NotifyUnityRotation(string objID)
        {
            // Same Unity-echo guard as NotifyUnityPosition.
            if (isUnitySend)
            {
                return;
            }
            var updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            // Rotation values go through GetNumberFloat2 with 1, matching SaveChangeInfoRotation.
            var rotationChangeValue = new IIAVector3()
            {
                X = Utilities.Utilities.GetNumberFloat2( Rotation_X , 1 ),
                Y = Utilities.Utilities.GetNumberFloat2( Rotation_Y , 1 ),
                Z = Utilities.Utilities.GetNumberFloat2( Rotation_Z , 1 )
            };

            updateObjectMsg.UpdateConfigInfo_RotationWpf(ObjectId, rotationChangeValue, (bool v) => { });
        }
        #endregion

        #region 从Unity侧收到的坐标和Rotation变更信息
        /// <summary>
        /// 消息转发：接受Unity 修改选中的模型的位置
        /// </summary>
        void UpdateDeviceConfigInfoCenter(object obj)
        {
            // Both flags are raised: isUnitySend blocks the send back to Unity, and IsInit blocks
            // undo recording. The model is still saved explicitly below.
            isUnitySend = true;
            IsInit = true;
            // Expected payload: element 0 is a string[] of IDs and element 1 an IIAVector3[]
            // aligned by index. Arrays of any other length are ignored.
            object[] objArray = (object[])obj;
            if (objArray.Length == 2)
            {
                string[] objIDList = (string[])objArray[0];
                if (objIDList.Length != 0)
                {
                    for (int i = 0; i < objIDList.Length; i ++ )
                    {
                        // Each position whose ID equals this page's ObjectId is applied, e.g. IDs
                        // ["a","b"] with ObjectId "b" gives i = 1 and uses vectors[1].
                        if (objIDList[i] == ObjectId)
                        {
                            // The vector at the same index as the matching ID is applied.
                            IIAVector3[] ConfigInfoCenter = (IIAVector3[])objArray[1];
                            // A vector array shorter than the ID list is tolerated: an ID without
                            // a matching vector is skipped.
                            if (ConfigInfoCenter.Length > i)
                            {

                                // The position range is refreshed from the stage before the new
                                // position is shown.
                                var lightObj = MasterDataManager.Default.StageList(true)[0];
                                if (lightObj != null)
                                {

                                    Position_X_Min = -250 - lightObj.UserCoordinate.X;
                                    Position_X_Max = 250 - lightObj.UserCoordinate.X;

                                    Position_Y_Min = -500 - lightObj.UserCoordinate.Y;
                                    Position_Y_Max = 500 - lightObj.UserCoordinate.Y;

                                    Position_Z_Min = -250 - lightObj.UserCoordinate.Z;
                                    Position_Z_Max = 250 - lightObj.UserCoordinate.Z;
                         
                                }

                                var pos = ConfigInfoCenter[i];
                                Position_X = pos.X;
                                Position_Y = pos.Y;
                                Position_Z = pos.Z;

                                // Needed because IsInit suppresses the usual save in
                                // OnPropertyChanged.
                                SaveChangeInfoCenter(ObjectId);
                            }
                        }
                    }
                }
                
            }
            // Both flags are reset after the whole loop, so later user edits follow the normal
            // undo and Unity path.
            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// 消息转发：接受Unity 修改选中的模型的旋转角
        /// </summary>
        void UpdateDeviceConfigInfoRotation(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            object[] objArray = (object[])obj;
            // This handler accepts only a three-element array; it reads IDs from element 0 and
            // vectors from element 1.
            if (objArray.Length == 3)
            {
                string[] objIDList = (string[])objArray[0];
                if (objIDList.Length != 0)
                {
                    for (int i = 0; i < objIDList.Length; i++)
                    {
                        if (objIDList[i] == ObjectId)
                        {
                            // Unlike the center update, the position range is not refreshed here.
                            IIAVector3[] ConfigInfoRotation = (IIAVector3[])objArray[1];
                            if (ConfigInfoRotation.Length > i)
                            {
                                var rotation = ConfigInfoRotation[i];
                                Rotation_X = rotation.X;
                                Rotation_Y = rotation.Y;
                                Rotation_Z = rotation.Z;
                                // Explicit save, as in the center handler, since IsInit blocks the
                                // save in OnPropertyChanged.
                                SaveChangeInfoRotation(ObjectId);
                            }
                        }
                    }
                }
            }
            // Reset after the loop, as in UpdateDeviceConfigInfoCenter.
            IsInit = false;
            isUnitySend = false;
        }
        #endregion

        #region 保存变更后的Transform信息
        /// <summary>
        /// 保存形状坐标矩阵
        /// </summary>
        void SaveChangeInfoCenter(string objID)
        {
            // Nothing is written when the ID does not resolve to a GeneralObject.
            GeneralObject obj = MasterDataManager.Default.GetObject(objID) as GeneralObject;
            if (obj != null)
            {
                IIAVector3 position = new IIAVector3();
                position.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
                position.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
                position.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);
                // A new vector is assigned to Center rather than the existing one being changed
                // field by field.
                obj.ConfigInfo.Center = position;
            }
        }

        /// <summary>
        /// 更新旋转角
        /// </summary>
        void SaveChangeInfoRotation(string objID)
        {
            // Same lookup rule as SaveChangeInfoCenter; rotation uses GetNumberFloat2 with 1
            // instead of 6.
            GeneralObject obj = MasterDataManager.Default.GetObject(objID) as GeneralObject;
            if (obj != null)
            {
                IIAVector3 rotation = new IIAVector3();
                rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
                rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
                rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
                obj.ConfigInfo.Rotation = rotation;
            }
        }
        #endregion

        #region 共通页面与组件控制项正反向的属性处理
        /// <summary>
        /// Position bounds default to -999..999 until a stage entry is found and the ranges are
        /// recomputed from its user coordinate.
        /// </summary>
        [ObservableProperty]
        private double _position_X_Min = -999d;

        [ObservableProperty]
        private double _position_X_Max = 999d;

        [ObservableProperty]
        private double _position_Y_Min = -999d;

        [ObservableProperty]
        private double _position_Y_Max =999d;

        [ObservableProperty]
        private double _position_Z_Min = -999d;

        [ObservableProperty]
        private double _position_Z_Max =999d;
        #endregion


        #region Data  Properties

        // X坐标
        [ObservableProperty]
        double _position_X;

        // Y坐标
        [ObservableProperty]
        double _position_Y;

        // Z坐标
        [ObservableProperty]
        double _position_Z;

        // X轴旋转
        [ObservableProperty]
        double _rotation_X;

        // Y轴旋转
        [ObservableProperty]
        double _rotation_Y;

        // Z轴旋转
        [ObservableProperty]
        double _rotation_Z;

        // X坐标是否可编辑
        [ObservableProperty]
        bool _x_IsEnabled = true;

        // Y坐标是否可编辑
        [ObservableProperty]
        bool _y_IsEnabled = true;

        // Z坐标是否可编辑
        [ObservableProperty]
        bool _z_IsEnabled = true;
        #endregion


        /// <summary>
        /// Applies an undo or redo step to this page only; returns 1 when applied and 0 when the
        /// history is not for this object and page type.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Both the object ID and the exact page type must match, so another page editing the
            // same object ignores this entry.
            if (message.ObjId != ObjectId || message.OwnerUIParts.GetType() != this.GetType())
            {
                return 0;
            }
            // Other history kinds are declined with 0.
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory transmessage = (TransformUndoHistory)message;
                switch (transmessage.Operate)
                {
                    case TransformOperate.Position:
                        // IsInit keeps replaying the value from creating a new undo entry; Unity
                        // is still notified and the model saved by the explicit calls below.
                        IsInit = true;
                        IIAVector3 position;
                        // Undo restores the stored old vector; any other DataType, such as Redo,
                        // applies the new one.
                        if (message.DataType == HistoryType.Undo)
                        {
                            position = (IIAVector3)transmessage.OldTransformDate;
                        }
                        else
                        {
                            position = (IIAVector3)transmessage.NewTransformDate;
                        }
                        Position_X = position.X;
                        Position_Y = position.Y;
                        Position_Z = position.Z;
                        // NotifyUnityPosition and SaveChangeInfoCenter use ObjectId and the
                        // current Position values, not the ID on the history entry.
                        NotifyUnityPosition(transmessage.ObjId);
                        SaveChangeInfoCenter(transmessage.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.Rotation:
                        IsInit = true;
                        IIAVector3 rotation;
                        if (message.DataType == HistoryType.Undo)
                        {
                            rotation = (IIAVector3)transmessage.OldTransformDate;
                        }
                        else
                        {
                            rotation = (IIAVector3)transmessage.NewTransformDate;
                        }
                        Rotation_X = rotation.X;
                        Rotation_Y = rotation.Y;
                        Rotation_Z = rotation.Z;
                        NotifyUnityRotation(transmessage.ObjId);
                        SaveChangeInfoRotation(transmessage.ObjId);
                        IsInit = false;
                        break;
                }
                //选中物体属性更改后应用到物体树
                List<string> notifyObjs = new();
                notifyObjs.Add(ObjectId);
                // Sends this ObjectId under DeviceSelected so views listening on that token can
                // refresh after the undo or redo.
                WeakReferenceMessenger.Default.Send(notifyObjs, MessageToken.DeviceSelected);
                return 1;
            }
            return 0;
        }
    }
}
