/* IIAPjDevice.c: stand-in for the projector library IIAPjDevice.dll (README, "Native stand-ins"); not the maker's code.
 * The calls that only keep values: what a Set or Initialize stores on its object is what the matching Get
 * returns, never-set values read as zero; Create and Release make and drop objects. The calls with more to them are in projector.c. */
#include "stub.h"
#include "iia_types.h"

STUB_API void *iiapjdInitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iiapjdFinishLibrary(void *phPjDeviceLib)
{
    stub_free(phPjDeviceLib);
}

STUB_API void iiapjdSetXmlDirectry(void *phPjDeviceLib, const char *pszXmlDirectry)
{
    stub_sets(phPjDeviceLib, "XmlDirectry", pszXmlDirectry);
}

STUB_API void *iiapjdCreateRmiaGeoAdjustInfo(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRmiaGeoAdjustInfo_Initialize(void *phPjDeviceLib, void *phIRmiaGeoAdjustInfo, int32_t ProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoAdjustInfo, "ProjectorID", &ProjectorID, sizeof ProjectorID);
    stub_sets(phIRmiaGeoAdjustInfo, "Name", pszName);
}

STUB_API void iiapjdRmiaGeoAdjustInfo_GetEdgeBlendInfo(void *phPjDeviceLib, void *phIRmiaGeoAdjustInfo, RmiaGeoEdgeBlendSettingTag *pEBSettingTag, RmiaGeoEdgeBlendLocationTag *pEBLocationTag, RmiaGeoEdgeBlendBrightInsideTag *pEBBrightInsideTag, RmiaGeoEdgeBlendGammaDataTag *pEBGammaDataTag)
{
    stub_get(phIRmiaGeoAdjustInfo, "EBSettingTag", pEBSettingTag, sizeof *pEBSettingTag);
    stub_get(phIRmiaGeoAdjustInfo, "EBLocationTag", pEBLocationTag, sizeof *pEBLocationTag);
    stub_get(phIRmiaGeoAdjustInfo, "EBBrightInsideTag", pEBBrightInsideTag, sizeof *pEBBrightInsideTag);
    stub_get(phIRmiaGeoAdjustInfo, "EBGammaDataTag", pEBGammaDataTag, sizeof *pEBGammaDataTag);
}

STUB_API void iiapjdRmiaGeoOtherScreenTag_Initialize(void *phPjDeviceLib, void *phIRmiaGeoOtherScreenTag)
{
}

STUB_API void iiapjdRmiaGeoOtherScreenTag_GetScreenPos(void *phPjDeviceLib, void *phIRmiaGeoOtherScreenTag, int32_t lUnitY, int32_t lUnitX, RmiaPosition2D *pPosition)
{
    char key[96]; snprintf(key, sizeof key, "ScreenPos/%d/%d", (int)lUnitY, (int)lUnitX);
    stub_get(phIRmiaGeoOtherScreenTag, key, pPosition, sizeof *pPosition);
}

STUB_API void *iiapjdCreateRmiaGeoColorInfo(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRmiaGeoColorInfo_Initialize(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, int32_t ProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoColorInfo, "ProjectorID", &ProjectorID, sizeof ProjectorID);
    stub_sets(phIRmiaGeoColorInfo, "Name", pszName);
}

STUB_API void iiapjdRmiaGeoColorInfo_SetColorMatching(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, RmiaGeoColorMatchingTag pColorMatchingTag)
{
    stub_set(phIRmiaGeoColorInfo, "ColorMatching", &pColorMatchingTag, sizeof pColorMatchingTag);
}

STUB_API void iiapjdRmiaGeoColorInfo_GetColorMatching(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, RmiaGeoColorMatchingTag *pColorMatchingTag)
{
    stub_get(phIRmiaGeoColorInfo, "ColorMatching", pColorMatchingTag, sizeof *pColorMatchingTag);
}

