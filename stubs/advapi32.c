/* Stand-in for the Windows service control manager, built as libadvapi32.so so that --install runs
 * under Mono. It holds only the calls that --install makes and keeps the registered services in a
 * text file, named by SCM_STANDIN_FILE (default scm-services.txt in the current folder), one line per
 * service and one per failure-actions setting. Strings arrive as UTF-16; errors are left in errno,
 * which Mono hands on as the last Win32 error. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_SERVICE_EXISTS 1073

struct action { int32_t type; uint32_t delay; };
struct failure { uint32_t reset; uint16_t *reboot, *command; uint32_t count; struct action *actions; };

static const char *store(void) {
    const char *file = getenv("SCM_STANDIN_FILE");
    return file && *file ? file : "scm-services.txt";
}

/* A UTF-16 string as newly allocated UTF-8; NULL gives "". */
static char *utf8(const uint16_t *text) {
    size_t n = 0;
    while (text && text[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return out;
}

static int registered(const char *name) {
    FILE *file = fopen(store(), "r");
    if (!file) return 0;
    char line[4096], prefix[1024];
    snprintf(prefix, sizeof prefix, "service\tname=%s\t", name);
    int found = 0;
    while (!found && fgets(line, sizeof line, file)) found = strncmp(line, prefix, strlen(prefix)) == 0;
    fclose(file);
    return found;
}

/* A manager handle holds "", a service handle its service's name. */
void *OpenSCManagerW(const uint16_t *machine, const uint16_t *database, uint32_t access) {
    (void)machine; (void)database; (void)access;
    return utf8(NULL);
}

void *CreateServiceW(void *manager, const uint16_t *name, const uint16_t *display, uint32_t access,
                     uint32_t type, uint32_t start, uint32_t error, const uint16_t *binary,
                     const uint16_t *group, void *tag, const uint16_t *deps, const uint16_t *account,
                     const uint16_t *password) {
    (void)access; (void)group; (void)tag; (void)deps; (void)account; (void)password;
    if (!manager || !name || !*name) { errno = ERROR_INVALID_PARAMETER; return NULL; }
    char *service = utf8(name);
    if (registered(service)) { free(service); errno = ERROR_SERVICE_EXISTS; return NULL; }
    FILE *file = fopen(store(), "a");
    if (!file) { int saved = errno; free(service); errno = saved; return NULL; }
    char *shown = utf8(display), *path = utf8(binary);
    fprintf(file, "service\tname=%s\tdisplay=%s\ttype=%u\tstart=%u\terror=%u\tbinary=%s\n", service, shown, type, start, error, path);
    fclose(file);
    free(shown); free(path);
    return service;
}

int ChangeServiceConfig2W(void *service, uint32_t level, const struct failure *info) {
    if (!service || !*(char *)service || level != 2 || !info) { errno = ERROR_INVALID_PARAMETER; return 0; }
    FILE *file = fopen(store(), "a");
    if (!file) return 0;
    fprintf(file, "failure\tname=%s\treset=%u\tactions=", (char *)service, info->reset);
    for (uint32_t i = 0; i < info->count; i++) fprintf(file, "%s%d:%u", i ? " " : "", info->actions[i].type, info->actions[i].delay);
    fputc('\n', file);
    fclose(file);
    return 1;
}

int CloseServiceHandle(void *handle) {
    if (!handle) { errno = ERROR_INVALID_PARAMETER; return 0; }
    free(handle);
    return 1;
}
