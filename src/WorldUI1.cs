/*
 * Demo script: 2 seconds after showing, it taps one pair of blocks. It then taps two more pairs,
 * each after every block is back to normal, and shows the title 1.5 seconds after the last taps.
 * Step 5 and above do nothing.
 */
using UnityEngine;

public class WorldUI1 : WorldUI {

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
				// Each tap takes the first block at that grid position.
				Block block = level.BlocksAt(new Vector2(10f, 10f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(14f, 14f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 2:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(9f, 9f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(15f, 15f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 3:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(7f, 13f))[0];
				block.OnClick();
				block = level.BlocksAt(new Vector2(17f, 11f))[0];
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
