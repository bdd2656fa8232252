/*
 * Shared by the sources of libawarewin32.so, the stand-in for the Windows system libraries under Mono
 * (one source file per Windows library; <dllmap> entries map the Windows names to this library).
 * Windows types as the callers pass them: WCHAR strings are UTF-16, BOOL is a 32-bit int.
 */
#ifndef WIN32HOST_H
#define WIN32HOST_H

#include <stddef.h>
#include <stdint.h>

typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef int32_t BOOL;

/* kernel32.c */
void SetLastError(DWORD error);
void *GlobalFree(void *memory);
int lstrlenW(const WCHAR *text);
size_t GlobalSize(void *memory);

/* user32.c */
BOOL DestroyIcon(void *icon);
BOOL ShowScrollBar(void *window, int bar, BOOL show);
intptr_t SendMessage(void *window, uint32_t message, intptr_t wparam, intptr_t lparam);

#endif
