/* Stand-in for CRYPTPWD.DLL (the base software's string encoding), built with gcc off Windows.
 * encrypts/decrypts take a BSTR by reference (as Mono marshals it: UTF-16LE, byte count in the
 * 4 bytes before the pointer) and replace it: each UTF-16 unit is XORed with a rolling key and
 * written as four hex digits; decrypts reverses that. decrypts(encrypts(x)) == x for any text. */
#include <stdint.h>
#include <stdlib.h>

typedef uint16_t wchar16;

static const wchar16 KEY[] = { 0x5A3C, 0x1F7E, 0x6B29, 0x0D44, 0x72A1 };
#define KEYLEN (sizeof(KEY) / sizeof(KEY[0]))

static uint32_t bstr_len(const wchar16 *s) { return s ? *(const uint32_t *)((const char *)s - 4) / 2 : 0; }

static wchar16 *bstr_alloc(uint32_t chars)
{
    char *block = malloc(4 + chars * 2 + 2);
    *(uint32_t *)block = chars * 2;
    wchar16 *s = (wchar16 *)(block + 4);
    s[chars] = 0;
    return s;
}

static void bstr_replace(wchar16 **ref, wchar16 *s)
{
    if (*ref)
        free((char *)*ref - 4);
    *ref = s;
}

static int hexval(wchar16 c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    return -1;
}

int encrypts(wchar16 **src)
{
    static const char HEX[] = "0123456789ABCDEF";
    uint32_t n = bstr_len(*src), i;
    wchar16 *out = bstr_alloc(n * 4);
    for (i = 0; i < n; i++) {
        wchar16 v = (*src)[i] ^ KEY[i % KEYLEN];
        out[i * 4] = HEX[(v >> 12) & 15];
        out[i * 4 + 1] = HEX[(v >> 8) & 15];
        out[i * 4 + 2] = HEX[(v >> 4) & 15];
        out[i * 4 + 3] = HEX[v & 15];
    }
    bstr_replace(src, out);
    return 0;
}

/* Returns 1 and leaves the string as it is when it is not in the encoded form. */
int decrypts(wchar16 **src)
{
    uint32_t n = bstr_len(*src), i, j;
    if (n % 4 != 0)
        return 1;
    for (i = 0; i < n; i++)
        if (hexval((*src)[i]) < 0)
            return 1;
    wchar16 *out = bstr_alloc(n / 4);
    for (i = 0; i < n / 4; i++) {
        wchar16 v = 0;
        for (j = 0; j < 4; j++)
            v = (wchar16)((v << 4) | hexval((*src)[i * 4 + j]));
        out[i] = v ^ KEY[i % KEYLEN];
    }
    bstr_replace(src, out);
    return 0;
}
