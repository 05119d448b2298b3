/*
 * Lets the user place two rectangles over a ContentsOutlineObject: the base content and one
 * selected PjLayout area, each kept as start, end, center, size and rotation. The hand-written
 * property setters keep those values consistent. The OnPropertyChanged override turns each change
 * into a PjLayoutViewModel sent on ContentsModelToView, plus an undo entry. Models arriving on
 * ContentsViewToModel are copied in with isSend off, so they neither echo back nor create history.
 * Loaded scans each device's manual_Geo.obj, may reset it to defaults, picks a base-content
 * candidate and uploads it. Edge blending runs a native library and uploads masks, and
 * OnUndoCallback replays recorded states.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceManualAdjustSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// The object being edited, looked up in the constructor by base.ObjectId; an FmpOutput
        /// leaves it null. Nearly every method reads contents.PjLayoutInfo directly, so they all
        /// need the constructor to have found a ContentsOutlineObject. Methods such as
        /// DealContentsAreas, InitFeedSettingsData and createBaseContents write stored geometry
        /// straight into its PjLayoutInfo.
        /// </summary>
        LorviZa.Model.ContentsOutlineObject contents;

        /// <summary>
        /// Rebuilt from scratch on each sendDrawPjLayoutsCommand call, with one view model per
        /// PjLayout entry in list order, and sent to the canvas as a single RefershPjLayout
        /// message.
        /// </summary>
        List<PjLayoutViewModel> pjLayouts;

        /// <summary>
        /// BaseContents 設定未使用
        /// </summary>
        public bool isUpload = true;

        /// <summary>
        /// 赤枠表示背景画像のパス
        /// </summary>
        [ObservableProperty]
        string _imagePath = @"pack://application:,,,/Resources/geopro.png";

        /// <summary>
        /// 画像の表示パス
        /// </summary>
        [ObservableProperty]
        string _showImagePath = string.Empty;

        /// <summary>
        /// The base rectangle's pivot for Rotation. PositionX and PositionY set it to the midpoint
        /// of the new start and end. The size setters replace it with point[0] from
        /// ContourUtil.CalculatePoints, and SetContentsViewToModel overwrites it with the model's
        /// CenterPoint.
        /// </summary>
        Point _center = new Point(0, 0);//中心座標(X1 + X3/2,Y1 + Y3/2)
        /// <summary>
        /// 描画開始座標X的最大值范围
        /// </summary>
        [ObservableProperty]
        double _positionXMax = 190000;
        /// <summary>
        /// 描画開始座標Y的最小值范围
        /// </summary>
        [ObservableProperty]
        double _positionYMin = -190000;
        /// <summary>
        /// End point of the base rectangle, sent as Right and Bottom. Moving the start shifts it by
        /// the same offset. A size change replaces it with point[3] of CalculatePoints, and
        /// Rotation replaces it with point[3] of CalculatePointsByAngle.
        /// </summary>
        double _position3X = 0;
        double _position3Y = 0;
        /// <summary>
        /// 描画開始座標X
        /// </summary>
        double _positionX = 0;
        /// <summary>
        /// 描画開始座標Y
        /// </summary>
        double _positionY = 0;
        /// <summary>
        /// Base size, starting at 100x100 before any model is loaded. OnPropertyChanged builds and
        /// sends a base update only while both values are above zero.
        /// </summary>
        double _sizeWidth = 100;
        double _sizeHeight = 100;
        /// <summary>
        /// Base angle, copied into RotateAngle of every base model that OnPropertyChanged sends. It
        /// is stored only at the end of the Rotation setter, after the new corners are in place.
        /// </summary>
        double _rotation = 0;

        /// <summary>
        /// 垂直方向反転
        /// </summary>
        [ObservableProperty]
        bool _verticalOffOn = false;
        /// <summary>
        /// 水平方向反転
        /// </summary>
        [ObservableProperty]
        bool _horizontalOffOn = false;

        /// <summary>
        /// 基準情報のID
        /// </summary>
        [ObservableProperty]
        string _objectId = "";


        /// <summary>
        /// 部分引擎对象ID
        /// </summary>
        [ObservableProperty]
        string _target = "";

        /// <summary>
        /// 部分引擎对象显示列表以及ID
        /// </summary>
        [ObservableProperty]
        string _targetSelectValue = string.Empty;

        /// <summary>
        /// 部分引擎对象下拉菜单选中ID
        /// </summary>
        [ObservableProperty]
        int _targetSelectIndex = 0;

        /// <summary>
        /// 部分引擎对象显示列表以及ID
        /// </summary>
        [ObservableProperty]
        Dictionary<string, string> _targetList = new Dictionary<string, string>();

        /// <summary>
        /// Pivot for TargetRotation. The constructor takes it from the selected PjLayout's Center,
        /// or uses (960, 540) when no layout is found. After that, the target position setters keep
        /// it at the midpoint of start and end.
        /// </summary>
        Point _targetCenter = new Point(0, 0);
        /// <summary>
        /// 区域面板是否可以人为编辑
        /// </summary>
        private bool isPanel = true;
        /// <summary>
        /// 描画開始座標X的最大值范围
        /// </summary>
        [ObservableProperty]
        double _targetPositionXMax = 190000;
        /// <summary>
        /// 描画開始座標Y的最小值范围
        /// </summary>
        [ObservableProperty]
        double _targetPositionYMin = -190000;
        /// <summary>
        /// End point of the target area, sent as Right and Bottom. Unlike the base end point it has
        /// no initializer, so it stays at 0 until the constructor or SetContentsViewToModel fills
        /// it.
        /// </summary>
        double _targetPosition3X;
        double _targetPosition3Y;
        /// <summary>
        /// 角度转换
        /// </summary>
        private bool isAngle = false;
        /// <summary>
        /// 描画開始座標X
        /// </summary>
        double _targetPositionX = 0;
        /// <summary>
        /// 描画開始座標Y
        /// </summary>
        double _targetPositionY = 0;
        /// <summary>
        /// Target size starts at 0. OnPropertyChanged sends nothing for Target properties until
        /// both values are above zero, so without a PjLayout list no target update leaves this view
        /// model.
        /// </summary>
        double _targetSizeWidth;
        double _targetSizeHeight;
        /// <summary>
        /// Target angle. TargetRotation compares the incoming value against it and stores the new
        /// value only after the corners have been recomputed around _targetCenter.
        /// </summary>
        double _targetRotation = 0;
        /// <summary>
        /// 区域面板最小高度
        /// </summary>
        [ObservableProperty]
        double _minTargetSizeHeight;
        /// <summary>
        /// 区域面板最小宽度
        /// </summary>
        [ObservableProperty]
        double _minTargetSizeWidth;

        /// <summary>
        /// Gate for OnPropertyChanged: while it is false, neither branch builds or sends a model
        /// and no undo entry is added. Code that loads properties from a model or sends canvas
        /// messages turns it off first and back on afterwards. OnPropertyChanged also turns it off
        /// while it sends, so it does not re-enter. TargetSelectionChanged records a pending
        /// rotation only while it is true.
        /// </summary>
        bool isSend = true;

        /// <summary>
        /// objファイルを初期化したかどうか
        /// </summary>
        private bool isInitDestroy = false;

        /// <summary>
        /// Snapshots taken by GetBaseContentsRotationOldData and GetTargetRotationOldData before an
        /// angle change. OnPropertyChanged uses them as the undo old state for rotation changes. It
        /// sets them back to null after any change that is not during init or rotation and has
        /// isUpload on. TargetSelectionChanged also records targetRotationOldData when it is set.
        /// </summary>
        PjLayoutViewModel? baseContentsRotationOldData;
        PjLayoutViewModel? targetRotationOldData;

        /// <summary>
        /// 人工调整前区域数据
        /// </summary>
        private Dictionary<string, DecContent> dicDecContents = new Dictionary<string, DecContent>();
        /// <summary>
        /// カードorバックアップファイルdata
        /// </summary>
        public Dictionary<string, DecBaseContent> dicDecBaseContentsBackup = new Dictionary<string, DecBaseContent>();
        /// <summary>
        /// カードorバックアップファイルdata
        /// </summary>
        public Dictionary<string, Dictionary<string, DecContent>> dicDecContentsBackupList = new Dictionary<string, Dictionary<string, DecContent>>();


        /// <summary>
        /// Runs once per instance. It resolves the edited object, fills TargetList and seeds the
        /// target geometry from the selected PjLayout with isSend off. The ContentsViewToModel
        /// handler registered at the end stays for the life of the instance, while the handlers
        /// added in Loaded are removed again in UnLoaded.
        /// </summary>
        public ContentsDeviceManualAdjustSectionViewModel()
        {
            // contents is always null in the constructor, so this always loads from base.ObjectId.
            // If the object is an FmpOutput, contents stays null.
            if (contents == null)
            {
                ObjectId = base.ObjectId;
                // A null result casts to null, and the checks below then skip all setup. Any type
                // other than FmpOutput or ContentsOutlineObject makes the explicit cast throw
                // InvalidCastException.
                var outputObject = IIAController.Controller.MasterDataManager.Default.GetObject(base.ObjectId);
                if (outputObject is not FmpOutput)
                {
                    contents = (ContentsOutlineObject)outputObject;
                    if (contents != null && contents.PjLayoutInfo != null && contents.PjLayoutInfo.PjLayoutList != null)
                    {
                        // 初期化データのため、送信不可とする
                        isSend = false;
                        for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                        {
                            // Dictionary.Add throws ArgumentException on a repeated ObjId here.
                            // InitTargetList, called from Loaded, later builds a fresh dictionary
                            // that skips repeats and replaces this one.
                            TargetList.Add(contents.PjLayoutInfo.PjLayoutList[i].ObjId, contents.PjLayoutInfo.PjLayoutList[i].ObjName);
                        }

                        // CommonGlobal.SelectedContentsPjLayoutID is shared application state.
                        // When it is empty the first layout is used. When it names a layout that
                        // is no longer in the list, pjlayout is null and the 1920x1080 fallback
                        // below applies.
                        PjLayout? pjlayout;
                        // 初期選中データが空の場合
                        if (string.IsNullOrEmpty(CommonGlobal.SelectedContentsPjLayoutID))
                        {
                            // 初期化０番目のデータ
                            pjlayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault();
                        }
                        else
                        {
                            pjlayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId == CommonGlobal.SelectedContentsPjLayoutID);
                        }
                        if (pjlayout != null)
                        {
                            // Positions go through the setters first, which shift the zero end
                            // point and center. The size setters then recompute end and center
                            // with CalculatePoints, and the explicit field writes below overwrite
                            // both with the stored EndX, EndY and Center. TargetRotation comes
                            // last, so a non-zero stored angle recomputes the start and end around
                            // that stored center.
                            TargetPositionX = pjlayout.StartX;
                            TargetPositionY = pjlayout.StartY;
                            TargetSizeWidth = pjlayout.LayoutWidth;
                            TargetSizeHeight = pjlayout.LayoutHeight;
                            _targetPosition3X = pjlayout.EndX;
                            _targetPosition3Y = pjlayout.EndY;
                            _targetCenter = pjlayout.Center;
                            TargetRotation = pjlayout.Rotation;
                        }
                        else
                        {
                            // If the selected ID is no longer in the list, the area falls back to
                            // 1920x1080 at the origin, centered at (960, 540).
                            TargetPositionX = 0;
                            TargetPositionY = 0;
                            TargetSizeWidth = 1920;
                            TargetSizeHeight = 1080;
                            _targetPosition3X = 1920;
                            _targetPosition3Y = 1080;
                            _targetCenter = new Point(960, 540);
                            TargetRotation = 0;
                        }

                        // 初期化データのため、送信可とする
                        isSend = true;
                    }
                }
            }

            // JsonのViewModelデータをViewModelに初期化反映
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ContentsViewToModel, (o, m) =>
            {
                // Each model the view sends on ContentsViewToModel is applied with
                // SetContentsViewToModel. That method picks the base or target branch by whether
                // PjLayoutName is empty.
                SetContentsViewToModel(m);
            });
        }

        /// <summary>
        /// 描画開始座標X
        /// </summary>
        public double PositionX
        {
            get { return _positionX; }
            set
            {
                if (_positionX != value)
                {
                    // While Rotation recomputes the corners, isAngle stops this setter from
                    // shifting the end point and center a second time.
                    if (!isAngle)
                    {
                        // Moving the start point shifts the end point by the same amount, so the
                        // size stays the same. For example, moving X from 0 to 10 with the end at
                        // 100 gives an end of 110 and a center X of 60.
                        double offsetX = value - _positionX; //2点間のの距離を求める
                        _position3X += offsetX;//終点位置の変更
                        _center.X = (value + _position3X) / 2;
                    }
                    // The field is written only after the offset has been taken, because the
                    // offset needs the old start value.
                    _positionX = value;
                    // This binds to the class's own OnPropertyChanged(string). That overload sends
                    // the base model on ContentsModelToView and may add an undo entry.
                    OnPropertyChanged(nameof(PositionX));
                }
            }
        }
        /// <summary>
        ///描画開始座標Y
        /// </summary>
        public double PositionY
        {
            get { return _positionY; }
            set
            {
                if (_positionY != value)
                {
                    // Same rule as PositionX, on the Y axis. For example, moving Y from 0 to -20
                    // with the end at 50 gives an end of 30 and a center Y of (-20 + 30) / 2 = 5.
                    if (!isAngle)
                    {
                        double offsetY = value - _positionY; //2点間のの距離を求める
                        _position3Y += offsetY;//終点位置の変更
                        _center.Y = (value + _position3Y) / 2;
                    }
                    _positionY = value;
                    OnPropertyChanged(nameof(PositionY));
                }
            }
        }
        /// <summary>
        /// 幅
        /// </summary>
        public double SizeWidth
        {
            get { return _sizeWidth; }
            set
            {
                if (_sizeWidth != value)
                {
                    // A resize keeps the start point and rotation, and takes the new end point and
                    // center from CalculatePoints. Point[3] is used as the end point and point[0]
                    // as the center.
                    Point[]? point = ContourUtil.CalculatePoints(_positionX, _positionY, value, _sizeHeight, _rotation);
                    _position3X = point[3].X;
                    _position3Y = point[3].Y;
                    _center.X = point[0].X;
                    _center.Y = point[0].Y;
                    // The new width goes to CalculatePoints as an argument and the field is
                    // written afterwards, so the current start point, height and angle are used.
                    // The end point and center are replaced rather than shifted.
                    _sizeWidth = value;
                    OnPropertyChanged(nameof(SizeWidth));
                }
            }
        }
        /// <summary>
        /// 高さ
        /// </summary>
        public double SizeHeight
        {
            get { return _sizeHeight; }
            set
            {
                if (_sizeHeight != value)
                {
                    // Height counterpart of SizeWidth: the stored width and the new height are
                    // passed, the start point stays fixed, and only the end and center change.
                    Point[]? point = ContourUtil.CalculatePoints(_positionX, _positionY, _sizeWidth, value, _rotation);
                    _position3X = point[3].X;
                    _position3Y = point[3].Y;
                    _center.X = point[0].X;
                    _center.Y = point[0].Y;
                    _sizeHeight = value;
                    OnPropertyChanged(nameof(SizeHeight));
                }
            }
        }
        /// <summary>
        /// 画像回転角度
        /// </summary>
        public double Rotation
        {
            get { return _rotation; }
            set
            {
                if (_rotation != value)
                {
                    // Rotation turns around the current center. Point[1] becomes the new start and
                    // point[3] the new end, and isAngle keeps the position setters from moving the
                    // center again.
                    isAngle = true;
                    Point[]? point = ContourUtil.CalculatePointsByAngle(_center.X, _center.Y, _sizeWidth, _sizeHeight, value);
                    // isAngle is true here, so these setters store the new corner without shifting
                    // the end point or recomputing the center. Their notifications still run
                    // through OnPropertyChanged, and the model is still sent on
                    // ContentsModelToView, but no undo entry is built while isAngle is set.
                    PositionX = point[1].X;
                    PositionY = point[1].Y;
                    _position3X = point[3].X;
                    _position3Y = point[3].Y;
                    isAngle = false;
                    // _rotation is stored after the position updates, so the models sent for
                    // PositionX and PositionY above still carry the previous angle. Only the
                    // Rotation notification carries the new one.
                    _rotation = value;
                    OnPropertyChanged(nameof(Rotation));
                }
            }
        }

        /// <summary>
        /// 描画開始座標X
        /// </summary>
        public double TargetPositionX
        {
            get { return _targetPositionX; }
            set
            {
                if (_targetPositionX != value)
                {
                    // isAngle is shared with the base properties, so a rotation of either
                    // rectangle suspends end-point shifting in all four position setters while it
                    // runs.
                    if (!isAngle)
                    {
                        double offsetX = value - _targetPositionX; //2点間のの距離を求める
                        // Example: moving the area's X from 200 to 250 with its end at 1480 shifts
                        // the end to 1530 and puts the center X at (250 + 1530) / 2 = 890.
                        _targetPosition3X += offsetX;//終点位置の変更
                        _targetCenter.X = (value + _targetPosition3X) / 2;
                    }
                    _targetPositionX = value;
                    OnPropertyChanged(nameof(TargetPositionX));
                }
            }
        }
        /// <summary>
        /// 描画開始座標Y
        /// </summary>
        public double TargetPositionY
        {
            get { return _targetPositionY; }
            set
            {
                if (_targetPositionY != value)
                {
                    if (!isAngle)
                    {
                        // Same shift on the Y axis: the end moves by the offset, and the center
                        // becomes the midpoint of the new start and end.
                        double offsetY = value - _targetPositionY; //2点間のの距離を求める
                        _targetPosition3Y += offsetY;//終点位置の変更
                        _targetCenter.Y = (value + _targetPosition3Y) / 2;
                    }
                    _targetPositionY = value;
                    OnPropertyChanged(nameof(TargetPositionY));
                }
            }
        }
        /// <summary>
        /// 幅
        /// </summary>
        public double TargetSizeWidth
        {
            get { return _targetSizeWidth; }
            set
            {
                if (_targetSizeWidth != value)
                {
                    // The area keeps its start point and current rotation. The new width replaces
                    // the end point and center through CalculatePoints before it is stored.
                    Point[]? point = ContourUtil.CalculatePoints(_targetPositionX, _targetPositionY, value, _targetSizeHeight, _targetRotation);
                    _targetPosition3X = point[3].X;
                    _targetPosition3Y = point[3].Y;
                    _targetCenter.X = point[0].X;
                    _targetCenter.Y = point[0].Y;
                    _targetSizeWidth = value;
                    OnPropertyChanged(nameof(TargetSizeWidth));
                }
            }
        }
        /// <summary>
        /// 高さ
        /// </summary>
        public double TargetSizeHeight
        {
            get { return _targetSizeHeight; }
            set
            {
                if (_targetSizeHeight != value)
                {
                    // Height counterpart of TargetSizeWidth: start point and rotation stay, and
                    // the end point and center are recomputed from the stored width and the new
                    // height.
                    Point[]? point = ContourUtil.CalculatePoints(_targetPositionX, _targetPositionY, _targetSizeWidth, value, _targetRotation);
                    _targetPosition3X = point[3].X;
                    _targetPosition3Y = point[3].Y;
                    _targetCenter.X = point[0].X;
                    _targetCenter.Y = point[0].Y;
                    _targetSizeHeight = value;
                    OnPropertyChanged(nameof(TargetSizeHeight));
                }
            }
        }
        /// <summary>
        /// 画像回転角度
        /// </summary>
        public double TargetRotation
        {
            get { return _targetRotation; }
            set
            {
                if (_targetRotation != value)
                {
                    isAngle = true;
                    // isSend is off during the rotation, so the position setters it calls do not
                    // each send a model update or add an undo entry. Only the final TargetRotation
                    // notification does.
                    isSend = false;
                    Point[]? point = ContourUtil.CalculatePointsByAngle(_targetCenter.X, _targetCenter.Y, _targetSizeWidth, _targetSizeHeight, value);
                    TargetPositionX = point[1].X;
                    TargetPositionY = point[1].Y;
                    _targetPosition3X = point[3].X;
                    _targetPosition3Y = point[3].Y;
                    isAngle = false;
                    isSend = true;
                    // The final notification runs with isAngle and isSend restored, so it is the
                    // one that reaches the undo path in OnPropertyChanged, with
                    // targetRotationOldData as the old state.
                    _targetRotation = value;
                    OnPropertyChanged(nameof(TargetRotation));
                }
            }
        }

        /// <summary>
        /// Restoration or カードからのデータ取り込み
        /// </summary>
        [RelayCommand]
        public void InitFeedSettingsData()
        {
            // IsInit makes OnPropertyChanged skip per-property undo entries, so the whole reset is
            // recorded as one before/after pair at the end of this method.
            IsInit = true;
            // Snapshot of the stored PjLayout for the current selection, taken before anything is
            // written back into the model.
            var targetOldData = GetTargetOldData();

            if (!string.IsNullOrEmpty(TargetSelectValue))
            {
                // Restorationアクション修正
                List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();
                // Restoration resets the selected projector area to its device's resolution at the
                // origin with no rotation. It writes into the stored layout as well as the view
                // model, then sends the area to the device.
                var pjlayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId == TargetSelectValue);
                if (pjlayout != null)
                {
                    // Each chained assignment writes one value into both the stored PjLayout and
                    // the new view model. The size comes from MinTargetSizeWidth and
                    // MinTargetSizeHeight, which TargetSelectionChanged sets. For example, a
                    // 1280x800 output gives an area from 0,0 to 1280,800 with center (640, 400).
                    var pjlayoutModel = new PjLayoutViewModel
                    {
                        PjLayoutID = pjlayout.ObjId,
                        PjLayoutName = pjlayout.ObjName,
                        PjlayoutDescription = pjlayout.PjlayoutDescription,
                        Top = pjlayout.StartX = 0,
                        Left = pjlayout.StartY = 0,
                        Width = pjlayout.LayoutWidth = MinTargetSizeWidth,
                        Height = pjlayout.LayoutHeight = MinTargetSizeHeight,
                        RotateAngle = pjlayout.Rotation = 0,
                        Right = pjlayout.EndX = MinTargetSizeWidth,
                        Bottom = pjlayout.EndY = MinTargetSizeHeight,
                        CenterPoint = pjlayout.Center = new Point(MinTargetSizeWidth / 2, MinTargetSizeHeight / 2),
                        IsAlignLayoutType = false,
                        IsBaseContents = false,
                    };
                    // The model is first copied into the target properties with isSend off. It is
                    // then sent to the device as an uploadType 2 contour built from this model,
                    // and finally added to the list that redraws this one area on the canvas.
                    SetContentsViewToModel(pjlayoutModel);
                    UploadBaseContentsOPjLayoutToDecvice(2, pjlayoutModel);
                    pjLayoutViewModels.Add(pjlayoutModel);
                }
                // フロント画面更新
                WeakReferenceMessenger.Default.Send(pjLayoutViewModels, MessageToken.RefershPjLayout);
            }

            // Read after the write-back, so it holds the reset values. SetViewContentsDataToUndo
            // files the pair as one ContentTarget entry when the layout has a name.
            PjLayoutViewModel? newTargetData = GetTargetOldData();
            List<PjLayoutViewModel>? pjLayoutViewModelList = new List<PjLayoutViewModel>() { targetOldData, newTargetData };
            SetViewContentsDataToUndo(pjLayoutViewModelList);
            IsInit = false;
        }

        /// <summary>
        ///  ロード時に呼JsonのViewModel起動した
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            // CommonGlobal.lastPageIndex is shared state written on every load. The three handlers
            // registered below are removed in UnLoaded. WeakReferenceMessenger throws if the same
            // recipient registers the same message type and token twice, so each Loaded needs an
            // UnLoaded before the next one.
            CommonGlobal.lastPageIndex = 2;

            // JsonのViewModelデータをViewModelに退避
            WeakReferenceMessenger.Default.Register<List<PjLayoutViewModel>, string>(this, MessageToken.ViewContentsDataToUndo, (o, m) =>
            {
                SetViewContentsDataToUndo(m);
            });

            // Calculate Edge Blending(Actionの遷移の場合呼ばれます）
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CalculateEdgeActivate, (o, m) =>
            {
                // A CalculateEdgeActivate message reruns the whole blend calculation and upload
                // inside the progress dialog, without saving a new undo entry.
                CalculateEdgeBlendingMethod();
            });

            // for UpdateFMPCalculateEdgeImage(Actionの遷移の場合呼ばれます）
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateFMPCalculateEdgeImage, (o, m) =>
            {
                // An UpdateFMPCalculateEdgeImage message re-uploads the initCalculateEdge.png
                // copies that DownloadImage saved when the page loaded.
                UpdateFMPCalculateEdgeImage();
            });
            // When CommonGlobal.IsAlignLayoutType is set, a LayoutTypeChange message carrying
            // "FreeMode" goes out before anything is drawn on this page.
            if (CommonGlobal.IsAlignLayoutType)
            {
                WeakReferenceMessenger.Default.Send("FreeMode", MessageToken.LayoutTypeChange);
            }
            // Order matters: the base content is drawn first because createBaseContents assigns a
            // ContentsId when it is empty, and CheckAllContentsObjFile copies that id into every
            // entry it reads. The obj files are downloaded before they are checked.
            InitTargetList();
            sendDrawBaseContentsCommand();
            DownloadAllContentsObjFile();
            int ckresult = CheckAllContentsObjFile();
            // Areas are applied only after an obj download, or when a file was just reset to the
            // defaults, and only if the file check returned 0.
            if (CommonGlobal.IsFMPDownload || (!CommonGlobal.IsFMPDownload && isInitDestroy))
            {
                if (ckresult == 0)
                {
                    var backupResult = DealContentsAreas();
                    // Result 0 means the scan read no entries, and the stored base is uploaded as
                    // uploadType 0. Result 2 uploads as uploadType 1, which the upload method
                    // handles the same way as 0. Result 1 uploads only when files were reset. For
                    // example, a read-mode scan that finds one shared area returns 1 and uploads
                    // nothing here.
                    if (backupResult == 0 && ckresult == 0)
                    {
                        UploadBaseContentsOPjLayoutToDecvice(0);
                    }
                    else if (backupResult == 2 && ckresult == 0)
                    {
                        UploadBaseContentsOPjLayoutToDecvice(1);
                    }
                    else if (backupResult == 1 && isInitDestroy == true)
                    {
                        UploadBaseContentsOPjLayoutToDecvice(0);
                    }
                }
            }
            // The canvas is redrawn after DealContentsAreas, because that method may have changed
            // the stored base and projector geometry.
            sendDrawBaseContentsCommand();
            sendDrawPjLayoutsCommand();

            // 範囲左上座標
            IsInit = true;
            // Runs with IsInit on, so it only refreshes MinTargetSizeWidth and MinTargetSizeHeight
            // and brings the selected area to the top. A pending rotation snapshot is not recorded
            // as undo here.
            TargetSelectionChanged();
            IsInit = false;
            // Only a null TargetSelectValue resets the combo index to the first entry; an empty
            // string leaves the index as it is.
            if (TargetSelectValue == null)
            {
                TargetSelectIndex = 0;
            }
            // Cleared after the upload decision above, so the next Loaded starts in read mode.
            // DownloadImage then saves each output's current edge image as initCalculateEdge.png
            // so it can be restored later.
            isInitDestroy = false;

            // ダウンロードリクエスト送信
            DownloadImage();
        }

        /// <summary>
        /// アンドゥ、リドゥ履歴を初期化する
        /// </summary>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
            // The undo history is cleared when the page unloads, so entries owned by this
            // instance, which only OnUndoCallback of this instance would act on, do not outlive
            // the page.
            UndoUtils.Clear();

            //for UpdateFMPCalculateEdgeImage
            DeleteDownloadData("initCalculateEdge.png");

            // Removes the handlers added in Loaded. The ContentsViewToModel handler registered in
            // the constructor is not among them.
            WeakReferenceMessenger.Default.Unregister<List<PjLayoutViewModel>, string>(this, MessageToken.ViewContentsDataToUndo);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.CalculateEdgeActivate);

            //for UpdateFMPCalculateEdgeImage
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateFMPCalculateEdgeImage);
        }

        /// <summary>
        /// Initialization or デフォルトのデータを初期ポーズ化する
        /// </summary>
        [RelayCommand]
        public void InitContentsSettingsData()
        {
            // IsInit suppresses per-property undo entries while the base is redrawn and uploaded,
            // so one ContentBase pair is recorded at the end.
            IsInit = true;

            // Taken before the DeleteBaseContents message, which carries the number of PjLayout
            // entries as its value.
            PjLayoutViewModel baseContentsOldData = GetBaseContentsOldData();
            // ベースコンテンツの削除
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(contents.PjLayoutInfo.PjLayoutList.Count), MessageToken.DeleteBaseContents);
            //ベースコンテンツの初期化
            sendDrawBaseContentsCommand();
            // Writes the stored ContentsType from the current flip properties and redraws the
            // base. The upload that follows reads that ContentsType for the device.
            DrawBaseContentsHV(false, false);
            UploadBaseContentsOPjLayoutToDecvice(0);

            PjLayoutViewModel baseContentsNewData = GetBaseContentsOldData();
            List<PjLayoutViewModel>? pjLayoutViewModelList = new List<PjLayoutViewModel>() { baseContentsOldData, baseContentsNewData };
            SetViewContentsDataToUndo(pjLayoutViewModelList);

            IsInit = false;
        }

        /// <summary>
        /// Resets only the drawn base to 1920x1080 at the origin, with center (960, 540), no
        /// rotation and no flip, and loads it into the base properties. The stored PjLayoutInfo
        /// fields are not written here. CheckAllContentsObjFile calls this after it resets a file.
        /// </summary>
        public void InitBaseContentsSettingsData(string ContentsId)
        {
            IsInit = true;

            var frontDrawInfo = getBaseContentsDrawInfo();
            frontDrawInfo.Width = 1920;
            frontDrawInfo.Height = 1080;
            frontDrawInfo.Left = 0;
            frontDrawInfo.Top = 0;
            frontDrawInfo.Right = 1920;
            frontDrawInfo.Bottom = 1080;
            frontDrawInfo.CenterPoint = new Point(960, 540);
            frontDrawInfo.RotateAngle = 0;
            frontDrawInfo.ContentsType = 0;
            frontDrawInfo.ImagePath = ImagePath;
            WeakReferenceMessenger.Default.Send(frontDrawInfo, MessageToken.RefershBaseContents);
            SetContentsViewToModel(frontDrawInfo);

            IsInit = false;
        }

        /// <summary>
        /// Writes 1920x1080 at the origin into the stored PjLayout with the given id and into a
        /// matching view model. It then selects that layout through SetContentsViewToModel and
        /// redraws it. An unknown id sends an empty list and changes nothing.
        /// </summary>
        public void InitPjLayoutAllSettingsData(string PjLayoutId)
        {
            IsInit = true;

            var pjlayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId == PjLayoutId);
            var pjLayoutViewModels = new List<PjLayoutViewModel>();
            if (pjlayout != null)
            {
                var pjlayoutModel = new PjLayoutViewModel
                {
                    PjLayoutID = pjlayout.ObjId,
                    PjLayoutName = pjlayout.ObjName,
                    PjlayoutDescription = pjlayout.PjlayoutDescription,
                    Top = pjlayout.StartX = 0,
                    Left = pjlayout.StartY = 0,
                    Width = pjlayout.LayoutWidth = 1920,
                    Height = pjlayout.LayoutHeight = 1080,
                    RotateAngle = pjlayout.Rotation = 0,
                    Right = pjlayout.EndX = 1920,
                    Bottom = pjlayout.EndY = 1080,
                    CenterPoint = pjlayout.Center = new Point(960, 540),
                    IsAlignLayoutType = false,
                    ContentsType = 0,
                    IsBaseContents = false,
                };
                SetContentsViewToModel(pjlayoutModel);
                pjLayoutViewModels.Add(pjlayoutModel);
            }
            WeakReferenceMessenger.Default.Send(pjLayoutViewModels, MessageToken.RefershPjLayout);

            IsInit = false;
        }

        /// <summary>
        /// When the stored ContentsId is empty, the base content is created with defaults;
        /// otherwise the stored values are drawn. In both cases the image is this view model's
        /// ImagePath, and the base properties are loaded from the same model.
        /// </summary>
        private void sendDrawBaseContentsCommand()
        {
            PjLayoutViewModel pjLayoutView;
            if (string.IsNullOrEmpty(contents.PjLayoutInfo.ContentsId))
            {
                pjLayoutView = createBaseContents();
            }
            else
            {
                pjLayoutView = getBaseContentsDrawInfo();
            }
            pjLayoutView.ImagePath = ImagePath;
            WeakReferenceMessenger.Default.Send(pjLayoutView, MessageToken.RefershBaseContents);
            SetContentsViewToModel(pjLayoutView);
        }

        private void sendDrawPjLayoutsCommand()
        {
            pjLayouts = new List<PjLayoutViewModel>();
            foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
            {
                PjLayoutViewModel frontPjLayout = new PjLayoutViewModel();
                frontPjLayout.PjLayoutID = info.ObjId;
                frontPjLayout.PjLayoutName = info.ObjName;
                // DevicseID[0] is read without a count check, so each PjLayout is expected to have
                // at least one entry in DevicseID. A blank first id leaves the description empty.
                if (!string.IsNullOrEmpty(info.DevicseID[0]))
                {
                    frontPjLayout.PjlayoutDescription = getLinkedDeviceShowName(info.DevicseID[0]);
                }
                frontPjLayout.IsAlignLayoutType = CommonGlobal.IsAlignLayoutType;

                frontPjLayout.Width = info.LayoutWidth;
                frontPjLayout.Height = info.LayoutHeight;
                // Top takes StartY and Left takes StartX; GetTargetOldData and
                // SaveCalculateEdgeBlending use the same mapping.
                frontPjLayout.Top = info.StartY;
                frontPjLayout.Left = info.StartX;
                frontPjLayout.RotateAngle = info.Rotation;
                frontPjLayout.Right = info.EndX;
                frontPjLayout.Bottom = info.EndY;

                frontPjLayout.CenterPoint = info.Center;

                pjLayouts.Add(frontPjLayout);
            }

            WeakReferenceMessenger.Default.Send(pjLayouts, MessageToken.RefershPjLayout);
        }

        private void DownloadImage()
        {
            // Only the first device id of each PjLayout is used, and blank ids are skipped. The
            // saved initCalculateEdge.png is what UpdateFMPCalculateEdgeImage later sends back to
            // the device.
            foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
            {
                if (info.DevicseID.Count > 0)
                {
                    string id = info.DevicseID[0];
                    if (!string.IsNullOrWhiteSpace(id))
                    {                        
                        DownloadData("initCalculateEdge.png", id);
                    }
                }
            }
        }

        /// <summary>
        /// ファイルダウンロードリクエスト
        /// </summary>
        public string DownloadData(string filename, string id)
        {
            // Returns the written file path, or an empty string when the device returned no data.
            // An existing file of the same name is deleted first, and only the first returned data
            // item is written.
            var fmpCgiContent = new IIAFmpCgiContent();

            // fmpModel is null when the id does not resolve to an FmpOutput. It is used only to
            // find the target folder through GetFmpSpace.
            var fmpModel = IIAController.Controller.MasterDataManager.Default.GetObject(id) as FmpOutput;
            FmpController fmpController = GetFmpControllerByOutput(id);
            int fmpIndex = GetFmpOutputIndex(id);

            // vt設定サイズでりリクエストを送る
            fmpCgiContent = fmpController.DownloadData(fmpIndex, 3);
            string dataFilePath = string.Empty;
            if (fmpCgiContent != null && fmpCgiContent.FmpCgiDataList.Count() > 0)
            {
                dataFilePath = ProjectManager.GetInstance().GetFmpSpace(fmpModel) + filename;

                // ダウンロードしたデータからファイルを作る
                if (File.Exists(dataFilePath))
                {
                    File.Delete(dataFilePath);
                }
                // The first data block is copied through a MemoryStream into a newly created file,
                // and both streams are disposed by the using blocks even if the copy throws.
                using (MemoryStream ms = new MemoryStream(fmpCgiContent.FmpCgiDataList[0].Data))
                {
                    using (FileStream fs = File.Create(dataFilePath))
                    {
                        ms.CopyTo(fs);
                    }
                }
            }
            return dataFilePath;
        }

        /// <summary>
        /// ダウンロードしたファイルを削除する
        /// </summary>
        public void DeleteDownloadData(string filename)
        {
            // Uses the same device selection as DownloadImage, the first non-blank id of each
            // PjLayout. It also skips ids that are not FmpOutput objects, and looks for the file
            // at the path DownloadImage builds.
            foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
            {
                if (info.DevicseID.Count > 0)
                {
                    string id = info.DevicseID[0];
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        FmpOutput? fmpModel = IIAController.Controller.MasterDataManager.Default.GetObject(id) as FmpOutput;
                        if (fmpModel != null)
                        {
                            FmpController fmpController = GetFmpControllerByOutput(id);
                            int fmpIndex = GetFmpOutputIndex(id);

                            string dataFilePath = string.Empty;

                            dataFilePath = ProjectManager.GetInstance().GetFmpSpace(fmpModel) + filename;

                            if (File.Exists(dataFilePath))
                            {
                                File.Delete(dataFilePath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculate Edge　したFMP画像を保存する
        /// </summary>
        private void UpdateFMPCalculateEdgeImage()
        {
            foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
            {
                if (info.DevicseID.Count > 0)
                {
                    string id = info.DevicseID[0];
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        // Same selection again: only the first non-blank device id of each
                        // PjLayout, so every output that got an initCalculateEdge.png in
                        // DownloadImage is considered.
                        var outputObject = IIAController.Controller.MasterDataManager.Default.GetObject(id);
                        FmpOutput fmpModel = outputObject as FmpOutput;
                        string path = Controller.ProjectManager.GetInstance().GetFmpSpace(fmpModel);

                        // Edge Blending設定ファイルパス
                        string dataFilePath = path + "initCalculateEdge.png";
                        if (!File.Exists(dataFilePath))
                        {
                            continue;
                        }

                        // ControllerIndex
                        FmpController controller = GetFmpControllerByOutput(id);
                        // The controller and output index send the upload to the same output the
                        // image was downloaded from.
                        int pjIndex = GetFmpOutputIndex(id);

                        var fmpCgiContent = new IIAFmpCgiContent();
                        var fmpCgiData = new IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.EBMaskFile;

                        // Sends the edge image saved earlier by DownloadImage back to each device that has one.
                        // This is how undo restores the device's image from before the
                        // calculation.
                        fmpCgiData.Data = File.ReadAllBytes(dataFilePath);
                        fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);

                        controller.UploadData(pjIndex, fmpCgiContent);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate Edge Blendingモデル情報を保存する
        /// </summary>
        private void SaveCalculateEdgeBlending()
        {
            // The entry's OldValue is the NewValue of the most recent edge calculation in the
            // history, and stays unset on the first run. NewValue is a fresh snapshot of every
            // PjLayout, tagged ContentTarget, followed by the base content, tagged ContentBase.
            CalculateEdgeData calculateEdgeData = new CalculateEdgeData();
            calculateEdgeData.OwnerUIParts = this;

            //for UpdateFMPCalculateEdgeImage
            CalculateEdgeData? oldCalculateEdgedata = GetLastCalculateEdgeData(UndoUtils.GetUndoHistoryList());
            if (oldCalculateEdgedata != null)
            {
                calculateEdgeData.OldValue = oldCalculateEdgedata.NewValue;
            }

            calculateEdgeData.NewValue = new List<CalculateEdgeDataView>();

            // ターゲットの位置情報を取得する
            foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
            {
                CalculateEdgeDataView pjLayoutData = new CalculateEdgeDataView();
                PjLayoutViewModel pjLayoutView = new PjLayoutViewModel();
                pjLayoutView.PjLayoutID = info.ObjId;
                pjLayoutView.PjLayoutName = info.ObjName;
                // Same DevicseID[0] requirement as sendDrawPjLayoutsCommand: every PjLayout needs
                // at least one device entry for this snapshot.
                if (!string.IsNullOrEmpty(info.DevicseID[0]))
                {
                    pjLayoutView.PjlayoutDescription = getLinkedDeviceShowName(info.DevicseID[0]);
                }
                pjLayoutView.IsAlignLayoutType = CommonGlobal.IsAlignLayoutType;

                pjLayoutView.Width = info.LayoutWidth;
                pjLayoutView.Height = info.LayoutHeight;
                pjLayoutView.Top = info.StartY;
                pjLayoutView.Left = info.StartX;
                pjLayoutView.RotateAngle = info.Rotation;
                pjLayoutView.Right = info.EndX;
                pjLayoutView.Bottom = info.EndY;
                pjLayoutView.CenterPoint = info.Center;

                pjLayoutData.PropertyName = "ContentTarget";
                pjLayoutData.Value = pjLayoutView;
                calculateEdgeData.NewValue.Add(pjLayoutData);
            }

            // ベースコンテンツの取得
            CalculateEdgeDataView baseContentsData = new CalculateEdgeDataView();
            baseContentsData.PropertyName = "ContentBase";
            // The base snapshot comes from the stored PjLayoutInfo through
            // getBaseContentsDrawInfo, so it has no ImagePath set.
            baseContentsData.Value = getBaseContentsDrawInfo();
            calculateEdgeData.NewValue.Add(baseContentsData);

            // アンドゥ履歴を登録する
            UndoUtils.Add(calculateEdgeData);
        }

        /// <summary>
        /// for UpdateFMPCalculateEdgeImage
        /// </summary>
        private CalculateEdgeData GetLastCalculateEdgeData(List<UndoHistory> List)
        {
            // No entry for the current calculation has been pushed yet, so the last edge
            // calculation in the history is the previous one.
            var matchingItems = List.Take(List.Count).OfType<CalculateEdgeData>().ToList();
            // Returns null when the history holds no edge calculation, which leaves OldValue unset
            // in SaveCalculateEdgeBlending.
            if (matchingItems.Any())
            {
                return matchingItems.Last();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// GetLinkedDeviceShowName
        /// </summary>
        private string getLinkedDeviceShowName(string deviceID)
        {
            // Builds the label shown for a device. A Statics object shows its own name. An
            // FmpInput shows its parent's name, " - " and its own name, for example "A - B" for
            // parent A and input B. Any other type or an unknown id gives an empty string.
            string showName = string.Empty;
            var deviceObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID);
            if (deviceObject != null)
            {
                switch (deviceObject.ObjType)
                {
                    case ObjectTypes.Statics:
                        showName = deviceObject.ObjName;
                        break;

                    case ObjectTypes.FmpInput:
                        var fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceObject.ParentId);
                        showName = fmpObject.ObjName + " - " + deviceObject.ObjName;
                        break;
                }
            }
            return showName;
        }

        /// <summary>
        /// ベースコンテンツの作成
        /// </summary>
        private PjLayoutViewModel createBaseContents()
        {
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            contents.PjLayoutInfo.ContentsId = Guid.NewGuid().ToString();
            contents.PjLayoutInfo.ContentsType = 0;
            contents.PjLayoutInfo.ContentsStartX = 0;
            contents.PjLayoutInfo.ContentsStartY = 0;
            contents.PjLayoutInfo.ContentsLayoutWidth = 1920;
            contents.PjLayoutInfo.ContentsLayoutHeight = 1080;
            contents.PjLayoutInfo.ContentsRotation = 0;
            contents.PjLayoutInfo.ContentsType = 0;
            contents.PjLayoutInfo.ContentsEndX = 1920;
            contents.PjLayoutInfo.ContentsEndY = 1080;
            contents.PjLayoutInfo.ContentsCenter =
                new Point(contents.PjLayoutInfo.ContentsStartX + contents.PjLayoutInfo.ContentsLayoutWidth / 2,
                          contents.PjLayoutInfo.ContentsStartY + contents.PjLayoutInfo.ContentsLayoutHeight / 2);
            return getBaseContentsDrawInfo();

        }

        private PjLayoutViewModel getBaseContentsDrawInfo()
        {
            return new PjLayoutViewModel()
            {
                PjLayoutID = contents.PjLayoutInfo.ContentsId,
                ContentsType = contents.PjLayoutInfo.ContentsType,
                Left = contents.PjLayoutInfo.ContentsStartX,
                Top = contents.PjLayoutInfo.ContentsStartY,
                Width = contents.PjLayoutInfo.ContentsLayoutWidth,
                Height = contents.PjLayoutInfo.ContentsLayoutHeight,
                RotateAngle = contents.PjLayoutInfo.ContentsRotation,
                Right = contents.PjLayoutInfo.ContentsEndX,
                Bottom = contents.PjLayoutInfo.ContentsEndY,
                CenterPoint = contents.PjLayoutInfo.ContentsCenter,
            };
        }

        /// <summary>
        /// エッジブレンディング調整用の初期化をします
        /// </summary>
        [RelayCommand]
        public void CalculateEdgeBlending()
        {
            // Calculate Edge Blendingモデル情報を保存する
            SaveCalculateEdgeBlending();

            // エッジ調整が利用している設定がある場合はそれも保存する
            CalculateEdgeBlendingMethod();
        }

        /// <summary>
        /// リスト変更してターゲットの値を取得する
        /// </summary>
        [RelayCommand]
        public void TargetSelectionChanged()
        {
            // Finds the first PjLayout whose ObjId equals TargetSelectValue. A null or unmatched
            // selection gives no target and leads to the 100x100 branch below.
            var info =
            from tmp in contents.PjLayoutInfo.PjLayoutList
            where tmp.ObjId.Equals(TargetSelectValue)
            select tmp;

            var target = info.FirstOrDefault();
            if (target != null)
            {
                // 画像サイズを取得する
                if (target.DevicseID.Count > 0 && !string.IsNullOrEmpty(target.DevicseID[0]))
                {
                    string deviceId = target.DevicseID[0];
                    var fmpData =
                    from tmp in IIAController.Controller.MasterDataManager.Default.FmpOutputList
                    where tmp.ObjId.Equals(deviceId)
                    select tmp;
                    // MinTargetSizeWidth and MinTargetSizeHeight become the device resolution.
                    // They stay 1920x1080 without a device and 100x100 when no layout is selected.
                    FmpOutput fmpOutput = fmpData.FirstOrDefault();
                    // If the device id is not in FmpOutputList, MinTargetSizeWidth and
                    // MinTargetSizeHeight keep whatever values they had before this call.
                    if (fmpOutput != null)
                    {
                        MinTargetSizeWidth = fmpOutput.FmpInfo.ResolutionInfo.Width;
                        MinTargetSizeHeight = fmpOutput.FmpInfo.ResolutionInfo.Height;
                    }
                }
                else
                {
                    MinTargetSizeWidth = 1920;
                    MinTargetSizeHeight = 1080;
                }
            }
            else
            {
                MinTargetSizeWidth = 100;
                MinTargetSizeHeight = 100;
            }

            // With a non-empty selection and sending enabled, the selected area is brought to the
            // top while UndoUtils is locked. A pending rotation snapshot is then recorded as a
            // ContentTarget pair after the lock is released, unless IsInit is set. The snapshot
            // itself is not cleared here.
            if (!string.IsNullOrEmpty(TargetSelectValue) && isSend == true)
            {
                UndoUtils.Lock();
                SetGridPjLayoutToTopVisualShape(TargetSelectValue);

                if (targetRotationOldData != null)
                {
                    PjLayoutViewModel? newTargetData = GetTargetOldData();
                    List<PjLayoutViewModel>? pjLayoutViewModelList = new List<PjLayoutViewModel>() { targetRotationOldData, newTargetData };
                    UndoUtils.UnLock();
                    if (IsInit == false)
                    {
                        SetViewContentsDataToUndo(pjLayoutViewModelList);
                    }
                }
                else
                {
                    UndoUtils.UnLock();
                }
            }
        }

        /// <summary>
        /// 水平垂直ブレンド
        /// </summary>
        [RelayCommand]
        public void HorizontalVerticalFilp()
        {
            // DrawBaseContentsHV must run before the upload, because it writes the new
            // ContentsType into PjLayoutInfo and UploadBaseContentsOPjLayoutToDecvice copies that
            // value into the contour's ScaleTransformType. The before and after snapshots differ
            // only in ContentsType.
            PjLayoutViewModel? baseContentsOldData = GetBaseContentsOldData();

            DrawBaseContentsHV(HorizontalOffOn, VerticalOffOn);
            UploadBaseContentsOPjLayoutToDecvice(0);

            PjLayoutViewModel baseContentsNewData = GetBaseContentsOldData();
            List<PjLayoutViewModel>? pjLayoutViewModelList = new List<PjLayoutViewModel>() { baseContentsOldData, baseContentsNewData };
            SetViewContentsDataToUndo(pjLayoutViewModelList);
        }

        /// <summary>
        /// 全PJにCalculate EdgeBlendingコマンドリクエスト
        /// </summary>
        public void CalculateEdgeBlendingMethod()
        {
            // With no PjLayout entries nothing runs: no dialog is shown, no file is written and
            // nothing is uploaded.
            if(contents.PjLayoutInfo.PjLayoutList.Count > 0)
            {
                Action? BaseMethod = delegate ()
                {
                    // Each run creates a new native wrapper, and ptr is the library handle passed
                    // to every later native call in this delegate.
                    IIAAutoEdgeBlendNative iAAutoEdgeBlendNative = new IIAAutoEdgeBlendNative();

                    // The native library handle must be released by FinishLibrary even when no
                    // grid loaded. Loaded grids are released by ClearGeoObjDataList before that.
                    IntPtr ptr = iAAutoEdgeBlendNative.InitLibrary();
                    List<IntPtr> ptrList = new List<IntPtr>();
                    List<string> filePath = new List<string>();

                    foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
                    {
                        // Layouts without a device, or with a blank first device id, are left out
                        // of the calculation and of the upload pass below.
                        if (info.DevicseID.Count > 0)
                        {
                            string id = info.DevicseID[0];
                            if (!string.IsNullOrWhiteSpace(id))
                            {//指定したコンテンツIDを持つFMPオブジェクトを取得
                                // The mask image goes to the folder from GetFmpSpace, while the
                                // grid is read from the folder from GetFmpspaceById, both for the
                                // same device id.
                                var outputObject = IIAController.Controller.MasterDataManager.Default.GetObject(id);
                                FmpOutput fmpModel = outputObject as FmpOutput;
                                // 画像ファイル名
                                string picPath = ProjectManager.GetInstance().GetFmpSpace(fmpModel) + "ContentEdgeBlend.png";
                                // Gridファイル名
                                string gridPath = ProjectManager.GetInstance().GetFmpspaceById(id) + "manual_Geo.obj";
                                // Geoファイル読み込み
                                IntPtr geoPtr = iAAutoEdgeBlendNative.LoadGeoObjDataFromFile(ptr, gridPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                                // A projector whose grid file fails to load is left out of the
                                // blend calculation, and the upload loop below reads its
                                // ContentEdgeBlend.png only if one exists.
                                if (geoPtr != IntPtr.Zero)
                                {
                                    RmiaUnitSize pjSize = new RmiaUnitSize();
                                    // pjSize keeps its default values when the id is not an
                                    // FmpOutput; otherwise it takes that output's resolution width
                                    // and height.
                                    if (fmpModel != null)
                                    {
                                        // FMPの大きさを指定する
                                        pjSize.HorSize = fmpModel.FmpInfo.ResolutionInfo.Width;
                                        pjSize.VerSize = fmpModel.FmpInfo.ResolutionInfo.Height;
                                    }
                                    iAAutoEdgeBlendNative.SetGeoObjDataPjResolution(ptr, geoPtr, ref pjSize);
                                    // ptrList and filePath are filled together, so the grid at
                                    // each index pairs with the mask path at the same index in the
                                    // native run.
                                    ptrList.Add(geoPtr);
                                    filePath.Add(picPath);
                                }
                            }
                        }
                    }
                    if (ptrList.Count > 0)
                    {
                        // DefaultAlgorithm 1 uses the library's own gamma-based calculation; any
                        // other value derives the blend from the content areas.
                        if (IIAAutoEdgeBlendNative.DefaultAlgorithm == 1)
                        {
                            // dllパラメターで自動計算
                            iAAutoEdgeBlendNative.RunAutoEdgeBlend(ptr, ptrList.ToArray(), filePath.ToArray(), (uint)ptrList.Count,
                                IIAAutoEdgeBlendNative.DefaultGamma, false, true);
                        }
                        else
                        {
                            // Contents領域から自動計算
                            iAAutoEdgeBlendNative.RunEdgeBlendFromContents(ptr, ptrList.ToArray(), filePath.ToArray(), (uint)ptrList.Count);
                        }
                        iAAutoEdgeBlendNative.ClearGeoObjDataList(ptr, ptrList.ToArray(), (uint)ptrList.Count);
                    }
                    iAAutoEdgeBlendNative.FinishLibrary(ptr);

                    // The upload pass uses the same device selection as the load pass: the first
                    // non-blank device id of each PjLayout.
                    foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
                    {
                        if (info.DevicseID.Count > 0)
                        {
                            string id = info.DevicseID[0];
                            if (!string.IsNullOrWhiteSpace(id))
                            {
                                var outputObject = IIAController.Controller.MasterDataManager.Default.GetObject(id);
                                FmpOutput fmpModel = outputObject as FmpOutput;
                                string path = Controller.ProjectManager.GetInstance().GetFmpSpace(fmpModel);

                                // Edge Blending設定ファイルパス
                                string dataFilePath = path + "ContentEdgeBlend.png";
                                if (!File.Exists(dataFilePath))
                                {
                                    continue;
                                }

                                // ControllerIndex
                                FmpController controller = GetFmpControllerByOutput(id);
                                int pjIndex = GetFmpOutputIndex(id);

                                var fmpCgiContent = new IIAFmpCgiContent();
                                var fmpCgiData = new IIAFmpCgiData();
                                fmpCgiData.DataType = FmpCgiDataTypes.EBMaskFile;

                                fmpCgiData.Data = File.ReadAllBytes(dataFilePath);
                                fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);

                                // The mask is uploaded as EBMaskFile data before the output's
                                // adjustment history is updated, and the history update does not
                                // depend on the upload's result.
                                controller.UploadData(pjIndex, fmpCgiContent);

                                // アドバンス情報更新
                                EdgeBlendingAdjustData adjustonData = new EdgeBlendingAdjustData();

                                // The output's adjustment history is updated in one of three ways.
                                // With no FmpAdjustInformation yet, a new entry is seeded with the
                                // device's EDGE BLENDING state, control mode 1, gamma 2.2, empty
                                // locations and the image name. With no EB history data, a default
                                // EdgeBlendingAdjustData is added. Otherwise the first item's
                                // control mode, gamma and image name are overwritten.
                                if (fmpModel != null)
                                {
                                    // 最初の情報追加
                                    if (fmpModel.FmpAdjustInfoList.Count == 0)
                                    {
                                        // ファイル読み込み、機器コマンドに送信
                                        var ebonOff = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", pjIndex);
                                        // A valueIdx of 0 maps to disabled and any other index to
                                        // enabled. With no reply, Enable keeps the default it was
                                        // constructed with.
                                        if (ebonOff != null)
                                        {
                                            // 判断条件
                                            adjustonData.EbSetting.Enable = (ebonOff.Value.valueIdx == 0) ? false : true;
                                        }

                                        // Control mode（デフォルトはStatic）
                                        adjustonData.EbSetting.ControlMode = 1;

                                        // ガンマ値
                                        adjustonData.EbGamma.GammaF = 2.2;

                                        // 位置情報描画座標
                                        // left位置
                                        adjustonData.EbLocationL = new EdgeBlendingLocation();
                                        // top位置
                                        adjustonData.EbLocationT = new EdgeBlendingLocation();
                                        // right位置
                                        adjustonData.EbLocationR = new EdgeBlendingLocation();
                                        // Bottom位置
                                        adjustonData.EbLocationB = new EdgeBlendingLocation();

                                        // ファイル名
                                        adjustonData.ImagePath = "ContentEdgeBlend.png";

                                        // 現在のEdgeBlending画像
                                        // 設定する値　Init
                                        AdjustData adjustData = adjustonData;
                                        // adjustData is the same object as adjustonData, seen
                                        // through its base type, so setting AdjustDataType here
                                        // changes the object that goes into the history.
                                        adjustData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;

                                        fmpModel.FmpAdjustInfoList.Add(new FmpAdjustInformation());
                                        fmpModel.FmpAdjustInfoList[0].EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                                        fmpModel.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(adjustData);
                                    }
                                    else// Advanceのパスは必ずある
                                    {
                                        // 現在のEdgeBlending画像
                                        if (fmpModel.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count == 0)
                                        {
                                            // 設定する値　Init
                                            AdjustData adjustData = adjustonData;
                                            // This object still carries its constructor values,
                                            // because control mode, gamma and image name are set
                                            // only in the other two branches.
                                            adjustData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;

                                            fmpModel.FmpAdjustInfoList[0].EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                                            fmpModel.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(adjustData);
                                        }
                                        else
                                        {
                                            // EdgeBlending指定値
                                            adjustonData = fmpModel.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData;
                                            // Control mode（デフォルトはStatic）
                                            adjustonData.EbSetting.ControlMode = 1;
                                            // ガンマ値
                                            adjustonData.EbGamma.GammaF = 2.2;

                                            // ファイル名
                                            adjustonData.ImagePath = "ContentEdgeBlend.png";
                                        }
                                    }
                                }

                            }
                        }
                    }
                };

                // The whole calculation and upload runs inside the modal progress dialog, so the
                // UI is blocked until it finishes.
                ProgressBarWindow.ShowDialog(null, BaseMethod, "", "", false, "", null);
            }
        }
        
        /// <summary>
        /// Stores the flip code from the current HorizontalOffOn and VerticalOffOn properties into
        /// PjLayoutInfo.ContentsType. It then redraws the base with the stored image path, which
        /// may differ from this view model's ImagePath. Nothing is uploaded here.
        /// </summary>
        public void DrawBaseContentsHV(bool HorizontalOffOn, bool VerticalOffOn)
        {
            contents.PjLayoutInfo.ContentsType = getContentsType();

            PjLayoutViewModel frontDrawInfo = new PjLayoutViewModel();
            frontDrawInfo = getBaseContentsDrawInfo();
            frontDrawInfo.ImagePath = contents.PjLayoutInfo.ImagePath;
            WeakReferenceMessenger.Default.Send(frontDrawInfo, MessageToken.RefershBaseContents);
        }

        public int getContentsType()
        {
            string ContentsType = "0";
            // The code is built as a string and parsed at the end. DealContentsAreas derives the
            // same 0 to 3 code from the obj flip values, where any non-zero flip value counts as
            // on.
            if (VerticalOffOn)
            {
                if (HorizontalOffOn)
                {
                    ContentsType = "3";
                }
                else
                {
                    ContentsType = "2";
                }
            }
            else
            {
                if (HorizontalOffOn)
                {
                    ContentsType = "1";
                }
                else
                {
                    ContentsType = "0";
                }
            }
            // ContentsType: 0 means no flip, 1 horizontal only, 2 vertical only and 3 both.
            return int.Parse(ContentsType);
        }

        /// <summary>
        /// ベースコンテンツまたはPJレイアウトの領域を機器に送信する
        /// </summary>
        /// <param name="uploadType">0,1:ベースコンテンツ 2:PJレイアウト</param>
        /// <param name="pjLayoutViewModel">送信するPJレイアウト</param>
        public void UploadBaseContentsOPjLayoutToDecvice(int uploadType, PjLayoutViewModel? pjLayoutViewModel = null)
        {
            // Any uploadType other than 0, 1 or 2 keeps this parameterless contour, so only the
            // fields set after the branches are filled.
            VisualRotatedRectangleContour contour = new VisualRotatedRectangleContour();
            // Types 0 and 1 and type 2 without a model all send the stored base-content rectangle.
            // Type 2 with a model sends that layout's rectangle, with its center taken as Left +
            // Width/2 and Top + Height/2.
            if (uploadType == 0 || uploadType == 1 || (uploadType == 2 && pjLayoutViewModel == null))
            {
                // The base content is sent from its stored center, size and angle, with the edited
                // object's ObjId and the base ContentsId as identifiers.
                contour = new VisualRotatedRectangleContour(new Point(contents.PjLayoutInfo.ContentsCenter.X, contents.PjLayoutInfo.ContentsCenter.Y),
                    contents.PjLayoutInfo.ContentsLayoutWidth, contents.PjLayoutInfo.ContentsLayoutHeight, contents.PjLayoutInfo.ContentsRotation);
                contour.StepId = "";
                contour.AppearanceSettingName = "";
                contour.ObjectId = contents.ObjId;
                contour.Id = contents.PjLayoutInfo.ContentsId;
            }
            else if (uploadType == 2 && pjLayoutViewModel != null)
            {
                // Example: Left 100, Top 50, Width 1280 and Height 800 give a center of (740,
                // 450). The rotation is not used for this center, and the model's stored
                // CenterPoint is ignored.
                contour = new VisualRotatedRectangleContour(new Point(pjLayoutViewModel.Left + pjLayoutViewModel.Width / 2, pjLayoutViewModel.Top + pjLayoutViewModel.Height / 2),
                    pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle);
                // The layout's name and description are sent as StepId and AppearanceSettingName,
                // and its ObjectId and PjLayoutID as ObjectId and Id. The base branch sends empty
                // strings for the first two.
                contour.StepId = pjLayoutViewModel.PjLayoutName;
                contour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
                contour.ObjectId = pjLayoutViewModel.ObjectId;
                contour.Id = pjLayoutViewModel.PjLayoutID;
            }
            contour.CType = ContourUtil.ContoursType.Roi;
            contour.IsSelected = true;
            contour.State = ContourUtil.ShapeState.None;
            contour.SelectType = ContourUtil.RoiShapeSelectType.None;
            // Every upload is marked as a selected region of interest with no pending shape state
            // before it is turned into a shape and sent.
            contour.SetOperation(ContourUtil.Operations.Selected);
            // The flip type always comes from the base content, even when a projector area is
            // uploaded.
            contour.ScaleTransformType = contents.PjLayoutInfo.ContentsType;
            ContourUtil.UploadVT(contour.ToShape());
        }

        /// <summary>
        /// ベースコンテンツの背景画像を選択する
        /// </summary>
        [RelayCommand]
        public void OpenFile()
        {
            System.Windows.Forms.OpenFileDialog? openFileDialog = null;
            try
            {
                openFileDialog = new System.Windows.Forms.OpenFileDialog();
                // The filter lists both lower- and upper-case extensions. CheckSelectImageFile
                // then decides whether the chosen file is used at all.
                openFileDialog.Filter = "(*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.PNG;*.bmp;*.BMP;*.jpg;*.JPG; *.jpeg; *.JPEG";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (!Utilities.Utilities.CheckSelectImageFile(openFileDialog.FileName))
                    {
                        return;
                    }
                    UndoPropertyValue undoHistory = new UndoPropertyValue();
                    // The before snapshot is read from the stored PjLayoutInfo before ImagePath
                    // changes. The after snapshot is read once the base has been redrawn and
                    // brought to the top.
                    PjLayoutViewModel baseContentsOldData = GetBaseContentsOldData();
                    ImagePath = openFileDialog.FileName;
                    ShowImagePath = openFileDialog.SafeFileName;
                    sendDrawBaseContentsCommand();
                    SetGridBaseContentsToTopVisualShape();
                    PjLayoutViewModel baseContentsNewData = GetBaseContentsOldData();
                    undoHistory = CreateUndoPropertyHistory("ContentBase", baseContentsOldData, baseContentsNewData);
                    if (undoHistory != null)
                    {
                        // ImagePath is an [ObservableProperty]. Its change is raised through the
                        // toolkit's event-args overload, not through this class's
                        // OnPropertyChanged(string), so this entry is the only undo record of the
                        // new image.
                        UndoUtils.Add(new UndoPropertyValueList() { OwnerUIParts = this, PropertyValues = { undoHistory } });
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (openFileDialog != null)
                {
                    // The dialog is disposed in finally on every path, including the early return
                    // for a rejected file.
                    openFileDialog.Dispose();
                    openFileDialog = null;
                }
            }
        }

        /// <summary>
        /// Callback was used by the module of ViewModel of its facing layer.
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries owned by another instance are left untouched and return 0.
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();

            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            try
            {

                if (message is UndoPropertyValueList)
                {
                    UndoPropertyValueList? undoList = message as UndoPropertyValueList;
                    if (undoList == null)
                    {
                        throw new InvalidOperationException("ContentsDeviceManualAdjustSectionViewModel.cs OnUndoCallback history is null");
                    }
                    // Only the model from the last entry is sent on ContentsModelToView after the
                    // loop. Every list this class adds to the history holds exactly one entry.
                    foreach (UndoPropertyValue undo in undoList.PropertyValues)
                    {
                        // DataType 0 restores the OldValue (undo), and any other value restores
                        // the NewValue (redo). The stored model is cloned, so applying it cannot
                        // change the history entry.
                        if (undoList.DataType == 0)
                        {
                            pjLayoutViewModel = ((PjLayoutViewModel)undo.OldValue.ObjectValue).Clone();
                        }
                        else
                        {
                            pjLayoutViewModel = ((PjLayoutViewModel)undo.NewValue.ObjectValue).Clone();
                        }
                        // An empty PjLayoutName means a base-content snapshot, as produced by
                        // GetBaseContentsOldData. A named snapshot is a PjLayout area.
                        if (string.IsNullOrEmpty(pjLayoutViewModel.PjLayoutName))
                        {
                            // This built-in resource path marks the default background. Any other
                            // path is restored only if the file still exists, so a deleted image
                            // leaves the current ImagePath as it is.
                            if (pjLayoutViewModel.ImagePath.Equals(@"pack://application:,,,/Resources/geopro.png"))
                            {
                                ImagePath = pjLayoutViewModel.ImagePath;
                                ShowImagePath = string.Empty;
                            }
                            else if ((File.Exists(pjLayoutViewModel.ImagePath)))
                            {
                                ImagePath = pjLayoutViewModel.ImagePath;
                                ShowImagePath = Path.GetFileName(pjLayoutViewModel.ImagePath);
                            }
                            // フロント側の表示更新
                            pjLayoutViewModel.IsBaseContents = true;
                            isSend = false;
                            // The base is redrawn from the stored PjLayoutInfo with the restored
                            // ImagePath, and the canvas is asked to bring the base to the top.
                            // Both happen with isSend off.
                            sendDrawBaseContentsCommand();
                            WeakReferenceMessenger.Default.Send<string, string>(pjLayoutViewModel.ObjectId, MessageToken.TopVisualShapeBaseContents);
                            isSend = true;
                        }
                        else
                        {
                            pjLayoutViewModel.IsBaseContents = false;
                            // フロント側の表示更新
                            isSend = false;
                            // Only the canvas selection is requested here. The geometry reaches
                            // the view through the ContentsModelToView message sent after the
                            // loop.
                            WeakReferenceMessenger.Default.Send<string, string>(pjLayoutViewModel.PjLayoutID, MessageToken.TopVisualShapePjLayout);
                            isSend = true;
                        }
                    }
                    // ViewModelへデータ更新通知
                    WeakReferenceMessenger.Default.Send(pjLayoutViewModel, MessageToken.ContentsModelToView);
                }

                //for UpdateFMPCalculateEdgeImage
                if (message is CalculateEdgeData)
                {
                    CalculateEdgeData? calculateEdgedata = message as CalculateEdgeData;
                    if (calculateEdgedata == null)
                    {
                        throw new InvalidOperationException("ContentsDeviceManualAdjustSectionViewModel.cs OnUndoCallback CalculateEdgeDatahistory is null");
                    }
                    // アンドゥ操作の場合
                    if (calculateEdgedata.DataType == 0)
                    {
                        // Undo passes the entry to the CalculateEdgeToUndo listeners. Redo reruns
                        // the full blend calculation and upload, which shows the progress dialog
                        // again.
                        WeakReferenceMessenger.Default.Send(calculateEdgedata, MessageToken.CalculateEdgeToUndo);
                    }
                    else
                    {
                        CalculateEdgeBlendingMethod();
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is caught and logged; any other exception
                // propagates to the caller.
                LogUtils.Error(e, null);
            }
            // Returns 1 whenever this instance owns the history entry, even if an error was
            // logged, and 0 for entries owned by others.
            return 0x01;
        }

        /// <summary>
        /// 回転した矩形
        /// </summary>
        public class RotatedRectangle
        {
            /// <summary>
            /// An immutable rectangle given by its unrotated top-left corner, its size, and an
            /// angle in degrees, as the conversion in both methods shows.
            /// </summary>
            public Point LeftTop { get; private set; }
            public double Width { get; private set; }
            public double Height { get; private set; }
            public double Angle { get; private set; }

            public RotatedRectangle(Point leftTop, double width, double height, double angle)
            {
                LeftTop = leftTop;
                Width = width;
                Height = height;
                Angle = angle;
            }

            // 回転後の左上座標を取得
            public Point GetRotatedLeftTop()
            {
                // Rotates the top-left corner around the rectangle's center. A positive angle
                // turns the matrix from +X toward +Y, which is clockwise on screen because WPF's Y
                // axis points down.
                double centerX = LeftTop.X + Width / 2;
                double centerY = LeftTop.Y + Height / 2;

                // 回転角度をラジアンに変換
                double radian = Angle * Math.PI / 180;

                // 回転行列を作成
                double cosTheta = Math.Cos(radian);
                double sinTheta = Math.Sin(radian);
                // The matrix follows WPF's row-vector form, x' = x*M11 + y*M21 + OffsetX. The
                // values are narrowed to float, so results carry single-precision rounding.
                var rotationMatrix = new Matrix(
                    (float)cosTheta, (float)sinTheta,
                    (float)-sinTheta, (float)cosTheta,
                    0, 0);

                // 回転を適用して残りの座標を計算
                rotationMatrix.OffsetX = (float)(centerX * (1 - cosTheta) + centerY * sinTheta);
                // These offsets make the rotation turn about the center instead of the origin: x'
                // = (x - cx)cos - (y - cy)sin + cx. Example: LeftTop (0, 0), size 100x50 and 90
                // degrees give center (50, 25) and offsets (75, -25), so the rotated top-left is
                // (75, -25).
                rotationMatrix.OffsetY = (float)(centerY * (1 - cosTheta) - centerX * sinTheta);

                MatrixTransform matrix = new MatrixTransform();
                matrix.Matrix = rotationMatrix;

                // Transforming the unrotated corner applies the rotation and the offsets in one
                // step.
                Point newPoint = rotationMatrix.Transform(new Point(LeftTop.X, LeftTop.Y));
                return newPoint;
            }

            public Point GetRotatedLeftTopO()
            {
                // Here the pivot is the corner itself, so the result is always LeftTop, apart from
                // float rounding.
                double centerX = LeftTop.X;
                double centerY = LeftTop.Y;

                // 回転角度をラジアンに変換
                double radian = Angle * Math.PI / 180;

                // 回転行列を作成
                double cosTheta = Math.Cos(radian);
                double sinTheta = Math.Sin(radian);
                var rotationMatrix = new Matrix(
                    (float)cosTheta, (float)sinTheta,
                    (float)-sinTheta, (float)cosTheta,
                    0, 0);

                // 回転を適用して残りの座標を計算
                rotationMatrix.OffsetX = (float)(centerX * (1 - cosTheta) + centerY * sinTheta);
                rotationMatrix.OffsetY = (float)(centerY * (1 - cosTheta) - centerX * sinTheta);

                MatrixTransform matrix = new MatrixTransform();
                matrix.Matrix = rotationMatrix;

                Point newPoint = rotationMatrix.Transform(new Point(LeftTop.X, LeftTop.Y));
                return newPoint;
            }
        }

        /// <summary>
        /// Rotates the point (centerX, centerY) about the pivot (cx, cy) by angle degrees, in the
        /// same direction as RotatedRectangle. Example: 90 degrees with pivot (0, 0) and point (10,
        /// 0) gives (0, 10), up to floating rounding of the cosine.
        /// </summary>
        public static (double X, double Y) RotatePointAroundCenter(double angle, double cx, double cy, double centerX, double centerY)
        {
            // 角度をラジアンに変換
            double radians = angle * Math.PI / 180.0;

            // 三角関数値を計算
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);

            // 回転後のX座標と中心から上端の距離を計算
            double newX = (centerX - cx) * cos - (centerY - cy) * sin + cx;
            // 回転後のY座標と中心から上端の距離を計算
            double newY = (centerX - cx) * sin + (centerY - cy) * cos + cy;            
            return (newX, newY);
        }

        /// <summary>
        /// ViewModelのデータ更新
        /// </summary>
        /// <param name="pjLayoutViewModel"></param>
        private void SetContentsViewToModel(PjLayoutViewModel pjLayoutViewModel)
        {
            // isSend is off for the whole copy, so loading a model into the properties does not
            // echo back to the view or add undo entries.
            isSend = false;
            // IsAngleChange from the incoming model decides whether the projector area counts as
            // editable for undo while it is being copied.
            isPanel = pjLayoutViewModel.IsAngleChange;
            // An empty PjLayoutName marks the base content. Anything with a name is treated as a
            // projector area and selected by its ID.
            if (string.IsNullOrEmpty(pjLayoutViewModel.PjLayoutName))
            {
                // The size setters run first and recompute end and center from the current start.
                // The position setters below then shift those by their offsets, and finally the
                // model's own values overwrite them.
                if (SizeWidth != pjLayoutViewModel.Width)
                {
                    SizeWidth = pjLayoutViewModel.Width;
                }
                if (SizeHeight != pjLayoutViewModel.Height)
                {
                    SizeHeight = pjLayoutViewModel.Height;
                }
                if (PositionX != pjLayoutViewModel.Left)
                {
                    PositionX = pjLayoutViewModel.Left;
                }
                if (PositionY != pjLayoutViewModel.Top)
                {
                    PositionY = pjLayoutViewModel.Top;
                }
                // The end point and center are set last, because the size and position setters
                // above recompute them and would overwrite the values from the model.
                if (_position3X != pjLayoutViewModel.Right)
                {
                    _position3X = pjLayoutViewModel.Right;
                }
                if (_position3Y != pjLayoutViewModel.Bottom)
                {
                    _position3Y = pjLayoutViewModel.Bottom;
                }
                if (_center != pjLayoutViewModel.CenterPoint)
                {
                    _center = pjLayoutViewModel.CenterPoint;
                }
                // Rotation is applied after the center is copied. When the angle differs, the
                // setter recomputes start and end around the model's CenterPoint, and those values
                // replace the model's Left, Top, Right and Bottom.
                if (Rotation != pjLayoutViewModel.RotateAngle)
                {
                    Rotation = pjLayoutViewModel.RotateAngle;
                }
                // ContentsType sets the two flip flags; a value outside 0 to 3 leaves both flags
                // as they were.
                if (pjLayoutViewModel.ContentsType == 0)
                {
                    HorizontalOffOn = false;
                    VerticalOffOn = false;
                }
                else if (pjLayoutViewModel.ContentsType == 1)
                {
                    HorizontalOffOn = true;
                    VerticalOffOn = false;
                }
                else if (pjLayoutViewModel.ContentsType == 2)
                {
                    HorizontalOffOn = false;
                    VerticalOffOn = true;
                }
                else if (pjLayoutViewModel.ContentsType == 3)
                {
                    HorizontalOffOn = true;
                    VerticalOffOn = true;
                }
            }
            else
            {
                // The selection switches to the incoming id first, so GetTargetOldData and the
                // Target branch of OnPropertyChanged look up this layout from now on.
                if ((TargetSelectValue == null) || (!TargetSelectValue.Equals(pjLayoutViewModel.PjLayoutID)))
                {
                    TargetSelectValue = pjLayoutViewModel.PjLayoutID;
                }

                // Same order as the base branch: size, then position, then the stored end and
                // center, then rotation.
                if (TargetSizeWidth != pjLayoutViewModel.Width)
                {
                    TargetSizeWidth = pjLayoutViewModel.Width;
                }
                if (TargetSizeHeight != pjLayoutViewModel.Height)
                {
                    TargetSizeHeight = pjLayoutViewModel.Height;
                }
                if (TargetPositionX != pjLayoutViewModel.Left)
                {
                    TargetPositionX = pjLayoutViewModel.Left;
                }
                if (TargetPositionY != pjLayoutViewModel.Top)
                {
                    TargetPositionY = pjLayoutViewModel.Top;
                }
                if (_targetPosition3X != pjLayoutViewModel.Right)
                {
                    _targetPosition3X = pjLayoutViewModel.Right;
                }
                if (_targetPosition3Y != pjLayoutViewModel.Bottom)
                {
                    _targetPosition3Y = pjLayoutViewModel.Bottom;
                }
                if (_targetCenter != pjLayoutViewModel.CenterPoint)
                {
                    _targetCenter = pjLayoutViewModel.CenterPoint;
                }
                if (TargetRotation != pjLayoutViewModel.RotateAngle)
                {
                    TargetRotation = pjLayoutViewModel.RotateAngle;
                }
            }
            // Both flags are restored unconditionally, whatever IsAngleChange the incoming model
            // carried.
            isPanel = true;
            isSend = true;
        }

        /// <summary>
        /// 最初の状態をUndoに表ViewModelデータを更新処理より先に処理を行わないとならない
        /// </summary>
        /// <param name="pjLayoutViewModelList"></param>
        private void SetViewContentsDataToUndo(List<PjLayoutViewModel> pjLayoutViewModelList)
        {
            // Nothing is recorded without a previous state. The second element may be null, in
            // which case CreateUndoPropertyHistory returns null and nothing is added.
            if (pjLayoutViewModelList[0] == null)
            {
                return;
            }

            UndoPropertyValue undoHistory = new UndoPropertyValue();
            // Target snapshots carry the layout's ObjName from GetTargetOldData and are filed as
            // ContentTarget. Base snapshots from GetBaseContentsOldData have no name and are filed
            // as ContentBase.
            if (!string.IsNullOrEmpty(pjLayoutViewModelList[0].PjLayoutName))
            {
                undoHistory = CreateUndoPropertyHistory("ContentTarget", pjLayoutViewModelList[0], pjLayoutViewModelList[1]);
            }
            else
            {
                undoHistory = CreateUndoPropertyHistory("ContentBase", pjLayoutViewModelList[0], pjLayoutViewModelList[1]);
            }
            if (undoHistory != null)
            {
                UndoUtils.Add(new UndoPropertyValueList() { OwnerUIParts = this, PropertyValues = { undoHistory } });
            }
        }

        /// <summary>
        /// ベース
        /// 操作とキャンパスの表示を同期化させる
        /// </summary>
        public void SetGridBaseContentsToTopVisualShape()
        {
            // WeakReferenceMessenger delivers Send synchronously, so property changes made by
            // handlers during this call happen while isSend is off and are neither echoed back nor
            // recorded.
            isSend = false;
            WeakReferenceMessenger.Default.Send<string, string>(this.ObjectId, MessageToken.TopVisualShapeBaseContents);
            isSend = true;
        }

        /// <summary>
        /// 人工調整
        /// 操作とキャンパスの表示を同期化させる
        /// </summary>
        /// <param name="PjLayoutId"></param>
        public void SetGridPjLayoutToTopVisualShape(string PjLayoutId)
        {
            // Same pattern as SetGridBaseContentsToTopVisualShape, with the shape addressed by
            // PjLayout id.
            isSend = false;
            WeakReferenceMessenger.Default.Send<string, string>(PjLayoutId, MessageToken.TopVisualShapePjLayout);
            isSend = true;
        }

        /// <summary>
        /// 部分引擎對象列表      
        /// </summary>
        public void InitTargetList()
        {
            // A new dictionary is assigned instead of changing the current one, so the generated
            // TargetList setter sees a different instance, raises a change, and bound lists
            // refresh.
            Dictionary<string, string> InitTargetList = new Dictionary<string, string>();
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                // Duplicate layout IDs are skipped, keeping the first name, so assigning the
                // dictionary cannot throw.
                if (!InitTargetList.ContainsKey(contents.PjLayoutInfo.PjLayoutList[i].ObjId))
                {
                    InitTargetList.Add(contents.PjLayoutInfo.PjLayoutList[i].ObjId, contents.PjLayoutInfo.PjLayoutList[i].ObjName);
                }
            }
            TargetList = InitTargetList;
        }

        /// <summary>
        /// 空間内すべてのobjファイルをダウンロード
        /// </summary>
        public void DownloadAllContentsObjFile()
        {
            // Passes the shared contents object to the overload that takes a
            // ContentsOutlineObject; Loaded calls this before CheckAllContentsObjFile.
            DownloadAllContentsObjFile(contents);
        }

        /// <summary>
        /// 空間内すべてのobjファイルをチェック
        /// </summary>
        public int CheckAllContentsObjFile()
        {
            // Returns 0 when areas may be applied, 1 when the user declined a reset, and -1 on any
            // failure. It also fills dicDecContents.
            return CheckAllContentsObjFile(contents);
        }

        /// <summary>
        /// Groups the content areas read from each device's obj file into distinct base-content
        /// candidates, then applies one of them. It returns 0 if there was nothing to do, 1 if the
        /// defaults or the single candidate were applied, and 2 if the user picked one of several.
        /// </summary>
        public int DealContentsAreas()
        {
            int result = 0;
            // Candidates are rebuilt on every call. The dictionary is public and keyed by the
            // device id that first produced each candidate.
            dicDecBaseContentsBackup.Clear();
            bool flag = true;
            // With no entries from the scan, nothing is changed and 0 is returned.
            if (dicDecContents != null && dicDecContents.Count > 0)
            {
                for (int i = 0; i < dicDecContents.Count; i++)
                {
                    // Entries are visited in the dictionary's enumeration order. That order
                    // decides which device id keys each candidate and the order in which the
                    // dialogs appear.
                    var (key, value) = dicDecContents.ElementAt(i);
                    string deviceId = key;
                    DecContent decContent = value;
                    if (dicDecBaseContentsBackup.Count > 0)
                    {
                        for (int j = 0; j < dicDecBaseContentsBackup.Count; j++)
                        {
                            var (keyy, valuee) = dicDecBaseContentsBackup.ElementAt(j);
                            DecBaseContent decBaseContent = valuee;
                            // Two areas count as the same candidate when size and position match
                            // after rounding to whole units, and rotation and both flips match
                            // exactly. For example, 1919.6 and 1920.4 both round to 1920 and
                            // match.
                            if (Math.Round(decContent.contentSize[0], 0).Equals(Math.Round(decBaseContent.contentSize[0], 0)))
                            {
                                if (Math.Round(decContent.contentSize[1], 0).Equals(Math.Round(decBaseContent.contentSize[1], 0)))
                                {
                                    if (Math.Round(decContent.contentPosition[0], 0).Equals(Math.Round(decBaseContent.contentPosition[0], 0)))
                                    {
                                        if (Math.Round(decContent.contentPosition[1], 0).Equals(Math.Round(decBaseContent.contentPosition[1], 0)) && decContent.contentRotation == decBaseContent.contentRotation
                                            && decContent.horizontalFlip == decBaseContent.horizontalFlip && decContent.verticalFlip == decBaseContent.verticalFlip)
                                        {
                                            flag = false;
                                            // Example: devices A, B and C where A and C share an
                                            // area give two candidates, keyed A with repeatCount 2
                                            // and B with repeatCount 1.
                                            decBaseContent.repeatCount += 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Flag is reset after every candidate that does not match, so only a
                            // break on a match leaves it false. A device whose area matches no
                            // existing candidate starts a new one with repeatCount 1.
                            flag = true;
                        }
                        if (flag)
                        {
                            DecBaseContent contentsAreas = new DecBaseContent();
                            contentsAreas.contentId = decContent.contentId;
                            contentsAreas.contentSize[0] = decContent.contentSize[0];
                            contentsAreas.contentSize[1] = decContent.contentSize[1];
                            contentsAreas.contentPosition[0] = decContent.contentPosition[0];
                            contentsAreas.contentPosition[1] = decContent.contentPosition[1];
                            contentsAreas.contentRotation = decContent.contentRotation;
                            contentsAreas.horizontalFlip = decContent.horizontalFlip;
                            contentsAreas.verticalFlip = decContent.verticalFlip;
                            contentsAreas.repeatCount = 1;
                            dicDecBaseContentsBackup.Add(deviceId, contentsAreas);
                        }
                    }
                    else if (dicDecBaseContentsBackup.Count == 0)
                    {
                        DecBaseContent contentsAreas = new DecBaseContent();
                        contentsAreas.contentId = decContent.contentId;
                        contentsAreas.contentSize[0] = decContent.contentSize[0];
                        contentsAreas.contentSize[1] = decContent.contentSize[1];
                        contentsAreas.contentPosition[0] = decContent.contentPosition[0];
                        contentsAreas.contentPosition[1] = decContent.contentPosition[1];
                        contentsAreas.contentRotation = decContent.contentRotation;
                        contentsAreas.horizontalFlip = decContent.horizontalFlip;
                        contentsAreas.verticalFlip = decContent.verticalFlip;
                        contentsAreas.repeatCount = 1;
                        dicDecBaseContentsBackup.Add(deviceId, contentsAreas);
                    }
                }
                // With several distinct candidates, each one is shown with the number of devices
                // that share it, until the user applies one. Cancelling the last one falls back to
                // a 1920x1080 base at the origin with no rotation or flip.
                if (dicDecBaseContentsBackup.Count > 1)
                {
                    // Each Cancel moves on to the next candidate. Apply on any candidate writes it
                    // and ends the loop.
                    for (int k = 0; k < dicDecBaseContentsBackup.Count; k++)
                    {
                        var (keyyy, valueee) = dicDecBaseContentsBackup.ElementAt(k);
                        // The dialog shows the candidate's index out of the total, how many
                        // devices share it, its rounded position and size, its rotation and both
                        // flips, with Apply and Cancel buttons.
                        DecBaseContent dc = valueee;
                        //dialog show 継続ですかね　継続の場合最初に戻る
                        bool? dialogResul = MessageBoxWindow.ShowDialog(null,
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Title") + " [" + (k + 1).ToString() + "/" + dicDecBaseContentsBackup.Count.ToString() + "]",
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content1") + "\r\n\n" +
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content2") + " " + dc.repeatCount.ToString() + "\r\n" +
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content3") + " (" + Math.Round(dc.contentPosition[0], 0).ToString() + "," + Math.Round(dc.contentPosition[1], 0).ToString() + ")\r\n" +
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content4") + " " + Math.Round(dc.contentSize[0], 0).ToString() + "x" + Math.Round(dc.contentSize[1], 0).ToString() + "\r\n" +
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content5") + " " + dc.contentRotation.ToString() + "\r\n" +
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content6") + " " + (dc.verticalFlip == 0 ? "False" : "True") + "\r\n" +
                            LanguageUtils.GetLanguageText("WM_OnSite_OCI_Content7") + " " + (dc.horizontalFlip == 0 ? "False" : "True") + "\r\n",
                            LanguageUtils.GetLanguageText("O_CA_Apply"),
                            LanguageUtils.GetLanguageText("GL_Cancel"));
                        // A dialog closed without a choice (null) counts as Cancel.
                        if ((dialogResul == null) || (!(bool)dialogResul))
                        {
                            if (k == dicDecBaseContentsBackup.Count - 1)
                            {
                                contents.PjLayoutInfo.ContentsLayoutWidth = 1920;
                                contents.PjLayoutInfo.ContentsLayoutHeight = 1080;
                                contents.PjLayoutInfo.ContentsStartX = 0;
                                contents.PjLayoutInfo.ContentsStartY = 0;
                                contents.PjLayoutInfo.ContentsRotation =0;

                                //四角頂点座標を算出する(全て指定角度の回転後の角度で算出する)
                                Point[]? point2 = ContourUtil.CalculatePoints(contents.PjLayoutInfo.ContentsStartX, contents.PjLayoutInfo.ContentsStartY, contents.PjLayoutInfo.ContentsLayoutWidth, contents.PjLayoutInfo.ContentsLayoutHeight, contents.PjLayoutInfo.ContentsRotation);
                                // CalculatePoints runs even for zero rotation, so center, start
                                // and end are written the same way as for a rotated candidate.
                                contents.PjLayoutInfo.ContentsCenter = point2[0];
                                contents.PjLayoutInfo.ContentsStartX = point2[1].X;
                                contents.PjLayoutInfo.ContentsStartY = point2[1].Y;
                                contents.PjLayoutInfo.ContentsEndX = point2[3].X;
                                contents.PjLayoutInfo.ContentsEndY = point2[3].Y;

                                //horiz垂直设定
                                int contentType = 0;
                                contents.PjLayoutInfo.ContentsType = contentType;
                                List<Model.PjLayout> list = contents.PjLayoutInfo.PjLayoutList;
                                // For each scanned device, the first PjLayout whose ObjId matches
                                // its projectorId takes that device's projector size, position and
                                // rotation. When two devices belong to one layout, the later
                                // device's values win.
                                for (int j = 0; j < dicDecContents.Count; j++)
                                {
                                    for (int layoutIndex = 0; layoutIndex < list.Count; layoutIndex++)
                                    {
                                        var (contentKey, contentValue) = dicDecContents.ElementAt(j);
                                        DecContent decContent = contentValue;
                                        if (decContent.projectorId.Equals(list[layoutIndex].ObjId))
                                        {
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutWidth = decContent.projectorSize[0];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutHeight = decContent.projectorSize[1];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX = decContent.projectorPosition[0];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY = decContent.projectorPosition[1];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].Rotation = decContent.projectorRotation;

                                            Point[]? point = ContourUtil.CalculatePoints(contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX, contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY, contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutWidth, contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutHeight, contents.PjLayoutInfo.PjLayoutList[layoutIndex].Rotation);
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].Center = point[0];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX = point[1].X;
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY = point[1].Y;
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].EndX = point[3].X;
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].EndY = point[3].Y;
                                            break;
                                        }
                                    }
                                }
                                // Cancelling every candidate returns 1, so Loaded uploads only if
                                // files were also reset in this scan.
                                result = 1;
                            }
                        }
                        else
                        {
                            // The candidate's raw values are stored. Rounding was only used for
                            // matching and for the dialog text.
                            contents.PjLayoutInfo.ContentsLayoutWidth = dc.contentSize[0];
                            contents.PjLayoutInfo.ContentsLayoutHeight = dc.contentSize[1];
                            contents.PjLayoutInfo.ContentsStartX = dc.contentPosition[0];
                            contents.PjLayoutInfo.ContentsStartY = dc.contentPosition[1];
                            contents.PjLayoutInfo.ContentsRotation = dc.contentRotation;

                            //四角頂点座標を算出する(全て指定角度の回転後の角度で算出する)
                            Point[]? point2 = ContourUtil.CalculatePoints(contents.PjLayoutInfo.ContentsStartX, contents.PjLayoutInfo.ContentsStartY, contents.PjLayoutInfo.ContentsLayoutWidth, contents.PjLayoutInfo.ContentsLayoutHeight, contents.PjLayoutInfo.ContentsRotation);
                            contents.PjLayoutInfo.ContentsCenter = point2[0];
                            contents.PjLayoutInfo.ContentsStartX = point2[1].X;
                            contents.PjLayoutInfo.ContentsStartY = point2[1].Y;
                            contents.PjLayoutInfo.ContentsEndX = point2[3].X;
                            contents.PjLayoutInfo.ContentsEndY = point2[3].Y;

                            //horiz垂直设定
                            int contentType = dc.horizontalFlip == 0 ? (dc.verticalFlip == 0 ? 0 : 2) : (dc.verticalFlip == 0 ? 1 : 3);
                            contents.PjLayoutInfo.ContentsType = contentType;
                            List<Model.PjLayout> list = contents.PjLayoutInfo.PjLayoutList;
                            // Projector areas are only reapplied when the chosen candidate is not
                            // the first one; choosing the first one leaves the projector layouts
                            // as they were.
                            if (k > 0)
                            {
                                for (int j = 0; j < dicDecContents.Count; j++)
                                {
                                    for (int layoutIndex = 0; layoutIndex < list.Count; layoutIndex++)
                                    {
                                        var (contentKey, contentValue) = dicDecContents.ElementAt(j);
                                        DecContent decContent = contentValue;
                                        if (decContent.projectorId.Equals(list[layoutIndex].ObjId))
                                        {
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutWidth = decContent.projectorSize[0];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutHeight = decContent.projectorSize[1];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX = decContent.projectorPosition[0];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY = decContent.projectorPosition[1];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].Rotation = decContent.projectorRotation;

                                            Point[]? point = ContourUtil.CalculatePoints(contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX, contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY, contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutWidth, contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutHeight, contents.PjLayoutInfo.PjLayoutList[layoutIndex].Rotation);
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].Center = point[0];
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX = point[1].X;
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY = point[1].Y;
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].EndX = point[3].X;
                                            contents.PjLayoutInfo.PjLayoutList[layoutIndex].EndY = point[3].Y;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Applying returns 2 and stops at once, so later candidates are never
                            // shown.
                            result = 2;

                            break;
                        }
                    }
                }
                else
                {
                    // A single candidate is applied without asking, together with every device's
                    // projector area.
                    var (baseContentKey, baseContentValue) = dicDecBaseContentsBackup.ElementAt(0);
                    DecBaseContent dc = baseContentValue;
                    contents.PjLayoutInfo.ContentsLayoutWidth = dc.contentSize[0];
                    contents.PjLayoutInfo.ContentsLayoutHeight = dc.contentSize[1];
                    contents.PjLayoutInfo.ContentsStartX = dc.contentPosition[0];
                    contents.PjLayoutInfo.ContentsStartY = dc.contentPosition[1];
                    contents.PjLayoutInfo.ContentsRotation = dc.contentRotation;

                    //四角頂点座標を算出する(全て指定角度の回転後の角度で算出する)
                    Point[]? point2 = ContourUtil.CalculatePoints(contents.PjLayoutInfo.ContentsStartX, contents.PjLayoutInfo.ContentsStartY, contents.PjLayoutInfo.ContentsLayoutWidth, contents.PjLayoutInfo.ContentsLayoutHeight, contents.PjLayoutInfo.ContentsRotation);
                    contents.PjLayoutInfo.ContentsCenter = point2[0];
                    contents.PjLayoutInfo.ContentsStartX = point2[1].X;
                    contents.PjLayoutInfo.ContentsStartY = point2[1].Y;
                    contents.PjLayoutInfo.ContentsEndX = point2[3].X;
                    contents.PjLayoutInfo.ContentsEndY = point2[3].Y;

                    //horiz垂直设定
                    int contentType = dc.horizontalFlip == 0 ? (dc.verticalFlip == 0 ? 0 : 2) : (dc.verticalFlip == 0 ? 1 : 3);
                    contents.PjLayoutInfo.ContentsType = contentType;
                    List<Model.PjLayout> list = contents.PjLayoutInfo.PjLayoutList;

                    for (int j = 0; j < dicDecContents.Count; j++)
                    {
                        for (int layoutIndex = 0; layoutIndex < list.Count; layoutIndex++)
                        {
                            var (keyyy, valueee) = dicDecContents.ElementAt(j);
                            DecContent decContent = valueee;
                            if (decContent.projectorId.Equals(list[layoutIndex].ObjId))
                            {
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutWidth = decContent.projectorSize[0];
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutHeight = decContent.projectorSize[1];
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX = decContent.projectorPosition[0];
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY = decContent.projectorPosition[1];
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].Rotation = decContent.projectorRotation;

                                Point[]? point = ContourUtil.CalculatePoints(contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX, contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY, contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutWidth, contents.PjLayoutInfo.PjLayoutList[layoutIndex].LayoutHeight, contents.PjLayoutInfo.PjLayoutList[layoutIndex].Rotation);
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].Center = point[0];
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartX = point[1].X;
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].StartY = point[1].Y;
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].EndX = point[3].X;
                                contents.PjLayoutInfo.PjLayoutList[layoutIndex].EndY = point[3].Y;
                                break;
                            }
                        }
                    }
                    result = 1;
                }
            }


            return result;
        }

        /// <summary>
        /// Public snapshot hooks: each one captures the current stored geometry before an angle
        /// change, so OnPropertyChanged can build a single undo pair for the whole rotation.
        /// </summary>
        public void GetBaseContentsRotationOldData()
        {
            baseContentsRotationOldData = GetBaseContentsOldData();
        }

        public void GetTargetRotationOldData()
        {
            targetRotationOldData = GetTargetOldData();
        }

        /// <summary>
        /// 全空間のobjファイルをチェック
        /// </summary>
        /// <param name="contentsOutlineObject">区域情報</param>
        private int CheckAllContentsObjFile(ContentsOutlineObject contentsOutlineObject)
        {
            // The dictionary is rebuilt on every scan and keyed by device id, so DealContentsAreas
            // sees only devices read in this call.
            dicDecContents.Clear();
            (double, double, double)[] vs = new (double, double, double)[1];
            (double, double)[] vts = new (double, double)[1];
            (string, string, string, string)[] fs = new (string, string, string, string)[1];
            int result = 0;
            bool flag = true;
            bool? resetConfirmed = false;
            // choose is never cleared inside the loops, so after one "#auto 2" file every later
            // file in the same call is written back too.
            bool choose = false;
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count() > 0)
            {

                for (int i = 0; (i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count()) && flag; i++)//按照PJ设备点登录
                {
                    PjLayout pj = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i];
                    // Every device id of each PjLayout is scanned here, while the edge-blend and
                    // image methods use only the first one.
                    for (int j = 0; j < pj.DevicseID.Count && flag; j++)//按照PJ下绑定的输出域登录
                    {
                        string deviceId = pj.DevicseID[j];
                        if (!string.IsNullOrEmpty(deviceId))
                        {
                            DecContent decContent = new DecContent();//缓存数据区
                            string geoFileName = "manual_Geo.obj";
                            string geoFilePath = ProjectManager.GetInstance().GetFmpspaceById(deviceId) + geoFileName;
                            // A device without a manual_Geo.obj is skipped silently and adds no
                            // entry.
                            if (File.Exists(geoFilePath))
                            {
                                try
                                {
                                    // The temp path sits next to the original, and any leftover
                                    // from an earlier run is removed before the rewrite.
                                    string newGeoFilePath = geoFilePath + ".Temp";
                                    if (File.Exists(newGeoFilePath))
                                    {
                                        File.Delete(newGeoFilePath);
                                    }

                                    // Rewrites the file line by line into newLines, which starts
                                    // at the original line count. The "#auto 1" reset branch
                                    // writes nine lines where one stood, and the buffer only grows
                                    // by 8 after that, so the growth has to keep pace with every
                                    // extra line written.
                                    string[] lines = File.ReadAllLines(geoFilePath);
                                    string[] newLines = new string[lines.Length];
                                    int vIndex = 0;
                                    int vtIndex = 0;
                                    int fIndex = 0;
                                    int newLineIndex = 0;

                                    for (int k = 0; k < lines.Count(); k++)
                                    {
                                        string temp = lines[k];
                                        // The line is split on single spaces, so each "#key value"
                                        // header must use exactly one space between fields. The
                                        // numeric fields are parsed with the current culture, and
                                        // a parse failure aborts the whole check through the
                                        // catch, which returns -1.
                                        string[] array = temp.Split(' ');
                                        // The key is lower-cased, so "#AUTO" and "#auto" both
                                        // match. A header with nothing after the key has no
                                        // array[1] and ends in the catch.
                                        string attribute = array[0].ToLower();
                                        // The "#auto" line decides the mode for every later line
                                        // of this file. It has to come before the "#projector*"
                                        // and "#content*" lines, because isInitDestroy, set here,
                                        // makes those lines get overwritten with defaults instead
                                        // of being read.
                                        if (attribute.Equals("#auto"))
                                        {
                                            string autoValue = array[1];
                                            if (autoValue.Equals("1"))
                                            {
                                                // resetConfirmed starts false and becomes true only after the
                                                // user confirms once. After that, later files with
                                                // "#auto 1" are reset without asking again.
                                                if (resetConfirmed == null || false == resetConfirmed)
                                                {
                                                    resetConfirmed = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("WM_OnSite_DARM_Title"), LanguageUtils.GetLanguageText("WM_OnSite_DARM_Content"), LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_Cancel"));
                                                    // If the user declines, the scan stops for all
                                                    // remaining projectors (flag = false), the result
                                                    // becomes 1, and navigation is asked to change page.
                                                    // Because the loop breaks, newLines is incomplete,
                                                    // but it is not written, since neither isInitDestroy
                                                    // nor choose is set on this path.
                                                    if (resetConfirmed == null || !((bool)resetConfirmed))
                                                    {
                                                        // 注意用一句話が流れるのを防ぐ
                                                        newLines[newLineIndex] = "#auto 1";
                                                        isInitDestroy = false;
                                                        flag = false;
                                                        result = 1;

                                                        // The navigation change is requested with an empty
                                                        // string as the message value.
                                                        WeakReferenceMessenger.Default.Send(String.Empty, MessageToken.SetNavigationPageIndex);

                                                        break;
                                                    }
                                                    else
                                                    {
                                                        newLines[newLineIndex] = "#auto 0";
                                                        newLineIndex++;

                                                        //投影機サイズ
                                                        newLines[newLineIndex] = "#projectorsize " + 1920 + " " + 1080;
                                                        newLineIndex++;
                                                        //投影機位置
                                                        newLines[newLineIndex] = "#projectorposition " + 0 + " " + 0;
                                                        newLineIndex++;
                                                        //投影機回転
                                                        newLines[newLineIndex] = "#projectorrotation " + 0;
                                                        newLineIndex++;
                                                        //内容サイズ
                                                        newLines[newLineIndex] = "#contentsize " + 1920 + " " + 1080;
                                                        newLineIndex++;
                                                        //内容位置
                                                        newLines[newLineIndex] = "#contentposition " + 0 + " " + 0;
                                                        newLineIndex++;
                                                        //内容回転
                                                        newLines[newLineIndex] = "#contentrotation " + 0;
                                                        newLineIndex++;
                                                        //水平反転
                                                        newLines[newLineIndex] = "#horizontalflip " + 0;
                                                        newLineIndex++;
                                                        //垂直反転
                                                        newLines[newLineIndex] = "#verticalflip " + 0;
                                                        // Eight header lines were added on top of the one
                                                        // "#auto" line, so the output array grows by 8 to
                                                        // keep room for the rest of the original lines.
                                                        newLines = Utilities.Utilities.ReSetArray(newLines, newLines.Length + 8);
                                                        // Fills vs, vts and fs with the default mesh. The
                                                        // "v", "vt" and "f" lines that follow are replaced
                                                        // in order from these arrays, indexed by vIndex,
                                                        // vtIndex and fIndex.
                                                        Utilities.Utilities.initVVT(out vs, out vts);
                                                        Utilities.Utilities.initF(out fs);
                                                        // From here on, this file and every later file in
                                                        // the same call are rewritten to the defaults. The
                                                        // flag is also read in Loaded to decide whether to
                                                        // upload, and Loaded resets it at the end.
                                                        isInitDestroy = true;
                                                        decContent.auto = 0;
                                                        decContent.contentId = contentsOutlineObject.PjLayoutInfo.ContentsId;
                                                        decContent.contentSize[0] = 1920;
                                                        decContent.contentSize[1] = 1080;
                                                        decContent.contentPosition[0] = 0;
                                                        decContent.contentPosition[1] = 0;
                                                        decContent.contentRotation = 0;
                                                        decContent.horizontalFlip = 0;
                                                        decContent.verticalFlip = 0;
                                                        decContent.projectorId = pj.ObjId;
                                                        decContent.projectorSize[0] = 1920;
                                                        decContent.projectorSize[1] = 1080;
                                                        decContent.projectorPosition[0] = 0;
                                                        decContent.projectorPosition[1] = 0;
                                                        decContent.projectorRotation = 0;
                                                        // The values are registered here because the later
                                                        // block that adds dicDecContents runs only when
                                                        // isInitDestroy is false. Dictionary.Add throws on a
                                                        // duplicate deviceId; that lands in the catch and
                                                        // the method returns -1.
                                                        dicDecContents.Add(deviceId, decContent);
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch is reached only when the user already
                                                    // confirmed for an earlier file. It writes the same
                                                    // defaults without asking and does not touch
                                                    // isInitDestroy, which is already true.
                                                    newLines[newLineIndex] = "#auto 0";
                                                    newLineIndex++;

                                                    //投影機サイズ
                                                    newLines[newLineIndex] = "#projectorsize " + 1920 + " " + 1080;
                                                    newLineIndex++;
                                                    //投影機位置
                                                    newLines[newLineIndex] = "#projectorposition " + 0 + " " + 0;
                                                    newLineIndex++;
                                                    //投影機回転
                                                    newLines[newLineIndex] = "#projectorrotation " + 0;
                                                    newLineIndex++;
                                                    //内容サイズ
                                                    newLines[newLineIndex] = "#contentsize " + 1920 + " " + 1080;
                                                    newLineIndex++;
                                                    //内容位置
                                                    newLines[newLineIndex] = "#contentposition " + 0 + " " + 0;
                                                    newLineIndex++;
                                                    //内容回転
                                                    newLines[newLineIndex] = "#contentrotation " + 0;
                                                    newLineIndex++;
                                                    //水平反転
                                                    newLines[newLineIndex] = "#horizontalflip " + 0;
                                                    newLineIndex++;
                                                    //垂直反転
                                                    newLines[newLineIndex] = "#verticalflip " + 0;
                                                    newLines = Utilities.Utilities.ReSetArray(newLines, newLines.Length + 8);
                                                    decContent.auto = 0;
                                                    decContent.contentId = contentsOutlineObject.PjLayoutInfo.ContentsId;
                                                    decContent.contentSize[0] = 1920;
                                                    decContent.contentSize[1] = 1080;
                                                    decContent.contentPosition[0] = 0;
                                                    decContent.contentPosition[1] = 0;
                                                    decContent.contentRotation = 0;
                                                    decContent.horizontalFlip = 0;
                                                    decContent.verticalFlip = 0;
                                                    decContent.projectorId = pj.ObjId;
                                                    decContent.projectorSize[0] = 1920;
                                                    decContent.projectorSize[1] = 1080;
                                                    decContent.projectorPosition[0] = 0;
                                                    decContent.projectorPosition[1] = 0;
                                                    decContent.projectorRotation = 0;
                                                    dicDecContents.Add(deviceId, decContent);
                                                }
                                            }
                                            else if (autoValue.Equals("2"))
                                            {
                                                // Mode "2" is turned into "0". Choose makes the file
                                                // be written back once the loop ends, but the header
                                                // values are still read and kept as they were.
                                                newLines[newLineIndex] = "#auto 0";
                                                decContent.auto = 0;
                                                choose = true;
                                            }
                                            else
                                            {
                                                // Any other value, including "0", is written back as
                                                // "#auto 0". The file is saved only when choose or
                                                // isInitDestroy is set.
                                                newLines[newLineIndex] = "#auto 0";
                                                decContent.auto = 0;
                                            }
                                        }
                                        else if (attribute.Equals("#projectorsize"))
                                        {
                                            // In reset mode the existing header values are
                                            // discarded and written as defaults, so any
                                            // "#projectorsize" line that follows the replaced
                                            // "#auto" line keeps its position but not its value.
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#projectorsize " + 1920 + " " + 1080;
                                            }
                                            else
                                            {
                                                decContent.projectorSize[0] = double.Parse(array[1]);
                                                decContent.projectorSize[1] = double.Parse(array[2]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#projectorposition"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#projectorposition " + 0 + " " + 0;
                                            }
                                            else
                                            {
                                                decContent.projectorPosition[0] = double.Parse(array[1]);
                                                decContent.projectorPosition[1] = double.Parse(array[2]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#projectorrotation"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#projectorrotation " + 0;
                                            }
                                            else
                                            {
                                                decContent.projectorRotation = double.Parse(array[1]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#contentsize"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#contentsize " + 1920 + " " + 1080;
                                            }
                                            else
                                            {
                                                // Sizes are read as width then height and positions
                                                // as x then y, matching the two-element arrays in
                                                // DecContent.
                                                decContent.contentSize[0] = double.Parse(array[1]);
                                                decContent.contentSize[1] = double.Parse(array[2]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#contentposition"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#contentposition " + 0 + " " + 0;
                                            }
                                            else
                                            {
                                                decContent.contentPosition[0] = double.Parse(array[1]);
                                                decContent.contentPosition[1] = double.Parse(array[2]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#contentrotation"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#contentrotation " + 0;
                                            }
                                            else
                                            {
                                                decContent.contentRotation = double.Parse(array[1]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#horizontalflip"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#horizontalflip " + 0;
                                            }
                                            else
                                            {
                                                decContent.horizontalFlip = int.Parse(array[1]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("#verticalflip"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = "#verticalflip " + 0;
                                            }
                                            else
                                            {
                                                decContent.verticalFlip = int.Parse(array[1]);
                                                newLines[newLineIndex] = temp;
                                            }
                                        }
                                        else if (attribute.Equals("v"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                // Vertex lines are fixed to six decimals with
                                                // "0.000000". In reset mode their count has to match
                                                // what initVVT produced, or the indexing runs past
                                                // the end of the array.
                                                newLines[newLineIndex] = $"v {vs[vIndex].Item1.ToString("0.000000")} {vs[vIndex].Item2.ToString("0.000000")} {vs[vIndex].Item3.ToString("0.000000")}";
                                            }
                                            else
                                            {
                                                newLines[newLineIndex] = temp;
                                            }
                                            // The counters advance in both modes, so in reset mode
                                            // the n-th "v", "vt" or "f" line takes the n-th
                                            // default entry.
                                            vIndex++;
                                        }
                                        else if (attribute.Equals("vt"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = $"vt {vts[vtIndex].Item1.ToString("0.000000")} {vts[vtIndex].Item2.ToString("0.000000")}";
                                            }
                                            else
                                            {
                                                newLines[newLineIndex] = temp;
                                            }
                                            vtIndex++;
                                        }
                                        else if (attribute.Equals("f"))
                                        {
                                            if (isInitDestroy)
                                            {
                                                newLines[newLineIndex] = $"f {fs[fIndex].Item1} {fs[fIndex].Item2} {fs[fIndex].Item3} {fs[fIndex].Item4}";
                                            }
                                            else
                                            {
                                                newLines[newLineIndex] = temp;
                                            }
                                            fIndex++;
                                        }
                                        else
                                        {
                                            // Any other line, including "#" comments and other obj
                                            // records, is copied unchanged. A blank line splits
                                            // into one empty field and lands here too.
                                            newLines[newLineIndex] = temp;
                                        }
                                        // One output slot per input line; the reset branch has
                                        // already moved eight slots further.
                                        newLineIndex++;
                                    }
                                    // In reset mode the entry was already added when the user
                                    // confirmed, so it is added here only in read mode, and only
                                    // if the scan was not cancelled.
                                    if (!isInitDestroy)
                                    {
                                        if (flag)
                                        {
                                            // The base id and the owning layout id are attached
                                            // only now, after every header line has been read.
                                            // Dictionary.Add throws for a device id already read
                                            // in this scan, which ends the check in the catch.
                                            decContent.contentId = contentsOutlineObject.PjLayoutInfo.ContentsId;
                                            decContent.projectorId = pj.ObjId;
                                            dicDecContents.Add(deviceId, decContent);
                                        }

                                    }

                                    // The file is replaced by writing a temp file, deleting the
                                    // original, then moving the temp into place. The rewritten
                                    // grid is then uploaded as Grid3D data and the canvas is reset
                                    // to the 1920x1080 defaults for this projector.
                                    if (isInitDestroy)
                                    {
                                        File.WriteAllLines(newGeoFilePath, newLines);
                                        File.Delete(geoFilePath);
                                        File.Move(newGeoFilePath, geoFilePath);
                                        //新にする処理＋画面も更新する
                                        FmpController fmpController = BaseController.GetFmpControllerByOutput(deviceId);
                                        int fmpIndex = BaseController.GetFmpOutputIndex(deviceId);

                                        var fmpCgiContent = new IIAFmpCgiContent();
                                        var fmpCgiData = new IIAFmpCgiData();
                                        fmpCgiData.DataType = FmpCgiDataTypes.FmpFileType_Geo;

                                        fmpCgiData.Data = File.ReadAllBytes(geoFilePath);// ファイル名

                                        fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
                                        fmpController.UploadData(fmpIndex, fmpCgiContent);

                                        //画面更新用
                                        InitBaseContentsSettingsData(contentsOutlineObject.PjLayoutInfo.ContentsId);
                                        InitPjLayoutAllSettingsData(pj.ObjId);
                                    }

                                    if (choose)
                                    {
                                        // "#auto 2" files are only saved; nothing is uploaded or
                                        // redrawn for them.
                                        File.WriteAllLines(newGeoFilePath, newLines);
                                        File.Delete(geoFilePath);
                                        File.Move(newGeoFilePath, geoFilePath);
                                    }
                                }
                                catch (Exception er)
                                {
                                    // Any I/O, parse or duplicate-key failure ends the whole check
                                    // with -1. Loaded treats only 0 as the value that allows
                                    // applying areas.
                                    return -1;
                                }
                            }
                        }
                    }
                }
            }


            // 0 unless the user declined a reset, which returns 1.
            return result;
        }

        /// <summary>
        /// 部分引擎対象のデータ  
        /// </summary>
        private PjLayoutViewModel GetTargetOldData()
        {
            // Returns a blank, non-null view model when no layout matches TargetSelectValue, so
            // callers always get an object. Like sendDrawPjLayoutsCommand, it reads DevicseID[0]
            // and maps StartY to Top and StartX to Left.
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            foreach (PjLayout info in contents.PjLayoutInfo.PjLayoutList)
            {
                if (info.ObjId.Equals(TargetSelectValue))
                {
                    pjLayoutViewModel.PjLayoutID = info.ObjId;
                    pjLayoutViewModel.PjLayoutName = info.ObjName;
                    if (!string.IsNullOrEmpty(info.DevicseID[0]))
                    {
                        pjLayoutViewModel.PjlayoutDescription = getLinkedDeviceShowName(info.DevicseID[0]);
                    }
                    pjLayoutViewModel.IsAlignLayoutType = CommonGlobal.IsAlignLayoutType;

                    pjLayoutViewModel.Width = info.LayoutWidth;
                    pjLayoutViewModel.Height = info.LayoutHeight;
                    pjLayoutViewModel.Top = info.StartY;
                    pjLayoutViewModel.Left = info.StartX;
                    pjLayoutViewModel.RotateAngle = info.Rotation;
                    pjLayoutViewModel.Right = info.EndX;
                    pjLayoutViewModel.Bottom = info.EndY;

                    pjLayoutViewModel.CenterPoint = info.Center;
                    break;
                }
            }
            return pjLayoutViewModel;
        }

        /// <summary>
        /// ベースコンテンツのデータ  
        /// </summary>
        private PjLayoutViewModel GetBaseContentsOldData()
        {
            // The base snapshot used for undo. Unlike getBaseContentsDrawInfo, it sets
            // IsBaseContents, IsUpload and the stored ImagePath, and its empty PjLayoutName marks
            // it as base content.
            return new PjLayoutViewModel()
            {
                PjLayoutID = contents.PjLayoutInfo.ContentsId,
                ContentsType = contents.PjLayoutInfo.ContentsType,
                Left = contents.PjLayoutInfo.ContentsStartX,
                Top = contents.PjLayoutInfo.ContentsStartY,
                Width = contents.PjLayoutInfo.ContentsLayoutWidth,
                Height = contents.PjLayoutInfo.ContentsLayoutHeight,
                RotateAngle = contents.PjLayoutInfo.ContentsRotation,
                Right = contents.PjLayoutInfo.ContentsEndX,
                Bottom = contents.PjLayoutInfo.ContentsEndY,
                CenterPoint = contents.PjLayoutInfo.ContentsCenter,
                IsBaseContents = true,
                ImagePath = contents.PjLayoutInfo.ImagePath,
                IsUpload = true
            };
        }

        /// <summary>
        /// PC側の内容Viewデータを更新する
        /// </summary>
        /// <param name="propertyName"></param>
        public new void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Raises the normal PropertyChanged first. The hand-written geometry properties call
            // this string overload, while [ObservableProperty] fields raise through the toolkit's
            // event-args overload and never reach the code below.
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

            // ViewModelの位置情報を更新する
            UndoPropertyValue undoPropertyValue = new UndoPropertyValue();
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            PjLayoutViewModel? oldPjLayoutViewModel = null;

            // Any property whose name contains "Target" goes to the projector-area branch; every
            // other name goes to the base-content branch. The Target properties therefore have to
            // keep that substring in their names.
            if (propertyName.Contains("Target"))
            {
                // isSend also guards against re-entry, because sending to the view can set
                // properties here again. Zero or negative sizes are never sent.
                if (isSend && _targetSizeWidth > 0 && _targetSizeHeight > 0 && isPanel)
                {
                    isSend = false;
                    pjLayoutViewModel.Width = _targetSizeWidth;
                    pjLayoutViewModel.Height = _targetSizeHeight;
                    pjLayoutViewModel.Left = _targetPositionX;
                    pjLayoutViewModel.Top = _targetPositionY;
                    pjLayoutViewModel.RotateAngle = _targetRotation;
                    // IsAngleChange is true on the outgoing model. SetContentsViewToModel copies
                    // it into isPanel, so if the view sends this model back, the area stays
                    // editable for undo.
                    pjLayoutViewModel.IsAngleChange = true;


                    pjLayoutViewModel.Right = _targetPosition3X;
                    pjLayoutViewModel.Bottom = _targetPosition3Y;
                    pjLayoutViewModel.CenterPoint = _targetCenter;
                    pjLayoutViewModel.IsBaseContents = false;
                    // The area is identified by the current selection, and its name is added from
                    // the stored layout when one matches.
                    pjLayoutViewModel.PjLayoutID = TargetSelectValue;


                    var pjlayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId == TargetSelectValue);
                    if (pjlayout != null)
                    {
                        pjLayoutViewModel.PjLayoutName = pjlayout.ObjName;
                    }

                    // isUpload is a public field that starts true. While it is false, changes are
                    // still sent, but no undo entry is built or added.
                    pjLayoutViewModel.IsUpload = isUpload;
                    // The flip code comes from the current flip properties in both branches, so a
                    // target update also carries the base content's flip.
                    pjLayoutViewModel.ContentsType = getContentsType();
                    if (!IsInit && !isAngle && isUpload)
                    {

                        // A rotation is undone against the snapshot taken when the drag started
                        // (GetTargetRotationOldData). If that snapshot is missing or has the same
                        // angle, old is null and no undo entry is created.
                        if (propertyName.Contains("TargetRotation"))
                        {
                            if ((targetRotationOldData != null) && (!(targetRotationOldData.RotateAngle == pjLayoutViewModel.RotateAngle)))
                            {
                                oldPjLayoutViewModel = targetRotationOldData;
                            }
                        }
                        else
                        {
                            // The old state is read from the stored PjLayout, which this method
                            // does not write, so it reflects whatever the model held when the
                            // change arrived.
                            oldPjLayoutViewModel = GetTargetOldData();
                        }
                        undoPropertyValue = CreateUndoPropertyHistory("ContentTarget", oldPjLayoutViewModel, pjLayoutViewModel);
                        // The rotation snapshot is dropped after any change that is not during
                        // init or rotation and has isUpload on, whether or not it was used.
                        targetRotationOldData = null;
                    }
                    // undoPropertyValue starts as an empty instance, so this test fails only when
                    // CreateUndoPropertyHistory returned null because no old state was available.
                    // During init or rotation, or with isUpload false, the model is still sent.
                    if (undoPropertyValue != null)
                    {
                        WeakReferenceMessenger.Default.Send(pjLayoutViewModel, MessageToken.ContentsModelToView);
                    }
                    // Send is synchronous, so handlers saw IsAngleChange true; the flag is cleared
                    // on the same object afterwards.
                    pjLayoutViewModel.IsAngleChange = false;
                    isSend = true;
                }
            }
            else
            {
                if (isSend && _sizeWidth > 0 && _sizeHeight > 0)
                {
                    isSend = false;
                    // The base model is identified by the stored ContentsId and carries this view
                    // model's ImagePath.
                    pjLayoutViewModel.PjLayoutID = contents.PjLayoutInfo.ContentsId;
                    pjLayoutViewModel.Width = _sizeWidth;
                    pjLayoutViewModel.Height = _sizeHeight;
                    pjLayoutViewModel.Left = _positionX;
                    pjLayoutViewModel.Top = _positionY;
                    pjLayoutViewModel.RotateAngle = _rotation;


                    pjLayoutViewModel.Right = _position3X;
                    pjLayoutViewModel.Bottom = _position3Y;
                    pjLayoutViewModel.CenterPoint = _center;
                    pjLayoutViewModel.IsBaseContents = true;
                    pjLayoutViewModel.ImagePath = ImagePath;
                    pjLayoutViewModel.IsUpload = isUpload;
                    pjLayoutViewModel.ContentsType = getContentsType();

                    if (!IsInit && !isAngle && isUpload)
                    {

                        // Contains("Rotation") matches the base Rotation property. Target
                        // properties never reach this branch, because their names contain
                        // "Target".
                        if (propertyName.Contains("Rotation"))
                        {
                            if ((baseContentsRotationOldData != null) && (!(baseContentsRotationOldData.RotateAngle == pjLayoutViewModel.RotateAngle)))
                            {
                                oldPjLayoutViewModel = baseContentsRotationOldData;
                            }
                        }
                        else
                        {
                            // The old state is read from the stored PjLayoutInfo, as the target
                            // branch does with its PjLayout.
                            oldPjLayoutViewModel = GetBaseContentsOldData();
                        }
                        undoPropertyValue = CreateUndoPropertyHistory("ContentBase", oldPjLayoutViewModel, pjLayoutViewModel);
                        baseContentsRotationOldData = null;
                    }
                    if (undoPropertyValue != null)
                    {
                        WeakReferenceMessenger.Default.Send(pjLayoutViewModel, MessageToken.ContentsModelToView);
                    }
                    isSend = true;
                }
            }

            // Adds undo history only when an entry was built and the change came from normal
            // editing, not from initialization, rotation, a suspended send or a non-editable
            // panel.
            if (!IsInit && undoPropertyValue != null && isSend && !isAngle && isUpload && isPanel)
            {
                UndoUtils.Add(new UndoPropertyValueList() { OwnerUIParts = this, PropertyValues = { undoPropertyValue } });
            }
        }

        /// <summary>
        /// Undoのインスタンスを作る
        /// </summary>
        /// <param name="propertyName">呼び出し元のUndoプロパティ名</param>
        /// <param name="oldValue">古い情報</param>
        /// <param name="newVlaue">新しい情報</param>
        /// <returns></returns>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            // Returns null when either side is missing. An old value that is not a
            // PjLayoutViewModel gives an entry with no values set.
            if (oldValue == null || newVlaue == null)
            {
                return null;
            }
            UndoPropertyValue undoHistory = new UndoPropertyValue();
            undoHistory.OwnerUIParts = this;
            undoHistory.PropertyName = propertyName;

            // Both values are cloned, so later edits to the live models do not change the recorded
            // history.
            if (oldValue is PjLayoutViewModel) { undoHistory.OldValue.ObjectValue = ((PjLayoutViewModel)oldValue).Clone(); undoHistory.NewValue.ObjectValue = ((PjLayoutViewModel)newVlaue).Clone(); }

            return undoHistory;
        }

        /// <summary>
        /// objファイルから読み込んだ領域情報
        /// </summary>
        public class DecContent
        {
            /// <summary>
            /// One device's header values from its manual_Geo.obj. Sizes are width then height,
            /// positions are x then y, and flips are 0 or non-zero. Every stored entry has auto 0,
            /// and contentId and projectorId are filled in by the scan.
            /// </summary>
            public string contentId { get; set; } = "";
            public double[] contentSize { get; set; } = new double[2];
            public double[] contentPosition { get; set; } = new double[2];
            public string projectorId { get; set; } = "";
            public double[] projectorSize { get; set; } = new double[2];
            public double[] projectorPosition { get; set; } = new double[2];
            public int auto { get; set; }
            public double contentRotation { get; set; }
            public int horizontalFlip { get; set; }
            public int verticalFlip { get; set; }
            public double projectorRotation { get; set; }
        }

        /// <summary>
        /// ベースコンテンツの領域情報
        /// </summary>
        public class DecBaseContent
        {
            /// <summary>
            /// One distinct base-content candidate. repeatCount starts at 1 and counts the devices
            /// whose rounded area matched it.
            /// </summary>
            public string contentId { get; set; } = "";
            public double[] contentSize { get; set; } = new double[2];
            public double[] contentPosition { get; set; } = new double[2];
            public int auto { get; set; }
            public double contentRotation { get; set; }
            public int horizontalFlip { get; set; }
            public int verticalFlip { get; set; }
            public int repeatCount { get; set; }
        }

        /// <summary>
        /// 投影機の領域情報
        /// </summary>
        public class Projector
        {
            /// <summary>
            /// The projector-side fields of DecContent on their own, with sizes as width then
            /// height and positions as x then y.
            /// </summary>
            public string projectorId { get; set; } = "";
            public double[] projectorSize { get; set; } = new double[2];
            public double[] projectorPosition { get; set; } = new double[2];
            public double projectorRotation { get; set; }
        }

        /// <summary>
        /// Calculate Edge履歴の表示データ
        /// </summary>
        public class CalculateEdgeDataView
        {
            /// <summary>
            /// One snapshot in a CalculateEdgeData entry. SaveCalculateEdgeBlending tags PjLayout
            /// snapshots "ContentTarget" and the base snapshot "ContentBase".
            /// </summary>
            public PjLayoutViewModel Value { get; set; }

            public string PropertyName { get; set; } = "";
        }
    }
}
