/* IIAAutoAdjust.dll stand-in (README, "Native stand-ins"): not the maker's code. The camera-driven adjustment
 * algorithms are the maker's and are not rebuilt; each runs at once on Start and its status then reads done (2),
 * with results computed plainly from what it was given: a detected grid is the regular grid of 17 x 10 points
 * over the camera image and the projector's resolution; a geometry correction is the identity (each projector's
 * screen positions are its own regular grid); colour, white balance and black level results are per projector
 * and carry no change; colour compensation hands back the feedback it was given; marks found are those given
 * for recalibration (none at first); auto exposure, auto focus and zoom/shift report success with no change.
 * Objects are stub.h stores. Results that the program reads through IIAPjDevice (grid points, geometry adjust
 * infos with their other-screen tags, colour and black-level infos) are filled under the keys its getters read.
 * Results outlive the run that made them (the program keeps them), so a run's release leaves them.
 * Structs as IIAService (DMService.cs, IIA.Service.Wrapper.cs, IIAServiceTypes.cs) defines them. */
#include "fmpwork.h"
#include <stdarg.h>

typedef struct { double Width; double Height; } RmiaSize2D;
typedef struct {
    RmiaSize2D EdgeBlendOverlap; int32_t ScreenType; BOOL32 MarginEnable; RmiaPosition2D MarginLeftTop;
    RmiaPosition2D MarginRightTop; RmiaPosition2D MarginLeftBottom; RmiaPosition2D MarginRightBottom;
    uint32_t LayoutType;
} RmiaProjectionInfo;
typedef struct {
    char szFolderPath[1024]; char szGeoINIPathFile[512]; char szNPDParamResharpPathFile[512];
    char szOutputPrefix[512]; int32_t cameraId; int32_t graycodes;
} RmiaDetectGridSettingInfo;
typedef struct { int32_t HorSize; int32_t VerSize; } RmiaUnitSize;
typedef struct { char FolderPath[1024]; } RmiaCCompSettingParam;
typedef struct { double BxyRate; double SPRate; } RmiaCCompRateInfo;
typedef struct {
    int32_t ProjectorIndexWidth; int32_t ProjectorIndexHeight; int32_t ProjectorIndexStack;
} RmiaCCompProjectorIndex;
typedef struct { double R; double G; double B; } RmiaCComp_RGBColor;
typedef struct {
    RmiaCComp_RGBColor Red; RmiaCComp_RGBColor Green; RmiaCComp_RGBColor Blue; RmiaCComp_RGBColor Cyan;
    RmiaCComp_RGBColor Magenta; RmiaCComp_RGBColor Yellow; RmiaCComp_RGBColor White; RmiaCComp_RGBColor Black;
} RmiaCComp_RGB8Color;
typedef struct {
    RmiaCComp_RGB8Color Comp7col; double LightOutput; int32_t TargetFlag; RmiaCCompProjectorIndex TargetIndex;
    int32_t TargetBRdown; int32_t TargetColorMode;
} RmiaCCompCamFBInfo;
typedef struct { double Y; double x; double y; } RmiaCComp_YxyColor;
typedef struct {
    RmiaCComp_YxyColor MeasBlack; RmiaCComp_YxyColor MeasRed; RmiaCComp_YxyColor MeasGreen;
    RmiaCComp_YxyColor MeasBlue; RmiaCComp_YxyColor MeasWhite; RmiaCComp_YxyColor TargetRed;
    RmiaCComp_YxyColor TargetGreen; RmiaCComp_YxyColor TargetBlue; RmiaCComp_YxyColor TargetCyan;
    RmiaCComp_YxyColor TargetMagenta; RmiaCComp_YxyColor TargetYellow; RmiaCComp_YxyColor TargetWhite;
} RmiaCComp_Measured;
typedef struct {
    int32_t ResetFlag; RmiaCComp_Measured UserMeasured; RmiaCComp_Measured UncorrectedMeasured; char PicModeID[32];
} RmiaCCompMeasuredInfo;
typedef struct { RmiaCComp_RGB8Color Comp7col; } RmiaCComp_PJcomp7col;
typedef struct { double X; double Y; double Width; double Height; } NormalizedRect;
typedef struct { NormalizedRect AnalizeTargetRect; int64_t lMultiThreadNum; } RmiaAutoFocusParam;
typedef struct {
    RmiaPosition2D TopLeft; RmiaPosition2D TopRight; RmiaPosition2D BottomRight; RmiaPosition2D BottomLeft;
} RmiaRectVec4;
typedef struct { RmiaPosition2D Position; RmiaSize2D Size; } RmiaRect;
typedef struct { RmiaRectVec4 normAreaRect; RmiaPosition2D normCenterPos; RmiaRect normInnerRect; } RmiaAreaInfo;
typedef struct { int32_t camId; int32_t projectorId; RmiaAreaInfo areaInfo; } IIAAutoFocusTargetAreaInfo;
typedef struct { uint8_t R; uint8_t G; uint8_t B; uint8_t A; } RmiaColorRGB;
typedef struct {
    RmiaRect AnalizeTargetRect; RmiaColorRGB minColor; RmiaColorRGB maxColor; int32_t lMode; int32_t lAravisSS;
    int32_t lAravisFPSx100; int32_t lAnalogGain; int32_t lDigitalGain; int32_t lGainR; int32_t lGainG;
    int32_t lGainB; char szNikonSS[32]; int32_t lWbMode; int32_t lWbFluorType; char szISO[32]; int32_t lFNumber;
    int32_t lMultiThreadNum;
} RmiaAutoExposureParam;
typedef struct { int32_t controllerID; int32_t pinID; RmiaPosition2D position; } RmiaLedMark;
typedef struct {
    char date[64]; int32_t n_camera; int32_t n_projector; char projector_base_position[32];
} RmiaACBasicInfo;
typedef struct { int32_t top; int32_t bottom; int32_t left; int32_t right; } RmiaACMargin;
typedef struct { int32_t id; int32_t is_move; RmiaPosition2D center_deviation; RmiaACMargin margin; } RmiaACCameraData;
typedef struct {
    int32_t id; int32_t is_move; RmiaPosition2D center_deviation; RmiaPosition2D max_deviation; RmiaACMargin margin;
} RmiaACProjectorData;
typedef struct {
    int32_t ZoomScoreValueAZS; int32_t HShiftScoreValueAZS; int32_t VShiftScoreValueAZS; int32_t ErrorFlag;
} RmiaAutoZoomShiftInfo;
typedef struct {
    RmiaSize2D GridSize; RmiaSize2D CamResolution; int32_t CamAngle; int32_t Flip; int32_t Slant; int32_t Reshape;
} RmiaGridPointInfo;
typedef struct {
    RmiaPosition2D Camera; RmiaPosition2D Projector; int32_t ErrorFlag; int32_t ColorID; RmiaPosition2D CamDbg1;
    RmiaPosition2D CamDbg2; int32_t Label;
} RmiaDetectPoint;

