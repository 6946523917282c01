/* Stand-in for rpcrt4.dll's UuidCreateSequential, built with gcc off Windows: a version 1 UUID
 * (60-bit count of 100 ns since 1582-10-15, a clock sequence and a node fixed per process), laid
 * out as Windows' GUID structure, so that ids made one after another grow. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

int UuidCreateSequential(unsigned char *guid)
{
    static uint64_t last;
    static uint16_t clock_seq;
    static unsigned char node[6];
    static int ready;
    struct timespec ts;

    if (!ready) {
        srand((unsigned)time(NULL) ^ (unsigned)getpid());
        clock_seq = (uint16_t)(rand() & 0x3FFF);
        for (int i = 0; i < 6; i++)
            node[i] = (unsigned char)rand();
        node[0] |= 1; /* multicast bit: not a real network card address */
        ready = 1;
    }
    clock_gettime(CLOCK_REALTIME, &ts);
    uint64_t t = (uint64_t)ts.tv_sec * 10000000 + ts.tv_nsec / 100 + 0x01B21DD213814000ULL;
    if (t <= last)
        t = last + 1;
    last = t;

    uint32_t time_low = (uint32_t)t;
    uint16_t time_mid = (uint16_t)(t >> 32);
    uint16_t time_hi = (uint16_t)((t >> 48) & 0x0FFF) | 0x1000;
    memcpy(guid, &time_low, 4);     /* Data1..Data3 little-endian, as in the GUID structure */
    memcpy(guid + 4, &time_mid, 2);
    memcpy(guid + 6, &time_hi, 2);
    guid[8] = (unsigned char)(0x80 | (clock_seq >> 8));
    guid[9] = (unsigned char)clock_seq;
    memcpy(guid + 10, node, 6);
    return 0;
}
