/* Stand-in for a serial port's modem-control lines (DTR, RTS, ...), for the scale's pty pair: a pty has none, and
 * Mono's SerialPort reads and sets them (TIOCMGET, TIOCMSET) whenever it opens a port, so on a pty the open fails
 * with ENOTTY. Preloaded into the test run (LD_PRELOAD), this answers those two requests on such a device as a port
 * whose lines all read low and take any setting; every other call goes to the real ioctl unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)argument = 0;
        return 0;
    }
    return result;
}
