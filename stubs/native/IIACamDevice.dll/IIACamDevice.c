/* IIACamDevice.c: stand-in for the camera library IIACamDevice.dll (Aravis and Nikon cameras) (README, "Native stand-ins"); not the maker's code.
 * The calls that only keep values: what a Set or Initialize stores on its object is what the matching Get
 * returns, never-set values read as zero; Create and Release make and drop objects. The calls with more to them are in camera.c. */
#include "stub.h"
#include "iia_types.h"

STUB_API void *iiacamd_InitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iiacamd_FinishLibrary(void *phCamDeviceLib)
{
    stub_free(phCamDeviceLib);
}

STUB_API void *iiacamdCreateAravisManager(void *phCamDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiacamdAravisManager_Initialize(void *phCamDeviceLib, void *phAravisManager)
{
}

STUB_API int32_t iiacamdAravisManager_GetStatus(void *phCamDeviceLib, void *phAravisManager)
{
    int32_t v;
    stub_get(phAravisManager, "Status", &v, sizeof v);
    return v;
}

STUB_API void iiacamdAravisManager_Stop(void *phCamDeviceLib, void *phAravisManager)
{
}

STUB_API int32_t iiacamdAravisManager_GetResultNum(void *phCamDeviceLib, void *phAravisManager)
{
    int32_t v;
    stub_get(phAravisManager, "ResultNum", &v, sizeof v);
    return v;
}

STUB_API void iiacamdAravisManager_GetResult(void *phCamDeviceLib, void *phAravisManager, int32_t idx, AravisCameraInfo *pCamInfo)
{
    char key[96]; snprintf(key, sizeof key, "Result/%d", (int)idx);
    stub_get(phAravisManager, key, pCamInfo, sizeof *pCamInfo);
}

STUB_API void iiacamdReleaseAravisManager(void *phCamDeviceLib, void *phAravisManager)
{
    stub_free(phAravisManager);
}

STUB_API void *iiacamdCreateNikonManager(void *phCamDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiacamdNikonCameraManager_Initialize(void *phCamDeviceLib, void *phNikonCameraManager, const char *pszName)
{
    stub_sets(phNikonCameraManager, "Name", pszName);
}

STUB_API int32_t iiacamdNikonCameraManager_GetStatus(void *phCamDeviceLib, void *phNikonCameraManager)
{
    int32_t v;
    stub_get(phNikonCameraManager, "Status", &v, sizeof v);
    return v;
}

STUB_API void iiacamdNikonCameraManager_Stop(void *phCamDeviceLib, void *phNikonCameraManager)
{
}

STUB_API int32_t iiacamdNikonCameraManager_GetResultNum(void *phCamDeviceLib, void *phNikonCameraManager)
{
    int32_t v;
    stub_get(phNikonCameraManager, "ResultNum", &v, sizeof v);
    return v;
}

STUB_API void iiacamdNikonCameraManager_GetResult(void *phCamDeviceLib, void *phNikonCameraManager, int32_t idx, NikonCameraInfo *pCamInfo)
{
    char key[96]; snprintf(key, sizeof key, "Result/%d", (int)idx);
    stub_get(phNikonCameraManager, key, pCamInfo, sizeof *pCamInfo);
}

STUB_API void iiacamdReleaseNikonManager(void *phCamDeviceLib, void *phNikonCameraManager)
{
    stub_free(phNikonCameraManager);
}

STUB_API void *iiacamdCreateRmiaCamera(void *phCamDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiacamdRmiaCamera_Initialize(void *phCamDeviceLib, void *phRmiaCamera)
{
}

STUB_API void iiacamdRmiaCamera_SetCaptureRange(void *phCamDeviceLib, void *phRmiaCamera, RmiaCaptureRange pPjCapRange)
{
    stub_set(phRmiaCamera, "CaptureRange", &pPjCapRange, sizeof pPjCapRange);
}

STUB_API void iiacamdRmiaCamera_GetCaptureRange(void *phCamDeviceLib, void *phRmiaCamera, RmiaCaptureRange *pPjCapRange)
{
    stub_get(phRmiaCamera, "CaptureRange", pPjCapRange, sizeof *pPjCapRange);
}

STUB_API void iiacamdRmiaCamera_SetCameraOperator(void *phCamDeviceLib, void *phRmiaCamera, void *pICameraOperator)
{
    stub_setp(phRmiaCamera, "CameraOperator", pICameraOperator);
}

STUB_API void *iiacamdRmiaCamera_GetCameraOperator(void *phCamDeviceLib, void *phRmiaCamera)
{
    return stub_getp(phRmiaCamera, "CameraOperator");
}

STUB_API void iiacamdReleaseRmiaCamera(void *phCamDeviceLib, void *phRmiaCamera)
{
    stub_free(phRmiaCamera);
}

STUB_API void iiacamdAravisCamera_GetCameraInfo(void *phCamDeviceLib, void *phAravisCamera, AravisCameraInfo *pCamInfo)
{
    stub_get(phAravisCamera, "CameraInfo", pCamInfo, sizeof *pCamInfo);
}

STUB_API int32_t iiacamdAravisCamera_GetCameraVideoProperty(void *phCamDeviceLib, void *phAravisCamera, int32_t videoProperty)
{
    char key[96]; snprintf(key, sizeof key, "CameraVideoProperty/%d", (int)videoProperty);
    int32_t v;
    stub_get(phAravisCamera, key, &v, sizeof v);
    return v;
}

STUB_API void iiacamdAravisCamera_SetCameraVideoProperty(void *phCamDeviceLib, void *phAravisCamera, int32_t videoProperty, int32_t value)
{
    char key[96]; snprintf(key, sizeof key, "CameraVideoProperty/%d", (int)videoProperty);
    stub_set(phAravisCamera, key, &value, sizeof value);
}

STUB_API void iiacamdAravisCamera_GetGainRange(void *phCamDeviceLib, void *phAravisCamera, int32_t gainType, int32_t *pMinValue, int32_t *pMaxValue)
{
    { char key[96]; snprintf(key, sizeof key, "MinValue/%d", (int)gainType); stub_get(phAravisCamera, key, pMinValue, sizeof *pMinValue); }
    { char key[96]; snprintf(key, sizeof key, "MaxValue/%d", (int)gainType); stub_get(phAravisCamera, key, pMaxValue, sizeof *pMaxValue); }
}

STUB_API void iiacamdAravisCamera_Finalize(void *phCamDeviceLib, void *phAravisCamera)
{
}

STUB_API void iiacamdReleaseAravisCamera(void *phCamDeviceLib, void *phAravisCamera)
{
    stub_free(phAravisCamera);
}

STUB_API void iiacamdNikonCamera_SetCameraPropertyInt(void *phCamDeviceLib, void *phNikonCamera, int32_t propID, int64_t value)
{
    char key[96]; snprintf(key, sizeof key, "CameraPropertyInt/%d", (int)propID);
    stub_set(phNikonCamera, key, &value, sizeof value);
}

STUB_API void iiacamdNikonCamera_SetCameraPropertyString(void *phCamDeviceLib, void *phNikonCamera, int32_t propID, const char *value)
{
    char key[96]; snprintf(key, sizeof key, "CameraPropertyString/%d", (int)propID);
    stub_sets(phNikonCamera, key, value);
}

STUB_API int64_t iiacamdNikonCamera_GetCameraPropertyInt(void *phCamDeviceLib, void *phNikonCamera, int32_t propID)
{
    char key[96]; snprintf(key, sizeof key, "CameraPropertyInt/%d", (int)propID);
    int64_t v;
    stub_get(phNikonCamera, key, &v, sizeof v);
    return v;
}

STUB_API void iiacamdNikonCamera_GetCameraPropertyString(void *phCamDeviceLib, void *phNikonCamera, int32_t propID, NikonStringBuffer *value)
{
    char key[96]; snprintf(key, sizeof key, "CameraPropertyString/%d", (int)propID);
    stub_get(phNikonCamera, key, value, sizeof *value);
}

STUB_API uint32_t iiacamdNikonCamera_CheckConnectStatus(void *phCamDeviceLib, void *phNikonCamera)
{
    return 0;
}

STUB_API void iiacamdReleaseNikonCamera(void *phCamDeviceLib, void *phNikonCamera)
{
    stub_free(phNikonCamera);
}
