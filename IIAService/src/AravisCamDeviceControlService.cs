/*
 * Finds Aravis cameras, turns a chosen one into a device that pairs a Rmia camera with an image
 * provider, and reads or writes that device's properties, capture range and live capture. The
 * constructor initializes both native libraries and keeps their handles, and every later native
 * call passes the matching handle back until Dispose finishes them. The manager handle is created
 * lazily on first use and shared by search and setup. A caller searches for AravisCameraInfo
 * entries, passes one to SetupAravisCamDevice, uses the returned IIAAravisCamDevice with the other
 * methods, then hands it to ReleaseCamDevice before Dispose. Most per-device methods first recover
 * the Aravis camera handle from the Rmia camera's operator, so they need a device whose
 * IRmiaCamera is still set.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace LorviZa.Service
{
    public class AravisCamDeviceControlService
    {
        //---------------------------------------------------------------------------------------------------
        // private member variables.
        //---------------------------------------------------------------------------------------------------
        private IIACamDeviceNative _camDeviceNative;    /*!< IIACamDevice wrapper. */
        /// <summary>
        /// Returned by the cam-device library's InitLibrary; passed as the first argument to every
        /// _camDeviceNative call and finished in Dispose.
        /// </summary>
        private IntPtr _camDeviceHandle;  /*!< IIACamDevice instance handle.       */

        private IIAImageProviderNative _imageProviderNative;    /*!< IIAImageProvider wrapper. */
        /// <summary>
        /// Returned by the image-provider library's InitLibrary; passed to every
        /// _imageProviderNative call and finished in Dispose.
        /// </summary>
        private IntPtr _imageProviderHandle;  /*!< IIAPImageProvider instance handle.       */

        /// <summary>
        /// Zero until _IAravisManager first creates the manager; Dispose releases it and sets it
        /// back to Zero.
        /// </summary>
        private IntPtr _AravisManagerHandle;

        //-----------------------------------------------------------------------------
        // public method(s).
        //-----------------------------------------------------------------------------

        /// <summary>
        /// Gets the Aravis Manager.
        /// The instance of Aravis Manager is only created when the get operation is executed for the first time.
        /// The returned instance remains valid until the Dispose() is called.
        /// </summary>
        private IntPtr _IAravisManager
        {
            get
            {
                if (_AravisManagerHandle == IntPtr.Zero)
                {
                    // Created through the cam-device library handle, so the constructor must have
                    // run InitLibrary before the first read.
                    _AravisManagerHandle = _camDeviceNative.CreateAravisManager(_camDeviceHandle);
                }

                return _AravisManagerHandle;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AravisCamDeviceControlService()
        {
            // Create wrapper and initialize.
            _camDeviceNative = new IIACamDeviceNative();
            _imageProviderNative = new IIAImageProviderNative();

            _camDeviceHandle = _camDeviceNative.InitLibrary();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        public void Dispose()
        {
            // The manager was created through _camDeviceHandle, so it is released before
            // FinishLibrary ends that library.
            _camDeviceNative.ReleaseAravisManager(_camDeviceHandle, _AravisManagerHandle);
            // Reset so the lazy getter does not return the released handle.
            _AravisManagerHandle = IntPtr.Zero;

            // Dispose native object.
            _camDeviceNative.FinishLibrary(_camDeviceHandle);

            // Release wrapper.
            _camDeviceNative = null;

            _imageProviderNative.FinishLibrary(_imageProviderHandle);

            _imageProviderNative = null;

        }

        /// <summary>
        /// Runs one discovery pass and returns the cameras found: null when the manager reports -1,
        /// or a list (empty if the count is 0) when it reports 2. The call blocks, polling every
        /// 100 ms, and the loop has no other exit. hostIp is handed to Start unchanged.
        /// </summary>
        public List<AravisCameraInfo> SearchAravisCamDevice(string hostIp)
        {
            List<AravisCameraInfo> infoList = new List<AravisCameraInfo>();

            int status = 0;

            // Initialize and then Start must run before the status is polled, and both reach the
            // manager through the lazy getter, which creates it on the first search.
            _camDeviceNative.AravisManager_Initialize(_camDeviceHandle,
                _IAravisManager
            );

            _camDeviceNative.AravisManager_Start(_camDeviceHandle,
                _IAravisManager,
                IntPtr.Zero,
                hostIp
            );

            // Each test writes its fresh reading into status, so the loop can end only with 2 from
            // the first call or -1 from the second, and the check below sees that value.
            while (   (status = _camDeviceNative.AravisManager_GetStatus(_camDeviceHandle, _IAravisManager)) != 2 //成功
                   && (status = _camDeviceNative.AravisManager_GetStatus(_camDeviceHandle, _IAravisManager)) != -1) //失敗
            {
                Thread.Sleep(100);
            }

            // Stop runs before the failure return, so both outcomes stop the manager before this
            // method returns.
            _camDeviceNative.AravisManager_Stop(_camDeviceHandle,
                _IAravisManager
            );

            if (status == -1)
            {
                return null;
            }

            int resultNum = 0;

            // Results are read after Stop by index 0 to resultNum - 1.
            resultNum = _camDeviceNative.AravisManager_GetResultNum(_camDeviceHandle, _IAravisManager);

            for (int i = 0; i < resultNum; i++)
            {
                // A new AravisCameraInfo per index is filled through ref and then appended, so
                // each list entry is its own object.
                AravisCameraInfo info = new AravisCameraInfo();

                _camDeviceNative.AravisManager_GetResult(_camDeviceHandle,
                    _IAravisManager,
                    i,
                    ref info
                );

                infoList.Add(info);
            }

            return infoList;

        }

        /// <summary>
        /// Builds a device from one discovery result: creates an Aravis camera through the manager,
        /// wraps it in a new Rmia camera as its operator, and builds an image provider on that Rmia
        /// camera. Returns null when the manager returns a Zero camera handle; the Rmia camera and
        /// image provider are then not created.
        /// </summary>
        public IIAAravisCamDevice SetupAravisCamDevice(AravisCameraInfo info)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;

            IIAAravisCamDevice resultDevice = new IIAAravisCamDevice();

            // Uses the shared lazy manager, so calling this before any search also creates the
            // manager.
            aravisCamHandle = _camDeviceNative.AravisManager_CreateCamera(_camDeviceHandle,
                _IAravisManager,
                info
            );

            if( aravisCamHandle == IntPtr.Zero)
            {
                return null;
            }

            // The Rmia camera is created and initialized before its capture range and operator are
            // set on it.
            resultDevice.IRmiaCamera = _camDeviceNative.CreateRmiaCamera(_camDeviceHandle);

            _camDeviceNative.RmiaCamera_Initialize(_camDeviceHandle,
                resultDevice.IRmiaCamera
            );

            RmiaCaptureRange captureRange = new RmiaCaptureRange();

            // All four start and end indices are set to 1 before the operator is attached;
            // SetCaptureRange can replace them later.
            captureRange.lHorStartIdx = 0+1;
            captureRange.lHorEndIdx = 0+1;
            captureRange.lVerStartIdx = 0+1;
            captureRange.lVerEndIdx = 0+1;

            _camDeviceNative.RmiaCamera_SetCaptureRange(_camDeviceHandle,
                resultDevice.IRmiaCamera,
                captureRange
            );

            // Links the Rmia camera to the Aravis camera; the per-device methods and
            // ReleaseCamDevice read this handle back with RmiaCamera_GetCameraOperator rather than
            // storing it on the device.
            _camDeviceNative.RmiaCamera_SetCameraOperator(_camDeviceHandle,
                resultDevice.IRmiaCamera,
                aravisCamHandle
            );

            // The provider is built on the Rmia camera and then also given the raw Aravis camera
            // handle as its camera interface, so both objects refer to the same camera.
            resultDevice.IImageProvider = _imageProviderNative.CreateImageProvider(_imageProviderHandle,
                resultDevice.IRmiaCamera
            );

            _imageProviderNative.ImageProvider_Initialize(_imageProviderHandle,
                resultDevice.IImageProvider
            );

            _imageProviderNative.ImageProvider_SetCameraIF(_imageProviderHandle,
                resultDevice.IImageProvider,
                aravisCamHandle
            );

            // Keeps the discovery entry on the device; GetCameraInfo instead queries the camera
            // itself.
            resultDevice.DeviceInfo = info;

            return resultDevice;
        }


        /// <summary>
        /// Tears down in reverse of setup: the image provider that uses the camera first. The
        /// operator is read from the Rmia camera first, because the Rmia camera is released
        /// afterwards.
        /// </summary>
        public void ReleaseCamDevice(IIAAravisCamDevice iiaCamDevice)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;

            _imageProviderNative.ImageProvider_Finalize(_imageProviderHandle, iiaCamDevice.IImageProvider);

            _imageProviderNative.ReleaseImageProvider(_imageProviderHandle, iiaCamDevice.IImageProvider);

            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            // The Aravis camera is finalized before it is released, and both happen before the
            // Rmia camera that held its handle is released.
            _camDeviceNative.AravisCamera_Finalize(_camDeviceHandle,aravisCamHandle);

            _camDeviceNative.ReleaseAravisCamera(_camDeviceHandle, aravisCamHandle);
            aravisCamHandle = IntPtr.Zero;

            _camDeviceNative.ReleaseRmiaCamera(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            iiaCamDevice.IRmiaCamera = IntPtr.Zero;
        }

        /// <summary>
        /// Returns the camera's pixel formats as text, each the string form of one entry's
        /// pixelValue, in the order the native call filled the buffer.
        /// </summary>
        public List<String> GetPixcelFormatList(IIAAravisCamDevice iiaCamDevice)
        {
            List<String> pixcelFormatList = new List<String>();

            IntPtr aravisCamHandle = IntPtr.Zero;

            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            // Fixed buffer of 64 entries, the same capacity passed to the native call, which
            // reports in size how many it filled.
            AravisPixedlFormat[] formatList = new AravisPixedlFormat[64];

            int size = 0;

            _camDeviceNative.AravisCamera_GetPixelFormatList(_camDeviceHandle,
                aravisCamHandle,
                formatList,
                64,
                ref size
            );

            // Only the first size entries are read; a size of 0 gives an empty list.
            for (int i = 0; i < size; i++)
            {
                pixcelFormatList.Add(formatList[i].pixelValue.ToString());
            }

            return pixcelFormatList;
        }

        /// <summary>
        /// Reads the camera's current properties into a new IIAAravisCamSetting, one native get per
        /// property, plus a min and max for each of the five gain types.
        /// </summary>
        public IIAAravisCamSetting GetCamSetting(IIAAravisCamDevice iiaCamDevice)
        {
            IIAAravisCamSetting camSetting = new IIAAravisCamSetting();

            IntPtr aravisCamHandle = IntPtr.Zero;

            // min and max are shared by all gain ranges: each GetGainRange call overwrites them
            // just before they are copied, so red's range is stored before green's call replaces
            // the values.
            int min = 0;
            int max = 0;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            camSetting.Brightness = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle,aravisCamHandle,AravisCameraVideoProperty.Brightness);

            camSetting.AutoGain = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.AutoGain);

            camSetting.GainRed = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainRed);
            _camDeviceNative.AravisCamera_GetGainRange(_camDeviceHandle, aravisCamHandle, AravisCameraGainTypes.GainRed, ref min,ref max);
            camSetting.GainRedMin = min;
            camSetting.GainRedMax = max;

            camSetting.GainGreen = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainGreen);
            _camDeviceNative.AravisCamera_GetGainRange(_camDeviceHandle, aravisCamHandle, AravisCameraGainTypes.GainGreen, ref min, ref max);
            camSetting.GainGreenMin = min;
            camSetting.GainGreenMax = max;

            camSetting.GainBlue = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainBlue);
            _camDeviceNative.AravisCamera_GetGainRange(_camDeviceHandle, aravisCamHandle, AravisCameraGainTypes.GainBlue, ref min, ref max);
            camSetting.GainBlueMin = min;
            camSetting.GainBlueMax = max;

            camSetting.GainAnalog = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainAnalog);
            _camDeviceNative.AravisCamera_GetGainRange(_camDeviceHandle, aravisCamHandle, AravisCameraGainTypes.GainAnalog, ref min, ref max);
            camSetting.GainAnalogMin = min;
            camSetting.GainAnalogMax = max;

            camSetting.GainDigital = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainDigital);
            _camDeviceNative.AravisCamera_GetGainRange(_camDeviceHandle, aravisCamHandle, AravisCameraGainTypes.GainDigital, ref min, ref max);
            camSetting.GainDigitalMin = min;
            camSetting.GainDigitalMax = max;

            camSetting.AutoExposure = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.AutoExposure);

            camSetting.ExposureTime = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.ExposureTime);

            camSetting.AutoWhiteBalance = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.AutoWhiteBalance);

            camSetting.ShutterSpeed = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.ShutterSpeed);

            camSetting.PixelFormat = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.PixelFormat);

            camSetting.FrameRate = _camDeviceNative.AravisCamera_GetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.FrameRate);

            return camSetting;
        }

        /// <summary>
        /// Writes all 13 fields of camSetting to the camera, one call each, in the same order
        /// GetCamSetting reads them; the gain min and max fields are not written.
        /// </summary>
        public void SetCamSetting(IIAAravisCamDevice iiaCamDevice, IIAAravisCamSetting camSetting)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle,aravisCamHandle,AravisCameraVideoProperty.Brightness,camSetting.Brightness);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.AutoGain, camSetting.AutoGain);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainRed, camSetting.GainRed);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainGreen, camSetting.GainGreen);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainBlue, camSetting.GainBlue);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainAnalog, camSetting.GainAnalog);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.GainDigital, camSetting.GainDigital);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.AutoExposure, camSetting.AutoExposure);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.ExposureTime, camSetting.ExposureTime);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.AutoWhiteBalance, camSetting.AutoWhiteBalance);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.ShutterSpeed, camSetting.ShutterSpeed);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.PixelFormat, camSetting.PixelFormat);
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.FrameRate, camSetting.FrameRate);

        }

        /// <summary>
        /// Writes FrameRate alone; fps goes to the camera unchanged.
        /// </summary>
        public void SetFrameRate(IIAAravisCamDevice iiaCamDevice, int fps)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.FrameRate, fps);
        }

        /// <summary>
        /// camid must parse as a ushort, 0 to 65535: ushort.Parse throws before the native call for
        /// null, for text that is not a number, or for a value out of that range.
        /// </summary>
        public void StartLiveCapture(IIAAravisCamDevice iiaCamDevice, string camid)
        {
            _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle,
                iiaCamDevice.IImageProvider,
                ushort.Parse(camid)
            );
        }

        /// <summary>
        /// Acts on the same image provider StartLiveCapture used.
        /// </summary>
        public void StopLiveCapture(IIAAravisCamDevice iiaCamDevice)
        {
            _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle,
                iiaCamDevice.IImageProvider
            );
        }

        /// <summary>
        /// Writes ShutterSpeed alone; speedValue goes to the camera unchanged.
        /// </summary>
        public void SetShutterSpeed(IIAAravisCamDevice iiaCamDevice,int speedValue)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, AravisCameraVideoProperty.ShutterSpeed, speedValue);
        }

        /// <summary>
        /// gainType is passed straight through as the property id, so any AravisCameraVideoProperty
        /// value is accepted here, not only the gain ones.
        /// </summary>
        public void SetGain(IIAAravisCamDevice iiaCamDevice,AravisCameraVideoProperty gainType, int gainValue)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.AravisCamera_SetCameraVideoProperty(_camDeviceHandle, aravisCamHandle, gainType, gainValue);
        }

        /// <summary>
        /// Asks the Aravis camera to write one capture to outputPath, with the boolean argument
        /// fixed to false.
        /// </summary>
        public void Capture(IIAAravisCamDevice iiaCamDevice, String outputPath)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            _camDeviceNative.AravisCamera_CaptureToFile(_camDeviceHandle,aravisCamHandle,false,outputPath);
        }

        /// <summary>
        /// Queries the camera through the native call, unlike DeviceInfo, which holds the discovery
        /// result saved at setup.
        /// </summary>
        public AravisCameraInfo GetCameraInfo(IIAAravisCamDevice iiaCamDevice)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            AravisCameraInfo camInfo = new AravisCameraInfo();

            _camDeviceNative.AravisCamera_GetCameraInfo(_camDeviceHandle, aravisCamHandle, ref camInfo);

            return camInfo;
        }

        ////!キャプチャ範囲設定
        public int SetCaptureRange(IIAAravisCamDevice iiaCamDevice, RmiaCaptureRange captureRange)
        {
            // result is never changed, so this method returns 0 on every path.
            int result = 0;

            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            // The range goes to the Rmia camera, the same object SetupAravisCamDevice gave its
            // initial indices of 1.
            _camDeviceNative.RmiaCamera_SetCaptureRange(_camDeviceHandle ,iiaCamDevice.IRmiaCamera, captureRange);

            return result;
        }

        ////!キャプチャ範囲取得
        public int GetCaptureRange(IIAAravisCamDevice iiaCamDevice, ref RmiaCaptureRange captureRange)
        {
            // result is never changed, so this method returns 0 on every path.
            int result = 0;

            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            // captureRange is overwritten by reference with the Rmia camera's current range.
            _camDeviceNative.RmiaCamera_GetCaptureRange(_camDeviceHandle, iiaCamDevice.IRmiaCamera, ref captureRange);

            return result;
        }

        /// <summary>
        /// selectorValue goes to the UserSetSelector property unchanged; no range check is made
        /// here.
        /// </summary>
        public void SetUserSetSelector(IIAAravisCamDevice iiaCamDevice, int selectorValue)
        {
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.AravisCamera_SetCameraVideoProperty(
                _camDeviceHandle,
                aravisCamHandle, 
                AravisCameraVideoProperty.UserSetSelector,
                selectorValue);
        }

        /// <summary>
        /// Sets the camera image direction.
        /// </summary>
        /// <param name="iiaCamDevice">The IIA camera device.</param>
        /// <param name="flipType">Type of the flip.</param>
        /// <param name="rotationType">Type of the rotation.</param>
        public void SetCamImageDirection(IIAAravisCamDevice iiaCamDevice,CamImageFlipTypes flipType,CamImageRotationTypes rotationType)
        {
            // The two enum values are cast to int and sent as two separate property writes, flip
            // first and then rotation.
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            //Flip
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(
                _camDeviceHandle,
                aravisCamHandle,
                AravisCameraVideoProperty.ImageFlipMode,
                (int)flipType);

             //Rotation
            _camDeviceNative.AravisCamera_SetCameraVideoProperty(
                _camDeviceHandle,
                aravisCamHandle,
                AravisCameraVideoProperty.ImageRotationMode,
                (int)rotationType);
        }

        /// <summary>
        /// Sets the color correction mode.
        /// </summary>
        /// <param name="iiaCamDevice">The IIA camera device.</param>
        /// <param name="mode">The color correction mode setting value.(Interlock with SDK)</param>
        public void SetColorCorrectionMode(IIAAravisCamDevice iiaCamDevice, int mode)
        {
            // mode goes to the ColorCorrectionMode property unchanged; no range check is made
            // here.
            IntPtr aravisCamHandle = IntPtr.Zero;
            aravisCamHandle = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.AravisCamera_SetCameraVideoProperty(
                _camDeviceHandle,
                aravisCamHandle,
                AravisCameraVideoProperty.ColorCorrectionMode,
                mode);
        }
    }
}
