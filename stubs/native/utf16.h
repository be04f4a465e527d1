/* Stand-in helper: UTF-16 <-> UTF-8 conversion for the native stand-ins of Windows DLLs. */
#ifndef GIFTBOX_STUB_UTF16_H
#define GIFTBOX_STUB_UTF16_H

#include <stddef.h>
#include <stdint.h>

/* Converts count UTF-16 units (or up to the terminating zero when count < 0) into a
   NUL-terminated UTF-8 string of at most size bytes. */
static inline void utf16_to_utf8(const uint16_t *in, long count, char *out, size_t size)
{
    size_t n = 0;
    for (long i = 0; (count < 0 ? in[i] != 0 : i < count); i++) {
        uint32_t c = in[i];
        if (c >= 0xD800 && c < 0xDC00 && (count < 0 || i + 1 < count) && in[i + 1] >= 0xDC00 && in[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (in[++i] - 0xDC00);
        char buf[4];
        size_t len;
        if (c < 0x80) { buf[0] = (char)c; len = 1; }
        else if (c < 0x800) { buf[0] = (char)(0xC0 | c >> 6); buf[1] = (char)(0x80 | (c & 0x3F)); len = 2; }
        else if (c < 0x10000) { buf[0] = (char)(0xE0 | c >> 12); buf[1] = (char)(0x80 | (c >> 6 & 0x3F)); buf[2] = (char)(0x80 | (c & 0x3F)); len = 3; }
        else { buf[0] = (char)(0xF0 | c >> 18); buf[1] = (char)(0x80 | (c >> 12 & 0x3F)); buf[2] = (char)(0x80 | (c >> 6 & 0x3F)); buf[3] = (char)(0x80 | (c & 0x3F)); len = 4; }
        if (n + len >= size)
            break;
        for (size_t k = 0; k < len; k++)
            out[n++] = buf[k];
    }
    out[n] = 0;
}

/* Converts a NUL-terminated UTF-8 string into at most size - 1 UTF-16 units and a zero;
   returns the number of units written before the zero. */
static inline int utf8_to_utf16(const char *in, uint16_t *out, int size)
{
    const unsigned char *s = (const unsigned char *)in;
    int n = 0;
    while (*s && size > 0) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        for (; more > 0 && (*s & 0xC0) == 0x80; more--)
            c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000) {
            if (n + 2 > size - 1)
                break;
            c -= 0x10000;
            out[n++] = (uint16_t)(0xD800 + (c >> 10));
            out[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else {
            if (n + 1 > size - 1)
                break;
            out[n++] = (uint16_t)c;
        }
    }
    if (size > 0)
        out[n] = 0;
    return n;
}

#endif
