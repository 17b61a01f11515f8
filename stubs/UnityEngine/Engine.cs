// Stand-in of the Unity engine's services and plain components: Application, PlayerPrefs, Debug, Screen, SystemInfo,
// Input, Resources, assets (blank placeholders; a TextAsset is read from Resources/), Animator, AudioSource and the
// 2D and canvas components as plain values. No renderer, no physics engine, no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { ChineseTraditional, ChineseSimplified, English }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { RGBA32 = 4 }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Application
	{
		public static string persistentDataPath { get; internal set; }
		public static string temporaryCachePath { get; internal set; }
		public static string streamingAssetsPath { get; internal set; }
		public static string dataPath { get; internal set; }
		/// <summary>
		/// Always false, unlike Unity, which gives true in Android and iOS players.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static SystemLanguage systemLanguage = SystemLanguage.ChineseTraditional;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; }
		public static bool CanStreamedLevelBeLoaded (string name) { return Host.HasScene (name); }
		/// <summary>Recorded in Host.OpenedURLs; nothing is opened.</summary>
		public static void OpenURL (string url) { Host.OpenedURLs.Add (url); }
		public static void Quit () { Host.QuitRequested = true; }
	}

	/// <summary>A key/value store saved in PlayerPrefs.json in the persistent data folder.</summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string> ();
		static string File { get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.json"); } }
		internal static void Load ()
		{
			values = System.IO.File.Exists (File) ? JsonSerializer.Deserialize<Dictionary<string, string>> (System.IO.File.ReadAllText (File)) : new Dictionary<string, string> ();
		}
		public static void Save () { if (Application.persistentDataPath != null) System.IO.File.WriteAllText (File, JsonSerializer.Serialize (values)); }
		public static bool HasKey (string key) { return values.ContainsKey (key); }
		public static string GetString (string key) { return GetString (key, ""); }
		public static string GetString (string key, string defaultValue) { return values.TryGetValue (key, out string v) ? v : defaultValue; }
		/// <summary>
		/// The file is written on every change, unlike Unity, which writes on Save or on quit.
		/// </summary>
		public static void SetString (string key, string value) { values [key] = value; Save (); }
		public static void DeleteKey (string key) { values.Remove (key); Save (); }
		public static void DeleteAll () { values.Clear (); Save (); }
	}

	public sealed class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public sealed class Screen
	{
		public static int width = 1024, height = 768;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel = "Stand-in Tablet";
		public static DeviceType deviceType = DeviceType.Handheld;
		public static string deviceUniqueIdentifier = "standin-device-0001";
		public static int graphicsDeviceVendorID = 0;
		public static string operatingSystem = "Android OS 10 / API-29";
	}

	public sealed class Input
	{
		public static bool mouseButton;
		public static int touchCount;
		public static bool GetMouseButton (int button) { return mouseButton; }
	}

	public sealed class QualitySettings : Object
	{
		public static int vSyncCount { get; set; }
	}

	public sealed class Resources
	{
		public static Object Load (string path) { return Load<TextAsset> (path); }
		/// <summary>A TextAsset is read from Resources/ (any extension); other assets are blank placeholders named after the path.</summary>
		public static T Load<T> (string path) where T : Object
		{
			if (typeof (T) == typeof (TextAsset)) {
				string dir = Path.Combine (Host.ResourcesPath ?? "Resources", Path.GetDirectoryName (path) ?? "");
				string file = Directory.Exists (dir) ? Directory.GetFiles (dir, Path.GetFileName (path) + ".*").FirstOrDefault () : null;
				return file == null ? null : (T)(Object)new TextAsset (System.IO.File.ReadAllText (file)) { name = path };
			}
			// Prefabs and components load as null here, unlike Unity, which returns the asset.
			if (typeof (T) == typeof (GameObject) || typeof (Component).IsAssignableFrom (typeof (T))) return null;
			var asset = (T)Activator.CreateInstance (typeof (T), true);
			asset.name = path;
			return asset;
		}
		public static void UnloadUnusedAssets () { }
	}

	public class TextAsset : Object
	{
		public TextAsset () { }
		internal TextAsset (string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D (int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>Reads the size from the PNG header; nothing is decoded.</summary>
		public bool LoadImage (byte[] data)
		{
			// Only PNG is accepted, and only its size is read; Unity also takes JPG and decodes
			// the pixels.
			if (data == null || data.Length < 24 || data [1] != 'P' || data [2] != 'N' || data [3] != 'G') return false;
			width = (data [16] << 24) | (data [17] << 16) | (data [18] << 8) | data [19];
			height = (data [20] << 24) | (data [21] << 16) | (data [22] << 8) | data [23];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
		}
	}

	/// <summary>A blank clip: no sound, one second long.</summary>
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	public sealed class Font : Object { }
	public class RuntimeAnimatorController : Object { }

	/// <summary>The engine's bundle is not read: it stands for the file it came from.</summary>
	public class AssetBundle : Object
	{
		public string path { get; internal set; }
		public void Unload (bool unloadAllLoadedObjects) { }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName (string name) { return state == name; }
		public float length { get { return 1f; } }
		public float normalizedTime { get; internal set; }
	}

	/// <summary>Records the state crossed to; nothing is animated.</summary>
	public class Animator : Behaviour
	{
		internal string state = "";
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1;
		public void CrossFade (string name, float time) { state = name; }
		public void CrossFade (string name, float time, int layer, float normalizedTime) { state = name; }
		/// <summary>
		/// Every state reports normalizedTime 1, so it reads as finished at once; Unity advances it
		/// over the clip.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layer) { return new AnimatorStateInfo { state = state, normalizedTime = 1 }; }
	}

	/// <summary>Plays nothing: reports playing for the clip's length of game time.</summary>
	public sealed class AudioSource : Behaviour
	{
		float end = -1;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1;
		public bool isPlaying { get { return end >= 0 && (loop || Time.time < end); } }
		public void Play () { end = Time.time + (clip == null ? 0 : clip.length); }
		public void Stop () { end = -1; }
	}

	public sealed class Camera : Behaviour { }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool blocksRaycasts { get; set; } = true;
		public bool interactable { get; set; } = true;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	public sealed class Rigidbody2D : Component
	{
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; }
		public float gravityScale { get; set; } = 1;
	}
}
