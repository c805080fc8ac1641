/* Stand-in for the COM runtime's CoCreateInstance (ole32) with the one class F.I.R.E. creates:
 * an ADOX Catalog whose Create makes the empty file named by "Data Source=" (an empty file is
 * an empty SQLite database). Built as libole32.so; Mono finds it through LD_LIBRARY_PATH. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

typedef struct Catalog Catalog;
typedef struct {
    int32_t (*QueryInterface)(Catalog *, const void *, void **);
    uint32_t (*AddRef)(Catalog *);
    uint32_t (*Release)(Catalog *);
    int32_t (*Create)(Catalog *, const uint16_t *);
} CatalogVtbl;
struct Catalog { const CatalogVtbl *vtbl; uint32_t refs; };

static int32_t QueryInterface(Catalog *self, const void *iid, void **out)
{
    (void)iid;
    self->refs++;
    *out = self;
    return 0;
}

static uint32_t AddRef(Catalog *self) { return ++self->refs; }

static uint32_t Release(Catalog *self)
{
    uint32_t left = --self->refs;
    if (left == 0)
        free(self);
    return left;
}

static int32_t Create(Catalog *self, const uint16_t *connect)
{
    static const char key[] = "data source=";
    char text[4096];
    size_t n = 0;
    (void)self;
    while (connect && connect[n] && n < sizeof(text) - 1) {
        text[n] = (char)connect[n];
        n++;
    }
    text[n] = 0;
    for (char *p = text; *p; p++) {
        if (strncasecmp(p, key, sizeof(key) - 1) == 0) {
            char *path = p + sizeof(key) - 1;
            char *end = strchr(path, ';');
            if (end)
                *end = 0;
            for (char *c = path; *c; c++)
                if (*c == '\\')
                    *c = '/';
            FILE *f = fopen(path, "wb");
            if (!f)
                return (int32_t)0x80004005; /* E_FAIL */
            fclose(f);
            return 0;
        }
    }
    return (int32_t)0x80070057; /* E_INVALIDARG */
}

static const CatalogVtbl vtbl = { QueryInterface, AddRef, Release, Create };

int32_t CoCreateInstance(const void *clsid, void *outer, uint32_t context, const void *iid, void **out)
{
    (void)clsid; (void)outer; (void)context; (void)iid;
    Catalog *c = malloc(sizeof(Catalog));
    c->vtbl = &vtbl;
    c->refs = 1;
    *out = c;
    return 0;
}
