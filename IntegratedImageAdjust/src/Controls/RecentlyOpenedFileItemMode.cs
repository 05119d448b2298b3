/*
 * Models one entry in a list of recently opened projects as an observable object that WPF views
 * can bind to and Newtonsoft can serialize. The toolkit generates the name, save path and save
 * date properties. Three flags each decide whether their matching packaged icon is shown in full
 * colour or passed through Utilities.ConvertWhiteToGray. Each flag's setter also raises a change
 * notice for its icon so that bound images refresh. The icons and the formatted date carry
 * JsonIgnore, so JSON holds only the plain flags and data.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using LorviZa.Utilities;
using System;
using System.Buffers.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorviZa.Controls
{
    public partial class RecentlyOpenedFileItemMode : ObservableObject
    {

        private ImageSource _icon_sim = new BitmapImage(new Uri("pack://application:,,,/Resources/icon_3d.png"));
        private ImageSource _icon_os = new BitmapImage(new Uri("pack://application:,,,/Resources/icon_onsite.png"));
        private ImageSource _icon_cms = new BitmapImage(new Uri("pack://application:,,,/Resources/icon_playsche.png"));

        /// <summary>
        /// The toolkit source generator turns each field marked ObservableProperty into a public
        /// property (ProjectName, ProjectSavePath, ProjectSaveDate) that raises change notices.
        /// </summary>
        [ObservableProperty]
        public string _projectName = "";
        [ObservableProperty]
        public string _projectSavePath = "";
        [ObservableProperty]
        public DateTime _projectSaveDate;
        private bool _isSim;
        private bool _isOs;
        private bool _isCms;
        public RecentlyOpenedFileItemMode()
        {
        }

        public bool IsSim
        {
            get => _isSim;
            set
            {
                // SetProperty raises a notice for IsSim only when the value actually differs. The
                // Icon_sim notice on the next line is raised on every set, since the icon getter
                // reads IsSim and bindings must query it again.
                SetProperty(ref _isSim, value);

                OnPropertyChanged(nameof(Icon_sim));
            }
        }

        [JsonIgnore]
        public ImageSource Icon_sim
        {
            get
            {
                // A new bitmap is built from the packaged resource on every read: the original
                // image when IsSim is true, otherwise the ConvertWhiteToGray version of it.
                if (IsSim)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/icon_3d.png"));
                }
                else
                {
                    return Utilities.Utilities.ConvertWhiteToGray(new BitmapImage(new Uri("pack://application:,,,/Resources/icon_3d.png")));
                }
            }
            set => SetProperty(ref _icon_sim, value);
        }

        public bool IsOs
        {
            get => _isOs;
            set
            {
                SetProperty(ref _isOs, value);

                OnPropertyChanged(nameof(Icon_os));
            }
        }

        [JsonIgnore]
        public ImageSource Icon_os
        {
            get
            {
                // Same pattern as Icon_sim, with IsOs choosing between the original image and the
                // ConvertWhiteToGray version.
                if (IsOs)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/icon_onsite.png"));
                }
                else
                {
                    return Utilities.Utilities.ConvertWhiteToGray(new BitmapImage(new Uri("pack://application:,,,/Resources/icon_onsite.png")));

                }
            }
            set => SetProperty(ref _icon_os, value);
        }

        public bool IsCms
        {
            get => _isCms;
            set
            {
                SetProperty(ref _isCms, value);

                OnPropertyChanged(nameof(Icon_cms));
            }
        }

        [JsonIgnore]
        public ImageSource Icon_cms
        {
            get
            {
                // Same pattern again, with IsCms choosing between the original image and the
                // ConvertWhiteToGray version.
                if (IsCms)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/icon_playsche.png"));
                }
                else
                {
                    return Utilities.Utilities.ConvertWhiteToGray(new BitmapImage(new Uri("pack://application:,,,/Resources/icon_playsche.png")));

                }
            }
            set => SetProperty(ref _icon_cms, value);
        }
        [JsonIgnore]
        public string ProjectSaveDateFormat
        {
            get
            {
                // Produces a four-digit year, slash-separated month and day, and 24-hour time with
                // seconds.
                return ProjectSaveDate.ToString("yyyy/MM/dd HH:mm:ss");
            }
        }

        private bool _isExistsInS3;

        public bool IsExistsInS3
        {
            get => _isExistsInS3;
            set
            {
                // Unlike the SetProperty setters, this assignment raises a change notice on every
                // set, even when the value is unchanged.
                _isExistsInS3 = value;
                OnPropertyChanged(nameof(IsExistsInS3));
            }
        }

        private bool _isOnlyInS3;
        public bool IsOnlyInS3
        {
            get => _isOnlyInS3;
            set
            {
                // Like IsExistsInS3, this raises a change notice on every assignment.
                _isOnlyInS3 = value;
                OnPropertyChanged(nameof(IsOnlyInS3));
            }
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        private string _vssProjectId = string.Empty;
        public string VssProjectId
        {
            get => _vssProjectId;
            set
            {
                // SetProperty notifies only when the id differs from the stored one; the field
                // starts as an empty string rather than null.
                SetProperty(ref _vssProjectId, value);
            }
        }
    }
}
