/*
 * Stand-in for the native finger-vein and fingerprint SDK library (zkfvapi.dll) and its sensor,
 * written from the imports in src/zkfingervein.cs; it is not the vendor's library.
 *
 * The sensor is the folder named by the environment variable ZKFV_SENSOR_DIR: one device while
 * that folder exists. Each finger placed on it is a pair of binary greyscale PGM (P5) files,
 * NAME.fp.pgm (fingerprint image) and NAME.fv.pgm (vein image); each capture takes the next NAME in
 * file-name order since the device was opened. An image's template is the mean grey level of each
 * cell of a GRID x GRID raster over it; two templates score their correlation, 0 to 100.
 * Built by src/caldevo.csproj as libzkfvapi.dll.so.
 */
#include <dirent.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERR_ALREADY_INIT 1
#define ERR_OK 0
#define ERR_INIT -2
#define ERR_NOT_SUPPORT -4
#define ERR_INVALID_PARAM -5
#define ERR_INVALID_HANDLE -7
#define ERR_CAPTURE -8
#define ERR_MEMORY_NOT_ENOUGH -11
#define ERR_DEL_FINGER -14
#define ERR_DEL_VEIN -16
#define ERR_FAIL -17
#define ERR_VERIFY_FP -20
#define ERR_VERIFY_FV -21

#define GRID 16
#define TEMPLATE_SIZE (GRID * GRID)
#define DEFAULT_THRESHOLD 70
#define VERSION "1.0.0 stand-in"

typedef struct param { int code, size; unsigned char *value; struct param *next; } param;
typedef struct device { int next_finger; param *params; struct device *next; } device;
typedef struct entry { int id; unsigned char tmp[TEMPLATE_SIZE]; struct entry *next; } entry;
/* entries[0] holds fingerprint templates, entries[1] vein; threshold[2] is for hybrid */
typedef struct store { entry *entries[2]; int serial[2], threshold[3]; struct store *next; } store;

static int started;
static device *devices;
static store *stores;

static const char *sensor_dir(void) { return getenv("ZKFV_SENSOR_DIR"); }

static device *find_device(void *h) {
    for (device *d = devices; d; d = d->next) if (d == h) return d;
    return NULL;
}

static store *find_store(void *h) {
    for (store *s = stores; s; s = s->next) if (s == h) return s;
    return NULL;
}

static void free_entries(entry **list) {
    while (*list) { entry *e = *list; *list = e->next; free(e); }
}

static void free_device(device *d) {
    while (d->params) { param *p = d->params; d->params = p->next; free(p->value); free(p); }
    free(d);
}

static void free_store(store *s) {
    free_entries(&s->entries[0]);
    free_entries(&s->entries[1]);
    free(s);
}

int ZKFingerVein_GetSDKVersion(unsigned char *version, int *length) {
    int need = (int)strlen(VERSION);
    if (!version || !length) return ERR_INVALID_PARAM;
    if (*length < need) { *length = need; return ERR_MEMORY_NOT_ENOUGH; }
    memcpy(version, VERSION, need);
    if (*length > need) version[need] = 0;
    *length = need;
    return ERR_OK;
}

int ZKFingerVein_Init(void) {
    if (started) return ERR_ALREADY_INIT;
    started = 1;
    return ERR_OK;
}

int ZKFingerVein_Terminate(void) {
    if (!started) return ERR_INIT;
    while (devices) { device *d = devices; devices = d->next; free_device(d); }
    while (stores) { store *s = stores; stores = s->next; free_store(s); }
    started = 0;
    return ERR_OK;
}

int ZKFingerVein_GetDeviceCount(void) {
    if (!started) return ERR_INIT;
    const char *dir = sensor_dir();
    DIR *d = dir ? opendir(dir) : NULL;
    if (!d) return 0;
    closedir(d);
    return 1;
}

void *ZKFingerVein_OpenDevice(int index) {
    if (!started || index < 0 || index >= ZKFingerVein_GetDeviceCount()) return NULL;
    device *d = calloc(1, sizeof *d);
    d->next = devices;
    devices = d;
    return d;
}

