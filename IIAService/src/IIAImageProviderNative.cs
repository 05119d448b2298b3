/*
 * Wraps the exports of IIAImageProvider.dll as public instance methods, each passing its arguments
 * unchanged to a matching cdecl P/Invoke declaration. A caller first gets a library handle from
 * InitLibrary and passes it as the first argument of every other call. Handles returned by
 * CreateImageProvider, CreateImageRender or CreateOnSiteImageRender become the second argument of
 * the calls for that object. The class keeps no per-instance state; its only shared state is the
 * static IsDebugUnity flag, which suppresses a single render call. No result or handle is checked
 * here, so a zero IntPtr reaches the native side as given.
 */
using System;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    /// <summary>
    /// Has no instance fields, so every instance behaves the same and all calls reach the same
    /// loaded native library. No method takes a lock or guards against concurrent or repeated
    /// calls.
    /// </summary>
    public class IIAImageProviderNative
    {
        /// <summary>
        /// Static, so it is shared by all instances, and false by default. Only
        /// ImageRender_SetRenderIF reads it. When it is true, that call returns without reaching
        /// the native library, while every other render call still goes through.
        /// </summary>
        public static bool IsDebugUnity;

        #region SDK導入

        /// <summary>
        /// Every import names the same DLL and uses Cdecl, so the caller cleans up the stack. The
        /// DLL is resolved on the first call to any of these imports, so a missing file surfaces
        /// there as DllNotFoundException, not when an instance is constructed.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaimgpInitLibrary();

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpFinishLibrary(IntPtr phImageProviderLib);

        /// <summary>
        /// The returned handle is the phImageProvider argument for every ImageProvider_ call and
        /// for ReleaseImageProvider.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaimgpCreateImageProvider(IntPtr phImageProviderLib, IntPtr phRmiaCamera);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_Initialize(IntPtr phImageProviderLib, IntPtr phImageProvider);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_SetCameraIF(IntPtr phImageProviderLib, IntPtr phImageProvider, IntPtr phCameraIF);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_StartLive(IntPtr phImageProviderLib, IntPtr phImageProvider, ushort wStreamID);

        /// <summary>
        /// The same pIAvDataInput value is later passed to RemoveOutput to name the output to
        /// detach.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_AddOutput(IntPtr phImageProviderLib, IntPtr phImageProvider, IntPtr pIAvDataInput);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_RemoveOutput(IntPtr phImageProviderLib, IntPtr phImageProvider, IntPtr pIAvDataInput);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_StopLive(IntPtr phImageProviderLib, IntPtr phImageProvider);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageProvider_Finalize(IntPtr phImageProviderLib, IntPtr phImageProvider);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpReleaseImageProvider(IntPtr phImageProviderLib, IntPtr phImageProvider);

        /// <summary>
        /// Takes only the library handle. The returned handle is the phImageRender argument for
        /// every ImageRender_ call and for ReleaseImageRender.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaimgpCreateImageRender(IntPtr phImageProviderLib);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaimgpCreateOnSiteImageRender(IntPtr phImageProviderLib);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpReleaseImageRender(IntPtr phImageProviderLib, IntPtr phImageRender);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_Initialize(IntPtr phImageProviderLib, IntPtr phImageRender);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetRenderIF(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr phProjectorIF);

        /// <summary>
        /// ref passes a pointer to the caller's VideoFormat and copies any changes the native side
        /// makes back into it on return. The struct's field order and sizes must therefore match
        /// the native definition exactly.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_StartRendering(IntPtr phImageProviderLib, IntPtr phImageRender, ref VideoFormat phVideoFormat);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetSourceMode(IntPtr phImageProviderLib, IntPtr phImageRender, uint dwSrcMode);

        /// <summary>
        /// Has the same signature as the Sync variant below. Both pass ImageContentInfo by
        /// reference, with the same layout requirement as VideoFormat.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetImageFile(IntPtr phImageProviderLib, IntPtr phImageRender, ref ImageContentInfo phImgContent);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetImageFileSync(IntPtr phImageProviderLib, IntPtr phImageRender, ref ImageContentInfo phImgContent);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SendVideoFrame(IntPtr phImageProviderLib, IntPtr phImageRender, ushort wStreamID, IntPtr phIVideoFrame);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SendAudioFrame(IntPtr phImageProviderLib, IntPtr phImageRender, ushort wStreamID, IntPtr phIAudioFrame);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetRenderSetting(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr phIRenderSetting);

        /// <summary>
        /// idx is a ushort, so only indexes 0 to 65535 can be expressed. The status struct is
        /// passed by pointer and copied back after the call.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetEBStatus(IntPtr phImageProviderLib, IntPtr phImageRender, ushort idx, ref ImageProviderEBStatus pEBStatus);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetBmpMask(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoMaskFrame);

        /// <summary>
        /// No CharSet is set, so the path marshals as a null-terminated ANSI string. Characters
        /// outside the system code page may be altered during conversion. The same applies to every
        /// string parameter below.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetBmpMaskByPath(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetLineMask(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoMaskLine);

        /// <summary>
        /// Like SetEBStatus, this pairs a ushort index with a struct passed by reference, here an
        /// ImageProviderLine.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetLineMaskByLine(IntPtr phImageProviderLib, IntPtr phImageRender, ushort idx, ref ImageProviderLine pMaskLine);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetUniformityFlexible(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoUniformFlex);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetUniformityGradient(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoUniformGrad);

        /// <summary>
        /// igeoOption is passed through as a raw int, with no check or mapping on the managed side.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_ImportObjFile(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath, int igeoOption);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_ImportBlendPngFile(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_ImportMaskPngFile(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath);

        /// <summary>
        /// The three mode setters below take plain ints that the wrapper forwards without
        /// validation.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetGeometryMode(IntPtr phImageProviderLib, IntPtr phImageRender, int mode);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetBlendMode(IntPtr phImageProviderLib, IntPtr phImageRender, int mode);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SetMaskingMode(IntPtr phImageProviderLib, IntPtr phImageRender, int mode);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_ShowName(IntPtr phImageProviderLib, IntPtr phImageRender, int mode, string pszDeviceName, int bgColor);

        /// <summary>
        /// Both the command name and the parameter buffer are forwarded as ANSI strings. This layer
        /// neither parses nor formats them.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_SendCommand(IntPtr phImageProviderLib, IntPtr phImageRender, string pszCommandName, string pszParamBuffer);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_StopRendering(IntPtr phImageProviderLib, IntPtr phImageRender);

        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgpImageRender_Finalize(IntPtr phImageProviderLib, IntPtr phImageRender);

        /// <summary>
        /// The three ref uint values are written by the native side. Callers should read them only
        /// after the call returns, then use size to allocate the buffer for
        /// iiaimgp_GetVideoFrameBuffer.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgp_GetVideoFrameSize(IntPtr phImageProviderLib,
            IntPtr pIvideoFrame,
            ref uint width, ref uint height, ref uint size);

        /// <summary>
        /// The byte array is passed as a pointer to its first element, and [Out] makes written
        /// bytes visible to the caller. Its length is not passed, so the native side cannot learn
        /// it from this call, and the caller must allocate at least the size reported by
        /// iiaimgp_GetVideoFrameSize.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgp_GetVideoFrameBuffer(IntPtr phImageProviderLib,
            IntPtr pIvideoFrame,
            [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pbFrameData);

        /// <summary>
        /// Takes the same frame pointer that the size and buffer calls used.
        /// </summary>
        [DllImport("IIAImageProvider.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaimgp_ReleaseVideoFrame(IntPtr phImageProviderLib, IntPtr pIvideoFrame);
        #endregion


        /// <summary>
        /// Returns the library handle that every other method in this class takes as its first
        /// argument.
        /// </summary>
        public IntPtr InitLibrary()
        {
            return iiaimgpInitLibrary();
        }

        /// <summary>
        /// Takes the handle from InitLibrary. The handle's value is passed on as is; nothing here
        /// marks it as finished.
        /// </summary>
        public void FinishLibrary(IntPtr phImageProviderLib)
        {
            iiaimgpFinishLibrary(phImageProviderLib);
        }

        /// <summary>
        /// Forwards the camera handle without checking it, and returns whatever handle the native
        /// call gives back, zero included.
        /// </summary>
        public IntPtr CreateImageProvider(IntPtr phImageProviderLib, IntPtr phRmiaCamera)
        {
            return iiaimgpCreateImageProvider(phImageProviderLib, phRmiaCamera);
        }

        public void ImageProvider_Initialize(IntPtr phImageProviderLib, IntPtr phImageProvider)
        {
            iiaimgpImageProvider_Initialize(phImageProviderLib, phImageProvider);
        }

        public void ImageProvider_SetCameraIF(IntPtr phImageProviderLib, IntPtr phImageProvider, IntPtr phCameraIF)
        {
            iiaimgpImageProvider_SetCameraIF(phImageProviderLib, phImageProvider, phCameraIF);
        }

        /// <summary>
        /// wStreamID is a ushort, so stream IDs range from 0 to 65535. The same ID type is used by
        /// SendVideoFrame and SendAudioFrame.
        /// </summary>
        public void ImageProvider_StartLive(IntPtr phImageProviderLib, IntPtr phImageProvider, ushort wStreamID)
        {
            iiaimgpImageProvider_StartLive(phImageProviderLib, phImageProvider, wStreamID);
        }

        public void ImageProvider_AddOutput(IntPtr phImageProviderLib, IntPtr phImageProvider, IntPtr pIAvDataInput)
        {
            iiaimgpImageProvider_AddOutput(phImageProviderLib, phImageProvider, pIAvDataInput);
        }

        /// <summary>
        /// Identifies the output by pointer value, so it must be the same pIAvDataInput passed to
        /// AddOutput earlier.
        /// </summary>
        public void ImageProvider_RemoveOutput(IntPtr phImageProviderLib, IntPtr phImageProvider, IntPtr pIAvDataInput)
        {
            iiaimgpImageProvider_RemoveOutput(phImageProviderLib, phImageProvider, pIAvDataInput);
        }

        public void ImageProvider_StopLive(IntPtr phImageProviderLib, IntPtr phImageProvider)
        {
            iiaimgpImageProvider_StopLive(phImageProviderLib, phImageProvider);
        }

        public void ImageProvider_Finalize(IntPtr phImageProviderLib, IntPtr phImageProvider)
        {
            iiaimgpImageProvider_Finalize(phImageProviderLib, phImageProvider);
        }

        /// <summary>
        /// Takes the provider handle from CreateImageProvider. Nothing here clears the caller's
        /// copy, so that IntPtr still holds the old value afterwards.
        /// </summary>
        public void ReleaseImageProvider(IntPtr phImageProviderLib, IntPtr phImageProvider)
        {
            iiaimgpReleaseImageProvider(phImageProviderLib, phImageProvider);
        }

        public IntPtr CreateImageRender(IntPtr phImageProviderLib)
        {
            return iiaimgpCreateImageRender(phImageProviderLib);
        }

        /// <summary>
        /// Has the same signature and returns the same kind of handle as CreateImageRender, so both
        /// results feed the same ImageRender_ methods.
        /// </summary>
        public IntPtr CreateOnSiteImageRender(IntPtr phImageProviderLib)
        {
            return iiaimgpCreateOnSiteImageRender(phImageProviderLib);
        }

        public void ReleaseImageRender(IntPtr phImageProviderLib, IntPtr phImageRender)
        {
            iiaimgpReleaseImageRender(phImageProviderLib, phImageRender);
        }

        public void ImageRender_Initialize(IntPtr phImageProviderLib, IntPtr phImageRender)
        {
            iiaimgpImageRender_Initialize(phImageProviderLib, phImageRender);
        }

        /// <summary>
        /// The only method that checks IsDebugUnity. For example, with IsDebugUnity set to true,
        /// calling this does nothing and phProjectorIF is ignored; with the default false, it is
        /// forwarded.
        /// </summary>
        public void ImageRender_SetRenderIF(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr phProjectorIF)
        {
            if (false == IsDebugUnity)
            {
                iiaimgpImageRender_SetRenderIF(phImageProviderLib, phImageRender, phProjectorIF);
            }
        }

        /// <summary>
        /// The ref is passed straight through, so any values the native side writes into
        /// phVideoFormat end up in the caller's variable.
        /// </summary>
        public void ImageRender_StartRendering(IntPtr phImageProviderLib, IntPtr phImageRender, ref VideoFormat phVideoFormat)
        {
            iiaimgpImageRender_StartRendering(phImageProviderLib, phImageRender, ref phVideoFormat);
        }

        public void ImageRender_SetSourceMode(IntPtr phImageProviderLib, IntPtr phImageRender, uint dwSrcMode)
        {
            iiaimgpImageRender_SetSourceMode(phImageProviderLib, phImageRender, dwSrcMode);
        }

        public void ImageRender_SetImageFile(IntPtr phImageProviderLib, IntPtr phImageRender, ref ImageContentInfo phImgContent)
        {
            iiaimgpImageRender_SetImageFile(phImageProviderLib, phImageRender, ref phImgContent);
        }

        /// <summary>
        /// Forwards to a separate export with the same arguments as ImageRender_SetImageFile, so
        /// callers choose between them only by name.
        /// </summary>
        public void ImageRender_SetImageFileSync(IntPtr phImageProviderLib, IntPtr phImageRender, ref ImageContentInfo phImgContent)
        {
            iiaimgpImageRender_SetImageFileSync(phImageProviderLib, phImageRender, ref phImgContent);
        }

        /// <summary>
        /// phIVideoFrame is forwarded as an opaque pointer. The wrapper neither reads it nor
        /// releases it.
        /// </summary>
        public void ImageRender_SendVideoFrame(IntPtr phImageProviderLib, IntPtr phImageRender, ushort wStreamID, IntPtr phIVideoFrame)
        {
            iiaimgpImageRender_SendVideoFrame(phImageProviderLib, phImageRender, wStreamID, phIVideoFrame);
        }

        public void ImageRender_SendAudioFrame(IntPtr phImageProviderLib, IntPtr phImageRender, ushort wStreamID, IntPtr phIAudioFrame)
        {
            iiaimgpImageRender_SendAudioFrame(phImageProviderLib, phImageRender, wStreamID, phIAudioFrame);
        }

        public void ImageRender_SetRenderSetting(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr phIRenderSetting)
        {
            iiaimgpImageRender_SetRenderSetting(phImageProviderLib, phImageRender, phIRenderSetting);
        }

        /// <summary>
        /// The ref struct is forwarded directly, so the caller's ImageProviderEBStatus holds any
        /// values written back after the call.
        /// </summary>
        public void ImageRender_SetEBStatus(IntPtr phImageProviderLib, IntPtr phImageRender, ushort idx, ref ImageProviderEBStatus pEBStatus)
        {
            iiaimgpImageRender_SetEBStatus(phImageProviderLib, phImageRender, idx, ref pEBStatus);
        }

        public void ImageRender_SetBmpMask(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoMaskFrame)
        {
            iiaimgpImageRender_SetBmpMask(phImageProviderLib, phImageRender, pIGeoMaskFrame);
        }

        /// <summary>
        /// The path string is marshaled to ANSI by the import.
        /// </summary>
        public void ImageRender_SetBmpMaskByPath(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath)
        {
            iiaimgpImageRender_SetBmpMaskByPath(phImageProviderLib, phImageRender, pszFilePath);
        }

        public void ImageRender_SetLineMask(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoMaskLine)
        {
            iiaimgpImageRender_SetLineMask(phImageProviderLib, phImageRender, pIGeoMaskLine);
        }

        /// <summary>
        /// Forwards idx and the line struct by reference, with the same 0 to 65535 index range as
        /// SetEBStatus.
        /// </summary>
        public void ImageRender_SetLineMaskByLine(IntPtr phImageProviderLib, IntPtr phImageRender, ushort idx, ref ImageProviderLine pMaskLine)
        {
            iiaimgpImageRender_SetLineMaskByLine(phImageProviderLib, phImageRender, idx, ref pMaskLine);
        }

        public void ImageRender_SetUniformityFlexible(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoUniformFlex)
        {
            iiaimgpImageRender_SetUniformityFlexible(phImageProviderLib, phImageRender, pIGeoUniformFlex);
        }

        public void ImageRender_SetUniformityGradient(IntPtr phImageProviderLib, IntPtr phImageRender, IntPtr pIGeoUniformGrad)
        {
            iiaimgpImageRender_SetUniformityGradient(phImageProviderLib, phImageRender, pIGeoUniformGrad);
        }

        /// <summary>
        /// The path and igeoOption are forwarded unchanged; no file existence check happens on the
        /// managed side.
        /// </summary>
        public void ImageRender_ImportObjFile(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath, int igeoOption)
        {
            iiaimgpImageRender_ImportObjFile(phImageProviderLib, phImageRender, pszFilePath, igeoOption);
        }

        public void ImageRender_ImportBlendPngFile(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath)
        {
            iiaimgpImageRender_ImportBlendPngFile(phImageProviderLib, phImageRender, pszFilePath);
        }

        public void ImageRender_ImportMaskPngFile(IntPtr phImageProviderLib, IntPtr phImageRender, string pszFilePath)
        {
            iiaimgpImageRender_ImportMaskPngFile(phImageProviderLib, phImageRender, pszFilePath);
        }

        public void ImageRender_SetGeometryMode(IntPtr phImageProviderLib, IntPtr phImageRender, int mode)
        {
            iiaimgpImageRender_SetGeometryMode(phImageProviderLib, phImageRender, mode);
        }

        public void ImageRender_SetBlendMode(IntPtr phImageProviderLib, IntPtr phImageRender, int mode)
        {
            iiaimgpImageRender_SetBlendMode(phImageProviderLib, phImageRender, mode);
        }

        public void ImageRender_SetMaskingMode(IntPtr phImageProviderLib, IntPtr phImageRender, int mode)
        {
            iiaimgpImageRender_SetMaskingMode(phImageProviderLib, phImageRender, mode);
        }

        /// <summary>
        /// mode and bgColor go to the native side as raw ints. pszDeviceName is marshaled as ANSI.
        /// </summary>
        public void ImageRender_ShowName(IntPtr phImageProviderLib, IntPtr phImageRender, int mode, string pszDeviceName, int bgColor)
        {
            iiaimgpImageRender_ShowName(phImageProviderLib, phImageRender, mode, pszDeviceName, bgColor);
        }

        /// <summary>
        /// Both strings go through unmodified apart from ANSI conversion. A null string is
        /// marshaled as a null pointer.
        /// </summary>
        public void ImageRender_SendCommand(IntPtr phImageProviderLib, IntPtr phImageRender, string pszCommandName, string pszParamBuffer)
        {
            iiaimgpImageRender_SendCommand(phImageProviderLib, phImageRender, pszCommandName, pszParamBuffer);
        }

        public void ImageRender_StopRendering(IntPtr phImageProviderLib, IntPtr phImageRender)
        {
            iiaimgpImageRender_StopRendering(phImageProviderLib, phImageRender);
        }

        public void ImageRender_Finalize(IntPtr phImageProviderLib, IntPtr phImageRender)
        {
            iiaimgpImageRender_Finalize(phImageProviderLib, phImageRender);
        }

        /// <summary>
        /// Typical use: set width, height and size to 0, call this, then allocate new byte[size]
        /// for Imgp_GetVideoFrameBuffer.
        /// </summary>
        public void Imgp_GetVideoFrameSize(IntPtr phImageProviderLib,
            IntPtr pIvideoFrame,
            ref uint width, ref uint height, ref uint size)
        {
            iiaimgp_GetVideoFrameSize(phImageProviderLib, pIvideoFrame, ref width, ref height, ref size);
        }

        /// <summary>
        /// The attributes on this managed parameter have no effect on this method's own call.
        /// Marshaling happens only at the extern call inside, which passes the array as a pointer.
        /// The caller must size the array first.
        /// </summary>
        public void Imgp_GetVideoFrameBuffer(IntPtr phImageProviderLib,
            IntPtr pIvideoFrame,
            [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pbFrameData)
        {
            iiaimgp_GetVideoFrameBuffer(phImageProviderLib, pIvideoFrame, pbFrameData);
        }

        /// <summary>
        /// Takes the same pIvideoFrame used for the size and buffer reads, so calling this before
        /// those reads would leave them without a frame to read.
        /// </summary>
        public void Imgp_ReleaseVideoFrame(IntPtr phImageProviderLib, IntPtr pIvideoFrame)
        {
            iiaimgp_ReleaseVideoFrame(phImageProviderLib, pIvideoFrame);
        }



    }
}
