/* FMP_DetectGrid.dll stand-in (README, "Native stand-ins"): not the maker's code. The detected grid is the
 * regular grid of 16 x 9 cells over the captured image (its size from the BMP's header; 1920 x 1080 for any
 * other file), written to the point CSV as "horizontal, vertical, x, y" rows, with a line in the log. The
 * three detection modes give the same grid. Returns 0, or -1 when the CSV can't be written. */
#include "stubfiles.h"

static void image_size(const char *path, int *w, int *h)
{
    unsigned char hdr[26];
    FILE *f = path ? fopen(path, "rb") : NULL;
    *w = 1920; *h = 1080;
    if (f == NULL) return;
    if (fread(hdr, 1, sizeof hdr, f) == sizeof hdr && hdr[0] == 'B' && hdr[1] == 'M') {
        int32_t bw = hdr[18] | hdr[19] << 8 | hdr[20] << 16 | hdr[21] << 24, bh = hdr[22] | hdr[23] << 8 | hdr[24] << 16 | hdr[25] << 24;
        if (bw > 0) *w = bw;
        if (bh != 0) *h = bh < 0 ? -bh : bh;
    }
    fclose(f);
}

static int32_t detect(const char *imagePath, const char *pointCsvPath, const char *logPath)
{
    int w, h, hor = 16, ver = 9;
    image_size(imagePath, &w, &h);
    FILE *f = pointCsvPath ? fopen(pointCsvPath, "w") : NULL;
    if (f == NULL) return -1;
    for (int j = 0; j <= ver; j++)
        for (int i = 0; i <= hor; i++) fprintf(f, "%d, %d, %.3f, %.3f\n", i, j, (double)w * i / hor, (double)h * j / ver);
    int rc = fclose(f) == 0 ? 0 : -1;
    FILE *log = logPath ? fopen(logPath, "w") : NULL;
    if (log) { fprintf(log, "grid %d x %d over %d x %d: %s\n", hor, ver, w, h, rc ? "not written" : "written"); fclose(log); }
    return rc;
}

STUB_API int32_t DetectGrid(const char *colorPatternPath, const char *pointCsvPath, const char *npdPath, const char *whiteBmpPath, const char *logPath)
{
    return detect(whiteBmpPath, pointCsvPath, logPath);
}
STUB_API int32_t DetectGrid3chColor(const char *whiteBmpPath, const char *pointCsvPath, const char *npdPath, const char *logPath)
{
    return detect(whiteBmpPath, pointCsvPath, logPath);
}
STUB_API int32_t DetectGridGraycode(const char *graycodePath, const char *pointCsvPath, const char *npdPath, const char *logPath)
{
    return detect(graycodePath, pointCsvPath, logPath);
}
