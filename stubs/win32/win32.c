/* Stand-in for the parts of the Windows API (user32, kernel32) that the project calls; not Windows.
   Built by gcc as libuser32.so and libkernel32.so, which Mono loads for DllImport("user32.dll") and
   DllImport("kernel32.dll"); the viewer stand-in links it in.
   - A thread's message queue is a datagram socket in the abstract namespace, named after its kernel
     thread id, made by its first GetMessageW or PeekMessageW and closed when the thread ends.
     WPARAM and LPARAM travel as their low 32 bits and come back sign-extended.
   - A file mapping is a named POSIX shared memory object. Handles are small numbers into a table
     of this process; DuplicateHandle links the object under a new number, which MapViewOfFile in
     the target process opens, and CloseHandle removes the name it holds. */
#define _GNU_SOURCE
#include "win32.h"
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <sys/un.h>
#include <unistd.h>

struct datagram { uint32_t message; int32_t wParam, lParam; };

static pthread_key_t queue_key;
static pthread_once_t queue_once = PTHREAD_ONCE_INIT;

static void close_queue(void *fd_plus_one) { close((int)(intptr_t)fd_plus_one - 1); }
static void make_queue_key(void) { pthread_key_create(&queue_key, close_queue); }

static socklen_t queue_address(uint32_t thread, struct sockaddr_un *a)
{
    memset(a, 0, sizeof *a);
    a->sun_family = AF_UNIX;
    int n = snprintf(a->sun_path + 1, sizeof a->sun_path - 1, "win32-queue-%u", thread);
    return offsetof(struct sockaddr_un, sun_path) + 1 + n;
}

uint32_t GetCurrentThreadId(void) { return (uint32_t)syscall(SYS_gettid); }

/* The calling thread's queue, made on first use; -1 when it cannot be made. */
static int queue(void)
{
    pthread_once(&queue_once, make_queue_key);
    intptr_t fd = (intptr_t)pthread_getspecific(queue_key);
    if (fd) return (int)fd - 1;
    int s = socket(AF_UNIX, SOCK_DGRAM | SOCK_CLOEXEC, 0);
    struct sockaddr_un a;
    socklen_t len = queue_address(GetCurrentThreadId(), &a);
    if (s < 0 || bind(s, (struct sockaddr *)&a, len) != 0) { if (s >= 0) close(s); return -1; }
    pthread_setspecific(queue_key, (void *)(intptr_t)(s + 1));
    return s;
}

int PostThreadMessageW(uint32_t idThread, uint32_t msg, uintptr_t wParam, intptr_t lParam)
{
    struct datagram d = { msg, (int32_t)wParam, (int32_t)lParam };
    struct sockaddr_un a;
    socklen_t len = queue_address(idThread, &a);
    int s = socket(AF_UNIX, SOCK_DGRAM | SOCK_CLOEXEC, 0);
    int ok = s >= 0 && sendto(s, &d, sizeof d, 0, (struct sockaddr *)&a, len) == sizeof d;
    if (s >= 0) close(s);
    return ok;
}

/* Takes (or with MSG_PEEK looks at) the next message: 1, 0 when there is none (MSG_DONTWAIT), -1 on error. */
static int receive(MSG *msg, int flags)
{
    struct datagram d;
    int s = queue();
    if (s < 0) return -1;
    /* A signal that interrupts the wait (Mono's, to stop the thread at shutdown) is an error. */
    ssize_t n = recv(s, &d, sizeof d, flags);
    if (n != sizeof d) return (flags & MSG_DONTWAIT) && n < 0 && errno == EAGAIN ? 0 : -1;
    memset(msg, 0, sizeof *msg);
    msg->message = d.message;
    msg->wParam = (uintptr_t)(intptr_t)d.wParam;
    msg->lParam = d.lParam;
    return 1;
}

int GetMessageW(MSG *msg, void *hwnd, uint32_t filterMin, uint32_t filterMax)
{
    int r = receive(msg, 0);
    return r == 1 && msg->message == WM_QUIT ? 0 : r;
}

int PeekMessageW(MSG *msg, void *hwnd, uint32_t filterMin, uint32_t filterMax, uint32_t remove)
{
    return receive(msg, MSG_DONTWAIT | ((remove & 1) ? 0 : MSG_PEEK)) == 1;
}

