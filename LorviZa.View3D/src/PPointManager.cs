using UnityEngine;

/// <summary>
/// Switches the editing of the dimension points (PPoint) on and off. Written from its caller
/// (MainTestControl, key N).
/// </summary>
public class PPointManager
{
    private static PPointManager _instance;

    public static PPointManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PPointManager();
            }
            return _instance;
        }
    }

    /// <summary>True while the points are being edited.</summary>
    public bool IsEnabled { get; private set; }

    public void OpenPpointEdit()
    {
        IsEnabled = true;
    }

    public void ClosePpointEdit()
    {
        IsEnabled = false;
    }
}
