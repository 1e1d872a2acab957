// Stand-in for the UnityScript runtime pieces that the converted scripts call (UnityScript.Lang.Array, the
// dynamic array of UnityScript): a list of objects.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();
		public Array() { }
		public int length { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Add(object value) { items.Add(value); }
		public void Push(object value) { items.Add(value); }
		/// <summary>Pushes each value in turn: Push(a, b, c).</summary>
		public void Push(object first, params object[] more) { items.Add(first); items.AddRange(more); }
		public void RemoveAt(int index) { items.RemoveAt(index); }
		/// <summary>A typed array (e.g. Vector3[]) of the values, in order.</summary>
		public System.Array ToBuiltin(System.Type type)
		{
			System.Array a = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
			return a;
		}
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		/// <summary>A new dynamic array holding a copy of the built-in array's values (null stays null).</summary>
		public static implicit operator Array(System.Array values)
		{
			if (values == null) return null;
			Array a = new Array();
			foreach (object v in values) a.items.Add(v);
			return a;
		}
	}
}
