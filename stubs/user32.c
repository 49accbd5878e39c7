/* Stand-in for Windows' user32.dll (displays and windows) under Mono: the simulated displays
   (sim.h) side by side, and the few window calls the program makes, done on the X windows of
   $DISPLAY. Each X call opens and closes its own connection, since callers run on any thread. */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include "sim.h"

#define WM_CLOSE 0x0010
#define SW_HIDE 0
#define SW_SHOW 5

typedef struct {
    int left, top, right, bottom;
} RECT;

int EnumDisplayMonitors(void *hdc, void *clip,
                        int (*cb)(void *hMonitor, void *hdc, RECT *rc, intptr_t data),
                        intptr_t data)
{
    Sim *s = sim_get();
    int x = 0;
    for (int d = 0; d < s->ndisplays; d++) {
        RECT rc = { x, 0, x + s->width[d], s->height[d] };
        x = rc.right;
        if (!cb(SIM_HANDLE(SIM_HMONITOR, d), hdc, &rc, data))
            break;
    }
    return 1;
}

/* X errors (a window gone, a handle that is no X window) are ignored while our connection is
   open, instead of ending the process. */
static int ignore_error(Display *dpy, XErrorEvent *e)
{
    return 0;
}

static XErrorHandler old_handler;  /* the process's own handler, put back after each call */

static Display *x_open(void)
{
    Display *dpy = XOpenDisplay(NULL);
    XErrorHandler old;
    if (dpy && (old = XSetErrorHandler(ignore_error)) != ignore_error)
        old_handler = old;
    return dpy;
}

static void x_close(Display *dpy)
{
    XSync(dpy, False);
    XSetErrorHandler(old_handler);
    XCloseDisplay(dpy);
}

/* Whether window w's WM_NAME or _NET_WM_NAME is name. */
static int has_name(Display *dpy, Window w, const char *name)
{
    char *wm_name = NULL;
    unsigned char *net_name = NULL;
    Atom type;
    int format, same = 0;
    unsigned long n, after;

    if (XFetchName(dpy, w, &wm_name) && wm_name) {
        same = !strcmp(wm_name, name);
        XFree(wm_name);
    }
    if (!same && XGetWindowProperty(dpy, w, XInternAtom(dpy, "_NET_WM_NAME", False), 0, 1024,
                                    False, AnyPropertyType, &type, &format, &n, &after,
                                    &net_name) == Success && net_name) {
        same = format == 8 && n == strlen(name) && !memcmp(net_name, name, n);
        XFree(net_name);
    }
    return same;
}

/* The first window named name in the tree under w (w included), or 0. */
static Window find(Display *dpy, Window w, const char *name)
{
    Window root, parent, *kids = NULL, found = 0;
    unsigned n = 0;

    if (has_name(dpy, w, name))
        return w;
    if (!XQueryTree(dpy, w, &root, &parent, &kids, &n))
        return 0;
    for (unsigned i = 0; i < n && !found; i++)
        found = find(dpy, kids[i], name);
    if (kids)
        XFree(kids);
    return found;
}

void *FindWindow(const char *cls, const char *name)
{
    Display *dpy;
    Window w = 0;
    if (!name || !(dpy = x_open()))
        return NULL;
    w = find(dpy, DefaultRootWindow(dpy), name);
    x_close(dpy);
    return (void *)(uintptr_t)w;
}

intptr_t SendMessage(void *hwnd, unsigned msg, intptr_t wparam, intptr_t lparam)
{
    Display *dpy;
    if (msg != WM_CLOSE || !(dpy = x_open()))
        return 0;
    /* What a window manager sends when the user closes a window. */
    XEvent ev = { 0 };
    ev.xclient.type = ClientMessage;
    ev.xclient.window = (Window)(uintptr_t)hwnd;
    ev.xclient.message_type = XInternAtom(dpy, "WM_PROTOCOLS", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
    ev.xclient.data.l[1] = CurrentTime;
    XSendEvent(dpy, ev.xclient.window, False, NoEventMask, &ev);
    x_close(dpy);
    return 0;
}

unsigned RealGetWindowClass(void *hwnd, char *buf, unsigned cch)
{
    Display *dpy;
    XClassHint hint = { NULL, NULL };
    unsigned n = 0;
    if (!buf || !cch)
        return 0;
    if ((dpy = x_open())) {
        if (XGetClassHint(dpy, (Window)(uintptr_t)hwnd, &hint) && hint.res_class)
            for (; hint.res_class[n] && n < cch - 1; n++)
                buf[n] = hint.res_class[n];
        if (hint.res_name)
            XFree(hint.res_name);
        if (hint.res_class)
            XFree(hint.res_class);
        x_close(dpy);
    }
    buf[n] = 0;
    return n;
}

int ShowWindow(void *hwnd, int cmd)
{
    Display *dpy;
    XWindowAttributes a;
    int was_visible = 0;
    if (!(dpy = x_open()))
        return 0;
    Window w = (Window)(uintptr_t)hwnd;
    if (XGetWindowAttributes(dpy, w, &a))
        was_visible = a.map_state != IsUnmapped;
    if (cmd == SW_SHOW)
        XMapWindow(dpy, w);
    else if (cmd == SW_HIDE)
        XUnmapWindow(dpy, w);
    x_close(dpy);
    return was_visible;
}
