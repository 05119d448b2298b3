/* stub.h: what the C stand-ins for the maker's native libraries share (README, "Native stand-ins").
 * Not the maker's code. A handle that a stand-in hands out is a stub_object: a small store in which a value
 * set through a call is what the matching get returns; whatever was never set reads as zero / empty.
 * A NULL handle, or a pointer that is no stub_object, uses one store for the whole library. Header only: the
 * state below is shared by the files of one library and by no other library. */
#ifndef LORVIZA_NATIVE_STUB_H
#define LORVIZA_NATIVE_STUB_H

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#define STUB_API __declspec(dllexport)
#define STUB_SHARED __declspec(selectany)
STUB_SHARED SRWLOCK stub_lock_ = SRWLOCK_INIT;
#define STUB_LOCK() AcquireSRWLockExclusive(&stub_lock_)
#define STUB_UNLOCK() ReleaseSRWLockExclusive(&stub_lock_)
#else
#include <pthread.h>
#include <unistd.h>
#define STUB_API __attribute__((visibility("default")))
#define STUB_SHARED __attribute__((weak, visibility("hidden")))
STUB_SHARED pthread_mutex_t stub_lock_ = PTHREAD_MUTEX_INITIALIZER;
#define STUB_LOCK() pthread_mutex_lock(&stub_lock_)
#define STUB_UNLOCK() pthread_mutex_unlock(&stub_lock_)
#endif

/* bool as the runtime marshals it: a 4-byte int. */
typedef int32_t BOOL32;

/* The capacity of a StringBuilder made with new StringBuilder(), the size the callers pass. */
#define STUB_SB_CAP 16

#define STUB_MAGIC 0x53545542u /* "STUB" */

typedef struct stub_entry {
    char *key;
    void *data;
    size_t size;
    struct stub_entry *next;
} stub_entry;

typedef struct stub_object {
    uint32_t magic;
    int kind;           /* what the library made it for, its own numbering */
    stub_entry *entries;
} stub_object;

STUB_SHARED stub_object stub_global_ = { STUB_MAGIC, 0, NULL };

/* A released object keeps its (empty) shell, so that a late call through its handle is harmless. */
static inline stub_object *stub_obj_(void *handle)
{
    stub_object *o = (stub_object *)handle;
    return (o != NULL && o->magic == STUB_MAGIC) ? o : &stub_global_;
}

static inline stub_object *stub_new(int kind)
{
    stub_object *o = (stub_object *)calloc(1, sizeof(stub_object));
    o->magic = STUB_MAGIC;
    o->kind = kind;
    return o;
}

static inline void stub_clear_(stub_object *o)
{
    for (stub_entry *e = o->entries, *n; e != NULL; e = n) {
        n = e->next;
        free(e->key);
        free(e->data);
        free(e);
    }
    o->entries = NULL;
}

static inline void stub_free(void *handle)
{
    stub_object *o = stub_obj_(handle);
    if (o == &stub_global_) return;
    STUB_LOCK();
    stub_clear_(o);
    STUB_UNLOCK();
}

static inline stub_entry *stub_find_(stub_object *o, const char *key)
{
    for (stub_entry *e = o->entries; e != NULL; e = e->next)
        if (strcmp(e->key, key) == 0) return e;
    return NULL;
}

static inline void stub_put_(stub_object *o, const char *key, const void *data, size_t size)
{
    stub_entry *e = stub_find_(o, key);
    if (e == NULL) {
        e = (stub_entry *)calloc(1, sizeof(stub_entry));
        e->key = strdup(key);
        e->next = o->entries;
        o->entries = e;
    }
    free(e->data);
    e->data = malloc(size ? size : 1);
    if (size) memcpy(e->data, data, size);
    e->size = size;
}

/* Stores size bytes under key (a copy). */
static inline void stub_set(void *handle, const char *key, const void *data, size_t size)
{
    STUB_LOCK();
    stub_put_(stub_obj_(handle), key, data, size);
    STUB_UNLOCK();
}

