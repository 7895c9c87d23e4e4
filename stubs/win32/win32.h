/* Stand-in for the parts of the Windows API (user32, kernel32) that the project calls; not Windows.
   See win32.c. */
#include <stdint.h>
#include <stddef.h>

typedef struct {
    void *hwnd;
    uint32_t message;
    uintptr_t wParam;
    intptr_t lParam;
    uint32_t time;
    int32_t x, y;
} MSG;

#define WM_QUIT 0x0012
#define FILE_MAP_ALL_ACCESS 0xF001F

uint32_t GetCurrentThreadId(void);
int PostThreadMessageW(uint32_t idThread, uint32_t msg, uintptr_t wParam, intptr_t lParam);
int GetMessageW(MSG *msg, void *hwnd, uint32_t filterMin, uint32_t filterMax);
int PeekMessageW(MSG *msg, void *hwnd, uint32_t filterMin, uint32_t filterMax, uint32_t remove);
void *CreateFileMappingW(intptr_t hFile, void *attributes, uint32_t protect, uint32_t sizeHigh, uint32_t sizeLow, const uint16_t *name);
void *MapViewOfFile(void *mapping, uint32_t access, uint32_t offsetHigh, uint32_t offsetLow, size_t bytes);
int UnmapViewOfFile(void *address);
int DuplicateHandle(void *sourceProcess, void *source, void *targetProcess, void **target, uint32_t access, int inherit, uint32_t options);
int CloseHandle(void *handle);
