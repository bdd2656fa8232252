/*
 * Stands in for winhttp.dll (part of libawarewin32.so): WinHttpOpen, WinHttpGetProxyForUrl and
 * WinHttpCloseHandle, as 005 Autoproxy calls them.
 *
 * WinHttpGetProxyForUrl reads the proxy auto-config (PAC) file at the address the options name
 * (file:// or http://) and answers with the proxy it names for the URL, or none (DIRECT).
 * It does NOT run the PAC file's JavaScript. It reads a plain FindProxyForURL(url, host) body:
 * `if (test) return "...";` (with else and { } blocks) and `return "...";`, where a test is
 * shExpMatch(url|host, "pattern"), dnsDomainIs(host, ".domain"), isPlainHostName(host),
 * localHostOrDomainIs(host, "name") or url|host == / != "text", joined with ! && || and ( ).
 * Any other test counts as false, any other statement is passed over, and a return of anything
 * but a string answers DIRECT. Automatic discovery (WPAD) is not hosted: only a PAC address.
 */
#include <ctype.h>
#include <errno.h>
#include <fnmatch.h>
#include <netdb.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>
#include "win32host.h"

#define WINHTTP_ACCESS_TYPE_NO_PROXY            1
#define WINHTTP_ACCESS_TYPE_NAMED_PROXY         3
#define WINHTTP_AUTOPROXY_CONFIG_URL            0x00000002
#define ERROR_INVALID_HANDLE                    6
#define ERROR_NOT_ENOUGH_MEMORY                 8
#define ERROR_INVALID_PARAMETER                 87
#define ERROR_WINHTTP_BAD_AUTO_PROXY_SCRIPT     12166
#define ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT 12167
#define ERROR_WINHTTP_AUTODETECTION_FAILED      12180
#define MAX_SCRIPT (1024 * 1024)

typedef struct {
    DWORD dwFlags;
    DWORD dwAutoDetectFlags;
    const WCHAR *lpszAutoConfigUrl;
    void *lpvReserved;
    DWORD dwReserved;
    BOOL fAutoLogonIfChallenged;
} WINHTTP_AUTOPROXY_OPTIONS;

typedef struct {
    DWORD dwAccessType;
    WCHAR *lpszProxy;
    WCHAR *lpszProxyBypass;
} WINHTTP_PROXY_INFO;

/* A session handle: the user agent that fetches PAC files over HTTP. */
typedef struct {
    char *userAgent;
} Session;

static char *to_utf8(const WCHAR *text)
{
    size_t n = lstrlenW(text), i, o = 0;
    char *out = malloc(n * 3 + 1);
    if (out == NULL)
        return NULL;
    for (i = 0; i < n; i++) {
        unsigned c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | c >> 6);
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | c >> 12);
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | c >> 18);
            out[o++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* A proxy list is plain ASCII: each byte becomes one WCHAR. */
static WCHAR *to_utf16(const char *text)
{
    size_t n = strlen(text), i;
    WCHAR *out = malloc((n + 1) * sizeof(WCHAR));
    if (out != NULL) {
        for (i = 0; i <= n; i++)
            out[i] = (unsigned char)text[i];
    }
    return out;
}

/* Reads up to MAX_SCRIPT bytes of a stream into a NUL-terminated string. */
static char *read_all(FILE *in)
{
    char *text = malloc(MAX_SCRIPT + 1);
    size_t n;
    if (text == NULL)
        return NULL;
    n = fread(text, 1, MAX_SCRIPT, in);
    text[n] = 0;
    return text;
}

static char *read_file_url(const char *url)
{
    const char *path = url + strlen("file://");
    char *decoded = malloc(strlen(path) + 1), *o = decoded, *text = NULL;
    FILE *in;
    if (decoded == NULL)
        return NULL;
    if (strncasecmp(path, "localhost/", 10) == 0)
        path += 9;
    for (; *path && *path != '?' && *path != '#'; path++) {
        unsigned code;
        if (*path == '%' && sscanf(path + 1, "%2x", &code) == 1 && isxdigit((unsigned char)path[2])) {
            *o++ = (char)code;
            path += 2;
        } else {
            *o++ = *path;
        }
    }
    *o = 0;
    in = decoded[0] == '/' ? fopen(decoded, "rb") : NULL;
    if (in != NULL) {
        text = read_all(in);
        fclose(in);
    }
    free(decoded);
    return text;
}

/* Signals (the runtime's own among them) may break into a call: each one goes on where it was. */
static int connect_retrying(int fd, const struct sockaddr *address, socklen_t length)
{
    struct pollfd wait = { fd, POLLOUT, 0 };
    int ready, error = 0;
    socklen_t size = sizeof error;
    if (connect(fd, address, length) == 0)
        return 0;
    if (errno != EINTR && errno != EINPROGRESS)
        return -1;
    do
        ready = poll(&wait, 1, 10000);
    while (ready < 0 && errno == EINTR);
    if (ready <= 0 || getsockopt(fd, SOL_SOCKET, SO_ERROR, &error, &size) != 0 || error != 0)
        return -1;
    return 0;
}

static int connect_to(const char *host, const char *port)
{
    struct addrinfo hints, *found, *a;
    struct timeval timeout = { 10, 0 };
    int fd = -1;
    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &found) != 0)
        return -1;
    for (a = found; a != NULL && fd < 0; a = a->ai_next) {
        fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd < 0)
            continue;
        setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
        setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &timeout, sizeof timeout);
        if (connect_retrying(fd, a->ai_addr, a->ai_addrlen) != 0) {
            close(fd);
            fd = -1;
        }
    }
    freeaddrinfo(found);
    return fd;
}

