/*
 * Backs a camera's 3D appearance page: its flag and list selections are copied onto the camera
 * object and sent through UpdateObjectMsg by NotifyUnityToTorus, while a shared ImageReader
 * streams preview bitmaps into SimImageSource and into an open zoom page. UpdateShowData and
 * InitAppearanceData set IsInit around bulk property writes so OnPropertyChanged does not send
 * once per property. InitAppearanceData then sends a single update at the end. CameraCapture
 * relies on the _imageReader that StartReceivingImages assigns from Loaded. The colour list can
 * gain an entry at its front when a picked or stored colour is not in it, so indexes into it shift
 * by one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Pages.Object.Device.Camera;
using LorviZa.Views.Windows;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Window = System.Windows.Window;
using System.IO;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Interop;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
    public partial class Camera3DAppearancePageViewModel : BasePageViewModel
    {
        /// <summary>
        /// The camera object
        /// </summary>
        CameraObject cameraInfo;

        /// <summary>
        /// UpdateObjectMsg
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Like the other flags and mesh or view indexes, a change here reaches OnPropertyChanged
        /// and, unless IsInit is set, triggers NotifyUnityToTorus.
        /// </summary>
        [ObservableProperty]
        private bool _capArea = false;

        /// <summary>
        /// Changes to this index are skipped in OnPropertyChanged; ColorkItemsChange sends after it
        /// has settled the index.
        /// </summary>
        [ObservableProperty]
        private int _selectedColorIndex = 0;

        [ObservableProperty]
        private bool _line = false;

        /// <summary>
        /// Index into MeshItems; NotifyUnityToTorus stores the string at this index, and
        /// UpdateShowData maps the stored string back to an index.
        /// </summary>
        [ObservableProperty]
        private int _selectedMeshIndex = 0;

        [ObservableProperty]
        private bool _triangle = false;

        [ObservableProperty]
        private int _selectedViewTypeIndex = 0;

        /// <summary>
        /// Seven preset swatches, then an entry that hides its swatch and shows text instead;
        /// choosing that last entry opens the colour dialog. Entries inserted at index 0 by
        /// ColorkItemsChange or ColorController push every preset back by one.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _colorkItems = new ObservableCollection<ColorkItem>()
        {
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden,ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// The strings themselves are written to CameraAppearance.Mesh, so UpdateShowData finds the
        /// index by matching against these exact values.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _meshItems = new ObservableCollection<string>()
        {
           "-","2X2","10X10"
        };

        [ObservableProperty]
        private ObservableCollection<string> _viewTypeItems = new ObservableCollection<string>()
        {
            "-","Angle"
        };

        /// <summary>
        /// Assigned by OnImageLoaded for every frame; OnPropertyChanged skips this name so incoming
        /// frames do not resend the appearance.
        /// </summary>
        [ObservableProperty]
        public BitmapImage _simImageSource;

        /// <summary>
        /// Checked first in NotifyUnityToTorus; while it is true, nothing is sent.
        /// </summary>
        bool isUnitySend;

        /// <summary>
        /// Taken from CommonGlobal.Sim_ImageReader on each start and stop, so it is a shared
        /// instance rather than one owned by this view model.
        /// </summary>
        ImageReader _imageReader;
        /// <summary>
        /// Mirrors Camera3DSimSettingPage.Sim_ZoomInPage so that OnImageLoaded can forward frames
        /// to it.
        /// </summary>
        SimZoomInPages zoomInPage;

        IIAUnityCommunicationNative _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();

        /// <summary>
        /// Construct
        /// </summary>
        public Camera3DAppearancePageViewModel()
        {
            // Looked up once by ObjectId. NotifyUnityToTorus returns early when it is null, and
            // Zoom and CameraCapture log and return early.
            cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as CameraObject;
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }


        [RelayCommand]
        private void ColorkItemsChange(object obj)
        {
            // The command parameter is the list's selection-changed event args.
            var e = (System.Windows.Controls.SelectionChangedEventArgs)obj;
            if (e is not null)
            {
                if (e.AddedItems.Count > 0)
                {
                    // Only the first newly selected item is considered.
                    var item = e.AddedItems[0] as ColorkItem;

                    try
                    {
                        if (item is not null)
                        {
                            // Only the entry labelled Other opens the dialog; choosing a preset
                            // goes straight on to the send at the end of the method.
                            if (item.ItemText.Equals("Other"))
                            {
                                var result = CommonGlobal.colorDialog.ShowDialog();

                                if (result == System.Windows.Forms.DialogResult.OK)
                                {
                                    var color = CommonGlobal.colorDialog.Color;
                                    // When index 0 is the first preset colour, the picked colour is
                                    // inserted ahead of the list. Otherwise the entry at index 0 is
                                    // replaced, so only one picked colour sits at the front.
                                    if (ColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                                    {
                                        // For example, with eight entries, a first pick makes
                                        // nine, with the new colour at index 0. A second pick
                                        // takes the else branch and keeps the count at nine.
                                        ColorkItems.Insert(0, new ColorkItem()
                                        {
                                            ItemColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))
                                        });
                                    }
                                    else
                                    {
                                        ColorkItems.RemoveAt(0);
                                        ColorkItems.Insert(0, new ColorkItem()
                                        {
                                            ItemColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))
                                        });
                                    }

                                    // Moves the selection off Other and onto the new colour.
                                    // OnPropertyChanged ignores this change, and the send happens
                                    // below.
                                    SelectedColorIndex = 0;
                                }
                                else
                                {
                                    // On cancel, the selection returns to the entry chosen before
                                    // Other, found by reference; with no earlier selection it
                                    // falls back to index 0.
                                    if (e.RemovedItems.Count > 0)
                                    {
                                        var _item = e.RemovedItems[0] as ColorkItem;
                                        if (_item is not null)
                                        {
                                            SelectedColorIndex = ColorkItems.IndexOf(_item);
                                        }
                                    }
                                    else
                                    {
                                        SelectedColorIndex = 0;
                                    }

                                }
                            }
                        }
                        else
                        {
                            // A selection that is not a ColorkItem is logged by the catch below,
                            // and the send after it still runs.
                            throw new InvalidOperationException("Camera3DAppearancePageViewModel.cs ColorkItemsChange dt is null");
                        }

                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);

                    }

                    // Runs for every selection change, including a cancelled dialog, so the colour
                    // at the current index is written to the camera.
                    NotifyUnityToTorus(ObjectId);
                }

            }
        }

        [RelayCommand]
        private void MeshItemsChange(object obj)
        {
        }

        [RelayCommand]
        private void ViewTypeItemsChange(object obj)
        {
        }

        [RelayCommand]
        private void InitAppearanceData(object obj)
        {
            // IsInit stops each reset below from sending on its own, so the single
            // NotifyUnityToTorus at the end carries all the defaults.
            IsInit = true;
            CapArea = false;
            Line = false;
            Triangle = false;
            SelectedColorIndex = 0;
            SelectedMeshIndex = 0;
            SelectedViewTypeIndex = 0;

            IsInit = false;
            NotifyUnityToTorus(ObjectId);
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            // Picks up a zoom page that may already exist, so frames reach it even before Zoom is
            // used here.
            zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;
            StartReceivingImages();
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
            // Detaches OnImageLoaded and stops the shared reader when the page unloads.
            StopReceivingImages();
        }

        [RelayCommand]
        public void Zoom(object obj)
        {
            try
            {
                // A missing camera is logged, and the command ends without creating or opening a
                // zoom page.
                if (cameraInfo is null)
                {
                    throw new InvalidOperationException("Camera3DAppearancePageViewModel.cs Zoom cameraInfo is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The zoom page is created once and kept in the static
            // Camera3DSimSettingPage.Sim_ZoomInPage. Later calls reuse it with the image and
            // device type it was built with.
            if (Camera3DSimSettingPage.Sim_ZoomInPage is null)
            {
                zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage = new SimZoomInPages(SimImageSource, cameraInfo.CameraInfo.DeviceType);
            }
            zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;

            //判断frm存不存在
            if (!zoomInPage.SimZoomInPageStatus())
            {
                // A window is opened only for Nikon and GiGE cameras, each with its own size.
                // Other types open nothing.
                if (cameraInfo.CameraInfo.DeviceType == CameraTypes.Nikon)
                {
                    // The two sizes differ by device type; any other device type opens no window.
                    PopWindowHelper.ShowWindow(zoomInPage, 450, 600);

                }
                else if (cameraInfo.CameraInfo.DeviceType == CameraTypes.GiGE)
                {
                    PopWindowHelper.ShowWindow(zoomInPage, 400, 600);
                }

            }
        }

        [RelayCommand]
        private void CameraCapture()
        {
            // Stays IntPtr.Zero until a frame arrives; the loop below polls on that value.
            IntPtr pixelBuffer = IntPtr.Zero;
            try
            {
                if (cameraInfo is null)
                {
                    throw new InvalidOperationException("Camera3DAppearancePageViewModel.cs CameraCapture cameraInfo is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);

                return;
            }

            // The receiver is switched on only for this capture. It is switched off at the end of
            // the method, even when no frame arrived.
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, true);
            //while loop是waiting for the unity image, for about 5 seconds as
            // ImageReader.CreateCameraImage does; with no frame nothing is saved.
            int MaxTry = 50;
            // 50 tries times 90 ms of sleep is 4500 ms at most, spent blocking the thread that
            // runs the command.
            int currentTry = 0;
            while (pixelBuffer == IntPtr.Zero && currentTry < MaxTry)
            {
                Thread.Sleep(90);
                //get the pixelBuffer image
                pixelBuffer = _iIAUnityCommunicationNative.GetVideoFrame(cameraInfo.TextureReceiver);
                currentTry++;
            }

            if (pixelBuffer != IntPtr.Zero)
            {
                uint width = 0;
                uint height = 0;

                // getImageBuffer fills width and height, and those sizes are then used to build
                // the bitmap.
                byte[] byteArray = _imageReader.getImageBuffer(pixelBuffer, ref width, ref height);

                BitmapImage bitmapImage = _imageReader.ByteArrayToBitmapImage(byteArray, (int)width, (int)height);

                // The file name carries local time to the second, in yyyyMMdd_HHmmss form.
                string dateTime = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string pngName = "Capture_" + dateTime + ".png";
                string path = ProjectManager.GetInstance().GetCameraCapturePath();

                // Joined by plain concatenation, so the capture path has to end with a separator
                // for the file to land inside it.
                string save_path = path + pngName;

                Directory.CreateDirectory(path);

                // Converting to 24-bit BGR drops any alpha before encoding. Freezing makes the
                // converted source immutable before the transform wraps it.
                var propertyBitmapSource = new FormatConvertedBitmap(bitmapImage, System.Windows.Media.PixelFormats.Bgr24, null, 0);
                propertyBitmapSource.Freeze();
                // A Y scale of -1 flips the rows top to bottom for the saved PNG only;
                // SimImageSource is left as it was.
                var transform = new TransformedBitmap(propertyBitmapSource,  new ScaleTransform(1, -1));

                // 上下反轉圖像
                using (var fileStream = new FileStream(save_path, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(transform));
                    encoder.Save(fileStream);
                }


                // The success box is shown only on the branch where a frame was received and
                // saved.
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success
                    , LanguageUtils.GetLanguageText("SM_SIM_Capture_Title")
                    , LanguageUtils.GetLanguageText("SM_SIM_Capture_Content"));
            }


            _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, false);
        }

        /// <summary>
        /// Processes when ViewModel property values are changed
        /// </summary>
        /// <param name="e">PropertyChangedEventArgs</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // While IsInit is true nothing is sent; UpdateShowData and InitAppearanceData rely on
            // this.
            if (IsInit == false)
            {
                // Names of public properties declared on BasePageViewModel are ignored, so changes
                // to inherited state do not send.
                var pro = typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName);

                if (pro != null) // base propety changed
                {
                    return;
                }

                // 過濾值顏色
                if (e.PropertyName.Equals("SelectedColorIndex") || e.PropertyName.Equals("SimImageSource"))
                {
                    // SelectedColorIndex is sent by ColorkItemsChange itself, and SimImageSource
                    // changes on every frame.
                    return;
                }
                // Any other property of this class, such as CapArea or SelectedMeshIndex, reaches
                // this line and sends the whole appearance.
                NotifyUnityToTorus(ObjectId);
            }
        }

        /// <summary>
        /// Processes when the viewmodel is activated
        /// </summary>
        protected override void OnActivated()
        {
            // The close-request handler registered below is removed in OnDeactivated, using the
            // same token.
            base.OnActivated();

            // Register for messages
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                // Check
                CheckCanbeClose(m);
            });

        }

        /// <summary>
        ///  Processes when the viewmodel is deactivated
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Unregister from the close request message
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }


        private void StartReceivingImages()
        {
            _imageReader = CommonGlobal.Sim_ImageReader;
            // If the shared reader is still loading, it is stopped and given 600 ms before being
            // pointed at this camera.
            if (_imageReader._isLoading)
            {
                StopReceivingImages();
                Thread.Sleep(600);
            }

            _imageReader.SimCameraObject = cameraInfo;
            // Subscribed after SimCameraObject is set; StopReceivingImages removes this same
            // handler.
            _imageReader.ImageLoaded += OnImageLoaded;
            _imageReader.StartLoading();

        }

        private void StopReceivingImages()
        {
            _imageReader = CommonGlobal.Sim_ImageReader;
            _imageReader.ImageLoaded -= OnImageLoaded;
            _imageReader.StopLoading();
        }

        private void OnImageLoaded(BitmapImage bitmapSource)
        {
            // Assigning raises PropertyChanged for the preview binding, which OnPropertyChanged
            // then ignores.
            SimImageSource = bitmapSource;

            if (zoomInPage is not null)
            {
                // Frames go to the zoom page only while it reports that it is open.
                if (zoomInPage.SimZoomInPageStatus())
                {
                    zoomInPage.UpdateImage(SimImageSource);
                }
            }

        }

        /// <summary>
        /// CheckCanbeClose
        /// </summary>
        /// <param name="message">CanbeCloseMessager</param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects get no reply; for this object the page always agrees to
            // close.
            if (message.ObjectId != ObjectId)
            {
                return;
            }

            message.Reply(true);
        }

        /// <summary>
        /// 画面情報更新
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // IsInit stays true through the loads below, so setting each property does not send
            // the values straight back.
            IsInit = true;
            base.UpdateShowData(message);

            // The message is the object id to show. cameraInfo itself is not reassigned here.
            var dt = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (dt != null)
            {
                CapArea = dt.CameraAppearance.CapArea;
                Line = dt.CameraAppearance.Line;
                Triangle = dt.CameraAppearance.Triangle;

                // Stored strings are mapped back to their positions in MeshItems and
                // ViewTypeItems.
                SelectedMeshIndex = MeshItems.ToList().FindIndex(item => item.Equals(dt.CameraAppearance.Mesh));
                SelectedViewTypeIndex = ViewTypeItems.ToList().FindIndex(item => item.Equals(dt.CameraAppearance.ViewType));

                // ColorController may insert the stored colour at index 0 before it returns an
                // index.
                SelectedColorIndex = ColorController(dt.CameraAppearance.Color, ColorkItems);
            }
            IsInit = false;
        }

        #region Send Data Church

        private void NotifyUnityToTorus(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            if (cameraInfo == null)
            {
                return;
            }
            // This is the same reference as cameraInfo, so the writes below go straight onto that
            // object before it is sent.
            var cameraObject = cameraInfo;
            cameraObject.CameraAppearance.CapArea = CapArea;
            cameraObject.CameraAppearance.Line = Line;
            cameraObject.CameraAppearance.Triangle = Triangle;

            // The Other entry also carries a brush, the ColorkItem default, so this null check
            // passes for it as well.
            var _item = ColorkItems[SelectedColorIndex];
            if (_item != null && _item.ItemColor != null)
            {
                var color = _item.ItemColor.Color;
                // Channels are passed to IIAColor in R, G, B, A order, while Color.FromArgb in
                // ColorController takes alpha first.
                cameraObject.CameraAppearance.Color = new IIAColor(color.R, color.G, color.B, color.A);

            }

            cameraObject.CameraAppearance.Mesh = MeshItems[SelectedMeshIndex];
            cameraObject.CameraAppearance.ViewType = ViewTypeItems[SelectedViewTypeIndex];

            // The empty callback means nothing is done with the result.
            updateObjectMsg.UpdateCameraWpf(cameraObject, (v) =>
            {
            });
        }

        #endregion

        #region Function Church

        /// <summary>
        /// 顏色控制
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="ColorItemList"></param>
        /// <returns></returns>
        int ColorController(IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
        {
            int v = 0;
            // Each stored channel is cast to byte to build the WPF colour.
            var color = System.Windows.Media.Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);

            // Opaque white returns index 0 without searching the list.
            if (color.A == 255 && color.B == 255 && color.G == 255 && color.R == 255)
            {
                return v;
            }
            else
            {

                // A colour already present, matched on all four channels, returns its first index.
                // For example, one equal to the fifth preset returns 4 when nothing has been
                // inserted ahead of it.
                if (ColorItemList.Any(person => person.ItemColor.Color == color))
                {
                    v = ColorItemList.ToList().FindIndex(person => person.ItemColor.Color == color);
                    return v;
                }
                else
                {
                    // An unknown colour is added at the front and selected as index 0, which moves
                    // the presets back by one.
                    ColorItemList.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(color) });
                    return v;
                }
            }

        }

        #endregion

        public partial class ColorkItem : ObservableObject
        {
            [ObservableProperty]
            private SolidColorBrush _itemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"));
            [ObservableProperty]
            private Visibility? _itemColorVisibility = Visibility.Visible;
            [ObservableProperty]
            private Visibility? _itemTextVisibility = Visibility.Hidden;
            /// <summary>
            /// Presets keep the empty string, so the Equals("Other") check in ColorkItemsChange
            /// runs without a null test.
            /// </summary>
            [ObservableProperty]
            private string _ItemText = string.Empty;
        }
    }
}
