/* projector.c: the projectors, object lists, settings and commands of the IIAPjDevice.dll stand-in (README,
 * "Native stand-ins"); not the maker's code. A search reports one simulated projector at the adapter address it is
 * given; a projector set up at any address is that simulated device (device.h), powered on and connected; a virtual
 * projector has its model's resolution (device.h). A setting sent to a projector (warp, edge blend, black level,
 * colour, mask, uniformity) is kept on it and is what a read of the same setting gives back; a file sent by path is
 * kept as its bytes. Serialize writes an object's whole store and DeSerialize restores it. Activation codes are not
 * made. */
#include "device.h"

/* --- projectors --- */

STUB_API void *iiapjdSetupRmiaProjector(void *phPjDeviceLib, const char *pszIpAddress, const char *pszDeviceName, uint32_t dwNTCtrlPort, const char *pszNtcUserID, const char *pszNtcPassword, const char *pszPjlPassword, PjInfo4Rmia *pPjInfo4Rmia, int32_t *errCode)
{
    void *pj = stub_new(0);
    VisualDeviceInfo info;
    sim_device_info(&info, pszIpAddress, dwNTCtrlPort, pszDeviceName);
    sim_projector(pj, &info, NULL, NULL);
    if (errCode != NULL) *errCode = 0;
    return pj;
}

STUB_API void *iiapjdSetupRmiaProjectorVirtual(void *phPjDeviceLib, const char *pszModelName, PjInfo4Rmia pjInfo4Rmia)
{
    void *pj = stub_new(0);
    VisualDeviceInfo info;
    RmiaModelInfo model = { { 0 } };
    sim_device_info(&info, "", 0, pszModelName);
    stub_strcpy(info.szModelName, sizeof info.szModelName, pszModelName);
    sim_model_resolution(pszModelName, &model.FrameResolution);
    sim_projector(pj, &info, &model, NULL);
    stub_set(pj, "PjInfo4Rmia", &pjInfo4Rmia, sizeof pjInfo4Rmia);
    return pj;
}

STUB_API void iiapjdReleaseRmiaProjector(void *phPjDeviceLib, void *phIRmiaProjector)
{
    stub_free(phIRmiaProjector);
}

STUB_API void iiapjdGetPjDeviceInfo(void *dllHandle, void *pjHandle, VisualDeviceInfo *pDeviceInfo, RmiaModelInfo *pModelInfo, RmiaPjSetting *pPjSetting)
{
    stub_get(pjHandle, "DeviceInfo", pDeviceInfo, sizeof *pDeviceInfo);
    stub_get(pjHandle, "ModelInfo", pModelInfo, sizeof *pModelInfo);
    stub_get(pjHandle, "PjSetting", pPjSetting, sizeof *pPjSetting);
}

/* --- searches --- */

STUB_API void iiapjdGenericDetector_SetParams(void *phPjDeviceLib, FpDetectorParam *pParam, const char *authID, const char *authPW, uint32_t portNo)
{
    if (pParam != NULL) stub_set(phPjDeviceLib, "DetectorParam", pParam, sizeof *pParam);
}

STUB_API void iiapjdGenericDetector_GetGenericDevice(void *phPjDeviceLib, uint16_t wInputArraySize, GenericCbDetectedParam *pParam, uint16_t *pwAvailArraySize)
{
    FpDetectorParam adapter;
    stub_get(phPjDeviceLib, "DetectorParam", &adapter, sizeof adapter);
    if (pParam != NULL && wInputArraySize > 0) {
        VisualDeviceInfo info;
        sim_device_info(&info, adapter.AdptIp, 0, NULL);
        memset(pParam, 0, sizeof *pParam);
        sim_address(adapter.AdptIp, (uint8_t *)&pParam->IpAddr);
        sim_mac(adapter.AdptIp, pParam->MacAddr);
        stub_strcpy(pParam->szModelName, sizeof pParam->szModelName, info.szModelName);
        stub_strcpy(pParam->szNickname, sizeof pParam->szNickname, info.szNickname);
        stub_strcpy(pParam->szSerialNo, sizeof pParam->szSerialNo, info.szSerialNo);
    }
    if (pwAvailArraySize != NULL) *pwAvailArraySize = 1;
}

/* --- the object managers of a projector: lists of the objects added to them --- */

