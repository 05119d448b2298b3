/*
 * Defines built-in input bindings as four named shortcut groups: three alternative mouse schemes
 * and one keyboard set. Each KeyShortcut pairs an InputActionTypes value and a display label with
 * an InputCombination. That combination is built from a modifier list, a key, a mouse source and
 * an OperationTypes trigger. The class has no lookup or matching logic, so callers read the static
 * fields directly and iterate each Shortcuts list in the order written here. A caller picks one of
 * the mouse groups and uses it together with KeyConfig.
 */
using System.Collections.Generic;
using LorviZa.Model;

/// <summary>
/// Holds four built-in shortcut groups as static fields and no methods. Static field initializers
/// run once, in declaration order, the first time the class is used. No code in this class checks
/// entries for repeated actions or repeated inputs. Any uniqueness among them holds only because of
/// how the entries are written. Across all four groups the only modifiers named are LeftControl,
/// LeftAlt and RightCommand. The three mouse groups set TitleGroup to an empty string. The keyboard
/// group sets it to ViewControls, Edit, TransformControls or Utilities.
/// </summary>
public static class CreateKeyShortcuts
{
    /// <summary>
    /// This field is static and not readonly. Every reader gets the same group instance for the
    /// life of the app domain. Reassigning the field, or adding, removing or changing items in its
    /// Shortcuts list, changes what every later reader sees. Each entry constructs its own
    /// UnityModifiers list. Editing one entry's modifiers therefore never alters another entry's or
    /// another group's list.
    /// </summary>
    public static KeyShortcutsGroup DefaultMouseConfig = new KeyShortcutsGroup
    {
        Name = "Default",
        Shortcuts = new List<KeyShortcut>
        {
            new KeyShortcut
            {
                // The Default group holds 9 entries, all mouse-driven. Each leaves
                // UnityKeyboardKey at None and TitleGroup empty. Several entries share a button. A
                // Left mouse down is Select when bare and MultipleSelect with LeftControl. A Left
                // drag is RangeSelect with RightCommand and Orbit with LeftAlt. The Right button
                // is ContextMenu on mouse down, FirstPersonRotate on a bare hold, and Dolly on a
                // hold with LeftAlt. An entry is thus identified by button, OperationType and
                // modifier list together. Making any two entries equal in all three would leave
                // one input naming two actions. The Middle button is used once, for Pan with
                // OnMouseHoldDrag. The wheel is used once, for Zoom with OnMouseDown.
                Action = InputActionTypes.Select,
                DisplayName = "Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MultipleSelect,
                DisplayName = "Multiple Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Pan,
                DisplayName = "Pan",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseMiddle,
                    OperationType = OperationTypes.OnMouseHoldDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Zoom,
                DisplayName = "Zoom",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseWheel,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.FirstPersonRotate,
                DisplayName = "First Person Rotate",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseHold,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ContextMenu,
                DisplayName = "Context Menu",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.RangeSelect,
                DisplayName = "Range Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Orbit,
                DisplayName = "Orbit",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Alt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Dolly,
                DisplayName = "Dolly",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Alt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseHold,
                    
                },TitleGroup = ""
            },
        }
    };

    //模拟三键鼠标
    public static KeyShortcutsGroup Emulate3ButtonMouseConfig = new KeyShortcutsGroup
    {
        Name = "Emulate3ButtonMouse",
        Shortcuts = new List<KeyShortcut>
        {
            new KeyShortcut
            {
                // This group holds 11 entries, and Pan and Zoom each appear twice. Pan is on a
                // bare Middle hold-drag and on a LeftAlt+Left drag. Zoom is on the wheel and on an
                // entry with MouseSource None and no key under OnMouseClickHold. That last entry
                // is told apart from the wheel entry by nothing but its OperationType. Because
                // Action repeats, anything that indexes this list by Action must keep more than
                // one entry per action. Compared with Default, Orbit moves from LeftAlt+Left drag
                // to a bare Left drag. Dolly moves from LeftAlt+Right hold to a bare Right hold,
                // and FirstPersonRotate moves from a bare Right hold to LeftAlt+Right hold, so
                // those two swap modifiers. Bare Left now carries Select on mouse down and Orbit
                // on drag. Bare Right carries ContextMenu on mouse down and Dolly on hold. In each
                // of these pairs OperationType alone separates the two actions. RangeSelect keeps
                // RightCommand+Left drag, and MultipleSelect keeps LeftControl+Left down, as in
                // the other sets.
                Action = InputActionTypes.Select,
                DisplayName = "Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MultipleSelect,
                DisplayName = "Multiple Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Pan,
                DisplayName = "Pan",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseMiddle,
                    OperationType = OperationTypes.OnMouseHoldDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Pan,
                DisplayName = "Pan",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Alt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Zoom,
                DisplayName = "Zoom",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseWheel,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },  
            new KeyShortcut
            {
                Action = InputActionTypes.Zoom,
                DisplayName = "Zoom",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnMouseClickHold,
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.FirstPersonRotate,
                DisplayName = "First Person Rotate",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Alt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseHold,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ContextMenu,
                DisplayName = "Context Menu",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.RangeSelect,
                DisplayName = "Range Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Orbit,
                DisplayName = "Orbit",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Dolly,
                DisplayName = "Dolly",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseHold,
                    
                },TitleGroup = ""
            },
        }
    };

    //CAD鼠标配置
    public static KeyShortcutsGroup CADMouseConfig = new KeyShortcutsGroup
    {
        Name = "CAD",
        Shortcuts = new List<KeyShortcut>
        {
            new KeyShortcut
            {
                // This group holds 7 entries and has no FirstPersonRotate or Dolly entry. Its
                // Select, MultipleSelect, Pan, Zoom, ContextMenu and RangeSelect entries carry the
                // same inputs as the Default group's entries for those actions. The Middle button
                // hold-drag is Pan when bare and Orbit with RightCommand held. Button and
                // OperationType are equal for the two, so the modifier list is the only thing that
                // separates them. RightCommand also appears with a Left drag for RangeSelect. The
                // same modifier therefore selects Orbit or RangeSelect depending on the button.
                // Every entry leaves UnityKeyboardKey at None and TitleGroup empty.
                Action = InputActionTypes.Select,
                DisplayName = "Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MultipleSelect,
                DisplayName = "Multiple Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Pan,
                DisplayName = "Pan",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseMiddle,
                    OperationType = OperationTypes.OnMouseHoldDrag,
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Zoom,
                DisplayName = "Zoom",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseWheel,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ContextMenu,
                DisplayName = "Context Menu",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.RangeSelect,
                DisplayName = "Range Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseLeft,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Orbit,
                DisplayName = "Orbit",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.MouseMiddle,
                    OperationType = OperationTypes.OnMouseHoldDrag,
                    
                },TitleGroup = ""
            }
        }
    };

    //功能快捷键配置
    public static KeyShortcutsGroup KeyConfig = new KeyShortcutsGroup
    {
        Name = "KeyConfig",
        Shortcuts = new List<KeyShortcut>
        {
            // New View Controls
            new KeyShortcut
            {
                // KeyConfig holds 44 entries: 18 ViewControls, 12 Edit, 10 TransformControls and 4
                // Utilities. Several keys are reused and are told apart only by another field. D1
                // to D3 alone choose the 2D views, and with Alt they choose the 3D views. W, S, A,
                // D and E choose one action with MouseSource None and a camera shift with
                // MouseRight. D with Control is Duplicate, and V with Control is Paste. So a
                // matcher must compare modifiers and MouseSource as well as the key. The Transform
                // entries with key None rely on modifiers and OperationType alone, and some pairs
                // of them carry identical inputs.
                Action = InputActionTypes.TopView2D,
                DisplayName = "Top View (2D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D1,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                },
                TitleGroup="ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.FrontView2D,
                DisplayName = "Front View (2D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D2,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                },
                TitleGroup="ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.SideView2D,
                DisplayName = "Side View (2D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D3,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                },
                TitleGroup="ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.TopView3D,
                DisplayName = "Top View (3D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Alt},
                    UnityKeyboardKey = UnityKey.D1,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.FrontView3D,
                DisplayName = "Front View (3D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>{UnityModifierKeys.Alt},
                    UnityKeyboardKey = UnityKey.D2,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.SideView3D,
                DisplayName = "Side View (3D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>{UnityModifierKeys.Alt},
                    UnityKeyboardKey = UnityKey.D3,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },


            new KeyShortcut
            {
                Action = InputActionTypes.FlipView,
                DisplayName = "Flip View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D4,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.QuadView,
                DisplayName = "Quad View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Keypad8,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.FrameAll,
                DisplayName = "Frame All",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.A,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CameraShiftFront,
                DisplayName = "Camera Shift (Front)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.W,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CameraShiftBack,
                DisplayName = "Camera Shift (Back)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.S,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CameraShiftTop,
                DisplayName = "Camera Shift (Top)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Q,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionCameraBase,
                DisplayName = "Cycle Isometric",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D0,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionWindow,
                DisplayName = "Toggle View Settings",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.V,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.FocusonSelection,
                DisplayName = "Focus on Selection",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.F,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CameraShiftBottom,
                DisplayName = "Camera Shift (Bottom)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.E,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CameraShiftLeft,
                DisplayName = "Camera Shift (Left)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.A,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CameraShiftRight,
                DisplayName = "Camera Shift (Right)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D,
                    MouseSource = MouseButtonTypes.MouseRight,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },

            // Edit Commands
            new KeyShortcut
            {
                Action = InputActionTypes.RotateMode, // W
                DisplayName = "Select Mode",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.W,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionRotateRotateMode,
                DisplayName = "Rotate Mode",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.R,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Copy,
                DisplayName = "Copy",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control},
                    UnityKeyboardKey = UnityKey.C,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Paste,
                DisplayName = "Paste",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control},
                    UnityKeyboardKey = UnityKey.V,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },

            new KeyShortcut
            {
                Action = InputActionTypes.HideOrShow, // H
                DisplayName = "Hide/Show",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.H,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.HideOrShowDimensions, // D
                DisplayName = "Hide/Show Dimensions",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.D,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MoveMode,
                DisplayName = "Move Mode",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { },
                    UnityKeyboardKey = UnityKey.E,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ResizeMode,
                DisplayName = "Resize Mode",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { },
                    UnityKeyboardKey = UnityKey.T,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Duplicate,
                DisplayName = "Duplicate",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control},
                    UnityKeyboardKey = UnityKey.D,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Delete,
                DisplayName = "Delete",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Delete,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.LockOrUnlock,
                DisplayName = "Lock/Unlock",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.L,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.GroupOrUngroup,
                DisplayName = "Group/Ungroup",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control},
                    UnityKeyboardKey = UnityKey.G,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },

            // Transform Controls
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveShift0,
                DisplayName = "Grid Snap 10x",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command},
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.WhileHeld
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveShift1,
                DisplayName = "Angle Snap 1°",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command},
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.WhileHeld
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveAlt0,
                DisplayName = "Adjust Value 10x",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Command},
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.While2Held
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveAlt1,
                DisplayName = "Move Up in 2D View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Up,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveAlt2,
                DisplayName = "Move Right in 2D View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Right,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "TransformControls"
            },

            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveShiftAlt0,
                DisplayName = "Grid Snap 100x",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control, UnityModifierKeys.Command},
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.WhileHeld
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveShiftAlt1,
                DisplayName = "Angle Snap 15°",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control, UnityModifierKeys.Command},
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.WhileHeld
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveShiftAlt2,
                DisplayName = "Adjust Value 100x",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.Control, UnityModifierKeys.Command},
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.While2Held
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveShiftAlt3,
                DisplayName = "Move Down in 2D View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Down,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "TransformControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionMoveOut,
                DisplayName = "Move Left in 2D View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Left,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "TransformControls"
            },

            // Utilities
            new KeyShortcut
            {
                Action = InputActionTypes.TakeScreenshot,
                DisplayName = "Take Screenshot",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.S,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Utilities"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ShowExportMenu,
                DisplayName = "Open Export Menu",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.X,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Utilities"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ShowScreenshotList,
                DisplayName = "Open Screenshot List",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.P,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Utilities"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ShowOrHideShortcutList,
                DisplayName = "Open Shortcut List",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.O,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Utilities"
            }
        }
    };

}