int ZKFingerVein_CloseDevice(void *devHandle) {
    if (!started) return ERR_INIT;
    for (device **p = &devices; *p; p = &(*p)->next) {
        if (*p == devHandle) { device *d = *p; *p = d->next; free_device(d); return ERR_OK; }
    }
    return ERR_INVALID_HANDLE;
}

int ZKFingerVein_SetParameter(void *devHandle, int code, unsigned char *value, int size) {
    if (!started) return ERR_INIT;
    device *d = find_device(devHandle);
    if (!d) return ERR_INVALID_HANDLE;
    if (!value || size <= 0) return ERR_INVALID_PARAM;
    param *p = d->params;
    while (p && p->code != code) p = p->next;
    if (!p) { p = calloc(1, sizeof *p); p->code = code; p->next = d->params; d->params = p; }
    free(p->value);
    p->value = malloc(size);
    memcpy(p->value, value, size);
    p->size = size;
    return ERR_OK;
}

int ZKFingerVein_GetParameter(void *devHandle, int code, unsigned char *value, int *size) {
    if (!started) return ERR_INIT;
    device *d = find_device(devHandle);
    if (!d) return ERR_INVALID_HANDLE;
    if (!value || !size) return ERR_INVALID_PARAM;
    param *p = d->params;
    while (p && p->code != code) p = p->next;
    if (!p) return ERR_NOT_SUPPORT;
    if (*size < p->size) { *size = p->size; return ERR_MEMORY_NOT_ENOUGH; }
    memcpy(value, p->value, p->size);
    *size = p->size;
    return ERR_OK;
}

static int by_name(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* Writes the sensor's index-th finger NAME (without suffix) into name; returns 0 when there is none. */
static int finger_name(int index, char *name, size_t cap) {
    const char *dir = sensor_dir();
    DIR *d = dir ? opendir(dir) : NULL;
    if (!d) return 0;
    char **names = NULL;
    int n = 0, found = 0;
    for (struct dirent *e; (e = readdir(d));) {
        size_t len = strlen(e->d_name);
        if (len > 7 && strcmp(e->d_name + len - 7, ".fp.pgm") == 0) {
            names = realloc(names, (n + 1) * sizeof *names);
            names[n] = strndup(e->d_name, len - 7);
            n++;
        }
    }
    closedir(d);
    qsort(names, n, sizeof *names, by_name);
    if (index < n) { snprintf(name, cap, "%s/%s", dir, names[index]); found = 1; }
    for (int i = 0; i < n; i++) free(names[i]);
    free(names);
    return found;
}

typedef struct { int width, height; unsigned char *pixels; } image;

static int read_pgm(const char *base, const char *suffix, image *img) {
    char path[4096];
    int maxval;
    snprintf(path, sizeof path, "%s%s", base, suffix);
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    int ok = fscanf(f, "P5 %d %d %d", &img->width, &img->height, &maxval) == 3 && fgetc(f) != EOF &&
             img->width >= GRID && img->height >= GRID && maxval == 255;
    if (ok) {
        img->pixels = malloc((size_t)img->width * img->height);
        ok = fread(img->pixels, 1, (size_t)img->width * img->height, f) == (size_t)img->width * img->height;
        if (!ok) free(img->pixels);
    }
    fclose(f);
    return ok;
}

static void extract(const image *img, unsigned char *tmp) {
    for (int gy = 0; gy < GRID; gy++)
        for (int gx = 0; gx < GRID; gx++) {
            int x0 = gx * img->width / GRID, x1 = (gx + 1) * img->width / GRID;
            int y0 = gy * img->height / GRID, y1 = (gy + 1) * img->height / GRID;
            long sum = 0;
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++) sum += img->pixels[y * img->width + x];
            tmp[gy * GRID + gx] = (unsigned char)(sum / ((long)(x1 - x0) * (y1 - y0)));
        }
}

