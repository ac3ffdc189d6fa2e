// Stand-in for the rest of the Unity engine that the scripts call: Time, Debug, PlayerPrefs (kept
// in a file that the host names), Resources (src/Resources and host-registered prefabs), Input,
// Animator, audio, the rendering types (no renderer: they keep their values) and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, unscaled_now;

		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float time { get { return (float)now; } }
	}

	public static class Debug
	{
		internal static readonly List<(Vector3 start, Vector3 end, Color color)> lines = new List<(Vector3, Vector3, Color)>();

		// The stand-in runs as a development build.
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { EngineHost.log?.WriteLine(message); }

		public static void LogException(Exception exception)
		{
			EngineHost.errors.Add(exception);
			EngineHost.log?.WriteLine("Exception: " + exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { lines.Add((start, end, color)); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }

		// A line a key: "i" or "s", the key, the value, separated by tabs.
		public static void Save()
		{
			// With no file named, as after Open(null), Save keeps the values in memory only.
			// Unity's Save writes them to the platform's storage.
			if (file != null)
				File.WriteAllLines(file, values.Select(p => (p.Value is int ? "i\t" : "s\t") + p.Key + "\t" + p.Value));
		}

		internal static void Open(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(l => l.Length == 3))
				values[line[1]] = line[0] == "i" ? int.Parse(line[2]) : (object)line[2];
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return Activator.CreateInstance<T>(); }
	}

	public class TextAsset : Object
	{
		public string text { get; }

		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// A prefab that the host registered; else Resources/path.txt as a TextAsset, or
		// Resources/path.json read into a ScriptableObject.
		public static T Load<T>(string path) where T : Object
		{
			if (registered.TryGetValue(path, out var obj)) return obj as T;
			string file = Path.Combine(Root, path + (typeof(T) == typeof(TextAsset) ? ".txt" : ".json"));
			if (!File.Exists(file)) return null;
			if (typeof(T) == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
			if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T))) return null;
			var asset = (T)JsonSerializer.Deserialize(File.ReadAllText(file), typeof(T), new JsonSerializerOptions { IncludeFields = true });
			asset.name = Path.GetFileName(path);
			return asset;
		}

		// A clip for each file of Resources/path, named after the file.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (typeof(T) != typeof(AudioClip) || !Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).OrderBy(f => f).Select(f => (T)(Object)AudioClip.Read(f)).ToArray();
		}
	}

	/// <summary>
	/// Only None and C are defined here, while Unity's KeyCode names every key, so a key command
	/// with any other name fails in Enum.Parse.
	/// </summary>
	public enum KeyCode { None = 0, C = 99 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys_down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return keys_down.Contains(key); }
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		public readonly float time;

		internal AnimatorStateInfo(string state, float time) { this.state = state; this.time = time; }

		public bool IsName(string name) { return state == name; }
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	// Parameters and states with no clips: a trigger named after a state enters it, and each
	// frame the state's behaviours get OnStateUpdate.
	public class Animator : Behaviour
	{
		[NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] string state = "";
		[NonSerialized] double entered;

		public float speed = 1;
		public Dictionary<string, StateMachineBehaviour[]> states = new Dictionary<string, StateMachineBehaviour[]>();

		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void ResetTrigger(string name) { parameters.Remove(name); }

		public void SetTrigger(string name)
		{
			parameters[name] = true;
			if (states.ContainsKey(name) && state != name) Play(name);
		}

		public void Play(string stateName)
		{
			Send(s => s.OnStateExit);
			state = stateName;
			entered = Time.now;
			Send(s => s.OnStateEnter);
		}

		public void Stop() { }

		/// <summary>
		/// The layer index is ignored and the Animator has a single state, unlike Unity, which
		/// keeps a state for each layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, (float)(Time.now - entered)); }

		internal void Tick() { Send(s => s.OnStateUpdate); }

		void Send(Func<StateMachineBehaviour, Action<Animator, AnimatorStateInfo, int>> message)
		{
			if (states.TryGetValue(state, out var behaviours))
				foreach (var b in behaviours) message(b)(this, GetCurrentAnimatorStateInfo(0), 0);
		}
	}

	public class Animation : Behaviour { }

	public class AudioClip : Object
	{
		public float length { get; internal set; }

		// A WAV file: its byte rate is at offset 28 and its samples follow a 44-byte header.
		internal static AudioClip Read(string file)
		{
			byte[] bytes = File.ReadAllBytes(file);
			int rate = bytes.Length > 44 ? BitConverter.ToInt32(bytes, 28) : 0;
			return new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = rate > 0 ? (bytes.Length - 44) / (float)rate : 0 };
		}
	}

	// Plays from Play until the clip's length has passed (in real time) or Stop.
	public class AudioSource : Behaviour
	{
		[NonSerialized] double end = -1;

		public AudioClip clip;
		public float volume = 1;
		public bool mute, loop, playOnAwake = true;

		public bool isPlaying { get { return Time.unscaled_now < end; } }
		public void Play() { end = clip == null ? -1 : loop ? double.MaxValue : Time.unscaled_now + clip.length; }
		public void Stop() { end = -1; }
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class Texture : Object { }
	public class Sprite : Object { }

	public class Renderer : Behaviour
	{
		public Material material;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float[] layerCullDistances = new float[32];
	}

	public class Terrain : Behaviour
	{
		public bool drawTreesAndFoliage = true;
	}

	public static class RenderSettings
	{
		public static bool fog;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Loaded at the end of the frame, as Unity loads a scene in the next frame.
		public static void LoadScene(string sceneName) { EngineHost.pending_scene = sceneName; }
	}
}
