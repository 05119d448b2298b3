/*
 * Code-behind for a playlist preview item whose public dependency properties resolve against the
 * control itself, since it is its own DataContext. Only two of these properties run code here.
 * Assigning ImgSource re-encodes the WPF bitmap as BMP bytes and hands a System.Drawing copy to
 * previewPicBox. Assigning IsShowPlayer copies the new visibility onto playerGrid. DataView,
 * GroupName, PlaylistName and IsShowAirspace register no change callback, and ControlId,
 * GroupControlId and IsReplace are plain CLR properties.
 */
using Microsoft.DwayneNeed.Interop;
using LorviZa.Model;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;
using MediaBrushes = System.Windows.Media.Brushes;
using UserControl = System.Windows.Controls.UserControl;
using System;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// Interaction logic for PlaySyncViewItemControl.xaml
    /// </summary>
    public partial class PlaySyncViewItemControl : UserControl
    {
        /// <summary>
        /// Defaults to false and registers no change callback, so setting it runs no code in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty IsShowAirspaceProperty = DependencyProperty.Register("IsShowAirspace", typeof(bool), typeof(PlaySyncViewItemControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsShowPlayerProperty = DependencyProperty.Register("IsShowPlayer", typeof(Visibility), typeof(PlaySyncViewItemControl), new PropertyMetadata(Visibility.Visible, IsShowPlayerPropertyChanged));

        public static readonly DependencyProperty ImgSourceProperty =  DependencyProperty.Register("ImgSource", typeof(ImageSource), typeof(PlaySyncViewItemControl), new PropertyMetadata(null,OnImgSourceChanged));

        public static readonly DependencyProperty DataViewProperty = DependencyProperty.Register("DataView", typeof(PlayListContents), typeof(PlaySyncViewItemControl), new PropertyMetadata(null));
        
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(PlaySyncViewItemControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PlaylistNameProperty = DependencyProperty.Register("PlaylistName", typeof(string), typeof(PlaySyncViewItemControl), new PropertyMetadata(string.Empty));

        public PlaySyncViewItemControl()
        {
            InitializeComponent();
            // Bindings inside this control that have no explicit source then resolve against its
            // own properties, such as ImgSource or GroupName.
            this.DataContext = this;
        }

        /// <summary>
        /// Converts a WPF image into a System.Drawing image for previewPicBox. Any value that is
        /// not a BitmapSource, including null, makes the cast yield null, and the method then
        /// throws InvalidOperationException before the box is touched.
        /// </summary>
        private void InitialImage(ImageSource playListContents)
        {
            var bitmapSource = playListContents as BitmapSource;

            if (bitmapSource == null)
            {
                throw new InvalidOperationException("The ImageSource is not a BitmapSource");
            }
            using (MemoryStream outStream = new MemoryStream())
            {
                // Writes the single frame as BMP bytes into the memory stream, a format that
                // System.Drawing's Image.FromStream can decode.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapSource));
                enc.Save(outStream);
                // The stream is disposed right after this, while System.Drawing images decoded
                // from a stream may still read from it later, so a copy that does not depend on
                // the stream is handed to the picture box.
                Image image;
                using (Image decoded = Image.FromStream(outStream))
                {
                    image = new System.Drawing.Bitmap(decoded);
                }

                previewPicBox.Image = image;
            }

        }

        public bool IsShowAirspace 
        {
            get { return (bool)GetValue(IsShowAirspaceProperty); }
            set { SetValue(IsShowAirspaceProperty, value); }
        }

        public Visibility IsShowPlayer
        {
            get { return (Visibility)GetValue(IsShowPlayerProperty); }
            set { SetValue(IsShowPlayerProperty, value); }
        }

        private static void IsShowPlayerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as PlaySyncViewItemControl;
            // Layout is forced only on the switch to Visible, and before the new visibility is
            // applied. Hidden and Collapsed go straight to the assignment below.
            if (((Visibility)e.NewValue == Visibility.Visible) && player != null)
            {
                player.playerGrid.UpdateLayout();
            }
            player.playerGrid.Visibility = (Visibility)e.NewValue;
        }

        public ImageSource ImgSource
        {
            get {return (ImageSource)GetValue(ImgSourceProperty); }
            set { SetValue(ImgSourceProperty, value); }
        }

        private static void OnImgSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlaySyncViewItemControl)d).InitialImage((ImageSource)e.NewValue);
        }

        public PlayListContents DataView
        {
            get { return (PlayListContents)GetValue(DataViewProperty); }
            set { SetValue(DataViewProperty, value); }
        }

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public string PlaylistName
        {
            get { return (string)GetValue(PlaylistNameProperty); }
            set { SetValue(PlaylistNameProperty, value); }
        }

        /// <summary>
        /// These are plain CLR properties, not dependency properties, so they cannot be WPF binding
        /// targets and raise no change notification.
        /// </summary>
        public string ControlId { get; set; }
        public string GroupControlId { get; set; }
        public bool IsReplace { get; set; }
    }
}
