// Stand-in of the Unity engine's WWW and WWWForm: file:// and plain paths read the file; http:// goes through
// HttpClient (to the server stand-in on this machine). Both finish at once, so runs are repeatable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		public void AddField (string name, string value) { fields.Add (new KeyValuePair<string, string> (name, value)); }
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };

		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string> ();
		public override bool keepWaiting { get { return false; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString (bytes); } }

		public WWW (string url) : this (url, null) { }
		public WWW (string url, WWWForm form)
		{
			this.url = url;
			try {
				if (url.StartsWith ("http://") || url.StartsWith ("https://")) Request (form);
				else {
					string path = url.StartsWith ("file://") ? url.Substring (7) : url;
					bytes = File.ReadAllBytes (path);
				}
			} catch (Exception e) {
				error = e.Message;
				bytes = null;
			}
		}

		void Request (WWWForm form)
		{
			HttpResponseMessage response = form == null
				? client.GetAsync (url).GetAwaiter ().GetResult ()
				: client.PostAsync (url, new FormUrlEncodedContent (form.fields)).GetAwaiter ().GetResult ();
			bytes = response.Content.ReadAsByteArrayAsync ().GetAwaiter ().GetResult ();
			responseHeaders ["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
			foreach (var h in response.Headers.Concat (response.Content.Headers)) responseHeaders [h.Key.ToUpperInvariant ()] = string.Join (",", h.Value);
			if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
		}

		public AssetBundle assetBundle { get { return bytes == null ? null : new AssetBundle { path = url, name = Path.GetFileName (url) }; } }
		/// <summary>
		/// Gives a clip named after the url whatever was downloaded, even on error, unlike Unity,
		/// which decodes the audio data.
		/// </summary>
		public AudioClip GetAudioClip (bool threeD) { return new AudioClip { name = url }; }
		public static string EscapeURL (string s) { return Uri.EscapeDataString (s); }
		public void Dispose () { }
	}
}
