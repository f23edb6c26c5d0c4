/*
 * Demo script that taps one block at a time at four points, waits for every block to be normal
 * before each tap after the first, and shows the title 1.5 seconds after the last tap.
 */
using UnityEngine;

public class WorldUI4 : WorldUI {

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
				Block block = level.BlocksAt(new Vector2(6f, 11f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 2:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(18f, 13f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 3:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(9f, 16f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 4:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(15f, 8f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 5:
				if(stepTimeElapsed < 1.5f) break;
				ShowTitle();
				AdvanceStep();
				break;
		}
	}
}
