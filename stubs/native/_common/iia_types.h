/* iia_types.h: the structs and callbacks of the device libraries' calls, mirrored from IIAService's C# definitions
 * (README, "Native stand-ins"): sequential, natural alignment, bool as a 4-byte int, ByValTStr as inline char
 * arrays, other strings as char* that the runtime frees. Not the maker's headers. */
#ifndef LORVIZA_NATIVE_IIA_TYPES_H
#define LORVIZA_NATIVE_IIA_TYPES_H

#include <stdint.h>

typedef struct ActiDeviceInfo {
    char szModelName[64];
    char szSerialNo[64];
} ActiDeviceInfo;

typedef struct ActivationCode {
    char szCode[64];
} ActivationCode;

typedef struct VideoResolution {
    int32_t Width;
    int32_t Height;
} VideoResolution;

typedef struct AravisCameraInfo {
    char deviceId[64];
    char cameraName[64];
    char ipAddress[64];
    char vendor[64];
    char modelName[64];
    char serialNo[64];
    VideoResolution resolution;
} AravisCameraInfo;

typedef struct AravisPixedlFormat {
    uint32_t pixelValue;
} AravisPixedlFormat;

typedef struct DRCommand {
    char *ID;
    char *Path;
    uint32_t DeviceID;
    char *Parmas;
} DRCommand;

typedef struct DRResponse {
    char *ID;
    char *ResponseCode;
    uint32_t DeviceID;
    char *Parmas;
} DRResponse;

typedef struct DRStatus {
    char *ID;
    uint32_t DeviceID;
    char *Category;
    char *Parmas;
} DRStatus;

typedef struct DRTransfer {
    char *ID;
    int32_t Status;
    int32_t ContentDataIdx;
    uint32_t DeviceID;
    char *Parmas;
} DRTransfer;

typedef struct DeviceIDSet {
    uint32_t rsDeviceID;
    uint32_t DeviceID;
} DeviceIDSet;

typedef struct DeviceParam {
    uint32_t rsDeviceID;
    uint32_t deviceID;
    char nickName[64];
    uint32_t gobalAddr;
} DeviceParam;

typedef struct FmpCMSDetail {
    char szIpAddress[64];
    uint16_t wPortNo;
} FmpCMSDetail;

typedef struct FmpCmsInfo {
    char szIpAddress[64];
    uint16_t wPortNo;
} FmpCmsInfo;

typedef struct FmpDRInfo {
    char szIpAddress[64];
    uint16_t wPortNo;
    char szUserName[64];
    char szPassword[64];
} FmpDRInfo;

typedef struct VisualDeviceInfo {
    uint32_t portNo;
    char szIpAddress[64];
    char szManufacturerName[64];
    char szModelName[64];
    char szSerialNo[64];
    char szDeviceGUID[64];
    char szNickname[64];
} VisualDeviceInfo;

typedef struct FmpDeviceInfo {
    char szMacAddress[32];
    uint32_t dwOutputNum;
    VisualDeviceInfo devideInfoList[4];
} FmpDeviceInfo;

typedef struct FmpInfo {
    char szIpAddress[64];
    uint16_t wPortNo;
    char szUserName[64];
    char szPassword[64];
} FmpInfo;

typedef struct FpDetectorParam {
    char AdptIp[64];
} FpDetectorParam;

typedef struct GenericCbDetectedParam {
    uint32_t IpAddr;
    uint8_t MacAddr[6];
    char szModelName[64];
    char szNickname[64];
    char szSerialNo[64];
} GenericCbDetectedParam;

typedef struct IIACameraLinkCursor {
    uint8_t isOnOff;
    uint8_t gridNo;
    uint32_t positionX;
    uint32_t positionY;
    uint8_t colorR;
    uint8_t colorG;
    uint8_t colorB;
} IIACameraLinkCursor;

typedef struct IIAMesh {
    int32_t vertexxCount;
    int32_t vertexyCount;
    int32_t vertexzCount;
    int32_t normalxCount;
    int32_t normalyCount;
    int32_t normalzCount;
    int32_t uvxCount;
    int32_t uvyCount;
    int32_t indicesCount;
    float vertexx[4096];
    float vertexy[4096];
    float vertexz[4096];
    float normalx[4096];
    float normaly[4096];
    float normalz[4096];
    float uvx[4096];
    float uvy[4096];
    int32_t indices[4096];
} IIAMesh;

typedef struct IIAPjCmdValueSet {
    int32_t valueIdx;
    char valueName[128];
    char qValue[128];
} IIAPjCmdValueSet;

typedef struct IIAPjCmdValueSetOther {
    int32_t valueIdx;
    int32_t Value;
    int32_t Type;
    int32_t max;
    int32_t min;
    char Description[128];
} IIAPjCmdValueSetOther;

