/*
 * Backs a page that edits the width and height of one structure diagram object, keeping three
 * copies of the size in step: the page properties, the object's StructureDiagram record in
 * MasterDataManager, and the 3D view, which gets the size divided by 10 as an X/Z scale. A user
 * edit raises OnPropertyChanged, which snapshots the old record, sends the size to the 3D view,
 * writes the record and then stores the new snapshot as one undo step. Scale messages from the 3D
 * view, page loads and undo/redo set the properties while IsInit is true, which keeps the change
 * handler out of the way. Messenger handlers live only between OnActivated and OnDeactivated.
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
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;
using Point = System.Windows.Point;
using IIAController.Controller;


using static LorviZa.ViewModels.Pages.Object.Structure.Diagram.TransformExpandDiagramPageViewModel;
using System.Xml.Linq;
using LorviZa.Service;
using System;
using System.Linq;

namespace LorviZa.ViewModels.Pages.Object.Structure.Diagram
{
    public partial class TransformExpandDiagramPageViewModel : BasePageViewModel
    {
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Invoked by BaseOnLoad and BaseOnDeactivated respectively, so both must be assigned
        /// before the matching undo messages arrive, or the call throws NullReferenceException.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;

        // ユニティから通知受けたときの重複送信防止
        private bool isUnitySend;

        #region プロパティ
        [ObservableProperty]
        /// <summary>
        /// イメージパス
        /// </summary>
        private string _imagePath = "";

        /// <summary>
        /// Width on the page; the 3D view holds it as X scale divided by 10, so 5 here is 0.5
        /// there.
        /// </summary>
        [ObservableProperty]
        /// <summary>
        /// W
        /// </summary>
        private double _size_W = 1;

        [ObservableProperty]
        /// <summary>
        /// W最大
        /// </summary>
        private double _wMax = 500;

        [ObservableProperty]
        /// <summary>
        /// H
        /// </summary>
        private double _size_H = 1;

        [ObservableProperty]
        /// <summary>
        /// H最大
        /// </summary>
        private double _hMax = 500;
        #endregion

        #region コマンド
        /// <summary>
        /// ロード時コマンド
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            // Reloads the sizes for ObjectId from the stored record each time the view loads.
            UpdateShowData(ObjectId);
        }

        /// <summary>
        /// ロード解除時コマンド
        /// </summary>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }

        /// <summary>
        /// Size初期化
        /// </summary>
        [RelayCommand]
        public void InitSizeData()
        {
            IsInit = true;
            Size_W = 1;
            // A throwaway value under IsInit makes the later Size_H = 1 a real change, because the
            // generated setter only raises PropertyChanged when the value differs. That single
            // raised change runs the full undo, notify and save path, which sends both sizes, even
            // if Size_H was already 1.
            Size_H = 0.000001f;
            IsInit = false;
            Size_H = 1;
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TransformExpandDiagramPageViewModel()
        {
            if (IsActive == false)
            {
                // IsInit is raised so this property change does not reach the undo and save path
                // in OnPropertyChanged.
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// プロパティ変更時
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (!IsInit)
            {
                // Any name declared on BasePageViewModel is ignored, so only this class's own
                // properties (ImagePath, Size_W, WMax, Size_H, HMax) start an undo step.
                if (typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName) != null)
                {
                    return;
                }

                // Order matters: the old snapshot is taken before SaveChangeInfoExpand overwrites
                // the record, and the new snapshot is taken after it, so the undo entry holds
                // before and after values.
                this.CreateTransformUndoHistory(TransformOperate.StructureProp);
                NotifyUnityToDiagram(ObjectId);
                SaveChangeInfoExpand(ObjectId);

                this.AddTransformUndoHistory();
            }
        }

        /// <summary>
        /// 有効化時コマンド
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // Each registration is removed under the same token in OnDeactivated, so handlers run
            // only while the page is active.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) => CheckCanbeClose(m));
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale, (o, m) => UpdateDeviceConfigInfoScale(m));
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) => BaseOnDeactivated());
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoPageCommandActivation, (o, m) => BaseOnLoad());
        }

        /// <summary>
        /// 無効化時コマンド
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoScale);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }

        /// <summary>
        /// UnityからスケールXY変化時
        /// </summary>
        private void UpdateDeviceConfigInfoScale(object obj)
        {
            // Blocks NotifyUnityToDiagram while values that came from the 3D view are being
            // applied.
            isUnitySend = true;

            // unityの値をセットする
            IsInit = true;

            // The payload must be an object[] of two items, a string[] of ids and an IIAVector3[]
            // of scales; other types make the casts throw, and a different length skips the
            // update.
            var objs = (object[])obj;
            if (objs.Length == 2)
            {
                var objIDs = (string[])objs[0];
                if (objIDs.Length != 0)
                {
                    for (int i = 0; i < objIDs.Length; i++)
                    {
                        if (objIDs[i] != ObjectId)
                        {
                            continue;
                        }

                        var values = (IIAVector3[])objs[1];
                        if (values.Length == 0)
                        {
                            continue;
                        }

                        // Only the first scale is used, for every matching id. X maps to width and
                        // Z to height. The 3D view scale is multiplied by 10 to give the page size.
                        var value = values[0];
                        this.Size_W = value.X * 10;
                        this.Size_H = value.Z * 10;
                        // Called directly because IsInit keeps OnPropertyChanged from saving; no
                        // undo entry is recorded for changes that come from the 3D view.
                        SaveChangeInfoExpand(ObjectId);
                    }
                }
            }

            IsInit = false;
            isUnitySend = false;
        }

        /// <summary>
        /// 閉じる可能かどうかチェック
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            // Replies true for its own object, so this page never holds up closing; messages for
            // other ids get no reply from here.
            message.Reply(true);
        }

        /// <summary>
        /// 表示初期化
        /// </summary>
        public override void InitShowData(object obj)
        {
            // A null argument becomes an empty title and is ignored; only the "Scale" title resets
            // the size to 1 by 1 and sends it to the 3D view.
            string title = obj == null ? string.Empty : obj.ToString();
            if (title == "Scale")
            {
                this.LoadScalingData(ObjectId);
                NotifyUnityToDiagram(ObjectId);
            }
        }

        /// <summary>
        /// スケーリングデータ取得
        /// </summary>
        private void LoadScalingData(string objID)
        {
            // Ignores objID and uses the same IsInit and throwaway-value pattern as InitSizeData,
            // so the final Size_H = 1 goes through the change handler.
            IsInit = true;
            Size_W = 1;
            Size_H = 0.000001f;
            IsInit = false;
            Size_H = 1;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public override void UpdateShowData(string message)
        {
            // Kept true for the whole load so values read from the store do not create undo
            // entries or get sent back to the 3D view.
            IsInit = true;

            base.UpdateShowData(message);

            var objs = MasterDataManager.Default.GetObject(message) as GeneralObject;
            if (objs != null)
            {
                WMax = 500;
                HMax = 500;
            }

            var obj = MasterDataManager.Default.GetObject(message) as StructureObject;
            // Sizes are only copied when the prefab is a StructureDiagram; otherwise the previous
            // page values stay.
            if (obj != null && obj.StructurePrefab != null)
            {
                var prefabInfo = obj.StructurePrefab as GarvoLio.Data.StructureDiagram;
                if (prefabInfo != null)
                {
                    Size_W = prefabInfo.Size_W;
                    Size_H = prefabInfo.Size_H;
                }
            }

            IsInit = false;
        }

        /// <summary>
        /// Unityへ通知
        /// </summary>
        private void NotifyUnityToDiagram(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            UpdateObjectMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            IIAVector3 iiaScale = new IIAVector3();
            // Converts the page size back to the 3D scale; for example Size_W = 5 gives X = 0.5
            // after GetNumberFloat2 with 6. Y is left at its default, and the reply callback does
            // nothing.
            iiaScale.X = Utilities.Utilities.GetNumberFloat2(Size_W / 10, 6);
            iiaScale.Z = Utilities.Utilities.GetNumberFloat2(Size_H / 10, 6);
            updateObjectMsg.UpdateConfigInfo_ScaleWpf(ObjectId, iiaScale, (v) => { });
        }

        /// <summary>
        /// 拡大変更内容を保存
        /// </summary>
        private void SaveChangeInfoExpand(string objID)
        {
            var obj = MasterDataManager.Default.GetObject(objID) as StructureObject;
            if (obj == null)
            {
                return;
            }

            // The size is written into the StructureDiagram held by the object's StructurePrefab.
            var prefabInfo = obj.StructurePrefab as GarvoLio.Data.StructureDiagram;
            if(prefabInfo == null)
            {
                prefabInfo = new GarvoLio.Data.StructureDiagram();
            }
            prefabInfo.Size_W = Utilities.Utilities.GetNumberFloat2(Size_W, 6);
            prefabInfo.Size_H = Utilities.Utilities.GetNumberFloat2(Size_H, 6);
        }

        /// <summary>
        /// UndoCallback
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Returns 0 for entries of other objects and for non-transform entries, and 1 for any
            // TransformUndoHistory of this object, even when its Operate is not StructureProp.
            if (message.ObjId != this.ObjectId)
            {
                return 0;
            }

            if (message is TransformUndoHistory)
            {
                TransformUndoHistory transformUndoHistory = (TransformUndoHistory)message;
                if (transformUndoHistory.Operate == TransformOperate.StructureProp)
                {
                    //　変更前
                    IsInit = true;
                    GarvoLio.Data.StructureDiagram assetInfo = null;
                    if (message.DataType == HistoryType.Undo)
                    {
                        assetInfo = (GarvoLio.Data.StructureDiagram)transformUndoHistory.OldTransformDate;
                    }
                    else
                    { //　変更後
                        assetInfo = (GarvoLio.Data.StructureDiagram)transformUndoHistory.NewTransformDate;
                    }

                    Size_W = assetInfo.Size_W;
                    Size_H = assetInfo.Size_H;

                    NotifyUnityToDiagram(transformUndoHistory.ObjId);
                    SaveChangeInfoExpand(transformUndoHistory.ObjId);

                    IsInit = false;
                }

                return 1;
            }

            return 0;
        }

        /// <summary>
        /// トランスフォーメーション変更Undo履歴作成
        /// </summary>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            //UndoIsLockedフラグONの場合
            if (UndoUtils.IsLocked() == true)
            {
                //Undo中のため、未実施
                return;
            }

            // Held in undoHistory until AddTransformUndoHistory completes it; it is set back to
            // null when the object or its StructureDiagram cannot be found, which makes the add
            // step skip.
            this.undoHistory = new TransformUndoHistory();
            this.undoHistory.ObjId = ObjectId;
            this.undoHistory.OwnerUIParts = this;
            this.undoHistory.Operate = operate;

            //オブジェクトを取得し
            var obj = MasterDataManager.Default.GetObject(this.ObjectId) as GeneralObject;
            if (obj == null)
            {
                this.undoHistory = null;
                return;
            }

            if (operate == TransformOperate.StructureProp)
            {
                //ボリューム情報取得
                var prefabInfo = ((StructureObject)obj).StructurePrefab as GarvoLio.Data.StructureDiagram;
                if (prefabInfo == null)
                {
                    this.undoHistory = null;
                    return;
                }
                // A separate copy is stored so later writes to the record do not change the old
                // snapshot.
                GarvoLio.Data.StructureDiagram assetInfo = new GarvoLio.Data.StructureDiagram();
                assetInfo.Size_W = prefabInfo.Size_W;
                assetInfo.Size_H = prefabInfo.Size_H;

                this.undoHistory.OldTransformDate = assetInfo;
            }
        }

        /// <summary>
        /// トランスフォーメーション変更Undo履歴追加
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            //UndoIsLockedフラグONの場合
            if (UndoUtils.IsLocked() == true)
            {
                //Undo中のため、未実施
                return;
            }

            // Nothing is added when the create step was skipped because undo was locked or data
            // was missing.
            if (this.undoHistory == null)
            {
                return;
            }

            //オブジェクトを取得し
            var obj = MasterDataManager.Default.GetObject(this.ObjectId) as GeneralObject;
            if (this.undoHistory.Operate == TransformOperate.StructureProp)
            {
                //ボリューム情報取得
                var prefabInfo = ((StructureObject)obj).StructurePrefab as GarvoLio.Data.StructureDiagram;
                if (prefabInfo == null)
                {
                    return;
                }
                // Read after SaveChangeInfoExpand, so this copy holds the new sizes paired with
                // the old copy from CreateTransformUndoHistory.
                GarvoLio.Data.StructureDiagram assetInfo = new GarvoLio.Data.StructureDiagram();
                assetInfo.Size_W = prefabInfo.Size_W;
                assetInfo.Size_H = prefabInfo.Size_H;

                this.undoHistory.NewTransformDate = assetInfo;

                //Undo履歴追加
                UndoUtils.Add(this.undoHistory);
            }
        }

        /// <summary>
        /// 基底閉じる時
        /// </summary>
        public void BaseOnDeactivated()
        {
            // Runs on the SimUndoCommandDeactivate message and undoes what BaseOnLoad sets up.
            this.SimUnregisterUndoAction();
            this.UnUIUndoAction();
        }

        /// <summary>
        /// 基底初期化
        /// </summary>
        public void BaseOnLoad()
        {
            // Runs on the SimUndoPageCommandActivation message.
            this.SimRegisterUndoAction();
            this.UIUndoAction();
        }
    }

    
}
