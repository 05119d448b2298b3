/*
 * Backs the cylinder settings page by holding the cylinder's faces, radii, height, division and
 * arc angles as bindable properties, clamping and linking the radii while the user edits them.
 * Each accepted edit snapshots the stored cylinder for undo, sends a copy to the Unity side,
 * writes the values into the master data object and records the after state. The shared IsInit
 * flag holds back that commit path while values are loaded from master data, Unity or undo
 * history, and during the nested sets the path makes itself. isUnitySend stops changes received
 * from Unity from being sent back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using IIAViewModel = LorviZa.ViewModels;
using IIACommunicationMsg = LorviZa.CommunicationMsg;
using IIAUtilities = LorviZa.Utilities.Utilities;
using LorviZa.Models;

namespace LorviZa.ViewModels.Pages.Object.Structure
{
    public partial class TransformExpandCylinderPageViewModel : Common.StructureBasePageViewModel
    {
        /// <summary>
        /// Invoked by BaseOnLoad and UnUIUndoAction by BaseOnDeactivated; both must be assigned
        /// from outside before those messages arrive, since Invoke on a null delegate throws
        /// NullReferenceException.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;
        #region バインディング
        [ObservableProperty]
        private bool _isTopFace = true;
        [ObservableProperty]
        private bool _isBottomFace = true;
        [ObservableProperty]
        private Model.ScreenSeeThroughMode _seeThroughMode;
        /// <summary>
        /// Sizes start at 5 * 0.1 = 0.5 for the radii and 10 * 0.1 = 1 for the height;
        /// InitTopSurfaceData restores these same values.
        /// </summary>
        [ObservableProperty]
        private double _radius = 5 * 0.1;
        [ObservableProperty]
        private double _radiusX = 5 * 0.1;
        /// <summary>
        /// The upper limits start at 250 and are replaced in UpdateShowData from getMaxWHD, with
        /// 250 for the radii and 500 for the height when no maximum is reported.
        /// </summary>
        [ObservableProperty]
        private double _radiusX_Max = 2500 * 0.1;
        [ObservableProperty]
        private double _radiusZ = 5 * 0.1;
        [ObservableProperty]
        private double _radiusZ_Max = 2500 * 0.1;
        [ObservableProperty]
        private double _height = 10 * 0.1;
        [ObservableProperty]
        private double _height_Max = 2500 * 0.1;
        [ObservableProperty]
        private double _division = 32;
        /// <summary>
        /// Hypot, Circum and Diameter are derived values, written from
        /// AutoCalculaterStructureCylinder results rather than edited directly.
        /// </summary>
        [ObservableProperty]
        private double _hypot;
        [ObservableProperty]
        private double _circum;
        [ObservableProperty]
        private double _diameter;
        [ObservableProperty]
        private double _circleAngleStartPos;
        [ObservableProperty]
        private double _circleAngleEndPos = 360;
        #endregion

        /// <summary>
        /// True only while StructureUpdateInfo applies a change that came from Unity, so
        /// NotifyUnityToCylinder does not echo it back.
        /// </summary>
        private bool isUnitySend;
        /// <summary>
        /// Radii as last accepted, used as the baseline for the linked difference in
        /// OnPropertyChanged; they must be reset wherever the radii are loaded without going
        /// through that method.
        /// </summary>
        private double LastRadiusX = 0.5;
        private double LastRadiusY = 0.5;
        private double LastRadiusZ = 0.5;

        /// <summary>
        /// Setting IsActive makes ObservableRecipient call OnActivated, registering the message
        /// handlers; IsInit is raised around it so the resulting property change does not run the
        /// commit path.
        /// </summary>
        public TransformExpandCylinderPageViewModel()
        {
            // 初期化
            if (!IsActive)
            {
                this.IsInit = true;
                this.IsActive = true;
                this.IsInit = false;
            }
        }

        /// <summary>
        /// 値が変化した際の動作
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call raises the PropertyChanged event first, so bindings see every change,
            // including those the rest of this method skips.
            base.OnPropertyChanged(e);
            if (!this.IsInit)
            {
                //元空間情報からの場合は、終了する。 
                //起動時親ページから起動
                PropertyInfo item = typeof(IIAViewModel.Common.BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName);
                if (item != null)
                {
                    return;
                }
                // 入力チェック
                IsInit = true;
                // Example with solid linking on, both radii and their last values at 0.5: setting
                // RadiusX to 2 gives dif = 1.5, so RadiusZ becomes 2 and both last values become
                // 2. Setting RadiusX to 300 first clamps it to 250.
                if (e.PropertyName == "RadiusX")
                {
                    if (this.RadiusX < 0)
                    {
                        this.RadiusX = 0;
                    }
                    else if (this.RadiusX > 250)
                    {
                        this.RadiusX = 250;
                    }
                    if (this.IsSolidLinked)
                    {
                        var dif = (this.RadiusX - LastRadiusX);
                        // The range check uses LastRadiusZ + dif, so the linked radius stays
                        // within 0 to 250 even when the difference would push it outside.
                        if (this.LastRadiusZ + dif < 0)
                        {
                            this.RadiusZ = 0;
                        }
                        else if (this.LastRadiusZ + dif > 250)
                        {
                            this.RadiusZ = 250;
                        }
                        else
                        {
                            this.RadiusZ += dif;
                        }

                        this.LastRadiusZ = this.RadiusZ;
                    }
                    // The value stored here has passed the 0 to 250 clamp but not the RadiusX_Max
                    // clamp below, so it is stored again after that clamp.
                    this.LastRadiusX = this.RadiusX;
                    // Sends the axis name so listeners can refresh the IsSolidLinked state; it
                    // goes out before the maximum clamps below.
                    ScaleChange("X");
                }
                else if (e.PropertyName == "RadiusZ")
                {
                    if (this.RadiusZ < 0)
                    {
                        this.RadiusZ = 0;
                    }
                    else if (this.RadiusZ > 250)
                    {
                        this.RadiusZ = 250;
                    }
                    if (this.IsSolidLinked)
                    {
                        // Mirror of the RadiusX branch: with last values 2 and 2, setting RadiusZ
                        // to 1 gives dif = -1 and RadiusX becomes 1.
                        var dif = (this.RadiusZ - LastRadiusZ);
                        if (this.LastRadiusX + dif < 0)
                        {
                            this.RadiusX = 0;
                        }
                        else if (this.LastRadiusX + dif > 250)
                        {
                            this.RadiusX = 250;
                        }
                        else
                        {
                            this.RadiusX += dif;
                        }

                        this.LastRadiusX = this.RadiusX;
                    }
                    this.LastRadiusZ = this.RadiusZ;
                    ScaleChange("Z");
                }
                // These limits apply after any change that reaches this point, not only radius
                // edits, so raising Height above Height_Max through any property change pulls it
                // back.
                if (this.RadiusX > this.RadiusX_Max)
                {
                    this.RadiusX = this.RadiusX_Max;
                }
                if (this.Height > this.Height_Max)
                {
                    this.Height = this.Height_Max;
                }
                if (this.RadiusZ > this.RadiusZ_Max)
                {
                    this.RadiusZ = this.RadiusZ_Max;
                }
                // Stores the radii after every clamp, so the next linked difference starts from
                // values that were actually kept.
                this.LastRadiusX = this.RadiusX;
                this.LastRadiusZ = this.RadiusZ;
                IsInit = false;
                // Order matters: CreateTransformUndoHistory copies the stored cylinder before
                // SaveChangeInfoExpand overwrites it, and AddTransformUndoHistory copies it
                // afterwards, so the history holds before and after states of one edit.
                this.CreateTransformUndoHistory(Models.TransformOperate.StructureProp);
                // Hypot, Circum and Diameter sent here are the view model's values from before
                // SaveChangeInfoExpand recomputes them on the next line.
                NotifyUnityToCylinder(this.ObjectId);
                SaveChangeInfoExpand(this.ObjectId);
                this.AddTransformUndoHistory();
            }
        }
        /// <summary>
        /// Sends the given string on the FlatScaleSelectedUpdate token; the callers pass "X", "Z"
        /// or "IsSolidLinked".
        /// </summary>
        private void ScaleChange(string scale)
        {
            // To Update IsSolidLinked property 
            WeakReferenceMessenger.Default.Send(scale, IIAViewModel.Messager.MessageToken.FlatScaleSelectedUpdate);
        }
        #region UndoRedo処理
        protected override void OnActivated()
        {
            base.OnActivated();
            // Each registration keys on this instance and a token, and OnDeactivated removes the
            // same three pairs, so the page receives these messages only while active.
            WeakReferenceMessenger.Default.Register<IIAViewModel.Messager.CloseSubPageRequestMessager<bool>, string>(this, IIAViewModel.Messager.MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, IIAViewModel.Messager.MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                BaseOnDeactivated();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, IIAViewModel.Messager.MessageToken.SimUndoPageCommandActivation, (o, m) =>
            {
                BaseOnLoad();
            });
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<IIAViewModel.Messager.CloseSubPageRequestMessager<bool>, string>(this, IIAViewModel.Messager.MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, IIAViewModel.Messager.MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, IIAViewModel.Messager.MessageToken.SimUndoPageCommandActivation);
        }

        /// <summary>
        /// A close request names one object; only the page showing that object replies, and it
        /// always allows closing. Requests for other objects get no reply from this instance.
        /// </summary>
        protected void CheckCanbeClose(IIAViewModel.Messager.CloseSubPageRequestMessager<bool> message)
        {
            //other objectID is comming ,do nothing 
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }

            message.Reply(true);
        }
        #endregion
        /// <summary>
        /// Loads the stored cylinder into the page only when the object exists, has a prefab and is
        /// a Cylinder; in every case IsInit ends false.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            Model.StructureObject structureObj = (Model.StructureObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (structureObj != null)
            {
                if (structureObj.StructurePrefab != null)
                {
                    if (structureObj.StructureType == Model.StructureTypes.Cylinder)
                    {
                        // 表示データ更新中のフラグを立てる(連動して値が変わることを防ぐ)
                        this.IsInit = true;
                        // The base update runs inside the IsInit guard as well, so the properties
                        // it sets do not start the commit path.
                        base.UpdateShowData(message);

                        Model.StructureCylinder structureCylinder = (Model.StructureCylinder)structureObj.StructurePrefab;
                        if (structureCylinder != null)
                        {
                            // Last values are set before the radii so a later linked edit measures
                            // its difference from the loaded cylinder rather than from the
                            // previous object.
                            this.LastRadiusX = structureCylinder.RadiusX;
                            this.LastRadiusZ = structureCylinder.RadiusZ;

                            this.IsTopFace = structureCylinder.IsTopFace;
                            this.IsBottomFace = structureCylinder.IsBottomFace;
                            this.SeeThroughMode = structureCylinder.SeeThroughMode;
                            this.Radius = structureCylinder.Radius;
                            this.RadiusX = structureCylinder.RadiusX;
                            this.RadiusZ = structureCylinder.RadiusZ;
                            this.Height = structureCylinder.Height;

                            Dictionary<string, float> maxWHD = IIAUtilities.getMaxWHD(true);
                            // A reported maximum of -1 means no limit is known. Otherwise, for
                            // example a maximum of 400, each radius may reach 200 and the height
                            // 400. The limits are set under IsInit, so current values above them
                            // are not clamped until the next accepted edit.
                            if (maxWHD["Max"] != -1)
                            {
                                this.RadiusX_Max = maxWHD["Max"] / 2f;
                                this.Height_Max = maxWHD["Max"];
                                this.RadiusZ_Max = maxWHD["Max"] / 2f;
                            }
                            else
                            {
                                this.RadiusX_Max = 2500 * 0.1;
                                this.Height_Max = 5000 * 0.1;
                                this.RadiusZ_Max = 2500 * 0.1;
                            }
                            this.Division = structureCylinder.Division;
                            this.CircleAngleStartPos = structureCylinder.CircleAngleStartPos;
                            this.CircleAngleEndPos = structureCylinder.CircleAngleEndPos;
                            this.IsSolidLinked = structureCylinder.IsSolidLinked;
                            // Passes the stored prefab reference, so the derived values it
                            // computes are written onto that same cylinder object before being
                            // shown.
                            IIAUtilities.AutoCalculaterStructureCylinder(ref structureCylinder);
                            this.Hypot = structureCylinder.Hypot;
                            this.Circum = structureCylinder.Circum;
                            this.Diameter = structureCylinder.Diameter;
                        }
                    }
                }
            }
            // 表示データ更新中のフラグを解除
            this.IsInit = false;
        }
        /// <summary>
        ///緩和値変更通知
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityToCylinder(string objID)
        {
            if (this.isUnitySend)
            {
                return;
            }
            // The message object comes from CommunicationMsgManager; the update callback is empty,
            // so the result from the Unity side is not checked.
            IIACommunicationMsg.UpdateObjectMsg msg = IIACommunicationMsg.CommunicationMsgManager.Default.GetMessage<IIACommunicationMsg.UpdateObjectMsg>();

            Model.StructureCylinder structureCylinder = new Model.StructureCylinder();
            structureCylinder.IsTopFace = this.IsTopFace;
            structureCylinder.IsBottomFace = this.IsBottomFace;
            structureCylinder.SeeThroughMode = this.SeeThroughMode;
            // The second argument of GetNumberFloat2 is 6 for sizes and derived values, 0 for
            // Division and 1 for the angles, matching what SaveChangeInfoExpand stores.
            // IsSolidLinked is not sent.
            structureCylinder.Radius = (float)IIAUtilities.GetNumberFloat2(this.Radius, 6);
            structureCylinder.RadiusX = (float)IIAUtilities.GetNumberFloat2(this.RadiusX, 6);
            structureCylinder.RadiusZ = (float)IIAUtilities.GetNumberFloat2(this.RadiusZ, 6);
            structureCylinder.Height = (float)IIAUtilities.GetNumberFloat2(this.Height, 6);
            structureCylinder.Division = (int)IIAUtilities.GetNumberFloat2(this.Division, 0);
            structureCylinder.Hypot = (float)IIAUtilities.GetNumberFloat2(this.Hypot, 6);
            structureCylinder.Circum = (float)IIAUtilities.GetNumberFloat2(this.Circum, 6);
            structureCylinder.Diameter = (float)IIAUtilities.GetNumberFloat2(this.Diameter, 6);
            structureCylinder.CircleAngleStartPos = (float)IIAUtilities.GetNumberFloat2(this.CircleAngleStartPos, 1);
            structureCylinder.CircleAngleEndPos = (float)IIAUtilities.GetNumberFloat2(this.CircleAngleEndPos, 1);

            msg.UpdateStructurePrefabWpf(objID, structureCylinder, (callback_result) =>
            {
            });


        }
        /// <summary>
        /// 保存緩和値をjsonに
        /// </summary>
        /// <param name="objID"></param>
        private void SaveChangeInfoExpand(string objID)
        {
            // Writes the page values into the stored cylinder so master data matches the page. It
            // returns without effect if the object is gone.
            Model.StructureObject structureObj = (Model.StructureObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (structureObj == null)
            {
                return;
            }
            Model.StructureCylinder structureCylinder = (Model.StructureCylinder)structureObj.StructurePrefab;
            if (structureCylinder == null)
            {
                // This fresh cylinder is not assigned back to structureObj here; it only serves to
                // compute the derived values shown below.
                structureCylinder = new Model.StructureCylinder();
            }
            structureCylinder.IsTopFace = this.IsTopFace;
            structureCylinder.IsBottomFace = this.IsBottomFace;
            structureCylinder.SeeThroughMode = this.SeeThroughMode;
            structureCylinder.Radius = (float)IIAUtilities.GetNumberFloat2(this.Radius, 6);
            structureCylinder.RadiusX = (float)IIAUtilities.GetNumberFloat2(this.RadiusX, 6);
            structureCylinder.RadiusZ = (float)IIAUtilities.GetNumberFloat2(this.RadiusZ, 6);
            structureCylinder.Height = (float)IIAUtilities.GetNumberFloat2(this.Height, 6);
            // Division is stored with a plain int cast, which truncates, whereas
            // NotifyUnityToCylinder passes it through GetNumberFloat2 first.
            structureCylinder.Division = (int)this.Division;
            structureCylinder.CircleAngleStartPos = (float)IIAUtilities.GetNumberFloat2(this.CircleAngleStartPos, 1);
            structureCylinder.CircleAngleEndPos = (float)IIAUtilities.GetNumberFloat2(this.CircleAngleEndPos, 1);
            structureCylinder.IsSolidLinked = IsSolidLinked;
            IIAUtilities.AutoCalculaterStructureCylinder(ref structureCylinder);
            // The derived values are set under IsInit so their change notifications do not start
            // another commit; IsInit is cleared afterwards even if the caller had raised it.
            this.IsInit = true;
            this.Hypot = IIAUtilities.GetNumberFloat2(structureCylinder.Hypot, 6);
            this.Circum = IIAUtilities.GetNumberFloat2(structureCylinder.Circum, 6);
            this.Diameter = IIAUtilities.GetNumberFloat2(structureCylinder.Diameter, 6);
            this.IsInit = false;


        }

        /// <summary>
        /// Unity側で物体が変化した際に受け取る
        /// </summary>
        public override void StructureUpdateInfo(object obj)
        {
            // Both flags stay raised for the whole update, so the property sets below neither
            // record undo history nor send anything back to Unity. SaveChangeInfoExpand still
            // stores the received values in master data.
            this.isUnitySend = true;
            this.IsInit = true;
            if (obj is Model.StructureCylinder)
            {
                Model.StructureCylinder structureCylinder = (Model.StructureCylinder)obj;
                this.IsTopFace = structureCylinder.IsTopFace;
                this.IsBottomFace = structureCylinder.IsBottomFace;
                this.SeeThroughMode = structureCylinder.SeeThroughMode;
                this.Radius = structureCylinder.Radius;
                // LastRadiusX and LastRadiusZ are updated here too, so the next linked edit after
                // a change from the view measures its difference from these values.
                this.RadiusX = structureCylinder.RadiusX;
                this.RadiusZ = structureCylinder.RadiusZ;
                this.LastRadiusX = this.RadiusX;
                this.LastRadiusZ = this.RadiusZ;
                this.Height = structureCylinder.Height;
                this.Division = structureCylinder.Division;
                this.CircleAngleStartPos = structureCylinder.CircleAngleStartPos;
                this.CircleAngleEndPos = structureCylinder.CircleAngleEndPos;
                // Derived values are computed on the received cylinder object itself before being
                // copied to the page.
                IIAUtilities.AutoCalculaterStructureCylinder(ref structureCylinder);
                this.Hypot = structureCylinder.Hypot;
                this.Circum = structureCylinder.Circum;
                this.Diameter = structureCylinder.Diameter;
                SaveChangeInfoExpand(this.ObjectId);
            }
            // Cleared after SaveChangeInfoExpand, which has already lowered IsInit itself; no
            // property is set between the two.
            this.IsInit = false;
            this.isUnitySend = false;
        }

        #region ボタン動作系 
        /// <summary>
        /// Reloads the page from master data whenever the view loads, so it shows the current
        /// stored cylinder.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            //オブジェクト情報の取得
            this.UpdateShowData(this.ObjectId);
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }

        /// <summary>
        /// 上下面の初期化
        /// </summary>
        [RelayCommand]
        public void InitFaceData()
        {
            // Both faces are set under IsInit, and the notification with the name "InitFaceData"
            // then runs the commit path once for the pair, since that name is not a
            // BasePageViewModel property.
            this.IsInit = true;
            this.IsBottomFace = true;
            this.IsTopFace = true;
            this.IsInit = false;
            this.OnPropertyChanged("InitFaceData");
        }
        /// <summary>
        /// 上面寸法リセット
        /// </summary>     
        [RelayCommand]
        public void InitTopSurfaceData()
        {
            this.IsInit = true;
            // Generated property setters only notify when the value differs, so a value already at
            // its default is first moved to -1. The later assignment is then always a real change.
            if (this.RadiusX == 0.5)
            {
                this.RadiusX = -1;
            }
            if (this.RadiusZ == 0.5)
            {
                this.RadiusZ = -1;
            }
            if (this.Height == 1)
            {
                this.Height = -1;
            }
            // These defaults are set while IsInit is true, so they neither clamp, link nor commit
            // by themselves.
            this.RadiusX = 5 * 0.1;
            this.RadiusZ = 5 * 0.1;
            this.Height = 10 * 0.1;
            this.LastRadiusX = 5 * 0.1;
            this.LastRadiusY = 5 * 0.1;
            this.LastRadiusZ = 5 * 0.1;
            // Setting the flag false under IsInit makes the assignment to true after IsInit clears
            // always a real change, so its notification goes out with IsInit off.
            this.IsSolidLinked = false;
            this.IsInit = false;
            this.IsSolidLinked = true;
            // To Update IsSolidLinked property 
            ScaleChange("IsSolidLinked");
        }
        /// <summary>
        /// 分割数の初期化
        /// </summary>
        [RelayCommand]
        public void InitDivisionData()
        {
            this.IsInit = true;
            // Moving a value of 32 to -1 first ensures the default assignment after IsInit clears
            // raises a change, which runs the commit path and records undo history.
            if (this.Division == 32)
            {
                this.Division = -1;
            }
            this.IsInit = false;
            this.Division = 320 * 0.1;
        }
        /// <summary>
        /// 自動計算初期化
        /// </summary>
        [RelayCommand]
        public void InitAutoCalculaterData()
        {
            // Each assignment that changes a value runs the commit path in OnPropertyChanged, and
            // its SaveChangeInfoExpand writes the recomputed Hypot, Circum and Diameter back onto
            // the page.
            this.Hypot = 0;
            this.Circum = 0;
            this.Diameter = 0;
        }
        [RelayCommand]
        /// <summary>
        /// 直線角度初期化
        /// </summary>
        public void InitCircleAnglesData()
        {
            // The end angle is parked at 3600 under IsInit, so the final assignment of 360 always
            // differs and commits both angles through one pass of OnPropertyChanged.
            this.IsInit = true;
            if (this.CircleAngleStartPos == 0)
            {
                this.CircleAngleStartPos = -1;
            }
            if (this.CircleAngleEndPos == 360)
            {
                this.CircleAngleEndPos = -1;
            }
            this.CircleAngleStartPos = 0;
            this.CircleAngleEndPos = 3600;
            this.IsInit = false;
            this.CircleAngleEndPos = 360;
        }
        #endregion

        // Undo/Redo対応

        /// <summary>
        /// Undo処理
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, Models.UndoHistory message)
        {
            // Returns 0 when the history entry is for another object or not a transform entry, and
            // 1 for any transform entry of this object, even when its operation is not
            // StructureProp.
            if (message.ObjId != this.ObjectId)
            {
                return 0;
            }

            if (message is Models.TransformUndoHistory)
            {
                Models.TransformUndoHistory history = (Models.TransformUndoHistory)message;

                if (history.Operate == Models.TransformOperate.StructureProp)
                {
                    // UIを更新するため、更新停止
                    this.IsInit = true;

                    Model.StructureCylinder structureCylinder = null;
                    // Undo applies the snapshot taken before the edit, and redo applies the one
                    // taken after it.
                    if ((history.DataType == HistoryType.Undo))
                    {
                        structureCylinder = (Model.StructureCylinder)(history.OldTransformDate);
                    }
                    else
                    {
                        structureCylinder = (Model.StructureCylinder)(history.NewTransformDate);
                    }

                    this.IsTopFace = structureCylinder.IsTopFace;
                    this.IsBottomFace = structureCylinder.IsBottomFace;
                    this.SeeThroughMode = structureCylinder.SeeThroughMode;
                    this.Radius = structureCylinder.Radius;
                    this.RadiusX = structureCylinder.RadiusX;
                    this.RadiusZ = structureCylinder.RadiusZ;
                    // The radii baselines follow the restored values, so a later linked edit
                    // starts from the undone or redone state.
                    this.LastRadiusX = this.RadiusX;
                    this.LastRadiusZ = this.RadiusZ;
                    this.Height = structureCylinder.Height;
                    this.Division = structureCylinder.Division;
                    this.CircleAngleStartPos = structureCylinder.CircleAngleStartPos;
                    this.CircleAngleEndPos = structureCylinder.CircleAngleEndPos;
                    IIAUtilities.AutoCalculaterStructureCylinder(ref structureCylinder);
                    this.Hypot = structureCylinder.Hypot;
                    this.Circum = structureCylinder.Circum;
                    this.Diameter = structureCylinder.Diameter;
                    // With IsInit raised the property sets add no new history, but the restored
                    // state is still sent to Unity and written to master data. isUnitySend is
                    // false here, so the send goes ahead.
                    this.NotifyUnityToCylinder(history.ObjId);
                    this.SaveChangeInfoExpand(history.ObjId);
                    this.IsInit = false;
                }
                return 1;
            }
            return 0;
        }
        public override void CreateTransformUndoHistory(Models.TransformOperate operate)
        {
            // While UndoUtils reports a lock, no history entry is started, and
            // AddTransformUndoHistory is skipped as well.
            if (LorviZa.Utilities.UndoUtils.IsLocked())
            {
                return;
            }

            this.undoHistory = new Models.TransformUndoHistory();
            this.undoHistory.ObjId = this.ObjectId;
            this.undoHistory.OwnerUIParts = this;
            this.undoHistory.Operate = operate;

            Model.GeneralObject genObj = (Model.GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (genObj == null)
            {
                // Without a stored object there is nothing to snapshot; leaving undoHistory null
                // makes AddTransformUndoHistory do nothing.
                this.undoHistory = null;
                return;
            }

            if (operate == Models.TransformOperate.StructureProp)
            {
                Model.StructureCylinder structureCylinderOrg = (Model.StructureCylinder)((Model.StructureObject)genObj).StructurePrefab;
                // A new cylinder is filled field by field so the snapshot keeps the pre-edit
                // values after SaveChangeInfoExpand changes the stored prefab. IsSolidLinked and
                // the derived values are not copied.
                Model.StructureCylinder structureCylinder = new Model.StructureCylinder();
                structureCylinder.IsTopFace = structureCylinderOrg.IsTopFace;
                structureCylinder.IsBottomFace = structureCylinderOrg.IsBottomFace;
                structureCylinder.SeeThroughMode = structureCylinderOrg.SeeThroughMode;
                structureCylinder.Radius = structureCylinderOrg.Radius;
                structureCylinder.RadiusX = structureCylinderOrg.RadiusX;
                structureCylinder.RadiusZ = structureCylinderOrg.RadiusZ;
                structureCylinder.Height = structureCylinderOrg.Height;
                structureCylinder.Division = structureCylinderOrg.Division;
                structureCylinder.CircleAngleStartPos = structureCylinderOrg.CircleAngleStartPos;
                structureCylinder.CircleAngleEndPos = structureCylinderOrg.CircleAngleEndPos;
                this.undoHistory.OldTransformDate = structureCylinder;
            }
        }
        /// <summary>
        /// Completes the entry begun by CreateTransformUndoHistory with the state after the save
        /// and adds it to UndoUtils. It adds nothing when the operation is not StructureProp.
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            if (LorviZa.Utilities.UndoUtils.IsLocked())
            {
                return;
            }

            if (this.undoHistory == null)
            {
                return;
            }

            Model.GeneralObject genObj = (Model.GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);

            if (undoHistory.Operate == Models.TransformOperate.StructureProp)
            {
                Model.StructureCylinder structureCylinderOrg = (Model.StructureCylinder)((Model.StructureObject)genObj).StructurePrefab;
                Model.StructureCylinder structureCylinder = new Model.StructureCylinder();
                structureCylinder.IsTopFace = structureCylinderOrg.IsTopFace;
                structureCylinder.IsBottomFace = structureCylinderOrg.IsBottomFace;
                structureCylinder.SeeThroughMode = structureCylinderOrg.SeeThroughMode;
                structureCylinder.Radius = structureCylinderOrg.Radius;
                structureCylinder.RadiusX = structureCylinderOrg.RadiusX;
                structureCylinder.RadiusZ = structureCylinderOrg.RadiusZ;
                structureCylinder.Height = structureCylinderOrg.Height;
                structureCylinder.Division = structureCylinderOrg.Division;
                structureCylinder.CircleAngleStartPos = structureCylinderOrg.CircleAngleStartPos;
                structureCylinder.CircleAngleEndPos = structureCylinderOrg.CircleAngleEndPos;

                this.undoHistory.NewTransformDate = structureCylinder;
                LorviZa.Utilities.UndoUtils.Add(this.undoHistory);
            }
        }
        /// <summary>
        /// Runs on SimUndoCommandDeactivate: removes this page's undo registration, then runs the
        /// delegate set in UnUIUndoAction.
        /// </summary>
        public void BaseOnDeactivated()
        {
            this.SimUnregisterUndoAction();
            UnUIUndoAction.Invoke();
        }
        /// <summary>
        /// Runs on SimUndoPageCommandActivation: registers this page for undo, then runs the
        /// delegate set in UIUndoAction.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction.Invoke();
        }
    }
}
