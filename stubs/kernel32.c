/* Stand-in for Windows' kernel32.dll under .NET on Linux: ThreadMonitor.GetCurrentThreadId,
   the calling thread's native id (gettid). The tests project builds it as libkernel32.dll.so. */
#define _GNU_SOURCE
#include <unistd.h>

int GetCurrentThreadId(void)
{
    return gettid();
}
