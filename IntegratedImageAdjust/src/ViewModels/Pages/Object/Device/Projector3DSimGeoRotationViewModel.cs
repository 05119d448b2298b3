/*
 * Keeps a projector's geometry rotation angle and its auto-reduce flag in step between this page,
 * other panels and the warp data stored for the selected save-in slot. SetFmpGeoKeystone picks
 * keystone or four-corner mode, binds _data to the slot's warp entry and loads its values while
 * IsInit is raised. After loading, while the model is active, each property change goes through
 * OnPropertyChanged, which snaps the angle, broadcasts it under the active mode's token, writes it
 * into _data and pushes an undo entry. Incoming messages and undo callbacks set the same
 * properties, so they take that path too. Slider drags are bracketed by mouse-down and mouse-up
 * commands that record a single entry for the drag.
 */
using LorviZa.ViewModels.Common;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Model;
using System;
using LorviZa.Models;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimGeoRotationViewModel : BasePageViewModel
    {
        #region Commands / Properties

        /// <summary>
        /// Angle shown on the slider; OnPropertyChanged snaps each new value to a 0.05 step before
        /// it is broadcast or stored.
        /// </summary>
        [ObservableProperty]
        private Double _rotateDegree;

        /// <summary>
        /// Auto-reduce flag of the current mode; a change is sent under the keystone or four-corner
        /// auto-reduce token, depending on _isKeyStone.
        /// </summary>
        [ObservableProperty]
        private bool _isAutoRecuction;

        /// <summary>
        /// Chooses between the keystone and four-corner field pairs in _data and between their
        /// message tokens; only SetFmpGeoKeystone sets it.
        /// </summary>
        private bool _isKeyStone;

        /// <summary>
        /// Entry opened on slider mouse-down and closed on mouse-up; while it is null, mouse-up
        /// does nothing.
        /// </summary>
        private UndoPropertyValue sliderUndoPropertyValue;

        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            // The lock is released in SliderMouseUp, so it spans the whole drag.
            UndoUtils.Lock();
            if(sliderType == nameof(RotateDegree))
            {
                double newValue = 0;
                if (_isKeyStone)
                {
                    newValue = _data.KeyStoneRotation;
                }
                else
                {
                    newValue = _data.FourCornerRotation;
                }
                // The old value comes from the stored data for the active mode rather than from
                // RotateDegree, so the entry starts from what was last saved.
                sliderUndoPropertyValue = CreateUndoPropertyHistory(nameof(RotateDegree), newValue, RotateDegree);
            }
        }
        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            if(sliderUndoPropertyValue == null)
            {
                return;
            }
            // Stays 0 for any slider type other than RotateDegree, so such an entry is recorded
            // with the values it was created with.
            int result = 0;
            UndoUtils.UnLock();
            if (sliderType == nameof(RotateDegree))
            {
                // Returns -1 when the drag ended where it began, for example old 10.0 and new
                // 10.0, and then no history is added.
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, RotateDegree);
            }
            if(result == 0)
            {
                UndoPropertyValueList hisList = new UndoPropertyValueList
                {
                    PropertyValues = { sliderUndoPropertyValue},
                    OwnerUIParts = this
                };
                UndoUtils.Add(hisList);
            }
            // Clearing marks the drag as finished, so a later mouse-up returns early.
            sliderUndoPropertyValue = null;
        }
        /// <summary>
        /// OnPropertyChanged records undo entries and writes to _data only while IsActive is true.
        /// </summary>
        public Projector3DSimGeoRotationViewModel()
        {
            IsActive = true;
        }
        #endregion

        #region Method

        protected override void OnActivated()
        {
            base.OnActivated();

            // Each registration is keyed by message type and string token. OnDeactivated removes
            // the same four pairs, and WeakReferenceMessenger refuses a second registration of an
            // existing pair, so these two methods must stay in step.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRotationFromPanel,
                (o, m) =>
                {
                    refresh4CornerRotation(m);
                });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel,
                (o, m) =>
                {
                    refreshKeyStoneRotation(m);
                });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshProjectorGeoAspectRatio,
                (o, m) =>
                {
                    refreshAspectRatio(m);
                });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshProjectorGeoSaveIn,
                (o, m) =>
                {
                    refreshSaveIn(m);
                });


        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == "RotateDegree")
            {
                // Snaps to a 0.05 grid. For example, 12.34 rounds to 12.34; divided by 5 that is
                // 2.468, which rounds to 2.47; times 5 gives 12.35. Decimal is used so both
                // roundings work on exact base-ten digits.
                decimal temp =(decimal) RotateDegree;
                temp = Math.Round(temp ,2,MidpointRounding.AwayFromZero)/ 5;
                temp = Math.Round(temp,2,MidpointRounding.AwayFromZero) * 5;
                // Assigning a different snapped value raises OnPropertyChanged again; that nested
                // pass sends the message and records the undo entry, so this pass stops here.
                if ((double)temp != RotateDegree)
                {
                    RotateDegree = (double)temp;
                    return;
                }
                // Only a value already on the grid reaches this point, and the rotation token
                // follows the active mode.
                TransferValueMessage<double> valueMessage = new TransferValueMessage<double>(RotateDegree);
                if (_isKeyStone)
                {
                    WeakReferenceMessenger.Default.Send(valueMessage, MessageToken.RefreshFmpGeoKeyStoneRotation);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(valueMessage, MessageToken.RefreshFmpGeo4CornerRotation);
                }
            }
            else if (e.PropertyName == "IsAutoRecuction")
            {
                TransferValueMessage<bool> valueMessage = new TransferValueMessage<bool>(IsAutoRecuction);
                if (_isKeyStone)
                {
                    WeakReferenceMessenger.Default.Send(valueMessage, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(valueMessage, MessageToken.RefreshFmpGeo4CornerAutoReduce);
                }
            }

            // Runs for any property change, not only the two above, once loading has finished and
            // the model is active. It records both current values against _data and then writes
            // them into _data.
            if (!IsInit && IsActive)
            {
                UndoPropertyValueList undoItemList = new UndoPropertyValueList();

                UndoPropertyValue propertyValue = null;
                if(_isKeyStone)
                {
                    // Old values are read from _data before it is overwritten below; if the two
                    // steps were swapped, each entry's old and new values would be equal.
                    propertyValue = CreateUndoPropertyHistory(nameof(IsAutoRecuction), _data.KeyStoneRotationAuto, IsAutoRecuction);
                    undoItemList.PropertyValues.Add(propertyValue);
                    propertyValue = CreateUndoPropertyHistory(nameof(RotateDegree), _data.KeyStoneRotation, RotateDegree);
                    undoItemList.PropertyValues.Add(propertyValue);

                    _data.KeyStoneRotationAuto = IsAutoRecuction;
                    _data.KeyStoneRotation = RotateDegree;
                }
                else
                {
                    propertyValue = CreateUndoPropertyHistory(nameof(IsAutoRecuction), _data.FourCornerRotationAuto, IsAutoRecuction);
                    undoItemList.PropertyValues.Add(propertyValue);
                    propertyValue = CreateUndoPropertyHistory(nameof(RotateDegree), _data.FourCornerRotation, RotateDegree);
                    undoItemList.PropertyValues.Add(propertyValue);
                    _data.FourCornerRotationAuto = IsAutoRecuction;
                    _data.FourCornerRotation = RotateDegree;

                }


                undoItemList.OwnerUIParts = this;
                UndoUtils.Add(undoItemList);
            }

        }

        /// <summary>
        /// Binds the view model to the displayed projector and the chosen mode, then reloads the
        /// angle and flag from that device's current save-in slot.
        /// </summary>
        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            _isKeyStone = isKeyStone;
            var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string targetId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                // _projectId changes only for a non-empty id, while the lookup below still uses
                // targetId; when no ProjectorObject is found, _data keeps its previous instance.
                targetId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(targetId))
                {
                    _projectId = targetId;
                }
            }
            var targetObject = IIAController.Controller.MasterDataManager.Default.GetObject(targetId) as ProjectorObject;
            if (targetObject != null)
            {
                // The slot at GeoSaveInIndex is filled on demand, so the loop below has a history
                // to scan.
                if (targetObject.AdjustInfo.WarpHistoryList[targetObject.AdjustInfo.GeoSaveInIndex] == null)
                {
                    targetObject.AdjustInfo.WarpHistoryList[targetObject.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                }
                bool isForundData = false;
                // The first WarpData entry wins; the cast relies on the type tag matching the
                // object's class.
                foreach (var adjustData in targetObject.AdjustInfo.WarpHistoryList[targetObject.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                {
                    if (adjustData.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)adjustData;
                        isForundData = true;
                        break;
                    }
                }

                // When no warp data exists, a new _data instance is tagged and added to the
                // slot, so later edits are written into that slot.
                if (!isForundData)
                {
                    _data = new WarpAdjustData();
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    targetObject.AdjustInfo.WarpHistoryList[targetObject.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(_data);
                }
            }
            // IsInit suppresses the undo and write-back block in OnPropertyChanged, so loading
            // neither records history nor writes the loaded values back; messages are still sent.
            IsInit = true;
            if (isKeyStone)
            {
                IsAutoRecuction = _data.KeyStoneRotationAuto;
                RotateDegree = _data.KeyStoneRotation;
                TransferValueMessage<bool> valueMessage = new TransferValueMessage<bool>(IsAutoRecuction);
                // Sent explicitly because setting IsAutoRecuction to an unchanged value raises no
                // change notification, and listeners still need the loaded flag.
                WeakReferenceMessenger.Default.Send(valueMessage, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);

            }
            else
            {
                IsAutoRecuction = _data.FourCornerRotationAuto;
                RotateDegree = _data.FourCornerRotation;
                TransferValueMessage<bool> valueMessage = new TransferValueMessage<bool>(IsAutoRecuction);
                WeakReferenceMessenger.Default.Send(valueMessage, MessageToken.RefreshFmpGeo4CornerAutoReduce);
            }
            // Nudging the angle forces a change even when it already matched the loaded value. For
            // example, 12.35 becomes 12.3500001, OnPropertyChanged snaps it back to 12.35, and
            // that nested pass sends the rotation message. This must run before IsInit is cleared,
            // or the nudge would be recorded as an edit.
            RotateDegree = RotateDegree + 0.0000001;
            IsInit = false;
        }

        /// <summary>
        /// Applies a four-corner angle from another panel only for the displayed device and only in
        /// four-corner mode. The assignment passes through OnPropertyChanged, which snaps the
        /// value, sends it on and, outside loading, records it.
        /// </summary>
        private void refresh4CornerRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            if (!_isKeyStone)
            {
                RotateDegree = msg.TValue;
            }
        }

        /// <summary>
        /// Keystone counterpart of refresh4CornerRotation; it acts only for the displayed device in
        /// keystone mode.
        /// </summary>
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
            // A change of aspect ratio resets the angle to zero, which is recorded as an ordinary
            // edit when not loading.
            RotateDegree = 0.0;
        }
        private void refreshSaveIn(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Reloads from the newly selected save-in slot and keeps the current mode.
            SetFmpGeoKeystone(_isKeyStone);
        }


        /// <summary>
        /// Dispatches on the runtime type of oldValue and casts newValue to the same type. For int,
        /// bool and double, a mismatched newValue throws InvalidCastException; any other type
        /// leaves both values at their defaults.
        /// </summary>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            UndoPropertyValue item = new UndoPropertyValue();
            item.OwnerUIParts = this;
            item.PropertyName = propertyName;
            if (oldValue is int)
            {
                item.OldValue.IntValue = (int)oldValue;
                item.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                item.OldValue.BoolValue = (bool)oldValue;
                item.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                item.OldValue.DoubleValue = (double)oldValue;
                item.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                item.OldValue.StringValue = oldValue as string;
                item.NewValue.StringValue = newVlaue as string;
            }
            return item;
        }
        /// <summary>
        /// Writes the new value into the entry in place and returns -1 when it equals the old one,
        /// 0 otherwise. An unlisted type also returns 0 and leaves the entry unchanged. Doubles are
        /// compared exactly, so 10.0 and 10.0000001 count as a change.
        /// </summary>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            if (newVlaue is int)
            {
                propertyValue.NewValue.IntValue = (int)newVlaue;
                if (propertyValue.NewValue.IntValue == propertyValue.OldValue.IntValue)
                {
                    //数据没有变化退出
                    return -1;
                }
            }
            else if (newVlaue is bool)
            {
                propertyValue.NewValue.BoolValue = (bool)newVlaue;
                if (propertyValue.NewValue.BoolValue == propertyValue.OldValue.BoolValue)
                {
                    //数据没有变化退出
                    return -1;
                }
            }
            else if (newVlaue is double)
            {
                propertyValue.NewValue.DoubleValue = (double)newVlaue;
                if (propertyValue.NewValue.DoubleValue == propertyValue.OldValue.DoubleValue)
                {
                    //数据没有变化退出
                    return -1;
                }
            }
            else if (newVlaue is string)
            {
                propertyValue.NewValue.StringValue = newVlaue as string;
                if (propertyValue.NewValue.StringValue == propertyValue.OldValue.StringValue)
                {
                    //数据没有变化退出
                    return -1;
                }
            }

            return 0;
        }



        /// <summary>
        /// UnDo Call Back
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries recorded by other view models are ignored.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoPropertyValueList)
            {
                var hisList = message as UndoPropertyValueList;
                if (hisList != null)
                {
                    foreach (var item in hisList.PropertyValues)
                    {
                        if (item.PropertyName == nameof(IsAutoRecuction))
                        {
                            // Undo restores the old value, and any other DataType applies the new
                            // one. Each assignment goes through OnPropertyChanged, so messages are
                            // sent and _data is updated again.
                            if (hisList.DataType == HistoryType.Undo)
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
                            if (hisList.DataType == HistoryType.Undo)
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
                else
                {
                    try
                    {
                        // The exception is thrown and caught on the spot so that it is logged with
                        // location details; nothing reaches the caller.
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }

            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Device id that every message handler checks against the current object; it stays empty
        /// until SetFmpGeoKeystone finds a non-empty id.
        /// </summary>
        string _projectId = "";

        /// <summary>
        /// Separate instance used until SetFmpGeoKeystone binds the warp data of the device's
        /// save-in slot.
        /// </summary>
        WarpAdjustData _data = new WarpAdjustData();
    }
}
