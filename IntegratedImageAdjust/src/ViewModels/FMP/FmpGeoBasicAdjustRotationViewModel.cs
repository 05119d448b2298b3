/*
 * Lets a page edit one rotation angle and one auto-reduction flag for an FMP output device, in
 * either the keystone or the four-corner geometry mode chosen by SetFmpGeoKeystone. Each
 * RotateDegree change is snapped to a multiple of 0.05. The snapped angle and the flag are
 * broadcast through WeakReferenceMessenger on the current mode's tokens, written into _data and
 * recorded together as one undo entry. Angles from the panel tokens come back in through the same
 * setter. Until SetFmpGeoKeystone runs, _data is a default object that is not attached to any
 * device. OnUndoCallback replays entries, and the slider commands group a whole drag into a single
 * entry.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Models;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Linq;
using static LorviZa.Utilities.LogUtils;
using LorviZa.Model;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;

namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// FmpGeo control basic rotation view model
    /// </summary>
    public partial class FmpGeoBasicAdjustRotationViewModel : BasePageViewModel
    {
        /// <summary>
        /// Angle for the current mode; OnPropertyChanged snaps every change to a multiple of 0.05.
        /// </summary>
        [ObservableProperty]
        private double _rotateDegree;

        /// <summary>
        /// Auto-reduction flag for the current mode; each change is sent on that mode's AutoReduce
        /// token.
        /// </summary>
        [ObservableProperty]
        private bool _isAutoRecuction;

        /// <summary>
        /// Chooses the keystone (true) or four-corner (false) fields of _data and the matching
        /// message tokens; only SetFmpGeoKeystone sets it.
        /// </summary>
        private bool _isKeyStone;

        /// <summary>
        /// Device ID the panel handlers use to ignore messages meant for another device; it keeps
        /// its old value when the floating window reports an empty ID.
        /// </summary>
        private string _projectId = "";

        /// <summary>
        /// Last recorded warp values. OnPropertyChanged reads the old values for undo and then
        /// overwrites them. SetFmpGeoKeystone replaces this object with the device's stored warp
        /// entry.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();

        /// <summary>
        /// Undo entry held open from SliderMouseDown to SliderMouseUp; null when no drag is in
        /// progress.
        /// </summary>
        private UndoPropertyValue sliderUndoPropertyValue;

        public FmpGeoBasicAdjustRotationViewModel()
        {
            // OnPropertyChanged records undo entries only while IsActive is true.
            IsActive = true;
        }

        /// <param name="e">argument info</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "RotateDegree")
            {
                // 0.05刻みに設定
                var decimalRotateDegree = (decimal)RotateDegree;
                // Worked example: 1.23 stays 1.23, divided by 5 gives 0.246, rounds to 0.25, times
                // 5 gives 1.25. Likewise 1.22 gives 0.244, then 0.24, then 1.20, and -1.23 gives
                // -1.25.
                decimalRotateDegree = Math.Round(decimalRotateDegree, 2, MidpointRounding.AwayFromZero);
                decimalRotateDegree = decimalRotateDegree / 5m;
                decimalRotateDegree = Math.Round(decimalRotateDegree, 2, MidpointRounding.AwayFromZero);
                decimalRotateDegree = decimalRotateDegree * 5m;
                // Assigning a different snapped value raises this handler again; that nested pass
                // sends the message and records the undo entry, so this pass stops here.
                if ((double)decimalRotateDegree != RotateDegree)
                {
                    RotateDegree = (double)decimalRotateDegree;
                    return;
                }

                // This line is reached only with an already snapped value, so listeners on the
                // rotation tokens never get an off-grid angle.
                TransferValueMessage<double> langAngleValueMsg = new TransferValueMessage<double>(RotateDegree);
                if (_isKeyStone)
                {
                    WeakReferenceMessenger.Default.Send(langAngleValueMsg, MessageToken.RefreshFmpGeoKeyStoneRotation);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(langAngleValueMsg, MessageToken.RefreshFmpGeo4CornerRotation);
                }
            }
            else if (e.PropertyName == "IsAutoRecuction")
            {
                // The flag needs no snapping and is sent as it is on the current mode's AutoReduce
                // token.
                TransferValueMessage<bool> valueMsg = new TransferValueMessage<bool>(IsAutoRecuction);

                if (_isKeyStone)
                {
                    WeakReferenceMessenger.Default.Send(valueMsg, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(valueMsg, MessageToken.RefreshFmpGeo4CornerAutoReduce);
                }
            }

            // Every property change that gets this far is recorded, but the off-grid RotateDegree
            // pass has already returned, so only snapped angles are stored. IsInit suppresses
            // recording while SetFmpGeoKeystone loads values, and an inactive instance records
            // nothing.
            if (IsInit || IsActive == false)
            {
                return;
            }
            // Both properties go into one list so a single undo step restores the angle and the
            // flag together. Example: if _data holds 1.00 and RotateDegree becomes 1.25, the entry
            // stores old 1.00 and new 1.25, and _data then holds 1.25 as the starting point for
            // the next entry.
            UndoPropertyValueList propertyHistoryList = new UndoPropertyValueList();
            UndoPropertyValue propertyHistory = null;
            if (_isKeyStone)
            {
                propertyHistory = this.CreateUndoPropertyHistory("IsAutoRecuction", _data.KeyStoneRotationAuto, IsAutoRecuction);
                propertyHistoryList.PropertyValues.Add(propertyHistory);
                propertyHistory = this.CreateUndoPropertyHistory("RotateDegree", _data.KeyStoneRotation, RotateDegree);
                propertyHistoryList.PropertyValues.Add(propertyHistory);

                _data.KeyStoneRotationAuto = IsAutoRecuction;
                _data.KeyStoneRotation = RotateDegree;
            }
            else
            {
                propertyHistory = this.CreateUndoPropertyHistory("IsAutoRecuction", _data.FourCornerRotationAuto, IsAutoRecuction);
                propertyHistoryList.PropertyValues.Add(propertyHistory);
                propertyHistory = this.CreateUndoPropertyHistory("RotateDegree", _data.FourCornerRotation, RotateDegree);
                propertyHistoryList.PropertyValues.Add(propertyHistory);

                _data.FourCornerRotationAuto = IsAutoRecuction;
                _data.FourCornerRotation = RotateDegree;
            }

            propertyHistoryList.OwnerUIParts = this;
            UndoUtils.Add(propertyHistoryList);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Both panel tokens are registered whatever the mode; each handler checks _isKeyStone
            // itself.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel, (o, m) =>
            {
                refresh4CornerRotation(m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel, (o, m) =>
            {
                refreshKeyStoneRotation(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Removes the same two registrations so a deactivated instance stops receiving panel
            // angles.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);

        }

        /// <summary>
        /// FmpGeo keystone control state setting
        /// </summary>
        /// <param name="isKeyStone">is key stone</param>
        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            _isKeyStone = isKeyStone;
            // The device shown in the right floating window decides which stored adjustment is
            // edited. If the service or its ID is missing, deviceId stays empty and _projectId
            // keeps its previous value.
            var rfvm = App.GetService<RightFloatingWindowViewModel>();
            string deviceId = string.Empty;
            if (rfvm != null)
            {
                deviceId = rfvm.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    _projectId = deviceId;
                }
            }

            // If no FmpOutput matches, _data keeps whatever object it held before, and the values
            // below are loaded from that object.
            FmpOutput device = MasterDataManager.Default.GetObject(deviceId) as FmpOutput;
            if (device != null)
            {
                // Makes sure the first adjustment info exists and its first warp history slot is
                // non-null before they are indexed below.
                if (device.FmpAdjustInfoList.Count == 0)
                {
                    FmpAdjustInformation emp = new FmpAdjustInformation();
                    device.FmpAdjustInfoList.Add(emp);
                }

                if (device.FmpAdjustInfoList.ElementAt<FmpAdjustInformation>(0).WarpHistoryList[0] == null)
                {
                    device.FmpAdjustInfoList.ElementAt<FmpAdjustInformation>(0).WarpHistoryList[0] = new AdjustHistory();
                }

                var advDataIsExist = false;
                // Only the first WarpData entry is used; any later ones are ignored.
                foreach (var adjustData in device.FmpAdjustInfoList.ElementAt<FmpAdjustInformation>(0).WarpHistoryList[0].AdjustDataList)
                {
                    if (adjustData.AdjustDataType == AdjustDataTypes.WarpData) // Warp= 0
                    {
                        _data = (WarpAdjustData)adjustData;
                        advDataIsExist = true;
                        break;
                    }
                }

                // If no Warp entry exists, a new _data is attached to the device.
                if (advDataIsExist == false)
                {
                    _data = new WarpAdjustData();
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    device.FmpAdjustInfoList.ElementAt<FmpAdjustInformation>(0).WarpHistoryList[0].AdjustDataList.Add(_data);
                }
            }

            // While IsInit is set, the assignments below still snap and broadcast values but
            // neither write _data nor add an undo entry.
            IsInit = true;
            if (isKeyStone)
            {
                IsAutoRecuction = _data.KeyStoneRotationAuto;
                RotateDegree = _data.KeyStoneRotation;
                // The flag is sent explicitly because the generated setter raises no change
                // notification when the loaded value equals the current one.
                TransferValueMessage<bool> valueMessageQ = new TransferValueMessage<bool>(IsAutoRecuction);
                WeakReferenceMessenger.Default.Send(valueMessageQ, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
            }
            else
            {
                IsAutoRecuction = _data.FourCornerRotationAuto;
                RotateDegree = _data.FourCornerRotation;
                TransferValueMessage<bool> valueMessageQ = new TransferValueMessage<bool>(IsAutoRecuction);
                WeakReferenceMessenger.Default.Send(valueMessageQ, MessageToken.RefreshFmpGeo4CornerAutoReduce);
            }
            // The nudge forces a change even when the loaded angle equals the current one. For
            // example, 1.25 becomes 1.2500001, the snap pass turns it back into 1.25, and the
            // nested pass sends the rotation message for the current mode.
            RotateDegree += 0.0000001; // To claer tigger of restore interpolat rotate value
            // IsInit is cleared only after the nudge, so the nudged and re-snapped value is not
            // recorded as an undo step.
            IsInit = false;
        }

        private void refresh4CornerRotation(TransferValueMessage<double> msg)
        {
            //Return if not current object
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The mode check drops angles meant for the other geometry mode. The assignment then
            // snaps, re-broadcasts and records the value just like a user edit.
            if (!_isKeyStone)
            {
                RotateDegree = msg.TValue;
            }
        }

        private void refreshKeyStoneRotation(TransferValueMessage<double> msg)
        {
            //Return if not current object
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Keystone counterpart of refresh4CornerRotation; the angle is applied only in
            // keystone mode.
            if (_isKeyStone)
            {
                RotateDegree = msg.TValue;
            }
        }


        /// <summary>
        /// Create Undo History PropertyValue
        /// </summary>
        /// <param name="propertyName">property name</param>
        /// <param name="oldValue">old value</param>
        /// <param name="newVlaue">new value</param>
        /// <returns>property history</returns>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            // The value slot is chosen from the runtime type of oldValue, and newVlaue is cast to
            // that same type. For any other type, both values stay at their defaults.
            UndoPropertyValue propertyHistory = new UndoPropertyValue();
            propertyHistory.OwnerUIParts = this;
            propertyHistory.PropertyName = propertyName;

            if (oldValue is int)
            {
                propertyHistory.OldValue.IntValue = (int)oldValue;
                propertyHistory.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                propertyHistory.OldValue.BoolValue = (bool)oldValue;
                propertyHistory.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                propertyHistory.OldValue.DoubleValue = (double)oldValue;
                propertyHistory.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                propertyHistory.OldValue.StringValue = oldValue as string;
                propertyHistory.NewValue.StringValue = newVlaue as string;
            }

            return propertyHistory;
        }

        /// <summary>
        /// The slot is chosen from the type of newVlaue. A type not listed leaves the entry
        /// untouched and returns 0, so the caller keeps it. Doubles are compared exactly, which
        /// suits angles that went through the 0.05 snapping.
        /// </summary>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            //int:0 update new histoy, -1 datas are no change, delete it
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
        /// Undo Callback
        /// </summary>
        /// <param name="recipient">recipient</param>
        /// <param name="message">undo history data</param>
        /// <returns>int</returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries owned by another instance are ignored and 0 is returned.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if ((message is UndoPropertyValueList) == true)
            {
                var history = message as UndoPropertyValueList;
                if (history != null)
                {
                    // Entries are applied in list order, IsAutoRecuction before RotateDegree, as
                    // OnPropertyChanged added them. HistoryType.Undo restores the old values and
                    // any other type the new ones. Each assignment goes through OnPropertyChanged
                    // again, so the restored angle is snapped and broadcast.
                    foreach (UndoPropertyValue propertyHistory in history.PropertyValues)
                    {
                        if (propertyHistory.PropertyName == "IsAutoRecuction")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                this.IsAutoRecuction = propertyHistory.OldValue.BoolValue;
                            }
                            else
                            {
                                this.IsAutoRecuction = propertyHistory.NewValue.BoolValue;
                            }
                        }
                        else if (propertyHistory.PropertyName == "RotateDegree")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                this.RotateDegree = propertyHistory.OldValue.DoubleValue;
                            }
                            else
                            {
                                this.RotateDegree = propertyHistory.NewValue.DoubleValue;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\ViewModels\\FMP\\FmpGeoBasicAdjustRotationViewModel.cs", "OnUndoCallback", 344);
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null", Array.Empty<object>()));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            return 0;
        }

        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            // Lock is paired with the UnLock in SliderMouseUp. The entry's old value comes from
            // _data, which holds the angle last recorded before the drag began.
            UndoUtils.Lock();
            if (sliderType == "RotateDegree")
            {
                double oldValue = 0;
                if (_isKeyStone)
                {
                    oldValue = _data.KeyStoneRotation;
                }
                else
                {
                    oldValue = _data.FourCornerRotation;
                }
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory("RotateDegree", oldValue, RotateDegree);
            }
        }

        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            // When no entry was captured at mouse-down, there is nothing to record.
            if (sliderUndoPropertyValue == null)
            {
                return;
            }
            int iRet = 0;
            UndoUtils.UnLock();
            if (sliderType == "RotateDegree")
            {
                // Worked example: dragging from 1.00 to 1.35 gives an entry with old 1.00 and new
                // 1.35 and returns 0, so the entry is added. Dragging back to 1.00 returns -1, so
                // the entry is dropped.
                iRet = UpdateNewPropertyHistory(sliderUndoPropertyValue, RotateDegree);
            }
            if (iRet == 0)
            {
                UndoPropertyValueList propertyHistoryList = new UndoPropertyValueList();
                propertyHistoryList.PropertyValues.Add(sliderUndoPropertyValue);
                propertyHistoryList.OwnerUIParts = this;
                UndoUtils.Add(propertyHistoryList);
            }
            // Clearing the field ends the drag, so a second mouse-up cannot add the same entry
            // again.
            sliderUndoPropertyValue = null;
        }
    }
}
