/*
 * Holds per-scene data for binding in the 3D simulator page view model: a scene's name, image path
 * and bitmap.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio.Data;
using log4net;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels;

public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
{
    public partial class TreeNodeViewModel : ObservableObject
    {
    }

    public partial class SceneItem : ObservableObject
    {
        /// <summary>
        /// Plain auto-property: changing Id raises no PropertyChanged, unlike the generated
        /// properties.
        /// </summary>
        public string? Id { get; set; }
        [ObservableProperty] private string _sceneName = string.Empty;
        [ObservableProperty] private string _imagePath = string.Empty;

        /// <summary>
        /// Generated BitImage property starts null, since the field has no initializer.
        /// </summary>
        [ObservableProperty]
        private BitmapImage _bitImage;
    }
}
