/*
 * Holds the start, end and width of one edge-blending band of a projector, and keeps them in step
 * with the 3D simulation edge-blending panel. The band belongs to the side given by the location
 * index (0 left, 1 top, 2 right, 3 bottom). The constructor reads the band from the first entry of
 * the projector's edge-blending history, or seeds one at a tenth of the resolution. User edits go
 * through OnPropertyChanged to the panel's MidpointMoved. Values pushed back over the messenger
 * arrive in SetStartPos and SetEndPos with the passive flag raised, so they are not forwarded
 * again.
 */
using System;
using System.ComponentModel;

using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using IIAController.Controller;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Utilities;

namespace LorviZa.ViewModels.Pages.Object.Device;

public partial class Projector3DSimEbAdjustAreaViewModel : ObservableRecipient {
    //ブレンド移動
    [ObservableProperty]
    int _movableMax;
    [ObservableProperty]
    int _movableMin;
    [ObservableProperty]
    int _startPos;
    [ObservableProperty]
    int _widthPos;
    [ObservableProperty]
    int _endPos;

    /// <summary>
    /// Keeps its default when the device id does not resolve to a ProjectorObject, so the movable
    /// range then comes from a new Resolution that the constructor does not fill.
    /// </summary>
    private Resolution _resolutionInfo = new Resolution();
    /// <summary>
    /// Band for this side that user edits are written into; the constructor either takes it from
    /// the history entry or stores this one into it.
    /// </summary>
    private EdgeBlendingLocation _ebLocation = new EdgeBlendingLocation();
    private int _location;

    /// <summary>
    /// プロジェクター ID
    /// </summary>
    private string _projectId = "";

    /// <summary>
    /// Raised by SetStartPos and SetEndPos while they apply values from messages, so
    /// OnPropertyChanged does not pass those changes back to the panel.
    /// </summary>
    private bool _isPassiveFlg;
    /// <summary>
    /// Last accepted start and end. OnPropertyChanged measures the move delta from them and checks
    /// them to tell whether a move was taken up.
    /// </summary>
    private int _preStartPos;
    private int _preEndPos;

    /// <summary>
    /// While true, OnPropertyChanged only raises the base notification; it is held for the whole
    /// constructor.
    /// </summary>
    private bool _outputChanged;

    protected override void OnActivated()
    {
        // Each of the eight tokens pairs a side with start or end, and passes that side's index to
        // SetStartPos or SetEndPos. Those methods ignore values meant for a different side.
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLeftStartPos, (o, m) =>
        {
            SetStartPos(0, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLeftEndPos, (o, m) =>
        {
            SetEndPos(0, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbUpperStartPos, (o, m) =>
        {
            SetStartPos(1, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbUpperEndPos, (o, m) =>
        {
            SetEndPos(1, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbRightStartPos, (o, m) =>
        {
            SetStartPos(2, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbRigntEndPos, (o, m) =>
        {
            SetEndPos(2, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLowerStartPos, (o, m) =>
        {
            SetStartPos(3, m);
        });
        Messenger.Register<Projector3DSimEbAdjustAreaViewModel, ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLowerEndPos, (o, m) =>
        {
            SetEndPos(3, m);
        });
    }

    protected override void OnDeactivated()
    {
        // Drops the same eight token registrations made in OnActivated.
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLeftStartPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLeftEndPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbUpperStartPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbUpperEndPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbRightStartPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbRigntEndPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLowerStartPos);
        Messenger.Unregister<ViewModels.Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.LinkFmpEbLowerEndPos);
    }

    public Projector3DSimEbAdjustAreaViewModel(int location) {
        _outputChanged = true;
        // With ObservableRecipient, setting IsActive to true calls OnActivated, so the message
        // handlers are live from here on.
        IsActive = true;

        _location = location;

        //火種
        RightFloatingWindowViewModel rfvm = App.GetService<RightFloatingWindowViewModel>();
        string id = string.Empty;
        if (rfvm != null) {
            id = rfvm.ShowDeviceId;

            if (!string.IsNullOrEmpty(id)) {
                _projectId = id;
            }
        }

        // An empty id is still looked up when no device is shown; a result that is not a
        // ProjectorObject leaves the resolution and band at their defaults.
        var d = IIAController.Controller.MasterDataManager.Default.GetObject(id);
        ProjectorObject? projector = d as ProjectorObject;

        if (projector != null) {
            _resolutionInfo = new Resolution();
            _resolutionInfo.Width = (int)projector.ProjectorInfo.ResolutionWidth;
            _resolutionInfo.Height = (int)projector.ProjectorInfo.ResolutionHeight;
        }

        // Width bounds the left and right bands and height the top and bottom ones; any other
        // location value leaves the range unset.
        switch (location) {
            case 0://left
            case 2://right
            MovableMax = _resolutionInfo.Width;
            MovableMin = 0;
            break;
            case 1://top
            case 3://bottom
            MovableMax = _resolutionInfo.Height;
            MovableMin = 0;
            break;
        }


        if (projector != null) {
            switch (_location) {
                case 0:
                // Only the first history entry is read and written. With no stored band, the end
                // is seeded at a tenth of the width (e.g. 1920 gives 192), the start keeps its
                // default, and the new band is stored into the entry.
                if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationL == null) {
                    EndPos = _resolutionInfo.Width / 10;
                    _ebLocation.End = EndPos;
                    ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationL = _ebLocation;
                } else {
                    _ebLocation = ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationL;
                    // With AutoFlg set, the stored band is adopted but the fields show the seeded
                    // end instead of its stored start and end.
                    if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).AutoFlg) {
                        EndPos = _resolutionInfo.Width / 10;
                    } else {
                        StartPos = _ebLocation.Start;
                        EndPos = _ebLocation.End;
                    }
                }
                break;
                case 1:
                if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationT == null) {
                    EndPos = _resolutionInfo.Height / 10;
                    _ebLocation.End = EndPos;
                    ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationT = _ebLocation;
                } else {
                    _ebLocation = ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationT;
                    if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).AutoFlg) {
                        EndPos = _resolutionInfo.Height / 10;
                    } else {
                        StartPos = _ebLocation.Start;
                        EndPos = _ebLocation.End;
                    }
                }
                break;
                case 2:
                if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationR == null) {
                    EndPos = _resolutionInfo.Width / 10;
                    _ebLocation.End = EndPos;
                    ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationR = _ebLocation;
                } else {
                    _ebLocation = ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationR;
                    if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).AutoFlg) {
                        EndPos = _resolutionInfo.Width / 10;
                    } else {
                        StartPos = _ebLocation.Start;
                        EndPos = _ebLocation.End;
                    }
                }
                break;
                case 3:
                if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationB == null) {
                    EndPos = _resolutionInfo.Height / 10;
                    _ebLocation.End = EndPos;
                    ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationB = _ebLocation;
                } else {
                    _ebLocation = ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbLocationB;
                    if (((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).AutoFlg) {
                        EndPos = _resolutionInfo.Height / 10;
                    } else {
                        StartPos = _ebLocation.Start;
                        EndPos = _ebLocation.End;
                    }
                }
                break;
            }

            // Baselines for the first user edit. Width is end minus start, e.g. start 0 and end
            // 192 give 192.
            _preStartPos = StartPos;
            _preEndPos = EndPos;
            WidthPos = EndPos - StartPos;
        }
        
