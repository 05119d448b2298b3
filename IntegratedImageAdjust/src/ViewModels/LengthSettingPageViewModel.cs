/*
 * Backs a settings page for length units, movement step sizes, 3D simulation brightness and
 * visibility, and the mouse control mode and orbit pivot of the 3D view. The constructor loads
 * stored values from GlobalSettingModeService when length settings exist there, otherwise it uses
 * fixed defaults, and then builds every option list. Choosing a length unit rebuilds the step-size
 * labels from the UnitToOptions table. Choosing a mouse mode rebuilds a two-column table of
 * commands and key combinations from the KeyShortcutUtils groups through ToShortcutText.
 * NeedUpdateLangText re-reads all localized texts and rebuilds the same lists, so labels follow a
 * language change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoLio.Enumeration;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 長さ設定ページのViewModelクラス
    /// </summary>
    public partial class LengthSettingPageViewModel : BasePageViewModel
    {
        #region プロパティ
        /// <summary>
        /// Display names for each length unit, read through LanguageUtils once when the object is
        /// created. NeedUpdateLangText replaces the whole dictionary with freshly translated texts.
        /// </summary>
        private Dictionary<ApplicationSettingTypes.LengthTypes, string> _lengthItemSource = new()
        {
            {ApplicationSettingTypes.LengthTypes.Meter, LanguageUtils.GetLanguageText("CS_SIM_Unit_m")},
            {ApplicationSettingTypes.LengthTypes.Millimeters, LanguageUtils.GetLanguageText("CS_SIM_Unit_mm")},
            {ApplicationSettingTypes.LengthTypes.Inches, LanguageUtils.GetLanguageText("CS_SIM_Unit_Inches")},
            {ApplicationSettingTypes.LengthTypes.FeetInches, LanguageUtils.GetLanguageText("CS_SIM_Unit_FeetInches")},
        };

        /// <summary>
        /// 長さ表記の選択肢のリスト
        /// </summary>
        public Dictionary<ApplicationSettingTypes.LengthTypes, string> LengthItemSource
        {
            get => _lengthItemSource;
            set
            {
                SetProperty(ref _lengthItemSource, value);
                // Raising LengthType after the dictionary is replaced lets a selector bound to
                // both match its selected key against the new items again, so the chosen unit
                // stays selected after a language switch.
                OnPropertyChanged(nameof(LengthType));
            }
        }

        /// <summary>
        /// The constructor writes this field directly, which bypasses the setter and its rebuild.
        /// UpdateStepSizeSources is then called once after all fields are loaded.
        /// </summary>
        private ApplicationSettingTypes.LengthTypes _lengthType;

        /// <summary>
        /// Step-size labels per length unit, indexed by the integer value of a StepSizeTypes
        /// member. Metric units share millimetre labels and inch-based units share inch labels.
        /// Each array has three entries, so only step values 0 to 2 resolve.
        /// </summary>
        public static Dictionary<ApplicationSettingTypes.LengthTypes, string[]> UnitToOptions = new()
        {
            {ApplicationSettingTypes.LengthTypes.Meter, new[] {"1mm", "10mm", "100mm"}},
            {ApplicationSettingTypes.LengthTypes.Millimeters, new[] {"1mm", "10mm", "100mm"}},
            {ApplicationSettingTypes.LengthTypes.Inches, new[] {"0.1inch", "1inch", "10inch"}},
            {ApplicationSettingTypes.LengthTypes.FeetInches, new[] {"0.1inch", "1inch", "10inch"}},
        };

        /// <summary>
        /// 長さ表記
        /// </summary>
        public ApplicationSettingTypes.LengthTypes LengthType
        {
            get => _lengthType;
            set
            {
                SetProperty(ref _lengthType, value);
                // The step labels are rebuilt on every assignment, whether or not SetProperty
                // reports a change. For example, switching to Inches turns the labels from
                // 1mm/10mm/100mm into 0.1inch/1inch/10inch.
                UpdateStepSizeSources();
            }
        }
        
        /// <summary>
        /// シミュレーション設定(3次元)のProBrightness
        /// </summary>
        private double _simProBrightness;

        /// <summary>
        /// シミュレーション設定(3次元)のProBrightness取得
        /// </summary>
        public double SimProBrightness
        {
            get => _simProBrightness;
            set => SetProperty(ref _simProBrightness, value);
        }
        /// <summary>
        /// 半透明物IsHide3DSim
        /// </summary>
        private bool _isHide3DSim;
        /// <summary>
        /// 半透明物IsHide3DSim
        /// </summary>
        public bool IsHide3DSim
        {
            get => _isHide3DSim;
            set => SetProperty(ref _isHide3DSim, value);
        }

        /// <summary>
        /// 移動量の選択肢のリソース
        /// </summary>
        private Dictionary<ApplicationSettingTypes.StepSizeTypes, string> _stepSizeTypeSource;

        /// <summary>
        /// 移動量の選択肢のリソースの取得・セット
        /// </summary>
        public Dictionary<ApplicationSettingTypes.StepSizeTypes, string> StepSizeTypeSource
        {
            get => _stepSizeTypeSource;
            set
            {
                SetProperty(ref _stepSizeTypeSource, value);
                // Notifying StepSizeType after the source is swapped lets a bound selector pick
                // the current step again from the new dictionary. The step value itself is kept
                // when the unit changes.
                OnPropertyChanged(nameof(StepSizeType));
            }
        }

        /// <summary>
        /// 移動量表記ごとに移動量の表記を返す
        /// </summary>
        /// <param name="stepSizeType"></param>
        /// <returns></returns>
        private string GetStepWordsByLengthTypesAndStepSizes(ApplicationSettingTypes.StepSizeTypes stepSizeType)
        {
            // Looks up the unit's label array and indexes it by the enum's integer value. A
            // LengthType missing from UnitToOptions throws KeyNotFoundException, and an integer
            // value outside 0 to 2 throws IndexOutOfRangeException.
            return UnitToOptions[LengthType][(int)stepSizeType];
        }

        /// <summary>
        /// 移動量
        /// </summary>
        private ApplicationSettingTypes.StepSizeTypes _stepSizeType;

        /// <summary>
        /// 移動量の取得・セット
        /// </summary>
        public ApplicationSettingTypes.StepSizeTypes StepSizeType
        {
            get => _stepSizeType;
            set => SetProperty(ref _stepSizeType, value);
        }

        /// <summary>
        /// マウス操作モード
        /// </summary>
        private int _mouseShortcutType;

        /// <summary>
        /// マウス操作モードの取得・セット
        /// </summary>
        public int MouseShortcutType
        {
            get => _mouseShortcutType;
            set => SetProperty(ref _mouseShortcutType, value);
        }

        /// <summary>
        /// マウス操作モードの選択肢
        /// </summary>
        [ObservableProperty] private ObservableCollection<KeyValuePair<int, string>> _mouseShortcutTypeList = new();

        /// <summary>
        /// Used as the index into KeyShortcutUtils.AllKeyShortcutsGroups when the shortcut table is
        /// built.
        /// </summary>
        private int _selectedMouseModeIndex;

        /// <summary>
        /// 現在使用されているマウス操作モードのインデックスを取得・セットします。
        /// </summary>

        public int SelectedMouseModeIndex
        {
            get => _selectedMouseModeIndex;
            set
            {
                SetProperty(ref _selectedMouseModeIndex, value);
                // Every assignment, including the restore in UpdateShortcutSources, rebuilds
                // MouseShortcutItemSource from the group at this index.
                UpdateMouseConfigsPageSetting(value);
            }
        }

        /// <summary>
        /// Rows shown in the shortcut table. UpdateMouseConfigsPageSetting clears and refills the
        /// same collection instance rather than replacing it.
        /// </summary>
        [ObservableProperty] private ObservableCollection<MouseConfigsPageSetting> _mouseShortcutItemSource = new();

        /// <summary>
        /// 軌道半径
        /// </summary>
        private int _orbitType;

        /// <summary>
        /// 軌道半径の取得・セット
        /// </summary>
        public int OrbitType
        {
            get => _orbitType;
            set => SetProperty(ref _orbitType, value);
        }

        /// <summary>
        /// 回転中心の選択肢(KeyValuePair(回転中心インデックス、表示名))
        /// </summary>
        [ObservableProperty] private ObservableCollection<KeyValuePair<int, string>> _orbitTypeList = new();

        /// <summary>
        /// 軌道半径の選択肢のインデックス取得・セット
        /// </summary>
        private int _selectedOrbitIndex;

        /// <summary>
        /// 軌道半径の選択肢のインデックス取得・セット
        /// </summary>
        public int SelectedOrbitIndex
        {
            get => _selectedOrbitIndex;
            // Unlike the mouse mode, changing the orbit index triggers no rebuild.
            set => SetProperty(ref _selectedOrbitIndex, value);
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LengthSettingPageViewModel()
        {
            // Only the length settings object is checked for null. When it exists, the shortcut
            // and 3D simulation values are read from the same GlobalSettingModes instance.
            if (GlobalSettingModeService.Instance.GlobalSettingModes?.LengthSettingDatas is not null)
            {

                // Stored values are cast to the enums without range checks. A unit or step outside
                // the option tables therefore surfaces as an exception in UpdateStepSizeSources
                // below.
                _lengthType =
                    (ApplicationSettingTypes.LengthTypes)GlobalSettingModeService.Instance.GlobalSettingModes
                        .LengthSettingDatas.LengthType;
                _stepSizeType =
                    (ApplicationSettingTypes.StepSizeTypes)GlobalSettingModeService.Instance.GlobalSettingModes
                        .LengthSettingDatas.StepSizeType;
                _selectedMouseModeIndex = GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas
                    .SelectedMouseModeIndex;
                _selectedOrbitIndex = GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas
                    .SelectedOrbitIndex;

                _simProBrightness = GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas
                    .ProBrightness;
                _isHide3DSim =
                    GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.IsHide3DSim;
            }
            else
            {
                // Defaults used when no stored length settings exist: metres, the fine step, the
                // first mouse mode and orbit entry, brightness 100 and IsHide3DSim off.
                _lengthType = ApplicationSettingTypes.LengthTypes.Meter;
                _stepSizeType = ApplicationSettingTypes.StepSizeTypes.Fine;
                _selectedMouseModeIndex = 0;
                _selectedOrbitIndex = 0;
                _simProBrightness = 100;
                _isHide3DSim = false;
            }

            // The rebuilds run after every field is set, because each reads those fields.
            // UpdateShortcutSources also reassigns SelectedMouseModeIndex, and that setter
            // rebuilds the shortcut table a second time.
            UpdateStepSizeSources();
            UpdateMouseConfigsPageSetting(_selectedMouseModeIndex);
            UpdateShortcutSources();
        }

        /// <summary>
        /// 表示言語変更時・フォーカスを得たときにソースを更新
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // Assigning through the property, not the field, raises change notifications for both
            // LengthItemSource and LengthType.
            LengthItemSource = new Dictionary<ApplicationSettingTypes.LengthTypes, string>()
            {
                {ApplicationSettingTypes.LengthTypes.Meter, LanguageUtils.GetLanguageText("CS_SIM_Unit_m")},
                {ApplicationSettingTypes.LengthTypes.Millimeters, LanguageUtils.GetLanguageText("CS_SIM_Unit_mm")},
                {ApplicationSettingTypes.LengthTypes.Inches, LanguageUtils.GetLanguageText("CS_SIM_Unit_Inches")},
                {ApplicationSettingTypes.LengthTypes.FeetInches, LanguageUtils.GetLanguageText("CS_SIM_Unit_FeetInches")},
            };
            // The shortcut command names and mode names also come from LanguageUtils, so they are
            // rebuilt in the same order as in the constructor.
            UpdateStepSizeSources();
            UpdateMouseConfigsPageSetting(_selectedMouseModeIndex);
            UpdateShortcutSources();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 移動量選択肢ソースを更新
        /// </summary>
        private void UpdateStepSizeSources()
        {
            // A new dictionary is assigned instead of editing the old one, so the property setter
            // raises notifications for the source and for StepSizeType. Only Fine, Medium and
            // Coarse are listed.
            StepSizeTypeSource = new Dictionary<ApplicationSettingTypes.StepSizeTypes, string>()
                {
                    {
                        ApplicationSettingTypes.StepSizeTypes.Fine,
                        GetStepWordsByLengthTypesAndStepSizes(ApplicationSettingTypes.StepSizeTypes.Fine)
                    },
                    {
                        ApplicationSettingTypes.StepSizeTypes.Medium,
                        GetStepWordsByLengthTypesAndStepSizes(ApplicationSettingTypes.StepSizeTypes.Medium)
                    },
                    {
                        ApplicationSettingTypes.StepSizeTypes.Coarse,
                        GetStepWordsByLengthTypesAndStepSizes(ApplicationSettingTypes.StepSizeTypes.Coarse)
                    }
                };
        }
        /// <summary>
        /// シミュレーション3D画面操作のソースを更新
        /// </summary>
        private void UpdateShortcutSources()
        {
            // The current index is saved before the list is cleared and written back after
            // refilling. This way the selection ends at its previous value, whatever a bound
            // selector reports while the list is empty.
            int mouseIndex = SelectedMouseModeIndex;
            // マウス操作モードの項目を更新
            MouseShortcutTypeList.Clear();
            // Keys are 0 to 2 in order, so each entry's key equals its position in the list.
            MouseShortcutTypeList.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("GL_Default")));
            MouseShortcutTypeList.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("CS_SIM_Mouse_Mode_E3BM")));
            MouseShortcutTypeList.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("CS_SIM_Mouse_Mode_CAD")));
            // Reassigning through the property also rebuilds the shortcut table for this mode via
            // the setter.
            SelectedMouseModeIndex = mouseIndex;
            // 軌道半径の項目を更新
            int orbitIndex = SelectedOrbitIndex;
            // Follows the same save, clear, refill and restore pattern as the mouse modes. The
            // orbit setter has no side effect, so this only reapplies the selection.
            OrbitTypeList.Clear();
            OrbitTypeList.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("CS_SIM_Orbit_Pivot_Object_Start")));
            OrbitTypeList.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("CS_SIM_Orbit_Pivot_Camera_Target")));
            OrbitTypeList.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("CS_SIM_Orbit_Pivot_Selection_Center")));
            SelectedOrbitIndex = orbitIndex;
        }

        /// <summary>
        /// マウス操作モード変更時のイベント
        /// </summary>
        /// <param name="selectedMouseModeIndex"></param>
        public void UpdateMouseConfigsPageSetting(int selectedMouseModeIndex)
        {
            // Returns without changing the current table when the group list is null or has fewer
            // than five groups, or when the index is negative.
            if (KeyShortcutUtils.AllKeyShortcutsGroups == null || KeyShortcutUtils.AllKeyShortcutsGroups.Count < 5)
            {
                return;
            }
            if (selectedMouseModeIndex < 0)
            {
                return;
            }
            // The table is cleared only after both checks pass, so an early return keeps the
            // previous rows.
            MouseShortcutItemSource.Clear();
            var selectedItem = KeyShortcutUtils.AllKeyShortcutsGroups[selectedMouseModeIndex];
            List<ShortcutDisplayItem> groupedItems = ToShortcutText(selectedItem);
            List<ShortcutDisplayItem> leftItems = new();
            List<ShortcutDisplayItem> rightItems = new();
            // The first five display items fill the left column and all the rest fill the right
            // one. With 7 items there are 5 left and 2 right, giving 5 rows: rows 0 and 1 have
            // both sides and rows 2 to 4 leave the second pair empty. With 12 items there are 5
            // left and 7 right, giving 7 rows, and the last two have only a right side.
            leftItems = groupedItems.Take(5).ToList();
            rightItems = groupedItems.Skip(5).ToList();
            // The row count is the length of the longer column, so an empty group yields an empty
            // table.
            int maxItems = Math.Max(leftItems.Count, rightItems.Count);
            for (int i = 0; i < maxItems; i++)
            {
                MouseConfigsPageSetting np = new();
                // The bounds checks leave the empty-string defaults of MouseConfigsPageSetting in
                // the shorter column.
                if (i < leftItems.Count)
                {
                    np.FirstCommandName = leftItems[i].CommandName;
                    np.FirstKeyName = leftItems[i].ShortCutName;
                }
                if (i < rightItems.Count)
                {
                    np.SecondCommandName = rightItems[i].CommandName;
                    np.SecondKeyName = rightItems[i].ShortCutName;
                }
                MouseShortcutItemSource.Add(np);
            }
            return;
        }

        /// <summary>
        /// ShortcutsGroupをDisplayItemsに変換して返す
        /// </summary>
        /// <param name="selectedKeyShortcutList"></param>
        /// <returns></returns>
        public List<ShortcutDisplayItem> ToShortcutText(KeyShortcutsGroup selectedKeyShortcutList)
        {
            // A null group or null shortcut list gives an empty list, which
            // UpdateMouseConfigsPageSetting turns into an empty table.
            if (selectedKeyShortcutList == null || selectedKeyShortcutList.Shortcuts == null)
            {
                return new List<ShortcutDisplayItem>();
            }
            // 操作名 (Action) ごとに KeyShortcut をグループ化
            Dictionary<InputActionTypes, List<KeyShortcut>> groupedByAction = new();

            // Collects shortcuts by Action, so every input bound to the same action becomes one
            // display item. Within a group, shortcuts keep their order from the list.
            foreach (var shortcut in selectedKeyShortcutList.Shortcuts)
            {
                if (!groupedByAction.ContainsKey(shortcut.Action))
                {
                    groupedByAction[shortcut.Action] = new List<KeyShortcut>();
                }
                groupedByAction[shortcut.Action].Add(shortcut);
            }

            // 新方式での表示名を格納するリスト
            List<ShortcutDisplayItem> displayItems = new();

            // Each action produces one display item. It holds the translated command name from
            // LanTextDic and all of that action's combinations joined with " / ", so two bindings
            // A and B show as "A / B".
            foreach (var actionGroup in groupedByAction.Values)
            {
                // The group's first shortcut supplies the action used for the command name. All
                // entries share that action, and no group is empty because each is created
                // together with its first shortcut.
                var firstShortcut = actionGroup[0];
                List<string> shortcutDisplayNames = new();

                foreach (var shortcut in actionGroup)
                {
                    var input = shortcut.Input;

                    // --- (1) Modifier の結合 ---
                    List<string> modifiersText = new();
                    if (input.Modifiers != null)
                    {
                        foreach (ModifierKeys mod in input.Modifiers)
                        {
                            // None is skipped, and so is a known modifier mapped to a null or
                            // empty string. A modifier absent from KeyShortcutUtils.ModifierKey
                            // adds an empty entry instead.
                            if (mod != ModifierKeys.None)
                            {
                                if (KeyShortcutUtils.ModifierKey.TryGetValue(mod, out string modKeyString))
                                {
                                    if (!string.IsNullOrEmpty(modKeyString))
                                        modifiersText.Add(modKeyString); // Ctrl, Shift, Alt
                                }
                                else
                                {
                                    // The empty entry still counts in the join. If Ctrl maps to
                                    // "Ctrl" and one unknown modifier follows, the result is
                                    // "Ctrl+". An unknown modifier alone joins to an empty string
                                    // and is treated as no modifier.
                                    modifiersText.Add(""); // 未知の修飾キー
                                }
                            }
                        }
                    }
                    string comboModifiers = "";
                    if (modifiersText.Count > 0)
                    {
                        comboModifiers = string.Join("+", modifiersText);
                    }

                    // --- (2) MouseSource の表記 ---
                    string mouseButton = "";
                    // Each lookup leaves its text empty when the value has no entry in the
                    // KeyShortcutUtils table.
                    if (KeyShortcutUtils.MouseButtonType.TryGetValue(input.MouseSource, out var mButton))
                    {
                        mouseButton = mButton;
                    }// 例: "左ボタン", "右ボタン", "中ボタン", "左上側ボタン", "左下側ボタン" など

                    // --- (3) OperationType の表記 ---
                    string operationTypeStr = "";
                    if (KeyShortcutUtils.OperationType.TryGetValue(input.OperationType, out var operationPressStr))
                    {
                        operationTypeStr = operationPressStr;
                    } // 例: "押下時", "上下移動", "左右回転" など

                    // --- (4) Keyboard の表記 ---
                    string keyboardAction = "";
                    if (KeyShortcutUtils.KeyboardKeyType.TryGetValue(input.KeyboardKey, out var kbAction))
                    {
                        keyboardAction = kbAction;
                    } // 例: "Tabキー", "スペースキー", "エンターキー" など

                    // --- (5) 動作表示のロジック ---
                    string operationDisplay = "";
                    // The order of preference is keyboard text, then operation type, then mouse
                    // button, so only one input kind is shown per shortcut. An operation type that
                    // is not None but has no text gives an empty display even when a mouse button
                    // is set.
                    if (!string.IsNullOrEmpty(keyboardAction))
                    {
                        // → キーボード入力が設定されている場合
                        operationDisplay = keyboardAction;
                    }
                    else if (input.OperationType != OperationTypes.None)
                    {
                        // ソフトウェア入力が設定されている場合
                        operationDisplay = operationTypeStr;
                    }
                    else if (input.MouseSource != MouseButtonTypes.None)
                    {
                        // → マウス入力が設定されている場合
                        operationDisplay = mouseButton;
                    }

                    // --- (6) 組み合わせのキー名を作る ---
                    string thisComboName = "";
                    // Modifiers "Ctrl" and "Shift" with a left-button display give "Ctrl+Shift+"
                    // followed by the button text. With no modifier text the display stands alone.
                    // With modifiers but an empty display, the name ends in a trailing plus sign.
                    if (string.IsNullOrEmpty(comboModifiers))
                    {
                        thisComboName = operationDisplay;
                    }
                    else
                    {
                        thisComboName = (comboModifiers ?? "") + "+" + (operationDisplay ?? "");
                    }


                    // 追加
                    shortcutDisplayNames.Add(thisComboName);
                }

                // ここで同じ操作名を複数表示する時は区切る
                string groupedShortcutText = string.Join(" / ", shortcutDisplayNames);

                // ★表示項目に追加
                displayItems.Add(new ShortcutDisplayItem
                {
                    CommandName = LanguageUtils.GetLanguageText(KeyShortcutUtils.LanTextDic[firstShortcut.Action]), // 共通の操作名
                    ShortCutName = groupedShortcutText     // ショートカットキー表記
                });
            }
            return displayItems;
        }

        #endregion
    }

    public partial class MouseConfigsPageSetting : ObservableRecipient
    {
        /// <summary>
        /// These fields form one table row. The first pair holds an item from the first five
        /// display items and the second pair holds one from the rest. The generated properties
        /// default to empty strings, which is what an unused side shows.
        /// </summary>
        [ObservableProperty] public string _firstCommandName = string.Empty;
        [ObservableProperty] public string _firstKeyName = string.Empty;
        [ObservableProperty] public string _secondCommandName = string.Empty;
        [ObservableProperty] public string _secondKeyName = string.Empty;
    }
}
