/* BlendGammaCalculator.dll stand-in (README, "Native stand-ins"): not the maker's code. Over the work folder
 * it is made for (geoinfo.txt, fmpwork.h): the blending areas are the seams between neighbouring projectors of
 * the layout, each seen by every camera over its image split evenly by the layout (1920 x 1080 assumed), and
 * written with their gamma values to OverlapCamCoord_NN.json (one per camera). Setting a gamma (all, per area,
 * per area and projector) rewrites those files and the blend images, projector_NN.png, plainly white at each
 * projector's resolution; LoadGammaValuesFromJson takes back the values the program wrote into the files. The
 * program opens these files with Path.Combine, so they are named with this system's separator. 0 is success. */
#include "fmpwork.h"

typedef struct { int id, out[2]; double gamma[2]; double poly[4][2]; } blend_area;
typedef struct { char dir[1024]; fmp_geoinfo geo; blend_area *areas; int nareas; } blend_calc;

static char *file_in(blend_calc *c, const char *fmt, int n)
{
    char name[64];
    snprintf(name, sizeof name, fmt, n);
    return stubfile_join(c->dir, STUBFILE_SEP, name);
}

static int write_files(blend_calc *c)
{
    int rc = 0;
    for (int cam = 1; cam <= c->geo.cams; cam++) {
        char *path = file_in(c, "OverlapCamCoord_%02d.json", cam);
        FILE *f = fopen(path, "w");
        free(path);
        if (f == NULL) return -1;
        fputs("[", f);
        for (int a = 0; a < c->nareas; a++) {
            blend_area *b = &c->areas[a];
            fprintf(f, "%s\n{ \"blending_area_id\": %d, \"polygon_point_num\": 4, \"polygon_point\": [", a ? "," : "", b->id);
            for (int p = 0; p < 4; p++) fprintf(f, "%s[%.1f, %.1f]", p ? ", " : "", b->poly[p][0], b->poly[p][1]);
            fprintf(f, "], \"FMP_output_number\": [%d, %d], \"gamma_value\": [{ \"output_id\": %d, \"value\": %g }, { \"output_id\": %d, \"value\": %g }] }",
                    b->out[0], b->out[1], b->out[0], b->gamma[0], b->out[1], b->gamma[1]);
        }
        fputs("\n]\n", f);
        rc |= fclose(f);
    }
    for (int i = 0; i < c->geo.hor * c->geo.ver; i++) {
        char *path = file_in(c, "projector_%02d.png", i + 1);
        rc |= stubfile_write_plain_png(path, fmpwork_width(&c->geo, i), fmpwork_height(&c->geo, i), 255);
        free(path);
    }
    return rc ? -1 : 0;
}

static void add_area(blend_calc *c, int a, int b, double x0, double y0, double x1, double y1)
{
    blend_area *n = &c->areas[c->nareas];
    *n = (blend_area){ c->nareas + 1, { a + 1, b + 1 }, { 2.2, 2.2 }, { { x0, y0 }, { x1, y0 }, { x1, y1 }, { x0, y1 } } };
    c->nareas++;
}

STUB_API void *CreateBlendGammaCalculator(const uint16_t *filePath)
{
    blend_calc *c = (blend_calc *)calloc(1, sizeof(blend_calc));
    size_t n = 0;
    for (; filePath && filePath[0] && n + 4 < sizeof c->dir; filePath++) { /* UTF-16 to UTF-8 (no surrogates) */
        uint16_t u = *filePath;
        if (u < 0x80) c->dir[n++] = (char)u;
        else if (u < 0x800) { c->dir[n++] = (char)(0xC0 | u >> 6); c->dir[n++] = (char)(0x80 | (u & 0x3F)); }
        else { c->dir[n++] = (char)(0xE0 | u >> 12); c->dir[n++] = (char)(0x80 | (u >> 6 & 0x3F)); c->dir[n++] = (char)(0x80 | (u & 0x3F)); }
    }
    if (fmpwork_read(c->dir, &c->geo) != 0) { free(c); return NULL; }
    int h = c->geo.hor, v = c->geo.ver;
    double cw = 1920.0 / (h > 0 ? h : 1), ch = 1080.0 / (v > 0 ? v : 1), seam = 0.1;
    c->areas = (blend_area *)calloc(2 * h * v + 1, sizeof(blend_area));
    for (int j = 0; j < v; j++)
        for (int i = 0; i < h; i++) {
            if (i + 1 < h) add_area(c, j * h + i, j * h + i + 1, (i + 1 - seam) * cw, j * ch, (i + 1 + seam) * cw, (j + 1) * ch);
            if (j + 1 < v) add_area(c, j * h + i, (j + 1) * h + i, i * cw, (j + 1 - seam) * ch, (i + 1) * cw, (j + 1 + seam) * ch);
        }
    if (write_files(c) != 0) { fmpwork_free(&c->geo); free(c->areas); free(c); return NULL; }
    return c;
}

/* Sets the gamma of projector pj (0: every projector) in area (0: every area). */
static int32_t set_gamma(void *handle, int area, int pj, double gamma)
{
    blend_calc *c = (blend_calc *)handle;
    if (c == NULL) return -1;
    for (int a = 0; a < c->nareas; a++)
        for (int k = 0; k < 2; k++)
            if ((area == 0 || c->areas[a].id == area) && (pj == 0 || c->areas[a].out[k] == pj)) c->areas[a].gamma[k] = gamma;
    return write_files(c);
}

STUB_API int32_t BlendGammaAll(void *handle, double gamma) { return set_gamma(handle, 0, 0, gamma); }
STUB_API int32_t BlendGammaArea(void *handle, int32_t areaID, double gamma) { return set_gamma(handle, areaID, 0, gamma); }
STUB_API int32_t BlendGammaAt(void *handle, int32_t areaID, int32_t pjID, double gamma) { return set_gamma(handle, areaID, pjID, gamma); }

/* Reads the first camera's file back: each "blending_area_id", then its "output_id" / "value" pairs. */
STUB_API int32_t LoadGammaValuesFromJson(void *handle)
{
    blend_calc *c = (blend_calc *)handle;
    if (c == NULL) return -1;
    char *path = file_in(c, "OverlapCamCoord_%02d.json", 1);
    FILE *f = fopen(path, "r");
    free(path);
    if (f == NULL) return -1;
    char word[64];
    int area = 0, out = 0, ch;
    while ((ch = fgetc(f)) != EOF) {
        if (ch != '"' || fscanf(f, "%63[^\"]\"", word) != 1) continue;
        while ((ch = fgetc(f)) == ' ' || ch == ':' || ch == '\n' || ch == '\r' || ch == '\t') { }
        ungetc(ch, f);
        double value;
        if (fscanf(f, "%lf", &value) != 1) continue;
        if (strcmp(word, "blending_area_id") == 0) area = (int)value;
        else if (strcmp(word, "output_id") == 0) out = (int)value;
        else if (strcmp(word, "value") == 0)
            for (int a = 0; a < c->nareas; a++)
                for (int k = 0; k < 2; k++)
                    if (c->areas[a].id == area && c->areas[a].out[k] == out) c->areas[a].gamma[k] = value;
    }
    fclose(f);
    return 0;
}

STUB_API int32_t ReleaseBlendGammaCalculator(void *handle)
{
    blend_calc *c = (blend_calc *)handle;
    if (c == NULL) return -1;
    fmpwork_free(&c->geo);
    free(c->areas);
    free(c);
    return 0;
}
