/*
 * Stand-in for the parts of Windows' user32, comctl32 and shell32 that the library calls, for
 * running it under Mono on Linux (OutStickies_DLL.dll.config maps the three DLLs to this library).
 *
 * Window and drawing calls are plain stand-ins that change nothing. The ID-list calls do real work
 * on a simple format: one SHITEMID per path segment (its 2-byte size, then the segment in UTF-16
 * without a terminator), split on '/' and '\', ended by a size of 0. The shell's change-notification
 * service belongs to the host: registering only hands out an ID, and nothing is ever sent.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_PATH 260

typedef uint16_t WCHAR; /* UTF-16, 2 bytes as on Windows */

typedef struct {
    void *hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
    WCHAR szDisplayName[MAX_PATH];
    WCHAR szTypeName[80];
} SHFILEINFOW;

/* ---- user32 and comctl32: plain stand-ins ---- */

intptr_t SendMessageW(void *hWnd, uint32_t msg, uintptr_t wParam, intptr_t lParam) { return 0; }
int32_t GetWindowLongW(void *hWnd, int32_t nIndex) { return 0; }
int32_t SetWindowLongW(void *hWnd, int32_t nIndex, int32_t dwNewLong) { return 0; }
int32_t SetWindowPos(void *hWnd, void *hWndInsertAfter, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t uFlags) { return 1; }
int32_t ImageList_Draw(void *himl, int32_t i, void *hdcDst, int32_t x, int32_t y, uint32_t fStyle) { return 1; }

/* The icon query: every item gets icon 0 of a system image list that has no images. */
uintptr_t SHGetFileInfoW(const WCHAR *pszPath, uint32_t dwFileAttributes, SHFILEINFOW *psfi, uint32_t cbFileInfo, uint32_t uFlags)
{
    if (psfi != NULL)
        memset(psfi, 0, sizeof(SHFILEINFOW));
    return 1;
}

/* ---- shell32: ID lists ---- */

static int is_separator(WCHAR c) { return c == '/' || c == '\\'; }

static uint16_t item_size(const uint8_t *item) { uint16_t cb; memcpy(&cb, item, 2); return cb; }

static size_t list_size(const uint8_t *pidl) /* bytes, with the terminating 0 size */
{
    size_t size = 0;
    while (item_size(pidl + size) != 0)
        size += item_size(pidl + size);
    return size + 2;
}

void *ILCreateFromPathW(const WCHAR *pszPath)
{
    size_t length = 0, i, size = 2;
    if (pszPath == NULL)
        return NULL;
    while (pszPath[length] != 0)
        length++;
    for (i = 0; i < length; i++) /* each segment costs its size field plus its characters */
        size += is_separator(pszPath[i]) ? 0 : ((i == 0 || is_separator(pszPath[i - 1])) ? 4 : 2);
    uint8_t *pidl = malloc(size), *out = pidl;
    for (i = 0; i < length;) {
        size_t start;
        uint16_t cb;
        if (is_separator(pszPath[i])) { i++; continue; }
        for (start = i; i < length && !is_separator(pszPath[i]); i++)
            ;
        cb = (uint16_t)(2 + 2 * (i - start));
        memcpy(out, &cb, 2);
        memcpy(out + 2, pszPath + start, cb - 2);
        out += cb;
    }
    memset(out, 0, 2);
    return pidl;
}

int32_t SHGetPathFromIDListW(const uint8_t *pidl, WCHAR *pszPath)
{
    size_t written = 0;
    if (pidl == NULL)
        return 0;
    for (; item_size(pidl) != 0; pidl += item_size(pidl)) {
        size_t chars = (item_size(pidl) - 2) / 2;
        if (written + 1 + chars + 1 > MAX_PATH)
            return 0;
        pszPath[written++] = '/';
        memcpy(pszPath + written, pidl + 2, chars * 2);
        written += chars;
    }
    if (written == 0) /* the empty list is the root */
        pszPath[written++] = '/';
    pszPath[written] = 0;
    return 1;
}

void *ILFindLastID(uint8_t *pidl)
{
    uint8_t *last = pidl;
    if (pidl == NULL)
        return NULL;
    for (; item_size(pidl) != 0; pidl += item_size(pidl))
        last = pidl;
    return last;
}

int32_t ILIsEqual(const uint8_t *pidl1, const uint8_t *pidl2)
{
    if (pidl1 == NULL || pidl2 == NULL)
        return pidl1 == pidl2;
    return list_size(pidl1) == list_size(pidl2) && memcmp(pidl1, pidl2, list_size(pidl1)) == 0;
}

void *ILClone(const uint8_t *pidl)
{
    void *clone;
    if (pidl == NULL)
        return NULL;
    clone = malloc(list_size(pidl));
    memcpy(clone, pidl, list_size(pidl));
    return clone;
}

void ILFree(void *pidl) { free(pidl); }

/* The desktop, the root of the namespace, is the empty list. */
int32_t SHGetSpecialFolderLocation(void *hwnd, int32_t csidl, void **ppidl)
{
    WCHAR empty = 0;
    *ppidl = ILCreateFromPathW(&empty);
    return 0;
}

/* ---- shell32: change notifications, the host's service ---- */

static uint32_t last_registration;

uint32_t SHChangeNotifyRegister(void *hwnd, int32_t fSources, int32_t fEvents, uint32_t wMsg, int32_t cEntries, const void *pshcne)
{
    return ++last_registration;
}

int32_t SHChangeNotifyDeregister(uint32_t ulID) { return ulID != 0 && ulID <= last_registration; }

void SHChangeNotify(int32_t wEventId, uint32_t uFlags, const void *dwItem1, const void *dwItem2) {}
