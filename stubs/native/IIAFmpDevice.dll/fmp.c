/* fmp.c: the media processors (FMP) of the IIAFmpDevice.dll stand-in (README, "Native stand-ins"); not the maker's
 * code. A search reports one simulated FMP with one output at the adapter address it is given; an FMP set up with
 * any addresses is that simulated device (device.h), one output per address, connected, model FullHD. CGI data
 * uploaded to an output is what a download of the same data type gives back; requests succeed, but for a CMS send
 * of a folder without its package (below). The text "encryption" leaves the text as it is: it only has to read back
 * what it wrote. */
#include "device.h"

#define SIM_FMP_MODEL "FullHD"

static void mac_dashed(const char *ip, char *out, size_t cap)
{
    uint8_t m[6];
    sim_mac(ip, m);
    snprintf(out, cap, "%02X-%02X-%02X-%02X-%02X-%02X", m[0], m[1], m[2], m[3], m[4], m[5]);
}

static uint32_t search(void *manager, const FpDetectorParam *adapter, uint32_t portNo)
{
    FmpDeviceInfo found = { { 0 } };
    const char *ip = adapter != NULL ? adapter->AdptIp : "";
    mac_dashed(ip, found.szMacAddress, sizeof found.szMacAddress);
    found.dwOutputNum = 1;
    sim_device_info(&found.devideInfoList[0], ip, portNo, NULL);
    stub_set(manager, "Detected/0", &found, sizeof found);
    return 1;
}

STUB_API uint32_t iiafmpFmpManagerSync_SearchFmpDevice(void *phFmpDeviceLib, void *phFmpManagerSync, FpDetectorParam *pDetectorParam, const char *id, const char *pwd, uint32_t portNo)
{
    return search(phFmpManagerSync, pDetectorParam, portNo);
}

STUB_API uint32_t iiafmpFmpManagerSync_SearchFmpMasterDevice(void *phFmpDeviceLib, void *phFmpManagerSync, FpDetectorParam *pDetectorParam, const char *id, const char *pwd, uint32_t portNo)
{
    return search(phFmpManagerSync, pDetectorParam, portNo);
}

STUB_API uint32_t iiafmpFmpManagerSync_GetDetectedFmpDevice(void *phFmpDeviceLib, void *phFmpManagerSync, uint32_t dwIdx, FmpDeviceInfo *fmpDeviceInfo)
{
    char key[32];
    snprintf(key, sizeof key, "Detected/%u", (unsigned)dwIdx);
    stub_get(phFmpManagerSync, key, fmpDeviceInfo, sizeof *fmpDeviceInfo);
    return 0;
}

/* The addresses' information, completed as the simulated device's where the caller left it empty. */
static VisualDeviceInfo completed(const VisualDeviceInfo *given)
{
    VisualDeviceInfo info;
    sim_device_info(&info, given->szIpAddress, given->portNo, given->szNickname);
    return info;
}

STUB_API void *iiafmpSetupFmpDevice(void *phFmpDeviceLib, int16_t shIpAddressNum, VisualDeviceInfo *pFmpAddressList, const char *pszNtcUserID, const char *pszNtcPassword, const char *pszPjlPassword)
{
    if (pFmpAddressList == NULL || shIpAddressNum <= 0) return NULL;
    void *device = stub_new(0);
    VisualDeviceInfo first = completed(&pFmpAddressList[0]);
    stub_set(device, "DeviceInfo", &first, sizeof first);
    for (int16_t i = 0; i < shIpAddressNum; i++) {
        char key[32];
        VisualDeviceInfo info = completed(&pFmpAddressList[i]);
        snprintf(key, sizeof key, "Output/%d", (int)i);
        stub_set(stub_child(device, key), "DeviceInfo", &info, sizeof info);
    }
    return device;
}

STUB_API void *iiafmpFmpDevice_GetOutput(void *phFmpDeviceLib, void *phFmpDevice, int16_t shIdx)
{
    char key[32];
    snprintf(key, sizeof key, "Output/%d", (int)shIdx);
    return stub_getp(phFmpDevice, key);
}

STUB_API void iiafmpFmpDevice_GetDeviceInfo(void *phFmpDeviceLib, void *phFmpDevice, VisualDeviceInfo *pDeviceInfo)
{
    stub_get(phFmpDevice, "DeviceInfo", pDeviceInfo, sizeof *pDeviceInfo);
}

