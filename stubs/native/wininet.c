/* Stand-in for wininet's InternetGetConnectedState: connected through the LAN when an
   interface other than loopback is up and running. */
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *description, int reserved)
{
    struct ifaddrs *list, *i;
    int connected = 0;

    if (getifaddrs(&list) == 0) {
        for (i = list; i; i = i->ifa_next) {
            if ((i->ifa_flags & (IFF_UP | IFF_RUNNING)) == (IFF_UP | IFF_RUNNING) && !(i->ifa_flags & IFF_LOOPBACK))
                connected = 1;
        }
        freeifaddrs(list);
    }
    *description = connected ? INTERNET_CONNECTION_LAN : 0;
    return connected;
}
