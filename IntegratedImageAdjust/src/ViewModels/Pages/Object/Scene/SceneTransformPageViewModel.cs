/*
 * Keeps a scene's position, rotation and field of view in step, in both directions, between
 * editable page properties and the scene object held by MasterDataManager. When a property changes
 * while IsInit is false, OnPropertyChanged calls NotifyUnity. NotifyUnity recomputes the position
 * limits from the first stage's UserCoordinate and sends the values through
 * UpdateObjectMsg.UpdateSceneWpf. Values coming the other way, from master data in UpdateShowData
 * or from StructureUpdateInfo messages in NotifyWPF, are written with IsInit set, so they are not
 * sent back. The three message handlers are registered only while IsActive is true, and Loaded and
 * UnLoaded switch that flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Media3D;
using ExcludeFromCodeCoverageAttribute = System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute;

namespace LorviZa.ViewModels.Pages.Object.Scene
{
    public partial class SceneTransformPageViewModel : BasePageViewModel
    {
        // Properties
        #region "プロパティ用変数"

        #region "通知用"
        [ObservableProperty]
        double _position_X;

        [ObservableProperty]
        double _position_Y;

        [ObservableProperty]
        double _position_Z;

        [ObservableProperty]
        double _rotation_X;

        [ObservableProperty]
        double _rotation_Y;

        [ObservableProperty]
        double _rotation_Z;
        #endregion


        #region "wpf通知用"
        /// <summary>
        /// These are defaults only. The constructor, NotifyUnity and NotifyWPF replace them with
        /// limits that are shifted by the stage's user coordinate.
        /// </summary>
        [ObservableProperty]
        double _position_X_Min = -2000;

        [ObservableProperty]
        double _position_X_Max = 2000;

        [ObservableProperty]
        double _position_Y_Min = -2000;

        [ObservableProperty]
        double _position_Y_Max = 2000;

        [ObservableProperty]
        double _position_Z_Min = -2000;

        [ObservableProperty]
        double _position_Z_Max = 2000;

        /// <summary>
        /// This is a starting value. UpdateShowData overwrites it with the object's Fov, and the
        /// FoV preset in ShowData sets it to 55.
        /// </summary>
        [ObservableProperty]
        double _foV = 110;
        #endregion
        #region "unity編集可フラグ"
        /// <summary>
        /// Both fields are fetched once in the constructor. NotifyUnity writes edited values into
        /// this same Sceneobject instance and sends it with this message object.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;
        SceneObject Sceneobject;

        /// <summary>
        /// ChangeCanEditFlag sets all three flags together to the same value.
        /// </summary>
        [ObservableProperty]
        bool _positionEnabled = true;

        [ObservableProperty]
        bool _rotationEnabled = true;

        [ObservableProperty]
        bool _fovEnabled = true;
        #endregion
        #endregion

        bool isUnitySend;

        IIAVector3 ivCenter;
        IIAVector3 ivRotation;

        /// <summary>
        /// constructor
        /// </summary>
        public SceneTransformPageViewModel()
        {
            Sceneobject = (SceneObject)MasterDataManager.Default.GetObject(ObjectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            // Only the first entry of StageList(true) is used. A null entry leaves the ±2000
            // defaults in place.
            var stageInfo = MasterDataManager.Default.StageList(true)[0];
            if(stageInfo != null)
            {
                this.IsInit = true;
                // The X and Z ranges span ±1000 and the Y range spans ±2000, each shifted down by
                // the user coordinate. For example, UserCoordinate.X = 300 gives X limits of -1300
                // to 700.
                this.Position_X_Min = -1000 - stageInfo.UserCoordinate.X;
                this.Position_X_Max = 1000 - stageInfo.UserCoordinate.X;
                this.Position_Y_Min = -2000 - stageInfo.UserCoordinate.Y;
                this.Position_Y_Max = 2000 - stageInfo.UserCoordinate.Y;
                this.Position_Z_Min = -1000 - stageInfo.UserCoordinate.Z;
                this.Position_Z_Max = 1000 - stageInfo.UserCoordinate.Z;
                this.IsInit = false;
            }   
        }

        #region "イベント用"
        /// <summary>
        /// Activation runs under IsInit, so the IsActive change is not sent to Unity. The page then
        /// reloads its values from master data.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            if (!this.IsActive)
            {
                this.IsInit = true;
                this.IsActive = true;
                this.IsInit = false;
            }
            UpdateShowData(ObjectId);
        }

        /// <summary>
        /// Clearing IsActive runs OnDeactivated, which drops the message registrations until the
        /// next Loaded.
        /// </summary>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
            this.IsInit = true;
            this.IsActive = false;
            this.IsInit = false;
        }

        [RelayCommand]
        private void ShowData(object obj)
        {
            // A null or unrecognised parameter matches no case, so only the final NotifyUnity runs
            // and it sends the current values.
            switch (obj == null ? string.Empty : obj.ToString())
            {
                case "Position":
                    LoadPositionData(ObjectId);
                    break;
                case "Rotation":
                    LoadRotationData(ObjectId);
                    break;
                case "FoV":
                    // Generated setters skip a value equal to the current one. Parking FoV at -1
                    // under IsInit makes the later set to 55 raise a change. Because IsInit is
                    // already false at that point, the set also triggers NotifyUnity once before
                    // the call below.
                    this.IsInit = true;
                    // もし初期値と同じなら、フラグを通知の反応が起きるように変更する
                    if (FoV == 55)
                        this.FoV = -1;
                    this.IsInit = false;
                    this.FoV = 55;
                    break;
            }

            // The Position and Rotation presets are applied under IsInit, so this call is what
            // sends them to Unity.
            NotifyUnity(ObjectId);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Any named property change counts, including the limits and the enabled flags. Those
            // are therefore only ever set inside IsInit blocks.
            if(!this.IsInit)
            {
                if (!string.IsNullOrEmpty(e.PropertyName))
                {
                    NotifyUnity(ObjectId);
                }
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The close request, the structure update and the edit-flag change are each keyed by a
            // MessageToken string. OnDeactivated removes exactly these three registrations.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) => CheckCanbeClose(m));
            WeakReferenceMessenger.Default.Register<SceneObject, string>(this, MessageToken.StructureUpdateInfo, (o, m) => NotifyWPF(m));
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.ChangeCanEditFlag, (o, m) => ChangeCanEditFlag(m));

        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<SceneObject, string>(this, MessageToken.StructureUpdateInfo);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.ChangeCanEditFlag);
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects get no reply from this page.
            if (message.ObjectId != ObjectId)
                return;

            message.Reply(true);
        }
        #endregion

        #region "WPF通知"
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // Everything read here is display-only. IsInit keeps these assignments from triggering
            // NotifyUnity and echoing master data back.
            this.IsInit = true;
            base.UpdateShowData(message);
            SceneObject sceneinfo = (SceneObject)MasterDataManager.Default.GetObject(ObjectId);
            if (sceneinfo != null)
            {
                Position_X = sceneinfo.ConfigInfo.Center.X;
                Position_Y = sceneinfo.ConfigInfo.Center.Y;
                Position_Z = sceneinfo.ConfigInfo.Center.Z;
                Rotation_X = sceneinfo.ConfigInfo.Rotation.X;
                Rotation_Y = sceneinfo.ConfigInfo.Rotation.Y;
                Rotation_Z = sceneinfo.ConfigInfo.Rotation.Z;
                ivCenter = sceneinfo.ConfigInfo.Center;
                ivRotation = sceneinfo.ConfigInfo.Rotation;
                FoV = sceneinfo.Fov;
            }

            // ﾜｰﾙﾄﾞ再生中は編集不可
            ChangeCanEditFlag(!SceneWalkThroughPageViewModel.IsAniPlaying);
            // ChangeCanEditFlag, called just above, has already cleared IsInit. Resetting it here
            // keeps the end state explicit.
            this.IsInit = false;
        }

        /// <summary>
        /// Position読み込み処理
        /// </summary>
        /// <param name="objID"></param>
        private void LoadPositionData(string objID)
        {
            // This uses the same equal-value workaround as the FoV preset. Because the whole block
            // runs under IsInit, the -1 step only ensures bound controls see a PropertyChanged
            // event. The preset becomes (5, 5, -15).
            this.IsInit = true;
            // もし初期値と同じなら、フラグを通知の反応が起きるように変更する
            if (Position_X == 5)
                this.Position_X = -1;
            if (Position_Y == 5)
                this.Position_Y = -1;
            if (Position_Z == -15)
                this.Position_Z = -1;
            this.Position_X = 5;
            this.Position_Y = 5;
            this.Position_Z = -15;
            this.IsInit = false;
        }

        /// <summary>
        /// Rotation 読み込み処理
        /// </summary>
        /// <param name="objID"></param>
        private void LoadRotationData(string objID)
        {
            // This sets the rotation preset (10, -15, 0) in the same way, again without triggering
            // NotifyUnity.
            this.IsInit = true;
            // もし初期値と同じなら、フラグを通知の反応が起きるように変更する
            if (Rotation_X == 10)
                this.Rotation_X = -1;
            if (Rotation_Y == -15)
                this.Rotation_Y = -1;
            if (Rotation_Z == 0)
                this.Rotation_Z = -1;
            this.Rotation_X = 10;
            this.Rotation_Y = -15;
            this.Rotation_Z = 0;
            this.IsInit = false;
        }

        /// <summary>
        /// The limits are recomputed before the object is built, so stage changes show up in the
        /// sliders. The position and rotation values themselves are sent as they are and are not
        /// clamped here.
        /// </summary>
        private void NotifyUnity(string objID)
        {
            if (isUnitySend)
                return;
            var stageInfo = MasterDataManager.Default.StageList(true)[0];
            if (stageInfo != null)
            {
                this.IsInit = true;
                this.Position_X_Min = -1000 - stageInfo.UserCoordinate.X;
                this.Position_X_Max = 1000 - stageInfo.UserCoordinate.X;
                this.Position_Y_Min = -2000 - stageInfo.UserCoordinate.Y;
                this.Position_Y_Max = 2000 - stageInfo.UserCoordinate.Y;
                this.Position_Z_Min = -1000 - stageInfo.UserCoordinate.Z;
                this.Position_Z_Max = 1000 - stageInfo.UserCoordinate.Z;
                this.IsInit = false;
            }
            if(Sceneobject != null)
            {
                // Each component passes through GetNumberFloat2, with 6 for position and 1 for
                // rotation. Fresh IIAVector3 instances replace Center and Rotation rather than
                // being modified in place.
                IIAVector3 center = new IIAVector3();
                center.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
                center.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
                center.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);
                Sceneobject.ConfigInfo.Center = center;

                IIAVector3 rotate = new IIAVector3();
                rotate.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
                rotate.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
                rotate.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
                Sceneobject.ConfigInfo.Rotation = rotate;
                Sceneobject.Fov = (float)FoV;

                // The callback ignores its result, so a failed update leaves no trace on this
                // page.
                updateObjectMsg.UpdateSceneWpf(Sceneobject, (v) => { });
            }
        }

        /// <summary>
        /// This is the handler for StructureUpdateInfo.
        /// </summary>
        private void NotifyWPF(SceneObject Obj)
        {
            // The incoming scene is first copied into the master data object and then, for this
            // page's object only, read back into the properties. An id unknown to the master data
            // is ignored.
            SceneObject sceneobj = (SceneObject)MasterDataManager.Default.GetObject(Obj.ObjId);
            if (sceneobj == null)
                return;
            sceneobj.ConfigInfo.Center = Obj.ConfigInfo.Center;
            sceneobj.ConfigInfo.Rotation = Obj.ConfigInfo.Rotation;
            sceneobj.Fov = Obj.Fov;
            // The copy into master data above happens for every object id. Only the page's own
            // object continues past this point.
            if (Obj.ObjId != ObjectId)
                return;

            // Unlike NotifyUnity, IsInit is raised before the stage lookup here. It covers both
            // the limit and the value assignments, so incoming values are not sent back.
            this.IsInit = true;
            var stageInfo = MasterDataManager.Default.StageList(true)[0];
            if (stageInfo != null)
            {
                this.Position_X_Min = -1000 - stageInfo.UserCoordinate.X;
                this.Position_X_Max = 1000 - stageInfo.UserCoordinate.X;
                this.Position_Y_Min = -2000 - stageInfo.UserCoordinate.Y;
                this.Position_Y_Max = 2000 - stageInfo.UserCoordinate.Y;
                this.Position_Z_Min = -1000 - stageInfo.UserCoordinate.Z;
                this.Position_Z_Max = 1000 - stageInfo.UserCoordinate.Z;
            }

            if(sceneobj != null)
            {
                Position_X = sceneobj.ConfigInfo.Center.X;
                Position_Y = sceneobj.ConfigInfo.Center.Y;
                Position_Z = sceneobj.ConfigInfo.Center.Z;
                Rotation_X = sceneobj.ConfigInfo.Rotation.X;
                Rotation_Y = sceneobj.ConfigInfo.Rotation.Y;
                Rotation_Z = sceneobj.ConfigInfo.Rotation.Z;
                ivCenter = sceneobj.ConfigInfo.Center;
                ivRotation = sceneobj.ConfigInfo.Rotation;
                FoV = sceneobj.Fov;
            }

            this.IsInit = false;
        }
        #endregion

        /// <summary>
        /// 編集可フラグ変更
        /// </summary>
        private void ChangeCanEditFlag(object editFlag)
        {
            // This also arrives through ChangeCanEditFlag messages, and it is called from
            // UpdateShowData with false while SceneWalkThroughPageViewModel.IsAniPlaying is true.
            // IsInit keeps the enabled flags out of NotifyUnity.
            this.IsInit = true;
            // Convert.ToBoolean returns false for null, parses "True"/"False" strings, and throws
            // for values it cannot convert.
            bool flag = Convert.ToBoolean(editFlag);
            PositionEnabled = RotationEnabled = FovEnabled = flag;
            this.IsInit = false;
        }
    }
}
