using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace LorviZa.Services
{
    /// <summary>
    /// A key press seen by GlobalKeyboardHook: the key and the modifiers held with it.
    /// </summary>
    public class KeyPressedEventArgs : EventArgs
    {
        public KeyPressedEventArgs(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }
    }

    /// <summary>
    /// Watches the keyboard across windows (the 3D viewer's too) by polling the key states. Poll
    /// is called once per rendered frame; each key that went down since the last poll raises
    /// KeyPressed once, with the modifiers held at that moment. Nothing is raised while isStart or
    /// isEnable is false (isEnable is cleared while a menu is open).
    /// </summary>
    public class GlobalKeyboardHook : IDisposable
    {
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        private static readonly Key[] WatchedKeys = Enum.GetValues(typeof(Key)).Cast<Key>()
            .Where(k => k != Key.None && k != Key.LeftCtrl && k != Key.RightCtrl && k != Key.LeftShift && k != Key.RightShift
                && k != Key.LeftAlt && k != Key.RightAlt && k != Key.LWin && k != Key.RWin && KeyInterop.VirtualKeyFromKey(k) != 0)
            .Distinct().ToArray();

        private readonly bool[] wasDown = new bool[256];
        private bool disposed;

        public bool isStart = false;

        public bool isEnable = true;

        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        private static bool IsDown(int virtualKey)
        {
            return (GetAsyncKeyState(virtualKey) & 0x8000) != 0;
        }

        public void Poll()
        {
            if (disposed)
            {
                return;
            }
            foreach (Key key in WatchedKeys)
            {
                int vk = KeyInterop.VirtualKeyFromKey(key);
                if (vk <= 0 || vk >= wasDown.Length)
                {
                    continue;
                }
                bool down = IsDown(vk);
                bool pressed = down && !wasDown[vk];
                wasDown[vk] = down;
                if (pressed && isStart && isEnable)
                {
                    KeyPressed?.Invoke(this, new KeyPressedEventArgs(key, CurrentModifiers()));
                }
            }
        }

        private static ModifierKeys CurrentModifiers()
        {
            ModifierKeys modifiers = ModifierKeys.None;
            if (IsDown(KeyInterop.VirtualKeyFromKey(Key.LeftCtrl)) || IsDown(KeyInterop.VirtualKeyFromKey(Key.RightCtrl)))
            {
                modifiers |= ModifierKeys.Control;
            }
            if (IsDown(KeyInterop.VirtualKeyFromKey(Key.LeftShift)) || IsDown(KeyInterop.VirtualKeyFromKey(Key.RightShift)))
            {
                modifiers |= ModifierKeys.Shift;
            }
            if (IsDown(KeyInterop.VirtualKeyFromKey(Key.LeftAlt)) || IsDown(KeyInterop.VirtualKeyFromKey(Key.RightAlt)))
            {
                modifiers |= ModifierKeys.Alt;
            }
            if (IsDown(KeyInterop.VirtualKeyFromKey(Key.LWin)) || IsDown(KeyInterop.VirtualKeyFromKey(Key.RWin)))
            {
                modifiers |= ModifierKeys.Windows;
            }
            return modifiers;
        }

        public void Dispose()
        {
            disposed = true;
            KeyPressed = null;
        }
    }
}