STUB_API void iiafmpFmpOutput_GetDeviceInfo(void *phFmpDeviceLib, void *phFmpOutput, VisualDeviceInfo *pDeviceInfo)
{
    stub_get(phFmpOutput, "DeviceInfo", pDeviceInfo, sizeof *pDeviceInfo);
}

STUB_API void iiafmpFmpDevice_GetDeviceInfoByAddress(void *phFmpDeviceLib, FmpInfo fmpInfo, ResResult *result, VisualDeviceInfo *fmpDeviceInfo)
{
    sim_result_ok(result);
    if (fmpDeviceInfo != NULL) sim_device_info(fmpDeviceInfo, fmpInfo.szIpAddress, fmpInfo.wPortNo, NULL);
}

/* The projector behind an output: the output's device, with the model and settings it is made with. */
STUB_API void *iiafmpCreateRmiaProjector(void *phFmpDeviceLib, void *phFmpOutput, RmiaModelInfo modelInfo, RmiaPjSetting fmpSetting)
{
    void *pj = stub_new(0);
    VisualDeviceInfo info;
    stub_get(phFmpOutput, "DeviceInfo", &info, sizeof info);
    sim_projector(pj, &info, &modelInfo, &fmpSetting);
    return pj;
}

STUB_API void iiafmpdFmpCmdExecute_GetFmpModelInfo(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet)
{
    if (pCmdValueSet == NULL) return;
    memset(pCmdValueSet, 0, sizeof *pCmdValueSet);
    stub_strcpy(pCmdValueSet->valueName, sizeof pCmdValueSet->valueName, SIM_FMP_MODEL);
}

STUB_API void iiafmpdFmpCgiExecute_GetMasterIp(void *phFmpDeviceLib, void *phIFmpOutput, FmpInfo *pFmpMasterInfo)
{
    VisualDeviceInfo info;
    stub_get(phIFmpOutput, "DeviceInfo", &info, sizeof info);
    if (pFmpMasterInfo == NULL) return;
    memset(pFmpMasterInfo, 0, sizeof *pFmpMasterInfo);
    stub_strcpy(pFmpMasterInfo->szIpAddress, sizeof pFmpMasterInfo->szIpAddress, info.szIpAddress);
    pFmpMasterInfo->wPortNo = (uint16_t)info.portNo;
}

STUB_API void iiafmpdFmpCgiExecute_GetCmsInfo(void *phFmpDeviceLib, void *phIFmpOutput, ResResult *result, FmpCMSDetail *pFmpCMSDetail)
{
    VisualDeviceInfo info;
    stub_get(phIFmpOutput, "DeviceInfo", &info, sizeof info);
    sim_result_ok(result);
    if (pFmpCMSDetail == NULL) return;
    memset(pFmpCMSDetail, 0, sizeof *pFmpCMSDetail);
    stub_strcpy(pFmpCMSDetail->szIpAddress, sizeof pFmpCMSDetail->szIpAddress, info.szIpAddress);
}

/* --- commands --- */

STUB_API void iiafmpdFmpCmdExecute_GetCustomCommand(void *phFmpDeviceLib, void *phIFmpOutput, int32_t protocolTypes, const char *functionName, const char *commandName, IIAPjCmdValueSet *pCmdValueSet) { cmd_get(phIFmpOutput, functionName, commandName, pCmdValueSet); }
STUB_API void iiafmpdFmpCmdExecute_SetCustomCommand(void *phFmpDeviceLib, void *phIFmpOutput, int32_t protocolTypes, const char *functionName, const char *commandName, IIAPjCmdValueSet *pCmdValueSet) { cmd_set(phIFmpOutput, functionName, commandName, pCmdValueSet); }
STUB_API void iiafmpdFmpCmdExecute_SetIntValueCommand(void *phFmpDeviceLib, void *phIFmpOutput, int32_t protocolTypes, const char *functionName, const char *commandName, int32_t intValue) { cmd_set_int(phIFmpOutput, functionName, commandName, intValue); }
STUB_API void iiafmpdFmpCmdExecute_GetCustomCommandParam(void *phFmpDeviceLib, void *phIFmpOutput, int32_t protocolTypes, const char *functionName, const char *commandName, uint8_t *paramBytes, int32_t *outParamLength) { cmd_param(phIFmpOutput, functionName, commandName, paramBytes, outParamLength); }

