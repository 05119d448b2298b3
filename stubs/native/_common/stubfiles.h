/* stubfiles.h: files that the algorithm stand-ins write for their callers to read (README, "Native stand-ins").
 * Not the maker's code. Paths are used as the caller builds them (on Windows "\" separates folders; elsewhere the
 * caller's own file calls see the same names). Header only, beside stub.h. */
#ifndef LORVIZA_NATIVE_STUBFILES_H
#define LORVIZA_NATIVE_STUBFILES_H

#include "stub.h"

typedef struct { double X, Y; } RmiaPosition2D;

static inline uint32_t stubfile_crc_(uint32_t crc, const unsigned char *p, size_t n)
{
    crc = ~crc;
    while (n--) {
        crc ^= *p++;
        for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
    }
    return ~crc;
}

static inline void stubfile_be32_(unsigned char *p, uint32_t v) { p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v; }

static inline void stubfile_chunk_(FILE *f, const char *type, const unsigned char *data, uint32_t n)
{
    unsigned char b[4];
    stubfile_be32_(b, n);
    fwrite(b, 1, 4, f);
    uint32_t crc = stubfile_crc_(0, (const unsigned char *)type, 4);
    crc = stubfile_crc_(crc, data, n);
    fwrite(type, 1, 4, f);
    if (n) fwrite(data, 1, n, f);
    stubfile_be32_(b, crc);
    fwrite(b, 1, 4, f);
}

/* Writes a PNG of w x h pixels of 1 (grey), 3 (RGB) or 4 (RGBA) channels, rows top down, without compression
 * (zlib stored blocks). Returns 0, or -1 when the file can't be written. */
static inline int stubfile_write_png(const char *path, int w, int h, int channels, const unsigned char *pixels)
{
    if (path == NULL || w <= 0 || h <= 0) return -1;
    FILE *f = fopen(path, "wb");
    if (f == NULL) return -1;
    size_t row = (size_t)w * channels + 1, rawn = row * h;
    unsigned char *raw = (unsigned char *)malloc(rawn), *z = (unsigned char *)malloc(2 + rawn + (rawn / 65535 + 1) * 5 + 4), *q = z;
    for (int y = 0; y < h; y++) {
        raw[y * row] = 0; /* filter: none */
        memcpy(raw + y * row + 1, pixels + (size_t)y * (row - 1), row - 1);
    }
    uint32_t a = 1, b = 0;
    *q++ = 0x78; *q++ = 0x01;
    for (size_t done = 0;;) {
        size_t len = rawn - done < 65535 ? rawn - done : 65535;
        *q++ = done + len == rawn;
        *q++ = len & 0xFF; *q++ = len >> 8; *q++ = ~len & 0xFF; *q++ = (~len >> 8) & 0xFF;
        memcpy(q, raw + done, len);
        for (size_t i = 0; i < len; i++) { a = (a + q[i]) % 65521; b = (b + a) % 65521; }
        q += len;
        done += len;
        if (done == rawn) break;
    }
    free(raw);
    stubfile_be32_(q, (b << 16) | a); q += 4;
    static const unsigned char sig[8] = { 137, 'P', 'N', 'G', '\r', '\n', 26, '\n' };
    unsigned char hdr[13];
    stubfile_be32_(hdr, (uint32_t)w); stubfile_be32_(hdr + 4, (uint32_t)h);
    hdr[8] = 8; hdr[9] = channels == 1 ? 0 : channels == 3 ? 2 : 6; hdr[10] = hdr[11] = hdr[12] = 0;
    fwrite(sig, 1, 8, f);
    stubfile_chunk_(f, "IHDR", hdr, 13);
    stubfile_chunk_(f, "IDAT", z, (uint32_t)(q - z));
    stubfile_chunk_(f, "IEND", NULL, 0);
    free(z);
    return fclose(f) == 0 ? 0 : -1;
}

/* A PNG of one grey level (white = 255) over the whole w x h. */
static inline int stubfile_write_plain_png(const char *path, int w, int h, unsigned char level)
{
    if (w <= 0 || h <= 0) return -1;
    unsigned char *px = (unsigned char *)malloc((size_t)w * h);
    memset(px, level, (size_t)w * h);
    int rc = stubfile_write_png(path, w, h, 1, px);
    free(px);
    return rc;
}

