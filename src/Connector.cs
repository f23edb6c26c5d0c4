/*
 * Draws the link between two blocks of a Level as a piece placed at the pair's midpoint and turned
 * to lie along the line joining them. Init stores the level and both blocks and places the piece
 * once. While the state is Normal, Update then re-places it every frame so the link follows moving
 * blocks. OnShow grows the piece in, or only pulses it on undo. Drop plays a flatten-and-fade,
 * marks the connector Disappeared, destroys its object and takes it out of level.connectors.
 */
using System.Collections.Generic;
using UnityEngine;

public class Connector : AnimatedBehaviour
{
	public enum State
	{
		Normal,
		Dropping,
		Disappeared,
		Rotating
	}
	
	private Level level;
	public Block block1, block2;
	/// <summary>
	/// Only Normal lets Update track the blocks and lets Drop start; Drop moves it to Dropping and
	/// then to Disappeared.
	/// </summary>
	public State state = State.Normal;
	public bool moved = false;

	public void Init(Level level, Block block1, Block block2)
	{
		this.level = level;
		this.block1 = block1;
		this.block2 = block2;
		SetRealPosition();
		SetRealRotation();
		transform.SetParent(level.transform, false);
		// Local x comes from the level's default y scale plus 0.2; y and z keep the values the
		// object already had.
		transform.localScale = new Vector3(level.defaultScaleVector.y + 0.2f, transform.localScale.y, transform.localScale.z);
	}
	
	private void Pulse()
	{
		// Grows by 30% on x and z and 20% on y over 1.5 s, returns to the scale captured at this
		// call, then rests 1.5 s.
		Run(new SequenceAnimation(transform, true, new GenericAnimation[] {
			new ScaleAnimation(transform, 1.5f, new Vector3(transform.localScale.x * 1.3f, transform.localScale.y * 1.2f, transform.localScale.z * 1.3f)),
			new ScaleAnimation(transform, 1.5f, transform.localScale),
			new DelayAnimation(1.5f)
		}));
	}
	
	public void OnShow(bool onUndo, float delay)
	{
		if (onUndo)
		{
			Pulse();
			return;
		}
		// The final scale is saved before zeroing so the pop-in can grow back to it; with delay 0
		// the pop starts at once.
		Vector3 scale = transform.localScale;
		transform.localScale = Vector3.zero;
		Run(new SequenceAnimation(new GenericAnimation[] {
			new DelayAnimation(delay),
			new ScaleAnimation(transform, 0.5f, scale * 1.2f),
			new ScaleAnimation(transform, 0.1f, scale),
			new BlockAnimation(() =>
			{
				Pulse();
			})
		}));
	}
	
	public void OnShow(bool onUndo)
	{
		OnShow(onUndo, 0.0f);
	}
	
	public void OnRemove()
	{
		Destroy(gameObject);
	}
	
	public void CopyTo(Connector connector)
	{
		connector.state = state;
	}

	private void SetRealPosition()
	{
		// Midpoint of the two blocks in level space, e.g. blocks at (0,0,0) and (2,0,0) give
		// (1,0,0).
		transform.localPosition = (block1.transform.localPosition + block2.transform.localPosition) * 0.5f;
	}

	private void SetRealRotation()
	{
		// Yaw comes from the x/z offset: block2 one unit along +x gives atan2(0,1) = 0°, so yaw
		// 90°; along +z gives 90° + 90° = 180°. The 90° roll is the same in every case.
		Vector2 diff = new Vector2(block2.transform.localPosition.x - block1.transform.localPosition.x, block2.transform.localPosition.z - block1.transform.localPosition.z);
		transform.localRotation = Quaternion.Euler(0.0f, (float) System.Math.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90.0f, 90.0f);
	}

	public void Drop()
	{
		// A connector already dropping or gone ignores further calls, so the sound and removal
		// happen once.
		if (state != State.Normal)
		{
			return;
		}
		state = State.Dropping;
		level.PlayAudioClip("ConnectorDisappear");
		// Stops the pulse so it does not compete with the flatten scale.
		StopAllAnimations();
		Run(new SequenceAnimation(new GenericAnimation[] {
			new ScaleAnimation(transform, 0.3f, transform.localScale.x, 1.6f, transform.localScale.z / 2.0f),
			new MaterialFadeToAnimation(transform, 0.5f, 0.0f),
			new DelayAnimation(0.05f),
			new BlockAnimation(() =>
			{
				// The connector stays in level.connectors while it fades and leaves the list only
				// at this last step.
				state = State.Disappeared;
				OnRemove();
				level.connectors.Remove(this);
			})
		}));
	}

	protected override void Update()
	{
		base.Update();
		
		// Once dropping, the piece keeps its last pose instead of following the blocks.
		if (state != State.Normal)
		{
			return;
		}
		
		SetRealPosition();
		SetRealRotation();
	}
}
