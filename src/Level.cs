/*
 * Holds the board of one level: its blocks and connectors, its state, bounds and audio, and
 * decides win and loss. Init must run first. It creates the lists and finds the scene audio
 * source; a playable level also gets a LevelStateManager and starts in Starting, and any other
 * level starts Paused. Update waits in Starting until no block is still Starting, then sets Normal
 * and calls LinkBlocks. LinkBlocks relinks neighbours, counts fold-block colours and sets GameWon
 * or GameLost through SetState, which plays the matching clip and reports every change to the
 * callback given to Init.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class Level : AnimatedBehaviour
{
	public enum State
	{
		Starting,
		Normal,
		Rotating,
		Paused,
		GameWon,
		GameLost
	}

	public enum GameLossReason
	{
		None,
		TooManyLost,
		OutsideSafeArea
	}

	public delegate void OnStateChanged(State state, GameLossReason gameLossReason);

	public Vector3 defaultScaleVector;
	public List<Block> blocks;
	public List<Connector> connectors;
	public LevelStateManager stateManager;
	public BlockCache blockCache;
	public bool playable;
	public State state = State.Starting;
	private const float SHAKE_DISTANCE = 0.05f;
	private bool shaking;
	private OnStateChanged onStateChanged;
	public int width;
	public int height;
	public bool hasAreaColorBlocks;
	private SceneAudioSource audioSource;
	
	public void CreateCollision(Block block1, Block block2)
	{
		// A shake already running is not restarted; the last step of the sequence clears the flag.
		// Sound and effect still play on every collision.
		if (!shaking)
		{
			shaking = true;
			// The inner steps nudge by (-0.05,-0.05) and back by (+0.05,+0.05), 0.07 s each, so
			// each pass returns the board to where it started.
			Run(new SequenceAnimation(transform, new GenericAnimation[] {
				new SequenceAnimation(transform, true, 2, new GenericAnimation[] {
					new TranslateLocalByAnimation(transform, 0.07f, new Vector2(-SHAKE_DISTANCE, -SHAKE_DISTANCE)),
					new TranslateLocalByAnimation(transform, 0.07f, new Vector2(SHAKE_DISTANCE, SHAKE_DISTANCE))
				}),
				new BlockAnimation(() =>
				{
					shaking = false;
				})
		}));
		}
		PlayAudioClip("Collision");
		// The effect is placed at the world midpoint of the two blocks and keeps that position
		// when parented. It is then turned with the same x/z angle rule as Connector and destroyed
		// after 1 s.
		GameObject blockCollisionGameObject = (GameObject) GameObject.Instantiate(Resources.Load("BlockCollision"), (block1.transform.position + block2.transform.position) / 2.0f, Quaternion.identity);
		blockCollisionGameObject.transform.SetParent(transform, true);
		Vector2 diff = new Vector2(block2.transform.localPosition.x - block1.transform.localPosition.x, block2.transform.localPosition.z - block1.transform.localPosition.z);
		blockCollisionGameObject.transform.localRotation = Quaternion.Euler(0.0f, (float) System.Math.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90.0f, 90.0f);
		Run(new SequenceAnimation(new GenericAnimation[] {
			new DelayAnimation(1.0f),
			new BlockAnimation(() =>
			{
				GameObject.Destroy(blockCollisionGameObject);
			})
		}));
	}
	
	public void Init(bool playable, OnStateChanged onStateChanged)
	{
		this.playable = playable;
		this.onStateChanged = onStateChanged;
		// Audio is optional: if no object named AudioSource exists, PlayAudioClip does nothing
		// until SetAudioSource supplies one.
		GameObject audioSourceGameObject = GameObject.Find("AudioSource");
		if (audioSourceGameObject != null)
		{
			audioSource = audioSourceGameObject.GetComponent<SceneAudioSource>();
		}
		blocks = new List<Block>();
		connectors = new List<Connector>();
		if (playable)
		{
			stateManager = new LevelStateManager();
			stateManager.Init(this);
			state = State.Starting;
		}
		else
		{
			state = State.Paused;
		}
		blockCache = new BlockCache();
		blockCache.Init();
	}

	/// <summary>
	/// Bounds are inclusive grid limits: x from -4 to 19 and y from -2 to 10 are inside, while x =
	/// 20 or y = -3 is outside.
	/// </summary>
	public const int BOUNDS_MIN_X = -4;
	public const int BOUNDS_MIN_Y = -2;
	public const int BOUNDS_MAX_X = 19;
	public const int BOUNDS_MAX_Y = 10;

	public void SetState(State state, GameLossReason gameLossReason)
	{
		this.state = state;
		switch (state)
		{
			case State.GameWon:
				PlayAudioClip("LevelComplete");
				break;
			case State.GameLost:
				PlayAudioClip("LevelFail");
				break;
		}
		
		if (onStateChanged != null)
		{
			onStateChanged(state, gameLossReason);
		}
	}

	public void SetState(State state)
	{
		SetState(state, GameLossReason.None);
	}

	public void SetAudioSource(SceneAudioSource audioSource)
	{
		this.audioSource = audioSource;
	}

	public void LinkBlocks()
	{		
		// Every colour starts at 0 so later lookups can read any key.
		Dictionary<Block.Color, int> colors = new Dictionary<Block.Color, int>();
		foreach (Block.Color color in System.Enum.GetValues(typeof(Block.Color)))
		{
			colors[color] = 0;
		}
		
		List<WindBlock> windBlocks = new List<WindBlock>();
		
		List<RotateBlock> rotateBlocks = new List<RotateBlock>();
		
		
		bool allBlocksNormal = true;

		for (int i = 0; i < blocks.Count; ++i)
		{
			Block block = blocks[i];
			if (allBlocksNormal && block.state != Block.State.Normal)
			{
				allBlocksNormal = false;
			}
			// A block outside the bounds sets GameLost at once and stops the scan, so blocks after
			// it are neither linked nor counted.
			if (BlockIsOutsideSafeArea(block))
			{
				break;
			}
			LinkNearBlocks(block);
			// Only FoldBlocks add to the colour counts. NoColorBlocks run their own check, and
			// wind and rotate blocks are gathered for the checks below.
			if (block is FoldBlock)
			{
				colors[block.color]++;
			} else if (block is NoColorBlock)
			{
				NoColorBlock noColorBlock = (NoColorBlock) block;
				noColorBlock.CheckNoColor();
			}
			else if (block is WindBlock)
			{
				windBlocks.Add((WindBlock) block);
			}
			else if (block is RotateBlock)
			{
				rotateBlocks.Add((RotateBlock) block);
			}
		}
		
		bool canMove = false;
		foreach (WindBlock windBlock in windBlocks)
		{
			// CheckBlocksToMove is the left operand, so it runs for every wind block even after
			// canMove is already true.
			if (windBlock.CheckBlocksToMove() && !canMove)
			{
				canMove = true;
			}
		}
		
		bool blocksAreMoving = false;
		
		foreach (Block block in blocks)
		{
			// The board counts as busy if any block is not Normal, or if any block other than a
			// RotateBlock can still be tapped.
			if (block.state != Block.State.Normal || (block.CanTap() && !(block is RotateBlock)))
			{
				blocksAreMoving = true;
				break;
			}
		}
		
		

		int losers = 0;
		
		// Win checks run only while the level is Normal and the board is at rest.
		if (state == State.Normal && allBlocksNormal && !blocksAreMoving)
		{
			int blackBlocksInGroup = 0;

			// With area-colour blocks, the level is won only when no non-black colour has a fold
			// block left and black has at most one. One black alone wins; two blacks add one
			// loser.
			if (hasAreaColorBlocks)
			{
				bool somethingHappened = true;

				foreach (Block.Color color in colors.Keys)
				{
					int quantity = colors[color];
					if ((color == Block.Color.Black && quantity > 1) || (color != Block.Color.Black && quantity > 0))
					{
						somethingHappened = false;
					}
				}

				if (somethingHappened)
				{
					SetState(State.GameWon);
				}
				else
				{
					losers++;
				}
			}
			else
			{
				// Each colour with at least one fold block counts once.
				foreach (Block.Color color in colors.Keys)
				{
					if (colors[color] > 0)
					{
						blackBlocksInGroup++;
					}
				}
				
				// Every other block except wind and rotate blocks is a loser; e.g. 6 blocks, fold
				// blocks in 2 colours and 1 wind block give 6 - 2 - 1 - 0 = 3.
				losers = blocks.Count - blackBlocksInGroup - windBlocks.Count - rotateBlocks.Count;
				if (losers == 0)
				{
					SetState(State.GameWon);
				}
			}
		}

		if (playable)
		{
			// A loss is declared only for a playable level that has ended or has nothing left to
			// happen: nothing busy, no wind block able to push and no rotate blocks. Each path
			// that sets GameWon above leaves losers at 0, so a win is never turned into a loss
			// here.
			if (state == State.GameLost || state == State.GameWon || (!blocksAreMoving && !canMove && rotateBlocks.Count == 0))
			{
				if (losers > 0)
				{
					SetState(State.GameLost, GameLossReason.TooManyLost);
				}
			}
		}
	}
	
	public void LinkNearBlocks(Block block)
	{
		block.linkedBlocks.Clear();
		foreach (Block tmpBlock in blocks)
		{
			// Links reach blocks at most one grid unit away, so side neighbours link and diagonals
			// (about 1.41) do not. The list was cleared first so old links go.
			if (block != tmpBlock && Vector2.Distance(block.gridPoint, tmpBlock.gridPoint) <= 1.0f)
			{
				block.Link(tmpBlock);
			}
		}
	}
	
	public List<Block> BlocksAt(Vector2 gridPoint)
	{
		List<Block> blocksAtPosition = new List<Block>();
		
		foreach (Block block in blocks)
		{
			if (block.gridPoint == gridPoint)
			{
				blocksAtPosition.Add(block);
			}
			else if (block is ExpandBlock && block.state != Block.State.MovingWithFan)
			{
				ExpandBlock expandBlock = (ExpandBlock) block;
				if (expandBlock.state == Block.State.Expanding || expandBlock.state == Block.State.ExpandingLauncher)
				{
					if (expandBlock.gridPoint + new Vector2(expandBlock.expandDirection.x, - expandBlock.expandDirection.z) == gridPoint)
					{
						blocksAtPosition.Add(block);
					}
				}
			}
			else if (block.state == Block.State.MovingWithFan)
			{
				// A block moving with a fan also occupies the next cell along any of its source
				// wind directions; e.g. a block at (3,4) with windDirection (1,0,0) also answers
				// for (4,4).
				foreach (WindBlock windBlock in block.sourceWindBlocks)
				{
					if (block.gridPoint + new Vector2(windBlock.windDirection.x, -windBlock.windDirection.z) == gridPoint)
					{
						blocksAtPosition.Add(block);
						break;
					}
				}
			}
		}
		
		return blocksAtPosition;
	}

	public bool HasBlockWithState(Vector2 position, Block.State blockState)
	{
		List<Block> blocksAtPosition = BlocksAt(position);
		if (blocksAtPosition.Count == 0)
		{
			return false;
		}
		// Only the first block found, in blocks-list order, is checked.
		return blocksAtPosition[0].state == blockState;
	}

	public bool BlockIsOutsideSafeArea(Block block)
	{
		// A non-playable level never loses by leaving the bounds.
		if (!playable)
		{
			return false;
		}
		if (block.gridPoint.x < BOUNDS_MIN_X || block.gridPoint.x > BOUNDS_MAX_X || block.gridPoint.y < BOUNDS_MIN_Y || block.gridPoint.y > BOUNDS_MAX_Y)
		{
			SetState(State.GameLost, GameLossReason.OutsideSafeArea);
			return true;
		}
		return false;
	}
	
	public void ReplaceBlock(Block oldBlock, Block newBlock)
	{
		// The new block takes over every link of the old one, and each neighbour swaps the old
		// block for the new one in its own list.
		foreach (Block linkedBlock in oldBlock.linkedBlocks)
		{
			newBlock.linkedBlocks.Add(linkedBlock);
			linkedBlock.linkedBlocks.Remove(oldBlock);
			linkedBlock.linkedBlocks.Add(newBlock);
		}
		
		// Connectors touching the old block are dropped; Drop animates each one away and takes it
		// out of the list itself.
		foreach (Connector connector in connectors)
		{
			if (connector.block1 == oldBlock)
			{
				connector.Drop();
			} else if (connector.block2 == oldBlock)
			{
				connector.Drop();
			}
		}
		oldBlock.OnRemove(false);
		blocks.Add(newBlock);
	}
	
	public void ClearBlocks(bool onUndo)
	{
		// The loop ends only when each OnRemove call takes its block out of blocks.
		while (blocks.Count > 0)
		{
			blocks[0].OnRemove(onUndo);
		}
	}
	
	public bool AllBlocksNormal()
	{
		foreach (Block block in blocks)
		{
			if (block.state != Block.State.Normal)
			{
				return false;
			}
		}
		return true;
	}

    public void ClearConnectors()
    {
        // Connector objects are destroyed directly without the drop animation, then the list is
        // emptied in one step.
        for (int i = 0; i < connectors.Count; ++i)
        {
            connectors[i].OnRemove();
		}
		connectors.Clear();
	}

	public void PlayAudioClip(string audioClipName)
	{
		if (audioSource != null)
		{
			audioSource.Play(audioClipName);
		}
	}

	protected override void Update()
	{
		base.Update();
		switch (state)
		{
			case State.Starting:
				// Waits while any block is still Starting.
				foreach (Block block in blocks)
				{
					if (block.state == Block.State.Starting)
					{
						return;
					}
				}
				// The state is set to Normal before LinkBlocks because its win checks only run in
				// Normal.
				SetState(State.Normal);
				LinkBlocks();
				break;
		}
	}
}