STUB_API int32_t iiapjdGetRmiaGeoColorInfoCount(void *phPjDeviceLib, void *phIRmiaObjectMgrGCI) { return (int32_t)stub_list_count(phIRmiaObjectMgrGCI, "Items"); }
STUB_API int32_t iiapjdAddRmiaGeoColorInfo(void *phPjDeviceLib, void *phIRmiaObjectMgrGCI, void *phIRmiaGeoColorInfo) { return (int32_t)stub_list_add(phIRmiaObjectMgrGCI, "Items", phIRmiaGeoColorInfo); }
STUB_API void *iiapjdGetRmiaGeoColorInfo(void *phPjDeviceLib, void *phIRmiaObjectMgrGCI, int32_t idx) { return stub_list_at(phIRmiaObjectMgrGCI, "Items", (uint32_t)idx); }

/* --- names, screens and the objects' own data --- */

static void name_into(void *h, char *pszName)
{
    stub_gets(h, "Name", pszName, STUB_SB_CAP);
}

STUB_API void iiapjdRmiaGeoColorInfo_GetNameInfo(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, int32_t *ProjectorID, char *pszName)
{
    stub_get(phIRmiaGeoColorInfo, "ProjectorID", ProjectorID, sizeof *ProjectorID);
    name_into(phIRmiaGeoColorInfo, pszName);
}

STUB_API void iiapjdRmiaGeoBlackLevelInfo_GetNameInfo(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, int32_t *ProjectorID, char *pszName)
{
    iiapjdRmiaGeoColorInfo_GetNameInfo(phPjDeviceLib, phIRmiaGeoColorInfo, ProjectorID, pszName);
}

STUB_API void *iiapjdRmiaGeoAdjustInfo_GetOtherScreen(void *phPjDeviceLib, void *phIRmiaGeoAdjustInfo, int32_t idx)
{
    char key[32];
    snprintf(key, sizeof key, "OtherScreen/%d", (int)idx);
    return stub_child(phIRmiaGeoAdjustInfo, key);
}

/* A screen's unit size is the grid its positions have been set on. */
STUB_API void iiapjdRmiaGeoOtherScreenTag_SetScreenPos(void *phPjDeviceLib, void *phIRmiaGeoOtherScreenTag, int32_t lUnitY, int32_t lUnitX, RmiaPosition2D pPosition)
{
    char key[48];
    snprintf(key, sizeof key, "ScreenPos/%d/%d", (int)lUnitY, (int)lUnitX);
    stub_set(phIRmiaGeoOtherScreenTag, key, &pPosition, sizeof pPosition);
    if (lUnitX >= stub_geti(phIRmiaGeoOtherScreenTag, "UnitSizeHor")) stub_seti(phIRmiaGeoOtherScreenTag, "UnitSizeHor", lUnitX + 1);
    if (lUnitY >= stub_geti(phIRmiaGeoOtherScreenTag, "UnitSizeVer")) stub_seti(phIRmiaGeoOtherScreenTag, "UnitSizeVer", lUnitY + 1);
}

STUB_API void iiapjdRmiaGeoOtherScreenTag_GetUnitSize(void *phPjDeviceLib, void *phIRmiaGeoOtherScreenTag, int32_t *plUnitSizeHor, int32_t *plUnitSizeVe)
{
    if (plUnitSizeHor != NULL) *plUnitSizeHor = (int32_t)stub_geti(phIRmiaGeoOtherScreenTag, "UnitSizeHor");
    if (plUnitSizeVe != NULL) *plUnitSizeVe = (int32_t)stub_geti(phIRmiaGeoOtherScreenTag, "UnitSizeVer");
}

static void serialize(void *h, uint8_t *pbFileData, uint32_t dwDataSize, uint32_t *pdwWriteSize)
{
    uint32_t n = stub_save(h, pbFileData, dwDataSize);
    if (pdwWriteSize != NULL) *pdwWriteSize = n <= dwDataSize ? n : 0;
}

STUB_API void iiapjdRmiaGeoAdjustInfo_DeSerialize(void *phPjDeviceLib, void *phIRmiaGeoAdjustInfo, uint8_t *pbFileData, uint32_t dwDataSize) { stub_load(phIRmiaGeoAdjustInfo, pbFileData, dwDataSize); }

