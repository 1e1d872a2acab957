// Stand-in for the Unity engine: Camera, a perspective projection (vertical field of view, aspect of the Screen)
// looking along its transform's forward (+z); nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float aspect => (float)Screen.width / Screen.height;

		float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		/// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float k = v.z * TanHalf;
			return new Vector3((v.x / (k * aspect) + 1) * 0.5f * Screen.width, (v.y / k + 1) * 0.5f * Screen.height, v.z);
		}

		/// <summary>The point at depth position.z in front of the camera under the pixel (x, y).</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float k = position.z * TanHalf;
			var v = new Vector3((position.x / Screen.width * 2 - 1) * k * aspect, (position.y / Screen.height * 2 - 1) * k, position.z);
			return transform.position + transform.rotation * v;
		}

		/// <summary>The ray from the near plane through the pixel.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			position.z = nearClipPlane;
			var p = ScreenToWorldPoint(position);
			return new Ray(p, p - transform.position);
		}
	}
}
