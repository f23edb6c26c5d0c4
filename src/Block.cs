/*
 * Base class for grid blocks. Init places a block at its grid point, gives it a two-slot cube
 * material and empty link lists, and records its scale. OnShow animates the block in, and OnRemove
 * unlinks it and returns it to the level's pool. BlocksAreConnected treats two blocks as joined
 * either by same-color adjacency of fold and expand blocks or by a Normal connector.
 * CheckBlocksToMove walks those joins to gather the blocks a fold carries along. Tap feedback uses
 * a child named TappableIndicator, which the tappable methods find by that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public abstract class Block : AnimatedBehaviour
{
	public enum Color
    {
        Red,
        Green,
        Blue,
		Yellow,
		Black,
		White,
		/// <summary>
		/// NoColor blocks are skipped by area recoloring and shrink away at level end.
		/// </summary>
		NoColor
    };

	public enum State
	{
		Normal,
		Starting,
		Folding,
		MovingWithFold,
		MovingWithFan,
		Folded,
		Expanding,
		ExpandingLauncher,
		ChangingColor,
		Disappearing,
		Rotating
	}

	public const float POSITION_Y = .1f;
	public Level level;
	public List<Block> linkedBlocks;
	public List<Block> sourceWindBlocks;
	public Vector2 gridPoint;
	public Color color;
	public State state;
	protected Vector3 tappableDirection;
	/// <summary>
	/// Scale recorded at the end of Init. OnShow grows the block back to it, so subclasses set
	/// their scale before calling base.Init.
	/// </summary>
	protected Vector3 originalScale;

	protected Block()
	{}
	
	public virtual void Init(Level level, Vector2 gridPoint, Color color)
	{
		this.level = level;
		this.gridPoint = gridPoint;
		this.color = color;

		transform.localPosition = CalculateRealPosition(gridPoint, POSITION_Y);
		
		SetMaterial();
		
		linkedBlocks = new List<Block>();
		sourceWindBlocks = new List<Block>();

		// worldPositionStays false keeps the grid-based local position under the level.
		transform.SetParent(level.transform, false);
		
		originalScale = transform.localScale;
	}

	protected virtual void SetMaterial()
    {
        SetCubeMaterial(transform, "Block" + color);
    }
	
	protected void SetCubeMaterial(Transform transform, String materialKey)
    {
        // Replaces the whole material array: slot 0 uses the key and slot 1 uses the key with
        // "Side" appended.
        transform.GetComponent<MeshRenderer>().materials = new Material[]{ MaterialCache.SharedInstance.GetMaterial(materialKey),
			MaterialCache.SharedInstance.GetMaterial(materialKey + "Side") };
    }
	
	public static Vector3 CalculateRealPosition(Vector2 gridPosition, float positionY)
	{
		// Grid y maps to negative z: grid (2, 3) becomes (2, positionY, -3).
		return new Vector3(gridPosition.x, positionY, -gridPosition.y);
	}
	
	public static Vector3 CalculateRealPosition(Vector2 gridPoint)
	{
		return CalculateRealPosition(gridPoint, POSITION_Y);
	}
	
	protected virtual float GetTappableScale()
	{
		return 1;
	}
	
	//Called after new grid state is determined.
	//Must update transform with the new state.
	public virtual void Rotate(Vector2 originGridPoint, bool clockwise)
	{
		float rotation = clockwise ? Mathf.PI / 2 : -Mathf.PI / 2;
		// Rotates the grid point by 90 degrees around the origin point, with rounding to clear
		// floating error. Clockwise example around (0, 0): (1, 0) maps to (0, 1).
		gridPoint = new Vector2(Mathf.Round((Mathf.Cos(rotation) * (gridPoint.x - originGridPoint.x) - Mathf.Sin(rotation) * (gridPoint.y - originGridPoint.y)) + originGridPoint.x),
			Mathf.Round((Mathf.Sin(rotation) * (gridPoint.x - originGridPoint.x) + Mathf.Cos(rotation) * (gridPoint.y - originGridPoint.y)) + originGridPoint.y));

		transform.localPosition = CalculateRealPosition(gridPoint);
	}
	
	public virtual void OnShow(bool onUndo, float delay)
	{
		// An undo restores the scale at once, with no animation, and leaves state unchanged.
		if(onUndo)
		{
			transform.localScale = originalScale;
			return;
		}
		
		transform.localScale = Vector3.zero;
		Run(
			new SequenceAnimation(
				new DelayAnimation(delay),
			    new ScaleAnimation(transform, .35f, originalScale * 1.2f),
			    new ScaleAnimation(transform, .15f, originalScale),
				new BlockAnimation(delegate{
					// The block becomes Normal only after the grow animation ends.
					state = State.Normal;
				})
			)
		);
		
		Transform tappableTransform = transform.FindChild("TappableIndicator");
		if(tappableTransform != null)
		{
			StopAnimations(tappableTransform);
			MonoBehaviour.Destroy(tappableTransform.gameObject);
		}
	}
	
	public virtual void OnShow(bool onUndo)
	{
		OnShow(onUndo, 0);
	}
	
	public virtual void OnRemove(bool onUndo)
	{
		// Both sides of every link are removed before the block leaves the level's list and goes
		// to the pool.
		Unlink();
		
		level.blocks.Remove(this);
		level.blockCache.Return(this);
	}
	
	public virtual void CopyTo(Block block)
	{
		// Copies only transform and state; SaveTo copies the links.
		block.transform.localPosition = transform.localPosition;
		block.transform.localRotation = transform.localRotation;
		block.transform.localScale = transform.localScale;
		
		block.state = state;
	}
	
	public virtual void SaveTo(Block block)
	{
		level.stateManager.CopyBlockListState(linkedBlocks, block.linkedBlocks);
	}
	
	public virtual bool CanTap()
	{
		return false;
	}
	
	public virtual void OnClick()
	{
		Transform tappableTransform = transform.FindChild("TappableIndicator");
		if(tappableTransform != null)
		{
			tappableTransform.parent = null;
			var tappableIndicator = tappableTransform.GetComponent<TappableIndicator>();
			
			tappableIndicator.Run(new ScaleAnimation(tappableTransform, 1, 0));
			// Slides along tappableDirection's x and z, mapped onto the indicator's x and y, and
			// is destroyed after both animations have had time to end.
			tappableIndicator.Run(new SequenceAnimation(
				new TranslateByAnimation(tappableTransform, 1, new Vector3(tappableDirection.x, tappableDirection.z, 0) * 2),
				new DelayAnimation(1.05f),
				new BlockAnimation(delegate
				{
					GameObject.Destroy(tappableTransform.gameObject);
				})
			));
		}
	}
	
	/// <summary>
	/// Keeps links symmetric and free of duplicates by adding each side only when it is missing.
	/// </summary>
	public void Link(Block block)
	{
		if(!block.linkedBlocks.Contains(this))
		{
			block.linkedBlocks.Add(this);
		}
		if(!linkedBlocks.Contains(block))
		{
			linkedBlocks.Add(block);
		}
	}
	
	public void Unlink(Block block)
	{
		linkedBlocks.Remove(block);
		block.linkedBlocks.Remove(this);
	}
	
	public void Unlink()
	{
		// The step expression leaves i at 0, so each pass unlinks the first entry, which
		// Unlink(Block) removes. This continues until the list is empty.
		for(int i = 0; i < linkedBlocks.Count; i--, i++)
		{
			Unlink(linkedBlocks[i]);
		}
	}
	
	protected bool BlocksAreConnected(Block block1, Block block2)
	{
		Connector connector;
		return BlocksAreConnected(block1, block2, out connector);
	}
	
	protected bool BlocksAreConnected(Block block1, Block block2, out Connector connector)
	{
		// Same-color blocks join by adjacency when both are fold blocks, or when one is a fold
		// block and the other an expand block that is neither Normal nor MovingWithFold. Adjacency
		// includes diagonals: (2, 2) and (3, 3) join, but (2, 2) and (4, 2) do not. These joins
		// report a null connector.
		if(block1.color == block2.color)
        {
			if((block1 is FoldBlock && block2 is FoldBlock) ||
				(block1 is FoldBlock && block2 is ExpandBlock && block2.state != State.Normal && block2.state != State.MovingWithFold) ||
				(block2 is FoldBlock && block1 is ExpandBlock && block1.state != State.Normal && block1.state != State.MovingWithFold))
			{
				if(Mathf.Abs(block1.gridPoint.x - block2.gridPoint.x) <= 1 && Mathf.Abs(block1.gridPoint.y - block2.gridPoint.y) <= 1)
				{
					connector = null;
					return true;
				}
			}
		}
		
		// Otherwise, a Normal connector between the two blocks, in either order, joins them.
		foreach(var c in level.connectors)
		{
			if(c.state == Connector.State.Normal)
			{
				if((c.block1 == block1 && c.block2 == block2) || (c.block1 == block2 && c.block2 == block1))
				{
					connector = c;
					return true;
				}
			}
		}
		
		connector = null;
		return false;
	}
	
	public bool CheckBlocksToMove(Block sourceBlock, Block parentBlock, List<Block> blocksToFold, List<Block> blocksToMove)
	{
		// A block already marked MovingWithFold has been visited, which ends recursion on cycles.
		if(state == State.MovingWithFold)
		{
			return true;
		}
		
		if(this is FoldBlock && (this as FoldBlock).isFixed)
		{
			return false;
		}
		
		if(state != State.Normal)
		{
			// A block that is not Normal can be carried only if it is a fold block whose fold
			// target is the source.
			if(!(this is FoldBlock) || (this as FoldBlock).foldTargetBlock != sourceBlock)
			{
				return false;
			}
		}
		
		if(!blocksToMove.Contains(this))
		{
			blocksToMove.Add(this);
		}
		
		// Marked before recursing so that linked blocks pointing back here return true at once.
		state = State.MovingWithFold;
		
		foreach(var block in linkedBlocks)
		{
			// Recurses into each connected linked block not already collected; a single failing
			// branch fails the whole move.
			if(BlocksAreConnected(this, block) &&
				block != sourceBlock && !blocksToMove.Contains(block) &&
				!blocksToFold.Contains(block) &&
				!block.CheckBlocksToMove(sourceBlock, this, blocksToFold, blocksToMove))
			{
				return false;
			}
		}
		
		return true;
	}
	
	protected virtual Transform CreateTappableTransform()
	{
		Transform t = ((GameObject)MonoBehaviour.Instantiate(Resources.Load("TappableIndicator"))).transform;
		t.name = "TappableIndicator";
		t.SetParent(transform, false);
		return t;
	}
	
	public virtual Transform ShowTappable()
	{
		Transform tappableTransform = transform.FindChild("TappableIndicator");
		if(tappableTransform == null)
		{
			tappableTransform = CreateTappableTransform();
		}
		// An existing indicator is reused; its running animations are stopped before it scales to
		// GetTappableScale.
		StopAnimations(tappableTransform);
		Run(new ScaleAnimation(tappableTransform, .2f, GetTappableScale()));
		
		return tappableTransform;
	}
	
	public void HideTappable()
	{
		Transform tappableTransform = transform.FindChild("TappableIndicator");
		if(tappableTransform == null)
		{
			return;
		}
		StopAnimations(tappableTransform);
		// Shrinks the indicator to zero but keeps it for ShowTappable to reuse.
		Run(new ScaleAnimation(tappableTransform, .2f, 0));
	}

	public virtual void ChangeColor(Color color)
	{
		this.color = color;
		
		SetMaterial();

		// Drops connectors to blocks of the same runtime type that now share this color. Example:
		// after a red FoldBlock turns blue, its connector to a blue FoldBlock is dropped.
		foreach(var c in level.connectors)
		{
			if(c.block1 == this && c.block2.GetType().Name == GetType().Name && c.block2.color == color)
			{
				c.Drop();
			}
			if(c.block2 == this && c.block1.GetType().Name == GetType().Name && c.block1.color == color)
			{
				c.Drop();
			}
		}
	}

	public virtual void Move(ref Vector3 translation)
	{
		transform.localPosition += translation;
	}

	public virtual void OnLevelEnd()
	{
		// Only NoColor blocks shrink to zero, over one second.
		if(color == Color.NoColor)
		{
			Run(new ScaleAnimation(transform, 1, 0));

			Debug.Log("OnLevelEnd " + GetType().Name);
		}
	}
}
