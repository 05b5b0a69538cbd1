/* Stand-in for the two kernel32 functions QueryPerfCounter calls, which Mono lacks on this machine:
   a monotonic clock counted in nanoseconds. MediaManager.exe.config maps KERNEL32 / Kernel32.dll here. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}