/* The geometry modes offer the value set the output has (what the matching Set stored). */
static void list_of(void *output, const char *key, uint32_t cap, IIAPjCmdValueSet *list, uint32_t *avail)
{
    if (list != NULL && cap > 0) stub_get(output, key, list, sizeof *list);
    if (avail != NULL) *avail = 1;
}

STUB_API void iiafmpdFmpCmdExecute_GetGeometoryModeList(void *phFmpDeviceLib, void *phIFmpOutput, uint32_t dwInputListSize, IIAPjCmdValueSet *pCmdValueSetList, uint32_t *pdwAvailListSize) { list_of(phIFmpOutput, "GeometoryMode", dwInputListSize, pCmdValueSetList, pdwAvailListSize); }
/* An output's test patterns: the names the program's pattern page offers for a media processor (device.h). */
STUB_API void iiafmpdFmpCmdExecute_GetTestPatternList(void *phFmpDeviceLib, void *phIFmpOutput, uint32_t dwInputListSize, IIAPjCmdValueSet *pCmdValueSetList, uint32_t *pdwAvailListSize) { sim_list(SIM_PATTERNS, dwInputListSize, pCmdValueSetList, pdwAvailListSize); }

STUB_API void iiafmpdFmpCmdExecute_SetDispCursorCameraLink(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet, IIACameraLinkCursor *pCameraLinkCursor, uint32_t cursorNum)
{
    if (pCmdValueSet != NULL) stub_set(phIFmpOutput, "DispCursorCameraLink", pCmdValueSet, sizeof *pCmdValueSet);
}

STUB_API uint32_t iiafmpdFmpCmdExecute_SetGeoGridPoint(void *phFmpDeviceLib, void *phIFmpOutput, int32_t horCount, int32_t verCount, uint8_t *pointInfo)
{
    stub_seti(phIFmpOutput, "GeoGridPointHor", horCount);
    stub_seti(phIFmpOutput, "GeoGridPointVer", verCount);
    return 0;
}

/* --- CGI content: numbered items, each its data type and its bytes --- */

STUB_API void iiafmpFmpCgiContent_AddData(void *phFmpDeviceLib, void *phFmpCgiContent, int32_t dataType, uint8_t *pbData, uint32_t dwDataLength)
{
    char key[32];
    uint8_t *item = (uint8_t *)malloc(sizeof dataType + dwDataLength);
    memcpy(item, &dataType, sizeof dataType);
    if (pbData != NULL && dwDataLength > 0) memcpy(item + sizeof dataType, pbData, dwDataLength);
    else dwDataLength = 0;
    int64_t n = stub_geti(phFmpCgiContent, "Count");
    snprintf(key, sizeof key, "Item/%lld", (long long)n);
    stub_set(phFmpCgiContent, key, item, sizeof dataType + dwDataLength);
    stub_seti(phFmpCgiContent, "Count", n + 1);
    free(item);
}

STUB_API int16_t iiafmpFmpCgiContent_GetContent(void *phFmpDeviceLib, void *phFmpCgiContent)
{
    return (int16_t)stub_geti(phFmpCgiContent, "Count");
}

/* Item idx of a content (malloc'd; NULL when there is none), its data type and size. */
static uint8_t *item(void *content, int idx, int32_t *type, uint32_t *size)
{
    char key[32];
    snprintf(key, sizeof key, "Item/%d", idx);
    size_t n = stub_get(content, key, NULL, 0);
    if (n < sizeof *type) return NULL;
    uint8_t *data = (uint8_t *)malloc(n);
    stub_get(content, key, data, n);
    memcpy(type, data, sizeof *type);
    memmove(data, data + sizeof *type, n - sizeof *type);
    *size = (uint32_t)(n - sizeof *type);
    return data;
}