#define GRID_HOR 17
#define GRID_VER 10
enum { RUNNING = 1, DONE = 2 };

static void setp(void *h, const char *key, void *p) { stub_set(h, key, &p, sizeof p); }
static void *getp(void *h, const char *key)
{
    void *p = NULL;
    stub_get(h, key, &p, sizeof p);
    return p;
}
static void seti32(void *h, const char *key, int32_t v) { stub_set(h, key, &v, sizeof v); }
static int32_t geti32(void *h, const char *key)
{
    int32_t v = 0;
    stub_get(h, key, &v, sizeof v);
    return v;
}

/* A layout's counts: vertical, horizontal, stack (projectors) or shape (cameras); 1 x 1 when never set. */
static int layout_count(void *layout, int withThird)
{
    int32_t n[3] = { 1, 1, 1 };
    if (layout == NULL || stub_get(layout, "Layout", n, sizeof n) == 0) return 1;
    int count = (n[0] > 0 ? n[0] : 1) * (n[1] > 0 ? n[1] : 1);
    return withThird && n[2] > 0 ? count * n[2] : count;
}

/* The projector layout a parameter object refers to, directly or through its auto screen project. */
static void *projector_layout(void *param)
{
    void *layout = getp(param, "ProjectorLayout");
    return layout ? layout : getp(getp(param, "AutoScreenProject"), "ProjectorLayout");
}
static int projectors_of(void *param) { return layout_count(projector_layout(param), 1); }

/* A run (detector, corrector, adjuster, checker): its status and the results it made. */
static void run_finish(void *run, void **results, int n)
{
    seti32(run, "Status", DONE);
    seti32(run, "ResultNum", n);
    stub_set(run, "Results", results, n * sizeof(void *));
}
static int32_t run_status(void *run) { return geti32(run, "Status"); }
static int32_t run_count(void *run) { return geti32(run, "ResultNum"); }
static void *run_result(void *run, int index)
{
    int n = run_count(run);
    if (index < 0 || index >= n) return NULL;
    void **all = (void **)calloc(n, sizeof(void *));
    stub_get(run, "Results", all, n * sizeof(void *));
    void *r = all[index];
    free(all);
    return r;
}

/* One result object per projector, each knowing its projector. */
static void run_per_projector(void *run, int n)
{
    void **results = (void **)calloc(n > 0 ? n : 1, sizeof(void *));
    for (int i = 0; i < n; i++) {
        results[i] = stub_new(0);
        seti32(results[i], "ProjectorID", i);
        stub_sets(results[i], "Name", "");
    }
    run_finish(run, results, n);
    free(results);
}

/* The detected grid of one projector: camera and projector positions of the regular grid. */
static void *grid_point(int projector, int cameraId, int pjWidth, int pjHeight)
{
    void *gp = stub_new(0);
    RmiaGridPointInfo info = { { GRID_HOR, GRID_VER }, { 1920, 1080 }, 0, 0, 0, 0 };
    seti32(gp, "CameraID", cameraId);
    seti32(gp, "ProjectorID", projector);
    stub_sets(gp, "Name", "");
    stub_set(gp, "GridPointInfo", &info, sizeof info);
    for (int v = 0; v < GRID_VER; v++)
        for (int h = 0; h < GRID_HOR; h++) {
            char key[64];
            RmiaDetectPoint p = { { 1920.0 * h / (GRID_HOR - 1), 1080.0 * v / (GRID_VER - 1) },
                                  { (double)pjWidth * h / (GRID_HOR - 1), (double)pjHeight * v / (GRID_VER - 1) } };
            snprintf(key, sizeof key, "DetectPoint/%d/%d", h, v);
            stub_set(gp, key, &p, sizeof p);
        }
    return gp;
}

static void detect_grid(void *run, int n, int cameraId, int pjWidth, int pjHeight)
{
    void **results = (void **)calloc(n > 0 ? n : 1, sizeof(void *));
    for (int i = 0; i < n; i++) results[i] = grid_point(i, cameraId, pjWidth, pjHeight);
    run_finish(run, results, n);
    free(results);
}

/* The identity geometry of one projector: per colour (R, G, B) an other-screen tag whose screen positions are
 * the regular grid over the projector's resolution. */
static void *geo_adjust_info(int projector, int width, int height)
{
    void *info = stub_new(0);
    seti32(info, "ProjectorID", projector);
    stub_sets(info, "Name", "");
    for (int c = 0; c < 3; c++) {
        void *tag = stub_new(0);
        char key[64];
        seti32(tag, "UnitSizeHor", GRID_HOR);
        seti32(tag, "UnitSizeVer", GRID_VER);
        for (int y = 0; y < GRID_VER; y++)
            for (int x = 0; x < GRID_HOR; x++) {
                RmiaPosition2D p = { (double)width * x / (GRID_HOR - 1), (double)height * y / (GRID_VER - 1) };
                snprintf(key, sizeof key, "ScreenPos/%d/%d", y, x);
                stub_set(tag, key, &p, sizeof p);
            }
        snprintf(key, sizeof key, "OtherScreen/%d", c);
        setp(info, key, tag);
    }
    return info;
}

/* The projectors' resolutions from the work folder's geoinfo.txt, 1920 x 1080 where it says none. */
static void geo_correct(void *run, void *param, int withLookUpTable)
{
    fmp_geoinfo g;
    char dir[1024];
    int n = projectors_of(param), known = 0;
    stub_gets(param, "WorkFolder", dir, sizeof dir);
    known = fmpwork_read(dir, &g) == 0;
    void **results = (void **)calloc(n > 0 ? n : 1, sizeof(void *));
    for (int i = 0; i < n; i++) {
        int w = known && i < g.npj && g.res[i][0] > 0 ? g.res[i][0] : 1920, h = known && i < g.npj && g.res[i][1] > 0 ? g.res[i][1] : 1080;
        results[i] = geo_adjust_info(i, w, h);
    }
    if (known) fmpwork_free(&g);
    run_finish(run, results, n);
    if (withLookUpTable) setp(run, "LookUpTableList", stub_new(0));
    free(results);
}

STUB_API void *iiaaadjInitLibrary(void) { return stub_new(0); }
STUB_API void iiaaadjFinishLibrary(void *lib) { stub_free(lib); }

/* Objects that only keep what is set on them: made, released, initialised (kept as they are). */
#define CREATE(name) STUB_API void *iiaaadjCreate##name(void *lib) { return stub_new(0); }
#define RELEASE(name) STUB_API void iiaaadjRelease##name(void *lib, void *h) { stub_free(h); }
#define KEEP(fn) STUB_API void fn(void *lib, void *h) { }
#define SET_OBJECT(fn, key) STUB_API void fn(void *lib, void *h, void *object) { setp(h, key, object); }
#define SET_STRUCT(fn, type, key) STUB_API void fn(void *lib, void *h, type value) { stub_set(h, key, &value, sizeof value); }
#define SET_BY_POINTER(fn, type, key) STUB_API void fn(void *lib, void *h, const type *value) { stub_set(h, key, value, sizeof *value); }
#define IGNORE_SETTING(fn) STUB_API void fn(void *lib, void *h, const void *setting) { }
/* A run's status, result count and results. */
#define STATUS(fn) STUB_API int32_t fn(void *lib, void *h) { return run_status(h); }
#define RESULT_NUM(fn) STUB_API int32_t fn(void *lib, void *h) { return run_count(h); }
#define RESULT(fn) STUB_API void *fn(void *lib, void *h, int32_t index) { return run_result(h, index); }
#define NO_ERROR(fn) STUB_API int32_t fn(void *lib, void *h) { return 0; }

