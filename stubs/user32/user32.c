/* Stand-in for the Windows user32.dll window calls that DalraDor.SetWindowTitle makes.
   There is no window on this machine: FindWindow answers one fixed handle and SetWindowText
   succeeds for it with nothing to show the title on. */
#include <stdint.h>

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
	return hwnd != 0 && text != 0;
}

int SetWindowText(void *hwnd, const uint16_t *text)
{
	return SetWindowTextW(hwnd, text);
}