/* Correlation of two templates, from 0 (unrelated or opposed) to 100 (the same pattern). */
static int score(const unsigned char *a, const unsigned char *b) {
    double ma = 0, mb = 0, ab = 0, aa = 0, bb = 0;
    for (int i = 0; i < TEMPLATE_SIZE; i++) { ma += a[i]; mb += b[i]; }
    ma /= TEMPLATE_SIZE;
    mb /= TEMPLATE_SIZE;
    for (int i = 0; i < TEMPLATE_SIZE; i++) {
        ab += (a[i] - ma) * (b[i] - mb);
        aa += (a[i] - ma) * (a[i] - ma);
        bb += (b[i] - mb) * (b[i] - mb);
    }
    if (aa == 0 || bb == 0) return 0;
    double r = ab / sqrt(aa * bb);
    return r <= 0 ? 0 : (int)lround(r * 100);
}

/* Takes the device's next finger; templates are written only where fpTmp and fvTmp are given. */
static int capture(void *devHandle, unsigned char *fpImage, int *cbFP, unsigned char *fvImage, int *cbFV,
                   unsigned char *fpTmp, int *cbFPTmp, unsigned char *fvTmp, int *cbFVTmp) {
    if (!started) return ERR_INIT;
    device *d = find_device(devHandle);
    if (!d) return ERR_INVALID_HANDLE;
    if (!fpImage || !fvImage || !cbFP || !cbFV) return ERR_INVALID_PARAM;
    char base[4096];
    image fp = {0}, fv = {0};
    if (!finger_name(d->next_finger, base, sizeof base) || !read_pgm(base, ".fp.pgm", &fp)) return ERR_CAPTURE;
    if (!read_pgm(base, ".fv.pgm", &fv)) { free(fp.pixels); return ERR_CAPTURE; }
    int fpSize = fp.width * fp.height, fvSize = fv.width * fv.height, ret = ERR_OK;
    if (*cbFP < fpSize || *cbFV < fvSize || (fpTmp && (!cbFPTmp || *cbFPTmp < TEMPLATE_SIZE)) ||
        (fvTmp && (!cbFVTmp || *cbFVTmp < TEMPLATE_SIZE))) {
        ret = ERR_MEMORY_NOT_ENOUGH;
    } else {
        memcpy(fpImage, fp.pixels, fpSize);
        memcpy(fvImage, fv.pixels, fvSize);
        if (fpTmp) { extract(&fp, fpTmp); *cbFPTmp = TEMPLATE_SIZE; }
        if (fvTmp) { extract(&fv, fvTmp); *cbFVTmp = TEMPLATE_SIZE; }
        d->next_finger++;
    }
    *cbFP = fpSize;
    *cbFV = fvSize;
    free(fp.pixels);
    free(fv.pixels);
    return ret;
}

int ZKFingerVein_CaptureFingerVeinImage(void *devHandle, unsigned char *fpImage, int *cbFPImage,
                                        unsigned char *fvImage, int *cbFVImage) {
    return capture(devHandle, fpImage, cbFPImage, fvImage, cbFVImage, NULL, NULL, NULL, NULL);
}

int ZKFingerVein_CaptureFingerVeinImageAndTemplate(void *devHandle, unsigned char *fpImage, int *cbFPImage,
                                                   unsigned char *fvImage, int *cbFVImage,
                                                   unsigned char *fpTemplate, int *cbFPTemplate,
                                                   unsigned char *fvTemplate, int *cbFVTemplate) {
    return capture(devHandle, fpImage, cbFPImage, fvImage, cbFVImage, fpTemplate, cbFPTemplate, fvTemplate,
                   cbFVTemplate);
}

int ZKFingerVein_Verify(void *devHandle, int type, unsigned char *regTemplate, int cbRegTemplate,
                        unsigned char *verTemplate, int cbVerTemplate) {
    if (!started) return ERR_INIT;
    if (!find_device(devHandle)) return ERR_INVALID_HANDLE;
    if ((type != 0 && type != 1) || !regTemplate || !verTemplate || cbRegTemplate < TEMPLATE_SIZE ||
        cbVerTemplate < TEMPLATE_SIZE)
        return ERR_INVALID_PARAM;
    int s = score(regTemplate, verTemplate);
    if (s >= DEFAULT_THRESHOLD) return s;
    return type == 0 ? ERR_VERIFY_FP : ERR_VERIFY_FV;
}

