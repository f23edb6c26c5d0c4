// The host's helpers for building scene objects and prefabs, as a Unity scene file would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Build {
	public static GameObject Object(string name, Transform parent = null) {
		GameObject o = new GameObject(name);
		if (parent != null) {
			o.transform.SetParent(parent, false);
		}
		return o;
	}

	public static T Component<T>(string name, Transform parent = null) where T : Component {
		return Object(name, parent).AddComponent<T>();
	}

	/// <summary>A box of the given depth range, with a renderer holding a blank material.</summary>
	public static GameObject Box(string name, Transform parent = null, float front = 0.5f, float back = -0.5f) {
		GameObject o = Object(name, parent);
		Vector3[] vertices = new Vector3[8];
		for (int i = 0; i < 8; i++) {
			vertices[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? back : front);
		}
		o.AddComponent<MeshFilter>().mesh = new Mesh { vertices = vertices };
		Renderer(o, "BlockMaterial");
		return o;
	}

	public static MeshRenderer Renderer(GameObject o, string material) {
		MeshRenderer renderer = o.AddComponent<MeshRenderer>();
		renderer.material = new Material(Resources.Load<Material>(material));
		return renderer;
	}

	public static Image Image(string name, Transform parent, float alpha = 1, string sprite = null) {
		Image image = Component<Image>(name, parent);
		image.color = new Color(1, 1, 1, alpha);
		image.sprite = sprite == null ? null : Resources.Load<Sprite>(sprite);
		return image;
	}

	public static Text Text(string name, Transform parent, float alpha = 1, string translationKey = null) {
		Text text = Component<Text>(name, parent);
		text.color = new Color(1, 1, 1, alpha);
		if (translationKey != null) {
			text.gameObject.AddComponent<TextTranslation>().translationKey = translationKey;
		}
		return text;
	}

	/// <summary>A button with its image and, when a key is given, a translated label.</summary>
	public static Button Button(string name, Transform parent, Action onClick, string labelKey = null) {
		Button button = Image(name, parent, 1, name + "Button").gameObject.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		if (labelKey != null) {
			Text("Label", button.transform, 1, labelKey);
		}
		return button;
	}

	/// <summary>An overlay canvas, hidden and letting taps through until the game shows it.</summary>
	public static Transform Overlay(string name, Transform parent) {
		GameObject o = Object(name, parent);
		o.AddComponent<Canvas>();
		CanvasGroup group = o.AddComponent<CanvasGroup>();
		group.alpha = 0;
		group.blocksRaycasts = false;
		return o.transform;
	}

	public static Camera Camera() {
		return Component<Camera>("Main Camera");
	}

	/// <summary>A board seen from above: grid x to the right and grid y down the screen.</summary>
	public static Level Level(string name, Vector3 position, Transform parent = null) {
		Level level = Component<Level>(name, parent);
		level.transform.localPosition = position;
		level.transform.localRotation = Quaternion.Euler(-90, 0, 0);
		level.defaultScaleVector = Vector3.one;
		return level;
	}
}