STUB_API void iiapjdRmiaGeoColorInfo_GetPicture(void *phPjDeviceLib, void *phIRmiaGeoColorInfo, RmiaGeoPictureTag *pPictureTag)
{
    stub_get(phIRmiaGeoColorInfo, "Picture", pPictureTag, sizeof *pPictureTag);
}

STUB_API void iiapjdRmiaGeoColorInfo_Finalize(void *phPjDeviceLib, void *phIRmiaGeoColorInfo)
{
}

STUB_API void *iiapjdCreateRmiaGeoBlackLevelInfo(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRmiaGeoBlackLevelInfo_Initialize(void *phPjDeviceLib, void *phIRmiaGeoBlackLevelInfo, int32_t ProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoBlackLevelInfo, "ProjectorID", &ProjectorID, sizeof ProjectorID);
    stub_sets(phIRmiaGeoBlackLevelInfo, "Name", pszName);
}

STUB_API void iiapjdRmiaGeoBlackLevelInfo_SetEdgeBlendInfo(void *phPjDeviceLib, void *phIRmiaGeoBlackLevelInfo, RmiaGeoEdgeBlendSettingTag *pEBSettingTag, RmiaGeoEdgeBlendLocationTag *pEBLocationTag, RmiaGeoEdgeBlendBrightInsideTag *pEBBrightInsideTag, RmiaGeoEdgeBlendBrightOutsideTag *pEBBrightOutsideTag)
{
    if (pEBSettingTag != NULL) stub_set(phIRmiaGeoBlackLevelInfo, "EBSettingTag", pEBSettingTag, sizeof *pEBSettingTag);
    if (pEBLocationTag != NULL) stub_set(phIRmiaGeoBlackLevelInfo, "EBLocationTag", pEBLocationTag, sizeof *pEBLocationTag);
    if (pEBBrightInsideTag != NULL) stub_set(phIRmiaGeoBlackLevelInfo, "EBBrightInsideTag", pEBBrightInsideTag, sizeof *pEBBrightInsideTag);
    if (pEBBrightOutsideTag != NULL) stub_set(phIRmiaGeoBlackLevelInfo, "EBBrightOutsideTag", pEBBrightOutsideTag, sizeof *pEBBrightOutsideTag);
}

STUB_API void iiapjdRmiaGeoBlackLevelInfo_GetEdgeBlendInfo(void *phPjDeviceLib, void *phIRmiaGeoBlackLevelInfo, RmiaGeoEdgeBlendSettingTag *pEBSettingTag, RmiaGeoEdgeBlendLocationTag *pEBLocationTag, RmiaGeoEdgeBlendBrightInsideTag *pEBBrightInsideTag, RmiaGeoEdgeBlendBrightOutsideTag *pEBBrightOutsideTag)
{
    stub_get(phIRmiaGeoBlackLevelInfo, "EBSettingTag", pEBSettingTag, sizeof *pEBSettingTag);
    stub_get(phIRmiaGeoBlackLevelInfo, "EBLocationTag", pEBLocationTag, sizeof *pEBLocationTag);
    stub_get(phIRmiaGeoBlackLevelInfo, "EBBrightInsideTag", pEBBrightInsideTag, sizeof *pEBBrightInsideTag);
    stub_get(phIRmiaGeoBlackLevelInfo, "EBBrightOutsideTag", pEBBrightOutsideTag, sizeof *pEBBrightOutsideTag);
}

STUB_API void iiapjdRmiaGeoBlackLevelInfo_SetGeoBlackLevelInfo(void *phPjDeviceLib, void *phIRmiaGeoBlackLevelInfo, RmiaGeoBlackLevelLocationTag *pBLLocationTag)
{
    if (pBLLocationTag != NULL) stub_set(phIRmiaGeoBlackLevelInfo, "GeoBlackLevelInfo", pBLLocationTag, sizeof *pBLLocationTag);
}

