/*
 * Backs a zoom view with an observable slider value that starts at 100, a result image path and a
 * progress value. Assigning Progress also raises a change notification named SymbolIconColor so
 * bindings on that name refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Views.Pages;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Camera
{
    public partial class ZoomInPageViewModel : ObservableObject
    {
        CubicBezierPolygon m_currentpolygon = null;

        //方形是否填充颜色
        private SolidColorBrush m_FillColorBrush = Brushes.Black;
        //方形边界颜色
        private SolidColorBrush m_BorderColorBrush = Brushes.Yellow;

        [ObservableProperty]
        private double _sliderValue;

        [ObservableProperty]
        private string _resultImagePath;

        public ZoomInPageViewModel()
        {
            SliderValue = 100;
        }

        private int _progress = 0;

        public int Progress
        {
            get => _progress;
            set
            {
                // SymbolIconColor is raised on every set, even when SetProperty found the value
                // unchanged.
                SetProperty(ref _progress, value);

                OnPropertyChanged("SymbolIconColor");
            }
        }
    }
}
