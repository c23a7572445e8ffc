// Stand-in for Unity's built-in components: camera, colliders and raycasts, renderers, text, particles, audio.
// Nothing is drawn or heard: renderers and audio keep their state only.
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// Starts at 3.84 here; a new Unity camera has an orthographic size of 5.
		/// </summary>
		public float orthographicSize { get; set; } = 3.84f;
		public Color backgroundColor { get; set; }

		public static Camera main
		{
			get
			{
				return Host.AllObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		private float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) * PixelsPerUnit + Screen.width / 2f, (w.y - c.y) * PixelsPerUnit + Screen.height / 2f, w.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 w = ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
			return new Ray(w, Vector3.forward);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Colliders other than boxes, such as MeshCollider, have zero-size bounds here; Unity
		/// gives the bounds of their shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public sealed class MeshCollider : Collider { }

	public class Physics
	{
		// Rays run along +z from the camera plane: the boxes under the ray's x/y, nearest (smallest z) first.
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			// Only enabled box colliders can be hit and the ray's direction is not used; Unity's
			// raycast also hits other collider types and follows the direction.
			return Host.AllObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.GetComponents<BoxCollider>())
				.Where(c => c.enabled)
				.Select(c => new { c, b = c.bounds })
				.Where(x => ray.origin.x >= x.b.min.x && ray.origin.x <= x.b.max.x && ray.origin.y >= x.b.min.y && ray.origin.y <= x.b.max.y)
				.OrderBy(x => x.b.min.z)
				.Select(x => new RaycastHit { collider = x.c, point = new Vector3(ray.origin.x, ray.origin.y, x.b.min.z), distance = x.b.min.z - ray.origin.z })
				.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(ray);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip() { }
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	public sealed class AudioSource : Behaviour
	{
		private bool playing;
		private float startedAt;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); }
		}
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
	}
}
