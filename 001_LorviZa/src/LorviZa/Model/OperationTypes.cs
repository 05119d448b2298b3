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
        Trackpad = 7
    }
}