STUB_API void iiapjdRmiaGeoColorInfo_Serialize(void *phPjDeviceLib, void *phIRmiaLookUpTableList, uint8_t *pbFileData, uint32_t dwDataSize, uint32_t *pdwWriteSize) { serialize(phIRmiaLookUpTableList, pbFileData, dwDataSize, pdwWriteSize); }
STUB_API void iiapjdRmiaGeoColorInfo_DeSerialize(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, uint8_t *pbFileData, uint32_t dwDataSize) { stub_load(phIRmiaGeoColorInfo, pbFileData, dwDataSize); }
STUB_API void iiapjdRmiaGeoBlackLevelInfo_Serialize(void *phPjDeviceLib, void *phIRmiaLookUpTableList, uint8_t *pbFileData, uint32_t dwDataSize, uint32_t *pdwWriteSize) { serialize(phIRmiaLookUpTableList, pbFileData, dwDataSize, pdwWriteSize); }
STUB_API void iiapjdRmiaGeoBlackLevelInfo_DeSerialize(void *phPjDeviceLib, void *phIRmiaGeoBlackLevelInfo, uint8_t *pbFileData, uint32_t dwDataSize) { stub_load(phIRmiaGeoBlackLevelInfo, pbFileData, dwDataSize); }

STUB_API void iiapjdRmiaGeoMaskFrame_GetMaskFrameDataSize(void *phPjDeviceLib, void *phIRmiaGeoMaskFrame, RmiaUnitSize *pFrameSize, int32_t *dwMaskDataSize)
{
    stub_get(phIRmiaGeoMaskFrame, "FrameSize", pFrameSize, sizeof *pFrameSize);
    if (dwMaskDataSize != NULL) *dwMaskDataSize = (int32_t)stub_get(phIRmiaGeoMaskFrame, "data", NULL, 0);
}

STUB_API void iiapjdRmiaGeoMaskFrame_AccessMaskInfo(void *phPjDeviceLib, void *phIRmiaGeoMaskFrame, RmiaUnitSize *pFrameSize, void *sMaskData, int32_t dwInputSize, int32_t *dwMaskDataSize)
{
    size_t n = stub_get(phIRmiaGeoMaskFrame, "data", NULL, 0);
    stub_get(phIRmiaGeoMaskFrame, "FrameSize", pFrameSize, sizeof *pFrameSize);
    if (sMaskData != NULL && dwInputSize > 0) stub_get(phIRmiaGeoMaskFrame, "data", sMaskData, (size_t)dwInputSize);
    if (dwMaskDataSize != NULL) *dwMaskDataSize = (int32_t)(n < (size_t)dwInputSize ? n : (size_t)dwInputSize);
}

STUB_API void iiapjdRmiaGeoUniformityFlexible_GetFlexibleInfoSize(void *phPjDeviceLib, void *phIRmiaGeoUniformityFlexible, RmiaRect *pChangeRange, int64_t *pllColorRgbSize)
{
    stub_get(phIRmiaGeoUniformityFlexible, "ChangeRange", pChangeRange, sizeof *pChangeRange);
    if (pllColorRgbSize != NULL) *pllColorRgbSize = (int64_t)(stub_get(phIRmiaGeoUniformityFlexible, "Colors", NULL, 0) / sizeof(RmiaColorFloatRGB));
}

STUB_API void iiapjdRmiaGeoUniformityFlexible_GetFlexibleInfo(void *phPjDeviceLib, void *phIRmiaGeoUniformityFlexible, RmiaRect *pChangeRange, RmiaColorFloatRGB *pColorRGB, int64_t llInputArraySize, int64_t *pllAvailArraySize)
{
    int64_t n = (int64_t)(stub_get(phIRmiaGeoUniformityFlexible, "Colors", NULL, 0) / sizeof(RmiaColorFloatRGB));
    if (n > llInputArraySize) n = llInputArraySize;
    stub_get(phIRmiaGeoUniformityFlexible, "ChangeRange", pChangeRange, sizeof *pChangeRange);
    if (pColorRGB != NULL && n > 0) stub_get(phIRmiaGeoUniformityFlexible, "Colors", pColorRGB, (size_t)n * sizeof *pColorRGB);
    if (pllAvailArraySize != NULL) *pllAvailArraySize = n;
}

/* --- settings sent to a projector and read back from it --- */

static void keep_file(void *pj, const char *key, const char *path)
{
    uint32_t size;
    uint8_t *data = sim_read_file(path, &size);
    void *copy = stub_new(0);
    stub_load(copy, data, size);
    stub_keep(pj, key, copy);
    free(data);
}

