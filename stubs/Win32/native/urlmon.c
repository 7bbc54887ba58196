/*
 * Stand-in for the Windows urlmon.dll function URLDownloadToFile, built as libUrlmon.so so that
 * Mono on Linux finds it for [DllImport("Urlmon.dll")] (001 src/ssFunctions.cs, used by ssAMFI
 * and 003 shNSE). Our own code: a plain HTTP/1.1 GET over a socket (the outside services the
 * project reaches from here are stand-ins on 127.0.0.1 over http), following redirects, reading
 * Content-Length, chunked or until-close bodies, and writing the body to the file only when the
 * answer is a 2xx status. https:// is not supported and fails like an unreachable address.
 *
 *   HRESULT URLDownloadToFile(IUnknown *pCaller, LPCSTR szURL, LPCSTR szFileName,
 *                             DWORD dwReserved, LPBINDSTATUSCALLBACK lpfnCB)
 *
 * returns 0 (S_OK) on success, an INET_E_* HRESULT otherwise. The caller (pCaller), reserved
 * word and callback are not used. The file path may carry Windows '\\' separators: they are
 * read as '/'. Strings arrive as UTF-8 (Mono marshals char* strings as UTF-8).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <sys/types.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

#define S_OK                        0x00000000
#define E_INVALIDARG                0x80070057
#define E_OUTOFMEMORY               0x8007000E
#define INET_E_INVALID_URL          0x800C0002
#define INET_E_NO_SESSION           0x800C0003
#define INET_E_CANNOT_CONNECT       0x800C0004
#define INET_E_RESOURCE_NOT_FOUND   0x800C0005
#define INET_E_DOWNLOAD_FAILURE     0x800C0008
#define INET_E_CONNECTION_TIMEOUT   0x800C000B
#define INET_E_INVALID_REQUEST      0x800C000C
#define INET_E_REDIRECT_FAILED      0x800C0014
#define INET_E_UNKNOWN_PROTOCOL     0x800C000D
#define E_ACCESSDENIED              0x80070005  /* the target file cannot be written */

#define MAX_REDIRECTS 10
#define TIMEOUT_SECONDS 120

typedef struct {
    char host[256];
    char port[8];
    char *path;     /* malloc'd, starts with '/' */
} url_parts;

/* Parses http://host[:port][/path][?query]. Returns 0 on success or an HRESULT. */
static uint32_t parse_url(const char *url, url_parts *u)
{
    memset(u, 0, sizeof *u);
    while (isspace((unsigned char)*url)) url++;
    if (strncasecmp(url, "http://", 7) != 0)
        return strncasecmp(url, "https://", 8) == 0 || strstr(url, "://") ? INET_E_UNKNOWN_PROTOCOL : INET_E_INVALID_URL;
    const char *p = url + 7;
    const char *at = NULL;
    const char *end = p + strcspn(p, "/?#");
    for (const char *q = p; q < end; q++) if (*q == '@') at = q;   /* drop user:password@ */
    if (at) p = at + 1;
    const char *colon = NULL;
    if (*p == '[') {                                            /* [IPv6]:port */
        const char *close = memchr(p, ']', end - p);
        if (!close) return INET_E_INVALID_URL;
        if ((size_t)(close - p - 1) >= sizeof u->host) return INET_E_INVALID_URL;
        memcpy(u->host, p + 1, close - p - 1);
        if (close + 1 < end && close[1] == ':') colon = close + 1;
    } else {
        colon = memchr(p, ':', end - p);
        const char *hend = colon ? colon : end;
        if (hend == p || (size_t)(hend - p) >= sizeof u->host) return INET_E_INVALID_URL;
        memcpy(u->host, p, hend - p);
    }
    if (colon) {
        size_t n = end - colon - 1;
        if (n == 0 || n >= sizeof u->port) return INET_E_INVALID_URL;
        memcpy(u->port, colon + 1, n);
        for (size_t i = 0; i < n; i++) if (!isdigit((unsigned char)u->port[i])) return INET_E_INVALID_URL;
    } else strcpy(u->port, "80");

    const char *rest = end;
    size_t rlen = strcspn(rest, "#");
    u->path = malloc(rlen + 2);
    if (!u->path) return E_OUTOFMEMORY;
    size_t j = 0;
    if (*rest != '/') u->path[j++] = '/';
    for (size_t i = 0; i < rlen; i++) {
        if (rest[i] == ' ') continue;              /* spaces are not allowed in a request line */
        u->path[j++] = rest[i];
    }
    u->path[j] = 0;
    return S_OK;
}

