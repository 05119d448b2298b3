/* FMP_ArrangeCursor.dll stand-in (README, "Native stand-ins"): not the maker's code. The coordinate conversion
 * is the identity: the cursor points of geoinfo.txt (camera or projector number, x, y) are written unchanged to
 * Cursor\cursor.json in the work folder, numbered in grid order (a 2 x 2 grid lists its corners as 0, 1, 3, 2).
 * Returns 0, or -1 without geoinfo.txt or when the file can't be written. */
#include "fmpwork.h"

STUB_API int32_t ArrangeCursor(const char *filePath, int32_t mode, int32_t second)
{
    fmp_geoinfo g;
    FILE *f = fmpwork_create(filePath, "Cursor\\cursor.json", &g);
    if (f == NULL) return -1;
    static const int corners[4] = { 0, 1, 3, 2 };
    fputs("{ \"cursor_info\": [", f);
    for (int k = 0; k < g.ncursor; k++) {
        int id = (int)g.cursor[k][0], index = (g.gridType == 0 && k < 4) ? corners[k] : k;
        fprintf(f, "%s\n{ \"cam\": %d, \"cursor_index\": %d, \"pj\": %d, \"cursor\": [%f, %f] }", k ? "," : "",
                id < 0 ? -id - 1 : 0, index, id < 0 ? 0 : id, g.cursor[k][1], g.cursor[k][2]);
    }
    fputs("\n] }\n", f);
    fmpwork_free(&g);
    return fclose(f) == 0 ? 0 : -1;
}
