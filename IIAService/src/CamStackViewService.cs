/*
 * Renders several camera streams in one native simple viewer. Initialize copies the camera list,
 * creates the viewer and sizes it with one stream per camera. Start attaches each camera's image
 * provider to the viewer and then starts rendering; Stop reverses both steps in the opposite
 * order. The three Updata methods locate a camera's stream by its position in the copied list.
 * Because of that, callers must pass the same objects that were handed to Initialize.
 */
using System;
using System.Collections.Generic;
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// Shows several camera streams in one viewer, each stream numbered by its position in the
    /// camera list.
    /// </summary>
    public class CamStackViewService
    {
        private IIAVideoRenderNative _videoRenderNative;
        private IntPtr _videoRenderHandle;
        private IIACamDeviceNative _camDeviceNative;
        private IntPtr _camDeviceHandle;
        private IIACamVirtualNative _camVirtualNative;
        private IntPtr _camVirtualHandle;
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;
        private IntPtr _iRmiaSimpleViewer;
        private ViewerVideoParam _videoParam;
        /// <summary>
        /// The order of this list fixes the stream numbers: the first camera is stream 0 and the
        /// second is stream 1. Lookups use List.IndexOf, which relies on default equality; that is
        /// reference equality unless IIACamObject overrides Equals.
        /// </summary>
        private List<IIACamObject> _camObjectList;

        public CamStackViewService()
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

        public void Initialize(ViewerVideoParam videoParam, List<IIACamObject> camObjectList)
        {
            _videoParam = videoParam;
            // The list is copied so later changes to the caller's list do not shift stream
            // indices.
            _camObjectList = new List<IIACamObject>();
            _camObjectList.AddRange(camObjectList);

            _iRmiaSimpleViewer = _videoRenderNative.CreateRmiaSimpleViewer(_videoRenderHandle);
            // The stream count must match the list size, because the update methods address
            // streams by list index.
            UInt16 streamCount = (UInt16)_camObjectList.Count;
            _videoRenderNative.RmiaSimpleViewer_SetRenderParam(_videoRenderHandle, _iRmiaSimpleViewer, ref videoParam, streamCount);
        }

        /// <summary>
        /// The provider is chosen in the order Aravis, then Nikon, then virtual, and Stop uses the
        /// same order. Every camera is attached before RmiaSimpleViewer_Start is called.
        /// </summary>
        public void Start()
        {
            foreach(var camObject in _camObjectList)
            {
                if(camObject.AravisCamDevice != null)
                {
                    _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, camObject.AravisCamDevice.IImageProvider, _iRmiaSimpleViewer);
                }
                else if (camObject.NikonCamDevice != null)
                {
                    _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, camObject.NikonCamDevice.IImageProvider, _iRmiaSimpleViewer);
                }
                else
                {
                    // A camera with neither device is treated as virtual; a null CamVirtual throws
                    // here.
                    _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, camObject.CamVirtual.IImageProvider, _iRmiaSimpleViewer);
                }
            }

            _videoRenderNative.RmiaSimpleViewer_Start(_videoRenderHandle, _iRmiaSimpleViewer);
        }

        /// <summary>
        /// Looks up the camera's stream index, copies the texture and mapping points into arrays of
        /// MapWidth * MapHeight elements, and passes both arrays to the viewer for that stream.
        /// </summary>
        public void UpdataMapping(IIACamObject camObject, IIAMappingInfo mappingInfo)
        {
            // A camera not in the list gives -1, which the UInt16 cast turns into 65535.
            int count = _camObjectList.IndexOf(camObject);

            // Arrays are sized MapWidth * MapHeight; a source with more points than that throws
            // when copied.
            AvOglPos[] TexturePos = new AvOglPos[mappingInfo.MapWidth * mappingInfo.MapHeight];
            // A source shorter than the array leaves the remaining slots at their default values.
            // For example, 10 points for a 4 x 3 map fills 10 of 12 slots, and the last 2 stay
            // default.
            int index = 0;
            foreach(AvOglPos val in mappingInfo.TexturePos)
            {
                TexturePos[index] = val;
                index++;
            }

            // Uses the same size rule as TexturePos, so both arrays have the length that MapWidth
            // and MapHeight describe.
            AvOglPos3D[] MappingPos = new AvOglPos3D[mappingInfo.MapWidth * mappingInfo.MapHeight];
            index = 0;
            foreach (AvOglPos3D val in mappingInfo.MappingPos)
            {
                MappingPos[index] = val;
                index++;
            }

            // Here count is the stream index, not a number of items. For the third camera in the
            // list its value is 2.
            _videoRenderNative.RmiaSimpleViewer_UpdateStreammapping(_videoRenderHandle, _iRmiaSimpleViewer, (UInt16)count, mappingInfo.MapWidth, mappingInfo.MapHeight, TexturePos, MappingPos);
        }

        /// <summary>
        /// The alpha value is passed on unchanged; no range is enforced here. The stream index
        /// comes from the list position, the same as in UpdataMapping.
        /// </summary>
        public void UpdataAlphaVal(IIACamObject camObject, float alpha)
        {
            int count = _camObjectList.IndexOf(camObject);

            _videoRenderNative.RmiaSimpleViewer_UpdateStreamAlphaVal(_videoRenderHandle, _iRmiaSimpleViewer, (UInt16)count, alpha);
        }

        public void UpdataMatrix(IIACamObject camObject, IIAMatrixInfo matrixInfo)
        {
            int count = _camObjectList.IndexOf(camObject);
            // The model matrix is passed as a fixed 4x4 array of 16 floats.
            float[] matrixArray = new float[16];
            // A ModelMatrix with more than 16 values throws IndexOutOfRangeException. With fewer
            // values, the remaining entries stay 0.
            int index = 0;
            foreach(float val in matrixInfo.ModelMatrix)
            {
                matrixArray[index] = val;
                index++;
            }
            _videoRenderNative.RmiaSimpleViewer_UpdateStreamMatrix(_videoRenderHandle, _iRmiaSimpleViewer, (UInt16)count, matrixArray);
        }


        public void Stop()
        {
            // The viewer is stopped before its inputs are removed, so it no longer renders while
            // providers are detached.
            _videoRenderNative.RmiaSimpleViewer_Stop(_videoRenderHandle, _iRmiaSimpleViewer);
            // Each camera is detached using the same device choice as Start, so each provider is
            // removed from the viewer it was added to.
            foreach (var camObject in _camObjectList)
            {
                if (camObject.AravisCamDevice != null)
                {
                    _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObject.AravisCamDevice.IImageProvider, _iRmiaSimpleViewer);
                }
                else if (camObject.NikonCamDevice != null)
                {
                    _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObject.NikonCamDevice.IImageProvider, _iRmiaSimpleViewer);
                }
                else
                {
                    // As in Start, a camera with neither device and a null CamVirtual throws here.
                    _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObject.CamVirtual.IImageProvider, _iRmiaSimpleViewer);
                }
            }
        }

        /// <summary>
        /// Dispose does not call Stop. Providers attached by Start are detached only when Stop
        /// runs.
        /// </summary>
        public void Dispose()
        {
            _videoRenderNative.ReleaseRmiaSimpleViewer(_videoRenderHandle, _iRmiaSimpleViewer);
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
