/*
 * Stands in for kernel32.dll (part of libawarewin32.so): the functions the project's code calls.
 * Memory handed out by the other stand-ins comes from malloc, so GlobalFree gives it back with free.
 * GlobalSize answers the size of such a block, which may be larger than was asked for, as on Windows.
 * The last error lives in errno, where Mono reads it for a DllImport with SetLastError = true.
 */
#include <errno.h>
#include <malloc.h>
#include <stdlib.h>
#include "win32host.h"

void SetLastError(DWORD error)
{
    errno = (int)error;
}

/* Returns NULL on success, as Windows does. */
void *GlobalFree(void *memory)
{
    free(memory);
    return NULL;
}

int lstrlenW(const WCHAR *text)
{
    int length = 0;
    if (text == NULL)
        return 0;
    while (text[length] != 0)
        length++;
    return length;
}

/* The size of a block from Marshal.AllocHGlobal / StringToHGlobalAnsi, which Mono takes from malloc. */
size_t GlobalSize(void *memory)
{
    return memory == NULL ? 0 : malloc_usable_size(memory);
}
