/*
 * Edits a pyramid structure's face flags, see-through mode, top and base surface sizes and shear
 * angles. It keeps three copies of those values in step: the bindable properties here, the
 * StructurePyramid held by MasterDataManager, and the Unity side reached through UpdateObjectMsg.
 * A user edit enters through OnPropertyChanged, which snapshots the stored prefab, sends the new
 * values to Unity, writes them into the stored prefab and snapshots it again as one undo entry.
 * IsInit is the shared switch that makes property assignments silent; loading, Unity updates and
 * undo replay set it so their assignments skip that path.
 */
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorviZa.CommunicationMsg;
using IIAController.Controller;

namespace LorviZa.ViewModels.Pages.Object.Structure.Pyramid
{
    public partial class TransformExpandPyramidPageViewModel : StructureBasePageViewModel
    {
        #region 注册
        /// <summary>
        /// Obtained once in the constructor; NotifyUnityToPyramid sends every outgoing pyramid
        /// update through it, so it must be set before any non-silent property change reaches that
        /// method.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg = null;

        //扩展Page进入时的撤销操作
        public Action UIUndoAction = null;
        //扩展Page退出时的撤销操作
        public Action UnUIUndoAction = null;

        #endregion
        #region 属性
        /// <summary>
        /// Is the upper face included
        /// </summary>
        [ObservableProperty]
        private bool _isTopFace = true;
        /// <summary>
        /// Is the lower face included
        /// </summary>
        [ObservableProperty]
        private bool _isBottomFace = true;
        /// <summary>
        /// シースルーモード(0:親オブジェクトに従う 1:ON 2:OFF)
        /// </summary>
        [ObservableProperty]
        private ScreenSeeThroughMode _seeThroughMode;
        /// <summary>
        /// Top Surface X
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceX = 0.5d;
        /// <summary>
        /// Top Surface X
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceX_Min = 0d;
        /// <summary>
        /// Top Surface X
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceX_Max = 500d;
        /// <summary>
        /// Top Surface Y
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceY = 0.5d;
        /// <summary>
        /// Top Surface Z
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceZ = 0.5d;
        /// <summary>
        /// Top Surface Z
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceZ_Min = 0d;
        /// <summary>
        /// Top Surface Z
        /// </summary>
        [ObservableProperty]
        private double _TopSurfaceZ_Max = 500d;
        /// <summary>
        /// Base Surface X
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceX = 1.0d;
        /// <summary>
        /// Base Surface X
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceX_Min = 0.001f;
        /// <summary>
        /// Base Surface X
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceX_Max = 500d;
        /// <summary>
        /// Base Surface Y
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceY = 1.0d;
        /// <summary>
        /// Base Surface Y
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceY_Min = 0.001f;
        /// <summary>
        /// Base Surface Y
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceY_Max = 500d;
        /// <summary>
        /// Base Surface Z
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceZ = 1.0d;
        /// <summary>
        /// Base Surface Z
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceZ_Min = 0.001f;
        /// <summary>
        /// Base Surface Z
        /// </summary>
        [ObservableProperty]
        private double _BaseSurfaceZ_Max = 500d;
        /// <summary>
        /// Shear Angle X
        /// </summary>
        [ObservableProperty]
        private double _ShearAngleX = 0.0d;
        /// <summary>
        /// Shear Angle Y
        /// </summary>
        [ObservableProperty]
        private double _ShearAngleY = 0.0d;
        /// <summary>
        /// Shear Angle Z
        /// </summary>
        [ObservableProperty]
        private double _ShearAngleZ = 0.0d;
        /// <summary>
        /// Unity送信超時フラグ
        /// </summary>
        private bool isUnitySend = false;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// Activates the view model at once, so its message handlers exist as soon as it is built,
        /// then fetches the Unity message channel.
        /// </summary>
        public TransformExpandPyramidPageViewModel()
        {
            //OnActivated初期化，NotifyUnity需要
            if (!IsActive)
            {
                // Setting IsActive triggers OnActivated and its message registrations; IsInit is
                // raised around it so property change events fired during activation skip the
                // undo, Unity and save path.
                this.IsInit = true;
                this.IsActive = true;
                this.IsInit = false;
            }
            //Unity通信一覧を取得
            this.updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }
        #endregion

        #region 内部処理

