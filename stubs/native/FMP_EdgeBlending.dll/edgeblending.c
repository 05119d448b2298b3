/* FMP_EdgeBlending.dll stand-in (README, "Native stand-ins"): not the maker's code. Writes each projector's
 * edge-blend image, projector_NN.png, into the work folder: plainly white (no blending) at the projector's
 * resolution from geoinfo.txt. Returns 0, or -1 without geoinfo.txt or when an image can't be written. */
#include "fmpwork.h"

STUB_API int32_t EdgeBlending(const char *filePath, int32_t second) { return fmpwork_plain_pngs(filePath, "projector_", 255); }
