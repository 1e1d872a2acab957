// Stand-in for the Unity engine's renderers, materials, textures, meshes, text meshes, particles, trails,
// animation and audio: values only, nothing is drawn, animated or played. An Animation holds its clip names
// (AddClip) and the one playing; an AudioClip has a settable length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material[] materials { get; set; } = new Material[0];
		public Material material
		{
			// Gives the stored material itself, unlike Unity, which on first read gives this
			// renderer its own copy; here a copy is made only in AfterCopy.
			get => materials.Length > 0 ? materials[0] : null;
			set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
		}
		internal override void AfterCopy() => materials = Array.ConvertAll(materials, m => m ? new Material(m) : m);
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class TrailRenderer : Renderer { }

	public class Texture : Object { }

	public sealed class Texture2D : Texture
	{
		public int width { get; }
		public int height { get; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		/// <summary>Stand-in constructor: a blank white material with that name.</summary>
		public Material(string name = "") { this.name = name; }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
		public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out var t) ? t : null;
		public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out var o) ? o : Vector2.zero;
		internal override Object Copy() => new Material(this);
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public sealed class Mesh : Object
	{
		Vector3[] points = new Vector3[0];

		/// <summary>A copy, as in Unity: change it and set it back.</summary>
		public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
		/// <summary>
		/// Unlike vertices, these arrays are handed out and stored as they are, so changing an
		/// element changes the mesh; Unity copies on each read and set.
		/// </summary>
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];

		public void RecalculateNormals()
		{
			var n = new Vector3[points.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				var f = Vector3.Cross(points[triangles[i + 1]] - points[triangles[i]], points[triangles[i + 2]] - points[triangles[i]]);
				for (int k = 0; k < 3; k++) n[triangles[i + k]] += f;
			}
			normals = Array.ConvertAll(n, v => v.normalized);
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		public float emissionRate { get; set; } = 10;
		public float startSize { get; set; } = 1;
	}

	[Serializable]
	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public float speed { get; set; } = 1;
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] string playing;

		/// <summary>Stand-in for AddClip(AnimationClip, name): gives the animation a clip of that name.</summary>
		public void AddClip(string name) { if (this[name] == null) states.Add(new AnimationState { name = name }); }
		public int GetClipCount() => states.Count;
		public AnimationState this[string name] => states.Find(s => s.name == name);
		/// <summary>False, and nothing changes, when there is no clip of that name.</summary>
		public bool Play(string animation)
		{
			if (this[animation] == null) return false;
			playing = animation;
			return true;
		}
		public void Stop() => playing = null;
		public bool IsPlaying(string name) => name != null && playing == name;
		public bool isPlaying => playing != null;
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool isPlaying => playing;
		public void Play() => playing = true;
		public void Stop() => playing = false;
		/// <summary>
		/// Does nothing, unlike Unity, which creates a temporary object with an AudioSource to play
		/// the clip.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
}
