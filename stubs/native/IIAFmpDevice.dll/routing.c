/* routing.c: the routing-server (DR) client of the IIAFmpDevice.dll stand-in (README, "Native stand-ins"); not the
 * maker's code. There is no server to talk to: connecting reports "connected" (status 2) through the
 * connect-status callback, and every command is answered at once through the response callback given at connect,
 * with an OK response carrying the command's id. A media processor asked to join the routing server
 * (FmpCgiExecute_RequestConnectDRServer) appears in the device list, and its link is reported up (state 2) through
 * the status callback. The client is one per process, like the server. */
#include "device.h"

#define DR_CONNECTED 2
#define DR_DEVICE_MAX 64

static struct {
    DRCommandCallBack command;
    DRResponseCallBack response;
    DRStatusCallBack status;
    DRTransferCallBack transfer;
    DRConnectStatusCallBack connect;
    int connected;
    uint32_t count;
    DeviceParam devices[DR_DEVICE_MAX];
} dr;

/* Calls the response callback with an OK response to the command commandID, and fills *out when given. */
static int32_t respond(void *device, const char *commandID, const char *params, DRResponse *out)
{
    DeviceIDSet ids;
    DRResponse r;
    stub_get(device, "DeviceIDSet", &ids, sizeof ids);
    r.ID = stub_strdup(commandID ? commandID : "");
    r.ResponseCode = stub_strdup("OK");
    r.DeviceID = ids.DeviceID;
    r.Parmas = stub_strdup(params ? params : "");
    if (out != NULL) {
        out->ID = stub_strdup(r.ID);
        out->ResponseCode = stub_strdup(r.ResponseCode);
        out->DeviceID = r.DeviceID;
        out->Parmas = stub_strdup(r.Parmas);
    }
    if (dr.response != NULL) dr.response(&r);
    free(r.ID);
    free(r.ResponseCode);
    free(r.Parmas);
    return 0;
}

STUB_API int32_t iiafmpdFmpDR_ConnectToServer(void *phFmpDeviceLib, FmpDRInfo phIFmpDRInfo, DRCommandCallBack m_drCommandCallBack, DRResponseCallBack m_drResponseCallBack, DRStatusCallBack m_drStatusCallBack, DRTransferCallBack m_drTransferCallBack, DRConnectStatusCallBack m_drConnectStatusCallBack)
{
    STUB_LOCK();
    if (m_drCommandCallBack != NULL) dr.command = m_drCommandCallBack;
    if (m_drResponseCallBack != NULL) dr.response = m_drResponseCallBack;
    if (m_drStatusCallBack != NULL) dr.status = m_drStatusCallBack;
    if (m_drTransferCallBack != NULL) dr.transfer = m_drTransferCallBack;
    if (m_drConnectStatusCallBack != NULL) dr.connect = m_drConnectStatusCallBack;
    dr.connected = 1;
    STUB_UNLOCK();
    int32_t status = DR_CONNECTED;
    if (dr.connect != NULL) dr.connect(&status);
    return 0;
}

STUB_API int32_t iiafmpdFmpDR_GetDeviceList(void *phFmpDeviceLib, uint32_t *deviceCount, DeviceParam *deviceList)
{
    /* The callers' arrays hold at least 10 entries; a count passed in is the array's size. */
    uint32_t cap = deviceCount != NULL && *deviceCount > 0 ? *deviceCount : 10;
    STUB_LOCK();
    uint32_t n = dr.count < cap ? dr.count : cap;
    if (deviceList != NULL) memcpy(deviceList, dr.devices, n * sizeof *deviceList);
    STUB_UNLOCK();
    if (deviceCount != NULL) *deviceCount = n;
    return 0;
}

STUB_API int32_t iiafmpdFmpDR_SetDeviceID(void *phFmpDeviceLib, void *phIFmpDevice, DeviceIDSet deviceIdSet)
{
    stub_set(phIFmpDevice, "DeviceIDSet", &deviceIdSet, sizeof deviceIdSet);
    return 0;
}

STUB_API int32_t iiafmpdFmpDR_GetDeviceID(void *phFmpDeviceLib, void *phIFmpDevice, DeviceIDSet *deviceIdSet)
{
    stub_get(phIFmpDevice, "DeviceIDSet", deviceIdSet, sizeof *deviceIdSet);
    return 0;
}