/* Layouts and the auto screen project */
CREATE(RmiaAutoScreenProject)
RELEASE(RmiaAutoScreenProject)
SET_OBJECT(iiaaadjRmiaAutoScreenProject_SetRmiaProjectorLayout, "ProjectorLayout")
SET_OBJECT(iiaaadjRmiaAutoScreenProject_SetCameraLayout, "CameraLayout")
SET_OBJECT(iiaaadjRmiaAutoScreenProject_SetCursor, "Cursor")
SET_STRUCT(iiaaadjRmiaAutoScreenProject_SetProjectionInfo, RmiaProjectionInfo, "ProjectionInfo")

CREATE(RmiaProjectorLayout)
RELEASE(RmiaProjectorLayout)
STUB_API void iiaaadjRmiaProjectorLayout_SetProjectorLayout(void *lib, void *h, int32_t ver, int32_t hor, int32_t stack)
{
    int32_t n[3] = { ver, hor, stack };
    stub_set(h, "Layout", n, sizeof n);
}
STUB_API void iiaaadjRmiaProjectorLayout_SetRmiaProjector(void *lib, void *h, int32_t ver, int32_t hor, int32_t stack, void *projector)
{
    char key[64];
    snprintf(key, sizeof key, "Projector/%d/%d/%d", ver, hor, stack);
    setp(h, key, projector);
}
SET_STRUCT(iiaaadjRmiaProjectorLayout_SetProjectorLayoutType, int32_t, "LayoutType")
SET_STRUCT(iiaaadjRmiaProjectorLayout_SetProjectorType, int32_t, "ProjectorType")

CREATE(RmiaCameraLayout)
RELEASE(RmiaCameraLayout)
STUB_API void iiaaadjRmiaCameraLayout_SetCameraLayout(void *lib, void *h, int32_t ver, int32_t hor, int32_t shape)
{
    int32_t n[3] = { ver, hor, shape };
    stub_set(h, "Layout", n, sizeof n);
}
STUB_API void iiaaadjRmiaCameraLayout_SetRmiaCamera(void *lib, void *h, int32_t ver, int32_t hor, void *camera)
{
    char key[64];
    snprintf(key, sizeof key, "Camera/%d/%d", ver, hor);
    setp(h, key, camera);
}

CREATE(RmiaCursor)
CREATE(RmiaCursorPJ)
CREATE(RmiaCursorCam)
RELEASE(RmiaCursor)
STUB_API void iiaaadjRmiaCursor_SetCursorLayout(void *lib, void *h, int32_t ver, int32_t hor)
{
    int32_t n[3] = { ver, hor, 1 };
    stub_set(h, "Layout", n, sizeof n);
}
STUB_API void iiaaadjRmiaCursor_SetCursorData(void *lib, void *h, int32_t ver, int32_t hor, int32_t id, const RmiaPosition2D *position)
{
    char key[64];
    snprintf(key, sizeof key, "Cursor/%d/%d/%d", ver, hor, id);
    stub_set(h, key, position, sizeof *position);
}

/* Grid detection */
CREATE(RmiaDetectGridParam)
RELEASE(RmiaDetectGridParam)
KEEP(iiaaadjRmiaDetectGridParam_Initialize)
SET_OBJECT(iiaaadjRmiaDetectGridParam_SetProjectorLayout, "ProjectorLayout")
SET_OBJECT(iiaaadjRmiaDetectGridParam_SetCameraLayout, "CameraLayout")
SET_BY_POINTER(iiaaadjRmiaDetectGridParam_SetDetectGridParam, RmiaDetectGridSettingInfo, "Setting")

CREATE(RmiaDetectGrid)
CREATE(RmiaDetectGrid3ch)
CREATE(RmiaDetectGridGraycode)
RELEASE(RmiaDetectGrid)
STUB_API void iiaaadjRmiaDetectGrid_Start(void *lib, void *h, void *param)
{
    RmiaDetectGridSettingInfo setting;
    stub_get(param, "Setting", &setting, sizeof setting);
    detect_grid(h, projectors_of(param), setting.cameraId, 1920, 1080);
}
/* Nothing is loaded while detecting, so there is nothing to tell. */
STUB_API void iiaaadjRmiaDetectGrid_SetRefreshLoadImageCallback(void *lib, void *h, void *callback) { }
STATUS(iiaaadjRmiaDetectGrid_GetStatus)
KEEP(iiaaadjRmiaDetectGrid_Stop)
RESULT_NUM(iiaaadjRmiaDetectGrid_GetResultNum)
RESULT(iiaaadjRmiaDetectGrid_GetResult)
NO_ERROR(iiaaadjRmiaDetectGrid_GetLastError)

/* Grid detection from images the program captures: the projector asked for, at its resolution. */
CREATE(RmiaDetectGridOnlyImages)
CREATE(RmiaDetectGridOnlyImages3ch)
CREATE(RmiaDetectGridOnlyImagesGraycode)
RELEASE(RmiaDetectGridOnlyImages)
STUB_API void iiaaadjRmiaDetectGridOnlyImages_Start(void *lib, void *h, void *setting, int32_t pjId, RmiaUnitSize *pjResolution, int32_t camId)
{
    void *gp = grid_point(pjId, camId, pjResolution && pjResolution->HorSize > 0 ? pjResolution->HorSize : 1920,
                          pjResolution && pjResolution->VerSize > 0 ? pjResolution->VerSize : 1080);
    run_finish(h, &gp, 1);
}
STATUS(iiaaadjRmiaDetectGridOnlyImages_GetStatus)
STUB_API int32_t iiaaadjRmiaDetectGridOnlyImages_SendCaptureImage(void *lib, void *h, int32_t imageType, void *frame, int32_t pjId) { return 0; }
KEEP(iiaaadjRmiaDetectGridOnlyImages_Stop)
RESULT_NUM(iiaaadjRmiaDetectGridOnlyImages_GetResultNum)
RESULT(iiaaadjRmiaDetectGridOnlyImages_GetResult)

/* Geometry correction */
CREATE(RmiaGeoCorrectParam)
RELEASE(RmiaGeoCorrectParam)
KEEP(iiaaadjRmiaGeoCorrectParam_Initialize)
STUB_API void iiaaadjRmiaGeoCorrectParam_SetGeoPathParam(void *lib, void *h, const char *workFolder, const char *geoIniFileName)
{
    stub_sets(h, "WorkFolder", workFolder);
    stub_sets(h, "GeoIniFileName", geoIniFileName);
}
SET_OBJECT(iiaaadjRmiaGeoCorrectParam_SetAutoScreenProject, "AutoScreenProject")

