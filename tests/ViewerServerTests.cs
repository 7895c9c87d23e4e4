/*
 * Tests the web calls of the API that the factory builds, against an in-process viewer web server
 * seeded from viewerseed.ini. The calls covered are log-in and log-out, prior lists, study marks,
 * and how each failure maps to an ErrorType. xUnit builds a new instance for each test, so every
 * test has its own server on a free port and an API object pointed at it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ivapi;
using viewerserver;
using Xunit;

/// <summary>The API that Factory creates, against the viewer web server stand-in on a free port.</summary>
public class ViewerServerTests
{
    readonly ViewerServer server;
    readonly ISelvatiaViewerAPI api;
    readonly string address;

    public ViewerServerTests()
    {
        int port = TtsoapTests.FreePort();
        server = new ViewerServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "viewerseed.ini"));
        address = "127.0.0.1:" + port;
        api = IvapiTests.Create(address, "Miv2Lib.exe");
    }

    /// <summary>A session that the server did not hand out.</summary>
    class OtherSession : ISessionID
    {
        public string ID { get; set; }
        public string ExID { get; set; }
        /// <summary>
        /// Valid needs both ids to be non-empty, and SessionEx builds the same query text as a
        /// session the server hands out, so the API sends this session as it would a real one.
        /// </summary>
        public bool Valid() { return ID != "" && ExID != ""; }
        public string SessionEx() { return ";jsessionid=" + ID + "?exid=" + ExID + "&"; }
    }

    static StudyID Study(string id, EStudyType type = EStudyType.StudyID)
    {
        return new StudyID { ID = id, Type = type };
    }

    static ErrorType Error(Action action)
    {
        // ThrowsAny accepts any exception that implements IIVAPIException and returns it, so only
        // its ErrorType is compared.
        return Assert.ThrowsAny<IIVAPIException>(action).Type;
    }

    [Fact]
    public void LoginAndLogout()
    {
        ISessionID session = api.Login("drsmith", "secret", "NORTH");
        Assert.True(session.Valid());
        Assert.Equal(";jsessionid=" + session.ID + "?exid=" + session.ExID + "&", session.SessionEx());
        api.Logout(session);
        ISelvatiaViewerAPI moved = IvapiTests.Create("127.0.0.1:" + TtsoapTests.FreePort(), "Miv2Lib.exe");
        // change_server_ip points an API that was created against an unused port at the live
        // server, after which log-in succeeds.
        moved.change_server_ip(address);
        Assert.True(moved.Login("drsmith", "secret", "NORTH").Valid());
    }

    [Fact]
    public void PriorListHoldsTheSeededValues()
    {
        IStudyList list = api.GetPriorList(api.Login("drsmith", "secret", "NORTH"), Study("1001"));
        Assert.Equal(2, list.Count);
        // Values come back typed, with StudyID as an int and StudyDate as a DateTime; a column a
        // row lacks reads as null, and a row can also be indexed by column position.
        Assert.Equal(1002, list[0]["StudyID"].val);
        Assert.Equal(new DateTime(2025, 6, 14, 11, 5, 0), list[0]["StudyDate"].val);
        Assert.Equal("MR knee", list[0]["Description"].val);
        Assert.Null(list[0]["Comment"].val);
        Assert.Null(list[1]["Comment"].val);
        Assert.Equal("AN1003", list[1][1].val);
    }

    [Fact]
    public void MarksReachTheServerAndAccessionNumbersResolve()
    {
        ISessionID session = api.Login("drsmith", "secret", "NORTH");
        api.MarkStudy(session, Study("1002"), EMarkStudyID.ID_MARK_STUDY_AS_DICTATED);
        api.MarkStudy(session, Study("1002"), EMarkStudyID.ID_MARK_STUDY_AS_REVIEWED);
        // The accession number is resolved to study 1003 before the mark is sent, so the server
        // records the study id.
        api.MarkStudy(session, Study("AN1003", EStudyType.AccessionNumber), EMarkStudyID.ID_UNMARK_STUDY_AS_DICTATED);
        api.MarkStudy(session, Study("1003"), EMarkStudyID.ID_UNMARK_STUDY_AS_REVIEWED);
        // server.Marks lists the server-side calls in the order they arrived.
        Assert.Equal(new[] { "markDictated 1002", "markReviewed 1002", "unMarkDictated 1003", "unMarkReviewed 1003" }, server.Marks);
        Assert.Equal(ErrorType.ET_STUDY_NOT_FOUND, Error(() => api.MarkStudy(session, Study("AN9", EStudyType.AccessionNumber), EMarkStudyID.ID_MARK_STUDY_AS_DICTATED)));
        // A value outside the EMarkStudyID names is rejected as a parameter error.
        Assert.Equal(ErrorType.ET_ERROR_IN_PARAMETERS, Error(() => api.MarkStudy(session, Study("1002"), (EMarkStudyID)9)));
    }

    // Mono keeps two connections a server: the failed requests must release theirs.
    [Fact]
    public void LoginErrorsCarryTheirType()
    {
        Assert.Equal(ErrorType.ET_USERNOTFOUND, Error(() => api.Login("drsmith", "wrong", "NORTH")));
        Assert.Equal(ErrorType.ET_RESPONSEERROR, Error(() => api.Login("drsmith", "secret", "SOUTH")));
        var stranger = new OtherSession { ID = "abc", ExID = "def" };
        IIVAPIException e = Assert.ThrowsAny<IIVAPIException>(() => api.GetPriorList(stranger, Study("1001")));
        Assert.Equal(ErrorType.ET_SESSIONNOTVALID, e.Type);
        // A session the server does not know is reported as not valid, with a message that starts
        // with a code.
        Assert.StartsWith("#12 ", e.Message);
        Assert.Equal(ErrorType.ET_SESSIONNOTVALID, Error(() => api.MarkStudy(stranger, Study("1002"), EMarkStudyID.ID_MARK_STUDY_AS_DICTATED)));
        var watch = Stopwatch.StartNew();
        Assert.Equal(2, api.GetPriorList(api.Login("drsmith", "secret", "NORTH"), Study("1001")).Count);
        // A request that had to wait for a connection still held by a failed request would exceed
        // this limit.
        Assert.True(watch.ElapsedMilliseconds < 4000);
        ISelvatiaViewerAPI nowhere = IvapiTests.Create("127.0.0.1:" + TtsoapTests.FreePort(), "Miv2Lib.exe");
        // Nothing listens on a fresh free port, so the connection fails and maps to no server
        // available.
        Assert.Equal(ErrorType.ET_NOSERVERAVAILABLE, Error(() => nowhere.Login("drsmith", "secret", "NORTH")));
    }

    [Fact]
    public void SessionErrorsCarryTheirType()
    {
        var invalid = new OtherSession { ID = "", ExID = "" };
        // Empty ids make Valid false, and the resulting message differs from the coded one that an
        // unknown session gets.
        Assert.Equal("Session not valid", Assert.ThrowsAny<IIVAPIException>(() => api.GetPriorList(invalid, Study("1001"))).Message);
        // Study 1003 has no priors, which is reported as an error instead of an empty list.
        Assert.Equal(ErrorType.ET_PRIORLISTEMPTY, Error(() => api.GetPriorList(api.Login("drsmith", "secret", "NORTH"), Study("1003"))));
    }
}
