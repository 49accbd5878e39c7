/* Stand-in for Windows' advapi32.dll (registry) under Mono: the registry key of a simulated
   monitor's device (sim.h) holds one value, "EDID", when the monitor has an EDID. Calls return
   a Win32 error code. */
#include <string.h>
#include "sim.h"

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define REG_BINARY 3

int32_t RegEnumValue(void *hKey, int32_t index, char *name, int32_t *nameLen, void *reserved,
                     int32_t *type, uint8_t *data, int32_t *dataLen)
{
    Sim *s = sim_get();
    int i = sim_index(hKey, SIM_HKEY, s->nmonitors);
    if (i < 0)
        return ERROR_INVALID_HANDLE;
    SimMonitor *m = &s->mon[i];
    if (index != 0 || m->edid_len != 128)
        return ERROR_NO_MORE_ITEMS;
    if (!name || !nameLen || *nameLen < 5)
        return ERROR_MORE_DATA;
    strcpy(name, "EDID");
    *nameLen = 4;
    if (type)
        *type = REG_BINARY;
    if (data && (!dataLen || *dataLen < 128)) {
        if (dataLen)
            *dataLen = 128;
        return ERROR_MORE_DATA;
    }
    if (data)
        memcpy(data, m->edid, 128);
    if (dataLen)
        *dataLen = 128;
    return ERROR_SUCCESS;
}
