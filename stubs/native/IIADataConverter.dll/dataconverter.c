/* IIADataConverter.dll stand-in (README, "Native stand-ins"): not the maker's code. Converting a project to
 * MPCDI writes mpcdi.xml into the output folder (made if missing): a plain MPCDI document, one display of one
 * 1920 x 1080 buffer and no files, since the project's calibration format is the maker's. Returns NULL (0) on success, as its
 * caller checks, else a non-zero value. */
#include "stubfiles.h"
#include <sys/stat.h>

STUB_API void *iiaDataConverter_InitLibrary(void) { return stub_new(0); }
STUB_API void *iiaDataConverter_FinishLibrary(void *lib) { stub_free(lib); return NULL; }
STUB_API void *iiaDataConverter_CreateMpcdiConverter(void *lib) { return stub_new(1); }
STUB_API void *iiaMpcdiConverter_Initialize(void *lib, void *converter) { return NULL; }

STUB_API void *iiaMpcdiConverter_VssProject2Mpcdi(void *lib, void *converter, const char *projectDir, const char *mpcdiDir)
{
    if (mpcdiDir == NULL || mpcdiDir[0] == '\0') return (void *)1;
#ifdef _WIN32
    CreateDirectoryA(mpcdiDir, NULL);
#else
    mkdir(mpcdiDir, 0777);
#endif
    char *path = stubfile_join(mpcdiDir, STUBFILE_SEP, "mpcdi.xml");
    FILE *f = fopen(path, "w");
    free(path);
    if (f == NULL) return (void *)1;
    fputs("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<MPCDI profile=\"2d\" geometry=\"1\" version=\"2.0\">\n"
          "  <display>\n    <buffer id=\"0\" Xresolution=\"1920\" Yresolution=\"1080\"/>\n  </display>\n  <files/>\n</MPCDI>\n", f);
    return fclose(f) == 0 ? NULL : (void *)1;
}
