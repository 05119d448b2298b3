/* IIAGridCalc.dll stand-in (README, "Native stand-ins"): not the maker's code. The warp grid of geometry
 * adjustment, plainly: the real grid is the regular grid of the size set over the resolution set, bent by the
 * basic corrections (four corners with pincushion, linearity, keystone, four-corner rotation), plus the moves
 * made on the control points. A control point moves the real points around it, weighted by their distance to it
 * (bilinear), so a moved line or area moves as a whole. After each change the three callbacks registered through
 * iiagcGridManager_RegistCallback get the real grid, the operation grid and the display grid. The grid is written
 * to and read from the geometry OBJ file (stubfiles.h). Structs as IIAService's DMService.cs defines them. */
#include "stubfiles.h"
#include <math.h>

typedef struct { int32_t HorSize, VerSize; } RmiaUnitSize;

typedef struct {
    int32_t GeoObj_ScreenType, GeoObj_IsKeyStone, GeoObj_LeftUpX, GeoObj_LeftUpY, GeoObj_RightUpX, GeoObj_RightUpY,
        GeoObj_LeftLowX, GeoObj_LeftLowY, GeoObj_RightLowX, GeoObj_RightLowY, GeoObj_LinearityX, GeoObj_LinearityY,
        GeoObj_IsLinearityAuto, GeoObj_PincushionUpper, GeoObj_PincushionLeft, GeoObj_PincushionRight,
        GeoObj_PincushionLower, GeoObj_4CornerRolling, GeoObj_Is4CornerFitSize, GeoObj_Pitching, GeoObj_Angle,
        GeoObj_H_shift, GeoObj_V_shift, GeoObj_Th, GeoObj_KeyStoneRolling, GeoObj_IsKeyStoneFitSize,
        GeoObj_GridCountH, GeoObj_GridCountV;
} FmpGeoObjComment;

typedef void (*WarpGridRealCallback)(RmiaPosition2D *pWarpData, uint32_t hor, uint32_t ver);
typedef void (*WarpGridOpeCallback)(RmiaPosition2D *pWarpDataP, RmiaPosition2D *pWarpDataH, RmiaPosition2D *pWarpDataV, uint32_t hor, uint32_t ver);
typedef void (*WarpGridDispCallback)(RmiaPosition2D *pWarpDataH, RmiaPosition2D *pWarpDataV, uint32_t hor, uint32_t ver);

typedef struct {
    RmiaUnitSize res, real, disp, ope;
    double overX, overY, offX, offY;
    struct basic {  /* the basic corrections; corners and their pincushion in parts of the resolution */
        int keystoneMode, linearityAuto, cornerFit, keystoneFit;
        double ks[3], ksDistance, ksShift[3], linX, linY, rotation, pc[4];
        RmiaPosition2D corners[4];
    } b;
    RmiaPosition2D *moved;  /* what the moves added to each real point */
    RmiaPosition2D *pts;    /* the real grid */
    WarpGridRealCallback realCb;
    WarpGridOpeCallback opeCb;
    WarpGridDispCallback dispCb;
    char geoPath[1024];
} gridcalc;

static void gc_reset_basic(gridcalc *g)
{
    memset(&g->b, 0, sizeof g->b);
    g->b.corners[1].X = g->b.corners[2].X = g->b.corners[2].Y = g->b.corners[3].Y = 1;
}

static gridcalc *gc_new(void)
{
    gridcalc *g = (gridcalc *)calloc(1, sizeof(gridcalc));
    g->res = (RmiaUnitSize){ 1920, 1080 };
    g->real = g->disp = g->ope = (RmiaUnitSize){ 1, 1 };
    g->moved = (RmiaPosition2D *)calloc(4, sizeof(RmiaPosition2D));
    gc_reset_basic(g);
    return g;
}

static int gc_points(gridcalc *g) { return (g->real.HorSize + 1) * (g->real.VerSize + 1); }

