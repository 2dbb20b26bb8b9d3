// Stand-in for the game's account and time servers: HTTP/1.1 on 127.0.0.1 (HttpListener). A path starting with
// /time answers with the HTTP Date header (RFC1123) and a short body; any other path is the account URL, whose
// form-encoded body names the process in its `cmd` field. Account replies are gzip-compressed JSON with the
// PDO-ERRORCODE / PDO-DATAROWS headers the game's CWebManager reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace ServerStandIn
{
	class AccountServer
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly AccountStore m_store;
		readonly Thread m_thread;
		public readonly int iPort;

		public AccountServer(List<int> lstPorts, AccountStore store)
		{
			m_store = store;
			iPort = lstPorts[0];
			foreach (int port in lstPorts) m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			m_thread = new Thread(Loop) { IsBackground = true, Name = "AccountServer" };
			m_thread.Start();
		}

		public void Stop()
		{
			if (!m_listener.IsListening) return;
			m_listener.Stop();
			m_thread.Join(2000);
		}

		void Loop()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_listener.GetContext(); }
				catch (Exception) { break; }
				try { Handle(ctx); }
				catch (Exception e)
				{
					Log("error " + ctx.Request.Url.AbsolutePath + ": " + e.Message);
					try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			HttpListenerResponse res = ctx.Response;
			string strPath = ctx.Request.Url.AbsolutePath;
			if (strPath.StartsWith("/time"))
			{
				string strDate = (DateTime.UtcNow + m_store.tsClockOffset).ToString("R");
				res.Headers["Date"] = strDate;
				Write(res, 200, "text/plain", Encoding.ASCII.GetBytes(strDate), false);
				Log(strPath.TrimStart('/') + " -> " + strDate);
				return;
			}

			Dictionary<string, string> form = ReadForm(ctx.Request);
			string strCmd;
			form.TryGetValue("cmd", out strCmd);
			string strSummary;
			List<List<string>> lstSets = m_store.Handle(strCmd ?? string.Empty, form, out strSummary);
			if (lstSets == null)
			{
				Write(res, 400, "text/plain", Encoding.ASCII.GetBytes("unknown cmd"), false);
				Log("cmd=" + strCmd + " -> 400 unknown cmd");
				return;
			}
			res.Headers["PDO-ERRORCODE"] = "00000";
			int iRows = 0;
			foreach (List<string> lstRows in lstSets) iRows += lstRows.Count;
			res.Headers["PDO-DATAROWS"] = Math.Max(1, iRows).ToString();
			string strJson = "[" + string.Join(",", lstSets.ConvertAll(l => "[" + string.Join(",", l) + "]")) + "]";
			Write(res, 200, "application/json", Encoding.ASCII.GetBytes(strJson), true);
			Log("cmd=" + strCmd + " -> " + strSummary);
		}

		static void Write(HttpListenerResponse res, int iStatus, string strType, byte[] body, bool bGzip)
		{
			if (bGzip)
			{
				MemoryStream ms = new MemoryStream();
				using (GZipStream gz = new GZipStream(ms, CompressionLevel.Fastest, true)) gz.Write(body, 0, body.Length);
				body = ms.ToArray();
				res.Headers["Content-Encoding"] = "gzip";
			}
			res.StatusCode = iStatus;
			res.ContentType = strType;
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body, 0, body.Length);
			res.Close();
		}

		// The game posts WWWForm data (application/x-www-form-urlencoded); a query string counts too.
		static Dictionary<string, string> ReadForm(HttpListenerRequest req)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string strBody;
			using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8)) strBody = reader.ReadToEnd();
			foreach (string strPart in (req.Url.Query.TrimStart('?') + "&" + strBody).Split('&'))
			{
				if (strPart.Length == 0) continue;
				int i = strPart.IndexOf('=');
				string strKey = WebUtility.UrlDecode(i < 0 ? strPart : strPart.Substring(0, i));
				form[strKey] = i < 0 ? string.Empty : WebUtility.UrlDecode(strPart.Substring(i + 1));
			}
			return form;
		}

		static void Log(string strLine) { Console.WriteLine("[http] " + strLine); }
	}
}
