/*
 * Holds optional network credentials and proxy settings once and applies them to each
 * HttpWebRequest it creates for a given URL, method, header set and keep-alive choice.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace ivapiimpl
{
	/// <summary>
	/// Builds the web requests that Login sends; credentials and proxy apply when they are given.
	/// </summary>
	internal class HttpBaseClass
	{
		private string m_UserName;
		private string m_Password;
		private string m_ProxyServer;
		private int m_ProxyPort;
		private string m_Domain;

		public HttpBaseClass(string userName, string password, string proxyServer, int proxyPort, string domain)
		{
			m_UserName = userName;
			m_Password = password;
			m_ProxyServer = proxyServer;
			m_ProxyPort = proxyPort;
			m_Domain = domain;
		}

		public HttpWebRequest CreateWebRequest(string url, NameValueCollection headers, string method, bool keepAlive)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.KeepAlive = keepAlive;
			request.Headers.Add(headers);
			// An empty user name leaves the request without credentials, and an empty proxy server
			// leaves its default proxy in place. A null value in either field throws here instead,
			// so callers pass empty strings to turn either one off.
			if (m_UserName.Length > 0)
				request.Credentials = new NetworkCredential(m_UserName, m_Password, m_Domain);
			if (m_ProxyServer.Length > 0)
				request.Proxy = new WebProxy(m_ProxyServer, m_ProxyPort);
			return request;
		}
	}
}