/* Sends the request and reads the whole answer (up to MAX_SCRIPT bytes); NULL if that fails. */
static char *exchange(int fd, const char *request)
{
    size_t sent = 0, length = strlen(request), received = 0;
    char *answer = malloc(MAX_SCRIPT + 1);
    ssize_t n;
    while (answer != NULL && sent < length) {
        n = send(fd, request + sent, length - sent, MSG_NOSIGNAL);
        if (n > 0)
            sent += n;
        else if (n < 0 && errno != EINTR) {
            free(answer);
            answer = NULL;
        }
    }
    while (answer != NULL && received < MAX_SCRIPT) {
        n = recv(fd, answer + received, MAX_SCRIPT - received, 0);
        if (n > 0)
            received += n;
        else if (n == 0 || errno != EINTR)
            break;
    }
    if (answer != NULL)
        answer[received] = 0;
    return answer;
}

/* GET over HTTP/1.0 (so the answer is never chunked); the body of a 200 answer, else NULL. */
static char *read_http_url(const char *url, const char *userAgent)
{
    const char *rest = url + strlen("http://"), *path, *port = "80";
    size_t authority = strcspn(rest, "/?#");
    char host[256], request[4096], *colon, *text, *body;
    int fd, status = 0;
    if (authority == 0 || authority >= sizeof host)
        return NULL;
    memcpy(host, rest, authority);
    host[authority] = 0;
    path = rest + authority;
    colon = strrchr(host, ':');
    if (colon != NULL && strchr(colon, ']') == NULL) {
        *colon = 0;
        port = colon + 1;
    }
    if (host[0] == '[' && host[strlen(host) - 1] == ']') {
        memmove(host, host + 1, strlen(host));
        host[strlen(host) - 1] = 0;
    }
    if ((size_t)snprintf(request, sizeof request,
            "GET %s%.*s HTTP/1.0\r\nHost: %.*s\r\nUser-Agent: %s\r\nAccept: */*\r\nConnection: close\r\n\r\n",
            *path == '/' ? "" : "/", (int)strcspn(path, "#"), path, (int)authority, rest,
            userAgent) >= sizeof request)
        return NULL;
    fd = connect_to(host, port);
    if (fd < 0)
        return NULL;
    text = exchange(fd, request);
    close(fd);
    if (text == NULL)
        return NULL;
    body = strstr(text, "\r\n\r\n");
    if (sscanf(text, "HTTP/%*s %d", &status) != 1 || status != 200 || body == NULL) {
        free(text);
        return NULL;
    }
    memmove(text, body + 4, strlen(body + 4) + 1);
    return text;
}

/* The reading of a FindProxyForURL body: the cursor and what the parameters stand for. */
typedef struct {
    const char *p;
    const char *url, *host;
    const char *urlName, *hostName;
    size_t urlNameLength, hostNameLength;
} Pac;

static int is_name_char(char c)
{
    return isalnum((unsigned char)c) || c == '_' || c == '$';
}

static void skip_space(Pac *s)
{
    for (;;) {
        while (isspace((unsigned char)*s->p))
            s->p++;
        if (s->p[0] == '/' && s->p[1] == '/') {
            s->p += strcspn(s->p, "\n");
        } else if (s->p[0] == '/' && s->p[1] == '*') {
            const char *end = strstr(s->p + 2, "*/");
            s->p = end != NULL ? end + 2 : s->p + strlen(s->p);
        } else {
            return;
        }
    }
}

static int accept_text(Pac *s, const char *text)
{
    skip_space(s);
    if (strncmp(s->p, text, strlen(text)) != 0)
        return 0;
    s->p += strlen(text);
    return 1;
}

