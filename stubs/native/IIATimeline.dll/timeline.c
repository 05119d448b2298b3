/* IIATimeline.dll stand-in (README, "Native stand-ins"): not the maker's code. Media contents, stories and a
 * timeline player, plainly, with no decoding: a media file's kind and size are read from its header (PNG,
 * JPEG, BMP and GIF images; MP4/MOV videos with their duration, size and frame rate from the movie's boxes,
 * the codec and profile of its video sample description (avc1/avc3 with avcC, hvc1/hev1 with hvcC, the Hap tags)
 * and of an mp4a audio track (its esds object type, channels, sample size and rate); the length is given in units of
 * 1/10,000,000 second, the bit rate from the file's size over that length; other video files by their extension,
 * 1920 x 1080 at 30 frames, no codec, length unknown). A story holds its items'
 * times; a player opened on it counts its frames at the frame rate it was opened with, advances them by the
 * clock while playing, and reports its state: 2 paused (as after Open), 1 playing, 0 stopped. Thumbnails are
 * plain black PNGs of the size asked. Structs as IIAService (IIAServiceTypes.cs, IIA.Service.Wrapper.cs, DMService.cs)
 * defines them. */
#include "stubfiles.h"
#include <ctype.h>
#include <time.h>

typedef struct { uint32_t dwSamplingRate, dwChannelCount, dwBitsPerSample; } AudioFormat;
typedef struct { int64_t llDuration, llTimeScale; } AvDuration;
typedef struct { int32_t FrameStruct, Width, Height, AspectX, AspectY, Frame, Scale; } VideoFormat;
typedef struct { int32_t Width, Height; } VideoResolution;
typedef struct {
    int32_t ContentType; /* 1 video, 2 image, 4 colour */
    char szContentPath[512];
    AvDuration Duration;
    uint32_t dwContainerType;
    uint16_t wVideoNum, wAudioNum, wColorNum;
} MediaContentInfo;
typedef struct { uint16_t wTrackID; uint32_t dwCodecType, dwCodecTag; int32_t lBitrate; VideoFormat videoFormat; int32_t ffCodecProfileID, ffCodecLevelID; } MediaVideoInfo;
typedef struct { uint16_t wTrackID; uint32_t dwCodecType; int32_t lBitrate; AudioFormat audioFormat; int32_t ffCodecProfileID; } MediaAudioInfo;
typedef struct { int32_t colorFormat; uint8_t colorRGBA[4]; VideoFormat videoFormat; } MediaColorInfo;

typedef struct { MediaContentInfo info; MediaVideoInfo video; MediaAudioInfo audio; MediaColorInfo color; } media;
typedef struct { media *content; int64_t startMsec, endMsec; } item;
typedef struct { item **items; int count; } story;
typedef struct { int state, loop; double fps; int64_t frames, frame; double playedFrom; } player;

enum { STOPPED = 0, PLAYING = 1, PAUSED = 2 };

static VideoFormat format_of(int w, int h, int frame, int scale)
{
    return (VideoFormat){ 0, w, h, 16, 9, frame, scale };
}

static uint32_t be32(const unsigned char *p) { return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]; }
static uint64_t be64(const unsigned char *p) { return (uint64_t)be32(p) << 32 | be32(p + 4); }

/* Image size from its header; 0 when the file is no image known here. */
static int image_size(FILE *f, int *w, int *h)
{
    unsigned char b[32];
    if (fread(b, 1, sizeof b, f) < 26) return 0;
    if (memcmp(b, "\x89PNG", 4) == 0) { *w = (int)be32(b + 16); *h = (int)be32(b + 20); return 1; }
    if (b[0] == 'B' && b[1] == 'M') { *w = b[18] | b[19] << 8; *h = b[22] | b[23] << 8; return 1; }
    if (memcmp(b, "GIF8", 4) == 0) { *w = b[6] | b[7] << 8; *h = b[8] | b[9] << 8; return 1; }
    if (b[0] != 0xFF || b[1] != 0xD8) return 0;
    fseek(f, 2, SEEK_SET); /* JPEG: the frame header (SOF0..SOF3) holds height, width */
    unsigned char m[9];
    while (fread(m, 1, 4, f) == 4 && m[0] == 0xFF) {
        int len = m[2] << 8 | m[3];
        if (m[1] >= 0xC0 && m[1] <= 0xC3) {
            if (fread(m, 1, 5, f) != 5) return 0;
            *h = m[1] << 8 | m[2]; *w = m[3] << 8 | m[4];
            return 1;
        }
        fseek(f, len - 2, SEEK_CUR);
    }
    return 0;
}

/* MP4/MOV: walks the boxes for the movie's duration (mvhd), the video track's size (tkhd), frame rate (its mdhd
 * time scale over the first sample's length in stts) and codec (stsd), and the sound track's format (stsd). */
