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

STUB_API void iiacamvRmiaCamera_SetLayout(void *phCamVirtualLib, void *phRmiaCamera, int32_t VerIdx, int32_t HorIdx)
{
    stub_set(phRmiaCamera, "VerIdx", &VerIdx, sizeof VerIdx);
    stub_set(phRmiaCamera, "HorIdx", &HorIdx, sizeof HorIdx);
}

STUB_API void iiacamvRmiaCamera_GetLayout(void *phCamVirtualLib, void *phRmiaCamera, int32_t *verIdx, int32_t *horIdx)
{
    stub_get(phRmiaCamera, "VerIdx", verIdx, sizeof *verIdx);
    stub_get(phRmiaCamera, "HorIdx", horIdx, sizeof *horIdx);
}

STUB_API void iiacamvRmiaCamera_SetCaptureRange(void *phCamVirtualLib, void *phRmiaCamera, RmiaCaptureRange *pPjCapRange)
{
    if (pPjCapRange != NULL) stub_set(phRmiaCamera, "CaptureRange", pPjCapRange, sizeof *pPjCapRange);
}

STUB_API void iiacamvRmiaCamera_GetCaptureRange(void *phCamVirtualLib, void *phRmiaCamera, RmiaCaptureRange *pPjCapRange)
{
    stub_get(phRmiaCamera, "CaptureRange", pPjCapRange, sizeof *pPjCapRange);
}

STUB_API void *iiacamvRmiaCamera_GetCameraSettingManager(void *phCamVirtualLib, void *phRmiaCamera)
{
    return stub_child(phRmiaCamera, "CameraSettingManager");
}

STUB_API void *iiacamvRmiaCamera_GetLookUpTableManager(void *phCamVirtualLib, void *phRmiaCamera)
{
    return stub_child(phRmiaCamera, "LookUpTableManager");
}

STUB_API void iiacamvRmiaCamera_Finalize(void *phCamVirtualLib, void *phRmiaCamera)
{
}

STUB_API void iiacamvReleaseRmiaCamera(void *phCamVirtualLib, void *phRmiaCamera)
{
    stub_free(phRmiaCamera);
}

