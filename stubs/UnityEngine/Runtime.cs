// Stand-in for the Unity engine (UnityEngine.dll): time, input, screen, application, resources,
// PlayerPrefs (kept in a file under persistentDataPath), layers (read from ProjectSettings/
// TagManager.asset), logging, cameras with orthographic point mapping, and plain holders for
// textures, materials, renderers and audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }

		/// <summary>
		/// deltaTime is not capped here, while Unity clamps it to Time.maximumDeltaTime, so a long
		/// gap between frames gives a larger step in this stub.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * s_TimeScale;
			time += deltaTime;
		}
		internal static void Restart()
		{
			s_TimeScale = 1f;
			time = deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
	}

	/// <summary>One finger, seen as both touch 0 and mouse button 0, and the keys held. The host sets
	/// them with SetFinger and SetKey; they take effect at the next frame.</summary>
	public static class Input
	{
		static bool s_Down, s_WasDown, s_NextDown;
		static Vector2 s_Pos, s_NextPos;
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_NextKeys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_Pos; } }
		/// <summary>
		/// Only button 0 can read as pressed in this stub, while Unity also reports buttons 1 and
		/// 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down && !s_WasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Down && s_WasDown; }
		public static int touchCount { get { return s_Down || s_WasDown ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index >= touchCount) throw new ArgumentOutOfRangeException("index");
			return new Touch { fingerId = 0, position = s_Pos };
		}
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }

		public static void SetFinger(bool down, Vector2 position) { s_NextDown = down; s_NextPos = position; }
		public static void SetKey(KeyCode key, bool down) { if (down) s_NextKeys.Add(key); else s_NextKeys.Remove(key); }

		internal static void NextFrame()
		{
			s_WasDown = s_Down;
			s_Down = s_NextDown;
			s_Pos = s_NextPos;
			s_Keys.Clear();
			s_Keys.UnionWith(s_NextKeys);
		}
		internal static void Restart()
		{
			s_Down = s_WasDown = s_NextDown = false;
			s_Pos = s_NextPos = Vector2.zero;
			s_Keys.Clear();
			s_NextKeys.Clear();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed, writable fields here, while Unity's Screen.width and height report the
		/// actual display.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "DragonGroup");

		/// <summary>Where the game keeps its files; settable, so tests use a folder of their own.</summary>
		public static string persistentDataPath { get { return s_PersistentDataPath; } set { s_PersistentDataPath = value; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get; private set; }
		public static NetworkReachability internetReachability
		{
			get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		/// <summary>Unloads the scene: every object not kept by DontDestroyOnLoad is destroyed.</summary>
		public static void LoadLevel(string name)
		{
			// Nothing from the named scene is built here, only the old roots go, while Unity also
			// loads the new scene's objects.
			foreach (GameObject go in Host.s_Objects.ToArray())
				if (go.transform.m_Parent == null && !go.m_DontDestroy) Object.Destroy(go);
			loadedLevelName = name;
		}
	}

	public class TextAsset : Object
	{
		readonly string m_Text;
		public TextAsset(string text) { m_Text = text; }
		public string text { get { return m_Text; } }
	}

	/// <summary>Prefabs are registered by the host; text assets are read from the Resources folder
	/// beside the program.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		static readonly string[] s_TextExtensions = { ".txt", ".csv", ".bytes", ".json", ".xml" };

		public static void Register(string path, Object asset) { s_Assets[path] = asset; }

		public static Object Load(string path)
		{
			Object asset;
			if (s_Assets.TryGetValue(path, out asset) && asset != null) return asset;
			foreach (string ext in s_TextExtensions)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Prefs;
		static string s_File;

		static Dictionary<string, string> Prefs()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (s_File != file)
			{
				s_File = file;
				s_Prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
			}
			return s_Prefs;
		}
		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(s_File));
			File.WriteAllText(s_File, JsonSerializer.Serialize(s_Prefs));
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Prefs().TryGetValue(key, out v) ? v : defaultValue;
		}
		/// <summary>
		/// Each set rewrites the file at once, while Unity writes PlayerPrefs on Save or on
		/// quitting.
		/// </summary>
		public static void SetString(string key, string value) { Prefs()[key] = value; Write(); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return int.TryParse(GetString(key), out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
	}

	public static class SystemInfo
	{
		/// <summary>Stable for this machine and user.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	/// <summary>Writes to Player.log under persistentDataPath, as a Unity player does; errors also go to
	/// standard error.</summary>
	public static class Debug
	{
		static void Write(string kind, object message)
		{
			try
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"), kind + message + Environment.NewLine);
			}
			catch (IOException) { }
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e)
		{
			Host.LogError(e);
			Write("Exception: ", e);
			Console.Error.WriteLine(e);
		}
	}

	public static class LayerMask
	{
		static List<string> s_Layers;

		/// <summary>The layer's index in ProjectSettings/TagManager.asset, or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			if (s_Layers == null)
			{
				s_Layers = new List<string>();
				bool inLayers = false;
				// A missing TagManager.asset makes this throw, which Unity's NameToLayer never
				// does.
				foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset")))
				{
					string t = line.Trim();
					if (t == "layers:") inLayers = true;
					else if (inLayers && t.StartsWith("-")) s_Layers.Add(t.Substring(1).Trim());
					else if (inLayers) inLayers = false;
				}
			}
			return s_Layers.IndexOf(layerName);
		}
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> s_All = new List<Camera>();
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		public Camera() { s_All.Add(this); }

		public static Camera[] allCameras
		{
			get
			{
				s_All.RemoveAll(c => c.m_Destroyed);
				return s_All.FindAll(c => c.isActiveAndEnabled).ToArray();
			}
		}
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.tag == "MainCamera") return c;
				return null;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>
		/// The mapping is always orthographic, even though Unity cameras can also use perspective,
		/// where screen rays diverge.
		/// </summary>
		Vector3 Half { get { return new Vector3(orthographicSize * aspect, orthographicSize, 1f); } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 h = Half;
			return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * h.x, (v.y - 0.5f) * 2f * h.y, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector3 h = Half;
			return new Vector3(l.x / (2f * h.x) + 0.5f, l.y / (2f * h.y) + 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), transform.rotation * Vector3.forward); }
	}

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width, height;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>
		/// ReadPixels and Apply do nothing, so the texture holds no pixels, while Unity copies from
		/// the active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// A new shader comes back for any name, while Unity returns null for one it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		public Material(Shader shader) { }
		public Material(Material source) { foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value; }
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0);
		}
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
		public Material material
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		public Color startColor = Color.white;
		public void Clear() { }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		[SerializeField] bool m_Playing;
		public bool isPlaying { get { return m_Playing; } }
		/// <summary>
		/// isPlaying stays true until Stop, while Unity clears it when the clip ends.
		/// </summary>
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Linear between its keys.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public enum TextAnchor { UpperCenter, MiddleCenter }
}
