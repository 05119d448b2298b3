/* IIAOpencvUtil.dll stand-in (README, "Native stand-ins"): not the maker's code. Image helpers, plainly:
 * homographies are solved from the point pairs (least squares, h33 = 1); bitmaps handed in (BGR or BGRA rows of
 * the given stride, or grey) are written as PNG at the size asked, flipped as asked (flip code as OpenCV's:
 * 0 about the x axis, 1 about the y axis, -1 both), nearest pixel; masks and resets are plain images of the
 * size asked (white shows everything, black adds no black level), a mask from its four edge lines is white
 * inside them. The maker's blending, blurring and gradation rules are not rebuilt: those calls leave the
 * caller's bitmap as it is. Structs as IIAService's IIA.Service.Wrapper.cs defines them. Calls return 1 on success. */
#include "stubfiles.h"
#include <math.h>

typedef struct { double X, Y; } OpencvPoint;
typedef struct { double M11, M12, M13, M21, M22, M23, M31, M32, M33; } IIA_Matrix;
typedef struct { double gamma; BOOL32 isCheck; int32_t startCount, widthCount; OpencvPoint start[200], width[200]; } FmpBlendInfo;
typedef struct { OpencvPoint start[200]; int32_t startCount; OpencvPoint width[200]; int32_t widthCount; double gamma; BOOL32 isCheck; int32_t rgb[3]; } PJBlendInfo;

/* h[0..8] row by row with h[8] = 1, from n >= 4 pairs: the normal equations of the 8 unknowns. */
static int solve_homography(const OpencvPoint *src, const OpencvPoint *dst, int n, double h[9])
{
    double a[8][9] = { { 0 } };
    if (src == NULL || dst == NULL || n < 4) return 0;
    for (int k = 0; k < n; k++) {
        double x = src[k].X, y = src[k].Y, u = dst[k].X, v = dst[k].Y;
        double rows[2][9] = { { x, y, 1, 0, 0, 0, -u * x, -u * y, u }, { 0, 0, 0, x, y, 1, -v * x, -v * y, v } };
        for (int r = 0; r < 2; r++)
            for (int i = 0; i < 8; i++)
                for (int j = 0; j < 9; j++) a[i][j] += rows[r][i] * rows[r][j];
    }
    for (int c = 0; c < 8; c++) {
        int p = c;
        for (int r = c + 1; r < 8; r++) if (fabs(a[r][c]) > fabs(a[p][c])) p = r;
        if (fabs(a[p][c]) < 1e-12) return 0;
        for (int j = 0; j < 9; j++) { double t = a[c][j]; a[c][j] = a[p][j]; a[p][j] = t; }
        for (int r = 0; r < 8; r++) {
            if (r == c) continue;
            double f = a[r][c] / a[c][c];
            for (int j = c; j < 9; j++) a[r][j] -= f * a[c][j];
        }
    }
    for (int i = 0; i < 8; i++) h[i] = a[i][8] / a[i][i];
    h[8] = 1;
    return 1;
}

/* The matrix as the caller reads it (row vectors: M11, M21 and M31 make x). */
STUB_API int32_t iiaFindHomography(const OpencvPoint *src, int32_t nSrc, const OpencvPoint *dst, int32_t nDst, IIA_Matrix *mat)
{
    double h[9];
    if (nSrc != nDst || !solve_homography(src, dst, nSrc, h)) return 0;
    *mat = (IIA_Matrix){ h[0], h[3], h[6], h[1], h[4], h[7], h[2], h[5], h[8] };
    return 1;
}

STUB_API void *iiaCreateHomography(const OpencvPoint *src, int32_t nSrc, const OpencvPoint *dst, int32_t nDst)
{
    double *h = (double *)malloc(9 * sizeof(double));
    if (nSrc != nDst || !solve_homography(src, dst, nSrc, h)) { free(h); return NULL; }
    return h;
}

STUB_API void iiaHomographyTransform(void *homography, const OpencvPoint *src, OpencvPoint *dst)
{
    const double *h = (const double *)homography;
    if (h == NULL) { *dst = *src; return; }
    double w = h[6] * src->X + h[7] * src->Y + h[8];
    if (w == 0) w = 1;
    dst->X = (h[0] * src->X + h[1] * src->Y + h[2]) / w;
    dst->Y = (h[3] * src->X + h[4] * src->Y + h[5]) / w;
}

STUB_API void iiaDeleteHomography(void *homography) { free(homography); }

