/* IIACamVirtual.c: stand-in for the 3D simulation's virtual camera library IIACamVirtual.dll (README, "Native stand-ins"); not the maker's code.
 * The calls that only keep values: what a Set or Initialize stores on its object is what the matching Get
 * returns, never-set values read as zero; Create and Release make and drop objects. */
#include "stub.h"
#include "iia_types.h"

STUB_API void *iiacamv_InitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iiacamv_FinishLibrary(void *phCamVirtualLib)
{
    stub_free(phCamVirtualLib);
}

STUB_API void *iiacamvCreateRmiaCamera(void *phCamVirtualLib)
{
    return stub_new(0);
}

STUB_API void iiacamvRmiaCamera_Initialize(void *phCamVirtualLib, void *phRmiaCamera)
{
}

STUB_API void iiacamvRmiaCamera_SetCaptureRange(void *phCamVirtualLib, void *phRmiaCamera, RmiaCaptureRange *pPjCapRange)
{
    if (pPjCapRange != NULL) stub_set(phRmiaCamera, "CaptureRange", pPjCapRange, sizeof *pPjCapRange);
}

STUB_API void iiacamvRmiaCamera_GetCaptureRange(void *phCamVirtualLib, void *phRmiaCamera, RmiaCaptureRange *pPjCapRange)
{
    stub_get(phRmiaCamera, "CaptureRange", pPjCapRange, sizeof *pPjCapRange);
}

STUB_API void iiacamvReleaseRmiaCamera(void *phCamVirtualLib, void *phRmiaCamera)
{
    stub_free(phRmiaCamera);
}
