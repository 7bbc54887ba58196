/*
 * Stand-in for the Windows kernel32.dll profile (INI file) functions, built as libkernel32.so so
 * that Mono on Linux finds it for [DllImport("kernel32")]. Only the two functions that the
 * callers use are here: GetPrivateProfileString and WritePrivateProfileString (001
 * src/ssApplication.cs reads its INI file with them). Our own code, written from the documented
 * behaviour of the Windows functions:
 *  - section and key names are matched case-insensitively, ignoring blanks around them;
 *  - values are trimmed and lose one pair of enclosing quotes ("..." or '...');
 *  - a missing file, section or key gives the default (trailing blanks trimmed);
 *  - the result is cut to size-1 bytes and NUL-terminated; the return value is the number of
 *    bytes copied, without the NUL;
 *  - a NULL section lists the section names, a NULL key lists the keys of the section, each
 *    NUL-terminated, with an extra NUL at the end;
 *  - lines starting with ';' or '#' are comments.
 * Paths may come from Windows-style code (cHomeDir + "\\" + name): '\\' is read as '/', and a
 * path that does not exist as written is looked up again component by component ignoring case.
 * Strings arrive as UTF-8 (Mono marshals char* strings as UTF-8).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* ---- paths ------------------------------------------------------------------------------ */

/* Copies path with '\\' turned into '/', runs of '/' collapsed and "." / ".." components
 * folded away as Windows does before it opens a file. Caller frees. */
static char *unix_path(const char *path)
{
    size_t n = strlen(path);
    char *out = malloc(n + 2);
    size_t j = 0;
    if (!out) return NULL;
    int absolute = path[0] == '/' || path[0] == '\\';
    size_t root = absolute ? 1 : 0;   /* ".." never climbs above this */
    if (absolute) out[j++] = '/';
    size_t i = 0;
    while (i < n) {
        while (i < n && (path[i] == '/' || path[i] == '\\')) i++;
        size_t start = i;
        while (i < n && path[i] != '/' && path[i] != '\\') i++;
        size_t len = i - start;
        if (len == 0 || (len == 1 && path[start] == '.')) continue;
        if (len == 2 && path[start] == '.' && path[start + 1] == '.') {
            size_t k = j;
            while (k > root && out[k - 1] == '/') k--;
            size_t seg = k;
            while (seg > root && out[seg - 1] != '/') seg--;
            if (k > root && !(k - seg == 2 && out[seg] == '.' && out[seg + 1] == '.')) { j = seg; continue; }
            if (absolute) continue;
        }
        memcpy(out + j, path + start, len);
        j += len;
        out[j++] = '/';
    }
    if (j > root) j--;                 /* drop the trailing '/' */
    out[j] = 0;
    if (j == 0) { out[0] = '.'; out[1] = 0; }
    return out;
}

/* Resolves each component of path ignoring case when the exact name does not exist. Returns a
 * new string: the resolved path when every existing component was found, or the path as given
 * otherwise (so that a file to be created keeps its given name in a resolved folder). */