typedef struct ImageContentInfo {
    char szFilePath[512];
} ImageContentInfo;

typedef struct ImageProviderEBStatus {
    BOOL32 bEnable;
    double startRatio;
    double widthRatio;
    double gammaValue;
} ImageProviderEBStatus;

typedef struct ImageProviderLine {
    BOOL32 bEnable;
    double xRatio1;
    double yRatio1;
    double xRatio2;
    double yRatio2;
} ImageProviderLine;

typedef struct LedConnectParam {
    uint32_t dwIpAddr;
    uint16_t wPortNo;
    char szUserName[128];
    char szPassword[128];
} LedConnectParam;

typedef struct LedMgrSearchParam {
    uint32_t dwStartIpAddr;
    uint32_t dwEndIpAddr;
    uint16_t wPortNo;
    char sUserName[128];
    char sPassword[128];
} LedMgrSearchParam;

typedef struct RmiaColorRGB {
    uint8_t R;
    uint8_t G;
    uint8_t B;
    uint8_t A;
} RmiaColorRGB;

typedef struct RmiaPosition2D {
    double X;
    double Y;
} RmiaPosition2D;

typedef struct MarkerLineInfo {
    RmiaColorRGB Color;
    uint16_t Width;
    uint16_t Attribute;
    RmiaPosition2D Anchor_1;
    RmiaPosition2D CtrlPoint_1;
    RmiaPosition2D Anchor_2;
    RmiaPosition2D CtrlPoint_2;
} MarkerLineInfo;

typedef struct MarkerPointInfo {
    RmiaPosition2D Anchor;
    RmiaPosition2D CtrlPoint_1;
    RmiaPosition2D CtrlPoint_2;
} MarkerPointInfo;

typedef struct NikonCameraInfo {
    int32_t nID;
    char cameraName[64];
    char dllName[64];
    char vendor[64];
    char model[64];
    char serialNo[64];
} NikonCameraInfo;

typedef struct NikonStringBuffer {
    char strValue[4096];
} NikonStringBuffer;

typedef struct PjCbDetectedParam {
    uint32_t IpAddr;
    uint8_t MacAddr[6];
} PjCbDetectedParam;

typedef struct PjDetectorParam {
    uint16_t LocalPort;
    uint32_t LocalAddr;
} PjDetectorParam;

typedef struct PjInfo4Rmia {
    BOOL32 OldType;
    char MajorId[8];
    char MinorId[4];
    char ExtId[4];
    char SeriesName[4];
} PjInfo4Rmia;

typedef struct ResResult {
    BOOL32 Result;
    int32_t ResponseCode;
    char Result_cd[16];
    char Error_cd[128];
    char UserData[128];
} ResResult;

typedef struct RmiaCaptureRange {
    int32_t lVerStartIdx;
    int32_t lVerEndIdx;
    int32_t lHorStartIdx;
    int32_t lHorEndIdx;
} RmiaCaptureRange;

typedef struct RmiaColorFloatRGB {
    float R;
    float G;
    float B;
} RmiaColorFloatRGB;

typedef struct RmiaColorWRGB {
    int32_t W;
    int32_t R;
    int32_t G;
    int32_t B;
} RmiaColorWRGB;

typedef struct RmiaDetectPoint {
    RmiaPosition2D Camera;
    RmiaPosition2D Projector;
    int32_t ErrorFlag;
    int32_t ColorID;
    RmiaPosition2D CamDbg1;
    RmiaPosition2D CamDbg2;
    int32_t Label;
} RmiaDetectPoint;

typedef struct RmiaGeoAutoCalibTag {
    char Result[64];
    double BestZoom;
    RmiaPosition2D BestShift;
    int32_t HorizontalBlendingWidth;
    int32_t VerticalBlendingWidth;
    int32_t OANeighbor;
    RmiaPosition2D GuidePosLeft;
    RmiaPosition2D GuidePosUpper;
    RmiaPosition2D GuidePosRight;
    RmiaPosition2D GuidePosLower;
} RmiaGeoAutoCalibTag;

typedef struct RmiaGeoBLLocationTag {
    int32_t INTERLOCKED;
    uint32_t COLOR;
    int32_t BLACKBORDERWIDTH;
    int32_t FREESHAPE;
    int32_t ADJUSTMENTPOINTS;
    double POINT[33];
} RmiaGeoBLLocationTag;

typedef struct RmiaGeoBlackLevelLocationTag {
    RmiaGeoBLLocationTag LEFT;
    RmiaGeoBLLocationTag UPPER;
    RmiaGeoBLLocationTag RIGHT;
    RmiaGeoBLLocationTag LOWER;
} RmiaGeoBlackLevelLocationTag;

