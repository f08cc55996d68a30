/*
 * Stand-in for SendARP of Windows' iphlpapi.dll, which GC100.Populate calls to read a unit's MAC.
 * stubs/run builds it into libiphlpapi.so, which mono loads for "iphlpapi.dll".
 *
 * For a destination address it gives the hardware address of the local interface that holds it,
 * else the kernel's neighbour entry for it (/proc/net/arp), else a non-zero error.
 */
#include <arpa/inet.h>
#include <ifaddrs.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define ERROR_BAD_NET_NAME 67
#define ERROR_INVALID_PARAMETER 87

static int parse_mac(const char *text, unsigned char *mac)
{
    unsigned int b[6];
    if (sscanf(text, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6)
        return 0;
    for (int i = 0; i < 6; i++)
        mac[i] = (unsigned char)b[i];
    return 1;
}

static int local_interface_mac(struct in_addr dest, unsigned char *mac)
{
    struct ifaddrs *all, *ifa;
    int found = 0;
    if (getifaddrs(&all) != 0)
        return 0;
    for (ifa = all; ifa != NULL && !found; ifa = ifa->ifa_next) {
        if (ifa->ifa_addr == NULL || ifa->ifa_addr->sa_family != AF_INET)
            continue;
        if (((struct sockaddr_in *)ifa->ifa_addr)->sin_addr.s_addr != dest.s_addr)
            continue;
        char path[300], text[64] = "";
        snprintf(path, sizeof path, "/sys/class/net/%s/address", ifa->ifa_name);
        FILE *f = fopen(path, "r");
        if (f != NULL) {
            found = fgets(text, sizeof text, f) != NULL && parse_mac(text, mac);
            fclose(f);
        }
    }
    freeifaddrs(all);
    return found;
}

static int neighbour_mac(struct in_addr dest, unsigned char *mac)
{
    char line[256], ip[64], hw[64];
    int found = 0;
    FILE *f = fopen("/proc/net/arp", "r");
    if (f == NULL)
        return 0;
    while (!found && fgets(line, sizeof line, f) != NULL) {
        struct in_addr entry;
        if (sscanf(line, "%63s %*s %*s %63s", ip, hw) == 2 && inet_pton(AF_INET, ip, &entry) == 1
            && entry.s_addr == dest.s_addr && strcmp(hw, "00:00:00:00:00:00") != 0)
            found = parse_mac(hw, mac);
    }
    fclose(f);
    return found;
}

/* destIp holds the address bytes in network order, as the caller reads them into an int. */
int SendARP(int32_t destIp, int32_t srcIp, unsigned char *macAddr, uint32_t *physicalAddrLen)
{
    unsigned char mac[6];
    struct in_addr dest;
    (void)srcIp;
    if (macAddr == NULL || physicalAddrLen == NULL || *physicalAddrLen < 6)
        return ERROR_INVALID_PARAMETER;
    dest.s_addr = (uint32_t)destIp;
    if (!local_interface_mac(dest, mac) && !neighbour_mac(dest, mac))
        return ERROR_BAD_NET_NAME;
    memcpy(macAddr, mac, 6);
    *physicalAddrLen = 6;
    return 0;
}
