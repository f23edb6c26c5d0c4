// Stand-in for the Unity engine: the player loop (Awake, Start, Update, destroys, scene loads) and the
// static services the game's scripts call. The host registers scenes and prefabs and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public static class Engine {
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> toDestroy = new List<Object>();
		private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		private static int building;
		private static string nextScene;

		/// <summary>The folder that Resources.Load reads text assets from.</summary>
		public static string resourcesPath;
		public static string sceneName { get; private set; }
		public static bool quitRequested { get; internal set; }

		public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		public static void RegisterPrefab(string name, Func<GameObject> build) {
			GameObject template = new GameObject(name, false);
			template.prefab = build;
			prefabs[name] = template;
		}

		/// <summary>Drops every object and pending request, for a fresh boot.</summary>
		public static void Reset() {
			foreach (GameObject o in objects) {
				o.destroyed = true;
				o.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			behaviours.Clear();
			toDestroy.Clear();
			pendingAwake.Clear();
			nextScene = null;
			quitRequested = false;
			Input.Reset();
		}

		internal static GameObject Prefab(string name) => prefabs.TryGetValue(name, out GameObject p) ? p : null;

		internal static void Register(GameObject o) => objects.Add(o);

		internal static void Added(Component component) {
			if (component is MonoBehaviour behaviour) {
				behaviours.Add(behaviour);
				if (building > 0) {
					pendingAwake.Add(behaviour);
				} else if (behaviour.gameObject.activeInHierarchy) {
					Awake(behaviour);
				}
			}
		}

		private static void Awake(MonoBehaviour behaviour) {
			if (!behaviour.awoken && !behaviour.destroyed) {
				behaviour.awoken = true;
				Send(behaviour, "Awake");
			}
		}

		internal static void AwakeTree(GameObject o) {
			if (building > 0 || !o.activeInHierarchy) {
				return;
			}
			foreach (MonoBehaviour behaviour in o.components.OfType<MonoBehaviour>().ToList()) {
				Awake(behaviour);
			}
			foreach (Transform child in o.transform.Children.ToList()) {
				AwakeTree(child.gameObject);
			}
		}

		/// <summary>Runs a build; the Awakes of what it adds come after it, with every field set.</summary>
		private static T Build<T>(Func<T> build) {
			building++;
			T result;
			try {
				result = build();
			} finally {
				building--;
			}
			if (building == 0) {
				List<MonoBehaviour> awakes = pendingAwake.ToList();
				pendingAwake.Clear();
				foreach (MonoBehaviour behaviour in awakes) {
					if (behaviour.gameObject.activeInHierarchy) {
						Awake(behaviour);
					}
				}
			}
			return result;
		}

		internal static GameObject Instantiate(GameObject prefab, Action<Transform> place) {
			if (prefab == null || prefab.prefab == null) {
				// This stub throws for any object not registered as a prefab. Unity can clone any
				// object, including ones already in the scene.
				throw new ArgumentException("only prefabs loaded from Resources can be instantiated");
			}
			return Build(() => {
				GameObject o = prefab.prefab();
				o.name = prefab.name;
				place?.Invoke(o.transform);
				return o;
			});
		}

		internal static void Destroy(Object obj) {
			if (!ReferenceEquals(obj, null) && !toDestroy.Contains(obj)) {
				toDestroy.Add(obj);
			}
		}

		private static void DestroyNow(Object obj) {
			if (obj.destroyed) {
				return;
			}
			if (obj is GameObject o) {
				foreach (Transform child in o.transform.Children.ToList()) {
					DestroyNow(child.gameObject);
				}
				o.transform.SetParent(null, false);
				foreach (Component c in o.components.ToList()) {
					MarkDestroyed(c);
				}
				o.destroyed = true;
				objects.Remove(o);
			} else if (obj is Component c) {
				MarkDestroyed(c);
				c.gameObject.components.Remove(c);
			}
		}

		/// <summary>An awoken behaviour hears OnDestroy before it is marked destroyed.</summary>
		private static void MarkDestroyed(Component c) {
			if (c is MonoBehaviour b && b.awoken) {
				Send(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		internal static void LoadSceneLater(string name) => nextScene = name;

		/// <summary>Every root object not kept by DontDestroyOnLoad goes; then the scene is built.</summary>
		public static void LoadScene(string name) {
			foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) {
				DestroyNow(o);
			}
			behaviours.RemoveAll(b => b.destroyed);
			sceneName = name;
			Build(() => {
				scenes[name]();
				return 0;
			});
		}

		/// <summary>One frame: Starts, Updates, then destroys, then a pending scene load.</summary>
		public static void Frame() {
			// Each frame here sends only Start and Update. OnEnable, OnDisable, LateUpdate,
			// FixedUpdate and coroutines never run, unlike Unity, which runs them all.
			Input.NextFrame();
			List<MonoBehaviour> frame = behaviours.ToList();
			foreach (MonoBehaviour behaviour in frame) {
				if (Runs(behaviour) && !behaviour.started) {
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in frame) {
				if (Runs(behaviour) && behaviour.started) {
					Send(behaviour, "Update");
				}
			}
			foreach (Object obj in toDestroy.ToList()) {
				DestroyNow(obj);
			}
			toDestroy.Clear();
			behaviours.RemoveAll(b => b.destroyed);
			if (nextScene != null) {
				string name = nextScene;
				nextScene = null;
				LoadScene(name);
			}
		}

		private static bool Runs(MonoBehaviour behaviour) =>
			!behaviour.destroyed && behaviour.enabled && behaviour.awoken && behaviour.gameObject.activeInHierarchy;

		private static void Send(MonoBehaviour behaviour, string message) {
			Type type = behaviour.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method)) {
				for (Type t = type; t != null && method == null; t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[(type, message)] = method;
			}
			if (method == null) {
				return;
			}
			try {
				method.Invoke(behaviour, null);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	namespace SceneManagement {
		public static class SceneManager {
			/// <summary>The scene is built at the end of the frame.</summary>
			public static void LoadScene(string sceneName) => Engine.LoadSceneLater(sceneName);
		}
	}

	public static class Resources {
		/// <summary>A registered prefab, else a text asset of that name.</summary>
		public static Object Load(string path) => (Object)Engine.Prefab(path) ?? LoadText(path);

		/// <summary>Art and sound are blank placeholders of that name; none ships.</summary>
		public static T Load<T>(string path) where T : Object {
			if (typeof(T) == typeof(GameObject)) {
				return Engine.Prefab(path) as T;
			}
			if (typeof(T) == typeof(TextAsset)) {
				return LoadText(path) as T;
			}
			// For every other type this stub returns a new blank object for any path, even one
			// with no asset. Unity returns null when nothing is found.
			T placeholder = (T)Activator.CreateInstance(typeof(T), true);
			placeholder.name = Path.GetFileName(path);
			return placeholder;
		}

		private static TextAsset LoadText(string path) {
			string folder = Path.Combine(Engine.resourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(folder)) {
				return null;
			}
			string file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	public static class Time {
		/// <summary>
		/// This stub uses a fixed step of one sixtieth of a second unless the host sets another
		/// value. Unity measures the real time between frames.
		/// </summary>
		public static float deltaTime { get; set; } = 1f / 60f;
	}

	public static class Application {
		/// <summary>
		/// This stub paces nothing by this value, unlike Unity.
		/// </summary>
		public static int targetFrameRate;
		public static string persistentDataPath { get; set; }

		/// <summary>
		/// This stub only raises a flag for the host to read, where Unity closes the application.
		/// </summary>
		public static void Quit() => Engine.quitRequested = true;
	}

	public static class Screen {
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class Debug {
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public static class Random {
		private static readonly System.Random random = new System.Random();

		/// <summary>The maximum is excluded.</summary>
		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
		/// <summary>
		/// This stub never returns max, since NextDouble stays below 1. Unity's float Range
		/// includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The host presses, moves and releases the left mouse button between frames.</summary>
	public static class Input {
		private static readonly List<Touch> touches = new List<Touch>();
		private static bool pressed, wasPressed, nextPressed;
		private static Vector3 nextPosition;

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Nothing in this stub ever adds a touch, so this is always 0. Unity reports the fingers
		/// currently on the screen.
		/// </summary>
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButtonDown(int button) => button == 0 && pressed && !wasPressed;
		public static bool GetMouseButton(int button) => button == 0 && pressed;
		public static bool GetMouseButtonUp(int button) => button == 0 && !pressed && wasPressed;

		/// <summary>The mouse as the next frame sees it.</summary>
		public static void SetMouse(float x, float y, bool down) {
			nextPosition = new Vector3(x, y, 0);
			nextPressed = down;
		}

		internal static void NextFrame() {
			wasPressed = pressed;
			pressed = nextPressed;
			mousePosition = nextPosition;
		}

		internal static void Reset() {
			pressed = wasPressed = nextPressed = false;
		}
	}
}
