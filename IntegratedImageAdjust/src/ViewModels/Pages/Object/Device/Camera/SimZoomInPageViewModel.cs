/*
 * Holds the zoom-in page's bindable state: a slider value starting at 100, a result image, a
 * current polygon, yellow border and black fill brushes, and a progress value.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using LorviZa.Controls;
using System.Windows.Controls;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
    public partial class SimZoomInPageViewModel : ObservableObject
    {
        Controls.CubicBezierPolygon m_currentpolygon = null;
        /// <summary>
        /// The toolkit generates a public SliderValue property from this field that raises change
        /// notices.
        /// </summary>
        [ObservableProperty]
        private double _sliderValue = 100;
        [ObservableProperty]
        private BitmapImage _resultImagePath = null;

        System.Windows.Media.SolidColorBrush m_BorderColorBrush = Brushes.Yellow;
        System.Windows.Media.SolidColorBrush m_FillColorBrush = Brushes.Black;
        public int Progress
        {
            get { return _progress; }
            set
            {
                // SetProperty raises no notice for an equal value, but the SymbolIconColor notice
                // below is raised on every set.
                SetProperty(ref _progress, value);
                // Raised by name so a bound SymbolIconColor refreshes whenever progress changes.
                OnPropertyChanged("SymbolIconColor");
            }
        }
        int _progress = 0;



    }

}
