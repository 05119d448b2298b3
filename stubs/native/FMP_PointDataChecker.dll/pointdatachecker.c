/* FMP_PointDataChecker.dll stand-in (README, "Native stand-ins"): not the maker's code. Checks which detected
 * point files, point_<camera>_<projector>.csv, the work folder holds for the cameras and projectors of
 * geoinfo.txt, and writes checkpoint.json with one result per file found (valid, all points effective).
 * Returns 0 when some were found, -1 when none were or geoinfo.txt is missing. */
#include "fmpwork.h"

STUB_API int32_t CheckPointData(const char *filePath)
{
    fmp_geoinfo g;
    FILE *f = fmpwork_create(filePath, "checkpoint.json", &g);
    if (f == NULL) return -1;
    int found = 0;
    fputs("{ \"camera\": [", f);
    for (int c = 0; c < g.cams; c++) fprintf(f, "%s{ \"camera_id\": %d, \"is_flip\": false, \"roate\": 0 }", c ? ", " : "", c);
    fputs("],\n\"result\": [", f);
    for (int c = 1; c <= g.cams; c++)
        for (int p = 0; p < g.npj; p++) {
            char name[64];
            snprintf(name, sizeof name, "point_%d_%d.csv", c, p);
            char *csv = stubfile_join(filePath, '\\', name);
            FILE *in = fopen(csv, "r");
            free(csv);
            if (in == NULL) continue;
            fclose(in);
            fprintf(f, "%s\n{ \"effective_point_ratio\": 100, \"file_name\": \"%s\", \"is_valid\": true, \"common_group\": 0, \"common_valid\": 1 }",
                    found++ ? "," : "", name);
        }
    fprintf(f, "\n],\n\"n_camera\": %d, \"n_result\": %d, \"not_found_common\": false }\n", g.cams, found);
    fmpwork_free(&g);
    return (fclose(f) == 0 && found > 0) ? 0 : -1;
}
