/* stub.h: what the C stand-ins for the maker's native libraries share (README, "Native stand-ins").
 * Not the maker's code. A handle that a stand-in hands out is a stub_object: a small store in which a value
 * set through a call is what the matching get returns; whatever was never set reads as zero / empty.
 * A NULL handle uses one store for the whole library. Header only: each library compiles its own copy. */
#ifndef LORVIZA_NATIVE_STUB_H
#define LORVIZA_NATIVE_STUB_H

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#define STUB_API __declspec(dllexport)
static SRWLOCK stub_lock_ = SRWLOCK_INIT;
#define STUB_LOCK() AcquireSRWLockExclusive(&stub_lock_)
#define STUB_UNLOCK() ReleaseSRWLockExclusive(&stub_lock_)
#else
#include <pthread.h>
#include <unistd.h>
#define STUB_API __attribute__((visibility("default")))
static pthread_mutex_t stub_lock_ = PTHREAD_MUTEX_INITIALIZER;
#define STUB_LOCK() pthread_mutex_lock(&stub_lock_)
#define STUB_UNLOCK() pthread_mutex_unlock(&stub_lock_)
#endif

/* bool as the runtime marshals it: a 4-byte int. */
typedef int32_t BOOL32;

typedef struct stub_entry {
    char *key;
    void *data;
    size_t size;
    struct stub_entry *next;
} stub_entry;

typedef struct stub_object {
    int kind;           /* what the library made it for, its own numbering */
    stub_entry *entries;
} stub_object;

static stub_object stub_global_;

static inline stub_object *stub_new(int kind)
{
    stub_object *o = (stub_object *)calloc(1, sizeof(stub_object));
    o->kind = kind;
    return o;
}

static inline void stub_free(void *handle)
{
    stub_object *o = (stub_object *)handle;
    if (o == NULL || o == &stub_global_) return;
    STUB_LOCK();
    for (stub_entry *e = o->entries, *n; e != NULL; e = n) {
        n = e->next;
        free(e->key);
        free(e->data);
        free(e);
    }
    STUB_UNLOCK();
    free(o);
}

static inline stub_entry *stub_find_(stub_object *o, const char *key)
{
    for (stub_entry *e = o->entries; e != NULL; e = e->next)
        if (strcmp(e->key, key) == 0) return e;
    return NULL;
}

/* Stores size bytes under key (a copy). */
static inline void stub_set(void *handle, const char *key, const void *data, size_t size)
{
    stub_object *o = handle ? (stub_object *)handle : &stub_global_;
    STUB_LOCK();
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
    STUB_UNLOCK();
}

/* Copies what is stored under key into out (at most size bytes, the rest zeroed); returns the stored size, 0 when unset. */
static inline size_t stub_get(void *handle, const char *key, void *out, size_t size)
{
    stub_object *o = handle ? (stub_object *)handle : &stub_global_;
    size_t stored = 0;
    if (out != NULL && size) memset(out, 0, size);
    STUB_LOCK();
    stub_entry *e = stub_find_(o, key);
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

#endif