CREATE(RmiaGeoCorrect)
RELEASE(RmiaGeoCorrect)
STUB_API void iiaaadjRmiaGeoCorrect_Start(void *lib, void *h, void *param) { geo_correct(h, param, 1); }
STATUS(iiaaadjRmiaGeoCorrect_GetStatus)
KEEP(iiaaadjRmiaGeoCorrect_Stop)
RESULT_NUM(iiaaadjRmiaGeoCorrect_GetResultNum)
RESULT(iiaaadjRmiaGeoCorrect_GeoAdjustInfoGetResult)
STUB_API void *iiaaadjRmiaGeoCorrect_LookUpTableListGetResult(void *lib, void *h, int32_t index) { return getp(h, "LookUpTableList"); }
STUB_API uint32_t iiaaadjRmiaGeoCorrect_GetLastError(void *lib, void *h) { return 0; }

/* Colour matching, white balance and their auto exposure: per projector a colour info with no change. The
 * status of an adjuster is 2 when done; its error code is 0. */
CREATE(RmiaColorAdjusterParam)
RELEASE(RmiaColorAdjusterParam)
KEEP(iiaaadjRmiaColorAdjusterParam_Initialize)
IGNORE_SETTING(iiaaadjRmiaColorAdjusterParam_SetCASettingParam)
SET_OBJECT(iiaaadjRmiaColorAdjusterParam_SetProjectorLayout, "ProjectorLayout")
SET_OBJECT(iiaaadjRmiaColorAdjusterParam_SetCameraLayout, "CameraLayout")

CREATE(WhiteBalanceAll)
CREATE(ColorMatchingAll)
RELEASE(RmiaColorAdjusterAll)
STUB_API void iiaaadjRmiaColorAdjusterAll_Start(void *lib, void *h, void *param, void *onCapture) { run_per_projector(h, projectors_of(param)); }
STUB_API int32_t iiaaadjRmiaColorAdjusterAll_GetStatus(void *lib, void *h, int32_t *errCode)
{
    *errCode = 0;
    return run_status(h);
}
KEEP(iiaaadjRmiaColorAdjusterAll_Stop)
RESULT_NUM(iiaaadjRmiaColorAdjusterAll_GetResultNum)
RESULT(iiaaadjRmiaColorAdjusterAll_Result)

CREATE(ColorAutoExposure)
RELEASE(RmiaColorAutoExposure)
STUB_API void iiaaadjRmiaColorAutoExposure_Start(void *lib, void *h, void *param, void *onCapture) { run_finish(h, NULL, 0); }
STUB_API int32_t iiaaadjRmiaColorAutoExposure_GetStatus(void *lib, void *h, int32_t *errCode)
{
    *errCode = 0;
    return run_status(h);
}
KEEP(iiaaadjRmiaColorAutoExposure_Stop)

/* Colour compensation, in steps whose statuses the program waits for: parameters set 1, begun 2, calculated 3,
 * measurement reset 4. The one result hands back, per projector, the compensation fed back to it. */
CREATE(RmiaColorCompParam)
RELEASE(RmiaColorCompParam)
SET_STRUCT(iiaaadjRmiaColorCompParam_SetCCompSettingParam, RmiaCCompSettingParam, "CCompSetting")
SET_OBJECT(iiaaadjRmiaColorCompParam_SetProjectorLayout, "ProjectorLayout")

CREATE(RmiaColorCompInitInfo)
RELEASE(RmiaColorCompInitInfo)
/* No rates measured: both 1 (unchanged). */
STUB_API int32_t iiaaadjRmiaColorCompInitInfo_GetCCompInitInfo(void *lib, void *h, RmiaCCompRateInfo *rate)
{
    rate->BxyRate = rate->SPRate = 1;
    return 0;
}

static void pj_key(char *key, size_t n, const char *what, RmiaCCompProjectorIndex i)
{
    snprintf(key, n, "%s/%d/%d/%d", what, i.ProjectorIndexHeight, i.ProjectorIndexWidth, i.ProjectorIndexStack);
}

CREATE(RmiaColorCompPJInfo)
RELEASE(RmiaColorCompPJInfo)
STUB_API void iiaaadjRmiaColorCompPJInfo_SetProjectorLayout(void *lib, void *h, int32_t hor, int32_t ver, int32_t stack)
{
    int32_t n[3] = { ver, hor, stack };
    stub_set(h, "Layout", n, sizeof n);
}
STUB_API void iiaaadjRmiaColorCompPJInfo_SetCamFBInfo(void *lib, void *h, RmiaCCompProjectorIndex pj, RmiaCCompCamFBInfo info)
{
    char key[64];
    pj_key(key, sizeof key, "CamFBInfo", pj);
    stub_set(h, key, &info, sizeof info);
}
STUB_API void iiaaadjRmiaColorCompPJInfo_SetCCompMeasured(void *lib, void *h, RmiaCCompProjectorIndex pj, const RmiaCCompMeasuredInfo *info)
{
    char key[64];
    pj_key(key, sizeof key, "Measured", pj);
    stub_set(h, key, info, sizeof *info);
}
STUB_API void iiaaadjRmiaColorCompPJInfo_GetCCompMeasured(void *lib, void *h, RmiaCCompProjectorIndex pj, RmiaCCompMeasuredInfo *info)
{
    char key[64];
    pj_key(key, sizeof key, "Measured", pj);
    stub_get(h, key, info, sizeof *info);
}

CREATE(RmiaColorCompCalc)
RELEASE(RmiaColorCompCalc)
SET_BY_POINTER(iiaaadjRmiaColorCompCalc_SetCCompRate, RmiaCCompRateInfo, "CCompRate")

RELEASE(RmiaColorCompResult)
STUB_API void iiaaadjRmiaColorCompResult_GetCCompResult(void *lib, void *h, RmiaCCompProjectorIndex pj, RmiaCComp_PJcomp7col *color)
{
    RmiaCCompCamFBInfo fb;
    char key[64];
    pj_key(key, sizeof key, "CamFBInfo", pj);
    stub_get(getp(h, "PJInfo"), key, &fb, sizeof fb);
    color->Comp7col = fb.Comp7col;
}

static void ccomp_step(void *h, int status, void *pjInfo)
{
    if (pjInfo) {
        void *result = stub_new(0);
        setp(result, "PJInfo", pjInfo);
        stub_set(h, "Results", &result, sizeof result);
        seti32(h, "ResultNum", 1);
    }
    seti32(h, "Status", status);
}

