/* Stand-in for the two Windows API functions of Kernel32.dll that 001 and 004 import, built
 * as libKernel32StandIn.so (with stubs/adi/device.c) and reached through a <dllmap> in the
 * importing assembly's .dll.config. GetFirmwareType answers from the ADI_STANDIN device file,
 * key "GetFirmwareType" (0 unknown, 1 BIOS, 2 UEFI); a missing key returns FALSE. */
#include "../adi/device.h"

#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

/* Returns the language it was given, as Windows does when it sets it. */
EXPORT uint16_t SetThreadUILanguage(uint16_t langId)
{
    return langId;
}

EXPORT int32_t GetFirmwareType(int32_t *firmwareType)
{
    const char *v;
    int32_t ok;
    dev_lock();
    dev_reload();
    dev_trace("GetFirmwareType");
    v = dev_find("GetFirmwareType");
    ok = v && dev_put(v, firmwareType, 4) == ERR_OK;
    dev_unlock();
    return ok;
}
