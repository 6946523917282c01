/* Stand-in for cs.dll (the base software's connection-string store), built with gcc off Windows.
 * GetData2(name, buffer) copies into the buffer (10240 bytes, UTF-8) the value <name> of the
 * registry key HKLM\SOFTWARE\DRAREREX\Intellect\DB as Mono keeps it: the file
 * $MONO_REGISTRY_PATH/LocalMachine/software/drarerex/intellect/db/values.xml (default
 * /etc/mono/registry). The buffer is left empty when there is no such value. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define BUFFER_SIZE 10240

/* Replaces XML entities in place. */
static void xml_unescape(char *s)
{
    static const char *names[] = { "&amp;", "&lt;", "&gt;", "&quot;", "&apos;" };
    static const char chars[] = { '&', '<', '>', '"', '\'' };
    char *r = s, *w = s;
    while (*r) {
        int done = 0;
        if (*r == '&') {
            for (int i = 0; i < 5 && !done; i++)
                if (strncmp(r, names[i], strlen(names[i])) == 0) {
                    *w++ = chars[i];
                    r += strlen(names[i]);
                    done = 1;
                }
            if (!done && r[1] == '#') {
                char *end;
                long code = r[2] == 'x' ? strtol(r + 3, &end, 16) : strtol(r + 2, &end, 10);
                if (*end == ';') {
                    if (code < 0x80) *w++ = (char)code;
                    else if (code < 0x800) { *w++ = 0xC0 | (code >> 6); *w++ = 0x80 | (code & 63); }
                    else { *w++ = 0xE0 | (code >> 12); *w++ = 0x80 | ((code >> 6) & 63); *w++ = 0x80 | (code & 63); }
                    r = end + 1;
                    done = 1;
                }
            }
        }
        if (!done)
            *w++ = *r++;
    }
    *w = 0;
}

void GetData2(const char *name, char *buffer)
{
    const char *root = getenv("MONO_REGISTRY_PATH");
    char path[4096], *text, *p;
    buffer[0] = 0;
    snprintf(path, sizeof path, "%s/LocalMachine/software/drarerex/intellect/db/values.xml",
             root && *root ? root : "/etc/mono/registry");
    FILE *f = fopen(path, "rb");
    if (!f)
        return;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(size + 1);
    text[fread(text, 1, size, f)] = 0;
    fclose(f);

    size_t nlen = strlen(name);
    for (p = strstr(text, "<value name=\""); p; p = strstr(p + 1, "<value name=\"")) {
        char *attr = p + 13;
        if (strncmp(attr, name, nlen) != 0 || attr[nlen] != '"')
            continue;
        char *start = strchr(attr + nlen, '>');
        if (!start || start[-1] == '/')
            break;
        char *end = strstr(++start, "</value>");
        if (!end)
            break;
        *end = 0;
        xml_unescape(start);
        strncpy(buffer, start, BUFFER_SIZE - 1);
        buffer[BUFFER_SIZE - 1] = 0;
        break;
    }
    free(text);
}