STUB_API void iiapjdRmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(void *phPjDeviceLib, void *phIRmiaGeoBlackLevelInfo, RmiaGeoBlackLevelLocationTag *pBLLocationTag)
{
    stub_get(phIRmiaGeoBlackLevelInfo, "GeoBlackLevelInfo", pBLLocationTag, sizeof *pBLLocationTag);
}

STUB_API void *iiapjdCreateRmiaGeoMaskFrame(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRmiaGeoMaskFrame_Initialize(void *phPjDeviceLib, void *phIRmiaGeoMaskFrame, int32_t iProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoMaskFrame, "ProjectorID", &iProjectorID, sizeof iProjectorID);
    stub_sets(phIRmiaGeoMaskFrame, "Name", pszName);
}

STUB_API void *iiapjdCreateRmiaGeoMaskLine(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void *iiapjdRemoveRmiaGeoMaskLine(void *phPjDeviceLib, void *phIRmiaGeoMaskLine)
{
    stub_free(phIRmiaGeoMaskLine);
    return NULL;
}

STUB_API void iiapjdRmiaGeoMaskLine_Initialize(void *phPjDeviceLib, void *phIRmiaGeoMaskLine, int32_t iProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoMaskLine, "ProjectorID", &iProjectorID, sizeof iProjectorID);
    stub_sets(phIRmiaGeoMaskLine, "Name", pszName);
}

STUB_API void iiapjdRmiaGeoMaskLine_GetFrameSize(void *phPjDeviceLib, void *phRmiaGeoMaskLine, RmiaUnitSize *pFrameSize)
{
    stub_get(phRmiaGeoMaskLine, "FrameSize", pFrameSize, sizeof *pFrameSize);
}

STUB_API void iiapjdRmiaGeoMaskLine_SetLineInfo(void *phPjDeviceLib, void *phRmiaGeoMaskLine, int32_t idx, int32_t bAvailable, RmiaPosition2D pStartPos, RmiaPosition2D pEndPos)
{
    { char key[96]; snprintf(key, sizeof key, "Available/%d", (int)idx); stub_set(phRmiaGeoMaskLine, key, &bAvailable, sizeof bAvailable); }
    { char key[96]; snprintf(key, sizeof key, "StartPos/%d", (int)idx); stub_set(phRmiaGeoMaskLine, key, &pStartPos, sizeof pStartPos); }
    { char key[96]; snprintf(key, sizeof key, "EndPos/%d", (int)idx); stub_set(phRmiaGeoMaskLine, key, &pEndPos, sizeof pEndPos); }
}

STUB_API void iiapjdRmiaGeoMaskLine_GetLineInfo(void *phPjDeviceLib, void *phRmiaGeoMaskLine, int32_t idx, BOOL32 *pbAvailable, RmiaPosition2D *pStartPos, RmiaPosition2D *pEndPos)
{
    { char key[96]; snprintf(key, sizeof key, "Available/%d", (int)idx); stub_get(phRmiaGeoMaskLine, key, pbAvailable, sizeof *pbAvailable); }
    { char key[96]; snprintf(key, sizeof key, "StartPos/%d", (int)idx); stub_get(phRmiaGeoMaskLine, key, pStartPos, sizeof *pStartPos); }
    { char key[96]; snprintf(key, sizeof key, "EndPos/%d", (int)idx); stub_get(phRmiaGeoMaskLine, key, pEndPos, sizeof *pEndPos); }
}

STUB_API void iiapjdRmiaGeoMaskLine_SetMaskFuncInfo(void *phPjDeviceLib, void *phRmiaGeoMaskLine, BOOL32 isAvailableBitmapMask, BOOL32 isAvailableLineMask, BOOL32 isBitmapInvertON, BOOL32 isLineInvertON)
{
    stub_set(phRmiaGeoMaskLine, "IsAvailableBitmapMask", &isAvailableBitmapMask, sizeof isAvailableBitmapMask);
    stub_set(phRmiaGeoMaskLine, "IsAvailableLineMask", &isAvailableLineMask, sizeof isAvailableLineMask);
    stub_set(phRmiaGeoMaskLine, "IsBitmapInvertON", &isBitmapInvertON, sizeof isBitmapInvertON);
    stub_set(phRmiaGeoMaskLine, "IsLineInvertON", &isLineInvertON, sizeof isLineInvertON);
}

