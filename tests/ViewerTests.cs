/*
 * Runs the API that the factory builds with the viewer executable from the test folder and an
 * in-process viewer web server. It checks the command line the viewer is started with, the
 * commands the viewer receives and the events raised back. The viewer appends each action to the
 * log file named by MIV2LIB_LOG, and Logged reads that file. Events raised through Listen are
 * collected as strings, and WaitFor polls either source because both arrive asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ivapi;
using ivapiimpl;
using viewerserver;
using Xunit;

/// <summary>
/// The API that Factory creates, with the viewer stand-in (Miv2Lib.exe) as the viewer and the web
/// server stand-in; the viewer writes what it does to the file in MIV2LIB_LOG.
/// </summary>
public class ViewerTests : IDisposable
{
    static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// Each test instance gets a new log file, so viewer lines from one test never match another
    /// test's checks.
    /// </summary>
    readonly string log = Path.GetTempFileName();
    readonly string server;
    readonly ISelvatiaViewerAPI api;
    readonly ISessionID session;
    /// <summary>
    /// Handlers can run off the test thread, so events and closed are changed under their own
    /// locks.
    /// </summary>
    readonly List<string> events = new List<string>();
    readonly List<IContextID> open = new List<IContextID>();
    readonly List<IContextID> closed = new List<IContextID>();

    public ViewerTests()
    {
        Environment.SetEnvironmentVariable("MIV2LIB_LOG", log);
        int port = TtsoapTests.FreePort();
        new ViewerServer(port, Path.Combine(Here, "viewerseed.ini"));
        server = "127.0.0.1:" + port;
        api = Listen(IvapiTests.Create(server, Path.Combine(Here, "Miv2Lib.exe")));
        session = api.Login("drsmith", "secret", "NORTH");
    }

    /// <summary>
    /// Each handler records a short string, with the focus or close parameter or the message's
    /// wParam appended, so tests can wait for one exact event.
    /// </summary>
    ISelvatiaViewerAPI Listen(ISelvatiaViewerAPI viewerApi)
    {
        viewerApi.OnStarted += c => Add("started");
        viewerApi.OnRegistered += c => Add("registered");
        viewerApi.OnFocus += (c, p) => Add("focus " + p);
        viewerApi.OnClose += (c, p) => { lock (closed) closed.Add(c); Add("close " + p); };
        viewerApi.OnMessage += (c, w) => Add("message " + w);
        return viewerApi;
    }

    /// <summary>Closes every viewer a test left open, so that none outlives the tests.</summary>
    public void Dispose()
    {
        foreach (IContextID context in open)
            if (!closed.Contains(context)) context.Close(null, true);
    }

    void Add(string e) { lock (events) events.Add(e); }
    bool Seen(string e) { lock (events) return events.Contains(e); }
    bool Logged(string line) { return File.ReadAllText(log).Contains(line); }

    static void WaitFor(Func<bool> condition)
    {
        // Polls every 50 ms for at most 200 tries, about ten seconds, then asserts once more so
        // that a timeout fails the test.
        for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        Assert.True(condition());
    }

    static StudyIDPresentation Study(string id, EStudyType type)
    {
        return new StudyIDPresentation { id = new StudyID { ID = id, Type = type } };
    }

    IContextID Open(ISelvatiaViewerAPI viewerApi)
    {
        // Opens study 1001 with the prior given by accession number AN1002, and records the
        // context for Dispose.
        IContextID context = viewerApi.OpenStudyContext(session, Study("1001", EStudyType.StudyID).id,
            new[] { Study("AN1002", EStudyType.AccessionNumber) }, true, false);
        open.Add(context);
        return context;
    }

    [Fact]
    public void OpenStartsTheViewerWithItsCommandLine()
    {
        api.SetParameter("Quality", "1");
        api.SetParameter("WebDX", "1");
        IContextID context = api.OpenStudyContextEx(session, Study("1001", EStudyType.StudyID).id,
            new[] { Study("AN1002", EStudyType.AccessionNumber), Study("", EStudyType.StudyID) }, false, true, 7);
        open.Add(context);
        // OnStarted has already fired when OpenStudyContextEx returns, so no wait is needed.
        Assert.True(Seen("started"));
        string command = api.GetParameter("VIEWER_PARAMS");
        Assert.StartsWith(" /server=" + server + " /site= /getres=getresource;jsessionid=" + session.ID, command);
        // AN1002 appears here resolved to 1002, and the language is the last argument of
        // OpenStudyContextEx; the viewer logs this command line with the double space reduced to
        // one.
        Assert.Contains(" /login=drsmith /WinTheme=1 /PatientsFolder=Never /rti /quality=1 /compression=8 /version=3.1 /unfocused /on_right /request_priors /viewer_api=" + ((ContextID)context).GetThreadId() + " /current_std=1001  1002 /language=7", command);
        Assert.Contains("started:" + command.Replace("  ", " "), File.ReadAllText(log));
        Assert.False(context.ContextProcess.HasExited);
    }

    [Fact]
    public void AViewerThatReportsACloseAtStartIsNotStarted()
    {
        var context = new ContextID();
        context.OnStarted += c => Add("started");
        // The message is fed in directly with no viewer process, as a close notice whose lParam
        // carries the viewer's main thread id, here 1234.
        context.OnViewerMessage((IntPtr)(int)ESelvatiaViewerAPI.IVM_NOTIFYCLOSE, (IntPtr)1234);
        context.WaitForViewerCommand();
        Assert.True(context.IsClosed());
        // A viewer that reports a close before it has started never raises OnStarted.
        Assert.False(context.IsStarted());
        Assert.False(Seen("started"));
        Assert.Equal(1234, context.ViewerMainThreadId());
        context.Dispose();
    }

    [Fact]
    public void RegistrationRunsWhileTheWinFormsLoopIsIdle()
    {
        Open(api);
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        int ticks = 0;
        // Registration runs only while a WinForms loop is idle, so the test runs one and leaves it
        // from a timer once registered, or after 200 ticks of 50 ms.
        timer.Tick += (s, e) => { if (Seen("registered") || ++ticks > 200) Application.ExitThread(); };
        timer.Start();
        Application.Run();
        timer.Stop();
        Assert.True(Seen("registered"));
        Assert.True(Logged("register client"));
        Assert.True(Seen("message " + (int)ESelvatiaViewerAPI.IVM_REGISTERCLIENT));
    }

    [Fact]
    public void FocusAndSwapPanesReachTheViewer()
    {
        IContextID context = Open(api);
        api.StudyContextInFocus(context, session);
        WaitFor(() => Seen("focus 0"));
        Assert.True(Logged("focus"));
        Assert.True(Seen("message " + (int)ESelvatiaViewerAPI.IVM_NOTIFYFOCUS));
        api.SwapPanes(context);
        WaitFor(() => Logged("swap panes"));
    }

    [Fact]
    public void DisplayStudyHandsTheIdsThroughTheMapping()
    {
        IContextID context = Open(api);
        api.DisplayStudy(session, context, new[] { Study("1002", EStudyType.StudyID), Study("AN1003", EStudyType.AccessionNumber) }, true);
        // AN1003 reaches the viewer as study id 1003; true shows the studies on the right, and
        // false shows them in the focused pane.
        WaitFor(() => Logged("display on right: 1002,1003,"));
        api.DisplayStudy(session, context, new[] { Study("1003", EStudyType.StudyID) }, false);
        WaitFor(() => Logged("display in focus: 1003,"));
    }

    [Fact]
    public void CloseHandsTheViewerItsFlags()
    {
        var list = new SaveActionList();
        list.EnableAction(ESaveActionID.ID_CLOSE_OPTION_MARK_STUDY_AS_DICTATED, true);
        list.EnableAction(ESaveActionID.ID_CLOSE_OPTION_CLOSE_STUDY_AND_EXIT, true);
        api.CloseStudyContext(session, Open(api), list, false);
        WaitFor(() => Seen("close 0"));
        // The two enabled actions reach the viewer as the flag word 132.
        Assert.True(Logged("close with flags 132"));
        Assert.True(Seen("message " + (int)ESelvatiaViewerAPI.IVM_NOTIFYCLOSE));
        // Cleared so that the wait below sees the second close and not the first.
        lock (events) events.Clear();
        api.CloseStudyContext(session, Open(api), null, true);
        WaitFor(() => Seen("close 0"));
        Assert.True(Logged("done"));
    }

    [Fact]
    public void TheMessageFilterDispatchesOnlyTheViewersMessages()
    {
        var context = (ContextID)Open(api);
        // The wParam holds an event parameter in its high 16 bits and the viewer message id in its
        // low 16 bits, so this is a focus notice with parameter 3.
        int focus = (3 << 16) | (int)ESelvatiaViewerAPI.IVM_NOTIFYFOCUS;
        Message other = Message.Create(IntPtr.Zero, (int)IVMessage.IM_EDCONTROL, (IntPtr)focus, (IntPtr)(context.ViewerMainThreadId() + 1));
        // The lParam names a thread one id above the viewer's main thread, so the message is
        // ignored.
        Assert.False(context.PreFilterMessage(ref other));
        Assert.False(Seen("focus 3"));
        Message viewer = Message.Create(IntPtr.Zero, (int)IVMessage.IM_EDCONTROL, (IntPtr)focus, (IntPtr)context.ViewerMainThreadId());
        // PreFilterMessage returns false even for a message it handled, so the message is still
        // dispatched normally; OnFocus gets 3 and OnMessage gets the whole wParam.
        Assert.False(context.PreFilterMessage(ref viewer));
        Assert.True(Seen("focus 3"));
        Assert.True(Seen("message " + focus));
    }

    [Fact]
    public void DisposingAContextEndsItsListenerThread()
    {
        var context = (ContextID)Open(api);
        int listener = (int)context.GetThreadId();
        // PostThreadMessage succeeds only while the listener thread still has a message queue, so
        // its failure after Dispose shows that the thread has ended.
        Assert.True(Win32API.PostThreadMessage(listener, 0, 0, 0));
        context.Dispose();
        WaitFor(() => !Win32API.PostThreadMessage(listener, 0, 0, 0));
        // Nor does the idle loop ask its viewer to register any more; the viewer answers in order.
        Application.RaiseIdle(EventArgs.Empty);
        context.Focus();
        WaitFor(() => Logged("focus"));
        Assert.False(Logged("register client"));
    }

    [Fact]
    public void VersionIniPicksTheViewerAndTheImportTools()
    {
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
        Environment.SetEnvironmentVariable("ProgramFiles(x86)", Path.Combine(root, "programs"));
        // With the data and program folders pointed at an empty temporary tree and no executable
        // given, neither import tool can be located.
        ISelvatiaViewerAPI plain = IvapiTests.Create(server, "");
        Assert.Equal(ErrorType.ET_CDIMPORT_NOT_FOUND, Assert.ThrowsAny<IIVAPIException>(() => plain.CDImport()).Type);
        Assert.Equal(ErrorType.ET_DICOM_IMPORT_NOT_FOUND, Assert.ThrowsAny<IIVAPIException>(() => plain.DicomImport()).Type);

        string version = Path.Combine(root, "programs", "Selvatia.3", "Miv", "3.1");
        Directory.CreateDirectory(version);
        foreach (string file in new[] { "Miv2Lib.exe", "ImpDcmCD.exe", "ImpDicom.exe", "ivapiimpl.dll", "ivapiimpl_cpp.dll", "libuser32.so", "libkernel32.so" })
            File.Copy(Path.Combine(Here, file), Path.Combine(version, file));
        // The viewer folder is spelled MIV where the import tools are looked up; Windows ignores case.
        System.Diagnostics.Process.Start("ln", "-s Miv " + Path.Combine(root, "programs", "Selvatia.3", "MIV")).WaitForExit();
        Directory.CreateDirectory(Path.Combine(root, "data", "Selvatia.3", "Miv"));
        // Each [SERVER ...] section maps a server to a viewer version, and this server's section
        // picks 3.1, the folder just filled.
        File.WriteAllText(Path.Combine(root, "data", "Selvatia.3", "Miv", "version.ini"), "[SERVER other]\r\nMIV=2.0\r\n[SERVER " + server + "]\r\nMIV=3.1\r\n");

        ISelvatiaViewerAPI installed = null;
        string trace = IvapiTests.Traced(() => installed = Listen(IvapiTests.Create(server, "")));
        // The path mixes separators: the redirected root uses forward slashes, and the parts the
        // factory appends use backslashes.
        Assert.Contains("Using API implementation: " + root + "/programs\\Selvatia.3\\Miv\\3.1\\ivapiimpl.dll", trace);
        Open(installed);
        Assert.True(Logged("started:"));
        Assert.Contains(root + "/programs\\Selvatia.3\\Miv\\3.1\\Miv2Lib.exe", trace);
        installed.CDImport();
        installed.DicomImport();
        // Both tools are started with this server and port 104 on their command lines.
        WaitFor(() => Logged("ImpDcmCD.exe /server=" + server + " /port=104") && Logged("ImpDicom.exe /server=" + server + " /port=104"));
    }
}
