/* fmpwork.h: the FMP algorithm stand-ins' work folder (README, "Native stand-ins"). Not the maker's code. The
 * program writes geoinfo.txt into the folder (IIAController's AutoGeoEdgeblendingController.OutputGeoIniFile): the
 * projector layout (horizontal, vertical, stacked), the camera count, each projector's resolution, the grid of
 * contents points and the cursor points. The stand-ins read it and write their results beside it, by the names
 * the program then opens (folder + "\" + name). Header only, beside stubfiles.h. */
#ifndef LORVIZA_NATIVE_FMPWORK_H
#define LORVIZA_NATIVE_FMPWORK_H

#include "stubfiles.h"

typedef struct {
    int hor, ver, stack, cams, layoutType;
    int npj;              /* hor * ver * stack; resolution of projector i (row by row, stacks inside) at res[i] */
    int (*res)[2];
    int gridType, gridHor, gridVer;
    int ncursor;          /* the points after the grid line: id (projector, or -(camera + 1)), x, y */
    double (*cursor)[3];
} fmp_geoinfo;

static inline int fmpwork_line_(FILE *f, double *v, int max)
{
    char line[512];
    if (fgets(line, sizeof line, f) == NULL) return -1;
    int n = 0;
    for (char *p = line, *end; n < max; p = end) {
        while (*p == ',' || *p == ' ' || *p == '\t') p++;
        v[n] = strtod(p, &end);
        if (end == p) break;
        n++;
    }
    return n;
}

/* Reads dir\geoinfo.txt; returns 0, or -1 without it. */
static inline int fmpwork_read(const char *dir, fmp_geoinfo *g)
{
    char *path = stubfile_join(dir, '\\', "geoinfo.txt");
    FILE *f = fopen(path, "r");
    free(path);
    memset(g, 0, sizeof *g);
    if (f == NULL) return -1;
    double v[8];
    if (fmpwork_line_(f, v, 6) < 5) { fclose(f); return -1; }
    g->hor = (int)v[0]; g->ver = (int)v[1]; g->stack = v[2] > 0 ? (int)v[2] : 1; g->cams = (int)v[3]; g->layoutType = (int)v[4];
    for (int i = 0; i < g->cams; i++) fmpwork_line_(f, v, 4);
    g->npj = g->hor * g->ver * g->stack;
    g->res = calloc(g->npj > 0 ? g->npj : 1, sizeof *g->res);
    for (int i = 0; i < g->npj; i++)
        if (fmpwork_line_(f, v, 7) >= 2) { g->res[i][0] = (int)v[0]; g->res[i][1] = (int)v[1]; }
    fmpwork_line_(f, v, 2);
    if (fmpwork_line_(f, v, 2) >= 1) g->gridType = (int)v[0];
    if (fmpwork_line_(f, v, 3) >= 3) { g->ncursor = (int)v[0]; g->gridHor = (int)v[1]; g->gridVer = (int)v[2]; }
    g->cursor = calloc(g->ncursor > 0 ? g->ncursor : 1, sizeof *g->cursor);
    int n = 0;
    while (n < g->ncursor && fmpwork_line_(f, v, 3) == 3) { g->cursor[n][0] = v[0]; g->cursor[n][1] = v[1]; g->cursor[n][2] = v[2]; n++; }
    g->ncursor = n;
    fclose(f);
    return 0;
}

static inline void fmpwork_free(fmp_geoinfo *g) { free(g->res); free(g->cursor); }

/* Reads dir's geoinfo.txt into g and opens dir\name for writing; NULL (and g freed) when either fails. */
static inline FILE *fmpwork_create(const char *dir, const char *name, fmp_geoinfo *g)
{
    if (fmpwork_read(dir, g) != 0) return NULL;
    char *path = stubfile_join(dir, '\\', name);
    FILE *f = fopen(path, "w");
    free(path);
    if (f == NULL) fmpwork_free(g);
    return f;
}

/* Layout position i (row by row) is shown by the first projector of its stack. */
static inline int fmpwork_width(const fmp_geoinfo *g, int i) { int w = g->res[i * g->stack][0]; return w > 0 ? w : 1920; }
static inline int fmpwork_height(const fmp_geoinfo *g, int i) { int h = g->res[i * g->stack][1]; return h > 0 ? h : 1080; }

/* For each layout position writes a plain grey image of the projector's size to dir\<prefix><NN>.png (NN from 01). */
static inline int fmpwork_plain_pngs(const char *dir, const char *prefix, unsigned char level)
{
    fmp_geoinfo g;
    if (fmpwork_read(dir, &g) != 0) return -1;
    int rc = 0;
    for (int i = 0; i < g.hor * g.ver; i++) {
        char name[64];
        snprintf(name, sizeof name, "%s%02d.png", prefix, i + 1);
        char *path = stubfile_join(dir, '\\', name);
        rc |= stubfile_write_plain_png(path, fmpwork_width(&g, i), fmpwork_height(&g, i), level);
        free(path);
    }
    fmpwork_free(&g);
    return rc;
}

#endif
