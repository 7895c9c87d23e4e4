/*
 * Declares the Win32 entry points for posting a message to a thread and for creating, mapping,
 * unmapping, duplicating and closing file mappings. SetLastError lets a caller read the failure
 * code through Marshal.GetLastWin32Error after a false or zero result.
 */
using System;
using System.Runtime.InteropServices;

namespace ivapiimpl
{
	/// <summary>
	/// The user32 and kernel32 calls that ContextID makes.
	/// </summary>
	public class Win32API
	{
		/// <summary>
		/// PostThreadMessageW only queues the message, so true means the message was posted to the
		/// thread, not that the thread handled it.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "PostThreadMessageW", SetLastError = true)]
		public static extern bool PostThreadMessage(int idThread, int Msg, int wParam, int lParam);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr CreateFileMappingW(int hFile, IntPtr lpFileMappingAttributes, int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string lpName);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int dwNumberOfBytesToMap);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

		/// <summary>
		/// The new handle comes back through lpTargetHandle, so it is passed by ref.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool DuplicateHandle(IntPtr hSourceProcessHandle, IntPtr hSourceHandle, IntPtr hTargetProcessHandle, ref IntPtr lpTargetHandle, int dwDesiredAccess, bool bInheritHandle, int dwOptions);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);
	}
}
