/* Stand-in for user32, the Windows desktop, on X11 (Xvfb here): only the functions that the
 * project's own DllImport("user32") declarations call. Window handles are X window ids; the
 * top-level windows are the children of the root window. Mono finds this as libuser32.so in the
 * program's folder. */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef int32_t (*EnumWindowsProc)(intptr_t hwnd, intptr_t lparam);

#define HWND_BROADCAST 0xffff
#define FIRST_REGISTERED_MESSAGE 0xC000

static Display *display;

static Display *open_display(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

/* The title as UTF-8: _NET_WM_NAME where set, else WM_NAME. The caller frees it with XFree. */
static char *window_title(Window window)
{
    Display *d = open_display();
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *title = NULL;
    char *name = NULL;
    if (!d)
        return NULL;
    if (XGetWindowProperty(d, window, XInternAtom(d, "_NET_WM_NAME", False), 0, 1024, False,
                           XInternAtom(d, "UTF8_STRING", False), &type, &format, &count, &after, &title) == Success && title)
        return (char *)title;
    if (XFetchName(d, window, &name) && name)
        return name;
    return NULL;
}

int32_t EnumWindows(EnumWindowsProc callback, intptr_t lparam)
{
    Display *d = open_display();
    Window root, parent, *children = NULL;
    unsigned int count, i;
    if (!d || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count; i++)
        if (!callback((intptr_t)children[i], lparam))
            break;
    if (children)
        XFree(children);
    return 1;
}

int32_t GetWindowTextLength(intptr_t hwnd)
{
    char *title = window_title((Window)hwnd);
    int32_t length = title ? (int32_t)strlen(title) : 0;
    if (title)
        XFree(title);
    return length;
}

int32_t GetWindowText(intptr_t hwnd, char *text, int32_t max)
{
    char *title = window_title((Window)hwnd);
    if (max <= 0)
        return 0;
    text[0] = '\0';
    if (!title)
        return 0;
    strncpy(text, title, (size_t)max - 1);
    text[max - 1] = '\0';
    XFree(title);
    return (int32_t)strlen(text);
}

int32_t IsWindowVisible(intptr_t hwnd)
{
    XWindowAttributes attributes;
    Display *d = open_display();
    return d && XGetWindowAttributes(d, (Window)hwnd, &attributes) && attributes.map_state == IsViewable;
}

int32_t GetWindowRect(intptr_t hwnd, RECT *rect)
{
    XWindowAttributes attributes;
    Window child;
    int x, y;
    Display *d = open_display();
    if (!d || !XGetWindowAttributes(d, (Window)hwnd, &attributes))
        return 0;
    XTranslateCoordinates(d, (Window)hwnd, attributes.root, 0, 0, &x, &y, &child);
    rect->left = x;
    rect->top = y;
    rect->right = x + attributes.width;
    rect->bottom = y + attributes.height;
    return 1;
}

/* The same name gives the same number in every process on the display, as on Windows. */
int32_t RegisterWindowMessage(const char *name)
{
    Display *d = open_display();
    return d ? FIRST_REGISTERED_MESSAGE + (int32_t)(XInternAtom(d, name, False) & 0x3fff) : 0;
}

/* Posts the message as an X client message to the window, or to every top-level window. */
int32_t PostMessage(intptr_t hwnd, int32_t msg, intptr_t wparam, intptr_t lparam)
{
    Display *d = open_display();
    Window root, parent, *children = NULL, target = (Window)hwnd;
    unsigned int count = 1, i;
    XEvent event;
    if (!d)
        return 0;
    if (hwnd == HWND_BROADCAST && !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count; i++)
    {
        memset(&event, 0, sizeof event);
        event.xclient.type = ClientMessage;
        event.xclient.window = children ? children[i] : target;
        event.xclient.message_type = XInternAtom(d, "WM_USER_MESSAGE", False);
        event.xclient.format = 32;
        event.xclient.data.l[0] = msg;
        event.xclient.data.l[1] = (long)wparam;
        event.xclient.data.l[2] = (long)lparam;
        XSendEvent(d, event.xclient.window, False, NoEventMask, &event);
    }
    if (children)
        XFree(children);
    XFlush(d);
    return 1;
}
