/* device.h: what the projector and media-processor stand-ins share (README, "Native stand-ins"); not the maker's
 * code. A simulated device answers at the address it is set up with; its MAC address and serial number are made
 * from that address, so every search and set-up of one address meets the same device. Its commands keep the value
 * set last sent for each function and command name: the device has every command, and each has one value set
 * (zero until one is sent). Header only, beside stub.h. */
#ifndef LORVIZA_NATIVE_DEVICE_H
#define LORVIZA_NATIVE_DEVICE_H

#include "stub.h"
#include "iia_types.h"

#define SIM_MANUFACTURER "Simulated"
#define SIM_MODEL_NAME "SIMULATED"
#define SIM_WIDTH 1920
#define SIM_HEIGHT 1200

/* The four bytes of a dotted address, in address order (0.0.0.0 when it is none). */
static inline void sim_address(const char *ip, uint8_t out[4])
{
    unsigned a = 0, b = 0, c = 0, d = 0;
    if (ip == NULL || sscanf(ip, "%u.%u.%u.%u", &a, &b, &c, &d) != 4) a = b = c = d = 0;
    out[0] = (uint8_t)a; out[1] = (uint8_t)b; out[2] = (uint8_t)c; out[3] = (uint8_t)d;
}

/* A locally administered MAC address holding the device's IPv4 address. */
static inline void sim_mac(const char *ip, uint8_t mac[6])
{
    mac[0] = 0x02;
    mac[1] = 0x00;
    sim_address(ip, mac + 2);
}

static inline void sim_mac_text(const char *ip, char *out, size_t cap)
{
    uint8_t m[6];
    sim_mac(ip, m);
    snprintf(out, cap, "%02x%02x%02x%02x%02x%02x", m[0], m[1], m[2], m[3], m[4], m[5]);
}

static inline void sim_serial(const char *ip, char *out, size_t cap)
{
    uint8_t a[4];
    sim_address(ip, a);
    snprintf(out, cap, "SIM%02X%02X%02X%02X", a[0], a[1], a[2], a[3]);
}

/* The device information of the simulated device at ip: the name given, or one made from the address. */
static inline void sim_device_info(VisualDeviceInfo *info, const char *ip, uint32_t port, const char *name)
{
    memset(info, 0, sizeof *info);
    info->portNo = port;
    stub_strcpy(info->szIpAddress, sizeof info->szIpAddress, ip);
    stub_strcpy(info->szManufacturerName, sizeof info->szManufacturerName, SIM_MANUFACTURER);
    stub_strcpy(info->szModelName, sizeof info->szModelName, SIM_MODEL_NAME);
    sim_serial(ip, info->szSerialNo, sizeof info->szSerialNo);
    snprintf(info->szDeviceGUID, sizeof info->szDeviceGUID, "%s", info->szSerialNo);
    if (name != NULL && *name) stub_strcpy(info->szNickname, sizeof info->szNickname, name);
    else snprintf(info->szNickname, sizeof info->szNickname, "SIM %s", ip ? ip : "");
}

/* What a projector (or an FMP output's projector) holds about itself, under the keys GetPjDeviceInfo reads. */
static inline void sim_projector(void *pj, const VisualDeviceInfo *info, const RmiaModelInfo *model, const RmiaPjSetting *setting)
{
    RmiaModelInfo m = { { 0 } };
    RmiaPjSetting s = { { 0 } };
    if (model != NULL) m = *model;
    if (setting != NULL) s = *setting;
    if (m.FrameResolution.Width <= 0 || m.FrameResolution.Height <= 0) {
        m.FrameResolution.Width = SIM_WIDTH;
        m.FrameResolution.Height = SIM_HEIGHT;
    }
    if (s.PjResolution.Width <= 0 || s.PjResolution.Height <= 0) s.PjResolution = m.FrameResolution;
    if (!m.szModelCode[0]) stub_strcpy(m.szModelCode, sizeof m.szModelCode, info->szModelName);
    stub_set(pj, "DeviceInfo", info, sizeof *info);
    stub_set(pj, "ModelInfo", &m, sizeof m);
    stub_set(pj, "PjSetting", &s, sizeof s);
}

