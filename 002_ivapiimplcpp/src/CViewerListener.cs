using System;
using System.Runtime.InteropServices;

namespace ivapiimpl_cpp
{
    public class CViewerListener : IDisposable
    {
        /// <summary>
        /// Win32 WM_QUIT; once it is posted, the target thread's GetMessage returns zero and its
        /// message loop ends.
        /// </summary>
        private const uint WM_QUIT = 18;
        private const int ThreadIdOffset = 48;

        protected unsafe CWinThread* m_ListenerThread;
        protected IntPtr m_this;

        [DllImport("user32.dll", EntryPoint = "PostThreadMessageW")]
        private static extern int PostThreadMessageW(uint idThread, uint msg, UIntPtr wParam, IntPtr lParam);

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

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            // Dispose(false) posts nothing.
            if (p)
            {
                CWinThread* thread = m_ListenerThread;
                if (thread != null)
                {
                    // The thread id is read as an int at ThreadIdOffset bytes into the native
                    // thread object. A null pointer means there is no thread to stop.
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
