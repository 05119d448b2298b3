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
                    MouseSource = MouseButtonTypes.Left,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MultipleSelect,
                DisplayName = "Multiple Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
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
                    MouseSource = MouseButtonTypes.Middle,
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
                    MouseSource = MouseButtonTypes.ScrollWheel,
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
                    MouseSource = MouseButtonTypes.Right,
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
                    MouseSource = MouseButtonTypes.Right,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.RangeSelect,
                DisplayName = "Range Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Orbit,
                DisplayName = "Orbit",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftAlt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Dolly,
                DisplayName = "Dolly",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftAlt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Right,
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
                    MouseSource = MouseButtonTypes.Left,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MultipleSelect,
                DisplayName = "Multiple Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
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
                    MouseSource = MouseButtonTypes.Middle,
                    OperationType = OperationTypes.OnMouseHoldDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Pan,
                DisplayName = "Pan",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftAlt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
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
                    MouseSource = MouseButtonTypes.ScrollWheel,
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftAlt },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Right,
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
                    MouseSource = MouseButtonTypes.Right,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.RangeSelect,
                DisplayName = "Range Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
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
                    MouseSource = MouseButtonTypes.Left,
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
                    MouseSource = MouseButtonTypes.Right,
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
                    MouseSource = MouseButtonTypes.Left,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.MultipleSelect,
                DisplayName = "Multiple Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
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
                    MouseSource = MouseButtonTypes.Middle,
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
                    MouseSource = MouseButtonTypes.ScrollWheel,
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
                    MouseSource = MouseButtonTypes.Right,
                    OperationType = OperationTypes.OnMouseDown,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.RangeSelect,
                DisplayName = "Range Select",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Left,
                    OperationType = OperationTypes.OnMouseDrag,
                    
                },TitleGroup = ""
            },
            new KeyShortcut
            {
                Action = InputActionTypes.Orbit,
                DisplayName = "Orbit",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand },
                    UnityKeyboardKey = UnityKey.None,
                    MouseSource = MouseButtonTypes.Middle,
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
                Action = InputActionTypes.ViewSlectionTop2D,
                DisplayName = "Top View (2D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Alpha1,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                },
                TitleGroup="ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionFront2D,
                DisplayName = "Front View (2D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Alpha2,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                },
                TitleGroup="ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionSide2D,
                DisplayName = "Side View (2D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Alpha3,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                },
                TitleGroup="ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionTop3D,
                DisplayName = "Top View (3D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftAlt},
                    UnityKeyboardKey = UnityKey.Alpha1,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionFront3D,
                DisplayName = "Front View (3D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>{UnityModifierKeys.LeftAlt},
                    UnityKeyboardKey = UnityKey.Alpha2,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionSide3D,
                DisplayName = "Side View (3D)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>{UnityModifierKeys.LeftAlt},
                    UnityKeyboardKey = UnityKey.Alpha3,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },


            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionFlip2D,
                DisplayName = "Flip View",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys>(),
                    UnityKeyboardKey = UnityKey.Alpha4,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlection4Section,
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
                Action = InputActionTypes.ViewSlectionZoomToFitAll,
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
                Action = InputActionTypes.ViewSlectionCameraBaseFront,
                DisplayName = "Camera Shift (Front)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.W,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionCameraBaseBack,
                DisplayName = "Camera Shift (Back)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.S,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionCameraBaseTop,
                DisplayName = "Camera Shift (Top)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.Q,
                    MouseSource = MouseButtonTypes.None,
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
                    UnityKeyboardKey = UnityKey.Alpha0,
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
                Action = InputActionTypes.ViewSlectFocus,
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
                Action = InputActionTypes.ViewSlectionCameraBaseBottom,
                DisplayName = "Camera Shift (Bottom)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.E,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionCameraBaseLeft,
                DisplayName = "Camera Shift (Left)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.A,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.ViewSlectionCameraBaseRight,
                DisplayName = "Camera Shift (Right)",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.D,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "ViewControls"
            },

            // Edit Commands
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionRotateMode, // W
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
                Action = InputActionTypes.CmdSelectionCopy,
                DisplayName = "Copy",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.C,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionPaste,
                DisplayName = "Paste",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.V,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },

            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionShowHide, // H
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
                Action = InputActionTypes.CmdDimensionShow, // D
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
                Action = InputActionTypes.CmdSelectionMoveMode,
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
                Action = InputActionTypes.CmdCmdSelectionResizeMode,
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
                Action = InputActionTypes.CmdSelectionDup,
                DisplayName = "Duplicate",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
                    UnityKeyboardKey = UnityKey.D,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "Edit"
            },
            new KeyShortcut
            {
                Action = InputActionTypes.CmdSelectionDelete,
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
                Action = InputActionTypes.CmdSelectionLock,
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
                Action = InputActionTypes.CmdSelectionGroup,
                DisplayName = "Group/Ungroup",
                Input = new InputCombination
                {
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl},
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand},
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand},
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.RightCommand},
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
                    UnityKeyboardKey = UnityKey.UpArrow,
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
                    UnityKeyboardKey = UnityKey.RightArrow,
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl, UnityModifierKeys.RightCommand},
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl, UnityModifierKeys.RightCommand},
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
                    UnityModifiers = new List<UnityModifierKeys> { UnityModifierKeys.LeftControl, UnityModifierKeys.RightCommand},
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
                    UnityKeyboardKey = UnityKey.DownArrow,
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
                    UnityKeyboardKey = UnityKey.LeftArrow,
                    MouseSource = MouseButtonTypes.None,
                    OperationType = OperationTypes.OnKeyPress
                    
                },TitleGroup = "TransformControls"
            },

            // Utilities
            new KeyShortcut
            {
                Action = InputActionTypes.ScreenshotPng,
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
                Action = InputActionTypes.ExportMenuShow,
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
                Action = InputActionTypes.ScreenshotListShow,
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
                Action = InputActionTypes.ShortcutListShow,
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
