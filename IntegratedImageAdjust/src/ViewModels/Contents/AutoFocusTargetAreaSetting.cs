/*
 * Defines three observable view-model classes for camera rows and settings. The fields marked
 * ObservableProperty become generated properties that raise change notification. ComDeviceItem and
 * AutoAdjustDetectionItem also keep plain CameraID and Index properties, and these do not notify.
 * AutoAdjustDetectionItem starts its detection and exposure status as "---" shown in white.
 */
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Camera;
using LorviZa.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Views.Windows;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using log4net;
using Microsoft.AspNetCore.Http;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;

namespace LorviZa.ViewModels.Contents
{
    public partial class ComDeviceItem : ObservableObject
    {
        [ObservableProperty]
        private string _cameraName;

        /// <summary>
        /// A plain property, so a binding does not see later changes to CameraID.
        /// </summary>
        private string cameraID;
        public string CameraID { get => cameraID; set => cameraID = value; }
    }
    public partial class AutoAdjustDetectionItem : ObservableObject
    {
        [ObservableProperty]
        private string _cameraName;

        [ObservableProperty]
        private string _detection = "---";

        [ObservableProperty]
        private string _exposureStatus = "---";

        /// <summary>
        /// Each item gets its own brush instance, so changing one row's brush object leaves the
        /// others as they are.
        /// </summary>
        [ObservableProperty]
        private System.Windows.Media.Brush _detectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);

        [ObservableProperty]
        private System.Windows.Media.Brush _exposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);

        private int index;
        private string cameraID;

        /// <summary>
        /// Neither CameraID nor Index raises PropertyChanged.
        /// </summary>
        public string CameraID { get => cameraID; set => cameraID = value; }
        public int Index { get => index; set => index = value; }
    }

    public partial class AutoFocusTargetAreaSetting : ObservableRecipient
    {
        /// <summary>
        /// Only forwards to the base, so notifications behave as they do in ObservableRecipient.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        [ObservableProperty]
        private int _cameraSelected;

        [ObservableProperty]
        private string _projectionArea = string.Empty;

        /// <summary>
        /// Starts as an empty collection rather than null.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = [];

        [ObservableProperty]
        private bool _isComboxVisable;

        [ObservableProperty]
        private string _cameraName = string.Empty;
    }
}
