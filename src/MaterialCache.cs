/*
 * Builds every tinted material the game uses on first access to the shared instance and serves
 * them by string key. Each key made by AddCubeMaterial also gets a companion key ending in Side,
 * which is why callers can request a name plus Side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialCache {

	/// <summary>
	/// Filled by Init. GetMaterial indexes it directly, so an unknown key throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, Material> materials;

	public MaterialCache() {
	}

	private static MaterialCache sharedInstance = null;
	public static MaterialCache SharedInstance {
		get {
			// Created and filled once, on the first access.
			if (sharedInstance == null) {
				sharedInstance = new MaterialCache();
				sharedInstance.Init();
			}
			return sharedInstance;
		}
	}

	private void Init() {
		materials = new Dictionary<string, Material>();

		// create color dictionary
		Dictionary<Block.Color, Color> blockColorDictionary = new Dictionary<Block.Color, Color> {
			{ Block.Color.Red, new Color(0.89f, 0.3f, 0.35f) },
			{ Block.Color.Green, new Color(0.27f, 0.8f, 0.45f) },
			{ Block.Color.Blue, new Color(0.31f, 0.5f, 0.86f) },
			{ Block.Color.Yellow, new Color(0.9f, 0.74f, 0.36f) },
			{ Block.Color.Black, new Color(0.2f, 0.2f, 0.2f) },
			{ Block.Color.White, new Color(1, 1, 1) },
		};

		// create all colors for all color blocks (block color, fixed block color and network blocks)
		foreach (Block.Color color in Enum.GetValues(typeof(Block.Color))) {
			// NoColor has no entry in the color table and gets its own transparent material below.
			if (color == Block.Color.NoColor)
				continue;
			var colorValue = blockColorDictionary[color];
			// Produces keys such as BlockRed and BlockRedSide.
			AddCubeMaterial("Block" + color.ToString(), "BlockMaterial", colorValue);
			// fixed block material
			Material fixedBlockMaterial = new Material(Resources.Load<Material>("FixedBlockMaterial"));
			// Each channel is 0.25 darker, clamped at 0; for example, red (0.89, 0.3, 0.35)
			// becomes (0.64, 0.05, 0.1). Fixed block keys get no Side variant.
			fixedBlockMaterial.color = new Color(Mathf.Max(0, colorValue.r - 0.25f), Mathf.Max(0, colorValue.g - 0.25f), Mathf.Max(0, colorValue.b - 0.25f));
			materials["FixedBlock" + color.ToString()] = fixedBlockMaterial;
		}

		AddCubeMaterial("NoColorBlock", "BlockTransparentMaterial", new Color(0.42f, 0.42f, 0.42f, 0.5f));
		AddCubeMaterial("RotateBlock", "BlockMaterial", new Color(0.67f, 0.67f, 0.67f));
		AddCubeMaterial("WindBlock", "BlockMaterial", new Color(0.67f, 0.67f, 0.67f));

		AddCubeMaterial("AreaBlock", "BlockMaterial", new Color(0.16f, 0.16f, 0.16f));
		AddCubeMaterial("AreaBlack", "BlockTransparentMaterial", new Color(0.17f, 0.17f, 0.17f, 0.51f));
		AddCubeMaterial("AreaWhite", "BlockTransparentMaterial", new Color(1f, 1f, 1f, 0.51f));

		AddCubeMaterial("LevelBlock", "BlockMaterial", new Color(0.9f, 0.84f, 0.65f));
		AddCubeMaterial("LevelCompleteBlock", "BlockMaterial", new Color(0.87f, 0.67f, 0.32f));
	}

	private void AddCubeMaterial(string materialKey, string materialName, Color materialColor) {
		// Each entry is a new copy of the loaded asset, so setting its color leaves the asset and
		// the other keys unchanged.
		Material material = new Material(Resources.Load<Material>(materialName));
		material.color = materialColor;
		materials[materialKey] = material;

		AddCubeSideMaterial(materialKey, materialName, material);
	}

	private void AddCubeSideMaterial(string materialKey, string materialName, Material topMaterial) {
		Material material = new Material(Resources.Load<Material>(materialName));
		// Subtracts 0.1 per channel, clamped at 0, and keeps alpha; for example, LevelBlock (0.9,
		// 0.84, 0.65) gives (0.8, 0.74, 0.55).
		material.color = new Color(Mathf.Max(0, topMaterial.color.r - 0.1f), Mathf.Max(0, topMaterial.color.g - 0.1f), Mathf.Max(0, topMaterial.color.b - 0.1f), topMaterial.color.a);
		materials[materialKey + "Side"] = material;
	}

	public Material GetMaterial(string key) {
		return materials[key];
	}
}