static void gc_rotate(double *x, double *y, double degrees)
{
    double r = degrees * M_PI / 180, dx = *x - 0.5, dy = *y - 0.5;
    *x = 0.5 + dx * cos(r) - dy * sin(r);
    *y = 0.5 + dx * sin(r) + dy * cos(r);
}

/* Where the basic corrections put the regular point (u, v), both in 0..1. */
static void gc_basic(gridcalc *g, double u, double v, double *x, double *y)
{
    const RmiaPosition2D *c = g->b.corners; /* top left, top right, bottom right, bottom left */
    *x = (1 - v) * ((1 - u) * c[0].X + u * c[1].X) + v * ((1 - u) * c[3].X + u * c[2].X);
    *y = (1 - v) * ((1 - u) * c[0].Y + u * c[1].Y) + v * ((1 - u) * c[3].Y + u * c[2].Y);
    /* pincushion (left, top, right, bottom) bows each edge out by its amount at the edge's middle */
    *x += 4 * v * (1 - v) * (g->b.pc[2] * u - g->b.pc[0] * (1 - u));
    *y += 4 * u * (1 - u) * (g->b.pc[3] * v - g->b.pc[1] * (1 - v));
    *x += sin(g->b.linX * M_PI / 180) * *x * (1 - *x);
    *y += sin(g->b.linY * M_PI / 180) * *y * (1 - *y);
    if (g->b.keystoneMode) {
        double sx = 1 + tan(g->b.ks[1] * M_PI / 180) * (*y - 0.5), sy = 1 + tan(g->b.ks[0] * M_PI / 180) * (*x - 0.5);
        double zoom = g->b.ksDistance > 0 ? g->b.ksDistance / (g->b.ksDistance + g->b.ksShift[2]) : 1;
        *x = 0.5 + (*x - 0.5) * sx * zoom;
        *y = 0.5 + (*y - 0.5) * sy * zoom;
        gc_rotate(x, y, g->b.ks[2]);
        *x += g->b.ksShift[0] / (g->res.HorSize ? g->res.HorSize : 1);
        *y += g->b.ksShift[1] / (g->res.VerSize ? g->res.VerSize : 1);
    }
    gc_rotate(x, y, g->b.rotation);
}

/* Recomputes the real grid; with fit set, the corrected grid is shrunk about the centre into the resolution. */
static void gc_compute(gridcalc *g, int fit)
{
    int hor = g->real.HorSize, ver = g->real.VerSize, n = gc_points(g);
    double minX = 0, maxX = 1, minY = 0, maxY = 1;
    g->pts = (RmiaPosition2D *)realloc(g->pts, n * sizeof(RmiaPosition2D));
    for (int j = 0; j <= ver; j++)
        for (int i = 0; i <= hor; i++) {
            RmiaPosition2D *p = &g->pts[j * (hor + 1) + i];
            gc_basic(g, hor ? (double)i / hor : 0, ver ? (double)j / ver : 0, &p->X, &p->Y);
            minX = fmin(minX, p->X); maxX = fmax(maxX, p->X); minY = fmin(minY, p->Y); maxY = fmax(maxY, p->Y);
        }
    double s = fit ? fmin(0.5 / fmax(0.5 - minX, maxX - 0.5), 0.5 / fmax(0.5 - minY, maxY - 0.5)) : 1;
    for (int k = 0; k < n; k++) {
        g->pts[k].X = g->offX + (0.5 + (g->pts[k].X - 0.5) * s) * g->res.HorSize + g->moved[k].X;
        g->pts[k].Y = g->offY + (0.5 + (g->pts[k].Y - 0.5) * s) * g->res.VerSize + g->moved[k].Y;
    }
}

/* Sets the moves so that the real grid becomes target. */
static void gc_take(gridcalc *g, const RmiaPosition2D *target, int count)
{
    for (int k = 0; k < gc_points(g); k++) g->moved[k].X = g->moved[k].Y = 0;
    gc_compute(g, 0);
    for (int k = 0; k < count && k < gc_points(g); k++) {
        g->moved[k].X = target[k].X - g->pts[k].X;
        g->moved[k].Y = target[k].Y - g->pts[k].Y;
    }
    gc_compute(g, 0);
}

