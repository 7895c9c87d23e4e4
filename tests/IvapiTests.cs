/*
 * Checks the client-side API assembly in three areas. A save-action list converts between enabled
 * actions, a flag word and display text. Parameters are stored on an API object built by the
 * factory. The factory loads the implementation library from the current directory. Create and
 * Traced are also used by the other test classes, which build their API objects and capture trace
 * output the same way.
 */
using System;
using System.Diagnostics;
using System.IO;
using ivapi;
using Xunit;

// Tests change the current directory and environment, and start programs: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class IvapiTests
{
    /// <summary>Runs action with a trace listener attached and returns what was traced.</summary>
    public static string Traced(Action action)
    {
        var text = new StringWriter();
        var listener = new TextWriterTraceListener(text);
        Trace.Listeners.Add(listener);
        // Flushing before removal pushes buffered trace text into the writer, and the listener is
        // removed even when the action throws, because Trace.Listeners is shared by the whole
        // process.
        try { action(); } finally { Trace.Flush(); Trace.Listeners.Remove(listener); }
        return text.ToString();
    }

    /// <summary>The API as a client creates it, with ivapiimpl.dll beside the tests.</summary>
    public static ISelvatiaViewerAPI Create(string server, string executable)
    {
        // The factory finds the implementation library through the current directory, so it is
        // reset to the test output folder before each creation;
        // FactoryLoadsTheImplementationOrTracesWhyNot moves it elsewhere.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        return new Factory().CreateSelvatiaViewerAPI(server, executable);
    }

    [Fact]
    public void SaveActionListFlagsAndText()
    {
        var list = new SaveActionList();
        list.EnableAction(ESaveActionID.ID_CLOSE_OPTION_SAVE_PRESENTATION_STATE, true);
        list.EnableAction(ESaveActionID.ID_CLOSE_OPTION_MARK_STUDY_AS_REVIEWED, true);
        Assert.Equal(9, list.ToFlags());
        Assert.Equal("Save presentation state\nMark as reviewed\n", list.ToText());
        // FromFlags replaces the earlier state instead of adding to it, so save presentation state
        // turns off; of 0x602 the 0x400 bit does not come back out, which leaves 0x202.
        list.FromFlags(0x400 | 0x200 | 2);
        Assert.Equal(0x202, list.ToFlags());
        Assert.True(list[ESaveActionID.ID_CLOSE_OPTION_LOAD_PRESENTATION_STATE_IN_STARTUP].Value);
        Assert.False(list[ESaveActionID.ID_CLOSE_OPTION_SAVE_PRESENTATION_STATE].Value);
        Assert.Equal("Save windows positions\nLoad presentation state at startup\n", list.ToText());
    }

    [Fact]
    public void SetAndGetParameters()
    {
        ISelvatiaViewerAPI api = Create("127.0.0.1:1", "Miv2Lib.exe");
        Assert.Equal("0", api.GetParameter("LOAD_DIALOG"));
        // Each entry is a name, the value set and the value read back; PatientsFolder shows that a
        // value can be normalized, with always read back as Always.
        foreach (var p in new[] { new[] { "WebDX", "1", "1" }, new[] { "PatientsFolder", "always", "Always" }, new[] { "Quality", "1", "1" },
            new[] { "Load_Dialog", "1", "1" }, new[] { "Security", "2", "2" }, new[] { "WinTheme", "0", "0" } })
        {
            api.SetParameter(p[0], p[1]);
            Assert.Equal(p[2], api.GetParameter(p[0]));
            api.SetParameter(p[0], "9");
            // After an out-of-range value, every parameter here keeps its last accepted value
            // except Load_Dialog, which falls back to 0.
            Assert.Equal(p[0] == "Load_Dialog" ? "0" : p[2], api.GetParameter(p[0]));
        }
        // VIEWER_PARAMS stays empty until a viewer is started, and an unknown name reads as an
        // empty string instead of failing.
        Assert.Equal("", api.GetParameter("VIEWER_PARAMS"));
        Assert.Equal("", api.GetParameter("nope"));
    }

    [Fact]
    public void FactoryLoadsTheImplementationOrTracesWhyNot()
    {
        ISelvatiaViewerAPI api = null;
        string trace = Traced(() => api = Create("127.0.0.1:1", "Miv2Lib.exe"));
        Assert.Equal("ivapiimpl.SelvatiaViewerAPI", api.GetType().FullName);
        Assert.Contains("c'tor: 127.0.0.1:1 Miv2Lib.exe", trace);

        string empty = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(empty);
        Environment.CurrentDirectory = empty;
        // With an empty folder as the current directory, the factory returns null and reports the
        // exception only through the trace.
        trace = Traced(() => api = new Factory().CreateSelvatiaViewerAPI("127.0.0.1:1", "Miv2Lib.exe"));
        Assert.Null(api);
        Assert.Contains("Exception in CreateSelvatiaViewerAPI(): ", trace);
    }
}
