// Stand-in for the Unity engine: Transform, the parent chain with local position, rotation (Euler degrees in
// Unity's Z-X-Y order) and scale, and the world values derived from it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		Vector3 pos, scale = Vector3.one;
		Quaternion rot = Quaternion.identity;
		Vector3? euler;	// the Euler angles last set on localEulerAngles, while the rotation was not set another way
		[NonSerialized] internal Transform above;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		/// <summary>Setting it keeps the world position, rotation and scale, as Unity does.</summary>
		public Transform parent
		{
			get => above;
			set
			{
				if (ReferenceEquals(value, above)) return;
				var (p, r, s, oldRot, oldEuler) = (position, rotation, lossyScale, rot, euler);
				gameObject.Change(() => Attach(value));
				position = p;
				rotation = r;
				scale = Divide(s, value is null ? Vector3.one : value.lossyScale);
				if (rot.x == oldRot.x && rot.y == oldRot.y && rot.z == oldRot.z && rot.w == oldRot.w) euler = oldEuler;
				if (value is not null && value.gameObject.asset) Engine.MakeAsset(gameObject);
			}
		}

		public Vector3 localPosition { get => pos; set => pos = value; }
		public Quaternion localRotation { get => rot; set { rot = value; euler = null; } }
		public Vector3 localEulerAngles
		{
			get => euler ?? rot.eulerAngles;
			set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); rot = Quaternion.Euler(value); }
		}
		public Vector3 localScale { get => scale; set => scale = value; }

		public Vector3 position
		{
			get => above is null ? pos : above.TransformPoint(pos);
			set => pos = above is null ? value : above.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => above is null ? rot : above.rotation * rot;
			set { rot = above is null ? value : Quaternion.Inverse(above.rotation) * value; euler = null; }
		}
		public Vector3 eulerAngles
		{
			get => above is null ? localEulerAngles : rotation.eulerAngles;
			set { if (above is null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
		}
		public Vector3 lossyScale => above is null ? scale : Vector3.Scale(above.lossyScale, scale);
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 point)
		{
			var p = pos + rot * Vector3.Scale(scale, point);
			return above is null ? p : above.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if (above is not null) point = above.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(rot) * (point - pos), scale);
		}
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d);
		}

		/// <summary>A child by path of names, "a/b"; inactive children are found too.</summary>
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.children.Find(c => c.name == part)) is null) return null;
			return t;
		}
		public Transform GetChild(int index) => children[index];
		public int childCount => children.Count;
		/// <summary>
		/// Walks a copy of the child list, so children attached or detached during the loop do not
		/// change the walk; Unity's enumerator reads the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal void Attach(Transform p)
		{
			above?.children.Remove(this);
			above = p;
			p?.children.Add(this);
		}

		static float Wrap(float a) => (a %= 360) < 0 ? a + 360 : a;
		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
	}
}
