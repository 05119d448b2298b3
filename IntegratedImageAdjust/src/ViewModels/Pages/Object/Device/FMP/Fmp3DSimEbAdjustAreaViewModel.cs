/*
 * Holds the start and end coordinates of one edge-blend area of an FMP output, selected by a
 * location index from 0 to 3 that the message tokens map to left, upper, right and lower. The
 * constructor loads the movable range and the stored coordinates from the master data. After that,
 * user edits flow through OnPropertyChanged to the Fmp3DSimEdgeBlendingPanel service, while values
 * pushed by messenger messages go through SetStartPos and SetEndPos and do not reach the panel.
 * _preStartPos and _preEndPos hold the last accepted values that each edit is measured against,
 * and _outputChanged and _isPassiveFlg decide whether a change is forwarded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using IIAController;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using MasterData = IIAController.Controller.MasterDataManager;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimEbAdjustAreaViewModel : ObservableRecipient
    {
        #region プロパティ
        /// <summary>
        /// Bounds for StartPos and EndPos, set once in the constructor from the resolution; nothing
        /// in this class clamps the positions to them.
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
        /// Which edge this instance edits: 0 left, 1 upper, 2 right, 3 lower, matching the tokens
        /// in OnActivated; it also picks the panel index in OnPropertyChanged.
        /// </summary>
        private int _location;
        /// <summary>
        /// True only while SetStartPos or SetEndPos assign a received value, so OnPropertyChanged
        /// does not forward that change to the panel.
        /// </summary>
        private bool _isPassiveFlg;
        /// <summary>
        /// Last accepted StartPos; OnPropertyChanged sends the panel the difference from it and
        /// puts StartPos back to it unless it was updated during that call.
        /// </summary>
        private int _preStartPos;
        private int _preEndPos;
        /// <summary>
        /// While true, OnPropertyChanged returns right after raising the event, so the
        /// constructor's own assignments neither call the panel nor get reverted.
        /// </summary>
        private bool _outputChanged;

        /// <summary>
        /// Each of the eight tokens feeds one edge and one end into SetStartPos or SetEndPos; every
        /// instance receives all of them, and the location argument lets only the matching instance
        /// apply the value.
        /// </summary>
        protected override void OnActivated()
        {
            // Register messages with specific channels.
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
        /// Removes the same eight registrations, so a deactivated instance stops reacting to link
        /// messages.
        /// </summary>
        protected override void OnDeactivated()
        {
            // Unregister all previously registered handlers
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLeftEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbUpperEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRightStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbRigntEndPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerStartPos);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.LinkFmpEbLowerEndPos);
        }

        /// <summary>
        /// 解像度情報
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// ブレンド端座標
        /// </summary>
        private EdgeBlendingLocation _ebLocation = new EdgeBlendingLocation();

        /// <summary>
        /// Device id taken from RightFloatingWindowViewModel.ShowDeviceId; SetStartPos and
        /// SetEndPos drop messages unless Utilities.IsCurrentObject accepts this id.
        /// </summary>
        private string _projectId = "";

        #endregion プロパティ

        #region コンストラクタ

        public Fmp3DSimEbAdjustAreaViewModel(int location)
        {
            // Set before any property assignment so the loaded values below are not sent to the
            // panel.
            _outputChanged = true;
            // ObservableRecipient calls OnActivated when IsActive becomes true, which registers
            // the message handlers.
            IsActive = true;
            _location = location;

            var rfwvm = App.GetService<RightFloatingWindowViewModel>();
            string pjId = string.Empty;
            if (rfwvm != null)
            {
                pjId = rfwvm.ShowDeviceId;
                if (!string.IsNullOrEmpty(pjId))
                {
                    _projectId = pjId;
                }
            }

            // If no FmpOutput is found, _resolutionInfo keeps its default, the stored coordinates
            // are skipped and both baselines stay 0.
            FmpOutput output = MasterData.Default.GetObject(pjId) as FmpOutput;
            if (output != null)
            {
                _resolutionInfo = output.FmpInfo.ResolutionInfo;
            }

            // Left and right areas move along the width, upper and lower along the height, with
            // half a dimension of slack on each side: a width of 1920 gives MovableMin -960 and
            // MovableMax 2880. Any other location leaves both at 0.
            switch (location)
            {
                case 0:
                case 2:
                    MovableMax = (int)(_resolutionInfo.Width * 1.5);
                    MovableMin = (int)(_resolutionInfo.Width * -.5);
                    break;
                case 1:
                case 3:
                    MovableMax = (int)(_resolutionInfo.Height * 1.5);
                    MovableMin = (int)(_resolutionInfo.Height * -.5);
                    break;
            }

            if (output != null)
            {
                // Only the first adjust-info entry and its first history item are used. When the
                // edge has no stored location, EndPos defaults to a tenth of the dimension (1920 /
                // 10 = 192), StartPos stays 0 and _ebLocation is stored into the data; otherwise
                // the stored values are loaded into both properties.
                switch (_location)
                {
                    case 0:
                        if (((EdgeBlendingAdjustData) output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationL == null)
                        {
                            EndPos = _resolutionInfo.Width / 10;
                            _ebLocation.End = EndPos;
                            ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationL = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationL;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    case 1:
                        if (((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationT == null)
                        {
                            EndPos = _resolutionInfo.Height / 10;
                            _ebLocation.End = EndPos;
                            ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationT = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationT;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    case 2:
                        if (((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationR == null)
                        {
                            EndPos = _resolutionInfo.Width / 10;
                            _ebLocation.End = EndPos;
                            ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationR = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationR;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                    case 3:
                        if (((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationB == null)
                        {
                            EndPos = _resolutionInfo.Height / 10;
                            _ebLocation.End = EndPos;
                            ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationB = _ebLocation;
                        }
                        else
                        {
                            _ebLocation = ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbLocationB;
                            StartPos = _ebLocation.Start;
                            EndPos = _ebLocation.End;
                        }
                        break;
                }

                // Baselines for the first user edit, equal to what was just loaded.
                _preStartPos = StartPos;
                _preEndPos = EndPos;
            }

            // From here on, changes to StartPos and EndPos can reach the panel.
            _outputChanged = false;

            
        }

        #endregion コンストラクタ

        #region オーバーライド

        /// <summary>
        /// Forwards a user change of StartPos or EndPos to the panel as a delta from the baseline;
        /// changes made during construction, or by SetStartPos and SetEndPos, are not forwarded.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_outputChanged)
            {
                return;
            }

            Views.Pages.Object.Device.FMP.Fmp3DSimEdgeBlendingPanel panel = App.GetService<Views.Pages.Object.Device.FMP.Fmp3DSimEdgeBlendingPanel>();


            switch (e.PropertyName)
            {
                case nameof(StartPos):
                    // The panel index is _location * 2 for the start and _location * 2 + 1 for the
                    // end, so the right edge (2) uses 4 and 5; StartPos 150 over a baseline of 100
                    // sends a delta of 50.
                    if (panel != null && !_isPassiveFlg && StartPos != _preStartPos)
                    {

                        //ソフトウェアブレンドの中腹位置合わせ
                        panel.MidpointMoved(_location * 2, StartPos - _preStartPos);

                        // StartPos can equal _preStartPos here only if the baseline was updated
                        // during MidpointMoved, as SetStartPos does for a matching message; then
                        // markers and blending are recalculated. Otherwise StartPos is reset to
                        // the baseline, which raises a nested notification that the inequality
                        // check above turns into no panel call.
                        if (StartPos == _preStartPos)
                        {
                            panel.UpdateProjectingMarkers();
                            panel.CalcIndividualBlending();
                        } 
                        else
                        {
                            StartPos = _preStartPos;
                        }

                        // _ebLocation.Start receives whatever StartPos holds after the branch
                        // above: the accepted value or the restored baseline.
                        _ebLocation.Start = StartPos;
                    }

                    break;

                // Same steps as for StartPos, using the odd panel index and _preEndPos.
                case nameof(EndPos):
                    if (panel != null && !_isPassiveFlg && EndPos != _preEndPos)
                    {
                        //ソフトウェアブレンドの中腹位置合わせ
                        panel.MidpointMoved(_location * 2 + 1, EndPos - _preEndPos);

                        if (EndPos == _preEndPos)
                        {
                            panel.UpdateProjectingMarkers();
                            panel.CalcIndividualBlending();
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


        #endregion オーバーライド

        #region メソッド

        /// <summary>
        /// 起点座標更新
        /// </summary>
        private void SetStartPos(int location, TransferValueMessage<int> msg)
        {
            // Messages for another device are dropped before any state changes.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Marks the assignment below as received, so OnPropertyChanged neither calls the panel
            // nor reverts it, and _ebLocation is not written.
            _isPassiveFlg = true;

            // Only the instance for the named edge applies the value; it also becomes the new
            // baseline, so the next user edit is measured from it.
            if (location == _location)
            {
                StartPos = msg.TValue;
                _preStartPos = StartPos;

            }
            
            // Cleared after the property notification has run inside the setter, so later user
            // edits are forwarded again.
            _isPassiveFlg = false;

            
        }

        /// <summary>
        /// 終点座標更新
        /// </summary>
        private void SetEndPos(int location, TransferValueMessage<int> msg)
        {
            // Mirrors SetStartPos for the end coordinate and _preEndPos.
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

        #endregion メソッド

    }
}
