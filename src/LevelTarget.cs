using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The target blocks beside the board, one for each colour that a won level leaves: a single black one
/// when the level has area colour blocks, else one per colour of its coloured blocks. It stays outside
/// the level, so clearing the level keeps it.
/// </summary>
public class LevelTarget : MonoBehaviour {
	public List<Block> targetBlocks = new List<Block>();

	public void Init(Level level) {
		foreach (Block targetBlock in targetBlocks) {
			if (targetBlock != null) {
				Destroy(targetBlock.gameObject);
			}
		}
		targetBlocks = new List<Block>();
		foreach (Block.Color color in Enum.GetValues(typeof(Block.Color))) {
			bool needed = level.hasAreaColorBlocks ? color == Block.Color.Black : level.blocks.Exists(block => block.color == color && color != Block.Color.NoColor);
			if (!needed) {
				continue;
			}
			GameObject targetGameObject = (GameObject)Instantiate(Resources.Load("FoldBlock"));
			FoldBlock targetBlock = targetGameObject.GetComponent<FoldBlock>();
			targetBlock.Init(level, Vector2.zero, color, false);
			// In a column right of the board's bounds, one row per target.
			targetBlock.transform.SetParent(transform, false);
			targetBlock.transform.localPosition = Block.CalculateRealPosition(new Vector2(Level.BOUNDS_MAX_X + 2, targetBlocks.Count * 2));
			targetBlock.OnShow(false, 0.5f + targetBlocks.Count * 0.1f);
			targetBlocks.Add(targetBlock);
		}
	}

	public void Hide() {
		foreach (Block targetBlock in targetBlocks) {
			if (targetBlock != null) {
				targetBlock.Run(new ScaleAnimation(targetBlock.transform, 0.3f, 0f));
			}
		}
	}
}
