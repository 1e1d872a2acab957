// Stand-in for the Unity engine's player loop, and the hooks (not Unity API) through which the start program and
// the other stand-ins drive it: build levels, register assets, feed input, run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Folder of text assets; default: the first "Resources" folder up from the program, then from the current directory.</summary>
		public static string ResourcesFolder = FindResources();
		/// <summary>Application.LoadLevel(name) clears the scene, then calls this to build the level.</summary>
		public static Action<string> LevelBuilder;
		public static bool QuitRequested;
		/// <summary>Lines typed for TouchScreenKeyboard.</summary>
		public static Queue<string> Typed = new Queue<string>();
		/// <summary>Runs each frame after the physics step and before Update.</summary>
		public static event Action BeforeUpdate;
		/// <summary>Where Debug.Log, print and script exceptions go.</summary>
		public static TextWriter Log = Console.Out;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static int frame;
		internal static bool loading;
		static bool inStep;
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string, int), (MethodInfo, bool)> methods = new Dictionary<(Type, string, int), (MethodInfo, bool)>();

		static string FindResources()
		{
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
			return null;
		}

		/// <summary>An empty scene, time and input back to their start, registered assets cleared, Random reseeded.</summary>
		public static void Reset()
		{
			foreach (var g in objects)
			{
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			routines.ForEach(c => c.done = true);
			routines.Clear();
			doomed.Clear();
			resources.Clear();
			Typed.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			NetLink.Reset();
			Random.seed = 1;
			QuitRequested = loading = inStep = false;
			frame = 0;
			Application.loadedLevelName = "";
		}

		/// <summary>Resources.Load(path) returns the asset, named after the last part of the path; a GameObject leaves the scene (a prefab).</summary>
		public static void RegisterResource(string path, Object asset)
		{
			asset.name = path.Substring(path.LastIndexOf('/') + 1);
			resources[path] = asset;
			if (asset is GameObject g) MakeAsset(g);
		}

		public static void MouseDown(Vector2 pos) => Input.events.Add((KeyCode.Mouse0, 1, true, pos));
		public static void MouseMove(Vector2 pos) => Input.events.Add((KeyCode.None, 0, true, pos));
		public static void MouseUp(Vector2 pos) => Input.events.Add((KeyCode.Mouse0, -1, true, pos));
		/// <summary>Down (and held) for one frame, up the frame after.</summary>
		public static void KeyPress(KeyCode key) => Input.events.Add((key, 2, false, default));

		/// <summary>Calls the method by name on every behaviour of every active object.</summary>
		public static void SendToAll(string message, params object[] args)
		{
			foreach (var b in Behaviours()) if (!b.destroyed) Call(b, message, args);
		}

		/// <summary>Steps until Time.time has advanced by at least the given seconds, or a quit is requested.</summary>
		public static void Run(float seconds)
		{
			double end = Time.now + seconds - 1e-6;
			while (Time.now < end && !QuitRequested && Time.timeScale > 0) Step();
		}

		/// <summary>One frame of 0.02 s times Time.timeScale.</summary>
		public static void Step()
		{
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.now += Time.deltaTime;
			frame++;
			Input.Begin();
			inStep = true;
			try
			{
				for (bool more = true; more;)
				{
					more = false;
					foreach (var b in Behaviours())
						if (!b.started && b.enabled && !b.destroyed && Live(b.go))
						{
							b.started = more = true;
							Call(b, "Start");
						}
				}
				Each("FixedUpdate");
				Physics.Step(Time.deltaTime);
				BeforeUpdate?.Invoke();
				Each("Update");
				foreach (var c in routines.ToArray())
				{
					if (!c.done && (c.owner.destroyed || !Live(c.owner.go))) c.done = true;
					if (!c.done && c.frame < frame && c.Ready) c.Advance();
				}
				routines.RemoveAll(c => c.done);
			}
			finally { inStep = false; }
			while (doomed.Count > 0)
			{
				var list = doomed.ToArray();
				doomed.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			Input.End();
		}

		static void Each(string message)
		{
			foreach (var b in Behaviours())
				if (b.started && b.enabled && !b.destroyed && Live(b.go)) Call(b, message);
		}

		static List<MonoBehaviour> Behaviours() =>
			objects.Where(Live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		internal static bool Live(GameObject g) => g is not null && !g.destroyed && !g.asset && g.activeInHierarchy;

		/// <summary>Takes the object and its children out of the scene: a prefab, which Instantiate copies into the scene.</summary>
		public static void MakeAsset(GameObject g)
		{
			foreach (var x in g.Hierarchy())
			{
				x.asset = true;
				objects.Remove(x);
			}
		}

		/// <summary>Calls a message method found by name at any visibility (the one with as many parameters as args, else one without
		/// parameters); an IEnumerator result runs as a coroutine. Exceptions are logged, as Unity does.</summary>
		internal static object Call(MonoBehaviour target, string name, params object[] args)
		{
			var key = (target.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out var found))
			{
				MethodInfo m = null, none = null;
				for (var t = target.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && !x.IsGenericMethodDefinition)
						{
							int n = x.GetParameters().Length;
							if (n == args.Length) { m = x; break; }
							if (n == 0) none ??= x;
						}
				methods[key] = found = (m ?? none, m == null);
			}
			var (method, bare) = found;
			if (method == null) return null;
			object result;
			try { result = method.Invoke(target, bare ? null : args); }
			catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e); return null; }
			return result is IEnumerator routine ? StartCoroutine(target, routine) : result;
		}

		internal static void Report(Exception e) => Log.WriteLine(e);

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.destroyed || !Live(owner.go))
			{
				Log.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in routines) if (ReferenceEquals(c.owner, owner)) c.done = true;
		}

		/// <summary>OnEnable/OnDisable of a behaviour whose enabled flag changed.</summary>
		internal static void Toggle(MonoBehaviour b, bool on)
		{
			if (Live(b.go) && !loading) Call(b, on ? "OnEnable" : "OnDisable");
		}

		/// <summary>The object became active (or inactive) in the hierarchy: OnEnable or OnDisable, and its coroutines stop when inactive.</summary>
		internal static void Activated(GameObject g, bool on)
		{
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.enabled && !b.destroyed && !loading) Call(b, on ? "OnEnable" : "OnDisable");
				if (!on) StopCoroutines(b);
			}
		}

		internal static void Destroy(Object o)
		{
			if (!inStep) DestroyNow(o);
			else if (!o.doomed)
			{
				o.doomed = true;
				doomed.Add(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			switch (o)
			{
				case GameObject g:
					var all = g.Hierarchy();
					foreach (var x in all) if (Live(x)) Activated(x, false);
					foreach (var x in all)
					{
						foreach (var c in x.components)
						{
							c.destroyed = true;
							if (c is MonoBehaviour m) StopCoroutines(m);
						}
						x.destroyed = true;
						objects.Remove(x);
					}
					g.transform.Attach(null);
					break;
				case Transform:
					Log.WriteLine("Can't destroy Transform component of '" + o.name + "'.");
					break;
				case Component c:
					if (c is MonoBehaviour b)
					{
						if (b.enabled && Live(c.go) && !loading) Call(b, "OnDisable");
						StopCoroutines(b);
					}
					c.go.components.Remove(c);
					c.destroyed = true;
					break;
				default:
					o.destroyed = true;
					break;
			}
		}

		/// <summary>Application.LoadLevel: every object destroyed now, then the builder makes the level; OnEnable runs once it is built.</summary>
		internal static void LoadLevel(string name)
		{
			foreach (var g in objects.ToArray()) if (g.transform.above is null) DestroyNow(g);
			routines.ForEach(c => c.done = true);
			Application.loadedLevelName = name;
			loading = true;
			try { LevelBuilder?.Invoke(name); }
			finally { loading = false; }
			foreach (var g in objects.ToArray()) if (Live(g)) Activated(g, true);
		}
	}
}
