/* Stand-in for Windows' advapi32.dll (registry) under Mono: the registry key of a simulated
   monitor's device (sim.h) holds one value, "EDID", when the monitor has an EDID (128 or 256
   bytes). Calls return a Win32 error code. */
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
    if (index != 0 || m->edid_len == 0)
        return ERROR_NO_MORE_ITEMS;
    if (!name || !nameLen || *nameLen < 5)
        return ERROR_MORE_DATA;
    strcpy(name, "EDID");
    *nameLen = 4;
    if (type)
        *type = REG_BINARY;
    if (data && (!dataLen || *dataLen < m->edid_len)) {
        if (dataLen)
            *dataLen = m->edid_len;
        return ERROR_MORE_DATA;
    }
    if (data)
        memcpy(data, m->edid, m->edid_len);
    if (dataLen)
        *dataLen = m->edid_len;
    return ERROR_SUCCESS;
}

int32_t RegCloseKey(void *hKey)
{
    Sim *s = sim_get();
    return sim_index(hKey, SIM_HKEY, s->nmonitors) < 0 ? ERROR_INVALID_HANDLE : ERROR_SUCCESS;
}