typedef struct RmiaGeoColorMatchingTag {
    int32_t ColorMatchingMode;
    int32_t Red_R;
    int32_t Red_G;
    int32_t Red_B;
    int32_t Green_R;
    int32_t Green_G;
    int32_t Green_B;
    int32_t Blue_R;
    int32_t Blue_G;
    int32_t Blue_B;
    int32_t Cyan_R;
    int32_t Cyan_G;
    int32_t Cyan_B;
    int32_t Magenta_R;
    int32_t Magenta_G;
    int32_t Magenta_B;
    int32_t Yellow_R;
    int32_t Yellow_G;
    int32_t Yellow_B;
    int32_t White_R;
    int32_t White_G;
    int32_t White_B;
} RmiaGeoColorMatchingTag;

typedef struct RmiaGeoEdgeBlendSettingTag {
    int32_t ControlMode;
    int32_t Marker;
    int32_t BlackLevelArea;
} RmiaGeoEdgeBlendSettingTag;

typedef struct RmiaGeoEBLocationManualTag {
    int32_t ENABLE;
    int32_t START;
    int32_t WIDTH;
} RmiaGeoEBLocationManualTag;

typedef struct RmiaGeoEdgeBlendLocationManualTag {
    RmiaGeoEBLocationManualTag LEFT;
    RmiaGeoEBLocationManualTag UPPER;
    RmiaGeoEBLocationManualTag RIGHT;
    RmiaGeoEBLocationManualTag LOWER;
} RmiaGeoEdgeBlendLocationManualTag;

typedef struct RmiaGeoEdgeBlendBrightInsideTag {
    int32_t INTERLOCKED;
    RmiaColorRGB COLOR;
} RmiaGeoEdgeBlendBrightInsideTag;

typedef struct RmiaGeoEdgeBlendBrightOutsideTag {
    int32_t INTERLOCKED;
    RmiaColorRGB COLOR;
} RmiaGeoEdgeBlendBrightOutsideTag;

typedef struct RmiaGeoEdgeBlendGammaDataTag {
    int32_t GAMMA_LEFT;
    int32_t GAMMA_UPPER;
    int32_t GAMMA_RIGHT;
    int32_t GAMMA_LOWER;
} RmiaGeoEdgeBlendGammaDataTag;

typedef struct RmiaGeoBLLocationManualTag {
    int32_t INTERLOCKED;
    uint32_t COLOR;
    int32_t BLACKBORDERWIDTH;
    int32_t FREESHAPE;
    int32_t KEYSTONEAREA;
    int32_t ADJUSTMENTPOINTS;
    double POINT[33];
} RmiaGeoBLLocationManualTag;

typedef struct RmiaGeoBlackLevelLocationManualTag {
    RmiaGeoBLLocationManualTag LEFT;
    RmiaGeoBLLocationManualTag UPPER;
    RmiaGeoBLLocationManualTag RIGHT;
    RmiaGeoBLLocationManualTag LOWER;
} RmiaGeoBlackLevelLocationManualTag;

typedef struct RmiaGeoEBBLMaunalTag {
    RmiaGeoEdgeBlendSettingTag EBSettingTag;
    RmiaGeoEdgeBlendLocationManualTag EBLocationTag;
    RmiaGeoEdgeBlendBrightInsideTag EBBrightInsideTag;
    RmiaGeoEdgeBlendBrightOutsideTag EBBrightOutsideTag;
    RmiaGeoEdgeBlendGammaDataTag EBGammaDataTag;
    RmiaGeoBlackLevelLocationManualTag BLLocationTag;
    RmiaGeoBlackLevelLocationManualTag BLLocationUnlinkTag;
} RmiaGeoEBBLMaunalTag;

typedef struct RmiaGeoEBLocationTag {
    int32_t ENABLE;
    int32_t START;
    int32_t WIDTH;
    int32_t OUTSIDEAREA;
    int32_t INTERLOCKED;
    int32_t COLOR;
    int32_t KEYSTONEAREA;
} RmiaGeoEBLocationTag;

typedef struct RmiaGeoEdgeBlendLocationTag {
    RmiaGeoEBLocationTag LEFT;
    RmiaGeoEBLocationTag UPPER;
    RmiaGeoEBLocationTag RIGHT;
    RmiaGeoEBLocationTag LOWER;
} RmiaGeoEdgeBlendLocationTag;

typedef struct RmiaGeoGeometrySettingTag {
    int32_t Screen;
    int32_t CheckMode;
    int32_t ControlMode;
} RmiaGeoGeometrySettingTag;

typedef struct RmiaGeoPictureTag {
    int32_t WhiteBalance_R;
    int32_t WhiteBalance_G;
    int32_t WhiteBalance_B;
    int32_t TargetReset;
} RmiaGeoPictureTag;

