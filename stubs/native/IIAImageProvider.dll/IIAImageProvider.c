/* IIAImageProvider.c: stand-in for the image provider library IIAImageProvider.dll (README, "Native stand-ins"); not the maker's code.
 * The calls that only keep values: what a Set or Initialize stores on its object is what the matching Get
 * returns, never-set values read as zero; Create and Release make and drop objects. The calls with more to them are in frames.c. */
#include "stub.h"
#include "iia_types.h"

STUB_API void *iiaimgpInitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iiaimgpFinishLibrary(void *phImageProviderLib)
{
    stub_free(phImageProviderLib);
}

STUB_API void *iiaimgpCreateImageProvider(void *phImageProviderLib, void *phRmiaCamera)
{
    void *h = stub_new(0);
    stub_setp(h, "RmiaCamera", phRmiaCamera);
    return h;
}

STUB_API void iiaimgpImageProvider_Initialize(void *phImageProviderLib, void *phImageProvider)
{
}

STUB_API void iiaimgpImageProvider_SetCameraIF(void *phImageProviderLib, void *phImageProvider, void *phCameraIF)
{
    stub_setp(phImageProvider, "CameraIF", phCameraIF);
}

STUB_API void iiaimgpImageProvider_Finalize(void *phImageProviderLib, void *phImageProvider)
{
}

STUB_API void iiaimgpReleaseImageProvider(void *phImageProviderLib, void *phImageProvider)
{
    stub_free(phImageProvider);
}

STUB_API void *iiaimgpCreateImageRender(void *phImageProviderLib)
{
    return stub_new(0);
}

STUB_API void *iiaimgpCreateOnSiteImageRender(void *phImageProviderLib)
{
    return stub_new(0);
}

STUB_API void iiaimgpReleaseImageRender(void *phImageProviderLib, void *phImageRender)
{
    stub_free(phImageRender);
}

STUB_API void iiaimgpImageRender_Initialize(void *phImageProviderLib, void *phImageRender)
{
}

STUB_API void iiaimgpImageRender_SetRenderIF(void *phImageProviderLib, void *phImageRender, void *phProjectorIF)
{
    stub_setp(phImageRender, "RenderIF", phProjectorIF);
}

STUB_API void iiaimgpImageRender_SetRenderSetting(void *phImageProviderLib, void *phImageRender, void *phIRenderSetting)
{
    stub_setp(phImageRender, "RenderSetting", phIRenderSetting);
}

STUB_API void iiaimgpImageRender_SetGeometryMode(void *phImageProviderLib, void *phImageRender, int32_t mode)
{
    stub_set(phImageRender, "GeometryMode", &mode, sizeof mode);
}

STUB_API void iiaimgpImageRender_SetBlendMode(void *phImageProviderLib, void *phImageRender, int32_t mode)
{
    stub_set(phImageRender, "BlendMode", &mode, sizeof mode);
}

STUB_API void iiaimgpImageRender_SetMaskingMode(void *phImageProviderLib, void *phImageRender, int32_t mode)
{
    stub_set(phImageRender, "MaskingMode", &mode, sizeof mode);
}
