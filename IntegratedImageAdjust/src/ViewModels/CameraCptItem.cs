/*
 * Wraps one image file path as a bindable item: the constructor stores the path, clears the
 * selection flag, then loads the file into a frozen bitmap. The bitmap is exposed with change
 * notification, or is null when the file is missing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Models;
using System;
using System.Windows.Media.Imaging;

namespace LorviZa.ViewModels
{
    public partial class CameraCptItem : ObservableRecipient
    {
        [ObservableProperty]
        public bool _isCptSelected;

        private BitmapImage _cameraCptSource;

        [ObservableProperty]
        public string _cameraCptPath = "";

        [ObservableProperty]
        private string _cameraCptFileName = "";


        public CameraCptItem(string cameraCptPath)
        {
            this.CameraCptPath = cameraCptPath;
            this.IsCptSelected = false;
            // Must run after CameraCptPath is assigned, because loading reads that path.
            this.LoadCameraCpt();
        }

        public BitmapImage CameraCptSource
        {
            get { return _cameraCptSource; }
            set
            {
                _cameraCptSource = value;
                OnPropertyChanged(nameof(this.CameraCptSource));
            }
        }

        private void LoadCameraCpt()
        {
            if (!System.IO.File.Exists(CameraCptPath))
            {
                this.CameraCptSource = null;
                return;
            }
            
            BitmapImage targetImage = new BitmapImage();
            targetImage.BeginInit();
            targetImage.UriSource = new Uri(CameraCptPath);
            // OnLoad decodes the whole file during EndInit, so the file is not kept open
            // afterwards.
            targetImage.CacheOption = BitmapCacheOption.OnLoad;
            targetImage.EndInit();
            // Freezing makes the bitmap read-only and usable from threads other than the one that
            // created it.
            targetImage.Freeze();

            this.CameraCptSource = targetImage;
        }
    }
}