static char *resolve_path(const char *given)
{
    char *path = unix_path(given);
    struct stat st;
    if (!path) return NULL;
    if (stat(path, &st) == 0) return path;

    size_t cap = strlen(path) + 2;
    char *out = calloc(cap, 1);
    if (!out) return path;
    const char *p = path;
    if (*p == '/') { strcpy(out, "/"); p++; }
    else strcpy(out, "");

    while (*p) {
        const char *slash = strchr(p, '/');
        size_t len = slash ? (size_t)(slash - p) : strlen(p);
        char comp[NAME_MAX + 1];
        if (len > NAME_MAX) { free(out); return path; }
        memcpy(comp, p, len);
        comp[len] = 0;

        size_t base = strlen(out);
        char *try_path = malloc(base + len + 2);
        if (!try_path) { free(out); return path; }
        sprintf(try_path, "%s%s", out, comp);
        const char *found = comp;
        char match[NAME_MAX + 1];
        if (stat(try_path, &st) != 0) {
            DIR *d = opendir(base ? out : ".");
            found = NULL;
            if (d) {
                struct dirent *e;
                while ((e = readdir(d)) != NULL) {
                    if (strcasecmp(e->d_name, comp) == 0) {
                        strncpy(match, e->d_name, NAME_MAX);
                        match[NAME_MAX] = 0;
                        found = match;
                        break;
                    }
                }
                closedir(d);
            }
            if (!found) {
                free(try_path);
                if (!slash) {          /* only the last name is missing: keep it as given */
                    strcat(out, comp);
                    free(path);
                    return out;
                }
                free(out);
                return path;
            }
        }
        free(try_path);
        strcat(out, found);
        if (slash) { strcat(out, "/"); p = slash + 1; }
        else break;
    }
    free(path);
    return out;
}

/* ---- reading ---------------------------------------------------------------------------- */

typedef struct { char **lines; size_t count; int crlf; } ini_file;

static void ini_free(ini_file *f)
{
    for (size_t i = 0; i < f->count; i++) free(f->lines[i]);
    free(f->lines);
    f->lines = NULL;
    f->count = 0;
}

/* Reads the file into lines without their line ends. Returns 0 when it can't be opened. */
static int ini_load(const char *path, ini_file *f)
{
    FILE *fp = fopen(path, "rb");
    memset(f, 0, sizeof *f);
    if (!fp) return 0;
    char *line = NULL;
    size_t cap = 0, alloc = 0;
    ssize_t n;
    int first = 1;
    while ((n = getline(&line, &cap, fp)) >= 0) {
        if (n > 0 && line[n - 1] == '\n') { line[--n] = 0; if (n > 0 && line[n - 1] == '\r') { line[--n] = 0; f->crlf = 1; } }
        char *text = line;
        if (first && (unsigned char)text[0] == 0xEF && (unsigned char)text[1] == 0xBB && (unsigned char)text[2] == 0xBF)
            text += 3;          /* UTF-8 byte order mark */
        first = 0;
        if (f->count == alloc) {
            alloc = alloc ? alloc * 2 : 32;
            char **grown = realloc(f->lines, alloc * sizeof(char *));
            if (!grown) break;
            f->lines = grown;
        }
        f->lines[f->count++] = strdup(text);
    }
    free(line);
    fclose(fp);
    return 1;
}

