/*
 * Creates virtual cameras, each made of a native camera and an image provider bound to a
 * caller-supplied texture receiver. The constructor initialises three native libraries.
 * CreateCamVirtual builds the camera and provider pair. AddOutput connects the provider to a data
 * input, and StartLiveCapture and StopLiveCapture run capture on it. RemoveOutput and
 * ReleaseCamVirtual undo that setup, and Dispose finishes the libraries and leaves the wrappers
 * null.
 */
using System;
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// Creates and drives virtual cameras backed by image providers.
    /// </summary>
    public class CamVirtualControlService
    {
        private IIACamVirtualNative _camVirtualNative;
        private IntPtr _camVirtualHandle;
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;
        private IIAUnityCommunicationNative _unityCommunicationNative;
        private IntPtr _unityCommunicationHandle;

        public CamVirtualControlService()
        {
            _camVirtualNative = new IIACamVirtualNative();
            _imageProviderNative = new IIAImageProviderNative();
            _unityCommunicationNative = new IIAUnityCommunicationNative();

            _camVirtualHandle = _camVirtualNative.InitLibrary();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
            _unityCommunicationHandle = _unityCommunicationNative.InitLibrary();
        }

        /// <summary>
        /// Virtual cameras made by CreateCamVirtual are not released here. Each one is freed only
        /// by ReleaseCamVirtual.
        /// </summary>
        public void Dispose()
        {
            _camVirtualNative.FinishLibrary(_camVirtualHandle);
            _camVirtualNative = null;
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
            _unityCommunicationNative.FinishLibrary(_unityCommunicationHandle);
            _unityCommunicationNative = null;
        }

        public IIACamVirtual CreateCamVirtual(IntPtr textureReceiver, RmiaCaptureRange range)
        {
            // Each call creates a new native camera and a new provider, and both stay allocated
            // until ReleaseCamVirtual is called with the returned object.
            IIACamVirtual iiaCamVirtual = new IIACamVirtual();

            iiaCamVirtual.IRmiaCamera = _camVirtualNative.CreateRmiaCamera(_camVirtualHandle);
            // The camera must be initialised before its capture range is set.
            _camVirtualNative.RmiaCamera_Initialize(_camVirtualHandle, iiaCamVirtual.IRmiaCamera);
            _camVirtualNative.RmiaCamera_SetCaptureRange(_camVirtualHandle, iiaCamVirtual.IRmiaCamera, ref range);

            // The provider is created with no camera and is bound to the texture receiver
            // afterwards through SetCameraIF.
            iiaCamVirtual.IImageProvider = _imageProviderNative.CreateImageProvider(_imageProviderHandle, IntPtr.Zero);
            _imageProviderNative.ImageProvider_Initialize(_imageProviderHandle, iiaCamVirtual.IImageProvider);

            // The receiver pointer is kept on the returned object as well as being handed to the
            // provider in the next call.
            iiaCamVirtual.TextureReceiver = textureReceiver;

            _imageProviderNative.ImageProvider_SetCameraIF(_imageProviderHandle, iiaCamVirtual.IImageProvider, textureReceiver);

            return iiaCamVirtual;
        }

        /// <summary>
        /// Releasing neither stops live capture nor removes outputs. Those steps are done only by
        /// StopLiveCapture and RemoveOutput.
        /// </summary>
        public void ReleaseCamVirtual(IIACamVirtual iiaCamVirtual)
        {
            // The handles are zeroed after release so the same IIACamVirtual is not released twice
            // through them.
            _camVirtualNative.ReleaseRmiaCamera(_camVirtualHandle, iiaCamVirtual.IRmiaCamera);
            iiaCamVirtual.IRmiaCamera = IntPtr.Zero;

            _imageProviderNative.ReleaseImageProvider(_imageProviderHandle, iiaCamVirtual.IImageProvider);
            iiaCamVirtual.IImageProvider = IntPtr.Zero;
        }

        /// <summary>
        /// Detaching needs the same pIAvDataInput pointer to be passed to RemoveOutput.
        /// </summary>
        public void AddOutput(IIACamVirtual iiaCamVirtual, IntPtr pIAvDataInput)
        {
            _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, iiaCamVirtual.IImageProvider, pIAvDataInput);
        }

        public void RemoveOutput(IIACamVirtual iiaCamVirtual, IntPtr pIAvDataInput)
        {
            _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, iiaCamVirtual.IImageProvider, pIAvDataInput);
        }

        /// <summary>
        /// For example, camid "3" starts the provider with stream number 3.
        /// </summary>
        public void StartLiveCapture(IIACamVirtual iiaCamVirtual, string camid)
        {
            // camid must be a decimal number from 0 to 65535, otherwise UInt16.Parse throws.
            _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, iiaCamVirtual.IImageProvider, UInt16.Parse(camid));
        }

        /// <summary>
        /// Stops capture only. Any output added with AddOutput stays attached until RemoveOutput is
        /// called.
        /// </summary>
        public void StopLiveCapture(IIACamVirtual iiaCamVirtual)
        {
            _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, iiaCamVirtual.IImageProvider);
        }
    }
}
