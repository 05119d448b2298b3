/* FMP_GeoCorrect.dll stand-in (README, "Native stand-ins"): not the maker's code. The geometry correction is
 * the identity: each projector's geometry OBJ, projector_NN.obj in the work folder, is the regular grid of
 * 96 x 54 cells over its resolution from geoinfo.txt; the layout, pjLayout.json, puts the projectors in
 * their rows and columns as geoinfo.txt gives them. Both return 0, or -1 without geoinfo.txt. */
#include "fmpwork.h"

STUB_API int32_t GeoCorrect(const char *filePath, int32_t second)
{
    fmp_geoinfo g;
    if (fmpwork_read(filePath, &g) != 0) return -1;
    int rc = 0, hor = 96, ver = 54;
    RmiaPosition2D *pts = (RmiaPosition2D *)malloc((hor + 1) * (ver + 1) * sizeof(RmiaPosition2D));
    for (int i = 0; i < g.hor * g.ver; i++) {
        char name[32];
        snprintf(name, sizeof name, "projector_%02d.obj", i + 1);
        char *path = stubfile_join(filePath, '\\', name);
        stubfile_regular_grid(pts, hor, ver, fmpwork_width(&g, i), fmpwork_height(&g, i));
        rc |= stubfile_write_grid_obj(path, pts, hor, ver, fmpwork_width(&g, i), fmpwork_height(&g, i));
        free(path);
    }
    free(pts);
    fmpwork_free(&g);
    return rc;
}

STUB_API int32_t CreateProjectorLayout(const char *pointFileDir)
{
    fmp_geoinfo g;
    FILE *f = fmpwork_create(pointFileDir, "pjLayout.json", &g);
    if (f == NULL) return -1;
    fprintf(f, "{\n\"max_horizontal\": %d, \"max_vertical\": %d, \"n_pj\": %d", g.hor - 1, g.ver - 1, g.hor * g.ver);
    for (int i = 0; i < g.hor * g.ver; i++)
        fprintf(f, ",\n\"pj_%d\": { \"flip\": 0, \"horizontal\": %d, \"n_horizontal\": 1, \"n_vertical\": 1, \"pj\": %d, \"rotation\": 0, \"vertical\": %d }",
                i, i % g.hor, i, i / g.hor);
    fputs("\n}\n", f);
    fmpwork_free(&g);
    return fclose(f) == 0 ? 0 : -1;
}
