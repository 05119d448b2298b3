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

STUB_API void iiaimgpImageRender_SetEBStatus(void *phImageProviderLib, void *phImageRender, uint16_t idx, ImageProviderEBStatus *pEBStatus)
{
    char key[96]; snprintf(key, sizeof key, "EBStatus/%d", (int)idx);
    if (pEBStatus != NULL) stub_set(phImageRender, key, pEBStatus, sizeof *pEBStatus);
}

STUB_API void iiaimgpImageRender_SetBmpMask(void *phImageProviderLib, void *phImageRender, void *pIGeoMaskFrame)
{
    stub_setp(phImageRender, "BmpMask", pIGeoMaskFrame);
}

STUB_API void iiaimgpImageRender_SetBmpMaskByPath(void *phImageProviderLib, void *phImageRender, const char *pszFilePath)
{
    stub_sets(phImageRender, "BmpMaskByPath", pszFilePath);
}

STUB_API void iiaimgpImageRender_SetLineMask(void *phImageProviderLib, void *phImageRender, void *pIGeoMaskLine)
{
    stub_setp(phImageRender, "LineMask", pIGeoMaskLine);
}

STUB_API void iiaimgpImageRender_SetLineMaskByLine(void *phImageProviderLib, void *phImageRender, uint16_t idx, ImageProviderLine *pMaskLine)
{
    char key[96]; snprintf(key, sizeof key, "LineMaskByLine/%d", (int)idx);
    if (pMaskLine != NULL) stub_set(phImageRender, key, pMaskLine, sizeof *pMaskLine);
}

STUB_API void iiaimgpImageRender_SetUniformityFlexible(void *phImageProviderLib, void *phImageRender, void *pIGeoUniformFlex)
{
    stub_setp(phImageRender, "UniformityFlexible", pIGeoUniformFlex);
}

STUB_API void iiaimgpImageRender_SetUniformityGradient(void *phImageProviderLib, void *phImageRender, void *pIGeoUniformGrad)
{
    stub_setp(phImageRender, "UniformityGradient", pIGeoUniformGrad);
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

STUB_API void iiaimgpImageRender_Finalize(void *phImageProviderLib, void *phImageRender)
{
}

