/* FMP_Masking.dll stand-in (README, "Native stand-ins"): not the maker's code. Writes each projector's mask,
 * projector_maskNN.png, into the work folder: plainly white (nothing masked) at the projector's resolution
 * from geoinfo.txt. Returns 0, or -1 without geoinfo.txt or when an image can't be written. */
#include "fmpwork.h"

STUB_API int32_t Masking(const char *strDir, int32_t mode) { return fmpwork_plain_pngs(strDir, "projector_mask", 255); }
