/* IIAContent.dll stand-in (README, "Native stand-ins"): not the maker's code. The CMS package builder, plainly:
 * the schedule handed to CmsManager_Start (days, their playlists, the playlists' contents) is written as one JSON
 * file, schedule.json, in the output folder set by CmsManager_SetParams (made if missing); the status then reads
 * 2 (done), or 1 when the file could not be written. Structs as IIAService's IIAServiceTypes.cs defines them; their
 * strings are copied, since the caller frees them after each call. A day or playlist added to its parent stays
 * alive until both its own Release and its parent's. */
#include "stubfiles.h"
#include <sys/stat.h>

typedef struct { char *dayChangeTime, *outDir; } CmsManagerConfig;
typedef struct { char *dayInfoId, *dayTime, *name, *updateDateTime; int64_t duration; } CmsMiddleDayInfo;
typedef struct { char *name, *fileName, *itemType, *startTime, *endTime, *duration, *durationT, *update_datetime; } CmsMiddlePlayInfo;
typedef struct {
    char *contentId, *updateDateTime, *label, *filePath, *ContentType, *thumbnail;
    int32_t duration, fadein, fadeout;
    char *durationP;
} CmsMiddleContentInfo;

/* A schedule, day or playlist: its own fields and what was added to it. */
typedef struct cms_node {
    int refs;
    CmsMiddleDayInfo day;
    CmsMiddlePlayInfo play;
    struct cms_node **kids;
    int nkids;
    CmsMiddleContentInfo *contents;
    int ncontents;
} cms_node;

typedef struct { CmsManagerConfig config; int status; } cms_manager;

static char *dup_(const char *s) { return stub_strdup(s ? s : ""); }

static cms_node *node_new(void)
{
    cms_node *n = (cms_node *)calloc(1, sizeof(cms_node));
    n->refs = 1;
    return n;
}

static void day_free(CmsMiddleDayInfo *d) { free(d->dayInfoId); free(d->dayTime); free(d->name); free(d->updateDateTime); }
static void play_free(CmsMiddlePlayInfo *p)
{
    free(p->name); free(p->fileName); free(p->itemType); free(p->startTime);
    free(p->endTime); free(p->duration); free(p->durationT); free(p->update_datetime);
}
static void content_free(CmsMiddleContentInfo *c)
{
    free(c->contentId); free(c->updateDateTime); free(c->label); free(c->filePath); free(c->ContentType); free(c->thumbnail); free(c->durationP);
}

static void node_release(cms_node *n)
{
    if (n == NULL || --n->refs > 0) return;
    for (int i = 0; i < n->nkids; i++) node_release(n->kids[i]);
    for (int i = 0; i < n->ncontents; i++) content_free(&n->contents[i]);
    day_free(&n->day);
    play_free(&n->play);
    free(n->kids);
    free(n->contents);
    free(n);
}

static void node_add(cms_node *parent, cms_node *kid)
{
    if (parent == NULL || kid == NULL) return;
    parent->kids = (cms_node **)realloc(parent->kids, (parent->nkids + 1) * sizeof(cms_node *));
    parent->kids[parent->nkids++] = kid;
    kid->refs++;
}

STUB_API void *iiacontentInitLibrary(void) { return stub_new(0); }
STUB_API void iiacontentFinishLibrary(void *lib) { stub_free(lib); }

STUB_API void *iiacontentCreateCmsManeger(void *lib) { return calloc(1, sizeof(cms_manager)); }
STUB_API void iiacontentCmsManager_SetParams(void *lib, void *manager, CmsManagerConfig config)
{
    cms_manager *m = (cms_manager *)manager;
    if (m == NULL) return;
    free(m->config.dayChangeTime); free(m->config.outDir);
    m->config.dayChangeTime = dup_(config.dayChangeTime);
    m->config.outDir = dup_(config.outDir);
}

static void json_field(FILE *f, const char *name, const char *value, int last)
{
    fprintf(f, "\"%s\": ", name);
    stubfile_json_str(f, value);
    fputs(last ? "" : ", ", f);
}

static void write_content(FILE *f, const CmsMiddleContentInfo *c)
{
    fputs("{ ", f);
    json_field(f, "contentId", c->contentId, 0); json_field(f, "updateDateTime", c->updateDateTime, 0);
    json_field(f, "label", c->label, 0); json_field(f, "filePath", c->filePath, 0);
    json_field(f, "ContentType", c->ContentType, 0); json_field(f, "thumbnail", c->thumbnail, 0);
    fprintf(f, "\"duration\": %d, \"fadein\": %d, \"fadeout\": %d, ", c->duration, c->fadein, c->fadeout);
    json_field(f, "durationP", c->durationP, 1);
    fputs(" }", f);
}

static void write_play(FILE *f, const cms_node *n)
{
    const CmsMiddlePlayInfo *p = &n->play;
    fputs("{ ", f);
    json_field(f, "name", p->name, 0); json_field(f, "fileName", p->fileName, 0); json_field(f, "itemType", p->itemType, 0);
    json_field(f, "startTime", p->startTime, 0); json_field(f, "endTime", p->endTime, 0); json_field(f, "duration", p->duration, 0);
    json_field(f, "durationT", p->durationT, 0); json_field(f, "update_datetime", p->update_datetime, 0);
    fputs("\"contents\": [", f);
    for (int i = 0; i < n->ncontents; i++) { fputs(i ? ", " : "", f); write_content(f, &n->contents[i]); }
    fputs("] }", f);
}

