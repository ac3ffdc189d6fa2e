// Stand-in for the Unity engine's object model: Object with Unity's null rule, GameObject,
// Component, Behaviour, MonoBehaviour with life-cycle messages by method name, coroutines and
// Invoke, Instantiate with reference remapping. EngineHost runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Every game object and script joins a static list when it is made and leaves it when
	/// destroyed. Changes in activity walk the tree to send the life-cycle messages. Cloning copies
	/// the whole tree first and the fields after, so references inside the tree can be pointed at
	/// their copies.
	/// </summary>
	public class Object
	{
		static int next_id;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] readonly int id = ++next_id;
		[NonSerialized] string obj_name;
		[NonSerialized] internal static readonly List<GameObject> pending_destroy = new List<GameObject>();

		public virtual string name { get { return obj_name; } set { obj_name = value; } }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// Unity's null rule: a destroyed object equals null and is false.
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return !a || !b ? !a && !b : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, true, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, false, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return Clone(original, parent, worldPositionStays, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Clone(original, parent, false, position, rotation); }

		public static void Destroy(Object obj)
		{
			// Unlike Unity, where Destroy waits until the end of the frame, a component is removed
			// at once here; Destroy on a Transform queues its whole game object, where Unity
			// refuses with an error.
			if (obj is Component c && !(obj is Transform)) DestroyImmediate(c);
			else if (obj) pending_destroy.Add(obj as GameObject ?? ((Component)obj).gameObject);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!obj) return;
			if (obj is Component c && !(c is Transform))
			{
				(c as MonoBehaviour)?.Deactivate();
				c.gameObject.components.Remove(c);
				MarkDestroyed(c);
				return;
			}
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.active_self = false;
			go.Refresh();
			go.transform.Attach(null);
			MarkDestroyed(go);
		}

		static void MarkDestroyed(Object obj)
		{
			if (obj is MonoBehaviour mb && MonoBehaviour.all.Remove(mb) && mb.awoken) mb.Send("OnDestroy");
			var go = obj as GameObject;
			if (!(go is null)) GameObject.all.Remove(go);
			obj.destroyed = true;
			if (go is null) return;
			foreach (var c in go.components) MarkDestroyed(c);
			foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		/// <summary>
		/// Unity ignores this with a warning for an object that is not a root; here the root of its
		/// hierarchy is kept instead.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			(obj as GameObject ?? ((Component)obj).gameObject).transform.root.gameObject.dont_destroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		/// <summary>
		/// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
		/// array here, unlike Unity.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		}

		static T Clone<T>(T original, Transform parent, bool world, Vector3? position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			copy.name = source.name + "(Clone)";
			copy.transform.Attach(parent);
			if (position != null)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			else if (world)
			{
				copy.transform.position = source.transform.position;
				copy.transform.rotation = source.transform.rotation;
			}
			copy.Refresh();
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.active_self) { tag = source.tag, layer = source.layer };
			Transform from = source.transform, to = copy.transform;
			map[source] = copy;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (var c in source.components)
				if (!(c is Transform)) map[c] = copy.Attach(c.GetType(), false);
			foreach (var child in from.children)
				CopyTree(child.gameObject, map).transform.Attach(to);
			return copy;
		}

		// Copies what Unity serializes: public and [SerializeField] fields (all fields of the
		// engine's own types), deep for arrays, lists, dictionaries and [Serializable] classes;
		// references to objects of the copied tree point at their copies.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			// Unity's serializer skips dictionaries, so a Unity clone keeps the field's initial
			// value, while here dictionaries are copied deeply.
			for (Type t = from.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in SerializedFields(t))
					f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type t)
		{
			return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f =>
				!f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
				(f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly));
		}

		// As Unity's serializer does, a new script's string, array, list and [Serializable] class
		// fields start empty, not null.
		internal static void SerializedDefaults(MonoBehaviour script)
		{
			for (Type t = script.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in SerializedFields(t).Where(f => f.GetValue(script) == null))
				{
					Type type = f.FieldType;
					if (type == typeof(string)) f.SetValue(script, "");
					else if (type.IsArray) f.SetValue(script, Array.CreateInstance(type.GetElementType(), 0));
					else if (!type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && (typeof(IList).IsAssignableFrom(type) ||
						type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly))
						f.SetValue(script, Activator.CreateInstance(type, true));
				}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
				case string _: return value;
				case Array a:
					var array = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
				case IList l:
					var list = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in l) list.Add(CopyValue(item, map));
					return list;
				case IDictionary d:
					var dict = (IDictionary)Activator.CreateInstance(value.GetType());
					foreach (DictionaryEntry e in d) dict[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
					return dict;
			}
			Type type = value.GetType();
			if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly || value is Delegate)
				return value;
			object result = Activator.CreateInstance(type, true);
			CopyFields(value, result, map);
			return result;
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool active_self = true, active_cached, dont_destroy;

		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true)
		{
			Refresh();
		}

		internal GameObject(string name, bool active)
		{
			this.name = name;
			active_self = active;
			all.Add(this);
			transform = (Transform)Attach(typeof(Transform), false);
		}

		public bool activeSelf { get { return active_self; } }
		public bool activeInHierarchy { get { return !destroyed && active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active_self == value || destroyed) return;
			active_self = value;
			Refresh();
		}

		// Sends Awake, OnEnable and OnDisable down the tree when activeInHierarchy changes.
		internal void Refresh()
		{
			bool now = activeInHierarchy;
			if (now == active_cached) return;
			active_cached = now;
			if (!now) Physics.Forget(transform);
			foreach (var c in components.ToArray())
			{
				if (active_cached != now) return;
				if (c is MonoBehaviour mb)
				{
					if (now) mb.Activate();
					else mb.Deactivate();
				}
			}
			foreach (var child in transform.children.ToArray())
			{
				if (active_cached != now) return;
				child.gameObject.Refresh();
			}
		}

		internal Component Attach(Type type, bool activate)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				SerializedDefaults(mb);
				MonoBehaviour.all.Add(mb);
				if (activate && active_cached) mb.Activate();
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)Attach(typeof(T), true); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>(components.OfType<T>());
			foreach (var child in transform.children)
				if (includeInactive || child.gameObject.active_self)
					found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.components.OfType<T>()) return c;
			return default(T);
		}

		public bool CompareTag(string value) { return tag == value; }

		/// <summary>
		/// Unity logs an error when no script has the method, since its default option requires a
		/// receiver; here the call is silently dropped.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) mb.Send(methodName);
		}

		// A plain name, or a "Parent/Child" path matched from the end.
		public static GameObject Find(string name)
		{
			// A leading slash, which in Unity anchors the path at a root object, never matches
			// here, since the empty first part would need a transform above the root.
			string[] path = name.Split('/');
			return all.FirstOrDefault(g => g.activeInHierarchy && PathEndsWith(g.transform, path));
		}

		internal static bool PathEndsWith(Transform t, string[] path)
		{
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != path[i]) return false;
			return true;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public bool CompareTag(string value) { return go.tag == value; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		bool enabled_value = true;

		public bool enabled
		{
			get { return enabled_value; }
			set
			{
				enabled_value = value;
				(this as MonoBehaviour)?.UpdateLive();
				if (!value && this is Collider) Physics.Forget(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		[NonSerialized] internal bool awoken, started, live;

		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
			UpdateLive();
		}

		internal void Deactivate()
		{
			UpdateLive();
			StopAllCoroutines();
		}

		// Live behaviours get Start, Update and FixedUpdate; OnEnable and OnDisable mark the change.
		internal void UpdateLive()
		{
			bool now = awoken && enabled && go.active_cached && !destroyed;
			if (now == live) return;
			live = now;
			Send(now ? "OnEnable" : "OnDisable");
		}

		static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out var m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
				methods[(type, name)] = m;
			}
			return m;
		}

		// Calls the method of that name, if the class has one; an exception is logged as Unity does.
		internal object Send(string name, object arg = null)
		{
			MethodInfo m = Method(GetType(), name);
			if (m == null) return null;
			try
			{
				return m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Method(GetType(), methodName).Invoke(this, null), methodName); }
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			if (!go.active_cached)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, name);
			Coroutine.running.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) { Coroutine.Stop(c => ReferenceEquals(c.owner, this) && c.name == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutine.Stop(c => c == routine); }
		public void StopAllCoroutines() { Coroutine.Stop(c => ReferenceEquals(c.owner, this)); }

		public void Invoke(string methodName, float time)
		{
			Coroutine.invokes.Add((this, methodName, Time.now + time));
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine: a stack of enumerators; `yield return null` waits a frame,
	// WaitForSeconds scaled time, a nested IEnumerator or Coroutine its end.
	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		internal readonly MonoBehaviour owner;
		internal readonly string name;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly int frame = Time.frameCount;
		double wait_until;
		Coroutine waiting;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			this.owner = owner;
			this.routine = routine;
			this.name = name;
			stack.Push(routine);
		}

		internal static void Stop(Func<Coroutine, bool> which)
		{
			foreach (var c in running.Where(which)) c.done = true;
		}

		internal void Step()
		{
			if (done || Time.now < wait_until || (waiting != null && !waiting.done)) return;
			waiting = null;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds wait) wait_until = Time.now + wait.seconds;
				waiting = current as Coroutine;
				return;
			}
		}

		internal static void StepAll()
		{
			foreach (var c in running.ToArray())
				if (c.frame != Time.frameCount) c.Step();
			running.RemoveAll(c => c.done);
			foreach (var call in invokes.Where(x => x.at <= Time.now).ToArray())
			{
				invokes.Remove(call);
				if (call.owner) call.owner.Send(call.method);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// Unity adds the required component when this script is added; here the attribute and its type
	/// are ignored.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName, menuName;
		public int order;
	}
}