        _outputChanged = false;
    }

    /// <summary>
    /// プロパティ変更通知
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (_outputChanged) {
            return;
        }

        Projector3DSimEdgeBlendingPanel? pnj3DSimEb = App.GetService<Projector3DSimEdgeBlendingPanel>();

        switch (e.PropertyName) {
            case nameof(StartPos):
            // A user change goes to the panel as a move of handle _location*2 by the difference
            // from the last accepted value. Start handles are even and end handles odd (left 0/1,
            // top 2/3, right 4/5, bottom 6/7), so moving the top start from 0 to 50 sends handle 2
            // with 50.
            if (pnj3DSimEb != null && !_isPassiveFlg && StartPos != _preStartPos) {
                pnj3DSimEb.MidpointMoved(_location * 2, StartPos - _preStartPos);

                // StartPos equals _preStartPos here only if SetStartPos applied a value for this
                // side during MidpointMoved, which also moves the baseline; then markers and
                // blending are refreshed. Otherwise the value is reset to the baseline, and the
                // nested notification from that reset stops at the inequality check above.
                if (StartPos == _preStartPos) {
                    pnj3DSimEb.UpdateProjectingMarkers();
                    pnj3DSimEb.CalcIndividualBlending();
                } else {
                    StartPos = _preStartPos;
                }

                // The band records whichever start remains, accepted or reset.
                _ebLocation.Start = StartPos;
            }
            break;

            case nameof(EndPos):
            if (pnj3DSimEb != null && !_isPassiveFlg && EndPos != _preEndPos) {
                // Same handling as the start, using the odd handle index _location*2+1.
                pnj3DSimEb.MidpointMoved(_location * 2 + 1, EndPos - _preEndPos);

                if (EndPos == _preEndPos) {
                    pnj3DSimEb.UpdateProjectingMarkers();
                    pnj3DSimEb.CalcIndividualBlending();
                } else {
                    EndPos = _preEndPos;
                }

                _ebLocation.End = EndPos;
            }
            break;

            case nameof(WidthPos):
            // With the end already at the limit, a width larger than end minus start is cut back
            // to that size. The nested notification from that assignment then sets EndPos to its
            // current value, which raises no further notification.
            if (EndPos == MovableMax) {
                int thresholdSize = EndPos - StartPos;
                if (WidthPos > thresholdSize) {
                    WidthPos = thresholdSize;
                    return;
                }
            }

            // A user width edit becomes a new end, e.g. start 100 and width 200 give end 300,
            // which then goes through the EndPos case to the panel. Widths set inside SetEndPos
            // skip this because the passive flag is raised.
            if (pnj3DSimEb != null && !_isPassiveFlg) {
                EndPos = WidthPos + StartPos;
            }
            break;
        }
    }

    private void SetStartPos(int location, ViewModels.Messager.TransferValueMessage<int> msg) {
        // Messages are ignored unless this view model's projector is the current object. The
        // baseline moves with the applied value, so later user edits measure their delta from it.
        if(!Utilities.Utilities.IsCurrentObject(_projectId)) {
            return;
        }

        _isPassiveFlg = true;

        if (location == _location) {
            StartPos = msg.TValue;
            _preStartPos = StartPos;
        }

        _isPassiveFlg = false;
    }
    private void SetEndPos(int location, ViewModels.Messager.TransferValueMessage<int> msg) {
        if (!Utilities.Utilities.IsCurrentObject(_projectId)) {
            return;
        }

        _isPassiveFlg = true;

        if (location == _location) {
            EndPos = msg.TValue;
            _preEndPos = EndPos;
            // Width is taken from the new end and the current start, e.g. end 300 and start 100
            // give 200.
            WidthPos = EndPos - StartPos;
        }

        _isPassiveFlg = false;
    }
}