/* The length of the name at the cursor (0 if none); the cursor stays. */
static size_t name_at(Pac *s)
{
    size_t n = 0;
    skip_space(s);
    while (is_name_char(s->p[n]))
        n++;
    return n;
}

static int accept_word(Pac *s, const char *word)
{
    size_t n = name_at(s);
    if (n != strlen(word) || strncmp(s->p, word, n) != 0)
        return 0;
    s->p += n;
    return 1;
}

/* Passes over a string literal, or a bracketed group with what it holds. */
static void skip_group(Pac *s)
{
    char quote = *s->p;
    int depth = 0;
    if (quote == '"' || quote == '\'') {
        for (s->p++; *s->p && *s->p != quote; s->p++) {
            if (*s->p == '\\' && s->p[1])
                s->p++;
        }
        if (*s->p)
            s->p++;
        return;
    }
    do {
        if (strchr("([{", *s->p))
            depth++;
        else if (strchr(")]}", *s->p))
            depth--;
        if (*s->p == '"' || *s->p == '\'')
            skip_group(s);
        else
            s->p++;
        skip_space(s);
    } while (depth > 0 && *s->p);
}

static int at_group(Pac *s)
{
    return *s->p && strchr("([{\"'", *s->p) != NULL;
}

/* Passes over an operand that is not read: up to , ) ; } or a comparison or logical operator. */
static void skip_operand(Pac *s)
{
    for (skip_space(s); *s->p && !strchr(",);}", *s->p); skip_space(s)) {
        if (!strncmp(s->p, "&&", 2) || !strncmp(s->p, "||", 2) || !strncmp(s->p, "==", 2)
                || !strncmp(s->p, "!=", 2))
            return;
        if (at_group(s))
            skip_group(s);
        else
            s->p++;
    }
}

static char *string_literal(Pac *s)
{
    const char *q;
    char quote, *text, *o;
    skip_space(s);
    quote = *s->p;
    if (quote != '"' && quote != '\'')
        return NULL;
    text = o = malloc(strlen(s->p));
    for (q = s->p + 1; *q && *q != quote; q++) {
        if (*q == '\\' && q[1])
            q++;
        if (text != NULL)
            *o++ = *q;
    }
    if (text != NULL)
        *o = 0;
    s->p = *q ? q + 1 : q;
    return text;
}

/* An operand: a string literal or the url or host parameter; NULL (passed over) for anything else. */
static char *operand(Pac *s)
{
    const char *start;
    char *text = string_literal(s);
    size_t n;
    skip_space(s);
    start = s->p;
    if (text == NULL) {
        n = name_at(s);
        if (n != 0 && n == s->urlNameLength && !strncmp(s->p, s->urlName, n))
            text = strdup(s->url);
        else if (n != 0 && n == s->hostNameLength && !strncmp(s->p, s->hostName, n))
            text = strdup(s->host);
        s->p += n;
    }
    skip_space(s);
    if (text != NULL && (*s->p == 0 || strchr(",)=!&|;", *s->p)))
        return text;
    free(text);
    s->p = start;
    skip_operand(s);
    return NULL;
}

static int ends_with(const char *text, const char *end)
{
    size_t n = strlen(text), m = strlen(end);
    return n >= m && strcasecmp(text + n - m, end) == 0;
}

static int call(const char *name, size_t n, char **args, int count)
{
    const char *a = count > 0 ? args[0] : NULL, *b = count > 1 ? args[1] : NULL;
#define IS(word) (n == strlen(word) && strncmp(name, word, n) == 0)
    if (IS("isPlainHostName"))
        return a != NULL && strchr(a, '.') == NULL;
    if (a == NULL || b == NULL)
        return 0;
    if (IS("shExpMatch"))
        return fnmatch(b, a, 0) == 0;
    if (IS("dnsDomainIs"))
        return ends_with(a, b);
    if (IS("localHostOrDomainIs"))
        return strcasecmp(a, b) == 0
            || (strchr(a, '.') == NULL && strncasecmp(a, b, strlen(a)) == 0 && b[strlen(a)] == '.');
#undef IS
    return 0;
}

static int test(Pac *s);

