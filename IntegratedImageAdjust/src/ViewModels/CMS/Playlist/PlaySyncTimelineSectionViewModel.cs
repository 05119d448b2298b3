/*
 * Drives a timeline zoom slider for play sync. The ZoomSmall and ZoomBig commands step SliderValue
 * by one and clamp it to SliderMin and SliderMax, which default to 1 and 600. A string message on
 * the UpdateTimeScaleDataSync token sets the value directly. The constructor activates the
 * instance to register for that message, and deactivation unregisters it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.Models;

namespace LorviZa.ViewModels.CMS.Playlist
{
    internal partial class PlaySyncTimelineSectionViewModel : ObservableRecipient
    {
        #region PROPERTIES

        [ObservableProperty]
        private PlaylistItemModel? _selectedItem = null;

        [ObservableProperty]
        private double _sliderValue = 1;

        [ObservableProperty]
        private double _sliderMin = 1;

        [ObservableProperty]
        private double _sliderMax = 600;

        [ObservableProperty]
        private bool _isEnabledLoop = true;


        #endregion PROPERTIES

        #region CONSTRUCTOR

        public PlaySyncTimelineSectionViewModel()
        {
            IsActive = true;
        }

        #endregion CONSTRUCTOR

        #region METHODS

        [RelayCommand]
        private void ZoomSmall()
        {
            SliderValue-=1;
            // The clamp runs after the step, so a value of 1.5 becomes 0.5 and then snaps to 1.
            if (SliderValue <= SliderMin) 
            {
                SliderValue = SliderMin;
            }
        }

        [RelayCommand]
        private void ZoomBig()
        {
            SliderValue+=1;
            // A value of 599.5 becomes 600.5 and is then pulled back to 600.
            if (SliderValue >= SliderMax)
            {
                SliderValue = SliderMax;
            }
        }

        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateTimeScaleDataSync, (o, m) => UpdateTimeScaleData(m));
        }

        private void UpdateTimeScaleData(string m)
        {
            // A null payload leaves the current zoom level unchanged.
            if (m == null) { return; }
            // Parsing uses the current culture and throws on text that is not a number. The result
            // is assigned without the min and max clamp used by the zoom commands.
            SliderValue = double.Parse(m);
        }

        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateTimeScaleDataSync);
        }

        #endregion METHODS
    }
}
