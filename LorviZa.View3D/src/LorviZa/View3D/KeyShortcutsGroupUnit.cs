/*
 * Keeps a global table from input actions to the key and mouse combinations bound to them, and
 * tests those combinations against Unity's legacy Input state. UpdateShortcuts must run after
 * KeyShortcutsGroups is assigned, and again whenever the groups change, because
 * GetInputCombination reads only the built table. The Is...Pressed methods translate the model's
 * key, modifier and mouse enums through ToUnityKeyCode and ToUnityMouseButton and then poll Input.
 * Their answers therefore reflect the input state of the frame in which they are called. All
 * members are static, so every caller shares the same table and groups.
 */
using System.Collections.Generic;
using LorviZa.Model;
using UnityEngine;

namespace LorviZa.View3D
{
    public static class KeyShortcutsGroupUnit
    {
        public static int OrbitType = 0;

        /// <summary>
        /// Source for UpdateShortcuts; it must be non-null when that method runs, because the loop
        /// iterates it without a null check, although null groups inside it are skipped.
        /// </summary>
        public static KeyShortcutsGroup[] KeyShortcutsGroups;

        /// <summary>
        /// Built by UpdateShortcuts: one list per action, holding its combinations in group order
        /// and then in list order within each group.
        /// </summary>
        public static Dictionary<InputActionTypes, List<InputCombination>> Shortcuts =
            new Dictionary<InputActionTypes, List<InputCombination>>();