typedef struct {
    int64_t duration, timescale;
    int w, h, trackW, trackH, trackScale, video, sound;
    double fps;
    uint32_t codec, tag, acodec, rate, channels, bits;
    int profile, aprofile;
} mp4;

static uint32_t fourcc(const char *s) { return be32((const unsigned char *)s); }

/* The audio object type in an esds box's descriptors (ES, then decoder config, then its specific info), less one,
 * as FFmpeg numbers AAC profiles; -99 (unknown) when there is none. */
static int esds_profile(const unsigned char *p, long n)
{
    for (long i = 0, len; i < n; i += len) {
        int tag = p[i++];
        for (len = 0; i < n;) { int c = p[i++]; len = len << 7 | (c & 0x7F); if (!(c & 0x80)) break; }
        if (tag == 5) return i < n ? (p[i] >> 3) - 1 : -99;
        if (tag == 3) len = i + 2 < n ? 3 + (p[i + 2] & 0x80 ? 2 : 0) + (p[i + 2] & 0x20 ? 2 : 0) : n;
        else if (tag == 4) len = 13;
    }
    return -99;
}

static void mp4_walk(FILE *f, long end, mp4 *m)
{
    unsigned char b[256];
    while (ftell(f) + 8 <= end && fread(b, 1, 8, f) == 8) {
        long start = ftell(f) - 8, size = (long)be32(b);
        if (size == 1 && fread(b + 8, 1, 8, f) == 8) size = (long)be64(b + 8);
        if (size < 8) return;
        char type[5] = { (char)b[4], (char)b[5], (char)b[6], (char)b[7], 0 };
        long body = ftell(f), n = size - (body - start) < (long)sizeof b ? size - (body - start) : (long)sizeof b;
        if (strstr("moov trak mdia minf stbl", type)) {
            if (strcmp(type, "trak") == 0) m->trackW = m->trackH = m->video = m->sound = 0;
            mp4_walk(f, start + size, m);
        } else if (fread(b, 1, n, f) == (size_t)n) {
            int v1 = b[0] == 1;
            if (strcmp(type, "mvhd") == 0) {
                m->timescale = be32(b + (v1 ? 20 : 12));
                m->duration = v1 ? (int64_t)be64(b + 24) : be32(b + 16);
            } else if (strcmp(type, "tkhd") == 0 && n >= (v1 ? 92 : 80)) {
                m->trackW = (int)(be32(b + (v1 ? 88 : 76)) >> 16);
                m->trackH = (int)(be32(b + (v1 ? 92 : 80)) >> 16);
            } else if (strcmp(type, "mdhd") == 0) {
                m->trackScale = (int)be32(b + (v1 ? 20 : 12));
            } else if (strcmp(type, "hdlr") == 0 && memcmp(b + 8, "vide", 4) == 0) {
                m->video = 1;
                m->w = m->trackW; m->h = m->trackH;
            } else if (strcmp(type, "hdlr") == 0 && memcmp(b + 8, "soun", 4) == 0) {
                m->sound = 1;
            } else if (strcmp(type, "stts") == 0 && m->video && be32(b + 4) > 0 && be32(b + 12) > 0) {
                m->fps = (double)m->trackScale / be32(b + 12);
            } else if (strcmp(type, "stsd") == 0 && m->video && n >= 16) {
                /* The first sample entry: its type names the codec (as a tag, its bytes read little-endian);
                 * its boxes follow the 78 bytes of the visual entry. */
                const unsigned char *e = b + 8;
                m->tag = (uint32_t)e[4] | e[5] << 8 | e[6] << 16 | (uint32_t)e[7] << 24;
                m->codec = memcmp(e + 4, "avc", 3) == 0 ? fourcc("H264") : memcmp(e + 4, "hvc1", 4) == 0 || memcmp(e + 4, "hev1", 4) == 0
                           ? fourcc("HEVC") : memcmp(e + 4, "Hap", 3) == 0 ? fourcc("HAP ") : 0;
                for (long c = 8 + 8 + 78; c + 12 <= n && be32(b + c) >= 8; c += be32(b + c)) {
                    if (memcmp(b + c + 4, "avcC", 4) == 0) /* profile_idc; constraint_set1 makes baseline constrained */
                        m->profile = b[c + 9] | (b[c + 9] == 66 && (b[c + 10] & 0x40) ? 512 : 0);
                    else if (memcmp(b + c + 4, "hvcC", 4) == 0)
                        m->profile = b[c + 9] & 0x1F;
                }
            } else if (strcmp(type, "stsd") == 0 && m->sound && n >= 44 && memcmp(b + 12, "mp4a", 4) == 0) {
                m->acodec = fourcc("AAC ");
                m->channels = b[32] << 8 | b[33];
                m->bits = b[34] << 8 | b[35];
                m->rate = be32(b + 40) >> 16;
                m->aprofile = n >= 56 && memcmp(b + 48, "esds", 4) == 0 ? esds_profile(b + 56, n - 56) : -99;
            }
        }
        fseek(f, start + size, SEEK_SET);
    }
}