/* Writes the caller's bitmap as a PNG of dw x dh (its own size when those are 0): colour keeps RGB(A), else grey. */
static int32_t export_png(const unsigned char *data, int w, int h, int stride, BOOL32 isFlip, int flip, int dw, int dh, const char *file, int color)
{
    if (data == NULL || w <= 0 || h <= 0) return 0;
    int ch = stride / w;
    if (ch < 1) ch = 1;
    if (ch > 4) ch = 4;
    if (dw <= 0) dw = w;
    if (dh <= 0) dh = h;
    int out = color ? (ch == 4 ? 4 : 3) : 1;
    unsigned char *px = (unsigned char *)malloc((size_t)dw * dh * out);
    for (int y = 0; y < dh; y++)
        for (int x = 0; x < dw; x++) {
            int sx = (int)((long long)x * w / dw), sy = (int)((long long)y * h / dh);
            if (isFlip && (flip == 1 || flip == -1)) sx = w - 1 - sx;
            if (isFlip && (flip == 0 || flip == -1)) sy = h - 1 - sy;
            const unsigned char *s = data + (size_t)sy * stride + (size_t)sx * ch;
            unsigned char *d = px + ((size_t)y * dw + x) * out;
            if (ch < 3) { memset(d, s[0], out); continue; }
            if (out == 1) { d[0] = (unsigned char)((s[0] + s[1] + s[2]) / 3); continue; }
            d[0] = s[2]; d[1] = s[1]; d[2] = s[0]; /* BGR(A) to RGB(A) */
            if (out == 4) d[3] = s[3];
        }
    int rc = stubfile_write_png(file, dw, dh, out, px);
    free(px);
    return rc == 0;
}

STUB_API int32_t iiaExportMaskPng(const unsigned char *data, int32_t w, int32_t h, int32_t stride, BOOL32 isFlip, int32_t flip, int32_t dw, int32_t dh, const char *file)
{
    return export_png(data, w, h, stride, isFlip, flip, dw, dh, file, 0);
}
STUB_API int32_t iiaExportMaskPngColor(const unsigned char *data, int32_t w, int32_t h, int32_t stride, BOOL32 isFlip, int32_t flip, int32_t dw, int32_t dh, const char *file)
{
    return export_png(data, w, h, stride, isFlip, flip, dw, dh, file, 1);
}
STUB_API int32_t iiaExportBlackLevelPng(const unsigned char *data, int32_t w, int32_t h, int32_t stride, BOOL32 isFlip, int32_t flip, int32_t dw, int32_t dh, const char *file)
{
    return export_png(data, w, h, stride, isFlip, flip, dw, dh, file, 1);
}
STUB_API int32_t iiaBlurBlackLevelImg(const unsigned char *data, int32_t strength, int32_t w, int32_t h, int32_t stride, int32_t dw, int32_t dh, const char *file)
{
    return export_png(data, w, h, stride, 0, 0, dw, dh, file, 1);
}
STUB_API int32_t iiaMedianBlackLevelImg(const unsigned char *data, int32_t strength, int32_t w, int32_t h, int32_t stride, int32_t dw, int32_t dh, const char *file)
{
    return export_png(data, w, h, stride, 0, 0, dw, dh, file, 1);
}

/* Which side of the line a -> b the point is on. */
static double side(const OpencvPoint *a, const OpencvPoint *b, double x, double y) { return (b->X - a->X) * (y - a->Y) - (b->Y - a->Y) * (x - a->X); }

STUB_API int32_t iiaCreateMaskPng(const OpencvPoint *topS, const OpencvPoint *topE, const OpencvPoint *leftS, const OpencvPoint *leftE,
                                  const OpencvPoint *rightS, const OpencvPoint *rightE, const OpencvPoint *bottomS, const OpencvPoint *bottomE,
                                  int32_t w, int32_t h, const char *file)
{
    if (w <= 0 || h <= 0) return 0;
    const OpencvPoint *lines[4][2] = { { topS, topE }, { leftS, leftE }, { rightS, rightE }, { bottomS, bottomE } };
    unsigned char *px = (unsigned char *)malloc((size_t)w * h);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            int in = 1;
            for (int l = 0; l < 4 && in; l++) {
                double c = side(lines[l][0], lines[l][1], w / 2.0, h / 2.0), p = side(lines[l][0], lines[l][1], x + 0.5, y + 0.5);
                in = c == 0 || c * p >= 0; /* on the image centre's side of each edge line */
            }
            px[(size_t)y * w + x] = in ? 255 : 0;
        }
    int rc = stubfile_write_png(file, w, h, 1, px);
    free(px);
    return rc == 0;
}

STUB_API int32_t iiaEllipseMaskBlend(void *data, int32_t w, int32_t h, int32_t stride, double blendPercent) { return 1; }
STUB_API int32_t iiaPolygonMaskBlend(void *data, int32_t w, int32_t h, const OpencvPoint *pts, int32_t n, int32_t stride, double blendPercent) { return 1; }
STUB_API int32_t iiaEllipseUniformityBlend(void *data, int32_t w, int32_t h, int32_t stride, double blendPercent,
                                           int32_t sr, int32_t sg, int32_t sb, int32_t er, int32_t eg, int32_t eb) { return 1; }
