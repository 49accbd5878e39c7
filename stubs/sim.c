/* Simulated monitors for the stand-ins of Windows' DLLs under Mono: parses the file named by
   $GALMEREX_MONITORS (format: see monitors.txt). */
#define _POSIX_C_SOURCE 200809L
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "sim.h"

static Sim sim;
static char *loaded;   /* path the monitors were loaded from; NULL = not loaded yet */

static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (isspace((unsigned char)*s))
        s++;
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

static int hexval(int c)
{
    return isdigit(c) ? c - '0' : isxdigit(c) ? tolower(c) - 'a' + 10 : -1;
}

static void warn(const char *path, int line, const char *msg)
{
    fprintf(stderr, "%s:%d: %s\n", path, line, msg);
}

static int new_display(const char *arg)
{
    int w = 1920, h = 1080;
    if (sim.ndisplays == SIM_MAX_DISPLAYS)
        return 0;
    sscanf(arg, "%d %d", &w, &h);
    sim.width[sim.ndisplays] = w;
    sim.height[sim.ndisplays] = h;
    sim.ndisplays++;
    return 1;
}

static void load(const char *path)
{
    for (int i = 0; i < sim.nmonitors; i++)
        free(sim.mon[i].caps);
    memset(&sim, 0, sizeof sim);
    free(loaded);
    loaded = strdup(path);

    FILE *f = *path ? fopen(path, "r") : NULL;
    if (!f) {
        if (*path)
            perror(path);
        return;
    }
    SimMonitor *m = NULL;
    char *buf = NULL;
    size_t size = 0;
    for (int n = 1; getline(&buf, &size, f) > 0; n++) {
        char *hash = strchr(buf, '#');
        if (hash)
            *hash = 0;
        char *key = trim(buf), *arg = key + strcspn(key, " \t");
        if (!*key)
            continue;
        if (*arg)
            *arg++ = 0;
        arg = trim(arg);

        unsigned code;
        int cur, max;
        if (!strcmp(key, "display")) {
            if (!new_display(arg))
                warn(path, n, "too many displays");
        } else if (!strcmp(key, "monitor")) {
            if (sim.nmonitors == SIM_MAX_MONITORS || (!sim.ndisplays && !new_display(""))) {
                warn(path, n, "too many monitors");
                m = NULL;
                continue;
            }
            m = &sim.mon[sim.nmonitors++];
            m->display = sim.ndisplays - 1;
            snprintf(m->desc, sizeof m->desc, "%s", arg);
        } else if (!m) {
            warn(path, n, "line before any monitor line");
        } else if (!strcmp(key, "caps")) {
            free(m->caps);
            m->caps = strdup(arg);
        } else if (!strcmp(key, "vcp")) {
            if (sscanf(arg, "%x %d %d", &code, &cur, &max) != 3 || code > 255) {
                warn(path, n, "expected: vcp CODE(hex) CURRENT MAXIMUM");
                continue;
            }
            m->has[code] = 1;
            m->cur[code] = m->init[code] = cur;
            m->max[code] = max;
        } else if (!strcmp(key, "edid")) {
            /* hex digits, whitespace allowed; several edid lines add up */
            for (char *p = arg; *p; p++) {
                if (isspace((unsigned char)*p))
                    continue;
                if (hexval(*p) < 0 || hexval(p[1]) < 0 || m->edid_len == 256) {
                    warn(path, n, "edid: expected 256 or 512 hex digits in all");
                    break;
                }
                m->edid[m->edid_len++] = hexval(*p) << 4 | hexval(p[1]);
                p++;
            }
        } else {
            warn(path, n, "unknown keyword");
        }
    }
    free(buf);
    fclose(f);
    for (int i = 0; i < sim.nmonitors; i++)
        if (sim.mon[i].edid_len % 128) {
            fprintf(stderr, "%s: monitor \"%s\": EDID is not 128 or 256 bytes, ignored\n",
                    path, sim.mon[i].desc);
            sim.mon[i].edid_len = 0;
        }
}

Sim *sim_get(void)
{
    const char *path = getenv("GALMEREX_MONITORS");
    if (!path)
        path = "";
    if (!loaded || strcmp(path, loaded))
        load(path);
    return &sim;
}

int sim_index(const void *h, uintptr_t base, int count)
{
    uintptr_t v = (uintptr_t)h;
    return v >= base && v < base + (uintptr_t)count ? (int)(v - base) : -1;
}