/* Copies what is stored under key into out (at most size bytes, the rest zeroed); returns the stored size, 0 when unset. */
static inline size_t stub_get(void *handle, const char *key, void *out, size_t size)
{
    size_t stored = 0;
    if (out != NULL && size) memset(out, 0, size);
    STUB_LOCK();
    stub_entry *e = stub_find_(stub_obj_(handle), key);
    if (e != NULL) {
        stored = e->size;
        if (out != NULL) memcpy(out, e->data, stored < size ? stored : size);
    }
    STUB_UNLOCK();
    return stored;
}

static inline void stub_seti(void *h, const char *key, int64_t v) { stub_set(h, key, &v, sizeof v); }
static inline int64_t stub_geti(void *h, const char *key) { int64_t v; stub_get(h, key, &v, sizeof v); return v; }
static inline void stub_setd(void *h, const char *key, double v) { stub_set(h, key, &v, sizeof v); }
static inline double stub_getd(void *h, const char *key) { double v; stub_get(h, key, &v, sizeof v); return v; }
static inline void stub_sets(void *h, const char *key, const char *s) { if (s == NULL) s = ""; stub_set(h, key, s, strlen(s) + 1); }
/* Writes the string stored under key into a caller's buffer of cap bytes (empty when unset). */
static inline void stub_gets(void *h, const char *key, char *out, size_t cap)
{
    if (out == NULL || cap == 0) return;
    stub_get(h, key, out, cap);
    out[cap - 1] = '\0';
}

/* A string the runtime frees after the call (a char* field of a struct passed by ref): malloc'd. */
static inline char *stub_strdup(const char *s)
{
    if (s == NULL) return NULL;
    size_t n = strlen(s) + 1;
    char *d = (char *)malloc(n);
    memcpy(d, s, n);
    return d;
}

/* Copies src into a fixed buffer of cap bytes (a ByValTStr field or a StringBuilder), always terminated. */
static inline void stub_strcpy(char *dst, size_t cap, const char *src)
{
    if (dst == NULL || cap == 0) return;
    snprintf(dst, cap, "%s", src ? src : "");
}

/* A handle stored under key, for a get that hands out an object without a matching set. */
static inline void *stub_getp(void *h, const char *key) { void *p; stub_get(h, key, &p, sizeof p); return p; }
static inline void stub_setp(void *h, const char *key, void *p) { stub_set(h, key, &p, sizeof p); }

/* The object that h owns under key (a manager, an output, a screen), made at the first ask. */
static inline void *stub_child(void *h, const char *key)
{
    void *p = NULL;
    STUB_LOCK();
    stub_object *o = stub_obj_(h);
    stub_entry *e = stub_find_(o, key);
    if (e != NULL) {
        memcpy(&p, e->data, sizeof p);
    } else {
        p = stub_new(0);
        stub_put_(o, key, &p, sizeof p);
    }
    STUB_UNLOCK();
    return p;
}

/* Lists of handles kept under a key: what an object manager holds. */
static inline uint32_t stub_list_count(void *h, const char *key) { return (uint32_t)(stub_get(h, key, NULL, 0) / sizeof(void *)); }

static inline uint32_t stub_list_add(void *h, const char *key, void *item)
{
    uint32_t n = stub_list_count(h, key);
    void **items = (void **)calloc(n + 1, sizeof(void *));
    stub_get(h, key, items, n * sizeof(void *));
    items[n] = item;
    stub_set(h, key, items, (n + 1) * sizeof(void *));
    free(items);
    return n;
}

static inline void *stub_list_at(void *h, const char *key, uint32_t idx)
{
    uint32_t n = stub_list_count(h, key);
    if (idx >= n) return NULL;
    void **items = (void **)calloc(n, sizeof(void *));
    stub_get(h, key, items, n * sizeof(void *));
    void *item = items[idx];
    free(items);
    return item;
}

static inline void stub_list_remove(void *h, const char *key, uint32_t idx)
{
    uint32_t n = stub_list_count(h, key);
    if (idx >= n) return;
    void **items = (void **)calloc(n, sizeof(void *));
    stub_get(h, key, items, n * sizeof(void *));
    memmove(items + idx, items + idx + 1, (n - idx - 1) * sizeof(void *));
    stub_set(h, key, items, (n - 1) * sizeof(void *));
    free(items);
}

