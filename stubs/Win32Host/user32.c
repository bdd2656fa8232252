/*
 * Stands in for user32.dll (part of libawarewin32.so): the functions the project's code calls.
 * An icon handle is a libgdiplus bitmap (see shell32.c), so DestroyIcon disposes of that bitmap.
 * Mono draws the scroll bars of its controls itself: ShowScrollBar has no native bar to show or hide.
 * Nor are there native controls to receive a message: SendMessage answers as a control does to a
 * message it takes no action on (CB_SETEXTENDEDUI returns CB_OKAY, that is 0; a query such as
 * LVM_GETSUBITEMRECT fails with 0).
 */
#include <dlfcn.h>
#include <stddef.h>
#include "win32host.h"

typedef int (*DisposeImage)(void *image);

BOOL DestroyIcon(void *icon)
{
    void *library = dlopen("libgdiplus.so.0", RTLD_LAZY);
    DisposeImage dispose = library == NULL ? NULL : (DisposeImage)dlsym(library, "GdipDisposeImage");
    return icon != NULL && dispose != NULL && dispose(icon) == 0;
}

BOOL ShowScrollBar(void *window, int bar, BOOL show)
{
    (void)bar;
    (void)show;
    return window != NULL;
}

intptr_t SendMessage(void *window, uint32_t message, intptr_t wparam, intptr_t lparam)
{
    (void)window;
    (void)message;
    (void)wparam;
    (void)lparam;
    return 0;
}
