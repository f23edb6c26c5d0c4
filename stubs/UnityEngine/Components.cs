// Stand-in for the Unity engine: the components and assets the game's scripts touch. Nothing is drawn
// or heard; each keeps the values set on it, and AudioSource keeps the names it played for the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public bool orthographic;
		public float orthographicSize = 5;
		public Color backgroundColor = Color.black;
		/// <summary>
		/// This stub never computes this matrix: it stays all zero until something assigns it.
		/// Unity's getter builds it from the field of view, the clip planes and the aspect.
		/// </summary>
		public Matrix4x4 projectionMatrix;

		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera, but this stub ignores tags and
		/// returns the first enabled camera on any active object.
		/// </summary>
		public static Camera main => Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		public float aspect => (float)Screen.width / Screen.height;

		private Vector2 HalfSize(float distance) {
			float halfHeight = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector2 half = HalfSize(position.z);
			Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * half.x, (position.y / Screen.height * 2 - 1) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize(local.z);
			return new Vector3((local.x / half.x + 1) / 2 * Screen.width, (local.y / half.y + 1) / 2 * Screen.height, local.z);
		}
	}

	public class Mesh : Object {
		private Vector3[] meshVertices = new Vector3[0];

		/// <summary>A copy, as in Unity; set the array back to change the mesh.</summary>
		public Vector3[] vertices {
			get => (Vector3[])meshVertices.Clone();
			set => meshVertices = (Vector3[])value.Clone();
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Renderer : Component {
		private Material[] rendererMaterials = new Material[0];
		private bool own;

		/// <summary>The renderer's own instances: shared materials set on it are copied on first read.</summary>
		public Material[] materials {
			get {
				if (!own) {
					rendererMaterials = rendererMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
					own = true;
				}
				return (Material[])rendererMaterials.Clone();
			}
			set {
				rendererMaterials = (Material[])value.Clone();
				own = false;
			}
		}

		public Material material {
			get => materials.FirstOrDefault();
			set {
				Material[] current = materials;
				if (current.Length == 0) {
					current = new Material[1];
				}
				current[0] = value;
				materials = current;
			}
		}
	}

	public class MeshRenderer : Renderer {}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
	}

	public class Material : Object {
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;

		private Material() {}

		public Material(Material source) {
			name = source.name;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color {
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : (property == "_Color" ? Color.white : Color.clear);
		public void SetColor(string property, Color value) => colors[property] = value;
	}

	public class Texture : Object {}

	public class Sprite : Object {}

	public class Light : Behaviour {
		public float intensity = 1;
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public class TextAsset : Object {
		public string text { get; }

		public TextAsset(string text) {
			this.text = text;
		}
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour {
		/// <summary>Every clip name heard (played at a volume above 0), in order, for the host to print.</summary>
		public static readonly List<string> played = new List<string>();

		public float volume = 1;
		public bool loop;
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play() {
			// In this stub isPlaying stays true until Stop, even for a clip that does not loop. In
			// Unity it turns false once the clip ends.
			isPlaying = clip != null;
			if (isPlaying && volume > 0) {
				played.Add(clip.name);
			}
		}

		public void Stop() => isPlaying = false;

		public void PlayOneShot(AudioClip oneShot) {
			if (oneShot != null && volume > 0) {
				played.Add(oneShot.name);
			}
		}
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1;
		public bool blocksRaycasts = true;
	}

	public class Canvas : Behaviour {}
}
