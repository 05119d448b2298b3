/* routing.c: the routing-server (DR) client of the IIAFmpDevice.dll stand-in (README, "Native stand-ins"); not the
 * maker's code. Connecting opens a TCP link to the server's address and port: the connect-status callback gets
 * "connected" (status 2) when it is made and "lost" (0) when it can't be or when it ends; while the client's address
 * stands, it connects again every second, reporting each link made. Every command is answered at once through the
 * response callback given at connect, with an OK response carrying the command's id. A media processor asked to join
 * the routing server (FmpCgiExecute_RequestConnectDRServer) appears in the device list, and its link is reported up
 * (state 2) through the status callback. The client is one per process, like the server. On Windows it links
 * ws2_32. */
#ifdef _WIN32
#include <winsock2.h>
#include <ws2tcpip.h>
#pragma comment(lib, "ws2_32.lib")
typedef SOCKET dr_socket;
#define DR_NONE INVALID_SOCKET
#define dr_close closesocket
#define dr_pause() Sleep(1000)
#define DR_THREAD DWORD WINAPI
#else
#include <netdb.h>
#include <sys/socket.h>
typedef int dr_socket;
#define DR_NONE (-1)
#define dr_close close
#define dr_pause() sleep(1)
#define DR_THREAD void *
#endif
#include "device.h"

#define DR_CONNECTED 2
#define DR_LOST 0
#define DR_DEVICE_MAX 64

static struct {
    DRCommandCallBack command;
    DRResponseCallBack response;
    DRStatusCallBack status;
    DRTransferCallBack transfer;
    DRConnectStatusCallBack connect;
    unsigned link;  /* the number of the last ConnectToServer; a link of an earlier one ends */
    dr_socket sock; /* the link up, or DR_NONE */
    uint32_t count;
    DeviceParam devices[DR_DEVICE_MAX];
} dr = { .sock = DR_NONE };

typedef struct { char host[64]; char port[8]; unsigned link; dr_socket sock; } dr_target;

/* Reports the status of a link that is still the last connect's. */
static void dr_report(const dr_target *t, int32_t status)
{
    STUB_LOCK();
    DRConnectStatusCallBack cb = t->link == dr.link ? dr.connect : NULL;
    STUB_UNLOCK();
    if (cb != NULL) cb(&status);
}

static dr_socket dr_open(const dr_target *t)
{
    struct addrinfo hints = { 0 }, *list, *a;
    dr_socket s = DR_NONE;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(t->host, t->port, &hints, &list) != 0) return DR_NONE;
    for (a = list; a != NULL && s == DR_NONE; a = a->ai_next) {
        s = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (s != DR_NONE && connect(s, a->ai_addr, (int)a->ai_addrlen) != 0) { dr_close(s); s = DR_NONE; }
    }
    freeaddrinfo(list);
    return s;
}

/* Keeps the link as the current one if its connect is still the last; otherwise closes it. */
static int dr_keep(dr_target *t, dr_socket s)
{
    STUB_LOCK();
    int current = t->link == dr.link;
    if (current) dr.sock = s;
    STUB_UNLOCK();
    if (!current && s != DR_NONE) dr_close(s);
    return current;
}

/* Holds the link until the server ends it, then connects again every second, until another connect. */
static DR_THREAD dr_watch(void *arg)
{
    dr_target *t = (dr_target *)arg;
    char b[256];
    for (dr_socket s = t->sock;; s = dr_open(t)) {
        if (!dr_keep(t, s)) break;
        if (s == DR_NONE) { dr_pause(); continue; }
        if (s != t->sock) dr_report(t, DR_CONNECTED);
        while (recv(s, b, sizeof b, 0) > 0) { }
        int current = dr_keep(t, DR_NONE);
        dr_close(s);
        if (!current) break;
        dr_report(t, DR_LOST);
        t->sock = DR_NONE;
        dr_pause();
    }
    free(t);
    return 0;
}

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
    dr_target *t = (dr_target *)calloc(1, sizeof *t);
    stub_strcpy(t->host, sizeof t->host, phIFmpDRInfo.szIpAddress);
    snprintf(t->port, sizeof t->port, "%u", (unsigned)phIFmpDRInfo.wPortNo);
#ifdef _WIN32
    WSADATA wsa;
    WSAStartup(MAKEWORD(2, 2), &wsa);
#endif
    t->sock = dr_open(t);
    STUB_LOCK();
    if (m_drCommandCallBack != NULL) dr.command = m_drCommandCallBack;
    if (m_drResponseCallBack != NULL) dr.response = m_drResponseCallBack;
    if (m_drStatusCallBack != NULL) dr.status = m_drStatusCallBack;
    if (m_drTransferCallBack != NULL) dr.transfer = m_drTransferCallBack;
    if (m_drConnectStatusCallBack != NULL) dr.connect = m_drConnectStatusCallBack;
    t->link = ++dr.link;
    if (dr.sock != DR_NONE) shutdown(dr.sock, 2); /* the earlier link's watcher closes it */
    dr.sock = t->sock;
    STUB_UNLOCK();
    int32_t status = t->sock != DR_NONE ? DR_CONNECTED : DR_LOST;
    dr_report(t, status);
#ifdef _WIN32
    CloseHandle(CreateThread(NULL, 0, dr_watch, t, 0, NULL));
#else
    pthread_t watcher;
    pthread_create(&watcher, NULL, dr_watch, t);
    pthread_detach(watcher);
#endif
    return status == DR_CONNECTED ? 0 : -1;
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
