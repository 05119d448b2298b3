/*
 * Keeps the mouse and keyboard shortcut configuration in static state and checks live input
 * against it. LoadShortCutList writes the default groups from CreateKeyShortcuts to JSON files
 * when the in-memory dictionary is incomplete. It then reads each file back into
 * AllKeyShortcutsGroups under that file's index in AllConfigs, deriving Unity key and modifier
 * values along the way. Callers can look groups up by index, or send one mouse group plus the
 * highest-keyed group through ToolsMsg. They can also find the input bound to an action and test
 * it against WPF keyboard state, a key event, a mouse event or Win32 asynchronous key state. The
 * static label dictionaries turn enum values into display text.
 */
using Newtonsoft.Json;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Utilities
{
  public static class KeyShortcutUtils
  {
    /// <summary>
    /// Loaded groups are keyed by the position of their file in AllConfigs. Key 0 is the first
    /// mouse config, and the highest key is KeyConfig.json once every file has loaded.
    /// LoadShortCutList fills the dictionary, and the index lookups below throw
    /// KeyNotFoundException for a key it does not hold.
    /// </summary>
    public static Dictionary<int, KeyShortcutsGroup> AllKeyShortcutsGroups { get; set; } = new Dictionary<int, KeyShortcutsGroup>();

    /// <summary>
    /// The order here defines the dictionary keys: the three mouse configs take indices 0 to 2,
    /// CommonConfig takes index 3 and KeyConfig takes index 4. GetSelectedKeyShortcutGroup picks
    /// the highest loaded key, so reordering or appending entries changes which group it returns.
    /// Each ConfigObject is the default that SaveConfig writes to disk.
    /// </summary>
    public static readonly ConfigItem[] AllConfigs = [
        new ()
        {
            JsonFileName = "MouseConfig_Default.json",
            ConfigObject = CreateKeyShortcuts.DefaultMouseConfig
        },
        new ()
        {
            JsonFileName = "MouseConfig_Emulate3Button.json",
            ConfigObject = CreateKeyShortcuts.Emulate3ButtonMouseConfig
        },
      new ()
      {
        JsonFileName = "MouseConfig_CAD.json",
        ConfigObject = CreateKeyShortcuts.CADMouseConfig
      },
      new ()
        {
            JsonFileName = "CommonConfig.json",
            ConfigObject = CreateKeyShortcuts.CommonConfig
        },
        new ()
        {
            JsonFileName = "KeyConfig.json",
            ConfigObject = CreateKeyShortcuts.KeyConfig
        },
  ];

    #region declare get font name from Implement 
    /// <summary>
    /// Display labels for mouse buttons. None maps to an empty string, so an unset button shows no
    /// text.
    /// </summary>
    public static readonly Dictionary<MouseButtonTypes, string> MouseButtonType = new()
        {
        { MouseButtonTypes.None, "" },
        { MouseButtonTypes.MouseLeft, "LMB Click" },
        { MouseButtonTypes.MouseRight, "RMB Click" },
        { MouseButtonTypes.MouseMiddle, "MMB Click" },
        { MouseButtonTypes.MouseWheel, "MMB Wheel" },
      };

    /// <summary>
    /// Display labels for operation kinds. MouseWheelDrag reads "MMB Wheel", the same text as the
    /// MouseWheel button label above.
    /// </summary>
    public static readonly Dictionary<OperationTypes, string> OperationType = new()
        {
        { OperationTypes.None, "" },
        { OperationTypes.MouseLeftDrag, "LMB Drag" },
        { OperationTypes.MouseRightDrag, "RMB Drag" },
        { OperationTypes.MouseMiddleDrag, "MMB Drag" },
        { OperationTypes.MouseWheelDrag, "MMB Wheel" },
        { OperationTypes.MouseDragGizmo, "Drag Gizmo" },
        { OperationTypes.ClickStepButton, "Click Step Button" },
        { OperationTypes.Trackpad, "Trackpad" }
      };

    /// <summary>
    /// Holds labels for single modifier flags only. ModifierKeys is a flags enum, so a combined
    /// value such as Control|Shift is not a key here and must be split into single flags before
    /// lookup.
    /// </summary>
    public static readonly Dictionary<ModifierKeys, string> ModifierKey = new()
        {
        { ModifierKeys.None, "" },
        { ModifierKeys.Control, "Ctrl" },
        { ModifierKeys.Windows, "Win" },
        { ModifierKeys.Shift, "Shift" },
        { ModifierKeys.Alt, "Alt" }
      };

    /// <summary>
    /// Labels for the keyboard keys offered for shortcuts. Top-row digits and NumPad digits share a
    /// label, for example Key.D5 and Key.NumPad5 both show "5", so the text alone does not tell
    /// them apart. KeyToVirtualKey accepts more keys, such as Enter, Escape and Tab, that have no
    /// label here.
    /// </summary>
    public static readonly Dictionary<System.Windows.Input.Key, string> KeyboardKeyType = new()
        {
        { System.Windows.Input.Key.None, "" },
        { System.Windows.Input.Key.A, "A" },
        { System.Windows.Input.Key.B, "B" },
        { System.Windows.Input.Key.C, "C" },
        { System.Windows.Input.Key.D, "D" },
        { System.Windows.Input.Key.E, "E" },
        { System.Windows.Input.Key.F, "F" },
        { System.Windows.Input.Key.G, "G" },
        { System.Windows.Input.Key.H, "H" },
        { System.Windows.Input.Key.I, "I" },
        { System.Windows.Input.Key.J, "J" },
        { System.Windows.Input.Key.K, "K" },
        { System.Windows.Input.Key.L, "L" },
        { System.Windows.Input.Key.M, "M" },
        { System.Windows.Input.Key.N, "N" },
        { System.Windows.Input.Key.O, "O" },
        { System.Windows.Input.Key.P, "P" },
        { System.Windows.Input.Key.Q, "Q" },
        { System.Windows.Input.Key.R, "R" },
        { System.Windows.Input.Key.S, "S" },
        { System.Windows.Input.Key.T, "T" },
        { System.Windows.Input.Key.U, "U" },
        { System.Windows.Input.Key.V, "V" },
        { System.Windows.Input.Key.W, "W" },
        { System.Windows.Input.Key.X, "X" },
        { System.Windows.Input.Key.Y, "Y" },
        { System.Windows.Input.Key.Z, "Z" },
        { System.Windows.Input.Key.D0, "0" },
        { System.Windows.Input.Key.D1, "1" },
        { System.Windows.Input.Key.D2, "2" },
        { System.Windows.Input.Key.D3, "3" },
        { System.Windows.Input.Key.D4, "4" },
        { System.Windows.Input.Key.D5, "5" },
        { System.Windows.Input.Key.D6, "6" },
        { System.Windows.Input.Key.D7, "7" },
        { System.Windows.Input.Key.D8, "8" },
        { System.Windows.Input.Key.D9, "9" },
        { System.Windows.Input.Key.NumPad0, "0" },
        { System.Windows.Input.Key.NumPad1, "1" },
        { System.Windows.Input.Key.NumPad2, "2" },
        { System.Windows.Input.Key.NumPad3, "3" },
        { System.Windows.Input.Key.NumPad4, "4" },
        { System.Windows.Input.Key.NumPad5, "5" },
        { System.Windows.Input.Key.NumPad6, "6" },
        { System.Windows.Input.Key.NumPad7, "7" },
        { System.Windows.Input.Key.NumPad8, "8" },
        { System.Windows.Input.Key.NumPad9, "9" },
        { System.Windows.Input.Key.Multiply, "*" },
        { System.Windows.Input.Key.Add, "+" },
        { System.Windows.Input.Key.Subtract, "-" },
        { System.Windows.Input.Key.Decimal, "." },
        { System.Windows.Input.Key.Divide, "/" },
        { System.Windows.Input.Key.Up, "Up Arrow" },
        { System.Windows.Input.Key.Down, "Down Arrow" },
        { System.Windows.Input.Key.Left, "Left Arrow" },
        { System.Windows.Input.Key.Right, "Right Arrow" },
        { System.Windows.Input.Key.F1, "F1" },
        { System.Windows.Input.Key.F2, "F2" },
        { System.Windows.Input.Key.F3, "F3" },
        { System.Windows.Input.Key.F4, "F4" },
        { System.Windows.Input.Key.F5, "F5" },
        { System.Windows.Input.Key.F6, "F6" },
        { System.Windows.Input.Key.F7, "F7" },
        { System.Windows.Input.Key.F8, "F8" },
        { System.Windows.Input.Key.F9, "F9" },
        { System.Windows.Input.Key.F10, "F10" },
        { System.Windows.Input.Key.F11, "F11" },
        { System.Windows.Input.Key.F12, "F12" },
        { System.Windows.Input.Key.F13, "F13" },
        { System.Windows.Input.Key.F14, "F14" },
        { System.Windows.Input.Key.F15, "F15" },
        { System.Windows.Input.Key.F16, "F16" },
        { System.Windows.Input.Key.F17, "F17" },
        { System.Windows.Input.Key.F18, "F18" },
        { System.Windows.Input.Key.F19, "F19" },
        { System.Windows.Input.Key.F20, "F20" },
        { System.Windows.Input.Key.F21, "F21" },
        { System.Windows.Input.Key.F22, "F22" },
        { System.Windows.Input.Key.F23, "F23" },
        { System.Windows.Input.Key.F24, "F24" },
        { System.Windows.Input.Key.Delete, "Delete" },
        { System.Windows.Input.Key.Space, "Space" }
      };
    #endregion End declare get font name from Implement

    #region LanguageText 
    /// <summary>
    /// Plain static storage for the chosen mouse mode; the setter accepts any value without a range
    /// check. SaveKeyShortcutConfigs takes its index as a parameter rather than reading this
    /// property.
    /// </summary>
    private static int _selectedMouseModeIndex = 0;
    public static int SelectedMouseModeIndex
    {
      get
      {
        return _selectedMouseModeIndex;
      }
      set
      {
        _selectedMouseModeIndex = value;
      }
    }

    /// <summary>
    /// Plain static storage for the orbit choice, with no validation in either accessor.
    /// </summary>
    private static int _selectedOrbitIndex = 0;

    public static int SelectedOrbitIndex
    {
      get
      {
        return _selectedOrbitIndex;
      }
      set
      {
        _selectedOrbitIndex = value;
      }
    }

    /// <summary>
    /// Maps each input action to a text key string. None_P and HideOrShowDimensions map to an empty
    /// string.
    /// </summary>
    public static readonly Dictionary<InputActionTypes, string> LanTextDic = new()
        {
            { InputActionTypes.None, "GL_Select" },
            { InputActionTypes.MultipleSelect, "CS_SL_Sim_Multiple_Select" },
            { InputActionTypes.Pan, "CS_SL_Sim_Pan" },
            { InputActionTypes.AutoAdjust, "O_PJ_AZS_AutoAdjust_Completed_Zoom" },
            { InputActionTypes.FirstPersonRotate, "CS_SL_Sim_Fist_Person_Rotate" },
            { InputActionTypes.ContextMenu, "CS_SL_Sim_Context_Menu" },
            { InputActionTypes.RangeSelect, "CS_SL_Sim_Range_Select" },
            { InputActionTypes.Orbit, "CS_SL_Sim_Orbit" },
            { InputActionTypes.Dolly, "CS_SL_Sim_Dolly" },
            { InputActionTypes.TopView2D, "CS_SL_Sim_Top_View_2D" },
            { InputActionTypes.FrontView2D, "CS_SL_Sim_Front_View_2D" },
            { InputActionTypes.SideView2D, "CS_SL_Sim_Side_View_2D" },
            { InputActionTypes.TopView3D, "CS_SL_Sim_Top_View_3D" },
            { InputActionTypes.FrontView3D, "CS_SL_Sim_Front_View_3D" },
            { InputActionTypes.SideView3D, "CS_SL_Sim_Side_View_3D" },
            { InputActionTypes.FlipView, "CS_SL_Sim_Flip_View" },
            { InputActionTypes.QuadView, "CS_SL_Sim_Quad_View" },
            { InputActionTypes.FrameAll, "CS_SL_Sim_Focus_All" },
            { InputActionTypes.CameraShiftFront, "CS_SL_Sim_Camera_Shift_Front" },
            { InputActionTypes.CameraShiftBack, "CS_SL_Sim_Camera_Shift_Back" },
            { InputActionTypes.CameraShiftTop, "CS_SL_Sim_Camera_Shift_Top" },
            { InputActionTypes.None_P, "" },
            { InputActionTypes.CycleIsometric, "CS_SL_Sim_Cycle_Insometric_3D" },
            { InputActionTypes.ToggleViewSettings, "CS_SL_Sim_Toggle_View_Settings" },
            { InputActionTypes.FocusonSelection, "CS_SL_Sim_Focus_Selection" },
            { InputActionTypes.CameraShiftLeft, "CS_SL_Sim_Camera_Shift_Left" },
            { InputActionTypes.CameraShiftRight, "CS_SL_Sim_Camera_Shift_Right" },
            { InputActionTypes.CameraShiftBottom, "CS_SL_Sim_Camera_Shift_Bottom" },
            { InputActionTypes.SelectMode, "CS_SL_Sim_Select_Mode" },
            { InputActionTypes.RotateMode, "CS_SL_Sim_Rotate_Mode" },
            { InputActionTypes.Copy, "S_DL_Copy" },
            { InputActionTypes.Paste, "S_DL_Paste" },
            { InputActionTypes.HideOrShow, "S_ShowHide" },
            { InputActionTypes.HideOrShowDimensions, "" },
            { InputActionTypes.DimensionsMode, "CS_SL_Sim_Dimensions_Mode" },
            { InputActionTypes.MoveMode, "CS_SL_Sim_Move_Mode" },
            { InputActionTypes.ResizeMode, "CS_SL_Sim_Scale_Mode" },
            { InputActionTypes.Duplicate, "S_DL_ContexMenu_Duplicate" },
            { InputActionTypes.Delete, "GL_Delete" },
            { InputActionTypes.LockOrUnlock, "S_DL_LockUnlock" },
            { InputActionTypes.GroupOrUngroup, "S_DL_Collect" },
            { InputActionTypes.GridSnap10x, "CS_SL_Sim_Grid_Snap_10" },
            { InputActionTypes.AngleSnap1, "CS_SL_Sim_Angle_Snap_1" },
            { InputActionTypes.AdjustValue10x, "CS_SL_Sim_Adjust_Value_10" },
            { InputActionTypes.MoveUpin2DView, "CS_SL_Sim_Move_Up_2DView" },
            { InputActionTypes.MoveRightin2DView, "CS_SL_Sim_Move_Right_2DView" },
            { InputActionTypes.GridSnap100x, "CS_SL_Sim_Grid_Snap_100" },
            { InputActionTypes.AngleSnap15, "CS_SL_Sim_Angle_Snap_15" },
            { InputActionTypes.AdjustValue100x, "CS_SL_Sim_Adjust_Value_100" },
            { InputActionTypes.MoveDownin2DView, "CS_SL_Sim_Move_Down_2DView" },
            { InputActionTypes.MoveLeftin2DView, "CS_SL_Sim_Move_Left_2DView" },
      { InputActionTypes.None_Q, "CS_SL_Sim_Take_Screenshot" },
            { InputActionTypes.ShowExportMenu, "CS_SL_Sim_Show_Export_Menu" },
      { InputActionTypes.ShowScreenshotList, "CS_SL_Sim_Show_Screenshot_List" },
      { InputActionTypes.ShowOrHideShortcutList, "CS_SL_Sim_Show_Hide_Shortcut_List" },
      { InputActionTypes.SaveFile, "C_File_SaveFile" },
            { InputActionTypes.SaveAs, "C_File_SaveAs" },
            { InputActionTypes.Undo, "GL_Undo" },
            { InputActionTypes.Redo, "GL_Redo" },
            { InputActionTypes.ShowOrHideLeftPanel, "CS_SL_Common_HideShow_Left" },
            { InputActionTypes.ShowOrHideRightPanel, "CS_SL_Common_HideShow_Right" },
      };
    #endregion LanguageText

    /// <summary>
    /// Win32 import that fills point with the cursor's screen coordinates and returns false on
    /// failure.
    /// </summary>
    [DllImport("user32.dll")]
    static extern bool GetCursorPos(out System.Drawing.Point point);

    /// <summary>
    /// Win32 import that reports a key's physical state at the moment of the call, independent of
    /// the WPF event queue. The high bit of the result (0x8000) is set while the key is down, which
    /// is why every caller masks with 0x8000.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    #region Load and Save Methods

    /// <summary>
    /// Loads the shortcut list from disk and refreshes the shortcut dictionary.
    /// If not all shortcut groups are loaded yet, it writes the default configurations first.
    /// </summary>
    public static void LoadShortCutList()
    {
      // On the first call the dictionary is empty, so the defaults in AllConfigs are written to
      // disk before reading, replacing any existing files. Once every index is filled, later calls
      // read the files on disk as they are. If a load leaves any index empty, the count stays
      // below AllConfigs.Length and the defaults are written again on the next call.
      if (AllKeyShortcutsGroups == null || AllKeyShortcutsGroups.Count < AllConfigs.Length)
        SaveConfig();

      string fullFilePath = "";

      for (var i = 0; i < AllConfigs.Length; i++)
      {
        // The file for entry i is stored under key i, which keeps each dictionary key tied to the
        // AllConfigs order.
        fullFilePath = GetFullFilePath(AllConfigs[i].JsonFileName);

        // A missing file is skipped without error, leaving any group already stored under this
        // index in place.
        if (File.Exists(fullFilePath))
        {
          using (StreamReader sr = File.OpenText(fullFilePath))
          {
            JsonSerializer serializer = new()
            {
              Formatting = Formatting.Indented
            };

            try
            {
              // The pattern test discards a null result, such as a file whose JSON is the literal
              // null, so nothing is stored for that index.
              if (serializer.Deserialize(sr, typeof(KeyShortcutsGroup)) is KeyShortcutsGroup rootNode)
              {
                if (rootNode != null)
                {
                  try
                  {
                    // Prepare unity keyboard modifiers from Keyboard input
                    if (rootNode.Shortcuts != null && rootNode.Shortcuts.Count > 0)
                    {
                      // The Unity fields come from numeric enum casts, so they hold the intended
                      // keys only where UnityKey and UnityModifierKeys share the numeric values of
                      // WPF Key and ModifierKeys. UnityModifiers is replaced with a new list on
                      // each load, so repeated loads do not pile up entries.
                      foreach (KeyShortcut item in rootNode.Shortcuts)
                      {
                        // Unity Keyboard key
                        item.Input.UnityKeyboardKey = (UnityKey)item.Input.KeyboardKey;

                        // Unity Keyboard modifers
                        item.Input.UnityModifiers = new List<UnityModifierKeys>();
                        // An entry whose Modifiers is null or empty ends up with an empty,
                        // non-null UnityModifiers list.
                        if (item.Input.Modifiers != null && item.Input.Modifiers.Count > 0)
                        {
                          foreach (ModifierKeys modiferKey in item.Input.Modifiers)
                          {
                            item.Input.UnityModifiers.Add((UnityModifierKeys)modiferKey);
                          }
                        }
                      }
                    }

                    // Replaces the previous group for this file. Because the property has a public
                    // setter it can be null; that case is logged through LogUtils and the loop
                    // goes on to the next file.
                    if (AllKeyShortcutsGroups != null)
                      AllKeyShortcutsGroups[i] = rootNode;
                    else
                    {
                      throw new InvalidOperationException("KeyShortcutUtils.cs AllKeyShortcutsGroups is null");
                    }
                  }
                  catch (InvalidOperationException ex)
                  {
                    LogUtils.Error(ex);
                  }
                }
              }
            }
            catch (Exception)
            {
              // Any failure while deserializing or converting, other than the
              // InvalidOperationException handled inside, ends the load here. It is replaced by
              // this InvalidOperationException, and later files in AllConfigs are not read. Groups
              // already stored for earlier files stay in the dictionary.
              throw new InvalidOperationException("KeyShortcutUtils.cs rootNode is null");
            }
          } 
        }
      }
    }

    /// <summary>
    /// Saves all shortcut configurations (mouse and keyboard) to disk.
    /// </summary>
    public static void SaveConfig()
    {
      // Writes every default in AllConfigs regardless of what is loaded in memory, so any shortcut
      // edits stored in these files are replaced.
      foreach (var configItem in AllConfigs)
      {
        string destDir = Path.Combine(Utilities.GetGlobalPath(), "Sim", "ShortCut");
        if (destDir != null)
        {
          // Creating the folder first lets File.CreateText succeed when the ShortCut folder does
          // not exist yet.
          if (!Directory.Exists(destDir))
          {
            Directory.CreateDirectory(destDir);
          }

          // File.CreateText truncates an existing file, so the old content is gone before
          // serialization starts.
          using (StreamWriter sw = File.CreateText(Path.Combine(destDir, configItem.JsonFileName)))
          {
            JsonSerializer serializer = new()
            {
              Formatting = Formatting.Indented
            };

            try
            {
              // A serialization error is swallowed and the loop moves on. The file then keeps only
              // what was written before the failure, which may be nothing.
              serializer.Serialize(sw, configItem.ConfigObject);
            }
            catch (Exception)
            {
              // Serialize failed
            }
          }
        }
      }
    }

    /// <summary>
    /// Combines the default folder path for shortcuts with the given file name.
    /// </summary>
    private static string GetFullFilePath(string fileName)
    {
      // Builds the same folder path that SaveConfig writes to, so the load reads the files the
      // save produced. A change to one path must be made in the other.
      return Path.Combine(Utilities.GetGlobalPath(), "Sim", "ShortCut", fileName);
    }

    #endregion

    #region Conversion and Matching Methods

    /// <summary>
    /// Returns the KeyShortcutsGroup corresponding to the selected mouse mode index.
    /// If the index is negative, returns the first group as default.
    /// </summary>
    public static KeyShortcutsGroup GetSelectedMouseShortcutGroup(int selectedMouseModeIndex)
    {
      // A negative index falls back to key 0, the first mouse config. Any other index is used as
      // given, so an index with no loaded group throws KeyNotFoundException. Index 3 or 4 would
      // return the common or keyboard group rather than a mouse group.
      if (selectedMouseModeIndex < 0)
        return AllKeyShortcutsGroups[0]; // default
      else
      {
        return AllKeyShortcutsGroups[selectedMouseModeIndex];
      }
    }

    /// <summary>
    /// Returns the last KeyShortcutsGroup in the dictionary, typically the key shortcut group.
    /// </summary>
    public static KeyShortcutsGroup GetSelectedKeyShortcutGroup()
    {
      // Takes the highest key present rather than a fixed index. For example, with keys 0 to 4
      // loaded it returns key 4, the KeyConfig.json group. On an empty dictionary, Max throws
      // InvalidOperationException.
      int lastIndex = AllKeyShortcutsGroups.Keys.Max();
      return AllKeyShortcutsGroups[lastIndex];
    }

    /// <summary>
    /// Sends the selected mouse and keyboard shortcut configurations to the Simulation Tools.
    /// </summary>
    public static void SaveKeyShortcutConfigs(int _selectedMouseModeIndex, int orbitType)
    {
      // The parameter shadows the static field of the same name. Clamping it here changes only the
      // local value and leaves SelectedMouseModeIndex untouched.
      if (_selectedMouseModeIndex < 0)
      {
        _selectedMouseModeIndex = 0;
      }

      // The array sent on has two entries, the mouse group first and the highest-keyed group
      // second. With all five files loaded and a mouse index from 0 to 2, the CommonConfig group
      // is not part of the message.
      var allGroup = new List<KeyShortcutsGroup>
      {
        GetSelectedMouseShortcutGroup(_selectedMouseModeIndex),
        GetSelectedKeyShortcutGroup()
      };

      // Send key shortcuts info to Simulation Tools
      ToolsMsg usrMsg = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
      // When no ToolsMsg is available, nothing is sent and the method returns without error.
      // orbitType is forwarded unchanged.
      if (usrMsg != null)
        usrMsg.SetSimKeyShortcutsGroupWpf(allGroup.ToArray(), orbitType);
    }


    // --- Conversion and Matching Methods ---

    /// <summary>
    /// Searches for an input combination matching the specified action from all loaded shortcut groups.
    /// </summary>
    public static InputCombination GetInputCombinationByInputActionTypes(InputActionTypes action)
    {
      // Searches every loaded group, including mouse groups that are not currently selected, and
      // returns the first match in dictionary enumeration order. If several groups bind the same
      // action, only one of their inputs comes back.
      foreach (var group in AllKeyShortcutsGroups.Values)
      {
        if (group != null)
        {
          foreach (KeyShortcut shortcut in group.Shortcuts)
          {
            if (shortcut.Action == action)
              return shortcut.Input;
          }
        }
      }

      // Null means no loaded group binds the action. Callers must check for it before passing the
      // result to the matching methods below, which read its members without a null check.
      return null;
    }

    /// <summary>
    /// Determines whether the current keyboard state (via Keyboard class) matches the specified input combination.
    /// </summary>
    public static bool IsInputMatchedByKeys(InputCombination input)
    {
      // 1) Kiểm tra KeyboardKey (nếu có yêu cầu)
      if (input.KeyboardKey != Key.None)
      {
        // Nếu phím chính không được giữ, trả về false
        if (!Keyboard.IsKeyDown(input.KeyboardKey))
          return false;
      }

      // 2) Kiểm tra MouseButtonTypes (nếu có yêu cầu)
      // Nếu phím bấm != none và chuột cũng bị giữ thì cũng trả về false
      if (input.MouseSource == MouseButtonTypes.None)
      {
        // Reads WPF keyboard state at call time. A shortcut with no mouse source fails while any
        // mouse button is held, so a keyboard-only shortcut does not fire during a drag. A
        // shortcut with a mouse source skips this test, and this method never checks the button
        // itself.
        if (WindowsFocusService.GetMouseAnyButtonDown() == true)
          return false;
      }

      // 3) Gom trạng thái hiện tại ModifierKeys từ WPF
      var currentMods = ModifierKeys.None;
      // Left and right variants fold into one flag each, so either Ctrl key satisfies Control.
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        currentMods |= ModifierKeys.Control;
      if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
        currentMods |= ModifierKeys.Alt;
      if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        currentMods |= ModifierKeys.Shift;
      if (Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin))
        currentMods |= ModifierKeys.Windows;

      // 4) Gom các modifiers mà shortcut yêu cầu
      var requiredMods = ModifierKeys.None;
      // A null Modifiers list requires no modifiers at all. Duplicate entries are harmless,
      // because OR-ing the same flag twice changes nothing.
      if (input.Modifiers != null)
      {
        foreach (var mod in input.Modifiers)
          requiredMods |= mod;
      }

      // Điều kiện phím chính và bổ trợ đều chuẩn
      bool isKeyMatch = (input.KeyboardKey == Key.None) || Keyboard.IsKeyDown(input.KeyboardKey);
      // The comparison is exact, not a subset test. For a Ctrl+S shortcut with Shift also held,
      // currentMods is Control|Shift, which differs from Control, so the method returns false.
      bool isModMatch = (currentMods == requiredMods);

      return isKeyMatch && isModMatch;
    }

    /// <summary>
    /// Determines whether the pressed keyboard event matches the specified input combination.
    /// </summary>
    public static bool IsInputMatchedByKeys(InputCombination input, KeyPressedEventArgs e)
    {
      // 1) Kiểm tra KeyboardKey (nếu có yêu cầu)
      // Nếu phím chính không được giữ, trả về false
      if (input.KeyboardKey != Key.None)
      {
        // Compares the key carried by the event instead of polling the keyboard, so the result
        // reflects the key that raised the event.
        if (e.Key != input.KeyboardKey)
          return false;
      }

      // 2) Kiểm tra MouseButtonTypes (nếu có yêu cầu)
      // Nếu phím bấm != none và chuột cũng bị giữ thì cũng trả về false
      if (input.MouseSource == MouseButtonTypes.None)
      {
        // Mouse buttons are still polled live through WindowsFocusService, while the key and the
        // modifiers come from the event.
        if (WindowsFocusService.GetMouseAnyButtonDown() == true)
          return false;
      }


      // 3) Gom các modifiers mà shortcut yêu cầu
      var requiredMods = ModifierKeys.None;
      if (input.Modifiers != null)
      {
        foreach (var mod in input.Modifiers)
          requiredMods |= mod;
      }

      // Điều kiện phím chính và bổ trợ đều chuẩn
      bool isKeyMatch = (input.KeyboardKey == Key.None) || (input.KeyboardKey == e.Key);
      // The event's modifiers must equal the required set exactly. For example, requiredMods
      // Control against e.Modifiers Control|Alt fails.
      bool isModMatch = (e.Modifiers == requiredMods);

      return isKeyMatch && isModMatch;
    }

    /// <summary>
    /// Determines whether the keyboard input combination matches the current key state using Unity/Windows virtual key codes.
    /// </summary>
    public static bool IsInputMatchedByVirtualKeys(InputCombination input)
    {
      // Polls Win32 key state instead of WPF, so it reads physical keys whether or not a WPF
      // element has keyboard focus. Both flags start true, so a shortcut with no key and no
      // modifiers passes as long as no modifier is held. For a shortcut with no mouse source, no
      // mouse button may be held either.
      bool isKeyMatch = true;
      bool isModMatch = true;

      // 1) Kiểm tra KeyboardKey (nếu có yêu cầu)
      if (input.KeyboardKey != Key.None)
      {
        // Chuyển đổi Key sang ký hiệu thực tế của window
        int vk = KeyToVirtualKey(input.KeyboardKey);
        // Keys outside KeyToVirtualKey's table, such as Key.Insert, yield -1, so this method can
        // never match them.
        if (vk == -1)
        {
          isKeyMatch = false;
        }
        else
        {
          // Only the high bit means "down now"; the low bit of the GetAsyncKeyState result is
          // ignored.
          bool isPressed = (GetAsyncKeyState(vk) & 0x8000) != 0;
          isKeyMatch = isPressed;
        }
      }

      // 2) Kiểm tra MouseButtonTypes (nếu có yêu cầu)
      // Nếu phím bấm != none và chuột cũng bị giữ thì cũng trả về false
      if (input.MouseSource == MouseButtonTypes.None)
      {
        // This mouse test returns before the modifiers are read, so for a shortcut with no mouse
        // source, a held button fails the match whatever the keys are.
        if (WindowsFocusService.GetMouseAnyButtonDown() == true)
          return false;
      }

      // 3) Modifiers
      if (input.Modifiers != null && input.Modifiers.Count > 0)
      {
        // LCtrl = 0xA2, RCtrl = 0xA3
        bool isControlDown = (GetAsyncKeyState(0xA2) & 0x8000) != 0
          || (GetAsyncKeyState(0xA3) & 0x8000) != 0;
        // LShift = 0xA0, RShift = 0xA1
        bool isShiftDown = (GetAsyncKeyState(0xA0) & 0x8000) != 0
                 || (GetAsyncKeyState(0xA1) & 0x8000) != 0;
        // LAlt = 0xA4, RAlt = 0xA5
        bool isAltDown = (GetAsyncKeyState(0xA4) & 0x8000) != 0
                 || (GetAsyncKeyState(0xA5) & 0x8000) != 0;
        // LWin = 0x5B, RWin = 0x5C
        bool isWindowsDown = (GetAsyncKeyState(0x5B) & 0x8000) != 0
                    || (GetAsyncKeyState(0x5C) & 0x8000) != 0;

        // So sánh xem shortcut có yêu cầu Ctrl/Shift/Alt/Windows hay không
        var requiredCtrl = input.Modifiers.Contains(ModifierKeys.Control);
        var requiredShift = input.Modifiers.Contains(ModifierKeys.Shift);
        var requiredAlt = input.Modifiers.Contains(ModifierKeys.Alt);
        var requiredWindows = input.Modifiers.Contains(ModifierKeys.Windows);
        // The two four-slot arrays line up by index as Ctrl, Shift, Alt and Windows, so both must
        // keep the same order.
        bool[] pressedMods = new bool[4];
        bool[] requireMods = new bool[4];
        requireMods[0] = requiredCtrl;
        requireMods[1] = requiredShift;
        requireMods[2] = requiredAlt;
        requireMods[3] = requiredWindows;

        pressedMods[0] = isControlDown;
        pressedMods[1] = isShiftDown;
        pressedMods[2] = isAltDown;
        pressedMods[3] = isWindowsDown;

        // Every slot must agree in both directions: a required modifier that is not held, or a
        // held modifier that is not required, fails the match. For example, Modifiers [Control]
        // with Ctrl and Shift down sets requireMods[1] false against pressedMods[1] true. When the
        // list is null or empty, the else branch ORs the eight left/right modifier states and
        // fails if any high bit is set.
        for (int i = 0; i < requireMods.Length; i++)
        {
          // Nếu config yêu cầu modifier nhưng người dùng không giữ → không match
          if (requireMods[i] != pressedMods[i])
            isModMatch = false;
        }
      }
      else
        isModMatch = ((GetAsyncKeyState(0xA2) | GetAsyncKeyState(0xA3) | GetAsyncKeyState(0xA0) | GetAsyncKeyState(0xA1)
          | GetAsyncKeyState(0xA4) | GetAsyncKeyState(0xA5) | GetAsyncKeyState(0x5B) | GetAsyncKeyState(0x5C)) & 0x8000) == 0;

      // Nếu modifier khớp, kiểm tra key chính (nếu có)
      return isModMatch && isKeyMatch;
    }

    /// <summary>
    /// Determines whether the specified input combination matches a mouse event.
    /// </summary>
    public static bool IsInputMatchedByMouse(InputCombination input, MouseButtonEventArgs e)
    {
      // Only ChangedButton is compared; the input's keyboard key and modifiers are not checked
      // here. Callers that need those must also call one of the key matchers.
      bool isKeyMatch = true;

      // MouseWheel and None have no case, so they match any button event.
      if (input.MouseSource != MouseButtonTypes.None)
      {
        // Each case returns at once, so the assignment to isKeyMatch only carries the value out.
        // For example, MouseRight with e.ChangedButton Left returns false.
        switch (input.MouseSource) 
        { 
          case MouseButtonTypes.MouseLeft:
            return isKeyMatch = (e.ChangedButton == MouseButton.Left);
          case MouseButtonTypes.MouseRight:
            return isKeyMatch = (e.ChangedButton == MouseButton.Right);
          case MouseButtonTypes.MouseMiddle:
            return isKeyMatch = (e.ChangedButton == MouseButton.Middle);
          default:
            return isKeyMatch;
        }
      }

      return isKeyMatch;
    }

    /// <summary>
    /// Determines whether the input combination matches the current virtual mouse button state.
    /// </summary>
    public static bool IsInputMatchedByVirtualMouse(InputCombination input)
    {
      // Unlike IsInputMatchedByMouse, a None or MouseWheel source never matches here, because
      // MouseToVirtualKey returns -1 for both.
      bool isKeyMatch = true;

      // Chuyển đổi Key sang ký hiệu thực tế của window
      int vk = MouseToVirtualKey(input.MouseSource);
      if (vk == -1)
      {
        isKeyMatch = false;
      }
      else
      {
        // Reads the live button state, so the result says whether the button is held now, not
        // whether it was just clicked.
        bool isPressed = (GetAsyncKeyState(vk) & 0x8000) != 0;
        isKeyMatch = isPressed;
      }

      return isKeyMatch;
    }
    #endregion

    /// <summary>
    /// Converts a WPF Key to a Windows Virtual Key code.
    /// </summary>
    public static int KeyToVirtualKey(System.Windows.Input.Key key)
    {
      // Maps each key to a Windows virtual-key code through an explicit table. Letters and top-row
      // digits use their uppercase ASCII codes, for example Key.A gives 0x41 and Key.D0 gives
      // 0x30. Any key not listed, including every modifier key, returns -1, which
      // IsInputMatchedByVirtualKeys treats as no match.
      switch (key)
      {
        // Chữ cái (A-Z)
        case Key.A: return 0x41;
        case Key.B: return 0x42;
        case Key.C: return 0x43;
        case Key.D: return 0x44;
        case Key.E: return 0x45;
        case Key.F: return 0x46;
        case Key.G: return 0x47;
        case Key.H: return 0x48;
        case Key.I: return 0x49;
        case Key.J: return 0x4A;
        case Key.K: return 0x4B;
        case Key.L: return 0x4C;
        case Key.M: return 0x4D;
        case Key.N: return 0x4E;
        case Key.O: return 0x4F;
        case Key.P: return 0x50;
        case Key.Q: return 0x51;
        case Key.R: return 0x52;
        case Key.S: return 0x53;
        case Key.T: return 0x54;
        case Key.U: return 0x55;
        case Key.V: return 0x56;
        case Key.W: return 0x57;
        case Key.X: return 0x58;
        case Key.Y: return 0x59;
        case Key.Z: return 0x5A;

        // Số (0-9 trên bàn phím thường, không phải NumPad)
        case Key.D0: return 0x30; // '0'
        case Key.D1: return 0x31;
        case Key.D2: return 0x32;
        case Key.D3: return 0x33;
        case Key.D4: return 0x34;
        case Key.D5: return 0x35;
        case Key.D6: return 0x36;
        case Key.D7: return 0x37;
        case Key.D8: return 0x38;
        case Key.D9: return 0x39;

        // Numpad
        case Key.NumPad0: return 0x60;
        case Key.NumPad1: return 0x61;
        case Key.NumPad2: return 0x62;
        case Key.NumPad3: return 0x63;
        case Key.NumPad4: return 0x64;
        case Key.NumPad5: return 0x65;
        case Key.NumPad6: return 0x66;
        case Key.NumPad7: return 0x67;
        case Key.NumPad8: return 0x68;
        case Key.NumPad9: return 0x69;
        case Key.Multiply: return 0x6A; // '*'
        case Key.Add: return 0x6B; // '+'
        case Key.Subtract: return 0x6D; // '-'
        case Key.Decimal: return 0x6E;  // '.'
        case Key.Divide: return 0x6F;   // '/'

        // Mũi tên
        case Key.Up: return 0x26;
        case Key.Down: return 0x28;
        case Key.Left: return 0x25;
        case Key.Right: return 0x27;

        // Function keys
        case Key.F1: return 0x70;
        case Key.F2: return 0x71;
        case Key.F3: return 0x72;
        case Key.F4: return 0x73;
        case Key.F5: return 0x74;
        case Key.F6: return 0x75;
        case Key.F7: return 0x76;
        case Key.F8: return 0x77;
        case Key.F9: return 0x78;
        case Key.F10: return 0x79;
        case Key.F11: return 0x7A;
        case Key.F12: return 0x7B;
        case Key.F13: return 0x7C;
        case Key.F14: return 0x7D;
        case Key.F15: return 0x7E;
        case Key.F16: return 0x7F;
        case Key.F17: return 0x80;
        case Key.F18: return 0x81;
        case Key.F19: return 0x82;
        case Key.F20: return 0x83;
        case Key.F21: return 0x84;
        case Key.F22: return 0x85;
        case Key.F23: return 0x86;
        case Key.F24: return 0x87;

        // Phím đặc biệt
        case Key.Space: return 0x20;
        case Key.Enter: return 0x0D;  // VK_RETURN
        case Key.Escape: return 0x1B;
        case Key.Tab: return 0x09;
        case Key.Back: return 0x08;   // VK_BACK
        case Key.Delete: return 0x2E;
        case Key.Home: return 0x24;
        case Key.End: return 0x23;
        case Key.PageUp: return 0x21;
        case Key.PageDown: return 0x22;

        // Caps Lock, Num Lock, Scroll Lock
        case Key.CapsLock: return 0x14;
        case Key.NumLock: return 0x90;
        case Key.Scroll: return 0x91;

        // Mặc định: không thể chuyển hoặc không hỗ trợ
        default: return -1;
      }
    }

    /// <summary>
    /// True nếu VK là bất kỳ phím modifier (trái/phải)
    /// </summary>
    public static bool IsModifierKey(Key key)
    {
      // The check compares the Windows virtual key code that WPF reports for the key.
      int vk = KeyInterop.VirtualKeyFromKey(key);
      // Uses WPF's KeyInterop conversion rather than KeyToVirtualKey, which has no modifier
      // entries. Only the eight left/right-specific codes count; any other code returns false.
      return
              vk == 0xA2 || vk == 0xA3 || // LCtrl, RCtrl
              vk == 0xA0 || vk == 0xA1 || // LShift, RShift
              vk == 0xA4 || vk == 0xA5 || // LMenu(Alt), RMenu(Alt)
              vk == 0x5B || vk == 0x5C;   // LWin, RWin
    }

    /// <summary>
    /// Converts a MouseButtonTypes enum value to its corresponding virtual key code.
    /// </summary>
    public static int MouseToVirtualKey(MouseButtonTypes mbType)
    {
      // IsInputMatchedByVirtualMouse passes the returned values to GetAsyncKeyState as virtual-key
      // codes.
      switch (mbType)
      {
        case MouseButtonTypes.MouseLeft: return 0x01; // MK_LBUTTON
        case MouseButtonTypes.MouseRight: return 0x02; // MK_RBUTTON
        case MouseButtonTypes.MouseMiddle: return 0x04; // MB_MBUTTON

        // MouseWheel, None and any other value have no key that can be polled, so they return -1.
        default: return -1; // Default value
      }
    }
  }
}
