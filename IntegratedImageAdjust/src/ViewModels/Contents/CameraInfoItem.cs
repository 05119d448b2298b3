/*
 * Observable row holding a camera's ID, display name ("---" until set) and a shown flag; the
 * toolkit generator turns each attributed field into a change-notifying property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using LorviZa.Model;
using LorviZa.Models;

namespace LorviZa.ViewModels.Contents
{
    public partial class CameraInfoItem : ObservableObject
    {
        [ObservableProperty]
        private string? _cameraID = string.Empty;
        [ObservableProperty]
        private string? _cameraName = "---";
        [ObservableProperty]
        private bool _isShow = true;
    }
}
