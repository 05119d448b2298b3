/* device.h: what the projector and media-processor stand-ins share (README, "Native stand-ins"); not the maker's
 * code. A simulated device answers at the address it is set up with; its MAC address and serial number are made
 * from that address, so every search and set-up of one address meets the same device. Its commands keep the value
 * set last sent for each function and command name: the device has every command, and each has one value set
 * (zero until one is sent); a projector holds three value sets for each colour-matching command (the 3- and
 * 7-colour colours and the measured-mode data) but the 3-colour white. The commands with a choice (test pattern, input, colour modes) offer the list the device
 * holds, and a choice sent by its place is that entry. A virtual projector's resolution is its model's, from the
 * model data in the working folder's Sim\tdc\. Header only, beside stub.h. */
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

/* The value lists a device holds, by command name: entries parted by '|', each "name" or "name=code". The test
 * patterns are the names the program's pattern pages offer (the projector's also its own patterns; Focus has the
 * code 50 that the lens page sends for its pattern switch). */
#define SIM_PATTERNS "OFF|White|Black|Red|Green|Blue|Cyan|Magenta|Yellow|Window|Reversed Window|Color Bar V|Color Bar Side|16:9/4:3|Cross Hatch|Focus Red|Focus Green|Focus Blue|Focus Cyan|Focus Magenta|Focus Yellow"

static inline const char *sim_list_of(const char *cmd)
{
    static const char *const lists[][2] = {
        { "TEST PATTERN", SIM_PATTERNS "|CIRCLE|Focus=50|USER TEST PATTERN 1|USER TEST PATTERN 2|USER TEST PATTERN 3|USER TEST PATTERN 4" },
        { "INPUT SIGNAL", "HDMI1=HD1|HDMI2=HD2|DIGITAL LINK=DL1|DVI-D=DV1|SDI=SD1" },
        { "COLOR MATCHING", "OFF|3COLORS|7COLORS|MEASURED" },
        { "COLOR TEMPERATURE", "DEFAULT|USER1|USER2|DETAIL_SET|HIGH|LOW" },
    };
    for (size_t i = 0; cmd != NULL && i < sizeof lists / sizeof lists[0]; i++)
        if (strcmp(lists[i][0], cmd) == 0) return lists[i][1];
    return NULL;
}

/* Entry idx of a list into *v: valueIdx its place, qValue its code or else its place in two digits. Returns the
 * number of entries. */
static inline uint32_t sim_list_entry(const char *values, uint32_t idx, IIAPjCmdValueSet *v)
{
    uint32_t n = 0;
    for (const char *p = values; p != NULL; n++) {
        const char *end = strchr(p, '|');
        size_t len = end != NULL ? (size_t)(end - p) : strlen(p);
        if (n == idx && v != NULL) {
            char entry[128], *code;
            snprintf(entry, sizeof entry, "%.*s", (int)len, p);
            if ((code = strchr(entry, '=')) != NULL) *code++ = '\0';
            memset(v, 0, sizeof *v);
            v->valueIdx = (int32_t)idx;
            stub_strcpy(v->valueName, sizeof v->valueName, entry);
            if (code != NULL) stub_strcpy(v->qValue, sizeof v->qValue, code);
            else snprintf(v->qValue, sizeof v->qValue, "%02u", (unsigned)idx);
        }
        p = end ? end + 1 : NULL;
    }
    return n;
}

/* A list into the caller's cap entries; *avail receives its length. */
static inline void sim_list(const char *values, uint32_t cap, IIAPjCmdValueSet *list, uint32_t *avail)
{
    uint32_t n = sim_list_entry(values, UINT32_MAX, NULL);
    for (uint32_t i = 0; list != NULL && i < n && i < cap; i++) sim_list_entry(values, i, &list[i]);
    if (avail != NULL) *avail = n;
}

/* A value set sent by its place alone, for a command with a list, is that entry of the list. */
static inline void cmd_set(void *dev, const char *func, const char *cmd, const IIAPjCmdValueSet *valueSet)
{
    char key[320];
    IIAPjCmdValueSet chosen;
    const char *values = sim_list_of(cmd);
    cmd_key(key, sizeof key, func, cmd);
    if (valueSet != NULL && values != NULL && !valueSet->valueName[0] && valueSet->valueIdx >= 0
        && (uint32_t)valueSet->valueIdx < sim_list_entry(values, (uint32_t)valueSet->valueIdx, &chosen)) valueSet = &chosen;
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

/* The value sets a command offers: the list the device holds for it, else the one value set it has. */
static inline void cmd_list(void *dev, const char *func, const char *cmd, uint32_t cap, IIAPjCmdValueSet *list, uint32_t *avail)
{
    const char *values = sim_list_of(cmd);
    if (values != NULL) {
        sim_list(values, cap, list, avail);
        return;
    }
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

/* A file's text, terminated (NULL when it can't be read). */
static inline char *sim_read_text(const char *path)
{
    uint32_t size;
    uint8_t *data = sim_read_file(path, &size);
    if (data != NULL && (data = (uint8_t *)realloc(data, (size_t)size + 1)) != NULL) data[size] = '\0';
    return (char *)data;
}

/* The frame resolution of a projector model from the model data the program reads in its working folder:
 * Sim\tdc\ModelDataDef.js names the model's block of Sim\tdc\ModelData.js, whose "Resolution1" is "W x H".
 * Returns 0 (size untouched) when the model or the data is not there. */
static inline int sim_model_resolution(const char *model, RmiaSize2D *size)
{
    char find[96], block[64] = "";
    double w, h;
    int ok = 0;
    char *def = sim_read_text("Sim/tdc/ModelDataDef.js"), *data = sim_read_text("Sim/tdc/ModelData.js"), *p = NULL;
    snprintf(find, sizeof find, "\"%s\"", model ? model : "");
    if (def != NULL && (p = strstr(def, find)) != NULL && (p = strchr(p + strlen(find), '"')) != NULL)
        sscanf(p + 1, "%63[^\"]", block);
    snprintf(find, sizeof find, "var %s =", block);
    if (block[0] && data != NULL && (p = strstr(data, find)) != NULL && (p = strstr(p, "\"Resolution1\":\"")) != NULL
        && sscanf(p + 15, "%lf x %lf", &w, &h) == 2 && w > 0 && h > 0) {
        size->Width = w;
        size->Height = h;
        ok = 1;
    }
    free(def);
    free(data);
    return ok;
}

#endif
