/* Stand-in for Windows' dxva2.dll (monitor configuration over DDC/CI) under Mono: the physical
   monitors of the simulated displays, their capabilities strings and VCP codes (sim.h). A
   failing call returns 0 and sets errno, which Mono reports as the Win32 last error. */
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include "sim.h"

#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_GRAPHICS_I2C_ERROR_TRANSMITTING_DATA ((int)0xC0262582)  /* no DDC/CI */
#define ERROR_GRAPHICS_DDCCI_VCP_NOT_SUPPORTED ((int)0xC0262584)

static int fail(int error)
{
    errno = error;
    return 0;
}

/* The display hMonitor stands for, or -1. */
static int display(void *hMonitor)
{
    return sim_index(hMonitor, SIM_HMONITOR, sim_get()->ndisplays);
}

/* The physical monitor h stands for, or NULL with errno set. */
static SimMonitor *monitor(void *h)
{
    Sim *s = sim_get();
    int i = sim_index(h, SIM_HPHYS, s->nmonitors);
    if (i < 0)
        errno = ERROR_INVALID_HANDLE;
    return i < 0 ? NULL : &s->mon[i];
}

int GetNumberOfPhysicalMonitorsFromHMONITOR(void *hMonitor, uint32_t *count)
{
    Sim *s = sim_get();
    int d = display(hMonitor);
    if (d < 0)
        return fail(ERROR_INVALID_HANDLE);
    if (!count)
        return fail(ERROR_INVALID_PARAMETER);
    *count = 0;
    for (int i = 0; i < s->nmonitors; i++)
        *count += s->mon[i].display == d;
    return 1;
}

typedef struct {
    void *hPhysicalMonitor;
    uint16_t szPhysicalMonitorDescription[128];
} PHYSICAL_MONITOR;

int GetPhysicalMonitorsFromHMONITOR(void *hMonitor, uint32_t size, PHYSICAL_MONITOR *arr)
{
    Sim *s = sim_get();
    int d = display(hMonitor);
    uint32_t count, n = 0;
    if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, &count))
        return 0;
    if (!arr || size < count)
        return fail(ERROR_INVALID_PARAMETER);
    for (int i = 0; i < s->nmonitors; i++) {
        if (s->mon[i].display != d)
            continue;
        const char *desc = s->mon[i].desc;
        size_t k = 0;
        for (; desc[k]; k++)
            arr[n].szPhysicalMonitorDescription[k] = (unsigned char)desc[k];
        arr[n].szPhysicalMonitorDescription[k] = 0;
        arr[n++].hPhysicalMonitor = SIM_HANDLE(SIM_HPHYS, i);
    }
    return 1;
}

int GetCapabilitiesStringLength(void *hPhys, uint32_t *len)
{
    SimMonitor *m = monitor(hPhys);
    if (!m)
        return 0;
    if (!m->caps)
        return fail(ERROR_GRAPHICS_I2C_ERROR_TRANSMITTING_DATA);
    if (!len)
        return fail(ERROR_INVALID_PARAMETER);
    *len = strlen(m->caps) + 1;
    return 1;
}

int CapabilitiesRequestAndCapabilitiesReply(void *hPhys, char *buf, uint32_t len)
{
    SimMonitor *m = monitor(hPhys);
    if (!m)
        return 0;
    if (!m->caps)
        return fail(ERROR_GRAPHICS_I2C_ERROR_TRANSMITTING_DATA);
    if (!buf || len < strlen(m->caps) + 1)
        return fail(ERROR_INVALID_PARAMETER);
    strcpy(buf, m->caps);
    return 1;
}

/* The monitor h stands for when it answers VCP code `code`, or NULL with errno set. */
static SimMonitor *vcp_monitor(void *h, uint8_t code)
{
    SimMonitor *m = monitor(h);
    if (m && (!m->caps || !m->has[code])) {
        errno = m->caps ? ERROR_GRAPHICS_DDCCI_VCP_NOT_SUPPORTED
                        : ERROR_GRAPHICS_I2C_ERROR_TRANSMITTING_DATA;
        return NULL;
    }
    return m;
}

int GetVCPFeatureAndVCPFeatureReply(void *hPhys, uint8_t code, int32_t *codeType,
                                    int32_t *current, int32_t *maximum)
{
    SimMonitor *m = vcp_monitor(hPhys, code);
    if (!m)
        return 0;
    if (codeType)
        *codeType = 0;  /* MC_SET_PARAMETER */
    if (current)
        *current = m->cur[code];
    if (maximum)
        *maximum = m->max[code];
    return 1;
}

int SetVCPFeature(void *hPhys, uint8_t code, int32_t value)
{
    SimMonitor *m = vcp_monitor(hPhys, code);
    if (!m)
        return 0;
    fprintf(stderr, "dxva2: SetVCPFeature monitor 0x%lx \"%s\" code 0x%02X value %d\n",
            (unsigned long)(uintptr_t)hPhys, m->desc, code, (int)value);
    fflush(stderr);
    m->cur[code] = value;
    if (code == 0x04 && value == 1)  /* restore factory defaults */
        memcpy(m->cur, m->init, sizeof m->cur);
    return 1;
}
