/* Stand-in for the DeviceSwitch program, which switches and syncs GPS_Switch through window messages,
   and for the system's power broadcasts. Usage: deviceswitch on|off|sync|suspend|resume */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

long FindWindow(const char *className, const char *windowName);
int PostMessage(long hWnd, int msg, int wParam, int lParam);

int main(int argc, char **argv)
{
    const char *command = argc > 1 ? argv[1] : "";
    int msg = 0xBF1, wParam = 0, lParam = 0, i;
    long gps = 0;
    Display *d = XOpenDisplay(NULL);
    XClassHint hint = { "deviceswitch", "LayeredWindowDS" };
    Window w;
    Atom posted;
    XEvent e;

    if (!strcmp(command, "on"))
        lParam = 1;
    else if (!strcmp(command, "sync"))
        msg = 0xBF2, lParam = 2;
    else if (!strcmp(command, "suspend"))
        msg = 0x218, wParam = 4;
    else if (!strcmp(command, "resume"))
        msg = 0x218, wParam = 7;
    else if (strcmp(command, "off")) {
        fprintf(stderr, "usage: deviceswitch on|off|sync|suspend|resume\n");
        return 2;
    }
    if (!d) {
        fprintf(stderr, "no X display\n");
        return 1;
    }
    /* the program may still be starting, and Mono replaces the form's first window: wait for one that stays */
    for (i = 0; i < 50; i++) {
        long found = FindWindow(NULL, "GPSSWITCH");
        if (found && found == gps)
            break;
        gps = found;
        usleep(200000);
    }
    if (!gps) {
        fprintf(stderr, "no GPSSWITCH window\n");
        return 1;
    }
    /* made once the program has started, so that only the answer to this message comes to it */
    w = XCreateSimpleWindow(d, DefaultRootWindow(d), 0, 0, 1, 1, 0, 0, 0);
    XStoreName(d, w, "DeviceSwitch");
    XSetClassHint(d, w, &hint);
    XSync(d, False);
    posted = XInternAtom(d, "_SWF_PostMessageAtom", False);
    PostMessage(gps, msg, wParam, lParam);

    for (i = 0; i < 30; i++) {
        while (XPending(d)) {
            XNextEvent(d, &e);
            if (e.type == ClientMessage && e.xclient.message_type == posted && e.xclient.data.l[1] == 0xBF2) {
                printf("WM_GPS_SYNC %ld %ld\n", e.xclient.data.l[2], e.xclient.data.l[3]);
                return 0;
            }
        }
        usleep(100000);
    }
    printf("no WM_GPS_SYNC\n");
    return 0;
}
