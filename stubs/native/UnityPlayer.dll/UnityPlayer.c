/* UnityPlayer.c: stand-in for the Unity engine's player library UnityPlayer.dll (README, "Native stand-ins"); not
 * the engine's code. The engine is not rebuilt: UnityMain returns at once, so the program's 3D view never starts. */
#include "stub.h"

STUB_API int32_t UnityMain(void *hInstance, void *hPrevInstance, const uint16_t *lpCmdLine, int32_t nShowCmd)
{
    return 0;
}