STUB_API void iiapjdRmiaSettingSender_SendWarpDataTemp(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaWarpSendParam *pWarpSendParam, void *phIRmiaGeoAdjustInfo) { stub_keep(phIRmiaProjector, "WarpData", phIRmiaGeoAdjustInfo); }
STUB_API void iiapjdRmiaSettingSender_SendWarpDataMem(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaWarpSendParam *pWarpSendParam, void *phIRmiaGeoAdjustInfo) { stub_keep(phIRmiaProjector, "WarpData", phIRmiaGeoAdjustInfo); }
STUB_API int64_t iiapjdRmiaSettingSender_SendWarpDataTempByPath(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaWarpSendParam *pWarpSendParam, const char *prjPath) { keep_file(phIRmiaProjector, "WarpData", prjPath); return 0; }
STUB_API int64_t iiapjdRmiaSettingSender_SendWarpDataMemByPath(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaWarpSendParam *pWarpSendParam, const char *prjPath) { keep_file(phIRmiaProjector, "WarpData", prjPath); return 0; }
STUB_API void iiapjdRmiaSettingSender_SendEdgeBlendingData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, void *phIRmiaGeoAdjustInfo) { stub_keep(phIRmiaProjector, "EdgeBlendingData", phIRmiaGeoAdjustInfo); }
STUB_API void iiapjdRmiaSettingSender_SendEdgeBlendingDataByPath(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, const char *prjPath, BOOL32 isColorEnable) { keep_file(phIRmiaProjector, "EdgeBlendingData", prjPath); }
STUB_API void iiapjdRmiaSettingSender_SendEdgeBlendingBLKData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, void *phIRmiaGeoAdjustInfo, BOOL32 bBLKFlag) { stub_keep(phIRmiaProjector, "EdgeBlendingBLKData", phIRmiaGeoAdjustInfo); }
STUB_API void iiapjdRmiaSettingSender_SendColorData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, void *phIRmiaGeoColorInfo) { stub_keep(phIRmiaProjector, "ColorData", phIRmiaGeoColorInfo); }
STUB_API void iiapjdRmiaSettingSender_SendWhiteBalanceData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, void *phIRmiaGeoColorInfo) { stub_keep(phIRmiaProjector, "WhiteBalanceData", phIRmiaGeoColorInfo); }
STUB_API void iiapjdRmiaSettingSender_SendMaskFrameData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaMaskSendParam pMaskSendParam, void *phIRmiaGeoMaskFrame) { stub_keep(phIRmiaProjector, "MaskFrameData", phIRmiaGeoMaskFrame); }
STUB_API void iiapjdRmiaSettingSender_SendMaskFrameDataByPath(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaMaskSendParam *pMaskSendParam, const char *filePath) { keep_file(phIRmiaProjector, "MaskFrameData", filePath); }
STUB_API void iiapjdRmiaSettingSender_SendMaskLineData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaMaskSendParam *pMaskSendParam, void *phIRmiaGeoMaskLine) { stub_keep(phIRmiaProjector, "MaskLineData", phIRmiaGeoMaskLine); }
STUB_API void iiapjdRmiaSettingSender_SendUniformityGCData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, void *phIRmiaGeoUniformityGradient) { stub_keep(phIRmiaProjector, "UniformityGCData", phIRmiaGeoUniformityGradient); }
STUB_API void iiapjdRmiaSettingSender_SendUniformityFCData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaUniformitySendParam pUniformitySendParam, void *phIRmiaGeoUniformityFlexible) { stub_keep(phIRmiaProjector, "UniformityFCData", phIRmiaGeoUniformityFlexible); }
STUB_API void iiapjdRmiaSettingSender_SendEdgeBlendingSaveData(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector) { }

STUB_API void iiapjdRmiaSettingReader_ReadWarpDataMem(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaWarpSendParam *pWarpReadParam, void *phIRmiaGeoAdjustInfo) { stub_give(phIRmiaProjector, "WarpData", phIRmiaGeoAdjustInfo); }
STUB_API void iiapjdRmiaSettingReader_ReadEdgeBlendingData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, void *phIRmiaGeoAdjustInfo) { stub_give(phIRmiaProjector, "EdgeBlendingData", phIRmiaGeoAdjustInfo); }
STUB_API void iiapjdRmiaSettingReader_ReadEdgeBlendingBLKData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, void *phIRmiaGeoBlackLevelInfo) { stub_give(phIRmiaProjector, "EdgeBlendingBLKData", phIRmiaGeoBlackLevelInfo); }
STUB_API void iiapjdRmiaSettingReader_ReadColorData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, void *phIRmiaGeoColorInfo) { stub_give(phIRmiaProjector, "ColorData", phIRmiaGeoColorInfo); }
STUB_API void iiapjdRmiaSettingReader_ReadMaskFrameData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaMaskReadParam *pMaskReadParam, void *phIRmiaGeoMaskFrame) { stub_give(phIRmiaProjector, "MaskFrameData", phIRmiaGeoMaskFrame); }
STUB_API void iiapjdRmiaSettingReader_ReadMaskLineData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaMaskReadParam *pMaskReadParam, void *phIRmiaGeoMaskLine) { stub_give(phIRmiaProjector, "MaskLineData", phIRmiaGeoMaskLine); }

