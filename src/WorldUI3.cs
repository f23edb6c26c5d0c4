/*
 * Demo script that taps four blocks at a time over four rounds, then shows the title. After the
 * first round, each round waits until every block is normal and at least 1 second has passed in
 * the step. The title follows 1.5 seconds after the last round.
 */
using UnityEngine;

public class WorldUI3 : WorldUI {

	public override void UpdateLevel() {
		if(!initialized || state != State.Showing) return;

		stepTimeElapsed += Time.deltaTime;

		switch(step) {
			case 0:
				if(stepTimeElapsed > 2f) {
					AdvanceStep();
				}
				break;
			// The positions sit in a ring around the point (12, 12): (14, 9), (9, 10), (10, 15)
			// and (15, 14).
			case 1:
				Block block = level.BlocksAt(new Vector2(14f, 9f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(9f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(10f, 15f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(15f, 14f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 2:
				if(!level.AllBlocksNormal() || stepTimeElapsed < 1f) break;
				// The four corners of a square around (12, 12).
				block = level.BlocksAt(new Vector2(10f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(10f, 14f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(14f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(14f, 14f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 3:
				if(!level.AllBlocksNormal() || stepTimeElapsed < 1f) break;
				// Each of these points sits one step further out from a corner of the previous
				// square.
				block = level.BlocksAt(new Vector2(8f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(10f, 16f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(14f, 8f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(16f, 14f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 4:
				if(!level.AllBlocksNormal() || stepTimeElapsed < 1f) break;
				// The same four positions as the first round, in a different order.
				block = level.BlocksAt(new Vector2(9f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(10f, 15f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(15f, 14f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(14f, 9f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 5:
				// Last step: show the title 1.5 seconds after the final taps.
				if(stepTimeElapsed < 1.5f) break;
				ShowTitle();
				AdvanceStep();
				break;
		}
	}
}
