// Stands in for Unity's WWW and WWWForm: real HTTP through System.Net.Http, done asynchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Texture2D m_Texture;
		bool m_Bundle;
		public string url { get; }

		public WWW(string url)
		{
			this.url = url;
			m_Task = Fetch(null, null);
		}
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			m_Task = Fetch(form.data, form.headers);
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					string type = headers != null && headers.TryGetValue("Content-Type", out string t) ? t : "application/x-www-form-urlencoded";
					req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				if (headers != null)
					foreach (var h in headers)
						if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage res = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception ex)
			{
				m_Error = ex.InnerException?.Message ?? ex.Message;
			}
		}

		internal void Wait(TimeSpan limit)
		{
			try { m_Task.Wait(limit); } catch { }
		}

		public bool isDone => m_Task.IsCompleted;
		/// <summary>
		/// Progress jumps from 0 to 1, unlike Unity, which reports fractional download progress.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
		public string error => isDone ? m_Error : null;
		public byte[] bytes => isDone ? m_Bytes : new byte[0];
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					if (isDone) m_Texture.LoadImage(m_Bytes);
				}
				return m_Texture;
			}
		}
		public AssetBundle assetBundle => isDone && m_Error == null && m_Bundle ? new AssetBundle { name = Path.GetFileNameWithoutExtension(url) } : null;

		/// <summary>
		/// The version and crc are ignored and nothing is cached, unlike Unity, which reuses a
		/// cached bundle of matching version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url) { m_Bundle = true };
		/// <summary>
		/// Empty here, so the pending request is not cancelled, unlike Unity, where Dispose aborts
		/// it.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
	}
}
