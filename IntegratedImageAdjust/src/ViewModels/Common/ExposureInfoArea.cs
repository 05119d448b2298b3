/*
 * Display row for one camera's exposure result, filled in by ExposureHelp after a run. Fields
 * marked ObservableProperty get generated properties that raise change notifications.
 * ResultImagePath raises its notification by hand. CameraID, ContentAreaID and CameraLayoutIndex
 * raise none, so bindings do not see later changes to them.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controls;

namespace LorviZa.ViewModels.Common;

public partial class ExposureInfoArea : ObservableObject
{
    [ObservableProperty]
    private string _cameraName;

    private string _resultImagePath;
    public string ResultImagePath
    {
        get { return _resultImagePath; }
        set
        {
            _resultImagePath = value;
            this.OnPropertyChanged(nameof(ResultImagePath));
        }
    }
    private string cameraID;
    public string CameraID
    {
        set { cameraID = value; }
        get { return cameraID; }
    }
    private string contentAreaID = string.Empty;
    public string ContentAreaID
    {
        set { contentAreaID = value; }
        get { return contentAreaID; }
    }

    [ObservableProperty]
    private string _resultErrorCodel;
    [ObservableProperty]
    private int _rotationAngle;
    [ObservableProperty]
    private bool _isFlip;
    [ObservableProperty]
    private ObservableCollection<AutoFocusArea> _autoFocusAreaList = new ObservableCollection<AutoFocusArea>();

    /// <summary>
    /// One-based position in the camera layout, so the first camera is 1.
    /// </summary>
    private int cameraLayoutIndex;
    public int CameraLayoutIndex
    {
        get => cameraLayoutIndex;
        set => cameraLayoutIndex = value;
    }
}
