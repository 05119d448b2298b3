using System;

namespace LorviZa.Model
{
    /// <summary>
    /// None is 0, so it is the default operation.
    /// </summary>
    [Serializable]
    public enum OperationTypes
    {
        None = 0,
        MouseLeftDrag = 1,
        MouseRightDrag = 2,
        MouseMiddleDrag = 3,
        MouseWheelDrag = 4,
        MouseDragGizmo = 5,
        ClickStepButton = 6,
        Trackpad = 7,
        // Names that callers in the other projects use, where no member above means the same
        CLICK = 8,
        CLICK_DRAG = 9,
        DRAG = 10,
        HOLD = 11,
        MOUSE2D = 12,
        MOUSE_GRID = 13,
        UPDOWN_VALUE = 14,
        OnKeyPress = 15,
        OnMouseClickHold = 16,
        OnMouseDown = 17,
        OnMouseDrag = 18,
        OnMouseHold = 19,
        OnMouseHoldDrag = 20,
        While2Held = 21,
        WhileHeld = 22,
    }
}
