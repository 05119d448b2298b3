/*
 * Describes keyboard and mouse shortcuts. A KeyShortcutsGroup holds named KeyShortcut entries, and
 * each entry pairs a display name, title group and action with an InputCombination of modifier
 * keys, a key, a mouse button type and an operation type.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace LorviZa.Model
{
    [Serializable]
    public class KeyShortcut
    {
        public string DisplayName { get; set; } = string.Empty;
        /// <summary>
        /// Every shortcut starts with its own InputCombination, so Input is not null on a new
        /// instance.
        /// </summary>
        public InputCombination Input { get; set; } = new InputCombination();
        /// <summary>
        /// CONTROL KEYなど
        /// </summary>
        public InputActionTypes Action { get; set; }
        public string TitleGroup { get; set; } = string.Empty;
    }

    [Serializable]
    public class InputCombination
    {
        /// <summary>
        /// 複合キーを作るためのModifire keys
        /// </summary>
        public List<ModifierKeys> Modifiers { get; set; } = new List<ModifierKeys>();
        /// <summary>
        /// JsonIgnore keeps this public field out of Newtonsoft JSON, so after a JSON load it stays
        /// null until code sets it; Modifiers is the list that gets stored.
        /// </summary>
        [JsonIgnore]
        public List<UnityModifierKeys> UnityModifiers;

        /// <summary>
        /// Keyboardのフィールド
        /// </summary>
        public Key KeyboardKey { get; set; } = new Key();
        /// <summary>
        /// マウスボタンのフィールド
        /// </summary>
        public MouseButtonTypes MouseSource { get; set; } = new MouseButtonTypes();
        /// <summary>
        /// Also excluded from JSON, so a loaded object holds this type's default value here until
        /// code sets it.
        /// </summary>
        [JsonIgnore]
        public UnityKey UnityKeyboardKey;

        /// <summary>
        /// オペレーション
        /// </summary>
        public OperationTypes OperationType { get; set; }
    }

    [Serializable]
    public class KeyShortcutsGroup
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so a new group can be iterated or added to without a null
        /// check.
        /// </summary>
        public List<KeyShortcut> Shortcuts { get; set; } = new List<KeyShortcut>();
    }
}
