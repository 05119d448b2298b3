using System;
using System.Runtime.InteropServices;
using LorviZa.ShareMemoryLib;
using LorviZa.Utilities;

namespace LorviZa.UnityLib
{
    /// <summary>
    /// Hosts the 3D viewer (the Unity player, UnityPlayer.dll) as a child window of the main
    /// window. The constructor runs the player and returns only when the player quits, so it is
    /// run off the UI thread. The player is given the parent window and the shared-memory link
    /// message on its command line. The static members move, show, hide and activate the
    /// player's window.
    /// </summary>
    public class UnityDLL
    {
        [DllImport("UnityPlayer.dll", CharSet = CharSet.Unicode)]
        private static extern int UnityMain(IntPtr hInstance, IntPtr hPrevInstance, [MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, int nShowCmd);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr handle, int x, int y, int width, int height, bool redraw);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr handle, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr handle, int msg, IntPtr wParam, IntPtr lParam);

        private delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr parent, EnumWindowsProc callback, IntPtr lParam);

        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;
        private const int WM_ACTIVATE = 0x0006;
        private static readonly IntPtr WA_ACTIVE = new IntPtr(1);
        private static readonly IntPtr WA_INACTIVE = IntPtr.Zero;

        /// <summary>The player started by the main window.</summary>
        public static UnityDLL UnityDLLInstace { get; set; }

        /// <summary>The player's window, a child of the main window; zero until it exists.</summary>
        public static IntPtr UnityHwnd { get; private set; } = IntPtr.Zero;

        /// <summary>
        /// Runs the player inside the parent window until it quits.
        /// </summary>
        public UnityDLL(IntPtr parentHwnd)
        {
            string commandLine = $"-parentHWND {parentHwnd.ToInt64()} {ShareMemoryManager.Instance.GetLinkMsg()}";
            // The player takes the module handle of the program, as WinMain's hInstance.
            IntPtr hInstance = GetModuleHandle(null);
            int result = UnityMain(hInstance, IntPtr.Zero, commandLine, 1);
            LogUtils.Info($"UnityDLL: the 3D viewer ended ({result})");
        }

        /// <summary>Takes the first child window of the parent as the player's window.</summary>
        public static void UpdateUnityHwnd(IntPtr parentHwnd)
        {
            IntPtr found = IntPtr.Zero;
            EnumChildWindows(parentHwnd, (hwnd, lParam) =>
            {
                found = hwnd;
                return false;
            }, IntPtr.Zero);
            UnityHwnd = found;
        }

        /// <summary>Places the player's window (pixels, relative to the main window) and shows it.</summary>
        public static void ResizeUnityWindow(int x, int y, int width, int height)
        {
            if (UnityHwnd == IntPtr.Zero)
            {
                return;
            }
            MoveWindow(UnityHwnd, x, y, width, height, true);
            ShowWindow(UnityHwnd, SW_SHOW);
        }

        public static void HideUnityWindow()
        {
            if (UnityHwnd != IntPtr.Zero)
            {
                ShowWindow(UnityHwnd, SW_HIDE);
            }
        }

        /// <summary>Tells the player it has the focus, so it takes keyboard and mouse input.</summary>
        public static void ActivateUnityWindow()
        {
            if (UnityHwnd != IntPtr.Zero)
            {
                SendMessage(UnityHwnd, WM_ACTIVATE, WA_ACTIVE, IntPtr.Zero);
            }
        }

        public static void DeactivateUnityWindow()
        {
            if (UnityHwnd != IntPtr.Zero)
            {
                SendMessage(UnityHwnd, WM_ACTIVATE, WA_INACTIVE, IntPtr.Zero);
            }
        }
    }
}