static int test_term(Pac *s)
{
    const char *name;
    size_t n;
    char *left, *right;
    int equal, result;
    skip_space(s);
    if (s->p[0] == '!' && s->p[1] != '=') {
        s->p++;
        return !test_term(s);
    }
    if (*s->p == '(') {
        s->p++;
        result = test(s);
        accept_text(s, ")");
        return result;
    }
    name = s->p;
    n = name_at(s);
    s->p += n;
    if (n != 0 && accept_text(s, "(")) {
        char *args[3] = { NULL, NULL, NULL };
        int count = 0, i;
        if (!accept_text(s, ")")) {
            do {
                char *arg = operand(s);
                if (count < 3)
                    args[count++] = arg;
                else
                    free(arg);
            } while (accept_text(s, ","));
            accept_text(s, ")");
        }
        result = call(name, n, args, count);
        for (i = 0; i < count; i++)
            free(args[i]);
        return result;
    }
    s->p = name;
    left = operand(s);
    if (accept_text(s, "===") || accept_text(s, "=="))
        equal = 1;
    else if (accept_text(s, "!==") || accept_text(s, "!="))
        equal = 0;
    else {
        free(left);
        return 0;
    }
    right = operand(s);
    result = left != NULL && right != NULL && (strcmp(left, right) == 0) == equal;
    free(left);
    free(right);
    return result;
}

/* A condition: terms joined by && (first) and ||. */
static int test(Pac *s)
{
    int any = 0, all = test_term(s);
    for (;;) {
        if (accept_text(s, "&&")) {
            all = test_term(s) && all;
        } else if (accept_text(s, "||")) {
            any = any || all;
            all = test_term(s);
        } else {
            return any || all;
        }
    }
}

static void skip_statement(Pac *s)
{
    skip_space(s);
    if (*s->p == '{') {
        skip_group(s);
    } else if (accept_word(s, "if")) {
        skip_space(s);
        if (*s->p == '(')
            skip_group(s);
        skip_statement(s);
        if (accept_word(s, "else"))
            skip_statement(s);
    } else {
        while (*s->p && *s->p != ';' && *s->p != '}') {
            if (at_group(s))
                skip_group(s);
            else
                s->p++;
            skip_space(s);
        }
        if (*s->p == ';')
            s->p++;
    }
}

static char *block(Pac *s);

/* Runs one statement: the answer of the return it reaches, or NULL. */
static char *statement(Pac *s)
{
    char *answer;
    skip_space(s);
    if (*s->p == '{') {
        s->p++;
        answer = block(s);
        accept_text(s, "}");
        return answer;
    }
    if (accept_word(s, "if")) {
        int yes = 0;
        skip_space(s);
        if (*s->p == '(') {
            Pac condition = *s;
            skip_group(s);
            condition.p++;
            yes = test(&condition);
        }
        if (yes) {
            answer = statement(s);
        } else {
            skip_statement(s);
            answer = NULL;
        }
        if (answer == NULL && accept_word(s, "else")) {
            if (yes)
                skip_statement(s);
            else
                answer = statement(s);
        }
        return answer;
    }
    if (accept_word(s, "return")) {
        answer = string_literal(s);
        return answer != NULL ? answer : strdup("DIRECT");
    }
    skip_statement(s);
    return NULL;
}

static char *block(Pac *s)
{
    for (;;) {
        const char *before;
        char *answer;
        skip_space(s);
        if (*s->p == 0 || *s->p == '}')
            return NULL;
        before = s->p;
        answer = statement(s);
        if (answer != NULL)
            return answer;
        if (s->p == before)
            s->p++;
    }
}

/* The host of a URL, lower case, without user or port. */
static char *host_of(const char *url)
{
    const char *start = strstr(url, "://"), *end;
    char *host, *c;
    start = start != NULL ? start + 3 : url;
    end = start + strcspn(start, "/?#");
    for (c = (char *)start; c < end; c++) {
        if (*c == '@')
            start = c + 1;
    }
    if (*start == '[')
        end = start + strcspn(start, "]") + 1;
    else if (memchr(start, ':', end - start) != NULL)
        end = memchr(start, ':', end - start);
    host = strndup(start, end - start);
    for (c = host; c != NULL && *c; c++)
        *c = (char)tolower((unsigned char)*c);
    return host;
}

/* The answer of the script's FindProxyForURL for the URL; NULL if the script has none. */
static char *find_proxy(const char *script, const char *url, const char *host)
{
    Pac s;
    const char *function = strstr(script, "FindProxyForURL");
    memset(&s, 0, sizeof s);
    if (function == NULL)
        return NULL;
    s.p = function + strlen("FindProxyForURL");
    s.url = url;
    s.host = host;
    if (!accept_text(&s, "("))
        return NULL;
    s.urlNameLength = name_at(&s);
    s.urlName = s.p;
    s.p += s.urlNameLength;
    if (!accept_text(&s, ","))
        return NULL;
    s.hostNameLength = name_at(&s);
    s.hostName = s.p;
    s.p += s.hostNameLength;
    if (!accept_text(&s, ")") || !accept_text(&s, "{"))
        return NULL;
    return block(&s);
}