/* The registration template of 1 to 3 templates: the mean of each cell. */
static void merge(unsigned char *tmp1, unsigned char *tmp2, unsigned char *tmp3, int count, unsigned char *out) {
    unsigned char *t[3] = {tmp1, tmp2, tmp3};
    for (int i = 0; i < TEMPLATE_SIZE; i++) {
        int sum = 0;
        for (int k = 0; k < count; k++) sum += t[k][i];
        out[i] = (unsigned char)((sum + count / 2) / count);
    }
}

static int bad_templates(unsigned char *tmp1, unsigned char *tmp2, unsigned char *tmp3, int count) {
    return count < 1 || count > 3 || !tmp1 || (count > 1 && !tmp2) || (count > 2 && !tmp3);
}

int ZKFingerVein_MergeFPEx(void *devHandle, unsigned char *tmp1, unsigned char *tmp2, unsigned char *tmp3,
                           int count, unsigned char *regTmp, int *cbRegTmp) {
    if (!started) return ERR_INIT;
    if (!find_device(devHandle)) return ERR_INVALID_HANDLE;
    if (bad_templates(tmp1, tmp2, tmp3, count) || !regTmp || !cbRegTmp) return ERR_INVALID_PARAM;
    if (*cbRegTmp < TEMPLATE_SIZE) { *cbRegTmp = TEMPLATE_SIZE; return ERR_MEMORY_NOT_ENOUGH; }
    merge(tmp1, tmp2, tmp3, count, regTmp);
    *cbRegTmp = TEMPLATE_SIZE;
    return ERR_OK;
}

void *ZKFingerVein_DBInit(void *devHandle) {
    if (!started || !find_device(devHandle)) return NULL;
    store *s = calloc(1, sizeof *s);
    for (int i = 0; i < 3; i++) s->threshold[i] = DEFAULT_THRESHOLD;
    s->next = stores;
    stores = s;
    return s;
}

int ZKFingerVein_DBFree(void *dbHandle) {
    if (!started) return ERR_INIT;
    for (store **p = &stores; *p; p = &(*p)->next) {
        if (*p == dbHandle) { store *s = *p; *p = s->next; free_store(s); return ERR_OK; }
    }
    return ERR_INVALID_HANDLE;
}

/* Checks the library, the store handle and the type; sets *s to the store when all hold. */
static int open_store(void *dbHandle, int type, store **s) {
    if (!started) return ERR_INIT;
    if (!(*s = find_store(dbHandle))) return ERR_INVALID_HANDLE;
    return type == 0 || type == 1 ? ERR_OK : ERR_INVALID_PARAM;
}

static void write_id(int id, unsigned char *buf) {
    for (int i = 0; i < 4; i++) buf[i] = (unsigned char)((unsigned)id >> (8 * i));
}

static int read_id(const unsigned char *buf) {
    return (int)(buf[0] | buf[1] << 8 | buf[2] << 16 | (unsigned)buf[3] << 24);
}

int ZKFingerVein_DBAddEx(void *dbHandle, int type, unsigned char *fvid, unsigned char *tmp1, unsigned char *tmp2,
                         unsigned char *tmp3, int count) {
    store *s;
    int ret = open_store(dbHandle, type, &s);
    if (ret != ERR_OK) return ret;
    if (!fvid || bad_templates(tmp1, tmp2, tmp3, count)) return ERR_INVALID_PARAM;
    entry *e = calloc(1, sizeof *e);
    merge(tmp1, tmp2, tmp3, count, e->tmp);
    e->id = ++s->serial[type];
    e->next = s->entries[type];
    s->entries[type] = e;
    write_id(e->id, fvid);
    return ERR_OK;
}

int ZKFingerVein_DBDel(void *dbHandle, int type, unsigned char *fid) {
    store *s;
    int ret = open_store(dbHandle, type, &s);
    if (ret != ERR_OK) return ret;
    if (!fid) return ERR_INVALID_PARAM;
    int id = read_id(fid);
    for (entry **p = &s->entries[type]; *p; p = &(*p)->next) {
        if ((*p)->id == id) { entry *e = *p; *p = e->next; free(e); return ERR_OK; }
    }
    return type == 0 ? ERR_DEL_FINGER : ERR_DEL_VEIN;
}

