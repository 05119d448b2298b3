/*
 * Backs a projector's color temperature page. It reads the picture mode, the list of color
 * temperature modes, the user mode names, the current mode, the white balance values and the
 * custom temperature from a ProjectorController found by object id, and sends the user's edits
 * back. Mode changes are sent at once from OnPropertyChanged. White balance and custom temperature
 * edits only record a pending type and raise a flag, which a background loop started by
 * UpdateShowData picks up and sends. UpdateShowData must run first, because every other method
 * uses the controller and the mode list it sets.
 */
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using GarvoLio;
using GarvoLio.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LorviZa.ViewModels
{
    public partial class ProjectorPictureViewModel : BasePageViewModel, IDisposable
    {
        /// <summary>
        /// Inclusive ranges for the high (0..255) and low (-127..127) white balance values;
        /// OnPropertyChanged queues a value for sending only when it falls inside its range.
        /// </summary>
        const int HIGH_MAX = 255;
        const int HIGH_MIN = 0;
        const int LOW_MAX = 127;
        const int LOW_MIN = -127;
        string _pjObjId = string.Empty;
        ProjectorController? _pjController;
        /// <summary>
        /// The device's color temperature modes in device order; a mode's position here is the
        /// index the controller expects, which can differ from the enum value used by
        /// SelectedIndex.
        /// </summary>
        List<ColorTemperatureMode> _modeList = new List<ColorTemperatureMode>();
        /// <summary>
        /// Read on every pass of the background loop; Dispose sets it to end the loop.
        /// </summary>
        bool _isStopUpdate = false;

        /// <summary>
        /// Holds the ColorTemperatureMode enum value, not a list position; -1 means no selection
        /// and is ignored by OnPropertyChanged.
        /// </summary>
        [ObservableProperty]
        int _selectedIndex = -1;

        [ObservableProperty]
        bool _isTemperatureModeEnabled = true;
        /// <summary>
        /// Custom color temperature value and its range; the defaults stand until UpdateModeSetting
        /// reads the device range.
        /// </summary>
        [ObservableProperty]
        int _curValue = 0;
        [ObservableProperty]
        int _maxValue = 13000;
        [ObservableProperty]
        int _minValue = 3500;
        [ObservableProperty]
        int _highRed = 255;
        [ObservableProperty]
        int _highGreen = 255;
        [ObservableProperty]
        int _highBlue = 255;
        [ObservableProperty]
        int _lowRed = 0;
        [ObservableProperty]
        int _lowGreen = 0;
        [ObservableProperty]
        int _lowBlue = 0;


        public int DisplayDevice { get; set; }
        public ColorTemperatureMode CurMode { get; set; } = ColorTemperatureMode.NONE;

        public string PictureMode { get; set; }
        public string User1TempName { get; set; }
        public string User2TempName { get; set; }

        /// <summary>
        /// Set together with _updateType by OnPropertyChanged or DragCompleted and cleared by the
        /// background loop; there is one flag and one type, so if two edits land before the loop
        /// picks them up, only the later type is sent.
        /// </summary>
        private bool _uploadFlag = false;
        private UpdateColorTemperatureType _updateType = UpdateColorTemperatureType.NotUpdated;
        /// <summary>
        /// While true, OnPropertyChanged returns after the base notification, so values loaded from
        /// the device are shown but not sent back.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// Stays false until UpdateModeSetting finishes and during a slider drag; while false,
        /// CurValue changes are neither rounded nor queued.
        /// </summary>
        private bool _uploadCustomValueFlag = false;

        /// <summary>
        /// Looks up the controller, reads the static page data with sending suppressed, then starts
        /// the upload loop on the thread pool. Each call starts another loop, and all loops share
        /// the one stop flag.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            _isInitial = true;

            base.UpdateShowData(strObjId);

            this._pjObjId = strObjId;

            this._pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, strObjId);

            // The display device is read only when the controller has a device object; otherwise
            // DisplayDevice keeps its current value.
            if (this._pjController.iiaPjDevice != null)
            {
                this.DisplayDevice = this._pjController.iiaPjDevice.RmiaModelInfo.DisplayDevice;
            }

            var res = _pjController.GetPictureMode();
            if (res != null)
            {
                PictureMode = res.Value.valueName;
            }
            _modeList = _pjController.GetColorTemperatureModeList();
            User1TempName = _pjController.GetUserTempName(ColorTemperatureMode.USER1);
            User2TempName = _pjController.GetUserTempName(ColorTemperatureMode.USER2);

            _isInitial = false;

            Task.Run(() =>
            {
                UpdateColorTemperatureValues();
            });
        }

        /// <summary>
        /// Rereads both user mode names, for example after SetUserTempName has renamed one.
        /// </summary>
        public void UpdateItemName()
        {
            User1TempName = _pjController.GetUserTempName(ColorTemperatureMode.USER1);
            User2TempName = _pjController.GetUserTempName(ColorTemperatureMode.USER2);
        }

        /// <summary>
        /// Loads the current mode and its values with sending suppressed. A color matching mode
        /// index of 0, or no reading at all, means the temperature mode is in use. Any other index
        /// forces USER1 and disables mode selection.
        /// </summary>
        public void UpdateModeSetting()
        {
            _isInitial = true;
            int iColorMatchingMode = 0;
            var colorMatchingMode = _pjController.GetColorMatchingMode();
            if (colorMatchingMode != null)
            {
                iColorMatchingMode = colorMatchingMode.Value.valueIdx;
            }

            if (iColorMatchingMode == 0)
            {
                var colorMode = _pjController.GetColorTemperatureMode();
                if (colorMode != null)
                {
                    var res = colorMode.Value;
                    // Maps the device index to the enum: if _modeList were [USER1, Custom] and the
                    // device reported valueIdx 1, CurMode would be Custom and SelectedIndex would
                    // be (int)Custom, not 1.
                    CurMode = _modeList[res.valueIdx];
                    SelectedIndex = (int)CurMode;
                    IsTemperatureModeEnabled = true;

                    // White balance values are read only for the two user modes.
                    if (CurMode == ColorTemperatureMode.USER1 || CurMode == ColorTemperatureMode.USER2) 
                    {
                        var tempWB = _pjController.GetColorTemperatureWhiteBalanceInfo();
                        if (tempWB != null)
                        {
                            HighRed = tempWB.HighRed;
                            HighGreen = tempWB.HighGreen;
                            HighBlue = tempWB.HighBlue;
                            LowRed = tempWB.LowRed;
                            LowGreen = tempWB.LowGreen;
                            LowBlue = tempWB.LowBlue;
                        }
                    }

                    if (CurMode == ColorTemperatureMode.Custom)
                    {
                        MaxValue = res.max;
                        MinValue = res.min;
                        CurValue = res.Value;
                    }
                    else
                    {
                        // For a non-custom mode, the slider still gets the custom mode's range,
                        // and its position is set to the minimum.
                        if (_modeList != null && _modeList.Contains(ColorTemperatureMode.Custom))
                        {
                            var customIndex = _modeList.IndexOf(ColorTemperatureMode.Custom);
                            var customRes = _pjController.GetColorTemperatureCustomParam(customIndex);

                            if (customRes != null)
                            {
                                // The custom parameter result is cast to the value set type to
                                // read its min and max.
                                var temp = (IIAPjCmdValueSetOther)customRes;
                                MaxValue = temp.max;
                                MinValue = temp.min;
                                CurValue = temp.min;

                            }
                        }
                    }
                }
            }
            else
            {
                // Color matching is active here, so the page shows USER1's white balance and locks
                // mode selection.
                CurMode = ColorTemperatureMode.USER1;
                SelectedIndex = (int)CurMode;
                IsTemperatureModeEnabled = false;

                var tempWB = _pjController.GetColorTemperatureWhiteBalanceInfo();
                if (tempWB != null)
                {
                    HighRed = tempWB.HighRed;
                    HighGreen = tempWB.HighGreen;
                    HighBlue = tempWB.HighBlue;
                    LowRed = tempWB.LowRed;
                    LowGreen = tempWB.LowGreen;
                    LowBlue = tempWB.LowBlue;
                }

                if (_modeList != null && _modeList.Contains(ColorTemperatureMode.Custom))
                {
                    var customIndex = _modeList.IndexOf(ColorTemperatureMode.Custom);
                    var customRes = _pjController.GetColorTemperatureCustomParam(customIndex);

                    if (customRes != null)
                    {
                        var temp = (IIAPjCmdValueSetOther)customRes;
                        MaxValue = temp.max;
                        MinValue = temp.min;
                        CurValue = temp.min;

                    }
                }
            }

            _isInitial = false;
            // From here on, CurValue edits are rounded and queued for sending.
            _uploadCustomValueFlag = true;
        }

        /// <summary>
        /// Polls the stop flag continuously. When an upload is pending, it clears the flag before
        /// sending, so an edit made during the send raises it again and is picked up on a later
        /// pass. It sends the property's value at send time, not at edit time.
        /// </summary>
        void UpdateColorTemperatureValues()
        {
            while (!_isStopUpdate)
            {
                if (_uploadFlag == true && _updateType != UpdateColorTemperatureType.NotUpdated)
                {
                    _uploadFlag = false;
                    var type = _updateType;

                    if (type == UpdateColorTemperatureType.CustomValue)
                    {
                        // The custom value is sent only when the device lists a Custom mode.
                        var customIndex = _modeList.IndexOf(ColorTemperatureMode.Custom);

                        if (customIndex >= 0)
                        {
                            _pjController.SetColorTemperatureCustomValue(customIndex, CurValue);
                        }
                    }
                    else
                    {
                        int value = 0;

                        switch (type)
                        {
                            case UpdateColorTemperatureType.HighRed:
                                value = HighRed;
                                break;
                            case UpdateColorTemperatureType.HighGreen:
                                value = HighGreen;
                                break;
                            case UpdateColorTemperatureType.HighBlue:
                                value = HighBlue;
                                break;
                            case UpdateColorTemperatureType.LowRed:
                                value = LowRed;
                                break;
                            case UpdateColorTemperatureType.LowGreen:
                                value = LowGreen;
                                break;
                            case UpdateColorTemperatureType.LowBlue:
                                value = LowBlue;
                                break;
                        }

                        _pjController.SetTemperatureWhiteBalance(_updateType, value);
                    }

                    // Waits after each send, so at most one send happens per 100 ms.
                    Thread.Sleep(100);
                }
            }
        }


        /// <summary>
        /// Calls the base first, so the UI is notified even while loading. It then turns user edits
        /// into device writes.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_isInitial)
                return;

            switch (e.PropertyName)
            {
                case nameof(SelectedIndex):
                    if (SelectedIndex != -1)
                    {
                        // The enum value is converted to the device's list index. Selecting Custom
                        // sends no mode change from here.
                        CurMode = (ColorTemperatureMode)SelectedIndex;

                        if (CurMode != ColorTemperatureMode.Custom)
                        {
                            int targetIndex = _modeList.IndexOf(CurMode);
                            if (targetIndex >= 0)
                            {
                                _pjController.SetColorTemperatureMode(targetIndex);
                            }


                            if (CurMode == ColorTemperatureMode.USER1 || CurMode == ColorTemperatureMode.USER2)
                            {
                                var tempWB = _pjController.GetColorTemperatureWhiteBalanceInfo();
                                if (tempWB != null)
                                {
                                    // Suppresses sending while the newly selected user mode's
                                    // values are loaded.
                                    _isInitial = true;
                                    HighRed = tempWB.HighRed;
                                    HighGreen = tempWB.HighGreen;
                                    HighBlue = tempWB.HighBlue;
                                    LowRed = tempWB.LowRed;
                                    LowGreen = tempWB.LowGreen;
                                    LowBlue = tempWB.LowBlue;
                                    _isInitial = false;
                                }

                            }
                        }
                    }
                    break;
                case nameof(CurValue):
                    if (_uploadCustomValueFlag)
                    {
                        // Rounds to the nearest 100: 6549 becomes 6500 and 6550 becomes 6600. The
                        // new assignment re-enters this method with a remainder of 0, and only
                        // that pass queues the upload.
                        int minus = CurValue % 100;
                        if (minus == 0)
                        {
                            _updateType = UpdateColorTemperatureType.CustomValue;
                            _uploadFlag = true;
                            break;
                        }

                        if (minus < 50)
                            CurValue -= minus;
                        else if (minus >= 50)
                            CurValue = CurValue - minus + 100;
                    }
                    break;
                case nameof(HighRed):
                    // Out-of-range values change the property but are not queued; the same rule
                    // holds for the other five channels.
                    if (HighRed >= HIGH_MIN && HighRed <= HIGH_MAX)
                    {
                        {
                            _updateType = UpdateColorTemperatureType.HighRed;
                            _uploadFlag = true;
                        }
                    }
                    break;
                case nameof(HighGreen):
                    if (HighGreen >= HIGH_MIN && HighGreen <= HIGH_MAX)
                    {
                        {
                            _updateType = UpdateColorTemperatureType.HighGreen;
                            _uploadFlag = true;
                        }
                    }
                    break;
                case nameof(HighBlue):
                    if (HighBlue >= HIGH_MIN && HighBlue <= HIGH_MAX)
                    {
                        {
                            _updateType = UpdateColorTemperatureType.HighBlue;
                            _uploadFlag = true;
                        }
                    }
                    break;
                case nameof(LowRed):
                    if (LowRed >= LOW_MIN && LowRed <= LOW_MAX)
                    {
                        {
                            _updateType = UpdateColorTemperatureType.LowRed;
                            _uploadFlag = true;
                        }
                    }
                    break;
                case nameof(LowGreen):
                    if (LowGreen >= LOW_MIN && LowGreen <= LOW_MAX)
                    {
                        {
                            _updateType = UpdateColorTemperatureType.LowGreen;
                            _uploadFlag = true;
                        }
                    }
                    break;
                case nameof(LowBlue):
                    if (LowBlue >= LOW_MIN && LowBlue <= LOW_MAX)
                    {
                        {
                            _updateType = UpdateColorTemperatureType.LowBlue;
                            _uploadFlag = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the controller's result; the local user names are not refreshed here.
        /// </summary>
        public bool SetUserTempName(ColorTemperatureMode mode, string newName)
        {
            return _pjController.SetUserTempName(mode, newName);
        }



        /// <summary>
        /// Stops rounding and sending while the slider is dragged, so intermediate values are not
        /// sent.
        /// </summary>
        public void DragStarted()
        {
            _uploadCustomValueFlag = false;
        }

        /// <summary>
        /// Queues the final CurValue as it stands; because CurValue is not reassigned here, the
        /// rounding step does not run on it.
        /// </summary>
        public void DragCompleted()
        {
            _uploadCustomValueFlag = true;
            _updateType = UpdateColorTemperatureType.CustomValue;
            _uploadFlag = true;
        }

        /// <summary>
        /// Only sets the stop flag; the loop ends on its next check, and this method does not wait
        /// for it.
        /// </summary>
        public void Dispose()
        {
            _isStopUpdate = true;
        }
    }
}
