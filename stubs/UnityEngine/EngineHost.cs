// The engine's side that only a host program calls (example/ and tests/): register scenes and
// prefabs, name the prefs file, feed the joystick and keys, run frames, send application messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pending_scene;

		public static TextWriter log = Console.Out;
		public static readonly List<Exception> errors = new List<Exception>();
		public static IReadOnlyList<(Vector3 start, Vector3 end, Color color)> Lines { get { return Debug.lines; } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string name, Object prefab) { Resources.registered[name] = prefab; }
		public static void PrefsFile(string path) { PlayerPrefs.Open(path); }
		public static void SetAxis(string name, float value) { CrossPlatformInputManager.axes[name] = value; }
		public static void PressKey(KeyCode key) { Input.keys_down.Add(key); }

		// An object by name or "Parent/Child" path, and a component by type, active or not.
		public static GameObject Find(string name) { return GameObject.all.FirstOrDefault(g => GameObject.PathEndsWith(g.transform, name.Split('/'))); }
		public static Component FindComponent(Type type) { return GameObject.all.OrderBy(g => !g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType); }

		// Destroys all but the DontDestroyOnLoad objects and builds the scene.
		public static void LoadScene(string name)
		{
			pending_scene = null;
			foreach (var root in GameObject.all.Where(g => g.transform.parent == null && !g.dont_destroy).ToList())
				Object.DestroyImmediate(root);
			if (scenes.TryGetValue(name, out var build)) build();
			else Debug.Log("Scene '" + name + "' has no builder in this host; it is empty.");
		}

		// One frame of 0.02 s: Start, FixedUpdate and physics (unless the time scale is 0), Update,
		// animators, coroutines and Invoke, then Destroy and a pending scene load.
		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = 0.02f;
			Time.unscaled_now += 0.02f;
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.now += Time.deltaTime;
			Debug.lines.Clear();

			foreach (var b in MonoBehaviour.all.ToArray())
				if (b.live && !b.started)
				{
					b.started = true;
					b.Send("Start");
				}
			if (Time.timeScale > 0)
			{
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Broadcast("Update");
			foreach (var animator in Object.FindObjectsOfType<Animator>()) animator.Tick();
			Coroutine.StepAll();

			Input.keys_down.Clear();
			foreach (var obj in Object.pending_destroy.ToArray()) Object.DestroyImmediate(obj);
			Object.pending_destroy.Clear();
			if (pending_scene != null) LoadScene(pending_scene);
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		// Sends a message (OnApplicationQuit, OnApplicationPause) to every live script.
		public static void Broadcast(string message, object arg = null)
		{
			foreach (var b in MonoBehaviour.all.ToArray())
				if (b.live) b.Send(message, arg);
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// Back to a new world: every object destroyed, time at 0, no prefs file, nothing registered.
		public static void Reset()
		{
			foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToList()) Object.DestroyImmediate(g);
			Coroutine.running.Clear();
			Coroutine.invokes.Clear();
			Object.pending_destroy.Clear();
			Physics.Reset();
			Resources.registered.Clear();
			CrossPlatformInputManager.axes.Clear();
			PlayerPrefs.Open(null);
			errors.Clear();
			pending_scene = null;
			Time.now = Time.unscaled_now = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
		}
	}
}
