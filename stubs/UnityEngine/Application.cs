// Stand-in for the Unity engine's Time, Screen, Application, SystemInfo, Debug and Resources (text assets are the
// files under Engine.ResourcesFolder; other assets are the ones registered with Engine.RegisterResource).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;

		/// <summary>Scaled seconds since Engine.Reset, advanced at the start of each frame.</summary>
		public static float time => (float)now;
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Reset()
		{
			now = 0;
			deltaTime = fixedDeltaTime = 0.02f;
			timeScale = 1;
		}
	}

	public static class Screen
	{
		public static int width => 960;
		public static int height => 640;
	}

	public enum SystemLanguage { Chinese = 6, English = 10, Unknown = 42 }

	public static class Application
	{
		public static string dataPath => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>Clears the scene now and builds the level through Engine.LevelBuilder.</summary>
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
		/// <summary>Sends OnApplicationQuit to the scripts once, as Unity does before the app closes, and ends the run.</summary>
		public static void Quit()
		{
			if (!Engine.QuitRequested) Engine.SendToAll("OnApplicationQuit");
			Engine.QuitRequested = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceName => Environment.MachineName;
		/// <summary>A hex hash of /etc/machine-id (or of the host name): the same on every run on this machine.</summary>
		public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(
			File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName))).ToLowerInvariant();
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log.WriteLine(message);
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public sealed class TextAsset : Object
	{
		public string text { get; }
		internal TextAsset(string file)
		{
			name = Path.GetFileNameWithoutExtension(file);
			text = File.ReadAllText(file);
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		/// <summary>A registered asset, else a file under Engine.ResourcesFolder whose path without extension is path (a TextAsset); null if none is of the type.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (Engine.resources.TryGetValue(path, out var asset)) return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			var file = Files(Path.GetDirectoryName(path)).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(file) : null;
		}

		/// <summary>The registered assets of the type directly under the folder (and its files, when text assets are asked for).</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = path.Trim('/');
			var found = Engine.resources.Where(p => p.Key.Substring(0, Math.Max(0, p.Key.LastIndexOf('/'))) == path && systemTypeInstance.IsInstanceOfType(p.Value)).Select(p => p.Value);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) found = found.Concat(Files(path).Select(f => new TextAsset(f)));
			return found.ToArray();
		}

		static string[] Files(string folder)
		{
			var dir = Engine.ResourcesFolder == null ? null : Path.Combine(Engine.ResourcesFolder, folder ?? "");
			return dir != null && Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
		}
	}
}
