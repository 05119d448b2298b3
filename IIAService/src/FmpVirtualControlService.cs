/*
 * Wraps three native libraries (FMP device, image provider and projector device) to build virtual
 * FMP devices, choose what each output renders, and send warp, blend, mask and camera-link
 * settings. The constructor opens each library and keeps its handle, and Dispose finishes all
 * three. Nearly every method passes a stored handle, together with an output's ImageRender or
 * projector pointer, to the matching native call. SetupFmpVirtual creates a device with one output
 * object per requested index, and ReleaseFmpVirtual frees the outputs and then the device.
 * Test-pattern names are resolved to image files under the working directory and handed to the
 * renderer, while some display calls go through a new PjVirtualControlService or
 * ContentInfoPlayService on each call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviZa.Service
{
    /// <summary>
    /// Class representing the FMP virtual control service
    /// </summary>
    public class FmpVirtualControlService
    {
        /// <summary>
        /// FMP device library wrapper, always used together with _fmpDeviceLibHandle; Dispose sets
        /// it to null.
        /// </summary>
        private IIAFmpDeviceNative _iiaFmpDeviceNative;
        /// <summary>
        /// Projector device wrapper; Dispose treats it being non-null as the sign that none of the
        /// three libraries has been finished yet.
        /// </summary>
        private IIAPjDeviceNative _pjDeviceNative = null;
        /// <summary>
        /// Handle from _pjDeviceNative.InitLibrary, used only by the test-pattern and geometry-mode
        /// list queries.
        /// </summary>
        private IntPtr _pjDeviceHandle = IntPtr.Zero;
        /// <summary>
        /// Image provider wrapper used for every rendering call made on an output's own
        /// ImageRender.
        /// </summary>
        private IIAImageProviderNative _imageProviderNative;
        /// <summary>
        /// Handle from _imageProviderNative.InitLibrary, passed with every _imageProviderNative
        /// call in this class.
        /// </summary>
        private IntPtr _imageProviderHandle = IntPtr.Zero;
        /// <summary>
        /// Handle from _iiaFmpDeviceNative.InitLibrary, passed with every FMP device call,
        /// including setup, release and CGI upload.
        /// </summary>
        private IntPtr _fmpDeviceLibHandle = IntPtr.Zero;


        /// <summary>
        /// Initialization
        /// </summary>
        public FmpVirtualControlService()
        {
            // The FMP device library is opened first and its handle kept for the whole life of
            // this object, because every later FMP call needs it.
            _iiaFmpDeviceNative = new IIAFmpDeviceNative();
            _fmpDeviceLibHandle = _iiaFmpDeviceNative.InitLibrary();

            _imageProviderNative = new IIAImageProviderNative();
            // The image provider handle opened here serves the rendering methods below;
            // SetColorImage, SetUserContent and ReleaseFmpVirtual open their own separate
            // instances.
            _imageProviderHandle = _imageProviderNative.InitLibrary();

            _pjDeviceNative = new IIAPjDeviceNative();
            // The projector device library is opened last; Dispose tests this wrapper to decide
            // whether teardown is still pending.
            _pjDeviceHandle = _pjDeviceNative.InitLibrary();
        }

        /// <summary>
        /// clean up
        /// </summary>
        public void Dispose()
        {
            // Only _pjDeviceNative is tested, but all three libraries are finished inside the
            // block. Because each wrapper is set to null afterwards, a second Dispose call does
            // nothing, and any other method called after Dispose dereferences a null wrapper.
            if (_pjDeviceNative != null)
            {
                // Each library is finished with the same handle its InitLibrary returned in the
                // constructor, and its wrapper is then cleared.
                _iiaFmpDeviceNative.FinishLibrary(_fmpDeviceLibHandle);
                _iiaFmpDeviceNative = null;

                _imageProviderNative.FinishLibrary(_imageProviderHandle);
                _imageProviderNative = null;

                _pjDeviceNative.FinishLibrary(_pjDeviceHandle);
                _pjDeviceNative = null;
            }
        }

        /// <summary>
        /// Generate a virtual FMP device from device information list
        /// </summary>
        /// <param name="shDeviceInfoNum">Number of devices</param>
        /// <param name="pFmpAddressList">Device information list</param>
        /// <param name="sNtcUserID">PJLink Secure connection authentication user ID </param>
        /// <param name="sNtcPassword">IP Control CGI server password</param>
        /// <param name="sPjlPassword">PJLink authentication password</param>
        /// <returns>Generated virtual FMP device</returns>
        public IIAFmpVirtual SetupFmpVirtual(Int16 shDeviceInfoNum, VisualDeviceInfo[] pFmpAddressList,
                                                 string sNtcUserID, string sNtcPassword, string sPjlPassword)
        {
            // set XML
            string xmlDirectry = @".\CommandXML";
            // The command XML directory is relative, so it resolves against the process working
            // directory; it is set before SetupFmpDevice creates the device.
            _iiaFmpDeviceNative.SetXmlDirectry(_fmpDeviceLibHandle, xmlDirectry);

            var iiaFmpVirtual = new IIAFmpVirtual();
            // The native setup gets the full address list and the three credentials and returns
            // the device pointer, which is kept on the new wrapper object.
            iiaFmpVirtual.IFmpVirtual = _iiaFmpDeviceNative.SetupFmpDevice(_fmpDeviceLibHandle, shDeviceInfoNum,
                                                                               pFmpAddressList, sNtcUserID,
                                                                               sNtcPassword, sPjlPassword);

            VisualDeviceInfo deviceInfo = new VisualDeviceInfo();
            // The device info is filled by reference from the device just created and then copied
            // onto the wrapper, so callers can read it without another native call.
            _iiaFmpDeviceNative.FmpDevice_GetDeviceInfo(_fmpDeviceLibHandle, iiaFmpVirtual.IFmpVirtual, ref deviceInfo);
            iiaFmpVirtual.DeviceInfo = deviceInfo;

            // getting the FMP device output
            for (Int16 deviceInfoNumIdx = 0; deviceInfoNumIdx < shDeviceInfoNum; deviceInfoNumIdx++)
            {
                var iiaFmpOutput = new IIAFmpVirtualOutput();
                // One output is fetched for each index from 0 to shDeviceInfoNum - 1, so the
                // output list matches the requested count and order; a zero or negative count
                // leaves the list empty.
                iiaFmpOutput.IFmpVirtualOutput = _iiaFmpDeviceNative.FmpDevice_GetOutput(_fmpDeviceLibHandle,
                                                                                            iiaFmpVirtual.IFmpVirtual,
                                                                                            deviceInfoNumIdx);
                iiaFmpVirtual.IFmpVirtualOutputList.Add(iiaFmpOutput);
            }

            // The native device and output pointers held by the returned object are freed by
            // ReleaseFmpVirtual.
            return iiaFmpVirtual;
        }

        /// <summary>
        /// Free virtual FMP devices
        /// </summary>
        /// <param name="iiaFmpVirtual">Virtual FMP device</param>
        public void ReleaseFmpVirtual(IIAFmpVirtual iiaFmpVirtual)
        {
            // A null argument makes the call do nothing.
            if (iiaFmpVirtual != null)
            {
                // A separate image provider instance is opened just to release the renders and is
                // finished at the end; the instance held in _imageProviderHandle is not used here.
                IIAImageProviderNative imagProvideNative = new IIAImageProviderNative();
                IntPtr hIIA = imagProvideNative.InitLibrary();
                foreach (var fmpOutput in iiaFmpVirtual.IFmpVirtualOutputList)
                {
                    // For each output the image render is released before the FMP output itself,
                    // and both pointers are then set to zero so the wrapper keeps no freed handle.
                    imagProvideNative.ReleaseImageRender(hIIA, fmpOutput.ImageRender);
                    fmpOutput.ImageRender = IntPtr.Zero;

                    _iiaFmpDeviceNative.ReleaseFmpOutput(_fmpDeviceLibHandle, fmpOutput.IFmpVirtualOutput);
                    fmpOutput.IFmpVirtualOutput = IntPtr.Zero;
                }

                // The device is released only after all of its outputs, and its pointer is then
                // set to zero.
                _iiaFmpDeviceNative.ReleaseFmpDevice(_fmpDeviceLibHandle, iiaFmpVirtual.IFmpVirtual);
                iiaFmpVirtual.IFmpVirtual = IntPtr.Zero;
                imagProvideNative.FinishLibrary(hIIA);
            }
        }

        /// <summary>
        /// Set the calibration mode
        /// </summary>
        /// <param name="iiaFmpVirtualOutout">Virtual FMP device output object</param>
        /// <param name="bEnable">ON/OFF</param>
        public void SetCalibMode(IIAFmpVirtualOutput iiaFmpVirtualOutout, bool bEnable, IntPtr hWnd, AvPlayVideoParam playVideoParam, AudioFormat audioFormat)
        {
            // A new ContentInfoPlayService is created on each call and initialised with
            // ScreenSizeMode.IIASS_KEEP and the given video and audio settings.
            var contentProviderService = new ContentInfoPlayService();
            contentProviderService.Initialize((uint)ScreenSizeMode.IIASS_KEEP, playVideoParam, audioFormat);

            // The output's projector texture sender is registered with the new service once that
            // service has been initialised.
            contentProviderService.RegistTexture(iiaFmpVirtualOutout.IIAPjVirtual.TextureSender);
        }

        /// <summary>
        /// Display a solid color image
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="pColor">Color setting information</param>
        public void SetColorImage(IIAFmpVirtualOutput iiaFmpVirtualOutput, RmiaColorRGB pColor)
        {
            //Generate a solid color image
            var bitmap = new Bitmap(1920, 1080);
            // The bitmap is always 1920 by 1080, whatever the output resolution; it is first
            // cleared to transparent and then filled completely.
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Transparent);
                // The brush colour takes A, R, G and B from pColor in that order, so pColor's
                // alpha decides how opaque the fill is.
                var brush = new SolidBrush(Color.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B));
                graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
            }

            // Save in current directory
            var strPath = Environment.CurrentDirectory;
            // The working directory is created if it is missing, because the bitmap is written
            // there next.
            if (!Directory.Exists(strPath))
            {
                var di = new DirectoryInfo(strPath);
                di.Create();
            }
            // The file name never changes, so each call overwrites the ColorImage.bmp left by the
            // previous call.
            var strFile = "\\ColorImage.bmp";
            // The path is built by plain concatenation: working directory plus "\ColorImage.bmp".
            bitmap.Save(strPath + strFile, ImageFormat.Bmp);

            // Image source settings
            var iiaImageProvider = new IIAImageProviderNative();
            IntPtr hIIAImage = IntPtr.Zero;
            // A fresh image provider instance is opened for this call, apart from the one held in
            // _imageProviderHandle.
            hIIAImage = iiaImageProvider.InitLibrary();
            ImageContentInfo imageInfo = new ImageContentInfo();
            imageInfo.szFilePath = strPath + strFile;
            // The saved bitmap's full path is set on the projector-side ImageRender of the output,
            // not on the output's own ImageRender.
            iiaImageProvider.ImageRender_SetImageFile(hIIAImage, iiaFmpVirtualOutput.IIAPjVirtual.ImageRender, ref imageInfo);
        }

        /// <summary>
        /// test-pattern display from the device
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        public void SetDGColorPattern(IIAFmpVirtualOutput iiaFmpVirtualOutput)
        {
            // The pattern name is always "Color", which is also the name SetDG3chPattern picks for
            // GDTP_COLOR.
            var valueSet = new IIAPjCmdValueSet();
            valueSet.valueName = "Color";
            var pjService = new PjVirtualControlService();
            // The request goes to PjVirtualControlService.SetTestPattern for the output's
            // projector object, with false as its third argument.
            pjService.SetTestPattern(iiaFmpVirtualOutput.IIAPjVirtual, valueSet, false);
        }

        /// <summary>
        ///  DG device test pattern display
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="colorType">Device test pattern</param>
        public void SetDG3chPattern(IIAFmpVirtualOutput iiaFmpVirtualOutput, int colorType)
        {
            // colorType is cast to GridDetectTestPatternIdx. Each listed value sends its own enum
            // name, except GDTP_COLOR, which sends "Color". Any other value, including the
            // gray-code indices, leaves valueName as a new IIAPjCmdValueSet holds it.
            var valueSet = new IIAPjCmdValueSet();
            switch ((GridDetectTestPatternIdx)colorType)
            {
                case GridDetectTestPatternIdx.GDTP_OFF:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_OFF);
                    break;
                case GridDetectTestPatternIdx.GDTP_RED:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_RED);
                    break;
                case GridDetectTestPatternIdx.GDTP_GREEN:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_GREEN);
                    break;
                case GridDetectTestPatternIdx.GDTP_BLUE:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_BLUE);
                    break;
                case GridDetectTestPatternIdx.GDTP_RED_INV:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_RED_INV);
                    break;
                case GridDetectTestPatternIdx.GDTP_GREEN_INV:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_GREEN_INV);
                    break;
                case GridDetectTestPatternIdx.GDTP_BLUE_INV:
                    valueSet.valueName = nameof(GridDetectTestPatternIdx.GDTP_BLUE_INV);
                    break;
                case GridDetectTestPatternIdx.GDTP_COLOR:
                    valueSet.valueName = "Color";
                    break;
            }
            // The chosen name is sent through PjVirtualControlService.SetTestPattern for the
            // projector object, not through this class's SetTestPattern.
            var pjService = new PjVirtualControlService();
            pjService.SetTestPattern(iiaFmpVirtualOutput.IIAPjVirtual, valueSet, false);
        }


        /// <summary>
        /// User content display from the device
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="dwContentID">User content ID</param>
        /// <param name="folderPath">Target folder path</param>
        public void SetUserContent(IIAFmpVirtualOutput iiaFmpVirtualOutput, UInt32 dwContentID, string folderPath)
        {
            var valueSet = new IIAPjCmdValueSet();
            var pjService = new PjVirtualControlService();
            // The OFF content ID is handled by sending the "OFF" test pattern through
            // PjVirtualControlService and returning early, so no image render is changed.
            if (dwContentID == (uint)USER_CONTENT_ID.USER_CONTENT_ID_OFF)
            {
                valueSet.valueName = "OFF";
                pjService.SetTestPattern(iiaFmpVirtualOutput.IIAPjVirtual, valueSet, false);
                return;
            }

            // image provider
            IIAImageProviderNative iiaImageProvider = new IIAImageProviderNative();
            IntPtr hIIAImage = IntPtr.Zero;
            // For any other ID, a new image provider instance is opened for this call.
            hIIAImage = iiaImageProvider.InitLibrary();
            // The projector's ImageRender is first bound to its TextureSender, and only then is
            // the image file set on it.
            iiaImageProvider.ImageRender_SetRenderIF(hIIAImage, iiaFmpVirtualOutput.IIAPjVirtual.ImageRender, iiaFmpVirtualOutput.IIAPjVirtual.TextureSender);

            // content
            var imageInfo = new ImageContentInfo();
            // folderPath is used as given, without the working-directory prefix that
            // SetTestPattern adds.
            imageInfo.szFilePath = folderPath;
            iiaImageProvider.ImageRender_SetImageFile(hIIAImage, iiaFmpVirtualOutput.IIAPjVirtual.ImageRender, ref imageInfo);
        }

        /// <summary>
        /// Get a list of test patterns that can be set
        /// </summary>
        /// <param name="iiaFmpVirtual">Virtual FMP device</param>
        /// <returns>Test Pattern list</returns>
        public List<IIAPjCmdValueSet> GetTestPatternList(IIAFmpVirtual iiaFmpVirtual)
        {
            // Starts with room for 50 entries; the native call writes the real count into listnum.
            var valueSetList = new List<IIAPjCmdValueSet>();
            uint iListNumberMax = 50;
            IIAPjCmdValueSet[] valueSet = new IIAPjCmdValueSet[iListNumberMax];
            uint listnum = 0;
            // The list is read from the projector of the first output only, so the device must
            // have at least one output or the index throws ArgumentOutOfRangeException.
            _pjDeviceNative.PjCmdExecute_GetTestPatternList(_pjDeviceHandle, iiaFmpVirtual.IFmpVirtualOutputList[0].IIAPjVirtual.IRmiaProjector, iListNumberMax, valueSet, ref listnum);
            // When the count exceeds the buffer, for example 63 patterns against 50 slots, the
            // array is reallocated to 63 and the query is repeated so that every entry fits.
            if (listnum > iListNumberMax)
            {
                iListNumberMax = listnum;
                valueSet = new IIAPjCmdValueSet[iListNumberMax];
                _pjDeviceNative.PjCmdExecute_GetTestPatternList(_pjDeviceHandle, iiaFmpVirtual.IFmpVirtualOutputList[0].IIAPjVirtual.IRmiaProjector, iListNumberMax, valueSet, ref listnum);
            }

            // Only the first listnum slots are copied into the returned list; any unused slots in
            // the array are left out.
            for (int i = 0; i < listnum; ++i)
            {
                valueSetList.Add(valueSet[i]);
            }
            return valueSetList;
        }

        /// <summary>
        /// test-pattern display from the device
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">ast Virtual FMP device output object</param>
        /// <param name="valueSet">Test pattern id</param>
        /// <param name="graycodes">Gray code type, if 40, use 40 sheets of gray code</param>
        /// <param name="isSync">sync flag</param>
        public void SetTestPattern(IIAFmpVirtualOutput iiaFmpVirtualOutput, IIAPjCmdValueSet valueSet, int graycodes = 0, bool isSync = false)
        {
            // Returns without rendering when the output has no projector object or that object's
            // ImageRender is zero. All rendering below uses the output's own ImageRender.
            if (iiaFmpVirtualOutput.IIAPjVirtual == null)
            {
                return;
            }

            if (iiaFmpVirtualOutput.IIAPjVirtual.ImageRender == IntPtr.Zero)
            {
                return;
            }

            // resoName picks the per-resolution folder for the grid-detect patterns; imageDir
            // picks the file suffix for the frame, cross-hatch and default images.
            var resoName = "4K";
            //content info
            var imageInfo = new ImageContentInfo();
            // Every relative path from the table below is prefixed with this working directory.
            var currentDirPath = Environment.CurrentDirectory;

            // Video format
            VideoFormat videoFormat = new VideoFormat();
            videoFormat.FrameStruct = VideoFrameStruct.FrmSt_Progressive;
            // The format uses the output's own size; 30000/1001 gives about 29.97 progressive
            // frames per second.
            videoFormat.Resolution.Width = iiaFmpVirtualOutput.Width;
            videoFormat.Resolution.Height = iiaFmpVirtualOutput.Height;
            videoFormat.FrameRate.Frame = 30000;
            videoFormat.FrameRate.Scale = 1001;

            // test pattern image name
            string imageDir;
            // Matching either dimension is enough: 4096x2160 counts as 4KUHD because its height
            // matches, and 1920x1200 counts as FullHD because its width matches. Every branch sets
            // 16:9, and any size that matches neither test also falls back to FullHD.
            if (iiaFmpVirtualOutput.Width == 3840 || iiaFmpVirtualOutput.Height == 2160)
            {
                imageDir = "_4k";
                videoFormat.AspectRatio.X = 16;
                videoFormat.AspectRatio.Y = 9;
                resoName = "4KUHD";
            }
            else if (iiaFmpVirtualOutput.Width == 1920 || iiaFmpVirtualOutput.Height == 1080)
            {
                imageDir = "_169";
                videoFormat.AspectRatio.X = 16;
                videoFormat.AspectRatio.Y = 9;
                resoName = "FullHD";
            }
            else
            {
                imageDir = "_169";
                videoFormat.AspectRatio.X = 16;
                videoFormat.AspectRatio.Y = 9;
                resoName = "FullHD";
            }

            // graycodes picks the gray-code folder: 40 selects graycodes40, and any other value
            // selects graycodes20.
            string folder = "\\graycodes20";
            if (graycodes == 40)
            {
                folder = "\\graycodes40";
            }

            // Maps pattern names to paths relative to the working directory. The keys are fixed
            // colour names, "Color" and GridDetectTestPatternIdx names. The table is rebuilt on
            // every call, so the "Color" entry follows the current output size. Example:
            // GDTP_POSI_3 on a 3840x2160 output with graycodes 40 gives
            // \PIC\4KUHD\graycodes40\Gray_Posi_03.png.
            var dicPatternPath = new Dictionary<string, string>
            {
                    {"White", @"\PIC\white.png"},
                    {"Black", @"\PIC\black.png"},
                    {"Red",  @"\PIC\red.png"},
                    {"Green", @"\PIC\green.png"},
                    {"Blue", @"\PIC\blu.png"},
                    {"Cyan", @"\PIC\cyan.png"},
                    {"Magenta",  @"\PIC\magenta.png"},
                    {"Yellow", @"\PIC\yellow.png"},
                    { "16:9/4:3", $"\\PIC\\screensspectframe{imageDir}.png"},
                    { "Cross Hatch", $"\\PIC\\crosshatchwhite{imageDir}.png"},
                    { "FMP series Default", $"\\PIC\\fmpseriesdefalut{imageDir}.png"},
                    {"Color", GetColorPatternFilePath(valueSet.valueName, iiaFmpVirtualOutput.Width, iiaFmpVirtualOutput.Height)},
                    {nameof(GridDetectTestPatternIdx.GDTP_OFF), @"\PIC\black.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_RED),  $"\\PIC\\{resoName}\\R_Posi.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_GREEN), $"\\PIC\\{resoName}\\G_Posi.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_BLUE), $"\\PIC\\{resoName}\\B_Posi.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_RED_INV), $"\\PIC\\{resoName}\\R_Nega.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_GREEN_INV), $"\\PIC\\{resoName}\\G_Nega.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_BLUE_INV), $"\\PIC\\{resoName}\\B_Nega.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_1), $"\\PIC\\{resoName}{folder}\\Gray_Posi_01.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_1), $"\\PIC\\{resoName}{folder}\\Gray_Nega_01.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_2), $"\\PIC\\{resoName}{folder}\\Gray_Posi_02.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_2), $"\\PIC\\{resoName}{folder}\\Gray_Nega_02.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_3), $"\\PIC\\{resoName}{folder}\\Gray_Posi_03.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_3), $"\\PIC\\{resoName}{folder}\\Gray_Nega_03.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_4), $"\\PIC\\{resoName}{folder}\\Gray_Posi_04.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_4), $"\\PIC\\{resoName}{folder}\\Gray_Nega_04.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_5), $"\\PIC\\{resoName}{folder}\\Gray_Posi_05.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_5), $"\\PIC\\{resoName}{folder}\\Gray_Nega_05.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_6), $"\\PIC\\{resoName}{folder}\\Gray_Posi_06.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_6), $"\\PIC\\{resoName}{folder}\\Gray_Nega_06.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_7), $"\\PIC\\{resoName}{folder}\\Gray_Posi_07.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_7), $"\\PIC\\{resoName}{folder}\\Gray_Nega_07.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_8), $"\\PIC\\{resoName}{folder}\\Gray_Posi_08.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_8), $"\\PIC\\{resoName}{folder}\\Gray_Nega_08.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_9), $"\\PIC\\{resoName}{folder}\\Gray_Posi_09.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_9), $"\\PIC\\{resoName}{folder}\\Gray_Nega_09.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_10), $"\\PIC\\{resoName}{folder}\\Gray_Posi_10.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_10), $"\\PIC\\{resoName}{folder}\\Gray_Nega_10.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_11), $"\\PIC\\{resoName}{folder}\\Gray_Posi_11.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_11), $"\\PIC\\{resoName}{folder}\\Gray_Nega_11.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_12), $"\\PIC\\{resoName}{folder}\\Gray_Posi_12.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_12), $"\\PIC\\{resoName}{folder}\\Gray_Nega_12.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_13), $"\\PIC\\{resoName}{folder}\\Gray_Posi_13.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_13), $"\\PIC\\{resoName}{folder}\\Gray_Nega_13.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_14), $"\\PIC\\{resoName}{folder}\\Gray_Posi_14.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_14), $"\\PIC\\{resoName}{folder}\\Gray_Nega_14.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_15), $"\\PIC\\{resoName}{folder}\\Gray_Posi_15.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_15), $"\\PIC\\{resoName}{folder}\\Gray_Nega_15.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_16), $"\\PIC\\{resoName}{folder}\\Gray_Posi_16.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_16), $"\\PIC\\{resoName}{folder}\\Gray_Nega_16.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_17), $"\\PIC\\{resoName}{folder}\\Gray_Posi_17.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_17), $"\\PIC\\{resoName}{folder}\\Gray_Nega_17.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_18), $"\\PIC\\{resoName}{folder}\\Gray_Posi_18.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_18), $"\\PIC\\{resoName}{folder}\\Gray_Nega_18.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_19), $"\\PIC\\{resoName}{folder}\\Gray_Posi_19.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_19), $"\\PIC\\{resoName}{folder}\\Gray_Nega_19.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_20), $"\\PIC\\{resoName}{folder}\\Gray_Posi_20.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_20), $"\\PIC\\{resoName}{folder}\\Gray_Nega_20.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_21), $"\\PIC\\{resoName}{folder}\\Gray_Posi_21.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_21), $"\\PIC\\{resoName}{folder}\\Gray_Nega_21.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_22), $"\\PIC\\{resoName}{folder}\\Gray_Posi_22.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_22), $"\\PIC\\{resoName}{folder}\\Gray_Nega_22.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_23), $"\\PIC\\{resoName}{folder}\\Gray_Posi_23.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_23), $"\\PIC\\{resoName}{folder}\\Gray_Nega_23.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI_24), $"\\PIC\\{resoName}{folder}\\Gray_Posi_24.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA_24), $"\\PIC\\{resoName}{folder}\\Gray_Nega_24.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_POSI), $"\\PIC\\{resoName}{folder}\\Gray_Posi.png"},
                    {nameof(GridDetectTestPatternIdx.GDTP_NEGA), $"\\PIC\\{resoName}{folder}\\Gray_Nega.png"},
            };

            // valueName must not be null, because Dictionary.ContainsKey throws on a null key.
            if (dicPatternPath.ContainsKey(valueSet.valueName))
            {
                // A known name becomes the working directory plus the relative path from the
                // table.
                imageInfo.szFilePath = currentDirPath + dicPatternPath[valueSet.valueName];
            }
            else
            {
                // Any name not in the table is used unchanged as the file path, so a full path
                // passed in valueName is loaded directly.
                imageInfo.szFilePath = valueSet.valueName;
            }

            // Rendering is started with the computed format before the source mode and image file
            // are set.
            _imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, iiaFmpVirtualOutput.ImageRender, ref videoFormat);

            //Off is set in the image source instead of setting it as test pattern
            if (valueSet.valueName != "OFF")
            {
                // "OFF" here is the literal name and differs from the GDTP_OFF key; GDTP_OFF maps
                // to black.png and is loaded as an ordinary image file.
                _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaFmpVirtualOutput.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_IMAGEFILE);

                // for calibration, sync 3D external trigger
                if (isSync && !iiaFmpVirtualOutput.Is3dBindingProjectorHide)
                {
                    // The synchronised file call is used only when isSync is true and the output
                    // is not flagged Is3dBindingProjectorHide; in every other case the plain call
                    // is used.
                    _imageProviderNative.ImageRender_SetImageFileSync(_imageProviderHandle, iiaFmpVirtualOutput.ImageRender, ref imageInfo);
                }
                else
                {
                    _imageProviderNative.ImageRender_SetImageFile(_imageProviderHandle, iiaFmpVirtualOutput.ImageRender, ref imageInfo);
                }
            }
            else
            {
                // Image source Set to OFF
                _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaFmpVirtualOutput.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_BLACKFILE);
            }

            // IIA loop wait
            System.Threading.Thread.Sleep(100);

        }

        /// <summary>
        /// Get a list of geometry modes that can be set
        /// </summary>
        /// <param name="iiaFmpVirtual">Virtual FMP device</param>
        /// <returns>Geometry mode list</returns>
        public List<IIAPjCmdValueSet> GetGeometoryModeList(IIAFmpVirtual iiaFmpVirtual)
        {
            // Follows the same steps as GetTestPatternList but starts with 20 slots: query, grow
            // the array to the reported count and query again if needed, then copy listnum
            // entries. It also reads only the first output's projector.
            var valueSetList = new List<IIAPjCmdValueSet>();
            UInt32 iListNumberMax = 20;
            IIAPjCmdValueSet[] valueSet = new IIAPjCmdValueSet[iListNumberMax];
            UInt32 listnum = 0;
            _pjDeviceNative.PjCmdExecute_GetGeometoryModeList(_pjDeviceHandle, iiaFmpVirtual.IFmpVirtualOutputList[0].IIAPjVirtual.IRmiaProjector, iListNumberMax, valueSet, ref listnum);
            if (listnum > iListNumberMax)
            {
                iListNumberMax = listnum;
                valueSet = new IIAPjCmdValueSet[iListNumberMax];
                _pjDeviceNative.PjCmdExecute_GetGeometoryModeList(_pjDeviceHandle, iiaFmpVirtual.IFmpVirtualOutputList[0].IIAPjVirtual.IRmiaProjector, iListNumberMax, valueSet, ref listnum);
            }

            for (int i = 0; i < listnum; ++i)
            {
                valueSetList.Add(valueSet[i]);
            }
            return valueSetList;
        }

        /// <summary>
        /// Register a Warp file to RAM
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="phIRenderSetting">Render Setting handle</param>
        public void WriteWarpData(IIAFmpVirtualOutput iiaFmpVirtualOutput, IntPtr phIRenderSetting)
        {
            // A new PjVirtualControlService writes the warp data for the output's projector
            // object, using the given render setting handle.
            var pjService = new PjVirtualControlService();
            pjService.WriteWarpDataRAM(iiaFmpVirtualOutput.IIAPjVirtual, phIRenderSetting);
        }

        /// <summary>
        /// Register a Mask file to RAM
        ///
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="phIRenderSetting">Render Setting handle</param>
        public void WriteMaskData(IIAFmpVirtualOutput iiaFmpVirtualOutput, IntPtr phIRenderSetting)
        {
            // A new PjVirtualControlService writes the mask data for the output's projector
            // object, using the given render setting handle.
            var pjService = new PjVirtualControlService();
            pjService.WriteMaskData(iiaFmpVirtualOutput.IIAPjVirtual, phIRenderSetting);
        }

        /// <summary>
        /// Register a Edge Blend file to RAM
        /// </summary>
        /// <param name="iiaFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="phIRenderSetting">Render Setting handle</param>
        public void WriteEdgeBlendData(IIAFmpVirtualOutput iiaFmpVirtualOutput, IntPtr phIRenderSetting)
        {
            // A new PjVirtualControlService writes the edge blend data for the output's projector
            // object, using the given render setting handle.
            var pjService = new PjVirtualControlService();
            pjService.WriteEdgeBlendData(iiaFmpVirtualOutput.IIAPjVirtual, phIRenderSetting);
        }

        /// <summary>
        /// Upload Warp, Edge Blend or Mask for a single device
        /// </summary>
        /// <param name="iiaFmpOutput">Server FMP device output object</param>
        /// <param name="iiaFmpCgiContent">Object containing cgi data</param>
        public void Upload(IIAFmpVirtualOutput iiaFmpOutput, IIAFmpCgiContent iiaFmpCgiContent)
        {
            // A native CGI content object is created for each upload, and its pointer is stored on
            // the caller's object.
            IntPtr IFmpCgiContent = _iiaFmpDeviceNative.CreateFmpCgiContent(_fmpDeviceLibHandle);
            iiaFmpCgiContent.IFmpCgiContent = IFmpCgiContent;

            // Each data item is appended in list order, with its DataType cast to int and its byte
            // length passed as the size.
            for (Int16 cgiDataNumIdx = 0; cgiDataNumIdx < iiaFmpCgiContent.FmpCgiDataList.Count; cgiDataNumIdx++)
            {
                int dataSize = iiaFmpCgiContent.FmpCgiDataList[cgiDataNumIdx].Data.Length;
                _iiaFmpDeviceNative.FmpCgiContent_AddData(_fmpDeviceLibHandle, IFmpCgiContent, (int)iiaFmpCgiContent.FmpCgiDataList[cgiDataNumIdx].DataType,
                                                            iiaFmpCgiContent.FmpCgiDataList[cgiDataNumIdx].Data, (uint)dataSize);
            }

            // The upload targets this output's FMP pointer. The content object is released right
            // after it, within this same call, so the content never outlives Upload.
            _iiaFmpDeviceNative.FmpCgiExecute_Upload(_fmpDeviceLibHandle, iiaFmpOutput.IFmpVirtualOutput, iiaFmpCgiContent.IFmpCgiContent);

            // FmpCgiの解放
            _iiaFmpDeviceNative.ReleaseFmpCgiContent(_fmpDeviceLibHandle, iiaFmpCgiContent.IFmpCgiContent);
        }

        /// <summary>
        ///  Execute importing the OBJ file
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="filePath">OBJ file path</param>
        /// <returns>0:normal, other: error</returns>
        public int ImportObjFile(IIAFmpVirtualOutput iiaFmpOutput, string filePath)
        {
            var retCode = 0;
            // The OBJ file is imported as a warp mesh. The method returns 0 in every case, because
            // nothing from the native call is written to retCode.
            _imageProviderNative.ImageRender_ImportObjFile(_imageProviderHandle, iiaFmpOutput.ImageRender, filePath, (int)OBJ_WARP_TYPE.OBJ_WARP_TYPE_WARPMESH);
            return retCode;
        }

        /// <summary>
        ///  Execute importing the Blend PNG file
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="filePath">Blend PNG file path</param>
        /// <returns>0:normal, other: error </returns>
        public int ImportBlendPngFile(IIAFmpVirtualOutput iiaFmpOutput, string filePath)
        {
            var retCode = 0;
            // Loads the blend PNG into the output's own ImageRender; the method returns 0 in every
            // case.
            _imageProviderNative.ImageRender_ImportBlendPngFile(_imageProviderHandle, iiaFmpOutput.ImageRender, filePath);
            return retCode;
        }

        /// <summary>
        ///  Execute importing the Mask PNG file
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="filePath">Mask PNG file path</param>
        /// <returns>0:normal, other: error </returns>
        public int ImportMaskPngFile(IIAFmpVirtualOutput iiaFmpOutput, string filePath)
        {
            var retCode = 0;
            // Loads the mask PNG into the output's own ImageRender; the method returns 0 in every
            // case.
            _imageProviderNative.ImageRender_ImportMaskPngFile(_imageProviderHandle, iiaFmpOutput.ImageRender, filePath);
            return retCode;
        }

        /// <summary>
        ///  Execute setting the geometry mode
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="mode">Geometry mode</param>
        /// <returns>0:normal, other: error</returns>
        public int SetGeometryMode(IIAFmpVirtualOutput iiaFmpOutput, int mode)
        {
            var retCode = 0;
            // mode is passed to the renderer unchecked; the method returns 0 in every case.
            _imageProviderNative.ImageRender_SetGeometryMode(_imageProviderHandle, iiaFmpOutput.ImageRender, mode);
            return retCode;
        }

        /// <summary>
        ///  Execute setting the blend mode
        /// </summary>
        /// <param name="iiaFmpOutput">FMP Server FMP device output objectdevice output object</param>
        /// <param name="mode">blend mode</param>
        /// <returns>0:normal, other: error</returns>
        public int SetBlendMode(IIAFmpVirtualOutput iiaFmpOutput, int mode)
        {
            var retCode = 0;
            // mode is passed to the renderer unchecked; the method returns 0 in every case.
            _imageProviderNative.ImageRender_SetBlendMode(_imageProviderHandle, iiaFmpOutput.ImageRender, mode);
            return retCode;
        }

        /// <summary>
        ///  Execute setting the mask mode
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="mode">mask mode</param>
        /// <returns>0:normal, other: error</returns>
        public int SetMaskingMode(IIAFmpVirtualOutput iiaFmpOutput, int mode)
        {
            var retCode = 0;
            // mode is passed to the renderer unchecked; the method returns 0 in every case.
            _imageProviderNative.ImageRender_SetMaskingMode(_imageProviderHandle, iiaFmpOutput.ImageRender, mode);
            return retCode;
        }

        /// <summary>
        ///  Execute name display setting process
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="mode">display setting</param>
        /// <param name="deviceName">device name </param>
        /// <param name="bgColor">background color</param>
        /// <returns>0:normal, other: error</returns>
        public int ShowName(IIAFmpVirtualOutput iiaFmpOutput, int mode, string deviceName, int bgColor)
        {
            var retCode = 0;
            // mode, deviceName and bgColor all go to the renderer unchanged; the method returns 0
            // in every case.
            _imageProviderNative.ImageRender_ShowName(_imageProviderHandle, iiaFmpOutput.ImageRender,
                                                            mode, deviceName, bgColor);
            return retCode;
        }

        /// <summary>
        ///  Start rendering
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <returns>0:normal, other: error</returns>
        public int StartRendering(IIAFmpVirtualOutput iIAFmpVirtualOutput)
        {
            var retCode = 0;
            // Video format
            VideoFormat videoFormat = new VideoFormat();
            // Builds the same 29.97 fps progressive format as SetTestPattern from the output's
            // size, but always with a 16:9 aspect ratio.
            videoFormat.FrameStruct = VideoFrameStruct.FrmSt_Progressive;
            videoFormat.Resolution.Width = iIAFmpVirtualOutput.Width;
            videoFormat.Resolution.Height = iIAFmpVirtualOutput.Height;
            videoFormat.FrameRate.Frame = 30000;
            videoFormat.FrameRate.Scale = 1001;
            videoFormat.AspectRatio.X = 16;
            videoFormat.AspectRatio.Y = 9;
            // The source is switched to the black file before rendering starts. After that, one
            // SendVideoFrame call is made with 0 and a null data pointer.
            _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iIAFmpVirtualOutput.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_BLACKFILE);
            _imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, iIAFmpVirtualOutput.ImageRender, ref videoFormat);
            _imageProviderNative.ImageRender_SendVideoFrame(_imageProviderHandle, iIAFmpVirtualOutput.ImageRender, 0, IntPtr.Zero);
            return retCode;
        }

        /// <summary>
        ///  Stop rendering
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <returns>0:normal, other: error</returns>
        public int StopRendering(IIAFmpVirtualOutput iIAFmpVirtualOutput)
        {
            var retCode = 0;
            // Stops the output's ImageRender; StartRendering or SetTestPattern starts it again.
            _imageProviderNative.ImageRender_StopRendering(_imageProviderHandle, iIAFmpVirtualOutput.ImageRender);
            return retCode;
        }

        /// <summary>
        /// Grid display setting(for camera link)
        /// </summary>
        /// <param name="iIAFmpVirtualOutput">FMP device output object</param>
        /// <param name="valueSet">Command value set</param>
        /// <param name="cursor">Camera link cursors</param>
        /// <param name="num">Number of cursors</param>
        public void SetDispCursorCameraLink(IIAFmpVirtualOutput iIAFmpVirtualOutput, IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, uint num)
        {
            // The parameter is one hex string: an eight-digit zero flag and a two-digit count,
            // then 18 characters per cursor. Each cursor adds on/off and grid number (two digits
            // each), X and Y (four digits each), and R, G and B (two digits each). Example: one
            // cursor with on 1, grid 3, X 100, Y 200 and colour 255,0,0 gives 00000000 01 01 03
            // 0064 00C8 FF 00 00.
            StringBuilder sb = new StringBuilder();

            //flag
            sb.Append(string.Format("{0:X8}", 0));

            //Number of cameralink Cursor 
            sb.Append(string.Format("{0:X2}", num));

            // num must not exceed cursor.Length, or the indexing throws. The format widths are
            // minimums, so a value too large for its field makes the string longer instead of
            // being cut.
            for (int i = 0; i < num; ++i)
            {
                //cursor 
                sb.Append(string.Format("{0:X2}", cursor[i].isOnOff));
                sb.Append(string.Format("{0:X2}", cursor[i].gridNo));
                sb.Append(string.Format("{0:X4}", cursor[i].positionX));
                sb.Append(string.Format("{0:X4}", cursor[i].positionY));
                sb.Append(string.Format("{0:X2}", cursor[i].colorR));
                sb.Append(string.Format("{0:X2}", cursor[i].colorG));
                sb.Append(string.Format("{0:X2}", cursor[i].colorB));
            }
            //Sets if grid display is on or off.
            SendCommand(iIAFmpVirtualOutput, "CAMERA LINK - Grid display", sb.ToString());
        }

        /// <summary>
        /// Setup the RGB of the Panel Outer Frame Image (for camera link)
        /// </summary>
        /// <param name="iIAFmpVirtualOutput">Virtual FMP device output object</param>
        /// <param name="valueSet">Selected GridBackground object</param>
        /// <param name="gridRgbColor">直前に送信したRGBの値</param>
        public void SetPanelOuterFrameCameraLink(IIAFmpVirtualOutput iIAFmpVirtualOutput, IIAPjCmdValueSet valueSet, uint gridRgbColor)
        {
            // The parameter is valueIdx as two hex digits followed by gridRgbColor as eight; for
            // valueIdx 1 and colour 0x00FF8000 this gives "0100FF8000".
            StringBuilder sb = new StringBuilder();

            //flag
            sb.Append(string.Format("{0:X2}", valueSet.valueIdx));
            // gridRgbColor is written as a full eight-digit hex value, so all 32 bits of it are
            // sent.
            sb.Append(string.Format("{0:X8}", gridRgbColor));
            //Sets the panel outer frame display.
            SendCommand(iIAFmpVirtualOutput, "CAMERA LINK - DISPLAY OF PANEL OUTER FRAME", sb.ToString());
        }


        /// <summary>
        ///  Only send the control command to FMP device
        /// </summary>
        /// <param name="iiaFmpOutput">FMP device output object</param>
        /// <param name="commandName">Command name</param>
        /// <param name="paramBuffer">Parameter</param>
        /// <returns>0:normal, other: error</returns>
        public int SendCommand(IIAFmpVirtualOutput iIAFmpVirtualOutput, string commandName, string paramBuffer)
        {
            var retCode = 0;
            // Sends the named command and its parameter string to the output's own ImageRender;
            // the method returns 0 in every case.
            _imageProviderNative.ImageRender_SendCommand(_imageProviderHandle, iIAFmpVirtualOutput.ImageRender, commandName, paramBuffer);
            return retCode;
        }

        /// <summary>
        /// Return color pattern save path
        /// </summary>
        /// <param name="testPattern">Test Pattern image name</param>
        /// <param name="width">image width</param>
        /// <param name="height">image height</param>
        /// <returns>File path of test pattern</returns>
        private string GetColorPatternFilePath(string testPattern, int width, int height)
        {
            // default save file
            var filePath = @"\PIC\grid.png";

            // resolution save dictionary
            var dicResolutionColorPatternPath = new Dictionary<string, string>
            {
                    { "3840_2400", "\\PIC\\4K\\Color_4K.png"},
                    { "3840_2160", "\\PIC\\4KUHD\\Color_4KUHD.png"},
                    { "4096_2160", "\\PIC\\DCI4K\\Color_DCI4K.png"},
                    { "1400_1050", "\\PIC\\SXGA\\Color_SXGA+.png"},
                    { "1920_1200", "\\PIC\\WUXGA\\Color_WUXGA.png"},
            };

            // resolution key
            var key = string.Format("{0}_{1}", width, height);

            // if exists, update the path save
            if (dicResolutionColorPatternPath.ContainsKey(key))
            {
                // The key is "width_height". For example, 1920x1200 gives "1920_1200" and the
                // WUXGA path, while 1920x1080 has no entry and keeps \PIC\grid.png. These paths
                // are relative, and SetTestPattern adds the working directory in front of them.
                filePath = dicResolutionColorPatternPath[key];
            }

            return filePath;
        }
    }
}
