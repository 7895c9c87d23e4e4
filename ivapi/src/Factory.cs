/*
 * Locates a viewer executable and an API implementation DLL, loads that DLL by reflection and
 * constructs its "ivapiimpl.SelvatiaViewerAPI" type with the server name and executable path.
 * CreateSelvatiaViewerAPI first calls FindViewerVersion, which writes the two static paths that
 * the load and constructor call then read. With no executable given, both paths come from the MIV
 * entry of the server's section in version.ini, else bare file names. Failures are traced and
 * yield null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;

namespace ivapi
{
    public class Factory: IFactory
    {
		/// <summary>
		/// Statics are shared by every Factory and rewritten on each CreateSelvatiaViewerAPI call, so
		/// concurrent calls can see each other's paths.
		/// </summary>
		protected static string m_ViewerExecutable;
		protected static string m_APIDll;

		// -----------------------------------------------------------------------

		public Factory()
		{
		}
		// -----------------------------------------------------------------------

		public ISelvatiaViewerAPI CreateSelvatiaViewerAPI(string server, string executable)
		{
			// Must run first: it sets m_APIDll and m_ViewerExecutable, which the following lines
			// read.
			FindViewerVersion(server, executable);
			try
			{
				Assembly assembly = Assembly.LoadFrom(m_APIDll);
				System.Type[] types = assembly.GetTypes();
				int i = -1;
				foreach (System.Type t in types)
				{
					i++;
					if (t.FullName == "ivapiimpl.SelvatiaViewerAPI")
						break;
				}
				// The loop leaves i at types.Length - 1 when no match is found (-1 for no types),
				// so the type found is checked by name.
				if (i < 0 || types[i].FullName != "ivapiimpl.SelvatiaViewerAPI")
					return null;
				System.Type type = types[i];
				// Activator needs a public constructor on the implementation type that accepts
				// these two strings, or it throws into the general catch below.
				object[] args = {server, m_ViewerExecutable};
				return (ISelvatiaViewerAPI) Activator.CreateInstance(type, args);
			}
			catch(ReflectionTypeLoadException e) {
				// Gathers every loader message, plus the Fusion log where present, into one trace
				// entry; execution then reaches the final return null.
				StringBuilder sb = new StringBuilder();
				foreach (Exception exSub in e.LoaderExceptions) {
					sb.AppendLine(exSub.Message);
					if (exSub is FileNotFoundException exFileNotFound) {
						if (!String.IsNullOrEmpty(exFileNotFound.FusionLog)) {
							sb.AppendLine("Fusion Log:");
							sb.AppendLine(exFileNotFound.FusionLog);
						}
					}
					sb.AppendLine();
				}
				Trace.Write("Exception in CreateSelvatiaViewerAPI(): ");
				Trace.Write(sb.ToString());
				Trace.Write("\n");
			}
			catch (Exception x)
			{
				Trace.Write("Exception in CreateSelvatiaViewerAPI(): ");
				Trace.Write(x.Message);
				Trace.Write("\n");
			}
			return null;
		}
		// -----------------------------------------------------------------------

		/// <summary>
		/// Gets the Program Files dir (32 or 64 bit as needed).
		/// </summary>
		public static string ProgramFilesDir()
		{
			// This variable is only defined on 64-bit Windows, so its presence selects the 32-bit
			// Program Files folder.
			string env = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
			if (env == null)
			{
				env = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}
			return env;
		}
		// -----------------------------------------------------------------------

		/// <summary>
		/// Determines the path of the version.ini file depending on the OS.
		/// </summary>
		public static string GetVersionIniPath() {
			string baseFolder;
			// Major version 6 and later keep version.ini under local application data; earlier
			// ones use the Program Files folder.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			}
			else
			{
				baseFolder = Factory.ProgramFilesDir();
			}

			string ivdir = baseFolder + "\\Selvatia.3\\Miv";
			return ivdir + "\\version.ini";
		}
		// -----------------------------------------------------------------------

		protected static void FindViewerVersion(string server, string executable)
		{
			m_APIDll		 = "ivapiimpl.dll";
			// A given executable skips the ini lookup entirely, leaving the DLL as the bare name
			// and writing no trace.
			if(executable.Length > 0)
			{
				m_ViewerExecutable = executable;
				return;
			}

			m_ViewerExecutable = "Miv2Lib.exe";

			string progDir = Factory.ProgramFilesDir();
			// The viewer subfolders live under Program Files even when version.ini is under local
			// application data.
			string ivdir   = progDir + "\\Selvatia.3\\Miv";
			string inifile = Factory.GetVersionIniPath();
			try
			{
				using (StreamReader file = new StreamReader(inifile))
				{
					string s;
					bool fnd = false;
					string section = "[SERVER " + server + "]";
					while((s = file.ReadLine()) != null)
					{
						// Leading spaces are ignored and the match is case-sensitive; server "a"
						// gives "[SERVER a]", which "[SERVER ab]" does not match.
						if(s.Trim().StartsWith(section))
						{
							fnd = true;
							break;
						}
					}

					//parse
					if(fnd)
					{
						string subdir = "";
						// Stops at the next section header; the first line starting with "MIV"
						// wins, e.g. "MIV=v3" gives subdir "v3", untrimmed.
						while((s = file.ReadLine()) != null)
						{
							if(s.Trim().StartsWith("[")) break;
							if(s.Trim().StartsWith("MIV"))
							{
								int idx = s.IndexOf('=');
								if(idx <= 0) break;
								subdir = s.Substring(idx + 1);
								break;
							}
						}

						// Each file is adopted only if it exists, so the executable and DLL fall
						// back to bare names independently.
						if(subdir.Length > 0)
						{
							string exedir  = ivdir + "\\" + subdir;
							string exefile = exedir + "\\Miv2Lib.exe";
							if (File.Exists(exefile))
							{
								m_ViewerExecutable = exefile;
							}

							string dllfile = exedir + "\\ivapiimpl.dll";
							if (File.Exists(dllfile))
							{
								m_APIDll = dllfile;
							}
						}
					}
				}
			}
			catch(Exception)
			{
				// Any failure, such as a missing ini file, resets both paths to bare names.
				m_APIDll = "ivapiimpl.dll";
				m_ViewerExecutable = "Miv2Lib.exe";
			}
			finally
			{
				Trace.Write("Using API implementation: ");
				Trace.WriteLine(m_APIDll);
			}
		}
	}
}
