/* IIAVideoRender.dll stand-in (README, "Native stand-ins"): not the maker's code. The renderer is not rebuilt:
 * the content, playlist, day and schedule players render nothing and keep only their clock (a content's
 * length is the duration its info gives; the others, opened on the content library's play infos, report 0),
 * texture senders are accepted and never fed, and the camera-stream viewer shows nothing. Structs as IIAService's
 * IIAServiceTypes.cs defines them. */
#include "stub.h"
#include <time.h>

typedef struct { int64_t llTimeStamp; } AvTimeStamp;
typedef struct { int64_t llDuration, llTimeScale; } AvDuration;
typedef struct { uint32_t dwSamplingRate, dwChannelCount, dwBitsPerSample; } AudioFormat;
typedef struct { void *hWnd; int32_t format[7]; } AvPlayVideoParam;
typedef struct {
    char *contentId, *updateDateTime, *label, *filePath, *ContentType, *thumbnail;
    int32_t duration, fadein, fadeout;
    char *durationP;
} CmsMiddleContentInfo;
typedef struct { float x, y; } AvOglPos;
typedef struct { float x, y, z; } AvOglPos3D;
typedef struct { void *hWnd; int32_t format[7]; int32_t captureColorFormat, lCaptureBufferNum; } ViewerVideoParam;

/* A player's clock in milliseconds: where it stands, and since when it runs (0 when it doesn't). */
typedef struct { int64_t durationMs, atMs; double since; } player;

static double now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1e3 + t.tv_nsec / 1e6;
}

static int64_t player_time(player *p)
{
    if (p == NULL) return 0;
    int64_t t = p->atMs + (p->since > 0 ? (int64_t)(now_ms() - p->since) : 0);
    return p->durationMs > 0 && t > p->durationMs ? p->durationMs : t;
}

static void player_at(player *p, int64_t ms, int running)
{
    if (p == NULL) return;
    p->atMs = ms;
    p->since = running ? now_ms() : 0;
}

/* The calls every player has. */
#define PLAYER_CALLS(P)                                                                                                   \
    STUB_API void *iiavrCreate##P(void *lib) { return calloc(1, sizeof(player)); }                                        \
    STUB_API void iiavrRelease##P(void *lib, void *p) { free(p); }                                                        \
    STUB_API void iiavr##P##_SetRenderParam(void *lib, void *p, uint32_t n, AvPlayVideoParam *v, AudioFormat *a) { }      \
    STUB_API void iiavr##P##_RegistTextureSender(void *lib, void *p, void *sender) { }                                    \
    STUB_API void iiavr##P##_UnRegistTextureSender(void *lib, void *p, void *sender) { }                                  \
    STUB_API void iiavr##P##_GetFileDuation(void *lib, void *p, AvDuration *d)                                            \
    {                                                                                                                     \
        *d = (AvDuration){ p ? ((player *)p)->durationMs : 0, 1000 };                                                     \
    }                                                                                                                     \
    STUB_API void iiavr##P##_Play(void *lib, void *p) { player_at(p, player_time(p), 1); }                                \
    STUB_API void iiavr##P##_Pause(void *lib, void *p) { player_at(p, player_time(p), 0); }                               \
    STUB_API void iiavr##P##_Stop(void *lib, void *p) { player_at(p, 0, 0); }                                             \
    STUB_API void iiavr##P##_Close(void *lib, void *p) { player_at(p, 0, 0); }                                            \
    STUB_API void iiavr##P##_Seek(void *lib, void *p, AvTimeStamp *t) { if (p) player_at(p, t->llTimeStamp, ((player *)p)->since > 0); } \
    STUB_API void iiavr##P##_GetCurTime(void *lib, void *p, AvTimeStamp *t, AvTimeStamp *pts) { t->llTimeStamp = pts->llTimeStamp = player_time(p); }

PLAYER_CALLS(ContentPlayer)
PLAYER_CALLS(PlaylistPlayer)
PLAYER_CALLS(DayPlayer)
PLAYER_CALLS(SchedulePlayer)

STUB_API void iiavrContentPlayer_Open(void *lib, void *p, CmsMiddleContentInfo *info)
{
    if (p == NULL) return;
    ((player *)p)->durationMs = (int64_t)info->duration * 1000;
    player_at(p, 0, 0);
}
STUB_API void iiavrPlaylistPlayer_Open(void *lib, void *p, void *playInfo) { player_at(p, 0, 0); }
STUB_API void iiavrDayPlayer_Open(void *lib, void *p, void *dayInfo) { player_at(p, 0, 0); }
STUB_API void iiavrSchedulePlayer_Open(void *lib, void *p, void *schedule) { player_at(p, 0, 0); }

STUB_API void *iiavrInitLibrary(void) { return stub_new(0); }
STUB_API void iiavrFinishLibrary(void *lib) { stub_free(lib); }

STUB_API void *iiavrCreateRmiaSimpleViewer(void *lib) { return stub_new(1); }
STUB_API void iiavrReleaseRmiaSimpleViewer(void *lib, void *v) { stub_free(v); }
STUB_API void iiavrRmiaSimpleViewer_SetRenderParam(void *lib, void *v, ViewerVideoParam *param, uint16_t maxStreams) { }
STUB_API void iiavrRmiaSimpleViewer_Start(void *lib, void *v) { }
STUB_API void iiavrRmiaSimpleViewer_Stop(void *lib, void *v) { }
STUB_API void iiavrRmiaSimpleViewer_UpdateStreammapping(void *lib, void *v, uint16_t stream, int32_t w, int32_t h, const AvOglPos *tex, const AvOglPos3D *map) { }
STUB_API void iiavrRmiaSimpleViewer_UpdateStreamAlphaVal(void *lib, void *v, uint16_t stream, float alpha) { }
STUB_API void iiavrRmiaSimpleViewer_UpdateStreamMatrix(void *lib, void *v, uint16_t stream, const float *modelMatrix) { }