/* The lines of the given grid (hor x ver cells) sampled at every real point: rows, then columns. */
static void gc_lines(gridcalc *g, RmiaUnitSize grid, RmiaPosition2D **rows, RmiaPosition2D **cols)
{
    int rh = g->real.HorSize, rv = g->real.VerSize, gh = grid.HorSize > 0 ? grid.HorSize : 1, gv = grid.VerSize > 0 ? grid.VerSize : 1;
    *rows = (RmiaPosition2D *)malloc((gv + 1) * (rh + 1) * sizeof(RmiaPosition2D));
    *cols = (RmiaPosition2D *)malloc((gh + 1) * (rv + 1) * sizeof(RmiaPosition2D));
    for (int r = 0; r <= gv; r++)
        for (int i = 0; i <= rh; i++) (*rows)[r * (rh + 1) + i] = g->pts[(r * rv / gv) * (rh + 1) + i];
    for (int c = 0; c <= gh; c++)
        for (int j = 0; j <= rv; j++) (*cols)[c * (rv + 1) + j] = g->pts[j * (rh + 1) + c * rh / gh];
}

static void gc_notify(gridcalc *g)
{
    int rh = g->real.HorSize, rv = g->real.VerSize;
    RmiaPosition2D *rows, *cols;
    if (g->realCb) g->realCb(g->pts, (uint32_t)rh, (uint32_t)rv);
    if (g->opeCb) {
        int oh = g->ope.HorSize, ov = g->ope.VerSize;
        RmiaPosition2D *ctl = (RmiaPosition2D *)malloc((oh + 1) * (ov + 1) * sizeof(RmiaPosition2D));
        for (int j = 0; j <= ov; j++)
            for (int i = 0; i <= oh; i++) ctl[j * (oh + 1) + i] = g->pts[(j * rv / (ov ? ov : 1)) * (rh + 1) + i * rh / (oh ? oh : 1)];
        gc_lines(g, g->ope, &rows, &cols);
        g->opeCb(ctl, rows, cols, (uint32_t)(rh + 1), (uint32_t)(rv + 1));
        free(ctl); free(rows); free(cols);
    }
    if (g->dispCb) {
        gc_lines(g, g->disp, &rows, &cols);
        g->dispCb(rows, cols, (uint32_t)(rh + 1), (uint32_t)(rv + 1));
        free(rows); free(cols);
    }
}

static void gc_changed(gridcalc *g, int fit) { gc_compute(g, fit); gc_notify(g); }

/* The control points that moves address: the operation grid, or the display (brick) grid when the operation
 * grid is a single cell, as the panels set it in brick mode. */
static RmiaUnitSize gc_control(gridcalc *g)
{
    return (g->ope.HorSize <= 1 && g->ope.VerSize <= 1) ? g->disp : g->ope;
}

/* Moves control points [verS..verE] x [horS..horE] by (dx, dy); the flags tell a point pushed past the
 * overview area (where it then stops). */
