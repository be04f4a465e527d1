/* Stand-in for kernel32's GetPrivateProfileString: reads the INI file at the path it is given,
   as given (a Windows path is taken as a file of that literal name). Section and key match
   without regard to case; the default is copied when the key is absent. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

#include "utf16.h"

static char *trim(char *s)
{
    char *end = s + strlen(s);
    while (isspace((unsigned char)*s))
        s++;
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = 0;
    return s;
}

int GetPrivateProfileString(const uint16_t *section, const uint16_t *key, const uint16_t *def, uint16_t *retval, int size, const uint16_t *path)
{
    char want_section[256], want_key[256], file[1024], line[2048], found[2048];
    int in_section = 0, have = 0;
    FILE *f;

    utf16_to_utf8(section, -1, want_section, sizeof want_section);
    utf16_to_utf8(key, -1, want_key, sizeof want_key);
    utf16_to_utf8(path, -1, file, sizeof file);
    found[0] = 0;
    if (def)
        utf16_to_utf8(def, -1, found, sizeof found);

    if ((f = fopen(file, "r")) != NULL) {
        while (!have && fgets(line, sizeof line, f)) {
            char *s = trim(line), *eq;
            if (*s == '[') {
                char *close = strchr(s, ']');
                if (close)
                    *close = 0;
                in_section = strcasecmp(trim(s + 1), want_section) == 0;
            } else if (in_section && (eq = strchr(s, '=')) != NULL) {
                *eq = 0;
                if (strcasecmp(trim(s), want_key) == 0) {
                    strcpy(found, trim(eq + 1));
                    have = 1;
                }
            }
        }
        fclose(f);
    }
    return utf8_to_utf16(found, retval, size);
}
