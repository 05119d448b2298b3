/* FMP_BlackCorrect.dll stand-in (README, "Native stand-ins"): not the maker's code. Writes each projector's
 * black-level correction, projector_black_NN.png, into the work folder: plainly black (no lift) at the
 * projector's resolution from geoinfo.txt, and reports it converged (0). -1 without geoinfo.txt. */
#include "fmpwork.h"

STUB_API int32_t BlackCorrect(const char *filePath, int32_t try_count, int32_t second, int32_t method)
{
    return fmpwork_plain_pngs(filePath, "projector_black_", 0);
}
