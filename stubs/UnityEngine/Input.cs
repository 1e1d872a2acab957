// Stand-in for the Unity engine's input: the mouse, keys and the on-screen keyboard, fed only through the Engine
// hooks (MouseDown/MouseMove/MouseUp/KeyPress, Typed); there are no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		/// <summary>Queued by the Engine hooks: the key, +1 down, -1 up, 2 a press (down now, up next frame), 0 none; a mouse event; its position.</summary>
		internal static readonly List<(KeyCode key, int change, bool mouse, Vector2 pos)> events = new List<(KeyCode, int, bool, Vector2)>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyCode> pressed = new List<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool anyKeyDown => down.Count > 0;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];

		/// <summary>Queued events become the frame's state: at most one mouse event and one change per key a frame, the rest wait.</summary>
		internal static void Begin()
		{
			foreach (var k in pressed) { held.Remove(k); up.Add(k); }
			var changed = new HashSet<KeyCode>(pressed);
			pressed.Clear();
			bool mouse = false;
			int used = 0;
			foreach (var (key, change, isMouse, pos) in events)
			{
				if (isMouse && mouse || change != 0 && changed.Contains(key)) break;
				used++;
				if (isMouse) { mouse = true; mousePosition = pos; }
				if (change == 0) continue;
				changed.Add(key);
				if (change > 0) { held.Add(key); down.Add(key); }
				else { held.Remove(key); up.Add(key); }
				if (change == 2) pressed.Add(key);
			}
			events.RemoveRange(0, used);
		}

		internal static void End()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			events.Clear();
			held.Clear();
			pressed.Clear();
			End();
			mousePosition = Vector3.zero;
		}
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	/// <summary>Done once a line is queued in Engine.Typed; its text is then that line.</summary>
	public sealed class TouchScreenKeyboard
	{
		bool finished;

		public string text { get; set; }
		public bool done
		{
			get
			{
				if (!finished && Engine.Typed.Count > 0) { text = Engine.Typed.Dequeue(); finished = true; }
				return finished;
			}
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default) =>
			new TouchScreenKeyboard { text = text };
	}
}
