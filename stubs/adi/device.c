/* Stand-in device, shared by the ADI driver stand-in (adi.c) and the Kernel32 stand-in
 * (stubs/kernel32): reads the text file named by the environment variable ADI_STANDIN, one
 * "Key = value" line per value ('#' starts a comment line), and keeps what setters and
 * downloads store in memory. The file is read again when the variable or the file's time or
 * size changes; the values in memory are dropped when the variable names another file.
 * Values: an integer (decimal or 0x...), stored little-endian in as many bytes as the call
 * passes; a number with a point (float, or double for 8 bytes); "text" (UTF-16 with a
 * terminating null); hex:0A0B... (bytes, for buffers and structs). */
#include "device.h"

#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

struct entry { char *key; char *value; };

static pthread_mutex_t mutex = PTHREAD_MUTEX_INITIALIZER;
static char *cur_path, *file_text;
static struct stat cur_stat;
static int loaded, cur_have;
static struct entry *file_entries, *mem_entries;
static size_t file_count, mem_count;

void dev_lock(void) { pthread_mutex_lock(&mutex); }
void dev_unlock(void) { pthread_mutex_unlock(&mutex); }

char *dev_trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t')
        s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n'))
        *--e = 0;
    return s;
}

static void parse(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *line, *next;
    if (!f)
        return;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    file_text = malloc(n + 1);
    n = (long)fread(file_text, 1, n, f);
    file_text[n] = 0;
    fclose(f);
    for (line = file_text; line; line = next) {
        char *eq, *key;
        next = strchr(line, '\n');
        if (next)
            *next++ = 0;
        line = dev_trim(line);
        eq = strchr(line, '=');
        if (*line == '#' || !eq)
            continue;
        *eq = 0;
        key = dev_trim(line);
        if (!*key)
            continue;
        file_entries = realloc(file_entries, (file_count + 1) * sizeof *file_entries);
        file_entries[file_count].key = key;
        file_entries[file_count++].value = dev_trim(eq + 1);
    }
}

void dev_reload(void)
{
    const char *path = getenv("ADI_STANDIN");
    struct stat st;
    int have = path && stat(path, &st) == 0;
    if (path ? !cur_path || strcmp(path, cur_path) : cur_path != NULL) {
        for (size_t i = 0; i < mem_count; i++) {
            free(mem_entries[i].key);
            free(mem_entries[i].value);
        }
        mem_count = 0;
        free(cur_path);
        cur_path = path ? strdup(path) : NULL;
        loaded = 0;
    }
    if (loaded && have == cur_have && (!have || (st.st_size == cur_stat.st_size &&
            st.st_mtim.tv_sec == cur_stat.st_mtim.tv_sec && st.st_mtim.tv_nsec == cur_stat.st_mtim.tv_nsec)))
        return;
    free(file_text);
    file_text = NULL;
    file_count = 0;
    if (have) {
        parse(path);
        cur_stat = st;
    }
    cur_have = have;
    loaded = 1;
}

void dev_trace(const char *key)
{
    const char *path = getenv("ADI_STANDIN_TRACE");
    FILE *f;
    if (path && *path && (f = fopen(path, "a"))) {
        fprintf(f, "%s\n", key);
        fclose(f);
    }
}

const char *dev_find(const char *key)
{
    for (size_t i = 0; i < mem_count; i++)
        if (!strcmp(mem_entries[i].key, key))
            return mem_entries[i].value;
    for (size_t i = file_count; i > 0; i--)
        if (!strcmp(file_entries[i - 1].key, key))
            return file_entries[i - 1].value;
    return NULL;
}

void dev_store(const char *key, const char *value)
{
    for (size_t i = 0; i < mem_count; i++)
        if (!strcmp(mem_entries[i].key, key)) {
            free(mem_entries[i].value);
            mem_entries[i].value = strdup(value);
            return;
        }
    mem_entries = realloc(mem_entries, (mem_count + 1) * sizeof *mem_entries);
    mem_entries[mem_count].key = strdup(key);
    mem_entries[mem_count++].value = strdup(value);
}

static int hexdigit(int c)
{
    return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
}

unsigned char *dev_bytes(const char *value, size_t *len)
{
    const char *s = value, *e = value + strlen(value);
    unsigned char *b;
    size_t n = 0;
    if (!strncmp(value, "hex:", 4)) {
        b = malloc(strlen(value) / 2 + 1);
        for (s = value + 4; *s; s++) {
            int h = hexdigit(s[0]), l = h < 0 ? -1 : hexdigit(s[1]);
            if (*s == ' ')
                continue;
            if (l < 0) {
                free(b);
                return NULL;
            }
            b[n++] = (unsigned char)(h << 4 | l);
            s++;
        }
        *len = n;
        return b;
    }
    if (*value == '"' && e - value > 1 && e[-1] == '"') {
        s++;
        e--;
    }
    *len = (size_t)(e - s);
    b = malloc(*len + 1);
    memcpy(b, s, *len);
    return b;
}

/* UTF-8 text to UTF-16LE in out, at most size bytes with the terminating null. */
static void put_utf16(const unsigned char *s, size_t n, unsigned char *out, int size)
{
    int max = size / 2 - 1, k = 0;
    size_t i = 0;
    while (i < n && k < max) {
        unsigned c = s[i++];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && i < n)
            c = c << 6 | (s[i++] & 0x3F);
        if (c >= 0x10000) {
            if (k + 1 >= max)
                break;
            c -= 0x10000;
            out[2 * k] = (unsigned char)(0xD800 + (c >> 10));
            out[2 * k++ + 1] = (unsigned char)((0xD800 + (c >> 10)) >> 8);
            c = 0xDC00 + (c & 0x3FF);
        }
        out[2 * k] = (unsigned char)c;
        out[2 * k++ + 1] = (unsigned char)(c >> 8);
    }
    if (max >= 0)
        out[2 * k] = out[2 * k + 1] = 0;
}

int dev_put(const char *value, void *out, int size)
{
    unsigned char *o = out;
    char *end;
    if (!o || size < 0)
        size = 0;
    if (*value == '"' || !strncmp(value, "hex:", 4)) {
        size_t n;
        unsigned char *b = dev_bytes(value, &n);
        if (!b)
            return ERR_INVALID_DATA;
        memset(o, 0, size);
        if (*value == '"')
            put_utf16(b, n, o, size);
        else
            memcpy(o, b, n < (size_t)size ? n : (size_t)size);
        free(b);
        return ERR_OK;
    }
    if (strchr(value, '.')) {
        double d = strtod(value, &end);
        float f = (float)d;
        if (end == value || *end)
            return ERR_INVALID_DATA;
        memset(o, 0, size);
        if (size >= 8)
            memcpy(o, &d, 8);
        else
            memcpy(o, &f, size < 4 ? size : 4);
        return ERR_OK;
    }
    unsigned long long v = (value[0] == '0' && (value[1] == 'x' || value[1] == 'X'))
        ? strtoull(value, &end, 16) : (unsigned long long)strtoll(value, &end, 10);
    if (end == value || *end)
        return ERR_INVALID_DATA;
    for (int i = 0; i < size; i++)
        o[i] = i < 8 ? (unsigned char)(v >> (8 * i)) : 0;
    return ERR_OK;
}
