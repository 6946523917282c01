/* Stand-in for the kernel32.dll functions the programs import, built with gcc off Windows. */
#include <stdio.h>

/* The debugger output goes to stderr. */
void OutputDebugString(const char *text)
{
    fprintf(stderr, "%s\n", text ? text : "");
}

/* Mono finds the stand-ins next to the exe, so the search path needs no change. */
int SetDllDirectory(const char *path)
{
    (void)path;
    return 1;
}