static int connect_to(const url_parts *u, uint32_t *hr)
{
    struct addrinfo hints, *res = NULL, *ai;
    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(u->host, u->port, &hints, &res) != 0) { *hr = INET_E_RESOURCE_NOT_FOUND; return -1; }
    int fd = -1;
    for (ai = res; ai; ai = ai->ai_next) {
        fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (fd < 0) continue;
        struct timeval tv = { TIMEOUT_SECONDS, 0 };
        setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
        setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
        if (connect(fd, ai->ai_addr, ai->ai_addrlen) == 0) break;
        close(fd);
        fd = -1;
    }
    freeaddrinfo(res);
    if (fd < 0) *hr = INET_E_CANNOT_CONNECT;
    return fd;
}

static int send_all(int fd, const char *buf, size_t len)
{
    while (len > 0) {
        ssize_t n = send(fd, buf, len, MSG_NOSIGNAL);
        if (n < 0) { if (errno == EINTR) continue; return 0; }
        buf += n;
        len -= (size_t)n;
    }
    return 1;
}

/* A small buffered reader over the socket. */
typedef struct { int fd; char buf[16384]; size_t pos, len; int error; } reader;

static int rd_fill(reader *r)
{
    if (r->pos < r->len) return 1;
    for (;;) {
        ssize_t n = recv(r->fd, r->buf, sizeof r->buf, 0);
        if (n < 0 && errno == EINTR) continue;
        if (n < 0) { r->error = errno == EAGAIN || errno == EWOULDBLOCK ? 2 : 1; return 0; }
        if (n == 0) return 0;
        r->pos = 0;
        r->len = (size_t)n;
        return 1;
    }
}

/* Reads one line (without CR LF) into out. Returns 0 at end of stream before any byte. */
static int rd_line(reader *r, char *out, size_t cap)
{
    size_t n = 0;
    int any = 0;
    while (rd_fill(r)) {
        char c = r->buf[r->pos++];
        any = 1;
        if (c == '\n') break;
        if (c != '\r' && n + 1 < cap) out[n++] = c;
    }
    out[n] = 0;
    return any;
}

/* Copies up to want bytes (or all when want < 0) to fp. Returns 1 when the body was complete. */
static int rd_copy(reader *r, FILE *fp, long long want)
{
    while (want != 0) {
        if (!rd_fill(r)) return want < 0 && !r->error;
        size_t avail = r->len - r->pos;
        size_t take = want >= 0 && (long long)avail > want ? (size_t)want : avail;
        if (fp && fwrite(r->buf + r->pos, 1, take, fp) != take) return 0;
        r->pos += take;
        if (want > 0) want -= (long long)take;
    }
    return 1;
}

static char *unix_path(const char *path)
{
    char *out = strdup(path);
    if (out) for (char *p = out; *p; p++) if (*p == '\\') *p = '/';
    return out;
}

/* Builds the absolute URL for a Location header relative to the current one. */
static char *resolve_location(const url_parts *u, const char *loc)
{
    while (isspace((unsigned char)*loc)) loc++;
    if (strstr(loc, "://")) return strdup(loc);
    size_t n = strlen(u->host) + strlen(loc) + strlen(u->path) + 32;
    char *out = malloc(n);
    if (!out) return NULL;
    if (loc[0] == '/' && loc[1] == '/') { snprintf(out, n, "http:%s", loc); return out; }
    int v6 = strchr(u->host, ':') != NULL;
    int len = snprintf(out, n, "http://%s%s%s:%s", v6 ? "[" : "", u->host, v6 ? "]" : "", u->port);
    if (loc[0] == '/') snprintf(out + len, n - len, "%s", loc);
    else {
        size_t dir = strcspn(u->path, "?");
        while (dir > 0 && u->path[dir - 1] != '/') dir--;
        snprintf(out + len, n - len, "%.*s%s", (int)dir, u->path, loc);
    }
    return out;
}

