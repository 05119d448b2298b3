/* IIALedDevice.c: stand-in for the LED-hub library IIALedDevice.dll (README, "Native stand-ins"); not the maker's code.
 * The calls that only keep values: what a Set or Initialize stores on its object is what the matching Get
 * returns, never-set values read as zero; Create and Release make and drop objects. The calls with more to them are in hub.c. */
#include "stub.h"
#include "iia_types.h"

STUB_API void *iialedInitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iialedFinishLibrary(void *phLedDeviceLib)
{
    stub_free(phLedDeviceLib);
}

STUB_API void *iialedCreateLedManagerSync(void *phLedDeviceLib)
{
    return stub_new(0);
}

STUB_API void iialedReleaseLedManagerSync(void *phLedDeviceLib, void *phLedManagerSync)
{
    stub_free(phLedManagerSync);
}

STUB_API void iialedLedManagerSync_Initialize(void *phLedDeviceLib, void *phLedManagerSync)
{
}

STUB_API void iialedLedManagerSync_Finalize(void *phLedDeviceLib, void *phLedManagerSync)
{
}

STUB_API void *iialedCreateLedHub(void *phLedDeviceLib)
{
    return stub_new(0);
}

STUB_API void iialedReleaseLedHub(void *phLedDeviceLib, void *phLedHub)
{
    stub_free(phLedHub);
}

STUB_API void iialedLedHub_Initialize(void *phLedDeviceLib, void *phLedHub)
{
}

STUB_API void iialedLedHub_GetConnectParam(void *phLedDeviceLib, void *phLedHub, LedConnectParam *pConnectParam)
{
    stub_get(phLedHub, "ConnectParam", pConnectParam, sizeof *pConnectParam);
}

STUB_API int32_t iialedLedHub_GetLedPinStatus(void *phLedDeviceLib, void *phLedHub, int32_t dwIdx)
{
    char key[96]; snprintf(key, sizeof key, "LedPinStatus/%d", (int)dwIdx);
    int32_t v;
    stub_get(phLedHub, key, &v, sizeof v);
    return v;
}

STUB_API void iialedLedHub_SetLedPinStatus(void *phLedDeviceLib, void *phLedHub, int32_t dwIdx, int32_t dwLedPinStatus)
{
    char key[96]; snprintf(key, sizeof key, "LedPinStatus/%d", (int)dwIdx);
    stub_set(phLedHub, key, &dwLedPinStatus, sizeof dwLedPinStatus);
}

STUB_API void iialedLedHub_Finalize(void *phLedDeviceLib, void *phLedHub)
{
}

