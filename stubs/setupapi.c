/* Stand-in for Windows' setupapi.dll (device installation) under Mono: a device list of the
   simulated physical monitors (sim.h), in their order, with their descriptions and registry keys.
   A failing call returns 0 and sets errno, which Mono reports as the Win32 last error. */
#include <errno.h>
#include "sim.h"

#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_DATA 13
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_USER_BUFFER 1784

#define DEVICE_SET ((void *)(uintptr_t)0xDE51)  /* the one device list there is */

typedef struct {
    uint32_t cbSize;
    uint8_t ClassGuid[16];
    uint32_t DevInst;  /* device index + 1 */
    uintptr_t Reserved;
} SP_DEVINFO_DATA;

static int fail(int error)
{
    errno = error;
    return 0;
}

/* Index of the monitor the device stands for, or -1 with errno set. */
static int device(void *set, const SP_DEVINFO_DATA *d)
{
    int i = d ? (int)d->DevInst - 1 : -1;
    if (set != DEVICE_SET || i < 0 || i >= sim_get()->nmonitors) {
        errno = ERROR_INVALID_HANDLE;
        return -1;
    }
    return i;
}

void *SetupDiGetClassDevsEx(const void *guid, void *enumerator, void *hwnd, int flags,
                            void *set, void *machine, void *reserved)
{
    return DEVICE_SET;
}

int SetupDiEnumDeviceInfo(void *set, int index, SP_DEVINFO_DATA *d)
{
    if (set != DEVICE_SET)
        return fail(ERROR_INVALID_HANDLE);
    if (!d || d->cbSize != sizeof *d)
        return fail(ERROR_INVALID_USER_BUFFER);
    if (index < 0 || index >= sim_get()->nmonitors)
        return fail(ERROR_NO_MORE_ITEMS);
    d->DevInst = index + 1;  /* ClassGuid is left as the caller set it */
    return 1;
}

int SetupDiGetDeviceRegistryProperty(void *set, SP_DEVINFO_DATA *d, uint32_t prop,
                                     uint32_t *regType, uint8_t *buf, uint32_t bufSize,
                                     uint32_t *required)
{
    int i = device(set, d);
    if (i < 0)
        return 0;
    if (prop != 0)  /* only SPDRP_DEVICEDESC */
        return fail(ERROR_INVALID_DATA);
    const char *desc = sim_get()->mon[i].desc;
    uint32_t n = 0;
    while (desc[n])
        n++;
    if (regType)
        *regType = 1;  /* REG_SZ */
    if (required)
        *required = 2 * (n + 1);
    if (!buf || bufSize < 2 * (n + 1))
        return fail(ERROR_INSUFFICIENT_BUFFER);
    for (uint32_t k = 0; k <= n; k++) {  /* UTF-16LE, with the terminating 0 */
        buf[2 * k] = (uint8_t)desc[k];
        buf[2 * k + 1] = 0;
    }
    return 1;
}

void *SetupDiOpenDevRegKey(void *set, SP_DEVINFO_DATA *d, int scope, int hwProfile,
                           int keyType, int sam)
{
    int i = device(set, d);
    return i < 0 ? (void *)(intptr_t)-1 : SIM_HANDLE(SIM_HKEY, i);
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    return 1;
}
