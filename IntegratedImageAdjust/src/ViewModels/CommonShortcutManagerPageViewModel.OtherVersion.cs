using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.ViewModels
{
    public partial class CommonShortcutManagerPageViewModel : BasePageViewModel
    {
#if false // duplicate piece: the copy built is in CommonShortcutManagerPageViewModel.cs
        /// <summary>
        /// Backing field for the generated ShortcutItem property; nothing in this class reads or
        /// fills it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyShortcut> _shortcutItem = new();

        /// <summary>
        /// Rows bound by the page, each one holding a left and a right column entry.
        /// UpdateKeyConfigsPageSetting clears and rebuilds it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CommViewControlsPageSetting> _commonItemSource = new();

        /// <summary>
        /// Title group assigned to shortcuts whose TitleGroup is null or whitespace. Only the
        /// "Common" group reaches the page.
        /// </summary>
        const string DefaultTitleGroup = "General";
        /// <summary>
        /// Group read from key 3 of AllKeyShortcutsGroups. UpdateKeyConfigsPageSetting reads that
        /// key again itself, so assigning this field has no effect on the rows.
        /// </summary>
        public KeyShortcutsGroup selectedKeyShortcutGroup = new();
      
        public CommonShortcutManagerPageViewModel()
        {
            InitData();
        }

        /// <summary>
        /// Rewrites DisplayName on the shared shortcut objects for the six common actions, then
        /// rebuilds the rows so the page picks up the new names.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // Throws KeyNotFoundException if key 3 is absent, because the Count check only happens
            // later.
            selectedKeyShortcutGroup = KeyShortcutUtils.AllKeyShortcutsGroups[3];

            foreach (KeyShortcut shortcut in selectedKeyShortcutGroup.Shortcuts)
            {
                switch (shortcut.Action)
                {
                    case InputActionTypes.SaveFile:
                        shortcut.DisplayName = LanguageUtils.GetLanguageText("C_File_SaveFile");
                        break;

                    case InputActionTypes.SaveAs:
                        shortcut.DisplayName = LanguageUtils.GetLanguageText("C_File_SaveAs");
                        break;

                    case InputActionTypes.Undo:
                        shortcut.DisplayName = LanguageUtils.GetLanguageText("GL_Undo");
                        break;

                    case InputActionTypes.Redo:
                        shortcut.DisplayName = LanguageUtils.GetLanguageText("GL_Redo");
                        break;

                    case InputActionTypes.LeftModelChange:
                        shortcut.DisplayName = LanguageUtils.GetLanguageText("CS_SL_Common_HideShow_Left");
                        break;

                    case InputActionTypes.RightModelChange:
                        shortcut.DisplayName = LanguageUtils.GetLanguageText("CS_SL_Common_HideShow_Right");
                        break;
                }
            }

            // This must run after the renaming, because each row copies DisplayName into a plain
            // string when it is built.
            UpdateKeyConfigsPageSetting();
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

        }

        /// <summary>
        /// Throws if AllKeyShortcutsGroups is empty (Max) or has no key 3, even though
        /// UpdateKeyConfigsPageSetting guards against a short table.
        /// </summary>
        public void InitData()
        {
            var maxKey = KeyShortcutUtils.AllKeyShortcutsGroups.Keys.Max();
            selectedKeyShortcutGroup = KeyShortcutUtils.AllKeyShortcutsGroups[3];
            UpdateKeyConfigsPageSetting();
        }

        /// <summary>
        /// Groups the shortcuts of key 3 by title group and lays out the "Common" group in two
        /// columns. It returns without clearing the rows when there are fewer than five groups.
        /// </summary>
        public void UpdateKeyConfigsPageSetting()
        {
            if (KeyShortcutUtils.AllKeyShortcutsGroups is null || KeyShortcutUtils.AllKeyShortcutsGroups.Count < 5)
                return;
            CommonItemSource.Clear();

            KeyShortcutsGroup allItems = new KeyShortcutsGroup();

            var maxKey = KeyShortcutUtils.AllKeyShortcutsGroups.Keys.Max();
            // This local hides the field of the same name, so the rows always come from key 3.
            var selectedKeyShortcutGroup = KeyShortcutUtils.AllKeyShortcutsGroups[3];

            Dictionary<string, KeyShortcutsGroup> titleCategories = new Dictionary<string, KeyShortcutsGroup>();
            foreach (KeyShortcut shortCut in selectedKeyShortcutGroup.Shortcuts)
            {
                string titleGroup = string.IsNullOrWhiteSpace(shortCut.TitleGroup) ? DefaultTitleGroup : shortCut.TitleGroup;
                if (!titleCategories.ContainsKey(titleGroup))
                    titleCategories[titleGroup] = new KeyShortcutsGroup();

                titleCategories[titleGroup].Shortcuts.Add(shortCut);
            }

            Dictionary<string, List<ShortcutDisplayItem>> commonShortcutKeys = new Dictionary<string, List<ShortcutDisplayItem>>();
            
            foreach (var titleItem in titleCategories)
            {
                var groupName = titleItem.Key;
                var shortcuts = titleItem.Value;

                commonShortcutKeys[groupName] = ToShortcutText(shortcuts);

            }

            foreach (var commonShortcutKeyItem in commonShortcutKeys)
            {
                // The key must match "Common" exactly. Any other group is converted to text but
                // not shown.
                if (commonShortcutKeyItem.Key == "Common")
                {
                    List<ShortcutDisplayItem> firstItems = new List<ShortcutDisplayItem>();
                    List<ShortcutDisplayItem> secondItems = new List<ShortcutDisplayItem>();

                    // The first three actions fill the left column and the rest fill the right.
                    // For example, 5 actions give 3 rows, and the right side of the third row
                    // stays empty. More than six actions means the extra ones are dropped.
                    firstItems = commonShortcutKeyItem.Value.Take(3).ToList();
                    secondItems = commonShortcutKeyItem.Value.Skip(3).ToList();

                    int maxCount = Math.Max(firstItems.Count, secondItems.Count);

                    for (int i = 0; i < maxCount; i++)
                    {
                        CommViewControlsPageSetting item = new CommViewControlsPageSetting();

                        if (i < firstItems.Count)
                        {
                            item.FirstViewControlsCommandName = firstItems[i].CommandName;
                            item.FirstViewControlsShortCutName = firstItems[i].ShortCutName;
                        }

                        if (i < secondItems.Count)
                        {
                            item.SecondViewControlsCommandName = secondItems[i].CommandName;
                            item.SecondViewControlsShortCutName = secondItems[i].ShortCutName;
                        }
                        CommonItemSource.Add(item);
                    }
                }
            }

        }

        /// <summary>
        /// Builds one display item per action, in the order each action first appears, and joins
        /// several inputs with " / ". A null group or a null list gives an empty list.
        /// </summary>
        public List<ShortcutDisplayItem> ToShortcutText(KeyShortcutsGroup selectedKeyShortcutList)
        {
            if (selectedKeyShortcutList == null || selectedKeyShortcutList.Shortcuts == null)
                return new List<ShortcutDisplayItem>();

            Dictionary<InputActionTypes, List<KeyShortcut>> actionCategories = new Dictionary<InputActionTypes, List<KeyShortcut>>();
            foreach (var shortCut in selectedKeyShortcutList.Shortcuts)
            {
                if (!actionCategories.ContainsKey(shortCut.Action))
                    actionCategories[shortCut.Action] = new List<KeyShortcut>();

                actionCategories[shortCut.Action].Add(shortCut);
            }
            List<ShortcutDisplayItem> shortCutsList = new List<ShortcutDisplayItem>();
            foreach (var actionShortCuts in actionCategories.Values)
            {
                // The name of the first shortcut is used for the whole action.
                string displayName = actionShortCuts[0].DisplayName;
                List<string> shortCutsToString = new List<string>();

                foreach (var shortCutsItem in actionShortCuts)
                {
                    // 获取当前项的快捷键集合
                    InputCombination shorCutInput = shortCutsItem.Input;
                    List<string> currentInput = new List<string>();

                    //Convert Modifier Key
                    if (shorCutInput.Modifiers != null)
                    {
                        foreach (var modifier in shorCutInput.Modifiers)
                        {
                            if (modifier != ModifierKeys.None)
                            {
                                if (KeyShortcutUtils.ModifierKey.TryGetValue(modifier, out var itemText))
                                {
                                    if (!string.IsNullOrEmpty(itemText))
                                        currentInput.Add(itemText);
                                }
                                else
                                {
                                    // An unmapped modifier adds an empty part, so the text shows a
                                    // doubled or leading "+".
                                    currentInput.Add("");
                                }
                            }
                        }
                    }
                    string shortCutsKey = "";
                    if (currentInput.Count > 0)
                        shortCutsKey = string.Join("+", currentInput);


                    //Convert mouse
                    string mouseKeyShortcuts = "";
                    if (KeyShortcutUtils.MouseButtonType.TryGetValue(shorCutInput.MouseSource, out var newItemText))
                        mouseKeyShortcuts = newItemText;

                    //Convert IIA Key
                    string operationKeyShortcuts = "";
                    if (KeyShortcutUtils.OperationType.TryGetValue(shorCutInput.OperationType, out var operationItemText))
                        operationKeyShortcuts = operationItemText;

                    //Convert Keyboard Key
                    string keyboardKeyShortcuts = "";
                    if (KeyShortcutUtils.KeyboardKeyType.TryGetValue(shorCutInput.KeyboardKey, out var keyboardKeyItemText))
                        keyboardKeyShortcuts = keyboardKeyItemText;

                    string cmdText = "";

                    // Priority is keyboard key text first, then operation text, then mouse text.
                    // Only the first non-empty source is shown.
                    if (!string.IsNullOrEmpty(keyboardKeyShortcuts))
                    {
                        cmdText = keyboardKeyShortcuts;
                    }
                    else
                    {
                        if (shorCutInput.OperationType != OperationTypes.None)
                        {
                            cmdText = operationKeyShortcuts;
                        }
                        else if (shorCutInput.MouseSource != MouseButtonTypes.None)
                        {
                            cmdText = mouseKeyShortcuts;
                        }
                    }

                    string cmdCurrentInput = "";
                    // With modifiers but no main input the text ends in "+", for example "Ctrl+".
                    if (string.IsNullOrEmpty(shortCutsKey))
                        cmdCurrentInput = cmdText;
                    else
                        cmdCurrentInput = shortCutsKey + "+" + cmdText;

                    shortCutsToString.Add(cmdCurrentInput);

                }

                var combinedInput = string.Join(" / ", shortCutsToString);
                var temp = new ShortcutDisplayItem
                {
                    CommandName = displayName,
                    ShortCutName = combinedInput
                };
                shortCutsList.Add(temp);

            }

            return shortCutsList;
        }
#endif
    }
}
