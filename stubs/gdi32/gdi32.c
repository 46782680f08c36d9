/* Stand-in for Windows' gdi32.dll, of which JustForm calls only GetDeviceCaps. Mono maps gdi32.dll
   to libgdiplus, which has no GetDeviceCaps; the demo's exe.config maps it to this library
   instead. It answers the screen sizes from the X display: HORZSIZE and VERTSIZE in millimetres,
   HORZRES and VERTRES in pixels; the device context is not looked at. */
#include <X11/Xlib.h>

#define HORZSIZE 4
#define VERTSIZE 6
#define HORZRES 8
#define VERTRES 10

int GetDeviceCaps(void *hdc, int index)
{
	static Display *display;
	int screen;

	if (display == NULL)
		display = XOpenDisplay(NULL);
	if (display == NULL)
		return 0;
	screen = DefaultScreen(display);
	switch (index) {
	case HORZSIZE: return DisplayWidthMM(display, screen);
	case VERTSIZE: return DisplayHeightMM(display, screen);
	case HORZRES: return DisplayWidth(display, screen);
	case VERTRES: return DisplayHeight(display, screen);
	}
	return 0;
}