        /// <summary>属性の変更時の処理。</summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings see the new value before the undo, Unity and
            // save work starts.
            base.OnPropertyChanged(e);
            if (!this.IsInit)
            {
                // Reflection over BasePageViewModel's public properties, inherited ones included,
                // separates shared page state from pyramid fields. A change to a property found
                // there returns early without undo or Unity traffic, while a name such as
                // TopSurfaceX finds no match and falls through.
                PropertyInfo propertyInfo = typeof(BasePageViewModel).GetProperties().ToList()
                .Find(p => p.Name == e.PropertyName);
                if (propertyInfo != null)
                {
                    return;
                }
                // The order is required: the old snapshot must be read from the stored prefab
                // before SaveChangeInfoExpand overwrites it, and AddTransformUndoHistory must run
                // after the save so that its snapshot holds the new values.
                CreateTransformUndoHistory(TransformOperate.StructureProp);
                this.NotifyUnityToPyramid(this.ObjectId);
                this.SaveChangeInfoExpand(this.ObjectId);
                AddTransformUndoHistory();
            }
        }
        /// <summary>アクティベートされたときの処理</summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // The close-check token is answered by CheckCanbeClose; the two undo tokens switch
            // this page's undo registration and the UI undo actions off and on.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                //設定タブ閉じかどうかのチェックメッセージを受け取った際の処理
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
            // Removes exactly the three token registrations added in OnActivated, so a deactivated
            // page no longer answers close checks or undo page messages.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects get no reply from this page; for its own object the
            // pyramid page always allows closing.
            if (message.ObjectId != this.ObjectId)
                return;
            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // IsInit stays raised for the whole reload, so assigning stored values and new
            // maximums neither records undo entries nor sends the values back to Unity.
            this.IsInit = true;
            base.UpdateShowData(message);
            StructureObject obj = (StructureObject)MasterDataManager.Default.GetObject(message);
            if (obj != null && obj.StructurePrefab != null)
            {
                // TopSurfaceY and the Min bounds are not loaded here, so they keep their current
                // values.
                StructurePyramid pyramidObject = (StructurePyramid)obj.StructurePrefab;
                if (pyramidObject != null)
                {
                    this.IsTopFace = pyramidObject.IsTopFace;
                    this.IsBottomFace = pyramidObject.IsBottomFace;
                    this.SeeThroughMode = pyramidObject.SeeThroughMode;
                    this.TopSurfaceX = pyramidObject.TopFacex;
                    this.TopSurfaceZ = pyramidObject.TopFacez;
                    Dictionary<string,float> dicMax = Utilities.Utilities.getMaxWHD(false);
                    // getMaxWHD reports no limit as -1 under the "Max" key; the slider maximum
                    // then falls back to 500, the same as the field initializers.
                    if (dicMax["Max"] != -1)
                    {
                        this.TopSurfaceX_Max = dicMax["Max"];
                        this.TopSurfaceZ_Max = dicMax["Max"];
                    }
                    else
                    {
                        this.TopSurfaceX_Max = 500d;
                        this.TopSurfaceZ_Max = 500d;
                    }
                    this.BaseSurfaceX = pyramidObject.BottomFacex;
                    this.BaseSurfaceY = pyramidObject.BottomFacey;
                    this.BaseSurfaceZ = pyramidObject.BottomFacez;
                    // Base bounds come from getMaxWHD(true) while the top bounds used false; all
                    // three base axes share one maximum.
                    Dictionary<string, float> dicMaxBase = Utilities.Utilities.getMaxWHD(true);
                    if (dicMaxBase["Max"] != -1)
                    {
                        this.BaseSurfaceX_Max = dicMaxBase["Max"];
                        this.BaseSurfaceY_Max = dicMaxBase["Max"];
                        this.BaseSurfaceZ_Max = dicMaxBase["Max"];
                    }
                    else
                    {
                        this.BaseSurfaceX_Max = 500d;
                        this.BaseSurfaceY_Max = 500d;
                        this.BaseSurfaceZ_Max = 500d;
                    }
                    this.ShearAngleX = pyramidObject.ShearAnglex;
                    this.ShearAngleY = pyramidObject.ShearAngley;
                    this.ShearAngleZ = pyramidObject.ShearAnglez;
                }
            }
            // Cleared only at the end, so edits made after the reload go through the normal undo,
            // Unity and save path.
            this.IsInit = false;
        }
        /// <summary>
        /// Pyramid変更情報をUnity側に通知
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityToPyramid(string objID)
        {
            //Unity側からの通知によって変更されたらUnity送信しない
            if (this.isUnitySend)
            {
                // isUnitySend is raised only inside StructureUpdateInfo, so values that arrived
                // from Unity are not sent back to it.
                return;
            }
            //構造物情報を更新
            StructurePyramid structure = new StructurePyramid();
            structure.IsTopFace = IsTopFace;
            structure.IsBottomFace = IsBottomFace;
            structure.SeeThroughMode = SeeThroughMode;
            // Each double goes through GetNumberFloat2 with 6 before being stored in the message's
            // float fields; TopFacey is always sent as 1.0, whatever TopSurfaceY holds.
            structure.TopFacex = Utilities.Utilities.GetNumberFloat2(TopSurfaceX, 6);
            structure.TopFacey = (float)1.0d;
            structure.TopFacez = Utilities.Utilities.GetNumberFloat2(TopSurfaceZ, 6);
            structure.BottomFacex = Utilities.Utilities.GetNumberFloat2(BaseSurfaceX, 6);
            structure.BottomFacey = Utilities.Utilities.GetNumberFloat2(BaseSurfaceY, 6);
            structure.BottomFacez = Utilities.Utilities.GetNumberFloat2(BaseSurfaceZ, 6);
            structure.ShearAnglex = Utilities.Utilities.GetNumberFloat2(ShearAngleX, 6);
            structure.ShearAngley = Utilities.Utilities.GetNumberFloat2(ShearAngleY, 6);
            structure.ShearAnglez = Utilities.Utilities.GetNumberFloat2(ShearAngleZ, 6);
            // The reply callback is empty, so nothing here reacts to Unity's answer.
            this.updateObjectMsg.UpdateStructurePrefabWpf(objID, structure, v => { });
        }

        /// <summary>
        /// 変更情報保存
        /// </summary>
        private void SaveChangeInfoExpand(string objID)
        {
            // Writes the current property values into the prefab held by the master data object,
            // in place; if no object is found for the id, nothing is written.
            StructureObject obj = (StructureObject)MasterDataManager.Default.GetObject(objID);
            if (obj == null)
            {
                return;
            }
            StructurePyramid pyramidObject = (StructurePyramid)obj.StructurePrefab;
            if (pyramidObject == null)
            {
                pyramidObject = new StructurePyramid();
            }
            pyramidObject.IsTopFace = IsTopFace;
            pyramidObject.IsBottomFace = IsBottomFace;
            pyramidObject.SeeThroughMode = SeeThroughMode;
            pyramidObject.TopFacex = Utilities.Utilities.GetNumberFloat2(TopSurfaceX, 6);
            pyramidObject.TopFacey = (float)1.0d;
            pyramidObject.TopFacez = Utilities.Utilities.GetNumberFloat2(TopSurfaceZ, 3);
            pyramidObject.BottomFacex = Utilities.Utilities.GetNumberFloat2(BaseSurfaceX, 6);
            pyramidObject.BottomFacey = Utilities.Utilities.GetNumberFloat2(BaseSurfaceY, 6);
            pyramidObject.BottomFacez = Utilities.Utilities.GetNumberFloat2(BaseSurfaceZ, 6);
            pyramidObject.ShearAnglex = Utilities.Utilities.GetNumberFloat2(ShearAngleX, 6);
            pyramidObject.ShearAngley = Utilities.Utilities.GetNumberFloat2(ShearAngleY, 6);
            pyramidObject.ShearAnglez = Utilities.Utilities.GetNumberFloat2(ShearAngleZ, 6);
        }

        #endregion

        #region 公开处理

        /// <summary>
        /// Unity側からの通知で設定変更
        /// </summary>
        /// <param name="obj">StructurePyramid</param>
        public override void StructureUpdateInfo(object obj)
        {
            // Both flags stay raised for the whole update. IsInit keeps the assignments off the
            // undo path and isUnitySend also blocks NotifyUnityToPyramid, so a change that came
            // from Unity is stored but neither echoed nor added to undo history.
            this.isUnitySend = true;
            this.IsInit = true;
            if (obj is StructurePyramid)
            {
                StructurePyramid structure = (StructurePyramid)obj;

                this.IsTopFace = structure.IsTopFace;
                this.IsBottomFace = structure.IsBottomFace;
                this.SeeThroughMode = structure.SeeThroughMode;
                this.TopSurfaceX = structure.TopFacex;
                this.TopSurfaceY = (float)1.0d;
                this.TopSurfaceZ = structure.TopFacez;
                this.BaseSurfaceX = structure.BottomFacex;
                this.BaseSurfaceY = structure.BottomFacey;
                this.BaseSurfaceZ = structure.BottomFacez;
                this.ShearAngleX = structure.ShearAnglex;
                this.ShearAngleY = structure.ShearAngley;
                this.ShearAngleZ = structure.ShearAnglez;
                // Saved explicitly because the silent assignments above never reach
                // SaveChangeInfoExpand through OnPropertyChanged.
                SaveChangeInfoExpand(this.ObjectId);
            }
            // Both flags are reset even when obj is not a StructurePyramid, in which case nothing
            // else changed.
            this.IsInit = false;
            this.isUnitySend = false;
        }
        #endregion

        #region Command

        /// <summary>
        /// Reloads every field from master data each time the page's Loaded command runs.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            //ページ移動処理
            this.UpdateShowData(this.ObjectId);
        }

        /// <summary>
        /// Bound as a command but does no work.
        /// </summary>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }

        [RelayCommand]
        public void InitFaceData()
        {
            // Both flags are set silently, so the stored prefab still holds the old flags when the
            // explicit event below takes the old snapshot.
            this.IsInit = true;
            IsBottomFace = true;
            IsTopFace = true;
            this.IsInit = false;
            // One change event is raised by hand; its name is not a BasePageViewModel property, so
            // OnPropertyChanged records a single undo entry, notifies Unity and saves. The event
            // fires even when both flags were already true.
            base.OnPropertyChanged("InitFaceData");
        }

        [RelayCommand]
        public void InitTopSurfaceData()
        {
            // Resets the top surface as one undoable step. X and a tiny Z are set silently, then Z
            // is set to 0.5 with IsInit cleared. The generated setter raises nothing when the
            // value is unchanged: with Z already 0.5, assigning 0.5 directly would record nothing,
            // whereas 0.5 to 0.0000005 to 0.5 raises one event, whose save and undo entry cover
            // both X and Z.
            this.IsInit = true;
            this.TopSurfaceX = 0.5d;
            this.TopSurfaceZ = 0.0000005f;
            this.IsInit = false;
            this.TopSurfaceZ = 0.5d;
        }

        [RelayCommand]
        public void InitBaseSurfaceData()
        {
            // The same detour as the top surface: Z passes through 0.000001 silently, so the final
            // assignment of 1.0 always raises exactly one event. That one event saves and records
            // X, Y and Z together.
            this.IsInit = true;
            this.BaseSurfaceX = 1.0d;
            this.BaseSurfaceY = 1.0d;
            this.BaseSurfaceZ = 0.000001f;
            this.IsInit = false;
            this.BaseSurfaceZ = 1.0d;
        }

        [RelayCommand]
        public void InitCircleAnglesData()
        {
            // Z passes through 0.0000001 silently, so the final assignment of 0.0 raises one
            // change even when the angle was already 0. That single event records all three angles
            // as one undo step.
            this.IsInit = true;
            this.ShearAngleX = 0.0d;
            this.ShearAngleY = 0.0d;
            this.ShearAngleZ = 0.0000001f;
            this.IsInit = false;
            this.ShearAngleZ = 0.0d;
        }

        /// <summary>
        /// 撤销操作回调
        /// </summary>
        /// <param name="recipient">接收消息者</param>
        /// <param name="message">发送消息</param>
        public override int OnUndoCallback(object recipient, Models.UndoHistory message)
        {
            // Returns 0 when the entry belongs to another object or is not a TransformUndoHistory.
            // It returns 1 for any TransformUndoHistory of this object, including operations other
            // than StructureProp, which are acknowledged but not applied here.
            if (message.ObjId != this.ObjectId)
            {
                return 0;
            }
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory undoHistory = (TransformUndoHistory)message;
                if (undoHistory.Operate == TransformOperate.StructureProp)
                {
                    // Replay is silent: IsInit stops OnPropertyChanged from recording a new entry
                    // for restored values, so Unity notification and saving are called explicitly
                    // below. Undo restores the snapshot taken before the edit; any other DataType
                    // restores the one taken after it.
                    this.IsInit = true;
                    StructurePyramid structurePyramid = null;
                    //这里跟UndoUtils里的判断Undo/Redo的条件耦合了，要小心
                    if (message.DataType == HistoryType.Undo)
                    {
                        structurePyramid = (StructurePyramid)undoHistory.OldTransformDate;
                    }
                    else
                    {
                        structurePyramid = (StructurePyramid)undoHistory.NewTransformDate;
                    }
                    this.IsTopFace = structurePyramid.IsTopFace;
                    this.IsBottomFace = structurePyramid.IsBottomFace;
                    this.SeeThroughMode = structurePyramid.SeeThroughMode;
                    this.TopSurfaceX = structurePyramid.TopFacex;
                    this.TopSurfaceY = (float)1.0d;
                    this.TopSurfaceZ = structurePyramid.TopFacez;
                    this.BaseSurfaceX = structurePyramid.BottomFacex;
                    this.BaseSurfaceY = structurePyramid.BottomFacey;
                    this.BaseSurfaceZ = structurePyramid.BottomFacez;
                    this.ShearAngleX = structurePyramid.ShearAnglex;
                    this.ShearAngleY = structurePyramid.ShearAngley;
                    this.ShearAngleZ = structurePyramid.ShearAnglez;
                    // The entry's ObjId was checked above to equal this page's ObjectId, so both
                    // calls target this object.
                    this.NotifyUnityToPyramid(undoHistory.ObjId);
                    this.SaveChangeInfoExpand(undoHistory.ObjId);
                    this.IsInit = false;
                }
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While UndoUtils is locked no snapshot is taken; AddTransformUndoHistory checks the
            // same lock and also returns.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            undoHistory = new Models.TransformUndoHistory();
            undoHistory.ObjId = ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;

            // With no object for the id, undoHistory is cleared so the paired
            // AddTransformUndoHistory call adds nothing.
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            if (obj == null)
            {
                undoHistory = null;
                return;
            }
            if (operate == TransformOperate.StructureProp)
            {
                StructurePyramid str = (StructurePyramid)((StructureObject)obj).StructurePrefab;
                // Copies the stored prefab field by field into a new instance, because
                // SaveChangeInfoExpand later changes the stored prefab in place and would
                // otherwise alter this snapshot too. TopFacey is fixed at 1.0.
                StructurePyramid newStr = new StructurePyramid();
                newStr.IsTopFace = str.IsTopFace;
                newStr.IsBottomFace = str.IsBottomFace;
                newStr.SeeThroughMode = str.SeeThroughMode;
                newStr.TopFacex = str.TopFacex;
                newStr.TopFacey = 1.0f;
                newStr.TopFacez = str.TopFacez;
                newStr.BottomFacex = str.BottomFacex;
                newStr.BottomFacey = str.BottomFacey;
                newStr.BottomFacez = str.BottomFacez;
                newStr.ShearAnglex = str.ShearAnglex;
                newStr.ShearAngley = str.ShearAngley;
                newStr.ShearAnglez = str.ShearAnglez;
                undoHistory.OldTransformDate = newStr;
            }

        }

        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            // undoHistory is null when the matching CreateTransformUndoHistory call found no
            // object.
            if (undoHistory == null)
            {
                return;
            }
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                // Taken after SaveChangeInfoExpand, so this copy holds the new values; only
                // StructureProp entries are added to UndoUtils.
                StructurePyramid str = (StructurePyramid)(((StructureObject)obj).StructurePrefab);
                StructurePyramid newStr = new StructurePyramid();
                newStr.IsTopFace = str.IsTopFace;
                newStr.IsBottomFace = str.IsBottomFace;
                newStr.SeeThroughMode = str.SeeThroughMode;
                newStr.TopFacex = str.TopFacex;
                newStr.TopFacey = 1.0f;
                newStr.TopFacez = str.TopFacez;
                newStr.BottomFacex = str.BottomFacex;
                newStr.BottomFacey = str.BottomFacey;
                newStr.BottomFacez = str.BottomFacez;
                newStr.ShearAnglex = str.ShearAnglex;
                newStr.ShearAngley = str.ShearAngley;
                newStr.ShearAnglez = str.ShearAnglez;
                undoHistory.NewTransformDate = newStr;
                UndoUtils.Add(undoHistory);
            }
        }

        public void BaseOnDeactivated()
        {
            // Unregisters this page's undo handling, then invokes UnUIUndoAction. That delegate
            // starts as null and must be assigned before this message arrives.
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        public void BaseOnLoad()
        {
            // Registers this page's undo handling, then invokes UIUndoAction. That delegate starts
            // as null and must be assigned before this message arrives.
            SimRegisterUndoAction();
            UIUndoAction();
        }
        #endregion
    }
}
