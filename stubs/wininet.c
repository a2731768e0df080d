/* Stand-in for Windows' wininet.dll, built into libwininet.so: only InternetGetConnectedState,
   which Perfect.Service.Internet calls. It answers the way wininet does for a local network:
   connected when an interface other than loopback is up and running. */
#include <stddef.h>
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x02
#define INTERNET_CONNECTION_OFFLINE 0x20

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *item;
    int connected = 0;
    (void)reserved;
    if (getifaddrs(&list) == 0)
    {
        for (item = list; item != NULL; item = item->ifa_next)
        {
            unsigned int state = item->ifa_flags;
            if ((state & IFF_UP) && (state & IFF_RUNNING) && !(state & IFF_LOOPBACK))
                connected = 1;
        }
        freeifaddrs(list);
    }
    if (flags != NULL)
        *flags = connected ? INTERNET_CONNECTION_LAN : INTERNET_CONNECTION_OFFLINE;
    return connected;
}
