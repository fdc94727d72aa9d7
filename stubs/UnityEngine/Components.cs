// Stand-in for Unity's engine: built-in components and assets, without rendering or real audio.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public bool useGravity = true;
		private bool sleeping;

		// A sleeping body stops: its velocities are lost until set again.
		public void Sleep() {
			sleeping = true;
			velocity = new Vector3();
			angularVelocity = new Vector3();
		}
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void Step(float dt) {
			if (sleeping) return;
			if (useGravity) velocity.y -= 9.81f * dt;
			velocity = velocity * Math.Max(0f, 1f - drag * dt);
			transform.position = transform.position + velocity * dt;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics {
		// The nearest enabled sphere of an active object that the ray crosses.
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (GameObject go in Host.objects) {
				SphereCollider sphere = go.GetComponent<SphereCollider>();
				// This stub tests only sphere colliders, unlike Unity, which can hit every
				// collider type.
				if (!go.active || sphere == null || !sphere.enabled) continue;
				Vector3 offset = go.transform.position - ray.origin;
				float along = Vector3.Dot(offset, ray.direction);
				float inside = sphere.radius * sphere.radius - (Vector3.Dot(offset, offset) - along * along);
				if (inside < 0f) continue;
				float distance = along - (float)Math.Sqrt(inside);
				// A ray that starts inside a sphere hits its far side in this stub, unlike Unity,
				// where a raycast does not detect a collider it starts inside.
				if (distance < 0f) distance = along + (float)Math.Sqrt(inside);
				if (distance >= 0f && distance < nearest) {
					nearest = distance;
					hit.collider = sphere;
					hit.point = ray.origin + ray.direction * distance;
				}
			}
			return hit.collider != null;
		}
	}

	// A perspective view along the camera's forward axis; screen pixels start at the bottom left.
	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		/// <summary>
		/// This stub returns the first active object's enabled Camera with no tag check, unlike
		/// Unity, which picks the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in Host.objects) {
					Camera camera = go.GetComponent<Camera>();
					if (go.active && camera != null && camera.enabled) return camera;
				}
				return null;
			}
		}

		private float HalfHeight() { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

		public Ray ScreenPointToRay(Vector3 position) {
			Quaternion r = transform.rotation;
			float h = HalfHeight();
			float sx = (position.x / Screen.width * 2f - 1f) * h * Screen.width / Screen.height;
			float sy = (position.y / Screen.height * 2f - 1f) * h;
			return new Ray(transform.position, r * new Vector3(sx, sy, 1f));
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight();
			float sx = local.x / (local.z * h * Screen.width / Screen.height);
			float sy = local.y / (local.z * h);
			return new Vector3((sx + 1f) / 2f * Screen.width, (sy + 1f) / 2f * Screen.height, local.z);
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer {}

	public class SkinnedMeshRenderer : Renderer {}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Mesh : Object {
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
		public Vector3[] normals;
	}

	public class Shader : Object {
		/// <summary>
		/// This stub always makes a shader of the given name, unlike Unity, which returns null when
		/// no shader has that name.
		/// </summary>
		public static Shader Find(string name) {
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object {
		public Shader shader;
		private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
		// How long each particle lives, in seconds.
		public float maxEnergy = 1f;
	}

	// With autodestruct set, the object goes once its burst has lived out its particles' lifetime.
	public class ParticleAnimator : Component {
		public bool autodestruct;
		private float age;

		internal void Step(float dt) {
			if (!autodestruct) return;
			age += dt;
			ParticleEmitter emitter = GetComponent<ParticleEmitter>();
			if (age >= (emitter != null ? emitter.maxEnergy : 1f)) Destroy(gameObject);
		}
	}

	public enum WrapMode { Default, Once, Loop }

	public class Animation : Behaviour {
		public WrapMode wrapMode;
	}

	public class AudioClip : Object {
		public float length;

		// A blank clip: a name and a length, no samples.
		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	public enum AudioRolloffMode { Logarithmic, Linear }

	// Plays nothing: the speaker writes a line naming the clip and its pitch.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public AudioRolloffMode rolloffMode;

		public void Play() { Host.Write("Speaker: " + clip.name + " pitch " + pitch.ToString("0.00")); }
	}

	public class GUIText : Behaviour {
		public string text = "";
	}

	public class Texture : Object {
		public int width;
		public int height;
	}

	// Blank placeholder art of the given size.
	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
	}

	public class TextAsset : Object {
		public string text { get; private set; }

		internal TextAsset(string name, string text) {
			this.name = name;
			this.text = text;
		}

		public override string ToString() { return text; }
	}

	public static class Resources {
		// The file Resources/path.* under the data path, as a text asset.
		public static Object Load(string path) {
			string file = Path.Combine(Application.dataPath, "Resources", path);
			string folder = Path.GetDirectoryName(file);
			if (Directory.Exists(folder)) {
				foreach (string found in Directory.GetFiles(folder, Path.GetFileName(file) + ".*")) {
					return new TextAsset(Path.GetFileName(path), File.ReadAllText(found));
				}
			}
			return null;
		}
	}
}
