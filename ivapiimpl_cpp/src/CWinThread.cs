using System.Runtime.InteropServices;

namespace ivapiimpl_cpp
{
    /// <summary>
    /// The native block behind CViewerListener.m_ListenerThread. The listener thread's OS thread id
    /// stands at byte 48 (ThreadIdOffset), where GetThreadId and Dispose read it.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 56)]
    public struct CWinThread
    {
        [FieldOffset(48)] public int m_nThreadID;
    }
}
