using LorviZa.Model;

namespace LorviZa.Models
{
    /// <summary>
    /// Undo step of an object selection in the 3D simulator device list: the type of the selected
    /// object and the ObjIds selected before and after. DeviceList3DSimulatorPageViewModel
    /// reselects OldValue for System objects and NewValue otherwise.
    /// </summary>
    public class UndoSimObjectSelect : UndoHistory
    {
        public new ObjectTypes DataType { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }
}
