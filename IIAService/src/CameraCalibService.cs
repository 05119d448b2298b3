/*
 * Runs native camera auto exposure for one Aravis or Nikon camera and lets another caller cut the
 * run short through a shared flag. The constructor initialises three native libraries and Dispose
 * finishes them. ExecuteAutoExposure creates an exposure object for the camera type, attaches it
 * as an image-provider output and starts it with the camera operator. It then polls until the
 * status is 2 or cancellation is requested, stops and detaches the object, reads its last error,
 * releases it and throws if that error is negative. CancelAutoExposure only sets the flag that the
 * polling loop reads.
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;
using System.Threading;

namespace LorviZa.Service
{
    public class CameraCalibService
    {
        private IIAAutoAdjustNative _autoAdjustNative;
        private IntPtr _autoAdjustHandle;
        private IIACamDeviceNative _camDeviceNative;
        private IntPtr _camDeviceHandle;
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;

        /// <summary>
        /// Set by CancelAutoExposure, read on every poll and reset to false once polling ends.
        /// </summary>
        private bool _stopThread;

        private const int UNKNOWN = -1;
        private const int ARAVIS = 0;
        private const int NIKON = 1;

        public CameraCalibService()
        {
            _autoAdjustNative = new IIAAutoAdjustNative();
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();
            _camDeviceNative = new IIACamDeviceNative();
            _camDeviceHandle = _camDeviceNative.InitLibrary();
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// The returned result is a new, empty object; the only effect of this method is raising
        /// the stop flag.
        /// </summary>
        public IIAExposureResult CancelAutoExposure()
        {
            IIAExposureResult result = new IIAExposureResult();

            _stopThread = true;

            return result;
        }

        /// <summary>
        /// Execute automatic exposure
        /// </summary>
        /// <param name="setting">Automatic exposure parameters</param>
        /// <param name="camObject">Camera object</param>
        /// <returns>Automatic exposure results</returns>
        public IIAExposureResult ExecuteAutoExposure(RmiaAutoExposureParam setting, IIACamObject camObject)
        {
            IntPtr iRmiaCamera = IntPtr.Zero;
            IntPtr iRmiaAutoExposure = IntPtr.Zero;
            IntPtr iImageProvider = IntPtr.Zero;
            IIAExposureResult result = new IIAExposureResult();

            IntPtr cameraOperator = IntPtr.Zero;

            // RmiaAutoExposure作成
            if (camObject.AravisCamDevice != null)
            {
                iRmiaAutoExposure = _autoAdjustNative.CreateRmiaAutoExposure_Aravis(_autoAdjustHandle);
                iRmiaCamera = camObject.AravisCamDevice.IRmiaCamera;
                iImageProvider = camObject.AravisCamDevice.IImageProvider;
            }
            else if (camObject.NikonCamDevice != null)
            {
                iRmiaAutoExposure = _autoAdjustNative.CreateRmiaAutoExposure_Nikon(_autoAdjustHandle);
                iRmiaCamera = camObject.NikonCamDevice.IRmiaCamera;
                iImageProvider = camObject.NikonCamDevice.IImageProvider;
            }
            else
            {
                // Don't autoadjust
                return null;
            }

            // The exposure object is attached as an output before the run starts, so it receives
            // frames from the camera's image provider.
            _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, iImageProvider, iRmiaAutoExposure);

            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iRmiaCamera);

            // camera auto exposure
            _autoAdjustNative.RmiaAutoExposure_ExecuteAutoExposure(_autoAdjustHandle, iRmiaAutoExposure, setting, cameraOperator);

            // polling
            for (int i = 0; i < 600; i++)
            {
                // At most 600 polls 500 ms apart, which is about 300 seconds, end the wait. Status
                // 2 or a raised stop flag ends it early. A cancel made before this call also ends
                // it at the first poll.
                if (_autoAdjustNative.RmiaAutoExposure_GetStatus(_autoAdjustHandle, iRmiaAutoExposure) == 2 || _stopThread)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
            }
            // Cleared so that a cancel of this run does not abort the next one.
            _stopThread = false;
            _autoAdjustNative.RmiaAutoExposure_StopAutoExposure(_autoAdjustHandle, iRmiaAutoExposure);
            _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, iImageProvider, iRmiaAutoExposure);

            // The error is read from the exposure object before it is released.
            uint lastError = _autoAdjustNative.RmiaAutoExposure_GetLastError(_autoAdjustHandle, iRmiaAutoExposure);

            _autoAdjustNative.ReleaseRmiaAutoExposure(_autoAdjustHandle, iRmiaAutoExposure);

            // The uint is reinterpreted as int, so any code with the top bit set, such as
            // 0x80000001, counts as an error and is wrapped in an IIAAutoAdjustException.
            if ((int)lastError < 0)
            {
                List<uint> errors = new List<uint>();
                errors.Add(lastError);
                throw new IIAAutoAdjustException("CameraAutoExposure error.", errors);
            }

            return result;
        }

        /// <summary>
        /// Finishes all three libraries and nulls their wrappers, so any later call on this
        /// instance, including a second Dispose, throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            _autoAdjustNative.FinishLibrary(_autoAdjustHandle);
            _autoAdjustNative = null;
            _camDeviceNative.FinishLibrary(_camDeviceHandle);
            _camDeviceNative = null;
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }
    }
}