/* The device's clock is the caller's: its time is the time the request was sent. */
STUB_API int32_t iiafmpdFmpDR_GetSystemTime(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, int64_t llCurrentTime, DRResponse *drResponse)
{
    char params[64];
    snprintf(params, sizeof params, "reqTime=%lld&retTime=%lld", (long long)llCurrentTime, (long long)llCurrentTime);
    return respond(phIFmpDevice, commandID, params, drResponse);
}

STUB_API int32_t iiafmpdFmpDR_SelectPlayList(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, const char *szPlayListId)
{
    stub_sets(phIFmpDevice, "PlayList", szPlayListId);
    return respond(phIFmpDevice, commandID, NULL, NULL);
}

STUB_API int32_t iiafmpdFmpDR_PlayPlayList(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, int64_t dwStartTime, int64_t dwPlayPosition)
{
    stub_seti(phIFmpDevice, "PlayPosition", dwPlayPosition);
    return respond(phIFmpDevice, commandID, NULL, NULL);
}

STUB_API int32_t iiafmpdFmpDR_StopPlayList(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, int64_t dwPosition)
{
    stub_seti(phIFmpDevice, "PlayPosition", dwPosition);
    return respond(phIFmpDevice, commandID, NULL, NULL);
}

STUB_API int32_t iiafmpdFmpDR_PausePlayList(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, int64_t dwPosition)
{
    return iiafmpdFmpDR_StopPlayList(phFmpDeviceLib, phIFmpDevice, commandID, dwPosition);
}

STUB_API int32_t iiafmpdFmpDR_SeekPlayList(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, int64_t dwStartTime, int64_t dwPlayPosition)
{
    return iiafmpdFmpDR_PlayPlayList(phFmpDeviceLib, phIFmpDevice, commandID, dwStartTime, dwPlayPosition);
}

STUB_API int32_t iiafmpdFmpDR_LoopPlayList(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID, BOOL32 isLoop)
{
    stub_seti(phIFmpDevice, "Loop", isLoop);
    return respond(phIFmpDevice, commandID, NULL, NULL);
}

/* The device leaves the routing server. */
STUB_API int32_t iiafmpdFmpDR_DisconnectReq(void *phFmpDeviceLib, void *phIFmpDevice, const char *commandID)
{
    DeviceIDSet ids;
    stub_get(phIFmpDevice, "DeviceIDSet", &ids, sizeof ids);
    STUB_LOCK();
    for (uint32_t i = 0; i < dr.count; i++) {
        if (dr.devices[i].deviceID != ids.DeviceID) continue;
        memmove(dr.devices + i, dr.devices + i + 1, (dr.count - i - 1) * sizeof *dr.devices);
        dr.count--;
        break;
    }
    STUB_UNLOCK();
    return respond(phIFmpDevice, commandID, NULL, NULL);
}

/* The output's media processor joins the routing server: it is listed (its address as a number, first byte
 * highest) and its link is reported up. */
STUB_API void iiafmpdFmpCgiExecute_RequestConnectDRServer(void *phFmpDeviceLib, void *phIFmpOutput, FmpDRInfo fmpDRInfo, int32_t timeout, ResResult *result)
{
    VisualDeviceInfo info;
    uint8_t a[4];
    stub_get(phIFmpOutput, "DeviceInfo", &info, sizeof info);
    sim_address(info.szIpAddress, a);
    uint32_t address = (uint32_t)a[0] << 24 | (uint32_t)a[1] << 16 | (uint32_t)a[2] << 8 | a[3], id = 0;
    STUB_LOCK();
    for (uint32_t i = 0; i < dr.count && id == 0; i++)
        if (dr.devices[i].gobalAddr == address) id = dr.devices[i].deviceID;
    if (id == 0 && dr.count < DR_DEVICE_MAX) {
        DeviceParam *d = &dr.devices[dr.count++];
        memset(d, 0, sizeof *d);
        d->rsDeviceID = d->deviceID = id = dr.count;
        d->gobalAddr = address;
        stub_strcpy(d->nickName, sizeof d->nickName, info.szNickname);
    }
    STUB_UNLOCK();
    sim_result_ok(result);
    if (dr.status == NULL) return;
    char params[256];
    snprintf(params, sizeof params, "ip=%s&name=%s&port=%u&id=%u&state=%d", info.szIpAddress, info.szNickname, (unsigned)info.portNo, (unsigned)id, DR_CONNECTED);
    DRStatus s = { stub_strdup(""), id, stub_strdup("DRConnectState"), stub_strdup(params) };
    dr.status(&s);
    free(s.ID);
    free(s.Category);
    free(s.Parmas);
}
