using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The undo history of a playable level. SaveState, called before each move, keeps a hidden copy of
/// every block and connector; RevertToSavedState puts the last copies back in place of the live ones.
/// </summary>
public class LevelStateManager {

	private class LevelState {
		public List<Block> blocks = new List<Block>();
		public List<Connector> connectors = new List<Connector>();
	}

	private Level level;
	private List<LevelState> states;
	/// <summary>
	/// Each live block and its copy in the snapshot being saved.
	/// </summary>
	private Dictionary<Block, Block> savedBlocks;

	public void Init(Level level) {
		this.level = level;
		states = new List<LevelState>();
		savedBlocks = new Dictionary<Block, Block>();
	}

	public void SaveState() {
		LevelState levelState = new LevelState();
		savedBlocks = new Dictionary<Block, Block>();
		foreach (Block block in level.blocks) {
			Block savedBlock = CreateSavedBlock(block);
			savedBlocks[block] = savedBlock;
			levelState.blocks.Add(savedBlock);
		}
		// Copied once every block has its copy, so the links can point at copies.
		foreach (Block block in level.blocks) {
			block.CopyTo(savedBlocks[block]);
			block.SaveTo(savedBlocks[block]);
		}
		// A connector already dropping is on its way out and is not kept.
		foreach (Connector connector in level.connectors) {
			if (connector.state != Connector.State.Normal) {
				continue;
			}
			GameObject connectorGameObject = (GameObject)GameObject.Instantiate(Resources.Load("Connector"));
			Connector savedConnector = connectorGameObject.GetComponent<Connector>();
			savedConnector.Init(level, GetSavedBlock(connector.block1), GetSavedBlock(connector.block2));
			connector.CopyTo(savedConnector);
			connectorGameObject.SetActive(false);
			levelState.connectors.Add(savedConnector);
		}
		states.Add(levelState);
	}

	/// <summary>
	/// A hidden block of the same class, set up with the same values.
	/// </summary>
	private Block CreateSavedBlock(Block block) {
		Block savedBlock = LevelLoader.CreateBlock(level, block.GetType().Name);
		if (block is FoldBlock) {
			((FoldBlock)savedBlock).Init(level, block.gridPoint, block.color, ((FoldBlock)block).isFixed);
		} else if (block is ExpandBlock) {
			((ExpandBlock)savedBlock).Init(level, block.gridPoint, block.color, ((ExpandBlock)block).expandOrientation);
		} else if (block is WindBlock) {
			((WindBlock)savedBlock).Init(level, block.gridPoint, ((WindBlock)block).windOrientation);
		} else if (block is RotateBlock) {
			((RotateBlock)savedBlock).Init(level, block.gridPoint, ((RotateBlock)block).radius, ((RotateBlock)block).clockwise);
		} else if (block is AreaColorBlock) {
			// The block keeps its area relative to itself; Init takes it on the grid.
			Rect area = ((AreaColorBlock)block).area;
			((AreaColorBlock)savedBlock).Init(level, block.gridPoint, block.color, new Rect(block.gridPoint + area.position, area.size));
		} else {
			savedBlock.Init(level, block.gridPoint, block.color);
		}
		savedBlock.gameObject.SetActive(false);
		return savedBlock;
	}

	/// <summary>
	/// The copy of a live block in the snapshot being saved, or null.
	/// </summary>
	public Block GetSavedBlock(Block block) {
		return savedBlocks.ContainsKey(block) ? savedBlocks[block] : null;
	}

	/// <summary>
	/// Fills the list with the copies of the blocks in the other; blocks with no copy are left out.
	/// </summary>
	public void CopyBlockListState(List<Block> from, List<Block> to) {
		foreach (Block block in from) {
			Block savedBlock = GetSavedBlock(block);
			if (savedBlock != null) {
				to.Add(savedBlock);
			}
		}
	}

	public bool CanRevert() {
		return states.Count > 0;
	}

	public void RevertToSavedState() {
		LevelState levelState = states[states.Count - 1];
		states.RemoveAt(states.Count - 1);
		level.ClearConnectors();
		level.ClearBlocks(true);
		foreach (Block block in levelState.blocks) {
			block.gameObject.SetActive(true);
			level.blocks.Add(block);
		}
		// Shown once all are back, since some look at their neighbours.
		foreach (Block block in levelState.blocks) {
			block.OnShow(true);
		}
		foreach (Connector connector in levelState.connectors) {
			connector.gameObject.SetActive(true);
			level.connectors.Add(connector);
			connector.OnShow(true);
		}
		level.LinkBlocks();
	}
}