CREATE(ColorCompAll)
RELEASE(RmiaColorCompAll)
KEEP(iiaaadjRmiaColorCompAll_Initialize)
STUB_API void iiaaadjRmiaColorCompAll_SetColorCompParam(void *lib, void *h, void *param, void *initInfo) { ccomp_step(h, 1, NULL); }
STUB_API void iiaaadjRmiaColorCompAll_BeginColorComp(void *lib, void *h, void *pjInfo) { setp(h, "PJInfo", pjInfo); ccomp_step(h, 2, NULL); }
STUB_API void iiaaadjRmiaColorCompAll_CalcColorComp(void *lib, void *h, void *calc) { ccomp_step(h, 3, getp(h, "PJInfo")); }
STUB_API void iiaaadjRmiaColorCompAll_ResetPJMeasured(void *lib, void *h, void *pjInfo) { setp(h, "PJInfo", pjInfo); ccomp_step(h, 4, pjInfo); }
STUB_API int32_t iiaaadjRmiaColorCompAll_GetStatus(void *lib, void *h, int32_t *errCode)
{
    *errCode = 0;
    return run_status(h);
}
KEEP(iiaaadjRmiaColorCompAll_EndColorComp)
KEEP(iiaaadjRmiaColorCompAll_Finalize)
RESULT_NUM(iiaaadjRmiaColorCompAll_GetResultNum)
RESULT(iiaaadjRmiaColorCompAll_Result)

/* Black level correction: per projector a black-level info with no change. */
CREATE(RmiaBlackCorrectParam)
RELEASE(RmiaBlackCorrectParam)
KEEP(iiaaadjRmiaBlackCorrectParam_Initialize)
IGNORE_SETTING(iiaaadjRmiaBlackCorrectParam_SetBlackCorrectSettingParam)
SET_OBJECT(iiaaadjRmiaBlackCorrectParam_SetProjectorLayout, "ProjectorLayout")
SET_OBJECT(iiaaadjRmiaBlackCorrectParam_SetCameraLayout, "CameraLayout")

CREATE(RmiaBlackCorrect)
RELEASE(RmiaBlackCorrect)
STUB_API void iiaaadjRmiaBlackCorrect_Start(void *lib, void *h, void *param) { run_per_projector(h, projectors_of(param)); }
/* Nothing is loaded while correcting, so there is nothing to tell. */
STUB_API void iiaaadjRmiaBlackCorrect_SetBlackCorrectLoadImageCallBack(void *lib, void *h, void *callback) { }
STATUS(iiaaadjRmiaBlackCorrect_GetStatus)
NO_ERROR(iiaaadjRmiaBlackCorrect_GetLastInnerError)
KEEP(iiaaadjRmiaBlackCorrect_Stop)
RESULT_NUM(iiaaadjRmiaBlackCorrect_GetResultNum)
RESULT(iiaaadjRmiaBlackCorrect_Result)

/* Checkers of colour matching, white balance and black level: per projector an info with no change. */
CREATE(ColorMatchChecker)
RELEASE(ColorMatchChecker)
STUB_API void iiaaadjColorMatchChecker_StartColorMatch(void *lib, void *h, void *param) { run_per_projector(h, projectors_of(param)); }
STUB_API uint32_t iiaaadjColorMatchChecker_GetStatus(void *lib, void *h) { return (uint32_t)run_status(h); }
KEEP(iiaaadjColorMatchChecker_StopColorMatch)
RESULT_NUM(iiaaadjColorMatchChecker_GetResultNum)
RESULT(iiaaadjColorMatchChecker_GetResult)

CREATE(WhiteBalanceChecker)
RELEASE(WhiteBalanceChecker)
STUB_API void iiaaadjWhiteBalanceChecker_StartColorMatch(void *lib, void *h, void *param) { run_per_projector(h, projectors_of(param)); }
STUB_API uint32_t iiaaadjWhiteBalanceChecker_GetStatus(void *lib, void *h) { return (uint32_t)run_status(h); }
KEEP(iiaaadjWhiteBalanceChecker_StopColorMatch)
RESULT_NUM(iiaaadjWhiteBalanceChecker_GetResultNum)
RESULT(iiaaadjWhiteBalanceChecker_GetResult)

CREATE(BlackLevelChecker)
RELEASE(BlackLevelChecker)
STUB_API void iiaaadjBlackLevelChecker_StartBlackLevelChecker(void *lib, void *h, void *param) { run_per_projector(h, projectors_of(param)); }
STUB_API uint32_t iiaaadjBlackLevelChecker_GetStatus(void *lib, void *h) { return (uint32_t)run_status(h); }
KEEP(iiaaadjBlackLevelChecker_StopBlackLevelChecker)
RESULT_NUM(iiaaadjBlackLevelChecker_GetResultNum)
RESULT(iiaaadjBlackLevelChecker_GetResult)

/* Auto focus and focus scoring: the lens isn't moved and no frame is scored, so no score is reported. The
 * focus run finishes at once; the scorer runs (1) until stopped (2). */
CREATE(RmiaAutoFocus)
RELEASE(RmiaAutoFocus)
KEEP(iiaaadjRmiaAutoFocus_Initialize)
STUB_API void iiaaadjRmiaAutoFocus_SetAutoFocusParam(void *lib, void *h, RmiaAutoFocusParam param, void *device) { stub_set(h, "AutoFocusParam", &param, sizeof param); }
STUB_API void iiaaadjRmiaAutoFocus_Start(void *lib, void *h) { run_finish(h, NULL, 0); }
STATUS(iiaaadjRmiaAutoFocus_GetStatus)
KEEP(iiaaadjRmiaAutoFocus_Stop)
RESULT_NUM(iiaaadjRmiaAutoFocus_GetResultNum)
STUB_API double iiaaadjRmiaAutoFocus_Result(void *lib, void *h, int32_t index) { return 0; }

/* Each projector of the layout gets the whole camera image as its focus area (normalised), up to the room given. */
STUB_API void iiaaadjAutoFocusTargetAreaAutoSetting(void *lib, const char *workFolder, void *pjLayout, void *camLayout,
                                                    IIAAutoFocusTargetAreaInfo *areas, int32_t room, int32_t *count)
{
    int n = layout_count(pjLayout, 1);
    *count = n < room ? n : room;
    for (int i = 0; i < *count; i++)
        areas[i] = (IIAAutoFocusTargetAreaInfo){ 0, i, { { { 0, 0 }, { 1, 0 }, { 1, 1 }, { 0, 1 } }, { 0.5, 0.5 }, { { 0, 0 }, { 1, 1 } } } };
}
STUB_API void iiaaadjAutoFocusExecute(void *lib, void *imageProvider, void *params, int32_t count) { }
STUB_API void iiaaadjAutoFocusCancel(void *lib) { }

CREATE(FocusScorer)
RELEASE(RmiaFocusScorer)
KEEP(iiaaadjRmiaFocusScorer_Initialize)
STUB_API void iiaaadjRmiaFocusScorer_Start(void *lib, void *h) { seti32(h, "Status", RUNNING); }
STATUS(iiaaadjRmiaFocusScorer_GetStatus)
STUB_API void iiaaadjRmiaFocusScorer_Stop(void *lib, void *h) { seti32(h, "Status", DONE); }
RESULT_NUM(iiaaadjRmiaFocusScorer_GetResultNum)
STUB_API double iiaaadjRmiaFocusScorer_Result(void *lib, void *h, int32_t index) { return 0; }

