/*
 * Shows a confirmation page for brightness adjustment and drives the parent brightness view model
 * passed in with the page. BrightnessStart does its work inside ProgressBarWindow.ShowDialog, and
 * only when the parent's _isExistenceApplyCmd flag is set. IsPreviousChecked then chooses between
 * re-applying the previous settings and sending each current choice through the parent's Set
 * calls, ending with SetApply. The page window is closed once ShowDialog returns.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System.Diagnostics.CodeAnalysis;
using LorviZa.Views.Windows;
using LorviZa.Views.Pages.Projector;


namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// Brightness adjust message page view model
    /// </summary>
    public partial class ProjectorBrightnessAdjustMessagePageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Set Previous Settings Information
        /// </summary>
        public ProjecotrBrightnessAdjustViewModel.PreviousModel? PreviousSettingInfo { get; set; }

        /// <summary>
        /// Defaults to true, so the previous-settings path runs unless the user changes the choice.
        /// </summary>
        [ObservableProperty]
        private bool _isPreviousChecked = true;

        [ObservableProperty]
        private bool _isCurrentChecked = false;

        [ObservableProperty]
        private string _startDataValue = string.Empty;

        [ObservableProperty]
        private string _lightOutputValue = string.Empty;

        private ProjectorBrightnessAdjustMessagePage _window;

        private ProjecotrBrightnessAdjustViewModel _brightnessAdjustViewModel;

        /// <summary>
        /// The projector brightness adjust message page view model
        /// </summary>
        /// <param name="win">window</param>
        /// <param name="brightnessAdjustViewModel">brightness adjust view model</param>
        public ProjectorBrightnessAdjustMessagePageViewModel(ProjectorBrightnessAdjustMessagePage win, ProjecotrBrightnessAdjustViewModel brightnessAdjustViewModel)
        {
            _window = win;
            _brightnessAdjustViewModel = brightnessAdjustViewModel;
        }

        /// <summary>
        /// Calls to start brightness adjustment
        /// </summary>
        [RelayCommand]
        public void BrightnessStart()
        {

            ProgressBarWindow.ShowDialog(() =>
            {
                // When the parent has no apply command, nothing is sent, but the page still
                // closes.
                if (_brightnessAdjustViewModel._isExistenceApplyCmd)
                {
                    // Only this flag decides the branch; IsCurrentChecked is not read here.
                    if (this.IsPreviousChecked)
                    {
                        _brightnessAdjustViewModel.SetApplyRestart();
                    }
                    else
                    {
                        _brightnessAdjustViewModel.SetConstantMode(_brightnessAdjustViewModel.ConstantModeSelectValue);
                        _brightnessAdjustViewModel.SetLinkSelect(_brightnessAdjustViewModel.LinkSelectValue);
                        // The startup value is sent only when the parent has startup calibration
                        // enabled.
                        if (_brightnessAdjustViewModel.isStartupCalibration)
                        {
                            // Convert.ToInt32 turns the checkbox bool into 1 or 0.
                            _brightnessAdjustViewModel.SetStartup(Convert.ToInt32(_brightnessAdjustViewModel.IsStartupChecked));
                        }
                        _brightnessAdjustViewModel.SetShowMessage(Convert.ToInt32(_brightnessAdjustViewModel.IsShowMessageChecked));
                        if (_brightnessAdjustViewModel.IsCalibrationTimeChecked)
                        {
                            int min = Convert.ToInt32(_brightnessAdjustViewModel.MinsSelectValue);
                            int hour = 0;
                            // Hour and minute come from the parent's selections; the hour is
                            // normalised on the minute. With 0 minutes, hour 0 is sent as 24, so
                            // 0:00 goes out as (24, 0).
                            if (min == 0)
                            {
                                hour = Convert.ToInt32(_brightnessAdjustViewModel.HoursSelectValue) == 0 ? 24 : Convert.ToInt32(_brightnessAdjustViewModel.HoursSelectValue);
                            }
                            else
                            {
                                // With nonzero minutes, hour 24 is sent as 0, so 24:30 goes out as
                                // (0, 30).
                                hour = Convert.ToInt32(_brightnessAdjustViewModel.HoursSelectValue) == 24 ? 0 : Convert.ToInt32(_brightnessAdjustViewModel.HoursSelectValue);
                            }
                            _brightnessAdjustViewModel.SetCalibrationTime(
                            hour, min);
                        }
                        else
                        {
                            // An unchecked calibration time is sent as (0, 0).
                            _brightnessAdjustViewModel.SetCalibrationTime(0, 0);
                        }
                        // Sent after all the Set calls above, so it follows every changed value.
                        _brightnessAdjustViewModel.SetApply();
                    }
                }
            }
            );

            // Runs after ShowDialog returns, whichever branch ran or if none did.
            BrightnessClose();
        }

        /// <summary>
        /// close window
        /// </summary>
        [RelayCommand]
        public void BrightnessClose()
        {
            // Closes the page given to the constructor.
            Utilities.Utilities.CloseWindow(_window);
        }

        /// <summary>
        /// Loaded
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {

        }
    }
}
