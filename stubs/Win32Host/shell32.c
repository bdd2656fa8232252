/*
 * Stands in for shell32.dll (part of libawarewin32.so): the functions the project's code calls.
 * Under Mono an icon handle is a libgdiplus bitmap (System.Drawing's Icon.FromHandle clones it),
 * so SHGetFileInfo makes the icon of a file type as such a bitmap: a plain page with a folded
 * corner, the same for every type, since this machine keeps no icons for file types.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>
#include "win32host.h"

#define SHGFI_ICON 0x100
#define SHGFI_SMALLICON 0x1
#define PIXEL_FORMAT_32BPP_ARGB 0x26200A

typedef struct {
    void *icon;
    int32_t iconIndex;
    int32_t attributes;
    char displayName[260];
    char typeName[80];
} SHFILEINFO;

typedef int (*CreateBitmapFromScan0)(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
typedef int (*CloneImage)(void *image, void **clone);
typedef int (*DisposeImage)(void *image);

static void *gdiplus(const char *name)
{
    void *library = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_NOLOAD);
    if (library == NULL)
        library = dlopen("libgdiplus.so.0", RTLD_LAZY);
    return library == NULL ? NULL : dlsym(library, name);
}

/* Draws the page into 32-bit ARGB pixels. */
static void draw_page(uint32_t *pixels, int size)
{
    int left = size / 8, right = size - size / 8 - 1, top = 0, bottom = size - 1, fold = size / 4;
    for (int y = 0; y < size; y++)
        for (int x = 0; x < size; x++) {
            uint32_t colour = 0;
            int inside = x >= left && x <= right && y >= top && y <= bottom && x - (right - fold) <= y;
            if (inside)
                colour = (x == left || x == right || y == top || y == bottom || x - (right - fold) == y)
                    ? 0xFF808080 : 0xFFFFFFFF;
            pixels[y * size + x] = colour;
        }
}

/* Fills in the icon and the type name of a file type; returns non-zero on success. */
intptr_t SHGetFileInfo(const char *path, DWORD attributes, SHFILEINFO *info, int size, DWORD flags)
{
    CreateBitmapFromScan0 create = (CreateBitmapFromScan0)gdiplus("GdipCreateBitmapFromScan0");
    CloneImage clone = (CloneImage)gdiplus("GdipCloneImage");
    int side = (flags & SHGFI_SMALLICON) ? 16 : 32;
    uint32_t pixels[32 * 32];
    void *drawn = NULL;
    const char *extension;

    (void)attributes;
    if (info == NULL || size < (int)sizeof(SHFILEINFO) || create == NULL || clone == NULL)
        return 0;
    memset(info, 0, sizeof(SHFILEINFO));
    extension = path == NULL ? NULL : strrchr(path, '.');
    strncpy(info->displayName, path == NULL ? "" : path, sizeof(info->displayName) - 1);
    strncpy(info->typeName, extension == NULL ? "File" : extension + 1, sizeof(info->typeName) - 1);
    if (flags & SHGFI_ICON) {
        draw_page(pixels, side);
        /* the bitmap must own its pixels: clone the one drawn over the local buffer */
        if (create(side, side, side * 4, PIXEL_FORMAT_32BPP_ARGB, (uint8_t *)pixels, &drawn) != 0)
            return 0;
        clone(drawn, &info->icon);
        ((DisposeImage)gdiplus("GdipDisposeImage"))(drawn);
        if (info->icon == NULL)
            return 0;
    }
    return 1;
}
