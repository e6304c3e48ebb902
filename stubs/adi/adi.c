/* Stand-in for the device driver library AdiInt.dll, built as libAdiInt.so: every function
 * that 001's AdiLib.NativeMethods imports, answering from the device file of device.c.
 * Key of a call: "Function:arg1:arg2" with the selector and number arguments in call order
 * (not the connection handle, out values, buffers, sizes, or the values a call sets). Calls
 * that act on the selected panel first try "Function@panel:args", panel = AdiGetSelectedPanel.
 * A getter whose key is missing returns FALSE with last error 50 (success sets 0). A setter
 * stores its value under its getter's key. An action with no getter succeeds where its key is
 * there. AdiUpload*File writes the bytes of its key to the file; AdiDownload*File stores the
 * file's bytes under the AdiUpload*File key; the callback is called once with 100.
 * ADI_STANDIN_TRACE names a file that gets the key of every call, one per line. */
#include "device.h"

#include <errno.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
typedef int32_t BOOL;
typedef int32_t (*adi_cb)(int32_t percent, void *param);

static __thread int last_error;

static void args_str(char *buf, int nargs, va_list ap)
{
    int n = 0;
    buf[0] = 0;
    while (nargs--)
        n += sprintf(buf + n, ":%d", va_arg(ap, int));
}

#define ARGS(nargs) char args[64]; { va_list ap; va_start(ap, nargs); args_str(args, nargs, ap); va_end(ap); }

static int selected_panel(void)
{
    const char *v = dev_find("AdiGetSelectedPanel");
    unsigned char p;
    return v && dev_put(v, &p, 1) == ERR_OK ? p : -1;
}

/* Locks the device, traces fn+args and returns the value that answers it (or NULL). */
static const char *begin(const char *fn, int on_panel, const char *args)
{
    char key[160];
    const char *v = NULL;
    int p;
    dev_lock();
    dev_reload();
    snprintf(key, sizeof key, "%s%s", fn, args);
    dev_trace(key);
    if (on_panel && (p = selected_panel()) >= 0) {
        snprintf(key, sizeof key, "%s@%d%s", fn, p, args);
        v = dev_find(key);
    }
    if (!v) {
        snprintf(key, sizeof key, "%s%s", fn, args);
        v = dev_find(key);
    }
    return v;
}

static BOOL finish(int err)
{
    dev_unlock();
    last_error = err;
    return err == ERR_OK;
}

static BOOL get(const char *fn, int on_panel, void *out, int size, int nargs, ...)
{
    ARGS(nargs);
    const char *v = begin(fn, on_panel, args);
    return finish(v ? dev_put(v, out, size) : ERR_NOT_SUPPORTED);
}

/* Two out values: "value1, value2". */
static BOOL get2(const char *fn, int on_panel, void *out1, int size1, void *out2, int size2, int nargs, ...)
{
    ARGS(nargs);
    const char *v = begin(fn, on_panel, args);
    char buf[256], *comma;
    int err = ERR_NOT_SUPPORTED;
    if (v) {
        snprintf(buf, sizeof buf, "%s", v);
        comma = strchr(buf, ',');
        err = ERR_INVALID_DATA;
        if (comma) {
            *comma = 0;
            err = dev_put(dev_trim(buf), out1, size1);
            if (err == ERR_OK)
                err = dev_put(dev_trim(comma + 1), out2, size2);
        }
    }
    return finish(err);
}

static BOOL act(const char *fn, int on_panel, int nargs, ...)
{
    ARGS(nargs);
    return finish(begin(fn, on_panel, args) ? ERR_OK : ERR_NOT_SUPPORTED);
}

static BOOL set(const char *setfn, const char *getfn, int on_panel, const char *value, int nargs, ...)
{
    ARGS(nargs);
    char key[160];
    int p;
    dev_lock();
    dev_reload();
    snprintf(key, sizeof key, "%s%s", setfn, args);
    dev_trace(key);
    if (on_panel && (p = selected_panel()) >= 0)
        snprintf(key, sizeof key, "%s@%d%s", getfn, p, args);
    else
        snprintf(key, sizeof key, "%s%s", getfn, args);
    dev_store(key, value);
    return finish(ERR_OK);
}

