/* Stand-in for GiftBoxServiceAgent.dll, the native agent that speaks to the device service.
   It keeps its device state in a text file named by the environment variable
   GIFTBOX_AGENT_STATE, read on every call:
     status <id> <value>   RpcGetNBDeviceStatusFunc gives dwResult = value, result = value != 0
     device <deviceID>     RpcDeviceIdExistFunc finds the device
   RpcAgentRequestFunc appends "request <cmd> <bytes in hex>" to that file. The index and
   signature checks trust nothing, as the maker's keys are not here. Trace output goes to stderr. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "utf16.h"

static FILE *open_state(const char *mode)
{
    const char *path = getenv("GIFTBOX_AGENT_STATE");
    return path ? fopen(path, mode) : NULL;
}

void *InitializeFunc(void)
{
    return malloc(1);
}

int64_t CloseRpcFunc(void *client)
{
    free(client);
    return 0;
}

int RpcGetNBDeviceStatusFunc(void *client, uint32_t id, uint32_t *dwResult, int *result)
{
    FILE *f = open_state("r");
    char line[512];
    unsigned long listed, value;

    if (!f)
        return 0;
    *result = 0;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "status %lu %lu", &listed, &value) == 2 && listed == id) {
            *dwResult = (uint32_t)value;
            *result = value != 0;
            break;
        }
    }
    fclose(f);
    return 1;
}

int RpcDeviceIdExistFunc(void *client, const uint16_t *deviceID, int *result)
{
    FILE *f = open_state("r");
    char id[512], line[600];

    if (!f)
        return 0;
    utf16_to_utf8(deviceID, -1, id, sizeof id);
    *result = 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, "device ", 7) == 0 && strcmp(line + 7, id) == 0)
            *result = 1;
    }
    fclose(f);
    return 1;
}

int RpcAgentRequestFunc(void *client, int cmd, int32_t len, const unsigned char *buf, uint32_t *result)
{
    FILE *f = open_state("a");

    if (!f)
        return 0;
    fprintf(f, "request %d ", cmd);
    for (int32_t i = 0; i < len; i++)
        fprintf(f, "%02x", buf[i]);
    fputc('\n', f);
    fclose(f);
    *result = 0;
    return 1;
}

int BRIVERIAIndexFileVerification(const uint16_t *index_file_path)
{
    return 0;
}

int BRIVERIASigVerification(const unsigned char *sig, int32_t sig_len, const unsigned char *hash, int32_t hash_len, int32_t mode)
{
    return 0;
}

static void trace(const char *mark, int32_t len, const uint16_t *msg)
{
    char text[16 * 1024];

    utf16_to_utf8(msg, len / 2, text, sizeof text);
    fprintf(stderr, "%s%s\n", mark, text);
}

void TraceOutput(int32_t len, const uint16_t *msg)
{
    trace("", len, msg);
}

void TraceOutputCritical(int32_t len, const uint16_t *msg)
{
    trace("[critical] ", len, msg);
}