/* "PROXY a:1; PROXY b:2; DIRECT" -> "a:1;b:2", the proxies before the first DIRECT; NULL for none. */
static char *proxy_list(const char *answer)
{
    char *list = malloc(strlen(answer) + 1);
    size_t o = 0;
    if (list == NULL)
        return NULL;
    while (*answer) {
        const char *end = answer + strcspn(answer, ";"), *proxy, *last = end;
        size_t keyword;
        while (isspace((unsigned char)*answer))
            answer++;
        keyword = strcspn(answer, " \t;");
        if (keyword == 6 && strncasecmp(answer, "DIRECT", 6) == 0)
            break;
        proxy = answer + keyword;
        while (proxy < end && isspace((unsigned char)*proxy))
            proxy++;
        while (last > proxy && isspace((unsigned char)last[-1]))
            last--;
        if (((keyword == 5 && strncasecmp(answer, "PROXY", 5) == 0)
                || (keyword == 4 && strncasecmp(answer, "HTTP", 4) == 0)) && last > proxy) {
            if (o != 0)
                list[o++] = ';';
            memcpy(list + o, proxy, last - proxy);
            o += last - proxy;
        }
        answer = *end ? end + 1 : end;
    }
    list[o] = 0;
    if (o == 0) {
        free(list);
        return NULL;
    }
    return list;
}

void *WinHttpOpen(const WCHAR *userAgent, DWORD accessType, const WCHAR *proxyName,
                  const WCHAR *proxyBypass, DWORD flags)
{
    Session *session = calloc(1, sizeof *session);
    char *c;
    if (session == NULL || (session->userAgent = to_utf8(userAgent)) == NULL) {
        free(session);
        SetLastError(ERROR_NOT_ENOUGH_MEMORY);
        return NULL;
    }
    for (c = session->userAgent; *c; c++) {
        if ((unsigned char)*c < ' ')
            *c = ' ';
    }
    return session;
}

BOOL WinHttpCloseHandle(void *handle)
{
    Session *session = handle;
    if (session == NULL) {
        SetLastError(ERROR_INVALID_HANDLE);
        return 0;
    }
    free(session->userAgent);
    free(session);
    return 1;
}

BOOL WinHttpGetProxyForUrl(void *handle, const WCHAR *url, WINHTTP_AUTOPROXY_OPTIONS *options,
                           WINHTTP_PROXY_INFO *info)
{
    Session *session = handle;
    char *target, *pacUrl, *script = NULL, *host, *answer = NULL, *proxies = NULL;
    DWORD error = 0;
    if (session == NULL) {
        SetLastError(ERROR_INVALID_HANDLE);
        return 0;
    }
    if (url == NULL || options == NULL || info == NULL) {
        SetLastError(ERROR_INVALID_PARAMETER);
        return 0;
    }
    if (!(options->dwFlags & WINHTTP_AUTOPROXY_CONFIG_URL) || options->lpszAutoConfigUrl == NULL) {
        SetLastError(ERROR_WINHTTP_AUTODETECTION_FAILED);
        return 0;
    }
    target = to_utf8(url);
    pacUrl = to_utf8(options->lpszAutoConfigUrl);
    host = target != NULL ? host_of(target) : NULL;
    if (pacUrl != NULL && strncasecmp(pacUrl, "file://", 7) == 0)
        script = read_file_url(pacUrl);
    else if (pacUrl != NULL && strncasecmp(pacUrl, "http://", 7) == 0)
        script = read_http_url(pacUrl, session->userAgent);
    if (target == NULL || host == NULL)
        error = ERROR_NOT_ENOUGH_MEMORY;
    else if (script == NULL)
        error = ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT;
    else if ((answer = find_proxy(script, target, host)) == NULL)
        error = ERROR_WINHTTP_BAD_AUTO_PROXY_SCRIPT;
    else
        proxies = proxy_list(answer);
    info->dwAccessType = WINHTTP_ACCESS_TYPE_NO_PROXY;
    info->lpszProxy = NULL;
    info->lpszProxyBypass = NULL;
    if (proxies != NULL) {
        info->dwAccessType = WINHTTP_ACCESS_TYPE_NAMED_PROXY;
        info->lpszProxy = to_utf16(proxies);
    }
    free(target);
    free(pacUrl);
    free(host);
    free(script);
    free(answer);
    free(proxies);
    if (error != 0) {
        SetLastError(error);
        return 0;
    }
    return 1;
}
