// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines and
// Instantiate. The scene (the live objects) is kept by Engine; Find, updates and raycasts see only objects that
// are active in the hierarchy (their own flag and all their parents' flags).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed, doomed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		/// <summary>A destroyed object tests false and equals null, as in Unity.</summary>
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && Dead(this);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		/// <summary>Delayed to the end of the frame inside Engine.Step, immediate outside it; null does nothing.</summary>
		public static void Destroy(Object obj) { if (obj) Engine.Destroy(obj); }
		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var g in Engine.objects)
				if (Engine.Live(g) && !g.doomed)
				{
					if (type.IsInstanceOfType(g)) found.Add(g);
					found.AddRange(g.components.Where(type.IsInstanceOfType));
				}
			return found.ToArray();
		}

		/// <summary>A copy of an asset (Instantiate of anything but a GameObject or a Component).</summary>
		internal virtual Object Copy()
		{
			var o = (Object)MemberwiseClone();
			o.id = ++lastId;
			return o;
		}
	}

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, asset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine.objects.Add(this);
		}

		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in the tag
		/// manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		public Transform transform => (Transform)components[0];
		/// <summary>The object's own flag (Unity 3.x); updates, Find and physics use activeInHierarchy.</summary>
		public bool active { get => self; set => Change(() => self = value); }
		public bool activeInHierarchy => self && (transform.above is null || transform.above.gameObject.activeInHierarchy);
		public void SetActiveRecursively(bool state) => Change(() => { foreach (var g in Hierarchy()) g.self = state; });

		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public Collider collider => (Collider)GetComponent(typeof(Collider));
		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
		public Animation animation => (Animation)GetComponent(typeof(Animation));
		public AudioSource audio => (AudioSource)GetComponent(typeof(AudioSource));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour b) Engine.Toggle(b, true);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		/// <summary>Calls the method on every MonoBehaviour of this object (an IEnumerator result runs as a coroutine).</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// An object with no such method gets no error here, while Unity's default
			// RequireReceiver option logs one.
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
				Engine.Call(b, methodName, value == null ? new object[0] : new[] { value });
		}

		/// <summary>"a/b/c" matches an active object c whose parent is b whose parent is a; a leading "/" asks for a root.</summary>
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.objects)
			{
				if (g.doomed || !Engine.Live(g)) continue;
				var t = g.transform;
				int i = parts.Length - 1;
				for (; i >= 0 && t is not null && t.name == parts[i]; i--) t = t.above;
				if (i < 0 && (!name.StartsWith("/") || t is null)) return g;
			}
			return null;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		internal List<GameObject> Hierarchy()
		{
			var list = new List<GameObject>();
			void Add(Transform t) { list.Add(t.gameObject); foreach (var c in t.children) Add(c); }
			Add(transform);
			return list;
		}

		/// <summary>Runs a change of flags or parents, then sends OnEnable/OnDisable where activation changed.</summary>
		internal void Change(Action change)
		{
			var all = Hierarchy();
			var was = all.ConvertAll(Engine.Live);
			change();
			for (int i = 0; i < all.Count; i++)
				if (Engine.Live(all[i]) != was[i]) Engine.Activated(all[i], !was[i]);
		}
	}

	public partial class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go?.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Rigidbody rigidbody => go.rigidbody;
		public Animation animation => go.animation;
		public AudioSource audio => go.audio;
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);

		/// <summary>Runs on an Instantiate copy once its fields are copied.</summary>
		internal virtual void AfterCopy() { }
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour b) Engine.Toggle(b, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;

		/// <summary>Runs the routine at once up to its first yield; on an inactive object it does not run.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this);
		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// This waits like null here and resumes after Update on the next frame, while Unity resumes it
	/// at the end of the same frame, after rendering.
	/// </summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// This also waits like null here and resumes after the next frame's Update, while Unity
	/// resumes it right after the next fixed-step physics update.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;

		internal bool Ready => wait switch
		{
			WaitForSeconds => Time.now >= until - 1e-5,
			WWW w => w.isDone,
			Coroutine c => c.done,
			_ => true,
		};

		internal void Advance()
		{
			frame = Engine.frame;
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e) { Engine.Report(e); done = true; return; }
			if (done) return;
			wait = routine.Current;
			if (wait is WaitForSeconds s) until = Time.now + s.seconds;
			else if (wait is IEnumerator nested) wait = Engine.StartCoroutine(owner, nested);
		}
	}

	/// <summary>Instantiate: copies a hierarchy with its components the way Unity's serializer does.</summary>
	static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is not GameObject && original is not Component)
			{
				var copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var top = CopyTree(root, null, map);
			foreach (var pair in map)
				if (pair.Key is Component c)
				{
					CopyFields(c, pair.Value, map, 0);
					((Component)pair.Value).AfterCopy();
				}
			top.name = root.name + "(Clone)";
			var t = top.transform;
			if (position != null || root.transform.above is not null) t.position = position ?? root.transform.position;
			if (rotation != null || root.transform.above is not null) t.rotation = rotation ?? root.transform.rotation;
			foreach (var g in top.Hierarchy())
				if (Engine.Live(g)) Engine.Activated(g, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, self = source.self };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.Attach(parent);
			foreach (var c in source.components.Skip(1))
			{
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(d);
				map[c] = d;
			}
			foreach (var child in source.transform.children) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		/// <summary>Engine types copy all their fields but [NonSerialized] ones; scripts copy public serializable fields.</summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				// Non-public script fields marked [SerializeField] stay at their defaults here,
				// though Unity's serializer copies them.
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (engine || f.IsPublic && Serializable(f.FieldType)))
						f.SetValue(to, Clone(f.GetValue(from), map, depth));
			}
		}

		static bool Serializable(Type t) =>
			t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType())
			|| t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
			|| t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

		/// <summary>References into the copied hierarchy point to the copies; plain classes, arrays and lists are copied by value.</summary>
		static object Clone(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string: return value;
				case Array a:
					var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) array.SetValue(Clone(a.GetValue(i), map, depth), i);
					return array;
			}
			var type = value.GetType();
			if (type.IsValueType) return value;
			if (depth > 8) return null;
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var x in list) copy.Add(Clone(x, map, depth));
				return copy;
			}
			var plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, plain, map, depth + 1);
			return plain;
		}
	}
}