static void gc_move(gridcalc *g, uint32_t verS, uint32_t verE, uint32_t horS, uint32_t horE, double dx, double dy, BOOL32 *overX, BOOL32 *overY)
{
    RmiaUnitSize c = gc_control(g);
    int rh = g->real.HorSize, rv = g->real.VerSize;
    double cellX = (double)rh / (c.HorSize > 0 ? c.HorSize : 1), cellY = (double)rv / (c.VerSize > 0 ? c.VerSize : 1);
    if (overX) *overX = 0;
    if (overY) *overY = 0;
    for (int j = 0; j <= rv; j++)
        for (int i = 0; i <= rh; i++) {
            double w = 0;
            for (uint32_t cv = verS; cv <= verE; cv++)
                for (uint32_t ch = horS; ch <= horE; ch++)
                    w += fmax(0, 1 - fabs(i - ch * cellX) / cellX) * fmax(0, 1 - fabs(j - cv * cellY) / cellY);
            if (w <= 0) continue;
            int k = j * (rh + 1) + i;
            double x = g->pts[k].X + dx * w, y = g->pts[k].Y + dy * w;
            double loX = -g->overX, hiX = g->res.HorSize + g->overX, loY = -g->overY, hiY = g->res.VerSize + g->overY;
            if (x < loX || x > hiX) { x = fmin(fmax(x, loX), hiX); if (overX) *overX = 1; }
            if (y < loY || y > hiY) { y = fmin(fmax(y, loY), hiY); if (overY) *overY = 1; }
            g->moved[k].X += x - g->pts[k].X;
            g->moved[k].Y += y - g->pts[k].Y;
        }
    gc_changed(g, 0);
}

static gridcalc *gc(void *lib)
{
    static gridcalc *shared;
    if (lib) return (gridcalc *)lib;
    if (shared == NULL) shared = gc_new();
    return shared;
}

STUB_API void *iiagcInitLibrary(void) { return gc_new(); }
STUB_API void *iiagcInitProjectorLibrary(void) { return gc_new(); }
STUB_API void *iiagcInitProjectorDeviceLibrary(void) { return gc_new(); }
STUB_API void iiagcFinishLibrary(void *lib)
{
    gridcalc *g = (gridcalc *)lib;
    if (g == NULL) return;
    free(g->pts); free(g->moved); free(g);
}

STUB_API void iiagcGridManager_RegistCallback(void *lib, WarpGridRealCallback real, WarpGridOpeCallback ope, WarpGridDispCallback disp)
{
    gridcalc *g = gc(lib);
    g->realCb = real; g->opeCb = ope; g->dispCb = disp;
}

STUB_API void iiagcGridManager_SetParamWithOffset(void *lib, RmiaUnitSize *res, RmiaUnitSize *warpRes, RmiaUnitSize *real, RmiaUnitSize *disp,
                                                  RmiaUnitSize *ope, double overX, double overY, double offX, double offY)
{
    gridcalc *g = gc(lib);
    g->res = *res;
    g->real.HorSize = real->HorSize > 0 ? real->HorSize : 1;
    g->real.VerSize = real->VerSize > 0 ? real->VerSize : 1;
    g->disp = *disp; g->ope = *ope;
    g->overX = overX; g->overY = overY; g->offX = offX; g->offY = offY;
    free(g->moved);
    g->moved = (RmiaPosition2D *)calloc(gc_points(g), sizeof(RmiaPosition2D));
    gc_compute(g, 0); /* the panels size their arrays after this call: nothing is called back yet */
}

STUB_API void iiagcGridManager_SetParam(void *lib, RmiaUnitSize *res, RmiaUnitSize *warpRes, RmiaUnitSize *real, RmiaUnitSize *disp,
                                        RmiaUnitSize *ope, double overX, double overY, BOOL32 isProjector)
{
    iiagcGridManager_SetParamWithOffset(lib, res, warpRes, real, disp, ope, overX, overY, 0, 0);
}

STUB_API void iiagcGridManager_SetGeoAdjEnable(void *lib, BOOL32 on) { stub_seti(NULL, "GeoAdjEnable", on); }
STUB_API void iiagcGridManager_SetGeoAdjProjectorSaveIn(void *lib, uint32_t index) { stub_seti(NULL, "GeoAdjProjectorSaveIn", index); }
STUB_API void iiagcGridManager_SetGeoAdjMode(void *lib, BOOL32 isBasic) { stub_seti(NULL, "GeoAdjMode", isBasic); }
STUB_API void iiagcGridManager_SetOpeGridNum(void *lib, RmiaUnitSize *size) { gc(lib)->ope = *size; }
STUB_API void iiagcGridManager_SetDispGridNum(void *lib, RmiaUnitSize *size) { gc(lib)->disp = *size; }
STUB_API void iiagcGridManager_GetRealGridSize(void *lib, RmiaUnitSize *size) { *size = gc(lib)->real; }
STUB_API void iiagcGridManager_GetOpeGridSize(void *lib, RmiaUnitSize *size) { *size = gc(lib)->ope; }
STUB_API void iiagcGridManager_GetDispGridSize(void *lib, RmiaUnitSize *size) { *size = gc(lib)->disp; }