/* Trims blanks at both ends in place; returns the start. */
static char *trim(char *s)
{
    while (*s && isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* If line is "[name]", writes the trimmed name into a new string and returns it. */
static char *section_name(const char *line)
{
    char *copy = strdup(line), *t = trim(copy);
    char *result = NULL;
    if (*t == '[') {
        char *close = strchr(t, ']');
        if (close) { *close = 0; result = strdup(trim(t + 1)); }
    }
    free(copy);
    return result;
}

static int is_comment_or_blank(const char *line)
{
    while (*line && isspace((unsigned char)*line)) line++;
    return *line == 0 || *line == ';' || *line == '#';
}

/* Splits "key=value" into trimmed key and value (new strings). Returns 0 for other lines. */
static int split_entry(const char *line, char **key, char **value)
{
    if (is_comment_or_blank(line)) return 0;
    char *copy = strdup(line);
    char *eq = strchr(copy, '=');
    if (!eq) { free(copy); return 0; }
    *eq = 0;
    *key = strdup(trim(copy));
    char *v = trim(eq + 1);
    size_t len = strlen(v);
    if (len >= 2 && (v[0] == '"' || v[0] == '\'') && v[len - 1] == v[0]) { v[len - 1] = 0; v++; }
    *value = strdup(v);
    free(copy);
    return 1;
}

/* Length of the longest prefix of s that fits in max bytes without cutting a UTF-8 sequence. */
static size_t utf8_fit(const char *s, size_t len, size_t max)
{
    if (len <= max) return len;
    size_t n = max;
    while (n > 0 && ((unsigned char)s[n] & 0xC0) == 0x80) n--;
    return n;
}

/* Appends s (and its NUL) to a list buffer; returns 0 when the buffer is full. */
static int list_add(char *buf, uint32_t size, uint32_t *used, const char *s)
{
    size_t len = strlen(s);
    if (size < 2) return 0;
    if (*used + len + 2 > size) {
        size_t fit = size - *used >= 2 ? utf8_fit(s, len, size - *used - 2) : 0;
        memcpy(buf + *used, s, fit);
        *used += fit;
        buf[(*used)++] = 0;
        buf[*used] = 0;
        return 0;
    }
    memcpy(buf + *used, s, len + 1);
    *used += len + 1;
    buf[*used] = 0;
    return 1;
}

EXPORT uint32_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                        char *ret, uint32_t size, const char *file)
{
    if (!ret || size == 0) return 0;
    ret[0] = 0;
    if (size > 1) ret[1] = 0;

    ini_file f;
    int loaded = 0;
    if (file) {
        char *path = resolve_path(file);
        if (path) { loaded = ini_load(path, &f); free(path); }
    }

    /* Lists: every section name, or every key of one section. */
    if (!section || !key) {
        uint32_t used = 0;
        int in_section = 0, truncated = 0;
        if (loaded) {
            for (size_t i = 0; i < f.count; i++) {
                char *name = section_name(f.lines[i]);
                if (name) {
                    in_section = section && strcasecmp(name, section) == 0;
                    if (!section && !list_add(ret, size, &used, name)) { truncated = 1; free(name); break; }
                    free(name);
                    continue;
                }
                char *k, *v;
                if (section && in_section && split_entry(f.lines[i], &k, &v)) {
                    int ok = list_add(ret, size, &used, k);
                    free(k); free(v);
                    if (!ok) { truncated = 1; break; }
                }
            }
            ini_free(&f);
        }
        return truncated && size >= 2 ? size - 2 : used;
    }

    char *value = NULL;
    if (loaded) {
        int in_section = 0;
        for (size_t i = 0; i < f.count && !value; i++) {
            char *name = section_name(f.lines[i]);
            if (name) { in_section = strcasecmp(name, section) == 0; free(name); continue; }
            char *k, *v;
            if (in_section && split_entry(f.lines[i], &k, &v)) {
                if (strcasecmp(k, key) == 0) value = v; else free(v);
                free(k);
            }
        }
        ini_free(&f);
    }
    if (!value) {
        char *d = strdup(def ? def : "");
        char *e = d + strlen(d);
        while (e > d && isspace((unsigned char)e[-1])) *--e = 0;
        value = d;
    }
    size_t n = utf8_fit(value, strlen(value), size - 1);
    memcpy(ret, value, n);
    ret[n] = 0;
    free(value);
    return (uint32_t)n;
}

/* Windows also exports the explicit narrow name. */
EXPORT uint32_t GetPrivateProfileStringA(const char *section, const char *key, const char *def,
                                         char *ret, uint32_t size, const char *file)
{
    return GetPrivateProfileString(section, key, def, ret, size, file);
}

/* ---- writing ---------------------------------------------------------------------------- */

static int ini_save(const char *path, ini_file *f)
{
    const char *eol = f->crlf ? "\r\n" : "\n";
    size_t plen = strlen(path);
    char *tmp = malloc(plen + 32);
    if (!tmp) return 0;
    snprintf(tmp, plen + 32, "%s.tmp%ld", path, (long)getpid());
    FILE *fp = fopen(tmp, "wb");
    if (!fp) { free(tmp); return 0; }
    int ok = 1;
    for (size_t i = 0; i < f->count && ok; i++)
        ok = fputs(f->lines[i], fp) >= 0 && fputs(eol, fp) >= 0;
    ok = (fclose(fp) == 0) && ok;
    struct stat st;
    if (ok && stat(path, &st) == 0) chmod(tmp, st.st_mode & 07777);
    if (ok) ok = rename(tmp, path) == 0;
    if (!ok) unlink(tmp);
    free(tmp);
    return ok;
}

static int ini_insert(ini_file *f, size_t at, char *line)
{
    char **grown = realloc(f->lines, (f->count + 1) * sizeof(char *));
    if (!grown) return 0;
    f->lines = grown;
    memmove(f->lines + at + 1, f->lines + at, (f->count - at) * sizeof(char *));
    f->lines[at] = line;
    f->count++;
    return 1;
}

static void ini_remove(ini_file *f, size_t at)
{
    free(f->lines[at]);
    memmove(f->lines + at, f->lines + at + 1, (f->count - at - 1) * sizeof(char *));
    f->count--;
}

static char *join3(const char *a, const char *b, const char *c)
{
    size_t n = strlen(a) + strlen(b) + strlen(c) + 1;
    char *s = malloc(n);
    if (s) snprintf(s, n, "%s%s%s", a, b, c);
    return s;
}

/* Writes key=value into section (creating both as needed); a NULL value deletes the key, a
 * NULL key deletes the whole section. Returns non-zero on success. */
EXPORT int64_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                         const char *file)
{
    if (!section || !file) return 0;
    char *path = resolve_path(file);
    if (!path) return 0;

    ini_file f;
    if (!ini_load(path, &f)) {
        if (errno != ENOENT) { free(path); return 0; }
        memset(&f, 0, sizeof f);
        f.crlf = 1;            /* a new file gets Windows line ends, as the real function writes */
    }

    /* Find the section: its header line and the end of its last entry. */
    long header = -1;
    size_t end = 0;            /* index after the last non-blank line of the section */
    for (size_t i = 0; i < f.count; i++) {
        char *name = section_name(f.lines[i]);
        if (name) {
            int same = strcasecmp(name, section) == 0;
            free(name);
            if (header >= 0) break;
            if (same) { header = (long)i; end = i + 1; }
            continue;
        }
        if (header >= 0 && !is_comment_or_blank(f.lines[i])) end = i + 1;
    }

    int ok = 1;
    if (!key) {
        if (header >= 0) {
            size_t stop = (size_t)header + 1;
            while (stop < f.count) {
                char *name = section_name(f.lines[stop]);
                if (name) { free(name); break; }
                stop++;
            }
            for (size_t i = stop; i > (size_t)header; i--) ini_remove(&f, i - 1);
            ok = ini_save(path, &f);
        }
    } else {
        long at = -1;
        if (header >= 0) {
            for (size_t i = (size_t)header + 1; i < end; i++) {
                char *k, *v;
                if (split_entry(f.lines[i], &k, &v)) {
                    int same = strcasecmp(k, key) == 0;
                    free(k); free(v);
                    if (same) { at = (long)i; break; }
                }
            }
        }
        if (!value) {
            if (at >= 0) { ini_remove(&f, (size_t)at); ok = ini_save(path, &f); }
        } else {
            char *entry = join3(key, "=", value);
            if (!entry) ok = 0;
            else if (at >= 0) { free(f.lines[at]); f.lines[at] = entry; }
            else if (header >= 0) ok = ini_insert(&f, end, entry);
            else {
                char *head = join3("[", section, "]");
                ok = head && ini_insert(&f, f.count, head) && ini_insert(&f, f.count, entry);
            }
            if (ok) ok = ini_save(path, &f);
        }
    }
    ini_free(&f);
    free(path);
    return ok ? 1 : 0;
}

EXPORT int64_t WritePrivateProfileStringA(const char *section, const char *key, const char *value,
                                          const char *file)
{
    return WritePrivateProfileString(section, key, value, file);
}