STUB_API void iiapjdRmiaGeoMaskLine_GetMaskFuncInfo(void *phPjDeviceLib, void *phRmiaGeoMaskLine, BOOL32 *isAvailableBitmapMask, BOOL32 *isAvailableLineMask, BOOL32 *isBitmapInvertON, BOOL32 *isLineInvertON)
{
    stub_get(phRmiaGeoMaskLine, "IsAvailableBitmapMask", isAvailableBitmapMask, sizeof *isAvailableBitmapMask);
    stub_get(phRmiaGeoMaskLine, "IsAvailableLineMask", isAvailableLineMask, sizeof *isAvailableLineMask);
    stub_get(phRmiaGeoMaskLine, "IsBitmapInvertON", isBitmapInvertON, sizeof *isBitmapInvertON);
    stub_get(phRmiaGeoMaskLine, "IsLineInvertON", isLineInvertON, sizeof *isLineInvertON);
}

STUB_API void *iiapjdCreateRmiaGeoUniformityFlexible(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRmiaGeoUniformityFlexible_Initialize(void *phPjDeviceLib, void *phIRmiaGeoMaskLine, int32_t iProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoMaskLine, "ProjectorID", &iProjectorID, sizeof iProjectorID);
    stub_sets(phIRmiaGeoMaskLine, "Name", pszName);
}

STUB_API void iiapjdRmiaGeoUniformityFlexible_GetFlexibleMode(void *phPjDeviceLib, void *phIRmiaGeoUniformityFlexible, BOOL32 *bMode)
{
    stub_get(phIRmiaGeoUniformityFlexible, "FlexibleMode", bMode, sizeof *bMode);
}

