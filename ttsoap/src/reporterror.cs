using System;
using S = ttsoap;

/// <summary>
/// Logs on, fetches one defect, logs off, then lists databases, printing the proxy's user agent
/// and endpoint before each call.
/// </summary>
class ReportError {
   public static void Main(String[] args) {
      S.ttsoapcgi s = new S.ttsoapcgi();
      PrintEndpoint(s, "DatabaseLogon");
      // Only the logon, the defect fetch and the logoff (which follows the fetch even when it
      // fails) are guarded. SoapException has to be caught before Exception, because Exception
      // would otherwise catch it.
      try {
	      long cookie = s.DatabaseLogon("PEAK","jdoe","<password>");
	      Console.WriteLine("DatabaseLogon returned {0}", cookie);
	      try {
		      PrintEndpoint(s, "getDefect");
		      S.CDefect d = s.getDefect(cookie, 72483, null, false);
		      Console.WriteLine("getDefect returned {0}", d.szSummary);
	      } finally {
		      PrintEndpoint(s, "DatabaseLogoff");
		      s.DatabaseLogoff(cookie);
	      }
      } catch(System.Web.Services.Protocols.SoapException e) {
	      Console.WriteLine("oops, soapexception: vvvv\n{0}\n^^^^", e.Message); 
      } catch(System.Exception e) {
	      Console.WriteLine("oops general exception: vvvv\n{0}\n^^^^", e.Message); 
      }
      // This runs even after a failed logon, since it takes no cookie. A failure here is not
      // caught.
      PrintEndpoint(s, "getDatabaseList");
      S.CDatabase[] dbs = s.getDatabaseList();
      Console.WriteLine("getDatabaseList returns {0} databases", dbs.Length);
   }
   public static void PrintEndpoint(S.ttsoapcgi s, String method) {
       Console.WriteLine("userAgent for " + method + ": {0}", s.UserAgent);
       Console.WriteLine("url for " + method + ": {0}", s.Url);
   }
}
