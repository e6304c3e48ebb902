/* Stand-in device of the ADI and Kernel32 stand-ins: the parser and value store shared by
 * libAdiInt.so and libKernel32StandIn.so (see device.c). */
#ifndef DEVICE_H
#define DEVICE_H

#include <stddef.h>

#define HIDDEN __attribute__((visibility("hidden")))

/* Windows error codes the stand-ins set. */
#define ERR_OK 0
#define ERR_NOT_SUPPORTED 50
#define ERR_INVALID_DATA 13

HIDDEN void dev_lock(void);
HIDDEN void dev_unlock(void);
/* Re-reads the file named by ADI_STANDIN when the name or the file changed. */
HIDDEN void dev_reload(void);
/* Appends one line to the file named by ADI_STANDIN_TRACE, if set. */
HIDDEN void dev_trace(const char *key);
/* s without leading and trailing blanks (cut in place). */
HIDDEN char *dev_trim(char *s);
/* Value of key (memory first, then file), or NULL. */
HIDDEN const char *dev_find(const char *key);
/* Stores value under key in memory, for as long as the device stays the same. */
HIDDEN void dev_store(const char *key, const char *value);
/* Writes value into out (size bytes); returns 0 or an error code. */
HIDDEN int dev_put(const char *value, void *out, int size);
/* Bytes of a value: hex: bytes, "text" as text, else the text as written; malloc'd. */
HIDDEN unsigned char *dev_bytes(const char *value, size_t *len);

#endif
