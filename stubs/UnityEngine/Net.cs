// Stand-in for the Unity engine (UnityEngine): WWW (an HTTP GET on a background task through one shared HttpClient,
// which takes its proxy from HTTP_PROXY) and Caching (an in-memory cache by url and version).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		internal static int running;
		readonly CancellationTokenSource cts = new CancellationTokenSource();
		volatile bool done;
		string err;
		byte[] data;
		AssetBundle bundle;
		bool bundleMade;

		public WWW(string url) : this(url, (string)null) { }

		WWW(string url, string cacheKey)
		{
			this.url = url;
			Interlocked.Increment(ref running);
			Task.Run(() => Fetch(cacheKey));
		}

		WWW(string url, byte[] cached)
		{
			this.url = url;
			data = cached;
			done = true;
		}

		async Task Fetch(string cacheKey)
		{
			try
			{
				using (HttpResponseMessage resp = await client.GetAsync(url, cts.Token))
				{
					byte[] body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
					data = body;
					if (!resp.IsSuccessStatusCode)
						err = (int)resp.StatusCode + " " + (resp.ReasonPhrase ?? resp.StatusCode.ToString());
					else if (cacheKey != null)
						lock (Caching.store) Caching.store[cacheKey] = body;
				}
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			finally
			{
				Engine.lastNetwork = Engine.clock.Elapsed.TotalSeconds;
				Interlocked.Decrement(ref running);
				done = true;
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress is only ever 0 or 1 here; Unity reports fractions while a download runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public string text { get { return done ? TextAsset.Decode(data) ?? "" : null; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!done) return null;
				if (!bundleMade)
				{
					bundleMade = true;
					bundle = err == null ? AssetBundle.CreateFromMemoryImmediate(data) : null;
					if (bundle == null && err == null) Debug.LogError("The AssetBundle '" + url + "' can't be loaded because it was not built with the right version or build target.");
				}
				return bundle;
			}
		}

		public void Dispose() { cts.Cancel(); }

		// Form encoding: UTF-8 bytes, space as '+'.
		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string key = version + "|" + url;
			byte[] cached;
			// Unlike Unity, which keeps downloaded bundles on disk across runs, a hit here lasts
			// only as long as the process.
			lock (Caching.store)
				if (Caching.store.TryGetValue(key, out cached)) return new WWW(url, cached);
			return new WWW(url, key);
		}
	}

	public static class Caching
	{
		internal static readonly Dictionary<string, byte[]> store = new Dictionary<string, byte[]>();
		public static bool enabled { get { return true; } }
		public static bool ready { get { return true; } }
		public static bool CleanCache()
		{
			lock (store) store.Clear();
			return true;
		}
	}
}