        public static void UpdateShortcuts()
        {
            // Clearing first makes each call a full rebuild, so bindings removed from the groups
            // disappear instead of lingering from a previous run.
            Shortcuts.Clear();
            foreach (KeyShortcutsGroup group in KeyShortcutsGroups)
            {
                if (group != null && group.Shortcuts != null)
                {
                    for (int i = 0; i < group.Shortcuts.Count; i++)
                    {
                        // An action bound in several groups keeps every binding; e.g. Save bound
                        // to Ctrl+S in one group and F2 in a later one gives the list [Ctrl+S,
                        // F2].
                        if (!Shortcuts.ContainsKey(group.Shortcuts[i].Action))
                        {
                            Shortcuts.Add(group.Shortcuts[i].Action, new List<InputCombination>() { group.Shortcuts[i].Input });
                        }
                        else
                            Shortcuts[group.Shortcuts[i].Action].Add(group.Shortcuts[i].Input);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the table's own list, not a copy, so a caller that changes it alters the shared
        /// table until the next UpdateShortcuts. An unbound action gives null, not an empty list.
        /// </summary>
        public static List<InputCombination> GetInputCombination(InputActionTypes actionTypes)
        {
            if (Shortcuts.ContainsKey(actionTypes))
                return Shortcuts[actionTypes];

            return null;
        }

        /// <summary>
        /// Number keys map to the top-row Alpha codes rather than the keypad, and Command maps to
        /// the Windows keys; any key not listed becomes KeyCode.None.
        /// </summary>
        public static KeyCode ToUnityKeyCode(UnityKey systemKey)
        {
            switch (systemKey)
            {
                case UnityKey.A: return KeyCode.A;
                case UnityKey.B: return KeyCode.B;
                case UnityKey.C: return KeyCode.C;
                case UnityKey.D: return KeyCode.D;
                case UnityKey.E: return KeyCode.E;
                case UnityKey.F: return KeyCode.F;
                case UnityKey.G: return KeyCode.G;
                case UnityKey.H: return KeyCode.H;
                case UnityKey.I: return KeyCode.I;
                case UnityKey.J: return KeyCode.J;
                case UnityKey.K: return KeyCode.K;
                case UnityKey.L: return KeyCode.L;
                case UnityKey.M: return KeyCode.M;
                case UnityKey.N: return KeyCode.N;
                case UnityKey.O: return KeyCode.O;
                case UnityKey.P: return KeyCode.P;
                case UnityKey.Q: return KeyCode.Q;
                case UnityKey.R: return KeyCode.R;
                case UnityKey.S: return KeyCode.S;
                case UnityKey.T: return KeyCode.T;
                case UnityKey.U: return KeyCode.U;
                case UnityKey.V: return KeyCode.V;
                case UnityKey.W: return KeyCode.W;
                case UnityKey.X: return KeyCode.X;
                case UnityKey.Y: return KeyCode.Y;
                case UnityKey.Z: return KeyCode.Z;
                case UnityKey.D0: return KeyCode.Alpha0;
                case UnityKey.D1: return KeyCode.Alpha1;
                case UnityKey.D2: return KeyCode.Alpha2;
                case UnityKey.D3: return KeyCode.Alpha3;
                case UnityKey.D4: return KeyCode.Alpha4;
                case UnityKey.D5: return KeyCode.Alpha5;
                case UnityKey.D6: return KeyCode.Alpha6;
                case UnityKey.D7: return KeyCode.Alpha7;
                case UnityKey.D8: return KeyCode.Alpha8;
                case UnityKey.D9: return KeyCode.Alpha9;
                case UnityKey.F1: return KeyCode.F1;
                case UnityKey.F2: return KeyCode.F2;
                case UnityKey.F3: return KeyCode.F3;
                case UnityKey.F4: return KeyCode.F4;
                case UnityKey.F5: return KeyCode.F5;
                case UnityKey.F6: return KeyCode.F6;
                case UnityKey.F7: return KeyCode.F7;
                case UnityKey.F8: return KeyCode.F8;
                case UnityKey.F9: return KeyCode.F9;
                case UnityKey.F10: return KeyCode.F10;
                case UnityKey.F11: return KeyCode.F11;
                case UnityKey.F12: return KeyCode.F12;
                case UnityKey.Up: return KeyCode.UpArrow;
                case UnityKey.Right: return KeyCode.RightArrow;
                case UnityKey.Down: return KeyCode.DownArrow;
                case UnityKey.Left: return KeyCode.LeftArrow;
                case UnityKey.Space: return KeyCode.Space;
                case UnityKey.Return: return KeyCode.Return;
                case UnityKey.Escape: return KeyCode.Escape;
                case UnityKey.Tab: return KeyCode.Tab;
                case UnityKey.Backspace: return KeyCode.Backspace;
                case UnityKey.Delete: return KeyCode.Delete;
                case UnityKey.LeftShift: return KeyCode.LeftShift;
                case UnityKey.RightShift: return KeyCode.RightShift;
                case UnityKey.LeftControl: return KeyCode.LeftControl;
                case UnityKey.RightControl: return KeyCode.RightControl;
                case UnityKey.LeftAlt: return KeyCode.LeftAlt;
                case UnityKey.RightAlt: return KeyCode.RightAlt;
                case UnityKey.LeftCommand: return KeyCode.LeftWindows;
                case UnityKey.RightCommand: return KeyCode.RightWindows;
                default: return KeyCode.None;
            }
        }
        /// <summary>
        /// Returns Unity's mouse button index, where 0 is left, 1 right, 2 middle and 3 the fourth
        /// button; any other value gives -1.
        /// </summary>
        public static int ToUnityMouseButton(MouseButtonTypes buttonTypes)
        {
            switch (buttonTypes)
            {
                case MouseButtonTypes.MouseLeft:
                    return 0; // Left
                case MouseButtonTypes.MouseRight:
                    return 1; // Right
                case MouseButtonTypes.MouseMiddle:
                    return 2; // Middle
                case MouseButtonTypes.MouseButton4:
                    return 3;
                default:
                    return -1; // None
            }
        }

        // Check if a key is a keyboard key (not mouse button)
        private static bool IsKeyboardKey(KeyCode key)
        {
            // True for every KeyCode except Mouse0 through Mouse6.
            return key != KeyCode.Mouse0 && key != KeyCode.Mouse1 && key != KeyCode.Mouse2 &&
                   key != KeyCode.Mouse3 && key != KeyCode.Mouse4 && key != KeyCode.Mouse5 && key != KeyCode.Mouse6;
        }

        // Check if a key is not a modifier key
        private static bool IsNotModifierKey(KeyCode key)
        {
            // Treats Alt, Control, Shift and Windows keys on either side as modifiers; every other
            // KeyCode counts as a non-modifier.
            return key != KeyCode.RightAlt && key != KeyCode.LeftAlt &&
                   key != KeyCode.RightControl && key != KeyCode.LeftControl &&
                   key != KeyCode.RightShift && key != KeyCode.LeftShift &&
                   key != KeyCode.RightWindows && key != KeyCode.LeftWindows;
        }


        /// <summary>
        /// A combination matches when all its listed modifiers are held, when its key is held (or,
        /// with isKeyDown, pressed this frame), and when its mouse button is held. For example,
        /// Ctrl+S with isKeyDown true is true only on the frame S goes down while either Control
        /// key is held.
        /// </summary>
        public static bool IsCombinationPressed(InputCombination combination, bool isKeyDown = false, bool isRejectOtherKey = true)
        {
            // A combination with no key, no mouse button and no modifier never matches, so an
            // empty binding cannot fire on every frame.
            if (combination.UnityKeyboardKey == UnityKey.None && combination.MouseSource == MouseButtonTypes.None &&
                (combination.UnityModifiers == null || combination.UnityModifiers.Count == 0))
            {
                return false;
            }

            // Check modifiers first
            if (combination.UnityModifiers != null && combination.UnityModifiers.Count > 0)
            {
                // Extra held modifiers are not rejected in this branch, so Ctrl+S still matches
                // while Shift is also held.
                foreach (var modifier in combination.UnityModifiers)
                {
                    if (!IsModifierPressed(modifier))
                        return false;
                }
            }
            else if(isRejectOtherKey)
            {
                // When the combination lists no modifiers and isRejectOtherKey is set, any held
                // modifier fails the match, so a plain S binding does not fire during Ctrl+S.
                if (IsModifierPressedAny())
                    return false;
            }

            // Check keyboard key
            if (combination.UnityKeyboardKey != UnityKey.None)
            {
                // GetKey is true on every frame the key is held, while GetKeyDown is true only on
                // the frame it goes down, which suits one-shot actions.
                if (!isKeyDown)
                {
                    if (!Input.GetKey(ToUnityKeyCode(combination.UnityKeyboardKey)))
                        return false;

                }
                else
                {
                    if (!Input.GetKeyDown(ToUnityKeyCode(combination.UnityKeyboardKey)))
                        return false;

                }
            }

            //Check Mouse Input Source
            if (combination.MouseSource != MouseButtonTypes.None)
            {
                // The mouse button is always tested as held, whatever isKeyDown says.
                if (!Input.GetMouseButton(ToUnityMouseButton(combination.MouseSource)))
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Works like IsCombinationPressed but never tests the combination's mouse button and
        /// always tests the key as held. It needs a key or at least one modifier.
        /// </summary>
        public static bool IsCombinationPressedModifiersAndKeys(InputCombination combination)
        {
            if (combination.UnityKeyboardKey == UnityKey.None &&
                (combination.UnityModifiers == null || combination.UnityModifiers.Count == 0))
            {
                return false;
            }
            // For bindings without a mouse source, a left, right or middle click that starts this
            // frame cancels the match. GetMouseButtonDown is true only on the press frame, so a
            // button held down afterwards does not cancel it.
            if(combination.MouseSource == MouseButtonTypes.None)
            {
                bool left = Input.GetMouseButtonDown(0);
                bool right = Input.GetMouseButtonDown(1);
                bool middle = Input.GetMouseButtonDown(2);
                if (left || right || middle)
                    return false;
            }
            // Check modifiers first
            if (combination.UnityModifiers != null && combination.UnityModifiers.Count > 0)
            {
                foreach (var modifier in combination.UnityModifiers)
                {
                    if (!IsModifierPressed(modifier))
                        return false;
                }
            }

            // Check keyboard key
            if (combination.UnityKeyboardKey != UnityKey.None)
            {
                if (!Input.GetKey(ToUnityKeyCode(combination.UnityKeyboardKey)))
                    return false;

            }


            return true;
        }
        /// <summary>
        /// Checks only the modifiers and ignores key and mouse; an empty or null modifier list
        /// gives false rather than matching everything.
        /// </summary>
        public static bool IsCombinationPressedModifiers(InputCombination combination)
        {
            if (combination.UnityModifiers == null || combination.UnityModifiers.Count == 0)
            {
                return false;
            }

            // Check modifiers first
            if (combination.UnityModifiers != null && combination.UnityModifiers.Count > 0)
            {
                foreach (var modifier in combination.UnityModifiers)
                {
                    if (!IsModifierPressed(modifier))
                        return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Either the left or the right key of a modifier satisfies it; an unrecognised value
        /// returns false.
        /// </summary>
        public static bool IsModifierPressed(UnityModifierKeys modifier)
        {
            switch (modifier)
            {
                case UnityModifierKeys.Command:
                    return Input.GetKey(KeyCode.LeftWindows) || Input.GetKey(KeyCode.RightWindows);
                case UnityModifierKeys.Alt:
                    return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
                case UnityModifierKeys.Shift:
                    return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                case UnityModifierKeys.Control:
                    return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                default:
                    return false;
            }
        }
        /// <summary>
        /// True when any Command, Alt, Shift or Control key on either side is held.
        /// </summary>
        public static bool IsModifierPressedAny()
        {
            if (Input.GetKey(KeyCode.LeftWindows) || Input.GetKey(KeyCode.RightWindows))
                return true;
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                return true;
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                return true;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                return true;

            return false;
        }
    }
}
