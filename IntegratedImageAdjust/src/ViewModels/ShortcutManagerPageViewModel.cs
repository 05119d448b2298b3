/*
 * Builds the rows of a two-column shortcut reference page from the shortcut group with the highest
 * key in KeyShortcutUtils.AllKeyShortcutsGroups. UpdateKeyConfigsPageSetting sorts that group's
 * shortcuts into buckets by TitleGroup. ToShortcutText turns each bucket into one display item per
 * action, with a localized command name and the action's key combinations as text. Each of four
 * known buckets is then split at a fixed index into a left and a right column and written into its
 * own observable collection. The constructor runs this once, and NeedUpdateLangText runs it again,
 * because command names are translated only when the rows are built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;
using LorviZa.Model;
using System.Windows.Input;
using LorviZa.ViewModels.Common;
using System.Collections.ObjectModel;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class ShortcutManagerPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Bucket name for shortcuts whose TitleGroup is null, empty or whitespace. The
        /// row-building switch matches only four other names, so shortcuts in this bucket produce
        /// no row.
        /// </summary>
        const string DefaultTitleGroup = "General";

        /// <summary>
        /// The generated properties (ShortcutItem, ViewControlsItemSource and so on) are what a
        /// view binds to. The row collections are cleared and refilled in place rather than
        /// replaced, so a bound view keeps the same instance.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Model.KeyShortcut> _shortcutItem = new();
        [ObservableProperty]
        private ObservableCollection<KeyConfigsViewControlsPageSetting> _viewControlsItemSource = new();

        [ObservableProperty]
        private ObservableCollection<KeyConfigsEditPageSetting> _editItemSource = new();

        [ObservableProperty]
        private ObservableCollection<KeyConfigsTransformControlsPageSetting> _transformItemSource = new();

        [ObservableProperty]
        private ObservableCollection<KeyConfigsUtilitiesPageSetting> _utilitiesItemSource = new();
        /// <summary>
        /// Set by InitData to the group with the highest key. UpdateKeyConfigsPageSetting looks
        /// that group up again on its own and does not read this field.
        /// </summary>
        public KeyShortcutsGroup selectedKeyShortcutGroup = new KeyShortcutsGroup();
        /// <summary>
        /// Rows are filled at construction, so AllKeyShortcutsGroups must already be loaded when
        /// the view model is created.
        /// </summary>
        public ShortcutManagerPageViewModel()
        {
            InitData();
        }


        /// <summary>
        /// Command names are resolved through LanguageUtils at build time, so after a language
        /// switch the rows must be rebuilt to show the new text.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            UpdateKeyConfigsPageSetting();
        }
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Needs AllKeyShortcutsGroups to be non-null with at least one entry: Max on an empty key
        /// set throws before the guard in UpdateKeyConfigsPageSetting is reached.
        /// </summary>
        public void InitData()
        {
            // 取得最高權限角色
            int maxRole = KeyShortcutUtils.AllKeyShortcutsGroups.Keys.Max();
            selectedKeyShortcutGroup = KeyShortcutUtils.AllKeyShortcutsGroups[maxRole];


            UpdateKeyConfigsPageSetting();
        }
        /// <summary>
        /// Rebuilds all four row collections from the highest-keyed group. The steps are: bucket by
        /// TitleGroup, format each bucket, then split each known bucket into two columns.
        /// </summary>
        public void UpdateKeyConfigsPageSetting()
        {
            // With fewer than five role entries the method returns before clearing anything, so
            // rows from an earlier build stay on screen.
            if (KeyShortcutUtils.AllKeyShortcutsGroups == null || KeyShortcutUtils.AllKeyShortcutsGroups.Count < 5)
            {
                return;
            }

            // Clearing comes before the rebuild; without it, every language change would append a
            // second copy of every row.
            ViewControlsItemSource.Clear();
            EditItemSource.Clear();
            TransformItemSource.Clear();
            UtilitiesItemSource.Clear();

            int maxRole = KeyShortcutUtils.AllKeyShortcutsGroups.Keys.Max();
            var groupToDraw = KeyShortcutUtils.AllKeyShortcutsGroups[maxRole];

            var shortcutsByGroup = new Dictionary<string, KeyShortcutsGroup>();

            // Shortcuts keep their enumeration order inside a bucket. That order reaches
            // ToShortcutText, which decides which action lands in the left or right column.
            foreach (var shortCut in groupToDraw.Shortcuts)
            {
                string titleGroup = string.IsNullOrWhiteSpace(shortCut.TitleGroup) ? DefaultTitleGroup : shortCut.TitleGroup;
                if (!shortcutsByGroup.ContainsKey(titleGroup))
                {
                    shortcutsByGroup[titleGroup] = new KeyShortcutsGroup();
                }

                // 將每個快捷鍵加入到適當的組中
                shortcutsByGroup[titleGroup].Shortcuts.Add(shortCut);
            }

            // Maps each bucket name to its formatted items, one per distinct action in that
            // bucket.
            Dictionary<string, List<ShortcutDisplayItem>> allShortcutItem = new Dictionary<string, List<ShortcutDisplayItem>>();


            // 輸出每個組內的快捷鍵
            foreach (var groupEntry in shortcutsByGroup)
            {
                string groupName = groupEntry.Key;
                KeyShortcutsGroup group = groupEntry.Value;

                // 加入到字典
                allShortcutItem[groupName] = ToShortcutText(group);
            }

            // Bucket names are compared exactly and are case-sensitive. Any name other than the
            // four below, including the default bucket, is skipped.
            foreach (var shortcutModelItem in allShortcutItem)
            {
                if (shortcutModelItem.Key == "ViewControls")
                {
                    List<ShortcutDisplayItem> leftColumn = new List<ShortcutDisplayItem>();
                    List<ShortcutDisplayItem> rightColumn = new List<ShortcutDisplayItem>();

                    // 將索引為 0-7 的項目放在前面
                    leftColumn = shortcutModelItem.Value.Take(8).ToList();

                    // 將索引為 8以後 的項目放在後面
                    rightColumn = shortcutModelItem.Value.Skip(8).ToList();

                    // The row count is the longer column. With 20 items, left has 8 and right has
                    // 12, so 12 rows are built and rows 8 to 11 leave their first-column fields as
                    // empty strings.
                    int maxCount = Math.Max(leftColumn.Count, rightColumn.Count);

                    for (int i = 0; i < maxCount; i++)
                    {
                        KeyConfigsViewControlsPageSetting keyConfigsPage = new KeyConfigsViewControlsPageSetting();

                        // 左列（前面）
                        if (i < leftColumn.Count)
                        {
                            keyConfigsPage.FirstViewControlsCommandName = leftColumn[i].CommandName;
                            keyConfigsPage.FirstViewControlsShortCutName = leftColumn[i].ShortCutName;
                        }

                        // 右列（後面）
                        if (i < rightColumn.Count)
                        {
                            keyConfigsPage.SecondViewControlsCommandName = rightColumn[i].CommandName;
                            keyConfigsPage.SecondViewControlsShortCutName = rightColumn[i].ShortCutName;
                        }

                        ViewControlsItemSource.Add(keyConfigsPage);
                    }
                }
                if (shortcutModelItem.Key == "Edit")
                {
                    List<ShortcutDisplayItem> leftColumn = new List<ShortcutDisplayItem>();
                    List<ShortcutDisplayItem> rightColumn = new List<ShortcutDisplayItem>();

                    // 將索引為 0-5 的項目放在前面
                    leftColumn = shortcutModelItem.Value.Take(6).ToList();

                    // 將索引為 6以後 的項目放在後面
                    rightColumn = shortcutModelItem.Value.Skip(6).ToList();

                    int maxCount = Math.Max(leftColumn.Count, rightColumn.Count);

                    for (int i = 0; i < maxCount; i++)
                    {
                        KeyConfigsEditPageSetting keyConfigsPage = new KeyConfigsEditPageSetting();

                        // 左列（前面）
                        if (i < leftColumn.Count)
                        {
                            keyConfigsPage.FirstEditCommandName = leftColumn[i].CommandName;
                            keyConfigsPage.FirstEditCommandShortCutName = leftColumn[i].ShortCutName;
                        }

                        // 右列（後面）
                        if (i < rightColumn.Count)
                        {
                            keyConfigsPage.SecondEditCommandName = rightColumn[i].CommandName;
                            keyConfigsPage.SecondEditCommandShortCutName = rightColumn[i].ShortCutName;
                        }

                        EditItemSource.Add(keyConfigsPage);
                    }
                }

                if (shortcutModelItem.Key == "TransformControls")
                {
                    List<ShortcutDisplayItem> leftColumn = new List<ShortcutDisplayItem>();
                    List<ShortcutDisplayItem> rightColumn = new List<ShortcutDisplayItem>();

                    // 將索引為 0-3 的項目放在前面
                    leftColumn = shortcutModelItem.Value.Take(4).ToList();

                    // 將索引為 4以後 的項目放在後面
                    rightColumn = shortcutModelItem.Value.Skip(4).ToList();

                    int maxCount = Math.Max(leftColumn.Count, rightColumn.Count);

                    for (int i = 0; i < maxCount; i++)
                    {
                        KeyConfigsTransformControlsPageSetting keyConfigsPage = new KeyConfigsTransformControlsPageSetting();

                        // 左列（前面）
                        if (i < leftColumn.Count)
                        {
                            keyConfigsPage.FirstTransformControlsCommandName = leftColumn[i].CommandName;
                            keyConfigsPage.FirstTransformControlsShortCutName = leftColumn[i].ShortCutName;
                        }

                        // 右列（後面）
                        if (i < rightColumn.Count)
                        {
                            keyConfigsPage.SecondTransformControlsCommandName = rightColumn[i].CommandName;
                            keyConfigsPage.SecondTransformControlsShortCutName = rightColumn[i].ShortCutName;
                        }

                        TransformItemSource.Add(keyConfigsPage);
                    }
                }

                if (shortcutModelItem.Key == "Utilities")
                {
                    List<ShortcutDisplayItem> leftColumn = new List<ShortcutDisplayItem>();
                    List<ShortcutDisplayItem> rightColumn = new List<ShortcutDisplayItem>();

                    // 將索引為 0-1 的項目放在前面
                    leftColumn = shortcutModelItem.Value.Take(2).ToList();

                    // 將索引為 2以後 的項目放在後面
                    rightColumn = shortcutModelItem.Value.Skip(2).ToList();

                    int maxCount = Math.Max(leftColumn.Count, rightColumn.Count);

                    for (int i = 0; i < maxCount; i++)
                    {
                        KeyConfigsUtilitiesPageSetting keyConfigsPage = new KeyConfigsUtilitiesPageSetting();

                        // 左列（前面）
                        if (i < leftColumn.Count)
                        {
                            keyConfigsPage.FirstUtilitiesCommandName = leftColumn[i].CommandName;
                            keyConfigsPage.FirstUtilitiesShortCutName = leftColumn[i].ShortCutName;
                        }

                        // 右列（後面）
                        if (i < rightColumn.Count)
                        {
                            keyConfigsPage.SecondUtilitiesCommandName = rightColumn[i].CommandName;
                            keyConfigsPage.SecondUtilitiesShortCutName = rightColumn[i].ShortCutName;
                        }

                        UtilitiesItemSource.Add(keyConfigsPage);
                    }
                }
            }
        }

        /// <summary>
        /// Produces one display item per distinct Action in the group. The item's text joins every
        /// combination bound to that action with " / ". A null group or a null Shortcuts list
        /// yields an empty list.
        /// </summary>
        public List<ShortcutDisplayItem> ToShortcutText(KeyShortcutsGroup selectedKeyShortcutList)
        {
            if (selectedKeyShortcutList == null || selectedKeyShortcutList.Shortcuts == null)
            {
                return new List<ShortcutDisplayItem>();
            }

            // 根據 Action 分組
            var shortcutsByAction = new Dictionary<InputActionTypes, List<KeyShortcut>>();
            // Each list is created only when its first shortcut is added, so every list holds at
            // least one entry and index 0 below is always valid.
            foreach (var shortcut in selectedKeyShortcutList.Shortcuts)
            {
                if (!shortcutsByAction.ContainsKey(shortcut.Action))
                {
                    shortcutsByAction[shortcut.Action] = new List<KeyShortcut>();
                }
                shortcutsByAction[shortcut.Action].Add(shortcut);
            }

            // 處理每個 Action 組
            List<ShortcutDisplayItem> allShortcutConfigs = new List<ShortcutDisplayItem>();

            foreach (var shortcutGroup in shortcutsByAction.Values)
            {
                KeyShortcut firstShortcut = shortcutGroup[0];
                List<string> shortcutDescriptions = new List<string>();

                foreach (var shortcut in shortcutGroup)
                {
                    // Input is dereferenced without a null check, so every shortcut must carry an
                    // input combination.
                    var inputCombination = shortcut.Input;
                    var parts = new List<string>();

                    if (inputCombination.Modifiers != null)
                    {
                        foreach (var modifier in inputCombination.Modifiers)
                        {
                            // ModifierKeys.None entries are skipped, and a modifier that maps to
                            // an empty string adds no part. Only named modifiers end up joined
                            // with "+".
                            if (modifier != ModifierKeys.None)
                            {
                                if (KeyShortcutUtils.ModifierKey.TryGetValue(modifier, out string providedvalue))
                                {
                                    if (!string.IsNullOrEmpty(providedvalue))
                                    {
                                        parts.Add(providedvalue);
                                    }
                                }
                                else
                                {
                                    parts.Add("");
                                }
                            }
                        }
                    }

                    string modifierText = "";
                    if (parts.Count > 0)
                    {
                        modifierText = string.Join("+", parts);
                    }

                    string mouseText = "";
                    if (KeyShortcutUtils.MouseButtonType.TryGetValue(inputCombination.MouseSource, out var mouseType))
                    {
                        mouseText = mouseType;
                    }

                    string operationText = "";
                    if (KeyShortcutUtils.OperationType.TryGetValue(inputCombination.OperationType, out var operationType))
                    {
                        operationText = operationType;
                    }

                    string keyboardKey = "";

                    if (KeyShortcutUtils.KeyboardKeyType.TryGetValue(inputCombination.KeyboardKey, out var key))
                    {
                        keyboardKey = key;
                    }


                    // Priority order: keyboard key text first, with mouse text appended when a
                    // mouse button is also set. Next comes operation text alone, then mouse text
                    // alone. If none applies, the description stays empty.
                    string shortcutDescription = "";
                    if (!string.IsNullOrEmpty(keyboardKey))
                    {
                        shortcutDescription = keyboardKey;
                        // For example, if the maps give "Space" for the key and "Left" for the
                        // button, the description is "Space+Left".
                        if (inputCombination.MouseSource != MouseButtonTypes.None)
                        {
                            shortcutDescription += "+" + mouseText;
                        }
                    }
                    else if (inputCombination.OperationType != OperationTypes.None)
                    {
                        shortcutDescription = operationText;
                    }
                    else if (inputCombination.MouseSource != MouseButtonTypes.None)
                    {
                        shortcutDescription = mouseText;
                    }

                    string shortcutText = "";
                    // With modifiers present the description is prefixed. For example, if the
                    // modifier map gives "Ctrl" and the key map gives "S", the text becomes
                    // "Ctrl+S".
                    if (string.IsNullOrEmpty(modifierText))
                    {
                        shortcutText = shortcutDescription;
                    }
                    else
                    {
                        shortcutText = modifierText + "+" + shortcutDescription;
                    }

                    shortcutDescriptions.Add(shortcutText);
                }

                // Two combinations for one action, for example "Ctrl+S" and "F2", become "Ctrl+S /
                // F2".
                string shortCuts = string.Join(" / ", shortcutDescriptions);
                // The command name comes from the first shortcut's Action. Every Action must have
                // an entry in LanTextDic, because the indexer throws for a missing key.
                allShortcutConfigs.Add(new ShortcutDisplayItem() { CommandName = LanguageUtils.GetLanguageText(KeyShortcutUtils.LanTextDic[firstShortcut.Action]), ShortCutName = shortCuts });
            }
            return allShortcutConfigs;
        }
    }

    /// <summary>
    /// Plain intermediate that carries one action's name and combination text from ToShortcutText
    /// to the row setters. Its fields are not observable.
    /// </summary>
    public class ShortcutDisplayItem
    {
        public string CommandName = string.Empty;
        public string ShortCutName = string.Empty;
    }

    public partial class KeyConfigsViewControlsPageSetting : ObservableRecipient
    {
        /// <summary>
        /// One row of the view-controls table. The generated properties FirstViewControls* and
        /// SecondViewControls* hold the left and right entries. Each field starts empty, so the
        /// side a row does not use shows blank.
        /// </summary>
        [ObservableProperty]
        public string _firstViewControlsCommandName = string.Empty;

        [ObservableProperty]
        public string _firstViewControlsShortCutName = string.Empty;

        [ObservableProperty]
        public string _secondViewControlsCommandName = string.Empty;

        [ObservableProperty]
        public string _secondViewControlsShortCutName = string.Empty;
    }

    public partial class KeyConfigsEditPageSetting : ObservableRecipient
    {
        /// <summary>
        /// One row of the edit table. It follows the same left/right layout, with properties filled
        /// by the six-item split in UpdateKeyConfigsPageSetting.
        /// </summary>
        [ObservableProperty]
        public string _firstEditCommandName = string.Empty;

        [ObservableProperty]
        public string _firstEditCommandShortCutName = string.Empty;

        [ObservableProperty]
        public string _secondEditCommandName = string.Empty;

        [ObservableProperty]
        public string _secondEditCommandShortCutName = string.Empty;
    }
}
