/*
 * Backs a page that edits one object's position, rotation and scale, and runs a rotation about a
 * chosen center, keeping three copies in step: the bound properties, the object's ConfigInfo in
 * the master data, and the scene reached through UpdateObjectMsg. A user edit raises
 * PropertyChanged, and OnPropertyChanged then takes a before-snapshot, pushes the vector out,
 * writes it into ConfigInfo and stores the after-snapshot as an undo record. Updates arriving
 * through the messenger, undo replays and data loads assign the same properties with IsInit set,
 * so they skip that path. Incoming updates also set isUnitySend so nothing is sent back. Messenger
 * handlers are registered on activation and removed on deactivation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Enumeration;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    public partial class TransformPageViewModel : BasePageViewModel
    {
        /// <summary>Ui上Undo对应的方法</summary>
        public Action UIUndoAction;

        /// <summary>Ui上取消Undo对应的方法</summary>
        public Action UnUIUndoAction;

        #region ObservableProperty Position Rotation Scale

        /// <summary>
        /// Position
        /// </summary>
        [ObservableProperty]
        private double _position_X;

        /// <summary>
        /// Position
        /// </summary>
        [ObservableProperty]
        private double _position_Y;

        /// <summary>
        /// Position
        /// </summary>
        [ObservableProperty]
        private double _position_Z;

        /// <summary>
        /// Rotation
        /// </summary>
        [ObservableProperty]
        private double _rotation_X;

        /// <summary>
        /// Rotation
        /// </summary>
        [ObservableProperty]
        private double _rotation_Y;

        /// <summary>
        /// Rotation
        /// </summary>
        [ObservableProperty]
        private double _rotation_Z;

        /// <summary>
        /// Scale
        /// </summary>
        [ObservableProperty]
        private double _scale_X;

        /// <summary>
        /// Scale
        /// </summary>
        [ObservableProperty]
        private double _scale_Y;

        /// <summary>
        /// Scale
        /// </summary>
        [ObservableProperty]
        private double _scale_Z;

        /// <summary>
        /// Expandedcontent
        /// </summary>
        [ObservableProperty]
        private Uri _expandContent;

        /// <summary>
        /// Scale 显示: true 非显示: false
        /// </summary>
        [ObservableProperty]
        private bool _isShowScale;

        /// <summary>
        /// 相对机器人的最小值
        /// </summary>
        [ObservableProperty]
        private double _positionMinX;

        /// <summary>
        /// 相对机器人的最大值
        /// </summary>
        [ObservableProperty]
        private double _positionMaxX;

        /// <summary>
        /// 相对机器人的最小值
        /// </summary>
        [ObservableProperty]
        private double _positionMinY;

        /// <summary>
        /// 相对机器人的最大值
        /// </summary>
        [ObservableProperty]
        private double _positionMaxY;

        /// <summary>
        /// 相对机器人的最小值
        /// </summary>
        [ObservableProperty]
        private double _positionMinZ;

        /// <summary>
        /// 相对机器人的最大值
        /// </summary>
        [ObservableProperty]
        private double _positionMaxZ;
        #endregion

        #region Centered rotation

        /// <summary>
        /// 是否由Unity发送过来
        /// </summary>
        private bool isUnitySend;

        /// <summary>
        /// 绕水平面两轴旋转
        /// </summary>
        private bool _isHorizontalPlaneMode;

        /// <summary>
        /// 绕垂直面两轴旋转
        /// </summary>
        private bool _isVerticalPlaneMode;

        /// <summary>
        /// 绕自身Z轴旋转
        /// </summary>
        private bool _isRollMode;

        /// <summary>
        /// 旋转中心X
        /// </summary>
        [ObservableProperty]
        private double _center_X;

        /// <summary>
        /// 旋转中心Y
        /// </summary>
        [ObservableProperty]
        private double _center_Y;

        /// <summary>
        /// 旋转中心Z
        /// </summary>
        [ObservableProperty]
        private double _center_Z;

        /// <summary>
        /// Position 相对机器人的最小值
        /// </summary>
        [ObservableProperty]
        private double _centerMinX;

        /// <summary>
        /// Position 相对机器人的最大值
        /// </summary>
        [ObservableProperty]
        private double _centerMaxX;

        /// <summary>
        /// Position 相对机器人的最小值
        /// </summary>
        [ObservableProperty]
        private double _centerMinY;

        /// <summary>
        /// Position 相对机器人的最大值
        /// </summary>
        [ObservableProperty]
        private double _centerMaxY;

        /// <summary>
        /// Lower bound for Center_Z, computed like the other center bounds as -250 minus the
        /// stage's user Z.
        /// </summary>
        [ObservableProperty]
        private double _centerMinZ;

        /// <summary>
        /// Upper bound for Center_Z; with a user Z of 30 the center Z range runs from -280 to 220.
        /// </summary>
        [ObservableProperty]
        private double _centerMaxZ;

        /// <summary>
        /// Gets or sets 列表
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<float, string>> _angleList = new ObservableCollection<KeyValuePair<float, string>>();

        /// <summary>Gets or sets 预设角度选择框列表的选中索引</summary>
        [ObservableProperty]
        private int _selectedAngleIndex;

        /// <summary>
        /// Backing field for SelectedAngle; 0 matches the manual entry at the top of AngleList.
        /// </summary>
        private float _selectedAngle;

        /// <summary>
        /// Backing field for RotationAngle, the angle sent by ExecuteRotation; a nonzero value is
        /// what enables that command.
        /// </summary>
        private float _rotationAngle;

        /// <summary>
        /// True only while RotationAngle is nonzero, kept by UpdateExecuteRotationEnabled and reset
        /// to false by LoadCenteredRotationData.
        /// </summary>
        [ObservableProperty]
        private bool _isExecuteRotationEnabled;

        /// <summary>
        /// Backing field for IsRotationAngleEnabled; false while a preset other than the manual
        /// entry is selected.
        /// </summary>
        private bool _isRotationAngleEnabled;

        /// <summary>
        /// False while IsVerticalPlaneMode is on, so the center's X can't be typed in that mode.
        /// </summary>
        [ObservableProperty]
        private bool _isCenterXEnabled;

        /// <summary>
        /// False while IsHorizontalPlaneMode is on; LoadCenteredRotationData starts in that mode,
        /// so Y begins disabled.
        /// </summary>
        [ObservableProperty]
        private bool _isCenterYEnabled;

        /// <summary>
        /// False while IsRollMode is on.
        /// </summary>
        [ObservableProperty]
        private bool _isCenterZEnabled;

        /// <summary>
        /// Font size for the radio button labels, set by UpdateFontSizeByLanguage to 14 for ja_JP
        /// and 12 for every other language.
        /// </summary>
        [ObservableProperty]
        private double _radioTextFontSize = 14;
        #endregion

        /// <summary>
        /// Sets up the language-dependent parts, reads the object named by ObjectId and derives the
        /// allowed position and center ranges from the first stage. All of this runs with IsInit
        /// set, so none of these assignments reaches the undo path in OnPropertyChanged.
        /// </summary>
        public TransformPageViewModel()
        {
            // 激活模式
            if (!IsActive)
            {
                // Activating the recipient is what runs OnActivated, which registers the messenger
                // handlers this view model relies on.
                IsActive = true;
            }
            UpdateFontSizeByLanguage();
            initSelectedAngle();
            // objData is dereferenced on the next lines, so an object for ObjectId has to exist
            // when the page is built.
            BaseObject objData = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            IsInit = true;
            if (objData.ObjType == ObjectTypes.Structure)
            {
                // Scale editing is shown only for structures; other object types keep IsShowScale
                // false.
                IsShowScale = true;
            }

            // Only the first stage in the list feeds the ranges.
            StageObject stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
            if (stage != null)
            {
                // Each range is a fixed interval shifted by minus the stage's user coordinate.
                // With UserCoordinate.X = 100, X runs from -350 to 150. Y uses ±500 instead of
                // ±250.
                PositionMinX = -250 - stage.UserCoordinate.X;
                PositionMaxX = 250 - stage.UserCoordinate.X;
                PositionMinY = -500 - stage.UserCoordinate.Y;
                PositionMaxY = 500 - stage.UserCoordinate.Y;
                PositionMinZ = -250 - stage.UserCoordinate.Z;
                PositionMaxZ = 250 - stage.UserCoordinate.Z;

                // The rotation center gets the same ranges as the position.
                CenterMinX = -250 - stage.UserCoordinate.X;
                CenterMaxX = 250 - stage.UserCoordinate.X;
                CenterMinY = -500 - stage.UserCoordinate.Y;
                CenterMaxY = 500 - stage.UserCoordinate.Y;
                CenterMinZ = -250 - stage.UserCoordinate.Z;
                CenterMaxZ = 250 - stage.UserCoordinate.Z;
            }

            // From here on, property changes count as user edits.
            IsInit = false;
        }

        #region Centered rotation

        /// <summary>
        /// Gets or sets a value indicating whether 绕水平面两轴旋转
        /// </summary>
        public bool IsHorizontalPlaneMode
        {
            get => _isHorizontalPlaneMode;
            set
            {
                // Turning this mode on disables the center's Y input and turning it off enables it
                // again. The setter doesn't clear the other two mode flags.
                SetProperty(ref _isHorizontalPlaneMode, value);
                if (value)
                {
                    IsCenterYEnabled = false;
                }
                else
                {
                    IsCenterYEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 绕垂直面两轴旋转
        /// </summary>
        public bool IsVerticalPlaneMode
        {
            get => _isVerticalPlaneMode;
            set
            {
                // Same pairing for the vertical plane mode, which controls the center's X input.
                SetProperty(ref _isVerticalPlaneMode, value);
                if (value)
                {
                    IsCenterXEnabled = false;
                }
                else
                {
                    IsCenterXEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 绕自身Z轴旋转
        /// </summary>
        public bool IsRollMode
        {
            get => _isRollMode;
            set
            {
                // Same pairing for roll mode, which controls the center's Z input.
                SetProperty(ref _isRollMode, value);
                if (value)
                {
                    IsCenterZEnabled = false;
                }
                else
                {
                    IsCenterZEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets 预设角度
        /// </summary>
        public float SelectedAngle
        {
            get => _selectedAngle;
            set
            {
                SetProperty(ref this._selectedAngle, value);
                // Choosing a preset copies it into RotationAngle, which in turn updates
                // IsExecuteRotationEnabled. A nonzero preset locks the manual angle input, and
                // picking the 0 entry unlocks it. For example, choosing 72 sets RotationAngle to
                // 72, enables ExecuteRotation and disables typing.
                this.RotationAngle = value;
                if (SelectedAngle != 0)
                {
                    IsRotationAngleEnabled = false;
                }
                else
                {
                    IsRotationAngleEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets 旋转角度
        /// </summary>
        public float RotationAngle
        {
            get => _rotationAngle;
            set
            {
                SetProperty(ref this._rotationAngle, value);
                // Every change of the angle, whether typed or from a preset, re-evaluates whether
                // ExecuteRotation may run.
                UpdateExecuteRotationEnabled();
            }
        }

        /// <summary>
        /// Binds the enabled state of the manual angle input; only SelectedAngle and
        /// LoadCenteredRotationData change it here.
        /// </summary>
        public bool IsRotationAngleEnabled
        {
            get => _isRotationAngleEnabled;
            set => SetProperty(ref _isRotationAngleEnabled, value);
        }
        #endregion

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="e">传递值</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs the base notification first. Then, only for changes made while IsInit is false,
            // it refreshes the ranges and routes transform edits into the undo and sync path.
            base.OnPropertyChanged(e);
            if (IsInit == false)
            {
                string name = e.PropertyName;
                if (!string.IsNullOrEmpty(name))
                {
                    // 获取坐标范围值
                    StageObject stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                    if (stage != null)
                    {
                        // IsInit is raised while the ranges are rewritten, so the notifications
                        // those setters raise don't come back into this block.
                        IsInit = true;
                        PositionMinX = -250 - stage.UserCoordinate.X;
                        PositionMaxX = 250 - stage.UserCoordinate.X;
                        PositionMinY = -500 - stage.UserCoordinate.Y;
                        PositionMaxY = 500 - stage.UserCoordinate.Y;
                        PositionMinZ = -250 - stage.UserCoordinate.Z;
                        PositionMaxZ = 250 - stage.UserCoordinate.Z;

                        CenterMinX = -250 - stage.UserCoordinate.X;
                        CenterMaxX = 250 - stage.UserCoordinate.X;
                        CenterMinY = -500 - stage.UserCoordinate.Y;
                        CenterMaxY = 500 - stage.UserCoordinate.Y;
                        CenterMinZ = -250 - stage.UserCoordinate.Z;
                        CenterMaxZ = 250 - stage.UserCoordinate.Z;
                        IsInit = false;
                    }
                    // The group is the part of the name before the first underscore, lowercased.
                    // Position_X gives position and Scale_Z gives scale. Center_X gives center and
                    // falls to default. Names with no underscore, such as IsShowScale, are
                    // skipped.
                    name = name.Trim();
                    int i = name.IndexOf("_");
                    if (i > -1)
                    {
                        name = name.Substring(0, i).ToLower();

                        GeneralObject objData = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                        var transObj = new TransformUndoHistory();
                        transObj.ObjId = ObjectId;
                        transObj.OwnerUIParts = this;
                        switch (name)
                        {
                            case "position":
                                // Order matters in each case. The before-snapshot is read from
                                // ConfigInfo before the SaveChangeInfo call overwrites it, and
                                // AddTransformUndoHistory after the switch reads the saved values
                                // as the after-state.
                                CreateTransformUndoHistory(TransformOperate.Position);
                                NotifyUnityPosition(ObjectId);
                                SaveChangeInfoCenter(ObjectId);
                                break;
                            case "rotation":
                                CreateTransformUndoHistory(TransformOperate.Rotation);
                                NotifyUnityRotation(ObjectId);
                                SaveChangeInfoRotation(ObjectId);
                                break;
                            case "scale":
                                CreateTransformUndoHistory(TransformOperate.Scale);
                                NotifyUnityScale(ObjectId);
                                SaveChangeInfoScale(ObjectId);
                                break;
                            // Any other group returns before AddTransformUndoHistory, so no record
                            // is added.
                            default:
                                return;
                        }

                        // Completes the record that CreateTransformUndoHistory opened for the
                        // matching group.
                        AddTransformUndoHistory();
                    }
                }
            }
        }

        /// <summary>登録メッセージ</summary>
        protected override void OnActivated()
        {
            // Each registration pairs a token with a handler. OnDeactivated removes the same six,
            // so a token added here needs a matching Unregister there.
            base.OnActivated();

            // 关闭编辑界面
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(
                this,
                MessageToken.TransformPageClose,
                (o, m) => CheckCanbeClose(m));

            // 更新中心位置的值
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.DeviceUpdateConfigInfoCenter,
                (o, m) => UpdateDeviceConfigInfoCenter(m));

            // 更新旋转角度的值
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.DeviceUpdateConfigInfoRotation,
                (o, m) => UpdateDeviceConfigInfoRotation(m));

            // 更新尺寸的值
            WeakReferenceMessenger.Default.Register<object, string>(
                this,
                MessageToken.DeviceUpdateConfigInfoScale,
                (o, m) => UpdateDeviceConfigInfoScale(m));

            // SIMUndo功能失效
            WeakReferenceMessenger.Default.Register<object, string>(this,
                MessageToken.SimUndoCommandDeactivate,
                (o, m) => UnLoad());

            //SIMUndo功能激活
            WeakReferenceMessenger.Default.Register<object, string>(this,
                MessageToken.SimUndoCommandActivation,
                (o, m) => Load());
        }

        /// <summary>解除メッセージ</summary>
        protected override void OnDeactivated()
        {
            // Unregisters exactly the tokens registered in OnActivated.
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
        }

        /// <summary>
        /// 初始化展示数据
        /// </summary>
        /// <param name="obj">传递值</param>
        public override void InitShowData(object obj)
        {
            // A null argument becomes an empty string and, like any unknown name, matches no case
            // and leaves the data untouched.
            string showType = obj == null ? string.Empty : obj.ToString();

            switch (showType)
            {
                // Position, Rotation and Scale reset the fields to their defaults through the
                // user-edit path, so the reset is sent out, saved and recorded for undo.
                // CenteredRotation only resets the centered rotation controls.
                case "Position":
                    LoadPositionData(ObjectId);
                    break;
                case "Rotation":
                    LoadRotationData(ObjectId);
                    break;
                case "Scale":
                    LoadScalingData(ObjectId);
                    break;
                case "CenteredRotation":
                    LoadCenteredRotationData(ObjectId);
                    break;
            }
        }

        /// <summary>ExecuteRotation命令</summary>
        [RelayCommand]
        public void ExecuteRotation()
        {
            // Builds the center, angle and mode, takes a combined position-and-rotation snapshot,
            // and asks UpdateObjectMsg to compute the centered rotation for ObjectId.
            var commMgr = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            CenteredRotationInfo config = new CenteredRotationInfo();
            config.RotationCenter = new IIAVector3
            {
                X = Utilities.Utilities.GetNumberFloat2(Center_X, 6),
                Y = Utilities.Utilities.GetNumberFloat2(Center_Y, 6),
                Z = Utilities.Utilities.GetNumberFloat2(Center_Z, 6),
            };
            config.RotationAngle = RotationAngle;
            // The mode integer comes from the three flags, with horizontal taking priority over
            // vertical and vertical over roll.
            config.AngleMode = GetAngleMode(IsHorizontalPlaneMode, IsVerticalPlaneMode, IsRollMode);
            CenteredRotationObject rotateObj = new CenteredRotationObject();
            rotateObj.RotationCenter = config.RotationCenter;
            rotateObj.RotationAngle = config.RotationAngle;
            rotateObj.AngleMode = config.AngleMode;

            // The snapshot has to be taken before the request, because the callback below records
            // the after-state from ConfigInfo.
            CreateTransformUndoHistory(TransformOperate.PositionRotation);
            commMgr.CalcCenteredRotationWpf(ObjectId, rotateObj, v =>
            {
                // Only a successful result pushes, saves and completes the record. On failure no
                // record is passed to UndoUtils, and the snapshot stays in undoHistory until the
                // next CreateTransformUndoHistory replaces it.
                if (v)
                {
                    NotifyUnityPosition(ObjectId);
                    SaveChangeInfoCenter(ObjectId);
                    NotifyUnityRotation(ObjectId);
                    SaveChangeInfoRotation(ObjectId);
                    AddTransformUndoHistory();
                }
            });
        }

        /// <summary>
        /// 判断画面是否可关闭
        /// </summary>
        /// <param name="message">message</param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Answers a close request for this object with true unless an expand page is loaded
            // and refuses.
            bool isCanClose = true;

            // Requests for other objects return without replying, which leaves the answer to the
            // page that owns that object.
            if (ObjectId != message.ObjectId)
            {
                return;
            }

            // 需要检查关联页面的状态
            if (ExpandContent != null)
            {
                // The nested request goes to the expand page under SettingExpandPageClose on
                // another task, and this handler blocks on Wait until that task finishes. The
                // reply below therefore already carries the expand page's answer.
                var task = new System.Threading.Tasks.Task(() =>
                {
                    isCanClose = WeakReferenceMessenger.Default.Send<CloseSubPageRequestMessager<bool>, string>(
                            new CloseSubPageRequestMessager<bool>(ObjectId),
                            MessageToken.SettingExpandPageClose);
                });
                task.Start();
                task.Wait();
            }

            // isCanClose stays true when no expand page is set.
            message.Reply(isCanClose);
        }

        /// <summary>
        /// 更新展示数据
        /// </summary>
        /// <param name="message">消息内容</param>
        public override void UpdateShowData(string message)
        {
            // Reloads every field from the object named by the message with IsInit set, so filling
            // the page creates no undo records and pushes nothing out.
            IsInit = true;
            base.UpdateShowData(message);
            GeneralObject objData = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (objData != null)
            {
                this.Position_X = objData.ConfigInfo.Center.X;
                this.Position_Y = objData.ConfigInfo.Center.Y;
                this.Position_Z = objData.ConfigInfo.Center.Z;
                this.Rotation_X = objData.ConfigInfo.Rotation.X;
                this.Rotation_Y = objData.ConfigInfo.Rotation.Y;
                this.Rotation_Z = objData.ConfigInfo.Rotation.Z;
                this.Scale_X = objData.ConfigInfo.Scaling.X;
                this.Scale_Y = objData.ConfigInfo.Scaling.Y;
                this.Scale_Z = objData.ConfigInfo.Scaling.Z;
                // Only cylinders and tori get an expand page; other structures and non-structures
                // leave ExpandContent as it was.
                if (objData.ObjType == ObjectTypes.Structure)
                {
                    // 特殊编辑项目(仅有圆筒/甜甜圈)
                    StructureTypes type = ((StructureObject)objData).StructureType;
                    if (type == StructureTypes.Cylinder)
                    {
                        ExpandContent = new Uri("TransformExpandCylinderPage.xaml", UriKind.Relative);
                    }
                    else if (type == StructureTypes.Torus)
                    {
                        ExpandContent = new Uri("TransformExpandTorusPage.xaml", UriKind.Relative);
                    }
                }
            }

            // Each reload also resets the centered rotation controls to horizontal mode, zero
            // center and zero angle.
            LoadCenteredRotationData(ObjectId);
            IsInit = false;
        }

        /// <summary>
        /// 初始化Position
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void LoadPositionData(string objID)
        {
            // Resets the position to zero in a way that always raises a change. X and Y are zeroed
            // silently and Z is parked at 0.000001, and only the last assignment to 0 runs with
            // IsInit false. Because that step always changes the value, OnPropertyChanged sees
            // Position_Z even when the position was already zero, and it sends, saves and records
            // the whole vector.
            IsInit = true;
            this.Position_X = 0;
            this.Position_Y = 0;
            this.Position_Z = 0.000001;
            IsInit = false;
            this.Position_Z = 0;
        }

        /// <summary>
        /// 初始化Rotation
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void LoadRotationData(string objID)
        {
            // Same pattern for rotation: the final change of Rotation_Z from 0.000001 to 0 drives
            // one rotation update for the whole vector.
            IsInit = true;
            this.Rotation_X = 0;
            this.Rotation_Y = 0;
            this.Rotation_Z = 0.000001;
            IsInit = false;
            this.Rotation_Z = 0;
        }

        /// <summary>
        /// 初始化Scaling
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void LoadScalingData(string objID)
        {
            // Same pattern with scale defaults of 1: Scale_Z passes through 0.000001 before it
            // becomes 1.
            IsInit = true;
            this.Scale_X = 1;
            this.Scale_Y = 1;
            this.Scale_Z = 0.000001;
            IsInit = false;
            this.Scale_Z = 1;
        }

        /// <summary>初始化中心旋转</summary>
        /// <param name="objID">设备ID</param>
        private void LoadCenteredRotationData(string objID)
        {
            // Runs without IsInit, so each setter here only triggers the range refresh in
            // OnPropertyChanged. The Center_X, Center_Y and Center_Z names land in its default
            // case and add no record.
            IsHorizontalPlaneMode = true;
            IsVerticalPlaneMode = false;
            IsRollMode = false;
            IsCenterXEnabled = true;
            IsCenterYEnabled = false;
            IsCenterZEnabled = true;
            this.Center_X = 0;
            this.Center_Y = 0;
            this.Center_Z = 0;
            // RotationAngle is zeroed before SelectedAngle. Setting SelectedAngle to 0 writes
            // RotationAngle again and re-enables the manual input, and the two lines after it
            // restate that end state.
            this.RotationAngle = 0;
            this.SelectedAngle = 0;
            IsExecuteRotationEnabled = false;
            IsRotationAngleEnabled = true;
        }

        /// <summary>
        /// GET ANGLE MODE
        /// </summary>
        /// <param name="isHorizontalPlaneMode">水平面</param>
        /// <param name="isVerticalPlaneMode">垂直面</param>
        /// <param name="isRollMode">自身Z轴旋转</param>
        /// <returns>旋转方式</returns>
        private int GetAngleMode(bool isHorizontalPlaneMode, bool isVerticalPlaneMode, bool isRollMode)
        {
            // Returns 0 for horizontal, 1 for vertical and 2 for roll, checked in that order. When
            // several flags are true the first one wins, and all false also gives 0.
            int angMode = 0;
            if (isHorizontalPlaneMode)
            {
                angMode = 0;
            }
            else if (isVerticalPlaneMode)
            {
                angMode = 1;
            }
            else if (isRollMode)
            {
                angMode = 2;
            }

            return angMode;
        }

        /// <summary>
        /// NotifyUnityPosition
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void NotifyUnityPosition(string objID)
        {
            // isUnitySend is true only inside the UpdateDeviceConfigInfo handlers, and returning
            // here keeps a value that came from the scene from being sent straight back.
            if (isUnitySend)
            {
                return;
            }

            // The current Position properties are sent through GetNumberFloat2 with 6, the same
            // argument SaveChangeInfoCenter uses, so the scene and ConfigInfo receive the same
            // numbers. The objID parameter is not read; ObjectId is used.
            IIAVector3 vec = new IIAVector3
            {
                X = Utilities.Utilities.GetNumberFloat2(Position_X, 6),
                Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6),
                Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6),
            };

            var commMgr = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            commMgr.UpdateConfigInfo_CenterWpf(ObjectId, vec, v => { });
        }

        /// <summary>
        /// NotifyUnityRotation
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void NotifyUnityRotation(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            // Rotation passes 1 instead of 6 to GetNumberFloat2, matching SaveChangeInfoRotation.
            IIAVector3 vec = new IIAVector3
            {
                X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1),
                Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1),
                Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1),
            };

            var commMgr = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            commMgr.UpdateConfigInfo_RotationWpf(ObjectId, vec, v => { });
        }

        /// <summary>
        /// NotifyUnityScale
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void NotifyUnityScale(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            // Scale passes 6, matching SaveChangeInfoScale.
            IIAVector3 vec = new IIAVector3
            {
                X = Utilities.Utilities.GetNumberFloat2(Scale_X, 6),
                Y = Utilities.Utilities.GetNumberFloat2(Scale_Y, 6),
                Z = Utilities.Utilities.GetNumberFloat2(Scale_Z, 6),
            };

            var commMgr = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            commMgr.UpdateConfigInfo_ScaleWpf(ObjectId, vec, v => { });
        }

        /// <summary>
        /// UpdateDeviceConfigInfoCenter
        /// </summary>
        /// <param name="obj">参数</param>
        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            // Applies a position pushed from the scene. Both flags are raised, so the property
            // setters neither start an undo record nor send the value back, and both are cleared
            // again after the checks.
            isUnitySend = true;
            IsInit = true;
            // The payload is an object array of two items: target ids, then vectors. Only the
            // first id is compared and only the first vector is used. With ids {A, B}, the page
            // for A applies the move and the page for B ignores it.
            object[] data = (object[])obj;
            if (data.Length == 2)
            {
                var targetObjIds = (string[])data[0];
                if (targetObjIds.Length > 0 && targetObjIds[0] == ObjectId)
                {
                    var translations = (IIAVector3[])data[1];
                    if (translations.Length > 0)
                    {
                        // Only the position ranges are refreshed here; the center ranges keep
                        // their values.
                        StageObject stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
                        if (stage != null)
                        {
                            PositionMinX = -250 - stage.UserCoordinate.X;
                            PositionMaxX = 250 - stage.UserCoordinate.X;
                            PositionMinY = -500 - stage.UserCoordinate.Y;
                            PositionMaxY = 500 - stage.UserCoordinate.Y;
                            PositionMinZ = -250 - stage.UserCoordinate.Z;
                            PositionMaxZ = 250 - stage.UserCoordinate.Z;
                        }
                        var trans = translations[0];
                        this.Position_X = trans.X;
                        this.Position_Y = trans.Y;
                        this.Position_Z = trans.Z;
                        // ConfigInfo is updated without an undo record, because IsInit kept
                        // OnPropertyChanged out of its undo path.
                        SaveChangeInfoCenter(ObjectId);
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// UpdateDeviceConfigInfoRotation
        /// </summary>
        /// <param name="obj">参数</param>
        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            object[] data = (object[])obj;
            // Rotation payloads are expected to have three items, and only the first two are read.
            if (data.Length == 3)
            {
                var targetObjIds = (string[])data[0];
                if (targetObjIds.Length > 0 && targetObjIds[0] == ObjectId)
                {
                    var rotations = (IIAVector3[])data[1];
                    if (rotations.Length > 0)
                    {
                        var rotation = rotations[0];
                        this.Rotation_X = rotation.X;
                        this.Rotation_Y = rotation.Y;
                        this.Rotation_Z = rotation.Z;
                        SaveChangeInfoRotation(ObjectId);
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// UpdateDeviceConfigInfoScale
        /// </summary>
        /// <param name="obj">参数</param>
        private void UpdateDeviceConfigInfoScale(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            object[] data = (object[])obj;
            // Scale payloads have the same two-item layout as the center update.
            if (data.Length == 2)
            {
                var targetObjIds = (string[])data[0];
                if (targetObjIds.Length > 0 && targetObjIds[0] == ObjectId)
                {
                    var scalings = (IIAVector3[])data[1];
                    if (scalings.Length > 0)
                    {
                        var scaling = scalings[0];
                        this.Scale_X = scaling.X;
                        this.Scale_Y = scaling.Y;
                        this.Scale_Z = scaling.Z;
                        SaveChangeInfoScale(ObjectId);
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// SaveChangeInfoCenter
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void SaveChangeInfoCenter(string objID)
        {
            // Writes the current Position properties into ConfigInfo.Center as a new vector.
            // AddTransformUndoHistory later reads this value as the after-state. A missing object
            // leaves everything unchanged.
            GeneralObject objData = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (objData != null)
            {
                objData.ConfigInfo.Center = new IIAVector3
                {
                    X = Utilities.Utilities.GetNumberFloat2(Position_X, 6),
                    Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6),
                    Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6),
                };
            }
        }

        /// <summary>
        /// SaveChangeInfoRotation
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void SaveChangeInfoRotation(string objID)
        {
            // Same for ConfigInfo.Rotation, using the rotation argument of 1.
            GeneralObject objData = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (objData != null)
            {
                objData.ConfigInfo.Rotation = new IIAVector3
                {
                    X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1),
                    Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1),
                    Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1),
                };
            }
        }

        /// <summary>
        /// SaveChangeInfoScale
        /// </summary>
        /// <param name="objID">设备ID</param>
        private void SaveChangeInfoScale(string objID)
        {
            // Same for ConfigInfo.Scaling.
            GeneralObject objData = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (objData != null)
            {
                objData.ConfigInfo.Scaling = new IIAVector3
                {
                    X = Utilities.Utilities.GetNumberFloat2(Scale_X, 6),
                    Y = Utilities.Utilities.GetNumberFloat2(Scale_Y, 6),
                    Z = Utilities.Utilities.GetNumberFloat2(Scale_Z, 6),
                };
            }
        }

        /// <summary>更新RotationExecute是否能执行</summary>
        private void UpdateExecuteRotationEnabled() =>
                    IsExecuteRotationEnabled = RotationAngle != default;

        /// <summary>OnUndoCallback</summary>
        /// <param name="recipient">操作对象甲</param>
        /// <param name="message">消息</param>
        /// <returns>处理结果</returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Replays one record if it belongs to this object and was created by a page of this
            // type. Returns 1 when applied and 0 when the record is left for another handler.
            if (message.ObjId != ObjectId)
            {
                return 0;
            }

            if (message.OwnerUIParts.GetType() != this.GetType())
            {
                return 0;
            }

            // Undo restores OldTransformDate, and any other DataType restores NewTransformDate.
            // Values are assigned with IsInit set so the replay adds no new record, and then they
            // are pushed and saved explicitly.
            if (message is TransformUndoHistory objKind)
            {
                switch (objKind.Operate)
                {
                    case TransformOperate.Position:
                        IsInit = true;
                        IIAVector3 pos;
                        if (message.DataType == HistoryType.Undo)
                        {
                            pos = (IIAVector3)objKind.OldTransformDate;
                        }
                        else
                        {
                            pos = (IIAVector3)objKind.NewTransformDate;
                        }

                        this.Position_X = pos.X;
                        this.Position_Y = pos.Y;
                        this.Position_Z = pos.Z;
                        NotifyUnityPosition(objKind.ObjId);
                        SaveChangeInfoCenter(objKind.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.Rotation:
                        IsInit = true;
                        IIAVector3 rot;
                        if (message.DataType == HistoryType.Undo)
                        {
                            rot = (IIAVector3)objKind.OldTransformDate;
                        }
                        else
                        {
                            rot = (IIAVector3)objKind.NewTransformDate;
                        }

                        this.Rotation_X = rot.X;
                        this.Rotation_Y = rot.Y;
                        this.Rotation_Z = rot.Z;
                        NotifyUnityRotation(objKind.ObjId);
                        SaveChangeInfoRotation(objKind.ObjId);
                        IsInit = false;
                        break;
                    case TransformOperate.Scale:
                        IsInit = true;
                        IIAVector3 sca;
                        if (message.DataType == HistoryType.Undo)
                        {
                            sca = (IIAVector3)objKind.OldTransformDate;
                        }
                        else
                        {
                            sca = (IIAVector3)objKind.NewTransformDate;
                        }

                        this.Scale_X = sca.X;
                        this.Scale_Y = sca.Y;
                        this.Scale_Z = sca.Z;
                        NotifyUnityScale(objKind.ObjId);
                        SaveChangeInfoScale(objKind.ObjId);
                        IsInit = false;
                        break;
                    // Centered rotation records hold a ConfigInformation with both center and
                    // rotation, so both are restored and both are sent.
                    case TransformOperate.PositionRotation:
                        IsInit = true;
                        ConfigInformation config = null;
                        if (message.DataType == HistoryType.Undo)
                        {
                            config = (ConfigInformation)objKind.OldTransformDate;
                        }
                        else
                        {
                            config = (ConfigInformation)objKind.NewTransformDate;
                        }

                        this.Position_X = config.Center.X;
                        this.Position_Y = config.Center.Y;
                        this.Position_Z = config.Center.Z;
                        this.Rotation_X = config.Rotation.X;
                        this.Rotation_Y = config.Rotation.Y;
                        this.Rotation_Z = config.Rotation.Z;
                        NotifyUnityPosition(objKind.ObjId);
                        NotifyUnityRotation(objKind.ObjId);
                        SaveChangeInfoCenter(objKind.ObjId);
                        SaveChangeInfoRotation(objKind.ObjId);
                        IsInit = false;
                        break;
                }

                // After any TransformUndoHistory for this page, whatever its Operate, the object
                // is announced as selected through DeviceSelected with a one-item list holding its
                // id.
                var data = new List<string>();
                data.Add(ObjectId);
                WeakReferenceMessenger.Default.Send(data, MessageToken.DeviceSelected);

                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// SimUndo功能激活
        /// </summary>
        public void Load()
        {
            // Registers the undo action and then runs UIUndoAction, which has to be assigned
            // before the activation message arrives.
            SimRegisterUndoAction();
            UIUndoAction.Invoke();
        }

        /// <summary>
        /// SimUndo功能失效
        /// </summary>
        public void UnLoad()
        {
            // Mirror of Load: it unregisters the undo action and runs UnUIUndoAction, which has to
            // be assigned as well.
            SimUnregisterUndoAction();
            UnUIUndoAction.Invoke();
        }

        /// <summary>创建记录</summary>
        /// <param name="operate">操作</param>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // Nothing is recorded while UndoUtils is locked, and undoHistory then keeps whatever
            // it held before.
            if (UndoUtils.IsLocked())
            {
                return;
            }

            // undoHistory holds the open record between this call and AddTransformUndoHistory; a
            // new call replaces any record that was not yet added.
            undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            GeneralObject dev = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (dev == null)
            {
                // Without the object there is nothing to snapshot, so the open record is dropped
                // and the later Add does nothing.
                undoHistory = null;
                return;
            }

            switch (operate)
            {
                case TransformOperate.Position:
                    // The snapshot is built field by field into a new vector, so the new Center
                    // that SaveChangeInfoCenter assigns later doesn't reach it.
                    IIAVector3 pos = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Center.X,
                        Y = dev.ConfigInfo.Center.Y,
                        Z = dev.ConfigInfo.Center.Z,
                    };
                    undoHistory.OldTransformDate = pos;
                    break;
                case TransformOperate.Rotation:
                    IIAVector3 rot = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Rotation.X,
                        Y = dev.ConfigInfo.Rotation.Y,
                        Z = dev.ConfigInfo.Rotation.Z,
                    };
                    undoHistory.OldTransformDate = rot;
                    break;
                case TransformOperate.Scale:
                    IIAVector3 sca = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Scaling.X,
                        Y = dev.ConfigInfo.Scaling.Y,
                        Z = dev.ConfigInfo.Scaling.Z,
                    };
                    undoHistory.OldTransformDate = sca;
                    break;
                // The combined case stores center and rotation together for ExecuteRotation; scale
                // is not part of it.
                case TransformOperate.PositionRotation:
                    var config = new ConfigInformation();
                    var pos1 = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Center.X,
                        Y = dev.ConfigInfo.Center.Y,
                        Z = dev.ConfigInfo.Center.Z,
                    };
                    config.Center = pos1;
                    var rot1 = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Rotation.X,
                        Y = dev.ConfigInfo.Rotation.Y,
                        Z = dev.ConfigInfo.Rotation.Z,
                    };
                    config.Rotation = rot1;
                    undoHistory.OldTransformDate = config;
                    break;
            }
        }

        /// <summary>添付记录</summary>
        public override void AddTransformUndoHistory()
        {
            // Closes the record opened by CreateTransformUndoHistory by reading the current
            // ConfigInfo as the after-state and passing the record to UndoUtils.Add. It has to run
            // after the SaveChangeInfo call, or the after-state would equal the before-state.
            if (UndoUtils.IsLocked())
            {
                return;
            }

            // With no open record, as after a locked or failed Create, there is nothing to add.
            if (undoHistory == null)
            {
                return;
            }

            GeneralObject dev = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (dev == null)
            {
                undoHistory = null;
                return;
            }

            // Each case reads the same fields its Create case captured, so Old and New have the
            // same shape for the casts in OnUndoCallback.
            switch (undoHistory.Operate)
            {
                case TransformOperate.Position:
                    IIAVector3 pos = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Center.X,
                        Y = dev.ConfigInfo.Center.Y,
                        Z = dev.ConfigInfo.Center.Z,
                    };
                    undoHistory.NewTransformDate = pos;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.Rotation:
                    IIAVector3 rot = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Rotation.X,
                        Y = dev.ConfigInfo.Rotation.Y,
                        Z = dev.ConfigInfo.Rotation.Z,
                    };
                    undoHistory.NewTransformDate = rot;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.Scale:
                    IIAVector3 sca = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Scaling.X,
                        Y = dev.ConfigInfo.Scaling.Y,
                        Z = dev.ConfigInfo.Scaling.Z,
                    };
                    undoHistory.NewTransformDate = sca;
                    UndoUtils.Add(undoHistory);
                    break;
                case TransformOperate.PositionRotation:
                    var config = new ConfigInformation();
                    var pos1 = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Center.X,
                        Y = dev.ConfigInfo.Center.Y,
                        Z = dev.ConfigInfo.Center.Z,
                    };
                    config.Center = pos1;
                    var rot1 = new IIAVector3()
                    {
                        X = dev.ConfigInfo.Rotation.X,
                        Y = dev.ConfigInfo.Rotation.Y,
                        Z = dev.ConfigInfo.Rotation.Z,
                    };
                    config.Rotation = rot1;
                    undoHistory.NewTransformDate = config;
                    UndoUtils.Add(undoHistory);
                    break;
            }
        }

        /// <summary>
        /// 更新语言文本
        /// </summary>
        public override void NeedUpdateLangText()
        {
            // A language switch recomputes the font size and rebuilds the angle labels, since the
            // manual entry's text comes from LanguageUtils.
            base.NeedUpdateLangText();
            UpdateFontSizeByLanguage();
            initSelectedAngle();
        }

        /// <summary>初始化预设角度选项列表</summary>
        private void initSelectedAngle()
        {
            // Keeps the selected position across the rebuild: the index is read before Clear and
            // written back after the fifteen entries are added again.
            int tempSelectedAngleIndex = this.SelectedAngleIndex;
            AngleList.Clear();
            // Key 0 is the manual entry, which SelectedAngle treats as unlocking the typed angle.
            // Every other key is 360 divided by 3 through 16, rounded to one decimal where needed;
            // for example, 360/7 is stored as 51.4.
            AngleList.Add(new KeyValuePair<float, string>(0, LanguageUtils.GetLanguageText("S_CMN_Manual")));
            AngleList.Add(new KeyValuePair<float, string>(120, "360/3=120"));
            AngleList.Add(new KeyValuePair<float, string>(90, "360/4=90"));
            AngleList.Add(new KeyValuePair<float, string>(72, "360/5=72"));
            AngleList.Add(new KeyValuePair<float, string>(60, "360/6=60"));
            AngleList.Add(new KeyValuePair<float, string>(51.4f, "360/7=51.4"));
            AngleList.Add(new KeyValuePair<float, string>(45, "360/8=45"));
            AngleList.Add(new KeyValuePair<float, string>(40, "360/9=40"));
            AngleList.Add(new KeyValuePair<float, string>(36, "360/10=36"));
            AngleList.Add(new KeyValuePair<float, string>(32.7f, "360/11=32.7"));
            AngleList.Add(new KeyValuePair<float, string>(30, "360/12=30"));
            AngleList.Add(new KeyValuePair<float, string>(27.7f, "360/13=27.7"));
            AngleList.Add(new KeyValuePair<float, string>(25.7f, "360/14=25.7"));
            AngleList.Add(new KeyValuePair<float, string>(24, "360/15=24"));
            AngleList.Add(new KeyValuePair<float, string>(22.5f, "360/16=22.5"));

            this.SelectedAngleIndex = tempSelectedAngleIndex;
        }

        /// <summary>
        /// The stored language setting is cast to LangTypes; only ja_JP gets 14, and every other
        /// language gets 12.
        /// </summary>
        private void UpdateFontSizeByLanguage()
        {
            var lang = (ApplicationSettingTypes.LangTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.LangType;
            RadioTextFontSize = lang == ApplicationSettingTypes.LangTypes.ja_JP ? 14 : 12;
        }
    }
}