/* The reads that hand an object back: into the one given, or a new one when none is given. */
static void give_object(void *pj, const char *key, void **obj)
{
    if (obj == NULL) return;
    if (*obj == NULL) *obj = stub_new(0);
    stub_give(pj, key, *obj);
}

STUB_API void iiapjdRmiaSettingReader_ReadWarpDataTemp(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaWarpSendParam pWarpReadParam, void **phIRmiaGeoAdjustInfo) { give_object(phIRmiaProjector, "WarpData", phIRmiaGeoAdjustInfo); }
STUB_API void iiapjdRmiaSettingReader_ReadWhiteBalanceData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, void **phIRmiaGeoColorInfo) { give_object(phIRmiaProjector, "WhiteBalanceData", phIRmiaGeoColorInfo); }
STUB_API void iiapjdRmiaSettingReader_ReadUniformityGCData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, void **phIRmiaGeoUniformityGradient) { give_object(phIRmiaProjector, "UniformityGCData", phIRmiaGeoUniformityGradient); }
STUB_API void iiapjdRmiaSettingReader_ReadUniformityFCData(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, void **phIRmiaGeoUniformityFlexible) { give_object(phIRmiaProjector, "UniformityFCData", phIRmiaGeoUniformityFlexible); }

STUB_API void iiapjdRmiaSettingSender_SendEBBLAllDataManual(uint32_t type, void *iPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaGeoEBBLMaunalTag rmiaGeoEBBLMaunalTag)
{
    char key[32];
    snprintf(key, sizeof key, "EBBLAllDataManual/%u", (unsigned)type);
    stub_set(phIRmiaProjector, key, &rmiaGeoEBBLMaunalTag, sizeof rmiaGeoEBBLMaunalTag);
}

STUB_API void iiapjdRmiaSettingReader_ReadEBBLAllDataManual(uint32_t type, void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaGeoEBBLMaunalTag *pRmiaGeoEBBLMaunalTag)
{
    char key[32];
    snprintf(key, sizeof key, "EBBLAllDataManual/%u", (unsigned)type);
    stub_get(phIRmiaProjector, key, pRmiaGeoEBBLMaunalTag, sizeof *pRmiaGeoEBBLMaunalTag);
}

STUB_API void iiapjdRmiaSettingSender_SendEdgeBlendingUserGamma(void *iPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, int32_t gamma)
{
    stub_seti(phIRmiaProjector, "EdgeBlendingUserGamma", gamma);
}

STUB_API void iiapjdRmiaSettingSender_GetEdgeBlendingUserGamma(void *iPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, int32_t *gamma)
{
    if (gamma != NULL) *gamma = (int32_t)stub_geti(phIRmiaProjector, "EdgeBlendingUserGamma");
}

/* Uniformity colours as a grid: the grid's size is the one they were sent with. */
STUB_API void iiapjdRmiaSettingSender_SendUniformityFCDataArray(void *phPjDeviceLib, void *phIRmiaSettingSender, void *phIRmiaProjector, RmiaUniformitySendParam pUniformitySendParam, RmiaRect changeArea, RmiaColorFloatRGB *pColorRGB)
{
    size_t n = pUniformitySendParam.gridCountX > 0 && pUniformitySendParam.gridCountY > 0 ? (size_t)pUniformitySendParam.gridCountX * (size_t)pUniformitySendParam.gridCountY : 0;
    stub_set(phIRmiaProjector, "UniformityFCDataArray", &pUniformitySendParam, sizeof pUniformitySendParam);
    stub_set(phIRmiaProjector, "UniformityFCColors", pColorRGB, pColorRGB != NULL ? n * sizeof *pColorRGB : 0);
}

STUB_API void iiapjdRmiaSettingReader_ReadUniformityFCDataArray(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, uint32_t level, uint32_t *horSize, uint32_t *verSize, RmiaColorFloatRGB *pColorRGB)
{
    RmiaUniformitySendParam sent;
    stub_get(phIRmiaProjector, "UniformityFCDataArray", &sent, sizeof sent);
    if (horSize != NULL) *horSize = (uint32_t)sent.gridCountX;
    if (verSize != NULL) *verSize = (uint32_t)sent.gridCountY;
    if (pColorRGB != NULL) stub_get(phIRmiaProjector, "UniformityFCColors", pColorRGB, stub_get(phIRmiaProjector, "UniformityFCColors", NULL, 0));
}

