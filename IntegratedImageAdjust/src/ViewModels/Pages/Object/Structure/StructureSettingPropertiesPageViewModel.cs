/*
 * Backs the structure material settings page. It loads a structure object's stored properties,
 * shows or hides controls by structure type, and pushes each edit both to the rendering side
 * through UpdateObjectMsg and into the master data object. Edits flow through OnPropertyChanged:
 * unless IsInit is set, each changed property calls NotifyUnityToProperties and then
 * SaveChangeInfoExpand. IsInit is raised around loads and resets so those assignments do not echo
 * back. Colour is held as an index into WColorkItems, whose first slot can hold a user-picked
 * colour. Commands handle colour picking, texture and model file selection, mesh area selection
 * and conversion, and resetting groups of values to defaults.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.IO;
using System.Windows.Threading;

namespace LorviZa.ViewModels.Pages.Object.Structure
{
    public partial class StructureSettingPropertiesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Message channel obtained once from CommunicationMsgManager; every outgoing update,
        /// area-select request and mesh conversion in this class goes through it.
        /// </summary>
        UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Set only by the constructor and read later by NotifyUnityToProperties and Apply for the
        /// structure type and prefab, so it keeps the object as it was when the page was built.
        /// </summary>
        Model.StructureObject structureObject;

        /// <summary>
        /// nameof makes each key equal to its own constant name, and LanguageUtils uses that key to
        /// look up the localized label.
        /// </summary>
        const string S_Structure_Opaque = nameof(S_Structure_Opaque);
        const string S_Structure_Transparent = nameof(S_Structure_Transparent);
        const string S_Structure_RearProjection = nameof(S_Structure_RearProjection);

        [ObservableProperty]
        Visibility _isShowColor;

        [ObservableProperty]
        Visibility _isShowRenderingMode;

        [ObservableProperty]
        Visibility _isAlphaShow;

        [ObservableProperty]
        Visibility _isNoOpenFile3DShow;

        [ObservableProperty]
        Visibility _isOpenFile3DShow;

        /// <summary>
        /// Colour choices for the grid; the constructor and UpdateShowData swap in the list that
        /// matches the structure type.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _wColorkItems = ColorkItem.WColorkItems;

        /// <summary>
        /// Selected position in WColorkItems. Both send paths read the colour from this index and
        /// skip the colour entirely when it is negative.
        /// </summary>
        [ObservableProperty]
        private int _gridColorIdx;

        [ObservableProperty]
        private string _gridColorName = "white";

        [ObservableProperty]
        private string _colorName = "white";

        /// <summary>
        /// Built with the language active at construction time; NeedUpdateLangText rebuilds it when
        /// the language changes.
        /// </summary>
        Dictionary<StructureSettingProperties.StructureSettingRenderingMode, string> _renderingModeList = new()
        {
            { StructureSettingProperties.StructureSettingRenderingMode.Opaque, LanguageUtils.GetLanguageText(S_Structure_Opaque)},
            { StructureSettingProperties.StructureSettingRenderingMode.Transparent, LanguageUtils.GetLanguageText(S_Structure_Transparent) },
            { StructureSettingProperties.StructureSettingRenderingMode.Rear_Projection, LanguageUtils.GetLanguageText(S_Structure_RearProjection) },
        };

        /// <summary>
        /// Plain backing field with no generated property, because BaseMapPath needs a custom
        /// getter and setter that also refresh BaseMapPathShow.
        /// </summary>
        string _baseMapPath = "";
        [ObservableProperty]
        string _baseMapPathShow = "";

        [ObservableProperty]
        StructureSettingProperties.StructureSettingRenderingMode _renderingModeSelectIndex;

        [ObservableProperty]
        bool _isFlipV;

        [ObservableProperty]
        bool _isFlipH;

        /// <summary>
        /// The defaults 255, 0, 0, 1 and 1 for alpha, metalic, smoothness and tiling match the
        /// values InitSurfaceOptionData restores.
        /// </summary>
        [ObservableProperty]
        float _alpha = 255;

        [ObservableProperty]
        float _metalic;

        [ObservableProperty]
        float _smoothness;

        [ObservableProperty]
        float _tilingX = 1;

        [ObservableProperty]
        float _tilingY = 1;

        [ObservableProperty]
        Visibility _isShowSurfaceOption;

        [ObservableProperty]
        Visibility _isShowMeshEdit;

        [ObservableProperty]
        Visibility _isShowImage = Visibility.Collapsed;

        [ObservableProperty]
        string _imagePath = "";

        [ObservableProperty]
        bool _isEnabledAlphaValue;

        [ObservableProperty]
        bool _isEnabledApply;

        [ObservableProperty]
        bool _isEnabledBaseMap;

        [ObservableProperty]
        bool _isEnabledAreaSelect;

        /// <summary>
        /// When true, NotifyUnityToProperties returns at once and nothing is sent to the rendering
        /// side.
        /// </summary>
        private bool isUnitySend = false;

        public StructureSettingPropertiesPageViewModel() : base()
        {
            // ObjectId comes from the base page, and the object is looked up before any visibility
            // is decided.
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            BaseObject data = MasterDataManager.Default.GetObject(ObjectId);
            // IsInit is raised before the visibility and list assignments so their change
            // notifications skip sending and saving.
            if (data.ObjType == ObjectTypes.Structure)
            {
                IsInit = true;
                // Defaults for an ordinary structure; the branches below only override the fields
                // that differ for each type.
                IsShowColor = Visibility.Visible;
                IsShowSurfaceOption = Visibility.Visible;
                IsShowMeshEdit = Visibility.Collapsed;
                IsShowImage = Visibility.Collapsed;
                IsShowRenderingMode = Visibility.Visible;
                IsAlphaShow = Visibility.Visible;
                IsNoOpenFile3DShow = Visibility.Visible;
                IsOpenFile3DShow = Visibility.Collapsed;

                structureObject = (StructureObject)data;
                // A plane shows the image section instead of colour and surface options, and
                // forces metalic and smoothness to zero.
                if (structureObject.StructureType == StructureTypes.Plane)
                {
                    IsShowColor = Visibility.Collapsed;
                    IsShowSurfaceOption = Visibility.Collapsed;
                    IsShowMeshEdit = Visibility.Collapsed;
                    IsShowImage = Visibility.Visible;
                    Metalic = 0;
                    Smoothness = 0;
                }
                else if (structureObject.StructureType == StructureTypes.Import)
                {
                    IsShowColor = Visibility.Collapsed;
                    IsShowRenderingMode = Visibility.Collapsed;
                    IsAlphaShow = Visibility.Collapsed;
                    IsNoOpenFile3DShow = Visibility.Collapsed;
                    IsOpenFile3DShow = Visibility.Visible;
                    IsShowMeshEdit = Visibility.Visible;
                    IsEnabledApply = false;
                    IsEnabledAreaSelect = true;
                }
                else if (structureObject.StructureType == StructureTypes.defaultstructure)
                {
                    IsShowColor = Visibility.Collapsed;
                }
                else if (structureObject.StructureType == StructureTypes.Cube)
                {
                    // The backing field is written directly here, so no change notification is
                    // raised for the list.
                    _wColorkItems = ColorkItem.WColorkItems_Cube;
                }
                else if (structureObject.StructureType == StructureTypes.Sphere)
                {
                    _wColorkItems = ColorkItem.WColorkItems_Sphere;
                }
                else if (structureObject.StructureType == StructureTypes.Cylinder)
                {
                    _wColorkItems = ColorkItem.WColorkItems_Cylinder;
                }
                else if (structureObject.StructureType == StructureTypes.Pyramid)
                {
                    _wColorkItems = ColorkItem.WColorkItems_Pyramid;
                }
                else if (structureObject.StructureType == StructureTypes.Cone)
                {
                    _wColorkItems = ColorkItem.WColorkItems_Cone;
                }
                else if (structureObject.StructureType == StructureTypes.Plane)
                {
                    _wColorkItems = ColorkItem.WColorkItems_Plane;
                }
                else if (structureObject.StructureType == StructureTypes.Torus)
                {
                    _wColorkItems = ColorkItem.WColorkItems_Torus;
                }
                else if (structureObject.StructureType == StructureTypes.Human)
                {
                    IsShowColor = Visibility.Visible;
                    IsShowImage = Visibility.Collapsed;
                    IsShowSurfaceOption = Visibility.Collapsed;
                    IsShowMeshEdit = Visibility.Collapsed;
                    _wColorkItems = ColorkItem.WColorkItems_Human;
                }

                // Alpha editing is only enabled when the stored mode is Transparent, the same rule
                // RenderingModeSelectionChanged applies later.
                if (structureObject.StructurePropertiesPrefab.RenderingModeSelectIndex == StructureSettingProperties.StructureSettingRenderingMode.Transparent)
                {
                    IsEnabledAlphaValue = true;
                }
                IsInit = false;
            }
        }

        #region ComboBox 項目
        public Dictionary<StructureSettingProperties.StructureSettingRenderingMode, string> RenderingModeList
        {
            get => _renderingModeList;
            // Assigning a new list raises a notification for this property, which passes through
            // OnPropertyChanged. A second notification carries the enum type's name.
            set
            {
                SetProperty(ref _renderingModeList, value);
                OnPropertyChanged(nameof(StructureSettingProperties.StructureSettingRenderingMode));
            }
        }
        #endregion

        #region TextBlock 連完の場合ファイル名の表示,OpenFileはファイル名フルパス
        public string BaseMapPath
        {
            // Each read recomputes BaseMapPathShow from the stored name, the "Image" folder and
            // ObjectId. If the result differs, that assignment raises its own notification.
            get
            {
                BaseMapPathShow=Utilities.Utilities.getPathFromFileName(_baseMapPath, "Image", ObjectId);
                return _baseMapPath;
            }
            // The setter always raises a notification, even when the value is unchanged, so any
            // assignment outside IsInit triggers a send and save. The BaseMapPathShow update just
            // before it can trigger one more.
            set
            {
                _baseMapPath = value;
                BaseMapPathShow = Utilities.Utilities.getPathFromFileName(_baseMapPath, "Image", ObjectId);
                OnPropertyChanged();
            }
        }
        #endregion

        #region その他ロジックなどメソッド
        /// <summary>
        /// prop変更時処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Base handling always runs first, so bindings are refreshed even when the send and
            // save below are skipped.
            base.OnPropertyChanged(e);

            if (!IsInit)
            {
                //入力値チェック機能追加により、IDataErrorInfoインタフェースで使用するためDataAnnotationでバインド設定存在個所
                PropertyInfo? propertyInfo = typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName);
                if (propertyInfo != null)
                {
                    return;
                }

                //GridColorIdxはOnPropertyChangedを処理しない設定
                if (e.PropertyName.Equals(nameof(GridColorIdx)))
                {
                    return;
                }

                // Sending comes before saving. Both read the current view model values, so every
                // other property change pushes the whole settings set, not just the changed field.
                NotifyUnityToProperties(ObjectId);
                SaveChangeInfoExpand(ObjectId);
            }
        }

        /// <summary>
        /// ページがアクティブになったときの処理
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            //設定ページを閉じるメッセージの処理登録
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(
                this,
                MessageToken.SettingExpandPageClose,
                (o, m) => CheckCanbeClose(m));
        }

        /// <summary>
        /// ページが非アクティブになったときの処理
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            //設定ページを閉じるメッセージの処理解除
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }

        /// <summary>
        /// Language切替時のbindする項目のNotify処理を追加
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // The selection is captured before the list is replaced and written back afterwards,
            // so the chosen mode survives the new labels.
            StructureSettingProperties.StructureSettingRenderingMode structureSettingRenderingMode = RenderingModeSelectIndex;
            Dictionary<StructureSettingProperties.StructureSettingRenderingMode, string> renderingModeList = new()
            {
                { StructureSettingProperties.StructureSettingRenderingMode.Opaque, LanguageUtils.GetLanguageText(S_Structure_Opaque)},
                { StructureSettingProperties.StructureSettingRenderingMode.Transparent, LanguageUtils.GetLanguageText(S_Structure_Transparent) },
                { StructureSettingProperties.StructureSettingRenderingMode.Rear_Projection, LanguageUtils.GetLanguageText(S_Structure_RearProjection) },
            };
            RenderingModeList = renderingModeList;
            RenderingModeSelectIndex = structureSettingRenderingMode;
        }

        /// <summary>
        /// 設定ページ閉じるの処理
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            //対象のオブジェクト以外は処理しない
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            // This page has nothing to confirm before closing, so a matching request is always
            // allowed.
            message.Reply(true);
        }

        /// <summary>
        /// プロパティ設定のデフォルト値に更新する
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // IsInit stays raised through the whole load, so copying the stored values does not
            // send them back or save them again.
            IsInit = true;
            base.UpdateShowData(message);

            // This local lookup uses the ObjectId passed in the message and shadows the
            // structureObject field, which is not updated here.
            StructureObject structureObject = (StructureObject)MasterDataManager.Default.GetObject(message);
            if(structureObject is not null && structureObject.StructurePropertiesPrefab != null)
            {
                StructureProperties structureProperties = structureObject.StructurePropertiesPrefab;
                if (structureProperties != null)
                {
                    RenderingModeSelectIndex = structureProperties.RenderingModeSelectIndex;
                    IsEnabledBaseMap = structureProperties.IsEnabledBaseMap;
                    BaseMapPath = structureProperties.BaseMapPath;
                    Alpha = structureProperties.Alpha;
                    Metalic = structureProperties.Metalic;
                    Smoothness = structureProperties.Smoothness;
                    TilingX = structureProperties.TilingX;
                    TilingY = structureProperties.TilingY;
                    IsFlipH = structureProperties.IsFlipH;
                    IsFlipV = structureProperties.IsFlipV;
                    // Types without a branch, such as imported or default structures, keep the
                    // list they already have.
                    if (structureObject.StructureType == StructureTypes.Cube)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Cube;
                    }
                    else if (structureObject.StructureType == StructureTypes.Sphere)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Sphere;
                    }
                    else if (structureObject.StructureType == StructureTypes.Cylinder)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Cylinder;
                    }
                    else if (structureObject.StructureType == StructureTypes.Pyramid)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Pyramid;
                    }
                    else if (structureObject.StructureType == StructureTypes.Cone)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Cone;
                    }
                    else if (structureObject.StructureType == StructureTypes.Plane)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Plane;
                    }
                    else if (structureObject.StructureType == StructureTypes.Torus)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Torus;
                    }
                    else if (structureObject.StructureType == StructureTypes.Human)
                    {
                        WColorkItems = ColorkItem.WColorkItems_Human;
                    }
                    // The stored colour is mapped to a position in the list just chosen. The list
                    // must therefore be set before the index is computed.
                    GridColorIdx = Utilities.Utilities.ColorController(structureProperties.Color, WColorkItems);
                }
            }

            IsInit = false;
        }
        /// <summary>
        /// プロパティ設定の保存（Unityに通知する）
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityToProperties(string objID)
        {
            if(isUnitySend == true)
            {
                return;
            }

            StructureProperties structureProperties = new StructureProperties();
            structureProperties.RenderingModeSelectIndex = RenderingModeSelectIndex;
            // A plane always sends a base map, whatever the checkbox state, because its image is
            // its surface.
            if (structureObject.StructureType == StructureTypes.Plane)
            {
                structureProperties.IsEnabledBaseMap = true;
            }
            else
            {
                structureProperties.IsEnabledBaseMap = IsEnabledBaseMap;
            }
            // The \\?\ prefix is the Windows extended-length path form. It is applied to the
            // resolved display path, not to the stored file name.
            structureProperties.BaseMapPath = "\\\\?\\" + BaseMapPathShow;
            // Alpha goes through GetNumberFloat2 with 0 and is then cast to int, while the surface
            // and tiling values are passed with 3.
            structureProperties.Alpha = (int)Utilities.Utilities.GetNumberFloat2(Alpha, 0);
            structureProperties.Metalic = Utilities.Utilities.GetNumberFloat2(Metalic, 3);
            structureProperties.Smoothness = Utilities.Utilities.GetNumberFloat2(Smoothness, 3);
            structureProperties.TilingX = Utilities.Utilities.GetNumberFloat2(TilingX, 3);
            structureProperties.TilingY = Utilities.Utilities.GetNumberFloat2(TilingY, 3);
            structureProperties.IsFlipH = IsFlipH;
            structureProperties.IsFlipV = IsFlipV;
            //色を更新する
            if (GridColorIdx >= 0)
            {
                try
                {
                    var colorkItem = WColorkItems[GridColorIdx];
                    if (colorkItem != null && colorkItem.ItemColor is not null)
                    {
                        var wColor = colorkItem.ItemColor.Color;
                        structureProperties.Color = new IIAColor(wColor.R, wColor.G, wColor.B, wColor.A);
                        //WPFに通知
                        updateObjectMsg.UpdateStructurePrefabWpf(objID, structureProperties, (value) =>
                        {
                            structureProperties.BaseMapPath = BaseMapPath;
                        });
                    }
                    else
                    {
                        // A missing item or brush is turned into an exception that the catch below
                        // logs, so a bad colour slot does not escape to the binding.
                        throw new InvalidOperationException("StructureSettingPropertiesPageViewModel.cs NotifyUnityToProperties item.ItemColor is null");
                    }
                }
                catch (InvalidOperationException e1)
                {
                    LogUtils.Error(e1);
                }
            }

        }

        /// <summary>
        /// プロパティ設定の保存（本体データベースに）
        /// </summary>
        /// <param name="objID"></param>
        private void SaveChangeInfoExpand(string objID)
        {
            // The object is fetched again by id, so the save targets the current master data entry
            // rather than the cached field.
            StructureObject structureObject = (StructureObject)MasterDataManager.Default.GetObject(objID);
            if(structureObject == null)
            {
                return;
            }

            // The values are written straight onto the prefab's properties object. If it is null,
            // a fresh object is filled instead.
            StructureProperties structureProperties = structureObject.StructurePropertiesPrefab;
            if(structureProperties == null)
            {
                structureProperties = new StructureProperties();
            }
            structureProperties.RenderingModeSelectIndex = RenderingModeSelectIndex;

            if (structureObject.StructureType == StructureTypes.Plane)
            {
                structureProperties.IsEnabledBaseMap = true;
            }
            else
            {
                structureProperties.IsEnabledBaseMap = IsEnabledBaseMap;
            }
            // Unlike the message to the rendering side, storage keeps the unprefixed path and the
            // unrounded float values.
            structureProperties.BaseMapPath = BaseMapPath;
            structureProperties.Alpha = Alpha;
            structureProperties.Metalic = Metalic;
            structureProperties.Smoothness = Smoothness;
            structureProperties.TilingX = TilingX;
            structureProperties.TilingY = TilingY;
            structureProperties.IsFlipH = IsFlipH;
            structureProperties.IsFlipV = IsFlipV;
            //色を更新する
            if (GridColorIdx >= 0)
            {
                try
                {
                    var colorkItem = WColorkItems[GridColorIdx];
                    if (colorkItem != null && colorkItem.ItemColor is not null)
                    {
                        var wColor = colorkItem.ItemColor.Color;
                        structureProperties.Color = new IIAColor(wColor.R, wColor.G, wColor.B, wColor.A);
                    }
                    else
                    {
                        throw new InvalidOperationException("StructureSettingPropertiesPageViewModel.cs SaveChangeInfoExpand item.ItemColor is null");
                    }
                }
                catch (InvalidOperationException e1)
                {
                    LogUtils.Error(e1);
                }
            }
        }
        #endregion

        #region コマンド

        [RelayCommand]
        private void WColorkItemsChange(object obj)
        {
            // The cast comes before the null check; casting a null reference yields null, and the
            // obj != null test then stops processing.
            SelectionChangedEventArgs selectionChangedEvent = (SelectionChangedEventArgs)obj;
            if (obj != null && selectionChangedEvent.AddedItems.Count > 0)
            {
                // Only the "Other" entry opens the colour dialog. Picking any other entry goes
                // straight to sending and saving below.
                if ((selectionChangedEvent.AddedItems[0] as ColorkItem).ItemText.Equals("Other"))
                {
                    if (CommonGlobal.colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        var dr = CommonGlobal.colorDialog.Color;
                        ColorkItem colorkItem = new ColorkItem
                        {
                            ItemColor = new SolidColorBrush(Color.FromArgb(dr.A, dr.R, dr.G, dr.B))
                        };
                        // The first list entry normally has the colour #FFE05B52, and a custom
                        // colour is placed in front of it. Example: picking C on [A, B, Other]
                        // gives [C, A, B, Other]. Picking D next finds C at the front, replaces it
                        // and gives [D, A, B, Other], so at most one custom slot exists.
                        if (WColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                        {
                            WColorkItems.Insert(0, colorkItem);
                        }
                        else
                        {
                            WColorkItems.RemoveAt(0);
                            WColorkItems.Insert(0, colorkItem);
                        }
                        // The custom colour is always at index 0, so selecting index 0 selects it.
                        GridColorIdx = 0;
                    }
                    else if (selectionChangedEvent.RemovedItems.Count > 0)
                    {
                        ColorkItem colorkItem = selectionChangedEvent.RemovedItems[0] as ColorkItem;
                        GridColorIdx = (colorkItem != null) ? WColorkItems.IndexOf(colorkItem) : 0;
                    }
                    else
                    {
                        GridColorIdx = 0;
                    }
                }

                // Changes to GridColorIdx are filtered out in OnPropertyChanged, so this explicit
                // call is what sends and saves the colour picked in this handler.
                NotifyUnityToProperties(ObjectId);
                SaveChangeInfoExpand(ObjectId);
            }
        }

        [RelayCommand]
        public void ColorSelectionChanged()
        {
        }

        [RelayCommand]
        public void RenderingModeSelectionChanged()
        {
            // Only Transparent enables alpha editing. The flag change itself passes through
            // OnPropertyChanged and sends the current settings.
            if (RenderingModeSelectIndex == StructureSettingProperties.StructureSettingRenderingMode.Transparent)
            {
                IsEnabledAlphaValue = true;
            }
            else
            {
                IsEnabledAlphaValue = false;
            }
        }

        [RelayCommand]
        public void AreaSelect()
        {
            // After a true result, Apply is enabled and area selection disabled until Apply
            // succeeds. A false result leaves both buttons unchanged.
            updateObjectMsg.CreateStructureMeshAreaSelectWpf(ObjectId, true, (value) =>
            {
                if (value == true)
                {
                    IsEnabledApply = true;
                    IsEnabledAreaSelect= false;
                }
            });
        }

        [RelayCommand]
        public void Apply()
        {
            bool isOK = false;
            bool isDone = false;
            // Converted models go to Sim\Model under the project save folder, with the
            // extended-length prefix; the folder is created when missing.
            string modelPath = "\\\\?\\" + ProjectManager.GetInstance().SaveFolder + "\\Sim\\Model\\";
            try
            {
                if (!Directory.Exists(modelPath)) Directory.CreateDirectory(modelPath);
                // The progress dialog's worker loops until the conversion callback reports a result. The
                // work itself is sent to the UI dispatcher at Send priority, so it does not run on
                // the worker thread. If the callback is never called, the dialog never closes.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // Send is the highest dispatcher priority, so the conversion request is queued
                    // ahead of other UI work.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                        new Action(() =>
                        {
                            updateObjectMsg.UpdateStructureMeshAreaSelectWpf(ObjectId, modelPath, (value) =>
                            {
                                // On success the source model file is deleted and the prefab
                                // points at an .fbx with the same base name. Example: "part.stl"
                                // loses its last four characters and becomes "part.fbx". Files
                                // with other extensions are kept, and their path is left as it is.
                                if (value == true)
                                {
                                    var file = new FileInfo(Utilities.Utilities.getPathFromFileName(((StructureImport)structureObject.StructurePrefab).ModelFilePath, "Model",ObjectId));
                                    if (file.Extension.ToLower().Equals(".obj"))
                                    {
                                        file.Delete();
                                        ((StructureImport)structureObject.StructurePrefab).ModelFilePath = file.Name.Substring(0, file.Name.Length - 4) + ".fbx";
                                    }
                                    else if (file.Extension.ToLower().Equals(".dxf"))
                                    {
                                        file.Delete();
                                        ((StructureImport)structureObject.StructurePrefab).ModelFilePath = file.Name.Substring(0, file.Name.Length - 4) + ".fbx";
                                    }
                                    else if (file.Extension.ToLower().Equals(".stl"))
                                    {
                                        file.Delete();
                                        ((StructureImport)structureObject.StructurePrefab).ModelFilePath = file.Name.Substring(0, file.Name.Length - 4) + ".fbx";
                                    }
                                    IsEnabledApply = false;
                                    IsEnabledAreaSelect = true;
                                    isOK = true;
                                }
                                // isDone is set on every callback, success or not. That alone ends
                                // the wait loop below, and isOK records whether the conversion
                                // worked.
                                isDone = true;
                            });
                        }));
                    do
                    {
                        // Polling every 500 ms keeps the progress dialog open until the callback
                        // has run.
                        System.Threading.Thread.Sleep(500);
                    } while (isOK== false && isDone == false);
                },"","",false);
            }
            catch
            {
                // On an exception from this method, Apply stays enabled so the conversion can be
                // retried, and a file-write error is shown.
                IsEnabledApply = true;
                IsEnabledAreaSelect = false; 
                MessageBoxWindow.ShowErrorDialog(null,ErrorCode.C_FileWriteErrorCode);
            }
        }

        [RelayCommand]
        public void OpenFile()
        {
            try
            {
                //メニュー選択中フラグを立てる
                WindowsFocusService wfs =
                    App.GetService<IWindowsFocusService>() as WindowsFocusService;
                if (wfs is not null)
                {
                    wfs.SetIsMenu(true);
                }
                //OS画像ファイル選択ダイアログ表示
                string? fileName = Utilities.Utilities.OpenImageFile(CommonConstants.IntWidth8192, CommonConstants.IntHeight8192);
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The chosen image is copied into the object's "Image" folder, and the name
                    // returned by the copy becomes the base map path.
                    string? fileNamerename = Utilities.Utilities.CopyFileToDesc(fileName, "Image", ObjectId, CommonConstants.IntWidth8192, CommonConstants.IntHeight8192);
                    BaseMapPath = fileNamerename;
                }

                //メニュー選択中フラグを降ろす
                if (wfs is not null)
                {
                    wfs.SetIsMenu(false);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// BaseMapファイル表示処理
        /// </summary>
        [RelayCommand]
        public void OpenFile3D()
        {
            try
            {
                // The chosen model path is stored as is, without copying. The base map path holds
                // the model file for imported structures.
                string fileName= Utilities.Utilities.Open3DFile();
                if (!string.IsNullOrEmpty(fileName))
                {
                    BaseMapPath = fileName;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 色データ初期化処理
        /// </summary>
        [RelayCommand]
        public void InitColorData()
        {
            // A custom colour, detected by the first entry not being #FFE05B52, is removed, so the
            // list returns to its built-in entries.
            if (!WColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
            {
                WColorkItems.RemoveAt(0);
            }
            // The entry with colour #FFFFFFFF becomes the selection. If no entry has it,
            // GridColorIdx is left unchanged.
            var item = WColorkItems.FirstOrDefault(item => item.ItemColor.Color.ToString().Equals("#FFFFFFFF"));

            if (item != null)
            {
                GridColorIdx = WColorkItems.IndexOf(item);
            }
        }

        /// <summary>
        /// サーフェスオプションデータ初期化処理
        /// </summary>
        [RelayCommand]
        public void InitSurfaceOptionData()
        {
            // The generated setters only notify when a value changes. Any value already at its
            // default is silently moved to -1 here, so the default assignment below counts as a
            // change. Example: Alpha 255 becomes -1 quietly, then setting 255 notifies, sends and
            // saves.
            IsInit = true;
            if (Alpha == 255)
            {
                Alpha = -1;
            }
            if (Metalic == 0)
            {
                Metalic = -1;
            }
            if (Smoothness == 0)
            {
                Smoothness = -1;
            }
            if (TilingX == 1)
            {
                TilingX = -1;
            }
            if (TilingY == 1)
            {
                TilingY = -1;
            }
            IsInit = false;

            // Each assignment here is made with IsInit off, so every change sends and saves on its
            // own. A full reset therefore takes several rounds.
            RenderingModeSelectIndex = StructureSettingProperties.StructureSettingRenderingMode.Opaque;
            //構造物をマテリアル拡張の初期化
            IsEnabledBaseMap = false;
            BaseMapPath = "";
            Alpha = 255;
            Metalic = 0;
            Smoothness = 0;
            TilingX = 1;
            TilingY = 1;

        }
        /// <summary>
        /// コンテンツ設定データ初期化処理
        /// </summary>
        [RelayCommand]
        public void InitContentsSettingsData()
        {
            // With IsInit raised, the three resets change values without sending or saving on
            // their own.
            IsInit = true;
            BaseMapPath = "";
            IsFlipH = false;
            IsFlipV = false;

            IsInit = false;
            // One notification under a name no property uses lets OnPropertyChanged send and save
            // all three resets in a single round.
            OnPropertyChanged("InitContentsSettingsData");
        }
        #endregion
    }
}