STUB_API void iiagcGridManager_SetGridPointPosition(void *lib, uint32_t hor, uint32_t ver, double x, double y)
{
    gridcalc *g = gc(lib);
    RmiaUnitSize c = gc_control(g);
    int rh = g->real.HorSize, rv = g->real.VerSize;
    if (hor > (uint32_t)c.HorSize || ver > (uint32_t)c.VerSize) return;
    RmiaPosition2D now = g->pts[(ver * rv / (c.VerSize ? c.VerSize : 1)) * (rh + 1) + hor * rh / (c.HorSize ? c.HorSize : 1)];
    gc_move(g, ver, ver, hor, hor, x - now.X, y - now.Y, NULL, NULL);
}

STUB_API void iiagcGridManager_MovePoint(void *lib, uint32_t ver, uint32_t hor, double dx, double dy, BOOL32 *overX, BOOL32 *overY)
{
    gc_move(gc(lib), ver, ver, hor, hor, dx, dy, overX, overY);
}
STUB_API void iiagcGridManager_MoveLineHorMulti(void *lib, uint32_t ver, uint32_t horS, uint32_t horE, double dx, double dy, BOOL32 *overX, BOOL32 *overY)
{
    gc_move(gc(lib), ver, ver, horS, horE, dx, dy, overX, overY);
}
STUB_API void iiagcGridManager_MoveLineVerMulti(void *lib, uint32_t verS, uint32_t verE, uint32_t hor, double dx, double dy, BOOL32 *overX, BOOL32 *overY)
{
    gc_move(gc(lib), verS, verE, hor, hor, dx, dy, overX, overY);
}
STUB_API void iiagcGridManager_MoveAreaMulti(void *lib, uint32_t verS, uint32_t verE, uint32_t horS, uint32_t horE, double dx, double dy, BOOL32 *overX, BOOL32 *overY)
{
    gc_move(gc(lib), verS, verE, horS, horE, dx, dy, overX, overY);
}

STUB_API void iiagcGridManager_RefreshAllPoint(void *lib) { gc_changed(gc(lib), 0); }

/* Bezier smoothing of grid lines is the maker's; the settings are kept, the grid stays as the moves left it. */
STUB_API void iiagcGridManager_SetSmoothLine(void *lib, uint32_t hor, uint32_t ver, uint32_t horOrVer, double sx, double sy, double ex, double ey) { }
STUB_API void iiagcGridManager_SetLineSmoothOnOff(void *lib, uint32_t hor, uint32_t ver, uint32_t horOrVer, BOOL32 on) { }

