using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Builds a level from its layout text asset, one item a line, with # starting a comment; x grows to the
/// right and y grows down:
///   Fold X Y Color [fixed]         Expand X Y Color Up|Right|Down|Left
///   NoColor X Y                    Wind X Y Up|Right|Down|Left
///   Rotate X Y Radius cw|ccw       AreaColor X Y Color AreaX AreaY AreaWidth AreaHeight
///   Connector X1 Y1 X2 Y2          (joins the blocks already placed at the two points)
/// </summary>
public class LevelLoader {

	/// <summary>
	/// Each item shows a little after the one before it.
	/// </summary>
	private const float SHOW_DELAY_STEP = 0.03f;

	public static void Load(Level level, string name) {
		TextAsset asset = Resources.Load<TextAsset>(name);
		bool hasAreaColorBlocks = false;
		float delay = 0;
		foreach (string rawLine in asset.text.Split('\n')) {
			string[] values = rawLine.Split('#')[0].Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			if (values.Length == 0) {
				continue;
			}
			Vector2 gridPoint = new Vector2(ParseInt(values[1]), ParseInt(values[2]));
			if (values[0] == "Connector") {
				GameObject connectorGameObject = (GameObject)GameObject.Instantiate(Resources.Load("Connector"));
				Connector connector = connectorGameObject.GetComponent<Connector>();
				connector.Init(level, level.BlocksAt(gridPoint)[0], level.BlocksAt(new Vector2(ParseInt(values[3]), ParseInt(values[4])))[0]);
				connector.OnShow(false, delay);
				level.connectors.Add(connector);
			} else {
				Block block = CreateBlock(level, values[0] + "Block");
				switch (values[0]) {
					case "Fold":
						((FoldBlock)block).Init(level, gridPoint, ParseColor(values[3]), values.Length > 4 && values[4] == "fixed");
						break;
					case "Expand":
						((ExpandBlock)block).Init(level, gridPoint, ParseColor(values[3]), ParseOrientation(values[4]));
						break;
					case "NoColor":
						block.Init(level, gridPoint, Block.Color.NoColor);
						break;
					case "Wind":
						((WindBlock)block).Init(level, gridPoint, ParseOrientation(values[3]));
						break;
					case "Rotate":
						((RotateBlock)block).Init(level, gridPoint, ParseInt(values[3]), values[4] == "cw");
						break;
					case "AreaColor":
						((AreaColorBlock)block).Init(level, gridPoint, ParseColor(values[3]),
							new Rect(ParseInt(values[4]), ParseInt(values[5]), ParseInt(values[6]), ParseInt(values[7])));
						hasAreaColorBlocks = true;
						break;
				}
				block.state = Block.State.Starting;
				level.blocks.Add(block);
				block.OnShow(false, delay);
			}
			delay += SHOW_DELAY_STEP;
		}
		level.hasAreaColorBlocks = hasAreaColorBlocks;
	}

	/// <summary>
	/// A block of that class from the level's cache, else a new one from the prefab of that name.
	/// </summary>
	public static Block CreateBlock(Level level, string className) {
		Block block = level.blockCache.Get(className);
		if (block != null) {
			block.gameObject.SetActive(true);
			return block;
		}
		GameObject blockGameObject = (GameObject)GameObject.Instantiate(Resources.Load(className));
		return blockGameObject.GetComponent<Block>();
	}

	private static int ParseInt(string value) {
		return int.Parse(value, CultureInfo.InvariantCulture);
	}

	private static Block.Color ParseColor(string value) {
		return (Block.Color)Enum.Parse(typeof(Block.Color), value);
	}

	private static Orientation ParseOrientation(string value) {
		return (Orientation)Enum.Parse(typeof(Orientation), value);
	}
}
