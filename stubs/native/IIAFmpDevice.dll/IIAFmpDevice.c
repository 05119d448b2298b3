/* IIAFmpDevice.c: stand-in for the media-processor library IIAFmpDevice.dll (README, "Native stand-ins"); not the maker's code.
 * The calls that only keep values: what a Set or Initialize stores on its object is what the matching Get
 * returns, never-set values read as zero; Create and Release make and drop objects. The calls with more to them are in fmp.c and routing.c. */
#include "stub.h"
#include "iia_types.h"

STUB_API void *iiafmpInitLibrary(void)
{
    return stub_new(0);
}

STUB_API void iiafmpFinishLibrary(void *phFmpDeviceLib)
{
    stub_free(phFmpDeviceLib);
}

STUB_API void *iiafmpCreateFmpManagerSync(void *phFmpDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiafmpReleaseFmpManagerSync(void *phFmpDeviceLib, void *phFmpManagerSync)
{
    stub_free(phFmpManagerSync);
}

STUB_API void iiafmpFmpManagerSync_Initialize(void *phFmpDeviceLib, void *phFmpManagerSync)
{
}

STUB_API void iiafmpFmpManagerSync_Finalize(void *phFmpDeviceLib, void *phFmpManagerSync)
{
}

STUB_API void iiafmpSetXmlDirectry(void *phFmpDeviceLib, const char *pszXmlDirectry)
{
    stub_sets(phFmpDeviceLib, "XmlDirectry", pszXmlDirectry);
}

STUB_API void iiafmpReleaseFmpDevice(void *phFmpDeviceLib, void *phFmpDevice)
{
    stub_free(phFmpDevice);
}

STUB_API void iiafmpReleaseFmpOutput(void *phFmpDeviceLib, void *phFmpOutput)
{
    stub_free(phFmpOutput);
}

STUB_API void *iiafmpCreateFmpCgiContent(void *phFmpDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiafmpReleaseFmpCgiContent(void *phFmpDeviceLib, void *phFmpCgiContent)
{
    stub_free(phFmpCgiContent);
}

STUB_API void *iiafmpCreateIndividualMarker(void *phFmpDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiafmpReleaseIndividualMarker(void *phFmpDeviceLib, void *phIndividualMarker)
{
    stub_free(phIndividualMarker);
}

STUB_API void *iiafmpCreateVssLineMarker(void *phFmpDeviceLib)
{
    return stub_new(0);
}

STUB_API void iiafmpReleaseVssLineMarker(void *phFmpDeviceLib, void *phVssLineMarker)
{
    stub_free(phVssLineMarker);
}

STUB_API void iiafmpVssLineMarker_SetMode(void *phFmpDeviceLib, void *phVssLineMarker, int32_t mode)
{
    stub_set(phVssLineMarker, "Mode", &mode, sizeof mode);
}

STUB_API void iiafmpdFmpCgiExecute_SetCalibMode(void *phFmpDeviceLib, void *phIFmpOutput, BOOL32 bEnable)
{
    stub_set(phIFmpOutput, "CalibMode", &bEnable, sizeof bEnable);
}

STUB_API BOOL32 iiafmpdFmpCgiExecute_GetActivation(void *phFmpDeviceLib, void *phIFmpOutput, uint32_t dwCls, uint32_t dwFunc)
{
    char key[96]; snprintf(key, sizeof key, "Activation/%d/%d", (int)dwCls, (int)dwFunc);
    BOOL32 v;
    stub_get(phIFmpOutput, key, &v, sizeof v);
    return v;
}

STUB_API void iiafmpdFmpCgiExecute_SetColorImage(void *phFmpDeviceLib, void *phIFmpOutput, RmiaColorRGB *pColor)
{
    if (pColor != NULL) stub_set(phIFmpOutput, "ColorImage", pColor, sizeof *pColor);
}

STUB_API void iiafmpdFmpCgiExecute_SetDGColorPattern(void *phFmpDeviceLib, void *phIFmpOutputpColor)
{
}

STUB_API void iiafmpdFmpCgiExecute_SetDG3chPattern(void *phFmpDeviceLib, void *phIFmpOutput, int32_t colorType)
{
    stub_set(phIFmpOutput, "DG3chPattern", &colorType, sizeof colorType);
}

STUB_API void iiafmpdFmpCgiExecute_SetDGGrayPattern(void *phFmpDeviceLib, void *phIFmpOutput, int32_t colorType)
{
    stub_set(phIFmpOutput, "DGGrayPattern", &colorType, sizeof colorType);
}

STUB_API void iiafmpdFmpCgiExecute_SetUserContent(void *phFmpDeviceLib, void *phIFmpOutput, uint32_t dwContentID)
{
    stub_set(phIFmpOutput, "UserContent", &dwContentID, sizeof dwContentID);
}

STUB_API void iiafmpdFmpCgiExecute_SetEBMultipleMarker(void *phFmpDeviceLib, void *phIFmpOutput, uint32_t dwInputListSize, void *pIMultipleMarker)
{
    stub_set(phIFmpOutput, "InputListSize", &dwInputListSize, sizeof dwInputListSize);
    stub_setp(phIFmpOutput, "IMultipleMarker", pIMultipleMarker);
}

STUB_API void iiafmpdFmpCgiExecute_SetEBIndividualMarker(void *phFmpDeviceLib, void *phIFmpOutput, void *pIndividualMarker)
{
    stub_setp(phIFmpOutput, "EBIndividualMarker", pIndividualMarker);
}

STUB_API void iiafmpdFmpCgiExecute_SetEBVssLineMarker(void *phFmpDeviceLib, void *phIFmpOutput, void *pVssLineMarker)
{
    stub_setp(phIFmpOutput, "EBVssLineMarker", pVssLineMarker);
}

STUB_API void iiafmpdFmpCgiExecute_SetEBHiddenMarker(void *phFmpDeviceLib, void *phIFmpOutput)
{
}

STUB_API void iiafmpdFmpCms_SetEndSendFlag(void *phFmpDeviceLib, void *phIFmpDevice, int32_t endFlag)
{
    stub_set(phIFmpDevice, "EndSendFlag", &endFlag, sizeof endFlag);
}

STUB_API void iiafmpdFmpCmdExecute_GetGeometoryMode(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet)
{
    stub_get(phIFmpOutput, "GeometoryMode", pCmdValueSet, sizeof *pCmdValueSet);
}

STUB_API void iiafmpdFmpCmdExecute_SetGeometoryMode(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet)
{
    if (pCmdValueSet != NULL) stub_set(phIFmpOutput, "GeometoryMode", pCmdValueSet, sizeof *pCmdValueSet);
}

STUB_API void iiafmpdFmpCmdExecute_GetTestPattern(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet)
{
    stub_get(phIFmpOutput, "TestPattern", pCmdValueSet, sizeof *pCmdValueSet);
}

STUB_API void iiafmpdFmpCmdExecute_SetTestPattern(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet)
{
    if (pCmdValueSet != NULL) stub_set(phIFmpOutput, "TestPattern", pCmdValueSet, sizeof *pCmdValueSet);
}

STUB_API void iiafmpdFmpCmdExecute_SetDispGridAll(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet, int32_t width, int32_t height, int32_t color)
{
    if (pCmdValueSet != NULL) stub_set(phIFmpOutput, "CmdValueSet", pCmdValueSet, sizeof *pCmdValueSet);
    stub_set(phIFmpOutput, "Width", &width, sizeof width);
    stub_set(phIFmpOutput, "Height", &height, sizeof height);
    stub_set(phIFmpOutput, "Color", &color, sizeof color);
}

STUB_API void iiafmpdFmpCmdExecute_SetDispCursorAll(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet, int32_t positionX, int32_t positionY, int32_t kind)
{
    if (pCmdValueSet != NULL) stub_set(phIFmpOutput, "CmdValueSet", pCmdValueSet, sizeof *pCmdValueSet);
    stub_set(phIFmpOutput, "PositionX", &positionX, sizeof positionX);
    stub_set(phIFmpOutput, "PositionY", &positionY, sizeof positionY);
    stub_set(phIFmpOutput, "Kind", &kind, sizeof kind);
}

STUB_API void iiafmpdFmpCmdExecute_SetPanelOuterFrameCameraLink(void *phFmpDeviceLib, void *phIFmpOutput, IIAPjCmdValueSet *pCmdValueSet)
{
    if (pCmdValueSet != NULL) stub_set(phIFmpOutput, "PanelOuterFrameCameraLink", pCmdValueSet, sizeof *pCmdValueSet);
}

STUB_API uint32_t iiafmpdFmpCmdExecute_CheckConnectStatus(void *phFmpDeviceLib, void *phIFmpOutput)
{
    return 0;
}