/* A .prj file holds what was sent to the projector as a file; nothing is written when nothing was. */
static void download(void *pj, const char *path)
{
    void *warp = stub_new(0);
    size_t n;
    if (stub_give(pj, "WarpData", warp) && path != NULL && (n = stub_get(warp, "data", NULL, 0)) > 0) {
        uint8_t *data = (uint8_t *)malloc(n);
        FILE *f = fopen(path, "wb");
        stub_get(warp, "data", data, n);
        if (f != NULL) {
            fwrite(data, 1, n, f);
            fclose(f);
        }
        free(data);
    }
    stub_free(warp);
}

STUB_API void iiapjdRmiaSettingReader_DownloadPrjFile(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaWarpSendParam *pWarpReadParam, RmiaMaskSendParam *pMaskReadParam, const char *prjFilePath) { download(phIRmiaProjector, prjFilePath); }
STUB_API void iiapjdRmiaSettingReader_DownloadPrjFileForFreeShape(void *phPjDeviceLib, void *phIRmiaSettingReader, void *phIRmiaProjector, RmiaWarpSendParam *pWarpReadParam, RmiaMaskSendParam *pMaskReadParam, const char *prjFilePath) { download(phIRmiaProjector, prjFilePath); }

/* --- commands --- */

STUB_API int32_t iiapjdPjCmdExecute_GetGeometoryMode(void *phPjDeviceLib, void *phIRmiaProjector, IIAPjCmdValueSet *pCmdValueSet) { cmd_get(phIRmiaProjector, "", "GeometoryMode", pCmdValueSet); return 0; }
STUB_API void iiapjdPjCmdExecute_SetGeometoryMode(void *phPjDeviceLib, void *phIRmiaProjector, IIAPjCmdValueSet *pCmdValueSet) { cmd_set(phIRmiaProjector, "", "GeometoryMode", pCmdValueSet); }
STUB_API void iiapjdPjCmdExecute_GetGeometoryModeList(void *phPjDeviceLib, void *phIRmiaProjector, uint32_t dwInputListSize, IIAPjCmdValueSet *pCmdValueSetList, uint32_t *pdwAvailListSize) { cmd_list(phIRmiaProjector, "", "GeometoryMode", dwInputListSize, pCmdValueSetList, pdwAvailListSize); }
/* The test pattern is the projector's TEST PATTERN command. */
STUB_API void iiapjdPjCmdExecute_GetTestPattern(void *phPjDeviceLib, void *phIRmiaProjector, IIAPjCmdValueSet *pCmdValueSet) { cmd_get(phIRmiaProjector, "TEST PATTERN", "TEST PATTERN", pCmdValueSet); }
STUB_API void iiapjdPjCmdExecute_SetTestPattern(void *phPjDeviceLib, void *phIRmiaProjector, IIAPjCmdValueSet *pCmdValueSet) { cmd_set(phIRmiaProjector, "TEST PATTERN", "TEST PATTERN", pCmdValueSet); }
STUB_API void iiapjdPjCmdExecute_GetTestPatternList(void *phPjDeviceLib, void *phIRmiaProjector, uint32_t dwInputListSize, IIAPjCmdValueSet *pCmdValueSetList, uint32_t *pdwAvailListSize) { cmd_list(phIRmiaProjector, "TEST PATTERN", "TEST PATTERN", dwInputListSize, pCmdValueSetList, pdwAvailListSize); }

STUB_API int32_t iiapjdPjCmdExecute_GetCustomCommand(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, IIAPjCmdValueSet *pCmdValueSet) { cmd_get(phIRmiaProjector, functionName, commandName, pCmdValueSet); return 0; }
STUB_API int32_t iiapjdPjCmdExecute_SetCustomCommand(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, IIAPjCmdValueSet *pCmdValueSet) { cmd_set(phIRmiaProjector, functionName, commandName, pCmdValueSet); return 0; }
STUB_API int32_t iiapjdPjCmdExecute_SetStringValueCommand(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, uint64_t valueSetIndex, const char *strValue) { cmd_set_text(phIRmiaProjector, functionName, commandName, strValue); return 0; }
STUB_API int32_t iiapjdPjCmdExecute_GetCustomCommandParam(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, uint8_t *paramBytes, int32_t *outParamLength) { return cmd_param(phIRmiaProjector, functionName, commandName, paramBytes, outParamLength); }
STUB_API void iiapjdPjCmdExecute_GetValueSetList(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, uint32_t dwInputListSize, IIAPjCmdValueSet *pCmdValueSetList, uint32_t *pdwAvailListSize) { cmd_list(phIRmiaProjector, functionName, commandName, dwInputListSize, pCmdValueSetList, pdwAvailListSize); }