/* Writes a 24-bit BMP of w x h pixels of one grey level. Returns 0, or -1 when the file can't be written. */
static inline int stubfile_write_plain_bmp(const char *path, int w, int h, unsigned char level)
{
    FILE *f = (path && w > 0 && h > 0) ? fopen(path, "wb") : NULL;
    if (f == NULL) return -1;
    uint32_t row = ((uint32_t)w * 3 + 3) & ~3u, size = 54 + row * (uint32_t)h;
    unsigned char hdr[54] = { 'B', 'M' }, *line = (unsigned char *)calloc(row, 1);
    uint32_t fields[] = { size, 0, 54, 40, (uint32_t)w, (uint32_t)h, 1 | 24 << 16, 0, row * (uint32_t)h, 2835, 2835, 0, 0 };
    for (int i = 0; i < 13; i++)
        for (int b = 0; b < 4; b++) hdr[2 + i * 4 + b] = (unsigned char)(fields[i] >> (8 * b));
    memset(line, level, (size_t)w * 3);
    fwrite(hdr, 1, 54, f);
    for (int y = 0; y < h; y++) fwrite(line, 1, row, f);
    free(line);
    return fclose(f) == 0 ? 0 : -1;
}

/* Writes a warp grid of (hor + 1) x (ver + 1) points, rows top down, as the geometry OBJ the program reads:
 * grid size, projector size, the points as v, their place in the grid as vt, and a face per cell. */
static inline int stubfile_write_grid_obj(const char *path, const RmiaPosition2D *pts, int hor, int ver, int width, int height)
{
    FILE *f = path ? fopen(path, "w") : NULL;
    if (f == NULL) return -1;
    fprintf(f, "mtllib default.mtl\ng obj0\nusemtl Default\n#gridsize %d %d\n#projectorsize %d %d\n", hor + 1, ver + 1, width, height);
    for (int i = 0; i < (hor + 1) * (ver + 1); i++) fprintf(f, "v %.6f %.6f 0.0\n", pts[i].X, pts[i].Y);
    for (int j = 0; j <= ver; j++)
        for (int i = 0; i <= hor; i++) fprintf(f, "vt %.6f %.6f\n", hor ? (double)i / hor : 0, ver ? (double)j / ver : 0);
    for (int j = 0; j < ver; j++)
        for (int i = 0; i < hor; i++) {
            int a = 1 + j * (hor + 1) + i, c = a + hor + 1;
            fprintf(f, "f %d/%d %d/%d %d/%d %d/%d\n", c, c, c + 1, c + 1, a + 1, a + 1, a, a);
        }
    return fclose(f) == 0 ? 0 : -1;
}

/* Fills pts with the regular grid of (hor + 1) x (ver + 1) points over width x height. */
static inline void stubfile_regular_grid(RmiaPosition2D *pts, int hor, int ver, double width, double height)
{
    for (int j = 0; j <= ver; j++)
        for (int i = 0; i <= hor; i++) {
            pts[j * (hor + 1) + i].X = hor ? width * i / hor : 0;
            pts[j * (hor + 1) + i].Y = ver ? height * j / ver : 0;
        }
}

/* Reads the v lines of a geometry OBJ into pts (at most max); returns how many it read, -1 without the file. */
static inline int stubfile_read_grid_obj(const char *path, RmiaPosition2D *pts, int max)
{
    FILE *f = path ? fopen(path, "r") : NULL;
    if (f == NULL) return -1;
    char line[256];
    int n = 0;
    while (n < max && fgets(line, sizeof line, f))
        if (sscanf(line, "v %lf %lf", &pts[n].X, &pts[n].Y) == 2) n++;
    fclose(f);
    return n;
}

/* Writes s as a JSON string ("" for NULL). */
static inline void stubfile_json_str(FILE *f, const char *s)
{
    fputc('"', f);
    for (; s && *s; s++) {
        if (*s == '"' || *s == '\\') fprintf(f, "\\%c", *s);
        else if ((unsigned char)*s < 0x20) fprintf(f, "\\u%04x", *s);
        else fputc(*s, f);
    }
    fputc('"', f);
}

/* dir + sep + name, malloc'd. Where the caller then opens the file by a name it builds itself, sep is its "\\";
 * STUBFILE_SEP is this system's own. */
#ifdef _WIN32
#define STUBFILE_SEP '\\'
#else
#define STUBFILE_SEP '/'
#endif
static inline char *stubfile_join(const char *dir, char sep, const char *name)
{
    size_t n = strlen(dir ? dir : "") + strlen(name) + 2;
    char *p = (char *)malloc(n);
    snprintf(p, n, "%s%c%s", dir ? dir : "", sep, name);
    return p;
}

#endif
