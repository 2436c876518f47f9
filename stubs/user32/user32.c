/*
 * Stand-in for Windows' user32.dll: only SetCursorPos, moving the X pointer on the root window.
 * Built as libuser32.so beside the program, where Mono resolves DllImport("user32.dll") to it.
 */
#include <X11/Xlib.h>

int SetCursorPos(int x, int y)
{
    Display *display = XOpenDisplay(NULL);
    if (display == NULL)
        return 0;
    XWarpPointer(display, None, DefaultRootWindow(display), 0, 0, 0, 0, x, y);
    XCloseDisplay(display);
    return 1;
}
