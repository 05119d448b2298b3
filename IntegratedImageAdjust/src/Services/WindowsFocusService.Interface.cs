/*
 * Contract for a service bound to the main window. It tracks window focus and the mouse, keeps a
 * list of windows excluded from that tracking, and maps key presses to editing and view commands.
 * Init and Release bracket its use, and StartMouseCheck and StopMouseCheck bracket mouse tracking.
 */
using System.Windows;
using System.Windows.Interop;
using LorviZa.Views;

namespace LorviZa.Services;
public interface IWindowsFocusService
{
   public IIAMainWindow MainUI { get; set; }
   public void Init();
   public void Release();
   /// <summary>
   /// Windows added here are left out of focus handling until RemoveWindowFromExceptList takes them
   /// back out.
   /// </summary>
   public void AddWindowToExceptList(Window window);
   public void RemoveWindowFromExceptList(Window window);
   public void StartMouseCheck();
   public void StopMouseCheck();
   public void SetIsMenu(bool isMenu);
   /// <summary>
   /// Each Is… test receives one key press and reports whether it matches that command.
   /// </summary>
   public bool IsSelectMode(KeyPressedEventArgs e);
   public bool IsMoveMode(KeyPressedEventArgs e);
   public bool IsRotateMode(KeyPressedEventArgs e);
   public bool IsResizeMode(KeyPressedEventArgs e);
   public bool IsCopyMode(KeyPressedEventArgs e);
   public bool IsPasteMode(KeyPressedEventArgs e);
   public bool IsDeleteMode(KeyPressedEventArgs e);
   public bool IsShowHideMode(KeyPressedEventArgs e);
   public bool IsLockMode(KeyPressedEventArgs e);
   public bool IsFrameAllMode(KeyPressedEventArgs e);
    public bool IsFreeView(KeyPressedEventArgs e);
    public bool IsTopView2D(KeyPressedEventArgs e);
    public bool IsFrontView2D(KeyPressedEventArgs e);
    public bool IsSideView2D(KeyPressedEventArgs e);
    public bool IsQuadView(KeyPressedEventArgs e);
    public bool IsToggleViewSettings(KeyPressedEventArgs e);
    public bool IsTakeScreenshot(KeyPressedEventArgs e);
    public void SendToolsTypeChange(string selectType);
    bool IsContextMenu();
    bool IsSelect();
    bool IsDimensionsMode(KeyPressedEventArgs e);
}

// ホットキーの修飾キー
public enum HotkeyModifiers
{
    /// <summary>
    /// These are the Win32 hotkey modifier flags. They are powers of two, so they combine with
    /// bitwise OR; for example, Control with Shift gives 0x6.
    /// </summary>
    MOD_ALT = 0x1,
    MOD_CONTROL = 0x2,
    MOD_SHIFT = 0x4,
    MOD_WIN = 0x8,
}
