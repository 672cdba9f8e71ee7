/* Stand-in for kernel32's LoadLibrary on Linux, where Mono finds this file as libkernel32.so
   for DllImport("kernel32"): takes the UTF-16 path, turns it into UTF-8 and opens it with dlopen. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

void *LoadLibrary(const uint16_t *path)
{
    size_t n = 0;
    while (path[n]) n++;
    char *utf8 = malloc(n * 3 + 1), *out = utf8;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = path[i];
        if (c >= 0xD800 && c < 0xDC00 && path[i + 1] >= 0xDC00 && path[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00);
        if (c < 0x80) *out++ = c;
        else if (c < 0x800) { *out++ = 0xC0 | c >> 6; *out++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *out++ = 0xE0 | c >> 12; *out++ = 0x80 | (c >> 6 & 0x3F); *out++ = 0x80 | (c & 0x3F); }
        else { *out++ = 0xF0 | c >> 18; *out++ = 0x80 | (c >> 12 & 0x3F); *out++ = 0x80 | (c >> 6 & 0x3F); *out++ = 0x80 | (c & 0x3F); }
    }
    *out = 0;
    void *handle = dlopen(utf8, RTLD_NOW | RTLD_GLOBAL);
    free(utf8);
    return handle;
}
