/* Stand-in for Windows CE's CoreDll: built into libCoreDll.so beside MesonCE.exe, where Mono finds
   it for "CoreDll.dll". MessageBeep rings the terminal bell. */
#include <stdio.h>

void MessageBeep(int code)
{
    (void)code;
    fputc('\a', stdout);
    fflush(stdout);
}
