/*
 * Runs a background thread with its own Win32 message queue and passes each message posted to it,
 * as wParam and lParam, to the virtual OnViewerMessage, which subclasses can override. The
 * constructor puts a CWinThread block in unmanaged memory, starts the thread, and waits until the
 * thread has its queue and has stored its id. StopListener and Dispose(true) read a thread id from
 * that block and post WM_QUIT to it, which ends the loop. GetThreadId reads the same id, so other
 * code can post messages to the listener.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ivapiimpl_cpp
{
    public class CViewerListener : IDisposable
    {
        private const uint WM_QUIT = 18;
        private const int ThreadIdOffset = 48;

        protected unsafe CWinThread* m_ListenerThread;
        protected IntPtr m_this;

        [DllImport("user32.dll", EntryPoint = "PostThreadMessageW")]
        private static extern int PostThreadMessageW(uint idThread, uint msg, UIntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int x;
            public int y;
        }

        [DllImport("user32.dll", EntryPoint = "GetMessageW")]
        private static extern int GetMessageW(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll", EntryPoint = "PeekMessageW")]
        private static extern int PeekMessageW(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        /// <summary>
        /// Starts the listener thread and returns once its message queue exists and its thread id
        /// stands at ThreadIdOffset of m_ListenerThread. The thread hands each message's wParam and
        /// lParam to OnViewerMessage until WM_QUIT.
        /// </summary>
        public unsafe CViewerListener()
        {
            m_ListenerThread = (CWinThread*)Marshal.AllocHGlobal(sizeof(CWinThread));
            *m_ListenerThread = new CWinThread();
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                MSG msg;
                // Peeking creates this thread's message queue, so a PostThreadMessageW sent as
                // soon as the constructor returns has a queue to land in.
                PeekMessageW(out msg, IntPtr.Zero, 0, 0, 0);
                m_ListenerThread->m_nThreadID = (int)GetCurrentThreadId();
                ready.Set();
                // GetMessageW returns zero for WM_QUIT and -1 on error, and the loop stops on
                // either.
                while (GetMessageW(out msg, IntPtr.Zero, 0, 0) > 0)
                {
                    OnViewerMessage(msg.wParam, msg.lParam);
                }
            });
            // As a background thread, a listener that is never disposed does not keep the process
            // running.
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        private unsafe void StopListener()
        {
            CWinThread* thread = m_ListenerThread;
            if (thread != null)
            {
                PostThreadMessageW((uint)(*(int*)((byte*)thread + ThreadIdOffset)), WM_QUIT, UIntPtr.Zero, IntPtr.Zero);
            }
        }

        private void ReleaseListener()
        {
        }

        public unsafe uint GetThreadId()
        {
            return (uint)(*(int*)((byte*)m_ListenerThread + ThreadIdOffset));
        }

        public virtual void OnViewerMessage(IntPtr WParam, IntPtr LParam)
        {
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CWinThread* thread = m_ListenerThread;
                if (thread != null)
                {
                    // PostThreadMessageW returns at once, and the thread leaves its loop after any
                    // messages queued ahead of WM_QUIT.
                    PostThreadMessageW((uint)(*(int*)((byte*)thread + ThreadIdOffset)), WM_QUIT, UIntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