#define MAX_HANDLES 64
#define HANDLE_BASE 0x100
static struct { intptr_t value; int fd; char name[80]; } handles[MAX_HANDLES];
static struct { void *address; size_t size; } views[MAX_HANDLES];
static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;

/* The table slot of a handle; a number this process did not make opens the object that
   DuplicateHandle linked under it. -1 when there is none. */
static int slot(intptr_t value, int fd, const char *name)
{
    int i, free_slot = -1;
    pthread_mutex_lock(&table_lock);
    for (i = 0; i < MAX_HANDLES; i++) {
        if (handles[i].value == value && value) break;
        if (!handles[i].value && free_slot < 0) free_slot = i;
    }
    if (i == MAX_HANDLES && free_slot >= 0) {
        char dup_name[80];
        if (!name) {
            snprintf(dup_name, sizeof dup_name, "/win32-handle-%ld", (long)value);
            name = dup_name;
            fd = shm_open(name, O_RDWR, 0600);
        }
        i = fd < 0 ? -1 : free_slot;
        if (i >= 0) {
            handles[i].value = value ? value : HANDLE_BASE + i;
            handles[i].fd = fd;
            snprintf(handles[i].name, sizeof handles[i].name, "%s", name);
        }
    }
    pthread_mutex_unlock(&table_lock);
    return i == MAX_HANDLES ? -1 : i;
}

void *CreateFileMappingW(intptr_t hFile, void *attributes, uint32_t protect, uint32_t sizeHigh, uint32_t sizeLow, const uint16_t *name)
{
    char shm_name[80] = "/win32-map-";
    size_t n = strlen(shm_name);
    for (; name && *name && n < sizeof shm_name - 1; name++) shm_name[n++] = *name < 128 && *name != '/' ? (char)*name : '_';
    shm_name[n] = 0;
    int fd = shm_open(shm_name, O_RDWR | O_CREAT, 0600);
    if (fd < 0 || ftruncate(fd, ((off_t)sizeHigh << 32) | sizeLow) != 0) return NULL;
    int i = slot(0, fd, shm_name);
    return i < 0 ? NULL : (void *)handles[i].value;
}

void *MapViewOfFile(void *mapping, uint32_t access, uint32_t offsetHigh, uint32_t offsetLow, size_t bytes)
{
    struct stat st;
    int i = slot((intptr_t)mapping, -1, NULL);
    if (i < 0 || fstat(handles[i].fd, &st) != 0) return NULL;
    off_t offset = ((off_t)offsetHigh << 32) | offsetLow;
    size_t size = bytes ? bytes : (size_t)(st.st_size - offset);
    void *p = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_SHARED, handles[i].fd, offset);
    if (p == MAP_FAILED) return NULL;
    pthread_mutex_lock(&table_lock);
    for (i = 0; i < MAX_HANDLES && views[i].address; i++) {}
    if (i < MAX_HANDLES) { views[i].address = p; views[i].size = size; }
    pthread_mutex_unlock(&table_lock);
    return p;
}

int UnmapViewOfFile(void *address)
{
    int ok = 0;
    pthread_mutex_lock(&table_lock);
    for (int i = 0; i < MAX_HANDLES; i++)
        if (address && views[i].address == address) {
            ok = munmap(address, views[i].size) == 0;
            views[i].address = NULL;
        }
    pthread_mutex_unlock(&table_lock);
    return ok;
}

int DuplicateHandle(void *sourceProcess, void *source, void *targetProcess, void **target, uint32_t access, int inherit, uint32_t options)
{
    static int counter;
    char from[100], to[100];
    int i = slot((intptr_t)source, -1, NULL);
    if (i < 0) return 0;
    intptr_t value = (((intptr_t)getpid() << 8) | (__sync_add_and_fetch(&counter, 1) & 0xff)) & 0x7fffffff;
    snprintf(from, sizeof from, "/dev/shm%s", handles[i].name);
    snprintf(to, sizeof to, "/dev/shm/win32-handle-%ld", (long)value);
    if (link(from, to) != 0) return 0;
    *target = (void *)value;
    return 1;
}

int CloseHandle(void *handle)
{
    int ok = 0;
    pthread_mutex_lock(&table_lock);
    for (int i = 0; i < MAX_HANDLES; i++)
        if (handle && handles[i].value == (intptr_t)handle) {
            close(handles[i].fd);
            shm_unlink(handles[i].name);
            handles[i].value = 0;
            ok = 1;
        }
    pthread_mutex_unlock(&table_lock);
    return ok;
}