STUB_API int32_t iiaCalcIndividualBlendingMask(void *data, int32_t w, int32_t h, int32_t stride, const FmpBlendInfo *infos) { return 1; }
STUB_API int32_t iiaCalcIndividualBlendingMaskProjectorEdgeBlending(void *data, int32_t w, int32_t h, int32_t stride, const FmpBlendInfo *infos) { return 1; }
STUB_API int32_t iiaCalcIndividualBlendingMaskProjector(void *data, int32_t w, int32_t h, int32_t stride, const int32_t *rgbNonOverlapBL,
                                                        const PJBlendInfo *infos, int32_t isBlackLevelOnly) { return 1; }

STUB_API int32_t iiaCreateBlackLevelResetPng(int32_t w, int32_t h, const char *file) { return stubfile_write_plain_png(file, w, h, 0) == 0; }
STUB_API int32_t iiaCreateEdgeBlendingResetPng(int32_t w, int32_t h, const char *file) { return stubfile_write_plain_png(file, w, h, 255) == 0; }

/* The size from a PNG's header; 0 when it is not one. */
static int png_size(const char *file, int *w, int *h)
{
    unsigned char b[24];
    FILE *f = file ? fopen(file, "rb") : NULL;
    int ok = f && fread(b, 1, 24, f) == 24 && memcmp(b + 12, "IHDR", 4) == 0;
    if (f) fclose(f);
    if (ok) { *w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19]; *h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]; }
    return ok;
}

/* The three channel images make one RGB image of their size; their levels aren't read (plain black). */
STUB_API int32_t iiaCombinBlackLevelRGBPng(const char *r, const char *g, const char *b, const char *dst)
{
    int w, h;
    if (!png_size(r, &w, &h) && !png_size(g, &w, &h) && !png_size(b, &w, &h)) return 0;
    unsigned char *px = (unsigned char *)calloc((size_t)w * h, 3);
    int rc = stubfile_write_png(dst, w, h, 3, px);
    free(px);
    return rc == 0;
}

/* Edge-blend images by object: the size and corners last added for it. */
typedef struct blend_obj { char *name; double w, h; OpencvPoint corners[4]; struct blend_obj *next; } blend_obj;
static blend_obj *blend_objs;

STUB_API int32_t iiaClearInstance(void)
{
    while (blend_objs) { blend_obj *n = blend_objs->next; free(blend_objs->name); free(blend_objs); blend_objs = n; }
    return 1;
}

static blend_obj *find_obj(const char *name)
{
    for (blend_obj *o = blend_objs; o; o = o->next) if (strcmp(o->name, name ? name : "") == 0) return o;
    return NULL;
}

STUB_API int32_t iiaAddEdgeBlendInfo(const char *obj, double w, double h, OpencvPoint lt, OpencvPoint rt, OpencvPoint lb, OpencvPoint rb)
{
    blend_obj *o = find_obj(obj);
    if (o == NULL) {
        o = (blend_obj *)calloc(1, sizeof(blend_obj));
        o->name = stub_strdup(obj ? obj : "");
        o->next = blend_objs;
        blend_objs = o;
    }
    o->w = w; o->h = h;
    o->corners[0] = lt; o->corners[1] = rt; o->corners[2] = rb; o->corners[3] = lb;
    return 1;
}

STUB_API int32_t iiaSaveEdgeBlendIMG(const char *obj, double gamma, BOOL32 isFlip, int32_t flip, const char *file)
{
    blend_obj *o = find_obj(obj);
    return o && stubfile_write_plain_png(file, (int)o->w, (int)o->h, 255) == 0;
}

/* A plain white blend image stays the same under any gamma: the source is copied. */
STUB_API int32_t iiaSaveEdgeBlendIMGWithGamma(const char *src, const char *dst, double gamma)
{
    FILE *in = src ? fopen(src, "rb") : NULL, *out = in && dst ? fopen(dst, "wb") : NULL;
    char buf[65536];
    size_t n;
    if (out) while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    if (in) fclose(in);
    return out && fclose(out) == 0;
}

STUB_API int32_t iiaFixFmpEdgeBlendingImage(const char *src, const OpencvPoint *points, int32_t n, BOOL32 isErase) { return 1; }

/* The object's blend area: one polygon, its four corners. */
STUB_API int32_t iiaGetPolygonAndPoints(const char *obj, uint32_t inPointNum, RmiaPosition2D *points, int32_t *counts, uint32_t *polygons, uint32_t *pointNum)
{
    blend_obj *o = find_obj(obj);
    *polygons = *pointNum = 0;
    if (o == NULL || inPointNum < 4) return 0;
    for (int i = 0; i < 4; i++) { points[i].X = o->corners[i].X; points[i].Y = o->corners[i].Y; }
    counts[0] = 4;
    *polygons = 1;
    *pointNum = 4;
    return 1;
}
