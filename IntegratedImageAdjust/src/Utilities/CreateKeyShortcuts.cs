/*
 * Builds five fixed tables of input bindings. Each entry pairs an action with the modifier keys,
 * keyboard key, mouse source and operation kind that trigger it, plus a display label and a group
 * heading. Three tables are alternative mouse schemes. One holds keyboard bindings split into four
 * headed sections. The last holds common file, undo and panel bindings whose labels come from
 * localized text lookups. All construction happens in the static constructor, which the runtime
 * runs once before the fields are first read, so callers only read the public fields.
 */
using LorviZa.Model;
using System.Windows.Input;
using System.Collections.Generic;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Being static, the class has one copy of each group per process, and every reader gets the
    /// same object references. The fields are public and not readonly, so any code can replace a
    /// whole group. The first three groups' Shortcuts are List&lt;KeyShortcut&gt; instances built
    /// with new, so adding, removing or editing an entry through one reader changes what every
    /// other reader sees. Each group builds its own KeyShortcut objects, even where two groups hold
    /// entries that are identical field for field, so a change to one group's entry does not reach
    /// the matching entry in another group.
    /// </summary>
    public static class CreateKeyShortcuts
    {
        /// <summary>
        /// Mouse scheme named "Default", with nine entries. The left button with no modifier,
        /// Control or Shift gives Select, MultipleSelect or RangeSelect. The right button serves
        /// three actions: HOLD alone is FirstPersonRotate, CLICK alone is ContextMenu, and HOLD
        /// with Alt is Dolly. Changing only the operation type or only the modifier of one of these
        /// makes it identical in input to another entry. Alt with a left-button CLICK_DRAG is Orbit
        /// here; the Emulate3ButtonMouse scheme gives that same input to Pan instead.
        /// </summary>
        public static KeyShortcutsGroup DefaultMouseConfig;
        /// <summary>
        /// Mouse scheme named "Emulate3ButtonMouse", with eleven entries. Pan and Zoom each appear
        /// twice, so each of those actions has two separate bindings. Besides the middle-button
        /// drag, Pan is reachable with Alt plus a left-button CLICK_DRAG, a route that uses no
        /// middle button. Orbit moves to Shift plus a left-button CLICK_DRAG. Shift with the left
        /// button therefore drives both RangeSelect and Orbit, and the two differ only in CLICK
        /// versus CLICK_DRAG. The second Zoom entry names neither a key nor a button, only the
        /// MOUSE2D operation.
        /// </summary>
        public static KeyShortcutsGroup Emulate3ButtonMouseConfig;
        /// <summary>
        /// Mouse scheme named "CAD", with seven entries and no FirstPersonRotate or Dolly binding.
        /// Both Pan and Orbit are a middle-button DRAG, told apart only by Orbit's Shift modifier.
        /// Removing that modifier would leave two entries with identical input and different
        /// actions. The select, wheel zoom and right-click context menu entries match the Default
        /// scheme field for field. No entry in this group uses Alt or the HOLD operation, so the
        /// right button only ever produces a click.
        /// </summary>
        public static KeyShortcutsGroup CADMouseConfig;
        /// <summary>
        /// Keyboard bindings named "KeyConfig": forty entries in four #region blocks whose
        /// TitleGroup strings are "ViewControls", "Edit", "TransformControls" and "Utilities".
        /// Several keys recur and are told apart by another field. A, W, S, D and E with no mouse
        /// source are FrameAll, SelectMode, TakeScreenshot, DimensionsMode and MoveMode. The same
        /// keys with the right mouse button are five of the six camera shifts, and Q is the sixth.
        /// D1 to D3 alone pick the 2D views and with Alt the 3D views. D with Control is Duplicate,
        /// and V alone versus with Control is ToggleViewSettings versus Paste.
        /// </summary>
        public static KeyShortcutsGroup KeyConfig;
        /// <summary>
        /// Six bindings named "Common". Unlike the English literal labels in the other four groups,
        /// their display labels come from LanguageUtils.GetLanguageText called with a key string. S
        /// appears twice: Control for SaveFile, and Control with Shift for SaveAs. B also appears
        /// twice: Control for the left panel, and Control with Alt for the right panel. The S key
        /// is shared with KeyConfig's TakeScreenshot, which has no modifier, and CameraShiftBack,
        /// which adds the right button. All of these are separated only by their modifier lists or
        /// mouse source.
        /// </summary>
        public static KeyShortcutsGroup CommonConfig;

        /// <summary>
        /// The runtime runs this once, on first access to any static member, and the five
        /// assignments execute in the order written. No group refers to another, so the order only
        /// decides which groups were already built if a later step throws. Any exception raised
        /// here, such as one escaping a GetLanguageText call, reaches the first caller wrapped in a
        /// TypeInitializationException. Every later access throws again, leaving the whole class
        /// unusable for the rest of the process. The localized labels are fixed at this moment,
        /// because these calls are never rerun.
        /// </summary>
        static CreateKeyShortcuts()
        {
            // Every entry in the three mouse groups sets KeyboardKey to Key.None and picks its
            // trigger through MouseSource and OperationType. Modifiers use a collection expression
            // where [] means no modifier and a bracketed list names the required ones. This group
            // uses CLICK, DRAG, HOLD and CLICK_DRAG, and the wheel is written as a CLICK on
            // MouseWheel rather than as its own operation. TitleGroup is the empty string on every
            // entry in the mouse groups, unlike the named headings used by KeyConfig and
            // CommonConfig.
            DefaultMouseConfig = new KeyShortcutsGroup()
            {
                Name = "Default",
                Shortcuts = new List<KeyShortcut>
                {
                    new KeyShortcut()
                    {
                        // Select is the bare left click. MultipleSelect and RangeSelect just below
                        // reuse the same button and CLICK operation and add only Control or Shift,
                        // so these three entries differ in nothing but the modifier list. For
                        // example, the left button with CLICK appears three times in this group,
                        // with [], [Control] and [Shift], and the same trio opens all three mouse
                        // groups. A new left-click binding that reuses one of those modifier lists
                        // would repeat an existing input with a different action.
                        Action = InputActionTypes.Select,
                        DisplayName = "Select",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = ""
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MultipleSelect,
                        DisplayName = "Multiple Select",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Control ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Pan,
                        DisplayName = "Pan",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseMiddle,
                            OperationType = OperationTypes.DRAG
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Zoom,
                        DisplayName = "Zoom",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseWheel,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.FirstPersonRotate,
                        DisplayName = "First Person Rotate",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.HOLD
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ContextMenu,
                        DisplayName = "Context Menu",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.RangeSelect,
                        DisplayName = "Range Select",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Shift ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Orbit,
                        DisplayName = "Orbit",
                        Input = new()
                        {
                            Modifiers = [ModifierKeys.Alt ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK_DRAG,
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Dolly,
                        DisplayName = "Dolly",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Alt ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.HOLD
                        },
                        TitleGroup = "",
                    },
                }
            };

            // The entries follow the Default group in the same order with three changes. An extra
            // Pan is inserted after the middle-button Pan, and an extra Zoom after the wheel Zoom.
            // Orbit's modifier changes from Alt to Shift. Alt with the left button is thus freed
            // from Orbit and given to the second Pan, which keeps the CLICK_DRAG operation Orbit
            // had in Default. Alt is still used by Dolly on the right button with HOLD, so the two
            // Alt entries are separated by button and operation.
            Emulate3ButtonMouseConfig = new KeyShortcutsGroup()
            {
                Name = "Emulate3ButtonMouse",
                Shortcuts = new List<KeyShortcut>
                {
                    new KeyShortcut()
                    {
                        // Identical in every field to the first Default entry. This group builds
                        // its own copy instead of referring to that object, so a change to select
                        // behaviour has to be repeated in each mouse group that should carry it.
                        // Some of these objects use new() { ... } on the same line and others put
                        // the brace on the next line. That layout difference does not change the
                        // object built; both forms are the same target-typed object creation.
                        Action = InputActionTypes.Select,
                        DisplayName = "Select",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = ""
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MultipleSelect,
                        DisplayName = "Multiple Select",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Control ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Pan,
                        DisplayName = "Pan",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseMiddle,
                            OperationType = OperationTypes.DRAG
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Pan,
                        DisplayName = "Pan",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Alt ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK_DRAG
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Zoom,
                        DisplayName = "Zoom",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseWheel,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Zoom,
                        DisplayName = "Zoom",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.MOUSE2D
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.FirstPersonRotate,
                        DisplayName = "First Person Rotate",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.HOLD
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ContextMenu,
                        DisplayName = "Context Menu",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.RangeSelect,
                        DisplayName = "Range Select",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Shift ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Orbit,
                        DisplayName = "Orbit",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Shift ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK_DRAG,
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Dolly,
                        DisplayName = "Dolly",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Alt ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.HOLD
                        },
                        TitleGroup = "",
                    },
                }
            };

            // Built as the Default list with FirstPersonRotate and Dolly removed, keeping the
            // remaining entries in their Default order. This leaves the right button with only the
            // ContextMenu click. Orbit moves from Alt plus a left-button CLICK_DRAG to Shift plus
            // a middle-button DRAG, the same button and operation as Pan. An Orbit entry with its
            // Shift modifier removed would have exactly Pan's input.
            CADMouseConfig = new KeyShortcutsGroup()
            {
                Name = "CAD",
                Shortcuts = new List<KeyShortcut>
                {
                    new KeyShortcut()
                    {
                        // The left button stays the selection button in this scheme, with the
                        // Control and Shift variants below as in the other mouse groups. Shift
                        // with the left button means RangeSelect here, while Shift with the middle
                        // button means Orbit. The button, not the modifier, separates those two.
                        // Shift is the only modifier used by more than one entry in this group.
                        Action = InputActionTypes.Select,
                        DisplayName = "Select",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = ""
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MultipleSelect,
                        DisplayName = "Multiple Select",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Control ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Pan,
                        DisplayName = "Pan",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseMiddle,
                            OperationType = OperationTypes.DRAG
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Zoom,
                        DisplayName = "Zoom",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseWheel,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ContextMenu,
                        DisplayName = "Context Menu",
                        Input = new()
                        {
                            Modifiers = [],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.RangeSelect,
                        DisplayName = "Range Select",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Shift ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseLeft,
                            OperationType = OperationTypes.CLICK
                        },
                        TitleGroup = "",
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Orbit,
                        DisplayName = "Orbit",
                        Input = new()
                        {
                            Modifiers = [ ModifierKeys.Shift ],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.MouseMiddle,
                            OperationType = OperationTypes.DRAG
                        },
                        TitleGroup = "",
                    },
                }
            };

            // Shortcuts uses a target-typed new(), so the collection type is whatever
            // KeyShortcutsGroup declares for Shortcuts. The #region lines are editor folding
            // markers and add nothing to the list. Most entries set MouseSource and OperationType
            // to None. The exceptions are the six camera shifts, which pair a key with the right
            // button, and the four grid snap and value adjust entries in the transform section.
            // Those four set Key.None with Shift or Control plus Shift and the MOUSE_GRID or
            // UPDOWN_VALUE operation. Within each region the entries are not sorted by key or
            // action.
            KeyConfig = new KeyShortcutsGroup()
            {
                Name = "KeyConfig",
                Shortcuts = new()
                {
                    #region View Controls
                    
                    new KeyShortcut()
                    {
                        // D1, D2 and D3 are the main-row digit keys in WPF's Key enumeration, not
                        // the numeric keypad keys, which have their own NumPad members. The 2D
                        // views use them with no modifier, and the 3D views further down use them
                        // with Alt, so matching 2D and 3D views differ only by that modifier.
                        // CameraShiftLeft, Right and Bottom sit after FocusonSelection rather than
                        // beside the first three camera shifts. Their placement in the list has no
                        // effect on the bindings they define.
                        Action = InputActionTypes.TopView2D,
                        DisplayName = "Top View (2D)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.D1,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.FrontView2D,
                        DisplayName = "Front View (2D)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.D2,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.SideView2D,
                        DisplayName = "Side View (2D)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.D3,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.QuadView,
                        DisplayName = "Quad View",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Space,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.FrameAll,
                        DisplayName = "Frame All",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.A,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.CameraShiftFront,
                        DisplayName = "Camera Shift (Front)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.W,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.CameraShiftBack,
                        DisplayName = "Camera Shift (Back)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.S,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.CameraShiftTop,
                        DisplayName = "Camera Shift (Top)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Q,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.TopView3D,
                        DisplayName = "Top View (3D)",
                        Input = new() {
                            Modifiers = [ModifierKeys.Alt],
                            KeyboardKey = Key.D1,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.FrontView3D,
                        DisplayName = "Front View (3D)",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Alt ],
                            KeyboardKey = Key.D2,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.SideView3D,
                        DisplayName = "Side View (3D)",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Alt ],
                            KeyboardKey = Key.D3,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ToggleViewSettings,
                        DisplayName = "Toggle View Settings",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.V,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.FocusonSelection,
                        DisplayName = "Focus on Selection",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.F,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.CameraShiftLeft,
                        DisplayName = "Camera Shift (Left)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.A,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.CameraShiftRight,
                        DisplayName = "Camera Shift (Right)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.D,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.CameraShiftBottom,
                        DisplayName = "Camera Shift (Bottom)",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.E,
                            MouseSource = MouseButtonTypes.MouseRight,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "ViewControls"
                    },
                    #endregion View Controls

                    #region Edit
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.SelectMode,
                        DisplayName = "Select Mode",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.W,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.RotateMode,
                        DisplayName = "Rotate Mode",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.R,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.DimensionsMode,
                        DisplayName = "Dimensions Mode",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.D,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Copy,
                        DisplayName = "Copy",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control ],
                            KeyboardKey = Key.C,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Paste,
                        DisplayName = "Paste",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control],
                            KeyboardKey = Key.V,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.HideOrShow,
                        DisplayName = "Hide/Show",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.H,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MoveMode,
                        DisplayName = "Move Mode",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.E,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ResizeMode,
                        DisplayName = "Resize Mode",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.T,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Duplicate,
                        DisplayName = "Duplicate",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control],
                            KeyboardKey = Key.D,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Delete,
                        DisplayName = "Delete",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Delete,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.LockOrUnlock,
                        DisplayName = "Lock/Unlock",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.L,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.GroupOrUngroup,
                        DisplayName = "Group/Ungroup",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control ],
                            KeyboardKey = Key.G,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Edit"
                    },
                    #endregion Edit

                    #region Transform Controls
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.GridSnap10x,
                        DisplayName = "Grid Snap 10x",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Shift],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.MOUSE_GRID,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.AdjustValue10x,
                        DisplayName = "Adjust Value 10x",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Shift],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.UPDOWN_VALUE,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MoveUpin2DView,
                        DisplayName = "Move Up in 2D View",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Up,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MoveRightin2DView,
                        DisplayName = "Move Right in 2D View",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Right,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.GridSnap100x,
                        DisplayName = "Grid Snap 100x",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control ,ModifierKeys.Shift],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.MOUSE_GRID,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.AdjustValue100x,
                        DisplayName = "Adjust Value 100x",
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control, ModifierKeys.Shift],
                            KeyboardKey = Key.None,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.UPDOWN_VALUE,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MoveDownin2DView,
                        DisplayName = "Move Down in 2D View",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Down,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "TransformControls"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.MoveLeftin2DView,
                        DisplayName = "Move Left in 2D View",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.Left,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "TransformControls"
                    },
                    #endregion Transform Controls

                    #region Utilities
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.TakeScreenshot,
                        DisplayName = "Take Screenshot",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.S,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Utilities"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ShowExportMenu,
                        DisplayName = "Show Export Menu",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.X,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Utilities"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ShowScreenshotList,
                        DisplayName = "Show Screenshot List",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.P,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Utilities"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ShowOrHideShortcutList,
                        DisplayName = "Show/Hide Shortcut List",
                        Input = new() {
                            Modifiers = [],
                            KeyboardKey = Key.O,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Utilities"
                    },
                    #endregion Utilities           
                }
            };

            // Uses the group name "Common" and the TitleGroup "Common" on all six entries. Each
            // DisplayName is the result of a GetLanguageText call made while this object
            // initializer runs. The six lookups therefore happen once per process, during type
            // initialization, and what each returns is what gets assigned. Later language changes
            // do not rerun these calls, so the labels keep their initialization-time text unless
            // other code replaces the group or its entries.
            CommonConfig = new KeyShortcutsGroup()
            {
                Name = "Common",
                Shortcuts = new()
                {
                    new KeyShortcut()
                    {
                        // The string passed here is a lookup key for GetLanguageText, not the
                        // label text itself. Control+S saves, and Control+Shift+S further down is
                        // SaveAs, so those two differ only by Shift in the modifier list. The two
                        // panel toggles likewise differ only by Alt: Control+B for the left panel,
                        // Control+Alt+B for the right. Undo and Redo are Control with Z and
                        // Control with Y.
                        Action = InputActionTypes.SaveFile,
                        DisplayName = LanguageUtils.GetLanguageText("C_File_SaveFile"),
                        Input = new() {
                            Modifiers = [ModifierKeys.Control],
                            KeyboardKey = Key.S,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Common"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Undo,
                        DisplayName = LanguageUtils.GetLanguageText("GL_Undo"),
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control],
                            KeyboardKey = Key.Z,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Common"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ShowOrHideLeftPanel,
                        DisplayName = LanguageUtils.GetLanguageText("CS_SL_Common_HideShow_Left"),
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control],
                            KeyboardKey = Key.B,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Common"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.SaveAs,
                        DisplayName = LanguageUtils.GetLanguageText("C_File_SaveAs"),
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control, ModifierKeys.Shift],
                            KeyboardKey = Key.S,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Common"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.Redo,
                        DisplayName = LanguageUtils.GetLanguageText("GL_Redo"),
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control],
                            KeyboardKey = Key.Y,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Common"
                    },
                    new KeyShortcut()
                    {
                        Action = InputActionTypes.ShowOrHideRightPanel,
                        DisplayName = LanguageUtils.GetLanguageText("CS_SL_Common_HideShow_Right"),
                        Input = new() {
                            Modifiers = [ ModifierKeys.Control, ModifierKeys.Alt ],
                            KeyboardKey = Key.B,
                            MouseSource = MouseButtonTypes.None,
                            OperationType = OperationTypes.None,
                        },
                        TitleGroup = "Common"
                    },
                }
            };
        }
    }

}
