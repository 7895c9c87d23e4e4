// Stand-in for the image viewer's web server that ivapiimpl.SelvatiaViewerAPI calls; not the real
// product. Serves login, prior lists, accession number lookup and study marks on 127.0.0.1:<port>,
// with users and studies from viewerseed.ini; prints a line for each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace viewerserver
{
	public class ViewerServer
	{
		readonly TcpListener listener;
		/// <summary>Seed sections by their header ("user drsmith", "study 1001"), each a list of name=value lines.</summary>
		readonly Dictionary<string, List<KeyValuePair<string, string>>> seed = new Dictionary<string, List<KeyValuePair<string, string>>>();
		readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		/// <summary>The marks that modifystudy set, as "action id", in order.</summary>
		public readonly List<string> Marks = new List<string>();

		/// <summary>viewerserver.exe PORT [SEED]: serves until it is killed.</summary>
		public static void Main(string[] args)
		{
			new ViewerServer(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "viewerseed.ini"));
			Console.WriteLine("viewerserver listening on 127.0.0.1:{0}", args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public ViewerServer(int port, string seedFile)
		{
			List<KeyValuePair<string, string>> section = null;
			foreach (string line in File.ReadAllLines(seedFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith(";")))
			{
				if (line.StartsWith("["))
					seed[line.Trim('[', ']')] = section = new List<KeyValuePair<string, string>>();
				else
					section.Add(new KeyValuePair<string, string>(line.Substring(0, line.IndexOf('=')), line.Substring(line.IndexOf('=') + 1)));
			}
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
		}

		string Field(string section, string name)
		{
			List<KeyValuePair<string, string>> fields;
			if (!seed.TryGetValue(section, out fields)) return null;
			return fields.Where(f => f.Key == name).Select(f => f.Value).FirstOrDefault();
		}

		void Serve()
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
				using (client)
				{
					NetworkStream stream = client.GetStream();
					var reader = new StreamReader(stream, Encoding.ASCII);
					string target = reader.ReadLine().Split(' ')[1];
					string header;
					int length = 0;
					while ((header = reader.ReadLine()).Length > 0)
					{
						if (header.ToLower() == "expect: 100-continue")
							Send(stream, "HTTP/1.1 100 Continue\r\n\r\n");
						if (header.ToLower().StartsWith("content-length:"))
							length = int.Parse(header.Substring(15));
					}
					reader.Read(new char[length], 0, length);
					Console.WriteLine("viewerserver: " + target);
					string body = "";
					string headers = Handle(target, ref body);
					Send(stream, "HTTP/1.1 200 OK\r\n" + headers + "Content-Type: text/plain\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
				}
			}
		}

		static void Send(NetworkStream stream, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			stream.Write(data, 0, data.Length);
		}

		static string Error(int code, string message)
		{
			return "error_code: " + code + "\r\nerror_message: " + message + "\r\n";
		}

		/// <summary>
		/// /getoncall?login&amp;password&amp;institution&amp;time, or /servlet;jsessionid=ID?exid=EX&amp;command.
		/// Returns the response headers (error_code first when there is one) and sets body.
		/// </summary>
		string Handle(string target, ref string body)
		{
			int q = target.IndexOf('?');
			string path = q < 0 ? target : target.Substring(0, q);
			var query = new Dictionary<string, string>();
			foreach (string pair in (q < 0 ? "" : target.Substring(q + 1)).Split('&').Where(p => p.Contains("=")))
				query[Uri.UnescapeDataString(pair.Substring(0, pair.IndexOf('=')))] = Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1));
			string arg;
			query.TryGetValue("ncdstudy", out arg);

			if (path == "/getoncall")
			{
				string user = "user " + query["login"];
				if (Field(user, "password") == null || Field(user, "password") != query["password"])
					return Error(11, "Invalid user name or password");
				if (Field(user, "institution") != query["institution"])
					return Error(14, "Access denied");
				string id = Guid.NewGuid().ToString("N"), exid = Guid.NewGuid().ToString("N").Substring(0, 8);
				sessions[id] = exid;
				return "sessionId: " + id + "\r\nexid: " + exid + "\r\n";
			}

			string[] parts = path.TrimStart('/').Split(new[] { ";jsessionid=" }, StringSplitOptions.None);
			string exid2;
			if (parts.Length != 2 || !sessions.TryGetValue(parts[1], out exid2) || !query.ContainsKey("exid") || query["exid"] != exid2)
				return Error(12, "Session not valid");
			switch (parts[0])
			{
				case "studylist":
					string priors = Field("study " + arg, "Priors");
					if (priors == null) return "";
					string[] ids = priors.Split(',');
					var text = new StringBuilder("Number of Studies=" + ids.Length + "\r\n");
					for (int i = 0; i < ids.Length; i++)
					{
						text.Append("[STUDY" + (i + 1) + "]\r\nStudyID=" + ids[i] + "\r\n");
						foreach (var f in seed["study " + ids[i]].Where(f => f.Key != "Priors"))
							text.Append(f.Key + "=" + f.Value + "\r\n");
					}
					body = text.ToString();
					return "";
				case "process_command":
					body = seed.Keys.Where(k => k.StartsWith("study ") && Field(k, "AccessionNumber") == query["an"]).Select(k => k.Substring(6)).FirstOrDefault() ?? "";
					return "";
				case "modifystudy":
					if (!seed.ContainsKey("study " + query["id"]))
						return Error(13, "Study not found");
					lock (Marks) Marks.Add(query["action"] + " " + query["id"]);
					return "";
			}
			return Error(13, "Unknown servlet " + parts[0]);
		}
	}
}