static void write_day(FILE *f, const cms_node *n)
{
    const CmsMiddleDayInfo *d = &n->day;
    fputs("{ ", f);
    json_field(f, "dayInfoId", d->dayInfoId, 0); json_field(f, "dayTime", d->dayTime, 0);
    json_field(f, "name", d->name, 0); json_field(f, "updateDateTime", d->updateDateTime, 0);
    fprintf(f, "\"duration\": %lld, \"playInfos\": [\n", (long long)d->duration);
    for (int i = 0; i < n->nkids; i++) { fputs(i ? ",\n" : "", f); write_play(f, n->kids[i]); }
    fputs("] }", f);
}

/* Builds the package at once: schedule.json in the output folder. */
STUB_API void iiacontentCmsManager_Start(void *lib, void *manager, void *schedule)
{
    cms_manager *m = (cms_manager *)manager;
    cms_node *s = (cms_node *)schedule;
    if (m == NULL) return;
    m->status = 1;
    if (s == NULL || m->config.outDir == NULL || m->config.outDir[0] == '\0') return;
#ifdef _WIN32
    CreateDirectoryA(m->config.outDir, NULL);
#else
    mkdir(m->config.outDir, 0777);
#endif
    char *path = stubfile_join(m->config.outDir, STUBFILE_SEP, "schedule.json");
    FILE *f = fopen(path, "w");
    free(path);
    if (f == NULL) return;
    fputs("{ ", f);
    json_field(f, "dayChangeTime", m->config.dayChangeTime, 0);
    fputs("\"dayInfos\": [\n", f);
    for (int i = 0; i < s->nkids; i++) { fputs(i ? ",\n" : "", f); write_day(f, s->kids[i]); }
    fputs("] }\n", f);
    m->status = fclose(f) == 0 ? 2 : 1;
}

STUB_API int32_t iiacontentCmsManager_GetStatus(void *lib, void *manager) { return manager ? ((cms_manager *)manager)->status : 1; }
STUB_API void iiacontentCmsManager_Stop(void *lib, void *manager) { }
STUB_API void iiacontentReleaseCmsManager(void *lib, void *manager)
{
    cms_manager *m = (cms_manager *)manager;
    if (m == NULL) return;
    free(m->config.dayChangeTime); free(m->config.outDir); free(m);
}

STUB_API void *iiacontentCreateCmsMiddleSchedule(void *lib) { return node_new(); }
STUB_API void iiacontentCmsMiddleSchedule_AddDayInfo(void *lib, void *schedule, void *day) { node_add(schedule, day); }
STUB_API void iiacontentReleaseCmsMiddleSchedule(void *lib, void *schedule) { node_release(schedule); }

STUB_API void *iiacontentCreateCmsMiddleDayInfo(void *lib) { return node_new(); }
STUB_API void iiacontentCmsMiddleDayInfo_SetDayInfo(void *lib, void *day, CmsMiddleDayInfo info)
{
    cms_node *n = (cms_node *)day;
    if (n == NULL) return;
    day_free(&n->day);
    n->day = (CmsMiddleDayInfo){ dup_(info.dayInfoId), dup_(info.dayTime), dup_(info.name), dup_(info.updateDateTime), info.duration };
}
STUB_API void iiacontentCmsMiddleDayInfo_AddPlayInfo(void *lib, void *day, void *play) { node_add(day, play); }
STUB_API void iiacontentReleaseCmsMiddleDayInfo(void *lib, void *day) { node_release(day); }

STUB_API void *iiacontentCreateCmsMiddlePlayInfo(void *lib) { return node_new(); }
STUB_API void iiacontentCmsMiddlePlayInfo_SetPlayInfo(void *lib, void *play, CmsMiddlePlayInfo info)
{
    cms_node *n = (cms_node *)play;
    if (n == NULL) return;
    play_free(&n->play);
    n->play = (CmsMiddlePlayInfo){ dup_(info.name), dup_(info.fileName), dup_(info.itemType), dup_(info.startTime),
                                   dup_(info.endTime), dup_(info.duration), dup_(info.durationT), dup_(info.update_datetime) };
}
STUB_API void iiacontentCmsMiddlePlayInfo_AddContentInfo(void *lib, void *play, CmsMiddleContentInfo c)
{
    cms_node *n = (cms_node *)play;
    if (n == NULL) return;
    n->contents = (CmsMiddleContentInfo *)realloc(n->contents, (n->ncontents + 1) * sizeof c);
    n->contents[n->ncontents++] = (CmsMiddleContentInfo){ dup_(c.contentId), dup_(c.updateDateTime), dup_(c.label), dup_(c.filePath),
                                                          dup_(c.ContentType), dup_(c.thumbnail), c.duration, c.fadein, c.fadeout, dup_(c.durationP) };
}
STUB_API void iiacontentReleaseCmsMiddlePlayInfo(void *lib, void *play) { node_release(play); }
