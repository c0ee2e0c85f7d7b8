/* Stand-in for the part of Windows' user32 that GPS_Switch calls, over X11.
   A window message travels as the ClientMessage that Mono's Windows Forms takes as a posted message. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <string.h>

static Display *display(void)
{
    static Display *d;
    if (!d)
        d = XOpenDisplay(NULL);
    return d;
}

int ChangeWindowMessageFilter(unsigned int msg, unsigned int flags)
{
    return 1;
}

/* The window named windowName (and of class className, when given) under w, as the handle
   that Mono dispatches to: its first child, the form's client window, or itself without children. */
static Window find(Display *d, Window w, const char *className, const char *windowName)
{
    Window root, parent, *children, found = 0;
    unsigned int n, i;
    char *name;
    XClassHint hint;
    if (!XQueryTree(d, w, &root, &parent, &children, &n))
        return 0;
    if (XFetchName(d, w, &name)) {
        if (!strcmp(name, windowName) && (!className
            || (XGetClassHint(d, w, &hint) && !strcmp(hint.res_class, className))))
            found = n ? children[0] : w;
        XFree(name);
    }
    for (i = 0; i < n && !found; i++)
        found = find(d, children[i], className, windowName);
    if (children)
        XFree(children);
    return found;
}

long FindWindow(const char *className, const char *windowName)
{
    Display *d = display();
    return d ? find(d, DefaultRootWindow(d), className, windowName) : 0;
}

int PostMessage(long hWnd, int msg, int wParam, int lParam)
{
    Display *d = display();
    XEvent e;
    if (!d || !hWnd)
        return 0;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = hWnd;
    e.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = hWnd;
    e.xclient.data.l[1] = msg;
    e.xclient.data.l[2] = wParam;
    e.xclient.data.l[3] = lParam;
    XSendEvent(d, hWnd, False, 0, &e);
    XFlush(d);
    return 1;
}