STUB_API int32_t iiapjdPjCmdExecute_IsSupportCommand(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, BOOL32 *pbSupport)
{
    if (pbSupport != NULL) *pbSupport = 1;
    return 0;
}

/* The commands whose value sets carry a value and its range: the ones set last, three for each colour-matching
 * command (name beginning "COLOR MATCHING-": the 3- and 7-colour colours and the measured-mode data) but the
 * 3-colour white, one for it and every other command. */
static void other_key(char *key, size_t cap, const char *func, const char *cmd)
{
    cmd_key(key, cap, func, cmd);
    strncat(key, "/Other", cap - strlen(key) - 1);
}

static uint32_t other_count(const char *cmd)
{
    return cmd != NULL && strncmp(cmd, "COLOR MATCHING-", 15) == 0 && strcmp(cmd, "COLOR MATCHING-3COLORS-WHITE") != 0 ? 3 : 1;
}

/* An integer sent to a command is also the value (a whole number) of the value set it is sent to. */
STUB_API int32_t iiapjdPjCmdExecute_SetIntValueCommand(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, uint64_t valueSetIndex, int32_t intValue)
{
    char key[320];
    IIAPjCmdValueSetOther v;
    cmd_set_int(phIRmiaProjector, functionName, commandName, intValue);
    if (valueSetIndex == 0) {
        other_key(key, sizeof key, functionName, commandName);
        stub_get(phIRmiaProjector, key, &v, sizeof v);
        v.Type = 1; /* VP_Int */
        v.Value = intValue;
        stub_set(phIRmiaProjector, key, &v, sizeof v);
    }
    return 0;
}

STUB_API void iiapjdPjCmdExecute_SetCustomCommandOther(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, IIAPjCmdValueSetOther *pCmdValueSetList)
{
    char key[320];
    other_key(key, sizeof key, functionName, commandName);
    if (pCmdValueSetList != NULL) stub_set(phIRmiaProjector, key, pCmdValueSetList, other_count(commandName) * sizeof *pCmdValueSetList);
}

STUB_API void iiapjdPjCmdExecute_GetCustomCommandOtherByIndex(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, int32_t valueSetIndex, IIAPjCmdValueSetOther *pCmdValueSetList)
{
    char key[320];
    other_key(key, sizeof key, functionName, commandName);
    if (pCmdValueSetList != NULL) stub_get(phIRmiaProjector, key, pCmdValueSetList, sizeof *pCmdValueSetList);
}

STUB_API void iiapjdPjCmdExecute_GetCustomCommandOther(void *phPjDeviceLib, void *phIRmiaProjector, int32_t protocolTypes, const char *functionName, const char *commandName, uint32_t dwInputListSize, IIAPjCmdValueSetOther *pCmdValueSetList, uint32_t *pdwAvailListSize)
{
    char key[320];
    IIAPjCmdValueSetOther v[3];
    uint32_t n = other_count(commandName);
    other_key(key, sizeof key, functionName, commandName);
    stub_get(phIRmiaProjector, key, v, sizeof v);
    if (pCmdValueSetList != NULL) memcpy(pCmdValueSetList, v, (dwInputListSize < n ? dwInputListSize : n) * sizeof *v);
    if (pdwAvailListSize != NULL) *pdwAvailListSize = n;
}

/* A command sent as text is answered with its own text. */
STUB_API int32_t iiapjdPjCmdExecute_SetCustomSCommand(void *phPjDeviceLib, void *phIRmiaProjector, const char *sCommand, char **rCommand)
{
    if (rCommand != NULL) {
        free(*rCommand);
        *rCommand = stub_strdup(sCommand ? sCommand : "");
    }
    return 0;
}

STUB_API uint32_t iiapjdPjCmdExecute_SetGeoGridPoint(void *phPjDeviceLib, void *phIRmiaProjector, BOOL32 isAllPoint, int32_t horCount, int32_t verCount, uint8_t *pointInfo)
{
    stub_seti(phIRmiaProjector, "GeoGridPointHor", horCount);
    stub_seti(phIRmiaProjector, "GeoGridPointVer", verCount);
    return 0;
}

