/*
 * Keeps one rotation angle and one auto-reduction flag for an FMP geometry warp, in keystone or
 * four-corner mode as chosen by SetFmpGeoKeystone. SetFmpGeoKeystone must run first: it finds or
 * creates the WarpAdjustData entry in the device's first warp history, loads the mode's values and
 * announces them. Later changes, whether from bindings, panel messages or undo replay, pass
 * through OnPropertyChanged. That method snaps the angle to 0.05 steps and broadcasts it under the
 * mode's token. Outside initialisation it also writes both values back into the shared entry and
 * records an undo pair. A slider drag is gathered into one undo entry between mouse down and mouse
 * up.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimGeoRotationViewModel : BasePageViewModel
    {
        #region Property

        /// <summary>
        /// Angle for the current mode; OnPropertyChanged keeps it on a 0.05 grid and copies it into
        /// _data's keystone or four-corner rotation.
        /// </summary>
        [ObservableProperty]
        double _rotateDegree;

        /// <summary>
        /// Auto-reduction flag for the current mode, mirrored into KeyStoneRotationAuto or
        /// FourCornerRotationAuto of _data.
        /// </summary>
        [ObservableProperty]
        bool _isAutoRecuction;


        #endregion property

        #region Field
        /// <summary>
        /// Device id taken in SetFmpGeoKeystone; panel messages are ignored unless
        /// Utilities.IsCurrentObject accepts it. It keeps its last non-empty value when the
        /// floating window reports no id.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// Chooses which pair of _data fields and which message tokens every read, write and send
        /// uses.
        /// </summary>
        private bool _isKeyStone = false;
        /// <summary>
        /// Once SetFmpGeoKeystone finds a device output, this is the same object held in its warp
        /// history, so the writes in OnPropertyChanged change the stored history directly; it also
        /// supplies the old values for undo entries.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        #endregion Field

        public Fmp3DSimGeoRotationViewModel() : base()
        {
            IsActive = true;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // 操作パネルからの通知見続ける
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel, (o, m) => {
                refresh4CornerRotation(m);
            });

            // 操作パネルからの通知見続ける
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel, (o, m) => {
                refreshKeyStoneRotation(m);
            });

            // An aspect-ratio change resets the angle to zero whatever the mode.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio, (o, m) => {
                refreshAspectRatio(m);
            });

        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Deactive になったら、メッセージを受け取るのを止める
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(RotateDegree))
            {
                // 0.05刻みに丸める
                decimal rounded = (decimal)RotateDegree;
                // Rounding to hundredths, dividing by five, rounding again and multiplying by five
                // gives 0.05 steps, e.g. 1.23 → 0.246 → 0.25 → 1.25 and 1.22 → 0.244 → 0.24 →
                // 1.20; decimal keeps these base-ten steps exact.
                rounded = Math.Round(rounded, 2, MidpointRounding.AwayFromZero) / 5m;
                rounded = Math.Round(rounded, 2, MidpointRounding.AwayFromZero) * 5m;
                // Assigning a different rounded value re-enters this method; that nested pass sends
                // the message and records the undo entry, so this pass stops here.
                if ((double)rounded != RotateDegree)
                {
                    RotateDegree = (double)rounded;
                    return;
                }
                //ViewModelを通知
                var m = new TransferValueMessage<double>(RotateDegree);
                // The angle goes out under the keystone or the four-corner token, never both.
                if (_isKeyStone)
                {
                    WeakReferenceMessenger.Default.Send(m, MessageToken.RefreshFmpGeoKeyStoneRotation);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(m, MessageToken.RefreshFmpGeo4CornerRotation);
                }
            }
            else if (e.PropertyName == nameof(IsAutoRecuction))
            {
                //ViewModelを通知
                var m = new TransferValueMessage<bool>(IsAutoRecuction);
                if (_isKeyStone)
                {
                    WeakReferenceMessenger.Default.Send(m, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(m, MessageToken.RefreshFmpGeo4CornerAutoReduce);
                }
            }

            // This block runs after any property notification, not only the two above, and is
            // skipped while IsInit is set or the recipient is inactive. Both values are recorded
            // together, old ones from _data and new ones from the properties, then _data is
            // updated so the next change starts from the right old values.
            if ((!IsInit) && IsActive)
            {
                UndoPropertyValueList historyList = new UndoPropertyValueList();
                UndoPropertyValue his = null;
                if (_isKeyStone)
                {
                    his = this.CreateUndoPropertyHistory(nameof(IsAutoRecuction), _data.KeyStoneRotationAuto, IsAutoRecuction);

                    historyList.PropertyValues.Add(his);
                    his = this.CreateUndoPropertyHistory(nameof(RotateDegree), _data.KeyStoneRotation, RotateDegree);

                    historyList.PropertyValues.Add(his);
                    _data.KeyStoneRotationAuto = IsAutoRecuction;
                    _data.KeyStoneRotation = RotateDegree;
                }
                else
                {
                    his = this.CreateUndoPropertyHistory(nameof(IsAutoRecuction), _data.FourCornerRotationAuto, IsAutoRecuction);
                    historyList.PropertyValues.Add(his);
                    his = this.CreateUndoPropertyHistory(nameof(RotateDegree), _data.FourCornerRotation, RotateDegree);
                   
                    historyList.PropertyValues.Add(his);
                    _data.FourCornerRotationAuto = IsAutoRecuction;
                    _data.FourCornerRotation = RotateDegree;
                }
                // OwnerUIParts lets OnUndoCallback pick out this view model's own entries.
                historyList.OwnerUIParts = this;
                UndoUtils.Add(historyList);
            }
        }

        #region interface

        /// <summary>
        /// Binds the view model to the device shown in the right floating window and to that
        /// device's warp data, then loads the chosen mode's values without adding undo entries.
        /// </summary>
        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            this._isKeyStone = isKeyStone;
            var vm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (vm != null)
            {
                id = vm.ShowDeviceId;
                if (!string.IsNullOrEmpty(id))
                {
                    this._projectId = id;
                }
            }
            // 戻る履歴状態を読み込む
            var fmpOutput = (IIAController.Controller.MasterDataManager.Default.GetObject(id) as FmpOutput);
            if (fmpOutput != null)
            {
                // FMPの調整情報
                if (fmpOutput.FmpAdjustInfoList.Count == 0)
                {
                    FmpAdjustInformation adjustInfo = new FmpAdjustInformation();
                    fmpOutput.FmpAdjustInfoList.Add(adjustInfo);
                }

                // Only the first adjust information and its first warp history slot are used; an
                // empty slot is filled here before searching it.
                if (fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                {
                    fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                }

                bool found = false;
                // The first WarpData entry found is used; any later ones are not read.
                foreach (AdjustData item in fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                {
                    if (item.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)item;
                        found = true;
                        break;
                    }
                }
                // When no warp entry exists, a new _data is stored in the history so that later
                // edits reach the output.
                if (!found)
                {
                    _data = new WarpAdjustData();
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(_data);
                }
            }
            // IsInit stops OnPropertyChanged from recording undo or writing back to _data while
            // the loaded values are assigned.
            IsInit = true;
            if (isKeyStone)
            {
                IsAutoRecuction = _data.KeyStoneRotationAuto;
                RotateDegree = _data.KeyStoneRotation;
                var m = new TransferValueMessage<bool>(IsAutoRecuction);
                // Sent explicitly because assigning an unchanged IsAutoRecuction raises no
                // notification, and the receiver would otherwise keep its previous state.
                WeakReferenceMessenger.Default.Send(m, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
            }
            else
            {
                IsAutoRecuction = _data.FourCornerRotationAuto;
                RotateDegree = _data.FourCornerRotation;
                var m = new TransferValueMessage<bool>(IsAutoRecuction);
                WeakReferenceMessenger.Default.Send(m, MessageToken.RefreshFmpGeo4CornerAutoReduce);
            }
            // The nudge is undone by the 0.05 rounding: a stored 1.25 becomes 1.2500001, is
            // snapped back to 1.25, and that nested pass sends the rotation message while IsInit
            // still blocks undo.
            RotateDegree += 0.0000001; // intタイプではないので、ここで強制でOnPropertyChangedを発動させる
            IsInit = false;
        }

        private void refresh4CornerRotation(TransferValueMessage<double> msg)
        {
            // Messages that arrive while another object is current are dropped before the mode is
            // checked.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            if (!_isKeyStone)
            {
                RotateDegree = msg.TValue;
            }
        }

        private void refreshKeyStoneRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            if (_isKeyStone)
            {
                RotateDegree = msg.TValue;
            }
        }

        private void refreshAspectRatio(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Applies to whichever mode is active and, outside initialisation, records an undo
            // entry like any other change.
            RotateDegree = 0;
        }
        #endregion interface

        #region Undo

        /// <summary>
        /// Stores a property's old and new values in the slot matching the old value's runtime type
        /// (int, bool, double or string); any other type leaves both slots unset. The new value is
        /// unboxed to the same type, so it must hold that type or the cast throws.
        /// </summary>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            UndoPropertyValue prop = new UndoPropertyValue();
            prop.OwnerUIParts = this;

            prop.PropertyName = propertyName;
            if (oldValue is int)
            {
                prop.OldValue.IntValue = (int)oldValue;
                prop.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                prop.OldValue.BoolValue = (bool)oldValue;
                prop.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                prop.OldValue.DoubleValue = (double)oldValue;
                prop.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                prop.OldValue.StringValue = oldValue as string;
                prop.NewValue.StringValue = newVlaue as string;
            }

            return prop;
        }

        /// <summary>
        /// Writes the new value into the slot chosen by its runtime type and returns -1 when it
        /// equals the old one, so the caller can drop an entry with no change. It returns 0
        /// otherwise, including for types it does not handle. Doubles are compared exactly.
        /// </summary>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            if (newVlaue is int)
            {
                propertyValue.NewValue.IntValue = (int)newVlaue;
                if (propertyValue.NewValue.IntValue == propertyValue.OldValue.IntValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is bool)
            {
                propertyValue.NewValue.BoolValue = (bool)newVlaue;
                if (propertyValue.NewValue.BoolValue == propertyValue.OldValue.BoolValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is double)
            {
                propertyValue.NewValue.DoubleValue = (double)newVlaue;
                if (propertyValue.NewValue.DoubleValue == propertyValue.OldValue.DoubleValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is string)
            {
                propertyValue.NewValue.StringValue = newVlaue as string;
                if (propertyValue.NewValue.StringValue == propertyValue.OldValue.StringValue)
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Replays only this view model's own entries: Undo restores old values and any other
        /// DataType restores new ones, in recorded order, IsAutoRecuction before RotateDegree. Each
        /// assignment passes through OnPropertyChanged, so messages are sent again and, when not
        /// initialising and active, _data is updated. It returns 0 in every path.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // 自分のUndo履歴ではない場合
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoPropertyValueList)
            {
                var history = message as UndoPropertyValueList;
                if (history != null)
                {
                    foreach (var item in history.PropertyValues)
                    {
                        if (item.PropertyName == nameof(IsAutoRecuction))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                IsAutoRecuction = item.OldValue.BoolValue;
                            }
                            else
                            {
                                IsAutoRecuction = item.NewValue.BoolValue;
                            }
                        }
                        else if (item.PropertyName == nameof(RotateDegree))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                RotateDegree = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                RotateDegree = item.NewValue.DoubleValue;
                            }
                        }
                    }
                }
            }
            return 0;
        }
        #endregion Undo

        #region slider value undo

        /// <summary>
        /// 値変更開始とする
        /// スライダーなど連続状態に値を変更する場合、
        /// MouseDownからの値変更を纏めて、
        /// 一つのUndo履歴として残すかに用います。
        /// </summary>
        /// <param name="sliderType"></param>
        UndoPropertyValue sliderUndoPropertyValue;
        /// <summary>
        /// Locks UndoUtils for any slider type, but only a RotateDegree slider gets a pending
        /// entry, whose old value is read from _data before the drag changes it.
        /// </summary>
        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            UndoUtils.Lock();
            if (sliderType == nameof(RotateDegree))
            {
                double old = 0;
                if (_isKeyStone)
                {
                    old = _data.KeyStoneRotation;
                }
                else
                {
                    old = _data.FourCornerRotation;
                }
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(RotateDegree), old, RotateDegree);
            }
           
        }
        /// <summary>
        /// UndoListを作る
        /// </summary>
        /// <param name="sliderType"></param>

        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            // Returns without recording when mouse down left no pending entry.
            if (sliderUndoPropertyValue == null)
            {
                return;
            }
            int ret = 0;
            UndoUtils.UnLock();

            if (sliderType == nameof(RotateDegree))
            { 
                // Example: mouse down at 1.00 and release at 1.35 give ret 0 and one entry 1.00 →
                // 1.35; releasing back at 1.00 gives -1 and nothing is added.
                ret = UpdateNewPropertyHistory(this.sliderUndoPropertyValue, RotateDegree);
            }

            if (ret == 0)
            {
                var historyList = new UndoPropertyValueList()
                {
                    PropertyValues = { this.sliderUndoPropertyValue },
                    OwnerUIParts = this,
                };
                UndoUtils.Add(historyList);
            }
            // Cleared so the next drag starts a fresh entry.
            sliderUndoPropertyValue = null;
        }
        #endregion slider value undo
    }
}