static int video_extension(const char *path)
{
    const char *dot = strrchr(path, '.');
    char ext[12] = " ";
    if (dot == NULL || strlen(dot) > 6) return 0;
    for (int i = 1; dot[i]; i++) ext[i] = (char)tolower((unsigned char)dot[i]);
    strcat(ext, " ");
    return strstr(" mp4 mov m4v avi mkv wmv mpg mpeg ts m2ts webm flv ", ext) != NULL;
}

STUB_API void *iiatimelineInitLibrary(void) { return stub_new(0); }
STUB_API void iiatimelineFinishLibrary(void *lib) { stub_free(lib); }
STUB_API void iiatimelineSetCodecConfig(uint32_t decoderMode, uint32_t encoderMode) { }

STUB_API void *iiatimelineLoadMediaContent(const char *path, MediaContentInfo *info)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (f == NULL) return NULL;
    media *c = (media *)calloc(1, sizeof(media));
    int w = 0, h = 0;
    stub_strcpy(c->info.szContentPath, sizeof c->info.szContentPath, path);
    if (image_size(f, &w, &h)) {
        c->info.ContentType = 2;
        c->video.videoFormat = format_of(w, h, 30, 1);
    } else {
        mp4 m = { 0 };
        fseek(f, 0, SEEK_END);
        long end = ftell(f);
        fseek(f, 0, SEEK_SET);
        mp4_walk(f, end, &m);
        if (m.timescale > 0 || video_extension(path)) {
            int frame = m.fps > 0 ? (int)(m.fps * 1000 + 0.5) : 30000;
            int64_t ts = m.timescale > 0 ? m.timescale : 1, length = m.duration / ts * 10000000 + m.duration % ts * 10000000 / ts;
            c->info.ContentType = 1;
            c->info.Duration = (AvDuration){ length, 10000000 };
            double rate = length > 0 ? (double)end * 8 * 10000000 / length : 0;
            c->video = (MediaVideoInfo){ 1, m.codec, m.tag, rate < INT32_MAX ? (int32_t)rate : INT32_MAX,
                                         format_of(m.w > 0 ? m.w : 1920, m.h > 0 ? m.h : 1080, frame, 1000), m.profile, 0 };
            if (m.acodec) {
                c->audio = (MediaAudioInfo){ 2, m.acodec, 0, { m.rate, m.channels, m.bits }, m.aprofile };
                c->info.wAudioNum = 1;
            }
        }
    }
    fclose(f);
    if (c->info.ContentType == 0) { free(c); return NULL; }
    c->info.wVideoNum = 1;
    *info = c->info;
    return c;
}

STUB_API void *iiatimelineCreateColorContent(const uint8_t *rgba, MediaContentInfo *info)
{
    media *c = (media *)calloc(1, sizeof(media));
    c->info.ContentType = 4;
    c->info.wColorNum = 1;
    c->color.colorFormat = 0x00020003; /* RGB32 */
    memcpy(c->color.colorRGBA, rgba, 4);
    c->color.videoFormat = format_of(1920, 1080, 30, 1);
    *info = c->info;
    return c;
}

STUB_API BOOL32 iiatimelineGetMediaVideoInfo(void *content, MediaVideoInfo *video, MediaAudioInfo *audio)
{
    media *c = (media *)content;
    if (c == NULL || (c->info.ContentType != 1 && c->info.ContentType != 2)) return 0;
    *video = c->video;
    *audio = c->audio;
    return 1;
}

STUB_API BOOL32 iiatimelineGetMediaColorInfo(void *content, MediaColorInfo *color)
{
    media *c = (media *)content;
    if (c == NULL || c->info.ContentType != 4) return 0;
    *color = c->color;
    return 1;
}

STUB_API void *iiatimelineCreateStory(void) { return calloc(1, sizeof(story)); }
STUB_API void iiatimelineStoryClear(void *s)
{
    story *st = (story *)s;
    if (st == NULL) return;
    for (int i = 0; i < st->count; i++) free(st->items[i]);
    st->count = 0;
}
STUB_API void iiatimelineDeleteStory(void *s)
{
    iiatimelineStoryClear(s);
    if (s) free(((story *)s)->items);
    free(s);
}
STUB_API void iiatimelineStoryFixTimelineItem(void *s) { }

STUB_API void *iiatimelineCreateAvTimelineItem(void *content, VideoFormat vf, AudioFormat af, int64_t startMsec, int64_t endMsec)
{
    item *it = (item *)calloc(1, sizeof(item));
    *it = (item){ (media *)content, startMsec, endMsec };
    return it;
}

