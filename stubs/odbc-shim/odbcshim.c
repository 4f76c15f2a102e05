/*
 * Stand-in shim for the practice DSN: Debian's SQLite ODBC driver rejects ":name" parameter
 * markers, which the project's SQL uses. This library is named as the DSN's driver; it is linked
 * against the real driver, so every ODBC call resolves there, except the two that take SQL text:
 * those turn ":name" markers outside quotes into "?" and hand on to the driver. The driver has no
 * wide-character entry points, so the driver manager converts those calls to these two.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>

typedef void *SQLHSTMT;
typedef short SQLRETURN;
typedef int SQLINTEGER;
typedef unsigned char SQLCHAR;
#define SQL_NTS (-3)
/* DRIVER, the real driver's path, is given at build time with -D (its folder depends on the machine). */

#define IS_NAME_START(c) ((c) == '_' || (((c) | 32) >= 'a' && ((c) | 32) <= 'z'))
#define IS_NAME_PART(c) (IS_NAME_START(c) || ((c) >= '0' && (c) <= '9'))

#define REWRITE(T)                                                                        \
    static T *rewrite_##T(const T *text, SQLINTEGER length, SQLINTEGER *outLength)        \
    {                                                                                     \
        SQLINTEGER n = 0, i, o = 0;                                                       \
        T quote = 0;                                                                      \
        if (length == SQL_NTS) while (text[n]) n++; else n = length;                      \
        T *out = malloc((n + 1) * sizeof(T));                                             \
        for (i = 0; i < n; i++) {                                                         \
            T c = text[i];                                                                \
            if (quote) { if (c == quote) quote = 0; out[o++] = c; continue; }             \
            if (c == '\'' || c == '"') { quote = c; out[o++] = c; continue; }             \
            if (c == ':' && i + 1 < n && IS_NAME_START(text[i + 1])                         \
                && (i == 0 || text[i - 1] != ':')) {                                      \
                out[o++] = '?';                                                           \
                while (i + 1 < n && IS_NAME_PART(text[i + 1])) i++;                       \
                continue;                                                                 \
            }                                                                             \
            out[o++] = c;                                                                 \
        }                                                                                 \
        out[o] = 0;                                                                       \
        *outLength = o;                                                                   \
        return out;                                                                       \
    }
REWRITE(SQLCHAR)

#define FORWARD(NAME, T)                                                                  \
    SQLRETURN NAME(SQLHSTMT statement, T *text, SQLINTEGER length)                        \
    {                                                                                     \
        static SQLRETURN (*next)(SQLHSTMT, T *, SQLINTEGER);                              \
        SQLINTEGER outLength;                                                             \
        if (!next) next = dlsym(dlopen(DRIVER, RTLD_NOW), #NAME);                                        \
        T *sql = rewrite_##T(text, length, &outLength);                                   \
        SQLRETURN result = next(statement, sql, outLength);                               \
        free(sql);                                                                        \
        return result;                                                                    \
    }
FORWARD(SQLPrepare, SQLCHAR)
FORWARD(SQLExecDirect, SQLCHAR)