STUB_API BOOL32 iiafmpFmpCgiContent_GetData(void *phFmpDeviceLib, void *phFmpCgiContent, int16_t shIdx, int32_t dataType, uint8_t *pbData, uint32_t dwBufferSize, uint32_t *pdwDataLength)
{
    int32_t type;
    uint32_t size;
    uint8_t *data = item(phFmpCgiContent, shIdx, &type, &size);
    if (data == NULL) return 0;
    if (pbData != NULL) memcpy(pbData, data, size < dwBufferSize ? size : dwBufferSize);
    if (pdwDataLength != NULL) *pdwDataLength = size;
    free(data);
    return 1;
}

/* The output keeps, for each data type, the items of that type it was sent last. */
STUB_API void iiafmpdFmpCgiExecute_Upload(void *phFmpDeviceLib, void *phIFmpOutput, void *phIFmpCgiContent)
{
    int count = iiafmpFmpCgiContent_GetContent(phFmpDeviceLib, phIFmpCgiContent);
    int32_t *types = (int32_t *)calloc(count > 0 ? (size_t)count : 1, sizeof *types);
    uint8_t **items = (uint8_t **)calloc(count > 0 ? (size_t)count : 1, sizeof *items);
    uint32_t *sizes = (uint32_t *)calloc(count > 0 ? (size_t)count : 1, sizeof *sizes);
    for (int i = 0; i < count; i++) items[i] = item(phIFmpCgiContent, i, &types[i], &sizes[i]);
    for (int i = 0; i < count; i++) {
        int first = 1;
        for (int j = 0; j < i; j++) first = first && types[j] != types[i];
        if (!first) continue;
        char key[32];
        void *kept = stub_new(0);
        for (int j = i; j < count; j++)
            if (types[j] == types[i]) iiafmpFmpCgiContent_AddData(phFmpDeviceLib, kept, types[j], items[j], sizes[j]);
        snprintf(key, sizeof key, "Cgi/%d", (int)types[i]);
        stub_keep(phIFmpOutput, key, kept);
        stub_free(kept);
    }
    for (int i = 0; i < count; i++) free(items[i]);
    free(types);
    free(items);
    free(sizes);
}

STUB_API void iiafmpdFmpCgiExecute_Download(void *phFmpDeviceLib, void *phIFmpOutput, int32_t dataType, void *phIFmpCgiContent)
{
    char key[32];
    snprintf(key, sizeof key, "Cgi/%d", (int)dataType);
    stub_give(phIFmpOutput, key, phIFmpCgiContent);
}

/* --- markers --- */

STUB_API void iiafmpIndividualMarker_AddEdgeMarker(void *phFmpDeviceLib, void *phIndividualMarker, int32_t edgeType, MarkerPointInfo *pMarkerSolidStart, MarkerPointInfo *pMarkerSolidEnd, MarkerPointInfo *pMarkerDotStart, MarkerPointInfo *pMarkerDotEnd)
{
    MarkerPointInfo points[4] = { { { 0 } } };
    MarkerPointInfo *given[4] = { pMarkerSolidStart, pMarkerSolidEnd, pMarkerDotStart, pMarkerDotEnd };
    char key[32];
    for (int i = 0; i < 4; i++)
        if (given[i] != NULL) points[i] = *given[i];
    snprintf(key, sizeof key, "EdgeMarker/%d", (int)edgeType);
    stub_set(phIndividualMarker, key, points, sizeof points);
}

STUB_API void iiafmpVssLineMarker_AddLineMarker(void *phFmpDeviceLib, void *phVssLineMarker, MarkerLineInfo *pMarkerLineInfo)
{
    char key[32];
    snprintf(key, sizeof key, "LineMarker/%u", (unsigned)stub_list_count(phVssLineMarker, "LineMarkers"));
    if (pMarkerLineInfo != NULL) stub_set(phVssLineMarker, key, pMarkerLineInfo, sizeof *pMarkerLineInfo);
    stub_list_add(phVssLineMarker, "LineMarkers", NULL);
}

/* --- CMS --- */

/* A send carries the package in the folder given, the schedule.json that the CMS package builder writes there: a
 * folder without it is refused ("false"). The send's progress is the user data, as "total&sent" bytes. */
