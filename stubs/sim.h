/* Simulated monitors for the stand-ins of Windows' user32, dxva2, setupapi and advapi32 DLLs
   under Mono: read from the file named by $GALMEREX_MONITORS (format: see monitors.txt).
   Each library compiles its own copy, so each keeps its own state. */
#ifndef SIM_H
#define SIM_H

#include <stdint.h>

#define SIM_MAX_DISPLAYS 32
#define SIM_MAX_MONITORS 64

typedef struct {
    int display;                 /* index of its display */
    char desc[128];              /* description, ASCII */
    char *caps;                  /* capabilities string; NULL = no DDC/CI */
    uint8_t has[256];            /* has[code] != 0: the monitor has this VCP code */
    int32_t cur[256], max[256];  /* current value and maximum of each code */
    int32_t init[256];           /* value from the file, for restore factory defaults */
    uint8_t edid[256];
    int edid_len;                /* 128, or 256 with an extension block; 0 = no EDID */
} SimMonitor;

typedef struct {
    int ndisplays, nmonitors;
    int width[SIM_MAX_DISPLAYS], height[SIM_MAX_DISPLAYS];
    SimMonitor mon[SIM_MAX_MONITORS];
} Sim;

/* Handles: display d, physical monitor i and the registry key of device i. */
#define SIM_HMONITOR 0x101
#define SIM_HPHYS    0x1001
#define SIM_HKEY     0x2001
#define SIM_HANDLE(base, i) ((void *)(uintptr_t)((base) + (i)))

/* Not exported: each library keeps its own. */
#pragma GCC visibility push(hidden)

/* The monitors of the file $GALMEREX_MONITORS names, loaded again when that path changes. */
Sim *sim_get(void);

/* Index i of the handle SIM_HANDLE(base, i), or -1 unless 0 <= i < count. */
int sim_index(const void *h, uintptr_t base, int count);

#pragma GCC visibility pop

#endif
