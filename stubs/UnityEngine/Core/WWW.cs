// Stand-in for the Unity engine (UnityEngine): WWW (real HTTP through HttpClient on a background task; file:// reads) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None, UseCookies = false });
		readonly string m_url;
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		Texture2D m_texture;
		static int s_pending;	// requests to the local stand-ins not answered yet

		/// For the host: lets the local stand-ins' replies land before the next frame, as they would within a real frame's time.
		public static bool HostWaitReplies(int ms) => System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref s_pending) == 0, ms);

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) Task.Run(() => ReadFile());
			else if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsLoopback)
			{
				System.Threading.Interlocked.Increment(ref s_pending);
				Task.Run(async () => { try { await Fetch(postData, headers); } finally { System.Threading.Interlocked.Decrement(ref s_pending); } });
			}
			else Task.Run(() => Fetch(postData, headers));
		}

		void ReadFile()
		{
			try
			{
				string path = Uri.UnescapeDataString(m_url.Substring(7));
				if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
				m_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e) { m_error = "Couldn't open file " + m_url + ": " + e.Message; }
			m_done = true;
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
					{
						if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (var resp = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var hd = new Dictionary<string, string>();
					hd["STATUS"] = "HTTP/" + resp.Version.ToString(2) + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hd[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_headers = hd;
					m_bytes = bytes;
					if ((int)resp.StatusCode >= 400) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = (e.InnerException ?? e).Message; }
			m_done = true;
		}

		public override bool keepWaiting => !m_done;
		public bool isDone => m_done;
		public string url => m_url;
		/// <summary>
		/// Only 0 or 1 here; Unity reports progress while the download runs.
		/// </summary>
		public float progress => m_done ? 1f : 0f;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes : new byte[0];
		public string text => m_done ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : "";
		public Dictionary<string, string> responseHeaders => m_done ? m_headers : new Dictionary<string, string>();
		/// <summary>
		/// Always a blank 2x2 texture here, never decoded from the downloaded bytes as Unity does.
		/// </summary>
		public Texture2D texture => m_texture ??= new Texture2D(2, 2);
		/// <summary>
		/// Does nothing here; Unity's Dispose aborts a request still running.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<string> m_fields = new List<string>();
		public void AddField(string fieldName, string value) => m_fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_fields));
	}
}
