/*
 * Demo script that taps (8, 8) twice and then (16, 16) twice, each repeat tap 0.5 seconds after
 * the blocks settle. Two diagonal pairs of taps follow. It then waits until every block is normal
 * before the 1.5-second countdown to the title.
 */
using UnityEngine;

public class WorldUI5 : WorldUI {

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
				AdvanceStep();
				break;
			case 2:
				if(!level.AllBlocksNormal() || stepTimeElapsed < 0.5f) break;
				// The same block as the step before, tapped a second time.
				block = level.BlocksAt(new Vector2(8f, 8f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 3:
				if(!level.AllBlocksNormal() || stepTimeElapsed < 0.5f) break;
				block = level.BlocksAt(new Vector2(16f, 16f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 4:
				if(!level.AllBlocksNormal() || stepTimeElapsed < 0.5f) break;
				block = level.BlocksAt(new Vector2(16f, 16f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 5:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(14f, 9f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(9f, 14f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 6:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(15f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(10f, 15f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 7:
				// An extra step whose AdvanceStep restarts the timer, so the title's 1.5 seconds
				// count from when the blocks settle, not from the last taps.
				if(!level.AllBlocksNormal()) break;
				AdvanceStep();
				break;
			case 8:
				if(stepTimeElapsed < 1.5f) break;
				ShowTitle();
				AdvanceStep();
				break;
		}
	}
}
