/*
 * Shows a hint hand that visits each grid point of a HelpHandData in turn: it moves there, slides
 * briefly, fades in, holds, fades out and pauses. The showing flag makes Show and Hide each act
 * once until the other is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpHand : AnimatedBehaviour
{
	private bool showing;

	public void Show(HelpHandData helpHandData)
	{
		if (showing)
		{
			return;
		}
		showing = true;
		
		List<GenericAnimation> gridAnimations = new List<GenericAnimation>();
		gridAnimations.Add(new DelayAnimation(1.6f));
		for (int i = 0; i < helpHandData.gridPoints.Count; ++i)
		{
			// Declared inside the loop, so each closure keeps its own point.
			Vector2 gridPoint = helpHandData.gridPoints[i];
			gridAnimations.Add(
				new BlockAnimation(() =>
				{
					// Grid y maps to negative local z, shifted 0.1, at height 1.1; e.g. point
					// (2,3) puts the hand at (2, 1.1, -2.9).
					transform.localPosition = new Vector3(gridPoint.x, 1.1f, -gridPoint.y + 0.1f);
					Run(new TranslateLocalByAnimation(transform, 0.35f, new Vector3(0.0f, 0.0f, -0.2f)));
				})
			);
			gridAnimations.Add(new MaterialFadeToAnimation(transform, 0.5f, 1.0f));
			gridAnimations.Add(new DelayAnimation(1.5f));
			gridAnimations.Add(new MaterialFadeToAnimation(transform, 0.5f, 0.0f));
			gridAnimations.Add(new DelayAnimation(2.5f));
		}
		
		Run(new SequenceAnimation(transform, true, gridAnimations.ToArray()));
	}

	public void Hide()
	{
		if (!showing)
		{
			return;
		}
		showing = false;
		
		StopAllAnimations();
		Run(new MaterialFadeToAnimation(transform, 0.2f, 0.0f));
	}
}