static const char *num(char *buf, long long v)
{
    sprintf(buf, "%lld", v);
    return buf;
}

/* "hex:..." of size bytes, malloc'd. */
static char *hex(const void *data, int size)
{
    char *s = malloc(5 + 2 * (size_t)(size > 0 ? size : 0));
    strcpy(s, "hex:");
    for (int i = 0; i < size; i++)
        sprintf(s + 4 + 2 * i, "%02X", ((const unsigned char *)data)[i]);
    return s;
}

/* UTF-16 file name to a UTF-8 path with '/' for '\', malloc'd. */
static char *path_of(const uint16_t *w)
{
    size_t n = 0, k = 0;
    char *s;
    while (w && w[n])
        n++;
    s = malloc(4 * n + 1);
    for (size_t i = 0; i < n; i++) {
        unsigned c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80)
            s[k++] = c == '\\' ? '/' : (char)c;
        else if (c < 0x800) {
            s[k++] = (char)(0xC0 | c >> 6);
            s[k++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            s[k++] = (char)(0xE0 | c >> 12);
            s[k++] = (char)(0x80 | (c >> 6 & 0x3F));
            s[k++] = (char)(0x80 | (c & 0x3F));
        } else {
            s[k++] = (char)(0xF0 | c >> 18);
            s[k++] = (char)(0x80 | (c >> 12 & 0x3F));
            s[k++] = (char)(0x80 | (c >> 6 & 0x3F));
            s[k++] = (char)(0x80 | (c & 0x3F));
        }
    }
    s[k] = 0;
    return s;
}

static int file_error(int writing)
{
    return errno == EACCES ? 5 : writing ? 3 : 2;
}

static BOOL done(BOOL ok, adi_cb cb, void *param)
{
    if (ok && cb)
        cb(100, param);
    return ok;
}

static BOOL upload(const char *fn, const uint16_t *name, adi_cb cb, void *param, int nargs, ...)
{
    ARGS(nargs);
    const char *v = begin(fn, 0, args);
    int err = ERR_NOT_SUPPORTED;
    if (v) {
        size_t n;
        unsigned char *b = dev_bytes(v, &n);
        char *path = path_of(name);
        FILE *f = NULL;
        err = !b ? ERR_INVALID_DATA : !(f = fopen(path, "wb")) ? file_error(1) : ERR_OK;
        if (f && (fwrite(b, 1, n, f) != n) | (fclose(f) != 0))
            err = 29;
        free(b);
        free(path);
    }
    return done(finish(err), cb, param);
}

static BOOL download(const char *fn, const char *upfn, const uint16_t *name, adi_cb cb, void *param, int nargs, ...)
{
    ARGS(nargs);
    char key[160], *path = path_of(name), *value;
    unsigned char *b = NULL;
    long n = 0;
    int err = ERR_OK;
    FILE *f;
    dev_lock();
    dev_reload();
    snprintf(key, sizeof key, "%s%s", fn, args);
    dev_trace(key);
    if (!(f = fopen(path, "rb")))
        err = file_error(0);
    else {
        fseek(f, 0, SEEK_END);
        n = ftell(f);
        fseek(f, 0, SEEK_SET);
        b = malloc(n + 1);
        n = (long)fread(b, 1, n, f);
        fclose(f);
        value = hex(b, (int)n);
        snprintf(key, sizeof key, "%s%s", upfn, args);
        dev_store(key, value);
        free(value);
    }
    free(b);
    free(path);
    return done(finish(err), cb, param);
}