/* Removes item from the list under key, wherever it stands. */
static inline void stub_list_drop(void *h, const char *key, void *item)
{
    for (uint32_t i = stub_list_count(h, key); i-- > 0;)
        if (stub_list_at(h, key, i) == item) stub_list_remove(h, key, i);
}

/* An object's whole store as bytes ("STUB", then per entry: key length, key, size, data), for the
 * Serialize / DeSerialize pairs and for settings sent to a device and read back. */
static inline uint32_t stub_save(void *h, uint8_t *out, uint32_t cap)
{
    uint32_t n = 4;
    STUB_LOCK();
    for (stub_entry *e = stub_obj_(h)->entries; e != NULL; e = e->next)
        n += 8 + (uint32_t)strlen(e->key) + (uint32_t)e->size;
    if (out != NULL && n <= cap) {
        uint8_t *p = out;
        memcpy(p, "STUB", 4); p += 4;
        for (stub_entry *e = stub_obj_(h)->entries; e != NULL; e = e->next) {
            uint32_t k = (uint32_t)strlen(e->key), s = (uint32_t)e->size;
            memcpy(p, &k, 4); memcpy(p + 4, e->key, k); p += 4 + k;
            memcpy(p, &s, 4); memcpy(p + 4, e->data, s); p += 4 + s;
        }
    }
    STUB_UNLOCK();
    return n;
}

/* Restores what stub_save wrote; other bytes (a device's own file) are kept whole under "data". */
static inline void stub_load(void *h, const uint8_t *data, uint32_t size)
{
    if (data == NULL || size < 4 || memcmp(data, "STUB", 4) != 0) {
        stub_set(h, "data", data, data ? size : 0);
        return;
    }
    const uint8_t *p = data + 4, *end = data + size;
    char key[256];
    while (p + 4 <= end) {
        uint32_t k, s;
        memcpy(&k, p, 4);
        if (k >= sizeof key || p + 8 + k > end) break;
        memcpy(key, p + 4, k); key[k] = '\0'; p += 4 + k;
        memcpy(&s, p, 4);
        if (p + 4 + s > end) break;
        stub_set(h, key, p + 4, s); p += 4 + s;
    }
}

/* Keeps a copy of obj's whole store under key of holder (a setting sent to a device) ... */
static inline void stub_keep(void *holder, const char *key, void *obj)
{
    uint32_t n = stub_save(obj, NULL, 0);
    uint8_t *buf = (uint8_t *)malloc(n);
    stub_save(obj, buf, n);
    stub_set(holder, key, buf, n);
    free(buf);
}

/* ... and gives it back into obj (a setting read from the device). Returns 0 when nothing was kept. */
static inline int stub_give(void *holder, const char *key, void *obj)
{
    uint32_t n = (uint32_t)stub_get(holder, key, NULL, 0);
    if (n == 0) return 0;
    uint8_t *buf = (uint8_t *)malloc(n);
    stub_get(holder, key, buf, n);
    stub_load(obj, buf, n);
    free(buf);
    return 1;
}

/* A video frame as IIAImageProvider and IIAUnityCommunication hand it out: BGRA, 4 bytes a pixel, rows
 * top-down. Both libraries read it through this one layout. */
typedef struct stub_frame {
    uint32_t magic;
    uint32_t width, height, size;
    uint8_t data[];
} stub_frame;

#define STUB_FRAME_MAGIC 0x46524D45u /* "FRME" */

static inline stub_frame *stub_frame_new(uint32_t width, uint32_t height)
{
    stub_frame *f = (stub_frame *)calloc(1, sizeof(stub_frame) + (size_t)width * height * 4);
    f->magic = STUB_FRAME_MAGIC;
    f->width = width;
    f->height = height;
    f->size = width * height * 4;
    return f;
}

static inline stub_frame *stub_frame_of(void *p)
{
    stub_frame *f = (stub_frame *)p;
    return (f != NULL && f->magic == STUB_FRAME_MAGIC) ? f : NULL;
}

static inline void stub_frame_free(void *p)
{
    stub_frame *f = stub_frame_of(p);
    if (f == NULL) return;
    f->magic = 0;
    free(f);
}

#endif
