/*
 * Sets up a native simple viewer that shows one camera stream. The constructor initialises four
 * native libraries and keeps each handle for later calls. Initialize creates the viewer and sets
 * its render parameters. A caller then attaches an image provider with AddOutput and calls Start,
 * and later reverses this with Stop and RemoveOutput. Dispose releases the viewer and finishes all
 * four libraries.
 */
using System;
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// Shows a single camera stream in a native simple viewer.
    /// </summary>
    public class CamSimpleViewService
    {
        private IIAVideoRenderNative _videoRenderNative;
        private IntPtr _videoRenderHandle;
        private IIACamDeviceNative _camDeviceNative;
        private IntPtr _camDeviceHandle;
        private IIACamVirtualNative _camVirtualNative;
        private IntPtr _camVirtualHandle;
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;
        /// <summary>
        /// Zero until Initialize creates the viewer. Start, Stop, AddOutput, RemoveOutput and
        /// Dispose all pass this pointer to native code, so Initialize must run before any of them.
        /// </summary>
        private IntPtr _iRmiaSimpleViewer;
        private ViewerVideoParam _videoParam;
        private IIACamObject _camObject;

        public CamSimpleViewService()
        {
            _videoRenderNative = new IIAVideoRenderNative();
            _videoRenderHandle = _videoRenderNative.InitLibrary();
            _camDeviceNative = new IIACamDeviceNative();
            _camDeviceHandle = _camDeviceNative.InitLibrary();
            _camVirtualNative = new IIACamVirtualNative();
            _camVirtualHandle = _camVirtualNative.InitLibrary();
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// Each call creates a new viewer and stores it in _iRmiaSimpleViewer, replacing the
        /// pointer held before.
        /// </summary>
        public void Initialize(ViewerVideoParam videoParam, IIACamObject camObject)
        {
            _videoParam = videoParam;
            _camObject = camObject;

            _iRmiaSimpleViewer = _videoRenderNative.CreateRmiaSimpleViewer(_videoRenderHandle);
            // This viewer always renders exactly one stream.
            UInt16 streamCount = 1;
            _videoRenderNative.RmiaSimpleViewer_SetRenderParam(_videoRenderHandle, _iRmiaSimpleViewer, ref videoParam, streamCount);
        }

        /// <summary>
        /// Only starts rendering. Frames reach the viewer only from a provider that has been
        /// attached through AddOutput.
        /// </summary>
        public void Start()
        {

            _videoRenderNative.RmiaSimpleViewer_Start(_videoRenderHandle, _iRmiaSimpleViewer);
        }

        public void AddOutput(IntPtr iImageProvider)
        {
            // AddOutput and RemoveOutput attach the viewer to a provider; Start and Stop do not do
            // this themselves.
            _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, iImageProvider, _iRmiaSimpleViewer);
        }

        public void RemoveOutput(IntPtr iImageProvider)
        {
            _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, iImageProvider, _iRmiaSimpleViewer);
        }

        /// <summary>
        /// Stop leaves any attached provider in place. Detaching is done only by RemoveOutput,
        /// which takes the same provider pointer that AddOutput was given.
        /// </summary>
        public void Stop()
        {
            _videoRenderNative.RmiaSimpleViewer_Stop(_videoRenderHandle, _iRmiaSimpleViewer);
        }

        
        /// <summary>
        /// Dispose neither stops the viewer nor detaches providers. The native wrappers are set to
        /// null here, so any method called on this object afterwards throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            // The viewer is released before the render library is finished, since it belongs to
            // that library.
            _videoRenderNative.ReleaseRmiaSimpleViewer(_videoRenderHandle, _iRmiaSimpleViewer);
            // Zeroed so the field no longer holds the pointer of the released viewer.
            _iRmiaSimpleViewer = IntPtr.Zero;

            _videoRenderNative.FinishLibrary(_videoRenderHandle);
            _videoRenderNative = null;
            _camDeviceNative.FinishLibrary(_camDeviceHandle);
            _camDeviceNative = null;
            _camVirtualNative.FinishLibrary(_camVirtualHandle);
            _camVirtualNative = null;
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }
    }
}