#define SIZED(fn, on_panel) \
    EXPORT BOOL fn(int32_t id, void *value, int32_t size) { return get(#fn, on_panel, value, size, 1, id); }
#define MODULE(fn) \
    EXPORT BOOL fn(int32_t id, uint8_t module, uint8_t item, void *value, int32_t size) \
    { return get(#fn, 0, value, size, 3, id, module, item); }
#define MODULE_EX(fn) \
    EXPORT BOOL fn(int32_t id, uint8_t module, uint8_t item, void *value1, int32_t size1, void *value2, int32_t size2) \
    { return get2(#fn, 0, value1, size1, value2, size2, 3, id, module, item); }
#define PANEL_MODULE(fn) \
    EXPORT BOOL fn(int32_t id, uint8_t panel, uint8_t module, uint8_t item, void *value, int32_t size) \
    { return get(#fn, 0, value, size, 4, id, panel, module, item); }
#define PANEL_MODULE_EX(fn) \
    EXPORT BOOL fn(int32_t id, uint8_t panel, uint8_t module, uint8_t item, void *value1, int32_t size1, void *value2, int32_t size2) \
    { return get2(#fn, 0, value1, size1, value2, size2, 4, id, panel, module, item); }
#define SET_SIZED(fn, getfn, on_panel) \
    EXPORT BOOL fn(int32_t id, const void *value, int32_t size) \
    { char *h = hex(value, size); BOOL ok = set(#fn, #getfn, on_panel, h, 1, id); free(h); return ok; }

EXPORT BOOL AdiXOpen(void **connection) { return get("AdiXOpen", 0, connection, sizeof *connection, 0); }
EXPORT BOOL AdiXClose(void *connection) { (void)connection; return act("AdiXClose", 0, 0); }

EXPORT int32_t AdiGetLastError(void)
{
    dev_lock();
    dev_trace("AdiGetLastError");
    dev_unlock();
    return last_error;
}

EXPORT int32_t AdiXGetLastError(void *connection)
{
    (void)connection;
    dev_lock();
    dev_trace("AdiXGetLastError");
    dev_unlock();
    return last_error;
}

EXPORT BOOL AdiGetDeviceType(int32_t *type) { return get("AdiGetDeviceType", 0, type, 4, 0); }
EXPORT BOOL AdiShutdownUps(int32_t delay) { (void)delay; return act("AdiShutdownUps", 0, 0); }

EXPORT BOOL AdiDownloadFile(const uint16_t *name, int32_t type, adi_cb cb, void *param)
{ return download("AdiDownloadFile", "AdiUploadFile", name, cb, param, 1, type); }
EXPORT BOOL AdiUploadFile(const uint16_t *name, int32_t type, adi_cb cb, void *param)
{ return upload("AdiUploadFile", name, cb, param, 1, type); }

EXPORT BOOL AdiGetSelectedPanel(uint8_t *panel) { return get("AdiGetSelectedPanel", 0, panel, 1, 0); }
EXPORT BOOL AdiXGetSelectedPanel(void *connection, uint8_t *panel)
{ (void)connection; return get("AdiXGetSelectedPanel", 0, panel, 1, 0); }
EXPORT BOOL AdiSelectPanel(uint8_t panel) { char b[24]; return set("AdiSelectPanel", "AdiGetSelectedPanel", 0, num(b, panel), 0); }
EXPORT BOOL AdiXSelectPanel(void *connection, uint8_t panel)
{ char b[24]; (void)connection; return set("AdiXSelectPanel", "AdiXGetSelectedPanel", 0, num(b, panel), 0); }

EXPORT BOOL AdiLockPanel(BOOL lock, int32_t mode)
{ char b[24]; (void)mode; return set("AdiLockPanel", "AdiIsPanelLocked", 1, num(b, lock != 0), 0); }
EXPORT BOOL AdiIsPanelLocked(BOOL *locked) { return get("AdiIsPanelLocked", 1, locked, 4, 0); }
EXPORT BOOL AdiGetPanelLockTime(int32_t *time) { return get("AdiGetPanelLockTime", 1, time, 4, 0); }
EXPORT BOOL AdiSetPanelLockTime(int32_t time) { char b[24]; return set("AdiSetPanelLockTime", "AdiGetPanelLockTime", 1, num(b, time), 0); }

SIZED(AdiGetKeyCfgValue, 1)
EXPORT BOOL AdiDeleteKeyCfgFile(void) { return act("AdiDeleteKeyCfgFile", 1, 0); }
EXPORT BOOL AdiGetKeyLayer(uint8_t *layer) { return get("AdiGetKeyLayer", 1, layer, 1, 0); }
EXPORT BOOL AdiSetKeyLayer(uint8_t layer) { char b[24]; return set("AdiSetKeyLayer", "AdiGetKeyLayer", 1, num(b, layer), 0); }
EXPORT BOOL AdiGetKeyLayerMode(uint8_t *mode) { return get("AdiGetKeyLayerMode", 1, mode, 1, 0); }
EXPORT BOOL AdiEnableKeys(BOOL enable) { char b[24]; return set("AdiEnableKeys", "AdiAreKeysEnabled", 1, num(b, enable != 0), 0); }
EXPORT BOOL AdiAreKeysEnabled(BOOL *enabled) { return get("AdiAreKeysEnabled", 1, enabled, 4, 0); }
EXPORT BOOL AdiGetKey(uint8_t key, BOOL *state) { return get("AdiGetKey", 1, state, 4, 1, key); }
EXPORT BOOL AdiGetKeyCount(uint8_t *count) { return get("AdiGetKeyCount", 1, count, 1, 0); }
EXPORT BOOL AdiGetKeyMatrix(uint8_t *matrix, int32_t size) { return get("AdiGetKeyMatrix", 1, matrix, size, 0); }
EXPORT BOOL AdiGetKeySwitches(void *switches, int32_t size) { return get("AdiGetKeySwitches", 1, switches, size, 0); }

EXPORT BOOL AdiGetLedCount(uint8_t *count) { return get("AdiGetLedCount", 1, count, 1, 0); }
EXPORT BOOL AdiGetLedMatrix(uint8_t layer, uint8_t *matrix, int32_t size) { return get("AdiGetLedMatrix", 1, matrix, size, 1, layer); }
EXPORT BOOL AdiSetLedMatrix(uint8_t layer, const uint8_t *matrix, int32_t size)
{ char *h = hex(matrix, size); BOOL ok = set("AdiSetLedMatrix", "AdiGetLedMatrix", 1, h, 1, layer); free(h); return ok; }
EXPORT BOOL AdiGetLed(uint8_t layer, uint8_t led, uint8_t *state) { return get("AdiGetLed", 1, state, 1, 2, layer, led); }
EXPORT BOOL AdiSetLed(uint8_t layer, uint8_t led, uint8_t state) { char b[24]; return set("AdiSetLed", "AdiGetLed", 1, num(b, state), 2, layer, led); }

EXPORT BOOL AdiGetDisplayBrightness(uint8_t *percent) { return get("AdiGetDisplayBrightness", 1, percent, 1, 0); }
EXPORT BOOL AdiSetDisplayBrightness(uint8_t percent)
{ char b[24]; return set("AdiSetDisplayBrightness", "AdiGetDisplayBrightness", 1, num(b, percent), 0); }
EXPORT BOOL AdiGetDisplayEqualizer(BOOL *automatic, uint8_t *value) { return get2("AdiGetDisplayEqualizer", 1, automatic, 4, value, 1, 0); }
EXPORT BOOL AdiSetDisplayEqualizer(BOOL automatic, uint8_t value)
{ char b[48]; sprintf(b, "%d, %d", automatic != 0, value); return set("AdiSetDisplayEqualizer", "AdiGetDisplayEqualizer", 1, b, 0); }

SIZED(AdiGetWatchdogValue, 0)
SET_SIZED(AdiSetWatchdogValue, AdiGetWatchdogValue, 0)
EXPORT BOOL AdiToggleWatchdog(void) { return act("AdiToggleWatchdog", 0, 0); }
SIZED(AdiGetFanValue, 0)
SET_SIZED(AdiSetFanValue, AdiGetFanValue, 0)
EXPORT BOOL AdiGetUserSerialId(uint32_t *id) { return get("AdiGetUserSerialId", 0, id, 4, 0); }
EXPORT BOOL AdiSetUserSerialId(uint32_t id) { char b[24]; return set("AdiSetUserSerialId", "AdiGetUserSerialId", 0, num(b, id), 0); }

SIZED(AdiGetTemperature, 1)
SIZED(AdiGetAlarm, 1)
SIZED(AdiGetVoltage, 0)
SIZED(AdiGetHardwareValue, 1)
SET_SIZED(AdiSetHardwareValue, AdiGetHardwareValue, 1)
SIZED(AdiGetFirmwareValue, 1)
SIZED(AdiGetFactoryValue, 1)
SET_SIZED(AdiSetFactoryValue, AdiGetFactoryValue, 1)
SIZED(AdiGetStatisticsValue, 1)

EXPORT BOOL AdiDownloadModuleFile(const uint16_t *name, int32_t type, uint8_t module, adi_cb cb, void *param)
{ return download("AdiDownloadModuleFile", "AdiUploadModuleFile", name, cb, param, 2, type, module); }
EXPORT BOOL AdiUploadModuleFile(const uint16_t *name, int32_t type, uint8_t module, adi_cb cb, void *param)
{ return upload("AdiUploadModuleFile", name, cb, param, 2, type, module); }
MODULE(AdiGetModuleFactoryValue)
MODULE(AdiGetModuleFanValue)
MODULE_EX(AdiGetModuleFanValueEx)
MODULE(AdiGetModuleFirmwareValue)
MODULE(AdiGetModuleHardwareValue)
EXPORT BOOL AdiSetModuleHardwareValue(int32_t id, uint8_t module, uint8_t item, const void *value, int32_t size)
{
    char *h = hex(value, size);
    BOOL ok = set("AdiSetModuleHardwareValue", "AdiGetModuleHardwareValue", 0, h, 3, id, module, item);
    free(h);
    return ok;
}
EXPORT BOOL AdiGetModuleName(uint8_t module, void *buffer, int32_t size) { return get("AdiGetModuleName", 0, buffer, size, 1, module); }
MODULE(AdiGetModuleStatisticsValue)
MODULE_EX(AdiGetModuleStatisticsValueEx)
MODULE(AdiGetModuleTemperatureValue)
MODULE_EX(AdiGetModuleTemperatureValueEx)

EXPORT BOOL AdiDownloadPanelModuleFile(const uint16_t *name, int32_t type, uint8_t panel, uint8_t module, adi_cb cb, void *param)
{ return download("AdiDownloadPanelModuleFile", "AdiUploadPanelModuleFile", name, cb, param, 3, type, panel, module); }
EXPORT BOOL AdiUploadPanelModuleFile(const uint16_t *name, int32_t type, uint8_t panel, uint8_t module, adi_cb cb, void *param)
{ return upload("AdiUploadPanelModuleFile", name, cb, param, 3, type, panel, module); }
PANEL_MODULE(AdiGetPanelModuleFactoryValue)
PANEL_MODULE(AdiGetPanelModuleFirmwareValue)
PANEL_MODULE(AdiGetPanelModuleHardwareValue)
EXPORT BOOL AdiGetPanelModuleName(uint8_t panel, uint8_t module, void *buffer, int32_t size)
{ return get("AdiGetPanelModuleName", 0, buffer, size, 2, panel, module); }
PANEL_MODULE(AdiGetPanelModuleStatisticsValue)
PANEL_MODULE_EX(AdiGetPanelModuleStatisticsValueEx)
PANEL_MODULE(AdiGetPanelModuleTemperatureValue)
PANEL_MODULE_EX(AdiGetPanelModuleTemperatureValueEx)

EXPORT BOOL AdiRestoreDefaultSettings(void) { return act("AdiRestoreDefaultSettings", 0, 0); }
EXPORT BOOL AdiWaitForTouchEvent(void) { return act("AdiWaitForTouchEvent", 0, 0); }
EXPORT BOOL AdiXWaitForTouchEvent(void *connection) { (void)connection; return act("AdiXWaitForTouchEvent", 0, 0); }
EXPORT BOOL AdiEnableTi(BOOL enable, uint32_t flags) { (void)enable; (void)flags; return act("AdiEnableTi", 0, 0); }