STUB_API void *iiapjdCreateRmiaGeoUniformityGradient(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRmiaGeoUniformityGradient_Initialize(void *phPjDeviceLib, void *phIRmiaGeoUniformityGradient, int32_t iProjectorID, const char *pszName)
{
    stub_set(phIRmiaGeoUniformityGradient, "ProjectorID", &iProjectorID, sizeof iProjectorID);
    stub_sets(phIRmiaGeoUniformityGradient, "Name", pszName);
}

STUB_API void iiapjdRmiaGeoUniformityGradient_GetGradientInfo(void *phPjDeviceLib, void *phIRmiaGeoUniformityGradient, RmiaColorWRGB *pColorWRGBV, RmiaColorWRGB *pColorWRGBH)
{
    stub_get(phIRmiaGeoUniformityGradient, "ColorWRGBV", pColorWRGBV, sizeof *pColorWRGBV);
    stub_get(phIRmiaGeoUniformityGradient, "ColorWRGBH", pColorWRGBH, sizeof *pColorWRGBH);
}

STUB_API void *iiapjdCreateRmiaSettingSender(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRemoveRmiaSettingSender(void *phPjDeviceLib, void *phIRmiaSettingSender)
{
    stub_free(phIRmiaSettingSender);
}

STUB_API void iiapjdRmiaSettingSender_SetLayout(void *phPjDeviceLib, void *phIRmiaSettingSender, int32_t lVNum, int32_t lHNum, int32_t lSNum)
{
    stub_set(phIRmiaSettingSender, "VNum", &lVNum, sizeof lVNum);
    stub_set(phIRmiaSettingSender, "HNum", &lHNum, sizeof lHNum);
    stub_set(phIRmiaSettingSender, "SNum", &lSNum, sizeof lSNum);
}

STUB_API void *iiapjdCreateRmiaSettingReader(void *phPjDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiapjdRemoveRmiaSettingReader(void *phPjDeviceLib, void *phIRmiaSettingReader)
{
    stub_free(phIRmiaSettingReader);
}

STUB_API BOOL32 iiapjdPjCmdExecute_GetPower(void *phPjDeviceLib, void *phIRmiaProjector)
{
    BOOL32 v;
    if (stub_get(phIRmiaProjector, "Power", &v, sizeof v) == 0) v = 1;
    return v;
}

STUB_API void iiapjdPjCmdExecute_SetPower(void *phPjDeviceLib, void *phIRmiaProjector, BOOL32 bPowerOn)
{
    stub_set(phIRmiaProjector, "Power", &bPowerOn, sizeof bPowerOn);
}

STUB_API BOOL32 iiapjdPjCmdExecute_GetShutter(void *phPjDeviceLib, void *phIRmiaProjector)
{
    BOOL32 v;
    stub_get(phIRmiaProjector, "Shutter", &v, sizeof v);
    return v;
}

STUB_API void iiapjdPjCmdExecute_SetShutter(void *phPjDeviceLib, void *phIRmiaProjector, BOOL32 bShutterOn)
{
    stub_set(phIRmiaProjector, "Shutter", &bShutterOn, sizeof bShutterOn);
}

STUB_API BOOL32 iiapjdPjCmdExecute_GetOsdEnable(void *phPjDeviceLib, void *phIRmiaProjector)
{
    BOOL32 v;
    stub_get(phIRmiaProjector, "OsdEnable", &v, sizeof v);
    return v;
}

STUB_API void iiapjdPjCmdExecute_SetOsdEnable(void *phPjDeviceLib, void *phIRmiaProjector, BOOL32 bOsdEnable)
{
    stub_set(phIRmiaProjector, "OsdEnable", &bOsdEnable, sizeof bOsdEnable);
}

STUB_API void iiapjdPjCmdExecute_SetLensHome(void *phPjDeviceLib, void *phIRmiaProjector)
{
}

STUB_API void iiapjdPjCmdExecute_SetLensShift(void *phPjDeviceLib, void *phIRmiaProjector, int32_t lLensShiftHor, int32_t lLensShiftVer)
{
    stub_set(phIRmiaProjector, "LensShiftHor", &lLensShiftHor, sizeof lLensShiftHor);
    stub_set(phIRmiaProjector, "LensShiftVer", &lLensShiftVer, sizeof lLensShiftVer);
}

STUB_API void iiapjdPjCmdExecute_SetLensZoom(void *phPjDeviceLib, void *phIRmiaProjector, int32_t lLensZoom)
{
    stub_set(phIRmiaProjector, "LensZoom", &lLensZoom, sizeof lLensZoom);
}

STUB_API void iiapjdPjCmdExecute_SetLensFocus(void *phPjDeviceLib, void *phIRmiaProjector, int32_t lLensFocus)
{
    stub_set(phIRmiaProjector, "LensFocus", &lLensFocus, sizeof lLensFocus);
}

STUB_API uint32_t iiapjdPjCmdExecute_CheckConnectStatus(void *phPjDeviceLib, void *phIRmiaProjector)
{
    return 0;
}

STUB_API void iiapjdGenericDetector_Initialize(void *phPjDeviceLib)
{
}

STUB_API void iiapjdGenericDetector_Start(void *phPjDeviceLib)
{
}

STUB_API void iiapjdGenericDetector_Stop(void *phPjDeviceLib)
{
}

STUB_API void iiapjdGenericDetector_Finalize(void *phPjDeviceLib)
{
}

STUB_API void iiapjdPjCmdExecute_SetPanelOuterFrameCameraLink(void *phPjDeviceLib, void *phIRmiaProjector, IIAPjCmdValueSet *pCmdValueSet)
{
    if (pCmdValueSet != NULL) stub_set(phIRmiaProjector, "PanelOuterFrameCameraLink", pCmdValueSet, sizeof *pCmdValueSet);
}
