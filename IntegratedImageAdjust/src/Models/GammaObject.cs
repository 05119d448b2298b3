using System.Collections.Generic;
namespace LorviZa.Models;

/// <summary>
/// Blending Gamma data
/// </summary>
public class GammaObject
{

    private int _type;
    /// <summary>
    /// Kind of blending gamma
    /// </summary>
    public int Type { get => _type; set => _type = value; }

    private int _cameraIndex;
    /// <summary>
    /// Camera index
    /// </summary>
    public int CameraIndex { get => _cameraIndex; set => _cameraIndex = value; }

    //blendingGamma file list
    private List<JsonFileObject> jsonFileObjects = new();
    /// <summary>
    /// Plain list; replacing or editing it raises no notification because this class does not
    /// implement INotifyPropertyChanged.
    /// </summary>
    public List<JsonFileObject> JsonFileObjects { get => jsonFileObjects; set => jsonFileObjects = value; }

    private bool _isLoad = false;
    public bool IsLoad { get => _isLoad; set => _isLoad = value; }


    /// <summary>
    /// Defaults to 2.2, the same starting gamma as BlendingGammaItem.BlendingGamma.
    /// </summary>
    private double _allGammaValue = 2.2;
    /// <summary>
    /// allGammaValue
    /// </summary>
    public double AllGammaValue { get => _allGammaValue; set => _allGammaValue = value; }
}
