/*
 * Hosts the playlist editor's preview area and keeps it fitted to the page at the current aspect
 * ratio. The constructor subscribes to three messenger channels. An aspect message updates
 * xAspect/yAspect, refits the preview through ResetVideoWH and pushes the ratio into
 * MediaFileHelper's target video format through UpdateAspect. A plain string on the same token
 * re-runs UpdateAspect, and GetPlayStatus sets isPlaying, which blocks format changes during
 * playback. Page_SizeChanged stores the page size and sends the preview's window handle to the
 * player. PlayItemControl exposes one PlayItemInformation for binding, and CustomColorValue holds
 * its two colour strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using Microsoft.DwayneNeed.Interop;
using System.Windows.Forms.Integration;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Interaction logic for EditPlaylistViewSection.xaml
    /// </summary>
    public partial class EditPlaylistViewSection : Page
    {
        /// <summary>
        /// Last page ActualWidth/ActualHeight, captured in Page_SizeChanged; the aspect-message
        /// handler reuses them to refit the preview without waiting for a new size event.
        /// </summary>
        private double width;
        private double height;

        /// <summary>
        /// Current aspect ratio as numerator and denominator, 16:9 until an aspect message arrives;
        /// UpdateAspect truncates both to int when writing them out.
        /// </summary>
        private double xAspect = 16;
        private double yAspect = 9;
        /// <summary>
        /// Set from the GetPlayStatus message; while true, UpdateAspect leaves the target video
        /// format untouched.
        /// </summary>
        private bool isPlaying;
        private EditPlaylistViewSectionViewModel? viewModel;

        public EditPlaylistViewSection()
        {
            viewModel = new EditPlaylistViewSectionViewModel();
            DataContext = viewModel;
            InitializeComponent();
            // WeakReferenceMessenger.Register throws for a recipient already registered with the
            // same message type and token, so any existing registration is cleared first.
            WeakReferenceMessenger.Default.Unregister<PlayListUpdateAspectReadyMedia, string>(this, MessageToken.UpdatePlayListResolution);
            WeakReferenceMessenger.Default.Register<PlayListUpdateAspectReadyMedia, string>(this, MessageToken.UpdatePlayListResolution, (o, p) =>
            {
                // The grid is hidden while the preview is resized and laid out, then shown again,
                // so the change appears in one step.
                playerGrid.Visibility = Visibility.Hidden;
                xAspect = p.Aspect.X;
                yAspect = p.Aspect.Y;
                ResetVideoWH(width, height);
                UpdateAspect(p.IsSelectItem);
                playerGrid.UpdateLayout();
                playerGrid.Visibility = Visibility.Visible;
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdatePlayListResolution);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdatePlayListResolution, (o, p) =>
            {
                UpdateAspect();
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.GetPlayStatus);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.GetPlayStatus, (o, p) =>
            {
                // bool.Parse accepts only "true" or "false" (case-insensitive) and throws a
                // FormatException for any other text.
                isPlaying = bool.Parse(p);
            });
        }

        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            width = this.ActualWidth;
            height = this.ActualHeight;

            // Every resize refits the preview, then resends the preview host's window handle and
            // airspace element to the GetSinglePlayData recipient.
            ResetVideoWH(width, height);

            var data = new PlayDataInfo
            {
                Handle = previewPicBox.Handle,
                Element = previewAirspace

            };
            WeakReferenceMessenger.Default.Send(data, MessageToken.GetSinglePlayData);
        }

        /// <summary>
        /// IsSelectChanged true writes the format but skips the UpdatePlayListResolutionVideo
        /// message, so a selection change does not trigger a video resolution update.
        /// </summary>
        public void UpdateAspect(bool IsSelectChanged = false)
        {
            // Width is fixed at 1920 and height derived from the ratio: 16:9 gives (int)(1920 /
            // 1.777…) = 1080, and 4:3 gives 1440.
            double aspect = xAspect / yAspect;
            if (!isPlaying)
            {
                MediaFileHelper.TagetVideoFormat.AspectRatio.X = (int)xAspect;
                MediaFileHelper.TagetVideoFormat.AspectRatio.Y = (int)yAspect;
                MediaFileHelper.TagetVideoFormat.Resolution.Width = 1920;
                MediaFileHelper.TagetVideoFormat.Resolution.Height = (int)(1920 / aspect);

                if (!IsSelectChanged)
                {
                    WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdatePlayListResolutionVideo);
                }
            }
        }


        private void ResetVideoWH(double width, double height)
        {
            // Fits the preview inside width×height: it starts from full height and falls back to
            // full width if that overflows. Example at 16:9: 1000×500 gives 888.9×500, while
            // 800×600 overflows at 1066.7 wide and becomes 800×450.
            double aspect = xAspect / yAspect;
            previewAirspace.Height = height;
            previewAirspace.Width = height * aspect;
            if (previewAirspace.Width > width)
            {
                previewAirspace.Width = width;
                previewAirspace.Height = width / aspect;
            }
        }

    }

    public partial class PlayItemControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private PlayItemInformation? viewModel;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region IsSelect property

        public bool IsSelected
        {
            get; set;
        }

        #endregion
        /// <summary>
        /// ViewModel is assigned before InitializeComponent, and DataContext is the control itself,
        /// so the XAML binds to the wrapper properties below rather than to the
        /// PlayItemInformation.
        /// </summary>
        public PlayItemControl(PlayItemInformation viewModel)
        {

            this.ViewModel = viewModel;
            this.InitializeComponent();

            this.DataContext = this; ;
        }


        public bool IsShow
        {
            get => (bool)GetValue(IsShowProperty);
            set => SetValue(IsShowProperty, value);
        }

        public static readonly DependencyProperty IsShowProperty =
            DependencyProperty.Register("IsShow", typeof(bool), typeof(PlayItemControl), new PropertyMetadata(false));

        public TimeSpan DurationTimeSpan
        {
            get
            {
                // Duration is read as seconds, e.g. 90 becomes 00:01:30.
                return TimeSpan.FromSeconds(ViewModel.Duration);
            }
        }

        public System.Windows.Media.ImageSource Thumbnail
        {
            get
            {
                // Looked up again on every read; nothing is cached here. CodecName below works the
                // same way.
                return CmsDataManager.Default.GetContentThumbnail(ViewModel.MediaId);
            }
        }

        public string ContentsName
        {
            get
            {
                return ViewModel.ContentsName;
            }
        }

        public bool IsLosed
        {
            get
            {
                return ViewModel.IsLosed;
            }
        }

        public string CodecName
        {
            get
            {
                return CmsHelper.GetMediaCodecName(ViewModel.MediaId);
            }
        }

        public bool IsShowCodecName
        {
            get
            {
                // Calls the CodecName lookup again on each read.
                return !string.IsNullOrEmpty(CodecName);
            }
        }

        public PlayItemInformation ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                viewModel = value;
                // The derived properties are re-announced only when a handler is attached, and the
                // HidePropertyPage message is sent only in that case too.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DurationTimeSpan"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Thumbnail"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ContentsName"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsLosed"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CodecName"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsShowCodecName"));
                    WeakReferenceMessenger.Default.Send<string, string>("ShowPropertyPage", MessageToken.HidePropertyPage);
                }
            }
        }


        public string CustomColor
        {
            get => (string)GetValue(CustomColorProperty);
            set => SetValue(CustomColorProperty, value);
        }

        public static readonly DependencyProperty CustomColorProperty =
            DependencyProperty.Register("CustomColor", typeof(string), typeof(PlayItemControl), new PropertyMetadata("#9c9c9c"));



        public string ItemControlId
        {
            get
            {
                return ViewModel.ContentsId;
            }
        }

        /// <summary>
        /// Re-announces only DurationTimeSpan, for a duration change on the same ViewModel object.
        /// </summary>
        public void RefreshProperty()
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DurationTimeSpan"));
            }

        }
    }

    internal class CustomColorValue
    {
        public CustomColorValue() { }

        // 如果要修改统一使用这边变量来修改/的颜色
        public static readonly string Default = "#9c9c9c";
        public static readonly string Select = "#00B7F1";
    }
}
