// Stands in for UnityEngine.WWW, WWWForm and AssetBundle: file URLs read the file; http(s) URLs go through GAME_URL_MAP to a folder or a loopback server, or fail.
// A folder answers a request with its file, and keeps a posted body (WWW(url, postData)) as a new numbered file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class AssetBundle : Object { }

	// A download: done during the first frame after the request (a loopback fetch is waited for then).
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly int startFrame;
		readonly Task<(byte[] data, string error)> request;
		byte[] data;
		string err;
		bool done;
		AssetBundle bundle;

		public string url { get; }

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form, null) { }

		public WWW(string url, byte[] postData) : this(url, null, postData) { }

		WWW(string url, WWWForm form, byte[] postData)
		{
			this.url = url;
			startFrame = Time.frameCount;
			request = Fetch(url, form, postData);
		}

		/// <summary>
		/// The version is ignored and nothing is cached: this stub downloads anew on each call,
		/// unlike Unity, which keeps a bundle per URL and version and loads it from the cache
		/// later.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

		public override bool keepWaiting => !isDone;

		public bool isDone
		{
			get
			{
				if (!done && Time.frameCount > startFrame)
				{
					if (!request.Wait(TimeSpan.FromSeconds(35))) (data, err) = (null, "Request timeout");
					else (data, err) = request.Result;
					done = true;
				}
				return done;
			}
		}

		/// <summary>
		/// Progress jumps from 0 straight to 1 here, unlike Unity, which reports the share
		/// downloaded so far.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
		public string error => isDone ? err : null;
		public byte[] bytes => isDone && data != null ? data : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || err != null) return null;
				// The bundle is an empty object named after the URL's file and holds none of the
				// downloaded data, unlike Unity, which loads the bundle's assets from it.
				return bundle ??= new AssetBundle { name = Path.GetFileNameWithoutExtension(url) };
			}
		}

		// Images are not decoded: the texture is left as it is.
		public void LoadImageIntoTexture(Texture2D tex) { }

		// Releases the downloaded data.
		public void Dispose() => data = null;

		static Task<(byte[], string)> Fetch(string url, WWWForm form, byte[] postData)
		{
			if (url.StartsWith("file://")) return Task.FromResult(ReadFile(url.Substring(7)));
			var uri = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u : null;
			if (uri == null || (uri.Scheme != "http" && uri.Scheme != "https"))
				return Task.FromResult<(byte[], string)>((null, "Unsupported URL: " + url));
			var map = (Environment.GetEnvironmentVariable("GAME_URL_MAP") ?? "")
				.Split(';', StringSplitOptions.RemoveEmptyEntries)
				.Select(e => e.Split('=', 2)).Where(p => p.Length == 2 && url.StartsWith(p[0].Trim()))
				.OrderByDescending(p => p[0].Trim().Length).FirstOrDefault();
			if (map == null) return Task.FromResult<(byte[], string)>((null, "Could not resolve host: " + uri.Host));
			string rest = url.Substring(map[0].Trim().Length), target = map[1].Trim();
			if (!target.StartsWith("http://") && !target.StartsWith("https://"))
			{
				int q = rest.IndexOf('?');
				string path = Path.Combine(target, (q >= 0 ? rest.Substring(0, q) : rest).TrimStart('/'));
				return Task.FromResult(postData != null ? Keep(path, postData) : ReadFile(path));
			}
			var to = new Uri(target + rest);
			if (!to.IsLoopback) return Task.FromResult<(byte[], string)>((null, "Could not resolve host: " + to.Host));
			return Task.Run(() => Http(to, form, postData));
		}

		static async Task<(byte[], string)> Http(Uri to, WWWForm form, byte[] postData)
		{
			try
			{
				HttpContent content = form != null ? new FormUrlEncodedContent(form.fields) : postData != null ? new ByteArrayContent(postData) : null;
				using var response = content == null ? await http.GetAsync(to) : await http.PostAsync(to, content);
				var body = await response.Content.ReadAsByteArrayAsync();
				return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
			}
			catch (Exception e) { return (null, e.Message); }
		}

		// The body goes to the folder as the next numbered file (000001, 000002, ...); the answer is empty.
		static (byte[], string) Keep(string folder, byte[] body)
		{
			try
			{
				Directory.CreateDirectory(folder);
				int n = Directory.GetFiles(folder).Length;
				string file;
				do file = Path.Combine(folder, (++n).ToString("D6")); while (File.Exists(file));
				File.WriteAllBytes(file, body);
				return (new byte[0], null);
			}
			catch (Exception e) { return (null, e.Message); }
		}

		static (byte[], string) ReadFile(string path)
		{
			path = Uri.UnescapeDataString(path);
			return File.Exists(path) ? (File.ReadAllBytes(path), null) : ((byte[])null, "404 Not Found: " + path);
		}
	}
}
