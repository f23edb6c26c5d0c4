/*
 * Floods a rectangular grid area with this block's color when the block is tapped. The area is
 * kept as an offset from the block's grid point and drawn by a child transform that
 * SetAreaTransform sizes and places. OnClick saves undo state and sets the block to Disappearing.
 * Update then grows and fades in the area each frame until it is opaque; at that point it recolors
 * the colored blocks inside the area, drops this block's connectors and removes the block. Rotate
 * turns the offset with the block, and OnShow rebuilds the area after an undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class AreaColorBlock : Block
{
	public Transform areaTransform;
	/// <summary>
	/// Offset of the colored area from this block's grid point, measured in grid cells.
	/// </summary>
	public Rect area;
	
	public AreaColorBlock()
	{
	}

	public void Init(Level level, Vector2 gridPoint, Color color, Rect area)
	{
		// The x and z scale is reduced before base.Init because that call records the current
		// scale as originalScale, which OnShow animates back to.
		transform.localScale = new Vector3(level.defaultScaleVector.x * 0.85f, level.defaultScaleVector.y, level.defaultScaleVector.z * 0.85f);
		
		base.Init(level, gridPoint, color);
		
		// Turns the absolute area into an offset. localPosition is (gridX, y, -gridY), so both
		// terms subtract the grid point. Example: an area at (3, 2) for a block at grid (1, 1) is
		// stored as (2, 1), and Update adds gridPoint back to get (3, 2).
		this.area = new Rect(area.position.x - transform.localPosition.x, area.position.y + transform.localPosition.z, area.width, area.height);
		
		SetAreaTransform();
	}
	
	private void SetAreaTransform()
	{
		if(areaTransform.parent != transform)
		{
			areaTransform.parent = transform;
		}
		
		// Dividing by the block's own scale cancels the parent scale, so the area is 5% larger
		// than its cells in world units.
		areaTransform.localScale = new Vector3(area.size.x * 1.05f / transform.localScale.x,
			areaTransform.localScale.y,
			area.size.y * 1.05f / transform.localScale.z);
		
		// A cell spans half a unit on each side of its grid point, so the area's center is offset
		// + size / 2 - 0.5. z is negated because grid y runs along -z. Example: offset (-1, -1)
		// with size 3 x 3 gives 0 on both axes, which centers the area on the block.
		areaTransform.localPosition = new Vector3((area.size.x / 2 + area.position.x - 0.5f) / transform.localScale.x,
			transform.localPosition.y,
			(-area.size.y / 2 - area.position.y + 0.5f) / transform.localScale.z);
		
		SetCubeMaterial(areaTransform, "Area" + color);
		SetCubeMaterial(transform, "AreaBlock");
	}
	
	protected override float GetTappableScale()
	{
		return 1.2f;
	}
	
	protected override Transform CreateTappableTransform()
	{
		// Named like the base indicator so the FindChild lookups in Block find this one too.
		Transform t = ((GameObject)MonoBehaviour.Instantiate(Resources.Load("AreaTappableIndicator"))).transform;
		t.name = "TappableIndicator";
		t.SetParent(transform, false);
		return t;
	}
	
	public override void OnShow(bool onUndo)
	{
		base.OnShow(onUndo);
		
		if(onUndo)
		{
			// Update may have moved the area under the level and started a fade on it, so that
			// animation is stopped and the area is rebuilt under this block.
			level.StopAnimations(areaTransform);
			SetAreaTransform();
		}
	}
	
	public override void CopyTo(Block block)
	{
		base.CopyTo(block);
		
		AreaColorBlock areaColorBlock = (AreaColorBlock)block;
		areaColorBlock.area = area;
	}

	public override bool CanTap()
	{
		return state == State.Normal;
	}
	
	public override void OnClick()
	{
		if(state != State.Normal)
		{
			return;
		}
		
		if(level.stateManager != null)
		{
			// Saved before the state change so that an undo returns to the tappable block.
			level.stateManager.SaveState();
		}
		
		state = State.Disappearing;
		
		Transform tappableTransform = transform.FindChild("TappableIndicator");
		if(tappableTransform != null)
		{
			// Detached so the indicator outlives this block; the sequence destroys it after it
			// shrinks.
			tappableTransform.parent = null;
			var tappableIndicator = tappableTransform.GetComponent<TappableIndicator>();
			
			tappableIndicator.Run(new ScaleAnimation(tappableTransform, 1, 1.5f));
			tappableIndicator.Run(new SequenceAnimation(
				new ScaleAnimation(tappableTransform, 1, 0),
				new DelayAnimation(.05f),
				new BlockAnimation(delegate
				{
					GameObject.Destroy(tappableTransform.gameObject);
				})
			));
		}
		
		level.PlayAudioClip("AreaColor");
	}

	public override void Rotate(Vector2 originGridPoint, bool clockwise)
	{
		base.Rotate(originGridPoint, clockwise);
		
		//Updates current transform rotation.
		transform.localRotation = Quaternion.identity;

		float rotation = clockwise ? Mathf.PI / 2 : -Mathf.PI / 2;
		// Rotates the offset rectangle by 90 degrees and swaps its size. Rounding clears floating
		// error, and the extra term moves the origin back to the minimum corner. Clockwise
		// example: offset (0, 0) with size 2 x 3 maps (x, y) to (-y, x), giving (-2, 0) with size
		// 3 x 2.
		area = new Rect(Mathf.Round((Mathf.Cos(rotation) * area.position.x - Mathf.Sin(rotation) * area.position.y) + (clockwise ? -area.height + 1 : 0)),
			Mathf.Round((Mathf.Sin(rotation) * area.position.x + Mathf.Cos(rotation) * area.position.y) + (clockwise ? 0 : -area.width + 1)),
			area.height, area.width);

		SetAreaTransform();
	}
	
	protected override void Update()
	{
		base.Update();
		
		if(state != State.Disappearing)
		{
			return;
		}
		if(level.state != Level.State.GameWon && level.state != Level.State.Normal)
		{
			return;
		}

		// Height grows ten times faster than alpha and stops at 2. Alpha is clamped at 1, so the
		// exact comparison below can succeed.
		areaTransform.localScale = new Vector3(areaTransform.localScale.x, Mathf.Min(2.0f, areaTransform.localScale.y + LevelController.AREA_COLOR_SPEED * Time.deltaTime * 10), areaTransform.localScale.z);

		foreach(Material material in areaTransform.GetComponent<MeshRenderer>().materials)
		{
			material.color = new UnityEngine.Color(material.color.r, material.color.g, material.color.b, Mathf.Min(material.color.a + LevelController.AREA_COLOR_SPEED * Time.deltaTime, 1));
		}
		
		if(areaTransform.GetComponent<MeshRenderer>().materials[0].color.a == 1)
		{
			// Reparented to the level so the fade continues after this block is removed.
			areaTransform.parent = level.transform;
			level.Run(new MaterialFadeToAnimation(areaTransform, .5f, 0));

			// Rect.Contains includes the minimum edges and excludes the maximum ones. So a 2 x 2
			// zone at (3, 2) takes grid points (3, 2) through (4, 3), but not (5, 2).
			Rect zone = new Rect(gridPoint + area.position, area.size);
			foreach(Block block in level.blocks)
			{
				//Pick all the blocks that are in the zone and change their colors.
				if(zone.Contains(block.gridPoint) && block.color != Color.NoColor)
				{
					block.ChangeColor(color);
				}
			}
			foreach(var connector in level.connectors)
			{
				if(connector.block1 == this || connector.block2 == this)
				{
					connector.Drop();
				}
			}

			OnRemove(false);
			level.LinkBlocks();
		}
	}
}
