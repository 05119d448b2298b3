/*
 * Holds the start and end positions of one edge-blending band of an FMP output and keeps them in
 * step with the FmpEdgeBlendingPanel service. The band is chosen by location 0 to 3, wired to the
 * Left, Upper, Right and Lower message tokens. The constructor sets the slider range from the
 * output resolution and binds _ebLocation to the stored location object of the first adjust entry,
 * creating one if absent. User edits go through OnPropertyChanged to the panel's MidpointMoved and
 * are then kept or reverted. Values pushed by link messages go through SetStartPos and SetEndPos,
 * which mark the change as passive so it is not sent back to the panel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.FMP;
using System.ComponentModel;
using System.Windows;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpEbAdjustAreaViewModel : ObservableRecipient
    {
        #region フィールド
        /// <summary>
        /// Falls back to a default Resolution when the output is not found, and the movable range
        /// is then computed from it.
        /// </summary>
        private Resolution _resolutionInfo = new LorviZa.Model.Resolution();

        /// <summary>
        /// Shares the model's EdgeBlendingLocation instance for this band, so writes to Start and
        /// End here change the stored adjust data directly.
        /// </summary>
        private EdgeBlendingLocation _ebLocation = new EdgeBlendingLocation();
        /// <summary>
        /// Object id of the output, compared against the current object before any link message is
        /// applied.
        /// </summary>
        private string _projectId = "";


        /// <summary>
        /// Slider range for StartPos and EndPos, set once in the constructor from the resolution.
        /// </summary>
        [ObservableProperty]
        private int _movableMax;
        [ObservableProperty]
        private int _movableMin;
        [ObservableProperty]
        private int _startPos;
        [ObservableProperty]
        private int _endPos;

        /// <summary>
        /// Band index 0 to 3; the message handlers compare it to their location, and
        /// OnPropertyChanged doubles it to address the panel's midpoints.
        /// </summary>
        private int _location;
        /// <summary>
        /// True while a link message is being applied, so OnPropertyChanged does not forward that
        /// change to the panel.
        /// </summary>
        private bool _isPassiveFlg;
        /// <summary>
        /// Last accepted positions; the difference from them is the delta passed to MidpointMoved,
        /// and they are the values restored when a move is not accepted.
        /// </summary>
        private int _preStartPos;
        private int _preEndPos;
        /// <summary>
        /// Set during construction so the initial property assignments are not treated as user
        /// edits.
        /// </summary>
        private bool _outputChanged;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Every instance subscribes to all eight tokens, and the location argument lets only the
        /// matching one apply the value; e.g. a LinkFmpEbRightStartPos message updates only the
        /// instance built with location 2.
        /// </summary>
        protected override void OnActivated()
        {
            //WeakReferenceMessengerを使用したメッセンジャー
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftStartPos, (o, m) =>
            {
                SetStartPos(0, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftEndPos, (o, m) =>
            {
                SetEndPos(0, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperStartPos, (o, m) =>
            {
                SetStartPos(1, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperEndPos, (o, m) =>
            {
                SetEndPos(1, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRightStartPos, (o, m) =>
            {
                SetStartPos(2, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRigntEndPos, (o, m) =>
            {
                SetEndPos(2, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerStartPos, (o, m) =>
            {
                SetStartPos(3, m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerEndPos, (o, m) =>
            {
                SetEndPos(3, m);
            });
        }

        /// <summary>
        /// Removes the same eight subscriptions made in OnActivated; each token must match its
        /// registration exactly, including LinkFmpEbRigntEndPos.
        /// </summary>
        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRightStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRigntEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerEndPos);
        }

        public FmpEbAdjustAreaViewModel(int location,string strObjId)
        {
            // Set first so that the property assignments below, which raise PropertyChanged,
            // return early in OnPropertyChanged.
            _outputChanged = true;

            // Setting IsActive runs OnActivated, so the link-message handlers are registered from
            // here on.
            this.IsActive = true;

            _location = location;
            _projectId = strObjId;

            var output = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (output != null)
            {
                _resolutionInfo = output.FmpInfo.ResolutionInfo;
            }
            // Horizontal bands 0 and 2 get a range from -0.5 to 1.5 times the width, and vertical
            // bands 1 and 3 the same span of the height. For example, width 1920 gives MovableMin
            // -960 and MovableMax 2880, and height 1080 gives -540 and 1620. Any other location
            // leaves both at 0.
            switch (location)
            {
                case 0:
                case 2:
                    MovableMax = (int)(_resolutionInfo.Width * 1.5);
                    MovableMin = (int)(_resolutionInfo.Width * -0.5);
                    break;
                case 1:
                case 3:
                    MovableMax = (int)(_resolutionInfo.Height * 1.5);
                    MovableMin = (int)(_resolutionInfo.Height * -0.5);
                    break;
                default:
                    break;
            }

            if (output != null)
            {
                switch (_location)
                {
                    case 0:
                        // With no stored location yet, a default end of a tenth of the width is
                        // stored (1920 gives 192) and the new _ebLocation is attached to the
                        // adjust data. Otherwise the stored object is reused and both positions
                        // are read from it. Only the first entry of FmpAdjustInfoList and of its
                        // AdjustDataList is used.
                        if ((output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationL == null)
                        {
                            EndPos = _resolutionInfo.Width / 10;
                            _ebLocation.End = EndPos;
                            (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationL = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationL;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    case 1:
                        // Same steps as the left band but using the height, so 1080 gives a
                        // default end of 108, stored in EbLocationT.
                        if ((output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationT == null)
                        {
                            EndPos = _resolutionInfo.Height / 10;
                            _ebLocation.End = EndPos;
                            (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationT = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationT;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    case 2:
                        // Right band repeats the left-band steps with EbLocationR.
                        if ((output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationR == null)
                        {
                            EndPos = _resolutionInfo.Width / 10;
                            _ebLocation.End = EndPos;
                            (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationR = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationR;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    case 3:
                        // Lower band repeats the upper-band steps with EbLocationB.
                        if ((output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationB == null)
                        {
                            EndPos = _resolutionInfo.Height / 10;
                            _ebLocation.End = EndPos;
                            (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationB = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbLocationB;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    default:
                        break;
                }

                // The loaded positions become the baseline for the first user move's delta.
                _preStartPos = StartPos;
                _preEndPos = EndPos;
            }

            // Cleared only at the end, so from now on property changes are treated as edits.
            _outputChanged = false;
        }
        #endregion

        #region 関数

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // This runs for every property, including MovableMax and MovableMin, but only StartPos
            // and EndPos are acted on below.
            if(_outputChanged) { return; }

            // Looked up on each change; if the panel service is not available, the edit stays as
            // typed without syncing or storing into _ebLocation.
            var fmpEbPanel = App.GetService<FmpEdgeBlendingPanel>();

            switch (e.PropertyName)
            {
                case "StartPos":

                    // Skips passive updates from link messages and no-op values. This also stops
                    // the reassignment below from looping, since restoring _preStartPos raises
                    // this event again with StartPos equal to _preStartPos.
                    if (fmpEbPanel != null && !_isPassiveFlg && StartPos != _preStartPos)
                    {
                        // Start points use even midpoint indices and end points odd ones, so
                        // location 2 start is midpoint 4 and its end is 5. The delta is relative
                        // to the last accepted value: moving from 100 to 130 sends 30.
                        fmpEbPanel.MidpointMoved(_location * 2, StartPos - _preStartPos);
                        // Equality here holds only if StartPos and _preStartPos were both changed
                        // during MidpointMoved, for instance by a link message handled in
                        // SetStartPos that sets both to the same value. The move then counts as
                        // accepted, and the markers and blending are recalculated.
                        if (StartPos == _preStartPos)
                        {
                            fmpEbPanel.UpdateProjectingMarkers();
                            fmpEbPanel.CalcIndividualBlending();
                        }
                        else
                        {
                            // Otherwise the slider is put back to the last accepted position.
                            StartPos = _preStartPos;
                        }
                        // Either way, the resulting value is written to the shared
                        // EdgeBlendingLocation.
                        _ebLocation.Start = StartPos;
                    }
                    break;
                case "EndPos":
                    // The end position follows the same accept-or-revert steps with midpoint
                    // _location * 2 + 1.
                    if (fmpEbPanel != null && !_isPassiveFlg && EndPos != _preEndPos)
                    {
                        fmpEbPanel.MidpointMoved(_location * 2 + 1, EndPos - _preEndPos);
                        if (EndPos == _preEndPos)
                        {
                            fmpEbPanel.UpdateProjectingMarkers();
                            fmpEbPanel.CalcIndividualBlending();
                        }
                        else
                        {
                            EndPos = _preEndPos;
                        }
                        _ebLocation.End = EndPos;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a start position pushed by a link message; the location parameter comes from the
        /// token the handler was registered for.
        /// </summary>
        private void SetStartPos(int location, TransferValueMessage<int> msg)
        {
            // Messages are ignored while this band's output is not the current object.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Raised around the assignment so OnPropertyChanged does not send the value back to
            // the panel. Because it is a single flag, the assignment must stay between setting and
            // clearing it.
            _isPassiveFlg = true;

            if (location == _location)
            {
                StartPos = msg.TValue;
                // Updating the baseline makes the next user edit's delta start from the pushed
                // value.
                _preStartPos = StartPos;
            }

            _isPassiveFlg = false;
        }
        /// <summary>
        /// Same steps as SetStartPos, applied to the end position.
        /// </summary>
        private void SetEndPos(int location, TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            _isPassiveFlg = true;

            if (location == _location)
            {

                EndPos = msg.TValue;
                _preEndPos = EndPos;

            }

            _isPassiveFlg = false;
        }
        #endregion
    }
}
