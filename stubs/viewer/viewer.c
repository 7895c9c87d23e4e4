/* Stand-in for the image viewer, Miv2Lib.exe; not the real program. It takes the command line that
   SelvatiaViewerAPI builds, makes its message queue, posts its startup message to the API's listener
   thread (/viewer_api=) and answers the API's commands, printing one line for each thing it does
   (to standard output, and also to the file $MIV2LIB_LOG names, when it is set). */
#include "../win32/win32.h"
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The viewer protocol: ESelvatiaViewerAPI and IVMessage in ivapiimpl. */
enum { IVM_NOTIFYCLOSE = 1, IVM_NOTIFYFOCUS, IVM_REGISTERCLIENT, IVM_FOCUS, IVM_DONE, IVM_CLOSEVIEWER, IVM_SWAPPANES, DISPLAY_ON_RIGHT, DISPLAY_IN_FOCUS };
#define IM_EDCONTROL 0x8001

static FILE *logfile;

static void say(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    printf("Miv2Lib: ");
    vprintf(format, args);
    printf("\n");
    fflush(stdout);
    va_end(args);
    if (logfile) {
        va_start(args, format);
        vfprintf(logfile, format, args);
        fprintf(logfile, "\n");
        fflush(logfile);
        va_end(args);
    }
}

int main(int argc, char **argv)
{
    char line[8192] = "";
    uint32_t api = 0, self = GetCurrentThreadId();
    MSG msg;
    if (getenv("MIV2LIB_LOG")) logfile = fopen(getenv("MIV2LIB_LOG"), "a");
    for (int i = 1; i < argc; i++) {
        strncat(line, " ", sizeof line - strlen(line) - 1);
        strncat(line, argv[i], sizeof line - strlen(line) - 1);
        if (strncmp(argv[i], "/viewer_api=", 12) == 0) api = (uint32_t)strtoul(argv[i] + 12, NULL, 10);
    }
    say("started:%s", line);
    PeekMessageW(&msg, NULL, 0, 0, 0);
    if (!PostThreadMessageW(api, IM_EDCONTROL, 0, self)) {
        say("no API listener on thread %u", api);
        return 1;
    }
    while (GetMessageW(&msg, NULL, 0, 0) > 0) {
        int32_t lParam = (int32_t)msg.lParam;
        if (msg.message != IM_EDCONTROL) continue;
        switch (msg.wParam & 0xffff) {
        case IVM_REGISTERCLIENT:
            say("register client %d", lParam);
            PostThreadMessageW(lParam, IM_EDCONTROL, IVM_REGISTERCLIENT, self);
            break;
        case IVM_FOCUS:
            say("focus");
            PostThreadMessageW(api, IM_EDCONTROL, IVM_NOTIFYFOCUS, self);
            break;
        case IVM_SWAPPANES:
            say("swap panes");
            break;
        case DISPLAY_ON_RIGHT:
        case DISPLAY_IN_FOCUS: {
            void *mapping = (void *)(intptr_t)lParam;
            char *studies = MapViewOfFile(mapping, FILE_MAP_ALL_ACCESS, 0, 0, 0);
            say("display %s: %s", (msg.wParam & 0xffff) == DISPLAY_ON_RIGHT ? "on right" : "in focus", studies ? studies : "(no mapping)");
            if (studies) UnmapViewOfFile(studies);
            CloseHandle(mapping);
            break;
        }
        case IVM_CLOSEVIEWER:
        case IVM_DONE:
            say((msg.wParam & 0xffff) == IVM_DONE ? "done" : "close with flags %d", lParam);
            PostThreadMessageW(api, IM_EDCONTROL, IVM_NOTIFYCLOSE, self);
            return 0;
        }
    }
    return 0;
}