/* Camera auto exposure: the camera's settings are left as they are. */
CREATE(RmiaAutoExposure_Aravis)
CREATE(RmiaAutoExposure_Nikon)
RELEASE(RmiaAutoExposure)
STUB_API void iiaaadjRmiaAutoExposure_ExecuteAutoExposure(void *lib, void *h, RmiaAutoExposureParam param, void *camera) { run_finish(h, NULL, 0); }
STUB_API uint32_t iiaaadjRmiaAutoExposure_GetStatus(void *lib, void *h) { return (uint32_t)run_status(h); }
KEEP(iiaaadjRmiaAutoExposure_StopAutoExposure)
STUB_API uint32_t iiaaadjRmiaAutoExposure_GetLastError(void *lib, void *h) { return 0; }

/* Zoom and shift: per projector of the layout a result with no error (nothing to move). */
STUB_API void iiaaadjAutoZoomShiftExecute(void *lib, void *param, void *camLayout, void *pjLayout, RmiaAutoZoomShiftInfo *results, int32_t *errorCode)
{
    int n = layout_count(pjLayout, 1);
    for (int i = 0; i < n; i++) results[i] = (RmiaAutoZoomShiftInfo){ 0, 0, 0, 0 };
    *errorCode = 0;
}
STUB_API void iiaaadjAutoZoomShiftCancel(void *lib) { }

/* Mark detection (camera marks and LED pins). The detector is done (2) as soon as it starts. No mark is found
 * at first; a recalibration finds the marks where it was told they were. The images are the detector's own. */
#define MARK_DETECTOR(P, Status, GetInit, GetInitNum, GetRecalib, GetRecalibNum, Mark)                             \
    STUB_API int32_t iiaaadj##P##_##Status(void *lib, void *h) { return run_status(h); }                            \
    STUB_API int32_t iiaaadj##P##_##GetInitNum(void *lib, void *h) { return geti32(h, "InitialNum"); }             \
    STUB_API void iiaaadj##P##_##GetInit(void *lib, void *h, uint32_t i, Mark *m) { mark_at(h, "Initial", i, m, sizeof *m); } \
    STUB_API int32_t iiaaadj##P##_##GetRecalibNum(void *lib, void *h) { return geti32(h, "RecalibNum"); }          \
    STUB_API void iiaaadj##P##_##GetRecalib(void *lib, void *h, uint32_t i, Mark *m) { mark_at(h, "Recalib", i, m, sizeof *m); }

static void mark_at(void *h, const char *which, uint32_t i, void *mark, size_t size)
{
    char key[64];
    snprintf(key, sizeof key, "%s/%u", which, i);
    stub_get(h, key, mark, size);
}

/* Recalibration marks: copies of the initial ones (camera marks), or of the given pins (LED). */
static void marks_found(void *h, const char *which, const void *marks, uint32_t n, size_t size)
{
    char key[64];
    for (uint32_t i = 0; i < n; i++) {
        snprintf(key, sizeof key, "%s/%u", which, i);
        stub_set(h, key, (const char *)marks + i * size, size);
    }
    snprintf(key, sizeof key, "%sNum", which);
    seti32(h, key, (int32_t)n);
    seti32(h, "Status", DONE);
}

static void recalib_as_initial(void *h)
{
    int32_t n = geti32(h, "InitialNum");
    RmiaPosition2D *marks = (RmiaPosition2D *)calloc(n > 0 ? n : 1, sizeof(RmiaPosition2D));
    for (int32_t i = 0; i < n; i++) mark_at(h, "Initial", (uint32_t)i, &marks[i], sizeof marks[i]);
    marks_found(h, "Recalib", marks, (uint32_t)n, sizeof(RmiaPosition2D));
    free(marks);
}

static void *detector_image(void *h)
{
    void *image = getp(h, "Image");
    if (image == NULL) { image = stub_new(0); setp(h, "Image", image); }
    return image;
}

CREATE(RmiaDMInitInfo)
RELEASE(RmiaDMInitInfo)
STUB_API void iiaaadjRmiaDMInitInfo_Initialize(void *lib, void *h, int32_t camId, const char *name)
{
    stub_seti(h, "CamID", camId);
    stub_sets(h, "Name", name);
}

CREATE(DetectMark)
RELEASE(DetectMark)
KEEP(iiaaadjDetectMark_Initialize)
STUB_API void iiaaadjDetectMark_SetParams(void *lib, void *h, void *initInfo, const char *workDir) { stub_sets(h, "WorkDir", workDir); }
STUB_API void iiaaadjDetectMark_StartInitialDetectMark(void *lib, void *h) { marks_found(h, "Initial", NULL, 0, sizeof(RmiaPosition2D)); }
STUB_API void iiaaadjDetectMark_StartRecalibDetectMark(void *lib, void *h, void *initialImage) { recalib_as_initial(h); }
KEEP(iiaaadjDetectMark_StopDetectMark)
STUB_API void *iiaaadjDetectMark_GetInitialImage(void *lib, void *h) { return detector_image(h); }
STUB_API void *iiaaadjDetectMark_GetRecalibImage(void *lib, void *h) { return detector_image(h); }
MARK_DETECTOR(DetectMark, GetDetectMarkStatus, GetInitialMarker, GetInitialMarkerNum, GetRecalibMarker, GetRecalibMarkerNum, RmiaPosition2D)

CREATE(DetectMarkOnlyImages)
RELEASE(DetectMarkOnlyImages)
KEEP(iiaaadjDetectMarkOnlyImages_Initialize)
STUB_API void iiaaadjDetectMarkOnlyImages_SetParams(void *lib, void *h, void *initInfo, const char *workDir)
{
    stub_sets(h, "WorkDir", workDir);
    marks_found(h, "Initial", NULL, 0, sizeof(RmiaPosition2D));
}
STUB_API void iiaaadjDetectMarkOnlyImages_StartRecalibDetectMark(void *lib, void *h, void *initialImage) { recalib_as_initial(h); }
STUB_API void iiaaadjDetectMarkOnlyImages_SendCaptureImage(void *lib, void *h, uint32_t imageType, void *frame) { }
KEEP(iiaaadjDetectMarkOnlyImages_StopDetectMark)
STUB_API void *iiaaadjDetectMarkOnlyImages_GetInitialImage(void *lib, void *h) { return detector_image(h); }
STUB_API void *iiaaadjDetectMarkOnlyImages_GetRecalibImage(void *lib, void *h) { return detector_image(h); }
MARK_DETECTOR(DetectMarkOnlyImages, GetDetectMarkStatus, GetInitialMarker, GetInitialMarkerNum, GetRecalibMarker, GetRecalibMarkerNum, RmiaPosition2D)