STUB_API void iiagcGridManager_SetKeyStoneMode(void *lib, BOOL32 on) { gc(lib)->b.keystoneMode = on; }
STUB_API void iiagcGridManager_SetKeyStone(void *lib, double ax, double ay, double az, double distance, double sx, double sy, double sz, BOOL32 autoReduce)
{
    gridcalc *g = gc(lib);
    g->b.ks[0] = ax; g->b.ks[1] = ay; g->b.ks[2] = az; g->b.ksDistance = distance;
    g->b.ksShift[0] = sx; g->b.ksShift[1] = sy; g->b.ksShift[2] = sz; g->b.keystoneFit = autoReduce;
    gc_changed(g, autoReduce);
}
STUB_API void iiagcGridManager_SetLinearity(void *lib, double ax, double ay)
{
    gridcalc *g = gc(lib);
    g->b.linX = ax; g->b.linY = ay;
    gc_changed(g, g->b.linearityAuto);
}
STUB_API void iiagcGridManager_SetPinCushion(void *lib, RmiaPosition2D *tl, RmiaPosition2D *tr, RmiaPosition2D *br, RmiaPosition2D *bl,
                                             double left, double top, double right, double bottom, BOOL32 autoReduce)
{
    gridcalc *g = gc(lib);
    g->b.corners[0] = *tl; g->b.corners[1] = *tr; g->b.corners[2] = *br; g->b.corners[3] = *bl;
    g->b.pc[0] = left; g->b.pc[1] = top; g->b.pc[2] = right; g->b.pc[3] = bottom;
    g->b.cornerFit = autoReduce;
    gc_changed(g, autoReduce);
}
STUB_API void iiagcGridManager_Set4CornerRotation(void *lib, double az, BOOL32 autoReduce)
{
    gridcalc *g = gc(lib);
    g->b.rotation = az; g->b.cornerFit = autoReduce;
    gc_changed(g, autoReduce);
}
STUB_API void iiagcGridManager_AutoReduction(void *lib, BOOL32 isAuto)
{
    gridcalc *g = gc(lib);
    g->b.linearityAuto = isAuto;
    gc_changed(g, isAuto);
}

/* Back to the uncorrected grid (the moves stay). */
STUB_API void iiagcGridManager_InitBasicCalcParam(void *lib)
{
    gridcalc *g = gc(lib);
    gc_reset_basic(g);
    gc_compute(g, 0);
}

STUB_API void iiagcGridManager_GetGeometryGridData(void *lib, RmiaPosition2D *data)
{
    gridcalc *g = gc(lib);
    memcpy(data, g->pts, gc_points(g) * sizeof(RmiaPosition2D));
}

STUB_API void iiagcGridManager_SetGeometryGridData(void *lib, void *fmpOutput, const RmiaPosition2D *data, uint32_t count)
{
    gridcalc *g = gc(lib);
    gc_take(g, data, (int)count);
    gc_notify(g);
}

static void gc_flip(gridcalc *g, int horizontal)
{
    int rh = g->real.HorSize, rv = g->real.VerSize, n = gc_points(g);
    RmiaPosition2D *flipped = (RmiaPosition2D *)malloc(n * sizeof(RmiaPosition2D));
    for (int j = 0; j <= rv; j++)
        for (int i = 0; i <= rh; i++) {
            RmiaPosition2D p = horizontal ? g->pts[j * (rh + 1) + rh - i] : g->pts[(rv - j) * (rh + 1) + i];
            if (horizontal) p.X = 2 * g->offX + g->res.HorSize - p.X;
            else p.Y = 2 * g->offY + g->res.VerSize - p.Y;
            flipped[j * (rh + 1) + i] = p;
        }
    gc_take(g, flipped, n);
    free(flipped);
    gc_notify(g);
}
STUB_API void iiagcGridManager_FlipV(void *lib, BOOL32 isNeedOpeFlip) { gc_flip(gc(lib), 0); }
STUB_API void iiagcGridManager_FlipH(void *lib, BOOL32 isNeedOpeFlip) { gc_flip(gc(lib), 1); }

/* The geometry file: SetGeoFilePath names it, sending the grid to an output writes it there, reading takes it back. */
STUB_API void iiagcGridManager_SetGeoFilePath(void *lib, const char *path) { stub_strcpy(gc(lib)->geoPath, sizeof gc(lib)->geoPath, path); }

STUB_API void iiagcGridManager_SendGeoObjData(void *lib, void *fmpOutput, int32_t storageType)
{
    gridcalc *g = gc(lib);
    if (g->geoPath[0]) stubfile_write_grid_obj(g->geoPath, g->pts, g->real.HorSize, g->real.VerSize, g->res.HorSize, g->res.VerSize);
}
STUB_API void iiagcGridManager_SendGeoObjDataSync(void *lib, void *fmpOutput, int32_t storageType) { iiagcGridManager_SendGeoObjData(lib, fmpOutput, storageType); }

