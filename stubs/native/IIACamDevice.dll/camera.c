/* camera.c: the searches, cameras and captures of the IIACamDevice.dll stand-in (README, "Native stand-ins"); not
 * the maker's code. A search reports one simulated camera and is done at once (status 2): a GigE camera at the
 * host address the caller gives (127.0.0.1 when none), its serial number and id made from that address, or a Nikon
 * camera of the first model the program lists (Type0005.md3). A camera is connected; a capture to a file writes a
 * blank frame of its resolution as a BMP. */
#include "stub.h"
#include "iia_types.h"

#define SIM_WIDTH 1920
#define SIM_HEIGHT 1080
#define SIM_NIKON_DRIVER "Type0005.md3"
#define SEARCH_DONE 2

static void search_done(void *manager, const void *found, size_t size)
{
    if (found != NULL) stub_set(manager, "Result/0", found, size);
    stub_seti(manager, "ResultNum", found != NULL);
    stub_seti(manager, "Status", SEARCH_DONE);
}

static void write_blank_bmp(const char *path, int32_t width, int32_t height)
{
    FILE *f = path ? fopen(path, "wb") : NULL;
    if (f == NULL) return;
    uint32_t row = ((uint32_t)width * 3 + 3) & ~3u, data = row * (uint32_t)height;
    uint8_t header[54] = { 'B', 'M' };
    uint32_t fields[] = { 54 + data, 0, 54, 40, (uint32_t)width, (uint32_t)height };
    memcpy(header + 2, fields, sizeof fields);
    header[26] = 1;  /* planes */
    header[28] = 24; /* bits per pixel */
    memcpy(header + 34, &data, 4);
    fwrite(header, 1, sizeof header, f);
    uint8_t *zeros = (uint8_t *)calloc(1, row);
    for (int32_t y = 0; y < height; y++) fwrite(zeros, 1, row, f);
    free(zeros);
    fclose(f);
}

STUB_API void iiacamdAravisManager_Start(void *phCamDeviceLib, void *phAravisManager, void *pUserData, const char *hostIp)
{
    AravisCameraInfo info = { 0 };
    const char *ip = hostIp != NULL && *hostIp ? hostIp : "127.0.0.1";
    unsigned a = 0, b = 0, c = 0, d = 0;
    sscanf(ip, "%u.%u.%u.%u", &a, &b, &c, &d);
    snprintf(info.serialNo, sizeof info.serialNo, "%02X%02X%02X%02X", a & 255u, b & 255u, c & 255u, d & 255u);
    snprintf(info.deviceId, sizeof info.deviceId, "SIM-GIGE-%s", info.serialNo);
    stub_strcpy(info.cameraName, sizeof info.cameraName, "Simulated GigE camera");
    stub_strcpy(info.ipAddress, sizeof info.ipAddress, ip);
    stub_strcpy(info.vendor, sizeof info.vendor, "Simulated");
    stub_strcpy(info.modelName, sizeof info.modelName, "GigE");
    info.resolution.Width = SIM_WIDTH;
    info.resolution.Height = SIM_HEIGHT;
    search_done(phAravisManager, &info, sizeof info);
}

/* The camera the manager makes keeps the information it was made with, at the camera's resolution. */
STUB_API void *iiacamdAravisManager_CreateCamera(void *phCamDeviceLib, void *phAravisManager, AravisCameraInfo pCamInfo)
{
    void *camera = stub_new(0);
    if (pCamInfo.resolution.Width <= 0 || pCamInfo.resolution.Height <= 0) {
        pCamInfo.resolution.Width = SIM_WIDTH;
        pCamInfo.resolution.Height = SIM_HEIGHT;
    }
    stub_set(camera, "CameraInfo", &pCamInfo, sizeof pCamInfo);
    return camera;
}

STUB_API void iiacamdAravisCamera_GetPixelFormatList(void *phCamDeviceLib, void *phAravisCamera, AravisPixedlFormat *pPixelFormats, int32_t inPixelFormatNum, int32_t *outPixelFormatNum)
{
    if (outPixelFormatNum != NULL) *outPixelFormatNum = 0;
}

STUB_API void iiacamdAravisCamera_CaptureToFile(void *phCamDeviceLib, void *phAravisCamera, BOOL32 isMonoMode, const char *outFilePath)
{
    AravisCameraInfo info;
    stub_get(phAravisCamera, "CameraInfo", &info, sizeof info);
    write_blank_bmp(outFilePath, info.resolution.Width, info.resolution.Height);
}

STUB_API void iiacamdNikonCameraManager_Start(void *phCamDeviceLib, void *phNikonCameraManager, void *pUserData)
{
    char driver[64];
    stub_gets(phNikonCameraManager, "Name", driver, sizeof driver);
    if (strcmp(driver, SIM_NIKON_DRIVER) != 0) {
        search_done(phNikonCameraManager, NULL, 0);
        return;
    }
    NikonCameraInfo info = { 0 };
    stub_strcpy(info.cameraName, sizeof info.cameraName, "Simulated Nikon camera");
    stub_strcpy(info.dllName, sizeof info.dllName, SIM_NIKON_DRIVER);
    stub_strcpy(info.vendor, sizeof info.vendor, "Simulated");
    stub_strcpy(info.model, sizeof info.model, "D5100");
    stub_strcpy(info.serialNo, sizeof info.serialNo, "0001");
    search_done(phNikonCameraManager, &info, sizeof info);
}

STUB_API void *iiacamdNikonCameraManager_CreateCamera(void *phCamDeviceLib, void *phNikonCameraManager, NikonCameraInfo pCamInfo)
{
    void *camera = stub_new(0);
    stub_set(camera, "CameraInfo", &pCamInfo, sizeof pCamInfo);
    return camera;
}

STUB_API void *iiacamdNikonCamera_Capture(void *phCamDeviceLib, void *phNikonCamera, BOOL32 isMonoMode)
{
    return NULL;
}

STUB_API void iiacamdNikonCamera_CaptureToFile(void *phCamDeviceLib, void *phNikonCamera, BOOL32 isMonoMode, const char *outFilePath)
{
    write_blank_bmp(outFilePath, SIM_WIDTH, SIM_HEIGHT);
}