CREATE(DetectMarkLed)
RELEASE(DetectMarkLed)
KEEP(iiaaadjDetectMarkLed_Initialize)
STUB_API void iiaaadjDetectMarkLed_SetParams(void *lib, void *h, void *initInfo, void *ledHub, const char *workDir) { stub_sets(h, "WorkDir", workDir); }
STUB_API void iiaaadjDetectMarkLed_StartInitialDetectMarkLed(void *lib, void *h) { marks_found(h, "Initial", NULL, 0, sizeof(RmiaLedMark)); }
STUB_API void iiaaadjDetectMarkLed_StartRecalibDetectMarkLed(void *lib, void *h, const RmiaLedMark *marks, uint32_t n) { marks_found(h, "Recalib", marks, n, sizeof *marks); }
KEEP(iiaaadjDetectMarkLed_StopDetectMarkLed)
MARK_DETECTOR(DetectMarkLed, GetDetectMarkLedStatus, GetInitialLedMarker, GetInitialLedMarkerNum, GetRecalibLedMarker, GetRecalibLedMarkerNum, RmiaLedMark)

CREATE(DetectMarkLedOnlyImages)
RELEASE(DetectMarkLedOnlyImages)
KEEP(iiaaadjDetectMarkLedOnlyImages_Initialize)
STUB_API void iiaaadjDetectMarkLedOnlyImages_SetParams(void *lib, void *h, void *initInfo, const char *workDir) { stub_sets(h, "WorkDir", workDir); }
STUB_API void iiaaadjDetectMarkLedOnlyImages_StartInitialDetectMarkLed(void *lib, void *h) { marks_found(h, "Initial", NULL, 0, sizeof(RmiaLedMark)); }
STUB_API void iiaaadjDetectMarkLedOnlyImages_StartRecalibDetectMarkLed(void *lib, void *h, const RmiaLedMark *marks, uint32_t n) { marks_found(h, "Recalib", marks, n, sizeof *marks); }
STUB_API void iiaaadjDetectMarkLedOnlyImages_SendCaptureImage(void *lib, void *h, uint32_t imageType, int32_t pin, void *frame) { }
KEEP(iiaaadjDetectMarkLedOnlyImages_StopDetectMarkLed)
MARK_DETECTOR(DetectMarkLedOnlyImages, GetDetectMarkLedStatus, GetInitialLedMarker, GetInitialLedMarkerNum, GetRecalibLedMarker, GetRecalibLedMarkerNum, RmiaLedMark)

/* Writes text into the caller's buffer as far as it holds; the size needed is told in full. */
static void serialize(const char *text, uint8_t *buffer, uint32_t size, uint32_t *written)
{
    uint32_t n = (uint32_t)strlen(text);
    if (buffer) memcpy(buffer, text, n < size ? n : size);
    *written = n;
}

/* A text that grows as it is written. */
typedef struct { char *text; size_t length; } growing;
static void add(growing *g, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    int n = vsnprintf(NULL, 0, format, args);
    va_end(args);
    g->text = (char *)realloc(g->text, g->length + n + 1);
    va_start(args, format);
    vsnprintf(g->text + g->length, n + 1, format, args);
    va_end(args);
    g->length += n;
}

/* The calibration points of one projector for the camera: its regular grid over its resolution, each point where
 * the camera (1920 x 1080, seeing the whole layout) sees it; written as "projector x, y, camera x, y" rows. */
static void *calib_point_list(int pj, int pjCount, int width, int height)
{
    void *list = stub_new(0), *table = stub_new(0);
    growing csv = { NULL, 0 };
    add(&csv, "%s", "");
    for (int y = 0; y < GRID_VER; y++)
        for (int x = 0; x < GRID_HOR; x++) {
            double u = (double)x / (GRID_HOR - 1), v = (double)y / (GRID_VER - 1);
            add(&csv, "%.3f,%.3f,%.3f,%.3f\n", u * width, v * height, (pj + u) * 1920.0 / pjCount, v * 1080.0);
        }
    stub_sets(table, "Csv", csv.text);
    free(csv.text);
    seti32(list, "CptListSize", 1);
    setp(list, "Cpt/0", table);
    return list;
}

/* Auto calibration: its info (cameras and projectors of the layout, none moved), per projector the calibration
 * points, and after a recalibration per projector the identity geometry. */
static void geo_auto_calib(void *h, void *param)
{
    void *info = stub_new(0);
    char key[64];
    int cams = layout_count(getp(getp(param, "AutoScreenProject"), "CameraLayout"), 0), n = projectors_of(param);
    RmiaACBasicInfo basic = { "", cams, n, "" };
    stub_set(info, "ACBasicInfo", &basic, sizeof basic);
    for (int i = 0; i < cams; i++) {
        RmiaACCameraData c = { i };
        snprintf(key, sizeof key, "ACCameraData/%d", i);
        stub_set(info, key, &c, sizeof c);
    }
    geo_correct(h, param, 0);
    for (int i = 0; i < n; i++) {
        RmiaACProjectorData p = { i };
        snprintf(key, sizeof key, "ACProjectorData/%d", i);
        stub_set(info, key, &p, sizeof p);
        snprintf(key, sizeof key, "PointTableList/%d", i);
        setp(h, key, calib_point_list(i, n, 1920, 1080));
    }
    setp(h, "Info", info);
}

static void *point_table_list(void *h, int32_t pj)
{
    char key[64];
    snprintf(key, sizeof key, "PointTableList/%d", pj);
    return getp(h, key);
}

CREATE(RmiaGeoAutoCalib)
RELEASE(RmiaGeoAutoCalib)
STUB_API void iiaaadjRmiaGeoAutoCalib_StartAutoCalibInitial(void *lib, void *h, void *param) { geo_auto_calib(h, param); }
STUB_API void iiaaadjRmiaGeoAutoCalib_StartAutoCalibRecalib(void *lib, void *h, void *param) { geo_auto_calib(h, param); }
STATUS(iiaaadjRmiaGeoAutoCalib_GetStatus)
KEEP(iiaaadjRmiaGeoAutoCalib_Stop)
RESULT_NUM(iiaaadjRmiaGeoAutoCalib_GetInitialResultNum)
RESULT_NUM(iiaaadjRmiaGeoAutoCalib_GetRecalibResultNum)
STUB_API void *iiaaadjRmiaGeoAutoCalib_GetInitialResult(void *lib, void *h) { return getp(h, "Info"); }
STUB_API void *iiaaadjRmiaGeoAutoCalib_GetRecalibResult(void *lib, void *h) { return getp(h, "Info"); }
STUB_API void *iiaaadjRmiaGeoAutoCalib_GetInitialPJResult(void *lib, void *h, int32_t pj) { return point_table_list(h, pj); }
STUB_API void *iiaaadjRmiaGeoAutoCalib_GetRecalibPTLPjResult(void *lib, void *h, int32_t pj) { return point_table_list(h, pj); }
RESULT(iiaaadjRmiaGeoAutoCalib_GetRecalibPjResult)