STUB_API void iiapjdPjCmdExecute_SetDispCursorCameraLink(void *phPjDeviceLib, void *phIRmiaProjector, IIAPjCmdValueSet *pCmdValueSet, IIACameraLinkCursor *pCameraLinkCursor, uint32_t cursorNum)
{
    cmd_set(phIRmiaProjector, "", "DispCursorCameraLink", pCmdValueSet);
}

/* --- CGI transfers: data sent for a target is what a receive of that target gives --- */

static void send_data(void *pj, const char *what, uint32_t target, const uint8_t *data, uint32_t size)
{
    char key[48];
    snprintf(key, sizeof key, "%s/%u", what, (unsigned)target);
    stub_set(pj, key, data, data != NULL ? size : 0);
}

static void recv_data(void *pj, const char *what, uint32_t target, uint8_t *data, uint32_t cap, uint32_t *size)
{
    char key[48];
    snprintf(key, sizeof key, "%s/%u", what, (unsigned)target);
    size_t n = stub_get(pj, key, NULL, 0);
    if (data != NULL && cap > 0) stub_get(pj, key, data, cap);
    if (size != NULL) *size = (uint32_t)(n < cap ? n : cap);
}

STUB_API void iiapjdPjCgiExecutor_SendUserTestPattern(void *phPjDeviceLib, void *phIRmiaProjector, uint8_t *phImageData, uint32_t dwImageSize, uint32_t dwType) { send_data(phIRmiaProjector, "UserTestPattern", dwType, phImageData, dwImageSize); }
STUB_API void iiapjdPjCgiExecutor_SendMaskMarkerData(void *phPjDeviceLib, void *phIRmiaProjector, uint8_t *pbData, uint32_t dwBufferSize) { send_data(phIRmiaProjector, "MaskMarker", 0, pbData, dwBufferSize); }
STUB_API void iiapjdPjCgiExecutor_SendFreeShapeEdgeblengingData(void *phPjDeviceLib, void *phIRmiaProjector, uint8_t *pbData, uint32_t dwBufferSize, uint32_t dwTarget) { send_data(phIRmiaProjector, "FreeShapeEB", dwTarget, pbData, dwBufferSize); }
STUB_API void iiapjdPjCgiExecutor_RecvFreeShapeEdgeblengingData(void *phPjDeviceLib, void *phIRmiaProjector, uint32_t dwTarget, uint8_t *pbData, uint32_t dwBufferSize, uint32_t *dwBufferSizeReal) { recv_data(phIRmiaProjector, "FreeShapeEB", dwTarget, pbData, dwBufferSize, dwBufferSizeReal); }

STUB_API void iiapjdPjCgiExecutor_SendFreeShapeBlackLevelData(void *phPjDeviceLib, void *phIRmiaProjector, uint8_t *pbDataR, uint32_t dwBufferSizeR, uint8_t *pbDataG, uint32_t dwBufferSizeG, uint8_t *pbDataB, uint32_t dwBufferSizeB, uint32_t dwTarget)
{
    send_data(phIRmiaProjector, "FreeShapeBL-R", dwTarget, pbDataR, dwBufferSizeR);
    send_data(phIRmiaProjector, "FreeShapeBL-G", dwTarget, pbDataG, dwBufferSizeG);
    send_data(phIRmiaProjector, "FreeShapeBL-B", dwTarget, pbDataB, dwBufferSizeB);
}

STUB_API void iiapjdPjCgiExecutor_RecvFreeShapeBlackLevelData(void *phPjDeviceLib, void *phIRmiaProjector, uint32_t dwTarget, uint32_t dwBufferSize, uint8_t *pbDataR, uint32_t *dwBufferSizeRealR, uint8_t *pbDataG, uint32_t *dwBufferSizeRealG, uint8_t *pbDataB, uint32_t *dwBufferSizeRealB)
{
    recv_data(phIRmiaProjector, "FreeShapeBL-R", dwTarget, pbDataR, dwBufferSize, dwBufferSizeRealR);
    recv_data(phIRmiaProjector, "FreeShapeBL-G", dwTarget, pbDataG, dwBufferSize, dwBufferSizeRealG);
    recv_data(phIRmiaProjector, "FreeShapeBL-B", dwTarget, pbDataB, dwBufferSize, dwBufferSizeRealB);
}
