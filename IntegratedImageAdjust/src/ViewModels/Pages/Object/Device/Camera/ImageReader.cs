using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{

    public class ImageReader
    {

        public bool _isLoading;
        private object _lock = new object();
        private object _textureLock = new object();

        System.Threading.Tasks.Task? task { get; set; } = null;
        private IIAImageProviderNative _imageProviderNative ;
        nint _imageProviderHandle { get; set; } = 0;
        private IIAUnityCommunicationNative _iIAUnityCommunicationNative;
        nint _iIAUnityCommunicationHandle { get; set; } = 0;
        public event Action<BitmapImage> ImageLoaded;
        public CameraObject SimCameraObject = null;

        public ImageReader()
        
        {
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
            _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();
            _iIAUnityCommunicationHandle = _iIAUnityCommunicationNative.InitLibrary();

        }

        /// <summary>
        /// async void, so exceptions cannot be awaited by the caller; the receiver status is
        /// enabled before the loading flag is checked.
        /// </summary>
        public async void StartLoading()
        {
            //The sleep here is to prevent the Controller GUI from failing to initialize.
            System.Threading.Thread.Sleep(600);

            if (SimCameraObject!=null)
            {
                if (SimCameraObject.TextureReceiver == System.IntPtr.Zero)
                {
                   return;
                }
                _iIAUnityCommunicationNative.SetTextureReceiverStatus(SimCameraObject.TextureReceiver, true);
            }
            
            // Only the first caller past this check starts a loop; a second StartLoading while
            // loading returns without effect.
            lock (_lock)
            {
                if (_isLoading)
                    return;

                _isLoading = true;
            }
            // Waits for the previous loop task to end so two LoadImages loops never run at once.
            if (task != null)
            {
                await task;
            }
            task = Task.Run(() =>
            {
                LoadImages();
            });
        }

        public void StopLoading()
        {
            lock (_lock)
            {
                _isLoading = false;
            }
            if (SimCameraObject == null)
            {
                return;
            }
            // The receiver is only turned off when the camera is still in the master camera list.
            int deviceIndex = IIAController.Controller.MasterDataManager.Default.CameraList.FindIndex(o => o.ObjId == SimCameraObject.ObjId);
            if (deviceIndex >= 0)
            {
                _iIAUnityCommunicationNative.SetTextureReceiverStatus(SimCameraObject.TextureReceiver, false);
            }
        }

        public byte[] GetCameraImage()
        {
            // Get the result from single camera
            nint cameraImage = GetVideoFrame(SimCameraObject.TextureReceiver);
            if (cameraImage == IntPtr.Zero) 
            {
                return null;
            }
            uint Width = 0;
            uint Height = 0;

            var currentBuffer = getImageBuffer(cameraImage, ref Width, ref Height);

            return currentBuffer;
        }
        public void UpdateTextureReceiver(IntPtr newTextureReceiver)
        {
            lock (_textureLock)
            {
                if (newTextureReceiver== System.IntPtr.Zero)
                {
                    return;
                }
                SimCameraObject.TextureReceiver = newTextureReceiver;
                _iIAUnityCommunicationNative.SetTextureReceiverStatus(SimCameraObject.TextureReceiver, true);
            }
        }

        // Loops and keeps loading images as long as loading is true
        private void LoadImages()
        {
              

               while (true)
               {
                    try
                    {
                        // Exit loop if we tell it to stop
                        lock (_lock)
                        {
                            if (!_isLoading)
                                break;
                        }

                        IntPtr frame = IntPtr.Zero;
                        // Held so UpdateTextureReceiver cannot swap the receiver between the zero
                        // check and the frame fetch.
                        lock (_textureLock)
                        {
                            // A zero receiver leaves frame zero, so the loop pauses below, outside
                            // the lock, until the receiver is set.
                            if (SimCameraObject.TextureReceiver != System.IntPtr.Zero)
                            {
                                frame = GetVideoFrame(SimCameraObject.TextureReceiver);
                            }
                        }   

                        // continue skips the Thread.Sleep at the end of the loop, so the wait for
                        // a frame pauses here.
                        if (frame == IntPtr.Zero)
                        {
                            Thread.Sleep(200);
                            continue;
                        }

                        uint width = 0;
                        uint height = 0;
                        var pixelData = this.getImageBuffer(frame, ref width, ref height);

                        // Notify others
                        BitmapImage bitmapImage =  ByteArrayToBitmapImage(pixelData, (int)width, (int)height);
                        ImageLoaded?.Invoke(bitmapImage);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Error loading image: " + e.Message);
                    }
                   // ensure stop thread before exit
                   Thread.Sleep(200);
               }


        }
        /// <summary>
        /// Drains the queue and returns the first frame fetched; later frames fetched in the drain
        /// are released here and not returned.
        /// </summary>
        private IntPtr GetVideoFrame(IntPtr textrueReceiver)
        {
            IntPtr _VideoFrame = IntPtr.Zero;
            _VideoFrame = _iIAUnityCommunicationNative.GetVideoFrame(textrueReceiver);
            // Check if the first frame is null
            if (_VideoFrame == IntPtr.Zero)
            {
                return _VideoFrame;
            }

            // Keep fetching until a null frame is returned, indicating the end of available frames
            IntPtr _extraFrame;
            do
            {
                _extraFrame = _iIAUnityCommunicationNative.GetVideoFrame(textrueReceiver);
                if (_extraFrame != IntPtr.Zero)
                {
                    _imageProviderNative.Imgp_ReleaseVideoFrame(_imageProviderHandle, _extraFrame);
                }
            } while (_extraFrame != IntPtr.Zero);

            return _VideoFrame;
        }
        /// <summary>
        /// Releases the frame after copying, so the same IVideoFrame must not be used again after
        /// this call.
        /// </summary>
        public byte[] getImageBuffer(IntPtr IVideoFrame, ref uint width, ref uint height)
        {
            uint BufferSize = 0;
            _imageProviderNative.Imgp_GetVideoFrameSize(_imageProviderHandle, IVideoFrame, ref width, ref height, ref BufferSize);

            // Copy the image data to pixelData
            byte[] pixelData = new byte[(int)BufferSize];
            _imageProviderNative.Imgp_GetVideoFrameBuffer(_imageProviderHandle, IVideoFrame, pixelData);

            // Release Current Frame
            _imageProviderNative.Imgp_ReleaseVideoFrame(_imageProviderHandle, IVideoFrame);

            return pixelData;
        }
        public BitmapImage ByteArrayToBitmapImage(byte[] byteArray, int width, int height)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                throw new ArgumentException("Byte array is null or empty.");
            }

           

            // Calculate the stride
            int stride = width * (PixelFormats.Bgra32.BitsPerPixel / 8);

            // Create WriteableBitmap
            var writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);

            // Write pixels to the WriteableBitmap
            writeableBitmap.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), byteArray, stride, 0);

            // Convert WriteableBitmap to BitmapImage
            BitmapImage bitmapImage = new BitmapImage();

            // Use BitmapEncoder to save WriteableBitmap to a stream
            using (MemoryStream stream = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(writeableBitmap));
                encoder.Save(stream);

                // Reset the stream's position to the beginning
                stream.Position = 0;

                // Load the BitmapImage from the stream
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = stream;
                // OnLoad decodes before the stream is disposed at the end of the using block.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.DecodePixelWidth = width;  // Explicitly set the decoded pixel width
                bitmapImage.DecodePixelHeight = height;  // Explicitly set the decoded pixel height
                bitmapImage.EndInit();
                // Frozen so the image made on the loader thread can be used by handlers on the UI
                // thread.
                bitmapImage.Freeze(); // To allow cross-thread access

            }

            return bitmapImage;
        }

        public bool CreateCameraImage(CameraObject cameraObject, string Path)
        {
            bool isSuccess = false;
            var textureReceiver = cameraObject.TextureReceiver;
            IntPtr cameraImage = IntPtr.Zero;
            // A zero receiver is not returned early here; the restart and polling still run and
            // will normally end with no frame.
            if (cameraObject.TextureReceiver == System.IntPtr.Zero)
            {
                isSuccess = false;
            }

            // Restart Texture Receiver   
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textureReceiver, false);
            System.Threading.Thread.Sleep(50);
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textureReceiver, true);
            System.Threading.Thread.Sleep(50);


            // Try 5 seconds to get camera image 
            int MaxTry = 50;
            int currentTry = 0;
            while (cameraImage == IntPtr.Zero && currentTry < MaxTry)
            {
                System.Threading.Thread.Sleep(90);
                cameraImage = GetVideoFrame(cameraObject.TextureReceiver);
                currentTry++;
                if (cameraImage != IntPtr.Zero)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }

            // Stop Texture Receiver
            _iIAUnityCommunicationNative.SetTextureReceiverStatus(textureReceiver, false);

            if (cameraImage == IntPtr.Zero)
            {
                isSuccess = false;
            }
            else
            {
                uint Width = 0;
                uint Height = 0;

                // Convert Camera Image to PNG
                var currentBuffer = getImageBuffer(cameraImage, ref Width, ref Height);
                BitmapImage image = ByteArrayToBitmapImage(currentBuffer, (int)Width, (int)Height);
                SaveBitmapImageToFile(image, Path);
                isSuccess = true;
            }

            return isSuccess;
        }

        private void SaveBitmapImageToFile(BitmapImage bitmapImage, string outputPath)
        {
            var writeableBitmap = new WriteableBitmap(bitmapImage);

            // Create a BitmapEncoder (in this case, we use PNG)
            var encoder = new PngBitmapEncoder();

            // Add the WriteableBitmap to the encoder
            encoder.Frames.Add(BitmapFrame.Create(writeableBitmap));

            // Save the file
            using (var fileStream = new FileStream(outputPath, FileMode.Create))
            {
                encoder.Save(fileStream);
            }
        }
    }
}
