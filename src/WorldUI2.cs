/*
 * Demo script: a 2-second wait, then two pairs of taps, then a single tap at (12, 16). That tap
 * needs every block to be normal and at least 2 seconds in the step. The title shows 1.5 seconds
 * later.
 */
using UnityEngine;

public class WorldUI2 : WorldUI {

	public override void UpdateLevel() {
		if(!initialized || state != State.Showing) return;

		stepTimeElapsed += Time.deltaTime;

		switch(step) {
			case 0:
				if(stepTimeElapsed > 2f) {
					AdvanceStep();
				}
				break;
			case 1:
				Block block = level.BlocksAt(new Vector2(8f, 8f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(16f, 16f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 2:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(16f, 8f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(8f, 16f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 3:
				// The timer restarts with each AdvanceStep, so this waits 2 seconds after the
				// second pair.
				if(!level.AllBlocksNormal() || stepTimeElapsed < 2f) break;
				block = level.BlocksAt(new Vector2(12f, 16f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 4:
				if(stepTimeElapsed < 1.5f) break;
				ShowTitle();
				AdvanceStep();
				break;
		}
	}
}