int ZKFingerVein_DBClear(void *dbHandle, int type) {
    store *s;
    int ret = open_store(dbHandle, type, &s);
    if (ret == ERR_OK) free_entries(&s->entries[type]);
    return ret;
}

int ZKFingerVein_DBCount(void *dbHandle, int type) {
    store *s;
    int ret = open_store(dbHandle, type, &s);
    if (ret != ERR_OK) return ret;
    int n = 0;
    for (entry *e = s->entries[type]; e; e = e->next) n++;
    return n;
}

/* The best score of template against the type's entries, whose number goes to *id; -1 when empty. */
static int best(store *s, int type, const unsigned char *template, int *id) {
    int top = -1;
    for (entry *e = s->entries[type]; e; e = e->next) {
        int sc = score(e->tmp, template);
        if (sc > top) { top = sc; *id = e->id; }
    }
    return top;
}

static int identified(int top, int threshold, int id, unsigned char *idBuf, int *scoreOut, int fail) {
    if (top < threshold) return fail;
    write_id(id, idBuf);
    *scoreOut = top;
    return ERR_OK;
}

int ZKFingerVein_DBIdentify(void *dbHandle, int type, unsigned char *verTemplate, int cbVerTemplate,
                            unsigned char *id, int *scoreOut) {
    store *s;
    int ret = open_store(dbHandle, type, &s), found = 0;
    if (ret != ERR_OK) return ret;
    if (!verTemplate || !id || !scoreOut || cbVerTemplate < TEMPLATE_SIZE) return ERR_INVALID_PARAM;
    int top = best(s, type, verTemplate, &found);
    return identified(top, s->threshold[type], found, id, scoreOut, type == 0 ? ERR_VERIFY_FP : ERR_VERIFY_FV);
}

/* Mode 0 and 1 search one type; mode 2 fuses, as their mean, both scores of each number held in both
 * types, and fails with ERR_FAIL below the hybrid threshold. */
int ZKFingerVein_DBHybridIdentify(void *dbHandle, int mode, unsigned char *verFPTemplate, int cbVerFPTemplate,
                                  unsigned char *verFVTemplate, int cbVerFVTemplate, unsigned char *id,
                                  int *scoreOut) {
    if (mode == 0) return ZKFingerVein_DBIdentify(dbHandle, 0, verFPTemplate, cbVerFPTemplate, id, scoreOut);
    if (mode == 1) return ZKFingerVein_DBIdentify(dbHandle, 1, verFVTemplate, cbVerFVTemplate, id, scoreOut);
    store *s;
    int ret = open_store(dbHandle, mode == 2 ? 0 : -1, &s), top = -1, found = 0;
    if (ret != ERR_OK) return ret;
    if (!verFPTemplate || !verFVTemplate || !id || !scoreOut || cbVerFPTemplate < TEMPLATE_SIZE ||
        cbVerFVTemplate < TEMPLATE_SIZE)
        return ERR_INVALID_PARAM;
    for (entry *f = s->entries[0]; f; f = f->next)
        for (entry *v = s->entries[1]; v; v = v->next) {
            if (f->id != v->id) continue;
            int fused = (score(f->tmp, verFPTemplate) + score(v->tmp, verFVTemplate) + 1) / 2;
            if (fused > top) { top = fused; found = f->id; }
        }
    return identified(top, s->threshold[2], found, id, scoreOut, ERR_FAIL);
}

int ZKFingerVein_SetThreshold(void *hDBCache, int code, int value) {
    store *s;
    int ret = open_store(hDBCache, 0, &s);
    if (ret != ERR_OK) return ret;
    if (code < 0 || code > 2) return ERR_INVALID_PARAM;
    s->threshold[code] = value;
    return ERR_OK;
}

int ZKFingerVein_GetThreshold(void *hDBCache, int code, int *value) {
    store *s;
    int ret = open_store(hDBCache, 0, &s);
    if (ret != ERR_OK) return ret;
    if (code < 0 || code > 2 || !value) return ERR_INVALID_PARAM;
    *value = s->threshold[code];
    return ERR_OK;
}