STUB_API void iiagcGridManager_GetGeoObjDataFromFile(void *lib, void *fmpOutput, const char *path)
{
    gridcalc *g = gc(lib);
    RmiaPosition2D *read = (RmiaPosition2D *)malloc(gc_points(g) * sizeof(RmiaPosition2D));
    int n = stubfile_read_grid_obj(path, read, gc_points(g));
    if (n == gc_points(g)) gc_take(g, read, n);
    free(read);
}

/* Reads the output's geometry: here, the file last written for it, if any. */
STUB_API int32_t iiagcGridManager_GetGeoObjData(void *lib, void *fmpOutput)
{
    gridcalc *g = gc(lib);
    if (g->geoPath[0]) iiagcGridManager_GetGeoObjDataFromFile(lib, fmpOutput, g->geoPath);
    return 0;
}

/* The basic corrections in the file's units: tenths of a pixel or degree, hundredths for rotations and pincushion. */
STUB_API void iiagcGridManager_GetGeoObjComment(void *lib, FmpGeoObjComment *c)
{
    gridcalc *g = gc(lib);
    struct basic *b = &g->b;
    double w = g->res.HorSize, h = g->res.VerSize;
    memset(c, 0, sizeof *c);
    c->GeoObj_ScreenType = b->keystoneMode ? 2 : 1;
    c->GeoObj_IsKeyStone = b->keystoneMode;
    c->GeoObj_LeftUpX = (int32_t)lround(b->corners[0].X * w * 10);
    c->GeoObj_LeftUpY = (int32_t)lround(-b->corners[0].Y * h * 10);
    c->GeoObj_RightUpX = (int32_t)lround((b->corners[1].X - 1) * w * 10);
    c->GeoObj_RightUpY = (int32_t)lround(-b->corners[1].Y * h * 10);
    c->GeoObj_RightLowX = (int32_t)lround((b->corners[2].X - 1) * w * 10);
    c->GeoObj_RightLowY = (int32_t)lround((1 - b->corners[2].Y) * h * 10);
    c->GeoObj_LeftLowX = (int32_t)lround(b->corners[3].X * w * 10);
    c->GeoObj_LeftLowY = (int32_t)lround((1 - b->corners[3].Y) * h * 10);
    c->GeoObj_LinearityX = (int32_t)lround(b->linX);
    c->GeoObj_LinearityY = (int32_t)lround(b->linY);
    c->GeoObj_IsLinearityAuto = b->linearityAuto;
    c->GeoObj_PincushionLeft = (int32_t)lround(b->pc[0] * 100);
    c->GeoObj_PincushionUpper = (int32_t)lround(b->pc[1] * 100);
    c->GeoObj_PincushionRight = (int32_t)lround(b->pc[2] * 100);
    c->GeoObj_PincushionLower = (int32_t)lround(b->pc[3] * 100);
    c->GeoObj_4CornerRolling = (int32_t)lround(b->rotation * 100);
    c->GeoObj_Is4CornerFitSize = b->cornerFit;
    c->GeoObj_Pitching = (int32_t)lround(b->ks[0] * 10);
    c->GeoObj_Angle = (int32_t)lround(b->ks[1] * 10);
    c->GeoObj_KeyStoneRolling = (int32_t)lround(b->ks[2] * 100);
    c->GeoObj_Th = (int32_t)lround(b->ksDistance * 10);
    c->GeoObj_H_shift = (int32_t)lround(b->ksShift[0]);
    c->GeoObj_V_shift = (int32_t)lround(b->ksShift[1]);
    c->GeoObj_IsKeyStoneFitSize = b->keystoneFit;
    c->GeoObj_GridCountH = g->ope.HorSize;
    c->GeoObj_GridCountV = g->ope.VerSize;
}
