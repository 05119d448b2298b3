/*
 * Drives a virtual LED display through a native image-provider library. The constructor opens the
 * library and keeps its handle. SetupDevice creates an image render, initializes it and binds it
 * to a caller's texture sender, and the other methods then act on that render. Test patterns are
 * chosen by name from a fixed table and mapped to image files under the current directory.
 * Rendering uses the video format that GetVideoFormat builds from the device's resolution. Dispose
 * nulls the native wrapper, so ReleasePjDevice and the rendering calls must come before it.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
    /// <summary>
    /// バーチャルLEDディスプレイのコントロールサービスクラス. Renders test patterns, the device
    /// name and OBJ warp into the Unity texture of a virtual LED display through
    /// IIAImageProvider.dll, in the way PjVirtualControlService does for virtual projectors.
    /// </summary>
    public class LedDisplayVirtualControlService
    {
        /// <summary>
        /// The render size of a virtual LED display. No LED model data is read here, so every
        /// display renders at this size.
        /// </summary>
        private const int RENDER_WIDTH = 1920;
        /// <summary>
        /// Together with RENDER_WIDTH this gives 1920x1080, which is 16:9 and so agrees with the
        /// fixed aspect ratio that GetVideoFormat writes.
        /// </summary>
        private const int RENDER_HEIGHT = 1080;

        /// <summary>
        /// テストパターン名と画像ファイル (relative to the current directory, as in
        /// PjVirtualControlService). The list order gives each pattern's valueIdx.
        /// </summary>
        private static readonly string[,] _testPatterns = new string[,]
        {
            { "White", "\\PIC\\white.png" },
            { "Black", "\\PIC\\black.png" },
            { "Red", "\\PIC\\red.png" },
            { "Green", "\\PIC\\green.png" },
            { "Blue", "\\PIC\\blu.png" },
            { "Cyan", "\\PIC\\cyan.png" },
            { "Magenta", "\\PIC\\magenta.png" },
            { "Yellow", "\\PIC\\yellow.png" },
            { "Cross Hatch", "\\PIC\\crosshatchwhite_169.png" },
        };

        /// <summary>
        /// Set to null by Dispose; any method that reaches the native wrapper after that throws a
        /// NullReferenceException.
        /// </summary>
        private IIAImageProviderNative _imageProviderNative;
        /// <summary>
        /// Library handle from InitLibrary; it is the first argument of every native call here and
        /// is handed back to FinishLibrary.
        /// </summary>
        private IntPtr _imageProviderHandle;

        public LedDisplayVirtualControlService()
        {
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        public void Dispose()
        {
            // The null check turns a second Dispose into a no-op instead of finishing the library
            // twice.
            if (_imageProviderNative != null)
            {
                _imageProviderNative.FinishLibrary(_imageProviderHandle);
                _imageProviderNative = null;
            }
        }

        /// <summary>
        /// LEDディスプレイデバイスのセットアップ: an image render bound to the texture sender.
        /// </summary>
        public IIALedDisplayVirtual SetupDevice(string modelName, IntPtr texureSender)
        {
            IIALedDisplayVirtual iiaVirDevice = new IIALedDisplayVirtual();

            // Create, Initialize and SetRenderIF run in this order on the handle returned here, so
            // the render is set up before it is bound to the texture sender.
            IntPtr imageRender = _imageProviderNative.CreateImageRender(_imageProviderHandle);
            _imageProviderNative.ImageRender_Initialize(_imageProviderHandle, imageRender);
            _imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, imageRender, texureSender);
            // The device keeps both handles because SetTestPattern rebinds the render to the same
            // texture sender on each call.
            iiaVirDevice.ImageRender = imageRender;
            iiaVirDevice.TextureSender = texureSender;
            iiaVirDevice.ResolutionWidth = RENDER_WIDTH;
            iiaVirDevice.ResolutionHeight = RENDER_HEIGHT;
            return iiaVirDevice;
        }

        /// <summary>
        /// LEDディスプレイデバイスの解放
        /// </summary>
        public void ReleasePjDevice(IIALedDisplayVirtual iiaVirDevice)
        {
            // A null device is ignored. The render handle is zeroed after release so the device
            // object no longer refers to the released render.
            if (iiaVirDevice != null)
            {
                _imageProviderNative.ReleaseImageRender(_imageProviderHandle, iiaVirDevice.ImageRender);
                iiaVirDevice.ImageRender = IntPtr.Zero;
            }
        }

        /// <summary>
        /// テストパターン一覧の取得
        /// </summary>
        public List<IIAPjCmdValueSet> GetTestPatternList(IIALedDisplayVirtual iiaVirDevice)
        {
            List<IIAPjCmdValueSet> list = new List<IIAPjCmdValueSet>();
            for (int i = 0; i < _testPatterns.GetLength(0); i++)
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                // valueIdx is the table row: White is 0 and Cross Hatch is 8. qValue stays empty
                // because SetTestPattern matches on valueName only.
                valueSet.valueIdx = i;
                valueSet.valueName = _testPatterns[i, 0];
                valueSet.qValue = "";
                list.Add(valueSet);
            }
            return list;
        }

        /// <summary>
        /// テストパターンの設定. "OFF" shows black; a name not in the list is taken as an image path.
        /// </summary>
        public void SetTestPattern(IIALedDisplayVirtual iiaVirDevice, IIAPjCmdValueSet valueSet, bool isSync = false)
        {
            // Each call rebinds the render to the device's texture sender and starts rendering
            // with the current video format before it chooses a source.
            _imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);
            VideoFormat vFormat = GetVideoFormat(iiaVirDevice);
            _imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, iiaVirDevice.ImageRender, ref vFormat);

            // "OFF" switches to the black source and returns before any file path is built.
            if (valueSet.valueName == "OFF")
            {
                _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_BLACKFILE);
                return;
            }

            ImageContentInfo imageContentInfo = new ImageContentInfo();
            // The name itself is the default path, and a table match below replaces it. For
            // example, "Blue" becomes Environment.CurrentDirectory + "\PIC\blu.png", while
            // "D:\img\a.png" is passed on unchanged.
            imageContentInfo.szFilePath = valueSet.valueName;
            for (int i = 0; i < _testPatterns.GetLength(0); i++)
            {
                // == is an exact, case-sensitive comparison, so "white" finds no row and is sent
                // as a file path.
                if (_testPatterns[i, 0] == valueSet.valueName)
                {
                    imageContentInfo.szFilePath = Environment.CurrentDirectory + _testPatterns[i, 1];
                    break;
                }
            }

            _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_IMAGEFILE);
            // When isSync is true the file is set with ImageRender_SetImageFileSync. Otherwise it
            // is set with ImageRender_SetImageFile.
            if (isSync)
            {
                _imageProviderNative.ImageRender_SetImageFileSync(_imageProviderHandle, iiaVirDevice.ImageRender, ref imageContentInfo);
            }
            else
            {
                _imageProviderNative.ImageRender_SetImageFile(_imageProviderHandle, iiaVirDevice.ImageRender, ref imageContentInfo);
            }
        }

        /// <summary>
        /// OBJファイルの取り込み
        /// </summary>
        /// <returns>処理成功で0</returns>
        public int ImportObjFile(IIALedDisplayVirtual iiaVirDevice, string filePath)
        {
            // ret is set before the native call and is not changed by it. This method, and
            // ShowName, StartRendering and StopRendering in the same way, return 0 on every path
            // that does not throw.
            int ret = (int)Result.PANA_IIA_OK;
            _imageProviderNative.ImageRender_ImportObjFile(_imageProviderHandle, iiaVirDevice.ImageRender, filePath, (int)OBJ_WARP_TYPE.OBJ_WARP_TYPE_WARPMESH);
            return ret;
        }

        /// <summary>
        /// デバイス名の表示 (mode 0 hides it)
        /// </summary>
        /// <returns>処理成功で0</returns>
        public int ShowName(IIALedDisplayVirtual iiaVirDevice, int mode, string deviceName, int bgColor)
        {
            int ret = (int)Result.PANA_IIA_OK;
            _imageProviderNative.ImageRender_ShowName(_imageProviderHandle, iiaVirDevice.ImageRender, mode, deviceName, bgColor);
            return ret;
        }

        /// <summary>
        /// 画像レンダリング開始 (black until a pattern is set)
        /// </summary>
        /// <returns>処理成功で0</returns>
        public int StartRendering(IIALedDisplayVirtual iiaVirDevice)
        {
            int ret = (int)Result.PANA_IIA_OK;
            VideoFormat vFormat = GetVideoFormat(iiaVirDevice);
            // Here the source mode is set before rendering starts. SetTestPattern does the reverse
            // and starts rendering first.
            _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_BLACKFILE);
            _imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, iiaVirDevice.ImageRender, ref vFormat);
            return ret;
        }

        /// <summary>
        /// 画像レンダリング停止
        /// </summary>
        /// <returns>処理成功で0</returns>
        public int StopRendering(IIALedDisplayVirtual iiaVirDevice)
        {
            int ret = (int)Result.PANA_IIA_OK;
            _imageProviderNative.ImageRender_StopRendering(_imageProviderHandle, iiaVirDevice.ImageRender);
            return ret;
        }

        /// <summary>
        /// Progressive, 30000/1001 fps, at the display's size with a 16:9 aspect.
        /// </summary>
        private static VideoFormat GetVideoFormat(IIALedDisplayVirtual iiaVirDevice)
        {
            // The width and height come from the device, which SetupDevice sets to 1920x1080. The
            // frame rate of 30000/1001 works out to about 29.97 frames per second.
            VideoFormat vFormat = new VideoFormat();
            vFormat.FrameStruct = VideoFrameStruct.FrmSt_Progressive;
            vFormat.Resolution.Width = (int)iiaVirDevice.ResolutionWidth;
            vFormat.Resolution.Height = (int)iiaVirDevice.ResolutionHeight;
            vFormat.FrameRate.Frame = 30000;
            vFormat.FrameRate.Scale = 1001;
            vFormat.AspectRatio.X = 16;
            vFormat.AspectRatio.Y = 9;
            return vFormat;
        }
    }
}
