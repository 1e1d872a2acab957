// The start: plays Unity's part. It builds the level's objects as the scene would hold them (Levels.cs),
// runs the frames and turns typed commands into touches and keys. It holds no game rule.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	const string Usage = "commands: tap NAME [DX DY] | drag NAME DX DY [SECONDS] | key KEYCODE | type TEXT | wait SECONDS | show | pause | resume | quit";

	public static int Main(string[] args)
	{
		Boot(args.Length > 0 ? args[0] : "badminton2");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			if (!Command(line, Console.Out)) break;
		return 0;
	}

	// A fresh start, as a new run of the app: the engine's scene is new, and the statics of the game and of the
	// plug-in stand-ins are put back as they were at the first start (objects made anew by their own constructors).
	public static void Boot(string level)
	{
		if (statics == null)
		{
			statics = new List<(FieldInfo, object)>();
			foreach (Type t in typeof(data).Assembly.GetTypes().Concat(typeof(Billing).Assembly.GetTypes()))
			{
				if (t.Namespace != null || t.IsNested || t.IsGenericTypeDefinition) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, f.GetValue(null)));
			}
		}
		foreach ((FieldInfo f, object v) in statics)
			f.SetValue(null, v == null || v is string || v.GetType().IsValueType ? v : v is Array a ? a.Clone() : Activator.CreateInstance(v.GetType(), true));
		Engine.Reset();
		Engine.LevelBuilder = Levels.Build;
		Application.LoadLevel(level);
		Engine.Step();
	}
	static List<(FieldInfo, object)> statics;

	// Runs one command line; false once the game quits.
	public static bool Command(string line, TextWriter output)
	{
		string[] w = line.Trim().Split(' ', 2);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		string[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "": break;
			case "tap":
			case "drag":
				Vector2? at = ScreenPoint(p.Length > 0 ? p[0] : "");
				if (at == null) { output.WriteLine("no object " + rest); break; }
				Vector2 move = p.Length > 2 ? new Vector2(Number(p[1]), Number(p[2])) : Vector2.zero;
				if (w[0] == "tap") Touch(at.Value + move, at.Value + move, 0);
				else Touch(at.Value, at.Value + move, p.Length > 3 ? Number(p[3]) : 0.2f);
				break;
			case "key":
				Engine.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
				Engine.Step();
				Engine.Step();
				break;
			case "type":
				Engine.Typed.Enqueue(rest);
				Engine.Step();
				break;
			case "wait": Engine.Run(Number(rest)); break;
			case "show": Show(output); break;
			case "pause":
			case "resume":
				Engine.SendToAll("OnApplicationPause", w[0] == "pause");
				Engine.Step();
				break;
			case "quit":
				Engine.SendToAll("OnApplicationQuit");
				return false;
			default: output.WriteLine(Usage); break;
		}
		return !Engine.QuitRequested;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Press at one point, move to the other over some seconds, release.
	static void Touch(Vector2 from, Vector2 to, float seconds)
	{
		Engine.MouseDown(from);
		Engine.Step();
		for (float t = 0.02f; t < seconds; t += 0.02f)
		{
			Engine.MouseMove(from + (to - from) * (t / seconds));
			Engine.Step();
		}
		Engine.MouseUp(to);
		Engine.Step();
	}

	// The screen point of the named object that is nearest the camera, preferring one that can be tapped.
	public static Vector2? ScreenPoint(string name)
	{
		Camera cam = data.player.camera;
		if (cam == null) cam = (Camera)UnityEngine.Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault();
		string last = name.Substring(name.LastIndexOf('/') + 1);
		GameObject best = null;
		float depth = float.MaxValue;
		bool bestTappable = false;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			if (t.name != last) continue;
			if (name.Contains('/') && !Path(t).EndsWith(name)) continue;
			bool tappable = t.collider != null && t.collider.enabled;
			float z = cam.WorldToScreenPoint(t.position).z;
			if (z <= 0 || (bestTappable && !tappable)) continue;
			if (z < depth || (tappable && !bestTappable)) { best = t.gameObject; depth = z; bestTappable = tappable; }
		}
		if (best == null) return null;
		Vector3 s = cam.WorldToScreenPoint(best.transform.position);
		return new Vector2(s.x, s.y);
	}

	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	// What the screen shows: the active texts, and the active objects that can be tapped.
	public static void Show(TextWriter output)
	{
		foreach (TextMesh tm in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			if (!string.IsNullOrEmpty(tm.text)) output.WriteLine("text " + tm.name + ": " + tm.text.Replace("\n", " / "));
		List<string> names = new List<string>();
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
			if (c.enabled && (c.gameObject.layer == 12 || c.gameObject.layer == 13)) names.Add(c.name);
		output.WriteLine("tap: " + string.Join(" ", names.Distinct()));
	}
}
