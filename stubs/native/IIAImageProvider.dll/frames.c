/* frames.c: the renders and video frames of the IIAImageProvider.dll stand-in (README, "Native stand-ins"); not
 * the maker's code. A render that has started draws one frame of the size its video format asks, again whenever
 * its source changes: black for the black source, a crosshatch for the crosshatch source, and black for an image
 * file (files are not decoded). The frame is kept on the render and written to its render interface, an
 * IIAUnityCommunication sender (the two libraries share the frame layout of stub.h). Live views start and stop;
 * no camera picture flows. */
#include "stub.h"
#include "iia_types.h"

enum { SOURCE_BLACK = 0, SOURCE_IMAGE_FILE = 1, SOURCE_CROSSHATCH = 2 };
#define CROSSHATCH_LINES 16

static void draw(void *render)
{
    VideoFormat format;
    if (!stub_geti(render, "Rendering") || !stub_get(render, "VideoFormat", &format, sizeof format)) return;
    uint32_t width = format.Resolution.Width > 0 ? (uint32_t)format.Resolution.Width : 0;
    uint32_t height = format.Resolution.Height > 0 ? (uint32_t)format.Resolution.Height : 0;
    int crosshatch = stub_geti(render, "SourceMode") == SOURCE_CROSSHATCH;
    stub_frame *frame = stub_frame_new(width, height);
    for (uint32_t y = 0; y < height; y++) {
        for (uint32_t x = 0; x < width; x++) {
            uint8_t *px = frame->data + ((size_t)y * width + x) * 4;
            uint8_t level = crosshatch && (x % (width / CROSSHATCH_LINES + 1) == 0 || y % (height / CROSSHATCH_LINES + 1) == 0) ? 255 : 0;
            px[0] = px[1] = px[2] = level;
            px[3] = 255;
        }
    }
    size_t size = sizeof *frame + frame->size;
    stub_set(render, "Frame", frame, size);
    void *sender = stub_getp(render, "RenderIF");
    if (sender != NULL) stub_set(sender, "Frame", frame, size);
    stub_frame_free(frame);
}

STUB_API void iiaimgpImageRender_StartRendering(void *phImageProviderLib, void *phImageRender, VideoFormat *phVideoFormat)
{
    if (phVideoFormat != NULL) stub_set(phImageRender, "VideoFormat", phVideoFormat, sizeof *phVideoFormat);
    stub_seti(phImageRender, "Rendering", 1);
    draw(phImageRender);
}

STUB_API void iiaimgpImageRender_StopRendering(void *phImageProviderLib, void *phImageRender)
{
    stub_seti(phImageRender, "Rendering", 0);
}

STUB_API void iiaimgpImageRender_SetSourceMode(void *phImageProviderLib, void *phImageRender, uint32_t dwSrcMode)
{
    stub_seti(phImageRender, "SourceMode", dwSrcMode);
    draw(phImageRender);
}

STUB_API void iiaimgpImageRender_SetImageFile(void *phImageProviderLib, void *phImageRender, ImageContentInfo *phImgContent)
{
    if (phImgContent != NULL) stub_set(phImageRender, "ImageFile", phImgContent, sizeof *phImgContent);
    draw(phImageRender);
}

STUB_API void iiaimgpImageRender_SetImageFileSync(void *phImageProviderLib, void *phImageRender, ImageContentInfo *phImgContent)
{
    iiaimgpImageRender_SetImageFile(phImageProviderLib, phImageRender, phImgContent);
}

/* A frame sent to the render goes on to its render interface as it is. */
STUB_API void iiaimgpImageRender_SendVideoFrame(void *phImageProviderLib, void *phImageRender, uint16_t wStreamID, void *phIVideoFrame)
{
    stub_frame *frame = stub_frame_of(phIVideoFrame);
    void *sender = stub_getp(phImageRender, "RenderIF");
    if (frame != NULL && sender != NULL) stub_set(sender, "Frame", frame, sizeof *frame + frame->size);
}

STUB_API void iiaimgpImageRender_ImportObjFile(void *phImageProviderLib, void *phImageRender, const char *pszFilePath, int32_t igeoOption)
{
    stub_sets(phImageRender, "ObjFile", pszFilePath);
}

STUB_API void iiaimgpImageRender_ImportBlendPngFile(void *phImageProviderLib, void *phImageRender, const char *pszFilePath)
{
    stub_sets(phImageRender, "BlendPngFile", pszFilePath);
}

STUB_API void iiaimgpImageRender_ImportMaskPngFile(void *phImageProviderLib, void *phImageRender, const char *pszFilePath)
{
    stub_sets(phImageRender, "MaskPngFile", pszFilePath);
}

STUB_API void iiaimgpImageRender_ShowName(void *phImageProviderLib, void *phImageRender, int32_t mode, const char *pszDeviceName, int32_t bgColor)
{
    stub_seti(phImageRender, "ShowName", mode);
    stub_sets(phImageRender, "DeviceName", pszDeviceName);
}

STUB_API void iiaimgpImageRender_SendCommand(void *phImageProviderLib, void *phImageRender, const char *pszCommandName, const char *pszParamBuffer)
{
    if (pszCommandName != NULL) stub_sets(phImageRender, pszCommandName, pszParamBuffer);
}

STUB_API void iiaimgpImageProvider_StartLive(void *phImageProviderLib, void *phImageProvider, uint16_t wStreamID)
{
    stub_seti(phImageProvider, "Live", 1);
}

STUB_API void iiaimgpImageProvider_StopLive(void *phImageProviderLib, void *phImageProvider)
{
    stub_seti(phImageProvider, "Live", 0);
}

STUB_API void iiaimgpImageProvider_AddOutput(void *phImageProviderLib, void *phImageProvider, void *pIAvDataInput)
{
    stub_list_add(phImageProvider, "Outputs", pIAvDataInput);
}

STUB_API void iiaimgpImageProvider_RemoveOutput(void *phImageProviderLib, void *phImageProvider, void *pIAvDataInput)
{
    stub_list_drop(phImageProvider, "Outputs", pIAvDataInput);
}

STUB_API void iiaimgp_GetVideoFrameSize(void *phImageProviderLib, void *pIvideoFrame, uint32_t *width, uint32_t *height, uint32_t *size)
{
    stub_frame *frame = stub_frame_of(pIvideoFrame);
    if (width != NULL) *width = frame ? frame->width : 0;
    if (height != NULL) *height = frame ? frame->height : 0;
    if (size != NULL) *size = frame ? frame->size : 0;
}

STUB_API void iiaimgp_GetVideoFrameBuffer(void *phImageProviderLib, void *pIvideoFrame, uint8_t *pbFrameData)
{
    stub_frame *frame = stub_frame_of(pIvideoFrame);
    if (frame != NULL && pbFrameData != NULL) memcpy(pbFrameData, frame->data, frame->size);
}

STUB_API void iiaimgp_ReleaseVideoFrame(void *phImageProviderLib, void *pIvideoFrame)
{
    stub_frame_free(pIvideoFrame);
}
