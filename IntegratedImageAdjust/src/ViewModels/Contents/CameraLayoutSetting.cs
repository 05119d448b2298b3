/*
 * Observable layout row for one camera: ID, projection area, index, orientation, detection and
 * exposure text with their brushes, and two capability flags. Changing the camera ID, projection
 * area or detection text sends an empty string on the content-area hint token through the default
 * weak-reference messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Windows.Media;

namespace LorviZa.ViewModels.Contents
{
    public partial class CameraLayoutSetting : ObservableRecipient
    {
        #region Property
        [ObservableProperty]
        private string? _cameraId = string.Empty;
        [ObservableProperty]
        private string? _projectionArea = string.Empty;
        [ObservableProperty]
        private int _index;
        [ObservableProperty]
        private string? _orientation = string.Empty;
        [ObservableProperty]
        private string? _detection = "---";
        [ObservableProperty]
        private string? _exposureStatus = "";
        [ObservableProperty]
        private bool _canRedirect;
        [ObservableProperty]
        private bool _canDetection;
        [ObservableProperty]
        private Brush? _detectionTextColor = new SolidColorBrush(Colors.White);
        [ObservableProperty]
        private Brush? _exposureTextColor = new SolidColorBrush(Colors.White);

        #endregion

        /// <summary>
        /// when has changed then send system message
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call raises PropertyChanged first, so bindings already hold the new value
            // when the hint message goes out.
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                // These names are the generated property names, which drop the underscore and
                // capitalise the field name; renaming a field stops its message without any error.
                case "CameraId":
                    WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
                    break;
                case "ProjectionArea":
                    WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
                    break;
                case "Detection":
                    WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
                    break;
                // Index, Orientation, ExposureStatus, the flags and the brushes change without
                // sending a hint.
                default:
                    break;
            }
        }
    }
}