typedef struct RmiaGeoProjectorAddressTag {
    char Address[64];
} RmiaGeoProjectorAddressTag;

typedef struct RmiaGeoProjectorTag {
    int32_t Major;
    int32_t Minor;
    int32_t Panel;
    int32_t Screen;
} RmiaGeoProjectorTag;

typedef struct RmiaGeoVersionTag {
    int32_t MajorVersion;
    int32_t MinorVersion;
} RmiaGeoVersionTag;

typedef struct RmiaSize2D {
    double Width;
    double Height;
} RmiaSize2D;

typedef struct RmiaGridPointInfo {
    RmiaSize2D GridSize;
    RmiaSize2D CamResolution;
    int32_t CamAngle;
    int32_t Flip;
    int32_t Slant;
    int32_t Reshape;
} RmiaGridPointInfo;

typedef struct RmiaLUT2D {
    RmiaPosition2D SrcPos;
    RmiaPosition2D DstPos;
} RmiaLUT2D;

typedef struct RmiaMaskReadParam {
    int32_t PjStorage;
} RmiaMaskReadParam;

typedef struct RmiaMaskSendParam {
    int32_t PjStorage;
} RmiaMaskSendParam;

typedef struct RmiaModelInfo {
    char szModelCode[32];
    RmiaSize2D FrameResolution;
    int32_t BlackLevel;
    int32_t DisplayDevice;
    int32_t SpecBlackMode;
    int32_t SpecVThinning;
    int32_t IsAvailBlackLevelFreeShape;
    int32_t IsGCX2;
    int32_t Is4KFPGA;
    int32_t IsSCX4;
    int32_t IsNoInverse;
    int32_t BlkLevelGeoLinked;
    int32_t LightSourceGroup;
    int32_t MaskDataCompress;
    int32_t BlendingGammaLUT;
    int32_t UniTableSizeHor;
    int32_t UniTableSizeVer;
    int32_t UniStepSizeHor;
    int32_t UniStepSizeVer;
    int32_t UniAdjustmentLevel;
    int32_t UniAdjustmentRangeMin;
    int32_t UniAdjustmentRangeMax;
    uint32_t GeoCursorSelect;
    uint32_t GeoDisableQpdOff;
    uint32_t GeoMaskQpdOff;
    uint32_t MaskMarker;
    uint32_t GeoDispAdjPoint;
    uint32_t LensModel;
    uint32_t FlexBlackLevelMode;
    uint32_t BlackLevelFreeShapeNumHor;
    uint32_t BlackLevelFreeShapeNumVer;
} RmiaModelInfo;

typedef struct RmiaBlackLevelFreeShape {
    int32_t Hor[33];
    int32_t Ver[33];
} RmiaBlackLevelFreeShape;

typedef struct RmiaUnitSize {
    int32_t HorSize;
    int32_t VerSize;
} RmiaUnitSize;

typedef struct RmiaPjSetting {
    RmiaSize2D PjResolution;
    RmiaBlackLevelFreeShape SpecBlackLevelFreeShape;
    RmiaUnitSize GridTableSize;
    RmiaUnitSize GridStepSize;
    RmiaUnitSize WarpInnerSize;
    RmiaUnitSize WarpViewSize;
    RmiaUnitSize WarpMovableRange;
    int32_t WarpDataBitType;
} RmiaPjSetting;

typedef struct RmiaRect {
    RmiaPosition2D Position;
    RmiaSize2D Size;
} RmiaRect;

typedef struct RmiaUniformitySendParam {
    BOOL32 bIsMZ16K;
    int32_t gridCountX;
    int32_t gridCountY;
    BOOL32 bIsStore;
    int32_t adjustmentLevel;
} RmiaUniformitySendParam;

typedef struct RmiaWarpSendParam {
    int32_t PjStorage;
} RmiaWarpSendParam;

typedef struct TextureOffsetInfo {
    double offsetX;
    double offsetY;
    double scaleX;
    double scaleY;
} TextureOffsetInfo;

typedef struct VideoAspectRatio {
    int32_t X;
    int32_t Y;
} VideoAspectRatio;

typedef struct VideoFrameRate {
    int32_t Frame;
    int32_t Scale;
} VideoFrameRate;

typedef struct VideoFormat {
    int32_t FrameStruct;
    VideoResolution Resolution;
    VideoAspectRatio AspectRatio;
    VideoFrameRate FrameRate;
} VideoFormat;

typedef void (*DRCommandCallBack)(DRCommand *drCommand);
typedef void (*DRConnectStatusCallBack)(int32_t *status);
typedef void (*DRResponseCallBack)(DRResponse *drResponse);
typedef void (*DRStatusCallBack)(DRStatus *drStatus);
typedef void (*DRTransferCallBack)(DRTransfer *drTransfer);

#endif