static void send_package(void *device, const char *key, const char *folder, ResResult *result)
{
    char path[1024], progress[48];
    uint32_t size = 0;
    snprintf(path, sizeof path, "%s/schedule.json", folder != NULL ? folder : "");
    uint8_t *package = sim_read_file(path, &size);
    snprintf(progress, sizeof progress, "%u&%u", (unsigned)size, (unsigned)size);
    stub_set(device, "UserData", progress, strlen(progress));
    if (package == NULL) {
        memset(result, 0, sizeof *result);
        result->ResponseCode = 404;
        stub_strcpy(result->Result_cd, sizeof result->Result_cd, "false");
        stub_strcpy(result->Error_cd, sizeof result->Error_cd, "no schedule.json in the folder");
        return;
    }
    free(package);
    stub_sets(device, key, folder);
    sim_result_ok(result);
}

STUB_API void iiafmpdFmpCms_SendCmsData(void *phFmpDeviceLib, void *phIFmpDevice, const char *szCmsFolder, const char *szWorkFolder, ResResult *result)
{
    send_package(phIFmpDevice, "CmsFolder", szCmsFolder, result);
}

STUB_API void iiafmpdFmpCms_SendPlayListData(void *phFmpDeviceLib, void *phIFmpDevice, const char *szCmsFolder, const char *szWorkFolder, ResResult *result)
{
    send_package(phIFmpDevice, "PlayListFolder", szCmsFolder, result);
}

STUB_API int32_t iiafmpdFmpCmsExecute_GetUserData(void *phFmpDeviceLib, void *phIFmpDevice, uint8_t *paramBytes, int32_t *outParamLength)
{
    size_t n = stub_get(phIFmpDevice, "UserData", NULL, 0);
    if (n > CMD_PARAM_CAP) n = CMD_PARAM_CAP;
    if (paramBytes != NULL) stub_get(phIFmpDevice, "UserData", paramBytes, n);
    if (outParamLength != NULL) *outParamLength = (int32_t)n;
    return 0;
}

/* --- colour images: the pixels set for a path are what a get for that path gives --- */

STUB_API void iiafmpColorImageManager_SetPngData(void *phFmpDeviceLib, const char *szOutFilePath, uint8_t *pbFileData, uint32_t dwDataSize)
{
    if (szOutFilePath != NULL) stub_set(NULL, szOutFilePath, pbFileData, pbFileData != NULL ? dwDataSize : 0);
}

STUB_API void iiafmpColorImageManager_GetPngData(void *phFmpDeviceLib, const char *szOutFilePath, uint8_t *pbData, uint32_t dwDataSize, uint32_t *pdwWriteSize)
{
    size_t n = szOutFilePath != NULL ? stub_get(NULL, szOutFilePath, NULL, 0) : 0;
    if (n > dwDataSize) n = dwDataSize;
    if (pbData != NULL && n > 0) stub_get(NULL, szOutFilePath, pbData, n);
    if (pdwWriteSize != NULL) *pdwWriteSize = (uint32_t)n;
}

/* --- text "encryption" --- */

static void same_text(const uint8_t *inBuff, int32_t inBuffLen, uint8_t *outBuff, int32_t *outBuffLen)
{
    int32_t n = inBuffLen > 0 ? inBuffLen : 0;
    if (outBuffLen != NULL && *outBuffLen >= 0 && *outBuffLen < n) n = *outBuffLen;
    if (inBuff != NULL && outBuff != NULL) memcpy(outBuff, inBuff, (size_t)n);
    if (outBuffLen != NULL) *outBuffLen = n;
}

STUB_API void iiaCommonUtility_CryptText(uint8_t *inBuff, int32_t inBuffLen, uint8_t *outBuff, int32_t *outBuffLen) { same_text(inBuff, inBuffLen, outBuff, outBuffLen); }
STUB_API void iiaCommonUtility_DeCryptText(uint8_t *inBuff, int32_t inBuffLen, uint8_t *outBuff, int32_t *outBuffLen) { same_text(inBuff, inBuffLen, outBuff, outBuffLen); }
STUB_API void iiaCommonUtility_CryptTextAES(uint8_t *inBuff, int32_t inBuffLen, uint8_t *outBuff, int32_t *outBuffLen, int32_t funcMode) { same_text(inBuff, inBuffLen, outBuff, outBuffLen); }
STUB_API void iiaCommonUtility_DeCryptTextAES(uint8_t *inBuff, int32_t inBuffLen, uint8_t *outBuff, int32_t *outBuffLen) { same_text(inBuff, inBuffLen, outBuff, outBuffLen); }