/* The story takes the item over. */
STUB_API BOOL32 iiatimelineStoryAddAVLayerItem(void *s, void *it)
{
    story *st = (story *)s;
    if (st == NULL || it == NULL) return 0;
    st->items = (item **)realloc(st->items, (st->count + 1) * sizeof(item *));
    st->items[st->count++] = (item *)it;
    return 1;
}

static double now_seconds(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

/* The frame reached: while playing, the clock moves it on (round again in loop mode, else up to the end). */
static int64_t frame_now(player *p)
{
    if (p->state != PLAYING) return p->frame;
    int64_t f = p->frame + (int64_t)((now_seconds() - p->playedFrom) * p->fps);
    if (p->frames <= 0) return 0;
    return p->loop ? f % p->frames : (f < p->frames ? f : p->frames);
}

static void set_frame(player *p, int64_t frame)
{
    p->frame = frame < 0 ? 0 : (p->frames > 0 && frame > p->frames ? p->frames : frame);
    p->playedFrom = now_seconds();
}

STUB_API void *iiatimelineCreateTimelinePlayer(void) { return calloc(1, sizeof(player)); }
STUB_API uint32_t iiatimelineGetdwStatus(void *p) { return p ? (uint32_t)((player *)p)->state : STOPPED; }
STUB_API int32_t iiatimelinePlayerAddOutput(void *p, void *output) { return 0; }
STUB_API int32_t iiatimelinePlayerRemoveOutput(void *p, void *output) { return 0; }

STUB_API BOOL32 iiatimelinePlayerOpen(void *pl, void *hWnd, VideoFormat vf, AudioFormat af, void *s)
{
    player *p = (player *)pl;
    story *st = (story *)s;
    if (p == NULL || st == NULL) return 0;
    int64_t end = 0;
    for (int i = 0; i < st->count; i++) if (st->items[i]->endMsec > end) end = st->items[i]->endMsec;
    p->fps = vf.Scale > 0 && vf.Frame > 0 ? (double)vf.Frame / vf.Scale : 30;
    p->frames = (int64_t)(end * p->fps / 1000);
    p->state = PAUSED;
    set_frame(p, 0);
    return 1;
}
STUB_API BOOL32 iiatimelineLoopPlayerOpen(void *p, void *hWnd, VideoFormat vf, AudioFormat af, void *s)
{
    if (!iiatimelinePlayerOpen(p, hWnd, vf, af, s)) return 0;
    ((player *)p)->loop = 1;
    return 1;
}
STUB_API BOOL32 iiatimelineSetLoopMode(void *p, BOOL32 on) { if (p) ((player *)p)->loop = on; return p != NULL; }
STUB_API int32_t iiatimelinePlayerGetDurationFrame(void *p) { return p ? (int32_t)((player *)p)->frames : 0; }
STUB_API int32_t iiatimelinePlayerGetCurFrame(void *p) { return p ? (int32_t)frame_now((player *)p) : 0; }

static BOOL32 seek_to(void *pl, int32_t frame) { if (pl) set_frame((player *)pl, frame); return pl != NULL; }
STUB_API BOOL32 iiatimelinePlayerBeginSeeking(void *p) { return seek_to(p, iiatimelinePlayerGetCurFrame(p)); }
STUB_API BOOL32 iiatimelinePlayerSeeking(void *p, int32_t frame) { return seek_to(p, frame); }
STUB_API BOOL32 iiatimelinePlayerEndSeeking(void *p) { return p != NULL; }
STUB_API BOOL32 iiatimelinePlayerSeek(void *p, int32_t frame) { return seek_to(p, frame); }

static BOOL32 to_state(void *pl, int state)
{
    player *p = (player *)pl;
    if (p == NULL) return 0;
    set_frame(p, state == STOPPED ? 0 : frame_now(p));
    p->state = state;
    return 1;
}
STUB_API BOOL32 iiatimelinePlayerPlay(void *p) { return to_state(p, PLAYING); }
STUB_API BOOL32 iiatimelinePlayerPause(void *p) { return to_state(p, PAUSED); }
STUB_API BOOL32 iiatimelinePlayerStop(void *p) { return to_state(p, STOPPED); }
STUB_API BOOL32 iiatimelinePlayerClose(void *p) { return to_state(p, STOPPED); }
STUB_API BOOL32 iiatimelineDeletePlayer(void *p) { free(p); return 1; }

STUB_API BOOL32 iiatimelineCreateThumbnail(void *content, int64_t timeMs, VideoResolution *size, const char *path)
{
    media *c = (media *)content;
    int w = size->Width > 0 ? size->Width : (c ? c->video.videoFormat.Width : 0);
    int h = size->Height > 0 ? size->Height : (c ? c->video.videoFormat.Height : 0);
    return c != NULL && stubfile_write_plain_png(path, w, h, 0) == 0;
}