static inline void cmd_key(char *key, size_t cap, const char *func, const char *cmd)
{
    snprintf(key, cap, "Cmd/%s/%s", func ? func : "", cmd ? cmd : "");
}

static inline void cmd_set(void *dev, const char *func, const char *cmd, const IIAPjCmdValueSet *valueSet)
{
    char key[320];
    cmd_key(key, sizeof key, func, cmd);
    if (valueSet != NULL) stub_set(dev, key, valueSet, sizeof *valueSet);
}

static inline void cmd_get(void *dev, const char *func, const char *cmd, IIAPjCmdValueSet *valueSet)
{
    char key[320];
    cmd_key(key, sizeof key, func, cmd);
    if (valueSet != NULL) stub_get(dev, key, valueSet, sizeof *valueSet);
}

static inline void cmd_set_int(void *dev, const char *func, const char *cmd, int64_t value)
{
    IIAPjCmdValueSet v = { 0 };
    v.valueIdx = (int32_t)value;
    snprintf(v.qValue, sizeof v.qValue, "%lld", (long long)value);
    cmd_set(dev, func, cmd, &v);
}

static inline void cmd_set_text(void *dev, const char *func, const char *cmd, const char *text)
{
    IIAPjCmdValueSet v = { 0 };
    stub_strcpy(v.valueName, sizeof v.valueName, text);
    stub_strcpy(v.qValue, sizeof v.qValue, text);
    cmd_set(dev, func, cmd, &v);
}

/* The value sets a command offers: the one it has. */
static inline void cmd_list(void *dev, const char *func, const char *cmd, uint32_t cap, IIAPjCmdValueSet *list, uint32_t *avail)
{
    if (list != NULL && cap > 0) cmd_get(dev, func, cmd, list);
    if (avail != NULL) *avail = 1;
}

/* A command's parameter text into the callers' 128-byte buffer: the value sent last, or for the identity
 * queries the device's own MAC address, model, name and serial number. Returns 0. */
#define CMD_PARAM_CAP 128
static inline int32_t cmd_param(void *dev, const char *func, const char *cmd, uint8_t *out, int32_t *length)
{
    IIAPjCmdValueSet v;
    VisualDeviceInfo info;
    char text[CMD_PARAM_CAP] = "";
    cmd_get(dev, func, cmd, &v);
    stub_get(dev, "DeviceInfo", &info, sizeof info);
    if (v.qValue[0]) stub_strcpy(text, sizeof text, v.qValue);
    else if (cmd == NULL) text[0] = '\0';
    else if (strcmp(cmd, "MAC ADDRESS") == 0) sim_mac_text(info.szIpAddress, text, sizeof text);
    else if (strcmp(cmd, "MODEL NAME") == 0) stub_strcpy(text, sizeof text, info.szModelName);
    else if (strcmp(cmd, "PROJECTOR NAME SETTING") == 0) stub_strcpy(text, sizeof text, info.szNickname);
    else if (strcmp(cmd, "SERIAL NUMBER") == 0) stub_strcpy(text, sizeof text, info.szSerialNo);
    int32_t n = (int32_t)strlen(text);
    if (out != NULL) memcpy(out, text, (size_t)n);
    if (length != NULL) *length = n;
    return 0;
}

/* The result a device gives to a request it carried out. */
static inline void sim_result_ok(ResResult *result)
{
    if (result == NULL) return;
    memset(result, 0, sizeof *result);
    result->Result = 1;
    result->ResponseCode = 200;
    stub_strcpy(result->Result_cd, sizeof result->Result_cd, "true");
}

/* The bytes of a file (NULL when it can't be read); *size receives their number. */
static inline uint8_t *sim_read_file(const char *path, uint32_t *size)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    *size = 0;
    if (f == NULL) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    uint8_t *data = (uint8_t *)malloc(n > 0 ? (size_t)n : 1);
    *size = n > 0 ? (uint32_t)fread(data, 1, (size_t)n, f) : 0;
    fclose(f);
    return data;
}

#endif
