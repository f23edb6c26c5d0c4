// The prefabs that the game loads by name, with the components and children its code looks up.
using System;
using UnityEngine;

/// <summary>
/// Each factory is registered by name with Engine and builds a fresh object on each call. The names
/// must match what the game asks for: LevelLoader loads the layout word plus "Block", so "Fold" in
/// a layout becomes the prefab "FoldBlock".
/// </summary>
public static class Prefabs {
	public static void Register() {
		Block<FoldBlock>("FoldBlock");
		Engine.RegisterPrefab("ExpandBlock", () => {
			// Its front vertices stand at z 0, the ones the expand collapse pulls back.
			GameObject o = Build.Box("ExpandBlock", null, 0, -1);
			o.AddComponent<ExpandBlock>();
			return o;
		});
		Block<NoColorBlock>("NoColorBlock");
		Block<RotateBlock>("RotateBlock");
		Engine.RegisterPrefab("WindBlock", () => {
			GameObject o = Build.Box("WindBlock");
			Build.Object("Helix", o.transform);
			o.AddComponent<WindBlock>();
			return o;
		});
		Engine.RegisterPrefab("AreaColorBlock", () => {
			GameObject o = Build.Box("AreaColorBlock");
			// The area is a second box, made a child of the block so that it moves with it, and
			// handed to the component.
			o.AddComponent<AreaColorBlock>().areaTransform = Build.Box("Area", o.transform).transform;
			return o;
		});
		Engine.RegisterPrefab("Connector", () => {
			GameObject o = Build.Box("Connector");
			// Thinned on y and z so that the joint reads as a bar along x between two blocks.
			o.transform.localScale = new Vector3(1, 0.2f, 0.2f);
			o.AddComponent<Connector>();
			return o;
		});
		foreach (string name in new[] { "TappableIndicator", "RotateTappableIndicator", "AreaTappableIndicator" }) {
			// Each pass of a foreach has its own name variable, so each factory builds a box with
			// its own name, not the last one in the list.
			Engine.RegisterPrefab(name, () => {
				GameObject o = Build.Box(name);
				o.AddComponent<TappableIndicator>();
				return o;
			});
		}
		foreach (string name in new[] { "FixedBlock", "BlockCollision", "Wind1", "Wind2", "RotateArea" }) {
			Engine.RegisterPrefab(name, () => Build.Box(name));
		}
		Engine.RegisterPrefab("NoColorLinkIndicator", () => {
			GameObject o = Build.Box("NoColorLinkIndicator");
			o.AddComponent<NoColorLink>();
			return o;
		});
		Engine.RegisterPrefab("WorldIndicator", () => Build.Image("WorldIndicator", null, 1, "WorldIndicator").gameObject);
		Engine.RegisterPrefab("WorldUI", () => {
			Level level = Build.Level("WorldUI", Vector3.zero);
			// Level turns its object by -90 about x; this one is set back to no rotation, so the
			// title and play button positions below are taken unrotated.
			level.transform.localRotation = Quaternion.identity;
			TextMesh title = Build.Component<TextMesh>("Title", level.transform);
			title.transform.localPosition = new Vector3(12, 0, -4);
			// The title and the play button both start fully transparent.
			title.color = new Color(1, 1, 1, 0);
			GameObject playButton = Build.Box("PlayButton", level.transform);
			playButton.transform.localPosition = new Vector3(12, 0, -12);
			playButton.GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 0));
			return level.gameObject;
		});
		Engine.RegisterPrefab("LevelBlock", () => {
			GameObject o = Build.Box("LevelBlock");
			Build.Component<TextMesh>("Text", o.transform);
			Build.Box("ExtraBlock", o.transform);
			return o;
		});
	}

	/// <summary>
	/// Registers a prefab whose object is a plain box carrying component T, under a name that is
	/// both the prefab's and the object's name.
	/// </summary>
	private static void Block<T>(string name) where T : Block {
		Engine.RegisterPrefab(name, () => {
			GameObject o = Build.Box(name);
			o.AddComponent<T>();
			return o;
		});
	}
}
