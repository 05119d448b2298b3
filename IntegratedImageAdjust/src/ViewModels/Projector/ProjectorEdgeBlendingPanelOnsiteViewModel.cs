/*
 * View model for an on-site projector edge-blending panel. It holds eight edge start/end
 * positions, a flip angle and centre, and flip and zoom factors that a page binds to. Each change
 * to an edge position is broadcast through WeakReferenceMessenger under a token for that edge. A
 * Scale change makes the page reset its scale and stores the value in ProjectManager. FlipX, FlipY
 * and Scale together produce the bound ScaleX and ScaleY.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Common;
using System.IO.Compression;
using System.IO;
using System.Windows;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Projector;
using LorviZa.Model;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Service;
using LorviZa.Log;
using System.ComponentModel;

namespace LorviZa.ViewModels.Projector;

public partial class ProjectorEdgeBlendingPanelOnsiteViewModel : BasePageViewModel
{
    [ObservableProperty]
    int _leftStartPos;
    [ObservableProperty]
    int _leftEndPos;
    [ObservableProperty]
    int _upperStartPos;
    [ObservableProperty]
    int _upperEndPos;
    [ObservableProperty]
    int _rightStartPos;
    [ObservableProperty]
    int _rightEndPos;
    [ObservableProperty]
    int _lowerStartPos;
    [ObservableProperty]
    int _lowerEndPos;
    [ObservableProperty]
    int _flipAngle;
    [ObservableProperty]
    double _flipCenterX;
    [ObservableProperty]
    double _flipCenterY;

    /// <summary>
    /// Starts at 1.0, not FlipX * Scale (0.25). It is only recomputed once FlipX, FlipY or Scale is
    /// set.
    /// </summary>
    [ObservableProperty]
    double _scaleX = 1.0;
    [ObservableProperty]
    double _scaleY = 1.0;
    [ObservableProperty]
    Visibility _titleVisibility;


    /// <summary>
    /// Every set recomputes ScaleX as FlipX * Scale, even when SetProperty reports no change. For
    /// example, FlipX = -1 with the default Scale 0.25 gives ScaleX = -0.25.
    /// </summary>
    public double FlipX
    {
        get => flipX;
        set
        {
            SetProperty(ref flipX, value);
            ScaleX = FlipX * Scale;
        }
    }

    public double FlipY
    {
        get => flipY;
        set
        {
            SetProperty(ref flipY, value);
            ScaleY = FlipY * Scale;
        }
    }
    /// <summary>
    /// Setting Scale updates both ScaleX and ScaleY. For example, Scale 0.5 with FlipX 1 and FlipY
    /// -1 gives 0.5 and -0.5. The "Scale" notification raised by SetProperty is handled in
    /// OnPropertyChanged.
    /// </summary>
    public double Scale
    {
        get => scale;
        set
        {
            SetProperty(ref scale, value);
            ScaleX = FlipX * Scale;
            ScaleY = FlipY * Scale;
        }
    }
    private ProjectorObject _projectorObject;
    private int _imageIndex;


    private double flipX = 1.0;
    private double flipY = 1.0;
    private double scale = 0.25D;

    public ProjectorEdgeBlendingPanelOnsiteViewModel()
    {
        IsActive = true;
    }

    /// <summary>
    /// Every property notification passes through here after the base class raises it, including
    /// the generated ones. Cases match property names by string literal, so renaming a property
    /// silently stops its broadcast.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        switch (e.PropertyName)
        {
            case "LeftStartPos":
                // Sends the new value as a TransferValueMessage<int>. Only recipients registered
                // on the same string token receive it.
                var leftStart = new TransferValueMessage<int>(LeftStartPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(leftStart, MessageToken.LinkFmpEbLeftStartPos);
                break;
            case "LeftEndPos":
                var leftEnd = new TransferValueMessage<int>(LeftEndPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(leftEnd, MessageToken.LinkFmpEbLeftEndPos);
                break;
            case "UpperStartPos":
                var upperStart = new TransferValueMessage<int>(UpperStartPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(upperStart, MessageToken.LinkFmpEbUpperStartPos);
                break;
            case "UpperEndPos":
                var upperEnd = new TransferValueMessage<int>(UpperEndPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(upperEnd, MessageToken.LinkFmpEbUpperEndPos);
                break;
            case "RightStartPos":
                var rightStart = new TransferValueMessage<int>(RightStartPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(rightStart, MessageToken.LinkFmpEbRightStartPos);
                break;
            case "RightEndPos":
                var rightEnd = new TransferValueMessage<int>(RightEndPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(rightEnd, MessageToken.LinkFmpEbRigntEndPos);
                break;
            case "LowerStartPos":
                var lowerStart = new TransferValueMessage<int>(LowerStartPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(lowerStart, MessageToken.LinkFmpEbLowerStartPos);
                break;
            case "LowerEndPos":
                var lowerEnd = new TransferValueMessage<int>(LowerEndPos);
                WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(lowerEnd, MessageToken.LinkFmpEbLowerEndPos);
                break;
            case "Scale":
                // The page is resolved from the app's services. If that returns null, the reset is
                // skipped, but the scale is still stored in ProjectManager.
                var vm = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
                vm?.ResetScale();
                ProjectManager.GetInstance().ManualProjectorAdjustScale = this.Scale;
                break;
        }
    }

    public override void UpdateShowData(string strObjId)
    {
        // The as-cast leaves _projectorObject null when the object returned for this id is not a
        // ProjectorObject.
        _projectorObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
    }

    public void SetEBIndividualMarker(IIAFmpIndividualMarker individualMarker)
    {
    }

    public void SetEBVssLineMarker(IIAFmpVssLineMarker vssLineMarker)
    {
    }

    public string DownloadData(string filename)
    {
        return string.Empty;
    }

    public void UploadData(string path)
    {
    }

    private byte[] GetBytesByImagePath(string strFile)
    {
        byte[] fileBytes = null;
        // The file is opened read-only, and both stream and reader are disposed before returning.
        // A missing file makes the FileStream constructor throw. The whole file is read into one
        // array of stream.Length bytes.
        using (var stream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
        {
            using var reader = new BinaryReader(stream);
            fileBytes = reader.ReadBytes((int)stream.Length);
        }
        return fileBytes;
    }
}