STUB_API void iiaaadjRmiaCalibPointTableList_GetCptListSize(void *lib, void *h, uint32_t *size) { *size = (uint32_t)geti32(h, "CptListSize"); }
STUB_API void *iiaaadjRmiaCalibPointTableList_GetCpt(void *lib, void *h, uint32_t index)
{
    char key[64];
    snprintf(key, sizeof key, "Cpt/%u", index);
    return getp(h, key);
}
KEEP(iiaaadjRmiaCalibPointTableList_Finalize)
STUB_API void iiaaadjRmiaCalibPointTable_Serialize(void *lib, void *h, uint8_t *buffer, uint32_t size, uint32_t *written)
{
    size_t n = stub_get(h, "Csv", NULL, 0);
    char *csv = (char *)calloc(n + 1, 1);
    stub_get(h, "Csv", csv, n);
    serialize(csv, buffer, size, written);
    free(csv);
}
KEEP(iiaaadjRmiaCalibPointTable_Finalize)

/* Marker lists, serialised as "x,y" rows. */
CREATE(RmiaMarkerInfo)
STUB_API void iiaaadjRmiaMarkerInfo_AddMarker(void *lib, void *h, const RmiaPosition2D *marker)
{
    int32_t n = geti32(h, "MarkerNum");
    char key[64];
    snprintf(key, sizeof key, "Marker/%d", n);
    stub_set(h, key, marker, sizeof *marker);
    seti32(h, "MarkerNum", n + 1);
}
STUB_API void iiaaadjRmiaMarkerInfo_Serialize(void *lib, void *h, uint8_t *buffer, uint32_t size, uint32_t *written)
{
    growing csv = { NULL, 0 };
    add(&csv, "%s", "");
    for (int32_t i = 0; i < geti32(h, "MarkerNum"); i++) {
        RmiaPosition2D m;
        mark_at(h, "Marker", (uint32_t)i, &m, sizeof m);
        add(&csv, "%.3f,%.3f\n", m.X, m.Y);
    }
    serialize(csv.text, buffer, size, written);
    free(csv.text);
}
KEEP(iiaaadjRmiaMarkerInfo_Finalize)

/* Auto calibration info: what is set is what is read back, serialised as JSON. */
CREATE(RmiaGeoAutoCalibInfo)
STUB_API void iiaaadjRmiaGeoAutoCalibInfo_Initialize(void *lib, void *h, const char *name) { stub_sets(h, "Name", name); }
SET_BY_POINTER(iiaaadjRmiaGeoAutoCalibInfo_SetACBasicInfo, RmiaACBasicInfo, "ACBasicInfo")
STUB_API void iiaaadjRmiaGeoAutoCalibInfo_GetACBasicInfo(void *lib, void *h, RmiaACBasicInfo *info) { stub_get(h, "ACBasicInfo", info, sizeof *info); }
#define INDEXED_DATA(What, type)                                                                                       \
    STUB_API void iiaaadjRmiaGeoAutoCalibInfo_Set##What(void *lib, void *h, int32_t i, const type *data) { indexed(h, #What, i, (void *)data, sizeof *data, 1); } \
    STUB_API void iiaaadjRmiaGeoAutoCalibInfo_Get##What(void *lib, void *h, int32_t i, type *data) { indexed(h, #What, i, data, sizeof *data, 0); }
static void indexed(void *h, const char *what, int32_t i, void *data, size_t size, int set)
{
    char key[64];
    snprintf(key, sizeof key, "%s/%d", what, i);
    if (set) stub_set(h, key, data, size);
    else stub_get(h, key, data, size);
}
INDEXED_DATA(ACCameraData, RmiaACCameraData)
INDEXED_DATA(ACProjectorData, RmiaACProjectorData)

STUB_API void iiaaadjRmiaGeoAutoCalibInfo_Serialize(void *lib, void *h, uint8_t *buffer, uint32_t size, uint32_t *written)
{
    RmiaACBasicInfo b;
    growing json = { NULL, 0 };
    stub_get(h, "ACBasicInfo", &b, sizeof b);
    b.date[sizeof b.date - 1] = b.projector_base_position[sizeof b.projector_base_position - 1] = '\0';
    add(&json, "{ \"date\": \"%s\", \"n_camera\": %d, \"n_projector\": %d, \"projector_base_position\": \"%s\",\n  \"camera\": [",
        b.date, b.n_camera, b.n_projector, b.projector_base_position);
    for (int i = 0; i < b.n_camera; i++) {
        RmiaACCameraData c;
        indexed(h, "ACCameraData", i, &c, sizeof c, 0);
        add(&json, "%s{ \"id\": %d, \"is_move\": %d, \"center_deviation\": [%g, %g], \"margin\": [%d, %d, %d, %d] }", i ? ", " : "",
            c.id, c.is_move, c.center_deviation.X, c.center_deviation.Y, c.margin.top, c.margin.bottom, c.margin.left, c.margin.right);
    }
    add(&json, "],\n  \"projector\": [");
    for (int i = 0; i < b.n_projector; i++) {
        RmiaACProjectorData p;
        indexed(h, "ACProjectorData", i, &p, sizeof p, 0);
        add(&json, "%s{ \"id\": %d, \"is_move\": %d, \"center_deviation\": [%g, %g], \"max_deviation\": [%g, %g], \"margin\": [%d, %d, %d, %d] }",
            i ? ", " : "", p.id, p.is_move, p.center_deviation.X, p.center_deviation.Y, p.max_deviation.X, p.max_deviation.Y,
            p.margin.top, p.margin.bottom, p.margin.left, p.margin.right);
    }
    add(&json, "] }\n");
    serialize(json.text, buffer, size, written);
    free(json.text);
}
KEEP(iiaaadjRmiaGeoAutoCalibInfo_Finalize)

/* Camera frames: written as a plain grey bitmap of the size asked (1920 x 1080 when none is), resized frames are
 * new frames of the size asked. */
STUB_API void *iiaRmiaImageUtility_CreateRmiaImageUtility(void *lib) { return stub_new(0); }
STUB_API void *iiaRmiaImageUtility_ReleaseRmiaImageUtility(void *lib, void *utility) { stub_free(utility); return NULL; }
STUB_API void iiaRmiaImageUtility_RmiaImage_PutImageFile(void *lib, void *utility, void *frame, const char *bmpPath, int32_t width, int32_t height)
{
    stubfile_write_plain_bmp(bmpPath, width > 0 ? width : 1920, height > 0 ? height : 1080, 128);
}
STUB_API void iiaRmiaImageUtility_RmiaImage_ResizeVideoFrame(void *lib, void *utility, void *frame, uint32_t width, uint32_t height, void **resized)
{
    *resized = stub_new(0);
    seti32(*resized, "Width", (int32_t)width);
    seti32(*resized, "Height", (int32_t)height);
}
STUB_API void *iiaRmiaImageUtility_ReleaseResizeVideoFrame(void *lib, void *frame) { stub_free(frame); return NULL; }