/* One request. On a redirect *next_url is set and 0 returned; on success the body is in tmp. */
static uint32_t fetch_once(const char *url, const char *tmp, char **next_url)
{
    url_parts u;
    uint32_t hr = parse_url(url, &u);
    if (hr) { free(u.path); return hr; }

    int fd = connect_to(&u, &hr);
    if (fd < 0) { free(u.path); return hr; }

    int v6 = strchr(u.host, ':') != NULL;
    size_t reqcap = strlen(u.path) + strlen(u.host) + 256;
    char *req = malloc(reqcap);
    if (!req) { close(fd); free(u.path); return E_OUTOFMEMORY; }
    int reqlen = snprintf(req, reqcap,
                          "GET %s HTTP/1.1\r\nHost: %s%s%s%s%s\r\nUser-Agent: Mozilla/4.0 (compatible; urlmon stand-in)\r\n"
                          "Accept: */*\r\nAccept-Encoding: identity\r\nConnection: close\r\n\r\n",
                          u.path, v6 ? "[" : "", u.host, v6 ? "]" : "",
                          strcmp(u.port, "80") ? ":" : "", strcmp(u.port, "80") ? u.port : "");
    int sent = send_all(fd, req, (size_t)reqlen);
    free(req);
    if (!sent) { close(fd); free(u.path); return INET_E_DOWNLOAD_FAILURE; }

    static __thread reader r;
    memset(&r, 0, sizeof r);
    r.fd = fd;
    char line[8192];
    int status = 0;
    do {                                            /* skip interim 1xx answers */
        if (!rd_line(&r, line, sizeof line)) { close(fd); free(u.path); return r.error == 2 ? INET_E_CONNECTION_TIMEOUT : INET_E_DOWNLOAD_FAILURE; }
        if (strncmp(line, "HTTP/", 5) != 0) { close(fd); free(u.path); return INET_E_DOWNLOAD_FAILURE; }
        const char *sp = strchr(line, ' ');
        status = sp ? atoi(sp + 1) : 0;
        long long clen = -1;
        int chunked = 0;
        char *location = NULL;
        while (rd_line(&r, line, sizeof line) && line[0]) {
            char *colon = strchr(line, ':');
            if (!colon) continue;
            *colon = 0;
            char *val = colon + 1;
            while (isspace((unsigned char)*val)) val++;
            if (strcasecmp(line, "Content-Length") == 0) clen = atoll(val);
            else if (strcasecmp(line, "Transfer-Encoding") == 0 && strcasestr(val, "chunked")) chunked = 1;
            else if (strcasecmp(line, "Location") == 0) { free(location); location = strdup(val); }
        }
        if (status >= 100 && status < 200) { free(location); continue; }

        if (status >= 300 && status < 400 && status != 304) {
            if (!location) { close(fd); free(u.path); return INET_E_REDIRECT_FAILED; }
            *next_url = resolve_location(&u, location);
            free(location);
            close(fd);
            free(u.path);
            return *next_url ? S_OK : E_OUTOFMEMORY;
        }
        free(location);
        if (status < 200 || status >= 300) {
            close(fd);
            free(u.path);
            return status == 404 || status == 410 ? INET_E_RESOURCE_NOT_FOUND
                 : status == 400 ? INET_E_INVALID_REQUEST : INET_E_DOWNLOAD_FAILURE;
        }

        FILE *fp = fopen(tmp, "wb");
        if (!fp) { close(fd); free(u.path); return E_ACCESSDENIED; }
        int ok = 1;
        if (chunked) {
            for (;;) {
                if (!rd_line(&r, line, sizeof line)) { ok = 0; break; }
                long long size = strtoll(line, NULL, 16);
                if (size <= 0) { while (rd_line(&r, line, sizeof line) && line[0]) {} break; }  /* trailers */
                if (!rd_copy(&r, fp, size)) { ok = 0; break; }
                rd_line(&r, line, sizeof line);      /* CR LF after the chunk */
            }
        } else ok = rd_copy(&r, fp, clen);
        ok = (fclose(fp) == 0) && ok;
        close(fd);
        free(u.path);
        if (!ok) { unlink(tmp); return r.error == 2 ? INET_E_CONNECTION_TIMEOUT : INET_E_DOWNLOAD_FAILURE; }
        return S_OK;
    } while (1);
}

EXPORT uint32_t URLDownloadToFile(void *pCaller, const char *szURL, const char *szFileName,
                                  uint32_t dwReserved, void *lpfnCB)
{
    (void)pCaller; (void)dwReserved; (void)lpfnCB;
    if (!szURL || !szFileName || !*szFileName) return E_INVALIDARG;

    char *target = unix_path(szFileName);
    if (!target) return E_OUTOFMEMORY;
    size_t tlen = strlen(target) + 40;
    char *tmp = malloc(tlen);
    if (!tmp) { free(target); return E_OUTOFMEMORY; }
    snprintf(tmp, tlen, "%s.part%ld", target, (long)getpid());

    char *url = strdup(szURL);
    uint32_t hr = INET_E_REDIRECT_FAILED;
    for (int i = 0; url && i <= MAX_REDIRECTS; i++) {
        char *next = NULL;
        hr = fetch_once(url, tmp, &next);
        free(url);
        url = NULL;
        if (hr != S_OK) break;
        if (!next) {                                /* the body is in tmp */
            if (rename(tmp, target) != 0) { unlink(tmp); hr = E_ACCESSDENIED; }
            break;
        }
        url = next;
        hr = INET_E_REDIRECT_FAILED;
    }
    free(url);
    free(tmp);
    free(target);
    return hr;
}

EXPORT uint32_t URLDownloadToFileA(void *pCaller, const char *szURL, const char *szFileName,
                                   uint32_t dwReserved, void *lpfnCB)
{
    return URLDownloadToFile(pCaller, szURL, szFileName, dwReserved, lpfnCB);
}
