// Stand-in for the Unity engine: objects, components and the transform hierarchy, as the game's scripts
// use them. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		private string objectName;
		internal bool destroyed;

		public virtual string name {
			get => objectName;
			set => objectName = value;
		}

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>Only prefabs from Resources are instantiated; each call builds a fresh copy.</summary>
		public static Object Instantiate(Object original) => Engine.Instantiate((GameObject)original, null);

		/// <summary>
		/// The cast to GameObject throws for a component. Unity accepts a component, clones its
		/// object and returns the matching component of the copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Engine.Instantiate((GameObject)original, t => {
				t.position = position;
				t.rotation = rotation;
			});

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) => Engine.Destroy(obj);

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			// This stub marks the root of the hierarchy, so a call from a child keeps the whole
			// tree. Unity applies DontDestroyOnLoad only to root objects and only warns for a
			// child.
			go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Func<GameObject> prefab;
		internal bool keep;
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) : this(name, true) {}

		internal GameObject(string name, bool live) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (live) {
				Engine.Register(this);
			}
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			activeSelf = value;
			if (value) {
				Engine.AwakeTree(this);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			Engine.Added(component);
			return component;
		}

		public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);

		/// <summary>The first active object of that name.</summary>
		public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name {
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	/// <summary>Awake, Start, Update and OnDestroy are found by name and called by the engine.</summary>
	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
	}

	public class Transform : Component, IEnumerable {
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent {
			get => parentTransform;
			set => SetParent(value, true);
		}

		public Transform root => parentTransform == null ? this : parentTransform.root;

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
		}

		static float Divide(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Vector3 TransformPoint(Vector3 point) {
			for (Transform t = this; t != null; t = t.parentTransform) {
				point = t.localRotation * Vector3.Scale(t.localScale, point) + t.localPosition;
			}
			return point;
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			if (parentTransform != null) {
				point = parentTransform.InverseTransformPoint(point);
			}
			point = Quaternion.Inverse(localRotation) * (point - localPosition);
			return new Vector3(Divide(point.x, localScale.x), Divide(point.y, localScale.y), Divide(point.z, localScale.z));
		}

		public Vector3 position {
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles {
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 localEulerAngles {
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value);
		}

		public void Rotate(Vector3 eulers) {
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		/// <summary>A direct child of that name, or null.</summary>
		public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name && !c.destroyed);

		public void SetAsFirstSibling() {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
				parentTransform.children.Insert(0, this);
			}
		}

		internal IEnumerable<Transform> Children => children;

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}
}
