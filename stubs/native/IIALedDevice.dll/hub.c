/* hub.c: the search and connection of the IIALedDevice.dll stand-in (README, "Native stand-ins"); not the maker's
 * code. A search reports one simulated LED hub at the first address of the range it is given; a hub connects to
 * whatever address it is given and has twelve pins (the LED panel's cbNo0..cbNo11), off until set. */
#include "stub.h"
#include "iia_types.h"

#define SIM_PIN_NUM 12

STUB_API int32_t iialedLedManagerSync_SearchLedHub(void *phLedDeviceLib, void *phLedManagerSync, LedMgrSearchParam pSearchParam)
{
    LedConnectParam found = { 0 };
    found.dwIpAddr = pSearchParam.dwStartIpAddr;
    found.wPortNo = pSearchParam.wPortNo;
    stub_strcpy(found.szUserName, sizeof found.szUserName, pSearchParam.sUserName);
    stub_strcpy(found.szPassword, sizeof found.szPassword, pSearchParam.sPassword);
    stub_set(stub_child(phLedManagerSync, "DetectedLedHub/0"), "ConnectParam", &found, sizeof found);
    return 1;
}

STUB_API void *iialedLedManagerSync_GetDetectedLedHub(void *phLedDeviceLib, void *phLedManagerSync, int32_t dwIdx)
{
    char key[32];
    snprintf(key, sizeof key, "DetectedLedHub/%d", (int)dwIdx);
    return stub_getp(phLedManagerSync, key);
}

STUB_API BOOL32 iialedLedHub_Connect(void *phLedDeviceLib, void *phLedHub, LedConnectParam pConnectParam)
{
    stub_set(phLedHub, "ConnectParam", &pConnectParam, sizeof pConnectParam);
    return 1;
}

STUB_API int32_t iialedLedHub_GetLedPinNum(void *phLedDeviceLib, void *phLedHub)
{
    return SIM_PIN_NUM;
}
