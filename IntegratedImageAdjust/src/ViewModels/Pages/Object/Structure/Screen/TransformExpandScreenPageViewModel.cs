/*
 * Edits the shape of one screen structure: its width, height, diagonal, unit and aspect-ratio
 * mode, horizontal and vertical shape with their circle radii, and see-through mode. When a
 * property changes outside a load (IsInit false), OnPropertyChanged runs a fixed sequence. It
 * snapshots the stored prefab as the undo "old" state, pushes the current values to Unity, writes
 * them into the stored prefab, and snapshots again as the "new" state. Loads from master data,
 * updates from Unity and undo/redo replays set IsInit first, so their assignments do not start
 * that sequence. Messenger registrations are added on activation and removed on deactivation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using log4net;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Reflection;

namespace LorviZa.ViewModels.Pages.Object.Structure.Screen
{
    /// <summary>
    /// 变换(展开)画面ViewModel
    /// </summary>
    public partial class TransformExpandScreenPageViewModel : StructureBasePageViewModel
    {
        #region メッセージ定義 / Message Define

        // 単位 / Unit
        private const string S_Structure_WidthByHeight = "S_Structure_WidthByHeight";

        // アスペクト比 / Aspect ratio
        private const string S_Structure_AspectRatio = "S_Structure_AspectRatio";

        // 16:9
        private const string S_Structure_Aspect_16_9 = "S_Structure_Aspect_16_9";

        // 16:10
        private const string S_Structure_Aspect_16_10 = "S_Structure_Aspect_16_10";

        // 4:3
        private const string S_Structure_Aspect_4_3 = "S_Structure_Aspect_4_3";

        // 平面 / Flat
        private const string S_Structure_Flat = "S_Structure_Flat";

        // 凹面 / Concave
        private const string S_Structure_Concave = "S_Structure_Concave";

        // 凸面 / Convex
        private const string S_Structure_Convex = "S_Structure_Convex";

        #endregion メッセージ定義 / Message Define

        #region プロパティ / Property

        // メッセージ通知 / Message Notification
        private UpdateObjectMsg updateObjectMsg;

        // Undoコールバック関数 / Undo Callback function
        public Action UIUndoAction;

        // UnUndoコールバック関数 / Undo Callback function
        public Action UnUIUndoAction;

        // 単位選択インデックス
        [ObservableProperty]
        private ScreenUnit _unitSelectIndex;

        // アスペクト比選択インデックス
        [ObservableProperty]
        private ScreenAspectRatio _aspectRatioSelectIndex;

        // 水平画面形状選択インデックス
        [ObservableProperty]
        private ScreenHorVerScreenType _horScreenTypeSelectIndex;

        // 垂直画面形状選択インデックス
        [ObservableProperty]
        private ScreenHorVerScreenType _verScreenTypeSelectIndex;

        // サイズACT状態
        [ObservableProperty]
        private bool _isAspectRatio;

        // Unity送信状態フラグ
        private bool isUnitySend = false;

        // HOR僅か可視能
        [ObservableProperty]
        private bool _isEnabledHor = true;

        // VER僅か可視能
        [ObservableProperty]
        private bool _isEnabledVer = true;

        // シースルーモード
        [ObservableProperty]
        private ScreenSeeThroughMode _seeThroughMode;

        // 単位リスト
        private Dictionary<ScreenUnit, string> _unitList = new Dictionary<ScreenUnit, string>()
        {
            { ScreenUnit.Width_By_Height, LanguageUtils.GetLanguageText(S_Structure_WidthByHeight) },
            { ScreenUnit.Aspect_Ratio, LanguageUtils.GetLanguageText(S_Structure_AspectRatio) },
        };

        // アスペクト比リスト
        private Dictionary<ScreenAspectRatio, string> _aspectRatioList = new Dictionary<ScreenAspectRatio, string>()
        {
            { ScreenAspectRatio.Sixteen_Nine, LanguageUtils.GetLanguageText(S_Structure_Aspect_16_9) },
            { ScreenAspectRatio.Sixteen_Ten, LanguageUtils.GetLanguageText(S_Structure_Aspect_16_10) },
            { ScreenAspectRatio.Four_Three, LanguageUtils.GetLanguageText(S_Structure_Aspect_4_3) },
        };

        // 画面形状リスト
        private Dictionary<ScreenHorVerScreenType, string> _screenTypeList = new Dictionary<ScreenHorVerScreenType, string>()
        {
            { ScreenHorVerScreenType.Flat, LanguageUtils.GetLanguageText(S_Structure_Flat) },
            { ScreenHorVerScreenType.Concave, LanguageUtils.GetLanguageText(S_Structure_Concave) },
            { ScreenHorVerScreenType.Convex, LanguageUtils.GetLanguageText(S_Structure_Convex) },
        };

        // 幅
        [ObservableProperty]
        private double _width = 5.0;

        // 幅最大値
        [ObservableProperty]
        private double _width_Max = 500;

        // 高さ
        [ObservableProperty]
        private double _height = 2.5;

        // 高さ最大値
        [ObservableProperty]
        private double _height_Max = 500;

        // 対角線
        [ObservableProperty]
        private double _diagonal = 100;

        // 水平円の半径
        [ObservableProperty]
        private double _horCircleRadius = 5.0;

        // 垂直円の半径
        [ObservableProperty]
        private double _verCircleRadius = 5.0;

        // 幅基準選択状態
        [ObservableProperty]
        private bool _isWidthByHeight = true;

        /// <summary>
        /// 単位リスト
        /// </summary>
        public Dictionary<ScreenUnit, string> UnitList
        {
            // The three list properties back the combo boxes; their initial text comes from
            // LanguageUtils when the field initializers run, and NeedUpdateLangText replaces them
            // after a language switch.
            get { return _unitList; }
            // SetProperty raises a change only when the dictionary reference differs, and the
            // extra notification uses the enum type name as the property name.
            set { SetProperty(ref _unitList, value); OnPropertyChanged(nameof(ScreenUnit)); }
        }

        /// <summary>
        /// アスペクト比リスト
        /// </summary>
        public Dictionary<ScreenAspectRatio, string> AspectRatioList
        {
            get { return _aspectRatioList; }
            // Same pattern as UnitList: a new dictionary instance is needed for the change to be
            // raised.
            set { SetProperty(ref _aspectRatioList, value); OnPropertyChanged(nameof(ScreenAspectRatio)); }
        }

        /// <summary>
        /// 画面形状リスト
        /// </summary>
        public Dictionary<ScreenHorVerScreenType, string> ScreenTypeList
        {
            get { return _screenTypeList; }
            // Same pattern as UnitList, for the shared horizontal/vertical shape list.
            set { SetProperty(ref _screenTypeList, value); OnPropertyChanged(nameof(ScreenHorVerScreenType)); }
        }

        #endregion プロパティ / Property

        /// <summary>
        /// Only the unit mode is read here, from the object at the ObjectId the base class holds at
        /// construction time; size, shape and limits come later from UpdateShowData.
        /// </summary>
        public TransformExpandScreenPageViewModel()
        {
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            // IsInit is raised so that the assignments below do not create undo entries or write
            // back to master data while the view model is still being built.
            IsInit = true;
            var pObject = MasterDataManager.Default.GetObject(ObjectId);
            // Any object that is not a Structure, or whose prefab is not a StructureScreen, keeps
            // the field defaults: IsWidthByHeight true and the default unit.
            if (pObject.ObjType == ObjectTypes.Structure)
            {
                var structurObject = (StructureObject)pObject;
                if (structurObject.StructurePrefab is StructureScreen)
                {
                    // The two flags are kept as opposites and the unit selection is derived from
                    // them: true means Width_By_Height, false means Aspect_Ratio.
                    if (((StructureScreen)structurObject.StructurePrefab).IsWidthByHeight == true)
                    {
                        IsWidthByHeight = true;
                        IsAspectRatio = false;
                        UnitSelectIndex = ScreenUnit.Width_By_Height;
                    }
                    else
                    {
                        IsWidthByHeight = false;
                        IsAspectRatio = true;
                        UnitSelectIndex = ScreenUnit.Aspect_Ratio;
                    }
                }
            }
            IsInit = false;
        }

        #region プロパティ変更通知 / Property Changed Notification

        // プロパティ変更通知
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base class raises the event first, so bindings update even when the undo/save
            // sequence below is skipped.
            base.OnPropertyChanged(e);
            if (!IsInit)
            {
                //Baseのプロパティ変更時はUndoしない（画面終了時にIsModified=trueのままだと「保存メッセージ」出力のため）
                var baseProperty = typeof(BasePageViewModel).GetProperties().ToList();
                // Matching is by name only against the public properties of BasePageViewModel,
                // found through reflection on every notification. A property here with the same
                // name as one of them would also be skipped.
                var sameProperty = baseProperty.Find((PropertyInfo p) =>
                {
                    return p.Name == e.PropertyName;
                });
                if (sameProperty != null)
                {
                    return;
                }

                // The order is required. The old snapshot must be read from the stored prefab
                // before SaveChangeInfoExpand overwrites it, and AddTransformUndoHistory must run
                // after the save so its snapshot holds the new values.
                CreateTransformUndoHistory(TransformOperate.StructureProp);

                // NotifyUnityToScreen does nothing while isUnitySend is set, so values that came
                // from Unity are not sent back.
                NotifyUnityToScreen(ObjectId);
                SaveChangeInfoExpand(ObjectId);

                AddTransformUndoHistory();
            }
        }

        #endregion プロパティ変更通知 / Property Changed Notification

        #region ページアクティブ通知 / Page Active OnActivated

        // ページアクティブ通知
        protected override void OnActivated()
        {
            base.OnActivated();
            // Close requests for this page are answered by CheckCanbeClose; the handler receives
            // every such message and filters by object id there.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
            // The simulation's undo deactivate and activate tokens are routed to BaseOnDeactivated
            // and BaseOnLoad, which swap the undo callbacks.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) =>
            {
                BaseOnDeactivated();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoPageCommandActivation, (o, m) =>
            {
                BaseOnLoad();
            });
        }

        // ページ非アクティブ通知
        protected override void OnDeactivated()
        {
            //WeakReferenceMessengerから削除
            base.OnDeactivated();
            // The three unregistrations mirror the three registrations in OnActivated and use the
            // same tokens, so no handler is left behind after deactivation.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }


        #endregion ページアクティブ通知 / Page Active OnActivated

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // Each current selection is saved before its list is replaced and assigned again
            // afterwards, so the selected enum value stays the same across the swap.
            var unitIndex = UnitSelectIndex;
            var UnitListDefine = new Dictionary<ScreenUnit, string>()
            {
                { ScreenUnit.Width_By_Height, LanguageUtils.GetLanguageText(S_Structure_WidthByHeight) },
                { ScreenUnit.Aspect_Ratio, LanguageUtils.GetLanguageText(S_Structure_AspectRatio) },
            };
            // IsInit is not raised in this method, so each replaced list and each selection that
            // actually changes value passes through OnPropertyChanged and its undo/notify/save
            // sequence.
            UnitList = UnitListDefine;
            UnitSelectIndex = unitIndex;

            var aspectRatioIndex = AspectRatioSelectIndex;
            var AspectRatioListDefine = new Dictionary<ScreenAspectRatio, string>()
            {
                { ScreenAspectRatio.Sixteen_Nine, LanguageUtils.GetLanguageText(S_Structure_Aspect_16_9) },
                { ScreenAspectRatio.Sixteen_Ten, LanguageUtils.GetLanguageText(S_Structure_Aspect_16_10) },
                { ScreenAspectRatio.Four_Three, LanguageUtils.GetLanguageText(S_Structure_Aspect_4_3) },
            };
            AspectRatioList = AspectRatioListDefine;
            AspectRatioSelectIndex = aspectRatioIndex;

            // The horizontal and vertical selections share one list, so both are saved before that
            // list is replaced.
            var horScreenTypeIndex = HorScreenTypeSelectIndex;
            var verScreenTypeIndex = VerScreenTypeSelectIndex;
            var ScreenTypeListDefine = new Dictionary<ScreenHorVerScreenType, string>()
            {
                { ScreenHorVerScreenType.Flat, LanguageUtils.GetLanguageText(S_Structure_Flat) },
                { ScreenHorVerScreenType.Concave, LanguageUtils.GetLanguageText(S_Structure_Concave) },
                { ScreenHorVerScreenType.Convex, LanguageUtils.GetLanguageText(S_Structure_Convex) },
            };
            ScreenTypeList = ScreenTypeListDefine;
            HorScreenTypeSelectIndex = horScreenTypeIndex;
            VerScreenTypeSelectIndex = verScreenTypeIndex;
        }

        #region ページを閉じる / Close Page

        // ページCloseを閉じる報告受信
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // A request for another object is ignored without a reply, which leaves the answer to
            // that object's own page.
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }
            // This page has no pending state that blocks closing, so a matching request is always
            // answered with true.
            message.Reply(true);
        }

        #endregion ページを閉じる / Close Page

        #region 表示更新 / Refresh ShowData

        // 個性表示データ更新
        public override void UpdateShowData(string message)
        {
            // Every assignment in this method is a load, not a user edit. IsInit stays raised
            // until each return path, so no undo entries or Unity updates are produced.
            IsInit = true;
            base.UpdateShowData(message);
            // The direct cast requires the object at this id to be a StructureObject; null objects
            // and missing prefabs leave the page as it was.
            var structurObject = (StructureObject)MasterDataManager.Default.GetObject(message);
            if(structurObject == null || structurObject.StructurePrefab == null)
            {
                IsInit = false;
                return;
            }
            var screen = (StructureScreen)structurObject.StructurePrefab;
            if (screen != null)
            {
                Width = screen.Width;
                Height = screen.Height;
                // The width limit comes from the X size of the first stage in StageList(true). Its
                // Y size becomes the height limit only for a VideoSeeThrough stage; any other
                // stage type uses 500. With no stages, both limits fall back to 500.
                if (MasterDataManager.Default.StageList(true) != null && MasterDataManager.Default.StageList(true).Count > 0)
                {
                    Width_Max = MasterDataManager.Default.StageList(true)[0].Property.Size.X;
                    if (MasterDataManager.Default.StageList(true)[0].Property.Type == StageTypes.VideoSeeThrough)
                    {
                        Height_Max = MasterDataManager.Default.StageList(true)[0].Property.Size.Y;
                    }
                    else
                    {
                        Height_Max = 500;
                    }
                }
                else
                {
                    Width_Max = 500;
                    Height_Max = 500;
                }

                Diagonal = screen.Diagonal;

                HorCircleRadius = screen.HorCircleRadius;

                VerCircleRadius = screen.VerCircleRadius;

                UnitSelectIndex = screen.Unit;

                AspectRatioSelectIndex = screen.AspectRatio;

                HorScreenTypeSelectIndex = screen.ScreenHorScreenType;
                // IsEnabledHor is false exactly when the horizontal shape is Flat.
                // HorScreenTypeSelectionChanged applies the same rule when the user changes the
                // shape.
                if (HorScreenTypeSelectIndex == ScreenHorVerScreenType.Flat)
                {
                    IsEnabledHor = false;
                }
                else
                {
                    IsEnabledHor = true;
                }

                VerScreenTypeSelectIndex = screen.ScreenVerScreenType;
                // Same rule for the vertical shape and IsEnabledVer, matching
                // VerScreenTypeSelectionChanged.
                if (VerScreenTypeSelectIndex == ScreenHorVerScreenType.Flat)
                {
                    IsEnabledVer = false;
                }
                else
                {
                    IsEnabledVer = true;
                }
                // The flags are loaded from the prefab as stored and are not rebuilt from the
                // unit; UnitSelectionChanged is what keeps them consistent on user edits.
                IsWidthByHeight = screen.IsWidthByHeight;

                IsAspectRatio = screen.IsAspectRatio;

                SeeThroughMode = screen.SeeThroughMode;
            }
            IsInit = false;
        }

        // 特定オブジェクトの通知は指定
        private void NotifyUnityToScreen(string objID)
        {
            // isUnitySend is raised only by StructureUpdateInfo, so values received from Unity are
            // never echoed back.
            if (isUnitySend)
            {
                return;
            }
            // A fresh StructureScreen is filled rather than the stored prefab, so Unity receives
            // the view's values without touching master data. Saving is left to
            // SaveChangeInfoExpand.
            StructureScreen screen = new StructureScreen();
            // Numeric values go through GetNumberFloat2 before the float cast. Diagonal passes 1
            // as the second argument while the other sizes use the default, and
            // SaveChangeInfoExpand uses the same calls, so Unity and master data receive matching
            // numbers.
            screen.Width = (float)Utilities.Utilities.GetNumberFloat2(Width);
            screen.Height = (float)Utilities.Utilities.GetNumberFloat2(Height);
            screen.Diagonal = (float)Utilities.Utilities.GetNumberFloat2(Diagonal, 1);
            screen.HorCircleRadius = (float)Utilities.Utilities.GetNumberFloat2(HorCircleRadius);
            screen.VerCircleRadius = (float)Utilities.Utilities.GetNumberFloat2(VerCircleRadius);
            screen.Unit = UnitSelectIndex;
            screen.AspectRatio = AspectRatioSelectIndex;
            screen.ScreenHorScreenType = HorScreenTypeSelectIndex;
            screen.ScreenVerScreenType = VerScreenTypeSelectIndex;
            screen.IsWidthByHeight = IsWidthByHeight;
            screen.IsAspectRatio = IsAspectRatio;
            screen.SeeThroughMode = SeeThroughMode;
            // Unity通知
            updateObjectMsg.UpdateStructurePrefabWpf(objID, screen, (v) => { });
        }

        // 情報の保存 /Save information
        private void SaveChangeInfoExpand(string objID)
        {
            // Returns without saving when the object is not found; like UpdateShowData, the cast
            // requires a StructureObject.
            var structurObject = (StructureObject)MasterDataManager.Default.GetObject(objID);
            if (structurObject == null)
            {
                return;
            }
            var screen = (StructureScreen)structurObject.StructurePrefab;
            if (screen == null)
            {
                screen = new StructureScreen();
            }

            // The stored prefab is changed in place, which is why CreateTransformUndoHistory and
            // AddTransformUndoHistory copy its fields into new instances instead of keeping a
            // reference to it.
            screen.Width = (float)Utilities.Utilities.GetNumberFloat2(Width);
            screen.Height = (float)Utilities.Utilities.GetNumberFloat2(Height);
            screen.Diagonal = (float)Utilities.Utilities.GetNumberFloat2(Diagonal, 1);
            screen.HorCircleRadius = (float)Utilities.Utilities.GetNumberFloat2(HorCircleRadius);
            screen.VerCircleRadius = (float)Utilities.Utilities.GetNumberFloat2(VerCircleRadius);
            screen.Unit = UnitSelectIndex;
            screen.AspectRatio = AspectRatioSelectIndex;
            screen.ScreenHorScreenType = HorScreenTypeSelectIndex;
            screen.ScreenVerScreenType = VerScreenTypeSelectIndex;
            screen.IsWidthByHeight = IsWidthByHeight;
            screen.IsAspectRatio = IsAspectRatio;
            screen.SeeThroughMode = SeeThroughMode;
        }

        #endregion 表示更新 / Refresh ShowData

        /// <summary>
        /// Unityからの情報を更新する / Update UnityInfo
        /// </summary>
        /// <param name="obj">スクリーンの情報</param>
        public override void StructureUpdateInfo(object obj)
        {
            // Both flags are raised. IsInit keeps the assignments from creating undo entries, and
            // isUnitySend additionally blocks NotifyUnityToScreen. Both are lowered at the end
            // whether or not obj was a StructureScreen.
            isUnitySend = true;
            IsInit = true;
            if (obj is StructureScreen)
            {
                StructureScreen screen = (StructureScreen)obj;
                Width = screen.Width;
                Height = screen.Height;
                Diagonal = screen.Diagonal;
                HorCircleRadius = screen.HorCircleRadius;
                VerCircleRadius = screen.VerCircleRadius;
                IsWidthByHeight = screen.IsWidthByHeight;
                IsAspectRatio = screen.IsAspectRatio;
                UnitSelectIndex = screen.Unit;
                AspectRatioSelectIndex = screen.AspectRatio;
                HorScreenTypeSelectIndex = screen.ScreenHorScreenType;
                VerScreenTypeSelectIndex = screen.ScreenVerScreenType;
                SeeThroughMode = screen.SeeThroughMode;

                // 情報の保存 /Save information
                SaveChangeInfoExpand(ObjectId);
            }
            IsInit = false;
            isUnitySend = false;
        }

        #region 画像のコマンド定義 / Command Define

        // MainWindowViewの初期化完了
        [RelayCommand]
        public void Loaded(object obj)
        {
            // Setting IsActive on the recipient runs OnActivated and registers the messenger
            // handlers. IsInit is raised around it so that the IsActive change notification does
            // not enter the undo sequence, and this happens only on the first load while the page
            // is inactive.
            if (!IsActive)
            {
                // WeakRferenceMessengerに登録
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }

            // The display is refreshed on every Loaded, not only the first, so the page reflects
            // master data whenever it is shown again.
            UpdateShowData(ObjectId);
        }

        // MainWindowViewの破棄
        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }

        /// <summary>
        /// 単位リストコンボボックス選択変更イベント
        /// </summary>
        [RelayCommand]
        public void UnitSelectionChanged()
        {
            // The two flags are derived from the unit selection under IsInit, so setting them
            // creates no separate undo entry or Unity update.
            IsInit = true;
            if (UnitSelectIndex == ScreenUnit.Width_By_Height)
            {
                IsWidthByHeight = true;
                IsAspectRatio = false;
            }
            else
            {
                IsWidthByHeight = false;
                IsAspectRatio = true;
            }
            IsInit = false;
        }

        /// <summary>
        /// アスペクト比リストコンボボックス選択変更イベント
        /// </summary>
        [RelayCommand]
        public void AspectRatioSelectionChanged()
        {
        }

        /// <summary>
        /// 水平画面形状リストコンボボックス選択変更イベント
        /// </summary>
        [RelayCommand]
        public void HorScreenTypeSelectionChanged()
        {
            // Only the enable flag is recomputed here: Flat gives false, Concave or Convex gives
            // true. It is set under IsInit so this alone creates no undo entry.
            IsInit = true;
            if (HorScreenTypeSelectIndex == ScreenHorVerScreenType.Flat)
            {
                IsEnabledHor = false;
            }
            else
            {
                IsEnabledHor = true;
            }
            IsInit = false;
        }

        /// <summary>
        /// 垂直画面形状リストコンボボックス選択変更イベント
        /// </summary>
        [RelayCommand]
        public void VerScreenTypeSelectionChanged()
        {
            // Same rule as the horizontal handler, applied to the vertical shape and IsEnabledVer.
            IsInit = true;
            if (VerScreenTypeSelectIndex == ScreenHorVerScreenType.Flat)
            {
                IsEnabledVer = false;
            }
            else
            {
                IsEnabledVer = true;
            }
            IsInit = false;
        }

        /// <summary>
        /// サイズデータの初期化
        /// </summary>
        [RelayCommand]
        public void InitSizeData()
        {
            // The defaults are assigned under IsInit so they do not each create their own undo
            // entry.
            IsInit = true;
            UnitSelectIndex = ScreenUnit.Width_By_Height;
            Width = 5.0;
            Height = 2.5;
            AspectRatioSelectIndex = ScreenAspectRatio.Sixteen_Nine;
            // Diagonal is first set to a tiny value under IsInit and then to 100 after IsInit is
            // lowered. The generated setter raises a change only when the value differs, so the
            // final assignment fires once even if Diagonal was already 100. That single change
            // records one undo entry and pushes all reset values to Unity and master data
            // together.
            Diagonal = 0.0000001;
            IsInit = false;
            Diagonal = 100;
        }

        /// <summary>
        /// スクリーンデータの初期化
        /// </summary>
        [RelayCommand]
        public void InitScreenData()
        {
            // Same pattern as InitSizeData: both shapes become Flat and the radii become 5.0 under
            // IsInit. VerCircleRadius then goes through a tiny value so that the last assignment,
            // to 5.0, always raises one change.
            IsInit = true;
            HorScreenTypeSelectIndex = ScreenHorVerScreenType.Flat;
            VerScreenTypeSelectIndex = ScreenHorVerScreenType.Flat;
            HorCircleRadius = 5.0;
            VerCircleRadius = 0.0000001;
            IsInit = false;
            VerCircleRadius = 5.0;
        }

        #endregion 画像のコマンド定義 / Command Define

        #region Undoのコールバック / Undo callback

        // Undoオペレーションをコールバックするためメソッド
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Returning 0 appears to mark the history entry as not handled here: other objects'
            // entries and non-transform entries both give 0.
            if (message.ObjId != ObjectId)
            {
                return 0;
            }

            // Any TransformUndoHistory for this object returns 1, but only the StructureProp
            // operation restores screen values.
            switch (message)
            {
                case TransformUndoHistory transformUndoHistory:
                    if (transformUndoHistory.Operate == TransformOperate.StructureProp)
                    {
                        IsInit = true;
                        StructureScreen screen = null;
                        // Undo restores the snapshot taken before the edit (OldTransformDate);
                        // every other data type restores the snapshot taken after it
                        // (NewTransformDate).
                        if (message.DataType == HistoryType.Undo)
                        {
                            screen = (StructureScreen)transformUndoHistory.OldTransformDate!;
                        }
                        else
                        {
                            screen = (StructureScreen)transformUndoHistory.NewTransformDate!;
                        }
                        // The fields are assigned under IsInit, so replaying history adds no new
                        // history. Unity and master data are then updated explicitly below,
                        // because the usual OnPropertyChanged sequence is skipped.
                        Width = screen.Width;
                        Height = screen.Height;
                        Diagonal = screen.Diagonal;
                        HorCircleRadius = screen.HorCircleRadius;
                        VerCircleRadius = screen.VerCircleRadius;
                        IsWidthByHeight = screen.IsWidthByHeight;
                        IsAspectRatio = screen.IsAspectRatio;
                        UnitSelectIndex = screen.Unit;
                        AspectRatioSelectIndex = screen.AspectRatio;
                        HorScreenTypeSelectIndex = screen.ScreenHorScreenType;
                        VerScreenTypeSelectIndex = screen.ScreenVerScreenType;
                        SeeThroughMode = screen.SeeThroughMode;

                        NotifyUnityToScreen(transformUndoHistory.ObjId);
                        SaveChangeInfoExpand(transformUndoHistory.ObjId);
                        
                        IsInit = false;
                    }
                    return 1;

                default:
                    return 0;
            }
        }

        // 形状のUndo操作を作成
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While UndoUtils is locked, no entry is started, and AddTransformUndoHistory also
            // returns early because it checks the same lock.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            undoHistory = new TransformUndoHistory();
            undoHistory.ObjId = ObjectId;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            if (obj == null)
            {
                // Clearing undoHistory when the object is missing makes the following
                // AddTransformUndoHistory a no-op.
                undoHistory = null;
                return;
            }
            if (operate == TransformOperate.StructureProp)
            {
                // Each field is copied into a new instance because SaveChangeInfoExpand then
                // modifies the stored prefab in place; keeping a reference would make the old and
                // new snapshots the same object.
                StructureScreen screenInfo = (StructureScreen)(((StructureObject)obj).StructurePrefab)!;
                StructureScreen screen = new StructureScreen();
                screen.Width = screenInfo.Width;
                screen.Height = screenInfo.Height;
                screen.Diagonal = screenInfo.Diagonal;
                screen.HorCircleRadius = screenInfo.HorCircleRadius;
                screen.VerCircleRadius = screenInfo.VerCircleRadius;
                screen.IsWidthByHeight = screenInfo.IsWidthByHeight;
                screen.IsAspectRatio = screenInfo.IsAspectRatio;
                screen.Unit = screenInfo.Unit;
                screen.AspectRatio = screenInfo.AspectRatio;
                screen.ScreenHorScreenType = screenInfo.ScreenHorScreenType;
                screen.ScreenVerScreenType = screenInfo.ScreenVerScreenType;
                screen.SeeThroughMode = screenInfo.SeeThroughMode;
                // Only the old state is set here. The entry stays incomplete in undoHistory until
                // AddTransformUndoHistory fills in the new state and adds it.
                undoHistory.OldTransformDate = screen;
            }
        }

        // 形状のUndo操作を追加
        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            // A null undoHistory means CreateTransformUndoHistory was skipped or failed for this
            // change, so nothing is added.
            if (undoHistory == null)
            {
                return;
            }
            GeneralObject obj = (GeneralObject)MasterDataManager.Default.GetObject(ObjectId);
            // Only StructureProp entries are completed and added. An entry started for any other
            // operation is left unadded in undoHistory.
            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                StructureScreen screenInfo = (StructureScreen)(((StructureObject)obj).StructurePrefab)!;
                StructureScreen screen = new StructureScreen();
                screen.Width = screenInfo.Width;
                screen.Height = screenInfo.Height;
                screen.Diagonal = screenInfo.Diagonal;
                screen.HorCircleRadius = screenInfo.HorCircleRadius;
                screen.VerCircleRadius = screenInfo.VerCircleRadius;
                screen.IsWidthByHeight = screenInfo.IsWidthByHeight;
                screen.IsAspectRatio = screenInfo.IsAspectRatio;
                screen.Unit = screenInfo.Unit;
                screen.AspectRatio = screenInfo.AspectRatio;
                screen.ScreenHorScreenType = screenInfo.ScreenHorScreenType;
                screen.ScreenVerScreenType = screenInfo.ScreenVerScreenType;
                screen.SeeThroughMode = screenInfo.SeeThroughMode;
                undoHistory.NewTransformDate = screen;
                // The entry is handed to UndoUtils after both snapshots are set. Each property
                // change that passes the checks in OnPropertyChanged therefore becomes one entry.
                UndoUtils.Add(undoHistory);
            }
        }

        #endregion Undoのコールバック / Undo callback

        #region シミュレーションからのUndoコールバック / Undo callback from simulation

        public void BaseOnDeactivated()
        {
            // UnUIUndoAction is called without a null check, so it must be assigned before the
            // simulation's deactivate message arrives.
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        public void BaseOnLoad()
        {
            // UIUndoAction is likewise called without a null check and must be assigned before the
            // simulation's activation message arrives.
            SimRegisterUndoAction();
            UIUndoAction();
        }

        #endregion シミュレーションからのUndoコールバック / Undo callback from simulation
    }
}
