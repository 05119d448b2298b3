/*
 * Holds the state of a geometric-adjustment grid panel for one FMP output and passes its changes
 * to other parts of the app through WeakReferenceMessenger tokens. UpdateShowData switches the
 * panel to an output id. It caches the FmpOutput per id, swaps the controller and device, reads
 * the output resolution and derives the corner limits from it. OnPropertyChanged is the one
 * dispatch point: by property name it sends coordinate values, clamps and sends the eight corner
 * offsets, and pushes Scale to the panel view and ProjectManager. The undo overrides refresh
 * UndoEnable and RedoEnable from UndoUtils counts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using System.Windows;
using CommonModel = LorviZa.Model;
using LorviZa.Utilities;
using System.ComponentModel;
using LorviZa.IntegratedImageAdjust;
using System.Collections.Generic;

namespace LorviZa.ViewModels.FMP;

public partial class GeoAdjustGridPanelViewModel : BasePageViewModel
{
    #region プロパティ
    /// <summary>
    /// FlipX is a factor on Scale. Setting it recomputes ScaleX, so FlipX -1 with Scale 0.25 gives
    /// ScaleX -0.25.
    /// </summary>
    public double FlipX
    {
        get
        {
            return flipX;
        }
        set
        {
            SetProperty(ref this.flipX, value);
            // Runs after SetProperty, so the product uses the new FlipX value.
            this.ScaleX = this.FlipX * this.Scale;
        }
    }
    private double flipX = 1.0f;

    public double FlipY
    {
        get
        {
            return flipY;
        }
        set
        {
            SetProperty(ref flipY, value);
            // Uses the FlipY field just stored, in the same way as FlipX does for ScaleX.
            this.ScaleY = this.FlipY * this.Scale;
        }
    }
    private double flipY = 1.0f;

    /// <summary>
    /// Setting Scale recomputes both ScaleX and ScaleY, and its change notification also reaches
    /// the "Scale" case in OnPropertyChanged.
    /// </summary>
    public double Scale
    {
        get
        {
            return scale;
        }
        set
        {
            // Values at or below 0.1 become 0.1, so setting 0.05 or -2 stores 0.1.
            if (value <= 0.1) value = 0.1;
            SetProperty(ref scale, value);
            this.ScaleX = this.FlipX * this.Scale;
            this.ScaleY = this.FlipY * this.Scale;
        }
    }
    /// <summary>
    /// ScaleX and ScaleY start at 1.0, not 0.25. They follow Scale only after Scale, FlipX or FlipY
    /// is set.
    /// </summary>
    private double scale = 0.25f;

    [ObservableProperty]
    bool hasSelected = false;
    [ObservableProperty]
    bool bezierEnable;
    [ObservableProperty]
    bool bezierDisable;
    [ObservableProperty]
    bool isVerticalEnable;
    [ObservableProperty]
    bool isHorizontalEnable;
    [ObservableProperty]
    double coordinateV_Abs;
    [ObservableProperty]
    double coordinateVMax_Abs;
    [ObservableProperty]
    double coordinateVMin_Abs;
    [ObservableProperty]
    double coordinateH_Abs;
    [ObservableProperty]
    double coordinateHMax_Abs;
    [ObservableProperty]
    double coordinateHMin_Abs;
    [ObservableProperty]
    double coordinateV_Rel;
    [ObservableProperty]
    double coordinateVMax_Rel;
    [ObservableProperty]
    double coordinateVMin_Rel;
    [ObservableProperty]
    double coordinateH_Rel;
    [ObservableProperty]
    double coordinateHMax_Rel;
    [ObservableProperty]
    double coordinateHMin_Rel;
    [ObservableProperty]
    double fourCornerLTH;
    [ObservableProperty]
    double fourCornerLTV;
    [ObservableProperty]
    double fourCornerRTH;
    [ObservableProperty]
    double fourCornerRTV;
    [ObservableProperty]
    double fourCornerLBH;
    [ObservableProperty]
    double fourCornerLBV;
    [ObservableProperty]
    double fourCornerRBH;
    [ObservableProperty]
    double fourCornerRBV;
    [ObservableProperty]
    double cursorSelect;
    [ObservableProperty]
    Visibility toolBarVisibility = Visibility.Hidden;

    /// <summary>
    /// Set by UpdateShowData and used as the clamp range for all eight corner values. It stays 0
    /// until the first UpdateShowData call.
    /// </summary>
    [ObservableProperty]
    int cornerMax;
    [ObservableProperty]
    int cornerMin;

    /// <summary>
    /// Signed scale, written only by the FlipX, FlipY and Scale setters.
    /// </summary>
    [ObservableProperty]
    private double scaleX = 1.0f;

    [ObservableProperty]
    private double scaleY = 1.0f;

    /// <summary>
    /// Replaced on every UpdateShowData call. This initial instance is used only until the first
    /// call.
    /// </summary>
    private FmpController _controller
        = new FmpController();

    /// <summary>
    /// Holds the first FmpOutput found for each object id. Later calls for that id reuse the cached
    /// instance and do not query MasterDataManager again.
    /// </summary>
    private Dictionary<string, CommonModel.FmpOutput> _outPutHistoryList
        = new Dictionary<string, CommonModel.FmpOutput>();

    [ObservableProperty]
    IIAFmpDevice _iiaFmpDevice = new IIAFmpDevice();

    /// <summary>
    /// The value -1 marks that no output has been loaded yet, and the same holds for the two
    /// resolution fields below.
    /// </summary>
    [ObservableProperty]
    int _fmpOutputIndex = -1;

    [ObservableProperty]
    int _fmpOutputResolutionWidth = -1;
    [ObservableProperty]
    int _fmpOutputResolutionHeight = -1;

    [ObservableProperty]
    CommonModel.FmpOutput _currentFmpOutput
        = new CommonModel.FmpOutput();

    [ObservableProperty]
    int flipAngle;

    [ObservableProperty]
    double flipCenterX;

    [ObservableProperty]
    double flipCenterY;

    [ObservableProperty]
    bool undoEnable;

    [ObservableProperty]
    bool redoEnable;
    #endregion

    public GeoAdjustGridPanelViewModel() : base()
    {
        IsActive = true;
    }

    /// <summary>
    /// When the id is neither cached nor found as an FmpOutput, CurrentFmpOutput keeps the previous
    /// output. The controller and index are still switched to the new id, and the resolution is
    /// read from that previous output.
    /// </summary>
    public override void UpdateShowData(string strObjId)
    {
        if(_outPutHistoryList.ContainsKey(strObjId))
        {
            CurrentFmpOutput = _outPutHistoryList[strObjId];
        }
        else
        {
            // The `as` cast gives null for an object of another type. Nothing is cached then, so
            // the next call for this id tries the lookup again.
            CommonModel.FmpOutput? fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as CommonModel.FmpOutput;
            if(fmpOutput != null)
            {
                _outPutHistoryList[strObjId] = fmpOutput;
                CurrentFmpOutput = fmpOutput;
            }
        }
        // The controller for this id must be assigned before the device is taken from it on the
        // following lines.
        _controller = GetFmpControllerByOutput(strObjId);
        this.FmpOutputIndex = GetFmpOutputIndex(strObjId);
        IiaFmpDevice = _controller.GetIIAFmpDevice();
        FmpOutputResolutionWidth = CurrentFmpOutput.FmpInfo.ResolutionInfo.Width;
        FmpOutputResolutionHeight = CurrentFmpOutput.FmpInfo.ResolutionInfo.Height;
        // The corner limits come from the output height only, even for the horizontal corner
        // values. Integer division gives a height of 1080 a CornerMax of 539 and a CornerMin of
        // -539. A height of 1 or 0 would give a negative CornerMax, so CornerMax is held at 0 and
        // every corner value is then forced to 0.
        CornerMax = System.Math.Max(FmpOutputResolutionHeight / 2 - 1, 0);
        CornerMin = CornerMax * -1;
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // The base call runs first, so other listeners see the change before the messages below
        // are sent.
        base.OnPropertyChanged(e);
        switch (e.PropertyName)
        {
            #region 拡大縮小
            case "Scale":
                // If no panel service is available, only ProjectManager receives the new scale.
                GeoAdjustGridPanel? panel = App.GetService<GeoAdjustGridPanel>();
                if (panel != null)
                {
                    panel.SetOpePointScale(Scale);
                }
                ProjectManager.GetInstance().ManualGeoScale = Scale;
                break;
            #endregion
            #region 座標・絶対値
            case "CoordinateV_Abs":
                // Sends the array [value, max, min]. Only a change of the value itself sends it,
                // so changing CoordinateVMax_Abs or CoordinateVMin_Abs alone sends nothing.
                TransferValueMessage<double[]> coordinateVAbsMsg = new TransferValueMessage<double[]>(new double[] { CoordinateV_Abs, CoordinateVMax_Abs, CoordinateVMin_Abs });
                WeakReferenceMessenger.Default.Send(coordinateVAbsMsg, MessageToken.RefreshFmpGeoCoordinateVAbs);
                break;
            case "CoordinateH_Abs":
                // Same [value, max, min] layout as the vertical absolute case, with the horizontal
                // token.
                TransferValueMessage<double[]> coordinateHAbsMsg = new TransferValueMessage<double[]>(new double[] { CoordinateH_Abs, CoordinateHMax_Abs, CoordinateHMin_Abs });
                WeakReferenceMessenger.Default.Send(coordinateHAbsMsg, MessageToken.RefreshFmpGeoCoordinateHAbs);
                break;
            #endregion
            #region 座標・相対値
            case "CoordinateV_Rel":
                // Relative coordinates use the same three-element layout, with their own max and
                // min fields.
                TransferValueMessage<double[]> coordinateVRelMsg = new TransferValueMessage<double[]>(new double[] { CoordinateV_Rel, CoordinateVMax_Rel, CoordinateVMin_Rel });
                WeakReferenceMessenger.Default.Send(coordinateVRelMsg, MessageToken.RefreshFmpGeoCoordinateVRel);
                break;
            case "CoordinateH_Rel":
                TransferValueMessage<double[]> coordinateHRelMsg = new TransferValueMessage<double[]>(new double[] { CoordinateH_Rel, CoordinateHMax_Rel, CoordinateHMin_Rel });
                WeakReferenceMessenger.Default.Send(coordinateHRelMsg, MessageToken.RefreshFmpGeoCoordinateHRel);
                break;
            #endregion
            #region 四隅補正
            case "FourCornerLTH":
                // An out-of-range value is rewritten here instead of sent. The write raises this
                // handler again, and the clamped value then reaches the else branch and is sent.
                // With CornerMax 539, setting 600 stores 539, and the nested call sends 539.
                if (FourCornerLTH > CornerMax)
                {
                    FourCornerLTH = CornerMax;
                }
                else if(FourCornerLTH < CornerMin)
                {
                    FourCornerLTH = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerLTHMsg = new TransferValueMessage<double>(FourCornerLTH);
                    WeakReferenceMessenger.Default.Send(fourCornerLTHMsg, MessageToken.RefreshFmpGeo4CornerLTH);
                }
                break;
            case "FourCornerLTV":
                // Same clamp-then-send as LTH, with the LTV token.
                if (FourCornerLTV > CornerMax)
                {
                    FourCornerLTV = CornerMax;
                }
                else if (FourCornerLTV < CornerMin)
                {
                    FourCornerLTV = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerLTVMsg = new TransferValueMessage<double>(FourCornerLTV);
                    WeakReferenceMessenger.Default.Send(fourCornerLTVMsg, MessageToken.RefreshFmpGeo4CornerLTV);
                }
                break;
            case "FourCornerRTH":
                // Same clamp-then-send as LTH, with the RTH token.
                if (FourCornerRTH > CornerMax)
                {
                    FourCornerRTH = CornerMax;
                }
                else if (FourCornerRTH < CornerMin)
                {
                    FourCornerRTH = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerRTHMsg = new TransferValueMessage<double>(FourCornerRTH);
                    WeakReferenceMessenger.Default.Send(fourCornerRTHMsg, MessageToken.RefreshFmpGeo4CornerRTH);
                }
                break;
            case "FourCornerRTV":
                // Same clamp-then-send as LTH, with the RTV token.
                if (FourCornerRTV > CornerMax)
                {
                    FourCornerRTV = CornerMax;
                }
                else if (FourCornerRTV < CornerMin)
                {
                    FourCornerRTV = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerRTVMsg = new TransferValueMessage<double>(FourCornerRTV);
                    WeakReferenceMessenger.Default.Send(fourCornerRTVMsg, MessageToken.RefreshFmpGeo4CornerRTV);
                }
                break;
            case "FourCornerLBH":
                // Same clamp-then-send as LTH, with the LBH token.
                if (FourCornerLBH > CornerMax)
                {
                    FourCornerLBH = CornerMax;
                }
                else if (FourCornerLBH < CornerMin)
                {
                    FourCornerLBH = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerLBHMsg = new TransferValueMessage<double>(FourCornerLBH);
                    WeakReferenceMessenger.Default.Send(fourCornerLBHMsg, MessageToken.RefreshFmpGeo4CornerLBH);
                }
                break;
            case "FourCornerLBV":
                // Same clamp-then-send as LTH, with the LBV token.
                if (FourCornerLBV > CornerMax)
                {
                    FourCornerLBV = CornerMax;
                }
                else if (FourCornerLBV < CornerMin)
                {
                    FourCornerLBV = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerLBVMsg = new TransferValueMessage<double>(FourCornerLBV);
                    WeakReferenceMessenger.Default.Send(fourCornerLBVMsg, MessageToken.RefreshFmpGeo4CornerLBV);
                }
                    break;
            case "FourCornerRBH":
                // Same clamp-then-send as LTH, with the RBH token.
                if (FourCornerRBH > CornerMax)
                {
                    FourCornerRBH = CornerMax;
                }
                else if (FourCornerRBH < CornerMin)
                {
                    FourCornerRBH = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerRBHMsg = new TransferValueMessage<double>(FourCornerRBH);
                    WeakReferenceMessenger.Default.Send(fourCornerRBHMsg, MessageToken.RefreshFmpGeo4CornerRBH);
                }
                break;
            case "FourCornerRBV":
                // Same clamp-then-send as LTH, with the RBV token.
                if (FourCornerRBV > CornerMax)
                {
                    FourCornerRBV = CornerMax;
                }
                else if (FourCornerRBV < CornerMin)
                {
                    FourCornerRBV = CornerMin;
                }
                else
                {
                    TransferValueMessage<double> fourCornerRBVMsg = new TransferValueMessage<double>(FourCornerRBV);
                    WeakReferenceMessenger.Default.Send(fourCornerRBVMsg, MessageToken.RefreshFmpGeo4CornerRBV);
                }
                break;
            #endregion
            #region グリッド線
            case "CursorSelect":
                // CursorSelect is sent as it is, with no range check.
                TransferValueMessage<double> msg = new TransferValueMessage<double>(CursorSelect);
                // グリッド線更新
                WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeoOptCursor);
                break;
                #endregion
        }
    }

    /// <summary>
    /// Only broadcasts the flag. It does not change IsVerticalEnable, IsHorizontalEnable or any
    /// other property of this class.
    /// </summary>
    public void SetCoordinateEnable(bool enable)
    {
        TransferValueMessage<bool> msg = new TransferValueMessage<bool>(enable);
        WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeoCoordinateEnable);
    }

    //- UndoCallback
    public override int OnUndoCallback(object recipient, UndoHistory message)
    {
        // The base handler runs first, so the undo and redo counts read below include the step it
        // handles. Its error code is returned unchanged.
        int errCode = base.OnUndoCallback(recipient, message);

        // The Undo and Redo commands are enabled only while UndoUtils reports at least one entry
        // of each kind.
        UndoEnable = (Utilities.UndoUtils.UndoCount() > 0);
        RedoEnable = (Utilities.UndoUtils.RedoCount() > 0);

        return errCode;
    }

    public override int OnChangeUndoHistory()
    {
        // Called when the history changes. The base result comes first so that the counts reflect
        // the new history.
        int errCode = base.OnChangeUndoHistory();

        UndoEnable = (Utilities.UndoUtils.UndoCount() > 0);
        RedoEnable = (Utilities.UndoUtils.RedoCount() > 0);

        return errCode;
    }
}
