/* Stand-in for the Windows user32.dll window calls that DalraDor.SetWindowTitle makes.
   There is no window on this machine: FindWindow answers one fixed handle and SetWindowText
   keeps the last title (UTF-16, as CharSet.Unicode passes it). */
#include <stdint.h>

static uint16_t window_title[512];

void *FindWindowW(const uint16_t *className, const uint16_t *windowName)
{
	(void)className;
	(void)windowName;
	return (void *)1;
}

void *FindWindow(const uint16_t *className, const uint16_t *windowName)
{
	return FindWindowW(className, windowName);
}

int SetWindowTextW(void *hwnd, const uint16_t *text)
{
	int i = 0;
	if (hwnd == 0 || text == 0)
		return 0;
	for (; text[i] != 0 && i < 511; i++)
		window_title[i] = text[i];
	window_title[i] = 0;
	return 1;
}

int SetWindowText(void *hwnd, const uint16_t *text)
{
	return SetWindowTextW(hwnd, text);
}
