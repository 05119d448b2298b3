/* IIAAutoEdgeBlend.dll stand-in (README, "Native stand-ins"): not the maker's code. A geometry object is a
 * geometry OBJ file that could be read (its grid kept) and the projector resolution set on it; running the
 * automatic edge blend writes, for each object, its blend image where the caller's path list says: plainly
 * white (no blending) at the object's resolution. The maker's overlap and gamma rules are not rebuilt. */
#include "stubfiles.h"

typedef struct { int32_t HorSize, VerSize; } RmiaUnitSize;
typedef struct { RmiaUnitSize res; RmiaPosition2D *grid; int points; } geo_obj;

STUB_API void *iiaInitLibrary(void) { return stub_new(0); }
STUB_API void iiaFinishLibrary(void *lib) { stub_free(lib); }

/* NULL when the file can't be read. */
STUB_API void *iiaLoadGeoObjDataFromFile(void *lib, const char *path, RmiaUnitSize *tableSize)
{
    int max = (tableSize->HorSize > 0 ? tableSize->HorSize : 1) * (tableSize->VerSize > 0 ? tableSize->VerSize : 1);
    geo_obj *g = (geo_obj *)calloc(1, sizeof(geo_obj));
    g->grid = (RmiaPosition2D *)calloc(max, sizeof(RmiaPosition2D));
    g->points = stubfile_read_grid_obj(path, g->grid, max);
    g->res = (RmiaUnitSize){ 1920, 1080 };
    if (g->points < 0) { free(g->grid); free(g); return NULL; }
    return g;
}

STUB_API void iiaSetGeoObjDataPjResolution(void *lib, void *obj, RmiaUnitSize *size)
{
    if (obj && size->HorSize > 0 && size->VerSize > 0) ((geo_obj *)obj)->res = *size;
}

static void write_blend(geo_obj *g, const char *path)
{
    if (g && path) stubfile_write_plain_png(path, g->res.HorSize, g->res.VerSize, 255);
}

STUB_API void iiaRunAutoEdgeBlend(void *lib, void **objs, const char **paths, uint32_t n, double gamma, BOOL32 multiThread, BOOL32 weightBlend)
{
    for (uint32_t i = 0; i < n; i++) write_blend((geo_obj *)objs[i], paths[i]);
}
STUB_API void iiaRunEdgeBlendFromContents(void *lib, void **objs, const char **paths, uint32_t n)
{
    iiaRunAutoEdgeBlend(lib, objs, paths, n, 2.2, 0, 0);
}
/* Only the image of object outputId, to the path given. */
STUB_API void iiaRunAutoEdgeBlendOne(void *lib, void **objs, uint32_t n, double gamma, BOOL32 multiThread, BOOL32 weightBlend, const char *path, int32_t outputId)
{
    if (outputId >= 0 && (uint32_t)outputId < n) write_blend((geo_obj *)objs[outputId], path);
}
/* The images already written are white under any gamma. */
STUB_API void iiaUpdateEdgeBlendMask(void *lib, double gamma, const char *workDir) { }

STUB_API void iiaClearGeoObjDataList(void *lib, void **objs, uint32_t n)
{
    for (uint32_t i = 0; i < n; i++)
        if (objs[i]) { free(((geo_obj *)objs[i])->grid); free(objs[i]); objs[i] = NULL; }
}
