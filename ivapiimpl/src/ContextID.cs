/*
 * Links a client application to a separate viewer process by exchanging posted IM_EDCONTROL thread
 * messages. The viewer's first callback through OnViewerMessage records its main thread ID and
 * marks it started or closed. It also releases WaitForViewerCommand, which then raises OnStarted.
 * Until the viewer answers IVM_REGISTERCLIENT, each idle pass of the message loop posts a
 * registration request to that thread. Later notifications arrive through OnViewerMessage or the
 * message filter and become close, focus and registered events plus a generic OnMessage. Commands
 * go the other way as posted messages, with larger payloads passed in a named shared memory
 * mapping whose handle is duplicated into the process held by ContextProcess.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ivapi;
using ivapiimpl_cpp;
using System.Windows.Forms;

using System.Security.Permissions; 


namespace ivapiimpl {
    //---------------------------------------------------------------------------  
     //------ [class ContextID] ---------------------------------------------------

     /// <summary>
     /// This class derives from the <see cref="CViewerListener"/> to implement the methods defined by the C++ base class.<br />
     /// ContextID represents the link between IvAPI layer and the C++ layer through an abstraction layer.<br />
     /// Incidentally, it also represents the link between the client application and all the objects that have been created in order to use IvAPI.
     /// </summary>
     
     /** @addtogroup ivAPI_CS_API
     @{
     */

    public class ContextID: CViewerListener, IContextID, IMessageFilter {
        
        /// <summary>
        /// Mapping handle and view of the latest SendMappedFile call; both are released before that
        /// call returns, so afterwards the fields hold stale values.
        /// </summary>
        private IntPtr m_hFileMapping;
        private IntPtr m_pViewOfFile;
        /// <summary>
        /// Thread that every command is posted to; set from LParam by the first OnViewerMessage
        /// callback and stays 0 until then. PreFilterMessage also compares incoming LParam values
        /// against it.
        /// </summary>
        public int m_ViewerMainThreadId;
        private bool m_ViewerStarted;
        private bool m_ViewerClosed;
        /// <summary>
        /// Starts unsignalled; WaitForViewerCommand blocks on it until OnViewerMessage records the
        /// viewer's first answer.
        /// </summary>
        public ManualResetEvent m_mre = new ManualResetEvent(false);
        /// <summary>
        /// Its Id goes into each shared mapping name, and its Handle is the target process of the
        /// duplicated mapping handle.
        /// </summary>
        private Process proc;
        /// <summary>
        /// Set once the viewer confirms registration, which stops the repeated registration posts
        /// from Application_Idle.
        /// </summary>
        private bool m_Registered;
        /// <summary>
        /// Counts sends so each mapping gets a fresh name; it is incremented before use, so the
        /// first suffix is 1.
        /// </summary>
        private int m_MappedFiles;


        
        //-------------------------------------------------------------------------
        //------ [ContextID] ------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        public ContextID() {
            proc = new Process();

            m_Registered = false;
            // Registering the filter and the idle handler ties the context to the calling thread's
            // message loop; Dispose removes both.
            Application.AddMessageFilter(this);
            Application.Idle += Application_Idle;
            // The context subscribes to its own event so the registration acknowledgement reaches
            // m_Registered whichever path delivers it.
            OnRegistered += ContextID_OnRegistered;
        }


        private void Application_Idle(object sender, EventArgs e)
        {
            // An InvalidOperationException from the post is swallowed, and the next idle pass
            // tries again.
            try
            {
                // Posts once per idle pass until acknowledged, sending the current thread ID as
                // lParam.
                if (!m_Registered)
                { Win32API.PostThreadMessage(m_ViewerMainThreadId, (int)IVMessage.IM_EDCONTROL, (int)ESelvatiaViewerAPI.IVM_REGISTERCLIENT, (int)GetThreadId()); }
            }
            catch (InvalidOperationException)
            {
            }
        }
        
        //-------------------------------------------------------------------------
        //------ [ViewerMainThreadId] ---------------------------------------------

        /// <summary>
        /// This is the ID of the main thread of the viewer.
        /// </summary>
        /// <returns></returns>
        public int ViewerMainThreadId() {
            return m_ViewerMainThreadId;
        }
        
        //-------------------------------------------------------------------------
        //------ [IsStarted] ------------------------------------------------------

        /// <summary>
        /// Returns true if the viewer has been started.
        /// </summary>
        /// <returns></returns>
        public bool IsStarted() {
            return m_ViewerStarted;
        }
        
        //-------------------------------------------------------------------------
        //------ [SetStarted] -----------------------------------------------------

        public void SetStarted(bool bStarted) {
            m_ViewerStarted = bStarted;
        }
        
        //-------------------------------------------------------------------------
        //------ [SetClosed] ------------------------------------------------------

        public void SetClosed(bool bClosed) {
            m_ViewerClosed = bClosed;
        }
        
        //-------------------------------------------------------------------------
        //------ [IsClosed] -------------------------------------------------------

        public bool IsClosed() {
            return m_ViewerClosed;
        }
        
        //-------------------------------------------------------------------------
        //------ [WaitForViewerCommand] -------------------------------------------

        public void WaitForViewerCommand() {
            // Waits with no timeout. OnStarted fires only when the recorded state is started and
            // not closed, so a first answer of IVM_NOTIFYCLOSE ends the wait without it.
            m_mre.WaitOne();
            if (IsStarted() && !IsClosed())
            {
                if (_OnStarted != null)
                {
                    _OnStarted?.Invoke(this);
                }
            }
        }
        
        //-------------------------------------------------------------------------
        //------ [ContextProcess] -------------------------------------------------

        /// <summary>
        /// Returns process associated with context
        /// </summary>
        /// <returns></returns>
        public Process ContextProcess {
            get {
                if (proc == null) {
                    throw new IVAPIException(ErrorType.ET_PROCESSISNULL,"Process is null");
                }
                return proc;
            }
        }
        /// <summary>
        /// Each public event wraps a private field with accessors that lock on the instance, so
        /// adding and removing handlers from several threads is serialized; raising reads the field
        /// directly.
        /// </summary>
        private event OnWindowCommand _OnRegistered;
        public event OnWindowCommand OnRegistered
        {
            add
            {
                lock (this)
                    _OnRegistered += value;
            }
            remove
            {
                lock (this)
                    _OnRegistered -= value;
            }
        }

        private event OnWindowCommand _OnStarted;
        public event OnWindowCommand OnStarted
        {
            add
            {
                lock (this)
                    _OnStarted += value;
            }
            remove
            {
                lock (this)
                    _OnStarted -= value;
            }
        }

        private event OnWindowMessage _OnFocus;
        public event OnWindowMessage OnFocus
        {
            add
            {
                lock (this)
                    _OnFocus += value;
            }
            remove
            {
                lock (this)
                    _OnFocus -= value;
            }
        }

        private event OnWindowMessage _OnClose;
        public event OnWindowMessage OnClose
        {
            add
            {
                lock (this)
                    _OnClose += value;
            }
            remove
            {
                lock (this)
                    _OnClose -= value;
            }
        }

        private event OnWindowMessage _OnMessage;
        public event OnWindowMessage OnMessage
        {
            add
            {
                lock (this)
                    _OnMessage += value;
            }
            remove
            {
                lock (this)
                    _OnMessage -= value;
            }
        }
        
        //-------------------------------------------------------------------------
        //------ [OnViewerMessage] ------------------------------------------------

        public override void OnViewerMessage(IntPtr WParam, IntPtr LParam)
        {
            int iWParam;
            int msgid;
            int integer_param;
            // Introduced to manage callback from Viewer
            iWParam = WParam.ToInt32();
            // The low 16 bits carry the command and the high bits its argument; for example WParam
            // 196613 (0x30005) gives msgid 5 and integer_param 3.
            msgid = iWParam % 65536;
            integer_param = iWParam / 65536;
            // Once started, a notification goes to its specific event and then, whatever the
            // command, to OnMessage with the raw WParam.
            if (IsStarted())
            {
                switch (msgid)
                {
                    case (int)ESelvatiaViewerAPI.IVM_NOTIFYCLOSE:
                        if (_OnClose != null)
                        {
                            _OnClose?.Invoke(this, (IntPtr)integer_param);
                        }
                        break;
                    case (int)ESelvatiaViewerAPI.IVM_NOTIFYFOCUS:
                        if (_OnFocus != null)
                        {
                            _OnFocus?.Invoke(this, (IntPtr)integer_param);
                        }
                        break;
                    case (int)ESelvatiaViewerAPI.IVM_REGISTERCLIENT:
                        if (_OnRegistered != null)
                        {
                            _OnRegistered?.Invoke(this);
                        }
                        break;

                }
                if (_OnMessage != null)
                {
                    _OnMessage?.Invoke(this, WParam);
                }
            }
            else
            {
                // Before the viewer is started, any callback counts as the handshake. The event is
                // reset, the state set and the thread ID taken from LParam, and only then is the
                // event set, so a released waiter sees all of these.
                m_mre.Reset();
                // Only IVM_NOTIFYCLOSE marks the viewer closed; any other command ID marks it
                // started.
                if (msgid == (int)ESelvatiaViewerAPI.IVM_NOTIFYCLOSE)
                {
                    SetClosed(true);
                }
                else
                {
                    SetStarted(true);
                }
                m_ViewerMainThreadId = (int)LParam;
                m_mre.Set();
            }
            return;
        }


        /// <summary>
        /// Runs for each message of this thread's message loop before dispatch. It decodes
        /// IM_EDCONTROL messages the same way as OnViewerMessage but does not check IsStarted.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == (int)IVMessage.IM_EDCONTROL)
            {
                // Only messages whose LParam equals the recorded viewer thread ID are decoded;
                // others pass through untouched.
                if(m_ViewerMainThreadId == m.LParam.ToInt32())
                {
                    int iWParam = m.WParam.ToInt32();
                    int msgid = iWParam % 65536;
                    int integer_param = iWParam / 65536;
                    switch (msgid)
                    {
                        case (int)ESelvatiaViewerAPI.IVM_NOTIFYCLOSE:
                            if (_OnClose != null)
                            {
                                _OnClose?.Invoke(this, (IntPtr)integer_param);
                            }
                            break;
                        case (int)ESelvatiaViewerAPI.IVM_NOTIFYFOCUS:
                            if (_OnFocus != null)
                            {
                                _OnFocus?.Invoke(this, (IntPtr)integer_param);
                            }
                            break;
                        case (int)ESelvatiaViewerAPI.IVM_REGISTERCLIENT:
                            {
                                if (_OnRegistered != null)
                                {
                                    _OnRegistered?.Invoke(this);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    if (_OnMessage != null)
                    {
                        _OnMessage?.Invoke(this, m.WParam);
                    }
                }

            }
            // Returning false lets the message continue to normal dispatch even after it raised
            // events here.
            return false; //The message was not processed.
        }

        protected override void Dispose(bool disposing)
        {
            // The filter and the idle handler hold this context and post to its viewer until they are removed.
            if (disposing)
            {
                Application.RemoveMessageFilter(this);
                Application.Idle -= Application_Idle;
            }
            base.Dispose(disposing);
        }

        private void ContextID_OnRegistered(IContextID context)
        {
            // Registration is never cleared, so Application_Idle stops posting for the rest of the
            // context's life.
            m_Registered = true;
        }
        
        //-------------------------------------------------------------------------
        //------ [Focus] ----------------------------------------------------------

        public void Focus() {
            // Posting returns without waiting for the viewer to act on the command.
            Win32API.PostThreadMessage(m_ViewerMainThreadId, (int)IVMessage.IM_EDCONTROL, (int)ESelvatiaViewerAPI.IVM_FOCUS, 0);
        }

        public void Close(SaveActionList list, bool asDone) {
            // With asDone the list is not read and 0 is sent, so list may be null in that case;
            // otherwise its flags go as lParam of IVM_CLOSEVIEWER.
            int command = asDone ? (int)ESelvatiaViewerAPI.IVM_DONE : (int)ESelvatiaViewerAPI.IVM_CLOSEVIEWER;
            int flags = asDone ? 0 : list.ToFlags();
            Win32API.PostThreadMessage(m_ViewerMainThreadId, (int) IVMessage.IM_EDCONTROL, command, flags);
        }

        public void SwapPanes() {
            Win32API.PostThreadMessage(m_ViewerMainThreadId, (int) IVMessage.IM_EDCONTROL, (int) ESelvatiaViewerAPI.IVM_SWAPPANES, 0);
        }
        //-------------------------------------------------------------------------
        //------ [SendMappedFile] -------------------------------------------------
        //
        // create a named file mapping [name contains the process ID of the context process and the number of the send, as the
        // viewer may still hold the mapping of an earlier send, which would be reused at its size] holding the command data
        // and post its handle, duplicated into the viewer process, to the viewer main thread
        //
        public unsafe void SendMappedFile(string FileText, ESelvatiaViewerAPI MessageID) {

            //create filemapping 
            
            m_hFileMapping = Win32API.CreateFileMappingW(-1, (IntPtr)0, 4/*PAGE_READWRITE*/, 0, FileText.Length + 1, "StudyList"+ContextProcess.Id.ToString()+"_"+(++m_MappedFiles));
            Marshal.GetLastWin32Error();
            
            // A zero handle means creation failed. The mapping size is FileText.Length + 1 bytes,
            // one per char plus a terminating zero, so a 9-char text takes 10 bytes.
            if (m_hFileMapping == (IntPtr)0) {
                throw new IVAPIException(ErrorType.ET_FILEMAPINGERROR, "Cannot open File for mapping");
            }
            
            //map map in this process
            m_pViewOfFile = Win32API.MapViewOfFile(m_hFileMapping, 983071 /*FILE_MAP_ALL_ACCESS*/, 0, 0, 0);
            //write filename as string in filemapping
            byte* p = (byte*)m_pViewOfFile.ToPointer();
            
            // Each UTF-16 char is narrowed to its low byte, so the text is written as single-byte
            // characters and any char above U+00FF loses its high byte.
            char[] str = FileText.ToCharArray();
            
            int i = 0;
            
            for (i = 0; i < FileText.Length; ++i)
                p[i] = (byte)str[i];
            
            // The zero terminator lands at index Length, the last byte of the mapping.
            p[i] = 0;
            
            // a handle valid in the Viewer process is needed
            IntPtr hTargetHandle = new IntPtr(0);
            // Duplicate handle on filemapping object within viewer process
            Win32API.DuplicateHandle(Process.GetCurrentProcess().Handle, m_hFileMapping, this.ContextProcess.Handle, ref hTargetHandle, 983071, false, 0);
            
            //unmap file from this process
            if (m_pViewOfFile != (IntPtr)0) {
                // Unmapping and closing the local handle leaves the mapping object alive through
                // the handle duplicated into the target process.
                Win32API.UnmapViewOfFile(m_pViewOfFile);
            }
            
            //close handle on this process - filemapping will close 
            if (m_hFileMapping != (IntPtr)0) {
                Win32API.CloseHandle(m_hFileMapping);
            }

            // The duplicated handle value goes as lParam; it is valid only inside the target
            // process.
            Win32API.PostThreadMessage(m_ViewerMainThreadId, (int)IVMessage.IM_EDCONTROL, (int)MessageID, hTargetHandle.ToInt32());
        }        
    }
    
    
    /** @} */ // end of ivAPI_CS_API

}
