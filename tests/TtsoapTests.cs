/*
 * Drives the generated SOAP client against an in-process server seeded from ttseed.xml. Each test
 * gets its own server on a free port, so records that one test adds, renames or deletes never
 * reach another. Most tests log on through Logon and pass the returned cookie to every later call.
 * For each record kind the tests call edit, cancel, edit again and save, in that order.
 * ReportErrorRunsAgainstTheConfiguredServer instead runs the reporterror program as a child
 * process and checks its output and the session it leaves behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Services.Protocols;
using ttsoap;
using Xunit;

/// <summary>ttsoapcgi against the ttserver stand-in, a fresh one on a free port for each test.</summary>
public class TtsoapTests
{
    const string Password = "<password>";

    /// <summary>
    /// Binding to port 0 lets the system pick an unused port; the listener stops at once so the
    /// caller can bind that number itself.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string StartServer()
    {
        int port = FreePort();
        // The server object is not kept, since it is reached only through the URL; each call reads
        // the seed file again, so defect numbers and lists start from the same state in every
        // test.
        new ttserver.Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ttseed.xml"));
        return "http://127.0.0.1:" + port + "/scripts/ttsoapcgi.exe";
    }

    static ttsoapcgi Logon(out long cookie)
    {
        var s = new ttsoapcgi { Url = StartServer() };
        cookie = s.DatabaseLogon("PEAK", "jdoe", Password);
        return s;
    }

    [Fact]
    public void ReportErrorRunsAgainstTheConfiguredServer()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "reporterror.exe"), Path.Combine(dir, "reporterror.exe"));
        string url = StartServer();
        // reporterror reads its service URL from the appSettings key ttsoap.ttsoapcgi in its own
        // config file, which is written beside the copied executable.
        File.WriteAllText(Path.Combine(dir, "reporterror.exe.config"), "<configuration><appSettings><add key=\"ttsoap.ttsoapcgi\" value=\""
            + url + "\"/></appSettings></configuration>");
        var p = Process.Start(new ProcessStartInfo("mono", "reporterror.exe") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
        // Output is read to the end before waiting, so a child that fills the pipe cannot block
        // while the test waits for it to exit.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.Matches("DatabaseLogon returned [1-9][0-9]*", output);
        Assert.Contains("getDefect returned Crash when saving a report", output);
        Assert.Contains("getDatabaseList returns 2 databases", output);
        Assert.Contains("url for getDatabaseList: http://127.0.0.1:", output);
        // The session is logged off after the fetch.
        long cookie = long.Parse(System.Text.RegularExpressions.Regex.Match(output, "DatabaseLogon returned ([0-9]+)").Groups[1].Value);
        Assert.Throws<SoapException>(() => new ttsoapcgi { Url = url }.getTableList(cookie));
    }

    [Fact]
    public void LogonLogoffAndDatabaseList()
    {
        long cookie;
        var s = Logon(out cookie);
        Assert.Equal(new[] { "PEAK", "TRAINING" }, s.getDatabaseList().Select(d => d.name));
        Assert.Equal(0, s.DatabaseLogoff(cookie));
        // Once DatabaseLogoff returns 0, the same cookie is refused with a SOAP fault.
        Assert.Throws<SoapException>(() => s.getTableList(cookie));
    }

    [Fact]
    public void LogonFaultsForAWrongPasswordOrDatabase()
    {
        var s = new ttsoapcgi { Url = StartServer() };
        // The fault messages name the cause, either the password or the unknown database name; a
        // cookie that was never issued also faults.
        Assert.Contains("password", Assert.Throws<SoapException>(() => s.DatabaseLogon("PEAK", "jdoe", "wrong")).Message);
        Assert.Contains("NOPE", Assert.Throws<SoapException>(() => s.DatabaseLogon("NOPE", "jdoe", Password)).Message);
        Assert.Throws<SoapException>(() => s.getFilterList(12345));
    }

    [Fact]
    public void TablesColumnsFiltersAndRecordLists()
    {
        long cookie;
        var s = Logon(out cookie);
        Assert.Contains("Defect", s.getTableList(cookie).Select(t => t.name));
        // The recordid column is dropped before the columns are passed back, so each returned row
        // holds the defect number and then the summary, in the order the columns were given.
        CTableColumn[] columns = s.getColumnsForTable(cookie, "Defect").Where(c => c.name != "recordid").ToArray();
        Assert.Equal(new[] { "defectNumber", "szSummary" }, columns.Select(c => c.name));
        Assert.Equal(new[] { "Crashes" }, s.getFilterList(cookie).Select(f => f.name));
        CRecordListSoap list = s.getRecordListForTable(cookie, "Defect", "Crashes", columns);
        Assert.Equal(new[] { "72483", "Crash when saving a report" }, list.records.Single().row.Select(r => r.value));
        // An empty filter name applies no filter and returns both seeded defects; an unknown
        // filter or table name faults.
        Assert.Equal(2, s.getRecordListForTable(cookie, "Defect", "", columns).records.Length);
        Assert.Throws<SoapException>(() => s.getRecordListForTable(cookie, "Defect", "Nope", columns));
        Assert.Throws<SoapException>(() => s.getColumnsForTable(cookie, "Nope"));
    }

    [Fact]
    public void DropdownFieldsAndValues()
    {
        long cookie;
        var s = Logon(out cookie);
        Assert.Equal("Severity", s.getDropdownFieldForTable(cookie, "Defect").Single().name);
        Assert.Equal(0, s.addDropdownFieldValuesForTable(cookie, "Defect", "Severity", new[] { new CFieldValue { value = "Critical" } }));
        // The added value comes after the seeded ones.
        Assert.Equal(new[] { "Low", "High", "Critical" }, s.getDropdownFieldValuesForTable(cookie, "Defect", "Severity").Select(v => v.value));
    }

    [Fact]
    public void TestConfigurations()
    {
        long cookie;
        var s = Logon(out cookie);
        s.addTestConfig(cookie, new CSystem { name = "Solaris" });
        // editTestConfig opens the record for editing, and cancelSaveTestConfig ends that edit by
        // record id without storing anything; a second edit of the same name is then accepted.
        CSystem config = s.editTestConfig(cookie, "Solaris");
        Assert.Equal(0, s.cancelSaveTestConfig(cookie, config.recordid));
        config = s.editTestConfig(cookie, "Solaris");
        config.name = "Solaris 11";
        Assert.Equal(0, s.saveTestConfig(cookie, config));
        // A rename through saveTestConfig keeps the record id, so a lookup by the new name finds
        // the same record.
        Assert.Equal(config.recordid, s.getTestConfig(cookie, "Solaris 11").recordid);
        Assert.Equal(0, s.deleteTestConfig(cookie, "Solaris 11"));
        Assert.Throws<SoapException>(() => s.getTestConfig(cookie, "Solaris 11"));
    }

    [Fact]
    public void EventAndCustomFieldDefinitions()
    {
        long cookie;
        var s = Logon(out cookie);
        Assert.Equal(new[] { "Assign", "Fix" }, s.getDefectEventDefinitionList(cookie).Select(e => e.name));
        CField[] fields = s.getDefectCustomFieldsDefinitionList(cookie);
        // The custom field list comes back as the derived types, an integer field and then a
        // string field, not as plain CField objects.
        Assert.Equal("Build", Assert.IsType<CIntegerField>(fields[0]).name);
        Assert.Equal("Platform", Assert.IsType<CStringField>(fields[1]).name);
    }

    [Fact]
    public void Defects()
    {
        long cookie;
        var s = Logon(out cookie);
        // With the last argument false the attachment is listed without its bytes, and with true
        // the bytes are included; getDefectAttachment fetches one attachment by file name.
        Assert.Null(s.getDefect(cookie, 72483, null, false).attachments.Single().content);
        Assert.Equal("segmentation fault", Encoding.ASCII.GetString(s.getDefect(cookie, 72483, null, true).attachments.Single().content));
        Assert.Equal("segmentation fault", Encoding.ASCII.GetString(s.getDefectAttachment(cookie, "crash.log").content));
        s.addDefect(cookie, new CDefect { szSummary = "Hangs on exit" });
        // Defect number 0 together with a summary finds the new record by its summary; the record
        // was given 72485, the number after the seeded 72483 and 72484.
        CDefect d = s.editDefect(cookie, 0, "Hangs on exit", false);
        Assert.Equal(72485, d.defectNumber);
        d.szSummary = "Hangs on exit after a save";
        Assert.Equal(0, s.saveDefect(cookie, d));
        // An edit that is opened and cancelled at once stores nothing, so the summary read below
        // is still the one from saveDefect.
        Assert.Equal(0, s.cancelSaveDefect(cookie, s.editDefect(cookie, 72485, null, false).recordid));
        Assert.Equal("Hangs on exit after a save", s.getDefect(cookie, 72485, null, false).szSummary);
        Assert.Equal(0, s.deleteDefect(cookie, 72485, null));
        Assert.Throws<SoapException>(() => s.getDefect(cookie, 72485, null, false));
        Assert.Throws<SoapException>(() => s.getDefectAttachment(cookie, "nope.log"));
    }

    [Fact]
    public void ACancelledEditLeavesTheStoredRecord()
    {
        long cookie;
        var s = Logon(out cookie);
        CDefect d = s.editDefect(cookie, 72484, null, false);
        d.szSummary = "changed";
        s.cancelSaveDefect(cookie, d.recordid);
        // Once the edit is cancelled, saving the changed copy faults and the stored summary stays
        // the seeded one.
        Assert.Throws<SoapException>(() => s.saveDefect(cookie, d));
        Assert.Equal("Typo in the About box", s.getDefect(cookie, 72484, null, false).szSummary);
    }

    [Fact]
    public void Tasks()
    {
        long cookie;
        var s = Logon(out cookie);
        s.addTask(cookie, new CTask { summary = "Update manual" });
        CTask t = s.editTask(cookie, "Update manual");
        Assert.Equal(0, s.cancelSaveTask(cookie, t.recordid));
        t = s.editTask(cookie, "Update manual");
        t.summary = "Update the manual";
        Assert.Equal(0, s.saveTask(cookie, t));
        // Tasks are looked up by summary, so the renamed task is found under its new summary with
        // the same record id.
        Assert.Equal(t.recordid, s.getTask(cookie, "Update the manual").recordid);
        Assert.Equal(0, s.deleteTask(cookie, "Update the manual"));
        Assert.Throws<SoapException>(() => s.getTask(cookie, "Update the manual"));
    }

    [Fact]
    public void Users()
    {
        long cookie;
        var s = Logon(out cookie);
        s.addUser(cookie, new CUser { firstName = "Jane", lastName = "Roe" });
        CUser u = s.editUser(cookie, "Jane", "Roe");
        Assert.Equal(0, s.cancelSaveUser(cookie, u.recordid));
        s.editUser(cookie, "Jane", "Roe");
        // saveUser finds the stored user by the old first and last name and takes the new values
        // from the third argument; the record id stays the same.
        Assert.Equal(0, s.saveUser(cookie, "Jane", "Roe", new CUser { firstName = "Jane", lastName = "Poe" }));
        Assert.Equal(u.recordid, s.getUser(cookie, "Jane", "Poe").recordid);
        Assert.Equal(0, s.promoteUser(cookie, "Jane Poe", "Jane Poe", "jpoe"));
        s.addGlobalUser(cookie, new CGlobalUser { name = "Max Moe", loginName = "mmoe" });
        // The global list holds the seeded login first, then the promoted one, then the one added
        // directly; a second global user with a login already in use faults.
        Assert.Equal(new[] { "jdoe", "jpoe", "mmoe" }, s.getGlobalUserList(cookie).Select(g => g.loginName));
        Assert.Throws<SoapException>(() => s.addGlobalUser(cookie, new CGlobalUser { name = "Other", loginName = "jdoe" }));
        Assert.Equal("Full", s.getUserLicenseList(cookie).Single().name);
        Assert.Equal(0, s.deleteUser(cookie, "Jane", "Poe"));
        Assert.Throws<SoapException>(() => s.getUser(cookie, "Jane", "Poe"));
        Assert.Throws<SoapException>(() => s.promoteUser(cookie, "Jane Poe", "Jane Poe", "jp2"));
    }

    [Fact]
    public void Customers()
    {
        long cookie;
        var s = Logon(out cookie);
        s.addCustomer(cookie, new CUser { firstName = "Bob", lastName = "Lee" });
        CUser c = s.editCustomer(cookie, "Bob", "Lee");
        Assert.Equal(0, s.cancelSaveCustomer(cookie, c.recordid));
        s.editCustomer(cookie, "Bob", "Lee");
        Assert.Equal(0, s.saveCustomer(cookie, "Bob", "Lee", new CUser { firstName = "Bob", lastName = "Li" }));
        Assert.Equal(c.recordid, s.getCustomer(cookie, "Bob", "Li").recordid);
        // promoteCustomer works on a seeded customer, and its login lands between the seeded
        // global customer and the one added afterwards.
        Assert.Equal(0, s.promoteCustomer(cookie, "Ann Smith", "Smith Ltd", "smith"));
        s.addGlobalCustomer(cookie, new CGlobalUser { name = "Beta", loginName = "beta" });
        Assert.Equal(new[] { "acme", "smith", "beta" }, s.getGlobalCustomerList(cookie).Select(g => g.loginName));
        Assert.Equal(0, s.deleteCustomer(cookie, "Bob", "Li"));
        Assert.Throws<SoapException>(() => s.getCustomer(cookie, "Bob", "Li"));
    }

    [Fact]
    public void AsynchronousPairs()
    {
        var s = new ttsoapcgi { Url = StartServer() };
        // Each Begin call starts the request and the matching End call returns the result; no
        // callback or state is needed, so both are null.
        Assert.Equal(2, s.EndgetDatabaseList(s.BegingetDatabaseList(null, null)).Length);
        long cookie = s.EndDatabaseLogon(s.BeginDatabaseLogon("PEAK", "jdoe", Password, null, null));
        Assert.Equal("Crash when saving a report", s.EndgetDefect(s.BegingetDefect(cookie, 72483, null, false, null, null)).szSummary);
        IAsyncResult failing = s.BegingetTask(cookie, "nope", null, null);
        // The failure surfaces as a SoapException from the End call, not from the Begin call.
        Assert.Throws<SoapException>(() => s.EndgetTask(failing));
    }
}
