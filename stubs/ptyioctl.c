/* Stands in for the modem lines of a real serial port: loaded with LD_PRELOAD, it makes ioctl()
 * report success for the modem line requests (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) that a
 * pseudo-terminal refuses with ENOTTY, so Mono's SerialPort.Open() works on the simulator's
 * pseudo-terminals. Every other request, and every other answer, is the real ioctl()'s. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return rc;
}
